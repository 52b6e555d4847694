/*
 * Numbered API errors, each value its own code; ApiErrorHelper returns 0, no member, for no error.
 */
namespace WcfDataLayer.Model
{
    public enum ApiErrorCode
    {
        K900_No_token_found = 900,
        K901_Expired_token = 901,
        K902_Customer_not_exist = 902,
        K903_Pricelist_search_error = 903,
        K904_Pricelist_not_exist = 904,
        K909_Unknow_error = 909,
        K999_Customer_Anonym = 999,
    }
}

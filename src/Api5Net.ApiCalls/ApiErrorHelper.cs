using WcfDataLayer.Model;

namespace Api5Net.ApiCalls
{
    // The error codes of the Digital Factory API, as ApiErrorCode
    public static class ApiErrorHelper
    {
        // tag by code: 1 the tag is unknown, 2 the tag is not on that order
        public static ApiErrorCode GetEApiErrorFromTagByCode(int errorCode)
        {
            switch (errorCode)
            {
                case 0: return 0;
                case 1: return ApiErrorCode.K902_Customer_not_exist;
                case 2: return ApiErrorCode.K904_Pricelist_not_exist;
                default: return ApiErrorCode.K909_Unknow_error;
            }
        }

        // order tag: 1 the cover belongs to no order
        public static ApiErrorCode GetEApiErrorFromOrderTag(int error)
        {
            switch (error)
            {
                case 0: return 0;
                case 1: return ApiErrorCode.K904_Pricelist_not_exist;
                default: return ApiErrorCode.K909_Unknow_error;
            }
        }
    }
}

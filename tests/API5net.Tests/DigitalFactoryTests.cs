/*
 * Checks the Digital Factory calls, both through the service and directly. TagByCode points the
 * services URL at a local server and runs the search with a data manager on the country database.
 * ErrorMapping traces each code that ApiErrorHelper maps.
 */
using _5NetUtil;
using API5net.Properties;
using Api5Net.ApiCalls;
using WcfDataLayer;
using WcfDataLayer.Model;
using Xunit;

namespace API5net.Tests
{
    [Collection("service")]
    public class DigitalFactoryTests
    {
        readonly ServiceFixture api;

        public DigitalFactoryTests(ServiceFixture api)
        {
            this.api = api;
        }

        [Fact]
        public void TagByCode()
        {
            var res = api.Get("DF0001/1/tagbycode");
            Assert.Equal("ACME Industries", (string)res["owner"]);
            Assert.Equal("Valjean", (string)res["tag"]["employee"]["lastName"]);
            Assert.Equal(501, (int)res["tag"]["idarticle"]);
            res = api.Get("NOPE/1/tagbycode");
            Assert.False((bool)res["succes"]);
            Assert.Equal(902, (int)res["errorCode"]);

            // Points the services URL at a local server before calling the search directly with
            // its own data manager.
            Settings.Default["URLApi5asecServices"] = "http://localhost:8089";
            var dc = new DataManagerWcfNS();
            dc.SetConnectionString(ServiceFixture.CountryDatabase);
            Assert.Equal("2404", new APIFactory().SearchTagByCodeIn5asecService(null, "DF0001", "1", new NTLog("tests"), dc).article_id);
        }

        [Fact]
        public void ErrorMapping()
        {
            Assert.Equal((ApiErrorCode)0, ApiErrorHelper.GetEApiErrorFromTagByCode(0));
            Assert.Equal(ApiErrorCode.K902_Customer_not_exist, ApiErrorHelper.GetEApiErrorFromTagByCode(1));
            Assert.Equal(ApiErrorCode.K904_Pricelist_not_exist, ApiErrorHelper.GetEApiErrorFromTagByCode(2));
            // Any code other than 0, 1 or 2, such as 7, maps to 909.
            Assert.Equal(ApiErrorCode.K909_Unknow_error, ApiErrorHelper.GetEApiErrorFromTagByCode(7));
            Assert.Equal((ApiErrorCode)0, ApiErrorHelper.GetEApiErrorFromOrderTag(0));
            // For order tags, 1 maps to 904.
            Assert.Equal(ApiErrorCode.K904_Pricelist_not_exist, ApiErrorHelper.GetEApiErrorFromOrderTag(1));
            Assert.Equal(ApiErrorCode.K909_Unknow_error, ApiErrorHelper.GetEApiErrorFromOrderTag(7));
        }

        [Fact]
        public void OrderTag()
        {
            var order = api.Get("7654321/ordertag")["orderlist"][0];
            Assert.Equal(2, (int)order["order"]["ord_ID"]);
            Assert.Equal("7654321", (string)order["ordercover"][0]["oco_Code"]);
            var res = api.Get("0000000/ordertag");
            Assert.False((bool)res["succes"]);
            // A cover that belongs to no order gives a message that names the cover.
            Assert.Equal("no order for cover 0000000", (string)res["messageToDisplay"]);
        }

        [Fact]
        public void OrderProductionType()
        {
            var type = api.Get("1/2404/12/orderproductiontype")["orderproductiontype"][0];
            Assert.Equal("Blanchisserie Centrale", (string)type["subcontractorname"]);
            Assert.True((bool)type["isonsiteproduction"]);
            // Changing the last path part to 99 finds no provider.
            Assert.Equal("no match found", (string)api.Get("1/2404/99/orderproductiontype")["messageToDisplay"]);
        }

        [Fact]
        public void TagsThrough5asecServices()
        {
            // With customer 0 the tag goes through the services API.
            Assert.Equal(2404, (int)api.Get("DF0001/0/1/tags")["tag"]["idarticle"]);
            Assert.Equal(902, (int)api.Get("NOPE/0/1/tags")["errorCode"]);
            Assert.False((bool)api.Get("DF0002/0/1/tags")["succes"]);
        }
    }
}

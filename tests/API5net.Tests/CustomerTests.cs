/*
 * Checks the customer lookups. The profile endpoint picks its search from the form of the input:
 * privilege card, shop and customer code, employee card, uniform, name or phone. The tests also
 * cover subscriptions, the latest record per idcliente and the light list from a phone search.
 */
using System.Linq;
using Xunit;

namespace API5net.Tests
{
    [Collection("service")]
    public class CustomerTests
    {
        readonly ServiceFixture api;

        public CustomerTests(ServiceFixture api)
        {
            this.api = api;
        }

        [Fact]
        public void ProfileBranches()
        {
            Assert.Equal("/712345601", (string)api.Get("712345601/profile")["customer"]["card"]); // privilege card "/"
            Assert.Equal("3161", (string)api.Get("712345602/profile")["customer"]["id"]); // privilege card "#"
            Assert.Equal("APP-3160", (string)api.Get("1307_12345/profile")["customer"]["appB2C_code"]);
            // The shop and customer code form needs an app code, and this customer has none.
            Assert.Equal(902, (int)api.Get("1307_12346/profile")["errorCode"]); // no APP B2C code
            Assert.Equal("30", (string)api.Get("%5BFR123456789E/profile")["customer"]["id"]); // employee card
            Assert.Equal("30", (string)api.Get("FR01234567/profile")["customer"]["id"]); // uniform
            Assert.Equal(2, api.Get("Durand/profile")["customerlist"].Count());
            Assert.Equal(2, api.Get("0612345678/profile")["customerlist"].Count());
            // Both phone forms find the same two records, because leading zeros are ignored.
            Assert.Equal(2, api.Get("612345678/profile")["customerlist"].Count());
            // This card answers with error 999.
            Assert.Equal(999, (int)api.Get("712345603/profile")["errorCode"]);
            Assert.Equal(902, (int)api.Get("Nobody/profile")["errorCode"]);
        }

        [Fact]
        public void GetCustomerGivesItWithItsSubscriptions()
        {
            var customer = api.Get("1307_12345/getcustomer")["customer"];
            Assert.Equal("Durand", (string)customer["lastname"]);
            Assert.Equal("Pressing illimite", (string)customer["subcriptions"].Single()["name"]);
        }

        [Fact]
        public void GetCustomerByIdClienteGivesTheLatestRecord()
        {
            // Customer 3160 has several records, and the most recently updated one is in shop 142.
            Assert.Equal(142, (int)api.Get("3160/getcustomerbyidcliente")["customer"]["shopId"]);
        }

        [Fact]
        public void SearchByPhoneGivesTheLightList()
        {
            var list = api.Get("0612345678/search")["customerlistLight"];
            Assert.Equal(new[] { "Lyon Part-Dieu", "Paris Bastille" }, list.Select(c => (string)c["ShopName"]));
            // The same customer has a record in each of the two shops, and the list is sorted by
            // shop name.
            Assert.All(list, c => Assert.Equal("3160", (string)c["CustomerId"]));
            Assert.Equal(902, (int)api.Get("0600000000/search")["errorCode"]);
        }
    }
}

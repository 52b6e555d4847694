/*
 * Runs end-to-end checks on the privilege endpoints (vouchers, client RFM scores and trial card
 * numbers) through the shared running service. Each test sends a GET with a path of
 * slash-separated segments and reads the JSON reply. Some tests also query the database directly
 * to see what a call changed. All tests share one seeded database, so a row one test writes stays
 * visible to the tests that run after it.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace API5net.Tests
{
    /// <summary>
    /// Joining the "service" collection gives this class the single shared ServiceFixture, so the
    /// seed runs once for all tests here.
    /// </summary>
    [Collection("service")]
    public class PrivilegeTests
    {
        readonly ServiceFixture api;

        public PrivilegeTests(ServiceFixture api)
        {
            this.api = api;
        }

        [Fact]
        public void GetVouchersListsTheCardsVouchers()
        {
            var vouchers = api.Get("712345602/1307/getvouchers")["vouchers"];
            // The card must list exactly these two keys, in this order.
            Assert.Equal(new[] { 2001L, 2002L }, vouchers.Select(v => (long)v["VoucherKey"]));
            Assert.Equal(7.50m, (decimal)vouchers[0]["Amount"]);
        }

        [Fact]
        public void VoucherLife()
        {
            // Sent without the X_API_KEY header, so the count below proves no voucher row was
            // written for ticket 54.
            api.Get("712345601/1307/54/1/3160/addvouchers", apiKey: null);
            Assert.Equal(0L, api.Scalar<long>("select count(*) from bons_privilege where ticket_number = 54"));
            // With the key, one call writes two rows for ticket 55, tagged with the card and
            // client id from the path.
            api.Get("712345601/1307/55/1/3160/addvouchers");
            Assert.Equal(2L, api.Scalar<long>("select count(*) from bons_privilege where card = '712345601' and ticket_number = 55 and idcliente = '3160'"));

            api.Get("1001/1307/56/1/comsumevoucher");
            api.Get("1001/1307/57/2/comsumevoucher");
            // After a second consume call on voucher 1001, the row still holds ticket 56 from the
            // first call.
            Assert.Equal(56, api.Scalar<int>("select ticket_number from bons_privilege where bpr_key = 1001"));
            var vouchers = api.Get("712345601/1307/getvouchers")["vouchers"];
            Assert.NotEqual(JTokenType.Null, vouchers[0]["UsedDate"].Type);
            Assert.Equal(JTokenType.Null, vouchers[1]["UsedDate"].Type);
        }

        [Fact]
        public void ClientRfm()
        {
            // Client 12345 has a score of 3, and client 12346 gets a JSON null instead.
            Assert.Equal(3, (int)api.Get("12345/1307/getclientrfm")["rfm"]);
            Assert.Equal(JTokenType.Null, api.Get("12346/1307/getclientrfm")["rfm"].Type);
        }

        [Fact]
        public void ClientRfmFromPrivilegeCard()
        {
            Assert.Equal(2, (int)api.Get("712345601/getclientrfmFromPrivCard")["rfm"]);
        }

        [Fact]
        public void TrialCardNumbersAreHandedOutOnce()
        {
            // Without the key the call returns error code 900 and hands out no number.
            Assert.Equal(900, (int)api.Get("1307/gettrialcardnumber", apiKey: null)["errorCode"]);
            Assert.Equal("T1307000001", (string)api.Get("1307/gettrialcardnumber")["trialcardnumber"]);
            Assert.Equal("T1307000002", (string)api.Get("1307/gettrialcardnumber")["trialcardnumber"]);
            // Only two trial numbers exist, so the third request gets null.
            Assert.Equal(JTokenType.Null, api.Get("1307/gettrialcardnumber")["trialcardnumber"].Type);
        }

        [Fact]
        public void NotANumberGivesK909()
        {
            // The shop code segment "abc" is not numeric, so the call fails with error 909 and
            // succes is false.
            var res = api.Get("712345601/abc/55/1/3160/addvouchers");
            Assert.False((bool)res["succes"]);
            Assert.Equal(909, (int)res["errorCode"]);
        }
    }
}

/*
 * Checks the health check and the price list endpoint, and how callers are refused. A missing key
 * gives 900, an expired token or a token for a bad shop gives 901, and a malformed token gives
 * 903.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using Jose;
using Xunit;

namespace API5net.Tests
{
    [Collection("service")]
    public class CallerTests
    {
        readonly ServiceFixture api;

        public CallerTests(ServiceFixture api)
        {
            this.api = api;
        }

        [Fact]
        public void HealthCheckAnswersWhileTheCountryDatabaseDoes()
        {
            var response = api.Send(HttpMethod.Get, "healthcheck", null, apiKey: null);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Contains("\"succes\":true", response.Content.ReadAsStringAsync().Result);

            // Renaming the shop's external code makes the health check answer 500. The finally
            // block restores the code so other tests on the shared database still see it.
            api.Scalar<object>("update shop set code_externe = 'XX1307' where code_externe = 'FR1307'");
            try
            {
                Assert.Equal(HttpStatusCode.InternalServerError, api.Send(HttpMethod.Get, "healthcheck", null, apiKey: null).StatusCode);
            }
            finally
            {
                api.Scalar<object>("update shop set code_externe = 'FR1307' where code_externe = 'XX1307'");
            }
        }

        [Fact]
        public void PriceListGivesTheRowsOfThatTable()
        {
            var res = api.Get("10/pricelist");
            Assert.True((bool)res["succes"]);
            // The rows are sorted by article, then by service.
            Assert.Equal(new[] { "Chemise", "Pantalon" }, res["pricelist"].Select(r => (string)r["article"]));
            Assert.Equal(8.90m, (decimal)res["pricelist"][1]["price"]);

            res = api.Get("99/pricelist");
            Assert.False((bool)res["succes"]);
            // An unknown price list has no rows, which the endpoint reports as 904.
            Assert.Equal(904, (int)res["errorCode"]);
        }

        /// <summary>
        /// Builds a token signed with the test key whose exp lies five minutes in the past and
        /// whose iat is 60 seconds earlier still. The signature is valid, but the token has
        /// expired.
        /// </summary>
        static string ExpiredToken()
        {
            long past = DateTimeOffset.UtcNow.AddMinutes(-5).ToUnixTimeSeconds();
            var payload = new Dictionary<string, object> { { "user", "141" }, { "id", "1307" }, { "pays", "FR" }, { "exp", past.ToString() }, { "iat", (past - 60).ToString() } };
            return JWT.Encode(payload, Convert.FromBase64String("JWT/SIGNING/KEY/PLACEHOLDER="), JwsAlgorithm.HS256);
        }

        [Fact]
        public void CallerChecks()
        {
            var noKey = api.Get("10/pricelist", apiKey: null);
            Assert.Equal(900, (int)noKey["errorCode"]);
            // When the call is refused, no price list is returned.
            Assert.Null(noKey["pricelist"]);
            Assert.Equal(901, (int)api.Get("10/pricelist", ExpiredToken())["errorCode"]);
            // Unknown, closed and inactive shops are all refused with 901.
            foreach (var shop in new[] { "999", "150", "151" }) // unknown, closed, inactive
                Assert.Equal(901, (int)api.Get("10/pricelist", ServiceFixture.Jwt(shop, "1400"))["errorCode"]);
            var res = api.Get("10/pricelist", "not-a-jwt");
            Assert.False((bool)res["succes"]);
            Assert.Equal(903, (int)res["errorCode"]);
        }
    }
}

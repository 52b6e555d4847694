/*
 * Checks the B2B search endpoints through the shared service fixture, which sends HTTP requests
 * and returns the parsed JSON. The searches cover customers, employees, uniform items, minitags,
 * covers and tags. A search prefix chooses the branch, and unknown values answer with error code
 * 902.
 */
using System.Linq;
using API5net.Utils;
using Xunit;

namespace API5net.Tests
{
    /// <summary>
    /// Classes in the "service" collection share one fixture and do not run in parallel with each
    /// other.
    /// </summary>
    [Collection("service")]
    public class B2BTests
    {
        readonly ServiceFixture api;

        public B2BTests(ServiceFixture api)
        {
            this.api = api;
        }

        /// <summary>
        /// Reads the ids in the response's customerlist array.
        /// </summary>
        static string[] Ids(Newtonsoft.Json.Linq.JObject res)
        {
            return res["customerlist"].Select(c => (string)c["id"]).ToArray();
        }

        [Fact]
        public void EmployeesOfACustomer()
        {
            Assert.Equal(new[] { "Fauchelevent", "Valjean" }, api.Get("20/GetEmployeesProxi")["result"].Select(e => (string)e["lastname"]));
            // A non-numeric customer id gives succes false.
            Assert.False((bool)api.Get("abc/GetEmployeesProxi")["succes"]);
        }

        [Fact]
        public void B2BFactoryBranches()
        {
            Assert.Equal(new[] { "20", "21" }, Ids(api.Get("acme/b2bfactory"))); // name
            Assert.Equal(new[] { "20" }, Ids(api.Get("FR1234567890/b2bfactory"))); // customer card
            // %5B is the URL encoding of "[", so the path holds the employee card.
            Assert.Equal(new[] { "30" }, Ids(api.Get("%5BFR123456789E/b2bfactory"))); // employee card
            Assert.Equal(new[] { "30" }, Ids(api.Get("FR01234567/b2bfactory"))); // uniform
            // An unknown employee card gives error 902.
            Assert.Equal(902, (int)api.Get("%5BFR999999999E/b2bfactory")["errorCode"]);
        }

        [Fact]
        public void B2BFactory2Branches()
        {
            // Posts the search string as the SearchString JSON field.
            string[] Search(string s) => Ids(api.Post("b2bfactory2", "{\"SearchString\":\"" + s + "\"}"));
            Assert.Equal(new[] { "20" }, Search("/FR1234567890"));
            Assert.Equal(new[] { "31" }, Search("[FR123456780E"));
            Assert.Equal(new[] { "31" }, Search("#FR01234568"));
            Assert.Equal(new[] { "21" }, Search("Logistics"));
            Assert.Equal(902, (int)api.Post("b2bfactory2", "{\"SearchString\":\"Nobody\"}")["errorCode"]);
        }

        [Fact]
        public void SearchTypes()
        {
            // With country FR, a blank string is None and eight digits are a MiniTag.
            Assert.Equal(ECustomerSearchType.None, " ".GetSearchType("FR"));
            Assert.Equal(ECustomerSearchType.MiniTag, "12345678".GetSearchType("FR"));
            Assert.Equal(ECustomerSearchType._5sce, "]FR1234567".GetSearchType("FR"));
            Assert.Equal(ECustomerSearchType.B2BCarteClient, "/FR1234567890".GetSearchType("FR"));
            Assert.Equal(ECustomerSearchType.B2BCarteEmployee, "[FR123456789E".GetSearchType("FR"));
            Assert.Equal(ECustomerSearchType.B2Bepi, "#FR12345678".GetSearchType("FR"));
            // With seven digits after "#FR" instead of eight, the string counts as a name search
            // rather than a uniform.
            Assert.Equal(ECustomerSearchType.B2BNom, "#FR1234567".GetSearchType("FR"));
        }

        [Fact]
        public void MiniTag()
        {
            Assert.Equal(new[] { "30" }, Ids(api.Get("12345678/30/2404/getminitag")));
            Assert.Equal(902, (int)api.Get("12345678/31/2404/getminitag")["errorCode"]);
            // With non-numeric employee and article parts, the minitag still finds employee 31.
            Assert.Equal(new[] { "31" }, Ids(api.Get("87654321/x/y/getminitag")));
        }

        [Fact]
        public void Housse()
        {
            Assert.Equal(new[] { "31" }, Ids(api.Get("87654321/gethousse")));
        }

        [Fact]
        public void ByCodigoAndByTicket()
        {
            Assert.Equal(new[] { "21" }, Ids(api.Get("901/b2b_bycodigo")));
            Assert.Equal(new[] { "20" }, Ids(api.Get("4711/b2b_byticketnr")));
        }

        [Fact]
        public void B2BTag()
        {
            var tag = api.Get("TAG001/20/1/tags")["tag"];
            Assert.Equal("Veste bleue", (string)tag["comment"]);
            Assert.Equal(157, (int)tag["idbrand"]);
            // The tag exists under customer 20, so asking for it under customer 21 finds nothing.
            Assert.Equal("tag not exist", (string)api.Get("TAG001/21/1/tags")["messageToDisplay"]);
        }
    }
}

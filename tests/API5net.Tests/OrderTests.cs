/*
 * Checks the order endpoints: the shop's status-1 list with details and covers, search by cover or
 * QR code, state and ticket updates, and creating an order from a JSON body. Some tests write to
 * the shared database, such as the state of order 3 and the ticket of order 2.
 */
using System.Linq;
using System.Net;
using System.Net.Http;
using Xunit;

namespace API5net.Tests
{
    [Collection("service")]
    public class OrderTests
    {
        readonly ServiceFixture api;

        public OrderTests(ServiceFixture api)
        {
            this.api = api;
        }

        [Fact]
        public void OrdersFactoryListsTheShopsOrdersInStatus1()
        {
            var order1 = api.Get("orderfactory")["orderlist"].Single(o => (int)o["order"]["ord_ID"] == 1);
            Assert.Equal(2, order1["orderdetail"].Count());
            // The covers come in oco_id order.
            Assert.Equal(new[] { "1234567", "]FR1234567" }, order1["ordercover"].Select(c => (string)c["oco_Code"]));
            // Order 4 belongs to another shop and is not listed.
            Assert.DoesNotContain(api.Get("orderfactory")["orderlist"], o => (int)o["order"]["ord_ID"] == 4); // another shop
        }

        [Fact]
        public void SearchOrdersByCoverAndQrCode()
        {
            // %5D is the URL encoding of "]", so this searches by cover code, while the next line
            // searches by QR code.
            Assert.Equal(1, (int)api.Get("%5DFR1234567/SearchOrderFactory")["orderlist"].Single()["order"]["ord_ID"]);
            Assert.Equal(1, (int)api.Get("12345678/SearchOrderFactory")["orderlist"].Single()["order"]["ord_ID"]);
            var res = api.Get("0000000/SearchOrderFactory");
            Assert.Equal(904, (int)res["errorCode"]);
            // When nothing matches, the answer is 904 with an empty order list.
            Assert.Empty(res["orderlist"]);
        }

        [Fact]
        public void OrderStateChanges()
        {
            // The state is sent as a JSON string. Setting 1 puts the order into the status-1 list,
            // and 5 takes it out again.
            Assert.True((bool)api.Post("order/3/state", "\"1\"")["succes"]);
            Assert.Contains(api.Get("orderfactory")["orderlist"], o => (int)o["order"]["ord_ID"] == 3);
            Assert.True((bool)api.Post("order/3/state", "\"5\"")["succes"]);
            Assert.DoesNotContain(api.Get("orderfactory")["orderlist"], o => (int)o["order"]["ord_ID"] == 3);
            // An unknown order updates no row and gives "not updated order".
            Assert.Equal("not updated order", (string)api.Post("order/999/state", "\"5\"")["messageToDisplay"]);
        }

        [Fact]
        public void OrderTicketIsRecorded()
        {
            Assert.True((bool)api.Post("order/2/3/4712/ticket", "{}")["succes"]);
            Assert.Equal(4712, api.Scalar<int>("select ord_ticketnumber from orders where ord_id = 2"));
        }

        [Fact]
        public void NewOrderConsIsRecorded()
        {
            const string body = @"{""customer"":{""first_name"":""Lea"",""last_name"":""Petit"",""email"":""lea@example.com"",""phone_number"":""0611111111""},
                ""stripe"":{""payment_intent_id"":""pi_123"",""customer_id"":""cus_9""},""location"":{""id"":7,""name"":""Casier Gare"",""address"":""1 rue de la Gare""},
                ""order"":{""origin"":""app"",""notes"":""Sonner""},""services"":[{""comment"":""tache de vin"",""id"":1,""name"":""Chemise""}]}";
            var response = api.Send(HttpMethod.Post, "newordercons", null, body);
            Assert.StartsWith("\"recu {", response.Content.ReadAsStringAsync().Result);
            // The stored notes join the order notes, a payment line and one "name : comment" line
            // for each service, separated by CRLF.
            Assert.Equal("Sonner\r\n payment_intent_id: pi_123 / customer_id: cus_9\r\nChemise : tache de vin",
                api.Scalar<string>("select ord_notes from orders where ord_customername = 'Lea Petit' order by ord_id desc limit 1"));

            // Without an API key the same body is refused.
            Assert.NotEqual(HttpStatusCode.OK, api.Send(HttpMethod.Post, "newordercons", null, body, apiKey: null).StatusCode);
        }
    }
}

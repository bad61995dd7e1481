/*
 * Runs the local server in process on a free port and talks to it through an HttpClient whose
 * proxy is that server. Absolute URLs on the panel and restaurant host names therefore all land on
 * it. Call sends one request, asserts its status code and parses the JSON reply. Bill, LogIn and
 * Wallet are built on Call, and tests take the server's Store from its services to act outside
 * HTTP. Dispose closes the client and then stops the server.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using static System.Net.HttpStatusCode;
using static System.Net.Http.HttpMethod;

namespace VirtualWaiter.Tests
{
    /// <summary>
    /// The local server's rules, asked over HTTP as the app asks: through the proxy, by host name.
    /// </summary>
    public sealed class ServerTests : IDisposable
    {
        /// <summary>
        /// The panel host serves users, sign-in and vouchers; each restaurant has its own host
        /// name.
        /// </summary>
        const string Panel = "http://panel.dine-app.example", Florianska = "http://florianska.dine-app.example", Kazimierz = "http://kazimierz.dine-app.example";
        static readonly object Pickup = new { personalPickup = true, paidType = "cash", phone = "600100200" };

        readonly WebApplication server = Server.Program.Create(new[] { "--urls", "http://127.0.0.1:0" });
        readonly HttpClient http;

        public ServerTests()
        {
            server.StartAsync().Wait();
            http = new HttpClient(new HttpClientHandler { Proxy = new WebProxy(server.Urls.First()), UseProxy = true });
        }

        [Fact]
        public async Task BillIsPricedOnTheServer()
        {
            var token = await LogIn();
            // At a table: promotion price and additions, no packaging.
            var bill = await Bill(Created, token, Florianska, new { tableNumber = "2", paidType = "cash" }, Order(132, 2, 122, 123), Order(131, 1));
            // Two of dish 132 with additions 122 and 123, plus one of 131, come to 96.00 with 2.00
            // off and no delivery cost.
            Assert.Equal(("96.00", "2.00", "0.00"), Costs(bill));
            // Picked up: packaging, and one Bruschetta with the Lasagne at the bundle's 40.00, its
            // discount spread by price.
            bill = await Bill(Created, token, Florianska, Pickup, Order(131, 2), Order(133, 1));
            Assert.Equal(("68.00", "12.00", "0.00"), Costs(bill));
            // The two order discounts add up to the bill's 12.00 and stand in a 2:3 ratio.
            Assert.Equal(new[] { "4.80", "7.20" }, bill["orders"].Select(o => (string)o["discount"]));
            // To an address: packaging and the delivery cost, from the minimum order on.
            var address = new { name = "Jan", surname = "Kowalski", city = "Kraków", postCode = "31-042", street = "Rynek Główny", buildingNumber = "1", phoneNumber = "600100200" };
            var refused = await Bill(BadRequest, token, Kazimierz, new { address, paidType = "cash" }, Order(231, 1));
            // One of dish 231 is below the minimum order, so the bill is refused with a 400 whose
            // error names the 30.00 PLN minimum.
            Assert.Contains("30.00 PLN", (string)refused["error"]);
            bill = await Bill(Created, token, Kazimierz, new { address, paidType = "cash" }, Order(231, 2));
            Assert.Equal(("41.00", "0.00", "6.00"), Costs(bill));
        }

        [Fact]
        public async Task ConfirmingTakesTheChosenPointsFromTheWalletOnce()
        {
            var token = await LogIn();
            var bill = await Bill(Created, token, Florianska, Pickup, Order(132, 1, 121));
            // 300 points are worth 3.00, that is 100 points to 1.00.
            Assert.Equal((300, "3.00"), ((int)bill["availablePoints"], (string)bill["availablePointsValue"]));
            var confirm = $"{Florianska}/api/bills/{bill["id"]}?points=";
            // 301 is more than the 300 available and is refused.
            await Call(BadRequest, Put, confirm + 301, token: token);
            var confirmed = (await Call(OK, Put, confirm + 300, token: token))["data"];
            Assert.Equal(("34.00", "3.00", 0), ((string)confirmed["price"], (string)confirmed["discount"], (int)confirmed["availablePoints"]));
            // Confirming the same bill again is refused even with zero points. The wallet stays at
            // 0, so the points were taken once.
            await Call(BadRequest, Put, confirm + 0, token: token);
            Assert.Equal("0", await Wallet(token));
        }

        [Fact]
        public async Task VoucherAddsItsPointsOnce()
        {
            var token = await LogIn();
            var redeem = Panel + "/api/vouchers/redeem";
            var first = await Call(OK, Post, redeem, new { voucher = "KRAK-OW00-0000-0500" }, token);
            Assert.Equal((200, "Dodano 500 pkt."), ((int)first["status"], (string)first["data"]));
            var again = await Call(BadRequest, Post, redeem, new { voucher = "KRAK-OW00-0000-0500" }, token);
            Assert.Equal(400, (int)again["status"]);
            // Only the first of the two redeems counted: the balance reads 800 after one 500-point
            // voucher.
            Assert.Equal("800", await Wallet(token));
        }

        [Fact]
        public async Task AccountsAreUniqueAndTheirTokensHoldOnEveryHost()
        {
            var users = Panel + "/api/users";
            var created = await Call(Created, Post, users, new { email = "ola@example.com", login = "ola", password = "tajne123", phone = "+48600200300" });
            // A login that differs from ola only in case is refused.
            await Call(BadRequest, Post, users, new { email = "ola2@example.com", login = "OLA", password = "tajne123", phone = "+48600200300" });
            await Call(BadRequest, Post, users, new { email = "JAN@example.com", login = "ola2", password = "tajne123", phone = "+48600200300" });
            await Call(Unauthorized, Post, Panel + "/api/auth", new { login = "ola", password = "tajne12" });

            // Signing in by email works as well as by login.
            var token = await LogIn("ola@example.com", "tajne123");
            await Call(OK, Get, $"{Panel}/api/users/{created["data"]["id"]}", token: token);
            // A token from the panel host is accepted on a restaurant host; without a token the
            // same call gets 401.
            await Call(OK, Get, Kazimierz + "/api/bills", token: token);
            await Call(Unauthorized, Get, Kazimierz + "/api/bills");
        }

        [Fact]
        public async Task PaymentProviderAnswersUnpaidUntilThePaymentIsMarkedPaid()
        {
            var token = await LogIn();
            var bill = await Bill(Created, token, Florianska, new { personalPickup = true, paidType = "card_p24" }, Order(131, 1));
            // The bill is confirmed with no points before a payment is created for it.
            await Call(OK, Put, $"{Florianska}/api/bills/{bill["id"]}?points=0", token: token);
            var payment = await Call(Created, Post, Florianska + "/api/payments", new { bill = new { id = bill["id"] }, email = "jan@example.com", typ = "p24" }, token);
            var paymentToken = (string)payment["data"]["p24Token"];

            async Task<(string, string)> Provider()
            {
                // The provider's address also goes through the proxy, so the local server answers
                // it. The redirect is followed, and RequestUri is the final address after it.
                var page = await http.GetAsync("http://secure.przelewy24.pl/trnRequest/" + paymentToken);
                return (page.RequestMessage.RequestUri.ToString(), await page.Content.ReadAsStringAsync());
            }
            var callback = Florianska + "/payments/callback?token=" + paymentToken;
            Assert.Equal((callback, "false"), await Provider());
            // Marking the payment paid directly in the Store flips the answer from false to true,
            // while the redirect target stays the callback.
            server.Services.GetRequiredService<Server.Store>().MarkPaid(paymentToken);
            Assert.Equal((callback, "true"), await Provider());
        }

        /// <summary>
        /// Builds one order line as the API reads it: the dish by id, the quantity, and each
        /// addition as an object holding its id.
        /// </summary>
        static object Order(long dish, int quantity, params long[] additions) => new { dish = new { id = dish }, quantity, additions = additions.Select(id => new { id }) };

        static (string, string, string) Costs(JToken bill) => ((string)bill["price"], (string)bill["discount"], (string)bill["deliveryCost"]);

        async Task<JToken> Bill(HttpStatusCode expected, string token, string restaurant, object fields, params object[] orders)
        {
            var body = JObject.FromObject(fields);
            body["orders"] = JArray.FromObject(orders);
            var reply = await Call(expected, Post, restaurant + "/api/bills", body, token);
            // Successful replies wrap the bill in data. An error reply, such as the refused
            // minimum order, has no data, so the whole reply is returned to read its error.
            return reply["data"] ?? reply;
        }

        async Task<string> LogIn(string login = "jan", string password = "haslo123") =>
            (string)(await Call(OK, Post, Panel + "/api/auth", new { login, password }))["accessToken"];

        /// <summary>
        /// Reads the wallet balance of user 1 as a string.
        /// </summary>
        async Task<string> Wallet(string token) => (string)(await Call(OK, Get, Panel + "/api/users/1", token: token))["userData"]["walletBalance"];

        async Task<JToken> Call(HttpStatusCode expected, HttpMethod method, string url, object body = null, string token = null)
        {
            var request = new HttpRequestMessage(method, url);
            if (body != null)
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            if (token != null)
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            var response = await http.SendAsync(request);
            var text = await response.Content.ReadAsStringAsync();
            // The failure message carries the method, address, status and body, showing what the
            // server answered.
            Assert.True(response.StatusCode == expected, $"{method} {url}: {(int)response.StatusCode} {text}");
            // The body must be JSON, or parsing throws.
            return JToken.Parse(text);
        }

        public void Dispose()
        {
            http.Dispose();
            server.StopAsync().Wait();
        }
    }
}

/*
 * Prepares and runs the program under test for the integration tests, then gives them ways to call
 * it and to read the database. The constructor runs seed.sql against the PostgreSQL test database.
 * It starts the helper script on port 8089 only when nothing answers there yet, then starts
 * API5net.exe under mono on port 8090. It then polls both ports every 500 ms, up to 60 times (30
 * s). Send, Get and Post make blocking HTTP calls that carry the API key and a bearer token.
 * Scalar reads one value straight from the database. The collection definition at the end gives
 * every test class in the "service" collection this one instance, and Dispose kills the processes
 * it started.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using Npgsql;
using Xunit;

namespace API5net.Tests
{
    // Starts the built program (and the Digital Factory stand-in, unless it runs already) on the test data of seed.sql
    public class ServiceFixture : IDisposable
    {
        public const string ApiKey = "api5net-test-key";
        const string BaseAddress = "http://localhost:8090/";
        public const string CountryDatabase = "Host=localhost;Database=api5net_ft;Username=FT_WS;Password=ft_ws_password";

        readonly Process service;
        readonly Process stub;
        readonly HttpClient client = new HttpClient { BaseAddress = new Uri(BaseAddress) };

        public string Token { get; }

        public ServiceFixture()
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            // Goes five directories up from the test output folder to reach the folder that holds
            // stubs/.
            string root = Path.GetFullPath(Path.Combine(bin, "../../../../.."));
            using (var cn = new NpgsqlConnection(CountryDatabase))
            {
                cn.Open();
                new NpgsqlCommand(File.ReadAllText(Path.Combine(bin, "seed.sql")), cn).ExecuteNonQuery();
            }
            // If the port is already taken, stub stays null and Dispose leaves that process alone.
            if (!Listening(8089))
                stub = Start("python3", Path.Combine(root, "stubs/digifactory.py") + " 8089", root);
            service = Start("mono", Path.Combine(bin, "API5net.exe") + " " + BaseAddress, bin);
            // Calls the service class directly, inside the test process, to make the token for
            // shop 141 / 1307.
            Token = Jwt("141", "1307");
            // Stops waiting as soon as both ports accept connections. After 30 s it goes on
            // anyway, and later requests then fail.
            for (int i = 0; i < 60 && !(Listening(8090) && Listening(8089)); i++)
                Thread.Sleep(500);
        }

        static Process Start(string file, string arguments, string directory)
        {
            return Process.Start(new ProcessStartInfo(file, arguments) { WorkingDirectory = directory, UseShellExecute = false });
        }

        static bool Listening(int port)
        {
            // A refused connection throws SocketException, which means the port is not listening
            // yet.
            try { using (new TcpClient("localhost", port)) return true; }
            catch (SocketException) { return false; }
        }

        // A token made by the service's own GetJwtRefresh
        public static string Jwt(string shopId, string shopCode, string country = "FR")
        {
            return new ServiceAPI5net().GetJwtRefresh(shopId, shopCode, country);
        }

        public HttpResponseMessage Send(HttpMethod method, string path, string token, string body = null, string apiKey = ApiKey)
        {
            var request = new HttpRequestMessage(method, path);
            // When apiKey is null the header is left out, which tests use to check how requests
            // without a key are rejected.
            if (apiKey != null)
                request.Headers.Add("X_API_KEY", apiKey);
            if (token != null)
                request.Headers.Add("Authorization", "Bearer " + token);
            if (body != null)
                request.Content = new StringContent(body, Encoding.UTF8, "application/json");
            // Blocks on the async call, so each test request runs in order.
            return client.SendAsync(request).Result;
        }

        public JObject Get(string path, string token = null, string apiKey = ApiKey)
        {
            // A null token falls back to the fixture's Token. The body is parsed as a JSON object
            // whatever the HTTP status is.
            return JObject.Parse(Send(HttpMethod.Get, path, token ?? Token, null, apiKey).Content.ReadAsStringAsync().Result);
        }

        public JObject Post(string path, string body)
        {
            return JObject.Parse(Send(HttpMethod.Post, path, Token, body).Content.ReadAsStringAsync().Result);
        }

        public T Scalar<T>(string sql)
        {
            using (var cn = new NpgsqlConnection(CountryDatabase))
            {
                cn.Open();
                // The result is unboxed straight to T, so T must match the column's .NET type: for
                // example, count(*) gives a bigint and needs long.
                return (T)new NpgsqlCommand(sql, cn).ExecuteScalar();
            }
        }

        public void Dispose()
        {
            // stub is null when the helper was already running, and a process that has already
            // exited is skipped.
            foreach (var p in new[] { service, stub })
                if (p != null && !p.HasExited)
                    p.Kill();
        }
    }

    [CollectionDefinition("service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture>
    {
    }
}

using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Threading;
using System.Web;
using System.Web.Http;
using DorvoMex;
using DorvoMex.Models;
using Newtonsoft.Json;
using QuaviZo.Helper;
using QuaviZo.sources;
using Xunit;

namespace DorvoMex.Tests
{
    /// <summary>
    /// What the start holds once past its gates: the settings in Application["Configuration"] and
    /// the process-wide singletonForTVT connected to the SQL Server stand-in (stubs/SqlServer),
    /// with the project's schema and one user whose password is "secret".
    /// </summary>
    public class BehindTheGates : IDisposable
    {
        public const string Email = "user@example.com";
        public const string Password = "secret";
        public configuration Config;
        private Process sqlServer;

        public BehindTheGates()
        {
            string root = Path.GetDirectoryName(Path.GetDirectoryName(StartTests.SiteRoot()));
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            string data = Path.Combine(Path.GetTempPath(), "backend-tests-" + port + ".db");
            sqlServer = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(root, "stubs", "SqlServer", "bin", "SqlServer.exe") + "\" " + port + " \"" + data + "\"") { UseShellExecute = false });
            for (int i = 0; i < 50 && !accepts(port); i++) Thread.Sleep(100);

            Config = WebApiApplication.loadConfiguration(StartTests.SiteRoot());
            setContext();
            string conn = "Data Source=127.0.0.1," + port + ";Initial Catalog=BackEnd;User ID=sa;Password=sa";
            masterTVTClass tvt = new masterTVTClass(Config.TVToolsDir, 0, true);
            tvt.tvtEVW = new TVToolsLocalDatabase(tvt, conn, "SCAN");
            tvt.tvtEVW.updateDatabaseDefinitionSQL();
            tvt.myCompanyID = 1;
            singletonForTVT s = singletonForTVT.Instance;
            s.TVT = tvt;
            s.TVToolsDir = Config.TVToolsDir;
            s.init = true;

            string errors = "";
            bool success = false;
            helper h = new helper(Config.applicationDir, Config.TVToolsDir, "tests", ref errors, ref success);
            TVTUser u = new TVTUser();
            u.Name = "user";
            u.email = Email;
            u.Password = h.passwordHash(Password);
            tvt.tvtEVW.TVTUserAddSQL(u, 1);
        }

        /// <summary>HttpContext.Current is per thread: set on the thread that sends the requests.</summary>
        public void setContext()
        {
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(TextWriter.Null));
            HttpContext.Current.Application["Configuration"] = Config;
        }

        private static bool accepts(int port)
        {
            try
            {
                using (TcpClient t = new TcpClient("127.0.0.1", port)) return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        public void Dispose()
        {
            if (!sqlServer.HasExited) sqlServer.Kill();
        }
    }

    public class AuthTests : IClassFixture<BehindTheGates>
    {
        private readonly BehindTheGates gates;
        private readonly HttpClient client;

        public AuthTests(BehindTheGates gates)
        {
            this.gates = gates;
            HttpConfiguration config = new HttpConfiguration();
            WebApiConfig.Register(config);
            client = new HttpClient(new HttpServer(config)) { BaseAddress = new Uri("http://127.0.0.1/api/PreparationApi/") };
        }

        private HttpResponseMessage loginS(string password)
        {
            gates.setContext();
            return client.PostAsync("LoginS?username=" + Uri.EscapeDataString(BehindTheGates.Email) + "&password=" + Uri.EscapeDataString(password), null).Result;
        }

        private HttpResponseMessage feastOfTheDay(string token)
        {
            gates.setContext();
            HttpRequestMessage m = new HttpRequestMessage(HttpMethod.Post, "getFeastOfTheDay");
            if (token != null) m.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            return client.SendAsync(m).Result;
        }

        [Fact]
        public void TheRightPasswordGivesATokenWithWhichAnAuthorizedActionRuns()
        {
            HttpResponseMessage r = loginS(BehindTheGates.Password);
            Assert.Equal(HttpStatusCode.OK, r.StatusCode);
            string token = JsonConvert.DeserializeObject<webApiToken>(r.Content.ReadAsStringAsync().Result).Token;
            Assert.False(string.IsNullOrEmpty(token));
            Assert.Equal(BehindTheGates.Email, BearerTokenHandler.validateToken(gates.Config, token).FindFirst(System.Security.Claims.ClaimTypes.Email).Value);

            Assert.Equal(HttpStatusCode.OK, feastOfTheDay(token).StatusCode);
        }

        [Fact]
        public void AWrongPasswordAndABadOrMissingTokenAreRefused()
        {
            Assert.Equal(HttpStatusCode.Unauthorized, loginS("wrong").StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, feastOfTheDay(null).StatusCode);

            configuration other = JsonConvert.DeserializeObject<configuration>(JsonConvert.SerializeObject(gates.Config));
            other.secretKey = "another-signing-key-of-at-least-32-bytes!";
            Assert.Equal(HttpStatusCode.Unauthorized, feastOfTheDay(BearerTokenHandler.createToken(other, BehindTheGates.Email)).StatusCode);
        }
    }
}

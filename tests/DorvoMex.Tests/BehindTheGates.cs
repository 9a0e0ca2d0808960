using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Http;
using DorvoMex;
using Newtonsoft.Json;
using QuaviZo.Helper;
using QuaviZo.sources;
using Xunit;

namespace DorvoMex.Tests
{
    [CollectionDefinition("Behind the gates")]
    public class BehindTheGatesCollection : ICollectionFixture<BehindTheGates> { }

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
        /// <summary>Where the social network's stand-in (stubs/SocialFeed) reads its answers: &lt;host&gt;/&lt;path&gt;.</summary>
        public string SocialData;
        private Process sqlServer;
        private Process licenceServer;
        private Process socialFeed;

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
            // The social network's stand-in (stubs/SocialFeed), with the certificate .ci/run makes (stubs/SocialFeed/make-cert.sh).
            l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int social = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            SocialData = Path.Combine(Path.GetTempPath(), "backend-social-" + social);
            Directory.CreateDirectory(SocialData);
            socialFeed = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(root, "stubs", "SocialFeed", "bin", "SocialFeed.exe") + "\" " + social + " \"" + SocialData + "\" \"" + Path.Combine(root, ".run", "certs", "socialfeed.pfx") + "\"") { UseShellExecute = false });
            // The licence servers' stand-in (stubs/LicenceServer), at the proxy App.config names for the code's outside calls,
            // tunnelling the social network's hosts to their stand-in; the system proxy too (Mono reads http_proxy), as start.sh sets it.
            int proxy = WebRequest.DefaultWebProxy.GetProxy(new Uri("http://ns1.hosting.example/")).Port;
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + proxy);
            licenceServer = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(root, "stubs", "LicenceServer", "bin", "LicenceServer.exe") + "\" " + proxy + " " + social) { UseShellExecute = false });
            for (int i = 0; i < 50 && !accepts(social); i++) Thread.Sleep(100);
            for (int i = 0; i < 50 && !accepts(proxy); i++) Thread.Sleep(100);

            // The site's root, as ASP.NET's host gives it: System.Web's configuration reads it.
            AppDomain.CurrentDomain.SetData(".appPath", StartTests.SiteRoot());
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            Config = WebApiApplication.loadConfiguration(StartTests.SiteRoot());
            setContext();
            string conn = "Data Source=127.0.0.1," + port + ";Initial Catalog=BackEnd;User ID=sa;Password=sa";
            masterTVTClass tvt = new masterTVTClass(Config.TVToolsDir, 0, true);
            tvt.typeDB = masterTVTClass.TYPEDB_SQL;
            tvt.tvtEVW = new TVToolsLocalDatabase(tvt, conn, "SCAN");
            using (SqlConnection c = new SqlConnection(conn))
            {
                c.Open();
                new SqlCommand(File.ReadAllText(Path.Combine(StartTests.SiteRoot(), "App_Data", "schema.sql")), c).ExecuteNonQuery();
            }
            tvt.tvtEVW.updateDatabaseDefinition();
            // Past the gates, as helper.connectToDatabases goes on: the company of the options
            // file signs in, its data is loaded, the folders are set.
            using (SqlConnection c = new SqlConnection(conn))
            {
                c.Open();
                new SqlCommand("INSERT INTO Companies([Name],[password],[level]) VALUES ('BackEnd','secret',0)", c).ExecuteNonQuery();
            }
            string key = "";
            int modePlus = 0;
            tvt.myCompanyID = int.Parse(tvt.tvtEVW.Connect("secret", "BackEnd", ref tvt.IDMachine, null, ref key, ref modePlus));
            tvt.loadDatas(0, 2, null);
            tvt.TVToolsDir = Config.TVToolsDir;
            tvt.VideosDir = Config.TVToolsDir + "\\videos";
            singletonForTVT s = singletonForTVT.Instance;
            s.TVT = tvt;
            s.TVToolsDir = tvt.TVToolsDir;
            s.init = true;

            string errors = "";
            bool success = false;
            helper h = new helper(Config.applicationDir, Config.TVToolsDir, "tests", ref errors, ref success);
            TVTUser u = new TVTUser();
            u.Name = "user";
            u.email = Email;
            u.Password = h.passwordHash(Password);
            tvt.tvtEVW.TVTUserAddSQL(u, tvt.myCompanyID);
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

        /// <summary>An in-process Web API server joined as the start joins it, with the user's token or none.</summary>
        public HttpClient client(bool signedIn)
        {
            HttpConfiguration config = new HttpConfiguration();
            WebApiConfig.Register(config);
            HttpClient c = new HttpClient(new HttpServer(config)) { BaseAddress = new Uri("http://127.0.0.1/api/PreparationApi/") };
            if (signedIn) c.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", BearerTokenHandler.createToken(Config, Email));
            return c;
        }

        /// <summary>POSTs to an action on this thread, with HttpContext.Current set as ASP.NET sets it.</summary>
        public HttpResponseMessage post(HttpClient c, string action, object body = null)
        {
            setContext();
            HttpContent content = body == null ? null : new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            return c.PostAsync(action, content).Result;
        }

        public void Dispose()
        {
            if (!sqlServer.HasExited) sqlServer.Kill();
            if (!licenceServer.HasExited) licenceServer.Kill();
            if (!socialFeed.HasExited) socialFeed.Kill();
        }
    }

}

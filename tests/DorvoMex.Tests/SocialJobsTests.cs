using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Xml;
using Newtonsoft.Json;
using QuaviZo.sources;
using Xunit;

namespace DorvoMex.Tests
{
    /// <summary>The social-feed jobs: getFaceBookDataFromProd6 and getFacebookDatas, and the rules they rest on.</summary>
    [Collection("Behind the gates")]
    public class SocialJobsTests
    {
        private const string MediaList = "/me/media";
        private const string PictureUrl = "https://scontent.cdninstagram.com/v/p1.jpg?x=1";
        private readonly BehindTheGates gates;
        private readonly HttpClient client;
        private readonly string medias;

        public SocialJobsTests(BehindTheGates gates)
        {
            this.gates = gates;
            client = gates.client(true);
            medias = gates.Config.mediasDir;
            FeedServer.answers.Clear();
            FeedServer.asked.Clear();
        }

        /// <summary>A new page id, with FacebookParams.xml holding only entry (when not null).</summary>
        private string newPage(FacebookElt entry = null)
        {
            string page = "p" + Guid.NewGuid().ToString("N");
            FacebookParams fp = new FacebookParams();
            if (entry != null)
            {
                entry.pageId = page;
                fp.Elts.Add(entry);
            }
            Directory.CreateDirectory(Path.Combine(medias, "misc"));
            Assert.True(fp.write(Path.Combine(medias, "misc", "FacebookParams.xml")));
            return page;
        }

        private FacebookElt saved(string page)
        {
            return new FacebookParams().load(Path.Combine(medias, "misc", "FacebookParams.xml")).Elts.Find(e => e.pageId == page);
        }

        private string post(string action, object body = null)
        {
            HttpResponseMessage r = gates.post(client, action, body);
            Assert.Equal(HttpStatusCode.OK, r.StatusCode);
            return JsonConvert.DeserializeObject<string>(r.Content.ReadAsStringAsync().Result);
        }

        private static FacebookElt instagram(string page, int tokenAgeDays)
        {
            return new FacebookElt { pageId = page, token = "t1", tokenDate = DateTime.Now.AddDays(-tokenAgeDays), instagram = true };
        }

        /// <summary>The Instagram media list answers one picture with its caption.</summary>
        private static void serveOnePicture()
        {
            instagramHead h = new instagramHead { data = new List<instagramItem> { new instagramItem { id = "m1", caption = "Bonjour", media_type = "IMAGE", media_url = PictureUrl, timestamp = new DateTime(2026, 3, 2, 10, 0, 0) } } };
            FeedServer.answer(MediaList, 200, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(h)));
            FeedServer.answer("/v/p1.jpg", 200, new byte[] { 1, 2, 3 });
        }

        [Fact]
        public void APagesFeedIsFetchedIntoItsRecordsetZippedAndTheZipsUrlAnswered()
        {
            string page = newPage(new FacebookElt { pageTitle = "Page", token = "t0" });
            serveOnePicture();

            Assert.Equal("https://cloud.example/Mediasbis/" + page + ".zip", post("getFaceBookDataFromProd6", instagram(page, 58)));

            string locus = Path.Combine(medias, "misc", "cache", "rss", page);
            XmlDocument rs = new XmlDocument();
            rs.Load(Path.Combine(locus, "recordset.xml"));
            Assert.Equal("Bonjour", rs.SelectSingleNode("/TVTRSS/Items/Item/title").InnerText);
            Assert.Equal("TELREVEXCloud:/Medias/misc/cache/rss/" + page + "/pictures/dcfile1.jpg", rs.SelectSingleNode("/TVTRSS/Items/Item/Enclosure").InnerText);
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(locus, "pictures", "dcfile1.jpg")));
            string zip = Encoding.ASCII.GetString(File.ReadAllBytes(medias + "bis/" + page + ".zip"));
            Assert.StartsWith("PK", zip);
            Assert.Contains(page + "/recordset.xml", zip);
            Assert.Contains(page + "/pictures/dcfile1.jpg", zip);

            FacebookElt e = saved(page);
            Assert.Equal("Page", e.pageTitle);
            Assert.Equal("t1", e.token);
            Assert.Equal(DateTime.Today, e.lastDone.Date);
        }

        [Fact]
        public void OnThisServerGetFacebookDatasRefreshesInProcessAndAnswersTheRecordset()
        {
            string marker = Path.Combine(gates.Config.TVToolsDir, "prive", "dotnet", "TELREVEXSchedulerScanner", "facebookBraraLinServer.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(marker));
            File.WriteAllText(marker, "");
            try
            {
                string page = newPage(instagram("", 1));
                serveOnePicture();
                Assert.Equal("TELREVEXCloud:/Medias/misc/cache/rss/" + page + "/recordset.xml", post("getFacebookDatas?pageId=" + page));
                Assert.True(File.Exists(medias + "bis/" + page + ".zip"));
                Assert.Equal("error:P3", post("getFacebookDatas?pageId=unknown"));
            }
            finally
            {
                File.Delete(marker);
            }

            // A Yammer page is refreshed here too, not asked of the other installation.
            string yammer = newPage(new FacebookElt { yammer = true });
            Assert.Equal("error:cannot find files (1)", post("getFacebookDatas?pageId=" + yammer));
            Assert.DoesNotContain(FeedServer.asked, u => u.Contains("cloud.example"));
        }

        [Fact]
        public void APageIdMustBeASingleFileName()
        {
            newPage();
            foreach (string id in new[] { "", "..", "a/b", "..\\x" })
            {
                Assert.Equal("error: invalid pageId", post("getFaceBookDataFromProd6", new FacebookElt { pageId = id }));
            }
        }

        [Fact]
        public void ATokenOlderThan59DaysIsNotUsedAndAnExpiredOneIsMarkedNotToUse()
        {
            string old = newPage();
            Assert.Equal("error:cannot find files (1)", post("getFaceBookDataFromProd6", instagram(old, 60)));
            Assert.StartsWith("le token n'est plus valide", saved(old).error);
            Assert.Empty(FeedServer.asked);

            string expired = newPage();
            FeedServer.answer(MediaList, 400, Encoding.UTF8.GetBytes("{\"error\":{\"code\":190,\"message\":\"Session has expired\"}}"));
            post("getFaceBookDataFromProd6", instagram(expired, 1));
            FacebookElt e = saved(expired);
            Assert.True(e.doNotUse);
            Assert.Equal(190, e.errorCode);
            Assert.Equal("Session has expired", e.error);
        }
    }

    /// <summary>
    /// The social network's servers (and the other installation, cloud.example) in this process:
    /// WebRequest.Create hands their URLs to this class, which answers what the test put in for the
    /// URL's path, 404 otherwise. No request leaves the process.
    /// </summary>
    public class FeedServer : IWebRequestCreate
    {
        public static readonly Dictionary<string, KeyValuePair<int, byte[]>> answers = new Dictionary<string, KeyValuePair<int, byte[]>>();
        public static readonly List<string> asked = new List<string>();

        static FeedServer()
        {
            foreach (string host in new[] { "https://graph.instagram.com/", "https://scontent.cdninstagram.com/", "https://cloud.example/" })
            {
                WebRequest.RegisterPrefix(host, new FeedServer());
            }
        }

        public static void answer(string path, int status, byte[] body)
        {
            answers[path] = new KeyValuePair<int, byte[]>(status, body);
        }

        public WebRequest Create(Uri uri)
        {
            return new Request { uri = uri };
        }

        private class Request : WebRequest
        {
            public Uri uri;
            private WebHeaderCollection headers = new WebHeaderCollection();
            public override Uri RequestUri { get { return uri; } }
            public override string Method { get; set; }
            public override string ContentType { get; set; }
            public override long ContentLength { get; set; }
            public override IWebProxy Proxy { get; set; }
            public override ICredentials Credentials { get; set; }
            public override int Timeout { get; set; }
            public override WebHeaderCollection Headers { get { return headers; } set { headers = value; } }
            public override Stream GetRequestStream() { return new MemoryStream(); }

            public override WebResponse GetResponse()
            {
                asked.Add(uri.ToString());
                KeyValuePair<int, byte[]> a;
                if (!answers.TryGetValue(uri.AbsolutePath, out a)) a = new KeyValuePair<int, byte[]>(404, new byte[0]);
                Response r = new Response { uri = uri, body = a.Value };
                if (a.Key != 200) throw new WebException("The remote server returned an error: (" + a.Key + ").", null, WebExceptionStatus.ProtocolError, r);
                return r;
            }
        }

        private class Response : WebResponse
        {
            public Uri uri;
            public byte[] body;
            public override Uri ResponseUri { get { return uri; } }
            public override long ContentLength { get { return body.Length; } set { } }
            public override string ContentType { get { return "application/json"; } set { } }
            public override WebHeaderCollection Headers { get { return new WebHeaderCollection(); } }
            public override Stream GetResponseStream() { return new MemoryStream(body); }
            public override void Close() { }
        }
    }
}

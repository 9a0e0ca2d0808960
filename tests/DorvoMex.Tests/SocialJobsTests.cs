/*
 * Drives the social-feed actions through signed-in posts and checks what they leave on disk. Each
 * test writes a fresh FacebookParams.xml under mediasDir/misc that holds one entry with a unique
 * page id. It lays out the remote answers as files under gates.SocialData, named by host and path,
 * with a .status file beside one for any code other than 200. It then posts an action and checks
 * the recordset, the pictures, the zip and the entry written back to the params file. Every test
 * rewrites the same params file.
 */
using System;
using System.Collections.Generic;
using System.IO;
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
        /// <summary>
        /// The media_url the feed gives. answer() stores its body under host and path only, with no
        /// query part.
        /// </summary>
        private const string PictureUrl = "https://scontent.cdninstagram.com/v/p1.jpg?x=1";
        private readonly BehindTheGates gates;
        /// <summary>
        /// Zips are found by appending "bis/" to this string, so they sit in a folder whose name is
        /// mediasDir followed by "bis".
        /// </summary>
        private readonly string medias;

        public SocialJobsTests(BehindTheGates gates)
        {
            this.gates = gates;
            medias = gates.Config.mediasDir;
        }

        /// <summary>A new page id, with FacebookParams.xml holding only entry (when not null).</summary>
        private string newPage(FacebookElt entry = null)
        {
            // The "N" format gives 32 hex digits with no hyphens, so each test gets its own page
            // id and cache folder, and the id stays a single file name.
            string page = "p" + Guid.NewGuid().ToString("N");
            FacebookParams fp = new FacebookParams();
            if (entry != null)
            {
                // The id is overwritten so that saved() can find the entry again after the action
                // rewrites the file.
                entry.pageId = page;
                fp.Elts.Add(entry);
            }
            Directory.CreateDirectory(Path.Combine(medias, "misc"));
            // write reports failure as false, so the test stops here instead of failing later for
            // a less clear reason.
            Assert.True(fp.write(Path.Combine(medias, "misc", "FacebookParams.xml")));
            return page;
        }

        private FacebookElt saved(string page)
        {
            // List.Find returns null when no entry has this id.
            return new FacebookParams().load(Path.Combine(medias, "misc", "FacebookParams.xml")).Elts.Find(e => e.pageId == page);
        }

        private string post(string action, object body = null)
        {
            // postAs already asserts HTTP 200, so failures arrive as "error:..." strings inside an
            // OK answer.
            return gates.postAs<string>(BehindTheGates.Email, action, body);
        }

        private static FacebookElt instagram(string page, int tokenAgeDays)
        {
            // tokenDate is set tokenAgeDays back: the tests use 1 and 58 days as fresh and 60 as
            // too old.
            return new FacebookElt { pageId = page, token = "t1", tokenDate = DateTime.Now.AddDays(-tokenAgeDays), instagram = true };
        }

        /// <summary>What the social network's stand-in answers for https://host/path: body, with status when not 200.</summary>
        private void answer(string host, string path, int status, byte[] body)
        {
            // The path starts with "/", so it is appended as text rather than passed to
            // Path.Combine, which would treat it as rooted. Example: graph.instagram.com with
            // /me/media gives SocialData/graph.instagram.com/me/media.
            string file = Path.Combine(gates.SocialData, host) + path;
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, body);
            // Answer files stay on disk between tests, so a 200 answer deletes any .status file
            // left for the same path.
            if (status == 200) File.Delete(file + ".status");
            else File.WriteAllText(file + ".status", status.ToString());
        }

        /// <summary>The Instagram media list answers one picture with its caption.</summary>
        private void serveOnePicture()
        {
            // One IMAGE item, whose caption "Bonjour" becomes the recordset item's title.
            instagramHead h = new instagramHead { data = new List<instagramItem> { new instagramItem { id = "m1", caption = "Bonjour", media_type = "IMAGE", media_url = PictureUrl, timestamp = new DateTime(2026, 3, 2, 10, 0, 0) } } };
            answer("graph.instagram.com", "/me/media", 200, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(h)));
            answer("scontent.cdninstagram.com", "/v/p1.jpg", 200, new byte[] { 1, 2, 3 });
        }

        [Fact]
        public void APagesFeedIsFetchedIntoItsRecordsetZippedAndTheZipsUrlAnswered()
        {
            // The stored entry has a title and token t0. The posted entry has token t1 and no
            // title. Afterwards the saved entry has title "Page" and token t1.
            string page = newPage(new FacebookElt { pageTitle = "Page", token = "t0" });
            serveOnePicture();

            // A token 58 days old is still used, and the answer is the zip's URL.
            Assert.Equal("https://cloud.example/Mediasbis/" + page + ".zip", post("getFaceBookDataFromProd6", instagram(page, 58)));

            string locus = Path.Combine(medias, "misc", "cache", "rss", page);
            XmlDocument rs = new XmlDocument();
            rs.Load(Path.Combine(locus, "recordset.xml"));
            Assert.Equal("Bonjour", rs.SelectSingleNode("/TVTRSS/Items/Item/title").InnerText);
            // The enclosure gives the picture under the TELREVEXCloud:/Medias prefix instead of
            // mediasDir, and the first picture is named dcfile1.jpg.
            Assert.Equal("TELREVEXCloud:/Medias/misc/cache/rss/" + page + "/pictures/dcfile1.jpg", rs.SelectSingleNode("/TVTRSS/Items/Item/Enclosure").InnerText);
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(locus, "pictures", "dcfile1.jpg")));
            // The zip is read as ASCII only to find the PK signature and the entry names, which
            // show the page folder packed with its recordset and picture.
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
            // The action runs the refresh in this process while this file exists. The finally
            // block removes it so that other tests do not see it.
            string marker = Path.Combine(gates.Config.TVToolsDir, "prive", "dotnet", "TELREVEXSchedulerScanner", "facebookBraraLinServer.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(marker));
            File.WriteAllText(marker, "");
            try
            {
                string page = newPage(instagram("", 1));
                serveOnePicture();
                // On this path the answer is the recordset's cloud path, yet the zip is still
                // written.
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
            // Once the marker is gone, a Yammer entry with no feed served still gets a local
            // answer.
            Assert.Equal("error:cannot find files (1)", post("getFacebookDatas?pageId=" + yammer));
        }

        [Fact]
        public void APageIdMustBeASingleFileName()
        {
            // A params file with no entries is enough, because the id is refused before any
            // lookup.
            newPage();
            // Empty, parent-folder, forward-slash and backslash ids are each refused.
            foreach (string id in new[] { "", "..", "a/b", "..\\x" })
            {
                Assert.Equal("error: invalid pageId", post("getFaceBookDataFromProd6", new FacebookElt { pageId = id }));
            }
        }

        [Fact]
        public void ATokenOlderThan59DaysIsNotUsedAndAnExpiredOneIsMarkedNotToUse()
        {
            string old = newPage();
            serveOnePicture();
            // A 60-day-old token gives the same error as no data: the reason is saved on the entry
            // and no recordset is written.
            Assert.Equal("error:cannot find files (1)", post("getFaceBookDataFromProd6", instagram(old, 60)));
            Assert.StartsWith("le token n'est plus valide", saved(old).error);
            Assert.False(File.Exists(Path.Combine(medias, "misc", "cache", "rss", old, "recordset.xml")));

            string expired = newPage();
            // An HTTP 400 with error code 190 leads to the entry being marked not to use, with the
            // code and message copied onto it.
            answer("graph.instagram.com", "/me/media", 400, Encoding.UTF8.GetBytes("{\"error\":{\"code\":190,\"message\":\"Session has expired\"}}"));
            post("getFaceBookDataFromProd6", instagram(expired, 1));
            FacebookElt e = saved(expired);
            Assert.True(e.doNotUse);
            Assert.Equal(190, e.errorCode);
            Assert.Equal("Session has expired", e.error);
        }
    }
}

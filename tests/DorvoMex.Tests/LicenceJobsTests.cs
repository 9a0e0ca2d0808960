/*
 * Tests the order and licence actions end to end through the shared host. Each test signs in as a
 * user made once per e-mail and briefly swaps the configured medias URL, since the actions check
 * it. It then posts the action and checks the reply, the database and the files left in the "bis"
 * directory. The month's orders live as "*Command.txt" files in the private medias folder, which
 * the constructor and Dispose clear. A refused call shows up as a null reply with no new file or
 * row.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DorvoMex.Models;
using QuaviZo.sources;
using Xunit;

namespace DorvoMex.Tests
{
    /// <summary>
    /// The licence and order back office: getLCommandes and getLicences, and the checks they rest
    /// on. Their licence servers can't be had here: chercheLicenses finds no products and the
    /// literal ns1.*.example hosts are answered by their stand-in (stubs/LicenceServer, the proxy
    /// App.config names), which refuses, so only the local work is done.
    /// </summary>
    [Collection("Behind the gates")]
    public class LicenceJobsTests : IDisposable
    {
        // the e-mails and hosts the actions' own checks accept
        private const string OrdersEmail = "admin1@cloud.example";
        private const string LicencesEmail = "jdoe@mail.example";
        private const string OrdersURL = "http://n6.hosting.example/Medias";
        private const string LicencesURL = "http://n6.example/Medias";
        private readonly BehindTheGates gates;
        private readonly TVToolsLocalDatabase db;
        private readonly string prive;
        private readonly string bis;

        public LicenceJobsTests(BehindTheGates gates)
        {
            this.gates = gates;
            db = QuaviZo.Helper.singletonForTVT.Instance.TVT.tvtEVW;
            prive = Path.Combine(gates.Config.mediasDir, "prive");
            // A sibling of the medias directory, not a subfolder, matching the "bis/" that replies
            // put after the medias URL, so a reply's file name is found here.
            bis = gates.Config.mediasDir + "bis";
            // Created first because Directory.GetFiles in Dispose throws on a missing folder;
            // Dispose then clears orders left by an earlier run.
            Directory.CreateDirectory(prive);
            Dispose();
        }

        /// <summary>No order of the month before or after a test.</summary>
        public void Dispose()
        {
            // The pattern takes both currentCommand.txt and previousCommand.txt.
            foreach (string f in Directory.GetFiles(prive, "*Command.txt")) File.Delete(f);
        }

        /// <summary>A user of its own, with the administrator right (41) when admin, made once.</summary>
        private TVTUser user(string email, bool admin = true, int parent = 0, int level = 0)
        {
            // Looked up by e-mail first, so later calls get the same row and no duplicate; the
            // admin flag counts only when the user is first made.
            TVTUser u = db.getTELREVEXUserSQL(email, 0, 0);
            if (u != null) return u;
            u = new TVTUser { Name = email.Split('@')[0], email = email, Admin = parent, startingLevel = level };
            // Right 41 is set on R and then packed into rightString, the "id:value" list the row
            // stores.
            if (admin) u.R.rights[41] = 1;
            u.rightString = u.R.saveRights();
            db.TVTUserAddSQL(u, 1);
            return u;
        }

        private T post<T>(string email, string mediasURL, string action, object body = null)
        {
            // The host is read from the shared config, so it is swapped for this call only and
            // restored in finally even when postAs throws, leaving later tests the original URL.
            string url = gates.Config.mediasURL;
            gates.Config.mediasURL = mediasURL;
            try
            {
                return gates.postAs<T>(email, action, body);
            }
            finally
            {
                gates.Config.mediasURL = url;
            }
        }

        private List<LCommande> commandes(int com, int var1 = 0, string email = OrdersEmail, string mediasURL = OrdersURL)
        {
            // Makes sure the signed-in user exists and holds right 41.
            user(email);
            // com picks the operation (16 spreadsheet, 6 order creation, 27 licence deletion
            // here); var1 carries its argument, such as the licence item id.
            return post<List<LCommande>>(email, mediasURL, "getLCommandes", new TVTAwesomiumParams { com = com, var1 = var1 });
        }

        /// <summary>This month's order as the monthly order keeps it ("year,month,id"); none before it.</summary>
        private void orderOfTheMonth()
        {
            // Today's year and month mark the order as this month's; 12 is its id.
            File.WriteAllText(Path.Combine(prive, "currentCommand.txt"), DateTime.Now.Year + "," + DateTime.Now.Month + ",12");
        }

        [Fact]
        public void TheMonthlyBillingSpreadsheetIsMadeFromItsTemplate()
        {
            orderOfTheMonth();
            List<LCommande> res = commandes(16);

            Assert.Single(res);
            Assert.StartsWith(OrdersURL + "bis/exportPourFacture_", res[0].message);
            // The file name is the reply's URL minus its "bis/" prefix, resolved in the bis
            // directory.
            string file = Path.Combine(bis, res[0].message.Substring((OrdersURL + "bis/").Length));
            using (DevExpress.Spreadsheet.Workbook w = new DevExpress.Spreadsheet.Workbook())
            {
                w.LoadDocument(file, DevExpress.Spreadsheet.DocumentFormat.Xlsx);
                Assert.Equal(7, w.Worksheets.Count);
            }
            File.Delete(file);
        }

        [Fact]
        public void WhatTheLicenceServerRefusesIsNotDoneLocally()
        {
            // no order of the month yet: the server is asked to create it and refuses
            Assert.Null(commandes(6));
            // Nothing is written locally when the server refuses the order.
            Assert.False(File.Exists(Path.Combine(prive, "currentCommand.txt")));

            // a licence is deleted from its level only once the server has found it
            int level = db.ScheduleLevelsAddSubLevelSQL(1, 0, "lic-" + Guid.NewGuid().ToString("N"), "", 0);
            TVTLicence l = new TVTLicence { level = level };
            l.ldi.Add(new TVTLicenceItem { level = level, name = "ABCDEFGHIJKL" });
            db.TVTLicenceItemsUpdateAllSQL(l);
            // Deleting item compteur is refused by the server, so the reply is null and the row
            // stays.
            Assert.Null(commandes(27, l.ldi[0].compteur));
            Assert.Single(db.getTVTLicenceItemListSQL(level));
        }

        [Fact]
        public void LastMonthsBillingHasNoLicencesTheServerRefuses()
        {
            // last month's order is billed: the server is asked for its licences and finds none
            orderOfTheMonth();
            // An order of an earlier month makes com 16 bill it, asking the server for its
            // licences.
            File.WriteAllText(Path.Combine(prive, "previousCommand.txt"), "2020,1,11");
            List<LCommande> res = commandes(16);

            Assert.Single(res);
            Assert.Empty(res[0].lics);
            Assert.StartsWith(OrdersURL + "bis/exportPourFacture_", res[0].message);
            File.Delete(Path.Combine(bis, res[0].message.Substring((OrdersURL + "bis/").Length)));
        }

        [Fact]
        public void TheRightsHostEMailAndCommandChecksRefuseOrders()
        {
            orderOfTheMonth();
            // Counted before the calls, as bis may not exist yet, to show the refused calls make
            // no spreadsheet.
            int made = Directory.Exists(bis) ? Directory.GetFiles(bis).Length : 0;

            // Refused in turn: a user without right 41, a wrong host, the e-mail of the licences
            // side, and com 40.
            user("support1@hosting.example", false);
            Assert.Null(post<List<LCommande>>("support1@hosting.example", OrdersURL, "getLCommandes", new TVTAwesomiumParams { com = 16 }));
            Assert.Null(commandes(16, 0, OrdersEmail, "http://127.0.0.1/Medias"));
            Assert.Null(commandes(16, 0, LicencesEmail));
            Assert.Null(commandes(40));
            Assert.Equal(made, Directory.Exists(bis) ? Directory.GetFiles(bis).Length : 0);
        }

        /// <summary>A customer under a dealer under a head user of parent 989, on a level under another.</summary>
        private TVTUser customer(int headParent)
        {
            string n = Guid.NewGuid().ToString("N");
            // The dealer's level sits at the top and the customer's level under it; the users form
            // head, dealer, customer through Admin.
            int top = db.ScheduleLevelsAddSubLevelSQL(1, 0, "dealer-" + n, "", 0);
            int level = db.ScheduleLevelsAddSubLevelSQL(1, top, "customer-" + n, "", 0);
            // The head's Admin is headParent: 989 passes the hierarchy check and 990 does not.
            TVTUser head = user("head-" + n + "@test.example", false, headParent);
            TVTUser dealer = user("dealer-" + n + "@test.example", false, head.Compteur, top);
            return user("customer-" + n + "@test.example", false, dealer.Compteur, level);
        }

        private List<TvtLicence> licences(TVTUser u, string email = LicencesEmail, string mediasURL = LicencesURL)
        {
            user(email);
            // generatePdf=true asks for a PDF of the list besides the licences.
            return post<List<TvtLicence>>(email, mediasURL, "getLicences?userID=" + u.Compteur + "&generatePdf=true");
        }

        [Fact]
        public void ACustomersLicencesComeWithTheirPdf()
        {
            TVTUser u = customer(989);
            TVTLicence l = new TVTLicence { level = u.startingLevel };
            l.ldi.Add(new TVTLicenceItem { level = u.startingLevel, name = "ABCDEFGHIJKL", dtStart = new DateTime(2025, 1, 1), dtEnd = new DateTime(2026, 1, 31), nbreDiffs = 3 });
            l.ldi.Add(new TVTLicenceItem { level = u.startingLevel, name = "MNOPQRSTUVWX", type = 5, types = "Pro" });
            // Each item's fields are packed into its stored parameters before the update.
            l.ldi.ForEach(i => i.faitArgument());
            db.TVTLicenceItemsUpdateAllSQL(l);

            List<TvtLicence> res = licences(u).OrderBy(x => x.name).ToList();

            // Names come back in groups of four joined by hyphens: "ABCDEFGHIJKL" becomes
            // "ABCD-EFGH-IJKL".
            Assert.Equal(new[] { "ABCD-EFGH-IJKL", "MNOP-QRST-UVWX" }, res.Select(x => x.name));
            // The item with no type reads "TVTLA1Vs"; the one with types "Pro" reads "Pro".
            Assert.Equal(new[] { "TVTLA1Vs", "Pro" }, res.Select(x => x.ltype));
            Assert.Equal(3, res[0].nbreDiffs);
            Assert.Equal(new DateTime(2026, 1, 31), res[0].dtEnd);
            // Exactly one licence carries the PDF's URL; the others have an empty message.
            string message = res.Select(x => x.message).Single(m => m != "");
            Assert.StartsWith(LicencesURL + "bis/licences_", message);
            string file = Path.Combine(bis, message.Substring((LicencesURL + "bis/").Length));
            string pdf = string.Concat(UglyToad.PdfPig.PdfDocument.Open(File.ReadAllBytes(file)).GetPages().Select(p => p.Text));
            File.Delete(file);
            // Each PDF line holds name, type, dd/MM/yyyy range and diffs, parted by two spaces.
            Assert.Contains("ABCD-EFGH-IJKL  TVTLA1Vs  01/01/2025 - 31/01/2026  3", pdf);
            Assert.Contains(u.Name, pdf);
        }

        private void setAdministrator(TVTUser u, bool admin)
        {
            u.R.rights[41] = admin ? 1 : 0;
            u.rightString = u.R.saveRights();
            db.TVTUserUpdateSQL(u);
        }

        [Fact]
        public void TheRightsHostAndHierarchyChecksRefuseLicences()
        {
            TVTUser u = customer(989);
            // A customer with no licences gives an empty list, not null, which sets it apart from
            // the refusals below.
            Assert.Empty(licences(u));

            TVTUser signedIn = user(LicencesEmail);
            // The user is shared across tests through the lookup in user(), so the right is
            // restored in finally.
            setAdministrator(signedIn, false);
            try
            {
                Assert.Null(licences(u));
            }
            finally
            {
                setAdministrator(signedIn, true);
            }
            Assert.Null(licences(u, LicencesEmail, OrdersURL));
            Assert.Null(licences(customer(990)));
        }
    }
}

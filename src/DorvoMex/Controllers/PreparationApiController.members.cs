using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using DorvoMex.Models;
using QuaviZo.sources;

namespace DorvoMex.Controllers
{
    /// <summary>The checks and small helpers the actions call unqualified.</summary>
    public partial class PreparationApiController : ApiController
    {
        /// <summary>
        /// The licence product list of the licence server (JJServer). That server can't be had
        /// here: the list is empty, the callers' "cannot get licences" case.
        /// </summary>
        private IEnumerable<Produit1> chercheLicenses(bool all, int type = 0)
        {
            AjouteDebug("chercheLicenses: the licence server is not available");
            return new List<Produit1>();
        }

        /// <summary>A licence code in its dashed form: ABCDEFGHIJKL gives ABCD-EFGH-IJKL.</summary>
        private string convertToLicenceWithMinus(string code)
        {
            if (code == null) return "";
            string c = code.Trim().Replace("-", "");
            string res = "";
            for (int i = 0; i < c.Length; i += 4)
            {
                if (res != "") res += "-";
                res += c.Substring(i, Math.Min(4, c.Length - i));
            }
            return res;
        }

        /// <summary>Whether u is the signed-in user or one of the users under it (Admin is the parent user).</summary>
        private bool verifieSiUserEstAccessible(myViewBag v, TVTUser u)
        {
            return u.Compteur == v.tvtUser.Compteur || findIfUserIsAUserOfAdmin(v, u.Admin, v.tvtUser.Compteur);
        }

        /// <summary>Every user under u (children, their children, ...) among all.</summary>
        private List<TVTUser> getAllChildUsers(TVTUser u, List<TVTUser> res, List<TVTUser> all)
        {
            if (res == null) res = new List<TVTUser>();
            foreach (TVTUser c in all)
            {
                if (c.Admin == u.Compteur && c.Compteur != u.Compteur && !res.Exists(x => x.Compteur == c.Compteur))
                {
                    res.Add(c);
                    getAllChildUsers(c, res, all);
                }
            }
            return res;
        }

        /// <summary>Whether schedule level `level` is the user's starting level or under it.</summary>
        private bool verifieSiScheduleLevelEstAccessible(myViewBag v, int level, int mode)
        {
            int id = level;
            for (int max = 0; max < 50 && id != 0; max++)
            {
                if (id == v.tvtUser.startingLevel) return true;
                List<ScheduleLevels> sls = v.myTVTHelper.TVT.tvtEVW.getScheduleLevelsListSQL(v.myTVTHelper.TVT.myCompanyID, v.tvtUser, id, 0, "");
                if (sls == null || sls.Count == 0 || sls[0].level == id) return false;
                id = sls[0].level;
            }
            return false;
        }

        /// <summary>Fills the feed cache MediasDir\misc\cache\rss\&lt;pageId&gt; of one page.</summary>
        private string getFacebook(myViewBag v, FacebookParams fp, FacebookElt fe)
        {
            if (fe.instagram) return getInstagram(v, fp, fe);
            return getFacebookFromProd6(v, fe);
        }

        /// <summary>Empties a feed's pictures folder.</summary>
        private void seLogerFaitMenage(string dir)
        {
            try
            {
                if (!Directory.Exists(dir)) return;
                foreach (string f in Directory.GetFiles(dir)) File.Delete(f);
            }
            catch (Exception e)
            {
                AjouteDebug("seLogerFaitMenage error for " + dir + ": " + e.Message);
            }
        }

        /// <summary>Number of the picture already downloaded from url (locus\pictures\dcfile&lt;n&gt;.*), 0 if none.</summary>
        private int retourneNumeroImage(seLogerPictures slp, string url, string locus)
        {
            if (slp == null || slp.slFieldps == null) return 0;
            foreach (slFieldP p in slp.slFieldps)
            {
                if (p.original == url && Directory.Exists(locus + "\\pictures") && Directory.GetFiles(locus + "\\pictures", "dcfile" + p.num + ".*").Length > 0) return p.num;
            }
            return 0;
        }

        /// <summary>
        /// The customer's licences as a PDF, made like the other documents of the code: the Word
        /// template applicationDir\Licences.docx with #NAME, #LEVEL and #LICENCES replaced, saved
        /// as MediasDir\bis\licences_&lt;id&gt;.pdf. Answers its file name (returnFilename) or its
        /// URL, "Error" when it can't be made.
        /// </summary>
        private Task<string> generePDFForLicence(myViewBag v, TVTUser u, List<TVTLicenceItem> lics, string levelName, ScheduleLevels sl, List<Produit1> lp, bool returnFilename)
        {
            try
            {
                configuration c = HttpContext.Current.Application["Configuration"] as configuration;
                string lines = "";
                foreach (TVTLicenceItem l in lics)
                {
                    lines += convertToLicenceWithMinus(l.name) + "  " + (l.type == 0 ? "TVTLA1Vs" : l.types != "" ? l.types : getTypeSFromType(lp, l.type)) + "  " + l.dtStart.ToString("dd/MM/yyyy") + " - " + l.dtEnd.ToString("dd/MM/yyyy") + "  " + l.nbreDiffs + "\n";
                }
                using (DevExpress.XtraRichEdit.RichEditDocumentServer srv = new DevExpress.XtraRichEdit.RichEditDocumentServer())
                {
                    if (!srv.LoadDocument(c.applicationDir + "\\Licences.docx", DevExpress.XtraRichEdit.DocumentFormat.OpenXml)) return Task.FromResult("Error");
                    DevExpress.XtraRichEdit.API.Native.Document d = srv.Document;
                    string[,] fields = { { "#NAME", u.Name }, { "#LEVEL", levelName }, { "#LICENCES", lines } };
                    for (int i = 0; i < fields.GetLength(0); i++)
                    {
                        foreach (DevExpress.XtraRichEdit.API.Native.DocumentRange r in d.FindAll(fields[i, 0], DevExpress.XtraRichEdit.API.Native.SearchOptions.None, d.Range)) d.Replace(r, fields[i, 1]);
                    }
                    string id = Guid.NewGuid().ToString();
                    string name = "licences_" + id.Substring(id.LastIndexOf('-') + 1) + ".pdf";
                    string filename = v.MediasDir + "bis\\" + name;
                    creeTousDirectory(filename);
                    using (FileStream f = new FileStream(filename, FileMode.Create))
                    {
                        srv.ExportToPdf(f, new DevExpress.XtraPrinting.PdfExportOptions());
                    }
                    return Task.FromResult(returnFilename ? filename : v.MediasURL + "bis/" + name);
                }
            }
            catch (Exception e)
            {
                AjouteDebug("generePDFForLicence Exception error:" + e.Message);
            }
            return Task.FromResult("Error");
        }

        /// <summary>The support tracker's data, read once (getRedmineDatas) and kept.</summary>
        private redmineDatas myRedmineDatas;

        /// <summary>The map-image file (mapBoxEnregs.xml) is read and written by one request at a time.</summary>
        private static readonly object mapBoxLock = new object();

        /// <summary>A file path with the characters a file name can't hold (other than the separators) replaced by _.</summary>
        private string sanitizeFilename(string path)
        {
            foreach (char c in new[] { '*', '?', '"', '<', '>', '|' })
            {
                path = path.Replace(c, '_');
            }
            return new string(path.Select(c => char.IsControl(c) ? '_' : c).ToArray());
        }

        /// <summary>0 for a name a user may give (no markup or path characters), -1 otherwise; "" is refused unless allowEmpty.</summary>
        private int validateString(string s, bool allowEmpty)
        {
            if (string.IsNullOrEmpty(s)) return allowEmpty ? 0 : -1;
            return s.IndexOfAny(new[] { '<', '>', '"', '\\', '/', '&' }) != -1 || s.Any(char.IsControl) ? -1 : 0;
        }

        /// <summary>True when no other user than u has e-mail mail.</summary>
        private bool verifieSiMailExiste(TVTUser u, List<TVTUser> users, string mail)
        {
            return users == null || !users.Exists(x => x.Compteur != u.Compteur && string.Equals(x.email, mail, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Whether user userId is adminId or under it.</summary>
        private bool findIfUserIsAUserOfAdmin(myViewBag v, int userId, int adminId)
        {
            for (int max = 0; max < 20 && userId != 0; max++)
            {
                if (userId == adminId) return true;
                TVTUser u = v.myTVTHelper.TVT.tvtEVW.getTVTUserFromIdSQL(userId);
                if (u == null || u.Admin == userId) return false;
                userId = u.Admin;
            }
            return false;
        }

        private void updateLastModifiedDate(myViewBag v, int id)
        {
            updateLastModifiedDateForDirectory(v, id, DateTime.Now, false);
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
            int id = u.Compteur;
            int admin = u.Admin;
            for (int max = 0; max < 20; max++)
            {
                if (id == v.tvtUser.Compteur) return true;
                if (admin == 0 || admin == id) return false;
                TVTUser parent = v.myTVTHelper.TVT.tvtEVW.getTELREVEXUserFromIdSQL(admin);
                if (parent == null) return false;
                id = parent.Compteur;
                admin = parent.Admin;
            }
            return false;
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
    }
}

using System;
using System.Collections.Generic;
using System.Net;
using System.Web.Http;
using DorvoMex.Models;
using Newtonsoft.Json;
using QuaviZo.sources;

namespace DorvoMex.Controllers
{
    /// <summary>Media-library helpers of the upload and listing code.</summary>
    public partial class PreparationApiController : ApiController
    {
        /// <summary>
        /// The path (relative to its library, as getFullMediaItemName1 gives it) when it lies in
        /// the user's part of the library: under the starting level of that kind (0 media,
        /// 5 databases, else designs) or one of the media folders the user is authorized to;
        /// null otherwise.
        /// </summary>
        private object verifyIfUserCanAccessMedia(myViewBag v, string path, int type, bool write = false, MediaItems mi = null, bool b = false)
        {
            TVTUser u = v.tvtUser;
            List<int> roots = new List<int>();
            if (type == 0) roots.AddRange(new[] { u.startingLevelVideos, u.authorizeMediasDirectoryId1, u.authorizeMediasDirectoryId2, u.authorizeMediasDirectoryId3 });
            else if (type == 5) roots.Add(u.startingLevelDatabase);
            else roots.Add(u.startingLevelDesigns);
            string p = (path ?? "").TrimEnd('\\').ToLower();
            foreach (int id in roots)
            {
                if (id == 0) continue;
                string root = getFullMediaItemName1(v, id, "").TrimEnd('\\').ToLower();
                if (root == "" || p == root || p.StartsWith(root + "\\")) return path;
            }
            AjouteDebug("verifyIfUserCanAccessMedia refused " + path + " type=" + type + " for " + u.email);
            return null;
        }

        /// <summary>Adds media item mi (under root) to l in the form the web pages list.</summary>
        private void addMediaItem(myViewBag v, MediaItems mi, List<TvtAngMediaItem> l, string root, int type, int notBase64, bool attached, int sp = 0)
        {
            TvtAngMediaItem t = new TvtAngMediaItem();
            t.id = mi.compteur;
            t.text = mi.name;
            t.parent = mi.level;
            t.type = mi.type;
            t.subtype = mi.subtype;
            t.dirType = mi.dirType;
            t.hasItems = mi.dirType == 1;
            t.root = root;
            t.fileUrl = v.MediasURL + "/videos/" + (root + mi.name).Replace('\\', '/');
            t.sizex = mi.sizex;
            t.sizey = mi.sizey;
            t.duration = mi.duration;
            t.title = mi.title;
            t.description = mi.description;
            t.lastModified = mi.lastModified.ToString("dd/MM/yyyy HH:mm:ss");
            t.canvaId = mi.canvaId;
            t.encoded = mi.encoded;
            t.attached = attached;
            t.sp = sp;
            l.Add(t);
        }

        /// <summary>Marks folder dirID (and, with parents, the folders above it) changed at dt.</summary>
        private void updateLastModifiedDateForDirectory(myViewBag v, int dirID, DateTime dt, bool parents)
        {
            masterTVTClass tvt = v.myTVTHelper.TVT;
            for (int max = 0; max < 50 && dirID != 0; max++)
            {
                MediaItems mi = tvt.tvtEVW.getMediaItemFromIdSQL(tvt.myCompanyID, dirID);
                if (mi == null) return;
                mi.lastModified = dt;
                tvt.tvtEVW.updateModifsMediaItemsSQL(mi, v.tvtUser.Compteur, 1);
                if (!parents || mi.level == dirID) return;
                dirID = mi.level;
            }
        }

        /// <summary>
        /// The credentials of another installation (name cloud) from the vault file
        /// TVToolsDir\prive\coffres.xml, signed in on it with its LoginS: token set, or null and
        /// the reason.
        /// </summary>
        private coffreCredential connectToOtherCloud(myViewBag v, string cloud, ref string reason)
        {
            coffreCredentialsHead h = new coffreCredentialsHead();
            coffreCredentialsHead coffres = h.load(v.TVToolsDir + "\\prive\\coffres.xml");
            coffreCredential c = coffres == null ? null : coffres.coffres.Find(x => x.name == cloud);
            if (c == null)
            {
                reason = "no credentials for " + cloud + " " + h.error;
                return null;
            }
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.Headers.Add("Content-Type", "application/json");
                    string answer = client.UploadString(c.url + "/LoginS", JsonConvert.SerializeObject(new { command1 = c.user, command2 = c.password }));
                    c.token = JsonConvert.DeserializeObject<webApiToken>(answer).Token;
                }
                return c;
            }
            catch (Exception e)
            {
                reason = "cannot sign in on " + cloud + ": " + e.Message;
                return null;
            }
        }

        private bool testIfUserIsVisioScreenAdmin(myViewBag v)
        {
            return testIfUserIsZenbeTecAdmin(v);
        }

        /// <summary>0 when the file name (without extension) holds only letters, digits, space, _ and -; else -1.</summary>
        private int validateString1(string name)
        {
            string n = System.IO.Path.GetFileNameWithoutExtension(name ?? "");
            foreach (char c in n)
            {
                if (!char.IsLetterOrDigit(c) && c != ' ' && c != '_' && c != '-') return -1;
            }
            return 0;
        }

        private void ajouteAListeMDB(int id, ref List<int> ids)
        {
            if (!ids.Contains(id)) ids.Add(id);
        }

        /// <summary>Gives u a media folder it inherits from a parent user, in its first free slot.</summary>
        private void ajouteAuthorizeMediasDirectoryIdHerited(myViewBag v, TVTUser u, int id)
        {
            if (u.authorizeMediasDirectoryId1 == id || u.authorizeMediasDirectoryId2 == id || u.authorizeMediasDirectoryId3 == id) return;
            if (u.authorizeMediasDirectoryId1 == 0) u.authorizeMediasDirectoryId1 = id;
            else if (u.authorizeMediasDirectoryId2 == 0) u.authorizeMediasDirectoryId2 = id;
            else if (u.authorizeMediasDirectoryId3 == 0) u.authorizeMediasDirectoryId3 = id;
        }

        /// <summary>
        /// Tells the players of a master database that its counters changed. That goes through
        /// the device service, a stand-in here (configureEVW): no session opens.
        /// </summary>
        private void sendCommandEveryWhereMasterDbUpdateCounters(myViewBag v, int databaseId, int count, int idEmp)
        {
            everyWhereConnection c = configureEVW(v, true);
            if (!c.status) AjouteDebug("sendCommandEveryWhereMasterDbUpdateCounters cannot connect to everyWhere for database " + databaseId);
        }

        /// <summary>
        /// Publishes schedule level levelId: logs it ("publish", getUserLogsDetails' type 14 with
        /// level=) and tells its players (device, or all of them) through the device service, a
        /// stand-in here (configureEVW): no session opens.
        /// </summary>
        private void publishSchedule(myViewBag v, int mode, int levelId, int v1, ScheduleLevels sl, int v2, int v3, string s1 = "", string s2 = "", string s3 = "", string device = "")
        {
            logs l = new logs();
            l.dt = DateTime.Now;
            l.idElt = 0;
            l.idUser = v.tvtUser.Compteur;
            l.type = 14;
            l.Param1 = "level=" + levelId;
            v.myTVTHelper.TVT.tvtEVW.sauveLogs(l, l.idUser);
            everyWhereConnection c = configureEVW(v, true);
            if (!c.status) AjouteDebug("publishSchedule level " + levelId + " device " + device + ": cannot connect to everyWhere");
        }
    }
}

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using DorvoMex.Models;
using QuaviZo.Helper;
using QuaviZo.sources;

namespace DorvoMex.Controllers
{
    /// <summary>
    /// Media folders (copy, delete, folder properties, the remote folders a media item caches),
    /// devices, schedule levels and back-office clients: the helpers the other parts call.
    /// </summary>
    public partial class PreparationApiController : ApiController
    {
        // Folder properties are bits of a folder's flags (MediaItems.var1, paramSEI slot 9), seen by
        // every folder under it: 2 transcodes the videos uploaded there, 13 (8192) shows the folder
        // only to some users.
        private const int PROPERTY_LEGAL_DOC = 4;

        /// <summary>Whether folder level or one of the folders above it has folder property `property`.</summary>
        private bool chercherPropertyParent(myViewBag v, int property, int level)
        {
            masterTVTClass tvt = v.myTVTHelper.TVT;
            for (int max = 0; max < 50 && level != 0; max++)
            {
                MediaItems mi = tvt.tvtEVW.getMediaItemFromIdSQL(tvt.myCompanyID, level);
                if (mi == null) return false;
                mi.putArgument();
                if ((mi.var1 & (1 << property)) != 0) return true;
                if (mi.level == level) return false;
                level = mi.level;
            }
            return false;
        }

        /// <summary>
        /// A document added to a legal-documents folder (folder property PROPERTY_LEGAL_DOC) changes
        /// the list the players show: the folder is marked changed and the change is signalled.
        /// </summary>
        private void legalDocVerifeSiDoitMettreAJourFichier(myViewBag v, int dirID)
        {
            if (!chercherPropertyParent(v, PROPERTY_LEGAL_DOC, dirID)) return;
            AjouteDebug("legalDocVerifeSiDoitMettreAJourFichier folder " + dirID + " holds legal documents");
            updateLastModifiedDateForDirectory(v, dirID, DateTime.Now, true);
            v.myTVTHelper.TVT.tvtEVW.finChangementPourMediaItem(0, 2, v.myTVTHelper.TVT.IDMachine, dirID, 4, v.tvtUser.email);
        }

        /// <summary>Root folder of a media item's files, by its type (as helper.getFullName).</summary>
        private string mediaRootDir(myViewBag v, int type)
        {
            switch (type)
            {
                case 0: return v.MediasDir + "\\designs\\";
                case 3: return v.MediasDir + "\\commands\\";
                case 4: return v.MediasDir + "\\Templates\\";
                case 5: return v.MediasDir + "\\misc\\Databases\\";
                case 6: return v.MediasDir + "\\TVTSTemplate\\";
            }
            return v.MediasDir + "\\videos\\";
        }

        /// <summary>
        /// The parameters file of a remote-folder media item (the .xml written by
        /// createMediaItemAndBuildThumbnailAWE): command1 the folder's address, command2 and
        /// command3 the account. Null when it can't be read.
        /// </summary>
        private TVTAwesomiumParams lisParametresCache(myViewBag v, MediaItems mi, ref string cacheDir, string kind)
        {
            string file = mediaRootDir(v, mi.type) + getFullMediaItemName1(v, mi.level, mi.name);
            TVTAwesomiumParams p = new TVTAwesomiumParams().load(file);
            if (p == null || p.command1 == "")
            {
                AjouteDebug("chercheMediasPourCacheServeur" + kind + " no address in " + file);
                return null;
            }
            cacheDir = v.MediasDir + "\\misc\\cache\\" + kind + "\\" + mi.compteur + "\\";
            creeTousDirectory(cacheDir);
            return p;
        }

        /// <summary>Fetches the files of an FTP folder into the media item's cache folder.</summary>
        private void chercheMediasPourCacheServeurFTP(myViewBag v, MediaItems mi)
        {
            string dir = "";
            TVTAwesomiumParams p = lisParametresCache(v, mi, ref dir, "ftp");
            if (p == null) return;
            try
            {
                string url = p.command1.TrimEnd('/') + "/";
                NetworkCredential cred = new NetworkCredential(p.command2 == "" ? "anonymous" : p.command2, p.command3);
                FtpWebRequest list = (FtpWebRequest)WebRequest.Create(url);
                list.Method = WebRequestMethods.Ftp.ListDirectory;
                list.Credentials = cred;
                List<string> names = new List<string>();
                using (StreamReader sr = new StreamReader(list.GetResponse().GetResponseStream()))
                {
                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        if (line.Trim() != "") names.Add(Path.GetFileName(line.Trim()));
                    }
                }
                using (WebClient client = new WebClient())
                {
                    client.Credentials = cred;
                    foreach (string n in names)
                    {
                        try
                        {
                            client.DownloadFile(url + Uri.EscapeDataString(n), dir + n);
                        }
                        catch (Exception e)
                        {
                            AjouteDebug("chercheMediasPourCacheServeurFTP " + n + " is not a file: " + e.Message);
                        }
                    }
                }
                AjouteDebug("chercheMediasPourCacheServeurFTP " + names.Count + " files from " + url);
            }
            catch (Exception e)
            {
                AjouteDebug("chercheMediasPourCacheServeurFTP error:" + e.Message);
            }
        }

        /// <summary>Fetches the file at the media item's HTTP address into its cache folder.</summary>
        private void chercheMediasPourCacheServeurHTTP(myViewBag v, MediaItems mi)
        {
            string dir = "";
            TVTAwesomiumParams p = lisParametresCache(v, mi, ref dir, "http");
            if (p == null) return;
            try
            {
                string name = Path.GetFileName(new Uri(p.command1).LocalPath);
                if (name == "") name = "index.html";
                using (WebClient client = new WebClient())
                {
                    if (p.command2 != "") client.Credentials = new NetworkCredential(p.command2, p.command3);
                    client.DownloadFile(p.command1, dir + name);
                }
            }
            catch (Exception e)
            {
                AjouteDebug("chercheMediasPourCacheServeurHTTP error:" + e.Message);
            }
        }

        /// <summary>
        /// A SharePoint library needs a sign-in with the site's Microsoft account, which this
        /// server can't make: the cache folder is prepared and the media plays what it holds.
        /// </summary>
        private void chercheMediasPourCacheServeurSharePoint(myViewBag v, MediaItems mi)
        {
            string dir = "";
            if (lisParametresCache(v, mi, ref dir, "sharepoint") != null)
                AjouteDebug("chercheMediasPourCacheServeurSharePoint the SharePoint site can't be reached from this server; cache " + dir);
        }

        /// <summary>
        /// Writes the spreadsheet form (.xlsx beside it, first row the field names) of a database
        /// media item marked for Excel export.
        /// </summary>
        private void gereExcel(myViewBag v, MediaItems mi)
        {
            string file = mediaRootDir(v, mi.type) + getFullMediaItemName1(v, mi.level, mi.name);
            myXML xml = Path.GetExtension(file).ToLower() == ".xml" ? new myXML().loadMyXML(file) : null;
            if (xml == null || xml.fields == null)
            {
                AjouteDebug("gereExcel " + file + " is not a database");
                return;
            }
            try
            {
                using (DevExpress.Spreadsheet.Workbook workbook = new DevExpress.Spreadsheet.Workbook())
                {
                    DevExpress.Spreadsheet.Worksheet ws = workbook.Worksheets[0];
                    workbook.BeginUpdate();
                    for (int f = 0; f < xml.fields.Count; f++)
                    {
                        ws.Cells[excelColumn(f) + "1"].Value = xml.fields[f].name;
                        for (int r = 0; r < xml.fields[f].records.Count; r++)
                        {
                            ws.Cells[excelColumn(f) + (r + 2)].Value = xml.fields[f].records[r].val;
                        }
                    }
                    workbook.EndUpdate();
                    workbook.SaveDocument(Path.ChangeExtension(file, ".xlsx"), DevExpress.Spreadsheet.DocumentFormat.Xlsx);
                }
            }
            catch (Exception e)
            {
                AjouteDebug("gereExcel error:" + e.Message);
            }
        }

        /// <summary>Spreadsheet column name of index i: 0 A, 25 Z, 26 AA.</summary>
        private static string excelColumn(int i)
        {
            string s = "";
            for (i++; i > 0; i = (i - 1) / 26) s = (char)('A' + (i - 1) % 26) + s;
            return s;
        }

        /// <summary>
        /// The ids from media item id up to rootId (both included), ";"-separated, after the ones
        /// already in res.
        /// </summary>
        private string getMediaItemDirectories1(myViewBag v, int id, string res, int rootId)
        {
            masterTVTClass tvt = v.myTVTHelper.TVT;
            for (int max = 0; max < 50 && id != 0; max++)
            {
                res += (res == "" ? "" : ";") + id;
                if (id == rootId) break;
                MediaItems mi = tvt.tvtEVW.getMediaItemFromIdSQL(tvt.myCompanyID, id);
                if (mi == null || mi.level == id) break;
                id = mi.level;
            }
            return res;
        }

        /// <summary>
        /// Copies folder srcId (its rows and its files) under folder destId as name; answers the new
        /// folder's id, 0 on failure. The type and flags of the callers' form change nothing here:
        /// the source's own type decides.
        /// </summary>
        private int pasteDirectoryTVT(int destId, int srcId, int type, string name, bool b1, bool b2, bool b3)
        {
            myViewBag v = getViewBag(true);
            if (v == null || v.userEmail == "") return 0;
            masterTVTClass tvt = v.myTVTHelper.TVT;
            MediaItems src = tvt.tvtEVW.getMediaItemFromIdSQL(tvt.myCompanyID, srcId);
            if (src == null)
            {
                AjouteDebug("pasteDirectoryTVT no source " + srcId);
                return 0;
            }
            int id = v.myTVTHelper.createMediaItemsDirectory(destId, src.type, name, true);
            MediaItems dest = tvt.tvtEVW.getMediaItemFromIdSQL(tvt.myCompanyID, id);
            if (dest == null) return 0;
            v.myTVTHelper.pasteMediaItemLibraries(src, dest, v.tvtUser);
            string root = mediaRootDir(v, src.type);
            tvt.DirectoryCopy(root + getFullMediaItemName1(v, srcId, ""), root + getFullMediaItemName1(v, id, ""), true);
            tvt.tvtEVW.finChangementPourMediaItem(0, 2, tvt.IDMachine, id, 4, v.tvtUser.email);
            return id;
        }

        /// <summary>Deletes folder id: its rows, its links to the database medias and its files.</summary>
        private void deleteDirectoryTVT(int id, int type)
        {
            myViewBag v = getViewBag(true);
            if (v == null || v.userEmail == "") return;
            masterTVTClass tvt = v.myTVTHelper.TVT;
            MediaItems mi = tvt.tvtEVW.getMediaItemFromIdSQL(tvt.myCompanyID, id);
            if (mi == null || mi.level == 0) return;
            string path = mediaRootDir(v, mi.type) + getFullMediaItemName1(v, id, "");
            v.myTVTHelper.deleteMediaItemLibraries(mi, v.tvtUser);
            tvt.tvtEVW.MediaItemsDelete(id, 1, v.tvtUser.Compteur, path);
            tvt.tvtEVW.finChangementPourMediaItem(0, 2, tvt.IDMachine, id, 5, v.tvtUser.email);
            tvt.deleteDirectory(path.TrimEnd('\\'), false);
        }

        /// <summary>Deletes media item id, with its file when withFile (helper.MediaItemsDelete).</summary>
        private void deleteMediaTVT1(myViewBag v, int id, int type, bool withFile, bool b2, bool b3)
        {
            v.myTVTHelper.MediaItemsDelete(new List<int> { id }, withFile ? 2 : 0, v.tvtUser);
        }

        /// <summary>Deletes user id (a garage account).</summary>
        private void deleteUser(int id, bool b)
        {
            myViewBag v = getViewBag(true);
            if (v == null || v.userEmail == "") return;
            v.myTVTHelper.TVT.tvtEVW.TVTUserDeleteSQL(id);
        }

        /// <summary>Queues record id of database name for validation (table databaseValidation), blob in Param1.</summary>
        private void databaseValidationInsert(myViewBag v, string name, int id, int type, string blob)
        {
            databaseValidation dv = new databaseValidation();
            dv.databaseName = name;
            dv.recordId = id;
            dv.type = type;
            dv.dt = DateTime.Now;
            dv.Param1 = blob;
            string prefix = v.MediasDir + "\\misc\\";
            if (name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            {
                dv.databaseId = getIDFromName(v, name.Substring(prefix.Length));
                MediaItems mi = v.myTVTHelper.TVT.tvtEVW.getMediaItemFromIdSQL(v.myTVTHelper.TVT.myCompanyID, dv.databaseId);
                if (mi != null) dv.databaseLevelId = mi.level;
            }
            v.myTVTHelper.TVT.tvtEVW.databaseValidationAddSQL(dv);
        }

        /// <summary>Removes record id of database name from the validation queue.</summary>
        private void databaseValidationRemove(myViewBag v, string name, int id)
        {
            v.myTVTHelper.TVT.tvtEVW.databaseValidationDeleteSQL(name, id);
        }

        /// <summary>
        /// The level's day window (timeSlot: low byte 1 + twice the start hour, end hour × 65536;
        /// 0 is 3h to 3h) with startHour, when given (≥ 0), as its start; a window outside 0-23h
        /// goes back to 3h-3h. The level is saved when it changed.
        /// </summary>
        private void verifieStartHourSchedule(myViewBag v, ScheduleLevels sl, int startHour)
        {
            int ts = sl.timeSlot;
            int h = ts == 0 ? 3 : (ts & 255) / 2;
            int e = ts == 0 ? 3 : ts / 65536;
            if (startHour >= 0) h = startHour;
            int nts = (ts == 0 && startHour < 0) ? 0 : 1 + h * 2 + e * 65536;
            if (h > 23 || e > 23) nts = 0;
            if (nts == ts) return;
            AjouteDebug("verifieStartHourSchedule level " + sl.compteur + " timeSlot " + ts + " -> " + nts);
            sl.timeSlot = nts;
            sl.faitArgument();
            v.myTVTHelper.TVT.tvtEVW.ScheduleLevelsUpdate(sl, v.tvtUser.Compteur);
        }

        /// <summary>
        /// Copies schedule level srcId (from all) under level destId as name, with its sub levels
        /// when withSubLevels; answers the new level's id, 0 when the source is unknown. The
        /// schedules are then built on the new level (creeSchedule2, publishSchedule).
        /// </summary>
        private int pasteScheduleLevel1(myViewBag v, List<ScheduleLevels> all, int srcId, int destId, string name, bool withSubLevels)
        {
            ScheduleLevels src = all.Find(x => x.compteur == srcId);
            if (src == null)
            {
                AjouteDebug("pasteScheduleLevel1 no level " + srcId);
                return 0;
            }
            int id = v.myTVTHelper.TVT.tvtEVW.ScheduleLevelsAddSubLevel(v.myTVTHelper.TVT.myCompanyID, destId, name, src.paramSL, src.masterLevel);
            if (id != 0 && withSubLevels)
            {
                foreach (ScheduleLevels c in all.FindAll(x => x.level == srcId && x.compteur != srcId))
                {
                    pasteScheduleLevel1(v, all, c.compteur, id, c.name, true);
                }
            }
            return id;
        }

        /// <summary>
        /// The devices of the shared database (helper.connectToEveryWhere): those named name
        /// ("" all) and, for a level other than 0, set to that level or one under it.
        /// </summary>
        private List<TVToolsResponseComputersEVW> getPlayerPCList2(string name, int level)
        {
            myViewBag v = getViewBag(true);
            if (v == null || v.userEmail == "") return null;
            List<TVToolsResponseComputersEVW> l = v.myTVTHelper.connectToEveryWhere();
            if (l == null) return null;
            Dictionary<int, ScheduleLevels> sll = level == 0 ? null : v.myTVTHelper.getScheduleLevels(v.tvtUser, false);
            return l.FindAll(c => (name == "" || string.Equals(c.PCName, name, StringComparison.OrdinalIgnoreCase)) && (level == 0 || v.myTVTHelper.verifieSiLevelDansStartingLevel(sll, v.tvtUser, c.level, level)));
        }

        /// <summary>
        /// The players of the shared database with their state. The live state comes from the
        /// device service (configureEVW), a stand-in here: the players are listed as read.
        /// </summary>
        private List<everyWhereDatas> getEtatDiffuseurs(myViewBag v)
        {
            List<TVToolsResponseComputersEVW> l = v.myTVTHelper.connectToEveryWhere();
            if (l == null) return null;
            List<everyWhereDatas> res = l.ConvertAll(c => new everyWhereDatas { id = c.counterID, computer = c });
            if (!configureEVW(v, true).status) AjouteDebug("getEtatDiffuseurs cannot connect to everyWhere: states not read");
            return res;
        }

        /// <summary>
        /// The store of licence newl: the one whose device holds it, else the one of its licence
        /// row's level; newl joins licences (and that store's).
        /// </summary>
        private norvanixExportDatasC1 trouveIE(List<norvanixExportDatasC1> stores, List<norvanixExportDatasC3> licences, List<TVTLicenceItem> lic, norvanixExportDatasC3 newl)
        {
            norvanixExportDatasC1 store = stores.Find(s => s.devices.Exists(d => d.licence.Replace("-", "").Trim().ToLower() == newl.licence));
            if (store == null)
            {
                TVTLicenceItem li = lic == null ? null : lic.Find(l => l.name == newl.licence);
                if (li != null) store = stores.Find(s => s.storeId == li.level);
            }
            if (store != null)
            {
                newl.store = store.store;
                newl.storeId = store.storeId;
                store.licences.Add(newl);
            }
            licences.Add(newl);
            return store;
        }

        /// <summary>The back-office client c onto the level's client fields.</summary>
        private void ClientFinal1ToSL(myViewBag v, ClientFinal1 c, ScheduleLevels sl)
        {
            sl.jjID = c.ClientFinalId;
            sl.Societe = c.Societe;
            sl.Integrateur = c.Integrateur;
            sl.adresse = c.Adresse;
            sl.codePostal = c.CP;
            sl.ville = c.Ville;
            sl.pays = c.Pays;
            sl.clientName = c.Contact;
            sl.clientMail = c.Mail_Contact;
            sl.clientTel = c.TelFixe;
            sl.clientPortable = c.TelMobile;
            sl.adminName = c.Contact_Administratif;
            sl.adminMail = c.Mail_Contact_A;
            sl.adminTel = c.TelFixe_Contact_A;
            sl.adminPortable = c.TelMobile_Contact_A;
            sl.commentaires = c.Commentaires;
            sl.DistributeurId = c.DistributeurId ?? 0;
            sl.InstallateurId = c.InstallateurId ?? 0;
        }

        /// <summary>The level's client fields into back-office client c.</summary>
        private void SLToClientFinal1(myViewBag v, ScheduleLevels sl, ClientFinal1 c)
        {
            c.ClientFinalId = sl.jjID;
            c.Societe = sl.Societe;
            c.Integrateur = sl.Integrateur;
            c.Adresse = sl.adresse;
            c.CP = sl.codePostal;
            c.Ville = sl.ville;
            c.Pays = sl.pays;
            c.Contact = sl.clientName;
            c.Mail_Contact = sl.clientMail;
            c.TelFixe = sl.clientTel;
            c.TelMobile = sl.clientPortable;
            c.Contact_Administratif = sl.adminName;
            c.Mail_Contact_A = sl.adminMail;
            c.TelFixe_Contact_A = sl.adminTel;
            c.TelMobile_Contact_A = sl.adminPortable;
            c.Commentaires = sl.commentaires;
            c.DistributeurId = sl.DistributeurId;
            c.InstallateurId = sl.InstallateurId;
        }

        /// <summary>
        /// The relay's status: the same form post as controlRelay (id, channel, auth_key) to path
        /// of the client's address; answers the JSON text. Throws on a failed request.
        /// </summary>
        private static async Task<string> getStatus(string id, string auth_key, string path, HttpClient client)
        {
            string[] parts = id.Split(':');
            var formData = new Dictionary<string, string>
            {
                { "channel", parts.Length > 1 ? parts[1] : "0" },
                { "auth_key", auth_key },
                { "id", parts[0] }
            };
            var response = await client.PostAsync(path, new FormUrlEncodedContent(formData));
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStringAsync();
        }

        /// <summary>
        /// left and right side by side as a w x h JPEG (final), and its mw x mh copy (medium).
        /// </summary>
        private void Combine2Images(myViewBag v, string left, string right, string final, int w, int h, string medium, int mw, int mh)
        {
            try
            {
                creeTousDirectory(final);
                creeTousDirectory(medium);
                using (Image a = Image.FromFile(left))
                using (Image b = Image.FromFile(right))
                using (Bitmap bmp = new Bitmap(w, h))
                {
                    using (Graphics g = Graphics.FromImage(bmp))
                    {
                        g.DrawImage(a, new Rectangle(0, 0, w / 2, h));
                        g.DrawImage(b, new Rectangle(w / 2, 0, w - w / 2, h));
                    }
                    bmp.Save(final, ImageFormat.Jpeg);
                    using (Bitmap m = new Bitmap(bmp, mw, mh))
                    {
                        m.Save(medium, ImageFormat.Jpeg);
                    }
                }
            }
            catch (Exception e)
            {
                AjouteDebug("Combine2Images error:" + e.Message);
            }
        }

        /// <summary>A number typed with a comma or a point, in the database's form (invariant); "" stays "".</summary>
        private string convertToDecimal(string s)
        {
            if (s == null || s.Trim() == "") return "";
            decimal d;
            if (decimal.TryParse(s.Trim().Replace(" ", "").Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out d))
                return d.ToString(CultureInfo.InvariantCulture);
            return "0";
        }
    }
}

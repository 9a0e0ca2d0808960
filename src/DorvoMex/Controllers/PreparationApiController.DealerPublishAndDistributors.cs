/*
 * Publishes a dealer master playlist database into the Diffusion playlist of each listed level,
 * stores a base64 list of levels matched from references, creates distributor accounts with their
 * schedule level, media directories, emergency playlist and a mailed PDF access letter, and clones
 * a playlist database under a new directory. Most paths are built as MediasDir plus
 * "\misc\Databases\" plus the relative name that getFullMediaItemName1 returns for a media item
 * id, then loaded or saved through myXML. ADPublish calls createPlaylistFromOtherPlaylist to
 * supply missing OP, Infos and Meteo playlists, and ADCreateDistributor calls
 * richEditDocumentServerReplace to fill the letter template. ADPublish, ADImportCSV,
 * ADCreateDistributor and createPlaylistFromOtherPlaylist log through AjouteDebug and catch every
 * exception, returning null or 0 rather than throwing.
 */
using DevExpress.XtraPrinting;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using System.Web.UI.WebControls;
using DorvoMex.Models;
using QuaviZo.sources;
using static System.Net.WebRequestMethods;
using File = System.IO.File;

namespace DorvoMex.Controllers
{
    public partial class PreparationApiController : ApiController
    {

        /// <summary>
        /// Returns "" when the database name, its XML or its specialType check fails, an "error:"
        /// text when no arguments are set, "not supported" for type 12, "OK:put in queue" when the
        /// work is handed to a task file, "OK" after processing the entries inline, and null when
        /// an exception is caught. Only the master XML itself and each entry's Diffusion playlist
        /// are rewritten; OP, Infos and Meteo playlists may also be created.
        /// </summary>
        private string ADPublish(myViewBag v, int databaseId, int modeDelete)
        {
            // Any exception, including a malformed base64 list or a missing field index, ends the
            // whole publish here and yields null.
            try
            {
                string res = "";
                // The French culture formats publishedDate and is passed to the OP date parsing,
                // whose explicit yyyy/MM/dd pattern does not depend on it.
                CultureInfo provider = new CultureInfo("fr-FR");
                AjouteDebug("ADPublish databaseId=" + databaseId);

                // An id that resolves to no name ends the call with "" before any file is read.
                string rootName = getFullMediaItemName1(v, databaseId, "");
                if (rootName == null || rootName == "")
                {
                    AjouteDebug("ADPublish rootname emty for id=" + databaseId);
                    return "";
                }

                string rootName1 = rootName;
                // rootName1 becomes command1 of the queued task: the first 11 characters are
                // dropped and only the parent directory is kept. Example:
                // "abcdefghij\Dealers\masterDb.xml" gives "Dealers\masterDb.xml" and then
                // "Dealers". A name of 10 characters or fewer is kept whole.
                if (rootName1.Length > 10) rootName1 = rootName1.Substring(11);
                rootName1 = Path.GetDirectoryName(rootName1);

                // The trailing backslash is trimmed so that loadMyXML receives a file path;
                // origName is also the source passed for every non-promotion record copied below.
                string origName = v.MediasDir + "\\misc\\Databases\\" + rootName;
                origName = origName.TrimEnd('\\');

                AjouteDebug("ADPublish origName=" + origName + " rootName=" + rootName);

                QuaviZo.sources.myXML xml = new QuaviZo.sources.myXML();
                xml = xml.loadMyXML(origName);
                // Fewer than two fields counts as a load failure.
                if (!(xml != null && xml.fields != null) || xml.fields.Count < 2)
                {
                    AjouteDebug("ADPublish cannot load masterdb.xml");
                    return "";
                }

                // Types 12 and 14 pass this check, but type 12 is turned away further down, so
                // only type 14 reaches the publishing code.
                if (xml.specialType != 12 && xml.specialType != 14)
                {
                    AjouteDebug("ADPublish only for specialType=12 or 14");
                    return "";
                }

                // specialTypeParameter holds the packed arguments. playListIds is tested only
                // after metArgument has run on them, and ADImportCSV writes its base64
                // "id,name;..." list into this same parameter.
                if (xml.specialTypeParameter == "")
                {
                    AjouteDebug("ADPublish cannot load masterdb1.xml");
                    return "error: no level is configured";
                }
                AjouteDebug("ADPublish xml.specialTypeParameter=" + xml.specialTypeParameter);
                xml.metArgument();
                if (xml.playListIds == "")
                {
                    AjouteDebug("ADPublish cannot load masterdb2.xml");
                    return "error: no level is configured1";
                }

                if (xml.specialType == 12)
                {
                    return "not supported";
                }

                    // The list is base64 of UTF-8 text with entries separated by ';', each
                    // "levelId,name". Example: "1203,12_A;1250,17_B" gives two entries, the first
                    // with level 1203.
                    byte[] bytes2 = Convert.FromBase64String(xml.playListIds);
                    string pids = System.Text.Encoding.UTF8.GetString(bytes2);
                    AjouteDebug("ADPublish pids=" + pids);
                    var files = pids.Split(';').ToList();

                    // Split always returns at least one element, so this check always passes; an
                    // empty decoded list gives one empty entry whose id stays 0.
                    if (files != null && files.Count > 0)
                    {
                        // Ten or more entries are not published inline. A task file named from the
                        // current tick count is written to the mustExecuteTasks directory,
                        // carrying the database id, modeDelete and rootName1, and the call returns
                        // at once. modeDelete is used only on this path.
                        if (files.Count >= 10)
                        {
                            AjouteDebug("ADPublish count=" + files.Count + " send command to TVTSchedulerScanner");

                            string fileCmd = v.TVToolsDir + "\\prive\\dotnet\\TVTSchedulerScanner\\mustExecuteTasks\\" + System.DateTime.Now.Ticks.ToString() + ".xml";
                            // Creates every missing directory on the task file's path so that
                            // gp.write can create the file.
                            QuaviZo.sources.debugIO.creeTousDirectory(fileCmd);
                            QuaviZo.sources.GeneralParams gp = new QuaviZo.sources.GeneralParams();

                            gp.var1 = 4; // id de fonction
                            gp.var2 = databaseId; // datasbaseid av la publication 
                            gp.var3 = modeDelete;
                            gp.command1 = rootName1;

                            gp.write(fileCmd);
                            return "OK:put in queue";
                        }

                        AjouteDebug("ADPublish files.Count=" + files.Count);
                        // Fewer than ten entries are published here one after another, each
                        // against its own level.
                        for (int fi = 0; fi < files.Count; fi++)
                        {
                            AjouteDebug("ADPublish files[fi]=" + files[fi]);
                            var values = files[fi].Split(',').ToList();
                            int id1 = 0;
                            // An id that does not parse leaves id1 at 0. Each entry must contain a
                            // comma, because values[1] is read for the log line below.
                            try
                            {
                                id1 = Int32.Parse(values[0]);
                            }
                            catch
                            {

                            }

                            string rootNameHead = getFullMediaItemName1(v, id1, "");
                            // The null-conditional keeps a null name null, so the check below
                            // skips it together with an empty name.
                            rootNameHead = rootNameHead?.TrimEnd('\\');
                            AjouteDebug("ADPublish files[fi]=" + files[fi] + " id=" + id1 + " name=" + values[1] + " rootNameHead=" + rootNameHead);

                            if (rootNameHead == null || rootNameHead == "")
                            {
                                AjouteDebug("ADPublish rootname1 empty for id=" + id1);
                                continue;
                            }


                            // lop starts empty for each entry and is handed to ADPublishOpMDB_find
                            // with every promotion id met in this entry.
                            List<ADPublishOpMDB> lop = new List<ADPublishOpMDB>();

                            // The children of the level are scanned by exact, case-sensitive name.
                            // If two children share a name, the later one wins.
                            List < MediaItems > lm = v.myTVTHelper.TVT.tvtEVW.getMediaItemFromLevelSQL(v.myTVTHelper.TVT.myCompanyID, id1, null, "", false, "");
                            if (lm != null && lm.Count > 0)
                            {
                                MediaItems miDiffusion = null;
                                // DiffusionId is the Diffusion child's own item id. The four other
                                // ids are master database ids found by trouveMasterDbIdFromLevel,
                                // and 0 means none was found.
                                int DiffusionId = 0;
                                int opId = 0;
                                int infosId = 0;
                                int meteoId = 0;
                                int localId = 0;

                                for (int i = 0; i < lm.Count; i++)
                                {
                                    if (lm[i].name == "Diffusion")
                                    {
                                        miDiffusion = lm[i];
                                        DiffusionId = miDiffusion.compteur;
                                    }
                                    if (lm[i].name == "Local")
                                    {
                                        localId = trouveMasterDbIdFromLevel(v, lm[i].compteur);
                                    }
                                    if (lm[i].name == "OP")
                                    {
                                        opId = trouveMasterDbIdFromLevel(v, lm[i].compteur);
                                    }
                                    if (lm[i].name == "Infos")
                                    {
                                        infosId = trouveMasterDbIdFromLevel(v, lm[i].compteur);
                                    }
                                    if (lm[i].name == "Meteo")
                                    {
                                        meteoId = trouveMasterDbIdFromLevel(v, lm[i].compteur);
                                    }
                                }

                                // Missing OP, Infos and Meteo playlists are cloned from the
                                // default ids of a fresh distribData into level id1. Local is
                                // never created and stays 0 when absent.
                                // createPlaylistFromOtherPlaylist returns 0 on failure, so an id
                                // can still be 0 afterwards.
                                if (opId == 0)
                                {
                                    AjouteDebug("ADPublish il faut créer playlist OP");
                                    distribData dD = new distribData();
                                    opId = createPlaylistFromOtherPlaylist(v, dD.defaultInfoId, id1, "OP");
                                }
                                if (infosId == 0)
                                {
                                    AjouteDebug("ADPublish il faut créer playlist Info");
                                    distribData dD = new distribData();
                                    infosId = createPlaylistFromOtherPlaylist(v, dD.defaultInfoIdR, id1, "Infos");
                                }
                                if (meteoId == 0)
                                {
                                    AjouteDebug("ADPublish il faut créer playlist Meteo");
                                    distribData dD = new distribData();
                                    meteoId = createPlaylistFromOtherPlaylist(v, dD.defaultMeteoId, id1, "Meteo");
                                }

                                AjouteDebug("ADPublish localId=" + localId + " OP=" + opId + " Info=" + infosId + " Meteo=" + meteoId);
                                // Without a Diffusion child nothing is written for this entry, and
                                // the master's publishedDate is not updated for it.
                                if (miDiffusion != null)
                                {
                                    // This is the Diffusion playlist that will be emptied and
                                    // rebuilt from the master records.
                                    string origName1 = v.MediasDir + "\\misc\\Databases\\" + rootNameHead  + "\\Diffusion\\masterDb.xml";
                                    origName1 = origName1.TrimEnd('\\');
                                    AjouteDebug("ADPublish origName1=" + origName1 + " rootNameHead=" + rootName);

                                    QuaviZo.sources.myXML xml1 = new QuaviZo.sources.myXML();
                                    xml1 = xml1.loadMyXML(origName1);
                                    // If the Diffusion XML cannot be loaded, nothing is deleted
                                    // and nothing is saved for this entry.
                                    if (!(xml1 != null && xml1.fields != null) || xml1.fields.Count < 2)
                                    {
                                        AjouteDebug("ADPublish cannot load masterdb sub.xml");
                                    }
                                    else
                                    {
                                        // The temp directory next to the Diffusion masterDb.xml is
                                        // removed with its contents. IOException, which includes a
                                        // directory that is not found, is ignored; other
                                        // exceptions reach the outer catch.
                                        string rootModel = Path.GetDirectoryName(origName1) + "\\temp";
                                        try
                                        {
                                            System.IO.Directory.Delete(rootModel, true);
                                        }
                                        catch (System.IO.IOException)
                                        {
                                        }

                                        // rechercher la liste des files
                                        lm = v.myTVTHelper.TVT.tvtEVW.getMediaItemFromLevelSQL(v.myTVTHelper.TVT.myCompanyID, miDiffusion.compteur, null, "", false, "");
                                        // lm is reused here for the children of the Diffusion
                                        // directory.
                                        AjouteDebug("ADPublish delete sub database id=" + miDiffusion.compteur + " count=" + lm.Count);
                                        if (lm != null && lm.Count > 0)
                                        {
                                            // first is false for the first deleted item only and
                                            // true for every later one; it is passed to
                                            // deleteMediaTVT1 as its fifth argument.
                                            bool first = false;
                                            for (int i = 0; i < lm.Count; i++)
                                            {
                                                // Only dirType 0 items other than the masterDb.xml
                                                // item are removed, both through deleteMediaTVT1 and
                                                // from the second database table.
                                                if (lm[i].dirType == 0 && lm[i].name != "masterDb.xml")
                                                {
                                                    AjouteDebug("ADPublish delete database id=" + lm[i].compteur + " name=" + lm[i].name);

                                                    deleteMediaTVT1(v, lm[i].compteur, 5, true, first, false);
                                                    first = true;
                                                    v.myTVTHelper.TVT.tvtEVW.TVTMediasDatabase2DeleteSQL(0, 3, lm[i].compteur);
                                                }
                                            }

                                            // This runs for the Diffusion id only when the
                                            // Diffusion directory had children.
                                            v.myTVTHelper.TVT.tvtEVW.TVTMediasDatabaseDeleteSQL(0, 3, DiffusionId);
                                        }


                                        // checkedList keeps each old record's flag keyed by its
                                        // field 9 id, so a record published again keeps its
                                        // previous field 8 value through
                                        // ADPublishCheckedElt_getValidate.
                                        List <ADPublishCheckedElt> checkedList = new List<ADPublishCheckedElt>();

                                        if (xml1.fields[0].records.Count > 0)
                                        {
                                            for (int j = 0; j < xml1.fields[0].records.Count; j++)
                                            {
                                                ADPublishCheckedElt addCheckedElt = new ADPublishCheckedElt();
                                                addCheckedElt.id = xml1.fields[9].records[j].id;
                                                // The comparison ignores case; any value other than
                                                // "true" leaves enabled unset.
                                                if (xml1.fields[8].records[j].val.ToLower() == "true")
                                                {
                                                    addCheckedElt.enabled = true;
                                                }
                                                ajouteAListeADPublishCheckedElt(addCheckedElt, checkedList);
                                            }

                                            // tous les records du xml1 sont supprimés, il faut recréer les records 0 de chaque field
                                            for (int i = 0; i < xml1.fields.Count; i++)
                                            {
                                                // Every field's record list is cleared so that the
                                                // rebuild below starts at index 0. This happens only
                                                // when the old XML had records.
                                                xml1.fields[i].records = new List<myRecord>();
                                            }
                                        }

                                        // charger les éléments de xml dans xml1
                                        List<DorvoMex.Models.Employee> nPlaylist = null;
                                        // curId counts the records appended to xml1. Each paste
                                        // receives curId + 1, and the post-increment returns the
                                        // index of the record just added. Example: with curId 0
                                        // the paste gets 1, curId1 becomes 0, and curId becomes 1.
                                        // i1 stays 0 for every call.
                                        int curId = 0;
                                        int i1 = 0;
                                        // parcours des IDs
                                        for (int i = 0; i < xml.fields[0].records.Count; i++)
                                        {
                                            bool isPromotion = false;
                                            // The lowercased field 9 URL decides whether a record
                                            // is a promotion. Both prefixes are also lowercased,
                                            // so the test ignores case.
                                            string recordUrl = xml.fields[9].records[i].val.ToLower();
                                            string promotionUrl = "TVTCloud:/medias/misc/databases/OBNOTEC/AD/INSTALLATION/Promotions".ToLower();
                                            if (recordUrl.StartsWith(promotionUrl))
                                            {
                                                isPromotion = true;
                                            }
                                            // Only the final path segment changes, giving the
                                            // second prefix that is also treated as a promotion.
                                            promotionUrl = promotionUrl.Replace("promotions", "prestations");
                                            if (recordUrl.StartsWith(promotionUrl))
                                            {
                                                isPromotion = true;
                                            }

                                            if (isPromotion)
                                            {
                                                // For a promotion, field 9's id selects the OP
                                                // database. A record whose OP cannot be found, or
                                                // whose OP has no records, is dropped.
                                                int id = xml.fields[9].records[i].id;

                                                ADPublishOpMDB op = ADPublishOpMDB_find(v, lop, id);
                                                if (!(op != null && op.xml != null) || op.xml.fields[0].records.Count == 0)
                                                {
                                                    AjouteDebug("!!! ADPublish op=null!!");
                                                    continue;
                                                }
                                                AjouteDebug("ADPublish op=ok");
                                                bool doitOp = false;
                                                // op.ids lists the levels the OP applies to. When
                                                // the current level id1 is not among them, the
                                                // promotion record is dropped: it falls through to
                                                // continue without being copied.
                                                if(op.ids.Count > 0)
                                                {
                                                    for (int i2=0;i2 < op.ids.Count;i2++)
                                                    {
                                                        AjouteDebug("ADPublish compare " + op.ids[i2] + " avec " + id1);
                                                        if (op.ids[i2] == id1)
                                                        {
                                                            doitOp = true;
                                                            break;
                                                        }
                                                    }
                                                }

                                                if (doitOp)
                                                {
                                                    AjouteDebug("ADPublish doitOp==true!!");

                                                    // copier op
                                                    for (int i1op=0;i1op < op.xml.fields[0].records.Count; i1op++)
                                                    {
                                                        // copier le record a notre place
                                                        nPlaylist = masterDbPasteOtherTVT1(v, origName1, op.databaseName, xml1, op.xml, i1op, curId + 1, -1, curId + 1, nPlaylist, i1, true);
                                                        bool termine_Condition = false;
                                                        int curId1 = curId++;
                                                        AjouteDebug("ADPublish curId1=" + curId1);
                                                        // The pasted record takes back its old field 8 value
                                                        // by id, and field 14 is copied from the OP record.
                                                        xml1.fields[8].records[curId1].val = ADPublishCheckedElt_getValidate(checkedList, xml1.fields[9].records[curId1].id);
                                                        xml1.fields[14].records[curId1].val = op.xml.fields[14].records[i1op].val;
                                                        // Field 5 holds the time conditions text; trailing
                                                        // commas are trimmed before parsing.
                                                        QuaviZo.sources.timeConditions tim = prendConditions(v, xml1.fields[5].records[curId1].val.TrimEnd(','));

                                                        // verifier la date de depart du produit OP
                                                        if (op.xml.startDate != "")
                                                        {
                                                            DateTime dStart = new DateTime(2000, 1, 1);

                                                            try
                                                            {
                                                                dStart = DateTime.ParseExact(op.xml.startDate, "yyyy/MM/dd", provider);
                                                            }
                                                            catch (Exception exc)
                                                            {
                                                                AjouteDebug("ADPublishOP for startDate " + xml.startDate + " Exception error in date parse:" + exc.Message.ToString());
                                                            }
                                                            
                                                            tim.sd = dStart;
                                                            termine_Condition = true;
                                                        }

                                                        // verifier la date de fin du produit OP
                                                        if (op.xml.endDate != "")
                                                        {
                                                            DateTime dEnd = new DateTime(2000, 1, 1);
                                                            try
                                                            {
                                                                dEnd = DateTime.ParseExact(op.xml.endDate, "yyyy/MM/dd", provider);
                                                            }
                                                            catch (Exception exc)
                                                            {
                                                                AjouteDebug("ADPublishOP for endDate " + xml.endDate + " Exception error in date parse:" + exc.Message.ToString());
                                                            }
                                                            
                                                            tim.ed = dEnd;
                                                            termine_Condition = true;
                                                        }

                                                        // Field 5 is rewritten only when at least one OP
                                                        // date was present; otherwise the pasted conditions
                                                        // stay as they were.
                                                        if (termine_Condition)
                                                        {
                                                            xml1.fields[5].records[curId1].val = metConditions(v, tim);
                                                            AjouteDebug("ADPublishOP metDate=" + xml1.fields[5].records[curId1].val);
                                                        }
                                                    }
                                                }
                                                continue;
                                            }
                                            // copier le record a notre place
                                            nPlaylist = masterDbPasteOtherTVT1(v, origName1, origName, xml1, xml, i, curId + 1, -1, curId + 1, nPlaylist, i1, false);
                                            int curId2 = curId++;
                                            xml1.fields[8].records[curId2].val = ADPublishCheckedElt_getValidate(checkedList, xml1.fields[9].records[curId2].id);
                                        }


                                        // sauver pour infos, local et meteo
                                        if (nPlaylist != null)
                                        {
                                            for (int i = 0; i < xml1.fields[0].records.Count; i++)
                                            {
                                                // Records labelled in field 10 are redirected to the
                                                // level's own Infos, Meteo or Local database, with
                                                // its id and URL. Backslashes become '/' and spaces
                                                // become %20; for example rootNameHead "12_My
                                                // Dealer" gives
                                                // ".../12_My%20Dealer/Infos/masterDb.xml".
                                                if (xml1.fields[10].records[i].val == "Playlist : Infos")
                                                {
                                                    xml1.fields[9].records[i].id = infosId;
                                                    string url = "TVTCloud:/medias/misc/databases/" + rootNameHead + "/Infos/masterDb.xml";
                                                    url = url.Replace("\\", "/");
                                                    url = url.Replace(" ", "%20");
                                                    xml1.fields[9].records[i].val = url;
                                                    AjouteDebug("ADPublish Playlist : Infos found " + url);
                                                }
                                                if (xml1.fields[10].records[i].val == "Playlist : Meteo")
                                                {
                                                    xml1.fields[9].records[i].id = meteoId;
                                                    string url = "TVTCloud:/medias/misc/databases/" + rootNameHead + "/Meteo/masterDb.xml";
                                                    url = url.Replace("\\", "/");
                                                    url = url.Replace(" ", "%20");
                                                    xml1.fields[9].records[i].val = url;
                                                    AjouteDebug("ADPublish Playlist : Infos found " + url);
                                                }
                                                if (xml1.fields[10].records[i].val == "Playlist : Local")
                                                {
                                                    xml1.fields[9].records[i].id = localId;
                                                    string url = "TVTCloud:/medias/misc/databases/" + rootNameHead + "/Local/masterDb.xml";
                                                    url = url.Replace("\\", "/");
                                                    url = url.Replace(" ", "%20");
                                                    xml1.fields[9].records[i].val = url;
                                                    AjouteDebug("ADPublish Playlist : Local found " + url);
                                                }
                                            }
                                            //on met a jour la taille
                                            xml1.var1 = xml1.fields[0].records.Count.ToString();

                                            xml1.saveMyXML(origName1, true, false);
                                        }

                                        // The date uses dd/MM/yyyy HH:mm. faitArgument runs before
                                        // the save, and the master is saved once for each entry
                                        // that reached this point.
                                        xml.publishedDate = DateTime.Now.ToString("dd/MM/yyyy HH:mm", provider);
                                        xml.faitArgument();

                                        xml.saveMyXML(origName, false, false);
                                      

                                        AjouteDebug("ADPublish res=" + res);
                                    }
                                }
                                else
                                {
                                    AjouteDebug("ADPublish pas pu trouver Diffusion Playlist");
                                }

                            }

                        }
                        // "OK" is returned even when some entries were skipped.
                        return "OK";
                    }
            }
            catch (System.Exception e)
            {
                AjouteDebug("ADPublish Exception error1:" + e.Message);
            }
            return null;
        }

        /// <summary>
        /// Each reference in Ids is resolved to a garage and then to a user with exactly the
        /// garage's name. That user's database level and the name become an entry "levelId,name".
        /// The sorted entries, followed by "0,(not found) name" for unmatched garages, are stored
        /// base64-encoded as argument 33 of the master's specialTypeParameter. Returns "" when the
        /// master cannot be loaded, "OK" otherwise, and null on an exception.
        /// </summary>
        private string ADImportCSV(myViewBag v, distribData dD, int databaseId, string Ids)
        {
            try
            {
                string res = "";
                string errRes = "";
                AjouteDebug("ADImportCSV databaseId=" + databaseId + " Ids=" + Ids);

                string rootName = getFullMediaItemName1(v, databaseId, "");
                if (rootName == null || rootName == "")
                {
                    AjouteDebug("ADImportCSV rootname emty for id=" + databaseId);
                    return "";
                }

                string origName = v.MediasDir + "\\misc\\Databases\\" + rootName;
                origName = origName.TrimEnd('\\');

                AjouteDebug("ADImportCSV origName=" + origName + " rootName=" + rootName);

                QuaviZo.sources.myXML xml = new QuaviZo.sources.myXML();
                xml = xml.loadMyXML(origName);
                if (!(xml != null && xml.fields != null) || xml.fields.Count < 2)
                {
                    AjouteDebug("ADImportCSV cannot load masterdb.xml");
                    return "";
                }

                // The company's user list is loaded once. When it is null, every garage is skipped
                // without adding an error entry.
                List<QuaviZo.sources.TVTUser> userList = v.myTVTHelper.TVT.tvtEVW.getTVTUserListSQL(v.myTVTHelper.TVT.myCompanyID, false, 0, 0, "");
                if (userList != null && userList.Count > 0)
                {
                    AjouteDebug("ADImportCSV Count mil full=" + userList.Count);
                }

                List<garageList> garagel = new List<garageList>();
                var files = Ids.Split(';').ToList();
                if(files != null && files.Count > 0)
                { 
                    for (int fi = 0; fi < files.Count; fi++)
                    {
                        // Empty and single-space items, such as the one after a trailing ';', are
                        // ignored.
                        if (files[fi] != "" && files[fi] != " ")
                        {
                            garage gr = ADChercheGarageFromRefe(v, dD, files[fi]);
                            if (gr != null)
                            {
                                string name = getGarageName(gr.name, gr.refe);
                                AjouteDebug("ADImportCSV found garage for " + files[fi] + " name=" + name);
                                if (userList != null)
                                {
                                    bool found = false;
                                    for (int k = 0; k < userList.Count; k++)
                                    {
                                        if (userList[k].Name == name)
                                        {
                                            // putArgument runs on the user before its
                                            // startingLevelDatabase is read.
                                            userList[k].putArgument();
                                            string s = userList[k].startingLevelDatabase + "," + name;

                                            garageList g = new garageList();

                                            g.name = s;
                                            // Leading zeros are removed before parsing, so
                                            // "000123" gives 123. An all-zero or non-numeric
                                            // reference leaves refe unset.
                                            s = gr.refe.TrimStart('0');
                                            try
                                            {
                                                g.refe = Int32.Parse(s);

                                            }
                                            catch
                                            {
                                            }
                                            garagel.Add(g);
                                            found = true;
                                            break;
                                        }
                                    }
                                    if (!found)
                                    { 
                                        AjouteDebug("ADImportCSV pas trouvé mi");
                                        if (errRes != "") errRes += ";";
                                        errRes += "0,(not found) " + name;
                                    }
                                }
                            }
                            else
                            {
                                AjouteDebug("ADImportCSV cannot find garage for " + files[fi]);
                            }
                        }
                    }

                    if (garagel.Count > 0)
                    { 
                        // Sorting uses garageList's own comparison; if garageList cannot be
                        // compared, the exception ends the import through the outer catch.
                        garagel.Sort();
                        for (int i = 0; i < garagel.Count; i++)
                        {
                            if (res != "") res += ";";
                            res += garagel[i].name;
                        }
                    }

                    // Unmatched names always come after the sorted entries. Example:
                    // "512,12_A;0,(not found) 9_B".
                    if (errRes != "")
                    {
                        if (res != "") res += ";";
                        res += errRes;
                    }
                    AjouteDebug("ADImportCSV res=" + res);
                    byte[] bytes2 = Encoding.UTF8.GetBytes(res);
                    res = System.Convert.ToBase64String(bytes2);
                    AjouteDebug("ADImportCSV res après=" + res);
                    // Only argument 33 is replaced, and the master is saved even when the list is
                    // empty.
                    xml.specialTypeParameter = xml.remplaceArgument(xml.specialTypeParameter, 33, res);
                    AjouteDebug("ADImportCSV xml.specialTypeParameter= " + xml.specialTypeParameter);
                    xml.saveMyXML(origName, false, false);
                }
                AjouteDebug("ADImportCSV res=" + res);
                return "OK";
            }
            catch (System.Exception e)
            {
                AjouteDebug("ADImportCSV Exception error1:" + e.Message);
            }
            return null;
        }
        /// <summary>
        /// Finds the distributor by case-insensitive name and builds the account name "refe_name".
        /// The existing user with that name is returned if present. Otherwise a copy of dD.refUser
        /// is made with its own schedule level, media, database, models and emergency directories,
        /// the user is stored, and an access letter is exported to PDF and mailed. Returns null
        /// when the name is not listed, when the template XML fails to load, or on an exception.
        /// </summary>
        private async Task<TVTUser> ADCreateDistributor(myViewBag v, distribData dD, string name)
        {
            try
            {
                int distribIndex = -1;
                string nameL = name.ToLower();
                for (int i = 0; i < dD.distribs.Count; i++)
                {
                    AjouteDebug("ADCreateDistributor compare name=" + nameL + " avec " + dD.distribs[i].name.ToLower());
                    if (dD.distribs[i].name.ToLower() == nameL)
                    {
                        distribIndex = i;
                        break;
                    }
                }

                if (distribIndex == -1)
                {
                    AjouteDebug("ADCreateDistributor cannot find name=" + name + " in distrib list");
                    return null;
                }

                distributeur d = dD.distribs[distribIndex];
                name = d.name;

                // The fixed prefix is removed only when it matches case-sensitively. Then '-',
                // '.', apostrophe, space and '&' become '_'. Example: refe "045" and name "X Y-Z"
                // give "045_X_Y_Z".
                string temp = "NORRIREL ";
                if (name.StartsWith(temp))
                {
                    name = name.Substring(temp.Length);
                }

                name = name.Replace('-', '_');
                name = name.Replace('.', '_');
                name = name.Replace('\'', '_');
                name = name.Replace(' ', '_');
                name = name.Replace('&', '_');

                name = d.refe + "_" + name;
                nameL = name.ToLower();

                AjouteDebug("ADCreateDistributor name=" + name);

                TVTUser ud = null;
                // A match here ends the call with the existing user: nothing is created and no
                // mail is sent.
                if (dD.userl != null && dD.userl.Count > 0)
                {
                    for (int i = 0; i < dD.userl.Count; i++)
                    {
                        if (dD.userl[i].Name.ToLower() == nameL)
                        {
                            ud = dD.userl[i];
                            break;
                        }
                    }
                }

                if (ud == null)
                {
                    if (dD.refUser != null)
                    {
                        // The new user starts as a copy of the reference user. putArgument runs
                        // before its fields are edited, and faitArgument repacks them before
                        // TVTUserAdd.
                        ud = dD.refUser.copyUser();
                        ud.putArgument();

                        // The login is derived from the distributor reference and is reused in the
                        // PDF and in the mail.
                        string email = d.refe + "_display@distributor.example";
                        ud.email = email;
                        ud.Name = name;
                        ud.Admin = dD.headUserId;

                        string password = v.myTVTHelper.generatePassword();
                        ud.info = ",webaccess_info:password=" + password;
                        // Only the hash is stored on the user; the plain password is used just for
                        // the PDF and the mail.
                        ud.Password = v.myTVTHelper.passwordHash(password);
                        DateTime dt = DateTime.Now;
                        ud.info = "account created from \r\n" + "From user " + dD.refUser.Name + "\r\n" + "on " + dt.ToShortDateString() + " " + dt.ToShortTimeString();

                        // The returned sub-level id under the head schedule level becomes the
                        // user's starting level.
                        ud.startingLevel = v.myTVTHelper.TVT.tvtEVW.ScheduleLevelsAddSubLevel(v.myTVTHelper.TVT.myCompanyID, dD.headScheduleLevelId, name, dD.slSource.paramSL, dD.slSource.masterLevel);

                        MediaItems mei;
                        // Two items named after the user are created, one under the head media id
                        // and one under the head playlist id. A null result leaves the matching
                        // starting level unset.
                        mei = v.myTVTHelper.TVT.tvtEVW.createMediaItems(dD.headMediaId, 1, 1, v.myTVTHelper.TVT.myCompanyID, "", name, 0, 0, v.tvtUser.email);
                        if (mei != null)
                        {
                            ud.startingLevelVideos = mei.compteur;
                        }
                        mei = v.myTVTHelper.TVT.tvtEVW.createMediaItems(dD.headPlaylistId, 5, 1, v.myTVTHelper.TVT.myCompanyID, "", name, 0, 0, v.tvtUser.email);
                        if (mei != null)
                        {
                            ud.startingLevelDatabase = mei.compteur;
                        }

                        // The _Modeles directory is created under the user's database level and
                        // becomes startingLevelMD.
                        int newID1 = v.myTVTHelper.createMediaItemsDirectory(ud.startingLevelDatabase, 5, "_Modeles", true);
                        ud.startingLevelMD = newID1;

                        string orig = v.MediasDir + "\\misc\\Databases\\_default\\masterdb.xml";
                        QuaviZo.sources.myXML xml = new QuaviZo.sources.myXML();
                        // The default master XML is the content of the emergency playlist. If it
                        // fails to load, null is returned without adding the user, while the
                        // levels and items created above stay in place.
                        xml = xml.loadMyXML(orig);
                        if (!(xml != null && xml.fields != null) || xml.fields.Count < 2)
                        {
                            AjouteDebug("createPlaylistFromUser cannot load masterdb.xml");
                            return null;
                        }

                        // creer les directory de manière sequentielle
                        newID1 = v.myTVTHelper.createMediaItemsDirectory(ud.startingLevelDatabase, 5, "_Emergency", true);

                        // creer un niveau et un record maintenant pour le masterDb.xml (c'est la qu'il sera sauve)
                        MediaItems newMei = v.myTVTHelper.TVT.tvtEVW.createMediaItems(newID1, 5, 0, v.myTVTHelper.TVT.myCompanyID, "", "masterDb.xml", 0, 0, v.tvtUser.email);

                        // The default XML is saved at the path of the new masterDb.xml item, and
                        // webAccessS7 and webAccessS7i point to the _Emergency directory. Save
                        // errors are only logged.
                        if (newMei != null)
                        {
                            string rootNeName = getFullMediaItemName1(v, newMei.compteur, "");
                            string databaseName = v.MediasDir + "\\misc\\Databases\\" + rootNeName;
                            databaseName = databaseName.TrimEnd('\\');
                            AjouteDebug("createPlaylistFromUser emergency databaseName=" + databaseName + " rootName=" + rootNeName);

                            debugIO.creeTousDirectory(databaseName);
                            xml.saveMyXML(databaseName, false, false);
                            if (xml.error != "")
                            {
                                AjouteDebug("!!!! saveMyXMLP2 for " + databaseName + " Error=" + xml.error);
                            }

                            rootNeName = getFullMediaItemName1(v, newID1, "");
                            ud.webAccessS7 = rootNeName.TrimEnd('\\');
                            ud.webAccessS7i  = newID1;
                        }


                        ud.faitArgument();
                        // The user is also added to dD.userl so that a later call with the same
                        // name in the same run finds it instead of creating a second account.
                        v.myTVTHelper.TVT.tvtEVW.TVTUserAdd(ud, v.myTVTHelper.TVT.myCompanyID);
                        dD.userl.Add(ud);
                        AjouteDebug("ADCreateDistributor new user name=" + ud.Name + " id=" + ud.Compteur);

                        QuaviZo.sources.configuration myConfiguration = HttpContext.Current.Application["Configuration"] as QuaviZo.sources.configuration;

                        // The template and the generated PDF both live in the application
                        // directory under fixed names, so each call overwrites the previous PDF.
                        string rootDir = myConfiguration.applicationDir;
                        string WordFilename = rootDir + "\\Accès TVTools Distributeur.docx";
                        string PdfFilenameSave = rootDir + "\\Accès TVTools Distributeur.pdf";
                        using (RichEditDocumentServer srv = new RichEditDocumentServer())
                        {
                            AjouteDebug("ADCreateGarageGenerePDF B1 " + WordFilename);
                            // If the template fails to load, no PDF is made and no mail is sent,
                            // but the new user is still returned.
                            bool res1 = srv.LoadDocument(WordFilename, DocumentFormat.OpenXml);
                            if (res1)
                            {
                                // Every occurrence of each placeholder is replaced before export.
                                richEditDocumentServerReplace(srv, "#NAME", d.name);
                                richEditDocumentServerReplace(srv, "#NUM", d.refe);
                                richEditDocumentServerReplace(srv, "#LOGIN", email);
                                richEditDocumentServerReplace(srv, "#PASSWORD", password);

                                PdfExportOptions options = new PdfExportOptions();
                                options.DocumentOptions.Author = "TVTools - Dorrera 2024";
                                options.DocumentOptions.Title = "Accès TVTools pour Distributeur AD";


                                // The PDF is written uncompressed, with images at the highest JPEG
                                // quality.
                                options.Compressed = false;
                                options.ImageQuality = PdfJpegImageQuality.Highest;
                                try
                                {
                                    // Any earlier PDF is removed first, with errors ignored;
                                    // FileMode.Create would also truncate an existing file.
                                    System.IO.File.Delete(PdfFilenameSave);
                                }
                                catch
                                {
                                }
                                using (FileStream pdfFileStream = new FileStream(PdfFilenameSave, FileMode.Create))
                                {
                                    srv.ExportToPdf(pdfFileStream, options);
                                }

                                string subject = "Création de Distributeur AD";
                                string body = "Bonjour,<br/><br/>";
                                body += "Création du Distributeur: " + d.name + "<br/>";
                                body += "Référence: " + d.refe + "<br/><br/>";
                                body += "Login: "+email+"<br/>";
                                body += "Password: "+password+"<br/>";
                                body += "<br/>";
                                body += "Message généré par cloud TVTools<br/>";
                                // The mail is awaited, with the new PDF attached and sent to a
                                // fixed recipient list.
                                await mySendMail(v.myTVTHelper.TVToolsOptionsDir, "admin1@mail.example;admin2@mail.example", subject, body, PdfFilenameSave, "");
                            }
                        }
                    }
                    else
                    {
                        AjouteDebug("ADCreateDistributor dD.refUser=null!");
                    }
                }

                // ud is null here when dD.refUser was missing.
                return ud;
            }
            catch (System.Exception e)
            {
                AjouteDebug("ADCreateDistributor Exception error1:" + e.Message);
            }
            return null;
        }

        /// <summary>
        /// Copies the master XML of playlist fromId into a new directory called name under level,
        /// registers a masterDb.xml item there and returns that item's id. Returns 0 when the
        /// source cannot be resolved or loaded, when the item is not created, or on an exception.
        /// </summary>
        private int createPlaylistFromOtherPlaylist(myViewBag v, int fromId, int level, string name)
        {
            try
            {
                string rootName = getFullMediaItemName1(v, fromId, "");
                if (rootName == null || rootName == "")
                {
                    AjouteDebug("createPlaylistFromOtherPlaylist rootname emty for id=" + fromId);
                    return 0;
                }

                string origName = v.MediasDir + "\\misc\\Databases\\" + rootName;
                origName = origName.TrimEnd('\\');

                AjouteDebug("createPlaylistFromOtherPlaylist origName=" + origName + " rootName=" + rootName);

                QuaviZo.sources.myXML xml = new QuaviZo.sources.myXML();
                xml = xml.loadMyXML(origName);
                if (!(xml != null && xml.fields != null) || xml.fields.Count < 2)
                {
                    AjouteDebug("createPlaylistFromOtherPlaylist cannot load masterdb.xml");
                    return 0;
                }

                // The directory is created before the item that will hold masterDb.xml, because
                // the item needs the new directory id as its parent.
                int newID1 = v.myTVTHelper.createMediaItemsDirectory(level, 5, name, true);

                // creer un niveau et un record maintenant pour le masterDb.xml (c'est la qu'il sera sauve)
                MediaItems newMei = v.myTVTHelper.TVT.tvtEVW.createMediaItems(newID1, 5, 0, v.myTVTHelper.TVT.myCompanyID, name, "masterDb.xml", 0, 0, v.tvtUser.email);

                if (newMei != null)
                {
                    // The save path comes from the new item's own name, so the file lands where
                    // the item points.
                    rootName = getFullMediaItemName1(v, newMei.compteur, "");
                    string databaseName = v.MediasDir + "\\misc\\Databases\\" + rootName;
                    databaseName = databaseName.TrimEnd('\\');
                    AjouteDebug("createPlaylistFromOtherPlaylist emergency databaseName=" + databaseName + " rootName=" + rootName);

                    // Directories are created first; a save error is only logged, and the id is
                    // still returned.
                    debugIO.creeTousDirectory(databaseName);
                    xml.saveMyXML(databaseName, false, false);
                    if (xml.error != "")
                    {
                        AjouteDebug("createPlaylistFromOtherPlaylist !!!! saveMyXMLP2 for " + databaseName + " Error=" + xml.error);
                    }
                    return newMei.compteur;

                }
            }
            catch (System.Exception e)
            {
                AjouteDebug("createPlaylistFromOtherPlaylist Exception error1:" + e.Message);
            }
            return 0;
        }
        /// <summary>
        /// Finds every match with SearchOptions.None, which is neither case-sensitive nor
        /// whole-word, and replaces each found range with the given text.
        /// </summary>
        private void richEditDocumentServerReplace(RichEditDocumentServer srv, string strFind, string strReplace)
        {
            Document document = srv.Document;
            DocumentRange[] ultra = document.FindAll(strFind, SearchOptions.None, document.Range);
            if (ultra != null)
            {
                for (int i = 0; i < ultra.Length; i++)
                    document.Replace(ultra[i], strReplace);
            }

        }
     }
}

/*
 * Provisions and removes garage accounts that sit under dealer (distributor) accounts, with the
 * schedule level, media and playlist directories, device parameter file, playlist databases,
 * access PDF and notification mail that go with each one. checkAD turns a configured URL into a
 * host name, loads the dealer data for that host and logs any garage-depth schedule level that has
 * no media item of the same name. ADCreateGarage works on a distribData whose user, distributor,
 * playlist, media and schedule lists are already filled. It creates its items in a fixed order
 * because later steps need the IDs of earlier ones. ADDeleteGarage frees licences, removes
 * directories only when a name lookup gives the ID stored on the user, then deletes the schedule
 * level and the user and writes a log entry; both return the user on success and null otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using System.Xml.Serialization;
using ICSharpCode.SharpZipLib.Zip;
using QuaviZo.sources;
using DorvoMex.Models;
namespace DorvoMex.Controllers
{
    public partial class PreparationApiController : ApiController
    {
        /// <summary>
        /// Checks the dealer tree for the host found in the configured URL and only writes debug
        /// lines. It creates nothing and changes nothing.
        /// </summary>
        private void checkAD(myViewBag v)
        {
            string adD = v.myTVTHelper.TVT.tvt.tvto.bufSX[10];
            adD = adD.ToLower();
            adD = adD.Replace("http://", "");
            adD = adD.Replace("https://", "");
            int index = adD.IndexOf('/');
            if (index != -1)
            {
                adD = adD.Substring(0, index);
            }
            // A null result means no dealer data was found for this host, and the method then does
            // nothing.
            distribData dD = ADGetDatasFromExcel(v, adD, true);
            if (dD != null)
            {
                // With no schedule levels there is nothing to check, so the method returns early.
                Dictionary<int, ScheduleLevels> slOutList = v.myTVTHelper.getScheduleLevels(v.tvtUser, true);
                if (slOutList == null || slOutList.Count == 0)
                {
                    return;
                }
                // One media list is fetched once and searched twice for every matching level, once
                // for playlists and once for type 1 items.
                Dictionary<int, MediaItems> misOutList = v.myTVTHelper.getMedias(null);

                foreach (int key in slOutList.Keys)
                {
                    string n = slOutList[key].fullName.ToLower();
                    // The literal prefix is lower case and n was lower-cased above, so the test
                    // ignores case.
                    if (n.StartsWith("obnotec\\ad\\distributeurs\\"))
                    {
                        // The prefix holds three backslashes, so four means exactly one more
                        // segment. For example "obnotec\ad\distributeurs\dealer\garage" is
                        // checked, while a dealer folder or anything deeper is skipped.
                        int nb = n.Count(f => f == '\\');
                        if (nb == 4)
                        {
                            bool found = false;
                                // The names are compared case-insensitively, and the first match
                                // ends the search.
                                foreach (int key1 in misOutList.Keys)
                                {
                                    if (misOutList[key1].type == MediaItems.PLAYLISTS &&
                                        misOutList[key1].name.ToLower() == slOutList[key].name.ToLower())
                                {
                                        found = true;
                                        break;
                                    }
                                }
                                // A missing item is only logged. Nothing is created here.
                                if (!found)
                                {
                                    AjouteDebug("pas trouvé playlist pour " + slOutList[key].fullName);
                                }
                                // found is reset so the second search starts clean.
                                found = false;
                                foreach (int key1 in misOutList.Keys)
                                {
                                    if (misOutList[key1].type == 1 &&
                                        misOutList[key1].name.ToLower() == slOutList[key].name.ToLower())
                                {
                                        found = true;
                                        break;
                                    }
                                }
                                if (!found)
                                {
                                    AjouteDebug("pas trouvé media level pour " + slOutList[key].fullName);
                                }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Creates one garage user under the distributor user whose Compteur equals admin, and
        /// finds the garage record by name. A non-zero sourcePlaylistID copies that playlist tree
        /// as "Diffusion"; zero builds a fresh one from the masterdb.xml template. It returns the
        /// new user, or null when a lookup fails, the garage already exists or an exception occurs.
        /// Fields of dD are set along the way and stay set even when a later step returns null.
        /// </summary>
        private async Task<TVTUser> ADCreateGarage(myViewBag v, distribData dD, int admin, string name, int sourcePlaylistID)
        {
            TVTUser tvtU = null;
            try
            {
                AjouteDebug("ADCreateDistributor admin=" + admin + " name=" + name);
                TVTUser selDistrib = null;
                // The first user in dD.userl whose Compteur equals admin is taken as the
                // distributor user.
                if (dD.userl != null && dD.userl.Count > 0)
                {
                    for (int i = 0; i < dD.userl.Count; i++)
                    {
                        if (dD.userl[i].Compteur == admin)
                        {
                            selDistrib = dD.userl[i];
                            break;
                        }
                    }
                }
                if (selDistrib == null)
                {
                    AjouteDebug("ADCreateDistributor cannot find adminUser");
                    return null;
                }
                // A distributor record matches when the name built by getDistriName from its name
                // and refe equals the user's name, ignoring case.
                string nameo = selDistrib.Name.ToLower();
                distributeur distrib = null;
                garage g = null;
                string name1 = "";
                for (int i = 0; i < dD.distribs.Count; i++)
                {

                    name1 = getDistriName(dD.distribs[i].name, dD.distribs[i].refe);
                    name1 = name1.ToLower();
                    if (name1 == nameo)
                    {
                        distrib = dD.distribs[i];
                        AjouteDebug("ADCreateGarage trouvé");
                        if (dD.distribs[i].garages.Count > 0)
                        {
                            // nameo is reused here and now holds the requested garage name in
                            // lower case.
                            nameo = name.ToLower();
                            for (int k = 0; k < dD.distribs[i].garages.Count; k++)
                            {
                                if (dD.distribs[i].garages[k].name.ToLower() == nameo)
                                {
                                    AjouteDebug("ADCreateGarage trouvé1");
                                    g = dD.distribs[i].garages[k];
                                    break;
                                }
                            }
                        }
                        // Only the first matching distributor is searched. If it has no such
                        // garage, g stays null and the method returns null.
                        break;
                    }
                }
                if (distrib == null || g == null)
                {
                    AjouteDebug("ADCreateGarage cannot fin garage or distrib");
                    return null;
                }
                AjouteDebug("ADCreateGarage g=" + SerializeObject(g));
                // From here on name is the display name built from the garage record. It is used
                // for the user, the schedule level and both directories.
                name = getGarageName(g.name, g.refe);
                name1 = name.ToLower();
                TVTUser ug = null;
                // The users under this distributor are listed so that a second garage with the
                // same name, ignoring case, is refused.
                List<TVTUser> ull = v.myTVTHelper.TVT.tvtEVW.getTVTUserListSQL(v.myTVTHelper.TVT.myCompanyID, false,
                    selDistrib.Compteur, 1, "");
                if (ull != null && ull.Count > 0)
                {
                    for (int k = 0; k < ull.Count; k++)
                    {
                        AjouteDebug("ADCreateDistributor compare user " + ull[k].Name.ToLower() + " avec " + name1);
                        if (ull[k].Name.ToLower() == name1)
                        {
                            ug = ull[k];
                            break;
                        }
                    }
                }
                if (ug != null)
                {
                    AjouteDebug("ADCreateDistributor garage " + name + " déjà créé");
                    return null;
                }

                // Recherche playlist distributeur
                MediaItems headMiP = null;
                // name1 now holds the distributor's exact name. The pll, mil and sll lookups below
                // compare names case-sensitively.
                name1 = selDistrib.Name;
                if (dD.pll != null && dD.pll.Count > 0)
                {
                    for (int j = 0; j < dD.pll.Count; j++)
                    {
                        if (dD.pll[j].name == name1)
                        {
                            headMiP = dD.pll[j];
                            break;
                        }
                    }
                }
                if (headMiP == null)
                {
                    AjouteDebug("ADCreateDistributor cannot find headMiP for name=" + name1);
                    return null;
                }
                // The IDs of the distributor's head items are written into dD for use by other
                // code.
                dD.distribMediaId = headMiP.compteur;
                // recherche MediaItems d'un distributeur
                MediaItems headMiM = null;
                if (dD.mil != null && dD.mil.Count > 0)
                {
                    for (int j = 0; j < dD.mil.Count; j++)
                    {
                        if (dD.mil[j].name == name1)
                        {
                            headMiM = dD.mil[j];
                            break;
                        }
                    }
                }
                if (headMiM == null)
                {
                    AjouteDebug("ADCreateDistributor cannot find headMiM for name=" + name1);
                    return null;
                }
                dD.distribPlaylistId = headMiM.compteur;
                // recherche ScheduleLevels d'un distributeur
                ScheduleLevels headSl = null;
                if (dD.sll != null && dD.sll.Count > 0)
                {
                    for (int j = 0; j < dD.sll.Count; j++)
                    {
                        if (dD.sll[j].name == name1)
                        {
                            headSl = dD.sll[j];
                            break;
                        }
                    }
                }
                if (headSl == null)
                {
                    AjouteDebug("ADCreateDistributor cannot find headSl for name=" + name1);
                    return null;
                }
                dD.distribScheduleLevelId = headSl.compteur;
                // calcule le numéro de réseau du garage
                string nums = getGarageNum(g.refe);
                int num = 0;
                try
                {
                    num = Int32.Parse(nums);
                }
                catch { }
                string redmineUser = "";
                // crée le user garage
                ug = dD.refUser.copyUser();
                ug.putArgument();
                string email = nums + "_affdyn@garages.example";
                ug.email = email;
                ug.Name = name;
                ug.Admin = selDistrib.Compteur;
                // The plain password is kept in a local for the PDF and the mail. Only its hash is
                // put in Password.
                string password = v.myTVTHelper.generatePassword();
                ug.info = ",webaccess_info:password=" + password;
                ug.Password = v.myTVTHelper.passwordHash(password);
                ug.phone = g.telephone;
                DateTime dt = DateTime.Now;
                // info is reassigned here with the creating user and a timestamp. The
                // webaccess_info block is appended to it further down.
                ug.info = "account created from \r\nFrom user " + selDistrib.Name + "\r\non " + dt.ToShortDateString() + " " + dt.ToShortTimeString();
                // The block holds address, postcode and town, then optional contact lines. Empty
                // parts are skipped by comparing against "".
                string info = g.adresse + " " + g.cp + " " + g.ville + "\r\n";
                if (g.interlocuteur != "")
                {
                    info += g.interlocuteur + "\r\n";
                }
                AjouteDebug("ADCreateGarage g.animateur=" + g.animateur + " redmine="+g.animateurEmail);
                // The animator's email becomes redmineUser only when animateur is non-empty;
                // otherwise redmineUser stays "".
                if (g.animateur != "")
                {
                    info += g.animateur + "\r\n";
                    info += g.animateurName;
                    if (g.animateurTelephone != "")
                    {
                        info += " " + g.animateurTelephone;
                    }
                    info += "\r\n";
                    info += g.animateurEmail + "\r\n";
                    redmineUser = g.animateurEmail;
                }
                if (g.plageOuverture != "")
                {
                    info += g.plageOuverture;
                }
                AjouteDebug("ADCreateGarage après redmine=" + redmineUser);
                ug.info += ",webaccess_info:" + info;
                // A sub-level named after the garage is added under the distributor's schedule
                // level, using the parameters of dD.slSource. Its ID is needed by the device
                // parameter file and by the schedule setup at the end.
                ug.startingLevel = v.myTVTHelper.TVT.tvtEVW.ScheduleLevelsAddSubLevel(v.myTVTHelper.TVT.myCompanyID,
                    headSl.compteur, name, dD.slSource.paramSL, dD.slSource.masterLevel);
                // Sauve les paramètres
                TELREVEXDeviceParameters newP = new TELREVEXDeviceParameters();
                newP.levelID = ug.startingLevel;
                newP.setVar9 = 2;
                newP.var9 = g.refe;
                string filenameDP = "prive\\devicesParameters\\" + ug.startingLevel + ".xml";
                TELREVEXDevicesParameters parameters = new TELREVEXDevicesParameters();
                parameters.parameters.Add(newP);
                string source = v.myTVTHelper.TVT.SerializeObject(
                    parameters);
                creeTousDirectory(filenameDP);
                v.myTVTHelper.saveFile(filenameDP, 0, source, 1);
                // A media directory under the distributor's media item. If creation returns null,
                // startingLevelVideos keeps the value copied from the template user.
                MediaItems mei = v.myTVTHelper.TVT.tvtEVW.createMediaItems(headMiM.compteur, 1,
                    MediaItems.DIRECTORY, v.myTVTHelper.TVT.myCompanyID, "", name, 0, 0, v.tvtUser.email);
                if (mei != null)
                {
                    ug.startingLevelVideos = mei.compteur;
                }
                // A playlist directory under the distributor's playlist item. It becomes the
                // garage's database root, and every playlist below is created inside it.
                mei = v.myTVTHelper.TVT.tvtEVW.createMediaItems(headMiP.compteur, MediaItems.PLAYLISTS, MediaItems.DIRECTORY,
                v.myTVTHelper.TVT.myCompanyID, "", name, 0, 0, v.tvtUser.email);
                if (mei != null)
                {
                    ug.startingLevelDatabase = mei.compteur;
                }
                // The full name of that directory, without its trailing backslash, is the base of
                // the cloud URLs written into the Diffusion database.
                string rootNameHead = getFullMediaItemName1(v, mei.compteur, "");
                rootNameHead = rootNameHead.TrimEnd(new char[] { '\\' });
                AjouteDebug("createPlaylistFromUser rootNameHead =" + rootNameHead);

                // The default masterdb.xml must load with at least two fields. It is also the
                // content written into the new Diffusion and _Emergency databases.
                string orig = v.MediasDir + "\\misc\\Databases\\_default\\masterdb.xml";
                myXML xml = new myXML();
                xml = xml.loadMyXML(orig);
                if (xml == null || xml.fields == null || xml.fields.Count < 2)
                {
                    AjouteDebug("createPlaylistFromUser cannot load masterdb.xml");
                    return null;
                }
                int newID1 = v.myTVTHelper.createMediaItemsDirectory(ug.startingLevelDatabase,
                               MediaItems.PLAYLISTS, "_Modeles", true);
                ug.startingLevelMD = newID1;
                // Four playlists are cloned from the defaults into the garage's database root.
                // Their IDs are kept in dD so that the Diffusion rows can point at them.
                dD.localId = createPlaylistFromOtherPlaylist(v, dD.defaultLocalId, ug.startingLevelDatabase, "Local");
                dD.infoId = createPlaylistFromOtherPlaylist(v, dD.defaultInfoId, ug.startingLevelDatabase, "OP");
                dD.infoIdR = createPlaylistFromOtherPlaylist(v, dD.defaultInfoIdR, ug.startingLevelDatabase, "Infos");
                dD.meteoId = createPlaylistFromOtherPlaylist(v, dD.defaultMeteoId, ug.startingLevelDatabase, "Meteo");
                int playListID = 0;
                if (sourcePlaylistID != 0)
                {
                    AjouteDebug("createPlaylistFromUser sourcePlaylistID=" + sourcePlaylistID);
                    // The source tree is pasted as "Diffusion". The children of the database root
                    // are then read again to find it by name, ignoring case.
                    pasteDirectoryTVT(ug.startingLevelDatabase, sourcePlaylistID, MediaItems.PLAYLISTS, "Diffusion", false, false, false);
                    List<MediaItems> mil4 = v.myTVTHelper.TVT.tvtEVW.getMediaItemFromLevelSQL(v.myTVTHelper.TVT.myCompanyID,
                   ug.startingLevelDatabase, null, "", false);
                    if (mil4 != null && mil4.Count > 0)
                    {
                        AjouteDebug("createPlaylistFromUser A1 count=" + mil4.Count);
                        for (int i = 0; i < mil4.Count; i++)
                        {
                            AjouteDebug("mil4[i].name=" + mil4[i].name);
                            if (mil4[i].name.ToLower() == "diffusion")
                            {
                                AjouteDebug("createPlaylistFromUser A2");
                                playListID = mil4[i].compteur;
                                List<MediaItems> mil5 = v.myTVTHelper.TVT.tvtEVW.getMediaItemFromLevelSQL(v.myTVTHelper.TVT.myCompanyID,
                                                playListID, null, "", false);
                                if (mil5 != null && mil5.Count > 0)
                                {
                                    AjouteDebug("createPlaylistFromUser A3");
                                    for (int k = 0; k < mil5.Count; k++)
                                    {
                                        AjouteDebug("createPlaylistFromUser name=" + mil5[k].name);
                                        // The physical database path is the media directory plus
                                        // misc\Databases plus the item's full name, without a
                                        // trailing backslash.
                                        if (mil5[k].name.ToLower() == "masterdb.xml")
                                        {
                                            dD.playlistId = mil5[k].compteur;
                                            string rootName = getFullMediaItemName1(v, dD.playlistId, "");
                                            string databaseName = v.MediasDir + "\\misc\\Databases\\" + rootName;
                                            databaseName = databaseName.TrimEnd(new char[] { '\\' });
                                            myXML res = new myXML();
                                            res = res.loadMyXML(databaseName);
                                            if (res == null || res.fields == null || res.fields.Count < 2)
                                            {
                                                AjouteDebug("createPlaylistFromUser cannot load " + databaseName);
                                                break;
                                            }
                                            AjouteDebug("createPlaylistFromUser loaded " + databaseName);
                                            res.specialType = 0; // pour forcer a créer la date de modif
                                            res.specialTypeParameter = "";
                                            // Rows are counted from field 0. Field 10 holds the
                                            // row label, and field 9 receives the target playlist
                                            // ID and its URL.
                                            if (res.fields[0].records != null && res.fields[0].records.Count > 0)
                                            {
                                                for (int j = 0; j < res.fields[0].records.Count; j++)
                                                {
                                                    if (res.fields[10].records[j].val == "Playlist : OP")
                                                    {
                                                        res.fields[9].records[j].id = dD.infoId;
                                                        // Only backslashes and spaces are changed. For
                                                        // example, a base of "A\B C" gives
                                                        // "TVTCloud:/medias/misc/databases/A/B%20C/OP/masterDb.xml".
                                                        string s = "TVTCloud:/medias/misc/databases/" + rootNameHead + "/OP/masterDb.xml";
                                                        s = s.Replace("\\", "/");
                                                        s = s.Replace(" ", "%20");
                                                        res.fields[9].records[j].val = s;
                                                        AjouteDebug("ADPublish Playlist : OP found " + s);
                                                    }
                                                    if (res.fields[10].records[j].val == "Playlist : Infos")
                                                    {
                                                        res.fields[9].records[j].id = dD.infoIdR;
                                                        string s = "TVTCloud:/medias/misc/databases/" + rootNameHead + "/Infos/masterDb.xml";
                                                        s = s.Replace("\\", "/");
                                                        s = s.Replace(" ", "%20");
                                                        res.fields[9].records[j].val = s;
                                                        AjouteDebug("ADPublish Playlist : Infos found " + s);
                                                    }
                                                    if (res.fields[10].records[j].val == "Playlist : Meteo")
                                                    {
                                                        res.fields[9].records[j].id = dD.meteoId;
                                                        string s = "TVTCloud:/medias/misc/databases/" + rootNameHead + "/Meteo/masterDb.xml";
                                                        s = s.Replace("\\", "/");
                                                        s = s.Replace(" ", "%20");
                                                        res.fields[9].records[j].val = s;
                                                        AjouteDebug("ADPublish Playlist : Meteo found " + s);
                                                    }
                                                    if (res.fields[10].records[j].val == "Playlist : Local")
                                                    {
                                                        res.fields[9].records[j].id = dD.localId;
                                                        string s = "TVTCloud:/medias/misc/databases/" + rootNameHead + "/Local/masterDb.xml";
                                                        s = s.Replace("\\", "/");
                                                        s = s.Replace(" ", "%20");
                                                        res.fields[9].records[j].val = s;
                                                        AjouteDebug("ADPublish Playlist : Local found " + s);
                                                    }
                                                }
                                            }
                                            // The patched database is written back to the file it
                                            // was loaded from.
                                            res.saveMyXML(databaseName, false, false);
                                            break;
                                        }
                                    }
                                }
                                // Only the first child named "diffusion" is handled.
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // Without a source, an empty "Diffusion" directory and a masterDb.xml item are
                    // created. The template is then written to that item's path.
                    playListID = v.myTVTHelper.createMediaItemsDirectory(ug.startingLevelDatabase,
                               MediaItems.PLAYLISTS, "Diffusion", true);
                    MediaItems newMei = v.myTVTHelper.TVT.tvtEVW.createMediaItems(playListID, MediaItems.PLAYLISTS,
                              MediaItems.FILE,
                              v.myTVTHelper.TVT.myCompanyID, "Diffusion.xml", "masterDb.xml", 0, 0, v.tvtUser.email);
                    if (newMei != null)
                    {
                        int idMasterDb = newMei.compteur;
                        AjouteDebug("createPlaylistFromUser idMasterDb=" + idMasterDb);
                        string rootName = getFullMediaItemName1(v, idMasterDb, "");
                        string databaseName = v.MediasDir + "\\misc\\Databases\\" + rootName;
                        databaseName = databaseName.TrimEnd(new char[] { '\\' });
                        AjouteDebug("createPlaylistFromUser databaseName=" + databaseName);
                        creeTousDirectory(databaseName);
                        xml.saveMyXML(databaseName, false, false);
                        // A save error is only logged, and creation goes on.
                        if (xml.error != "")
                        {
                            AjouteDebug("!!!! saveMyXMLP1 for " + databaseName + " Error=" + xml.error);
                        }
                        // dD.playlistId is set in both branches to the Diffusion masterDb item. It
                        // is later passed to creeSchedule2.
                        dD.playlistId = newMei.compteur;
                    }
                }
                // "_Emergency" gets its own masterDb.xml from the same template. Its path and ID
                // are stored in webAccessS7 and webAccessS7i.
                newID1 = v.myTVTHelper.createMediaItemsDirectory(ug.startingLevelDatabase,
                               MediaItems.PLAYLISTS, "_Emergency", true);
                MediaItems newMei2 = v.myTVTHelper.TVT.tvtEVW.createMediaItems(newID1, MediaItems.PLAYLISTS,
                               MediaItems.FILE,
                               v.myTVTHelper.TVT.myCompanyID, "", "masterDb.xml", 0, 0, v.tvtUser.email);
                if (newMei2 != null)
                {
                    string rootName = getFullMediaItemName1(v, newMei2.compteur, "");
                    string databaseName = v.MediasDir + "\\misc\\Databases\\" + rootName;
                    databaseName = databaseName.TrimEnd(new char[] { '\\' });
                    AjouteDebug("createPlaylistFromUser emergency databaseName=" + databaseName + " rootName=" + rootName);
                    creeTousDirectory(databaseName);
                    xml.saveMyXML(databaseName, false, false);
                    if (xml.error != "")
                    {
                        AjouteDebug("!!!! saveMyXMLP2 for " + databaseName + " Error=" + xml.error);
                    }
                    rootName = getFullMediaItemName1(v, newID1, "");
                    ug.webAccessS7 = rootName.TrimEnd(new char[] { '\\' });
                    ug.webAccessS7i = newID1;
                }
                ug.redmineUser = redmineUser;
                ug.faitArgument();
                // The user is stored only after all directories exist, so its startingLevel fields
                // already hold the new IDs. ull is updated so that the in-memory list includes the
                // new user.
                v.myTVTHelper.TVT.tvtEVW.TVTUserAdd(ug, v.myTVTHelper.TVT.myCompanyID);
                ull?.Add(ug);
                // The new schedule level is read back. If it is not found, the schedule, PDF and
                // mail steps are skipped and the user is still returned.
                List<ScheduleLevels> mysll = v.myTVTHelper.TVT.tvtEVW.getScheduleLevelsListSQL(
                                v.myTVTHelper.TVT.myCompanyID, v.tvtUser, ug.startingLevel, 0, "");
                if (mysll != null && mysll.Count != 0)
                {
                    ScheduleLevels mysl = mysll[0];
                    mysl.putArgument();
                    mysl.masterMode = 2;
                    // tvtcond is set to the flag sum 2+4+8+16+32 = 62.
                    mysl.tvtcond = 2 + 4 + 8 + 16 + 32;
                    int startHour = 7;
                    int endHour = 19;
                    // With 7 and 19 the value is 1 + 14 + 19 × 65536 = 1245199. The start hour,
                    // doubled, sits in the low 16 bits and the end hour above them.
                    mysl.timeSlot = 1 + startHour * 2 + endHour * 65536;
                    mysl.publishMode = 2;
                    // creeJJClient gets the garage's name and location. It runs before
                    // faitArgument and ScheduleLevelsUpdate, like the field changes above.
                    creeJJClient(v, mysl, 1051, g.name, g.cp, g.ville, g.adresse, 1);
                    mysl.faitArgument();
                    v.myTVTHelper.TVT.tvtEVW.ScheduleLevelsUpdate(mysl, v.tvtUser.Compteur);

                    TVTAwesomiumParams mp = new TVTAwesomiumParams();
                    mp.var1 = dD.playlistId;
                    // The schedule is created with the Diffusion database as var1 and then
                    // published for the new level.
                    creeSchedule2(v, mysl, false, 6, 0, mp);
                    publishSchedule(v, 0, ug.startingLevel, 0, mysl, 0, 1);

                    // Génére le PDF
                    configuration myConfiguration = HttpContext.Current.Application["Configuration"] as configuration;
                    string rootDir = myConfiguration.applicationDir;
                    
                    string WordFilename = rootDir + "\\Accès TVTools Réparateur.docx";
                    string PdfFilenameSave = rootDir + "\\Accès TVTools Réparateur.pdf";
                    using (var srv = new DevExpress.XtraRichEdit.RichEditDocumentServer())
                    {
                        AjouteDebug("ADCreateGarageGenerePDF B1 "+ WordFilename);
                        // If the template does not load, no PDF and no mail are produced, but the
                        // user is still returned.
                        bool res = srv.LoadDocument(WordFilename,DevExpress.XtraRichEdit.DocumentFormat.OpenXml);
                        if (res)
                        {
                            AjouteDebug("ADCreateGarageGenerePDF B2 nums=" + nums + " num=" + num);

                            // The placeholders receive the garage name, town, network number (0
                            // when refe did not parse), login and plain password.
                            richEditDocumentServerReplace(srv, "#NAME", g.name);
                            richEditDocumentServerReplace(srv, "#VILLE", g.ville);
                            richEditDocumentServerReplace(srv, "#IDRESEAU", num.ToString());
                            richEditDocumentServerReplace(srv, "#LOGIN", email);
                            richEditDocumentServerReplace(srv, "#PASSWORD", password);

                            DevExpress.XtraPrinting.PdfExportOptions options = new DevExpress.XtraPrinting.PdfExportOptions();
                            options.DocumentOptions.Author = "TVTools - Dorrera 2024";
                            options.DocumentOptions.Title = "Accès TVTools pour AD";
                            options.Compressed = false;
                            options.ImageQuality = DevExpress.XtraPrinting.PdfJpegImageQuality.Highest;
                            
                            // removing existing file
                            try
                            {
                                // Any existing PDF is deleted first, and failures are ignored so
                                // that a missing file does not stop the export.
                                System.IO.File.Delete(PdfFilenameSave);
                            }
                            catch { } // file not found exception

                            // exporting file
                            using (System.IO.FileStream pdfFileStream = new System.IO.FileStream(PdfFilenameSave, System.IO.FileMode.Create))
                            {
                                srv.ExportToPdf(pdfFileStream, options);
                            }
                            // Command 29 with the new user's ID goes through getLCommandes.
                            // Afterwards command2 is read and, when not empty, added to the mail
                            // body as licence text.
                            TVTAwesomiumParams tvtParams = new TVTAwesomiumParams();
                            tvtParams.var1 = ug.Compteur;
                            tvtParams.com = 29;
                            // récupère les messages de licences à la fin de PDF
                            getLCommandes(tvtParams);
                            string pdfTitleName = g.name+"_accès.pdf";
                            // When a licence exists, its first message is appended to the
                            // attachment list and a second title to the title list. Both use ';'
                            // as separator and are matched by position.
                            var licEnums = await getLicences(ug.Compteur, true, true);
                            if (licEnums != null)
                            {
                                var lics = licEnums.ToList();
                                if (lics != null && lics.Count > 0)
                                {

                                    PdfFilenameSave = PdfFilenameSave + ";" + lics[0].message;
                                    pdfTitleName = pdfTitleName + ";" + g.name + "_licence.pdf";
                                }
                            }
                            string subject = "Création de Garage AD";
                            string body = "Bonjour,<br/><br/>";
                            body = body + "Création du Garage: " + g.name + "<br/>";
                            body = body + g.adresse + "<br/>";
                            body = body + g.cp + " " + g.ville + "<br/><br/>";
                            body = body + "Distributeur:"+distrib.name+"<br/><br/>";
                            body = body + "Login: " + email + "<br/>";
                            body = body + "Password: " + password + "<br/>";
                            body += "<br/>";
                            if (tvtParams.command2 != "")
                            {
                                body = body + "licence: " + tvtParams.command2 + "<br/>";
                                body += "<br/>";
                            }
                            body += "Message généré par cloud TVTools<br/>";
                            // The mail carries the login and plain password in its body, with the
                            // PDF (and licence) attachments, and goes to fixed recipients.
                            await mySendMail(v.myTVTHelper.TVToolsOptionsDir,
                                "contact1@mail.example;contact2@mail.example;contact3@mail.example",
                                  subject,
                                  body,
                                  PdfFilenameSave,
                                  pdfTitleName);
                        }
                    }
                }
                // Any exception is logged and gives null. Items created before it stay in place.
                return ug;
            }
            catch (Exception e)
            {
                AjouteDebug("ADCreateDistributor Exception error1:" + e.Message);
            }
            return null;
        }

        /// <summary>
        /// Deletes the garage user with ID garageId together with its items, and returns that user
        /// or null. Directories and the schedule level are removed only when their lookups agree
        /// with the IDs stored on the user, while the user itself is deleted whenever both users
        /// were found.
        /// </summary>
        private async Task<TVTUser> ADDeleteGarage(myViewBag v, distribData dD, int garageId)
        {
            try
            {
                AjouteDebug("ADDeleteGarage garageId=" + garageId);
                TVTUser ug = v.myTVTHelper.TVT.tvtEVW.getTVTUserFromIdSQL(garageId);
                if (ug == null)
                {
                    AjouteDebug("ADDeleteGarage ug=null");
                    return null;
                }
                // The distributor is the user stored in the garage's Admin. Their names form the
                // path segment "distributor\garage" used in every lookup below.
                TVTUser distrib = v.myTVTHelper.TVT.tvtEVW.getTVTUserFromIdSQL(ug.Admin);
                if (distrib == null)
                {
                    AjouteDebug("ADDeleteGarage distrib=null");
                    return null;
                }
                string name = distrib.Name + "\\" + ug.Name;
                string rootName = getFullMediaItemName1(v, dD.headPlaylistId, "");
                rootName = rootName.TrimEnd(new char[] { '\\' });
                AjouteDebug("ADDeleteGarage name=" + name + " rootName=" + rootName);
                // Each licence found for the garage is released with command 32. The licence
                // record is looked up by name and, failing that, by the form given by
                // convertToLicenceWithMinus, and its compteur is passed as var1 when found.
                var licEnums = await getLicences(garageId, false, false);
                if (licEnums != null)
                {
                    var tvtLics = licEnums.ToList();
                    if (tvtLics != null && tvtLics.Count > 0)
                    {
                        for (int i = 0; i < tvtLics.Count; i++)
                        {
                            // libère les licences
                            TVTAwesomiumParams tvtParams = new TVTAwesomiumParams();
                            tvtParams.com = 32;
                            tvtParams.command1 = tvtLics[i].name;
                            List<TVTLicenceItem> listTVToolsLicences = v.myTVTHelper.TVT.tvtEVW.getTVTLicenceItemListSQL(0, 1, tvtLics[i].name);
                            if (listTVToolsLicences == null||listTVToolsLicences.Count==0)
                            {
                                AjouteDebug("ADDeleteGarage licence TVTools null");
                                string codem = convertToLicenceWithMinus(tvtLics[i].name);
                                listTVToolsLicences = v.myTVTHelper.TVT.tvtEVW.getTVTLicenceItemListSQL(0, 1, codem);
                            }
                            if (listTVToolsLicences != null && listTVToolsLicences.Count > 0)
                            {
                                tvtParams.var1 = listTVToolsLicences[0].compteur;
                                AjouteDebug("ADDeleteGarage trouve licence TVTools:"+ tvtParams.var1);
                            }
                            else
                            {
                                AjouteDebug("ADDeleteGarage licence TVTools null1");
                            }
                            getLCommandes(tvtParams);
                        }
                    }

                }
                // playlist

                string name1 = "Databases\\" + rootName + "\\" + name;
                // The playlist directory is resolved by its full path. It is deleted only when the
                // ID equals the user's startingLevelDatabase, so a renamed or moved directory is
                // left untouched.
                int playlistId = getIDFromName(v, name1);
                AjouteDebug("ADDeleteGarage playlistId=" + playlistId);
                if (playlistId == 0 || playlistId != ug.startingLevelDatabase)
                {
                    AjouteDebug("ADDeleteGarage playlistId not equal to " + ug.startingLevelDatabase);
                }
                else
                {
                    deleteDirectoryTVT(playlistId, MediaItems.PLAYLISTS);
                }
                // playlist media
                rootName = getFullMediaItemName1(v, dD.headMediaId, "");
                rootName = rootName.TrimEnd(new char[] { '\\' });
                // Media directories use the "videos" root and must match startingLevelVideos
                // before deletion.
                name1 = "videos\\" + rootName + "\\" + name;
                int mediasId = getIDFromName(v, name1);
                AjouteDebug("ADDeleteGarage mediasId=" + mediasId);
                if (mediasId == 0 || mediasId != ug.startingLevelVideos)
                {
                    AjouteDebug("ADDeleteGarage mediasId not equal to " + ug.startingLevelVideos+ " name1="+ name1);
                }
                else
                {
                    deleteDirectoryTVT(mediasId, 0);
                }
                List<ScheduleLevels> mysll = v.myTVTHelper.TVT.tvtEVW.getScheduleLevelsListSQL(
               v.myTVTHelper.TVT.myCompanyID, v.tvtUser, ug.startingLevel, 0, "");
                // Exactly one schedule level must come back for the garage's starting level.
                // Otherwise the schedule step is skipped.
                if (mysll == null || mysll.Count != 1)
                {
                    AjouteDebug("ADDeleteGarage cannot find schedule level="+ ug.startingLevel);
                }
                else
                {
                    ScheduleLevels slSource = mysll[0];
                    slSource.putArgument();
                    // Level 0 is refused as a master level.
                    if (slSource.level == 0)
                    {
                        AjouteDebug("ADDeleteGarage cannot delete master level!");
                    }
                    else
                    {

                        string searchName = name.ToLower();
                        string oldName = v.myTVTHelper.getFullScheduleLevelName(v.tvtUser, ug.startingLevel);
                        // The level's full name must contain "distributor\garage", ignoring case,
                        // before its files or row are touched.
                        if (!oldName.ToLower().Contains(searchName))
                        {
                            AjouteDebug("ADDeleteGarage oldName=" + oldName+" doesn't contains "+ rootName + "\\" + name);
                        }
                        else
                        {
                            // The schedule files folder is located by the level's full name. It is
                            // removed, the schedule is reset, and then the level row is deleted.
                            string s = v.MediasDir + "\\schedules\\" + oldName;
                            AjouteDebug("ug.startingLevel delete directory " + s);
                            v.myTVTHelper.TVT.deleteDirectory(s, false);
                            resetSchedule(v,ug.startingLevel, 0);
                            v.myTVTHelper.TVT.tvtEVW.ScheduleLevelsDelete(ug.startingLevel);
                        }
                    }
                }






                // rootName now holds the media root, so the log text uses that path. Log type 45
                // records the deletion against the acting user.
                deleteUser(ug.Compteur, true);
                logs log = new logs();
                log.dt = DateTime.Now;
                log.idElt = ug.Compteur;
                log.idUser = v.tvtUser.Compteur;
                log.type = 45;
                log.Param1 = "delete Garage " + rootName + "\\" + name;
                v.myTVTHelper.TVT.tvtEVW.sauveLogs(log, log.idUser);
                return ug;
            }
            catch (Exception e)
            {
                AjouteDebug("ADCreateDistributor Exception error1:" + e.Message);
            }
            return null;
        }

    }
}

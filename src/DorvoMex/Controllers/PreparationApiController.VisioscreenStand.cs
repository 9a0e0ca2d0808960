/*
 * Builds and fills a set of "_Diffusion" screen databases from a master database's records.
 * createVisioscreenPied reads a schedule level id and a base64 JSON screen list from res1's
 * parameter string. It then checks whether a matching schedule-level tree and media-folder tree
 * already exist under that level. If either tree is incomplete, it deletes the partial trees and
 * recreates both, with one sub-level and one masterdb.xml per screen. It then empties each screen
 * database, refills it record by record from res1 through createVisioscreenPiedElt or
 * createVisioscreenPiedMedia, saves it, and either publishes the new schedule or calls
 * genericMethod once per screen; the last two helpers turn a "FastModel:" url or a media item id
 * into a url or disk path.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using System.Web;
using System.IO;
using System.Text;
using QuaviZo.sources;
using DorvoMex.Models;
using DorvoMex.nvService;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace DorvoMex.Controllers
{
    public partial class PreparationApiController : ApiController
    {
        /// <summary>
        /// Every failure ends in a logged early return or a logged caught exception. The method
        /// returns nothing, so the debug log is the only record of where it stopped. res1 is read
        /// for its parameters and records, and its parameter string is rewritten when the trees are
        /// rebuilt.
        /// </summary>
        private void createVisioscreenPied(myViewBag v, myXML res1, int databaseId)
        {
            try
            {
                AjouteDebug("createVisioscreenPied");
                string fullName = getFullMediaItemName1(v, databaseId, "");
                // Trimming the trailing backslash matters at 145. Path.GetDirectoryName on
                // "...\\Shop\\Db\\" would return the Db folder itself, while on "...\\Shop\\Db" it
                // returns the parent "...\\Shop".
                fullName = fullName.TrimEnd('\\');
                fullName = v.MediasDir + "\\misc\\Databases\\" + fullName;
                int scheduleLevelId = 0;
                ePLVScreenHead screenHead = null;
                // Argument 5 must hold exactly two comma-separated parts, the first being the
                // schedule level id; e.g. "1234,7" gives 1234. Any other part count returns
                // without a log line, and a non-numeric first part throws into the outer catch.
                string arg5 = getArgument(res1.specialTypeParameter, 5);
                if (arg5 != "")
                {
                    List<string> values2 = arg5.Split(',').ToList();
                    if (values2 == null || values2.Count != 2) return;
                    scheduleLevelId = int.Parse(values2[0]);
                }
                // Also covers an empty argument 5, which leaves the id at 0.
                if (scheduleLevelId == 0)
                {
                    AjouteDebug("createVisioscreenPied parameters not OK");
                    return;
                }
                // Argument 3 holds the screen list as base64-encoded UTF-8 JSON.
                string data = getArgument(res1.specialTypeParameter, 3);
                AjouteDebug("createVisioscreenPied6 param=" + data);
                if (data == "")
                {
                    AjouteDebug("createVisioscreenPied parameters not OK1");
                    return;
                }
                byte[] bytes = Convert.FromBase64String(data);
                data = System.Text.Encoding.UTF8.GetString(bytes);
                AjouteDebug("createVisioscreenPied screenHead=" + data);
                // Every ".5," in the text is dropped before parsing, so e.g. "height":157.5,
                // becomes "height":157, . The replacement runs on the whole text, string values
                // included.
                data = data.Replace(".5,", ",");
                screenHead = JsonConvert.DeserializeObject<ePLVScreenHead>(data);

                if (screenHead == null)
                {
                    AjouteDebug("createVisioscreenPied screenHead not OK");
                    return;
                }
                if (screenHead.screen == null || screenHead.screen.Count() == 0)
                {
                    AjouteDebug("createVisioscreenPied screenHead not OK1");
                    return;
                }
                // Screen names are later joined into folder paths (376) and used as level and
                // media names, so each must be one valid file-name segment. A single null or bad
                // entry rejects the whole list.
                if (screenHead.screen.Any(s => s == null || !isSinglePathSegment(s.name)))
                {
                    AjouteDebug("createVisioscreenPied screenHead not OK2");
                    return;
                }

                // The master database item's level field (miMasterDb.level) locates the level item
                // whose name forms vitrineName and under which the "_Diffusion" media folder is
                // looked for and created.
                MediaItems miMasterDb = v.myTELREVEXHelper.TVT.tvtEVW.getMediaItemFromIdSQL(v.myTELREVEXHelper.TVT.myCompanyID, databaseId);
                if (miMasterDb == null)
                {
                    AjouteDebug("createVisioscreenPied cannot find miMasterDB");
                    return;
                }
                MediaItems miLevel = v.myTELREVEXHelper.TVT.tvtEVW.getMediaItemFromIdSQL(v.myTELREVEXHelper.TVT.myCompanyID, miMasterDb.level);
                if (miLevel == null)
                {
                    AjouteDebug("createVisioscreenPied cannot findimiLevel");
                    return;
                }
                // With the flag 0, the first returned entry is used as the level itself; an
                // unknown id stops here.
                List<ScheduleLevels> listScheduleLevels = v.myTELREVEXHelper.TVT.tvtEVW.getScheduleLevelsListSQL(v.myTELREVEXHelper.TVT.myCompanyID, v.telrevexUser, scheduleLevelId, 0, "");
                if (listScheduleLevels == null || listScheduleLevels.Count == 0)
                {
                    AjouteDebug("createVisioscreenPied schedule level not found");
                    return;
                }
                // slPublish supplies paramSL and masterLevel when the "_Diffusion" level is
                // recreated at 223.
                ScheduleLevels slPublish = listScheduleLevels[0];
                slPublish.putArgument();
                string vitrineName = miLevel.name + "_Diffusion";
                AjouteDebug("createVisioscreenPied vitrineName:" + vitrineName + " scheduleLevelID=" + scheduleLevelId);
                //------------ chech if vitrineName exists and ML exists
                Boolean foundSL = false;
                int scheduleLevelIdHead = 0;
                ScheduleLevels S3 = null;
                // Entries returned for scheduleLevelId with the flag 1 are scanned for one named
                // vitrineName, compared case-insensitively.
                List<ScheduleLevels> listScheduleLevels2 = v.myTELREVEXHelper.TVT.tvtEVW.getScheduleLevelsListSQL(v.myTELREVEXHelper.TVT.myCompanyID, v.telrevexUser, scheduleLevelId, 1, "");
                if (listScheduleLevels2 != null && listScheduleLevels2.Count > 0)
                {
                    AjouteDebug("createVisioscreenPied S1 count=" + listScheduleLevels2.Count);
                    for (int i = 0; i < listScheduleLevels2.Count; i++)
                    {
                        AjouteDebug("createVisioscreenPied S2 name=" + listScheduleLevels2[i].name.ToLower());
                        if (listScheduleLevels2[i].name.ToLower() == vitrineName.ToLower())
                        {
                            AjouteDebug("createVisioscreenPied trouvé SL:" + vitrineName);
                            List<ScheduleLevels> listScheduleLevels3 = v.myTELREVEXHelper.TVT.tvtEVW.getScheduleLevelsListSQL(v.myTELREVEXHelper.TVT.myCompanyID, v.telrevexUser, listScheduleLevels2[i].compteur, 1, "");
                            AjouteDebug("createVisioscreenPied trouvé SL count=" + listScheduleLevels3.Count);
                            if (listScheduleLevels3 != null && listScheduleLevels3.Count > 0)
                            {
                                int j = 0;
                                int nb = 0;

                                // foundSL needs every screen name to match some child name,
                                // case-insensitively. For example, screens Left and Right against
                                // children left and center give nb 1 of 2, so the trees are
                                // rebuilt. Duplicate screen names can both count against the same
                                // child.
                                for (j = 0; j < screenHead.screen.Count(); j++)
                                {
                                    for (int z = 0; z < listScheduleLevels3.Count; z++)
                                    {
                                        if (listScheduleLevels3[z].name.ToLower() == screenHead.screen[j].name.ToLower())
                                        {
                                            AjouteDebug("createVisioscreenPied trouvé:" + listScheduleLevels3[z].name);
                                            nb += 1;
                                            break;
                                        }
                                    }
                                }
                                if (nb == screenHead.screen.Count())
                                {
                                    AjouteDebug("createVisioscreenPied tous les SL trouvés");
                                    foundSL = true;
                                }
                            }

                            // S3 and scheduleLevelIdHead keep the matched level whether or not all
                            // its children were found, so an incomplete level can be deleted
                            // below.
                            S3 = listScheduleLevels2[i];
                            S3.putArgument();
                            scheduleLevelIdHead = S3.compteur;
                            break;
                        }
                    }
                }
                // Same completeness check for the media tree: a directory item (dirType 1) named
                // vitrineName under miLevel whose children cover every screen name.
                Boolean foundML = false;
                MediaItems rootMei = null;
                int mediaLevelIdHead = 0;
                // rooRname is the parent folder of the master database folder; root2 and root21
                // (369, 371) are built from it.
                string rooRname = Path.GetDirectoryName(fullName);
                string rooRname2 = "";
                List<MediaItems> lmi = v.myTELREVEXHelper.TVT.tvtEVW.getMediaItemFromLevelSQL(v.myTELREVEXHelper.TVT.myCompanyID, miLevel.compteur, null, "", false, "");
                if (lmi != null && lmi.Count > 0)
                {
                    for (int i = 0; i < lmi.Count; i++)
                    {
                        if (lmi[i].dirType == 1 && lmi[i].name.ToLower() == vitrineName.ToLower())
                        {
                            List<MediaItems> lmi2 = v.myTELREVEXHelper.TVT.tvtEVW.getMediaItemFromLevelSQL(v.myTELREVEXHelper.TVT.myCompanyID, lmi[i].compteur, null, "", false, "");
                            if (lmi2 != null && lmi2.Count > 0)
                            {
                                int j = 0;
                                int nb = 0;

                                for (j = 0; j < screenHead.screen.Count(); j++)
                                {
                                    for (int z = 0; z < lmi2.Count; z++)
                                    {
                                        if (lmi2[z].name.ToLower() == screenHead.screen[j].name.ToLower())
                                        {
                                            // For a matched screen with no playlistId yet, the id
                                            // of its "masterdb.xml" child is taken. With no break,
                                            // the last such child wins, and an id already present
                                            // in the JSON is kept.
                                            if (screenHead.screen[j].playlistId == 0)
                                            {
                                                List<MediaItems> lmi3 = v.myTELREVEXHelper.TVT.tvtEVW.getMediaItemFromLevelSQL(v.myTELREVEXHelper.TVT.myCompanyID, lmi2[z].compteur, null, "", false, "");
                                                if (lmi3 != null && lmi3.Count > 0)
                                                {
                                                    for (int k = 0; k < lmi3.Count; k++)
                                                    {
                                                        if (lmi3[k].name.ToLower() == "masterdb.xml") screenHead.screen[j].playlistId = lmi3[k].compteur;
                                                    }
                                                }
                                            }
                                            nb += 1;
                                            break;
                                        }
                                    }
                                }
                                if (nb == screenHead.screen.Count())
                                {
                                    foundML = true;
                                    AjouteDebug("createVisioscreenPied tous les ML trouvés");
                                }
                            }
                            // rootMei likewise keeps the matched media folder even when it is
                            // incomplete.
                            rootMei = lmi[i];
                            break;
                        }
                    }
                }
                AjouteDebug("createVisioscreenPied foundSL=" + foundSL + " foundML=" + foundML);
                string deviceId = "";

                // Rebuilding happens when either tree is incomplete. Any existing "_Diffusion"
                // schedule level and media folder are removed first, so both trees are recreated
                // together from empty.
                if (!foundSL || !foundML)
                {
                    AjouteDebug("createVisioscreenPied foundSL == false || foundML==false");
                    if (scheduleLevelIdHead != 0)
                    {
                        v.myTELREVEXHelper.TVT.tvtEVW.ScheduleLevelsDelete(scheduleLevelIdHead);
                        scheduleLevelIdHead = 0;
                    }
                    if (rootMei != null)
                    {
                        int mediaLevelIdToDelete = rootMei.compteur;
                        string rootNameToDelete = getFullMediaItemName1(v, mediaLevelIdToDelete, "");
                        rootNameToDelete = rootNameToDelete.TrimEnd('\\');
                        rootNameToDelete = v.MediasDir + "\\misc\\databases\\" + rootNameToDelete;
                        // A failed folder delete, such as a folder that is already gone, is
                        // ignored. The media item record is still removed and the change still
                        // reported.
                        try
                        {
                            Directory.Delete(rootNameToDelete, true);
                        }
                        catch
                        {
                        }
                        v.myTELREVEXHelper.TVT.tvtEVW.MediaItemsDelete(mediaLevelIdToDelete, 1, v.telrevexUser.Compteur, rootNameToDelete);
                        updateLastModifiedDate(v, miLevel.compteur);
                        v.myTELREVEXHelper.TVT.tvtEVW.finChangementPourMediaItem(0, 2, v.myTELREVEXHelper.TVT.IDMachine, mediaLevelIdToDelete, 5, v.telrevexUser.email);
                        rootMei = null;
                    }

                    // The new level is created under scheduleLevelId with the publish level's
                    // paramSL and masterLevel. It is then read back, because only its id is
                    // returned.
                    scheduleLevelIdHead = v.myTELREVEXHelper.TVT.tvtEVW.ScheduleLevelsAddSubLevel(v.myTELREVEXHelper.TVT.myCompanyID, scheduleLevelId, vitrineName, slPublish.paramSL, slPublish.masterLevel);
                    if (scheduleLevelIdHead == 0)
                    {
                        AjouteDebug("createVisioscreenPied cannot create level " + vitrineName);
                        return;
                    }
                    listScheduleLevels = v.myTELREVEXHelper.TVT.tvtEVW.getScheduleLevelsListSQL(v.myTELREVEXHelper.TVT.myCompanyID, v.telrevexUser, scheduleLevelIdHead, 0, "");
                    if (listScheduleLevels == null || listScheduleLevels.Count == 0)
                    {
                        AjouteDebug("createVisioscreenPied schedule level not found 1");
                        return;
                    }
                    S3 = listScheduleLevels[0];
                    S3.putArgument();
                    // The folder is created under miMasterDb.level, the level used for miLevel and
                    // scanned at 147, so a later call can find it by name.
                    rootMei = v.myTELREVEXHelper.TVT.tvtEVW.createMediaItems(miMasterDb.level, 5, 1, v.myTELREVEXHelper.TVT.myCompanyID, "", vitrineName, 0, 0, v.telrevexUser.email);
                    if (rootMei == null)
                    {
                        AjouteDebug("createVisioscreenPied cannot create media level");
                        return;
                    }

                    mediaLevelIdHead = rootMei.compteur;

                    AjouteDebug("createVisioscreenPied screenHead.screen.Count=" + screenHead.screen.Count());
                    // Each screen gets a folder item, a masterDb.xml file item, a file written
                    // from the default template, and a schedule sub-level under S3. Any failed
                    // creation returns at once and leaves the partly built trees, which a later
                    // call will find incomplete.
                    for (int i = 0; i < screenHead.screen.Count(); i++)
                    {
                        string screenName = screenHead.screen[i].name;
                        MediaItems rootMeiHead = v.myTELREVEXHelper.TVT.tvtEVW.createMediaItems(mediaLevelIdHead, 5, 1, v.myTELREVEXHelper.TVT.myCompanyID, "", screenName, 0, 0, v.telrevexUser.email);
                        if (rootMeiHead == null)
                        {
                            AjouteDebug("createVisioscreenPied cannot create media level1");
                            return;
                        }
                        // The new folder's path is resolved from its id, so masterdb.xml is
                        // written inside it.
                        rooRname2 = getFullMediaItemName1(v, rootMeiHead.compteur, "");
                        rooRname2 = rooRname2.TrimEnd('\\');
                        AjouteDebug("createVisioscreenPied rootNameHead =" + rooRname2);
                        int mediaLevelIdHead1 = rootMeiHead.compteur;
                        string source = v.MediasDir + "\\misc\\Databases\\" + rooRname2 + "\\masterdb.xml";
                        AjouteDebug("createVisioscreenPied source=" + source);
                        MediaItems miHead = v.myTELREVEXHelper.TVT.tvtEVW.createMediaItems(mediaLevelIdHead1, 5, 0, v.myTELREVEXHelper.TVT.myCompanyID, screenName, "masterDb.xml", 0, 0, v.telrevexUser.email);
                        if (miHead != null)
                        {
                                // The template is read from the _default folder and saved to the
                                // new screen's path held in source. A template with fewer than two
                                // fields stops the whole build.
                                string dest = v.MediasDir + "\\misc\\Databases\\_default\\masterdb.xml";
                                myXML r = new myXML();
                                r = r.loadMyXML(dest);
                                if (r == null || r.fields == null || r.fields.Count < 2)
                                {
                                    AjouteDebug("createVisioscreenPied cannot load masterdb.xml");
                                    return;
                                }
                                {
                                    Boolean isPortrait = false;
                                    int width = screenHead.screen[i].width;
                                    int height = screenHead.screen[i].height;
                                    r.screenWidth = width;
                                    r.screenHeight = height;
                                    // Known sizes set a screenType; e.g. 1080x1920 gives 10 and
                                    // marks the screen portrait, as 540x1920 does with 12. Any
                                    // other size keeps the template's screenType but still stores
                                    // width and height.
                                    if (width == 1920 && height == 158) r.screenType = 5;
                                    if (width == 2880 && height == 158) r.screenType = 6;
                                    if (width == 3840 && height == 160) r.screenType = 7;
                                    if (width == 1920 && height == 720) r.screenType = 8;
                                    if (width == 1920 && height == 360) r.screenType = 9;
                                    if (width == 1080 && height == 1920)
                                    {
                                        r.screenType = 10;
                                        isPortrait = true;
                                    }
                                    if (width == 1920 && height == 540) r.screenType = 11;
                                    if (width == 540 && height == 1920)
                                    {
                                        r.screenType = 12;
                                        isPortrait = true;
                                    }
                                    // Bit 12 of flag2 is set. The new file item's id is stored
                                    // both in var4 and in the screen's playlistId, which goes back
                                    // into res1's parameter at 356.
                                    r.flag2 = v.myTELREVEXHelper.setValueFromBit(r.flag2, 12, true);
                                    r.var4 = miHead.Compteur.ToString();
                                    screenHead.screen[i].playlistId = miHead.Compteur;
                                    creeTousDirectory(source);
                                    r.saveMyXML(source, false, false);
                                    if (r.error != "") AjouteDebug("!!!! createVisioscreenPied  for " + source + " Error=" + r.error);
                                    // Each screen's schedule sub-level is created under S3, read
                                    // back, and must come back as exactly one entry.
                                    int scheduleLevelIdHead1 = v.myTELREVEXHelper.TVT.tvtEVW.ScheduleLevelsAddSubLevel(v.myTELREVEXHelper.TVT.myCompanyID, S3.compteur, screenHead.screen[i].name, S3.paramSL, S3.masterLevel);
                                    if (scheduleLevelIdHead1 == 0)
                                    {
                                        AjouteDebug("createVisioscreenPied cannot create SL level");
                                        return;
                                    }
                                    List<ScheduleLevels> listScheduleLevels1 = v.myTELREVEXHelper.TVT.tvtEVW.getScheduleLevelsListSQL(v.myTELREVEXHelper.TVT.myCompanyID, v.telrevexUser, scheduleLevelIdHead1, 0, "");
                                    if (listScheduleLevels1 == null || listScheduleLevels1.Count != 1)
                                    {
                                        AjouteDebug("createVisioscreenPied cannot create level1");
                                        return;
                                    }
                                    ScheduleLevels s10 = listScheduleLevels1[0];
                                    s10.putArgument();
                                    // The sub-level takes S3's masterMode, tvtcond and
                                    // publishMode. faitArgument is called after these edits and
                                    // before ScheduleLevelsUpdate stores the level.
                                    s10.masterMode = S3.masterMode;
                                    s10.tvtcond = S3.tvtcond;
                                    s10.publishMode = S3.publishMode; ;
                                    // A portrait screen gets a device parameters file named after
                                    // its sub-level id, e.g. prive\\devicesParameters\\5012.xml.
                                    // The file holds one entry with an Android screenOrientation
                                    // of 2.
                                    if (isPortrait)
                                    {
                                        TELREVEXDeviceParameters o = null;
                                        o = new QuaviZo.sources.TELREVEXDeviceParameters();
                                        o.levelID = s10.compteur;
                                        if (isPortrait)
                                        {
                                            o.setParam = true;
                                            o.androidParams = new TELREVEXDeviceParametersForAndroid();
                                            o.androidParams.screenOrientation = 2;
                                        }
                                        string p10 = "prive\\devicesParameters\\" + s10.compteur + ".xml";
                                        TELREVEXDevicesParameters p1jm = new TELREVEXDevicesParameters();
                                        p1jm.parameters.Add(o);
                                        string p2 = v.myTELREVEXHelper.TVT.SerializeObject(p1jm);
                                        creeTousDirectory(p10);
                                        v.myTELREVEXHelper.saveFile(p10, 0, p2, 1);
                                    }



                                    s10.faitArgument();
                                    v.myTELREVEXHelper.TVT.tvtEVW.ScheduleLevelsUpdate(s10, v.telrevexUser.Compteur);
                                    screenHead.screen[i].scheduleLevelId = s10.compteur;
                                    AjouteDebug("createVisioscreenPied  A3");
                                    // var1 carries the screen's file item id, and var2 is 1 only
                                    // for portrait screens, when creeSchedule2 builds the schedule
                                    // for the sub-level.
                                    TVTAwesomiumParams t2 = new TVTAwesomiumParams();
                                    if (isPortrait) t2.var2 = 1;
                                    t2.var1 = miHead.compteur;
                                    creeSchedule2(v, s10, false, 6, 0, t2);
                                    // deviceId collects "deviceId,scheduleLevelId" pairs joined by
                                    // ";", e.g. two screens give "d1,5012;d2,5013". It is passed
                                    // to publishSchedule at 480.
                                    if (deviceId != "") deviceId += ";";
                                    deviceId += screenHead.screen[i].deviceId + "," + screenHead.screen[i].scheduleLevelId;
                                }
                            }

                        }
                    // The updated screen list, now holding each playlistId and scheduleLevelId, is
                    // stored back as base64 JSON. The rewritten string keeps argument 5 unchanged
                    // and argument 3, and drops any other argument.
                    string param1 = Newtonsoft.Json.JsonConvert.SerializeObject(screenHead, Newtonsoft.Json.Formatting.Indented);
                    byte[] bytes1 = System.Text.Encoding.UTF8.GetBytes(param1);
                    param1 = Convert.ToBase64String(bytes1);
                    res1.specialTypeParameter = "5," + arg5 + ";3," + param1;
                }
                else
                {
                    // When both trees were found, rootMei comes from the media scan and S3 from
                    // the schedule scan, so nothing is created.
                    if (rootMei == null)
                    {
                        AjouteDebug("createVisioscreenPied cannot get rootMei");
                        return;
                    }
                    mediaLevelIdHead = rootMei.compteur;
                }
                List<mdbForPied> mdb = new List<mdbForPied>();
                AjouteDebug("createVisioscreenPied root=" + rooRname);
                // Screen databases are expected at root2\\<screen>\\masterdb.xml, where root2 is
                // rooRname plus its own folder name and "_diffusion". For example, rooRname
                // ...\\Shop gives ...\\Shop\\Shop_diffusion.
                string root2 = rooRname + "\\" + Path.GetFileName(rooRname) + "_diffusion";
                AjouteDebug("createVisioscreenPied root2=" + root2);
                string root21 = rooRname + "\\masterdb.xml";

                for (int i = 0; i < screenHead.screen.Count(); i++)
                {
                    ePLVScreen eHead = screenHead.screen[i];
                    string masterdb = root2 + "\\" + eHead.name + "\\masterdb.xml";
                    AjouteDebug("createVisioscreenPied name=" + masterdb);
                    if (!File.Exists(masterdb))
                    {
                        AjouteDebug("createVisioscreenPied doesn't exist");
                        continue;
                    }
                    myXML piedXML = new myXML();
                    piedXML = piedXML.loadMyXML(masterdb);
                    if (piedXML == null || piedXML.fields == null || piedXML.fields.Count < 2)
                    {
                        AjouteDebug("createVisioscreenPied cannot load masterdb.xml");
                        continue;
                    }
                    // Every field's records are replaced with an empty list, so each screen
                    // database is refilled from scratch rather than appended to.
                    for (int j = 0; j < piedXML.fields.Count; j++)
                    {
                        piedXML.fields[j].records = new List<myRecord>();
                    }

                    AjouteDebug("createVisioscreenPied ok for loading");
                    // Each entry pairs res1 and root21 with one screen database, its path and its
                    // file item id (playlistId), which is later passed to genericMethod.
                    mdbForPied m = new mdbForPied();
                    m.masterDb = res1;
                    m.masterDbName = root21;
                    m.piedDb = piedXML;
                    m.piedDbName = masterdb;
                    m.piedDbId = eHead.playlistId;

                    mdb.Add(m);
                }
                // A screen whose file is missing or unloadable is skipped above. mdb[k] is later
                // used for screenHead.screen[k], so any gap would misalign them, and the method
                // stops instead.
                if (mdb.Count != screenHead.screen.Count())
                {
                    AjouteDebug("!!!! createVisioscreenPied mdb.Count=" + mdb.Count + " != screenHead.screen.Count()=" + screenHead.screen.Count());
                    return;
                }

                // Each record index i of res1 is handled on its own. An exception for one record,
                // such as res1 having fewer than 13 fields, is logged and the loop moves on.
                if (res1.fields[0].records.Count > 0)
                {
                    AjouteDebug("createVisioscreenPied record count=" + res1.fields[0].records.Count);
                    int i = 0;
                    while (i < res1.fields[0].records.Count)
                    {
                        try
                        {
                            // Records whose field 10 starts with "TELREVEXWidgetEplv2" carry their
                            // own base64 JSON screen list in field 12. An element reaches a screen
                            // database only where its id equals that screen's id, so a record may
                            // reach several screens or none.
                            if (res1.fields[10].records[i].val.StartsWith("TELREVEXWidgetEplv2"))
                            {
                                AjouteDebug("createVisioscreenPied TELREVEXWidgetEplv2");
                                ePLVScreenHead2 regletteHead = null;
                                List<ePLVScreen2> screens = null;
                                string data2 = res1.fields[12].records[i].val;
                                if (data2 != "")
                                {
                                    bytes = Convert.FromBase64String(data2);
                                    data2 = Encoding.UTF8.GetString(bytes);
                                    AjouteDebug("createVisioscreenPied base64=" + data2);
                                    regletteHead = JsonConvert.DeserializeObject<ePLVScreenHead2>(data2);
                                    if (regletteHead != null && regletteHead.screen != null)
                                    {
                                        AjouteDebug("createVisioscreenPied regletteHead !=null");
                                        screens = regletteHead.screen.ToList();
                                    }

                                }
                                if (screens == null || screens.Count == 0)
                                {
                                    AjouteDebug("createVisioscreenPied screens2 == null");
                                }
                                else
                                {
                                    for (int k = 0; k < screenHead.screen.Count(); k++)
                                    {
                                        for (int j = 0; j < screens.Count; j++)
                                        {
                                            if (screens[j].id == screenHead.screen[k].id)
                                            {
                                                createVisioscreenPiedElt(v, res1, i, screens[j], mdb[k]);
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Any other record is passed to createVisioscreenPiedMedia once
                                // for each screen database.
                                for (int k = 0; k < screenHead.screen.Count(); k++)
                                {
                                    AjouteDebug("createVisioscreenPiedMedia i=" + i);
                                    createVisioscreenPiedMedia(v, res1, i, mdb[k]);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            AjouteDebug("createVisioscreenPied JsonConvert error:" + ex.Message);
                        }
                        i++;
                    }
                }
                AjouteDebug("createVisioscreenPied ici");
                // The refilled screen databases are written only after all records are processed.
                for (int k = 0; k < mdb.Count; k++)
                {
                    mdb[k].piedDb.saveMyXML(mdb[k].piedDbName, false, false);
                }
                AjouteDebug("createVisioscreenPied ici1");
                // A rebuilt tree is published in full with the collected device ids; an existing
                // tree only gets a genericMethod call per screen.
                if (!foundSL || !foundML)
                {
                    publishSchedule(v, 1, S3.compteur, 0, S3, 0, 1, "", "", "", deviceId);
                }
                else//envoi de commandes
                {
                    try
                    {
                        int databaseIdHead = 0;
                        // When configureEVW's status is false, no call is made and only a log line
                        // is written.
                        PreparationApiController.everyWhereConnection pp = configureEVW(v, false);
                        if (pp.status)
                        {
                            for (int k = 0; k < mdb.Count; k++)
                            {
                                databaseIdHead = 0;
                                try
                                {
                                    // Each screen database's var5 must parse as an int, which is
                                    // passed with the file item id to genericMethod along with 42.
                                    // A parse or call failure is logged and the next screen is
                                    // still tried, and the response is not examined.
                                    databaseIdHead = int.Parse(mdb[k].piedDb.var5);
                                    TVToolsResponse res = pp.oserviceEVW.genericMethod(42, mdb[k].piedDbId, databaseIdHead, "0", "");
                                    if (res != null)
                                    {
                                    }
                                    else
                                    {
                                    }
                                }
                                catch (Exception e)
                                {
                                    AjouteDebug("createVisioscreenPied  Exception3 error:" + e.Message.ToString());
                                }
                            }
                        }
                        else
                        {
                            AjouteDebug("createVisioscreenPied cannot connect to everyWhere");
                        }
                    }
                    catch (Exception e)
                    {
                        AjouteDebug("createVisioscreenPied  Exception2 error:" + e.Message.ToString());
                    }
                }
            }
            catch (Exception e)
            {
                AjouteDebug("createVisioscreenPied Exception error:" + e.Message);
            }
        }
        /// <summary>
        /// Accepts only a name usable as one folder or file name: not null, empty or blank, not "."
        /// or "..", and free of the platform's invalid file-name characters, path separators
        /// included. For example, "Left" passes, while "a\\b" and ".." fail.
        /// </summary>
        private static bool isSinglePathSegment(string name)
        {
            if (string.IsNullOrEmpty(name) || name.Trim() == "") return false;
            if (name == "." || name == "..") return false;
            return name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
        }
        /// <summary>
        /// Returns the mediaUrl of a "FastModel:" url. The 10-character prefix is cut, and the rest
        /// is decoded from base64 to UTF-8 JSON and parsed as ePLVScreenFastModel. Any other url,
        /// an empty payload, a null parse result or a decoding exception yields "".
        /// </summary>
        private string createVisioscreenPiedEltOneGetFastModelImageUrl(myViewBag v, string url)
        {
            try
            {
                string tempFastModel;
                AjouteDebug("createVisioscreenPiedEltOneGetFastModelImageUrl url=" + url);
                if (url.StartsWith("FastModel:"))
                {
                    string temp = url.Substring(10);
                    AjouteDebug("createVisioscreenPiedEltOneGetFastModelImageUrl base64=" + temp);
                    if (temp != "")
                    {
                        byte[] bytes2;
                        bytes2 = Convert.FromBase64String(temp);
                        temp = System.Text.Encoding.UTF8.GetString(bytes2);
                        ePLVScreenFastModel efm = JsonConvert.DeserializeObject<ePLVScreenFastModel>(temp);
                        if (efm != null)
                        {
                            AjouteDebug("createVisioscreenPiedEltOneGetFastModelImageUrl efm.mediaUrl=" + efm.mediaUrl);
                            return efm.mediaUrl;
                        }
                        else
                        {
                            AjouteDebug("createVisioscreenPiedEltOneGetFastModelImageUr efm=null");
                        }
                    }
                }
            }
            catch (Exception e1)
            {
                AjouteDebug("createVisioscreenPiedEltOneGetFastModelImageUr Exception error:" + e1.Message);
            }
            return "";
        }
        /// <summary>
        /// Turns either a "FastModel:" url or a media item id into a path under v.MediasDir,
        /// returning "" on failure. When the url has the prefix, id is not used; an empty payload
        /// or null parse also gives "".
        /// </summary>
        private string createVisioscreenPiedEltOneGetImageUrl(myViewBag v, int id,string url)
        {
            try
            {
                string tempFastModel = "";
                AjouteDebug("createVisioscreenPiedEltOneGetImageUrl url=" + url);
                if (url.StartsWith("FastModel:"))
                {
                    string temp = url.Substring(10);
                    AjouteDebug("createVisioscreenPiedEltOneGetImageUrl base64=" + temp);
                    if (temp != "")
                    {
                        byte[] bytes2;
                        bytes2 = Convert.FromBase64String(temp);
                        temp = System.Text.Encoding.UTF8.GetString(bytes2);
                        ePLVScreenFastModel efm = JsonConvert.DeserializeObject<ePLVScreenFastModel>(temp);
                        if (efm != null)
                        {
                            tempFastModel = efm.mediaUrl;
                            // The cloud prefix is removed in either case spelling, slashes become
                            // backslashes, and only "%20" is decoded. For example,
                            // "TELREVEXCloud:/medias/videos/My%20Clip.mp4" becomes
                            // MediasDir\\videos\\My Clip.mp4.
                            tempFastModel = tempFastModel.Replace("TELREVEXCloud:/medias/", "");
                            tempFastModel = tempFastModel.Replace("TELREVEXCloud:/Medias/", "");
                            tempFastModel = tempFastModel.Replace('/', '\\');
                            tempFastModel = tempFastModel.Replace("%20", " ");
                            tempFastModel = tempFastModel.TrimEnd('\\');
                            tempFastModel = v.MediasDir + "\\" + tempFastModel;
                            AjouteDebug("createVisioscreenPiedEltOneGetImageUrl tempFastModel=" + tempFastModel);
                            return tempFastModel;
                        }
                        else
                        {
                            AjouteDebug("createVisioscreenPiedEltOneGetImageUrl efm=null");
                        }
                    }
                }

                else
                {

                    // Without the prefix, the path comes from the media item id under the videos
                    // folder, with any trailing backslash removed.
                    tempFastModel = getFullMediaItemName1(v, id, "");
                    tempFastModel = v.MediasDir + "\\videos\\" + tempFastModel;
                    tempFastModel = tempFastModel.TrimEnd('\\');
                    AjouteDebug("createVisioscreenPiedEltOneGetImageUrl temp=" + tempFastModel);

                    return tempFastModel;
                }
            }
            catch (Exception e1)
            {
                AjouteDebug("createVisioscreenPiedEltOneGetImageUr Exception error:" + e1.Message);
            }
            return "";
        }
    }
}

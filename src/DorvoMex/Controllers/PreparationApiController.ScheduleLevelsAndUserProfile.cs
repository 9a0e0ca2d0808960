/*
 * Handles profile edits, copying one database record into a new model item, and creating,
 * renaming, clearing, resetting and deleting schedule levels. It also builds id and name paths up
 * level and user hierarchies. Request handlers read their inputs from the var and command fields
 * of a TVTAwesomiumParams. They take the current user, the helper, the data access object and the
 * directory roots from the myViewBag, and report back through command or var fields of the
 * returned object. Most handlers return null when an access check or lookup refuses the request,
 * and the handlers catch exceptions and log them through AjouteDebug. The recursive helpers walk
 * parent links one step at a time, either through SQL lookups or through a list already loaded,
 * and concatenate ids or names on the way up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Mail;
using System.Web.Http;
using QuaviZo.sources;
using DorvoMex.Models;

namespace DorvoMex.Controllers
{
    public partial class PreparationApiController : ApiController
    {
        /// <summary>
        /// Applies the edited profile fields to the current user: command1 is the new name,
        /// command2 the email, command3 the company, command4 the phone and command5 the web-access
        /// part of the info string. Returns command1 "OK" after the update, and "error" when there
        /// is no user or an exception occurs. Returns null when a name, email or web-access value
        /// fails validation.
        /// </summary>
        private QuaviZo.sources.TVTAwesomiumParams saveUserProfile(myViewBag v, QuaviZo.sources.TVTAwesomiumParams tvtParam)
        {
            QuaviZo.sources.TVTAwesomiumParams ret = new QuaviZo.sources.TVTAwesomiumParams();
            try
            {
                if (v.tvtUser == null)
                {
                    ret.command1 = "error";
                    return ret;
                }

                bool isModif = false;

                // The company's full user list is loaded once here and reused by both the name and
                // the email uniqueness checks below.
                List<QuaviZo.sources.TVTUser> tvtul = v.myTVTHelper.TVT.tvtEVW.getTVTUserListSQL(v.myTVTHelper.TVT.myCompanyID, false, 0, 0, "");

                // putArgument runs before any field is compared, and faitArgument runs just before
                // TVTUserUpdate, so all edits are made between these two calls.
                v.tvtUser.putArgument();

                //change name
                if (v.tvtUser.Name != tvtParam.command1 && tvtParam.command1!="")
                {
                    // An empty command1 leaves the name alone. A value that validateString rejects
                    // with -1 aborts the whole save with null before anything is written.
                    if (validateString(tvtParam.command1, false) == -1) return null;

                    // err1 starts true and turns false only when another account already has the
                    // requested name, so true means the name is free. A taken name is skipped
                    // silently and the save still reports OK.
                    bool err1 = true;

                    if (tvtul != null && tvtul.Count > 0)
                    {
                        for (int i = 0; i < tvtul.Count; i++)
                        {
                            // The current user's own row is skipped, so the name is only compared
                            // against other accounts.
                            if (tvtul[i].Compteur == v.tvtUser.Compteur) continue;
                            if (tvtul[i].Name == tvtParam.command1)
                            {
                                err1 = false;
                                break;
                            }
                        }
                    }

                    if (err1)
                    {
                        v.tvtUser.Name = tvtParam.command1;
                        isModif = true;
                    }
                }

                //change email
                if (v.tvtUser.email != tvtParam.command2 && tvtParam.command2!="")
                {
                    // The email is applied only when verifieSiMailExiste returns true for this
                    // user, list and address. Otherwise the change is dropped without any error.
                    bool err1 = verifieSiMailExiste(v.tvtUser, tvtul, tvtParam.command2);

                    if (err1)
                    {
                        try
                        {
                            // Constructing a MailAddress serves only as a format check; the object
                            // is discarded, and a FormatException aborts the save with null.
                            MailAddress m = new MailAddress(tvtParam.command2);
                        }
                        catch (FormatException) // if not a valid email
                        {
                            return null;
                        }
                        v.tvtUser.email = tvtParam.command2;
                        isModif = true;
                    }
                }

                // Company and phone are copied whenever they differ, even when the new value is
                // empty, unlike name and email, which ignore empty input.
                if (v.tvtUser.company != tvtParam.command3)
                {
                    isModif = true;
                    v.tvtUser.company = tvtParam.command3;
                }

                if (v.tvtUser.phone != tvtParam.command4)
                {
                    isModif = true;
                    v.tvtUser.phone = tvtParam.command4;
                }

                string infosTVT = "";
                string infosWeb = "";

                // info holds two parts joined by the marker ",webaccess_info:". The text before
                // the marker is kept as infosTVT and the text after it is what command5 edits. For
                // "a=1,webaccess_info:x", li is 3, infosTVT becomes "a=1" and infosWeb "x". When
                // the marker is absent, the whole string is infosTVT and infosWeb stays empty.
                int li = v.tvtUser.info.IndexOf(",webaccess_info:");

                if (li != -1)
                {
                    AjouteDebug("setUserRights:li=" + li);
                    // When the marker starts the string (li is 0), infosTVT stays empty.
                    if (li != 0) infosTVT = v.tvtUser.info.Substring(0, li);
                    infosWeb = v.tvtUser.info.Substring(li + ",webaccess_info:".Length);
                }
                else
                {
                    infosTVT = v.tvtUser.info;
                }

                AjouteDebug("saveUserProfile:infosWeb=" + infosWeb + " tvtParam.command5=" + tvtParam.command5);

                if (infosWeb != tvtParam.command5)
                {
                    // An empty command5 removes the marker and the web part, leaving only
                    // infosTVT.
                    if (tvtParam.command5 == "")
                    {
                        v.tvtUser.info = infosTVT;
                    }
                    else
                    {
                        AjouteDebug("saveUserProfile:infosTVT=" + infosTVT);
                        if (validateString(tvtParam.command5, false) == -1) return null;
                        // The marker is written again after infosTVT, followed by the validated
                        // command5 text.
                        v.tvtUser.info = infosTVT + ",webaccess_info:" + tvtParam.command5;
                        AjouteDebug("saveUserProfile:v.tvtUser.info final=" + v.tvtUser.info);
                    }
                    isModif=true;
                }

                // lastModified is stamped and the update is sent even when no field changed.
                v.tvtUser.lastModified=DateTime.Now;

                v.tvtUser.faitArgument();
                v.myTVTHelper.TVT.tvtEVW.TVTUserUpdate(v.tvtUser);

                ret.command1 = "OK";
            }
            catch (Exception ex)
            {
                AjouteDebug("googleAuthenticator Exception error:" + ex.Message);
                ret.command1 = "error";
            }

            return ret;
        }

        /// <summary>
        /// Copies one record out of a database file into a new database item under another level.
        /// var1 is the source database item id, var2 the record id, var3 the destination level,
        /// var4 the thumbnail id and command1 the new item name. On success var1 of the result
        /// holds the new item's compteur and command1 is not set; each refusal returns an
        /// "Error..." text in command1.
        /// </summary>
        private QuaviZo.sources.TVTAwesomiumParams saveRecordAsModel(myViewBag v, QuaviZo.sources.TVTAwesomiumParams tvtParams)
        {
            QuaviZo.sources.TVTAwesomiumParams ret = new QuaviZo.sources.TVTAwesomiumParams();
            try
            {
                int databaseId = tvtParams.var1;
                int recordId = tvtParams.var2;
                int destinationlevel = tvtParams.var3;
                int thumbnailId = tvtParams.var4;
                string newname = tvtParams.command1;

                AjouteDebug("saveRecordAsModel databaseId=" + databaseId + " recordId=" + recordId + " destinationlevel=" + destinationlevel);

                // Access is checked with type 5 on both the destination level and the source item,
                // and either failure stops before any file is read. destLevelName keeps the
                // destination path because fullDestLevel is reused for the source below.
                string fullDestLevel = getFullMediaItemName1(v, destinationlevel, "");
                fullDestLevel = fullDestLevel.TrimEnd('\\');
                string destLevelName = fullDestLevel;

                AjouteDebug("saveRecordAsModel destLevelName=" + destLevelName);

                if (verifyIfUserCanAccessMedia(v, fullDestLevel, 5, true, null, true) == null)
                {
                    ret.command1 = "Error:not authorized4";
                    AjouteDebug("saveRecordAsModel " + ret.command1);
                    return ret;
                }

                fullDestLevel = getFullMediaItemName1(v, databaseId, "");
                fullDestLevel = fullDestLevel.TrimEnd('\\');

                if (verifyIfUserCanAccessMedia(v, fullDestLevel, 5, true, null, true) == null)
                {
                    ret.command1 = "Error:not authorized";
                    AjouteDebug("saveRecordAsModel " + ret.command1);
                    return ret;
                }

                // The source file path is the source item's full name under the misc\databases
                // folder of MediasDir, passed through sanitizeFilename.
                string filename = v.MediasDir + "\\misc\\databases\\" + fullDestLevel;
                filename = sanitizeFilename(filename);

                AjouteDebug("saveRecordAsModel filename=" + filename);

                if (!File.Exists(filename))
                {
                    ret.command1 = "Error:not existing";
                    AjouteDebug("saveRecordAsModel " + ret.command1);
                    return ret;
                }

                QuaviZo.sources.myXML tvtEsclaveXML = new QuaviZo.sources.myXML();
                tvtEsclaveXML = tvtEsclaveXML.loadMyXML(filename);

                if (tvtEsclaveXML == null)
                {
                    ret.command1 = "Error:not existing1";
                    AjouteDebug("saveRecordAsModel " + ret.command1);
                    return ret;
                }

                // The copy needs at least two fields and at least one record in the first field,
                // whose values are read as record ids.
                if ((tvtEsclaveXML.fields == null) || (tvtEsclaveXML.fields.Count<2) ||
                    (tvtEsclaveXML.fields[0].records == null) || (tvtEsclaveXML.fields[0].records.Count == 0)
                )
                {
                    ret.command1 = "Error:not existing2";
                    AjouteDebug("saveRecordAsModel " + ret.command1);
                    return ret;
                }

                // Rows are walked from last to first so that RemoveAt(i) only shifts rows already
                // visited. A row lives at the same index in every field, so it is removed from all
                // fields at once. This relies on every field having at least as many records as
                // the first.
                for (int i = tvtEsclaveXML.fields[0].records.Count - 1; i >= 0; i--)
                {
                    int id = 0;
                    try
                    {
                        // A value that does not parse leaves id at 0, so that row is removed
                        // unless recordId is 0.
                        id = int.Parse(tvtEsclaveXML.fields[0].records[i].val);
                    }
                    catch { }

                    if (recordId != id)
                    {
                        for (int j = 0; j < tvtEsclaveXML.fields.Count; j++)
                        {
                            tvtEsclaveXML.fields[j].records.RemoveAt(i);
                        }
                    }
                    else
                    {
                        // The kept row is renumbered "1", so the new file holds a one-record
                        // database. With ids 4, 7 and 9 and recordId 7, rows 9 and 4 are removed
                        // and 7 becomes 1. Rows sharing the same id are all kept and all set to 1.
                        tvtEsclaveXML.fields[0].records[i].val = "1";
                    }
                }

                string newFileDir = v.MediasDir + "\\misc\\Databases\\" + destLevelName;
                string newFileName = newFileDir + "\\" + newname;
                // The new name must resolve, after Path.GetFullPath, to a location inside the
                // destination folder, so a name such as "..\other.xml" is refused. The trailing
                // backslash on newFileBase stops a sibling folder whose name merely begins with
                // the same text from passing.
                string newFileBase = Path.GetFullPath(newFileDir).TrimEnd('\\') + "\\";

                if (!Path.GetFullPath(newFileName).StartsWith(newFileBase, StringComparison.OrdinalIgnoreCase))
                {
                    ret.command1 = "Error: invalid name";
                    AjouteDebug("saveRecordAsModel " + ret.command1);
                    return ret;
                }

                // The name is looked up under the destination level with type 5 before creation,
                // and createMediaItems returning null is reported as the same clash.
                MediaItems mi = v.myTVTHelper.TVT.tvtEVW.chercheMediaItemFromNameSQL(newname, destinationlevel, 5);

                if (mi != null)
                {
                    ret.command1="Error: name allready existing";
                    AjouteDebug("saveRecordAsModel " + ret.command1);
                    return ret;
                }

                mi = v.myTVTHelper.TVT.tvtEVW.createMediaItems(destinationlevel, 5, 0, v.myTVTHelper.TVT.myCompanyID, "", newname, 0, 0, v.tvtUser.email);

                if (mi == null)
                {
                    ret.command1 = "Error: name allready existing2";
                    AjouteDebug("saveRecordAsModel " + ret.command1);
                    return ret;
                }

                // The new item is registered and change-logged before the XML is written to disk.
                ret.var1 = mi.compteur;
                v.myTVTHelper.TVT.tvtEVW.updateModifsMediaItems(mi, v.tvtUser.Compteur);
                v.myTVTHelper.TVT.tvtEVW.finChangementPourMediaItem(0, 2, v.myTVTHelper.TVT.IDMachine, mi.compteur, 4, v.tvtUser.email);

                tvtEsclaveXML.saveMyXML(newFileName, false, false);

                // The thumbnail is read from temp\masterDb beside the source file as
                // id_<var4>.jpg. It is copied, overwriting any existing file, into temp beside the
                // new file as <name without extension>_xml.jpg. Nothing is copied when the source
                // image is missing.
                string thumbSource = Path.GetDirectoryName(filename) + "\\temp\\masterDb\\id_" + thumbnailId + ".jpg";
                string thumbnailDest = Path.GetDirectoryName(newFileName) + "\\temp\\" + Path.GetFileNameWithoutExtension(newFileName) + "_xml.jpg";

                AjouteDebug("thumbSource=" + thumbSource + " thumbDest=" + thumbnailDest);

                if (System.IO.File.Exists(thumbSource))
                {
                    v.myTVTHelper.TVT.creeTousDirectory(thumbnailDest);
                    System.IO.File.Copy(thumbSource, thumbnailDest, true);
                }
            }
            catch (Exception ex)
            {
                AjouteDebug("scheduleLevelsAddSubLevel Exception error:" + ex.Message);
                ret.command1 = "error";
            }

            return ret;
        }
        /// <summary>
        /// Builds a comma-separated list of media item ids from id up through each parent (the
        /// level field) until startingLevel or a root item with level 0 is reached. With item 42
        /// under 17 under 5 and startingLevel 5, the result is "42,17,5". An id that cannot be
        /// loaded makes the whole result "" rather than a partial chain.
        /// </summary>
        private string getLevelsFromIdMedias(myViewBag v, int startingLevel, int id, string source)
        {
            AjouteDebug("getLevelsFromIdMedias startingLevel=" + startingLevel + " id=" + id + " source=" + source);

            if (source != "") source += ",";
            source += id.ToString();

            if (id == startingLevel)
            {
                return source;
            }

            QuaviZo.sources.MediaItems mi=v.myTVTHelper.TVT.tvtEVW.getMediaItemFromIdSQL(v.myTVTHelper.TVT.myCompanyID, id);

            if (mi != null)
            {
                if (mi.level != 0)
                {
                    return getLevelsFromIdMedias(v, startingLevel, mi.level, source);
                }
                else
                {
                    return source;
                }
            }

            AjouteDebug("getLevelsFromIdMedias mi=null!!");
            return "";
        }
        /// <summary>
        /// Does the same walk as getLevelsFromIdMedias, but over the already-loaded schedule level
        /// list, matching compteur and following level. A non-empty result comes back only when the
        /// chain reaches startingLevel. If any level on the way is missing from sll, including the
        /// parent of a root, the result is "".
        /// </summary>
        private string getScheduleLevelsFromId(myViewBag v, List<QuaviZo.sources.ScheduleLevels> sll, int startingLevel, int id, string source)
        {
            if (source != "") source += ",";
            source += id.ToString();

            if (id == startingLevel)
            {
                return source;
            }

            QuaviZo.sources.ScheduleLevels lmi = null;

            for(int i = 0; i < sll.Count; i++)
            {
                if (sll[i].compteur == id)
                {
                    lmi = sll[i];
                    break;
                }
            }

            if (lmi != null)
            {
                return getScheduleLevelsFromId(v, sll, startingLevel, lmi.level, source);
            }
            else return "";
        }
        /// <summary>
        /// Appends to sllRes, depth first, every level under level in sll, each one followed by its
        /// own descendants. mode 0 takes all levels; mode 1 drops levels with publishMode bit
        /// 0x2000; mode 2 drops levels whose masterMode is not 0 and whose publishMode has bit
        /// 0x1000. A dropped level's whole subtree is dropped too, because recursion only continues
        /// through accepted levels. sllRes is filled in place and also returned.
        /// </summary>
        private List<QuaviZo.sources.ScheduleLevels> getAllScheduleLevelChilds(myViewBag v, List<QuaviZo.sources.ScheduleLevels> sll, int level, List<QuaviZo.sources.ScheduleLevels> sllRes, int mode)
        {
            for(int i=0; i < sll.Count; i++)
            {
                if (sll[i].level==level)
                {
                    bool param_ok = true;

                    if (mode != 0)
                    {
                        // putArgument is called only when a mode filter is about to read
                        // publishMode or masterMode.
                        sll[i].putArgument();

                        if (mode==1)
                        {
                            if ((sll[i].publishMode & 0x2000) != 0)
                            {
                                param_ok = false;
                            }
                        }

                        if (mode==2)
                        {
                            if (sll[i].masterMode!=0)
                            {
                                if ((sll[i].publishMode & 0x1000) != 0)
                                {
                                    AjouteDebug("getAllScheduleLevelChilds 0x1000 level=" + sll[i].compteur+" name="+ sll[i].name);
                                    param_ok = false;
                                }
                            }
                        }
                    }

                    if (param_ok)
                    {
                        sllRes.Add(sll[i]);
                        sllRes = getAllScheduleLevelChilds(v, sll, sll[i].compteur, sllRes, mode);
                    }
                }
            }

            return sllRes;
        }
        /// <summary>
        /// Creates a child under schedule level var1 named command1 and returns its id in var2. A
        /// failed mode 2 access check, a lookup that does not find the level exactly once, or a
        /// root level (parent 0) gives null. A failed creation returns the parameters with an error
        /// in command2.
        /// </summary>
        private QuaviZo.sources.TVTAwesomiumParams scheduleLevelsAddSubLevel(myViewBag v, QuaviZo.sources.TVTAwesomiumParams tvtParams)
        {
            try
            {
                int level = tvtParams.var1;
                string name = tvtParams.command1;
                tvtParams.command2 = "";

                AjouteDebug("scheduleLevelsAddSubLevel level=" + level + " name=" + name);

                if (!verifieSiScheduleLevelEstAccessible(v, level, 2)) {
                    AjouteDebug("scheduleLevelsAddSubLevel id=" + level + " not accessible for user " + v.userEmail);
                    return null;
                }

                List<QuaviZo.sources.ScheduleLevels> schedulelevelslist = v.myTVTHelper.TVT.tvtEVW.getScheduleLevelsListSQL(v.myTVTHelper.TVT.myCompanyID, v.tvtUser, level, 0, "");

                if ((schedulelevelslist == null) || (schedulelevelslist.Count != 1))
                {
                    AjouteDebug("scheduleLevelsAddSubLevel cannot find level=" + level);
                    return null;
                }

                QuaviZo.sources.ScheduleLevels lsl = schedulelevelslist[0];
                lsl.putArgument();

                if (lsl.level == 0)
                {
                    AjouteDebug("scheduleLevelsAddSubLevel cannot add from root for level=" + level);
                    return null;
                }

                // The child inherits the parent's paramSL and masterLevel, and a returned id of 0
                // means nothing was created.
                int newLevel= v.myTVTHelper.TVT.tvtEVW.ScheduleLevelsAddSubLevel(v.myTVTHelper.TVT.myCompanyID, level, name, lsl.paramSL, lsl.masterLevel);

                if (newLevel == 0)
                {
                    AjouteDebug("scheduleLevelsAddSubLevel cannot create schedule");
                    tvtParams.command2 = "error cannot create sublevel";
                    return tvtParams;
                }

                // The new level is read back so its stored masterMode and tvtcond can be used.
                schedulelevelslist = v.myTVTHelper.TVT.tvtEVW.getScheduleLevelsListSQL(v.myTVTHelper.TVT.myCompanyID, v.tvtUser, newLevel, 0, "");

                if ((schedulelevelslist == null) || (schedulelevelslist.Count != 1))
                {
                    AjouteDebug("scheduleLevelsAddSubLevel  cannot create schedule1");
                    tvtParams.command2 = "error cannot create sublevel1";
                    return tvtParams;
                }

                QuaviZo.sources.ScheduleLevels nsl = schedulelevelslist[0];
                nsl.putArgument();

                // A zero tvtcond gets a default that depends on masterMode: 0x7F when it is 1,
                // otherwise 0x3E. A non-zero value is kept.
                if (nsl.masterMode == 1)
                {
                    if (nsl.tvtcond == 0) nsl.tvtcond = 0x7F;
                }
                else
                {
                    if (nsl.tvtcond == 0) nsl.tvtcond = 0x3E;
                }

                // creeSchedule2 receives this in-memory object, including any default tvtcond set
                // just above.
                creeSchedule2(v, nsl, true, 0, 0, null);

                tvtParams.var2 = newLevel;
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, and the input parameters come back with command2
                // empty and var2 not set by this call.
                AjouteDebug("scheduleLevelsAddSubLevel Exception error:" + ex.Message);
            }

            return tvtParams;
        }
        /// <summary>
        /// Renames schedule level var1 to command1 in the database and on disk, republishes it and
        /// writes a log entry. A failed mode 2 access check, a lookup that does not return exactly
        /// one level, or a root level gives null. An invalid name returns command2 "error:please
        /// use only valid characters", and an unchanged name does nothing.
        /// </summary>
        private QuaviZo.sources.TVTAwesomiumParams scheduleLevelsRenameLevel(myViewBag v, QuaviZo.sources.TVTAwesomiumParams tvtParams)
        {
            try
            {
                int level = tvtParams.var1;
                string name = tvtParams.command1;
                tvtParams.command2 = "";

                AjouteDebug("scheduleLevelsRenameLevel level=" + level + " name=" + name);

                if (!verifieSiScheduleLevelEstAccessible(v, level, 2)) {
                    AjouteDebug("scheduleLevelsRenameLevel id=" + level + " not accessible for user " + v.userEmail);
                    return null;
                }

                List<QuaviZo.sources.ScheduleLevels> schedulelevelslist = v.myTVTHelper.TVT.tvtEVW.getScheduleLevelsListSQL(v.myTVTHelper.TVT.myCompanyID, v.tvtUser, level, 0, "");

                if ((schedulelevelslist == null) || (schedulelevelslist.Count != 1))
                {
                    AjouteDebug("scheduleLevelsRenameLevel cannot find level=" + level);
                    return null;
                }

                QuaviZo.sources.ScheduleLevels sl = schedulelevelslist[0];
                sl.putArgument();

                if (sl.level == 0)
                {
                    AjouteDebug("scheduleLevelsRenameLevel cannot rename from root for level=" + level);
                    return null;
                }

                if (sl.name != name)
                {
                    bool ret3 = v.myTVTHelper.valideNomDirectory(name);
                    if (ret3 == false)
                    {
                        AjouteDebug("scheduleLevelsRenameLevel error:please use only valid characters " + name);
                        tvtParams.command2 = "error:please use only valid characters";
                        return tvtParams;
                    }

                    // The old full name has to be built before ScheduleLevelsRename, because
                    // afterwards the same call returns the new path and the old folder could no
                    // longer be located.
                    string oldFullName = v.myTVTHelper.getFullScheduleLevelName(v.tvtUser, level);

                    v.myTVTHelper.TVT.tvtEVW.ScheduleLevelsRename(level, name);
                    sl.name = name;
                    // fullName is recomputed after the rename and stored with the record; it also
                    // supplies the new folder path and the log text.
                    sl.fullName = v.myTVTHelper.getFullScheduleLevelName(v.tvtUser, level);
                    sl.faitArgument();

                    v.myTVTHelper.TVT.tvtEVW.ScheduleLevelsUpdate(sl, v.tvtUser.Compteur);
                    
                    // The folder under MediasDir\schedules is moved only when both names resolved.
                    // renameDirectory receives the new path first and the old path second.
                    if (oldFullName != "" && sl.fullName != "")
                    {
                        string path1 = v.MediasDir + "\\schedules\\" + oldFullName;
                        string path2 = v.MediasDir + "\\schedules\\" + sl.fullName;

                        AjouteDebug("scheduleLevelsRenameLevel rename " + path1 + " en " + path2);

                        v.myTVTHelper.TVT.renameDirectory(path2, path1);
                    }
                    
                    publishSchedule(v, 0, level, 0, sl, 0, 1, "", "", "", "");

                    QuaviZo.sources.logs l = new QuaviZo.sources.logs();

                    l.dt = DateTime.Now;
                    l.idElt = level;
                    l.idUser = v.tvtUser.Compteur;
                    // Log type 44 marks renames; the delete handler below uses 43.
                    l.type = 44;
                    l.Param1 = "rename schedule level from " + oldFullName + " to " + sl.fullName;
                    v.myTVTHelper.TVT.tvtEVW.sauveLogs(l, l.idUser);
                }
            }
            catch (Exception ex)
            {
                AjouteDebug("scheduleLevelsRenameLevel Exception error:" + ex.Message);
            }
            return tvtParams;
        }

        /// <summary>
        /// Empties the published output of schedule level var1 and republishes it. Access is
        /// checked with mode 1, and the first level returned is used even if the lookup gives
        /// several.
        /// </summary>
        private QuaviZo.sources.TVTAwesomiumParams scheduleCleanPublish(myViewBag v, QuaviZo.sources.TVTAwesomiumParams tvtParams)
        {
            try
            {
                int level = tvtParams.var1;
                tvtParams.command2 = "";

                AjouteDebug("scheduleCleanPublish level=" + level);

                if (!verifieSiScheduleLevelEstAccessible(v, level, 1)) {
                AjouteDebug("scheduleCleanPublish id=" + level + " not accessible for user " + v.userEmail);
                return null;
                }

                List<QuaviZo.sources.ScheduleLevels> lsl = v.myTVTHelper.TVT.tvtEVW.getScheduleLevelsListSQL(v.myTVTHelper.TVT.myCompanyID, v.tvtUser, level, 0, "");

                if ((lsl == null) || (lsl.Count == 0))
                {
                    AjouteDebug("scheduleCleanPublish cannot find scheduleLevel " + level);
                    return null;
                }

                QuaviZo.sources.ScheduleLevels sl = lsl[0];
                sl.putArgument();

                // fullName is rebuilt from the level hierarchy before it is used as the folder
                // path.
                sl.fullName = v.myTVTHelper.getFullScheduleLevelName(v.tvtUser, level);

                // deleteContentDirectory is applied to the schedules folder under MediasDir, the
                // trans\schedules folders under BraraLinDir and MediasDir, and the tvtslideDir
                // folder when that directory is set.
                v.myTVTHelper.TVT.deleteContentDirectory(v.MediasDir + "\\schedules\\" + sl.fullName);
                v.myTVTHelper.TVT.deleteContentDirectory(v.BraraLinDir + "\\trans\\schedules\\" + sl.fullName);
                v.myTVTHelper.TVT.deleteContentDirectory(v.MediasDir + "\\trans\\schedules\\" + sl.fullName);

                if (v.tvtslideDir != "")
                {
                    v.myTVTHelper.TVT.deleteContentDirectory(v.tvtslideDir + "\\" + sl.fullName);
                }

                publishSchedule(v, 0, level, 0, sl, 0, 1, "", "", "", "");
            }
            catch (Exception ex)
            {
                AjouteDebug("scheduleCleanPublish Exception error:" + ex.Message);
            }
            return tvtParams;
        }
        /// <summary>
        /// Clears the on-disk output of a schedule level in the same four places as
        /// scheduleCleanPublish, then deletes its schedules in the database, passing except
        /// through. When the full name comes back empty no folder is touched, since the paths would
        /// otherwise point at the root schedules folders. The database deletion still runs in that
        /// case.
        /// </summary>
        private void resetSchedule(myViewBag v, int scheduleLevelId, int except)
        {
            try
            {
                string fullName = v.myTVTHelper.getFullScheduleLevelName(v.tvtUser, scheduleLevelId);

                if (fullName != "")
                {
                    AjouteDebug("resetSchedule delete " + v.MediasDir + "\\schedules\\" + fullName);
                    v.myTVTHelper.TVT.deleteContentDirectory(v.MediasDir + "\\schedules\\" + fullName);
                    AjouteDebug("resetSchedule delete " + v.BraraLinDir + "\\trans\\schedules\\" + fullName);
                    v.myTVTHelper.TVT.deleteContentDirectory(v.BraraLinDir + "\\trans\\schedules\\" + fullName);
                    v.myTVTHelper.TVT.deleteContentDirectory(v.MediasDir + "\\trans\\schedules\\" + fullName);

                    if (v.tvtslideDir != "")
                    {
                        AjouteDebug("resetSchedule delete " + v.tvtslideDir + "\\" + fullName);
                        v.myTVTHelper.TVT.deleteContentDirectory(v.tvtslideDir + "\\" + fullName);
                    }
                }

                v.myTVTHelper.TVT.tvtEVW.deleteAllSchedulesForLevelSQL(scheduleLevelId, except);
            }
            catch (Exception ex)
            {
                AjouteDebug("resetSchedule Exception error:" + ex.Message);
            }
        }

        /// <summary>
        /// Matches resetSchedule on disk and in its log texts; only the database step differs,
        /// calling deleteAllSchedulesForLevel2SQL.
        /// </summary>
        private void resetSchedule2(myViewBag v, int scheduleLevelId, int except)
        {
            try
            {
                string fullName = v.myTVTHelper.getFullScheduleLevelName(v.tvtUser, scheduleLevelId);

                if (fullName != "")
                {
                    AjouteDebug("resetSchedule delete " + v.MediasDir + "\\schedules\\" + fullName);
                    v.myTVTHelper.TVT.deleteContentDirectory(v.MediasDir + "\\schedules\\" + fullName);
                    AjouteDebug("resetSchedule delete " + v.BraraLinDir + "\\trans\\schedules\\" + fullName);
                    v.myTVTHelper.TVT.deleteContentDirectory(v.BraraLinDir + "\\trans\\schedules\\" + fullName);
                    v.myTVTHelper.TVT.deleteContentDirectory(v.MediasDir + "\\trans\\schedules\\" + fullName);

                    if (v.tvtslideDir != "")
                    {
                        AjouteDebug("resetSchedule delete " + v.tvtslideDir + "\\" + fullName);
                        v.myTVTHelper.TVT.deleteContentDirectory(v.tvtslideDir + "\\" + fullName);
                    }
                }

                v.myTVTHelper.TVT.tvtEVW.deleteAllSchedulesForLevel2SQL(scheduleLevelId, except);
            }
            catch (Exception ex)
            {
                AjouteDebug("resetSchedule Exception error:" + ex.Message);
            }
        }
        /// <summary>
        /// Resets schedule level var1 and rebuilds it: a mode 1 access check, then resetSchedule
        /// with except 0, then creeSchedule2.
        /// </summary>
        private QuaviZo.sources.TVTAwesomiumParams scheduleRaz(myViewBag v, QuaviZo.sources.TVTAwesomiumParams tvtParams)
        {
            try
            {
                int level = tvtParams.var1;
                tvtParams.command2 = "";

                AjouteDebug("scheduleRaz level=" + level);

                if (!verifieSiScheduleLevelEstAccessible(v, level, 1)) {
                    AjouteDebug("scheduleRaz id=" + level + " not accessible for user " + v.userEmail);
                    return null;
                }

                List<QuaviZo.sources.ScheduleLevels> lsl = v.myTVTHelper.TVT.tvtEVW.getScheduleLevelsListSQL(v.myTVTHelper.TVT.myCompanyID, v.tvtUser, level, 0, "");

                if ((lsl == null) || (lsl.Count == 0))
                {
                    AjouteDebug("scheduleRaz cannot find scheduleLevel " + level);
                    return null;
                }

                QuaviZo.sources.ScheduleLevels sl = lsl[0];
                sl.putArgument();

                // The level is read before the reset, so creeSchedule2 works from its settings
                // after the old schedules have been deleted.
                resetSchedule(v, level, 0);

                creeSchedule2(v, sl, true, 0, 0, null);
            }
            catch (Exception ex)
            {
                AjouteDebug("scheduleRaz Exception error:" + ex.Message);
            }
            return tvtParams;
        }
        /// <summary>
        /// Deletes schedule level var1 with its folder, schedules and record, then logs the
        /// deletion. Null is returned when the mode 2 access check fails, when the level is not
        /// found exactly once, when the level is a root, or when devices are still assigned to it.
        /// </summary>
        private QuaviZo.sources.TVTAwesomiumParams scheduleLevelsDeleteLevel(myViewBag v, QuaviZo.sources.TVTAwesomiumParams tvtParams)
        {
            try
            {
                int level = tvtParams.var1;
                tvtParams.command2 = "";

                AjouteDebug("scheduleLevelsDeleteLevel level=" + level);

                if (!verifieSiScheduleLevelEstAccessible(v, level, 2)) {
                    AjouteDebug("scheduleLevelsDeleteLeve id=" + level + " not accessible for user " + v.userEmail);
                    return null;
                }

                List<QuaviZo.sources.ScheduleLevels> schedulelevelslist = v.myTVTHelper.TVT.tvtEVW.getScheduleLevelsListSQL(v.myTVTHelper.TVT.myCompanyID, v.tvtUser, level, 0, "");

                if ((schedulelevelslist == null) || (schedulelevelslist.Count != 1))
                {
                    AjouteDebug("scheduleLevelsDeleteLevel cannot find level=" + level);
                    return null;
                }

                QuaviZo.sources.ScheduleLevels sl = schedulelevelslist[0];
                sl.putArgument();

                if (sl.level == 0)
                {
                    AjouteDebug("scheduleLevelsDeleteLevel cannot delete master level!");
                    return null;
                }

                // The device check is skipped for one hard-coded account. For every other user,
                // any player PC that getPlayerPCList2 returns for this level blocks the delete.
                if (v.tvtUser.email != "superuser@support.example")
                {
                    List<QuaviZo.sources.TVToolsResponseComputersEVW> evwcl = getPlayerPCList2("", level);

                    if (evwcl != null && evwcl.Count > 0)
                    {
                        AjouteDebug("scheduleLevelsDeleteLevel devices are set to this level or one of its sub levels!");
                        return null;
                    }
                }

                // The full name is built before ScheduleLevelsDelete removes the record it is
                // computed from; it feeds both the folder path and the log text.
                string oldFullName = v.myTVTHelper.getFullScheduleLevelName(v.tvtUser, level);

                if (oldFullName != "")
                {
                    string path1 = v.MediasDir + "\\schedules\\" + oldFullName;
                    AjouteDebug("scheduleLevelsDeleteLevel delete directory " + path1);
                    v.myTVTHelper.TVT.deleteDirectory(path1, false);
                }

                // After the folder itself is deleted, resetSchedule clears the trans and slide
                // copies and removes the level's schedules from the database before the level
                // record goes.
                resetSchedule(v, level, 0);

                v.myTVTHelper.TVT.tvtEVW.ScheduleLevelsDelete(level);

                QuaviZo.sources.logs l = new QuaviZo.sources.logs();

                l.dt = DateTime.Now;
                l.idElt = level;
                l.idUser = v.tvtUser.Compteur;
                l.type = 43;
                l.Param1 = "delete schedule level " + oldFullName;
                v.myTVTHelper.TVT.tvtEVW.sauveLogs(l, l.idUser);
            }
            catch (Exception ex)
            {
                AjouteDebug("scheduleLevelsRenameLevel Exception error:" + ex.Message);
            }

            return tvtParams;
        }
        /// <summary>
        /// Returns in command1 the comma-separated id path from var2 up to the user's starting
        /// level, for the hierarchy chosen by var1. Types 0, 5 and 15 walk media items from
        /// startingLevelVideos, startingLevelDatabase and startingLevelMD, and type 8 walks
        /// schedule levels from startingLevel. Id 0, a failed access check or an exception gives
        /// null, and any other type returns an object with command1 not set.
        /// </summary>
        private QuaviZo.sources.TVTAwesomiumParams getLevelsFromId(myViewBag v, QuaviZo.sources.TVTAwesomiumParams tvtParams)
        {
            QuaviZo.sources.TVTAwesomiumParams ret;

            try
            {
                ret = new QuaviZo.sources.TVTAwesomiumParams();

                int type = tvtParams.var1;
                int id = tvtParams.var2;
    
               if (id == 0) return null;

                AjouteDebug("getLevelsFromId type=" + type + " id=" + id);

                int startingLevel;
                switch (type)
                {
                    case 0:
                        startingLevel = v.tvtUser.startingLevelVideos;
                        string fullname = getFullMediaItemName1(v, id, "");
                        fullname = fullname.TrimEnd('\\');

                        // Type 0 checks access as media type 0 with the third argument true, while
                        // types 5 and 15 both check as type 5 with false.
                        if (verifyIfUserCanAccessMedia(v, fullname, 0, true, null, true) == null)
                            return null;
                    
                        ret.command1 = getLevelsFromIdMedias(v, startingLevel, id, "");
                        break;
                    case 5:
                        startingLevel = v.tvtUser.startingLevelDatabase;
                        fullname = getFullMediaItemName1(v, id, "");
                        fullname = fullname.TrimEnd('\\');
                        if (verifyIfUserCanAccessMedia(v, fullname, 5, false, null, true) == null)
                            return null;

                        ret.command1 = getLevelsFromIdMedias(v, startingLevel, id, "");
                        break;
                    case 15:
                        startingLevel = v.tvtUser.startingLevelMD;
                        fullname = getFullMediaItemName1(v, id, "");
                        fullname = fullname.TrimEnd('\\');
                        if (verifyIfUserCanAccessMedia(v, fullname, 5, false, null, true) == null)
                            return null;
      
                        ret.command1 = getLevelsFromIdMedias(v, startingLevel, id, "");
                        break;
                    case 8:
                        startingLevel = v.tvtUser.startingLevel;
                        // For schedules the access check is made on the user's starting level, not
                        // on id, and a starting level of 0 is refused.
                        if (startingLevel == 0) return null;

                        if (!verifieSiScheduleLevelEstAccessible(v, startingLevel, 0)) {
                            AjouteDebug("getLevelsFromId id=" + startingLevel +" not accessible for user "  + v.userEmail);
                            return null;
                        }

                        // All schedule levels visible to the user are loaded once so the walk runs
                        // in memory, and an empty list leaves command1 unset.
                        List<QuaviZo.sources.ScheduleLevels> schedulelevelslist = v.myTVTHelper.TVT.tvtEVW.getScheduleLevelsList(v.myTVTHelper.TVT.myCompanyID, v.tvtUser);

                        if (schedulelevelslist != null && schedulelevelslist.Count > 0)
                        {
                            AjouteDebug("getLevelsFromId sll count=" + schedulelevelslist.Count);
                            ret.command1 = getScheduleLevelsFromId(v, schedulelevelslist, startingLevel, id, "");
                            AjouteDebug("getLevelsFromId schedule get:" + ret.command1);
                        }
                        break;                      
                }

                return ret;
            }
            catch (Exception ex)
            {
                AjouteDebug("getLevelsFromId Exception error:" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Collects the names from u up through its Admin chain by looking users up one at a time.
        /// A user whose Admin is itself ends the chain.
        /// </summary>
        private List<string> getFullUserName(myViewBag v, QuaviZo.sources.TVTUser u, List<string> source)
        {
            if(source==null)
            {
                source = new List<string>();
            }

            // The list runs from u upward, so the first entry is u's own name. For Ann whose Admin
            // is Bob, whose Admin is himself, the result is [Ann, Bob]. A null source starts a new
            // list; otherwise the given list is appended to and returned.
            source.Add(u.Name);

            if (u.Admin != 0 && u.Admin != u.Compteur) {
                // If the Admin id cannot be loaded, the chain stops and the names gathered so far
                // are returned.
                QuaviZo.sources.TVTUser tvt2 = v.myTVTHelper.TVT.tvtEVW.getTVTUserFromIdSQL(u.Admin);
                if (tvt2 != null) {
                    return getFullUserName(v, tvt2, source);
                }
            }

            return source;
        }

        /// <summary>
        /// Builds a backslash-separated path of user names from the top of the Admin chain down to
        /// u, searching the supplied list instead of querying. Each step puts the current name in
        /// front, so Ann under Bob, who is his own Admin, gives "Bob\Ann". The walk stops at Admin
        /// 0, at a user who is their own Admin, or at an Admin id not present in source.
        /// </summary>
        private string getFullUserName2(myViewBag v, QuaviZo.sources.TVTUser u, List<QuaviZo.sources.TVTUser> source, string fullname)
        {
            string newFullname = "";

            if (fullname == "") {
                newFullname = u.Name;
            }
            else
            {
                newFullname = u.Name + "\\" + fullname;
            }

            if (u.Admin != 0 && u.Admin!=u.Compteur)
            {
                for (int i = 0; i < source.Count; i++)
                {
                    if (source[i].Compteur == u.Admin)
                    {
                        return getFullUserName2(v, source[i], source, newFullname);
                    }
                }
            }

            return newFullname;
        }
    }
}

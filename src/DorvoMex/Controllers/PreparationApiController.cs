/*
 * Part of an API controller that assembles a user's effective web rights, serves that user's
 * activity logs, hands out unique ids, tests the NVS connection and sets a PDF stretch flag across
 * folders of masterdb.xml files. Each request method gets a myViewBag from getViewBag(true), and
 * that view bag carries the session user and the data helper used for every SQL lookup.
 * completeUserRights decodes bit flags and packed values from a TVTUser into a userRights object.
 * It then walks the user's chain of creators, letting empty settings be inherited. The booking
 * part loads the view bag's booking element on first use and then reads its flags. The log
 * endpoint expands one user into that user and all child users, turns raw log rows into labelled
 * entries and writes the result to an XML file before returning it.
 */
#region
using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Web.Http;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Net.Http.Headers;
using DorvoMex.Models;
using System.Linq;
using System.Windows.Forms;
using System.Data.SqlClient;
using QuaviZo.sources;
using Boolean = System.Boolean;
using String = System.String;
using Microsoft.IdentityModel.Tokens;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Security.Principal;
#endregion
namespace DorvoMex.Controllers
{
    public partial class PreparationApiController : ApiController
    {
        #region get master

        /// <summary>
        /// Fills r from u and returns the same object. It decodes webAccessRights and
        /// webAccessRights2 bits, the packed webAccessval1 fields and the rights slots, and
        /// resolves level names through getFullMediaItemName1 and schedule level SQL. It then
        /// inherits empty settings from creators and reads booking flags from the view bag's
        /// booking element. Besides r, it also writes u's inherited directory ids and
        /// v.databaseEmergencyId.
        /// </summary>
        private userRights completeUserRights(myViewBag v, userRights r, TVTUser u)
        {
            // Any exception skips the remaining steps, and the caller gets r filled only up to
            // that point.
            try
            {
                // pour WebAccessRights il y a des mises à jour plus loin

                bool bRv = v.myTELREVEXHelper.getBitFromValue(u.webAccessRights, 1);
                // Each bit test only sets a flag to true and never clears it, so values r already
                // held are kept. Bit 1 turns on both the database and the media library buttons.
                if (bRv)
                {
                    r.databaseButton = true;
                    r.mediaLibraryButton = true;
                }
                bRv = v.myTELREVEXHelper.getBitFromValue(u.webAccessRights, 2);
                if (bRv)
                {
                    r.everyWhereButton = true;
                }
                bRv = v.myTELREVEXHelper.getBitFromValue(u.webAccessRights, 24);
                if (bRv)
                {
                    r.scheduleAdvancedMode = true;
                }
                bRv = v.myTELREVEXHelper.getBitFromValue(u.webAccessRights, 3);
                if (bRv)
                {
                    r.bookingButton = true;
                }
                bRv = v.myTELREVEXHelper.getBitFromValue(u.webAccessRights, 4);
                if (bRv)
                {
                    r.userManagement = true;
                }
                // Unlike the bit-driven flags, userManagementUserType is forced to 0 and the
                // schedule tab is made visible whatever r held before.
                r.userManagementUserType = 0;
                r.scheduleTabVisibility = true;
                bRv = v.myTELREVEXHelper.getBitFromValue(u.webAccessRights, 17);
                if (bRv)
                {
                    r.booking15mn = true;
                }

                // medias library rights
                // type  et niveau
                r.databaseUserType = u.webAccessval1 & 15;
                // The database type is the low four bits of webAccessval1, and the booking type is
                // bits 4–7. For example, webAccessval1 = 805 (0x325) gives databaseUserType 5,
                // bookingUserType 2 and databaseUserLevel 3. Any type other than 5 enables the
                // media library here, and bit 20 below can still enable it for type 5.
                if (r.databaseUserType != 5) // no medias
                {
                    r.mediaLibraryCanUse = true;
                }
                // Masking with 3840 (0xF00) and dividing by 256 takes bits 8–11, which gives a
                // level from 0 to 15.
                r.databaseUserLevel = (u.webAccessval1 & 3840) / 256; // sur 7,8,9,10
                // rights
                bRv = v.myTELREVEXHelper.getBitFromValue(u.webAccessRights, 19);
                if (bRv)
                {
                    r.emergencyMessageCanUse = true;
                }
                // This sets the same mediaLibraryCanUse flag as the type test above, so either
                // condition is enough.
                bRv = v.myTELREVEXHelper.getBitFromValue(u.webAccessRights, 20);
                if (bRv)
                {
                    r.mediaLibraryCanUse = true;
                }
                bRv = v.myTELREVEXHelper.getBitFromValue(u.webAccessRights, 21);
                if (bRv)
                {
                    r.mediaLibraryReadOnly = true;
                }
                bRv = v.myTELREVEXHelper.getBitFromValue(u.webAccessRights, 22);
                if (bRv)
                {
                    r.emergencyMessageLimited = true;
                }

                // booking 
                r.bookingUserType = (u.webAccessval1 & 240) / 16;
                // les rights sont dans setUserTELREVEXBookingElt

                // usertype herite dans startinglevel
                r.userType = u.userType;

                // starting levels mdoeles
                r.databaseStartLevel = getFullMediaItemName1(v, u.startingLevelDatabase, ""); // root level
                // The database and video start level names are resolved even when their ids are 0.
                // The model start level name is resolved only for a nonzero id, so it stays unset
                // otherwise.
                r.mediasStartLevel = getFullMediaItemName1(v, u.startingLevelVideos, ""); // root level
                r.databaseStartLevelId = u.startingLevelDatabase;
                r.mediasStartLevelId = u.startingLevelVideos;

                r.modelStartLevelId = u.startingLevelMD;
                if (u.startingLevelMD != 0) r.modelStartLevel = getFullMediaItemName1(v, u.startingLevelMD, ""); // root level
                int i = 0;
                int idx = 525;
                // Model slots are read at 525, 527 and 529, and the first nonzero one becomes
                // modelStartLevelId2.
                for (i = 0; i < 5; i += 2)
                {
                    int edID = u.R.rights[idx + i];
                    if (edID != 0)
                    {
                        r.modelStartLevelId2 = edID;
                        break;
                    }
                }
                r.designStartLevelId = u.startingLevelDesigns;
                r.groupStartLevelId = u.startingLevelGroups;
                r.commandStartLevelId = u.startingLevelCommands;
                r.scheduleLevelId = u.startingLevel;
                idx = 460;
                // Schedule slots are read at 460, 462, 464, 466 and 468. The first nonzero slot
                // becomes scheduleLevelId2, and its name comes from the first row of the SQL
                // lookup. If the lookup returns nothing, the name stays unset.
                for (i=0; i<10;i+=2)
                {
                    int sUd = u.R.rights[idx + i];
                    if (sUd != 0)
                    {
                        r.scheduleLevelId2 = sUd;
                        List<ScheduleLevels> sLv = v.myTELREVEXHelper.TVT.tvtEVW.getScheduleLevelsListSQL(v.myTELREVEXHelper.TVT.myCompanyID, v.telrevexUser, r.scheduleLevelId2, 0, "");
                        if (sLv != null && sLv.Count > 0)
                        {
                            r.scheduleLevelName2 = sLv[0].name; // root level
                        }
                        break;
                    }
                }
                // The primary schedule level name is looked up only for a nonzero id, and only the
                // first returned row is used.
                if (r.scheduleLevelId != 0)
                {
                    List<ScheduleLevels> sUl = v.myTELREVEXHelper.TVT.tvtEVW.getScheduleLevelsListSQL(v.myTELREVEXHelper.TVT.myCompanyID, v.telrevexUser, r.scheduleLevelId, 0, "");
                    if (sUl !=null && sUl.Count > 0)
                    {
                        r.scheduleLevelName = sUl[0].name; // root level
                    }
                }
                   
                // rights 
                bRv = v.myTELREVEXHelper.getBitFromValue(u.webAccessRights, 15);
                if (bRv)
                {
                    r.usercanEditMulitcastDatabase = true;
                }
                // Bit 23 sets the same flag as bit 15, so either bit grants it.
                bRv = v.myTELREVEXHelper.getBitFromValue(u.webAccessRights,23);
                if (bRv)
                {
                    r.usercanEditMulitcastDatabase = true;
                }
                bRv = v.myTELREVEXHelper.getBitFromValue(u.webAccessRights, 25);
                if (bRv)
                {
                    r.userNotShownInStats = true;
                }
                bRv = v.myTELREVEXHelper.getBitFromValue(u.webAccessRights, 26);
                if (bRv)
                {
                    r.userNoRedMessage = true;
                }

                bRv = v.myTELREVEXHelper.getBitFromValue(u.webAccessRights, 27);
                if (bRv)
                {
                    r.userShowNewRecord = true;
                }

                bRv = v.myTELREVEXHelper.getBitFromValue(u.webAccessRights, 28);
                if (bRv)
                {
                    // Public access needs both bit 28 and a zero in rights slot 41.
                    if (u.R.rights[41] == 0)
                    {
                        r.publicAccess = true;
                    }
                }


                // rights2
                bRv = v.myTELREVEXHelper.getBitFromValue(u.webAccessRights, 29);
                if (bRv)
                {
                    r.bookingDoNotSendMail = true;
                }
                // Bits 1 to 6 of the second rights word webAccessRights2 are decoded here.
                bRv = v.myTELREVEXHelper.getBitFromValue(u.webAccessRights2, 1);
                if (bRv)
                {
                    r.verifyMediasFormat = true;
                }
                bRv = v.myTELREVEXHelper.getBitFromValue(u.webAccessRights2, 2);
                if (bRv)
                {
                    r.scheduleUserCanLock = true;
                }
                bRv = v.myTELREVEXHelper.getBitFromValue(u.webAccessRights2, 3);
                if (bRv)
                {
                    r.userNotMoveOfficeLocation = true;
                }
                bRv = v.myTELREVEXHelper.getBitFromValue(u.webAccessRights2, 4);
                if (bRv)
                {
                    r.useBetaVersion = true;
                }
                // The second copies simply mirror the first values at this point.
                r.useBetaVersion2 = r.useBetaVersion;
                bRv = v.myTELREVEXHelper.getBitFromValue(u.webAccessRights2, 5);
                if (bRv)
                {
                    r.bugReport = true;
                }
                r.bugReport2 = r.bugReport;
                bRv = v.myTELREVEXHelper.getBitFromValue(u.webAccessRights2, 6);
                if (bRv)
                {
                    r.userNeedToChangePassword = true;
                }
                r.defaultMediaDuration = u.webAccessval4;
                r.defaultMediaDuration2 = r.defaultMediaDuration;
                r.databaseKeywords = u.webAccessS6;
                r.databaseEmergency = u.webAccessS7;
                r.databaseEmergencyId = u.webAccessS7i;    
                r.bookingEMail = u.bookingEMail;
                r.everywhereUserType = u.everywhereUserType;
                r.scheduleUserType = u.scheduleUserType;
                // When u is the logged-in user and that user has no creator (Admin is 0), advanced
                // schedule mode is forced on whatever bit 24 says.
                if (u.Compteur == v.telrevexUser.Compteur && v.telrevexUser.Admin == 0)
                {
                    r.scheduleAdvancedMode = true;
                    r.scheduleTabVisibility = true;
                }

                // The user's own font file is taken first; an empty value may be filled from a
                // creator below.
                r.fontFile = u.webAccessS4;

                // on herite de certaines regles selon les users principal
                // aller chercher les utilisateurs principaux
                int cur = u.Admin; // id du createur
                // Each inherited directory id starts as the user's own id, so
                // ajouteAuthorizeMediasDirectoryIdHerited only adds the ancestors' ids on top.
                u.authorizeMediasDirectoryId1Herited = u.authorizeMediasDirectoryId1;
                u.authorizeMediasDirectoryId2Herited = u.authorizeMediasDirectoryId2;
                u.authorizeMediasDirectoryId3Herited = u.authorizeMediasDirectoryId3;
                if (cur != 0)
                {
                    int pcok = 0;
                    // The walk follows Admin links upward. It stops when Admin is 0, when a user
                    // cannot be loaded, or after 20 steps, which also bounds the loop if the links
                    // form a cycle.
                    while (cur != 0 && pcok < 20)
                    {
                        pcok++;
                        TVTUser curU = v.myTELREVEXHelper.TVT.tvtEVW.getTVTUserFromIdSQL(cur);
                        if (curU != null)
                        {
                            // putArgument is run on the ancestor before its fields are read, as is
                            // done for loaded users elsewhere in this controller.
                            curU.putArgument();
                            // Inheritance only fills values that are still empty, so the nearest
                            // ancestor that has a value wins. For example, if u and its parent
                            // have no keywords and the grandparent has "x", r gets "x".
                            if (r.databaseKeywords == "")
                            {
                                if (curU.webAccessS6 != "")
                                {
                                    r.databaseKeywords = curU.webAccessS6;
                                }
                            }
                            // An emergency database is inherited only if the right is already
                            // granted. The name and the id are copied together so they stay
                            // paired.
                            if (r.emergencyMessageCanUse)
                            {
                                if (r.databaseEmergency == "")
                                {
                                    if (curU.webAccessS7 != "")
                                    {
                                        r.databaseEmergency = curU.webAccessS7;
                                        r.databaseEmergencyId = curU.webAccessS7i;
                                    }
                                }
                            }

                            if (r.fontFile == "")
                            {
                                if (curU.webAccessS4 != "")
                                {
                                    r.fontFile = curU.webAccessS4;
                                }
                            }
                            // The next ancestor is chosen before the directory ids are merged, so
                            // the merge does not affect the walk.
                            cur = curU.Admin;
                            // ajoute des medialibrary authorized
                            if (curU.authorizeMediasDirectoryId1Herited != 0)
                            {
                                // Each nonzero inherited directory id of the ancestor is passed
                                // with u to ajouteAuthorizeMediasDirectoryIdHerited.
                                ajouteAuthorizeMediasDirectoryIdHerited(v, u, curU.authorizeMediasDirectoryId1Herited);
                            }
                            if (curU.authorizeMediasDirectoryId2Herited != 0)
                            {
                                ajouteAuthorizeMediasDirectoryIdHerited(v, u, curU.authorizeMediasDirectoryId2Herited);
                            }
                            if (curU.authorizeMediasDirectoryId3Herited != 0)
                            {
                                ajouteAuthorizeMediasDirectoryIdHerited(v, u, curU.authorizeMediasDirectoryId3Herited);
                            }
                        }
                        else
                        {
                            // An ancestor id that cannot be loaded ends the walk.
                            cur = 0;
                        }
                    }
                }

                // After inheritance, the emergency right is withdrawn if either the name is empty
                // or the id is 0, even when bit 19 granted it.
                if (r.databaseEmergency == "" || r.databaseEmergencyId == 0)
                {
                    r.emergencyMessageCanUse = false;
                }

                // A bare file name is placed under the cloud font folder; with no name from the
                // user or any creator, fontface.json is used.
                if (r.fontFile != "")
                {
                    r.fontFile = "TELREVEXCloud:/Medias/misc/webaccessFontFiles/"+r.fontFile;
                }
                else
                {
                    r.fontFile = "TELREVEXCloud:/Medias/misc/webaccessFontFiles/fontface.json";
                }

                // attachedLevels database
                idx = 520;
                // Database slots 520, 522 and 524 are read. The list is created only on the first
                // nonzero slot, so it stays null when all three are 0.
                for (i = 0; i < 5; i += 2)
                {
                    int lvl = u.R.rights[idx + i];
                    if (lvl != 0)
                    {
                        if (r.databaseAttachedLevels == null) r.databaseAttachedLevels = new List<Int32>();
                        r.databaseAttachedLevels.Add(lvl);
                    }
                }
                // attachedLevels models
                idx = 525;
                // These are the same model slots read for modelStartLevelId2. The names list is
                // filled in step with the ids list, so index k of one matches index k of the
                // other.
                for (i = 0; i < 5; i += 2)
                {
                    int lvl = u.R.rights[idx + i];
                    if (lvl != 0)
                    {
                        if (r.databaseModelsAttachedLevels == null) r.databaseModelsAttachedLevels = new List<Int32>();
                        r.databaseModelsAttachedLevels.Add(lvl);
                        // noms complets
                        if (r.databaseModelsAttachedLevelsNames == null) r.databaseModelsAttachedLevelsNames = new List<string>();
                        // The start level's name was already resolved above, so it is reused
                        // instead of being looked up again.
                        if (lvl == u.startingLevelMD)
                        {
                            r.databaseModelsAttachedLevelsNames.Add(r.modelStartLevel);
                        }
                        else
                        {
                            string sLvl = getFullMediaItemName1(v, lvl, "");
                            r.databaseModelsAttachedLevelsNames.Add(sLvl);
                        }
                    }
                }

                // schedule attachedLevels
                idx = 460;
                // All nonzero schedule slots are collected, including the one already chosen as
                // scheduleLevelId2.
                for (i = 0; i < 10; i += 2)
                {

                    int lvl = u.R.rights[idx + i];
                    if (lvl != 0)
                    {
                        if (r.scheduleAttachedLevels == null) r.scheduleAttachedLevels = new List<Int32>();
                        r.scheduleAttachedLevels.Add(lvl);
                    }
                }

                // medias attached levels
                idx = 480;
                // Media slots are read at 480, 482, 484, 486 and 488.
                for (i = 0; i < 10; i += 2)
                {

                    int lvl = u.R.rights[idx + i];
                    if (lvl != 0)
                    {
                        if (r.mediasAttachedLevels == null) r.mediasAttachedLevels = new List<Int32>();
                        r.mediasAttachedLevels.Add(lvl);
                    }
                }

                // booking property
                if (!v.setTELREVEXBookingElt)
                {
                    // The booking element is loaded only once per view bag; the
                    // setTELREVEXBookingElt flag marks that it was already done.
                    setUserTELREVEXBookingElt(v); // set "rights" value
                }
                // With no booking element, every booking field below keeps its default value.
                if (v.telrevexBookingElt != null)
                {
                    r.bookingSolutionType = v.telrevexBookingElt.Flags2;
                    // Solution type 1 is raised to 2 for booking user type 1. For example, Flags2
                    // = 1 with webAccessval1 bits 4–7 equal to 1 gives bookingSolutionType 2.
                    if (r.bookingSolutionType == 1 && r.bookingUserType == 1) r.bookingSolutionType = 2;

                    r.bookingCanViewRoomDetails = v.myTELREVEXHelper.getBitFromValue(v.telrevexBookingElt.Flags1, 0);
                    r.bookingShowTitle = v.myTELREVEXHelper.getBitFromValue(v.telrevexBookingElt.Flags1, 17);
                    r.bookingShowAuthor = v.myTELREVEXHelper.getBitFromValue(v.telrevexBookingElt.Flags1, 21);
                    r.bookingAuthorizeMeeting = v.myTELREVEXHelper.getBitFromValue(v.telrevexBookingElt.Flags1, 18);
                    r.bookingAuthorizeInstantBooking = v.myTELREVEXHelper.getBitFromValue(v.telrevexBookingElt.Flags1, 19);
                    r.bookingAuthorizeChanges = v.myTELREVEXHelper.getBitFromValue(v.telrevexBookingElt.Flags1, 20);
                    // The change right from Flags1 bit 20 is withdrawn for booking user types
                    // above 2.
                    if (r.bookingAuthorizeChanges)
                    {
                        if (r.bookingUserType>2) r.bookingAuthorizeChanges = false;
                    }
                    r.bookingCanViewRoomCalendar = v.myTELREVEXHelper.getBitFromValue(v.telrevexBookingElt.Flags1, 1);
                    r.bookingCanViewRecurrences = v.myTELREVEXHelper.getBitFromValue(v.telrevexBookingElt.Flags1, 11);
                    r.bookingCanViewAttendees = v.myTELREVEXHelper.getBitFromValue(v.telrevexBookingElt.Flags1, 12);
                    r.bookingDaysNumber = v.telrevexBookingElt.nbreJours1;
                    r.bookingCanViewLogoAttachment = v.myTELREVEXHelper.getBitFromValue(v.telrevexBookingElt.Flags1, 13);
                    r.bookingCanViewAttachments = v.myTELREVEXHelper.getBitFromValue(v.telrevexBookingElt.Flags1, 14);
                    r.bookingCanViewMailAndPhone = v.myTELREVEXHelper.getBitFromValue(v.telrevexBookingElt.Flags1, 25);
                    r.halfDayBooking = v.myTELREVEXHelper.getBitFromValue(v.telrevexBookingElt.Flags1, 26);
                    r.halfDayParams = v.telrevexBookingElt.halfdayParams;
                    r.bookingTextType = v.myTELREVEXHelper.getBitFromValue(v.telrevexBookingElt.Flags1, 27);  // 0 html 1 text
                    r.bookingColumnViewFlag = v.myTELREVEXHelper.getBitFromValue(v.telrevexBookingElt.Flags1, 28);
                    r.booking24h = v.myTELREVEXHelper.getBitFromValue(v.telrevexBookingElt.Flags1, 29);
                    r.doNotShow = v.myTELREVEXHelper.getBitFromValue(v.telrevexBookingElt.Flags1, 30);

                }

                // Real estate mode needs both a nonempty webAccessS5 and a nonzero design level in
                // webAccessval2.
                if (u.webAccessS5 != "" && u.webAccessval2 != 0) // il faut un s5 et un Level
                {
                    r.realEstate = true;
                    r.realEstateDesignLevelId = u.webAccessval2;
                }

                // attached directories in database
                r.attachedDatabaseLevelsNames = "";
                r.attachedDatabaseLevelsIds = "";
                idx = 520;
                // The loop steps by two over i = 0, 2 and 4, so the slots read are 520, 522 and
                // 524.
                for (i = 0; i < 5; i += 2) // stocker les medias slot (520 to 529)
                {
                    if (u.R.rights[idx + i] != 0)
                    {
                        int level = 0;
                        string sLevel = "";
                        // A failed name lookup is logged and skips only that slot; the other slots
                        // still run.
                        try
                        {
                            level = u.R.rights[idx + i];
                            sLevel = getFullMediaItemName1(v, level, "");
                        }
                        catch (Exception e)
                        {
                            AjouteDebug("completeUserRights attached Playlists error" + e.Message);
                        }
                        // Ids and names are comma-joined in the same order, and a slot whose name
                        // resolves empty is left out of both. For example, slots 12, 0 and 40 with
                        // both names found give "12,40".
                        if (level != 0 && sLevel != "")
                        {
                            if (r.attachedDatabaseLevelsIds != "") r.attachedDatabaseLevelsIds += ",";
                            r.attachedDatabaseLevelsIds += level.ToString();
                            if (r.attachedDatabaseLevelsNames != "") r.attachedDatabaseLevelsNames += ",";
                            r.attachedDatabaseLevelsNames += sLevel;
                        }
                    }

                }

                // These values are copied through from the user without any decoding.
                r.specialUserType = u.webAccessval3;
                r.extraParameters = u.param7;
                r.mediasAttachedPictos = u.mediasAttachedPictos;
                r.mediasAttachedGeneral = u.mediasAttachedGeneral;

                // A custom app is enabled only when its URL is nonempty.
                if (u.customAppUrl != "")
                {
                    r.customApp = true;
                    r.customAppUrl = u.customAppUrl;
                }
                // The emergency id is stored in the view bag for later calls, but only when the
                // right survived the checks above.
                if (r.emergencyMessageCanUse)
                {
                    v.databaseEmergencyId = r.databaseEmergencyId;
                }
            }
            catch (Exception ex)
            {
                // The error is only logged; the partly filled r is still returned below.
                AjouteDebug("completeUserRights Exception error:" + ex.Message.ToString());
            }
            return r;
        }

        #endregion

        /// <summary>
        /// Builds a view bag and asks configureNVS to connect. Only success and exceptions are
        /// logged, so a false status passes silently.
        /// </summary>
        private void testeConnexionNVS()
        {
            myViewBag v = getViewBag(true);
            if (v == null) return;
            try
            {
                NVSConnection r = configureNVS(v,true);
                if (r.status)
                {
                    AjouteDebug("testeConnexionNVS succeeded!");
                }
            }
            catch (Exception ex)
            {
                AjouteDebug("testeConnexionNVS Exception error:" + ex.Message.ToString());
            }
        }


        #region logs

        /// <summary>
        /// get the user's logs
        /// </summary>
        /// <param name="level">id of the user</param>
        /// <returns>the logs</returns>
        [System.Web.Http.Authorize]
        [HttpPost]
        public List<userLogs> getUserLogsDetails(int level)
        {
            // Returns null when the request is rejected, when nothing is found, or when any
            // exception occurs.
            try
            {
                // Id 0 is rejected before any view bag or database work is done.
                if (level == 0)
                {
                    AjouteDebug("getUserLogsDetails id=0 or password is empty!");
                    return null;
                }
                myViewBag v = getViewBag(true);
                if (v == null)
                {
                    return null;
                }

                TVTUser u = null;
                // The session user object is reused when the requested id is the caller's own; any
                // other id is loaded by SQL.
                if (level == v.telrevexUser.Compteur)
                {
                    u = v.telrevexUser;
                }
                else
                {
                    u = v.myTELREVEXHelper.TVT.tvtEVW.getTVTUserFromIdSQL(level);
                }
                if (u == null)
                {
                    AjouteDebug("getUserLogsDetails cannot get TVTools user id=" + level);
                    return null;
                }
                u.putArgument();
                // To view another user's logs, the caller needs a nonzero rights slot 41 and must
                // pass verifieSiUserEstAccessible.
                if (u.Compteur != v.telrevexUser.Compteur)
                {
                    if (v.telrevexUser.R.rights[41] == 0)
                    {
                        return null;
                    }
                    if (!verifieSiUserEstAccessible(v, u))
                    {
                        return null;
                    }
                }
                AjouteDebug("getUserLogsDetails P1");
                // The French culture is used when parsing the dd/MM/yyyy dates stored in log
                // parameters.
                CultureInfo cc = new CultureInfo("fr-FR");
                DateTime dt = DateTime.Now;
                // The id list starts with the requested user and grows with each child id. For
                // example, user 7 with children 12 and 15 gives "7,12,15".
                string ins = level.ToString();
                Dictionary<int, TVTUser> users = new Dictionary<int, TVTUser>();
                // The whole company user list is passed to getAllChildUsers, which picks out the
                // children of u.
                List<TVTUser> TVTu = v.myTELREVEXHelper.TVT.tvtEVW.getTVTUserListSQL(v.myTELREVEXHelper.TVT.myCompanyID,false, 0, 0, "");
                if (TVTu != null && TVTu.Count > 0)
                {
                    List<TVTUser> curusers = this.getAllChildUsers(u, null, TVTu);
                    if (curusers != null && curusers.Count > 0)
                    {
                        for (int i = 0; i < curusers.Count; i++)
                        {
                            ins += "," + curusers[i].Compteur;
                            // A repeated Compteur would make Dictionary.Add throw, and the outer
                            // catch would then return null.
                            users.Add(curusers[i].Compteur, curusers[i]);
                        }
                    }
                }
                AjouteDebug("getUserLogsDetails P2 ins="+ ins);
                // The same timestamp is passed as both dates.
                List<logs> myLogs = v.myTELREVEXHelper.TVT.tvtEVW.getlogsSQL(0, 0, 6, dt, dt, ins);
                if (myLogs != null && myLogs.Count > 0)
                {
                    AjouteDebug("getUserLogsDetails myLogs.Count=" + myLogs.Count);
                    List<userLogs> li = new List<userLogs>();
                    for (int i = 0; i < myLogs.Count; i++)
                    {
                        userLogs l = new userLogs();
                        l.idUser = myLogs[i].idUser;
                        // A user name is filled in only for ids found in the child dictionary.
                        if (users.ContainsKey(myLogs[i].idUser))
                        {
                            l.userName = users[myLogs[i].idUser].Name;
                        }
                        l.id = myLogs[i].id;
                        l.idElt = myLogs[i].idElt;
                        l.dt = myLogs[i].dt;
                        l.type = myLogs[i].type;
                        // Types 12 and 14 choose their label by whether idElt is 1.
                        switch (myLogs[i].type)
                        {
                            case 1: l.typeS = "create/update schedule"; break;
                            case 2: l.typeS = "create/update timeblock"; break;
                            case 3: l.typeS = "create/update timeblock element"; break;
                            case 4: l.typeS = "delete timeblock"; break;
                            case 5: l.typeS = "delete timeblock element"; break;
                            case 6: l.typeS = "delete schedule"; break;
                            case 7: l.typeS = "update schedule level parameters"; break;
                            case 8: l.typeS = "update group parameters"; break;
                            case 9: l.typeS = "update MediaItem parameter"; break;
                            case 10: l.typeS = "create/update design"; break;
                            case 11: l.typeS = "delete MediaItem"; break;
                            case 12: if (myLogs[i].idElt == 1) l.typeS = "disconnect"; else l.typeS = "connect"; break;
                            case 14: if (myLogs[i].idElt == 1) l.typeS = "publish all"; else l.typeS = "publish"; break;
                            case 15: l.typeS = "DorvoMex: insert"; break;
                            case 16: l.typeS = "DorvoMex: update"; break;
                            case 17: l.typeS = "DorvoMex: delete"; break;
                            case 18: l.typeS = "rename Directory"; break;
                            case 30: l.typeS = "Booking: Create"; break;
                            case 31: l.typeS = "Booking: Update"; break;
                            case 32: l.typeS = "Booking: Delete"; break;
                            case 33: l.typeS = "Booking: Consent: confirm"; break;
                            case 34: l.typeS = "Booking: Consent: delete"; break;
                            case 35: l.typeS = "Booking: Consent clear"; break;
                            default: l.typeS = "Unknown";break;
                        }
                        // The Param text is built per log type; types not handled here keep an
                        // empty Param until the fallback below.
                        switch (myLogs[i].type)
                        {
                            case 1:
                            case 14:
                                try
                                {
                                    // dt is reset to the 1 Jan 1900 sentinel, so an entry with no
                                    // date= part resolves to schedule.xml.
                                    dt = new DateTime(1900, 1, 1);
                                    string ds = "";
                                    string idate = "";
                                    int iLv = 0;
                                    List<String> sParams = myLogs[i].Param1.Split(',').ToList();
                                    if (sParams != null && sParams.Count > 0)
                                    {
                                        for (int j = 0; j < sParams.Count; j++)
                                        {
                                            if (sParams[j].StartsWith("date="))
                                            {
                                                ds = sParams[j].Substring(5);
                                                // A malformed date or level throws. The catch below
                                                // swallows it, so Param stays empty and the raw
                                                // Param1 is used instead.
                                                dt = DateTime.ParseExact(ds, "dd/MM/yyyy", cc);
                                            }
                                            if (sParams[j].StartsWith("level="))
                                            {
                                                ds = sParams[j].Substring(6);
                                                iLv = int.Parse(ds);
                                            }
                                        }
                                        // Dates in 1900 act as day markers. For example,
                                        // "level=42,date=03/02/1900" gives 3 Feb 1900, so
                                        // Wednesday.xml is appended to the name of schedule level
                                        // 42.
                                        if (dt == new DateTime(1900, 1, 1)) idate = "schedule.xml";
                                        if (dt == new DateTime(1900, 2, 1)) idate = "Monday.xml";
                                        if (dt == new DateTime(1900, 2, 2)) idate = "Tuesday.xml";
                                        if (dt == new DateTime(1900, 2, 3)) idate = "Wednesday.xml";
                                        if (dt == new DateTime(1900, 2, 4)) idate = "Thursday.xml";
                                        if (dt == new DateTime(1900, 2, 5)) idate = "Friday.xml";
                                        if (dt == new DateTime(1900, 2, 6)) idate = "Saturday.xml";
                                        if (dt == new DateTime(1900, 2, 7)) idate = "Sunday.xml";
                                        // A date that is not one of these markers leaves idate
                                        // empty, so Param ends with the path separator.
                                        l.Param = v.myTELREVEXHelper.getFullScheduleLevelName(v.telrevexUser, iLv) +"\\"+ idate;
                                    }
                                }
                                catch
                                {

                                }
                                break;
                            case 3:
                                try
                                {
                                    string ds = "";
                                    int idElt = 0;
                                    int idType = 0;
                                    List<String> sParams = myLogs[i].Param1.Split(',').ToList();
                                    if (sParams != null && sParams.Count > 0)
                                    {
                                        for (int j = 0; j < sParams.Count; j++)
                                        {
                                            // For timeblock elements, mei= gives the element id
                                            // and typeSEI= gives its kind.
                                            if (sParams[j].StartsWith("mei="))
                                            {
                                                ds = sParams[j].Substring(4);
                                                idElt = int.Parse(ds);
                                            }
                                            if (sParams[j].StartsWith("typeSEI="))
                                            {
                                                ds = sParams[j].Substring(8);
                                                idType = int.Parse(ds);
                                            }
                                        }
                                        // Kind 2 is shown as "group:" followed by the id; any
                                        // other kind is resolved as a media item name.
                                        switch(idType)
                                        {
                                            case 2:l.Param += "group:" + idElt;break;
                                            default: l.Param += getFullMediaItemName1(v, idElt, ""); break;
                                        }
                                    }
                                }
                                catch
                                {

                                }
                                break;
                            case 15: case 16: case 17: case 18:
                                {
                                    l.Param = myLogs[i].Param1;
                                }
                                break;
                            case 9:
                            case 10: // update MediaItem parameter
                                    // The media item name is looked up only when Param1 is empty
                                    // and idElt is nonzero; otherwise the fallback below uses
                                    // Param1.
                                    if (myLogs[i].Param1 == "")
                                {
                                    if (myLogs[i].idElt != 0)
                                    {
                                        l.Param += getFullMediaItemName1(v, myLogs[i].idElt, "");
                                    }
                                }
                                break;
                            // These types add nothing here and rely on the raw Param1 fallback.
                            case 11: break;
                            case 12: break;
                            case 30: // insert booking

                                break;
                            case 31: // update booking

                                break;
                            case 32: // delete booking

                                break;
                        }
                        // Any entry whose Param is still empty shows its raw Param1 unchanged.
                        if (l.Param == "" && myLogs[i].Param1 != "") l.Param = myLogs[i].Param1;
                        li.Add(l);
                    }
                    // The list is serialized to a fixed file in the application folder, which each
                    // call overwrites. A write failure goes to the catch, so null is returned even
                    // though the list was built.
                    QuaviZo.sources.configuration c = System.Web.HttpContext.Current.Application["Configuration"] as QuaviZo.sources.configuration;
                    string path = c.applicationDir + "\\getUserLogsDetails.xml";
                    StreamWriter file = File.CreateText(path);
                    file.Write(SerializeObject(li));
                    file.Flush();
                    file.Close();
                    return li;
                }
            }
            catch (Exception ex)
            {
                AjouteDebug("getUserLogsDetails Exception error:" + ex.Message.ToString());
            }
            AjouteDebug("getUserLogsDetails nothing to return");
            // This point is reached when there are no logs or when an exception was caught.
            return null;
        }
        #endregion

        [System.Web.Http.Authorize]
        [HttpPost]
        public int createUniqueIDSQL(int userId)
        {
            try
            {
                myViewBag v = getViewBag(true);
                if (v == null)
                {
                    return 0;
                }
                // The value comes from the data layer unchanged and is only logged before it is
                // returned.
                int r = v.myTELREVEXHelper.TVT.tvtEVW.createUniqueIDSQL(userId);
                AjouteDebug("createUniqueIDSQL uniqueID:" + r + " for user:" +userId);


                return r;
            }
            catch (Exception ex)
            {
                AjouteDebug("createUniqueIDSQL Exception error:" + ex.Message.ToString());
            }
            // 0 is returned both when no view bag is available and after an exception.
            return 0;
        }
        #region directories envelop

        /// <summary>
        /// active l'étirement des pdf dans les masterdb.xml, récursivement
        /// </summary>
        private void strechPdf(string dirName, string root)
        {
            // dirName is relative to root, and an empty dirName means root itself.
            AjouteDebug("strechPdf dirName=" + dirName + " root=" + root);
            // For example, root "C:\data" with dirName "A" gives "C:\data\A", and an empty dirName
            // gives "C:\data".
            string dirname = root + "\\" + dirName;
            if (dirName == "") dirname = root;

            try
            {
                // Subfolders are processed depth-first before the files of the current folder, and
                // folders named temp, IDs or RECYCLER are skipped whatever their case.
                foreach (var item in Directory.GetDirectories(dirname))
                {
                    string rtpath = item.Substring(item.LastIndexOf('\\') + 1);
                    bool ok = true;
                    if (rtpath.Equals("temp", StringComparison.InvariantCultureIgnoreCase)) ok = false;
                    if (rtpath.Equals("IDs", StringComparison.InvariantCultureIgnoreCase)) ok = false;
                    if (rtpath.Equals("RECYCLER", StringComparison.InvariantCultureIgnoreCase)) ok = false;

                    if (ok)
                    {
                        // The current folder becomes the root for the child call, so the child
                        // path is built as dirname plus the child's last segment.
                        strechPdf(rtpath, dirname);
                    }
                }
                myXML x = null;

                // The test is run on the lowercased full path, so any file whose path contains
                // "masterdb.xml" is loaded.
                foreach (var item in Directory.GetFiles(dirname))
                {
                    string file2 = item.ToLower();
                    if (file2.Contains("masterdb.xml"))
                    {
                        x = new myXML();
                        x = x.loadMyXML(item);
                        if (x != null)
                        {
                            // The bit is added only when it is clear, which makes += act like OR.
                            // A file is saved only when it actually changes, so a second run
                            // writes nothing.
                            if ((x.flag2 & 0x10) == 0) // stretch pdf
                            {
                                AjouteDebug("strechPdf must set in " + item);
                                x.flag2 += 0x10;
                                x.saveMyXML(item, false, false);
                            }
                        }
                    }
                }
  
            }
            catch (System.Exception ex)
            {
                // A failure inside a subfolder is caught in that folder's own call, so its
                // siblings still run. A failure here stops the rest of the current folder.
                if (ex.Message != null)
                {
                    AjouteDebug("strechPdf catch error1: " + ex.Message);
                }
            }
        }

        #endregion

    }
}

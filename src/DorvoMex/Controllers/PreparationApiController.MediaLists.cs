/*
 * Builds the media-tree nodes that the client shows for the signed-in user held in myViewBag. Both
 * methods first map the request type to a start section and a starting folder id, then load items
 * from the store and turn them into TvtAngMediaItem nodes through addMediaItem.
 * getMediasFromUserOneId returns one node for a given item id. getMediasFromUserId1 returns the
 * user's root folders when id is zero or less, and a folder's contents when id is positive, with
 * schedule groups carried as negative synthetic ids. While building video roots,
 * getMediasFromUserId1 can write folder ids into free slots of v.telrevexUser.R.rights, so later
 * reads of that array in the same request see those ids.
 */
using System;
using System.Net.Http;
using System.Web.Http;
using System.Collections.Generic;
using System.Web.Hosting;
using System.Linq;
using DorvoMex.Models;
using QuaviZo.sources;


using Newtonsoft.Json;
//DorvoMex.Controllers.PreparationApiController

namespace DorvoMex.Controllers
{
    public partial class PreparationApiController : ApiController
    {
        #region getMedias

        /// <summary>
        /// Returns the single node for media item id, or null. The type switch mirrors the one in
        /// getMediasFromUserId1 but makes no webAccessRights bit checks; here startingLevel serves
        /// only as a non-zero guard and for logging. The item is then loaded, its parent folder
        /// path is built, sections 1 and 5 are access-checked, and the first node that addMediaItem
        /// produces is returned.
        /// </summary>
        private TvtAngMediaItem getMediasFromUserOneId(myViewBag v, int id, int type, int notBase64)
        {
            // Holds only what addMediaItem adds for this one item; it is never returned as a list.
            List<TvtAngMediaItem> mil = null;
            try
            {
                // A missing user gives null straight away, with no log line.
                if (v.telrevexUser != null)
                {

                    // Only start sections 1 and 5 lead to an access check further down. Every
                    // other section is returned without one once startingLevel is non-zero.
                    int startsection = 0;
                    int startingLevel = 0;
                    // Literal numbers and telrevexUpdateCommands casts are mixed as case labels.
                    // C# rejects two case labels with the same constant value, so each cast value
                    // differs from every literal listed here.
                    switch (type)
                    {
                        case 2:
                            startsection = 0;
                            startingLevel = v.telrevexUser.startingLevelDesigns;
                            // Designs end here when the user has no designs level. The common zero
                            // guard after the switch would give the same null result.
                            if (startingLevel == 0) return null;
                            
                            break;

                        case (int)telrevexUpdateCommands.mediaitems_request_designs:
                            startsection = 3;
                            startingLevel = v.telrevexUser.startingLevelCommands;

                            break;

                        case (int)telrevexUpdateCommands.mediaitems_request_templates:
                            startsection = 4;
                            startingLevel = v.telrevexUser.startingLevelTemplates;

                            break;

                        // Types 5, 16 and 28 all read the database starting level and share
                        // section 5.
                        case 5:
                        case 16:
                        case 28:
                            startsection = 5;
                            startingLevel = v.telrevexUser.startingLevelDatabase;
                            break;

                        case (int)telrevexUpdateCommands.mediaitems_request_millenium:
                            startsection = 5;
                            startingLevel = v.telrevexUser.startingLevelMD;

                            break;

                        case (int)telrevexUpdateCommands.mediaitems_request_android:
                            startsection = 5;
                            // The starting level is the first non-zero value among rights[525],
                            // rights[527] and rights[529]. For example, rights[525]=0 and
                            // rights[527]=812 give startingLevel 812, and rights[529] is not read.
                            int dstart = 525;
                            for (int i = 0; i < 5; i = i + 2)
                            {
                                int im1 = v.telrevexUser.R.rights[dstart + i];
                                if (im1 != 0)
                                {
                                    startingLevel = im1;
                                    break;
                                }
                            }
                            if (startingLevel == 0) return null;
                            break;

                        case (int)telrevexUpdateCommands.mediaitems_request_reference_templates:
                            startsection = 6;
                            startingLevel = v.telrevexUser.startingLevelTemplates1b;

                            break;

                        case (int)telrevexUpdateCommands.mediaitems_request_groups:
                            startsection = 7;
                            startingLevel = v.telrevexUser.startingLevelGroups;


                            break;

                        // Cases 11 to 27 find their starting folder by a fixed path through
                        // getIDFromName. When the lower-cased startingLevelmz equals one of the
                        // listed values, a tenant-specific path is chosen instead of the default
                        // one. startingLevelmz must not be null here, or ToLower throws and the
                        // outer catch returns null.
                        case 11:
                            if (v.telrevexUser.startingLevelmz.ToLower() == "veldania")
                            {
                                startingLevel = getIDFromName(v, "designs\\veldania\\_default\\widgets\\meteo");
                            }
                            else
                            if (v.telrevexUser.startingLevelmz.ToLower() == "obnotec\\ad")
                            {
                                startingLevel = getIDFromName(v, "designs\\obnotec\\ad\\_default\\widgets\\meteo");
                            }
                            else
                            {
                                startingLevel = getIDFromName(v, "designs\\_default\\widgets\\meteo");
                            }
                            // For the widget cases the start section equals the type number, so
                            // neither access check below applies to them.
                            startsection = 11;
                            break;

                        case 12:
                            if (v.telrevexUser.startingLevelmz.ToLower() == "obnotec\\ad")
                            {
                                startingLevel = getIDFromName(v, "designs\\obnotec\\ad\\_default\\widgets\\social");
                            }
                            else
                            {
                                startingLevel = getIDFromName(v, "designs\\_default\\widgets\\social");
                            }
                            startsection = 12;

                            break;


                        case 14:
                            startingLevel = getIDFromName(v, "designs\\_default\\widgets\\horloges");
                            startsection = 14;

                            break;

                        case 18:
                            if (v.telrevexUser.startingLevelmz.ToLower() == "veldania")
                            {
                                startingLevel = getIDFromName(v, "designs\\veldania\\_default\\widgets\\messages");
                            }
                            else
                            {
                                startingLevel = getIDFromName(v, "designs\\_default\\widgets\\messages");
                            }
                            startsection = 18;
                            break;

                        case 19:
                            startingLevel = getIDFromName(v, "designs\\_default\\widgets\\horoscopes");
                            startsection = 19;

                            break;

                        case 21:
                            startingLevel = getIDFromName(v, "designs\\_default\\widgets\\citations");
                            startsection = 21;

                            break;



                        case 23:
                            if (v.telrevexUser.startingLevelmz.ToLower() == "obnotec\\ad")
                            {
                                startingLevel = getIDFromName(v, "designs\\obnotec\\ad\\_default\\widgets\\divers");
                            }
                            else
                            {
                                startingLevel = getIDFromName(v, "designs\\_default\\widgets\\divers");
                            }
                            startsection = 23;

                            break;


                        case 24:
                            if (v.telrevexUser.startingLevelmz.ToLower() == "veldania")
                            {
                                startingLevel = getIDFromName(v, "designs\\veldania\\_default\\widgets\\meteo");
                            }
                            else if (v.telrevexUser.startingLevelmz.ToLower() == "obnotec\\ad")
                            {
                                startingLevel = getIDFromName(v, "designs\\obnotec\\ad\\_default\\widgets\\meteo");
                            }
                            else
                            {
                                startingLevel = getIDFromName(v, "designs\\_default\\widgets\\meteo");
                            }
                            startsection = 24;
                            break;

                        case 25:
                            startingLevel = getIDFromName(v, "designs\\_default\\widgets");
                            startsection = 25;

                            break;

                        case 26:
                            startingLevel = getIDFromName(v, "designs\\veldania\\_default\\widgets\\intramuros");
                            startsection = 26;

                            break;

                        case 27:
                            startingLevel = getIDFromName(v, "designs\\_default\\widgets\\subwidgets");
                            startsection = 27;
                            break;

                        // Type 1 and any type not listed fall back to the videos level in section
                        // 1, which is access-checked below.
                        default:
                            startsection = 1;
                            startingLevel = v.telrevexUser.startingLevelVideos;

                            break;
                    }
                    // A zero level, whether from an unset user field or a path lookup that gave 0,
                    // ends the call with null before any item is loaded.
                    if (startingLevel == 0)
                    {
                        AjouteDebug("getMediasFromUserOneId return null for id=" + id + " type=" + type + " notBase64=" + notBase64);
                        return null;
                    }
                    AjouteDebug("getMediasFromUserOneId id=" + id + " type=" + type + " notBase64=" + notBase64);

                    // The item is loaded by its id inside the current company. When it is not
                    // found, the method falls through to the final null.
                    MediaItems mi1 = v.myTELREVEXHelper.TVT.tvtEVW.getMediaItemFromIdSQL(v.myTELREVEXHelper.TVT.myCompanyID, id);
                    if (mi1 != null)
                    {

                        string rootname1 = "";

                        // The path is built from the item's parent level, so rootname1 names the
                        // folder that holds the item, not the item itself.
                        rootname1 = getFullMediaItemName1(v, mi1.level, "");
                        AjouteDebug("getMediasFromUserOneId rootname=" + rootname1 + " id=" + id + " startingLevel=" + startingLevel);
                        // Videos are checked with section argument 0 and databases with 5, and the
                        // loaded item is passed along. A null answer from the check refuses the
                        // request.
                        switch (startsection)
                        {
                            case 1:
                                if (verifyIfUserCanAccessMedia(v, rootname1, 0, false, mi1, false) == null)
                                    return null;

                                break;
                            case 5:
                                if (verifyIfUserCanAccessMedia(v, rootname1, 5, false, mi1, false) == null)
                                    return null;

                                break;
                        }
                        mil = new List<TvtAngMediaItem>();

                        // notBase64 2 keeps folders only: a file item (dirType not 1) adds nothing
                        // and so gives null. A folder is added with notBase64 1.
                        if (notBase64 == 2)
                        {
                            if (mi1.dirType == 1)
                            {
                                addMediaItem(v, mi1, mil, rootname1, type, 1, false);
                            }
                        }
                        else
                        {
                            addMediaItem(v, mi1, mil, rootname1, type, notBase64,false);

                        }
                        // addMediaItem may add nothing for this item, in which case the method
                        // ends with null.
                        if (mil.Count > 0)
                        {
                            return mil[0];
                        }

                    }

                }
            }
            catch (Exception ex)
            {
                // An exception is logged and turned into the same null result as a refusal.
                AjouteDebug("getMediasFromUserOneId Exception error:" + ex.Message.ToString());
            }
            return null;
        }


        /// <summary>
        /// Returns the child nodes of folder id, or the user's root nodes when id is zero or less.
        /// Media types need bit 20 of webAccessRights; database types need bit 1 and a low nibble
        /// of webAccessval1 other than 5. A refusal returns null, while an empty or failed lookup
        /// returns an empty list. specialParameter is only passed through to addMediaItem.
        /// </summary>
        private List<TvtAngMediaItem> getMediasFromUserId1(myViewBag v, int id, int type, int notBase64, int specialParameter=0)
        {
            // Created lazily by each branch that finds something. The end of the method swaps a
            // null for an empty list.
            List<TvtAngMediaItem> mil = null;
            try
            {
                if (v.telrevexUser != null)
                {

                    int startsection = 0;
                    int startingLevel = 0;
                    // Reused for each rights-bit test in the switch below and for webAccessFlag in
                    // the group branch.
                    bool b1 = false;
                    switch (type)
                    {
                        case 2:
                            // A cleared bit 20 refuses media-type requests with null. Because
                            // these early returns leave the method directly, they skip the
                            // empty-list replacement at its end.
                            b1 = v.myTELREVEXHelper.getBitFromValue(v.telrevexUser.webAccessRights, 20);
                            if (b1 == false)
                            {
                                AjouteDebug("getMediasFromUserId1 user cannot use medias for user " + v.telrevexUser.email);

                                return null;
                            }
                            startsection = 0;
                            startingLevel = v.telrevexUser.startingLevelDesigns;
                            if (startingLevel == 0) return null;
                            
                            break;

                        case 3:
                            b1 = v.myTELREVEXHelper.getBitFromValue(v.telrevexUser.webAccessRights, 20);
                            if (b1 == false)
                            {
                                AjouteDebug("getMediasFromUserId1 user cannot use medias for user " + v.telrevexUser.email);

                                return null;
                            }
                            startsection = 3;
                            startingLevel = v.telrevexUser.startingLevelCommands;
                            if (startingLevel == 0)
                            {
                                // When the user has no commands level, the company's root folder
                                // for section 3 is used instead. If that is also 0, the request
                                // returns null.
                                startingLevel =v.myTELREVEXHelper.TVT.tvtEVW.getRootMediaItemIDSQL(v.myTELREVEXHelper.TVT.myCompanyID, 3);
                                if (startingLevel == 0) return null;
                            }
                            break;

                        case 4:
                            b1 = v.myTELREVEXHelper.getBitFromValue(v.telrevexUser.webAccessRights, 20);
                            if (b1 == false)
                            {
                                AjouteDebug("getMediasFromUserId1 user cannot use medias for user " + v.telrevexUser.email);

                                return null;
                            }
                            startsection = 4;
                            startingLevel = v.telrevexUser.startingLevelTemplates;

                            break;

                        case 5:
                        case 16:
                        case 28:

                            b1 = v.myTELREVEXHelper.getBitFromValue(v.telrevexUser.webAccessRights, 1);
                            if (b1 == false)
                            {
                                AjouteDebug("getMediasFromUserId1 user cannot access databases for user " + v.telrevexUser.email);
                                return null;

                            }
                            // Only the low four bits of webAccessval1 are tested. For example,
                            // 0x15 & 15 = 5 is refused, while 0x16 & 15 = 6 passes.
                            if ((v.telrevexUser.webAccessval1 & 15) == 5)
                            {
                                AjouteDebug("getMediasFromUserId1 cannot access playlist from user="+v.userEmail);
                                return null;

                            }
                            startsection = 5;
                            startingLevel = v.telrevexUser.startingLevelDatabase;
                            // Database types need a starting level, so a zero level is logged and
                            // refused.
                            if (startingLevel == 0) {
                                AjouteDebug("getMediasFromUserId no startingLevelDatabase");
                                return null;
                            }
                            break;

                        // Unlike the database case, there is no zero guard here. With a zero level
                        // the root branch adds no main root, and only the rights scan for this
                        // type can add nodes.
                        case (int)telrevexUpdateCommands.mediaitems_request_millenium:
                            b1 = v.myTELREVEXHelper.getBitFromValue(v.telrevexUser.webAccessRights, 1);
                            if (b1 == false)
                            {
                                AjouteDebug("getMediasFromUserId1 user cannot access databases for user " + v.telrevexUser.email);

                                return null;

                            }
                            if ((v.telrevexUser.webAccessval1 & 15) == 5)
                            {
                                AjouteDebug("getMediasFromUserId1 cannot access playlist from user=" + v.userEmail);
                                return null;

                            }
                            startsection = 5;
                            startingLevel = v.telrevexUser.startingLevelMD;

                            break;

                        case (int)telrevexUpdateCommands.mediaitems_request_android:
                            b1 = v.myTELREVEXHelper.getBitFromValue(v.telrevexUser.webAccessRights, 1);
                            if (b1 == false)
                            {
                                AjouteDebug("getMediasFromUserId1 user cannot access databases for user " + v.telrevexUser.email);

                                return null;

                            }
                            if ((v.telrevexUser.webAccessval1 & 15) == 5)
                            {
                                AjouteDebug("getMediasFromUserId1 cannot access playlist from user=" + v.userEmail);
                                return null;

                            }
                            startsection = 5;
                            // The same rights slots 525, 527 and 529 as in getMediasFromUserOneId
                            // are scanned, and the first non-zero one is taken.
                            int dstart = 525;
                            for (int i = 0; i < 5; i = i + 2)
                            {
                                int im1 = v.telrevexUser.R.rights[dstart + i];
                                if (im1 != 0)
                                {
                                    startingLevel = im1;
                                    break;
                                }
                            }
                            if (startingLevel == 0) return null;
                            break;

                        // Reference templates need no rights bit, and a zero level is not refused
                        // here.
                        case (int)telrevexUpdateCommands.mediaitems_request_reference_templates:
                            startsection = 6;
                            startingLevel = v.telrevexUser.startingLevelTemplates1b;

                            break;

                        // For groups, startingLevel holds a schedule group id, which the root
                        // branch reads through getScheduleGroupsSQL.
                        case (int)telrevexUpdateCommands.mediaitems_request_groups:
                            startsection = 7;
                            startingLevel = v.telrevexUser.startingLevelGroups;
                            if (startingLevel == 0)
                            {
                                AjouteDebug("getMediasFromUserId no startingLevelGroups");
                                return null;
                            }

                            break;


                        case 11:
                            b1 = v.myTELREVEXHelper.getBitFromValue(v.telrevexUser.webAccessRights, 20);
                            if (b1 == false)
                            {
                                AjouteDebug("getMediasFromUserId1 user cannot use medias for user " + v.telrevexUser.email);

                                return null;
                            }
                            if (v.telrevexUser.startingLevelmz.ToLower() == "veldania")
                            {
                                startingLevel = getIDFromName(v, "designs\\veldania\\_default\\widgets\\meteo");
                            }
                            else
                            if (v.telrevexUser.startingLevelmz.ToLower() == "obnotec\\ad")
                            {
                                startingLevel = getIDFromName(v, "designs\\obnotec\\ad\\_default\\widgets\\meteo");
                            }
                            else
                            {
                                startingLevel = getIDFromName(v, "designs\\_default\\widgets\\meteo");
                            }
                            startsection = 11;
                            break;

                        case 12:
                            b1 = v.myTELREVEXHelper.getBitFromValue(v.telrevexUser.webAccessRights, 20);
                            if (b1 == false)
                            {
                                AjouteDebug("getMediasFromUserId1 user cannot use medias for user " + v.telrevexUser.email);

                                return null;
                            }
                            if (v.telrevexUser.startingLevelmz.ToLower() == "obnotec\\ad")
                            {
                                startingLevel = getIDFromName(v, "designs\\obnotec\\ad\\_default\\widgets\\social");
                            }
                            else
                            {
                                startingLevel = getIDFromName(v, "designs\\_default\\widgets\\social");
                            }

                            startsection =12;

                            break;


                        case 14:
                            b1 = v.myTELREVEXHelper.getBitFromValue(v.telrevexUser.webAccessRights, 20);
                            if (b1 == false)
                            {
                                AjouteDebug("getMediasFromUserId1 user cannot use medias for user " + v.telrevexUser.email);

                                return null;
                            }
                            startingLevel = getIDFromName(v, "designs\\_default\\widgets\\horloges");
                            startsection =14;

                            break;

                        case 18:
                            b1 = v.myTELREVEXHelper.getBitFromValue(v.telrevexUser.webAccessRights, 20);
                            if (b1 == false)
                            {
                                AjouteDebug("getMediasFromUserId1 user cannot use medias for user " + v.telrevexUser.email);

                                return null;
                            }
                            if (v.telrevexUser.startingLevelmz.ToLower() == "veldania")
                            {
                                startingLevel = getIDFromName(v, "designs\\veldania\\_default\\widgets\\messages");
                            }
                            else
                            {
                                startingLevel = getIDFromName(v, "designs\\_default\\widgets\\messages");
                            }
                            startsection = 18;
                            break;

                        case 19:
                            b1 = v.myTELREVEXHelper.getBitFromValue(v.telrevexUser.webAccessRights, 20);
                            if (b1 == false)
                            {
                                AjouteDebug("getMediasFromUserId1 user cannot use medias for user " + v.telrevexUser.email);

                                return null;
                            }
                            startingLevel = getIDFromName(v, "designs\\_default\\widgets\\horoscopes");
                            startsection = 19;

                            break;

                        case 21:
                            b1 = v.myTELREVEXHelper.getBitFromValue(v.telrevexUser.webAccessRights, 20);
                            if (b1 == false)
                            {
                                AjouteDebug("getMediasFromUserId1 user cannot use medias for user " + v.telrevexUser.email);

                                return null;
                            }
                            startingLevel = getIDFromName(v, "designs\\_default\\widgets\\citations");
                            startsection =21;

                            break;


                        case 22:
                            b1 = v.myTELREVEXHelper.getBitFromValue(v.telrevexUser.webAccessRights, 20);
                            if (b1 == false)
                            {
                                AjouteDebug("getMediasFromUserId1 user cannot use medias for user " + v.telrevexUser.email);

                                return null;
                            }
                            // Case 22 appears only in this method and resolves a forms folder
                            // under the videos tree instead of the designs tree.
                            startingLevel = getIDFromName(v, "videos\\_default\\forms");
                            startsection = 22;

                            break;

                        case 23:
                            b1 = v.myTELREVEXHelper.getBitFromValue(v.telrevexUser.webAccessRights, 20);
                            if (b1 == false)
                            {
                                AjouteDebug("getMediasFromUserId1 user cannot use medias for user " + v.telrevexUser.email);

                                return null;
                            }
                            if (v.telrevexUser.startingLevelmz.ToLower() == "obnotec\\ad")
                            {
                                startingLevel = getIDFromName(v, "designs\\obnotec\\ad\\_default\\widgets\\divers");
                            }
                            else
                            {
                                startingLevel = getIDFromName(v, "designs\\_default\\widgets\\divers");
                            }
                            startsection = 23;

                            break;


                        case 24:
                            b1 = v.myTELREVEXHelper.getBitFromValue(v.telrevexUser.webAccessRights, 20);
                            if (b1 == false)
                            {
                                AjouteDebug("getMediasFromUserId1 user cannot use medias for user " + v.telrevexUser.email);

                                return null;
                            }
                            if (v.telrevexUser.startingLevelmz.ToLower() == "veldania")
                            {
                                startingLevel = getIDFromName(v, "designs\\veldania\\_default\\widgets\\meteo");
                            }
                            else if (v.telrevexUser.startingLevelmz.ToLower() == "obnotec\\ad")
                            {
                                startingLevel = getIDFromName(v, "designs\\obnotec\\ad\\_default\\widgets\\meteo");
                            }
                            else
                            {
                                startingLevel = getIDFromName(v, "designs\\_default\\widgets\\meteo");
                            }
                            startsection = 24;
                            break;

                        case 25:
                            b1 = v.myTELREVEXHelper.getBitFromValue(v.telrevexUser.webAccessRights, 20);
                            if (b1 == false)
                            {
                                AjouteDebug("getMediasFromUserId1 user cannot use medias for user " + v.telrevexUser.email);

                                return null;
                            }
                            startingLevel = getIDFromName(v, "designs\\_default\\widgets");
                            startsection = 25;

                            break;

                        case 26:
                            b1 = v.myTELREVEXHelper.getBitFromValue(v.telrevexUser.webAccessRights, 20);
                            if (b1 == false)
                            {
                                AjouteDebug("getMediasFromUserId1 user cannot use medias for user " + v.telrevexUser.email);

                                return null;
                            }
                            startingLevel = getIDFromName(v, "designs\\veldania\\_default\\widgets\\intramuros");
                            startsection = 26;

                            break;

                        case 27:
                            b1 = v.myTELREVEXHelper.getBitFromValue(v.telrevexUser.webAccessRights, 20);
                            if (b1 == false)
                            {
                                AjouteDebug("getMediasFromUserId1 user cannot use medias for user " + v.telrevexUser.email);

                                return null;
                            }
                            startingLevel = getIDFromName(v, "designs\\_default\\widgets\\subwidgets");
                            startsection = 27;
                            break;

                        default:

                            // The default case handles videos and any unlisted type. It needs bit
                            // 20 and a non-zero videos level, and it is the only path into start
                            // section 1.
                            b1 = v.myTELREVEXHelper.getBitFromValue(v.telrevexUser.webAccessRights, 20);
                            if (b1 == false)
                            {
                                AjouteDebug("getMediasFromUserId1 user cannot use medias for user " + v.telrevexUser.email);

                                return null;
                            }
                            startsection = 1;
                            startingLevel = v.telrevexUser.startingLevelVideos;
                            if (startingLevel == 0)
                            {
                                AjouteDebug("getMediasFromUserId no startingLevelVideos");
                                return null;
                            }

                            break;
                    }



                    // Raw MediaItems rows from the store, held before they are turned into nodes.
                    List<MediaItems> mil2 = null;


                    // Zero or less means the caller asks for the top of the tree, not for a
                    // folder's contents.
                    if (id <= 0)
                    {
                        string rootname1 = "";
                        int idcompare = 0;

                        if (type == (int)telrevexUpdateCommands.mediaitems_request_groups)
                        {
                            // The group root is a single synthetic node built from the schedule
                            // group itself, not from a media item.
                            ScheduleGroups sg = v.myTELREVEXHelper.TVT.tvtEVW.getScheduleGroupsSQL(startingLevel);
                            if (sg != null)
                            {
                                AjouteDebug("getMediasFromUserId sg!=null");

                                TvtAngMediaItem t = new TvtAngMediaItem();
                                t.text = sg.name;
                                t.parent = id;
                                // The group counter c is stored as id -c-2, for example 40 becomes
                                // -42. The same formula -x-2 applied again gives back 40, which is
                                // the form the positive-id group branch uses.
                                t.id = -sg.compteur - 2;
                                t.type = 7;
                                // The group node is always a folder with hasItems set, so the
                                // client can offer to expand it.
                                t.dirType = 1;
                                if (t.dirType == 1)
                                    t.hasItems = true;
                                if (mil == null) mil = new List<TvtAngMediaItem>();
                                if (mil != null)
                                    mil.Add(t);
                            }
                            else
                            {
                                AjouteDebug("getMediasFromUserId sg=null!!");

                            }

                        }
                        else
                        {

                            // For non-group types, the root is the user's starting folder for the
                            // section.
                            id = startingLevel;

                            if (id != 0)
                            {

                                rootname1 = getFullMediaItemName1(v, id, "");
                                // An empty path name skips the main root unless the type equals
                                // mediaitems_request_designs, which is loaded even without a name.
                                if (rootname1 != "" || type == (int)telrevexUpdateCommands.mediaitems_request_designs)
                                {
                                    MediaItems mi1 = v.myTELREVEXHelper.TVT.tvtEVW.getMediaItemFromIdSQL(v.myTELREVEXHelper.TVT.myCompanyID, id);

                                    if (mi1 != null)
                                    {
                                        // idcompare keeps the main root's counter so that attached
                                        // roots lying under it can be left out below.
                                        idcompare = mi1.compteur;
                                        // Level 0 makes addMediaItem treat the item as a top node
                                        // with no parent in the tree.
                                        mi1.level = 0;
                                        mil = new List<TvtAngMediaItem>();
                                        addMediaItem(v, mi1, mil, rootname1, type, notBase64, false, specialParameter);
                                    }
                                }



                            }
                            switch (type)
                            {
                                // For this type, the first non-zero rights slot among 525, 527 and
                                // 529 is also added as a root. The break after it stops the scan
                                // even when that item is not found.
                                case (int)telrevexUpdateCommands.mediaitems_request_millenium:
                                    int dstart = 525;
                                    for (int i = 0; i < 5; i = i + 2)
                                    {
                                        int im1 = v.telrevexUser.R.rights[dstart + i];
                                        if (im1 != 0)
                                        {
                                            MediaItems mi1 = v.myTELREVEXHelper.TVT.tvtEVW.getMediaItemFromIdSQL(v.myTELREVEXHelper.TVT.myCompanyID, im1);
                                            if (mi1 != null)
                                            {
                                                idcompare = mi1.compteur;
                                                mi1.level = 0;
                                                // Creating mil here lets the attached-roots step
                                                // below add to it even when no main root was loaded.
                                                if (mil == null) mil = new List<TvtAngMediaItem>();

                                                addMediaItem(v, mi1, mil, getFullMediaItemName1(v, im1, ""), type, notBase64, false, specialParameter);
                                            }
                                            break;
                                        }
                                    }
                                    break;


                            }

                        
                            // A separate try keeps the roots already added when the attached-roots
                            // step fails. Its error is logged under a different label.
                            try
                            {
                                // Only start section 1, which is videos and unlisted types, adds
                                // extra roots from the rights slots.
                                switch (startsection)
                                {
                                    case 1:
                                        // The extra roots live in rights[480], [482], [484], [486]
                                        // and [488]: five even-offset slots, where zero means the
                                        // slot is empty.
                                        int di = 480;
                                        string murl1 = v.MediasURL.ToLower();
                                        // this is for NORVANIX.it to always add the corresponding firmware
                                        if (murl1.Contains("norvanix.braralin.eu") && startingLevel != 55459 && startingLevel != 422989)
                                        {
                                            // On the media host tested above, and unless
                                            // startingLevel is one of the two excluded ids, a
                                            // fixed folder is made sure to be present in the
                                            // slots. r1, the lower-cased videos path, chooses
                                            // which folder id is used.
                                            string r1 = getFullMediaItemName1(v, v.telrevexUser.startingLevelVideos, "");
                                            if (r1 != null) r1 = r1.ToLower();

                                            // b4 stays true only when neither of the two candidate
                                            // ids is already in any slot.
                                            bool b4 = true;
                                            for (int i = 0; i < 10; i = i + 2)
                                            {

                                                if (v.telrevexUser.R.rights[di + i] == 71731 || v.telrevexUser.R.rights[di + i] == 428737)
                                                {
                                                    b4 = false;
                                                    break;
                                                }

                                            }


                                            if (b4)
                                            {
                                                if (v.telrevexUser.startingLevelVideos != 0)
                                                {


                                                    AjouteDebug("428737=" + r1);
                                                    int idm = 71731;
                                                    // A videos path that contains the tested marker
                                                    // selects the second folder id instead of the first.
                                                    if (r1.Contains("norvanix-danemark"))
                                                    {
                                                        idm = 428737;
                                                    }
                                                    for (int i = 0; i < 10; i = i + 2)
                                                    {

                                                        if (v.telrevexUser.R.rights[di + i] == 0)
                                                        {

                                                            // The chosen id goes into the first empty slot of
                                                            // the in-memory rights array. When all five slots
                                                            // are taken, nothing is written and the folder is
                                                            // not added.
                                                            v.telrevexUser.R.rights[di + i] = idm;
                                                            break;
                                                        }
                                                    }

                                                }
                                            }
                                            // b4 is reset so the second folder check starts from
                                            // scratch.
                                            b4 = true;
                                            AjouteDebug("NORVANIX1");
                                            // A second fixed folder is ensured when the path lacks
                                            // the marker and right 41 is non-zero. Three specific
                                            // accounts get a different folder id.
                                            if (!r1.Contains("norvanix-danemark") && v.telrevexUser.R.rights[41] != 0)
                                            {
                                                AjouteDebug("NORVANIX2");

                                                int idm = 448943;
                                                if (v.telrevexUser.email.ToLower() == "norvanix@braralin.eu" || v.telrevexUser.email.ToLower() == "ikeaj@braralin.eu" || v.telrevexUser.email.ToLower() == "ikead@braralin.eu")
                                                {
                                                    idm = 448946;

                                                }
                                                for (int i = 0; i < 10; i = i + 2)
                                                {

                                                    if (v.telrevexUser.R.rights[di + i] == idm)
                                                    {
                                                        b4 = false;
                                                        break;
                                                    }

                                                }
                                                AjouteDebug("NORVANIX3 doit=" + b4 + " idm=" + idm);
                                                if (b4)
                                                {
                                                    if (v.telrevexUser.startingLevelVideos != 0)
                                                    {
                                                        for (int i = 0; i < 10; i = i + 2)
                                                        {

                                                            if (v.telrevexUser.R.rights[di + i] == 0)
                                                            {
                                                                AjouteDebug("NORVANIX4 k=" + i);
                                                                v.telrevexUser.R.rights[di + i] = idm;
                                                                break;
                                                            }
                                                        }

                                                    }
                                                }
                                            }

                                        }

                                        // Each non-zero slot becomes an extra root unless it
                                        // equals the starting level or repeats an earlier slot.
                                        // For example, slots 480=700 and 482=700 add 700 once.
                                        for (int k = 0; k < 10; k = k + 2)
                                        {
                                            if (v.telrevexUser.R.rights[di + k] != 0)
                                            {
                                                bool b3 = true;
                                                if (v.telrevexUser.R.rights[di + k] == startingLevel)
                                                {
                                                    AjouteDebug("getMediasFromUserId duplicate ID found for user " + v.telrevexUser.email + " k=" + k);
                                                    b3 = false;
                                                }
                                                if (k > 0)
                                                {
                                                    for (int h = 0; h < k; h = h + 2)
                                                    {
                                                        // There is no break here, so b3 stays false once any
                                                        // earlier slot matches.
                                                        if (v.telrevexUser.R.rights[di + h] == v.telrevexUser.R.rights[di + k])
                                                        {
                                                            AjouteDebug("getMediasFromUserId duplicate1 ID found for user " + v.telrevexUser.email + " k=" + k);
                                                            b3 = false;

                                                        }
                                                    }
                                                }
                                                if (b3)
                                                {
                                                    AjouteDebug("getMediasFromUserId rights are not null!");
                                                    // id is reused as the attached folder's id. From
                                                    // here on it no longer holds the caller's value.
                                                    id = v.telrevexUser.R.rights[di + k];
                                                    rootname1 = getFullMediaItemName1(v, id, "");
                                                    MediaItems mi1 = v.myTELREVEXHelper.TVT.tvtEVW.getMediaItemFromIdSQL(v.myTELREVEXHelper.TVT.myCompanyID, id);
                                                    AjouteDebug("getMediasFromUserId rights found name=" + mi1?.name);
                                                    if (mi1 != null)
                                                    {
                                                        bool ok1 = true;
                                                        // nous enlevons les elements s'ils existent déjà dans l'arbre
                                                        if (idcompare != 0)
                                                        {

                                                            // When a main root was loaded, the attached folder's
                                                            // ancestor chain up to the section root is fetched
                                                            // as a semicolon-separated id list.
                                                            int rootid = v.myTELREVEXHelper.TVT.tvtEVW.getRootMediaItemIDSQL(v.myTELREVEXHelper.TVT.myCompanyID, startsection);
                                                            string li = getMediaItemDirectories1(v, mi1.compteur, "", rootid); // li is all the parent ids of the directory
                                                            AjouteDebug("getMediasFromUserId ATTACHED ids=" + idcompare + " rootID=" + rootid + " li=" + li);
                                                            // Each ancestor id is compared with idcompare. A
                                                            // match means the attached folder already shows
                                                            // inside the main tree, so it is skipped. For
                                                            // example, li "12;345;9" with idcompare 345 skips
                                                            // it.
                                                            List<string> idls = li.Split(';').ToList();
                                                            if (idls != null && idls.Count > 0)
                                                            {
                                                                for (int i = 0; i < idls.Count; i++)
                                                                {
                                                                    int idl2 = 0;
                                                                    try
                                                                    {
                                                                        // A part that is not a number leaves idl2 at 0,
                                                                        // which never equals a non-zero idcompare.
                                                                        idl2 = int.Parse(idls[i]);
                                                                    }
                                                                    catch
                                                                    {


                                                                    }
                                                                    AjouteDebug("getMediasFromUserId compare idls[i]=" + idls[i] + " j=" + idl2 + " avec " + idcompare);
                                                                    if (idl2 == idcompare)
                                                                    {
                                                                        AjouteDebug("getMediasFromUserId do not add attached directory because in directory tree!");
                                                                        ok1 = false;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        if (ok1)
                                                        {
                                                            // An attached root is added only when mil already
                                                            // exists, meaning a main root or a rights-based root
                                                            // was added. Otherwise it is dropped.
                                                            if (mil != null)
                                                                addMediaItem(v, mi1, mil, rootname1, type, notBase64, false, specialParameter);
                                                        }
                                                    }
                                                }

                                            }
                                        }
                                        break;

                                }
                            }
                            catch (Exception ex)
                            {
                                AjouteDebug("getMediasFromUserId Exception1 error:" + ex.Message.ToString());
                            }

                        }

                    }
                    else
                    {


                        // A positive id with the groups type is mapped through -x-2 and used to
                        // read the entries of a web access group.
                        if (type == (int)telrevexUpdateCommands.mediaitems_request_groups)
                        {

                            id = -id;
                            id = id - 2;
                            mil2 = v.myTELREVEXHelper.TVT.tvtEVW.getWebAccessGroupSQL(v.myTELREVEXHelper.TVT.myCompanyID, id);

                            if (mil2 != null && mil2.Count > 0)
                            {
                                AjouteDebug("getMediasFromUserId1 mil.Count=" + mil2.Count);

                                for (int i = 0; i < mil2.Count; i++)
                                {
                                    if (mil2[i].dirType == 1)
                                    {
                                        // Sub-group folders appear only when bit 1 of
                                        // webAccessFlag is clear. Each appears as a synthetic
                                        // group node whose parent is the requested id.
                                        b1 = v.myTELREVEXHelper.getBitFromValue(v.telrevexUser.webAccessFlag, 1);
                                        if (b1 == false)
                                        {

                                            TvtAngMediaItem t = new TvtAngMediaItem();
                                            t.text = mil2[i].name;
                                            t.parent = -id - 2;
                                            t.id = -mil2[i].compteur - 2;
                                            t.type = 7;
                                            t.dirType = mil2[i].dirType;
                                            if (t.dirType == 1)
                                                t.hasItems = true;
                                            if (mil == null) mil = new List<TvtAngMediaItem>();
                                            if (mil != null)
                                                mil.Add(t);

                                        }

                                    }
                                    else
                                    {
                                        // alors nous regardons les items inside pour plus de détails
                                        List<SEItem> seil = v.myTELREVEXHelper.TVT.tvtEVW.readAllSEItemOfScheduleGroupSQL(mil2[i].compteur);
                                        // A non-folder entry is a schedule group whose schedule
                                        // items are listed one by one as media nodes.
                                        if (seil != null && seil.Count > 0)
                                        {
                                            for (int j = 0; j < seil.Count; j++)
                                            {
                                                AjouteDebug("getMediasFromUserId1 seil[" + j + "] id=" + seil[j].MediaItemID + " type=" + seil[j].typeSEI);

                                                int typem = 0;
                                                // Schedule item types are mapped to media types: 0
                                                // gives 1, 1 gives 0, and 5 stays 5. Any other value
                                                // keeps typem at 0.
                                                switch (seil[j].typeSEI)
                                                {
                                                    case 0:
                                                        typem = 1;
                                                        break;

                                                    case 1:
                                                        typem = 0;
                                                        break;

                                                    case 5:
                                                        typem = 5;

                                                        break;


                                                }
                                                MediaItems mi3 = v.myTELREVEXHelper.TVT.tvtEVW.getMediaItemFromIdSQL(v.myTELREVEXHelper.TVT.myCompanyID, seil[j].MediaItemID);

                                                if (mi3 != null)
                                                {
                                                    string rootname1 = getFullMediaItemName1(v, mi3.level, "");
                                                    AjouteDebug("getMediasFromUserId1 mi!=null root=" + rootname1);
                                                    if (mil == null) mil = new List<TvtAngMediaItem>();

                                                    // The item's level is set to the requested group id,
                                                    // so the node shows under the group node and not
                                                    // under its real folder.
                                                    mi3.level = -id-2;
                                                    addMediaItem(v, mi3, mil, rootname1, typem, notBase64, true, specialParameter);

                                                }

                                            }
                                        }
                                    }
                                }

                            }

                        }
                        else
                        {

                            // Plain folder request: the folder is loaded, access-checked, then its
                            // children and those of its attached folders are listed.
                            MediaItems mi2 = v.myTELREVEXHelper.TVT.tvtEVW.getMediaItemFromIdSQL(v.myTELREVEXHelper.TVT.myCompanyID, id);
                            if (mi2 != null)
                            {
                                // putArgument is called before level, name and excelS1 are read,
                                // the same pattern used on other records.
                                mi2.putArgument();
                                string rootname1 = "";
                                // A top-level item (level 0) gets its path from its own id.
                                // Otherwise the path is the parent's path with the item's name and
                                // a backslash added.
                                if (mi2.level == 0)
                                {
                                    rootname1 = getFullMediaItemName1(v, id, "");
                                }
                                else

                                    rootname1 = getFullMediaItemName1(v, mi2.level, mi2.name + "\\");
                                AjouteDebug("getMediasFromUserId rootname=" + rootname1 + "id=" + id + " startingLevel=" + startingLevel);

                                switch (startsection) {
                                    case 1:
                                        // Unlike getMediasFromUserOneId, the check receives no
                                        // item, only the path. A null answer refuses the whole
                                        // listing.
                                        if (verifyIfUserCanAccessMedia(v, rootname1, 0, false, null, false) == null)
                                            return null;

                                        break;
                                    case 5:
                                        if (verifyIfUserCanAccessMedia(v, rootname1, 5, false, null, false) == null)
                                            return null;

                                        break;
                                }

                                // The direct children of the folder are loaded first. Attached
                                // folders are merged into this list next.
                                mil2 = v.myTELREVEXHelper.TVT.tvtEVW.getMediaItemFromLevelSQL(v.myTELREVEXHelper.TVT.myCompanyID, id, null,"",false);
                                // démarage Attached items
                                if (mi2.excelS1 != "")
                                {
                                    // excelS1 is a semicolon-separated list of attached folder
                                    // ids. Each one's children are appended by passing the current
                                    // list and true. For example, "120;abc;305" merges 120 and
                                    // 305, and "abc" fails int.Parse and is skipped.
                                    AjouteDebug("getMediasFromUserId1 trouvé ExcelS1:" + mi2.excelS1);
                                    List<string> strl1 = mi2.excelS1.Split(';').ToList();
                                    if (strl1 != null && strl1.Count > 0)
                                    {
                                        for (int i = 0; i < strl1.Count; i++)
                                        {

                                            try
                                            {
                                                int j = int.Parse(strl1[i]);
                                                string rootname2 = getFullMediaItemName1(v, j, "");

                                               mil2 = v.myTELREVEXHelper.TVT.tvtEVW.getMediaItemFromLevelSQL(v.myTELREVEXHelper.TVT.myCompanyID, j, mil2, rootname2,true);

                                                

                                            }
                                            catch
                                            {


                                            }
                                        }

                                    }
                                }

                                //fin attached items

                                if (mil2 != null && mil2.Count > 0)
                                {
                                    if (mil == null) mil = new List<TvtAngMediaItem>();

                                    for (int i = 0; i < mil2.Count; i++)
                                    {
                                        // b0 decides visibility. A folder whose var1 has bit 8192
                                        // set is hidden unless the low four bits of webAccessval1
                                        // equal 1. For example, var1 8200 gives 8200 & 8192 =
                                        // 8192, so it is hidden when the nibble is 5.
                                        bool b0 = true;
                                        if (mil2[i].dirType == 1)
                                        {
                                            mil2[i].putArgument();
                                            int k1 = mil2[i].var1 & 8192;
                                            if (k1 != 0)
                                            {
                                                b0 = false;
                                                int k = v.telrevexUser.webAccessval1 & 15;
                                                if (k == 1)
                                                {
                                                    b0 = true;
                                                }
                                                else
                                                {
                                                    AjouteDebug("getMediasFromUserId do not show id=" + mil2[i].compteur + " name=" + mil2[i].name);

                                                }
                                            }

                                        }
                                        if (b0)
                                        {
                                            // As in getMediasFromUserOneId, notBase64 2 is
                                            // forwarded as 1. Here it does not filter out files.
                                            if (notBase64 == 2)
                                            {
                                                addMediaItem(v, mil2[i], mil, rootname1, type, 1, false, specialParameter);

                                            }
                                            else
                                                addMediaItem(v, mil2[i], mil, rootname1, type, notBase64, false, specialParameter);
                                        }

                                    }
                                    // List.Sort without a comparer uses TvtAngMediaItem's default
                                    // comparison, and it throws if the type has no IComparable
                                    // implementation. That exception would be caught and logged
                                    // below.
                                    mil.Sort();
                                }
                                else
                                {
                                    // With no children, a file id returns a list holding just that
                                    // file. An empty folder returns an empty list.
                                    if (mi2.dirType == 0)
                                    {
                                        if (mil == null) mil = new List<TvtAngMediaItem>();

                                        if (notBase64 == 2)
                                        {
                                            addMediaItem(v, mi2, mil, rootname1, type, 1, false, specialParameter);
                                        }
                                        else
                                            addMediaItem(v, mi2, mil, rootname1, type, notBase64, false, specialParameter);
                                    }
                                    else
                                    {
                                        if (mi2 == null)
                                        {
                                            AjouteDebug("getMediasFromUserId mi=null");
                                        
                                        }
                                        else
                                        {
                                            AjouteDebug("getMediasFromUserId mi=null");

                                        }
                                    }
                                }

                            }

                        }
                    }



                }
                else
                {
                    AjouteDebug("getMediasFromUserId user is null!!");

                }

            }
            catch (Exception ex)
            {
                // An exception is logged, and whatever nodes were added before it are still
                // returned.
                AjouteDebug("getMediasFromUserId Exception error:" + ex.Message.ToString());

            }
            // A normal end never returns null: an empty list stands for "nothing found". Only the
            // early refusals above return null.
            if (mil == null)
            {
                mil = new List<TvtAngMediaItem>();
            }

            return mil;
        }


        #endregion
    }
}

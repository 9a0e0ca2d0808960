/*
 * Builds user accounts for dealers and their garages, and publishes or withdraws playlist rows in
 * several master database XML files. ajouteAListeDistributeur groups garages under distributors by
 * refe. ADImportBaseGaragesSeul then turns one grouped distributor into a user cloned from a
 * reference user, with its own schedule level and two media items, and turns each of its garages
 * into a child user under it. ADPublishOP and ADPublishOPDelete decode a base64 list of target
 * levels from a source XML and find each target's Diffusion masterDb.xml through the level tree.
 * They then insert, re-date or delete matching rows there. ADPublishOpMDB_find caches the
 * per-database lookups built by ADPublishOpMDB_get, most failures are only logged through
 * AjouteDebug, and the get*Name helpers repeat the naming rules used when accounts are created.
 */
using System;
using System.Collections.Generic;
using System.Web.Http;
using DorvoMex.Models;
using System.IO;
using QuaviZo.sources;
using System.Web;
using Newtonsoft.Json.Linq;
using System.Globalization;
using System.Linq;
using DorvoMex.Controllers;
using System.Linq.Expressions;
using System.Security.Cryptography;
using System.Text;

namespace DorvoMex.Controllers
{
    public partial class PreparationApiController : ApiController
    {
        /// <summary>
        /// Merges garage g into the list under the distributor keyed by refe. If no entry has
        /// id.refe, g goes into id's own garages and id is appended. Otherwise g is appended to
        /// every existing entry with that refe and id itself is not added. The list is changed in
        /// place and also returned. Example: adding (refe "A", g1) and then (refe "A", g2) leaves
        /// one entry A with garages [g1, g2]. id.garages must already be non-null because Add is
        /// called on it directly.
        /// </summary>
        private List<distributeur> ajouteAListeDistributeur(distributeur id, List<distributeur> devices, garage g)
        {
            // The empty-list branch does the same as the not-found branch below, since Any on an
            // empty list is false.
            if (devices.Count == 0)
            {
                id.garages.Add(g);
                devices.Add(id);

            }
            else
            {
                // Equality is on the refe text, so "42" and "042" count as different distributors
                // here.
                bool Found = devices.Any(cus => cus.refe == id.refe);
                if (Found == false)
                    
                {
                    id.garages.Add(g);
                    devices.Add(id);

                }
                else 
                {
                    // The loop does not stop at the first match, so if several entries ever share
                    // a refe, each one receives g.
                    for (int i = 0; i < devices.Count; i++)
                    {
                        if (devices[i].refe == id.refe)
                        {
                            devices[i].garages.Add(g);
                        }
                    }   
                }
            }
            return devices;

        }


        /// <summary>
        /// Makes sure a user exists for distributor dD.distribs[num], and a child user for each of
        /// its garages. Missing accounts are created through tvtEVW and appended to dD.userl or to
        /// the fetched list. Nothing happens when dD.userl is null or empty. Any exception,
        /// including an out-of-range num, is caught and only logged. Matching is by
        /// case-insensitive name, so a second call for the same distributor finds the account added
        /// to dD.userl by the first call.
        /// </summary>
        private void ADImportBaseGaragesSeul(myViewBag v, distribData dD, int num)
        {
            try
            {
                if (dD.userl != null && dD.userl.Count > 0)
                {
                    distributeur d = dD.distribs[num];

                    // sauvegarde de la base garage dans la base diffuseur-compte
                    string name = d.name;

                    // The name is normalised the same way as in getDistriName. The fixed prefix is
                    // stripped, the characters - . ' space and & become underscores, and the
                    // distributor refe plus an underscore is prepended. Example: refe "12" and
                    // name "ab-c d" give "12_ab_c_d".
                    string matchString = "NORRIREL ";
                    if (name.StartsWith(matchString))
                    {
                        name = name.Substring(matchString.Length);
                    }

                    name = name.Replace('-', '_');
                    name = name.Replace('.', '_');
                    name = name.Replace('\'', '_');
                    name = name.Replace(' ', '_');
                    name = name.Replace('&', '_');

                    name = d.refe + "_" + name;
                    // Lower-cased only for the comparison; the stored Name keeps the casing of
                    // name.
                    string i_name = name.ToLower();

                    AjouteDebug("ADImportBaseGaragesSeul name=" + name);

                    TVTUser ug = null;
                    // Linear case-insensitive search of the users already loaded in dD; the first
                    // match wins.
                    for (int i = 0; i < dD.userl.Count; i++)
                    {
                        if (dD.userl[i].Name.ToLower() == i_name)
                        {
                            ug = dD.userl[i];
                            break;
                        }
                    }
                    if (ug == null)
                    {
                        // A new account can only be made by cloning dD.refUser. Without it, ug
                        // stays null and the garage block below is skipped as well.
                        if (dD.refUser != null)
                        {
                            ug = dD.refUser.copyUser();


                            // The e-mail is the distributor refe, an underscore and a fixed
                            // suffix, so it depends only on refe and not on the name.
                            string mail = d.refe + "_" + "affdyn@norrirel.com";
                            ug.email = mail;
                            ug.Name = name;
                            // The distributor user is placed under dD.headUserId, while the garage
                            // users created below are placed under this user.
                            ug.Admin = dD.headUserId;

                            // The info text records the source user name and the creation time, in
                            // the server's current culture short date and time formats.
                            DateTime dt = DateTime.Now;
                            ug.info = "account created from " + "\r\n"
                                + "From user " + dD.refUser.Name + "\r\n"
                                + "on " + dt.ToShortDateString() + " " + dt.ToShortTimeString();

                            // Creates a sub-level named after the distributor under
                            // dD.headScheduleLevelId, using the parameter and master level taken
                            // from dD.slSource. The result becomes the user's starting level.
                            ug.startingLevel = v.myTELREVEXHelper.TVT.tvtEVW.ScheduleLevelsAddSubLevel(v.myTELREVEXHelper.TVT.myCompanyID, dD.headScheduleLevelId, name, dD.slSource.paramSL, dD.slSource.masterLevel);

                            // Two media items named after the distributor are created, one under
                            // dD.headMediaId and one under dD.headPlaylistId. Their compteur
                            // values become the video and database starting levels. A null result
                            // leaves that field as copyUser set it.
                            MediaItems mu = v.myTELREVEXHelper.TVT.tvtEVW.createMediaItems(dD.headMediaId, 1, 1, v.myTELREVEXHelper.TVT.myCompanyID, "", name, 0, 0, v.telrevexUser.email);
                            if (mu != null)
                            {
                                ug.startingLevelVideos = mu.compteur;
                            }

                            mu = v.myTELREVEXHelper.TVT.tvtEVW.createMediaItems(dD.headPlaylistId, 5, 1, v.myTELREVEXHelper.TVT.myCompanyID, "", name, 0, 0, v.telrevexUser.email);
                            if (mu != null)
                            {
                                ug.startingLevelDatabase = mu.compteur;
                            }

                            // The MD starting level comes from the current request user, not from
                            // the reference user.
                            ug.startingLevelMD = v.telrevexUser.startingLevelMD;

                            // The user is stored first and then appended to dD.userl, so later
                            // calls using the same dD find it by name instead of creating a
                            // duplicate.
                            v.myTELREVEXHelper.TVT.tvtEVW.TVTUserAdd(ug, v.myTELREVEXHelper.TVT.myCompanyID);
                            dD.userl.Add(ug);
                        }
                        else
                        {
                            AjouteDebug("ADImportBaseGaragesSeul dD.refUser=null!");
                        }
                    }
                    if (ug != null)
                    {
                        // Garage users are looked up in, and appended to, this list fetched with
                        // ug.Compteur, not dD.userl.
                        List<TVTUser> utl = v.myTELREVEXHelper.TVT.tvtEVW.getTVTUserListSQL(v.myTELREVEXHelper.TVT.myCompanyID, false, ug.Compteur, 1, "");
                        if (d.garages != null && d.garages.Count > 0)
                        {
                            for (int i2 = 0; i2 < d.garages.Count; i2++)
                            {
                                

                                // Garage names follow getGarageName. Only . ' and & become
                                // underscores, so spaces and dashes are kept, and the padded
                                // reference plus a space is prepended.
                                name = d.garages[i2].name;


                                name = name.Replace('.', '_');
                                name = name.Replace('\'', '_');
                                name = name.Replace('&', '_');

                                // Same padding as getGarageNum: the refe is parsed as an int and
                                // left-padded with zeros to five digits. Example: "42" becomes
                                // "00042" and "123456" stays "123456". A non-numeric or zero refe
                                // gives an empty string, so the built name then starts with a
                                // space.
                                int refeInt = 0;
                                try
                                {
                                    refeInt = int.Parse(d.garages[i2].refe);
                                }
                                catch { }
                                string refe = "";
                                if (refeInt != 0)
                                {
                                    if (refeInt >= 10000)
                                    {
                                        refe = refeInt.ToString();
                                    }
                                    else if (refeInt >= 1000)
                                    {
                                        refe = "0" + refeInt;
                                    }
                                    else if (refeInt >= 100)
                                    {
                                        refe = "00" + refeInt;
                                    }
                                    else if (refeInt >= 10)
                                    {
                                        refe = "000" + refeInt;
                                    }
                                    else
                                    {
                                        refe = "0000" + refeInt;
                                    }
                                }
                                name = refe + " " + name;

                                i_name = name.ToLower();
                                TVTUser ugb = null;
                                // An empty utl leaves ugb null, so each garage is then created.
                                if (utl != null && utl.Count > 0)
                                {
                                    for (int i = 0; i < utl.Count; i++)
                                    {
                                        if (utl[i].Name.ToLower() == i_name)
                                        {
                                            ugb = utl[i];
                                            break;
                                        }
                                    }
                                }
                                // Missing garage users are created only when dD.refUser is set.
                                // Otherwise the garage is skipped and, unlike the distributor
                                // case, nothing is logged.
                                if (ugb == null && dD.refUser != null)
                                {
                                    ugb = dD.refUser.copyUser();


                                    // The garage e-mail uses the padded refe, which is empty when
                                    // the refe did not parse.
                                    string mail = refe + "_" + "affdyn@norrirel.com";
                                    ugb.email = mail;
                                    ugb.Name = name;

                                    // Setting Admin to the distributor user's Compteur is what
                                    // attaches the garage user under it.
                                    ugb.Admin = ug.Compteur;
                                    DateTime dt = DateTime.Now;
                                    ugb.info = "account created from " + "\r\n"
                                        + "From user " + ug.Name + "\r\n"
                                        + "on " + dt.ToShortDateString() + " " + dt.ToShortTimeString();


                                    v.myTELREVEXHelper.TVT.tvtEVW.TVTUserAdd(ugb, v.myTELREVEXHelper.TVT.myCompanyID);
                                    // Adding to utl lets a later garage of this distributor with
                                    // the same built name reuse this account instead of creating
                                    // another.
                                    utl.Add(ugb);
                                }
                            }
                        }
                    }

                }
            }
            catch (Exception e)
            {
                // Every failure is swallowed after logging, so callers get no signal that an
                // account was not created.
                AjouteDebug("ADImportBaseGaragesSeul Exception error1:" + e.Message); ;
            }

        }


        /// <summary>
        /// Builds the distributor account name. It removes the fixed leading prefix if present,
        /// replaces - . ' space and &amp; with underscores, and prefixes refe and an underscore.
        /// Example: name "x.y z" with refe "7" gives "7_x_y_z". name must be non-null because
        /// StartsWith is called on it.
        /// </summary>
        private string getDistriName(string name, string refe)
        {

            string matchString = "NORRIREL ";
            if (name.StartsWith(matchString))
            {
                name = name.Substring(matchString.Length);
            }

            name = name.Replace('-', '_');
            name = name.Replace('.', '_');
            name = name.Replace('\'', '_');
            name = name.Replace(' ', '_');
            name = name.Replace('&', '_');

            name = refe + "_" + name;

            return name;

        }

        /// <summary>
        /// Builds a garage account name from the padded number given by getGarageNum, a space, and
        /// name with . ' and &amp; replaced by underscores. Example: name "l'auto" with refe "42"
        /// gives "00042 l_auto".
        /// </summary>
        private string getGarageName(string name, string refe)
        {
            name = name.Replace('.', '_');
            name = name.Replace('\'', '_');
            name = name.Replace('&', '_');

            string refe1 = getGarageNum(refe);

            name = refe1 + " " + name;

            return name;

        }

        /// <summary>
        /// Left-pads the parsed reference to five digits, adding a number of zeros chosen by its
        /// magnitude. Values of 10000 and above are returned unpadded. A null, non-numeric or zero
        /// input yields an empty string, because int.Parse throws and the catch leaves 0. Example:
        /// "7" gives "00007" and "1234" gives "01234".
        /// </summary>
        private string getGarageNum(string refe)
        {
            int refeInt = 0;
            try
            {
                refeInt = int.Parse(refe);
            }
            catch { }
            string refe1 = "";
            if (refeInt != 0)
            {
                if (refeInt >= 10000)
                {
                    refe1 = refeInt.ToString();
                }
                else if (refeInt >= 1000)
                {
                    refe1 = "0" + refeInt;
                }
                else if (refeInt >= 100)
                {
                    refe1 = "00" + refeInt;
                }
                else if (refeInt >= 10)
                {
                    refe1 = "000" + refeInt;
                }
                else
                {
                    refe1 = "0000" + refeInt;
                }
            }

            return refe1;
        }



        /// <summary>
        /// Returns the first garage, across all distributors in list order, whose refe has the same
        /// integer value as refe, so "42" and "00042" match. Returns null when refe does not parse
        /// to a non-zero int, when nothing matches, or when an exception is logged.
        /// </summary>
        private garage ADChercheGarageFromRefe(myViewBag v, distribData dD, string refe)
        {
            try
            {

                AjouteDebug("ADChercheGarageFromRef refe=" + refe);
                int refeInt = 0;
                try
                {
                    refeInt = int.Parse(refe);
                }
                catch { }


                // Zero stands for a parse failure. Returning early also stops garages whose refe
                // fails to parse, and so also reads as 0, from matching.
                if (refeInt == 0)
                    return null;

                if (dD.distribs != null && dD.distribs.Count > 0)
                {
                    for (int num = 0; num < dD.distribs.Count; num++)
                    {

                        distributeur d = dD.distribs[num];
                        if (d.garages != null && d.garages.Count > 0)
                        {
                            if (d.garages != null && d.garages.Count > 0)
                            {
                                for (int i2 = 0; i2 < d.garages.Count; i2++)
                                {
                                    int refeInt2 = 0;
                                    try
                                    {
                                        refeInt2 = int.Parse(d.garages[i2].refe);
                                    }
                                    catch { }
                                    if (refeInt2 == refeInt)
                                    {
                                        AjouteDebug("ADChercheGarageFromRef trouvé!");
                                        return d.garages[i2];
                                    }

                                }
                            }
                        }

                    }
                }
            }
            catch (Exception e)
            {
                AjouteDebug("ADChercheGarageFromRef Exception error1:" + e.Message); ;
            }
            return null;
        }

        /// <summary>
        /// Returns the compteur of the first media item under level id whose name is exactly
        /// masterDb.xml (a case-sensitive compare). Returns 0 when none is found or the query
        /// throws, and callers treat 0 as not found.
        /// </summary>
        private int trouveMasterDbIdFromLevel(myViewBag v, int id)
        {
            try
            {
                List<MediaItems> mil = v.myTELREVEXHelper.TVT.tvtEVW.getMediaItemFromLevelSQL(v.myTELREVEXHelper.TVT.myCompanyID, id,null,"",false,"");
                if (mil != null && mil.Count > 0)
                {
                    for (int i = 0; i < mil.Count; i++)
                    {
                        if (mil[i].name == "masterDb.xml")
                        {
                            return mil[i].compteur;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                AjouteDebug("trouveMasterDbIdFromLevel Exception error1:" + e.Message);
            }
            return 0;
        }

        /// <summary>
        /// Publishes the records of xml into the Diffusion masterDb.xml of each target listed in
        /// xml.playListIds. A target is used only if it has a row whose column 10 equals "Playlist
        /// : " plus the decoded OP type. For each source record, matching rows get their start and
        /// end dates updated; otherwise the record is pasted in after that title row, and
        /// same-title rows with a different column 6 are deleted. Returns "OK" after stamping
        /// publishedDate and saving xml to databaseName. Returns an error text when the dates or
        /// type are missing, and null on an exception.
        /// </summary>
        private string ADPublishOP(myViewBag v, int databaseId, myXML xml, string databaseName, string rootName)
        {
            try
            {
                // The fr-FR culture is used both for parsing the yyyy/MM/dd dates below and for
                // formatting publishedDate.
                CultureInfo culture1 = new CultureInfo("fr-FR");
                AjouteDebug("ADPublishOP databaseId=" + databaseId);

                // Only endDate is mandatory. A missing startDate alone passes, and existing rows
                // then keep their start condition.
                if (xml.startDate == "" && xml.endDate == "")
                {
                    AjouteDebug("ADPublishOP endDate && startDate empty");
                    return "error: you must set startDate and endDate.";
                }
                if (xml.endDate == "")
                {
                    AjouteDebug("ADPublishOP endDate empty");
                    return "error: you must set endDate.";
                }
                if (xml.OPType == "")
                {
                    AjouteDebug("ADPublishOP OPType empty");
                    return "error: you must set OPType.";
                }

                // OPType and playListIds are base64-encoded UTF-8 text, and spaces in the type
                // become underscores. Example: a decoded type "Foo Bar" gives i_name1 "Playlist :
                // Foo_Bar" and code "OP:Foo_Bar". Invalid base64 throws and ends the whole call
                // with null.
                byte[] byy = Convert.FromBase64String(xml.OPType);
                string OPType = System.Text.Encoding.UTF8.GetString(byy);
                OPType = OPType.Replace(' ', '_');
                string i_name1 = "Playlist : " + OPType;
                string code = "OP:" + OPType;

                byy = Convert.FromBase64String(xml.playListIds);
                string xml_str = System.Text.Encoding.UTF8.GetString(byy);
                AjouteDebug("ADPublishOP OPType=" + i_name1 + " pids=" + xml_str);
                // The decoded text is a list of semicolon-separated entries, each split on commas
                // with the level id first. Each entry needs at least two comma parts because f[1]
                // is read in the log line; an entry without a comma throws and aborts the call
                // with null.
                List<string> files = xml_str.Split(';').ToList();

                if (files != null && files.Count > 0)
                {
                    AjouteDebug("ADPublishOP files.Count=" + files.Count);
                    for (int fi = 0; fi < files.Count; fi++)
                    {
                        AjouteDebug("ADPublishOP files[fi]=" + files[fi]);
                        List<string> f = files[fi].Split(',').ToList();
                        int id = 0;
                        try
                        {
                            id = int.Parse(f[0]);
                        }
                        catch { }

                        // The level id is turned into a folder path by getFullMediaItemName1 and
                        // trailing backslashes are removed. An empty path skips this target.
                        string rootNameHead = getFullMediaItemName1(v, id, "");

                        rootNameHead = rootNameHead.TrimEnd('\\');
                        AjouteDebug("ADPublishOP files[fi]=" + files[fi] + " id=" + id + " name=" + f[1] + " rootNameHead=" + rootNameHead);
                        if (rootNameHead == null || rootNameHead == "")
                        {
                            AjouteDebug("ADPublishOP rootname1 empty for id=" + id);
                            continue;
                        }
                        // The children of the target level are listed to find its Diffusion
                        // sub-level; a null or empty list skips the target without a log entry.
                        List<MediaItems> milId = v.myTELREVEXHelper.TVT.tvtEVW.getMediaItemFromLevelSQL(v.myTELREVEXHelper.TVT.myCompanyID, id, null, "", false, "");



                        if (milId != null && milId.Count > 0)
                        {

                            int OPId = 0;
                            // Every child named diffusion (case-insensitive) is checked and the
                            // last one wins. OPId becomes the masterDb.xml item inside it.
                            for (int i = 0; i < milId.Count; i++)
                            {
                                if (milId[i].name.ToLower() == "diffusion")
                                {
                                    OPId = trouveMasterDbIdFromLevel(v, milId[i].compteur);
                                }
                            }
                            AjouteDebug("ADPublishOP OPId=" + OPId);



                            // A target with no masterDb.xml under Diffusion is logged and skipped.
                            if (OPId != 0)
                            {
                                // on peut maintenant traiter ce fichier

                                EmployeeDeleteList edl = null;

                                // The file edited is always found by path, under the target's
                                // Diffusion folder. OPId is only used for the delete list and the
                                // modified-date update.
                                string origName = v.MediasDir + "\\misc\\Databases\\" + rootNameHead + "\\Diffusion\\" + "masterDb" + ".xml";
                                origName = origName.TrimEnd('\\');
                                AjouteDebug("ADPublishOP origName1=" + origName + " rootNameHead=" + rootName);

                                // A missing file skips only this target; the other targets are
                                // still processed and the method still returns "OK".
                                if (!File.Exists(origName))
                                {
                                    AjouteDebug("ADPublishOP doesn't exist " + origName);
                                    continue;
                                }

                                myXML xml1 = new myXML();
                                xml1 = xml1.loadMyXML(origName);
                                // Fewer than two columns means the file is unusable. The code
                                // below also indexes columns up to 14, so a usable file needs at
                                // least 15.
                                if (xml1 == null || xml1.fields == null || xml1.fields.Count < 2)
                                {
                                    AjouteDebug("ADPublishOP cannot load masterdb sub.xml");
                                    continue;
                                }

                                // NAME_ 'Playlist : Emission'
                                bool found = false;

                                int num1 = 0;
                                List<DorvoMex.Models.Employee> al1 = null;
                                int nb = 0;
                                int nb1 = 0;
                                int clickedCurId = -1;
                                // Scans the destination file. nb becomes the largest numeric value
                                // in column 0 and nb1 the largest in column 4, and each is then
                                // incremented to give the next free numbers; non-numeric cells
                                // count as 0. clickedCurId is one past the first row whose column
                                // 10 equals i_name1, so new records go directly after that title
                                // row. Example: column 0 values 3, 8 and 5 give nb 9.
                                for (int i = 0; i < xml1.fields[0].records.Count; i++)
                                {
                                    int id1 = 0;
                                    try
                                    {
                                        id1 = int.Parse(xml1.fields[0].records[i].val);
                                    }
                                    catch { }
                                    if (nb < id1)
                                        nb = id1;

                                    id1 = 0;
                                    try
                                    {
                                        id1 = int.Parse(xml1.fields[4].records[i].val);
                                    }
                                    catch { }
                                    if (nb1 < id1)
                                        nb1 = id1;

                                    if (i_name1 == xml1.fields[10].records[i].val)
                                    {
                                        found = true;
                                        if (clickedCurId == -1)
                                            clickedCurId = i + 1;
                                    }
                                }
                                nb++;
                                nb1++;

                                // A target without that playlist title row is skipped without
                                // saving.
                                if (found == false)
                                {
                                    AjouteDebug("ADPublishOP " + i_name1 + " not found in destination playlist " + origName);
                                    continue;
                                }
                                AjouteDebug("ADPublishOP " + i_name1 + " found at position " + clickedCurId + " in destination playlist " + origName);


                                // matching dates for publication
                                DateTime dt1 = new DateTime(2000, 1, 1);
                                // Both dates start as the fixed default date, which is also how an
                                // unset start or end is recognised in a row's conditions below. An
                                // unparsable date is logged and keeps that default.
                                DateTime dt2 = new DateTime(2000, 1, 1);
                                if (xml.startDate != "")
                                {
                                    try
                                    {
                                        dt1 = DateTime.ParseExact(xml.startDate, "yyyy/MM/dd", culture1);
                                    }
                                    catch (Exception fe)
                                    {
                                        AjouteDebug("ADPublishOP for startDate " + xml.startDate + " Exception error in date parse:" + fe.Message.ToString());

                                    }
                                }
                                if (xml.endDate != "")
                                {
                                    try
                                    {
                                        dt2 = DateTime.ParseExact(xml.endDate, "yyyy/MM/dd", culture1);
                                    }
                                    catch (Exception fe)
                                    {
                                        AjouteDebug("ADPublishOP for endDate " + xml.endDate + " Exception error in date parse:" + fe.Message.ToString());

                                    }
                                }


                                // Records whether any existing row's conditions were rewritten.
                                // That alone forces a save, even when nothing was inserted.
                                bool changeConditions = false;
                                // Source records are handled one at a time against the destination
                                // as currently held in xml1.
                                for (int i = 0; i < xml.fields[0].records.Count; i++)
                                {
                                    // ugly force of NAME_ field to have at the beginning the Playlist name
                                    if (!xml.fields[14].records[i].val.StartsWith(code))
                                    {
                                        // A source record whose column 14 lacks the code prefix is
                                        // given code, a colon and the last group of a new GUID, so
                                        // every published row carries the OP marker. Example: code
                                        // "OP:Foo" becomes "OP:Foo:" followed by 12 hex digits.
                                        // This change is kept in xml, which is saved at the end.
                                        Guid guid = Guid.NewGuid();
                                        string str1 = guid.ToString();
                                        int index3 = str1.LastIndexOf('-');
                                        if (index3 != -1)
                                        {
                                            str1 = str1.Substring(index3 + 1);
                                        }
                                        xml.fields[14].records[i].val = code + ":" + str1;
                                    }

                                    bool insert = true;
                                    // Only destination rows whose column 14 starts with the same
                                    // code are compared. A row with an empty column 1 matches on
                                    // an equal, non-empty column 9. A row with a non-empty column
                                    // 1 matches on an equal, non-empty column 10 plus an equal,
                                    // non-empty column 6. An equal column 10 with a different
                                    // column 6 instead queues that row's number for deletion, and
                                    // the source record is then inserted unless another row
                                    // matched.
                                    if (xml1.fields[0].records.Count > 0)
                                    {
                                        for (int id2 = 0; id2 < xml1.fields[0].records.Count; id2++)
                                        {

                                            bool theSame = false;
                                            if (xml1.fields[14].records[id2].val.StartsWith(code))
                                            {
                                                    AjouteDebug("ADPublishOP même OP:" + xml1.fields[14].records[id2].val);

                                                if (xml1.fields[1].records[id2].val == "")
                                                {
                                                    // pas un title, donc une media
                                                    if (xml1.fields[9].records[id2].val != "")
                                                    {
                                                        if (xml.fields[9].records[i].val == xml1.fields[9].records[id2].val)
                                                        {
                                                            AjouteDebug("ADPublishOP même média[" + id2 + "]=" + xml1.fields[9].records[id2].val);
                                                                theSame = true;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // titre
                                                    if (xml1.fields[10].records[id2].val != "")
                                                    {
                                                        // le même le titre
                                                        if (xml.fields[10].records[i].val == xml1.fields[10].records[id2].val)
                                                        {
                                                            AjouteDebug("même titre pour xml[" + i + "]=" + xml.fields[10].records[i].val + " xml1[" + id2 + "]");
                                                            // on vérifie la date de publication
                                                            if (xml1.fields[6].records[id2].val != "" && xml.fields[6].records[i].val == xml1.fields[6].records[id2].val)
                                                            {
                                                                AjouteDebug("même date de publication");
                                                                theSame = true;
                                                            }
                                                            else
                                                            {
                                                                // The delete list is created lazily and bound to
                                                                // OPId, so edl stays null and no delete runs when no
                                                                // row is superseded.
                                                                if (edl == null)
                                                                {
                                                                    edl = new EmployeeDeleteList();
                                                                    edl.databaseId = OPId;
                                                                    edl.employeeIDs = new List<int>();
                                                                }

                                                                    // on supprime l'ancien
                                                                    int num8 = 0;
                                                                try
                                                                {
                                                                    // A non-numeric column 0 queues id 0.
                                                                    num8 = int.Parse(xml1.fields[0].records[id2].val);
                                                                }
                                                                catch { }


                                                                AjouteDebug("ADPublishOP pas la même date de publication, on supprime:" + num8);
                                                                edl.employeeIDs.Add(num8);
                                                            }

                                                        }

                                                    }
                                                }
                                            }
                                            // A match turns off insertion for this source record.
                                            // The inner loop still continues, so later rows that
                                            // also match are updated too.
                                            if (theSame)
                                            {
                                                AjouteDebug("ADPublishOP vraiment le même");
                                                insert = false;

                                                // vérification des dates

                                                bool changeCondition = false;
                                                // Column 5 is parsed by prendConditions after
                                                // trimming trailing commas. The default date in tc
                                                // marks an unset bound.
                                                timeConditions tc = prendConditions(v, xml1.fields[5].records[id2].val.TrimEnd(','));
                                                if (xml.startDate != "")
                                                {
                                                    // A start that is the default and a start that
                                                    // differs from dt1 are both replaced by dt1 and
                                                    // flagged; only an equal start leaves the row
                                                    // untouched. If startDate failed to parse, dt1 is
                                                    // itself the default, so an unset start stays
                                                    // unchanged.
                                                    if (tc.sd == new DateTime(2000, 1, 1))
                                                    {
                                                        changeCondition = true;
                                                        tc.sd = dt1;
                                                    }
                                                    else
                                                    {
                                                        if (tc.sd != dt1)
                                                        {
                                                            changeCondition = true;
                                                            tc.sd = dt1;
                                                        }
                                                    }
                                                }

                                                // The same rule is applied to the end bound with
                                                // dt2.
                                                if (xml.endDate != "")
                                                {
                                                    if (tc.ed == new DateTime(2000, 1, 1))
                                                    {
                                                        changeCondition = true;
                                                        tc.ed = dt2;
                                                    }
                                                    else
                                                    {
                                                        if (tc.ed != dt2)
                                                        {
                                                            changeCondition = true;
                                                            tc.ed = dt2;
                                                        }

                                                    }
                                                }
                                                // Rewritten conditions are serialised back into
                                                // column 5 by metConditions, and the file-level flag
                                                // is raised so a save happens.
                                                if (changeCondition)
                                                {
                                                    xml1.fields[5].records[id2].val = metConditions(v, tc);
                                                    changeConditions = true;
                                                }

                                            }

                                        }
                                    }
                                    // An unmatched source record is pasted by
                                    // masterDbPasteOtherTVT1 with the next free numbers nb and
                                    // nb1. Both are post-incremented, so each insert into this
                                    // file gets new values. al1 is passed along between calls, and
                                    // a non-null al1 later triggers the save.
                                    if (insert)
                                    {
                                        AjouteDebug("ADPublishOP ici curId=" + clickedCurId);
                                        al1 = masterDbPasteOtherTVT1(v, origName, databaseName, xml1, xml, i, nb++, clickedCurId, nb1++, al1, num1, true);
                                        bool changed = false;
                                        // The row edited is the one at index clickedCurId.
                                        // Example: a title row at index 4 gives clickedCurId 5, so
                                        // the first insert edits row 5; the counter then moves to
                                        // 6, so a second insert lands after it and keeps the
                                        // source order.
                                        int nextId = clickedCurId;
                                        if (nextId == -1)
                                            nextId = xml1.fields[0].records.Count;

                                        xml1.fields[8].records[nextId].val = "true"; // enable

                                        xml1.fields[14].records[nextId].val = xml.fields[14].records[i].val; // code opType

                                        timeConditions tc = prendConditions(v, xml1.fields[5].records[nextId].val.TrimEnd(','));
                                        // Unlike updates to existing rows, inserted rows take the
                                        // requested dates unconditionally whenever they are
                                        // supplied.
                                        if (xml.startDate != "")
                                        {
                                            tc.sd = dt1;
                                            changed = true;
                                        }
                                        if (xml.endDate != "")
                                        {
                                            tc.ed = dt2;
                                            changed = true;
                                        }
                                        if (changed)
                                        {

                                            xml1.fields[5].records[nextId].val = metConditions(v, tc);
                                        }

                                        AjouteDebug("ADPublishOP ici2");
                                        if (clickedCurId != -1)
                                            clickedCurId++;
                                    }
                                }

                                // The file is written only if something was inserted or re-dated,
                                // with var1 set to the row count just before saving.
                                if (al1 != null || changeConditions)
                                {
                                    AjouteDebug("ADPublishOP ici3");
                                    xml1.var1 = xml1.fields[0].records.Count.ToString();
                                    xml1.saveMyXML(origName, true, false);

                                }

                                // Deletion runs after the save, against the file on disk, using
                                // the file name without extension as the table name.
                                if (edl != null)
                                {
                                    // on supprime les vieux
                                    string name = Path.GetFileNameWithoutExtension(origName);

                                    deleteDatasFromTable3(v, origName, edl, true, name);
                                }


                                // The modified date of the masterDb.xml item is updated for every
                                // target that reaches this point, even when nothing changed.
                                updateLastModifiedDate(v, OPId);
                            }
                            else
                            {
                                AjouteDebug("ADPublishOP pas pu trouver Diffusion Playlist");
                            }
                        }
                    }
                    // publishedDate is set once, after all targets are handled, including skipped
                    // ones. faitArgument is called before xml, with the codes assigned above, is
                    // saved back to databaseName.
                    xml.publishedDate = DateTime.Now.ToString("dd/MM/yyyy HH:mm", culture1);
                    xml.faitArgument();
                    xml.saveMyXML(databaseName, false, false);

                    return "OK";
                }


            }
            catch (Exception e)
            {
                AjouteDebug("ADPublishOP Exception error1:" + e.Message);
            }

            // Reached only after an exception, which callers can tell apart from "OK" and the
            // error strings.
            return null;

        }



        /// <summary>
        /// Withdraws the records of xml from each target's Diffusion masterDb.xml. For every source
        /// record, all destination rows with the same record id in column 9 are queued by their
        /// column 0 number and removed with one deleteDatasFromTable3 call per target. Matching is
        /// by record id only, and xml itself is not saved. Returns "OK", or null after an
        /// exception.
        /// </summary>
        private string ADPublishOPDelete(myViewBag v, int databaseId, myXML xml, string databaseName, string rootName)
        {
            try
            {
                CultureInfo culture1 = new CultureInfo("fr-FR");
                AjouteDebug("ADPublishOPDelete databaseId=" + databaseId);


                byte[] byy = Convert.FromBase64String(xml.OPType);
                string OPType = System.Text.Encoding.UTF8.GetString(byy);
                OPType = OPType.Replace(' ', '_');
                string i_name1 = "Playlist : " + OPType;
                string code = "OP:" + OPType;

                byy = Convert.FromBase64String(xml.playListIds);
                string xml_str = System.Text.Encoding.UTF8.GetString(byy);
                AjouteDebug("ADPublishOPDelete  pids=" + xml_str);
                List<string> files = xml_str.Split(';').ToList();

                if (files != null && files.Count > 0)
                {
                    AjouteDebug("ADPublishOPDelete files.Count=" + files.Count);
                    for (int fi = 0; fi < files.Count; fi++)
                    {
                        AjouteDebug("ADPublishOPDelete files[fi]=" + files[fi]);
                        List<string> f = files[fi].Split(',').ToList();
                        int id = 0;
                        try
                        {
                            id = int.Parse(f[0]);
                        }
                        catch { }

                        string rootNameHead = getFullMediaItemName1(v, id, "");

                        rootNameHead = rootNameHead.TrimEnd('\\');
                        AjouteDebug("ADPublishOPDelete files[fi]=" + files[fi] + " id=" + id + " name=" + f[1] + " rootNameHead=" + rootNameHead);
                        if (rootNameHead == null || rootNameHead == "")
                        {
                            AjouteDebug("ADPublishOPDelete rootname1 empty for id=" + id);
                            continue;
                        }
                        List<MediaItems> milId = v.myTELREVEXHelper.TVT.tvtEVW.getMediaItemFromLevelSQL(v.myTELREVEXHelper.TVT.myCompanyID, id, null, "", false, "");



                        if (milId != null && milId.Count > 0)
                        {

                            int OPId = 0;
                            for (int i = 0; i < milId.Count; i++)
                            {
                                if (milId[i].name.ToLower() == "diffusion")
                                {
                                    OPId = trouveMasterDbIdFromLevel(v, milId[i].compteur);
                                }
                            }
                            AjouteDebug("ADPublishOPDelete OPId=" + OPId);



                            if (OPId != 0)
                            {
                                // on peut maintenant traiter ce fichier

                                EmployeeDeleteList edl = null;

                                string origName = v.MediasDir + "\\misc\\Databases\\" + rootNameHead + "\\Diffusion\\" + "masterDb" + ".xml";
                                origName = origName.TrimEnd('\\');
                                AjouteDebug("ADPublishOPDelete origName1=" + origName + " rootNameHead=" + rootName);

                                if (!File.Exists(origName))
                                {
                                    AjouteDebug("ADPublishOPDelete doesn't exist " + origName);
                                    continue;
                                }

                                myXML xml1 = new myXML();
                                xml1 = xml1.loadMyXML(origName);
                                // The extra check on the source record count makes an empty
                                // request skip every target, so the modified date is not updated
                                // either.
                                if (xml1 == null || xml1.fields == null || xml1.fields.Count < 2 || xml.fields[0].records.Count == 0)
                                {
                                    AjouteDebug("ADPublishOPDelete cannot load masterdb sub.xml");
                                    continue;
                                }


                                for (int i = 0; i < xml.fields[0].records.Count; i++)
                                {
                                    // The compare uses the records' id property, not their val
                                    // text as ADPublishOP does.
                                    int id2 = xml.fields[9].records[i].id; // id media
                                    // Destination rows are scanned from the end and every match is
                                    // queued, so duplicate rows for one media are all removed. A
                                    // row matched by several source records is queued more than
                                    // once.
                                    for (int ii = xml1.fields[0].records.Count - 1; ii >= 0; ii--)
                                    {
                                        int id1 = xml1.fields[9].records[ii].id;
                                        if (id1 == id2)
                                        {
                                            if (edl == null)
                                            {
                                                edl = new EmployeeDeleteList();
                                                edl.databaseId = OPId;
                                                edl.employeeIDs = new List<int>();
                                            }
                                            
                                            int del_id = 0;
                                            try
                                            {
                                                del_id = int.Parse(xml1.fields[0].records[ii].val);
                                            }
                                            catch { }
                                            AjouteDebug("ADPublishOP pas la même date de publication, on supprime:" + del_id);
                                            edl.employeeIDs.Add(del_id);
                                        }
                                    }
                                }

                                if (edl != null)
                                {
                                    // on supprime les vieux
                                    string name = Path.GetFileNameWithoutExtension(origName);

                                    deleteDatasFromTable3(v, origName, edl, true, name);
                                }

                                // As in ADPublishOP, the modified date is updated for each target
                                // reached, whether or not anything was deleted.
                                updateLastModifiedDate(v, OPId);
                            }
                            else
                            {
                                AjouteDebug("ADPublishOPDelete pas pu trouver Diffusion Playlist");
                            }
                        }
                    }


                    return "OK";
                }


            }
            catch (Exception e)
            {
                AjouteDebug("ADPublishOPDelete Exception error1:" + e.Message);
            }

            return null;

        }


        /// <summary>
        /// Returns the string "false" when any element with the given id is disabled, and "true"
        /// otherwise. That includes a null or empty list and an unknown id.
        /// </summary>
        private string ADPublishCheckedElt_getValidate(List<ADPublishCheckedElt> devices, int id)
        {
            if (devices != null && devices.Count > 0)
            {
                for (int i = 0; i < devices.Count; i++)
                {
                    if (devices[i].id == id)
                    {
                        if (devices[i].enabled == false)
                            return "false";
                    }
                }
            }

            return "true";
        }

        /// <summary>
        /// Appends elt unless an element with the same id is already present. In that case the
        /// existing element is kept and elt's enabled flag is ignored. The list is changed in place
        /// and returned.
        /// </summary>
        private List<ADPublishCheckedElt> ajouteAListeADPublishCheckedElt(ADPublishCheckedElt elt, List<ADPublishCheckedElt> devices)
        {
            if (devices.Count == 0)
            {
                devices.Add(elt);
            }
            else
            {
                bool Found = devices.Any(cus => cus.id == elt.id);
                if (Found == false)
                {
                    devices.Add(elt);
                }
            }

            return devices;

        }

        /// <summary>
        /// Memoised lookup: returns the cached entry with this id, or builds one with
        /// ADPublishOpMDB_get. The new entry is cached only when it is non-null, so a database that
        /// fails is tried again on every call.
        /// </summary>
        private ADPublishOpMDB ADPublishOpMDB_find(myViewBag v, List<ADPublishOpMDB> myList, int databaseId)
        {
            if (myList.Count > 0)
            {
                for (int i = 0; i < myList.Count; i++)
                {
                    if (myList[i].id == databaseId)
                        return myList[i];
                }
            }
            ADPublishOpMDB amd = ADPublishOpMDB_get(v, databaseId);
            if (amd != null)
                myList.Add(amd);
            return amd;

        }

        /// <summary>
        /// Loads the database XML for databaseId straight from its Databases path, with no
        /// Diffusion subfolder, and collects the level ids listed in its playListIds. Returns null
        /// when the path is empty, the file does not load or has fewer than two columns,
        /// specialType is neither 12 nor 14, or the special parameter or playListIds is empty. An
        /// exception is logged, and the partly filled amd is still returned. amd.xml and amd.ids
        /// must be non-null after construction, since methods are called on them.
        /// </summary>
        private ADPublishOpMDB ADPublishOpMDB_get(myViewBag v, int databaseId)
        {
            ADPublishOpMDB amd = new ADPublishOpMDB();
            amd.id = databaseId;
            {

                try
                {

                    string rootName = getFullMediaItemName1(v, databaseId, "");
                    if (rootName == null || rootName == "")
                    {
                        AjouteDebug("ADPublishOpMDB_get rootname emty for id=" + databaseId);
                        return null;
                    }

                    amd.databaseName = v.MediasDir + "\\misc\\Databases\\" + rootName + "";
                    amd.databaseName = amd.databaseName.TrimEnd('\\');

                    AjouteDebug("ADPublishOpMDB_get origName=" + amd.databaseName + " rootName=" + rootName);


                    amd.xml = amd.xml.loadMyXML(amd.databaseName);
                    if (amd.xml == null || amd.xml.fields == null || amd.xml.fields.Count < 2)
                    {
                        AjouteDebug("ADPublishOpMDB_get cannot load masterdb.xml");
                        return null;
                    }

                    if (amd.xml.specialType != 12 && amd.xml.specialType != 14)
                    {
                        AjouteDebug("ADPublishOpMDB_get only for specialType=12 or 14");
                        return null;
                    }

                    if (amd.xml.specialTypeParameter == "")
                    {
                        AjouteDebug("ADPublishOpMDB_get cannot load masterdb1.xml");
                        return null;
                    }



                    AjouteDebug("ADPublish xml.specialTypeParameter=" + amd.xml.specialTypeParameter);
                    amd.xml.metArgument();
                    if (amd.xml.playListIds == "")
                    {
                        AjouteDebug("ADPublishOpMDB_get cannot load masterdb2.xml");
                        return null;
                    }

                    byte[] byy = Convert.FromBase64String(amd.xml.playListIds);
                    string xml_str = System.Text.Encoding.UTF8.GetString(byy);
                    AjouteDebug("ADPublishOpMDB_get pids=" + xml_str);

                    List<string> files = xml_str.Split(';').ToList();
                    if (files != null && files.Count > 0)
                    {


                        AjouteDebug("ADPublishOpMDB_get files.Count=" + files.Count);
                        for (int fi = 0; fi < files.Count; fi++)
                        {
                            AjouteDebug("ADPublishOpMDB_get files[fi]=" + files[fi]);
                            List<string> f = files[fi].Split(',').ToList();
                            int id = 0;
                            try
                            {
                                id = int.Parse(f[0]);
                            }
                            catch { }
                            // Entries whose first part does not parse, including an empty entry
                            // left by a trailing semicolon, are dropped rather than added as 0.
                            // Entries without a comma are accepted here because f[1] is not read.
                            if (id != 0)
                            {
                                amd.ids.Add(id);
                            }
                        }
                    }
                }

                    catch (Exception e)
                    {
                    AjouteDebug("ADPublishOpMDB_get Exception error1:" + e.Message);
                }
            }
            return amd;
        }

    }
}

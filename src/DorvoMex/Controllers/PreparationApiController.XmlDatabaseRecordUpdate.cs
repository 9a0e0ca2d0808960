/*
 * Applies edited rows posted from a table to an XML database file, matching each row to a stored
 * record by the id in field 0, then passes the change on to related files, devices, job files and
 * logs. The file is loaded once and changed in memory. Each matched row takes one of two paths.
 * The first runs when a copy of masterDb.xml from the same folder was loaded; it writes values
 * straight into val or parks them in mval with mfl set. The second runs in every other case; it
 * settles validation state and, for masterDb itself, rebuilds the tvtby validation blob. The file
 * is saved once, after every row, and the follow-up steps then read the saved state. Several
 * locals carry values across rows and into those steps, among them mediaTVTID, titre, idEmp,
 * newRecordFound, donesIds and oldValidate.
 */
using System;
using System.Collections.Generic;

using System.Linq;

using System.Web.Http;

using System.Text;

using System.IO;

using System.Globalization;

using QuaviZo.sources;

using DorvoMex.Models;

namespace DorvoMex.Controllers

{
  


    public partial class PreparationApiController : ApiController

    {

        
        /// <summary>
        /// Applies the submitted records in el to the XML database file name, matching them by the
        /// id in field 0. It returns false only when the file can't be used, the user is a reader,
        /// or a rights check fails. Those returns happen before anything is saved, so the file and
        /// the action log stay untouched. Any other exception is caught and logged, the action log
        /// is still written, and the method returns whether the file was saved.
        /// </summary>
        bool updateDatasFromTable3(myViewBag v, string name, EmployeeList el,string origName, int databaseID = 0)

        {

            // Takes the first value posted for a field named Titre, titre, Nom or nom. Only the
            // second row path sets it, and it is never reset between rows, so the first such value
            // found in the whole call wins. It becomes part of the action log text at the end, and
            // it stays empty if no such field is reached.
            string titre = "";

            // Set to true only after saveMyXML returns without throwing, and it is the method's
            // result. An exception in any step after the save is caught below, so the method still
            // returns true in that case.
            bool saved = false;

            try

            {

                // Id of this database as a media item. It is looked up lazily from the file's path
                // under the misc folder and then reused for every later row and field. While the
                // lookup keeps giving 0, each later media link tries it again.
                int mediaTVTID = 0;

                // Index of the stored record that the last row matched. In the non-master path it
                // is replaced by the index that updateDatasFromTableMDB returns, and the masterDb
                // follow-up reads field 8 at this index. A value of 0 covers both "first record"
                // and "nothing matched".
                int newRecordFound = 0;

                // Every timestamp written by this method uses this culture with day/month/year
                // patterns, so stored and returned dates keep one format whatever the server's
                // locale is.
                var cult = new CultureInfo("fr-FR");

                // the XML
                myXML xml = new myXML();

                // loadMyXML returns the loaded object, or null; the empty instance built on the
                // line above is only used to make that call.
                xml = xml.loadMyXML(name);

                // An empty or malformed file is refused before any row is applied. The return
                // leaves the method from inside the try, so neither the save nor the action log at
                // the end takes place.
                if (xml == null || xml.fields == null || xml.fields.Count < 2 || xml.fields[0].records == null || xml.fields[0].records.Count == 0)
                {

                    return false;

                }

                // The bare file name serves three purposes: it detects masterDb and TVRDJ, it
                // selects this database's rows in the master file through master field 1, and it
                // builds the file name given to the simple master update.
                var ext = Path.GetFileNameWithoutExtension(name);

                bool isMasterDB = false;

                bool oldValidate = false;

                bool newValidate = false;

                if (string.Compare(ext, "masterDb", StringComparison.OrdinalIgnoreCase) == 0)

                {

                    isMasterDB = true;

                }

                // Both values come from one access word. userType is bits 8 to 11 and
                // databaseUserType is bits 0 to 3. For example 0x325 gives (0x300)/0x100 = 3 for
                // userType and 5 for databaseUserType, so that user is refused on the next line.
                // The value 0x003 gives userType 0 and databaseUserType 3.
                int userType = (v.telrevexUser.webAccessval1 & 0xF00) / 0x100;

                int databaseUserType = (v.telrevexUser.webAccessval1 & 0xF);

                // Values 4 and 5 stop the call before any record is touched, and no action log is
                // written.
                if (databaseUserType == 4 || databaseUserType == 5)
                {

                    AjouteDebug("updateDatasFromTable3 from user=" + v.userEmail +" who is a reader!!!");

                    return false;

                }

                AjouteDebug("updateDatasFromTable3 databaseUserType=" + databaseUserType);

                myXML mXML = null;

                // masterDb.xml is loaded here only when three things hold: the user has
                // databaseUserType 3 or a nonzero userType, the target file is not masterDb
                // itself, and bit 0x100 of the file's flag1 is clear. If any of these fails, or
                // the load returns null, mXML stays null and every row takes the second path
                // below.
                if ((databaseUserType==3 || userType!=0) && !isMasterDB)
                {

                    AjouteDebug("updateDatasFromTable3 P1");
                    if ((xml.flag1 & 0x100) != 0)
                    {

                        AjouteDebug("updateDatasFromTable3 this database is not used in edition mode");

                    }
                    else
                    {

                        // The master file is expected to sit in the same folder as the edited
                        // file.
                        string mName = Path.GetDirectoryName(name) + "\\masterDb.xml";

                        if (File.Exists(mName))
                        {
                            mXML = new myXML();

                            mXML = mXML.loadMyXML(mName);

                            if (mXML != null)

                            {

                                AjouteDebug("updateDatasFromTable3 masterDBXML loaded");

                            }

                        }

                    }

                }

                // First nonzero posted id in the batch. It is used in the save-log message and in
                // the counters command sent for masterDb.
                int idEmp = 0;

                List<int> donesIds = new List<int>();

                // Each posted row is looked up by linear search. A row whose id matches no stored
                // record changes nothing in the file, because no insert happens here. The
                // isMasterDB or master-mirroring block after the search still runs for that row.
                for (int i = 0; i < el.employees.Count; i++)

                {

                    int id = 0;

                    try

                    {

                        // A non-numeric EmpId leaves id at 0, and 0 is then compared against
                        // stored ids like any other value.
                        id = int.Parse(el.employees[i].EmpId);

                    }

                    catch { }

                    if (idEmp == 0 && id != 0) idEmp = id;

                    string unitBillingID = "";

                    int deviceId = 0;

                    bool databaseUserTypeSpecial = false;

                    // update the user XML

                    oldValidate = false;

                    // Both flags are reset for every posted row. oldValidate keeps the value from
                    // the last row after the loop, and the masterDb counters decision reads it.
                    newValidate = false;

                    for (int j = 0; j < xml.fields[0].records.Count; j++)

                    {

                        int id1 = 0;

                        try

                        {

                            id1 = int.Parse(xml.fields[0].records[j].val);

                        }

                        catch { }

                        // Only the first record whose id matches is updated, because the break at
                        // the end of this block leaves the record loop.
                        if (id == id1)

                        {

                            bool putJournalizationLog = false;

                            // donesIds collects every matched id and is handed to
                            // norvanixUpdateCheckout at the end.
                            donesIds.Add(id1);

                            newRecordFound = j;

                            // Stored field 0 holds the id, so posted field k is written to stored
                            // field k+1. The cap keeps k+1 inside the stored field list. For
                            // example, with 5 stored fields and 6 posted fields, lenX becomes 4
                            // and posted fields 0 to 3 go to stored fields 1 to 4. With 3 posted
                            // fields, lenX stays 3.
                            int lenX = el.employees[i].fields.Count;

                            if (xml.fields.Count <= lenX) lenX = xml.fields.Count-1;

                            if (mXML != null)
                            {
                                // must see if the record in the MasterDB does exist
                                databaseUserTypeSpecial = false;
                                // Looks for the master row that describes this record: master
                                // field 1 must equal this file's bare name and master field 2 must
                                // equal the row id. The loop counts with field 0 but reads fields
                                // 1, 2, 7 and 8 at the same index, so all of those fields must
                                // have the same number of records.
                                for (int i1 = 0; i1 < mXML.fields[0].records.Count; i1++)
                                {
                                    if (mXML.fields[1].records[i1].val==ext)
                                    {
                                        int id2 = 0;

                                        try
                                        {

                                            id2 = int.Parse(mXML.fields[2].records[i1].val);

                                        }

                                        catch { }

                                        if (id==id2)
                                        {
                                            // A nonzero userType may update the record only if
                                            // master field 7 holds a recordValidation blob whose
                                            // tvtbyLevel is at least userType. For example,
                                            // userType 2 against tvtbyLevel 1 is refused, and
                                            // against tvtbyLevel 3 it is allowed. A refusal
                                            // returns before the save, so changes already made in
                                            // memory to earlier rows are dropped.
                                            if (userType!=0)
                                            {
                                                // must verify in the tvtby field if the user have the right to update this record
                                                if (mXML.fields[7].records[i1].val.StartsWith("data:application/xml;base64,"))
                                                {
                                                    // 28 is the length of the
                                                    // "data:application/xml;base64," prefix, so the cut
                                                    // leaves only the base64 payload.
                                                    string xmlStr = mXML.fields[7].records[i1].val.Substring(28);
                                                    Byte[] bitmapData = Convert.FromBase64String(xmlStr);
                                                    xmlStr = System.Text.Encoding.UTF8.GetString(bitmapData);
                                                    recordValidation rv = new recordValidation();
                                                    rv = rv.loadFromString(xmlStr);
                                                    if (rv != null)
                                                    {
                                                        if (userType>rv.tvtbyLevel)
                                                        {
                                                            AjouteDebug("updateDatasFromTable33 from user="+v.userEmail+" no right to update this record (1)!!!");
                                                            return false;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        AjouteDebug("updateDatasFromTable3 from user=" + v.userEmail + " error reading recordValidation");
                                                        return false;
                                                    }
                                                }
                                                else
                                                {
                                                    AjouteDebug("updateDatasFromTable3 from user=" + v.userEmail + " no right to update this record!!!");
                                                    return false;
                                                }
                                            }
                                            // A databaseUserType 3 user writes values directly
                                            // only when master field 8 holds exactly "true". In
                                            // any other case databaseUserTypeSpecial stays false
                                            // and the values below are parked in mval to wait for
                                            // validation.
                                            if (databaseUserType==3)
                                            {
                                                // we must look if the user does have permission :
                                                // the last column of the mXML contains "true" or "false"
                                                // s/he's right to execute the job
                                                AjouteDebug("updateDatasFromTable3 P2");
                                                if (mXML.fields[8].records[i1].val=="true")
                                                {
                                                    databaseUserTypeSpecial = true;
                                                    
                                                }
                                            }
                                            break;
                                        }

                                    }

                                }

                                // l walks the stored fields starting at 1, one step ahead of the
                                // posted index k.
                                int l = 1;

                                for (int k = 0; k < lenX; k++)
                                {
                                    // In direct mode any pending edit is discarded before the new
                                    // value goes into val. In waiting mode val is left unchanged,
                                    // and the posted value is only parked in mval with mfl set.
                                    if ((databaseUserType!=3) || databaseUserTypeSpecial)
                                    {
                                        // the new Boss can put to accept what's on the new file
                                        if (xml.fields[l].records[j].mfl)

                                        {

                                            xml.fields[l].records[j].mfl = false;

                                            xml.fields[l].records[j].mval = "";

                                            xml.fields[l].records[j].mid = 0;

                                        }

                                        xml.fields[l].records[j].val = el.employees[i].fields[k].val;

                                    }
                                    else
                                    {
                                        // the user put the record in waiting mode for validation
                                        AjouteDebug("updateDatasFromTable3 P3");
                                        xml.fields[l].records[j].mfl = true;
                                        xml.fields[l].records[j].mval = el.employees[i].fields[k].val;
                                    }
                                    switch (xml.fields[l].type)

                                    {

                                        // Extra selections in vals are appended with ";" to
                                        // whichever slot was just written, and only when the main
                                        // value is not empty. For example, val "a.jpg" with vals
                                        // ["b.jpg","c.jpg"] gives "a.jpg;b.jpg;c.jpg".
                                        case "media":

                                                if (el.employees[i].fields[k].vals != null && el.employees[i].fields[k].vals.Count > 0)

                                                {

                                                    if (el.employees[i].fields[k].val != "")

                                                    {

                                                        for (int k1 = 0; k1 < el.employees[i].fields[k].vals.Count; k1++)

                                                        {

                                                            if ((databaseUserType!=3) || databaseUserTypeSpecial)

                                                            {

                                                                xml.fields[l].records[j].val += ";" + el.employees[i].fields[k].vals[k1];

                                                            }

                                                            else

                                                            {
                                                                // the user put the record in waiting mode for validation
                                                                AjouteDebug("updateDatasFromTable3 P4");
                                                                xml.fields[l].records[j].mval += ";" + el.employees[i].fields[k].vals[k1];

                                                            }

                                                        }

                                                    }

                                                }

                                            break;

                                        // The raw value written above is replaced by its
                                        // convertToDecimal form, in the same slot (mval or val)
                                        // that the mode chose.
                                        case "decimal":

                                            if ((databaseUserType == 3) && !databaseUserTypeSpecial)

                                            {

                                                xml.fields[l].records[j].mval = convertToDecimal(el.employees[i].fields[k].val);
                                            }
                                            else
                                            {
                                                xml.fields[l].records[j].val = convertToDecimal(el.employees[i].fields[k].val);

                                            }

                                            break;

                                        case "rtf":

                                            // Removes "<br>" and turns "&#39;" back into an
                                            // apostrophe in the value that was just stored.
                                            if ((databaseUserType == 3) && !databaseUserTypeSpecial)

                                            {

                                                xml.fields[l].records[j].mval = xml.fields[l].records[j].mval.Replace("<br>", "");
                                                xml.fields[l].records[j].mval = xml.fields[l].records[j].mval.Replace("&#39;", "'");

                                            }
                                            else
                                            {

                                                xml.fields[l].records[j].val = xml.fields[l].records[j].val.Replace("<br>", "");
                                                xml.fields[l].records[j].val = xml.fields[l].records[j].val.Replace("&#39;", "'");

                                            }

                                            break;

                                    }

                                    // specific parsing of telrevexParam1 to see if we have multiple media selected

                                    if (xml.fields[l].name=="tvtparam1")
                                    {

                                        // we must isolate the ID of the medium and create a Link to TELREVEXMedias_Databases
                                        // the string is base64 encoded and may hold objects like
                                        // <addMediaObjectbase64>...</addMediaObjectbase64>, each one itself base64 encoded
                                        // and containing a <mediaURL>TELREVEXCloud:/medias/...</mediaURL>

                                        try

                                        {

                                            AjouteDebug("updateDatasFromTable3 P0");

                                            // tvtparam1 holds base64 text that may contain several
                                            // base64-encoded media objects. Each one found with a
                                            // TELREVEXCloud mediaURL is linked to this database.
                                            string addMediaObject = el.employees[i].fields[k].val;

                                            AjouteDebug("updateDatasFromTable3 base64=" + addMediaObject);

                                            // An empty value skips the media scan. A value that is
                                            // not base64 makes FromBase64String throw, and the
                                            // catch below only logs it.
                                            if (addMediaObject!="")
                                            {

                                                AjouteDebug("updateDatasFromTable3 P1");

                                                // but first let's check if there's already an xml field containing <addMediaObjectbase64> .. </addMediaObjectbase64>

                                                byte[] bitmapData = Convert.FromBase64String(addMediaObject);

                                                var utf8 = Encoding.UTF8.GetString(bitmapData);

                                                if (utf8.Contains("<addMediaObjectbase64>"))
                                                {

                                                    // Each pass removes everything up to and including
                                                    // the opening tag (22 characters), takes the text up
                                                    // to the closing tag as one object, and keeps utf8
                                                    // starting at that closing tag so the next pass
                                                    // finds the next opening tag. If a closing tag is
                                                    // missing, utf8 has still been cut past the opening
                                                    // tag, so the loop keeps moving and ends when no
                                                    // opening tag is left.
                                                    while (utf8.Contains("<addMediaObjectbase64>"))

                                                    {

                                                        int p1 = utf8.IndexOf("<addMediaObjectbase64>");

                                                        if (p1 != -1)

                                                        {

                                                            utf8 = utf8.Substring(p1 + 22);

                                                            p1 = utf8.IndexOf("</addMediaObjectbase64>");

                                                            if (p1 != -1)

                                                            {

                                                                // this is the object that we must look at

                                                                string addMediaString = utf8.Substring(0, p1);

                                                                // we must look in this string if the <mediaURL> of the object

                                                                utf8 = utf8.Substring(p1);

                                                                bitmapData = Convert.FromBase64String(addMediaString);

                                                                string utf9 = Encoding.UTF8.GetString(bitmapData);

                                                                string sToFindMU = "<mediaURL>TELREVEXCloud:";
                                                                if (utf9.Contains(sToFindMU))
                                                                {

                                                                    p1 = utf9.IndexOf(sToFindMU);
                                                                    if (p1 != -1)

                                                                    {

                                                                        // p2 is searched from the start of the object. If no
                                                                        // closing mediaURL tag exists, p2 is -1, Substring
                                                                        // throws, and the catch below logs it and ends the
                                                                        // scan of this field.
                                                                        int p2 = utf9.IndexOf("</mediaURL>");

                                                                        // 10 is the length of "<mediaURL>", so the cut
                                                                        // starts at "TELREVEXCloud:". For example
                                                                        // "<mediaURL>TELREVEXCloud:/medias/videos/a%20b.mp4</mediaURL>"
                                                                        // gives "TELREVEXCloud:/medias/videos/a%20b.mp4",
                                                                        // and the replacements below turn it into "videos\a
                                                                        // b.mp4".
                                                                        string mediaURL1 = utf9.Substring(p1 + 10, p2 - p1 - 10);

                                                                        string mediaURLFinal1 = mediaURL1;

                                                                        mediaURLFinal1 = mediaURLFinal1.Replace("TELREVEXCloud:/medias/", "");

                                                                        mediaURLFinal1 = mediaURLFinal1.Replace("TELREVEXCloud:/Medias/", "");

                                                                        mediaURLFinal1 = mediaURLFinal1.Replace('/', '\\');

                                                                        mediaURLFinal1 = mediaURLFinal1.Replace("%20", " ");

                                                                        // maintenant il faut retrouver l'ID de ce media ...

                                                                        int idMedia = getIDFromName(v, mediaURLFinal1);

                                                                        if (mediaTVTID == 0)

                                                                        {

                                                                            // check if it is a capsule

                                                                            string mediaURLFinal2 = v.MediasDir + "\\misc\\";

                                                                            // The path is taken relative to the misc folder by
                                                                            // cutting off the length of MediasDir plus "\misc\".
                                                                            // For example, MediasDir "D:\M" and name
                                                                            // "D:\M\misc\databases\shop.xml" give
                                                                            // "databases\shop.xml". This relies on name starting
                                                                            // with that folder.
                                                                            mediaURLFinal2 = name.Substring(mediaURLFinal2.Length);

                                                                            mediaTVTID = getIDFromName(v, mediaURLFinal2);

                                                                        }

                                                                        // A link is created only when both ids resolved. The
                                                                        // last argument is true for links found inside the
                                                                        // parameter blob and false for links that come from
                                                                        // a posted field id below.
                                                                        if (idMedia != 0 && mediaTVTID != 0)

                                                                        {

                                                                            // must add this media to TELREVEXMedias_Data

                                                                            v.myTELREVEXHelper.TVT.tvtEVW.createTELREVEXMediasDatabasesSQL(idMedia, mediaTVTID, true);

                                                                        }

                                                                    }



                                                                }

                                                            }

                                                        }

                                                    }



                                                }

                                            }

                                        }

                                        catch (Exception ex)

                                        {

                                            AjouteDebug("updateDatasFromTable3 exception22= " + ex.Message);

                                        }



                                    }

                                    // A posted field that carries a nonzero numeric id stores it
                                    // in id, or in mid for databaseUserType 3. That choice ignores
                                    // databaseUserTypeSpecial. The id is then linked to this
                                    // database.
                                    if (el.employees[i].fields[k].id != "")

                                    {

                                        // there is an id, we must add it to mediaTVTID

                                        int idi = 0;

                                        try

                                        {

                                            idi = int.Parse(el.employees[i].fields[k].id);

                                        }

                                        catch { }

                                        if (idi != 0)

                                        {

                                            if (databaseUserType != 3)

                                            {

                                                xml.fields[l].records[j].id = idi;

                                            }

                                            else

                                            {
                                                xml.fields[l].records[j].mid = idi;

                                            }

                                            if (mediaTVTID == 0)

                                            {

                                                // check if it is a capsule

                                                string mediaURLFinal2 = v.MediasDir + "\\misc\\";

                                                mediaURLFinal2 = name.Substring(mediaURLFinal2.Length);

                                                mediaTVTID = getIDFromName(v, mediaURLFinal2);

                                            }

                                            if (mediaTVTID != 0)

                                            {

                                                // must add this media to TELREVEXMedias_Data

                                                v.myTELREVEXHelper.TVT.tvtEVW.createTELREVEXMediasDatabasesSQL(idi, mediaTVTID, false);

                                            }

                                        }

                                    }



                                    // l moves together with k so that stored and posted fields
                                    // stay paired.
                                    l++;

                                }

                            }
                            else
                            {

                                // searching validate
                                int l = 1;

                                // This path runs when no master copy was loaded: masterDb itself,
                                // or users who skipped the master load. The scan stops at the
                                // first stored field named validate and reads both the posted
                                // value and the stored value there. If no such field exists, both
                                // flags stay false.
                                for (int k = 0; k < lenX; k++)

                                {

                                    if (xml.fields[l].name == "validate")

                                    {

                                        if (el.employees[i].fields[k].val=="true")
                                        {
                                            newValidate = true;
                                        }
                                        if (xml.fields[l].records[j].val == "true")
                                        {
                                            oldValidate = true;
                                        }
                                        break;

                                    }

                                    l++;

                                }
                                AjouteDebug("updateDatasFromTableMDB databaseUserTypeSpecial=" + databaseUserTypeSpecial.ToString() + " oldValidate=" + oldValidate.ToString() + " newValidate=" + newValidate.ToString());
                                string databaseUserTypeName = "";
                                recordValidation toBeSaved1 = null;
                                // Defaults to 3. The databaseUserType 3 branch below changes it to
                                // 1 or 0, except when both the new and the old validate value are
                                // true. The value is written into the rebuilt tvtby blob and
                                // decides whether a validation entry is inserted.
                                int valMustValidateNewRecord = 3;
                                // Same level rule as the master check above, but here it reads
                                // field 7 of this file's own record. A missing blob, an unreadable
                                // blob or a tvtbyLevel below userType returns false before the
                                // save.
                                if (userType!=0)
                                {
                                    // the new Boss can put to accept what's on the new file
                                    if (xml.fields[7].records[j].val.StartsWith("data:application/xml;base64,"))
                                    {
                                        toBeSaved1 = loadRv(xml.fields[7].records[j].val);
                                        if (toBeSaved1 != null)
                                        {
                                            if (userType > toBeSaved1.tvtbyLevel)
                                            {
                                                AjouteDebug("insertDatasFromTable3 from user=" + v.userEmail + " no right to update this record (1)!!!");
                                                return false;
                                            }
                                        }
                                        else
                                        {
                                            AjouteDebug("insertDatasFromTable3 from user=" + v.userEmail + " error reading recordValidation");
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        AjouteDebug("insertDatasFromTable3 from user=" + v.userEmail + " no right to update this record!!!");
                                        return false;
                                    }
                                }
                                // Outcomes for databaseUserType 3: new true and old false clears
                                // the validate value, sets 1 and writes directly. New and old both
                                // true leave everything pending. New false and old true forces the
                                // posted validate back to "true" and stays pending. Both false
                                // sets 1 if the stored blob already had mustValidateNewRecord 1,
                                // otherwise 0, and both of those write directly.
                                if ((databaseUserType == 3) )
                                {
                                    AjouteDebug("updateDatasFromTable3 P6");
                                    if (toBeSaved1 == null)
                                    {
                                        AjouteDebug("updateDatasFromTable tvtby P1");
                                        if (xml.fields[7].records[j].val.StartsWith("data:application/xml;base64,"))
                                        {
                                            toBeSaved1=loadRv(xml.fields[7].records[j].val);
                                        }
                                    }
                                    AjouteDebug("doitFaireAttentionAValidate P4");

                                    if (newValidate)
                                    {
                                        AjouteDebug("doitFaireAttentionAValidate P5");
                                        // might be the first time
                                        if (oldValidate)
                                        {
                                            // it is a problem ... the person has no right to do this !!!!

                                        } else
                                        {
                                            AjouteDebug("doitFaireAttentionAValidate P5b");
                                            // this new Boss does have the right to unValidate everything
                                            el.employees[i].fields[7].val = "";
                                            // Posted index 7 and stored field 8 are the same
                                            // column because of the one-field offset, so both
                                            // copies of the validate value are cleared together.
                                            xml.fields[8].records[j].val = "";
                                            valMustValidateNewRecord = 1;
                                            databaseUserTypeSpecial = true;
                                        }

                                    } else
                                    {
                                        AjouteDebug("doitFaireAttentionAValidate P6");
                                        // the user does not want to validate this record and did not validate in the past ... this New Boss has the right but will invalidate this record Now ... 
                                        if (oldValidate)
                                        {
                                            AjouteDebug("doitFaireAttentionAValidate P6a");
                                            // put back "true" since the New Boss does not have the right to decide against the Chief
                                            el.employees[i].fields[7].val = "true";

                                        }
                                        else
                                        {
                                            if (toBeSaved1 !=null && toBeSaved1.mustValidateNewRecord==1)
                                            {
                                                AjouteDebug("doitFaireAttentionAValidate P6b");
                                                // the user had not the right to validate the record he created ... he cannot publish it now
                                                valMustValidateNewRecord = 1;
                                                databaseUserTypeSpecial = true;
                                            }
                                            else
                                            {
                                                AjouteDebug("doitFaireAttentionAValidate P6b");

                                                // the user had validate the record he created, he must repair something ... maybe a different date or name
                                                // but everything is normal ...
                                                valMustValidateNewRecord = 0;
                                                databaseUserTypeSpecial = true;
                                            }
                                        }
                                    }

                                }

                                // special update of the MDB 
                                AjouteDebug("updateDatasFromTableMDB V2 databaseUserTypeSpecial=" + databaseUserTypeSpecial.ToString() + " valMustValidateNewRecord=" + valMustValidateNewRecord);

                                // l1 pairs stored field l1 with posted field k, the same way l
                                // does in the first path.
                                int l1 = 1;

                                // Holds the extension of the last media value seen in this row,
                                // dot included. The tvtparam1 check further on reads it, so it
                                // only counts when the media field comes before tvtparam1 in field
                                // order.
                                string freeExtension = "";

                                for (int k = 0; k < lenX; k++)

                                {

                                    // Fields that masterDb handles itself (tvtdb, tvtid, tvtlast,
                                    // tvtby) clear this flag, so the generic write further down
                                    // does not overwrite them with posted values.
                                    bool updateLater = true;

                                    if (isMasterDB)

                                    {

                                        // The stored tvtdb and tvtid values are kept, and the
                                        // posted ones are ignored. After the record loop, the two
                                        // values choose which original database file receives the
                                        // master row.
                                        if (xml.fields[l1].name == "tvtdb")

                                        {

                                            unitBillingID = xml.fields[l1].records[j].val;

                                            updateLater = false;

                                        }

                                        if (xml.fields[l1].name == "tvtid")

                                        {

                                            try

                                            {

                                                deviceId = int.Parse(xml.fields[l1].records[j].val);

                                            }

                                            catch { }

                                            updateLater = false;

                                        }

                                        // The last-change stamp comes from the server clock, in
                                        // the dd/MM/yyyy HH:mm pattern. It is copied back into the
                                        // posted row so the caller sees the stored value.
                                        if (xml.fields[l1].name == "tvtlast")

                                        {

                                            xml.fields[l1].records[j].val = DateTime.Now.ToString("dd/MM/yyyy HH:mm", cult);

                                            el.employees[i].fields[k].val = xml.fields[l1].records[j].val;

                                            updateLater = false;

                                        }

                                        // If the stored tvtby is a blob, it is loaded unless the
                                        // userType check already loaded it. For any
                                        // databaseUserType other than 3, the consent fields are
                                        // stamped, mustValidateNewRecord is set to 2, and the
                                        // re-encoded blob is written to the file and the posted
                                        // row, with the pending validation entry for this id
                                        // removed. An unreadable blob only puts an error text into
                                        // the posted row.
                                        if (xml.fields[l1].name == "tvtby")

                                        {

                                            AjouteDebug("updateDatasFromTable tvtby P1");

                                            if (xml.fields[l1].records[j].val.StartsWith("data:application/xml;base64,"))

                                            {
                                                if (toBeSaved1 == null)
                                                {
                                                    toBeSaved1 = loadRv(xml.fields[l1].records[j].val);
                                                }

                                                if (toBeSaved1 != null)

                                                {

                                                    if (databaseUserType != 3)
                                                    {
                                                        // this is the boss consent validation
                                                        toBeSaved1.mustValidateNewRecord = 2;
                                                        toBeSaved1.telrevexConsentby = v.telrevexUser.Name;
                                                        toBeSaved1.telrevexConsentbyEmail = v.telrevexUser.email;
                                                        toBeSaved1.telrevexConsentbyDate = DateTime.Now.ToString("dd/MM/yyyy HH:mm", cult);

                                                        Byte[] bitmapData2 = Encoding.UTF8.GetBytes(SerializeObject(toBeSaved1));

                                                        string utf9 = Convert.ToBase64String(bitmapData2);

                                                        xml.fields[l1].records[j].val = "data:application/xml;base64," + utf9;

                                                        el.employees[i].fields[k].val = "data:application/xml;base64," + utf9;
                                                        // must remove the file in validation if it exists!!!

                                                        databaseValidationRemove(v, name, id);
                                                    }


                                                }

                                                else

                                                {
                                                    AjouteDebug("updateDatasFromTable tvtby P5");

                                                    el.employees[i].fields[k].val = "problem with tvtby string!";

                                                }

                                            }

                                            else

                                            {
                                                // When tvtby holds plain text rather than a blob, a
                                                // user with a databaseUserType other than 3 replaces
                                                // it with their own name.
                                                if (databaseUserType != 3)
                                                {
                                                    xml.fields[l1].records[j].val = v.telrevexUser.Name;

                                                    el.employees[i].fields[k].val = v.telrevexUser.Name;

                                                }

                                            }
                                            // For databaseUserType 3 the blob is rebuilt from
                                            // scratch. Only tvtbyLevel carries over from the
                                            // previous blob, and any consent fields are dropped. A
                                            // nonzero valMustValidateNewRecord also queues the
                                            // record for validation with the new blob.
                                            if (databaseUserType == 3)
                                            {
                                                
                                                AjouteDebug("doitFaireAttentionAValidate P7 valMustValidateNewRecord=" + valMustValidateNewRecord);
                                                int tvtbyLevel = 0;
                                                if (toBeSaved1 != null) tvtbyLevel = toBeSaved1.tvtbyLevel;
                                                toBeSaved1 = new recordValidation();
                                                toBeSaved1.mustValidateNewRecord = valMustValidateNewRecord;
                                                toBeSaved1.tvtby = v.telrevexUser.Name;
                                                toBeSaved1.tvtbyLevel = tvtbyLevel;
                                                toBeSaved1.tvtbyEmail = v.telrevexUser.email;
                                                toBeSaved1.tvtbyDate = DateTime.Now.ToString("dd/MM/yyyy HH:mm", cult);

                                                Byte[] bitmapData2 = Encoding.UTF8.GetBytes(SerializeObject(toBeSaved1));

                                                string utf9 = Convert.ToBase64String(bitmapData2);

                                                utf9 = "data:application/xml;base64," + utf9;
                                                
                                                AjouteDebug("doitFaireAttentionAValidate P8 k=" + l1 + " i=" + j + " j=" + k);
                                                xml.fields[l1].records[j].val = utf9;

                                                el.employees[i].fields[k].val = utf9;
                                                if (valMustValidateNewRecord!=0)
                                                {
                                                    AjouteDebug("doitFaireAttentionAValidate P8");
                                                    databaseValidationInsert(v, name, id, valMustValidateNewRecord, utf9);
                                                }
                                            }



                                            updateLater = false;

                                        }

                                    }

                                    // Once titre is set, no later field or row changes it.
                                    if (titre == "")

                                    {

                                        if (xml.fields[l1].name == "Titre" || xml.fields[l1].name == "titre" ||
                                            xml.fields[l1].name == "Nom" || xml.fields[l1].name == "nom")

                                        {

                                            titre = el.employees[i].fields[k].val;

                                            if (databaseUserTypeName != "")

                                            {

                                                AjouteDebugS(databaseUserTypeName + " titre=" + titre);

                                            }

                                        }

                                    }

                                    // In direct mode every pending edit on the field is cleared,
                                    // including fields whose value is then kept out of the generic
                                    // write.
                                    if ((databaseUserType != 3) || databaseUserTypeSpecial)
                                    { 
                                        // if we're not in masterDB mode update normally
                                        if (xml.fields[l1].records[j].mfl)
                                        {

                                            xml.fields[l1].records[j].mfl = false;

                                            xml.fields[l1].records[j].mval = "";

                                            xml.fields[l1].records[j].mid = 0;
                                        }
                                    }

                                    if (updateLater)

                                    {
                                        // The first three stored fields after the id (l1 from 1 to
                                        // 3) are always written directly. For a databaseUserType 3
                                        // user without databaseUserTypeSpecial, field 4 and later
                                        // go to mval with mfl set.
                                        if ((databaseUserType != 3) || databaseUserTypeSpecial || l1 < 4)
                                        {
                                            AjouteDebug("doitFaireAttentionAValidate set1 file=" + xml.fields[l1].name + " value=" + xml.fields[l1].records[j].val) ;
                                            xml.fields[l1].records[j].val = el.employees[i].fields[k].val;
                                        }
                                        else
                                        {
                                            // the user put the record in waiting mode for validation
                                            xml.fields[l1].records[j].mfl = true;
                                            xml.fields[l1].records[j].mval = el.employees[i].fields[k].val;
                                        }

                                        switch (xml.fields[l1].type)

                                        {

                                            case "media":

                                                AjouteDebug("here2 id=" + xml.fields[l1].records[j].id);

                                                try
                                                {
                                                    // A media field whose stored id is -100 builds one
                                                    // image from two video items. Posted field 11
                                                    // carries base64 XML parameters, and their command3
                                                    // must be "left;right" with two nonzero ids. If both
                                                    // files exist under MediasDir\videos, the combined
                                                    // images are written to temp\masterDb, and the
                                                    // resulting URL goes into this stored field and into
                                                    // posted field 8, which maps to stored field 9.
                                                    if (xml.fields[l1].records[j].id == -100) // this is a specific ID to create a stereoscopic image!!!
                                                    {
                                                        string addMediaObject = el.employees[i].fields[11].val;
                                                        AjouteDebug("updateDatasFromTable3 id=-100");
                                                        if (addMediaObject != "")
                                                        {
                                                            Byte[] bitmapData = Convert.FromBase64String(addMediaObject);

                                                            addMediaObject = Encoding.UTF8.GetString(bitmapData);
                                                            TVTAwesomiumParams xmlStr = new TVTAwesomiumParams();
                                                            TVTAwesomiumParams xmlStr1 = xmlStr.loadFromString(addMediaObject);
                                                            if (xmlStr1 == null || xmlStr.error != "") 
                                                            {
                                                                AjouteDebug("updateDatasFromTable3 id=-100 error1=" + xmlStr.error); 
                                                            }
                                                            else
                                                            {
                                                                if (xmlStr1.var4 == 0 || (xmlStr1.var4!=0))
                                                                {
                                                                    List<string> sts = xmlStr1.command3.Split(';').ToList();
                                                                    // Anything other than exactly two ";"-separated
                                                                    // parts skips the image step, but the parameters are
                                                                    // still re-serialized below.
                                                                    if (sts == null || sts.Count != 2) {}
                                                                    else
                                                                    {
                                                                        int left = 0;
                                                                        int right = 0;
                                                                        try
                                                                        {
                                                                            left = int.Parse(sts[0]);
                                                                        }
                                                                        catch { };
                                                                        try
                                                                        {
                                                                            right = int.Parse(sts[1]);
                                                                        }
                                                                        catch { };
                                                                        AjouteDebug("updateDatasFromTable3 left=" + left + " right=" + right);
                                                                        if (left != 0 && right != 0)
                                                                        {
                                                                            string leftName = getFullMediaItemName1(v, left, "");
                                                                            leftName = v.MediasDir + "\\videos\\" + leftName;
                                                                            // TrimEnd removes a trailing backslash. If the name
                                                                            // lookup returns an empty name, the path is then the
                                                                            // videos folder itself, and File.Exists returns
                                                                            // false for a folder.
                                                                            leftName = leftName.TrimEnd('\\');

                                                                            string rightName = getFullMediaItemName1(v, right, "");
                                                                            rightName = v.MediasDir + "\\videos\\" + rightName;
                                                                            rightName = rightName.TrimEnd('\\');

                                                                            AjouteDebug("updateDatasFromTable3 leftF=" + leftName + " rightF=" + rightName);

                                                                            if (File.Exists(leftName) && File.Exists(rightName))
                                                                            {
                                                                                int id2 = 0;
                                                                                try
                                                                                {
                                                                                    id2 = int.Parse(el.employees[i].EmpId);
                                                                                }
                                                                                catch { }
                                                                                string finalImage = Path.GetDirectoryName(name) + "\\temp\\masterDb\\idhigh_" + id2 + ".jpg";
                                                                                string mediumImage = Path.GetDirectoryName(name) + "\\temp\\masterDb\\id_" + id2 + ".jpg";
                                                                                AjouteDebug("updateDatasFromTable3 finalImage=" + finalImage);
                                                                                Combine2Images(v, leftName, rightName, finalImage, 1920, 360, mediumImage, 341, 65);
                                                                                // The result is turned into a cloud URL relative to
                                                                                // MediasDir. For example MediasDir "D:\M" and
                                                                                // "D:\M\db\temp\masterDb\idhigh_12.jpg" give
                                                                                // "TELREVEXCloud:/Medias/db/temp/masterDb/idhigh_12.jpg".
                                                                                finalImage = finalImage.Substring(v.MediasDir.Length + 1);
                                                                                AjouteDebug("updateDatasFromTable3 finalImage1=" + finalImage);
                                                                                finalImage = finalImage.Replace("\\", "/");
                                                                                finalImage = finalImage.Replace(" ", "%20");
                                                                                finalImage = "TELREVEXCloud:/Medias/" + finalImage;
                                                                                AjouteDebug("updateDatasFromTable3 finalImage2=" + finalImage);
                                                                                xml.fields[l1].records[j].val = finalImage;
                                                                                el.employees[i].fields[8].val = finalImage;

                                                                            }
                                                                        }
                                                                    }
                                                                    // var4 is set to 1 and the parameters are encoded
                                                                    // back into posted field 11, so the posted row comes
                                                                    // back with the updated parameters.
                                                                    xmlStr1.var4 = 1;
                                                                    bitmapData = Encoding.UTF8.GetBytes(SerializeObject(xmlStr1));
                                                                    el.employees[i].fields[11].val = Convert.ToBase64String(bitmapData);
                                                                    AjouteDebug("updateDatasFromTable3 [11].val=" + el.employees[i].fields[11].val);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    AjouteDebug("updateDatasFromTable3 id=-100 exception=" + ex.Message);
                                                }

                                                // msut see if the file has an extension

                                                int posPoint = xml.fields[l1].records[j].val.LastIndexOf('.');

                                                if (posPoint != -1)

                                                {

                                                    freeExtension = xml.fields[l1].records[j].val.Substring(posPoint);

                                                    AjouteDebug("updateDatasFromTable ext=" + freeExtension);

                                                }



                                                if (el.employees[i].fields[k].vals != null && el.employees[i].fields[k].vals.Count > 0 && el.employees[i].fields[k].val!="")

                                                {

                                                    for (int k1 = 0; k1 < el.employees[i].fields[k].vals.Count; k1++)

                                                    {

                                                        if ((databaseUserType != 3) || databaseUserTypeSpecial)

                                                        {

                                                            xml.fields[l1].records[j].val += ";" + el.employees[i].fields[k].vals[k1];

                                                        }

                                                        else

                                                        {

                                                            xml.fields[l1].records[j].mval += ";" + el.employees[i].fields[k].vals[k1];

                                                        }

                                                    }



                                                }

                                                break;

                                            case "decimal":

                                                if ((databaseUserType == 3) && !databaseUserTypeSpecial)

                                                {

                                                    xml.fields[l1].records[j].mval = convertToDecimal(el.employees[i].fields[k].val);

                                                }
                                                else
                                                {
                                                    xml.fields[l1].records[j].val = convertToDecimal(el.employees[i].fields[k].val);

                                                }

                                                break;

                                            case "rtf":

                                                if ((databaseUserType == 3) && !databaseUserTypeSpecial)

                                                {

                                                    xml.fields[l1].records[j].mval = xml.fields[l1].records[j].mval.Replace("<br>", "");
                                                    xml.fields[l1].records[j].mval = xml.fields[l1].records[j].mval.Replace("&#39;", "'");

                                                }
                                                else
                                                {

                                                    xml.fields[l1].records[j].val = xml.fields[l1].records[j].val.Replace("<br>", "");
                                                    xml.fields[l1].records[j].val = xml.fields[l1].records[j].val.Replace("&#39;", "'");

                                                }

                                                break;

                                        }

                                        // specific parsing of telrevexParam1 to see if we have multiple media selected

                                        if (xml.fields[l1].name == "tvtparam1" && !isMasterDB)
                                        {

                                            // we must isolate the ID of the medium and create a Link to TELREVEXMedias_Databases
                                            // the string is base64 encoded and may hold objects like
                                            // <addMediaObjectbase64>...</addMediaObjectbase64>, each one itself base64 encoded
                                            // and containing a <mediaURL>TELREVEXCloud:/medias/...</mediaURL>

                                            try

                                            {

                                                string addMediaObject = el.employees[i].fields[k].val;

                                                if (addMediaObject != "")
                                                {
                                                    // but first let's check if there's already an xml field containing <addMediaObjectbase64> .. </addMediaObjectbase64>

                                                    byte[] bitmapData = Convert.FromBase64String(addMediaObject);

                                                    var utf8 = Encoding.UTF8.GetString(bitmapData);

                                                    if (utf8.Contains("<addMediaObjectbase64>"))
                                                    {

                                                        while (utf8.Contains("<addMediaObjectbase64>"))

                                                        {

                                                            int p1 = utf8.IndexOf("<addMediaObjectbase64>");

                                                            if (p1 != -1)

                                                            {

                                                                utf8 = utf8.Substring(p1 + 22);

                                                                p1 = utf8.IndexOf("</addMediaObjectbase64>");

                                                                if (p1 != -1)

                                                                {

                                                                    // this is the object that we must look at

                                                                    string addMediaString = utf8.Substring(0, p1);

                                                                    // we must look in this string if the <mediaURL> of the object

                                                                    utf8 = utf8.Substring(p1);

                                                                    bitmapData = Convert.FromBase64String(addMediaString);

                                                                    string utf9 = Encoding.UTF8.GetString(bitmapData);

                                                                    string sToFindMU = "<mediaURL>TELREVEXCloud:";
                                                                    if (utf9.Contains(sToFindMU))
                                                                    {

                                                                        p1 = utf9.IndexOf(sToFindMU);
                                                                        if (p1 != -1)

                                                                        {

                                                                            int p2 = utf9.IndexOf("</mediaURL>");

                                                                            // 10 skips "<mediaURL>"; the result keeps the
                                                                            // "TELREVEXCloud:" scheme so the replacements below
                                                                            // can strip the /medias/ or /Medias/ prefix.
                                                                            string mediaURL1 = utf9.Substring(p1 + 10, p2 - p1 - 10);

                                                                            string mediaURLFinal1 = mediaURL1;

                                                                            mediaURLFinal1 = mediaURLFinal1.Replace("TELREVEXCloud:/medias/", "");

                                                                            mediaURLFinal1 = mediaURLFinal1.Replace("TELREVEXCloud:/Medias/", "");

                                                                            mediaURLFinal1 = mediaURLFinal1.Replace('/', '\\');

                                                                            mediaURLFinal1 = mediaURLFinal1.Replace("%20", " ");

                                                                            // maintenant il faut retrouver l'ID de ce media ...

                                                                            int idMedia = getIDFromName(v, mediaURLFinal1);

                                                                            if (mediaTVTID == 0)

                                                                            {

                                                                                // check if it is a capsule

                                                                                string mediaURLFinal2 = v.MediasDir + "\\misc\\";

                                                                                mediaURLFinal2 = name.Substring(mediaURLFinal2.Length);

                                                                                mediaTVTID = getIDFromName(v, mediaURLFinal2);

                                                                            }

                                                                            if (idMedia != 0 && mediaTVTID != 0)

                                                                            {

                                                                                // must add this media to TELREVEXMedias_Data

                                                                                v.myTELREVEXHelper.TVT.tvtEVW.createTELREVEXMediasDatabasesSQL(idMedia, mediaTVTID,true);

                                                                            }

                                                                        }



                                                                    }

                                                                }

                                                            }

                                                        }



                                                    }

                                                }

                                            }

                                            catch (Exception ex)

                                            {

                                                AjouteDebug("updateDatasFromTable3 exception22-1= " + ex.Message);

                                            }



                                        }
                                        else
                                        {

                                            if (xml.fields[l1].name == "tvtparam1" && freeExtension == ".pdf" && isMasterDB)
                                            {
                                                putJournalizationLog = true;
                                            }

                                        }
                                        // Same id handling as in the first path: nonzero ids go to
                                        // id, or to mid for databaseUserType 3, and are linked
                                        // with the last argument false.
                                        if (el.employees[i].fields[k].id != "")
                                        {
                                            // there is an id, we must add it to mediaTVTID
                                            int idi = 0;
                                            try
                                            {
                                                idi = int.Parse(el.employees[i].fields[k].id);
                                            }
                                            catch { }

                                            if (idi != 0)
                                            {
                                                if (databaseUserType != 3)
                                                {
                                                    xml.fields[l1].records[j].id = idi;
                                                }
                                                else
                                                {
                                                    xml.fields[l1].records[j].mid = idi;
                                                }

                                                if (mediaTVTID == 0)
                                                {
                                                    // check if it is a capsule

                                                    string mediaURLFinal2 = v.MediasDir + "\\misc\\";
                                                    mediaURLFinal2 = name.Substring(mediaURLFinal2.Length);
                                                    mediaTVTID = getIDFromName(v, mediaURLFinal2);
                                                }
                                                if (mediaTVTID != 0)
                                                {
                                                    // must add this media to TELREVEXMedias_Data
                                                    v.myTELREVEXHelper.TVT.tvtEVW.createTELREVEXMediasDatabasesSQL(idi, mediaTVTID, false);
                                                }
                                            }
                                        }

                                    }

                                    l1++;

                                }

                            }
                            // The check's text is only written to the debug log; it does not block
                            // or change the update.
                            if (putJournalizationLog)
                            {
                                string myJournalization1 = "";
                                verifieSiRecordValide(v, xml, j, ref myJournalization1);
                                if (myJournalization1 != "")
                                {
                                    AjouteDebug("verifieSiRecordValide2 name=" + name + "\r\n" + myJournalization1);
                                }
                            }

                            break;

                        }

                    }
                    // This block runs once for every posted row after its search, whether or not
                    // the row matched. For masterDb, a nonzero databaseID argument is stored in
                    // var4. Otherwise databaseID takes the numeric var4 value, or 0 if var4 is not
                    // numeric, and later steps use it.
                    if(isMasterDB)
                    {
                        // must update database in the end
                        int pV = 0;
                        if (xml.var4 != null && xml.var4 != "")
                        {
                            try
                            {
                                pV = int.Parse(xml.var4);
                            }
                            catch { }
                        }
                        if (databaseID!=0)
                        {
                            xml.var4 = databaseID.ToString();
                        }
                        else
                        {
                            databaseID = pV;
                        }
                        // The master row is copied back to its own database only for a
                        // databaseUserType other than 3, and only when this row found both tvtdb
                        // and a numeric tvtid.
                        if (databaseUserType != 3 && unitBillingID!="" && deviceId!=0)
                        {

                            // The target file is tvtdb plus ".xml" in the same folder. The
                            // comparison with name stops the master file from updating itself.
                            string masterDBName = Path.GetDirectoryName(name) + "\\" + unitBillingID + ".xml";

                            if (masterDBName!=name)
                            {
                                updateOriginalDatabaseFromMDB(v, masterDBName, origName, xml, name, deviceId, newRecordFound);

                            }
                        }
                        // specialType 16 and specialType 18 each call a different rebuild helper
                        // with the resolved databaseID, and each needs a non-empty
                        // specialTypeParameter.
                        if (xml.specialType==16  && xml.specialTypeParameter != "")
                        {
                            // this is a masterDB record containing a visioscreen portion
                            // we must extract the portion and recreate a visioscreen database for this Vitrine

                            createVisioscreenVitrine(v, xml, databaseID);
                        }
                        if (xml.specialType == 18 && xml.specialTypeParameter != "")
                        {
                            // this is a masterDB record containing a visioscreen portion
                            // we must extract the portion and recreate a visioscreen database for this Pied
                            createVisioscreenPied(v, xml, databaseID);
                        }


                    }
                    else
                    {
                        // employees
                        if (!el.ePLVMode)
                        {

                            string masterDBName = Path.GetDirectoryName(name) + "\\masterDb.xml";

                            if (File.Exists(masterDBName))
                            {
                                if ((xml.flag1 & 0x100) == 0x100)
                                {
                                    updateDatasFromTableMDBSimple(v, masterDBName, origName,ext+".xml");
                                }
                                else
                                {
                                    newRecordFound = updateDatasFromTableMDB(v, masterDBName, origName, xml, name, id, newRecordFound, databaseUserTypeSpecial);
                                    if (el != null && el.employees != null && el.employees.Count > 0)
                                    {
                                        FileInfo fileInfo = new FileInfo(masterDBName);

                                        el.employees[0].mdbId = newRecordFound.ToString();
                                        el.employees[0].mdbLast = fileInfo.LastWriteTime.ToString("dd/MM/yyyy HH:mm:ss", cult);
                                    }
                                }
                            }
                        }
                    }
                }

                creeTousDirectory(name);

                // The save happens once, after all rows. Every refusal above returns before this
                // point, so a batch is either saved whole or not saved at all.
                xml.saveMyXML(name,false,false);
                saved = true;
                saveLogForMDB(v, xml, name, origName, "updateDatasFromTable3 count=" + xml.fields[0].records.Count +" id=" +idEmp,v.telrevexUser, "");

                // A save error reported through xml.error is only logged; saved stays true.
                if (xml.error != "") AjouteDebug("!!!! saveMyXML1  for " + name + " Error=" + xml.error);
                // must update lastmodified for name
                if (el != null && el.employees != null && el.employees.Count > 0 && File.Exists(name))
                {

                    // The first posted row gets the edited file's write time. mdbLast is set to
                    // the same value, replacing the master file time set in the mirroring step.
                    FileInfo fileInfo = new FileInfo(name);
                    el.employees[0].databaseLastModified = fileInfo.LastWriteTime.ToString("dd/MM/yyyy HH:mm:ss", cult);
                    el.employees[0].mdbLast = el.employees[0].databaseLastModified;

                }
                // For TVRDJ a companion file is updated if it exists. Its name comes from
                // replacing ".xml" with "bis.xml", so "D:\x\TVRDJ.xml" becomes
                // "D:\x\TVRDJbis.xml". Replace acts on every ".xml" in the path.
                if (string.Compare(ext, "TVRDJ", StringComparison.OrdinalIgnoreCase) == 0)

                {
                    // OK we must open the masterSubElements bis file and update similar elements that concerns the archive

                    string fileNameBis = name.Replace(".xml", "bis.xml");

                    if (File.Exists(fileNameBis))
                    {

                        norvanixUpdateRDJBis(v, xml, fileNameBis);
                    }
                }
                // specific roulette configuration
                if (name.ToLower().Contains("configuration_roulette\\parametres.xml"))
                {
                    try
                    {
                        string devStr = xml.fields[5].records[0].val;
                        int devInt = 0;
                        try
                        {
                            devInt=int.Parse(devStr);
                        } catch { }
                        if (devInt!=0)
                        {
                            // we must send a command to URLTempo and change to schedule 0
                            AjouteDebug("!!!!! updateDatasFromTable configuration_roulette_parametres.xml device=" + devInt+" origName="+origName);
                            everyWhereConnection eVW = configureEVW(v,false);
                            if (eVW.status)
                            {
                                // origName becomes a cloud URL: backslashes turn into "/", spaces
                                // into %20, ";" into %3B, and the databases prefix and ".xml" are
                                // added. For example, "shop\Configuration_Roulette\Parametres"
                                // ends in ".../shop/Configuration_Roulette/Parametres.xml", and
                                // the case-sensitive Replace on the next line gives
                                // ".../shop/Tableau_des_gains/Roulette.xml".
                                string origName1 = origName.Replace("\\", "/");
                                origName1 = origName1.Replace(" ", "%20");
                                origName1 = origName1.Replace(";", "%3B");
                                origName1 = "TELREVEXCloud:/Medias/misc/databases/"+origName1+ ".xml";
                                string rouletteString = origName1.Replace("Configuration_Roulette/Parametres.xml", "Tableau_des_gains/Roulette.xml");
                                List<int> deviceIds = new List<int>();
                                deviceIds.Add(devInt);
                                string command = "092¤setininodesilent Media UserVariable2=" + rouletteString + ";setininodesilent Media UserVariable3=" + origName1;

                                string scheduleLevelsStr = xml.fields[6].records[0].val;
                                int scheduleLevelsInt = 0;
                                try
                                {
                                    scheduleLevelsInt = int.Parse(scheduleLevelsStr);
                                }
                                catch { }
                                AjouteDebug("!!!!! updateDatasFromTable scheduleLevel=" + scheduleLevelsInt + " levels=" + scheduleLevelsStr);
                                // A nonzero schedule level is saved for the device under its full
                                // name and added to the command with forward slashes.
                                if (scheduleLevelsInt != 0)
                                {
                                    scheduleLevelsStr = v.myTELREVEXHelper.getFullScheduleLevelName(v.telrevexUser, scheduleLevelsInt);
                                    string err = "";
                                    v.myTELREVEXHelper.saveComputerScheduleLevel(devInt, scheduleLevelsInt, scheduleLevelsStr, ref err);
                                    scheduleLevelsStr = scheduleLevelsStr.Replace('\\', '/');
                                    command += ";changeschedulelevel " + scheduleLevelsStr;
                                }
                                    // The command is prefixed with "1!", the connection's numeric
                                    // id and "!", and is sent to the single device id.
                                    command = "1!" + eVW.myNumID + "!" + command;
                                AjouteDebug("!!!!! updateDatasFromTable send for device Id=" + devInt + " com:" + command);
                                eVW.oserviceEVW.sendCommandPPCDebut1(deviceIds.ToArray(), command, eVW.myNumID);
                            }
                        }
                    } catch { }
                }
                    // Bit 0x40 of flag2 triggers the checkout update with every id that matched
                    // during this call.
                    if ((xml.flag2 & 0x40) != 0)
                {
                    // Must update point_de_controle_habillage_hebdomadaire
                    norvanixUpdateCheckout(v, xml, name, origName,donesIds);

                }
                // For masterDb with a known databaseID, the schedule comes from var5, or 0 if var5
                // is not numeric. Thumbnails are rebuilt, and the counters command is sent unless
                // stored field 8 of the last matched record is empty or "false" while the last
                // row's oldValidate is false as well.
                if (isMasterDB && databaseID!=0)
                {
                    // for MasterDB we must take the ScheduleList selected for the masterDB
                    int scheduleLevels = 0;
                    try
                    {
                        scheduleLevels = int.Parse(xml.var5);
                    }
                    catch { }

                    bool finalValidateValue = true;

                    try
                    {
                        // A newRecordFound of 0 skips the read and keeps the value true, which
                        // covers both the first record and no match at all. An index outside the
                        // records throws, and the empty catch keeps true.
                        if (newRecordFound != 0)
                        {
                            if (xml.fields[8].records[newRecordFound].val == "" || xml.fields[8].records[newRecordFound].val == "false") finalValidateValue = false;
                        }
                    }
                    catch { }
                    AjouteDebug("!!!!! updateDatasFromTable finalValidateValue=" + finalValidateValue.ToString() + " oldValidate="+ oldValidate.ToString());

                    makeThumbnailsForMasterDb(v, xml, name);
                    if (finalValidateValue || (!finalValidateValue && oldValidate))
                    {
                        sendCommandEveryWhereMasterDbUpdateCounters(v, databaseID, scheduleLevels, idEmp);
                    }

                }
                // Model propagation needs a file other than masterDb, mustUpdateModel set, exactly
                // one posted row and a nonzero databaseID. The media item is fetched by company id
                // and databaseID, and a null result is only logged.
                if (!isMasterDB && el.mustUpdateModel && el != null && el.employees != null && el.employees.Count == 1 && databaseID != 0)
                {
                    AjouteDebug("!!!!! updateDatasFromTable must update all sub database! databaseID=" + databaseID);
                    MediaItems mdbItem = v.myTELREVEXHelper.TVT.tvtEVW.getMediaItemFromIdSQL(v.myTELREVEXHelper.TVT.myCompanyID, databaseID);
                    if (mdbItem == null)
                    {
                        AjouteDebug("!!!!! updateDatasFromTable cannot get MediasItem");

                    } else
                    {
                        findAllSameModel(v, name, xml, mdbItem, false);
                    }
                       
                }
             
                // Bit 0x8 of flag2 writes one job file per matching record. Unlike the main loop,
                // this search does not stop at the first match, so duplicate stored ids each
                // produce a job.
                if ((xml.flag2 & 0x8)!=0)
                {
                    // must send a websocket job for each updated record
                    AjouteDebug("Obtarex P1 count=" + el.employees.Count);
                    try
                    {
                        for (int i = 0; i < el.employees.Count; i++)
                        {
                            int id = 0;
                            try
                            {
                                id = int.Parse(el.employees[i].EmpId);
                            }
                            catch { }
                            AjouteDebug("Obtarex P2 id=" + id);
                            // we must look if this new id is already in... if the submit did happens twice
                            for (int j = 0; j < xml.fields[0].records.Count; j++)
                            {
                                int id1 = 0;
                                try
                                {
                                    id1 = int.Parse(xml.fields[0].records[j].val);
                                }
                                catch { }
                                if (id == id1)
                                {


                                    AjouteDebug("Obtarex P3 found");
                                    // Stored field 4 holds the target ids, and commas are turned
                                    // into ";". Stored field 5 holds the channel.
                                    string ids = xml.fields[4].records[j].val.Replace(',',';');

                                    string channel = xml.fields[5].records[j].val;
                                    Guid gid = Guid.NewGuid();
                                    string guidStr = gid.ToString();
                                    // Only the 12 hex digits after the last hyphen of a new GUID
                                    // name the job file, com_<digits>.xml, under
                                    // TVToolsDir\wsNew\jobs.
                                    int pos1 = guidStr.LastIndexOf('-');
                                    if (pos1 != -1)
                                    {
                                        guidStr = guidStr.Substring(pos1 + 1);
                                        string fileWebSocket = v.TVToolsDir + "\\wsNew\\jobs\\com_" + guidStr + ".xml";
                                        AjouteDebug("envoieCommandeWebSocket Obtarex to ids=" + ids + " for channel=" + channel + " filename=" + fileWebSocket);
                                        creeTousDirectory(fileWebSocket);
                                        GeneralParams toBeSent = new GeneralParams();
                                        toBeSent.com = 10;
                                        toBeSent.var1 = 0;
                                        toBeSent.var2 = 0;
                                        toBeSent.var3 = 2;  // is authorized
                                        toBeSent.command1 = origName; // file name
                                        // command2 carries the current tick count, and command5
                                        // carries the same moment in the culture's date pattern.
                                        toBeSent.command2 = DateTime.Now.Ticks.ToString();
                                        toBeSent.command3 = ids;  // ids of the Msg
                                        toBeSent.command4 = channel;
                                        toBeSent.command5 = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss", cult);

                                        toBeSent.write(fileWebSocket);

                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        AjouteDebug("updateDatasFromTable Obtarex Exception=" + ex.Message);

                    }
                }

            }

            catch (Exception ex)

            {

                // Any failure in the main block is only logged. If it happens before the save, the
                // method returns false, but the action log below is still written.
                AjouteDebug("updateDatasFromTable Exception=" + ex.Message);

            }

            try

            {

                // The action log is written on every path that reaches here, saved or not. It uses
                // Compteur as the user id.
                int userId = v.telrevexUser.Compteur;

                // must add a log for this user with the current schedule

                logs tosave = new logs();

                tosave.dt = DateTime.Now;

                // idElt is filled only for a nonzero databaseID, which for masterDb may be the
                // value read back from var4.
                if (databaseID != 0) tosave.idElt = databaseID;

                tosave.idUser = userId;

                tosave.type = 16; // update record manual

                // titre may be empty, in which case the log keeps only the original name and the
                // record label.
                tosave.Param1 = origName + " record: " + titre;

                AjouteDebug("updateDatasFromTable put log=" + tosave.Param1);

                v.myTELREVEXHelper.TVT.tvtEVW.sauveLogs(tosave, userId);

            }

            catch (Exception ex)

            {

                AjouteDebug("updateDatasFromTable Exception1=" + ex.Message);

            }

            // true only if the save line above completed.
            return saved;

        }

  
    }

}

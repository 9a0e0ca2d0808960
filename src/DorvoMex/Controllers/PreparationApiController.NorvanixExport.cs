/*
 * Builds a downloadable store report workbook from a tracking workbook template, the licence
 * database and live device lists, and returns its URL in the params object. Access checks and the
 * choice of schedule level come first, then the list of levels (sll), all computers (tvtcl),
 * device states (dl) and the level dictionary (sllD) are each fetched once. A first workbook is
 * read to fill NORVANIXDataList with stores and their devices from sheet 0, and NORVANIXLicences
 * with licence orders from sheet 1 through trouveIE. Licence orders are then checked against the
 * licence database, but only debug lines come out of that step. A second template is filled: a
 * summary on sheet 0, per-store detail on sheet 1, renewal lists on sheets 2 to 5 and the order
 * list on sheet 6, then it is saved under a GUID-based name.
 */
using DevExpress.Spreadsheet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Http;
using QuaviZo.sources;
using DorvoMex.Models;

namespace DorvoMex.Controllers
{
    public partial class PreparationApiController : ApiController
    {

        /// <summary>
        /// Builds the store report workbook and returns telrevexParams with command1 "OK" and
        /// command2 set to the download URL. Returns null when the user, rights, email or schedule
        /// levels rule the request out, and sets command1 to "error" on any exception that escapes
        /// the inner handlers.
        /// </summary>
        private TVTAwesomiumParams norvanixExportDatas(myViewBag v, TVTAwesomiumParams telrevexParams)
        {
            try
            {
                AjouteDebug("norvanixExportDatas");
                if (v == null || v.telrevexUser == null) { return null; }
                if (v.userEmail == "") { return null; }
                // Index 41 of the rights array gates this export; a zero value means no access and
                // the method returns null without touching telrevexParams.
                if (v.telrevexUser.R.rights[41] == 0) { return null; }
                List<ScheduleLevels> sll = null;
                // var1 of the incoming params selects the schedule level; zero means the level is
                // picked from the user's starting level instead of being given by the caller.
                int scheduleLevelId = telrevexParams.var1;
                if (scheduleLevelId == 0)
                {
                    scheduleLevelId = 7823; // Norvanix-France
                    // The full name of the user's starting level is lowercased and searched for
                    // "norvanix-danemark"; a match selects the second default id, and anything
                    // else, including a null name, keeps the first. For example, a starting level
                    // whose full name holds "Norvanix-Danemark" anywhere yields 12438.
                    string levelName = getFullMediaItemName1(v, v.telrevexUser.startingLevelVideos, "");
                    if (levelName != null) { levelName = levelName.ToLower(); }
                    if (levelName != null && levelName.Contains("norvanix-danemark")) { scheduleLevelId = 12438; } // Norvanix-Danemark
                }
                AjouteDebug("norvanixExportDatas id=" + scheduleLevelId);

                // For the two default ids a second gate applies: only the five listed account
                // emails go on, and any other user gets null. The first address is compared as
                // stored; the other four are compared against the lowercased email.
                if (scheduleLevelId == 7823 || scheduleLevelId == 12438)
                {
                    if (v.telrevexUser.email != "user1@accounts.example"
                        && v.telrevexUser.email.ToLower() != "store-dk@accounts.example"
                        && v.telrevexUser.email.ToLower() != "store@accounts.example"
                        && v.telrevexUser.email.ToLower() != "store-d@accounts.example"
                        && v.telrevexUser.email.ToLower() != "store-j@accounts.example") { return null; }
                    sll = v.myTELREVEXHelper.TVT.tvtEVW.getScheduleLevelsListSQL(v.myTELREVEXHelper.TVT.myCompanyID, v.telrevexUser, scheduleLevelId, 1, "");
                    if (sll != null && sll.Count > 0)
                    {
                        // Walking backwards lets RemoveAt(j) drop an entry without shifting the
                        // entries still to visit. A level survives when the fifth character of its
                        // name is a hyphen, so "ABCD-North" stays and "ABC-North" goes, unless its
                        // lowercased name is one of the three named exceptions.
                        for (int j = sll.Count - 1; j >= 0; j--)
                        {
                            bool found = false;
                            string name = sll[j].name;
                            if (name.Length > 4)
                            {
                                if (name[4] == '-') { found = true; }
                            }
                            if (name.ToLower() == "humelab") { found = true; }
                            if (name.ToLower() == "norvanix_rennes") { found = true; }
                            if (name.ToLower() == "norvanix_thias") { found = true; }
                            if (!found)
                            {
                                sll.RemoveAt(j);
                            }
                        }
                    }
                    else { AjouteDebug("norvanixExportDatas A nothing!"); }
                }
                else
                {
                    AjouteDebug("norvanixExportDatas A3");
                    // Any other level id fetches its list with 1 replaced by 0 and keeps every
                    // returned level, with no name filtering.
                    sll = v.myTELREVEXHelper.TVT.tvtEVW.getScheduleLevelsListSQL(v.myTELREVEXHelper.TVT.myCompanyID, v.telrevexUser, scheduleLevelId, 0, "");
                }
                // Nothing is opened or written when no levels remain. The sort order set here is
                // the row order of every output sheet, and sll[0] is the store used later when the
                // licence order sheet is filtered to one store.
                if (sll == null || sll.Count == 0) { AjouteDebug("norvanixExportDatas sll is null!!"); return null; }
                sll.Sort();

                // dl holds device state entries; it may be null or empty, and every later use
                // checks that first. It feeds the "Green Devices" column (state 3) and the name,
                // date and level shown for template devices.
                List<everyWhereDatas> dl = getEtatDiffuseurs(v);

                // The same computer list is filtered per level for both the summary and the detail
                // sheets, so it is fetched once here instead of once per level.
                List<TVTComputer> tvtcl = v.myTELREVEXHelper.TVT.tvtEVW.getTELREVEXComputersSQL(0, "", 0);
                if (tvtcl == null || tvtcl.Count == 0) { AjouteDebug("norvanixExportDatas tvtcl is null!!"); return null; }
                // sllD maps ids to schedule levels; it is used to resolve level names from the
                // command audit, to test whether a computer sits under a level through
                // verifieSiLevelDansStartingLevel, and to print a device's level full name.
                Dictionary<int, ScheduleLevels> sllD = v.myTELREVEXHelper.getScheduleLevels(v.telrevexUser, true);
                if (sllD == null) { AjouteDebug("norvanixExportDatas sllD is null!!"); return null; }

                int deviceCount = 0;

                // Both lists outlive the first workbook: NORVANIXDataList gets one entry per store
                // block of the template, and NORVANIXLicences is filled by trouveIE. The output
                // pass reads both to match stores by storeId and licences by normalised code.
                List<norvanixExportDatasC1> NORVANIXDataList = new List<norvanixExportDatasC1>();
                List<norvanixExportDatasC3> NORVANIXLicences = new List<norvanixExportDatasC3>();
                // Any failure while reading the template is logged and swallowed here, so the
                // export still goes on with whatever stores and licence orders were collected
                // before the failure.
                try
                {
                    using (Workbook workbook = new Workbook())
                    {
                        // A store block whose id cannot be read takes the id of the previous
                        // block; the first block falls back to 0. Two blocks can therefore share
                        // one storeId.
                        int defaultStoreID = 0;
                        // tempDt holds the last purchase date read from column B. A device row
                        // whose B cell is blank or not a date inherits the previous device row's
                        // date, across store blocks too, and starts from 1900-01-01 when no date
                        // has been seen yet.
                        DateTime tempDt = new DateTime(1900, 1, 1);
                        AjouteDebug("norvanixExportDatas F1");
                        // The template path is built from the application directory held in the
                        // Application["Configuration"] entry, so that entry must be set before
                        // this runs.
                        configuration conf = System.Web.HttpContext.Current.Application["Configuration"] as configuration;
                        string fi6 = conf.applicationDir + "\\Suivi NORVANIX.xlsx";
                        workbook.LoadDocument(fi6, DocumentFormat.Xlsx);
                        Worksheet worksheet = workbook.Worksheets[0];
                        workbook.Worksheets.ActiveWorksheet = workbook.Worksheets[0];
                        AjouteDebug("norvanixExportDatas F2");
                        int rowIndex;
                        string columnName = "";
                        string s = "";
                        // rowIndex only ever increases through both sheet scans, so the template
                        // is read top to bottom in one pass with no row visited twice by the
                        // header search.
                        rowIndex = 1;
                        Cell cell;
                        // Each pass finds the next store header, meaning a column A cell that
                        // starts with "NORVANIX", and reads the device rows under it. The loop
                        // stops once 100 rows in a row contain no header.
                        while (true)
                        {
                            int i;
                            // Up to 100 rows are scanned for a column A value starting with
                            // "NORVANIX". On a hit, rowIndex stays on that header row. Reaching i
                            // == 100 means 100 rows in a row held no header, which ends the whole
                            // store scan.
                            for (i = 0; i < 100; i++)
                            {
                                columnName = "A" + rowIndex.ToString();
                                cell = worksheet.Cells[columnName];
                                string sA = cell.Value.ToString();
                                if (sA.StartsWith("NORVANIX"))
                                {
                                    s = sA;
                                    break;
                                }
                                rowIndex++;
                            }
                            if (i >= 100) { break; }
                            // on peut trouver son ID ici
                            int tempRowIndex = rowIndex + 1;
                            columnName = "A" + tempRowIndex.ToString();
                            cell = worksheet.Cells[columnName];
                            string sID = cell.Value.ToString(); int storeID = 0;
                            if (sID != "")
                            {
                                try { storeID = int.Parse(sID); }
                                catch { }
                            }
                            if (storeID == 0)
                            {
                                tempRowIndex = rowIndex + 2;
                                columnName = "A" + tempRowIndex.ToString();
                                cell = worksheet.Cells[columnName];
                                sID = cell.Value.ToString();
                                if (sID != "")
                                {
                                    try { storeID = int.Parse(sID); }
                                    catch { }
                                }
                                AjouteDebug("norvanixExportDatas !!! for " + s + " found ID=" + storeID);

                            }
                            if (storeID == 0) { storeID = defaultStoreID; }
                            norvanixExportDatasC1 fe = new norvanixExportDatasC1();
                            fe.storeId = storeID;
                            fe.store = s;
                            // The device loop starts on the header row itself (i == 0 skips the
                            // header test), reads at most 1000 rows and stops at the next header.
                            // Because it breaks with rowIndex on that next header, the outer scan
                            // finds it again at once with i == 0.
                            i = 0;
                            for (i = 0; i < 1000; i++)
                            {
                                if (i != 0)
                                {
                                    columnName = "A" + rowIndex.ToString();
                                    cell = worksheet.Cells[columnName];
                                    string sA = cell.Value.ToString();
                                    if (sA.StartsWith("NORVANIX")) { break; }
                                }
                                string serialNumber = "", mac = "", nom = "", licence = "";
                                columnName = "D" + rowIndex.ToString();
                                cell = worksheet.Cells[columnName];
                                string s2 = cell.Value.ToString();
                                // A row counts as a device only when column D is non-empty and
                                // does not start with "num" in any case; other rows still advance
                                // rowIndex. Columns C, E and F give the name, MAC and licence of
                                // that row.
                                if (s2 != "" && !s2.ToLower().StartsWith("num"))
                                {
                                    serialNumber = s2;

                                    columnName = "E" + rowIndex.ToString();
                                    cell = worksheet.Cells[columnName];
                                    mac = cell.Value.ToString();
                                    // The MAC loses its colons and outer spaces here, but its
                                    // letter case is kept; every later MAC comparison lowercases
                                    // both sides.
                                    mac = mac.Replace(":", "");
                                    mac = mac.Trim();
                                    mac = mac.TrimStart();

                                    columnName = "C" + rowIndex.ToString();
                                    cell = worksheet.Cells[columnName];
                                    s2 = cell.Value.ToString();
                                    nom = s2.Trim();

                                    columnName = "F" + rowIndex.ToString();
                                    cell = worksheet.Cells[columnName];
                                    s2 = cell.Value.ToString();
                                    licence = s2.Trim();

                                    columnName = "B" + rowIndex.ToString();
                                    cell = worksheet.Cells[columnName];
                                    s2 = cell.Value.ToString();
                                    // The purchase date changes only when column B is non-empty
                                    // and holds a true date value; any exception while reading it
                                    // is ignored and the carried date stays.
                                    if (s2 != "")
                                    {
                                        try
                                        {
                                            if (cell.Value.IsDateTime)
                                            {
                                                DateTime tempDt2 = cell.Value.DateTimeValue;
                                                tempDt = tempDt2;
                                            }
                                        }
                                        catch
                                        {
                                        }
                                    }

                                    norvanixExportDatasC2 de = new norvanixExportDatasC2();
                                    de.mac = mac;
                                    de.serialNumber = serialNumber;
                                    de.dateAchat = tempDt;
                                    de.nomPlayer = nom;
                                    de.licence = licence;
                                    fe.devices.Add(de);
                                    deviceCount++;
                                }
                                rowIndex++;
                            }
                            // A store is added even when no device rows were found, and its id
                            // becomes the fallback for the next block.
                            NORVANIXDataList.Add(fe);
                            defaultStoreID = storeID;
                        }// while
                        // Licence names are normalised in place by trimming, removing hyphens and
                        // lowercasing, so "AB12-CD34" becomes "ab12cd34". This matches the form
                        // given to sLic below, and this list is then passed to trouveIE.
                        List<TVTLicenceItem> lic = v.myTELREVEXHelper.TVT.tvtEVW.getTVTLicenceItemListSQL(0, 2, "");
                        for (int j = 0; j < lic.Count; j++)
                        {
                            string name = lic[j].name;
                            name = name.Trim();
                            name = name.TrimStart();
                            name = name.Replace("-", "");
                            lic[j].name = name.ToLower();
                        }
                        // The second template sheet lists licence orders. Its rows are found by
                        // the same 100-row scan, but a row qualifies when its column H contains a
                        // hyphen.
                        worksheet = workbook.Worksheets[1];
                        rowIndex = 1;
                        while (true)
                        {
                            int i;
                            string s1 = "";
                            for (i = 0; i < 100; i++)
                            {
                                // licence sur colonne H
                                columnName = "H" + rowIndex.ToString();
                                cell = worksheet.Cells[columnName];
                                s1 = cell.Value.ToString();
                                if (s1 != null && s1 != "" && s1.Contains('-')) { break; }
                                rowIndex++;
                            }
                            if (i >= 100) { break; }
                            if (s1 != null && s1 != "" && s1.Contains('-'))
                            {
                                // licence holds the normalised code used for matching, while
                                // licence2 keeps the raw text from column H for display on the
                                // order sheet.
                                string sLic = s1;
                                sLic = sLic.Trim(); sLic = sLic.TrimStart(); sLic = sLic.Replace("-", "");
                                sLic = sLic.ToLower();
                                // The DateTimeValue and NumericValue reads can throw on cells that
                                // are not dates or numbers; such a row is logged and dropped, and
                                // scanning goes on with the next row.
                                try
                                {
                                    norvanixExportDatasC3 newl = new norvanixExportDatasC3();
                                    newl.licence = sLic;
                                    newl.licence2 = s1;
                                    columnName = "A" + rowIndex.ToString();
                                    cell = worksheet.Cells[columnName];
                                    newl.dateAchat = cell.Value.DateTimeValue;
                                    columnName = "F" + rowIndex.ToString();
                                    cell = worksheet.Cells[columnName];
                                    newl.dateRelance = cell.Value.DateTimeValue;
                                    columnName = "G" + rowIndex.ToString();
                                    cell = worksheet.Cells[columnName];
                                    newl.dateExpiration = cell.Value.DateTimeValue;
                                    columnName = "B" + rowIndex.ToString();
                                    cell = worksheet.Cells[columnName];
                                    newl.numeroCommande = cell.Value.ToString();
                                    columnName = "C" + rowIndex.ToString();
                                    cell = worksheet.Cells[columnName];
                                    newl.refQuarolio = cell.Value.ToString();
                                    columnName = "D" + rowIndex.ToString();
                                    cell = worksheet.Cells[columnName];
                                    newl.refInterne = cell.Value.ToString();
                                    columnName = "E" + rowIndex.ToString();
                                    cell = worksheet.Cells[columnName];
                                    newl.Qte = (int)cell.Value.NumericValue;

                                    // trouveIE links the order to a store and adds it to
                                    // NORVANIXLicences; the returned store is not used here.
                                    norvanixExportDatasC1 fe2 = trouveIE(NORVANIXDataList, NORVANIXLicences, lic, newl);
                                }
                                catch (Exception ex)
                                {
                                    AjouteDebug("norvanixExportDatas Exception error11:" + ex.Message);
                                }
                            }
                            // Moving past the row just handled is what lets the next scan start
                            // below it; without it the same qualifying row would be found on every
                            // pass and the loop would never end.
                            rowIndex++;
                        }  // while
                    }
                }
                catch (Exception ex)
                {
                    AjouteDebug("norvanixExportDatas Exception error1:" + ex.Message);
                }

                // If chercheLicenses throws, lp stays null and is logged, and getLCommandes1 is
                // still called with null.
                List<Produit1> lp = null;
                try
                {
                    lp = chercheLicenses(true, 0).ToList();
                }
                catch { }
                if (lp == null) { AjouteDebug("norvanixExportDatas lp=null!!"); }
                else
                { }
                // Today's date at midnight is written as the last connected date of every template
                // device found in dl.
                DateTime dateToDay = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                // The command audit below only writes debug lines: licCount counts each missing
                // licence and each mismatch, and licCountN sums the licence numbers involved. It
                // does not change the workbook.
                List<LCommande> commandes = getLCommandes1(v, lp, 2, 2113);
                if (commandes != null && commandes.Count > 0)
                {
                    AjouteDebug("norvanixExportDatas A1 commandes.Count=" + commandes.Count);
                    int licCount = 0, licCountN = 0;
                    for (int i = 0; i < commandes.Count; i++)
                    {
                        LCommande com = commandes[i];
                        if (com.lics != null && com.lics.Count > 0)
                        {
                            for (int j = 0; j < com.lics.Count; j++)
                            {
                                ScheduleLevels dsl = null;
                                // The command's level name is lowercased and compared with the
                                // lowercased full name of every entry in sllD. The loop does not
                                // break, so the last match wins. An empty or unmatched name is
                                // logged and that licence is skipped.
                                string slName = com.lics[j].ScheduleLevel.ToLower();
                                if (slName == "")
                                {
                                    AjouteDebug("!!!norvanixExportDatas not normal for command id=" + com.CommandeId + " date achat=" + com.Date_Achat_Licences + " commentaire=" + com.Commentaires);
                                    AjouteDebug("!!!norvanixExportDatas no schedule level name");
                                    continue;
                                }
                                foreach (int key in sllD.Keys)
                                {
                                    if (sllD[key].fullName.ToLower() == slName) { dsl = sllD[key]; }
                                }
                                if (dsl == null)
                                {
                                    AjouteDebug("!!!norvanixExportDatas not normal for command id=" + com.CommandeId + " date achat=" + com.Date_Achat_Licences + " commentaire=" + com.Commentaires);
                                    AjouteDebug("!!!norvanixExportDatas no schedule level found for " + slName);
                                    continue;
                                }
                                // The command's code is looked up in the level's licences either
                                // as given or in the hyphenated form returned by
                                // convertToLicenceWithMinus; the first match gives pos.
                                List<TVTLicenceItem> licList = v.myTELREVEXHelper.TVT.tvtEVW.getTVTLicenceItemListSQL(dsl.compteur);
                                if (licList != null && licList.Count > 0)
                                {
                                    string s = com.lics[j].Code;
                                    string s2 = convertToLicenceWithMinus(s);
                                    int pos = -1;
                                    for (int k = 0; k < licList.Count; k++)
                                    {
                                        if (licList[k].name == s || licList[k].name == s2)
                                        {
                                            pos = k;
                                            break;
                                        }
                                    }
                                    if (pos == -1)
                                    {
                                        AjouteDebug("NorvanixExportDatas for command id=" + com.CommandeId + " date achat=" + com.Date_Achat_Licences
                                                  + " nbre Licence=" + com.lics[j].Nb_Licences + " for + " + slName + " id=" + dsl.compteur
                                              );
                                        AjouteDebug("!!!norvanixExportDatas licence not found1 in BraraLin Database for code=" + com.lics[j].Code);
                                        licCount++;
                                        continue;
                                    }
                                    // putArgument is called before nbreDiffs and dtEnd are
                                    // compared, as it is everywhere in this method before those
                                    // fields are read.
                                    licList[pos].putArgument();
                                    // A count mismatch raises licCount by one and licCountN by the
                                    // ordered number; a date mismatch raises only licCount. A
                                    // licence wrong on both counts twice in licCount. For example,
                                    // ordered 5 against 3 found gives licCount + 1 and licCountN +
                                    // 5.
                                    if (licList[pos].nbreDiffs != com.lics[j].Nb_Licences)
                                    {
                                        licCount++;
                                        licCountN += com.lics[j].Nb_Licences;
                                        AjouteDebug("NorvanixExportDatas for command id=" + com.CommandeId + " date achat=" + com.Date_Achat_Licences
                                           + " nbre Licence=" + com.lics[j].Nb_Licences + " for + " + slName + " id=" + dsl.compteur
                                       );
                                        AjouteDebug("!!!norvanixExportDatas for licence=" + com.lics[j].Code
                                            + " found difference " + licList[pos].nbreDiffs + " " + com.lics[j].Nb_Licences);
                                    }
                                    if (licList[pos].dtEnd != com.lics[j].Date_ExpirationD)
                                    {
                                        licCount++;
                                        AjouteDebug("NorvanixExportDatas for command id=" + com.CommandeId + " date achat=" + com.Date_Achat_Licences
                                           + " nbre Licence=" + com.lics[j].Nb_Licences + " for + " + slName + " id=" + dsl.compteur
                                       );
                                        AjouteDebug("!!!norvanixExportDatas for licence=" + com.lics[j].Code
                                            + " found Date difference " + licList[pos].dtEnd.ToShortDateString() + com.lics[j].Date_ExpirationD.ToShortDateString());
                                    }
                                }
                                else
                                {
                                    AjouteDebug("NorvanixExportDatas for command id=" + com.CommandeId + " date achat=" + com.Date_Achat_Licences
                                       + " nbre Licence=" + com.lics[j].Nb_Licences + " for + " + slName + " id=" + dsl.compteur
                                   );
                                    AjouteDebug("!!!norvanixExportDatas licence not found in BraraLin Database");
                                    // When the level has no licences at all, the whole order line
                                    // counts as missing, adding one to licCount and its licence
                                    // number to licCountN.
                                    licCount++;
                                    licCountN += com.lics[j].Nb_Licences;
                                }
                            }
                        }
                        else
                        {
                            AjouteDebug("!!!norvanixExportDatas no licence for command id=" + com.CommandeId + " date achat=" + com.Date_Achat_Licences + " commentaire=" + com.Commentaires);
                        }
                    }
                    AjouteDebug("!!!norvanixExportDatas licCount=" + licCount + " licCountN=" + licCountN);
                }
                else
                {
                    AjouteDebug("norvanixExportDatas LCommands=null!!");
                }
                AjouteDebug("norvanixExportDatas AFin");
                // This second template must hold at least seven sheets, because indices 0 to 6 are
                // all written. BeginUpdate and EndUpdate bracket every write, and the workbook is
                // disposed when the using block ends.
                using (Workbook workbook = new Workbook())
                {
                    configuration conf = System.Web.HttpContext.Current.Application["Configuration"] as configuration;
                    string fi6 = conf.applicationDir + "\\exportNORVANIX.xlsx";
                    workbook.LoadDocument(fi6, DocumentFormat.Xlsx);
                    Worksheet worksheet = workbook.Worksheets[0];

                    workbook.Unit = DevExpress.Office.DocumentUnit.Point;
                    workbook.BeginUpdate();

                    int rowIndex;
                    string columnName = "";
                    rowIndex = 1;
                    Cell cell;
                    // Totals are built while the per-level rows are written; the total row gets
                    // deviceCount1, deviceCount3 and licCount1 in columns B to D.
                    int deviceCount1 = 0;
                    int deviceCount2 = 0;
                    int deviceCount3 = 0;
                    int licCount1 = 0;
                    columnName = "A" + rowIndex.ToString();
                    cell = worksheet.Cells[columnName];
                    cell.Value = "Store";
                    columnName = "B" + rowIndex.ToString();
                    cell = worksheet.Cells[columnName];
                    cell.Value = "Devices EVW";
                    columnName = "C" + rowIndex.ToString();
                    cell = worksheet.Cells[columnName];
                    cell.Value = "Green Devices";
                    columnName = "D" + rowIndex.ToString();
                    cell = worksheet.Cells[columnName];
                    cell.Value = "License count";

                    rowIndex++;
                    // Each level in sll gets one summary row. levLicCount adds nbreDiffs only for
                    // licences whose dtEnd is not yet past, so a level with licences for 5 devices
                    // ending next year and 3 that ended last month shows 5.
                    for (int i = 0; i < sll.Count; i++)
                    {
                        int levId = sll[i].compteur;
                        int levDeviceCount = 0;
                        int levDeviceCount2 = 0;
                        int levDeviceCount3 = 0;
                        int levLicCount = 0;
                        List<TVTLicenceItem> lic = v.myTELREVEXHelper.TVT.tvtEVW.getTVTLicenceItemListSQL(sll[i].compteur);
                        if (lic != null && lic.Count > 0)
                        {
                            for (int j = 0; j < lic.Count; j++)
                            {
                                lic[j].putArgument();
                                if (lic[j].dtEnd >= DateTime.Now)
                                {

                                    levLicCount += lic[j].nbreDiffs;
                                }
                            }
                        }
                        licCount1 += levLicCount;
                        // A computer counts when its type is 2, its Level is non-zero, its
                        // lowercased PCName does not start with "_" and
                        // verifieSiLevelDansStartingLevel places its level under levId. The dl
                        // loop applies the same filter, and only entries with state 3 reach column
                        // C.
                        for (int j = 0; j < tvtcl.Count; j++)
                        {
                            string scl = tvtcl[j].PCName;
                            scl = scl.ToLower();
                            if (tvtcl[j].Level != 0
                                && tvtcl[j].type == 2
                                && !(scl.StartsWith("_")))
                            {
                                bool ret = v.myTELREVEXHelper.verifieSiLevelDansStartingLevel(sllD, v.telrevexUser, tvtcl[j].Level, levId);
                                if (ret)
                                {
                                    levDeviceCount++;
                                }
                            }
                        }
                        deviceCount1 += levDeviceCount;
                        if (dl != null && dl.Count > 0)
                        {
                            for (int j = 0; j < dl.Count; j++)
                            {
                                string scl = dl[j].computer.PCName;
                                scl = scl.ToLower();
                                if (dl[j].computer.level != 0
                                    && dl[j].computer.type == 2
                                    && !(scl.StartsWith("_")))
                                {
                                    bool ret = v.myTELREVEXHelper.verifieSiLevelDansStartingLevel(sllD, v.telrevexUser, dl[j].computer.level, levId);
                                    if (ret)
                                    {
                                        levDeviceCount2++;
                                        if (dl[j].state == 3)
                                        {
                                            levDeviceCount3++;
                                        }
                                    }
                                }
                            }
                        }
                        deviceCount2 += levDeviceCount2;
                        deviceCount3 += levDeviceCount3;
                        columnName = "A" + rowIndex.ToString();
                        cell = worksheet.Cells[columnName];
                        cell.Value = sll[i].name;
                        columnName = "B" + rowIndex.ToString();
                        cell = worksheet.Cells[columnName];
                        cell.Value = levDeviceCount;
                        columnName = "C" + rowIndex.ToString();
                        cell = worksheet.Cells[columnName];
                        cell.Value = levDeviceCount3;
                        columnName = "D" + rowIndex.ToString();
                        cell = worksheet.Cells[columnName];
                        cell.Value = levLicCount;
                        AjouteDebug("norvanixExportDatas level=" + sll[i].name + " count=" + levDeviceCount + " count2=" + levDeviceCount2 + " devCountTG=" + levDeviceCount3 + " liCountT=" + levLicCount);
                        rowIndex++;
                    }
                    // The total row sits two rows below the last level row; with three levels on
                    // rows 2 to 4, rowIndex is 5 after the loop and the total lands on row 7.
                    rowIndex += 2;
                    columnName = "A" + rowIndex.ToString();
                    cell = worksheet.Cells[columnName];
                    cell.Value = "total";
                    columnName = "B" + rowIndex.ToString();
                    cell = worksheet.Cells[columnName];
                    cell.Value = deviceCount1;
                    columnName = "C" + rowIndex.ToString();
                    cell = worksheet.Cells[columnName];
                    cell.Value = deviceCount3;
                    columnName = "D" + rowIndex.ToString();
                    cell = worksheet.Cells[columnName];
                    cell.Value = licCount1;
                    AjouteDebug("norvanixExportDatas total licence" + licCount1);
                    workbook.Worksheets.ActiveWorksheet = workbook.Worksheets[1];
                    worksheet = workbook.Worksheets[1];
                    rowIndex = 1;

                    // The detail sheet covers only levels whose compteur equals the storeId of
                    // some template store; others are skipped. Each covered store gets a heading
                    // row, a licence table, a device table and a gap of two rows.
                    for (int i = 0; i < sll.Count; i++)
                    {
                        norvanixExportDatasC1 fe = null;
                        if (NORVANIXDataList != null && NORVANIXDataList.Count > 0)
                        {
                            for (int j = 0; j < NORVANIXDataList.Count; j++)
                            {
                                if (NORVANIXDataList[j].storeId == sll[i].compteur)
                                {
                                    fe = NORVANIXDataList[j]; break;
                                }
                            }
                        }
                        if (fe == null) { continue; }
                        int levId = sll[i].compteur;
                        int levDeviceCount1 = 0;
                        int levDeviceCount2 = 0;
                        int levDeviceCount3 = 0;
                        int levLicCount = 0;
                        List<TVTLicenceItem> lic = v.myTELREVEXHelper.TVT.tvtEVW.getTVTLicenceItemListSQL(sll[i].compteur);
                        if (lic != null && lic.Count > 0)
                        {
                            for (int j = 0; j < lic.Count; j++)
                            {
                                lic[j].putArgument();
                                if (lic[j].dtEnd >= DateTime.Now)
                                {
                                    levLicCount += lic[j].nbreDiffs;
                                }
                            }
                        }
                        // deviceL uses the same filter as the summary's column B, so each store's
                        // Devices Count here equals its Devices EVW value on sheet 0.
                        List<TVTComputer> deviceL = new List<TVTComputer>();
                        for (int j = 0; j < tvtcl.Count; j++)
                        {
                            string scl = tvtcl[j].PCName;
                            scl = scl.ToLower();
                            if (tvtcl[j].Level != 0
                                && tvtcl[j].type == 2
                                && !(scl.StartsWith("_")))
                            {
                                bool ret = v.myTELREVEXHelper.verifieSiLevelDansStartingLevel(sllD, v.telrevexUser, tvtcl[j].Level, levId);
                                if (ret)
                                {
                                    deviceL.Add(tvtcl[j]);
                                }
                            }
                        }
                        columnName = "A" + rowIndex.ToString();
                        cell = worksheet.Cells[columnName];
                        cell.Value = "Store";
                        columnName = "B" + rowIndex.ToString();
                        cell = worksheet.Cells[columnName];
                        cell.Value = "Devices Count";
                        columnName = "C" + rowIndex.ToString();
                        cell = worksheet.Cells[columnName];
                        cell.Value = "License count";
                        rowIndex++;
                        columnName = "A" + rowIndex.ToString();
                        cell = worksheet.Cells[columnName];
                        cell.Value = sll[i].name;
                        columnName = "B" + rowIndex.ToString();
                        cell = worksheet.Cells[columnName];
                        cell.Value = deviceL.Count;
                        cell.NumberFormat = "#####";
                        columnName = "C" + rowIndex.ToString();
                        cell = worksheet.Cells[columnName];
                        cell.Value = levLicCount;
                        cell.NumberFormat = "#####";
                        rowIndex++;
                        columnName = "B" + rowIndex.ToString();
                        cell = worksheet.Cells[columnName];
                        cell.Value = "Licence Code";
                        columnName = "C" + rowIndex.ToString();
                        cell = worksheet.Cells[columnName];
                        cell.Value = "License Start Date";
                        columnName = "D" + rowIndex.ToString();
                        cell = worksheet.Cells[columnName];
                        cell.Value = "License End Date";
                        columnName = "E" + rowIndex.ToString();
                        cell = worksheet.Cells[columnName];
                        cell.Value = "License Device Number";
                        columnName = "F" + rowIndex.ToString();
                        cell = worksheet.Cells[columnName];
                        cell.Value = "Num Commande";
                        columnName = "G" + rowIndex.ToString();
                        cell = worksheet.Cells[columnName];
                        cell.Value = "Votre Ref Quarolio";
                        columnName = "H" + rowIndex.ToString();
                        cell = worksheet.Cells[columnName];
                        cell.Value = "Ref interne Quarolio";
                        columnName = "I" + rowIndex.ToString();
                        cell = worksheet.Cells[columnName];
                        cell.Value = "Date Expiration";
                        rowIndex++;
                        if (lic != null && lic.Count > 0)
                        {
                            for (int j = 0; j < lic.Count; j++)
                            {
                                columnName = "B" + rowIndex.ToString();
                                cell = worksheet.Cells[columnName];
                                cell.Value = lic[j].name;
                                columnName = "C" + rowIndex.ToString();
                                cell = worksheet.Cells[columnName];
                                cell.Value = lic[j].dtStart;
                                columnName = "D" + rowIndex.ToString();
                                cell = worksheet.Cells[columnName];
                                cell.Value = lic[j].dtEnd;
                                columnName = "E" + rowIndex.ToString();
                                cell = worksheet.Cells[columnName];
                                cell.Value = lic[j].nbreDiffs;
                                // recherche info code quarolio
                                string nom = lic[j].name;
                                nom = nom.Trim();
                                nom = nom.TrimStart();
                                nom = nom.Replace("-", "");
                                nom = nom.ToLower();
                                if (fe.licences != null && fe.licences.Count > 0)
                                {
                                    for (int k = 0; k < fe.licences.Count; k++)
                                    {
                                        if (fe.licences[k].licence == nom)
                                        {
                                            columnName = "F" + rowIndex.ToString();
                                            cell = worksheet.Cells[columnName];
                                            cell.Value = fe.licences[k].numeroCommande;
                                            columnName = "G" + rowIndex.ToString();
                                            cell = worksheet.Cells[columnName];
                                            cell.Value = fe.licences[k].refQuarolio;
                                            columnName = "H" + rowIndex.ToString();
                                            cell = worksheet.Cells[columnName];
                                            cell.Value = fe.licences[k].refInterne;
                                            columnName = "I" + rowIndex.ToString();
                                            cell = worksheet.Cells[columnName];
                                            cell.Value = fe.licences[k].dateExpiration;
                                        }
                                    }
                                }
                                // Licences whose end date has passed are still listed, with
                                // "expired" in column J.
                                if (lic[j].dtEnd < DateTime.Now)
                                {
                                    columnName = "J" + rowIndex.ToString();
                                    cell = worksheet.Cells[columnName];
                                    cell.Value = "expired";
                                }
                                rowIndex++;
                            }
                        }
                        rowIndex++;
                        // The device table is written only when the template listed devices for
                        // this store; without them no live devices are listed either.
                        if (fe.devices != null && fe.devices.Count > 0)
                        {
                            columnName = "B" + rowIndex.ToString();
                            cell = worksheet.Cells[columnName];
                            cell.Value = "Purchase Date";
                            columnName = "C" + rowIndex.ToString();
                            cell = worksheet.Cells[columnName];
                            cell.Value = "Serial Number";
                            columnName = "D" + rowIndex.ToString();
                            cell = worksheet.Cells[columnName];
                            cell.Value = "MAC Address";
                            columnName = "E" + rowIndex.ToString();
                            cell = worksheet.Cells[columnName];
                            cell.Value = "BraraLin Licence";
                            columnName = "F" + rowIndex.ToString();
                            cell = worksheet.Cells[columnName];
                            cell.Value = "Device Name";
                            columnName = "G" + rowIndex.ToString();
                            cell = worksheet.Cells[columnName];
                            cell.Value = "Last Connected Date";
                            columnName = "H" + rowIndex.ToString();
                            cell = worksheet.Cells[columnName];
                            cell.Value = "Schedule Level";
                            rowIndex++;
                            // Live licences are cut to 14 characters and written back into
                            // deviceL. Each live device is matched by normalised, lowercased MAC
                            // to the first template device with that MAC. A different template
                            // licence sets licence2 to "fichier:<template> device:<live>", and a
                            // missing one sets it to "new:<live>". The template licence is then
                            // replaced by the live one.
                            for (int j = 0; j < deviceL.Count; j++)
                            {
                                deviceL[j].putArgument();
                                string lic1 = deviceL[j].licence;
                                if (lic1 != "")
                                {
                                    if (lic1.Length > 14)
                                    {
                                        lic1 = lic1.Substring(0, 14);
                                        deviceL[j].licence = lic1;
                                    }
                                }
                                string ss = deviceL[j].MAC.ToLower();
                                ss = ss.Replace(":", "");
                                ss = ss.Trim();
                                ss = ss.TrimStart();
                                for (int j1 = 0; j1 < fe.devices.Count; j1++)
                                {
                                    if (fe.devices[j1].mac.ToLower() == ss)
                                    {
                                        if (fe.devices[j1].licence != "")
                                        {
                                            if (fe.devices[j1].licence != lic1)
                                            {
                                                fe.devices[j1].licence2 = "fichier:" + fe.devices[j1].licence + " device:" + lic1;
                                            }
                                        }
                                        else
                                        {
                                            fe.devices[j1].licence2 = "new:" + lic1;
                                        }
                                        fe.devices[j1].licence = lic1;
                                        break;
                                    }

                                }
                            }
                            // Each template device gets one row with its date, serial and MAC in B
                            // to D. Columns E to H come from the first dl entry with the same MAC,
                            // otherwise from the first matching deviceL entry, and otherwise stay
                            // empty.
                            for (int j = 0; j < fe.devices.Count; j++)
                            {
                                columnName = "B" + rowIndex.ToString();
                                cell = worksheet.Cells[columnName];
                                cell.Value = fe.devices[j].dateAchat;
                                columnName = "C" + rowIndex.ToString();
                                cell = worksheet.Cells[columnName];
                                cell.Value = fe.devices[j].serialNumber;
                                columnName = "D" + rowIndex.ToString();
                                cell = worksheet.Cells[columnName];
                                cell.Value = fe.devices[j].mac;
                                if (dl != null && dl.Count > 0)
                                {
                                    bool found = false;
                                    for (int j3 = 0; j3 < dl.Count; j3++)
                                    {
                                        string ss = dl[j3].computer.MAC.ToLower();
                                        ss = ss.Replace(":", "");
                                        ss = ss.Trim();
                                        ss = ss.TrimStart();
                                        if (ss == fe.devices[j].mac.ToLower())
                                        {
                                            found = true;
                                            columnName = "E" + rowIndex.ToString();
                                            cell = worksheet.Cells[columnName];
                                            string lic1 = fe.devices[j].licence;
                                            if (lic1 != "")
                                            {
                                                if (lic1.Length > 14)
                                                {
                                                    lic1 = lic1.Substring(0, 14);
                                                }
                                                // The licence is marked with "(!!!)" when its first
                                                // 14 characters are not exactly the name of one of
                                                // this level's licences, as returned by the database
                                                // without normalising.
                                                bool found2 = false;
                                                if (lic != null && lic.Count > 0)
                                                {
                                                    for (int j1 = 0; j1 < lic.Count; j1++)
                                                    {
                                                        if (lic[j1].name == lic1)
                                                        {
                                                            found2 = true;
                                                            break;
                                                        }
                                                    }
                                                }
                                                if (found2)
                                                {
                                                    // When licence2 was set in the first pass, it is
                                                    // shown instead of the bare licence, so the cell
                                                    // shows how the template and live values differ.
                                                    if (fe.devices[j].licence2 != "") cell.Value = fe.devices[j].licence2; else cell.Value = lic1;
                                                }
                                                else
                                                {
                                                    if (fe.devices[j].licence2 != "") cell.Value = "(!!!)" + fe.devices[j].licence2; else cell.Value = "(!!!)" + lic1;
                                                }
                                            }
                                            columnName = "F" + rowIndex.ToString();
                                            cell = worksheet.Cells[columnName];
                                            cell.Value = dl[j3].name;
                                            columnName = "G" + rowIndex.ToString();
                                            cell = worksheet.Cells[columnName];
                                            cell.Value = dateToDay;
                                            columnName = "H" + rowIndex.ToString();
                                            cell = worksheet.Cells[columnName];
                                            // The level column shows the full name of the sllD
                                            // entry whose compteur equals the dl computer's level,
                                            // or "Not found:" followed by the level number.
                                            bool found3 = false;
                                            foreach (int key in sllD.Keys)
                                            {
                                                if (sllD[key].compteur == dl[j3].computer.level)
                                                {
                                                    cell.Value = sllD[key].fullName; found3 = true; break;
                                                }
                                            }
                                            if (!found3)
                                            {
                                                cell.Value = "Not found:" + dl[j3].computer.level;
                                            }
                                            break;
                                        }
                                    }
                                    if (!found)
                                    {
                                        // found turns true only on a MAC match and the loop breaks
                                        // right after writing, so only the first matching live
                                        // device fills columns E to H.
                                        for (int j2 = 0; j2 < deviceL.Count; j2++)
                                        {
                                            string ss = deviceL[j2].MAC.ToLower();
                                            ss = ss.Replace(":", "");
                                            ss = ss.Trim();
                                            ss = ss.TrimStart();
                                            if (fe.devices[j].mac.ToLower() == ss)
                                            {
                                                found = true;
                                            }
                                            if (found)
                                            {
                                                deviceL[j2].putArgument();
                                                columnName = "E" + rowIndex.ToString();
                                                cell = worksheet.Cells[columnName];
                                                string lic1 = deviceL[j2].licence;
                                                if (lic1 != "")
                                                {
                                                    if (lic1.Length > 14)
                                                    {
                                                        lic1 = lic1.Substring(0, 14);
                                                    }
                                                    bool found2 = false;
                                                    if (lic != null && lic.Count > 0)
                                                    {
                                                        for (int j1 = 0; j1 < lic.Count; j1++)
                                                        {
                                                            if (lic[j1].name == lic1)
                                                            {
                                                                found2 = true;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    if (found2) cell.Value = lic1;
                                                    else cell.Value = "(!!!)" + lic1;
                                                }
                                                columnName = "F" + rowIndex.ToString();
                                                cell = worksheet.Cells[columnName];
                                                cell.Value = deviceL[j2].PCName;
                                                columnName = "G" + rowIndex.ToString();
                                                cell = worksheet.Cells[columnName];
                                                cell.Value = deviceL[j2].lastModified;
                                                columnName = "H" + rowIndex.ToString();
                                                cell = worksheet.Cells[columnName];
                                                cell.Value = deviceL[j2].levelName;
                                                break;
                                            }
                                        }
                                    }
                                }
                                rowIndex++;
                            }
                            // Live devices under this store whose MAC appears in none of this
                            // store's template devices are appended as extra rows, with the MAC
                            // shown without colons in column D.
                            for (int j2 = 0; j2 < deviceL.Count; j2++)
                            {
                                bool ret = true;
                                string ss = deviceL[j2].MAC.ToLower();
                                ss = ss.Replace(":", "");
                                ss = ss.Trim();
                                ss = ss.TrimStart();
                                for (int j = 0; j < fe.devices.Count; j++)
                                {
                                    if (fe.devices[j].mac.ToLower() == ss)
                                    {
                                        ret = false;
                                        break;
                                    }
                                }
                                if (ret)
                                {
                                    columnName = "D" + rowIndex.ToString();
                                    cell = worksheet.Cells[columnName];
                                    string ss2 = deviceL[j2].MAC;
                                    ss2 = ss2.Replace(":", "");
                                    ss2 = ss2.Trim();
                                    ss2 = ss2.TrimStart();
                                    cell.Value = ss2;
                                    columnName = "E" + rowIndex.ToString();
                                    cell = worksheet.Cells[columnName];
                                    string lic1 = deviceL[j2].licence;
                                    if (lic1 != "")
                                    {
                                        if (lic1.Length > 14)
                                        {
                                            lic1 = lic1.Substring(0, 14);
                                        }
                                        bool found2 = false;
                                        if (lic != null && lic.Count > 0)
                                        {
                                            for (int j1 = 0; j1 < lic.Count; j1++)
                                            {
                                                if (lic[j1].name == lic1)
                                                {
                                                    found2 = true;
                                                    break;
                                                }
                                            }
                                        }
                                        if (found2) cell.Value = lic1;
                                        else cell.Value = "(!!!)" + lic1;
                                    }
                                    columnName = "F" + rowIndex.ToString();
                                    cell = worksheet.Cells[columnName];
                                    cell.Value = deviceL[j2].PCName;
                                    columnName = "G" + rowIndex.ToString();
                                    cell = worksheet.Cells[columnName];
                                    cell.Value = deviceL[j2].lastModified;
                                    columnName = "H" + rowIndex.ToString();
                                    cell = worksheet.Cells[columnName];
                                    cell.Value = deviceL[j2].levelName;

                                    // on regarde si il ne fait pas partie d'un autre IE
                                    if (NORVANIXDataList != null && NORVANIXDataList.Count > 0)
                                    {
                                        for (int j3 = 0; j3 < NORVANIXDataList.Count; j3++)
                                        {
                                            // Other template stores are searched for the same MAC,
                                            // and column B names the store that lists it. Stores
                                            // sharing this storeId, including ones that took it
                                            // through the fallback id, are skipped as well.
                                            if (NORVANIXDataList[j3].storeId == fe.storeId) { continue; }
                                            if (NORVANIXDataList[j3].devices != null && NORVANIXDataList[j3].devices.Count > 0)
                                            {
                                                for (int j4 = 0; j4 < NORVANIXDataList[j3].devices.Count; j4++)
                                                {
                                                    string ss3 = NORVANIXDataList[j3].devices[j4].mac.ToLower();
                                                    ss3 = ss3.Replace(":", "");
                                                    ss3 = ss3.Trim();
                                                    ss3 = ss3.TrimStart();
                                                    if (ss == ss3)
                                                    {
                                                        columnName = "B" + rowIndex.ToString();
                                                        cell = worksheet.Cells[columnName];
                                                        cell.Value = NORVANIXDataList[j3].store + " (device found)";
                                                        break;
                                                    }
                                                }
                                            }

                                        }
                                    }
                                    rowIndex++;
                                }

                            }
                        }
                        // Two empty rows separate one store's section from the next.
                        rowIndex += 2;
                    }
                    // feuille des licences
                    DateTime startDate = new DateTime(DateTime.Now.Year, 1, 1);
                    for (int year = 0; year < 4; year++)
                    {
                        startDate = startDate.AddYears(1);
                        DateTime endDate = startDate.AddYears(1);
                        worksheet = workbook.Worksheets[2 + year];
                        rowIndex = 1;
                        columnName = "A" + rowIndex.ToString();
                        cell = worksheet.Cells[columnName];
                        cell.Value = "Licences to Renew in " + startDate.Year;
                        rowIndex += 2;
                        int licCount2 = 0;
                        for (int i = 0; i < sll.Count; i++)
                        {
                            norvanixExportDatasC1 fe = null;
                            if (NORVANIXDataList != null && NORVANIXDataList.Count > 0)
                            {
                                for (int j = 0; j < NORVANIXDataList.Count; j++)
                                {
                                    if (NORVANIXDataList[j].storeId == sll[i].compteur)
                                    {
                                        fe = NORVANIXDataList[j]; break;
                                    }
                                }
                            }
                            if (fe == null) { continue; }
                            bool bl = false;
                            int levCount = 0;
                            int levId = sll[i].compteur;
                            List<TVTLicenceItem> lic = v.myTELREVEXHelper.TVT.tvtEVW.getTVTLicenceItemListSQL(sll[i].compteur);
                            if (lic != null && lic.Count > 0)
                            {
                                for (int j = 0; j < lic.Count; j++)
                                {
                                    lic[j].putArgument();
                                    bool blDate = false;
                                    // The first renewal sheet takes every licence ending up to its
                                    // end date, including ones already expired; later sheets take
                                    // only end dates inside their range. Both bounds are
                                    // inclusive, so a licence ending on 1 January of Y+2 shows on
                                    // the sheets for Y+1 and Y+2.
                                    if (year == 0)
                                    {
                                        if (lic[j].dtEnd <= endDate) { blDate = true; }
                                    }
                                    else
                                    {
                                        if (lic[j].dtEnd >= startDate && lic[j].dtEnd <= endDate) { blDate = true; }
                                    }
                                    if (blDate)
                                    {
                                        // A level's heading is written once, before its first
                                        // licence in range; levels with no licence in range add no
                                        // rows, and bl then also suppresses their total.
                                        if (!bl)
                                        {
                                            columnName = "A" + rowIndex.ToString();
                                            cell = worksheet.Cells[columnName];
                                            cell.Value = sll[i].name;
                                            columnName = "B" + rowIndex.ToString();
                                            cell = worksheet.Cells[columnName];
                                            cell.Value = "Licence Code";
                                            columnName = "C" + rowIndex.ToString();
                                            cell = worksheet.Cells[columnName];
                                            cell.Value = "License Start Date";
                                            columnName = "D" + rowIndex.ToString();
                                            cell = worksheet.Cells[columnName];
                                            cell.Value = "License End Date";
                                            columnName = "E" + rowIndex.ToString();
                                            cell = worksheet.Cells[columnName];
                                            cell.Value = "License Device Number";
                                            rowIndex++;
                                            bl = true;
                                        }
                                        columnName = "B" + rowIndex.ToString();
                                        cell = worksheet.Cells[columnName];
                                        cell.Value = lic[j].name;
                                        columnName = "C" + rowIndex.ToString();
                                        cell = worksheet.Cells[columnName];
                                        cell.Value = lic[j].dtStart;
                                        columnName = "D" + rowIndex.ToString();
                                        cell = worksheet.Cells[columnName];
                                        cell.Value = lic[j].dtEnd;
                                        columnName = "E" + rowIndex.ToString();
                                        cell = worksheet.Cells[columnName];
                                        cell.Value = lic[j].nbreDiffs;
                                        levCount += lic[j].nbreDiffs;
                                        licCount2 += lic[j].nbreDiffs;
                                        rowIndex++;
                                    }
                                }
                            }
                            if (bl)
                            {
                                columnName = "D" + rowIndex.ToString();
                                cell = worksheet.Cells[columnName];
                                cell.Value = "Total";
                                columnName = "E" + rowIndex.ToString();
                                cell = worksheet.Cells[columnName];
                                cell.Value = levCount;
                                rowIndex += 2;
                            }
                        }
                        // rowIndex starts at 3 after the title, so it exceeds 3 only when some
                        // level wrote rows; the grand total then goes one empty row below the last
                        // block.
                        if (rowIndex > 3)
                        {
                            rowIndex++;
                            columnName = "D" + rowIndex.ToString();
                            cell = worksheet.Cells[columnName];
                            cell.Value = "Grand Total";
                            columnName = "E" + rowIndex.ToString();
                            cell = worksheet.Cells[columnName];
                            cell.Value = licCount2;
                        }
                    }
                    // la feuille de license pour NORVANIX
                    NORVANIXLicences.Sort();
                    worksheet = workbook.Worksheets[6];
                    rowIndex = 1;
                    columnName = "A" + rowIndex.ToString();
                    cell = worksheet.Cells[columnName];
                    cell.Value = "Date Relance";
                    columnName = "B" + rowIndex.ToString();
                    cell = worksheet.Cells[columnName];
                    cell.Value = "Licence";
                    columnName = "C" + rowIndex.ToString();
                    cell = worksheet.Cells[columnName];
                    cell.Value = "Nombre";
                    columnName = "D" + rowIndex.ToString();
                    cell = worksheet.Cells[columnName];
                    cell.Value = "Store";
                    columnName = "E" + rowIndex.ToString();
                    cell = worksheet.Cells[columnName];
                    cell.Value = "Num Commande";
                    columnName = "F" + rowIndex.ToString();
                    cell = worksheet.Cells[columnName];
                    cell.Value = "Votre ref";
                    columnName = "G" + rowIndex.ToString();
                    cell = worksheet.Cells[columnName];
                    cell.Value = "Ref Quarolio";
                    columnName = "H" + rowIndex.ToString();
                    cell = worksheet.Cells[columnName];
                    cell.Value = "Date Achat";
                    columnName = "I" + rowIndex.ToString();
                    cell = worksheet.Cells[columnName];
                    cell.Value = "Date Expiration";
                    rowIndex++;
                    // The two default levels list every licence order from the template; any other
                    // level lists only orders whose storeId equals the compteur of the first level
                    // in sll.
                    if (scheduleLevelId == 7823 || scheduleLevelId == 12438)
                    {  // NORVANIX France
                        // toutes les licences
                        for (int i = 0; i < NORVANIXLicences.Count; i++)
                        {
                            columnName = "A" + rowIndex.ToString();
                            cell = worksheet.Cells[columnName];
                            cell.Value = NORVANIXLicences[i].dateRelance;
                            columnName = "B" + rowIndex.ToString();
                            cell = worksheet.Cells[columnName];
                            cell.Value = NORVANIXLicences[i].licence2;
                            columnName = "C" + rowIndex.ToString();
                            cell = worksheet.Cells[columnName];
                            cell.Value = NORVANIXLicences[i].Qte;
                            columnName = "D" + rowIndex.ToString();
                            cell = worksheet.Cells[columnName];
                            cell.Value = NORVANIXLicences[i].store;
                            columnName = "E" + rowIndex.ToString();
                            cell = worksheet.Cells[columnName];
                            cell.Value = NORVANIXLicences[i].numeroCommande;
                            columnName = "F" + rowIndex.ToString();
                            cell = worksheet.Cells[columnName];
                            cell.Value = NORVANIXLicences[i].refQuarolio;
                            columnName = "G" + rowIndex.ToString();
                            cell = worksheet.Cells[columnName];
                            cell.Value = NORVANIXLicences[i].refInterne;
                            columnName = "H" + rowIndex.ToString();
                            cell = worksheet.Cells[columnName];
                            cell.Value = NORVANIXLicences[i].dateAchat;
                            columnName = "I" + rowIndex.ToString();
                            cell = worksheet.Cells[columnName];
                            cell.Value = NORVANIXLicences[i].dateExpiration;
                            rowIndex++;
                        }
                    }
                    else
                    {
                        // que la licence de cette mag NORVANIX
                        int storeId = sll[0].compteur;
                        for (int i = 0; i < NORVANIXLicences.Count; i++)
                        {
                            if (NORVANIXLicences[i].storeId == storeId)
                            {
                                columnName = "A" + rowIndex.ToString();
                                cell = worksheet.Cells[columnName];
                                cell.Value = NORVANIXLicences[i].dateRelance;
                                columnName = "B" + rowIndex.ToString();
                                cell = worksheet.Cells[columnName];
                                cell.Value = NORVANIXLicences[i].licence2;
                                columnName = "C" + rowIndex.ToString();
                                cell = worksheet.Cells[columnName];
                                cell.Value = NORVANIXLicences[i].Qte;
                                columnName = "D" + rowIndex.ToString();
                                cell = worksheet.Cells[columnName];
                                cell.Value = NORVANIXLicences[i].store;
                                columnName = "E" + rowIndex.ToString();
                                cell = worksheet.Cells[columnName];
                                cell.Value = NORVANIXLicences[i].numeroCommande;
                                columnName = "F" + rowIndex.ToString();
                                cell = worksheet.Cells[columnName];
                                cell.Value = NORVANIXLicences[i].refQuarolio;
                                columnName = "G" + rowIndex.ToString();
                                cell = worksheet.Cells[columnName];
                                cell.Value = NORVANIXLicences[i].refInterne;
                                columnName = "H" + rowIndex.ToString();
                                cell = worksheet.Cells[columnName];
                                cell.Value = NORVANIXLicences[i].dateAchat;
                                columnName = "I" + rowIndex.ToString();
                                cell = worksheet.Cells[columnName];
                                cell.Value = NORVANIXLicences[i].dateExpiration;
                                rowIndex++;
                            }
                        }
                    }
                    AjouteDebug("norvanixExportDatas total licence" + licCount1);
                    workbook.EndUpdate();
                    // The file name is the part of a new GUID after its last hyphen (12 hex
                    // digits), giving "export_<12 hex digits>.xlsx". The file path uses a
                    // backslash under MediasDir, and the URL uses a forward slash under MediasURL.
                    Guid g = Guid.NewGuid();
                    string filename = g.ToString();
                    int index = filename.LastIndexOf('-');
                    if (index != -1) { filename = filename.Substring(index + 1); }
                    string siNorvanix = "export_" + filename + ".xlsx";
                    string destFilename = v.MediasDir + @"bis\" + siNorvanix;
                    AjouteDebug("norvanixExportDatas destFilename=" + destFilename);
                    // The target directory is created before saving, and only after a successful
                    // save is command1 set to "OK" with command2 holding the download URL.
                    creeTousDirectory(destFilename);
                    workbook.SaveDocument(destFilename, DocumentFormat.OpenXml);
                    telrevexParams.command1 = "OK";
                    telrevexParams.command2 = v.MediasURL + "bis/" + siNorvanix;
                    AjouteDebug("norvanixExportDatas dest=" + siNorvanix);
                    return telrevexParams;
                }
            }
            catch (Exception ex)
            {
                AjouteDebug("norvanixExportDatas Exception error:" + ex.Message);
            }
            // Control gets here only after the outer catch, because every successful path returns
            // inside the using block and every early refusal returns null.
            telrevexParams.command1 = "error";
            return telrevexParams;
        }
    }
}

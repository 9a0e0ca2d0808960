/*
 * Turns one month of licence orders into an Excel workbook built from a fixed template, and
 * returns a web path to the saved copy. The orders in res[0].lics are first merged into per-type
 * totals, distinct schedule levels and comment groups. Those groups are named and sorted, and only
 * then written: a summary on sheet 0 and, when the renewal flag is set, a billing block on sheet
 * 6. The same flag also fills sheets 1 to 4 with licences expiring in each of the next four
 * months, and sheet 5 with a licence-versus-device count per level. One row cursor, one count
 * variable and the three grouping lists are reused from block to block, so the order blocks must
 * run before the month loop overwrites them. Any exception thrown by the helpers on v, the remote
 * client service or the DevExpress spreadsheet API ends the export with "Error".
 */
using DevExpress.Spreadsheet;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Net;
using System.Web;
using System.Web.Http;
using System.Xml.Serialization;
using QuaviZo.sources;
using DorvoMex.Models;

namespace DorvoMex.Controllers
{
    public partial class PreparationApiController : ApiController
    {
        /// <summary>
        /// Builds the monthly billing workbook from the template and returns the public URL of the
        /// saved copy. It returns "" when there are no orders and "Error" when anything throws.
        /// Only res[0] is read, so the orders for the month must all be in its lics list.
        /// </summary>
        private string generePDFCommandes1(myViewBag v, List<LCommande> res, List<Produit1> lp, string datec, bool doitAjouterRenouvellement)
        {
            // Everything, including building the culture object and opening the template, sits
            // inside this try, so no exception reaches the caller. Every path inside the try
            // returns, either "" early or the URL at the end.
            try
            {
                // The fr-FR culture is used only to format the month names on the four renewal
                // sheets. Cell values elsewhere are written as they come and are not formatted
                // with it.
                var frFR = new CultureInfo("fr-FR");
                // The step labels passed to AjouteDebug show how far an export got before a
                // failure was logged by the catch at the bottom.
                AjouteDebug("generePDFCommandes P1");
                // This early exit happens before the template is opened, so an empty order list
                // saves no file at all. The caller can tell it apart from a failure, which returns
                // "Error".
                if (res == null  || res.Count==0) return "";
                // i is declared at method scope because it serves first as the index of the
                // grouping loops and later as the spreadsheet row cursor. Each block resets it
                // before use.
                int i;
                // count stays 0 when lics is null or empty. The grouping is then skipped, sheets 0
                // and 6 are not written, but the renewal and gap sheets can still be filled and a
                // file is still saved.
                int count = 0;
                if (res[0].lics != null && res[0].lics.Count > 0)
                {
                    count = res[0].lics.Count;
                }

                AjouteDebug("generePDFCommandes P3");
                // cl collects per-type quantity totals for the summary table.
                List<countLicence> cl = new List<countLicence>();
                // cll collects one entry per distinct schedule level id, and its types field later
                // holds the level's display name.
                List<countLicence> cll = new List<countLicence>();
                // cll2 collects the renewal-billing groups: comment text in types and a level id
                // in type.
                List<countLicence> cll2 = new List<countLicence>();
                // cl2 is a scratch reference. Each Add receives a freshly constructed
                // countLicence, so no two list entries share one object.
                countLicence cl2 = null;
                if (count > 0)
                {
                    AjouteDebug("generePDFCommandes P4");
                    // The merge loops need at least two rows to compare. A single row takes the
                    // simpler else-branch, which copies the fields directly.
                    if (count > 1)
                    {
                        for (i = 0; i < count; i++)
                        {
                            // Type2 and ScheduleLevelId2 are working copies. The merge loops below
                            // set them to 0 to mark a row as already counted. Type and
                            // ScheduleLevelId keep their values, and the per-level listings later
                            // still match on those.
                            res[0].lics[i].Type2 = res[0].lics[i].Type;
                            res[0].lics[i].ScheduleLevelId2 = res[0].lics[i].ScheduleLevelId;
                        }

                        // One pass over the rows builds all three groupings at once, and each
                        // grouping only zeroes or blanks rows later than i. So when the outer loop
                        // reaches a marked row, it simply skips it for that grouping.
                        for (i = 0; i < count; i++)
                        {
                            // Each type's first row carries the total for that type, and later
                            // rows with the same type are zeroed so they are skipped. For example,
                            // types 5, 7, 5 with quantities 2, 1, 3 give 5→5 and 7→1.
                            if (res[0].lics[i].Type2 != 0)
                            {
                                // The type key and starting quantity come from the first unmerged
                                // row. The inner scan then folds in every later row with the same
                                // type.
                                cl2 = new countLicence();
                                cl2.type = res[0].lics[i].Type2;
                                cl2.count = res[0].lics[i].Nb_Licences;
                                if (i < (count - 1))
                                {
                                    for (int j = i + 1; j < count; j++)
                                    {
                                        if (res[0].lics[j].Type2 == cl2.type)
                                        {
                                            cl2.count += res[0].lics[j].Nb_Licences;
                                            // Setting Type2 to 0 is what stops a duplicate row
                                            // from opening its own total. A row whose real Type is
                                            // 0 is therefore never counted in cl either.
                                            res[0].lics[j].Type2 = 0;
                                        }
                                    }
                                }
                                cl.Add(cl2);
                            }
                            // Schedule levels are only deduplicated here, not counted. cll ends up
                            // with one entry per distinct non-zero level, and the rows under each
                            // level are found again by ScheduleLevelId when the sheet is written.
                            if (res[0].lics[i].ScheduleLevelId2 != 0)
                            {
                                // No count is set on level entries. For example, levels 4, 9, 4
                                // give cll entries 4 and 9, and the third row's ScheduleLevelId2
                                // becomes 0.
                                cl2 = new countLicence();
                                cl2.type = res[0].lics[i].ScheduleLevelId2;

                                if (i < (count - 1))
                                {
                                    for (int j = i + 1; j < count; j++)
                                    {
                                        if (res[0].lics[j].ScheduleLevelId2 == cl2.type)
                                        {
                                            // Only the working copy is zeroed here. The later
                                            // per-level listing on sheet 0 reads the untouched
                                            // ScheduleLevelId.
                                            res[0].lics[j].ScheduleLevelId2 = 0;
                                        }
                                    }
                                }
                                cll.Add(cl2);
                            }

                            // Blanking later rows with the same comment means each comment becomes
                            // one renewal-billing group in cll2. It also changes Commentaires on
                            // res itself, so those later rows show an empty comment on every sheet
                            // written afterwards.
                            if (res[0].lics[i].Commentaires != "")
                            {
                                cl2 = new countLicence();
                                // The group keeps the level id of the first row carrying the
                                // comment. On sheet 6 the rows of a group are selected by this
                                // level id, not by the comment text.
                                cl2.type = res[0].lics[i].ScheduleLevelId;
                                cl2.types = res[0].lics[i].Commentaires;
                                if (i < (count - 1))
                                {
                                    for (int j = i + 1; j < count; j++)
                                    {
                                        if (res[0].lics[j].Commentaires == cl2.types)
                                        {
                                            // Matching is exact string equality, so comments that
                                            // differ only in case or spacing form separate groups.
                                            res[0].lics[j].Commentaires = "";
                                        }
                                    }
                                }
                                cll2.Add(cl2);
                            }
                        }
                    }
                    else
                    {
                        // With a single order nothing needs merging, so each list gets exactly one
                        // entry. This happens even when the type, level or comment is 0 or empty.
                        cl2 = new countLicence();
                        // Type2 and ScheduleLevelId2 are not copied in this branch, so the
                        // original fields are read directly.
                        cl2.type = res[0].lics[0].Type;
                        cl2.count = res[0].lics[0].Nb_Licences;
                        cl.Add(cl2);
                        cl2 = new countLicence();
                        cl2.type = res[0].lics[0].ScheduleLevelId;
                        cll.Add(cl2);
                        // Unlike the multi-order branch, a comment that is empty still produces a
                        // cll2 group here, titled with an empty string on sheet 6.
                        string sf = res[0].lics[0].Commentaires;
                        string param="";
                        if (sf!="")
                        {
                            // Only this branch splits the comment at its first ';'. "A;B" gives
                            // the group name "A" and param1 "B", and param1 is then written in
                            // column E of the renewal-billing sheet. In the multi-order branch
                            // param1 is never set.
                            int jf = sf.IndexOf(';');
                            if (jf!=-1)
                            {
                                // Substring(jf + 1) on "A;" yields an empty param, so column E
                                // stays blank. On "A;B;C" the param is "B;C", because only the
                                // first ';' splits.
                                param = sf.Substring(jf + 1);
                                sf = sf.Substring(0, jf);
                            }
                        }
                        cl2 = new countLicence();
                        cl2.type = res[0].lics[0].ScheduleLevelId;
                        cl2.types = sf;
                        cl2.param1 = param;
                        cll2.Add(cl2);

                    }

                    // cl can still be empty at this point when every row has Type 0, since such
                    // rows look already merged. In that case neither sheet 0 nor sheet 6 is
                    // written.
                    if (cl.Count > 0)
                    {
                        for (i = 0; i < cl.Count; i++)
                        {
                            // Display names are filled in before sorting, so the list is ordered
                            // after the names exist.
                            cl[i].types = getTypeSFromType(lp, cl[i].type);
                        }

                        // Sorting uses countLicence's own ordering, which is why the entries need
                        // their text before this call.
                        cl.Sort();
                    }

                    if (cll.Count > 0)
                    {
                        for (i = 0; i < cll.Count; i++)
                        {
                            // The full level name is resolved through the helper for the current
                            // tvtUser. That helper and user must be set on v before this method
                            // runs.
                            cll[i].types = v.myTVTHelper.getFullScheduleLevelName(v.tvtUser, cll[i].type);
                        }

                        cll.Sort();
                    }

                    if (cll2.Count > 0)
                    {
                        // cll2 entries already carry their comment text in types, so no name
                        // lookup is needed before sorting them.
                        cll2.Sort();
                    }
                }

                AjouteDebug("generePDFCommandes P5");

                // Template sheet indices used below: 0 is the order summary, 1–4 are the four
                // renewal months, 5 is the licence/device gap and 6 is the renewal billing. The
                // template has to contain at least seven sheets.
                using (Workbook workbook = new Workbook())
                {
                    // The template folder comes from the configuration kept in application state.
                    // The template file must sit in that folder.
                    configuration config = System.Web.HttpContext.Current.Application["Configuration"] as configuration;
                    string fp, fx;
                    // The template name is appended after a backslash, so applicationDir is
                    // expected to be a folder path without the file name.
                    string sourceFilename = config.applicationDir + @"\excelCommandesFacture.xlsx";
                    workbook.LoadDocument(sourceFilename, DocumentFormat.Xlsx);
                    Worksheet worksheet = workbook.Worksheets[0];
                    // Selecting sheet 0 as the active worksheet makes the saved file open on the
                    // order summary, whatever sheet the template had selected.
                    workbook.Worksheets.ActiveWorksheet = workbook.Worksheets[0];
                    // The document unit is set again before each later sheet is written. It
                    // concerns measurements, not cell values.
                    workbook.Unit = DevExpress.Office.DocumentUnit.Document;
                    string cellIndex = "";
                    Cell cell;
                    // Everything on sheet 0, and the renewal-billing block on sheet 6, is written
                    // only when at least one order type was collected.
                    if (cl.Count > 0)
                    {
                        AjouteDebug("generePDFCommandes P6");
                        // Each sheet block wraps its writes in a BeginUpdate/EndUpdate pair, which
                        // batches the changes in the spreadsheet API.
                        workbook.BeginUpdate();
                        // i is the row cursor shared by every block. Each write moves it down, and
                        // the "i += 2" steps leave blank separator rows.
                        i = 1;
                        // Row 1 holds the title. datec is inserted exactly as the caller passes
                        // it.
                        cellIndex = "A" + i.ToString();
                        cell = worksheet.Cells[cellIndex];
                        cell.Value = ("Récapitulatif des Commandes de Licences TVTools pour le mois: " + datec);
                        i+=2;
                        cellIndex = "A" + i.ToString();
                        cell = worksheet.Cells[cellIndex];
                        // With i advanced by two, the column headers land on row 3 and row 2 stays
                        // blank.
                        cell.Value = ("Qtes");
                        cellIndex = "B" + i.ToString();
                        cell = worksheet.Cells[cellIndex];
                        cell.Value = ("Référence");

                        i++;
                        for (int rr = 0; rr < cl.Count; rr++)
                        {
                            cellIndex = "A" + i.ToString();
                            cell = worksheet.Cells[cellIndex];
                            // The quantity is written as text via ToString, whereas the per-level
                            // tables below write Nb_Licences as a number. For example, with two
                            // types the totals sit on rows 4 and 5, and the first level heading on
                            // row 8.
                            cell.Value = (cl[rr].count.ToString());
                            cellIndex = "B" + i.ToString();
                            cell = worksheet.Cells[cellIndex];
                            cell.Value = (cl[rr].types);
                            i++;
                        }
                        AjouteDebug("P3");
                        i += 2;
                        for (int z = 0; z < cll.Count; z++)
                        {
                            cellIndex = "A" + i.ToString();
                            cell = worksheet.Cells[cellIndex];
                            cell.Value = ("Niveau: " + cll[z].types);
                            i++;
                            // The company, address and postcode lines are printed only for fields
                            // that are not empty. Each one printed pushes the column header row
                            // down by one.
                            List<ScheduleLevels> sl3 = v.myTVTHelper.TVT.tvtEVW.getScheduleLevelsListSQL(v.myTVTHelper.TVT.myCompanyID, v.tvtUser, cll[z].type, 0, "");
                            if (sl3 != null && sl3.Count > 0)
                            {
                                ScheduleLevels sl = sl3[0];
                                // putArgument is called on the level before its Societe, adresse,
                                // codePostal and ville fields are read.
                                sl.putArgument();
                                // A level whose jjID equals 2399 gets no company or address lines,
                                // although its table is still written.
                                if (sl.jjID != 2399)
                                {
                                    if (sl.Societe != "")
                                    {
                                        cellIndex = "B" + i.ToString();
                                        cell = worksheet.Cells[cellIndex];
                                        cell.Value = ("Société: " + sl.Societe);
                                        i++;
                                    }
                                    if (sl.adresse != "")
                                    {
                                        cellIndex = "C" + i.ToString();
                                        cell = worksheet.Cells[cellIndex];
                                        cell.Value = (sl.adresse);
                                        i++;
                                    }
                                    // The postcode line needs both postcode and city. When only
                                    // one of them is present, neither is printed.
                                    if (sl.codePostal != "" && sl.ville != "")
                                    {
                                        cellIndex = "C" + i.ToString();
                                        cell = worksheet.Cells[cellIndex];
                                        cell.Value = (sl.codePostal +" "+sl.ville);
                                        i++;
                                    }
                                }
                            }

                            // The header row sits directly below any address lines, because i has
                            // already been advanced for each line printed.
                            cellIndex = "D" + i.ToString();
                            cell = worksheet.Cells[cellIndex];
                            cell.Value = ("Qte");
                            cellIndex = "E" + i.ToString();
                            cell = worksheet.Cells[cellIndex];
                            cell.Value = ("Référence");
                            cellIndex = "F" + i.ToString();
                            cell = worksheet.Cells[cellIndex];
                            cell.Value = ("Code");
                            cellIndex = "G" + i.ToString();
                            cell = worksheet.Cells[cellIndex];
                            cell.Value = ("Expiration");
                            cellIndex = "H" + i.ToString();
                            cell = worksheet.Cells[cellIndex];
                            cell.Value = ("Commentaires");
                            i++;
                            for (int r = 0; r < count; r++)
                            {
                                // The level's rows are matched on the original ScheduleLevelId
                                // rather than the zeroed copy, so every order for that level is
                                // listed, duplicates included.
                                if (res[0].lics[r].ScheduleLevelId == cll[z].type)
                                {
                                    cellIndex = "D" + i.ToString();
                                    cell = worksheet.Cells[cellIndex];
                                    // Rows are written in their order within lics, not in the
                                    // sorted order of cl.
                                    cell.Value = (res[0].lics[r].Nb_Licences);

                                    cellIndex = "E" + i.ToString();
                                    cell = worksheet.Cells[cellIndex];
                                    cell.Value = getTypeSFromType(lp, res[0].lics[r].Type);

                                    cellIndex = "F" + i.ToString();
                                    cell = worksheet.Cells[cellIndex];
                                    cell.Value = (res[0].lics[r].Code);
                                    cellIndex = "G" + i.ToString();
                                    cell = worksheet.Cells[cellIndex];
                                    cell.Value = (res[0].lics[r].Date_Expiration);
                                    cellIndex = "H" + i.ToString();
                                    cell = worksheet.Cells[cellIndex];
                                    cell.Value = (res[0].lics[r].Commentaires);
                                    i++;
                                }
                            }
                            // Two rows are skipped after each level table, so consecutive levels
                            // are separated by one blank row.
                            i += 2;
                        }
                        // This closes the update batch for sheet 0 before sheet 6 is opened.
                        workbook.EndUpdate();
                        // bloc de renouvellement des licences pour la facturation
                        if (doitAjouterRenouvellement)
                        {
                            // Renewal billing goes on sheet 6, with one group per entry in cll2.
                            // Each group has a title, a customer name, its rows and a bold
                            // subtotal label.
                            worksheet = workbook.Worksheets[6];
                            workbook.BeginUpdate();
                            // The row cursor restarts at 1 because this is a separate sheet.
                            i = 1;

                            // In the multi-order branch only orders with a comment create groups.
                            // Orders without one appear on sheet 6 only if their level matches a
                            // group's level id.
                            for (int rr = 0; rr < cll2.Count; rr++)
                            {
                                cellIndex = "B" + i.ToString();
                                cell = worksheet.Cells[cellIndex];
                                cell.Value = (cll2[rr].types);

                                i++;
                                string s = "";
                                // The lookup uses the group's level id, which is the level of the
                                // first order carrying that comment.
                                List<ScheduleLevels> sl3 = v.myTVTHelper.TVT.tvtEVW.getScheduleLevelsListSQL(v.myTVTHelper.TVT.myCompanyID, v.tvtUser, cll2[rr].type, 0, "");
                                if (sl3 != null && sl3.Count > 0)
                                {
                                    ScheduleLevels sl = sl3[0];
                                    sl.putArgument();
                                    if (sl.jjID != 2399)
                                    {
                                        if (sl.Societe != "")
                                        {
                                            s = sl.Societe;
                                        }
                                    }
                                    // The customer name falls back from Societe to the level name,
                                    // and then to a fixed text when no level is found.
                                    if (s == "") s = sl.name;
                                }
                                // This fixed text is also used when a level is found but both its
                                // company and its name are empty.
                                if (s == "") s = "aucun niveau de grille associé";

                                cellIndex = "B" + i.ToString();
                                cell = worksheet.Cells[cellIndex];
                                cell.Value = (s);
                                i++;

                                // Because selection is by level id, two comment groups sharing a
                                // level each list every order of that level.
                                for (int r = 0; r < count; r++)
                                {
                                    if (res[0].lics[r].ScheduleLevelId == cll2[rr].type)
                                    {
                                        cellIndex = "A" + i.ToString();
                                        cell = worksheet.Cells[cellIndex];
                                        cell.Value = (res[0].lics[r].Nb_Licences);

                                        cellIndex = "B" + i.ToString();
                                        cell = worksheet.Cells[cellIndex];
                                        cell.Value = getTypeSFromType(lp, res[0].lics[r].Type);

                                        cellIndex = "C" + i.ToString();
                                        cell = worksheet.Cells[cellIndex];
                                        cell.Value = (res[0].lics[r].Code);

                                        cellIndex = "D" + i.ToString();
                                        cell = worksheet.Cells[cellIndex];
                                        cell.Value = (res[0].lics[r].Date_Expiration);

                                        // Column E is filled on every row of the group, with the
                                        // same text after the ';' of the comment.
                                        if (cll2[rr].param1!="")
                                        {
                                            cellIndex = "E" + i.ToString();
                                            cell = worksheet.Cells[cellIndex];
                                            cell.Value = (cll2[rr].param1);
                                        }
                                        i++;
                                    }
                                }
                                cellIndex = "B" + i.ToString();
                                cell = worksheet.Cells[cellIndex];
                                // The font is changed on this one cell, so only the subtotal label
                                // in column B is bold.
                                SpreadsheetFont font = cell.Font;
                                font.Bold = true;
                                // Only a label is written on the subtotal row. No sum is computed
                                // here.
                                cell.Value = ("Sous-total COMMANDE " + cll2[rr].types);
                                // The cursor skips a blank row before the next group title.
                                i += 2;
                            }
                            // This closes the batch for sheet 6. It runs only when both the orders
                            // block and the renewal flag were taken.
                            workbook.EndUpdate();
                        }
                    }

                    // The renewal months and the gap sheet depend only on this flag. They are
                    // produced even when no orders were grouped above.
                    if (doitAjouterRenouvellement)
                    {
                        AjouteDebug("generePDFCommandes P7");
                        // The active-licence list is fetched once and then filtered four times,
                        // once for each of the coming months.
                        List<LLicence1> ll = getAllLicences(v, 1083); ;
                        if (ll != null && ll.Count > 0)
                        {
                            AjouteDebug("generePDFCommandes P8");
                            // DateTime.Now is the server's local clock, so the windows follow the
                            // server's date, not the user's.
                            DateTime dt = DateTime.Now;
                            // Truncating to midnight keeps licences that expire earlier today
                            // inside the first window.
                            dt = new DateTime(dt.Year, dt.Month, dt.Day);
                            // There are four consecutive one-month windows, each [dt, dt+1 month),
                            // written to sheets 1 to 4. Starting 15 Jan they are 15 Jan–15 Feb, 15
                            // Feb–15 Mar and so on. AddMonths clamps the day, so starting 31 Jan
                            // gives 28/29 Feb, and later windows start from that day.
                            for (int q = 0; q < 4; q++)
                            {
                                List<LLicence1> ll22 = new List<LLicence1>();
                                // The lists are rebuilt for each month so the groups from one
                                // window do not carry into the next.
                                cl = new List<countLicence>();
                                cll = new List<countLicence>();
                                cll2 = new List<countLicence>();
                                cl2 = null;
                                // dt2 is both the window's exclusive end and, through the
                                // assignment at the end of the loop, the next window's start.
                                DateTime dt2 = dt.AddMonths(1);
                                for (int j = 0; j < ll.Count; j++)
                                {
                                    // The bounds are half-open and compare full timestamps. A
                                    // licence expiring on dt2 at 10:00 falls into the next window,
                                    // not this one.
                                    if (ll[j].Date_ExpirationD >= dt && ll[j].Date_ExpirationD < dt2)
                                    {
                                        // The working copies are reset from the originals for each
                                        // matching licence. This matters because the merge loops
                                        // below zero them on the shared licence objects.
                                        ll[j].Type2 = ll[j].Type;
                                        ll[j].ScheduleLevelId2 = ll[j].ScheduleLevelId;
                                        // A level of 0 is changed to -1 because 0 already means
                                        // "merged" in the loops below. Rows with -1 are grouped by
                                        // ScheduleLevel name instead of by id.
                                        if (ll[j].ScheduleLevelId2==0) ll[j].ScheduleLevelId2 = -1;
                                        ll22.Add(ll[j]);
                                    }
                                }

                                // count is reused here for the licences of the window. The order
                                // count is no longer needed, because sheets 0 and 6 are already
                                // written.
                                count = ll22.Count;

                                // When no licence expires in the window, the grouping and sheet
                                // writing are skipped, but the window still advances at the end of
                                // the loop.
                                if (count > 0)
                                {
                                    if (count > 1)
                                    {
                                        for (i = 0; i < count; i++)
                                        {
                                            // This works the same way as the order merge above:
                                            // the first row of each type carries the summed
                                            // quantity.
                                            if (ll22[i].Type2 != 0)
                                            {
                                                cl2 = new countLicence();
                                                cl2.type = ll22[i].Type2;
                                                cl2.count = ll22[i].Nb_Licences;
                                                if (i < (count - 1))
                                                {
                                                    for (int j = i + 1; j < count; j++)
                                                    {
                                                        if (ll22[j].Type2 == cl2.type)
                                                        {
                                                            cl2.count += ll22[j].Nb_Licences;
                                                            ll22[j].Type2 = 0;
                                                        }
                                                    }
                                                }
                                                cl.Add(cl2);
                                            }
                                            if (ll22[i].ScheduleLevelId2 != 0)
                                            {
                                                // Only genuine level ids go into cll. Licences
                                                // without a level, marked -1, are diverted to the
                                                // name-based cll2 groups instead.
                                                if (ll22[i].ScheduleLevelId2 != -1)
                                                {
                                                    cl2 = new countLicence();
                                                    cl2.type = ll22[i].ScheduleLevelId2;

                                                    if (i < (count - 1))
                                                    {
                                                        for (int j = i + 1; j < count; j++)
                                                        {
                                                            if (ll22[j].ScheduleLevelId2 == cl2.type)
                                                            {
                                                                // Zeroing the working copy here keeps later licences
                                                                // of the same level from adding a second cll entry.
                                                                ll22[j].ScheduleLevelId2 = 0;
                                                            }
                                                        }
                                                    }
                                                    cll.Add(cl2);
                                                }
                                                else
                                                {
                                                    // For licences without a level, the group key is the
                                                    // ScheduleLevel text. ClientTVToolsId is kept in
                                                    // type so the customer can be looked up remotely.
                                                    // When several rows share the name, the first row's
                                                    // client id is used.
                                                    cl2 = new countLicence();
                                                    // For example, three level-less licences named "Shop
                                                    // A", "Shop B" and "Shop A" give two groups, and the
                                                    // third licence's working copy becomes 0.
                                                    cl2.types = ll22[i].ScheduleLevel;
                                                    cl2.type = ll22[i].ClientTVToolsId;
                                                    if (i < (count - 1))
                                                    {
                                                        for (int j = i + 1; j < count; j++)
                                                        {
                                                            if (ll22[j].ScheduleLevel == cl2.types)
                                                            {
                                                                ll22[j].ScheduleLevelId2 = 0;
                                                            }
                                                        }
                                                    }
                                                    cll2.Add(cl2);

                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        cl2 = new countLicence();
                                        cl2.type = ll22[0].Type;
                                        cl2.count = ll22[0].Nb_Licences;
                                        cl.Add(cl2);
                                        // A single licence goes into either the level list or the
                                        // no-level list, depending on whether it has a level id.
                                        if (ll22[0].ScheduleLevelId != 0)
                                        {
                                            cl2 = new countLicence();
                                            cl2.type = ll22[0].ScheduleLevelId;
                                            cll.Add(cl2);
                                        }
                                        else
                                        {
                                            cl2 = new countLicence();
                                            cl2.types = ll22[0].ScheduleLevel;
                                            cl2.type = ll22[0].ClientTVToolsId;
                                            cll2.Add(cl2);

                                        }
                                    }

                                    if (cl.Count > 0)
                                    {
                                        for (i = 0; i < cl.Count; i++)
                                        {
                                            cl[i].types = getTypeSFromType(lp, cl[i].type);
                                        }

                                        // The per-window lists are named and sorted exactly as the
                                        // order lists were, so each month sheet is ordered
                                        // independently.
                                        cl.Sort();
                                    }

                                    if (cll.Count > 0)
                                    {
                                        for (i = 0; i < cll.Count; i++)
                                        {
                                            cll[i].types = v.myTVTHelper.getFullScheduleLevelName(v.tvtUser, cll[i].type);
                                        }

                                        cll.Sort();
                                    }

                                    if (cll2.Count > 0)
                                    {
                                        cll2.Sort();
                                    }

                                    // Month q is written to sheet q+1. A month with no expiring
                                    // licences leaves its sheet as it is in the template.
                                    worksheet = workbook.Worksheets[q+1];
                                    workbook.Unit = DevExpress.Office.DocumentUnit.Document;
                                    workbook.BeginUpdate();
                                    // The row cursor restarts at 1 on each month sheet.
                                    i = 1;
                                    cellIndex = "A" + i.ToString();
                                    cell = worksheet.Cells[cellIndex];
                                    // The month name is formatted with fr-FR so it matches the
                                    // French labels on the sheet.
                                    cell.Value = ("Licences à renouveler pour le mois de " + dt.ToString("MMMM",frFR));
                                    i += 2;
                                    cellIndex = "A" + i.ToString();
                                    cell = worksheet.Cells[cellIndex];
                                    cell.Value = ("Qtes");
                                    cellIndex = "B" + i.ToString();
                                    cell = worksheet.Cells[cellIndex];
                                    cell.Value = ("Référence");

                                    i++;
                                    // The type totals are again written as text, one row per type,
                                    // starting on row 4.
                                    for (int rr = 0; rr < cl.Count; rr++)
                                    {
                                        cellIndex = "A" + i.ToString();
                                        cell = worksheet.Cells[cellIndex];
                                        cell.Value = (cl[rr].count.ToString());
                                        cellIndex = "B" + i.ToString();
                                        cell = worksheet.Cells[cellIndex];
                                        cell.Value = (cl[rr].types);
                                        i++;
                                    }

                                    AjouteDebug("P3 cll2.Count="+cll.Count);
                                    // The blank-row step sits inside this check, so a month
                                    // without levelled licences adds no empty gap before the
                                    // level-less section.
                                    if (cll.Count>0)
                                    {
                                        i += 2;
                                        for (int z = 0; z < cll.Count; z++)
                                        {
                                            cellIndex = "A" + i.ToString();
                                            cell = worksheet.Cells[cellIndex];
                                            // Unlike sheet 0, the heading here includes the
                                            // numeric level id next to its full name.
                                            cell.Value = ("Niveau (id=" + cll[z].type + "): " + cll[z].types);
                                            i++;
                                            List<ScheduleLevels> sl3 = v.myTVTHelper.TVT.tvtEVW.getScheduleLevelsListSQL(v.myTVTHelper.TVT.myCompanyID, v.tvtUser, cll[z].type, 0, "");
                                            if (sl3 != null && sl3.Count > 0)
                                            {
                                                ScheduleLevels sl = sl3[0];
                                                sl.putArgument();
                                                // Just as on sheet 0, a level with jjID 2399 gets
                                                // its table but no company or address lines.
                                                if (sl.jjID != 2399)
                                                {
                                                    if (sl.Societe != "")
                                                    {
                                                        cellIndex = "B" + i.ToString();
                                                        cell = worksheet.Cells[cellIndex];
                                                        cell.Value = ("Société: " + sl.Societe);
                                                        i++;
                                                    }
                                                    if (sl.adresse != "")
                                                    {
                                                        cellIndex = "C" + i.ToString();
                                                        cell = worksheet.Cells[cellIndex];
                                                        cell.Value = (sl.adresse);
                                                        i++;
                                                    }
                                                    if (sl.codePostal != "" && sl.ville != "")
                                                    {
                                                        cellIndex = "C" + i.ToString();
                                                        cell = worksheet.Cells[cellIndex];
                                                        cell.Value = (sl.codePostal + " " + sl.ville);
                                                        i++;
                                                    }
                                                }
                                            }

                                            // These five column headers match the level tables on
                                            // sheet 0.
                                            cellIndex = "D" + i.ToString();
                                            cell = worksheet.Cells[cellIndex];
                                            cell.Value = ("Qte");
                                            cellIndex = "E" + i.ToString();
                                            cell = worksheet.Cells[cellIndex];
                                            cell.Value = ("Référence");
                                            cellIndex = "F" + i.ToString();
                                            cell = worksheet.Cells[cellIndex];
                                            cell.Value = ("Code");
                                            cellIndex = "G" + i.ToString();
                                            cell = worksheet.Cells[cellIndex];
                                            cell.Value = ("Expiration");
                                            cellIndex = "H" + i.ToString();
                                            cell = worksheet.Cells[cellIndex];
                                            cell.Value = ("Commentaires");
                                            i++;
                                            for (int r = 0; r < count; r++)
                                            {
                                                // This matches the original ScheduleLevelId, which
                                                // keeps its real value, unlike the working copy.
                                                if (ll22[r].ScheduleLevelId == cll[z].type)
                                                {
                                                    cellIndex = "D" + i.ToString();
                                                    cell = worksheet.Cells[cellIndex];
                                                    cell.Value = (ll22[r].Nb_Licences);

                                                    cellIndex = "E" + i.ToString();
                                                    cell = worksheet.Cells[cellIndex];
                                                    cell.Value = getTypeSFromType(lp, ll22[r].Type);

                                                    cellIndex = "F" + i.ToString();
                                                    cell = worksheet.Cells[cellIndex];
                                                    cell.Value = (ll22[r].Code);
                                                    cellIndex = "G" + i.ToString();
                                                    cell = worksheet.Cells[cellIndex];
                                                    cell.Value = (ll22[r].Date_Expiration);
                                                    cellIndex = "H" + i.ToString();
                                                    cell = worksheet.Cells[cellIndex];
                                                    cell.Value = (ll22[r].Commentaires);
                                                    i++;
                                                }
                                            }
                                            i += 2;
                                        }
                                    }
                                    AjouteDebug("P3 cll3.Count=" + cll2.Count);
                                    // This section lists licences grouped by level name only. It
                                    // is written after all level tables on the same sheet.
                                    if (cll2.Count > 0)
                                    {
                                        // Two rows are skipped before the first level-less group,
                                        // in addition to any gap left by the level tables.
                                        i += 2;
                                        for (int z = 0; z < cll2.Count; z++)
                                        {
                                            cellIndex = "A" + i.ToString();
                                            cell = worksheet.Cells[cellIndex];
                                            cell.Value = ("Niveau (id=0): " + cll2[z].types);
                                            i++;
                                            // A client id of 0 skips the remote lookup, and the
                                            // group is listed without any address lines.
                                            if (cll2[z].type != 0)
                                            {
                                                // A new WebClient is created and disposed for each
                                                // group, so each level-less group with a non-zero
                                                // client id costs one HTTP round trip.
                                                using (var wc3 = new WebClient())
                                                {
                                                    var OS_BODY_ARGS = new NameValueCollection();
                                                    string ids = cll2[z].type.ToString();
                                                    // The client id is sent as a decimal string under
                                                    // the form field idclient.
                                                    OS_BODY_ARGS.Add("idclient", ids);

                                                    // Sends a form POST with idclient and reads the
                                                    // response as XML for List<ClientFinal1>. Only the
                                                    // first result is used. A network or parse failure
                                                    // ends the whole export through the catch below.
                                                    var response = wc3.UploadValues("http://ns1.licensing-server.example/basetvt/ClientFinals/LitClient", OS_BODY_ARGS);
                                                    // The response bytes are wrapped in a MemoryStream
                                                    // so the XmlSerializer can read them as a stream.
                                                    MemoryStream ms = new MemoryStream(response);
                                                    XmlSerializer formatter = new XmlSerializer(typeof(List<ClientFinal1>));
                                                    List<ClientFinal1> cfl = (List<ClientFinal1>)formatter.Deserialize(ms);

                                                    // An empty or null result only logs the id, and the
                                                    // group's table is still written without address
                                                    // lines.
                                                    if (cfl != null && cfl.Count >0)
                                                    {
                                                        if (cfl[0].Societe != "")
                                                        {
                                                            cellIndex = "B" + i.ToString();
                                                            cell = worksheet.Cells[cellIndex];
                                                            cell.Value = ("Société: " + cfl[0].Societe);
                                                            i++;
                                                        }
                                                        if (cfl[0].Adresse != "")
                                                        {
                                                            cellIndex = "C" + i.ToString();
                                                            cell = worksheet.Cells[cellIndex];
                                                            cell.Value = (cfl[0].Adresse);
                                                            i++;
                                                        }
                                                        // Just as for schedule levels, the postcode line
                                                        // appears only when both CP and Ville are non-empty.
                                                        if (cfl[0].CP != "" && cfl[0].Ville != "")
                                                        {
                                                            cellIndex = "C" + i.ToString();
                                                            cell = worksheet.Cells[cellIndex];
                                                            cell.Value = (cfl[0].CP + " " + cfl[0].Ville);
                                                            i++;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        AjouteDebug("type=" + cll2[z].type+" answer NOT OK");
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                AjouteDebug("type=0");
                                            }

                                            cellIndex = "D" + i.ToString();
                                            cell = worksheet.Cells[cellIndex];
                                            cell.Value = ("Qte");
                                            cellIndex = "E" + i.ToString();
                                            cell = worksheet.Cells[cellIndex];
                                            cell.Value = ("Référence");
                                            cellIndex = "F" + i.ToString();
                                            cell = worksheet.Cells[cellIndex];
                                            cell.Value = ("Commande");
                                            cellIndex = "G" + i.ToString();
                                            cell = worksheet.Cells[cellIndex];
                                            cell.Value = ("Code");
                                            cellIndex = "H" + i.ToString();
                                            cell = worksheet.Cells[cellIndex];
                                            cell.Value = ("Expiration");
                                            cellIndex = "I" + i.ToString();
                                            cell = worksheet.Cells[cellIndex];
                                            cell.Value = ("Commentaires");
                                            i++;
                                            for (int r = 0; r < count; r++)
                                            {
                                                // The ScheduleLevelId == 0 check keeps rows that
                                                // only share a level name, but do have a level id,
                                                // out of this group.
                                                if (ll22[r].ScheduleLevel == cll2[z].types && ll22[r].ScheduleLevelId==0)
                                                {
                                                    cellIndex = "D" + i.ToString();
                                                    cell = worksheet.Cells[cellIndex];
                                                    cell.Value = (ll22[r].Nb_Licences);

                                                    cellIndex = "E" + i.ToString();
                                                    cell = worksheet.Cells[cellIndex];
                                                    cell.Value = getTypeSFromType(lp, ll22[r].Type);

                                                    cellIndex = "F" + i.ToString();
                                                    cell = worksheet.Cells[cellIndex];
                                                    // Column F shows the command name, which the
                                                    // levelled tables do not include.
                                                    cell.Value = (ll22[r].commandName);
                                                    cellIndex = "G" + i.ToString();
                                                    cell = worksheet.Cells[cellIndex];
                                                    cell.Value = (ll22[r].Code);
                                                    cellIndex = "H" + i.ToString();
                                                    cell = worksheet.Cells[cellIndex];
                                                    cell.Value = (ll22[r].Date_Expiration);
                                                    cellIndex = "I" + i.ToString();
                                                    cell = worksheet.Cells[cellIndex];
                                                    cell.Value = (ll22[r].Commentaires);
                                                    i++;
                                                }
                                            }
                                            i += 2;
                                        }
                                    }
                                    // This closes the batch for the month's sheet before the next
                                    // window begins.
                                    workbook.EndUpdate();
                                }
                                // Chaining each window from the previous end, rather than adding q
                                // months to the first date, is why a clamped day carries into
                                // later windows.
                                dt = dt2;
                            }                            
                        }
                        AjouteDebug("!!A1");
                        // The gap sheet compares the licences paid for at each level with the
                        // devices attached to it. It is filled only when both the device list and
                        // the level dictionary are non-empty.
                        List<everyWhereDatas> ewl = getEtatDiffuseurs(v); ;
                        if (ewl != null && ewl.Count > 0)
                        {
                            AjouteDebug("!!A2");
                            // The second argument is passed as given. The dictionary's values are
                            // also used below to find each level's parent.
                            Dictionary<int, ScheduleLevels> sll = v.myTVTHelper.getScheduleLevels(v.tvtUser, true);
                            if (sll != null && sll.Count > 0)
                            {
                                // Sheet 5 must exist in the template, otherwise the export fails
                                // with "Error".
                                worksheet = workbook.Worksheets[5];
                                workbook.Unit = DevExpress.Office.DocumentUnit.Document;
                                workbook.BeginUpdate();
                                // Row 1 holds the six column headers, and level rows start at row
                                // 2.
                                i = 1;
                                cellIndex = "A" + i.ToString();
                                cell = worksheet.Cells[cellIndex];
                                cell.Value = ("Licences");
                                cellIndex = "B" + i.ToString();
                                cell = worksheet.Cells[cellIndex];
                                cell.Value = ("Devices");
                                cellIndex = "C" + i.ToString();
                                cell = worksheet.Cells[cellIndex];
                                cell.Value = ("Dev Verts");
                                cellIndex = "D" + i.ToString();
                                cell = worksheet.Cells[cellIndex];
                                cell.Value = ("Différence");
                                cellIndex = "E" + i.ToString();
                                cell = worksheet.Cells[cellIndex];
                                cell.Value = ("Diff Verts");
                                cellIndex = "F" + i.ToString();
                                cell = worksheet.Cells[cellIndex];
                                cell.Value = ("Level");
                                i++;

                                // These running totals collect only the positive differences
                                // written in columns D and E.
                                int diffCount = 0;
                                int diffDevVert = 0;

                                // Rows follow the key order of the level dictionary. A level with
                                // no licence items gets no row at all.
                                TVTLicence tl = new TVTLicence();
                                foreach (int si in sll.Keys)
                                {
                                    // sl.compteur is the level's own id. Device levels and parent
                                    // links are compared against it.
                                    ScheduleLevels sl = sll[si];
                                    int licenceCount = 0;
                                    int devCount = 0;
                                    int devCountVert = 0;
                                    // The licence items are read per level, so the number of
                                    // database queries grows with the number of levels.
                                    List<TVTLicenceItem> tlil = v.myTVTHelper.TVT.tvtEVW.getTVTLicenceItemListSQL(sl.compteur);
                                    if (tlil != null && tlil.Count > 0)
                                    {
                                        for (int tz = 0; tz < tlil.Count; tz++)
                                        {
                                            // putArgument is called on each item before its dtEnd
                                            // and nbreDiffs fields are read.
                                            tlil[tz].putArgument();
                                            // Only licence items still running at this moment
                                            // count towards a level's total.
                                            if (tlil[tz].dtEnd >= DateTime.Now)
                                            {
                                                licenceCount += tlil[tz].nbreDiffs;
                                            }
                                        }

                                        // Every device is tested against every level, so the work
                                        // grows with devices times levels, and each parent step
                                        // scans the whole dictionary again.
                                        for (int j = 0; j < ewl.Count; j++)
                                        {
                                            // This walks from the device's level up through its
                                            // parents, at most 4 hops, and stops at level 0. A
                                            // device counts for its own level and every ancestor
                                            // it reaches. For example, with device level 12 →
                                            // parent 8 → parent 3, it counts for 12, 8 and 3.
                                            // Deeper ancestors are never reached.
                                            for (int c = ewl[j].computer.level, k = 0; k < 4 && c != 0; k++)
                                            {
                                                if (c == sl.compteur)
                                                {
                                                    devCount++;
                                                    // State 3 is counted separately as the "Dev Verts"
                                                    // column.
                                                    if (ewl[j].state == 3)
                                                    {
                                                        devCountVert++;
                                                    }
                                                    // The break stops the walk once this level is
                                                    // matched, so a device is counted at most once per
                                                    // level.
                                                    break;
                                                }
                                                else
                                                {
                                                    bool found = false;
                                                    // The loop does not break, so if several levels
                                                    // share this compteur, the last one found sets the
                                                    // parent.
                                                    foreach (int ss in sll.Keys)
                                                    {
                                                        if (sll[ss].compteur == c)
                                                        {
                                                            found = true;
                                                            // The matched level's level field is taken as the
                                                            // parent id for the next comparison. A parent of 0
                                                            // ends the walk through the loop condition.
                                                            c = sll[ss].level;
                                                        }
                                                    }
                                                    // If a level id is missing from the dictionary, the
                                                    // walk stops there and the device is not counted for
                                                    // this level.
                                                    if (!found)
                                                    {
                                                        AjouteDebug("foundsl == false for level=" + c);
                                                        break;
                                                    }
                                                }
                                            }
                                        }

                                        // This overload resolves the full name from the dictionary
                                        // already loaded, without another per-user lookup.
                                        string level = v.myTVTHelper.getFullScheduleLevelName(sll, sl.compteur);
                                        AjouteDebug("level=" + level + " count=" + licenceCount.ToString() + " devCount=" + devCount.ToString());

                                        cellIndex = "A" + i.ToString();
                                        cell = worksheet.Cells[cellIndex];
                                        // The licence count, device count and green-device count
                                        // are written as numbers, so the sheet can use them in
                                        // formulas.
                                        cell.Value = (licenceCount);

                                        cellIndex = "B" + i.ToString();
                                        cell = worksheet.Cells[cellIndex];
                                        cell.Value = (devCount);

                                        cellIndex = "C" + i.ToString();
                                        cell = worksheet.Cells[cellIndex];
                                        cell.Value = (devCountVert);

                                        // Differences are written only when devices outnumber
                                        // licences. For example, 5 licences and 8 devices give 3.
                                        // A surplus of licences leaves the cell empty and adds
                                        // nothing to the total.
                                        if (licenceCount < devCount)
                                        {
                                            int devDiff = devCount - licenceCount;
                                            cellIndex = "D" + i.ToString();
                                            cell = worksheet.Cells[cellIndex];
                                            cell.Value = (devDiff);
                                            diffCount += devDiff;
                                        }
                                        // The green-device shortfall compares green devices with
                                        // all licences of the level. For example, 5 licences and 7
                                        // green devices give 2 in column E.
                                        if (licenceCount < devCountVert)
                                        {
                                            int devDiff = devCountVert - licenceCount;
                                            cellIndex = "E" + i.ToString();
                                            cell = worksheet.Cells[cellIndex];
                                            cell.Value = (devDiff);
                                            diffDevVert += devDiff;
                                        }

                                        cellIndex = "F" + i.ToString();
                                        cell = worksheet.Cells[cellIndex];
                                        // The level's full name goes last, in column F.
                                        cell.Value = (level);


                                        // The cursor advances only for levels that had licence
                                        // items, so skipped levels leave no blank rows.
                                        i++;
                                    }
                                }
                                // The totals add up only the positive shortfalls from the rows
                                // above.
                                i += 2;
                                // The totals row is written even when no level had items. It then
                                // shows 0 for both totals.
                                cellIndex = "A" + i.ToString();
                                cell = worksheet.Cells[cellIndex];
                                cell.Value = ("total du:");
                                cellIndex = "B" + i.ToString();
                                cell = worksheet.Cells[cellIndex];
                                cell.Value = (diffCount);
                                cellIndex = "C" + i.ToString();
                                cell = worksheet.Cells[cellIndex];
                                cell.Value = ("total duV:");
                                cellIndex = "D" + i.ToString();
                                cell = worksheet.Cells[cellIndex];
                                cell.Value = (diffDevVert);

                                // This closes the batch for sheet 5.
                                workbook.EndUpdate();
                            }
                            else
                            {
                                // When the dictionary is empty or null, sheet 5 is left as it is
                                // in the template and the export continues to the save.
                                AjouteDebug("sll=null");
                            }
                        }
                        else
                        {
                            // When there are no devices, the gap sheet keeps its template content
                            // and the workbook is still saved.
                            AjouteDebug("ewl=null");
                        }
                    }


                    // The last group of a GUID, its 12 hex digits, makes the file name unique
                    // enough that concurrent exports do not overwrite each other.
                    Guid g = Guid.NewGuid();
                    // The default Guid format always contains hyphens, so LastIndexOf finds one
                    // and the suffix is the final 12 hex digits.
                    string guidString = g.ToString();
                    int l = guidString.LastIndexOf('-');
                    if (l != -1)
                    {
                        guidString = guidString.Substring(l + 1);
                    }
                    // The same file name is used for the disk path and for the returned URL, so
                    // both point at the same file.
                    fp = "exportPourFacture_" + guidString + ".xlsx";
                    // MediasDir is concatenated directly with "bis\", so it has to end with a path
                    // separator for the file to land inside it.
                    fx = v.MediasDir + @"bis\" + fp;
                    AjouteDebug("generePDFCommandes1 destFilename=" + fx);
                    // The "bis" folder under the media directory is created if needed before
                    // saving.
                    creeTousDirectory(fx);
                    // OpenXml is the format family of the xlsx file the template was loaded from,
                    // so the saved copy keeps that format.
                    workbook.SaveDocument(fx, DocumentFormat.OpenXml);
                    // The returned value is the URL under MediasURL that corresponds to the file
                    // path just written.
                    fp = v.MediasURL + @"bis/" + fp;
                    AjouteDebug("generePDFCommandes1 dest=" + fp);
                    // Returning inside the using block still disposes the workbook, after the file
                    // has been saved.
                    return (fp);
                }
            }
            catch (Exception e)
            {
                // Every failure, including a missing template, a missing sheet or a remote error,
                // is only logged, and the caller receives "Error".
                AjouteDebug("generePDFCommandes1 Exception error:" + e.Message.ToString());
            }
            // This line is reached only after the catch has run, because every path through the
            // try returns.
            return ("Error");
        }
    }
}

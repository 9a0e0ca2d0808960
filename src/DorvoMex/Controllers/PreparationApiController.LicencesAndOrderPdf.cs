/*
 * Lists the licences of one target user for an authorized caller and can also export order data to
 * a spreadsheet. getLicences checks the caller's rights, picks a mode from the configured media
 * URL and the caller's email, and walks the target user's admin chain (parent, then grandparent)
 * to check where it sits. It then checks two schedule level lookups, maps the licence items of the
 * user's starting level to TvtLicence objects, and can attach the result of a PDF generation to
 * the first item. generePDFCommandes fills a two-sheet Excel template with orders and their
 * licence lines and returns the URL of the saved copy. Both methods turn numeric licence types
 * into product names through getTypeSFromType, and both read the same "Configuration" entry from
 * the application state.
 */
using System;
using System.Net.Http;
using System.Web;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web.Hosting;
using System.Web.Http;
using System.Collections.Generic;
using System.Linq;
using QuaviZo.sources;
using DorvoMex.Models;
using System.Windows;

namespace DorvoMex.Controllers
{
    [Route("api/PreparationApi/{action}", Name = "PreparationApi")]

    public partial class PreparationApiController : ApiController
    {

        // 2022/10/30
        // getLicences

        [Authorize]
        [HttpPost]
        public async Task<IEnumerable<TvtLicence>> getLicences(
            int userID,
            bool generatePdf = false,
            bool returnFilename = false)

        {
            try
            {
                // The session context is loaded first. A null context, an empty caller email or a
                // zero in rights slot 41 makes the endpoint return null before any lookup is made.
                myViewBag v = getViewBag(true);
                if (v == null) return null;
                if (v.userEmail == "") return null;
                if (v.telrevexUser.R.rights[41] == 0) return null;
                AjouteDebug("getLicences1 level=" + userID);
                
                // mode selects which admin-chain check runs in the switch below and whether the
                // extra level check after the second schedule level lookup applies. It is 1 for
                // the first cloud host, 2 for the prod8 host and 0 for the n6 host.
                int mode = 0;
                QuaviZo.sources.configuration myConfiguration = HttpContext.Current.Application["Configuration"] as QuaviZo.sources.configuration;
                string cloud=myConfiguration.mediasURL.ToLower();
                // The host match uses the lower-cased media URL. On this host only callers whose
                // email is in a fixed set of accounts go on; every other caller gets null.
                if (cloud.Contains("cloud1.example"))
                {
                    mode = 1;
                    if (      v.telrevexUser.email == "jdoe@mail.example"
                           || v.telrevexUser.email == "contact@partner.example"
                           || v.telrevexUser.email == "bsmith@mail.example"
                           || v.telrevexUser.email == "admin@mail.example")
                    {

                    }
                    else
                    {
                        AjouteDebug("getZenbetecCustomerDatas only jdoe or gd user");
                        return null;
                    }
                }
                else if (cloud.Contains("prod8.example") && v.telrevexUser.email == "ops@mail.example")
                {
                    // On the prod8 host only one operator account reaches mode 2. Other callers on
                    // that host fall through the remaining tests to the final else and get null.
                    mode = 2;
                }
                else if (cloud.Contains("n6.example"))
                {
                    // On the n6 host only one account is accepted.
                    if (v.telrevexUser.email == "jdoe@mail.example")
                    {
                        mode = 0;
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    // A media URL that matches none of the three hosts disables the endpoint for
                    // every caller.
                    return null;
                }

                AjouteDebug("getLicences level=" + userID);
                // Loads the target user named by userID. Its Admin field holds the id of its
                // parent user, and 0 is rejected because the chain walk below needs a parent.
                QuaviZo.sources.TVTUser userToDelete = v.myTELREVEXHelper.TVT.tvtEVW.getTVTUserFromIdSQL(userID);
                if (userToDelete == null)
                {
                    AjouteDebug("getLicences no User");
                    return null;
                }
                if (userToDelete.Admin == 0)
                {
                    AjouteDebug("getLicences no admin");
                    return null;
                }

                QuaviZo.sources.TVTUser masterUser = v.myTELREVEXHelper.TVT.tvtEVW.getTVTUserFromIdSQL(userToDelete.Admin);
                if (masterUser == null)
                {
                    AjouteDebug("getLicences cannot admin user");
                    return null;
                }
                // The grandparent is not null-checked here. Modes 0 and 2 reject a null value
                // inside the switch, and mode 1 never reads it because it tests masterUser.Admin.
                QuaviZo.sources.TVTUser headMasterUser = v.myTELREVEXHelper.TVT.tvtEVW.getTVTUserFromIdSQL(masterUser.Admin);


                switch (mode)
                {
                    case 1:

                        // Mode 1 requires the parent's own Admin id to equal one fixed value.
                        if (masterUser.Admin == 1216)
                        {
                            AjouteDebug("getZenbetecCustomerDatas masterUser is a child of GD");
                        }
                        else
                        {
                            AjouteDebug("getZenbetecCustomerDatas masterUser is NOT a child of GD or Menu Board");
                            return null;
                        }
                        break;
                    case 2:
                        if (headMasterUser != null)
                        {
                            // Mode 2 tests the grandparent's own Compteur, so the grandparent must
                            // be one fixed user. Mode 0 below tests the grandparent's Admin
                            // instead, so there it is the grandparent's parent that must be fixed.
                            if (headMasterUser.Compteur == 2572)
                            {
                                AjouteDebug("getZenbetecCustomerDatas prod8 headMasterUser is Distributeurs");
                            }
                            else
                            {
                                AjouteDebug("getZenbetecCustomerDatas prod8 headMasterUser is NOT Distributeurs");
                                return null;
                            }
                        }
                        else
                        {
                            AjouteDebug("getZenbetecCustomerDatas prod8 headMasterUser=null!");
                            return null;
                        }
                        break;
                    case 0:
                        if (headMasterUser != null)
                        {
                            if (headMasterUser.Admin == 989)
                            {
                                AjouteDebug("getZenbetecCustomerDatas n6 headMasterUser is a child of Distributeurs");
                            }
                            else
                            {
                                AjouteDebug("getZenbetecCustomerDatas n6 headMasterUser is NOT a child of Distributeurs");
                                return null;
                            }
                        }
                        else
                        {
                            AjouteDebug("getZenbetecCustomerDatas n6 headMasterUser=null!");
                            return null;
                        }
                        break;
                    default:
                        return null;
                }
                // putArgument is called on the user before startingLevel is read. The same call
                // comes before the fields of sl and of each licence item are read further down.
                userToDelete.putArgument();
                int scheduleLevel = userToDelete.startingLevel;
                int masterScheduleLevel = masterUser.startingLevel;
                String scheduleLevelName = v.myTELREVEXHelper.getFullScheduleLevelName(v.telrevexUser, scheduleLevel);
                String masterScheduleLevelName = v.myTELREVEXHelper.getFullScheduleLevelName(v.telrevexUser, masterScheduleLevel);
                // Builds the level name the user is expected to have, from the parent's full level
                // name plus a backslash plus the user's Name. For example, "Root\Shop" and "North"
                // give "Root\Shop\North".
                masterScheduleLevelName = masterScheduleLevelName + '\\' + userToDelete.Name;
                AjouteDebug("getLicences schedule level" + scheduleLevelName);
                AjouteDebug("getLicences schedule level from parent:" + masterScheduleLevelName);

                // test with niveau by compteur from SL.
                if (masterScheduleLevelName != scheduleLevelName)
                {
                    // A mismatch between the two names is only logged, so the licence listing goes
                    // on either way.
                    AjouteDebug("getLicences not same schedule level: " + scheduleLevelName+ " and "+ masterScheduleLevelName);
                    // do not return 
                }
                int scheduleLevelID = scheduleLevel;
                AjouteDebug("getLicences scheduleLevelID=" + scheduleLevelID);
                // Fetches the schedule level whose id is the user's starting level. A null result
                // or any count other than exactly one ends the call with null.
                List<ScheduleLevels> mysll = v.myTELREVEXHelper.TVT.tvtEVW.getScheduleLevelsListSQL(v.myTELREVEXHelper.TVT.myCompanyID, v.telrevexUser, scheduleLevelID, levelStartPos: 0, levelStartName: "");
                if (mysll == null || mysll.Count != 1)
                {
                    AjouteDebug("getLicences error3");
                    return null;
                }
                ScheduleLevels sl = mysll[0];
                sl.putArgument();
                // A second lookup uses the level value of the first result and again needs exactly
                // one match. In mode 1 the id of that match must also be one of three fixed
                // values.
                mysll = v.myTELREVEXHelper.TVT.tvtEVW.getScheduleLevelsListSQL(v.myTELREVEXHelper.TVT.myCompanyID, v.telrevexUser, sl.level, levelStartPos: 0, levelStartName: "");
                if (mysll == null || mysll.Count != 1)
                {
                    AjouteDebug("getLicences error4");
                    return null;
                }
                // special case for zenbetec
                switch (mode)
                {
                    case 1:
                        ScheduleLevels slp = mysll[0];

                        if (slp.level == 1803 || slp.level == 220 || slp.level == 10698)
                        {

                        }
                        else
                        {
                            AjouteDebug("getLicences error5");
                            return null;
                        }
                        break;

                    default:
                        break;
                }
                AjouteDebug("getLicences OK");
                List<TvtLicence> resA = new List<TvtLicence>();
                // chercher les licences liées a scheduleLevelID
                List<QuaviZo.sources.TVTLicenceItem> res = v.myTELREVEXHelper.TVT.tvtEVW.getTVTLicenceItemListSQL(scheduleLevelID);
                if (res == null || res.Count == 0)
                {
                    AjouteDebug("getLicences cannot get licence for " + scheduleLevelName);
                }
                List<Produit1> lp = null;
                // A failure in chercheLicenses is swallowed and lp stays null. In that case
                // getTypeSFromType returns "" for every type except those already carried as text.
                try {
                    lp = (chercheLicenses(true)).ToList();
                } catch
                {
                }
                if (lp == null)
                {
                    AjouteDebug("getLicences lp is null!!!!");
                }
                else
                {
                    AjouteDebug("getLicences lp Not null count=" + lp.Count);
                }
                if (res != null && res.Count > 0)
                {
                    AjouteDebug("getLicences count=" + res.Count);
                    // Each licence item becomes one TvtLicence in the same order, with its name
                    // passed through convertToLicenceWithMinus.
                    for (int i = 0; i < res.Count; i++)
                    {
                        res[i].putArgument();
                        TvtLicence l = new TvtLicence();
                        l.compteur = res[i].compteur;
                        l.level = res[i].level;
                        l.name = convertToLicenceWithMinus(res[i].name);
                        l.dtStart = res[i].dtStart;
                        l.dtEnd = res[i].dtEnd;
                        l.nbreDiffs = res[i].nbreDiffs;
                        l.ltype = res[i].types;
                        // Type 0 always maps to the fixed "TVTLA1Vs" string. For other types the
                        // item's own types text is kept unless it is empty, in which case the
                        // product name is looked up in lp.
                        if (res[i].type == 0)
                        {
                            l.ltype = "TVTLA1Vs";
                        }
                        else
                        {
                            if (l.ltype == "")
                            {
                                l.ltype = getTypeSFromType(lp, res[i].type);
                            }
                        }
                        resA.Add(l);
                    }
                    AjouteDebug("resA=" + SerializeObject(resA));
                    // PDF generation runs only when at least one licence exists, so resA[0] is
                    // present. Its returned text is stored in the first element's message, and
                    // returnFilename is passed through unchanged.
                    if (generatePdf)
                    {
                        string re;
                        re = await generePDFForLicence(v, userToDelete, res, scheduleLevelName, sl, lp, returnFilename);
                        resA[0].message = re;
                    }
                }
                // A rejected call returns null, while a valid user with no licence items gets an
                // empty list.
                return resA;
            }
            catch (Exception e)
            {
                // Any exception, including a missing configuration entry, is logged and turns into
                // a null result.
                AjouteDebug("getBookingRoom Exception error:" + e.Message.ToString());
            }
            return null;
        }

        
        /// <summary>
        /// Loads the excelCommandes.xlsx template from the application directory and writes the
        /// orders into its first two worksheets. It saves the workbook as an OpenXml spreadsheet
        /// under a random name in the media "bis" folder and returns the public URL, or "Error" on
        /// any exception.
        /// </summary>
        private string generePDFCommandes(myViewBag v, List<LCommande> res, List<Produit1> lp)
        {
            try
            {
                using (DevExpress.Spreadsheet.Workbook workbook = new DevExpress.Spreadsheet.Workbook())
                {
                    // Load a document.
                    QuaviZo.sources.configuration myConfiguration = (HttpContext.Current.Application["Configuration"] as QuaviZo.sources.configuration);
                    String filename = myConfiguration.applicationDir+ @"\excelCommandes.xlsx";
                    workbook.LoadDocument(filename, DevExpress.Spreadsheet.DocumentFormat.Xlsx);

                    DevExpress.Spreadsheet.Worksheet worksheet = (workbook.Worksheets)[0];
                    workbook.Worksheets.ActiveWorksheet = (workbook.Worksheets)[0];

                    // Set measurement units to points.
                    workbook.Unit = DevExpress.Office.DocumentUnit.Point;

                    workbook.BeginUpdate();
                    // Writing starts at row 2, and row 1 of the template is left untouched.
                    int currentLine = 2;
                    string theCell;
                    DevExpress.Spreadsheet.Cell C;

                    char startLetter = 'A';
                    for(int i = 0; i < res.Count; i++)
                    {
                        // On the first sheet each order takes one row (columns A to C and I),
                        // followed by one row per licence in columns D to J. For example, orders
                        // with 3 and 0 licences fill rows 2, 3 to 5 and 6.
                        theCell = "A" + currentLine.ToString(); C = worksheet.Cells[theCell]; C.Value = "P";
                        theCell = "B" + currentLine.ToString(); C = worksheet.Cells[theCell]; C.Value = res[i].Date_Achat_Licences;
                        theCell = "C" + currentLine.ToString(); C = worksheet.Cells[theCell]; C.Value = res[i].Ref_Client;
                        theCell = "I" + currentLine.ToString(); C = worksheet.Cells[theCell]; C.Value = res[i].Commentaires;
                        currentLine++;
                        if (res[i].lics != null)
                        {
                            if (res[i].lics.Count > 0)
                            {
                                for (int j = 0; j < res[i].lics.Count; j++)
                                {
                                    theCell = "D" + currentLine.ToString(); C = worksheet.Cells[theCell]; C.Value = getTypeSFromType(lp, res[i].lics[j].Type);
                                    theCell = "E" + currentLine.ToString(); C = worksheet.Cells[theCell]; C.Value = res[i].lics[j].Code;
                                    theCell = "F" + currentLine.ToString(); C = worksheet.Cells[theCell]; C.Value = res[i].lics[j].Date_Expiration;
                                    theCell = "G" + currentLine.ToString(); C = worksheet.Cells[theCell]; C.Value = res[i].lics[j].Nb_Licences;
                                    theCell = "H" + currentLine.ToString(); C = worksheet.Cells[theCell]; C.Value = res[i].lics[j].ScheduleLevelId;
                                    theCell = "I" + currentLine.ToString(); C = worksheet.Cells[theCell]; C.Value = res[i].lics[j].Commentaires;
                                    theCell = "J" + currentLine.ToString(); C = worksheet.Cells[theCell]; C.Value = res[i].lics[j].ScheduleLevel;
                                    currentLine++;
                                }
                            }
                        }
                    }
                    workbook.EndUpdate();
                    // The second sheet starts again at row 2 and writes one row per licence,
                    // repeating the order's fields on each row. Orders without licences produce no
                    // rows there.
                    worksheet = (workbook.Worksheets)[1];
                    workbook.BeginUpdate();
                    currentLine = 2;
                    for (int i = 0; i < res.Count; i++)
                    {
                        if (res[i].lics != null)
                        {
                            if (res[i].lics.Count > 0)
                            {
                                for (int j = 0; j < res[i].lics.Count; j++)
                                {
                                    theCell = "A" + currentLine.ToString(); C = worksheet.Cells[theCell]; C.Value = "P";
                                    theCell = "B" + currentLine.ToString(); C = worksheet.Cells[theCell]; C.Value = res[i].Date_Achat_Licences;
                                    theCell = "C" + currentLine.ToString(); C = worksheet.Cells[theCell]; C.Value = res[i].lics[j].Date_Expiration;
                                    theCell = "D" + currentLine.ToString(); C = worksheet.Cells[theCell]; C.Value = getTypeSFromType(lp, res[i].lics[j].Type);
                                    theCell = "E" + currentLine.ToString(); C = worksheet.Cells[theCell]; C.Value = res[i].lics[j].Nb_Licences;
                                    theCell = "F" + currentLine.ToString(); C = worksheet.Cells[theCell]; C.Value = res[i].lics[j].Code;
                                    theCell = "G" + currentLine.ToString(); C = worksheet.Cells[theCell]; C.Value = res[i].Ref_Client;
                                    theCell = "H" + currentLine.ToString(); C = worksheet.Cells[theCell]; C.Value = res[i].lics[j].Commentaires;
                                    theCell = "I" + currentLine.ToString(); C = worksheet.Cells[theCell]; 
                                    if (res[i].lics[j].ScheduleLevel != "")
                                    {
                                        C.Value = res[i].lics[j].ScheduleLevel;
                                    }
                                    else
                                    {
                                        C.Value = res[i].Commentaires;
                                    }
                                    currentLine++;
                                }
                            }
                        }
                    }
                    workbook.EndUpdate();

                    // Save the result document and return its URL.
                    System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo("fr-FR");
                    // Guid.ToString() uses the five-group hyphenated form, so the text after the
                    // last '-' is its final 12 hex digits. The file name therefore becomes
                    // "export_" plus 12 hex digits plus ".xlsx".
                    Guid g = Guid.NewGuid();
                    string GuidString = g.ToString();
                    int pos = GuidString.LastIndexOf('-');
                    if (!(pos == -1))
                    {
                        GuidString = GuidString.Substring(pos + 1);
                    }

                    String dest = "export_" + GuidString + ".xlsx";
                    // The disk path is built with a backslash and the URL with a forward slash,
                    // from MediasDir and MediasURL. creeTousDirectory runs before the save so that
                    // the folder exists.
                    String destFilename = v.MediasDir + @"bis\" + dest;
                    AjouteDebug("generePDFCommandes destFilename=" + destFilename);
                    creeTousDirectory(destFilename);
                    workbook.SaveDocument(destFilename, DevExpress.Spreadsheet.DocumentFormat.OpenXml);
                    dest = v.MediasURL + @"bis/" + dest;
                    AjouteDebug("generePDFCommandes dest=" + dest);
                    return dest;
                }
            }
            catch (Exception e)
            {
                AjouteDebug("generePDFCommandes Exception error:" + e.Message.ToString());
            }
            // Callers get the literal "Error" in place of a URL, so a failure can only be told
            // apart by that value.
            return "Error";
        }
        private string getTypeSFromType (List<Produit1> lp, int type)
        {
            // Type 2055 is looked up as 1004, so both values resolve to the same product name.
            if (type == 2055) type = 1004;
            // This is a linear search that returns the first product whose ProduitId matches. A
            // null lp is allowed, and a type with no match is logged and yields "".
            for (int i = 0; lp != null && i < lp.Count; i++)
            {
                if (lp[i].ProduitId == type)
                {
                    return lp[i].Nom;
                }
            }
            AjouteDebug("!!!! getTypeSFromType licence type not found type=" + type);
            return "";
        }
    }
}

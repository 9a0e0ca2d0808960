/*
 * Answers client commands that arrive in a TVTAwesomiumParams object or return a status string.
 * The commands copy or delete per-user font files, export a spreadsheet listing the files under a
 * media folder, fill user contact details from distributor data, link users to accounts on a
 * Redmine ticket server and file tickets there. Replies are text whose prefix ("OK", "Error:",
 * "NotFound:") tells the caller the outcome, either written into command1 or returned directly.
 * The Redmine methods share getRedmineDatas, which builds a new client and looks up the support
 * project and tracker on each call. They identify the caller through v.telrevexUser, its R.rights
 * table and its redmineUser field. Each method catches its own exceptions and turns them into an
 * empty, false, null or error result instead of throwing.
 */
namespace DorvoMex.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using System.Web.Http;
    using DevExpress.Spreadsheet;
    using QuaviZo.sources;
    using DorvoMex.Models;

    public partial class PreparationApiController : ApiController
    {
        /// <summary>
        /// Looks up a value in a list shaped like "key,value;key,value" where every key is an
        /// integer. It walks the pairs by alternating IndexOf(',') and IndexOf(';'), parses each
        /// key, and returns the text between the matching key's comma and the next semicolon, or up
        /// to the end for the last pair. Example: source "3,abc;5,def" with num 5 skips key 3,
        /// moves start to the ';' at index 5, reads key "5" and returns "def". A missing key, an
        /// empty source or a key that int.Parse rejects gives "", and a parse failure is also
        /// logged.
        /// </summary>
        [System.Web.Http.NonAction]
        public string getArgument(string source,int num)
        {
            try
            {
                // start holds the index of the ';' that ends the previous pair, so the initial -1
                // makes the first key begin at index 0.
                int start = -1;
                int r = -1;
                int n1 = -1;

                if (source == null || source == "") return "";

                while (true)
                {
                    r = source.IndexOf(',', start+1);
                    if (r == -1) return "";
                    string s1 = source.Substring(start+1, r-start-1);
                    n1 = int.Parse(s1);
                    if(n1 == num)
                    {
                        start = source.IndexOf(';',r+1);
                        if (start == -1)
                        {
                            return source.Substring(r + 1);
                        }
                        return source.Substring(r+1,start-r-1);
                    }
                    // When the key does not match, the search jumps to the ';' after this pair's
                    // value, so commas inside a value are never read as the start of a key.
                    start = source.IndexOf(';', r + 1);
                    if (start == -1)
                    {
                        return "";
                    }
                }
            }
            catch (Exception e)
            {
                // The log line includes the whole source text, so a malformed list can be found
                // from the message alone.
                AjouteDebug("getArgument Exception error:"+e.Message.ToString()+" for "+source+" num="+num);
            }
            return "";
        }
        /// <summary>
        /// Connects to the Redmine server on port 443 with the API key and gathers what ticket
        /// creation needs. That means the user list, the project named exactly "support" and,
        /// inside it, the tracker named exactly "Support", both compared case-sensitively. Any
        /// missing piece logs a message and returns null, so callers only need a null check. A new
        /// client and new lookups are made on every call, nothing is taken from an earlier result.
        /// </summary>
        redmineDatas getRedmineDatas()
        {
            try
            {
                redmineDatas rd = null;

                rd = new redmineDatas();

                string myUrl = "support.example";
                string apiAccessKey = "<redmine-api-key>";

                // This one client, kept in rd.r, carries every later request made through the
                // returned object, including user creation, issue creation and uploads.
                rd.r = new Redmine.RedmineClient(myUrl, 443, "", true, apiAccessKey);


                if (rd.r != null)
                {
                    rd.rus = rd.r.getUsers();
                    if (rd.rus == null)
                    {
                        AjouteDebug("getRedmineDatas cannot get users");
                        rd = null;
                        return null;
                    }
                    rd.projects = rd.r.getProjects(true);
                    if (rd.projects == null)
                    {
                        AjouteDebug("getRedmineDatas cannot get projects");
                        rd = null;
                        return null;
                    }

                    // Projects are matched by exact name; the first match wins and the loop stops
                    // there.
                    for (int i = 0; i < rd.projects.Count; i++)
                    {
                        if (rd.projects.list[i].Name == "support")
                        {
                            rd.proj = rd.projects.list[i];
                            break;
                        }
                    }
                    if (rd.proj == null)
                    {
                        string e2 = "a Project with name=support was not found";
                        AjouteDebug("redmineReport " + e2);
                        rd = null;
                        return null;
                    }

                    rd.tracker = null;
                    // Trackers are searched only inside the found project. Each name is logged, so
                    // the available trackers appear in the debug log when none matches.
                    if (rd.proj.trackers != null && rd.proj.trackers.Count > 0)
                    {
                        for (int i = 0; i < rd.proj.trackers.Count; i++)
                        {
                            AjouteDebug("redmineReport tracker name=" + rd.proj.trackers[i].Name);
                            if (rd.proj.trackers[i].Name == "Support")
                            {
                                AjouteDebug("redmineReport tracker found");
                                rd.tracker = rd.proj.trackers[i];
                                break;
                            }
                        }
                    }

                    if (rd.tracker == null)
                    {
                        string err="a tracker with name=Support was not found";
                        AjouteDebug("redmineReport " + err);
                        rd = null;
                        return null;
                    }

                    // lastDone records when this set of server data was fetched.
                    rd.lastDone = System.DateTime.Now;

                    return rd;
                }
                else 
                {
                    AjouteDebug("getRedmineDatas cannot get RedmineClient");
                }
            }
            catch (Exception e)
            {
                AjouteDebug("getRedmineDatas Exception error:"+e.Message.ToString());
            }
            // Reached from the exception path or when no client was built. Besides returning null,
            // it clears the shared myRedmineDatas field.
            myRedmineDatas = null;
            return null;
        }
        /// <summary>
        /// Tells whether path resolves to a location under folder. Both paths go through
        /// Path.GetFullPath, so ".." segments are resolved before comparing. The base gets exactly
        /// one trailing backslash so that a sibling such as "Uploads2" does not count as inside
        /// "Uploads". The comparison ignores case, as Windows paths do. Any exception from
        /// GetFullPath, such as on a null or invalid path, yields false.
        /// </summary>
        private static bool isInsideFolder(string folder, string path)
        {
            try
            {
                string baseDir = Path.GetFullPath(folder).TrimEnd('\\') + "\\";
                return Path.GetFullPath(path).StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Extracts the reference number at the start of a user name: the text before the first
        /// space, with leading zeros removed. Example: "00412 Garage Nord" gives "412". A null or
        /// empty name, or one without a space, gives "". An all-zero prefix such as "000 X" also
        /// ends up as "".
        /// </summary>
        string ADGetRefeFromName(myViewBag v,string name)
        {
            string ret=""; ;
            try
            {
                if (name == null || name == "") return "";
                int id = name.IndexOf(' ');
                if (id == -1) return "";
                name = name.Substring(0, id);
                ret = name.TrimStart('0');
            }
            catch (Exception e)
            {
                AjouteDebug("ADGetRefeFromName Exception error:" + e.Message.ToString());
            }
            return ret;
        }
        /// <summary>
        /// Refreshes contact details for the users below one fixed head user. It reduces option
        /// bufSX[10] to a bare host name, loads distributor data for that host and goes through the
        /// child users. For each child whose name does not start with "AA", it finds the matching
        /// garage by the reference at the front of the name, then rewrites the user's
        /// webaccess_info block and phone. Users whose reference finds no garage are logged and
        /// left unchanged.
        /// </summary>
        void verifieADUser(myViewBag v)
        {
            try
            {
                string bufSX10 = v.myTELREVEXHelper.TVT.tvt.tvto.bufSX[10];
                bufSX10 = bufSX10.ToLower();
                bufSX10 = bufSX10.Replace("http://", "");
                bufSX10 = bufSX10.Replace("https://", "");
                int i = bufSX10.IndexOf('/');
                if (i != -1)
                {
                    bufSX10 = bufSX10.Substring(0, i);
                }
                distribData dD = ADGetDatasFromExcel(v,bufSX10,true);
                if (dD == null)
                {
                    AjouteDebug("verifieADUser cannot get dD");
                    return;
                }
                // Loads the company's users; the head user is picked by its fixed Compteur value,
                // and getAllChildUsers collects the children from this same list.
                List<TVTUser> ls = v.myTELREVEXHelper.TVT.tvtEVW.getTVTUserListSQL(v.myTELREVEXHelper.TVT.myCompanyID, false, 0, 0, "");
                if(ls != null && ls.Count > 0)
                {
                    TVTUser headUser = null;
                    for(int i1=0;i1<ls.Count;i1++)
                    {
                        if(ls[i1].Compteur == 2572)
                        {
                            headUser = ls[i1];
                            break;
                        }

                    }
                    if (headUser == null)
                    {
                        AjouteDebug("verifieADUser cannot find headUser");
                        return;
                    }
                    List<TVTUser> childLs = getAllChildUsers(headUser, null,ls);
                    if(childLs != null && childLs.Count>0)
                    {
                        AjouteDebug("verifieADUser count=" + childLs.Count);
                        
                        for (int i1 = 0; i1 < childLs.Count; i1++)
                        {
                            string name = childLs[i1].Name;
                            AjouteDebug("verifieADUser name="+name);
                            // Every name that does not start with "AA" must begin with a reference
                            // followed by a space, or ADGetRefeFromName returns an empty reference
                            // for the garage lookup.
                            if(name.StartsWith("AA")== false)
                            {
                                string refe = ADGetRefeFromName(v,name);
                                garage g = ADChercheGarageFromRefe(v,dD, refe);
                                if (g == null)
                                {
                                    AjouteDebug("!!! cannot find refe for "+name+" refe="+refe);
                                    continue;
                                }
                                // The block is built from CRLF-separated lines: adresse, cp and
                                // ville first, then interlocuteur, then animateur followed by
                                // animateurName, an optional animateurTelephone and
                                // animateurEmail, and finally plageOuverture. Each part is added
                                // only when its field is non-empty.
                                string webaccess = g.adresse + " " + g.cp + " " + g.ville + "\r\n";

                                if (g.interlocuteur != "")
                                {
                                    webaccess += g.interlocuteur + "\r\n";
                                }
                                if (g.animateur != "")
                                {
                                    webaccess += g.animateur + "\r\n";
                                    webaccess += g.animateurName;
                                    if (g.animateurTelephone != "")
                                    {
                                        webaccess += " " + g.animateurTelephone;
                                    }
                                    webaccess += "\r\n";
                                    webaccess += g.animateurEmail + "\r\n";
                                }
                                if (g.plageOuverture != "")
                                {
                                    webaccess += g.plageOuverture;
                                }
                                string tmp = "";
                                // info keeps other settings before a ",webaccess_info:" marker,
                                // and everything from the marker to the end is replaced, so the
                                // block has to stay the last entry in info. Example:
                                // "a:1,webaccess_info:old" becomes "a:1,webaccess_info:" followed
                                // by the new block. With the marker at index 0, nothing before it
                                // is kept.
                                int li = childLs[i1].info.IndexOf(",webaccess_info:");
                                if (li != -1)
                                {
                                    AjouteDebug("setUserRights:li=" + li);
                                    if (li!=0) tmp = childLs[i1].info.Substring(0, li);
                                }
                                else
                                {
                                    tmp = childLs[i1].info;
                                }
                                childLs[i1].info = tmp + ",webaccess_info:" + webaccess;
                                childLs[i1].phone = g.telephone;
                                childLs[i1].putArgument();
                                childLs[i1].lastModified = System.DateTime.Now;
                                childLs[i1].faitArgument();
                                v.myTELREVEXHelper.TVT.tvtEVW.TVTUserUpdate(childLs[i1]);
                            }
                        }
                    }

                }

            }
            catch (Exception e)
            {
                AjouteDebug("verifieADUser Exception error:" + e.Message.ToString());
            }
        }
        /// <summary>
        /// Runs font-file commands for one user: var1 selects the command and var2 the user id
        /// whose folder under misc\webaccessFontFiles\customs is affected. The outcome text goes
        /// back in command1. Command 1 seeds the folder with copies of the default fontFace.json
        /// and fontFace.xml, command 2 deletes the whole folder, and any other value is rejected.
        /// </summary>
        TVTAwesomiumParams handleCustomFonts(myViewBag v, TVTAwesomiumParams telrevexParams)
        {
            try
            {
                int userid = telrevexParams.var2;
                int command = telrevexParams.var1;
                AjouteDebug("handleCustomFonts com=" + command + " usuerId=" + userid);
                bool toContinue = true;
                // The numeric var2 becomes a folder name, so each user's copies live in a separate
                // folder.
                string destPath = v.MediasDir + "\\misc\\webaccessFontFiles\\customs\\" + userid + "\\fontFace.json";
                switch (command)
                {
                    case 1:
                        // Only two fixed account emails may seed fonts. An existing fontFace.json
                        // is reported as already present and the copies are skipped, so the
                        // defaults never overwrite a customized set.
                        if (v.telrevexUser.email == "fontadmin@mail.example" || v.telrevexUser.email == "webaccess@mail.example")
                        {
                            if (System.IO.File.Exists(destPath))
                            {
                                telrevexParams.command1 = "OK: allready present";
                                toContinue = false;
                            }
                            if (toContinue)
                            {
                                // The user's folder must exist before File.Copy runs, since
                                // File.Copy does not create directories.
                                creeTousDirectory(destPath);
                                string srcFilename = v.MediasDir + "\\misc\\webaccessFontFiles\\default\\fontFace.json";
                                if (System.IO.File.Exists(srcFilename) == false)
                                {
                                    telrevexParams.command1 = "Error: cannot find default\\fontFace.json";
                                }
                                else
                                {
                                    System.IO.File.Copy(srcFilename, destPath);
                                    // The .xml names are derived by swapping the extension. If the
                                    // default .xml is missing, File.Copy throws and the catch
                                    // answers "Error: exception", while the .json copied just
                                    // before stays in place.
                                    srcFilename = srcFilename.Replace(".json", ".xml");
                                    destPath = destPath.Replace(".json", ".xml");
                                    System.IO.File.Copy(srcFilename, destPath);
                                    telrevexParams.command1 = "OK";
                                }
                            }
                        }
                        else
                        {
                            telrevexParams.command1 = "Error: not authorized";
                        }
                    break;
                    case 2:
                        // Deletion uses a nonzero rights[41] entry rather than the email check
                        // used for seeding.
                        if (v.telrevexUser.R.rights[41] != 0)
                        {
                            destPath = v.MediasDir + "\\misc\\webaccessFontFiles\\customs\\" + userid;
                            v.myTELREVEXHelper.TVT.deleteDirectory(destPath, false);
                            telrevexParams.command1 = "OK";
                        }
                        else
                        {
                            telrevexParams.command1 = "Error: not authorized";
                        }
                    break;
                    default:
                        telrevexParams.command1 = "Error: Unknown command";
                    break;
                }
            }
            catch (Exception e)
            {
                AjouteDebug("handleCustomFond Exception error:"+e.Message.ToString());
                telrevexParams.command1 = "Error: exception";
            }
            return telrevexParams;
        }
        /// <summary>
        /// Exports the list of files under a media folder as an .xlsx file and answers "OK: "
        /// followed by the file's URL in command1. var1 is the folder's media id, and the caller
        /// must pass verifyIfUserCanAccessMedia for that folder's path. Each file below the folder
        /// becomes a row holding its optional start and end dates and its path relative to the
        /// folder.
        /// </summary>
        TVTAwesomiumParams getAllMediasFromLevel(myViewBag v, TVTAwesomiumParams telrevexParams)
        {
            try
            {
                int compteur = telrevexParams.var1;
                AjouteDebug("getAllMediasFromLevel id="+compteur);
                // Paths are compared without a trailing backslash, so path1 is trimmed here and
                // each child path is trimmed the same way below.
                string path1 = getFullMediaItemName1(v, compteur, "");
                path1 = path1.TrimEnd('\\');
                if(verifyIfUserCanAccessMedia(v,path1,0,false,null,false) == null)
                {
                    AjouteDebug("getAllMediasFromLevel UnAuthorized");
                    telrevexParams.command1 = "Error: UnAuthorized";
                    return telrevexParams;
                }
                // If getMediaItemFromIdSQL returns null, reading mi.dirType throws and the catch
                // answers "Error: exception".
                MediaItems mi = v.myTELREVEXHelper.TVT.tvtEVW.getMediaItemFromIdSQL(v.myTELREVEXHelper.TVT.myCompanyID, compteur);
                
                // The item is rejected only when neither dirType nor type equals 1, so either flag
                // is enough for the export to go ahead.
                if(mi.dirType != 1 && mi.type != 1)
                {
                    AjouteDebug("getAllMediasFromLevel error mi.dirType=" + mi.dirType+" type="+mi.type);
                    telrevexParams.command1 = "Error";
                    return telrevexParams;
                }
                List<MediaItems> ml = v.myTELREVEXHelper.getAllChildMedias(mi, null);

                // A null list is an error, whereas an empty list still yields a sheet with only
                // the header row and "Nombre=0".
                if(ml == null)
                {
                    AjouteDebug("getAllMediasFromLevel no child");
                    telrevexParams.command1 = "Error";
                    return telrevexParams;
                }
                List<getAllMediasFromLevelItem> ls = new List<getAllMediasFromLevelItem>();
                AjouteDebug("getAllMediasFromLeve ml.Count=" + ml.Count);
                int i;
                for (i = 0; i < ml.Count; i++)
                {
                    // Only items with dirType 0 get a row; folders returned in ml are passed over.
                    if(ml[i].dirType == 0)
                    {
                        string path = getFullMediaItemName1(v, ml[i].compteur, "");
                        path = path.TrimEnd('\\');
                        // The relative path skips path1 and its separator. Example: path1
                        // "D:\m\lvl" and file "D:\m\lvl\sub\a.mp4" give "sub\a.mp4"; with title
                        // "Spot" the row shows "sub\Spot". For a file directly in the folder,
                        // GetDirectoryName returns "", so the row becomes "\Spot".
                        if (path.StartsWith(path1))
                        {
                            path = path.Substring((path1.Length+1));
                            if (ml[i].title != "")
                            {
                                string folder = Path.GetDirectoryName(path);
                                path = folder + "\\" + ml[i].title;
                            }
                            getAllMediasFromLevelItem li = new getAllMediasFromLevelItem();
                            li.name = path;
                            // condSEI is parsed by prendConditions after dropping trailing commas.
                            // The code treats a date equal to 2000-01-01 00:00 as unset and leaves
                            // the item's date untouched in that case.
                            if (ml[i].condSEI != "")
                            {
                                timeConditions ti = prendConditions(v, ml[i].condSEI.TrimEnd(','));
                                if (ti.sd != DateTime.Parse("2000-01-01 00:00:00")) li.sd = ti.sd;
                                if(ti.ed != DateTime.Parse("2000-01-01 00:00:00")) li.ed = ti.ed;
                            }
                            ls.Add(li);
                        }
                    }
                }
                // Sort() without a comparer needs getAllMediasFromLevelItem to be comparable.
                // Otherwise it throws and the catch reports "Error: exception".
                ls.Sort();
                #region === Create a new document and add a sheet ===
                Workbook workbook = new Workbook();
                Worksheet ws = workbook.Worksheets[0];
                workbook.Worksheets.ActiveWorksheet = workbook.Worksheets[0];
                workbook.Unit = DevExpress.Office.DocumentUnit.Point;
                #endregion

                string cell;
                Cell c;
                // All cell writes are grouped between BeginUpdate and EndUpdate, and that batch is
                // closed before the document is saved.
                workbook.BeginUpdate();
                
                System.Globalization.CultureInfo fr_FR = new System.Globalization.CultureInfo("fr-FR");
                cell = "";
                // Header row 1 holds French labels for start date, end date and file name in A to
                // C, and in D the number of data rows that follow.
                char chk = (char)('A');
                cell = chk.ToString() + "1";
                c = ws.Cells[cell];
                c.Value = "Date de début";

                chk = (char)('B');
                cell = chk.ToString() + "1";
                c = ws.Cells[cell];
                c.Value = "Date de fin";

                chk = (char)('C');
                cell = chk.ToString() + "1";
                c = ws.Cells[cell];
                c.Value = "Nom de fichier";

                chk = (char)('D');
                cell = chk.ToString() + "1";
                c = ws.Cells[cell];
                c.Value = "Nombre="+ls.Count;

                ws.Columns["A"].WidthInCharacters = 20;
                ws.Columns["B"].WidthInCharacters = 20;
                ws.Columns["C"].WidthInCharacters = 100;

                // Data rows start at row 2. i is reused as the sheet row counter, separate from
                // i1, which indexes ls.
                i = 2;
                for(int i1=0;i1<ls.Count;i1++)
                {
                    if(ls[i1].sd != DateTime.Parse("2000-01-01 00:00:00"))
                    {
                        cell = "A" + i.ToString();
                        c = ws.Cells[cell];
                        // Dates are written as text in the form dd/MM/yyyy HH:mm; the escaped
                        // slashes keep '/' literal whatever date separator the culture uses.
                        c.Value = (ls[i1].sd.ToString("dd\\/MM\\/yyyy HH:mm", fr_FR));
                    }
                    if (ls[i1].ed != DateTime.Parse("2000-01-01 00:00:00"))
                    {
                        cell = "B" + i.ToString();
                        c = ws.Cells[cell];
                        c.Value = (ls[i1].ed.ToString("dd\\/MM\\/yyyy HH:mm", fr_FR));
                    }
                    cell = "C" + i.ToString();
                    c = ws.Cells[cell];
                    c.Value = ls[i1].name;

                    i++;
                }
                


                workbook.EndUpdate();

                /* Save Excel document */
                string exportName = mi.name;



                // Example: mi.name "Spring promo" saves "Spring promo_fileList.xlsx" in the bis
                // folder and answers with MediasURL + "bis/Spring%20promo_fileList.xlsx". Only
                // backslashes and spaces are converted for the URL.
                string finalName = exportName + "_fileList.xlsx";
                string destFilename = v.MediasDir+"bis\\" + finalName;
                destFilename = sanitizeFilename(destFilename);
                AjouteDebug("getAllMediasFromLevel destFilename=" + destFilename);
                creeTousDirectory(destFilename);
                workbook.SaveDocument(destFilename, DevExpress.Spreadsheet.DocumentFormat.OpenXml);
                finalName = finalName.Replace("\\", "/");
                finalName = finalName.Replace(" ", "%20");
                finalName = v.MediasURL +"bis/"+ finalName;
                AjouteDebug("getAllMediasFromLevel finalName=" + finalName);
                telrevexParams.command1 = "OK: " + finalName;
                AjouteDebug("getAllMediasFromLevel count="+ls.Count+" ls="+SerializeObject(ls));

            }
            catch (Exception e) {
                AjouteDebug("getAllMediasFromLevel Exception error:"+e.Message.ToString());
                telrevexParams.command1 = "Error: exception";
            }
            return telrevexParams;
        }
        /// <summary>
        /// Decides which Redmine login the caller uses and answers "OK: login", "NotFound: ..." or
        /// "Error: ...". It first takes the login stored on the caller or, when that is empty, the
        /// one stored on the user named by logasEmail, and checks that it exists on the server. If
        /// that fails, command1 is tried as a login, and when it exists it is saved as the caller's
        /// redmineUser.
        /// </summary>
        string verifieRedmineUser(myViewBag v, TVTAwesomiumParams telrevexParams)
        {
            try
            {
                redmineDatas rd = null;
                Redmine.User ruser = null;
                string user="";
                AjouteDebug("verifieRedmineUser v.telrevexUser.redmineUser=" + v.telrevexUser.redmineUser);
                if (v.telrevexUser.redmineUser != "")
                {
                    user = v.telrevexUser.redmineUser;
                }
                else
                {
                    if (v.logasEmail != "")
                    {
                        TVTUser ttU = v.myTELREVEXHelper.TVT.tvtEVW.getTELREVEXUserSQL(v.logasEmail,0,0);
                        if (ttU != null)
                        {
                            ttU.putArgument();
                            AjouteDebug("verifieRedmineUser case logasEmail  user.redmineUser=" + ttU.redmineUser);
                            if (ttU.redmineUser != "")
                            {
                                user = ttU.redmineUser;
                            }
                        }
                    }
                }
                
                if(user != "")
                {
                    rd = getRedmineDatas();
                    if (rd == null)
                    {
                        AjouteDebug("verifieRedmineUser cannot get redmineDatas");
                        return "Error: cannot get redmineDatas";
                    }

                    ruser = rd.getUser(user);
                    if (ruser != null)
                    {
                        AjouteDebug("verifieRedmineUser " + user + " found");
                        return "OK: " + user;
                    }
                }
                else
                {
                    // With no stored login, only callers with a nonzero rights[41] entry may go on
                    // to the command1 lookup; everyone else stops here.
                    if(v.telrevexUser.R.rights[41] == 0)
                    {
                        AjouteDebug("verifieRedmineUser no redmine user and not a site admin");
                        return "Error: no redmine user and not a site admins";
                    }
                }
                // we must check or cerete a new user
                if(telrevexParams.command1 == "")
                {
                    AjouteDebug("verifieRedmineUser nothing in command1!");
                    return "NotFound: ";
                }
                // rd is still null only when no stored login was found; otherwise the data fetched
                // above is reused instead of requested again.
                if(rd == null)
                {
                    rd = getRedmineDatas();
                    if (rd == null)
                    {
                        AjouteDebug("verifieRedmineUser cannot get redmineDatas1");
                        return "Error: cannot get redmineDatas";
                    }

                }
                // A stored login that no longer exists on the server also reaches this lookup, so
                // a found command1 replaces it on the caller's record.
                ruser = rd.getUser(telrevexParams.command1);
                if (ruser != null)
                {
                    AjouteDebug("verifieRedmineUser " + telrevexParams.command1 +" found for command1");
                    // The record is written only when the login changes, so repeating the call
                    // with the same login causes no update.
                    if (v.telrevexUser.redmineUser != telrevexParams.command1)
                    {
                        AjouteDebug("verifieRedmineUser save redmine User");
                        v.telrevexUser.putArgument();
                        v.telrevexUser.lastModified = System.DateTime.Now;
                        v.telrevexUser.redmineUser = telrevexParams.command1;
                        v.telrevexUser.faitArgument();
                        v.myTELREVEXHelper.TVT.tvtEVW.TVTUserUpdate(v.telrevexUser);
                    }
                    return "OK: "+v.telrevexUser.redmineUser;
                }
                AjouteDebug("verifieRedmineUser cannot find user");
                return "NotFound: "+telrevexParams.command1;
                
            }
            catch (Exception e)
            {
                AjouteDebug("verifieRedmineUser Exception error:" + e.Message.ToString());
                return "Error: exception";
            }
        }
        /// <summary>
        /// Ensures a Redmine account exists for the login in command1 and links it to the caller.
        /// command1, command3 and command4 must be non-empty, and command2 defaults to "A
        /// renseigner". An existing account is linked directly. A missing one is created with a
        /// temporary password, passed to associateUser and announced by email to the login. The
        /// answer is "OK: login" or an "Error:" text.
        /// </summary>
        async Task<string> creeRedmineUser(myViewBag v, TVTAwesomiumParams telrevexParams)
        {
            try
            {
                AjouteDebug("creeRedmineUser " + telrevexParams.command1+" "+telrevexParams.command2+" "+telrevexParams.command3);
                // we must check or cerete a new user
                if ((telrevexParams.command1 == "" || telrevexParams.command3 == "") || telrevexParams.command4 == "")
                {
                    AjouteDebug("creeRedmineUser nothing in command1!");
                    return "Error: nothing!";
                }
                redmineDatas rd = getRedmineDatas();
                if (rd == null)
                {
                    AjouteDebug("verifieRedmineUser cannot get redmineDatas");
                    return "Error: cannot get redmineDatas";
                }
                Redmine.User ruser = rd.getUser(telrevexParams.command1);
                if (ruser != null)
                {
                    AjouteDebug("verifieRedmineUser user " + telrevexParams.command1 + " already exists");
                    // Callers without a nonzero rights[41] entry may only take an existing account
                    // whose login equals their own email, ignoring case, or the login already
                    // stored on their record.
                    if (v.telrevexUser.R.rights[41] == 0
                        && !string.Equals(telrevexParams.command1, v.telrevexUser.email, StringComparison.OrdinalIgnoreCase)
                        && v.telrevexUser.redmineUser != telrevexParams.command1)
                    {
                        AjouteDebug("creeRedmineUser existing user and not a site admin");
                        return "Error: not authorized";
                    }
                }
                else
                {
                    if(telrevexParams.command2 == null || telrevexParams.command2 == "") telrevexParams.command2 = "A renseigner";
                    // The login is passed as both the first and the last NewUser argument, and
                    // mySendMail later uses it as the recipient address, per the inline note
                    // there.
                    Redmine.NewUser myUser = new Redmine.NewUser(telrevexParams.command1, telrevexParams.command3, telrevexParams.command2, "<temporary-password>", telrevexParams.command1);
                    ruser = rd.r.createUser(myUser);
                    if(ruser != null)
                    {
                        // associateUser gets a fixed id and the new user's id. Its text answer is
                        // only logged, so a failed association does not prevent the link below.
                        string ret = rd.r.associateUser(24, ruser.id);
                        AjouteDebug("verifieRedmineUser associateUser="+ret);
                        string body = "";
                        string cloudName = "BraraLin";
                        if (QuaviZo.Helper.helper.TVTSchedulerName != "") cloudName = QuaviZo.Helper.helper.TVTSchedulerName;
                        string subject = "Création d'un compte pour le système de ticket de BraraLin";
                        body = "Bonjour,<br/><br/>Merci de trouver ci-dessous les informations de connexion:<br/>";
                        body = body + "Compte: " + myUser.login + "<br/>";
                        body += "Mot de passe temporaire:<temporary-password><br/>";
                        body += "<br/>";
                        body += "adresse de connexion: https://support.example/login <br/>";
                        body += "<br/>";
                        body += "Pour des informations complémentaires, merci de consulter https://support.example/my/account";
                        // The email is awaited before the caller's record is updated. If sending
                        // throws, the catch answers "Error: exception" even though the account was
                        // already created.
                        await mySendMail(v.myTELREVEXHelper.TVToolsOptionsDir, myUser.login/* email address*/, subject, body, "", "");
                    }
                    else
                    {
                        AjouteDebug("creeRedmineUser cannot create user!");
                    }

                }
                // ruser is null only when creation failed, and that path ends with the error text
                // below.
                if (ruser != null)
                {
                    AjouteDebug("creeRedmineUser " + telrevexParams.command1 + " found for command1");
                    if (v.telrevexUser.redmineUser != telrevexParams.command1)
                    {
                        AjouteDebug("creeRedmineUser cree vraiment");
                        v.telrevexUser.putArgument();
                        v.telrevexUser.lastModified = System.DateTime.Now;
                        v.telrevexUser.redmineUser = telrevexParams.command1;
                        v.telrevexUser.faitArgument();
                        v.myTELREVEXHelper.TVT.tvtEVW.TVTUserUpdate(v.telrevexUser);
                    }
                    return "OK: " + v.telrevexUser.redmineUser;
                }
                AjouteDebug("creeRedmineUser cannot create "+telrevexParams.command1);
                return "Error: cannot create "+telrevexParams.command1;
            }
            catch(Exception e)
            {
                AjouteDebug("creRedmineUser Exception error:" + e.Message.ToString());
                return "Error: exception";
            }
        }
        /// <summary>
        /// Files a support ticket on Redmine for the caller. command1 is the subject, command2 a
        /// base64 UTF-8 description, command4 an optional base64 console log, command3 a list of
        /// uploaded files to attach, and command9 an optional reporter email. The reporter's login
        /// must exist on the server, and it becomes the issue author. The answer is "OK" or an
        /// "Error:" text.
        /// </summary>
        string redmineReport(myViewBag v, TVTAwesomiumParams telrevexParams)
        {
            try
            {
                redmineDatas rd;
                Redmine.User ruser;
                string user;
                string subject;
                string description;
                int p;
                string bufSX10;

                AjouteDebug("redmineReport Subject=" + telrevexParams.command1+" description:"+telrevexParams.command2+" files="+telrevexParams.command3+" debug:"+telrevexParams.command4);
                user="";
                // An explicit reporter must be a well-formed email. Callers without a nonzero
                // rights[41] entry may name only their own email or their stored login.
                if(telrevexParams.command9 != "" && telrevexParams.command9 != null)
                {
                    AjouteDebug("redmineReport P1");
                    EmailAddressAttribute eAddress = new EmailAddressAttribute();
                    if (eAddress.IsValid(telrevexParams.command9)==false)
                    {
                        AjouteDebug("redmineReport P2");
                        AjouteDebug("redmineReport invalid email: " + telrevexParams.command9);
                        return "Error: invalid email";
                    }
                    AjouteDebug("redmineReport P3");
                    if (v.telrevexUser.R.rights[41] == 0
                        && !string.Equals(telrevexParams.command9, v.telrevexUser.email, StringComparison.OrdinalIgnoreCase)
                        && v.telrevexUser.redmineUser != telrevexParams.command9)
                    {
                        AjouteDebug("redmineReport " + telrevexParams.command9 + " is not the caller's and not a site admin");
                        return "Error: not authorized";
                    }
                    user = telrevexParams.command9;
                }
                // Without command9 the caller needs a stored login. This is checked before
                // getRedmineDatas, so no server request is made for a caller who cannot report.
                if(user == "")
                {
                    if (v.telrevexUser.redmineUser == "")
                    {
                        AjouteDebug("redmineReport no redmine user for " + v.telrevexUser.email);
                        return "Error: redmineReport no redmine user";
                    }
                }
                AjouteDebug("redmineReport B1");
                rd = getRedmineDatas();
                AjouteDebug("redmineReport B2");
                if (rd == null)
                {
                    AjouteDebug("redmineReport cannot get redmineDatas");
                    return "Error: cannot get redmine Datas";
                }
                

                if(user == "")
                {
                    if (v.telrevexUser.redmineUser != "")
                    {
                        user = v.telrevexUser.redmineUser;
                    }
                    else
                    {
                        if (v.logasEmail != "")
                        {
                            TVTUser ttU = v.myTELREVEXHelper.TVT.tvtEVW.getTELREVEXUserSQL(v.logasEmail,0,0);
                            if (ttU != null)
                            {
                                ttU.putArgument();
                                AjouteDebug("redmineReport case logasEmail  user.redmineUser=" + ttU.redmineUser);
                                if (ttU.redmineUser != "")
                                {
                                    user = ttU.redmineUser;
                                }
                            }
                        }
                    }
                }
                if (user == "")
                {
                    AjouteDebug("redmineReport cannot get redmine user1");
                    return "Error: cannot get redmine user1";
                }
                AjouteDebug("redmineReport P5");
                ruser = rd.getUser(user);
                AjouteDebug("redmineReport B3");
                if (ruser == null)
                {
                    AjouteDebug("redmineReport cannot get redmine user");
                    return "Error: cannot get redmine user";
                }
                

                subject = telrevexParams.command1;



                description = "";
                // Bad base64 is swallowed, leaving an empty description instead of failing the
                // whole report.
                if (telrevexParams.command2 != "")
                {
                    try
                    {
                        byte[] data = Convert.FromBase64String(telrevexParams.command2);
                        description = Encoding.UTF8.GetString(data);
                    }
                    catch { };
                }

                // This is the same host extraction as in verifieADUser: the cloud address reduced
                // to a bare lowercase host name for the ticket header.
                bufSX10 = v.myTELREVEXHelper.TVT.tvt.tvto.bufSX[10];
                bufSX10 = bufSX10.ToLower();
                bufSX10 = bufSX10.Replace("http://", "");
                bufSX10 = bufSX10.Replace("https://", "");
                p = bufSX10.IndexOf('/');
                if (p != -1)
                {
                    bufSX10 = bufSX10.Substring(0, p);
                }
                // The description is HTML: a header with the host and the caller's name and email,
                // then the user's text, then the console log when command4 is non-empty.
                string descript1 = "";
                descript1 = "Cloud: " + bufSX10;
                descript1 = descript1+ "<br />De " + v.telrevexUser.Name + " (" + v.telrevexUser.email + ")";
                descript1 += "<br /><br />";
                if (telrevexParams.command4 != "")
                {
                    string consoleLog = "";
                    try
                    {

                        byte[] data = Convert.FromBase64String(telrevexParams.command4);
                        consoleLog = Encoding.UTF8.GetString(data);
                    }
                    catch { };
                    description = descript1 + description + "<br /><br />Console:<br />" + consoleLog;
                }
                else
                {
                    description = descript1 + description;
                }
                
                AjouteDebug("redmineReport B5");
                // The issue goes into the project and tracker found by getRedmineDatas and is
                // attributed to the reporter through author_id.
                Redmine.NewIssue myIssue = new Redmine.NewIssue(rd.proj, rd.tracker, subject, description);
                AjouteDebug("redmineReport B6");
                myIssue.author_id = ruser.id;
                AjouteDebug("redmineReport B7");
                Redmine.CustomFields myCF = new Redmine.CustomFields();
                AjouteDebug("redmineReport A1");
                Redmine.Issue x = rd.r.createIssue(myIssue, "");
                 AjouteDebug("redmineReport A2");
                if(x != null)
                {
                    AjouteDebug("redmineReport issue is not null "+x.created_on.ToString());
                }
                if (telrevexParams.command3 != "")
                {
                    // command3 holds "displayName,storedName" entries separated by ';', and
                    // entries that do not split into exactly two parts are skipped. Example:
                    // "shot.png,abc123.png" attaches Uploads\abc123.png under the name shot.png.
                    List<string> ls = telrevexParams.command3.Split(';').ToList();
                    if (ls != null && ls.Count > 0)
                    {
                        for (int j = 0; j < ls.Count; j++)
                        {
                            List<string> ls2 = ls[j].Split(',').ToList();
                            AjouteDebug("redmineReport ls2.Count="+ls2.Count);
                            if (ls2 != null && ls2.Count == 2)
                            {
                                string fn = ls2[0];
                                string filename = v.MediasDir+"\\Uploads\\" + ls2[1];
                                AjouteDebug("redmineReport filename="+filename);
                                // The stored name comes from the request, so the sanitized path
                                // must still resolve inside the Uploads folder; a name such as
                                // "..\x" that leads outside is skipped.
                                filename = sanitizeFilename(filename);
                                if (isInsideFolder(v.MediasDir + "\\Uploads\\", filename) == false)
                                {
                                    AjouteDebug("redmineReport filename outside uploads folder");
                                    continue;
                                }
                                if (System.IO.File.Exists(filename))
                                {
                                    AjouteDebug("redmineReport filename exists");
                                    // A display name containing "issuereport" is renamed to
                                    // screenCapture.png in the ticket.
                                    if (ls2[0].Contains("issuereport"))
                                    {
                                        fn = "screenCapture.png";
                                    }
                                    AjouteDebug("redmineReport Q1");
                                    // Each file is first uploaded to get a token and then attached
                                    // to the created issue x in a separate update made as the
                                    // reporter's login. A null upload result skips the file
                                    // without an error.
                                    Redmine.newUpLoad nu = rd.r.uploadFile(filename, "supportagent");
                                    AjouteDebug("redmineReport Q2");
                                    if (nu != null)
                                    {
                                        AjouteDebug("redmineReport Q3");
                                        Redmine.upLoad u = new Redmine.upLoad(nu.token, fn, "", "application/octet-stream");
                                        AjouteDebug("redmineReport Q4");
                                        Redmine.NewUploadIssue nui = new Redmine.NewUploadIssue(x, u);
                                        AjouteDebug("redmineReport Q5");
                                        rd.r.updateUplaodIssue(nui, ruser.login);
                                        AjouteDebug("redmineReport Q6");

                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    AjouteDebug("redmineReport no attached file");
                }
                return "OK";
            }
            catch (Exception e) {
                AjouteDebug("redmineReport Exception error:"+e.Message.ToString());
                return "Error: exception";
            }
        }
    }
}

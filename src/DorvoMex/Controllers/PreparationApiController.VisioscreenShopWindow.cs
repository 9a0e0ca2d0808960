/*
 * Builds a grid of row sides from one parsed database (res1), with a left and a right side for
 * each row. It finds or rebuilds a "<parent folder>_Diffusion" schedule level and a media folder
 * of the same name, fills one master database and one reglette database per row side, saves them,
 * and publishes the schedule when it was rebuilt. createVisioscreenVitrine drives the flow and
 * calls createVisioscreenVitrineRegletteSL to schedule each row side after a rebuild. It calls
 * createVisioscreenVitrineRegletteMedia to append master-database rows. The ListMDBForReglette
 * objects collected in a ListMDBForRegletteHead hold these databases in memory across all calls,
 * so every append must happen before the final save loop. Errors are written through AjouteDebug
 * and are not rethrown.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QuaviZo.sources;
using DorvoMex.Models;

namespace DorvoMex.Controllers
{
    public partial class PreparationApiController : System.Web.Http.ApiController
    {
        /// <summary>
        /// Appends exactly one new record to every field of lf.masterDb, so all columns stay the
        /// same length and the new row lines up across fields. In order, the first fifteen fields
        /// get the 1-based position (posElementMasterDb + 1), three empty values, the position
        /// again, res1 fields 5 to 11 at row posElementMasterDb, and three empty values. Any
        /// further fields get an empty record. Example: posElementMasterDb 4 writes "5" into fields
        /// 0 and 4.
        /// </summary>
        private void createVisioscreenVitrineRegletteMedia(myViewBag v, myXML res1, ScheduleLevels slSource, int playlistLevel, int rowN, int rowPos, int posElementMasterDb,ListMDBForReglette lf, int databaseId)
        {
            try
            {
                int r = rowN + 1;

                string rowName = "Row" + r;
                if (rowPos == 0)
                    rowName += "_Left";
                if (rowPos == 1)
                    rowName += "_Right";

            
                myXML masterDb = lf.masterDb;

                // var4 and var5 receive the same values on every call for a given database, so
                // repeated calls leave them unchanged.
                masterDb.var4 = databaseId.ToString();
                masterDb.var5 = res1.var5;

                int j = 0;
                myRecord mr = new myRecord();
                int posd = posElementMasterDb + 1;
                mr.val = posd.ToString();
                // j advances with each append, so the order of these blocks decides which column
                // each value lands in; adding or removing a block shifts every later column.
                masterDb.fields[j++].records.Add(mr);
                mr = new myRecord();
                mr.val = ""; //FirstName
                masterDb.fields[j++].records.Add(mr);
                mr = new myRecord();
                mr.val = "";//Surname
                masterDb.fields[j++].records.Add(mr);
                mr = new myRecord();
                mr.val = "";//photo
                masterDb.fields[j++].records.Add(mr);

                mr = new myRecord();
                mr.val = posd.ToString();//NumAdherent
                masterDb.fields[j++].records.Add(mr);
                mr = new myRecord();
                // Each res1 column is read at the same row index; a row beyond a column's record
                // count throws into the catch below after earlier fields already got their record.
                mr.val = res1.fields[5].records[posElementMasterDb].val;//DateAnnee 
                masterDb.fields[j++].records.Add(mr);
                mr = new myRecord();
                mr.val = res1.fields[6].records[posElementMasterDb].val;//DateMois 
                masterDb.fields[j++].records.Add(mr);
                mr = new myRecord();
                mr.val = res1.fields[7].records[posElementMasterDb].val;//DateJour 
                masterDb.fields[j++].records.Add(mr);
                mr = new myRecord();
                mr.val = res1.fields[8].records[posElementMasterDb].val; //Groupe
                masterDb.fields[j++].records.Add(mr);
                mr = new myRecord();
                mr.val = res1.fields[9].records[posElementMasterDb].val; //Equipe
                masterDb.fields[j++].records.Add(mr);
                mr = new myRecord();
                mr.val = res1.fields[10].records[posElementMasterDb].val;
                masterDb.fields[j++].records.Add(mr);
                mr = new myRecord();
                mr.val = res1.fields[11].records[posElementMasterDb].val;
                masterDb.fields[j++].records.Add(mr);

                mr = new myRecord();
                mr.val = "";//Resultat
                masterDb.fields[j++].records.Add(mr);

                mr = new myRecord();
                mr.val = "";//BlowdArea 
                masterDb.fields[j++].records.Add(mr);

                mr = new myRecord();
                mr.val = "";//BlowdType 
                masterDb.fields[j++].records.Add(mr);
                // Pads the remaining fields with an empty record so every column grows by one; a
                // masterDb with fewer than fifteen fields throws on the indexing above instead.
                while (j < masterDb.fields.Count)
                {
                    mr = new myRecord();
                    masterDb.fields[j++].records.Add(mr);
                }

            }
            catch (Exception ex)
            {
                // The exception is only logged; the caller goes on with the next row side.
                AjouteDebug("createVisioscreenVitrineReglette Exception error:" + ex.Message);


            }



        }
        /// <summary>
        /// Creates and schedules the sub-level for one row side. It finds the media folder named
        /// like the row under playlistLevel (for example, rowN 2 and rowPos 1 give "Row3_Right")
        /// and takes the id of its masterdb.xml item. It then adds a schedule sub-level of slSource
        /// with that name, sets its condition and publish mode, and passes the masterdb.xml id,
        /// synchroName and total to creeSchedule2. Nothing is created when the folder or its
        /// masterdb.xml is missing.
        /// </summary>
        private void createVisioscreenVitrineRegletteSL(myViewBag v, myXML res1, ScheduleLevels slSource, int playlistLevel, int rowN, int rowPos,int total, string synchroName)
        {
            try
            {
                 int r = rowN + 1;
                
                // rowPos 0 maps to _Left and 1 to _Right; any other value leaves the bare "RowN"
                // name.
                string rowName = "Row"+r;
                if (rowPos == 0)
                    rowName += "_Left";
                if (rowPos == 1)
                    rowName += "_Right";

                List<MediaItems> lm = v.myTVTHelper.TVT.tvtEVW.getMediaItemFromLevelSQL(v.myTVTHelper.TVT.myCompanyID, playlistLevel, null, "", false, "");
                if (lm != null && lm.Count > 0)
                {
                    for (int i = 0; i < lm.Count; i++)
                    {
                        // Names are compared case-insensitively, and only the first matching
                        // folder is used.
                        if (lm[i].name.ToLower() == rowName.ToLower())
                        {
                            int levelId = lm[i].compteur;
                            List<MediaItems> lm2 = v.myTVTHelper.TVT.tvtEVW.getMediaItemFromLevelSQL(v.myTVTHelper.TVT.myCompanyID, levelId, null, "", false, "");
                            if (lm2 != null && lm2.Count > 0)
                            {
                                int masterDbId = 0;
                                for (int j = 0; j < lm2.Count; j++)
                                {
                                    if (lm2[j].name.ToLower() == "masterdb.xml")
                                    {
                                        masterDbId = lm2[j].compteur;
                                        break;
                                    }
                                }
                                // A zero id means no masterdb.xml entry was found; returning here
                                // comes before any schedule level is added.
                                if (masterDbId == 0)
                                {
                                    AjouteDebug("!!!! createVisioscreenVitrineRegletteSL masterDbId=0!");
                                    return;
                                }


                                // The new sub-level inherits paramSL and masterLevel from
                                // slSource; the returned id is used to reload the full
                                // ScheduleLevels record.
                                int mysl = v.myTVTHelper.TVT.tvtEVW.ScheduleLevelsAddSubLevel(v.myTVTHelper.TVT.myCompanyID, slSource.compteur, rowName, slSource.paramSL, slSource.masterLevel);
                                List<ScheduleLevels> lsl = v.myTVTHelper.TVT.tvtEVW.getScheduleLevelsListSQL(v.myTVTHelper.TVT.myCompanyID, v.tvtUser, mysl, 0, "");
                                if (lsl != null && lsl.Count > 0)
                                {
                                    ScheduleLevels sl = lsl[0];
                                    // The condition and publish mode are set between putArgument
                                    // and faitArgument, and the level is stored by
                                    // ScheduleLevelsUpdate before creeSchedule2 receives it.
                                    sl.putArgument();
                                    // A tvtcond already set is kept; only 0 is replaced, with 127
                                    // when masterMode is 1 and with 62 otherwise.
                                    if (sl.masterMode == 1)
                                    {
                                        if (sl.tvtcond == 0)
                                            sl.tvtcond = 127; //Jour+date ancienne
                                    }
                                    else
                                    {
                                        if (sl.tvtcond == 0)
                                            sl.tvtcond = 62; //Dernière diffusion
                                    }


                                    sl.publishMode = 2; //mode studio
                                    sl.faitArgument();
                                    v.myTVTHelper.TVT.tvtEVW.ScheduleLevelsUpdate(sl, v.tvtUser.Compteur);

                                    // var1 carries the masterdb.xml media id, command2 the
                                    // synchroName and var2 the total number of row sides computed
                                    // by the caller (rows × 2).
                                    TVTAwesomiumParams p = new TVTAwesomiumParams();
                                    p.var1 = masterDbId;
                                    p.command2 = synchroName;
                                    p.var2 = total;

                                    creeSchedule2(v, sl, false, 7, 0, p);


                                    break;


                                }
                                else
                                {
                                    AjouteDebug("!!!! createVisioscreenVitrineRegletteSL mysll=0!");
                                }
                            }
                            // Ends the folder search after the first name match, whether or not a
                            // schedule level was created.
                            break;
                        }
                    }
                }
             }
            catch (Exception ex)
            {
                AjouteDebug("createVisioscreenVitrineRegletteSL Exception error:" + ex.Message);

              
            }



        }
        /// <summary>
        /// Entry point. It reads the row count, the side count and the container schedule level
        /// from res1.specialTypeParameter. It then checks that a "&lt;parent folder&gt;_Diffusion"
        /// schedule level and a media folder exist, each holding Row1_Left/Row1_Right up to
        /// RowN_Left/RowN_Right, and deletes and recreates both when either check fails. With two
        /// sides per row, it then fills and saves one master and one reglette database per row side
        /// from res1's records.
        /// </summary>
        private void createVisioscreenVitrine(myViewBag v,  myXML res1, int databaseId)
        {
            try
            {
                AjouteDebug("createVisioscreenVitrine");
                string rootDatabase = getFullMediaItemName1(v, databaseId, "");
                rootDatabase = rootDatabase.TrimEnd('\\');
                string synchroName = "";
                // synchroName drops the first two path segments and the last one, then joins the
                // rest with underscores. Example: "A\B\C\D\masterdb.xml" becomes
                // "B\C\D\masterdb.xml", then "C\D\masterdb.xml", then "C\D", then "C_D". When a
                // backslash is missing, IndexOf returns -1 and Substring(0) keeps the whole
                // string.
                int iFirst = rootDatabase.IndexOf('\\');
                synchroName = rootDatabase.Substring(iFirst + 1);
                iFirst = synchroName.IndexOf('\\');
                synchroName = synchroName.Substring(iFirst + 1);
                synchroName = Path.GetDirectoryName(synchroName);
                synchroName = synchroName.Replace('\\', '_');
                // rootDatabase becomes the path below MediasDir\misc\Databases; further down it is
                // only logged.
                rootDatabase = v.MediasDir + "\\misc\\Databases\\" + rootDatabase;
                AjouteDebug("createVisioscreenVitrine rootDatabase=" + rootDatabase + " synchroName=" + synchroName);
                // specialTypeParameter holds ';'-separated "key,value" pairs read by position:
                // entry 0 must have key 34 (row count), entry 1 key 35 (sides per row) and entry 2
                // key 5 (container schedule level id). Example: "34,3;35,2;5,120" gives countRow
                // 3, rowPos 2 and containerSL 120. A wrong key leaves that value 0; fewer than
                // three entries or a non-numeric value throws into the outer catch.
                List<string> l1 = res1.specialTypeParameter.Split((';')).ToList();
                if (l1 == null)
                {
                    AjouteDebug("createVisioscreenVitrine empty2");
                    return;
                }

                int countRow = 0;
                if (l1.Count > 0)
                {
                    List<string> l2 = l1[0].Split((',')).ToList();
                    if (l2[0] == "34")
                    {
                        countRow = Int32.Parse(l2[1]);
                    }

                }

                int rowPos = 0;
                if (l1.Count > 0)
                {
                    List<string> l2 = l1[1].Split((',')).ToList();
                    if (l2[0] == "35")
                    {
                        rowPos = Int32.Parse(l2[1]);
                    }

                }

                int containerSL = 0;
                if (l1.Count > 0)
                {
                    List<string> l2 = l1[2].Split((',')).ToList();
                    if (l2[0] == "5")
                    {
                        containerSL = Int32.Parse(l2[1]);
                    }

                }
                // All three values must be non-zero. A rowPos of 1 passes here, but rows are only
                // built further down when it is 2.
                if (containerSL == 0 || countRow == 0 || rowPos==0)
                {
                    AjouteDebug("createVisioscreenVitrine parameters not OK");
                    return;

                }

                MediaItems miMasterDB = v.myTVTHelper.TVT.tvtEVW.getMediaItemFromIdSQL(v.myTVTHelper.TVT.myCompanyID, databaseId);
                if (miMasterDB == null)
                {
                    AjouteDebug("createVisioscreenVitrine cannot find miMasterDB");
                    return;
                }

                // miLevel is the folder holding the database item; its name forms
                // diffusionFolderName, and its id is where the diffusion media folder is searched
                // for.
                MediaItems miLevel = v.myTVTHelper.TVT.tvtEVW.getMediaItemFromIdSQL(v.myTVTHelper.TVT.myCompanyID, miMasterDB.level);
                if (miLevel == null)
                {
                    AjouteDebug("createVisioscreenVitrine cannot findimiLevel");
                    return;
                }

                List<ScheduleLevels> lmslContainerSL = v.myTVTHelper.TVT.tvtEVW.getScheduleLevelsListSQL(v.myTVTHelper.TVT.myCompanyID, v.tvtUser, containerSL, 0, "");
                if (lmslContainerSL == null || lmslContainerSL.Count == 0)
                {
                    AjouteDebug("createVisioscreenVitrine schedule level not found");
                    return;
                }
                ScheduleLevels sliContainerSL = lmslContainerSL[0];
                sliContainerSL.putArgument();
                string diffusionFolderName = miLevel.name + "_Diffusion";

                bool foundSL = false;
                int diffusionSL = 0;
                ScheduleLevels slDiffusion = null;


                // With 1, the returned entries are searched by name for the diffusion sub-level;
                // with 0, as above, entry 0 is used as the level itself.
                List<ScheduleLevels> lmslDiffusion = v.myTVTHelper.TVT.tvtEVW.getScheduleLevelsListSQL(v.myTVTHelper.TVT.myCompanyID, v.tvtUser, containerSL, 1, "");
                if (lmslDiffusion != null && lmslDiffusion.Count > 0)
                {
                    for (int j = 0; j < lmslDiffusion.Count; j++)
                    {
                        if (lmslDiffusion[j].name.ToLower() == diffusionFolderName.ToLower())
                        {
                            List<ScheduleLevels> lmslDiffusion2 = v.myTVTHelper.TVT.tvtEVW.getScheduleLevelsListSQL(v.myTVTHelper.TVT.myCompanyID, v.tvtUser, lmslDiffusion[j].compteur, 1, "");
                            if (lmslDiffusion2 != null && lmslDiffusion2.Count > 0)
                            {
                                // The row check only runs with two sides; for any other rowPos,
                                // foundSL stays false and the diffusion level is rebuilt on every
                                // call.
                                if (rowPos == 2)
                                {
                                    int j1 = 0;
                                    for (j1 = 0; j1 < countRow; j1++)
                                    {
                                        bool foundLeft = false;
                                        bool foundRight = false;

                                        int n = j1 + 1;
                                        string rowNameLeft = "Row" + n + "_Left";
                                        string rowNameRight = "Row" + n + "_Right";
                                        // The flags are set crosswise, but both are required, so a
                                        // row counts only when both RowN_Left and RowN_Right
                                        // exist; the first incomplete row stops the loop with j1
                                        // below countRow.
                                        for (int i = 0; i < lmslDiffusion2.Count; i++)
                                        {

                                            if (lmslDiffusion2[i].name.ToLower() == rowNameLeft.ToLower())
                                            {
                                                foundRight = true;
                                            }
                                            if (lmslDiffusion2[i].name.ToLower() == rowNameRight.ToLower())
                                            {
                                                foundLeft = true;
                                            }

                                        }


                                        if (foundLeft == false || foundRight==false)
                                            break;
                                    }
                                    // j1 reaches countRow only if no row broke out; for example,
                                    // countRow 3 needs all six entries, Row1 to Row3 on both
                                    // sides.
                                    if (j1 >= countRow)
                                        foundSL = true;

                                }
                            }
                            // The matching level is kept even when incomplete, so the rebuild
                            // below can delete it.
                            slDiffusion = lmslDiffusion[j];
                            slDiffusion.putArgument();
                            diffusionSL = slDiffusion.compteur;
                            break;
                        }

                    }
                }

                // The same check on the media side: a folder entry (dirType 1) with the same name
                // under miLevel, whose children must cover every row side.
                bool foundML = false;
                MediaItems miDiffusion = null;
                List<MediaItems> lmmlDiffusion = v.myTVTHelper.TVT.tvtEVW.getMediaItemFromLevelSQL(v.myTVTHelper.TVT.myCompanyID, miLevel.compteur, null, "", false, "");
                if (lmmlDiffusion != null && lmmlDiffusion.Count > 0)
                {
                    for (int j = 0; j < lmmlDiffusion.Count; j++)
                    {
                        if (lmmlDiffusion[j].dirType==1 && lmmlDiffusion[j].name.ToLower() == diffusionFolderName.ToLower())
                        {
                            List<MediaItems> lmmlDiffusion2 = v.myTVTHelper.TVT.tvtEVW.getMediaItemFromLevelSQL(v.myTVTHelper.TVT.myCompanyID, lmmlDiffusion[j].compteur, null, "", false, "");
                            if (lmmlDiffusion2 != null && lmmlDiffusion2.Count > 0)
                            {
                                if (rowPos == 2)
                                {
                                    int j1 = 0;
                                    for (j1 = 0; j1 < countRow; j1++)
                                    {
                                        bool foundLeft = false;
                                        bool foundRight = false;

                                        int n = j1 + 1;
                                        string rowNameLeft = "Row" + n + "_Left";
                                        string rowNameRight = "Row" + n + "_Right";
                                        for (int i = 0; i < lmmlDiffusion2.Count; i++)
                                        {

                                            if (lmmlDiffusion2[i].name.ToLower() == rowNameLeft.ToLower())
                                            {
                                                foundRight = true;
                                            }
                                            if (lmmlDiffusion2[i].name.ToLower() == rowNameRight.ToLower())
                                            {
                                                foundLeft = true;
                                            }

                                        }

                                        if (foundLeft == false || foundRight == false)
                                            break;
                                    }
                                    if (j1 >= countRow)
                                    {
                                        foundML = true;
                                        
                                    }
                                }
                            }


                            // Kept even when incomplete, so the rebuild can remove the folder and
                            // its files.
                            miDiffusion = lmmlDiffusion[j];
                            break;
                        }

                    }
                }




                // A missing or incomplete structure on either side rebuilds both, so the schedule
                // level and the media folder are replaced together.
                if (!foundSL || !foundML)
                {
                    AjouteDebug("createVisioscreenVitrine foundSL == false || foundML==false");

                    if (diffusionSL != 0)
                    {
                        v.myTVTHelper.TVT.tvtEVW.ScheduleLevelsDelete(diffusionSL);
                        diffusionSL = 0;
                    }

                    if (miDiffusion != null)
                    {
                        int miDiffusionId = miDiffusion.compteur;
                        string miDiffusionDir = getFullMediaItemName1(v, miDiffusionId, "");
                        miDiffusionDir = miDiffusionDir.TrimEnd('\\');
                        miDiffusionDir = v.MediasDir + "\\misc\\databases\\" + miDiffusionDir;
                        // A failure to delete the directory on disk is ignored; the media item is
                        // removed regardless.
                        try
                        {
                            Directory.Delete(miDiffusionDir, true);
                        }
                        catch
                        {

                        }
                        v.myTVTHelper.TVT.tvtEVW.MediaItemsDelete(miDiffusionId, 1, v.tvtUser.Compteur, miDiffusionDir);
                        // After the deletion, the parent folder's modified date is updated and the
                        // change is reported.
                        updateLastModifiedDate(v, miLevel.compteur);
                        v.myTVTHelper.TVT.tvtEVW.finChangementPourMediaItem(0, 2, v.myTVTHelper.TVT.IDMachine, miDiffusionId, 5, v.tvtUser.email);
                        miDiffusion = null;
                    }



                    // The new diffusion level inherits paramSL and masterLevel from the container;
                    // an id of 0 ends the method after the old level and folder were already
                    // deleted.
                    diffusionSL = v.myTVTHelper.TVT.tvtEVW.ScheduleLevelsAddSubLevel(v.myTVTHelper.TVT.myCompanyID, containerSL, diffusionFolderName, sliContainerSL.paramSL, sliContainerSL.masterLevel);
                    if (diffusionSL == 0)
                    {
                        AjouteDebug("createVisioscreenVitrine cannot create level " + diffusionFolderName);
                        return;

                    }

                    lmslContainerSL = v.myTVTHelper.TVT.tvtEVW.getScheduleLevelsListSQL(v.myTVTHelper.TVT.myCompanyID, v.tvtUser, diffusionSL, 0, "");
                    if (lmslContainerSL == null || lmslContainerSL.Count == 0)
                    {
                        AjouteDebug("createVisioscreenVitrine schedule level not found 1");
                        return;
                    }

                    slDiffusion = lmslContainerSL[0];
                    slDiffusion.putArgument();

                    // The media folder is created under the same parent as the database item, that
                    // is, miLevel.
                    miDiffusion = v.myTVTHelper.TVT.tvtEVW.createMediaItems(miMasterDB.level, 5, 1, v.myTVTHelper.TVT.myCompanyID, "", diffusionFolderName, 0, 0, v.tvtUser.email);
                    if (miDiffusion==null)
                    {
                        AjouteDebug("createVisioscreenVitrine cannot create media level");
                        return;

                    }


                }


                // Both paths leave miDiffusion set, either to the complete existing folder or to
                // the newly created one.
                int playlistLevel = miDiffusion.compteur;

                // fullPathSrc1 is only written to the debug log.
                string fullPathSrc1 = Path.GetDirectoryName(rootDatabase);
                AjouteDebug("createVisioscreenVitrine rootDatabase=" + rootDatabase + " root=" + fullPathSrc1);
                if (rowPos == 2)
                {

                    // totalCount is the number of row sides (for example, 3 rows × 2 = 6) and is
                    // passed to every sub-level's schedule.
                    int totalCount = rowPos * countRow;
                    if (!foundSL || !foundML)
                    {
                        for (int row = 0; row < countRow; row++)
                        {
                            // Each row gets a _Left and a _Right folder pasted from a fixed source
                            // level before its schedule sub-levels are created, because
                            // createVisioscreenVitrineRegletteSL looks up those folders and their
                            // masterdb.xml by name.
                            int fromLevel = 701084;
                            int rr1 = row + 1;
                            string rowDirName = "Row" + rr1 + "_Left";
                            pasteDirectoryTVT(playlistLevel, fromLevel, 5, rowDirName, true, false, false);
                            rowDirName = "Row" + rr1 + "_Right";
                            pasteDirectoryTVT(playlistLevel, fromLevel, 5, rowDirName, true, false, false);


                            createVisioscreenVitrineRegletteSL(v, res1, slDiffusion, playlistLevel, row, 0, totalCount, synchroName);
                            createVisioscreenVitrineRegletteSL(v, res1, slDiffusion, playlistLevel, row, 1,totalCount, synchroName);
                        }
                    }

                    // lfh collects one ListMDBForReglette per row and side, indexed by row below;
                    // null results are skipped, and the count checks then return before anything
                    // is written.
                    ListMDBForRegletteHead lfh = new ListMDBForRegletteHead();

                    for (int row = 0; row < countRow; row++)
                    {
                        ListMDBForReglette l = createVisioscreenVitrineRegletteClearMdb(v, res1, slDiffusion, playlistLevel, row, 0);
                        if (l != null)
                        {
                            lfh.left.Add(l);
                        }

                        l = createVisioscreenVitrineRegletteClearMdb(v, res1, slDiffusion, playlistLevel, row, 1);
                        if (l != null)
                        {
                            lfh.right.Add(l);
                        }
                    }
                    // Both lists must hold exactly countRow entries so that lfh.left[row] and
                    // lfh.right[row] exist for every row.
                    if (lfh.left.Count != lfh.right.Count)
                    {
                        AjouteDebug("createVisioscreenVitrine lfh.left.Count=" + lfh.left.Count + " != lfh.right.Count=" + lfh.right.Count);
                        return;
                    }
                    if (lfh.left.Count != countRow)
                    {
                        AjouteDebug("createVisioscreenVitrine lfh.left.Count1=" + lfh.left.Count + " != " + countRow);
                        return;
                    }

                    // Each res1 record (counted by field 0) adds one entry to every row side.
                    // Records whose field 10 starts with "TVTWidgetEplv" go through
                    // createVisioscreenVitrineReglette, and all others through
                    // createVisioscreenVitrineRegletteMedia.
                    if (res1.fields[0].records.Count > 0)
                    {
                        AjouteDebug("createVisioscreenVitrine record count=" + res1.fields[0].records.Count);
                        int idx = 0;
                        for (int i = 0; i < res1.fields[0].records.Count; i++)
                        {
                            if (res1.fields[10].records[i].val.StartsWith("TVTWidgetEplv"))
                            {
                                
                                // idx counts only the matching records and is 1-based when passed
                                // on, while i stays the record's index in res1.
                                idx++;
                                RegletteHead regletteHead = null;

                                List<Reglette> reglettes=null;
                                // Field 12 holds Base64-encoded UTF-8 JSON for a RegletteHead, and
                                // an empty value leaves regletteHead and reglettes null. The
                                // decoding sits outside the inner try, so invalid Base64 ends the
                                // whole method through the outer catch.
                                string regletteJson = res1.fields[12].records[i].val;

                                if (regletteJson != "")
                                {
                                    byte[] toDecodeByte = Convert.FromBase64String(regletteJson);

                                    regletteJson = System.Text.Encoding.UTF8.GetString(toDecodeByte);
                                    AjouteDebug("createVisioscreenVitrine base64=" + regletteJson);
                                    try
                                    {
                                        regletteHead = JsonConvert.DeserializeObject<RegletteHead>(regletteJson);
                                        if (regletteHead != null && regletteHead.reglettes != null)
                                        {

                                            AjouteDebug("createVisioscreenVitrine regletteHead !=null");
                                            reglettes = regletteHead.reglettes.ToList();

                                            if (reglettes != null && reglettes.Count > 0)
                                            {
                                                AjouteDebug("createVisioscreenVitrine reglettes.Count=" + reglettes.Count);

                                                // The list needs one entry per row side, ordered
                                                // left then right for each row; any other count sets
                                                // reglettes to null, and every row side then
                                                // receives null.
                                                int expected = countRow * rowPos;
                                                if (reglettes.Count != expected)
                                                {
                                                    AjouteDebug("!!createVisioscreenVitrine reglettes not OK. count should be " + expected);
                                                    reglettes = null;

                                                }

                                            }
                                            AjouteDebug("createVisioscreenVitrine objr=" + SerializeObject(regletteHead));
                                        }

                                    }
                                    catch (Exception ex)
                                    {
                                        AjouteDebug("createVisioscreenVitrine JsonConvert error:"+ex.Message);

                                    }

                                }

                                for (int row = 0; row < countRow; row++)
                                {
                                    Reglette r1 = null;
                                    Reglette r2 = null;
                                    if (reglettes != null)
                                    {
                                        // Row r uses entries 2r (left) and 2r+1 (right); for
                                        // example, row 1 takes indices 2 and 3.
                                        int idxR = row * 2;
                                        r1 = reglettes[idxR++];
                                        r2 = reglettes[idxR++];
                                    }
                                    // regletteHead is passed even when reglettes was discarded
                                    // because of a wrong count.
                                    createVisioscreenVitrineReglette(v, res1, slDiffusion, playlistLevel, row, 0, r1, regletteHead, i, idx, lfh.left[row], databaseId);
                                    createVisioscreenVitrineReglette(v, res1, slDiffusion, playlistLevel, row, 1, r2, regletteHead, i, idx, lfh.right[row], databaseId);

                                }

                            }
                            else
                            {

                                for (int row = 0; row < countRow; row++)
                                {
                                    // A non-widget record adds one master-database row to each
                                    // side, with i as the row read from res1.
                                    createVisioscreenVitrineRegletteMedia(v, res1, slDiffusion, playlistLevel, row, 0,i, lfh.left[row], databaseId);
                                    createVisioscreenVitrineRegletteMedia(v, res1, slDiffusion, playlistLevel, row, 1,i, lfh.right[row], databaseId);
                                }


                            }
                        }
                    }
                    AjouteDebug("createVisioscreenVitrine ici");


                    // Saving happens once, after all records were appended in memory, and writes
                    // each side's master and reglette databases to their own file names.
                    for (int row = 0; row < countRow; row++)
                    {
                        lfh.left[row].masterDb.saveMyXML(lfh.left[row].masterDbName, false, false);
                        if (lfh.left[row].masterDb.error != "")
                        {
                            AjouteDebug("createVisioscreenVitrine error22 " + lfh.left[row].masterDb.error);

                        }

                        AjouteDebug("createVisioscreenVitrine lfh.left[r].regletteDbName=" + lfh.left[row].regletteDbName+" "+SerializeObject(lfh.left[row].regletteDb));
                        lfh.left[row].regletteDb.saveMyXML(lfh.left[row].regletteDbName, false, false);
                        if (lfh.left[row].regletteDb.error != "")
                        {
                            AjouteDebug("createVisioscreenVitrine error23 " + lfh.left[row].regletteDb.error);
                        }

                        lfh.right[row].masterDb.saveMyXML(lfh.right[row].masterDbName, false, false);
                        lfh.right[row].regletteDb.saveMyXML(lfh.right[row].regletteDbName, false, false);

                    }

                    // Publishing only follows a rebuild; a complete existing structure keeps its
                    // schedule and only gets new database contents.
                    if (!foundSL || !foundML)
                    {
                        publishSchedule(v, 0, slDiffusion.compteur, 0, slDiffusion, 0, 1, "", "", "", "");
                    }



                }

            }
            catch (Exception ex)
            {
                // Any exception, including one from parameter parsing or Base64 decoding, ends the
                // method here with only a log entry; deletions and files written before it stay in
                // place.
                AjouteDebug("createVisioscreenVitrine Exception error:" + ex.Message);

            }



        }
    }


}

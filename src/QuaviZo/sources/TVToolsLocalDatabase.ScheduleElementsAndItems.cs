/*
 * Persists schedules, their elements and the elements' items in a SQL Server Compact database, as
 * three linked tables: ScheduleElements point to Schedules through ScheduleID, and
 * ScheduleElementItems point to elements through SEID. The read helpers map reader columns by
 * position into SElement and SEItem objects. The create methods insert a row and copy the
 * generated identity back into the object, and the update-or-create methods choose between insert
 * and update from the counter and an existence query. effectueModifsCE opens its own connection
 * and applies a batch of changes, writing parents before children so that new ids can flow down,
 * then runs the deletions. Most other methods expect an open connection from the caller, except
 * readAllSEItemOfSElementCE(int), effectueModifsCE and deleteDatabaseCE, which open and close
 * their own.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Data;
using System.Data.SqlServerCe;

namespace QuaviZo.sources {
    public partial class TVToolsLocalDatabase {

        /// <summary>
        /// Deletes bottom up: first the items of every element of the schedule, then the elements,
        /// then the schedule row itself. A counter of zero returns at once without touching the
        /// database.
        /// </summary>
        public void detruitScheduleCE(ref SqlCeConnection myConnection, int compteurS)
        {

            if (compteurS == 0) return;
            TVT.AjouteDebug("doit detruire Schedule Compteur:" + compteurS.ToString());

            // on cherche S elements
            string sqlC = "SELECT ScheduleElements.* FROM ScheduleElements WHERE (((ScheduleElements.ScheduleID)=" + compteurS + "));";
            SqlCeCommand myCommand = new SqlCeCommand(sqlC);
            // assemble SqlCeCommand and SqlCeConnection
            myCommand.Connection = myConnection;
            // All element ids are collected and the reader is closed before any DELETE runs on the
            // same connection.
            SqlCeDataReader myDataReader1 = myCommand.ExecuteReader();
            List<int> toKill = new List<int>();
            while (myDataReader1.Read())
            {
                // recupere les elements de S element
                SElement sel = readSElementCE(myDataReader1);
                // Only CompteurSE is kept, although readSElementCE maps the whole row.
                toKill.Add(sel.CompteurSE);
            }
            myDataReader1.Close();
            myDataReader1.Dispose();

            if (toKill.Count > 0)
            {
                for (int i = 0; i < toKill.Count; i++)
                {
                    // One DELETE is issued per element. For example, elements 7 and 9 give
                    // "SEID=7" and then "SEID=9".
                    sqlC = "DELETE FROM ScheduleElementItems WHERE SEID=" + toKill[i] + ";";
                    myCommand = new SqlCeCommand(sqlC);
                    myCommand.Connection = myConnection;
                    myCommand.ExecuteNonQuery();
                    myCommand.Dispose();
                }

            }


            // remove SElements
            sqlC = "DELETE FROM ScheduleElements WHERE (((ScheduleElements.ScheduleID)=" + compteurS + "));";
            // Elements are removed only after their items, so no item is left pointing at a
            // deleted element.
            myCommand = new SqlCeCommand(sqlC);
            myCommand.Connection = myConnection;
            myCommand.ExecuteNonQuery();
            myCommand.Dispose();

            // remove itself
            sqlC = "DELETE FROM Schedules WHERE ((CompteurS)=" + compteurS + ");";
            myCommand = new SqlCeCommand(sqlC);
            myCommand.Connection = myConnection;
            myCommand.ExecuteNonQuery();
            myCommand.Dispose();


        }

        /// <summary>
        /// Maps columns by ordinal 0 to 5 (counter, name, start, end, schedule id, paramSE).
        /// Because callers use SELECT *, this depends on the table's column order. A NULL column
        /// leaves the SElement's default value in place.
        /// </summary>
        public SElement readSElementCE(SqlCeDataReader myReader)
        {
            SElement aux = new SElement();
            if (!myReader.IsDBNull(0)) aux.CompteurSE = myReader.GetInt32(0);
            if (!myReader.IsDBNull(1)) aux.SEName = myReader.GetString(1);
            if (!myReader.IsDBNull(2)) aux._StartTime = myReader.GetDateTime(2);
            if (!myReader.IsDBNull(3)) aux._EndTime = myReader.GetDateTime(3);
            if (!myReader.IsDBNull(4)) aux.ScheduleID = myReader.GetInt32(4);
            if (!myReader.IsDBNull(5)) aux.paramSE = myReader.GetString(5);
            return aux;
        }

        /// <summary>
        /// Appends the schedule's elements to s.sel in StartTime order without clearing the list
        /// first, so calling it twice on the same Schedule duplicates entries.
        /// </summary>
        public void readAllSElementOfScheduleCE(ref SqlCeConnection myConnection, Schedule s)
        {
            string sqlC = "SELECT ScheduleElements.* FROM ScheduleElements WHERE (((ScheduleElements.ScheduleID)=" + s.CompteurS + ")) ORDER BY ScheduleElements.StartTime;";
            SqlCeCommand myCommand = new SqlCeCommand(sqlC);
            // assemble SqlCeCommand and SqlCeConnection
            myCommand.Connection = myConnection;
            SqlCeDataReader myDataReader1 = myCommand.ExecuteReader();
            while (myDataReader1.Read())
            {
                SElement se = readSElementCE(myDataReader1);
                s.sel.Add(se);
            }
            myDataReader1.Close();
            myDataReader1.Dispose();
            // now fetch itemList
            if (s.sel.Count > 0)
            {
                // Items are loaded only after the element reader is closed, with one query per
                // element, and each element's _seil is filled.
                for (int i = 0; i < s.sel.Count; i++)
                {
                    readAllSEItemOfSElementCE(ref myConnection, s.sel[i]);
                }
            }

        }

        /// <summary>
        /// Inserts one element. SEName and paramSE go through the two ? markers, which are filled
        /// in the order the parameters are added, so SEName must be added before paramSE. The times
        /// and ScheduleID are written into the SQL text.
        /// </summary>
        public void creeSElementCE(ref SqlCeConnection myConnection, ref SElement se)
        {
            // prepare synthax

            string query;

            // The format keeps minutes only, so a start of 14:30:45 is stored as 14:30 and the
            // seconds are lost.
            string startTimeU = se._StartTime.ToString("yyyy-MM-dd HH:mm");
            string endTimeU = se._EndTime.ToString("yyyy-MM-dd HH:mm");

            query = "INSERT INTO ScheduleElements([SEName],[StartTime],[EndTime],[ScheduleID],[paramSE]) VALUES (";
            query += "?,";

            query += "'" + startTimeU + "',";
            query += "'" + endTimeU + "',";

            query += "'" + se.ScheduleID + "',";
            query += "?);";



            TVT.AjouteDebug("creeSElement:" + query);

            // Because se is passed by ref, nulls are replaced by empty strings on the caller's
            // object as well as in the row.
            if (se.SEName == null) se.SEName = "";
            if (se.paramSE == null) se.paramSE = "";

            SqlCeCommand myCommand = new SqlCeCommand(query);

            
            // SEName is sent with a declared size of 50.
            myCommand.Parameters.Add("@SEName", System.Data.SqlDbType.NVarChar, 50).Value = se.SEName;
            if (se.paramSE == null || se.paramSE == "")
            {
                myCommand.Parameters.Add("@paramSE", System.Data.SqlDbType.NVarChar, 255).Value = "";

            }
            else
            {
                // A non-empty paramSE gets a declared size of (length + 1) * 2. For example, 100
                // characters give 202, while empty or null text is sent as "" with size 255.
                int l = se.paramSE.Length;
                l++;
                myCommand.Parameters.Add("@paramSE", System.Data.SqlDbType.NVarChar, l * 2).Value = se.paramSE;

            }

            myCommand.Connection = myConnection;
            myCommand.ExecuteNonQuery();


            // The same command and connection read @@Identity right after the insert. This gives
            // the id of the new row, which is stored in se.CompteurSE so that items created later
            // can use it as their SEID.
            query = "Select @@Identity";
            myCommand.CommandText = query;
            se.CompteurSE = Convert.ToInt32(myCommand.ExecuteScalar());


            myCommand.Dispose();

        }

        /// <summary>
        /// Rewrites the name, times and paramSE of the row matched by CompteurSE. ScheduleID is not
        /// changed. If no row matches, nothing is updated and no error is raised here.
        /// </summary>
        public void updateSElementCE(ref SqlCeConnection myConnection, ref SElement se)
        {
            string query;


            string startTimeU = se._StartTime.ToString("yyyy-MM-dd HH:mm");
            string endTimeU = se._EndTime.ToString("yyyy-MM-dd HH:mm");

            query = "UPDATE ScheduleElements SET [SEName]=?,";
            query += " [StartTime]='" + startTimeU + "',";
            query += " [EndTime]='" + endTimeU + "',";
            query += " [paramSE]=?";
            query += " WHERE (([CompteurSE])=" + se.CompteurSE + ");";

            TVT.AjouteDebug("updateSElement:" + query);

            // Only SEName is normalised on the object. A null paramSE is sent as "" but stays null
            // on se.
            if (se.SEName == null) se.SEName = "";

            SqlCeCommand myCommand = new SqlCeCommand(query);
            myCommand.Parameters.Add("@SEName", System.Data.SqlDbType.NVarChar, 50).Value = se.SEName;
            if (se.paramSE == null || se.paramSE == "")
            {
                myCommand.Parameters.Add("@paramSE", System.Data.SqlDbType.NVarChar, 255).Value = "";

            }
            else
            {
                int l = se.paramSE.Length;
                l++;
                myCommand.Parameters.Add("@paramSE", System.Data.SqlDbType.NVarChar, l * 2).Value = se.paramSE;

            }


            myCommand.Connection = myConnection;
            myCommand.ExecuteNonQuery();
            myCommand.Dispose();

        }

        public void updateSElementOuCreeCE(ref SqlCeConnection myConnection, ref SElement se,int scheduleID)
        {

            // A counter of zero marks an element not yet stored. Only on this path is the element
            // attached to scheduleID before the insert.
            if (se.CompteurSE == 0)
            { // new Id => create
                se.ScheduleID = scheduleID;
                creeSElementCE(ref myConnection, ref se);

                return;
            }

            // see if in database

            string sqlC = "SELECT ScheduleElements.* FROM ScheduleElements WHERE (((ScheduleElements.CompteurSE)=" + se.CompteurSE + "));";

            SqlCeCommand myCommand = new SqlCeCommand(sqlC);
            // assemble SqlCeCommand and SqlCeConnection
            myCommand.Connection = myConnection;
            SqlCeDataReader myDataReader1 = myCommand.ExecuteReader();
            // A matching row means the element exists. The reader is closed in both branches
            // before the update or insert runs on the connection.
            if (myDataReader1.Read())
            {
                // found, we update
                myDataReader1.Close();
                myDataReader1.Dispose();

                // now update record in database
                updateSElementCE(ref myConnection, ref se);

                return;

            }
            else
            {
                // A non-zero counter with no matching row is inserted as new under the element's
                // own ScheduleID, and the database then assigns it a new CompteurSE.
                myDataReader1.Close();
                myDataReader1.Dispose();

                // not found, we create
                creeSElementCE(ref myConnection, ref se);


            }
        }

        /// <summary>
        /// Removes the element row and then its items by SEID. Unlike detruitScheduleCE, it does
        /// not first read the element.
        /// </summary>
        public void detruitSElementCE(ref SqlCeConnection myConnection, int compteurSE)
        {

            TVT.AjouteDebug("doit detruire SElement Compteur:" + compteurSE.ToString());

            string sqlC = "DELETE FROM ScheduleElements WHERE ((CompteurSE)=" + compteurSE + ");";

            SqlCeCommand myCommand = new SqlCeCommand(sqlC);
            myCommand.Connection = myConnection;
            myCommand.ExecuteNonQuery();
            myCommand.Dispose();

            // same for SEItem
            sqlC = "DELETE FROM ScheduleElementItems WHERE ((SEID)=" + compteurSE + ");";

            myCommand = new SqlCeCommand(sqlC);
            myCommand.Connection = myConnection;
            myCommand.ExecuteNonQuery();
            myCommand.Dispose();


        }

        /// <summary>
        /// Maps columns 0 to 7 by ordinal (counter, SEID, media item, type, order, condition,
        /// duration, paramSEI), so the table's column order must match. NULL columns keep the
        /// SEItem's defaults.
        /// </summary>
        public SEItem readSEItemCE(SqlCeDataReader myReader)
        {
            SEItem aux = new SEItem();
            if (!myReader.IsDBNull(0)) aux.CompteurSEI = myReader.GetInt32(0);
            if (!myReader.IsDBNull(1)) aux.SEID = myReader.GetInt32(1);
            if (!myReader.IsDBNull(2)) aux.MediaItemID = myReader.GetInt32(2);
            if (!myReader.IsDBNull(3)) aux.typeSEI = myReader.GetInt32(3);
            if (!myReader.IsDBNull(4)) aux.order = myReader.GetInt32(4);
            if (!myReader.IsDBNull(5)) aux._condSEI = myReader.GetString(5);
            if (!myReader.IsDBNull(6)) aux._duration = myReader.GetInt32(6);
            if (!myReader.IsDBNull(7)) aux._paramSEI = myReader.GetString(7);

            return aux;
        }

        /// <summary>
        /// Appends the element's items to se._seil, ordered by order1, without clearing the list
        /// first.
        /// </summary>
        public void readAllSEItemOfSElementCE(ref SqlCeConnection myConnection, SElement se)
        {
            int compteur = se.CompteurSE;
            string sqlC = "SELECT * FROM ScheduleElementItems WHERE SEID=" + compteur + " ORDER BY order1;";
            SqlCeCommand myCommand = new SqlCeCommand(sqlC);
            // assemble SqlCeCommand and SqlCeConnection
            myCommand.Connection = myConnection;
            SqlCeDataReader myDataReader1 = myCommand.ExecuteReader();
            while (myDataReader1.Read())
            {
                SEItem sei = readSEItemCE(myDataReader1);
                se._seil.Add(sei);

            }
            myDataReader1.Close();
            myDataReader1.Dispose();
        }

        /// <summary>
        /// Opens its own connection from the read connection string. A counter of zero returns null
        /// instead of a list. If no rows match, the result is an empty list. On an exception, the
        /// message goes to error and the items read so far are returned.
        /// </summary>
        public List<SEItem> readAllSEItemOfSElementCE(int compteur)
        {
            if (compteur == 0) return null;
            List<SEItem> re = new List<SEItem>();
            SqlCeConnection myConnection = null;
            // Masking with Int32.MaxValue keeps the tick count non-negative before it is used for
            // the elapsed-time subtraction.
            int startDuration = Environment.TickCount & Int32.MaxValue;
            try
            {
                myConnection = new SqlCeConnection(myConnectionStringRead);
                if (myConnection != null)
                {
                    myConnection.Open();
                    int localCompteur = compteur;
                    string sqlC = "SELECT ScheduleElementItems.* FROM ScheduleElementItems WHERE (((ScheduleElementItems.SEID)=" + localCompteur + ")) ORDER BY ScheduleElementItems.order1;";
                    SqlCeCommand myCommand = new SqlCeCommand(sqlC);
                    myCommand.Connection = myConnection;
                    SqlCeDataReader myDataReader1 = myCommand.ExecuteReader();
                    while (myDataReader1.Read())
                    {
                        SEItem sei = readSEItemCE(myDataReader1);
                        re.Add(sei);

                    }

                    myDataReader1.Close();
                    myDataReader1.Dispose();
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }
            // The elapsed milliseconds are logged only when TVT.traceDuration is set.
            if (TVT.traceDuration)
            {
                int fini = Environment.TickCount & Int32.MaxValue;
                int durationC = fini - startDuration;
                TVT.AjouteDebug("readAllSEItemOfSElement: duration of SQL: " + durationC.ToString() + "ms");
            }
            return re;


        }

        public void creeSEItemCE(ref SqlCeConnection myConnection, ref SEItem sei)
        {
            // prepare synthax

            string query;


            query = "INSERT INTO ScheduleElementItems([SEID],[MediaItemID],[typeSEI],[order1],[condSEI],[duration],[paramSEI]) VALUES (";

            query += "'" + sei.SEID + "',";
            query += "'" + sei.MediaItemID + "',";
            query += "'" + sei.typeSEI + "',";
            query += "'" + sei.order + "',";

            query += "?,";
            query += "'" + sei._duration + "',";
            query += "?);";


            TVT.AjouteDebug("creeSEItem:" + query);

            SqlCeCommand myCommand = new SqlCeCommand(query);

            // Empty or null text is sent as "" with size 255. Other text gets (length + 1) * 2;
            // for example, 10 characters give 22.
            if (sei._condSEI == null || sei._condSEI == "")
            {
                myCommand.Parameters.Add("@condSEI", System.Data.SqlDbType.NVarChar, 255).Value = "";

            }
            else
            {
                int l = sei._condSEI.Length;
                l++;
                myCommand.Parameters.Add("@condSEI", System.Data.SqlDbType.NVarChar, l * 2).Value = sei._condSEI;

            }

            if (sei._paramSEI == null || sei._paramSEI == "")
            {
                myCommand.Parameters.Add("@paramSEI", System.Data.SqlDbType.NVarChar, 255).Value = "";

            }
            else
            {
                int l = sei._paramSEI.Length;
                l++;
                myCommand.Parameters.Add("@paramSEI", System.Data.SqlDbType.NVarChar, l * 2).Value = sei._paramSEI;

            }

            myCommand.Connection = myConnection;
            myCommand.ExecuteNonQuery();


            query = "Select @@Identity";
            myCommand.CommandText = query;
            sei.CompteurSEI = Convert.ToInt32(myCommand.ExecuteScalar());


            myCommand.Dispose();

        }

        public void updateSEItemCE(ref SqlCeConnection myConnection, ref SEItem sei)
        {
            string query;

            // Everything except SEID is rewritten, so this update cannot move an item to another
            // element.
            query = "UPDATE ScheduleElementItems SET [MediaItemID]='" + sei.MediaItemID + "',[typeSEI]='" + sei.typeSEI + "',[order1]='" + sei.order + "',[condSEI]=?,[duration]='" + sei._duration + "',[paramSEI]=?";
            query += " WHERE (([CompteurSEI])=" + sei.CompteurSEI + ");";

            TVT.AjouteDebug("updateSEItem:" + query);

            SqlCeCommand myCommand = new SqlCeCommand(query);

            if (sei._condSEI == null || sei._condSEI == "")
            {
                myCommand.Parameters.Add("@condSEI", System.Data.SqlDbType.NVarChar, 255).Value = "";

            }
            else
            {
                int l = sei._condSEI.Length;
                l++;
                myCommand.Parameters.Add("@condSEI", System.Data.SqlDbType.NVarChar, l * 2).Value = sei._condSEI;

            }

            if (sei._paramSEI == null || sei._paramSEI == "")
            {
                myCommand.Parameters.Add("@paramSEI", System.Data.SqlDbType.NVarChar, 255).Value = "";

            }
            else
            {
                int l = sei._paramSEI.Length;
                l++;
                myCommand.Parameters.Add("@paramSEI", System.Data.SqlDbType.NVarChar, l * 2).Value = sei._paramSEI;

            }

            myCommand.Connection = myConnection;
            myCommand.ExecuteNonQuery();
            myCommand.Dispose();

        }

        public void updateSEItemOuCreeCE(ref SqlCeConnection myConnection, ref SEItem sei,int SEID)
        {

            // A zero counter means the item is new. It is attached to the given SEID and inserted,
            // and the insert sets CompteurSEI.
            if (sei.CompteurSEI == 0)
            { // new Id => create
                sei.SEID = SEID;
                creeSEItemCE(ref myConnection, ref sei);

                return;
            }

            // see if in database

            string sqlC = "SELECT ScheduleElementItems.* FROM ScheduleElementItems WHERE (((ScheduleElementItems.CompteurSEI)=" + sei.CompteurSEI + "));";

            SqlCeCommand myCommand = new SqlCeCommand(sqlC);
            // assemble SqlCeCommand and SqlCeConnection
            myCommand.Connection = myConnection;
            SqlCeDataReader myDataReader1 = myCommand.ExecuteReader();
            // If the existing row is found, the reader is closed and the row is updated. Otherwise
            // the item is inserted under its own SEID.
            if (myDataReader1.Read())
            {
                // found, we update
                myDataReader1.Close();
                myDataReader1.Dispose();

                // now update record in database
                updateSEItemCE(ref myConnection, ref sei);

                return;

            }
            else
            {
                myDataReader1.Close();
                myDataReader1.Dispose();

                // not found, we create
                creeSEItemCE(ref myConnection, ref sei);


            }
        }

        /// <summary>
        /// Deletes just this item row. The element it belongs to is left as it is.
        /// </summary>
        public void detruitSEItemCE(ref SqlCeConnection myConnection, int compteurSEI)
        {

            TVT.AjouteDebug("doit detruire SEItem Compteur:" + compteurSEI.ToString());

            string sqlC = "DELETE FROM ScheduleElementItems WHERE ((CompteurSEI)=" + compteurSEI + ");";
            SqlCeCommand myCommand = new SqlCeCommand(sqlC);
            myCommand.Connection = myConnection;
            myCommand.ExecuteNonQuery();
            myCommand.Dispose();


        }

        /// <summary>
        /// Applies a batch in a fixed order: schedules with their elements and items, then
        /// standalone elements with their items, then standalone items, and last the deletions of
        /// elements, items and schedules. Writing a parent first sets its counter before its
        /// children are saved with it.
        /// </summary>
        public  void effectueModifsCE(valiseAModif vAM)
        {
            TVT.AjouteDebug("effectueModifs");

            int i = 0;
            int j, k;
            SqlCeConnection myConnection = null;
            int startDuration = Environment.TickCount & Int32.MaxValue;
            try
            {
                myConnection = new SqlCeConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();

                    List<Schedule> lLa = vAM.sl;
                    if (lLa != null && lLa.Count > 0)
                    {
                        for (i = 0; i < lLa.Count; i++)
                        {
                            Schedule aSL = lLa[i];
                            if (aSL != null)
                            {

                                // ecrire dans la bd

                                updateScheduleOuCreeCE(ref myConnection, ref aSL);
                                // recuperer compteurSL
                                // for each Sl create SelL with scheduleid = compteurSL
                                // for each Sl create SeiL with SeL id = compteurSEL
                                if (aSL.sel != null && aSL.sel.Count > 0)
                                {
                                    for (j = 0; j < aSL.sel.Count; j++)
                                    {
                                        SElement aSEL = aSL.sel[j];
                                        // The schedule's counter, which is set or confirmed by the
                                        // call above, is passed as the parent id for new elements.
                                        updateSElementOuCreeCE(ref myConnection, ref aSEL,aSL.CompteurS);
                                        // recuperer compteurSEL
                                        if (aSEL._seil != null && aSEL._seil.Count > 0)
                                        {
                                            for (k = 0; k < aSEL._seil.Count; k++)
                                            {
                                                SEItem aSEI = aSEL._seil[k];
                                                // Items marked lie are neither inserted nor updated
                                                // here.
                                                if (!aSEI.lie)

                                                {
                                                    // aSEL.CompteurSE comes from the element write just
                                                    // above, so items of a newly created element get its
                                                    // fresh id.
                                                    updateSEItemOuCreeCE(ref myConnection, ref aSEI,aSEL.CompteurSE);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        } // for Schedule

                    }

                    // lSE et lSEI

                    List<SElement> lLb = vAM.se;
                    if (lLb != null && lLb.Count > 0)
                    {
                        for (i = 0; i < lLb.Count; i++)
                        {
                            SElement aSEL = lLb[i];

                            // Standalone elements are attached to the ScheduleID they already
                            // carry.
                            updateSElementOuCreeCE(ref myConnection, ref aSEL,aSEL.ScheduleID);
                            // recuperer compteurSEL
                            if (aSEL._seil != null && aSEL._seil.Count > 0)
                            {
                                for (k = 0; k < aSEL._seil.Count; k++)
                                {
                                    SEItem aSEI = aSEL._seil[k];
                                    if (!aSEI.lie)
                                    {
                                        updateSEItemOuCreeCE(ref myConnection, ref aSEI,aSEL.CompteurSE);
                                    }
                                }
                            }

                        }

                    }


                    List<SEItem> lLc = vAM.sei;
                    if (lLc != null && lLc.Count > 0)
                    {
                        for (i = 0; i < lLc.Count; i++)
                        {
                            SEItem aSEI = lLc[i];
                            if (!aSEI.lie)
                            {
                                // Standalone items are attached to the SEID they already carry.
                                updateSEItemOuCreeCE(ref myConnection, ref aSEI,aSEI.SEID);
                            }


                        }
                    }


                    // on supprime ce qui doit l'etre

                    if (vAM.SElementAVirer != null && vAM.SElementAVirer.Count > 0)
                    {
                        for (i = 0; i < vAM.SElementAVirer.Count; i++)
                        {
                            detruitSElementCE(ref myConnection, vAM.SElementAVirer[i]);
                        }
                    }
                    if (vAM.SEItemAVirer != null && vAM.SEItemAVirer.Count > 0)
                    {
                        for (i = 0; i < vAM.SEItemAVirer.Count; i++)
                        {
                            detruitSEItemCE(ref myConnection, vAM.SEItemAVirer[i]);
                        }
                    }
                    if (vAM.ScheduleAVirer != null && vAM.ScheduleAVirer.Count > 0)
                    {
                        for (i = 0; i < vAM.ScheduleAVirer.Count; i++)
                        {
                            // Schedules are deleted last, and detruitScheduleCE also removes any
                            // elements and items still under them.
                            detruitScheduleCE(ref myConnection, vAM.ScheduleAVirer[i]);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // Any exception stops the remaining steps. Statements that already ran are not
                // undone by this method, and the message is kept in error and logged.
                error = ex.Message;
                TVT.AjouteDebug("effectueModifsCE: error:" + error);
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }
            if (TVT.traceDuration)
            {
                int fini = Environment.TickCount & Int32.MaxValue;
                int durationC = fini - startDuration;
                TVT.AjouteDebug("effectueModifs: duration of SQL: " + durationC.ToString() + "ms");
            }
            TVT.AjouteDebug("effectueModifs fin");


        }


        /// <summary>
        /// Counts the rows in Companies. With fewer than two it returns false and does nothing
        /// else. Otherwise it calls resetDatabase for the given company and returns true. Any error
        /// while counting is swallowed, leaving count at the rows read so far.
        /// </summary>
        public bool deleteDatabaseCE(int myCompanyID)
        {
            SqlCeConnection myConnection = null;
            int startDuration = Environment.TickCount & Int32.MaxValue;
            int count = 0;
            try
            {
                myConnection = new SqlCeConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();

                    string sqlC = "SELECT * FROM Companies;";
                    SqlCeCommand myCommand = new SqlCeCommand(sqlC);
                    // assemble SqlCeCommand and SqlCeConnection
                    myCommand.Connection = myConnection;
                    // With CloseConnection, closing the reader also closes the connection, which
                    // is why the finally block checks State before calling Close.
                    SqlCeDataReader myDataReader = myCommand.ExecuteReader(CommandBehavior.CloseConnection);

                    // Get the data.
                    while (myDataReader.Read())
                    {
                        count++;
                    }

                    // Always call Close when done reading.
                    myDataReader.Close();
                    myDataReader.Dispose();
                }
            }
            catch
            {
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }
            if (TVT.traceDuration)
            {
                int fini = Environment.TickCount & Int32.MaxValue;
                int durationC = fini - startDuration;
                TVT.AjouteDebug("deleteDatabase: duration of SQL: " + durationC.ToString() + "ms");
            }

            // For example, a database with a single company returns false.
            if (count < 2) 
              return false;


            resetDatabase(myCompanyID);

            return true;
        }

        /// <summary>
        /// Fills one column of a search result with a single field value looked up by field number
        /// and record id. Type 1 reads RensNum, 2 reads RensString, 6 reads RensMemo and 3 reads
        /// RensDate. Any other type returns the source without running a query.
        /// </summary>
        public RechercheElementRes DoSearchCompleterCE( ref SqlCeConnection myConnection, RechercheElementRes source, RechercheElementInfoT search, int colonne)
        {
            RechercheElementRes aux = source;
            string sqlC = "";
            switch (search.type)
            {
                case 1: // number
                    sqlC = "SELECT RensNum.[val] FROM RensNum WHERE (((RensNum.[numeroChamp])=" + search.numeroChamp + ") AND ((RensNum.[numId])=" + source.id + "))";

                    break;
                case 2: // string
                    sqlC = "SELECT RensString.[datas] FROM RensString WHERE (((RensString.[numeroChamp])=" + search.numeroChamp + ") AND ((RensString.[numId])=" + source.id + "))";


                    break;
                case 6: // memo
                    sqlC = "SELECT RensMemo.[val] FROM RensMemo WHERE (((RensMemo.[numeroChamp])=" + search.numeroChamp + ") AND ((RensMemo.[numId])=" + source.id + "))";


                    break;
                case 3: // date
                    sqlC = "SELECT RensDate.[val] FROM RensDate WHERE (((RensDate.[numeroChamp])=" + search.numeroChamp + ") AND ((RensDate.[numId])=" + source.id + "))";


                    break;
                default:
                    // For an unknown type the result is returned untouched, and no command or
                    // reader is created.
                    return aux;


            }

            SqlCeCommand myCommand = new SqlCeCommand(sqlC);
            // assemble SqlCeCommand and SqlCeConnection
            myCommand.Connection = myConnection;
            SqlCeDataReader myDataReader1 = myCommand.ExecuteReader();

            // Only the first matching row is used. When no row matches, the target column is left
            // as it was.
            if (myDataReader1.Read())
            {
                RechercheElementResColumn col = new RechercheElementResColumn();
                col.id = aux.id;
                switch (search.type)
                {
                    case 1:
                        if (!myDataReader1.IsDBNull(0)) col.valNum = myDataReader1.GetInt32(0);
                        break;
                    case 2:
                    // The string and memo types are both read as text into valString.
                    case 6:
                        if (!myDataReader1.IsDBNull(0)) col.valString = myDataReader1.GetString(0);
                        break;
                    case 3:
                        if (!myDataReader1.IsDBNull(0)) col.valDate = myDataReader1.GetDateTime(0);
                        break;

                }
                // recupere infos
                aux.columns[colonne] = col;
            }
            myDataReader1.Close();
            myDataReader1.Dispose();

            return aux;

        }


    }
}

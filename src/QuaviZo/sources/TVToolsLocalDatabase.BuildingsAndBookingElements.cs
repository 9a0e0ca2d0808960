/*
 * Saves and loads buildings in the Site table and booking elements in the bookingElt table of a
 * SQL Server Compact database, as part of TVToolsLocalDatabase. Apart from TVTBookingEltDelete1CE,
 * which receives a connection by reference, each method that reaches the database opens its own
 * connection from myConnectionString (myConnectionStringRead for the list query). It closes and
 * disposes that connection in finally, so calls never share an open connection. Failures are
 * caught and their message stored in the shared error field instead of being thrown. Inserts read
 * back @@Identity on the same connection and write the new key into the object, so a later
 * BatimentUpdateAllCE call updates that entry rather than inserting it again.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Text;
using System.Data;
using System.Net.Http;
using System.Xml.XPath;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;
using System.Data.SqlServerCe;


namespace QuaviZo.sources
{
    public partial class TVToolsLocalDatabase
    {
        /// <summary>
        /// Saves every Batiment of booking element b: entries with id 0 are inserted into Site
        /// under b.idBElt and receive their new key, and the others are updated by their compteur
        /// key. Returns true only when at least one insert completed. A null or empty list, a list
        /// of only stored entries, or an error before the first insert gives false. An error ends
        /// the loop, so entries after the failing one are not saved.
        /// </summary>
        public Boolean BatimentUpdateAllCE(TVTBookingElt b)
        {
            System.Data.SqlServerCe.SqlCeConnection myConnection = null;
            
            int startTime = 0, endTime, readDuration;
            // Result flag, raised only in the insert branch.
            Boolean b1 = false;
            // Masking with Int32.MaxValue clears the sign bit, so the value stays in 0..2147483647
            // even after TickCount turns negative. A span crossing that wrap gives a negative
            // duration: start 2147483000 and end 600 give -2147482400.
            startTime = System.Environment.TickCount & System.Int32.MaxValue;

            try
            {
                // A fresh connection per call; nothing stays open between calls.
                myConnection = new System.Data.SqlServerCe.SqlCeConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();
                    // A null or empty list skips all statements, leaving b1 false; the connection
                    // is still opened and then closed.
                    if (b.Batiments != null && b.Batiments.Count > 0)
                    {
                        for (int m = 0; m < b.Batiments.Count; m++)
                        {
                            Batiment user = b.Batiments[m];
                            // id 0 marks an entry not yet stored. The insert branch fills id, so
                            // saving the same list twice updates the rows instead of duplicating
                            // them.
                            if (user.id == 0)
                            {
                                // Links the in-memory entry to its parent before inserting, so the
                                // object matches the bookingElt value written below.
                                user.bookingElt = b.idBElt;
                                string myCmd;
                                // bookingElt, Flags1 and Flags2 go into the text as quoted
                                // literals. The seven text columns use ? markers, filled by the
                                // parameters below in the same order: name, Description, Param1 to
                                // Param5.
                                myCmd = "INSERT INTO Site([bookingElt],[name],[Description],[Flags1],[Flags2],[Param1],[Param2],[Param3],[Param4],[Param5]) VALUES (";
                                myCmd += "'" + b.idBElt + "',";
                                myCmd += "?,";
                                myCmd += "?,";
                                myCmd += "'" + user.Flags1 + "',";
                                myCmd += "'" + user.Flags2 + "',";
                                myCmd += "?,";
                                myCmd += "?,";
                                myCmd += "?,";
                                myCmd += "?,";
                                myCmd += "?);";

                                System.Data.SqlServerCe.SqlCeCommand cmd = new System.Data.SqlServerCe.SqlCeCommand(myCmd);
                                // name is NVarChar 255 and the other six are NVarChar 4000. The
                                // Add order must keep matching the order of the ? markers in the
                                // statement.
                                cmd.Parameters.Add("@name", System.Data.SqlDbType.NVarChar, 255).Value = user.name;
                                cmd.Parameters.Add("@Description", System.Data.SqlDbType.NVarChar, 4000).Value = user.description;
                                cmd.Parameters.Add("@Param1", System.Data.SqlDbType.NVarChar, 4000).Value = user.Param1;
                                cmd.Parameters.Add("@Param2", System.Data.SqlDbType.NVarChar, 4000).Value = user.Param2;
                                cmd.Parameters.Add("@Param3", System.Data.SqlDbType.NVarChar, 4000).Value = user.Param3;
                                cmd.Parameters.Add("@Param4", System.Data.SqlDbType.NVarChar, 4000).Value = user.Param4;
                                cmd.Parameters.Add("@Param5", System.Data.SqlDbType.NVarChar, 4000).Value = user.Param5;

                                cmd.Connection = myConnection;
                                // The connection stays open after this statement so the identity
                                // query below runs in the same session.
                                cmd.ExecuteNonQuery();

                                // @@Identity gives the identity created by the last insert on this
                                // connection, so it has to run right after ExecuteNonQuery on the
                                // same open connection. The command object is reused with its
                                // parameters still attached. Convert.ToInt32 turns the returned
                                // numeric into the int key.
                                myCmd = "Select @@Identity";
                                cmd.CommandText = myCmd;
                                user.id = Convert.ToInt32(cmd.ExecuteScalar());
                                // Only the command is released; the connection is kept for the
                                // next entry of the loop.
                                cmd.Dispose();
                                // Updates never set b1, so the flag only tells whether any insert
                                // happened.
                                b1 = true;
                            }
                            else
                            {
                                // Existing rows are matched on compteur using user.id. bookingElt
                                // is not part of the SET list, so an entry keeps the parent it was
                                // first stored under.
                                string myCmd = "UPDATE Site SET Site.[name]=?";
                                myCmd += ",Site.[Description]=?";
                                myCmd += ",Site.[Flags1]='" + user.Flags1 + "'";
                                myCmd += ",Site.[Flags2]='" + user.Flags2 + "'";
                                myCmd += ",Site.[Param1]=?";
                                myCmd += ",Site.[Param2]=?";
                                myCmd += ",Site.[Param3]=?";
                                myCmd += ",Site.[Param4]=?";
                                myCmd += ",Site.[Param5]=?";
                                myCmd += " WHERE ((Site.compteur)=" + user.id + ");";

                                // The logged text holds the ? markers, not the bound values.
                                TVT.AjouteDebug("BatimentUpdateAllCE:" + myCmd);
                                System.Data.SqlServerCe.SqlCeCommand cmd = new System.Data.SqlServerCe.SqlCeCommand(myCmd);
                                cmd.Parameters.Add("@name", System.Data.SqlDbType.NVarChar, 255).Value = user.name;
                                cmd.Parameters.Add("@Description", System.Data.SqlDbType.NVarChar, 4000).Value = user.description;
                                cmd.Parameters.Add("@Param1", System.Data.SqlDbType.NVarChar, 4000).Value = user.Param1;
                                cmd.Parameters.Add("@Param2", System.Data.SqlDbType.NVarChar, 4000).Value = user.Param2;
                                cmd.Parameters.Add("@Param3", System.Data.SqlDbType.NVarChar, 4000).Value = user.Param3;
                                cmd.Parameters.Add("@Param4", System.Data.SqlDbType.NVarChar, 4000).Value = user.Param4;
                                cmd.Parameters.Add("@Param5", System.Data.SqlDbType.NVarChar, 4000).Value = user.Param5;
                                cmd.Connection = myConnection;
                                cmd.ExecuteNonQuery();
                                cmd.Dispose();
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
                // Nothing is rethrown, so the caller sees the failure only through the return
                // value or error. error is assigned only in catch blocks, so a successful call
                // leaves any earlier message in place.
                error = err.Message;
                TVT.AjouteDebug("BatimentUpdateAllCE error:" + error);
            }
            finally
            {
                // Runs on success and failure alike, so the connection is closed and disposed even
                // when Open or a statement throws.
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open)
                        myConnection.Close();
                    myConnection.Dispose();
                }
            }

            // The span runs from before the connection was opened to after it was disposed, so it
            // includes connecting as well as the SQL.
            if (TVT.traceDuration)
            {
                endTime = System.Environment.TickCount & System.Int32.MaxValue;
                readDuration = endTime - startTime;
                TVT.AjouteDebug("BatimentUpdateAllCE: duration of SQL: " + readDuration.ToString() + "ms");
            }
            return (b1);
        }

        /// <summary>
        /// Deletes the single Site row whose compteur equals id. An id with no row deletes nothing
        /// and raises no error. Failures are stored in error without being logged.
        /// </summary>
        public void BatimentDeleteCE(int id)
        {
            System.Data.SqlServerCe.SqlCeConnection myConnection = null;
            int startTime, endTime, readDuration;
            startTime = System.Environment.TickCount & System.Int32.MaxValue;
            try
            {
                myConnection = new System.Data.SqlServerCe.SqlCeConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();
                    // id is an int, so its text form goes straight into the statement.
                    string myCmd = "DELETE FROM Site WHERE (((Site.compteur)=" + id + "));";
                    System.Data.SqlServerCe.SqlCeCommand cmd = new System.Data.SqlServerCe.SqlCeCommand(myCmd);
                    cmd.Connection = myConnection;
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();
                }
            }
            catch (Exception err)
            {
                error = err.Message;
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open)
                        myConnection.Close();
                    myConnection.Dispose();
                }
            }

            if (TVT.traceDuration)
            {
                endTime = System.Environment.TickCount & System.Int32.MaxValue;
                readDuration = endTime - startTime;
                TVT.AjouteDebug("BatimentDeleteCE: duration of SQL: " + readDuration.ToString() + "ms");
            }
        }
        /// <summary>
        /// Deletes every Site row attached to booking element b through its bookingElt column. The
        /// Batiments list in memory is left untouched, including the ids of its entries, so a later
        /// BatimentUpdateAllCE would try to update rows that no longer exist.
        /// </summary>
        public void BatimentDeleteAllCE(TVTBookingElt b)
        {
            System.Data.SqlServerCe.SqlCeConnection myConnection = null;
            int startTime, endTime, readDuration;
            startTime = System.Environment.TickCount & System.Int32.MaxValue;
            try
            {
                myConnection = new System.Data.SqlServerCe.SqlCeConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();
                    // Only b.idBElt is used; an idBElt of 0 matches rows stored with bookingElt 0.
                    string myCmd = "DELETE FROM Site WHERE (((Site.bookingElt)=" + b.idBElt + "));";
                    System.Data.SqlServerCe.SqlCeCommand cmd = new System.Data.SqlServerCe.SqlCeCommand(myCmd);
                    cmd.Connection = myConnection;
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();
                }
            }
            catch (Exception err)
            {
                error = err.Message;
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open)
                        myConnection.Close();
                    myConnection.Dispose();
                }
            }

            if (TVT.traceDuration)
            {
                endTime = System.Environment.TickCount & System.Int32.MaxValue;
                readDuration = endTime - startTime;
                TVT.AjouteDebug("BatimentDeleteAllCE: duration of SQL: " + readDuration.ToString() + "ms");
            }
        }
        /// <summary>
        /// Inserts one Batiment into Site under the parent already held in user.bookingElt, which
        /// is not set here, and writes the new identity into user.id. If anything fails, user.id
        /// keeps its earlier value. Its log lines use the label TVTDashboardAdd.
        /// </summary>
        public void BatimentAddCE(Batiment user)
        {
            System.Data.SqlServerCe.SqlCeConnection myConnection = null;
            int startTime, endTime, readDuration;
            startTime = System.Environment.TickCount & System.Int32.MaxValue;

            try
            {
                myConnection = new System.Data.SqlServerCe.SqlCeConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();
                    string myCmd;
                    myCmd = "INSERT INTO Site([bookingElt],[name],[Description],[Flags1],[Flags2],[Param1],[Param2],[Param3],[Param4],[Param5]) VALUES (";
                    myCmd += "'" + user.bookingElt + "',";
                    myCmd += "?,";
                    myCmd += "?,";
                    myCmd += "'" + user.Flags1 + "',";
                    myCmd += "'" + user.Flags2 + "',";
                    myCmd += "?,";
                    myCmd += "?,";
                    myCmd += "?,";
                    myCmd += "?,";
                    myCmd += "?);";

                    System.Data.SqlServerCe.SqlCeCommand cmd = new System.Data.SqlServerCe.SqlCeCommand(myCmd);
                    cmd.Parameters.Add("@name", System.Data.SqlDbType.NVarChar, 255).Value = user.name;
                    cmd.Parameters.Add("@Description", System.Data.SqlDbType.NVarChar, 4000).Value = user.description;
                    cmd.Parameters.Add("@Param1", System.Data.SqlDbType.NVarChar, 4000).Value = user.Param1;
                    cmd.Parameters.Add("@Param2", System.Data.SqlDbType.NVarChar, 4000).Value = user.Param2;
                    cmd.Parameters.Add("@Param3", System.Data.SqlDbType.NVarChar, 4000).Value = user.Param3;
                    cmd.Parameters.Add("@Param4", System.Data.SqlDbType.NVarChar, 4000).Value = user.Param4;
                    cmd.Parameters.Add("@Param5", System.Data.SqlDbType.NVarChar, 4000).Value = user.Param5;

                    cmd.Connection = myConnection;
                    cmd.ExecuteNonQuery();

                    myCmd = "Select @@Identity";
                    cmd.CommandText = myCmd;
                    user.id = Convert.ToInt32(cmd.ExecuteScalar());
                    cmd.Dispose();
                }
            }
            catch (Exception err)
            {
                error = err.Message;
                TVT.AjouteDebug("TVTDashboardAdd: error:" + error);
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open)
                        myConnection.Close();
                    myConnection.Dispose();
                }
            }

            if (TVT.traceDuration)
            {
                endTime = System.Environment.TickCount & System.Int32.MaxValue;
                readDuration = endTime - startTime;
                TVT.AjouteDebug("TVTDashboardAdd: duration of SQL: " + readDuration.ToString() + "ms");
            }
        }

        /// <summary>
        /// Inserts every entry of b.Batiments as a new Site row whatever its current id, sets each
        /// entry's bookingElt to b.idBElt, and stores the new keys. RoomAddAllCE then runs for each
        /// entry only if every insert succeeded. If any insert fails, none of the entries reach
        /// RoomAddAllCE, including those already inserted. A null list throws inside try and leaves
        /// success false.
        /// </summary>
        public void BatimentAddAllCE(TVTBookingElt b)
        {
            System.Data.SqlServerCe.SqlCeConnection myConnection = null;
            int startTime, endTime, readDuration;
            Boolean success = false;
            startTime = System.Environment.TickCount & System.Int32.MaxValue;

            try
            {
                myConnection = new System.Data.SqlServerCe.SqlCeConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();
                    string myCmd;
                    for (int m = 0; m < b.Batiments.Count; m++)
                    {
                        Batiment user = b.Batiments[m];
                        // Overwrites any parent the entry held before.
                        user.bookingElt = b.idBElt;

                        myCmd = "INSERT INTO Site([bookingElt],[name],[Description],[Flags1],[Flags2],[Param1],[Param2],[Param3],[Param4],[Param5]) VALUES (";
                        myCmd += "'" + user.bookingElt + "',";
                        myCmd += "?,";
                        myCmd += "?,";
                        myCmd += "'" + user.Flags1 + "',";
                        myCmd += "'" + user.Flags2 + "',";
                        myCmd += "?,";
                        myCmd += "?,";
                        myCmd += "?,";
                        myCmd += "?,";
                        myCmd += "?);";

                        System.Data.SqlServerCe.SqlCeCommand cmd = new System.Data.SqlServerCe.SqlCeCommand(myCmd);
                        cmd.Parameters.Add("@name", System.Data.SqlDbType.NVarChar, 255).Value = user.name;
                        cmd.Parameters.Add("@Description", System.Data.SqlDbType.NVarChar, 4000).Value = user.description;
                        cmd.Parameters.Add("@Param1", System.Data.SqlDbType.NVarChar, 4000).Value = user.Param1;
                        cmd.Parameters.Add("@Param2", System.Data.SqlDbType.NVarChar, 4000).Value = user.Param2;
                        cmd.Parameters.Add("@Param3", System.Data.SqlDbType.NVarChar, 4000).Value = user.Param3;
                        cmd.Parameters.Add("@Param4", System.Data.SqlDbType.NVarChar, 4000).Value = user.Param4;
                        cmd.Parameters.Add("@Param5", System.Data.SqlDbType.NVarChar, 4000).Value = user.Param5;

                        cmd.Connection = myConnection;
                        cmd.ExecuteNonQuery();

                        myCmd = "Select @@Identity";
                        cmd.CommandText = myCmd;
                        // The new key is written back before the next entry, so RoomAddAllCE below
                        // sees the stored ids.
                        user.id = Convert.ToInt32(cmd.ExecuteScalar());
                        cmd.Dispose();
                        }
                            // Reached only when the loop finishes without an exception; an empty
                            // list also counts as success.
                            success = true;             
                }
            }
            catch (Exception err)
            {
                error = err.Message;
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open)
                        myConnection.Close();
                    myConnection.Dispose();
                }
            }

            if (TVT.traceDuration)
            {
                endTime = System.Environment.TickCount & System.Int32.MaxValue;
                readDuration = endTime - startTime;
                TVT.AjouteDebug("TVTDashboardAdd: duration of SQL: " + readDuration.ToString() + "ms");
            }
            // Runs after the finally block, so each RoomAddAllCE call happens with this method's
            // connection already closed.
            if (success)
            {
                for (int m = 0; m < b.Batiments.Count; m++)
                {
                    Batiment user = b.Batiments[m];
                    RoomAddAllCE(user);
                }
            }
        }
        /// <summary>
        /// Reads every bookingElt row whose company_ID equals the argument, sorted by filename,
        /// through the read connection string. Returns an empty list when nothing matches. On an
        /// error the list holds the rows read before it.
        /// </summary>
        public List<TVTBookingElt> getTVTRoomBookingEltsCE(int company_ID)
        {
            List<TVTBookingElt> LDash = new List<TVTBookingElt>();
            System.Data.SqlServerCe.SqlCeConnection myConnection = null;
            int startTime, endTime, readDuration;
            startTime = System.Environment.TickCount & System.Int32.MaxValue;
            try
            {
                myConnection = new System.Data.SqlServerCe.SqlCeConnection(myConnectionStringRead);
                if (myConnection != null)
                {
                    myConnection.Open();
                    // SELECT * is read by position below, so columns 0 to 22 of the table must
                    // come in the order the fields are assigned.
                    string myCmd = "SELECT * FROM bookingElt WHERE ((bookingElt.company_ID)=" + company_ID + ") ORDER BY bookingElt.filename;";
                    System.Data.SqlServerCe.SqlCeCommand cmd = new System.Data.SqlServerCe.SqlCeCommand(myCmd);
                    cmd.Connection = myConnection;

                    System.Data.SqlServerCe.SqlCeDataReader Rd = cmd.ExecuteReader();

                    while (Rd.Read())
                    {
                        // Each column is tested with IsDBNull first; a NULL column leaves that
                        // field as the new TVTBookingElt set it.
                        TVTBookingElt d = new TVTBookingElt();
                        if (!Rd.IsDBNull(0))
                            d.idBElt = Rd.GetInt32(0);
                        if (!Rd.IsDBNull(1))
                            d.company_ID = Rd.GetInt32(1);
                        if (!Rd.IsDBNull(2))
                            d.filename = Rd.GetString(2);
                        if (!Rd.IsDBNull(3))
                            d.mode = Rd.GetInt32(3);
                        if (!Rd.IsDBNull(4))
                            d.mode1 = Rd.GetInt32(4);
                        if (!Rd.IsDBNull(5))
                            d.Description = Rd.GetString(5);
                        if (!Rd.IsDBNull(6))
                            d.nbreJours = Rd.GetInt32(6);
                        if (!Rd.IsDBNull(7))
                            d.nbreJours1 = Rd.GetInt32(7);
                        if (!Rd.IsDBNull(8))
                            d.url = Rd.GetString(8);
                        if (!Rd.IsDBNull(9))
                            d.user = Rd.GetString(9);
                        if (!Rd.IsDBNull(10))
                            d.password = Rd.GetString(10);
                        if (!Rd.IsDBNull(11))
                            d.logoID = Rd.GetInt32(11);
                        if (!Rd.IsDBNull(12))
                            d.logo = Rd.GetString(12);
                        if (!Rd.IsDBNull(13))
                            d.calendarNum = Rd.GetInt32(13);
                        if (!Rd.IsDBNull(14))
                            d.TVTKeyID = Rd.GetString(14);
                        if (!Rd.IsDBNull(15))
                            d.TVTKeyRoomListG = Rd.GetString(15);
                        if (!Rd.IsDBNull(16))
                            d.Flags1 = Rd.GetInt32(16);
                        if (!Rd.IsDBNull(17))
                            d.Flags2 = Rd.GetInt32(17);
                        if (!Rd.IsDBNull(18))
                            d.Param1 = Rd.GetString(18);
                        if (!Rd.IsDBNull(19))
                            d.Param2 = Rd.GetString(19);
                        if (!Rd.IsDBNull(20))
                            d.Param3 = Rd.GetString(20);
                        if (!Rd.IsDBNull(21))
                            d.Param4 = Rd.GetString(21);
                        if (!Rd.IsDBNull(22))
                            d.Param5 = Rd.GetString(22);
                        LDash.Add(d);
                    }
                    // The reader is closed before the finally block closes the connection.
                    Rd.Close();
                    Rd.Dispose();
                }
            }
            catch (Exception err)
            {
                error = err.Message;
                TVT.AjouteDebug(error);
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open)
                        myConnection.Close();
                    myConnection.Dispose();
                }
            }

            if (TVT.traceDuration)
            {
                endTime = System.Environment.TickCount & System.Int32.MaxValue;
                readDuration = endTime - startTime;
                // Logs under the label getTVTDashboardList.
                TVT.AjouteDebug("getTVTDashboardList: duration of SQL: " + readDuration.ToString() + "ms");
            }
            return (LDash);
        }
        /// <summary>
        /// Saves one booking element. An idBElt of 0 hands the object to TVTBookingEltAddCE and
        /// returns without opening a connection or timing here. Any other value updates the row
        /// whose Compteur matches. company_ID is used only on the add path; the update does not
        /// touch the company column.
        /// </summary>
        public void TVTBookingEltUpdateCE(TVTBookingElt user, int company_ID)
        {
            if (user.idBElt == 0)
            {
                TVTBookingEltAddCE(user, company_ID);
                return;
            };

            System.Data.SqlServerCe.SqlCeConnection myConnection = null;
            int startTime, endTime, readDuration;
            startTime = System.Environment.TickCount & System.Int32.MaxValue;

            try
            {
                myConnection = new System.Data.SqlServerCe.SqlCeConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();
                    // Integer fields (mode, mode1, nbreJours, nbreJours1, logoID, calendarNum,
                    // Flags1, Flags2) go into the text as quoted literals. The thirteen string
                    // fields use ? markers bound below in the same order.
                    string myCmd = "UPDATE bookingElt SET bookingElt.[filename]=?";
                    myCmd += ",bookingElt.[mode]='" + user.mode + "'";
                    myCmd += ",bookingElt.[mode1]='" + user.mode1 + "'";
                    myCmd += ",bookingElt.[Description]=?";
                    myCmd += ",bookingElt.[nbreJours]='" + user.nbreJours + "'";
                    myCmd += ",bookingElt.[nbreJours1]='" + user.nbreJours1 + "'";
                    myCmd += ",bookingElt.[url]=?";
                    myCmd += ",bookingElt.[user]=?";
                    myCmd += ",bookingElt.[password]=?";
                    myCmd += ",bookingElt.[logoID]='" + user.logoID + "'";
                    myCmd += ",bookingElt.[logo]=?";
                    myCmd += ",bookingElt.[calendarNum]='" + user.calendarNum + "'";
                    myCmd += ",bookingElt.[TVTKeyID]=?";
                    myCmd += ",bookingElt.[TVTKeyRoomListG]=?";
                    myCmd += ",bookingElt.[Flags1]='" + user.Flags1 + "'";
                    myCmd += ",bookingElt.[Flags2]='" + user.Flags2 + "'";
                    myCmd += ",bookingElt.[Param1]=?";
                    myCmd += ",bookingElt.[Param2]=?";
                    myCmd += ",bookingElt.[Param3]=?";
                    myCmd += ",bookingElt.[Param4]=?";
                    myCmd += ",bookingElt.[Param5]=?";
                    myCmd += " WHERE ((bookingElt.Compteur)=" + user.idBElt + ");";

                    // The logged command shows the ? markers, not the bound values.
                    TVT.AjouteDebug("TVTBookingEltUpdate:" + myCmd);
                    System.Data.SqlServerCe.SqlCeCommand cmd = new System.Data.SqlServerCe.SqlCeCommand(myCmd);
                    // Order must match the markers: filename, Description, url, user, password,
                    // logo, TVTKeyID, TVTKeyRoomListG, then Param1 to Param5. Description and the
                    // Param fields are NVarChar 4000; the others are 255.
                    cmd.Parameters.Add("@filename", System.Data.SqlDbType.NVarChar, 255).Value = user.filename;
                    cmd.Parameters.Add("@Description", System.Data.SqlDbType.NVarChar, 4000).Value = user.Description;
                    cmd.Parameters.Add("@url", System.Data.SqlDbType.NVarChar, 255).Value = user.url;
                    cmd.Parameters.Add("@user", System.Data.SqlDbType.NVarChar, 255).Value = user.user;
                    cmd.Parameters.Add("@password", System.Data.SqlDbType.NVarChar, 255).Value = user.password;
                    cmd.Parameters.Add("@logo", System.Data.SqlDbType.NVarChar, 255).Value = user.logo;
                    cmd.Parameters.Add("@TVTKeyID", System.Data.SqlDbType.NVarChar, 255).Value = user.TVTKeyID;
                    cmd.Parameters.Add("@TVTKeyRoomListG", System.Data.SqlDbType.NVarChar, 255).Value = user.TVTKeyRoomListG;
                    cmd.Parameters.Add("@Param1", System.Data.SqlDbType.NVarChar, 4000).Value = user.Param1;
                    cmd.Parameters.Add("@Param2", System.Data.SqlDbType.NVarChar, 4000).Value = user.Param2;
                    cmd.Parameters.Add("@Param3", System.Data.SqlDbType.NVarChar, 4000).Value = user.Param3;
                    cmd.Parameters.Add("@Param4", System.Data.SqlDbType.NVarChar, 4000).Value = user.Param4;
                    cmd.Parameters.Add("@Param5", System.Data.SqlDbType.NVarChar, 4000).Value = user.Param5;

                    cmd.Connection = myConnection;
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();
                }
            }
            catch (Exception err)
            {
                error = err.Message;
                TVT.AjouteDebug("TVTBookingEltUpdate: error:" + error);
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open)
                        myConnection.Close();
                    myConnection.Dispose();
                }
            }

            if (TVT.traceDuration)
            {
                endTime = System.Environment.TickCount & System.Int32.MaxValue;
                readDuration = endTime - startTime;
                TVT.AjouteDebug("TVTBookingEltUpdate: duration of SQL: " + readDuration.ToString() + "ms");
            }
        }
        public void TVTBookingEltDelete1CE(ref System.Data.SqlServerCe.SqlCeConnection myConnection, int id, int dirType)
        {


        }
        /// <summary>
        /// Opens a write connection, passes it by reference to TVTBookingEltDelete1CE with id and
        /// dirType, and stores any exception in error. Because the variable is passed by ref,
        /// finally closes whichever connection it holds after the call. The timing line uses the
        /// label TVTDashboardDelete.
        /// </summary>
        public void TVTBookingEltDeleteCE(int id, int dirType)
        {
            System.Data.SqlServerCe.SqlCeConnection myConnection = null;
            int startTime, endTime, readDuration;
            startTime = System.Environment.TickCount & System.Int32.MaxValue;
            try
            {
                myConnection = new System.Data.SqlServerCe.SqlCeConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();
                    TVTBookingEltDelete1CE(ref myConnection, id, dirType);
                }
            }
            catch (Exception err)
            {
                error = err.Message;
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open)
                        myConnection.Close();
                    myConnection.Dispose();
                }
            }

            if (TVT.traceDuration)
            {
                endTime = System.Environment.TickCount & System.Int32.MaxValue;
                readDuration = endTime - startTime;
                TVT.AjouteDebug("TVTDashboardDelete: duration of SQL: " + readDuration.ToString() + "ms");
            }
        }
    }
}

/*
 * Reads and writes dashboard levels in the Applications table and rooms in the Room table of a SQL
 * Server Compact database. Every method except TVTDashboardDelete1CE opens its own connection,
 * runs its SQL and closes the connection in a finally block. Reads use myConnectionStringRead and
 * writes use myConnectionString. Exceptions are caught and their message is stored in the shared
 * error field, and some methods also log it through TVT.AjouteDebug, so callers get an empty or
 * partial result instead of an exception. Deletion runs TVTDashboardDelete1CE recursively over
 * nested levels, all on the one connection opened by TVTDashboardDeleteCE.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;


// TVTScheduler library for TVTools

namespace QuaviZo.sources
{
    public partial class TVToolsLocalDatabase
    {
        /// <summary>
        /// Returns every Applications row for company_ID, sorted by name. If the company has no
        /// rows, it first inserts a level named "Master Level" and returns that row alone, so the
        /// caller never gets an empty list unless an exception occurs.
        /// </summary>
        public List<TVTDashboard> getTVTDashboardListCE(int company_ID)
        {
            List<TVTDashboard> users = new List<TVTDashboard>();

            SqlCeConnection myConnection = null;

            // Masking with Int32.MaxValue clears the sign bit, so the tick count stays
            // non-negative. The same mask is applied at the end before subtracting to get the
            // duration in milliseconds.
            int t0 = Environment.TickCount & Int32.MaxValue;

            try
            {
                myConnection = new SqlCeConnection(myConnectionStringRead);

                if (myConnection != null)
                {
                    myConnection.Open();

                    // company_ID is an int, so the concatenated text holds only digits and an
                    // optional minus sign.
                    string SqlAdd = "SELECT * FROM Applications WHERE ((Applications.company_ID)=" + company_ID + ") ORDER BY Applications.name;";

                    SqlCeCommand asda = new SqlCeCommand(SqlAdd);
                    asda.Connection = myConnection;

                    // SELECT * returns columns in table order, so the ordinals read below depend
                    // on the Applications column layout: 0 is the key (compteur) and 10 is
                    // dirType.
                    SqlCeDataReader dr = asda.ExecuteReader();

                    while (dr.Read())
                    {
                        TVTDashboard user = new TVTDashboard();

                        // A column that is NULL is skipped, which leaves the field at whatever
                        // default TVTDashboard gives it.
                        if (!dr.IsDBNull(0)) user.compteur = dr.GetInt32(0);               
                        if (!dr.IsDBNull(1)) user.company_ID = dr.GetInt32(1);
                        if (!dr.IsDBNull(2)) user.name = dr.GetString(2);
                        if (!dr.IsDBNull(3)) user.Bdds = dr.GetString(3);
                        if (!dr.IsDBNull(4)) user.level = dr.GetInt32(4);
                        if (!dr.IsDBNull(5)) user.Param1 = dr.GetString(5);
                        if (!dr.IsDBNull(6)) user.Param2 = dr.GetString(6);
                        if (!dr.IsDBNull(7)) user.Param3 = dr.GetString(7);
                        if (!dr.IsDBNull(8)) user.Param4 = dr.GetString(8);
                        if (!dr.IsDBNull(9)) user.Param5 = dr.GetString(9);
                        if (!dr.IsDBNull(10)) user.dirType = dr.GetInt32(10);

                        users.Add(user);
                    }

                    // The reader must be closed before the connection is closed or reused below.
                    dr.Close();
                    dr.Dispose();

                    // May be add some level 0 !
                    //
                    if (users.Count == 0)
                    {
                        // The read connection is closed first because the insert has to go through
                        // the write connection string.
                        if (myConnection.State == ConnectionState.Open) myConnection.Close();
                        myConnection.Dispose();

                        myConnection = new SqlCeConnection(myConnectionString);

                        if (myConnection != null)
                        {
                            myConnection.Open();

                            SqlAdd = "INSERT INTO Applications([name],[level],[dirType],[company_ID]) VALUES (";
                            // The single ? marker is bound to the @name parameter added below. The
                            // other values are inlined as quoted literals.
                            SqlAdd = SqlAdd + "?,";
                            SqlAdd = SqlAdd + "'0',";
                            SqlAdd = SqlAdd + "'1',";
                            SqlAdd = SqlAdd + "'" + company_ID + "');";

                            asda = new SqlCeCommand(SqlAdd);

                            asda.Parameters.Add("@name", SqlDbType.NVarChar, 50).Value = "Master Level";
                           
                            asda.Connection = myConnection;

                            int nbe = asda.ExecuteNonQuery();

                            // @@Identity is tracked per connection, so this query has to run on
                            // the same open connection as the INSERT to return the new key.
                            SqlAdd = "Select @@Identity";
                            asda.CommandText = SqlAdd;
                            // The returned object mirrors the values just inserted, so the caller
                            // can use it without reading the table again.
                            TVTDashboard user = new TVTDashboard();
                            user.compteur = Convert.ToInt32(asda.ExecuteScalar());
                            user.level = 0;
                            user.dirType = 1;
                            user.name = "Master Level";
                            user.company_ID = company_ID;
                            users.Add(user);

                            asda.Dispose();
                        }  // myConnection
                    }
                } // myConnection != null
            }
            catch (Exception ex)
            {
                // On failure the list holds whatever rows were read before the exception, and
                // error keeps the message for the caller.
                error = ex.Message;

                TVT.AjouteDebug(error);
            }
            finally
            {
                // This runs on both success and failure. It closes whichever connection is
                // current: the read connection, or the write connection opened for the insert.
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }

            if (TVT.traceDuration)
            {
                // Example: t0 = 1000 and a current masked tick of 1350 give duree = 350 ms.
                int duree = (Environment.TickCount & Int32.MaxValue) - t0;

                TVT.AjouteDebug("getTVTDashboardList: duration of SQL: " + duree.ToString() + "ms");
            }

            return users;
        }

        // --------------------------------------
        // Update one level
        // --------------------------------------
        public void TVTDashboardUpdateCE(
                                TVTDashboard user
                                )
        {
            // Writes every editable column of one level, found by compteur. Fields left null in
            // user are written as NULL.
            SqlCeConnection myConnection = null;

            // Start time for the duration logged at the end when TVT.traceDuration is set.
            int t0 = Environment.TickCount & Int32.MaxValue;

            try
            {
                myConnection = new SqlCeConnection(myConnectionString);

                if (myConnection != null)
                {
                    myConnection.Open();

                    // The string columns use ? markers. The parameters below are added in the same
                    // order as the markers appear: name, Bdds, Param1 through Param5. When you add
                    // a column, keep the marker order and the Add order in step.
                    string myCommand = "UPDATE Applications SET Applications.[name]=?,Applications.[Bdds]=?";
                    // level and dirType are ints, inlined as quoted literals and not passed as
                    // parameters.
                    myCommand = myCommand + ",Applications.[Level]='" + user.level + "'";
                    myCommand = myCommand + ",Applications.[dirType]='" + user.dirType + "'";
                    myCommand = myCommand + ",Applications.[Param1]=?";
                    myCommand = myCommand + ",Applications.[Param2]=?";
                    myCommand = myCommand + ",Applications.[Param3]=?";
                    myCommand = myCommand + ",Applications.[Param4]=?";
                    myCommand = myCommand + ",Applications.[Param5]=?";
                    // The row is matched by its key. If no row has that compteur, the UPDATE
                    // changes nothing and no error is raised.
                    myCommand = myCommand + " WHERE ((Applications.Compteur)=" + user.compteur + ");";

                    // Logs the full command text before it runs. The text holds only the ?
                    // markers, not the parameter values.
                    TVT.AjouteDebug("TVTDashboardUpdate:" + myCommand);

                    SqlCeCommand myCmd = new SqlCeCommand(myCommand);

                    // Name and Bdds are declared with size 255, and Param1 to Param5 with size
                    // 4000.
                    myCmd.Parameters.Add("@name", SqlDbType.NVarChar, 255).Value = (object)user.name ?? DBNull.Value;
                    myCmd.Parameters.Add("@Bdds", SqlDbType.NVarChar, 255).Value = (object)user.Bdds ?? DBNull.Value;
                   
                    myCmd.Parameters.Add("@Param1", SqlDbType.NVarChar, 4000).Value = (object)user.Param1 ?? DBNull.Value;
                    myCmd.Parameters.Add("@Param2", SqlDbType.NVarChar, 4000).Value = (object)user.Param2 ?? DBNull.Value;
                    myCmd.Parameters.Add("@Param3", SqlDbType.NVarChar, 4000).Value = (object)user.Param3 ?? DBNull.Value;
                    myCmd.Parameters.Add("@Param4", SqlDbType.NVarChar, 4000).Value = (object)user.Param4 ?? DBNull.Value;
                    myCmd.Parameters.Add("@Param5", SqlDbType.NVarChar, 4000).Value = (object)user.Param5 ?? DBNull.Value;

                    myCmd.Connection = myConnection;

                    myCmd.ExecuteNonQuery();

                    myCmd.Dispose();
                } // myConnection != null
            }
            catch (Exception ex)
            {
                // The update's failure is reported only through error and the debug log. The
                // method itself returns nothing.
                error = ex.Message;

                TVT.AjouteDebug("TVTDashboardUpdate: error:" + error);
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }

            if (TVT.traceDuration)
            {
                int duree = (Environment.TickCount & Int32.MaxValue) - t0;

                TVT.AjouteDebug("TVTDashboardUpdate: duration of SQL: " + duree.ToString() + "ms");
            }
        }

        /// <summary>
        /// Deletes the level id, its items and, when dirType is 1, every level below it. It uses
        /// the caller's open connection and neither opens nor closes it.
        /// </summary>
        public void TVTDashboardDelete1CE(
                ref SqlCeConnection myConnection,
                int id,
                int dirType
                )
        {
            //
            // Look if some group!
            //
            string myCommand;
            SqlCeCommand myCmd;

            // Only dirType 1 entries are walked for children. A child is any row whose level
            // column holds this id.
            if (dirType == 1)
            {
                List<int> ids = new List<int>();

                // Example: if id is 5 and rows 8 and 9 have level 5, both are collected here and
                // deleted recursively before row 5.
                myCommand = "SELECT * FROM Applications WHERE ((Applications.level)=" + id + ");";

                myCmd = new SqlCeCommand(myCommand);

                myCmd.Connection = myConnection;

                SqlCeDataReader dr = myCmd.ExecuteReader();

                while (dr.Read())
                {
                    int d = 0;
                    // Column 0 is the child's key. A NULL or 0 key is skipped.
                    if (!dr.IsDBNull(0)) d = dr.GetInt32(0);

                    // Every child recursion passes the parent's dirType, not the child's own
                    // value.
                    if (d != 0) ids.Add(d);
                }

                // Child keys are collected and the reader is closed before recursing, so no reader
                // stays open while the nested deletes run on the same connection.
                dr.Close();
                dr.Dispose();

                for (int i = 0; i < ids.Count; i++)
                {
                    // The recursion goes depth-first, so the deepest levels are removed before
                    // their parents.
                    TVTDashboardDelete1CE(ref myConnection, ids[i], dirType);
                }
            }

            //
            // Delete item first !
            //
            myCommand = "DELETE FROM ApplicationItems WHERE (((ApplicationItems.dashboard)=" + id + "));";

            // Rows in ApplicationItems that point at this dashboard are removed before the
            // dashboard row itself.
            myCmd = new SqlCeCommand(myCommand);

            myCmd.Connection = myConnection;

            myCmd.ExecuteNonQuery();
           
            myCmd.Dispose();

            //
            // Delelte dashboard
            //
            myCommand = "DELETE FROM Applications WHERE (((Applications.Compteur)=" + id + "));";

            // Removes the level row itself, matched by its key.
            myCmd = new SqlCeCommand(myCommand);
            myCmd.Connection = myConnection;

            myCmd.ExecuteNonQuery();

            myCmd.Dispose();
        }
        // ----------------------------------
        // Delete one level
        // ----------------------------------
        public void TVTDashboardDeleteCE(
                    int id,
                    int dirType
                    )
        {
            // The one connection opened here is shared with every recursive call of
            // TVTDashboardDelete1CE.
            SqlCeConnection myConnection = null;

            int t0 = Environment.TickCount & Int32.MaxValue;

            try
            {
                myConnection = new SqlCeConnection(myConnectionString);

                if (myConnection != null)
                {
                    myConnection.Open();

                    // The connection is passed by ref, but TVTDashboardDelete1CE never reassigns
                    // it, so the finally block below disposes the same object.
                    TVTDashboardDelete1CE(ref myConnection, id, dirType);
                }  // myConnection != null
            }
            catch (Exception ex)
            {
                // This method stores the message in error without writing it to the debug log.
                error = ex.Message;
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }

            if (TVT.traceDuration)
            {
                int duree = (Environment.TickCount & Int32.MaxValue) - t0;

                TVT.AjouteDebug("TVTDashboardDelete: duration of SQL: " + duree.ToString() + "ms");
            }
        }

        // --------------------------------------
        // Add one dashboard
        // --------------------------------------
        public void TVTDashboardAddCE(
                            TVTDashboard user,
                            int company_ID
                            )
        {
            // Inserts one level for company_ID and stores the generated key in user.compteur. The
            // company_ID argument is used in place of user.company_ID.
            SqlCeConnection myConnection = null;

            int t0 = Environment.TickCount & Int32.MaxValue;

            try
            {
                myConnection = new SqlCeConnection(myConnectionString);

                if (myConnection != null)
                {
                    myConnection.Open();

                    string myCommand = "INSERT INTO Applications([company_ID],[name],[Bdds],[Level],[dirType],[Param1],[Param2],[Param3],[Param4],[Param5]) VALUES (";

                    // company_ID, level and dirType are inlined as quoted literals. The seven ?
                    // markers map, in order, to name, Bdds and Param1 to Param5 added below.
                    myCommand = myCommand + "'" + company_ID + "',";
                    myCommand = myCommand + "?,";
                    myCommand = myCommand + "?,";
                    myCommand = myCommand + "'" + user.level + "',";
                    myCommand = myCommand + "'" + user.dirType + "',";
                    myCommand = myCommand + "?,";
                    myCommand = myCommand + "?,";
                    myCommand = myCommand + "?,";
                    myCommand = myCommand + "?,";
                    myCommand = myCommand + "?);";

                    SqlCeCommand myCmd = new SqlCeCommand(myCommand);

                    myCmd.Parameters.Add("@name", SqlDbType.NVarChar, 255).Value = (object)user.name ?? DBNull.Value;
                    myCmd.Parameters.Add("@Bdds", SqlDbType.NVarChar, 255).Value = (object)user.Bdds ?? DBNull.Value;

                    myCmd.Parameters.Add("@Param1", SqlDbType.NVarChar, 4000).Value = (object)user.Param1 ?? DBNull.Value;
                    myCmd.Parameters.Add("@Param2", SqlDbType.NVarChar, 4000).Value = (object)user.Param2 ?? DBNull.Value;
                    myCmd.Parameters.Add("@Param3", SqlDbType.NVarChar, 4000).Value = (object)user.Param3 ?? DBNull.Value;
                    myCmd.Parameters.Add("@Param4", SqlDbType.NVarChar, 4000).Value = (object)user.Param4 ?? DBNull.Value;
                    myCmd.Parameters.Add("@Param5", SqlDbType.NVarChar, 4000).Value = (object)user.Param5 ?? DBNull.Value;

                    myCmd.Connection = myConnection;

                    // nbe receives the affected row count but is not used afterwards.
                    int nbe = myCmd.ExecuteNonQuery();

                    // The same command object and connection are reused, so @@Identity returns the
                    // key of the row just inserted.
                    myCommand = "Select @@Identity";
                    myCmd.CommandText = myCommand;
                    // If the insert throws, this line is never reached and user.compteur keeps its
                    // previous value.
                    user.compteur = Convert.ToInt32(myCmd.ExecuteScalar());

                    myCmd.Dispose();
                } // myConnection != null
            }
            catch (Exception ex)
            {
                // As in TVTDashboardDeleteCE, the message goes to error only and is not logged.
                error = ex.Message;
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }

            if (TVT.traceDuration)
            {
                int duree = (Environment.TickCount & Int32.MaxValue) - t0;

                TVT.AjouteDebug("TVTDashboardAdd: duration of SQL: " + duree.ToString() + "ms");
            }
        }

        // --------------------------------------
        // Read Room list
        // --------------------------------------
        public List<Room> getRoomCE(int site)
        {
            // Returns every Room row whose site matches, sorted by name. On an exception it
            // returns the rooms read before the failure.
            List<Room> Rooms = new List<Room>();

            SqlCeConnection myConnection = null;

            int t0 = Environment.TickCount & Int32.MaxValue;

            try
            {
                myConnection = new SqlCeConnection(myConnectionStringRead);

                if (myConnection != null)
                {
                    myConnection.Open();

                    // site is an int, so the concatenated text holds only digits and an optional
                    // minus sign.
                    string SqlAdd = "SELECT * FROM Room WHERE ((Room.site)=" + site + ") ORDER BY Room.name;";


                    SqlCeCommand asda = new SqlCeCommand(SqlAdd);
                    asda.Connection = myConnection;

                    // Ordinals follow the Room column order: 0 is the key loaded into id, 8 to 15
                    // are ints, and the rest are strings.
                    SqlCeDataReader dr = asda.ExecuteReader();

                    while (dr.Read())
                    {
                        Room Room = new Room();

                        // A NULL column leaves the matching Room field at its default.
                        if (!dr.IsDBNull(0)) Room.id = dr.GetInt32(0);
                        if (!dr.IsDBNull(1)) Room.site = dr.GetInt32(1);
                        if (!dr.IsDBNull(2)) Room.name = dr.GetString(2);
                        if (!dr.IsDBNull(3)) Room.description = dr.GetString(3);
                        if (!dr.IsDBNull(4)) Room.calendarName = dr.GetString(4);
                        if (!dr.IsDBNull(5)) Room.calendarId = dr.GetString(5);
                        if (!dr.IsDBNull(6)) Room.user = dr.GetString(6);
                        if (!dr.IsDBNull(7)) Room.password = dr.GetString(7);
                        if (!dr.IsDBNull(8)) Room.type = dr.GetInt32(8);
                        if (!dr.IsDBNull(9)) Room.capacity = dr.GetInt32(9);
                        if (!dr.IsDBNull(10)) Room.Flags1 = dr.GetInt32(10);
                        if (!dr.IsDBNull(11)) Room.Flags2 = dr.GetInt32(11);
                        if (!dr.IsDBNull(12)) Room.logoID = dr.GetInt32(12);
                        if (!dr.IsDBNull(13)) Room.logo = dr.GetString(13);
                        if (!dr.IsDBNull(14)) Room.mid = dr.GetInt32(14);
                        if (!dr.IsDBNull(15)) Room.order = dr.GetInt32(15);
                        if (!dr.IsDBNull(16)) Room.Param1 = dr.GetString(16);
                        if (!dr.IsDBNull(17)) Room.Param2 = dr.GetString(17);
                        if (!dr.IsDBNull(18)) Room.Param3 = dr.GetString(18);
                        if (!dr.IsDBNull(19)) Room.Param4 = dr.GetString(19);
                        if (!dr.IsDBNull(20)) Room.Param5 = dr.GetString(20);

                        Rooms.Add(Room);
                    }

                    // The reader is closed before the finally block closes the connection.
                    dr.Close();
                    dr.Dispose();
                } // myConnection != null
            }
            catch (Exception ex)
            {
                error = ex.Message;

                TVT.AjouteDebug("getRoomCE: error=" + error);
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }

            if (TVT.traceDuration)
            {
                int duree = (Environment.TickCount & Int32.MaxValue) - t0;

                TVT.AjouteDebug("getRoomCE: duration of SQL: " + duree.ToString() + "ms");
            }

            return Rooms;
        }


        // --------------------------------------
        // Update one Room
        // --------------------------------------
        public void RoomUpdateCE(
                                    Room user
                                          )
        {
            // Writes every editable Room column of one row, matched by user.id against
            // Room.compteur. Null string fields are written as NULL.
            SqlCeConnection myConnection = null;

            int t0 = Environment.TickCount & Int32.MaxValue;

            try
            {
                myConnection = new SqlCeConnection(myConnectionString);

                if (myConnection != null)
                {
                    myConnection.Open();

                    // Twelve ? markers are bound by the parameters added below in the same order:
                    // name, Description, calendarName, calendarID, user, password, logo and Param1
                    // to Param5.
                    string myCommand = "UPDATE Room SET Room.[name]=?";
                    myCommand = myCommand + ",Room.[Description]=?";
                    myCommand = myCommand + ",Room.[calendarName]=?";
                    myCommand = myCommand + ",Room.[calendarID]=?";
                    myCommand = myCommand + ",Room.[user]=?";
                    myCommand = myCommand + ",Room.[password]=?";
                    // type, capacity, Flags1, Flags2, logoID, mid and order are ints, inlined as
                    // quoted literals and not passed as parameters.
                    myCommand = myCommand + ",Room.[type]='" + user.type + "'";
                    myCommand = myCommand + ",Room.[capacity]='" + user.capacity + "'";
                    myCommand = myCommand + ",Room.[Flags1]='" + user.Flags1 + "'";
                    myCommand = myCommand + ",Room.[Flags2]='" + user.Flags2 + "'";
                    myCommand = myCommand + ",Room.[logoID]='" + user.logoID + "'";
                    myCommand = myCommand + ",Room.[logo]=?";
                    myCommand = myCommand + ",Room.[mid]='" + user.mid + "'";
                    myCommand = myCommand + ",Room.[order]='" + user.order + "'";
                    myCommand = myCommand + ",Room.[Param1]=?";
                    myCommand = myCommand + ",Room.[Param2]=?";
                    myCommand = myCommand + ",Room.[Param3]=?";
                    myCommand = myCommand + ",Room.[Param4]=?";
                    myCommand = myCommand + ",Room.[Param5]=?";
                    // user.id is the value read from column 0 in getRoomCE, so it identifies the
                    // row to update.
                    myCommand = myCommand + " WHERE ((Room.compteur)=" + user.id + ");";

                    // Only the command text is logged. Parameter values such as password do not
                    // appear in it.
                    TVT.AjouteDebug("RoomUpdateCE:" + myCommand);

                    SqlCeCommand myCmd = new SqlCeCommand(myCommand);

                    myCmd.Parameters.Add("@name", SqlDbType.NVarChar, 255).Value = (object)user.name ?? DBNull.Value;

                    // Description is declared with size 4000 and the other single-value strings
                    // with 255, matching the sizes used for Param1 to Param5 and name.
                    myCmd.Parameters.Add("@Description", SqlDbType.NVarChar, 4000).Value = (object)user.description ?? DBNull.Value;
                    myCmd.Parameters.Add("@calendarName", SqlDbType.NVarChar, 255).Value = (object)user.calendarName ?? DBNull.Value;
                    myCmd.Parameters.Add("@calendarID", SqlDbType.NVarChar, 255).Value = (object)user.calendarId ?? DBNull.Value;
                    myCmd.Parameters.Add("@user", SqlDbType.NVarChar, 255).Value = (object)user.user ?? DBNull.Value;
                    myCmd.Parameters.Add("@password", SqlDbType.NVarChar, 255).Value = (object)user.password ?? DBNull.Value;
                    myCmd.Parameters.Add("@logo", SqlDbType.NVarChar, 255).Value = (object)user.logo ?? DBNull.Value;
                    myCmd.Parameters.Add("@Param1", SqlDbType.NVarChar, 4000).Value = (object)user.Param1 ?? DBNull.Value;
                    myCmd.Parameters.Add("@Param2", SqlDbType.NVarChar, 4000).Value = (object)user.Param2 ?? DBNull.Value;
                    myCmd.Parameters.Add("@Param3", SqlDbType.NVarChar, 4000).Value = (object)user.Param3 ?? DBNull.Value;
                    myCmd.Parameters.Add("@Param4", SqlDbType.NVarChar, 4000).Value = (object)user.Param4 ?? DBNull.Value;
                    myCmd.Parameters.Add("@Param5", SqlDbType.NVarChar, 4000).Value = (object)user.Param5 ?? DBNull.Value;

                    myCmd.Connection = myConnection;

                    myCmd.ExecuteNonQuery();

                    myCmd.Dispose();
                } // myConnection != null
            }
            catch (Exception ex)
            {
                // A failed update leaves the row unchanged. The message is kept in error and
                // logged.
                error = ex.Message;

                TVT.AjouteDebug("RoomUpdateCE error:" + error);
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }

            if (TVT.traceDuration)
            {
                // Same masked-tick duration as the other methods, logged only when
                // TVT.traceDuration is set.
                int duree = (Environment.TickCount & Int32.MaxValue) - t0;

                TVT.AjouteDebug("RoomUpdateCE: duration of SQL: " + duree.ToString() + "ms");
            }
        }

    }
}

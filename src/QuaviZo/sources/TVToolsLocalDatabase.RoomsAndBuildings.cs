/*
 * Stores and reads rooms and sites (Batiment) in a SQL Server Compact database through
 * SqlCeConnection and SqlCeCommand. Every method opens its own connection from myConnectionString,
 * or from myConnectionStringRead for the site query, runs its statements, then closes and disposes
 * the connection in a finally block, so no connection outlives a call. Failures are not thrown to
 * callers: the exception message goes into the shared error field, and some methods also pass it
 * to TVT.AjouteDebug. Insert paths write the new identity value back into the Room passed in, and
 * getBatimentCE returns sites whose Rooms lists are filled by getRoomCE. When TVT.traceDuration is
 * set, each method logs its elapsed milliseconds.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace QuaviZo.sources
{
    public partial class TVToolsLocalDatabase
    {
        /// <summary>
        /// Saves every room of a site over one connection: rooms whose id is 0 are inserted and
        /// receive their new id, and the others are updated in place by their compteur key. Returns
        /// true only once at least one insert has finished. A run that only updates rows, a site
        /// with no rooms, or a failure before the first insert returns false. A failure midway
        /// stops the loop, leaving earlier rooms saved and later ones unwritten, and sets error.
        /// </summary>
        public bool RoomUpdateAllCE(Batiment site)
        {
            SqlCeConnection myConnection = null;
            // Masking with Int32.MaxValue clears the sign bit, so the start tick lies in
            // 0..Int32.MaxValue; for example a TickCount of -5 becomes 2147483643. The end tick is
            // masked the same way before the subtraction.
            int Tickstart = (Environment.TickCount & Int32.MaxValue);
            // Only the insert branch sets this, so it records whether any new row was created, not
            // whether every room was saved.
            bool done = false;

            try {

                myConnection = new System.Data.SqlServerCe.SqlCeConnection(myConnectionString);

                if (myConnection != null) {

                    myConnection.Open();

                    // A null or empty Rooms list skips the loop; the connection has still been
                    // opened, is closed in finally, and the method returns false.
                    if ((site.Rooms != null)&&(site.Rooms.Count>0)) {

                        for(int i = 0; i < site.Rooms.Count; i++) {
                            Room user = site.Rooms[i];
                            // An id of 0 marks a room that has no row yet; any other value is
                            // taken as the compteur key of an existing row.
                            if (user.id==0) {

                                // The room is tied to this site before the insert, so the object
                                // matches the site id written into the row.
                                user.site = site.id;

                                // The twenty columns are matched by position with the values
                                // appended below. Adding or moving a column means changing the
                                // column list, the VALUES text and the parameter list together.
                                string sql = "INSERT INTO Room([site],[name],[Description],[calendarName],[calendarID],[user],[password],[type],[capacity],[Flags1],[Flags2],[logoID],[logo],[mid],[order],[Param1],[Param2],[Param3],[Param4],[Param5]) VALUES (";

                                // Numeric and flag fields go straight into the SQL text as quoted
                                // literals built from their string form, while the text fields use
                                // ? placeholders bound below.
                                sql += "'" + site.id + "',";
                                sql += "?,";
                                sql += "?,";
                                sql += "?,";
                                sql += "?,";
                                sql += "?,";
                                sql += "?,";
                                sql += "'" + user.type + "',";
                                sql += "'" + user.capacity + "',";
                                sql += "'" + user.Flags1 + "',";
                                sql += "'" + user.Flags2 + "',";
                                sql += "'" + user.logoID + "',";
                                sql += "?,";
                                sql += "'" + user.mid + "',";
                                sql += "'" + user.order + "',";
                                sql += "?,";
                                sql += "?,";
                                sql += "?,";
                                sql += "?,";
                                sql += "?);";

                                // The ? placeholders carry no names, so values bind in the order
                                // they are added: name, Description, calendarName, calendarID,
                                // user, password, logo, then Param1 to Param5. That gives twelve
                                // placeholders for twelve parameters, and the names passed here
                                // are only labels. A null string is sent as DBNull.Value, so the
                                // column receives SQL NULL. Short text uses size 255, while
                                // Description and the Param fields use 4000.
                                SqlCeCommand myCommand = new SqlCeCommand(sql);
                                myCommand.Parameters.Add("@name", SqlDbType.NVarChar, 255).Value = (object)user.name ?? DBNull.Value;
                                myCommand.Parameters.Add("@Description", SqlDbType.NVarChar, 4000).Value = (object)user.description ?? DBNull.Value;
                                myCommand.Parameters.Add("@calendarName", SqlDbType.NVarChar, 255).Value = (object)user.calendarName ?? DBNull.Value;
                                myCommand.Parameters.Add("@calendarID", SqlDbType.NVarChar, 255).Value = (object)user.calendarId ?? DBNull.Value;
                                myCommand.Parameters.Add("@user", SqlDbType.NVarChar, 255).Value = (object)user.user ?? DBNull.Value;
                                myCommand.Parameters.Add("@password", SqlDbType.NVarChar, 255).Value = (object)user.password ?? DBNull.Value;
                                myCommand.Parameters.Add("@logo", SqlDbType.NVarChar, 255).Value = (object)user.logo ?? DBNull.Value;
                                myCommand.Parameters.Add("@Param1", SqlDbType.NVarChar, 4000).Value = (object)user.Param1 ?? DBNull.Value;
                                myCommand.Parameters.Add("@Param2", SqlDbType.NVarChar, 4000).Value = (object)user.Param2 ?? DBNull.Value;
                                myCommand.Parameters.Add("@Param3", SqlDbType.NVarChar, 4000).Value = (object)user.Param3 ?? DBNull.Value;
                                myCommand.Parameters.Add("@Param4", SqlDbType.NVarChar, 4000).Value = (object)user.Param4 ?? DBNull.Value;
                                myCommand.Parameters.Add("@Param5", SqlDbType.NVarChar, 4000).Value = (object)user.Param5 ?? DBNull.Value;

                                myCommand.Connection = myConnection;
                                myCommand.ExecuteNonQuery();

                                // @@Identity returns the last identity generated on this
                                // connection, so it has to run on the same open connection right
                                // after this insert and before the next one. The converted value
                                // becomes the room's id, which makes a later call treat this room
                                // as an update.
                                sql = "Select @@Identity";
                                myCommand.CommandText = sql;
                                user.id = Convert.ToInt32(myCommand.ExecuteScalar());

                                // Each room gets its own command, disposed here once its id has
                                // been read; the connection stays open for the next room.
                                myCommand.Dispose();
                                done = true;

                            } else {

                                // The update sets the same columns as the insert except site,
                                // which keeps its stored value, and uses the same mix of quoted
                                // literals and positional placeholders.
                                string sql = "UPDATE Room SET Room.[name]=?";
                                sql += ",Room.[Description]=?";
                                sql += ",Room.[calendarName]=?";
                                sql += ",Room.[calendarID]=?";
                                sql += ",Room.[user]=?";
                                sql += ",Room.[password]=?";
                                sql += ",Room.[type]='" + user.type + "'";
                                sql += ",Room.[capacity]='" + user.capacity + "'";
                                sql += ",Room.[Flags1]='" + user.Flags1 + "'";
                                sql += ",Room.[Flags2]='" + user.Flags2 + "'";
                                sql += ",Room.[logoID]='" + user.logoID + "'";
                                sql += ",Room.[logo]=?";
                                sql += ",Room.[mid]='" + user.mid + "'";
                                sql += ",Room.[order]='" + user.order + "'";
                                sql += ",Room.[Param1]=?";
                                sql += ",Room.[Param2]=?";
                                sql += ",Room.[Param3]=?";
                                sql += ",Room.[Param4]=?";
                                sql += ",Room.[Param5]=?";
                                // The row is chosen by compteur equal to the room's id. If no row
                                // matches, ExecuteNonQuery changes nothing and no error is raised.
                                sql += " WHERE ((Room.compteur)=" + user.id + ");";

                                // The logged text shows the literal values embedded in the SQL but
                                // only ? for the bound ones.
                                TVT.AjouteDebug("RoomUpdateAllCE:" + sql);

                                // These Add calls must follow the ? order of the UPDATE text: the
                                // six text fields from name to password, then logo, then the five
                                // Param fields.
                                SqlCeCommand myCommand = new SqlCeCommand(sql);
                                myCommand.Parameters.Add("@name", SqlDbType.NVarChar, 255).Value = (object)user.name ?? DBNull.Value;
                                myCommand.Parameters.Add("@Description", SqlDbType.NVarChar, 4000).Value = (object)user.description ?? DBNull.Value;
                                myCommand.Parameters.Add("@calendarName", SqlDbType.NVarChar, 255).Value = (object)user.calendarName ?? DBNull.Value;
                                myCommand.Parameters.Add("@calendarID", SqlDbType.NVarChar, 255).Value = (object)user.calendarId ?? DBNull.Value;
                                myCommand.Parameters.Add("@user", SqlDbType.NVarChar, 255).Value = (object)user.user ?? DBNull.Value;
                                myCommand.Parameters.Add("@password", SqlDbType.NVarChar, 255).Value = (object)user.password ?? DBNull.Value;
                                myCommand.Parameters.Add("@logo", SqlDbType.NVarChar, 255).Value = (object)user.logo ?? DBNull.Value;
                                myCommand.Parameters.Add("@Param1", SqlDbType.NVarChar, 4000).Value = (object)user.Param1 ?? DBNull.Value;
                                myCommand.Parameters.Add("@Param2", SqlDbType.NVarChar, 4000).Value = (object)user.Param2 ?? DBNull.Value;
                                myCommand.Parameters.Add("@Param3", SqlDbType.NVarChar, 4000).Value = (object)user.Param3 ?? DBNull.Value;
                                myCommand.Parameters.Add("@Param4", SqlDbType.NVarChar, 4000).Value = (object)user.Param4 ?? DBNull.Value;
                                myCommand.Parameters.Add("@Param5", SqlDbType.NVarChar, 4000).Value = (object)user.Param5 ?? DBNull.Value;

                                myCommand.Connection = myConnection;
                                myCommand.ExecuteNonQuery();

                                myCommand.Dispose();
                            }
                        }
                    }
                }
            } catch (Exception ex) {
                // The exception ends the loop. Only its message is kept, in the shared error
                // field, which any later failure in these methods overwrites.
                error = ex.Message;
                TVT.AjouteDebug("RoomUpdateAllCE error:" + error);

            } finally {
                // The connection is closed only if Open reached the Open state, and it is disposed
                // either way. If construction failed, it is still null and this step is skipped.
                if (myConnection != null) {
                    if (myConnection.State == System.Data.ConnectionState.Open)
                        myConnection.Close();
                    myConnection.Dispose();
                }
            }

            // Timing is measured after the connection is released, so the logged duration includes
            // opening and closing as well as the SQL itself.
            if (TVT.traceDuration) {
                int Tickend = (Environment.TickCount & Int32.MaxValue);
                int duration = Tickend - Tickstart;
                TVT.AjouteDebug("RoomUpdateAllCE: duration of SQL: " + duration.ToString() + "ms");
            }

            return done;
        }

        /// <summary>
        /// Deletes the single Room row whose compteur equals id. An id with no row deletes nothing,
        /// and errors are stored in error without a log line.
        /// </summary>
        public void RoomDeleteCE(int id)
        {
            SqlCeConnection myConnection = null;
            int Tickstart = (Environment.TickCount & Int32.MaxValue);

            try {

                myConnection = new System.Data.SqlServerCe.SqlCeConnection(myConnectionString);

                if (myConnection != null) {

                    myConnection.Open();

                    // The id is an int, so it appears in the WHERE clause as a plain number.
                    string sql = "DELETE FROM Room WHERE (((Room.compteur)=" + id + "));";
                    SqlCeCommand myCommand = new SqlCeCommand(sql);
                    myCommand.Connection = myConnection;
                    myCommand.ExecuteNonQuery();
                    myCommand.Dispose();
                }
            } catch (Exception ex) {
                error = ex.Message;

            } finally {
                if (myConnection != null) {
                    if (myConnection.State == System.Data.ConnectionState.Open)
                        myConnection.Close();
                    myConnection.Dispose();
                }
            }

            if (TVT.traceDuration) {
                int Tickend = (Environment.TickCount & Int32.MaxValue);
                int duration = Tickend - Tickstart;
                TVT.AjouteDebug("RoomDeleteCE: duration of SQL: " + duration.ToString() + "ms");
            }
        }

        /// <summary>
        /// Deletes every Room row whose site column equals the site's id in one statement. The
        /// site's in-memory Rooms list is left as it is, so those objects keep their old ids.
        /// </summary>
        public void RoomDeleteAllCE(Batiment site)
        {
            SqlCeConnection myConnection = null;
            int Tickstart = (Environment.TickCount & Int32.MaxValue);

            try {

                myConnection = new System.Data.SqlServerCe.SqlCeConnection(myConnectionString);

                if (myConnection != null) {

                    myConnection.Open();

                    string sql = "DELETE FROM Room WHERE (((Room.site)=" + site.id + "));";
                    SqlCeCommand myCommand = new SqlCeCommand(sql);
                    myCommand.Connection = myConnection;
                    myCommand.ExecuteNonQuery();
                    myCommand.Dispose();
                }
            } catch (Exception ex) {
                error = ex.Message;

            } finally {
                if (myConnection != null) {
                    if (myConnection.State == System.Data.ConnectionState.Open)
                        myConnection.Close();
                    myConnection.Dispose();
                }
            }

            if (TVT.traceDuration) {
                int Tickend = (Environment.TickCount & Int32.MaxValue);
                int duration = Tickend - Tickstart;
                TVT.AjouteDebug("RoomDeleteAllCE: duration of SQL: " + duration.ToString() + "ms");
            }
        }

        /// <summary>
        /// Inserts a single room and writes its new identity into user.id. Unlike RoomUpdateAllCE,
        /// it never checks the room's current id, so calling it on a room that already has a row
        /// adds a second row.
        /// </summary>
        public void RoomAddCE(Room user)
        {
            SqlCeConnection myConnection = null;
            int Tickstart = (Environment.TickCount & Int32.MaxValue);

            try {

                myConnection = new System.Data.SqlServerCe.SqlCeConnection(myConnectionString);

                if (myConnection != null) {

                    myConnection.Open();

                    string sql = "INSERT INTO Room([site],[name],[Description],[calendarName],[calendarID],[user],[password],[type],[capacity],[Flags1],[Flags2],[logoID],[logo],[mid],[order],[Param1],[Param2],[Param3],[Param4],[Param5]) VALUES (";

                    // The site column comes from user.site, which the caller must already have
                    // set, because nothing in this method assigns it.
                    sql += "'" + user.site + "',";
                    sql += "?,";
                    sql += "?,";
                    sql += "?,";
                    sql += "?,";
                    sql += "?,";
                    sql += "?,";
                    sql += "'" + user.type + "',";
                    sql += "'" + user.capacity + "',";
                    sql += "'" + user.Flags1 + "',";
                    sql += "'" + user.Flags2 + "',";
                    sql += "'" + user.logoID + "',";
                    sql += "?,";
                    sql += "'" + user.mid + "',";
                    sql += "'" + user.order + "',";
                    sql += "?,";
                    sql += "?,";
                    sql += "?,";
                    sql += "?,";
                    sql += "?);";

                    // Binding is positional, as in the other inserts, so the order of these Add
                    // calls must match the ? order in the VALUES list.
                    SqlCeCommand myCommand = new SqlCeCommand(sql);
                    myCommand.Parameters.Add("@name", SqlDbType.NVarChar, 255).Value = (object)user.name ?? DBNull.Value;
                    myCommand.Parameters.Add("@Description", SqlDbType.NVarChar, 4000).Value = (object)user.description ?? DBNull.Value;
                    myCommand.Parameters.Add("@calendarName", SqlDbType.NVarChar, 255).Value = (object)user.calendarName ?? DBNull.Value;
                    myCommand.Parameters.Add("@calendarID", SqlDbType.NVarChar, 255).Value = (object)user.calendarId ?? DBNull.Value;
                    myCommand.Parameters.Add("@user", SqlDbType.NVarChar, 255).Value = (object)user.user ?? DBNull.Value;
                    myCommand.Parameters.Add("@password", SqlDbType.NVarChar, 255).Value = (object)user.password ?? DBNull.Value;
                    myCommand.Parameters.Add("@logo", SqlDbType.NVarChar, 255).Value = (object)user.logo ?? DBNull.Value;
                    myCommand.Parameters.Add("@Param1", SqlDbType.NVarChar, 4000).Value = (object)user.Param1 ?? DBNull.Value;
                    myCommand.Parameters.Add("@Param2", SqlDbType.NVarChar, 4000).Value = (object)user.Param2 ?? DBNull.Value;
                    myCommand.Parameters.Add("@Param3", SqlDbType.NVarChar, 4000).Value = (object)user.Param3 ?? DBNull.Value;
                    myCommand.Parameters.Add("@Param4", SqlDbType.NVarChar, 4000).Value = (object)user.Param4 ?? DBNull.Value;
                    myCommand.Parameters.Add("@Param5", SqlDbType.NVarChar, 4000).Value = (object)user.Param5 ?? DBNull.Value;

                    myCommand.Connection = myConnection;
                    myCommand.ExecuteNonQuery();

                    // Reads the identity produced by the insert above. It has to run before the
                    // connection closes, since the value is tied to this connection.
                    sql = "Select @@Identity";
                    myCommand.CommandText = sql;
                    user.id = Convert.ToInt32(myCommand.ExecuteScalar());

                    myCommand.Dispose();
                }
            } catch (Exception ex) {
                error = ex.Message;
                TVT.AjouteDebug("RoomAddCE: error:" + error);

            } finally {
                if (myConnection != null) {
                    if (myConnection.State == System.Data.ConnectionState.Open)
                        myConnection.Close();
                    myConnection.Dispose();
                }
            }

            if (TVT.traceDuration) {
                int Tickend = (Environment.TickCount & Int32.MaxValue);
                int duration = Tickend - Tickstart;
                TVT.AjouteDebug("RoomAddCE: duration of SQL: " + duration.ToString() + "ms");
            }
        }

        /// <summary>
        /// Inserts every room of the site as a new row, whatever its current id. It sets each
        /// room's site to the site's id and stores the generated ids back. Rooms that already have
        /// rows get a second row, so replacing a site's rooms needs RoomDeleteAllCE first. A null
        /// Rooms list throws inside the try and ends up in error, with no log line.
        /// </summary>
        public void RoomAddAllCE(Batiment site)
        {
            SqlCeConnection myConnection = null;
            int Tickstart = (Environment.TickCount & Int32.MaxValue);

            try {

                myConnection = new System.Data.SqlServerCe.SqlCeConnection(myConnectionString);

                if (myConnection != null) {

                    myConnection.Open();

                    // A failure on one room ends the loop: earlier rooms are saved with their new
                    // ids, and later ones keep their old ids and are not written.
                    for(int i = 0; i < site.Rooms.Count; i++) {

                        Room user = site.Rooms[i];
                        user.site = site.id;

                        string sql = "INSERT INTO Room([site],[name],[Description],[calendarName],[calendarID],[user],[password],[type],[capacity],[Flags1],[Flags2],[logoID],[logo],[mid],[order],[Param1],[Param2],[Param3],[Param4],[Param5]) VALUES (";

                        sql += "'" + user.site + "',";
                        sql += "?,";
                        sql += "?,";
                        sql += "?,";
                        sql += "?,";
                        sql += "?,";
                        sql += "?,";
                        sql += "'" + user.type + "',";
                        sql += "'" + user.capacity + "',";
                        sql += "'" + user.Flags1 + "',";
                        sql += "'" + user.Flags2 + "',";
                        sql += "'" + user.logoID + "',";
                        sql += "?,";
                        sql += "'" + user.mid + "',";
                        sql += "'" + user.order + "',";
                        sql += "?,";
                        sql += "?,";
                        sql += "?,";
                        sql += "?,";
                        sql += "?);";

                        SqlCeCommand myCommand = new SqlCeCommand(sql);
                        myCommand.Parameters.Add("@name", SqlDbType.NVarChar,255).Value = (object)user.name ?? DBNull.Value;
                        myCommand.Parameters.Add("@Description", SqlDbType.NVarChar, 4000).Value = (object)user.description ?? DBNull.Value;
                        myCommand.Parameters.Add("@calendarName", SqlDbType.NVarChar, 255).Value = (object)user.calendarName ?? DBNull.Value;
                        myCommand.Parameters.Add("@calendarID", SqlDbType.NVarChar, 255).Value = (object)user.calendarId ?? DBNull.Value;
                        myCommand.Parameters.Add("@user", SqlDbType.NVarChar, 255).Value = (object)user.user ?? DBNull.Value;
                        myCommand.Parameters.Add("@password", SqlDbType.NVarChar, 255).Value = (object)user.password ?? DBNull.Value;
                        myCommand.Parameters.Add("@logo", SqlDbType.NVarChar, 255).Value = (object)user.logo ?? DBNull.Value;
                        myCommand.Parameters.Add("@Param1", SqlDbType.NVarChar, 4000).Value = (object)user.Param1 ?? DBNull.Value;
                        myCommand.Parameters.Add("@Param2", SqlDbType.NVarChar, 4000).Value = (object)user.Param2 ?? DBNull.Value;
                        myCommand.Parameters.Add("@Param3", SqlDbType.NVarChar, 4000).Value = (object)user.Param3 ?? DBNull.Value;
                        myCommand.Parameters.Add("@Param4", SqlDbType.NVarChar, 4000).Value = (object)user.Param4 ?? DBNull.Value;
                        myCommand.Parameters.Add("@Param5", SqlDbType.NVarChar, 4000).Value = (object)user.Param5 ?? DBNull.Value;

                        myCommand.Connection = myConnection;
                        myCommand.ExecuteNonQuery();

                        sql = "Select @@Identity";
                        myCommand.CommandText = sql;
                        // The id is written back after each insert, so when the method returns the
                        // site's Rooms list carries the database ids of every room that was saved.
                        user.id = Convert.ToInt32(myCommand.ExecuteScalar());

                        myCommand.Dispose();
                    }
                }
            } catch (Exception ex) {
                error = ex.Message;

            } finally {
                if (myConnection != null) {
                    if (myConnection.State == System.Data.ConnectionState.Open)
                        myConnection.Close();
                    myConnection.Dispose();
                }
            }

            if (TVT.traceDuration) {
                int Tickend = (Environment.TickCount & Int32.MaxValue);
                int duration = Tickend - Tickstart;
                TVT.AjouteDebug("RoomAddAllCE: duration of SQL: " + duration.ToString() + "ms");
            }
        }

        /// <summary>
        /// Returns the sites whose bookingElt equals the argument, sorted by name, each with its
        /// Rooms list loaded. It reads through myConnectionStringRead. An empty list means either
        /// no match or a failure before the first row. If a failure comes after some rows, those
        /// sites are returned without rooms.
        /// </summary>
        public List<Batiment> getBatimentCE(int bookingElt)
        {
            List<Batiment> users = new List<Batiment>();
            SqlCeConnection myConnection = null;
            int Tickstart = (Environment.TickCount & Int32.MaxValue);
            bool done = false;

            try {
                myConnection = new System.Data.SqlServerCe.SqlCeConnection(myConnectionStringRead);

                if (myConnection != null) {

                    myConnection.Open();

                    // SELECT * makes the ordinals read below depend on the Site table's column
                    // order: id at 0, bookingElt at 1, name, description, Flags1, Flags2, then
                    // Param1 to Param5 at 6 to 10.
                    string sql = "SELECT * FROM Site WHERE ((Site.bookingElt)=" + bookingElt +") ORDER BY Site.name;";
                    SqlCeCommand myCommand = new SqlCeCommand(sql);
                    myCommand.Connection = myConnection;

                    SqlCeDataReader dr = myCommand.ExecuteReader();

                    while (dr.Read())
                    {
                        Batiment user = new Batiment();

                        // A column is read only when it is not NULL, so a NULL leaves that
                        // Batiment field at the value the constructor gave it.
                        if (!dr.IsDBNull(0)) user.id = dr.GetInt32(0);
                        if (!dr.IsDBNull(1)) user.bookingElt = dr.GetInt32(1);
                        if (!dr.IsDBNull(2)) user.name = dr.GetString(2);
                        if (!dr.IsDBNull(3)) user.description = dr.GetString(3);
                        if (!dr.IsDBNull(4)) user.Flags1 = dr.GetInt32(4);
                        if (!dr.IsDBNull(5)) user.Flags2 = dr.GetInt32(5);
                        if (!dr.IsDBNull(6)) user.Param1 = dr.GetString(6);
                        if (!dr.IsDBNull(7)) user.Param2 = dr.GetString(7);
                        if (!dr.IsDBNull(8)) user.Param3 = dr.GetString(8);
                        if (!dr.IsDBNull(9)) user.Param4 = dr.GetString(9);
                        if (!dr.IsDBNull(10)) user.Param5 = dr.GetString(10);

                        users.Add(user);
                    }

                    // The reader is closed before the block ends, and the connection itself is
                    // closed in finally.
                    dr.Close();
                    dr.Dispose();

                    // This is reached only after every row has been read, and rooms are loaded
                    // only in that case.
                    done = true;
                }
            } catch (Exception ex) {
                error = ex.Message;
                TVT.AjouteDebug("getBatimentCE: error=" + error);

            } finally {
                if (myConnection != null) {
                    if (myConnection.State == System.Data.ConnectionState.Open)
                        myConnection.Close();
                    myConnection.Dispose();
                }
            }

            if (TVT.traceDuration) {
                int Tickend = (Environment.TickCount & Int32.MaxValue);
                int duration = Tickend - Tickstart;
                TVT.AjouteDebug("getBatimentCE: duration of SQL: " + duration.ToString() + "ms");
            }

            // Rooms are fetched after this connection is closed, through one getRoomCE call per
            // site with that site's id. Each result replaces the site's Rooms list.
            if (done) {
                if ((users != null)&&(users.Count>0)) {
                    for (int r=0;r < users.Count;r++) {
                        users[r].Rooms = getRoomCE(users[r].id);
                    }

                }
            }

            return users;
        }

        /// <summary>
        /// Updates the Site row whose compteur equals the Batiment's id, writing name, Description,
        /// both flags and Param1 to Param5. The bookingElt column and the site's rooms are not
        /// touched. Errors go to error and to the debug log.
        /// </summary>
        public void BatimentUpdateCE(Batiment user)
        {
            SqlCeConnection myConnection = null;
            int Tickstart = (Environment.TickCount & Int32.MaxValue);

            try {

                myConnection = new System.Data.SqlServerCe.SqlCeConnection(myConnectionString);

                if (myConnection != null) {

                    myConnection.Open();

                    string sql = "UPDATE Site SET Site.[name]=?";
                    sql += ",Site.[Description]=?";
                    // The flags are embedded as quoted literals, while the seven text values go
                    // through ? placeholders bound in order below.
                    sql += ",Site.[Flags1]='" + user.Flags1 + "'";
                    sql += ",Site.[Flags2]='" + user.Flags2 + "'";
                    sql += ",Site.[Param1]=?";
                    sql += ",Site.[Param2]=?";
                    sql += ",Site.[Param3]=?";
                    sql += ",Site.[Param4]=?";
                    sql += ",Site.[Param5]=?";
                    sql += " WHERE ((Site.compteur)=" + user.id +");";

                    // The logged SQL shows the flag values and the id but only ? for the bound
                    // text fields.
                    TVT.AjouteDebug("BatimentUpdateCE:" + sql);

                    SqlCeCommand myCommand = new SqlCeCommand(sql);
                    // Unlike the Room methods, these values are assigned directly, without mapping
                    // null strings to DBNull.Value. The order must match the ? order above: name,
                    // Description, then Param1 to Param5.
                    myCommand.Parameters.Add("@name", SqlDbType.NVarChar, 255).Value = user.name;
                    myCommand.Parameters.Add("@Description", SqlDbType.NVarChar, 4000).Value = user.description;
                    myCommand.Parameters.Add("@Param1", SqlDbType.NVarChar, 4000).Value = user.Param1;
                    myCommand.Parameters.Add("@Param2", SqlDbType.NVarChar, 4000).Value = user.Param2;
                    myCommand.Parameters.Add("@Param3", SqlDbType.NVarChar, 4000).Value = user.Param3;
                    myCommand.Parameters.Add("@Param4", SqlDbType.NVarChar, 4000).Value = user.Param4;
                    myCommand.Parameters.Add("@Param5", SqlDbType.NVarChar, 4000).Value = user.Param5;

                    myCommand.Connection = myConnection;
                    myCommand.ExecuteNonQuery();

                    myCommand.Dispose();
                }
            } catch (Exception ex) {
                error = ex.Message;
                TVT.AjouteDebug("BatimentUpdateCE error:" + error);

            } finally {
                if (myConnection != null) {
                    if (myConnection.State == System.Data.ConnectionState.Open)
                        myConnection.Close();
                    myConnection.Dispose();
                }
            }

            // As in the other methods, the logged duration covers the whole call, including
            // opening and closing the connection.
            if (TVT.traceDuration) {
                int Tickend = (Environment.TickCount & Int32.MaxValue);
                int duration = Tickend - Tickstart;
                TVT.AjouteDebug("BatimentUpdateCE: duration of SQL: " + duration.ToString() + "ms");
            }
        }

    }
}

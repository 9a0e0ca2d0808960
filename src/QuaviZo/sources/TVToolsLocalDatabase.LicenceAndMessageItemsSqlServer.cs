/*
 * Stores licence items in the Licences table and message items in the MMessageItems table of SQL
 * Server, and adds one row to Applications. Each method opens its own connection for one call.
 * Reads use myConnectionStringRead and copy columns by position into new items. Writes use
 * myConnectionString; text and dates go as parameters, while integer fields are written into the
 * SQL text. Inserts read the new key back with "Select @@Identity" on the same open connection and
 * store it in the item's compteur, which later updates and deletes use as their WHERE key.
 * Exceptions inside each try are caught, their message goes to the shared error field, and the
 * finally block closes and disposes the connection.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;

namespace QuaviZo.sources
{
    public partial class TVToolsLocalDatabase
    {
        /// <summary>
        /// Inserts one Applications row for company_ID from a TVTDashboard and writes the new
        /// identity back into user.compteur. company_ID, level and dirType are written into the
        /// text as quoted literals. For example, company_ID 12 and level 3 give "'12','3',". The
        /// text fields go as parameters.
        /// </summary>
        public void TVTDashboardAddSQL(TVTDashboard user, int company_ID)
        {
            // Declared outside the try so the finally block can still reach it when the
            // constructor or Open throws.
            SqlConnection conn = null;
            try
            {
                conn = new SqlConnection(myConnectionString);
                if (conn != null)
                {
                    // If Open throws, for example because the server cannot be reached, the catch
                    // stores the message. The finally block then finds a closed connection and
                    // only calls Dispose.
                    conn.Open();
                    // The column list and the values appended below must stay in the same order.
                    // Moving one without the other stores fields in the wrong columns.
                    String request = "INSERT INTO Applications([company_ID],[name],[Bdds],[Level],[dirType],[Param1],[Param2],[Param3],[Param4],[Param5]) VALUES (";
                    request += "'" + company_ID + "',";
                    request += "@name,";
                    request += "@Bdds,";
                    request += "'" + user.level + "',";
                    request += "'" + user.dirType + "',";
                    request += "@Param1,";
                    request += "@Param2,";
                    request += "@Param3,";
                    request += "@Param4,";
                    request += "@Param5);";

                    SqlCommand command = new SqlCommand(request);
                    // A null field is stored as NULL.
                    command.Parameters.Add("@name", SqlDbType.NVarChar, 255).Value = (object)user.name ?? DBNull.Value;
                    command.Parameters.Add("@Bdds", SqlDbType.NVarChar, 255).Value = (object)user.Bdds ?? DBNull.Value;
                    // Param1 to Param5 are sent with a size of 4000. SqlClient cuts a longer
                    // string to that length before sending it, as it does at 255 for name and
                    // Bdds.
                    command.Parameters.Add("@Param1", SqlDbType.NVarChar, 4000).Value = (object)user.Param1 ?? DBNull.Value;
                    command.Parameters.Add("@Param2", SqlDbType.NVarChar, 4000).Value = (object)user.Param2 ?? DBNull.Value;
                    command.Parameters.Add("@Param3", SqlDbType.NVarChar, 4000).Value = (object)user.Param3 ?? DBNull.Value;
                    command.Parameters.Add("@Param4", SqlDbType.NVarChar, 4000).Value = (object)user.Param4 ?? DBNull.Value;
                    command.Parameters.Add("@Param5", SqlDbType.NVarChar, 4000).Value = (object)user.Param5 ?? DBNull.Value;
                    // The command gets its connection only here, after its parameters are set. It
                    // must have one before ExecuteNonQuery, or it throws into the catch.
                    command.Connection = conn;
                    command.ExecuteNonQuery();


                    // This reuses the same command on the same open connection. @@Identity belongs
                    // to the connection's session, so it returns the key the insert just created.
                    // The parameters still attached are not referenced by this text.
                    request = "Select @@Identity";
                    command.CommandText = request;
                    // @@Identity comes back as a decimal and is converted to int. A value above
                    // int.MaxValue throws OverflowException. DBNull throws InvalidCastException.
                    // In either case the row already exists but compteur keeps its old value.
                    user.compteur = Convert.ToInt32(command.ExecuteScalar());

                    command.Dispose();

                }
            }
            catch (Exception e)
            {
                // Only the message is kept, and only on failure. A later successful call does not
                // clear error.
                this.error = e.Message;
            }
            finally
            {
                // conn is still null here only if the constructor threw, for example on a
                // malformed connection string. Close is skipped when Open failed, because State is
                // then not Open. Dispose runs in every other case.
                if (conn != null)
                {
                    if (conn.State == ConnectionState.Open) conn.Close();
                    conn.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns licence items chosen by mode. Mode 1 matches on name and ignores dashboard. Mode
        /// 2 returns the whole table. Mode 0 and any other value match level against dashboard; for
        /// example, mode 3 with dashboard 4 runs the level = 4 query. On failure the list holds
        /// only the rows read before the exception, possibly none.
        /// </summary>
        public List<TVTLicenceItem> getTVTLicenceItemListSQL(int dashboard, int mode = 0, string name = "")
        {
            List<TVTLicenceItem> retour = new List<TVTLicenceItem>();
            SqlConnection conn = null;
            try
            {
                // Reads use the separate read connection string. All writes in this class use
                // myConnectionString.
                conn = new SqlConnection(myConnectionStringRead);

                if (conn != null)
                {
                    conn.Open();
                    // dashboard is an int, so it goes into the text as digits: 4 gives "=4);".
                    string request = "SELECT * FROM Licences WHERE ((Licences.level)=" + dashboard + ");";
                    if (mode == 1)
                    {
                        request = "SELECT * FROM Licences WHERE ((Licences.name)=@name);";
                    }
                    if (mode == 2)
                    {
                        request = "SELECT * FROM Licences;";
                    }
                    SqlCommand command = new SqlCommand(request);
                    if (mode == 1)
                    {
                        // A null name becomes an empty string, so it matches only rows whose name
                        // is empty, not rows where name is NULL. A name over 255 characters is cut
                        // to 255 before the comparison.
                        command.Parameters.Add("@name", SqlDbType.NVarChar, 255).Value = (Object)(name ?? "");
                    }
                    command.Connection = conn;

                    // SELECT * ties the mapping below to the table's column order: compteur,
                    // level, name, then Param1 to Param3 at positions 0 to 5. Adding or reordering
                    // columns shifts these positions.
                    SqlDataReader dataReader = command.ExecuteReader();

                    while (dataReader.Read())
                    {
                        TVTLicenceItem m = new TVTLicenceItem();

                        // A field is copied only when its column is not NULL, so a NULL leaves the
                        // item's default value. GetInt32 and GetString throw if the column holds
                        // another type, which ends the loop through the catch.
                        if (!dataReader.IsDBNull(0)) m.compteur = dataReader.GetInt32(0);
                        if (!dataReader.IsDBNull(1)) m.level = dataReader.GetInt32(1);
                        if (!dataReader.IsDBNull(2)) m.name = dataReader.GetString(2);
                        if (!dataReader.IsDBNull(3)) m.Param1 = dataReader.GetString(3);
                        if (!dataReader.IsDBNull(4)) m.Param2 = dataReader.GetString(4);
                        if (!dataReader.IsDBNull(5)) m.Param3 = dataReader.GetString(5);
                        // Called only after every column has been copied into m, so it works on
                        // the filled fields.
                        m.putArgument();
                        retour.Add(m);
                    }

                    dataReader.Close();
                    dataReader.Dispose();
                }

            }
            catch (Exception e)
            {
                // Failures in the list and update methods are both stored in error and written
                // through AjouteDebugSQL.
                this.error = e.Message;
                AjouteDebugSQL("getTVTLicenceList: error:" + error);
            }
            finally
            {
                if (conn != null)
                {
                    if (conn.State == ConnectionState.Open) conn.Close();
                    conn.Dispose();
                }
            }
            return retour;
        }

        /// <summary>
        /// Overwrites name and Param1 to Param3 of the Licences row whose Compteur equals
        /// user.compteur; level is left as stored. If no row has that key, for example compteur 0
        /// for an item never inserted, no rows change and no error is raised.
        /// </summary>
        public void TVTLicenceItemsUpdateSQL(TVTLicenceItem user)
        {
            SqlConnection conn = null;
            try
            {
                conn = new SqlConnection(myConnectionString);
                if (conn != null)
                {
                    conn.Open();
                    String request = "UPDATE Licences SET Licences.[name]=@name";
                    request += ",Licences.[Param1]=@Param1";
                    request += ",Licences.[Param2]=@Param2";
                    request += ",Licences.[Param3]=@Param3";
                    // compteur goes into the text as digits: 15 gives "Compteur)=15);".
                    request += " WHERE ((Licences.Compteur)=" + user.compteur + ");";

                    SqlCommand command = new SqlCommand(request);
                    // These values are not turned into DBNull. SqlClient treats a parameter whose
                    // Value is null as not supplied, and the server then rejects the command. So
                    // name and Param1 to Param3 must be non-null here.
                    command.Parameters.Add("@name", SqlDbType.NVarChar, 255).Value = (Object)user.name;
                    command.Parameters.Add("@Param1", SqlDbType.NVarChar, 4000).Value = (Object)user.Param1;
                    command.Parameters.Add("@Param2", SqlDbType.NVarChar, 4000).Value = (Object)user.Param2;
                    command.Parameters.Add("@Param3", SqlDbType.NVarChar, 4000).Value = (Object)user.Param3;

                    command.Connection = conn;

                    command.ExecuteNonQuery();

                    command.Dispose();
                }
            }
            catch (Exception e)
            {
                this.error = e.Message;
                AjouteDebugSQL("TVTLicenceUpdate: error:" + error);
            }
            finally
            {
                if (conn != null)
                {
                    if (conn.State == ConnectionState.Open) conn.Close();
                    conn.Dispose();
                }
            }
        }

        /// <summary>
        /// Saves a TVTLicence's items on one connection. Each ldi item with compteur 0 is inserted
        /// and given its new key, any other is updated by key, then each ldiD item is deleted by
        /// its compteur. Returns true only if at least one insert finishes. For example, ldi keys 0
        /// and 7 with ldiD key 9 insert one row, update row 7, delete row 9 and return true. Only
        /// updates or deletes return false.
        /// </summary>
        public bool TVTLicenceItemsUpdateAllSQL(TVTLicence dashboard)
        {
            SqlConnection conn = null;
            bool retour = false;
            try
            {
                conn = new SqlConnection(myConnectionString);
                if (conn != null)
                {
                    conn.Open();
                    // A null or empty ldi goes straight to the deletions.
                    if ((dashboard.ldi != null) && (dashboard.ldi.Count > 0))
                    {

                        for (int i = 0; i < dashboard.ldi.Count; i++)
                        {
                            TVTLicenceItem user = dashboard.ldi[i];
                            String request;
                            SqlCommand command;
                            // Zero marks an item that is not stored yet. After the insert it holds
                            // its identity, so saving the same TVTLicence again updates the row
                            // instead of adding another.
                            if (user.compteur == 0)
                            {
                                request = "INSERT INTO Licences([level],[name],[Param1],[Param2],[Param3]) VALUES (";
                                // Only the insert writes level; the update branch below leaves the
                                // stored level as it is.
                                request += "'" + user.level + "',";
                                request += "@name,";
                                request += "@Param1,";
                                request += "@Param2,";
                                request += "@Param3);";


                                command = new SqlCommand(request);
                                command.Parameters.Add("@name", SqlDbType.NVarChar, 255).Value = (Object)user.name;
                                // These sizes cap what SqlClient sends. On insert, Param1 to
                                // Param3 go out with at most 4000 characters, as in the update
                                // branch. A 300-character value is therefore stored whole by
                                // either branch.
                                command.Parameters.Add("@Param1", SqlDbType.NVarChar, 4000).Value = (Object)user.Param1;
                                command.Parameters.Add("@Param2", SqlDbType.NVarChar, 4000).Value = (Object)user.Param2;
                                command.Parameters.Add("@Param3", SqlDbType.NVarChar, 4000).Value = (Object)user.Param3;
                                command.Connection = conn;
                                command.ExecuteNonQuery();


                                request = "Select @@Identity";
                                command.CommandText = request;
                                // Each insert reads its own identity before the next item runs,
                                // because @@Identity holds only the latest value on this
                                // connection.
                                user.compteur = Convert.ToInt32(command.ExecuteScalar());

                                command.Dispose();
                                // Set only after the key is stored. An exception during this
                                // insert leaves the result as earlier items set it.
                                retour = true;
                            }
                            else
                            {
                                request = "UPDATE Licences SET Licences.[name]=@name";
                                request += ",Licences.[Param1]=@Param1";
                                request += ",Licences.[Param2]=@Param2";
                                request += ",Licences.[Param3]=@Param3";
                                // The key goes into the text as digits. A key that matches no row
                                // changes nothing and raises no error.
                                request += " WHERE ((Licences.Compteur)=" + user.compteur + ");";


                                command = new SqlCommand(request);
                                command.Parameters.Add("@name", SqlDbType.NVarChar, 255).Value = (Object)user.name;
                                command.Parameters.Add("@Param1", SqlDbType.NVarChar, 4000).Value = (Object)user.Param1;
                                command.Parameters.Add("@Param2", SqlDbType.NVarChar, 4000).Value = (Object)user.Param2;
                                command.Parameters.Add("@Param3", SqlDbType.NVarChar, 4000).Value = (Object)user.Param3;

                                command.Connection = conn;
                                command.ExecuteNonQuery();

                                command.Dispose();
                            }



                        }
                    }
                    // Deletions run after all inserts and updates. If the same object is in both
                    // lists it is written and then deleted, including a freshly inserted item
                    // whose compteur now holds its new key.
                    if ((dashboard.ldiD != null) && (dashboard.ldiD.Count > 0))
                    {

                        for (int i = 0; i < dashboard.ldiD.Count; i++)
                        {
                            TVTLicenceItem user = dashboard.ldiD[i];

                            String request = "DELETE FROM Licences WHERE (((Licences.compteur)=" + user.compteur + "));";

                            SqlCommand command = new SqlCommand(request);
                            command.Connection = conn;

                            command.ExecuteNonQuery();

                            command.Dispose();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // An exception stops both loops at the failing item. With no transaction, rows
                // already inserted, updated or deleted stay changed.
                this.error = e.Message;
                AjouteDebugSQL("TVTLicenceItemsUpdateAllCE: error:" + error);
            }
            finally
            {
                if (conn != null)
                {
                    if (conn.State == ConnectionState.Open) conn.Close();
                    conn.Dispose();
                }
            }
            return retour;
        }

        /// <summary>
        /// Removes the Licences row with key id. An unknown id deletes nothing and is not reported.
        /// </summary>
        public void TVTLicenceItemDeleteSQL(int id)
        {
            SqlConnection conn = null;
            try
            {
                conn = new SqlConnection(myConnectionString);
                if (conn != null)
                {
                    conn.Open();
                    String request = "DELETE FROM Licences WHERE (((Licences.compteur)=" + id + "));";

                    SqlCommand command = new SqlCommand(request);
                    command.Connection = conn;

                    command.ExecuteNonQuery();

                    command.Dispose();
                }
            }
            catch (Exception e)
            {
                // The delete, clear and add methods only store the message in error; they do not
                // log it.
                this.error = e.Message;
            }
            finally
            {
                if (conn != null)
                {
                    if (conn.State == ConnectionState.Open) conn.Close();
                    conn.Dispose();
                }
            }
        }

        /// <summary>
        /// Empties the whole Licences table for every level at once.
        /// </summary>
        public void TVTLicenceItemClearSQL()
        {
            SqlConnection conn = null;
            try
            {
                conn = new SqlConnection(myConnectionString);
                if (conn != null)
                {
                    conn.Open();
                    String request = "DELETE FROM Licences;";

                    SqlCommand command = new SqlCommand(request);
                    command.Connection = conn;

                    command.ExecuteNonQuery();

                    command.Dispose();
                }
            }
            catch (Exception e)
            {
                this.error = e.Message;
            }
            finally
            {
                if (conn != null)
                {
                    if (conn.State == ConnectionState.Open) conn.Close();
                    conn.Dispose();
                }
            }
        }

        /// <summary>
        /// Deletes every Licences row whose level equals dashboard.level; for example, level 2
        /// removes all level-2 items whatever their key. The ldi and ldiD lists are not read or
        /// changed.
        /// </summary>
        public void TVTLicenceItemDeleteAllSQL(TVTLicence dashboard)
        {
            SqlConnection conn = null;
            try
            {
                conn = new SqlConnection(myConnectionString);
                if (conn != null)
                {
                    conn.Open();
                    String request = "DELETE FROM Licences WHERE (((Licences.level)=" + dashboard.level + "));";

                    SqlCommand command = new SqlCommand(request);
                    command.Connection = conn;

                    command.ExecuteNonQuery();

                    command.Dispose();
                }
            }
            catch (Exception e)
            {
                this.error = e.Message;
            }
            finally
            {
                if (conn != null)
                {
                    if (conn.State == ConnectionState.Open) conn.Close();
                    conn.Dispose();
                }
            }
        }

        /// <summary>
        /// Inserts one Licences row from user and stores its new key in user.compteur. It does not
        /// check compteur first, so calling it on a stored item makes a second row and points
        /// compteur at that row.
        /// </summary>
        public void TVTLicenceItemAddSQL(TVTLicenceItem user)
        {
            SqlConnection conn = null;
            try
            {
                conn = new SqlConnection(myConnectionString);
                if (conn != null)
                {
                    conn.Open();
                    String request = "INSERT INTO Licences([level],[name],[Param1],[Param2],[Param3]) VALUES (";
                    // level is written as quoted text, so 3 gives "'3',". It must stay in the same
                    // position as [level] in the column list.
                    request += "'" + user.level + "',";
                    request += "@name,";
                    request += "@Param1,";
                    request += "@Param2,";
                    request += "@Param3);";


                    SqlCommand command = new SqlCommand(request);
                    command.Parameters.Add("@name", SqlDbType.NVarChar, 255).Value = (Object)user.name;
                    // Same 4000-character cap on Param1 to Param3 as the batch insert and the
                    // update path.
                    command.Parameters.Add("@Param1", SqlDbType.NVarChar, 4000).Value = (Object)user.Param1;
                    command.Parameters.Add("@Param2", SqlDbType.NVarChar, 4000).Value = (Object)user.Param2;
                    command.Parameters.Add("@Param3", SqlDbType.NVarChar, 4000).Value = (Object)user.Param3;
                    command.Connection = conn;
                    command.ExecuteNonQuery();


                    request = "Select @@Identity";
                    command.CommandText = request;
                    // If this conversion throws, the row is already inserted but user.compteur
                    // keeps its old value.
                    user.compteur = Convert.ToInt32(command.ExecuteScalar());

                    command.Dispose();

                }
            }
            catch (Exception e)
            {
                this.error = e.Message;
            }
            finally
            {
                if (conn != null)
                {
                    if (conn.State == ConnectionState.Open) conn.Close();
                    conn.Dispose();
                }
            }
        }

        /// <summary>
        /// Inserts every item of dashboard.ldi as a new row, whatever its compteur, and stores each
        /// new key back in that item. A null ldi throws inside the try and only the message is
        /// kept. Items inserted before a failure stay; later ones are not inserted.
        /// </summary>
        public void TVTLicenceItemAddAllSQL(TVTLicence dashboard)
        {
            SqlConnection conn = null;
            try
            {
                conn = new SqlConnection(myConnectionString);
                if (conn != null)
                {
                    conn.Open();

                    for (int i = 0; i < dashboard.ldi.Count; i++)
                    {
                        TVTLicenceItem user = dashboard.ldi[i];
                        String request = "INSERT INTO Licences([level],[name],[Param1],[Param2],[Param3]) VALUES (";
                        request += "'" + user.level + "',";
                        request += "@name,";
                        request += "@Param1,";
                        request += "@Param2,";
                        request += "@Param3);";


                        SqlCommand command = new SqlCommand(request);
                        command.Parameters.Add("@name", SqlDbType.NVarChar, 255).Value = (Object)user.name;
                        command.Parameters.Add("@Param1", SqlDbType.NVarChar, 4000).Value = (Object)user.Param1;
                        command.Parameters.Add("@Param2", SqlDbType.NVarChar, 4000).Value = (Object)user.Param2;
                        command.Parameters.Add("@Param3", SqlDbType.NVarChar, 4000).Value = (Object)user.Param3;
                        command.Connection = conn;
                        command.ExecuteNonQuery();


                        request = "Select @@Identity";
                        command.CommandText = request;
                        // Read before the next insert, because @@Identity holds only the latest
                        // value on this connection.
                        user.compteur = Convert.ToInt32(command.ExecuteScalar());

                        command.Dispose();
                    }
                }
            }
            catch (Exception e)
            {
                this.error = e.Message;
            }
            finally
            {
                if (conn != null)
                {
                    if (conn.State == ConnectionState.Open) conn.Close();
                    conn.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns the MMessageItems rows of one dashboard, newest dt first. SQL Server puts NULL
        /// dt values last under DESC, and rows with equal dt come back in no fixed order.
        /// </summary>
        public List<TVTMessageItem> getTVTMessageItemListSQL(int dashboard)
        {
            List<TVTMessageItem> retour = new List<TVTMessageItem>();
            SqlConnection conn = null;
            // Logged before connecting, so it is written even when the connection then fails.
            AjouteDebugSQL("getTVTMessageItemListCE:" + dashboard);

            try
            {
                conn = new SqlConnection(myConnectionStringRead);

                if (conn != null)
                {
                    conn.Open();
                    // Filters on the dashboard column with the int argument.
                    // TVTMessageItemDeleteAllSQL uses the owner's compteur for the same column.
                    string request = "SELECT * FROM MMessageItems WHERE ((MMessageItems.dashboard)=" + dashboard + ") ORDER BY MMessageItems.dt DESC;";

                    SqlCommand command = new SqlCommand(request);
                    command.Connection = conn;

                    SqlDataReader dataReader = command.ExecuteReader();

                    while (dataReader.Read())
                    {
                        TVTMessageItem m = new TVTMessageItem();

                        // Positions follow the table layout: compteur, dashboard, type, mid,
                        // order, name, Param1 to Param5, then dt at 0 to 11. Any change to the
                        // columns shifts them.
                        if (!dataReader.IsDBNull(0)) m.compteur = dataReader.GetInt32(0);
                        if (!dataReader.IsDBNull(1)) m.dashboard = dataReader.GetInt32(1);
                        if (!dataReader.IsDBNull(2)) m.type = dataReader.GetInt32(2);
                        if (!dataReader.IsDBNull(3)) m.mid = dataReader.GetInt32(3);
                        if (!dataReader.IsDBNull(4)) m.order = dataReader.GetInt32(4);
                        if (!dataReader.IsDBNull(5)) m.name = dataReader.GetString(5);
                        if (!dataReader.IsDBNull(6)) m.Param1 = dataReader.GetString(6);
                        if (!dataReader.IsDBNull(7)) m.Param2 = dataReader.GetString(7);
                        if (!dataReader.IsDBNull(8)) m.Param3 = dataReader.GetString(8);
                        if (!dataReader.IsDBNull(9)) m.Param4 = dataReader.GetString(9);
                        if (!dataReader.IsDBNull(10)) m.Param5 = dataReader.GetString(10);
                        // GetDateTime needs a date column. A NULL leaves dt at the item's default.
                        if (!dataReader.IsDBNull(11)) m.dt = dataReader.GetDateTime(11);
                        retour.Add(m);
                    }

                    dataReader.Close();
                    dataReader.Dispose();
                }

            }
            catch (Exception e)
            {
                // As with licences, the list returned after a failure holds only the rows read
                // before it.
                this.error = e.Message;
                AjouteDebugSQL("getTVTMessageList: error:" + error);
            }
            finally
            {
                if (conn != null)
                {
                    if (conn.State == ConnectionState.Open) conn.Close();
                    conn.Dispose();
                }
            }
            return retour;
        }

        /// <summary>
        /// Overwrites every field except dashboard in the MMessageItems row whose Compteur equals
        /// user.compteur. A key that matches no row changes nothing and raises no error.
        /// </summary>
        public void TVTMessageItemsUpdateSQL(TVTMessageItem user)
        {
            SqlConnection conn = null;
            try
            {
                conn = new SqlConnection(myConnectionString);
                if (conn != null)
                {
                    conn.Open();
                    String request = "UPDATE MMessageItems SET MMessageItems.[name]=@name";
                    // type, mid and order are written as quoted literals; for example, type 2
                    // gives "[type1]='2'". The C# fields type and order map to the columns type1
                    // and order1.
                    request += ",MMessageItems.[type1]='" + user.type + "'";
                    request += ",MMessageItems.[mid]='" + user.mid + "'";
                    request += ",MMessageItems.[order1]='" + user.order + "'";
                    request += ",MMessageItems.[Param1]=@Param1";
                    request += ",MMessageItems.[Param2]=@Param2";
                    request += ",MMessageItems.[Param3]=@Param3";
                    request += ",MMessageItems.[Param4]=@Param4";
                    request += ",MMessageItems.[Param5]=@Param5";
                    request += ",MMessageItems.[dt]=@maDate";
                    request += " WHERE ((MMessageItems.Compteur)=" + user.compteur + ");";

                    // The logged text shows the @ placeholders, not the values bound below.
                    AjouteDebugSQL("TVTMessageItemUpdate:" + request);
                    SqlCommand command = new SqlCommand(request);
                    // SqlDbType.DateTime holds dates from 1753 to 9999. A dt outside that range
                    // makes the call fail into the catch before the update runs. The type also
                    // rounds times to about 3 milliseconds.
                    command.Parameters.Add("@maDate", System.Data.SqlDbType.DateTime).Value = (Object)user.dt;
                    command.Parameters.Add("@name", SqlDbType.NVarChar, 255).Value = (Object)user.name;
                    command.Parameters.Add("@Param1", SqlDbType.NVarChar, 4000).Value = (Object)user.Param1;
                    command.Parameters.Add("@Param2", SqlDbType.NVarChar, 4000).Value = (Object)user.Param2;
                    command.Parameters.Add("@Param3", SqlDbType.NVarChar, 4000).Value = (Object)user.Param3;
                    command.Parameters.Add("@Param4", SqlDbType.NVarChar, 4000).Value = (Object)user.Param4;
                    command.Parameters.Add("@Param5", SqlDbType.NVarChar, 4000).Value = (Object)user.Param5;

                    command.Connection = conn;

                    command.ExecuteNonQuery();

                    command.Dispose();
                }
            }
            catch (Exception e)
            {
                this.error = e.Message;
                AjouteDebugSQL("TVTMessageUpdate: error:" + error);
            }
            finally
            {
                if (conn != null)
                {
                    if (conn.State == ConnectionState.Open) conn.Close();
                    conn.Dispose();
                }
            }
        }

        /// <summary>
        /// Same insert, update and delete pass as TVTLicenceItemsUpdateAllSQL, for the message
        /// items of a TVTMessage. Items with compteur 0 are inserted, others are updated by key,
        /// then ldiD items are deleted. Returns true only when at least one insert completes.
        /// </summary>
        public bool TVTMessageItemsUpdateAllSQL(TVTMessage dashboard)
        {
            SqlConnection conn = null;
            bool retour = false;
            try
            {
                conn = new SqlConnection(myConnectionString);
                if (conn != null)
                {
                    conn.Open();
                    if ((dashboard.ldi != null) && (dashboard.ldi.Count > 0))
                    {

                        for (int i = 0; i < dashboard.ldi.Count; i++)
                        {
                            TVTMessageItem user = dashboard.ldi[i];
                            String request;
                            SqlCommand command;
                            if (user.compteur == 0)
                            {
                                request = "INSERT INTO MMessageItems([dashboard],[type1],[mid],[order1],[name],[Param1],[Param2],[Param3],[Param4],[Param5],[dt]) VALUES (";
                                // dashboard comes from each item, not from the TVTMessage passed
                                // in. An item with dashboard 0 is stored under 0 even inside a
                                // TVTMessage with another key.
                                request += "'" + user.dashboard + "',";
                                request += "'" + user.type + "',";
                                request += "'" + user.mid + "',";
                                request += "'" + user.order + "',";
                                request += "@name,";
                                request += "@Param1,";
                                request += "@Param2,";
                                request += "@Param3,";
                                request += "@Param4,";
                                request += "@Param5,";
                                request += "@maDate);";


                                command = new SqlCommand(request);
                                command.Parameters.Add("@maDate", System.Data.SqlDbType.DateTime).Value = (Object)user.dt;
                                command.Parameters.Add("@name", SqlDbType.NVarChar, 255).Value = (Object)user.name;
                                // On insert the Param fields are capped at 4000 characters, as in
                                // the update branch below.
                                command.Parameters.Add("@Param1", SqlDbType.NVarChar, 4000).Value = (Object)user.Param1;
                                command.Parameters.Add("@Param2", SqlDbType.NVarChar, 4000).Value = (Object)user.Param2;
                                command.Parameters.Add("@Param3", SqlDbType.NVarChar, 4000).Value = (Object)user.Param3;
                                command.Parameters.Add("@Param4", SqlDbType.NVarChar, 4000).Value = (Object)user.Param4;
                                command.Parameters.Add("@Param5", SqlDbType.NVarChar, 4000).Value = (Object)user.Param5;
                                command.Connection = conn;
                                command.ExecuteNonQuery();


                                request = "Select @@Identity";
                                command.CommandText = request;
                                // The item now has a key, so saving the same TVTMessage again
                                // sends it through the update branch.
                                user.compteur = Convert.ToInt32(command.ExecuteScalar());

                                command.Dispose();
                                // Only the insert branch sets the result; updates and deletes
                                // leave it unchanged.
                                retour = true;
                            }
                            else
                            {
                                request = "UPDATE MMessageItems SET MMessageItems.[name]=@name";
                                request += ",MMessageItems.[type1]='" + user.type + "'";
                                request += ",MMessageItems.[mid]='" + user.mid + "'";
                                request += ",MMessageItems.[order1]='" + user.order + "'";
                                request += ",MMessageItems.[Param1]=@Param1";
                                request += ",MMessageItems.[Param2]=@Param2";
                                request += ",MMessageItems.[Param3]=@Param3";
                                request += ",MMessageItems.[Param4]=@Param4";
                                request += ",MMessageItems.[Param5]=@Param5";
                                request += ",MMessageItems.[dt]=@maDate";
                                request += " WHERE ((MMessageItems.Compteur)=" + user.compteur + ");";

                                // Logged for every updated item, so a large batch writes one log
                                // line per update.
                                AjouteDebugSQL("TVTMessageItemUpdate:" + request);
                                command = new SqlCommand(request);
                                command.Parameters.Add("@maDate", System.Data.SqlDbType.DateTime).Value = (Object)user.dt;
                                command.Parameters.Add("@name", SqlDbType.NVarChar, 255).Value = (Object)user.name;
                                command.Parameters.Add("@Param1", SqlDbType.NVarChar, 4000).Value = (Object)user.Param1;
                                command.Parameters.Add("@Param2", SqlDbType.NVarChar, 4000).Value = (Object)user.Param2;
                                command.Parameters.Add("@Param3", SqlDbType.NVarChar, 4000).Value = (Object)user.Param3;
                                command.Parameters.Add("@Param4", SqlDbType.NVarChar, 4000).Value = (Object)user.Param4;
                                command.Parameters.Add("@Param5", SqlDbType.NVarChar, 4000).Value = (Object)user.Param5;

                                command.Connection = conn;
                                command.ExecuteNonQuery();

                                command.Dispose();
                            }



                        }
                    }
                    // Deletes run on the same connection after the first loop. An exception in
                    // that loop skips all of them.
                    if ((dashboard.ldiD != null) && (dashboard.ldiD.Count > 0))
                    {

                        for (int i = 0; i < dashboard.ldiD.Count; i++)
                        {
                            TVTMessageItem user = dashboard.ldiD[i];

                            String request = "DELETE FROM MMessageItems WHERE (((MMessageItems.compteur)=" + user.compteur + "));";

                            SqlCommand command = new SqlCommand(request);
                            command.Connection = conn;

                            command.ExecuteNonQuery();

                            command.Dispose();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Changes made before the exception stay, because nothing is rolled back.
                this.error = e.Message;
                AjouteDebugSQL("TVTMessageItemsUpdateAllCE: error:" + error);
            }
            finally
            {
                if (conn != null)
                {
                    if (conn.State == ConnectionState.Open) conn.Close();
                    conn.Dispose();
                }
            }
            return retour;
        }

        /// <summary>
        /// Removes the single MMessageItems row with key id. An unknown id changes nothing.
        /// </summary>
        public void TVTMessageItemDeleteSQL(int id)
        {
            SqlConnection conn = null;
            try
            {
                conn = new SqlConnection(myConnectionString);
                if (conn != null)
                {
                    conn.Open();
                    String request = "DELETE FROM MMessageItems WHERE (((MMessageItems.compteur)=" + id + "));";

                    SqlCommand command = new SqlCommand(request);
                    command.Connection = conn;

                    command.ExecuteNonQuery();

                    command.Dispose();
                }
            }
            catch (Exception e)
            {
                this.error = e.Message;
            }
            finally
            {
                if (conn != null)
                {
                    if (conn.State == ConnectionState.Open) conn.Close();
                    conn.Dispose();
                }
            }
        }

        /// <summary>
        /// Empties MMessageItems for every dashboard at once.
        /// </summary>
        public void TVTMessageItemClearSQL()
        {
            SqlConnection conn = null;
            try
            {
                conn = new SqlConnection(myConnectionString);
                if (conn != null)
                {
                    conn.Open();
                    String request = "DELETE FROM MMessageItems;";

                    SqlCommand command = new SqlCommand(request);
                    command.Connection = conn;

                    command.ExecuteNonQuery();

                    command.Dispose();
                }
            }
            catch (Exception e)
            {
                this.error = e.Message;
            }
            finally
            {
                if (conn != null)
                {
                    if (conn.State == ConnectionState.Open) conn.Close();
                    conn.Dispose();
                }
            }
        }

        /// <summary>
        /// Deletes all messages whose dashboard column equals dashboard.compteur; for example, a
        /// TVTMessage with compteur 5 removes every row with dashboard 5. Its ldi and ldiD lists
        /// are not used.
        /// </summary>
        public void TVTMessageItemDeleteAllSQL(TVTMessage dashboard)
        {
            SqlConnection conn = null;
            try
            {
                conn = new SqlConnection(myConnectionString);
                if (conn != null)
                {
                    conn.Open();
                    String request = "DELETE FROM MMessageItems WHERE (((MMessageItems.dashboard)=" + dashboard.compteur + "));";

                    SqlCommand command = new SqlCommand(request);
                    command.Connection = conn;

                    command.ExecuteNonQuery();

                    command.Dispose();
                }
            }
            catch (Exception e)
            {
                this.error = e.Message;
            }
            finally
            {
                if (conn != null)
                {
                    if (conn.State == ConnectionState.Open) conn.Close();
                    conn.Dispose();
                }
            }
        }

        /// <summary>
        /// Inserts one MMessageItems row from user, including its dashboard, and writes the
        /// identity into user.compteur. It does not check compteur, so a stored item gets a
        /// duplicate row.
        /// </summary>
        public void TVTMessageItemAddSQL(TVTMessageItem user)
        {
            SqlConnection conn = null;
            try
            {
                conn = new SqlConnection(myConnectionString);
                if (conn != null)
                {
                    conn.Open();
                    String request = "INSERT INTO MMessageItems([dashboard],[type1],[mid],[order1],[name],[Param1],[Param2],[Param3],[Param4],[Param5],[dt]) VALUES (";
                    request += "'" + user.dashboard + "',";
                    request += "'" + user.type + "',";
                    request += "'" + user.mid + "',";
                    request += "'" + user.order + "',";
                    request += "@name,";
                    request += "@Param1,";
                    request += "@Param2,";
                    request += "@Param3,";
                    request += "@Param4,";
                    request += "@Param5,";
                    request += "@maDate);";


                    SqlCommand command = new SqlCommand(request);
                    // The same rules as the update apply: dt must fit SqlDbType.DateTime, and name
                    // and the Param fields must not be null.
                    command.Parameters.Add("@maDate", System.Data.SqlDbType.DateTime).Value = (Object)user.dt;
                    command.Parameters.Add("@name", SqlDbType.NVarChar, 255).Value = (Object)user.name;
                    command.Parameters.Add("@Param1", SqlDbType.NVarChar, 4000).Value = (Object)user.Param1;
                    command.Parameters.Add("@Param2", SqlDbType.NVarChar, 4000).Value = (Object)user.Param2;
                    command.Parameters.Add("@Param3", SqlDbType.NVarChar, 4000).Value = (Object)user.Param3;
                    command.Parameters.Add("@Param4", SqlDbType.NVarChar, 4000).Value = (Object)user.Param4;
                    command.Parameters.Add("@Param5", SqlDbType.NVarChar, 4000).Value = (Object)user.Param5;
                    command.Connection = conn;
                    command.ExecuteNonQuery();


                    request = "Select @@Identity";
                    command.CommandText = request;
                    // If this conversion fails, the row is already inserted but user.compteur is
                    // unchanged.
                    user.compteur = Convert.ToInt32(command.ExecuteScalar());

                    command.Dispose();

                }
            }
            catch (Exception e)
            {
                this.error = e.Message;
            }
            finally
            {
                if (conn != null)
                {
                    if (conn.State == ConnectionState.Open) conn.Close();
                    conn.Dispose();
                }
            }
        }
    }
}

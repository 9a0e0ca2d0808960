/*
 * Persists messages and their items in a SQL Server Compact database, as part of the
 * TVToolsLocalDatabase class. Every public method opens its own connection, runs its commands,
 * stores any exception message in the shared error field instead of throwing, and closes the
 * connection in finally. TVTMessageDelete1CE is the exception: it expects a connection its caller
 * has already opened. The delete path treats a message's level as the Compteur of its parent, and
 * MMessageItems rows point to their message through the dashboard column. Insert methods read back
 * the new identity into the object's compteur, which later update and delete calls use as the key.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Data.SqlClient;
using System.Data; //to handle ConnectionState
using System.Data.SqlServerCe;



namespace QuaviZo.sources {
    public partial class TVToolsLocalDatabase {

        /// <summary>
        /// Saves one message's items on a single connection. Each ldi item whose compteur is 0 is
        /// inserted and receives its new identity, and each other ldi item is updated by its
        /// compteur; after that, each item in ldiD is deleted by compteur. Returns true only when
        /// at least one insert ran. On an exception the remaining items are skipped, the message
        /// goes to error, and the result reflects only inserts done before the failure.
        /// </summary>
        public bool TVTMessageItemsUpdateAllCE(TVTMessage dashboard) { 
            SqlCeConnection myConnection = null;
            // Masking with Int32.MaxValue clears the sign bit, so the start tick is never
            // negative: a TickCount of -2147483000 becomes 648. The same mask is applied when the
            // duration is computed at the end.
            int start = Environment.TickCount & Int32.MaxValue;
            bool out1 = false;

            try {
                // myConnectionString is the connection used for writes; only the list loader reads
                // through myConnectionStringRead.
                myConnection = new SqlCeConnection(myConnectionString);
                if (myConnection != null) {
                    myConnection.Open();
                    // A null or empty ldi skips straight to the deletion list, and ldiD is still
                    // processed.
                    if (dashboard.ldi != null) {
                        if (dashboard.ldi.Count>0) {
                            for (int i=0;i<dashboard.ldi.Count;i++) {
                                TVTMessageItem item = dashboard.ldi[i];
                                // The time is sent as text cut to minutes, so a dt of 14:05:37 is
                                // stored as 14:05 and its seconds are dropped on every save.
                                String date = item.dt.ToString("yyyy-MM-dd HH:mm");

                                // compteur 0 marks an item that has no row yet; any other value is
                                // taken as the key of an existing row.
                                if (item.compteur == 0) {
                                    // Insert case
                                    SqlCeCommand myCommand;

                                    // dashboard, type, mid, order and the date are written into
                                    // the SQL text as quoted literals, while name and Param1 to
                                    // Param5 go through the six ? placeholders.
                                    string commandstring = "INSERT INTO MMessageItems([dashboard],[type1],[mid],[order1],[name],[Param1],[Param2],[Param3],[Param4],[Param5],[dt]) VALUES (";
                                    commandstring += "'" + item.dashboard + "',";
                                    commandstring += "'" + item.type + "',";
                                    commandstring += "'" + item.mid + "',";
                                    commandstring += "'" + item.order + "',";
                                    commandstring += "?,";
                                    commandstring += "?,";
                                    commandstring += "?,";
                                    commandstring += "?,";
                                    commandstring += "?,";
                                    commandstring += "?,";
                                    commandstring += "'" + date + "');";

                                    myCommand = new SqlCeCommand(commandstring);
                                    // The ? markers are positional, so these Add calls must stay
                                    // in the same order as name, Param1 ... Param5 in the column
                                    // list.
                                    myCommand.Parameters.Add("@name", SqlDbType.NVarChar, 255).Value = item.name;
                                    myCommand.Parameters.Add("@Param1", SqlDbType.NVarChar, 4000).Value = item.Param1;
                                    myCommand.Parameters.Add("@Param2", SqlDbType.NVarChar, 4000).Value = item.Param2;
                                    myCommand.Parameters.Add("@Param3", SqlDbType.NVarChar, 4000).Value = item.Param3;
                                    myCommand.Parameters.Add("@Param4", SqlDbType.NVarChar, 4000).Value = item.Param4;
                                    myCommand.Parameters.Add("@Param5", SqlDbType.NVarChar, 4000).Value = item.Param5;
                                    myCommand.Connection = myConnection;
                                    myCommand.ExecuteNonQuery();

                                    // @@Identity is read on the same command and the same open
                                    // connection right after the insert; this is how the new
                                    // Compteur reaches item.compteur, and the value would not
                                    // survive a switch of connection.
                                    commandstring = "Select @@Identity";
                                    myCommand.CommandText = commandstring;
                                    item.compteur = Convert.ToInt32(myCommand.ExecuteScalar());
                                    myCommand.Dispose();
                                    // Only this branch sets the result, so a call that only
                                    // updates or deletes returns false even when it succeeds.
                                    out1 = true;

                                } else {
                                    // Update Case
                                    string commandstring = "UPDATE MMessageItems SET MMessageItems.[name]=?";
                                    commandstring += ",MMessageItems.[type1]='" + item.type + "'";
                                    commandstring += ",MMessageItems.[mid]='" + item.mid + "'";
                                    commandstring += ",MMessageItems.[order1]='" + item.order + "'";
                                    commandstring += ",MMessageItems.[Param1]=?";
                                    commandstring += ",MMessageItems.[Param2]=?";
                                    commandstring += ",MMessageItems.[Param3]=?";
                                    commandstring += ",MMessageItems.[Param4]=?";
                                    commandstring += ",MMessageItems.[Param5]=?";
                                    commandstring += ",MMessageItems.[dt]='" + date + "'";
                                    // The WHERE clause keys on the item's compteur; if no row has
                                    // that value, the update changes nothing and raises no error.
                                    commandstring += " WHERE ((MMessageItems.Compteur)=" + item.compteur + ");";
                                    // Logs the statement text with its ? markers, not the bound
                                    // values.
                                    TVT.AjouteDebug("TVTMessageItemUpdate:" + commandstring);
                                    SqlCeCommand myCommand;

                                    myCommand = new SqlCeCommand(commandstring);
                                    // Bound in the order of the ? markers in the SET list: name
                                    // first, then Param1 to Param5.
                                    myCommand.Parameters.Add("@name", SqlDbType.NVarChar, 255).Value = item.name;
                                    // The update binds Param1 to Param5 with size 4000, as
                                    // every insert path does.
                                    myCommand.Parameters.Add("@Param1", SqlDbType.NVarChar, 4000).Value = item.Param1;
                                    myCommand.Parameters.Add("@Param2", SqlDbType.NVarChar, 4000).Value = item.Param2;
                                    myCommand.Parameters.Add("@Param3", SqlDbType.NVarChar, 4000).Value = item.Param3;
                                    myCommand.Parameters.Add("@Param4", SqlDbType.NVarChar, 4000).Value = item.Param4;
                                    myCommand.Parameters.Add("@Param5", SqlDbType.NVarChar, 4000).Value = item.Param5;
                                    myCommand.Connection = myConnection;
                                    myCommand.ExecuteNonQuery();
                                    // Each command is disposed after use, while the connection
                                    // stays open for the next item.
                                    myCommand.Dispose();

                                }
                            }
                        }
                    }
                    //  items to delete
                    if (dashboard.ldiD!=null) {
                        // Deletions run after all inserts and updates, each as its own statement
                        // keyed by the item's compteur.
                        for (int i=0;i<dashboard.ldiD.Count;i++) {
                            TVTMessageItem item = dashboard.ldiD[i];

                            string commandstring = "DELETE FROM MMessageItems WHERE (((MMessageItems.compteur)=" + item.compteur + "));";
                            SqlCeCommand myCommand2 = new SqlCeCommand(commandstring);
                            myCommand2.Connection = myConnection;
                            myCommand2.ExecuteNonQuery();
                            myCommand2.Dispose();
                        }
                    }

                }
            } catch (Exception e) {
                // Errors are not rethrown, so the caller learns of a failure only through error
                // and the debug log. Statements that already ran stay applied, since no
                // transaction wraps them.
                error = e.Message;
                TVT.AjouteDebug("TVTMessageItemsUpdateAllCE: error:" + error);
            } finally {
                // The connection is closed and disposed here on every path, including when Open
                // itself threw.
                if (myConnection != null) {
                    if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }

            // When tracing is on, the elapsed milliseconds since start are logged under this
            // method's label.
            if (TVT.traceDuration) {
                int duration = (Environment.TickCount & Int32.MaxValue) - start;
                TVT.AjouteDebug("TVTMessageUpdate: duration of SQL: " + duration.ToString() + "ms");
            }

            return out1;
        }

        // delete items
        public void TVTMessageItemDeleteCE(int id) { 
            // Removes the single item row whose Compteur equals id. An id with no matching row
            // deletes nothing and raises no error; failures only set error.
            SqlCeConnection myConnection = null;
            int start = Environment.TickCount & Int32.MaxValue;

            try {
                myConnection = new SqlCeConnection(myConnectionString);
                if (myConnection != null) {
                    myConnection.Open();
                    string commandstring = "DELETE FROM MMessageItems WHERE (((MMessageItems.compteur)=" + id + "));";
                    SqlCeCommand myCommand;

                    myCommand = new SqlCeCommand(commandstring);
                    myCommand.Connection = myConnection;
                    myCommand.ExecuteNonQuery();
                    myCommand.Dispose();
                }
            } catch (Exception e) {
                // Unlike the bulk item save, this path records the failure without writing it to
                // the debug log.
                error = e.Message;
            } finally {
                if (myConnection != null) {
                    if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }

            if (TVT.traceDuration) {
                int duration = (Environment.TickCount & Int32.MaxValue) - start;
                TVT.AjouteDebug("TVTMessageDelete: duration of SQL: " + duration.ToString() + "ms");
            }
        }
        // delete all dashboard items
        public void TVTMessageItemClearCE() { 
            // Empties MMessageItems entirely, for every message and company, not just one
            // message's items.
            SqlCeConnection myConnection = null;
            int start = Environment.TickCount & Int32.MaxValue;

            try {
                myConnection = new SqlCeConnection(myConnectionString);
                if (myConnection != null) {
                    myConnection.Open();
                    string commandstring = "DELETE FROM MMessageItems;";
                    SqlCeCommand myCommand;

                    myCommand = new SqlCeCommand(commandstring);
                    myCommand.Connection = myConnection;
                    myCommand.ExecuteNonQuery();
                    myCommand.Dispose();
                }
            } catch (Exception e) {
                error = e.Message;
            } finally {
                if (myConnection != null) {
                    if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }

            if (TVT.traceDuration) {
                int duration = (Environment.TickCount & Int32.MaxValue) - start;
                TVT.AjouteDebug("TVTMessageItemClearCE: duration of SQL: " + duration.ToString() + "ms");
            }
        }
        // delete all dashboard items
        public void TVTMessageItemDeleteAllCE(TVTMessage dashboard) { 
            // Removes every item row whose dashboard column equals the message's compteur. The
            // message row and any child messages are left in place.
            SqlCeConnection myConnection = null;
            int start = Environment.TickCount & Int32.MaxValue;

            try {
                myConnection = new SqlCeConnection(myConnectionString);
                if (myConnection != null) {
                    myConnection.Open();
                    // dashboard.compteur must already hold the stored key, so this is called after
                    // the message was saved or loaded.
                    string commandstring = "DELETE FROM MMessageItems WHERE (((MMessageItems.dashboard)=" + dashboard.compteur + "));";
                    SqlCeCommand myCommand;

                    myCommand = new SqlCeCommand(commandstring);
                    myCommand.Connection = myConnection;
                    myCommand.ExecuteNonQuery();
                    myCommand.Dispose();
                }
            } catch (Exception e) {
                error = e.Message;
            } finally {
                if (myConnection != null) {
                    if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }

            if (TVT.traceDuration) {
                int duration = (Environment.TickCount & Int32.MaxValue) - start;
                TVT.AjouteDebug("TVTMessageDelete: duration of SQL: " + duration.ToString() + "ms");
            }
        }

        // Add items
        public void TVTMessageItemAddCE(TVTMessageItem user) {
            // Inserts one item without looking at its compteur, then writes the new identity into
            // user.compteur so later updates and deletes can find the row.
            SqlCeConnection myConnection = null;
            int start = Environment.TickCount & Int32.MaxValue;


            try {
                myConnection = new SqlCeConnection(myConnectionString);
                if (myConnection != null) {
                    myConnection.Open();

                    SqlCeCommand myCommand;
                    // Same minute-precision text as the bulk save, so the seconds of dt are
                    // dropped.
                    String date = user.dt.ToString("yyyy-MM-dd HH:mm");

                    string commandstring = "INSERT INTO MMessageItems([dashboard],[type1],[mid],[order1],[name],[Param1],[Param2],[Param3],[Param4],[Param5],[dt]) VALUES (";
                    commandstring += "'" + user.dashboard + "',";
                    commandstring += "'" + user.type + "',";
                    commandstring += "'" + user.mid + "',";
                    commandstring += "'" + user.order + "',";
                    commandstring += "?,";
                    commandstring += "?,";
                    commandstring += "?,";
                    commandstring += "?,";
                    commandstring += "?,";
                    commandstring += "?,";
                    commandstring += "'" + date + "');";
                    myCommand = new SqlCeCommand(commandstring);
                    // Bound in the order of the placeholders: name, then Param1 to Param5.
                    myCommand.Parameters.Add("@name", SqlDbType.NVarChar, 255).Value = user.name;
                    myCommand.Parameters.Add("@Param1", SqlDbType.NVarChar, 4000).Value = user.Param1;
                    myCommand.Parameters.Add("@Param2", SqlDbType.NVarChar, 4000).Value = user.Param2;
                    myCommand.Parameters.Add("@Param3", SqlDbType.NVarChar, 4000).Value = user.Param3;
                    myCommand.Parameters.Add("@Param4", SqlDbType.NVarChar, 4000).Value = user.Param4;
                    myCommand.Parameters.Add("@Param5", SqlDbType.NVarChar, 4000).Value = user.Param5;
                    myCommand.Connection = myConnection;
                    myCommand.ExecuteNonQuery();
                    commandstring = "Select @@Identity";
                    myCommand.CommandText = commandstring;
                    // If the insert threw, this line is not reached and user.compteur keeps its
                    // previous value.
                    user.compteur = Convert.ToInt32(myCommand.ExecuteScalar());
                    myCommand.Dispose();
                }
            } catch (Exception e) {
                error = e.Message;
            } finally {
                if (myConnection != null) {
                    if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }

            if (TVT.traceDuration) {
                int duration = (Environment.TickCount & Int32.MaxValue) - start;
                TVT.AjouteDebug("TVTMessageAdd: duration of SQL: " + duration.ToString() + "ms");
            }
        }

        // Add items for dashboard
        public void TVTMessageItemAddAllCE(TVTMessage dashboard) {
            // Inserts every item of ldi as a new row whatever its compteur, overwriting each
            // compteur with the new identity. Unlike the bulk save, it never updates existing
            // rows.
            SqlCeConnection myConnection = null;
            int start = Environment.TickCount & Int32.MaxValue;

            try {
                myConnection = new SqlCeConnection(myConnectionString);
                if (myConnection != null) {
                    myConnection.Open();

                    SqlCeCommand myCommand;

                    // ldi must be non-null here; a null list throws, and the catch below turns
                    // that into an error message with nothing inserted.
                    for (int i=0;i<dashboard.ldi.Count;i++) {
                        TVTMessageItem item = dashboard.ldi[i];

                        String date = item.dt.ToString("yyyy-MM-dd HH:mm");

                        string commandstring = "INSERT INTO MMessageItems([dashboard],[type1],[mid],[order1],[name],[Param1],[Param2],[Param3],[Param4],[Param5],[dt]) VALUES (";
                        commandstring += "'" + item.dashboard + "',";
                        commandstring += "'" + item.type + "',";
                        commandstring += "'" + item.mid + "',";
                        commandstring += "'" + item.order + "',";
                        commandstring += "?,";
                        commandstring += "?,";
                        commandstring += "?,";
                        commandstring += "?,";
                        commandstring += "?,";
                        commandstring += "?,";
                        commandstring += "'" + date + "');";
                        myCommand = new SqlCeCommand(commandstring);
                        myCommand.Parameters.Add("@name", SqlDbType.NVarChar, 255).Value = item.name;
                        myCommand.Parameters.Add("@Param1", SqlDbType.NVarChar, 4000).Value = item.Param1;
                        myCommand.Parameters.Add("@Param2", SqlDbType.NVarChar, 4000).Value = item.Param2;
                        myCommand.Parameters.Add("@Param3", SqlDbType.NVarChar, 4000).Value = item.Param3;
                        myCommand.Parameters.Add("@Param4", SqlDbType.NVarChar, 4000).Value = item.Param4;
                        myCommand.Parameters.Add("@Param5", SqlDbType.NVarChar, 4000).Value = item.Param5;
                        myCommand.Connection = myConnection;
                        myCommand.ExecuteNonQuery();
                        commandstring = "Select @@Identity";
                        myCommand.CommandText = commandstring;
                        // Each item gets its identity right after its own insert. If a later item
                        // fails, earlier items keep their new rows and compteur values.
                        item.compteur = Convert.ToInt32(myCommand.ExecuteScalar());
                        myCommand.Dispose();
                    }
                }
            } catch (Exception e) {
                error = e.Message;
            } finally {
                if (myConnection != null) {
                    if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }

            if (TVT.traceDuration) {
                int duration = (Environment.TickCount & Int32.MaxValue) - start;
                TVT.AjouteDebug("TVTMessageAdd: duration of SQL: " + duration.ToString() + "ms");
            }
        }
        /// <summary>
        /// Loads all messages of one company ordered by name. If the company has none, it creates a
        /// root row named Master Level with level 0 and dirType 1 and returns that row. Reading
        /// uses the read connection string; only the root creation opens a second, writable
        /// connection. On failure the list holds whatever was read before the exception.
        /// </summary>
        public List<TVTMessage> getTVTMessageListCE(int company_ID) {
            List<TVTMessage> out1 = new List<TVTMessage>();
            SqlCeConnection myConnection = null;
            int start = Environment.TickCount & Int32.MaxValue;

            try {
                myConnection = new SqlCeConnection(myConnectionStringRead);
                if (myConnection != null) {
                    myConnection.Open();
                    // SELECT * is read by ordinal below, so the code depends on the table's column
                    // order: Compteur, company_ID, name, Bdds, level, Param1 to Param5, then
                    // dirType.
                    string commandstring = "SELECT * FROM MMessages WHERE ((MMessages.company_ID)=" + company_ID + ") ORDER BY MMessages.name;";
                    SqlCeCommand myCommand;

                    myCommand = new SqlCeCommand(commandstring);
                    myCommand.Connection = myConnection;
                    SqlCeDataReader myReader = myCommand.ExecuteReader();

                    while (myReader.Read()) {
                        TVTMessage item = new TVTMessage();

                        // Each column is assigned only when it is not NULL, so NULL fields keep
                        // the defaults of a new TVTMessage.
                        if (!myReader.IsDBNull(0)) item.compteur = myReader.GetInt32(0);
                        if (!myReader.IsDBNull(1)) item.company_ID = myReader.GetInt32(1);
                        if (!myReader.IsDBNull(2)) item.name = myReader.GetString(2);
                        if (!myReader.IsDBNull(3)) item.Bdds = myReader.GetString(3);
                        if (!myReader.IsDBNull(4)) item.level = myReader.GetInt32(4);
                        if (!myReader.IsDBNull(5)) item.Param1 = myReader.GetString(5);
                        if (!myReader.IsDBNull(6)) item.Param2 = myReader.GetString(6);
                        if (!myReader.IsDBNull(7)) item.Param3 = myReader.GetString(7);
                        if (!myReader.IsDBNull(8)) item.Param4 = myReader.GetString(8);
                        if (!myReader.IsDBNull(9)) item.Param5 = myReader.GetString(9);
                        if (!myReader.IsDBNull(10)) item.dirType = myReader.GetInt32(10);

                        out1.Add(item);
                    }
                    // The reader is closed before the connection is closed or replaced for the
                    // insert.
                    myReader.Close();
                    myReader.Dispose();

                    // An empty result means the company has no root yet. The read connection is
                    // closed before a writable one is opened for the insert.
                    if (out1.Count == 0) {
                        // no master level in DB
                        if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
                        myConnection.Dispose();

                        // Reassigning myConnection hands the new connection to the finally block,
                        // which closes it; the first connection was already disposed just above.
                        myConnection = new SqlCeConnection(myConnectionString);
                        if (myConnection != null) {
                            myConnection.Open();

                            // level 0 and dirType 1 make this the root: the recursive delete looks
                            // for children whose level equals a row's Compteur, and only walks
                            // children when dirType is 1.
                            commandstring = "INSERT INTO MMessages([name],[level],[dirType],[company_ID]) VALUES (";
                            commandstring += "?,";
                            commandstring += "'" + "0" + "',";
                            commandstring += "'" + "1" + "',";
                            commandstring += "'" + company_ID + "');";
                            myCommand = new SqlCeCommand(commandstring);

                            // The name is the only placeholder here; level, dirType and company_ID
                            // are quoted literals in the SQL text.
                            myCommand.Parameters.Add("@name", SqlDbType.NVarChar, 50).Value = "Master Level";
                            myCommand.Connection = myConnection;
                            myCommand.ExecuteNonQuery();

                            commandstring = "Select @@Identity";
                            myCommand.CommandText = commandstring;
                            // The returned object is built from the same constants rather than
                            // read back, so Bdds and Param1 to Param5 stay at their defaults.
                            TVTMessage user = new TVTMessage();

                            user.compteur = Convert.ToInt32(myCommand.ExecuteScalar());
                            user.level = 0;
                            user.dirType = 1;
                            user.name = "Master Level";
                            user.company_ID = company_ID;
                            out1.Add(user);

                            myCommand.Dispose();

                        }

                    }
                }

            } catch (Exception e) {
                error = e.Message;
                TVT.AjouteDebug("getTVTMessageListCE: error:" + error);

            } finally {
                if (myConnection != null) {
                    if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }

            if (TVT.traceDuration) {
                int duration = (Environment.TickCount & Int32.MaxValue) - start;
                TVT.AjouteDebug("getTVTMessageList: duration of SQL: " + duration.ToString() + "ms");
            }

            return out1;
        }

        /// <summary>
        /// Rewrites the stored fields of one message by its compteur, leaving company_ID unchanged.
        /// name, Bdds and Param1 to Param5 are bound through placeholders, while level and dirType
        /// are quoted into the SQL text.
        /// </summary>
        public void TVTMessageUpdateCE(TVTMessage user) {
            SqlCeConnection myConnection = null;
            int start = Environment.TickCount & Int32.MaxValue;

            try {
                myConnection = new SqlCeConnection(myConnectionString);
                if (myConnection != null) {
                    myConnection.Open();

                    string commandstring = "UPDATE MMessages SET MMessages.[name]=?,MMessages.[Bdds]=?";
                    commandstring += ",MMessages.[Level]='" + user.level + "'";
                    commandstring += ",MMessages.[dirType]='" + user.dirType + "'";
                    commandstring += ",MMessages.[Param1]=?";
                    commandstring += ",MMessages.[Param2]=?";
                    commandstring += ",MMessages.[Param3]=?";
                    commandstring += ",MMessages.[Param4]=?";
                    commandstring += ",MMessages.[Param5]=?";
                    commandstring += " WHERE ((MMessages.Compteur)=" + user.compteur + ");";

                    // The logged text shows the placeholders, not the bound values.
                    TVT.AjouteDebug("TVTMessageUpdate:" + commandstring);

                    SqlCeCommand myCommand;

                    myCommand = new SqlCeCommand(commandstring);
                    // Binding order must match the ? markers: name, Bdds, then Param1 to Param5.
                    myCommand.Parameters.Add("@name", SqlDbType.NVarChar, 255).Value = user.name;
                    myCommand.Parameters.Add("@Bdds", SqlDbType.NVarChar, 255).Value = user.Bdds;
                    myCommand.Parameters.Add("@Param1", SqlDbType.NVarChar, 4000).Value = user.Param1;
                    myCommand.Parameters.Add("@Param2", SqlDbType.NVarChar, 4000).Value = user.Param2;
                    myCommand.Parameters.Add("@Param3", SqlDbType.NVarChar, 4000).Value = user.Param3;
                    myCommand.Parameters.Add("@Param4", SqlDbType.NVarChar, 4000).Value = user.Param4;
                    myCommand.Parameters.Add("@Param5", SqlDbType.NVarChar, 4000).Value = user.Param5;
                    myCommand.Connection = myConnection;
                    myCommand.ExecuteNonQuery();
                    myCommand.Dispose();
                }
            } catch (Exception e) {
                error = e.Message;
            } finally {
                if (myConnection != null) {
                    if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }

            if (TVT.traceDuration) {
                int duration = (Environment.TickCount & Int32.MaxValue) - start;
                TVT.AjouteDebug("TVTMessageUpdate: duration of SQL: " + duration.ToString() + "ms");
            }
        }

        /// <summary>
        /// Deletes a message and its items, and when dirType is 1 also all its descendants, on a
        /// connection the caller has already opened and will close. Children are the MMessages rows
        /// whose level equals id. Their ids are gathered first and each is deleted recursively
        /// before this row's items and the row itself. For example, deleting 5 with children 7 and
        /// 9, where 7 has child 12, removes 12, then 7, then 9, and finally 5, each with its items.
        /// Exceptions are not caught here.
        /// </summary>
        public void TVTMessageDelete1CE(ref SqlCeConnection myConnection, int id, int dirType) {
            string commandstring;
            SqlCeCommand myCommand;

            if (dirType == 1) {
                // delete dashboard

                // list all elements of the dashboards to erase recurcively
                List<int> list = new List<int>();
                // Children are found by level = id, which is why a message's level must hold its
                // parent's Compteur.
                commandstring = "SELECT * FROM MMessages WHERE ((MMessages.level)=" + id + ");";
                myCommand = new SqlCeCommand(commandstring);
                myCommand.Connection = myConnection;
                SqlCeDataReader myReader = myCommand.ExecuteReader();
                while (myReader.Read()) {
                    int id1 = 0;
                    if (!myReader.IsDBNull(0)) id1 = myReader.GetInt32(0);

                    // A NULL or zero Compteur is skipped, so id 0 is never recursed into.
                    if (id1 != 0) list.Add(id1);
                }
                // The reader is closed before any recursive call, so no reader stays open while
                // nested commands run on the same connection.
                myReader.Close();
                myReader.Dispose();

                // dirType is passed on unchanged, so every descendant is treated as dirType 1 and
                // searched for children of its own, whatever its stored dirType.
                for (int i = 0; i < list.Count; i++) {
                    // recursive call
                    TVTMessageDelete1CE(ref myConnection, list[i], dirType);
                }
            }

            // delete items
            commandstring = "DELETE FROM MMessageItems WHERE (((MMessageItems.dashboard)=" + id + "));";
            // A row's items are removed before the row itself, and only after all of its
            // descendants are gone.
            myCommand = new SqlCeCommand(commandstring);
            myCommand.Connection = myConnection;
            myCommand.ExecuteNonQuery();
            myCommand.Dispose();


            // delete element
            commandstring = "DELETE FROM MMessages WHERE (((MMessages.Compteur)=" + id + "));";
            // Last step at each level: the MMessages row is deleted by its Compteur.
            myCommand = new SqlCeCommand(commandstring);
            myCommand.Connection = myConnection;
            myCommand.ExecuteNonQuery();
            myCommand.Dispose();
        }
        /// <summary>
        /// Opens one connection for the whole recursive delete and turns an exception from any
        /// depth into error. Rows deleted before the failure stay deleted, since no transaction
        /// wraps the steps.
        /// </summary>
        public void TVTMessageDeleteCE(int id , int dirType) {
            SqlCeConnection myConnection = null;
            int start = Environment.TickCount & Int32.MaxValue;


            try {
                myConnection = new SqlCeConnection(myConnectionString);
                if (myConnection != null) {
                    myConnection.Open();

                    TVTMessageDelete1CE(ref myConnection, id, dirType);

                }
            } catch (Exception e) {
                error = e.Message;
            } finally {
                if (myConnection != null) {
                    if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }

            if (TVT.traceDuration) {
                int duration = (Environment.TickCount & Int32.MaxValue) - start;
                TVT.AjouteDebug("TVTMessageDelete: duration of SQL: " + duration.ToString() + "ms");
            }
        }

        /// <summary>
        /// Inserts a new message under the company_ID argument rather than user.company_ID, which
        /// is left unchanged, and writes the new identity into user.compteur. The first two
        /// placeholders take name and Bdds, and the last five take Param1 to Param5; company_ID,
        /// level and dirType are quoted literals.
        /// </summary>
        public void TVTMessageAddCE(TVTMessage user,int company_ID) {
            SqlCeConnection myConnection = null;
            int start = Environment.TickCount & Int32.MaxValue;


            try {
                myConnection = new SqlCeConnection(myConnectionString);
                if (myConnection != null) {
                    myConnection.Open();

                    string commandstring = "INSERT INTO MMessages([company_ID],[name],[Bdds],[Level],[dirType],[Param1],[Param2],[Param3],[Param4],[Param5]) VALUES (";
                    commandstring += "'" + company_ID + "',";
                    commandstring += "?,";
                    commandstring += "?,";
                    commandstring += "'" + user.level + "',";
                    commandstring += "'" + user.dirType + "',";
                    commandstring += "?,";
                    commandstring += "?,";
                    commandstring += "?,";
                    commandstring += "?,";
                    commandstring += "?);";

                    SqlCeCommand myCommand;

                    myCommand = new SqlCeCommand(commandstring);
                    myCommand.Parameters.Add("@name", SqlDbType.NVarChar, 255).Value = user.name;
                    myCommand.Parameters.Add("@Bdds", SqlDbType.NVarChar, 255).Value = user.Bdds;
                    myCommand.Parameters.Add("@Param1", SqlDbType.NVarChar, 4000).Value = user.Param1;
                    myCommand.Parameters.Add("@Param2", SqlDbType.NVarChar, 4000).Value = user.Param2;
                    myCommand.Parameters.Add("@Param3", SqlDbType.NVarChar, 4000).Value = user.Param3;
                    myCommand.Parameters.Add("@Param4", SqlDbType.NVarChar, 4000).Value = user.Param4;
                    myCommand.Parameters.Add("@Param5", SqlDbType.NVarChar, 4000).Value = user.Param5;
                    myCommand.Connection = myConnection;
                    myCommand.ExecuteNonQuery();
                    commandstring = "Select @@Identity";
                    myCommand.CommandText = commandstring;
                    // The identity must be read on this same open connection, before finally
                    // closes it.
                    user.compteur = Convert.ToInt32(myCommand.ExecuteScalar());
                    myCommand.Dispose();
                }
            } catch (Exception e) {
                error = e.Message;
            } finally {
                if (myConnection != null) {
                    if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }

            if (TVT.traceDuration) {
                int duration = (Environment.TickCount & Int32.MaxValue) - start;
                TVT.AjouteDebug("TVTMessageAdd: duration of SQL: " + duration.ToString() + "ms");
            }
        }
    }
}

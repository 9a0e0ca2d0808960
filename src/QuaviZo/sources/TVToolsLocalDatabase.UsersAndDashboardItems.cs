/*
 * Reads and writes the users and ApplicationItems tables of a SQL Server Compact database as part
 * of the shared TVToolsLocalDatabase class. Every method follows one pattern: open a fresh
 * SqlCeConnection, run one or more commands, store any exception message in the error field
 * instead of throwing, then close and dispose the connection in finally. After that, each method
 * logs the elapsed milliseconds through TVT.AjouteDebug when TVT.traceDuration is set. Inserts
 * read the new row number back with Select @@Identity on the same connection and write it into the
 * passed object's Compteur or compteur field, so callers see the id once the call returns.
 * TVTDashboardItemsUpdateAllCE inserts, updates and deletes in one pass over a TVTDashboard's ldi
 * and ldiD lists.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using QuaviZo.sources;
using System.Data.SqlServerCe;

namespace QuaviZo.sources
{
    /*
    /  this class hold several function mimic those in TVTool to access database from server side
    / 
    */
    public partial class TVToolsLocalDatabase
    {
        /// <summary>
        /// delete a user in user table with given number. - Compact Edition
        /// </summary>
        /// <param name="id"></param>
        public void TVTUserDeleteCE(int id)
        {
            // Declared outside the try so the finally block can close and dispose whatever
            // connection was created, even when Open or a command throws.
            System.Data.SqlServerCe.SqlCeConnection myConnection = null;
            // Masking with Int32.MaxValue clears the sign bit, so the start tick lies in
            // 0..Int32.MaxValue; the end tick gets the same mask before the subtraction.
            int startingTickCount = Environment.TickCount & Int32.MaxValue;
            try
            {
                // Each call builds its own connection from myConnectionString; no connection is
                // kept between calls in this file.
                myConnection = new SqlCeConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();
                    // Passes the opened connection by ref together with the id; the finally block
                    // then closes and disposes whatever connection myConnection refers to after
                    // this call.
                    TVTUserDelete1CE(ref myConnection, id);
                }
            }
            catch (Exception error2)
            {
                // Failures are not rethrown: the caller learns of them only by reading this.error,
                // and these methods never clear it on success.
                this.error = error2.Message;
            }
            finally
            {
                if (myConnection != null)
                {
                    // Close runs only if the connection reached the Open state; Dispose runs
                    // either way.
                    if (myConnection.State == System.Data.ConnectionState.Open)
                        myConnection.Close();
                    myConnection.Dispose();
                }
            }
            // Taken after finally, so the logged duration covers opening, the SQL work and
            // closing.
            if (TVT.traceDuration == true)
            {
                // For example, a start of 1000 and an end of 1250 logs 250ms.
                int compare = (Environment.TickCount & Int32.MaxValue) - startingTickCount;
                TVT.AjouteDebug("TVTUserDelete: duration of SQL: " + compare.ToString() + "ms");
            }
        }

        /// <summary>
        /// add a user in user table with given number. - Compact Edition
        /// </summary>
        /// <param name="user"></param>
        /// <param name="company_ID"></param>
        public void TVTUserAddCE(TVTUser user, int company_ID)
        {
            // Same connection, error and timing pattern as TVTUserDeleteCE, with an insert
            // followed by an identity read in between.
            System.Data.SqlServerCe.SqlCeConnection myConnection = null;
            int startingTickCount = Environment.TickCount & Int32.MaxValue;
            try
            {
                myConnection = new SqlCeConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();
                    // add an entry to users table

                    String SQLcmd = "INSERT INTO users([Name],[Password],[Groupe],[email],[info],[company_ID],[flag],[startingLevel],[rightString],[startingLevelDesigns],[startingLevelCommands],[startingLevelVideos],[startingLevelGroups],[startingLevelDashboard],[startingLevelMessage],[startingLevelTemplates],[startingLevelDatabase],[startingLevelMD],[startingLevelTemplates1],[startingLevelTemplates1b],[Admin],[dashboardNum],[referencedUser],[bookingConfigurationNum],[headLevelDesigns],[headLevelVideos],[headLevelTemplates],[headLevelDatabase],[headLevelTemplates1b],[headLevel]) VALUES (";
                    // The column list holds thirty columns, and the VALUES list must match it one
                    // for one. Each ? is a positional marker filled from the Parameters collection
                    // in the order parameters are added, so adding, removing or reordering a
                    // column means changing the column list, this marker list and the Add calls
                    // below together.
                    SQLcmd += "?,";//[Name]
                    SQLcmd += "?,";//[Password]
                    SQLcmd += "?,";//Groupe
                    SQLcmd += "?,";//email
                    SQLcmd += "?,";//info
                    // company_ID is written into the text as a quoted literal, e.g. 12 becomes
                    // '12', so it takes no marker and has no Add call; the markers after it line
                    // up with @flag onward, giving twenty-nine markers and twenty-nine parameters.
                    SQLcmd += "'" + company_ID + "',";
                    SQLcmd += "?,";//flag
                    SQLcmd += "?,";//startingLevel
                    SQLcmd += "?,";//rightString
                    SQLcmd += "?,";//startingLevelDesigns
                    SQLcmd += "?,";//startingLevelCommands
                    SQLcmd += "?,";//startingLevelVideos
                    SQLcmd += "?,";//startingLevelGroups
                    SQLcmd += "?,";//startingLevelDashboard
                    SQLcmd += "?,";//startingLevelMessage
                    SQLcmd += "?,";//startingLevelTemplates
                    SQLcmd += "?,";//startingLevelDatabase
                    SQLcmd += "?,";//startingLevelMD
                    SQLcmd += "?,";//startingLevelTemplates1
                    SQLcmd += "?,";//startingLevelTemplates1b
                    SQLcmd += "?,";//Admin
                    SQLcmd += "?,";//dashboardNum
                    SQLcmd += "?,";//referencedUser
                    SQLcmd += "?,";//bookingConfigurationNum
                    SQLcmd += "?,";//headLevelDesigns
                    SQLcmd += "?,";//headLevelVideos
                    SQLcmd += "?,";//headLevelTemplates
                    SQLcmd += "?,";//headLevelDatabase
                    SQLcmd += "?,";//headLevelTemplates1b
                    SQLcmd += "?);";//headLevel
                    // Runs before the null check below, so a null name is logged as an empty
                    // suffix.
                    TVT.AjouteDebug("TVTUserAdd:" + user.Name);

                    // The empty strings are written into the passed object itself, so the caller's
                    // user keeps them after the call.
                    if (user.Name == null) user.Name = "";
                    if (user.Password == null) user.Password = "";

                    SqlCeCommand command = new SqlCeCommand(SQLcmd);
                    // The parameter names are only labels; binding follows the order of the ?
                    // markers, so this Add sequence must stay Name, Password, Groupe, email, info,
                    // flag and so on, as in the column list.
                    command.Parameters.Add("@Name", System.Data.SqlDbType.NVarChar, 50).Value = user.Name;
                    command.Parameters.Add("@Password", System.Data.SqlDbType.NVarChar, 50).Value = user.Password;
                    // Where a field is null, ?? puts in an empty string so that no parameter
                    // carries a null value; AddWithValue takes its database type from the value
                    // given.
                    command.Parameters.AddWithValue("@Groupe", (object)user.Groupe ?? "");
                    command.Parameters.Add("@email", System.Data.SqlDbType.NVarChar, 50).Value = (object)user.email ?? "";
                    command.Parameters.Add("@info", System.Data.SqlDbType.NVarChar, 512).Value = (object)user.info ?? "";
                    command.Parameters.AddWithValue("@flag", (object)user.flag ?? "");
                    command.Parameters.AddWithValue("@startingLevel", (object)user.startingLevel ?? "");
                    // A null or empty rightString is sent as an empty NVarChar of size 50.
                    if ((user.rightString == null) || (user.rightString == ""))
                        command.Parameters.Add("@rightString", System.Data.SqlDbType.NVarChar, 50).Value = "";
                    else
                    {
                        // The declared size grows with the text: a 20-character string gives len
                        // 21 and a size of 42, so the parameter is never declared shorter than the
                        // string.
                        int len = user.rightString.Length;
                        len = len + 1;
                        command.Parameters.Add("@rightString", System.Data.SqlDbType.NVarChar, len * 2).Value = user.rightString;
                    }
                    command.Parameters.AddWithValue("@startingLevelDesigns", (object)user.startingLevelDesigns ?? "");
                    command.Parameters.AddWithValue("@startingLevelCommands", (object)user.startingLevelCommands ?? "");
                    command.Parameters.AddWithValue("@startingLevelVideos", (object)user.startingLevelVideos ?? "");
                    command.Parameters.AddWithValue("@startingLevelGroups", (object)user.startingLevelGroups ?? "");
                    command.Parameters.AddWithValue("@startingLevelDashboard", (object)user.startingLevelDashboard ?? "");
                    command.Parameters.AddWithValue("@startingLevelMessage", (object)user.startingLevelMessage ?? "");
                    command.Parameters.AddWithValue("@startingLevelTemplates", (object)user.startingLevelTemplates ?? "");
                    command.Parameters.AddWithValue("@startingLevelDatabase", (object)user.startingLevelDatabase ?? "");
                    command.Parameters.AddWithValue("@startingLevelMD", (object)user.startingLevelMD ?? "");
                    command.Parameters.Add("@startingLevelTemplates1", System.Data.SqlDbType.NVarChar, 255).Value = (object)user.startingLevelTemplates1 ?? "";
                    command.Parameters.AddWithValue("@startingLevelTemplates1b", (object)user.startingLevelTemplates1b ?? "");
                    command.Parameters.AddWithValue("@Admin", (object)user.Admin ?? "");
                    command.Parameters.AddWithValue("@dashboardNum", (object)user.dashboardNum ?? "");
                    command.Parameters.AddWithValue("@referencedUser", (object)user.referencedUser ?? "");
                    command.Parameters.AddWithValue("@bookingConfigurationNum", (object)user.bookingConfigurationNum ?? "");
                    command.Parameters.AddWithValue("@headLevelDesigns", (object)user.headLevelDesigns ?? "");
                    command.Parameters.AddWithValue("@headLevelVideos", (object)user.headLevelVideos ?? "");
                    command.Parameters.AddWithValue("@headLevelTemplates", (object)user.headLevelTemplates ?? "");
                    command.Parameters.AddWithValue("@headLevelDatabase", (object)user.headLevelDatabase ?? "");
                    command.Parameters.AddWithValue("@headLevelTemplates1b", (object)user.headLevelTemplates1b ?? "");
                    command.Parameters.AddWithValue("@headLevel", (object)user.headLevel ?? "");

                    // get the compteur of the new entry
                    command.Connection = myConnection;
                    // The insert must run before Select @@Identity on this same open connection,
                    // because @@Identity returns the last identity value generated in that
                    // session; reading it after closing, or on another connection, would not give
                    // this row's number.
                    command.ExecuteNonQuery();

                    // Reuses the command with new text; ExecuteScalar returns the identity as an
                    // object, and Convert.ToInt32 turns it into the new Compteur stored on user.
                    SQLcmd = @"Select @@Identity";
                    command.CommandText = SQLcmd;
                    user.Compteur = Convert.ToInt32(command.ExecuteScalar());

                    command.Dispose();
                }
            }
            catch (Exception error1)
            {
                // If the failure happens after the insert but before the identity read, the row
                // stays in the table while user.Compteur keeps its previous value.
                this.error = error1.Message;
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == System.Data.ConnectionState.Open)
                        myConnection.Close();
                    myConnection.Dispose();
                }
            }
            if (TVT.traceDuration == true)
            {
                int compare = (Environment.TickCount & Int32.MaxValue) - startingTickCount;
                TVT.AjouteDebug("TVTUserAdd: duration of SQL: " + compare.ToString() + "ms");
            }
        }


        /// <summary>
        /// get a dashboard item list order by order field from table ApplicationItems. - Compact Edition
        /// </summary>
        public List<TVTDashboardItem> getTVTDashboardItemListCE(int dashboard)
        {
            // Created before the try so the method always returns a list: it is empty when no rows
            // match or opening fails, and partial if an error stops the read loop midway.
            List<TVTDashboardItem> dil = new List<TVTDashboardItem>();

            System.Data.SqlServerCe.SqlCeConnection myConnection = null;
            int startingTickCount = Environment.TickCount & Int32.MaxValue;
            try
            {
                // Reads use myConnectionStringRead, while every write in this file uses
                // myConnectionString.
                myConnection = new SqlCeConnection(myConnectionStringRead);
                if (myConnection != null)
                {
                    myConnection.Open();
                    // dashboard is spliced in as an int; e.g. 5 yields WHERE
                    // ((ApplicationItems.dashboard)=5) ORDER BY ApplicationItems.order1, so the
                    // list comes back sorted by the order1 column.
                    string SQLcmd = "SELECT * FROM ApplicationItems WHERE ((ApplicationItems.dashboard)=" + dashboard + ") ORDER BY ApplicationItems.order1;";
                    SqlCeCommand command = new SqlCeCommand(SQLcmd);
                    command.Connection = myConnection;
                    SqlCeDataReader reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        // Columns are read by position, so this mapping depends on SELECT *
                        // returning five integer columns mapped to compteur, dashboard, type, mid
                        // and order, followed by the string columns name and Param1 to Param5; any
                        // change to the table's column order shifts every field.
                        TVTDashboardItem d = new TVTDashboardItem();

                        // A NULL column is skipped, which leaves that field at whatever value a
                        // new TVTDashboardItem starts with.
                        if (!reader.IsDBNull(0)) d.compteur = reader.GetInt32(0);
                        if (!reader.IsDBNull(1)) d.dashboard = reader.GetInt32(1);
                        if (!reader.IsDBNull(2)) d.type = reader.GetInt32(2);
                        if (!reader.IsDBNull(3)) d.mid = reader.GetInt32(3);
                        if (!reader.IsDBNull(4)) d.order = reader.GetInt32(4);
                        if (!reader.IsDBNull(5)) d.name = reader.GetString(5);
                        if (!reader.IsDBNull(6)) d.Param1 = reader.GetString(6);
                        if (!reader.IsDBNull(7)) d.Param2 = reader.GetString(7);
                        if (!reader.IsDBNull(8)) d.Param3 = reader.GetString(8);
                        if (!reader.IsDBNull(9)) d.Param4 = reader.GetString(9);
                        if (!reader.IsDBNull(10)) d.Param5 = reader.GetString(10);

                        dil.Add(d);
                    }
                    // The reader is closed here, before finally closes the connection; an
                    // exception during the loop skips this and goes straight to the catch.
                    reader.Close();
                    reader.Dispose();
                }
            }
            catch (Exception error1)
            {
                this.error = error1.Message;
                // Unlike the user methods, this also logs the error, but the partial list is still
                // returned as if the call had succeeded.
                TVT.AjouteDebug("getTVTDashboardList: error=" + this.error);
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == System.Data.ConnectionState.Open)
                        myConnection.Close();
                    myConnection.Dispose();
                }
            }

            if (TVT.traceDuration == true)
            {
                int compare = (Environment.TickCount & Int32.MaxValue) - startingTickCount;
                TVT.AjouteDebug("getTVTDashboardList: duration of SQL: " + compare.ToString() + "ms");
            }
            // Callers cannot tell an empty result from a failed read except by checking
            // this.error.
            return (dil);
        }

        /// <summary>
        /// update a dashboard item identified by compteur in table ApplicationItems with parameters given by a TVTDashboardItem structure - Compact Edition
        /// </summary>
        /// <param name="user"></param>
        public void TVTDashboardItemsUpdateCE(TVTDashboardItem user)
        {
            System.Data.SqlServerCe.SqlCeConnection myConnection = null;
            int startingTickCount = Environment.TickCount & Int32.MaxValue;
            try
            {
                myConnection = new SqlCeConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();
                    // name and Param1 to Param5 are filled through markers, while type, mid and
                    // order are spliced in as quoted literals; e.g. type 2, mid 14 and order 3
                    // produce [type1]='2',[mid]='14',[order1]='3'.
                    String SQLcmd = "UPDATE ApplicationItems SET ApplicationItems.[name]=?";
                    SQLcmd += ",ApplicationItems.[type1]='" + user.type + "'";
                    SQLcmd += ",ApplicationItems.[mid]='" + user.mid + "'";
                    SQLcmd += ",ApplicationItems.[order1]='" + user.order + "'";
                    SQLcmd += ",ApplicationItems.[Param1]=?";
                    SQLcmd += ",ApplicationItems.[Param2]=?";
                    SQLcmd += ",ApplicationItems.[Param3]=?";
                    SQLcmd += ",ApplicationItems.[Param4]=?";
                    SQLcmd += ",ApplicationItems.[Param5]=?";
                    // compteur selects the row, so only that row changes; a number that matches no
                    // row updates nothing and raises no error.
                    SQLcmd += " WHERE ((ApplicationItems.Compteur)=" + user.compteur + ");";
                    // The logged text still shows the ? markers, not the name or Param values.
                    TVT.AjouteDebug("TVTDashboardItemUpdate:" + SQLcmd);

                    SqlCeCommand command = new SqlCeCommand(SQLcmd);
                    // The Add order must be name, then Param1 through Param5, to match the order
                    // of the markers in the SET list.
                    command.Parameters.Add("@name", System.Data.SqlDbType.NVarChar, 255).Value = user.name; 
                    command.Parameters.Add("@Param1", System.Data.SqlDbType.NVarChar,4000).Value = user.Param1; 
                    command.Parameters.Add("@Param2", System.Data.SqlDbType.NVarChar,4000).Value = user.Param2; 
                    command.Parameters.Add("@Param3", System.Data.SqlDbType.NVarChar,4000).Value = user.Param3; 
                    command.Parameters.Add("@Param4", System.Data.SqlDbType.NVarChar,4000).Value = user.Param4; 
                    command.Parameters.Add("@Param5", System.Data.SqlDbType.NVarChar,4000).Value = user.Param5;
                    command.Connection = myConnection;
                    command.ExecuteNonQuery();
                    command.Dispose();
                }
            }
            catch (Exception error1)
            {
                this.error = error1.Message;
                TVT.AjouteDebug("TVTDashboardUpdate error:" + this.error);
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == System.Data.ConnectionState.Open)
                        myConnection.Close();
                    myConnection.Dispose();
                }
            }
            if (TVT.traceDuration == true)
            {
                int compare = (Environment.TickCount & Int32.MaxValue) - startingTickCount;
                TVT.AjouteDebug("TVTDashboardUpdate: duration of SQL: " + compare.ToString() + "ms");
            }
        }

        /// <summary>
        /// add, update and delete all dashboard items of a dashboard in table ApplicationItems - Compact Edition
        /// </summary>
        /// <param name="dashboard"></param>
        public bool TVTDashboardItemsUpdateAllCE(TVTDashboard dashboard)
        {
            System.Data.SqlServerCe.SqlCeConnection myConnection = null;
            int startingTickCount = Environment.TickCount & Int32.MaxValue;
            // Becomes true only when at least one new row is inserted; updates and deletions alone
            // leave it false. It is returned even after an error, so an insert that finished
            // before a later failure still reports true.
            bool changedNeedUIDrefresh = false;
            try
            {
                myConnection = new SqlCeConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();
                    // A null or empty ldi skips straight to the deletions.
                    if ((dashboard.ldi != null)&&(dashboard.ldi.Count>0))
                    {
                        for(int i=0;i<dashboard.ldi.Count;i++)
                        {
                            TVTDashboardItem user = dashboard.ldi[i];
                            // compteur 0 marks an item that is not yet in the table; any other
                            // value is taken as an existing row number to update.
                            if(user.compteur==0)
                            {
                                // add item
                                String SQLcmd = "INSERT INTO ApplicationItems([dashboard],[type1],[mid],[order1],[name],[Param1],[Param2],[Param3],[Param4],[Param5]) VALUES (";
                                // dashboard, type, mid and order go in as quoted literals; e.g.
                                // dashboard 3, type 1, mid 7, order 2 gives VALUES
                                // ('3','1','7','2',?,?,?,?,?,?), and the six markers are filled by
                                // name, Param1 to Param5 in that order.
                                SQLcmd += "'" + user.dashboard + "',";
                                SQLcmd += "'" + user.type + "',";
                                SQLcmd += "'" + user.mid + "',";
                                SQLcmd += "'" + user.order + "',";
                                SQLcmd += "?,";
                                SQLcmd += "?,";
                                SQLcmd += "?,";
                                SQLcmd += "?,";
                                SQLcmd += "?,";
                                SQLcmd += "?);";
                                SqlCeCommand command = new SqlCeCommand(SQLcmd);
                                command.Parameters.Add("@name", System.Data.SqlDbType.NVarChar, 255).Value = user.name;
                                command.Parameters.Add("@Param1", System.Data.SqlDbType.NVarChar,4000).Value = user.Param1; 
                                command.Parameters.Add("@Param2", System.Data.SqlDbType.NVarChar,4000).Value = user.Param2; 
                                command.Parameters.Add("@Param3", System.Data.SqlDbType.NVarChar,4000).Value = user.Param3; 
                                command.Parameters.Add("@Param4", System.Data.SqlDbType.NVarChar,4000).Value = user.Param4; 
                                command.Parameters.Add("@Param5", System.Data.SqlDbType.NVarChar,4000).Value = user.Param5;
                                command.Connection = myConnection;
                                command.ExecuteNonQuery();
                                SQLcmd = @"Select @@Identity";
                                command.CommandText = SQLcmd;
                                // The new number is written back into the list item, so a later
                                // call with the same dashboard updates this item instead of
                                // inserting it again.
                                user.compteur = Convert.ToInt32(command.ExecuteScalar());

                                command.Dispose();
                                changedNeedUIDrefresh = true;
                            }
                            else
                            {
                                // update item
                                String SQLcmd = "UPDATE ApplicationItems SET ApplicationItems.[name]=?";
                                SQLcmd += ",ApplicationItems.[type1]='" + user.type + "'";
                                SQLcmd += ",ApplicationItems.[mid]='" + user.mid + "'";
                                SQLcmd += ",ApplicationItems.[order1]='" + user.order + "'";
                                SQLcmd += ",ApplicationItems.[Param1]=?";
                                SQLcmd += ",ApplicationItems.[Param2]=?";
                                SQLcmd += ",ApplicationItems.[Param3]=?";
                                SQLcmd += ",ApplicationItems.[Param4]=?";
                                SQLcmd += ",ApplicationItems.[Param5]=?";
                                SQLcmd += " WHERE ((ApplicationItems.Compteur)=" + user.compteur + ");";
                                TVT.AjouteDebug("TVTDashboardItemUpdate:" + SQLcmd);

                                SqlCeCommand command = new SqlCeCommand(SQLcmd);
                                command.Parameters.Add("@name", System.Data.SqlDbType.NVarChar, 255).Value = user.name; 
                                command.Parameters.Add("@Param1", System.Data.SqlDbType.NVarChar,4000).Value = user.Param1; 
                                command.Parameters.Add("@Param2", System.Data.SqlDbType.NVarChar,4000).Value = user.Param2; 
                                command.Parameters.Add("@Param3", System.Data.SqlDbType.NVarChar,4000).Value = user.Param3; 
                                command.Parameters.Add("@Param4", System.Data.SqlDbType.NVarChar,4000).Value = user.Param4; 
                                command.Parameters.Add("@Param5", System.Data.SqlDbType.NVarChar,4000).Value = user.Param5;
                                command.Connection = myConnection;
                                command.ExecuteNonQuery();
                                command.Dispose();
                            }
                        }
                    }
                    // Deletions run after all inserts and updates and use only each item's
                    // compteur; ldiD is not cleared here, so calling again sends the same deletes
                    // again.
                    if ((dashboard.ldiD != null) && (dashboard.ldiD.Count > 0))
                    {
                        for (int i = 0; i < dashboard.ldiD.Count; i++)
                        {
                            TVTDashboardItem user = dashboard.ldiD[i];
                            // delete item
                            String SQLcmd = "DELETE FROM ApplicationItems WHERE (((ApplicationItems.compteur)=" +user.compteur + "));";

                            SqlCeCommand command = new SqlCeCommand(SQLcmd);
                            command.Connection = myConnection;
                            command.ExecuteNonQuery();

                            command.Dispose();
                        }
                    }
                }
            }
            catch (Exception error1)
            {
                // Each statement commits on its own with no transaction, so when one fails, the
                // earlier inserts, updates and deletes stay in the table and the remaining items
                // are not processed.
                this.error = error1.Message;
                TVT.AjouteDebug("TVTDashboardItemsUpdateAllCE error:" + this.error);
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == System.Data.ConnectionState.Open)
                        myConnection.Close();
                    myConnection.Dispose();
                }
            }
            if (TVT.traceDuration == true)
            {
                int compare = (Environment.TickCount & Int32.MaxValue) - startingTickCount;
                TVT.AjouteDebug("TVTDashboardUpdate: duration of SQL: " + compare.ToString() + "ms");
            }
            // Tells the caller whether any item received a new compteur, which it can use to
            // decide whether to reload or redraw.
            return (changedNeedUIDrefresh);
        }

        /// <summary>
        /// delete a item dashboard  in table ApplicationItems with given number - Compact Edition
        /// </summary>
        /// <param name="id"></param>
        public void TVTDashboardItemDeleteCE(int id)
        {
            System.Data.SqlServerCe.SqlCeConnection myConnection = null;
            int startingTickCount = Environment.TickCount & Int32.MaxValue;
            try
            {
                myConnection = new SqlCeConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();
                    // id is spliced in as an int; a number with no matching row deletes nothing.
                    String SQLcmd = "DELETE FROM ApplicationItems WHERE (((ApplicationItems.compteur)=" + id + "));";

                    SqlCeCommand command = new SqlCeCommand(SQLcmd);
                    command.Connection = myConnection;
                    command.ExecuteNonQuery();

                    command.Dispose();
                }
            }
            catch (Exception error1)
            {
                // Only this.error is set here; nothing is logged apart from the optional duration.
                this.error = error1.Message;
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == System.Data.ConnectionState.Open)
                        myConnection.Close();
                    myConnection.Dispose();
                }
            }
            if (TVT.traceDuration == true)
            {
                int compare = (Environment.TickCount & Int32.MaxValue) - startingTickCount;
                TVT.AjouteDebug("TVTDashboardDelete: duration of SQL: " + compare.ToString() + "ms");
            }
        }

        /// <summary>
        /// delete all item dashboard with given dabhboard number in table ApplicationItems - Compact Edition
        /// </summary>
        /// <param name="dashboard"></param>
        public void TVTDashboardItemDeleteAllCE(TVTDashboard dashboard)
        {
            System.Data.SqlServerCe.SqlCeConnection myConnection = null;
            int startingTickCount = Environment.TickCount & Int32.MaxValue;
            try
            {
                myConnection = new SqlCeConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();
                    // Keyed on the dashboard's compteur, this removes every item whose dashboard
                    // column equals it; the TVTDashboard's own ldi and ldiD lists are left
                    // unchanged, so their compteur values still name rows that are now gone.
                    String SQLcmd = "DELETE FROM ApplicationItems WHERE (((ApplicationItems.dashboard)=" + dashboard.compteur + "));";

                    SqlCeCommand command = new SqlCeCommand(SQLcmd);
                    command.Connection = myConnection;
                    command.ExecuteNonQuery();

                    command.Dispose();
                }
            }
            catch (Exception error1)
            {
                this.error = error1.Message;
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == System.Data.ConnectionState.Open)
                        myConnection.Close();
                    myConnection.Dispose();
                }
            }
            if (TVT.traceDuration == true)
            {
                int compare = (Environment.TickCount & Int32.MaxValue) - startingTickCount;
                TVT.AjouteDebug("TVTDashboardDelete: duration of SQL: " + compare.ToString() + "ms");
            }
        }

        /// <summary>
        /// Add a item dashboard to table ApplicationItems - Compact Edition
        /// </summary>
        public void TVTDashboardItemAddCE(TVTDashboardItem user)
        {
            System.Data.SqlServerCe.SqlCeConnection myConnection = null;
            int startingTickCount = Environment.TickCount & Int32.MaxValue;
            try
            {
                myConnection = new SqlCeConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();

                    // Builds the same insert as the add branch of TVTDashboardItemsUpdateAllCE:
                    // four quoted literals followed by six markers.
                    String SQLcmd = "INSERT INTO ApplicationItems([dashboard],[type1],[mid],[order1],[name],[Param1],[Param2],[Param3],[Param4],[Param5]) VALUES (";
                    SQLcmd += "'" + user.dashboard + "',";
                    SQLcmd += "'" + user.type + "',";
                    SQLcmd += "'" + user.mid + "',";
                    SQLcmd += "'" + user.order + "',";
                    SQLcmd += "?,";
                    SQLcmd += "?,";
                    SQLcmd += "?,";
                    SQLcmd += "?,";
                    SQLcmd += "?,";
                    SQLcmd += "?);";
                    SqlCeCommand command = new SqlCeCommand(SQLcmd);
                    command.Parameters.Add("@name", System.Data.SqlDbType.NVarChar, 255).Value = user.name;
                    command.Parameters.Add("@Param1", System.Data.SqlDbType.NVarChar,4000).Value = user.Param1; 
                    command.Parameters.Add("@Param2", System.Data.SqlDbType.NVarChar,4000).Value = user.Param2; 
                    command.Parameters.Add("@Param3", System.Data.SqlDbType.NVarChar,4000).Value = user.Param3; 
                    command.Parameters.Add("@Param4", System.Data.SqlDbType.NVarChar,4000).Value = user.Param4; 
                    command.Parameters.Add("@Param5", System.Data.SqlDbType.NVarChar,4000).Value = user.Param5;

                    // get the compteur of the new entry
                    command.Connection = myConnection;
                    // The insert and the identity read must share this open connection; see the
                    // note in TVTUserAddCE.
                    command.ExecuteNonQuery();

                    SQLcmd = @"Select @@Identity";
                    command.CommandText = SQLcmd;
                    // The new number replaces whatever compteur the item had, so passing an item
                    // already stored gives it a second row and points it at that new row.
                    user.compteur = Convert.ToInt32(command.ExecuteScalar());

                    command.Dispose();
                }
            }
            catch (Exception error1)
            {
                this.error = error1.Message;
                // If the failure comes after the insert but before the identity read, the row
                // exists while user.compteur keeps its old value.
                TVT.AjouteDebug("TVTDashboardAdd: error:" + this.error);
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == System.Data.ConnectionState.Open)
                        myConnection.Close();
                    myConnection.Dispose();
                }
            }
            if (TVT.traceDuration == true)
            {
                int compare = (Environment.TickCount & Int32.MaxValue) - startingTickCount;
                TVT.AjouteDebug("TVTDashboardAdd: duration of SQL: " + compare.ToString() + "ms");
            }
        }

        /// <summary>
        /// Add a all dashboard item to table ApplicationItems - Compact Edition
        /// </summary>
        public void TVTDashboardItemAddAllCE(TVTDashboard dashboard)
        {
            System.Data.SqlServerCe.SqlCeConnection myConnection = null;
            int startingTickCount = Environment.TickCount & Int32.MaxValue;
            try
            {
                myConnection = new SqlCeConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();
                    // Unlike TVTDashboardItemsUpdateAllCE, this loop does not test compteur: each
                    // item in ldi becomes a new row, and its compteur is overwritten with the new
                    // number. ldiD is not read.
                    for (int i = 0; i < dashboard.ldi.Count; i++)
                    {
                        TVTDashboardItem user = dashboard.ldi[i];

                        String SQLcmd = "INSERT INTO ApplicationItems([dashboard],[type1],[mid],[order1],[name],[Param1],[Param2],[Param3],[Param4],[Param5]) VALUES (";
                        // Each item's own dashboard field is written, not the TVTDashboard's
                        // compteur, so items must already carry the right dashboard number.
                        SQLcmd += "'" + user.dashboard + "',";
                        SQLcmd += "'" + user.type + "',";
                        SQLcmd += "'" + user.mid + "',";
                        SQLcmd += "'" + user.order + "',";
                        SQLcmd += "?,";
                        SQLcmd += "?,";
                        SQLcmd += "?,";
                        SQLcmd += "?,";
                        SQLcmd += "?,";
                        SQLcmd += "?);";
                        SqlCeCommand command = new SqlCeCommand(SQLcmd);
                        command.Parameters.Add("@name", System.Data.SqlDbType.NVarChar, 255).Value = user.name;
                        command.Parameters.Add("@Param1", System.Data.SqlDbType.NVarChar, 4000).Value = user.Param1;
                        command.Parameters.Add("@Param2", System.Data.SqlDbType.NVarChar, 4000).Value = user.Param2;
                        command.Parameters.Add("@Param3", System.Data.SqlDbType.NVarChar, 4000).Value = user.Param3;
                        command.Parameters.Add("@Param4", System.Data.SqlDbType.NVarChar, 4000).Value = user.Param4;
                        command.Parameters.Add("@Param5", System.Data.SqlDbType.NVarChar, 4000).Value = user.Param5;

                        // get the compteur of the new entry
                        command.Connection = myConnection;
                        // Insert and identity read run as a pair for each item on the one shared
                        // connection, so the number read always belongs to the row just inserted.
                        command.ExecuteNonQuery();

                        SQLcmd = @"Select @@Identity";
                        command.CommandText = SQLcmd;
                        user.compteur = Convert.ToInt32(command.ExecuteScalar());
                        command.Dispose();
                    }
                }
            }
            catch (Exception error1)
            {
                // A failure stops the loop: items before it keep their new rows and numbers, and
                // the items after it are neither inserted nor changed.
                this.error = error1.Message;
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == System.Data.ConnectionState.Open)
                        myConnection.Close();
                    myConnection.Dispose();
                }
            }
            if (TVT.traceDuration == true)
            {
                int compare = (Environment.TickCount & Int32.MaxValue) - startingTickCount;
                // The duration covers the whole loop, so it grows with the number of items in ldi.
                TVT.AjouteDebug("TVTDashboardAdd: duration of SQL: " + compare.ToString() + "ms");
            }
        }

    }
}

/*
 * Maintains the Companies tree, where a row's master_companyID names its parent, and the users
 * table on SQL Server Compact. The methods that open a connection build a fresh SqlCeConnection
 * and catch exceptions, most of them keeping the message in the shared error field instead of
 * throwing. In finally they close the connection if it is still open and dispose it, and several
 * log their elapsed milliseconds when TVT.traceDuration is on. Deletion starts at
 * CompaniesLevelsDeleteCE or CompaniesLevelsClearCE; each opens one connection and hands it to
 * CompaniesLevelsDelete1CE, which recurses through the sub-companies on that same connection, and
 * its mode decides how much of each company is removed.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Data.SqlServerCe;
using System.Data;

namespace QuaviZo.sources
{
    public partial class TVToolsLocalDatabase
    {
        /// <summary>
        /// Writes name into Companies.key and resets key1 to '0' for company id. With SQL Server
        /// Compact the ? markers are filled by the parameters in the order they are added.
        /// </summary>
        public void matruCE(int id,string name)
        {
            SqlCeConnection myConnection = null;
            try
            {
                myConnection = new SqlCeConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();
                    String query = "UPDATE Companies SET Companies.[key]=?,Companies.[key1]='0'";
                    // id is an int, so it is written into the text as digits: company 7 gives
                    // WHERE ((Companies.companyID)=7);.
                    query += " WHERE ((Companies.companyID)=" + id + ");";
                    SqlCeCommand cmd = new SqlCeCommand(query);
                    // A null name and an empty name both store an empty string, with a declared
                    // size of 50.
                    if (name == null || name == "")
                    {
                        cmd.Parameters.Add("@key", System.Data.SqlDbType.NVarChar, 50).Value = "";
                    }
                    else
                    {
                        // Otherwise the declared size is (length+1)*2, so a 4-character name gives
                        // 10.
                        int len = name.Length;
                        len++;
                        cmd.Parameters.Add("@key", System.Data.SqlDbType.NVarChar, len * 2).Value = name;
                    }

                    cmd.Connection = myConnection;
                    // The affected-row count is not looked at, so an id that matches no company
                    // passes without any sign.
                    int rows = cmd.ExecuteNonQuery();
                    cmd.Dispose();
                }
            }
            catch (Exception e)
            {
                // The caller gets no exception; only error and the debug log show the failure.
                error = e.Message;
                TVT.AjouteDebug("matruCE: error = " + error);
            }
            finally
            {
                if (myConnection != null)
                {
                    // Close runs only when Open succeeded, and Dispose runs in every case once the
                    // connection object exists.
                    ConnectionState cstate = myConnection.State;
                    if (cstate == ConnectionState.Open)
                        myConnection.Close();
                    myConnection.Dispose();
                }
            }
        }

        public void CompaniesRenameCE(CompaniesLevels cl)
        {
            SqlCeConnection myConnection = null;
            // Masking with Int32.MaxValue clears the sign bit, so the start tick is non-negative.
            // The end tick at the bottom is masked the same way before the subtraction.
            int ticks0 = Environment.TickCount & Int32.MaxValue;
            try
            {
                myConnection = new SqlCeConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();
                    // There are two ? markers, name then password, and they are taken in the order
                    // of the Add calls below; swapping the Adds would swap the stored values.
                    String query = "UPDATE Companies SET Companies.[Name]=?,Companies.[password]=?";
                    query += " WHERE ((Companies.companyID)=" + cl.compteur + ");";

                    // The logged text shows the ? markers and the id, not the new name or
                    // password.
                    TVT.AjouteDebug("CompaniesLevelsRename:"+query);

                    SqlCeCommand cmd = new SqlCeCommand(query);
                    cmd.Parameters.Add("@Name", System.Data.SqlDbType.NVarChar, 50).Value = cl.name;
                    cmd.Parameters.Add("@password", System.Data.SqlDbType.NVarChar, 50).Value = cl.password;

                    cmd.Connection = myConnection;
                    int rows = cmd.ExecuteNonQuery();
                    cmd.Dispose();
                }
            }
            catch (Exception e)
            {
                // Unlike matruCE, the failure is not logged; it is only kept in error.
                error = e.Message;
            }
            finally
            {
                if (myConnection != null)
                {
                    ConnectionState cstate = myConnection.State;
                    if (cstate == ConnectionState.Open)
                        myConnection.Close();
                    myConnection.Dispose();
                }
            }

            // The time is measured after finally, so it covers opening, the UPDATE and closing.
            if (TVT.traceDuration)
            {
                int dtime = (Environment.TickCount & Int32.MaxValue) - ticks0;
                TVT.AjouteDebug("CompaniesRename: duration of SQL: " + dtime.ToString() + "ms");
            }

        }

        /// <summary>
        /// Works like CompaniesRenameCE, but only Name changes; the password is left as stored.
        /// </summary>
        public void CompaniesLevelsRenameCE(int id, string name)
        {
            SqlCeConnection myConnection = null;
            int ticks0 = Environment.TickCount & Int32.MaxValue;
            try
            {
                myConnection = new SqlCeConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();
                    String query = "UPDATE Companies SET Companies.[Name]=?";
                    query += " WHERE ((Companies.companyID)=" + id + ");";

                    TVT.AjouteDebug("CompaniesLevelsRename:" + query);

                    SqlCeCommand cmd = new SqlCeCommand(query);
                    cmd.Parameters.Add("@Name", System.Data.SqlDbType.NVarChar, 50).Value = name;

                    cmd.Connection = myConnection;
                    int rows = cmd.ExecuteNonQuery();
                    cmd.Dispose();
                }
            }
            catch (Exception e)
            {
                // Not logged either; only error keeps the message.
                error = e.Message;
            }
            finally
            {
                if (myConnection != null)
                {
                    ConnectionState cstate = myConnection.State;
                    if (cstate == ConnectionState.Open)
                        myConnection.Close();
                    myConnection.Dispose();
                }
            }

            if (TVT.traceDuration)
            {
                int dtime = (Environment.TickCount & Int32.MaxValue) - ticks0;
                TVT.AjouteDebug("CompaniesLevelsRename: duration of SQL: " + dtime.ToString() + "ms");
            }
        }

        /// <summary>
        /// Clears company id and, before it, every sub-company below it, on the caller's open
        /// connection. Mode 0 removes everything, including users, mainOptions and the Companies
        /// row. Mode 1 keeps those three but removes the media items and their Rens rows. Mode 2 or
        /// more removes only schedule levels, schedule groups and group items. There is no try
        /// here, so an exception stops the walk and reaches the caller's catch, and statements
        /// already run stay done.
        /// </summary>
        public void CompaniesLevelsDelete1CE(ref SqlCeConnection myConnection, int id,int mode)
        {
            String query;
            List<int> IDs = new List<int>();
            SqlCeCommand cmd;

            // Column 0 of each child row is taken as its id. All ids are gathered and the reader
            // is closed before any recursion, so each nested call starts with no reader open on
            // the shared connection.
            query = "SELECT * FROM Companies WHERE ((Companies.master_companyID)=" + id + ");";
            cmd = new SqlCeCommand(query);
            cmd.Connection = myConnection;
            SqlCeDataReader dr0 = cmd.ExecuteReader();
            while (dr0.Read())
            {
                int idc = 0;
                if (!dr0.IsDBNull(0)) idc = dr0.GetInt32(0);
                // A NULL or 0 id is skipped, so no call is ever made for id 0.
                if (idc != 0) IDs.Add(idc);
            }
            dr0.Close();
            dr0.Dispose();

            for (int i = 0; i < IDs.Count; i++)
            {
                // The walk is depth-first with the same mode: for A over B over C, C is cleared,
                // then B, then A's own rows below.
                CompaniesLevelsDelete1CE(ref myConnection, IDs[i],mode);
            }

            IDs = new List<int>();
            // The schedule levels of this company are collected the same way, and each is handed
            // to ScheduleLevelsDelete1CE on this connection.
            query = "SELECT * FROM ScheduleLevels WHERE ((ScheduleLevels.company_ID)=" + id + ");";
            cmd = new SqlCeCommand(query);
            cmd.Connection = myConnection;
            dr0 = cmd.ExecuteReader();
            while (dr0.Read())
            {
                int idc = 0;
                if (!dr0.IsDBNull(0)) idc = dr0.GetInt32(0);
                if (idc != 0) IDs.Add(idc);
            }
            dr0.Close();
            dr0.Dispose();

            for (int i = 0; i < IDs.Count; i++)
            {
                ScheduleLevelsDelete1CE(ref myConnection, IDs[i]);
            }

            IDs = new List<int>();
            query = "SELECT * FROM ScheduleGroups WHERE ((ScheduleGroups.company_ID)=" + id + ");";
            cmd = new SqlCeCommand(query);
            cmd.Connection = myConnection;
            dr0 = cmd.ExecuteReader();
            while (dr0.Read())
            {
                int idc = 0;
                if (!dr0.IsDBNull(0)) idc = dr0.GetInt32(0);
                if (idc != 0) IDs.Add(idc);
            }
            dr0.Close();
            dr0.Dispose();

            for (int i = 0; i < IDs.Count; i++)
            {
                // The items of a schedule group are stored under the negated group id, so group 12
                // owns the ScheduleElementItems rows with SEID -12.
                int sid = -IDs[i];
                query = "DELETE FROM ScheduleElementItems WHERE ((SEID)=" + sid + ");";
                cmd = new SqlCeCommand(query);
                cmd.Connection = myConnection;
                cmd.ExecuteNonQuery();
                cmd.Dispose();
            }

            // The groups are deleted only after their items, whose SEID was derived from the group
            // ids just read.
            query = "DELETE FROM ScheduleGroups WHERE (((company_ID)=" + id + "));";
            cmd = new SqlCeCommand(query);
            cmd.Connection = myConnection;
            cmd.ExecuteNonQuery();
            cmd.Dispose();

            // Any mode below 2 enters this block; mode 2 and above keep the media.
            if (mode < 2)
            {
                // The Rens rows of this company's media items (numId is the item's id) go first,
                // while the items still name them.
                query = "DELETE FROM RensDate WHERE numId IN (SELECT compteur FROM MediaItems WHERE company_ID=@id);";
                cmd = new SqlCeCommand(query);
                // Here the id goes in as a named parameter, while the other statements of this
                // method write it into the text.
                cmd.Parameters.AddWithValue("@id", id);
                cmd.Connection = myConnection;
                cmd.ExecuteNonQuery();
                cmd.Dispose();

                query = "DELETE FROM RensNum WHERE numId IN (SELECT compteur FROM MediaItems WHERE company_ID=@id);";
                cmd = new SqlCeCommand(query);
                cmd.Parameters.AddWithValue("@id", id);
                cmd.Connection = myConnection;
                cmd.ExecuteNonQuery();
                cmd.Dispose();

                query = "DELETE FROM RensString WHERE numId IN (SELECT compteur FROM MediaItems WHERE company_ID=@id);";
                cmd = new SqlCeCommand(query);
                cmd.Parameters.AddWithValue("@id", id);
                cmd.Connection = myConnection;
                cmd.ExecuteNonQuery();
                cmd.Dispose();

                query = "DELETE FROM RensMemo WHERE numId IN (SELECT compteur FROM MediaItems WHERE company_ID=@id);";
                cmd = new SqlCeCommand(query);
                cmd.Parameters.AddWithValue("@id", id);
                cmd.Connection = myConnection;
                cmd.ExecuteNonQuery();
                cmd.Dispose();

                // MediaItems are removed last in this block, after the four Rens deletes have used
                // them in their subqueries.
                query = "DELETE FROM MediaItems WHERE (((MediaItems.company_ID)=" + id + "));";
                cmd = new SqlCeCommand(query);
                cmd.Connection = myConnection;
                cmd.ExecuteNonQuery();
                cmd.Dispose();

            }

            // Only mode 0, or a negative mode, removes the company itself.
            if (mode < 1)
            {
                query = "DELETE FROM users WHERE (((users.company_ID)=" + id + "));";
                cmd = new SqlCeCommand(query);
                cmd.Connection = myConnection;
                cmd.ExecuteNonQuery();
                cmd.Dispose();

                query = "DELETE FROM mainOptions WHERE (((mainOptions.company_ID)=" + id + "));";
                cmd = new SqlCeCommand(query);
                cmd.Connection = myConnection;
                cmd.ExecuteNonQuery();
                cmd.Dispose();

                // The Companies row goes last, after its users and mainOptions. In mode 0 each
                // sub-company has already lost its own row in the recursion above.
                query = "DELETE FROM Companies WHERE (((Companies.companyID)=" + id + "));";
                cmd = new SqlCeCommand(query);
                cmd.Connection = myConnection;
                cmd.ExecuteNonQuery();
                cmd.Dispose();

            }
        }

        /// <summary>
        /// Refuses, returning false, when the whole Companies table has fewer than 2 rows, so the
        /// only company left cannot be removed; the count covers every company, not just this tree.
        /// Otherwise the full mode-0 deletion runs and true is returned even if it failed part way,
        /// in which case the failure shows only in error.
        /// </summary>
        public bool CompaniesLevelsDeleteCE(int id)
        {

            SqlCeConnection myConnection = null;

            int ticks0 = Environment.TickCount & Int32.MaxValue;
            int nbC = 0;
            try
            {
                myConnection = new SqlCeConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();
 
                    String query = "SELECT * FROM Companies;";
                    SqlCeCommand cmd = new SqlCeCommand(query);
                    cmd.Connection = myConnection;
                    // With CloseConnection, closing the reader also closes the connection, so
                    // finally usually finds it closed and only disposes it.
                    SqlCeDataReader dr0 = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                    while (dr0.Read())
                    {
                        // Rows are only counted; their columns are never read.
                        nbC++;
                    }
                    dr0.Close();
                    dr0.Dispose();
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (myConnection != null)
                {
                    ConnectionState cstate = myConnection.State;
                    if (cstate == ConnectionState.Open)
                        myConnection.Close();
                    myConnection.Dispose();
                }
            }

            if (TVT.traceDuration)
            {
                int dtime = (Environment.TickCount & Int32.MaxValue) - ticks0;
                TVT.AjouteDebug("CompaniesLevelsDelete: duration of SQL: " + dtime.ToString() + "ms");
            }

            // A failed count leaves nbC at 0 or part way, and the method then returns false
            // without deleting. With 1 company, nbC is 1 and nothing is removed.
            if (nbC < 2)
            {
                return false;
            }


            try
            {
                // A new connection is opened for the deletion, because the first one was disposed
                // in the finally above.
                myConnection = new SqlCeConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();
                    CompaniesLevelsDelete1CE(ref myConnection, id, 0);
                }
            }
            catch (Exception e)
            {
                // A failure part way leaves the earlier deletions in place; only error records it.
                error = e.Message;
            }
            finally
            {
                if (myConnection != null)
                {
                    ConnectionState cstate = myConnection.State;
                    if (cstate == ConnectionState.Open)
                        myConnection.Close();
                    myConnection.Dispose();
                }
            }

            // ticks0 was not reset, so this figure also includes the counting step.
            if (TVT.traceDuration)
            {
                int dtime = (Environment.TickCount & Int32.MaxValue) - ticks0;
                TVT.AjouteDebug("CompaniesLevelsDelete suite: duration of SQL: " + dtime.ToString() + "ms");
            }

            return true;
        }

        /// <summary>
        /// Runs CompaniesLevelsDelete1CE with the caller's mode. With mode 1 or 2 the company rows
        /// and users of the whole tree stay, and only part of their content is removed.
        /// </summary>
        public void CompaniesLevelsClearCE(int id, int mode)
        {
            SqlCeConnection myConnection = null;

            int ticks0 = Environment.TickCount & Int32.MaxValue;
            try
            {
                myConnection = new SqlCeConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();
                    CompaniesLevelsDelete1CE(ref myConnection, id, mode);
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            finally
            {
                if (myConnection != null)
                {
                    ConnectionState cstate = myConnection.State;
                    if (cstate == ConnectionState.Open)
                        myConnection.Close();
                    myConnection.Dispose();
                }
            }

            if (TVT.traceDuration)
            {
                int dtime = (Environment.TickCount & Int32.MaxValue) - ticks0;
                TVT.AjouteDebug("CompaniesLevelsClear: duration of SQL: " + dtime.ToString() + "ms");
            }
        }

        /// <summary>
        /// Inserts a child company named name under master; no other column is set here.
        /// </summary>
        public void CompaniesLevelsAddSubLevelCE(int master, string name)
        {
            SqlCeConnection myConnection = null;

            int ticks0 = Environment.TickCount & Int32.MaxValue;

            try
            {
                myConnection = new SqlCeConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();

                    String query = "INSERT INTO Companies([Name],[master_companyID]) VALUES (";
                    query += "?,";
                    // master goes into the text as a quoted literal, '5' for master 5.
                    query += "'" + master + "');";

                    // Logged before a null name is replaced, so a null name shows as empty text in
                    // the log.
                    TVT.AjouteDebug("CompaniesLevelsAddSubLevel:" + master + " name:" + name);

                    if (name == null) name = "";
                    SqlCeCommand cmd = new SqlCeCommand(query);
                    cmd.Parameters.Add("@Name", System.Data.SqlDbType.NVarChar, 50).Value = name;

                    cmd.Connection = myConnection;
                    // The new company's id is not read back here.
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            finally
            {
                if (myConnection != null)
                {
                    ConnectionState cstate = myConnection.State;
                    if (cstate == ConnectionState.Open)
                        myConnection.Close();
                    myConnection.Dispose();
                }
            }

            if (TVT.traceDuration)
            {
                int dtime = (Environment.TickCount & Int32.MaxValue) - ticks0;
                TVT.AjouteDebug("CompaniesLevelsAddSubLevel: duration of SQL: " + dtime.ToString() + "ms");
            }
        }

        public void CompaniesAddNewCompanyCE(string name, string password)
        {
            // The connection is built outside try, so a bad connection string throws to the caller
            // instead of landing in error.
            SqlCeConnection myConnection = new SqlCeConnection(myConnectionString);

            try
            {
                if (myConnection != null)
                {
                    myConnection.Open();

                                String query = "INSERT INTO Companies([Name],[password]) VALUES (";
                                query += "?,";
                                query += "?);";

                                // A null name or password is stored as an empty string.
                                if (name == null) name = "";
                                if (password == null) password = "";

                                SqlCeCommand cmd = new SqlCeCommand(query);
                                // No size is given here, unlike the 50-character parameters of the
                                // rename methods.
                                cmd.Parameters.Add("@Name", System.Data.SqlDbType.NVarChar).Value = name;
                                cmd.Parameters.Add("@password", System.Data.SqlDbType.NVarChar).Value = password;
                                cmd.Connection = myConnection;
                                cmd.ExecuteNonQuery();
                                cmd.Dispose();
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            finally
            {
                if (myConnection != null)
                {
                    ConnectionState cstate = myConnection.State;
                    if (cstate == ConnectionState.Open)
                        myConnection.Close();
                    myConnection.Dispose();
                }
            }
        }

        /// <summary>
        /// Reads through myConnectionStringRead, not the myConnectionString used by the updates.
        /// </summary>
        public List<TVTUser> getTVTUserListCE(int company_ID)
        {

            List<TVTUser> list = new List<TVTUser>();

            SqlCeConnection myConnection = null;

            int ticks0 = Environment.TickCount & Int32.MaxValue;
            try
            {
                myConnection = new SqlCeConnection(myConnectionStringRead);
                if (myConnection != null)
                {
                    myConnection.Open();

                    String query = "SELECT * FROM users WHERE ((users.company_ID)=" + company_ID + ") ORDER BY users.name;";
                    SqlCeCommand cmd = new SqlCeCommand(query);
                    cmd.Connection = myConnection;
                    SqlCeDataReader dr0 = cmd.ExecuteReader();
 
                    while (dr0.Read())
                    {
                        TVTUser user = new TVTUser();
                        // Columns 0 to 35 are read by position from SELECT *, so the column order
                        // of the users table must match this list; NULL columns keep the TVTUser
                        // defaults.
                        if (!dr0.IsDBNull(0)) user.Compteur = dr0.GetInt32(0);
                        if (!dr0.IsDBNull(1)) user.Name = dr0.GetString(1);
                        if (!dr0.IsDBNull(2)) user.Password = dr0.GetString(2);
                        if (!dr0.IsDBNull(3)) user.Groupe = dr0.GetInt32(3);
                        if (!dr0.IsDBNull(4)) user.email = dr0.GetString(4);
                        if (!dr0.IsDBNull(5)) user.info = dr0.GetString(5);
                        if (!dr0.IsDBNull(6)) user.company_ID = dr0.GetInt32(6);
                        if (!dr0.IsDBNull(7)) user.startingLevel = dr0.GetInt32(7);
                        if (!dr0.IsDBNull(8)) user.rightString = dr0.GetString(8);
                        if (!dr0.IsDBNull(9)) user.startingLevelDesigns = dr0.GetInt32(9);
                        if (!dr0.IsDBNull(10)) user.startingLevelVideos = dr0.GetInt32(10);
                        if (!dr0.IsDBNull(11)) user.startingLevelGroups = dr0.GetInt32(11);
                        if (!dr0.IsDBNull(12)) user.startingLevelTemplates = dr0.GetInt32(12);
                        if (!dr0.IsDBNull(13)) user.flag = dr0.GetInt32(13);
                        if (!dr0.IsDBNull(14)) user.startingLevelTemplates1 = dr0.GetString(14);
                        if (!dr0.IsDBNull(15)) user.Admin = dr0.GetInt32(15);
                        if (!dr0.IsDBNull(16)) user.referencedUser = dr0.GetInt32(16);
                        if (!dr0.IsDBNull(17)) user.startingLevelDatabase = dr0.GetInt32(17);
                        if (!dr0.IsDBNull(18)) user.startingLevelTemplates1b = dr0.GetInt32(18);
                        if (!dr0.IsDBNull(19)) user.dashboardNum = dr0.GetInt32(19);
                        if (!dr0.IsDBNull(20)) user.startingLevelDashboard = dr0.GetInt32(20);
                        if (!dr0.IsDBNull(21)) user.startingLevelMessage = dr0.GetInt32(21);
                        if (!dr0.IsDBNull(22)) user.param1 = dr0.GetString(22);
                        if (!dr0.IsDBNull(23)) user.param2 = dr0.GetString(23);
                        if (!dr0.IsDBNull(24)) user.param3 = dr0.GetString(24);
                        if (!dr0.IsDBNull(25)) user.param4 = dr0.GetString(25);
                        if (!dr0.IsDBNull(26)) user.param5 = dr0.GetString(26);
                        if (!dr0.IsDBNull(27)) user.headLevelDesigns = dr0.GetInt32(27);
                        if (!dr0.IsDBNull(28)) user.headLevelVideos = dr0.GetInt32(28);
                        if (!dr0.IsDBNull(29)) user.headLevelTemplates = dr0.GetInt32(29);
                        if (!dr0.IsDBNull(30)) user.headLevelDatabase = dr0.GetInt32(30);
                        if (!dr0.IsDBNull(31)) user.headLevelTemplates1b = dr0.GetInt32(31);
                        if (!dr0.IsDBNull(32)) user.headLevel = dr0.GetInt32(32);
                        if (!dr0.IsDBNull(33)) user.bookingConfigurationNum = dr0.GetInt32(33);
                        if (!dr0.IsDBNull(34)) user.startingLevelCommands = dr0.GetInt32(34);
                        if (!dr0.IsDBNull(35)) user.startingLevelMD = dr0.GetInt32(35);
                        
                        // R is loaded from rightString after the row is read; a NULL rightString
                        // column passes on the TVTUser default.
                        user.R.chargeRights(user.rightString);

                        list.Add(user);
                        
                    }


                    // If a read throws part way, the catch logs it and the users read so far are
                    // still returned, so a short list does not prove that the company has no more
                    // users.
                    dr0.Close();
                    dr0.Dispose();
                }
            }
            catch (Exception e)
            {
                error = e.Message;
                TVT.AjouteDebug(error);
            }
            finally
            {
                if (myConnection != null)
                {
                    ConnectionState cstate = myConnection.State;
                    if (cstate == ConnectionState.Open)
                        myConnection.Close();
                    myConnection.Dispose();
                }
            }


            if (TVT.traceDuration)
            {
                int dtime = (Environment.TickCount & Int32.MaxValue) - ticks0;
                TVT.AjouteDebug("getTVTUserList: duration of SQL: " + dtime.ToString() + "ms");
            }

            // An empty list comes back both when the company has no users and when a failure
            // happens before the first row.
            return list;
        }

        /// <summary>
        /// The UPDATE mixes ? markers for text columns with int values quoted into the text. Its
        /// eleven ? markers are, in order, Name, Password, param1 to param5, email, info,
        /// rightString and startingLevelTemplates1, which is the order of the Add calls below. A
        /// new ? column must be added at the matching place.
        /// </summary>
        public void TVTUserUpdateCE(TVTUser user)
        {

            SqlCeConnection myConnection = null;

            int ticks0 = Environment.TickCount & Int32.MaxValue;

            try
            {
                myConnection = new SqlCeConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();

                    String query = "UPDATE users SET users.[Name]=?,users.[Password]=?,users.[param1]=?,users.[param2]=?,users.[param3]=?,users.[param4]=?,users.[param5]=?,";
                    query += "users.[Groupe]='" + user.Groupe + "',";
                    query += "users.[email]=?,";
                    query += "users.[info]=?,";
                    query += "users.[flag]='" + user.flag + "',";
                    query += "users.[startingLevel]='" + user.startingLevel + "',";
                    query += "users.[rightString]=?,";
                    query += "users.[startingLevelDesigns]='" + user.startingLevelDesigns + "',";
                    query += "users.[startingLevelCommands]='" + user.startingLevelCommands + "',";
                    query += "users.[startingLevelVideos]='" + user.startingLevelVideos + "',";
                    query += "users.[startingLevelGroups]='" + user.startingLevelGroups + "',";
                    query += "users.[startingLevelDashboard]='" + user.startingLevelDashboard + "',";
                    query += "users.[startingLevelMessage]='" + user.startingLevelMessage + "',";
                    query += "users.[startingLevelTemplates]='" + user.startingLevelTemplates + "',";
                    query += "users.[startingLevelDatabase]='" + user.startingLevelDatabase + "',";
                    query += "users.[startingLevelMD]='" + user.startingLevelMD + "',";
                    query += "users.[startingLevelTemplates1]=?,";
                    query += "users.[startingLevelTemplates1b]='" + user.startingLevelTemplates1b + "',";
                    query += "users.[Admin]='" + user.Admin + "',";
                    query += "users.[dashboardNum]='" + user.dashboardNum + "',";
                    query += "users.[referencedUser]='" + user.referencedUser + "',";
                    query += "users.[bookingConfigurationNum]='" + user.bookingConfigurationNum + "',";
                    query += "users.[headLevelDesigns]='" + user.headLevelDesigns + "',";
                    query += "users.[headLevelVideos]='" + user.headLevelVideos + "',";
                    query += "users.[headLevelTemplates]='" + user.headLevelTemplates + "',";
                    query += "users.[headLevelDatabase]='" + user.headLevelDatabase + "',";
                    query += "users.[headLevelTemplates1b]='" + user.headLevelTemplates1b + "',";
                    query += "users.[headLevel]='" + user.headLevel + "'";
                    // Rows are matched by Compteur, so a user with Compteur 0, or an unknown one,
                    // updates no row.
                    query += " WHERE ((users.Compteur)=" + user.Compteur + ");";
                    SqlCeCommand cmd = new SqlCeCommand(query);
                    cmd.Parameters.Add("@Name", System.Data.SqlDbType.NVarChar, 50).Value = user.Name;
                    cmd.Parameters.Add("@Password", System.Data.SqlDbType.NVarChar, 50).Value = user.Password;
                    cmd.Parameters.Add("@param1", System.Data.SqlDbType.NVarChar, 4000).Value = user.param1;
                    cmd.Parameters.Add("@param2", System.Data.SqlDbType.NVarChar, 4000).Value = user.param2;
                    cmd.Parameters.Add("@param3", System.Data.SqlDbType.NVarChar, 4000).Value = user.param3;
                    cmd.Parameters.Add("@param4", System.Data.SqlDbType.NVarChar, 4000).Value = user.param4;
                    cmd.Parameters.Add("@param5", System.Data.SqlDbType.NVarChar, 4000).Value = user.param5;
                    // email, info and startingLevelTemplates1 turn null into an empty string,
                    // while Name, Password and param1 to param5 are passed as they are.
                    cmd.Parameters.Add("@email", System.Data.SqlDbType.NVarChar, 50).Value = (object)user.email ?? "";
                    cmd.Parameters.Add("@info", System.Data.SqlDbType.NVarChar, 512).Value = (object)user.info ?? "";
                    if (user.rightString == null || user.rightString == "")
                    {
                        cmd.Parameters.Add("@rightString", System.Data.SqlDbType.NVarChar, 50).Value = "";
                    }
                    else
                    {
                        // Uses the same sizing as matruCE, (length+1)*2, so a 20-character right
                        // string is declared with size 42.
                        int len = user.rightString.Length;
                        len++;
                        cmd.Parameters.Add("@rightString", System.Data.SqlDbType.NVarChar, len * 2).Value = user.rightString;
                    }

                    cmd.Parameters.Add("@startingLevelTemplates1", System.Data.SqlDbType.NVarChar, 255).Value = (object)user.startingLevelTemplates1 ?? "";

                    cmd.Connection = myConnection;
                    int rows = cmd.ExecuteNonQuery();
                    cmd.Dispose();
                }
            }
            catch (Exception e)
            {
                error = e.Message;
                // The message is logged and stored in error, but the caller is not told.
                TVT.AjouteDebug("TVTUserUpdate: error=" + error);
            }
            finally
            {
                if (myConnection != null)
                {
                    ConnectionState cstate = myConnection.State;
                    if (cstate == ConnectionState.Open)
                        myConnection.Close();
                    myConnection.Dispose();
                }
            }

            if (TVT.traceDuration)
            {
                int dtime = (Environment.TickCount & Int32.MaxValue) - ticks0;
                TVT.AjouteDebug("TVTUserUpdate: duration of SQL: " + dtime.ToString() + "ms");
            }
        }

        /// <summary>
        /// Deletes one user by Compteur on the caller's open connection, with no catch, so the
        /// caller handles errors and owns the connection.
        /// </summary>
        public void TVTUserDelete1CE(ref SqlCeConnection myConnection, int id)
        {

            String query = "DELETE FROM users WHERE (((users.Compteur)=" + id + "));";
            SqlCeCommand cmd = new SqlCeCommand(query);
            cmd.Connection = myConnection;
            // An id with no row deletes nothing and raises nothing.
            cmd.ExecuteNonQuery();
            cmd.Dispose();
        }



    }
}

/*
 * Keeps the local SQL Server Compact database's schema up to date, keeps dated file backups and
 * prunes them, checks that a SQL Server and a database on it can be reached, logs a company in,
 * and creates and loads a company's options row on SQL Server. Each public method opens its own
 * connection, closes and disposes it in a finally block, and most report failure only by logging
 * it and storing the exception message in the shared error field. updateDatabaseDefinitionCE()
 * opens the Compact connection and hands it to its ref overload. chargeOptionsSQL can run
 * updateDatabaseDefinitionSQL on its connection before it reads. CreateOptionsSQL inserts the row
 * first and then fills it through chargeOptions and sauveOptions, so the row exists before
 * anything is saved into it.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;

using System.Data.SqlServerCe;

using System.Collections.Generic;


namespace QuaviZo.sources
{
    public partial class TVToolsLocalDatabase
    {
        /// <summary>
        /// Points the ScheduleLevels row whose compteur is given at a new masterLevel on the
        /// Compact database. The row count is not checked, so an unknown compteur changes nothing
        /// and raises no error. A failure does not throw: it is logged and left in error, and the
        /// method returns nothing, so a caller must read error to learn of it.
        /// </summary>
        public void updateSLLEltCE(int compteur, int level)
        {
            SqlCeConnection myConnection = null;
            try
            {
                myConnection = new SqlCeConnection(myConnectionString);

                if (myConnection != null)
                {
                    myConnection.Open();

                    // Both values are ints, so the SQL text holds only their decimal digits. level
                    // is placed in quotes, so the database converts that text to the INT column.
                    string requete = "UPDATE ScheduleLevels SET ScheduleLevels.[masterLevel]='" + level + "' WHERE ((ScheduleLevels.[compteur])=" + compteur + ");";
                    SqlCeCommand myCommand = new SqlCeCommand(requete);
                    myCommand.Connection = myConnection;
                    myCommand.ExecuteNonQuery();
                    myCommand.Dispose();
                }
            }
            catch (Exception e)
            {
                if (e.Message != null) TVT.AjouteDebug("updateSLLEltCE1 error:" + e.Message);
                error = e.Message;
            }
            finally
            {
                if (myConnection != null)
                {
                    // Open may have thrown before the connection opened, so Close is called only
                    // on an open connection. Dispose runs in either case.
                    if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }
        }
        /// <summary>
        /// Same update as updateSLLEltCE, applied to MediaItems.masterLevel for the MediaItems row
        /// whose compteur is given, with the same error handling.
        /// </summary>
        public void updateMILEltCE(int compteur, int level)
        {
            SqlCeConnection myConnection = null;
            try
            {
                myConnection = new SqlCeConnection(myConnectionString);

                if (myConnection != null)
                {
                    myConnection.Open();

                    string requete = "UPDATE MediaItems SET MediaItems.[masterLevel]='" + level + "' WHERE ((MediaItems.[compteur])=" + compteur + ");";
                    SqlCeCommand myCommand = new SqlCeCommand(requete);
                    myCommand.Connection = myConnection;
                    myCommand.ExecuteNonQuery();
                    myCommand.Dispose();
                }
            }
            catch (Exception e)
            {
                if (e.Message != null) TVT.AjouteDebug("updateMILEltCE1 error:" + e.Message);
                error = e.Message;
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }
        }
        /// <summary>
        /// Runs the Compact schema upgrade on a connection of its own. It returns null when every
        /// step ran, or the message of the first exception. error is cleared first, so a message
        /// left by an earlier call is never returned as this call's result.
        /// </summary>
        public string updateDatabaseDefinitionCE()
        {
            error = null;

            SqlCeConnection myConnection = null;

            try
            {
                myConnection = new SqlCeConnection(myConnectionString);

                if (myConnection != null)
                {
                    myConnection.Open();

                    updateDatabaseDefinitionCE(ref myConnection);
                }
            }
            catch (Exception e)
            {
                if (e.Message != null) TVT.AjouteDebug("updateDatabaseDefinitionCE error:" + e.Message);
                error = e.Message;
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }


            return error;
        }
        /// <summary>
        /// Brings the Compact schema to version maVersion. The whole step list runs only when the
        /// stored version is lower or no version row exists. Any exception leaves this method
        /// unhandled and reaches the caller, which in the parameterless overload is its catch
        /// block.
        /// </summary>
        public void updateDatabaseDefinitionCE(ref SqlCeConnection myConnection)
        {
            string r1 = "SELECT * FROM databaseVersion;";
            SqlCeCommand c1 = new SqlCeCommand(r1);
            c1.Connection = myConnection;
            // The schema version this code brings the database to. It is compared with the stored
            // value and written back once the steps have run.
            int maVersion = 110;
            int highVersion = 0;
            int write = 0;
            // The version row's UPDATE or INSERT, run once every step of the block below ran.
            string versionSQL = "";
            SqlCeDataReader reader1 = c1.ExecuteReader();

            if (reader1.Read())
            {
                // cell1 is read but never used afterwards. The comparison uses the integer in the
                // row's second column instead.
                string cell1 = reader1["version"].ToString();
                if (!reader1.IsDBNull(1))
                {
                    // A NULL in that column leaves highVersion at 0, which is lower than
                    // maVersion, so the upgrade runs.
                    highVersion = reader1.GetInt32(1);
                }
                // Worked example: a stored value of 100 gives 100 < 110, so the UPDATE that sets
                // version to 110 is prepared and write becomes 1. A stored value of 110 or more
                // prepares nothing, and the method ends without running any step.
                if (highVersion < maVersion)
                {
                    // The UPDATE has no WHERE clause, so it sets every row of databaseVersion.
                    r1 = "UPDATE databaseVersion SET databaseVersion.[version]=" + maVersion + ";";
                    versionSQL = r1;
                    write = 1;
                }
            }
            else
            {
                // An empty databaseVersion table means no version has ever been recorded. The
                // version row is inserted, and every step below runs.
                r1 = "INSERT INTO databaseVersion([version]) VALUES (";
                r1 = r1 + "'" + maVersion + "');";
                versionSQL = r1;
                write = 1;
            }

            // The version row is written only after the last step. If a step throws, the version
            // is not stored, and the next call runs the whole list again from the start.
            if (write == 1)
            {

                // system can work with "" but doesn't accept null strings...
                r1 = "UPDATE mainOptions SET mainOptions.[bufMemo1]=?;";
                // Sets bufMemo1 to an empty string on every mainOptions row, since there is no
                // WHERE clause, so every company's row is touched.
                c1 = new SqlCeCommand(r1);
                c1.Parameters.Add("@bufMemo1", SqlDbType.NVarChar, 255).Value = "";
                c1.Connection = myConnection;
                c1.ExecuteNonQuery();
                c1.Dispose();

                // The same empty-string reset, applied to every usersOptions row.
                r1 = "UPDATE usersOptions SET usersOptions.[bufMemo1]=?;";
                c1 = new SqlCeCommand(r1);
                c1.Parameters.Add("@bufMemo1", SqlDbType.NVarChar, 255).Value = "";
                c1.Connection = myConnection;
                c1.ExecuteNonQuery();
                c1.Dispose();

                // From here on, each createTableCE call names a table and its key column compteur.
                // Each createFieldCE call names a table, a column and that column's SQL type. The
                // calls run in order, on the same open connection.
                createFieldCE(ref myConnection, "users", "flag", "INT");

                // create userProfiles
                createTableCE(ref myConnection, "userProfiles", "compteur");
                createFieldCE(ref myConnection, "userProfiles", "profile", "NVARCHAR(255)");
                createFieldCE(ref myConnection, "userProfiles", "profileName", "NVARCHAR(255)");

                // create Serveurs
                createTableCE(ref myConnection, "Serveurs", "compteur");
                createFieldCE(ref myConnection, "Serveurs", "Company", "NVARCHAR(255)");
                createFieldCE(ref myConnection, "Serveurs", "key1", "NVARCHAR(255)");
                createFieldCE(ref myConnection, "Serveurs", "key2", "NVARCHAR(255)");
                createFieldCE(ref myConnection, "Serveurs", "URL", "NVARCHAR(255)");
                createFieldCE(ref myConnection, "Serveurs", "Last Connexion", "NVARCHAR(255)");
                createFieldCE(ref myConnection, "Serveurs", "Problem", "INT");

                // The INT key1 column added to Companies here is the column ConnectSQL reads into
                // prot.
                createFieldCE(ref myConnection, "Companies", "key1", "INT");

                createFieldCE(ref myConnection, "users", "startingLevelTemplates1", "NVARCHAR(255)");
                createFieldCE(ref myConnection, "users", "Admin", "INT");


                createFieldCE(ref myConnection, "users", "referencedUser", "INT");

                createFieldCE(ref myConnection, "users", "startingLevelDatabase", "INT");

                createFieldCE(ref myConnection, "users", "startingLevelTemplates1b", "INT");


                // Applications and ApplicationItems follow one layout: company or dashboard
                // references, a name, and five NVARCHAR(4000) Param columns.
                createTableCE(ref myConnection, "Applications", "compteur");
                createFieldCE(ref myConnection, "Applications", "company_ID", "INT");
                createFieldCE(ref myConnection, "Applications", "name", "NVARCHAR(255)");

                createFieldCE(ref myConnection, "Applications", "Bdds", "NVARCHAR(255)");
                createFieldCE(ref myConnection, "Applications", "Level", "INT");

                createFieldCE(ref myConnection, "Applications", "Param1", "NVARCHAR(4000)");
                createFieldCE(ref myConnection, "Applications", "Param2", "NVARCHAR(4000)");
                createFieldCE(ref myConnection, "Applications", "Param3", "NVARCHAR(4000)");
                createFieldCE(ref myConnection, "Applications", "Param4", "NVARCHAR(4000)");
                createFieldCE(ref myConnection, "Applications", "Param5", "NVARCHAR(4000)");

                createFieldCE(ref myConnection, "Applications", "dirType", "INT");

                createTableCE(ref myConnection, "ApplicationItems", "compteur");
                createFieldCE(ref myConnection, "ApplicationItems", "dashboard", "INT");
                createFieldCE(ref myConnection, "ApplicationItems", "type1", "INT");
                createFieldCE(ref myConnection, "ApplicationItems", "mid", "INT");
                createFieldCE(ref myConnection, "ApplicationItems", "order1", "INT");

                createFieldCE(ref myConnection, "ApplicationItems", "name", "NVARCHAR(255)");


                createFieldCE(ref myConnection, "ApplicationItems", "Param1", "NVARCHAR(4000)");
                createFieldCE(ref myConnection, "ApplicationItems", "Param2", "NVARCHAR(4000)");
                createFieldCE(ref myConnection, "ApplicationItems", "Param3", "NVARCHAR(4000)");
                createFieldCE(ref myConnection, "ApplicationItems", "Param4", "NVARCHAR(4000)");
                createFieldCE(ref myConnection, "ApplicationItems", "Param5", "NVARCHAR(4000)");






                // MMessages and MMessageItems repeat the Applications layout. MMessageItems also
                // gets a DATETIME dt column.
                createTableCE(ref myConnection, "MMessages", "compteur");
                createFieldCE(ref myConnection, "MMessages", "company_ID", "INT");
                createFieldCE(ref myConnection, "MMessages", "name", "NVARCHAR(255)");

                createFieldCE(ref myConnection, "MMessages", "Bdds", "NVARCHAR(255)");
                createFieldCE(ref myConnection, "MMessages", "Level", "INT");

                createFieldCE(ref myConnection, "MMessages", "Param1", "NVARCHAR(4000)");
                createFieldCE(ref myConnection, "MMessages", "Param2", "NVARCHAR(4000)");
                createFieldCE(ref myConnection, "MMessages", "Param3", "NVARCHAR(4000)");
                createFieldCE(ref myConnection, "MMessages", "Param4", "NVARCHAR(4000)");
                createFieldCE(ref myConnection, "MMessages", "Param5", "NVARCHAR(4000)");

                createFieldCE(ref myConnection, "MMessages", "dirType", "INT");

                createTableCE(ref myConnection, "MMessageItems", "compteur");
                createFieldCE(ref myConnection, "MMessageItems", "dashboard", "INT");
                createFieldCE(ref myConnection, "MMessageItems", "type1", "INT");
                createFieldCE(ref myConnection, "MMessageItems", "mid", "INT");
                createFieldCE(ref myConnection, "MMessageItems", "order1", "INT");

                createFieldCE(ref myConnection, "MMessageItems", "name", "NVARCHAR(255)");


                createFieldCE(ref myConnection, "MMessageItems", "Param1", "NVARCHAR(4000)");
                createFieldCE(ref myConnection, "MMessageItems", "Param2", "NVARCHAR(4000)");
                createFieldCE(ref myConnection, "MMessageItems", "Param3", "NVARCHAR(4000)");
                createFieldCE(ref myConnection, "MMessageItems", "Param4", "NVARCHAR(4000)");
                createFieldCE(ref myConnection, "MMessageItems", "Param5", "NVARCHAR(4000)");
                createFieldCE(ref myConnection, "MMessageItems", "dt", "DATETIME");


                createFieldCE(ref myConnection, "users", "dashboardNum", "INT");








                // Adds the Languages table, which has name, extension, filename, order1 and a
                // Default flag.
                createTableCE(ref myConnection, "Languages", "compteur");
                createFieldCE(ref myConnection, "Languages", "name", "NVARCHAR(255)");
                createFieldCE(ref myConnection, "Languages", "extension", "NVARCHAR(255)");
                createFieldCE(ref myConnection, "Languages", "Default", "INT");
                createFieldCE(ref myConnection, "Languages", "filename", "NVARCHAR(255)");
                createFieldCE(ref myConnection, "Languages", "order1", "INT");

                createFieldCE(ref myConnection, "users", "startingLevelDashboard", "INT");
                createFieldCE(ref myConnection, "users", "startingLevelCommands", "INT");

                createFieldCE(ref myConnection, "users", "startingLevelMD", "INT");


                // Adds the scheduledJobs table, with recurrence type and interval, begin, end, job
                // and last-executed dates, and five Param columns.
                createTableCE(ref myConnection, "scheduledJobs", "compteur");
                createFieldCE(ref myConnection, "scheduledJobs", "company_ID", "INT");
                createFieldCE(ref myConnection, "scheduledJobs", "level", "INT");
                createFieldCE(ref myConnection, "scheduledJobs", "name", "NVARCHAR(255)");

                createFieldCE(ref myConnection, "scheduledJobs", "type", "INT");

                createFieldCE(ref myConnection, "scheduledJobs", "recurType", "INT");
                createFieldCE(ref myConnection, "scheduledJobs", "recurInterval", "INT");
                createFieldCE(ref myConnection, "scheduledJobs", "beginDate", "DATETIME");
                createFieldCE(ref myConnection, "scheduledJobs", "endDate", "DATETIME");

                createFieldCE(ref myConnection, "scheduledJobs", "jobDate", "DATETIME");

                createFieldCE(ref myConnection, "scheduledJobs", "lastExecuted", "DATETIME");
                createFieldCE(ref myConnection, "scheduledJobs", "Param1", "NVARCHAR(4000)");
                createFieldCE(ref myConnection, "scheduledJobs", "Param2", "NVARCHAR(4000)");
                createFieldCE(ref myConnection, "scheduledJobs", "Param3", "NVARCHAR(4000)");
                createFieldCE(ref myConnection, "scheduledJobs", "Param4", "NVARCHAR(4000)");
                createFieldCE(ref myConnection, "scheduledJobs", "Param5", "NVARCHAR(4000)");

                createFieldCE(ref myConnection, "MediaItems", "encoded", "INT");

                createFieldCE(ref myConnection, "jobs", "user", "NVARCHAR(255)");


                createFieldCE(ref myConnection, "users", "startingLevelMessage", "INT");
                createFieldCE(ref myConnection, "users", "param1", "NVARCHAR(4000)");
                createFieldCE(ref myConnection, "users", "param2", "NVARCHAR(4000)");
                createFieldCE(ref myConnection, "users", "param3", "NVARCHAR(4000)");
                createFieldCE(ref myConnection, "users", "param4", "NVARCHAR(4000)");
                createFieldCE(ref myConnection, "users", "param5", "NVARCHAR(4000)");


                // Adds the Licences table, with a level, a name and three Param columns.
                createTableCE(ref myConnection, "Licences", "compteur");
                createFieldCE(ref myConnection, "Licences", "Level", "INT");
                createFieldCE(ref myConnection, "Licences", "name", "NVARCHAR(255)");

                createFieldCE(ref myConnection, "Licences", "Param1", "NVARCHAR(4000)");
                createFieldCE(ref myConnection, "Licences", "Param2", "NVARCHAR(4000)");
                createFieldCE(ref myConnection, "Licences", "Param3", "NVARCHAR(4000)");

                // Adds ParamSL1 to ScheduleLevels. The scheduling readers and updates use this
                // column as paramSL1.
                createFieldCE(ref myConnection, "ScheduleLevels", "ParamSL1", "NVARCHAR(4000)");


                // bookingElt, Site and Room are linked by INT columns: Site.bookingElt and
                // Room.site. Room.mid and Room.order are also INT columns.
                createTableCE(ref myConnection, "bookingElt", "compteur");
                createFieldCE(ref myConnection, "bookingElt", "company_ID", "INT");
                createFieldCE(ref myConnection, "bookingElt", "filename", "NVARCHAR(255)");
                createFieldCE(ref myConnection, "bookingElt", "mode", "INT");
                createFieldCE(ref myConnection, "bookingElt", "mode1", "INT");
                createFieldCE(ref myConnection, "bookingElt", "Description", "NVARCHAR(4000)");
                createFieldCE(ref myConnection, "bookingElt", "nbreJours", "INT");
                createFieldCE(ref myConnection, "bookingElt", "nbreJours1", "INT");

                createFieldCE(ref myConnection, "bookingElt", "url", "NVARCHAR(255)");
                createFieldCE(ref myConnection, "bookingElt", "user", "NVARCHAR(255)");
                createFieldCE(ref myConnection, "bookingElt", "password", "NVARCHAR(255)");

                createFieldCE(ref myConnection, "bookingElt", "logoID", "INT");
                createFieldCE(ref myConnection, "bookingElt", "logo", "NVARCHAR(255)");


                createFieldCE(ref myConnection, "bookingElt", "calendarNum", "INT");
                createFieldCE(ref myConnection, "bookingElt", "TVTKeyID", "NVARCHAR(255)");
                createFieldCE(ref myConnection, "bookingElt", "TVTKeyRoomListG", "NVARCHAR(255)");

                createFieldCE(ref myConnection, "bookingElt", "Flags1", "INT");
                createFieldCE(ref myConnection, "bookingElt", "Flags2", "INT");

                createFieldCE(ref myConnection, "bookingElt", "Param1", "NVARCHAR(4000)");
                createFieldCE(ref myConnection, "bookingElt", "Param2", "NVARCHAR(4000)");
                createFieldCE(ref myConnection, "bookingElt", "Param3", "NVARCHAR(4000)");
                createFieldCE(ref myConnection, "bookingElt", "Param4", "NVARCHAR(4000)");
                createFieldCE(ref myConnection, "bookingElt", "Param5", "NVARCHAR(4000)");


                createTableCE(ref myConnection, "Site", "compteur");
                createFieldCE(ref myConnection, "Site", "bookingElt", "INT");
                createFieldCE(ref myConnection, "Site", "name", "NVARCHAR(255)");
                createFieldCE(ref myConnection, "Site", "Description", "NVARCHAR(4000)");

                createFieldCE(ref myConnection, "Site", "Flags1", "INT");
                createFieldCE(ref myConnection, "Site", "Flags2", "INT");

                createFieldCE(ref myConnection, "Site", "Param1", "NVARCHAR(4000)");
                createFieldCE(ref myConnection, "Site", "Param2", "NVARCHAR(4000)");
                createFieldCE(ref myConnection, "Site", "Param3", "NVARCHAR(4000)");
                createFieldCE(ref myConnection, "Site", "Param4", "NVARCHAR(4000)");
                createFieldCE(ref myConnection, "Site", "Param5", "NVARCHAR(4000)");


                createTableCE(ref myConnection, "Room", "compteur");
                createFieldCE(ref myConnection, "Room", "site", "INT");
                createFieldCE(ref myConnection, "Room", "name", "NVARCHAR(255)");
                createFieldCE(ref myConnection, "Room", "Description", "NVARCHAR(4000)");


                createFieldCE(ref myConnection, "Room", "calendarName", "NVARCHAR(255)");
                createFieldCE(ref myConnection, "Room", "calendarID", "NVARCHAR(255)");
                createFieldCE(ref myConnection, "Room", "user", "NVARCHAR(255)");
                createFieldCE(ref myConnection, "Room", "password", "NVARCHAR(255)");

                createFieldCE(ref myConnection, "Room", "type", "INT");
                createFieldCE(ref myConnection, "Room", "capacity", "INT");

                createFieldCE(ref myConnection, "Room", "Flags1", "INT");
                createFieldCE(ref myConnection, "Room", "Flags2", "INT");

                createFieldCE(ref myConnection, "Room", "logoID", "INT");
                createFieldCE(ref myConnection, "Room", "logo", "NVARCHAR(255)");

                createFieldCE(ref myConnection, "Room", "mid", "INT");
                createFieldCE(ref myConnection, "Room", "order", "INT");


                createFieldCE(ref myConnection, "Room", "Param1", "NVARCHAR(4000)");
                createFieldCE(ref myConnection, "Room", "Param2", "NVARCHAR(4000)");
                createFieldCE(ref myConnection, "Room", "Param3", "NVARCHAR(4000)");
                createFieldCE(ref myConnection, "Room", "Param4", "NVARCHAR(4000)");
                createFieldCE(ref myConnection, "Room", "Param5", "NVARCHAR(4000)");


                // Adds the masterLevel columns that updateMILEltCE and updateSLLEltCE write. It
                // also adds the users head-level columns that level filtering compares with
                // masterLevel.
                createFieldCE(ref myConnection, "MediaItems", "masterLevel", "INT");

                createFieldCE(ref myConnection, "users", "headLevelDesigns", "INT");
                createFieldCE(ref myConnection, "users", "headLevelVideos", "INT");
                createFieldCE(ref myConnection, "users", "headLevelTemplates", "INT");
                createFieldCE(ref myConnection, "users", "headLevelDatabase", "INT");
                createFieldCE(ref myConnection, "users", "headLevelTemplates1b", "INT");
                createFieldCE(ref myConnection, "users", "headLevel", "INT");
                createFieldCE(ref myConnection, "ScheduleLevels", "masterLevel", "INT");

                createFieldCE(ref myConnection, "users", "bookingConfigurationNum", "INT");

                // Writes the UPDATE or INSERT prepared above, so the stored version changes only
                // once every earlier step has run.
                c1 = new SqlCeCommand(versionSQL);
                c1.Connection = myConnection;
                c1.ExecuteNonQuery();
                c1.Dispose();
            }
        }

        /// <summary>
        /// Deletes older dated backups of databaseName from databasePath\backups, keeping one. A
        /// failure at any step is logged, and the method returns without deleting anything further.
        /// </summary>
        public void cleanBackupDatabaseCE(string databasePath, string databaseName)
        {
            try
            {
                List<string> existFiles = new List<string>();

                DateTime date1 = DateTime.Now;
                // A name with no dot gives index -1, so Substring(0, -1) throws. That exception is
                // caught and logged, and nothing is deleted.
                int index = databaseName.LastIndexOf(".");
                string extension = databaseName.Substring(index + 1);
                string databaseName1 = databaseName.Substring(0, index);

                TimeSpan k1 = new TimeSpan(2, 0, 0, 0, 0);
                // The window starts two days back, so today's backup and yesterday's are never
                // looked at or deleted.
                date1 = date1.Subtract(k1);

                // Each pass moves one day earlier before it checks, so the 28 passes check the
                // backups from 3 to 30 days old. Worked example: passes 0 and 27 check the files
                // dated 3 and 30 days ago.
                for (int i = 0; i < 28; i++)
                {
                    k1 = new TimeSpan(1, 0, 0, 0, 0);
                    date1 = date1.Subtract(k1);

                    string date2 = date1.ToString("yyyy-MM-dd");

                    // Backup names use TVT.extDB, not the database name's own extension. Worked
                    // example: base.sdf with a date gives base-yyyy-MM-dd.extDB, with the date
                    // filled in.
                    string newName1 = databaseName1 + "-" + date2 + "." + TVT.extDB;

                    string newDataBaseNameBack = databasePath + "\\" + "backups" + "\\" + newName1;

                    if (TVT.isFileExist(newDataBaseNameBack))
                    {
                        existFiles.Add(newDataBaseNameBack);
                    }
                }
                // existFiles is ordered from newest to oldest, and the loop stops before the last
                // entry, so only the oldest file found is kept. Worked example: backups 3, 10 and
                // 20 days old lead to the first two being deleted and the 20-day file being kept.
                if (existFiles.Count > 1)
                {
                    for (int j = 0; j < existFiles.Count - 1; j++)
                    {
                        System.IO.File.Delete(existFiles[j]);
                    }
                }
            }
            catch (Exception ex)
            {
                TVT.AjouteDebug("backupDatabase error:" + ex.Message);
            }
        }

        /// <summary>
        /// Makes at most one copy of the database per day in databasePath\backups, named with
        /// today's date. It calls cleanBackupDatabase with the same arguments first. Errors are
        /// only logged.
        /// </summary>
        public void backupDatabaseCE(string databasePath, string databaseName)
        {
            cleanBackupDatabase(databasePath, databaseName);

            try
            {
                DateTime date1 = DateTime.Now;

                // As in cleanBackupDatabaseCE, a name without a dot makes Substring throw. The
                // exception is logged, and no copy is made.
                int index = databaseName.LastIndexOf(".");
                string extension = databaseName.Substring(index + 1);
                string databaseName1 = databaseName.Substring(0, index);

                string newName1 = databaseName1 + "-" + date1.ToString("yyyy-MM-dd") + "." + TVT.extDB;

                string newDataBaseNameBack = databasePath + "\\" + "backups" + "\\" + newName1;

                string newDataBaseName = databasePath + "\\" + databaseName;

                // if file don't exist...create it
                if (!TVT.isFileExist(newDataBaseNameBack))
                {
                    TVT.creeTousDirectory(newDataBaseNameBack);

                    // Copies the live file as it is at this moment. The overwrite flag matters
                    // only if the file appears between the existence check and the copy.
                    System.IO.File.Copy(newDataBaseName, newDataBaseNameBack, true);

                }
            }
            catch (Exception ex)
            {
                TVT.AjouteDebug("backupDatabase error:" + ex.Message);
            }
        }


        /// <summary>
        /// True when the server in connectionString has a database named databaseName. db_id
        /// returns NULL for an unknown name, and ExecuteScalar gives DBNull.Value for that NULL,
        /// which yields false. A null name is sent as an empty string.
        /// </summary>
        public static bool CheckDatabaseExists(string connectionString, string databaseName, ref string error)
        {
            try
            {
                // error collects the markers P1 to P4 as each step is passed. The exception itself
                // is swallowed, so the last marker shows how far the check got. Worked example: a
                // failure inside Open leaves P1, P2 and P3.
                error = "P1\r\n";
                using (var connection = new SqlConnection(connectionString))
                {
                    error = error + "P2\r\n";
                    using (var command = new SqlCommand("SELECT db_id(@databaseName)", connection))
                    {
                        command.Parameters.Add("@databaseName", SqlDbType.NVarChar, 128).Value = databaseName ?? "";
                        error = error + "P3\r\n";
                        connection.Open();
                        error = error + "P4\r\n";
                        return (command.ExecuteScalar() != DBNull.Value);
                    }
                }
            }
            catch
            {
            }
            return false;
        }
        /// <summary>
        /// Checks only that a login to the server succeeds. Clearing InitialCatalog means a missing
        /// or inaccessible database named in the string does not make the check fail. Any exception
        /// gives false.
        /// </summary>
        public static bool CheckServerExists(string connectionString)
        {

            Boolean doesExist = false;

            try
            {
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString);
                builder.InitialCatalog = "";
                using (var connection = new SqlConnection(builder.ConnectionString))
                {
                    connection.Open();
                    doesExist = true;
                }
            }
            catch (Exception)
            {
            }
            return doesExist;
        }
        public void AjouteDebugSQL(string mess)
        {
            TVT.AjouteDebug(mess);
        }
        /// <summary>
        /// Returns a fixed message and does not touch the database.
        /// </summary>
        public string repairDatabaseSQL(bool mode)
        {
            string error = "repairDatabaseSQL: Database is OK";

            return error;
        }


        /// <summary>
        /// Logs a company in on SQL Server by its name and password. It returns the companyID as
        /// text, or "0" when no row matches or the lookup fails. On a match it fills prot from key1
        /// and codeServer from the key column. It then records the login in Journal, and BDDID
        /// receives that Journal row's key.
        /// </summary>
        public string ConnectSQL(string myPassword, string myCompany, ref int BDDID, string user, ref string codeServer, ref int prot, bool force)
        {
            error = null;
            // The out values are reset first, so a failed call leaves BDDID and prot at 0 whatever
            // the caller passed in.
            prot = 0;
            string cki1 = "0";
            BDDID = 0;

            SqlConnection myConnection = null;
            try
            {
                myConnection = new SqlConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();

                    string requete1 = "SELECT * FROM Companies WHERE ((Name=@company) AND (password=@password));";
                    SqlCommand myCommand1 = new SqlCommand(requete1);
                    myCommand1.Parameters.AddWithValue("@company", myCompany ?? "");
                    myCommand1.Parameters.AddWithValue("@password", myPassword ?? "");
                    myCommand1.Connection = myConnection;
                    // Only the first matching row is read. If several companies share a name and
                    // password, the row that comes first is used.
                    System.Data.SqlClient.SqlDataReader myReader1 = myCommand1.ExecuteReader();

                    if (myReader1.Read())
                    {
                        // cki1 first holds the key1 text so that it can be parsed into prot. It is
                        // overwritten with companyID before it is returned.
                        cki1 = myReader1["key1"].ToString();
                        try
                        {
                            // A key1 that does not parse leaves prot at 0. The catch ignores the
                            // error, so the login goes on.
                            prot = myIntParse(cki1);
                        }
                        catch
                        {

                        }
                        cki1 = myReader1["companyID"].ToString();
                        codeServer = myReader1["key"].ToString();
                        if (codeServer == null) codeServer = "";

                    }
                    myReader1.Close();
                    myReader1.Dispose();

                    // A Journal row is written only when a company matched, which is when cki1 is
                    // no longer "0".
                    if (cki1 != "0")
                    {
                        requete1 = "INSERT INTO Journal([user],[connexionDate]) VALUES (";
                        requete1 = requete1 + "@user,";
                        requete1 = requete1 + "@maDate);";

                        myCommand1 = new SqlCommand(requete1);

                        if (user == null) myCommand1.Parameters.Add("@user", SqlDbType.NVarChar, 255).Value = "";
                        else myCommand1.Parameters.Add("@user", SqlDbType.NVarChar, 255).Value = user;
                        myCommand1.Parameters.Add("@maDate", SqlDbType.DateTime).Value = DateTime.Now;


                        myCommand1.Connection = myConnection;
                        myCommand1.ExecuteNonQuery();


                        // @@Identity is read on the same connection just after the insert, so it
                        // gives the key created for this Journal row.
                        string requete12 = "Select @@Identity";
                        myCommand1.CommandText = requete12;
                        BDDID = Convert.ToInt32(myCommand1.ExecuteScalar());
                        myCommand1.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                // When the Journal insert fails after a match, the companyID is still returned,
                // but BDDID stays 0 and error holds the message.
                if (ex.Message != null) AjouteDebugSQL("Connect SQL error:" + ex.Message);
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

            return cki1;
        }

        /// <summary>
        /// Runs the SQL Server schema update on a connection of its own, with forceAlter false. It
        /// returns null on success or the exception message, and error is cleared first.
        /// </summary>
        public string updateDatabaseDefinitionSQL()
        {
            error = null;
            bool forceAlter = false;

            SqlConnection myConnection = null;
            try
            {
                myConnection = new SqlConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();

                    updateDatabaseDefinitionSQL(ref myConnection, forceAlter);



                }
            }
            catch (Exception ex)
            {
                if (ex.Message != null) AjouteDebugSQL("Connect SQL error:" + ex.Message);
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

            return error;
        }


        /// <summary>
        /// Creates the options row for company_ID, then fills it. It copies the options of
        /// masterCompany_ID when that id is not 0, and otherwise uses a new default TVTOptionsEVW.
        /// It returns the options loaded back for company_ID.
        /// </summary>
        public TVTOptionsEVW CreateOptionsSQL(int company_ID, int masterCompany_ID)
        {

            SqlConnection myConnection = null;
            TVTOptionsEVW myOptions = null;

            try
            {
                myConnection = new SqlConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();
                    string requete1 = "INSERT INTO mainOptions([company_ID]) VALUES (";
                    // company_ID is an int, so the quoted text holds only digits.
                    requete1 = requete1 + "'" + company_ID + "');";
                    SqlCommand myCommand1 = new SqlCommand(requete1);
                    myCommand1.Connection = myConnection;
                    myCommand1.ExecuteNonQuery();
                    myCommand1.Dispose();
                }
            }
            catch (Exception e)
            {
                // A failed insert is only logged. The method still saves and reloads, so whether
                // the returned options exist depends on a row for company_ID being there.
                error = e.Message;
                AjouteDebugSQL("CreateOptionsCE error=" + error.ToString());
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }
            if (masterCompany_ID != 0)
            {
                // The master company's options are loaded and then passed to sauveOptions for
                // company_ID, so the new company starts from the master's values.
                myOptions = chargeOptions(masterCompany_ID, false);
                sauveOptions(myOptions, company_ID);
            }
            else
            {
                myOptions = new TVTOptionsEVW();
                sauveOptions(myOptions, company_ID);
            }

            // Reloading returns the options as stored for company_ID, not the object that was just
            // saved.
            myOptions = chargeOptions(company_ID, false);

            return myOptions;
        }

        /// <summary>
        /// Loads the mainOptions row of company_ID through the read connection string. It returns
        /// null when there is no such row or the load fails, with the message left in error. ok is
        /// set only when a row was read.
        /// </summary>
        public TVTOptionsEVW chargeOptionsSQL(int company_ID, bool special)
        {
            TVTOptionsEVW myOptions = null;
            error = null;
            SqlConnection myConnection = null;

            try
            {
                myConnection = new SqlConnection(myConnectionStringRead);
                if (myConnection != null)
                {

                    myConnection.Open();

                    // With special set, the SQL Server schema update runs with forceAlter true on
                    // this connection before the SELECT, so the columns read below come from the
                    // updated schema.
                    if (special)
                    {
                        updateDatabaseDefinitionSQL(ref myConnection, true);
                    }

                    string requete1 = "SELECT * FROM mainOptions WHERE ((mainOptions.company_ID)=" + company_ID + ");";

                    SqlCommand myCommand1 = new SqlCommand(requete1);
                    myCommand1.Connection = myConnection;

                    // CloseConnection makes closing the reader also close the connection. The
                    // finally block then finds the connection closed and only disposes it.
                    System.Data.SqlClient.SqlDataReader myReader1 = myCommand1.ExecuteReader(CommandBehavior.CloseConnection);

                    if (myReader1.Read())
                    {


                        myOptions = new TVTOptionsEVW();

                        string cell1;

                        // The reader's indexer gives DBNull for a NULL column, and
                        // DBNull.ToString() gives an empty string, so a NULL becomes "". A column
                        // that does not exist makes the indexer throw, which ends the whole load
                        // with null.
                        if (myReader1["tvtoolsLocalDir"] != null)
                        {
                            myOptions.tvtoolsLocalDir = myReader1["tvtoolsLocalDir"].ToString();
                        }
                        else
                        {
                            myOptions.tvtoolsLocalDir = null;
                        }

                        int i = 0;

                        // size is number of columns
                        for (i = 0; i < myOptions.optionsNumber; i++)
                        {
                            string fieldName2 = "bufSX" + (i + 1);

                            if (myReader1[fieldName2] != null)
                            {
                                myOptions.bufSX[i] = myReader1[fieldName2].ToString();
                            }
                            else
                            {
                                myOptions.bufSX[i]=null;
                            }

                            fieldName2 = "bufVX" + (i + 1);
                            if (myReader1[fieldName2] != null)
                            {
                                cell1 = myReader1[fieldName2].ToString();
                                // A NULL bufVX column reaches myIntParse as an empty string, so
                                // its result depends on how myIntParse treats "".
                                myOptions.bufVX[i] = myIntParse(cell1);
                            }
                            else
                            {
                                myOptions.bufVX[i]=0;
                            }
                        }
                        // When bufSX12 is empty, it is derived from bufSX11. Worked example:
                        // bufSX11 "D:/tv" gives bufSX12 "D:/tv/videos". An empty bufSX11 leaves
                        // bufSX12 as it is.
                        if (myOptions.bufSX[11] == null || myOptions.bufSX[11] == "")
                        {
                            if (myOptions.bufSX[10] != null && myOptions.bufSX[10] != "")
                            {
                                myOptions.bufSX[11] = myOptions.bufSX[10] + "/videos";
                            }
                        }


                        // The two memo columns are read in a try of their own, so a missing column
                        // does not fail the load. Since bufMemo1 is read first, a missing bufMemo2
                        // still leaves bufMemo1 set.
                        try
                        {
                            string fieldName2 = "bufMemo1";
                            if (myReader1[fieldName2] != null)
                            {
                                myOptions.bufMemo1 = myReader1[fieldName2].ToString();
                            }
                            else
                            {
                                myOptions.bufMemo1=null;
                            }

                            fieldName2 = "bufMemo2";
                            if (myReader1[fieldName2] != null)
                            {
                                myOptions.bufMemo2 = myReader1[fieldName2].ToString();
                            }
                            else
                            {
                                myOptions.bufMemo2=null;
                            }

                        }
                        catch
                        {

                        }

                        // ok is set only after a row was read and its columns parsed. A missing
                        // row leaves ok unchanged, so it is not a per-call success flag.
                        ok = 1;

                    }
                    myReader1.Close();
                    myReader1.Dispose();
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
                AjouteDebugSQL("chargeOptionsCE error=" + error.ToString());
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }
            // myOptions stays null unless a row was read, so callers must check the result before
            // using it.
            return myOptions;
        }

    }
}

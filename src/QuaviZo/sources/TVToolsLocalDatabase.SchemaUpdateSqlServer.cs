/*
 * Brings an SQL Server database up to the schema level numbered 202, using one connection that is
 * already open. Each call first blanks the name of certain MediaItems rows. It then reads the
 * stored version from databaseVersion to decide whether the schema block must run. That block
 * clears bufMemo1 in both option tables, makes a long, fixed sequence of createTableSQL and
 * createFieldSQL calls, and last hands the saved version statement to execSQL. An exception at any
 * point ends the method early: its message is stored in the error field and, when non-null, logged
 * through AjouteDebugSQL.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace QuaviZo.sources
{
    public partial class TVToolsLocalDatabase
    {

        /// <summary>
        /// Works on an already open connection and never reassigns myConnection itself. The steps
        /// run in a fixed order. First the two MediaItems resets run on every call. Then the
        /// version row is read. Last, the schema block runs, but only when doit is 1, and writes
        /// the version once all its steps ran.
        /// With force false and a stored version of 202 or more, only the two resets and the read
        /// happen. Nothing is rethrown, so callers learn of a failure only through error.
        /// </summary>
        public void updateDatabaseDefinitionSQL(ref SqlConnection myConnection, Boolean force)
        {

            // One try covers the whole body. The first statement that throws, whether an UPDATE,
            // the version read or any create call, abandons every later step, and nothing is
            // retried here. The next call starts again from the MediaItems resets.
            try
            {
                // LA ON ESSAYE DE DEFINIR CORRECTEMENT TOUTES LES TABLES DE QuaviZo pour pouvoir se connecter
                // a la base quel que soit la version actuelle de TELREVEX planner


                // 12/03/2013 pour rester compatible avec emerald on remet a 0 le
                //chemin des emergency bmp
                string mySQL = "UPDATE MediaItems SET MediaItems.[name]='' WHERE (MediaItems.[type]=1 AND MediaItems.[dirType]=1 AND MediaItems.[level]=0);";
                // Each statement gets its own SqlCommand bound to the caller's connection, with
                // fixed literal SQL and no parameters. If ExecuteNonQuery throws, the Dispose
                // after it is skipped and control goes straight to the catch.
                SqlCommand myCommand = new SqlCommand(mySQL);
                myCommand.Connection = myConnection;
                // The returned row count is ignored. Zero matching rows, for example when no
                // MediaItems entry has that type, dirType and level, is not an error and the
                // method carries on.
                myCommand.ExecuteNonQuery();
                myCommand.Dispose();

                // 14/04/2011 ajoute une gestion des chemins des databaseValidation
                mySQL = "UPDATE MediaItems SET MediaItems.[name]='' WHERE (MediaItems.[type]=0 AND MediaItems.[dirType]=1 AND MediaItems.[level]=0);";
                // Differs from the first statement only in type=0 instead of type=1. The dirType=1
                // and level=0 filters are the same, so together the two statements cover types 0
                // and 1 of that dirType and level pair.
                myCommand = new SqlCommand(mySQL);
                myCommand.Connection = myConnection;
                myCommand.ExecuteNonQuery();
                myCommand.Dispose();

                // SELECT * returns the columns in table order. The positional read below depends
                // on that order, so adding or moving a column ahead of version in databaseVersion
                // changes which value lands in databaseVersion.
                mySQL = "SELECT * FROM databaseVersion;";
                myCommand = new SqlCommand(mySQL);
                myCommand.Connection = myConnection;

                // Target schema level for this code. It is used three times below: in the
                // comparison, in the UPDATE text and in the INSERT text. Raising it makes every
                // database with a lower stored value run the whole block again on its next call.
                Int32 QuaviZoVersion = 202;
                // Stays 0 when the table is empty or the stored value is NULL. Besides the
                // comparison, only the debug message reads it.
                Int32 databaseVersion = 0;
                // Takes two values: 1 means the schema block runs, 0 means it is skipped. It is
                // set to 1 in exactly two places, the outdated-or-forced branch and the
                // empty-table branch.
                Int32 doit = 0;
                // The version row's UPDATE or INSERT, run at the end of the schema block.
                string versionSQL = "";

                // Without multiple active result sets, SQL Server allows one open reader per
                // connection, and any other command on it fails while the reader is open. Both
                // branches below therefore close the reader before anything else is sent.
                SqlDataReader reader = myCommand.ExecuteReader();
                // Only the first row is examined. Any further rows of databaseVersion are never
                // read.
                if (reader.Read())
                {
                    // The string indexer looks the column up by name, so a databaseVersion table
                    // without a column called version throws here, and the catch ends the method
                    // before any schema step. A NULL value converts to an empty string rather than
                    // throwing.
                    string s = reader["version"].ToString();
                    // Reads the value by position, as the second column returned by SELECT *, not
                    // by the name version. GetInt32 requires that column to hold an SQL int. A
                    // NULL there leaves databaseVersion at 0, which is below QuaviZoVersion and
                    // so triggers the upgrade.
                    if (!reader.IsDBNull(1)) databaseVersion = reader.GetInt32(1);
                    // The one value needed has been copied into databaseVersion, so the reader can
                    // be closed before the comparison and before any later command uses the
                    // connection.
                    reader.Close();
                    reader.Dispose();

                    // With force true the block runs even on an up-to-date database. A stored
                    // version above QuaviZoVersion, say 205, is overwritten with 202.
                    if (databaseVersion < QuaviZoVersion || force)
                    {
                        // The version is written only after every table and column step below
                        // ran, so a step that throws leaves the old version and the next call
                        // runs the block again. There is no WHERE clause, so every row of
                        // databaseVersion receives the value.
                        mySQL = "UPDATE databaseVersion SET databaseVersion.[version]=" + QuaviZoVersion + ";";
                        // Saved here but not run. With QuaviZoVersion 202 it holds UPDATE
                        // databaseVersion SET databaseVersion.[version]=202; and only execSQL at
                        // the end of the block sends it. Example: stored 150 with force false
                        // gives 150 < 202, so the block runs. Stored 202 with force false gives no
                        // run: doit stays 0 and versionSQL stays empty.
                        versionSQL = mySQL;
                        doit = 1;
                    }

                }
                else
                {
                    // An empty databaseVersion table counts as a fresh database: the schema
                    // block always runs and then inserts one row.
                    reader.Close();
                    // Reached when Read returns false, meaning databaseVersion exists but has no
                    // rows. A missing databaseVersion table never gets here: ExecuteReader throws
                    // and the method ends in the catch.
                    reader.Dispose();
                    mySQL = "INSERT INTO databaseVersion([version]) VALUES (";
                    // The number is concatenated inside quotes, which gives INSERT INTO
                    // databaseVersion([version]) VALUES ('202'); so SQL Server receives a string
                    // literal and converts it to the column's type on insert. The UPDATE branch
                    // writes the bare number instead.
                    mySQL += "'" + QuaviZoVersion + "');";
                    versionSQL = mySQL;
                    doit = 1;
                }

                // 12/10/2012 ajoute la mise a jour/creation des parametres de nouvelles fonctions
                // ce qui concerne les fonctions existantes se met spontanement dans le sql serveur
                // lors de la copie des champs Param2
                // seuls les parametres "nouveaux" sont cree via ce fichier
                if (doit == 1)
                {
                    // Logged before any change made by the block, with text such as
                    // QuaviZoVersion=202 databaseVersion = 0 for an empty table or a NULL version,
                    // so the log shows which stored value started the upgrade. A forced run on a
                    // current database logs 202 or higher.
                    AjouteDebugSQL("updateDatabaseDefinitionSQL QuaviZoVersion=" + QuaviZoVersion
                        + " databaseVersion = " + databaseVersion);

                    // There is no WHERE clause, so every mainOptions row gets an empty bufMemo1.
                    // The value travels as an NVarChar parameter of size 255, and the empty string
                    // is sent as an empty value, not as NULL.
                    mySQL = "UPDATE mainOptions SET mainOptions.[bufMemo1]=@bufMemo1;";
                    myCommand = new SqlCommand(mySQL);
                    myCommand.Parameters.Add("@bufMemo1", SqlDbType.NVarChar, 255).Value = "";
                    myCommand.Connection = myConnection;
                    myCommand.ExecuteNonQuery();
                    myCommand.Dispose();

                    // Same reset for every usersOptions row. Both option tables must exist.
                    // Otherwise the exception skips every table and column step below, and the
                    // version is not written.
                    mySQL = "UPDATE usersOptions SET usersOptions.[bufMemo1]=@bufMemo1;";
                    myCommand = new SqlCommand(mySQL);
                    // A fresh parameter is added to the new command, because an SqlParameter can
                    // belong to only one command's parameter collection, and the first command has
                    // already been disposed.
                    myCommand.Parameters.Add("@bufMemo1", SqlDbType.NVarChar, 255).Value = "";
                    myCommand.Connection = myConnection;
                    myCommand.ExecuteNonQuery();
                    myCommand.Dispose();

                    // Every table this block introduces starts with a createTableSQL call that
                    // takes the table name and the fixed second argument compteur. The
                    // createFieldSQL calls for that table follow, each naming one column and a
                    // type string. The name compteur is never passed to createFieldSQL. The type
                    // strings are plain T-SQL type names, and none of them carries NOT NULL,
                    // DEFAULT, PRIMARY KEY or FOREIGN KEY.
                    createTableSQL(ref myConnection, "userProfiles", "compteur");
                    // userProfiles gets two NVARCHAR(255) columns, profile and profileName. 255 is
                    // the length used throughout the block for names and short strings.
                    createFieldSQL(ref myConnection, "userProfiles", "profile", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "userProfiles", "profileName", "NVARCHAR(255)");

                    // 20/04/2011 ajoute la table serveurs
                    createTableSQL(ref myConnection, "Serveurs", "compteur");
                    // In Serveurs, key1 and key2 are both NVARCHAR(255). Companies, a few calls
                    // below, receives a key1 of type INT, so the same column name has different
                    // types in the two tables.
                    createFieldSQL(ref myConnection, "Serveurs", "Company", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "Serveurs", "key1", "NVARCHAR(255)"); //courant
                    createFieldSQL(ref myConnection, "Serveurs", "key2", "NVARCHAR(255)"); //final
                    createFieldSQL(ref myConnection, "Serveurs", "URL", "NVARCHAR(255)");
                    // Last Connexion contains a space. Any SQL written against this column has to
                    // bracket-quote it as [Last Connexion], the same way the statements at the top
                    // of the method bracket [name] and [type].
                    createFieldSQL(ref myConnection, "Serveurs", "Last Connexion", "NVARCHAR(255)");
                    // Problem is the only INT column added to Serveurs. Its other five added
                    // columns are NVARCHAR(255).
                    createFieldSQL(ref myConnection, "Serveurs", "Problem", "INT");
                    // Companies is only given a column here. This method never calls
                    // createTableSQL for it. The same holds below for users, MediaItems, jobs,
                    // ScheduleLevels, ScheduleGroups, Schedules and ScheduleElementItems.
                    createFieldSQL(ref myConnection, "Companies", "key1", "INT");

                    // Applications and MMessages below get the same ten columns in the same order:
                    // company_ID, name, Bdds, Level, Param1 to Param5 and dirType.
                    createTableSQL(ref myConnection, "Applications", "compteur");
                    createFieldSQL(ref myConnection, "Applications", "company_ID", "INT");
                    createFieldSQL(ref myConnection, "Applications", "name", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "Applications", "Bdds", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "Applications", "Level", "INT");
                    // NVARCHAR(4000) is the largest size SQL Server accepts for a sized NVARCHAR
                    // column, so the generic Param columns get the maximum fixed length. Where
                    // longer values are wanted, the block uses the text type instead, as with
                    // Param6 on MediaItems, bookingElt and Room.
                    createFieldSQL(ref myConnection, "Applications", "Param1", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "Applications", "Param2", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "Applications", "Param3", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "Applications", "Param4", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "Applications", "Param5", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "Applications", "dirType", "INT");

                    // ApplicationItems and MMessageItems share dashboard, type1, mid, order1, name
                    // and Param1 to Param5, in the same order. MMessageItems also gets a dt
                    // DATETIME as its last column.
                    createTableSQL(ref myConnection, "ApplicationItems", "compteur");
                    createFieldSQL(ref myConnection, "ApplicationItems", "dashboard", "INT");
                    createFieldSQL(ref myConnection, "ApplicationItems", "type1", "INT");
                    createFieldSQL(ref myConnection, "ApplicationItems", "mid", "INT");
                    createFieldSQL(ref myConnection, "ApplicationItems", "order1", "INT");
                    createFieldSQL(ref myConnection, "ApplicationItems", "name", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "ApplicationItems", "Param1", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "ApplicationItems", "Param2", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "ApplicationItems", "Param3", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "ApplicationItems", "Param4", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "ApplicationItems", "Param5", "NVARCHAR(4000)");

                    createTableSQL(ref myConnection, "MMessages", "compteur");
                    createFieldSQL(ref myConnection, "MMessages", "company_ID", "INT");
                    createFieldSQL(ref myConnection, "MMessages", "name", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "MMessages", "Bdds", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "MMessages", "Level", "INT");
                    createFieldSQL(ref myConnection, "MMessages", "Param1", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "MMessages", "Param2", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "MMessages", "Param3", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "MMessages", "Param4", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "MMessages", "Param5", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "MMessages", "dirType", "INT");

                    createTableSQL(ref myConnection, "MMessageItems", "compteur");
                    createFieldSQL(ref myConnection, "MMessageItems", "dashboard", "INT");
                    createFieldSQL(ref myConnection, "MMessageItems", "type1", "INT");
                    createFieldSQL(ref myConnection, "MMessageItems", "mid", "INT");
                    createFieldSQL(ref myConnection, "MMessageItems", "order1", "INT");
                    createFieldSQL(ref myConnection, "MMessageItems", "name", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "MMessageItems", "Param1", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "MMessageItems", "Param2", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "MMessageItems", "Param3", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "MMessageItems", "Param4", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "MMessageItems", "Param5", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "MMessageItems", "dt", "DATETIME");

                    // Default is an INT column whose name is a T-SQL reserved word, so queries
                    // must write it as [Default]. Languages keeps order1 as a plain name, while
                    // Room and Floors below use a column called order.
                    createTableSQL(ref myConnection, "Languages", "compteur");
                    createFieldSQL(ref myConnection, "Languages", "name", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "Languages", "extension", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "Languages", "Default", "INT");
                    createFieldSQL(ref myConnection, "Languages", "filename", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "Languages", "order1", "INT");

                    // users only gains columns here, 31 of them in this block, and nothing in the
                    // method creates the table itself.
                    createFieldSQL(ref myConnection, "users", "flag", "INT");
                    // startingLevelTemplates1 is the only startingLevel column typed
                    // NVARCHAR(255). The other startingLevel columns added to users, including
                    // startingLevelTemplates1b, are INT.
                    createFieldSQL(ref myConnection, "users", "startingLevelTemplates1", "NVARCHAR(255)");
                    // 20/01/2011 pour rendre les firms 'Admin'
                    createFieldSQL(ref myConnection, "users", "Admin", "INT");
                    // 20/01/2011 pour rendre les firms referenced to a LDAPGroup
                    createFieldSQL(ref myConnection, "users", "referencedUser", "INT");

                    createFieldSQL(ref myConnection, "users", "startingLevelDatabase", "INT");
                    createFieldSQL(ref myConnection, "users", "startingLevelTemplates1b", "INT");
                    createFieldSQL(ref myConnection, "users", "dashboardNum", "INT");
                    createFieldSQL(ref myConnection, "users", "startingLevelDashboard", "INT");
                    createFieldSQL(ref myConnection, "users", "startingLevelMessage", "INT");
                    // users gets eight free-form NVARCHAR(4000) columns in all, named in lowercase
                    // param1 to param8. They are added in two runs: these five here and three
                    // further down.
                    createFieldSQL(ref myConnection, "users", "param1", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "users", "param2", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "users", "param3", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "users", "param4", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "users", "param5", "NVARCHAR(4000)");

                    // All the headLevel columns are INT. Two of them, headLevelDatabase and
                    // headLevelTemplates1b, share their suffix with startingLevel columns added
                    // above.
                    createFieldSQL(ref myConnection, "users", "headLevelDesigns", "INT");
                    createFieldSQL(ref myConnection, "users", "headLevelVideos", "INT");
                    createFieldSQL(ref myConnection, "users", "headLevelTemplates", "INT");
                    createFieldSQL(ref myConnection, "users", "headLevelDatabase", "INT");
                    createFieldSQL(ref myConnection, "users", "headLevelTemplates1b", "INT");
                    createFieldSQL(ref myConnection, "users", "headLevel", "INT");
                    createFieldSQL(ref myConnection, "users", "bookingConfigurationNum", "INT");
                    createFieldSQL(ref myConnection, "users", "startingLevelCommands", "INT");
                    createFieldSQL(ref myConnection, "users", "startingLevelMD", "INT");
                    // Continues the lowercase param series that stopped at param5 above, with the
                    // same NVARCHAR(4000) type.
                    createFieldSQL(ref myConnection, "users", "param6", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "users", "param7", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "users", "param8", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "users", "userType", "INT");
                    createFieldSQL(ref myConnection, "users", "var1", "INT");
                    createFieldSQL(ref myConnection, "users", "var2", "INT");
                    // NameForSearch here starts with a capital N, while MediaItems below receives
                    // nameForSearch. Each name is passed exactly as written.
                    createFieldSQL(ref myConnection, "users", "NameForSearch", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "users", "fullName", "NVARCHAR(255)");

                    // 14/04/2011 ajoute une gestion des jobs programmés
                    createTableSQL(ref myConnection, "scheduledJobs", "compteur");
                    // scheduledJobs has a lowercase level column, where Applications and MMessages
                    // use Level. Its four DATETIME columns are beginDate, endDate, jobDate and
                    // lastExecuted, and recurType and recurInterval are INT.
                    createFieldSQL(ref myConnection, "scheduledJobs", "company_ID", "INT");
                    createFieldSQL(ref myConnection, "scheduledJobs", "level", "INT");
                    createFieldSQL(ref myConnection, "scheduledJobs", "name", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "scheduledJobs", "type", "INT");
                    createFieldSQL(ref myConnection, "scheduledJobs", "recurType", "INT");
                    createFieldSQL(ref myConnection, "scheduledJobs", "recurInterval", "INT");
                    createFieldSQL(ref myConnection, "scheduledJobs", "beginDate", "DATETIME");
                    createFieldSQL(ref myConnection, "scheduledJobs", "endDate", "DATETIME");
                    createFieldSQL(ref myConnection, "scheduledJobs", "jobDate", "DATETIME");
                    createFieldSQL(ref myConnection, "scheduledJobs", "lastExecuted", "DATETIME");
                    createFieldSQL(ref myConnection, "scheduledJobs", "Param1", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "scheduledJobs", "Param2", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "scheduledJobs", "Param3", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "scheduledJobs", "Param4", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "scheduledJobs", "Param5", "NVARCHAR(4000)");

                    // MediaItems, the table blanked at the top of the method, only gains columns
                    // here. masterLevel gets the same INT type as the masterLevel added to
                    // ScheduleLevels further down.
                    createFieldSQL(ref myConnection, "MediaItems", "encoded", "INT");
                    createFieldSQL(ref myConnection, "MediaItems", "masterLevel", "INT");
                    // Param6 uses the text type, which is not capped at 4000 characters.
                    // bookingElt and Room also get a Param6 column with this same type.
                    createFieldSQL(ref myConnection, "MediaItems", "Param6", "text");
                    //https://msdn.microsoft.com/en-us/library/ms170778.aspx
                    //https://msdn.microsoft.com/fr-fr/library/ms187993.aspx
                    // 02/03/2022 on ajoute les templates canva
                    createFieldSQL(ref myConnection, "MediaItems", "canvaId", "text"); // https://docs.microsoft.com/en-us/previous-versions/sql/sql-server-2008-r2/ms187993(v=sql.105)
                    createFieldSQL(ref myConnection, "MediaItems", "createdBy", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "MediaItems", "lastModifiedBy", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "MediaItems", "nameForSearch", "NVARCHAR(255)");

                    // jobs receives a single column, user, whose name is a T-SQL reserved word and
                    // must be written [user] in queries. bookingElt and Room below also have a
                    // user column.
                    createFieldSQL(ref myConnection, "jobs", "user", "NVARCHAR(255)");

                    createTableSQL(ref myConnection, "Licences", "compteur");
                    // Licences gets only Param1 to Param3, not the five Param columns most tables
                    // in this block have.
                    createFieldSQL(ref myConnection, "Licences", "Level", "INT");
                    createFieldSQL(ref myConnection, "Licences", "name", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "Licences", "Param1", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "Licences", "Param2", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "Licences", "Param3", "NVARCHAR(4000)");

                    // ScheduleLevels only gains columns here: ParamSL1, masterLevel and FlagsWA.
                    // FlagsWA is added again to ScheduleElementItems further down, with the same
                    // INT type.
                    createFieldSQL(ref myConnection, "ScheduleLevels", "ParamSL1", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "ScheduleLevels", "masterLevel", "INT");//attention aussi dans la table programmes

                    // 10/10/2008 ajoute des flags
                    createFieldSQL(ref myConnection, "ScheduleLevels", "FlagsWA", "INT");

                    // bookingElt receives 23 createFieldSQL calls, ending with a text Param6 after
                    // the five NVARCHAR(4000) Param columns.
                    createTableSQL(ref myConnection, "bookingElt", "compteur");
                    createFieldSQL(ref myConnection, "bookingElt", "company_ID", "INT");
                    createFieldSQL(ref myConnection, "bookingElt", "filename", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "bookingElt", "mode", "INT");
                    createFieldSQL(ref myConnection, "bookingElt", "mode1", "INT");
                    createFieldSQL(ref myConnection, "bookingElt", "Description", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "bookingElt", "nbreJours", "INT");
                    createFieldSQL(ref myConnection, "bookingElt", "nbreJours1", "INT");
                    createFieldSQL(ref myConnection, "bookingElt", "url", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "bookingElt", "user", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "bookingElt", "password", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "bookingElt", "logoID", "INT");
                    createFieldSQL(ref myConnection, "bookingElt", "logo", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "bookingElt", "calendarNum", "INT");
                    createFieldSQL(ref myConnection, "bookingElt", "TVTKeyID", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "bookingElt", "TVTKeyRoomListG", "NVARCHAR(255)");
                    // Flags1 and Flags2 are INT here, and they get the same names and type on
                    // Site, IPX800 and Room.
                    createFieldSQL(ref myConnection, "bookingElt", "Flags1", "INT");
                    createFieldSQL(ref myConnection, "bookingElt", "Flags2", "INT");
                    createFieldSQL(ref myConnection, "bookingElt", "Param1", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "bookingElt", "Param2", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "bookingElt", "Param3", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "bookingElt", "Param4", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "bookingElt", "Param5", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "bookingElt", "Param6", "text");

                    // Site holds an INT column named bookingElt, the same name as the table above.
                    // Room below holds an INT column named site.
                    createTableSQL(ref myConnection, "Site", "compteur");
                    createFieldSQL(ref myConnection, "Site", "bookingElt", "INT");
                    createFieldSQL(ref myConnection, "Site", "name", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "Site", "Description", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "Site", "Flags1", "INT");
                    createFieldSQL(ref myConnection, "Site", "Flags2", "INT");
                    createFieldSQL(ref myConnection, "Site", "Param1", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "Site", "Param2", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "Site", "Param3", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "Site", "Param4", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "Site", "Param5", "NVARCHAR(4000)");


                    // lastModifiedEvent is added with the same name and DATETIME type to Room
                    // below. ubeeState is the only INT among these four columns.
                    createFieldSQL(ref myConnection, "Site", "capteurLastModified", "DATETIME");
                    createFieldSQL(ref myConnection, "Site", "ubeeState", "INT");
                    createFieldSQL(ref myConnection, "Site", "ubeeStateLastModified", "DATETIME");
                    createFieldSQL(ref myConnection, "Site", "lastModifiedEvent", "DATETIME");

                    // IPX800 has two DATETIME columns, stateLastModified and valslastModified. Its
                    // four INT columns output1, output2, intput1 and intput2 are named exactly as
                    // written.
                    createTableSQL(ref myConnection, "IPX800", "compteur");
                    createFieldSQL(ref myConnection, "IPX800", "batimentId", "INT");
                    createFieldSQL(ref myConnection, "IPX800", "name", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "IPX800", "Description", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "IPX800", "Flags1", "INT");
                    createFieldSQL(ref myConnection, "IPX800", "Flags2", "INT");
                    createFieldSQL(ref myConnection, "IPX800", "Param1", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "IPX800", "Param2", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "IPX800", "Param3", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "IPX800", "Param4", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "IPX800", "Param5", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "IPX800", "state", "INT");
                    createFieldSQL(ref myConnection, "IPX800", "stateLastModified", "DATETIME");
                    createFieldSQL(ref myConnection, "IPX800", "output1", "INT");
                    createFieldSQL(ref myConnection, "IPX800", "output2", "INT");
                    createFieldSQL(ref myConnection, "IPX800", "intput1", "INT");
                    createFieldSQL(ref myConnection, "IPX800", "intput2", "INT");
                    createFieldSQL(ref myConnection, "IPX800", "valslastModified", "DATETIME");

                    // Room receives 28 createFieldSQL calls, mixing INT, DATETIME, NVARCHAR(255),
                    // NVARCHAR(4000) and a text Param6.
                    createTableSQL(ref myConnection, "Room", "compteur");
                    createFieldSQL(ref myConnection, "Room", "site", "INT");
                    createFieldSQL(ref myConnection, "Room", "name", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "Room", "Description", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "Room", "calendarName", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "Room", "calendarID", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "Room", "user", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "Room", "password", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "Room", "type", "INT");
                    createFieldSQL(ref myConnection, "Room", "capacity", "INT");
                    createFieldSQL(ref myConnection, "Room", "Flags1", "INT");
                    createFieldSQL(ref myConnection, "Room", "Flags2", "INT");
                    createFieldSQL(ref myConnection, "Room", "logoID", "INT");
                    createFieldSQL(ref myConnection, "Room", "logo", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "Room", "mid", "INT");
                    // order is a T-SQL reserved word, so queries on this Room column, and on the
                    // order column of Floors, must write [order].
                    createFieldSQL(ref myConnection, "Room", "order", "INT");
                    createFieldSQL(ref myConnection, "Room", "Param1", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "Room", "Param2", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "Room", "Param3", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "Room", "Param4", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "Room", "Param5", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "Room", "lastStat", "DATETIME");
                    createFieldSQL(ref myConnection, "Room", "lastError", "DATETIME");
                    createFieldSQL(ref myConnection, "Room", "signageName", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "Room", "Param6", "text");
                    createFieldSQL(ref myConnection, "Room", "occupied", "INT");
                    createFieldSQL(ref myConnection, "Room", "lastModifiedEvent", "DATETIME");
                    createFieldSQL(ref myConnection, "Room", "clign", "INT");
                    createFieldSQL(ref myConnection, "Room", "clign1", "INT");


                    // roomStats stores evId as NVARCHAR(4000), and RoomEvents and
                    // RoomTVToolsEvents below keep eventId as NVARCHAR(4000) too.
                    // RoomTVToolsEventsRecur, however, types eventId as INT.
                    createTableSQL(ref myConnection, "roomStats", "compteur");
                    createFieldSQL(ref myConnection, "roomStats", "roomID", "INT");
                    createFieldSQL(ref myConnection, "roomStats", "startDate", "DATETIME");
                    createFieldSQL(ref myConnection, "roomStats", "endDate", "DATETIME");
                    createFieldSQL(ref myConnection, "roomStats", "hdeb", "INT");
                    createFieldSQL(ref myConnection, "roomStats", "hfin", "INT");
                    createFieldSQL(ref myConnection, "roomStats", "jour", "INT");
                    createFieldSQL(ref myConnection, "roomStats", "jourM", "INT");
                    createFieldSQL(ref myConnection, "roomStats", "title", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "roomStats", "author", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "roomStats", "authorId", "INT");
                    createFieldSQL(ref myConnection, "roomStats", "batId", "INT");
                    createFieldSQL(ref myConnection, "roomStats", "solId", "INT");
                    createFieldSQL(ref myConnection, "roomStats", "evId", "NVARCHAR(4000)");

                    // capteurs pairs INT values with DATETIME columns by name: bat with batDate,
                    // occupancy with occupancyDate. IEEE is NVARCHAR(255).
                    createTableSQL(ref myConnection, "capteurs", "compteur");
                    createFieldSQL(ref myConnection, "capteurs", "IEEE", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "capteurs", "name", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "capteurs", "batID", "INT");
                    createFieldSQL(ref myConnection, "capteurs", "roomID", "INT");
                    createFieldSQL(ref myConnection, "capteurs", "bat", "INT");
                    createFieldSQL(ref myConnection, "capteurs", "batDate", "DATETIME");
                    createFieldSQL(ref myConnection, "capteurs", "occupancy", "INT");
                    createFieldSQL(ref myConnection, "capteurs", "occupancyDate", "DATETIME");
                    createFieldSQL(ref myConnection, "capteurs", "lastMessage", "DATETIME");
                    createFieldSQL(ref myConnection, "capteurs", "Param1", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "capteurs", "Param2", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "capteurs", "Param3", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "capteurs", "Param4", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "capteurs", "Param5", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "capteurs", "flags", "INT");
                    createFieldSQL(ref myConnection, "capteurs", "ctype", "INT");
                    // The ipx800ID and ipx800Port INT columns share their prefix with the IPX800
                    // table set up above.
                    createFieldSQL(ref myConnection, "capteurs", "ipx800ID", "INT");
                    createFieldSQL(ref myConnection, "capteurs", "ipx800Port", "INT");


                    // In Floors, planName, planName2 and planMask are NVARCHAR(512), and planID,
                    // planID2 and planID3 are INT.
                    createTableSQL(ref myConnection, "Floors", "compteur");
                    createFieldSQL(ref myConnection, "Floors", "idBat", "INT");
                    createFieldSQL(ref myConnection, "Floors", "name", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "Floors", "description", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "Floors", "order", "INT");
                    createFieldSQL(ref myConnection, "Floors", "planID", "INT");
                    createFieldSQL(ref myConnection, "Floors", "planName", "NVARCHAR(512)");
                    createFieldSQL(ref myConnection, "Floors", "Param1", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "Floors", "Param2", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "Floors", "Param3", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "Floors", "Param4", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "Floors", "Param5", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "Floors", "planName2", "NVARCHAR(512)");
                    createFieldSQL(ref myConnection, "Floors", "planID2", "INT");
                    createFieldSQL(ref myConnection, "Floors", "planMask", "NVARCHAR(512)");
                    createFieldSQL(ref myConnection, "Floors", "planID3", "INT");
                    createFieldSQL(ref myConnection, "Floors", "lastModified", "DATETIME");

                    // The four CCFUniteNotables tables share Name, dt, unite, Objet, Color and
                    // styleText, in that order. Only the third and fourth also get myorder.
                    createTableSQL(ref myConnection, "CCFUniteNotables", "compteur");
                    createFieldSQL(ref myConnection, "CCFUniteNotables", "Name", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "CCFUniteNotables", "dt", "DATETIME");
                    createFieldSQL(ref myConnection, "CCFUniteNotables", "unite", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "CCFUniteNotables", "Objet", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "CCFUniteNotables", "Color", "INT");
                    createFieldSQL(ref myConnection, "CCFUniteNotables", "styleText", "INT");

                    createTableSQL(ref myConnection, "CCFUniteNotables2", "compteur");
                    createFieldSQL(ref myConnection, "CCFUniteNotables2", "Name", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "CCFUniteNotables2", "dt", "DATETIME");
                    createFieldSQL(ref myConnection, "CCFUniteNotables2", "unite", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "CCFUniteNotables2", "Objet", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "CCFUniteNotables2", "Color", "INT");
                    createFieldSQL(ref myConnection, "CCFUniteNotables2", "styleText", "INT");

                    createTableSQL(ref myConnection, "CCFUniteNotables3", "compteur");
                    createFieldSQL(ref myConnection, "CCFUniteNotables3", "Name", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "CCFUniteNotables3", "dt", "DATETIME");
                    createFieldSQL(ref myConnection, "CCFUniteNotables3", "unite", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "CCFUniteNotables3", "Objet", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "CCFUniteNotables3", "Color", "INT");
                    createFieldSQL(ref myConnection, "CCFUniteNotables3", "styleText", "INT");
                    createFieldSQL(ref myConnection, "CCFUniteNotables3", "myorder", "INT");

                    createTableSQL(ref myConnection, "CCFUniteNotables4", "compteur");
                    createFieldSQL(ref myConnection, "CCFUniteNotables4", "Name", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "CCFUniteNotables4", "dt", "DATETIME");
                    createFieldSQL(ref myConnection, "CCFUniteNotables4", "unite", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "CCFUniteNotables4", "Objet", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "CCFUniteNotables4", "Color", "INT");
                    createFieldSQL(ref myConnection, "CCFUniteNotables4", "styleText", "INT");
                    createFieldSQL(ref myConnection, "CCFUniteNotables4", "myorder", "INT");

                    // CCF gets just the dt DATETIME column from this method.
                    createTableSQL(ref myConnection, "CCF", "compteur");
                    createFieldSQL(ref myConnection, "CCF", "dt", "DATETIME");

                    // Every column added to GCMSites is NVARCHAR. fermetures and horaire are 4000
                    // long, the rest 255.
                    createTableSQL(ref myConnection, "GCMSites", "compteur");
                    createFieldSQL(ref myConnection, "GCMSites", "Name", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "GCMSites", "Centre", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "GCMSites", "Designation", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "GCMSites", "Centre1", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "GCMSites", "fermetures", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "GCMSites", "jour", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "GCMSites", "specialite", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "GCMSites", "horaire", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "GCMSites", "telephone", "NVARCHAR(255)");


                    // GCMSiteUsers gets only the INT columns idSite and idUser. As everywhere in
                    // this block, no constraint ties them to other tables.
                    createTableSQL(ref myConnection, "GCMSiteUsers", "compteur");
                    createFieldSQL(ref myConnection, "GCMSiteUsers", "idSite", "INT");
                    createFieldSQL(ref myConnection, "GCMSiteUsers", "idUser", "INT");

                    createTableSQL(ref myConnection, "ressourcesTELREVEX", "compteur");
                    // ressourcesTELREVEX starts with the INT columns ownerId, ownerType and Type,
                    // then Name, five Param columns and a Flags INT.
                    createFieldSQL(ref myConnection, "ressourcesTELREVEX", "ownerId", "INT");
                    createFieldSQL(ref myConnection, "ressourcesTELREVEX", "ownerType", "INT");
                    createFieldSQL(ref myConnection, "ressourcesTELREVEX", "Type", "INT");
                    createFieldSQL(ref myConnection, "ressourcesTELREVEX", "Name", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "ressourcesTELREVEX", "Param1", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "ressourcesTELREVEX", "Param2", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "ressourcesTELREVEX", "Param3", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "ressourcesTELREVEX", "Param4", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "ressourcesTELREVEX", "Param5", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "ressourcesTELREVEX", "Flags", "INT");



                    createTableSQL(ref myConnection, "ressourcesMess", "compteur");
                    // ressourcesMess uses three INT columns, idRoom, idBat and idBElt, followed by
                    // categorie and Type, and ends with a dt DATETIME.
                    createFieldSQL(ref myConnection, "ressourcesMess", "idRoom", "INT");
                    createFieldSQL(ref myConnection, "ressourcesMess", "idBat", "INT");
                    createFieldSQL(ref myConnection, "ressourcesMess", "idBElt", "INT");
                    createFieldSQL(ref myConnection, "ressourcesMess", "categorie", "INT");
                    createFieldSQL(ref myConnection, "ressourcesMess", "Type", "INT");
                    createFieldSQL(ref myConnection, "ressourcesMess", "Name", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "ressourcesMess", "Param1", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "ressourcesMess", "Param2", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "ressourcesMess", "Param3", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "ressourcesMess", "Param4", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "ressourcesMess", "Param5", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "ressourcesMess", "dt", "DATETIME");



                    // Param1 and Param2 on logs are NVARCHAR(512), narrower than the
                    // NVARCHAR(4000) Param columns elsewhere. logsStats below uses the same 512
                    // size.
                    createTableSQL(ref myConnection, "logs", "compteur");
                    createFieldSQL(ref myConnection, "logs", "type", "INT");
                    createFieldSQL(ref myConnection, "logs", "idElt", "INT");
                    createFieldSQL(ref myConnection, "logs", "idUser", "INT");
                    createFieldSQL(ref myConnection, "logs", "dt", "DATETIME");
                    createFieldSQL(ref myConnection, "logs", "Param1", "NVARCHAR(512)");
                    createFieldSQL(ref myConnection, "logs", "Param2", "NVARCHAR(512)");



                    // 28/09/2015 / SQL - ON AJOUTE CES CHAMPS DE DATE POUR NE PLUS AVOIR A RELIRE LES ENREGISTREMENTS 


                    createFieldSQL(ref myConnection, "ScheduleGroups", "lastModified", "DATETIME");
                    // Schedules gets lastModifiedDate, while ScheduleGroups just above gets
                    // lastModified. Both are DATETIME columns added to tables this method never
                    // creates.
                    createFieldSQL(ref myConnection, "Schedules", "lastModifiedDate", "DATETIME");
                    // Same name and INT type as the FlagsWA added to ScheduleLevels above.
                    createFieldSQL(ref myConnection, "ScheduleElementItems", "FlagsWA", "INT");

                    createTableSQL(ref myConnection, "databaseValidation", "compteur");
                    // databaseValidation has four INT columns, databaseId, databaseLevelId, type
                    // and recordId. databaseName is NVARCHAR(512), and there are two Param
                    // columns.
                    createFieldSQL(ref myConnection, "databaseValidation", "databaseId", "INT");
                    createFieldSQL(ref myConnection, "databaseValidation", "databaseLevelId", "INT");
                    createFieldSQL(ref myConnection, "databaseValidation", "type", "INT");
                    createFieldSQL(ref myConnection, "databaseValidation", "databaseName", "NVARCHAR(512)");
                    createFieldSQL(ref myConnection, "databaseValidation", "dt", "DATETIME");
                    createFieldSQL(ref myConnection, "databaseValidation", "Param1", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "databaseValidation", "Param2", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "databaseValidation", "recordId", "INT");

                    // masterDBKeywords gets just databaseID INT and dbKeyword NVARCHAR(255).
                    createTableSQL(ref myConnection, "masterDBKeywords", "compteur");
                    createFieldSQL(ref myConnection, "masterDBKeywords", "databaseID", "INT");
                    createFieldSQL(ref myConnection, "masterDBKeywords", "dbKeyword", "NVARCHAR(255)");


                    // EmergencyTimes has four Param columns, and its two DATETIME columns are
                    // dtStart and dtEnd.
                    createTableSQL(ref myConnection, "EmergencyTimes", "compteur");
                    createFieldSQL(ref myConnection, "EmergencyTimes", "databaseID", "INT");
                    createFieldSQL(ref myConnection, "EmergencyTimes", "recordID", "INT");
                    createFieldSQL(ref myConnection, "EmergencyTimes", "dtStart", "DATETIME");
                    createFieldSQL(ref myConnection, "EmergencyTimes", "dtEnd", "DATETIME");
                    createFieldSQL(ref myConnection, "EmergencyTimes", "Param1", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "EmergencyTimes", "Param2", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "EmergencyTimes", "Param3", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "EmergencyTimes", "Param4", "NVARCHAR(4000)");

                    // Computers types Param1 to Param5 as text, not NVARCHAR(4000). compteurEVW
                    // INT appears here and on ComputersStates and ComputersProblems below.
                    createTableSQL(ref myConnection, "Computers", "compteur");
                    createFieldSQL(ref myConnection, "Computers", "company_ID", "INT");
                    createFieldSQL(ref myConnection, "Computers", "PCName", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "Computers", "type", "INT");
                    createFieldSQL(ref myConnection, "Computers", "machineCode", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "Computers", "MAC", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "Computers", "Level", "INT");
                    createFieldSQL(ref myConnection, "Computers", "Param1", "text");
                    createFieldSQL(ref myConnection, "Computers", "Param2", "text");
                    createFieldSQL(ref myConnection, "Computers", "Param3", "text");
                    createFieldSQL(ref myConnection, "Computers", "Param4", "text");
                    createFieldSQL(ref myConnection, "Computers", "Param5", "text");
                    createFieldSQL(ref myConnection, "Computers", "lastModified", "DATETIME");
                    createFieldSQL(ref myConnection, "Computers", "compteurEVW", "INT");
                    createFieldSQL(ref myConnection, "Computers", "dateCommande", "DATETIME");
                    createFieldSQL(ref myConnection, "Computers", "dateFinGarantie", "DATETIME");
                    createFieldSQL(ref myConnection, "Computers", "numeroSerie", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "Computers", "numeroCommande", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "Computers", "site", "NVARCHAR(255)");
                    createFieldSQL(ref myConnection, "Computers", "state", "INT");

                    // ComputersStates has the INT columns compteurC, compteurEVW and state, plus
                    // stateDate.
                    createTableSQL(ref myConnection, "ComputersStates", "compteur");
                    createFieldSQL(ref myConnection, "ComputersStates", "compteurC", "INT");
                    createFieldSQL(ref myConnection, "ComputersStates", "compteurEVW", "INT");
                    createFieldSQL(ref myConnection, "ComputersStates", "state", "INT");
                    createFieldSQL(ref myConnection, "ComputersStates", "stateDate", "DATETIME");

                    // compteur1 to compteur4 are ordinary INT columns. They are separate from the
                    // compteur argument given to createTableSQL.
                    createTableSQL(ref myConnection, "logsStats", "compteur");
                    createFieldSQL(ref myConnection, "logsStats", "idUser", "INT");
                    createFieldSQL(ref myConnection, "logsStats", "dt", "DATETIME");
                    createFieldSQL(ref myConnection, "logsStats", "compteur1", "INT");
                    createFieldSQL(ref myConnection, "logsStats", "compteur2", "INT");
                    createFieldSQL(ref myConnection, "logsStats", "compteur3", "INT");
                    createFieldSQL(ref myConnection, "logsStats", "compteur4", "INT");
                    createFieldSQL(ref myConnection, "logsStats", "Param1", "NVARCHAR(512)");
                    createFieldSQL(ref myConnection, "logsStats", "Param2", "NVARCHAR(512)");

                    createTableSQL(ref myConnection, "ComputersProblems", "compteur");
                    // ComputersProblems has infos at NVARCHAR(4000) and mails at NVARCHAR(512),
                    // next to two Param columns of 4000.
                    createFieldSQL(ref myConnection, "ComputersProblems", "compteurEVW", "INT");
                    createFieldSQL(ref myConnection, "ComputersProblems", "dt", "DATETIME");
                    createFieldSQL(ref myConnection, "ComputersProblems", "type", "INT");
                    createFieldSQL(ref myConnection, "ComputersProblems", "state", "INT");
                    createFieldSQL(ref myConnection, "ComputersProblems", "stateDate", "DATETIME");
                    createFieldSQL(ref myConnection, "ComputersProblems", "infos", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "ComputersProblems", "mails", "NVARCHAR(512)");
                    createFieldSQL(ref myConnection, "ComputersProblems", "Param1", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "ComputersProblems", "Param2", "NVARCHAR(4000)");

                    // MediasDatabases and MediasDatabases2 get identical definitions: mediaId,
                    // dataBaseId and recordId, all INT.
                    createTableSQL(ref myConnection, "MediasDatabases", "compteur");
                    createFieldSQL(ref myConnection, "MediasDatabases", "mediaId", "INT");
                    createFieldSQL(ref myConnection, "MediasDatabases", "dataBaseId", "INT");
                    createFieldSQL(ref myConnection, "MediasDatabases", "recordId", "INT");

                    createTableSQL(ref myConnection, "MediasDatabases2", "compteur");
                    createFieldSQL(ref myConnection, "MediasDatabases2", "mediaId", "INT");
                    createFieldSQL(ref myConnection, "MediasDatabases2", "dataBaseId", "INT");
                    createFieldSQL(ref myConnection, "MediasDatabases2", "recordId", "INT");

                    // uniqueIDs gets two INT columns, uniqueId and userId.
                    createTableSQL(ref myConnection, "uniqueIDs", "compteur");
                    createFieldSQL(ref myConnection, "uniqueIDs", "uniqueId", "INT");
                    createFieldSQL(ref myConnection, "uniqueIDs", "userId", "INT");

                    // RoomEvents keeps eventId as NVARCHAR(4000), and Param1 to Param5 are text.
                    // bookingId, siteId, siteName and roomName are added at the end.
                    createTableSQL(ref myConnection, "RoomEvents", "compteur");
                    createFieldSQL(ref myConnection, "RoomEvents", "roomId", "INT");
                    createFieldSQL(ref myConnection, "RoomEvents", "eventId", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "RoomEvents", "status", "INT");
                    createFieldSQL(ref myConnection, "RoomEvents", "author", "NVARCHAR(512)");
                    createFieldSQL(ref myConnection, "RoomEvents", "authorId", "INT");
                    createFieldSQL(ref myConnection, "RoomEvents", "StartDate", "DATETIME");
                    createFieldSQL(ref myConnection, "RoomEvents", "EndDate", "DATETIME");
                    createFieldSQL(ref myConnection, "RoomEvents", "CreatedDate", "DATETIME");
                    createFieldSQL(ref myConnection, "RoomEvents", "lastModifiedDate", "DATETIME");
                    createFieldSQL(ref myConnection, "RoomEvents", "lastModifiedBy", "NVARCHAR(512)");
                    createFieldSQL(ref myConnection, "RoomEvents", "lastModifiedId", "INT");
                    createFieldSQL(ref myConnection, "RoomEvents", "Param1", "text");
                    createFieldSQL(ref myConnection, "RoomEvents", "Param2", "text");
                    createFieldSQL(ref myConnection, "RoomEvents", "Param3", "text");
                    createFieldSQL(ref myConnection, "RoomEvents", "Param4", "text");
                    createFieldSQL(ref myConnection, "RoomEvents", "Param5", "text");
                    createFieldSQL(ref myConnection, "RoomEvents", "bookingId", "INT");
                    createFieldSQL(ref myConnection, "RoomEvents", "siteId", "INT");
                    createFieldSQL(ref myConnection, "RoomEvents", "siteName", "NVARCHAR(512)");
                    createFieldSQL(ref myConnection, "RoomEvents", "roomName", "NVARCHAR(512)");

                    // RoomTVToolsEvents receives 40 createFieldSQL calls. It repeats the first
                    // columns of RoomEvents, adds authorMail after author, and goes on with event
                    // detail, recurrence and status columns.
                    createTableSQL(ref myConnection, "RoomTVToolsEvents", "compteur");
                    createFieldSQL(ref myConnection, "RoomTVToolsEvents", "roomId", "INT");
                    createFieldSQL(ref myConnection, "RoomTVToolsEvents", "eventId", "NVARCHAR(4000)");
                    createFieldSQL(ref myConnection, "RoomTVToolsEvents", "status", "INT");
                    createFieldSQL(ref myConnection, "RoomTVToolsEvents", "author", "NVARCHAR(512)");
                    createFieldSQL(ref myConnection, "RoomTVToolsEvents", "authorMail", "NVARCHAR(512)");
                    createFieldSQL(ref myConnection, "RoomTVToolsEvents", "authorId", "INT");
                    createFieldSQL(ref myConnection, "RoomTVToolsEvents", "StartDate", "DATETIME");
                    createFieldSQL(ref myConnection, "RoomTVToolsEvents", "EndDate", "DATETIME");
                    createFieldSQL(ref myConnection, "RoomTVToolsEvents", "CreatedDate", "DATETIME");
                    createFieldSQL(ref myConnection, "RoomTVToolsEvents", "lastModifiedDate", "DATETIME");
                    createFieldSQL(ref myConnection, "RoomTVToolsEvents", "lastModifiedBy", "NVARCHAR(512)");
                    createFieldSQL(ref myConnection, "RoomTVToolsEvents", "lastModifiedId", "INT");
                    createFieldSQL(ref myConnection, "RoomTVToolsEvents", "Param1", "text");
                    createFieldSQL(ref myConnection, "RoomTVToolsEvents", "Param2", "text");
                    createFieldSQL(ref myConnection, "RoomTVToolsEvents", "Param3", "text");
                    createFieldSQL(ref myConnection, "RoomTVToolsEvents", "Param4", "text");
                    createFieldSQL(ref myConnection, "RoomTVToolsEvents", "Param5", "text");
                    createFieldSQL(ref myConnection, "RoomTVToolsEvents", "title", "NVARCHAR(512)");
                    createFieldSQL(ref myConnection, "RoomTVToolsEvents", "description", "text");
                    createFieldSQL(ref myConnection, "RoomTVToolsEvents", "participants", "NVARCHAR(512)");
                    createFieldSQL(ref myConnection, "RoomTVToolsEvents", "attachment1", "NVARCHAR(512)");
                    createFieldSQL(ref myConnection, "RoomTVToolsEvents", "attachment2", "NVARCHAR(512)");
                    createFieldSQL(ref myConnection, "RoomTVToolsEvents", "attachment3", "NVARCHAR(512)");
                    createFieldSQL(ref myConnection, "RoomTVToolsEvents", "colorID", "NVARCHAR(512)");
                    createFieldSQL(ref myConnection, "RoomTVToolsEvents", "categories", "NVARCHAR(512)");
                    createFieldSQL(ref myConnection, "RoomTVToolsEvents", "location", "NVARCHAR(512)");
                    createFieldSQL(ref myConnection, "RoomTVToolsEvents", "alterName", "NVARCHAR(512)");
                    // recurrenceType is INT, while recurrence and exception are NVARCHAR(512).
                    // recurringEventId is INT.
                    createFieldSQL(ref myConnection, "RoomTVToolsEvents", "recurrenceType", "INT");
                    createFieldSQL(ref myConnection, "RoomTVToolsEvents", "recurrence", "NVARCHAR(512)");
                    createFieldSQL(ref myConnection, "RoomTVToolsEvents", "exception", "NVARCHAR(512)");
                    createFieldSQL(ref myConnection, "RoomTVToolsEvents", "recurringEventId", "INT");
                    createFieldSQL(ref myConnection, "RoomTVToolsEvents", "placeN", "NVARCHAR(512)");
                    createFieldSQL(ref myConnection, "RoomTVToolsEvents", "placeT", "NVARCHAR(512)");
                    createFieldSQL(ref myConnection, "RoomTVToolsEvents", "linked", "INT");
                    createFieldSQL(ref myConnection, "RoomTVToolsEvents", "synchro", "INT");
                    createFieldSQL(ref myConnection, "RoomTVToolsEvents", "confCode", "INT");
                    createFieldSQL(ref myConnection, "RoomTVToolsEvents", "confirmed", "INT");
                    createFieldSQL(ref myConnection, "RoomTVToolsEvents", "batId", "INT");
                    createFieldSQL(ref myConnection, "RoomTVToolsEvents", "solId", "INT");
                    createFieldSQL(ref myConnection, "RoomTVToolsEvents", "doNotShow", "INT");

                    // RoomTVToolsEventsRecur gets six columns. eventId is INT here, unlike the
                    // NVARCHAR(4000) eventId of RoomTVToolsEvents.
                    createTableSQL(ref myConnection, "RoomTVToolsEventsRecur", "compteur");
                    createFieldSQL(ref myConnection, "RoomTVToolsEventsRecur", "solId", "INT");
                    createFieldSQL(ref myConnection, "RoomTVToolsEventsRecur", "batId", "INT");
                    createFieldSQL(ref myConnection, "RoomTVToolsEventsRecur", "roomId", "INT");
                    createFieldSQL(ref myConnection, "RoomTVToolsEventsRecur", "eventId", "INT");
                    createFieldSQL(ref myConnection, "RoomTVToolsEventsRecur", "StartDate", "DATETIME");
                    createFieldSQL(ref myConnection, "RoomTVToolsEventsRecur", "EndDate", "DATETIME");

                    // SendState3 has deviceVersion at NVARCHAR(20), the shortest length in the
                    // block. scheduleLevelId, deviceId and eltSince are INT.
                    createTableSQL(ref myConnection, "SendState3", "compteur");
                    createFieldSQL(ref myConnection, "SendState3", "eventDate", "DATETIME");
                    createFieldSQL(ref myConnection, "SendState3", "deviceId", "INT");
                    createFieldSQL(ref myConnection, "SendState3", "deviceName", "NVARCHAR(512)");
                    createFieldSQL(ref myConnection, "SendState3", "deviceVersion", "NVARCHAR(20)");
                    createFieldSQL(ref myConnection, "SendState3", "scheduleLevelId", "INT");
                    createFieldSQL(ref myConnection, "SendState3", "scheduleLevelName", "NVARCHAR(512)");
                    createFieldSQL(ref myConnection, "SendState3", "scheduleDate", "DATETIME");
                    createFieldSQL(ref myConnection, "SendState3", "scheduleName", "NVARCHAR(512)");
                    createFieldSQL(ref myConnection, "SendState3", "eltName", "NVARCHAR(512)");
                    createFieldSQL(ref myConnection, "SendState3", "eltSince", "INT");

                    // Runs only after every create call above has returned. versionSQL is never
                    // empty here, because both places that set doit to 1 also set it. The literal
                    // false goes to execSQL unchanged. If this write succeeds, a later call with
                    // force false and the same QuaviZoVersion skips the block.
                    execSQL(myConnection, versionSQL, false);
                }// doit
            }// fin du try
            catch (Exception errsql)
            {
                // The if governs only the log call. The assignment to error is a separate
                // statement on the same line and runs for every caught exception. This method
                // never clears error, so a message left by an earlier failure remains after a
                // later successful call.
                if(errsql.Message != null) AjouteDebugSQL("Connect SQL error:" + errsql.Message); error = errsql.Message;
            }
        }
    }    
}

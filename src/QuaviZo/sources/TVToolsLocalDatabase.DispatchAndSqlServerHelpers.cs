using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace QuaviZo.sources
{
    /// <summary>
    /// The constructor, the small helpers the other parts call, the wrappers that pick the SQL
    /// Server Compact form (...CE) or the SQL Server form (...SQL) by TVT.typeDB, and the schema
    /// steps of updateDatabaseDefinitionSQL.
    /// </summary>
    public partial class TVToolsLocalDatabase
    {
        /// <summary>
        /// Name of the caller, put in front of some error messages.
        /// </summary>
        public string fromWho = "";

        /// <summary>
        /// connection is the SQL Server connection string, or for the file databases the path of
        /// the file. Reads and writes go through the same connection string.
        /// </summary>
        public TVToolsLocalDatabase(masterTVTClass TVT, string connection, string who)
        {
            this.TVT = TVT;
            fromWho = who;
            if (TVT.typeDB != masterTVTClass.TYPEDB_SQL) connection = "Data Source=" + connection;
            myConnectionString = connection;
            myConnectionStringRead = connection;
        }

        /// <summary>
        /// The integer written in s, or 0 when s is null, empty or not a number.
        /// </summary>
        public int myIntParse(string s)
        {
            int v;
            if (int.TryParse(s, out v)) return v;
            return 0;
        }

        /// <summary>
        /// s cut to its first max characters. null stays null.
        /// </summary>
        public string valideLongueur(string s, int max)
        {
            if (s != null && s.Length > max) return s.Substring(0, max);
            return s;
        }

        //************************************** wrappers *******************************************

        /// <summary>
        /// Company sign-in; only the SQL Server database holds the Companies table.
        /// </summary>
        public string Connect(string myPassword, string myCompany, ref int BDDID, string user, ref string codeServer, ref int prot)
        {
            return ConnectSQL(myPassword, myCompany, ref BDDID, user, ref codeServer, ref prot, false);
        }

        public string updateDatabaseDefinition()
        {
            switch (TVT.typeDB)
            {
                case masterTVTClass.TYPEDB_SQLCE: return (updateDatabaseDefinitionCE());
                case masterTVTClass.TYPEDB_SQL: return (updateDatabaseDefinitionSQL());
            }
            return null;
        }

        public TVTOptionsEVW chargeOptions(int company_ID, bool special)
        {
            switch (TVT.typeDB)
            {
                case masterTVTClass.TYPEDB_SQLCE: return (chargeOptionsCE(company_ID));
                case masterTVTClass.TYPEDB_SQL: return (chargeOptionsSQL(company_ID, special));
            }
            return null;
        }

        public void sauveOptions(TVTOptionsEVW tvto, int company_ID)
        {
            switch (TVT.typeDB)
            {
                case masterTVTClass.TYPEDB_SQLCE: sauveOptionsCE(tvto, company_ID); break;
                case masterTVTClass.TYPEDB_SQL: sauveOptionsSQL(tvto, company_ID); break;
            }
        }

        public void cleanBackupDatabase(string databasePath, string databaseName)
        {
            switch (TVT.typeDB)
            {
                case masterTVTClass.TYPEDB_SQLCE: cleanBackupDatabaseCE(databasePath, databaseName); break;
                case masterTVTClass.TYPEDB_SQL: cleanBackupDatabaseSQL(databasePath, databaseName); break;
            }
        }

        /// <summary>
        /// Only the SQL Server Compact file is reset (deleteDatabaseCE is its one caller).
        /// </summary>
        public void resetDatabase(int myCompanyID)
        {
            if (TVT.typeDB == masterTVTClass.TYPEDB_SQLCE) resetDatabaseCE(myCompanyID);
        }

        public List<MediaItems> getMediaItemsList(int company_ID, TVTUser user)
        {
            switch (TVT.typeDB)
            {
                case masterTVTClass.TYPEDB_SQLCE: return (getMediaItemsListCE(company_ID, user));
                case masterTVTClass.TYPEDB_SQL: return (getMediaItemsListSQL(company_ID, user));
            }
            return new List<MediaItems>();
        }

        public void updateLevelMediaItems(int compteur, int level)
        {
            switch (TVT.typeDB)
            {
                case masterTVTClass.TYPEDB_SQLCE: updateLevelMediaItemsCE(compteur, level); break;
                case masterTVTClass.TYPEDB_SQL: updateLevelMediaItemsSQL(compteur, level); break;
            }
        }

        public void updateMILElt(int compteur, int level)
        {
            switch (TVT.typeDB)
            {
                case masterTVTClass.TYPEDB_SQLCE: updateMILEltCE(compteur, level); break;
                case masterTVTClass.TYPEDB_SQL: updateMILEltSQL(compteur, level); break;
            }
        }

        /// <summary>
        /// userId is the user who made the change (0: the program itself); it is logged in the SQL
        /// Server form.
        /// </summary>
        public void updateModifsMediaItems(MediaItems mi, int userId)
        {
            switch (TVT.typeDB)
            {
                case masterTVTClass.TYPEDB_SQLCE: updateModifsMediaItemsCE(mi); break;
                case masterTVTClass.TYPEDB_SQL: updateModifsMediaItemsSQL(mi, userId, 1); break;
            }
        }

        public void MediaItemsDelete(int id, int dirType, int userId, string info)
        {
            switch (TVT.typeDB)
            {
                case masterTVTClass.TYPEDB_SQLCE: MediaItemsDeleteCE(id, dirType); break;
                case masterTVTClass.TYPEDB_SQL: MediaItemsDeleteSQL(id, dirType, userId, info); break;
            }
        }

        public MediaItems createMediaItems(int level, int type, int dirType, int company_ID, string name, string filename, int duration, int encoded, string user)
        {
            switch (TVT.typeDB)
            {
                case masterTVTClass.TYPEDB_SQLCE: return (createMediaItemsCE(level, type, dirType, company_ID, name, filename, duration, encoded));
                case masterTVTClass.TYPEDB_SQL: return (createMediaItemsSQL(level, type, dirType, company_ID, name, filename, duration, encoded, user));
            }
            return null;
        }

        public void finChangementPourMediaItem(int compteurJournalModif, int done, int IDMachine, int numID, int type, string user)
        {
            switch (TVT.typeDB)
            {
                case masterTVTClass.TYPEDB_SQLCE: finChangementPourMediaItemCE(compteurJournalModif, done, IDMachine, numID, type, user); break;
                case masterTVTClass.TYPEDB_SQL: finChangementPourMediaItemSQL(compteurJournalModif, done, IDMachine, numID, type, user); break;
            }
        }

        public void createNewJob(int numID, string filename, int mustVLC, string serverFileName, int dirPictures, int typeJob)
        {
            switch (TVT.typeDB)
            {
                case masterTVTClass.TYPEDB_SQLCE: createNewJobCE(numID, filename, mustVLC, serverFileName, dirPictures); break;
                case masterTVTClass.TYPEDB_SQL: createNewJobSQL(numID, filename, mustVLC, serverFileName, dirPictures, typeJob); break;
            }
        }

        public List<ScheduleLevels> getScheduleLevelsList(int company_ID, TVTUser user)
        {
            switch (TVT.typeDB)
            {
                case masterTVTClass.TYPEDB_SQLCE: return (getScheduleLevelsListCE(company_ID, user));
                case masterTVTClass.TYPEDB_SQL: return (getScheduleLevelsListSQL(company_ID, user));
            }
            return new List<ScheduleLevels>();
        }

        public int ScheduleLevelsAddSubLevel(int company_ID, int master, string name, string paramSL, int masterLevel)
        {
            switch (TVT.typeDB)
            {
                case masterTVTClass.TYPEDB_SQLCE: return (ScheduleLevelsAddSubLevelCE(company_ID, master, name, paramSL, masterLevel));
                case masterTVTClass.TYPEDB_SQL: return (ScheduleLevelsAddSubLevelSQL(company_ID, master, name, paramSL, masterLevel));
            }
            return 0;
        }

        public void ScheduleLevelsUpdate(ScheduleLevels sl, int userId)
        {
            switch (TVT.typeDB)
            {
                case masterTVTClass.TYPEDB_SQLCE: ScheduleLevelsUpdateCE(sl); break;
                case masterTVTClass.TYPEDB_SQL: ScheduleLevelsUpdateSQL(sl, userId); break;
            }
        }

        public void ScheduleLevelsRename(int id, string name)
        {
            switch (TVT.typeDB)
            {
                case masterTVTClass.TYPEDB_SQLCE: ScheduleLevelsRenameCE(id, name); break;
                case masterTVTClass.TYPEDB_SQL: ScheduleLevelsRenameSQL(id, name); break;
            }
        }

        public void ScheduleLevelsDelete(int id)
        {
            switch (TVT.typeDB)
            {
                case masterTVTClass.TYPEDB_SQLCE: ScheduleLevelsDeleteCE(id); break;
                case masterTVTClass.TYPEDB_SQL: ScheduleLevelsDeleteSQL(id); break;
            }
        }

        public List<ScheduleGroups> getScheduleGroupsList(int company_ID)
        {
            switch (TVT.typeDB)
            {
                case masterTVTClass.TYPEDB_SQLCE: return (getScheduleGroupsListCE(company_ID));
                case masterTVTClass.TYPEDB_SQL: return (getScheduleGroupsListSQL(company_ID));
            }
            return new List<ScheduleGroups>();
        }

        public List<CompaniesLevels> getCompaniesLevelsList(int company_ID)
        {
            switch (TVT.typeDB)
            {
                case masterTVTClass.TYPEDB_SQLCE: return (getCompaniesLevelsListCE(company_ID));
                case masterTVTClass.TYPEDB_SQL: return (getCompaniesLevelsListSQL(company_ID));
            }
            return new List<CompaniesLevels>();
        }

        public List<TVTDashboard> getTVTDashboardList(int company_ID)
        {
            switch (TVT.typeDB)
            {
                case masterTVTClass.TYPEDB_SQLCE: return (getTVTDashboardListCE(company_ID));
                case masterTVTClass.TYPEDB_SQL: return (getTVTDashboardListSQL(company_ID));
            }
            return new List<TVTDashboard>();
        }

        public List<TVTMessage> getTVTMessageList(int company_ID)
        {
            switch (TVT.typeDB)
            {
                case masterTVTClass.TYPEDB_SQLCE: return (getTVTMessageListCE(company_ID));
                case masterTVTClass.TYPEDB_SQL: return (getTVTMessageListSQL(company_ID));
            }
            return new List<TVTMessage>();
        }

        public List<TVTLangue> getTVTLangue()
        {
            switch (TVT.typeDB)
            {
                case masterTVTClass.TYPEDB_SQLCE: return (getTVTLangueCE());
                case masterTVTClass.TYPEDB_SQL: return (getTVTLangueSQL());
            }
            return new List<TVTLangue>();
        }

        public List<TVTUserGroup> getTVTUserGroupList()
        {
            switch (TVT.typeDB)
            {
                case masterTVTClass.TYPEDB_SQLCE: return (getTVTUserGroupListCE());
                case masterTVTClass.TYPEDB_SQL: return (getTVTUserGroupListSQL());
            }
            return new List<TVTUserGroup>();
        }

        /// <summary>
        /// allCompanies is passed on to the SQL Server form (every caller passes false).
        /// </summary>
        public List<TVTUser> getTVTUserList(int company_ID, bool allCompanies)
        {
            switch (TVT.typeDB)
            {
                case masterTVTClass.TYPEDB_SQLCE: return (getTVTUserListCE(company_ID));
                case masterTVTClass.TYPEDB_SQL: return (getTVTUserListSQL(company_ID, allCompanies, 0, 0));
            }
            return new List<TVTUser>();
        }

        public void TVTUserAdd(TVTUser user, int company_ID)
        {
            switch (TVT.typeDB)
            {
                case masterTVTClass.TYPEDB_SQLCE: TVTUserAddCE(user, company_ID); break;
                case masterTVTClass.TYPEDB_SQL: TVTUserAddSQL(user, company_ID); break;
            }
        }

        public void TVTUserUpdate(TVTUser user)
        {
            switch (TVT.typeDB)
            {
                case masterTVTClass.TYPEDB_SQLCE: TVTUserUpdateCE(user); break;
                case masterTVTClass.TYPEDB_SQL: TVTUserUpdateSQL(user); break;
            }
        }

        /// <summary>
        /// The booking configurations of the company; with id not 0, only the one whose idBElt is
        /// id.
        /// </summary>
        public List<TVTBookingElt> getTELREVEXRoomBookingElts(int company_ID, int id)
        {
            List<TVTBookingElt> l = new List<TVTBookingElt>();
            switch (TVT.typeDB)
            {
                case masterTVTClass.TYPEDB_SQLCE: l = getTVTRoomBookingEltsCE(company_ID); break;
                case masterTVTClass.TYPEDB_SQL: l = getTVTRoomBookingEltsSQL(company_ID); break;
            }
            if (id != 0) l = l.FindAll(b => b.idBElt == id);
            return l;
        }

        //************************************** SQL Server helpers *******************************************

        // A command on an open connection with the name/value pairs nv as parameters (a null value
        // is sent as an empty string).
        private static SqlCommand commandSQL(SqlConnection myConnection, string request, object[] nv)
        {
            SqlCommand command = new SqlCommand(request, myConnection);
            for (int i = 0; i + 1 < nv.Length; i += 2) command.Parameters.AddWithValue((string)nv[i], nv[i + 1] ?? "");
            return command;
        }

        /// <summary>
        /// Runs one statement of commandSQL. With identity, returns the key of the row just
        /// inserted (Select @@Identity on the same connection), else the number of rows changed.
        /// </summary>
        private int execSQL(SqlConnection myConnection, string request, bool identity, params object[] nv)
        {
            SqlCommand command = commandSQL(myConnection, request, nv);
            int n = command.ExecuteNonQuery();
            if (identity)
            {
                command.CommandText = "Select @@Identity";
                n = Convert.ToInt32(command.ExecuteScalar());
            }
            command.Dispose();
            return n;
        }

        /// <summary>
        /// execSQL on its own write connection. Exceptions are not thrown: the message goes to
        /// error and the log, and 0 is returned.
        /// </summary>
        private int writeSQL(string who, string request, bool identity, params object[] nv)
        {
            int n = 0;
            runSQL(who, (ref SqlConnection c) => n = execSQL(c, request, identity, nv));
            return n;
        }

        private delegate void connectionStepsSQL(ref SqlConnection myConnection);

        /// <summary>
        /// Runs steps on one write connection (with read, one of the read connection string). The
        /// first failure stops them: the message goes to error and the log, and false is returned.
        /// </summary>
        private bool runSQL(string who, connectionStepsSQL steps, bool read = false)
        {
            SqlConnection myConnection = null;
            try
            {
                myConnection = new SqlConnection(read ? myConnectionStringRead : myConnectionString);
                myConnection.Open();
                steps(ref myConnection);
                return true;
            }
            catch (Exception e)
            {
                error = e.Message;
                AjouteDebugSQL(who + " error:" + error);
                return false;
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }
        }

        // Adds every row of a query on an open connection to list, each row turned into a T by read.
        private static void readRowsSQL<T>(SqlConnection myConnection, List<T> list, string request, Func<SqlDataReader, T> read, object[] nv)
        {
            SqlCommand command = commandSQL(myConnection, request, nv);
            SqlDataReader reader = command.ExecuteReader();
            while (reader.Read()) list.Add(read(reader));
            reader.Close();
            reader.Dispose();
            command.Dispose();
        }

        /// <summary>
        /// Reads every row of a query through the read connection string, each row turned into a
        /// T by read. On failure the rows read so far are returned and the message is in error.
        /// </summary>
        private List<T> readSQL<T>(string who, string request, Func<SqlDataReader, T> read, params object[] nv)
        {
            List<T> list = new List<T>();
            runSQL(who, (ref SqlConnection c) => readRowsSQL(c, list, request, read, nv), true);
            return list;
        }

        // Column values read by name, NULL giving 0, "" or 1 January 1900.
        private static int intSQL(SqlDataReader r, string column)
        {
            object o = r[column];
            return o is DBNull ? 0 : Convert.ToInt32(o);
        }

        private static string stringSQL(SqlDataReader r, string column)
        {
            object o = r[column];
            return o is DBNull ? "" : o.ToString();
        }

        private static DateTime dateSQL(SqlDataReader r, string column)
        {
            object o = r[column];
            return o is DBNull ? new DateTime(1900, 1, 1) : Convert.ToDateTime(o);
        }

        //************************************** schema *******************************************

        public bool DoesTableExistSQL(ref SqlConnection myConnection, string tblName)
        {
            string[] restrictions = new string[4];
            // For the "Tables" schema collection the third restriction is the table name.
            restrictions[2] = tblName;
            DataTable dt = myConnection.GetSchema("Tables", restrictions);
            bool exists = dt.Rows.Count != 0;
            dt.Dispose();
            return exists;
        }

        public bool DoesFieldExistSQL(ref SqlConnection myConnection, string tblName, string fldName)
        {
            // TOP 1 keeps the read small; the reader names the columns even when the table is
            // empty. A missing table throws here.
            SqlCommand command = new SqlCommand("Select TOP 1 * from " + tblName, myConnection);
            SqlDataReader reader = command.ExecuteReader();
            bool exists = false;
            for (int i = 0; i < reader.FieldCount; i++)
            {
                if (string.Equals(reader.GetName(i), fldName, StringComparison.OrdinalIgnoreCase)) exists = true;
            }
            reader.Close();
            reader.Dispose();
            command.Dispose();
            return exists;
        }

        /// <summary>
        /// Creates tableName with only its identity key indexName, unless the table exists.
        /// </summary>
        public void createTableSQL(ref SqlConnection myConnection, string tableName, string indexName)
        {
            if (!DoesTableExistSQL(ref myConnection, tableName))
            {
                execSQL(myConnection, "CREATE TABLE " + tableName + " ([" + indexName + "] INTEGER IDENTITY(1,1) PRIMARY KEY);", false);
            }
        }

        /// <summary>
        /// Adds the column fieldName of SQL type fieldType to tableName where it is not there yet.
        /// Errors are logged, not thrown, so a series of calls goes on after one fails.
        /// </summary>
        public void createFieldSQL(ref SqlConnection myConnection, string tableName, string fieldName, string fieldType)
        {
            try
            {
                if (!DoesFieldExistSQL(ref myConnection, tableName, fieldName))
                {
                    execSQL(myConnection, "ALTER TABLE " + tableName + " ADD [" + fieldName + "] " + fieldType + ";", false);
                }
            }
            catch (Exception e)
            {
                error = e.Message;
                AjouteDebugSQL(error);
            }
        }
    }
}

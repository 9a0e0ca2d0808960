using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace QuaviZo.sources
{
    /// <summary>
    /// SQL Server forms of the user methods (users), the user logs (logs), the unique ids
    /// (uniqueIDs), the company options (mainOptions) and the lists loaded at start (Applications,
    /// MMessages, Languages, usersgroups).
    /// </summary>
    public partial class TVToolsLocalDatabase
    {
        //************************************** users *******************************************

        /// <summary>Deletes user id (SQL Server form of TVTUserDeleteCE).</summary>
        public void TVTUserDeleteSQL(int id)
        {
            writeSQL("TVTUserDeleteSQL", "DELETE FROM users WHERE (users.Compteur=@Compteur);", false, "@Compteur", id);
        }

        /// <summary>Queues a record for validation (table databaseValidation); returns its key.</summary>
        public int databaseValidationAddSQL(databaseValidation dv)
        {
            dv.id = writeSQL("databaseValidationAddSQL", "INSERT INTO databaseValidation([databaseId],[databaseLevelId],[type],[databaseName],[dt],[Param1],[Param2],[recordId]) VALUES (@databaseId,@databaseLevelId,@type,@databaseName,@dt,@Param1,@Param2,@recordId);", true,
                "@databaseId", dv.databaseId, "@databaseLevelId", dv.databaseLevelId, "@type", dv.type, "@databaseName", dv.databaseName, "@dt", dv.dt, "@Param1", dv.Param1, "@Param2", dv.Param2, "@recordId", dv.recordId);
            return dv.id;
        }

        /// <summary>Removes record recordId of database databaseName from the validation queue.</summary>
        public void databaseValidationDeleteSQL(string databaseName, int recordId)
        {
            writeSQL("databaseValidationDeleteSQL", "DELETE FROM databaseValidation WHERE ([databaseName]=@databaseName AND [recordId]=@recordId);", false, "@databaseName", databaseName, "@recordId", recordId);
        }

        /// <summary>
        /// Same positional read as getTVTUserListCE, then the SQL Server columns param7 and
        /// userType by name; rights loaded from rightString.
        /// </summary>
        private TVTUser readTVTUserSQL(SqlDataReader dr0)
        {
            TVTUser user = new TVTUser();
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
            user.param7 = stringSQL(dr0, "param7");
            user.userType = intSQL(dr0, "userType");
            user.R.chargeRights(user.rightString);
            return user;
        }

        /// <summary>
        /// The user whose Compteur is id, or null.
        /// </summary>
        public TVTUser getTVTUserFromIdSQL(int id)
        {
            return readSQL("getTVTUserFromIdSQL", "SELECT * FROM users WHERE (users.Compteur=@Compteur);", readTVTUserSQL, "@Compteur", id).FirstOrDefault();
        }

        /// <summary>
        /// The user of this e-mail, within the company when company_ID is not 0, or null. mode is
        /// not used by the query.
        /// </summary>
        public TVTUser getTELREVEXUserSQL(string email, int company_ID, int mode)
        {
            string request = "SELECT * FROM users WHERE (users.email=@email";
            if (company_ID != 0) request += " AND users.company_ID=@company_ID";
            return readSQL("getTELREVEXUserSQL", request + ") ORDER BY users.Compteur;", readTVTUserSQL, "@email", email, "@company_ID", company_ID).FirstOrDefault();
        }

        /// <summary>
        /// Users ordered by name. mode 0: every user of the company; 1: the users whose Admin
        /// (parent user) is id; 2: the users whose name holds name. allCompanies drops the company
        /// condition.
        /// </summary>
        public List<TVTUser> getTVTUserListSQL(int company_ID, bool allCompanies, int id, int mode, string name = "")
        {
            string request = "SELECT * FROM users WHERE (1=1";
            if (!allCompanies) request += " AND users.company_ID=@company_ID";
            if (mode == 1) request += " AND users.Admin=@Admin";
            if (mode == 2) request += " AND users.Name LIKE @Name";
            return readSQL("getTVTUserListSQL", request + ") ORDER BY users.Name;", readTVTUserSQL, "@company_ID", company_ID, "@Admin", id, "@Name", "%" + name + "%");
        }

        // The values of the users columns written by TVTUserAddSQL and TVTUserUpdateSQL: those
        // TVTUserUpdateCE writes, plus the SQL Server columns param7 and userType.
        private static object[] userValuesSQL(TVTUser user)
        {
            return new object[] { "@Name", user.Name, "@Password", user.Password, "@Groupe", user.Groupe, "@email", user.email, "@info", user.info,
                "@flag", user.flag, "@startingLevel", user.startingLevel, "@rightString", user.rightString, "@startingLevelDesigns", user.startingLevelDesigns,
                "@startingLevelCommands", user.startingLevelCommands, "@startingLevelVideos", user.startingLevelVideos, "@startingLevelGroups", user.startingLevelGroups,
                "@startingLevelDashboard", user.startingLevelDashboard, "@startingLevelMessage", user.startingLevelMessage, "@startingLevelTemplates", user.startingLevelTemplates,
                "@startingLevelDatabase", user.startingLevelDatabase, "@startingLevelMD", user.startingLevelMD, "@startingLevelTemplates1", user.startingLevelTemplates1,
                "@startingLevelTemplates1b", user.startingLevelTemplates1b, "@Admin", user.Admin, "@dashboardNum", user.dashboardNum, "@referencedUser", user.referencedUser,
                "@bookingConfigurationNum", user.bookingConfigurationNum, "@headLevelDesigns", user.headLevelDesigns, "@headLevelVideos", user.headLevelVideos,
                "@headLevelTemplates", user.headLevelTemplates, "@headLevelDatabase", user.headLevelDatabase, "@headLevelTemplates1b", user.headLevelTemplates1b,
                "@headLevel", user.headLevel, "@param1", user.param1, "@param2", user.param2, "@param3", user.param3, "@param4", user.param4, "@param5", user.param5,
                "@param7", user.param7, "@userType", user.userType, "@Compteur", user.Compteur };
        }

        private const string userColumnsSQL = "Name,Password,Groupe,email,info,flag,startingLevel,rightString,startingLevelDesigns,startingLevelCommands,startingLevelVideos,startingLevelGroups,startingLevelDashboard,startingLevelMessage,startingLevelTemplates,startingLevelDatabase,startingLevelMD,startingLevelTemplates1,startingLevelTemplates1b,Admin,dashboardNum,referencedUser,bookingConfigurationNum,headLevelDesigns,headLevelVideos,headLevelTemplates,headLevelDatabase,headLevelTemplates1b,headLevel,param1,param2,param3,param4,param5,param7,userType";

        /// <summary>
        /// Inserts the user into the company; the new key is written back into user.Compteur.
        /// </summary>
        public void TVTUserAddSQL(TVTUser user, int company_ID)
        {
            TVT.AjouteDebug("TVTUserAdd:" + user.Name);
            if (user.Name == null) user.Name = "";
            if (user.Password == null) user.Password = "";
            string[] c = userColumnsSQL.Split(',');
            string request = "INSERT INTO users([company_ID],[" + string.Join("],[", c) + "]) VALUES (@company_ID,@" + string.Join(",@", c) + ");";
            List<object> nv = new List<object>(userValuesSQL(user));
            nv.Add("@company_ID");
            nv.Add(company_ID);
            int id = writeSQL("TVTUserAddSQL", request, true, nv.ToArray());
            if (id != 0) user.Compteur = id;
        }

        /// <summary>
        /// Writes the user's columns to the row whose Compteur is user.Compteur.
        /// </summary>
        public void TVTUserUpdateSQL(TVTUser user)
        {
            List<string> set = new List<string>();
            foreach (string c in userColumnsSQL.Split(',')) set.Add("users.[" + c + "]=@" + c);
            writeSQL("TVTUserUpdateSQL", "UPDATE users SET " + string.Join(",", set) + " WHERE (users.Compteur=@Compteur);", false, userValuesSQL(user));
        }

        //************************************** logs *******************************************

        /// <summary>
        /// Adds one row to logs for userId, dated now; getUserLogsDetails names the types.
        /// </summary>
        public void addUserLogSQL(int userId, int idElt, int type, string Param1, string Param2)
        {
            logs l = new logs();
            l.dt = DateTime.Now;
            l.idElt = idElt;
            l.type = type;
            l.Param1 = Param1;
            l.Param2 = Param2;
            sauveLogs(l, userId);
        }

        /// <summary>
        /// Adds log to logs as a row of userId; its new id is written back into log.id.
        /// </summary>
        public void sauveLogs(logs log, int userId)
        {
            log.idUser = userId;
            log.id = writeSQL("sauveLogs", "INSERT INTO logs([type],[idElt],[idUser],[dt],[Param1],[Param2]) VALUES (@type,@idElt,@idUser,@dt,@Param1,@Param2);", true,
                "@type", log.type, "@idElt", log.idElt, "@idUser", log.idUser, "@dt", log.dt, "@Param1", valideLongueur(log.Param1, 512), "@Param2", valideLongueur(log.Param2, 512));
        }

        /// <summary>
        /// Log rows, newest first. mode 6: the rows of the users listed in users (ids separated by
        /// commas); other modes: the rows dated from dtStart to dtEnd. A non-zero idElt or type
        /// narrows the rows to it.
        /// </summary>
        public List<logs> getlogsSQL(int idElt, int type, int mode, DateTime dtStart, DateTime dtEnd, string users)
        {
            List<object> nv = new List<object> { "@idElt", idElt, "@type", type, "@dtStart", dtStart, "@dtEnd", dtEnd };
            string request = "SELECT * FROM logs WHERE (1=1";
            if (idElt != 0) request += " AND logs.idElt=@idElt";
            if (type != 0) request += " AND logs.type=@type";
            if (mode == 6)
            {
                List<string> ids = new List<string>();
                foreach (string s in (users ?? "").Split(','))
                {
                    int u;
                    if (!int.TryParse(s, out u)) continue;
                    ids.Add("@u" + ids.Count);
                    nv.Add(ids[ids.Count - 1]);
                    nv.Add(u);
                }
                if (ids.Count == 0) return new List<logs>();
                request += " AND logs.idUser IN (" + string.Join(",", ids) + ")";
            }
            else request += " AND logs.dt>=@dtStart AND logs.dt<=@dtEnd";
            return readSQL("getlogsSQL", request + ") ORDER BY logs.dt DESC;", r =>
            {
                logs l = new logs();
                l.id = intSQL(r, "compteur");
                l.type = intSQL(r, "type");
                l.idElt = intSQL(r, "idElt");
                l.idUser = intSQL(r, "idUser");
                l.dt = dateSQL(r, "dt");
                l.Param1 = stringSQL(r, "Param1");
                l.Param2 = stringSQL(r, "Param2");
                return l;
            }, nv.ToArray());
        }

        //************************************** unique ids *******************************************

        /// <summary>
        /// A new id, unique in the database (UniqueID: a row key and its uniqueId): a random
        /// positive number no uniqueIDs row holds yet, stored in a new row of userId. The booking
        /// code mails it as a confirmation code. 0 on failure.
        /// </summary>
        public int createUniqueIDSQL(int userId)
        {
            int id = 0;
            Random r = new Random(Guid.NewGuid().GetHashCode());
            bool ok = runSQL("createUniqueIDSQL", (ref SqlConnection c) =>
            {
                do id = r.Next(1, int.MaxValue);
                while (readIdsSQL(c, "SELECT compteur FROM uniqueIDs WHERE (uniqueIDs.uniqueId=@id);", "@id", id).Count > 0);
                execSQL(c, "INSERT INTO uniqueIDs([uniqueId],[userId]) VALUES (@id,@userId);", false, "@id", id, "@userId", userId);
            });
            if (ok) return id;
            return 0;
        }

        //************************************** options *******************************************

        /// <summary>
        /// Twin of sauveOptionsCE: recreates the company's mainOptions row when it is missing, then
        /// writes every option.
        /// </summary>
        public void sauveOptionsSQL(TVTOptionsEVW tvto, int company_ID)
        {
            error = null;
            runSQL("sauveOptionsSQL", (ref SqlConnection myConnection) =>
            {
                SqlCommand command = new SqlCommand("SELECT COUNT(*) FROM mainOptions WHERE (mainOptions.company_ID=@company_ID);", myConnection);
                command.Parameters.AddWithValue("@company_ID", company_ID);
                int found = Convert.ToInt32(command.ExecuteScalar());
                command.Dispose();
                if (found == 0)
                {
                    AjouteDebugSQL("cannot find Options in mainOptions Table. ReCreate Options for this company");
                    execSQL(myConnection, "INSERT INTO mainOptions([company_ID]) VALUES (@company_ID);", false, "@company_ID", company_ID);
                }
                List<object> nv = new List<object> { "@tvtoolsLocalDir", tvto.tvtoolsLocalDir, "@bufMemo1", tvto.bufMemo1, "@bufMemo2", tvto.bufMemo2, "@company_ID", company_ID };
                string request = "UPDATE mainOptions SET tvtoolsLocalDir=@tvtoolsLocalDir";
                for (int j = 0; j < tvto.optionsNumber; j++)
                {
                    request += ",mainOptions.[bufVX" + (j + 1) + "]=@bufVX" + (j + 1) + ",mainOptions.[bufSX" + (j + 1) + "]=@bufSX" + (j + 1);
                    nv.Add("@bufVX" + (j + 1));
                    nv.Add(tvto.bufVX[j]);
                    nv.Add("@bufSX" + (j + 1));
                    nv.Add(tvto.bufSX[j]);
                }
                execSQL(myConnection, request + ",mainOptions.[bufMemo1]=@bufMemo1,mainOptions.[bufMemo2]=@bufMemo2 WHERE (mainOptions.company_ID=@company_ID);", false, nv.ToArray());
            });
        }

        //************************************** lists loaded at start *******************************************

        /// <summary>
        /// Twin of getTVTDashboardListCE: the Applications rows of the company by name; a company
        /// with none gets a "Master Level" folder, which is returned.
        /// </summary>
        public List<TVTDashboard> getTVTDashboardListSQL(int company_ID)
        {
            List<TVTDashboard> users = readSQL("getTVTDashboardListSQL", "SELECT * FROM Applications WHERE (Applications.company_ID=@company_ID) ORDER BY Applications.name;", dr =>
            {
                TVTDashboard user = new TVTDashboard();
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
                return user;
            }, "@company_ID", company_ID);
            if (users.Count == 0)
            {
                TVTDashboard user = new TVTDashboard();
                user.compteur = writeSQL("getTVTDashboardListSQL", "INSERT INTO Applications([name],[level],[dirType],[company_ID]) VALUES (@name,0,1,@company_ID);", true, "@name", "Master Level", "@company_ID", company_ID);
                user.level = 0;
                user.dirType = 1;
                user.name = "Master Level";
                user.company_ID = company_ID;
                if (user.compteur != 0) users.Add(user);
            }
            return users;
        }

        /// <summary>
        /// Twin of getTVTMessageListCE: the MMessages rows of the company by name; a company with
        /// none gets a "Master Level" folder, which is returned.
        /// </summary>
        public List<TVTMessage> getTVTMessageListSQL(int company_ID)
        {
            List<TVTMessage> out1 = readSQL("getTVTMessageListSQL", "SELECT * FROM MMessages WHERE (MMessages.company_ID=@company_ID) ORDER BY MMessages.name;", myReader =>
            {
                TVTMessage item = new TVTMessage();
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
                return item;
            }, "@company_ID", company_ID);
            if (out1.Count == 0)
            {
                TVTMessage user = new TVTMessage();
                user.compteur = writeSQL("getTVTMessageListSQL", "INSERT INTO MMessages([name],[level],[dirType],[company_ID]) VALUES (@name,0,1,@company_ID);", true, "@name", "Master Level", "@company_ID", company_ID);
                user.level = 0;
                user.dirType = 1;
                user.name = "Master Level";
                user.company_ID = company_ID;
                if (user.compteur != 0) out1.Add(user);
            }
            return out1;
        }

        /// <summary>
        /// The languages by order1; an empty table gets the French language, which is returned.
        /// </summary>
        public List<TVTLangue> getTVTLangueSQL()
        {
            List<TVTLangue> myProfils = readSQL("getTVTLangueSQL", "SELECT * FROM Languages ORDER BY Languages.order1;", myReader =>
            {
                TVTLangue myProfil = new TVTLangue();
                if (!myReader.IsDBNull(0)) myProfil.compteur = myReader.GetInt32(0);
                if (!myReader.IsDBNull(1)) myProfil.name = myReader.GetString(1);
                if (!myReader.IsDBNull(2)) myProfil.extension = myReader.GetString(2);
                if (!myReader.IsDBNull(3)) myProfil.Default = myReader.GetInt32(3);
                if (!myReader.IsDBNull(4)) myProfil.filename = myReader.GetString(4);
                if (!myReader.IsDBNull(5)) myProfil.order = myReader.GetInt32(5);
                return myProfil;
            });
            if (myProfils.Count == 0)
            {
                TVTLangue myProfil = new TVTLangue();
                myProfil.compteur = writeSQL("getTVTLangueSQL", "INSERT INTO Languages([name],[extension],[filename]) VALUES (@name,@extension,@filename);", true, "@name", "Français", "@extension", "FR", "@filename", "France.png");
                myProfil.name = "Français";
                myProfil.extension = "FR";
                myProfil.filename = "France.png";
                if (myProfil.compteur != 0) myProfils.Add(myProfil);
            }
            return myProfils;
        }

        /// <summary>
        /// The user groups by name, with the flags of the columns after log in Rights[1] to
        /// Rights[39] (read up to the first NULL), as getTVTUserGroupListCE does.
        /// </summary>
        public List<TVTUserGroup> getTVTUserGroupListSQL()
        {
            return readSQL("getTVTUserGroupListSQL", "SELECT * FROM usersgroups ORDER BY usersgroups.name;", myReader =>
            {
                TVTUserGroup myProfil = new TVTUserGroup();
                if (!myReader.IsDBNull(0)) myProfil.Compteur = myReader.GetInt32(0);
                if (!myReader.IsDBNull(1)) myProfil.Name = myReader.GetString(1);
                if (!myReader.IsDBNull(2)) myProfil.description = myReader.GetString(2);
                if (!myReader.IsDBNull(3)) myProfil.log = myReader.GetInt32(3);
                for (int j = 0; j < 39 && 4 + j < myReader.FieldCount; j++)
                {
                    if (myReader.IsDBNull(4 + j)) break;
                    myProfil.Rights[1 + j] = myReader.GetBoolean(4 + j);
                }
                return myProfil;
            });
        }
    }
}

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace QuaviZo.sources
{
    /// <summary>
    /// SQL Server forms of the scheduling methods: levels (ScheduleLevels), schedules
    /// (Schedules), their time blocks (ScheduleElements) and items (ScheduleElementItems), and
    /// groups (ScheduleGroups). A userId argument is the user who made the change, logged in the
    /// logs table with the types getUserLogsDetails reads.
    /// </summary>
    public partial class TVToolsLocalDatabase
    {
        //************************************** Scheduling Levels *******************************************

        private ScheduleLevels readScheduleLevelsSQL(SqlDataReader myReader)
        {
            ScheduleLevels sl = new ScheduleLevels();
            if (!myReader.IsDBNull(0)) sl.compteur = myReader.GetInt32(0);
            if (!myReader.IsDBNull(1)) sl.level = myReader.GetInt32(1);
            if (!myReader.IsDBNull(2)) sl.name = myReader.GetString(2);
            if (!myReader.IsDBNull(3)) sl.description = myReader.GetString(3);
            if (!myReader.IsDBNull(4)) sl.company_ID = myReader.GetInt32(4);
            if (!myReader.IsDBNull(5)) sl.paramSL = myReader.GetString(5);
            if (!myReader.IsDBNull(6)) sl.paramSL1 = myReader.GetString(6);
            if (!myReader.IsDBNull(7)) sl.masterLevel = myReader.GetInt32(7);
            return sl;
        }

        /// <summary>
        /// Twin of getScheduleLevelsListCE: every level of the company the user may see (top levels
        /// always; with a headLevel, only the levels whose masterLevel is it). A company with no
        /// level gets a "Master Level" top level, which is returned.
        /// </summary>
        public List<ScheduleLevels> getScheduleLevelsListSQL(int company_ID, TVTUser user)
        {
            List<ScheduleLevels> list = readSQL("getScheduleLevelsListSQL", "SELECT * FROM ScheduleLevels WHERE (ScheduleLevels.company_ID=@company_ID) ORDER BY ScheduleLevels.compteur;", readScheduleLevelsSQL, "@company_ID", company_ID);
            list = list.FindAll(sl => sl.level == 0 || user == null || user.headLevel == 0 || sl.masterLevel == user.headLevel);
            if (list.Count == 0)
            {
                ScheduleLevels sl = new ScheduleLevels();
                sl.compteur = writeSQL("getScheduleLevelsListSQL", "INSERT INTO ScheduleLevels([name],[level],[company_ID]) VALUES (@name,0,@company_ID);", true, "@name", "Master Level", "@company_ID", company_ID);
                sl.level = 0;
                sl.name = "Master Level";
                sl.description = "";
                sl.company_ID = company_ID;
                if (sl.compteur != 0) list.Add(sl);
            }
            return list;
        }

        /// <summary>
        /// levelStartPos 0: the level levelStart itself; 1: the levels under levelStart; 2: the
        /// levels whose name holds levelStartName, keeping those the user may see as in the list
        /// above. Ordered by name.
        /// </summary>
        public List<ScheduleLevels> getScheduleLevelsListSQL(int company_ID, TVTUser user, int levelStart, int levelStartPos = 0, string levelStartName = "")
        {
            string where = "ScheduleLevels.compteur=@level";
            if (levelStartPos == 1) where = "ScheduleLevels.level=@level";
            if (levelStartPos == 2) where = "ScheduleLevels.name LIKE @name";
            List<ScheduleLevels> list = readSQL("getScheduleLevelsListSQL", "SELECT * FROM ScheduleLevels WHERE (ScheduleLevels.company_ID=@company_ID AND " + where + ") ORDER BY ScheduleLevels.name;", readScheduleLevelsSQL,
                "@company_ID", company_ID, "@level", levelStart, "@name", "%" + levelStartName + "%");
            if (levelStartPos == 2) list = list.FindAll(sl => sl.level == 0 || user == null || user.headLevel == 0 || sl.masterLevel == user.headLevel);
            return list;
        }

        public void ScheduleLevelsRenameSQL(int id, string name)
        {
            writeSQL("ScheduleLevelsRenameSQL", "UPDATE ScheduleLevels SET ScheduleLevels.[name]=@name WHERE (ScheduleLevels.compteur=@compteur);", false, "@name", name, "@compteur", id);
        }

        /// <summary>
        /// Same update as ScheduleLevelsUpdateCE, logged for userId (log type 7).
        /// </summary>
        public void ScheduleLevelsUpdateSQL(ScheduleLevels sl, int userId)
        {
            sl.description = valideLongueur(sl.description, 255);
            int n = writeSQL("ScheduleLevelsUpdateSQL", "UPDATE ScheduleLevels SET ScheduleLevels.[name]=@name,ScheduleLevels.[description]=@description,ScheduleLevels.[paramSL]=@paramSL,ScheduleLevels.[paramSL1]=@paramSL1,ScheduleLevels.[masterLevel]=@masterLevel WHERE (ScheduleLevels.compteur=@compteur);", false,
                "@name", sl.name, "@description", sl.description, "@paramSL", sl.paramSL, "@paramSL1", sl.paramSL1, "@masterLevel", sl.masterLevel, "@compteur", sl.compteur);
            if (n > 0 && userId != 0) addUserLogSQL(userId, sl.compteur, 7, "", "");
        }

        /// <summary>
        /// Deletes the level, the levels under it and the schedules of all of them, as
        /// ScheduleLevelsDeleteCE does.
        /// </summary>
        public void ScheduleLevelsDeleteSQL(int id)
        {
            runSQL("ScheduleLevelsDeleteSQL", (ref SqlConnection c) => ScheduleLevelsDelete1SQL(c, id));
        }

        // The ids of column 0 of a query, read before anything is deleted on the same connection.
        private List<int> readIdsSQL(SqlConnection myConnection, string request, params object[] nv)
        {
            List<int> list = new List<int>();
            readRowsSQL(myConnection, list, request, r => r.IsDBNull(0) ? 0 : r.GetInt32(0), nv);
            list.RemoveAll(i => i == 0);
            return list;
        }

        private void ScheduleLevelsDelete1SQL(SqlConnection myConnection, int id)
        {
            foreach (int sub in readIdsSQL(myConnection, "SELECT * FROM ScheduleLevels WHERE (ScheduleLevels.level=@id);", "@id", id)) ScheduleLevelsDelete1SQL(myConnection, sub);
            foreach (int s in readIdsSQL(myConnection, "SELECT * FROM Schedules WHERE (Schedules.SLevel=@id);", "@id", id)) detruitSchedule1SQL(myConnection, s);
            execSQL(myConnection, "DELETE FROM ScheduleLevels WHERE (ScheduleLevels.compteur=@id);", false, "@id", id);
        }

        /// <summary>
        /// Adds a level under master and returns its compteur, 0 on failure.
        /// </summary>
        public int ScheduleLevelsAddSubLevelSQL(int company_ID, int master, string name, string paramSL, int masterLevel)
        {
            TVT.AjouteDebug("ScheduleLevelsAddSubLevel:" + master.ToString() + " name:" + name);
            return writeSQL("ScheduleLevelsAddSubLevelSQL", "INSERT INTO ScheduleLevels([name],[level],[masterLevel],[paramSL],[company_ID]) VALUES (@name,@level,@masterLevel,@paramSL,@company_ID);", true,
                "@name", name, "@level", master, "@masterLevel", masterLevel, "@paramSL", paramSL, "@company_ID", company_ID);
        }

        //************************************** Schedules *******************************************

        public Schedule readScheduleSQL(SqlDataReader myReader)
        {
            Schedule s = new Schedule();
            s.CompteurS = myReader.GetInt32(0);
            s.SName = myReader.GetString(1);
            s.SDay = myReader.GetDateTime(2);
            s.SDefaultSchedule = myReader.GetInt32(3);
            s.SType = myReader.GetInt32(4);
            s.SDValid = myReader.GetDateTime(5);
            s.SLevel = myReader.GetInt32(6);
            s.STypeTrouve = 0;
            s.TrouveCompteurS = 0;
            return s;
        }

        /// <summary>
        /// The schedule of the level dated exactly day, or null. A numeroJour other than -2 also
        /// asks for the weekday type 2 + numeroJour (Monday 0 gives 2), as trouveScheduleCE does.
        /// </summary>
        public Schedule trouveExactScheduleSQL(DateTime day, int numeroJour, int levelID)
        {
            string request = "SELECT TOP 1 Schedules.* FROM Schedules WHERE (Schedules.SDay=@SDay AND Schedules.SLevel=@SLevel";
            if (numeroJour != -2) request += " AND Schedules.SType=@SType";
            return readSQL("trouveExactScheduleSQL", request + ") ORDER BY Schedules.CompteurS;", readScheduleSQL, "@SDay", day, "@SLevel", levelID, "@SType", 2 + numeroJour).FirstOrDefault();
        }

        /// <summary>
        /// Inserts s when CompteurS is 0 (its new key is written back into s), else updates it, as
        /// updateScheduleOuCreeCE does; lastModifiedDate is set to now. Logged for userId (log
        /// type 1, with the day and the level).
        /// </summary>
        public void updateScheduleOuCreeSQL(ref Schedule s, int userId)
        {
            if (s.SName == null) s.SName = "";
            object[] nv = { "@SName", s.SName, "@SDay", s.SDay, "@SDefaultSchedule", s.SDefaultSchedule, "@SType", s.SType, "@SDValid", s.SDValid, "@SLevel", s.SLevel, "@lastModifiedDate", DateTime.Now, "@CompteurS", s.CompteurS };
            int n;
            if (s.CompteurS == 0)
            {
                n = writeSQL("creeScheduleSQL", "INSERT INTO Schedules([SName],[SDay],[SDefaultSchedule],[SType],[SDValid],[SLevel],[lastModifiedDate]) VALUES (@SName,@SDay,@SDefaultSchedule,@SType,@SDValid,@SLevel,@lastModifiedDate);", true, nv);
                s.CompteurS = n;
            }
            else
            {
                n = writeSQL("updateScheduleSQL", "UPDATE Schedules SET Schedules.[SName]=@SName,Schedules.[SDay]=@SDay,Schedules.[SDefaultSchedule]=@SDefaultSchedule,Schedules.[SType]=@SType,Schedules.[SDValid]=@SDValid,Schedules.[SLevel]=@SLevel,Schedules.[lastModifiedDate]=@lastModifiedDate WHERE (Schedules.CompteurS=@CompteurS);", false, nv);
            }
            if (n > 0 && userId != 0) addUserLogSQL(userId, s.CompteurS, 1, "date=" + s.SDay.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture) + ",level=" + s.SLevel, "");
        }

        /// <summary>
        /// Marks every schedule of the level as modified at dt.
        /// </summary>
        public void updateScheduleLastModifiedSQL(int levelID, DateTime dt)
        {
            writeSQL("updateScheduleLastModifiedSQL", "UPDATE Schedules SET Schedules.[lastModifiedDate]=@lastModifiedDate WHERE (Schedules.SLevel=@SLevel);", false, "@lastModifiedDate", dt, "@SLevel", levelID);
        }

        /// <summary>
        /// Deletes the schedule with its time blocks and their items, as detruitScheduleCE does.
        /// Logged for userId (log type 6).
        /// </summary>
        public void detruitScheduleSQL(int compteurS, int userId)
        {
            if (compteurS == 0) return;
            if (deleteSchedulesSQL(compteurS, 0, 0) && userId != 0) addUserLogSQL(userId, compteurS, 6, "", "");
        }

        /// <summary>
        /// Deletes every schedule of the level but the one whose compteur is except, each with its
        /// time blocks and items.
        /// </summary>
        public void deleteAllSchedulesForLevelSQL(int levelID, int except)
        {
            deleteSchedulesSQL(0, levelID, except);
        }

        public void deleteAllSchedulesForLevel2SQL(int levelID, int except)
        {
            deleteSchedulesSQL(0, levelID, except);
        }

        // The schedule compteurS, or when it is 0 the schedules of levelID but except. True when
        // every step ran.
        private bool deleteSchedulesSQL(int compteurS, int levelID, int except)
        {
            return runSQL("deleteSchedulesSQL", (ref SqlConnection c) =>
            {
                if (compteurS != 0) detruitSchedule1SQL(c, compteurS);
                else
                {
                    foreach (int s in readIdsSQL(c, "SELECT * FROM Schedules WHERE (Schedules.SLevel=@SLevel);", "@SLevel", levelID))
                    {
                        if (s != except) detruitSchedule1SQL(c, s);
                    }
                }
            });
        }

        private void detruitSchedule1SQL(SqlConnection myConnection, int compteurS)
        {
            TVT.AjouteDebug("doit detruire Schedule Compteur:" + compteurS.ToString());
            foreach (int se in readIdsSQL(myConnection, "SELECT ScheduleElements.* FROM ScheduleElements WHERE (ScheduleElements.ScheduleID=@id);", "@id", compteurS))
            {
                execSQL(myConnection, "DELETE FROM ScheduleElementItems WHERE SEID=@SEID;", false, "@SEID", se);
            }
            execSQL(myConnection, "DELETE FROM ScheduleElements WHERE (ScheduleElements.ScheduleID=@id);", false, "@id", compteurS);
            execSQL(myConnection, "DELETE FROM Schedules WHERE (CompteurS=@id);", false, "@id", compteurS);
        }

        /// <summary>
        /// Inserts the time block; its new key is written back into se.
        /// </summary>
        public void creeSElementSQL(ref SElement se)
        {
            if (se.SEName == null) se.SEName = "";
            if (se.paramSE == null) se.paramSE = "";
            se.CompteurSE = writeSQL("creeSElementSQL", "INSERT INTO ScheduleElements([SEName],[StartTime],[EndTime],[ScheduleID],[paramSE]) VALUES (@SEName,@StartTime,@EndTime,@ScheduleID,@paramSE);", true,
                "@SEName", se.SEName, "@StartTime", se._StartTime, "@EndTime", se._EndTime, "@ScheduleID", se.ScheduleID, "@paramSE", se.paramSE);
        }

        private SEItem readSEItemSQL(SqlDataReader myReader)
        {
            SEItem aux = new SEItem();
            if (!myReader.IsDBNull(0)) aux.CompteurSEI = myReader.GetInt32(0);
            if (!myReader.IsDBNull(1)) aux.SEID = myReader.GetInt32(1);
            if (!myReader.IsDBNull(2)) aux.MediaItemID = myReader.GetInt32(2);
            if (!myReader.IsDBNull(3)) aux.typeSEI = myReader.GetInt32(3);
            if (!myReader.IsDBNull(4)) aux.order = myReader.GetInt32(4);
            if (!myReader.IsDBNull(5)) aux._condSEI = myReader.GetString(5);
            if (!myReader.IsDBNull(6)) aux._duration = myReader.GetInt32(6);
            if (!myReader.IsDBNull(7)) aux._paramSEI = myReader.GetString(7);
            return aux;
        }

        /// <summary>
        /// Inserts the item; its new key is written back into sei. Logged for userId (log type 3,
        /// with the media and the item type).
        /// </summary>
        public void creeSEItemSQL(ref SEItem sei, int userId)
        {
            sei.CompteurSEI = writeSQL("creeSEItemSQL", "INSERT INTO ScheduleElementItems([SEID],[MediaItemID],[typeSEI],[order1],[condSEI],[duration],[paramSEI]) VALUES (@SEID,@MediaItemID,@typeSEI,@order1,@condSEI,@duration,@paramSEI);", true,
                "@SEID", sei.SEID, "@MediaItemID", sei.MediaItemID, "@typeSEI", sei.typeSEI, "@order1", sei.order, "@condSEI", sei._condSEI, "@duration", sei._duration, "@paramSEI", sei._paramSEI);
            if (sei.CompteurSEI != 0 && userId != 0) addUserLogSQL(userId, sei.CompteurSEI, 3, "mei=" + sei.MediaItemID + ",typeSEI=" + sei.typeSEI, "");
        }

        /// <summary>
        /// The items of the group compteur (stored with SEID -compteur), ordered by order1; null
        /// for 0.
        /// </summary>
        public List<SEItem> readAllSEItemOfScheduleGroupSQL(int compteur)
        {
            if (compteur == 0) return null;
            return readSQL("readAllSEItemOfScheduleGroupSQL", "SELECT ScheduleElementItems.* FROM ScheduleElementItems WHERE (ScheduleElementItems.SEID=@SEID) ORDER BY ScheduleElementItems.order1;", readSEItemSQL, "@SEID", -compteur);
        }

        //************************************** Schedule groups *******************************************

        private ScheduleGroups readScheduleGroupsSQL(SqlDataReader myReader)
        {
            ScheduleGroups info = new ScheduleGroups();
            if (!myReader.IsDBNull(0)) info.compteur = myReader.GetInt32(0);
            if (!myReader.IsDBNull(1)) info.level = myReader.GetInt32(1);
            if (!myReader.IsDBNull(2)) info.name = myReader.GetString(2);
            if (!myReader.IsDBNull(3)) info.company_ID = myReader.GetInt32(3);
            if (!myReader.IsDBNull(4)) info.dirType = myReader.GetInt32(4);
            if (!myReader.IsDBNull(5)) info._duration = myReader.GetInt32(5);
            if (!myReader.IsDBNull(6)) info.title = myReader.GetString(6);
            if (!myReader.IsDBNull(7)) info.description = myReader.GetString(7);
            if (!myReader.IsDBNull(8)) info.paramSEI = myReader.GetString(8);
            if (!myReader.IsDBNull(9)) info.condSEI = myReader.GetString(9);
            return info;
        }

        /// <summary>
        /// The group whose compteur is ID, or null.
        /// </summary>
        public ScheduleGroups getScheduleGroupsSQL(int ID)
        {
            return readSQL("getScheduleGroupsSQL", "SELECT * FROM ScheduleGroups WHERE (ScheduleGroups.compteur=@compteur);", readScheduleGroupsSQL, "@compteur", ID).FirstOrDefault();
        }

        /// <summary>
        /// The groups of the company by name; a company with none gets a root group "Groups".
        /// </summary>
        public List<ScheduleGroups> getScheduleGroupsListSQL(int company_ID)
        {
            List<ScheduleGroups> result = readSQL("getScheduleGroupsListSQL", "SELECT * FROM ScheduleGroups WHERE (ScheduleGroups.company_ID=@company_ID) ORDER BY ScheduleGroups.name;", readScheduleGroupsSQL, "@company_ID", company_ID);
            if (result.Count == 0)
            {
                ScheduleGroups sg = new ScheduleGroups();
                sg.compteur = writeSQL("getScheduleGroupsListSQL", "INSERT INTO ScheduleGroups([name],[level],[company_ID],[dirType],[Duration]) VALUES (@name,0,@company_ID,1,0);", true, "@name", "Groups", "@company_ID", company_ID);
                sg.level = 0;
                sg.name = "Groups";
                sg.company_ID = company_ID;
                sg.dirType = 1;
                sg._duration = 0;
                if (sg.compteur != 0) result.Add(sg);
            }
            return result;
        }

        /// <summary>
        /// Every company, by name. The SQL Server table names its key companyID (as ConnectSQL
        /// reads it), so the columns are read by name.
        /// </summary>
        public List<CompaniesLevels> getCompaniesLevelsListSQL(int company_ID)
        {
            return readSQL("getCompaniesLevelsListSQL", "SELECT * FROM Companies ORDER BY Companies.Name;", r =>
            {
                CompaniesLevels cmsg = new CompaniesLevels();
                cmsg.compteur = intSQL(r, "companyID");
                cmsg.name = stringSQL(r, "Name");
                cmsg.password = stringSQL(r, "password");
                return cmsg;
            });
        }
    }
}

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace QuaviZo.sources
{
    /// <summary>
    /// SQL Server forms of the MediaItems methods (table MediaItems), and the links between media
    /// and databases (tables MediasDatabases and MediasDatabases2).
    /// </summary>
    public partial class TVToolsLocalDatabase
    {
        /// <summary>
        /// Same positional read as getMediaItemCE (ordinal 12 unread); the columns that only the
        /// SQL Server table has are read by name.
        /// </summary>
        private MediaItems readMediaItemSQL(SqlDataReader myReader)
        {
            MediaItems _ret = new MediaItems();
            if (!myReader.IsDBNull(0)) _ret.compteur = myReader.GetInt32(0);
            if (!myReader.IsDBNull(1)) _ret.type = myReader.GetInt32(1);
            if (!myReader.IsDBNull(2)) _ret.level = myReader.GetInt32(2);
            if (!myReader.IsDBNull(3)) _ret.name = myReader.GetString(3);
            if (!myReader.IsDBNull(4)) _ret.dirType = myReader.GetInt32(4);
            if (!myReader.IsDBNull(5)) _ret.title = myReader.GetString(5);
            if (!myReader.IsDBNull(6)) _ret.description = myReader.GetString(6);
            if (!myReader.IsDBNull(7)) _ret.subtype = myReader.GetString(7);
            if (!myReader.IsDBNull(8)) _ret.sizex = myReader.GetInt32(8);
            if (!myReader.IsDBNull(9)) _ret.sizey = myReader.GetInt32(9);
            if (!myReader.IsDBNull(10)) _ret.lastModified = myReader.GetDateTime(10);
            if (!myReader.IsDBNull(11)) _ret.company_ID = myReader.GetInt32(11);
            if (!myReader.IsDBNull(13)) _ret.duration = myReader.GetInt32(13);
            if (!myReader.IsDBNull(14)) _ret.paramSEI = myReader.GetString(14);
            if (!myReader.IsDBNull(15)) _ret.condSEI = myReader.GetString(15);
            if (!myReader.IsDBNull(16)) _ret.descriptionRTF = myReader.GetString(16);
            if (!myReader.IsDBNull(17)) _ret._typeIDRens = myReader.GetInt32(17);
            if (!myReader.IsDBNull(18)) _ret.realName = myReader.GetString(18);
            if (!myReader.IsDBNull(19)) _ret.created = myReader.GetDateTime(19);
            if (!myReader.IsDBNull(20)) _ret.encoded = myReader.GetInt32(20);
            _ret.masterLevel = intSQL(myReader, "masterLevel");
            _ret.canvaId = stringSQL(myReader, "canvaId");
            _ret.createdBy = stringSQL(myReader, "createdBy");
            _ret.change = false;
            return _ret;
        }

        /// <summary>
        /// A company_ID of 0 returns the items of every company.
        /// </summary>
        public List<MediaItems> getMediaItemsListSQL(int company_ID, TVTUser user)
        {
            if (company_ID != 0) return readSQL("getMediaItemsListSQL", "SELECT * FROM MediaItems WHERE MediaItems.company_ID=@company_ID ORDER BY MediaItems.compteur;", readMediaItemSQL, "@company_ID", company_ID);
            return readSQL("getMediaItemsListSQL", "SELECT * FROM MediaItems;", readMediaItemSQL);
        }

        /// <summary>
        /// The item whose compteur is numID, or null.
        /// </summary>
        public MediaItems getMediaItemSQL(int numID)
        {
            return readSQL(fromWho + " getMediaItemSQL", "SELECT * FROM MediaItems WHERE MediaItems.compteur=@compteur;", readMediaItemSQL, "@compteur", numID).FirstOrDefault();
        }

        /// <summary>
        /// The item id of the company (any company when company_ID is 0), or null.
        /// </summary>
        public MediaItems getMediaItemFromIdSQL(int company_ID, int id)
        {
            if (company_ID == 0) return getMediaItemSQL(id);
            return readSQL("getMediaItemFromIdSQL", "SELECT * FROM MediaItems WHERE (MediaItems.compteur=@compteur AND MediaItems.company_ID=@company_ID);", readMediaItemSQL, "@compteur", id, "@company_ID", company_ID).FirstOrDefault();
        }

        /// <summary>
        /// The items in the folder level, ordered by name. With append and a list mil, they are
        /// added at the end of mil, which is returned. rootName and filter are not used by the
        /// query.
        /// </summary>
        public List<MediaItems> getMediaItemFromLevelSQL(int company_ID, int level, List<MediaItems> mil = null, string rootName = "", bool append = false, string filter = "")
        {
            List<MediaItems> l = readSQL("getMediaItemFromLevelSQL", "SELECT * FROM MediaItems WHERE (MediaItems.level=@level AND MediaItems.company_ID=@company_ID) ORDER BY MediaItems.name;", readMediaItemSQL, "@level", level, "@company_ID", company_ID);
            if (append && mil != null)
            {
                mil.AddRange(l);
                return mil;
            }
            return l;
        }

        /// <summary>
        /// The item named name of type type in the folder level of the company, or null.
        /// </summary>
        public MediaItems findIfMediasIsAllreadyHereSQL(int company_ID, int level, string name, int type)
        {
            return readSQL("findIfMediasIsAllreadyHereSQL", "SELECT * FROM MediaItems WHERE (MediaItems.company_ID=@company_ID AND MediaItems.level=@level AND MediaItems.name=@name AND MediaItems.type=@type) ORDER BY MediaItems.compteur;", readMediaItemSQL, "@company_ID", company_ID, "@level", level, "@name", name, "@type", type).FirstOrDefault();
        }

        /// <summary>
        /// The item named name of type type in the folder level, or null.
        /// </summary>
        public MediaItems chercheMediaItemFromNameSQL(string name, int level, int type)
        {
            return readSQL("chercheMediaItemFromNameSQL", "SELECT * FROM MediaItems WHERE (MediaItems.level=@level AND MediaItems.name=@name AND MediaItems.type=@type) ORDER BY MediaItems.compteur;", readMediaItemSQL, "@level", level, "@name", name, "@type", type).FirstOrDefault();
        }

        /// <summary>
        /// compteur of chercheMediaItemFromNameSQL, or 0.
        /// </summary>
        public int chercheMediaItemIDFromNameSQL(string name, int level, int type)
        {
            MediaItems mi = chercheMediaItemFromNameSQL(name, level, type);
            if (mi == null) return 0;
            return mi.compteur;
        }

        /// <summary>
        /// compteur of the first top level (level 0) item of this type of the company, or 0.
        /// </summary>
        public int getRootMediaItemIDSQL(int company_ID, int type)
        {
            MediaItems mi = readSQL("getRootMediaItemIDSQL", "SELECT * FROM MediaItems WHERE (MediaItems.company_ID=@company_ID AND MediaItems.level=0 AND MediaItems.type=@type) ORDER BY MediaItems.compteur;", readMediaItemSQL, "@company_ID", company_ID, "@type", type).FirstOrDefault();
            if (mi == null) return 0;
            return mi.compteur;
        }

        /// <summary>
        /// Items of this type whose name or title holds text (mode 2) or equals it (other modes),
        /// within the folder level when it is not 0, ordered by name. A list mil gets them added
        /// and is returned. name2, dirType and levels are not used by the query.
        /// </summary>
        public List<MediaItems> chercheMediaItemFromTextSQL(string text, int type, int level, int mode, string name2, List<MediaItems> mil, int dirType, List<int> levels)
        {
            string s = text ?? "";
            if (mode == 2) s = "%" + s + "%";
            string request = "SELECT * FROM MediaItems WHERE (MediaItems.type=@type AND (MediaItems.name LIKE @text OR MediaItems.title LIKE @text)";
            if (level != 0) request += " AND MediaItems.level=@level";
            request += ") ORDER BY MediaItems.name;";
            List<MediaItems> l = readSQL("chercheMediaItemFromTextSQL", request, readMediaItemSQL, "@type", type, "@text", s, "@level", level);
            if (mil != null)
            {
                mil.AddRange(l);
                return mil;
            }
            return l;
        }

        /// <summary>
        /// Folders of the web access group id (the ScheduleGroups rows under it) in MediaItems
        /// form.
        /// </summary>
        public List<MediaItems> getWebAccessGroupSQL(int company_ID, int id)
        {
            return readSQL("getWebAccessGroupSQL", "SELECT * FROM ScheduleGroups WHERE (ScheduleGroups.level=@level AND ScheduleGroups.company_ID=@company_ID) ORDER BY ScheduleGroups.name;", r =>
            {
                ScheduleGroups sg = readScheduleGroupsSQL(r);
                MediaItems mi = new MediaItems();
                mi.compteur = sg.compteur;
                mi.level = sg.level;
                mi.name = sg.name;
                mi.company_ID = sg.company_ID;
                mi.dirType = sg.dirType;
                mi.duration = sg._duration;
                mi.title = sg.title;
                mi.description = sg.description;
                mi.paramSEI = sg.paramSEI;
                mi.condSEI = sg.condSEI;
                return mi;
            }, "@level", id, "@company_ID", company_ID);
        }

        public void updateLevelMediaItemsSQL(int compteur, int level)
        {
            writeSQL("updateLevelMediaItems", "UPDATE MediaItems SET MediaItems.[level]=@level WHERE (MediaItems.[compteur]=@compteur);", false, "@level", level, "@compteur", compteur);
        }

        public void updateMILEltSQL(int compteur, int level)
        {
            writeSQL("updateMILEltSQL", "UPDATE MediaItems SET MediaItems.[masterLevel]=@masterLevel WHERE (MediaItems.[compteur]=@compteur);", false, "@masterLevel", level, "@compteur", compteur);
        }

        /// <summary>
        /// Stores encoded in the encoded column of the item compteur.
        /// </summary>
        public void updateMediaItemsEncodedSQL(int compteur, int encoded)
        {
            writeSQL("updateMediaItemsEncodedSQL", "UPDATE MediaItems SET MediaItems.[encoded]=@encoded WHERE (MediaItems.[compteur]=@compteur);", false, "@encoded", encoded, "@compteur", compteur);
        }

        /// <summary>
        /// Same update as updateModifsMediaItemsCE, plus canvaId. With log not 0 and a user, the
        /// change is logged for userId (log type 9, "update MediaItem parameter").
        /// </summary>
        public void updateModifsMediaItemsSQL(MediaItems mi, int userId, int log)
        {
            TVT.AjouteDebug("updateModifsMediaItemsSQL for " + mi.name);
            mi.name = valideLongueur(mi.name, 255);
            mi.subtype = valideLongueur(mi.subtype, 255);
            mi.title = valideLongueur(mi.title, 255);
            mi.description = valideLongueur(mi.description, 255);
            mi.realName = valideLongueur(mi.realName, 255);
            // A row with type 1 and dirType 1 keeps the lastModified it already holds.
            DateTime lastModified = DateTime.Now;
            if (mi.type == 1 && mi.dirType == 1) lastModified = mi.lastModified;
            string request = "UPDATE MediaItems SET lastModified=@lastModified,name=@name,subtype=@subtype,title=@title,description=@description,paramSEI=@paramSEI,condSEI=@condSEI,descriptionRTF=@descriptionRTF,[flag]=@flag,[Duration]=@Duration,[sizex]=@sizex,[sizey]=@sizey,[typeIDRens]=@typeIDRens,realName=@realName,canvaId=@canvaId WHERE (MediaItems.[compteur]=@compteur);";
            int n = writeSQL("updateModifsMediaItems", request, false, "@lastModified", lastModified, "@name", mi.name, "@subtype", mi.subtype, "@title", mi.title,
                "@description", mi.description, "@paramSEI", mi.paramSEI, "@condSEI", mi.condSEI, "@descriptionRTF", mi.descriptionRTF, "@flag", false,
                "@Duration", mi.duration, "@sizex", mi.sizex, "@sizey", mi.sizey, "@typeIDRens", mi._typeIDRens, "@realName", mi.realName, "@canvaId", mi.canvaId, "@compteur", mi.compteur);
            if (n > 0 && log != 0 && userId != 0) addUserLogSQL(userId, mi.compteur, 9, "", "");
        }

        /// <summary>
        /// Deletes the item, and for a folder (dirType 1) its contents first, as MediaItemsDelete1CE
        /// does. The deletion is logged for userId (log type 11, "delete MediaItem") with info.
        /// </summary>
        public void MediaItemsDeleteSQL(int id, int dirType, int userId, string info)
        {
            runSQL("MediaItemsDeleteSQL", (ref SqlConnection c) => MediaItemsDelete1SQL(c, id, dirType));
            if (userId != 0) addUserLogSQL(userId, id, 11, info, "");
        }

        private void MediaItemsDelete1SQL(SqlConnection myConnection, int id, int dirType)
        {
            if (dirType == 1)
            {
                foreach (int sub in readIdsSQL(myConnection, "SELECT * FROM MediaItems WHERE (MediaItems.level=@level);", "@level", id)) MediaItemsDelete1SQL(myConnection, sub, dirType);
            }
            execSQL(myConnection, "DELETE FROM MediaItems WHERE (MediaItems.compteur=@id);", false, "@id", id);
            execSQL(myConnection, "DELETE FROM RensDate WHERE (RensDate.numId=@id);", false, "@id", id);
            execSQL(myConnection, "DELETE FROM RensNum WHERE (RensNum.numId=@id);", false, "@id", id);
            execSQL(myConnection, "DELETE FROM RensString WHERE (RensString.numId=@id);", false, "@id", id);
            execSQL(myConnection, "DELETE FROM RensMemo WHERE (RensMemo.numId=@id);", false, "@id", id);
            execSQL(myConnection, "DELETE FROM ScheduleElementItems WHERE (ScheduleElementItems.MediaItemID=@id);", false, "@id", id);
        }

        /// <summary>
        /// Same insert as createMediaItemsCE; user (who created it) goes into createdBy. Returns the
        /// new item, its compteur 0 when the insert failed.
        /// </summary>
        public MediaItems createMediaItemsSQL(int level, int type, int dirType, int company_ID, string name, string filename, int duration, int encoded, string user)
        {
            MediaItems _ret = new MediaItems();
            _ret.level = level;
            _ret.type = type;
            _ret.dirType = dirType;
            _ret.company_ID = company_ID;
            _ret.name = filename;
            _ret.title = name;
            // A type 1 / dirType 1 item starts with a lastModified of 1 January 1900.
            if (_ret.type == 1 && _ret.dirType == 1) _ret.lastModified = new DateTime(1900, 1, 1);
            else _ret.lastModified = DateTime.Now;
            _ret.created = DateTime.Now;
            _ret.duration = duration;
            _ret.encoded = encoded;
            _ret.createdBy = user ?? "";
            if (_ret.subtype == null) _ret.subtype = "";
            string request = "INSERT INTO MediaItems([type],[level],[name],[dirType],[title],[subtype],[sizex],[sizey],[lastModified],[created],[company_ID],[Duration],[encoded],[createdBy]) VALUES (@type,@level,@name,@dirType,@title,@subtype,@sizex,@sizey,@lastModified,@created,@company_ID,@Duration,@encoded,@createdBy);";
            _ret.compteur = writeSQL("createMediaItemsSQL", request, true, "@type", _ret.type, "@level", _ret.level, "@name", _ret.name, "@dirType", _ret.dirType,
                "@title", _ret.title, "@subtype", _ret.subtype, "@sizex", _ret.sizex, "@sizey", _ret.sizey, "@lastModified", _ret.lastModified, "@created", _ret.created,
                "@company_ID", _ret.company_ID, "@Duration", _ret.duration, "@encoded", _ret.encoded, "@createdBy", _ret.createdBy);
            return _ret;
        }

        //************************************** media - database links *******************************************

        // mode 1: the links of the media mediaId; mode 3: the links of the database dataBaseId;
        // other modes: the link between the two.
        private static string mediasDatabasesWhere(string table, int mode)
        {
            if (mode == 1) return " WHERE (" + table + ".mediaId=@mediaId);";
            if (mode == 3) return " WHERE (" + table + ".dataBaseId=@dataBaseId);";
            return " WHERE (" + table + ".mediaId=@mediaId AND " + table + ".dataBaseId=@dataBaseId);";
        }

        private List<TVTMediasDatabase> getMediasDatabasesSQL(string table, int mediaId, int dataBaseId, int mode)
        {
            return readSQL("get" + table + "SQL", "SELECT * FROM " + table + mediasDatabasesWhere(table, mode), r =>
            {
                TVTMediasDatabase md = new TVTMediasDatabase();
                md.compteur = intSQL(r, "compteur");
                md.mediaId = intSQL(r, "mediaId");
                md.dataBaseId = intSQL(r, "dataBaseId");
                md.recordId = intSQL(r, "recordId");
                return md;
            }, "@mediaId", mediaId, "@dataBaseId", dataBaseId);
        }

        // With onlyIfMissing, no second link between the same media and database is made.
        private void createMediasDatabasesSQL(string table, int mediaId, int dataBaseId, bool onlyIfMissing)
        {
            if (onlyIfMissing && getMediasDatabasesSQL(table, mediaId, dataBaseId, 2).Count > 0) return;
            writeSQL("create" + table + "SQL", "INSERT INTO " + table + "([mediaId],[dataBaseId],[recordId]) VALUES (@mediaId,@dataBaseId,0);", true, "@mediaId", mediaId, "@dataBaseId", dataBaseId);
        }

        private void deleteMediasDatabasesSQL(string table, int mediaId, int mode, int dataBaseId)
        {
            writeSQL(table + "DeleteSQL", "DELETE FROM " + table + mediasDatabasesWhere(table, mode), false, "@mediaId", mediaId, "@dataBaseId", dataBaseId);
        }

        public List<TVTMediasDatabase> getTELREVEXMediasDatabasesSQL(int mediaId, int dataBaseId, int mode)
        {
            return getMediasDatabasesSQL("MediasDatabases", mediaId, dataBaseId, mode);
        }

        public List<TVTMediasDatabase> getTVTMediasDatabases2SQL(int mediaId, int dataBaseId, int mode)
        {
            return getMediasDatabasesSQL("MediasDatabases2", mediaId, dataBaseId, mode);
        }

        public void createTELREVEXMediasDatabasesSQL(int mediaId, int dataBaseId, bool onlyIfMissing)
        {
            createMediasDatabasesSQL("MediasDatabases", mediaId, dataBaseId, onlyIfMissing);
        }

        public void createTVTMediasDatabases2SQL(int mediaId, int dataBaseId, bool onlyIfMissing)
        {
            createMediasDatabasesSQL("MediasDatabases2", mediaId, dataBaseId, onlyIfMissing);
        }

        public void TVTMediasDatabaseDeleteSQL(int mediaId, int mode, int dataBaseId)
        {
            deleteMediasDatabasesSQL("MediasDatabases", mediaId, mode, dataBaseId);
        }

        public void TVTMediasDatabase2DeleteSQL(int mediaId, int mode, int dataBaseId)
        {
            deleteMediasDatabasesSQL("MediasDatabases2", mediaId, mode, dataBaseId);
        }
    }
}

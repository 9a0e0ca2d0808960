/*
 * Reads and writes media-item and user-profile rows in a SQL Server Compact database, as one part
 * of the TVToolsLocalDatabase class. Most public methods open their own SqlCeConnection, using
 * myConnectionStringRead for queries and myConnectionString for inserts, updates and deletes, run
 * their SQL, then close and dispose the connection in a finally block. Media-item reads go through
 * getMediaItemCE(ref reader), which maps columns by position, so those queries rely on the column
 * order that SELECT * returns. Failures are not thrown to callers: the message is logged through
 * TVT.AjouteDebug and, in most methods, kept in the shared error field, and the method returns
 * whatever it had built. Deleting a folder walks its children recursively on one shared open
 * connection.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Data;
using System.Web;
using System.Data.SqlServerCe;

namespace QuaviZo.sources
{
    public partial class TVToolsLocalDatabase
    {
        /// <summary>
        /// Builds a MediaItems from the reader's current row, reading columns by position (0
        /// compteur, 1 type, 2 level, and so on), so it only fits rows read with SELECT * from
        /// MediaItems in the table's column order. The caller must already have called Read() and
        /// got true. Columns that are DBNull are skipped, so those fields keep whatever MediaItems
        /// sets by default. The reader is neither advanced nor closed here; the caller owns it.
        /// </summary>
        public MediaItems getMediaItemCE(ref SqlCeDataReader myReader)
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
            // The flag is set after all fields are copied, so an object freshly loaded from the
            // database starts as not changed.
            _ret.change = false;
            return _ret;
        }

        // retourne un tableau de tous les MediaItems existant
        public List<MediaItems> getMediaItemsListCE(int company_ID, TVTUser user)
        {
            // Rows are added here one by one; if an exception occurs partway, the rows already
            // added are still returned, and an empty list comes back when the open or the query
            // fails first.
            List<MediaItems> _ret = new List<MediaItems>();

            SqlCeConnection myConnection = null;
            // Masking with Int32.MaxValue clears the sign bit, so the start tick lies in
            // 0..Int32.MaxValue; the elapsed time logged below is the later tick minus this one,
            // in milliseconds.
            int TC = Environment.TickCount & Int32.MaxValue;
            try
            {
                // Queries use myConnectionStringRead, while the insert, update and delete methods
                // below use myConnectionString.
                myConnection = new SqlCeConnection(myConnectionStringRead);
                if (myConnection != null)
                {
                    myConnection.Open();
                    String mySql;
                    // A company_ID of 0 means no filter: every row is returned, without ORDER BY.
                    // Any other value keeps only that company's rows, sorted by compteur; for
                    // example, company_ID 7 builds WHERE (((MediaItems.company_ID)=7))ORDER BY
                    // MediaItems.compteur.
                    if (company_ID != 0) mySql = "SELECT * FROM MediaItems WHERE (((MediaItems.company_ID)=" + company_ID + "))ORDER BY MediaItems.compteur;";
                    else mySql = "SELECT * FROM MediaItems;";
                    SqlCeCommand myCommand = new SqlCeCommand(mySql);
                    myCommand.Connection = myConnection;
                    SqlCeDataReader myReader = myCommand.ExecuteReader();
                    while (myReader.Read())
                    {
                        // The mapping helper reads the current row only; the loop's Read() call is
                        // what moves to the next row.
                        MediaItems _mi = getMediaItemCE(ref myReader);
                        _ret.Add(_mi);
                    }
                    myReader.Close();
                    myReader.Dispose();
                }
            }
            catch (Exception e)
            {
                // Exceptions are not rethrown: the message is stored in error and logged, and the
                // caller gets the partial or empty list.
                error = "getMediaItemsListCE error=" + e.Message;
                TVT.AjouteDebug(error);
            }
            finally
            {
                // The connection is null here only if its constructor threw; it is closed only
                // when Open succeeded, and disposed either way.
                if (myConnection != null)
                {
                    if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }
            if (TVT.traceDuration)
            {
                int newTC = Environment.TickCount & Int32.MaxValue;
                // Example: a start tick of 1000 and an end tick of 1250 log a duration of 250ms.
                // The message is written only when TVT.traceDuration is on.
                int duration = (newTC - TC);
                TVT.AjouteDebug("getMediaItemsList: duration of SQL: " + duration.ToString() + "ms");
            }
            return _ret;
        }

        public MediaItems getMediaItemCE(int numID)
        {
            // Stays null when no row has this compteur or when the query throws, so callers must
            // check for null.
            MediaItems _ret = null;
            SqlCeConnection myConnection = null;
            int TC = Environment.TickCount & Int32.MaxValue;
            try
            {
                myConnection = new SqlCeConnection(myConnectionStringRead);
                if (myConnection != null)
                {
                    myConnection.Open();
                    String mySql = "SELECT * FROM MediaItems WHERE (((MediaItems.compteur)=" + numID + "));";
                    SqlCeCommand myCommand = new SqlCeCommand(mySql);
                    myCommand.Connection = myConnection;
                    SqlCeDataReader myReader = myCommand.ExecuteReader();
                    // compteur is the row key used by all the updates and deletes here, so only
                    // the first matching row is read.
                    if (myReader.Read())
                    {
                        _ret = getMediaItemCE(ref myReader);
                    }
                    myReader.Close();
                    myReader.Dispose();
                }
            }
            catch (Exception e)
            {
                error = fromWho + " getMediaItemCE:" + e.Message;
                TVT.AjouteDebug(error);
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }
            if (TVT.traceDuration)
            {
                int newTC = Environment.TickCount & Int32.MaxValue;
                int duration = (newTC - TC);
                TVT.AjouteDebug("getMediaItem: duration of SQL: " + duration.ToString() + "ms");
            }
            return _ret;
        }

        /// <summary>
        /// Sets the level column of the row whose compteur matches. MediaItemsDelete1CE finds the
        /// children of a folder as the rows whose level equals the folder's compteur, and root
        /// directories are created with level 0, so changing level moves an item under another
        /// parent.
        /// </summary>
        public void updateLevelMediaItemsCE(int compteur, int level)
        {

            SqlCeConnection myConnection = null;
            int TC = Environment.TickCount & Int32.MaxValue;
            try
            {
                myConnection = new SqlCeConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();
                    // The level is written as a quoted string and the key inline; if compteur
                    // matches no row, nothing changes and no error is reported.
                    String mySql = "UPDATE MediaItems SET MediaItems.[level]='" + level + "' WHERE ((MediaItems.[compteur])=" + compteur + ");";
                    SqlCeCommand myCommand = new SqlCeCommand(mySql);
                    myCommand.Connection = myConnection;
                    myCommand.ExecuteNonQuery();
                    myCommand.Dispose();
                }
            }
            catch (Exception e)
            {
                error = e.Message;
                TVT.AjouteDebug("updateLevelMediaItems error: " + error);
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }
            if (TVT.traceDuration)
            {
                int newTC = Environment.TickCount & Int32.MaxValue;
                int duration = (newTC - TC);
                TVT.AjouteDebug("updateLevelMediaItems: duration of SQL: " + duration.ToString() + "ms");
            }
        }

        /// <summary>
        /// Writes the editable fields of mi back to its row, found by mi.compteur, and sets flag to
        /// 'false'. Text columns go through positional parameters, while numeric columns are
        /// written inline as quoted strings.
        /// </summary>
        public void updateModifsMediaItemsCE(MediaItems mi)
        {
            SqlCeConnection myConnection = null;
            int TC = Environment.TickCount & Int32.MaxValue;
            try
            {
                myConnection = new SqlCeConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();
                    TVT.AjouteDebug("updateModifsMediaItemsCE for " + mi.name);
                    // These five strings are passed through valideLongueur with a limit of 255,
                    // matching the NVarChar size of 255 used for their parameters below. The
                    // results are stored back into mi, so the caller's object is changed by this
                    // call.
                    mi.name = valideLongueur(mi.name, 255);
                    mi.subtype = valideLongueur(mi.subtype, 255);
                    mi.title = valideLongueur(mi.title, 255);
                    mi.description = valideLongueur(mi.description, 255);
                    mi.realName = valideLongueur(mi.realName, 255);
                    // The ? placeholders are bound by position, not by the names given to Add, so
                    // parameters must be added in this order: lastModified, name, subtype, title,
                    // description, paramSEI, condSEI, descriptionRTF, realName. Adding or moving a
                    // placeholder means moving its Add call to match.
                    String mySql = "UPDATE MediaItems SET lastModified=?,name=?,subtype=?,title=?,description=?,paramSEI=?,condSEI=?,descriptionRTF=?,[flag]='false',[Duration]='" + mi.duration.ToString() + "',[sizex]='" + mi.sizex.ToString() + "',[sizey]='" + mi.sizey.ToString() + "',[typeIDRens]='" + mi._typeIDRens.ToString() + "',realName=? WHERE ((MediaItems.[compteur])=" + mi.compteur + ");";
                    SqlCeCommand myCommand = new SqlCeCommand(mySql);
                    myCommand.Connection = myConnection;

                    // Items with type 1 and dirType 1 keep their own lastModified value, which
                    // createMediaItemsCE sets to 1 January 1900; every other item is stamped with
                    // the current time on each update.
                    if (mi.type == 1 && mi.dirType == 1)
                    {
                        myCommand.Parameters.Add("@lastModified", System.Data.SqlDbType.DateTime).Value = mi.lastModified;
                    }
                    else
                    {
                        myCommand.Parameters.Add("@lastModified", System.Data.SqlDbType.DateTime).Value = System.DateTime.Now;
                    }
                    // Null and empty strings are both bound as an empty string, so this update
                    // never writes NULL into these text columns.
                    if (mi.name == null || mi.name == "")
                    {
                        myCommand.Parameters.Add("@name", System.Data.SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        myCommand.Parameters.Add("@name", System.Data.SqlDbType.NVarChar, 255).Value = mi.name;
                    }
                    if (mi.subtype == null || mi.subtype == "")
                    {
                        myCommand.Parameters.Add("@subtype", System.Data.SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        myCommand.Parameters.Add("@subtype", System.Data.SqlDbType.NVarChar, 255).Value = mi.subtype;
                    }
                    if (mi.title == null || mi.title == "")
                    {
                        myCommand.Parameters.Add("@title", System.Data.SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        myCommand.Parameters.Add("@title", System.Data.SqlDbType.NVarChar, 255).Value = mi.title;
                    }
                    if (mi.description == null || mi.description == "")
                    {
                        myCommand.Parameters.Add("@description", System.Data.SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        myCommand.Parameters.Add("@description", System.Data.SqlDbType.NVarChar, 255).Value = mi.description;
                    }
                    if (mi.paramSEI == null || mi.paramSEI == "")
                    {
                        myCommand.Parameters.Add("@paramSEI", System.Data.SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        // The parameter size is one more than the text length, doubled: a paramSEI
                        // of 10 characters gets a size of (10 + 1) * 2 = 22. The same rule is used
                        // for condSEI, descriptionRTF and the profile fields.
                        int len1 = mi.paramSEI.Length;
                        len1++;
                        myCommand.Parameters.Add("@paramSEI", System.Data.SqlDbType.NVarChar, len1 * 2).Value = mi.paramSEI;
                    }
                    if (mi.condSEI == null || mi.condSEI == "")
                    {
                        myCommand.Parameters.Add("@condSEI", System.Data.SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int len1 = mi.condSEI.Length;
                        len1++;
                        myCommand.Parameters.Add("@condSEI", System.Data.SqlDbType.NVarChar, len1 * 2).Value = mi.condSEI;
                    }
                    if (mi.descriptionRTF == null || mi.descriptionRTF == "")
                    {
                        myCommand.Parameters.Add("@descriptionRTF", System.Data.SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int len1 = mi.descriptionRTF.Length;
                        len1++;
                        // descriptionRTF is bound as NText rather than NVarChar, with the same
                        // size rule; an empty value still uses NVarChar 255.
                        myCommand.Parameters.Add("@descriptionRTF", System.Data.SqlDbType.NText, len1 * 2).Value = mi.descriptionRTF;
                    }
                    if (mi.realName == null || mi.realName == "")
                    {
                        myCommand.Parameters.Add("@realName", System.Data.SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        myCommand.Parameters.Add("@realName", System.Data.SqlDbType.NVarChar, 255).Value = mi.realName;
                    }
                    myCommand.ExecuteNonQuery();
                    myCommand.Dispose();
                }
            }
            catch (Exception e)
            {
                error = e.Message;
                TVT.AjouteDebug("updateModifsMediaItems error: " + error);
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }
            if (TVT.traceDuration)
            {
                int newTC = Environment.TickCount & Int32.MaxValue;
                int duration = (newTC - TC);
                TVT.AjouteDebug("updateModifsMediaItems: duration of SQL: " + duration.ToString() + "ms");
            }
        }

        /// <summary>
        /// Deletes one media item and its dependent rows on the caller's already open connection;
        /// it opens, closes and catches nothing itself, so exceptions reach the caller. Statements
        /// run one at a time without a transaction, so a failure stops the sequence with earlier
        /// deletes already applied.
        /// </summary>
        public void MediaItemsDelete1CE(ref SqlCeConnection myConnection, int id, int dirType)
        {

            String mySql;
            SqlCeCommand myCommand;
            // For dirType 1 the item is treated as a folder: the rows whose level equals its id
            // are its children, and they are deleted first.
            if (dirType == 1)
            {
                List<int> lret = new List<int>();
                mySql = "SELECT * FROM MediaItems WHERE ((MediaItems.level)=" + id + ");";
                myCommand = new SqlCeCommand(mySql);
                myCommand.Connection = myConnection;
                SqlCeDataReader myReader = myCommand.ExecuteReader();
                while (myReader.Read())
                {
                    int _id = 0;
                    if (!myReader.IsDBNull(0)) _id = myReader.GetInt32(0);
                    // Rows with a null or zero compteur are not collected, so id 0 is never
                    // recursed into.
                    if (_id != 0) lret.Add(_id);
                }
                // All child ids are gathered and the reader is closed before any recursive call,
                // so no reader is left open on the shared connection while the child deletes run
                // their own commands.
                myReader.Close();
                myReader.Dispose();
                for (int i = 0; i < lret.Count; i++)
                {
                    // Each child is called with dirType 1 as well, whatever its own dirType, so
                    // its children are searched and deleted too. Example: folder 5 holding items 8
                    // and 9, with 9 holding 12, deletes 8, then 12, then 9, then 5.
                    MediaItemsDelete1CE(ref myConnection, lret[i], dirType);
                }
            }
            // After the children, the item's own row is deleted, followed by its values in
            // RensDate, RensNum, RensString and RensMemo, all keyed by numId.
            mySql = "DELETE FROM MediaItems WHERE (((MediaItems.compteur)=" + id + "));";
            myCommand = new SqlCeCommand(mySql);
            myCommand.Connection = myConnection;
            myCommand.ExecuteNonQuery();
            myCommand.Dispose();
            mySql = "DELETE FROM RensDate WHERE (((RensDate.numId)=" + id + "));";
            myCommand = new SqlCeCommand(mySql);
            myCommand.Connection = myConnection;
            myCommand.ExecuteNonQuery();
            myCommand.Dispose();
            mySql = "DELETE FROM RensNum WHERE (((RensNum.numId)=" + id + "));";
            myCommand = new SqlCeCommand(mySql);
            myCommand.Connection = myConnection;
            myCommand.ExecuteNonQuery();
            myCommand.Dispose();
            mySql = "DELETE FROM RensString WHERE (((RensString.numId)=" + id + "));";
            myCommand = new SqlCeCommand(mySql);
            myCommand.Connection = myConnection;
            myCommand.ExecuteNonQuery();
            myCommand.Dispose();
            mySql = "DELETE FROM RensMemo WHERE (((RensMemo.numId)=" + id + "));";
            myCommand = new SqlCeCommand(mySql);
            myCommand.Connection = myConnection;
            myCommand.ExecuteNonQuery();
            myCommand.Dispose();
            
            // Last, the schedule entries that point to this item through MediaItemID are removed.
            mySql = "DELETE FROM ScheduleElementItems WHERE ((ScheduleElementItems.MediaItemID)=" + id + ");";
            myCommand = new SqlCeCommand(mySql);
            myCommand.Connection = myConnection;
            myCommand.ExecuteNonQuery();
            myCommand.Dispose();

        }

        /// <summary>
        /// Opens a write connection and runs MediaItemsDelete1CE on it. Any exception from the
        /// whole recursive delete is caught here, stored in error and logged, and the connection is
        /// then closed.
        /// </summary>
        public void MediaItemsDeleteCE(int id, int dirType)
        {

            SqlCeConnection myConnection = null;
            int TC = Environment.TickCount & Int32.MaxValue;
            try
            {
                myConnection = new SqlCeConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();
                    // The connection is passed by ref, and every level of the recursion uses this
                    // same open connection.
                    MediaItemsDelete1CE(ref myConnection, id, dirType);
                }
            }
            catch (Exception e)
            {
                error = e.Message;
                TVT.AjouteDebug("MediaItemsDeleteCE error=" + error);
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }
            if (TVT.traceDuration)
            {
                int newTC = Environment.TickCount & Int32.MaxValue;
                int duration = (newTC - TC);
                TVT.AjouteDebug("MediaItemsDelete: duration of SQL: " + duration.ToString() + "ms");
            }
        }

        /// <summary>
        /// Inserts a root directory row for a company and returns it as a MediaItems with compteur
        /// set to the new identity. dirName becomes the name column and name becomes the title.
        /// </summary>
        public MediaItems createRootDirectoryCE(string dirName, string name, int company_ID)
        {

            MediaItems _ret = new MediaItems();
            SqlCeConnection myConnection = null;
            int TC = Environment.TickCount & Int32.MaxValue;
            try
            {
                myConnection = new SqlCeConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();
                    // A root directory has level 0, type 1, dirType 2 and a duration of 0. Because
                    // dirType is 2, updateModifsMediaItemsCE stamps its lastModified with the
                    // current time on later updates.
                    _ret.level = 0;
                    _ret.type = 1;
                    _ret.dirType = 2;
                    _ret.company_ID = company_ID;
                    _ret.name = dirName;
                    _ret.title = name;
                    _ret.lastModified = System.DateTime.Now;
                    _ret.duration = 0;
                    string mySql;

                    // The date is formatted to the minute and written to both lastModified and
                    // created, so the stored value drops the seconds that _ret.lastModified still
                    // holds.
                    string _dateLocConvert = _ret.lastModified.ToString("yyyy-MM-dd HH:mm");
                    mySql = "INSERT INTO MediaItems([type],[level],[name],[dirType],[title],[subtype],[sizex],[sizey],[lastModified],[created],[company_ID],[Duration]) VALUES (";
                    mySql += "'" + _ret.type + "',";
                    mySql += "'" + _ret.level + "',";
                    mySql += "?,";
                    mySql += "'" + _ret.dirType + "',";
                    mySql += "?,";
                    mySql += "?,";
                    mySql += "'" + _ret.sizex + "',";
                    mySql += "'" + _ret.sizey + "',";
                    mySql += "'" + _dateLocConvert + "',";
                    mySql += "'" + _dateLocConvert + "',";
                    mySql += "'" + _ret.company_ID + "',";
                    mySql += "'" + _ret.duration + "');";
                    SqlCeCommand myCommand = new SqlCeCommand(mySql);
                    myCommand.Parameters.Add("@name", System.Data.SqlDbType.NVarChar, 255).Value = _ret.name;
                    myCommand.Parameters.Add("@title", System.Data.SqlDbType.NVarChar, 255).Value = _ret.title;
                    myCommand.Parameters.Add("@subtype", System.Data.SqlDbType.NVarChar, 255).Value = _ret.subtype;
                    myCommand.Connection = myConnection;
                    myCommand.ExecuteNonQuery();
                    // @@Identity is read on the same command and open connection right after the
                    // insert, which gives the compteur generated for this row. If the insert
                    // throws, compteur keeps its default and the partly filled object is still
                    // returned.
                    mySql = "Select @@Identity";
                    myCommand.CommandText = mySql;
                    _ret.compteur = Convert.ToInt32(myCommand.ExecuteScalar());
                    myCommand.Dispose();
                }
            }
            catch (Exception e)
            {
                error = e.Message;
                TVT.AjouteDebug("createRootDirectoryC error=" + error);
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }
            if (TVT.traceDuration)
            {
                int newTC = Environment.TickCount & Int32.MaxValue;
                int duration = (newTC - TC);
                TVT.AjouteDebug("createMediaItems: duration of SQL: " + duration.ToString() + "ms");
            }
            return _ret;
        }

        //returne un MediaItem apres l'avoir créé
        public MediaItems createMediaItemsCE(int level, int type, int dirType, int company_ID, string name, string filename, int duration, int encoded)
        {

            // The object is built before the insert and returned even on failure; only a
            // successful insert fills compteur from @@Identity.
            MediaItems _ret = new MediaItems();
            SqlCeConnection myConnection = null;
            int TC = Environment.TickCount & Int32.MaxValue;
            try
            {
                myConnection = new SqlCeConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();
                    _ret.level = level;
                    _ret.type = type;
                    _ret.dirType = dirType;
                    _ret.company_ID = company_ID;
                    // The arguments are swapped here: filename goes into name and the name
                    // argument goes into title.
                    _ret.name = filename;
                    _ret.title = name;
                    // Items with type 1 and dirType 1 get 1 January 1900 as lastModified;
                    // updateModifsMediaItemsCE keeps this stored date for the same combination
                    // instead of stamping the current time.
                    if (_ret.type == 1 && _ret.dirType == 1)
                    {
                        _ret.lastModified = new System.DateTime(1900, 1, 1);
                    }
                    else
                    {
                        _ret.lastModified = System.DateTime.Now;
                    }
                    _ret.created = System.DateTime.Now;
                    _ret.duration = duration;
                    _ret.encoded = encoded;
                    string mySql;

                    // The format keeps only minutes, so seconds are dropped. These strings are
                    // written to the lastModified and created columns.
                    string _dateLocConvert = _ret.lastModified.ToString("yyyy-MM-dd HH:mm");
                    string _createdConvert = _ret.created.ToString("yyyy-MM-dd HH:mm");
                    mySql = "INSERT INTO MediaItems([type],[level],[name],[dirType],[title],[subtype],[sizex],[sizey],[lastModified],[created],[company_ID],[Duration],[encoded]) VALUES (";
                    mySql += "'" + _ret.type + "',";
                    mySql += "'" + _ret.level + "',";
                    mySql += "?,";
                    mySql += "'" + _ret.dirType + "',";
                    mySql += "?,";
                    mySql += "?,";
                    mySql += "'" + _ret.sizex + "',";
                    mySql += "'" + _ret.sizey + "',";
                    mySql += "'" + _dateLocConvert + "',";
                    mySql += "'" + _createdConvert + "',";
                    mySql += "'" + _ret.company_ID + "',";
                    mySql += "'" + _ret.duration + "',";
                    mySql += "'" + _ret.encoded + "');";
                    // A null subtype is replaced with an empty string before it is bound, and the
                    // returned object keeps that empty string.
                    if (_ret.subtype == null) _ret.subtype = "";
                    SqlCeCommand myCommand = new SqlCeCommand(mySql);
                    myCommand.Parameters.Add("@name", System.Data.SqlDbType.NVarChar, 255).Value = _ret.name;
                    myCommand.Parameters.Add("@title", System.Data.SqlDbType.NVarChar, 255).Value = _ret.title;
                    myCommand.Parameters.Add("@subtype", System.Data.SqlDbType.NVarChar, 255).Value = _ret.subtype;
                    myCommand.Connection = myConnection;
                    myCommand.ExecuteNonQuery();
                    // This is the same identity read as in createRootDirectoryCE: it must run on
                    // this connection after the insert to return this row's compteur.
                    mySql = "Select @@Identity";
                    myCommand.CommandText = mySql;
                    _ret.compteur = Convert.ToInt32(myCommand.ExecuteScalar());
                    myCommand.Dispose();
                }
            }
            catch (Exception e)
            {
                error = e.Message;
                TVT.AjouteDebug("createMediaItemsCE error=" + error);
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }
            // The elapsed time is named sqlDuration here because duration is already the method's
            // parameter.
            if (TVT.traceDuration)
            {
                int newTC = Environment.TickCount & Int32.MaxValue;
                int sqlDuration = (newTC - TC);
                TVT.AjouteDebug("createMediaItems: duration of SQL: " + sqlDuration.ToString() + "ms");
            }
            return _ret;
        }

        /// <summary>
        /// Writes a new duration, as a quoted string, into the row with this compteur. Unlike the
        /// other methods, it neither records the elapsed time nor sets the error field.
        /// </summary>
        public void setMediaItemsDurationCE(int numID, int duration)
        {

            SqlCeConnection myConnection = null;
            // Declared outside the try so the catch can log the statement; if the failure comes
            // before the assignment, the logged statement is empty.
            String mySql = "";
            try
            {
                myConnection = new SqlCeConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();
                    mySql = "UPDATE MediaItems SET MediaItems.[Duration]='" + duration.ToString() + "' WHERE ((MediaItems.[compteur])=" + numID + ");";

                    SqlCeCommand myCommand = new SqlCeCommand(mySql);
                    myCommand.Connection = myConnection;
                    myCommand.ExecuteNonQuery();
                    myCommand.Dispose();
                }
            }
            catch (Exception e)
            {
                TVT.AjouteDebug("error for " + mySql + " error:" + e.Message);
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

        // retourne un tableau de tous les TVTUserProfilePersonalise existant
        public List<TVTUserProfilePersonalise> getTVTUserProfilePersonaliseListCE()
        {
            // Returns all userProfiles rows sorted by profileName, reading compteur, profile and
            // profileName from columns 0, 1 and 2. On error it returns the rows read so far, or an
            // empty list.
            List<TVTUserProfilePersonalise> _ret = new List<TVTUserProfilePersonalise>();

            SqlCeConnection myConnection = null;
            int TC = Environment.TickCount & Int32.MaxValue;
            try
            {
                myConnection = new SqlCeConnection(myConnectionStringRead);
                if (myConnection != null)
                {
                    myConnection.Open();
                    String mySql;
                    mySql = "SELECT * FROM userProfiles ORDER BY userProfiles.profileName;";
                    SqlCeCommand myCommand = new SqlCeCommand(mySql);
                    myCommand.Connection = myConnection;
                    SqlCeDataReader myReader = myCommand.ExecuteReader();
                    while (myReader.Read())
                    {
                        TVTUserProfilePersonalise _gt = new TVTUserProfilePersonalise();
                        if (!myReader.IsDBNull(0)) _gt.Compteur = myReader.GetInt32(0);
                        if (!myReader.IsDBNull(1)) _gt.Profile = myReader.GetString(1);
                        if (!myReader.IsDBNull(2)) _gt.ProfileName = myReader.GetString(2);
                        _ret.Add(_gt);
                    }

                    myReader.Close();
                    myReader.Dispose();
                }
            }
            catch (Exception e)
            {
                error = e.Message;
                TVT.AjouteDebug("getTVTUserProfilePersonaliseListCE error=" + error);
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }
            if (TVT.traceDuration)
            {
                int newTC = Environment.TickCount & Int32.MaxValue;
                int duration = (newTC - TC);
                TVT.AjouteDebug("getScheduleLevelsList: duration of SQL: " + duration.ToString() + "ms");
            }
            return _ret;
        }

        /// <summary>
        /// Writes the profile text and name of sl back to the userProfiles row with the same
        /// compteur; null or empty values are written as empty strings.
        /// </summary>
        public void TVTUserProfilePersonaliseUpdateProfileCE(TVTUserProfilePersonalise sl)
        {
            SqlCeConnection myConnection = null;
            int TC = Environment.TickCount & Int32.MaxValue;
            try
            {
                myConnection = new SqlCeConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();

                    // The two ? placeholders are bound in the order the parameters are added,
                    // profile then profileName, and the row is selected by sl.Compteur written
                    // inline.
                    string mySql = "UPDATE userProfiles SET userProfiles.[profile]=?,userProfiles.[profileName]=?";
                    mySql = mySql + " WHERE ((userProfiles.compteur)=" + sl.Compteur + ");";

                    SqlCeCommand myCommand = new SqlCeCommand(mySql);
                    if (sl.Profile == null || sl.Profile == "")
                    {
                        myCommand.Parameters.Add("@profile", System.Data.SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        // A profile of 100 characters gets a parameter size of (100 + 1) * 2 =
                        // 202.
                        int len1 = sl.Profile.Length;
                        len1++;
                        myCommand.Parameters.Add("@profile", System.Data.SqlDbType.NVarChar, len1 * 2).Value = sl.Profile;
                    }
                    if (sl.ProfileName == null || sl.ProfileName == "")
                    {
                        myCommand.Parameters.Add("@profileName", System.Data.SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int len1 = sl.ProfileName.Length;
                        len1++;
                        myCommand.Parameters.Add("@profileName", System.Data.SqlDbType.NVarChar, len1 * 2).Value = sl.ProfileName;
                    }
                    myCommand.Connection = myConnection;
                    myCommand.ExecuteNonQuery();
                    myCommand.Dispose();
                }
            }
            catch (Exception e)
            {
                error = e.Message;
                TVT.AjouteDebug("TVTUserProfilePersonaliseUpdateProfileCE error=" + error);
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }
            if (TVT.traceDuration)
            {
                int newTC = Environment.TickCount & Int32.MaxValue;
                int duration = (newTC - TC);
                TVT.AjouteDebug("ScheduleLevelsUpdate: duration of SQL: " + duration.ToString() + "ms");
            }
        }
    }
}

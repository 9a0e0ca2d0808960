/*
 * Reads and writes the ScheduleGroups table in a SQL Server Compact database. The groups form a
 * tree: each row's level column holds its parent's compteur, and 0 marks a top-level group. A
 * group's ScheduleElementItems rows carry the negated group id in SEID. Apart from
 * ScheduleGroupsDelete1CE, each method that reaches the database opens its own connection, using
 * myConnectionStringRead for queries and myConnectionString for writes, and closes and disposes it
 * in finally. Exceptions raised in their try blocks are caught, stored in the shared error field
 * and usually logged through TVT.AjouteDebug, and when TVT.traceDuration is set each logs its
 * elapsed milliseconds.
 */
using System;
using System.Collections.Generic;

namespace QuaviZo.sources
{
    public partial class TVToolsLocalDatabase
    {
        /// <summary>
        /// Looks up the group whose compteur equals ID and maps its first ten columns by position
        /// onto a new ScheduleGroups. Returns null when no row matches or when any step throws,
        /// leaving the message in error in the second case. Only the first row is read, so if more
        /// than one row matched, the name order would decide which one is returned.
        /// </summary>
        public ScheduleGroups getScheduleGroupsCE(int ID)
        {
            ScheduleGroups result = null;
            System.Data.SqlServerCe.SqlCeConnection myConnection = null;
            // TickCount turns negative after the system has run for about 24.9 days. Masking with
            // Int32.MaxValue clears the sign bit so start stays in 0..Int32.MaxValue; a TickCount
            // of -5, for example, becomes 2147483643.
            int start = System.Environment.TickCount & Int32.MaxValue;
            try
            {
                myConnection = new System.Data.SqlServerCe.SqlCeConnection(myConnectionStringRead);
                if (myConnection != null)
                {
                    myConnection.Open();
                    //lecture
                    string SQLString = "SELECT * FROM ScheduleGroups WHERE (((ScheduleGroups.compteur)=" + ID + ")) ORDER BY ScheduleGroups.name;";
                    // ID is written into the SQL text as an integer rather than bound as a
                    // parameter.
                    System.Data.SqlServerCe.SqlCeCommand myCommand = new System.Data.SqlServerCe.SqlCeCommand(SQLString);
                    myCommand.Connection = myConnection;
                    System.Data.SqlServerCe.SqlCeDataReader myReader = myCommand.ExecuteReader();
                    if (myReader.Read())
                    {
                        // The object is created only once a row exists, which is how a caller
                        // tells not found (null) from found.
                        result = new ScheduleGroups();
                        // Positions follow the table's physical column order because the query
                        // uses SELECT *: 0 compteur, 1 level (parent id), 2 name, 3 company_ID, 4
                        // dirType, 5 duration, 6 title, 7 description, 8 paramSEI, 9 condSEI. A
                        // NULL column leaves the field at the ScheduleGroups default. Reordering
                        // the table's columns would shift every mapping here and in
                        // getScheduleGroupsListCE.
                        if (!myReader.IsDBNull(0)) result.compteur = myReader.GetInt32(0);
                        if (!myReader.IsDBNull(1)) result.level = myReader.GetInt32(1);
                        if (!myReader.IsDBNull(2)) result.name = myReader.GetString(2);
                        if (!myReader.IsDBNull(3)) result.company_ID = myReader.GetInt32(3);
                        if (!myReader.IsDBNull(4)) result.dirType = myReader.GetInt32(4);
                        if (!myReader.IsDBNull(5)) result._duration = myReader.GetInt32(5);
                        if (!myReader.IsDBNull(6)) result.title = myReader.GetString(6);
                        if (!myReader.IsDBNull(7)) result.description = myReader.GetString(7);
                        if (!myReader.IsDBNull(8)) result.paramSEI = myReader.GetString(8);
                        if (!myReader.IsDBNull(9)) result.condSEI = myReader.GetString(9);
                    }
                    myReader.Close();
                    myReader.Dispose();
                }
            } catch (Exception ex)
            {
                // None of these methods reset error on success, so it can still hold a message
                // from an earlier call; callers should judge success by the return value.
                error = ex.Message;
                TVT.AjouteDebug("getScheduleGroupsCE error=" + this.error + "");
            } finally
            {
                // Close is called only when Open succeeded; the connection is disposed whenever
                // the object was created, on success and failure alike.
                if (myConnection != null)
                {
                    if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }

            if (TVT.traceDuration)
            {
                // Elapsed time is the masked stop tick minus the masked start tick; a start of
                // 1000 and a stop of 1350 logs 350ms.
                int stop = (System.Environment.TickCount & Int32.MaxValue) - start;
                TVT.AjouteDebug("getScheduleGroupsList: duration of SQL: " + stop.ToString() + "ms");
            }

            return result;
        }

        /// <summary>
        /// Returns every group of company_ID ordered by name as a flat list, with parent links kept
        /// in each item's level. If the company has no group yet, it inserts a top-level group
        /// named Groups and returns a list holding only that row. An empty list therefore comes
        /// back only when a step fails before the seed row is added.
        /// </summary>
        public List<ScheduleGroups> getScheduleGroupsListCE(int company_ID)
        {
            List<ScheduleGroups> result = new List<ScheduleGroups>();
            System.Data.SqlServerCe.SqlCeConnection myConnection = null;
            int start = System.Environment.TickCount & Int32.MaxValue;
            try
            {
                myConnection = new System.Data.SqlServerCe.SqlCeConnection(myConnectionStringRead);
                if (myConnection != null)
                {
                    myConnection.Open();
                    //lecture
                    string SQLString = "SELECT * FROM ScheduleGroups WHERE (((ScheduleGroups.company_ID)=" + company_ID + ")) ORDER BY ScheduleGroups.name;";
                    System.Data.SqlServerCe.SqlCeCommand myCommand = new System.Data.SqlServerCe.SqlCeCommand(SQLString);
                    myCommand.Connection = myConnection;
                    System.Data.SqlServerCe.SqlCeDataReader myReader = myCommand.ExecuteReader();
                    // Each row becomes a new object appended in reader order, so the list keeps
                    // the ORDER BY name order.
                    while (myReader.Read())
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
                        result.Add(info);
                    }
                    myReader.Close();
                    myReader.Dispose();
                    // Seeding happens only after the reader is closed and only when the query
                    // returned no rows, so the first read for a new company creates its root
                    // group.
                    if (result.Count == 0)
                    {
                        // The read connection is closed and replaced by one on myConnectionString
                        // because the INSERT is a write. The finally block then closes this second
                        // connection through the same variable.
                        if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
                        myConnection.Dispose();
                        myConnection = new System.Data.SqlServerCe.SqlCeConnection(this.myConnectionString);
                        if (myConnection != null)
                        {
                            myConnection.Open();
                            // The single ? is filled by the @name parameter added below, and the
                            // other values are quoted literals. Level 0 makes a top-level group,
                            // and dirType 1 is the value for which ScheduleGroupsDelete1CE
                            // recurses into children.
                            SQLString = "INSERT INTO ScheduleGroups([name],[level],[company_ID],[dirType],[Duration]) VALUES (";
                            SQLString += "?,";
                            SQLString += "'0',";
                            SQLString += "'" + company_ID + "',";
                            SQLString += "'1',";
                            SQLString += "'0');";
                            myCommand = new System.Data.SqlServerCe.SqlCeCommand(SQLString);
                            myCommand.Parameters.Add("@name", System.Data.SqlDbType.NVarChar, 50).Value = "Groups";
                            myCommand.Connection = myConnection;
                            myCommand.ExecuteNonQuery();
                            // @@Identity is read on the same connection right after the INSERT,
                            // which yields the compteur just generated for the seed row.
                            SQLString = "Select @@Identity";
                            myCommand.CommandText = SQLString;
                            // The returned object is built from the inserted values rather than
                            // re-read, so title, description, paramSEI and condSEI stay at their
                            // defaults.
                            ScheduleGroups sg = new ScheduleGroups();
                            sg.compteur = Convert.ToInt32(myCommand.ExecuteScalar());
                            sg.level = 0;
                            sg.name = "Groups";
                            sg.company_ID = company_ID;
                            sg.dirType = 1;
                            sg._duration = 0;
                            result.Add(sg);
                            myCommand.Dispose();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
                TVT.AjouteDebug("getScheduleGroupsList error=" + this.error + "");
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
                int stop = (System.Environment.TickCount & Int32.MaxValue) - start;
                TVT.AjouteDebug("getScheduleGroupsList: duration of SQL: " + stop.ToString() + "ms");
            }

            return result;
        }

        /// <summary>
        /// Sets the name of the group whose compteur equals id; nothing changes if id matches no
        /// row, and the affected row count is not reported. The name is bound as a 50-character
        /// NVarChar parameter, while id is written into the SQL text.
        /// </summary>
        public void ScheduleGroupsRenameCE(int id, string name)
        {
            System.Data.SqlServerCe.SqlCeConnection myConnection = null;
            int start = System.Environment.TickCount & Int32.MaxValue;
            try
            {
                myConnection = new System.Data.SqlServerCe.SqlCeConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();
                    //écriture
                    string SQLString = "UPDATE ScheduleGroups SET ScheduleGroups.[name]=?";
                    SQLString += " WHERE ((ScheduleGroups.compteur)=" + id + ");";
                    TVT.AjouteDebug("ScheduleGroupsRename:" + SQLString);
                    System.Data.SqlServerCe.SqlCeCommand myCommand = new System.Data.SqlServerCe.SqlCeCommand(SQLString);
                    myCommand.Parameters.Add("@name", System.Data.SqlDbType.NVarChar, 50).Value = name;
                    myCommand.Connection = myConnection;
                    myCommand.ExecuteNonQuery();
                    myCommand.Dispose();
                }
            } catch (Exception ex)
            {
                error = ex.Message;
                TVT.AjouteDebug("ScheduleGroupsRename error=" + this.error + "");
            } finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }

            if (TVT.traceDuration)
            {
                int stop = (System.Environment.TickCount & Int32.MaxValue) - start;
                TVT.AjouteDebug("ScheduleGroupsRename: duration of SQL: " + stop.ToString() + "ms");
            }

        }

        /// <summary>
        /// Writes name, title, description, paramSEI, condSEI and duration from mi to the row whose
        /// compteur equals mi.compteur; level, company_ID and dirType are left as stored. mi is
        /// changed in place, because name, title and description are replaced by what
        /// valideLongueur returns before the update runs.
        /// </summary>
        public void updateModifsScheduleGroupsCE(ScheduleGroups mi)
        {
            System.Data.SqlServerCe.SqlCeConnection myConnection = null;
            int start = System.Environment.TickCount & Int32.MaxValue;
            try
            {
                myConnection = new System.Data.SqlServerCe.SqlCeConnection(myConnectionString);
                if (myConnection != null)
                {
                    // The limits 50, 255 and 255 match the NVarChar sizes given to these three
                    // parameters below.
                    mi.name = valideLongueur(mi.name, 50);
                    mi.title = valideLongueur(mi.title, 255);
                    mi.description = valideLongueur(mi.description, 255);

                    //writing
                    myConnection.Open();
                    // The five ? markers are bound in the order the parameters are added below
                    // (name, title, description, paramSEI, condSEI), so any change to this SET
                    // list must keep that order. Duration and compteur are written into the text
                    // itself, with duration read from mi.duration while the readers above fill
                    // _duration.
                    string SQLString = "UPDATE ScheduleGroups SET name=?,title=?,description=?,paramSEI=?,condSEI=?,[Duration]='" + mi.duration.ToString() + "' WHERE ((ScheduleGroups.[compteur])=" + mi.compteur + ");";
                    System.Data.SqlServerCe.SqlCeCommand myCommand = new System.Data.SqlServerCe.SqlCeCommand(SQLString);
                    myCommand.Connection = myConnection;
                    // Null and empty both become an empty string, so this method never writes
                    // DBNull into these five columns, and later reads see "" rather than leaving
                    // the field unset.
                    if (mi.name == null || mi.name == "")
                    {
                        myCommand.Parameters.Add("@name", System.Data.SqlDbType.NVarChar, 50).Value = "";
                    } else
                    {
                        myCommand.Parameters.Add("@name", System.Data.SqlDbType.NVarChar, 50).Value = mi.name;
                    }
                    if (mi.title == null || mi.title == "")
                    {
                        myCommand.Parameters.Add("@title", System.Data.SqlDbType.NVarChar, 255).Value = "";
                    } else
                    {
                        myCommand.Parameters.Add("@title", System.Data.SqlDbType.NVarChar, 255).Value = mi.title;
                    }
                    if (mi.description == null || mi.description == "")
                    {
                        myCommand.Parameters.Add("@description", System.Data.SqlDbType.NVarChar, 255).Value = "";
                    } else
                    {
                        myCommand.Parameters.Add("@description", System.Data.SqlDbType.NVarChar, 255).Value = mi.description;
                    }
                    if (mi.paramSEI == null || mi.paramSEI == "")
                    {
                        myCommand.Parameters.Add("@paramSEI", System.Data.SqlDbType.NVarChar, 255).Value = "";
                    } else
                    {
                        // paramSEI has no fixed limit here: the declared size is twice one more
                        // than its length. A 100-character value gives lg 101 and a size of 202,
                        // always above the text length.
                        int lg = mi.paramSEI.Length;
                        lg += 1;
                        myCommand.Parameters.Add("@paramSEI", System.Data.SqlDbType.NVarChar, lg * 2).Value = mi.paramSEI;
                    }
                    if (mi.condSEI == null || mi.condSEI == "")
                    {
                        myCommand.Parameters.Add("@condSEI", System.Data.SqlDbType.NVarChar, 255).Value = "";
                    } else
                    {
                        // Same sizing as paramSEI: a 10-character condSEI gets lg 11 and a
                        // declared size of 22.
                        int lg = mi.condSEI.Length;
                        lg += 1;
                        myCommand.Parameters.Add("@condSEI", System.Data.SqlDbType.NVarChar, lg * 2).Value = mi.condSEI;
                    }
                    // The log shows the ? markers with the inlined duration and compteur, not the
                    // bound strings.
                    TVT.AjouteDebug("updateModifsScheduleGroups:" + SQLString);
                    myCommand.ExecuteNonQuery();
                    myCommand.Dispose();
                }
            } catch (Exception ex)
            {
                error = ex.Message;
                TVT.AjouteDebug("updateModifsScheduleGroups error:" + this.error + "");
            } finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }
            if (TVT.traceDuration)
            {
                int stop = (System.Environment.TickCount & Int32.MaxValue) - start;
                TVT.AjouteDebug("updateModifsScheduleGroups: duration of SQL: " + stop.ToString() + "ms");
            }

        }
        /// <summary>
        /// Deletes group id and its items on the caller's already open connection, and when dirType
        /// is 1 deletes all its descendants too. It catches nothing, so errors and closing are left
        /// to the caller. Work is depth-first: children first, then this group's items, then this
        /// group's row. Each command runs on its own, so rows deleted before a failing command stay
        /// deleted.
        /// </summary>
        public void ScheduleGroupsDelete1CE(ref System.Data.SqlServerCe.SqlCeConnection myConnection, int id, int dirType)
        {
            string SQLString;
            System.Data.SqlServerCe.SqlCeCommand myCommand;

            #region delete level
            // Only dirType 1 recurses; for other values, rows whose level equals id are left in
            // the table. The caller's dirType is passed down unchanged to every child, whatever
            // the child's own dirType column holds.
            if (dirType == 1)
            {
                // Child ids are gathered and the reader closed before any recursive call, because
                // the nested calls run their own commands on this same connection.
                List<int> lst = new List<int>();
                SQLString = "SELECT * FROM ScheduleGroups WHERE ((ScheduleGroups.level)=" + id + ");";
                myCommand = new System.Data.SqlServerCe.SqlCeCommand(SQLString);
                myCommand.Connection = myConnection;
                System.Data.SqlServerCe.SqlCeDataReader myReader = myCommand.ExecuteReader();
                while (myReader.Read())
                {
                    int cpt = 0;
                    if (!myReader.IsDBNull(0)) cpt = myReader.GetInt32(0);
                    // A child id of 0 is skipped; 0 is the level value that marks top-level
                    // groups.
                    if (cpt != 0) lst.Add(cpt);
                }
                myReader.Close();
                myReader.Dispose();

                // efface tous les sous directory
                for (int i = 0; i < lst.Count; i++)
                {
                    // Example: deleting 5, whose children are 8 and 9, with 12 under 8, removes
                    // items then row for 12, then for 8, then for 9, and finally for 5.
                    ScheduleGroupsDelete1CE(ref myConnection, lst[i], dirType);
                }
            }
            #endregion

            #region delete all medias in level level
            // A group's items are stored with SEID set to the negated group id, so group 7's items
            // have SEID -7. readAllSEItemOfScheduleGroupCE reads them by the same rule.
            int _id = -id;
            SQLString = "DELETE  FROM ScheduleElementItems WHERE ((SEID)=" + _id + ");";
            myCommand = new System.Data.SqlServerCe.SqlCeCommand(SQLString);
            myCommand.Connection = myConnection;
            myCommand.ExecuteNonQuery();
            myCommand.Dispose();
            #endregion

            #region Delete Level
            // The group row is removed last, after its children and its items.
            SQLString = "DELETE  FROM ScheduleGroups WHERE (((ScheduleGroups.compteur)=" + id + "));";
            myCommand = new System.Data.SqlServerCe.SqlCeCommand(SQLString);
            myCommand.Connection = myConnection;
            myCommand.ExecuteNonQuery();
            myCommand.Dispose();
            #endregion

        }
        /// <summary>
        /// Opens a write connection and hands it to ScheduleGroupsDelete1CE, which does all the
        /// deleting. Any exception from the recursion is caught here, stored in error and logged,
        /// and the connection is closed in finally.
        /// </summary>
        public void ScheduleGroupsDeleteCE(int id, int dirType)
        {
            System.Data.SqlServerCe.SqlCeConnection myConnection = null;
            int start = System.Environment.TickCount & Int32.MaxValue;
            try
            {
                myConnection = new System.Data.SqlServerCe.SqlCeConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();
                    ScheduleGroupsDelete1CE(ref myConnection, id, dirType);
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
                TVT.AjouteDebug("ScheduleGroupsDelete: error=" + this.error + "");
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
                int stop = (System.Environment.TickCount & Int32.MaxValue) - start;
                TVT.AjouteDebug("ScheduleGroupsDelete: duration of SQL: " + stop.ToString() + "ms");
            }

        }

        /// <summary>
        /// Inserts a group under parent master for company_ID, with dirType type and duration 0,
        /// and returns an object describing it with compteur set to the generated id. Returns null
        /// if a step before the object is created throws. If only the identity read throws, the
        /// object is returned with compteur at its default.
        /// </summary>
        public ScheduleGroups ScheduleGroupsAddSubLevelCE(int company_ID, int master, int type, string name)
        {
            ScheduleGroups result = null;
            System.Data.SqlServerCe.SqlCeConnection myConnection = null;
            int start = System.Environment.TickCount & Int32.MaxValue;
            try
            {
                myConnection = new System.Data.SqlServerCe.SqlCeConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();
                    string SQLString = "INSERT INTO ScheduleGroups([name],[level],[company_ID],[dirType],[duration]) VALUES (";
                    SQLString += "?,";
                    // master becomes the level column, the parent's compteur; a master of 0 makes
                    // a top-level group.
                    SQLString += "'" + master + "',";
                    SQLString += "'" + company_ID + "',";
                    SQLString += "'" + type + "',";
                    SQLString += "'0');";
                    TVT.AjouteDebug("ScheduleGroupsAddSubLevel:" + master.ToString() + " name:" + name + "");
                    // A null name is stored as an empty string; the log line above was already
                    // written with the original value.
                    if (name == null) name = "";
                    System.Data.SqlServerCe.SqlCeCommand myCommand = new System.Data.SqlServerCe.SqlCeCommand(SQLString);
                    myCommand.Parameters.Add("@name", System.Data.SqlDbType.NVarChar, 50).Value = name;
                    myCommand.Connection = myConnection;
                    myCommand.ExecuteNonQuery();
                    SQLString = "Select @@Identity";
                    myCommand.CommandText = SQLString;
                    result = new ScheduleGroups();
                    result.company_ID = company_ID;
                    result.dirType = type;
                    // _name is assigned directly, and title, description, paramSEI, condSEI and
                    // duration stay at their defaults.
                    result._name = name;
                    result.level = master;
                    result.compteur = Convert.ToInt32(myCommand.ExecuteScalar());
                    myCommand.Dispose();
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
                TVT.AjouteDebug("ScheduleGroupsAddSubLevel: error=" + this.error + "");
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
                int stop = (System.Environment.TickCount & Int32.MaxValue) - start;
                TVT.AjouteDebug("ScheduleGroupsAddSubLevel: duration of SQL: " + stop.ToString() + "ms");
            }

            return result;
        }

        /// <summary>
        /// Runs the same insert and identity read as ScheduleGroupsAddSubLevelCE, taking the parent
        /// as level and the arguments in the order name, level, type, company_ID. A failure here
        /// only sets error and writes nothing through TVT.AjouteDebug.
        /// </summary>
        public ScheduleGroups creeScheduleGroupCE(string name, int level, int type, int company_ID)
        {
            ScheduleGroups result = null;
            System.Data.SqlServerCe.SqlCeConnection myConnection = null;
            int start = System.Environment.TickCount & Int32.MaxValue;
            try
            {
                myConnection = new System.Data.SqlServerCe.SqlCeConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();
                    string SQLString = "INSERT INTO ScheduleGroups([name],[level],[company_ID],[dirType],[duration]) VALUES (";
                    SQLString += "?,";
                    SQLString += "'" + level + "',";
                    SQLString += "'" + company_ID + "',";
                    SQLString += "'" + type + "',";
                    SQLString += "'0');";
                    TVT.AjouteDebug("ScheduleGroupsAddSubLevel:" + level.ToString() + " name:" + name + "");
                    if (name == null) name = "";
                    System.Data.SqlServerCe.SqlCeCommand myCommand = new System.Data.SqlServerCe.SqlCeCommand(SQLString);
                    myCommand.Parameters.Add("@name", System.Data.SqlDbType.NVarChar, 50).Value = name;
                    myCommand.Connection = myConnection;
                    myCommand.ExecuteNonQuery();
                    SQLString = "Select @@Identity";
                    myCommand.CommandText = SQLString;
                    result = new ScheduleGroups();
                    result.company_ID = company_ID;
                    result.dirType = type;
                    result._name = name;
                    result.level = level;
                    result.compteur = Convert.ToInt32(myCommand.ExecuteScalar());
                    myCommand.Dispose();
                }
            }
            catch (Exception ex)
            {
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

            if (TVT.traceDuration)
            {
                int stop = (System.Environment.TickCount & Int32.MaxValue) - start;
                TVT.AjouteDebug("creeScheduleGroup: duration of SQL: " + stop.ToString() + "ms");
            }


            return result;
        }

        /// <summary>
        /// Inserts a group built from the name, level and company_ID of sg, always with dirType 0
        /// and duration 0. Returns the new compteur, or 0 if anything fails. sg is not updated with
        /// the new id, so a caller that needs it must keep the returned value.
        /// </summary>
        public int ScheduleGroupsCreateGroupCE(ScheduleGroups sg)
        {
            int result = 0;
            System.Data.SqlServerCe.SqlCeConnection myConnection = null;
            int start = System.Environment.TickCount & Int32.MaxValue;
            try
            {
                // The values are copied out before the connection is created. A null sg makes this
                // line throw, and the catch turns that into a result of 0.
                int company_ID = sg.company_ID;
                int level = sg.level;
                string name = sg.name;
                myConnection = new System.Data.SqlServerCe.SqlCeConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();
                    string SQLString = "INSERT INTO ScheduleGroups([name],[level],[company_ID],[dirType],[duration]) VALUES (";
                    SQLString += "?,";
                    SQLString += "'" + level + "',";
                    SQLString += "'" + company_ID + "',";
                    SQLString += "'0',";
                    SQLString += "'0');";
                    TVT.AjouteDebug("ScheduleGroupsAddSubLevel:" + level.ToString() + " name:" + name + "");
                    if (name == null) name = "";
                    System.Data.SqlServerCe.SqlCeCommand myCommand = new System.Data.SqlServerCe.SqlCeCommand(SQLString);
                    myCommand.Parameters.Add("@name", System.Data.SqlDbType.NVarChar, 50).Value = name;
                    myCommand.Connection = myConnection;
                    myCommand.ExecuteNonQuery();
                    SQLString = "Select @@Identity";
                    myCommand.CommandText = SQLString;
                    result = Convert.ToInt32(myCommand.ExecuteScalar());
                    myCommand.Dispose();
                }
            }
            catch (Exception ex)
            {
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

            if (TVT.traceDuration)
            {
                int stop = (System.Environment.TickCount & Int32.MaxValue) - start;
                TVT.AjouteDebug("ScheduleGroupsCreateGroup: duration of SQL: " + stop.ToString() + "ms");
            }


            return result;
        }

        /// <summary>
        /// Returns the items of group compteur ordered by order1, each row mapped by readSEItemCE.
        /// A compteur of 0 returns null without touching the database, while a group with no items
        /// gives an empty list. After an error the list holds whatever rows were read before the
        /// failure.
        /// </summary>
        public List<SEItem> readAllSEItemOfScheduleGroupCE(int compteur)
        {
            if (compteur==0) return null;
            List<SEItem> result = new List<SEItem>();
            System.Data.SqlServerCe.SqlCeConnection myConnection = null;
            int start = System.Environment.TickCount & Int32.MaxValue;
            try
            {
                myConnection = new System.Data.SqlServerCe.SqlCeConnection(myConnectionStringRead);
                if (myConnection != null)
                {
                    myConnection.Open();
                    //lecture
                    int cpt = -compteur;
                    string SQLString = "SELECT ScheduleElementItems.* FROM ScheduleElementItems WHERE (((ScheduleElementItems.SEID)=" + cpt + ")) ORDER BY ScheduleElementItems.order1;";
                    System.Data.SqlServerCe.SqlCeCommand myCommand = new System.Data.SqlServerCe.SqlCeCommand(SQLString);
                    myCommand.Connection = myConnection;
                    System.Data.SqlServerCe.SqlCeDataReader myReader = myCommand.ExecuteReader();
                    while (myReader.Read())
                    {
                        SEItem cmsg = readSEItemCE(myReader);
                        result.Add(cmsg);
                    }
                    myReader.Close();
                    myReader.Dispose();
                }
            } catch (Exception ex)
            {
                error = ex.Message;
                TVT.AjouteDebug("readAllSEItemOfScheduleGroup: error=" + this.error + "");
            } finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }

            if (TVT.traceDuration)
            {
                int stop = (System.Environment.TickCount & Int32.MaxValue) - start;
                TVT.AjouteDebug("readAllSEItemOfScheduleGroup: duration of SQL: " + stop.ToString() + "ms");
            }
            return result;
        }

        /// <summary>
        /// Reports whether any ScheduleElementItems row references media item compteur through
        /// MediaItemID; reading one row is enough to answer true. A compteur of 0 gives false at
        /// once, and any error also gives false, so false means either not referenced or not
        /// checked.
        /// </summary>
        public bool testeSiMediaItemUtiliseCE(int compteur)
        {
            if (compteur == 0) return false;
            List<SEItem> result = new List<SEItem>();
            System.Data.SqlServerCe.SqlCeConnection myConnection = null;
            int start = System.Environment.TickCount & Int32.MaxValue;
            bool r = false;
            try
            {
                myConnection = new System.Data.SqlServerCe.SqlCeConnection(myConnectionStringRead);
                if (myConnection != null)
                {
                    myConnection.Open();
                    //lecture
                    int cpt = compteur;
                    // Unlike the group lookups, MediaItemID is compared with the id as given,
                    // without negation.
                    string SQLString = "SELECT ScheduleElementItems.* FROM ScheduleElementItems WHERE ((ScheduleElementItems.MediaItemID)=" + cpt + ");";
                    System.Data.SqlServerCe.SqlCeCommand myCommand = new System.Data.SqlServerCe.SqlCeCommand(SQLString);
                    myCommand.Connection = myConnection;
                    System.Data.SqlServerCe.SqlCeDataReader myReader = myCommand.ExecuteReader();
                    if (myReader.Read())
                    {
                        r = true;
                    }
                    myReader.Close();
                    myReader.Dispose();
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
                TVT.AjouteDebug("readAllSEItemOfScheduleGroup: error=" + this.error + "");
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
                int stop = (System.Environment.TickCount & Int32.MaxValue) - start;
                TVT.AjouteDebug("readAllSEItemOfScheduleGroup: duration of SQL: " + stop.ToString() + "ms");
            }
            return r;
        }

        public void saveScheduleGroupCE(ScheduleGroups sg)
        {
            if (sg == null) return;
            System.Data.SqlServerCe.SqlCeConnection myConnection = null;
            int start = System.Environment.TickCount & Int32.MaxValue;
            try
            {
                myConnection = new System.Data.SqlServerCe.SqlCeConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();
                    
                }
            }
            catch (Exception ex)
            {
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

            if (TVT.traceDuration)
            {
                int stop = (System.Environment.TickCount & Int32.MaxValue) - start;
                TVT.AjouteDebug("saveScheduleGroup: duration of SQL: " + stop.ToString() + "ms");
            }


        }

        /// <summary>
        /// Reads every row of Companies, sorted by Name, into CompaniesLevels objects, mapping
        /// columns by position: 0 compteur, 1 name, 2 password, 3 level, 4 passwordforRegister. An
        /// empty table gives an empty list, and after an error the list holds the rows read so far.
        /// </summary>
        public List<CompaniesLevels> getCompaniesLevelsListCE(int company_ID)
        {
            List<CompaniesLevels> result = new List<CompaniesLevels>();
            System.Data.SqlServerCe.SqlCeConnection myConnection = null;
            int start = System.Environment.TickCount & Int32.MaxValue;
            try
            {
                myConnection = new System.Data.SqlServerCe.SqlCeConnection(myConnectionStringRead);
                if (myConnection != null)
                {
                    myConnection.Open();
                    //lecture
                    string SQLString = "SELECT * FROM Companies ORDER BY Companies.Name;";
                    System.Data.SqlServerCe.SqlCeCommand myCommand = new System.Data.SqlServerCe.SqlCeCommand(SQLString);
                    myCommand.Connection = myConnection;
                    System.Data.SqlServerCe.SqlCeDataReader myReader = myCommand.ExecuteReader();
                    while (myReader.Read())
                    {
                        CompaniesLevels cmsg = new CompaniesLevels();
                        if (!myReader.IsDBNull(0)) cmsg.compteur = myReader.GetInt32(0);
                        if (!myReader.IsDBNull(1)) cmsg.name = myReader.GetString(1);
                        if (!myReader.IsDBNull(2)) cmsg.password = myReader.GetString(2);
                        if (!myReader.IsDBNull(3)) cmsg.level = myReader.GetInt32(3);
                        if (!myReader.IsDBNull(4)) cmsg.passwordforRegister = myReader.GetString(4);
                        result.Add(cmsg);
                    }
                    myReader.Close();
                    myReader.Dispose();
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
                // Only the bare message is logged here, without the method name the other handlers
                // prefix.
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
                int stop = (System.Environment.TickCount & Int32.MaxValue) - start;
                TVT.AjouteDebug("getCompaniesLevelsList: duration of SQL: " + stop.ToString() + "ms");
            }
            return result;
        }


    }
}

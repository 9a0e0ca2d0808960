/*
 * Reads and writes a SQL Server database for three concerns: running search clauses and merging
 * their id results, managing rows of the jobs table, and keeping the JournalModif change log that
 * machines use to flag, release and detect changes to an item. It also checks rows of Serveurs by
 * name, key and counter. Every public method except DoSearchCompleterSQL opens its own
 * SqlConnection from myConnectionStringRead or myConnectionString and shuts it in finally: most
 * close and dispose it, while the two Serveurs methods only close it. Apart from
 * DoSearchCompleterSQL, whose exceptions reach the catch of DoSearchSQL, errors are caught rather
 * than thrown: they go to AjouteDebugSQL, the error field or the message argument, and the method
 * returns its default or partly built value. DoSearchSQL is the one caller here, handing its open
 * connection to DoSearchCompleterSQL to fill columns that its own queries did not return.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace QuaviZo.sources
{
    public partial class TVToolsLocalDatabase
    {
        /// <summary>
        /// Adds one column to an existing result row by fetching the stored value of field
        /// search.numeroChamp for row source.id. colonne is the slot of source.columns to fill, so
        /// columns must already be allocated with more than colonne entries. The method uses the
        /// caller's open connection, does not close it and catches no exceptions.
        /// </summary>
        public RechercheElementRes DoSearchCompleterSQL(ref SqlConnection myConnection, RechercheElementRes source, RechercheElementInfoT search, int colonne)
        {
            RechercheElementRes doit = source;
            string myQuery2 = "";
            // The type code selects the table: 1 reads RensNum.val, 2 RensString.datas, 6
            // RensMemo.val and 3 RensDate.val. Any other code returns the row untouched without
            // touching the database.
            switch (search.type)
            {
                case 1:
                    myQuery2 = "SELECT RensNum.[val] FROM RensNum WHERE (((RensNum.[numeroChamp])=" + search.numeroChamp + ") AND ((RensNum.[numId])=" + source.id + "))";
                    break;
                case 2:
                    myQuery2 = "SELECT RensString.[datas] FROM RensString WHERE (((RensString.[numeroChamp])=" + search.numeroChamp + ") AND ((RensString.[numId])=" + source.id + "))";
                    break;
                case 6:
                    myQuery2 = "SELECT RensMemo.[val] FROM RensMemo WHERE (((RensMemo.[numeroChamp])=" + search.numeroChamp + ") AND ((RensMemo.[numId])=" + source.id + "))";
                    break;
                case 3:
                    myQuery2 = "SELECT RensDate.[val] FROM RensDate WHERE (((RensDate.[numeroChamp])=" + search.numeroChamp + ") AND ((RensDate.[numId])=" + source.id + "))";
                    break;
                default:
                    return doit;
            }
            // DoSearchSQL has already closed its own reader before calling here, which matters
            // because a connection without multiple active result sets allows only one open
            // reader.
            SqlCommand myCommand = new SqlCommand(myQuery2);
            myCommand.Connection = myConnection;
            SqlDataReader myReader = myCommand.ExecuteReader();
            // Only the first matching row is used. With no row the slot at colonne stays as it
            // was, and a database NULL gives a column object whose value field keeps its default.
            if (myReader.Read())
            {
                RechercheElementResColumn col = new RechercheElementResColumn();
                col.id = doit.id;
                // The getter follows the type code: 1 expects an int column, 2 and 6 a string, 3 a
                // date. A stored type that does not match the getter throws.
                switch (search.type)
                {
                    case 1:
                        if (!myReader.IsDBNull(0)) col.valNum = myReader.GetInt32(0);
                        break;
                    case 2:
                    case 6:
                        if (!myReader.IsDBNull(0)) col.valString = myReader.GetString(0);
                        break;
                    case 3:
                        if (!myReader.IsDBNull(0)) col.valDate = myReader.GetDateTime(0);
                        break;
                }
                // Replaces whatever was in this slot; the caller stores the returned row back into
                // its list.
                doit.columns[colonne] = col;
            }
            myReader.Close();
            myReader.Dispose();
            return doit;
        }
        /// <summary>
        /// Runs a list of search clauses and combines their id sets from left to right. andOr 0
        /// intersects with the running set, and any other value unions into it. Each clause query
        /// must return the id in column 0 and, when sort is nonzero, the value to keep in column 1.
        /// Returns one RechercheElementRes per surviving id, each with a columns array of
        /// myQueryL.Count slots indexed like the clauses, or null when nothing survives or an error
        /// happens before the list is built.
        /// </summary>
        public List<RechercheElementRes> DoSearchSQL(List<RechercheElementInfoT> myQueryL)
        {
            string myQuery0 = "";
            List<int> resId = null;
            RechercheElementRes el = new RechercheElementRes();
            // Holds, per id, the column values already returned by clause queries, so a later
            // clause for the same id fills another slot of the same row instead of creating a new
            // one.
            Dictionary<int, RechercheElementRes> ressourceTemp = new Dictionary<int, RechercheElementRes>();
            List<RechercheElementRes> resRes = null;
            SqlConnection myConnection = null;
            try
            {
                // Searching only reads, so it uses the read connection string.
                myConnection = new SqlConnection(myConnectionStringRead);
                if (myConnection != null)
                {
                    myConnection.Open();
                    for (int n = 0; n < myQueryL.Count; n++)
                    {
                        // Clauses with an empty query take no part in filtering; they are only
                        // used afterward to complete columns when sort and type are set.
                        if (myQueryL[n].myQuery != "")
                        {
                            myQuery0 = myQueryL[n].myQuery;
                            SqlCommand myCommand = new SqlCommand(myQuery0);
                            myCommand.Connection = myConnection;
                            SqlDataReader myReader = myCommand.ExecuteReader();
                            // Ids returned by this clause alone, with NULL ids skipped; a query
                            // that returns an id twice keeps both copies.
                            List<int> resId1 = new List<int>();
                            while (myReader.Read())
                            {
                                bool doit = false;
                                int numId = 0;
                                if (!myReader.IsDBNull(0))
                                {
                                    numId = myReader.GetInt32(0);
                                    resId1.Add(numId);
                                    doit = true;
                                }
                                // Values are captured only for clauses with a nonzero sort, stored
                                // at slot n so the column index matches the clause index.
                                if (doit && myQueryL[n].sort != 0)
                                {
                                    int type = myQueryL[n].type;
                                    RechercheElementResColumn col = new RechercheElementResColumn();
                                    col.id = numId;
                                    switch (type)
                                    {
                                        case 1:
                                            if (!myReader.IsDBNull(1)) col.valNum = myReader.GetInt32(1);
                                            break;
                                        case 2:
                                        case 6:
                                            if (!myReader.IsDBNull(1)) col.valString = myReader.GetString(1);
                                            break;
                                        case 3:
                                            if (!myReader.IsDBNull(1)) col.valDate = myReader.GetDateTime(1);
                                            break;
                                    }
                                    // A repeated id within the same clause overwrites slot n with
                                    // the later row's value.
                                    if (ressourceTemp.ContainsKey(numId))
                                    {
                                        RechercheElementRes elt = ressourceTemp[numId];
                                        elt.columns[n] = col;
                                    }
                                    else
                                    {
                                        RechercheElementRes elt = new RechercheElementRes();
                                        elt.columns = new RechercheElementResColumn[myQueryL.Count];
                                        elt.id = numId;
                                        elt.columns[n] = col;
                                        ressourceTemp.Add(numId, elt);
                                    }
                                }
                            }
                            myReader.Close();
                            myReader.Dispose();
                            // AND clause: an empty result ends the search at once with resId null,
                            // so later clauses, OR clauses included, never run and the method
                            // returns null. Example: {1,2,3} followed by AND {2,3,4} leaves {2,3}.
                            if (myQueryL[n].andOr == 0)
                            {
                                if (resId1.Count == 0)
                                {
                                    resId = null;
                                    break;
                                }
                                else
                                {
                                    if (resId == null)
                                    {
                                        resId = new List<int>();
                                        resId.AddRange(resId1);
                                    }
                                    else
                                    {
                                        // Keeps the order of the running set; only the ids absent
                                        // from this clause are removed.
                                        resId.RemoveAll(elem => !resId1.Contains(elem));
                                    }
                                }
                            }
                            else
                            {
                                // OR clause: an empty result changes nothing, otherwise new ids
                                // are appended at the end, so {2,3} OR {5,2} gives {2,3,5}. While
                                // the set is still null, the first clause with ids seeds it
                                // whatever its andOr value.
                                if (resId1.Count > 0)
                                {
                                    if (resId == null)
                                    {
                                        resId = new List<int>();
                                        resId.AddRange(resId1);
                                    }
                                    else
                                    {
                                        List<int> remaingsIds = resId1.FindAll(elem => !resId.Contains(elem));
                                        foreach (int remainingId in remaingsIds)
                                        {
                                            resId.Add(remainingId);
                                        }
                                    }
                                }
                            }

                        }
                    }
                    // An intersection can end empty without being null; that case also returns
                    // null.
                    if (resId != null)
                    {
                        if (resId.Count > 0)
                        {
                            resRes = new List<RechercheElementRes>();
                            for (int n = 0; n < resId.Count; n++)
                            {
                                // Ids that never passed through a sorted clause get a fresh row
                                // with every column slot null.
                                if (ressourceTemp.ContainsKey(resId[n]))
                                {
                                    resRes.Add(ressourceTemp[resId[n]]);
                                }
                                else
                                {
                                    RechercheElementRes elt = new RechercheElementRes();
                                    elt.columns = new RechercheElementResColumn[myQueryL.Count];
                                    elt.id = resId[n];
                                    resRes.Add(elt);
                                }
                            }

                            // Second pass: each clause with no query but with sort and type set is
                            // resolved row by row through DoSearchCompleterSQL at slot n, reusing
                            // the connection that is still open here.
                            for (int n = 0; n < myQueryL.Count; n++)
                            {
                                if (myQueryL[n].myQuery == "" && myQueryL[n].sort != 0 && myQueryL[n].type != 0)
                                {
                                    for (int m = 0; m < resRes.Count; m++)
                                    {
                                        resRes[m] = DoSearchCompleterSQL(ref myConnection, resRes[m], myQueryL[n], n);

                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // resRes is assigned before the completion pass, so an exception there returns the
                // list with some columns still unfilled; an exception earlier returns null.
                error = e.Message;
                AjouteDebugSQL("DoSearchCE: error:" + error);
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }
            return resRes;
        }

        /// <summary>
        /// Runs a raw query and returns the non-NULL int values of its first column in reader
        /// order. Returns null for a null or empty query or when no non-NULL id comes back. On
        /// error, error holds the message, and any ids read before the failure are still returned.
        /// </summary>
        public List<int> DoSearchQuerySQL(string myQuery)
        {
            List<int> res = null;
            if (myQuery == null || myQuery == "") return null;
            SqlConnection myConnection = null;
            try
            {
                myConnection = new SqlConnection(myConnectionStringRead);
                if (myConnection != null)
                {
                    myConnection.Open();
                    SqlCommand myCommand = new SqlCommand(myQuery);
                    myCommand.Connection = myConnection;
                    SqlDataReader myReader = myCommand.ExecuteReader();
                    while (myReader.Read())
                    {
                        int numId = 0;
                        if (!myReader.IsDBNull(0))
                        {
                            numId = myReader.GetInt32(0);
                            if (res == null) res = new List<int>();
                            res.Add(numId);
                        }
                    }
                    myReader.Close();
                    myReader.Dispose();
                }
            }
            catch (Exception ed)
            {
                error = ed.Message;
                AjouteDebugSQL(error);
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }
            return res;
        }
        /// <summary>
        /// Deletes every jobs row whose numID matches, using the writing connection string; a
        /// failure is only logged.
        /// </summary>
        public void deleteJobSQL(int numID)
        {
            SqlConnection myConnection = null;
            try
            {
                myConnection = new SqlConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();
                    string myQuery = "";
                    myQuery = "DELETE FROM Jobs WHERE numID=" + numID + ";";
                    SqlCommand myCommand = new SqlCommand(myQuery);
                    myCommand.Connection = myConnection;
                    myCommand.ExecuteNonQuery();
                    myCommand.Dispose();
                }
            }
            catch (Exception ed)
            {
                AjouteDebugSQL("deleteJobSQL error:" + ed.Message);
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
        /// Queues a job for numID unless one is already pending. The existence check looks only for
        /// typeJob 1 with doneJob 0, whatever typeJob is passed. A typeJob of 0 is stored as 1.
        /// mustVLC goes to v2, dirPictures to v3, filename to s1 and serverFileName to s2, with a
        /// null or empty serverFileName written as an empty string.
        /// </summary>
        public void createNewJobSQL(int numID, string filename, int mustVLC, string serverFileName, int dirPictures, int typeJob = 0)
        {
            SqlConnection myConnection = null;
            try
            {
                myConnection = new SqlConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();
                    string myQuery = "";
                    myQuery = "SELECT jobs.[numID] FROM jobs WHERE ( ((jobs.[typeJob])=1) AND ((jobs.[doneJob])=0) AND ((jobs.[numID])=" + numID + ") );";
                    // Both this check and the insert text logged below show the numeric values
                    // inline, while the parameters appear only as placeholders.
                    AjouteDebugSQL("createNewJob myQuery: " + myQuery);
                    SqlCommand myCommand = new SqlCommand(myQuery);
                    myCommand.Connection = myConnection;
                    SqlDataReader myReader = myCommand.ExecuteReader();
                    // Stays true unless the check finds a pending row, so any matching row
                    // suppresses the insert.
                    bool doit = true;
                    if (myReader.Read())
                    {
                        AjouteDebugSQL("createNewJob: Job is allready there for this ID!");
                        doit = false;
                    }
                    myReader.Close();
                    myReader.Dispose();
                    AjouteDebugSQL("createNewJob doit: " + doit.ToString());
                    if (doit)
                    {
                        myQuery = "INSERT INTO jobs([typeJob],[doneJob],[numID],[v2],[v3],[creationDate],[s1],[s2]) VALUES (";
                        if (typeJob != 0)
                        {
                            // Numeric values are written quoted, leaving SQL Server to convert
                            // them to the column types.
                            myQuery = myQuery + "'" + typeJob + "',";
                        }
                        else
                        {
                            myQuery = myQuery + "'" + "1" + "',";
                        }
                        myQuery = myQuery + "'" + "0" + "',";
                        myQuery = myQuery + "'" + numID + "',";
                        myQuery = myQuery + "'" + mustVLC + "',";
                        myQuery = myQuery + "'" + dirPictures + "',";
                        myQuery = myQuery + "@maDate" + ",";
                        myQuery = myQuery + "@s1" + ",";
                        myQuery = myQuery + "@s2" + ");";
                        AjouteDebugSQL(myQuery);
                        myCommand = new SqlCommand(myQuery);
                        // creationDate is the local clock of this machine at insert time.
                        myCommand.Parameters.Add("@maDate", System.Data.SqlDbType.DateTime).Value = DateTime.Now;
                        myCommand.Parameters.Add("@s1", System.Data.SqlDbType.NVarChar, 255).Value = filename;
                        if (serverFileName == null || serverFileName == "") myCommand.Parameters.Add("@s2", System.Data.SqlDbType.NVarChar, 255).Value = ""; else myCommand.Parameters.Add("@s2", System.Data.SqlDbType.NVarChar, 255).Value = serverFileName;
                        myCommand.Connection = myConnection;
                        myCommand.ExecuteNonQuery();
                        myCommand.Dispose();
                    }
                }
            }
            catch (Exception ed)
            {
                AjouteDebugSQL("createNewJob error:" + ed.Message);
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
        /// Loads every row of jobs into encodeJob objects by column position, so the mapping
        /// depends on the table's column order. 0 is _compteur, 1 _typeJob, 2 _doneJob, 3 _errorJob
        /// and 4 _numID; the dates are at 5 and 6, s1 to s8 at 7 to 14, v1 to v8 at 15 to 22 and
        /// _user at 23. NULL columns leave the field at its default. Returns null when the table is
        /// empty or an error comes before the first row; an error midway returns the jobs read so
        /// far.
        /// </summary>
        public List<encodeJob> chercheEncodeJobsSQL()
        {
            List<encodeJob> doit = null;
            SqlConnection myConnection = null;
            try
            {
                myConnection = new SqlConnection(myConnectionStringRead);
                if (myConnection != null)
                {
                    myConnection.Open();
                    string myQuery = "";
                    myQuery = "SELECT * FROM jobs;";
                    SqlCommand myCommand = new SqlCommand(myQuery);
                    myCommand.Connection = myConnection;
                    SqlDataReader myReader = myCommand.ExecuteReader();
                    while (myReader.Read())
                    {
                        if (doit == null)
                        {
                            doit = new List<encodeJob>();
                        }
                        encodeJob job = new encodeJob();
                        if (!myReader.IsDBNull(0)) job._compteur = myReader.GetInt32(0);
                        if (!myReader.IsDBNull(1)) job._typeJob = myReader.GetInt32(1);
                        if (!myReader.IsDBNull(2)) job._doneJob = myReader.GetInt32(2);
                        if (!myReader.IsDBNull(3)) job._errorJob = myReader.GetString(3);
                        if (!myReader.IsDBNull(4)) job._numID = myReader.GetInt32(4);
                        if (!myReader.IsDBNull(5)) job.creationDate = myReader.GetDateTime(5);
                        if (!myReader.IsDBNull(6)) job.effectiveDate = myReader.GetDateTime(6);
                        if (!myReader.IsDBNull(7)) job.s1 = myReader.GetString(7);
                        if (!myReader.IsDBNull(8)) job.s2 = myReader.GetString(8);
                        if (!myReader.IsDBNull(9)) job.s3 = myReader.GetString(9);
                        if (!myReader.IsDBNull(10)) job.s4 = myReader.GetString(10);
                        if (!myReader.IsDBNull(11)) job.s5 = myReader.GetString(11);
                        if (!myReader.IsDBNull(12)) job.s6 = myReader.GetString(12);
                        if (!myReader.IsDBNull(13)) job.s7 = myReader.GetString(13);
                        if (!myReader.IsDBNull(14)) job.s8 = myReader.GetString(14);
                        if (!myReader.IsDBNull(15)) job.v1 = myReader.GetInt32(15);
                        if (!myReader.IsDBNull(16)) job.v2 = myReader.GetInt32(16);
                        if (!myReader.IsDBNull(17)) job.v3 = myReader.GetInt32(17);
                        if (!myReader.IsDBNull(18)) job.v4 = myReader.GetInt32(18);
                        if (!myReader.IsDBNull(19)) job.v5 = myReader.GetInt32(19);
                        if (!myReader.IsDBNull(20)) job.v6 = myReader.GetInt32(20);
                        if (!myReader.IsDBNull(21)) job.v7 = myReader.GetInt32(21);
                        if (!myReader.IsDBNull(22)) job.v8 = myReader.GetInt32(22);
                        if (!myReader.IsDBNull(23)) job._user = myReader.GetString(23);
                        doit.Add(job);
                    }
                    myReader.Close();
                    myReader.Dispose();
                }
            }
            catch (Exception ed)
            {
                AjouteDebugSQL("chercheEncodeJobs error: " + ed.Message);
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }
            return doit;
        }
        /// <summary>
        /// Records that this machine has started changing item numID of the given type by inserting
        /// a JournalModif row with done 0, lockDate now and user, or an empty string when user is
        /// null. Returns the identity value read right after the insert, or 0 when anything fails.
        /// </summary>
        public int signaleChangementPourMediaItemSQL(int IDMachine, int numID, int type, string user)
        {
            int retour = 0;
            SqlConnection myConnection = null;
            try
            {
                myConnection = new SqlConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();
                    string myQuery = "";
                    myQuery = "INSERT INTO JournalModif([IDMachine],[type],[numID],[lockDate],[done],[user]) VALUES (";
                    myQuery = myQuery + "'" + IDMachine.ToString() + "',";
                    myQuery = myQuery + "'" + type.ToString() + "',";
                    myQuery = myQuery + "'" + numID.ToString() + "',";
                    myQuery = myQuery + "@maDate" + ",";
                    myQuery = myQuery + "'" + "0" + "',";
                    myQuery = myQuery + "@user" + ");";
                    SqlCommand myCommand = new SqlCommand(myQuery);
                    myCommand.Parameters.Add("@maDate", System.Data.SqlDbType.DateTime).Value = DateTime.Now;
                    if (user == null) myCommand.Parameters.Add("@user", System.Data.SqlDbType.NVarChar, 255).Value = ""; else myCommand.Parameters.Add("@user", System.Data.SqlDbType.NVarChar, 255).Value = user;
                    myCommand.Connection = myConnection;
                    myCommand.ExecuteNonQuery();
                    // @@Identity is scoped to the session, so it must run on this same open
                    // connection before it closes. It reports the last identity generated in that
                    // session, including one generated by a trigger.
                    string myQuery1 = "Select @@Identity";
                    myCommand.CommandText = myQuery1;
                    retour = Convert.ToInt32(myCommand.ExecuteScalar());
                    myCommand.Dispose();
                }
            }
            catch (Exception ed)
            {
                AjouteDebugSQL(fromWho + " signaleChangementPourMediaItem error: " + ed.Message);
                // The parameter values are added to the log only when user is non-null.
                if (user != null)
                {
                    AjouteDebugSQL("IDMachine=" + IDMachine + " numID=" + numID + " type=" + type + " user=" + user);
                }
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }
            return retour;
        }
        /// <summary>
        /// Removes every JournalModif row for this numID and type, from any machine and whatever
        /// its done state.
        /// </summary>
        public void cleanJournalModifSQL(int numID, int type)
        {

            SqlConnection myConnection = null;
            try
            {
                myConnection = new SqlConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();
                    string myQuery = "";
                    myQuery = "DELETE FROM JournalModif WHERE (((JournalModif.numID)=" + numID.ToString() + ") AND ((JournalModif.type)=" + type.ToString() + "));";
                    SqlCommand myCommand = new SqlCommand(myQuery);
                    myCommand.Connection = myConnection;
                    myCommand.ExecuteNonQuery();
                    myCommand.Dispose();
                }
            }
            catch (Exception ed)
            {
                AjouteDebugSQL("cleanJournalModif error: " + ed.Message);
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
        /// Closes a change record. With compteurJournalModif 0, a complete row is inserted with
        /// lockDate and unlockDate both set to now and the given done value, and user is not
        /// written. Otherwise only unlockDate and done are updated on the row whose compteur equals
        /// compteurJournalModif, and IDMachine, numID, type and user go unused.
        /// </summary>
        public void finChangementPourMediaItemSQL(int compteurJournalModif, int done, int IDMachine, int numID, int type, string user)
        {
            SqlConnection myConnection = null;
            string myQuery = "";
            try
            {
                myConnection = new SqlConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();

                    if (compteurJournalModif == 0)
                    {
                        myQuery = "INSERT INTO JournalModif([IDMachine],[type],[numID],[lockDate],[unlockDate],[done]) VALUES (";
                        myQuery = myQuery + "'" + IDMachine.ToString() + "',";
                        myQuery = myQuery + "'" + type.ToString() + "',";
                        myQuery = myQuery + "'" + numID.ToString() + "',";
                        myQuery = myQuery + "@maDate" + ",";
                        myQuery = myQuery + "@maDate1" + ",";
                        myQuery = myQuery + "'" + done.ToString() + "');";
                        SqlCommand myCommand = new SqlCommand(myQuery);
                        // Two separate DateTime.Now calls, so lockDate and unlockDate can differ
                        // by a few ticks.
                        myCommand.Parameters.Add("@maDate", System.Data.SqlDbType.DateTime).Value = DateTime.Now;
                        myCommand.Parameters.Add("@maDate1", System.Data.SqlDbType.DateTime).Value = DateTime.Now;
                        myCommand.Connection = myConnection;
                        myCommand.ExecuteNonQuery();
                        myCommand.Dispose();
                    }
                    else
                    {
                        myQuery = "UPDATE JournalModif SET";
                        myQuery = myQuery + " JournalModif.[unlockDate]=@maDate1,JournalModif.[done]='" + done.ToString() + "'";
                        myQuery = myQuery + " WHERE ((JournalModif.compteur)=" + compteurJournalModif.ToString() + ");";
                        SqlCommand myCommand = new SqlCommand(myQuery);
                        myCommand.Parameters.Add("@maDate1", System.Data.SqlDbType.DateTime).Value = DateTime.Now;
                        myCommand.Connection = myConnection;
                        myCommand.ExecuteNonQuery();
                        myCommand.Dispose();
                    }
                }
            }
            catch (Exception ed)
            {
                // myQuery is declared outside try so that the failing statement can be logged
                // here.
                AjouteDebugSQL("finChangementPourMediaItem myQuery: " + myQuery);
                AjouteDebugSQL("finChangementPourMediaItem error: " + ed.Message);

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
        /// Asks whether another machine holds, or has released since dt, item numID of this type. A
        /// row counts when IDMachine differs and either done is 0 or done is 1 with unlockDate
        /// after dt. Returns "" when nothing matches or on error, "changed" when the first matching
        /// row has done 1, and otherwise that row's user, which is also "" when user is NULL.
        /// </summary>
        public string verifieChangementPourMediaItemSQL(int IDMachine, int numID, int type, DateTime dt)
        {
            string changed = "";
            SqlConnection myConnection = null;
            try
            {
                myConnection = new SqlConnection(myConnectionStringRead);
                if (myConnection != null)
                {
                    myConnection.Open();
                    string myQuery = "";
                    myQuery = "SELECT JournalModif.[user],JournalModif.[done] FROM JournalModif WHERE (";
                    myQuery = myQuery + "((JournalModif.[IDMachine])<>" + IDMachine.ToString() + ") AND ";
                    myQuery = myQuery + "((JournalModif.[type])=" + type.ToString() + ") AND ";
                    myQuery = myQuery + "((JournalModif.[numID])=" + numID.ToString() + ") AND ";
                    myQuery = myQuery + "(((JournalModif.[done])=0) OR ";
                    myQuery = myQuery + "(((JournalModif.[unlockDate])>@maDate) AND ((JournalModif.[done])=1) )));";
                    SqlCommand myCommand = new SqlCommand(myQuery);
                    myCommand.Connection = myConnection;
                    myCommand.Parameters.Add("@maDate", System.Data.SqlDbType.DateTime).Value = dt;
                    SqlDataReader myReader = myCommand.ExecuteReader();
                    // Only the first row is read and the query has no ORDER BY. When both an open
                    // and a closed row match, the answer therefore depends on the order the server
                    // returns them in.
                    if (myReader.Read())
                    {
                        changed = myReader["user"].ToString();
                        string datas = myReader["done"].ToString();
                        // done is read as text and turned into an int by myIntParse, and only the
                        // value 1 yields "changed".
                        int doit = myIntParse(datas);
                        if (doit == 1) changed = "changed";
                    }
                    myReader.Close();
                    myReader.Dispose();
                }
            }
            catch (Exception ed)
            {
                AjouteDebugSQL(fromWho + " verifieChangementPourMediaItemCE error: " + ed.Message);
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }
            return changed;
        }
        /// <summary>
        /// Returns true as soon as one JournalModif row exists from another machine with a type
        /// other than 1 and an unlockDate after dt. Rows whose unlockDate is NULL never pass the
        /// comparison. An error gives false.
        /// </summary>
        public bool chercheChangementsBoolSQL(int IDMachine, DateTime dt)
        {
            bool doit = false;
            SqlConnection myConnection = null;
            try
            {
                myConnection = new SqlConnection(myConnectionStringRead);
                if (myConnection != null)
                {
                    myConnection.Open();
                    string myQuery = "";
                    myQuery = "SELECT DISTINCT JournalModif.[type],JournalModif.[numID] FROM JournalModif WHERE (";
                    myQuery = myQuery + "((JournalModif.[IDMachine])<>" + IDMachine.ToString() + ") AND ";
                    myQuery = myQuery + "((JournalModif.[type])<>1) AND ";
                    myQuery = myQuery + "(JournalModif.[unlockDate])>@maDate);";
                    SqlCommand myCommand = new SqlCommand(myQuery);
                    myCommand.Connection = myConnection;
                    myCommand.Parameters.Add("@maDate", System.Data.SqlDbType.DateTime).Value = dt;
                    SqlDataReader myReader = myCommand.ExecuteReader();
                    if (myReader.Read())
                    {
                        doit = true;
                    }
                    myReader.Close();
                    myReader.Dispose();
                }
            }
            catch (Exception ed)
            {
                AjouteDebugSQL(fromWho + " chercheChangementsBoolSQL error: " + ed.Message);
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }
            return doit;
        }
        /// <summary>
        /// Uses the same filter as chercheChangementsBoolSQL but returns the distinct (type, numID,
        /// IDMachine) triples, so one item changed from two machines yields two entries. Returns
        /// null when nothing matches or when an error comes before the first row.
        /// </summary>
        public List<changementsBase> chercheChangementsSQL(int IDMachine, DateTime dt)
        {
            List<changementsBase> changements = null;
            SqlConnection myConnection = null;
            try
            {
                myConnection = new SqlConnection(myConnectionStringRead);
                if (myConnection != null)
                {
                    myConnection.Open();
                    string myQuery = "";
                    myQuery = "SELECT DISTINCT JournalModif.[type],JournalModif.[numID],JournalModif.[IDMachine] FROM JournalModif WHERE (";
                    myQuery = myQuery + "((JournalModif.[IDMachine])<>" + IDMachine.ToString() + ") AND ";
                    myQuery = myQuery + "((JournalModif.[type])<>1) AND ";
                    myQuery = myQuery + "(JournalModif.[unlockDate])>@maDate);";
                    SqlCommand myCommand = new SqlCommand(myQuery);
                    myCommand.Connection = myConnection;
                    myCommand.Parameters.Add("@maDate", System.Data.SqlDbType.DateTime).Value = dt;
                    SqlDataReader myReader = myCommand.ExecuteReader();
                    while (myReader.Read())
                    {
                        if (changements == null)
                        {
                            changements = new List<changementsBase>();
                        }
                        changementsBase c1 = new changementsBase();
                        string types = myReader["type"].ToString();
                        string ids = myReader["numID"].ToString();
                        string idMachines = myReader["IDMachine"].ToString();
                        // The three values are read as strings and converted by myIntParse.
                        c1.type = myIntParse(types);
                        c1.id = myIntParse(ids);
                        c1.IDMachine = myIntParse(idMachines);
                        changements.Add(c1);
                    }
                    myReader.Close();
                }
            }
            catch (Exception ed)
            {
                AjouteDebugSQL(fromWho + " chercheChangementsCE error: " + ed.Message);
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }
            return changements;
        }

        /// <summary>
        /// Looks up the Serveurs row for company and compares key with key1. On a match it stamps
        /// Last Connexion with now, stores myDatas in URL and returns the row's compteur. Progress
        /// notes are appended to message. problem takes the Problem column only when it parses. dts
        /// is reset to "" and never set again. Returns 0 when no row matches.
        /// </summary>
        public int findServeurSQL(string key, string company, string myDatas, string url, ref string dts, ref int problem, ref string message)
        {
            int id = 0;
            dts = "";
            SqlConnection myConnection = null;
            try
            {
                myConnection = new SqlConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();
                    string sKey = "";
                    string sCompany = "";
                    string sProblem = "";
                    bool doit = false;
                    string myQuery = "SELECT * FROM Serveurs WHERE ((Serveurs.Name)=@company);";
                    SqlCommand myCommand;
                    SqlDataReader myReader;
                    // The first pass runs only with a non-empty url. A row matches when its
                    // Company value joined with "_" and url equals company; for example, Company
                    // "abc" with url "x" matches company "abc_x". Both passes select only rows
                    // whose Name equals company.
                    if (url != "")
                    {
                        myCommand = new SqlCommand(myQuery);
                        myCommand.Connection = myConnection;
                        myCommand.Parameters.Add("@company", System.Data.SqlDbType.NVarChar).Value = company ?? "";
                        myReader = myCommand.ExecuteReader();
                        while (myReader.Read())
                        {
                            sCompany = myReader["Company"].ToString();
                            sCompany = sCompany + "_" + url;
                            string ids = myReader["compteur"].ToString();
                            if (company == sCompany)
                            {
                                sKey = myReader["key1"].ToString();
                                message = message + "company Trouvée! company_url=" + company + "\r\n";
                                if (sKey == key)
                                {
                                    message = message + "même key!!\r\n";
                                    doit = true;
                                    id = 0;
                                    try
                                    {
                                        // If this leaves id at 0, the update below is skipped and
                                        // 0 is returned even though the key matched.
                                        id = myIntParse(ids);
                                    }
                                    catch
                                    {
                                    }
                                    sProblem = myReader["Problem"].ToString();
                                    try
                                    {
                                        // problem is assigned only when Int32.Parse succeeds;
                                        // otherwise the caller's value is kept.
                                        problem = Int32.Parse(sProblem);
                                    }
                                    catch
                                    {
                                    }
                                    // Stops at the first row whose key matches; rows with the
                                    // right company but another key only add a note to message.
                                    break;
                                }
                                else
                                {
                                    message = message + "not the same key!\r\n";
                                }
                            }
                        }
                        myReader.Close();
                        myReader.Dispose();
                    }
                    // The second pass runs when the first pass was skipped or found no key match.
                    // It compares company with Company as stored, with no url suffix.
                    if (!doit)
                    {
                        myCommand = new SqlCommand(myQuery);
                        myCommand.Connection = myConnection;
                        myCommand.Parameters.Add("@company", System.Data.SqlDbType.NVarChar).Value = company ?? "";
                        myReader = myCommand.ExecuteReader();
                        while (myReader.Read())
                        {
                            sCompany = myReader["Company"].ToString();
                            string ids = myReader["compteur"].ToString();
                            if (company == sCompany)
                            {
                                sKey = myReader["key1"].ToString();
                                if (sKey == key)
                                {
                                    message = message + "même key!!\r\n";
                                    doit = true;
                                    id = 0;
                                    try
                                    {
                                        id = myIntParse(ids);
                                    }
                                    catch
                                    {
                                    }
                                    sProblem = myReader["Problem"].ToString();
                                    try
                                    {
                                        problem = Int32.Parse(sProblem);
                                    }
                                    catch
                                    {
                                    }
                                    break;
                                }
                                else
                                {
                                    message = message + "not the same key!\r\n";
                                }
                            }
                        }
                        myReader.Close();
                        myReader.Dispose();

                    }
                    // id is nonzero only after a key match, so the timestamp and URL are written
                    // only for a matched row.
                    if (id != 0)
                    {
                        message = message + "ID=" + id + "\r\n";
                        myQuery = "UPDATE Serveurs SET Serveurs.[Last Connexion]=@maDate,Serveurs.[URL]=@URL";
                        myQuery = myQuery + " WHERE ((Serveurs.compteur)=" + id + ");";
                        myCommand = new SqlCommand(myQuery);
                        myCommand.Connection = myConnection;
                        myCommand.Parameters.Add("@maDate", System.Data.SqlDbType.DateTime).Value = DateTime.Now;
                        if (myDatas == null || myDatas == "")
                        {
                            myCommand.Parameters.Add("@URL", System.Data.SqlDbType.NVarChar, 255).Value = "";
                        }
                        else
                        {
                            // The parameter size is the data length plus one, doubled: 10
                            // characters give a size of 22.
                            int nl = myDatas.Length;
                            nl++;
                            myCommand.Parameters.Add("@URL", System.Data.SqlDbType.NVarChar, nl * 2).Value = myDatas;
                        }
                        myCommand.ExecuteNonQuery();
                        myCommand.Dispose();
                    }
                    else
                    {
                        message = message + "ID=0!!!\r\n";
                    }
                    // A call in which neither pass matched always returns 0 here.
                    if (!doit)
                    {
                        message = message + "doit=false!!!\r\n";
                        id = 0;
                    }
                }
                else
                {
                    message = message + "myConnection is null \r\n";
                }
            }
            catch (Exception ed)
            {
                // An exception after the match, for example during the update, leaves id as found,
                // so a nonzero return does not prove that Last Connexion was written.
                error = "findAndroid " + ed.Message;
                message = message + " exception: " + ed.Message;
            }
            finally
            {
                if ((myConnection != null) && (myConnection.State == System.Data.ConnectionState.Open)) myConnection.Close();
            }

            return id;
        }
        /// <summary>
        /// Reads the Serveurs row whose compteur is ID and returns true only when its Last
        /// Connexion, turned into text, equals dts exactly; name receives the Company value.
        /// dtsBase gets the stored text, or "" when the row is missing or the column is NULL. A
        /// missing row leaves name unchanged and sets error.
        /// </summary>
        public bool findServeur1SQL(int ID, string dts, ref string dtsBase, ref string name)
        {
            bool doit = false;
            dtsBase = "";
            SqlConnection myConnection = null;
            try
            {
                myConnection = new SqlConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();
                    string myQuery = "SELECT * FROM Serveurs WHERE ((Serveurs.compteur)=" + ID + ");";
                    SqlCommand myCommand = new SqlCommand(myQuery);
                    myCommand.Connection = myConnection;
                    SqlDataReader myReader = myCommand.ExecuteReader();
                    if (myReader.Read())
                    {
                        // DateTime.ToString follows the current culture, so dts must have been
                        // produced with the same formatting for this comparison to succeed.
                        dtsBase = myReader["Last Connexion"].ToString();
                        if (dtsBase == dts) doit = true;
                        name = myReader["Company"].ToString();
                    }
                    else
                    {
                        error = "findServeur1CE error cannot find id=" + ID;
                    }
                    myReader.Close();
                    myReader.Dispose();
                }

            }
            catch (Exception ed)
            {
                error = "findServeur1CE " + ed.Message;
            }

            finally
            {
                if ((myConnection != null) && (myConnection.State == System.Data.ConnectionState.Open)) myConnection.Close();
            }
            return doit;
        }
    }
}

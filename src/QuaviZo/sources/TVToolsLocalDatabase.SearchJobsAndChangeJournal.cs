/*
 * Runs SQL Server Compact queries for three jobs: combining the id lists of several search
 * queries, queuing and listing rows of the jobs table, and keeping the JournalModif change
 * journal. Each method opens its own SqlCeConnection, using myConnectionStringRead for reads and
 * myConnectionString for writes, and closes and disposes it in finally. Exceptions are caught and
 * passed to TVT.AjouteDebug rather than rethrown, so callers see only a default result. The
 * journal methods form a sequence: signaleChangementPourMediaItemCE opens a row and returns its
 * counter, finChangementPourMediaItemCE closes that row by counter, and the verifie and cherche
 * methods read rows written by other machines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Text;
using System.Web.Services;
using System.Web.Script.Serialization;
using System.Net.Mail;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Data.SqlServerCe;
using System.Data;

namespace QuaviZo.sources
{
    public partial class TVToolsLocalDatabase
    {
        /// <summary>
        /// Runs each non-empty query of myQueryL in list order, reads an int id from column 0, and
        /// merges the ids: andOr == 0 intersects with the ids so far, any other value appends new
        /// ids. For example, query 0 (and) returns {1,2,3} and query 1 (and) returns {2,3,4},
        /// giving {2,3}; query 2 (or) returns {5}, giving {2,3,5}. Returns null when nothing
        /// matches or the failure happens before the output list is built.
        /// </summary>
        public List<RechercheElementRes> DoSearchCE(List<RechercheElementInfoT> myQueryL)
        {
            string query = "";
            List<int> listID = null;
            RechercheElementRes dummy = new RechercheElementRes();
            // Keyed by id. Each entry's columns array has one slot per query, so slot j always
            // holds the sort value from myQueryL[j].
            Dictionary<int, RechercheElementRes> resultList = new Dictionary<int, RechercheElementRes>();
            List<RechercheElementRes> retVal = null;


            SqlCeConnection myServerConnection = null;

            // Masking with Int32.MaxValue keeps the tick value non-negative. The end value gets
            // the same mask before the subtraction.
            int start = Environment.TickCount & Int32.MaxValue;
            try
            {
                myServerConnection = new SqlCeConnection(myConnectionStringRead);
                if (myServerConnection != null)
                {
                    myServerConnection.Open();
                    for (int j = 0; j < myQueryL.Count; j++)
                    {
                        // Entries with an empty query add no ids here, but they can still fill a
                        // column in the completion pass after this loop.
                        if (myQueryL[j].myQuery != "")
                        {
                            query = myQueryL[j].myQuery;

                            SqlCeCommand myCommand = new SqlCeCommand(query);
                            myCommand.Connection = myServerConnection;

                            SqlCeDataReader dataReader = myCommand.ExecuteReader();
                            // Holds only this query's ids, in reader order. Rows whose id is NULL
                            // are left out and give no sort column.
                            List<int> res = new List<int>();
                            while (dataReader.Read())
                            {
                                bool okToAdd = false;
                                int myInt = 0;
                                if (!dataReader.IsDBNull(0))
                                {
                                    myInt = dataReader.GetInt32(0);
                                    res.Add(myInt);
                                    okToAdd = true;
                                }

                                if (okToAdd)
                                {
                                    // With sort set, column 1 holds the sort value and type picks
                                    // the accessor: 1 reads an int, 2 or 6 a string, 3 a DateTime.
                                    // Any other type keeps a column with only id set. A NULL value
                                    // leaves that field at its default.
                                    if (myQueryL[j].sort != 0)
                                    {
                                        int type = myQueryL[j].type;
                                        RechercheElementResColumn newCol = new RechercheElementResColumn();
                                        newCol.id = myInt;
                                        switch (type)
                                        {
                                            case 1:
                                                if (!dataReader.IsDBNull(1))
                                                    newCol.valNum = dataReader.GetInt32(1);
                                                break;
                                            case 2:
                                            case 6:
                                                if (!dataReader.IsDBNull(1))
                                                    newCol.valString = dataReader.GetString(1);
                                                break;
                                            case 3:
                                                if (!dataReader.IsDBNull(1))
                                                    newCol.valDate = dataReader.GetDateTime(1);
                                                break;
                                        }

                                        // An id returned by several queries shares one entry and
                                        // gets one column per query. If the same query returns the
                                        // id twice, the later row overwrites column j.
                                        if (resultList.ContainsKey(myInt))
                                        {
                                            RechercheElementRes thisRes = resultList[myInt];
                                            thisRes.columns[j] = newCol;
                                        }
                                        else
                                        {
                                            RechercheElementRes newRes = new RechercheElementRes();
                                            // Sized to the full query count so that any index j,
                                            // including later ones, fits.
                                            newRes.columns = new RechercheElementResColumn[myQueryL.Count];
                                            newRes.id = myInt;
                                            newRes.columns[j] = newCol;
                                            resultList.Add(myInt, newRes);
                                        }
                                    }
                                }
                            }
                            // Closes this query's reader before the next command runs on the same
                            // open connection.
                            dataReader.Close();
                            dataReader.Dispose();

                            // AND mode. While listID is still null, a non-empty result simply
                            // seeds it, as in OR mode.
                            if (myQueryL[j].andOr == 0)
                            {
                                // An AND query with no rows clears everything and stops the loop.
                                // The call then returns null, even if earlier OR queries had
                                // gathered ids, and later queries are not run.
                                if (res.Count == 0)
                                {
                                    listID = null;
                                    break; // And search => returns no result
                                }
                                else
                                {
                                    // On later AND steps, RemoveAll keeps only ids also in res, in
                                    // their existing order. Contains on a List scans it, so the
                                    // cost grows with the product of both sizes.
                                    if (listID == null)
                                    {
                                        listID = new List<int>();
                                        listID.AddRange(res);
                                    }
                                    else
                                        listID.RemoveAll(elem => !res.Contains(elem));
                                }
                            }
                            else
                            {
                                // OR mode: an empty result leaves listID unchanged. Otherwise ids
                                // of res that are not yet in listID are appended after the
                                // existing ones, in res order.
                                if (res.Count != 0)
                                {
                                    if (listID == null)
                                    {
                                        listID = new List<int>();
                                        listID.AddRange(res);
                                    }
                                    else
                                    {
                                        List<int> toAdd = res.FindAll(elem => !listID.Contains(elem));
                                        foreach (int myId in toAdd)
                                        {
                                            listID.Add(myId);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The output follows listID order, not the order of resultList.
                    if (listID != null && listID.Count > 0)
                    {
                        retVal = new List<RechercheElementRes>();
                        for (int i = 0; i < listID.Count; i++)
                        {
                            // Ids that never produced a sort column, because every matching query
                            // had sort == 0, come back with only id set and an empty columns array.
                            if (resultList.ContainsKey(listID[i]))
                                retVal.Add(resultList[listID[i]]);
                            else
                            {
                                RechercheElementRes newRes = new RechercheElementRes();
                                newRes.id = listID[i];
                                newRes.columns = new RechercheElementResColumn[myQueryL.Count];
                                retVal.Add(newRes);
                            }
                        }
                        // Completion pass: for each entry with an empty query, sort != 0 and type
                        // != 0, every result is replaced by what DoSearchCompleterCE returns for
                        // column i. The connection is still open here and is passed by ref.
                        for (int i = 0; i < myQueryL.Count; i++)
                        {
                            if ((myQueryL[i].myQuery == "") && (myQueryL[i].sort != 0) && (myQueryL[i].type != 0))
                            {
                                for (int k = 0; k < retVal.Count; k++)
                                    retVal[k] = DoSearchCompleterCE(ref myServerConnection, retVal[k], myQueryL[i], i);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The message is kept in the error field. If the failure happens during the
                // completion pass, the partly completed retVal is still returned below.
                error = ex.Message;
                TVT.AjouteDebug("DoSearchCE: error:" + error);
            }
            finally
            {
                // Runs on success and failure alike. The connection is closed only if it reached
                // the Open state, then disposed.
                if (myServerConnection != null)
                {
                    if (myServerConnection.State == ConnectionState.Open) myServerConnection.Close();
                    myServerConnection.Dispose();
                }
            }
            if (TVT.traceDuration)
            {
                // Elapsed milliseconds, logged only when TVT.traceDuration is set.
                int duration = (Environment.TickCount & Int32.MaxValue) - start;
                TVT.AjouteDebug("DoSearch: duration of SQL:" + duration.ToString() + "ms");
            }
            return retVal;
        }


        /// <summary>
        /// Returns the non-NULL column 0 ints of a single query, in reader order and with
        /// duplicates kept. Returns null for a null or empty query, for a result with no usable
        /// rows, or on error.
        /// </summary>
        public List<int> DoSearchQueryCE(string myQuery)
        {
            List<int> listID = null;
            if ((myQuery == null) || (myQuery == "")) return null;

            SqlCeConnection myServerConnection = null;

            int start = Environment.TickCount & Int32.MaxValue;
            try
            {
                myServerConnection = new SqlCeConnection(myConnectionStringRead);
                if (myServerConnection != null)
                {
                    myServerConnection.Open();
                    SqlCeCommand myCommand = new SqlCeCommand(myQuery);
                    myCommand.Connection = myServerConnection;

                    SqlCeDataReader dataReader = myCommand.ExecuteReader();
                    while (dataReader.Read())
                    {
                        int myId = 0;
                        if (!dataReader.IsDBNull(0))
                        {
                            myId = dataReader.GetInt32(0);
                            // The list is created lazily, so a query with no non-NULL ids gives
                            // null rather than an empty list.
                            if (listID == null) listID = new List<int>();
                            listID.Add(myId);
                        }
                    }
                    dataReader.Close();
                    dataReader.Dispose();
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
                // On failure the ids read so far are still returned.
                TVT.AjouteDebug(error);
            }
            finally
            {
                if (myServerConnection != null)
                {
                    if (myServerConnection.State == ConnectionState.Open) myServerConnection.Close();
                    myServerConnection.Dispose();
                }
            }
            if (TVT.traceDuration)
            {
                int duration = (Environment.TickCount & Int32.MaxValue) - start;
                TVT.AjouteDebug("DoSearch: duration of SQL:" + duration.ToString() + "ms");
            }

            return listID;
        }

        /// <summary>
        /// Queues a job with typeJob 1 and doneJob 0 for numID, unless a pending type 1 job for
        /// that numID already exists. Writes use myConnectionString.
        /// </summary>
        public void createNewJobCE(int numID, string filename, int mustVLC, string serverFileName, int dirPictures)
        {
            SqlCeConnection myServerConnection = null;
            int start = Environment.TickCount & Int32.MaxValue;
            try
            {
                myServerConnection = new SqlCeConnection(myConnectionString);
                if (myServerConnection != null)
                {
                    myServerConnection.Open();
                    string myQuery = "";

                    SqlCeCommand myCommand;
                    bool doIt = true;

                    // Check if allready exist on this media
                    myQuery = "SELECT jobs.[numID] FROM jobs " +
                        "WHERE ( " +
                        "((jobs.[typeJob])=1) AND " +
                        "((jobs.[doneJob])=0) AND " +
                        "((jobs.[numID])=" + numID.ToString() + ") );";
                    TVT.AjouteDebug("createNewJob myQuery: " + myQuery);

                    myCommand = new SqlCeCommand(myQuery);
                    myCommand.Connection = myServerConnection;

                    // Any returned row means a pending job already exists, and nothing is
                    // inserted. Jobs whose doneJob is not 0 do not block a new one.
                    SqlCeDataReader dataReader = myCommand.ExecuteReader();
                    if (dataReader.Read())
                    {
                        TVT.AjouteDebug("createNewJob: Job is allready there for this ID!");
                        doIt = false;
                    }
                    dataReader.Close();
                    dataReader.Dispose();

                    TVT.AjouteDebug("createNewJob doit: " + doIt.ToString());

                    if (doIt)
                    {
                        // Create a new Encoding Job
                        myQuery = "INSERT INTO jobs" +
                                "([typeJob]," +
                                "[doneJob]," +
                                "[numID]," +
                                "[v2]," +
                                "[v3]," +
                                "[creationDate]," +
                                "[s1]," +
                                "[s2])" +
                                " VALUES (";
                        // typeJob is set to 1 and doneJob to 0. mustVLC is stored in v2 and
                        // dirPictures in v3.
                        myQuery += "'1',";
                        myQuery += "'0',";
                        myQuery += "'" + numID + "',";
                        myQuery += "'" + mustVLC + "',";
                        myQuery += "'" + dirPictures + "',";
                        // Local time to the minute, with no seconds.
                        string todayS = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
                        myQuery += "'" + todayS + "',";
                        // The two ? markers receive filename for s1 and serverFileName for s2,
                        // through the parameters added next in that order.
                        myQuery += "?,";
                        myQuery += "?);";
                        TVT.AjouteDebug(myQuery);
                        myCommand = new SqlCeCommand(myQuery);
                        myCommand.Parameters.Add("@s1", System.Data.SqlDbType.NVarChar, 255).Value = filename;
                        // A null or empty serverFileName is stored as an empty string, so s2 is
                        // not left NULL from this method.
                        if ((serverFileName == null) || (serverFileName == ""))
                            myCommand.Parameters.Add("@s2", System.Data.SqlDbType.NVarChar, 255).Value = "";
                        else
                            myCommand.Parameters.Add("@s2", System.Data.SqlDbType.NVarChar, 255).Value = serverFileName;
                        myCommand.Connection = myServerConnection;
                        myCommand.ExecuteNonQuery();

                        myCommand.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged. The caller gets no indication of whether a job was
                // created.
                TVT.AjouteDebug("createNewJob error:" + ex.Message);
            }
            finally
            {
                if (myServerConnection != null)
                {
                    if (myServerConnection.State == ConnectionState.Open) myServerConnection.Close();
                    myServerConnection.Dispose();
                }
            }
            if (TVT.traceDuration)
            {
                int duration = (Environment.TickCount & Int32.MaxValue) - start;
                TVT.AjouteDebug("createNewJob: duration of SQL: " + duration.ToString() + "ms");
            }
        }

        /// <summary>
        /// Reads every row of jobs, whatever its type or done state, into encodeJob objects.
        /// Returns null when the table is empty or the query fails. If a failure happens mid-read,
        /// the rows already collected are returned.
        /// </summary>
        public List<encodeJob> chercheEncodeJobsCE()
        {
            List<encodeJob> listJ = null;

            SqlCeConnection myServerConnection = null;

            int start = Environment.TickCount & Int32.MaxValue;
            try
            {
                TVT.AjouteDebug("chercheEncodeJobsCE");
                myServerConnection = new SqlCeConnection(myConnectionStringRead);
                if (myServerConnection != null)
                {
                    myServerConnection.Open();
                    string myQuery = "";
                    myQuery = "SELECT * FROM jobs;";

                    SqlCeCommand myCommand = new SqlCeCommand(myQuery);
                    myCommand.Connection = myServerConnection;

                    SqlCeDataReader dataReader = myCommand.ExecuteReader();
                    while (dataReader.Read())
                    {
                        TVT.AjouteDebug("chercheEncodeJobsCE1");
                        if (listJ == null)
                        {
                            listJ = new List<encodeJob>();
                        }
                        encodeJob this_j = new encodeJob();
                        // Columns are read by position, so this mapping depends on the table's
                        // column order: counter, typeJob, doneJob, errorJob, numID, the two dates,
                        // s1 to s8, v1 to v8, then user. A NULL column leaves the field at its
                        // default.
                        if (!dataReader.IsDBNull(0)) this_j._compteur = dataReader.GetInt32(0);
                        if (!dataReader.IsDBNull(1)) this_j._typeJob = dataReader.GetInt32(1);
                        if (!dataReader.IsDBNull(2)) this_j._doneJob = dataReader.GetInt32(2);
                        if (!dataReader.IsDBNull(3)) this_j._errorJob = dataReader.GetString(3);
                        if (!dataReader.IsDBNull(4)) this_j._numID = dataReader.GetInt32(4);
                        if (!dataReader.IsDBNull(5)) this_j.creationDate = dataReader.GetDateTime(5);
                        if (!dataReader.IsDBNull(6)) this_j.effectiveDate = dataReader.GetDateTime(6);
                        if (!dataReader.IsDBNull(7)) this_j.s1 = dataReader.GetString(7);
                        if (!dataReader.IsDBNull(8)) this_j.s2 = dataReader.GetString(8);
                        if (!dataReader.IsDBNull(9)) this_j.s3 = dataReader.GetString(9);
                        if (!dataReader.IsDBNull(10)) this_j.s4 = dataReader.GetString(10);
                        if (!dataReader.IsDBNull(11)) this_j.s5 = dataReader.GetString(11);
                        if (!dataReader.IsDBNull(12)) this_j.s6 = dataReader.GetString(12);
                        if (!dataReader.IsDBNull(13)) this_j.s7 = dataReader.GetString(13);
                        if (!dataReader.IsDBNull(14)) this_j.s8 = dataReader.GetString(14);
                        if (!dataReader.IsDBNull(15)) this_j.v1 = dataReader.GetInt32(15);
                        if (!dataReader.IsDBNull(16)) this_j.v2 = dataReader.GetInt32(16);
                        if (!dataReader.IsDBNull(17)) this_j.v3 = dataReader.GetInt32(17);
                        if (!dataReader.IsDBNull(18)) this_j.v4 = dataReader.GetInt32(18);
                        if (!dataReader.IsDBNull(19)) this_j.v5 = dataReader.GetInt32(19);
                        if (!dataReader.IsDBNull(20)) this_j.v6 = dataReader.GetInt32(20);
                        if (!dataReader.IsDBNull(21)) this_j.v7 = dataReader.GetInt32(21);
                        if (!dataReader.IsDBNull(22)) this_j.v8 = dataReader.GetInt32(22);
                        if (!dataReader.IsDBNull(23)) this_j._user = dataReader.GetString(23);
                        TVT.AjouteDebug("chercheEncodeJobsCE2");
                        listJ.Add(this_j);
                    }
                    dataReader.Close();
                    dataReader.Dispose();
                }
            }
            catch (Exception ex)
            {
                TVT.AjouteDebug("chercheEncodeJobs error: " + ex.Message);
            }
            finally
            {
                if (myServerConnection != null)
                {
                    if (myServerConnection.State == ConnectionState.Open) myServerConnection.Close();
                    myServerConnection.Dispose();
                }
            }
            if (TVT.traceDuration)
            {
                int duration = (Environment.TickCount & Int32.MaxValue) - start;
                TVT.AjouteDebug("chercheEncodeJobs: duration of SQL: " + duration.ToString() + "ms");
            }

            return listJ;
        }

        /// <summary>
        /// Opens a journal entry for numID and type from machine IDMachine, with lockDate set to
        /// now and done set to 0. Returns the new row's counter, or 0 if anything failed.
        /// finChangementPourMediaItemCE uses that 0 to insert a complete row instead of updating
        /// one.
        /// </summary>
        public int signaleChangementPourMediaItemCE(int IDMachine, int numID, int type, string user)
        {
            int compteurJournalModif = 0;
            SqlCeConnection myServerConnection = null;

            int start = Environment.TickCount & Int32.MaxValue;

            try
            {
                myServerConnection = new SqlCeConnection(myConnectionString);
                if (myServerConnection != null)
                {
                    myServerConnection.Open();
                    string myQuery = "";

                    SqlCeCommand myCommand;
                    // Formatted to the second. verifieChangementPourMediaItemCE and the cherche
                    // methods compare against the same format.
                    string today = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

                    myQuery = "INSERT INTO JournalModif" +
                            "([IDMachine]," +
                            "[type]," +
                            "[numID]," +
                            "[lockDate]," +
                            "[done]," +
                            "[user])" +
                            " VALUES (";
                    myQuery += "'" + IDMachine.ToString() + "',";
                    myQuery += "'" + type.ToString() + "',";
                    myQuery += "'" + numID.ToString() + "',";
                    myQuery += "'" + today + "',";
                    myQuery += "'0',";
                    myQuery += "?);";
                    myCommand = new SqlCeCommand(myQuery);
                    // A null user is stored as an empty string, so the ? marker always gets a
                    // value.
                    if (user == null)
                        myCommand.Parameters.Add("@user", System.Data.SqlDbType.NVarChar, 255).Value = "";
                    else
                        myCommand.Parameters.Add("@user", System.Data.SqlDbType.NVarChar, 255).Value = user;
                    myCommand.Connection = myServerConnection;
                    myCommand.ExecuteNonQuery();

                    // Get compteurJournalModif
                    myQuery = "Select @@Identity";
                    // The same command and connection are reused, so @@Identity returns the
                    // identity created by the insert just run on this connection. Convert.ToInt32
                    // turns the scalar into the counter.
                    myCommand.CommandText = myQuery;
                    compteurJournalModif = Convert.ToInt32(myCommand.ExecuteScalar());

                    myCommand.Dispose();
                }
            }
            catch (Exception ex)
            {
                // The parameter details are logged only when user is not null.
                TVT.AjouteDebug(fromWho + " signaleChangementPourMediaItem error: " + ex.Message);
                if (user != null)
                {
                    TVT.AjouteDebug("IDMachine=" + IDMachine + " numID=" + numID + " type=" + type + " user=" + user);
                }
            }
            finally
            {
                if (myServerConnection != null)
                {
                    if (myServerConnection.State == ConnectionState.Open) myServerConnection.Close();
                    myServerConnection.Dispose();
                }
            }
            if (TVT.traceDuration)
            {
                int duration = (Environment.TickCount & Int32.MaxValue) - start;
                TVT.AjouteDebug("signaleChangementPourMediaItem: duration of SQL: " + duration.ToString() + "ms");
            }

            return compteurJournalModif;
        }

        /// <summary>
        /// Deletes every journal row for numID and type, from any machine and in any done state.
        /// </summary>
        public void cleanJournalModifCE(int numID, int type)
        {
            SqlCeConnection myServerConnection = null;
            int start = Environment.TickCount & Int32.MaxValue;
            try
            {
                myServerConnection = new SqlCeConnection(myConnectionString);
                if (myServerConnection != null)
                {
                    myServerConnection.Open();
                    string myQuery = "";

                    // Both values are ints converted to text and placed directly in the statement.
                    myQuery = "DELETE FROM JournalModif WHERE (((JournalModif.numID)=" + numID.ToString() + ") AND ((JournalModif.type)=" + type.ToString() + "));";
                    SqlCeCommand myCommand = new SqlCeCommand(myQuery);
                    myCommand.Connection = myServerConnection;
                    myCommand.ExecuteNonQuery();
                    myCommand.Dispose();
                }
            }
            catch (Exception ex)
            {
                TVT.AjouteDebug("cleanJournalModif error: " + ex.Message);
            }
            finally
            {
                if (myServerConnection != null)
                {
                    if (myServerConnection.State == ConnectionState.Open) myServerConnection.Close();
                    myServerConnection.Dispose();
                }
            }
            if (TVT.traceDuration)
            {
                int duration = (Environment.TickCount & Int32.MaxValue) - start;
                TVT.AjouteDebug("cleanJournalModif: duration of SQL: " + duration.ToString() + "ms");
            }
        }

        /// <summary>
        /// Closes a journal entry by setting unlockDate to now and storing done. A
        /// compteurJournalModif of 0 means no row was opened, so a complete row is inserted with
        /// lockDate and unlockDate both set to now.
        /// </summary>
        public void finChangementPourMediaItemCE(int compteurJournalModif, int done, int IDMachine, int numID, int type, string user)
        {
            SqlCeConnection myServerConnection = null;
            int start = Environment.TickCount & Int32.MaxValue;
            // Declared outside try so that the catch block can log the statement that failed.
            string myQuery = "";
            try
            {
                myServerConnection = new SqlCeConnection(myConnectionString);
                if (myServerConnection != null)
                {
                    myServerConnection.Open();

                    SqlCeCommand myCommand;
                    string today = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

                    if (compteurJournalModif == 0)
                    {
                        myQuery = "INSERT INTO JournalModif" +
                            "([IDMachine]," +
                            "[type]," +
                            "[numID]," +
                            "[lockDate]," +
                            "[unlockDate]," +
                            "[done])" +
                            " VALUES (";
                        myQuery += "'" + IDMachine.ToString() + "',";
                        myQuery += "'" + type.ToString() + "',";
                        myQuery += "'" + numID.ToString() + "',";
                        myQuery += "'" + today + "',";
                        myQuery += "'" + today + "',";
                        myQuery += "'" + done.ToString() + "');";
                    }
                    else
                    {
                        // The update matches by counter alone. IDMachine, numID and type are used
                        // only by the insert branch.
                        myQuery = "UPDATE JournalModif SET";
                        myQuery += " JournalModif.[unlockDate]='" + today + "',JournalModif.[done]='" + done.ToString() + "'";
                        myQuery += " WHERE ((JournalModif.compteur)=" + compteurJournalModif.ToString() + ");";
                    }

                    myCommand = new SqlCeCommand(myQuery);
                    myCommand.Connection = myServerConnection;
                    myCommand.ExecuteNonQuery();
                    myCommand.Dispose();
                }
            }
            catch (Exception ex)
            {
                TVT.AjouteDebug("finChangementPourMediaItem myQuery: " + myQuery);
                TVT.AjouteDebug("finChangementPourMediaItem error: " + ex.Message);
            }
            finally
            {
                if (myServerConnection != null)
                {
                    if (myServerConnection.State == ConnectionState.Open) myServerConnection.Close();
                    myServerConnection.Dispose();
                }
            }
            if (TVT.traceDuration)
            {
                int duration = (Environment.TickCount & Int32.MaxValue) - start;
                TVT.AjouteDebug("finChangementPourMediaItem: duration of SQL: " + duration.ToString() + "ms");
            }
        }

        /// <summary>
        /// Checks whether another machine holds or has changed item numID of the given type. It
        /// matches rows from any other IDMachine that are either still open (done 0) or were closed
        /// with done 1 after dt. Returns "" when no row matches or the query fails. It returns
        /// "changed" when the first row read has done 1; otherwise it returns that row's stored
        /// user.
        /// </summary>
        public string verifieChangementPourMediaItemCE(int IDMachine, int numID, int type, DateTime dt)
        {
            string retVal = "";
            SqlCeConnection myServerConnection = null;
            int start = Environment.TickCount & Int32.MaxValue;
            try
            {
                myServerConnection = new SqlCeConnection(myConnectionStringRead);
                if (myServerConnection != null)
                {
                    myServerConnection.Open();
                    string myQuery = "";

                    myQuery = "SELECT JournalModif.[user],JournalModif.[done] FROM JournalModif WHERE (";
                    myQuery += "((JournalModif.[IDMachine])<>" + IDMachine.ToString() + ") AND ";
                    myQuery += "((JournalModif.[type])=" + type.ToString() + ") AND ";
                    myQuery += "((JournalModif.[numID])=" + numID.ToString() + ") AND ";
                    myQuery += "(";
                    myQuery += "(";
                    myQuery += "((JournalModif.[done])=0)";
                    myQuery += ") OR ";

                    // dt is written as a text literal to the second and compared with unlockDate.
                    // Open rows match whatever dt is.
                    string dts = dt.ToString("yyyy-MM-dd HH:mm:ss");
                    myQuery += "(";
                    myQuery += "((JournalModif.[unlockDate])>'" + dts + "') AND ";
                    myQuery += "((JournalModif.[done])=1) ";
                    myQuery += ")";
                    myQuery += "));";

                    SqlCeCommand myCommand;

                    myCommand = new SqlCeCommand(myQuery);
                    myCommand.Connection = myServerConnection;

                    SqlCeDataReader dataReader = myCommand.ExecuteReader();
                    // Only the first matching row is read. The query has no ORDER BY, so when open
                    // and finished rows both match, row order decides which answer is returned.
                    if (dataReader.Read())
                    {
                        // Columns are read by name and turned into strings. doneS goes through
                        // myIntParse, and only a result of 1 turns the answer into "changed".
                        retVal = dataReader["user"].ToString();
                        string doneS = dataReader["done"].ToString();
                        int doneI = myIntParse(doneS);
                        if (doneI == 1) retVal = "changed";
                    }
                    dataReader.Close();
                    dataReader.Dispose();
                }
            }
            catch (Exception ex)
            {
                TVT.AjouteDebug(fromWho + " verifieChangementPourMediaItemCE error: " + ex.Message);
            }
            finally
            {
                if (myServerConnection != null)
                {
                    if (myServerConnection.State == ConnectionState.Open) myServerConnection.Close();
                    myServerConnection.Dispose();
                }
            }
            if (TVT.traceDuration)
            {
                int duration = (Environment.TickCount & Int32.MaxValue) - start;
                TVT.AjouteDebug("verifieChangementPourMediaItem: duration of SQL: " + duration.ToString() + "ms");
            }

            return retVal;
        }

        /// <summary>
        /// Returns true when at least one journal row from another machine, with type other than 1,
        /// was closed after dt. It uses the same filter as chercheChangementsCE but only tests for
        /// existence, and logs no duration.
        /// </summary>
        public bool chercheChangementsBoolCE(int IDMachine, DateTime dt)
        {
            bool retVal = false;
            SqlCeConnection myServerConnection = null;

            try
            {
                myServerConnection = new SqlCeConnection(myConnectionStringRead);
                if (myServerConnection != null)
                {
                    myServerConnection.Open();
                    string myQuery = "";

                    myQuery = "SELECT DISTINCT JournalModif.[type],JournalModif.[numID] FROM JournalModif WHERE (";
                    myQuery += "((JournalModif.[IDMachine])<>" + IDMachine.ToString() + ") AND ";
                    myQuery += "((JournalModif.[type])<>1) AND ";

                    string dts = dt.ToString("yyyy-MM-dd HH:mm:ss");
                    // A row still open has no unlockDate. By SQL rules the comparison is then not
                    // true, so such rows are not counted.
                    myQuery += "((JournalModif.[unlockDate])>'" + dts + "'));";
                    SqlCeCommand myCommand;

                    myCommand = new SqlCeCommand(myQuery);
                    myCommand.Connection = myServerConnection;

                    SqlCeDataReader dataReader = myCommand.ExecuteReader();
                    // One row is enough, so the reader is not read any further.
                    if (dataReader.Read())
                    {
                        retVal = true;
                    }
                    dataReader.Close();
                    dataReader.Dispose();
                }
            }
            catch (Exception ex)
            {
                TVT.AjouteDebug(fromWho + " chercheChangementsBoolCE error: " + ex.Message);
            }
            finally
            {
                if (myServerConnection != null)
                {
                    if (myServerConnection.State == ConnectionState.Open) myServerConnection.Close();
                    myServerConnection.Dispose();
                }
            }

            return retVal;
        }

        /// <summary>
        /// Lists the distinct type, numID and IDMachine combinations of journal rows from other
        /// machines, with type other than 1, closed after dt. Returns null when none match or the
        /// query fails, and the partial list if a failure happens mid-read.
        /// </summary>
        public List<changementsBase> chercheChangementsCE(int IDMachine, DateTime dt)
        {
            List<changementsBase> retVal = null;
            SqlCeConnection myServerConnection = null;

            int start = Environment.TickCount & Int32.MaxValue;

            try
            {
                myServerConnection = new SqlCeConnection(myConnectionStringRead);
                if (myServerConnection != null)
                {
                    myServerConnection.Open();
                    string myQuery = "";

                    myQuery = "SELECT DISTINCT JournalModif.[type],JournalModif.[numID],JournalModif.[IDMachine] FROM JournalModif WHERE (";
                    myQuery += "((JournalModif.[IDMachine])<>" + IDMachine.ToString() + ") AND ";
                    myQuery += "((JournalModif.[type])<>1) AND ";

                    string dts = dt.ToString("yyyy-MM-dd HH:mm:ss");
                    myQuery += "((JournalModif.[unlockDate])>'" + dts + "'));";
                    SqlCeCommand myCommand;

                    myCommand = new SqlCeCommand(myQuery);
                    myCommand.Connection = myServerConnection;

                    SqlCeDataReader dataReader = myCommand.ExecuteReader();
                    while (dataReader.Read())
                    {
                        if (retVal == null)
                        {
                            retVal = new List<changementsBase>();
                        }

                        changementsBase this_cB = new changementsBase();

                        // Values are read by column name as strings and converted with myIntParse
                        // into the changementsBase fields.
                        string typeS = dataReader["type"].ToString();
                        string numIDS = dataReader["numID"].ToString();
                        string IDMachineS = dataReader["IDMachine"].ToString();
                        this_cB.type = myIntParse(typeS);
                        this_cB.id = myIntParse(numIDS);
                        this_cB.IDMachine = myIntParse(IDMachineS);

                        retVal.Add(this_cB);
                    }
                    dataReader.Close();
                }
            }
            catch (Exception ex)
            {
                TVT.AjouteDebug(fromWho + " chercheChangementsCE error: " + ex.Message);
            }
            finally
            {
                if (myServerConnection != null)
                {
                    if (myServerConnection.State == ConnectionState.Open) myServerConnection.Close();
                    myServerConnection.Dispose();
                }
            }
            if (TVT.traceDuration)
            {
                int duration = (Environment.TickCount & Int32.MaxValue) - start;
                TVT.AjouteDebug("verifieChangementPourMediaItem: duration of SQL: " + duration.ToString() + "ms");
            }

            return retVal;
        }
    }
}

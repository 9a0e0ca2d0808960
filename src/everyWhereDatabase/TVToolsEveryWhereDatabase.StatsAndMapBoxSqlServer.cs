/*
 * Reads and writes rows of the statsMDB, statsMDBSub, statsDiffs, MapBox and MapBoxMT tables in
 * SQL Server, mapping each row to or from a QuaviZo.sources object. Every method follows the same
 * path. It returns an empty list, 0 or false at once when the shared field ok is not 1. Otherwise
 * it opens a fresh SqlConnection from the shared myConnectionString, runs one parameterized
 * statement, and closes and disposes the connection in finally. Failures are caught rather than
 * thrown: the message goes into the caller's errorT and, for most methods, also to AjouteDebugSQL,
 * while errorT is left untouched on success.
 */
using System;

using System.ComponentModel.Design;
using System.Windows.Forms;
using Microsoft.Win32;


using System.Data.SqlClient;
using System.Data;
using System.Collections.Generic;

namespace everyWhereDatabase
{
    public partial class TVToolsEveryWhereDatabase
    {

        /// <summary>
        /// Returns statsMDB rows as objects: all rows when id is 0, otherwise only the rows whose
        /// compteur equals id. The list is empty when ok is not 1 or when the query fails before
        /// any row is read. Rows already read before a mid-read failure stay in the returned list.
        /// </summary>
        public List<QuaviZo.sources.statsMDB> getStatsMDBSQL(int id, ref string errorT)
        {
            List<QuaviZo.sources.statsMDB> items = new List<QuaviZo.sources.statsMDB>();

            SqlConnection myConnection = null; ;
            // The ok gate is checked before any connection is made, so errorT is not set on this
            // path and the caller sees the same empty result as a query that matched nothing.
            if (ok != 1)

                return items;

            try
            {

                // A new connection is made for each call, so these methods share no open
                // connection or transaction and each statement commits on its own.
                myConnection = new SqlConnection(myConnectionString);

                if (myConnection != null)
                {
                    myConnection.Open();
                    string mySql = "";
                    // Zero is reserved as the no-filter value, so a row whose compteur is 0 cannot
                    // be fetched alone through this method.
                    if (id == 0)
                        mySql = "SELECT * FROM statsMDB;";
                    else
                        mySql = "SELECT * FROM statsMDB WHERE statsMDB.compteur=@id;";
                    SqlCommand myCommand = new SqlCommand(mySql);
                    myCommand.Connection = myConnection;
                    // The parameter is added only in the filtered branch because the unfiltered
                    // SQL has no @id placeholder.
                    if (id != 0)
                        myCommand.Parameters.Add("@id", SqlDbType.Int).Value = id;
                    // Any error from the query or the connection surfaces as an exception here and
                    // is handled by the catch below, leaving the list empty.
                    SqlDataReader myReader = myCommand.ExecuteReader();
                    while (myReader.Read())
                    {
                        QuaviZo.sources.statsMDB itm = new QuaviZo.sources.statsMDB();

                        // Columns are read by position, so the table's column order must match
                        // this mapping: 0 counter, 1 mdbId, 2 mdbName, 3 mdbRecordId, 4 Title, 5
                        // lastModified. Each field is set only when its column is not NULL, so a
                        // NULL leaves the default value of a new statsMDB.
                        if (!myReader.IsDBNull(0))
                            itm.counter= myReader.GetInt32(0);

                        if (!myReader.IsDBNull(1))
                            itm.mdbId = myReader.GetInt32(1);

                        if (!myReader.IsDBNull(2))
                            itm.mdbName = myReader.GetString(2);

                        if (!myReader.IsDBNull(3)) itm.mdbRecordId = myReader.GetInt32(3);

                        if (!myReader.IsDBNull(4)) itm.Title = myReader.GetString(4);

                        if (!myReader.IsDBNull(5)) itm.lastModified = myReader.GetDateTime(5);
                    
                        items.Add(itm);

                    }
                    myReader.Close();
                    myReader.Dispose();

                }
            }
            catch (Exception e)
            {
                // Only the message is kept and the exception is swallowed. Because errorT is
                // untouched on success, a caller that needs to tell a failure from an empty table
                // must clear errorT before the call and check it afterwards.
                this.AjouteDebugSQL("getStatsMDBSQL error=" + e.Message);
                errorT = e.Message;
            }
            finally

            {
                // Runs on success and failure alike: the connection is closed only if Open
                // succeeded, and it is then disposed in every case where it was created.
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }

            return items;

        }

        /// <summary>
        /// Inserts one statsMDB row from the object's mdbId, mdbName, mdbRecordId and Title, and
        /// returns the new identity value. The object's counter and lastModified are not used,
        /// since the stored lastModified is the local time of the call. Returns 0 when ok is not 1
        /// or when the insert fails.
        /// </summary>
        public int insertStatsMDBSQL(QuaviZo.sources.statsMDB computer, ref string errorT)
        {

            SqlConnection myConnection = null;

            // Stays 0 unless the identity read succeeds, so 0 is the result both for the ok gate
            // and for any failure.
            int idReturn = 0;

            if (ok != 1)

                return 0;

            try
            {

                myConnection = new SqlConnection(myConnectionString);
               
                if (myConnection != null)
                {
                    myConnection.Open();

                    string mySql = "INSERT INTO statsMDB([mdbId],[mdbName],[mdbRecordId],[Title],[lastModified]";
                    mySql += ") VALUES (";
                    mySql += "@mdbId,";
                    mySql += "@mdbName,";
                    mySql += "@mdbRecordId,";
                    mySql += "@Title,";
                    mySql += "@lastModified";
                    mySql += ");";

                    // DateTime.Now is local time, so the stored lastModified follows the machine's
                    // clock and time zone.
                    DateTime dtnow = DateTime.Now;
                    SqlCommand myCommand = new SqlCommand(mySql);
                    myCommand.Parameters.Add("@mdbId", SqlDbType.Int).Value = computer.mdbId;
                    myCommand.Parameters.Add("@mdbRecordId", SqlDbType.Int).Value = computer.mdbRecordId;
                    // mdbName is sent with a fixed declared size of 512 and does not get the
                    // empty-string replacement applied to Title below.
                    myCommand.Parameters.Add("@mdbName", SqlDbType.NVarChar, 512).Value = computer.mdbName;
                    myCommand.Parameters.Add("@lastModified", SqlDbType.DateTime).Value = dtnow;

                    // A null or empty Title is stored as an empty string rather than NULL, with a
                    // fixed declared size of 255.
                    if (computer.Title == null || computer.Title == "")
                    {
                        myCommand.Parameters.Add("@Title", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        // The declared size is the length plus one, doubled: a 10-character Title
                        // gives 11, then a size of 22. The size therefore always exceeds the
                        // Title's length.
                        int tsizet = computer.Title.Length;
                        tsizet++;
                        myCommand.Parameters.Add("@Title", SqlDbType.NVarChar, tsizet * 2).Value = computer.Title;
                    }

 

  

                    myCommand.Connection = myConnection;

                    // The insert must run before the identity query below, which reads the value
                    // this insert generated.
                    myCommand.ExecuteNonQuery();



                    // The same command and still-open connection are reused so that @@Identity is
                    // read in the session that did the insert. The insert's parameters stay
                    // attached, but the new text does not refer to them.
                    mySql = "Select @@Identity";
                    myCommand.CommandText = mySql;

                    Object lastknown = myCommand.ExecuteScalar();
                    // @@Identity comes back as a numeric scalar and is converted to int. If the
                    // conversion throws, the catch leaves idReturn at 0.
                    idReturn = System.Convert.ToInt32(lastknown);

                    myCommand.Dispose();
                }
            }
            catch (Exception e)
            {

                this.AjouteDebugSQL("insertStatsMDBSQL error=" + e.Message);
                errorT = e.Message;

            }
            finally

            {
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }


            return idReturn;
        }

        /// <summary>
        /// Rewrites only Title and lastModified of the statsMDB row whose compteur equals
        /// computer.counter, stamping lastModified with the current local time. Returns true when
        /// the statement ran, including when no row matched the counter. Returns false when ok is
        /// not 1 or when the statement fails.
        /// </summary>
        public bool updateStatsMDBSQL(QuaviZo.sources.statsMDB computer, ref string errorT)
        {
            SqlConnection myConnection = null;
            // False is returned on the ok gate and on any exception; it becomes true only after
            // the statement runs.
            bool retB = false;

           

            if (ok != 1)

                return retB;

            try
            {

                myConnection = new SqlConnection(myConnectionString);
             
                if (myConnection != null)
                {
                    myConnection.Open();

                    // mdbId, mdbName and mdbRecordId are not in the SET list, so changes to those
                    // fields on the object are not saved by this method.
                    string mySql = "UPDATE statsMDB SET [Title]=@Title,[lastModified]=@lastModified WHERE (([compteur])=@compteur);";
                    
                    DateTime dtnow = DateTime.Now;

                    SqlCommand myCommand = new SqlCommand(mySql);
                    myCommand.Parameters.Add("@compteur", SqlDbType.Int).Value = computer.counter;
                    myCommand.Parameters.Add("@lastModified", SqlDbType.DateTime).Value = dtnow;
                    

                    // Uses the same Title rule as the insert: null or empty becomes an empty
                    // string of size 255, otherwise the size is (length + 1) * 2.
                    if (computer.Title == null || computer.Title == "")
                    {
                        myCommand.Parameters.Add("@Title", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int tsizet = computer.Title.Length;
                        tsizet++;
                        myCommand.Parameters.Add("@Title", SqlDbType.NVarChar, tsizet * 2).Value = computer.Title;
                    }


                  

                    myCommand.Connection = myConnection;

                    myCommand.ExecuteNonQuery();

                    myCommand.Dispose();

                    // Set only after ExecuteNonQuery returns, so any exception leaves false. The
                    // number of affected rows is not checked.
                    retB = true;
                }
            }
            catch (Exception e)
            {

                this.AjouteDebugSQL("updateStatsMDBSQL error=" + e.Message);
                errorT = e.Message;

            }
            finally

            {
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }


            return retB;
        }

        /// <summary>
        /// Deletes the statsMDB row whose compteur equals id and returns true once the statement
        /// has run, even if nothing matched. statsMDBSub rows are not touched here.
        /// </summary>
        public bool deleteStatsMDBSQL(int id,ref string errorT)
        {
            SqlConnection myConnection = null;
            bool retB = false;

         
            if (ok != 1)

                return retB;

            try
            {

                myConnection = new SqlConnection(myConnectionString);

                if (myConnection != null)
                {
                    myConnection.Open();

                    string mySql ="DELETE FROM statsMDB WHERE ((statsMDB.compteur)=@id);";


                    SqlCommand myCommand = new SqlCommand(mySql);
                    myCommand.Parameters.Add("@id", SqlDbType.Int).Value = id;
                   
                    myCommand.Connection = myConnection;

                    myCommand.ExecuteNonQuery();

                    myCommand.Dispose();

                    retB = true;
                }
            }
            catch (Exception e)
            {
                // Unlike the read, insert and update methods, this path does not pass the failure
                // to AjouteDebugSQL; only errorT carries the message.
                errorT = e.Message;

            }
            finally

            {
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }


            return retB;
        }

        /// <summary>
        /// Returns statsMDBSub rows: all of them when statsMDBId is 0, otherwise every row whose
        /// statsMDBId column equals it. The filter is on that column, not on the row's own counter.
        /// </summary>
        public List<QuaviZo.sources.statsMDBSub> getStatsMDBSubSQL(int statsMDBId, ref string errorT)
        {
            List <QuaviZo.sources.statsMDBSub> items = new List<QuaviZo.sources.statsMDBSub>();

            SqlConnection myConnection = null; ;
            if (ok != 1)

                return items;

            try
            {

                myConnection = new SqlConnection(myConnectionString);

                if (myConnection != null)
                {
                    myConnection.Open();
                    string mySql = "";
                    if (statsMDBId == 0)
                        mySql = "SELECT * FROM statsMDBSub;";
                    else
                        mySql = "SELECT * FROM statsMDBSub WHERE statsMDBSub.statsMDBId=@statsMDBId;";

                    SqlCommand myCommand = new SqlCommand(mySql);
                    myCommand.Connection = myConnection;
                    if (statsMDBId != 0)
                        myCommand.Parameters.Add("@statsMDBId", SqlDbType.Int).Value = statsMDBId;
                    SqlDataReader myReader = myCommand.ExecuteReader();
                    while (myReader.Read())
                    {
                        QuaviZo.sources.statsMDBSub itm = new QuaviZo.sources.statsMDBSub();

                        // Columns are read by position: 0 counter, 1 statsMDBId, 2 idComputer, 3
                        // startD, 4 version. NULL columns leave the new object's default values.
                        if (!myReader.IsDBNull(0)) 
                            itm.counter = myReader.GetInt32(0);

                        if (!myReader.IsDBNull(1))
                            itm.statsMDBId = myReader.GetInt32(1);

                        if (!myReader.IsDBNull(2))
                            itm.idComputer = myReader.GetInt32(2);

                        if (!myReader.IsDBNull(3)) 
                            itm.startD = myReader.GetDateTime(3);

                        if (!myReader.IsDBNull(4))
                            itm.version = myReader.GetInt32(4);

                        items.Add(itm);
                    }
                    myReader.Close();
                    myReader.Dispose();

                }
            }
            catch (Exception e)
            {
                this.AjouteDebugSQL("getStatsMDBSubSQL error=" + e.Message);
                errorT = e.Message;
            }
            finally

            {
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }

            return items;

        }

        /// <summary>
        /// Inserts a statsMDBSub row with statsMDBId, idComputer and version from the object, and
        /// startD set to the current local time. The object's counter and startD are not used.
        /// Returns the new identity value, or 0 on the ok gate or on failure.
        /// </summary>
        public int insertStatsMDBSubSQL(QuaviZo.sources.statsMDBSub computer, ref string errorT)
        {

            SqlConnection myConnection = null;

            int idReturn = 0;

            if (ok != 1)

                return 0;

            try
            {

                myConnection = new SqlConnection(myConnectionString);

                if (myConnection != null)
                {
                    myConnection.Open();

                    string mySql = "INSERT INTO statsMDBSub([statsMDBId],[idComputer],[startD],[version]";
                    mySql += ") VALUES (";
                    mySql += "@statsMDBId,";
                    mySql += "@idComputer,";
                    mySql += "@startD,";
                    mySql += "@version";
                    mySql += ");";

               
                    DateTime dtnow = DateTime.Now;
                   


                    SqlCommand myCommand = new SqlCommand(mySql);
                    myCommand.Parameters.Add("@statsMDBId", SqlDbType.Int).Value = computer.statsMDBId;
                    myCommand.Parameters.Add("@idComputer", SqlDbType.Int).Value = computer.idComputer;
                    myCommand.Parameters.Add("@version", SqlDbType.Int).Value = computer.version;
                    myCommand.Parameters.Add("@startD", SqlDbType.DateTime).Value = dtnow;

                    myCommand.Connection = myConnection;

                    myCommand.ExecuteNonQuery();



                    // The identity is read back as in insertStatsMDBSQL: on the same command and
                    // open connection, before finally closes it.
                    mySql = "Select @@Identity";
                    myCommand.CommandText = mySql;

                    Object lastknown = myCommand.ExecuteScalar();
                    idReturn = System.Convert.ToInt32(lastknown);

                    myCommand.Dispose();
                }
            }
            catch (Exception e)
            {

                this.AjouteDebugSQL("insertStatsMDBSubSQL error=" + e.Message);
                errorT = e.Message;

            }
            finally

            {
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }


            return idReturn;
        }

        /// <summary>
        /// Deletes every statsMDBSub row carrying the given statsMDBId, not a single row by its own
        /// counter. Returns true once the statement has run, whatever the number of rows removed.
        /// </summary>
        public bool deleteStatsMDBSubSQL(int statsMDBId, ref string errorT)
        {
            SqlConnection myConnection = null;
            bool retB = false;
       
            if (ok != 1)

                return retB;

            try
            {

                myConnection = new SqlConnection(myConnectionString);

                if (myConnection != null)
                {
                    myConnection.Open();

                    string mySql = "DELETE FROM statsMDBSub WHERE ((statsMDBSub.statsMDBId)=@statsMDBId);";


                    SqlCommand myCommand = new SqlCommand(mySql);
                    myCommand.Parameters.Add("@statsMDBId", SqlDbType.Int).Value = statsMDBId;

                    myCommand.Connection = myConnection;

                    myCommand.ExecuteNonQuery();

                    myCommand.Dispose();

                    retB = true;
                }
            }
            catch (Exception e)
            {
                errorT = e.Message;

            }
            finally

            {
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }


            return retB;
        }

        /// <summary>
        /// Queries statsDiffs in one of four shapes chosen by type. Type 0 filters by mdbId and a
        /// day range, 1 also filters by diffId, and 3 additionally requires mdbType 0. Type 2
        /// returns the distinct diffId and mdbId pairs with mdbType 0 and ignores every other
        /// argument. Any other type leaves the SQL empty, so the command throws and the caller gets
        /// an empty list with errorT set.
        /// </summary>
        public List<QuaviZo.sources.statsDiffs> getStatsDiffsSQL(int id, int idDiff, int type, DateTime startDate, DateTime endDate, ref string errorT)
        {
            List<QuaviZo.sources.statsDiffs> items = new List<QuaviZo.sources.statsDiffs>();

            SqlConnection myConnection = null; ;
            if (ok != 1)

                return items;

            try
            {

                myConnection = new SqlConnection(myConnectionString);

                if (myConnection != null)
                {
                    myConnection.Open();
                    string mySql = "";
                    switch (type)
                    {
                        case 0:
                            // CONVERT(date, ...) drops the time of day from lastModified before
                            // BETWEEN, which includes both ends. With startDate and endDate at
                            // midnight, rows from any time on either boundary day match. A
                            // startDate of 10:00 instead excludes its own day, because that day's
                            // rows compare as midnight.
                            mySql = "SELECT * FROM statsDiffs WHERE (mdbId=@id AND (CONVERT(date,[lastModified]) BETWEEN @maStartDate AND @maEndDate));";
                            break;
                        case 1:
                            mySql = "SELECT * FROM statsDiffs WHERE (mdbId=@id AND diffId=@idDiff AND (CONVERT(date,[lastModified]) BETWEEN @maStartDate AND @maEndDate));";
                            break;
                        case 2:
                            mySql = "SELECT DISTINCT diffId,mdbId FROM statsDiffs WHERE mdbType=0;";
                            break;
                        case 3:
                            mySql = "SELECT * FROM statsDiffs WHERE (mdbType=0 AND mdbId=@id AND diffId=@idDiff AND (CONVERT(date,[lastModified]) BETWEEN @maStartDate AND @maEndDate));";
                            break;
                    }

                    SqlCommand myCommand = new SqlCommand(mySql);
                    myCommand.Connection = myConnection;
                    // Type 2 has no placeholders, so its command gets no parameters.
                    if (type != 2)
                    {
                        myCommand.Parameters.Add("@id", SqlDbType.Int).Value = id;
                        myCommand.Parameters.Add("@idDiff", SqlDbType.Int).Value = idDiff;
                        myCommand.Parameters.Add("@maStartDate", SqlDbType.DateTime).Value = startDate;
                        myCommand.Parameters.Add("@maEndDate", SqlDbType.DateTime).Value = endDate;
                    }

                    SqlDataReader myReader = myCommand.ExecuteReader();

                    while (myReader.Read())
                    {
                        QuaviZo.sources.statsDiffs itm = new QuaviZo.sources.statsDiffs();

                        // The DISTINCT query returns only two columns, in the order diffId then
                        // mdbId, so type 2 needs its own mapping. counter, mdbType and
                        // lastModified stay at their defaults in those objects.
                        if (type == 2)
                        {
                            if (!myReader.IsDBNull(0))
                                itm.diffId = myReader.GetInt32(0);

                            if (!myReader.IsDBNull(1))
                                itm.mdbId = myReader.GetInt32(1);
                        }
                        else
                        {
                            // Full rows are read by position: 0 counter, 1 diffId, 2 mdbId, 3
                            // mdbType, 4 lastModified.
                            if (!myReader.IsDBNull(0))
                                itm.counter = myReader.GetInt32(0);

                            if (!myReader.IsDBNull(1))
                                itm.diffId = myReader.GetInt32(1);

                            if (!myReader.IsDBNull(2))
                                itm.mdbId = myReader.GetInt32(2);

                            if (!myReader.IsDBNull(3))
                                itm.mdbType = myReader.GetInt32(3);

                            if (!myReader.IsDBNull(4))
                                itm.lastModified = myReader.GetDateTime(4);
                        }

                        items.Add(itm);
                    }
                    myReader.Close();
                    myReader.Dispose();

                }
            }
            catch (Exception e)
            {
                this.AjouteDebugSQL("getStatsDiffsSQL error=" + e.Message);
                errorT = e.Message;
            }
            finally

            {
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }

            return items;

        }

        /// <summary>
        /// Inserts one statsDiffs row from the given values, storing dt as lastModified instead of
        /// the current time. Returns the new identity value, or 0 on failure or when ok is not 1.
        /// </summary>
        public int insertStatsDiffsSQL(int diffId,int mdbId,int mdbType,DateTime dt,ref string errorT)
        {

            SqlConnection myConnection = null;

            int idReturn = 0;

            if (ok != 1)

                return 0;

            try
            {

                myConnection = new SqlConnection(myConnectionString);

                if (myConnection != null)
                {
                    myConnection.Open();

                    string mySql = "INSERT INTO statsDiffs([diffId],[mdbId],[mdbType],[lastModified]";
                    mySql += ") VALUES (";
                    mySql += "@diffId,";
                    mySql += "@mdbId,";
                    mySql += "@mdbType,";
                    mySql += "@lastModified";
                    mySql += ");";

                
                    SqlCommand myCommand = new SqlCommand(mySql);
                    myCommand.Parameters.Add("@diffId", SqlDbType.Int).Value = diffId;
                    myCommand.Parameters.Add("@mdbId", SqlDbType.Int).Value = mdbId;
                    myCommand.Parameters.Add("@mdbType", SqlDbType.Int).Value = mdbType;
                    myCommand.Parameters.Add("@lastModified", SqlDbType.DateTime).Value = dt;

                    myCommand.Connection = myConnection;

                    myCommand.ExecuteNonQuery();



                    mySql = "Select @@Identity";
                    myCommand.CommandText = mySql;

                    Object lastknown = myCommand.ExecuteScalar();
                    idReturn = System.Convert.ToInt32(lastknown);

                    myCommand.Dispose();
                }
            }
            catch (Exception e)
            {

                this.AjouteDebugSQL("insertStatsMDBSQL error=" + e.Message);
                errorT = e.Message;

            }
            finally

            {
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }


            return idReturn;
        }

        /// <summary>
        /// Deletes every statsDiffs row whose mdbType is 0, whatever its diffId, mdbId or date;
        /// rows with other mdbType values stay. Returns true once the statement has run.
        /// </summary>
        public bool deleteStatsDiffsSQL(ref string errorT)
        {
            SqlConnection myConnection = null;
            bool retB = false;


            if (ok != 1)

                return retB;

            try
            {

                myConnection = new SqlConnection(myConnectionString);

                if (myConnection != null)
                {
                    myConnection.Open();

                    string mySql = "DELETE FROM statsDiffs WHERE mdbType=0;";


                    SqlCommand myCommand = new SqlCommand(mySql);

                    myCommand.Connection = myConnection;

                    myCommand.ExecuteNonQuery();

                    myCommand.Dispose();

                    retB = true;
                }
            }
            catch (Exception e)
            {
                errorT = e.Message;

            }
            finally

            {
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }


            return retB;
        }

        /// <summary>
        /// Purges statsDiffs rows of every mdbType whose lastModified is older than 94 days before
        /// now. Returns true once the statement has run, false on the ok gate or on failure.
        /// </summary>
        public bool menageStatsDiffsSQL(ref string errorT)
        {
            SqlConnection myConnection = null;
            bool retB = false;


            if (ok != 1)

                return retB;

            try
            {

                myConnection = new SqlConnection(myConnectionString);

                if (myConnection != null)
                {
                    myConnection.Open();

                    string mySql = "DELETE FROM statsDiffs WHERE lastModified < @maDate;";


                    SqlCommand myCommand = new SqlCommand(mySql);

                    myCommand.Connection = myConnection;

                    // DateTime.Now is local time, so the cutoff follows the machine's clock and
                    // time zone.
                    DateTime dt = DateTime.Now;

                    // The cutoff keeps the time of day: a call at 14:30 deletes rows stamped
                    // before 14:30 on the day 94 days earlier, so the rest of that boundary day
                    // survives. This compares full datetimes, unlike the date-only filter in
                    // getStatsDiffsSQL.
                    dt = dt.AddDays(-94);

                    myCommand.Parameters.Add("@maDate", SqlDbType.DateTime).Value = dt;

                    myCommand.ExecuteNonQuery();

                    myCommand.Dispose();

                    retB = true;
                }
            }
            catch (Exception e)
            {
                errorT = e.Message;

            }
            finally

            {
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }


            return retB;
        }


        /// <summary>
        /// Returns MapBox rows: all of them when param is the empty string, otherwise those whose
        /// param1 equals param. A null param is not treated like the empty string and takes the
        /// filtered branch.
        /// </summary>
        public List<QuaviZo.sources.mapBoxItem> getMapboxItemSQL(string param, ref string errorT)
        {
            List<QuaviZo.sources.mapBoxItem> items = new List<QuaviZo.sources.mapBoxItem>();

            SqlConnection myConnection = null; ;
            if (ok != 1)

                return items;

            try
            {

                myConnection = new SqlConnection(myConnectionString);

                if (myConnection != null)
                {
                    myConnection.Open();
                    string mySql = "";
                    if (param=="")
                        mySql = "SELECT * FROM MapBox;";
                    else
                        mySql = "SELECT * FROM MapBox WHERE MapBox.param1=@myParam;";

                    SqlCommand myCommand = new SqlCommand(mySql);
                    myCommand.Connection = myConnection;
                    if (param != "")
                    {
                        // The filter parameter gets a fixed declared size of 4000, unlike the
                        // (length + 1) * 2 sizing used when param1 is written.
                        myCommand.Parameters.Add("@myParam", SqlDbType.NVarChar, 4000).Value = param;
                    }
                        SqlDataReader myReader = myCommand.ExecuteReader();
                   
                    while (myReader.Read())
                    {
                        QuaviZo.sources.mapBoxItem item = new QuaviZo.sources.mapBoxItem();


                        // Columns are read by position: 0 counter, 1 type, 2 to 5 param1 to
                        // param4, 6 asked, 7 last. NULL columns leave the new object's default
                        // values.
                        if (!myReader.IsDBNull(0))
                            item.counter = myReader.GetInt32(0);

                        if (!myReader.IsDBNull(1))
                            item.type = myReader.GetInt32(1);

                        if (!myReader.IsDBNull(2))
                            item.param1 = myReader.GetString(2);

                        if (!myReader.IsDBNull(3))
                            item.param2 = myReader.GetString(3);

                        if (!myReader.IsDBNull(4))
                            item.param3 = myReader.GetString(4);

                        if (!myReader.IsDBNull(5))
                            item.param4 = myReader.GetString(5);

                        if (!myReader.IsDBNull(6))
                            item.asked = myReader.GetDateTime(6);

                        if (!myReader.IsDBNull(7))
                            item.last= myReader.GetDateTime(7);

                        items.Add(item);
                    }
                    myReader.Close();
                    myReader.Dispose();

                }
            }
            catch (Exception e)
            {
                this.AjouteDebugSQL("getMapboxItemSQL error=" + e.Message);
                errorT = e.Message;
            }
            finally

            {
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }

            return items;

        }

        /// <summary>
        /// Inserts a MapBox row with type, param1 and param2 from the object, and both asked and
        /// last set to the same current local time. param3, param4 and the object's own counter,
        /// asked and last are not written. Returns the new identity value, or 0 on the ok gate or
        /// on failure.
        /// </summary>
        public int insertMapboxItemSQL(QuaviZo.sources.mapBoxItem computer, ref string errorT)
        {

            SqlConnection myConnection = null;

            int idReturn = 0;

            if (ok != 1)

                return 0;

            try
            {

                myConnection = new SqlConnection(myConnectionString);

                if (myConnection != null)
                {
                    myConnection.Open();

                    string mySql = "INSERT INTO MapBox([type],[param1],[param2],[asked],[last]";
                    mySql += ") VALUES (";
                    mySql += "@type,";
                    mySql += "@param1,";
                    mySql += "@param2,";
                    mySql += "@asked,";
                    // The placeholder for the last column is named @lastDate, so the parameter
                    // added below must use that name rather than @last.
                    mySql += "@lastDate";
                    mySql += ");";

                
                    DateTime dtnow = DateTime.Now;
                    SqlCommand myCommand = new SqlCommand(mySql);
                    myCommand.Parameters.Add("@type", SqlDbType.Int).Value = computer.type;
                    myCommand.Parameters.Add("@asked", SqlDbType.DateTime).Value = dtnow;
                    myCommand.Parameters.Add("@lastDate", SqlDbType.DateTime).Value = dtnow;


                    // param1 and param2 follow the Title rule: null or empty is stored as an empty
                    // string with size 255, otherwise the size is (length + 1) * 2. For example, 4
                    // characters give a size of 10.
                    if (computer.param1 == null || computer.param1 =="")
                    {
                        myCommand.Parameters.Add("@param1", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int tsizet = computer.param1.Length;
                        tsizet++;
                        myCommand.Parameters.Add("@param1", SqlDbType.NVarChar, tsizet * 2).Value = computer.param1;
                    }
                    if (computer.param2 == null || computer.param2 == "")
                    {
                        myCommand.Parameters.Add("@param2", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int tsizet = computer.param2.Length;
                        tsizet++;
                        myCommand.Parameters.Add("@param2", SqlDbType.NVarChar, tsizet * 2).Value = computer.param2;
                    }

               

                    myCommand.Connection = myConnection;

                    myCommand.ExecuteNonQuery();



                    mySql = "Select @@Identity";
                    myCommand.CommandText = mySql;

                    Object lastknown = myCommand.ExecuteScalar();
                    idReturn = System.Convert.ToInt32(lastknown);

                    myCommand.Dispose();
                }
            }
            catch (Exception e)
            {

                this.AjouteDebugSQL("insertMapboxItemSQL error=" + e.Message);
                errorT = e.Message;

            }
            finally

            {
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }


            return idReturn;
        }

        /// <summary>
        /// Overwrites every listed column of the MapBox row whose compteur equals computer.counter.
        /// type, param1 to param4 and asked come from the object, while last is set to the current
        /// local time. Returns true once the statement ran, and false when ok is not 1 or when it
        /// failed.
        /// </summary>
        public bool updateMapboxItemSQL(QuaviZo.sources.mapBoxItem computer, ref string errorT)
        {
            SqlConnection myConnection = null;
            bool retB = false;

      

            if (ok != 1)

                return retB;

            try
            {

                myConnection = new SqlConnection(myConnectionString);

                if (myConnection != null)
                {
                    myConnection.Open();

                    string mySql = "UPDATE MapBox SET " ;
                    mySql += " [type]=@type,";
                    mySql += "[param1]=@param1,";
                    mySql += "[param2]=@param2,";
                    mySql += "[param3]=@param3,";
                    mySql += "[param4]=@param4,";
                    mySql += "[asked]=@asked,";
                    mySql += "[last]=@lastDate";
                    mySql += " WHERE (([compteur])=@compteur);";

                    
                    DateTime dtnow = DateTime.Now;

                    SqlCommand myCommand = new SqlCommand(mySql);
                    myCommand.Parameters.Add("@type", SqlDbType.Int).Value = computer.type;
                    myCommand.Parameters.Add("@compteur", SqlDbType.Int).Value = computer.counter;
                    // asked comes from the object, so a row read through getMapboxItemSQL and
                    // written back keeps its stored value; the insert, by contrast, sets asked to
                    // now.
                    myCommand.Parameters.Add("@asked", SqlDbType.DateTime).Value = computer.asked;


                    // last is stamped with the time of this call, whatever the object holds.
                    myCommand.Parameters.Add("@lastDate", SqlDbType.DateTime).Value = dtnow;



                    // All four string columns use the same rule: null or empty becomes an empty
                    // string, so this update never stores NULL in them.
                    if (computer.param1 == null || computer.param1 == "")
                    {
                        myCommand.Parameters.Add("@param1", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int tsizet = computer.param1.Length;
                        tsizet++;
                        myCommand.Parameters.Add("@param1", SqlDbType.NVarChar, tsizet * 2).Value = computer.param1;
                    }
                    if (computer.param2 == null || computer.param2 == "")
                    {
                        myCommand.Parameters.Add("@param2", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int tsizet = computer.param2.Length;
                        tsizet++;
                        myCommand.Parameters.Add("@param2", SqlDbType.NVarChar, tsizet * 2).Value = computer.param2;
                    }
                    if (computer.param3 == null || computer.param3 == "")
                    {
                        myCommand.Parameters.Add("@param3", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int tsizet = computer.param3.Length;
                        tsizet++;
                        myCommand.Parameters.Add("@param3", SqlDbType.NVarChar, tsizet * 2).Value = computer.param3;
                    }
                    if (computer.param4 == null || computer.param4 == "")
                    {
                        myCommand.Parameters.Add("@param4", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int tsizet = computer.param4.Length;
                        tsizet++;
                        myCommand.Parameters.Add("@param4", SqlDbType.NVarChar, tsizet * 2).Value = computer.param4;
                    }
 

                    myCommand.Connection = myConnection;

                    myCommand.ExecuteNonQuery();

                    myCommand.Dispose();

                    retB = true;
                }
            }
            catch (Exception e)
            {

                this.AjouteDebugSQL("updateMapboxItemSQL error=" + e.Message);
                errorT = e.Message;

            }
            finally

            {
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }


            return retB;
        }

        /// <summary>
        /// Deletes the MapBox row whose compteur equals id. Returns true once the statement has
        /// run, even if no row matched. Failures reach only errorT.
        /// </summary>
        public bool deleteMapboxItemSQL(int id, ref string errorT)
        {
            SqlConnection myConnection = null;
            bool retB = false;

      
            if (ok != 1)

                return retB;

            try
            {

                myConnection = new SqlConnection(myConnectionString);

                if (myConnection != null)
                {
                    myConnection.Open();

                    string mySql = "DELETE FROM MapBox WHERE ((MapBox.compteur)=@id);";


                    SqlCommand myCommand = new SqlCommand(mySql);
                    myCommand.Parameters.Add("@id", SqlDbType.Int).Value = id;

                    myCommand.Connection = myConnection;

                    myCommand.ExecuteNonQuery();

                    myCommand.Dispose();

                    retB = true;
                }
            }
            catch (Exception e)
            {
                errorT = e.Message;

            }
            finally

            {
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }


            return retB;
        }

        /// <summary>
        /// Reads MapBoxMT the same way getMapboxItemSQL reads MapBox, filtering on param1 unless
        /// param is empty. After the eight shared columns it maps seven further integer columns.
        /// </summary>
        public List<QuaviZo.sources.mapBoxMTItem> getMapBoxMTItemSQL(string param, ref string errorT)
        {
            List<QuaviZo.sources.mapBoxMTItem> items = new List<QuaviZo.sources.mapBoxMTItem>();

            SqlConnection myConnection = null; ;
            if (ok != 1)

                return items;

            try
            {

                myConnection = new SqlConnection(myConnectionString);

                if (myConnection != null)
                {
                    myConnection.Open();
                    string mySql = "";
                    if (param == "")
                        mySql = "SELECT * FROM MapBoxMT;";
                    else
                        mySql = "SELECT * FROM MapBoxMT WHERE MapBoxMT.param1=@myParam;";

                    SqlCommand myCommand = new SqlCommand(mySql);
                    myCommand.Connection = myConnection;
                    if (param != "")
                    {
                        myCommand.Parameters.Add("@myParam", SqlDbType.NVarChar, 4000).Value = param;
                    }
                    SqlDataReader myReader = myCommand.ExecuteReader();

                    while (myReader.Read())
                    {
                        QuaviZo.sources.mapBoxMTItem item = new QuaviZo.sources.mapBoxMTItem();


                        // Columns 0 to 7 map as in MapBox. Then come 8 authorized, 9 refreshEvery,
                        // 10 maxCallsPerDay, and 11 to 14 iparam1 to iparam4, so the table must
                        // keep this column order.
                        if (!myReader.IsDBNull(0))
                            item.counter = myReader.GetInt32(0);

                        if (!myReader.IsDBNull(1))
                            item.type = myReader.GetInt32(1);

                        if (!myReader.IsDBNull(2))
                            item.param1 = myReader.GetString(2);

                        if (!myReader.IsDBNull(3))
                            item.param2 = myReader.GetString(3);

                        if (!myReader.IsDBNull(4))
                            item.param3 = myReader.GetString(4);

                        if (!myReader.IsDBNull(5))
                            item.param4 = myReader.GetString(5);

                        if (!myReader.IsDBNull(6))
                            item.asked = myReader.GetDateTime(6);

                        if (!myReader.IsDBNull(7))
                            item.last = myReader.GetDateTime(7);


                        if (!myReader.IsDBNull(8))
                            item.authorized = myReader.GetInt32(8);

                        if (!myReader.IsDBNull(9))
                            item.refreshEvery = myReader.GetInt32(9);

                        if (!myReader.IsDBNull(10))
                            item.maxCallsPerDay = myReader.GetInt32(10);

                        if (!myReader.IsDBNull(11))
                            item.iparam1 = myReader.GetInt32(11);

                        if (!myReader.IsDBNull(12))
                            item.iparam2 = myReader.GetInt32(12);

                        if (!myReader.IsDBNull(13))
                            item.iparam3 = myReader.GetInt32(13);

                        if (!myReader.IsDBNull(14))
                            item.iparam4 = myReader.GetInt32(14);

                        items.Add(item);
                    }
                    myReader.Close();
                    myReader.Dispose();

                }
            }
            catch (Exception e)
            {
                this.AjouteDebugSQL("getMapBoxMTItemSQL error=" + e.Message);
                errorT = e.Message;
            }
            finally

            {
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }

            return items;

        }
    }
}

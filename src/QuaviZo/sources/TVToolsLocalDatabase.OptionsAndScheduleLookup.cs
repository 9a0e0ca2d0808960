/*
 * Reads and writes company options, per-user options and schedule lookups in a local SQL Server
 * Compact database through the partial TVToolsLocalDatabase class. Most public methods open their
 * own SqlCeConnection, using myConnectionStringRead for lookups and myConnectionString for writes,
 * and close it in a finally block. Failures are not thrown: they go to TVT.AjouteDebug and, in
 * most methods, to the shared error field. Options are stored as numbered column pairs bufSX/bufVX
 * plus two memo columns. The save methods first make sure a row exists by inserting a bare key,
 * then write every column in one UPDATE. Schedule lookups pass one open connection by ref to
 * trouveScheduleCE, which resolves a date in three fallback steps, and chercheSemaineCE builds one
 * list entry per day from it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;



namespace QuaviZo.sources
{
    /// <summary>
    /// do all that's needed for local data base tvtools (media centre actually) 
    /// </summary>
    public partial class TVToolsLocalDatabase
    {
        /// <summary>
        /// Loads the mainOptions row for company_ID into a new TVTOptionsEVW, or returns null when
        /// no row matches or the query fails before the object is created. bufSX and bufVX are
        /// filled for slots 0 to optionsNumber-1 from columns bufSX1..bufSXn and bufVX1..bufVXn.
        /// The table therefore needs at least optionsNumber numbered pairs, since reading a missing
        /// column throws into the outer catch.
        /// </summary>
        public TVTOptionsEVW chargeOptionsCE(int company_ID)
        {
            TVTOptionsEVW tvto = null;
            // error is cleared first so that, after the call, a null error means this load raised
            // no exception.
            error = null;
            SqlCeConnection myConnection=null;
            // Masking the sign bit keeps the start tick non-negative; for example a TickCount of
            // -5 becomes 2147483643. The same mask is applied to the end reading, so both are on
            // the same scale.
            int startT = (Environment.TickCount & Int32.MaxValue);

            try
            {

                myConnection = new SqlCeConnection(myConnectionStringRead);

                if (myConnection != null)
                {
                    myConnection.Open();
                    string strSQL = "SELECT * FROM mainOptions WHERE ((mainOptions.company_ID)=" + company_ID + ");";
                    SqlCeCommand myCommand = new SqlCeCommand(strSQL);
                    myCommand.Connection = myConnection;
                    // CloseConnection makes reader.Close also close myConnection, so the finally
                    // block finds it already closed and only disposes it.
                    SqlCeDataReader reader = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
                    // Only the first matching row is used; any further rows for the same company
                    // are ignored.
                    if (reader.Read())
                    {
                        tvto = new TVTOptionsEVW();
                        // read user options

                        // local directory on disk for allowing tvtools to re-read the DB
                        if (reader["tvtoolsLocalDir"] != null)
                        {
                            tvto.tvtoolsLocalDir = reader["tvtoolsLocalDir"].ToString();
                        }
                        else
                        {
                            tvto.tvtoolsLocalDir = null;
                        }

                        int j = 0;
                        for (j = 0; j < tvto.optionsNumber; j++)
                        {
                            // Column names are one-based while array slots are zero-based: slot 0
                            // reads bufSX1 and bufVX1, and slot 4 reads bufSX5 and bufVX5.
                            string strInternm = "bufSX" + (j + 1);
                            if (reader[strInternm] != null)
                            {
                                tvto.bufSX[j] = reader[strInternm].ToString();
                            }
                            else
                            {
                                tvto.bufSX[j] = null;
                            }
                            strInternm = "bufVX" + (j + 1);
                            if (reader[strInternm] != null)
                            {
                                string strInternm2 = reader[strInternm].ToString();
                                // Numeric options are read through their text form and converted
                                // by myIntParse.
                                tvto.bufVX[j] = myIntParse(strInternm2);
                            }
                            else
                            {
                                tvto.bufVX[j] = 0;
                            }
                        }

                        // Slot 11 is defaulted from slot 10 only when slot 11 is null or empty and
                        // slot 10 has text. For example, slot 10 holding C:/media makes slot 11
                        // C:/media/videos. The default is only placed in the returned object and
                        // is not written back to the database here.
                        if (tvto.bufSX[11] == null || tvto.bufSX[11] == "")
                        {
                            // if no value in userEXTERNAL, set to userINTER + "/videos"
                            if (tvto.bufSX[10] != null && tvto.bufSX[10] != "")
                            {
                                tvto.bufSX[11] = tvto.bufSX[10] + "/videos";
                            }
                        }
                        // The memo columns are read inside their own try with an empty catch. Any
                        // exception there is swallowed, and the options already read are still
                        // returned with ok set.
                        try
                        {
                            string strInternm = "bufMemo1";
                            if (reader[strInternm] != null)
                            {
                                tvto.bufMemo1 = reader[strInternm].ToString();
                            }
                            else
                            {
                                tvto.bufMemo1 = null;
                            }
                            strInternm = "bufMemo2";
                            if (reader[strInternm] != null)
                            {
                                tvto.bufMemo2 = reader[strInternm].ToString();
                            }
                            else
                            {
                                tvto.bufMemo2 = null;
                            }
                        }
                        catch
                        {
                        }
                        // Marks in the shared ok field that a row was found; the method does not
                        // clear ok on its other paths.
                        ok = 1;
                    }
                    // close the reader
                    reader.Close();
                    reader.Dispose();
                }
            }
            catch (Exception e)
            {
                // Any exception from opening, querying or reading lands here. tvto keeps whatever
                // it held, so a failure after the row was found can still return a partly filled
                // object.
                error = e.Message;	// DIRE
                TVT.AjouteDebug("chargeOptionsCE error=" + error.ToString());
            }
            finally
            {
                // The reader's CloseConnection may already have closed the connection, hence the
                // state check before Close. Dispose runs whenever the connection was created.
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open)
                        myConnection.Close();
                    myConnection.Dispose();
                }
            }
            if (TVT.traceDuration)
            {
                // Elapsed milliseconds since startT, logged only when TVT.traceDuration is set.
                // The span covers opening, querying and closing.
                int sqlDuration = (Environment.TickCount & Int32.MaxValue) - startT;
                TVT.AjouteDebug("chargeOptions: duration of SQL: " + sqlDuration.ToString() + "ms");
            }
            return tvto;
        }
        /// <summary>
        /// save the options of a company
        /// </summary>
        public void sauveOptionsCE(TVTOptionsEVW tvto, int company_ID)
        {
            error = null;
            SqlCeConnection myConnection=null;
            int startT = (Environment.TickCount & Int32.MaxValue);
            try
            {
                // The writable connection string is used because this method inserts and updates.
                myConnection = new SqlCeConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();

                    // test validity of record, if error restore record
                    string strSQL = "SELECT * FROM mainOptions WHERE ((mainOptions.company_ID)=" + company_ID + ");";
                    SqlCeCommand myCommand = new SqlCeCommand(strSQL);
                    myCommand.Connection = myConnection;
                    // No CloseConnection here: the same connection is still needed for the INSERT
                    // and the UPDATE that follow.
                    SqlCeDataReader reader = myCommand.ExecuteReader();
                    // The reader only probes whether a row exists, and a found row needs no
                    // action. When none is found, a row holding only company_ID is inserted so
                    // that the UPDATE below has a row to change.
                    if (reader.Read())
                    {
                    }
                    else
                    {
                        TVT.AjouteDebug("cannot find Options in mainOptions Table. ReCreate Options for this company");
                        strSQL = "INSERT INTO mainOptions([company_ID]) VALUES (";
                        strSQL = strSQL + "'" + company_ID + "');";
                        myCommand = new SqlCeCommand(strSQL);
                        myCommand.Connection = myConnection;
                        myCommand.ExecuteNonQuery();
                        myCommand.Dispose();
                    }
                    reader.Close();
                    reader.Dispose();


                    // The UPDATE mixes two styles. bufVX values are written as literals into the
                    // SQL text, while tvtoolsLocalDir, every bufSX and both memos use ? markers.
                    // The markers are filled by position, so the Parameters.Add calls below must
                    // follow the marker order exactly: tvtoolsLocalDir, bufSX1..bufSXn, bufMemo1,
                    // bufMemo2.
                    strSQL = "UPDATE mainOptions SET ";

                    // local directory on disk for allowing tvtools to re-read the DB
                    strSQL += "tvtoolsLocalDir=?,";

                    // put users intern/extern options into optionsArray part
                    // ------------------
                    int j = 0;
                    for (j = 0; j < tvto.optionsNumber; j++)
                    {
                        // Example: slot 0 holding 5 appends  mainOptions.[bufVX1]='5', to the
                        // text.
                        strSQL += " mainOptions.[bufVX" + (j + 1) + "]='" + tvto.bufVX[j] + "',";
                    }
                    for (j = 0; j < tvto.optionsNumber; j++)
                    {
                        strSQL += " mainOptions.[bufSX" + (j + 1) + "]=?,";
                    }
                    // The trailing comma left by the last loop is followed directly by the memo
                    // assignments, which keeps the SET list well formed. The WHERE clause limits
                    // the update to company_ID.
                    strSQL += " mainOptions.[bufMemo1]=?,mainOptions.[bufMemo2]=? WHERE ((mainOptions.company_ID)=" + company_ID + ");";
                    myCommand = new SqlCeCommand(strSQL);

                    // local directory on disk for allowing tvtools to re-read the DB
                    myCommand.Parameters.Add("@tvtoolsLocalDir", SqlDbType.NVarChar, 255).Value = (tvto.tvtoolsLocalDir);


                    // put users intern/extern options into optionsArray part
                    // ------------------
                    j = 0;
                    for (j = 0; j < tvto.optionsNumber; j++)
                    {
                        string strInternm = "@bufSX" + (j + 1);
                        // A null option is stored as an empty string, so a later load returns ""
                        // rather than null for that slot.
                        if (tvto.bufSX[j] == null)
                            myCommand.Parameters.Add(strInternm, SqlDbType.NVarChar, 255).Value = "";
                        else
                            myCommand.Parameters.Add(strInternm, SqlDbType.NVarChar, 255).Value = (tvto.bufSX[j]);
                    }
                    // Null or empty memos are sent as an empty NVarChar(255). Non-empty memos go
                    // as NText with size (length+1)*2; for example, a 10-character memo is
                    // declared with size 22.
                    if (tvto.bufMemo1 == null || tvto.bufMemo1 == "")
                    {
                        myCommand.Parameters.Add("@bufMemo1", SqlDbType.NVarChar, 255).Value = ("");
                    }
                    else
                    {
                        int length = tvto.bufMemo1.Length;
                        length++;
                        myCommand.Parameters.Add("@bufMemo1", SqlDbType.NText, length * 2).Value = (tvto.bufMemo1);
                    }

                    if (tvto.bufMemo2 == null || tvto.bufMemo2 == "")
                    {
                        myCommand.Parameters.Add("@bufMemo2", SqlDbType.NVarChar, 255).Value = ("");
                    }
                    else
                    {
                        int length = tvto.bufMemo2.Length;
                        length++;
                        myCommand.Parameters.Add("@bufMemo2", SqlDbType.NText, length * 2).Value = (tvto.bufMemo2);
                    }

                    myCommand.Connection = myConnection;
                    myCommand.ExecuteNonQuery();
                    myCommand.Dispose();
                }
            }
            catch (Exception e)
            {
                error = e.Message;	// DIRE
                TVT.AjouteDebug("sauveOptionsCE error=" + error.ToString());
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open)
                        myConnection.Close();
                    myConnection.Dispose();
                }
            }
            if (TVT.traceDuration)
            {
                int sqlDuration = (Environment.TickCount & Int32.MaxValue) - startT;
                TVT.AjouteDebug("sauveOptions: duration of SQL: " + sqlDuration.ToString() + "ms");
            }



        }
        // users options
        // ---------------------------

        public TVTUserOptions chargeUserOptionsCE(int userNum)
        {

            // Loads the usersOptions row for userNum the same way chargeOptionsCE loads company
            // options, but without tvtoolsLocalDir and without the slot 11 default. Returns null
            // when no row matches or the query fails before the object is created.
            TVTUserOptions tvto = null;
            error = null;
            SqlCeConnection myConnection=null;
            int startT = (Environment.TickCount & Int32.MaxValue);
            try
            {

                myConnection = new SqlCeConnection(myConnectionStringRead);

                if (myConnection != null)
                {
                    myConnection.Open();
                    string strSQL = "SELECT * FROM usersOptions WHERE ((usersOptions.userNum)=" + userNum + ");";
                    SqlCeCommand myCommand = new SqlCeCommand(strSQL);
                    myCommand.Connection = myConnection;
                    SqlCeDataReader reader = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
                    if (reader.Read())
                    {
                        tvto = new TVTUserOptions();
                        // read user options

                        int j = 0;
                        // Slot j reads columns bufSX(j+1) and bufVX(j+1), so usersOptions needs as
                        // many numbered pairs as TVTUserOptions.optionsNumber.
                        for (j = 0; j < tvto.optionsNumber; j++)
                        {
                            string strInternm = "bufSX" + (j + 1);
                            if (reader[strInternm] != null)
                            {
                                tvto.bufSX[j] = reader[strInternm].ToString();
                            }
                            else
                            {
                                tvto.bufSX[j] = null;
                            }
                            strInternm = "bufVX" + (j + 1);
                            if (reader[strInternm] != null)
                            {
                                string strInternm2 = reader[strInternm].ToString();
                                tvto.bufVX[j] = myIntParse(strInternm2);
                            }
                            else
                            {
                                tvto.bufVX[j] = 0;
                            }
                        }
                        // As in the company load, memo failures are swallowed and do not undo the
                        // bufSX/bufVX values already read.
                        try
                        {
                            string strInternm = "bufMemo1";
                            if (reader[strInternm] != null)
                            {
                                tvto.bufMemo1 = reader[strInternm].ToString();
                            }
                            else
                            {
                                tvto.bufMemo1 = null;
                            }
                            strInternm = "bufMemo2";
                            if (reader[strInternm] != null)
                            {
                                tvto.bufMemo2 = reader[strInternm].ToString();
                            }
                            else
                            {
                                tvto.bufMemo2 = null;
                            }
                        }
                        catch
                        {
                        }
                        // This is the same ok field the company load sets, so a success in either
                        // one sets it.
                        ok = 1;
                    }
                    // close the reader
                    reader.Close();
                    reader.Dispose();
                }
            }
            catch (Exception e)
            {
                // A failure after tvto was created returns it partly filled; a failure before that
                // returns null.
                error = e.Message;	// DIRE
                TVT.AjouteDebug("chargeUserOptionsCE error=" + error.ToString());
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open)
                        myConnection.Close();
                    myConnection.Dispose();
                }
            }
            if (TVT.traceDuration)
            {
                int sqlDuration = (Environment.TickCount & Int32.MaxValue) - startT;
                TVT.AjouteDebug("chargeUserOptions: duration of SQL: " + sqlDuration.ToString() + "ms");
            }
            return tvto;
        }



        /// <summary>
        /// save the options of a user
        /// </summary>
        public void sauveUserOptionsCE(TVTUserOptions tvto, int userNum, int BDDID)
        {
            // Saves tvto into the usersOptions row of userNum, inserting a bare row first when
            // none exists. It then stamps exitDate in the Journal rows whose IDMachine equals
            // BDDID. All statements run on one writable connection, and the first exception stops
            // the rest, so a failed options update also skips the Journal stamp.
            error = null;
            SqlCeConnection myConnection=null;
            int startT = (Environment.TickCount & Int32.MaxValue);
            try
            {
                myConnection = new SqlCeConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();

                    string strSQL = "SELECT * FROM usersOptions WHERE ((usersOptions.userNum)=" + userNum + ");";
                    SqlCeCommand myCommand = new SqlCeCommand(strSQL);
                    myCommand.Connection = myConnection;
                    SqlCeDataReader reader = myCommand.ExecuteReader();
                    // excepSup records whether a row exists. The reader is closed before any
                    // INSERT so the connection is free for the next command.
                    int excepSup = 0;
                    if (reader.Read())
                    {
                        excepSup = 1;
                    }
                    reader.Close();
                    reader.Dispose();
                    // test validity of record, if error restore record
                    if (excepSup == 0)
                    {
                        strSQL = "INSERT INTO usersOptions([userNum]) VALUES (";
                        strSQL = strSQL + "'" + userNum + "');";
                        myCommand = new SqlCeCommand(strSQL);
                        myCommand.Connection = myConnection;
                        myCommand.ExecuteNonQuery();
                        myCommand.Dispose();
                    }

                    // No space is needed after SET because every appended fragment starts with
                    // one. The ? markers here are only the bufSX columns and the two memos,
                    // interleaved with literal bufVX values. Parameters are therefore added as
                    // bufSX1..bufSXn and then bufMemo1, bufMemo2, to match that order.
                    strSQL = "UPDATE usersOptions SET";

                    for (int j = 0; j < tvto.optionsNumber; j++)
                    {
                        strSQL += " usersOptions.[bufSX" + (j + 1) + "]=?,";
                        // Example: with optionsNumber 2 and bufVX values 7 and 0, the loop yields
                        // [bufSX1]=?, [bufVX1]='7', [bufSX2]=?, [bufVX2]='0', in that order.
                        strSQL += " usersOptions.[bufVX" + (j + 1) + "]='" + tvto.bufVX[j] + "',";
                    }
                    // put users intern/extern options into optionsArray part
                    // ------------------
                    strSQL += " usersOptions.[bufMemo1]=?,usersOptions.[bufMemo2]=? WHERE ((usersOptions.userNum)=" + userNum + ");";
                    myCommand = new SqlCeCommand(strSQL);
                    int j2 = 0;
                    for (j2 = 0; j2 < tvto.optionsNumber; j2++)
                    {
                        string strInternm = "@bufSX" + (j2 + 1);
                        // Null options are stored as empty strings.
                        if (tvto.bufSX[j2] == null)
                            myCommand.Parameters.Add(strInternm, SqlDbType.NVarChar, 255).Value = "";
                        else
                            myCommand.Parameters.Add(strInternm, SqlDbType.NVarChar, 255).Value = (tvto.bufSX[j2]);
                    }
                    // Memos follow the same sizing rule as in sauveOptionsCE: empty goes as
                    // NVarChar(255), non-empty as NText sized (length+1)*2.
                    if (tvto.bufMemo1 == null || tvto.bufMemo1 == "")
                    {
                        myCommand.Parameters.Add("@bufMemo1", SqlDbType.NVarChar, 255).Value = ("");
                    }
                    else
                    {
                        int length = tvto.bufMemo1.Length;
                        length++;
                        myCommand.Parameters.Add("@bufMemo1", SqlDbType.NText, length * 2).Value = (tvto.bufMemo1);
                    }

                    if (tvto.bufMemo2 == null || tvto.bufMemo2 == "")
                    {
                        myCommand.Parameters.Add("@bufMemo2", SqlDbType.NVarChar, 255).Value = ("");
                    }
                    else
                    {
                        int length = tvto.bufMemo2.Length;
                        length++;
                        myCommand.Parameters.Add("@bufMemo2", SqlDbType.NText, length * 2).Value = (tvto.bufMemo2);
                    }
                    myCommand.Connection = myConnection;
                    myCommand.ExecuteNonQuery();
                    myCommand.Dispose();

                    // mise a jours de la date et heure dans BDD de connexion (pour savoir si toujours vivant)
                    // -----------------------------------------------------------+------------------------
                    string strDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

                    // mis a jour du journal
                    // -------------
                    strSQL = "UPDATE Journal SET";
                    // The local time is embedded as a quoted yyyy-MM-dd HH:mm:ss literal. Every
                    // Journal row with this IDMachine is updated, and no row is inserted when none
                    // matches.
                    strSQL += " Journal.[exitDate]='" + strDate + "'";
                    strSQL += " WHERE ((Journal.IDMachine)=" + BDDID.ToString() + ");";
                    myCommand = new SqlCeCommand(strSQL);
                    myCommand.Connection = myConnection;
                    myCommand.ExecuteNonQuery();
                    myCommand.Dispose();
                }
            }
            catch (Exception e)
            {
                error = e.Message;	// DIRE
                TVT.AjouteDebug("sauveUserOptionsCE error= " + error.ToString());
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open)
                        myConnection.Close();
                    myConnection.Dispose();
                }
            }
            if (TVT.traceDuration)
            {
                int sqlDuration = (Environment.TickCount & Int32.MaxValue) - startT;
                TVT.AjouteDebug("sauveUserOptions: duration of SQL: " + sqlDuration.ToString() + "ms");
            }


        }

        //////////////////////////////
        /// Schedules
        //////////////////////

        /// <summary>
        /// cherche les programmes Créé à partir d'une date précise
        /// </summary>
        public List<Schedule> chercheSemaineCE(DateTime debutJournee, int levelID, int dayNumber, int mode)
        {
            // Builds a list of schedules for dayNumber consecutive days at levelID, reusing one
            // open read connection for every lookup. Mode 0 walks calendar days from debutJournee,
            // mode 1 uses the single schedule stored at 1900-01-01, and mode 2 walks the fixed
            // dates 1900-02-01 to 1900-02-07; any other mode returns an empty list. In modes 0 and
            // 2, days with no schedule get a null entry. A schedule seen again is marked with
            // STypeTrouve 4 and TrouveCompteurS instead of having its elements read again.
            SqlCeConnection myConnection = null;
            int startT = (Environment.TickCount & Int32.MaxValue);
            // Created before the try, so a failure part-way returns the entries gathered so far
            // rather than null.
            List<Schedule> scheduleCollection = new List<Schedule>();
            try
            {
                myConnection = new SqlCeConnection(myConnectionStringRead);
                if (myConnection != null)
                {
                    myConnection.Open();
                    switch (mode)
                    {
                        case 0:
                            for (int i = 0; i < dayNumber; i++)
                            {
                                // Day i starts at debutJournee plus i days in ticks: 86400 seconds
                                // times 10,000,000 ticks per second. With i = 2 this adds
                                // 1,728,000,000,000 ticks, and the time of day of debutJournee is
                                // kept.
                                long newDTicks = debutJournee.Ticks;
                                newDTicks += i * 86400L * 10000000L;
                                DateTime curDate = new DateTime(newDTicks);
                                // DayOfWeek counts Sunday as 0. This remaps to Monday 0 through
                                // Sunday 6, so Sunday gives 6 and Wednesday (3) gives 2, which is
                                // the form trouveScheduleCE expects for numeroJour.
                                int numeroJour = ((int)curDate.DayOfWeek);
                                if (numeroJour == 0)
                                    numeroJour = 6;
                                else
                                    numeroJour--;



                                // trouveScheduleCE tries the exact date, then the weekday rule,
                                // then the general rule, and returns null when none applies.
                                Schedule curSchedule = trouveScheduleCE(ref myConnection, curDate, numeroJour, levelID);
                                if (curSchedule != null)
                                {
                                    int trouve = 0;
                                    // Checks CompteurS against every earlier non-null entry, and
                                    // the first match wins. Example: if days 0 and 3 resolve to
                                    // the same schedule, day 3 gets TrouveCompteurS 0 and
                                    // STypeTrouve 4. That overwrites the 1, 2 or 3 that
                                    // trouveScheduleCE had set.
                                    if (scheduleCollection.Count > 0)
                                    {
                                        for (int i2 = 0; i2 < scheduleCollection.Count; i2++)
                                        {
                                            if (scheduleCollection[i2] != null)
                                            {
                                                if (curSchedule.CompteurS == scheduleCollection[i2].CompteurS)
                                                {
                                                    curSchedule.STypeTrouve = 4;
                                                    curSchedule.TrouveCompteurS = i2;
                                                    trouve = 1;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    if (trouve == 0)
                                    {
                                        // Only the first occurrence has its elements loaded; the
                                        // element data of a repeat lives on the entry at its
                                        // TrouveCompteurS.
                                        readAllSElementOfScheduleCE(ref myConnection, curSchedule);
                                    }
                                    scheduleCollection.Add(curSchedule);
                                }
                                else
                                {
                                    // A null entry keeps list positions aligned with day offsets,
                                    // so entry i belongs to day i.
                                    scheduleCollection.Add(null);
                                }
                            }
                            break;
                        case 1:
                            // numeroJour -2 makes trouveScheduleCE skip its weekday step. Only an
                            // exact 1900-01-01 row, or an SType 1 row dated on or before it, can
                            // match.
                            DateTime curDatex = new DateTime(1900, 1, 1);
                            Schedule curScheduleX = trouveScheduleCE(ref myConnection, curDatex, -2, levelID);
                            if (curScheduleX != null)
                            {
                                readAllSElementOfScheduleCE(ref myConnection, curScheduleX);
                                scheduleCollection.Add(curScheduleX);
                                // Days after the first receive copies from copySchedule, each
                                // marked as a repeat of index 0. When nothing is found, a single
                                // null is added whatever dayNumber is, so the list then has one
                                // entry.
                                if (dayNumber > 1)
                                {
                                    for (int i = 1; i < dayNumber; i++)
                                    {
                                        Schedule copySc = curScheduleX.copySchedule();
                                        copySc.STypeTrouve = 4;
                                        copySc.TrouveCompteurS = 0;
                                        scheduleCollection.Add(copySc);
                                    }
                                }


                            }
                            else
                            {
                                scheduleCollection.Add(null);
                            }
                            break;
                        case 2:

                            int startingIndex = 0;
                            // Maps a fixed date to its starting slot: 1900-02-01 gives 0, up to
                            // 1900-02-07, which gives 6. Any other debutJournee starts at slot 0.
                            if (debutJournee == new DateTime(1900, 2, 1)) startingIndex = 0;
                            if (debutJournee == new DateTime(1900, 2, 2)) startingIndex = 1;
                            if (debutJournee == new DateTime(1900, 2, 3)) startingIndex = 2;
                            if (debutJournee == new DateTime(1900, 2, 4)) startingIndex = 3;
                            if (debutJournee == new DateTime(1900, 2, 5)) startingIndex = 4;
                            if (debutJournee == new DateTime(1900, 2, 6)) startingIndex = 5;
                            if (debutJournee == new DateTime(1900, 2, 7)) startingIndex = 6;
                            for (int i = 0; i < dayNumber; i++)
                            {
                                // The slot wraps every seven days. Example: starting at 1900-02-05
                                // (slot 4) with dayNumber 4 gives slots 4, 5, 6 and 0, i.e. dates
                                // 1900-02-05, 06, 07 and 01.
                                int index = (startingIndex + i) % 7;
                                DateTime curDatey = new DateTime(1900, 2, index + 1);
                                // -2 again disables the weekday step. Each fixed date either
                                // matches its own row or falls back to an SType 1 row dated on or
                                // before it.
                                Schedule curSchedule = trouveScheduleCE(ref myConnection, curDatey, -2, levelID);
                                if (curSchedule != null)
                                {
                                    int trouve = 0;
                                    if (scheduleCollection.Count > 0)
                                    {
                                        for (int i2 = 0; i2 < scheduleCollection.Count; i2++)
                                        {
                                            if (scheduleCollection[i2] != null)
                                            {
                                                if (curSchedule.CompteurS == scheduleCollection[i2].CompteurS)
                                                {
                                                    curSchedule.STypeTrouve = 4;
                                                    curSchedule.TrouveCompteurS = i2;
                                                    trouve = 1;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    if (trouve == 0)
                                    {
                                        readAllSElementOfScheduleCE(ref myConnection, curSchedule);
                                    }
                                    scheduleCollection.Add(curSchedule);
                                }
                                else
                                {
                                    scheduleCollection.Add(null);
                                }
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;	// DIRE
                // The error is logged, and the list built up to the failing day is returned.
                TVT.AjouteDebug("dans ChercheSemaine Error:" + error);
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open)
                        myConnection.Close();
                    myConnection.Dispose();
                }
            }
            if (TVT.traceDuration)
            {
                int sqlDuration = (Environment.TickCount & Int32.MaxValue) - startT;
                TVT.AjouteDebug("chercheSemaine: duration of SQL: " + sqlDuration.ToString() + "ms");
            }
            return scheduleCollection;


        }



        /// <summary>
        /// modifie a Schedule
        /// </summary>
        public void modifieScheduleDemoCE(int id)
        {
            // Moves the schedule whose CompteurS equals id onto today's fixed date by rewriting
            // its SDay. Today's weekday, Monday 1 to Sunday 7, maps onto 1900-02-01 to 1900-02-07,
            // the same dates chercheSemaineCE mode 2 reads. On a Tuesday, for example, SDay
            // becomes 1900-02-02.
            SqlCeConnection myConnection = null;
            int startT = (Environment.TickCount & Int32.MaxValue);
            try
            {

                myConnection = new SqlCeConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();
                    string strSQL;
                    SqlCeCommand myCommand;
                    DateTime todaysDate = DateTime.Now;
                    int todaysIndex = ((int)todaysDate.DayOfWeek);
                    // Sunday is 0 in DayOfWeek; moving it to 7 keeps the day of month within 1 to
                    // 7, since February has no day 0.
                    if (todaysIndex == 0)
                        todaysIndex = 7;

                    DateTime CurDate = new DateTime(1900, 2, todaysIndex);
                    string strDate = CurDate.ToString("yyyy-MM-dd");




                    strSQL = "UPDATE Schedules SET";

                    strSQL += " Schedules.[SDay]='" + strDate + "'";
                    strSQL += " WHERE ((Schedules.CompteurS)=" + id.ToString() + ");";
                    myCommand = new SqlCeCommand(strSQL);
                    myCommand.Connection = myConnection;
                    // When id matches no row, nothing changes and no error is raised.
                    myCommand.ExecuteNonQuery();
                    myCommand.Dispose();


                }
            }
            catch (Exception ex)
            {
                error = ex.Message;	// DIRE
                TVT.AjouteDebug("modifieScheduleDemo:" + error);
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open)
                        myConnection.Close();
                    myConnection.Dispose();
                }
            }
            if (TVT.traceDuration)
            {
                int sqlDuration = (Environment.TickCount & Int32.MaxValue) - startT;
                TVT.AjouteDebug("modifieScheduleDemo: duration of SQL: " + sqlDuration.ToString() + "ms");
            }


        }




        /// <summary>
        /// Returns the CompteurS of a schedule dated exactly date1 at levelID, or 0 when none
        /// exists or the lookup fails. date1.Date drops the time, so a call at any time of that day
        /// matches a midnight SDay. With mustDelete set and a match found, the read connection is
        /// swapped for a writable one to run detruitScheduleCE. The found id is still returned even
        /// if the delete throws.
        /// </summary>
        public int trouveSiScheduleExisteCE(DateTime date1, int levelID, bool mustDelete)
        {
            int sid = 0;
            SqlCeConnection myConnection = null;
            try
            {

                myConnection = new SqlCeConnection(myConnectionStringRead);
                if (myConnection != null)
                {
                    myConnection.Open();
                    string strSQL;


                    strSQL = "SELECT TOP 1 Schedules.* FROM Schedules WHERE (((Schedules.SDay)=@SDay) AND ((Schedules.SLevel)=" + levelID.ToString() + ") );";
                    SqlCeCommand myCommand = new SqlCeCommand(strSQL);
                    myCommand.Parameters.Add("@SDay", SqlDbType.DateTime).Value = date1.Date;
                    myCommand.Connection = myConnection;
                    SqlCeDataReader reader = myCommand.ExecuteReader();
                    if (reader.Read())
                    {
                        Schedule search = readScheduleCE(reader);
                        if (search != null)
                        {
                            sid = search.CompteurS;
                        }
                    }


                    reader.Close();
                    reader.Dispose();
                    // The reader is closed first. The delete needs myConnectionString, so the read
                    // connection is released and myConnection is replaced, and the finally block
                    // then closes whichever connection is current.
                    if (mustDelete == true && sid != 0)
                    {
                        if (myConnection.State == ConnectionState.Open)
                            myConnection.Close();
                        myConnection.Dispose();

                        myConnection = new SqlCeConnection(myConnectionString);
                        if (myConnection != null)
                        {
                            myConnection.Open();
                            detruitScheduleCE(ref myConnection, sid);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;	// DIRE
                TVT.AjouteDebug("trouveSiScheduleExisteCE error=" + error.ToString());
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open)
                        myConnection.Close();
                    myConnection.Dispose();
                }
            }
            return sid;
        }


        /// <summary>
        /// Resolves curDate and levelID to one schedule on the caller's open connection, which it
        /// neither opens nor closes. Step 1 takes a row dated exactly curDate; a non-zero
        /// SDefaultSchedule swaps in the row it points to, with STypeTrouve 1 and the pointing
        /// row's id in TrouveCompteurS. Step 2, skipped when numeroJour is -2, takes the latest row
        /// of SType 2+numeroJour dated on or before curDate (STypeTrouve 2). Step 3 does the same
        /// for SType 1 (STypeTrouve 3). An exception sets error.
        /// </summary>
        public Schedule trouveScheduleCE(ref SqlCeConnection myConnection, DateTime curDate, int numeroJour, int levelID)
        {
            Schedule curSchedule = null;
            string strSQL;
            try
            {

                string strDate = curDate.ToString("yyyy-MM-dd");
                // date specifiee
                if (curSchedule == null)
                {
                    strSQL = "SELECT TOP 1 Schedules.* FROM Schedules WHERE (((Schedules.SDay)='" + strDate + "') AND ((Schedules.SLevel)=" + levelID.ToString() + ") ) ORDER BY Schedules.SDay DESC;";
                    SqlCeCommand myCommand = new SqlCeCommand(strSQL);
                    myCommand.Connection = myConnection;
                    SqlCeDataReader reader = myCommand.ExecuteReader();
                    if (reader.Read())
                    {
                        curSchedule = readScheduleCE(reader);
                    }
                    reader.Close();
                    reader.Dispose();
                    if (curSchedule != null)
                    {
                        if (curSchedule.SDefaultSchedule != 0)
                        {
                            // si le schedule trouvé pointe vers un schedule par defaut
                            // on remplace schedule trouvé avec ce dernier

                            int compteurS = curSchedule.CompteurS;

                            // Only one level of redirection is followed; the target row's own
                            // SDefaultSchedule is not looked at.
                            strSQL = "SELECT Schedules.* FROM Schedules WHERE (((Schedules.CompteurS)=" + curSchedule.SDefaultSchedule.ToString() + "));";
                            myCommand = new SqlCeCommand(strSQL);
                            myCommand.Connection = myConnection;
                            reader = myCommand.ExecuteReader();
                            if (reader.Read())
                            {
                                curSchedule = readScheduleCE(reader);
                                curSchedule.STypeTrouve = 1;
                                curSchedule.TrouveCompteurS = compteurS;
                            }
                            else
                            {
                                // A pointer to a missing row sets error and clears curSchedule, so
                                // the weekday and general steps below still run.
                                error = "DB ERROR (trouveScheduleCourant): cannot find schedule id:" + curSchedule.SDefaultSchedule.ToString();
                                curSchedule = null;
                            }
                            reader.Close();
                            reader.Dispose();
                        }
                    }
                }
                // jours de la semaine
                if (curSchedule == null && numeroJour != -2)
                {
                    // numeroJour runs from Monday 0 to Sunday 6, so SType runs from 2 for Monday
                    // to 8 for Sunday. SType 1 is the general rule used in the last step.
                    int sType = 2 + numeroJour;

                    strSQL = "SELECT TOP 1 Schedules.* FROM Schedules WHERE (((Schedules.SDay)<='" + strDate + "') AND ((Schedules.SType)=" + sType.ToString() + ")  AND ((Schedules.SLevel)=" + levelID.ToString() + "))ORDER BY Schedules.SDay DESC;";
                    SqlCeCommand myCommand = new SqlCeCommand(strSQL);
                    myCommand.Connection = myConnection;
                    SqlCeDataReader reader = myCommand.ExecuteReader();
                    if (reader.Read())
                    {
                        curSchedule = readScheduleCE(reader);
                        if (curSchedule != null)
                        {
                            curSchedule.STypeTrouve = 2;
                            // An SDValid of 1901-01-01 means no end date. Any other SDValid
                            // earlier than curDate retires the row, and older rows of the same
                            // SType are not tried; the search moves on to the SType 1 step.
                            // Example: SDValid on the 10th and curDate on the 12th discards the
                            // row.
                            DateTime valid1 = new DateTime(1901, 1, 1);
                            if (curSchedule.SDValid != valid1)
                            {
                                // ce SPL est deprecie
                                if (curSchedule.SDValid < curDate)
                                {
                                    curSchedule = null;
                                }
                            }
                        }
                    }
                    reader.Close();
                    reader.Dispose();

                }
                if (curSchedule == null)
                {
                    strSQL = "SELECT TOP 1 Schedules.* FROM Schedules WHERE (((Schedules.SDay)<='" + strDate + "') AND ((Schedules.SType)=1)  AND ((Schedules.SLevel)=" + levelID.ToString() + "))ORDER BY Schedules.SDay DESC;";
                    SqlCeCommand myCommand = new SqlCeCommand(strSQL);
                    myCommand.Connection = myConnection;
                    SqlCeDataReader reader = myCommand.ExecuteReader();
                    if (reader.Read())
                    {
                        curSchedule = readScheduleCE(reader);
                        if (curSchedule != null)
                        {
                            curSchedule.STypeTrouve = 3;
                            // Same expiry rule as the weekday step; an expired SType 1 row leaves
                            // the result null.
                            DateTime valid1 = new DateTime(1901, 1, 1);
                            if (curSchedule.SDValid != valid1)
                            {
                                // ce SPL est deprecie
                                if (curSchedule.SDValid < curDate)
                                {
                                    curSchedule = null;
                                }
                            }
                        }
                    }
                    reader.Close();
                    reader.Dispose();
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;	// DIRE
                TVT.AjouteDebug("trouveScheduleCE error=" + error.ToString());
            }
            return curSchedule;
        }



        /// <summary>
        /// Sets the encoded column of the MediaItems row whose compteur matches to level, on a
        /// writable connection. It leaves error untouched and logs no duration; a failure is only
        /// passed to TVT.AjouteDebug.
        /// </summary>
        public void updateMediaItemsEncodedCE(int compteur, int level)
        {
            SqlCeConnection myConnection = null;
            int startT = (Environment.TickCount & Int32.MaxValue);
            try
            {

                myConnection = new SqlCeConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();
                    string strSQL;


                    // mis a jour de MediaItems  (level)
                    // --------------
                    strSQL = "UPDATE MediaItems SET";
                    strSQL += " MediaItems.[encoded]='" + level + "'";
                    strSQL += " WHERE ((MediaItems.[compteur])=" + compteur + ");";
                    SqlCeCommand myCommand = new SqlCeCommand(strSQL);
                    myCommand.Connection = myConnection;
                    myCommand.ExecuteNonQuery();
                    myCommand.Dispose();

                }
            }
            catch (Exception ex)
            {
                TVT.AjouteDebug("updateMediaItemsEncodedCE error: " + ex.Message);
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open)
                        myConnection.Close();
                    myConnection.Dispose();
                }
            }
        }







    }
}

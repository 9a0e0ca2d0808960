/*
 * Reads and writes room event rows in three SQL Server tables: RoomEvents, RoomTVToolsEvents and
 * RoomTVToolsEventsRecur. Each method opens its own connection, runs its command and then closes
 * and disposes the connection in a finally block. Writes use myConnectionString and reads use
 * myConnectionStringRead. Exceptions never reach the caller: the message goes into the shared
 * error field, and most methods also log it through AjouteDebugSQL, so callers must inspect error
 * to tell a failure from an empty result. Inserts read the new identity back into the object's
 * compteur. Reads map columns by ordinal position from SELECT *, so each table's column order has
 * to match the index used for each property.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;


namespace QuaviZo.sources
{
    public partial class TVToolsLocalDatabase 
    {
        /// <summary>
        ///  TVTRoomEvent
        /// </summary>
        public void TVTRoomEventAddSQL(TVTRoomEventBDD user)
        {
            // Declared outside the try so the finally block can still close and dispose it when
            // the constructor, Open or the query throws.
            SqlConnection myConnection = null;
            //1. create a connection to your SQL database's System.Data.SqlClient.
            try
            {
                // Uses the writable connection string; the read methods below use
                // myConnectionStringRead instead.
                myConnection = new SqlConnection(myConnectionString);

                if (myConnection != null)
                {
                    //2. Open the SQL Connection:
                    myConnection.Open();

                    //3. Pass the connection to a command object
                    //4. Use the command to make the query.
                    string myQuery = "INSERT INTO RoomEvents([bookingId],[siteId],[roomId],[eventId],[status],[author],[authorId],[StartDate],[EndDate],[CreatedDate],[lastModifiedDate],[lastModifiedBy],[lastModifiedId],[siteName],[roomName],[Param1],[Param2],[Param3],[Param4],[Param5]) VALUES (" +
                    "'" + user.bookingId + "'," +
                    "'" + user.siteId + "'," +
                    "'" + user.roomId + "'," +
                    "@eventId," +
                    "'" + user.status + "'," +
                    "@author," +
                    "'" + user.authorId + "'," +
                    "@StartDate," +
                    "@EndDate," +
                    "@CreatedDate," +
                    "@lastModifiedDate," +
                    "@lastModifiedBy," +
                    "'" + user.lastModifiedId + "'," +
                    "@siteName," +
                    "@roomName," +
                    "@Param1," +
                    "@Param2," +
                    "@Param3," +
                    "@Param4," +
                    "@Param5);";
                    // Pour eviter les SQL Injection
                    SqlCommand myCommand = new SqlCommand(myQuery);
                    // The string fields from here down are bound as typed parameters, while the
                    // integer identifiers above are written into the SQL text as quoted literals.
                    // If one of these properties is a C# null, ADO.NET treats the parameter as not
                    // supplied and the execute throws, so no row is written and the catch records
                    // the message.
                    myCommand.Parameters.Add("@eventId", System.Data.SqlDbType.NVarChar, 4000).Value = user.eventId;
                    myCommand.Parameters.Add("@author", System.Data.SqlDbType.NVarChar, 512).Value = user.author;
                    // The four dates are sent as SQL datetime values. CreatedDate comes from the
                    // object here, unlike TVTRoomTVToolsEventAddSQL, which stamps the current UTC
                    // time.
                    myCommand.Parameters.Add("@StartDate", System.Data.SqlDbType.DateTime).Value = user.StartDate;
                    myCommand.Parameters.Add("@EndDate", System.Data.SqlDbType.DateTime).Value = user.EndDate;
                    myCommand.Parameters.Add("@CreatedDate", System.Data.SqlDbType.DateTime).Value = user.CreatedDate;
                    myCommand.Parameters.Add("@lastModifiedDate", System.Data.SqlDbType.DateTime).Value = user.lastModifiedDate;
                    myCommand.Parameters.Add("@lastModifiedBy", System.Data.SqlDbType.NVarChar, 512).Value = user.lastModifiedBy;
                    myCommand.Parameters.Add("@Param1", System.Data.SqlDbType.NVarChar, 4000).Value = user.Param1;
                    myCommand.Parameters.Add("@Param2", System.Data.SqlDbType.NVarChar, 4000).Value = user.Param2;
                    myCommand.Parameters.Add("@Param3", System.Data.SqlDbType.NVarChar, 4000).Value = user.Param3;
                    myCommand.Parameters.Add("@Param4", System.Data.SqlDbType.NVarChar, 4000).Value = user.Param4;
                    myCommand.Parameters.Add("@Param5", System.Data.SqlDbType.NVarChar, 4000).Value = user.Param5;
                    myCommand.Parameters.Add("@siteName", System.Data.SqlDbType.NVarChar, 512).Value = user.siteName;
                    myCommand.Parameters.Add("@roomName", System.Data.SqlDbType.NVarChar, 512).Value = user.roomName;

                    // The command is built without a connection and is attached only here, just
                    // before it runs.
                    myCommand.Connection = myConnection;
                    // Inserts one row; the affected row count is not used.
                    myCommand.ExecuteNonQuery();

                    // recupere compteur
                    myQuery = "Select @@Identity";
                    // Reuses the same command on the same open connection, so SELECT @@Identity
                    // runs in the same session as the insert. It therefore returns the identity
                    // value generated there.
                    myCommand.CommandText = myQuery;
                    // @@Identity comes back as a numeric value, and Convert.ToInt32 narrows it: a
                    // returned 42 sets compteur to 42. If it comes back as NULL, Convert.ToInt32
                    // on DBNull throws, the catch records the message, and compteur keeps its
                    // earlier value.
                    user.compteur = Convert.ToInt32(myCommand.ExecuteScalar());
                    myCommand.Dispose();

                }
            }
            catch (Exception e)
            {
                // The exception is swallowed and only its message is kept in the shared error
                // field. Nothing is logged here, unlike the other methods in this file.
                error = e.Message;
            }
            finally
            {
                // Runs on success and failure alike. It closes the connection only if Open
                // succeeded, and always disposes it.
                if (myConnection != null)
                {
                    //5. Close the connection
                    if (myConnection.State == ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }
        }

        /// <summary>
        ///  TVTRoomTVToolsEvent
        /// </summary>
        public List<TVTRoomTVToolsEventBDD> getTVTRoomTVToolsEventsSQL(int id, string eventId, int mode, DateTime dt, int nbreJour = 1)
        {

            // Created before the try, so the caller always gets a list, never null. It is empty
            // when nothing matched or the query failed before the first row, and partly filled if
            // reading fails midway.
            List<TVTRoomTVToolsEventBDD> list0 = new List<TVTRoomTVToolsEventBDD>();
            SqlConnection myConnection = null;
            //1. create a connection to your SQL database's System.Data.SqlClient.
            try
            {
                // Selects which parameters get bound below: 0 binds none, 1 binds @eventId, 2
                // binds the @maDate/@maDateEnd window.
                int i = 0;
                // Read-only connection string, kept separate from the one used for inserts,
                // updates and deletes.
                myConnection = new SqlConnection(myConnectionStringRead);// lecture seule

                if (myConnection != null)
                {
                    //2. Open the SQL Connection:
                    myConnection.Open();

                    //3. Pass the connection to a command object
                    //4. Use the command to make the query.
                    string myQuery = "";


                    // Chooses the WHERE clause from mode. Any mode outside 0 to 6 leaves myQuery
                    // empty, so ExecuteReader throws, the catch records it, and an empty list
                    // comes back.
                    switch (mode)
                    {
                        case 0: // compteur=id
                            // Modes 0, 1, 3 and 4 write the integer id straight into the SQL text;
                            // only mode 2 and the date bounds go through parameters.
                            myQuery = "SELECT * FROM RoomTVToolsEvents WHERE RoomTVToolsEvents.compteur=" + id + ";";
                            break;
                        case 1: // roomId=id
                            myQuery = "SELECT * FROM RoomTVToolsEvents WHERE RoomTVToolsEvents.roomId=" + id + ";";
                            break;
                        case 2: // eventId = eventId (string) 
                            // Mode 2 matches on the eventId string argument, bound as @eventId
                            // further down; the id argument is not used in this mode.
                            myQuery = "SELECT * FROM RoomTVToolsEvents WHERE (RoomTVToolsEvents.eventId=@eventId);";
                            i = 1;
                            break;
                        case 3: // bookingId = id
                            // Modes 3 and 4 build identical query text filtering on bookingId.
                            myQuery = "SELECT * FROM RoomTVToolsEvents WHERE RoomTVToolsEvents.bookingId=" + id + ";";
                            i = 1;
                            break;
                        case 4: // bookingId = id
                            myQuery = "SELECT * FROM RoomTVToolsEvents WHERE RoomTVToolsEvents.bookingId=" + id + ";";
                            i = 1;
                            break;
                        case 5: // batID = id
                            // Mode 5 keeps events that overlap the window [@maDate, @maDateEnd] in
                            // four ways: fully inside, starting before and ending after @maDate,
                            // starting before and ending after @maDateEnd, or spanning the whole
                            // window. With dt at 10:00 on day D and nbreJour 1, an event from
                            // 08:00 to 11:00 on D matches the second test. One ending exactly at
                            // 10:00 on D matches none, because touching edges are excluded.
                            myQuery = "SELECT * FROM RoomTVToolsEvents WHERE RoomTVToolsEvents.batId=" + id + "AND (" +
                                "(RoomTVToolsEvents.StartDate >= @maDate AND RoomTVToolsEvents.EndDate <= @maDateEnd) OR " +
                                "(RoomTVToolsEvents.StartDate < @maDate AND RoomTVToolsEvents.EndDate > @maDate) OR " +
                                "(RoomTVToolsEvents.StartDate < @maDateEnd AND RoomTVToolsEvents.EndDate > @maDateEnd) OR " +
                                "(RoomTVToolsEvents.StartDate < @maDate AND RoomTVToolsEvents.EndDate > @maDateEnd)" +
                                ");";
                            // Marks that the two date parameters must be bound before the query
                            // runs.
                            i = 2;
                            break;
                        case 6: // roomId = id
                            // Same overlap test as mode 5, but restricted by roomId instead of
                            // batId.
                            myQuery = "SELECT * FROM RoomTVToolsEvents WHERE RoomTVToolsEvents.roomId=" + id + "AND (" +
                               "(RoomTVToolsEvents.StartDate >= @maDate AND RoomTVToolsEvents.EndDate <= @maDateEnd) OR " +
                               "(RoomTVToolsEvents.StartDate < @maDate AND RoomTVToolsEvents.EndDate > @maDate) OR " +
                               "(RoomTVToolsEvents.StartDate < @maDateEnd AND RoomTVToolsEvents.EndDate > @maDateEnd) OR " +
                               "(RoomTVToolsEvents.StartDate < @maDate AND RoomTVToolsEvents.EndDate > @maDateEnd)" +
                               ");";
                            i = 2;
                            break;
                    }

                    // The command gets its connection separately from the constructor, as in the
                    // write methods.
                    SqlCommand myCommand = new SqlCommand(myQuery);
                    myCommand.Connection = myConnection;
                    // Binds @eventId when i is 1.
                    if (i == 1)
                    {
                        myCommand.Parameters.Add("@eventId", System.Data.SqlDbType.NVarChar, 4000).Value = eventId;
                    }
                    // Binds the date window when i is 2.
                    if (i == 2)
                    {
                        // The window starts exactly at dt, time of day included, not at midnight.
                        myCommand.Parameters.Add("@maDate", System.Data.SqlDbType.DateTime).Value = dt;
                        // The window end is dt plus nbreJour whole days: dt 10:00 on D with the
                        // default nbreJour of 1 gives 10:00 on D+1, and nbreJour 7 gives one week.
                        myCommand.Parameters.Add("@maDateEnd", System.Data.SqlDbType.DateTime).Value = dt.AddDays(nbreJour);
                    }
                    // Opens a forward-only reader on the open connection; rows are consumed one at
                    // a time in the loop.
                    SqlDataReader myReader = myCommand.ExecuteReader();

                    while (myReader.Read())
                    {
                        // A fresh object per row. A column that is NULL is skipped, so that
                        // property keeps whatever default the object's constructor gives it.
                        TVTRoomTVToolsEventBDD user1 = new TVTRoomTVToolsEventBDD();

                        //assign database values to current BDD object

                        // check no value
                        if (!myReader.IsDBNull(0)) user1.compteur = myReader.GetInt32(0);
                        // Ordinals follow the table's column order, from 0 (compteur) up to 40
                        // (doNotShow). Inserting or reordering a column in the table shifts every
                        // later index and breaks this mapping.
                        if (!myReader.IsDBNull(1)) user1.roomId = myReader.GetInt32(1);
                        // Each typed getter requires the column to have exactly that SQL type. A
                        // mismatch, such as a bigint read with GetInt32, throws; the catch then
                        // returns the rows already added.
                        if (!myReader.IsDBNull(2)) user1.eventId = myReader.GetString(2);
                        if (!myReader.IsDBNull(3)) user1.status = myReader.GetInt32(3);
                        if (!myReader.IsDBNull(4)) user1.author = myReader.GetString(4);
                        if (!myReader.IsDBNull(5)) user1.authorMail = myReader.GetString(5);
                        if (!myReader.IsDBNull(6)) user1.authorId = myReader.GetInt32(6);
                        if (!myReader.IsDBNull(7)) user1.StartDate = myReader.GetDateTime(7);
                        if (!myReader.IsDBNull(8)) user1.EndDate = myReader.GetDateTime(8);
                        if (!myReader.IsDBNull(9)) user1.CreatedDate = myReader.GetDateTime(9);
                        if (!myReader.IsDBNull(10)) user1.lastModifiedDate = myReader.GetDateTime(10);
                        if (!myReader.IsDBNull(11)) user1.lastModifiedBy = myReader.GetString(11);
                        if (!myReader.IsDBNull(12)) user1.lastModifiedId = myReader.GetInt32(12);

                        // Columns 13 to 17 hold the five free-form Param strings, in order.
                        if (!myReader.IsDBNull(13)) user1.Param1 = myReader.GetString(13);
                        if (!myReader.IsDBNull(14)) user1.Param2 = myReader.GetString(14);
                        if (!myReader.IsDBNull(15)) user1.Param3 = myReader.GetString(15);
                        if (!myReader.IsDBNull(16)) user1.Param4 = myReader.GetString(16);
                        if (!myReader.IsDBNull(17)) user1.Param5 = myReader.GetString(17);

                        // Text columns 18 to 27 follow in the same order as the INSERT column list
                        // in TVTRoomTVToolsEventAddSQL.
                        if (!myReader.IsDBNull(18)) user1.title = myReader.GetString(18);
                        if (!myReader.IsDBNull(19)) user1.description = myReader.GetString(19);
                        if (!myReader.IsDBNull(20)) user1.participants = myReader.GetString(20);

                        if (!myReader.IsDBNull(21)) user1.attachment1 = myReader.GetString(21);
                        if (!myReader.IsDBNull(22)) user1.attachment2 = myReader.GetString(22);
                        if (!myReader.IsDBNull(23)) user1.attachment3 = myReader.GetString(23);

                        if (!myReader.IsDBNull(24)) user1.colorID = myReader.GetString(24);
                        if (!myReader.IsDBNull(25)) user1.categories = myReader.GetString(25);
                        if (!myReader.IsDBNull(26)) user1.location = myReader.GetString(26);
                        if (!myReader.IsDBNull(27)) user1.alterName = myReader.GetString(27);

                        // Recurrence data: recurrenceType and recurringEventId are read as
                        // integers, recurrence and exception as strings.
                        if (!myReader.IsDBNull(28)) user1.recurrenceType = myReader.GetInt32(28);
                        if (!myReader.IsDBNull(29)) user1.recurrence = myReader.GetString(29);
                        if (!myReader.IsDBNull(30)) user1.exception = myReader.GetString(30);
                        if (!myReader.IsDBNull(31)) user1.recurringEventId = myReader.GetInt32(31);

                        // Columns 32 to 40: two strings, then seven integer flags and identifiers
                        // ending with doNotShow.
                        if (!myReader.IsDBNull(32)) user1.placeN = myReader.GetString(32);
                        if (!myReader.IsDBNull(33)) user1.placeT = myReader.GetString(33);
                        if (!myReader.IsDBNull(34)) user1.linked = myReader.GetInt32(34);
                        if (!myReader.IsDBNull(35)) user1.synchro = myReader.GetInt32(35);
                        if (!myReader.IsDBNull(36)) user1.confCode = myReader.GetInt32(36);
                        if (!myReader.IsDBNull(37)) user1.confirmed = myReader.GetInt32(37);
                        if (!myReader.IsDBNull(38)) user1.batId = myReader.GetInt32(38);
                        if (!myReader.IsDBNull(39)) user1.solId = myReader.GetInt32(39);
                        if (!myReader.IsDBNull(40)) user1.doNotShow = myReader.GetInt32(40);

                        // Set to true just above and never changed, so the following test keeps
                        // each row read.
                        bool flagOk = true;


                        // Rows are appended in the order the reader returns them; SELECT * has no
                        // ORDER BY, so that order is not fixed.
                        if (flagOk) list0.Add(user1);


                    }

                    //this is a must! close the reader and housekeeping
                    myReader.Close();
                    // The reader is closed and disposed before the finally block closes the
                    // connection; this runs only when the loop finishes without throwing.
                    myReader.Dispose();

                }
            }
            catch (Exception e)
            {
                // Keeps the message in error and also logs it, then falls through to return
                // whatever list0 holds.
                error = e.Message;
                AjouteDebugSQL(error);
            }
            finally
            {
                if (myConnection != null)
                {
                    //5. Close the connection
                    if (myConnection.State == ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }
            // Returns after the finally block has released the connection.
            return list0;
        }


        /// <summary>
        /// Rewrites every stored column of one RoomTVToolsEvents row, except compteur, roomId and
        /// CreatedDate, with the values held by user. The row is chosen by user.compteur. The
        /// update needs the key filled in, for example from an earlier read or from
        /// TVTRoomTVToolsEventAddSQL.
        /// </summary>
        public void TVTRoomTVToolsEventUpdateSQL(TVTRoomTVToolsEventBDD user)
        {
            // Called before any field of user is read, so the statement uses user's values as they
            // stand after this call, the same as in TVTRoomTVToolsEventAddSQL.
            user.faitArgument();
            SqlConnection myConnection = null;
            //1. create a connection to your SQL database's System.Data.SqlClient.
            try
            {

                // Writes go through the writable connection string.
                myConnection = new SqlConnection(myConnectionString);

                if (myConnection != null)
                {
                    //2. Open the SQL Connection:
                    myConnection.Open();

                    //3. Pass the connection to a command object
                    //4. Use the command to make the query.
                    string myQuery = "UPDATE RoomTVToolsEvents SET " +
                    "RoomTVToolsEvents.[eventId]=@eventId";
                // Integer fields such as status are written as quoted literals, for example '3';
                // SQL Server converts them to the integer column type when it runs the update.
                myQuery += ",RoomTVToolsEvents.[status]='" + user.status + "'";
                myQuery += ",RoomTVToolsEvents.[author]=@author";
                myQuery += ",RoomTVToolsEvents.[authorMail]=@authorMail";
                myQuery += ",RoomTVToolsEvents.[authorId]='" + user.authorId + "'";
                // Dates and all string fields use parameters declared below. Each placeholder
                // named here needs a matching Parameters.Add, or the execute throws.
                myQuery += ",RoomTVToolsEvents.[StartDate]=@StartDate";
                myQuery += ",RoomTVToolsEvents.[EndDate]=@EndDate";
                myQuery += ",RoomTVToolsEvents.[lastModifiedDate]=@lastModifiedDate";
                myQuery += ",RoomTVToolsEvents.[lastModifiedBy]=@lastModifiedBy";
                myQuery += ",RoomTVToolsEvents.[lastModifiedId]='" + user.lastModifiedId + "'";
                myQuery += ",RoomTVToolsEvents.[Param1]=@Param1";
                myQuery += ",RoomTVToolsEvents.[Param2]=@Param2";
                myQuery += ",RoomTVToolsEvents.[Param3]=@Param3";
                myQuery += ",RoomTVToolsEvents.[Param4]=@Param4";
                myQuery += ",RoomTVToolsEvents.[Param5]=@Param5";

                myQuery += ",RoomTVToolsEvents.[title]=@title";
                myQuery += ",RoomTVToolsEvents.[description]=@description";
                myQuery += ",RoomTVToolsEvents.[participants]=@participants";
                myQuery += ",RoomTVToolsEvents.[attachment1]=@attachment1";
                myQuery += ",RoomTVToolsEvents.[attachment2]=@attachment2";
                myQuery += ",RoomTVToolsEvents.[attachment3]=@attachment3";
                myQuery += ",RoomTVToolsEvents.[colorID]=@colorID";
                myQuery += ",RoomTVToolsEvents.[categories]=@categories";
                myQuery += ",RoomTVToolsEvents.[location]=@location";
                myQuery += ",RoomTVToolsEvents.[alterName]=@alterName";
                // recurrenceType and recurringEventId are inlined the same way as status.
                myQuery += ",RoomTVToolsEvents.[recurrenceType]='" + user.recurrenceType + "'";
                myQuery += ",RoomTVToolsEvents.[recurrence]=@recurrence";
                myQuery += ",RoomTVToolsEvents.[exception]=@exception";
                myQuery += ",RoomTVToolsEvents.[recurringEventId]='" + user.recurringEventId + "'";
                myQuery += ",RoomTVToolsEvents.[placeN]=@placeN";
                myQuery += ",RoomTVToolsEvents.[placeT]=@placeT";
                // The integer flags and identifiers from linked to doNotShow are inlined as quoted
                // literals.
                myQuery += ",RoomTVToolsEvents.[linked]='" + user.linked + "'";
                myQuery += ",RoomTVToolsEvents.[synchro]='" + user.synchro + "'";
                myQuery += ",RoomTVToolsEvents.[confCode]='" + user.confCode + "'";
                myQuery += ",RoomTVToolsEvents.[confirmed]='" + user.confirmed + "'";
                myQuery += ",RoomTVToolsEvents.[batId]='" + user.batId + "'";
                myQuery += ",RoomTVToolsEvents.[solId]='" + user.solId + "'";
                // The WHERE clause targets the single row whose key equals user.compteur. If no
                // row has that key, nothing changes and no error is raised, because the affected
                // count is not checked.
                myQuery += ",RoomTVToolsEvents.[doNotShow]='" + user.doNotShow + 
                    "' WHERE ((RoomTVToolsEvents.Compteur)=" + user.compteur + ");";

                    // Logs the statement text with @placeholders only; the parameter values do not
                    // appear in the log.
                    AjouteDebugSQL("TVTRoomEventBDDUpdateSQL:" + myQuery);

                    SqlCommand myCommand = new SqlCommand(myQuery);
                    // Parameters can be added in any order, since SQL Server matches them by name,
                    // not position.
                    myCommand.Parameters.Add("@author", System.Data.SqlDbType.NVarChar, 512).Value = user.author;
                    myCommand.Parameters.Add("@StartDate", System.Data.SqlDbType.DateTime).Value = user.StartDate;
                    myCommand.Parameters.Add("@EndDate", System.Data.SqlDbType.DateTime).Value = user.EndDate;
                    // CreatedDate is not in the update, so the stored row keeps its own.
                    myCommand.Parameters.Add("@lastModifiedDate", System.Data.SqlDbType.DateTime).Value = user.lastModifiedDate;
                    myCommand.Parameters.Add("@lastModifiedBy", System.Data.SqlDbType.NVarChar, 512).Value = user.lastModifiedBy;

                    // In this method and TVTRoomTVToolsEventAddSQL, Param1 to Param5 and
                    // description are bound as SqlDbType.Text. TVTRoomEventAddSQL binds its Param
                    // fields as NVarChar of 4000.
                    myCommand.Parameters.Add("@Param1", System.Data.SqlDbType.Text).Value = user.Param1;
                    myCommand.Parameters.Add("@Param2", System.Data.SqlDbType.Text).Value = user.Param2;
                    myCommand.Parameters.Add("@Param3", System.Data.SqlDbType.Text).Value = user.Param3;
                    myCommand.Parameters.Add("@Param4", System.Data.SqlDbType.Text).Value = user.Param4;
                    myCommand.Parameters.Add("@Param5", System.Data.SqlDbType.Text).Value = user.Param5;

                    // eventId is bound as NVarChar of 4000, as in the lookup by eventId in
                    // getTVTRoomTVToolsEventsSQL.
                    myCommand.Parameters.Add("@eventId", System.Data.SqlDbType.NVarChar, 4000).Value = user.eventId;
                    myCommand.Parameters.Add("@authorMail", System.Data.SqlDbType.NVarChar, 512).Value = user.authorMail;
                    // Most other string fields use NVarChar of 512.
                    myCommand.Parameters.Add("@title", System.Data.SqlDbType.NVarChar, 512).Value = user.title;
                    myCommand.Parameters.Add("@description", System.Data.SqlDbType.Text).Value = user.description;
                    myCommand.Parameters.Add("@participants", System.Data.SqlDbType.NVarChar, 512).Value = user.participants;
                    myCommand.Parameters.Add("@attachment1", System.Data.SqlDbType.NVarChar, 512).Value = user.attachment1;
                    myCommand.Parameters.Add("@attachment2", System.Data.SqlDbType.NVarChar, 512).Value = user.attachment2;
                    myCommand.Parameters.Add("@attachment3", System.Data.SqlDbType.NVarChar, 512).Value = user.attachment3;
                    myCommand.Parameters.Add("@colorID", System.Data.SqlDbType.NVarChar, 512).Value = user.colorID;
                    myCommand.Parameters.Add("@categories", System.Data.SqlDbType.NVarChar, 512).Value = user.categories;
                    myCommand.Parameters.Add("@location", System.Data.SqlDbType.NVarChar, 512).Value = user.location;
                    myCommand.Parameters.Add("@alterName", System.Data.SqlDbType.NVarChar, 512).Value = user.alterName;
                    myCommand.Parameters.Add("@recurrence", System.Data.SqlDbType.NVarChar, 512).Value = user.recurrence;
                    myCommand.Parameters.Add("@exception", System.Data.SqlDbType.NVarChar, 512).Value = user.exception;
                    myCommand.Parameters.Add("@placeN", System.Data.SqlDbType.NVarChar, 512).Value = user.placeN;
                    myCommand.Parameters.Add("@placeT", System.Data.SqlDbType.NVarChar, 512).Value = user.placeT;

                    myCommand.Connection = myConnection;
                    // Runs the update; the number of rows affected is ignored.
                    myCommand.ExecuteNonQuery();
                    myCommand.Dispose();

                }
            }
            catch (Exception e)
            {
                // On failure the message is kept in error and logged with the method's tag; the
                // row is left as it was before the call.
                error = e.Message;
                AjouteDebugSQL("TVTRoomTVToolsEventBDDUpdateSQL: error:" + error);
            }
            finally
            {
                // Releases the connection whether the update succeeded or not.
                if (myConnection != null)
                {
                    //5. Close the connection
                    if (myConnection.State == ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }

            }
        }
        /// <summary>
        /// Deletes RoomTVToolsEvents rows chosen by mode. Mode 1 matches bookingId against id, mode
        /// 2 matches eventId against the eventId string, and any other value matches compteur
        /// against id.
        /// </summary>
        public void TVTRoomTVToolsEventDeleteSQL(int id, string eventId,int mode)
        {
            SqlConnection myConnection = null;
            //1. create a connection to your SQL database's System.Data.SqlClient.
            try
            {
                // Logs the mode and eventId before connecting, so the attempt is recorded even if
                // the connection fails.
                AjouteDebugSQL("TVTRoomTVToolsEventDeleteSQL mode="+mode+" eventId="+eventId);
                myConnection = new SqlConnection(myConnectionString);

                if (myConnection != null)
                {
                    //2. Open the SQL Connection:
                    myConnection.Open();

                    //3. Pass the connection to a command object
                    //4. Use the command to make the query.
                    string myQuery;
                    // Unlike the read methods, an unknown mode does not leave the query empty: the
                    // default branch deletes by compteur.
                    switch (mode)
                    {
                        case 1:
                            // Removes every row with that bookingId, which can be more than one.
                            myQuery = "DELETE FROM RoomTVToolsEvents WHERE (((RoomTVToolsEvents.bookingId)=" + id + "));";
                            break;
                        case 2:
                            // Removes every row with that eventId; the string is passed as a
                            // parameter.
                            myQuery = "DELETE FROM RoomTVToolsEvents WHERE (RoomTVToolsEvents.eventId=@eventId);";
                            break;
                        default:
                            // Also used for mode 0 and any other unrecognized mode.
                            myQuery = "DELETE FROM RoomTVToolsEvents WHERE (((RoomTVToolsEvents.compteur)=" + id + "));";
                            break;
                    }
                    SqlCommand myCommand = new SqlCommand(myQuery);
                    // @eventId is added for every mode, including those whose query text does not
                    // reference it.
                    myCommand.Parameters.Add("@eventId", System.Data.SqlDbType.NVarChar, 4000).Value = eventId;
                    myCommand.Connection = myConnection;
                    // The affected count is not returned, so a delete that matches nothing looks
                    // the same to the caller as one that removes rows.
                    myCommand.ExecuteNonQuery();
                    myCommand.Dispose();

                }
            }
            catch (Exception e)
            {
                // Logs the message and stores it in error; the caller sees no exception.
                AjouteDebugSQL("TVTRoomTVToolsEventDeleteSQL: exception: " + e.Message);
                error = e.Message;
            }
            finally
            {
                if (myConnection != null)
                {
                    //5. Close the connection
                    if (myConnection.State == ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }

            }
        }

        /// <summary>
        /// Inserts user as a new RoomTVToolsEvents row and returns the same object with compteur
        /// set to the new identity. After a failure, compteur keeps the value it had on entry and
        /// error holds the message.
        /// </summary>
        public TVTRoomTVToolsEventBDD TVTRoomTVToolsEventAddSQL(TVTRoomTVToolsEventBDD user)
        {
            // Called before the INSERT is built, so the stored row reflects user as it stands
            // after this call.
            user.faitArgument();
            SqlConnection myConnection = null;
            // Logged before connecting, so an attempt appears in the log even if Open fails.
            AjouteDebugSQL("TVTRoomTVToolsEventAddSQL");
            //1. create a connection to your SQL database's System.Data.SqlClient.
            try
            {
                // The insert uses the writable connection string.
                myConnection = new SqlConnection(myConnectionString);

                if (myConnection != null)
                {
                    //2. Open the SQL Connection:
                    myConnection.Open();

                    //3. Pass the connection to a command object
                    //4. Use the command to make the query.
                    string myQuery = "INSERT INTO RoomTVToolsEvents([roomId],[eventId],[status],[author],[authorMail],[authorId],[StartDate],[EndDate],[CreatedDate],[lastModifiedDate],[lastModifiedBy],[lastModifiedId],[Param1],[Param2],[Param3],[Param4],[Param5],[title],[description],[participants],[attachment1],[attachment2],[attachment3],[colorID],[categories],[location],[alterName],[recurrenceType],[recurrence],[exception],[recurringEventId],[placeN],[placeT],[linked],[synchro],[confCode],[confirmed],[batId],[solId],[doNotShow]) VALUES (" +
                     "'" + user.roomId + "'," +
                     "@eventId," +
                     "'" + user.status + "'," +
                     "@author," +
                     "@authorMail," +
                     "'" + user.authorId + "'," +
                     "@StartDate," +
                     "@EndDate," +
                     "@CreatedDate," +
                     "@lastModifiedDate," +
                     "@lastModifiedBy," +
                     "'" + user.lastModifiedId + "'," +
                     "@Param1," +
                     "@Param2," +
                     "@Param3," +
                     "@Param4," +
                     "@Param5," +
                     "@title," +
                     "@description," +
                     "@participants," +
                     "@attachment1," +
                     "@attachment2," +
                     "@attachment3," +
                     "@colorID," +
                     "@categories," +
                     "@location," +
                     "@alterName," +
                     "'" + user.recurrenceType + "'," +
                     "@recurrence," +
                     "@exception," +
                     "'" + user.recurringEventId + "'," +
                     "@placeN," +
                     "@placeT," +
                     "'" + user.linked + "'," +
                     "'" + user.synchro + "'," +
                     "'" + user.confCode + "'," +
                     "'" + user.confirmed + "'," +
                     "'" + user.batId + "'," +
                     "'" + user.solId + "'," +
                     "'" + user.doNotShow + "');";
                    // The logged text shows the inlined integer values and the @placeholders, but
                    // not the parameter values.
                    AjouteDebugSQL("TVTRoomTVToolsEventAddSQL: myQuery=" + myQuery);
                    // Pour eviter les SQL Injection
                    SqlCommand myCommand = new SqlCommand(myQuery);
                    // Every @name in the VALUES list above needs a matching parameter here; a
                    // missing one makes the execute throw.
                    myCommand.Parameters.Add("@eventId", System.Data.SqlDbType.NVarChar, 4000).Value = user.eventId;
                    myCommand.Parameters.Add("@author", System.Data.SqlDbType.NVarChar, 512).Value = user.author;
                    myCommand.Parameters.Add("@authorMail", System.Data.SqlDbType.NVarChar, 512).Value = user.authorMail;
                    myCommand.Parameters.Add("@StartDate", System.Data.SqlDbType.DateTime).Value = user.StartDate;
                    myCommand.Parameters.Add("@EndDate", System.Data.SqlDbType.DateTime).Value = user.EndDate;
                    // CreatedDate is stamped with the current UTC time at insert; any CreatedDate
                    // already set on user is not stored.
                    myCommand.Parameters.Add("@CreatedDate", System.Data.SqlDbType.DateTime).Value = DateTime.UtcNow;
                    // lastModifiedDate is still taken from user, so the two timestamps can differ.
                    myCommand.Parameters.Add("@lastModifiedDate", System.Data.SqlDbType.DateTime).Value = user.lastModifiedDate;
                    myCommand.Parameters.Add("@lastModifiedBy", System.Data.SqlDbType.NVarChar, 512).Value = user.lastModifiedBy;

                    // Text-typed parameters, the same types as in TVTRoomTVToolsEventUpdateSQL.
                    myCommand.Parameters.Add("@Param1", System.Data.SqlDbType.Text).Value = user.Param1;
                    myCommand.Parameters.Add("@Param2", System.Data.SqlDbType.Text).Value = user.Param2;
                    myCommand.Parameters.Add("@Param3", System.Data.SqlDbType.Text).Value = user.Param3;
                    myCommand.Parameters.Add("@Param4", System.Data.SqlDbType.Text).Value = user.Param4;
                    myCommand.Parameters.Add("@Param5", System.Data.SqlDbType.Text).Value = user.Param5;

                    myCommand.Parameters.Add("@title", System.Data.SqlDbType.NVarChar, 512).Value = user.title;
                    myCommand.Parameters.Add("@description", System.Data.SqlDbType.Text).Value = user.description;
                    myCommand.Parameters.Add("@participants", System.Data.SqlDbType.NVarChar, 512).Value = user.participants;
                    myCommand.Parameters.Add("@attachment1", System.Data.SqlDbType.NVarChar, 512).Value = user.attachment1;
                    myCommand.Parameters.Add("@attachment2", System.Data.SqlDbType.NVarChar, 512).Value = user.attachment2;
                    myCommand.Parameters.Add("@attachment3", System.Data.SqlDbType.NVarChar, 512).Value = user.attachment3;
                    myCommand.Parameters.Add("@colorID", System.Data.SqlDbType.NVarChar, 512).Value = user.colorID;
                    myCommand.Parameters.Add("@categories", System.Data.SqlDbType.NVarChar, 512).Value = user.categories;
                    myCommand.Parameters.Add("@location", System.Data.SqlDbType.NVarChar, 512).Value = user.location;
                    myCommand.Parameters.Add("@alterName", System.Data.SqlDbType.NVarChar, 512).Value = user.alterName;
                    myCommand.Parameters.Add("@recurrence", System.Data.SqlDbType.NVarChar, 512).Value = user.recurrence;
                    myCommand.Parameters.Add("@exception", System.Data.SqlDbType.NVarChar, 512).Value = user.exception;
                    myCommand.Parameters.Add("@placeN", System.Data.SqlDbType.NVarChar, 512).Value = user.placeN;
                    myCommand.Parameters.Add("@placeT", System.Data.SqlDbType.NVarChar, 512).Value = user.placeT;

                    myCommand.Connection = myConnection;
                    // Inserts exactly one row.
                    myCommand.ExecuteNonQuery();

                    // recupere compteur
                    myQuery = "Select @@Identity";
                    // Reuses this command and connection so @@Identity reads the value produced by
                    // the insert in this session.
                    myCommand.CommandText = myQuery;
                    // A returned 57 sets user.compteur to 57, which TVTRoomTVToolsEventUpdateSQL
                    // and the compteur-based delete then use as the row key.
                    user.compteur = Convert.ToInt32(myCommand.ExecuteScalar());
                    myCommand.Dispose();
                }
            }
            catch (Exception e)
            {
                // Logs the message with the method's tag and stores it in error; the method still
                // returns user.
                AjouteDebugSQL("TVTRoomTVToolsEventAddSQL: error=" + e.Message);
                error = e.Message;
            }
            finally
            {
                if (myConnection != null)
                {
                    //5. Close the connection
                    if (myConnection.State == ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }
            // Returns the same object passed in, so the caller's reference already holds the new
            // compteur.
            return user;
        }

        /// <summary>
        /// Reads rows from RoomTVToolsEventsRecur, each with seven columns. It follows the same
        /// connection and error handling as getTVTRoomTVToolsEventsSQL, but takes only an integer
        /// id and filters by date with a simpler window test.
        /// </summary>
        public List<TVTRoomTVToolsEventRecurBDD> getTVTRoomTVToolsEventsRecurSQL(int id, int mode, DateTime dt, int nbreJour = 1)
        {

            // As in the main read method, the caller always gets a list, empty on failure before
            // the first row.
            List<TVTRoomTVToolsEventRecurBDD> list0 = new List<TVTRoomTVToolsEventRecurBDD>();
            SqlConnection myConnection = null;
            //1. create a connection to your SQL database's System.Data.SqlClient.
            try
            {
                // 1 means the two date parameters must be bound; 0 binds nothing.
                int i = 0;
                // Read-only connection string.
                myConnection = new SqlConnection(myConnectionStringRead);// lecture seule

                if (myConnection != null)
                {
                    //2. Open the SQL Connection:
                    myConnection.Open();

                    //3. Pass the connection to a command object
                    //4. Use the command to make the query.
                    string myQuery = "";


                    // Only modes 0, 1, 2, 4 and 5 build a query. Mode 3 or any other value leaves
                    // myQuery empty, so ExecuteReader throws and an empty list comes back.
                    switch (mode)
                    {
                        case 0: // compteur=id
                            myQuery = "SELECT * FROM RoomTVToolsEventsRecur WHERE RoomTVToolsEventsRecur.compteur=" + id + ";";
                            break;
                        case 1: // roomId=id
                            myQuery = "SELECT * FROM RoomTVToolsEventsRecur WHERE RoomTVToolsEventsRecur.roomId=" + id + ";";
                            break;
                        case 2: // eventId=id
                            // In this table eventId is an integer column, read with GetInt32
                            // below, so it is compared with the integer id rather than a string.
                            myQuery = "SELECT * FROM RoomTVToolsEventsRecur WHERE RoomTVToolsEventsRecur.eventId=" + id + ";";
                            break;
                        case 4: // roomId id + dates
                            // BETWEEN is inclusive at both ends and tests only StartDate. With dt
                            // at midnight on D and nbreJour 1, occurrences starting from midnight
                            // on D through midnight on D+1 inclusive match. An occurrence that
                            // began before dt and is still running does not match, unlike the
                            // overlap test in getTVTRoomTVToolsEventsSQL.
                            myQuery = "SELECT * FROM RoomTVToolsEventsRecur WHERE RoomTVToolsEventsRecur.roomId=" + id + "AND (RoomTVToolsEventsRecur.StartDate BETWEEN @maDate AND @maDateEnd);";
                            i = 1;
                            break;
                        case 5: // eventId
                            // Same start-date window, filtered by eventId instead of roomId.
                            myQuery = "SELECT * FROM RoomTVToolsEventsRecur WHERE RoomTVToolsEventsRecur.eventId=" + id + "AND (RoomTVToolsEventsRecur.StartDate BETWEEN @maDate AND @maDateEnd);";
                            i = 1;
                            break;
                    }

                    SqlCommand myCommand = new SqlCommand(myQuery);
                    myCommand.Connection = myConnection;
                    // Binds the window only for modes 4 and 5, the only queries that reference it.
                    if (i == 1)
                    {
                        myCommand.Parameters.Add("@maDate", System.Data.SqlDbType.DateTime).Value = dt;
                        // End of the window is nbreJour days after dt, so the default of 1 gives a
                        // window of one day.
                        myCommand.Parameters.Add("@maDateEnd", System.Data.SqlDbType.DateTime).Value = dt.AddDays(nbreJour);
                    }
                    // Forward-only reader over the matching rows.
                    SqlDataReader myReader = myCommand.ExecuteReader();

                    while (myReader.Read())
                    {
                        // One object per row; NULL columns leave the corresponding property at its
                        // default.
                        TVTRoomTVToolsEventRecurBDD user1 = new TVTRoomTVToolsEventRecurBDD();

                        //assign database values to current BDD object

                        // check no value
                        if (!myReader.IsDBNull(0)) user1.compteur = myReader.GetInt32(0);
                        // Ordinals 0 to 6 must follow the table's column order: compteur, solId,
                        // batId, roomId, eventId, StartDate, EndDate.
                        if (!myReader.IsDBNull(1)) user1.solId = myReader.GetInt32(1);
                        if (!myReader.IsDBNull(2)) user1.batId = myReader.GetInt32(2);
                        if (!myReader.IsDBNull(3)) user1.roomId = myReader.GetInt32(3);
                        if (!myReader.IsDBNull(4)) user1.eventId = myReader.GetInt32(4);
                        if (!myReader.IsDBNull(5)) user1.StartDate = myReader.GetDateTime(5);
                        if (!myReader.IsDBNull(6)) user1.EndDate = myReader.GetDateTime(6);
 

                        // Every row read is added, with no further filtering.
                        list0.Add(user1);


                    }

                    //this is a must! close the reader and housekeeping
                    myReader.Close();
                    // Reached only when the loop completes without an exception.
                    myReader.Dispose();

                }
            }
            catch (Exception e)
            {
                // Stores and logs the message; list0 is returned with whatever rows were read
                // before the failure.
                error = e.Message;
                AjouteDebugSQL(error);
            }
            finally
            {
                // Closes and disposes the connection on every path.
                if (myConnection != null)
                {
                    //5. Close the connection
                    if (myConnection.State == ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }
            // Returned after the finally block has run.
            return list0;
        }



    }
}

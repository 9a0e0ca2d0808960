/*
 * Stores and reads rows of three SQL Server tables, MapBoxMT, MediasI and MediasInfo, for this
 * partial database class. Each method opens its own SqlConnection from myConnectionString and
 * builds one SQL string. Some values are written straight into that text, while the text and date
 * values are bound as parameters. The method runs the statement, then closes and disposes the
 * connection in a finally block. Every method first checks the shared field ok and does nothing
 * unless it equals 1. Exceptions are caught inside each method and reported through the ref errorT
 * argument; inserts return the new identity value, updates and deletes return whether the
 * statement ran, and the two list methods return the rows read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using QuaviZo.sources;

namespace everyWhereDatabase
{

    public partial class TVToolsEveryWhereDatabase
    {
        #region Gestion des consommations MapBox

        public int insertMapBoxMTItemSQL(mapBoxMTItem computer, ref string errorT)
        {
            SqlConnection dbconnectionSQL = null;
            // Stays 0 unless both the insert and the identity read complete, which is how a caller
            // tells a failed insert.
            int id = 0;
            // Same guard in every method of this class part: no connection is made unless ok is
            // exactly 1, and errorT is left as the caller passed it.
            if (ok != 1)
            {
                return 0;
            }
            try
            {
                dbconnectionSQL = new SqlConnection(myConnectionString);
                if (dbconnectionSQL != null)
                {
                    dbconnectionSQL.Open();
                    // The column list and the VALUES list must stay in the same order: type, the
                    // four text params, asked, last, then the seven settings from authorized to
                    // iparam4.
                    string sSQL = "INSERT INTO MapBoxMT([type],[param1],[param2],[param3],[param4],[asked],[last],[authorized],[refreshEvery],[maxCallsPerDay],[iparam1],[iparam2],[iparam3],[iparam4]";

                    sSQL += ") VALUES (";
                    sSQL += "@type,";
                    sSQL += "@param1,";
                    sSQL += "@param2,";
                    sSQL += "@param3,";
                    sSQL += "@param4,";
                    sSQL += "@asked,";
                    sSQL += "@lastDate,";
                    // These seven values are turned into text with their ToString form and placed
                    // inside single quotes in the SQL itself, leaving it to the server to read
                    // each quoted text as the column's type; only type, the four params and the
                    // two dates travel as parameters.
                    sSQL += "'" + computer.authorized + "',";
                    sSQL += "'" + computer.refreshEvery + "',";
                    sSQL += "'" + computer.maxCallsPerDay + "',";
                    sSQL += "'" + computer.iparam1 + "',";
                    sSQL += "'" + computer.iparam2 + "',";
                    sSQL += "'" + computer.iparam3 + "',";
                    sSQL += "'" + computer.iparam4 + "'";
                    sSQL += ");";

                    // The clock is read once so that asked and last receive exactly the same
                    // timestamp.
                    System.DateTime aujourdhui = System.DateTime.Now;

                    SqlCommand scc = new SqlCommand(sSQL);
                    // Concatenating with an empty string sends the string form of type, and an
                    // empty string rather than DBNull when type is null.
                    scc.Parameters.AddWithValue("@type", "" + computer.type);
                    scc.Parameters.Add("@asked", System.Data.SqlDbType.DateTime).Value = aujourdhui;
                    scc.Parameters.Add("@lastDate", System.Data.SqlDbType.DateTime).Value = aujourdhui;

                    // A null or empty param1 is stored as an empty string, never NULL. A non-empty
                    // one gets a declared size of (length + 1) * 2; for "abc" that is (3 + 1) * 2
                    // = 8, above the 3 characters, so SqlParameter sends the value whole. The same
                    // rule is written out for param2 to param4 here and for every text parameter
                    // in this file.
                    if ((computer.param1 == null) || (computer.param1 == "")) scc.Parameters.Add("@param1", System.Data.SqlDbType.NVarChar, 255).Value = "";
                    else
                    {
                        int length = computer.param1.Length;
                        length++;
                        scc.Parameters.Add("@param1", System.Data.SqlDbType.NVarChar, length * 2).Value = computer.param1;
                    }
                    if ((computer.param2 == null) || (computer.param2 == "")) scc.Parameters.Add("@param2", System.Data.SqlDbType.NVarChar, 255).Value = "";
                    else
                    {
                        int length = computer.param2.Length;
                        length++;
                        scc.Parameters.Add("@param2", System.Data.SqlDbType.NVarChar, length * 2).Value = computer.param2;
                    }
                    if ((computer.param3 == null) || (computer.param3 == "")) scc.Parameters.Add("@param3", System.Data.SqlDbType.NVarChar, 255).Value = "";
                    else
                    {
                        int length = computer.param3.Length;
                        length++;
                        scc.Parameters.Add("@param3", System.Data.SqlDbType.NVarChar, length * 2).Value = computer.param3;
                    }
                    if ((computer.param4 == null) || (computer.param4 == "")) scc.Parameters.Add("@param4", System.Data.SqlDbType.NVarChar, 255).Value = "";
                    else
                    {
                        int length = computer.param4.Length;
                        length++;
                        scc.Parameters.Add("@param4", System.Data.SqlDbType.NVarChar, length * 2).Value = computer.param4;
                    }
                    // The command was built without a connection; it is attached here, after all
                    // parameters are in place.
                    scc.Connection = dbconnectionSQL;


                    // The insert must run before the identity query so that @@Identity reflects
                    // this row on this session. The command object is reused; its parameters stay
                    // attached but the new text does not refer to them.
                    int rowsaffected = scc.ExecuteNonQuery();
                    sSQL = "Select @@Identity";
                    scc.CommandText = sSQL;
                    // @@Identity comes back as a decimal, which Convert.ToInt32 narrows to int. If
                    // this read throws after the insert succeeded, the row stays in the table
                    // while the method returns 0.
                    id = Convert.ToInt32(scc.ExecuteScalar());
                    scc.Dispose();
                }
            }
            catch (System.Exception ex)
            {
                // Errors here are both logged through AjouteDebugSQL and handed back in errorT.
                AjouteDebugSQL("insertMapBoxMTItemSQL error=" + ex.Message);
                errorT = ex.Message;
            }
            finally
            {
                // Runs on every path once the connection object exists, so the connection is
                // closed even when Open or a query throws.
                if (dbconnectionSQL != null)
                {
                    if (dbconnectionSQL.State == ConnectionState.Open)
                        dbconnectionSQL.Close();
                    dbconnectionSQL.Dispose();
                }
            }

            return id;
        }
        /// <summary>
        /// Rewrites every column of the MapBoxMT row whose compteur matches computer.counter. asked
        /// is taken from the item while last is set to the current time, so an update keeps the
        /// first request time and records the latest one. Returns true once the statement has run
        /// without an exception, also when no row matched; false when ok is not 1 or on error.
        /// </summary>
        public bool updateMapBoxMTItemSQL(mapBoxMTItem computer, ref string errorT)
        {
            SqlConnection dbconnectionSQL = null;
            bool isok = false;
            if (ok != 1)
            {
                return isok;
            }

            try
            {
                dbconnectionSQL = new SqlConnection(myConnectionString);
                if (dbconnectionSQL != null)
                {
                    dbconnectionSQL.Open();

                    // counter and the seven settings are written as quoted literals inside the
                    // text; only type, the four params and the two dates are bound as parameters.
                    string sSQL = "UPDATE MapBoxMT SET  [type]=@type,[param1]=@param1,[param2]=@param2,[param3]=@param3,[param4]=@param4,[asked]=@asked,[last]=@lastDate,[authorized]='" + computer.authorized + "',[refreshEvery]='" + computer.refreshEvery + "',[maxCallsPerDay]='" + computer.maxCallsPerDay + "',[iparam1]='" + computer.iparam1 + "',[iparam2]='" + computer.iparam2 + "',[iparam3]='" + computer.iparam3 + "',[iparam4]='" + computer.iparam4 + "' WHERE (([compteur])='" + computer.counter + "');";

                    System.DateTime aujourdhui = System.DateTime.Now;

                    SqlCommand scc = new SqlCommand(sSQL);
                    scc.Parameters.AddWithValue("@type", "" + computer.type);
                    // Unlike the insert, asked keeps the item's own value here instead of the
                    // current time.
                    scc.Parameters.Add("@asked", System.Data.SqlDbType.DateTime).Value = computer.asked;
                    scc.Parameters.Add("@lastDate", System.Data.SqlDbType.DateTime).Value = aujourdhui;

                    // Same null-or-empty rule and (length + 1) * 2 size as in the insert, so both
                    // methods store text the same way.
                    if ((computer.param1 == null) || (computer.param1 == "")) scc.Parameters.Add("@param1", System.Data.SqlDbType.NVarChar, 255).Value = "";
                    else
                    {
                        int length = computer.param1.Length;
                        length++;
                        scc.Parameters.Add("@param1", System.Data.SqlDbType.NVarChar, length * 2).Value = computer.param1;
                    }
                    if ((computer.param2 == null) || (computer.param2 == "")) scc.Parameters.Add("@param2", System.Data.SqlDbType.NVarChar, 255).Value = "";
                    else
                    {
                        int length = computer.param2.Length;
                        length++;
                        scc.Parameters.Add("@param2", System.Data.SqlDbType.NVarChar, length * 2).Value = computer.param2;
                    }
                    if ((computer.param3 == null) || (computer.param3 == "")) scc.Parameters.Add("@param3", System.Data.SqlDbType.NVarChar, 255).Value = "";
                    else
                    {
                        int length = computer.param3.Length;
                        length++;
                        scc.Parameters.Add("@param3", System.Data.SqlDbType.NVarChar, length * 2).Value = computer.param3;
                    }
                    if ((computer.param4 == null) || (computer.param4 == "")) scc.Parameters.Add("@param4", System.Data.SqlDbType.NVarChar, 255).Value = "";
                    else
                    {
                        int length = computer.param4.Length;
                        length++;
                        scc.Parameters.Add("@param4", System.Data.SqlDbType.NVarChar, length * 2).Value = computer.param4;
                    }
                    scc.Connection = dbconnectionSQL;

                    // The number of changed rows is not part of the result: reaching the next
                    // lines is what sets isok to true.
                    int rowsaffected = scc.ExecuteNonQuery();
                    scc.Dispose();

                    isok = true;
                }
            }
            catch (System.Exception ex)
            {
                // Logged through AjouteDebugSQL as well as returned in errorT.
                AjouteDebugSQL("updateMapBoxMTItemSQL error=" + ex.Message);
                errorT = ex.Message;
            }
            finally
            {
                if (dbconnectionSQL != null)
                {
                    if (dbconnectionSQL.State == ConnectionState.Open)
                        dbconnectionSQL.Close();
                    dbconnectionSQL.Dispose();
                }
            }

            return isok;
        }
        /// <summary>
        /// Removes the MapBoxMT row whose compteur equals id, written unquoted into the text as an
        /// integer. Returns true when the command ran, including when no row had that compteur, and
        /// false when ok is not 1 or the delete throws.
        /// </summary>
        public bool deleteMapBoxMTItemSQL(int id, ref string errorT)
        {
            SqlConnection dbconnectionSQL = null;
            bool isok = false;
            if (ok != 1)
            {
                return isok;
            }

            try
            {
                dbconnectionSQL = new SqlConnection(myConnectionString);
                if (dbconnectionSQL != null)
                {
                    dbconnectionSQL.Open();
                    // Only one row can match if compteur is unique; a value matching no row leaves
                    // the table unchanged.
                    string sSQL = "DELETE FROM MapBoxMT WHERE ((MapBoxMT.compteur)=" + id + ");";

                    SqlCommand scc = new SqlCommand(sSQL);
                    scc.Connection = dbconnectionSQL;

                    int rowsaffected = scc.ExecuteNonQuery();
                    scc.Dispose();

                    isok = true;
                }
            }
            catch (System.Exception ex)
            {
                // This method only fills errorT and makes no AjouteDebugSQL call, so its failures
                // leave no debug log entry.
                errorT = ex.Message;
            }
            finally
            {
                if (dbconnectionSQL != null)
                {
                    if (dbconnectionSQL.State == ConnectionState.Open)
                        dbconnectionSQL.Close();
                    dbconnectionSQL.Dispose();
                }
            }

            return isok;
        }

        #endregion Gestion des consommations MapBox

        #region Gestion des Medias I
        /// <summary>
        /// Reads every MediasI row, sorted by Title, into new TVToolsResponseMediasIEVW objects.
        /// Returns an empty list when ok is not 1. When an error occurs part way, the list still
        /// holds the rows read before it and errorT holds the message, so an empty errorT is the
        /// only sign of a complete read.
        /// </summary>
        public List<TVToolsResponseMediasIEVW> getMediasIListSQL(int status, ref string errorT)
        {
            List<TVToolsResponseMediasIEVW> theMedias = new List<TVToolsResponseMediasIEVW>();
            SqlConnection dbconnectionSQL = null;
            if (ok != 1)
            {
                return theMedias;
            }

            try
            {
                dbconnectionSQL = new SqlConnection(myConnectionString);
                if (dbconnectionSQL != null)
                {
                    dbconnectionSQL.Open();

                    string sSQL = "";
                    // SELECT * combined with the positional reads below ties this code to the
                    // table's physical column order.
                    sSQL = "SELECT * FROM MediasI ORDER BY MediasI.Title;";

                    SqlCommand scc = new SqlCommand(sSQL);
                    scc.Connection = dbconnectionSQL;

                    SqlDataReader readerRows = scc.ExecuteReader();
                    // Columns are read by position: 0 compteur, 1 idTVT, 2 Title, 3 filename, 4
                    // startD, 5 endD, 6 maxCount, 7 to 10 param1 to param4. A NULL column is
                    // skipped and that field keeps the value the new object starts with. The typed
                    // getters require the exact type, so a column of another type throws and ends
                    // the loop.
                    while (readerRows.Read())
                    {
                        TVToolsResponseMediasIEVW cl = new TVToolsResponseMediasIEVW();
                        if (!readerRows.IsDBNull(0)) cl.compteur = readerRows.GetInt32(0);
                        if (!readerRows.IsDBNull(1)) cl.idTVT = readerRows.GetInt32(1);
                        if (!readerRows.IsDBNull(2)) cl.Title = readerRows.GetString(2);
                        if (!readerRows.IsDBNull(3)) cl.filename = readerRows.GetString(3);

                        if (!readerRows.IsDBNull(4)) cl.startD = readerRows.GetDateTime(4);
                        if (!readerRows.IsDBNull(5)) cl.endD = readerRows.GetDateTime(5);
                        if (!readerRows.IsDBNull(6)) cl.maxCount = readerRows.GetInt32(6);
                        if (!readerRows.IsDBNull(7)) cl.param1 = readerRows.GetString(7);
                        if (!readerRows.IsDBNull(8)) cl.param2 = readerRows.GetString(8);
                        if (!readerRows.IsDBNull(9)) cl.param3 = readerRows.GetString(9);
                        if (!readerRows.IsDBNull(10)) cl.param4 = readerRows.GetString(10);
                        theMedias.Add(cl);
                    }
                    // The reader is closed here on success; on an exception the finally block
                    // closes the connection underneath it.
                    readerRows.Close();
                    readerRows.Dispose();
                }
            }
            catch (System.Exception ex)
            {
                // Logged through AjouteDebugSQL and returned in errorT, alongside whatever rows
                // were already added.
                AjouteDebugSQL("getMediasIListSQL error=" + ex.Message);
                errorT = ex.Message;
            }
            finally
            {
                if (dbconnectionSQL != null)
                {
                    if (dbconnectionSQL.State == ConnectionState.Open)
                        dbconnectionSQL.Close();
                    dbconnectionSQL.Dispose();
                }
            }
            return theMedias;
        }

        /// <summary>
        /// Adds one MediasI row and returns its identity value, or 0 when ok is not 1 or an error
        /// occurs. startD and endD are optional: a column name and its placeholder are added only
        /// when the date has a value, so a missing date is simply not sent and the column gets
        /// whatever the table gives an omitted column.
        /// </summary>
        public int insertMediasISQL(TVToolsResponseMediasIEVW computer, ref string errorT)
        {
            SqlConnection dbconnectionSQL = null;
            int id = 0;
            if (ok != 1)
            {
                return 0;
            }
            try
            {
                dbconnectionSQL = new SqlConnection(myConnectionString);
                if (dbconnectionSQL != null)
                {
                    dbconnectionSQL.Open();
                    string sSQL = "INSERT INTO MediasI([idTVT],[Title],[filename],[maxCount],[param1],[param2],[param3],[param4]";
                    // The optional columns are appended as startD then endD, and the placeholders
                    // further down follow the same order; changing one list without the other
                    // would put a date in the wrong column.
                    if (computer.startD!=null) sSQL += ",[startD]";
                    if (computer.endD != null) sSQL += ",[endD]";

                    sSQL += ") VALUES (";
                    // idTVT and maxCount are written into the text as quoted literals; Title,
                    // filename and the params are bound as parameters.
                    sSQL += "'" + computer.idTVT + "',";
                    sSQL += "@Title,";
                    sSQL += "@filename,";
                    sSQL += "'" + computer.maxCount + "',";
                    sSQL += "@param1,";
                    sSQL += "@param2,";
                    sSQL += "@param3,";
                    sSQL += "@param4";
                    // @maDate always pairs with startD and @maDate1 with endD, in this and every
                    // other MediasI and MediasInfo method.
                    if (computer.startD != null)
                    {
                        sSQL += ",@maDate";
                    }
                    if (computer.endD != null)
                    {
                        sSQL += ",@maDate1";
                    }
                    sSQL += ");";

                    SqlCommand scc = new SqlCommand(sSQL);
                    // Each date parameter is added behind the same test that added its
                    // placeholder, so the text and the parameter collection always agree; the cast
                    // unwraps the date's value.
                    if (computer.startD != null)
                    {
                        scc.Parameters.Add("@maDate", System.Data.SqlDbType.DateTime).Value = (DateTime) computer.startD;
                    }
                    if (computer.endD != null)
                    {
                        scc.Parameters.Add("@maDate1", System.Data.SqlDbType.DateTime).Value = (DateTime)computer.endD;
                    }

                    // Title and filename follow the same rule as the params: an empty string with
                    // size 255 when null or empty, otherwise a size of (length + 1) * 2.
                    if ((computer.Title == null) || (computer.Title == "")) scc.Parameters.Add("@Title", System.Data.SqlDbType.NVarChar, 255).Value = "";
                    else
                    {
                        int length = computer.Title.Length;
                        length++;
                        scc.Parameters.Add("@Title", System.Data.SqlDbType.NVarChar, length * 2).Value = computer.Title;
                    }
                    if ((computer.filename == null) || (computer.filename == "")) scc.Parameters.Add("@filename", System.Data.SqlDbType.NVarChar, 255).Value = "";
                    else
                    {
                        int length = computer.filename.Length;
                        length++;
                        scc.Parameters.Add("@filename", System.Data.SqlDbType.NVarChar, length * 2).Value = computer.filename;
                    }
                    if ((computer.param1 == null) || (computer.param1 == "")) scc.Parameters.Add("@param1", System.Data.SqlDbType.NVarChar, 255).Value = "";
                    else
                    {
                        int length = computer.param1.Length;
                        length++;
                        scc.Parameters.Add("@param1", System.Data.SqlDbType.NVarChar, length * 2).Value = computer.param1;
                    }
                    if ((computer.param2 == null) || (computer.param2 == "")) scc.Parameters.Add("@param2", System.Data.SqlDbType.NVarChar, 255).Value = "";
                    else
                    {
                        int length = computer.param2.Length;
                        length++;
                        scc.Parameters.Add("@param2", System.Data.SqlDbType.NVarChar, length * 2).Value = computer.param2;
                    }
                    if ((computer.param3 == null) || (computer.param3 == "")) scc.Parameters.Add("@param3", System.Data.SqlDbType.NVarChar, 255).Value = "";
                    else
                    {
                        int length = computer.param3.Length;
                        length++;
                        scc.Parameters.Add("@param3", System.Data.SqlDbType.NVarChar, length * 2).Value = computer.param3;
                    }
                    if ((computer.param4 == null) || (computer.param4 == "")) scc.Parameters.Add("@param4", System.Data.SqlDbType.NVarChar, 255).Value = "";
                    else
                    {
                        int length = computer.param4.Length;
                        length++;
                        scc.Parameters.Add("@param4", System.Data.SqlDbType.NVarChar, length * 2).Value = computer.param4;
                    }
                    scc.Connection = dbconnectionSQL;


                    // The insert runs first and the identity query second on the same open
                    // connection, as in the MapBoxMT insert.
                    int rowsaffected = scc.ExecuteNonQuery();
                    sSQL = "Select @@Identity";
                    scc.CommandText = sSQL;
                    // The server's decimal identity is narrowed to int and becomes the return
                    // value.
                    id = Convert.ToInt32(scc.ExecuteScalar());
                    scc.Dispose();
                }
            }
            catch (System.Exception ex)
            {
                // No AjouteDebugSQL call here; the message reaches the caller only through errorT.
                errorT = ex.Message;
            }
            finally
            {
                if (dbconnectionSQL != null)
                {
                    if (dbconnectionSQL.State == ConnectionState.Open)
                        dbconnectionSQL.Close();
                    dbconnectionSQL.Dispose();
                }
            }

            return id;
        }
        
        /// <summary>
        /// Updates the MediasI row whose compteur matches computer.compteur. A date without a value
        /// is left out of SET, so the stored startD or endD is kept rather than cleared; through
        /// this method a stored date can be replaced but never set back to NULL. Returns true once
        /// the statement runs, even when no row matched.
        /// </summary>
        public bool saveMediasISQL(TVToolsResponseMediasIEVW computer, ref string errorT)
        {
            SqlConnection dbconnectionSQL = null;
            bool isok = false;
            if (ok != 1)
            {
                return isok;
            }

            try
            {
                dbconnectionSQL = new SqlConnection(myConnectionString);
                if (dbconnectionSQL != null)
                {
                    dbconnectionSQL.Open();

                    // idTVT is written unquoted while maxCount further down is quoted; both end up
                    // as literals inside the text.
                    string sSQL = "UPDATE MediasI SET [idTVT]=" + computer.idTVT + ",[Title]=@Title,[filename]=@filename";

                    // Each optional SET item is added only when its date has a value, matching the
                    // parameter added for it below.
                    if (computer.startD != null)
                    {
                        sSQL += ",[startD]=@maDate";
                    }
                    if (computer.endD != null)
                    {
                        sSQL += ",[endD]=@maDate1";
                    }
                    sSQL += ",[maxCount]='" + computer.maxCount + "',[param1]=@param1,[param2]=@param2,[param3]=@param3,[param4]=@param4";
                    // compteur is written unquoted into the WHERE clause and picks the single row
                    // to change.
                    sSQL += " WHERE (([compteur])=" + computer.compteur+");";

                    SqlCommand scc = new SqlCommand(sSQL);

                    // Added under the same conditions as the SET items above, so every placeholder
                    // in the text has a value.
                    if (computer.startD != null)
                    {
                        scc.Parameters.Add("@maDate", System.Data.SqlDbType.DateTime).Value = (DateTime)computer.startD;
                    }
                    if (computer.endD != null)
                    {
                        scc.Parameters.Add("@maDate1", System.Data.SqlDbType.DateTime).Value = (DateTime)computer.endD;
                    }

                    // Same text rule as everywhere in this file: null or empty becomes an empty
                    // string, never NULL.
                    if ((computer.Title == null) || (computer.Title == "")) scc.Parameters.Add("@Title", System.Data.SqlDbType.NVarChar, 255).Value = "";
                    else
                    {
                        int length = computer.Title.Length;
                        length++;
                        scc.Parameters.Add("@Title", System.Data.SqlDbType.NVarChar, length * 2).Value = computer.Title;
                    }
                    if ((computer.filename == null) || (computer.filename == "")) scc.Parameters.Add("@filename", System.Data.SqlDbType.NVarChar, 255).Value = "";
                    else
                    {
                        int length = computer.filename.Length;
                        length++;
                        scc.Parameters.Add("@filename", System.Data.SqlDbType.NVarChar, length * 2).Value = computer.filename;
                    }
                    if ((computer.param1 == null) || (computer.param1 == "")) scc.Parameters.Add("@param1", System.Data.SqlDbType.NVarChar, 255).Value = "";
                    else
                    {
                        int length = computer.param1.Length;
                        length++;
                        scc.Parameters.Add("@param1", System.Data.SqlDbType.NVarChar, length * 2).Value = computer.param1;
                    }
                    if ((computer.param2 == null) || (computer.param2 == "")) scc.Parameters.Add("@param2", System.Data.SqlDbType.NVarChar, 255).Value = "";
                    else
                    {
                        int length = computer.param2.Length;
                        length++;
                        scc.Parameters.Add("@param2", System.Data.SqlDbType.NVarChar, length * 2).Value = computer.param2;
                    }
                    if ((computer.param3 == null) || (computer.param3 == "")) scc.Parameters.Add("@param3", System.Data.SqlDbType.NVarChar, 255).Value = "";
                    else
                    {
                        int length = computer.param3.Length;
                        length++;
                        scc.Parameters.Add("@param3", System.Data.SqlDbType.NVarChar, length * 2).Value = computer.param3;
                    }
                    if ((computer.param4 == null) || (computer.param4 == "")) scc.Parameters.Add("@param4", System.Data.SqlDbType.NVarChar, 255).Value = "";
                    else
                    {
                        int length = computer.param4.Length;
                        length++;
                        scc.Parameters.Add("@param4", System.Data.SqlDbType.NVarChar, length * 2).Value = computer.param4;
                    }
                    scc.Connection = dbconnectionSQL;

                    // The count of affected rows is not used; true below means only that no
                    // exception occurred.
                    int rowsaffected = scc.ExecuteNonQuery();
                    scc.Dispose();

                    isok = true;
                }
            }
            catch (System.Exception ex)
            {
                // Only errorT is set; this method writes nothing to AjouteDebugSQL.
                errorT = ex.Message;
            }
            finally
            {
                if (dbconnectionSQL != null)
                {
                    if (dbconnectionSQL.State == ConnectionState.Open)
                        dbconnectionSQL.Close();
                    dbconnectionSQL.Dispose();
                }
            }

            return isok;
        }

        #endregion Gestion des Medias I

        #region Gestion des Medias Infos
        /// <summary>
        /// Empties MediasInfo, or with mode 1 removes only rows whose startD lies more than fifteen
        /// days before now. Any mode other than 1, including the default 0, removes every row.
        /// Returns nothing, so the caller can tell a failure only from errorT, which is set only
        /// when an exception occurs.
        /// </summary>
        public void deleteMediasInfoSQL( ref string errorT, int mode=0)
        {
            SqlConnection dbconnectionSQL = null;
            if (ok != 1)
            {
                return;
            }

            try
            {
                dbconnectionSQL = new SqlConnection(myConnectionString);
                if (dbconnectionSQL != null)
                {
                    dbconnectionSQL.Open();
                    // The default statement deletes all rows; only mode 1 replaces it with a
                    // filtered one.
                    string sSQL = "DELETE FROM MediasInfo;";
                    switch (mode)
                    {
                        // Only mode 1 has a case; every other value keeps the unconditional DELETE
                        // set just above.
                        case 1: sSQL = "DELETE FROM MediasInfo WHERE MediasInfo.startD<@maDate;"; break;
                    }
                    SqlCommand scc = new SqlCommand(sSQL);
                    if (mode == 1)
                    {
                        // The cutoff is local now minus 15 days: a call at 10:00 deletes rows
                        // whose startD is earlier than 10:00 fifteen days back. Rows whose startD
                        // is NULL fail the comparison and are kept.
                        System.DateTime maDate = System.DateTime.Now;
                        maDate=maDate.AddDays(-15);
                        // The parameter is added only in mode 1, the only statement that contains
                        // @maDate.
                        scc.Parameters.Add("@maDate", System.Data.SqlDbType.DateTime).Value = maDate;
                    }
                    scc.Connection = dbconnectionSQL;

                    int rowsaffected = scc.ExecuteNonQuery();
                    scc.Dispose();
                    
                }
            }
            catch (System.Exception ex)
            {
                // Logged through AjouteDebugSQL as well as returned in errorT.
                AjouteDebugSQL("deleteMediasInfoSQL error=" + ex.Message);
                errorT = ex.Message;
            }
            finally
            {
                if (dbconnectionSQL != null)
                {
                    if (dbconnectionSQL.State == ConnectionState.Open)
                        dbconnectionSQL.Close();
                    dbconnectionSQL.Dispose();
                }
            }

            return;
        }

        /// <summary>
        /// Reads every MediasInfo row, sorted by startD, into new TVToolsResponseMediasInfoEVW
        /// objects. SQL Server sorts NULL first in ascending order, so rows without a startD come
        /// at the front. Returns an empty list when ok is not 1, and the rows read so far plus a
        /// message in errorT when an error occurs part way.
        /// </summary>
        public List<TVToolsResponseMediasInfoEVW> getMediasInfoListSQL(int status, ref string errorT)
        {
            List<TVToolsResponseMediasInfoEVW> theMedias = new List<TVToolsResponseMediasInfoEVW>();
            SqlConnection dbconnectionSQL = null;
            if (ok != 1)
            {
                return theMedias;
            }

            try
            {
                dbconnectionSQL = new SqlConnection(myConnectionString);
                if (dbconnectionSQL != null)
                {
                    dbconnectionSQL.Open();

                    string sSQL = "";
                    // SELECT * with positional reads makes the code depend on MediasInfo having
                    // the same column order as MediasI.
                    sSQL = "SELECT * FROM MediasInfo ORDER BY MediasInfo.startD;";

                    SqlCommand scc = new SqlCommand(sSQL);
                    scc.Connection = dbconnectionSQL;

                    SqlDataReader readerRows = scc.ExecuteReader();
                    // Same column positions as the MediasI reader: 0 compteur, 1 idTVT, 2 Title, 3
                    // filename, 4 startD, 5 endD, 6 maxCount, 7 to 10 param1 to param4; NULL
                    // columns leave the field untouched.
                    while (readerRows.Read())
                    {
                        TVToolsResponseMediasInfoEVW cl = new TVToolsResponseMediasInfoEVW();
                        if (!readerRows.IsDBNull(0)) cl.compteur = readerRows.GetInt32(0);
                        if (!readerRows.IsDBNull(1)) cl.idTVT = readerRows.GetInt32(1);
                        if (!readerRows.IsDBNull(2)) cl.Title = readerRows.GetString(2);
                        if (!readerRows.IsDBNull(3)) cl.filename = readerRows.GetString(3);

                        if (!readerRows.IsDBNull(4)) cl.startD = readerRows.GetDateTime(4);
                        if (!readerRows.IsDBNull(5)) cl.endD = readerRows.GetDateTime(5);
                        if (!readerRows.IsDBNull(6)) cl.maxCount = readerRows.GetInt32(6);
                        if (!readerRows.IsDBNull(7)) cl.param1 = readerRows.GetString(7);
                        if (!readerRows.IsDBNull(8)) cl.param2 = readerRows.GetString(8);
                        if (!readerRows.IsDBNull(9)) cl.param3 = readerRows.GetString(9);
                        if (!readerRows.IsDBNull(10)) cl.param4 = readerRows.GetString(10);
                        theMedias.Add(cl);
                    }
                    // Closed here on success; on an exception the finally block closes the
                    // connection instead.
                    readerRows.Close();
                    readerRows.Dispose();
                }
            }
            catch (System.Exception ex)
            {
                AjouteDebugSQL("getMediasInfoListSQL error=" + ex.Message);
                errorT = ex.Message;
            }
            finally
            {
                if (dbconnectionSQL != null)
                {
                    if (dbconnectionSQL.State == ConnectionState.Open)
                        dbconnectionSQL.Close();
                    dbconnectionSQL.Dispose();
                }
            }
            return theMedias;
        }

        /// <summary>
        /// Adds one MediasInfo row the same way as the MediasI insert and returns its identity
        /// value. Returns 0 when ok is not 1 or when the insert or identity read throws, with the
        /// message in errorT. startD and endD are included only when they have a value.
        /// </summary>
        public int insertMediasInfoSQL(TVToolsResponseMediasInfoEVW computer, ref string errorT)
        {
            SqlConnection dbconnectionSQL = null;
            int id = 0;
            if (ok != 1)
            {
                return 0;
            }
            try
            {
                dbconnectionSQL = new SqlConnection(myConnectionString);
                if (dbconnectionSQL != null)
                {
                    dbconnectionSQL.Open();
                    // The optional columns startD and endD follow the fixed ones, in the same
                    // order as their placeholders below.
                    string sSQL = "INSERT INTO MediasInfo([idTVT],[Title],[filename],[maxCount],[param1],[param2],[param3],[param4]";
                    if (computer.startD != null) sSQL += ",[startD]";
                    if (computer.endD != null) sSQL += ",[endD]";

                    sSQL += ") VALUES (";
                    // idTVT and maxCount are embedded as quoted literals; the text fields are
                    // bound as parameters.
                    sSQL += "'" + computer.idTVT + "',";
                    sSQL += "@Title,";
                    sSQL += "@filename,";
                    sSQL += "'" + computer.maxCount + "',";
                    sSQL += "@param1,";
                    sSQL += "@param2,";
                    sSQL += "@param3,";
                    sSQL += "@param4";
                    // The placeholders are appended under the same conditions as the columns
                    // above, so a date never shifts into the other date's column.
                    if (computer.startD != null)
                    {
                        sSQL += ",@maDate";
                    }
                    if (computer.endD != null)
                    {
                        sSQL += ",@maDate1";
                    }
                    sSQL += ");";

                    SqlCommand scc = new SqlCommand(sSQL);
                    // Date parameters are added only when their placeholder is in the text; the
                    // cast unwraps the value.
                    if (computer.startD != null)
                    {
                        scc.Parameters.Add("@maDate", System.Data.SqlDbType.DateTime).Value = (DateTime)computer.startD;
                    }
                    if (computer.endD != null)
                    {
                        scc.Parameters.Add("@maDate1", System.Data.SqlDbType.DateTime).Value = (DateTime)computer.endD;
                    }

                    // Null or empty text is sent as an empty string with size 255; other text gets
                    // size (length + 1) * 2, for example 10 characters give 22.
                    if ((computer.Title == null) || (computer.Title == "")) scc.Parameters.Add("@Title", System.Data.SqlDbType.NVarChar, 255).Value = "";
                    else
                    {
                        int length = computer.Title.Length;
                        length++;
                        scc.Parameters.Add("@Title", System.Data.SqlDbType.NVarChar, length * 2).Value = computer.Title;
                    }
                    if ((computer.filename == null) || (computer.filename == "")) scc.Parameters.Add("@filename", System.Data.SqlDbType.NVarChar, 255).Value = "";
                    else
                    {
                        int length = computer.filename.Length;
                        length++;
                        scc.Parameters.Add("@filename", System.Data.SqlDbType.NVarChar, length * 2).Value = computer.filename;
                    }
                    if ((computer.param1 == null) || (computer.param1 == "")) scc.Parameters.Add("@param1", System.Data.SqlDbType.NVarChar, 255).Value = "";
                    else
                    {
                        int length = computer.param1.Length;
                        length++;
                        scc.Parameters.Add("@param1", System.Data.SqlDbType.NVarChar, length * 2).Value = computer.param1;
                    }
                    if ((computer.param2 == null) || (computer.param2 == "")) scc.Parameters.Add("@param2", System.Data.SqlDbType.NVarChar, 255).Value = "";
                    else
                    {
                        int length = computer.param2.Length;
                        length++;
                        scc.Parameters.Add("@param2", System.Data.SqlDbType.NVarChar, length * 2).Value = computer.param2;
                    }
                    if ((computer.param3 == null) || (computer.param3 == "")) scc.Parameters.Add("@param3", System.Data.SqlDbType.NVarChar, 255).Value = "";
                    else
                    {
                        int length = computer.param3.Length;
                        length++;
                        scc.Parameters.Add("@param3", System.Data.SqlDbType.NVarChar, length * 2).Value = computer.param3;
                    }
                    if ((computer.param4 == null) || (computer.param4 == "")) scc.Parameters.Add("@param4", System.Data.SqlDbType.NVarChar, 255).Value = "";
                    else
                    {
                        int length = computer.param4.Length;
                        length++;
                        scc.Parameters.Add("@param4", System.Data.SqlDbType.NVarChar, length * 2).Value = computer.param4;
                    }
                    scc.Connection = dbconnectionSQL;


                    // The insert must run before the identity query so @@Identity refers to this
                    // row on this connection.
                    int rowsaffected = scc.ExecuteNonQuery();
                    sSQL = "Select @@Identity";
                    scc.CommandText = sSQL;
                    // The identity value becomes the return value; a failure here leaves the
                    // inserted row in place while 0 is returned.
                    id = Convert.ToInt32(scc.ExecuteScalar());
                    scc.Dispose();
                }
            }
            catch (System.Exception ex)
            {
                // Only errorT is set here; nothing goes to AjouteDebugSQL.
                errorT = ex.Message;
            }
            finally
            {
                if (dbconnectionSQL != null)
                {
                    if (dbconnectionSQL.State == ConnectionState.Open)
                        dbconnectionSQL.Close();
                    dbconnectionSQL.Dispose();
                }
            }

            return id;
        }

        /// <summary>
        /// Updates the MediasInfo row whose compteur matches computer.compteur, with the same rules
        /// as saveMediasISQL. A date without a value is left out of SET, so the stored date is
        /// kept. Returns true once the statement runs, even when no row matched, and false when ok
        /// is not 1 or on error.
        /// </summary>
        public bool saveMediasInfoSQL(TVToolsResponseMediasInfoEVW computer, ref string errorT)
        {
            SqlConnection dbconnectionSQL = null;
            bool isok = false;
            if (ok != 1)
            {
                return isok;
            }

            try
            {
                dbconnectionSQL = new SqlConnection(myConnectionString);
                if (dbconnectionSQL != null)
                {
                    dbconnectionSQL.Open();

                    // idTVT is written unquoted into the text; Title and filename are bound as
                    // parameters.
                    string sSQL = "UPDATE MediasInfo SET [idTVT]=" + computer.idTVT + ",[Title]=@Title,[filename]=@filename";

                    // An optional SET item is added only when its date has a value; the stored
                    // date is otherwise kept.
                    if (computer.startD != null)
                    {
                        sSQL += ",[startD]=@maDate";
                    }
                    if (computer.endD != null)
                    {
                        sSQL += ",[endD]=@maDate1";
                    }
                    // maxCount is written as a quoted literal while the four params are
                    // parameters.
                    sSQL += ",[maxCount]='" + computer.maxCount + "',[param1]=@param1,[param2]=@param2,[param3]=@param3,[param4]=@param4";
                    // The row is chosen by compteur, written unquoted into the text.
                    sSQL += " WHERE (([compteur])=" + computer.compteur + ");";

                    SqlCommand scc = new SqlCommand(sSQL);

                    // Added under the same conditions as the SET items, so each placeholder in the
                    // text has a matching parameter.
                    if (computer.startD != null)
                    {
                        scc.Parameters.Add("@maDate", System.Data.SqlDbType.DateTime).Value = (DateTime)computer.startD;
                    }
                    if (computer.endD != null)
                    {
                        scc.Parameters.Add("@maDate1", System.Data.SqlDbType.DateTime).Value = (DateTime)computer.endD;
                    }

                    // Same text handling as everywhere in this file: null or empty becomes an
                    // empty string with size 255.
                    if ((computer.Title == null) || (computer.Title == "")) scc.Parameters.Add("@Title", System.Data.SqlDbType.NVarChar, 255).Value = "";
                    else
                    {
                        int length = computer.Title.Length;
                        length++;
                        scc.Parameters.Add("@Title", System.Data.SqlDbType.NVarChar, length * 2).Value = computer.Title;
                    }
                    if ((computer.filename == null) || (computer.filename == "")) scc.Parameters.Add("@filename", System.Data.SqlDbType.NVarChar, 255).Value = "";
                    else
                    {
                        int length = computer.filename.Length;
                        length++;
                        scc.Parameters.Add("@filename", System.Data.SqlDbType.NVarChar, length * 2).Value = computer.filename;
                    }
                    if ((computer.param1 == null) || (computer.param1 == "")) scc.Parameters.Add("@param1", System.Data.SqlDbType.NVarChar, 255).Value = "";
                    else
                    {
                        int length = computer.param1.Length;
                        length++;
                        scc.Parameters.Add("@param1", System.Data.SqlDbType.NVarChar, length * 2).Value = computer.param1;
                    }
                    if ((computer.param2 == null) || (computer.param2 == "")) scc.Parameters.Add("@param2", System.Data.SqlDbType.NVarChar, 255).Value = "";
                    else
                    {
                        int length = computer.param2.Length;
                        length++;
                        scc.Parameters.Add("@param2", System.Data.SqlDbType.NVarChar, length * 2).Value = computer.param2;
                    }
                    if ((computer.param3 == null) || (computer.param3 == "")) scc.Parameters.Add("@param3", System.Data.SqlDbType.NVarChar, 255).Value = "";
                    else
                    {
                        int length = computer.param3.Length;
                        length++;
                        scc.Parameters.Add("@param3", System.Data.SqlDbType.NVarChar, length * 2).Value = computer.param3;
                    }
                    if ((computer.param4 == null) || (computer.param4 == "")) scc.Parameters.Add("@param4", System.Data.SqlDbType.NVarChar, 255).Value = "";
                    else
                    {
                        int length = computer.param4.Length;
                        length++;
                        scc.Parameters.Add("@param4", System.Data.SqlDbType.NVarChar, length * 2).Value = computer.param4;
                    }
                    scc.Connection = dbconnectionSQL;

                    // The number of changed rows is not looked at; an update matching no compteur
                    // still leads to true.
                    int rowsaffected = scc.ExecuteNonQuery();
                    scc.Dispose();

                    isok = true;
                }
            }
            catch (System.Exception ex)
            {
                // Only errorT is set; this method writes nothing to AjouteDebugSQL.
                errorT = ex.Message;
            }
            finally
            {
                if (dbconnectionSQL != null)
                {
                    if (dbconnectionSQL.State == ConnectionState.Open)
                        dbconnectionSQL.Close();
                    dbconnectionSQL.Dispose();
                }
            }

            return isok;
        }

        #endregion Gestion des Medias Infos
    }
}

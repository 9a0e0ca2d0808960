/*
 * Reads and writes rows of the Customers and MediasI tables of a SQL Server Compact database
 * through SqlCeConnection. Each method opens its own connection from myConnectionString, does one
 * job, and closes and disposes that connection in a finally block, so no connection is shared
 * between calls. The list readers copy columns by position into response objects. The insert and
 * update methods build SQL text in which numbers and dates are quoted literals and text fields are
 * ? markers, bound by parameters added in marker order. Every method first checks the field ok and
 * returns an empty or zero result when it is not 1. Errors are not thrown but reported through the
 * errorT reference.
 */
namespace everyWhereDatabase
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlServerCe;

    public partial class TVToolsEveryWhereDatabase
    {
        /// <summary>
        /// Returns customers as response objects. A status of 0 reads every customer sorted by
        /// LastName; any other value reads only the rows whose Status equals it, sorted by
        /// FirstName. If an exception occurs, the rows already read stay in the returned list and
        /// errorT holds the message. When ok is not 1 the list is empty and errorT is left as the
        /// caller passed it.
        /// </summary>
        public List<QuaviZo.sources.TVToolsResponseCustomerEVW> getCustomerListCE(int status, ref string errorT)
        {
            List<QuaviZo.sources.TVToolsResponseCustomerEVW> myList = new List<QuaviZo.sources.TVToolsResponseCustomerEVW>();

            SqlCeConnection conn = null;

            // This return leaves errorT untouched, so an empty list with an unchanged errorT can
            // come either from this check or from a query that found no rows.
            if (ok != 1)
            {
                // pas connecté
                return myList;
            }

            try
            {
                conn = new SqlCeConnection(myConnectionString);
                if (conn != null)
                {
                    conn.Open();
                    string SQL = "";
                    // The int status is written into the text as digits, so status 2 yields WHERE
                    // (Customers.Status=2). The two branches also differ in their sort column,
                    // LastName versus FirstName.
                    if (status == 0)
                        SQL = "SELECT * FROM Customers ORDER BY Customers.LastName;";
                    else
                        SQL = "SELECT * FROM Customers WHERE (Customers.Status=" + status + ") ORDER BY Customers.FirstName;";

                    SqlCeCommand comma = new SqlCeCommand(SQL);
                    comma.Connection = conn;
                    // SELECT * returns columns in the table's own order, and every GetXxx call
                    // below depends on that order.
                    SqlCeDataReader reader = comma.ExecuteReader();
                    while (reader.Read())
                    {
                        QuaviZo.sources.TVToolsResponseCustomerEVW response = new QuaviZo.sources.TVToolsResponseCustomerEVW();

                        // Each of the 24 columns, positions 0 to 23, is copied only when it is not
                        // NULL, so a NULL column leaves the property at the response type's
                        // default. Adding, removing or reordering a column in Customers shifts
                        // every mapping after that column.
                        if (!reader.IsDBNull(0)) response.counter = reader.GetInt32(0);
                        if (!reader.IsDBNull(1)) response.Title = reader.GetInt32(1);

                        if (!reader.IsDBNull(2)) response.FirstName = reader.GetString(2);
                        if (!reader.IsDBNull(3)) response.LastName = reader.GetString(3);
                        if (!reader.IsDBNull(4)) response.Address1 = reader.GetString(4);
                        if (!reader.IsDBNull(5)) response.Address2 = reader.GetString(5);
                        if (!reader.IsDBNull(6)) response.Town = reader.GetString(6);
                        if (!reader.IsDBNull(7)) response.Zip = reader.GetString(7);
                        if (!reader.IsDBNull(8)) response.State = reader.GetString(8);
                        if (!reader.IsDBNull(9)) response.Country = reader.GetInt32(9);
                        if (!reader.IsDBNull(10)) response.Language = reader.GetInt32(10);

                        if (!reader.IsDBNull(11)) response.Location = reader.GetInt32(11);
                        if (!reader.IsDBNull(12)) response.Tariff = reader.GetInt32(12);

                        if (!reader.IsDBNull(13)) response.Status = reader.GetInt32(13);
                        if (!reader.IsDBNull(14)) response.PIN = reader.GetString(14);
                        // RightStart and RightEnd come back as DateTime. Values written by
                        // insertCustomerCE and saveCustomerCE carry only minutes, so their seconds
                        // read back as zero.
                        if (!reader.IsDBNull(15)) response.RightStart = reader.GetDateTime(15);
                        if (!reader.IsDBNull(16)) response.RightEnd = reader.GetDateTime(16);
                        if (!reader.IsDBNull(17)) response.LocationName = reader.GetString(17);
                        if (!reader.IsDBNull(18)) response.TariffName = reader.GetString(18);
                        if (!reader.IsDBNull(19)) response.customerGroup = reader.GetInt32(19);
                        if (!reader.IsDBNull(20)) response.customerGroupName = reader.GetString(20);
                        if (!reader.IsDBNull(21)) response.company = reader.GetInt32(21);
                        if (!reader.IsDBNull(22)) response.companyName = reader.GetString(22);

                        if (!reader.IsDBNull(23)) response.kodiLanguage = reader.GetInt32(23);

                        myList.Add(response);
                    }

                    // The reader is closed here, before the finally block closes the connection it
                    // runs on.
                    reader.Close();
                    reader.Dispose();
                }
            }
            catch (Exception ex)
            {
                // The exception is not rethrown. Its message replaces errorT, and the method goes
                // on to the finally block and returns whatever list it has built.
                errorT = ex.Message;
            }
            finally
            {
                // Runs on success and on failure alike, so a connection created above is released
                // on every path. Close is only called while the connection is open; Dispose is
                // called in both cases.
                if (conn != null)
                {
                    if (conn.State == ConnectionState.Open)
                        conn.Close();
                    conn.Dispose();
                }
            }
            return myList;
        }

        public int insertCustomerCE(QuaviZo.sources.TVToolsResponseCustomerEVW computer, ref string errorT)
        {
            SqlCeConnection conn = null;
            int ID_val = 0;

            if (ok != 1)
            {
                // pas connecté
                return 0;
            }

            try
            {
                conn = new SqlCeConnection(myConnectionString);

                if (conn != null)
                {
                    conn.Open();

                    // The column list must match the VALUES list built below, item by item. Title,
                    // Country, Language, Tariff, Status, Location, customerGroup, company and
                    // kodiLanguage become quoted literals; the twelve text columns become ?
                    // markers.
                    string SQL = "INSERT INTO Customers([Title],[FirstName],[LastName],[Address1],[Address2],[Town],[Zip],[State],[Country],[Language],[Tariff],[Status],[PIN],[Location],[LocationName],[TariffName],[customerGroup],[customerGroupName],[company],[companyName],[kodiLanguage]";

                    // Each date column is named only when its nullable value is set. The same
                    // tests are repeated when the values are appended, which keeps the number of
                    // columns equal to the number of values. For example, with only RightEnd set,
                    // the list ends with [RightEnd] and gets exactly one date value.
                    if (computer.RightStart != null) SQL = SQL + ",[RightStart]";
                    if (computer.RightEnd != null) SQL = SQL + ",[RightEnd]";

                    SQL = SQL + ") VALUES (";

                    // Numbers go in as quoted literals, so a Title of 3 becomes '3', and the
                    // database converts that text to the column type.
                    SQL = SQL + "'" + computer.Title + "',";

                    // These seven markers stand for FirstName, LastName, Address1, Address2, Town,
                    // Zip and State, in that order. The markers carry no names, so the parameters
                    // added below must follow the same sequence.
                    SQL = SQL + "?,";
                    SQL = SQL + "?,";
                    SQL = SQL + "?,";
                    SQL = SQL + "?,";
                    SQL = SQL + "?,";
                    SQL = SQL + "?,";
                    SQL = SQL + "?,";

                    SQL = SQL + "'" + computer.Country + "',";
                    SQL = SQL + "'" + computer.Language + "',";
                    SQL = SQL + "'" + computer.Tariff + "',";
                    SQL = SQL + "'" + computer.Status + "',";
                    // The PIN marker sits between Status and Location, as in the column list.
                    SQL = SQL + "?,";

                    SQL = SQL + "'" + computer.Location + "',";

                    // These two markers are LocationName and TariffName, the ninth and tenth
                    // parameters added below.
                    SQL = SQL + "?,";
                    SQL = SQL + "?,";

                    SQL = SQL + "'" + computer.customerGroup + "',";

                    // This marker is customerGroupName, the eleventh parameter.
                    SQL = SQL + "?,";

                    SQL = SQL + "'" + computer.company+ "',";

                    // This marker is companyName, the twelfth and last parameter.
                    SQL = SQL + "?,";

                    // kodiLanguage ends the fixed values without a trailing comma, because each
                    // optional date value below brings its own leading comma.
                    SQL = SQL + "'" + computer.kodiLanguage + "'";

                    SqlCeCommand command;

                    if (computer.RightStart != null)
                    {
                        DateTime dt = (DateTime)computer.RightStart;
                        // The "yyyy-MM-dd HH:mm" format drops seconds, so a time of 14:05:37 is
                        // stored as 14:05.
                        string data_start_str = dt.ToString("yyyy-MM-dd HH:mm");
                        SQL = SQL + ",'" + data_start_str + "'";
                    }

                    if (computer.RightEnd != null)
                    {
                        DateTime dt = (DateTime)computer.RightEnd;
                        string data_end_str = dt.ToString("yyyy-MM-dd HH:mm");
                        SQL = SQL + ",'" + data_end_str + "'";
                    }

                    // Closes the VALUES list after the optional dates, so the statement stays well
                    // formed whether zero, one or two dates were added.
                    SQL = SQL + ");";

                    command = new SqlCeCommand(SQL);

                    // Null and empty text are both bound as an empty string with size 255, so the
                    // column receives "" rather than a database NULL.
                    if ((computer.FirstName == null) || (computer.FirstName == ""))
                    {
                        command.Parameters.Add("@FirstName", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        // For any other text the declared size is (length + 1) * 2. A FirstName of
                        // "abcd" gives 4, then 5, then a size of 10.
                        int lgth1 = computer.FirstName.Length;
                        lgth1++;
                        // The SQL text uses ? markers, not these @ names, so each value reaches
                        // the marker at the same position in the sequence of Add calls. Here that
                        // runs from FirstName first to companyName twelfth.
                        command.Parameters.Add("@FirstName", SqlDbType.NVarChar, lgth1 * 2).Value = computer.FirstName;
                    }

                    if ((computer.LastName == null) || (computer.LastName == ""))
                    {
                        command.Parameters.Add("@LastName", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lgth1 = computer.LastName.Length;
                        lgth1++;
                        command.Parameters.Add("@LastName", SqlDbType.NVarChar, lgth1 * 2).Value = computer.LastName;
                    }

                    if ((computer.Address1 == null) || (computer.Address1 == ""))
                    {
                        command.Parameters.Add("@Address1", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lgth1 = computer.Address1.Length;
                        lgth1++;
                        command.Parameters.Add("@Address1", SqlDbType.NVarChar, lgth1 * 2).Value = computer.Address1;
                    }

                    if ((computer.Address2 == null) || (computer.Address2 == ""))
                    {
                        command.Parameters.Add("@Address2", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lgth1 = computer.Address2.Length;
                        lgth1++;
                        command.Parameters.Add("@Address2", SqlDbType.NVarChar, lgth1 * 2).Value = computer.Address2;
                    }

                    if ((computer.Town == null) || (computer.Town == ""))
                    {
                        command.Parameters.Add("@Town", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lgth1 = computer.Town.Length;
                        lgth1++;
                        command.Parameters.Add("@Town", SqlDbType.NVarChar, lgth1 * 2).Value = computer.Town;
                    }

                    if ((computer.Zip == null) || (computer.Zip == ""))
                    {
                        command.Parameters.Add("@Zip", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lgth1 = computer.Zip.Length;
                        lgth1++;
                        command.Parameters.Add("@Zip", SqlDbType.NVarChar, lgth1 * 2).Value = computer.Zip;
                    }

                    if ((computer.State == null) || (computer.State == ""))
                    {
                        command.Parameters.Add("@State", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lgth1 = computer.State.Length;
                        lgth1++;
                        command.Parameters.Add("@State", SqlDbType.NVarChar, lgth1 * 2).Value = computer.State;
                    }

                    if ((computer.PIN == null) || (computer.PIN == ""))
                    {
                        command.Parameters.Add("@PIN", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lgth1 = computer.PIN.Length;
                        lgth1++;
                        command.Parameters.Add("@PIN", SqlDbType.NVarChar, lgth1 * 2).Value = computer.PIN;
                    }

                    if ((computer.LocationName == null) || (computer.LocationName == ""))
                    {
                        command.Parameters.Add("@LocationName", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lgth1 = computer.LocationName.Length;
                        lgth1++;
                        command.Parameters.Add("@LocationName", SqlDbType.NVarChar, lgth1 * 2).Value = computer.LocationName;
                    }

                    if ((computer.TariffName == null) || (computer.TariffName == ""))
                    {
                        command.Parameters.Add("@TariffName", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lgth1 = computer.TariffName.Length;
                        lgth1++;
                        command.Parameters.Add("@TariffName", SqlDbType.NVarChar, lgth1 * 2).Value = computer.TariffName;
                    }

                    if ((computer.customerGroupName == null) || (computer.customerGroupName == ""))
                    {
                        command.Parameters.Add("@customerGroupName", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lgth1 = computer.customerGroupName.Length;
                        lgth1++;
                        command.Parameters.Add("@customerGroupName", SqlDbType.NVarChar, lgth1 * 2).Value = computer.customerGroupName;
                    }

                    if ((computer.companyName == null) || (computer.companyName == ""))
                    {
                        command.Parameters.Add("@companyName", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lgth1 = computer.companyName.Length;
                        lgth1++;
                        command.Parameters.Add("@companyName", SqlDbType.NVarChar, lgth1 * 2).Value = computer.companyName;
                    }

                    // The INSERT runs only after all twelve parameters exist, on the connection
                    // opened above.
                    command.Connection = conn;
                    command.ExecuteNonQuery();

                    // The same command and the same open connection are reused for @@Identity,
                    // which returns the last identity value produced on that connection. Running
                    // it after the connection is closed, or on a new connection, would not see
                    // this insert.
                    SQL = "Select @@Identity";
                    command.CommandText = SQL;

                    // Convert.ToInt32 turns the scalar into the returned key. If it throws, the
                    // catch below keeps ID_val at 0 even though the INSERT has already been
                    // executed.
                    ID_val = System.Convert.ToInt32(command.ExecuteScalar());
                    command.Dispose();
                }
            }
            catch (Exception ex)
            {
                // errorT gets the message, and ID_val stays 0 for any failure up to the identity
                // read.
                errorT = ex.Message;
            }
            finally
            {
                if (conn != null)
                {
                    if (conn.State == ConnectionState.Open)
                        conn.Close();
                    conn.Dispose();
                }
            }
            return ID_val;
        }

        /// <summary>
        /// Updates the customer row whose compteur column equals computer.counter and rewrites
        /// every column named in SET from the object's values. Returns true once the UPDATE has run
        /// without an exception. The affected-row count is not checked, so true is also returned
        /// when no row had that counter.
        /// </summary>
        public bool saveCustomerCE(QuaviZo.sources.TVToolsResponseCustomerEVW computer, ref string errorT)
        {
            SqlCeConnection conn = null;
            bool retour = false;

            // Returns false without setting errorT, so false alone does not tell this case from a
            // failed update.
            if (ok != 1)
            {
                // pas connecté
                return retour;
            }

            try
            {
                conn = new SqlCeConnection(myConnectionString);

                if (conn != null)
                {
                    conn.Open();

                    // The SET order is: Title as a literal; seven markers; Country, Language,
                    // Tariff and Status as literals; the PIN marker; the optional dates; Location;
                    // two markers; customerGroup; a marker; company; a marker; kodiLanguage. The
                    // twelve markers appear in the same order as in insertCustomerCE, and the Add
                    // calls below follow that order.
                    string SQL = "UPDATE Customers SET  [Title]='" + computer.Title + "'";
                    SQL = SQL + ",[FirstName]=?";
                    SQL = SQL + ",[LastName]=?";
                    SQL = SQL + ",[Address1]=?";
                    SQL = SQL + ",[Address2]=?";
                    SQL = SQL + ",[Town]=?";
                    SQL = SQL + ",[Zip]=?";
                    SQL = SQL + ",[State]=?";

                    SQL = SQL + ",[Country]='" + computer.Country + "'";
                    SQL = SQL + ",[Language]='" + computer.Language + "'";
                    SQL = SQL + ",[Tariff]='" + computer.Tariff + "'";
                    SQL = SQL + ",[Status]='" + computer.Status + "'";

                    SQL = SQL + ",[PIN]=?";

                    // A date that is null on the object is left out of SET, so the stored date is
                    // kept. This method never sets RightStart or RightEnd back to NULL. Dates are
                    // cut to minutes, as in the insert.
                    if (computer.RightStart != null)
                    {
                        DateTime dt = (DateTime)computer.RightStart;
                        string data_start_str = dt.ToString("yyyy-MM-dd HH:mm");
                        SQL = SQL + ",[RightStart]='" + data_start_str + "'";
                    }

                    if (computer.RightEnd != null)
                    {
                        DateTime dt = (DateTime)computer.RightEnd;
                        string data_end_str = dt.ToString("yyyy-MM-dd HH:mm");
                        SQL = SQL + ",[RightEnd]='" + data_end_str + "'";
                    }

                    SQL = SQL + ",[Location]='" + computer.Location + "'";

                    SQL = SQL + ",[LocationName]=?";
                    SQL = SQL + ",[TariffName]=?";

                    SQL = SQL + ",[customerGroup]='" + computer.customerGroup + "'";

                    SQL = SQL + ",[customerGroupName]=?";

                    SQL = SQL + ",[company]='" + computer.company + "'";

                    SQL = SQL + ",[companyName]=?";

                    SQL = SQL + ",[kodiLanguage]='" + computer.kodiLanguage + "'";

                    // The key is compared as a quoted literal, so counter 42 gives WHERE
                    // (([compteur])='42').
                    SQL = SQL + " WHERE (([compteur])='" + computer.counter + "');";

                    SqlCeCommand command;

                    command = new SqlCeCommand(SQL);

                    // Same binding rule as the insert: null or empty becomes "" with size 255, and
                    // other text gets size (length + 1) * 2. The twelve Add calls run in marker
                    // order, FirstName through companyName.
                    if ((computer.FirstName == null) || (computer.FirstName == ""))
                    {
                        command.Parameters.Add("@FirstName", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lgth1 = computer.FirstName.Length;
                        lgth1++;
                        command.Parameters.Add("@FirstName", SqlDbType.NVarChar, lgth1 * 2).Value = computer.FirstName;
                    }

                    if ((computer.LastName == null) || (computer.LastName == ""))
                    {
                        command.Parameters.Add("@LastName", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lgth1 = computer.LastName.Length;
                        lgth1++;
                        command.Parameters.Add("@LastName", SqlDbType.NVarChar, lgth1 * 2).Value = computer.LastName;
                    }

                    if ((computer.Address1 == null) || (computer.Address1 == ""))
                    {
                        command.Parameters.Add("@Address1", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lgth1 = computer.Address1.Length;
                        lgth1++;
                        command.Parameters.Add("@Address1", SqlDbType.NVarChar, lgth1 * 2).Value = computer.Address1;
                    }

                    if ((computer.Address2 == null) || (computer.Address2 == ""))
                    {
                        command.Parameters.Add("@Address2", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lgth1 = computer.Address2.Length;
                        lgth1++;
                        command.Parameters.Add("@Address2", SqlDbType.NVarChar, lgth1 * 2).Value = computer.Address2;
                    }

                    if ((computer.Town == null) || (computer.Town == ""))
                    {
                        command.Parameters.Add("@Town", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lgth1 = computer.Town.Length;
                        lgth1++;
                        command.Parameters.Add("@Town", SqlDbType.NVarChar, lgth1 * 2).Value = computer.Town;
                    }

                    if ((computer.Zip == null) || (computer.Zip == ""))
                    {
                        command.Parameters.Add("@Zip", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lgth1 = computer.Zip.Length;
                        lgth1++;
                        command.Parameters.Add("@Zip", SqlDbType.NVarChar, lgth1 * 2).Value = computer.Zip;
                    }

                    if ((computer.State == null) || (computer.State == ""))
                    {
                        command.Parameters.Add("@State", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lgth1 = computer.State.Length;
                        lgth1++;
                        command.Parameters.Add("@State", SqlDbType.NVarChar, lgth1 * 2).Value = computer.State;
                    }

                    if ((computer.PIN == null) || (computer.PIN == ""))
                    {
                        command.Parameters.Add("@PIN", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lgth1 = computer.PIN.Length;
                        lgth1++;
                        command.Parameters.Add("@PIN", SqlDbType.NVarChar, lgth1 * 2).Value = computer.PIN;
                    }

                    if ((computer.LocationName == null) || (computer.LocationName == ""))
                    {
                        command.Parameters.Add("@LocationName", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lgth1 = computer.LocationName.Length;
                        lgth1++;
                        command.Parameters.Add("@LocationName", SqlDbType.NVarChar, lgth1 * 2).Value = computer.LocationName;
                    }

                    if ((computer.TariffName == null) || (computer.TariffName == ""))
                    {
                        command.Parameters.Add("@TariffName", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lgth1 = computer.TariffName.Length;
                        lgth1++;
                        command.Parameters.Add("@TariffName", SqlDbType.NVarChar, lgth1 * 2).Value = computer.TariffName;
                    }

                    if ((computer.customerGroupName == null) || (computer.customerGroupName == ""))
                    {
                        command.Parameters.Add("@customerGroupName", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lgth1 = computer.customerGroupName.Length;
                        lgth1++;
                        command.Parameters.Add("@customerGroupName", SqlDbType.NVarChar, lgth1 * 2).Value = computer.customerGroupName;
                    }

                    if ((computer.companyName == null) || (computer.companyName == ""))
                    {
                        command.Parameters.Add("@companyName", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lgth1 = computer.companyName.Length;
                        lgth1++;
                        command.Parameters.Add("@companyName", SqlDbType.NVarChar, lgth1 * 2).Value = computer.companyName;
                    }

                    // ExecuteNonQuery's row count is discarded.
                    command.Connection = conn;
                    command.ExecuteNonQuery();
                    command.Dispose();

                    // Set only after both ExecuteNonQuery and Dispose have returned, so any
                    // exception leaves the result false.
                    retour = true;
                }
            }
            catch (Exception ex)
            {
                // The message goes to errorT, and retour stays false.
                errorT = ex.Message;
            }
            finally
            {
                if (conn != null)
                {
                    if (conn.State == ConnectionState.Open)
                        conn.Close();
                    conn.Dispose();
                }
            }
            return retour;
        }


        /// <summary>
        /// Returns MediasI rows sorted by Title as response objects. It uses the same ok check,
        /// connection handling and partial-list behaviour on error as getCustomerListCE.
        /// </summary>
        public List<QuaviZo.sources.TVToolsResponseMediasIEVW> getMediasIListCE(int status, ref string errorT)
        {
            List<QuaviZo.sources.TVToolsResponseMediasIEVW> myList = new List<QuaviZo.sources.TVToolsResponseMediasIEVW>();

            SqlCeConnection conn = null;

            if (ok != 1)
            {
                // pas connecté
                return myList;
            }

            try
            {
                conn = new SqlCeConnection(myConnectionString);
                if (conn != null)
                {
                    conn.Open();
                    string SQL = "";

                    SQL = "SELECT * FROM MediasI ORDER BY MediasI.Title;";

                    SqlCeCommand comma = new SqlCeCommand(SQL);
                    comma.Connection = conn;
                    SqlCeDataReader reader = comma.ExecuteReader();
                    while (reader.Read())
                    {
                        QuaviZo.sources.TVToolsResponseMediasIEVW response = new QuaviZo.sources.TVToolsResponseMediasIEVW();

                        // Columns 0 to 10 are read by position, and NULL columns are skipped, so
                        // these positions must match the column order of MediasI.
                        if (!reader.IsDBNull(0)) response.compteur = reader.GetInt32(0);
                        if (!reader.IsDBNull(1)) response.idTVT = reader.GetInt32(1);

                        if (!reader.IsDBNull(2)) response.Title = reader.GetString(2);
                        if (!reader.IsDBNull(3)) response.filename = reader.GetString(3);
                        // startD and endD written by insertMediasICE carry only minutes, so their
                        // seconds read back as zero.
                        if (!reader.IsDBNull(4)) response.startD = reader.GetDateTime(4);
                        if (!reader.IsDBNull(5)) response.endD = reader.GetDateTime(5);
                        if (!reader.IsDBNull(6)) response.maxCount = reader.GetInt32(6);
                        if (!reader.IsDBNull(7)) response.param1 = reader.GetString(7);
                        if (!reader.IsDBNull(8)) response.param2 = reader.GetString(8);
                        if (!reader.IsDBNull(9)) response.param3 = reader.GetString(9);
                        if (!reader.IsDBNull(10)) response.param4 = reader.GetString(10);

                        myList.Add(response);
                    }

                    reader.Close();
                    reader.Dispose();
                }
            }
            catch (Exception ex)
            {
                // As in the customer reader, the message replaces errorT, and the rows read before
                // the failure are still returned.
                errorT = ex.Message;
            }
            finally
            {
                if (conn != null)
                {
                    if (conn.State == ConnectionState.Open)
                        conn.Close();
                    conn.Dispose();
                }
            }
            return myList;
        }

        /// <summary>
        /// Inserts one MediasI row and returns the identity value of the new row. The result is 0
        /// when ok is not 1 or when an exception is caught, and only the exception case sets
        /// errorT. compteur on the object is not sent.
        /// </summary>
        public int insertMediasICE(QuaviZo.sources.TVToolsResponseMediasIEVW computer, ref string errorT)
        {
            SqlCeConnection conn = null;
            int ID_val = 0;

            if (ok != 1)
            {
                // pas connecté
                return 0;
            }

            try
            {
                conn = new SqlCeConnection(myConnectionString);

                if (conn != null)
                {
                    conn.Open();

                    // Fixed columns come first and the optional date columns last. The values
                    // follow the same order, with idTVT and maxCount as quoted literals and the
                    // six text columns as ? markers.
                    string SQL = "INSERT INTO MediasI([idTVT],[Title],[filename],[maxCount],[param1],[param2],[param3],[param4]";

                    // Each date column is named only when its value is set, and the matching value
                    // is appended under the same test further down, which keeps the column and
                    // value counts equal.
                    if (computer.startD != null) SQL = SQL + ",[startD]";
                    if (computer.endD != null) SQL = SQL + ",[endD]";

                    SQL = SQL + ") VALUES (";

                    // idTVT is a quoted literal, so 7 is written as '7'.
                    SQL = SQL + "'" + computer.idTVT + "',";

                    // These two markers are Title and filename, the first and second parameters
                    // added below.
                    SQL = SQL + "?,";
                    SQL = SQL + "?,";
                    SQL = SQL + "'" + computer.maxCount + "',";
                    // These four markers are param1 to param4. The last one has no trailing comma,
                    // because each date value adds its own leading comma.
                    SQL = SQL + "?,";
                    SQL = SQL + "?,";
                    SQL = SQL + "?,";
                    SQL = SQL + "?";
                    SqlCeCommand command;

                    if (computer.startD != null)
                    {
                        // The date is cut to minutes by the "yyyy-MM-dd HH:mm" format, so 09:30:59
                        // is stored as 09:30.
                        DateTime dt = (DateTime)computer.startD;
                        string data_start_str = dt.ToString("yyyy-MM-dd HH:mm");
                        SQL = SQL + ",'" + data_start_str + "'";
                    }

                    if (computer.endD != null)
                    {
                        DateTime dt = (DateTime)computer.endD;
                        string data_end_str = dt.ToString("yyyy-MM-dd HH:mm");
                        SQL = SQL + ",'" + data_end_str + "'";
                    }

                    // Closes the VALUES list whether zero, one or two dates were added.
                    SQL = SQL + ");";

                    command = new SqlCeCommand(SQL);

                    // Six Add calls run in the order Title, filename, param1, param2, param3,
                    // param4, matching the six markers. Null or empty text becomes "" with size
                    // 255; other text gets size (length + 1) * 2, so an 8-character filename gets
                    // size 18.
                    if ((computer.Title == null) || (computer.Title == ""))
                    {
                        command.Parameters.Add("@Title", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lgth1 = computer.Title.Length;
                        lgth1++;
                        command.Parameters.Add("@Title", SqlDbType.NVarChar, lgth1 * 2).Value = computer.Title;
                    }

                    if ((computer.filename == null) || (computer.filename == ""))
                    {
                        command.Parameters.Add("@filename", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lgth1 = computer.filename.Length;
                        lgth1++;
                        command.Parameters.Add("@filename", SqlDbType.NVarChar, lgth1 * 2).Value = computer.filename;
                    }

                    if ((computer.param1 == null) || (computer.param1 == ""))
                    {
                        command.Parameters.Add("@param1", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lgth1 = computer.param1.Length;
                        lgth1++;
                        command.Parameters.Add("@param1", SqlDbType.NVarChar, lgth1 * 2).Value = computer.param1;
                    }

                    if ((computer.param2 == null) || (computer.param2 == ""))
                    {
                        command.Parameters.Add("@param2", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lgth1 = computer.param2.Length;
                        lgth1++;
                        command.Parameters.Add("@param2", SqlDbType.NVarChar, lgth1 * 2).Value = computer.param2;
                    }

                    if ((computer.param3 == null) || (computer.param3 == ""))
                    {
                        command.Parameters.Add("@param3", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lgth1 = computer.param3.Length;
                        lgth1++;
                        command.Parameters.Add("@param3", SqlDbType.NVarChar, lgth1 * 2).Value = computer.param3;
                    }

                    if ((computer.param4 == null) || (computer.param4 == ""))
                    {
                        command.Parameters.Add("@param4", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lgth1 = computer.param4.Length;
                        lgth1++;
                        command.Parameters.Add("@param4", SqlDbType.NVarChar, lgth1 * 2).Value = computer.param4;
                    }

                    // The INSERT runs on the connection opened above, which must stay open for the
                    // identity read that follows.
                    command.Connection = conn;
                    command.ExecuteNonQuery();

                    // Reuses the command on the same connection, so @@Identity sees the row just
                    // inserted.
                    SQL = "Select @@Identity";
                    command.CommandText = SQL;

                    // ID_val takes the new key only here. Any failure before this point leaves it
                    // at 0.
                    ID_val = System.Convert.ToInt32(command.ExecuteScalar());
                    command.Dispose();
                }

            }
            catch (Exception ex)
            {
                // errorT receives the message, and the method returns whatever ID_val holds.
                errorT = ex.Message;
            }
            finally
            {
                if (conn != null)
                {
                    if (conn.State == ConnectionState.Open)
                        conn.Close();
                    conn.Dispose();
                }
            }
            return ID_val;
        }
    }
}

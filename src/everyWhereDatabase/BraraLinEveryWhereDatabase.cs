/*
 * Manages a SQL Server Compact schema and a SQL Server database holding options, companies and
 * registered player devices. Each SQL Server query method opens its own connection from
 * myConnectionString, then closes and disposes it in a finally block; exceptions are caught and
 * reported through the ref error string instead of being thrown. chargeOptionsSQL fills bufSX and
 * bufVX and sets ok to 1, and the company and device methods return early while ok is not 1, so it
 * must succeed first. insertPlayerPCSQL and findAndroidSQL call searchKeySQL for a company's
 * license key and derive a device limit from it. They then either return an existing Computers
 * row's counterID or insert a new row.
 */
using System;
using System.Data.SqlClient;

namespace everyWhereDatabase
{
    public partial class TVToolsEveryWhereDatabase
    {

        /// <summary>
        /// Brings a SQL Server Compact database up to definition code 8 on the caller's open
        /// connection. If databaseVersion has no row, or its stored version is below 8, it runs
        /// every createTableCE and createFieldCE call and then writes 8 to the version row.
        /// Example: a stored 5 gives 5 &lt; 8, so the schema calls run and an UPDATE sets version
        /// 8. A stored 8 or higher skips everything. Exceptions are not caught here and reach the
        /// caller; errorT is never written.
        /// </summary>
        public void updateDatabaseDefinitionCE(ref System.Data.SqlServerCe.SqlCeConnection myConnection,ref string errorT)
        {
            string mySql = "SELECT * FROM databaseVersion;";
            System.Data.SqlServerCe.SqlCeCommand myCommand = new System.Data.SqlServerCe.SqlCeCommand(mySql);
            myCommand.Connection = myConnection;
            // The schema level this method installs; raising it makes databases stored at the old
            // level run the whole create block again.
            int myDefinitionCode = 8;
            int databaseVersion = 0;
            int change = 0;
            // The version row's UPDATE or INSERT, run once every step of the block below ran.
            string versionSql = "";
            System.Data.SqlServerCe.SqlCeDataReader reader = myCommand.ExecuteReader();
            if (reader.Read())
            {
                string version = reader["version"].ToString();
                // Reads the version as an int from column index 1, not by name; a NULL leaves
                // databaseVersion at 0, which is below 8 and so triggers the upgrade.
                if (!reader.IsDBNull(1)) databaseVersion = reader.GetInt32(1);
                if (databaseVersion < myDefinitionCode)
                {
                    mySql = "UPDATE databaseVersion SET databaseVersion.[version]=" + myDefinitionCode + ";";
                    versionSql = mySql;
                    change = 1;
                }
            }
            else
            {
                // An empty databaseVersion table gets a fresh row holding the value as a quoted
                // literal, e.g. '8'.
                mySql = "INSERT INTO databaseVersion([version]) VALUES (";
                mySql = mySql + "'" + myDefinitionCode + "');";
                versionSql = mySql;
                change = 1;
            }
            // The version is written only after all the create calls return; if one of them
            // throws, the stored version stays old and the next run repeats the upgrade.
            if (change == 1)
            {
                // Each table is created with the counter column "compteur", and its fields are
                // then added one at a time by name and SQL type.
                createTableCE(ref myConnection, "Customers", "compteur");
                createFieldCE(ref myConnection, "Customers", "Title", "INT");
                createFieldCE(ref myConnection, "Customers", "FirstName", "NVARCHAR(255)");
                createFieldCE(ref myConnection, "Customers", "LastName", "NVARCHAR(255)");
                createFieldCE(ref myConnection, "Customers", "Address1", "NVARCHAR(255)");
                createFieldCE(ref myConnection, "Customers", "Address2", "NVARCHAR(255)");
                createFieldCE(ref myConnection, "Customers", "Town", "NVARCHAR(255)");
                createFieldCE(ref myConnection, "Customers", "ZIP", "NVARCHAR(255)");
                createFieldCE(ref myConnection, "Customers", "State", "NVARCHAR(255)");
                createFieldCE(ref myConnection, "Customers", "Country", "INT");
                createFieldCE(ref myConnection, "Customers", "Language", "INT");
                createFieldCE(ref myConnection, "Customers", "Location", "INT");
                createFieldCE(ref myConnection, "Customers", "Tariff", "INT");
                createFieldCE(ref myConnection, "Customers", "Status", "INT");
                createFieldCE(ref myConnection, "Customers", "PIN", "NVARCHAR(255)");
                createFieldCE(ref myConnection, "Customers", "RightStart", "DATETIME");
                createFieldCE(ref myConnection, "Customers", "RightEnd", "DATETIME");
                createFieldCE(ref myConnection, "Customers", "LocationName", "NVARCHAR(255)");
                createFieldCE(ref myConnection, "Customers", "TariffName", "NVARCHAR(255)");
                createFieldCE(ref myConnection, "Customers", "customerGroup", "INT");
                createFieldCE(ref myConnection, "Customers", "customerGroupName", "NVARCHAR(255)");
                createFieldCE(ref myConnection, "Customers", "company", "INT");
                createFieldCE(ref myConnection, "Customers", "companyName", "NVARCHAR(255)");
                createFieldCE(ref myConnection, "Customers", "kodiLanguage", "INT");

                createTableCE(ref myConnection, "MediasI", "compteur");
                createFieldCE(ref myConnection, "MediasI", "idTELREVEX", "INT");
                createFieldCE(ref myConnection, "MediasI", "Title", "NVARCHAR(255)");
                createFieldCE(ref myConnection, "MediasI", "filename", "NVARCHAR(255)");
                createFieldCE(ref myConnection, "MediasI", "startD", "DATETIME");
                createFieldCE(ref myConnection, "MediasI", "endD", "DATETIME");
                createFieldCE(ref myConnection, "MediasI", "maxCount", "INT");
                createFieldCE(ref myConnection, "MediasI", "param1", "NVARCHAR(4000)");
                createFieldCE(ref myConnection, "MediasI", "param2", "NVARCHAR(4000)");
                createFieldCE(ref myConnection, "MediasI", "param3", "NVARCHAR(4000)");
                createFieldCE(ref myConnection, "MediasI", "param4", "NVARCHAR(4000)");


                createTableCE(ref myConnection, "subMediasI", "compteur");
                createFieldCE(ref myConnection, "subMediasI", "idMediasI", "INT");
                createFieldCE(ref myConnection, "subMediasI", "idComputer", "INT");
                createFieldCE(ref myConnection, "subMediasI", "startD", "DATETIME");
                createFieldCE(ref myConnection, "subMediasI", "endD", "DATETIME");
                createFieldCE(ref myConnection, "subMediasI", "maxCount", "INT");
                createFieldCE(ref myConnection, "subMediasI", "curCount", "INT");
                createFieldCE(ref myConnection, "subMediasI", "param1", "NVARCHAR(4000)");
                createFieldCE(ref myConnection, "subMediasI", "param2", "NVARCHAR(4000)");
                createFieldCE(ref myConnection, "subMediasI", "param3", "NVARCHAR(4000)");
                createFieldCE(ref myConnection, "subMediasI", "param4", "NVARCHAR(4000)");

                createTableCE(ref myConnection, "Besat", "compteur");
                createFieldCE(ref myConnection, "Besat", "idMEI", "INT");
                createFieldCE(ref myConnection, "Besat", "idSEI", "INT");
                createFieldCE(ref myConnection, "Besat", "nbreP", "INT");
                createFieldCE(ref myConnection, "Besat", "nbreR", "INT");

                createTableCE(ref myConnection, "BesatLogs", "compteur");
                createFieldCE(ref myConnection, "BesatLogs", "idMEI", "INT");
                createFieldCE(ref myConnection, "BesatLogs", "idSEI", "INT");
                createFieldCE(ref myConnection, "BesatLogs", "dateDiff", "DATETIME");
                createFieldCE(ref myConnection, "BesatLogs", "mode", "INT");

                // Runs the UPDATE or INSERT prepared above on the same connection.
                myCommand = new System.Data.SqlServerCe.SqlCeCommand(versionSql);
                myCommand.Connection = myConnection;
                myCommand.ExecuteNonQuery();
                myCommand.Dispose();
            }
        }



        /// <summary>
        /// Debug output for the SQL Server methods goes through AjouteDebug with the message passed
        /// unchanged.
        /// </summary>
        public void AjouteDebugSQL(string mess)
        {
            AjouteDebug(mess);
        }

        /// <summary>
        /// Loads the single mainOptions row into bufSX (as strings) and bufVX (through myIntParse),
        /// for columns bufSX1..bufSXn and bufVX1..bufVXn where n is optionsNumber. Returns true and
        /// sets ok to 1 only when a row was read and every column was read without error. An empty
        /// table returns false and leaves ok untouched.
        /// </summary>
        public bool chargeOptionsSQL(ref string errorT)
        {
            SqlConnection connection = null;
            bool retour = false;
            try
            {

                connection = new SqlConnection(myConnectionString);
                if (connection != null)
                {
                    connection.Open();

                    // Read Options
                    string mySql = "SELECT * FROM mainOptions;";
                    SqlCommand myCommand = new SqlCommand(mySql);
                    myCommand.Connection = connection;
                    // CloseConnection makes reader.Close also close the connection, so the finally
                    // block checks the state before calling Close again.
                    SqlDataReader reader = myCommand.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
                    int maxField = reader.FieldCount;

                    if (reader.Read())
                    {
                        int i = 0;

                        for (i = 0; i < optionsNumber; i++)
                        {
                            // Column names are 1-based while the arrays are 0-based: i = 0 reads
                            // bufSX1 into bufSX[0] and bufVX1 into bufVX[0].
                            string field = "bufSX" + (i + 1);
                            // A missing column makes the indexer throw rather than return null,
                            // and that lands in the catch with ok still unset. A NULL value is
                            // DBNull, which passes this check and converts to an empty string.
                            if (reader[field] != null)
                            {
                                bufSX[i] = reader[field].ToString();
                            }
                            field = "bufVX" + (i + 1);
                            if (reader[field] != null)
                            {
                                string textInt = reader[field].ToString();
                                bufVX[i] = myIntParse(textInt);
                            }
                        }
                        // ok gates ConnectSQL, searchKeySQL and the other company and device
                        // methods below.
                        ok = 1;
                        retour = true;
                    }
                    reader.Close();

                    reader.Dispose();

                }
            }
            catch (Exception e)
            {
                AjouteDebugSQL("chargeOptionsSQL error=" + e.Message);
                errorT = e.Message;
            }
            finally
            {
                if (connection != null)
                {
                    if (connection.State == System.Data.ConnectionState.Open) connection.Close();
                    connection.Dispose();
                }
            }

            return retour;

        }

        /// <summary>
        /// Looks up a company by name and password, both bound as NVARCHAR(255) parameters, with
        /// null mapped to an empty string. Returns its companyID as text. Returns "0" when ok is
        /// not 1, when nothing matches, or on an exception, in which case errorT holds the message.
        /// </summary>
        public string ConnectSQL(string myPassword,string myCompany, ref string errorT)
        {
            string retour = "0";
            SqlConnection connection = null;
            if (ok != 1)
            {
                return retour;
            }
            try
            {

                connection = new SqlConnection(myConnectionString);
                if (connection != null)
                {
                    connection.Open();

                    string mySql = "SELECT * FROM Companies WHERE (((Companies.Name)=@company) AND ((Companies.password)=@password));";
                    SqlCommand myCommand = new SqlCommand(mySql);
                    myCommand.Parameters.Add("@company", System.Data.SqlDbType.NVarChar, 255).Value = myCompany ?? "";
                    myCommand.Parameters.Add("@password", System.Data.SqlDbType.NVarChar, 255).Value = myPassword ?? "";
                    myCommand.Connection = connection;
                    SqlDataReader reader = myCommand.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
                    if (reader.Read())
                    {
                        // Only the first matching row is used if several companies share the same
                        // name and password.
                        retour = reader["companyID"].ToString();                       
                    }
                    reader.Close();
                    reader.Dispose();
                }
            }
            catch (Exception e)
            {
                AjouteDebugSQL("ConnectSQL error="+ e.Message);
                errorT = e.Message;
            }
            finally
            {
                if (connection != null)
                {
                    if (connection.State == System.Data.ConnectionState.Open) connection.Close();
                    connection.Dispose();
                }
            }
            return retour;
        }


        /// <summary>
        /// Opens a connection and hands it by ref to the overload of the same name that takes a
        /// connection. The returned string stays "0" on every path, so callers learn of failure
        /// only through errorT.
        /// </summary>
        public string updateDatabaseDefinitionSQL(ref string errorT)
        {
            string retour = "0";
            SqlConnection connection = null;

            try
            {

                connection = new SqlConnection(myConnectionString);
                if (connection != null)
                {
                    connection.Open();

                    updateDatabaseDefinitionSQL(ref connection, ref errorT);

                }
            }
            catch (Exception e)
            {
                AjouteDebugSQL("updateDatabaseDefinitionSQL error=" + e.Message);
                errorT = e.Message;
            }
            finally
            {
                if (connection != null)
                {
                    if (connection.State == System.Data.ConnectionState.Open) connection.Close();
                    connection.Dispose();
                }
            }

            return retour;
        }




        /// <summary>
        /// Returns the "key" column of the company whose companyID equals id, as text, or "0" if ok
        /// is not 1, no row matches, or the query fails. insertPlayerPCSQL and findAndroidSQL treat
        /// "0" as "no license" and keep their default device limit.
        /// </summary>
        public string searchKeySQL(int id, ref string errorT)
        {
            string retour = "0";
            SqlConnection connection = null;
            if (ok != 1)
            {
                return retour;
            }
            try
            {

                connection = new SqlConnection(myConnectionString);
                if (connection != null)
                {
                    connection.Open();

                    string mySql = "SELECT * FROM Companies WHERE ((Companies.companyID)="+id +");";
                    SqlCommand myCommand = new SqlCommand(mySql);
                    myCommand.Connection = connection;
                    SqlDataReader reader = myCommand.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
                    if (reader.Read())
                    {
                        retour = reader["key"].ToString();                        
                    }
                    reader.Close();
                    reader.Dispose();
                }
            }
            catch (Exception e)
            {
                AjouteDebugSQL("searchKeySQL error=" + e.Message);
                errorT = e.Message;
            }
            finally
            {
                if (connection != null)
                {
                    if (connection.State == System.Data.ConnectionState.Open) connection.Close();
                    connection.Dispose();
                }
            }
            return retour;
        }


        /// <summary>
        /// Renames the company with this companyID and sets its password. It returns "not ok" only
        /// when ok is not 1; otherwise it returns "OK changeCompany" even after an exception, which
        /// is reported only through errorT. A nonexistent id updates zero rows with no error.
        /// </summary>
        public string changeCompanySQL(int id, string company,string password, ref string errorT)
        {
            SqlConnection connection = null;
            if (ok != 1)
            {
                return "not ok";
            }
            try
            {

                connection = new SqlConnection(myConnectionString);
                if (connection != null)
                {
                    connection.Open();

                    string mySql = "UPDATE Companies SET Companies.[Name]=@company, Companies.[password]=@password WHERE ((Companies.companyID)=" + id + ");";
                    SqlCommand myCommand = new SqlCommand(mySql);
                    myCommand.Parameters.Add("@company", System.Data.SqlDbType.NVarChar, 255).Value = company ?? "";
                    myCommand.Parameters.Add("@password", System.Data.SqlDbType.NVarChar, 255).Value = password ?? "";
                    myCommand.Connection = connection;
                    myCommand.ExecuteNonQuery();
                    myCommand.Dispose();

                }
            }
            catch (Exception e)
            {
                errorT = e.Message;
            }
            finally
            {
                if (connection != null)
                {
                    if (connection.State == System.Data.ConnectionState.Open) connection.Close();
                    connection.Dispose();
                }
            }
            return "OK changeCompany";
        }


        /// <summary>
        /// Writes the same Name, password and key into every Companies row, since the UPDATE has no
        /// WHERE clause. Returns true only after ExecuteNonQuery completes. error is cleared first,
        /// so a false result with an empty error means ok was not 1.
        /// </summary>
        public bool forceCompanySQL(string company, string password, string key, ref string error)
        {
            SqlConnection connection = null;
            bool ret = false;
            error = "";
            if (ok != 1)
            {
                return false;
            }
            try
            {

                connection = new SqlConnection(myConnectionString);
                if (connection != null)
                {
                    connection.Open();

                    string mySql = "UPDATE Companies SET Companies.[Name]=@company, Companies.[password]=@password,Companies.[key]=@key;";
                    SqlCommand myCommand = new SqlCommand(mySql);
                    myCommand.Parameters.Add("@company", System.Data.SqlDbType.NVarChar, 255).Value = company ?? "";
                    myCommand.Parameters.Add("@password", System.Data.SqlDbType.NVarChar, 255).Value = password ?? "";
                    // A null or empty key is stored as an empty string with a declared size of 50.
                    if (key == null || key == "")
                    {
                        myCommand.Parameters.Add("@key", System.Data.SqlDbType.NVarChar, 50).Value = "";
                    }
                    else
                    {
                        // Otherwise the declared size is twice (length + 1), e.g. a 4-character
                        // key gives len 5 and size 10, so it always exceeds the key length and the
                        // value is not truncated.
                        int len = key.Length + 1;
                        myCommand.Parameters.Add("@key", System.Data.SqlDbType.NVarChar, len * 2).Value = key;
                    }
                    myCommand.Connection = connection;
                    myCommand.ExecuteNonQuery();
                    myCommand.Dispose();
                    ret = true;
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            finally
            {
                if (connection != null)
                {
                    if (connection.State == System.Data.ConnectionState.Open) connection.Close();
                    connection.Dispose();
                }
            }
            return ret;
        }



        /// <summary>
        /// Sets the key column from name; id 0 updates every company, while any other id updates
        /// only that companyID. The return strings follow changeCompanySQL: "not ok" when ok is not
        /// 1, otherwise "OK changeCompany" whether or not the update succeeded.
        /// </summary>
        public string changeKeySQL(int id, string name, ref string errorT)
        {
            SqlConnection connection = null;
            if (ok != 1)
            {
                return "not ok";
            }
            try
            {

                connection = new SqlConnection(myConnectionString);
                if (connection != null)
                {
                    connection.Open();

                    string mySql;
                    if (id == 0)
                    {
                        mySql = "UPDATE Companies SET Companies.[key]=@key;";
                    }
                    else
                    {
                        mySql = "UPDATE Companies SET Companies.[key]=@key";
                        mySql = mySql + " WHERE ((Companies.companyID)=" + id + ");";
                    }
                    SqlCommand myCommand = new SqlCommand(mySql);
                    // Parameter sizing matches forceCompanySQL: 50 for empty or null, otherwise 2
                    // × (length + 1).
                    if (name == null || name == "")
                    {
                        myCommand.Parameters.Add("@key", System.Data.SqlDbType.NVarChar, 50).Value = "";
                    }
                    else
                    {
                        int len = name.Length + 1;
                        myCommand.Parameters.Add("@key", System.Data.SqlDbType.NVarChar, len*2).Value = name;
                    }
                    myCommand.Connection = connection;
                    myCommand.ExecuteNonQuery();
                    myCommand.Dispose();

                }
            }
            catch (Exception e)
            {
                errorT = e.Message;
            }
            finally
            {
                if (connection != null)
                {
                    if (connection.State == System.Data.ConnectionState.Open) connection.Close();
                    connection.Dispose();
                }
            }
            return "OK changeCompany";
        }

        /// <summary>
        /// Returns the passwordforRegister column for the given companyID, or "0" when ok is not 1,
        /// no row matches, or the query fails.
        /// </summary>
        public string findCompanyRegisterPasswordSQL(int myCompanyID, ref string errorT)
        {
            string retour = "0";
            SqlConnection connection = null;
            if (ok != 1)
            {
                return retour;
            }
            try
            {

                connection = new SqlConnection(myConnectionString);
                if (connection != null)
                {
                    connection.Open();

                    string mySql = "SELECT * FROM Companies WHERE (((Companies.companyID)=" + myCompanyID + "));";
                    SqlCommand myCommand = new SqlCommand(mySql);
                    myCommand.Connection = connection;
                    SqlDataReader reader = myCommand.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
                    if (reader.Read())
                    {
                        retour = reader["passwordforRegister"].ToString();
                    }
                    reader.Close();
                    reader.Dispose();
                }
            }
            catch (Exception e)
            {
                errorT = e.Message;
            }
            finally
            {
                if (connection != null)
                {
                    if (connection.State == System.Data.ConnectionState.Open) connection.Close();
                    connection.Dispose();
                }
            }
            return retour;
        }

        /// <summary>
        /// Returns the counterID of the Computers row matching the main name, machineCode and type,
        /// inserting it first if absent and the device limit allows. nameComplet may hold extra
        /// names after '¤' separators, which become additional rows on insert only. The result is
        /// "0" when ok is not 1, when the limit is reached, or on an exception, including a null
        /// nameComplet failing at IndexOf.
        /// </summary>
        public string insertPlayerPCSQL(string machineCode, string nameComplet, int type, int myCompanyID, ref string errorT)
        {
            int retour = 0;

            SqlConnection connection = null;

            if (ok != 1)
            {
                return retour.ToString();
            }
            try
            {
                string name;
                int pos = nameComplet.IndexOf('¤');
                if (pos != -1)
                {
                    // main name comes before the first separator
                    name = nameComplet.Substring(0, pos);
                }
                else
                {
                    name = nameComplet;
                }

                // Read licenses for max numbers of players/company
                int maxP = 2;
                // searchKeySQL may also overwrite errorT here, before this method writes anything.
                string myZ = searchKeySQL(myCompanyID, ref errorT); // key are in fact the license for the server
                if (myZ != "0")
                {
                    string fiscalEName = "";
                    string lastN = "";
                    string maxCustomersS = "";
                    string maxLocationsS = "";
                    string maxPlayersS = "";
                    string startDateS = "";
                    string couponNumberS = "";
                    // The license is split by extraitMatru into its ref outputs; only the value
                    // written to maxCustomersS, its fifth argument, is used as the limit here.
                    bool valid = extraitMatru(myZ, ref fiscalEName, ref lastN, ref maxCustomersS, ref maxLocationsS, ref maxPlayersS, ref startDateS, ref couponNumberS, ref errorT);
                    if (valid)
                    {
                        try
                        {
                            maxP = myIntParse(maxCustomersS);
                        }
                        catch { }
                    }
                }
                // The limit never goes below 2: a parsed 0 or 1, an invalid license or no key all
                // give maxP = 2.
                if (maxP < 2) maxP = 2;

                connection = new SqlConnection(myConnectionString);
                if (connection != null)
                {
                    connection.Open();
                    string nameSlashes;
                    string mySql = "SELECT * FROM Computers WHERE (((Computers.PCName)=@PCName) AND ((Computers.machineCode)=@machineCode) AND ((Computers.type)=" + type + "));";
                    SqlCommand myCommand = new SqlCommand(mySql);
                    myCommand.Parameters.Add("@PCName", System.Data.SqlDbType.NVarChar, 255).Value = name;
                    myCommand.Parameters.Add("@machineCode", System.Data.SqlDbType.NVarChar, 255).Value = machineCode ?? "";
                    myCommand.Connection = connection;
                    // This reader does not use CloseConnection because the connection is reused
                    // for the count and insert. Each branch closes the reader before the next
                    // command runs on that connection.
                    SqlDataReader reader = myCommand.ExecuteReader();
                    if (reader.Read())
                    {
                        retour = myIntParse(reader["counterID"].ToString());
                        reader.Close();
                        reader.Dispose();
                    }
                    else
                    {
                        reader.Close();
                        reader.Dispose();
                        // check amount of players allowed
                        int dejaP = 0;
                        // The count covers all Computers rows of this type regardless of
                        // company_ID, and secondary '¤' rows of that type count too.
                        mySql = "SELECT Count(Computers.counterID) as amount FROM Computers WHERE ((Computers.type)=" + type + ");";
                        try
                        {
                            myCommand = new SqlCommand(mySql);
                            myCommand.Connection = connection;
                            // If the count fails, dejaP stays 0 and the insert still proceeds,
                            // with errorT keeping the count error.
                            dejaP = Convert.ToInt32(myCommand.ExecuteScalar());
                            myCommand.Dispose();
                        }
                        catch (Exception ex)
                        {
                            errorT = "insertPlayerPC error getting number of devices in Computers " + ex.Message;
                        }
                        // Example: 2 existing rows of this type with maxP 2 gives 2 >= 2, so
                        // nothing is inserted and "0" is returned with the limit message.
                        if (dejaP >= maxP)
                        {
                            errorT = "insertPlayerPC error inserting Device: too many devices! (" + dejaP + "/" + maxP + ")";
                        }
                        else
                        {
                            //must insert
                            mySql = "INSERT INTO Computers([PCName], [machineCode],[type],[company_ID]) VALUES (@PCName, @machineCode,'" + type + "','" + myCompanyID + "');";
                            myCommand = new SqlCommand(mySql);
                            myCommand.Parameters.Add("@PCName", System.Data.SqlDbType.NVarChar, 255).Value = name;
                            myCommand.Parameters.Add("@machineCode", System.Data.SqlDbType.NVarChar, 255).Value = machineCode;
                            myCommand.Connection = connection;
                            myCommand.ExecuteNonQuery();
                            // @@Identity is read on the same connection right after the insert, so
                            // it returns the counterID just generated; that primary row's ID is
                            // the one returned.
                            string mySQLStringX = "Select @@Identity";
                            myCommand.CommandText = mySQLStringX;
                            retour = Convert.ToInt32(myCommand.ExecuteScalar());
                            myCommand.Dispose();
                            // Secondary rows are inserted only after the limit check passed for
                            // the main row, and they are not checked against the limit themselves.
                            // Example: "Hall¤A¤B" stores "Hall", then "Hall-A" and "Hall-B".
                            pos = nameComplet.IndexOf('¤');
                            if (pos != -1)
                            {
                                // there are secondary names separated by ¤
                                nameComplet = nameComplet.Substring(pos + 1);
                                // The loop ends when the last segment sets nameComplet to null. A
                                // trailing separator, as in "Hall¤", leaves an empty segment that
                                // is still inserted as "Hall-".
                                while (nameComplet != null)
                                {
                                    pos = nameComplet.IndexOf('¤');
                                    if (pos != -1)
                                    {
                                        nameSlashes = nameComplet.Substring(0, pos);
                                        nameComplet = nameComplet.Substring(pos + 1);
                                    }
                                    else
                                    {
                                        nameSlashes = nameComplet;
                                        nameComplet = null;
                                    }
                                    mySql = "INSERT INTO Computers([PCName], [machineCode],[type],[company_ID]) VALUES (@PCName, @machineCode,'" + type + "','" + myCompanyID + "');";
                                    myCommand = new SqlCommand(mySql);
                                    myCommand.Parameters.Add("@PCName", System.Data.SqlDbType.NVarChar, 255).Value = name + "-" + nameSlashes;
                                    myCommand.Parameters.Add("@machineCode", System.Data.SqlDbType.NVarChar, 255).Value = machineCode;
                                    myCommand.Connection = connection;
                                    myCommand.ExecuteNonQuery();
                                    myCommand.Dispose();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                errorT = e.Message;
            }
            finally
            {
                if (connection != null)
                {
                    if (connection.State == System.Data.ConnectionState.Open) connection.Close();
                    connection.Dispose();
                }
            }
            return retour.ToString();
        }


        // copy in android devices
        public string findAndroidSQL(string name, string machineCode, string mac, int myCompanyID, string ipC, ref bool mustSetIP, ref string errorT)
        {
            int retour = 0;

            SqlConnection connection = null;
            // An empty machineCode is stored and compared as "Android", which the check further
            // down accepts as a wildcard.
            if (machineCode == "") machineCode = "Android";
            int androidCode = 2 ; // android

  
            if (ok != 1)
            {
                return retour.ToString();
            }

            // Read licenses for max numbers of players/company
            int maxP = 2; // android devices
            string myZ = searchKeySQL(myCompanyID, ref errorT); // key are in fact the license for the server
            if (myZ != "0")
            {
                string lastN = "";
                string fiscalEName = "";
                string maxCustomersS = "";
                string maxLocationsS = "";
                string maxPlayersS = "";
                string startDateS = "";
                string couponNumberS = "";
                // Here the ref variable named fiscalEName takes extraitMatru's third argument, and
                // that value, not maxCustomersS, becomes the Android device limit.
                bool valid = extraitMatru(myZ, ref lastN, ref fiscalEName, ref maxCustomersS, ref maxLocationsS, ref maxPlayersS, ref startDateS, ref couponNumberS, ref errorT);
                if (valid)
                {
                    try
                    {
                        maxP = myIntParse(fiscalEName);
                    }
                    catch { }
                }
            }
            // As in insertPlayerPCSQL, the limit is floored at 2.
            if (maxP < 2) maxP = 2;
            try
            {

                connection = new SqlConnection(myConnectionString);
                if (connection != null)
                {
                    connection.Open();
                    // Unlike insertPlayerPCSQL, machineCode is not part of the lookup, so a name
                    // already stored as type 2 is found whatever its machine code.
                    string mySql = "SELECT * FROM Computers WHERE (((Computers.PCName)=@PCName) AND ((Computers.type)=" + androidCode + "));";
                    SqlCommand myCommand = new SqlCommand(mySql);
                    myCommand.Parameters.Add("@PCName", System.Data.SqlDbType.NVarChar, 255).Value = name;
                    myCommand.Connection = connection;
                    string iflash0 = "";
                    string iCursor = "";
                    string iCommentaire = "";
                    SqlDataReader reader = myCommand.ExecuteReader();
                    if (reader.Read())
                    {
                        // If any column read or parse fails, errorT is set and the method still
                        // goes on to the checks below with whatever values were read.
                        try
                        {
                            retour = myIntParse(reader["counterID"].ToString());
                            iflash0 = reader["machineCode"].ToString();
                            iCursor = reader["S4"].ToString();
                            iCommentaire = reader["S5"].ToString();
                            reader.Close();
                            reader.Dispose();
                        }
                        catch (Exception e)
                        {
                            errorT = "findAndroid: error in Parse " + e.Message;
                        }
                        // The check applies only when both the caller's code and the stored code
                        // are real codes rather than "Android". On a mismatch errorT is set, but
                        // the found counterID is still returned.
                        if (machineCode != "Android")
                        {
                            if (machineCode != iflash0 && iflash0 != "Android")
                            {
                                errorT = "findAndroid error: same device name, but not the same uniqueID in database. Cannot connect.";
                            }
                        }
                        string aa = "";

                        if (iCursor != null && iCursor != "")
                        {
                            aa = getArgument(iCursor, 4);

                            if (ipC != "")
                            {
                                if (aa != ipC)
                                {
                                    mustSetIP = true;
                                }
                            }
                        }
                        else
                        {
                            if (ipC != "")
                            {
                                mustSetIP = true;
                            }
                        }
                        // mac adress
                        string sourceMac = getArgument(iCommentaire, 1);
                        if (mac != sourceMac)
                        {
                            mustSetIP = true;
                        }
                    }
                    else
                    {
                        reader.Close();
                        reader.Dispose();
                        // check amount of players allowed
                        int dejaP = 0;
                        // The count covers all type-2 rows, not only this company's; a failed
                        // count leaves dejaP at 0, so the insert is attempted.
                        mySql = "SELECT Count(Computers.counterID) as amount FROM Computers WHERE ((Computers.type)=" + androidCode + ");";
                        try
                        {
                            myCommand = new SqlCommand(mySql);
                            myCommand.Connection = connection;
                            dejaP = Convert.ToInt32(myCommand.ExecuteScalar());
                            myCommand.Dispose();
                        }
                        catch (Exception ex)
                        {
                            errorT = " findAndroid error getting number of device in Computers " + ex.Message;
                        }
                        if (dejaP >= maxP)
                        {
                            errorT = " findAndroid error inserting Device: too many android devices! (" + dejaP + "/" + maxP + ")";
                        }
                        else
                        {
                            // mustSetIP is raised before the insert runs, so it stays true even if
                            // the insert fails and "0" is returned.
                            mustSetIP = true;
                            //must insert
                            mySql = "INSERT INTO Computers([PCName], [machineCode],[type],[company_ID]) VALUES (@PCName, @machineCode,'" + androidCode + "','" + myCompanyID + "');";
                            myCommand = new SqlCommand(mySql);
                            myCommand.Parameters.Add("@PCName", System.Data.SqlDbType.NVarChar, 255).Value = name;
                            myCommand.Parameters.Add("@machineCode", System.Data.SqlDbType.NVarChar, 255).Value = machineCode;
                            try
                            {
                                myCommand.Connection = connection;
                                myCommand.ExecuteNonQuery();
                                string mySQLStringX = "Select @@Identity";
                                myCommand.CommandText = mySQLStringX;
                                retour = Convert.ToInt32(myCommand.ExecuteScalar());
                                myCommand.Dispose();
                            }
                            catch (Exception ediv)
                            {
                                errorT = " findAndroid error inserting Device: must be already inserted with a different company or different machine code error=" + ediv.Message;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                errorT = "findAndroid " + e.Message;
            }
            finally
            {
                if (connection != null)
                {
                    if (connection.State == System.Data.ConnectionState.Open) connection.Close();
                    connection.Dispose();
                }
            }
            return retour.ToString();
        }
    }
}

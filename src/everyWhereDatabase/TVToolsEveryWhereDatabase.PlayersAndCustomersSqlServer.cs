/*
 * Reads and writes rows of the Computers and Customers tables in SQL Server for the partial class
 * TVToolsEveryWhereDatabase, mapping them to and from TVToolsResponseComputersEVW and
 * TVToolsResponseCustomerEVW objects. Each method first returns its default result unless the ok
 * field equals 1. It then opens its own SqlConnection from myConnectionString and runs one
 * command, one query per company ID, or an insert followed by an identity query, and it closes and
 * disposes that connection in a finally block. No connection or command is shared between calls.
 * Exceptions raised inside each try block are not rethrown: their message goes into the ref errorT
 * string and the method returns whatever result it had built so far. errorT is never cleared on
 * success, so callers testing it should reset it first.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Web;
using QuaviZo.sources;

namespace everyWhereDatabase
{
    public partial class TVToolsEveryWhereDatabase
    {
        //PLAYERS-CLIENTS
        //**** GET ELEMENT BY ID ****//
        public TVToolsResponseComputersEVW getPlayerPCSQL(int ID, ref string errorT)
        {
            // Stays null when the ok check fails, when no row has the given counterID, or when
            // opening the connection throws, so callers must test for null.
            TVToolsResponseComputersEVW computer = null;
            SqlConnection cnn = null;

            // Returns without touching the database unless the ok field holds 1. Every method in
            // this class part opens with the same guard.
            if (ok != 1)
                return computer;

            try
            {
                cnn = new SqlConnection(myConnectionString);
                if (cnn != null)
                {
                    // Open throws when the server cannot be reached. The catch then records the
                    // message, and computer stays null.
                    cnn.Open();

                    // ID is concatenated as an int, so for ID 42 the text reads SELECT * FROM
                    // Computers WHERE (Computers.counterID=42) ;
                    String cmdSQL = "SELECT * FROM Computers WHERE (Computers.counterID=" + ID + ") ;";
                    SqlCommand sqlCommand = new SqlCommand(cmdSQL);
                    sqlCommand.Connection = cnn;

                    // Columns are read by position 0 to 16, so the result of SELECT * must keep
                    // this column order. A column of another type at one of these positions makes
                    // GetInt32 or GetString throw, and the message goes to errorT.
                    SqlDataReader reader = sqlCommand.ExecuteReader();
                    while (reader.Read())
                    {
                        // A fresh object is made for each row, so if several rows matched, the
                        // last one read is returned. NULL columns leave the object's default
                        // values in place.
                        computer = new TVToolsResponseComputersEVW();

                        if (!reader.IsDBNull(0)) computer.counterID = reader.GetInt32(0);
                        if (!reader.IsDBNull(1)) computer.PCName = reader.GetString(1);
                        if (!reader.IsDBNull(2)) computer.machineCode = reader.GetString(2);
                        if (!reader.IsDBNull(3)) computer.type = reader.GetInt32(3);
                        if (!reader.IsDBNull(4)) computer.company_ID = reader.GetInt32(4);
                        if (!reader.IsDBNull(5)) computer.Description = reader.GetString(5);

                        if (!reader.IsDBNull(6)) computer.MaintenanceType = reader.GetInt32(6);
                        if (!reader.IsDBNull(7)) computer.MaintenanceLogin = reader.GetString(7);
                        if (!reader.IsDBNull(8)) computer.MaintenancePassword = reader.GetString(8);
                        if (!reader.IsDBNull(9)) computer.MaintenanceName = reader.GetString(9);

                        if (!reader.IsDBNull(10)) computer.S1 = reader.GetString(10);
                        if (!reader.IsDBNull(11)) computer.S2 = reader.GetString(11);
                        if (!reader.IsDBNull(12)) computer.S3 = reader.GetString(12);
                        if (!reader.IsDBNull(13)) computer.S4 = reader.GetString(13);
                        if (!reader.IsDBNull(14)) computer.S5 = reader.GetString(14);
                        if (!reader.IsDBNull(15)) computer.S6 = reader.GetString(15);

                        if (!reader.IsDBNull(16)) computer.level = reader.GetInt32(16);
                    }
                    // The reader is closed here only on the normal path. If ExecuteReader or a
                    // read throws, these lines are skipped and the finally block still closes the
                    // connection.
                    reader.Close();
                    reader.Dispose();
                }
            }
            catch (Exception e)
            {
                // The object may already be non-null and only partly filled if a read failed in
                // the middle of a row.
                errorT = e.Message;
            }
            finally
            {
                // Runs on success and on failure alike, so every path that opened the connection
                // also closes and disposes it.
                if (cnn != null)
                {
                    if (cnn.State == ConnectionState.Open) cnn.Close();
                    cnn.Dispose();
                }
            }

            return computer;
        }

        /// <summary>
        /// Stores the current local time as text in column S3 of the Computers row whose counterID
        /// equals idComputer, appending ", Stop" when stop is true. Nothing is returned. A failure
        /// shows only in errorT, and a missing row changes nothing without raising any error.
        /// </summary>
        public void metAJourDateDerniereActiviteSQL(int idComputer, bool stop, ref string errorT)
        {
            SqlConnection cnn = null;

            if (ok != 1)
                return;

            try
            {
                cnn = new SqlConnection(myConnectionString);
                if (cnn != null)
                {
                    cnn.Open();
                    // The S3 value goes through a parameter, while the row key is concatenated as
                    // an int.
                    string cmdSQL = "UPDATE Computers SET [S3]=@S3";

                    cmdSQL += " WHERE (([counterID])=" + idComputer + ");";
                    SqlCommand sqlCommand = new SqlCommand(cmdSQL);

                    // DateTime.Now is the local time of the machine running this code, not UTC.
                    DateTime now = DateTime.Now;
                    // In a custom pattern the colon stands for the culture's time separator, so
                    // fixing fr-FR keeps the text from depending on the current thread's culture.
                    System.Globalization.CultureInfo currCulture = new System.Globalization.CultureInfo("fr-FR");
                   

                    // With two-digit day, month, hour and minute and a four-digit year, the
                    // pattern always produces 16 characters.
                    string paramS3 = now.ToString("dd-MM-yyyy HH:mm", currCulture);
                    // A stopped computer gets six more characters, giving 22 in all.
                    if(stop)
                    {
                        paramS3 += ", Stop";
                    }
                    // The parameter size is twice the length plus one. The plain 16-character form
                    // gives (16+1)*2 = 34, and the 22-character stopped form gives 46.
                    int lenghtparamS3 = paramS3.Length;
                    lenghtparamS3++;
                    sqlCommand.Parameters.Add("@S3", SqlDbType.NVarChar, lenghtparamS3 * 2).Value = paramS3;
                    sqlCommand.Connection = cnn;
                    // Zero matched rows is not an error for ExecuteNonQuery. The call simply
                    // affects no row.
                    sqlCommand.ExecuteNonQuery();
                    

                    // disposed
                    sqlCommand.Dispose();
                }
            }
            catch (Exception e)
            {
                errorT = e.Message;
            }
            finally
            {
                if (cnn != null)
                {
                    if (cnn.State == ConnectionState.Open) cnn.Close();
                    cnn.Dispose();
                }
            }
        }

        /// <summary>
        /// Sets the Level column to idLevel and S1 to leveName on the Computers row with counterID
        /// idComputer. Returns true once the update has run, even if no row matched, and false when
        /// the ok check fails or an exception occurs.
        /// </summary>
        public bool saveComputerScheduleLevelSQL(int idComputer, int idLevel, string leveName, ref string errorT)
        {
            SqlConnection cnn = null;

            bool result = false;

            if (ok != 1)
                return result;

            try
            {
                cnn = new SqlConnection(myConnectionString);
                if (cnn != null)
                {
                    cnn.Open();
                    // idLevel is written inside quotes, so for idLevel 3 the text reads
                    // [Level]='3' and SQL Server converts the quoted text to the column's type.
                    string cmdSQL = "UPDATE Computers SET [Level]='" + idLevel + "',[S1]=@S1";

                    //save name
                    cmdSQL += " WHERE (([counterID])=" + idComputer + ");";
                    SqlCommand sqlCommand = new SqlCommand(cmdSQL);
                    // A null or empty name is stored as an empty string rather than NULL, with a
                    // fixed parameter size of 255.
                    if (leveName == null || leveName == "")
                    {
                        sqlCommand.Parameters.Add("@S1", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        // For a 7-character name the size becomes (7+1)*2 = 16.
                        int lenghtLeveName = leveName.Length;
                        lenghtLeveName++;
                        sqlCommand.Parameters.Add("@S1", SqlDbType.NVarChar, lenghtLeveName * 2).Value = leveName;
                    }
                    sqlCommand.Connection = cnn;
                    sqlCommand.ExecuteNonQuery();
                    

                    // disposed

                    sqlCommand.Dispose();

                    // Set only after ExecuteNonQuery returns, so any exception leaves result
                    // false.
                    result = true;
                }
            }
            catch (Exception e)
            {
                errorT = e.Message;
            }
            finally
            {
                if (cnn != null)
                {
                    if (cnn.State == ConnectionState.Open) cnn.Close();
                    cnn.Dispose();
                }
            }

            return result;
        }

        /// <summary>
        /// Overwrites PCName of the Computers row with counterID idComputer. A true result means
        /// only that the update ran without an exception.
        /// </summary>
        public bool saveComputerNameSQL(int idComputer, string PCName, ref string errorT)
        {
            SqlConnection cnn = null;

            bool result = false;

            if (ok != 1)
                return result;

            try
            {
                cnn = new SqlConnection(myConnectionString);
                if (cnn != null)
                {
                    cnn.Open();
                    string cmdSQL = "UPDATE Computers SET [PCName]=@PCName";

                    //save name
                    cmdSQL += " WHERE (([counterID])=" + idComputer + ");";
                    SqlCommand sqlCommand = new SqlCommand(cmdSQL);
                    // The size is fixed at 255 whatever the length of PCName, and the value is not
                    // checked for null or empty first.
                    sqlCommand.Parameters.Add("@PCName", SqlDbType.NVarChar, 255).Value = PCName;

                    sqlCommand.Connection = cnn;
                    sqlCommand.ExecuteNonQuery();
                    

                    // disposed

                    sqlCommand.Dispose();

                    result = true;
                }
            }
            catch (Exception e)
            {
                errorT = e.Message;
            }
            finally
            {
                if (cnn != null)
                {
                    if (cnn.State == ConnectionState.Open) cnn.Close();
                    cnn.Dispose();
                }
            }

            return result;
        }

        // MAJ un enregistrement de computers
        public bool saveComputerSQL(TVToolsResponseComputersEVW computer, ref string errorT)
        {
            // Updates one Computers row, found by computer.counterID, from the maintenance fields,
            // level and S1 to S6 of computer. PCName, machineCode, type, company_ID and
            // Description are left as they are. A null computer throws inside the try block, which
            // gives result false and a message in errorT.
            SqlConnection cnn = null;

            bool result = false;

            if (ok != 1)
                return result;

            try
            {
                cnn = new SqlConnection(myConnectionString);
                if (cnn != null)
                {
                    cnn.Open();
                    // MaintenanceType and level are ints written as quoted literals, and the
                    // strings go through parameters. All eleven assignments form one UPDATE
                    // statement, so the row receives them together.
                    string cmdSQL = "UPDATE Computers SET [MaintenanceType]='" + computer.MaintenanceType + "',[Level]='" + computer.level + "',[MaintenanceLogin]=@MaintenanceLogin,[MaintenancePassword]=@MaintenancePassword,[MaintenanceName]=@MaintenanceName,[S1]=@S1,[S2]=@S2,[S3]=@S3,[S4]=@S4,[S5]=@S5,[S6]=@S6";

                    // The WHERE clause is appended after the whole SET list. For counterID 7 the
                    // statement ends with WHERE (([counterID])=7);
                    cmdSQL += " WHERE (([counterID])=" + computer.counterID + ");";
                    SqlCommand sqlCommand = new SqlCommand(cmdSQL);

                    // Each string field follows the same rule. Null or empty becomes an empty
                    // string of size 255; otherwise the size is twice the length plus one, so a
                    // 5-character login gets 12. Because empty strings are written instead of
                    // NULL, this method never stores NULL in these columns.
                    if (computer.MaintenanceLogin == null || computer.MaintenanceLogin == "")
                    {
                        sqlCommand.Parameters.Add("@MaintenanceLogin", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lenghtMaintenanceLogin = computer.MaintenanceLogin.Length;
                        lenghtMaintenanceLogin++;
                        sqlCommand.Parameters.Add("@MaintenanceLogin", SqlDbType.NVarChar, lenghtMaintenanceLogin * 2).Value = computer.MaintenanceLogin;
                    }

                    if (computer.MaintenancePassword == null || computer.MaintenancePassword == "")
                    {
                        sqlCommand.Parameters.Add("@MaintenancePassword", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lenghtMaintenancePassword = computer.MaintenancePassword.Length;
                        lenghtMaintenancePassword++;
                        sqlCommand.Parameters.Add("@MaintenancePassword", SqlDbType.NVarChar, lenghtMaintenancePassword * 2).Value = computer.MaintenancePassword;
                    }

                    if (computer.MaintenanceName == null || computer.MaintenanceName == "")
                    {
                        sqlCommand.Parameters.Add("@MaintenanceName", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lenghtMaintenanceName = computer.MaintenanceName.Length;
                        lenghtMaintenanceName++;
                        sqlCommand.Parameters.Add("@MaintenanceName", SqlDbType.NVarChar, lenghtMaintenanceName * 2).Value = computer.MaintenanceName;
                    }

                    // S1 to S6 are always written, so any of them left null in computer clears the
                    // stored text. This includes the S1 name set by saveComputerScheduleLevelSQL
                    // and the S3 activity text set by metAJourDateDerniereActiviteSQL.
                    if (computer.S1 == null || computer.S1 == "")
                    {
                        sqlCommand.Parameters.Add("@S1", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lenghtS1 = computer.S1.Length;
                        lenghtS1++;
                        sqlCommand.Parameters.Add("@S1", SqlDbType.NVarChar, lenghtS1 * 2).Value = computer.S1;
                    }

                    if (computer.S2 == null || computer.S2 == "")
                    {
                        sqlCommand.Parameters.Add("@S2", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lenghtS2 = computer.S2.Length;
                        lenghtS2++;
                        sqlCommand.Parameters.Add("@S2", SqlDbType.NVarChar, lenghtS2 * 2).Value = computer.S2;
                    }

                    if (computer.S3 == null || computer.S3 == "")
                    {
                        sqlCommand.Parameters.Add("@S3", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lenghtS3 = computer.S3.Length;
                        lenghtS3++;
                        sqlCommand.Parameters.Add("@S3", SqlDbType.NVarChar, lenghtS3 * 2).Value = computer.S3;
                    }

                    if (computer.S4 == null || computer.S4 == "")
                    {
                        sqlCommand.Parameters.Add("@S4", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lenghtS4 = computer.S4.Length;
                        lenghtS4++;
                        sqlCommand.Parameters.Add("@S4", SqlDbType.NVarChar, lenghtS4 * 2).Value = computer.S4;
                    }

                    if (computer.S5 == null || computer.S5 == "")
                    {
                        sqlCommand.Parameters.Add("@S5", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lenghtS5 = computer.S5.Length;
                        lenghtS5++;
                        sqlCommand.Parameters.Add("@S5", SqlDbType.NVarChar, lenghtS5 * 2).Value = computer.S5;
                    }

                    if (computer.S6 == null || computer.S6 == "")
                    {
                        sqlCommand.Parameters.Add("@S6", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lenghtS6 = computer.S6.Length;
                        lenghtS6++;
                        sqlCommand.Parameters.Add("@S6", SqlDbType.NVarChar, lenghtS6 * 2).Value = computer.S6;
                    }

                    // The connection is attached after every parameter has been added, just before
                    // the single execution.
                    sqlCommand.Connection = cnn;
                    sqlCommand.ExecuteNonQuery();
                    

                    // disposed

                    sqlCommand.Dispose();


                    // true reports only that no exception occurred. It is also true when no row
                    // has this counterID.
                    result = true;
                }
            }
            catch (Exception e)
            {
                errorT = e.Message;
            }
            finally
            {
                if (cnn != null)
                {
                    if (cnn.State == ConnectionState.Open) cnn.Close();
                    cnn.Dispose();
                }
            }

            return result;
        }
        /// <summary>
        /// Builds one '!'-separated string listing the computers of the given companies, led by the
        /// number held in bufVX[8]. If bufVX[8] holds 60 and company 3 has one computer named Hall
        /// with counterID 12, the result is 60!Hall!12!3. Each further listed computer adds three
        /// more fields.
        /// </summary>
        public string getPlayerPCListSQL(int[] companyIDs, ref string errorT)
        {
            // Stays empty only when the ok check fails. Past that check it always begins with the
            // bufVX[8] number.
            string result = "";

            SqlConnection cnn = null;

            if (ok != 1)
                return result;

            // A zero in bufVX[8] is replaced by 60 and written back into the array, so later calls
            // also see 60.
            if (bufVX[8] == 0)
                bufVX[8] = 60;

            result = bufVX[8].ToString();

            try
            {
                cnn = new SqlConnection(myConnectionString);
                if (cnn != null)
                {
                    cnn.Open();

                    // Runs one query per company ID, in array order, all over the same open
                    // connection. An empty array leaves just the number. A null array throws
                    // inside the try block, which puts the message in errorT while result keeps
                    // the number.
                    foreach (int ci in companyIDs)
                    {
                        // Rows of each company come sorted by PCName, and the groups follow the
                        // order of companyIDs.
                        String cmdSQL = "SELECT * FROM Computers WHERE (Computers.company_ID=" + ci + ") ORDER BY Computers.PCName;";
                        SqlCommand sqlCommand = new SqlCommand(cmdSQL);
                        sqlCommand.Connection = cnn;

                        SqlDataReader reader = sqlCommand.ExecuteReader();
                        while (reader.Read())
                        {
                            // Rows whose type text converts to 1 through myIntParse are left out
                            // of the list.
                            int cpt = myIntParse(reader["type"].ToString());
                            if (cpt!=1 && reader["PCName"] != null && reader["counterID"] != null)
                            {
                                // Fields are appended in the fixed order PCName, counterID,
                                // company ID, each after a '!'. A consumer that splits on '!'
                                // therefore reads groups of three after the leading number.
                                result += "!" + reader["PCName"].ToString();
                                result += "!" + reader["counterID"].ToString();
                                result += "!"+ci;
                            }
                        }
                        // The reader must be closed before the next ExecuteReader, because by
                        // default a SqlConnection allows only one open reader at a time.
                        reader.Close();
                        reader.Dispose();
                    }
                }
            }
            catch (Exception e)
            {
                // Entries appended before the failure remain in the returned string.
                errorT = e.Message;
            }
            finally
            {
                if (cnn != null)
                {
                    if (cnn.State == ConnectionState.Open) cnn.Close();
                    cnn.Dispose();
                }
            }

            return result;
        }

        //**** GET ALL ELEMENTS ****//
        public List<TVToolsResponseCustomerEVW> getCustomerListSQL(int status, ref string errorT)
        {
            // Returned empty when the ok check fails and when no customer matches. If a read
            // throws partway through, the list holds the customers read so far, and only errorT
            // tells these cases apart.
            List<TVToolsResponseCustomerEVW> result = new List<TVToolsResponseCustomerEVW>();
            SqlConnection cnn = null;

            if (ok != 1)
                return result;

            try
            {
                cnn = new SqlConnection(myConnectionString);
                if (cnn != null)
                {
                    cnn.Open();

                    String cmdSQL = "";
                    // A status of 0 means no filter, sorted by LastName. Any other value selects
                    // only rows with that Status, sorted by FirstName.
                    if (status == 0)
                        cmdSQL = "SELECT * FROM Customers ORDER BY Customers.LastName;";
                    else
                        cmdSQL = "SELECT * FROM Customers WHERE (Customers.Status=" + status + ") ORDER BY Customers.FirstName;";

                    SqlCommand sqlCommand = new SqlCommand(cmdSQL);
                    sqlCommand.Connection = cnn;

                    SqlDataReader reader = sqlCommand.ExecuteReader();
                    // Columns are read by position 0 to 23, so the Customers column order must
                    // match these ordinals. Column 0 goes into counter, which saveCustomerSQL
                    // later compares with column compteur.
                    while (reader.Read())
                    {
                        TVToolsResponseCustomerEVW response = new TVToolsResponseCustomerEVW();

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

                        // The two dates are set only when the column is not NULL. Otherwise the
                        // object keeps its default for these fields.
                        if (!reader.IsDBNull(15)) response.RightStart = reader.GetDateTime(15);
                        if (!reader.IsDBNull(16)) response.RightEnd = reader.GetDateTime(16);

                        if (!reader.IsDBNull(17)) response.LocationName = reader.GetString(17);
                        if (!reader.IsDBNull(18)) response.TariffName = reader.GetString(18);
                        if (!reader.IsDBNull(19)) response.customerGroup = reader.GetInt32(19);
                        if (!reader.IsDBNull(20)) response.customerGroupName = reader.GetString(20);
                        if (!reader.IsDBNull(21)) response.company = reader.GetInt32(21);
                        if (!reader.IsDBNull(22)) response.companyName = reader.GetString(22);
                        if (!reader.IsDBNull(23)) response.kodiLanguage = reader.GetInt32(23);

                        result.Add(response);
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
                if (cnn != null)
                {
                    if (cnn.State == ConnectionState.Open) cnn.Close();
                    cnn.Dispose();
                }
            }

            return result;
        }

        /// <summary>
        /// Inserts one Customers row from the fields of computer and returns the new identity
        /// value. It returns 0 when the ok check fails or any step throws. computer.counter is not
        /// used, because the database assigns the key.
        /// </summary>
        public int insertCustomerSQL(TVToolsResponseCustomerEVW computer, ref string errorT)
        {
            SqlConnection cnn = null;

            int result = 0;

            if (ok != 1)
                return 0;

            try
            {
                cnn = new SqlConnection(myConnectionString);
                if (cnn != null)
                {
                    cnn.Open();
                    // The column list and the VALUES list are built in the same order and must
                    // stay aligned. Both have 21 fixed entries, followed by RightStart and
                    // RightEnd only when those fields are not null, appended at the end of both
                    // lists.
                    string cmdSQL = "INSERT INTO Customers([Title],[FirstName],[LastName],[Address1],[Address2],[Town],[Zip],[State],[Country],[Language],[Tariff],[Status],[PIN],[Location],[LocationName],[TariffName],[customerGroup],[customerGroupName],[company],[companyName],[kodiLanguage]";
                    if (computer.RightStart != null) cmdSQL += ",[RightStart]";
                    if (computer.RightEnd != null) cmdSQL += ",[RightEnd]";
                    cmdSQL += ") VALUES (";
                    // Int fields go in as quoted literals and strings as parameters, so Title 2
                    // appends '2', to the text.
                    cmdSQL += "'" + computer.Title + "',";

                    cmdSQL += "@FirstName,";
                    cmdSQL += "@LastName,";
                    cmdSQL += "@Address1,";
                    cmdSQL += "@Address2,";
                    cmdSQL += "@Town,";
                    cmdSQL += "@Zip,";
                    cmdSQL += "@State,";

                    cmdSQL += "'" + computer.Country + "',";
                    cmdSQL += "'" + computer.Language + "',";
                    cmdSQL += "'" + computer.Tariff + "',";
                    cmdSQL += "'" + computer.Status + "',";
                    cmdSQL += "@PIN,";

                    cmdSQL += "'" + computer.Location + "',";
                    cmdSQL += "@LocationName,";
                    cmdSQL += "@TariffName,";
                    cmdSQL += "'" + computer.customerGroup + "',";
                    cmdSQL += "@customerGroupName,";
                    cmdSQL += "'" + computer.company + "',";
                    cmdSQL += "@companyName,";
                    cmdSQL += "'" + computer.kodiLanguage + "'";
                    // @maDate and @maDate1 appear in the text only when the matching field is
                    // present. The parameters below are added under the same tests, so every
                    // placeholder has a value.
                    if (computer.RightStart != null)
                    {
                        cmdSQL += ",@maDate";
                    }
                    if (computer.RightEnd != null)
                    {
                        cmdSQL += ",@maDate1";
                    }

                    cmdSQL += ");";

                    SqlCommand sqlCommand = new SqlCommand(cmdSQL);

                    DateTime d1 = new DateTime();
                    if (computer.RightStart != null)
                    {
                        // Convert.ToDateTime turns the stored value into a DateTime sent as SQL
                        // DateTime. A value it cannot convert throws, and the insert is never run.
                        d1 = Convert.ToDateTime(computer.RightStart);
                        sqlCommand.Parameters.Add("@maDate", SqlDbType.DateTime).Value = d1;
                    }
                    DateTime d2 = new DateTime();
                    if (computer.RightEnd != null)
                    {
                        d2 = Convert.ToDateTime(computer.RightEnd);
                        sqlCommand.Parameters.Add("@maDate1", SqlDbType.DateTime).Value = d2;
                    }

                    // Same rule as the Computers updates: null or empty strings are stored as
                    // empty strings of size 255, and others get size (length+1)*2, so a
                    // 4-character first name gets 10.
                    if (computer.FirstName == null || computer.FirstName == "")
                    {
                        sqlCommand.Parameters.Add("@FirstName", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lenghtFirstName = computer.FirstName.Length;
                        lenghtFirstName++;
                        sqlCommand.Parameters.Add("@FirstName", SqlDbType.NVarChar, lenghtFirstName * 2).Value = computer.FirstName;
                    }

                    if (computer.LastName == null || computer.LastName == "")
                    {
                        sqlCommand.Parameters.Add("@LastName", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lenghtLastName = computer.LastName.Length;
                        lenghtLastName++;
                        sqlCommand.Parameters.Add("@LastName", SqlDbType.NVarChar, lenghtLastName * 2).Value = computer.LastName;
                    }

                    if (computer.Address1 == null || computer.Address1 == "")
                    {
                        sqlCommand.Parameters.Add("@Address1", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lenghtAddress1 = computer.Address1.Length;
                        lenghtAddress1++;
                        sqlCommand.Parameters.Add("@Address1", SqlDbType.NVarChar, lenghtAddress1 * 2).Value = computer.Address1;
                    }

                    if (computer.Address2 == null || computer.Address2 == "")
                    {
                        sqlCommand.Parameters.Add("@Address2", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lenghtAddress2 = computer.Address2.Length;
                        lenghtAddress2++;
                        sqlCommand.Parameters.Add("@Address2", SqlDbType.NVarChar, lenghtAddress2 * 2).Value = computer.Address2;
                    }

                    if (computer.Town == null || computer.Town == "")
                    {
                        sqlCommand.Parameters.Add("@Town", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lenghtTown = computer.Town.Length;
                        lenghtTown++;
                        sqlCommand.Parameters.Add("@Town", SqlDbType.NVarChar, lenghtTown * 2).Value = computer.Town;
                    }

                    if (computer.Zip == null || computer.Zip == "")
                    {
                        sqlCommand.Parameters.Add("@Zip", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lenghtZip = computer.Zip.Length;
                        lenghtZip++;
                        sqlCommand.Parameters.Add("@Zip", SqlDbType.NVarChar, lenghtZip * 2).Value = computer.Zip;
                    }

                    if (computer.State == null || computer.State == "")
                    {
                        sqlCommand.Parameters.Add("@State", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lenghtState = computer.State.Length;
                        lenghtState++;
                        sqlCommand.Parameters.Add("@State", SqlDbType.NVarChar, lenghtState * 2).Value = computer.State;
                    }

                    if (computer.PIN == null || computer.PIN == "")
                    {
                        sqlCommand.Parameters.Add("@PIN", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lenghtPIN = computer.PIN.Length;
                        lenghtPIN++;
                        sqlCommand.Parameters.Add("@PIN", SqlDbType.NVarChar, lenghtPIN * 2).Value = computer.PIN;
                    }


                    if (computer.LocationName == null || computer.LocationName == "")
                    {
                        sqlCommand.Parameters.Add("@LocationName", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lenghtLocationName = computer.LocationName.Length;
                        lenghtLocationName++;
                        sqlCommand.Parameters.Add("@LocationName", SqlDbType.NVarChar, lenghtLocationName * 2).Value = computer.LocationName;
                    }

                    if (computer.TariffName == null || computer.TariffName == "")
                    {
                        sqlCommand.Parameters.Add("@TariffName", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lenghtTariffName = computer.TariffName.Length;
                        lenghtTariffName++;
                        sqlCommand.Parameters.Add("@TariffName", SqlDbType.NVarChar, lenghtTariffName * 2).Value = computer.TariffName;
                    }
                    if (computer.customerGroupName == null || computer.customerGroupName == "")
                    {
                        sqlCommand.Parameters.Add("@customerGroupName", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lenghtcustomerGroupName = computer.customerGroupName.Length;
                        lenghtcustomerGroupName++;
                        sqlCommand.Parameters.Add("@customerGroupName", SqlDbType.NVarChar, lenghtcustomerGroupName * 2).Value = computer.customerGroupName;
                    }
                    if (computer.companyName == null || computer.companyName == "")
                    {
                        sqlCommand.Parameters.Add("@companyName", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lenghtcompanyName = computer.companyName.Length;
                        lenghtcompanyName++;
                        sqlCommand.Parameters.Add("@companyName", SqlDbType.NVarChar, lenghtcompanyName * 2).Value = computer.companyName;
                    }

                    sqlCommand.Connection = cnn;
                    // The insert and the identity query run on the same open connection, because
                    // @@Identity reports the last identity value produced in that session.
                    sqlCommand.ExecuteNonQuery();

                    // get new created counter id
                    cmdSQL = "Select @@Identity";
                    // Reusing the command keeps the parameters added above, but the new text
                    // refers to none of them.
                    sqlCommand.CommandText = cmdSQL;
                    // If the insert threw, execution never reaches this line and result stays 0.
                    result = Convert.ToInt32(sqlCommand.ExecuteScalar());

                    // disposed
                    sqlCommand.Dispose();
                }
            }
            catch (Exception e)
            {
                errorT = e.Message;
            }
            finally
            {
                if (cnn != null)
                {
                    if (cnn.State == ConnectionState.Open) cnn.Close();
                    cnn.Dispose();
                }
            }

            return result;
        }

        // MAJ un enregistrement de customers
        public bool saveCustomerSQL(TVToolsResponseCustomerEVW computer, ref string errorT)
        {
            // Updates one Customers row, found by comparing column compteur with computer.counter,
            // from every field of computer. true means the statement ran without an exception,
            // even when no row matched.
            SqlConnection cnn = null;

            bool result = false;

            if (ok != 1)
                return result;

            try
            {
                cnn = new SqlConnection(myConnectionString);
                if (cnn != null)
                {
                    cnn.Open();

                    // As in insertCustomerSQL, ints are quoted literals and strings are
                    // parameters.
                    string cmdSQL = "UPDATE Customers SET " +
                        " [Title]='" + computer.Title + "'"+
                        ",[FirstName]=@FirstName" +
                        ",[LastName]=@LastName" +
                        ",[Address1]=@Address1" +
                        ",[Address2]=@Address2" +
                        ",[Town]=@Town" +
                        ",[Zip]=@Zip" +
                        ",[State]=@State" +

                        ",[Country]='" + computer.Country + "'" + 
                        ",[Language]='" + computer.Language + "'"+
                        ",[Tariff]='" + computer.Tariff + "'" +
                        ",[Status]='" + computer.Status + "'" +
                        ",[PIN]=@PIN";


                    // A null RightStart or RightEnd leaves that stored date unchanged, because its
                    // assignment is then left out of the SET list. This method cannot set a date
                    // back to NULL.
                    if (computer.RightStart != null)
                    {
                        cmdSQL += ",[RightStart]=@maDate";
                    }
                    if (computer.RightEnd != null)
                    {
                        cmdSQL += ",[RightEnd]=@maDate1";
                    }
                    cmdSQL += ",[Location]='" + computer.Location + "',[LocationName]=@LocationName,[TariffName]=@TariffName,[customerGroup]='" + computer.customerGroup + "',[customerGroupName]=@customerGroupName,[company]='" + computer.company + "',[companyName]=@companyName,[kodiLanguage]='" + computer.kodiLanguage + "'";


                    // counter is quoted as well, so counter 5 is compared as '5' and converted by
                    // SQL Server to the column's type.
                    cmdSQL += " WHERE (([compteur])='" + computer.counter + "');";
                    SqlCommand sqlCommand = new SqlCommand(cmdSQL);

                    // The date parameters are added under the same null tests that put @maDate and
                    // @maDate1 into the text.
                    DateTime d1 = new DateTime();
                    if (computer.RightStart != null)
                    {
                        d1 = Convert.ToDateTime(computer.RightStart);
                        sqlCommand.Parameters.Add("@maDate", SqlDbType.DateTime).Value = d1;
                    }
                    DateTime d2 = new DateTime();
                    if (computer.RightEnd != null)
                    {
                        d2 = Convert.ToDateTime(computer.RightEnd);
                        sqlCommand.Parameters.Add("@maDate1", SqlDbType.DateTime).Value = d2;
                    }

                    // Strings follow the usual rule. Unlike the dates, a null string does not keep
                    // the stored value: it overwrites it with an empty string.
                    if (computer.FirstName == null || computer.FirstName == "")
                    {
                        sqlCommand.Parameters.Add("@FirstName", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lenghtFirstName = computer.FirstName.Length;
                        lenghtFirstName++;
                        sqlCommand.Parameters.Add("@FirstName", SqlDbType.NVarChar, lenghtFirstName * 2).Value = computer.FirstName;
                    }

                    if (computer.LastName == null || computer.LastName == "")
                    {
                        sqlCommand.Parameters.Add("@LastName", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lenghtLastName = computer.LastName.Length;
                        lenghtLastName++;
                        sqlCommand.Parameters.Add("@LastName", SqlDbType.NVarChar, lenghtLastName * 2).Value = computer.LastName;
                    }

                    if (computer.Address1 == null || computer.Address1 == "")
                    {
                        sqlCommand.Parameters.Add("@Address1", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lenghtAddress1 = computer.Address1.Length;
                        lenghtAddress1++;
                        sqlCommand.Parameters.Add("@Address1", SqlDbType.NVarChar, lenghtAddress1 * 2).Value = computer.Address1;
                    }

                    if (computer.Address2 == null || computer.Address2 == "")
                    {
                        sqlCommand.Parameters.Add("@Address2", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lenghtAddress2 = computer.Address2.Length;
                        lenghtAddress2++;
                        sqlCommand.Parameters.Add("@Address2", SqlDbType.NVarChar, lenghtAddress2 * 2).Value = computer.Address2;
                    }

                    if (computer.Town == null || computer.Town == "")
                    {
                        sqlCommand.Parameters.Add("@Town", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lenghtTown = computer.Town.Length;
                        lenghtTown++;
                        sqlCommand.Parameters.Add("@Town", SqlDbType.NVarChar, lenghtTown * 2).Value = computer.Town;
                    }

                    if (computer.Zip == null || computer.Zip == "")
                    {
                        sqlCommand.Parameters.Add("@Zip", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lenghtZip = computer.Zip.Length;
                        lenghtZip++;
                        sqlCommand.Parameters.Add("@Zip", SqlDbType.NVarChar, lenghtZip * 2).Value = computer.Zip;
                    }

                    if (computer.State == null || computer.State == "")
                    {
                        sqlCommand.Parameters.Add("@State", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lenghtState = computer.State.Length;
                        lenghtState++;
                        sqlCommand.Parameters.Add("@State", SqlDbType.NVarChar, lenghtState * 2).Value = computer.State;
                    }

                    if (computer.PIN == null || computer.PIN == "")
                    {
                        sqlCommand.Parameters.Add("@PIN", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lenghtPIN = computer.PIN.Length;
                        lenghtPIN++;
                        sqlCommand.Parameters.Add("@PIN", SqlDbType.NVarChar, lenghtPIN * 2).Value = computer.PIN;
                    }


                    if (computer.LocationName == null || computer.LocationName == "")
                    {
                        sqlCommand.Parameters.Add("@LocationName", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lenghtLocationName = computer.LocationName.Length;
                        lenghtLocationName++;
                        sqlCommand.Parameters.Add("@LocationName", SqlDbType.NVarChar, lenghtLocationName * 2).Value = computer.LocationName;
                    }

                    if (computer.TariffName == null || computer.TariffName == "")
                    {
                        sqlCommand.Parameters.Add("@TariffName", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lenghtTariffName = computer.TariffName.Length;
                        lenghtTariffName++;
                        sqlCommand.Parameters.Add("@TariffName", SqlDbType.NVarChar, lenghtTariffName * 2).Value = computer.TariffName;
                    }
                    if (computer.customerGroupName == null || computer.customerGroupName == "")
                    {
                        sqlCommand.Parameters.Add("@customerGroupName", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lenghtcustomerGroupName = computer.customerGroupName.Length;
                        lenghtcustomerGroupName++;
                        sqlCommand.Parameters.Add("@customerGroupName", SqlDbType.NVarChar, lenghtcustomerGroupName * 2).Value = computer.customerGroupName;
                    }
                    if (computer.companyName == null || computer.companyName == "")
                    {
                        sqlCommand.Parameters.Add("@companyName", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int lenghtcompanyName = computer.companyName.Length;
                        lenghtcompanyName++;
                        sqlCommand.Parameters.Add("@companyName", SqlDbType.NVarChar, lenghtcompanyName * 2).Value = computer.companyName;
                    }

                    sqlCommand.Connection = cnn;
                    sqlCommand.ExecuteNonQuery();
                    

                    // disposed

                    sqlCommand.Dispose();


                    // Set only after ExecuteNonQuery returns, so an exception in conversion,
                    // parameter setup or execution leaves result false.
                    result = true;
                }
            }
            catch (Exception e)
            {
                errorT = e.Message;
            }
            finally
            {
                if (cnn != null)
                {
                    if (cnn.State == ConnectionState.Open) cnn.Close();
                    cnn.Dispose();
                }
            }

            return result;
        }
    }
}

/*
 * Runs reads and writes against a SQL Server Compact database of companies, computers and
 * customers. Each method opens its own SqlCeConnection from myConnectionString and closes and
 * disposes it in a finally block, so no connection outlives a call. sendCommandDatabaseCE parses a
 * text command of the form number!arguments and picks an insert, update, delete or lookup by that
 * number. The other methods read Computers rows into TVToolsResponseComputersEVW objects or a
 * '!'-delimited string, or update columns of one Computers row chosen by counterID. Every method
 * returns its empty or default result without touching the database unless ok equals 1, and
 * exceptions raised inside the try blocks reach the caller only as a message in errorT.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlServerCe;
using System.Data;
using QuaviZo.sources;

namespace everyWhereDatabase
{
    public partial class TVToolsEveryWhereDatabase
    {

        
        /// <summary>
        /// Send a command to tvtools database for set information
        /// </summary>
        /// <param name="mes">Send text = command!parameters</param>
        /// <param name="errorT">return error message</param>
        /// <returns>Return "ok" if success and return error message if error</returns>
        public string sendCommandDatabaseCE(string mes, ref string errorT)
        {
            // Stays empty when ok is not 1, when the message has no usable command number, or when
            // the number matches no case. A case that throws usually leaves it empty too, except
            // case 2, which stores its query text here before executing.
            string answer = "";
            string buff = "";
            int cde=0;
            SqlCeConnection myConnection = null;
            // Checked before any connection is created, so with ok not equal to 1 the call returns
            // an empty string and leaves errorT unchanged.
            if (ok != 1)
            {
                return answer;
            }
            try
            {
                // A new connection is opened for every command; the finally block at the end is
                // what closes and disposes it, whichever branch was taken.
                myConnection = new System.Data.SqlServerCe.SqlCeConnection(myConnectionString);

                if (myConnection != null)
                {
                    myConnection.Open();
                    // The first '!' separates the command number from its arguments. For
                    // "1!5!Shop!pw", buff becomes "1" and mes becomes "5!Shop!pw".
                    int pos = mes.IndexOf('!');                    
                    // pos -1 (no '!') and pos 0 (nothing before the '!') both skip the switch
                    // without setting errorT, so the caller gets an empty answer and no message.
                    if (pos != -1 && pos != 0)
                    {
                        buff = mes.Substring(0, pos);
                        mes = mes.Substring(pos + 1);
                        cde = myIntParse(buff);
                        // There is no default branch: an unknown command number leaves answer
                        // empty and errorT untouched, which looks the same to the caller as a
                        // malformed message.
                        switch (cde)
                        {
                            // Expects "masterId!name!password" after the command number. If either
                            // '!' is missing, IndexOf returns -1 and Substring(0, -1) throws
                            // ArgumentOutOfRangeException, which the catch below turns into errorT
                            // with an empty answer.
                            case 1://create company  (return id companies)
                                try
                                {
                                    pos = mes.IndexOf('!');
                                    buff = mes.Substring(0, pos);
                                    mes = mes.Substring(pos + 1);
                                    int MasterCompanyID = myIntParse(buff);
                                    pos = mes.IndexOf('!');
                                    string companyName = mes.Substring(0, pos);
                                    // The password is everything after the second '!', so it may
                                    // itself contain '!', while the company name cannot.
                                    string password = mes.Substring(pos + 1);
                                    // MasterCompanyID is placed into the SQL text as a quoted
                                    // literal. The name and password go through the two ? markers,
                                    // which are filled in the order the parameters are added
                                    // below, so the Add calls must follow the column order in the
                                    // query.
                                    string myQuery = "INSERT INTO Companies([Name], [password],[master_companyID])" +
                                        " VALUES (?, ?,'" + MasterCompanyID + "');";
                                    SqlCeCommand cmd = new SqlCeCommand(myQuery);
    
                                    // Both parameters are declared as NVarChar with size 50.
                                    cmd.Parameters.Add("@Name", SqlDbType.NVarChar, 50).Value = companyName;                                                  
                                    cmd.Parameters.Add("@password", SqlDbType.NVarChar, 50).Value = password;       
                                    cmd.Connection = myConnection;
                                    cmd.ExecuteNonQuery();

                                    // @@Identity is read on the same command and open connection
                                    // right after the insert, so it returns the identity generated
                                    // by that insert. A new id of 42 gives the answer "ok:42".
                                    string myQuery1 = "Select @@Identity";
                                    cmd.CommandText = myQuery1;
                                    int VSGibus_sub_number_ID = System.Convert.ToInt32(cmd.ExecuteScalar());

                                    cmd.Dispose();
                                    answer = "ok:"+ VSGibus_sub_number_ID.ToString();
    
                                }
                                catch (Exception ex)
                                {
                                    errorT = ex.Message;
                                }
                            break;
                            // Expects "companyId!name!password". The id is placed into the WHERE
                            // clause as text, while the name and password are bound in order to
                            // the two ? markers.
                            case 2://set company
                                try
                                {
                                    pos = mes.IndexOf('!');
                                    buff = mes.Substring(0, pos);
                                    mes = mes.Substring(pos + 1);
                                    int idComp = myIntParse(buff);
                                    pos = mes.IndexOf('!');
                                    string companyName = mes.Substring(0, pos);
                                    string password = mes.Substring(pos + 1);
                                    string myQuery = "UPDATE Companies SET "+
                                        "Companies.[Name]=?, "+
                                        "Companies.[password]=? " +
                                        "WHERE ((Companies.companyID)="+idComp+");";
                                    // The query text is stored in answer before the statement
                                    // runs. If ExecuteNonQuery throws, the caller receives this
                                    // text as the answer together with the message in errorT, not
                                    // an empty string.
                                    answer= myQuery;
                                    SqlCeCommand cmd = new SqlCeCommand(myQuery);
                                    cmd.Parameters.Add("@Name", SqlDbType.NVarChar, 50).Value = companyName;
                                    cmd.Parameters.Add("@password", SqlDbType.NVarChar, 50).Value = password;
                                    cmd.Connection = myConnection;
                                    cmd.ExecuteNonQuery();

                                    cmd.Dispose();
                                    // On success the answer starts with "ok" but then carries the
                                    // query text and the bound name and password values, so it
                                    // never equals "ok" exactly.
                                    answer="ok myQuery:"+ myQuery +" name:"+ companyName +" password:"+ password;
                                }
                                catch (Exception ex)
                                {
                                    errorT = ex.Message;
                                }
                            break;
                            // The whole remainder is parsed as the company id. This statement
                            // deletes only from Companies; Computers rows are removed by cases 4
                            // and 6.
                            case 3://delete company
                                try
                                {
                                    int CompanyID = myIntParse(mes);
                                    string myQuery = "DELETE FROM Companies WHERE ((Companies.companyID)="+CompanyID+");";

                                    SqlCeCommand cmd = new SqlCeCommand(myQuery);
                                    cmd.Connection = myConnection;
                                    cmd.ExecuteNonQuery();
                                    cmd.Dispose();
                                    answer="ok";
                                }
                                catch (Exception ex)
                                {
                                    errorT = ex.Message;
                                }
                            break;
                            // Takes either a single counterID or a comma-separated list such as
                            // "5,7,9", and deletes each matching Computers row.
                            case 4://delete computers
                                try
                                {
                                    pos = mes.IndexOf(',');
                                    // With no comma in the text, exactly one id is parsed and one
                                    // delete is run.
                                    if (pos == -1)
                                    {
                                        int id = myIntParse(mes);
                                        string myQuery = "DELETE FROM Computers WHERE ((Computers.counterID)=" + id + ");";
                                        SqlCeCommand cmd = new SqlCeCommand(myQuery);
                                        cmd.Connection = myConnection;
                                        cmd.ExecuteNonQuery();
                                        cmd.Dispose();
                                    }
                                    else
                                    {
                                        // Trace for "5,7,9": the id 5 is taken and mes becomes
                                        // "7,9"; then 7 with mes "9"; then, with no comma left,
                                        // the id 9 is taken and mes is set to null, which ends the
                                        // loop. A trailing comma, as in "5,7,", leaves mes as ""
                                        // after 7 and also ends the loop.
                                        while (mes != null && mes != "")
                                        {
                                            pos = mes.IndexOf(',');
                                            string id_T;
                                            if (pos == -1)
                                            {
                                                id_T = mes;
                                                mes = null;
                                            }
                                            else
                                            {
                                                id_T = mes.Substring(0, pos);
                                                mes = mes.Substring(pos + 1);
                                            }
                                            // Each id gets its own DELETE with no transaction
                                            // around them. If one throws, the deletes already run
                                            // stay in effect, the loop stops, and answer stays
                                            // empty with the message in errorT.
                                            int id = myIntParse(id_T);
                                            string myQuery = "DELETE FROM Computers WHERE ((Computers.counterID)=" + id + ");";
                                            SqlCeCommand cmd = new SqlCeCommand(myQuery);
                                            cmd.Connection = myConnection;
                                            cmd.ExecuteNonQuery();
                                            cmd.Dispose();
                                        }
                                    }
                                    answer="ok";

                                }
                                catch (Exception ex)
                                {
                                    errorT = ex.Message;
                                }
                                    break;
                            // Returns "com:5!" followed by the password column of the company
                            // whose id is the remainder of the message. An unknown id is reported
                            // inside the answer text, not through errorT.
                            case 5://get password company
                                try
                                {
                                    int CompanyID = myIntParse(mes);
                                    string myQuery = "SELECT * FROM Companies WHERE (Companies.companyID)=" + CompanyID + ";";

                                    SqlCeCommand cmd = new SqlCeCommand(myQuery);
                                    cmd.Connection = myConnection;
                                    // CommandBehavior.CloseConnection makes closing the reader
                                    // close the connection as well. The finally block then finds
                                    // the connection not Open and only disposes it.
                                    SqlCeDataReader myReader = cmd.ExecuteReader(System.Data.CommandBehavior.CloseConnection);                               

                                    if (myReader.Read())
                                    {
                                        // DBNull.ToString() returns an empty string, so a NULL
                                        // password yields "com:5!" with nothing after it.
                                        answer = "com:5!" + myReader["password"].ToString();
                                    }
                                    else
                                    {
                                        answer = "com:5!error:id not found in database (" + myQuery + ")";
                                    }
                                    myReader.Close();
                                    myReader.Dispose();
                                }
                                catch (Exception ex)
                                {
                                    errorT = ex.Message;
                                }
                            break;
                            // Ignores any arguments and always deletes Computers rows whose
                            // company_ID is 0.
                            case 6://delete computers without company
                                try
                                {
                                    int CompanyID = 0;
                                    string myQuery = "DELETE FROM Computers WHERE ((Computers.company_ID)=" + CompanyID + ");";

                                    SqlCeCommand cmd = new SqlCeCommand(myQuery);
                                    cmd.Connection = myConnection;
                                    cmd.ExecuteNonQuery();
                                    cmd.Dispose();
                                    answer = "ok";
                                }
                                catch (Exception ex)
                                {
                                    errorT = ex.Message;
                                }
                                break;
                            // Same parsing as case 4 (one id, or a comma list walked until mes is
                            // null or empty), but it deletes from Customers by the compteur
                            // column.
                            case 7://delete customers
                                try
                                {
                                    pos = mes.IndexOf(',');
                                    if (pos == -1)
                                    {
                                        int id = myIntParse(mes);
                                        string myQuery = "DELETE FROM Customers WHERE ((Customers.compteur)=" + id + ");";
                                        SqlCeCommand cmd = new SqlCeCommand(myQuery);
                                        cmd.Connection = myConnection;
                                        cmd.ExecuteNonQuery();
                                        cmd.Dispose();
                                    }
                                    else
                                    {
                                        while (mes != null && mes != "")
                                        {
                                            pos = mes.IndexOf(',');
                                            string id_T;
                                            if (pos == -1)
                                            {
                                                id_T = mes;
                                                mes = null;
                                            }
                                            else
                                            {
                                                id_T = mes.Substring(0, pos);
                                                mes = mes.Substring(pos + 1);
                                            }
                                            int id = myIntParse(id_T);
                                            string myQuery = "DELETE FROM Customers WHERE ((Customers.compteur)=" + id + ");";
                                            SqlCeCommand cmd = new SqlCeCommand(myQuery);
                                            cmd.Connection = myConnection;
                                            cmd.ExecuteNonQuery();
                                            cmd.Dispose();
                                        }
                                    }

                                    answer = "ok";
                                }
                                catch (Exception ex)
                                {
                                    errorT = ex.Message;
                                }
                                break;
                            // The whole remainder after "8!" is used as the PC name and compared
                            // for exact equality through a bound parameter.
                            case 8://searchComputerPCName
                                try
                                {
                                    
                                    string myQuery = "SELECT * FROM Computers WHERE (Computers.PCName)=?;";
                                    
                                    SqlCeCommand cmd = new SqlCeCommand(myQuery);
                                    // The parameter size is twice the length plus one. For "PC01",
                                    // len goes from 4 to 5, giving size 10.
                                    int len = mes.Length;
                                    len++;
                                    cmd.Parameters.Add("@PCName", SqlDbType.NVarChar, len * 2).Value = mes;
                                    cmd.Connection = myConnection;
                                    SqlCeDataReader myReader = cmd.ExecuteReader(System.Data.CommandBehavior.CloseConnection);

                                    // Only checks whether at least one row exists; the row's
                                    // contents are not read.
                                    if (myReader.Read())
                                    {
                                        answer = "com:8!found";
                                    }
                                    else
                                    {
                                        answer = "com:8!not found";
                                    }
                                    myReader.Close();
                                }
                                catch (Exception ex)
                                {
                                    errorT = ex.Message;
                                }
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the individual cases, for example a bad connection
                // string, a failed Open, or a null mes reaching IndexOf.
                errorT = ex.Message;
            }
            finally
            {
                // The connection is closed only while it is still Open, because case 5 and case 8
                // may already have closed it through their readers. It is disposed in every case
                // where it was created.
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open)
                    { myConnection.Close(); }
                    myConnection.Dispose();
                }
            }
            return answer;
        }


        /// <summary>
        /// Collects the computers of each company id in turn, one query per id. Rows within a
        /// company are ordered by PCName, and the groups appear in the order of companyIDs, so a
        /// repeated id produces repeated entries. An empty array gives an empty list. On an error
        /// the list built so far is returned with errorT set, and a null array fails in foreach and
        /// is reported the same way.
        /// </summary>
        public List<TVToolsResponseComputersEVW> getPlayerPCList1CE(int[] companyIDs, ref string errorT)
        {
            List<TVToolsResponseComputersEVW> computersList = new List<TVToolsResponseComputersEVW>();
            SqlCeConnection myConnection = null;
            if (ok != 1)
            {
                return computersList;
            }
           try
            {
                myConnection = new System.Data.SqlServerCe.SqlCeConnection(myConnectionString);

                if (myConnection != null)
                {
                    myConnection.Open();
                    foreach (int id in companyIDs)
                    {
                        // The company id is placed directly into the SQL text; each iteration
                        // builds and runs its own command on the shared open connection.
                        string myQuery = "SELECT * FROM Computers WHERE (Computers.company_ID=" + id + ") ORDER BY Computers.PCName;";
                        SqlCeCommand cmd = new SqlCeCommand(myQuery);
                        cmd.Connection = myConnection;
                        SqlCeDataReader myReader = cmd.ExecuteReader();
                        while (myReader.Read())
                        {
                            TVToolsResponseComputersEVW myComputer = new TVToolsResponseComputersEVW();
                            // Columns are read by position 0 to 16, so the mapping depends on the
                            // column order that SELECT * returns from Computers. A column of a
                            // different type at one of these positions makes GetInt32 or GetString
                            // throw, which ends the whole listing with errorT set.
                            if (!myReader.IsDBNull(0)) myComputer.counterID = myReader.GetInt32(0);
                            // A NULL column is skipped, so the matching property keeps whatever
                            // default TVToolsResponseComputersEVW gives it.
                            if (!myReader.IsDBNull(1)) myComputer.PCName = myReader.GetString(1);
                            if (!myReader.IsDBNull(2)) myComputer.machineCode = myReader.GetString(2);
                            if (!myReader.IsDBNull(3)) myComputer.type = myReader.GetInt32(3);
                            if (!myReader.IsDBNull(4)) myComputer.company_ID = myReader.GetInt32(4);
                            if (!myReader.IsDBNull(5)) myComputer.Description = myReader.GetString(5);
                            if (!myReader.IsDBNull(6)) myComputer.MaintenanceType = myReader.GetInt32(6);
                            if (!myReader.IsDBNull(7)) myComputer.MaintenanceLogin = myReader.GetString(7);
                            if (!myReader.IsDBNull(8)) myComputer.MaintenancePassword = myReader.GetString(8);
                            if (!myReader.IsDBNull(9)) myComputer.MaintenanceName = myReader.GetString(9);
                            if (!myReader.IsDBNull(10)) myComputer.S1 = myReader.GetString(10);
                            if (!myReader.IsDBNull(11)) myComputer.S2 = myReader.GetString(11);
                            if (!myReader.IsDBNull(12)) myComputer.S3 = myReader.GetString(12);
                            if (!myReader.IsDBNull(13)) myComputer.S4 = myReader.GetString(13);
                            if (!myReader.IsDBNull(14)) myComputer.S5 = myReader.GetString(14);
                            if (!myReader.IsDBNull(15)) myComputer.S6 = myReader.GetString(15);
                            if (!myReader.IsDBNull(16)) myComputer.level = myReader.GetInt32(16);

                            computersList.Add(myComputer);
                        }
                        // Each reader is closed and disposed before the loop runs the next
                        // company's query on the same connection.
                        myReader.Close();
                        myReader.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                errorT = ex.Message;
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open)
                    { myConnection.Close(); }
                    myConnection.Dispose();
                }
            }
            return computersList;
        }


        /// <summary>
        /// Looks up the computer whose counterID equals ID. Returns null if ok is not 1, no row
        /// matches, or an error happens before the first row is read.
        /// </summary>
        public TVToolsResponseComputersEVW getPlayerPCCE(int ID, ref string errorT)
        {
            TVToolsResponseComputersEVW myComputer = null;
            SqlCeConnection myConnection = null;
            if (ok != 1)
            {
                return null;
            }
            try
            {
                myConnection = new System.Data.SqlServerCe.SqlCeConnection(myConnectionString);

                if (myConnection != null)
                {
                    myConnection.Open();
                    // ID is placed directly into the SQL text; no parameters are used in this
                    // query.
                    string myQuery = "SELECT * FROM Computers WHERE (Computers.counterID=" + ID + ") ;";
                    SqlCeCommand cmd = new SqlCeCommand(myQuery);
                    cmd.Connection = myConnection;
                    SqlCeDataReader myReader = cmd.ExecuteReader();
                    // A new object is created for every row read, so if several rows matched, the
                    // last one is returned.
                    while (myReader.Read())
                    {
                        myComputer = new TVToolsResponseComputersEVW();
                        // Same positional mapping of columns 0 to 16 as getPlayerPCList1CE; a NULL
                        // column leaves that property at its default.
                        if (!myReader.IsDBNull(0)) myComputer.counterID = myReader.GetInt32(0);
                        if (!myReader.IsDBNull(1)) myComputer.PCName = myReader.GetString(1);
                        if (!myReader.IsDBNull(2)) myComputer.machineCode = myReader.GetString(2);
                        if (!myReader.IsDBNull(3)) myComputer.type = myReader.GetInt32(3);
                        if (!myReader.IsDBNull(4)) myComputer.company_ID = myReader.GetInt32(4);
                        if (!myReader.IsDBNull(5)) myComputer.Description = myReader.GetString(5);
                        if (!myReader.IsDBNull(6)) myComputer.MaintenanceType = myReader.GetInt32(6);
                        if (!myReader.IsDBNull(7)) myComputer.MaintenanceLogin = myReader.GetString(7);
                        if (!myReader.IsDBNull(8)) myComputer.MaintenancePassword = myReader.GetString(8);
                        if (!myReader.IsDBNull(9)) myComputer.MaintenanceName = myReader.GetString(9);
                        if (!myReader.IsDBNull(10)) myComputer.S1 = myReader.GetString(10);
                        if (!myReader.IsDBNull(11)) myComputer.S2 = myReader.GetString(11);
                        if (!myReader.IsDBNull(12)) myComputer.S3 = myReader.GetString(12);
                        if (!myReader.IsDBNull(13)) myComputer.S4 = myReader.GetString(13);
                        if (!myReader.IsDBNull(14)) myComputer.S5 = myReader.GetString(14);
                        if (!myReader.IsDBNull(15)) myComputer.S6 = myReader.GetString(15);
                        if (!myReader.IsDBNull(16)) myComputer.level = myReader.GetInt32(16);


                    }
                    myReader.Close();
                    myReader.Dispose();
                }
            }
            catch (Exception ex)
            {
                errorT = ex.Message;
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open)
                    { myConnection.Close(); }
                    myConnection.Dispose();
                }
            }
            return myComputer;
        }

        /// <summary>
        /// met à jour la date de dernire activité du lecteur
        /// </summary>
        /// <param name="idComputer"></param>
        /// <param name="stop"></param>
        /// <param name="errorT"></param>
        public void metAJourDateDerniereActiviteCE(int idComputer, bool stop, ref string errorT)
        {
            // Stamps the S3 column of the Computers row with this counterID with the current local
            // date and time, and appends ", Stop" when stop is true. The method returns nothing,
            // so errorT is the only sign of failure.
            SqlCeConnection myConnection = null;
            if (ok != 1)
            {
                return;
            }
            try
            {
                myConnection = new System.Data.SqlServerCe.SqlCeConnection(myConnectionString);

                if (myConnection != null)
                {
                    myConnection.Open();
                    // The value for S3 is bound to the ? marker, while idComputer is placed into
                    // the WHERE clause as text.
                    string myQuery = "UPDATE Computers SET [S3]=?";

                    myQuery = myQuery + " WHERE (([counterID])=" + idComputer + ");";
                    SqlCeCommand cmd = new SqlCeCommand(myQuery);
                    // The fixed format "dd-MM-yyyy HH:mm" with the fr-FR culture always gives 16
                    // characters, built from DateTime.Now, the local clock. With stop set, ",
                    // Stop" makes the value 22 characters long.
                    System.DateTime dnow = System.DateTime.Now;
                    System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("fr-FR");
                    string sdate = dnow.ToString("dd-MM-yyyy HH:mm", culture);
                    if (stop) sdate += ", Stop";
                    // The parameter size is twice the length plus one. A 16-character stamp gives
                    // 17 and then 34; a 22-character stamp gives 23 and then 46.
                    int len =sdate.Length;
                    len++;
                    cmd.Parameters.Add("@S3", SqlDbType.NVarChar, len*2).Value = sdate;
                    cmd.Connection = myConnection;
                    // The number of affected rows is not checked, so an unknown idComputer changes
                    // nothing and sets no error.
                    cmd.ExecuteNonQuery();

                    cmd.Dispose();



                }
            }
            catch (Exception ex)
            {
                errorT = ex.Message;
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open)
                    { myConnection.Close(); }
                    myConnection.Dispose();
                }
            }
        }
        /// <summary>
        /// Lncer l'enregistrement du niveau du lecteur
        /// </summary>
        /// <param name="idComputer"></param>
        /// <param name="idLevel"></param>
        /// <param name="errorT"></param>
        public bool saveComputerScheduleLevelCE(int idComputer, int idLevel, string leveName, ref string errorT)
        {
            SqlCeConnection myConnection = null;
            bool success = false;
            if (ok != 1)
            {
                return success;
            }
            try
            {
                myConnection = new System.Data.SqlServerCe.SqlCeConnection(myConnectionString);

                if (myConnection != null)
                {
                    myConnection.Open();
                    string myQuery = "UPDATE Computers SET [Level]='" + idLevel + "',[S1]=?";

                    myQuery = myQuery + " WHERE (([counterID])=" + idComputer + ");";
                    SqlCeCommand cmd = new SqlCeCommand(myQuery);
                    // A null or empty name is stored as an empty string, not as NULL, with a
                    // parameter size of 255.
                    if (leveName == null || leveName == "")
                    {
                        cmd.Parameters.Add("@S1", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        // For a name such as "Shop", len goes from 4 to 5 and the parameter size
                        // is 10.
                        int len = leveName.Length; ;
                        len++;
                        cmd.Parameters.Add("@S1", SqlDbType.NVarChar, len*2).Value = leveName;
                    }
                    cmd.Connection = myConnection;
                    cmd.ExecuteNonQuery();

                    cmd.Dispose();

                    success = true;

                }
            }
            catch (Exception ex)
            {
                errorT = ex.Message;
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open)
                    { myConnection.Close(); }
                    myConnection.Dispose();
                }
            }
            return success;
        }

        /// <summary>
        /// Enregistrer le nom du lecteur
        /// </summary>
        /// <param name="idComputer"></param>
        /// <param name="PCName"></param>
        /// <param name="errorT"></param>
        public bool saveComputerNameCE(int idComputer, string PCName,  ref string errorT)
        {
            SqlCeConnection myConnection = null;
            bool success = false;
            if (ok != 1)
            {
                return success;
            }
            try
            {
                myConnection = new System.Data.SqlServerCe.SqlCeConnection(myConnectionString);

                if (myConnection != null)
                {
                    myConnection.Open();
                    string myQuery = "UPDATE Computers SET [PCName]=?";

                    myQuery = myQuery + " WHERE (([counterID])=" + idComputer + ");";
                    SqlCeCommand cmd = new SqlCeCommand(myQuery);

                    // The parameter size is twice the length plus one, as in the other update
                    // methods.
                    int len = PCName.Length; ;
                    len++;
                    cmd.Parameters.Add("@PCName", SqlDbType.NVarChar, len*2).Value = PCName;
                    cmd.Connection = myConnection;
                    cmd.ExecuteNonQuery();

                    cmd.Dispose();

                    success = true;

                }
            }
            catch (Exception ex)
            {
                errorT = ex.Message;
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open)
                    { myConnection.Close(); }
                    myConnection.Dispose();
                }
            }
            return success;
        }
        /// <summary>
        /// sauve les paramètres du lecteur dans la base de donnée distante
        /// </summary>
        /// <param name="computer"></param>
        /// <param name="errorT"></param>
        /// <returns></returns>
        public bool saveComputerCE(TVToolsResponseComputersEVW computer, ref string errorT)
        {
            SqlCeConnection myConnection = null;
            bool success = false;
            if (ok != 1)
            {
                return success;
            }
            try
            {
                myConnection = new System.Data.SqlServerCe.SqlCeConnection(myConnectionString);

                if (myConnection != null)
                {
                    myConnection.Open();
                    // MaintenanceType and level go into the SQL text as quoted literals. The nine
                    // ? markers are filled by position, in the order MaintenanceLogin,
                    // MaintenancePassword, MaintenanceName, S1 to S6, so the Add calls below must
                    // keep exactly this order.
                    string myQuery = "UPDATE Computers SET [MaintenanceType]='" + computer.MaintenanceType +
                        "',[Level]='" + computer.level +
                        "',[MaintenanceLogin]=?,[MaintenancePassword]=?,[MaintenanceName]=?,[S1]=?,[S2]=?,[S3]=?,[S4]=?,[S5]=?,[S6]=?";

                    myQuery = myQuery + " WHERE (([counterID])=" + computer.counterID + ");";
                    SqlCeCommand cmd = new SqlCeCommand(myQuery);
                    // Each of the nine text values follows the same rule: a null or empty value is
                    // stored as an empty string with size 255, never as NULL, and any other value
                    // gets size (length + 1) * 2.
                    if (computer.MaintenanceLogin == null || computer.MaintenanceLogin == "")
                    {
                        cmd.Parameters.Add("@MaintenanceLogin", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int len = computer.MaintenanceLogin.Length;
                        len++;
                        cmd.Parameters.Add("@MaintenanceLogin", SqlDbType.NVarChar, len * 2).Value = computer.MaintenanceLogin;
                    }
                    if (computer.MaintenancePassword == null || computer.MaintenancePassword == "")
                    {
                        cmd.Parameters.Add("@MaintenancePassword", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int len = computer.MaintenancePassword.Length;
                        len++;
                        cmd.Parameters.Add("@MaintenancePassword", SqlDbType.NVarChar, len * 2).Value = computer.MaintenancePassword;
                    }
                    if (computer.MaintenanceName == null || computer.MaintenanceName == "")
                    {
                        cmd.Parameters.Add("@MaintenanceName", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int len = computer.MaintenanceName.Length;
                        len++;
                        cmd.Parameters.Add("@MaintenanceName", SqlDbType.NVarChar, len * 2).Value = computer.MaintenanceName;
                    }
                    if (computer.S1 == null || computer.S1 == "")
                    {
                        cmd.Parameters.Add("@S1", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int len = computer.S1.Length;
                        len++;
                        cmd.Parameters.Add("@S1", SqlDbType.NVarChar, len*2).Value = computer.S1;
                    }
                    if (computer.S2 == null || computer.S2 == "")
                    {
                        cmd.Parameters.Add("@S2", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int len = computer.S2.Length;
                        len++;
                        cmd.Parameters.Add("@S2", SqlDbType.NVarChar, len*2).Value = computer.S2;
                    }
                    if (computer.S3 == null || computer.S3 == "")
                    {
                        cmd.Parameters.Add("@S3", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int len = computer.S3.Length;
                        len++;
                        cmd.Parameters.Add("@S3", SqlDbType.NVarChar, len * 2).Value = computer.S3;
                    }
                    if (computer.S4 == null || computer.S4 == "")
                    {
                        cmd.Parameters.Add("@S4", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int len = computer.S4.Length;
                        len++;
                        
                        cmd.Parameters.Add("@S4", SqlDbType.NVarChar, len*2).Value = computer.S4;
                    }
                    if (computer.S5 == null || computer.S5 == "")
                    {
                        cmd.Parameters.Add("@S5", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int len = computer.S5.Length;
                        len++;
                        cmd.Parameters.Add("@S5", SqlDbType.NVarChar, len*2).Value = computer.S5;
                    }
                    if (computer.S6 == null || computer.S6 == "")
                    {
                        cmd.Parameters.Add("@S6", SqlDbType.NVarChar, 255).Value = "";
                    }
                    else
                    {
                        int len = computer.S6.Length;
                        len++;
                        cmd.Parameters.Add("@S6", SqlDbType.NVarChar, len*2).Value = computer.S6;
                    }
                    cmd.Connection = myConnection;
                    // One UPDATE writes all columns together; a zero-row match is not detected, so
                    // success still becomes true.
                    cmd.ExecuteNonQuery();

                    cmd.Dispose();

                    success = true;

                }
            }
            catch (Exception ex)
            {
                errorT = ex.Message;
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open)
                    { myConnection.Close(); }
                    myConnection.Dispose();
                }
            }
            return success;
        }

        /// <summary>
        /// Builds a '!'-delimited string that starts with the value of bufVX[8], followed by one
        /// PCName!counterID!companyId triple per computer whose type is not 1. For companyIDs {3},
        /// with rows PC-A (id 12, type 0) and PC-B (id 15, type 1), the result is "60!PC-A!12!3"
        /// when bufVX[8] holds 60.
        /// </summary>
        public string getPlayerPCListCE(int[] companyIDs,ref string errorT)
        {
            string res = "";
            SqlCeConnection myConnection = null;
            if (ok != 1)
            {
                return res;
            }
            // This check runs before the try block. When bufVX[8] is 0, 60 is written into it, so
            // the first field of the result is never 0.
            if (bufVX[8] == 0) bufVX[8] = 60;
            // When ok is not 1, the early return above gives an empty string instead, without this
            // leading value.
            res =bufVX[8].ToString()+ "";
            try
            {
                myConnection = new System.Data.SqlServerCe.SqlCeConnection(myConnectionString);

                if (myConnection != null)
                {
                    myConnection.Open();
                    foreach (int id in companyIDs)
                    {
                        // Same per-company query as getPlayerPCList1CE, so the triples are grouped
                        // by company in array order and sorted by PCName within each company.
                        string myQuery = "SELECT * FROM Computers WHERE (Computers.company_ID=" + id + ") ORDER BY Computers.PCName;";
                        SqlCeCommand cmd = new SqlCeCommand(myQuery);
                        cmd.Connection = myConnection;
                        SqlCeDataReader myReader = cmd.ExecuteReader();
                        while (myReader.Read())
                        {

                            // The type column is read as text and parsed. Rows whose parsed type
                            // is 1 are left out of the result, while every other value, including
                            // NULL, goes through to the next check.
                            int typeLecteur=myIntParse(myReader["type"].ToString());
                            if (typeLecteur != 1)
                            {
                                if (myReader["PCName"] != null && myReader["counterID"]!=null)
                                {
                                    // Fields are joined with '!' and the string has no terminator.
                                    // A reader should therefore split on '!' and take the first
                                    // field, then read the rest in groups of three.
                                    res = res + "!" + myReader["PCName"].ToString();
                                    res = res + "!" + myReader["counterID"].ToString();
                                    // The third field is the loop's company id, not a column
                                    // value; it equals the row's company_ID because of the WHERE
                                    // clause.
                                    res=res + "!" + id;
                                }
                            }
                        }
                        myReader.Close();
                        myReader.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                errorT = ex.Message;
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open)
                    { myConnection.Close(); }
                    myConnection.Dispose();
                }
            }
            // After an error, the string built so far is returned with errorT set, so it may hold
            // only some of the companies.
            return res;
        }
    }
}

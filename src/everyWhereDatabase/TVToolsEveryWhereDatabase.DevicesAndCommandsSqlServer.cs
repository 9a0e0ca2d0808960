/*
 * Finds, creates, reads, updates and deletes device and company rows in a SQL Server database.
 * Each method opens its own SqlConnection from myConnectionString and runs one or more commands on
 * it. Failures are reported through the ref errorT string, or through the error field for the
 * company list, rather than thrown, and every method closes and disposes the connection in a
 * finally block. findDeviceSQL matches a device by name, raises mustSetIP when reported values
 * differ from stored ones, and inserts a new Computers row only while a licence-derived limit
 * allows it. Every method except getDeviceSQL returns early when ok is not 1.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using System.Data;
using System.Collections.Generic;







using QuaviZo.sources;

namespace everyWhereDatabase
{
    public partial class TVToolsEveryWhereDatabase
    {
       
      
       
         //find in the database a device by name; if it does not exist, create it when the licence allows it
        public string findDeviceSQL(int type, string name, string machineCode,string mac, string ipLocal, string freeSpace, ref string scheduleLevel, int myCompanyID, string  ipC, ref bool mustSetIP, ref int level,string vars0,string vars1, string vars2,  ref string errorT)
        {
            // id is the only result and is returned as text. It stays 0, so "0" is returned, when
            // ok is not 1, when no row matches and no insert is allowed or the insert fails, or
            // when an exception occurs before it is assigned.
            int id = 0;
            SqlConnection sqlConn = null;


            // With no machine code supplied, types 2, 4 and 5 get a fixed placeholder string, and
            // every other type keeps the empty string. These three placeholders matter later. The
            // name-collision check ignores them on either side, and the insert stores them as the
            // row's machineCode.
            if (machineCode == "")
            {
                switch (type)
                {
                    case 2: machineCode = "Android"; break;
                    case 4: machineCode = "Samsung"; break;
                    case 5: machineCode = "HTML5"; break;
                }
            }

            // This returns before any licence lookup or database work, so id is still 0 and the
            // caller receives "0".
            if (ok != 1) return id.ToString();
         
            // The device limit starts at 2. It is replaced only when searchKeySQL returns
            // something other than "0" and extraitMatru returns true, in which case the licence
            // field is parsed.
            int nbLicences = 2;
            string keySQL = searchKeySQL(myCompanyID, ref errorT);

            if (keySQL == "0") {

            } else
            {
                string attributes = "", licence = "", vendor = "", vendorKey = "", device = "", number = "", expired = "";
                // This bool is local to this block. It only decides whether the licence text is
                // parsed.
                bool ok= extraitMatru(keySQL, ref attributes, ref licence, ref vendor, ref vendorKey, ref device, ref number, ref expired, ref errorT);
                if (!ok)
                {

                } else
                {
                    try
                    {
                        // Any exception thrown while parsing the licence text is swallowed, and
                        // the limit stays at the default of 2.
                        nbLicences = myIntParse(licence);
                    }
                    catch { }
                }
            }

            // A floor of two devices always applies. A parsed licence of 1, 0 or a negative number
            // still yields 2, while a licence of 10 yields 10.
            if (nbLicences < 2) nbLicences = 2;

            try
            {

                sqlConn = new SqlConnection(myConnectionString);
                if (sqlConn == null)
                {

                }
                else
                {
                    sqlConn.Open();
                    // Single quotes in the name are doubled so the name can sit inside the quoted
                    // SQL literal. For example, O'Hara becomes O''Hara. The type is an int and is
                    // concatenated directly.
                    string nameClean = name.Replace("'", "''");
                    // The first pass looks for an exact name match with the same device type, and
                    // only the first row read is used.
                    string strSQL = "SELECT * FROM Computers WHERE (((Computers.PCName)='" + nameClean + "') AND ((Computers.type)="+type+"));";

                    SqlCommand cmdSQL = new SqlCommand(strSQL);
                    cmdSQL.Connection = sqlConn;
                    string machineCode2 = "";
                    string scheduleLevel2 = "";
                    string customAttributes = "";
                    string configuration = "";
                    // The reader is opened without CommandBehavior.CloseConnection. Closing it
                    // therefore leaves sqlConn open for the UPDATE, SELECT, COUNT and INSERT
                    // commands that run later on the same connection.
                    SqlDataReader reader = cmdSQL.ExecuteReader();
                    if (reader.Read())
                    {
                        try
                        {

                            // counterID becomes the returned id. From here on, id is non-zero even
                            // if a later check sets errorT.
                            id = myIntParse(reader["counterID"].ToString());
                            machineCode2 = reader["machineCode"].ToString();
                             try
                            {
                                // A DBNull column converts to an empty string through ToString.
                                // The try only catches the indexer's exception when the column
                                // name is absent from the result set.
                                scheduleLevel2 = reader["S1"].ToString();
                          
                                } catch { }
                            if (scheduleLevel2 == null) scheduleLevel2 = "";
                    
                            try
                            {
                                customAttributes = reader["S4"].ToString();
                             

                            }
                            catch { }
                            if (customAttributes == null) customAttributes = "";
                    
                            // Level is read as text. If it is empty or not an integer, int.Parse
                            // throws, the exception is swallowed, and the caller's ref level keeps
                            // its incoming value.
                            string level2= reader["Level"].ToString();
                            try { 
                            level=int.Parse(level2); 
                            } catch { }

                            try
                            {
                                // S5 holds the stored configuration. Its positional arguments are
                                // compared below against mac, freeSpace, ipLocal and vars0 to
                                // vars2.
                                configuration = reader["S5"].ToString();
                            }
                            catch { }
                            if (configuration == null) configuration = "";

                            // The reader must be closed before another command runs on this
                            // connection, because SqlClient allows only one open reader per
                            // connection unless multiple active result sets are enabled.
                            reader.Close();
                            reader.Dispose();


                 

                        }
                        catch (Exception e)
                        {
                            // A parse error sets errorT, and this alone skips the whole comparison
                            // and S1 update block below.
                            errorT = "findDeviceCE: error in Parse " + e.Message;
                        }

                        // The collision check runs only when the caller's code is a real code, not
                        // one of the three placeholders, and the stored code is also real. For
                        // example, caller "ABC" against stored "XYZ" sets the error. A stored
                        // placeholder is accepted and the found id is still returned.
                        if ((machineCode != "Samsung") && (machineCode != "HTML5") && (machineCode != "Android"))
                        {
                            if ((machineCode != machineCode2) && (machineCode2!="Android") && (machineCode2!="HTML5") && (machineCode2 != "Samsung"))
                            {
                                errorT = "findDeviceCE error: same device name, but not the same uniqueID in database. Cannot connect.";
                            }

                        }
                        // errorT is never cleared in this method. A message set by searchKeySQL or
                        // extraitMatru, or one passed in by the caller, also skips this block.
                        if ((errorT == null) || (errorT == ""))
                        {
                            string customAttributes2 = "";
                             // The fourth argument of S4 is compared with ipC. mustSetIP is only
                             // ever set to true in this method and never reset, so when nothing
                             // differs, the caller's incoming value is what comes back.
                             if ( (customAttributes != null) && (customAttributes!="")) { 
                                customAttributes2=getArgument(customAttributes, 4);  
                                if ((ipC != "") && (customAttributes2 != ipC)) {
                                    mustSetIP = true;                                    
                                }
                            } else
                            {
                                // With no stored S4 at all, any non-empty ipC counts as a change.
                                if (ipC != "")
                                {
                                    mustSetIP = true;
                                }
                            }

                            // Arguments of S5 are matched by position: 1 against mac, 3 against
                            // ipLocal, 2 against freeSpace, and 5, 6 and 7 against vars0, vars1
                            // and vars2. An empty incoming value never triggers a change. For
                            // example, mac "AA" against a stored first argument "BB" sets
                            // mustSetIP.
                            string argument = getArgument(configuration, 1);
                            if ((mac != "") && (mac !=argument ))
                            {
                                mustSetIP = true;
                            }

                            string argument2 = getArgument(configuration, 3);

                            if ((ipLocal != "") && (argument2 != ipLocal))
                            {
                                mustSetIP = true;
                            }


                            string argument3 = getArgument(configuration, 2);

                            if ((freeSpace != "") && (freeSpace !=argument3))
                            {
                                mustSetIP = true;
                            }

                            argument3 = getArgument(configuration, 5);
                            if ((vars0 != "") && (vars0 != argument3))
                            {
                                mustSetIP = true;
                            }
                            argument3 = getArgument(configuration, 6);
                            if ((vars1 != "") && (vars1 != argument3))
                            {
                                mustSetIP = true;
                            }
                            argument3 = getArgument(configuration, 7);
                            if ((vars2 != "") && (vars2 != argument3))
                            {
                                mustSetIP = true;
                            }

                            // A non-empty stored S1 wins and is handed back through the ref
                            // scheduleLevel. Only when S1 is empty is the caller's scheduleLevel
                            // written into the row identified by id.
                            if ( (scheduleLevel2 != null) && (scheduleLevel2 != ""))
                            {
                                if (scheduleLevel2 != scheduleLevel)
                                {
                                    scheduleLevel = scheduleLevel2;
                                }
                            } else
                            {
                                // The schedule value goes through a parameter, while the integer
                                // id is concatenated into the WHERE clause.
                                strSQL = "UPDATE Computers SET [S1]=@S1";
                                strSQL = strSQL + " WHERE (([counterID])=" + id + ");";
                                cmdSQL = new SqlCommand(strSQL);
                                cmdSQL.Parameters.Add("@S1", SqlDbType.NVarChar, 255).Value = scheduleLevel;
                                cmdSQL.Connection = sqlConn;
                                cmdSQL.ExecuteNonQuery();
                                cmdSQL.Dispose();
                            }

                        }
                    }
                    else
                    {
                        // There was no exact name-and-type match. The reader is closed so the same
                        // connection can run the next query.
                        reader.Close();
                        reader.Dispose();
                        //possible that the name is in a subcompany. but it is the same.. do not create another name
                        bool foundSubCompany = true;
                        //look for the device that matches the pcname (the device can be in a different company than the main)

                        strSQL = "SELECT * FROM Computers WHERE (Computers.company_ID=" + myCompanyID + ") ORDER BY Computers.PCName;";
                        // The second pass lists every device of the caller's company, of any type,
                        // sorted by PCName. Names are compared case-insensitively, so a device
                        // stored as "screen1" with another type still matches the name "Screen1".
                        cmdSQL = new SqlCommand(strSQL);
                        cmdSQL.Connection = sqlConn;
                        reader = cmdSQL.ExecuteReader();
                        while (reader.Read())
                        {
                            // Column 1 is read as the name by position. A NULL name makes
                            // GetString throw, which is caught by the outer handler as a
                            // "findDeviceCE" error.
                            string pcname = reader.GetString(1);
                            if (string.Compare(pcname, name, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                // foundSubCompany becomes false on a match. True therefore means
                                // that no matching name was found in the company.
                                foundSubCompany = false;
                                try
                                {

                                    id = myIntParse(reader["counterID"].ToString());
                                    machineCode2 = reader["machineCode"].ToString();
                                    try
                                    {
                                        scheduleLevel2 = reader["S1"].ToString();

                                    }
                                    catch { }
                                    if (scheduleLevel2 == null) scheduleLevel2 = "";

                                    try
                                    {
                                        customAttributes = reader["S4"].ToString();


                                    }
                                    catch { }
                                    if (customAttributes == null) customAttributes = "";

                                    string level2 = reader["Level"].ToString();
                                    try
                                    {
                                        level = int.Parse(level2);
                                    }
                                    catch { }

                                    try
                                    {
                                        configuration = reader["S5"].ToString();
                                    }
                                    catch { }
                                    if (configuration == null) configuration = "";

                                    // The reader is closed inside the loop. This only works
                                    // because the break below leaves the loop before Read is
                                    // called on the closed reader.
                                    reader.Close();
                                    reader.Dispose();




                                }
                                catch (Exception e)
                                {
                                    errorT = "findDeviceCE: error in Parse " + e.Message;
                                }

                                // This is the same machine-code collision rule as in the first
                                // pass, applied to the case-insensitive match.
                                if ((machineCode != "Samsung") && (machineCode != "HTML5") && (machineCode != "Android"))
                                {
                                    if ((machineCode != machineCode2) && (machineCode2 != "Android") && (machineCode2 != "HTML5") && (machineCode2 != "Samsung"))
                                    {
                                        errorT = "findDeviceCE error: same device name, but not the same uniqueID in database. Cannot connect.";
                                    }

                                }
                                // This is the same comparison and S1 write-back logic as the
                                // exact-match branch, run against the row found by the company
                                // scan.
                                if ((errorT == null) || (errorT == ""))
                                {
                                    string customAttributes2 = "";
                                    if ((customAttributes != null) && (customAttributes != ""))
                                    {
                                        customAttributes2 = getArgument(customAttributes, 4);
                                        if ((ipC != "") && (customAttributes2 != ipC))
                                        {
                                            mustSetIP = true;
                                        }
                                    }
                                    else
                                    {
                                        if (ipC != "")
                                        {
                                            mustSetIP = true;
                                        }
                                    }

                                    string argument = getArgument(configuration, 1);
                                    if ((mac != "") && (mac != argument))
                                    {
                                        mustSetIP = true;
                                    }

                                    string argument2 = getArgument(configuration, 3);

                                    if ((ipLocal != "") && (argument2 != ipLocal))
                                    {
                                        mustSetIP = true;
                                    }


                                    string argument3 = getArgument(configuration, 2);

                                    if ((freeSpace != "") && (freeSpace != argument3))
                                    {
                                        mustSetIP = true;
                                    }

                                    argument3 = getArgument(configuration, 5);
                                    if ((vars0 != "") && (vars0 != argument3))
                                    {
                                        mustSetIP = true;
                                    }
                                    argument3 = getArgument(configuration, 6);
                                    if ((vars1 != "") && (vars1 != argument3))
                                    {
                                        mustSetIP = true;
                                    }
                                    argument3 = getArgument(configuration, 7);
                                    if ((vars2 != "") && (vars2 != argument3))
                                    {
                                        mustSetIP = true;
                                    }
                                    if ((scheduleLevel2 != null) && (scheduleLevel2 != ""))
                                    {
                                        if (scheduleLevel2 != scheduleLevel)
                                        {
                                            scheduleLevel = scheduleLevel2;
                                        }
                                    }
                                    else
                                    {
                                        strSQL = "UPDATE Computers SET [S1]=@S1";
                                        strSQL = strSQL + " WHERE (([counterID])=" + id + ");";
                                        cmdSQL = new SqlCommand(strSQL);
                                        cmdSQL.Parameters.Add("@S1", SqlDbType.NVarChar, 255).Value = scheduleLevel;
                                        cmdSQL.Connection = sqlConn;
                                        cmdSQL.ExecuteNonQuery();
                                        cmdSQL.Dispose();
                                    }

                                }
                                // Only the first case-insensitive match is used. With several
                                // matches, the ORDER BY PCName decides which row supplies the id.
                                break;
                            }

                        }
                        // A matching name in the company is never duplicated. id already holds its
                        // counterID.
                        if (!foundSubCompany)
                        {
                            //device found in a subcompany, it is the same. do not create another name
                        }
                        else
                        {
                            //not found, possible to create a new device
                            reader.Close();
                            // No match was found anywhere, so a new row may be created. The reader
                            // is closed first so the count and insert can use the connection.
                            reader.Dispose();
                            int nb = 0;
                                            // The count covers types 2, 4 and 5 across the whole
                                            // table, with no company filter, so devices of all
                                            // companies share one limit.
                                            strSQL = "SELECT Count(Computers.counterID) as amount FROM Computers WHERE ((Computers.type=2) OR (Computers.type=4) OR (Computers.type=5));";
                            try
                            {

                                cmdSQL = new SqlCommand(strSQL);
                                cmdSQL.Connection = sqlConn;

                                // If the count query fails, nb stays 0 and errorT is set. The
                                // comparison below then treats the table as empty and the insert
                                // is still attempted.
                                nb = System.Convert.ToInt32(cmdSQL.ExecuteScalar());
                                cmdSQL.Dispose();

                            }
                            catch (Exception e)
                            {
                                errorT = " findDeviceCE error getting number of device in Computers " + e.Message;
                            }
                            // With a limit of 5, four existing devices allow one insert, and five
                            // existing devices refuse it. The message shows both numbers, for
                            // example (5/5).
                            if (nb >= nbLicences)
                            {
                                errorT =  " findDeviceCE error inserting Device: too many android devices! (" + nb + "/" + nbLicences + ")";
                            }
                            else
                            {
                                // mustSetIP is raised before the insert runs. It stays true even
                                // if the insert then fails.
                                mustSetIP = true;
                                // type and myCompanyID are written as quoted literals inside the
                                // statement. PCName, machineCode and S1 go through NVarChar(255)
                                // parameters, so the name needs no quote doubling here.
                                strSQL = "INSERT INTO Computers([PCName], [machineCode],[S1],[type],[company_ID]) VALUES (@PCName,@machineCode,@S1,'" + type + "','" + myCompanyID + "');";
                                cmdSQL = new SqlCommand(strSQL);
                                cmdSQL.Parameters.Add("@PCName", SqlDbType.NVarChar, 255).Value = name;

                                cmdSQL.Parameters.Add("@machineCode", SqlDbType.NVarChar, 255).Value = machineCode;
                                cmdSQL.Parameters.Add("@S1", SqlDbType.NVarChar, 255).Value = scheduleLevel;
                                try
                                {
                                    cmdSQL.Connection = sqlConn;
                                    cmdSQL.ExecuteNonQuery();


                                    // The same command object and connection are reused so that
                                    // @@Identity returns the identity generated by the INSERT in
                                    // this session. That value becomes the returned id.
                                    string strID = "Select @@Identity";
                                    cmdSQL.CommandText = strID;


                                    id = System.Convert.ToInt32(cmdSQL.ExecuteScalar());

                                    cmdSQL.Dispose();
                                }
                                catch (Exception e)
                                {
                                    // A failure here leaves id at 0. The message is set whatever
                                    // the actual cause of the exception.
                                    errorT =  " findDeviceCE error inserting Device: must be already inserted with a different company or different machine code error=" + e.Message;
                                }
                            }
                        }
                    }

                   

                }
            } catch (Exception e)
            {
                // Connection or query failures end up here. id keeps whatever value it had
                // reached, so a non-zero id can come back together with an error.
                errorT = "findDeviceCE " + e.Message;
            }
            finally
            {
                // The finally block runs on every path, including the early return inside the try.
                // It closes and disposes the connection whether or not it ever opened.
                if (sqlConn != null)
                {
                    if (sqlConn.State == ConnectionState.Open) sqlConn.Close();
                    sqlConn.Dispose();
                }

            }
            return id.ToString();

        }
        
        public TVToolsResponseComputersEVW getDeviceSQL(int id, ref string errorT)
        {
            // The method returns null when no row has that counterID or when the query fails.
            // Unlike the other methods here, it has no ok guard.
            TVToolsResponseComputersEVW returnV = null;
            string moduleName = "";
            SqlConnection sqlConn = null;

            try
            {

                sqlConn = new SqlConnection(myConnectionString);
                if (sqlConn == null)
                {

                }
                else
                {
                    sqlConn.Open();

                    // The integer id is concatenated, so this query matches exactly one counterID
                    // or none.
                    string strSQL = "SELECT * FROM Computers WHERE (Computers.counterID=" + id + ");";

                    SqlCommand cmdSQL = new SqlCommand(strSQL);
                    cmdSQL.Connection = sqlConn;
                    // With CloseConnection, closing the reader also closes sqlConn. The finally
                    // block then only has to dispose it.
                    SqlDataReader reader = cmdSQL.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
                    if (reader.Read())
                    {
                        returnV = new TVToolsResponseComputersEVW();


                        // Columns are mapped by position 0 to 16 in the table's column order, from
                        // counterID through level. A NULL column leaves that property at its
                        // default. A type mismatch throws after returnV has been created, so a
                        // partly filled object is returned together with errorT.
                        if (!reader.IsDBNull(0)) returnV.counterID = reader.GetInt32(0);
                        if (!reader.IsDBNull(1))
                        {
                            returnV.PCName = reader.GetString(1);
                            moduleName = returnV.PCName;
                        }
                        if (!reader.IsDBNull(2)) returnV.machineCode = reader.GetString(2);
                        if (!reader.IsDBNull(3)) returnV.type = reader.GetInt32(3);
                        if (!reader.IsDBNull(4)) returnV.company_ID = reader.GetInt32(4);
                        if (!reader.IsDBNull(5)) returnV.Description = reader.GetString(5);
                        if (!reader.IsDBNull(6)) returnV.MaintenanceType = reader.GetInt32(6);
                        if (!reader.IsDBNull(7)) returnV.MaintenanceLogin = reader.GetString(7);

                        if (!reader.IsDBNull(8)) returnV.MaintenancePassword = reader.GetString(8);
                        if (!reader.IsDBNull(9)) returnV.MaintenanceName = reader.GetString(9);
                        if (!reader.IsDBNull(10)) returnV.S1 = reader.GetString(10);
                        if (!reader.IsDBNull(11)) returnV.S2 = reader.GetString(11);

                        if (!reader.IsDBNull(12)) returnV.S3 = reader.GetString(12);
                        if (!reader.IsDBNull(13)) returnV.S4 = reader.GetString(13);
                        if (!reader.IsDBNull(14)) returnV.S5 = reader.GetString(14);
                        if (!reader.IsDBNull(15)) returnV.S6 = reader.GetString(15);
                        if (!reader.IsDBNull(16)) returnV.level = reader.GetInt32(16);
                    }
                    else
                    {


                        // A missing row is reported through errorT, and the method still returns
                        // null.
                        errorT = "cannot find PlayerPC in Database for id=" + id;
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
                if (sqlConn != null)
                {
                    if (sqlConn.State == ConnectionState.Open) sqlConn.Close();
                    sqlConn.Dispose();
                }

            }
            return returnV;
        }

        public string findPlayerPCSQL(int id, string machineCode, ref  TVToolsResponseComputersEVW t, ref string errorT)
        {
            // The returned string is the device's PCName. It stays empty when ok is not 1, when no
            // row matches, or when the name column is NULL.
            string moduleName = "";
            SqlConnection sqlConn = null;

            if (ok != 1) return moduleName;

            try
            {

                sqlConn = new SqlConnection(myConnectionString);
                if (sqlConn == null)
                {

                }
                else
                {
                    sqlConn.Open();

                    // Both the counterID and the machine code must match. A correct id with a
                    // different stored machine code finds nothing.
                    string strSQL = "SELECT * FROM Computers WHERE (((Computers.counterID)=" + id + ") AND ((Computers.machineCode)=@machineCode));";

                    SqlCommand cmdSQL = new SqlCommand(strSQL);
                    // A null machineCode is sent as DBNull. Under SQL Server's default ANSI_NULLS
                    // behaviour, an equality test against NULL matches no row, so a null code
                    // always ends in the not-found message.
                    cmdSQL.Parameters.Add("@machineCode", SqlDbType.NVarChar, 255).Value = (object)machineCode ?? DBNull.Value;
                    cmdSQL.Connection = sqlConn;
                    SqlDataReader reader = cmdSQL.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
                    if (reader.Read())
                    {
                        // The caller's t is replaced only when a row is found. Otherwise the
                        // object passed in is left untouched.
                        t = new TVToolsResponseComputersEVW();


                        // The positional column mapping here is the same one getDeviceSQL uses.
                        if (!reader.IsDBNull(0)) t.counterID = reader.GetInt32(0);
                        if (!reader.IsDBNull(1))
                        {
                            t.PCName = reader.GetString(1);
                            moduleName = t.PCName;
                        }
                        if (!reader.IsDBNull(2)) t.machineCode = reader.GetString(2);
                        if (!reader.IsDBNull(3)) t.type = reader.GetInt32(3);
                        if (!reader.IsDBNull(4)) t.company_ID = reader.GetInt32(4);
                        if (!reader.IsDBNull(5)) t.Description = reader.GetString(5);
                        if (!reader.IsDBNull(6)) t.MaintenanceType = reader.GetInt32(6);
                        if (!reader.IsDBNull(7)) t.MaintenanceLogin = reader.GetString(7);

                        if (!reader.IsDBNull(8)) t.MaintenancePassword = reader.GetString(8);
                        if (!reader.IsDBNull(9)) t.MaintenanceName = reader.GetString(9);
                        if (!reader.IsDBNull(10)) t.S1 = reader.GetString(10);
                        if (!reader.IsDBNull(11)) t.S2 = reader.GetString(11);

                        if (!reader.IsDBNull(12)) t.S3 = reader.GetString(12);
                        if (!reader.IsDBNull(13)) t.S4 = reader.GetString(13);
                        if (!reader.IsDBNull(14)) t.S5 = reader.GetString(14);
                        if (!reader.IsDBNull(15)) t.S6 = reader.GetString(15);
                        if (!reader.IsDBNull(16)) t.level = reader.GetInt32(16);
                    }
                    else
                    {


                        errorT = "cannot find PlayerPC in Database for id=" + id + " machineCode=" + machineCode;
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
                if (sqlConn != null)
                {
                    if (sqlConn.State == ConnectionState.Open) sqlConn.Close();
                    sqlConn.Dispose();
                }

            }
            return moduleName;
        }
        public string updatePlayerPCSQL(int id,string machineCode, string nameComplet, int myCompanyID, ref string errorT)
        {
            // moduleName is never assigned after this, so the method always returns an empty
            // string. Success or failure shows only through errorT.
            string moduleName = "";
            SqlConnection sqlConn = null;
            




            if (ok != 1) return moduleName;

            string Name;
            // Only the text before the first '¤' is stored as the name. For example, "Hall¤extra"
            // becomes "Hall", text without the separator is used whole, and a leading separator
            // yields an empty name. A null nameComplet throws here, before the try, so the
            // exception reaches the caller instead of errorT.
            int sep = nameComplet.IndexOf('¤');
            if (sep != -1)
            {
                Name = nameComplet.Substring(0, sep);
            } else
            {
                Name = nameComplet;
            }

            try
            {

                sqlConn = new SqlConnection(myConnectionString);
                if (sqlConn == null)
                {

                }
                else
                {
                    sqlConn.Open();

                    // Quotes are doubled because the new name is embedded in the SQL literal
                    // rather than passed as a parameter.
                    string newN = Name.Replace("'", "''");
                    string strSQL = "UPDATE Computers SET PCName='" + newN + "' WHERE ((Computers.counterID)=" + id + ");";
                    SqlCommand cmdSQL = new SqlCommand(strSQL);
                    cmdSQL.Connection = sqlConn;
                    cmdSQL.ExecuteNonQuery();

                    cmdSQL.Dispose();

                    // The company move is a second, independent UPDATE with no transaction. If it
                    // fails, the rename above stays committed. An id that matches no row changes
                    // nothing and reports no error.
                    strSQL = "UPDATE Computers SET company_ID='" + myCompanyID + "' WHERE ((Computers.counterID)=" + id + ");";
                    cmdSQL = new SqlCommand(strSQL);
                    cmdSQL.Connection = sqlConn;
                     cmdSQL.ExecuteNonQuery();

                    cmdSQL.Dispose();





                }
            }
            catch (Exception e)
            {
                errorT = e.Message;
            }
            finally
            {
                if (sqlConn != null)
                {
                    if (sqlConn.State == ConnectionState.Open) sqlConn.Close();
                    sqlConn.Dispose();
                }

            }
            return moduleName;
        }


        public TVToolsResponseGetCompaniesEVW getCompaniesListEVWSQL(int companyID, ref string errorT)
        {
            SqlConnection sqlConn = null;
            // The response object is always returned. Problems are reported in its error field,
            // since this method has no errorT parameter.
            TVToolsResponseGetCompaniesEVW toReturn = new TVToolsResponseGetCompaniesEVW();

            // These three lists stay parallel. Index i in each describes the same Companies row.
            List<int> lCompaniesID = new List<int>();
            List<int> lCompaniesIDMaster = new List<int>();
            List<string> lCompanyName = new List<string>();

            if (ok != 1)
            {

                // With ok not equal to 1, only the error field is set and no query runs.
                toReturn.error = "error";
                return toReturn;

            }




            try
            {


                sqlConn = new SqlConnection(myConnectionString);
                if (sqlConn == null)
                {


                }
                else
                {
                    sqlConn.Open();
                    // Every company is loaded in name order, and the list is then filtered in
                    // memory rather than in SQL.
                    string strSQL = "SELECT * FROM Companies ORDER BY Companies.Name;";
                    SqlCommand cmdSQL = new SqlCommand(strSQL);
                    cmdSQL.Connection = sqlConn;
                    SqlDataReader reader = cmdSQL.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
                    while (reader.Read())
                    {

                        // ToString on a NULL master_companyID gives an empty string before it is
                        // passed to myIntParse.
                        lCompaniesID.Add(myIntParse(reader["companyID"].ToString()));
                        lCompaniesIDMaster.Add(myIntParse(reader["master_companyID"].ToString()));
                        lCompanyName.Add(reader["Name"].ToString());
                    }
                    reader.Close();
                    reader.Dispose();
                    int i;
                    // The loop looks for the requested companyID. A master company, one whose
                    // master_companyID is 0, receives the complete lists of all companies. Any
                    // other company hands its index i to getCompaniesList1.
                    for (i = 0; i < lCompaniesID.Count; i++)
                    {
                        if (lCompaniesID[i] == companyID)
                        {
                            //we found that the masterID
                            if (lCompaniesIDMaster[i] == 0)
                            {
                                //this id is a master
                                toReturn.id=lCompaniesID;
                                toReturn.master = lCompaniesIDMaster;
                                toReturn.name= lCompanyName;
                                break;
                            }
                            getCompaniesList1(ref toReturn.id, ref  toReturn.master, ref toReturn.name, i, lCompaniesID, lCompaniesIDMaster, lCompanyName);
                            break;
                        }

                    }


                    // i reaches Count only when the loop ends without a break, meaning the id was
                    // absent. For example, with 5 companies and no match, i is 5 and the error is
                    // set while the result lists are left as they were.
                    if (i >= lCompaniesID.Count)
                    {
                        toReturn.error = "cannot find master company";
                    }


                }
            }
            catch (Exception e)
            {
                // A query or parse failure leaves the lists in whatever state they had reached and
                // records the message.
                toReturn.error = e.Message;
            }
            finally
            {
                if (sqlConn != null)
                {
                    if (sqlConn.State == ConnectionState.Open) sqlConn.Close();
                    sqlConn.Dispose();
                }


            }


            return toReturn;
        }

        public string sendCommandDatabaseSQL(string mes , ref string errorT)
        {
            // Every path returns a string. It is empty when ok is not 1, when the message has no
            // '!' or starts with one, when the command number is unknown, and when a case fails
            // before setting a result.
            string myReturn = "";

            string mycom = "";
            int com = 0;
            SqlConnection sqlConn = null;

            if (ok != 1) return myReturn;
            try

            {

                sqlConn = new SqlConnection(myConnectionString);
                if (sqlConn == null)
                {

                }
                else
                {
                    sqlConn.Open();



                    // The text before the first '!' is the command number and the rest is its
                    // argument. For example, "5!17" gives command 5 with argument "17". A '!' at
                    // position 0 or no '!' at all skips every command.
                    int index = mes.IndexOf('!');
                    if ((index != -1) && (index != 0))
                    {
                        mycom = mes.Substring(0, index);
                        mes = mes.Substring(index + 1);
                        com = myIntParse(mycom);
                        switch (com)
                        {
                            case 1: //define parameters for a new Company
                                //com:1!master_id!name!password
                                try
                                {
                                    // Command 1 expects master_id!name!password. A missing '!'
                                    // makes Substring receive -1 and throw, which is caught into
                                    // errorT. The password is the whole remainder, so it may
                                    // itself contain '!'.
                                    index = mes.IndexOf('!');
                                    mycom = mes.Substring(0, index);
                                    mes = mes.Substring(index + 1);

                                    int master_id= myIntParse(mycom);
                                    index = mes.IndexOf('!');
                                    string name = mes.Substring(0, index);
                                    string password = mes.Substring(index + 1);

                                    // Name and password go through NVarChar(50) parameters, while
                                    // master_id is written as a quoted literal.
                                    string strSQL = "INSERT INTO Companies([Name], [password],[master_companyID]) VALUES (@Name,@password,'" + master_id + "');";
                                    SqlCommand cmdSQL = new SqlCommand(strSQL);
                                    cmdSQL.Connection = sqlConn;
                                    cmdSQL.Parameters.Add("@Name", SqlDbType.NVarChar, 50).Value = name;
                                    cmdSQL.Parameters.Add("@password", SqlDbType.NVarChar, 50).Value = password;





                                    cmdSQL.Connection = sqlConn;
                                    cmdSQL.ExecuteNonQuery();


                                    // @@Identity is read on the same command and connection, so it
                                    // returns the companyID created by this INSERT. The result is
                                    // reported as "ok:" followed by that number.
                                    string strID = "Select @@Identity";
                                    cmdSQL.CommandText = strID;


                                    int compteur = System.Convert.ToInt32(cmdSQL.ExecuteScalar());

                                    cmdSQL.Dispose();
                                    myReturn = "ok:" + compteur;
                                }
                                catch (Exception e)
                                {
                                    errorT = e.Message;
                                }
                                break;
                            case 2://com:2!13!name!password

                                try
                                {
                                    // Command 2 expects id!name!password and uses the same parsing
                                    // and failure behaviour as command 1, but updates the company
                                    // with that id.
                                    index = mes.IndexOf('!');
                                    mycom = mes.Substring(0, index);
                                    mes = mes.Substring(index + 1);


                                    int id = myIntParse(mycom);
                                    index = mes.IndexOf('!');
                                    string name = mes.Substring(0, index);
                                    string password = mes.Substring(index + 1);

                                    string strSQL = "UPDATE Companies SET Companies.[Name]=@Name, Companies.[password]=@password WHERE ((Companies.companyID)=" + id + ");";
                                    myReturn = strSQL;
                                    SqlCommand cmdSQL = new SqlCommand(strSQL);
                                    cmdSQL.Parameters.Add("@Name", SqlDbType.NVarChar, 50).Value = name;
                                    cmdSQL.Parameters.Add("@password", SqlDbType.NVarChar, 50).Value = password;
                                    cmdSQL.Connection = sqlConn;
                                    cmdSQL.ExecuteNonQuery();

                                    cmdSQL.Dispose();
                                    // The reply text includes the executed SQL, the name and the
                                    // password. An id that matches no company still reports ok.
                                    myReturn = "ok myQuery:" + strSQL + " name:" + name + " password:" + password;
                                }
                                catch (Exception e)
                                {
                                    errorT = e.Message;
                                }
                                break;
                            case 3: //com:3!16
                                try
                                {

                                    // Command 3 takes a bare companyID and deletes that Companies
                                    // row. Computers rows with that company_ID are not touched
                                    // here.
                                    int id = myIntParse(mes);


                                    string strSQL = "DELETE FROM Companies WHERE ((Companies.companyID)=" + id + ");";
                                    SqlCommand cmdSQL = new SqlCommand(strSQL);

                                    cmdSQL.Connection = sqlConn;
                                    cmdSQL.ExecuteNonQuery();

                                    cmdSQL.Dispose();

                                    myReturn = "ok";
                                }
                                catch (Exception e)
                                {
                                    errorT = e.Message;
                                }
                                break;
                            case 4://com:4!id 
                                try
                                {

                                    // Command 4 takes either one Computers counterID or a comma
                                    // list. For example, "3,7" deletes 3 and then 7, and a
                                    // trailing comma as in "3," simply ends the loop. If one
                                    // delete throws, the earlier deletions stay done and the later
                                    // ones are skipped.
                                    int sep = mes.IndexOf(',');
                                    if (sep != -1)
                                    {
                                        while ((mes != null) && (mes != ""))
                                        {
                                            sep = mes.IndexOf(',');
                                            string idS;
                                            if (sep == -1)
                                            {
                                                idS = mes;
                                                mes = null;
                                            }
                                            else
                                            {
                                                idS = mes.Substring(0, sep);
                                                mes = mes.Substring(sep + 1);
                                            }
                                            int id = myIntParse(idS);


                                            string strSQL = "DELETE FROM Computers WHERE ((Computers.counterID)=" + id + ");";
                                            SqlCommand cmdSQL = new SqlCommand(strSQL);
                                            cmdSQL.Connection = sqlConn;
                                            cmdSQL.ExecuteNonQuery();

                                            cmdSQL.Dispose();
                                        }
                                    }
                                    else
                                    {
                                        int id = myIntParse(mes);


                                        string strSQL = "DELETE FROM Computers WHERE ((Computers.counterID)=" + id + ");";
                                        SqlCommand cmdSQL = new SqlCommand(strSQL);
                                        cmdSQL.Connection = sqlConn;
                                        cmdSQL.ExecuteNonQuery();

                                        cmdSQL.Dispose();

                                    }




                                    myReturn = "ok";
                                }
                                catch (Exception e)
                                {
                                    errorT = e.Message;
                                }
                                break;

                            case 5:
                                try
                                { //com:5!17
                                    // Command 5 reads the stored password of one company and
                                    // returns it prefixed with "com:5!". An unknown id returns an
                                    // error string in myReturn instead of errorT.
                                    int id = myIntParse(mes);
                                    string strSQL = "SELECT * FROM Companies WHERE (Companies.companyID)=" + id + ";";
                                    SqlCommand cmdSQL = new SqlCommand(strSQL);
                                    cmdSQL.Connection = sqlConn;
                                    // CloseConnection is safe here because this case runs only
                                    // this one command on the connection.
                                    SqlDataReader reader = cmdSQL.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
                                    if (reader.Read())
                                    {
                                        myReturn = "com:5!" + reader["password"].ToString();

                                    }
                                    else
                                    {
                                        myReturn = "com:5!error:id not found in database (" + strSQL + ")";

                                    }
                                    reader.Close();
                                    reader.Dispose();
                                }
                                catch (Exception e)
                                {
                                    errorT = e.Message;
                                }
                                break;
                            case 6://com:6 : get rid of all anonymous unknown devices: without any companies
                                try
                                {

                                    



                                    // Command 6 takes no argument. It deletes every Computers row
                                    // whose company_ID is 0.
                                    string strSQL = "DELETE FROM Computers WHERE ((Computers.company_ID)=" + 0 + ");";
                                    SqlCommand cmdSQL = new SqlCommand(strSQL);
                                    cmdSQL.Connection = sqlConn;
                                    cmdSQL.ExecuteNonQuery();

                                    cmdSQL.Dispose();





                                    myReturn = "ok";
                                }
                                catch (Exception e)
                                {
                                    errorT = e.Message;
                                }
                                break;
                           
                            case 7:
                                try
                                { //com:7!17
                                    // Command 7 uses the same single-id or comma-list parsing as
                                    // command 4, but deletes rows of Customers matched on
                                    // compteur.
                                    int sep = mes.IndexOf(',');
                                    if (sep != -1)
                                    {
                                        while ((mes != null) && (mes != ""))
                                        {
                                            sep = mes.IndexOf(',');
                                            string idS;
                                            if (sep == -1)
                                            {
                                                idS = mes;
                                                mes = null;
                                            }
                                            else
                                            {
                                                idS = mes.Substring(0, sep);
                                                mes = mes.Substring(sep + 1);
                                            }
                                            int id = myIntParse(idS);
                                            string strSQL = "DELETE FROM Customers WHERE ((Customers.compteur)=" + id + ");";
                                            SqlCommand cmdSQL = new SqlCommand(strSQL);
                                            cmdSQL.Connection = sqlConn;
                                            cmdSQL.ExecuteNonQuery();

                                            cmdSQL.Dispose();
                                        }
                                    }
                                    else
                                    {


                                        int id = myIntParse(mes);
                                        string strSQL = "DELETE FROM Customers WHERE ((Customers.compteur)=" + id + ");";
                                        SqlCommand cmdSQL = new SqlCommand(strSQL);
                                        cmdSQL.Connection = sqlConn;
                                        cmdSQL.ExecuteNonQuery();

                                        cmdSQL.Dispose();
                                    }

                                    myReturn = "ok";
                                }
                                catch (Exception e)
                                {
                                    errorT = e.Message;
                                }
                                break;
                            case 8://com:8!name
                                try
                                { 
                                    // Command 8 tests for an exact PCName match passed as a
                                    // parameter. It reports "com:8!found" or "com:8!not found" and
                                    // returns no id.
                                    string strSQL = "SELECT * FROM Computers WHERE (Computers.PCName)=@PCName;";
                                    SqlCommand cmdSQL = new SqlCommand(strSQL);
                                    cmdSQL.Parameters.Add("@PCName", SqlDbType.NVarChar, 255).Value = mes;
                                    cmdSQL.Connection = sqlConn;
                                    SqlDataReader reader = cmdSQL.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
                                    if (reader.Read())
                                    {
                                        myReturn = "com:8!found" ;
                                   

                                        }
                                    else
                                    {
                                        myReturn = "com:8!not found";



                                    }
                                    reader.Close();

                            
                                }
                                catch (Exception e)
                                {
                                    errorT = e.Message;
                                }
                                break;

                        }

                    }



                }


            }
            catch (Exception e)
            {

                // Opening the connection, or parsing a message whose failure is not caught inside
                // a case, ends up here.
                errorT = e.Message;

            }
            finally
            {
                if (sqlConn != null)
                {
                    if (sqlConn.State == ConnectionState.Open) sqlConn.Close();
                    sqlConn.Dispose();
                }

            }



            return myReturn;
        }

        public List<TVToolsResponseComputersEVW> getPlayerPCList1SQL(int[] companyIDs, ref string errorT)
        {
          
            // The list is returned on every path. It is empty when ok is not 1 or companyIDs is
            // empty, and partial when a later company's query fails.
            List<TVToolsResponseComputersEVW> returnList = new List<TVToolsResponseComputersEVW>();

            if (ok != 1) return returnList;
            SqlConnection sqlConn = null;
            try
            {
                sqlConn = new SqlConnection(myConnectionString);
                if (sqlConn == null)
                {

                }
                else
                {
                    sqlConn.Open();
                    // One query runs per company id, in array order, each sorted by PCName, and
                    // the results are appended in turn. A repeated id adds its devices twice. A
                    // null array throws inside the try and is reported through errorT.
                    foreach (int id2 in companyIDs)
                    {
                        String myS = "SELECT * FROM Computers WHERE (Computers.company_ID=" + id2 + ") ORDER BY Computers.PCName;";

                        SqlCommand cmdSQL = new SqlCommand(myS);
                        cmdSQL.Connection = sqlConn;
                        // The reader is opened without CloseConnection, so the connection survives
                        // for the next company's query once this reader is closed.
                        SqlDataReader reader = cmdSQL.ExecuteReader();
                        while (reader.Read())
                        {
                            TVToolsResponseComputersEVW t = new TVToolsResponseComputersEVW();

                            // The positional column mapping is the same one getDeviceSQL and
                            // findPlayerPCSQL use.
                            if (!reader.IsDBNull(0)) t.counterID = reader.GetInt32(0);
                            if (!reader.IsDBNull(1)) t.PCName = reader.GetString(1);
                            if (!reader.IsDBNull(2)) t.machineCode = reader.GetString(2);
                            if (!reader.IsDBNull(3)) t.type = reader.GetInt32(3);
                            if (!reader.IsDBNull(4)) t.company_ID = reader.GetInt32(4);
                            if (!reader.IsDBNull(5)) t.Description = reader.GetString(5);
                            if (!reader.IsDBNull(6)) t.MaintenanceType = reader.GetInt32(6);
                            if (!reader.IsDBNull(7)) t.MaintenanceLogin = reader.GetString(7);
                            if (!reader.IsDBNull(8)) t.MaintenancePassword = reader.GetString(8);
                            if (!reader.IsDBNull(9)) t.MaintenanceName = reader.GetString(9);
                            if (!reader.IsDBNull(10)) t.S1 = reader.GetString(10);
                            if (!reader.IsDBNull(11)) t.S2 = reader.GetString(11);
                            if (!reader.IsDBNull(12)) t.S3 = reader.GetString(12);
                            if (!reader.IsDBNull(13)) t.S4 = reader.GetString(13);
                            if (!reader.IsDBNull(14)) t.S5 = reader.GetString(14);
                            if (!reader.IsDBNull(15)) t.S6 = reader.GetString(15);
                            if (!reader.IsDBNull(16)) t.level = reader.GetInt32(16);


                            returnList.Add(t);
                           
                        }

                        reader.Close();
                        reader.Dispose();


                    }


                }
            }
            catch (Exception e)
            {
                errorT = e.Message;
                // Besides errorT, the failure message is also passed to AjouteDebugSQL, and the
                // rows collected so far are still returned.
                AjouteDebugSQL("getPlayerPCList1SQL  errorT=" + errorT);
            }
            finally
            {
                if (sqlConn != null)
                {
                    if (sqlConn.State == ConnectionState.Open) sqlConn.Close();
                    sqlConn.Dispose();
                }

            }

            return returnList;
        }


    }
}

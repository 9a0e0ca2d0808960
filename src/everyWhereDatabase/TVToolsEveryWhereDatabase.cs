/*
 * Registers and looks up display devices in the Computers table of a SQL Server Compact database,
 * and reads the company hierarchy from the Companies table. Every public method opens its own
 * SqlCeConnection from myConnectionString, runs its commands, and closes and disposes the
 * connection in a finally block, so no connection stays open between calls. Each method returns
 * early without touching the database when ok is not 1. Failures are reported as text in the ref
 * errorT string, or in the error field of the result for the company list, instead of being
 * thrown. The three registration methods follow one pattern: take a device limit from the company
 * key through searchKey and extraitMatru with a floor of 2, look for an existing row, insert a new
 * row only while the count of existing device rows is below that limit, and then read the new
 * counterID back with @@Identity.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Windows.Forms;
using System.Drawing.Printing;
using QuaviZo.sources;
using System.Data.SqlServerCe;

namespace everyWhereDatabase
{
   public partial class TVToolsEveryWhereDatabase
   {
      /// <summary>
      /// Check inserting the Computer is our database. If the machine already exist using name and machineCode, don't change, just return the counterID
      /// Otherwise, insert new Device
      ///   
      /// The type of devices is:
      ///    1 = VideoWall
      ///    2 = Android
      ///    3 = webServerDrive
      ///    4 = Samsung
      ///    5 = Smart Video Webplayer
      ///     
      /// </summary>
      /// <param name="machineCode"> Uniquecode of computer, system machine GUID</param>
      /// <param name="nameComplet">device name. If you append more than one name here, add a new device name, tiled!</param>
      /// <param name="type">1=VideoWall, 2=Android, 3=WebServerDrive, 4=Samsung Player, 5= Smart HTML Webplayer</param>
      /// <param name="myCompanyID">id of the company or subcompany</param>
      /// <param name="errorT">any error message</param>
      /// <returns>counterID of the device</returns>
      public string insertPlayerPCCE(string machineCode, string nameComplet, int type,int myCompanyID, ref string errorT)
      {
         // count ends up as the returned counterID. It stays 0, so callers get "0", on early
         // return, when the device limit is reached, or when an error comes before any insert.
         int count = 0;
         SqlCeConnection myConnection = null;
         
         // Returns "0" without opening the database when ok is not 1.
         if (ok != 1) { return count.ToString(); }

         try
         {
            string initialName = nameComplet;
            // nameComplet may hold several names separated by '¤'. Only the text before the first
            // '¤' is used for the lookup and the main row; for example "Wall¤Left¤Right" gives
            // initialName "Wall".
            int pos = nameComplet.IndexOf('¤');
            if (pos != -1)
            {
               initialName = nameComplet.Substring(0, pos);
            }

            /* we want to find the company license to check license level for devices */
            int licLevel = 2;
            // A result of "0" skips decoding and leaves licLevel at its default of 2.
            string companyKeyC = searchKey(myCompanyID, ref errorT);
            if (companyKeyC != "0")
            {
               string ser = ""; string lic = ""; string amt = ""; string exp = ""; string logi = ""; string passw = ""; string extra = "";
               bool decoded = extraitMatru(companyKeyC, ref ser, ref lic, ref amt, ref exp, ref logi, ref passw, ref extra, ref errorT);
               if (decoded)
               {
                  // Here the amt part of the decoded key becomes the limit, while findAndroidCE
                  // and findDeviceCE use the lic part. If parsing throws, the empty catch keeps
                  // licLevel at 2.
                  try { licLevel = myIntParse(amt);  }
                  catch { }
               }
            }
            // Floors the limit so at least two devices of a type are allowed; a decoded value of 0
            // becomes 2.
            if (licLevel < 2) licLevel = 2;

            myConnection = new SqlCeConnection(myConnectionString);
            if (myConnection != null)
            {
               myConnection.Open();

               // Single quotes are doubled because the name and machineCode are spliced into the
               // SQL text as string literals, so O'Neil becomes O''Neil.
               string name = initialName.Replace("'", "''");
               // A match needs name, machineCode and type to be equal. The same name with a
               // different machineCode falls through to the insert path as a new device.
               string strCommandText = "SELECT * FROM Computers WHERE (((Computers.PCName)='" + name + "') AND ((Computers.machineCode)='" + machineCode.Replace("'", "''") + "') AND ((Computers.type)=" + type + "));";
               SqlCeCommand DBCommand = new SqlCeCommand(strCommandText);
               DBCommand.Connection = myConnection;
               SqlCeDataReader myReaderR = DBCommand.ExecuteReader();
               if (myReaderR.Read()) //ok if exist, return it
               {
                  // For an existing row, its counterID is returned and nothing is inserted, even
                  // if nameComplet lists extra names.
                  count = myIntParse(myReaderR["counterID"].ToString());
                  myReaderR.Close(); myReaderR.Dispose();
               }
               else
                  //if not exist and not too many devices, insert it into database if allowed
               {
                  myReaderR.Close(); myReaderR.Dispose();
                  int nb = 0;
                  //here we check if max exceeded. count devices of this type
                  strCommandText = "SELECT Count(Computers.counterID) as amount FROM Computers WHERE ((Computers.type)=" + type + ");";
                  try
                  {
                     DBCommand = new SqlCeCommand(strCommandText);
                     DBCommand.Connection = myConnection;
                     nb = Convert.ToInt32(DBCommand.ExecuteScalar());
                     DBCommand.Dispose();
                  }
                  catch (Exception getCountE)
                  {
                     // If the count query throws, nb stays 0 and errorT holds the message, yet the
                     // insert branch below still runs.
                     errorT = "insertPlayerPC error getting number of devices in Computers " + getCountE.Message;
                  }

                  // With licLevel 5, five existing rows reject the device and count stays 0, while
                  // four rows let it in, making five. The check is made once, before the main row;
                  // rows added for the extra '¤' parts are not counted against it.
                  if (nb >= licLevel)
                  {
                     errorT = "insertPlayerPC error inserting Device: too many devices! (" + nb + "/" + licLevel + ")";
                  }
                  else
                  {
                      // Name and machineCode go in as positional ? parameters, bound in the order
                      // they are added below. Type and company ID are concatenated as quoted
                      // literals.
                      strCommandText = "INSERT INTO Computers([PCName], [machineCode],[type],[company_ID]) VALUES (?, ?,'" + type + "','" + myCompanyID + "');";
                      DBCommand = new SqlCeCommand(strCommandText);
                      DBCommand.Parameters.Add("@PCName", SqlDbType.NVarChar, 50).Value = initialName;
                      DBCommand.Parameters.Add("@machineCode", SqlDbType.NVarChar, 50).Value = machineCode;
                      DBCommand.Connection = myConnection;
                      DBCommand.ExecuteNonQuery();
                      // @@Identity, run on the same connection right after the insert, returns the
                      // counterID of the row just created. It must stay directly after
                      // ExecuteNonQuery.
                      string SelectString = "Select @@Identity";
                      DBCommand.CommandText = SelectString;
                      count = Convert.ToInt32(DBCommand.ExecuteScalar());
                      DBCommand.Dispose();

                     // The remaining parts each become an extra row with the same machineCode,
                     // type and company: "Wall¤Left¤Right" adds "Wall-Left" and then "Wall-Right".
                     // A trailing '¤' leaves an empty last part, which gives a row named "Wall-".
                     // The IDs of these rows are not returned.
                     pos = nameComplet.IndexOf('¤');
                     if (pos != -1)
                     {
                        nameComplet = nameComplet.Substring(pos +1, nameComplet.Length -(pos +1));
                        // Setting nameComplet to null marks the last part and ends the loop.
                        while (nameComplet != null)
                        {
                           pos = nameComplet.IndexOf('¤');
                           if (pos != -1)
                           {
                              name = nameComplet.Substring(0, pos);
                              nameComplet = nameComplet.Substring(pos + 1, nameComplet.Length - (pos + 1));
                           }
                           else
                           {
                              name = nameComplet;
                              nameComplet = null;
                           }
                           //PC inserted
                           strCommandText = "INSERT INTO Computers([PCName], [machineCode],[type],[company_ID]) VALUES (?, ?,'" + type + "','" + myCompanyID + "');";
                           DBCommand = new SqlCeCommand(strCommandText);
                           DBCommand.Parameters.Add("@PCName", SqlDbType.NVarChar, 50).Value = initialName +"-" +name;
                           DBCommand.Parameters.Add("@machineCode", SqlDbType.NVarChar, 50).Value = machineCode;
                           DBCommand.Connection = myConnection;
                           DBCommand.ExecuteNonQuery();
                           DBCommand.Dispose();
                        }
                     }
                  }
               }
            }

         }
         catch (Exception Exp)
         {
            // Any exception replaces errorT with its message. count keeps its last value, so a
            // failure while adding the extra rows still returns the main row's ID.
            errorT = Exp.Message;
         }
         finally
         {
            if (myConnection != null)
            {
               if (myConnection.State == ConnectionState.Open) myConnection.Close();
               myConnection.Dispose();
            }
         }
         return count.ToString();
      }

      /// <summary>
      /// Admin mode: Inserting an Android device inside Everywhere! We have an android device, with a uniqueCode (macaddress),
      /// we need to register it inside, if no already there.
      /// The type of devices is:
      ///    1 = VideoWall
      ///    2 = Android
      ///    3 = webServerDrive
      ///    4 = Samsung
      ///    5 = Smart Video Webplayer
      /// Check if a player identification exist in database.
      /// 
      /// </summary>
      /// <param name="machineCode">android device identifier</param>
      /// <param name="mustSetIP">Indicate player must update IP or some other data</param>
      public string findAndroidCE(string name, string machineCode, string mac, int myCompanyID, string ipC, ref bool mustSetIP,  ref string errorT)
      {
         int count = 0;
         SqlCeConnection myConnection = null;
         // An empty machineCode becomes the placeholder "Android". Below, this placeholder skips
         // the machine code comparison.
         if (machineCode == "") machineCode = "Android";
         int type = 2; //Android type=2

         if (ok != 1) { return count.ToString(); }

         /* we want to find the company license to check license level for devices */
         int licLevel = 2;
         string companyKeyC = searchKey(myCompanyID, ref errorT);
         if (companyKeyC != "0")
         {
            string ser = ""; string lic = ""; string amt = ""; string exp = ""; string logi = ""; string passw = ""; string extra = "";
            bool decoded = extraitMatru(companyKeyC, ref ser, ref lic, ref amt, ref exp, ref logi, ref passw, ref extra, ref errorT);
            if (decoded)
            {
               // This method takes the limit from the lic part of the decoded key.
               try { licLevel = myIntParse(lic);  }
               catch { }
            }
         }
         if (licLevel < 2) licLevel = 2;

         try
         {
            myConnection = new SqlCeConnection(myConnectionString);
            if (myConnection != null)
            {
               myConnection.Open();

               string name2 = name.Replace("'", "''");
               // Looks the device up by name and type only, so the name identifies it and
               // machineCode is only checked afterwards.
               string strCommandText = "SELECT * FROM Computers WHERE (((Computers.PCName)='" + name2 + "') AND ((Computers.type)=" + type + "));";
               SqlCeCommand DBCommand = new SqlCeCommand(strCommandText);
               DBCommand.Connection = myConnection;
               string machineCodeDB = "";
               string S4 = ""; string S5 = "";
               SqlCeDataReader myReaderR = DBCommand.ExecuteReader();
               if (myReaderR.Read())
               {
                  try
                  {
                     count = myIntParse(myReaderR["counterID"].ToString());
                     machineCodeDB = myReaderR["machineCode"].ToString();
                     S4 = myReaderR["S4"].ToString();
                     S5 = myReaderR["S5"].ToString();
                     myReaderR.Close(); myReaderR.Dispose();
                  }
                  catch (Exception eeeP)
                  {
                     // If reading a column throws, errorT is set and the checks below still run
                     // with whatever values were read before the failure.
                     errorT = "findAndroid: error in Parse " + eeeP.Message;
                  }
                  // Rejects a mismatch only when the caller sent a real code, the stored code
                  // differs, and the stored code is not the placeholder. Caller "A1" against
                  // stored "Android" passes, but against stored "B2" it sets errorT. The counterID
                  // is still returned in either case.
                  if (machineCode != "Android")
                  {
                     if ((machineCode != machineCodeDB) && (machineCodeDB != "Android"))
                     {
                        errorT = "findAndroid error: same device name, but not the same uniqueID in database. Cannot connect.";
                     }
                  }

                  string ipD = "";
                  // Argument 4 of S4 is compared with ipC. mustSetIP is raised when they differ,
                  // or when S4 is empty and ipC is given. This method only ever sets mustSetIP to
                  // true, so the caller's starting value carries through.
                  if (S4 != null && S4 != "")
                  {
                     ipD = getArgument(S4, 4);//x.4 is IP
                     if (ipC != "" && ipD != ipC) { mustSetIP = true; }
                  }
                  else
                  {
                     if (ipC != "") { mustSetIP = true; }
                  }

                  string macD = getArgument(S5, 1); //x.1 is MAC
                  // This comparison runs even when mac is empty, so an empty mac against a
                  // non-empty argument 1 of S5 also raises mustSetIP.
                  if (mac != macD) { mustSetIP = true; }
               }
               else //search outside
               {
                  myReaderR.Close(); myReaderR.Dispose();
                  int nb = 0;
                  //here we check if max exceeded. count android devices
                  strCommandText = "SELECT Count(Computers.counterID) as amount FROM Computers WHERE ((Computers.type)=" + type + ");";
                  try
                  {
                     DBCommand = new SqlCeCommand(strCommandText);
                     DBCommand.Connection = myConnection;
                     nb = Convert.ToInt32(DBCommand.ExecuteScalar());
                     DBCommand.Dispose();
                  }
                  catch (Exception getCountE)
                  {
                     errorT = " findAndroid error getting number of device in Computers " + getCountE.Message;
                  }

                  if (nb >= licLevel)
                  {
                     errorT = " findAndroid error inserting Device: too many android devices! (" + nb + "/" + licLevel + ")";
                  }
                  else
                  {
                     // A new device is always flagged, even if the insert below fails.
                     mustSetIP = true;
                     strCommandText = "INSERT INTO Computers([PCName], [machineCode],[type],[company_ID]) VALUES (?, ?,'" + type + "','" + myCompanyID + "');";
                     DBCommand = new SqlCeCommand(strCommandText);
                     DBCommand.Parameters.Add("@PCName", SqlDbType.NVarChar, 50).Value = name;
                     DBCommand.Parameters.Add("@machineCode", SqlDbType.NVarChar, 50).Value = machineCode;
                     try
                     {
                        DBCommand.Connection = myConnection;
                        DBCommand.ExecuteNonQuery();
                        string SelectString = "Select @@Identity";
                        DBCommand.CommandText = SelectString;
                        count = Convert.ToInt32(DBCommand.ExecuteScalar());
                        DBCommand.Dispose();
                     }
                     catch (Exception getMaxE)
                     {
                        // An insert failure is caught here and count stays 0.
                        errorT = " findAndroid error inserting Device: must be already inserted with a different company or different machine code error=" + getMaxE.Message;
                     }
                  }

               }
            }
         }
         catch (Exception Exp)
         {
            errorT = "findAndroid " + Exp.Message;
         }
         finally
         {
            if (myConnection != null)
            {
               if (myConnection.State == ConnectionState.Open) myConnection.Close();
               myConnection.Dispose();
            }
         }
         return count.ToString();
      }

      /// <summary>
      /// Admin mode: finding any device(except Windows Videowall)
      /// </summary>
      public string findDeviceCE(int type, string name, string machineCode, string mac, string ipLocal,string freeSpace, ref string scheduleLevel, int myCompanyID, string ipC, ref bool mustSetIP, ref int level, string vars0, string vars1, string vars2, ref string errorT)
      {
         int count = 0;
         SqlCeConnection myConnection = null;
         // Gives each device type its own placeholder code. Types 1 and 3 keep the empty string.
         if (machineCode == "")
         {
            switch (type)
            {
               case 2:
                  machineCode = "Android"; break;
               case 4:
                  machineCode = "Samsung"; break;
               case 5:
                  machineCode = "HTML5"; break;
            }
         }

         if (ok != 1) { return count.ToString(); }

         /* we want to find the company license to check license level for devices */
         int licLevel = 2;
         string companyKeyC = searchKey(myCompanyID, ref errorT);
         if (companyKeyC != "0")
         {
            string ser = ""; string lic = ""; string amt = ""; string exp = ""; string logi = ""; string passw = ""; string extra = "";
            bool decoded = extraitMatru(companyKeyC, ref ser, ref lic, ref amt, ref exp, ref logi, ref passw, ref extra, ref errorT);
            if (decoded)
            {
               try { licLevel = myIntParse(lic); }
               catch { }
            }
         }
         if (licLevel < 2) licLevel = 2;

         try
         {
            myConnection = new SqlCeConnection(myConnectionString);
            if (myConnection != null)
            {
               myConnection.Open();
               string name2 = name.Replace("'", "''");
               // As in findAndroidCE, the row is found by name and type, not by machineCode.
               string strCommandText = "SELECT * FROM Computers WHERE (((Computers.PCName)='" + name2 + "') AND ((Computers.type)=" + type + "));";
               SqlCeCommand DBCommand = new SqlCeCommand(strCommandText);
               DBCommand.Connection = myConnection;
               string machineCodeDB = ""; string S1 = ""; string S4 = ""; string S5 = "";
               SqlCeDataReader myReaderR = DBCommand.ExecuteReader();
               if (myReaderR.Read())
               {
                  try
                  {
                     count = myIntParse(myReaderR["counterID"].ToString());
                     machineCodeDB = myReaderR["machineCode"].ToString();
                     // S1, S4 and S5 are each read in their own try and turned into "" when null
                     // or unreadable, so the getArgument calls and comparisons below always get
                     // strings.
                     try { S1 = myReaderR["S1"].ToString(); } catch { }
                     if (S1 == null) S1 = "";
                     try { S4 = myReaderR["S4"].ToString(); } catch { }
                     if (S4 == null) S4 = "";
                     string SlevelS = myReaderR["Level"].ToString();
                     // If Level does not parse, level keeps the value the caller passed in.
                     try { level = int.Parse(SlevelS); } catch { }
                     try { S5 = myReaderR["S5"].ToString(); } catch { }
                     if (S5 == null) S5 = "";
                     myReaderR.Close(); myReaderR.Dispose();
                  }
                  catch (Exception eeeP)
                  {
                     errorT = "findDeviceCE: error in Parse " + eeeP.Message;
                  }
                  // A placeholder code on either side skips the comparison. A real mismatch sets
                  // errorT, which then skips every update check below.
                  if (machineCode != "Samsung" && machineCode != "HTML5" && machineCode != "Android") //this machine code overwritten else, if we can modify it
                  {
                     if (machineCode != machineCodeDB && machineCodeDB != "Android" && machineCodeDB != "HTML5" && machineCodeDB != "Samsung")
                     {
                        errorT = "findDeviceCE error: same device name, but not the same uniqueID in database. Cannot connect.";
                     }
                  }
                  // errorT is tested as a whole, so any text already in it at this point, not only
                  // the mismatch message, skips the block and mustSetIP is left unchanged.
                  if (errorT == null || errorT == "")
                  {
                     string ipD = "";
                     if (S4 != null && S4 != "")
                     {
                        ipD = getArgument(S4, 4);//0.4 is IP
                        if (ipC != "" && ipD != ipC) { mustSetIP = true; }
                     }
                     else
                     {
                        if (ipC != "") { mustSetIP = true; }
                     }
                     string macD = getArgument(S5, 1); //0.1 is MAC from S5, player device mac
                     // Unlike findAndroidCE, an empty incoming mac does not raise the flag.
                     if (mac != "" && mac != macD) { mustSetIP = true; }
                     
                     // Each of the following checks compares one numbered argument of S5 (3, 2, 5,
                     // 6, 7) with ipLocal, freeSpace, vars0, vars1 and vars2. It raises mustSetIP
                     // only when the incoming value is non-empty and differs.
                     string ipLocD = getArgument(S5, 3); //0.3 is LocalIP from S5
                     if (ipLocal != "" && ipLocD != ipLocal) { mustSetIP = true; }

                     string freeS = getArgument(S5, 2); //0.2 is free space from S5
                     if (freeSpace != "" && freeSpace != freeS) { mustSetIP = true; }

                     freeS = getArgument(S5, 5); 
                     if (vars0 != "" && vars0 != freeS) { mustSetIP = true; }
                     freeS = getArgument(S5, 6); 
                     if (vars1 != "" && vars1 != freeS) { mustSetIP = true; }
                     freeS = getArgument(S5, 7);
                     if (vars2 != "" && vars2 != freeS) { mustSetIP = true; }

                     // A non-empty stored S1 takes precedence and is copied back into
                     // scheduleLevel. For example, stored "3" with caller "1" hands "3" back to
                     // the caller.
                     if (S1 != null && S1 != "")
                     {
                        if (S1 != scheduleLevel)
                        {
                           scheduleLevel = S1;
                        }
                     }
                     else //if S1 is empty, we store scheduleLevel in S1
                     {
                        // When S1 is empty, the caller's scheduleLevel is written into it, so the
                        // next call returns that stored value.
                        strCommandText = "UPDATE Computers SET [S1]=?";
                        strCommandText += " WHERE (([counterID])=" + count + ");";
                        DBCommand = new SqlCeCommand(strCommandText);
                        DBCommand.Parameters.Add("@S1", SqlDbType.NVarChar, 255).Value = scheduleLevel;
                        DBCommand.Connection = myConnection;
                        DBCommand.ExecuteNonQuery();
                        DBCommand.Dispose();
                     }
                  }
               }
               else
               {
                  myReaderR.Close(); myReaderR.Dispose();
                  int nb = 0;
                  //here we check if max exceeded. count android devices
                  strCommandText = "SELECT Count(Computers.counterID) as amount FROM Computers WHERE ((Computers.type=2) OR (Computers.type=4) OR (Computers.type=5));";
                  try
                  {
                     DBCommand = new SqlCeCommand(strCommandText);
                     DBCommand.Connection = myConnection;
                     nb = Convert.ToInt32(DBCommand.ExecuteScalar());
                     DBCommand.Dispose();
                  }
                  catch (Exception getCountE)
                  {
                     errorT = " findDeviceCE error getting number of device in Computers " + getCountE.Message;
                  }

                  if (nb >= licLevel)
                  {
                     errorT = " findDeviceCE error inserting Device: too many android devices! (" + nb + "/" + licLevel + ")";
                  }
                  else
                  {
                     // Set before the insert, so the flag stays true even if the insert fails.
                     mustSetIP = true;
                     // A new row stores the caller's scheduleLevel in S1 when it is created.
                     strCommandText = "INSERT INTO Computers([PCName], [machineCode],[S1],[type],[company_ID]) VALUES (?, ?,?,'" + type + "','" + myCompanyID + "');";
                     DBCommand = new SqlCeCommand(strCommandText);
                     DBCommand.Parameters.Add("@PCName", SqlDbType.NVarChar, 50).Value = name;
                     DBCommand.Parameters.Add("@machineCode", SqlDbType.NVarChar, 50).Value = machineCode;
                     DBCommand.Parameters.Add("@S1", SqlDbType.NVarChar, 255).Value = scheduleLevel;
                     try
                     {
                        DBCommand.Connection = myConnection;
                        DBCommand.ExecuteNonQuery();
                        string SelectString = "Select @@Identity";
                        DBCommand.CommandText = SelectString;
                        count = Convert.ToInt32(DBCommand.ExecuteScalar());
                        DBCommand.Dispose();
                     }
                     catch (Exception getMaxE)
                     {
                        errorT = " findDeviceCE error inserting Device: must be already inserted with a different company or different machine code error=" + getMaxE.Message;
                     }
                  }




               }
            }
         }
         catch (Exception Exp)
         {
            errorT = "findDeviceCE " + Exp.Message;
         }
         finally
         {
            if (myConnection != null)
            {
               if (myConnection.State == ConnectionState.Open) myConnection.Close();
               myConnection.Dispose();
            }
         }
         return count.ToString();
      }

      /// <summary>
      /// Admin mode ANDROID or WINDOWS!
      /// The type of devices is:
      ///    1 = VideoWall
      ///    2 = Android
      ///    3 = webServerDrive
      ///    4 = Samsung
      ///    5 = Smart HTML5 Webplayer
      /// Check if a player identification exist in database.
      /// 
      /// </summary>
      public string findPlayerPCCE(int id, string machineCode, ref TVToolsResponseComputersEVW t, ref string errorT)
      {
         string playerName = "";
         SqlCeConnection myConnection = null;

         if (ok != 1) { return playerName; }

         try
         {
            myConnection = new SqlCeConnection(myConnectionString);
            if (myConnection != null)
            {
               myConnection.Open();
               // A row is found only when the id and the machineCode both match.
               string strCommandText = "SELECT * FROM Computers WHERE (((Computers.counterID)=" + id + ") AND ((Computers.machineCode)='" + machineCode.Replace("'", "''") + "'));";
               SqlCeCommand DBCommand = new SqlCeCommand(strCommandText);
               DBCommand.Connection = myConnection;
               // CloseConnection closes the connection together with the reader. The state check
               // in finally then avoids closing it a second time.
               SqlCeDataReader myReaderR = DBCommand.ExecuteReader(CommandBehavior.CloseConnection);
               if (myReaderR.Read())
               {
                  // t is replaced only when a row is found; otherwise the caller's object stays as
                  // passed.
                  t = new TVToolsResponseComputersEVW();
                  // Columns are read by ordinal 0 to 16, so this mapping depends on the column
                  // order of Computers. GetInt32 or GetString throw on a type mismatch, and that
                  // exception ends up in errorT.
                  if (!myReaderR.IsDBNull(0)) t.counterID = myReaderR.GetInt32(0);
                  if (!myReaderR.IsDBNull(1)) { t.PCName = myReaderR.GetString(1); playerName = t.PCName; }
                  if (!myReaderR.IsDBNull(2)) t.machineCode = myReaderR.GetString(2);
                  if (!myReaderR.IsDBNull(3)) t.type = myReaderR.GetInt32(3);
                  if (!myReaderR.IsDBNull(4)) t.company_ID = myReaderR.GetInt32(4);
                  if (!myReaderR.IsDBNull(5)) t.Description = myReaderR.GetString(5);
                  if (!myReaderR.IsDBNull(6)) t.MaintenanceType = myReaderR.GetInt32(6);
                  if (!myReaderR.IsDBNull(7)) t.MaintenanceLogin = myReaderR.GetString(7);
                  if (!myReaderR.IsDBNull(8)) t.MaintenancePassword = myReaderR.GetString(8);
                  if (!myReaderR.IsDBNull(9)) t.MaintenanceName = myReaderR.GetString(9);
                  if (!myReaderR.IsDBNull(10)) t.S1 = myReaderR.GetString(10);
                  if (!myReaderR.IsDBNull(11)) t.S2 = myReaderR.GetString(11);
                  if (!myReaderR.IsDBNull(12)) t.S3 = myReaderR.GetString(12);
                  if (!myReaderR.IsDBNull(13)) t.S4 = myReaderR.GetString(13);
                  if (!myReaderR.IsDBNull(14)) t.S5 = myReaderR.GetString(14);
                  if (!myReaderR.IsDBNull(15)) t.S6 = myReaderR.GetString(15);
                  if (!myReaderR.IsDBNull(16)) t.level = myReaderR.GetInt32(16);
               }
               else
               {
                  errorT = "cannot find PlayerPC in Database2";
               }
               myReaderR.Close(); myReaderR.Dispose();
            }
         }
         catch (Exception Exp)
         {
            errorT = Exp.Message;
         }
         finally
         {
            if (myConnection != null)
            {
               if (myConnection.State == ConnectionState.Open) myConnection.Close();
               myConnection.Dispose();
            }
         }
         // Returns the stored PCName, or "" when no row matched or the name column was null.
         return playerName;
      }



      /// <summary>
      /// Modify the name and the company of an existing player
      /// </summary>
      public string updatePlayerPCCE(int id,string machineCode,string nameComplet, int myCompanyID, ref string errorT)
      {
         string playerName = "";
         SqlCeConnection myConnection = null;

         if (ok != 1) { return playerName; }

         string initialName;
         // Only the part before the first '¤' is used; the other names are dropped.
         int pos = nameComplet.IndexOf('¤');
         if (pos != -1)
         {
            initialName = nameComplet.Substring(0, pos);
         }
         else
         {
            initialName = nameComplet;
         }
         try
         {
            myConnection = new SqlCeConnection(myConnectionString);
            if (myConnection != null)
            {
               myConnection.Open();
               string name = initialName.Replace("'", "''");
               // The name and the company are changed by two separate commands with no
               // transaction. If the second one fails, the name change stays in place.
               string strCommandText = "UPDATE Computers SET PCName='" + name + "' WHERE ((Computers.counterID)=" + id + ");";
               SqlCeCommand DBCommand = new SqlCeCommand(strCommandText);
               DBCommand.Connection = myConnection;
               DBCommand.ExecuteNonQuery();
               DBCommand.Dispose();
               strCommandText = "UPDATE Computers SET company_ID='" + myCompanyID + "' WHERE ((Computers.counterID)=" + id + ");";
               DBCommand = new SqlCeCommand(strCommandText);
               DBCommand.Connection = myConnection;
               DBCommand.ExecuteNonQuery();
               DBCommand.Dispose();
            }
         }
         catch (Exception Exp)
         {
            errorT = Exp.Message;
         }
         finally
         {
            if (myConnection != null)
            {
               if (myConnection.State == ConnectionState.Open) myConnection.Close();
               myConnection.Dispose();
            }
         }
         // Always returns an empty string; failures show up only in errorT.
         return playerName;
      }

      public TVToolsResponseGetCompaniesEVW getCompaniesListEVWCE(int companyID, ref string errorT)
      {
         SqlCeConnection myConnection = null;
         // id, master and name are parallel lists: one index refers to the same company in all
         // three.
         TVToolsResponseGetCompaniesEVW t = new TVToolsResponseGetCompaniesEVW();
         List<int> id = new List<int>(); List<int> master = new List<int>(); List<string>name = new List<string>();
         // Signals the early return through t.error, not errorT.
         if (ok != 1) { t.error = "error"; return t; }

         try
         {
            myConnection = new SqlCeConnection(myConnectionString);
            if (myConnection != null)
            {
               myConnection.Open();
               // Ordered by Name, so the lists and the returned result follow name order.
               string strCommandText = "SELECT * FROM Companies ORDER BY Companies.Name;";
               SqlCeCommand DBCommand = new SqlCeCommand(strCommandText);
               DBCommand.Connection = myConnection;
               SqlCeDataReader myReaderR = DBCommand.ExecuteReader(CommandBehavior.CloseConnection);
               while (myReaderR.Read())
               {
                  id.Add(myIntParse(myReaderR["companyID"].ToString()));
                  master.Add(myIntParse(myReaderR["master_companyID"].ToString()));
                  name.Add(myReaderR["Name"].ToString());
               }
               myReaderR.Close(); myReaderR.Dispose();

               //The one asking contains the local company or the company itself. All inside the list, but to find the proper one to ask from..
               int i = 0;
               // Searches linearly for companyID. A master value of 0 returns the full lists
               // unchanged. Otherwise the index and the full lists go to getCompaniesList1, which
               // fills t's lists.
               for (i = 0; i < id.Count; i++)
               {
                  if (id[i] == companyID)
                  {
                     if (master[i] == 0)
                     {
                        t.id = id;
                        t.master = master;
                        t.name = name;
                        break;
                     }
                     else
                     {
                        getCompaniesList1(ref t.id, ref t.master, ref t.name, i, id, master, name);
                        break; 
                     }
                  }
               }
               // Both branches break with i below id.Count, so i reaching Count means no match.
               // With three companies and none matching, i ends at 3; an empty table gives the
               // same error.
               if (i >= id.Count) { t.error = "cannot find master company"; }
            }
         }
         catch (Exception Exp)
         {
            // Exceptions go into t.error; this method never writes errorT.
            t.error = Exp.Message;
         }
         finally
         {
            if (myConnection != null)
            {
               if (myConnection.State == ConnectionState.Open) myConnection.Close();
               myConnection.Dispose();
            }
         }
         return t;
      }


     
   }
}

/*
 * Reads and writes the Besat and BesatLogs tables, one company's mainOptions row and the Computers
 * table on SQL Server, and builds or extends the schema. The methods that open their own
 * connection use myConnectionString, build the SQL text from their arguments, put exception
 * messages into the ref errorT string instead of throwing, and close the connection in finally.
 * Most of them return at once unless the field ok is 1, and chargeOptionsSQL sets ok to 1 when it
 * reads an options row. The schema helpers work on an already open connection from the caller.
 * updateDatabaseDefinitionSQL compares the stored version with 19 and, when it is lower or
 * missing, ensures every table and column before writing the new version.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Collections.Generic;
using sources = QuaviZo.sources;

namespace everyWhereDatabase
{
  public partial class TVToolsEveryWhereDatabase
  {

    /// <summary>
    /// Returns every BesatLogs row when both ids are 0, the rows for idME when only idSEI is 0, and
    /// otherwise the rows matching both ids. An idME of 0 with a nonzero idSEI takes the last case,
    /// so it filters on idMEI = 0. Returns null when ok is not 1. On an exception it returns the
    /// rows read so far, with the message in errorT.
    /// </summary>
    public List<sources.TVToolsResponseSubMediasIEVW> chercheBesatLogsSQL(int idME, int idSEI, ref string errorT)
    {
      SqlConnection myConnection = null;
      if (ok != 1) return null;

      // The list is created before the try, so a failed connection or query still returns a list,
      // possibly empty, rather than null.
      List<sources.TVToolsResponseSubMediasIEVW> lstLogs = new List<sources.TVToolsResponseSubMediasIEVW>();

      try
      {
        myConnection = new SqlConnection(myConnectionString);
        if (myConnection != null)
        {
          myConnection.Open();
          string strSQL = "";
          if (idME == 0 && idSEI == 0)
          {
            strSQL = "SELECT * FROM BesatLogs;";
          }
          else
          {
            // Example: idME 5 and idSEI 0 gives WHERE ((BesatLogs.idMEI)=5); idME 5 and idSEI 2
            // adds AND ((BesatLogs.idSEI)=2).
            if (idSEI == 0)
              strSQL = "SELECT * FROM BesatLogs WHERE ((BesatLogs.idMEI)=" + idME + ");";
            else
              strSQL = "SELECT * FROM BesatLogs WHERE (((BesatLogs.idMEI)=" + idME + ") AND ((BesatLogs.idSEI)=" + idSEI + "));";
          }
          SqlCommand myCommand = new SqlCommand(strSQL);
          myCommand.Connection = myConnection;
          SqlDataReader myReader = myCommand.ExecuteReader();
          while (myReader.Read())
          {
            sources.TVToolsResponseSubMediasIEVW resTVTV = new sources.TVToolsResponseSubMediasIEVW();
            // Columns are read by position, not by name. If updateDatabaseDefinitionSQL built the
            // table, the order is compteur, idMEI, idSEI, dateDiff, mode. So idMEI lands in
            // idMediasI, idSEI in idComputer, dateDiff in startD and mode in maxCount. A null
            // column leaves that field at its default.
            if (!myReader.IsDBNull(0)) resTVTV.compteur = myReader.GetInt32(0);
            if (!myReader.IsDBNull(1)) resTVTV.idMediasI = myReader.GetInt32(1);
            if (!myReader.IsDBNull(2)) resTVTV.idComputer = myReader.GetInt32(2);
            if (!myReader.IsDBNull(3)) resTVTV.startD = myReader.GetDateTime(3);
            if (!myReader.IsDBNull(4)) resTVTV.maxCount = myReader.GetInt32(4);
            lstLogs.Add(resTVTV);
          }
          myReader.Close();
          myReader.Dispose();
        }
      }
      catch (Exception myException)
      {
        // The exception is absorbed here, so a caller can tell a failure from an empty result only
        // by errorT being set.
        errorT = myException.Message;
      }
      finally
      {
        if (myConnection != null)
        {
          if (myConnection.State == System.Data.ConnectionState.Open)
            myConnection.Close();
          myConnection.Dispose();
        }
      }
      return lstLogs;
    }

    public void metBesatLogsSQL(int idME, int idSEI, DateTime dt, int mode, ref string errorT)
    {
      SqlConnection myConnection = null;
      if (ok != 1) return;
      try
      {
        myConnection = new SqlConnection(myConnectionString);
        if (myConnection != null)
        {
          myConnection.Open();
          string strSQL = "INSERT INTO BesatLogs([idMEI],[idSEI],[dateDiff],[mode]) VALUES (";
          strSQL = strSQL + "'" + idME + "',";
          strSQL = strSQL + "'" + idSEI + "',";
          strSQL = strSQL + "@maDate,";
          strSQL = strSQL + "'" + mode + "');";
          SqlCommand myCommand = new SqlCommand(strSQL);
          myCommand.Parameters.Add("@maDate", System.Data.SqlDbType.DateTime).Value = dt;
          myCommand.Connection= myConnection;
          myCommand.ExecuteNonQuery();
          myCommand.Dispose();
        }
      }
      catch (Exception myException)
      {
        errorT = myException.Message;
      }
      finally
      {
        if (myConnection != null)
        {
          if (myConnection.State == System.Data.ConnectionState.Open)
            myConnection.Close();
          myConnection.Dispose();
        }
      }
    }

    /// <summary>
    /// Updates or inserts the Besat row for the pair idME and idSEI. Example: idME 5 and idSEI 2
    /// with a stored row whose compteur is 7 runs UPDATE ... WHERE compteur=7 with the new nbreP
    /// and nbreR. With no such row it inserts the values 5, 2, nbreP and nbreR. Nothing happens
    /// when ok is not 1.
    /// </summary>
    public void metBesatInfosSQL(int mode, int idME, int nbreP, int idSEI, int nbreR, ref string errorT)
    {
      SqlConnection myConnection = null;
      if (ok != 1) return;
      try
      {
        myConnection = new SqlConnection(myConnectionString);
        if (myConnection != null)
        {
          myConnection.Open();
          string strSQL = "";
          strSQL = "SELECT * FROM Besat WHERE (((Besat.idMEI)=" + idME + ") AND ((Besat.idSEI)=" + idSEI + "));";
          SqlCommand myCommand = new SqlCommand(strSQL);
          myCommand.Connection = myConnection;
          SqlDataReader myReader = myCommand.ExecuteReader();
          // Only the first matching row is used, so if several rows share the pair, only that one
          // is updated.
          if (myReader.Read())
          {
            int idt = 0;
            // Column 0 is taken as the row's compteur key by position. A null there leaves idt at
            // 0, which leads to the not-found message below instead of an update.
            if (!myReader.IsDBNull(0)) idt = myReader.GetInt32(0);
            // The reader is closed before the next command runs on the same connection, which an
            // open reader would otherwise block.
            myReader.Close();
            if (idt != 0)
            {
              strSQL = "UPDATE Besat SET Besat.[nbreP]='" + nbreP + "', Besat.[nbreR]='" + nbreR + "' WHERE ((Besat.compteur)=" + idt + ");";
              myCommand = new SqlCommand(strSQL);
              myCommand.Connection = myConnection;
              myCommand.ExecuteNonQuery();
              myCommand.Dispose();
            }
            else
            {
              // This is reported through errorT without an exception, and nothing is written in
              // this case.
              errorT = "metBesatInfosCE: cannot find compteur!";
            }
          }
          else
          {
            // The reader must be closed here too before the INSERT can run on this connection.
            myReader.Close();
            strSQL = "INSERT INTO Besat([idMEI],[idSEI],[nbreP],[nbreR]) VALUES (";
            strSQL = strSQL + "'" + idME + "',";
            strSQL = strSQL + "'" + idSEI + "',";
            strSQL = strSQL + "'" + nbreP + "',";
            strSQL = strSQL + "'" + nbreR + "');";
            myCommand = new SqlCommand(strSQL);
            myCommand.Connection = myConnection;
            myCommand.ExecuteNonQuery();
            myCommand.Dispose();
          }
        }
      }
      catch (Exception myException)
      {
        errorT = myException.Message;
      }
      finally
      {
        if (myConnection != null)
        {
          if (myConnection.State == System.Data.ConnectionState.Open)
            myConnection.Close();
          myConnection.Dispose();
        }
      }
    }

    /// <summary>
    /// Returns true when a Besat row exists for the pair idME and idSEI, and copies its nbreP and
    /// nbreR into the ref arguments. Returns false when ok is not 1, when no row matches, or when
    /// an exception occurs before the row is read.
    /// </summary>
    public bool chercheBesatInfosSQL(int mode, int idME, ref int nbreP, int idSEI, ref int nbreR, ref string errorT)
    {
      SqlConnection myConnection = null;
      if (ok != 1) return false;
      bool bFound = false;

      try
      {
        myConnection = new SqlConnection(myConnectionString);
        if (myConnection != null)
        {
          myConnection.Open();
          string strSQL = "";
          strSQL = "SELECT * FROM Besat WHERE (((Besat.idMEI)=" + idME + ") AND ((Besat.idSEI)=" + idSEI + "));";
          SqlCommand myCommand = new SqlCommand(strSQL);
          myCommand.Connection = myConnection;		
		  SqlDataReader myReader  = myCommand.ExecuteReader();
          if (myReader.Read())
          {
            bFound = true;
            // A null column comes back as DBNull, whose ToString gives an empty string.
            // Int32.Parse throws on that text, and the empty catch leaves the caller's value
            // unchanged, as it does for any non-numeric text.
            string str = myReader["nbreP"].ToString();
            try
            {
              nbreP = (int)Int32.Parse(str);
            }
            catch
            {
            }
            str = myReader["nbreR"].ToString();
            try
            {
              nbreR = (int)Int32.Parse(str);
            }
            catch
            {
            }
          }
          myReader.Close();
          myReader.Dispose();
        }
      }
      catch (Exception myException)
      {
        errorT = myException.Message;
      }
      finally
      {
        if (myConnection != null)
        {
          if (myConnection.State == System.Data.ConnectionState.Open)
            myConnection.Close();
          myConnection.Dispose();
        }
      }
      return bFound;
    }

    /// <summary>
    /// Collects nbreP and nbreR per idMEI for one idSEI, then adds rows stored under idSEI 0 for
    /// any idMEI not yet present. A null or empty ids list lets every idMEI through. Example: ids
    /// is {3,4}; idSEI 8 has idMEI 3 with P 2, R 1; idSEI 0 has idMEI 3 with P 9 and idMEI 4 with P
    /// 6. The result is {3,2,1} and {4,6,6}. Returns null when ok is not 1.
    /// </summary>
    public List<sources.besatResult> chercheBesatInfosFullSQL(int idSEI, List<int> ids, ref string errorT)
    {
      SqlConnection myConnection = null;
      if (ok != 1) return null;
      List<sources.besatResult> lstResult = new List<sources.besatResult>();
      try
      {
        myConnection = new SqlConnection(myConnectionString);
        if (myConnection != null)
        {
          myConnection.Open();
          string strSQL = "";
          strSQL = "SELECT * FROM Besat WHERE ((Besat.idSEI)=" + idSEI + ");";
          SqlCommand myCommand = new SqlCommand(strSQL);
          myCommand.Connection = myConnection;
		  SqlDataReader myReader = myCommand.ExecuteReader();
          while (myReader.Read())
          {
            sources.besatResult eventLoc = new sources.besatResult();
            // Each value that is null or not numeric keeps the default of besatResult for that
            // field.
            string str = myReader["nbreP"].ToString();
            try
            {
              eventLoc.nbreP = (int)Int32.Parse(str);
            }
            catch
            {
            }
            str = myReader["nbreR"].ToString();
            try
            {
              eventLoc.nbreR = (int)Int32.Parse(str);
            }
            catch
            {
            }
            str = myReader["idMEI"].ToString();
            try
            {
              eventLoc.idME = (int)Int32.Parse(str);
            }
            catch
            {
            }

            // This is a linear search of ids, and an empty or null list means no filter at all.
            bool bOK = false;
            if (ids != null && ids.Count > 0)
            {
              for (int i = 0; i < ids.Count; i++)
              {
                if (ids[i] == eventLoc.idME)
                {
                  bOK = true;
                  break;
                }
              }
            }
            else
            {
              bOK = true;
            }
            if (bOK)
              lstResult.Add(eventLoc);
          }
          // The first reader is closed before the command and connection are reused for the second
          // query.
          myReader.Close();

          // When idSEI itself is 0, this second pass reads the same rows as the first, and the
          // duplicate check below drops all of them.
          strSQL = "SELECT * FROM Besat WHERE ((Besat.idSEI)=0);";
          myCommand = new SqlCommand(strSQL);
          myCommand.Connection = myConnection;
          myReader = myCommand.ExecuteReader();
          while (myReader.Read())
          {
            sources.besatResult eventLoc = new sources.besatResult();
            string str = myReader["nbreP"].ToString();
            try
            {
              eventLoc.nbreP = (int)Int32.Parse(str);
              // For these rows nbreR is copied from nbreP, and the stored nbreR column is not
              // read. If nbreP fails to parse, both keep their defaults.
              eventLoc.nbreR = eventLoc.nbreP;
            }
            catch
            {
            }
            str = myReader["idMEI"].ToString();
            try
            {
              eventLoc.idME = (int)Int32.Parse(str);
            }
            catch
            {
            }

            bool bOK = false;
            if (ids != null && ids.Count > 0)
            {
              for (int i = 0; i < ids.Count; i++)
              {
                if (ids[i] == eventLoc.idME)
                {
                  bOK = true;
                  break;
                }
              }
            }
            else
            {
              bOK = true;
            }
            if (bOK)
            {
              // A row from idSEI 0 is skipped when an entry already has its idME. So a row for the
              // requested idSEI takes precedence, and only the first idSEI 0 row per idME is kept.
              if (lstResult.Count > 0)
              {
                for (int i = 0; i < lstResult.Count; i++)
                {
                  if (lstResult[i].idME == eventLoc.idME)
                  {
                    bOK = false;
                    break;
                  }
                }
              }
              if (bOK)
                lstResult.Add(eventLoc);
            }
          }

          myReader.Close();
          myReader.Dispose();
        }
      }
      catch (Exception myException)
      {
        errorT = myException.Message;
      }
      finally
      {
        if (myConnection != null)
        {
          if (myConnection.State == System.Data.ConnectionState.Open)
            myConnection.Close();
          myConnection.Dispose();
        }
      }
      return lstResult;
    }

    /// <summary>
    /// Returns the counterID of the first Computers row whose Level equals scheduleLevel and puts
    /// that row's PCName in name. The query has no ORDER BY, so the server's row order decides
    /// which row is first. nbre is incremented once per matching row, not reset, so a caller
    /// wanting a plain count passes 0. Returns 0 when ok is not 1 or no row matches.
    /// </summary>
    public int chercheDiffuseurForCurrentScheduleLevelSQL(int scheduleLevel, ref string name, ref int nbre, ref string errorT)
    {
      SqlConnection myConnection = null;
      if (ok != 1) return 0;

      int idDif = 0;
      try
      {
        myConnection = new SqlConnection(myConnectionString);
        if (myConnection != null)
        {
          myConnection.Open();
          string strSQL = "SELECT * FROM Computers WHERE ((Computers.Level)='" + scheduleLevel + "');";
          SqlCommand myCommand = new SqlCommand(strSQL);
          myCommand.Connection = myConnection;		
		  SqlDataReader myReader = myCommand.ExecuteReader();
          bool bFirst = true;
          while (myReader.Read())
          {
            if (bFirst)
            {
              bFirst = false;
              try
              {
                // If myIntParse throws, errorT gets the message, but name is still read and
                // counting continues, so idDif stays 0 while name and nbre are filled.
                idDif = myIntParse(myReader["counterID"].ToString());
              }
              catch (Exception e)
              {
                errorT = "chercheDiffuseurForCurrentScheduleLevelCE: error in Parse " + e.Message;
              }
              name = myReader["PCName"].ToString();
            }
            nbre = nbre + 1;
          }
          myReader.Close();
          myReader.Dispose();
        }
      }
      catch (Exception myException)
      {
        errorT = "chercheDiffuseurForCurrentScheduleLevelCE " + myException.Message;
      }
      finally
      {
        if (myConnection != null && myConnection.State == System.Data.ConnectionState.Open)
          myConnection.Close();
      }
      return idDif;
    }

    /// <summary>
    /// Loads the mainOptions row for company_ID into a new TVTOptionsEVW. It reads tvtoolsLocalDir
    /// plus optionsNumber pairs of columns: text from bufSX1 onward and numbers from bufVX1 onward,
    /// the numbers parsed by myIntParse. errorT is cleared first, so a non-null errorT afterwards
    /// means this call failed. When no row exists, or on error, the object keeps its constructor
    /// defaults and ok is left as it was.
    /// </summary>
    public sources.TVTOptionsEVW chargeOptionsSQL(int company_ID, ref string errorT)
    {
      sources.TVTOptionsEVW tvto = new sources.TVTOptionsEVW();

      errorT = null;
      SqlConnection myConnection = null;
      try
      {
        myConnection = new SqlConnection(myConnectionString);
        if (myConnection != null)
        {
          myConnection.Open();
          string strSQL = "SELECT * FROM mainOptions WHERE ((mainOptions.company_ID)="+company_ID+");";
          SqlCommand myCommand = new SqlCommand(strSQL);
          myCommand.Connection = myConnection;
          // With CloseConnection, closing the reader also closes the connection, so finally
          // normally finds it closed and only disposes it.
          SqlDataReader myReader = myCommand.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
          int nx = myReader.FieldCount;

          if (myReader.Read())
          {
            // A null column comes back as DBNull, whose ToString is an empty string, so a null
            // directory is loaded as an empty string.
            if (myReader["tvtoolsLocalDir"] != null)
              tvto.tvtoolsLocalDir = myReader["tvtoolsLocalDir"].ToString();
            else
              tvto.tvtoolsLocalDir = null;

            int i = 0;
            // Column names count from 1, so i = 0 reads bufSX1 and bufVX1. A name with no matching
            // column makes the indexer throw, which ends the load with errorT set.
            for (i = 0; i < tvto.optionsNumber; i++)
            {
              string zString = "bufSX" + (i + 1);
              if (myReader[zString] != null)
                tvto.bufSX[i] = myReader[zString].ToString();
              else
                tvto.bufSX[i] = null;
              zString = "bufVX" + (i + 1);
              if (myReader[zString] != null)
              {
                string s = myReader[zString].ToString();
                tvto.bufVX[i] = myIntParse(s);
              }
              else
              {
                tvto.bufVX[i] = 0;
              }
            }
            // ok becomes 1 only after every column was read, because an exception inside the loop
            // skips this line.
            ok = 1;
          }
          myReader.Close();
          myReader.Dispose();
        }
      }
      catch (Exception myException)
      {
        errorT = myException.Message;
      }
      finally
      {
        if (myConnection != null)
        {
          if (myConnection.State == System.Data.ConnectionState.Open)
            myConnection.Close();
          myConnection.Dispose();
        }
      }
      return tvto;
    }

    /// <summary>
    /// Writes tvto back to the mainOptions row of company_ID with a single UPDATE and no INSERT. A
    /// company without a row is left unchanged, and errorT stays null. errorT is cleared first.
    /// Unlike the Besat methods, this one runs whatever the value of ok.
    /// </summary>
    public void sauveOptionsSQL(sources.TVTOptionsEVW tvto, int company_ID, ref string errorT)
    {
      errorT = null;
      SqlConnection myConnection = null;
      try
      {
        myConnection = new SqlConnection(myConnectionString);
        if (myConnection != null)
        {
          myConnection.Open();
          string strSQL = "UPDATE mainOptions SET ";
          strSQL = strSQL + "tvtoolsLocalDir=@tvtoolsLocalDir,";
          // Example with optionsNumber 2 and bufVX {5,0}: UPDATE mainOptions SET
          // tvtoolsLocalDir=@tvtoolsLocalDir, mainOptions.[bufSX1]=@bufSX1,
          // mainOptions.[bufVX1]='5', mainOptions.[bufSX2]=@bufSX2, mainOptions.[bufVX2]='0' WHERE
          // ((mainOptions.company_ID)=N);. The last pair closes with the WHERE clause instead of a
          // comma.
          for (int i = 0; i < tvto.optionsNumber; i++)
          {
            string varName = "@bufSX" + (i + 1);
            strSQL = strSQL + " mainOptions.[bufSX" + (i + 1) + "]=" + varName + ",";
            strSQL = strSQL + " mainOptions.[bufVX" + (i + 1) + "]='" + tvto.bufVX[i];
            if (i == (tvto.optionsNumber - 1))
              strSQL = strSQL + "' WHERE ((mainOptions.company_ID)=" + company_ID + ");";
            else
              strSQL = strSQL + "',";
          }
          SqlCommand myCommand = new SqlCommand(strSQL);
          // A directory longer than 255 characters is cut to fit the column, and any bufSX string
          // is cut at 255.
          myCommand.Parameters.Add("@tvtoolsLocalDir", System.Data.SqlDbType.NVarChar, 255).Value = tvto.tvtoolsLocalDir;
          for (int i = 0; i < tvto.optionsNumber; i++)
          {
            string varName = "@bufSX" + (i + 1);
            // A null bufSX is stored as an empty string, so a later chargeOptionsSQL reads it back
            // as empty, not null.
            if (tvto.bufSX[i] == null)
              myCommand.Parameters.Add(varName, System.Data.SqlDbType.NVarChar, 255).Value = "";
            else
              myCommand.Parameters.Add(varName, System.Data.SqlDbType.NVarChar, 255).Value = tvto.bufSX[i];
          }
          myCommand.Connection = myConnection;
          myCommand.ExecuteNonQuery();
          myCommand.Dispose();
        }
      }
      catch (Exception myException)
      {
        errorT = myException.Message;
      }
      finally
      {
        if (myConnection != null)
        {
          if (myConnection.State == System.Data.ConnectionState.Open)
            myConnection.Close();
          myConnection.Dispose();
        }
      }
    }

    /// <summary>
    /// Filters the connection's Tables schema collection on the table name, which sits in the third
    /// restriction slot. Catalog and owner stay unrestricted, so a match in any schema counts. The
    /// connection must already be open, and exceptions reach the caller.
    /// </summary>
    public bool DoesTableExistSQL(ref SqlConnection myConnection, string tblName)
    {
      bool bResult = false;
      string[] restrictions = new string[3];
      restrictions[2] = tblName;

      DataTable userTables = myConnection.GetSchema("Tables", restrictions);

      if (userTables.Rows.Count == 0)
      {
        bResult = false;
      }
      else
      {
        bResult = true;
      }
      userTables.Dispose();
      return bResult;
    }

    /// <summary>
    /// Gets the column list of tblName by filling a DataTable from SELECT TOP 1 *. This fetches at
    /// most one row but always brings the full column set, even for an empty table.
    /// DataColumnCollection.IndexOf falls back to a case-insensitive match, so a column differing
    /// only in case counts as present. It throws when the table does not exist.
    /// </summary>
    public bool DoesFieldExistSQL(ref SqlConnection myConnection, string tblName, string fldName)
    {
      bool bResult = false;

      DataTable userTables = new DataTable();

      string strSql = "Select TOP 1 * from " + tblName;
      // Fill leaves an already open connection open, so the caller can run its next command on it.
      SqlDataAdapter da = new SqlDataAdapter(strSql,myConnection);
      da.Fill(userTables);
      int iField = userTables.Columns.IndexOf(fldName);
      if ( iField == -1)
      {
        bResult = false;
      }
      else
      {
        bResult = true;
      }
      userTables.Dispose();
      return bResult;
    }

    /// <summary>
    /// Creates tableName with one INTEGER IDENTITY(1,1) primary key column named indexName, only
    /// when no table of that name is found. Its columns are added afterwards through
    /// createFieldSQL. Exceptions are not caught here, so one aborts the caller's whole block.
    /// </summary>
    public void createTableSQL(ref SqlConnection myConnection, string tableName, string indexName)
    {
      if (DoesTableExistSQL(ref myConnection, tableName) == false)
      {
        string strSQL = "CREATE TABLE " + tableName + " ([" + indexName + "] INTEGER IDENTITY(1,1) PRIMARY KEY);";
        SqlCommand myCommand = new SqlCommand(strSQL);
        myCommand.Connection = myConnection;
        myCommand.ExecuteNonQuery();
        myCommand.Dispose();
      }
    }

    /// <summary>
    /// Adds fieldName with the given SQL type text unless a column of that name exists. An existing
    /// column is left as it is, even if its type differs. A failure is logged and stored in errorT
    /// but not rethrown, so the schema update moves on to the next column, and errorT ends up
    /// holding the last failure.
    /// </summary>
    public void createFieldSQL(ref SqlConnection myConnection, string tableName, string fieldName, string fieldType, ref string errorT)
    {
      try
      {
        if (DoesFieldExistSQL(ref myConnection, tableName, fieldName) == false)
        {
          string strSQL = "ALTER TABLE " + tableName + " ADD [" + fieldName + "] " + fieldType + ";";
          SqlCommand myCommand = new SqlCommand(strSQL);
          myCommand.Connection = myConnection;
          myCommand.ExecuteNonQuery();
          myCommand.Dispose();
        }
      }
      catch(Exception myError)
      {
       errorT=myError.Message;
        AjouteDebugSQL("createFieldSQL error:" + errorT);
      }
    }

    /// <summary>
    /// Brings the schema to version 19 on the caller's open connection. The first databaseVersion
    /// row gives the stored version. If there is no row, or its version is below 19, every table
    /// and column below is ensured, then the version row is updated or inserted. At 19 or above
    /// nothing runs. Each step checks for existence first, so rerunning on a partly built database
    /// adds only what is missing.
    /// </summary>
    public void updateDatabaseDefinitionSQL(ref SqlConnection myConnection, ref string errorT)
    {
      try
      {
        //
        // update the VERSION accordingly
        //

        string strSQL = "SELECT * FROM databaseVersion;";
        SqlCommand myCommand = new SqlCommand(strSQL);
        myCommand.Connection = myConnection;

        // A database stored below this number runs the creation block again, so a table or column
        // added to the block reaches existing databases only if this number is raised too.
        int candidateVersion = 19;
        int foundVersion = 0;
        // booN is set to 1 when the creation block must run.
        int booN = 0;
        // The version row's UPDATE or INSERT, run once every step of the block below ran.
        string versionSQL = "";

        SqlDataReader myReader = myCommand.ExecuteReader();
        if (myReader.Read())
        {
          string bufString = myReader["version"].ToString();
          // The version is read from column index 1 by position. A null there leaves foundVersion
          // at 0, which is below 19 and so triggers the block. Example: a stored 18 leads to the
          // UPDATE to 19.
          if (!myReader.IsDBNull(1)) foundVersion = myReader.GetInt32(1);
          myReader.Close();
          myReader.Dispose();
          if (foundVersion < candidateVersion)
          {
            // The version is written after the tables are created. If a step throws, the lower
            // version stays stored, and the next start retries the block.
            strSQL = "UPDATE databaseVersion SET databaseVersion.[version]=" + candidateVersion + ";";
            // The UPDATE has no WHERE clause, so every row of databaseVersion receives the new
            // version.
            versionSQL = strSQL;
            booN = 1;
          }
        }
        else
        {
          myReader.Close();
          myReader.Dispose();          
          // An empty databaseVersion table gets its first row here, holding 19, but the insert
          // runs only after the block below.
          strSQL = "INSERT INTO databaseVersion([version]) VALUES (";
          strSQL = strSQL + "'" + candidateVersion + "');";
          versionSQL = strSQL;
          booN = 1;
        }

        if (booN == 1)
        {
          AjouteDebugSQL("updateDatabaseDefinitionSQL");
          // New tables start with only the compteur key, and each following call adds one column
          // if it is missing. On a new database, this call order becomes the table's column order.
          createTableSQL(ref myConnection, "Customers", "compteur");
          createFieldSQL(ref myConnection, "Customers", "Title", "INT", ref errorT);
          createFieldSQL(ref myConnection, "Customers", "FirstName", "NVARCHAR(255)", ref errorT);
          createFieldSQL(ref myConnection, "Customers", "LastName", "NVARCHAR(255)", ref errorT);
          createFieldSQL(ref myConnection, "Customers", "Address1", "NVARCHAR(255)", ref errorT);
          createFieldSQL(ref myConnection, "Customers", "Address2", "NVARCHAR(255)", ref errorT);
          createFieldSQL(ref myConnection, "Customers", "Town", "NVARCHAR(255)", ref errorT);
          createFieldSQL(ref myConnection, "Customers", "ZIP", "NVARCHAR(255)", ref errorT);
          createFieldSQL(ref myConnection, "Customers", "State", "NVARCHAR(255)", ref errorT);
          createFieldSQL(ref myConnection, "Customers", "Country", "INT", ref errorT);
          createFieldSQL(ref myConnection, "Customers", "Language", "INT", ref errorT);
          createFieldSQL(ref myConnection, "Customers", "Location", "INT", ref errorT);
          createFieldSQL(ref myConnection, "Customers", "Tariff", "INT", ref errorT);
          createFieldSQL(ref myConnection, "Customers", "Status", "INT", ref errorT);
          createFieldSQL(ref myConnection, "Customers", "PIN", "NVARCHAR(255)", ref errorT);
          createFieldSQL(ref myConnection, "Customers", "RightStart", "DATETIME", ref errorT);
          createFieldSQL(ref myConnection, "Customers", "RightEnd", "DATETIME", ref errorT);
          createFieldSQL(ref myConnection, "Customers", "LocationName", "NVARCHAR(255)", ref errorT);
          createFieldSQL(ref myConnection, "Customers", "TariffName", "NVARCHAR(255)", ref errorT);
          createFieldSQL(ref myConnection, "Customers", "customerGroup", "INT", ref errorT);
          createFieldSQL(ref myConnection, "Customers", "customerGroupName", "NVARCHAR(255)", ref errorT);
          createFieldSQL(ref myConnection, "Customers", "company", "INT", ref errorT);
          createFieldSQL(ref myConnection, "Customers", "companyName", "NVARCHAR(255)", ref errorT);
          createFieldSQL(ref myConnection, "Customers", "kodiLanguage", "INT", ref errorT);

          createTableSQL(ref myConnection, "MediasI", "compteur");
          createFieldSQL(ref myConnection, "MediasI", "idTVT", "INT", ref errorT);
          createFieldSQL(ref myConnection, "MediasI", "Title", "NVARCHAR(255)", ref errorT);
          createFieldSQL(ref myConnection, "MediasI", "filename", "NVARCHAR(255)", ref errorT);
          createFieldSQL(ref myConnection, "MediasI", "startD", "DATETIME", ref errorT);
          createFieldSQL(ref myConnection, "MediasI", "endD", "DATETIME", ref errorT);
          createFieldSQL(ref myConnection, "MediasI", "maxCount", "INT", ref errorT);
          createFieldSQL(ref myConnection, "MediasI", "param1", "NVARCHAR(4000)", ref errorT);
          createFieldSQL(ref myConnection, "MediasI", "param2", "NVARCHAR(4000)", ref errorT);
          createFieldSQL(ref myConnection, "MediasI", "param3", "NVARCHAR(4000)", ref errorT);
          createFieldSQL(ref myConnection, "MediasI", "param4", "NVARCHAR(4000)", ref errorT);

          createTableSQL(ref myConnection, "subMediasI", "compteur");
          createFieldSQL(ref myConnection, "subMediasI", "idMediasI", "INT", ref errorT);
          createFieldSQL(ref myConnection, "subMediasI", "idComputer", "INT", ref errorT);
          createFieldSQL(ref myConnection, "subMediasI", "startD", "DATETIME", ref errorT);
          createFieldSQL(ref myConnection, "subMediasI", "endD", "DATETIME", ref errorT);
          createFieldSQL(ref myConnection, "subMediasI", "maxCount", "INT", ref errorT);
          createFieldSQL(ref myConnection, "subMediasI", "curCount", "INT", ref errorT);
          createFieldSQL(ref myConnection, "subMediasI", "param1", "NVARCHAR(4000)", ref errorT);
          createFieldSQL(ref myConnection, "subMediasI", "param2", "NVARCHAR(4000)", ref errorT);
          createFieldSQL(ref myConnection, "subMediasI", "param3", "NVARCHAR(4000)", ref errorT);
          createFieldSQL(ref myConnection, "subMediasI", "param4", "NVARCHAR(4000)", ref errorT);

          createTableSQL(ref myConnection, "statsMDB", "compteur");
          createFieldSQL(ref myConnection, "statsMDB", "mdbId", "INT", ref errorT);
          createFieldSQL(ref myConnection, "statsMDB", "mdbName", "NVARCHAR(512)", ref errorT);
          createFieldSQL(ref myConnection, "statsMDB", "mdbRecordId", "INT", ref errorT);
          createFieldSQL(ref myConnection, "statsMDB", "Title", "NVARCHAR(4000)", ref errorT);
          createFieldSQL(ref myConnection, "statsMDB", "lastModified", "DATETIME", ref errorT);

          createTableSQL(ref myConnection, "statsMDBSub", "compteur");
          createFieldSQL(ref myConnection, "statsMDBSub", "statsMDBId", "INT", ref errorT);
          createFieldSQL(ref myConnection, "statsMDBSub", "idComputer", "INT", ref errorT);
          createFieldSQL(ref myConnection, "statsMDBSub", "startD", "DATETIME", ref errorT);
          createFieldSQL(ref myConnection, "statsMDBSub", "version", "INT", ref errorT);

          // metBesatInfosSQL reads column 0 as compteur by position, which holds because the key
          // is created before the other columns.
          createTableSQL(ref myConnection, "Besat", "compteur");
          createFieldSQL(ref myConnection, "Besat", "idMEI", "INT", ref errorT);
          createFieldSQL(ref myConnection, "Besat", "idSEI", "INT", ref errorT);
          createFieldSQL(ref myConnection, "Besat", "nbreP", "INT", ref errorT);
          createFieldSQL(ref myConnection, "Besat", "nbreR", "INT", ref errorT);

          // chercheBesatLogsSQL reads columns 0 to 4 by position. Adding a column here before
          // mode, or reordering these calls, changes which values it gets on a new database.
          createTableSQL(ref myConnection, "BesatLogs", "compteur");
          createFieldSQL(ref myConnection, "BesatLogs", "idMEI", "INT", ref errorT);
          createFieldSQL(ref myConnection, "BesatLogs", "idSEI", "INT", ref errorT);
          createFieldSQL(ref myConnection, "BesatLogs", "dateDiff", "DATETIME", ref errorT);
          createFieldSQL(ref myConnection, "BesatLogs", "mode", "INT", ref errorT);

          createTableSQL(ref myConnection, "MapBox", "compteur");
          createFieldSQL(ref myConnection, "MapBox", "type", "INT", ref errorT);
          createFieldSQL(ref myConnection, "MapBox", "param1", "NVARCHAR(4000)", ref errorT);
          createFieldSQL(ref myConnection, "MapBox", "param2", "NVARCHAR(4000)", ref errorT);
          createFieldSQL(ref myConnection, "MapBox", "param3", "NVARCHAR(4000)", ref errorT);
          createFieldSQL(ref myConnection, "MapBox", "param4", "NVARCHAR(4000)", ref errorT);
          createFieldSQL(ref myConnection, "MapBox", "asked", "DATETIME", ref errorT);
          createFieldSQL(ref myConnection, "MapBox", "last", "DATETIME", ref errorT);

          createTableSQL(ref myConnection, "MapBoxMT", "compteur");
          createFieldSQL(ref myConnection, "MapBoxMT", "type", "INT", ref errorT);
          createFieldSQL(ref myConnection, "MapBoxMT", "param1", "NVARCHAR(4000)", ref errorT);
          createFieldSQL(ref myConnection, "MapBoxMT", "param2", "NVARCHAR(4000)", ref errorT);
          createFieldSQL(ref myConnection, "MapBoxMT", "param3", "NVARCHAR(4000)", ref errorT);
          createFieldSQL(ref myConnection, "MapBoxMT", "param4", "NVARCHAR(4000)", ref errorT);
          createFieldSQL(ref myConnection, "MapBoxMT", "asked", "DATETIME", ref errorT);
          createFieldSQL(ref myConnection, "MapBoxMT", "last", "DATETIME", ref errorT);
          createFieldSQL(ref myConnection, "MapBoxMT", "authorized", "INT", ref errorT);
          createFieldSQL(ref myConnection, "MapBoxMT", "refreshEvery", "INT", ref errorT);
          createFieldSQL(ref myConnection, "MapBoxMT", "maxCallsPerDay", "INT", ref errorT);
          createFieldSQL(ref myConnection, "MapBoxMT", "iparam1", "INT", ref errorT);
          createFieldSQL(ref myConnection, "MapBoxMT", "iparam2", "INT", ref errorT);
          createFieldSQL(ref myConnection, "MapBoxMT", "iparam3", "INT", ref errorT);
          createFieldSQL(ref myConnection, "MapBoxMT", "iparam4", "INT", ref errorT);

          createTableSQL(ref myConnection, "MediasInfo", "compteur");
          createFieldSQL(ref myConnection, "MediasInfo", "idTVT", "INT", ref errorT);
          createFieldSQL(ref myConnection, "MediasInfo", "Title", "NVARCHAR(255)", ref errorT);
          createFieldSQL(ref myConnection, "MediasInfo", "filename", "NVARCHAR(255)", ref errorT);
          createFieldSQL(ref myConnection, "MediasInfo", "startD", "DATETIME", ref errorT);
          createFieldSQL(ref myConnection, "MediasInfo", "endD", "DATETIME", ref errorT);
          createFieldSQL(ref myConnection, "MediasInfo", "maxCount", "INT", ref errorT);
          createFieldSQL(ref myConnection, "MediasInfo", "param1", "NVARCHAR(4000)", ref errorT);
          createFieldSQL(ref myConnection, "MediasInfo", "param2", "NVARCHAR(4000)", ref errorT);
          createFieldSQL(ref myConnection, "MediasInfo", "param3", "NVARCHAR(4000)", ref errorT);
          createFieldSQL(ref myConnection, "MediasInfo", "param4", "NVARCHAR(4000)", ref errorT);

          createTableSQL(ref myConnection, "statsDiffs", "compteur");
          createFieldSQL(ref myConnection, "statsDiffs", "diffId", "INT", ref errorT);
          createFieldSQL(ref myConnection, "statsDiffs", "mdbId", "INT", ref errorT);
          createFieldSQL(ref myConnection, "statsDiffs", "mdbType", "INT", ref errorT);
          createFieldSQL(ref myConnection, "statsDiffs", "lastModified", "DATETIME", ref errorT);

          // createFieldSQL catches its own errors, so a failed column does not stop this write,
          // and the version advances with errorT holding the message. Only a throw from
          // createTableSQL or the version read skips it.
          myCommand = new SqlCommand(versionSQL);
          myCommand.Connection = myConnection;
          myCommand.ExecuteNonQuery();
          myCommand.Dispose();
        }

      }
      catch (Exception myError)
      {
        // The error is logged and passed back in errorT. The connection belongs to the caller and
        // stays open.
        AjouteDebugSQL("updateDatabaseDefinitionSQL1 error=" + myError.Message);
        errorT = myError.Message;
      }
    }
  }
}

/*
 * Reads and writes rows of the scheduledJobs, Languages, usersgroups and Schedules tables in a SQL
 * Server Compact database. Each method that opens its own connection runs its commands, closes the
 * connection in finally, and stores any exception message in the shared error field instead of
 * throwing; most of them also log it through TVT.AjouteDebug. The helpers that take a ref
 * SqlCeConnection expect the caller to pass an open connection, and they let exceptions propagate.
 * Text values are bound through positional ? markers, while numbers and dates are written into the
 * SQL text. When TVT.traceDuration is set, each self-connecting method logs its elapsed
 * milliseconds.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Data;
using System.Web.Http;
using System.Net.Http;

namespace QuaviZo.sources
{
  public partial class TVToolsLocalDatabase
  {

    /// <summary>
    /// Returns the scheduled jobs of one company, ordered by name, using the read connection
    /// string. On any exception the list still holds the rows read before the failure, so a caller
    /// gets a partial list and must check error to tell it apart from a full one.
    /// </summary>
    public List<ScheduledJobs> getScheduledJobsListCE(int company_ID)
    {
      List<ScheduledJobs> myProfils = new List<ScheduledJobs>();
      SqlCeConnection myConnection = null;
      // Masking with Int32.MaxValue clears the sign bit, so the start tick is never negative; the
      // duration trace subtracts a value masked the same way.
      int tickCount = Environment.TickCount & Int32.MaxValue;
      try
      {
        myConnection = new SqlCeConnection(myConnectionStringRead);
        if (myConnection != null)
        {
          myConnection.Open();
          // The integer company_ID is written into the SQL text. SELECT * means the ordinals read
          // below depend on the table's column order.
          string mySQL = "SELECT * FROM scheduledJobs WHERE ((scheduledJobs.company_ID)=" + company_ID + ") ORDER BY scheduledJobs.name;";
          SqlCeCommand myCommand = new SqlCeCommand(mySQL);
          myCommand.Connection = myConnection;
          SqlCeDataReader myReader = myCommand.ExecuteReader();

          while (myReader.Read())
          {
            ScheduledJobs myProfil = new ScheduledJobs();
            // A NULL column leaves the matching field at the default set by the ScheduledJobs
            // constructor instead of failing on the typed getter.
            if (!myReader.IsDBNull(0)) myProfil.compteur = myReader.GetInt32(0);
            if (!myReader.IsDBNull(1)) myProfil.company_ID = myReader.GetInt32(1);
            if (!myReader.IsDBNull(2)) myProfil.level = myReader.GetInt32(2);
            if (!myReader.IsDBNull(3)) myProfil.name = myReader.GetString(3);
            if (!myReader.IsDBNull(4)) myProfil.type = myReader.GetInt32(4);
            if (!myReader.IsDBNull(5)) myProfil.recurType = myReader.GetInt32(5);
            if (!myReader.IsDBNull(6)) myProfil.recurInterval = myReader.GetInt32(6);
            if (!myReader.IsDBNull(7)) myProfil.beginDate = myReader.GetDateTime(7);
            if (!myReader.IsDBNull(8)) myProfil.endDate = myReader.GetDateTime(8);
            if (!myReader.IsDBNull(9)) myProfil.jobDate = myReader.GetDateTime(9);
            if (!myReader.IsDBNull(10)) myProfil.lastExecuted = myReader.GetDateTime(10);
            if (!myReader.IsDBNull(11)) myProfil.Param1 = myReader.GetString(11);
            if (!myReader.IsDBNull(12)) myProfil.Param2 = myReader.GetString(12);
            if (!myReader.IsDBNull(13)) myProfil.Param3 = myReader.GetString(13);
            if (!myReader.IsDBNull(14)) myProfil.Param4 = myReader.GetString(14);
            if (!myReader.IsDBNull(15)) myProfil.Param5 = myReader.GetString(15);

            myProfils.Add(myProfil);
          }
          // The reader is closed here, before the finally block closes its connection.
          myReader.Close();
          myReader.Dispose();
        }
      }
      catch (Exception ex)
      {
        // The error field is overwritten on each failure, so it holds only the latest message.
        this.error = ex.Message;
        TVT.AjouteDebug("getScheduledJobsListCE: error:" + error);
      }
      finally
      {//fermer
        if (myConnection != null)
        {
          if (myConnection.State == ConnectionState.Open)
          {
            myConnection.Close();
          }
          myConnection.Dispose();
        }
      }
      if (TVT.traceDuration)
      {
        // Elapsed time is the difference of the two masked tick counts; for example, a start of
        // 1000 and an end of 1250 gives 250 ms.
        int num = (Environment.TickCount & Int32.MaxValue) - tickCount;
        TVT.AjouteDebug("getScheduledJobsList: duration of SQL: " + num.ToString() + "ms");
      }
      return myProfils;
    }

    /// <summary>
    /// Overwrites every editable column of the scheduledJobs row whose compteur equals
    /// user.compteur. If no row matches, nothing changes and no error is recorded. company_ID is
    /// not part of the SET list, so it cannot be changed through this method.
    /// </summary>
    public void ScheduledJobsUpdateCE(ScheduledJobs user)
    {
      SqlCeConnection myConnection = null;
      int tickCount = Environment.TickCount & Int32.MaxValue;
      try
      {
        // Writes use myConnectionString, while the list readers use myConnectionStringRead.
        myConnection = new SqlCeConnection(myConnectionString);
        if (myConnection != null)
        {
          myConnection.Open();
          string mySQL;
          SqlCeCommand myCommand;

          System.DateTime beginDate1;
          // A missing date is stored as a fixed fallback instead of NULL, so reading the row back
          // gives a value where the object had none; endDate falls back to a later fixed date than
          // the other three.
          if (user.beginDate.HasValue) beginDate1 = user.beginDate.Value; else beginDate1 = new System.DateTime(2000, 1, 1);
          // The format keeps minutes and drops seconds, so 14:05:59 is stored as 14:05.
          string beginDate = beginDate1.ToString("yyyy-MM-dd HH:mm");
          System.DateTime endDate1;
          if (user.endDate.HasValue) endDate1 = user.endDate.Value; else endDate1 = new System.DateTime(2040, 1, 1);
          string endDate = endDate1.ToString("yyyy-MM-dd HH:mm");
          System.DateTime jobDate1;
          if (user.jobDate.HasValue) jobDate1 = user.jobDate.Value; else jobDate1 = new System.DateTime(2000, 1, 1);
          string jobDate = jobDate1.ToString("yyyy-MM-dd HH:mm");
          System.DateTime lastExecuted1;
          if (user.lastExecuted.HasValue) lastExecuted1 = user.lastExecuted.Value; else lastExecuted1 = new System.DateTime(2000, 1, 1);
          string lastExecuted = lastExecuted1.ToString("yyyy-MM-dd HH:mm");

          // The name and Param1 to Param5 go through six ? markers. Because the markers are
          // positional, the six Parameters.Add calls below must stay in the same order as the
          // markers.
          mySQL = "UPDATE scheduledJobs SET scheduledJobs.[name]=?";
          mySQL += ",scheduledJobs.[level]='" + user.level + "'";
          mySQL += ",scheduledJobs.[type]='" + user.type + "'";
          mySQL += ",scheduledJobs.[recurType]='" + user.recurType + "'";
          mySQL += ",scheduledJobs.[recurInterval]='" + user.recurInterval + "'";
          mySQL += ",scheduledJobs.[beginDate]='" + beginDate + "'";
          mySQL += ",scheduledJobs.[endDate]='" + endDate + "'";
          mySQL += ",scheduledJobs.[jobDate]='" + jobDate + "'";
          mySQL += ",scheduledJobs.[lastExecuted]='" + lastExecuted + "'";
          mySQL += ",scheduledJobs.[Param1]=?";
          mySQL += ",scheduledJobs.[Param2]=?";
          mySQL += ",scheduledJobs.[Param3]=?";
          mySQL += ",scheduledJobs.[Param4]=?";
          mySQL += ",scheduledJobs.[Param5]=?";
          mySQL += " WHERE ((scheduledJobs.compteur)=" + user.compteur + ");";
          myCommand = new SqlCeCommand(mySQL);
          // name is bound as NVarChar of size 255 and each Param as size 4000.
          myCommand.Parameters.Add("@name", SqlDbType.NVarChar, 255).Value = user.name;
          myCommand.Parameters.Add("@Param1", SqlDbType.NVarChar, 4000).Value = user.Param1;
          myCommand.Parameters.Add("@Param2", SqlDbType.NVarChar, 4000).Value = user.Param2;
          myCommand.Parameters.Add("@Param3", SqlDbType.NVarChar, 4000).Value = user.Param3;
          myCommand.Parameters.Add("@Param4", SqlDbType.NVarChar, 4000).Value = user.Param4;
          myCommand.Parameters.Add("@Param5", SqlDbType.NVarChar, 4000).Value = user.Param5;

          myCommand.Connection = myConnection;
          myCommand.ExecuteNonQuery();
          myCommand.Dispose();
        }
      }
      catch (Exception ex)
      {
        this.error = ex.Message;
        TVT.AjouteDebug("ScheduledJobsUpdate: error: " + error);
      }
      finally
      {//fermer
        if (myConnection != null)
        {
          if (myConnection.State == ConnectionState.Open)
          {
            myConnection.Close();
          }
          myConnection.Dispose();
        }
      }
      if (TVT.traceDuration)
      {
        int num = (Environment.TickCount & Int32.MaxValue) - tickCount;
        TVT.AjouteDebug("ScheduledJobsUpdate: duration of SQL: " + num.ToString() + "ms");
      }
    }

    /// <summary>
    /// Deletes the job with the given compteur on a connection the caller has already opened. An id
    /// of 0 removes every row of scheduledJobs. Exceptions are not caught here.
    /// </summary>
    public void ScheduledJobsDelete1CE(ref SqlCeConnection myConnection, int id)
    {
      string mySQL;
      if (id == 0)
        mySQL = "DELETE FROM scheduledJobs;";
      else
        mySQL = "DELETE FROM scheduledJobs WHERE (((scheduledJobs.Compteur)=" + id + "));";
      SqlCeCommand myCommand = new SqlCeCommand(mySQL);
      myCommand.Connection = myConnection;
      myCommand.ExecuteNonQuery();
      myCommand.Dispose();
    }

    /// <summary>
    /// Opens its own write connection and delegates to ScheduledJobsDelete1CE, so an id of 0 also
    /// clears the whole table. A failure is stored in error but, unlike the other writers, is not
    /// logged.
    /// </summary>
    public void ScheduledJobsDeleteCE(int id)
    {
      SqlCeConnection myConnection = null;
      int tickCount = Environment.TickCount & Int32.MaxValue;
      try
      {
        myConnection = new SqlCeConnection(myConnectionString);
        if (myConnection != null)
        {
          myConnection.Open();

          ScheduledJobsDelete1CE(ref myConnection, id);
        }
      }
      catch (Exception ex)
      {
        this.error = ex.Message;
      }
      finally
      {//fermer
        if (myConnection != null)
        {
          if (myConnection.State == ConnectionState.Open)
          {
            myConnection.Close();
          }
          myConnection.Dispose();
        }
      }
      if (TVT.traceDuration)
      {
        int num = (Environment.TickCount & Int32.MaxValue) - tickCount;
        TVT.AjouteDebug("ScheduledJobsDelete: duration of SQL: " + num.ToString() + "ms");
      }
    }

    /// <summary>
    /// Inserts a new scheduledJobs row and writes the generated counter back into user.compteur.
    /// The company comes from the company_ID argument, not from user.company_ID. On failure
    /// user.compteur keeps its previous value.
    /// </summary>
    public void ScheduledJobsAddCE(ScheduledJobs user, int company_ID)
    {
      SqlCeConnection myConnection = null;
      int tickCount = Environment.TickCount & Int32.MaxValue;
      try
      {
        myConnection = new SqlCeConnection(myConnectionString);
        if (myConnection != null)
        {
          myConnection.Open();
          string mySQL;
          SqlCeCommand myCommand;

          System.DateTime beginDate1;
          // Missing dates get the same fallbacks as in ScheduledJobsUpdateCE, so both methods
          // store identical values for an unset date.
          if (user.beginDate.HasValue) beginDate1 = user.beginDate.Value; else beginDate1 = new System.DateTime(2000, 1, 1);
          string beginDate = beginDate1.ToString("yyyy-MM-dd HH:mm");
          System.DateTime endDate1;
          if (user.endDate.HasValue) endDate1 = user.endDate.Value; else endDate1 = new System.DateTime(2040, 1, 1);
          string endDate = endDate1.ToString("yyyy-MM-dd HH:mm");
          System.DateTime jobDate1;
          if (user.jobDate.HasValue) jobDate1 = user.jobDate.Value; else jobDate1 = new System.DateTime(2000, 1, 1);
          string jobDate = jobDate1.ToString("yyyy-MM-dd HH:mm");
          System.DateTime lastExecuted1;
          if (user.lastExecuted.HasValue) lastExecuted1 = user.lastExecuted.Value; else lastExecuted1 = new System.DateTime(2000, 1, 1);
          string lastExecuted = lastExecuted1.ToString("yyyy-MM-dd HH:mm");

          // The column list order must match the VALUES order below; the third value and the last
          // five are ? markers bound in that order.
          mySQL = "INSERT INTO scheduledJobs([company_ID],[level],[name],[type],[recurType],[recurInterval],[beginDate],[endDate],[jobDate],[lastExecuted],[Param1],[Param2],[Param3],[Param4],[Param5]) VALUES (";
          mySQL += "'" + company_ID + "',";
          mySQL += "'" + user.level + "',";
          mySQL += "?,";
          mySQL += "'" + user.type + "',";
          mySQL += "'" + user.recurType + "',";
          mySQL += "'" + user.recurInterval + "',";
          mySQL += "'" + beginDate + "',";
          mySQL += "'" + endDate + "',";
          mySQL += "'" + jobDate + "',";
          mySQL += "'" + lastExecuted + "',";
          mySQL += "?,";
          mySQL += "?,";
          mySQL += "?,";
          mySQL += "?,";
          mySQL += "?);";

          TVT.AjouteDebug("ScheduledJobsAdd:" + user.name);
          myCommand = new SqlCeCommand(mySQL);
          myCommand.Parameters.Add("@name", SqlDbType.NVarChar, 255).Value = user.name;
          myCommand.Parameters.Add("@Param1", SqlDbType.NVarChar, 4000).Value = user.Param1;
          myCommand.Parameters.Add("@Param2", SqlDbType.NVarChar, 4000).Value = user.Param2;
          myCommand.Parameters.Add("@Param3", SqlDbType.NVarChar, 4000).Value = user.Param3;
          myCommand.Parameters.Add("@Param4", SqlDbType.NVarChar, 4000).Value = user.Param4;
          myCommand.Parameters.Add("@Param5", SqlDbType.NVarChar, 4000).Value = user.Param5;
          myCommand.Connection = myConnection;
          myCommand.ExecuteNonQuery();
          // The same command and connection are reused for Select @@Identity, so it returns the
          // identity just generated by the insert above.
          mySQL = "Select @@Identity";
          myCommand.CommandText = mySQL;
          user.compteur = Convert.ToInt32(myCommand.ExecuteScalar());
          myCommand.Dispose();
        }
      }
      catch (Exception ex)
      {
        this.error = ex.Message;
        TVT.AjouteDebug("ScheduledJobsAdd: error: " + error);
      }
      finally
      {//fermer
        if (myConnection != null)
        {
          if (myConnection.State == ConnectionState.Open)
          {
            myConnection.Close();
          }
          myConnection.Dispose();
        }
      }
      if (TVT.traceDuration)
      {
        int num = (Environment.TickCount & Int32.MaxValue) - tickCount;
        TVT.AjouteDebug("ScheduledJobsAdd: duration of SQL: " + num.ToString() + "ms");
      }
    }

    /// <summary>
    /// Returns all languages ordered by order1. When the table is empty it inserts one French entry
    /// on a write connection and returns it, so a caller always receives at least one entry unless
    /// an error occurs.
    /// </summary>
    public List<TVTLangue> getTVTLangueCE()
    {
      List<TVTLangue> myProfils = new List<TVTLangue>();
      SqlCeConnection myConnection = null;
      int tickCount = Environment.TickCount & Int32.MaxValue;
      try
      {
        myConnection = new SqlCeConnection(myConnectionStringRead);
        if (myConnection != null)
        {
          myConnection.Open();
          string mySQL = "SELECT * FROM Languages ORDER BY Languages.order1;";
          SqlCeCommand myCommand = new SqlCeCommand(mySQL);
          myCommand.Connection = myConnection;
          SqlCeDataReader myReader = myCommand.ExecuteReader();

          while (myReader.Read())
          {
            TVTLangue myProfil = new TVTLangue();
            // Columns are read by position from SELECT *, so this mapping depends on the Languages
            // column order: counter, name, extension, Default, filename, order1.
            if (!myReader.IsDBNull(0)) myProfil.compteur = myReader.GetInt32(0);
            if (!myReader.IsDBNull(1)) myProfil.name = myReader.GetString(1);
            if (!myReader.IsDBNull(2)) myProfil.extension = myReader.GetString(2);
            if (!myReader.IsDBNull(3)) myProfil.Default = myReader.GetInt32(3);
            if (!myReader.IsDBNull(4)) myProfil.filename = myReader.GetString(4);
            if (!myReader.IsDBNull(5)) myProfil.order = myReader.GetInt32(5);

            myProfils.Add(myProfil);
          }
          myReader.Close();
          myReader.Dispose();
          // The read connection is closed and replaced by a write connection before the insert;
          // the finally block then closes whichever connection was assigned last.
          if (myProfils.Count == 0)
          { //create the French language
            myConnection.Close();
            myConnection.Dispose();
            myConnection = new SqlCeConnection(myConnectionString);
            if (myConnection != null)
            {
              myConnection.Open();
              mySQL = "INSERT INTO Languages([name],[extension ],[filename]) VALUES (";
              mySQL += "?,";
              mySQL += "?,";
              mySQL += "?);";
              myCommand = new SqlCeCommand(mySQL);
              // The three ? markers are bound in the order name, extension, filename.
              myCommand.Parameters.Add("@name", SqlDbType.NVarChar, 50).Value = "Français";
              myCommand.Parameters.Add("@extension", SqlDbType.NVarChar, 50).Value = "FR";
              myCommand.Parameters.Add("@filename", SqlDbType.NVarChar, 50).Value = "France.png";
              myCommand.Connection = myConnection;
              myCommand.ExecuteNonQuery();
              mySQL = "Select @@Identity";
              myCommand.CommandText = mySQL;

              // Only the counter, name, extension and filename of the returned entry are set;
              // Default and order keep the TVTLangue constructor defaults because the insert does
              // not write them.
              TVTLangue myProfil = new TVTLangue();
              myProfil.compteur = Convert.ToInt32(myCommand.ExecuteScalar());
              myProfil.name = "Français";
              myProfil.extension = "FR";
              myProfil.filename = "France.png";
              myProfils.Add(myProfil);
              myCommand.Dispose();
            }
          }
        }
      }
      catch (Exception ex)
      {
        this.error = ex.Message;
        TVT.AjouteDebug("getTVTLangueCE: error:" + error);
      }
      finally
      {//fermer
        if (myConnection != null)
        {
          if (myConnection.State == ConnectionState.Open)
          {
            myConnection.Close();
          }
          myConnection.Dispose();
        }
      }
      if (TVT.traceDuration)
      {
        int num = (Environment.TickCount & Int32.MaxValue) - tickCount;
        TVT.AjouteDebug("getTVTDashboardList: duration of SQL: " + num.ToString() + "ms");
      }
      return myProfils;
    }

    /// <summary>
    /// Saves edits to the language list: every entry of ldi is inserted or updated, then every
    /// entry of ldiD is deleted by counter. Returns true only if at least one entry was inserted;
    /// updates and deletes alone return false. Commands run one by one with no transaction, so
    /// after an exception the earlier commands stay applied, the rest are skipped, and the flag
    /// reflects the inserts done so far.
    /// </summary>
    public bool TVTLangueUpdateAllCE(HeadTVTLangue dashboard)
    {
      SqlCeConnection myConnection = null;
      int tickCount = Environment.TickCount & Int32.MaxValue;
      bool updateNeeded = false;
      try
      {
        myConnection = new SqlCeConnection(myConnectionString);
        if (myConnection != null)
        {
          myConnection.Open();
          // A null or empty ldi skips straight to the deletions.
          if (dashboard.ldi != null && dashboard.ldi.Count > 0)
          {
            for (int j = 0; j < dashboard.ldi.Count; j++)
            {
              TVTLangue users = dashboard.ldi[j];
              string mySQL;
              SqlCeCommand myCommand;
              // A counter of 0 marks an entry not yet stored; its new identity is written back
              // into the list item, so saving the same list again updates the entry instead of
              // inserting it twice.
              if (users.compteur == 0)
              {
                mySQL = "INSERT INTO Languages([Default],[order1],[name],[extension],[filename]) VALUES (";
                mySQL += "'" + users.Default + "',";
                mySQL += "'" + users.order + "',";
                mySQL += "?,";
                mySQL += "?,";
                mySQL += "?);";
                myCommand = new SqlCeCommand(mySQL);
                // name, extension and filename match the three ? markers in order.
                myCommand.Parameters.Add("@name", SqlDbType.NVarChar, 255).Value = users.name;
                myCommand.Parameters.Add("@extension", SqlDbType.NVarChar, 255).Value = users.extension;
                myCommand.Parameters.Add("@filename", SqlDbType.NVarChar, 255).Value = users.filename;
                myCommand.Connection = myConnection;
                myCommand.ExecuteNonQuery();
                mySQL = "Select @@Identity";
                myCommand.CommandText = mySQL;
                users.compteur = Convert.ToInt32(myCommand.ExecuteScalar());
                myCommand.Dispose();
                updateNeeded = true;
              }
              else
              {
                // The ? markers appear in the order name, extension, filename, which is also the
                // order of the Parameters.Add calls.
                mySQL = "UPDATE Languages SET Languages.[name]=?";
                mySQL += ",Languages.[Default]='" + users.Default + "'";
                mySQL += ",Languages.[order1]='" + users.order + "'";
                mySQL += ",Languages.[extension]=?";
                mySQL += ",Languages.[filename]=?";
                mySQL += " WHERE ((Languages.Compteur)=" + users.compteur + ");";
                myCommand = new SqlCeCommand(mySQL);
                myCommand.Parameters.Add("@name", SqlDbType.NVarChar, 255).Value = users.name;
                myCommand.Parameters.Add("@extension", SqlDbType.NVarChar, 4000).Value = users.extension;
                myCommand.Parameters.Add("@filename", SqlDbType.NVarChar, 4000).Value = users.filename;
                myCommand.Connection = myConnection;
                myCommand.ExecuteNonQuery();
                myCommand.Dispose();
              }
            }
          }
          // Deletions run after the inserts and updates, so an entry present in both lists ends up
          // deleted.
          if (dashboard.ldiD != null && dashboard.ldiD.Count > 0)
          {
            for (int j = 0; j < dashboard.ldiD.Count; j++)
            {
              TVTLangue users = dashboard.ldiD[j];
              string mySQL;
              mySQL = "DELETE FROM Languages WHERE (((Languages.compteur)=" + users.compteur + "));";
              SqlCeCommand myCommand = new SqlCeCommand(mySQL);
              myCommand.Connection = myConnection;
              myCommand.ExecuteNonQuery();
              myCommand.Dispose();
            }
          }
        }
      }
      catch (Exception ex)
      {
        this.error = ex.Message;
      }
      finally
      {//fermer
        if (myConnection != null)
        {
          if (myConnection.State == ConnectionState.Open)
          {
            myConnection.Close();
          }
          myConnection.Dispose();
        }
      }
      if (TVT.traceDuration)
      {
        int num = (Environment.TickCount & Int32.MaxValue) - tickCount;
        TVT.AjouteDebug("TVTDashboardUpdate: duration of SQL: " + num.ToString() + "ms");
      }
      return updateNeeded;
    }

    /// <summary>
    /// Returns all user groups ordered by name, each with its rights flags filled from the columns
    /// that follow the log column.
    /// </summary>
    public List<TVTUserGroup> getTVTUserGroupListCE()
    {
      List<TVTUserGroup> myProfils = new List<TVTUserGroup>();
      SqlCeConnection myConnection = null;
      int tickCount = Environment.TickCount & Int32.MaxValue;
      try
      {
        myConnection = new SqlCeConnection(myConnectionStringRead);
        if (myConnection != null)
        {
          myConnection.Open();
          string mySQL = "SELECT * FROM usersgroups ORDER BY usersgroups.name;";
          SqlCeCommand myCommand = new SqlCeCommand(mySQL);
          myCommand.Connection = myConnection;
          SqlCeDataReader myReader = myCommand.ExecuteReader();

          while (myReader.Read())
          {
            TVTUserGroup myProfil = new TVTUserGroup();
            if (!myReader.IsDBNull(0)) myProfil.Compteur = myReader.GetInt32(0);
            if (!myReader.IsDBNull(1)) myProfil.Name = myReader.GetString(1);
            if (!myReader.IsDBNull(2)) myProfil.description = myReader.GetString(2);
            if (!myReader.IsDBNull(3)) myProfil.log = myReader.GetInt32(3);
            // Columns 4 to 42 fill Rights[1] to Rights[39]; Rights[0] is never set here. The first
            // NULL ends the loop, so later flags keep their defaults: if column 10 (j = 6) is
            // NULL, Rights[7] to Rights[39] are left untouched. Rights must hold at least 40
            // entries. If the row has fewer than 43 columns, the out-of-range ordinal throws and
            // the catch returns the groups read before that row.
            for (int j = 0; j < 39; j++)
            {
              if (!myReader.IsDBNull(3 + 1 + j))
                myProfil.Rights[1 + j] = myReader.GetBoolean(3 + 1 + j);
              else break;
            }

             myProfils.Add(myProfil);
          }
          myReader.Close();
          myReader.Dispose();
        }
      }
      catch (Exception ex)
      {
        this.error = ex.Message;
        TVT.AjouteDebug("getTVTUserGroupListCE: error:" + error);
      }
      finally
      {//fermer
        if (myConnection != null)
        {
          if (myConnection.State == ConnectionState.Open)
          {
            myConnection.Close();
          }
          myConnection.Dispose();
        }
      }
      if (TVT.traceDuration)
      {
        int num = (Environment.TickCount & Int32.MaxValue) - tickCount;
        TVT.AjouteDebug("getTVTUserGroupList: duration of SQL: " + num.ToString() + "ms");
      }
      return myProfils;
    }

    /// <summary>
    /// Builds a Schedule from the reader's current row, so the caller must already have called
    /// Read. No column is checked for NULL, so a NULL in any of the seven columns throws to the
    /// caller. STypeTrouve and TrouveCompteurS are reset to 0 for each row read.
    /// </summary>
    public Schedule readScheduleCE(SqlCeDataReader myReader)
    {
      Schedule myProfil = new Schedule();
      myProfil.CompteurS = myReader.GetInt32(0);
      myProfil.SName = myReader.GetString(1);
      myProfil.SDay = myReader.GetDateTime(2);
      myProfil.SDefaultSchedule = myReader.GetInt32(3);
      myProfil.SType = myReader.GetInt32(4);
      myProfil.SDValid = myReader.GetDateTime(5);
      myProfil.SLevel = myReader.GetInt32(6);
      myProfil.STypeTrouve = 0;
      myProfil.TrouveCompteurS = 0;

      return myProfil;
    }

    /// <summary>
    /// Inserts s into Schedules on the caller's open connection and stores the new identity in
    /// s.CompteurS. Exceptions propagate to the caller.
    /// </summary>
    public void creeScheduleCE(ref SqlCeConnection myConnection, ref Schedule s)
    {
      string mySQL, SDay, SDValid;
      SDay = s.SDay.ToString("yyyy-MM-dd HH:mm");
      SDValid = s.SDValid.ToString("yyyy-MM-dd HH:mm");
      mySQL = "INSERT INTO Schedules([SName],[SDay],[SDefaultSchedule],[SType],[SDValid],[SLevel]) VALUES (";
      mySQL += "?,";
      mySQL += "'" + SDay + "',";
      mySQL += "'" + s.SDefaultSchedule + "',";
      mySQL += "'" + s.SType + "',";
      mySQL += "'" + SDValid + "',";
      mySQL += "'" + s.SLevel + "');";
      // The logged text shows a ? where the name goes, because the name is bound as a parameter
      // below.
      TVT.AjouteDebug("creeSchedule:" + mySQL);
      // A null name is replaced by an empty string before binding, and the object passed in keeps
      // the empty string.
      if (s.SName == null) s.SName = "";
      SqlCeCommand myCommand = new SqlCeCommand(mySQL);
      myCommand.Parameters.Add("@SName", SqlDbType.NVarChar, 50).Value = s.SName;
      myCommand.Connection = myConnection;
      myCommand.ExecuteNonQuery();
      mySQL = "Select @@Identity";
      myCommand.CommandText = mySQL;
      s.CompteurS = Convert.ToInt32(myCommand.ExecuteScalar());
      myCommand.Dispose();
    }

    /// <summary>
    /// Rewrites every column of the Schedules row whose CompteurS equals s.CompteurS, on the
    /// caller's open connection. If no row matches, nothing changes and nothing is thrown. A null
    /// SName is turned into an empty string the same way as on insert.
    /// </summary>
    public void updateScheduleCE(ref SqlCeConnection myConnection, ref Schedule s)
    {
      string mySQL, SDay, SDValid;
      SDay = s.SDay.ToString("yyyy-MM-dd HH:mm");
      SDValid = s.SDValid.ToString("yyyy-MM-dd HH:mm");
      mySQL = "UPDATE Schedules SET Schedules.[SName]=?,";
      mySQL += " Schedules.[SDay]='" + SDay + "',";
      mySQL += " Schedules.[SDefaultSchedule]='" + s.SDefaultSchedule + "',";
      mySQL += " Schedules.[SType]='" + s.SType + "',";
      mySQL += " Schedules.[SDValid]='" + SDValid + "',";
      mySQL += " Schedules.[SLevel]='" + s.SLevel + "'";
      mySQL += " WHERE ((Schedules.CompteurS)=" + s.CompteurS + ");";
      TVT.AjouteDebug("updateSchedule:" + mySQL);
      if (s.SName == null) s.SName = "";
      SqlCeCommand myCommand = new SqlCeCommand(mySQL);
      myCommand.Parameters.Add("@SName", SqlDbType.NVarChar, 50).Value = s.SName;
      myCommand.Connection = myConnection;
      myCommand.ExecuteNonQuery();
      myCommand.Dispose();
    }

    /// <summary>
    /// Chooses insert or update from s.CompteurS: 0 means the schedule has not been stored yet.
    /// After an insert s.CompteurS holds the new identity, so calling this again with the same s
    /// updates that row instead of adding another.
    /// </summary>
    public void updateScheduleOuCreeCE(ref SqlCeConnection myConnection, ref Schedule s)
    {
      if (s.CompteurS == 0)
      { //insert
        creeScheduleCE(ref myConnection, ref s);
      }
      else
      {//update
        updateScheduleCE(ref myConnection, ref s);
      }
    }
  }
}

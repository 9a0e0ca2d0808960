/*
 * Reads and writes SQL Server Compact data for list definitions, the entries of each list, and the
 * per-record values kept in four typed tables (string, memo, number, date). Each read method and
 * the dispatcher effectueModifsIDCE open and close their own connection. The per-line write
 * helpers instead run on a connection the caller has already opened, and
 * effectueModifsIDDefWindowCE hands its connection on to effectueModifsIDListesWindowCE. Caught
 * exceptions are not rethrown: their message goes into the shared error field, and the caller gets
 * whatever was built so far. When TVT.traceDuration is set, elapsed milliseconds are logged
 * through TVT.AjouteDebug.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.Net.Http;
using System.Net.Mail;
using System.Text;
using System.Web;

namespace QuaviZo.sources
{
  public partial class TVToolsLocalDatabase
  {
    /// <summary>
    /// Loads every RensListeDef row, then runs one more query per definition on the same connection
    /// to fill its _m_RensListe with the matching RensListeTable rows. Columns are read by
    /// position, so the table's column order must match the indexes used here. If an exception
    /// occurs, the list returned holds only the definitions and entries read before the failure,
    /// and error holds the message.
    /// </summary>
    public List<RensListeDef> chercheListesCE()
    {
      List<RensListeDef> lstS = new List<RensListeDef>();
      SqlCeConnection myConnection = null;
      // Masking with Int32.MaxValue clears the sign bit, so the start tick stays non-negative even
      // when TickCount itself is negative; for example, -5 becomes 2147483643.
      int compteur = (Environment.TickCount & Int32.MaxValue);
      try
      {
        myConnection = new SqlCeConnection(myConnectionStringRead);
        if (myConnection != null)
        {
          myConnection.Open();

          // ************************************************
          // recherche des champs de listes
          string cmdResa = "SELECT RensListeDef.* FROM RensListeDef;";
          SqlCeCommand dbCommand = new SqlCeCommand(cmdResa);
          dbCommand.Connection = myConnection;
          // This reader is closed and disposed before the per-definition loop, which opens a new
          // reader for every list on the same connection.
          SqlCeDataReader reader = dbCommand.ExecuteReader();
          while (reader.Read())
          {
            RensListeDef valeurTmp = new RensListeDef();
            // Column mapping: 0 counter, 1 category, 2 type, 3 classement, 4 designation, 5
            // defaultValue. A NULL column leaves the matching field at its default value.
            if (!reader.IsDBNull(0)) valeurTmp._compteurLRD = reader.GetInt32(0);
            if (!reader.IsDBNull(1)) valeurTmp._categorie = reader.GetInt32(1);
            if (!reader.IsDBNull(2)) valeurTmp._type = reader.GetInt32(2);
            if (!reader.IsDBNull(3)) valeurTmp._classement = reader.GetInt32(3);
            if (!reader.IsDBNull(4)) valeurTmp._designation = reader.GetString(4);
            if (!reader.IsDBNull(5)) valeurTmp._defaultValue = reader.GetInt32(5);
            lstS.Add(valeurTmp);
          }
          reader.Close();
          reader.Dispose();

          // recherche dans chaque tous les éléments valibles
          for (int i = 0; i < lstS.Count; i++)
          {
            RensListeDef valeurTmp = lstS[i];
            int numLR = valeurTmp._compteurLRD;
            string cmdResa1;
            // Only type 2 with a nonzero _classement is sorted by the ordre column; every other
            // combination is sorted by Nom. For example, type 2 with classement 1 sorts by ordre,
            // while type 2 with classement 0, or type 1, sorts alphabetically.
            switch (valeurTmp._type)
            {
              case 2: if (valeurTmp._classement != 0) cmdResa1 = "SELECT RensListeTable.* FROM RensListeTable WHERE (((RensListeTable.numeroListe)=" + numLR.ToString() + ")) ORDER BY RensListeTable.ordre;"; else cmdResa1 = "SELECT RensListeTable.* FROM RensListeTable WHERE (((RensListeTable.numeroListe)=" + numLR.ToString() + ")) ORDER BY RensListeTable.Nom;"; break;
              default: cmdResa1 = "SELECT RensListeTable.* FROM RensListeTable WHERE (((RensListeTable.numeroListe)=" + numLR.ToString() + ")) ORDER BY RensListeTable.Nom;"; break;
            }
            dbCommand = new SqlCeCommand(cmdResa1);
            dbCommand.Connection = myConnection;
            SqlCeDataReader reader1 = dbCommand.ExecuteReader();
            while (reader1.Read())
            {
              RensListe valeurTmp1 = new RensListe();
              // Entry columns by position: 0 counter, 1 list number, 2 order, 3 name.
              if (!reader1.IsDBNull(0)) valeurTmp1._compteur = reader1.GetInt32(0);
              if (!reader1.IsDBNull(1)) valeurTmp1._numeroListe = reader1.GetInt32(1);
              if (!reader1.IsDBNull(2)) valeurTmp1._ordre = reader1.GetInt32(2);
              if (!reader1.IsDBNull(3)) valeurTmp1._Nom = reader1.GetString(3);
              valeurTmp._m_RensListe.Add(valeurTmp1);
            }
            reader1.Close();
            reader1.Dispose();
          }
        }
      }
      catch (Exception e)
      {
        // Only the message is kept. The caller must check error to tell a failed load apart from
        // an empty one.
        error = e.Message;
      }
      finally
      {
        // Runs on success and on failure alike, so the connection is closed and released even when
        // a query throws part way through.
        if (myConnection != null)
        {
          if (myConnection.State == ConnectionState.Open) myConnection.Close();
          myConnection.Dispose();
        }

      }
      if (TVT.traceDuration)
      {
        int duration = (Environment.TickCount & Int32.MaxValue) - compteur;
        TVT.AjouteDebug("chercheListes: duration of SQL: " +
        duration.ToString() + "ms");
      }

      return lstS;
    }
    /// <summary>
    /// Reloads the entries of a single list, using the same query and ordering rule as the inner
    /// loop of chercheListesCE. The caller passes in the key, type and classement of the
    /// definition. The result is null, not empty, when the list has no rows or when an error occurs
    /// before the first row is read, so callers have to check for null.
    /// </summary>
    public List<RensListe> reloadListeCE(int compteurLRD, int type, int classement)
    {
      List<RensListe> lstS = null;
      int compteur = (Environment.TickCount & Int32.MaxValue);
      SqlCeConnection myConnection = null;
      try
      {
        myConnection = new SqlCeConnection(myConnectionStringRead);
        if (myConnection != null)
        {
          myConnection.Open();

          // ************************************************
          // recherche des champs de listes
          int numLR = compteurLRD;
          string cmdResa1;
          // Same rule as in chercheListesCE: a type of 2 with a nonzero classement orders by
          // ordre, and anything else orders by Nom.
          switch (type)
          {
            case 2: if (classement != 0) cmdResa1 = "SELECT RensListeTable.* FROM RensListeTable WHERE (((RensListeTable.numeroListe)=" + numLR.ToString() + ")) ORDER BY RensListeTable.ordre;"; else cmdResa1 = "SELECT RensListeTable.* FROM RensListeTable WHERE (((RensListeTable.numeroListe)=" + numLR.ToString() + ")) ORDER BY RensListeTable.Nom;"; break;
            default: cmdResa1 = "SELECT RensListeTable.* FROM RensListeTable WHERE (((RensListeTable.numeroListe)=" + numLR.ToString() + ")) ORDER BY RensListeTable.Nom;"; break;
          }
          SqlCeCommand dbCommand = new SqlCeCommand(cmdResa1);
          dbCommand.Connection = myConnection;
          SqlCeDataReader reader1 = dbCommand.ExecuteReader();
          while (reader1.Read())
          {
            RensListe valeurTmp1 = new RensListe();
            if (!reader1.IsDBNull(0)) valeurTmp1._compteur = reader1.GetInt32(0);
            if (!reader1.IsDBNull(1)) valeurTmp1._numeroListe = reader1.GetInt32(1);
            if (!reader1.IsDBNull(2)) valeurTmp1._ordre = reader1.GetInt32(2);
            if (!reader1.IsDBNull(3)) valeurTmp1._Nom = reader1.GetString(3);
            // The list is created lazily on the first row; this is why a list with no entries
            // returns null.
            if (lstS == null) lstS = new List<RensListe>();
            lstS.Add(valeurTmp1);
          }
          reader1.Close();
          reader1.Dispose();
        }
      }
      catch (Exception e)
      {
        error = e.Message;
      }
      finally
      {
        if (myConnection != null)
        {
          if (myConnection.State == ConnectionState.Open) myConnection.Close();
          myConnection.Dispose();
        }

      }
      if (TVT.traceDuration)
      {
        int duration = (Environment.TickCount & Int32.MaxValue) - compteur;
        TVT.AjouteDebug("chercheListes: duration of SQL: " +
        duration.ToString() + "ms");
      }
      return lstS;
    }

    /// <summary>
    /// Builds the IDRens for record numIDRens by querying RensString, RensMemo, RensNum and
    /// RensDate in that order. Each row becomes an IDRensItem appended to _lid, so string items
    /// come first, then memo, number and date items. The object and realName are then passed to
    /// chargeIDInfosFile. On an error, the object still carries numIDRens and realName, plus any
    /// items read before the failure.
    /// </summary>
    public IDRens chargeIDCE(int numIDRens, string realName)
    {
      IDRens iDRens = new IDRens();
      iDRens._numIDRens = numIDRens;
      iDRens._realName = realName;
      SqlCeConnection myConnection = null;
      int compteur = (Environment.TickCount & Int32.MaxValue);
      try
      {
        myConnection = new SqlCeConnection(myConnectionStringRead);
        if (myConnection != null)
        {
          myConnection.Open();

          // Every row whose numID equals the record number is taken. No ordering is requested, so
          // item order within a table is whatever the engine returns.
          string cmdResa = "SELECT RensString.* FROM RensString WHERE (RensString.numID=" + numIDRens.ToString() + ");";
          SqlCeCommand dbCommand = new SqlCeCommand(cmdResa);
          dbCommand.Connection = myConnection;
          SqlCeDataReader reader = dbCommand.ExecuteReader();
          while (reader.Read())
          {
            IDRensItem valeurTmp = new IDRensItem();
            if (!reader.IsDBNull(0)) valeurTmp._numIDRensItem = reader.GetInt32(0);
            if (!reader.IsDBNull(1)) valeurTmp._numIDRens = reader.GetInt32(1);
            if (!reader.IsDBNull(2)) valeurTmp._numeroChamp = reader.GetInt32(2);
            if (!reader.IsDBNull(3)) valeurTmp._rensString = reader.GetString(3);
            // Every item loaded from the database is given _mode 1, whichever table it comes from.
            valeurTmp._mode = 1;
            iDRens._lid.Add(valeurTmp);
          }
          // The same reader variable is reused for the next table. Each reader is closed before
          // the next ExecuteReader runs on this connection.
          reader.Close();

          cmdResa = "SELECT RensMemo.* FROM RensMemo WHERE (RensMemo.numID=" + numIDRens.ToString() + ");";
          dbCommand = new SqlCeCommand(cmdResa);
          dbCommand.Connection = myConnection;
          reader = dbCommand.ExecuteReader();
          while (reader.Read())
          {
            IDRensItem valeurTmp = new IDRensItem();
            if (!reader.IsDBNull(0)) valeurTmp._numIDRensItem = reader.GetInt32(0);
            if (!reader.IsDBNull(1)) valeurTmp._numIDRens = reader.GetInt32(1);
            if (!reader.IsDBNull(2)) valeurTmp._numeroChamp = reader.GetInt32(2);
            // Memo text goes into the same _rensString field used for RensString rows. The two
            // kinds of item differ only by which table filled them, which is not recorded on the
            // item.
            if (!reader.IsDBNull(3)) valeurTmp._rensString = reader.GetString(3);
            valeurTmp._mode = 1;
            iDRens._lid.Add(valeurTmp);
          }
          reader.Close();

          // ***************** RensNum **********************************
          cmdResa = "SELECT RensNum.* FROM RensNum WHERE (RensNum.numID=" + numIDRens.ToString() + ");";
          dbCommand = new SqlCeCommand(cmdResa);
          dbCommand.Connection = myConnection;
          reader = dbCommand.ExecuteReader();
          while (reader.Read())
          {
            IDRensItem valeurTmp = new IDRensItem();
            if (!reader.IsDBNull(0)) valeurTmp._numIDRensItem = reader.GetInt32(0);
            if (!reader.IsDBNull(1)) valeurTmp._numIDRens = reader.GetInt32(1);
            if (!reader.IsDBNull(2)) valeurTmp._numeroChamp = reader.GetInt32(2);
            // Numeric values are read as Int32 from column 3 into _rensNum.
            if (!reader.IsDBNull(3)) valeurTmp._rensNum = reader.GetInt32(3);
            valeurTmp._mode = 1;
            iDRens._lid.Add(valeurTmp);
          }
          reader.Close();
          reader.Dispose();

          // ***************** RensDate **********************************
          cmdResa = "SELECT RensDate.* FROM RensDate WHERE (RensDate.numID=" + numIDRens.ToString() + ");";
          dbCommand = new SqlCeCommand(cmdResa);
          dbCommand.Connection = myConnection;
          reader = dbCommand.ExecuteReader();
          while (reader.Read())
          {
            IDRensItem valeurTmp = new IDRensItem();
            if (!reader.IsDBNull(0)) valeurTmp._numIDRensItem = reader.GetInt32(0);
            if (!reader.IsDBNull(1)) valeurTmp._numIDRens = reader.GetInt32(1);
            if (!reader.IsDBNull(2)) valeurTmp._numeroChamp = reader.GetInt32(2);
            // Date values are read with GetDateTime from column 3 into _rensDate.
            if (!reader.IsDBNull(3)) valeurTmp._rensDate = reader.GetDateTime(3);
            valeurTmp._mode = 1;
            iDRens._lid.Add(valeurTmp);
          }
          reader.Close();
          reader.Dispose();
          // Runs only when all four queries succeed. Because it is inside the try, an exception it
          // throws is also caught and stored in error.
          chargeIDInfosFile(iDRens,realName);
        }
      }
      catch (Exception e)
      {
        error = e.Message;
      }
      finally
      {
        if (myConnection != null)
        {
          if (myConnection.State == ConnectionState.Open) myConnection.Close();
          myConnection.Dispose();
        }
       }
      if (TVT.traceDuration)
      {
        int duration = (Environment.TickCount & Int32.MaxValue) - compteur;
        TVT.AjouteDebug("chargeID: duration of SQL: " +
        duration.ToString() + "ms");
      }
      return iDRens;
    }

    #region modifID
    /// <summary>
    /// Applies one change line to RensString on the caller's open connection. commande 1 deletes
    /// the row whose CompteurRens equals numIDRensItem, 2 rewrites datas, and 3 inserts a row and
    /// reports its new key; any other value does nothing. There is no try block here, so exceptions
    /// propagate to effectueModifsIDCE.
    /// </summary>
    public void effectueModifsIDStringCE(ref SqlCeConnection myConnection, valiseAModifIDLigne vl, ref valiseAModifRes res)
    {
      string cmdResa;
      SqlCeCommand dbCommand;
      int compteur;

      switch (vl.commande)
      {
        case 1: // delete
          cmdResa = "DELETE FROM RensString WHERE ((CompteurRens)=" + vl.numIDRensItem + ");";
          dbCommand = new SqlCeCommand(cmdResa);
          dbCommand.Connection = myConnection;
          dbCommand.ExecuteNonQuery();
          break;
        case 2: // update
          cmdResa = "UPDATE RensString SET [datas]=? WHERE (([CompteurRens])=" + vl.numIDRensItem + ");";
          TVT.AjouteDebug("update effectueModifsIDString:" + cmdResa);
          dbCommand = new SqlCeCommand(cmdResa);
          // A null or empty string is stored as an empty string, with a fixed parameter size of
          // 255.
          if (vl.str == null || vl.str == "") dbCommand.Parameters.Add("@datas", SqlDbType.NVarChar, 255).Value = "";
          else
          {
            int l1 = vl.str.Length; // on n'est pas sous batch !
            l1++; // et ce satané champs est mal géré au niveau de la chaine de caractère
            // Size is (length + 1) * 2, capped at 4000. For example, 10 characters give 22, while
            // 2500 characters give 5002, which is cut to 4000.
            dbCommand.Parameters.Add("@datas", SqlDbType.NVarChar, Math.Min(l1 * 2, 4000)).Value = vl.str;
          }
          dbCommand.Connection = myConnection;
          dbCommand.ExecuteNonQuery();
          break;
        case 3: // add
          // The ? placeholder is filled by the single datas parameter. numID and numeroChamp are
          // concatenated into the text as quoted literals.
          cmdResa = "INSERT INTO RensString([datas],[numId],[numeroChamp]) VALUES (?,";
          cmdResa = cmdResa + "'" + vl.numID + "',";
          cmdResa = cmdResa + "'" + vl.numeroChamp + "');";
          TVT.AjouteDebug("ajoute effectueModifsIDString:" + cmdResa);
          dbCommand = new SqlCeCommand(cmdResa);
          if (vl.str == null || vl.str == "") dbCommand.Parameters.Add("@datas", SqlDbType.NVarChar, 255).Value = "";
          else
          {
            int l1 = vl.str.Length; // on n'est pas sous batch !
            l1++; // et ce satané champs est mal géré au niveau de la chaine de caractère
            dbCommand.Parameters.Add("@datas", SqlDbType.NVarChar, Math.Min(l1 * 2, 4000)).Value = vl.str;
          }
          dbCommand.Connection = myConnection;
          dbCommand.ExecuteNonQuery();
          // The same command object, still bound to this connection, is reused to read the
          // identity generated by the insert that just ran.
          cmdResa = "Select @@Identity";
          dbCommand.CommandText = cmdResa;
          compteur = Convert.ToInt32(dbCommand.ExecuteScalar());
          // The result line pairs the new key with placeDansLID, the item's position as given by
          // the caller, so the caller can attach the key to the right item.
          valiseAModifResLigne valideTmp = new valiseAModifResLigne();
          valideTmp.placeDansLID = vl.placeDansLID;
          valideTmp.compteur = compteur;
          res.ligne.Add(valideTmp);
          break;
      }
    }
    /// <summary>
    /// Memo counterpart of effectueModifsIDStringCE, working on RensMemo, with key column compteur
    /// and value column val. Non-empty text is sent as NText sized (length + 1) * 2 with no cap, so
    /// 3000 characters give 6002; empty text is still sent as a 255-sized NVarChar.
    /// </summary>
    public void effectueModifsIDMemoCE(ref SqlCeConnection myConnection, valiseAModifIDLigne vl, ref valiseAModifRes res)
    {
      string cmdResa;
      SqlCeCommand dbCommand;
      int compteur;

      switch (vl.commande)
      {
        case 1: // delete
          cmdResa = "DELETE FROM RensMemo WHERE ((compteur)=" + vl.numIDRensItem + ");";
          dbCommand = new SqlCeCommand(cmdResa);
          dbCommand.Connection = myConnection;
          dbCommand.ExecuteNonQuery();
          break;
        case 2: // update
          cmdResa = "UPDATE RensMemo SET [val]=? WHERE (([compteur])=" + vl.numIDRensItem + ");";
          TVT.AjouteDebug("update effectueModifsIDString:" + cmdResa);
          dbCommand = new SqlCeCommand(cmdResa);
          if (vl.str == null || vl.str == "") dbCommand.Parameters.Add("@val", SqlDbType.NVarChar, 255).Value = "";
          else
          {
            int l1 = vl.str.Length; // on n'est pas sous batch !
            l1++; // et ce satané champs est mal géré au niveau de la chaine de caractère
            dbCommand.Parameters.Add("@val", SqlDbType.NText, l1 * 2).Value = vl.str;
          }
          dbCommand.Connection = myConnection;
          dbCommand.ExecuteNonQuery();
          break;
        case 3: // add
          cmdResa = "INSERT INTO RensMemo([val],[numId],[numeroChamp]) VALUES (?,";
          cmdResa = cmdResa + "'" + vl.numID + "',";
          cmdResa = cmdResa + "'" + vl.numeroChamp + "');";
          TVT.AjouteDebug("ajoute effectueModifsIDString:" + cmdResa);
          dbCommand = new SqlCeCommand(cmdResa);
          if (vl.str == null || vl.str == "") dbCommand.Parameters.Add("@val", SqlDbType.NVarChar, 255).Value = "";
          else
          {
            int l1 = vl.str.Length; // on n'est pas sous batch !
            l1++; // et ce satané champs est mal géré au niveau de la chaine de caractère
            dbCommand.Parameters.Add("@val", SqlDbType.NText, l1 * 2).Value = vl.str;
          }
          dbCommand.Connection = myConnection;
          dbCommand.ExecuteNonQuery();
          cmdResa = "Select @@Identity";
          dbCommand.CommandText = cmdResa;
          compteur = Convert.ToInt32(dbCommand.ExecuteScalar());
          valiseAModifResLigne valideTmp = new valiseAModifResLigne();
          valideTmp.placeDansLID = vl.placeDansLID;
          valideTmp.compteur = compteur;
          res.ligne.Add(valideTmp);
          break;
      }
    }
    /// <summary>
    /// Numeric counterpart. No parameters are used: vl.num is written into the SQL text as a quoted
    /// literal, and rows are keyed by CompteurRensNum. An add reports its new key through
    /// res.ligne, just as the string version does.
    /// </summary>
    public void effectueModifsIDNumCE(ref SqlCeConnection myConnection, valiseAModifIDLigne vl, ref valiseAModifRes res)
    {
      string cmdResa;
      SqlCeCommand dbCommand;

      switch (vl.commande)
      {
        case 1: // delete
          cmdResa = "DELETE FROM RensNum WHERE ((CompteurRensNum)=" + vl.numIDRensItem + ");";
          dbCommand = new SqlCeCommand(cmdResa);
          dbCommand.Connection = myConnection;
          dbCommand.ExecuteNonQuery();
          break;
        case 2: // update
          // Only the val column changes. The row keeps its numId and numeroChamp.
          cmdResa = "UPDATE RensNum SET [val]='" + vl.num + "' WHERE (([CompteurRensNum])=" + vl.numIDRensItem + ");";
          TVT.AjouteDebug("update effectueModifsIDNum:" + cmdResa);
          dbCommand = new SqlCeCommand(cmdResa);
          dbCommand.Connection = myConnection;
          dbCommand.ExecuteNonQuery();
          break;
        case 3: // add
          cmdResa = "INSERT INTO RensNum([val],[numId],[numeroChamp]) VALUES (";
          cmdResa = cmdResa + "'" + vl.num + "',";
          cmdResa = cmdResa + "'" + vl.numID + "',";
          cmdResa = cmdResa + "'" + vl.numeroChamp + "');";
          TVT.AjouteDebug("ajoute effectueModifsIDNum:" + cmdResa);
          dbCommand = new SqlCeCommand(cmdResa);
          dbCommand.Connection = myConnection;
          dbCommand.ExecuteNonQuery();
          cmdResa = "Select @@Identity";
          dbCommand.CommandText = cmdResa;
          int compteur = Convert.ToInt32(dbCommand.ExecuteScalar());
          valiseAModifResLigne valideTmp = new valiseAModifResLigne();
          valideTmp.placeDansLID = vl.placeDansLID;
          valideTmp.compteur = compteur;
          res.ligne.Add(valideTmp);
          break;
      }
    }
    /// <summary>
    /// Date counterpart keyed by CompteurRensDate. The value is formatted as "yyyy-MM-dd HH:mm"
    /// before being concatenated, so seconds and fractions of a second are not stored.
    /// </summary>
    public void effectueModifsIDDateCE(ref SqlCeConnection myConnection, valiseAModifIDLigne vl, ref valiseAModifRes res)
    {
      string cmdResa;
      SqlCeCommand dbCommand;
      int compteur;
      string val;
      switch (vl.commande)
      {
        case 1: // delete
          cmdResa = "DELETE FROM RensDate WHERE ((CompteurRensDate)=" + vl.numIDRensItem + ");";
          dbCommand = new SqlCeCommand(cmdResa);
          dbCommand.Connection = myConnection;
          dbCommand.ExecuteNonQuery();
          break;
        case 2: // update
          val = vl.date.ToString("yyyy-MM-dd HH:mm");
          cmdResa = "UPDATE RensDate SET [val]='" + val + "' WHERE (([CompteurRensDate])=" + vl.numIDRensItem + ");";
          TVT.AjouteDebug("update effectueModifsIDDate:" + cmdResa);
          dbCommand = new SqlCeCommand(cmdResa);
          dbCommand.Connection = myConnection;
          dbCommand.ExecuteNonQuery();
          break;
        case 3: // add
          val = vl.date.ToString("yyyy-MM-dd HH:mm");
          cmdResa = "INSERT INTO RensDate([val],[numId],[numeroChamp]) VALUES (";
          cmdResa = cmdResa + "'" + val + "',";
          cmdResa = cmdResa + "'" + vl.numID + "',";
          cmdResa = cmdResa + "'" + vl.numeroChamp + "');";
          TVT.AjouteDebug("ajoute effectueModifsIDDate:" + cmdResa);
          dbCommand = new SqlCeCommand(cmdResa);
          dbCommand.Connection = myConnection;
          dbCommand.ExecuteNonQuery();
          cmdResa = "Select @@Identity";
          dbCommand.CommandText = cmdResa;
          compteur = Convert.ToInt32(dbCommand.ExecuteScalar());
          valiseAModifResLigne valideTmp = new valiseAModifResLigne();
          valideTmp.placeDansLID = vl.placeDansLID;
          valideTmp.compteur = compteur;
          res.ligne.Add(valideTmp);
          break;
      }
    }
    /// <summary>
    /// Applies a batch of change lines in list order on one connection opened with
    /// myConnectionString, the write connection string rather than the read one. It returns null
    /// without touching the database when vAM, its val list, or that list's contents are missing.
    /// No transaction is used: if a line throws, the lines already applied stay applied, the
    /// remaining lines are skipped, the error is stored and logged, and res still lists the inserts
    /// made so far.
    /// </summary>
    public valiseAModifRes effectueModifsIDCE(valiseAModifID vAM)
    {
      valiseAModifRes res = new valiseAModifRes();
      TVT.AjouteDebug("effectueModifsID");
      if (vAM == null || vAM.val == null || vAM.val.Count == 0) return null;
      SqlCeConnection myConnection = null;
      int compteur = (Environment.TickCount & Int32.MaxValue);
      try
      {
        myConnection = new SqlCeConnection(myConnectionString);
        if (myConnection != null)
        {
          myConnection.Open();
          for (int i = 0; i < vAM.val.Count; i++)
          {
            valiseAModifIDLigne ligneTmp = vAM.val[i];
            // typeChamp selects the table: 1 string, 2 number, 3 memo, 5 date. Any other value,
            // including 4, is skipped silently.
            switch (ligneTmp.typeChamp)
            {
              case 1: effectueModifsIDStringCE(ref myConnection, ligneTmp, ref res);
                break;
              case 2: effectueModifsIDNumCE(ref myConnection, ligneTmp, ref res);
                break;
              case 3: effectueModifsIDMemoCE(ref myConnection, ligneTmp, ref res);
                break;
              case 5: effectueModifsIDDateCE(ref myConnection, ligneTmp, ref res);
                break;
            }
          }


        }
      }

      catch (Exception e)
      {
        error = e.Message;
        TVT.AjouteDebug(error);
      }
      finally
      {
        if (myConnection != null)
        {
          if (myConnection.State == ConnectionState.Open) myConnection.Close();
          myConnection.Dispose();
        }
      }

      if (TVT.traceDuration)
      {
        int duration = (Environment.TickCount & Int32.MaxValue) - compteur;
        TVT.AjouteDebug("effectueModifsID: duration of SQL: " +
        duration.ToString() + "ms");
      }
      TVT.AjouteDebug("effectueModifsID fin");
      // Returns an empty result line list when no line was an insert, because only adds append to
      // res.ligne.
      return res;
    }



    #endregion


    /// <summary>
    /// Applies one change to a RensListeTable entry on the caller's connection. The Action codes
    /// differ from the commande codes above: 2 deletes, 0 updates and 1 adds. Update sets Nom
    /// through a parameter and ordre as a quoted literal. Add stores the new identity in
    /// vl.CompteurLR instead of returning it.
    /// </summary>
    public void effectueModifsIDListesWindowCE(ref SqlCeConnection myConnection, valiseAModifIDListe1 vl)
    {
      string cmdResa;
      SqlCeCommand dbCommand;

      switch (vl.Action)
      {
        case 2: // delete
          cmdResa = "DELETE FROM RensListeTable WHERE ((CompteurLR)=" + vl.CompteurLR + ");";
          dbCommand = new SqlCeCommand(cmdResa);
          dbCommand.Connection = myConnection;
          dbCommand.ExecuteNonQuery();
          break;
        case 0: // update
          cmdResa = "UPDATE RensListeTable SET [Nom]=?,[ordre]='" + vl.ordre + "' WHERE (([CompteurLR])=" + vl.CompteurLR + ");";
          TVT.AjouteDebug("update effectueModifsIDString:" + cmdResa);
          dbCommand = new SqlCeCommand(cmdResa);
          if (vl.Nom == null || vl.Nom == "") dbCommand.Parameters.Add("@Nom", SqlDbType.NVarChar, 255).Value = "";
          else
          {
            int l1 = vl.Nom.Length; // on n'est pas sous batch !
            l1++; // et ce satané champs est mal géré au niveau de la chaine de caractère
            // Size is (length + 1) * 2 with no cap; a 5-character name gives 12.
            dbCommand.Parameters.Add("@Nom", SqlDbType.NVarChar, l1 * 2).Value = vl.Nom;
          }
          dbCommand.Connection = myConnection;
          dbCommand.ExecuteNonQuery();
          break;
        case 1: // add
          // numeroListe ties the new entry to its definition. When this method is called from
          // effectueModifsIDDefWindowCE, that value has just been set to the new definition key.
          cmdResa = "INSERT INTO RensListeTable([Nom],[numeroListe],[ordre]) VALUES (?,";
          cmdResa = cmdResa + "'" + vl.numeroListe + "',";
          cmdResa = cmdResa + "'" + vl.ordre + "');";
          TVT.AjouteDebug("ajoute effectueModifsIDString:" + cmdResa);
          dbCommand = new SqlCeCommand(cmdResa);
          if (vl.Nom == null || vl.Nom == "") dbCommand.Parameters.Add("@Nom", SqlDbType.NVarChar, 255).Value = "";
          else
          {
            int l1 = vl.Nom.Length; // on n'est pas sous batch !
            l1++; // et ce satané champs est mal géré au niveau de la chaine de caractère
            dbCommand.Parameters.Add("@Nom", SqlDbType.NVarChar, l1 * 2).Value = vl.Nom;
          }
          dbCommand.Connection = myConnection;
          dbCommand.ExecuteNonQuery();
          cmdResa = "Select @@Identity";
          dbCommand.CommandText = cmdResa;
          vl.CompteurLR = Convert.ToInt32(dbCommand.ExecuteScalar());
          break;
      }
    }

    /// <summary>
    /// Applies one change to a RensListeDef row on the caller's connection, using the same Action
    /// codes: 2 delete, 0 update, 1 add. Update rewrites designation, type, defaultValue and
    /// classement. Add inserts the definition, stores its identity in vl.CompteurLRD, then passes
    /// each entry in vAL_vAL1 to effectueModifsIDListesWindowCE on the same connection. Delete
    /// removes only the definition row; this code issues no delete on RensListeTable.
    /// </summary>
    public void effectueModifsIDDefWindowCE(ref SqlCeConnection myConnection, valiseAModifIDListe vl)
    {
      string cmdResa;
      SqlCeCommand dbCommand;

      switch (vl.Action)
      {
        case 2: // delete
          cmdResa = "DELETE FROM RensListeDef WHERE ((CompteurLRD)=" + vl.CompteurLRD + ");";
          dbCommand = new SqlCeCommand(cmdResa);
          dbCommand.Connection = myConnection;
          dbCommand.ExecuteNonQuery();
          break;
        case 0: // update
          // designation goes through the parameter. type, defaultValue and classement are quoted
          // literals, and the database converts them to the column types.
          cmdResa = "UPDATE RensListeDef SET [designation]=?,[type]='" + vl.type + "',[defaultValue]='" + vl.defaultValue + "',[classement]='" + vl.classement + "' WHERE (([CompteurLRD])=" + vl.CompteurLRD + ");";
          TVT.AjouteDebug("update effectueModifsIDString:" + cmdResa);
          dbCommand = new SqlCeCommand(cmdResa);
          if (vl.designation == null || vl.designation == "") dbCommand.Parameters.Add("@designation", SqlDbType.NVarChar, 255).Value = "";
          else
          {
            int l1 = vl.designation.Length; // on n'est pas sous batch !
            l1++; // et ce satané champs est mal géré au niveau de la chaine de caractère
            dbCommand.Parameters.Add("@designation", SqlDbType.NVarChar, l1 * 2).Value = vl.designation;
          }
          dbCommand.Connection = myConnection;
          dbCommand.ExecuteNonQuery();
          break;
        case 1: // add
          cmdResa = "INSERT INTO RensListeDef([designation],[numeroListe],[type],[defaultValue],[classement]) VALUES (?,";
          cmdResa = cmdResa + "'" + vl.numeroListe + "',";
          cmdResa = cmdResa + "'" + vl.type + "',";
          cmdResa = cmdResa + "'" + vl.defaultValue + "',";
          cmdResa = cmdResa + "'" + vl.classement + "');";
          TVT.AjouteDebug("ajoute effectueModifsIDString:" + cmdResa);
          dbCommand = new SqlCeCommand(cmdResa);
          if (vl.designation == null || vl.designation == "") dbCommand.Parameters.Add("@designation", SqlDbType.NVarChar, 255).Value = "";
          else
          {
            int l1 = vl.designation.Length; // on n'est pas sous batch !
            l1++; // et ce satané champs est mal géré au niveau de la chaine de caractère
            dbCommand.Parameters.Add("@designation", SqlDbType.NVarChar, l1 * 2).Value = vl.designation;
          }
          dbCommand.Connection = myConnection;
          dbCommand.ExecuteNonQuery();
          cmdResa = "Select @@Identity";
          dbCommand.CommandText = cmdResa;
          vl.CompteurLRD = Convert.ToInt32(dbCommand.ExecuteScalar());
          // Entries are handled only after the identity query, because each one needs the new
          // definition key as its numeroListe.
          if(vl.vAL_vAL1 != null && vl.vAL_vAL1.Count>0)
          {
            for (int i = 0; i < vl.vAL_vAL1.Count; i++)
            {
              valiseAModifIDListe1 vAL = vl.vAL_vAL1[i];
              // The entry's numeroListe is overwritten with the new key whatever it held before.
              // Its own Action then decides whether it is added, updated or deleted.
              vAL.numeroListe = vl.CompteurLRD;
              effectueModifsIDListesWindowCE(ref myConnection, vAL);
            }
          }
          break;
      }
    }
  }
}

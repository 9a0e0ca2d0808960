/*
 * Reads and writes the field, category, list and per-record value tables. It does this either
 * through SQL Server Compact connections (the methods ending in CE) or through SqlClient
 * connections (the methods ending in SQL). Each public entry point opens its own connection, runs
 * its queries, and catches every exception into this.error. The finally block closes and disposes
 * the connection, and a duration is logged when TVT.traceDuration is set. The helpers that take a
 * connection by ref never open, close or catch anything themselves; they rely on the calling batch
 * method to hold the connection open and handle failures. Categories are saved with a position in
 * _bufVX[0], and chercheCategorySQL uses that position to order them when reading them back.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using System.Data.SqlClient;
using System.Collections.Generic;

namespace QuaviZo.sources
{
    public partial class TVToolsLocalDatabase
    {
        /// <summary>
        /// Deletes every row whose numeroChamp equals compteur from one of four value tables,
        /// chosen by tc. A tc from 41 to 79 is first folded to 1, and a tc from 101 to 139 to 0.
        /// For example, tc 60 becomes 1 and clears RensNum. Values 1, 2 and 3 all share RensNum,
        /// and any tc that is not 0 to 5 after folding deletes nothing.
        /// </summary>
        public void vireIDRensFieldWindowCE(ref SqlCeConnection myConnection,int tc,int compteur)
        {
            // The bounds are strict, so 40 and 80 are not folded and fall through to the switch
            // unchanged.
            if (tc > 40 && tc < 80) tc = 1;
            if(tc>100 && tc<140) tc = 0;

            string sql;
            SqlCeCommand cmd;
            switch (tc)
            {
                case 0:
                    sql = "DELETE FROM RensString WHERE ((numeroChamp)=" + compteur + ");";
                    cmd = new SqlCeCommand(sql);
                    cmd.Connection = myConnection;
                    cmd.ExecuteNonQuery();
                    break;
                case 1:
                case 2:
                case 3:
                    sql = "DELETE FROM RensNum WHERE ((numeroChamp)=" + compteur + ");";
                    cmd = new SqlCeCommand(sql);
                    cmd.Connection = myConnection;
                    cmd.ExecuteNonQuery();
                    break;
                case 4:
                    sql = "DELETE FROM RensMemo WHERE ((numeroChamp)=" + compteur + ");";
                    cmd = new SqlCeCommand(sql);
                    cmd.Connection = myConnection;
                    cmd.ExecuteNonQuery();
                    break;
                case 5:
                    sql = "DELETE FROM RensDate WHERE ((numeroChamp)=" + compteur + ");";
                    cmd = new SqlCeCommand(sql);
                    cmd.Connection = myConnection;
                    cmd.ExecuteNonQuery();
                    break;
            }
        }

        /// <summary>
        /// Applies one field definition change to RensFields on an already open connection,
        /// selected by vl.Action. An action other than 0, 1 or 2 does nothing. Exceptions are not
        /// caught here, so they propagate to sauveIDRensFieldWindowCE, which stops the batch at the
        /// first failure.
        /// </summary>
        public void effectueModifsIDRensFieldWindowCE(ref SqlCeConnection myConnection, valiseAModifIDRens vl)
        {
            string sql;
            SqlCeCommand cmd;
            switch (vl.Action)
            {
                case 2: //delete champs, + délettrer données associées
                    // The definition row is removed first, then the values of that field are
                    // removed by numeroChamp, using the field's current typeChamp to pick the
                    // table.
                    sql = "DELETE FROM RensFields WHERE ((CompteurNomsChamps)=" + vl.CompteurNomsChamps + ");";
                    cmd = new SqlCeCommand(sql);
                    cmd.Connection = myConnection;
                    cmd.ExecuteNonQuery();
                    vireIDRensFieldWindowCE(ref myConnection, vl.typeChamp, vl.CompteurNomsChamps); //5 date, 4 memo, 1 int, 0 string
                    break;
                case 0: //update
                    // nomChamp and paramSEI are bound as parameters, while the numeric columns are
                    // written as quoted literals. The ? placeholders are filled in the order the
                    // parameters are added, so @nomChamp must be added before @paramSEI.
                    sql = "UPDATE RensFields SET ";
                    sql += "[nomChamp]=?,";
                    sql += "[paramSEI]=?,";
                    sql += "[typeChamp]='" + vl.typeChamp + "',";
                    sql += "[ordreChamp]='" + vl.ordreChamp + "',";
                    sql += "[typeCategorieID]='" + vl.typeCategorieID + "'";
                    sql += " WHERE (([CompteurNomsChamps])=" + vl.CompteurNomsChamps + ");";

                    TVT.AjouteDebug("update effectueModifsIDRensField:" + sql);

                    cmd = new SqlCeCommand(sql);
                    // Null and empty names are both stored as an empty string with a size of 255.
                    // A non-empty name of length 5 gives lg 6 and a declared size of 12.
                    if (vl.nomsChamp == null || vl.nomsChamp == "") { cmd.Parameters.Add("@nomChamp", SqlDbType.NVarChar, 255).Value = ""; }
                    else
                    {
                        int lg = vl.nomsChamp.Length;
                        lg++;
                        cmd.Parameters.Add("@nomChamp", SqlDbType.NVarChar, lg * 2).Value = vl.nomsChamp;
                    }

                    if (vl.paramSEI == null || vl.paramSEI == "") { cmd.Parameters.Add("@paramSEI", SqlDbType.NVarChar, 255).Value = ""; }
                    else
                    {
                        int lg = vl.paramSEI.Length;
                        lg++;
                        cmd.Parameters.Add("@paramSEI", SqlDbType.NVarChar, lg * 2).Value = vl.paramSEI;
                    }

                    cmd.Connection = myConnection;
                    cmd.ExecuteNonQuery();

                    // When the type changed, the rows stored under the old type's table are
                    // deleted. The values previously entered for this field are therefore dropped
                    // rather than carried into the new type's table.
                    if (vl.typeChamp != vl.oldTypeChamp)
                    {
                        vireIDRensFieldWindowCE(ref myConnection, vl.oldTypeChamp, vl.CompteurNomsChamps); //5 date, 4 memo, 1 int, 0 string
                    }
                    break;
                case 1: //add
                    // Only nomChamp, typeChamp, ordreChamp and typeCategorieID are written on
                    // insert; paramSEI is not part of this statement.
                    sql = "INSERT INTO RensFields([nomChamp],[typeChamp],[ordreChamp],[typeCategorieID]) VALUES (?,";
                    sql += "'" + vl.typeChamp + "',";
                    sql += "'" + vl.ordreChamp + "',";
                    sql += "'" + vl.typeCategorieID + "');";

                    TVT.AjouteDebug("ajoute effectueModifsIDString:" + sql);

                    cmd = new SqlCeCommand(sql);
                    if (vl.nomsChamp==null || vl.nomsChamp == "") { cmd.Parameters.Add("@nomChamp", SqlDbType.NVarChar, 255).Value = ""; }
                    else
                    {
                        int lg = vl.nomsChamp.Length;
                        lg++;
                        cmd.Parameters.Add("@nomChamp", SqlDbType.NVarChar, lg * 2).Value = vl.nomsChamp;
                    }
                    cmd.Connection = myConnection;
                    cmd.ExecuteNonQuery();

                    // Reuses the same command and connection so that @@Identity returns the key
                    // generated by the insert just run. That key is written back into
                    // vl.CompteurNomsChamps.
                    sql = "Select @@Identity";
                    cmd.CommandText = sql;
                    vl.CompteurNomsChamps = Convert.ToInt32(cmd.ExecuteScalar());
                    break;
            }
        }

        /// <summary>
        /// Opens one Compact connection and applies every change in va.vAL in list order. It
        /// returns at once when va or va.vAL is null or the list is empty. There is no transaction,
        /// so if an item throws, the items before it stay applied, the rest are skipped, and the
        /// message goes to this.error and the debug log.
        /// </summary>
        public void sauveIDRensFieldWindowCE(valiseAModifIDRensDef va)
        {
            if (!(va != null && va.vAL != null) || va.vAL.Count == 0) return;
            SqlCeConnection myConnection = null;
            int startTicks = 0;

            // Masking with Int32.MaxValue clears the sign bit, so the tick snapshot is never
            // negative.
            startTicks = System.Environment.TickCount & Int32.MaxValue;
            try
            {
                myConnection = new SqlCeConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();
                    for (int i = 0; i < va.vAL.Count; i++)
                    {
                        this.effectueModifsIDRensFieldWindowCE(ref myConnection, va.vAL[i]);
                    }
                }
            }
            catch (Exception ex)
            {
                this.error = ex.Message;
                this.TVT.AjouteDebug(this.error);
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }
            // The duration is measured even when the try block failed, so it also covers the time
            // spent before an exception.
            if (this.TVT.traceDuration)
            {
                int diffTicks;
                diffTicks = System.Environment.TickCount & Int32.MaxValue;
                diffTicks -= startTicks;
                this.TVT.AjouteDebug("sauveIDRensFieldWindow: duration of SQL: " + diffTicks.ToString() + "ms");
            }

            this.TVT.AjouteDebug("effectueModifsID fin");
        }

        /// <summary>
        /// Applies all changes in va.vAL first and then all changes in va.vAL1, on one Compact
        /// connection and in list order. It returns when va, va.vAL or va.vAL1 is null, but unlike
        /// sauveIDRensFieldWindowCE it still opens a connection for empty lists. A failure stops
        /// both loops at that point and earlier changes remain.
        /// </summary>
        public void sauveIDListesWindowCE(valiseAModifIDListeDef va)
        {
            if (!(va != null && va.vAL != null) || va.vAL1 == null) return;

            SqlCeConnection myConnection = null;
            int startTicks = 0;

            startTicks = System.Environment.TickCount & Int32.MaxValue;
            try
            {
                myConnection = new SqlCeConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();
                    for (int i = 0; i < va.vAL.Count; i++)
                    {
                        this.effectueModifsIDDefWindowCE(ref myConnection, va.vAL[i]);
                    }
                    for (int i = 0; i < va.vAL1.Count; i++)
                    {
                        this.effectueModifsIDListesWindowCE(ref myConnection, va.vAL1[i]);
                    }
                }
            }
            catch (Exception ex)
            {
                this.error = ex.Message;
                this.TVT.AjouteDebug(this.error);
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }
            if (this.TVT.traceDuration)
            {
                int diffTicks;
                diffTicks = System.Environment.TickCount & Int32.MaxValue;
                diffTicks -= startTicks;
                this.TVT.AjouteDebug("sauveIDListesWindow: duration of SQL: " + diffTicks.ToString() + "ms");
            }

            this.TVT.AjouteDebug("effectueModifsID fin");
        }

        /// <summary>
        /// Builds the category list for display. A fixed leading entry comes first, with _compteur
        /// -1, _catNum 0 and a name taken from TVT.getMessage(88). It is followed by at most maxC
        /// rows of RensCategory, reordered by the position held in _bufVX[0]. On failure, whatever
        /// was collected before the exception is still returned, often just the leading entry.
        /// </summary>
        public System.Collections.Generic.List<rensCategory> chercheCategorySQL(int maxC)
        {
            System.Collections.Generic.List<rensCategory> rcl = new System.Collections.Generic.List<rensCategory>();
            SqlConnection myConnection = null;
            int startTicks = 0;

            startTicks = System.Environment.TickCount & Int32.MaxValue;
            // A maxC of 0, or any value of 46 or more, is treated as 46, so at most 46 rows are
            // read. Negative values are not clamped, and since cpt reaches 1 on the first row,
            // they stop reading after that row.
            if (maxC == 0 || maxC >= 46)
            {
                maxC = 46;
            }
            try
            {
                rensCategory rc = new rensCategory();
                rc._compteur = -1;
                rc._catNum = 0;
                rc._catName = TVT.getMessage(88);
                rcl.Add(rc);

                // Rows are first collected in rclr in catNum order. They are moved into rcl only
                // by the position pass below.
                System.Collections.Generic.List<rensCategory> rclr = new System.Collections.Generic.List<rensCategory>();

                myConnection = new SqlConnection(myConnectionStringRead);
                if (myConnection != null)
                {
                    myConnection.Open();
                    string sql = "SELECT RensCategory.* FROM RensCategory ORDER BY RensCategory.catNum;";
                    SqlCommand cmd = new SqlCommand(sql);
                    cmd.Connection = myConnection; //connection
                    SqlDataReader dr = cmd.ExecuteReader();
                    int cpt = 0;
                    while (dr.Read())
                    {
                        rensCategory rcc = new rensCategory();
                        // Columns are read by ordinal, so this mapping depends on RensCategory
                        // keeping the column order compaturn, catNum, catName, catOrder, catColor,
                        // then bufVX0 to bufVX9.
                        if (!dr.IsDBNull(0)) rcc._compteur = dr.GetInt32(0);
                        if (!dr.IsDBNull(1)) rcc._catNum = dr.GetInt32(1);
                        if (!dr.IsDBNull(2)) rcc._catName = dr.GetString(2);
                        if (!dr.IsDBNull(3)) rcc._catOrder = dr.GetInt32(3);
                        if (!dr.IsDBNull(4)) rcc._catColor = dr.GetInt32(4);
                        if (!dr.IsDBNull(5)) rcc._bufVX[0] = dr.GetInt32(5);
                        if (!dr.IsDBNull(6)) rcc._bufVX[1] = dr.GetInt32(6);
                        if (!dr.IsDBNull(7)) rcc._bufVX[2] = dr.GetInt32(7);
                        if (!dr.IsDBNull(8)) rcc._bufVX[3] = dr.GetInt32(8);
                        if (!dr.IsDBNull(9)) rcc._bufVX[4] = dr.GetInt32(9);
                        if (!dr.IsDBNull(10)) rcc._bufVX[5] = dr.GetInt32(10);
                        if (!dr.IsDBNull(11)) rcc._bufVX[6] = dr.GetInt32(11);
                        if (!dr.IsDBNull(12)) rcc._bufVX[7] = dr.GetInt32(12);
                        if (!dr.IsDBNull(13)) rcc._bufVX[8] = dr.GetInt32(13);
                        if (!dr.IsDBNull(14)) rcc._bufVX[9] = dr.GetInt32(14);

                        cpt++;
                        // A stored position of 0 is replaced by the row's 1-based read index, and
                        // positions above 46 are clamped to 46. For example, the third row read
                        // with bufVX0 equal to 0 gets position 3.
                        if (rcc._bufVX[0] == 0)
                            rcc._bufVX[0] = cpt;
                        else
                        {
                            if (rcc._bufVX[0] > 46) rcc._bufVX[0] = 46;
                        }

                        rclr.Add(rcc);
                        // Reading stops once maxC rows have been taken, even if more remain in the
                        // table.
                        if (cpt >= maxC) break;
                    }
                    dr.Close();
                    dr.Dispose();

                }

                // For each position from 0 to 20, the first remaining row with that position is
                // moved into the result, so only one row per value is pulled forward. For example,
                // positions 3, 1, 3 in read order come out as the second row, then the first row,
                // then the third. The third is left over and appended below.
                for (int ia = 0; ia <= 20; ia++)
                {
                    for (int ib = 0; ib < rclr.Count; ib++)
                    {
                        if (rclr[ib]._bufVX[0] == ia)
                        {
                            rcl.Add(rclr[ib]);
                            rclr.RemoveAt(ib);
                            break;
                        }
                    }
                }
                // Rows whose position was duplicated or lies outside 0 to 20 are appended in their
                // original catNum order.
                for (int ib = 0; ib < rclr.Count; ib++)
                {
                    rcl.Add(rclr[ib]);
                }
            }
            catch (Exception ex)
            {
                this.error = ex.Message;
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }
            if (this.TVT.traceDuration)
            {
                int diffTicks;
                diffTicks = System.Environment.TickCount & Int32.MaxValue;
                diffTicks -= startTicks;
                this.TVT.AjouteDebug("chercheCategory: duration of SQL: " + diffTicks.ToString() + "ms");
            }
            return rcl;
        }

        /// <summary>
        /// Updates one RensCategory row identified by _compteur, on a connection the caller has
        /// already opened. catName is bound as a parameter, and catOrder, catColor and the ten
        /// bufVX columns are written as quoted literals. _bufVX must hold at least ten entries, or
        /// indexing throws.
        /// </summary>
        public void saveModifRensCategory1SQL(ref SqlConnection myConnection, rensCategory rc)
        {

            string sql;
            SqlCommand cmd;

            sql = "UPDATE RensCategory SET [catName]=@catName,";
            sql += "[catOrder]='" + rc._catOrder + "',";
            sql += "[catColor]='" + rc._catColor + "'";
            
            // Appends the clauses [bufVX0] to [bufVX9] in order, each set from the matching array
            // slot.
            for (int z = 0; z < 10; z++)
            {
                sql += ",[bufVX" + z + "]='" + rc._bufVX[z] + "'";
            }
           sql += " WHERE (([compteur])=" + rc._compteur + ");";

            TVT.AjouteDebug("update effectueModifsIDString:" + sql);

            cmd = new SqlCommand(sql);
            // As elsewhere, a null or empty name is stored as an empty string, and a name of
            // length n is declared with size (n+1)*2.
            if (rc._catName == null || rc._catName == "") { cmd.Parameters.Add("@catName", SqlDbType.NVarChar, 255).Value = ""; }
            else
            {
                int lg = rc._catName.Length;
                lg++;
                cmd.Parameters.Add("@catName", SqlDbType.NVarChar, lg * 2).Value = rc._catName;
            }


            cmd.Connection = myConnection;
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Saves every category in the list through one connection opened with myConnectionString,
        /// in list order. It does nothing for a null or empty list. A failure stops the loop,
        /// records the message in this.error, and leaves earlier rows updated.
        /// </summary>
        public void saveModifRensCategorySQL(System.Collections.Generic.List<rensCategory> rcl)
        {
            SqlConnection myConnection = null;

            if (rcl==null || rcl.Count==0) return;
            try
            {
                myConnection = new SqlConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();
                    for (int i = 0; i < rcl.Count; i++)
                    {
                        // Overwrites each object's _bufVX[0] with its 1-based index before saving,
                        // so the list order becomes the stored position. chercheCategorySQL then
                        // uses that position to restore the same order, at least for positions 1
                        // to 20. The caller's objects are modified in place.
                        rcl[i]._bufVX[0] = i + 1;
                        saveModifRensCategory1SQL(ref myConnection, rcl[i]);
                    }
                }
            }
            catch (Exception ex)
            {
                this.error = ex.Message;
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }
        }

 
        /// <summary>
        /// Reads every RensFields row ordered by ordreChamp into new Champs objects, taking columns
        /// by ordinal. NULL columns leave the object's defaults. An exception stops reading and
        /// returns the rows gathered so far.
        /// </summary>
        public System.Collections.Generic.List<Champs> chercheChampsSQL()
        {
            System.Collections.Generic.List<Champs> vc = new System.Collections.Generic.List<Champs>();
            SqlConnection myConnection = null;
            int startTicks = 0;

            startTicks = System.Environment.TickCount & Int32.MaxValue;
            try
            {

                myConnection = new SqlConnection(myConnectionStringRead);
                if (myConnection != null)
                {
                    myConnection.Open();
                    string sql = "SELECT RensFields.* FROM RensFields ORDER BY RensFields.ordreChamp;";
                    SqlCommand cmd = new SqlCommand(sql);
                    cmd.Connection = myConnection; //connection
                    SqlDataReader dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {
                        Champs vcc = new Champs();
                        if (!dr.IsDBNull(0)) vcc._CompteurNomsChamps = dr.GetInt32(0);
                        if (!dr.IsDBNull(1)) vcc._typeChamp = dr.GetInt32(1);
                        if (!dr.IsDBNull(2)) vcc._ordreChamp = dr.GetInt32(2);
                        if (!dr.IsDBNull(3)) vcc._descriptionChamp = dr.GetString(3);
                        if (!dr.IsDBNull(4)) vcc._nomChamp = dr.GetString(4);
                        if (!dr.IsDBNull(5)) vcc._recherche = dr.GetInt32(5);
                        if (!dr.IsDBNull(6)) vcc._dupliquer = dr.GetInt32(6);
                        if (!dr.IsDBNull(7)) vcc._typeCategorieID = dr.GetInt32(7);
                        if (!dr.IsDBNull(8)) vcc._format = dr.GetInt32(8);
                        if (!dr.IsDBNull(9)) vcc.paramSEI = dr.GetString(9);

                        vc.Add(vcc);
                    }
                    dr.Close();
                    dr.Dispose();
                }
            }
            catch (Exception ex)
            {
                this.error = ex.Message;
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }
            if (this.TVT.traceDuration)
            {
                int diffTicks;
                diffTicks = System.Environment.TickCount & Int32.MaxValue;
                diffTicks -= startTicks;
                this.TVT.AjouteDebug("chercheChamps: duration of SQL: " + diffTicks.ToString() + "ms");
            }
            return vc;
        }

        /// <summary>
        /// Loads every list definition and then, for each one, its entries from RensListeTable. The
        /// definitions are read completely and their reader closed before the entry queries start,
        /// because a SqlConnection normally allows only one open reader at a time. A failure part
        /// way leaves later definitions without their entries in the returned list.
        /// </summary>
        public System.Collections.Generic.List<RensListeDef> chercheListesSQL()
        {
            System.Collections.Generic.List<RensListeDef> rld = new System.Collections.Generic.List<RensListeDef>();
            SqlConnection myConnection = null;
            int startTicks = 0;
            startTicks = System.Environment.TickCount & Int32.MaxValue;
            try
            {

                myConnection = new SqlConnection(myConnectionStringRead);
                if (myConnection != null)
                {
                    myConnection.Open();


                    string sql;
                    sql = "SELECT RensListeDef.* FROM RensListeDef;";
                    SqlCommand cmd = new SqlCommand(sql);
                    cmd.Connection = myConnection; //connection
                    SqlDataReader dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {
                        RensListeDef rldd = new RensListeDef();
                        if (!dr.IsDBNull(0)) rldd._compteurLRD = dr.GetInt32(0);
                        if (!dr.IsDBNull(1)) rldd._categorie = dr.GetInt32(1);
                        if (!dr.IsDBNull(2)) rldd._type = dr.GetInt32(2);
                        if (!dr.IsDBNull(3)) rldd._classement = dr.GetInt32(3);
                        if (!dr.IsDBNull(4)) rldd._designation = dr.GetString(4);
                        if (!dr.IsDBNull(5)) rldd._defaultValue = dr.GetInt32(5);
                        rld.Add(rldd);
                    }
                    dr.Close();
                    dr.Dispose();
                    //boucle
                    for (int i = 0; i < rld.Count; i++)
                    {
                        RensListeDef rldd = rld[i];
                        int lrDRCompteur = rldd._compteurLRD;
                        // Only type 2 lists can be ordered by the ordre column, and only when
                        // _classement is nonzero. Every other case orders entries by Nom.
                        switch (rldd._type)
                        {
                            case 2:
                                if (rldd._classement == 0)
                                {
                                    sql = "SELECT RensListeTable.* FROM RensListeTable WHERE (((RensListeTable.numeroListe)=" + lrDRCompteur.ToString() + ")) ORDER BY RensListeTable.Nom;";
                                }
                                else
                                {
                                    sql = "SELECT RensListeTable.* FROM RensListeTable WHERE (((RensListeTable.numeroListe)=" + lrDRCompteur.ToString() + ")) ORDER BY RensListeTable.ordre;";
                                }
                                break;
                            default:
                                sql = "SELECT RensListeTable.* FROM RensListeTable WHERE (((RensListeTable.numeroListe)=" + lrDRCompteur.ToString() + ")) ORDER BY RensListeTable.Nom;";
                                break;
                        }

                        cmd = new SqlCommand(sql);
                        cmd.Connection = myConnection; //connection
                        SqlDataReader dr1 = cmd.ExecuteReader();
                        while (dr1.Read())
                        {
                            RensListe rrrr = new RensListe();
                            if (!dr1.IsDBNull(0)) rrrr._compteur = dr1.GetInt32(0);
                            if (!dr1.IsDBNull(1)) rrrr._numeroListe = dr1.GetInt32(1);
                            if (!dr1.IsDBNull(2)) rrrr._ordre = dr1.GetInt32(2);
                            if (!dr1.IsDBNull(3)) rrrr._Nom = dr1.GetString(3);
                            // Entries are appended to the definition's existing _m_RensListe, so
                            // that list must already be created by RensListeDef.
                            rldd._m_RensListe.Add(rrrr);
                        }
                        dr1.Close();
                        dr1.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                this.error = ex.Message;
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }
            if (this.TVT.traceDuration)
            {
                int diffTicks;
                diffTicks = System.Environment.TickCount & Int32.MaxValue;
                diffTicks -= startTicks;
                this.TVT.AjouteDebug("chercheListes: duration of SQL: " + diffTicks.ToString() + "ms");
            }
            return rld;
        }

        /// <summary>
        /// Re-reads the entries of a single list, using the same type and classement ordering rule
        /// as chercheListesSQL. The list is created only when the first row arrives, so the method
        /// returns null both when the list has no entries and when the query fails. Callers must
        /// handle null.
        /// </summary>
        public System.Collections.Generic.List<RensListe> reloadListeSQL(int compteurLRD, int type, int classement)
        {
            System.Collections.Generic.List<RensListe> rldd = null;
            SqlConnection myConnection = null;
            int startTicks = 0;
            startTicks = System.Environment.TickCount & Int32.MaxValue;
            string sql;
            SqlCommand cmd;
            try
            {
                int lrDRCompteur = compteurLRD;
                myConnection = new SqlConnection(myConnectionStringRead);
                if (myConnection != null)
                {
                    myConnection.Open();


                    switch (type)
                    {
                        case 2:
                            if (classement == 0)
                            {
                                sql = "SELECT RensListeTable.* FROM RensListeTable WHERE (((RensListeTable.numeroListe)=" + lrDRCompteur.ToString() + ")) ORDER BY RensListeTable.Nom;";
                            }
                            else
                            {
                                sql = "SELECT RensListeTable.* FROM RensListeTable WHERE (((RensListeTable.numeroListe)=" + lrDRCompteur.ToString() + ")) ORDER BY RensListeTable.ordre;";
                            }
                            break;
                        default:
                            sql = "SELECT RensListeTable.* FROM RensListeTable WHERE (((RensListeTable.numeroListe)=" + lrDRCompteur.ToString() + ")) ORDER BY RensListeTable.Nom;";
                            break;
                    }

                    cmd = new SqlCommand(sql);
                    cmd.Connection = myConnection; //connection
                    SqlDataReader dr1 = cmd.ExecuteReader();
                    while (dr1.Read())
                    {
                        RensListe rrrr = new RensListe();
                        if (!dr1.IsDBNull(0)) rrrr._compteur = dr1.GetInt32(0);
                        if (!dr1.IsDBNull(1)) rrrr._numeroListe = dr1.GetInt32(1);
                        if (!dr1.IsDBNull(2)) rrrr._ordre = dr1.GetInt32(2);
                        if (!dr1.IsDBNull(3)) rrrr._Nom = dr1.GetString(3);
                        if (rldd == null)
                            rldd = new System.Collections.Generic.List<RensListe>();
                        rldd.Add(rrrr);
                    }
                    dr1.Close();
                    dr1.Dispose();
                }
            }
            catch (Exception ex)
            {
                this.error = ex.Message;
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }
            if (this.TVT.traceDuration)
            {
                int diffTicks;
                diffTicks = System.Environment.TickCount & Int32.MaxValue;
                diffTicks -= startTicks;
                // The log label is shared with chercheListesSQL, so the two timings cannot be told
                // apart in the debug output.
                this.TVT.AjouteDebug("chercheListes: duration of SQL: " + diffTicks.ToString() + "ms");
            }
            return rldd;
        }

        /// <summary>
        /// Builds an IDRens for numIDRens by gathering its values from RensString, RensMemo,
        /// RensNum and RensDate, in that order. Every item is added to ir._lid with _mode 1. The
        /// object is returned even on failure, holding whatever items were read before the
        /// exception.
        /// </summary>
        public IDRens chargeIDSQL(int numIDRens, string realName)
        {
            IDRens ir = new IDRens();
            ir._numIDRens = numIDRens;
            ir._realName = realName;
            SqlConnection myConnection = null;
            int startTicks = 0;
            startTicks = System.Environment.TickCount & Int32.MaxValue;
            try
            {

                myConnection = new SqlConnection(myConnectionStringRead);
                if (myConnection != null)
                {
                    myConnection.Open();

                    string sql;
                    // numID is the record key shared by all four value tables. Each query collects
                    // that record's values across all of its fields.
                    sql = "SELECT RensString.* FROM RensString WHERE (RensString.numID=" + numIDRens.ToString() + ");";
                    SqlCommand cmd = new SqlCommand(sql);
                    cmd.Connection = myConnection; //connection
                    SqlDataReader dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {
                        IDRensItem ird = new IDRensItem();
                        if (!dr.IsDBNull(0)) ird._numIDRensItem = dr.GetInt32(0);
                        if (!dr.IsDBNull(1)) ird._numIDRens = dr.GetInt32(1);
                        if (!dr.IsDBNull(2)) ird._numeroChamp = dr.GetInt32(2);
                        if (!dr.IsDBNull(3)) ird._rensString = dr.GetString(3);
                        // Items loaded from the database are all marked with _mode 1.
                        ird._mode = 1;
                        ir._lid.Add(ird);
                    }
                    dr.Close();


                    sql = "SELECT RensMemo.* FROM RensMemo WHERE (RensMemo.numID=" + numIDRens.ToString() + ");";
                    cmd = new SqlCommand(sql);
                    cmd.Connection = myConnection; //connection
                    dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {
                        IDRensItem ird = new IDRensItem();
                        if (!dr.IsDBNull(0)) ird._numIDRensItem = dr.GetInt32(0);
                        if (!dr.IsDBNull(1)) ird._numIDRens = dr.GetInt32(1);
                        if (!dr.IsDBNull(2)) ird._numeroChamp = dr.GetInt32(2);
                        // Memo text is stored in _rensString, the same member used for string
                        // values. Items from the two tables differ only by the field they belong
                        // to.
                        if (!dr.IsDBNull(3)) ird._rensString = dr.GetString(3);
                        ird._mode = 1;
                        ir._lid.Add(ird);
                    }
                    dr.Close();

                    sql = "SELECT RensNum.* FROM RensNum WHERE (RensNum.numID=" + numIDRens.ToString() + ");";
                    cmd = new SqlCommand(sql);
                    cmd.Connection = myConnection; //connection
                    dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {
                        IDRensItem ird = new IDRensItem();
                        if (!dr.IsDBNull(0)) ird._numIDRensItem = dr.GetInt32(0);
                        if (!dr.IsDBNull(1)) ird._numIDRens = dr.GetInt32(1);
                        if (!dr.IsDBNull(2)) ird._numeroChamp = dr.GetInt32(2);
                        if (!dr.IsDBNull(3)) ird._rensNum = dr.GetInt32(3);
                        ird._mode = 1;
                        ir._lid.Add(ird);
                    }
                    dr.Close();
                    dr.Dispose();

                    sql = "SELECT RensDate.* FROM RensDate WHERE (RensDate.numID=" + numIDRens.ToString() + ");";
                    cmd = new SqlCommand(sql);
                    cmd.Connection = myConnection; //connection
                    dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {
                        IDRensItem ird = new IDRensItem();
                        if (!dr.IsDBNull(0)) ird._numIDRensItem = dr.GetInt32(0);
                        if (!dr.IsDBNull(1)) ird._numIDRens = dr.GetInt32(1);
                        if (!dr.IsDBNull(2)) ird._numeroChamp = dr.GetInt32(2);
                        if (!dr.IsDBNull(3)) ird._rensDate = dr.GetDateTime(3);
                        ird._mode = 1;
                        ir._lid.Add(ird);
                    }
                    dr.Close();
                    dr.Dispose();

                    // Called only after all four tables were read without error, with the same
                    // IDRens, so it can add to or adjust the items already loaded.
                    chargeIDInfosFile(ir, realName);
                }
            }
            catch (Exception ex)
            {
                this.error = ex.Message;
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }
            if (this.TVT.traceDuration)
            {
                int diffTicks;
                diffTicks = System.Environment.TickCount & Int32.MaxValue;
                diffTicks -= startTicks;
                this.TVT.AjouteDebug("chargeID: duration of SQL: " + diffTicks.ToString() + "ms");
            }
            return ir;
        }
        /// <summary>
        /// Applies one string value change to RensString on an open connection, selected by
        /// vl.commande. The value 1 deletes by CompteurRens, 2 updates datas, and 3 inserts. Any
        /// other command does nothing.
        /// </summary>
        public void effectueModifsIDStringSQL(ref SqlConnection myConnection, valiseAModifIDLigne vl, ref valiseAModifRes res)
        {

            string sql;
            SqlCommand cmd;
            int new_compteur;
            valiseAModifResLigne vmrl;
            switch (vl.commande)
            {
                case 1:
                    sql = "DELETE FROM RensString WHERE ((CompteurRens)=" + vl.numIDRensItem + ");";
                    cmd = new SqlCommand(sql);
                    cmd.Connection = myConnection;
                    cmd.ExecuteNonQuery();
                    break;
                case 2:
                    // Only the text is bound as a parameter; the row key is written as a literal.
                    sql = "UPDATE RensString SET [datas]=@datas WHERE (([CompteurRens])=" + vl.numIDRensItem + ");";

                    TVT.AjouteDebug("update effectueModifsIDString:" + sql);

                    cmd = new SqlCommand(sql);
                    // A null or empty string is stored as an empty string with size 255. Otherwise
                    // a string of length n gets size (n+1)*2.
                    if (vl.str == null || vl.str == "") { cmd.Parameters.Add("@datas", SqlDbType.NVarChar, 255).Value = ""; }
                    else
                    {
                        int lg = vl.str.Length;
                        lg++;
                        cmd.Parameters.Add("@datas", SqlDbType.NVarChar, lg * 2).Value = vl.str;
                    }


                    cmd.Connection = myConnection;
                    cmd.ExecuteNonQuery();
                    break;
                case 3:
                    // numId and numeroChamp are written as quoted literals, and the text goes
                    // through @datas.
                    sql = "INSERT INTO RensString([datas],[numId],[numeroChamp]) VALUES (@datas,";
                    sql += "'" + vl.numID + "',";
                    sql += "'" + vl.numeroChamp + "');";

                    TVT.AjouteDebug("ajoute effectueModifsIDString:" + sql);

                    cmd = new SqlCommand(sql);
                    if (vl.str == null || vl.str == "") { cmd.Parameters.Add("@datas", SqlDbType.NVarChar, 255).Value = ""; }
                    else
                    {
                        int lg = vl.str.Length;
                        lg++;
                        cmd.Parameters.Add("@datas", SqlDbType.NVarChar, lg * 2).Value = vl.str;
                    }


                    cmd.Connection = myConnection;
                    cmd.ExecuteNonQuery();

                    // The new key is read back on the same connection and paired with
                    // vl.placeDansLID in res.ligne. This lets the caller tie the key to the item's
                    // slot in its list.
                    sql = "Select @@Identity";
                    cmd.CommandText = sql;
                    new_compteur = Convert.ToInt32(cmd.ExecuteScalar());
                    vmrl = new valiseAModifResLigne();
                    vmrl.placeDansLID = vl.placeDansLID;
                    vmrl.compteur = new_compteur;
                    res.ligne.Add(vmrl);
                    break;
            }
        }

        /// <summary>
        /// Handles RensMemo exactly as effectueModifsIDStringSQL handles RensString. The
        /// differences are that the key column is compteur and the text column is val.
        /// </summary>
        public void effectueModifsIDMemoSQL(ref SqlConnection myConnection, valiseAModifIDLigne vl, ref valiseAModifRes res)
        {
            string sql;
            SqlCommand cmd;
            int new_compteur;
            valiseAModifResLigne vmrl;
            switch (vl.commande)
            {
                case 1:
                    sql = "DELETE FROM RensMemo WHERE ((compteur)=" + vl.numIDRensItem + ");";
                    cmd = new SqlCommand(sql);
                    cmd.Connection = myConnection;
                    cmd.ExecuteNonQuery();
                    break;
                case 2:
                    // Updates the memo text of the single row whose compteur equals
                    // vl.numIDRensItem.
                    sql = "UPDATE RensMemo SET [val]=@val WHERE (([compteur])=" + vl.numIDRensItem + ");";

                    TVT.AjouteDebug("update effectueModifsIDString:" + sql);

                    cmd = new SqlCommand(sql);
                    if (vl.str == null || vl.str == "") { cmd.Parameters.Add("@val", SqlDbType.NVarChar, 255).Value = ""; }
                    else
                    {
                        int lg = vl.str.Length;
                        lg++;
                        cmd.Parameters.Add("@val", SqlDbType.NVarChar, lg * 2).Value = vl.str;
                    }


                    cmd.Connection = myConnection;
                    cmd.ExecuteNonQuery();
                    break;
                case 3:
                    // Inserts a new memo row for vl.numID and vl.numeroChamp. The text is passed
                    // through @val, sized the same way as in the update.
                    sql = "INSERT INTO RensMemo([val],[numId],[numeroChamp]) VALUES (@val,";
                    sql += "'" + vl.numID + "',";
                    sql += "'" + vl.numeroChamp + "');";

                    TVT.AjouteDebug("ajoute effectueModifsIDString:" + sql);

                    cmd = new SqlCommand(sql);
                    if (vl.str == null || vl.str == "") { cmd.Parameters.Add("@val", SqlDbType.NVarChar, 255).Value = ""; }
                    else
                    {
                        int lg = vl.str.Length;
                        lg++;
                        cmd.Parameters.Add("@val", SqlDbType.NVarChar, lg * 2).Value = vl.str;
                    }


                    cmd.Connection = myConnection;
                    cmd.ExecuteNonQuery();

                    // As with strings, the generated key is added to res.ligne together with
                    // vl.placeDansLID.
                    sql = "Select @@Identity";
                    cmd.CommandText = sql;
                    new_compteur = Convert.ToInt32(cmd.ExecuteScalar());
                    vmrl = new valiseAModifResLigne();
                    vmrl.placeDansLID = vl.placeDansLID;
                    vmrl.compteur = new_compteur;
                    res.ligne.Add(vmrl);
                    break;
            }
        }


    }
}

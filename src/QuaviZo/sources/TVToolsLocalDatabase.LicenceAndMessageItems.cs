/*
 * Stores booking elements, licence items and message items in a local SQL Server Compact database.
 * Each method opens its own connection, runs one or a few commands, and closes and disposes the
 * connection in finally. Writes use myConnectionString, while the two list readers use
 * myConnectionStringRead. No method rethrows: an exception is caught and its message is left in
 * the shared error field, so callers must check that field, or the returned flag or list, to
 * detect a failure. Inserts read the new key back with @@Identity on the same connection and store
 * it on the object passed in; the update and delete methods later use that key to address the row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;


namespace QuaviZo.sources
{
    public partial class TVToolsLocalDatabase
    {
        /// <summary>
        /// Inserts one booking element into bookingElt under the given company and writes the
        /// generated key into user.idBElt. Only after that insert succeeds does it pass the element
        /// to BatimentAddAllCE so its buildings are stored too. It returns nothing, so a failure is
        /// visible only through the error field and an unchanged idBElt.
        /// </summary>
        public void TVTBookingEltAddCE(TVTBookingElt user, int company_ID)
        {
            System.Data.SqlServerCe.SqlCeConnection cnn = null;
            // Masking with Int32.MaxValue clears the sign bit, so the start value is never
            // negative even after TickCount has wrapped. For example, a raw TickCount of -5
            // becomes 2147483643.
            int StartTickCount = Environment.TickCount & Int32.MaxValue;
            // This flag stays false unless both the insert and the identity read complete. It is
            // the only gate for the building insert below.
            bool ok = false;
            try
            {
                cnn = new System.Data.SqlServerCe.SqlCeConnection(myConnectionString);
                if (cnn != null)
                {
                    cnn.Open();
                    // Lists 22 columns. The VALUES list that follows must name them in exactly
                    // this order: numeric and flag fields are written as quoted literals, and text
                    // fields are written as ? markers.
                    string sequ = "INSERT INTO bookingElt([company_ID],[filename],[mode],[mode1],[Description],[nbreJours],[nbreJours1],[url],[user],[password],[logoID],[logo],[calendarNum],[TVTKeyID],[TVTKeyRoomListG],[Flags1],[Flags2],[Param1],[Param2],[Param3],[Param4],[Param5]) VALUES (";
                    // The company id goes in as a quoted literal. A company_ID of 12 is written as
                    // '12', and the database converts it to the column type.
                    sequ += "'" + company_ID + "',";
                    // The thirteen ? markers in this statement are filled from the thirteen
                    // parameters added below, in the order they are added. A column moved or added
                    // here needs the matching parameter at the same position there.
                    sequ += "?,";
                    sequ += "'" + user.mode + "',";
                    sequ += "'" + user.mode1 + "',";
                    sequ += "?,";
                    sequ += "'" + user.nbreJours + "',";
                    sequ += "'" + user.nbreJours1 + "',";
                    sequ += "?,";
                    sequ += "?,";
                    sequ += "?,";
                    sequ += "'" + user.logoID + "',";
                    sequ += "?,";
                    sequ += "'" + user.calendarNum + "',";
                    sequ += "?,";
                    sequ += "?,";
                    sequ += "'" + user.Flags1 + "',";
                    sequ += "'" + user.Flags2 + "',";
                    sequ += "?,";
                    sequ += "?,";
                    sequ += "?,";
                    sequ += "?,";
                    sequ += "?);";
                    System.Data.SqlServerCe.SqlCeCommand cmd = new System.Data.SqlServerCe.SqlCeCommand(sequ);
                    // Parameter order mirrors the ? markers: filename, Description, url, user,
                    // password, logo, the two key fields, then Param1 to Param5. Description and
                    // the Param fields are sized 4000 and the rest 255.
                    cmd.Parameters.Add("@filename", SqlDbType.NVarChar, 255).Value = user.filename;
                    cmd.Parameters.Add("@Description", SqlDbType.NVarChar, 4000).Value = user.Description;
                    cmd.Parameters.Add("@url", SqlDbType.NVarChar, 255).Value = user.url;
                    cmd.Parameters.Add("@user", SqlDbType.NVarChar, 255).Value = user.user;
                    cmd.Parameters.Add("@password", SqlDbType.NVarChar, 255).Value = user.password;
                    cmd.Parameters.Add("@logo", SqlDbType.NVarChar, 255).Value = user.logo;
                    cmd.Parameters.Add("@TVTKeyID", SqlDbType.NVarChar, 255).Value = user.TVTKeyID;
                    cmd.Parameters.Add("@TVTKeyRoomListG", SqlDbType.NVarChar, 255).Value = user.TVTKeyRoomListG;
                    cmd.Parameters.Add("@Param1", SqlDbType.NVarChar, 4000).Value = user.Param1;
                    cmd.Parameters.Add("@Param2", SqlDbType.NVarChar, 4000).Value = user.Param2;
                    cmd.Parameters.Add("@Param3", SqlDbType.NVarChar, 4000).Value = user.Param3;
                    cmd.Parameters.Add("@Param4", SqlDbType.NVarChar, 4000).Value = user.Param4;
                    cmd.Parameters.Add("@Param5", SqlDbType.NVarChar, 4000).Value = user.Param5;
                    // The connection is attached only here, after the command text and parameters
                    // are complete.
                    cmd.Connection = cnn;
                    cmd.ExecuteNonQuery();
                    // The same command and connection are reused, so @@Identity returns the key
                    // generated by the insert just executed on this connection.
                    sequ = "Select @@Identity";
                    cmd.CommandText = sequ;
                    // The scalar comes back as a numeric object and is converted to int before it
                    // is stored on the element, so callers and BatimentAddAllCE see the new key.
                    user.idBElt = Convert.ToInt32(cmd.ExecuteScalar());
                    cmd.Dispose();

                    // Reaching this line means both commands ran without an exception.
                    ok = true;
                }
            }
            catch (Exception e)
            {
                // The message is kept for the caller. ok stays false, so the buildings are
                // skipped.
                this.error = e.Message;
            }
            finally
            {
                // Runs whether or not an exception occurred. A connection whose Open failed is
                // only disposed, because its state is not Open.
                if (cnn != null)
                {
                    if (cnn.State == ConnectionState.Open) cnn.Close();
                    cnn.Dispose();
                }
            }

            // Timing is logged only when tracing is switched on. It covers the whole SQL section,
            // including connection open and close.
            if (TVT.traceDuration)
            {
                // Both ends are masked the same way, so a start of 1000 and an end of 1250 log
                // 250ms.
                int elapsed = (Environment.TickCount & Int32.MaxValue) - StartTickCount;
                TVT.AjouteDebug("TVTDashboardAdd: duration of SQL: " + elapsed + "ms");
            }
            if (ok)
            {
                // Buildings are written only after the connection above is closed, and only when
                // the list is non-null and non-empty. BatimentAddAllCE therefore receives the
                // element with idBElt already set.
                if (user.Batiments != null && user.Batiments.Count > 0)
                {
                    BatimentAddAllCE(user);
                }
            }
        }


        //--------------------------------------------------------------------------------
        //-- TVTLicenceItemsGetListCE
        //--------------------------------------------------------------------------------
        public List<TVTLicenceItem> getTVTLicenceItemListCE(int dashboard)
        {
            // The list is created up front, so the caller always receives a list. It is empty when
            // nothing matched, and it holds only the rows read so far if an error occurred
            // part-way.
            List<TVTLicenceItem> mytvl = new List<TVTLicenceItem>();
            System.Data.SqlServerCe.SqlCeConnection cnn = null;
            int StartTickCount = Environment.TickCount & Int32.MaxValue;
            // Logs the requested level before any database work, so the call appears in the debug
            // log even if opening fails.
            TVT.AjouteDebug("getTVTLicenceItemListCE:" + dashboard);
            try
            {
                // Reading uses the separate read connection string, unlike the write methods in
                // this class.
                cnn = new System.Data.SqlServerCe.SqlCeConnection(myConnectionStringRead);
                if (cnn != null)
                {
                    cnn.Open();
                    // The dashboard argument is matched against the level column. The same level
                    // value groups items for TVTLicenceItemDeleteAllCE.
                    string sequ = "SELECT * FROM Licences WHERE ((Licences.level)=" + dashboard + ");";

                    // The using blocks dispose the command and the reader even when a read throws.
                    // The connection is closed separately in finally.
                    using (System.Data.SqlServerCe.SqlCeCommand cmd = new System.Data.SqlServerCe.SqlCeCommand(sequ))
                    {
                        cmd.Connection = cnn;
                        using (System.Data.SqlServerCe.SqlCeDataReader dr = cmd.ExecuteReader())
                        {
                            while (dr.Read())
                            {
                                // Columns are read by position, so this mapping relies on SELECT *
                                // returning compteur, level, name, Param1, Param2 and Param3 as
                                // ordinals 0 to 5. A NULL column leaves the field at its default.
                                TVTLicenceItem rec = new TVTLicenceItem();
                                //compteur = drtab(0)
                                if (!dr.IsDBNull(0)) rec.compteur = dr.GetInt32(0);
                                //level = drtab(1)
                                if (!dr.IsDBNull(1)) rec.level = dr.GetInt32(1);
                                //name = drtab(2)
                                if (!dr.IsDBNull(2)) rec.name = dr.GetString(2);
                                //Param1 = drtab(3)
                                if (!dr.IsDBNull(3)) rec.Param1 = dr.GetString(3);
                                //Param2 = drtab(4)
                                if (!dr.IsDBNull(4)) rec.Param2 = dr.GetString(4);
                                //Param3 = drtab(5)
                                if (!dr.IsDBNull(5)) rec.Param3 = dr.GetString(5);
                                // Called once per record, after all six fields are loaded and
                                // before the record is added to the list.
                                rec.putArgument();
                                //-------------------------------------------------
                                mytvl.Add(rec);

                            }
                            // Only rows read before this point are in the list. An exception
                            // during Read jumps to the catch with the partial list kept.
                            dr.Close();
                            //---------------------------
                            //fermer le data reader
                            dr.Dispose();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Stores and logs the message. The method still returns the list as it stands
                // rather than null.
                this.error = e.Message;
                TVT.AjouteDebug("getTVTLicenceList: error:" + error);
            }
            finally
            {
                if (cnn != null)
                {
                    if (cnn.State == ConnectionState.Open) cnn.Close();
                    cnn.Dispose();
                }
            }
            // Logged after the connection is released, so the figure includes opening and closing
            // it.
            if (TVT.traceDuration)
            {
                int elapsed = (Environment.TickCount & Int32.MaxValue) - StartTickCount;
                TVT.AjouteDebug("getTVTLicenceList: duration of SQL: " + elapsed + "ms");
            }
            // A caller cannot tell an empty result from a failed query by the list alone. The
            // error field tells them apart.
            return mytvl;
        }

        //--------------------------------------------------------------------------------
        //-- TVTLicenceItemsUpdateCE
        //--------------------------------------------------------------------------------
        public void TVTLicenceItemsUpdateCE(TVTLicenceItem user)
        {
            // Rewrites name and Param1 to Param3 of the Licences row whose Compteur equals
            // user.compteur. level is never changed here.
            System.Data.SqlServerCe.SqlCeConnection cnn = null;
            int StartTickCount = Environment.TickCount & Int32.MaxValue;
            try
            {
                cnn = new System.Data.SqlServerCe.SqlCeConnection(myConnectionString);
                if (cnn != null)
                {
                    cnn.Open();

                    // The four ? markers are filled in the order the parameters are added below:
                    // name, then Param1, Param2 and Param3.
                    string sequ = "UPDATE Licences SET Licences.[name]=?";
                    sequ += ",Licences.[Param1]=?";
                    sequ += ",Licences.[Param2]=?";
                    sequ += ",Licences.[Param3]=?";

                    //---------------------------------
                    sequ += " WHERE ((Licences.Compteur)=" + user.compteur + ");";

                    // The logged text shows the ? markers, not the values bound to them.
                    TVT.AjouteDebug("TVTLicenceItemUpdate:" + sequ);
                    System.Data.SqlServerCe.SqlCeCommand cmd = new System.Data.SqlServerCe.SqlCeCommand(sequ);

                    // Adding these out of order would put values into the wrong columns, because
                    // the markers are matched by position.
                    cmd.Parameters.Add("@name", SqlDbType.NVarChar, 255).Value = user.name;
                    cmd.Parameters.Add("@Param1", SqlDbType.NVarChar, 4000).Value = user.Param1;
                    cmd.Parameters.Add("@Param2", SqlDbType.NVarChar, 4000).Value = user.Param2;
                    cmd.Parameters.Add("@Param3", SqlDbType.NVarChar, 4000).Value = user.Param3;
                    cmd.Connection = cnn;
                    // When no row has this Compteur, for example an item never inserted with
                    // compteur still 0, the update affects nothing and raises no error.
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();
                }
            }
            catch (Exception e)
            {
                // The update is a single statement, so on failure the row is either fully
                // rewritten or left unchanged.
                this.error = e.Message;
                TVT.AjouteDebug("TVTLicenceUpdate: error:" + error);
            }
            finally
            {
                if (cnn != null)
                {
                    if (cnn.State == ConnectionState.Open) cnn.Close();
                    cnn.Dispose();
                }
            }
            // Logged under the same label as TVTLicenceItemsUpdateAllCE, so the two are not
            // distinguishable in the trace.
            if (TVT.traceDuration)
            {
                int elapsed = (Environment.TickCount & Int32.MaxValue) - StartTickCount;
                TVT.AjouteDebug("TVTLicenceUpdate: duration of SQL: " + elapsed + "ms");
            }
        }

        /// <summary>
        /// Saves a licence's items over one connection: each entry in ldi is inserted when its
        /// compteur is 0 and updated otherwise, then each entry in ldiD is deleted by compteur. It
        /// returns true only if at least one insert ran. A call that only updates or deletes
        /// returns false even when it succeeds, and the error field shows whether anything failed.
        /// </summary>
        public bool TVTLicenceItemsUpdateAllCE(TVTLicence dashboard)
        {
            System.Data.SqlServerCe.SqlCeConnection cnn = null;
            int StartTickCount = Environment.TickCount & Int32.MaxValue;
            bool ok = false;
            try
            {
                cnn = new System.Data.SqlServerCe.SqlCeConnection(myConnectionString);
                if (cnn != null)
                {
                    // Everything below shares this single connection. An exception stops the loop,
                    // leaves the statements already executed in place and skips the remaining
                    // items and all deletes.
                    cnn.Open();
                    //---------------------------------
                    //
                    //-- rajouter des Licences
                    //
                    if (dashboard.ldi != null && dashboard.ldi.Count > 0)
                    {
                        // With ldi holding a new item (compteur 0) and an item with compteur 7,
                        // and ldiD holding compteur 3, the method inserts the first, updates row
                        // 7, deletes row 3 and returns true.
                        int k = 0;
                        while (k < dashboard.ldi.Count)
                        {
                            TVTLicenceItem rec = dashboard.ldi[k];
                            // compteur 0 marks an item that has no row yet. Any other value is
                            // treated as an existing row's key.
                            if (rec.compteur == 0)
                            {
                                // The level goes in as a quoted literal. The four ? markers take
                                // name and Param1 to Param3 in the order they are added next.
                                string sequ = "INSERT INTO Licences([level],[name],[Param1],[Param2],[Param3]) VALUES (";
                                sequ += "'" + rec.level + "',";
                                sequ += "?,";
                                sequ += "?,";
                                sequ += "?,";
                                sequ += "?);";
                                System.Data.SqlServerCe.SqlCeCommand cmd = new System.Data.SqlServerCe.SqlCeCommand(sequ);
                                cmd.Parameters.Add("@name", SqlDbType.NVarChar, 255).Value = rec.name;
                                cmd.Parameters.Add("@Param1", SqlDbType.NVarChar, 4000).Value = rec.Param1;
                                cmd.Parameters.Add("@Param2", SqlDbType.NVarChar, 4000).Value = rec.Param2;
                                cmd.Parameters.Add("@Param3", SqlDbType.NVarChar, 4000).Value = rec.Param3;
                                cmd.Connection = cnn;
                                cmd.ExecuteNonQuery();
                                sequ = "Select @@Identity";
                                cmd.CommandText = sequ;
                                // The new key is written back onto the item in ldi, so a later
                                // save of the same object updates this row instead of inserting it
                                // again.
                                rec.compteur = Convert.ToInt32(cmd.ExecuteScalar());
                                cmd.Dispose();
                                // Set only on the insert path. This is why the return value
                                // reports inserts alone.
                                ok = true;
                            }
                            else
                            {
                                // Same statement as TVTLicenceItemsUpdateCE. The item keeps its
                                // compteur, and its level column is not touched.
                                string sequ = "UPDATE Licences SET Licences.[name]=?";
                                sequ += ",Licences.[Param1]=?";
                                sequ += ",Licences.[Param2]=?";
                                sequ += ",Licences.[Param3]=?";

                                //---------------------------------
                                sequ += " WHERE ((Licences.Compteur)=" + rec.compteur + ");";

                                TVT.AjouteDebug("TVTLicenceItemUpdate:" + sequ);
                                System.Data.SqlServerCe.SqlCeCommand cmd = new System.Data.SqlServerCe.SqlCeCommand(sequ);

                                cmd.Parameters.Add("@name", SqlDbType.NVarChar, 255).Value = rec.name;
                                cmd.Parameters.Add("@Param1", SqlDbType.NVarChar, 4000).Value = rec.Param1;
                                cmd.Parameters.Add("@Param2", SqlDbType.NVarChar, 4000).Value = rec.Param2;
                                cmd.Parameters.Add("@Param3", SqlDbType.NVarChar, 4000).Value = rec.Param3;
                                cmd.Connection = cnn;
                                cmd.ExecuteNonQuery();
                                cmd.Dispose();
                            }
                            // Manual index loop over ldi. Items are processed in list order.
                            k++;
                        }
                    }
                    //
                    //-- delete licences
                    //
                    if (dashboard.ldiD != null && dashboard.ldiD.Count > 0)
                    {
                        int j = 0;
                        while (j < dashboard.ldiD.Count)
                        {
                            TVTLicenceItem rec = dashboard.ldiD[j];
                            // Only compteur is used from each entry. An entry with compteur 0 or
                            // an unknown key deletes no rows.
                            string sequ = "DELETE FROM Licences WHERE (((Licences.compteur)=" + rec.compteur + "));";
                            System.Data.SqlServerCe.SqlCeCommand cmd = new System.Data.SqlServerCe.SqlCeCommand(sequ);
                            cmd.Connection = cnn;
                            cmd.ExecuteNonQuery();
                            cmd.Dispose();
                            j++;
                        }
                    }

                }
            }
            catch (Exception e)
            {
                // ok keeps whatever value it had when the exception hit, so it can be true even
                // though later statements did not run.
                this.error = e.Message;
                TVT.AjouteDebug("TVTLicenceItemsUpdateAllCE: error:" + error);
            }
            finally
            {
                if (cnn != null)
                {
                    if (cnn.State == ConnectionState.Open) cnn.Close();
                    cnn.Dispose();
                }
            }
            if (TVT.traceDuration)
            {
                int elapsed = (Environment.TickCount & Int32.MaxValue) - StartTickCount;
                TVT.AjouteDebug("TVTLicenceUpdate: duration of SQL: " + elapsed + "ms");
            }
            // True means at least one insert happened, not that every statement succeeded.
            return ok;
        }
        //--------------------------------------------------------------------------------
        //-- TVTLicenceItemDelete
        //--------------------------------------------------------------------------------
        public void TVTLicenceItemDeleteCE(int id)
        {
            // Deletes the single Licences row whose compteur equals id. An id with no row deletes
            // nothing and is not reported.
            System.Data.SqlServerCe.SqlCeConnection cnn = null;
            int StartTickCount = Environment.TickCount & Int32.MaxValue;
            try
            {
                cnn = new System.Data.SqlServerCe.SqlCeConnection(myConnectionString);
                if (cnn != null)
                {
                    cnn.Open();

                    string sequ = "DELETE FROM Licences WHERE (((Licences.compteur)=" + id + "));";
                    System.Data.SqlServerCe.SqlCeCommand cmd = new System.Data.SqlServerCe.SqlCeCommand(sequ);
                    cmd.Connection = cnn;
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();
                }
            }
            catch (Exception e)
            {
                // Unlike the update methods, the failure is only stored and not written to the
                // debug log.
                this.error = e.Message;
            }
            finally
            {
                if (cnn != null)
                {
                    if (cnn.State == ConnectionState.Open) cnn.Close();
                    cnn.Dispose();
                }
            }
            if (TVT.traceDuration)
            {
                int elapsed = (Environment.TickCount & Int32.MaxValue) - StartTickCount;
                TVT.AjouteDebug("TVTLicenceDelete: duration of SQL: " + elapsed + "ms");
            }
        }

        public void TVTLicenceItemClearCE()
        {
            // Removes every row of Licences regardless of level, in one statement.
            System.Data.SqlServerCe.SqlCeConnection cnn = null;
            int StartTickCount = Environment.TickCount & Int32.MaxValue;
            try
            {
                cnn = new System.Data.SqlServerCe.SqlCeConnection(myConnectionString);
                if (cnn != null)
                {
                    cnn.Open();

                    // There is no WHERE clause, so items of all licence levels are removed.
                    // TVTLicenceItemDeleteAllCE is the level-scoped form.
                    string sequ = "DELETE FROM Licences;";
                    System.Data.SqlServerCe.SqlCeCommand cmd = new System.Data.SqlServerCe.SqlCeCommand(sequ);
                    cmd.Connection = cnn;
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();
                }
            }
            catch (Exception e)
            {
                this.error = e.Message;
            }
            finally
            {
                if (cnn != null)
                {
                    if (cnn.State == ConnectionState.Open) cnn.Close();
                    cnn.Dispose();
                }
            }
            if (TVT.traceDuration)
            {
                int elapsed = (Environment.TickCount & Int32.MaxValue) - StartTickCount;
                TVT.AjouteDebug("TVTLicenceItemClearCE: duration of SQL: " + elapsed + "ms");
            }
        }
        public void TVTLicenceItemDeleteAllCE(TVTLicence dashboard)
        {
            // Deletes all Licences rows whose level equals dashboard.level, the same group that
            // getTVTLicenceItemListCE returns for that number. Items in the dashboard object keep
            // their compteur values afterwards.
            System.Data.SqlServerCe.SqlCeConnection cnn = null;
            int StartTickCount = Environment.TickCount & Int32.MaxValue;
            try
            {
                cnn = new System.Data.SqlServerCe.SqlCeConnection(myConnectionString);
                if (cnn != null)
                {
                    cnn.Open();

                    // Only dashboard.level is read. The object's item lists do not affect which
                    // rows go.
                    string sequ = "DELETE FROM Licences WHERE (((Licences.level)=" + dashboard.level + "));";
                    System.Data.SqlServerCe.SqlCeCommand cmd = new System.Data.SqlServerCe.SqlCeCommand(sequ);
                    cmd.Connection = cnn;
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();
                }
            }
            catch (Exception e)
            {
                this.error = e.Message;
            }
            finally
            {
                if (cnn != null)
                {
                    if (cnn.State == ConnectionState.Open) cnn.Close();
                    cnn.Dispose();
                }
            }
            if (TVT.traceDuration)
            {
                int elapsed = (Environment.TickCount & Int32.MaxValue) - StartTickCount;
                TVT.AjouteDebug("TVTLicenceDelete: duration of SQL: " + elapsed + "ms");
            }
        }
        //--------------------------------------------------------------------------------
        //-- TVTLicenceItemAdd
        //--------------------------------------------------------------------------------
        public void TVTLicenceItemAddCE(TVTLicenceItem user)
        {
            // Inserts one licence item and writes the generated key into user.compteur. If the
            // insert fails, compteur keeps its old value and only the error field shows it.
            System.Data.SqlServerCe.SqlCeConnection cnn = null;
            int StartTickCount = Environment.TickCount & Int32.MaxValue;
            try
            {
                cnn = new System.Data.SqlServerCe.SqlCeConnection(myConnectionString);
                if (cnn != null)
                {
                    cnn.Open();
                    // The level is a quoted literal. name and Param1 to Param3 fill the four ?
                    // markers in the order the parameters are added.
                    string sequ = "INSERT INTO Licences([level],[name],[Param1],[Param2],[Param3]) VALUES (";
                    sequ += "'" + user.level + "',";
                    sequ += "?,";
                    sequ += "?,";
                    sequ += "?,";
                    sequ += "?);";
                    System.Data.SqlServerCe.SqlCeCommand cmd = new System.Data.SqlServerCe.SqlCeCommand(sequ);
                    cmd.Parameters.Add("@name", SqlDbType.NVarChar, 255).Value = user.name;
                    cmd.Parameters.Add("@Param1", SqlDbType.NVarChar, 4000).Value = user.Param1;
                    cmd.Parameters.Add("@Param2", SqlDbType.NVarChar, 4000).Value = user.Param2;
                    cmd.Parameters.Add("@Param3", SqlDbType.NVarChar, 4000).Value = user.Param3;
                    cmd.Connection = cnn;
                    cmd.ExecuteNonQuery();
                    // Reusing the command on the same open connection makes @@Identity return this
                    // insert's key.
                    sequ = "Select @@Identity";
                    cmd.CommandText = sequ;
                    user.compteur = Convert.ToInt32(cmd.ExecuteScalar());
                    cmd.Dispose();
                }
            }
            catch (Exception e)
            {
                this.error = e.Message;
            }
            finally
            {
                if (cnn != null)
                {
                    if (cnn.State == ConnectionState.Open) cnn.Close();
                    cnn.Dispose();
                }
            }
            if (TVT.traceDuration)
            {
                int elapsed = (Environment.TickCount & Int32.MaxValue) - StartTickCount;
                TVT.AjouteDebug("TVTLicenceAdd: duration of SQL: " + elapsed + "ms");
            }
        }

        public void TVTLicenceItemAddAllCE(TVTLicence dashboard)
        {
            // Inserts every item in dashboard.ldi as a new row over one connection, whatever its
            // current compteur. Each item's compteur is overwritten with its new key. A null ldi
            // throws inside the try, and the exception message ends up in the error field.
            System.Data.SqlServerCe.SqlCeConnection cnn = null;
            int StartTickCount = Environment.TickCount & Int32.MaxValue;
            try
            {
                cnn = new System.Data.SqlServerCe.SqlCeConnection(myConnectionString);
                if (cnn != null)
                {
                    cnn.Open();
                    //
                    //---------------------------
                    for (int i = 0; i < dashboard.ldi.Count; i++)
                    {
                        TVTLicenceItem rec = dashboard.ldi[i];
                        string sequ = "INSERT INTO Licences([level],[name],[Param1],[Param2],[Param3]) VALUES (";
                        sequ += "'" + rec.level + "',";
                        sequ += "?,";
                        sequ += "?,";
                        sequ += "?,";
                        sequ += "?);";
                        System.Data.SqlServerCe.SqlCeCommand cmd = new System.Data.SqlServerCe.SqlCeCommand(sequ);
                        cmd.Parameters.Add("@name", SqlDbType.NVarChar, 255).Value = rec.name;
                        cmd.Parameters.Add("@Param1", SqlDbType.NVarChar, 4000).Value = rec.Param1;
                        cmd.Parameters.Add("@Param2", SqlDbType.NVarChar, 4000).Value = rec.Param2;
                        cmd.Parameters.Add("@Param3", SqlDbType.NVarChar, 4000).Value = rec.Param3;
                        cmd.Connection = cnn;
                        cmd.ExecuteNonQuery();
                        sequ = "Select @@Identity";
                        cmd.CommandText = sequ;
                        // Each item receives the key of its own insert, because the identity is
                        // read immediately after that insert on the same connection.
                        rec.compteur = Convert.ToInt32(cmd.ExecuteScalar());
                        cmd.Dispose();
                    }
                }
            }
            catch (Exception e)
            {
                this.error = e.Message;
            }
            finally
            {
                if (cnn != null)
                {
                    if (cnn.State == ConnectionState.Open) cnn.Close();
                    cnn.Dispose();
                }
            }
            if (TVT.traceDuration)
            {
                int elapsed = (Environment.TickCount & Int32.MaxValue) - StartTickCount;
                TVT.AjouteDebug("TVTLicenceAdd: duration of SQL: " + elapsed + "ms");
            }
        }

        //--------------------------------------------------------------------------------
        //-- TVTMessageItemsGetListCE
        //--------------------------------------------------------------------------------
        public List<TVTMessageItem> getTVTMessageItemListCE(int dashboard)
        {
            // Returns the message items stored for the given dashboard, newest first. The list is
            // empty when nothing matched and partial if an error occurred during reading.
            List<TVTMessageItem> mytvl = new List<TVTMessageItem>();
            System.Data.SqlServerCe.SqlCeConnection cnn = null;
            int StartTickCount = Environment.TickCount & Int32.MaxValue;
            TVT.AjouteDebug("getTVTMessageItemListCE:" + dashboard);
            try
            {
                // Uses the read connection string, like getTVTLicenceItemListCE.
                cnn = new System.Data.SqlServerCe.SqlCeConnection(myConnectionStringRead);
                if (cnn != null)
                {
                    cnn.Open();
                    // ORDER BY dt DESC puts the most recent dt first. Rows with equal dt come back
                    // in no guaranteed order.
                    string sequ = "SELECT * FROM MMessageItems WHERE ((MMessageItems.dashboard)=" + dashboard + ") ORDER BY MMessageItems.dt DESC;";
                    using (System.Data.SqlServerCe.SqlCeCommand cmd = new System.Data.SqlServerCe.SqlCeCommand(sequ))
                    {
                        cmd.Connection = cnn;
                        using (System.Data.SqlServerCe.SqlCeDataReader dr = cmd.ExecuteReader())
                        {
                            while (dr.Read())
                            {
                                // Columns are read by ordinal 0 to 11: compteur, dashboard, type,
                                // mid, order, name, Param1 to Param5 and dt. The table's column
                                // order must match this sequence. A NULL leaves the field at its
                                // default.
                                TVTMessageItem rec = new TVTMessageItem();
                                //compteur = drtab(0)
                                if (!dr.IsDBNull(0)) rec.compteur = dr.GetInt32(0);
                                //dashboard = drtab(1)
                                if (!dr.IsDBNull(1)) rec.dashboard = dr.GetInt32(1);
                                //type = drtab(2)
                                if (!dr.IsDBNull(2)) rec.type = dr.GetInt32(2);
                                //mid = drtab(3)
                                if (!dr.IsDBNull(3)) rec.mid = dr.GetInt32(3);
                                //order = drtab(4)
                                if (!dr.IsDBNull(4)) rec.order = dr.GetInt32(4);
                                //name = drtab(5)
                                if (!dr.IsDBNull(5)) rec.name = dr.GetString(5);
                                //Param1 = drtab(6)
                                if (!dr.IsDBNull(6)) rec.Param1 = dr.GetString(6);
                                //Param2 = drtab(7)
                                if (!dr.IsDBNull(7)) rec.Param2 = dr.GetString(7);
                                //Param3 = drtab(8)
                                if (!dr.IsDBNull(8)) rec.Param3 = dr.GetString(8);
                                //Param4 = drtab(9)
                                if (!dr.IsDBNull(9)) rec.Param4 = dr.GetString(9);
                                //Param5 = drtab(10)
                                if (!dr.IsDBNull(10)) rec.Param5 = dr.GetString(10);
                                //dt = drtab(11)
                                if (!dr.IsDBNull(11)) rec.dt = dr.GetDateTime(11);
                                //-------------------------------------------------
                                mytvl.Add(rec);

                            }
                            // The reader is closed before the connection. The finally below then
                            // releases the connection.
                            dr.Close();
                            //---------------------------
                            //fermer le data reader
                            dr.Dispose();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The message is kept and logged. The items read before the failure are still
                // returned.
                this.error = e.Message;
                TVT.AjouteDebug("getTVTMessageList: error:" + error);
            }
            finally
            {
                if (cnn != null)
                {
                    if (cnn.State == ConnectionState.Open) cnn.Close();
                    cnn.Dispose();
                }
            }
            // Logged under its own label, so list timings can be told apart from update timings.
            if (TVT.traceDuration)
            {
                int elapsed = (Environment.TickCount & Int32.MaxValue) - StartTickCount;
                TVT.AjouteDebug("getTVTMessageList: duration of SQL: " + elapsed + "ms");
            }
            return mytvl;
        }

        //--------------------------------------------------------------------------------
        //-- TVTMessageItemsUpdateCE
        //--------------------------------------------------------------------------------
        public void TVTMessageItemsUpdateCE(TVTMessageItem user)
        {
            // Rewrites every stored field of the MMessageItems row whose Compteur equals
            // user.compteur, except its dashboard. A compteur matching no row changes nothing and
            // raises no error.
            System.Data.SqlServerCe.SqlCeConnection cnn = null;
            int StartTickCount = Environment.TickCount & Int32.MaxValue;
            try
            {
                cnn = new System.Data.SqlServerCe.SqlCeConnection(myConnectionString);
                if (cnn != null)
                {
                    cnn.Open();
                    // dt is formatted to minute precision, so a time of 10:15:42 is stored as
                    // 10:15. A later read returns the seconds as zero.
                    string xdt = user.dt.ToString("yyyy-MM-dd HH:mm");
                    string sequ = "UPDATE MMessageItems SET MMessageItems.[name]=?";
                    // type, mid and order are written as quoted literals into the columns type1,
                    // mid and order1. Only name and the five Param fields go through ? markers.
                    sequ += ",MMessageItems.[type1]='" + user.type + "'";
                    sequ += ",MMessageItems.[mid]='" + user.mid + "'";
                    sequ += ",MMessageItems.[order1]='" + user.order + "'";

                    // The six ? markers in this statement are name, then Param1 to Param5. The
                    // parameters below must be added in exactly that order.
                    sequ += ",MMessageItems.[Param1]=?";
                    sequ += ",MMessageItems.[Param2]=?";
                    sequ += ",MMessageItems.[Param3]=?";
                    sequ += ",MMessageItems.[Param4]=?";
                    sequ += ",MMessageItems.[Param5]=?";
                    // The formatted dt is embedded as a quoted literal after the Param markers. It
                    // is not one of the bound parameters.
                    sequ = sequ + ",MMessageItems.[dt]='" + xdt + "'";
                    //---------------------------------
                    sequ += " WHERE ((MMessageItems.Compteur)=" + user.compteur + ");";

                    // The logged statement shows the literal values and the dt, but ? in place of
                    // name and the Param fields.
                    TVT.AjouteDebug("TVTMessageItemUpdate:" + sequ);

                    System.Data.SqlServerCe.SqlCeCommand cmd = new System.Data.SqlServerCe.SqlCeCommand(sequ);
                    // name is sized 255 and the Param fields 4000, matching the limits used for
                    // licence items.
                    cmd.Parameters.Add("@name", SqlDbType.NVarChar, 255).Value = user.name;
                    cmd.Parameters.Add("@Param1", SqlDbType.NVarChar, 4000).Value = user.Param1;
                    cmd.Parameters.Add("@Param2", SqlDbType.NVarChar, 4000).Value = user.Param2;
                    cmd.Parameters.Add("@Param3", SqlDbType.NVarChar, 4000).Value = user.Param3;
                    cmd.Parameters.Add("@Param4", SqlDbType.NVarChar, 4000).Value = user.Param4;
                    cmd.Parameters.Add("@Param5", SqlDbType.NVarChar, 4000).Value = user.Param5;
                    cmd.Connection = cnn;
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();
                }
            }
            catch (Exception e)
            {
                // Stores the message and writes it to the debug log. Any failure leaves the row
                // unchanged, because the update is a single statement.
                this.error = e.Message;
                TVT.AjouteDebug("TVTMessageUpdate: error:" + error);
            }
            finally
            {
                if (cnn != null)
                {
                    if (cnn.State == ConnectionState.Open) cnn.Close();
                    cnn.Dispose();
                }
            }
            // Timing covers open, update and close, and is logged after the connection is
            // released.
            if (TVT.traceDuration)
            {
                int elapsed = (Environment.TickCount & Int32.MaxValue) - StartTickCount;
                TVT.AjouteDebug("TVTMessageUpdate: duration of SQL: " + elapsed + "ms");
            }
        }
    }
}

/*
 * Reads and writes SQL Server Compact tables holding media rows, per-media count records (Besat
 * and BesatLogs), computers by level and the main options, with each data method opening its own
 * connection from myConnectionString and closing and disposing it in a finally block. Errors are
 * caught and handed back as text through the ref errorT argument instead of being thrown. Most
 * data methods return at once unless the field ok equals 1, and chargeOptionsCE sets it to 1 after
 * it reads a mainOptions row. The schema helpers instead work on a connection supplied by the
 * caller: createTableCE makes a table holding only an identity key, and createFieldCE then adds
 * each column only if it is absent.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using QuaviZo.sources;
using System.Collections.Generic;

namespace everyWhereDatabase
{
    public partial class TVToolsEveryWhereDatabase
    {
        #region public functions


		// MEDIAS

		public bool saveMediasICE(TVToolsResponseMediasIEVW computer, ref string errorT)
		{
			// Updates the MediasI row whose compteur matches. idTVT, Title, filename, maxCount and
			// param1 to param4 are always overwritten. startD and endD are written only when they
			// are non-null, so a null date leaves the stored value alone.
			SqlCeConnection myConnection = null;
			bool okl = false;

			// Returns false without touching errorT when ok is not 1.
			if (ok != 1) return okl;
			try
			{
				myConnection = new SqlCeConnection(myConnectionString);
				if (myConnection != null)
				{
					myConnection.Open();

					// The ? markers are positional, so the Parameters.Add calls below must stay in
					// the same order as the markers: Title, filename, then param1 to param4.
					string xsql = "UPDATE MediasI SET [idTVT]=" + computer.idTVT + ",[Title]=?,[filename]=?";
					if (computer.startD != null)
					{
						DateTime usedDateTime = (DateTime)computer.startD;
						// Dates go into the SQL text as literals in year-month-day
						// hour:minute:second form, keeping seconds; metBesatLogsCE drops the
						// seconds.
						var stringD = usedDateTime.ToString("yyyy-MM-dd HH:mm:ss");
						xsql += ",[startD]='" + stringD + "'";
					}
					if (computer.endD != null)
					{
						DateTime endDateTime = (DateTime)computer.endD;
						var stringD = endDateTime.ToString("yyyy-MM-dd HH:mm:ss");
						xsql += ",[endD]='" + stringD + "'";
					}
					// maxCount is written as a quoted literal, while idTVT and compteur are
					// spliced in unquoted.
					xsql += ",[maxCount]='" + computer.maxCount + "',[param1]=?,[param2]=?,[param3]=?,[param4]=?";
					xsql += " WHERE (([compteur])=" + computer.compteur + ");";

					var sqlCommand = new SqlCeCommand(xsql);
					// A null or empty value is sent as an empty string with a fixed size of 255.
					if (computer.Title == null || computer.Title == "")
						sqlCommand.Parameters.Add("@Title", SqlDbType.NVarChar, 255).Value = "";
					else
					{
						// The declared size is (length + 1) * 2, which is always larger than the
						// text. For example, a 10-character title gets size 22.
						int ll = computer.Title.Length;
						ll += 1;
						sqlCommand.Parameters.Add("@Title", SqlDbType.NVarChar, ll * 2).Value = computer.Title;
					}

					if (computer.filename == null || computer.filename == "")
						sqlCommand.Parameters.Add("@filename", SqlDbType.NVarChar, 255).Value = "";
					else
					{
						int ll = computer.filename.Length;
						ll += 1;
						sqlCommand.Parameters.Add("@filename", SqlDbType.NVarChar, ll * 2).Value = computer.filename;
					}

					if (computer.param1 == null || computer.param1 == "")
						sqlCommand.Parameters.Add("@param1", SqlDbType.NVarChar, 255).Value = "";
					else
					{
						int ll = computer.param1.Length;
						ll += 1;
						sqlCommand.Parameters.Add("@param1", SqlDbType.NVarChar, ll * 2).Value = computer.param1;
					}

					if (computer.param2 == null || computer.param2 == "")
						sqlCommand.Parameters.Add("@param2", SqlDbType.NVarChar, 255).Value = "";
					else
					{
						int ll = computer.param2.Length;
						ll += 1;
						sqlCommand.Parameters.Add("@param2", SqlDbType.NVarChar, ll * 2).Value = computer.param2;
					}

					if (computer.param3 == null || computer.param3 == "")
						sqlCommand.Parameters.Add("@param3", SqlDbType.NVarChar, 255).Value = "";
					else
					{
						int ll = computer.param3.Length;
						ll += 1;
						sqlCommand.Parameters.Add("@param3", SqlDbType.NVarChar, ll * 2).Value = computer.param3;
					}

					if (computer.param4 == null || computer.param4 == "")
						sqlCommand.Parameters.Add("@param4", SqlDbType.NVarChar, 255).Value = "";
					else
					{
						int ll = computer.param4.Length;
						ll += 1;
						sqlCommand.Parameters.Add("@param4", SqlDbType.NVarChar, ll * 2).Value = computer.param4;
					}

					sqlCommand.Connection = myConnection;
					sqlCommand.ExecuteNonQuery();
					sqlCommand.Dispose();
					// Becomes true once ExecuteNonQuery returns, even when no row matched
					// compteur.
					okl = true;
				}
			}
			catch (Exception ex)
			{
				errorT = ex.Message;
			}
			finally
			{
				// Runs after both success and failure, so the connection never outlives the call.
				if (myConnection != null)
				{
					if (myConnection.State == ConnectionState.Open)
						myConnection.Close();
					myConnection.Dispose();
				}
			}
			return okl;
		}



		// BESATS

		public List<TVToolsResponseSubMediasIEVW> chercheBesatLogsCE(int idME, int idSEI, ref string errorT)
		{
			// Lists BesatLogs rows. idME and idSEI both 0 returns every row, and idSEI 0 alone
			// filters on idMEI only. With idSEI set, both columns are filtered, so idME 0 with
			// idSEI 5 matches only rows whose idMEI is 0.
			SqlCeConnection myConnection = null;
			// Returns null when ok is not 1. After a query failure, the list built so far is
			// returned with errorT set.
			if (ok != 1) return null;
			List<TVToolsResponseSubMediasIEVW> res = new List<TVToolsResponseSubMediasIEVW>();
			try
			{
				myConnection = new SqlCeConnection(myConnectionString);
				if (myConnection != null)
				{
					myConnection.Open();

					string sSQL = "";
                    if (idME == 0 && idSEI== 0)
                    {
						sSQL = "SELECT * FROM BesatLogs;";
					}
					else
					{
						if(idSEI == 0)
                        {
							sSQL = "SELECT * FROM BesatLogs WHERE ((BesatLogs.idMEI)=" + idME + ");";
                        }
                        else
                        {
							sSQL = "SELECT * FROM BesatLogs WHERE (((BesatLogs.idMEI)=" + idME + ") AND ((BesatLogs.idSEI)=" + idSEI + "));";
						}
					}
					var myCommand = new SqlCeCommand(sSQL);

					myCommand.Connection = myConnection;
					SqlCeDataReader dr = myCommand.ExecuteReader();

					while (dr.Read())
					{
						TVToolsResponseSubMediasIEVW o = new TVToolsResponseSubMediasIEVW();
						// Columns are read by position 0 to 4, so this depends on the table's
						// column order. A null column leaves that property at its default.
						if (!dr.IsDBNull(0)) o.compteur = dr.GetInt32(0);
						if (!dr.IsDBNull(1)) o.idMediasI = dr.GetInt32(1);
						if (!dr.IsDBNull(2)) o.idComputer = dr.GetInt32(2);
						if (!dr.IsDBNull(3)) o.startD = dr.GetDateTime(3);
						if (!dr.IsDBNull(4)) o.maxCount = dr.GetInt32(4);
						res.Add(o);
					}
					dr.Close();
					dr.Dispose();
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
						myConnection.Close();
					myConnection.Dispose();
				}
			}
			return res;
		}
		public void metBesatLogsCE(int idME, int idSEI, DateTime dt, int mode, ref string errorT)
        {
            // Appends one log row and returns nothing; a failure shows up only in errorT.
            SqlCeConnection myConnection = null;
            if (ok != 1) return;
            try
            {
                myConnection = new SqlCeConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();

                    string sSQL = "INSERT INTO BesatLogs([idMEI],[idSEI],[dateDiff],[mode]) VALUES (";
					sSQL += "'" + idME + "',";
					sSQL += "'" + idSEI + "',";
					// The date is stored to the minute, so seconds are dropped.
					string stringD = dt.ToString("yyyy-MM-dd HH:mm");
					sSQL += "'" + stringD + "',";
					sSQL += "'" + mode + "');";

					var sqlCommand = new SqlCeCommand(sSQL);
                    sqlCommand.Connection = myConnection;
                    sqlCommand.ExecuteNonQuery();
                    sqlCommand.Dispose();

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
                        myConnection.Close();
                    myConnection.Dispose();
                }
            }
        }

		// BESATS

		public void metBesatInfosCE(int mode, int idME, int nbreP, int idSEI, int nbreR, ref string errorT)
		{
			// Inserts or updates the Besat counts for the pair of idME and idSEI. A matching row
			// has nbreP and nbreR overwritten, and no match inserts a new row.
			SqlCeConnection myConnection = null;
			if (ok != 1) return;
			try
			{
				myConnection = new SqlCeConnection(myConnectionString);
				if (myConnection != null)
				{
					myConnection.Open();

					string sSQL = "";
					sSQL = "SELECT * FROM Besat WHERE (((Besat.idMEI)=" + idME + ") AND ((Besat.idSEI)=" + idSEI + "));";

					SqlCeCommand myCommand = new SqlCeCommand(sSQL);

					myCommand.Connection = myConnection;
					SqlCeDataReader dr = myCommand.ExecuteReader();

					// Only the first matching row is looked at; any further rows for the same pair
					// are left untouched.
					if (dr.Read())
					{
						int compteur = 0;
						if (!dr.IsDBNull(0)) compteur = dr.GetInt32(0);
						// A null or zero compteur skips the write and reports the text below
						// instead.
						if (compteur != 0)
						{ // modify
							sSQL = "UPDATE Besat SET Besat.[nbreP]='" + nbreP + "', Besat.[nbreR]='" + nbreR + "' WHERE ((Besat.compteur)=" + compteur + ");";
							var sqlCommand = new SqlCeCommand(sSQL);
							sqlCommand.Connection = myConnection;
							sqlCommand.ExecuteNonQuery();
							sqlCommand.Dispose();
						}
						else
						{
							errorT = "metBesatInfosCE: cannot find compteur!";
						}
					}
					else // insertion
					{
						// Values are written as quoted literals in column order idMEI, idSEI,
						// nbreP, nbreR.
						sSQL = "INSERT INTO Besat([idMEI],[idSEI],[nbreP],[nbreR]) VALUES (";
						sSQL += "'" + idME + "',";
						sSQL += "'" + idSEI + "',";
						sSQL += "'" + nbreP + "',";
						sSQL += "'" + nbreR + "');";
						var sqlCommand = new SqlCeCommand(sSQL);
						sqlCommand.Connection = myConnection;
						sqlCommand.ExecuteNonQuery();
						sqlCommand.Dispose();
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
						myConnection.Close();
					myConnection.Dispose();
				}
			}
		}
		public bool chercheBesatInfosCE(int mode, int idME, ref int nbreP, int idSEI, ref int nbreR, ref string errorT)
		{
			// Returns true when a Besat row exists for the pair. nbreP and nbreR are set from it
			// only when they parse as integers.
			SqlCeConnection myConnection = null;
			if (ok != 1) return false;
			bool found = false;
			try
			{
				myConnection = new SqlCeConnection(myConnectionString);
				if (myConnection != null)
				{
					myConnection.Open();

					string sSQL = "";
					sSQL = "SELECT * FROM Besat WHERE (((Besat.idMEI)=" + idME + ") AND ((Besat.idSEI)=" + idSEI + "));";

					var myCommand = new SqlCeCommand(sSQL);

					myCommand.Connection = myConnection;
					SqlCeDataReader dr = myCommand.ExecuteReader();

					if (dr.Read())
					{
						found = true;
						// A database NULL turns into an empty string here. int.Parse("") then
						// throws, and the empty catch leaves the caller's value unchanged, while
						// found stays true.
						string s = dr["nbreP"].ToString();
						try
						{ nbreP = int.Parse(s); }
						catch { }
						s = dr["nbreR"].ToString();
						try
						{ nbreR = int.Parse(s); }
						catch { }
					}
					dr.Close();
					dr.Dispose();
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
						myConnection.Close();
					myConnection.Dispose();
				}
			}
			return found;
		}

        public List<besatResult> chercheBesatInfosFullCE(int idSEI, List<int> ids, ref string errorT)
        {
			// Builds one result per media in two passes. The first pass takes the rows for idSEI,
			// and the second adds rows stored under idSEI 0 for media not already listed.
			SqlCeConnection myConnection = null;
			if (ok != 1) return null;
			List<besatResult> myBr = new List<besatResult>();
			try
			{
				myConnection = new SqlCeConnection(myConnectionString);
				if (myConnection != null)
				{
					myConnection.Open();

					string sSQL = "";
					sSQL = "SELECT * FROM Besat WHERE ((Besat.idSEI)=" + idSEI + ");";

					var myCommand = new SqlCeCommand(sSQL);

					myCommand.Connection = myConnection;
					SqlCeDataReader dr = myCommand.ExecuteReader();

					while (dr.Read())
					{
                        besatResult br = new besatResult();
                        string s = dr["nbreP"].ToString();
						try
						{ br.nbreP = int.Parse(s); }
						catch { }
						s = dr["nbreR"].ToString();
						try
						{ br.nbreR = int.Parse(s); }
						catch { }
						s = dr["idMEI"].ToString();
						try
						{ br.idME = int.Parse(s); }
						catch { }

						bool shouldInsert = false;
						// A null or empty ids list means no filter; otherwise only idME values
						// found in ids are kept.
						if (ids != null && ids.Count > 0)
						{
							for (int i = 0; i < ids.Count; i++)
							{
								if (ids[i] == br.idME)
								{
									shouldInsert = true;
									break;
								}
							}
						}
						else
						{
							shouldInsert = true;
						}
						if (shouldInsert) myBr.Add(br);
					}


					// find special not scheduled items
					sSQL = "SELECT * FROM Besat WHERE ((Besat.idSEI)=0);";

					myCommand = new SqlCeCommand(sSQL);

					myCommand.Connection = myConnection;
					dr = myCommand.ExecuteReader();

					while (dr.Read())
					{
						besatResult br = new besatResult();
						string s = dr["nbreP"].ToString();
						try
						{ br.nbreP = int.Parse(s);
							// For these rows nbreR copies nbreP, and only when nbreP parsed;
							// otherwise both keep their defaults.
							br.nbreR = br.nbreP;
						}
						catch { }
						s = dr["idMEI"].ToString();
						try
						{ br.idME = int.Parse(s); }
						catch { }

						bool shouldInsert = false;
						if (ids != null && ids.Count > 0)
						{
							for (int i = 0; i < ids.Count; i++)
							{
								if (ids[i] == br.idME)
								{
									shouldInsert = true;
									break;
								}
							}
						}
						else
						{
							shouldInsert = true;
						}
						if (shouldInsert)
						{
							// Linear scan so a media already found in the first pass is not added
							// a second time.
							if (myBr.Count > 0)
							{
								for (int i = 0; i < myBr.Count; i++)
								{
									if (myBr[i].idME == br.idME)
									{
										shouldInsert=false;
										break;
									}
								}
							}
							if (shouldInsert) myBr.Add(br);
						}
					}
					dr.Close();
					dr.Dispose();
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
						myConnection.Close();
					myConnection.Dispose();
				}
			}
			return myBr;
        }


        // DEFAULT COMPUTER

        public int chercheDiffuseurForCurrentScheduleLevelCE(int scheduleLevel, ref string name, ref int nbre, ref string errorT)
        {
			// Looks up Computers rows whose Level equals scheduleLevel. It returns the parsed
			// counterID of the first row and sets name from that row's PCName.
			SqlCeConnection myConnection = null;
			// Returns 0 when ok is not 1; 0 is also returned when no row matches.
			if (ok != 1) return 0;
			int res = 0;
			try
			{
				myConnection = new SqlCeConnection(myConnectionString);
				if (myConnection != null)
				{
					myConnection.Open();

					string sSQL = "SELECT * FROM Computers WHERE ((Computers.Level)='" + scheduleLevel + "');";

					var myCommand = new SqlCeCommand(sSQL);

					myCommand.Connection = myConnection;
					SqlCeDataReader dr = myCommand.ExecuteReader();

					bool first = true;
					while (dr.Read())
					{
						if (first)
						{
							first = false;
							// A parse failure records errorT but still reads the name and keeps
							// counting rows.
							try { res = myIntParse(dr["counterID"].ToString()); }
							catch(Exception exe) {
								errorT = "chercheDiffuseurForCurrentScheduleLevelCE: error in Parse " + exe.Message;
							}
							name = dr["PCName"].ToString();
						}
						// nbre is added to, not reset, so a caller passing 0 gets the number of
						// matching rows.
						nbre = nbre + 1;
					}
					dr.Close();
					dr.Dispose();
				}
			}
			catch (Exception ex2)
			{
				errorT = "chercheDiffuseurForCurrentScheduleLevelCE " + ex2.Message;
			}
			finally
			{
				if (myConnection != null && myConnection.State==ConnectionState.Open)
					myConnection.Close();
			}
			return res;
		}

        public TVTOptionsEVW chargeOptionsCE(int company_ID, ref string errorT)
		{
			// Unlike the data methods, this one runs regardless of ok. A fresh options object is
			// returned even on failure, and errorT is cleared first so a non-null errorT
			// afterwards means the load failed.
			TVTOptionsEVW tvto = new TVTOptionsEVW();
			errorT = null;

			SqlCeConnection myConnection = null;

			try
			{
				myConnection = new SqlCeConnection(myConnectionString);
				if (myConnection != null)
				{
					myConnection.Open();

					string sSQL = "SELECT * FROM mainOptions WHERE ((mainOptions.company_ID)=" + company_ID + ");";

					var myCommand = new SqlCeCommand(sSQL);

					myCommand.Connection = myConnection;
					// CloseConnection makes closing the reader close the connection too, so the
					// finally block finds it closed and only disposes it.
					SqlCeDataReader dr = myCommand.ExecuteReader(System.Data.CommandBehavior.CloseConnection);

					int fieldsNumber = dr.FieldCount;
					if (dr.Read())
					{
						if (dr["tvtoolsLocalDir"] != null)
						{
							tvto.tvtoolsLocalDir = dr["tvtoolsLocalDir"].ToString();
						}
						else
						{
							tvto.tvtoolsLocalDir = null;
						}

						// Reads columns bufSX1..bufSXn and bufVX1..bufVXn, where n is
						// optionsNumber. For example, 3 reads bufSX1 to bufSX3 and bufVX1 to
						// bufVX3. A missing column makes the indexer throw, which lands in errorT
						// and leaves ok unchanged.
						int iii = 0;
						for (iii = 0; iii < tvto.optionsNumber; iii++)
						{
							string s = "bufSX" + (iii + 1);
							if (dr[s] != null)
							{
								tvto.bufSX[iii] = dr[s].ToString();
							}
							else
							{
								tvto.bufSX[iii] = null;
							}

							s = "bufVX" + (iii + 1);
							if (dr[s] != null)
							{
								string tbmp = dr[s].ToString();
								tvto.bufVX[iii] = myIntParse(tbmp);
							}
							else
							{
								tvto.bufVX[iii] = 0;
							}
						}

						// ok is set to 1 only when a row for company_ID was read; this is what
						// lets the data methods above run.
						ok = 1;
					}
					dr.Close();
					dr.Dispose();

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
						myConnection.Close();
					myConnection.Dispose();
				}
			}
			return tvto;
		}

		public void sauveOptionsCE(TVTOptionsEVW tvto, int company_ID, ref string errorT)
		{
			// Rewrites the mainOptions row for company_ID from tvto, with text values bound as
			// parameters and the bufVX numbers written as quoted literals.
			errorT = null;

			SqlCeConnection myConnection = null;

			try
			{
				myConnection = new SqlCeConnection(myConnectionString);
				if (myConnection != null)
				{
					myConnection.Open();

					string sSQL = "UPDATE mainOptions SET ";
					sSQL += "tvtoolsLocalDir=?,";
					int iii = 0;
					for (iii = 0; iii < tvto.optionsNumber; iii++)
					{
						sSQL += " mainOptions.[bufSX" + (iii + 1) + "]=?,";
						sSQL += " mainOptions.[bufVX" + (iii + 1) + "]='" + tvto.bufVX[iii];

						// The WHERE clause is appended only on the last pass, so optionsNumber
						// must be at least 1. Trace with 2: tvtoolsLocalDir=?, bufSX1=?,
						// bufVX1='a', bufSX2=?, bufVX2='b' WHERE company_ID=id.
						if (iii != tvto.optionsNumber - 1)
							sSQL += "',";
						else
							sSQL += "' WHERE ((mainOptions.company_ID)=" + company_ID + ");";
					}

					var myCommand = new SqlCeCommand(sSQL);

					// Parameters are added in marker order: tvtoolsLocalDir first, then bufSX1
					// onward. A null bufSX entry is stored as an empty string.
					myCommand.Parameters.Add("@tvtoolsLocalDir", SqlDbType.NVarChar, 255).Value = tvto.tvtoolsLocalDir;

					for (iii = 0; iii < tvto.optionsNumber; iii++)
					{
						string s2 = "@bufSX" + (iii + 1);
						if (tvto.bufSX[iii] == null)
							myCommand.Parameters.Add(s2, SqlDbType.NVarChar, 255).Value = "";
						else
							myCommand.Parameters.Add(s2, SqlDbType.NVarChar, 255).Value = tvto.bufSX[iii];
					}

					myCommand.Connection = myConnection;
					myCommand.ExecuteNonQuery();
					myCommand.Dispose();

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
						myConnection.Close();
					myConnection.Dispose();
				}
			}
		}

		public bool DoesTableExistCE(ref System.Data.SqlServerCe.SqlCeConnection myConnection, string tblName)
		{
			bool bRet = false;
			// For the Tables schema collection, the restriction array holds catalog, schema and
			// table name, so only the third slot is filled to match on the name.
			string[] fields = new string[3];
			fields[2] = tblName;
			System.Data.DataTable tbl = myConnection.GetSchema("Tables", fields);
			if (tbl.Rows.Count == 0)
			{
				bRet = false;
			}
			else
			{
				bRet = true;
			}

			tbl.Dispose();
			return bRet;
		}
		public bool DoesFieldExistCE(ref System.Data.SqlServerCe.SqlCeConnection myConnection, string tblName, string fldName)
		{
			bool bRet = false;

			System.Data.DataTable tbl = new System.Data.DataTable();

			// TOP 1 keeps the read small, and Fill still creates the table's columns when it holds
			// no rows, so the column lookup works on empty tables.
			string query = "Select TOP 1 * from " + tblName;
			System.Data.SqlServerCe.SqlCeDataAdapter adt = new System.Data.SqlServerCe.SqlCeDataAdapter(query, myConnection);
			adt.Fill(tbl);

			// IndexOf returns -1 when no column has that name.
			int fld = tbl.Columns.IndexOf(fldName);
			if (fld == -1)
			{
				bRet = false;
			}
			else
			{
				bRet = true;
			}
			tbl.Dispose();
			return bRet;
		}

		public void createTableCE(ref System.Data.SqlServerCe.SqlCeConnection myConnection, string tableName, string indexName)
		{
			if (!DoesTableExistCE(ref myConnection, tableName))
			{
				// The new table holds only an integer identity primary key starting at 1 and
				// stepping by 1; further columns are added through createFieldCE.
				string strSQL = "CREATE TABLE " + tableName + " ([" + indexName + "] INTEGER IDENTITY(1,1) PRIMARY KEY);";
				var myCommand = new System.Data.SqlServerCe.SqlCeCommand(strSQL);
				myCommand.Connection = myConnection;
				myCommand.ExecuteNonQuery();
				myCommand.Dispose();
			}
		}

		public void createFieldCE(ref System.Data.SqlServerCe.SqlCeConnection myConnection, string tableName, string fieldName, string fieldType)
		{
			// Every exception is swallowed, for instance when the table does not exist, so a
			// failed column add is silent.
			try
			{
				if (!DoesFieldExistCE(ref myConnection, tableName, fieldName))
				{
					// fieldType is placed verbatim after the column name, so it must be a complete
					// SQL Server Compact type such as NVARCHAR(255).
					string strSQL = "ALTER TABLE " + tableName + " ADD COLUMN [" + fieldName + "] " + fieldType + ";";
					var myCommand = new System.Data.SqlServerCe.SqlCeCommand(strSQL);
					myCommand.Connection = myConnection;
					myCommand.ExecuteNonQuery();
					myCommand.Dispose();
				}

			}
			catch (Exception)
			{
			}
		}
		#endregion

	}
}

/*
 * Reads and writes the SQL Server Compact tables of the local database. It matches server rows by
 * company and key, stamps their last connection, and registers servers. It also empties journal,
 * job and detail tables, keeps the IPTV channel list, and adds missing tables and columns. Most
 * public methods open their own connection from myConnectionString, or myConnectionStringRead for
 * the channel list, and close it in finally; the ...1CE delete helper and the schema helpers
 * instead use a connection the caller has already opened. Methods that open their own connection
 * catch every exception and report it through the shared error field, the message text or
 * TVT.AjouteDebug instead of throwing. findServeurCE writes a Last Connexion text that
 * findServeur1CE later compares exactly, and createTableCE must run before createFieldCE for the
 * same table.
 */
using System;
using System.Collections.Generic;
using System.Web.Http;
using System.Data;
using System.Data.SqlServerCe;


namespace QuaviZo.sources
{
	public partial class TVToolsLocalDatabase
	{
		//--------------------------------------------------------------------

		public int findServeurCE(String key, String company , string myDatas, String url,ref string dts ,ref int problem,ref String message)
		{
			// Returns the compteur of the Serveurs row whose company and key1 both match, or 0
			// when nothing matches. On a match, problem is read from the row and dts receives the
			// new Last Connexion text. message is only ever appended to, one line per step, so
			// callers can pass in text they already hold.
			int result = 0;
			dts = "";

			SqlCeConnection myConnection = null;
			try
			{
				myConnection = new SqlCeConnection(myConnectionString);
				if (myConnection != null)
				{
					myConnection.Open();
					string sKey = "";

					string sql;
					string sCompany = "";
					bool doit = false;
			
					String value;
					// Rows are fetched where the Name column equals company, but the matching
					// below compares the Company column; both passes reuse this text with its
					// single positional parameter.
					sql = "SELECT * FROM Serveurs WHERE ((Serveurs.Name)=?);";
			
					// d'abord essayer avec Url
					if (url != "")
					{
						// First pass: a row matches when its Company, an underscore and url joined
						// together equal company, e.g. Company "srv" with url "u1" matches only
						// company "srv_u1".
						SqlCeCommand myCommande = new SqlCeCommand(sql);
						myCommande.Connection = myConnection;
						myCommande.Parameters.AddWithValue("@Name", company ?? "");
						SqlCeDataReader reader = myCommande.ExecuteReader();
						while(reader.Read())
						{
							sCompany =  reader["Company"].ToString();
					
							sCompany = sCompany+"_"+url;

							String compteur =  reader["compteur"].ToString();
					
							// A matching company with a different key does not end the scan; the
							// loop goes on to later rows and breaks only on the first row where
							// key1 equals key as well.
							if (company== sCompany)
							{
								sKey = reader["key1"].ToString();
								message = message + "company Trouvée! company_url=" + company + " sKey=" + sKey + " key=" + key +"\r\n";
								if (sKey == key)
								{
									message = message + "même key!!\r\n";
									doit = true;
									result = 0;
									try
									{
										// If compteur cannot be parsed, result stays 0. That skips
										// the update below and returns 0 even though doit is true.
										result = myIntParse(compteur);
									}
									catch
									{}
									value = reader["Problem"].ToString();
									try
									{
										// problem keeps the caller's value when the column is
										// empty or not a number.
										problem = int.Parse(value);
									}
									catch
									{}
									break;
								}
								message = message + "not the same key!\r\n";
							}
						}
						reader.Close(); 
						reader.Dispose();  
					}

					// Second pass runs only when the url pass found nothing or url was empty, and
					// compares Company to company directly.
					if (!doit)
					{
						SqlCeCommand myCommande = new SqlCeCommand(sql);
						myCommande.Connection = myConnection;
						myCommande.Parameters.AddWithValue("@Name", company ?? "");
						SqlCeDataReader reader = myCommande.ExecuteReader();
						while(reader.Read())
						{
							sCompany =  reader["Company"].ToString();
							String compteur =  reader["compteur"].ToString();
					
							if (company== sCompany)
							{
								sKey = reader["key1"].ToString();
								if (sKey == key)
								{
									message = message + "même key!!\r\n";
									doit = true;
									result = 0;
									try
									{
										result = myIntParse(compteur);
									}
									catch
									{}
									value = reader["Problem"].ToString();
									try
									{
										problem = int.Parse(value);
									}
									catch
									{}
									break;
								}
								message = message + "not the same key!\r\n";
								message = message + "sKey=" + sKey + " key=" + key + "\r\n";
							}
						}
						reader.Close(); 
						reader.Dispose();  
					}

					// Only a nonzero compteur triggers the stamp; that number is written into the
					// WHERE text as an integer.
					if (result != 0)
					{
						message = message + "ID="+result+"\r\n";
						DateTime now = DateTime.Now;
						var dateInfo = new System.Globalization.CultureInfo("fr-FR");
						// dts is day/month/year in French culture followed by the short time in
						// the thread's current culture. The same string is stored in Last
						// Connexion and handed back, so findServeur1CE can compare the two
						// exactly.
						dts = now.ToString("dd/MM/yyyy",dateInfo)+" "+now.ToShortTimeString();
						sql = "UPDATE Serveurs SET Serveurs.[Last Connexion]='"+dts+"',Serveurs.[URL]=?";
						sql = sql+" WHERE ((Serveurs.compteur)="+result+");";
						SqlCeCommand myCommande = new SqlCeCommand(sql);
						myCommande.Connection = myConnection;
						// A null or empty myDatas stores an empty URL with size 255; otherwise the
						// parameter size is (length + 1) * 2, e.g. 10 characters give 22.
						if (myDatas==null || myDatas=="") 
						{
							myCommande.Parameters.Add("@URL", SqlDbType.NVarChar, 255).Value="";
						}
						else 
						{
							int length=myDatas.Length; length++;
							myCommande.Parameters.Add("@URL", SqlDbType.NVarChar, length * 2).Value=myDatas;
						}
						myCommande.ExecuteNonQuery();
						myCommande.Dispose();
					}
					else message = message + "ID=0!!!\r\n";
							
					if (!doit) 
					{
						message = message + "doit=false!!!\r\n";
						result=0;
					}
				}
				else message = message + "myConnection is null \r\n";
			}
			catch(Exception e)
			{
				// An exception returns whatever result already held, so a failure in the update
				// after a match still returns the matched compteur, and dts may already be set.
				error = "findAndroid " + e.Message;
				message = message + " exception: " + e.Message;
			}
			finally
			{
				if (myConnection!= null) if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
			}
			return result;
		}	


		public bool findServeur1CE(int ID, String dts, ref String dtsBase,ref string name)
		{
			// Reads the Serveurs row with compteur ID and returns true only when its Last
			// Connexion text equals dts character for character. dtsBase gets the stored text and
			// name the Company value. When no row exists, dtsBase stays empty, name is unchanged
			// and error is set; an exception returns false.
			bool doit = false;
			dtsBase ="";

			SqlCeConnection myConnection = null;
			try
			{
				myConnection = new SqlCeConnection(myConnectionString);
				if (myConnection != null)
				{
					myConnection.Open();

					string sql = "SELECT * FROM Serveurs WHERE ((Serveurs.compteur)="+ID+");";
					SqlCeCommand myCommande = new SqlCeCommand(sql);
					myCommande.Connection = myConnection;
					SqlCeDataReader reader = myCommande.ExecuteReader();
		
					// Only the first returned row is looked at.
					if(reader.Read())
					{
						dtsBase = reader["Last Connexion"].ToString();
						if (dtsBase == dts) doit = true;
						name = reader["Company"].ToString();
					}
					else
					{
						error = "findServeur1CE error cannot find id="+ID;
					}

					reader.Close(); 
					reader.Dispose();  
				}
			}
			catch(Exception e)
			{
				error = "findServeur1CE " + e.Message;
			}
			finally
			{
				if (myConnection!= null) if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
			}
			return doit;
		}	

		public int findServeur2CE(string serveurName,  string key)
		{
			// Registers a server by name. When a row's Company equals serveurName, key is written
			// into that row, Problem is set to '0' and the row's compteur is returned. Otherwise a
			// new row with that Company and key is inserted and its generated identity is
			// returned. Any exception returns 0.
			int identity=0;

			SqlCeConnection myConnection = null;
			try
			{
				myConnection = new SqlCeConnection(myConnectionString);
				if (myConnection != null)
				{
					myConnection.Open();

					String sql;
					string name = "";
					sql = "SELECT * FROM Serveurs;";
					SqlCeCommand myCommande = new SqlCeCommand(sql);
					myCommande.Connection = myConnection;

					bool doit = false;

					SqlCeDataReader reader = myCommande.ExecuteReader();
					// The whole table is scanned and identity is reparsed for every row. After
					// break it holds the matched row's compteur; without a match it holds the last
					// row's value until the insert replaces it.
					while(reader.Read())
					{
						name =  reader["Company"].ToString();
						String res3 =  reader["compteur"].ToString();
						identity = 0;
						try
						{
							// An unparsable compteur leaves identity 0 for that row.
							identity = myIntParse(res3);
						}
						catch
						{}

						
						if (serveurName== name)
						{
							doit = true;
							break;
						}
					}
					reader.Close(); 
					reader.Dispose();  

					if (doit)
					{
						sql = "UPDATE Serveurs SET Serveurs.[key1]=?,Serveurs.[Problem]='0'";
						sql = sql+" WHERE ((Serveurs.compteur)="+identity+");";
					
						myCommande = new SqlCeCommand(sql);
						// Same sizing rule as elsewhere: a null or empty key becomes "" with size
						// 255, otherwise the size is (length + 1) * 2.
						if (key==null || key=="") 
						{
							myCommande.Parameters.Add("@key1", SqlDbType.NVarChar, 255).Value="";
						}
						else 
						{
							int length=key.Length; length++;
							myCommande.Parameters.Add("@key1", SqlDbType.NVarChar, length * 2).Value=key;
						}
				
						myCommande.Connection = myConnection;
						myCommande.ExecuteNonQuery();
						myCommande.Dispose();
					}
					else
					{
						// The insert sets only Company and key1; no other column is given a value
						// by this statement.
						sql = "INSERT INTO Serveurs([Company],[key1]) VALUES (";
						sql=sql+"?,";	//Company
						sql=sql+"?);";	//Key1
						myCommande = new SqlCeCommand(sql);

						if (serveurName==null || serveurName=="") 
						{
							myCommande.Parameters.Add("@Company", SqlDbType.NVarChar, 255).Value="";
						}
						else 
						{
							int length=serveurName.Length; length++;
							myCommande.Parameters.Add("@Company", SqlDbType.NVarChar, length * 2).Value=serveurName;
						}
				
						if (key==null || key=="") 
						{
							myCommande.Parameters.Add("@key1", SqlDbType.NVarChar, 255).Value="";
						}
						else 
						{
							int length=key.Length; length++;
							myCommande.Parameters.Add("@key1", SqlDbType.NVarChar, length * 2).Value=key;
						}
				
						myCommande.Connection = myConnection;
						myCommande.ExecuteNonQuery();
						// Reusing the same command and connection right after the insert lets
						// @@Identity return the compteur just generated for this row.
						myCommande.CommandText = "Select @@Identity";
						identity = Convert.ToInt32(myCommande.ExecuteScalar());
						myCommande.Dispose();
					}
				}
			}
			catch(Exception e)
			{
				error = "findServeur2CE " + e.Message;
				identity = 0;
			}
			finally
			{
				if (myConnection!= null) if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
			}
			return identity;
		}	


		public void resetJournalModifCE()
		{
            // Deletes every row of Journal and then JournalModif on one connection. Errors are
            // logged instead of thrown, and when TVT.traceDuration is on the elapsed milliseconds
            // are logged too.
            int timeSQL = System.Environment.TickCount & Int32.MaxValue;  // 24.8 jours max
            SqlCeConnection myConnection = null;
			try
			{
				myConnection = new SqlCeConnection(myConnectionString);
				if (myConnection != null)
				{
					myConnection.Open();

					string sql;
					sql = "DELETE FROM Journal;";
					SqlCeCommand myCommande = new SqlCeCommand(sql);
					myCommande.Connection = myConnection;
					myCommande.ExecuteNonQuery();
					myCommande.Dispose();

					sql = "DELETE FROM JournalModif;";
					myCommande = new SqlCeCommand(sql);
					myCommande.Connection = myConnection;
					myCommande.ExecuteNonQuery();
					myCommande.Dispose();
				}
			}
			catch(Exception e)
			{
				TVT.AjouteDebug("resetJournalModif error: " + e.Message);
			}
			finally
			{
				if (myConnection!= null) 
				{
					if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
					myConnection.Dispose();
				}
			}

            if (TVT.traceDuration)
            {
                // If the masked counter wraps between the two reads the delta comes out negative,
                // e.g. a start of Int32.MaxValue - 5 and an end reading of 10.
                int delta = (System.Environment.TickCount & Int32.MaxValue) - timeSQL;  // 24.8 jours max
                TVT.AjouteDebug("resetJournalModif: duration of SQL: " + delta.ToString() + "ms");
            }
        }

        //----------------------------------------------------------------------

        public void clearJobsCE()
        {
            // Empties the Jobs table using the same open, delete, close and timing pattern as
            // resetJournalModifCE.
            int timeSQL = System.Environment.TickCount & Int32.MaxValue;  // 24.8 jours max
            SqlCeConnection myConnection = null;
            try
            {
                myConnection = new SqlCeConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();

                    string sql;
                    sql = "DELETE FROM Jobs;";
                    SqlCeCommand myCommande = new SqlCeCommand(sql);
                    myCommande.Connection = myConnection;
                    myCommande.ExecuteNonQuery();
                    myCommande.Dispose();
                }
            }
            catch (Exception e)
            {
                TVT.AjouteDebug("clearJobs error: " + e.Message);
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }

            if (TVT.traceDuration)
            {
                int delta = (System.Environment.TickCount & Int32.MaxValue) - timeSQL;  // 24.8 jours max
                TVT.AjouteDebug("clearJobs: duration of SQL: " + delta.ToString() + "ms");
            }
        }

        //----------------------------------------------------------------------

        public void clearInfosIDCE(int id)
        {
            // Removes the rows for one numId from RensDate, RensNum, RensString and RensMemo, in
            // that order, with id written into the SQL text as an integer. No transaction wraps
            // the four statements, so if one throws the later tables keep their rows.
            int timeSQL = System.Environment.TickCount & Int32.MaxValue;  // 24.8 jours max
            SqlCeConnection myConnection = null;
            try
            {
                myConnection = new SqlCeConnection(myConnectionString);
                if (myConnection != null)
                {
                    myConnection.Open();

                    string sql;
                    sql = "DELETE FROM RensDate WHERE (((RensDate.numId)="+id+"));";
                    SqlCeCommand myCommande = new SqlCeCommand(sql);
                    myCommande.Connection = myConnection;
                    myCommande.ExecuteNonQuery();
                    myCommande.Dispose();

                    sql = "DELETE FROM RensNum WHERE (((RensNum.numId)=" + id + "));";
                    myCommande = new SqlCeCommand(sql);
                    myCommande.Connection = myConnection;
                    myCommande.ExecuteNonQuery();
                    myCommande.Dispose();

                    sql = "DELETE FROM RensString WHERE (((RensString.numId)=" + id + "));";
                    myCommande = new SqlCeCommand(sql);

                    myCommande.Connection = myConnection;
                    myCommande.ExecuteNonQuery();
                    myCommande.Dispose();

                    sql = "DELETE FROM RensMemo WHERE (((RensMemo.numId)=" + id + "));";
                    myCommande = new SqlCeCommand(sql);
                    myCommande.Connection = myConnection;
                    myCommande.ExecuteNonQuery();
                    myCommande.Dispose();
                }
            }
            catch (Exception e)
            {
                TVT.AjouteDebug("clearJobs error: " + e.Message);
            }
            finally
            {
                if (myConnection != null)
                {
                    if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }

            if (TVT.traceDuration)
            {
                int delta = (System.Environment.TickCount & Int32.MaxValue) - timeSQL;  // 24.8 jours max
                TVT.AjouteDebug("clearJobs: duration of SQL: " + delta.ToString() + "ms");
            }
        }

        //----------------------------------------------------------------------


        public List<IPTVChannel> getIPTVChannelsListCE(int company_ID)
		{
			// Builds the channel list from every IPTVChannels row sorted by name, over the read
			// connection string. On an error it logs and returns the rows read so far, which may
			// be an empty list but never null.
			List<IPTVChannel> newList=new List<IPTVChannel>();

			SqlCeConnection myConnection = null;
			try
			{
				myConnection = new SqlCeConnection(myConnectionStringRead);
				if (myConnection != null)
				{
					myConnection.Open();

					string sql = "SELECT * FROM IPTVChannels ORDER BY IPTVChannels.name;";
					SqlCeCommand myCommande = new SqlCeCommand(sql);
					myCommande.Connection = myConnection;
					SqlCeDataReader reader = myCommande.ExecuteReader();

					while(reader.Read())
					{
						IPTVChannel user=new IPTVChannel();

						// Columns are read by position, so the table's first four columns must be
						// compteur, number, name and logo with int, int, string, string types. A
						// NULL leaves the new IPTVChannel's default for that field.
						if (!reader.IsDBNull(0)) user.compteur=reader.GetInt32(0);
						if (!reader.IsDBNull(1)) user.number=reader.GetInt32(1);
						if (!reader.IsDBNull(2)) user.name=reader.GetString(2);
						if (!reader.IsDBNull(3)) user.logo=reader.GetString(3);
						
						newList.Add(user);
					}
					reader.Close(); 
					reader.Dispose();  
				}

			}
			catch (Exception e)
			{
				error = e.Message;
				TVT.AjouteDebug("getIPTVChannelsListCE: error:" + error);
			}
			finally
			{
				if (myConnection!= null) 
				{
					if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
					myConnection.Dispose();
				}
			}
			return newList;
		}	

		public void TVTIPTVChannelUpdateCE(IPTVChannel user)
		{
			// Rewrites name, logo and number of the IPTVChannels row whose compteur equals
			// user.compteur. An id matching no row changes nothing, and errors only set error.
			SqlCeConnection myConnection = null;
			try
			{
				myConnection = new SqlCeConnection(myConnectionString);
				if (myConnection != null)
				{
					myConnection.Open();

					String sql;
					sql ="UPDATE IPTVChannels SET IPTVChannels.[name]=?,IPTVChannels.[logo]=?,";

					// number goes into the text as a quoted literal, while name and logo fill the
					// two ? markers in the order their parameters are added below.
					sql =sql+"IPTVChannels.[number]='"+user.number+"'";


					sql = sql+" WHERE ((IPTVChannels.compteur)="+user.compteur+");";

					// The logged text shows number and compteur but not the bound name and logo
					// values.
					TVT.AjouteDebug("TVTIPTVChannelUpdate:" + sql);

					SqlCeCommand myCommande = new SqlCeCommand(sql);
					myCommande.Parameters.Add("@name", SqlDbType.NVarChar, 50).Value=user.name;
					myCommande.Parameters.Add("@logo", SqlDbType.NVarChar, 50).Value=user.logo;
			
					myCommande.Connection = myConnection;
					myCommande.ExecuteNonQuery();
					myCommande.Dispose();
				}	
			}
			catch(Exception e)
			{
				error = e.Message;
			}
			finally
			{
				if (myConnection!= null) 
				{
					if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
					myConnection.Dispose();
				}
			}

		}	

		public void TVTIPTVChannelDelete1CE(ref SqlCeConnection myConnection, int id)
		{
			// Needs a connection the caller has already opened. It catches nothing, so exceptions
			// reach the caller, and an id matching no row simply deletes nothing.
			String sql;
			sql = "DELETE FROM IPTVChannels WHERE (((IPTVChannels.compteur)="+id+"));";
			SqlCeCommand myCommande = new SqlCeCommand(sql);
			myCommande.Connection = myConnection;
			myCommande.ExecuteNonQuery();
			myCommande.Dispose();
		}	

		public void TVTIPTVChannelDeleteCE(int id)
		{
			// Opens its own connection to run TVTIPTVChannelDelete1CE and turns any exception into
			// the error field.
			SqlCeConnection myConnection = null;
			try
			{
				myConnection = new SqlCeConnection(myConnectionString);
				if (myConnection != null)
				{
					myConnection.Open();

					TVTIPTVChannelDelete1CE(ref myConnection,id);
				}	
			}
			catch(Exception e)
			{
				error = e.Message;
			}
			finally
			{
				if (myConnection!= null) 
				{
					if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
					myConnection.Dispose();
				}
			}
		}	


		public void TVTIPTVChannelAddCE(IPTVChannel user)
		{
			// Inserts user as a new IPTVChannels row and writes the generated compteur back into
			// user, so the caller's object holds its key afterwards.
			SqlCeConnection myConnection = null;
			try
			{
				myConnection = new SqlCeConnection(myConnectionString);
				if (myConnection != null)
				{
					myConnection.Open();

                    string sql;
                    sql = "INSERT INTO IPTVChannels([name],[logo],[number]) VALUES (";
                    sql = sql + "?,";	//name
                    sql = sql + "?,";	//logo
                    sql = sql + "'" + user.number + "');";

					TVT.AjouteDebug("TVTIPTVChannelAdd:" + user.name);
					// A null name or logo is replaced by an empty string on the user object
					// itself, before binding.
					if (user.name == null) user.name = "";
					if (user.logo == null) user.logo = "";

					SqlCeCommand myCommande = new SqlCeCommand(sql);
					myCommande.Parameters.Add("@name", SqlDbType.NVarChar, 50).Value=user.name;
					myCommande.Parameters.Add("@logo", SqlDbType.NVarChar, 50).Value=user.logo;
			
					myCommande.Connection = myConnection;
					myCommande.ExecuteNonQuery();

					// Must run on this same connection right after the insert for @@Identity to
					// return this row's key. If anything fails earlier, user.compteur keeps its
					// old value.
					sql ="Select @@Identity";
					myCommande.CommandText=sql;
					user.compteur= Convert.ToInt32(myCommande.ExecuteScalar());

					myCommande.Dispose();
				}	
			}
			catch(Exception e)
			{
				error = e.Message;
			}
			finally
			{
				if (myConnection!= null) 
				{
					if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
					myConnection.Dispose();
				}
			}
		}	


		public void resetDatabaseCE(int myCompanyID)
		{
            // Wipes the media, Rens detail, schedule, user, journal and job tables completely.
            // Companies and mainOptions rows are deleted except those for myCompanyID, so only
            // that company's own entries remain there.
            int timeSQL = System.Environment.TickCount & Int32.MaxValue;  // 24.8 jours max
            SqlCeConnection myConnection = null;
			try
			{
				myConnection = new SqlCeConnection(myConnectionString);
				if (myConnection != null)
				{
					myConnection.Open();

					String sql;
					// Statements run one by one without a transaction: if any throws, the
					// deletions before it stay applied and the rest are skipped.
					sql = "DELETE FROM MediaItems;";
					SqlCeCommand myCommande = new SqlCeCommand(sql);
					myCommande.Connection = myConnection;
					myCommande.ExecuteNonQuery();
					myCommande.Dispose();

					sql = "DELETE FROM RensDate;";
					myCommande = new SqlCeCommand(sql);
					myCommande.Connection = myConnection;
					myCommande.ExecuteNonQuery();
					myCommande.Dispose();

					sql = "DELETE FROM RensNum;";
					myCommande = new SqlCeCommand(sql);
					myCommande.Connection = myConnection;
					myCommande.ExecuteNonQuery();
					myCommande.Dispose();

					sql = "DELETE FROM RensString;";
					myCommande = new SqlCeCommand(sql);
					myCommande.Connection = myConnection;
					myCommande.ExecuteNonQuery();
					myCommande.Dispose();

					sql = "DELETE FROM RensMemo;";
					myCommande = new SqlCeCommand(sql);
					myCommande.Connection = myConnection;
					myCommande.ExecuteNonQuery();
					myCommande.Dispose();


					sql = "DELETE FROM Schedules;";
					myCommande = new SqlCeCommand(sql);
					myCommande.Connection = myConnection;
					myCommande.ExecuteNonQuery();
					myCommande.Dispose();
		
					sql = "DELETE FROM ScheduleLevels;";
					myCommande = new SqlCeCommand(sql);
					myCommande.Connection = myConnection;
					myCommande.ExecuteNonQuery();
					myCommande.Dispose();

					sql = "DELETE FROM ScheduleGroups;";
					myCommande = new SqlCeCommand(sql);
					myCommande.Connection = myConnection;
					myCommande.ExecuteNonQuery();
					myCommande.Dispose();

					sql = "DELETE FROM ScheduleElements;";
					myCommande = new SqlCeCommand(sql);
					myCommande.Connection = myConnection;
					myCommande.ExecuteNonQuery();
					myCommande.Dispose();

					sql = "DELETE FROM ScheduleElementItems;";
					myCommande = new SqlCeCommand(sql);
					myCommande.Connection = myConnection;
					myCommande.ExecuteNonQuery();
					myCommande.Dispose();


					// Rows whose companyID is NULL survive, since a <> comparison with NULL is
					// never true in SQL.
					sql = "DELETE FROM Companies WHERE ((Companies.companyID)<>"+myCompanyID+");";
					myCommande = new SqlCeCommand(sql);
					myCommande.Connection = myConnection;
					myCommande.ExecuteNonQuery();
					myCommande.Dispose();

					sql = "DELETE FROM users;";
					myCommande = new SqlCeCommand(sql);
					myCommande.Connection = myConnection;
					myCommande.ExecuteNonQuery();
					myCommande.Dispose();

					sql = "DELETE  FROM usersLog;";
					myCommande = new SqlCeCommand(sql);
					myCommande.Connection = myConnection;
					myCommande.ExecuteNonQuery();
					myCommande.Dispose();

					sql = "DELETE FROM usersOptions;";
					myCommande = new SqlCeCommand(sql);
					myCommande.Connection = myConnection;
					myCommande.ExecuteNonQuery();
					myCommande.Dispose();


					// The same NULL rule applies to company_ID here: such mainOptions rows are
					// kept.
					sql = "DELETE FROM mainOptions WHERE ((mainOptions.company_ID)<>"+myCompanyID+");";
					myCommande = new SqlCeCommand(sql);
					myCommande.Connection = myConnection;
					myCommande.ExecuteNonQuery();
					myCommande.Dispose();

					sql = "DELETE FROM Journal;";
					myCommande = new SqlCeCommand(sql);
					myCommande.Connection = myConnection;
					myCommande.ExecuteNonQuery();
					myCommande.Dispose();

					sql = "DELETE FROM JournalModif;";
					myCommande = new SqlCeCommand(sql);
					myCommande.Connection = myConnection;
					myCommande.ExecuteNonQuery();
					myCommande.Dispose();

					sql = "DELETE FROM Jobs;";
					myCommande = new SqlCeCommand(sql);
					myCommande.Connection = myConnection;
					myCommande.ExecuteNonQuery();
					myCommande.Dispose();
				}
			}
			catch (Exception e)
			{
				error = e.Message;
				TVT.AjouteDebug("resetDatabaseCE: error:" + error);
			}
			finally
			{
				if (myConnection!= null) 
				{
					if (myConnection.State == System.Data.ConnectionState.Open) myConnection.Close();
					myConnection.Dispose();
				}
			}
            if (TVT.traceDuration)
            {
                int delta = (System.Environment.TickCount & Int32.MaxValue) - timeSQL;  // 24.8 jours max
                TVT.AjouteDebug("resetDatabase: duration of SQL: " + delta.ToString() + "ms");
            }
        }

        //---------------------------------------------------------------------------

        public bool DoesTableExistCE(ref SqlCeConnection myConnection, string tblName)
		{
			// Works on the caller's open connection. Only the third restriction, the table name,
			// is set; the others stay null and match anything, so any returned row means the table
			// exists.
			bool exists=false;

			string[] restrictions = new string[3];
			restrictions[2] = tblName;

			DataTable dt = myConnection.GetSchema("Tables", restrictions);
			if (dt.Rows.Count == 0)
			{
				exists=false;
			}
			else
			{
				exists=true;
			}
			dt.Dispose();

			return exists;
		}	

		//---------------------------------------------------------------------------

		public bool DoesFieldExistCE(ref SqlCeConnection myConnection, string tblName, string fldName)
		{
			// Reads at most one row just to learn the column set: the DataTable gets every column
			// even when the table is empty, and IndexOf gives -1 when fldName is absent. A missing
			// table makes the query throw, and that exception reaches the caller.
			bool exists=false;

			DataTable dt = new DataTable();

			string query = "Select TOP 1 * from " + tblName;
			SqlCeDataAdapter da = new SqlCeDataAdapter(query, myConnection);
			da.Fill(dt);
			int indx = dt.Columns.IndexOf(fldName);
			if (indx == -1)
			{
				exists=false;
			}
			else
			{
				exists=true;
			}
			
			dt.Dispose();
			return exists;
		}	

		//---------------------------------------------------------------------------

		public void createTableCE(ref SqlCeConnection myConnection, string tableName ,string indexName)
		{
			// Creates the table only when absent, with a single integer key column named indexName
			// that numbers from 1 in steps of 1. Other columns are added afterwards through
			// createFieldCE, whose existence check needs the table to be there.
			if (!DoesTableExistCE(ref myConnection,tableName))
			{
				string sql = "CREATE TABLE " + tableName + " ([" + indexName + "] INTEGER IDENTITY(1,1) PRIMARY KEY);";
				SqlCeCommand myCommande = new SqlCeCommand(sql);
				myCommande.Connection = myConnection;
				myCommande.ExecuteNonQuery();
				myCommande.Dispose();
			}
		}	
		//---------------------------------------------------------------------------
		//Boolean,  Datetime, Decimal, Double, Image, Int,  NChar,  NText,  NVarChar
	
		public void createFieldCE(ref SqlCeConnection myConnection, string tableName, string fieldName, string fieldType)
		{
			// fieldType is pasted into the ALTER statement as written, e.g. NVarChar(50), so it
			// must be valid SQL CE type text. Errors, including a missing table reported by
			// DoesFieldExistCE, are stored in error and logged rather than thrown, so the caller's
			// next calls still run.
			try
			{
				if (!DoesFieldExistCE(ref myConnection,tableName,fieldName))
				{
					string sql = "ALTER TABLE " + tableName + " ADD COLUMN [" + fieldName + "] " + fieldType + ";";

					SqlCeCommand myCommande = new SqlCeCommand(sql);
					myCommande.Connection = myConnection;
					myCommande.ExecuteNonQuery();
					myCommande.Dispose();
				}
			}
			catch(Exception e)
			{
				error = e.Message;
				TVT.AjouteDebug(error);
			}
		}	

		
	}
}

/*
 * Runs dealer-network commands for the preparation API. A caller is admitted only if the
 * configured cloud host is one of two host substrings and the user passes that host's user check.
 * The numeric command in the params then selects an action on distributor and garage data, which
 * is built from a fixed spreadsheet plus database lookups and can be created, listed, deleted,
 * imported or published. Garage clients are found or created through form posts to a back-office
 * service that answers in XML. Results go back in the same TVTAwesomiumParams object, with
 * command1 set to "OK" or to an error text.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using QuaviZo.sources;
using DorvoMex.Models;

using ICSharpCode.SharpZipLib.Zip;

namespace DorvoMex.Controllers
{
    public partial class PreparationApiController : ApiController
    {
		/// <summary>
		/// Fills myslh with contact defaults for the mode, then finds or creates the matching
		/// back-office client and copies that client into myslh. Every exception is logged and
		/// swallowed, so after a failure myslh holds only the values set by the mode switch.
		/// </summary>
		private void creeJJClient(myViewBag v, ScheduleLevels myslh, int InstallateurId,string storeName,string cp,string town,string address,  int mode)
		{
            try
			{
                // Mode 0 ignores address, town and cp and writes fixed placeholders. Mode 1 takes
                // the address from the parameters and also sets the installer id. Any other mode
                // leaves myslh as passed in, so the lookup below then uses its existing Societe.
                switch (mode)
                {
                    case 0:
                        myslh.Societe = storeName;
                        myslh.clientMail = "contact@mail.example";
                        myslh.clientTel = "0100000001";
                        myslh.clientName = "DURAND";
                        myslh.clientPrenom = "Marc";
                        myslh.adresse = "A renseigner";
                        myslh.ville = "A renseigner";
                        myslh.codePostal = "57000";
                        myslh.pays = "France";
                        break;

                    case 1:
                        myslh.Societe = storeName;
                        myslh.clientMail = "todo@mail.example";
                        myslh.clientTel = "0000000000";
                        myslh.clientName = "todo";
                        myslh.clientPrenom = "todo";
                        myslh.adresse = address;
                        myslh.ville = town;
                        myslh.codePostal = cp;
                        myslh.pays = "France";
                        myslh.Integrateur = "Obnotec";
                        myslh.InstallateurId = InstallateurId;
                        break;
                }

                // Zero means no match was found and triggers creation below. A matching client
                // whose own id is 0 also leads to creation.
                int clientId = 0;
                using (System.Net.WebClient client = new System.Net.WebClient())
                {
                    System.Collections.Specialized.NameValueCollection formData = new System.Collections.Specialized.NameValueCollection();
                    // The empty form asks for the whole client list as an XML-serialized
                    // List<ClientFinal1>. If the response does not deserialize, the outer catch
                    // logs it and no client is created.
                    byte[] bytes3 = client.UploadValues("http://ns1.backoffice.example/basetvt/ClientFinals/LitClients", formData);
                    MemoryStream ms = new MemoryStream(bytes3);
                    System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(List<ClientFinal1>));
                    List<ClientFinal1> clients = (List<ClientFinal1>)serializer.Deserialize(ms);
                    if ((clients != null) && (clients.Count > 0))
                    {
                        for (int i = 0; i < clients.Count; i++)
                        {
                            // Both the company name (ordinal, case-insensitive) and the installer
                            // id must match. The first matching entry wins.
                            if ((String.Compare(clients[i].Societe, myslh.Societe, StringComparison.OrdinalIgnoreCase) == 0) && (InstallateurId == clients[i].InstallateurId))
                            {
                                clientId = clients[i].ClientFinalId;
                                ClientFinal1ToSL(v, clients[i], myslh);
                                break;
                            }
                        }
                    }
                    else
                    {
                        // A null or empty list is logged with the raw response. clientId stays 0,
                        // so a new client is created.
                        string createString2 = System.Text.Encoding.UTF8.GetString(bytes3);
                        AjouteDebug("creeJJClient  ERROR! str1=" + createString2);
                    }
                }
                if (clientId == 0)
                {
                    AjouteDebug("creeJJClient il faut créer un nouveau client");
                    ClientFinal1 myClientFinal = new ClientFinal1();
                    SLToClientFinal1(v, myslh, myClientFinal);
                    using (System.Net.WebClient client = new System.Net.WebClient())
                    {
                        myClientFinal.DistributeurId = 9;
                        myClientFinal.InstallateurId = InstallateurId;
                        // The client goes out as XML, encoded to UTF-8 bytes, then base64, in the
                        // form field "objclient".
                        string strXml = myClientFinal.saveMyXMLToString();
                        byte[] bytes1 = System.Text.Encoding.UTF8.GetBytes(strXml);
                        string xmlToBase64 = Convert.ToBase64String(bytes1);
                        System.Collections.Specialized.NameValueCollection formData = new System.Collections.Specialized.NameValueCollection();
                        formData.Add("objclient", xmlToBase64);

                        byte[] bytes2 = client.UploadValues("http://ns1.backoffice.example/basetvt/ClientFinals/EnregClient", formData);
                        string createString = System.Text.Encoding.UTF8.GetString(bytes2);
                        ResultatJJ3 res = new ResultatJJ3();
                        // loadFromString may return null. In that case nothing is copied back and
                        // myslh keeps its defaults.
                        res = res.loadFromString(createString);

                        if (res != null)
                        {
                            // Only a status equal to "ok" (ignoring case) copies a client back.
                            // "echec" or any other status leaves myslh unchanged.
                            if (res.statut != "echec")
                            {
                                if (res.statut.ToLower() == "ok")
                                {
                                    AjouteDebug("creeJJClient nouveau client succes!!");
                                    // When the service answers with id 0, the id is taken from the
                                    // message text instead.
                                    if (res.client.ClientFinalId == 0)
                                    {
                                        AjouteDebug("creeJJClient id=0 message=" + res.message);
                                        // The text starts 3 characters after "n°", which skips the
                                        // sign and one following character, and runs up to the
                                        // next space. For "créé n° 1234 ok", b is "1234 ok" and
                                        // the id becomes 1234. Without a later space, or if the
                                        // digits fail to parse, the id stays 0.
                                        int a=res.message.IndexOf("n°");
                                        if (a!=-1)
                                        {
                                            string b=res.message.Substring(a+3);
                                            a=b.IndexOf(" ");
                                            if (a!=-1)
                                            {
                                                try
                                                {
                                                    res.client.ClientFinalId =int.Parse(b.Substring(0,a));
                                                }
                                                catch
                                                {

                                                }
                                            }
                                            AjouteDebug("creeJJClient trouvé " + res.client.ClientFinalId);

                                        }
                                    }
                                    // Copies the returned client, with any recovered id, into
                                    // myslh.
                                    ClientFinal1ToSL(v, res.client, myslh);
                                }
                            }
                        }
                    }
                }
                }
            catch (Exception e)
            {
                AjouteDebug("creeJJClient Exception error:" + e.Message);
            }
        }
		/// <summary>
		/// Dispatches the dealer-network commands on telrevexParams.var1. Returns the updated
		/// params on success. Returns null when access is refused, when the command fails or when
		/// an exception is thrown.
		/// </summary>
		private async Task<TVTAwesomiumParams> ADGetDistributors(myViewBag v, TVTAwesomiumParams telrevexParams)
		{
			// A missing view bag or user, or an empty email, refuses access before any host check.
			if (v == null || v.telrevexUser == null)
			{
				return null;
			}
			if (v.userEmail == "")
			{
				return null;
			}
			string nomCloud = v.myTELREVEXHelper.TVT.tvt.tvto.bufSX[10];
			nomCloud = nomCloud.ToLower();
			nomCloud = nomCloud.Replace("http://", "");
			nomCloud = nomCloud.Replace("https://", "");
			int a = nomCloud.IndexOf('/');
			if (a != -1)
			{
				nomCloud = nomCloud.Substring(0, a);
			}
			AjouteDebug("ADGetDistributors nomCloud=" + nomCloud + " v.telrevexUser.email=" + v.userEmail);

			// Host matching uses Contains, so any host holding either substring passes. Each host
			// then has its own check: the first allows a single email, and the second allows two
			// emails or a user whose Admin field equals a fixed value.
			if ((!nomCloud.Contains("n6.backoffice.example")) && (!nomCloud.Contains("prod8.cloud.example")))
			{
				return null;
			}
			else
			{
				if (nomCloud.Contains("n6.backoffice.example"))
				{
					if (v.userEmail != "operator@mail.example")
					{
						return null;
					}
				}
				if (nomCloud.Contains("prod8.cloud.example"))
				{
					if (v.userEmail != "garages@mail.example")
					{
						if (v.userEmail != "operator@mail.example")
						{
							if (v.telrevexUser.Admin != 2150)
							{
								return null;
							}
						}
					}
				}
			}
			AjouteDebug("ADGetDistributors A3");
			try
			{
				// var1 selects the command. Values with no case, such as 0 or 1, fall to the
				// default distributor listing. A failing case breaks out and the method ends by
				// returning null.
				switch (telrevexParams.var1)
				{
					// command2 carries the new distributor name. On success var1 returns the new
					// user's Compteur, and var2 to var4 return the head playlist, media and
					// schedule-level ids.
					case 2: //Create Distributor
						AjouteDebug("ADGetDistributors new distrib=" + telrevexParams.command2);
						distribData dD = ADGetDatasFromExcel(v, nomCloud);
						if (dD != null)
						{
							TVTUser newu = await ADCreateDistributor(v, dD, telrevexParams.command2);
							if (newu != null)
							{
								telrevexParams.command1 = "OK";
								telrevexParams.var1 = newu.Compteur;
								telrevexParams.var2 = dD.headPlaylistId;
								telrevexParams.var3 = dD.headMediaId;
								telrevexParams.var4 = dD.headScheduleLevelId;
								return telrevexParams;
							}
						}
						break;

					// var2 is the distributor's user id. Its Name is compared, lowercased, with
					// getDistriName(name, refe) for each spreadsheet distributor. The matching
					// garages are sorted, serialized, then UTF-8 and base64 encoded into command2.
					// No match, or a match with no garages, returns null.
					case 3: //Read Garages List from distributor
						TVTUser selDistrib = v.myTELREVEXHelper.TVT.tvtEVW.getTVTUserFromIdSQL(telrevexParams.var2);
						if (selDistrib == null)
						{
							AjouteDebug("ADGetDistributors selDistrib=null");
						}
						else
						{
							dD = ADGetDatasFromExcel(v, nomCloud);
							if (dD != null)
							{
								string nameo = selDistrib.Name.ToLower();
								for (int i = 0; i < dD.distribs.Count; i++)
								{
									string name = getDistriName(dD.distribs[i].name, dD.distribs[i].refe);
									name = name.ToLower();
									if (name == nameo)
									{
										if (dD.distribs[i].garages.Count > 0)
										{
											dD.distribs[i].garages.Sort();
											string temp = SerializeObject(dD.distribs[i].garages);
											var bytes = System.Text.Encoding.UTF8.GetBytes(temp);
											var base64Content = Convert.ToBase64String(bytes);
											telrevexParams.command2 = base64Content;
											telrevexParams.command1 = "OK";
											return telrevexParams;
										}
									}
								}
							}
						}
						break;

					// Arguments are var2, command2 and var4. On success var2 to var4 return the
					// distributor-level ids read from dD after the create call, not the head ids.
					case 4: //Create Garage
						AjouteDebug("ADGetDistributors new garage=" + telrevexParams.command2);
						AjouteDebug("ADGetDistributors new distrib=" + telrevexParams.command2);
						dD = ADGetDatasFromExcel(v, nomCloud);
						if (dD != null)
						{
							TVTUser newu = await ADCreateGarage(v, dD, telrevexParams.var2, telrevexParams.command2, telrevexParams.var4);
							if (newu != null)
							{
								telrevexParams.command1 = "OK";
								telrevexParams.var1 = newu.Compteur;
								telrevexParams.var2 = dD.distribPlaylistId;
								telrevexParams.var3 = dD.distribMediaId;
								telrevexParams.var4 = dD.distribScheduleLevelId;
								return telrevexParams;
							}
						}
						break;

					// false skips the spreadsheet, so only the database context is loaded before
					// the delete.
					case 5: //Delete Garage
						distribData dD5 = ADGetDatasFromExcel(v, nomCloud, false);
						if (dD5 != null)
						{
							TVTUser newu = await ADDeleteGarage(v, dD5, telrevexParams.var2);
							if (newu != null)
							{
								telrevexParams.command1 = "OK";
								return telrevexParams;
							}
						}
						break;
					// var2 and command2 go to the importer. Only an exact "OK" result counts as
					// success.
					case 6://import CSV
						distribData dD6 = ADGetDatasFromExcel(v, nomCloud);
						if (dD6 != null)
						{
							string res = ADImportCSV(v, dD6, telrevexParams.var2, telrevexParams.command2);
							if (res == "OK")
							{
								telrevexParams.command1 = "OK";
								return telrevexParams;
							}
						}
						break;

					// Unlike the other cases, publish always returns the params, with whatever
					// ADPublish returned in command1. It returns null only if an exception is
					// thrown.
					case 7://Publish
						string respub = ADPublish(v, telrevexParams.var2, telrevexParams.var3);
						telrevexParams.command1 = respub;
						return telrevexParams;

					// No spreadsheet is read. The command returns the head playlist, media,
					// schedule-level and user ids in var1 to var4.
					case 8://Get Datas from Excel
						distribData dD8 = ADGetDatasFromExcel(v, nomCloud, false);
						if (dD8 != null)
						{
							telrevexParams.var1 = dD8.headPlaylistId;
							telrevexParams.var2 = dD8.headMediaId;
							telrevexParams.var3 = dD8.headScheduleLevelId;
							telrevexParams.var4 = dD8.headUserId;
							telrevexParams.command1 = "OK";
							return telrevexParams;
						}
						break;

					// Runs the licence check with a fixed string, then breaks, so the caller
					// always gets null.
					case 9://dev only
						testLicenceAD(v, "XXXX-XXXX-XXXX");
						break;
					default:
						//Read Distributor List		
						distribData dD0 = ADGetDatasFromExcel(v, nomCloud);
						if (dD0 != null)
						{
							if (dD0.distribs.Count > 0)
							{
								dD0.distribs.Sort();
								telrevexParams.command2 = "";
								for (int i = 0; i < dD0.distribs.Count; i++)
								{
									if (telrevexParams.command2 != "") telrevexParams.command2 += ";";
									telrevexParams.command2 += dD0.distribs[i].name;
								}
								telrevexParams.command1 = "OK";
								return telrevexParams;
							}
						}
						break;
				}
			}
			catch (Exception e)
			{
				// Any exception in a command is logged, and the method returns null.
				AjouteDebug("ADGetDistributors Exception error:" + e.Message);
			}
			return null;
		}
		/// <summary>
		/// Has no result. It normalizes the licence code, fetches the licence and then the order of
		/// the first licence, and reports each step only through the debug log. Failures in the
		/// order lookup are caught separately from the rest.
		/// </summary>
		private void testLicenceAD(myViewBag v, string licenceH)
		{
			try
			{
				AjouteDebug("testLicenceAD licence=" + licenceH);
				string rl = licenceH;
				rl = rl.Trim();
				// Dashes are removed after trimming, and exactly 12 characters must remain.
				// "XXXX-XXXX-XXXX" becomes 12 characters and passes.
				string licence = rl.Replace("-", "");
				if (licence.Length != 12)
				{
					AjouteDebug("testLicenceAD licence should have 14 characters");
					return;
				}

				TVTLicenceItem rlicence = new TVTLicenceItem();
				using (System.Net.WebClient client = new System.Net.WebClient())
				{
					System.Collections.Specialized.NameValueCollection formData = new System.Collections.Specialized.NameValueCollection();
					formData.Add("codelicence", licence);
					byte[] bytes = client.UploadValues("http://ns1.backoffice.example/basetvt/ClientFinals/LitLicence2", formData);
					string createString = System.Text.Encoding.UTF8.GetString(bytes);
					AjouteDebug("testLicenceAD licence for " + licence + " res=" + createString);
					MemoryStream ms = new MemoryStream(bytes);
					System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(List<Licence1>));
					// The response must deserialize as List<Licence1>. Only the first entry's
					// CommandeId is used.
					List<Licence1> licences = (List<Licence1>)serializer.Deserialize(ms);
					AjouteDebug("testLicenceAD A1");
					if ((licences != null) && (licences.Count > 0))
					{
						AjouteDebug("testLicenceAD A2");
						try
						{
							List<Commande1> coms = null;
							using (System.Net.WebClient client2 = new System.Net.WebClient())
							{
								AjouteDebug("getLCommandes com=3 id=" + licences[0].CommandeId);
								formData = new System.Collections.Specialized.NameValueCollection();
								formData.Add("idcommande", licences[0].CommandeId.ToString());
								bytes = client2.UploadValues("http://ns1.backoffice.example/basetvt/Commandes/LitCommande", formData);
								createString = System.Text.Encoding.UTF8.GetString(bytes);
								AjouteDebug("command for " + licence + " res=" + createString);
								ms = new MemoryStream(bytes);
								serializer = new System.Xml.Serialization.XmlSerializer(typeof(List<Commande1>));
								coms = (List<Commande1>)serializer.Deserialize(ms);
							}

							// Only an answer with exactly one order is logged as found.
							if ((coms != null) && (coms.Count == 1))
							{
								AjouteDebug("command trouvée pour licence");
							}
						}
						catch (Exception e1)
						{
							AjouteDebug("testLicenceAD Exception1 error1:" + e1.Message);
						}
					}
					else
					{
						AjouteDebug("testLicenceAD serialization error");
					}
				}
				rlicence.name = rl;
			}
			catch (Exception e)
			{
				AjouteDebug("testLicenceAD Exception error1:" + e.Message);
			}
		}
		/// <summary>
		/// Builds the distributor data shared by the commands: optional spreadsheet rows, then
		/// database objects anchored on the head ids. Returns null when the spreadsheet gives no
		/// distributors, when the head schedule level is not found exactly once, or on any
		/// exception.
		/// </summary>
		private distribData ADGetDatasFromExcel(myViewBag v, string nomCloud, bool loadExcel = true)
		{
			AjouteDebug("ADGetDatasFromExcel");
			try
			{
				distribData dD = new distribData();
				// Head ids are filled only when the host contains "n6". For other hosts they keep
				// whatever distribData initializes them to.
				if (nomCloud.Contains("n6"))
				{
					AjouteDebug("ADGetDatasFromExcel n6");
					dD.headMediaId = 113508;
					dD.headPlaylistId = 113506;
					dD.headScheduleLevelId = 2110;
					dD.headUserId = 989;
					dD.refUserId = 992;
					dD.defaultLocalId = 113531;
					dD.defaultInfoId = 113535;
				}
				dD.distribs = new List<distributeur>();
				// When loadExcel is false, distribs stays empty and the database step still runs.
				if (loadExcel)
				{
					using (DevExpress.Spreadsheet.Workbook workbook = new DevExpress.Spreadsheet.Workbook())
					{
						AjouteDebug("ADGetDatasFromExcel F1");
						configuration conf = System.Web.HttpContext.Current.Application["Configuration"] as configuration;
						string fileName = "D:\\Medias\\videos\\OBNOTEC\\AD\\zBaseGarage\\ID170389.xlsx";
						workbook.LoadDocument(fileName, DevExpress.Spreadsheet.DocumentFormat.Xlsx);
						DevExpress.Spreadsheet.Worksheet worksheet = workbook.Worksheets[0];
						workbook.Worksheets.ActiveWorksheet = workbook.Worksheets[0];
						AjouteDebug("ADGetDatasFromExcel F2");
						string ref1 = "";
						// The loop has no upper bound. It starts at row 2, below the header, and
						// stops at the first row whose G cell text is empty, so a blank G row in
						// the middle ends the read.
						for (int i = 2; ; i++)
						{
							ref1 = "G" + i.ToString();
							DevExpress.Spreadsheet.Cell cell = worksheet.Cells[ref1];
							string distri = cell.Value.ToString();
							if (distri == "")
							{
								break;
							}
							ref1 = "H" + i.ToString();
							cell = worksheet.Cells[ref1];
							string refDistri = cell.Value.ToString();
							// Each row yields one distributor, from columns G and H, and one
							// garage, from the other columns. ajouteAListeDistributeur merges
							// them, and its returned list replaces dD.distribs.
							distributeur distrib = new distributeur();
							distrib.name = distri;
							distrib.refe = refDistri;
							garage garage = new garage();
							ref1 = "C" + i.ToString();
							cell = worksheet.Cells[ref1];
							garage.name = cell.Value.ToString();
							ref1 = "A" + i.ToString();
							cell = worksheet.Cells[ref1];
							garage.refe = cell.Value.ToString();
							ref1 = "B" + i.ToString();
							cell = worksheet.Cells[ref1];
							garage.type = cell.Value.ToString();

							ref1 = "D" + i.ToString();
							cell = worksheet.Cells[ref1];
							garage.adresse = cell.Value.ToString();
							ref1 = "F" + i.ToString();
							cell = worksheet.Cells[ref1];
							garage.ville = cell.Value.ToString();
							ref1 = "E" + i.ToString();
							cell = worksheet.Cells[ref1];
							garage.cp = cell.Value.ToString();
							ref1 = "P" + i.ToString();
							cell = worksheet.Cells[ref1];
							garage.telephone = cell.Value.ToString();

							ref1 = "M" + i.ToString();
							cell = worksheet.Cells[ref1];
							garage.interlocuteur = cell.Value.ToString();
							ref1 = "N" + i.ToString();
							cell = worksheet.Cells[ref1];
							// The contact name joins columns M, N and O with single spaces, so
							// empty cells leave extra spaces.
							garage.interlocuteur += " " + cell.Value.ToString();
							ref1 = "O" + i.ToString();
							cell = worksheet.Cells[ref1];
							garage.interlocuteur += " " + cell.Value.ToString();

							ref1 = "G" + i.ToString();
							cell = worksheet.Cells[ref1];
							garage.animateur = cell.Value.ToString();
							if (garage.animateur != "") garage.animateurName = "Animateur:" + garage.animateur;
							ref1 = "I" + i.ToString();
							cell = worksheet.Cells[ref1];
							garage.animateurName = cell.Value.ToString();
							ref1 = "J" + i.ToString();
							cell = worksheet.Cells[ref1];
							garage.animateurName += " " + cell.Value.ToString();
							ref1 = "K" + i.ToString();
							cell = worksheet.Cells[ref1];
							garage.animateurEmail = cell.Value.ToString();
							ref1 = "L" + i.ToString();
							cell = worksheet.Cells[ref1];
							garage.animateurTelephone = cell.Value.ToString();


							ref1 = "AN" + i.ToString();
							cell = worksheet.Cells[ref1];
							garage.plageOuverture = cell.Value.ToString();

							dD.distribs = ajouteAListeDistributeur(distrib, dD.distribs, garage);
						}
					}
				}
				// An empty spreadsheet returns null only when the spreadsheet was requested.
				// Without loadExcel the database lookups always run.
				if ((dD.distribs.Count > 0)||(!loadExcel))
				{

					// Exactly one schedule level must come back for the head id, called with 0.
					// The rest of the context is then loaded: head media and playlist items, child
					// schedule levels (called with 1), users under the head user, and the
					// reference user.
					List<ScheduleLevels> d = v.myTELREVEXHelper.TVT.tvtEVW.getScheduleLevelsListSQL(v.myTELREVEXHelper.TVT.myCompanyID, v.telrevexUser, dD.headScheduleLevelId, 0);
					if ((d != null) && (d.Count == 1))
					{
						dD.slSource = d[0];
						dD.slSource.putArgument();
						dD.mil = v.myTELREVEXHelper.TVT.tvtEVW.getMediaItemFromLevelSQL(v.myTELREVEXHelper.TVT.myCompanyID, dD.headMediaId);
						dD.pll = v.myTELREVEXHelper.TVT.tvtEVW.getMediaItemFromLevelSQL(v.myTELREVEXHelper.TVT.myCompanyID, dD.headPlaylistId);
						dD.sll = v.myTELREVEXHelper.TVT.tvtEVW.getScheduleLevelsListSQL(v.myTELREVEXHelper.TVT.myCompanyID, v.telrevexUser, dD.headScheduleLevelId, 1);
						dD.userl = v.myTELREVEXHelper.TVT.tvtEVW.getTVTUserListSQL(v.myTELREVEXHelper.TVT.myCompanyID, false, dD.headUserId, 1);
						dD.refUser = v.myTELREVEXHelper.TVT.tvtEVW.getTVTUserFromIdSQL(dD.refUserId);
						return dD;
					}
					else
					{
						AjouteDebug("ADGetDatasFromExcel dD.slSource=0!");
					}
				}
				else
				{
					AjouteDebug("ADGetDatasFromExcel dD.distribs.Count=0!");
				}
			}
			catch (Exception e1)
			{
				AjouteDebug("ADGetDatasFromExcel Exception error1:" + e1.Message);
			}
			return null;
		}
		/// <summary>
		/// Only the user with one fixed email may run this. It reads spreadsheet rows 2 to 4,
		/// stopping early at an empty G cell, loads the same database context as
		/// ADGetDatasFromExcel, then runs ADImportBaseGaragesSeul once per distributor index. Every
		/// outcome is reported through the debug log only.
		/// </summary>
		private void ADImportBaseGarages(myViewBag v,TVTAwesomiumParams telrevexParams  )
		{
			try
			{
				if (v == null || v.telrevexUser == null)
				{
					return ;
				}
				if (v.userEmail == "")
				{
					return ;
				}
				if (v.telrevexUser.email != "garages@mail.example")
				{
					return ;
				}
				// var1 is only logged and is not used further here.
				int playlistId = telrevexParams.var1;
				AjouteDebug("ADImportBaseGarages id="+ playlistId);
				try
				{		
							distribData dD = new distribData();
							dD.distribs = new List<distributeur>();

							using (DevExpress.Spreadsheet.Workbook workbook = new DevExpress.Spreadsheet.Workbook())
							{
								int n = 0;
								DateTime refD = new DateTime(1900, 01, 01);
								AjouteDebug("ADImportBaseGarages F1");
								configuration conf = System.Web.HttpContext.Current.Application["Configuration"] as configuration;
								string fileName = "D:\\Medias\\videos\\OBNOTEC\\AD\\zBaseGarage\\ID170389.xlsx";
								workbook.LoadDocument(fileName, DevExpress.Spreadsheet.DocumentFormat.Xlsx);
								DevExpress.Spreadsheet.Worksheet worksheet = workbook.Worksheets[0];
								workbook.Worksheets.ActiveWorksheet = workbook.Worksheets[0];
								AjouteDebug("ADImportBaseGarages F2");
								int i;
								string ref1 = "";
								for (i = 2; i < 5; i++)
								{
									ref1 = "G" + i.ToString();
									DevExpress.Spreadsheet.Cell cell = worksheet.Cells[ref1];
									string distri = cell.Value.ToString();
									if (distri == "")
										break;
									ref1 = "H" + i.ToString();
									cell = worksheet.Cells[ref1];
									string refDistri = cell.Value.ToString();
									distributeur distrib = new distributeur();
									distrib.name = distri;
									distrib.refe = refDistri;
									garage garage = new garage();
									ref1 = "C" + i.ToString();
									cell = worksheet.Cells[ref1];
									garage.name = cell.Value.ToString();
									ref1 = "A" + i.ToString();
									cell = worksheet.Cells[ref1];
									garage.refe = cell.Value.ToString();
									dD.distribs = ajouteAListeDistributeur(distrib, dD.distribs, garage);
								}
                                    
							}
							// No distributors read means the database step is skipped and only a
							// log line is written.
							if (dD.distribs.Count > 0)
							{
								List<ScheduleLevels> d = v.myTELREVEXHelper.TVT.tvtEVW.getScheduleLevelsListSQL(v.myTELREVEXHelper.TVT.myCompanyID, v.telrevexUser, dD.headScheduleLevelId, 0);
								if ((d != null) && (d.Count == 1))
								{
									dD.slSource = d[0];
									dD.slSource.putArgument();
									dD.mil = v.myTELREVEXHelper.TVT.tvtEVW.getMediaItemFromLevelSQL(v.myTELREVEXHelper.TVT.myCompanyID, dD.headMediaId);
									dD.pll = v.myTELREVEXHelper.TVT.tvtEVW.getMediaItemFromLevelSQL(v.myTELREVEXHelper.TVT.myCompanyID, dD.headPlaylistId);
									dD.sll = v.myTELREVEXHelper.TVT.tvtEVW.getScheduleLevelsListSQL(v.myTELREVEXHelper.TVT.myCompanyID, v.telrevexUser, dD.headScheduleLevelId, 1);
									dD.userl = v.myTELREVEXHelper.TVT.tvtEVW.getTVTUserListSQL(v.myTELREVEXHelper.TVT.myCompanyID, false, dD.headUserId, 1);
									dD.refUser = v.myTELREVEXHelper.TVT.tvtEVW.getTVTUserFromIdSQL(dD.refUserId);
									// The whole gathered data object is serialized into the debug
									// log before the per-distributor imports run.
									AjouteDebug("ADImportBaseGarages res=" + SerializeObject(dD));
									for (int i = 0; i < dD.distribs.Count; i++)
										ADImportBaseGaragesSeul(v, dD, i);

								}
								else
								{
									AjouteDebug("ADImportBaseGarages dD.slSource=0!");
								}
							}
							else
							{
								AjouteDebug("ADImportBaseGarages dD.distribs.Count=0!");
							}

				}
				catch (Exception e1)
				{
					AjouteDebug("ADImportBaseGarages Exception error1:" + e1.Message);
				}
				return ;
			}
			catch (Exception e)
			{
				AjouteDebug("ADImportBaseGarages Exception error:" + e.Message);
			}
			return ;
		}
		private async Task<TVTAwesomiumParams> cFOCloud_SauveFichierDansMisc(myViewBag v, TVTAwesomiumParams telrevexParams)
		{
			try
			{
				AjouteDebug("cFOCloud_SauveFichierDansMisc");
				// The default result stays "Unknown error" when command3 is not an XML data URI.
				telrevexParams.command1 = "Unknown error";
				if (telrevexParams.command3.StartsWith("data:application/xml;base64,"))
				{
					//Dowload file via utf8 file
					string datas = telrevexParams.command3.Substring(28);
					byte[] data = Convert.FromBase64String(datas);
					datas = System.Text.Encoding.UTF8.GetString(data);
					      
					string miscDir = v.MediasDir + "\\misc\\";
					// command2 is the file name, appended to the misc folder under MediasDir and
					// then passed through sanitizeFilename.
					string dest = miscDir + telrevexParams.command2;
					dest = sanitizeFilename(dest);
					string fullMiscDir = Path.GetFullPath(miscDir);
					string fullDest = Path.GetFullPath(dest);
					// The resolved path must start with the resolved misc folder and be longer
					// than it. A name that resolves outside the folder, or to the folder itself,
					// returns "Invalid file name" without writing.
					if (!fullDest.StartsWith(fullMiscDir, StringComparison.OrdinalIgnoreCase) || fullDest.Length == fullMiscDir.Length)
					{
						AjouteDebug("cFOCloud_SauveFichierDansMisc invalid file name " + telrevexParams.command2);
						telrevexParams.command1 = "Invalid file name";
						return telrevexParams;
					}
					AjouteDebug("cFOCloud_SauveFichierDansMisc save to " + dest + " content=" + datas);
					// CreateText replaces any existing file at that path. Only a completed write
					// sets command1 to "OK".
					System.IO.StreamWriter wr = System.IO.File.CreateText(dest);
					wr.Write(datas);
					wr.Close();
					telrevexParams.command1 = "OK";
				}
			}
			catch (Exception e)
			{
				AjouteDebug("cFOCloud_SauveFichierDansMisc Exception error:" + e.Message);
				// The exception text goes back to the caller in command1, and the params are still
				// returned.
				telrevexParams.command1 = "Exception error:" + e.Message;
			}
			return telrevexParams;
		}
		/// <summary>
		/// Sends one map box as a single-town JSON payload. The result is "OK", or the error text
		/// with the JSON appended.
		/// </summary>
		private string sendJsonToAPIDEVHead(grMapBox b)
        {
			// json=: {"towns":[{"desc": "Paris", "lat": 48.913698, "lon":2.441025, "z": 16.0,"resx":956,"resy":669}],"category":"cinemas"}'

			grMapBoxForJsonHead re = new grMapBoxForJsonHead();
			grMapBoxForJson ls = new grMapBoxForJson();
			ls.desc = "Paris";
			// Dots are replaced with commas before double.Parse, so parsing relies on the current
			// culture reading a comma as the decimal separator.
			ls.lat = double.Parse(b.latitude.Replace(".", ","));
			ls.lon = double.Parse(b.longitude.Replace(".", ","));
			// zoom is stored scaled by 100. For example, 1600 becomes 16.0.
			double n = (double)b.zoom / 100;
			ls.z = n;
			ls.resx = b.resx;
			ls.resy = b.resy;
			ls.guid = b.guid;
			re.towns.Add(ls);
			string jsonContent = Newtonsoft.Json.JsonConvert.SerializeObject(re, Newtonsoft.Json.Formatting.Indented);
			string ret = sendJsonToAPIDEV(jsonContent);
			if (ret != "OK")
			{
				ret += " for json=" + jsonContent;
			}
			return ret;
		}
		/// <summary>
		/// Posts raw JSON to the scraping endpoint. It returns "OK" or a message starting "Error:"
		/// and never throws, because network and HTTP failures, which GetResponse raises as
		/// WebException, are caught and turned into text.
		/// </summary>
		private string sendJsonToAPIDEV(string jsonDatas)
        {
			string erreur = "";
			try
			{
				AjouteDebug("sendJsonToAPIDEV for " + jsonDatas);
				var request = System.Net.WebRequest.Create("https://api.dev.cloud.example/scrap/items");
				request.ContentType = "application/json";
				request.Headers["scraper"] = "googlemaps";
				request.Headers[System.Net.HttpRequestHeader.AcceptEncoding] = "UTF-8";
				request.Headers[System.Net.HttpRequestHeader.ContentEncoding] = "UTF-8";
				request.Headers["x-li-format"] = "json";
				request.Method = "POST";

				// The body must be written and the request stream closed before GetResponse, which
				// sends the request.
				using (var streamWriter = new System.IO.StreamWriter(request.GetRequestStream()))
				{
					streamWriter.Write(jsonDatas);
					streamWriter.Flush();
					streamWriter.Close();
					streamWriter.Dispose();
				}

					AjouteDebug("sendJsonToAPIDEV P1");
					var httpResponse = request.GetResponse();
					AjouteDebug("sendJsonToAPIDEV P2");
					var receiveStream = httpResponse.GetResponseStream();

					System.IO.StreamReader readStream = new System.IO.StreamReader(receiveStream, System.Text.Encoding.UTF8);
					AjouteDebug("sendJsonToAPIDEV P3");
					string str = readStream.ReadToEnd();
					AjouteDebug("sendJsonToAPIDEV P4 content=" + str);
					readStream.Close();
					// Success requires the body to contain the success flag with backslash-escaped
					// quotes and exactly one space before true, as it appears inside a
					// JSON-encoded string. Any other body counts as an error.
					if (str.Contains("\\\"success\\\": true"))
					{
						AjouteDebug("sendJsonToAPIDEV success");
					}
					else
					{
						erreur = "Error: sendJsonToApiDev: receive error message:" + str+" for "+ jsonDatas;
						AjouteDebug(erreur);
						return erreur;

					}
			}
			catch (Exception e)
			{
				erreur = "Error: sendJsonToApiDev:" + e.Message+" for "+ jsonDatas;
				AjouteDebug(erreur);
				return erreur;
			}
			AjouteDebug("sendJsonToAPIDEV return OK");
			return "OK";
		}
	}
}

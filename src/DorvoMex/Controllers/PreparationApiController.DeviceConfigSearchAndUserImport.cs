/*
 * Handles several request types for one controller, all reading and writing a shared params
 * object. They cover switching a device through its schedule-level ancestry, configuring a
 * checkout device from an XML database record and pushing a command to it, searching playlists,
 * users and schedule levels, bulk-importing users from a workbook, and collecting scheduler
 * status. Results travel back in the params object: command1 carries a status or file text,
 * command2 and command3 hold parallel semicolon-separated name and id lists, and command5,
 * command6 and var1 carry status data. The guarded entry points return null when the view bag, its
 * user, the email or right slot 41 fail. Their exceptions are caught and reported as an error
 * string in command1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using System.IO;
using System.Windows.Forms;
using System.Drawing.Imaging;
using DevExpress.Spreadsheet;
using DorvoMex.Models;
using System.Security.Cryptography;
using System.Diagnostics;
using System.ServiceProcess;
using System.Threading.Tasks;

namespace DorvoMex.Controllers
{
    public partial class PreparationApiController : ApiController
    {

		/// <summary>
		/// Reads the device id from var1 and the mode from var2. It first confirms the device's
		/// schedule level lies under one of the caller's allowed levels, then climbs the level's
		/// parent chain until a level with non-zero Kasa is found and switches the device with that
		/// level. Guard failures return null, while the later failures return tvtParams with a
		/// message in command1.
		/// </summary>
		private async Task<QuaviZo.sources.TVTAwesomiumParams> sendSwitchONOff(myViewBag v, QuaviZo.sources.TVTAwesomiumParams tvtParams)
        {
			try
			{
				AjouteDebug("sendSwitchONOff");
				if (v == null || v.tvtUser == null)
				{
					return null;
				}
				if (v.userEmail == "")
				{
					return null;
				}
				// Right slot 41 must be non-zero; the same check opens
				// configureDeviceFromDatabase, importeUtilisateurs and getInfosFromClouds.
				if (v.tvtUser.R.rights[41] == 0)
				{
					return null;
				}
				int deviceID = tvtParams.var1;
				int mode = tvtParams.var2;
				QuaviZo.sources.TVToolsResponseComputersEVW res = v.myTVTHelper.getComputer(deviceID);
				// A device whose level is 0 is reported as not found, so unassigned devices can
				// never be switched.
				if (res == null || (res != null && res.level == 0))
				{
					tvtParams.command1 = "Error: device not found";
                    return tvtParams;
				}
				Dictionary<int, QuaviZo.sources.ScheduleLevels> sll = v.myTVTHelper.getScheduleLevels(v.tvtUser, false);
				if (sll == null)
				{
                    tvtParams.command1 = "Error: Schedule level not found";
                    return tvtParams;
				}
				bool doitc = v.myTVTHelper.verifieSiLevelDansStartingLevel(sll, v.tvtUser, res.level, v.tvtUser.startingLevel);
				if (doitc == false)
				{
					// The fallback levels sit at right slots 460, 462, 464, 466 and 468 (k = 0, 2,
					// 4, 6, 8); zero slots are skipped and the first match ends the loop. Example:
					// if rights[462] is 17 and level 17 contains the device's level, doitc becomes
					// true at k = 2.
					int startRight = 460;
					for (int k = 0; k < 10; k += 2)
					{
						if (v.tvtUser.R.rights[startRight + k] != 0)
						{
							int id = v.tvtUser.R.rights[startRight + k];
							doitc = v.myTVTHelper.verifieSiLevelDansStartingLevel(sll, v.tvtUser, res.level, id);
							if (doitc == true) break;
						}
					}
				}
				if (doitc == false)
				{
					tvtParams.command1 = "Error";
                    return tvtParams;
				}
				res.metArgument();
				int idMaster = res.level;
				// Each lookup fetches the record of idMaster, and that record's level field is its
				// parent, used as the next idMaster. Example: device at level 12 with Kasa 0 and
				// parent 5; level 5 has Kasa 3, so switchDevice runs with the record of level 5.
				// The loop ends when a parent of 0 is reached.
				while (idMaster != 0)
				{
					List<QuaviZo.sources.ScheduleLevels> sll2 = v.myTVTHelper.TVT.tvtEVW.getScheduleLevelsListSQL(v.myTVTHelper.TVT.myCompanyID, v.tvtUser, idMaster, 0, "");
					if (sll2 != null && sll2.Count > 0)
					{
						sll2[0].putArgument();
						if (sll2[0].Kasa != 0)
						{
							string res2 = await switchDevice(res, sll2[0], mode);
							tvtParams.command1 = res2;
							return tvtParams;
						}
						idMaster = sll2[0].level;
					}
					else
					{
						// A missing record partway up the chain stops the walk instead of skipping
						// to another level.
						tvtParams.command1 = "Error strange";
                        return tvtParams;
					}
				}
				// Reached only when no level in the chain had a non-zero Kasa; nothing was
				// switched, yet the result is OK.
				tvtParams.command1 = "OK";
                return tvtParams;
            }
            catch (Exception e)
			{
				AjouteDebug("sendSwitchONOffe Exception error:" + e.Message);
				tvtParams.command1 = "error";
                return tvtParams;
			}
        }

		/// <summary>
		/// Inputs are var1 as the database media item id, var2 as the device counterID and var3 as
		/// the record id searched in column 0. The record's type column selects Express or Standard
		/// checkout, which sets the checkout type and a child schedule level. The device's stored
		/// S1 and level are then rewritten, and a ConfigCheckoutV3 command is sent and polled until
		/// done. Most failures are logged and return null; OK only means the command was sent.
		/// </summary>
		private QuaviZo.sources.TVTAwesomiumParams configureDeviceFromDatabase(myViewBag v, QuaviZo.sources.TVTAwesomiumParams tvtParams)
		{
			try
			{
				AjouteDebug("configureDeviceFromDatabase");
				if (v == null || v.tvtUser == null)
				{
					return null;
				}
				if (v.userEmail == "")
				{
					return null;
				}
				if (v.tvtUser.R.rights[41] == 0)
				{
					return null;
				}
				if (tvtParams.var1 == 0)
				{
					return null;
				}
                AjouteDebug("configureDeviceFromDatabase P1");
				string url = v.MediasURL.ToLower();
                // The lowercased media URL must contain one of the two host names, otherwise
                // nothing is configured.
                if (url.Contains("media1.server.example") == false && url.Contains("media2.server.example") == false)
				{
					return null;
				}
				int databaseID = tvtParams.var1;
				// Example: a name "Shop A\caisses\" becomes "Shop A\caisses", then
				// "TVTCloud:/Medias/misc/databases/Shop%20A/caisses"; only spaces are encoded.
				string databaseName = getFullMediaItemName1(v, databaseID, "");
				databaseName = databaseName.TrimEnd('\\');
				string databaseURL = @"TVTCloud:/Medias/misc/databases/" + databaseName;
				databaseURL = databaseURL.Replace("\\", "/");
				databaseURL = databaseURL.Replace(" ", "%20");
                AjouteDebug("configureDeviceFromDatabase set databaseName=" + databaseURL);
                // The local copy is expected under the same relative name inside
                // MediasDir\misc\Databases.
                string databaseName2 = v.MediasDir + "\\misc\\Databases\\" + databaseName;
				if (File.Exists(databaseName2) == false)
				{
					AjouteDebug("configureDeviceFromDatabase database doesn't exist " + databaseName2);
					return null;
				}
				QuaviZo.sources.myXML myDatabase = new QuaviZo.sources.myXML();
				myDatabase = myDatabase.loadMyXML(databaseName2);
				// A database with fewer than two fields is rejected; fields 0, 2 and 3 are read
				// further down.
				if (myDatabase == null || (myDatabase != null && (myDatabase.fields == null)) || myDatabase.fields.Count < 2)
				{
					AjouteDebug("configureDeviceFromDatabase no record or problem for " + databaseName2);
					return null;
				}
				string param = myDatabase.specialTypeParameter;
				if (param == "")
				{
					AjouteDebug("configureDeviceFromDatabase no param for " + databaseName2);
					return null;
				}
				// Mediatheque|id|scheduleLevel
				List<string> pp = param.Split(',').ToList();
				// The parameter must split on commas into exactly three parts. Part 1 is parsed as
				// the parent level id and part 2 is the base schedule-level path. Example
				// "x,42,Stores\Paris" gives id 42 and scheduleLevel "Stores\Paris"; a non-numeric
				// part 1 throws into the outer catch.
				if (pp == null || (pp != null && pp.Count != 3))
				{
					AjouteDebug("configureDeviceFromDatabase files not correct for " + databaseName2);
					return null;
				}
				string scheduleLevel = pp[2];
				int id = int.Parse(pp[1]);
				AjouteDebug("configureDeviceFromDatabase scheduleLevel=" + scheduleLevel + " id=" + id + "");
				int recordPosition = -1;
				// lookup for pv.id=var3
				int caisseID = tvtParams.var3;
				// Cells in column 0 that fail to parse are compared as 0, and the first match
				// wins.
				for (int i = 0; i < myDatabase.fields[0].records.Count; i++)
				{
					int idTemp = 0;
					try
					{
						idTemp = int.Parse(myDatabase.fields[0].records[i].val);
					}
					catch
					{
					}
					if (idTemp == caisseID)
					{
						recordPosition = i;
						break;
					}
				}
				if (recordPosition == -1)
				{
					AjouteDebug("configureDeviceFromDatabase cannot find id=" + caisseID + " in " + databaseName2);
					return null;
				}
				// check if type caisse is correct
				// is index 3
				string article_id = myDatabase.fields[3].records[recordPosition].val.ToLower();
				// Column 3, lowercased, must be exactly "eco" or "trad".
				if (article_id != "eco" && article_id != "trad")
				{
					AjouteDebug("configureDeviceFromDatabase type caisse pas correct (" + article_id + ") in " + databaseName2);
					return null;
				}
				string extraLevel = "";
				// "eco" keeps checkoutType 1 with "Express Checkout"; "trad" gives checkoutType 2
				// with "Standard Checkout".
				int checkoutType = 1;
				if (article_id == "eco")
				{
					extraLevel = "Express Checkout";
				}
				else
				{
					checkoutType = 2;
					extraLevel = "Standard Checkout";
				}
				// Example: "Stores\Paris" becomes "Stores\Paris\Express Checkout".
				scheduleLevel = scheduleLevel + "\\" + extraLevel;
				AjouteDebug("configureDeviceFromDatabase final scheduleLevel=" + scheduleLevel + "");
				// find compteur of scheduleLevel
				int compteur = 0;
				// Among the levels returned for id, the first whose name exactly equals extraLevel
				// supplies compteur, the level id later written to the device; 0 means no such
				// child was found.
				List<QuaviZo.sources.ScheduleLevels> sll = v.myTVTHelper.TVT.tvtEVW.getScheduleLevelsListSQL(v.myTVTHelper.TVT.myCompanyID, v.tvtUser, id, 1, "");
				if (sll != null && sll.Count > 0)
				{
					for (int i = 0; i < sll.Count; i++)
					{
						if (sll[i].name == extraLevel)
						{
							AjouteDebug("configureDeviceFromDatabase found schedule level id=" + sll[i].compteur);
							compteur = sll[i].compteur;
							break;
						}
					}
				}
				if (compteur == 0)
				{
					AjouteDebug("configureDeviceFromDatabase cannot find " + compteur);
					return null;
				}
				string nomCaisse = myDatabase.fields[2].records[recordPosition].val;
				AjouteDebug("configureDeviceFromDatabase nom Caisse=" + nomCaisse);
				// Example: "ConfigCheckoutV3 Caisse
				// 3,TVTCloud:/Medias/misc/databases/...,1,Stores\Paris\Express Checkout". The
				// fields are joined by commas in this fixed order.
				string commande = "ConfigCheckoutV3 " + nomCaisse + "," + databaseURL + "," + checkoutType + "," + scheduleLevel + "";
                AjouteDebug("configureDeviceFromDatabase commande=" + commande);

                // The device must appear by counterID in the player list; only its presence is
                // checked, and the found index is not used afterwards.
                List<QuaviZo.sources.TVToolsResponseComputersEVW> tresp = getPlayerPCList2("", 0);
				if (tresp == null || (tresp != null && tresp.Count == 0))
				{
					AjouteDebug("configureDeviceFromDatabase no device!");
					return null;
				}
				recordPosition = -1;
				for (int i = 0; i < tresp.Count; i++)
				{
					if (tresp[i].counterID == tvtParams.var2)
					{
						recordPosition = i;
						break;
					}
				}
				if (recordPosition == -1)
				{
					AjouteDebug("configureDeviceFromDatabase cannot find devie id=" + tvtParams.var2);
					return null;
				}
				// Opens a session used for every call below; it is closed with StopSession after
				// polling.
				everyWhereConnection econn = configureEVW(v, true);
				if (econn.status == true)
				{
					QuaviZo.sources.TVToolsResponseComputersEVW t = null;
					// get info about this device
					DorvoMex.nvService.BraraLinResponseByte1 res4 = new DorvoMex.nvService.BraraLinResponseByte1();
					initBraraLinResponseByte1(ref res4);
					res4.v1 = tvtParams.var2;
					res4 = econn.oserviceEVW.genericMethod1(39, res4);
					if (res4.error == null)
					{
						if (res4.res != null)
						{
							string tt = v.myTVTHelper.TVT.unzipString(res4.res);
							if (tt != null)
							{
								t = new QuaviZo.sources.TVToolsResponseComputersEVW();
								t = (QuaviZo.sources.TVToolsResponseComputersEVW)v.myTVTHelper.TVT.DeserializeObjectString(tt, t);
							}
						}
					}
					if (t == null)
					{
						AjouteDebug("configureDeviceFromDatabase t==null!");
					}
					else
					{
						AjouteDebug("configureDeviceFromDatabase S1 avant:" + t.S1 + " level=" + t.level);
						// The device record takes the new path and level id, then is serialized,
						// zipped and sent back with request code 1; that call's response is not
						// inspected.
						t.S1 = scheduleLevel;
						t.level = compteur;
						res4 = new DorvoMex.nvService.BraraLinResponseByte1();
						initBraraLinResponseByte1(ref res4);
						string ttt = v.myTVTHelper.TVT.SerializeObject(t);
						res4.res = v.myTVTHelper.TVT.zipString(ttt);
						res4 = econn.oserviceEVW.genericMethod1(1, res4);
					}
					List<int> pcListID = new List<int>();
					pcListID.Add(tvtParams.var2);
					// force reloadDelay to 0
					commande += ";setininode System MinReloadDelay=0";
					string buffer = "092¤" + commande;
					// Final frame: "1!" + session id + "!" + the "092¤" prefix + the command
					// string.
					buffer = "1!" + econn.myNumID + "!" + buffer + "";
					AjouteDebug("configureDeviceFromDatabase send for device Id=" + tvtParams.var2 + " com:" + buffer);
					econn.oserviceEVW.sendCommandPPCDebut1(pcListID.ToArray(), buffer, econn.myNumID);
					int encore = 0;
					DorvoMex.nvService.BraraLinResponseSendCommandPPC res5 = null;
					int bloq = 0;
					// encore stays 0 while polling; it becomes 2 on "finished", 3 when an error is
					// reported, and 1 on an exception. Each pass increments bloq, and after more
					// than 30 passes (about 30 seconds of 1-second sleeps) the command is broken
					// off. The outcome is only logged and does not change the returned status.
					while (encore == 0)
					{
						try
						{
							res5 = econn.oserviceEVW.sendCommandPPCLoop1(econn.myNumID);
							if (res5 != null)
							{
								AjouteDebug("configureDeviceFromDatabase mess=" + res5.mess);
								AjouteDebug("configureDeviceFromDatabase resMess =" + res5.resMess);
								if (res5.resMess != null && res5.resMess.Count() > 0)
								{
									AjouteDebug("configureDeviceFromDatabase resMess0 =" + res5.resMess[0]);
								}
								if (res5.mess == "finished" || res5.error != null)
								{
									if (res5.mess == "finished")
									{
										encore = 2;
									}
									else
									{
										encore = 3;
									}
								}
							}
						}
						catch (System.Exception e)
						{
							res5.error = e.Message.ToString();
							encore = 1;
						}
						bloq++;
						if (bloq > 30)
						{
							econn.oserviceEVW.breakCommandPPC2(econn.myNumID);
							break;
						}
						// Sleeps only when another poll will follow, so a finished or failed pass
						// exits at once.
						if (encore == 0) System.Threading.Thread.Sleep(1000);
					}
					AjouteDebug("configureDeviceFromDatabase fin=" + encore + "");
					econn.oserviceEVW.StopSession(econn.myNumID);
				}
				else
				{
					AjouteDebug("configureDeviceFromDatabase cannot connect to everyWhere");
					return null;
				}
				tvtParams.command1 = "OK";
				return tvtParams;
			}
            catch (Exception e)
			{
				AjouteDebug("configureDeviceFromDatabase Exception error:" + e.Message);
                tvtParams.command1 = "error";
				return tvtParams;
			}
        }

		/// <summary>
		/// Runs a text search on media items and keeps those the caller may access. It appends each
		/// full name to command2 and each compteur to command3, so both lists align by position.
		/// The lists are not reset here, and mode 1 is checked for access as type 0. Exceptions are
		/// logged and any entries already appended remain.
		/// </summary>
		private void searchLevelPlaylist(myViewBag v, QuaviZo.sources.TVTAwesomiumParams tvtParams, string name, int mode)
		{
			try
			{
				List<QuaviZo.sources.MediaItems> mil = v.myTVTHelper.TVT.tvtEVW.chercheMediaItemFromTextSQL(name, mode, 0, 2, "", null, 0, null);
				AjouteDebug("searchLevelPlaylist mode=" + mode + " mil=" + SerializeObject(mil));
				int KTYPE = mode;
				if (mode == 1)
				{
					KTYPE = 0;
				}
				if (mil != null && mil.Count > 0)
				{
					for (int i = 0; i < mil.Count; i++)
					{
						string mediaItemNameLevel = getFullMediaItemName1(v, mil[i].compteur, "");
						mediaItemNameLevel = mediaItemNameLevel.TrimEnd('\\');
						if (verifyIfUserCanAccessMedia(v, mediaItemNameLevel, KTYPE, false, null, false) != null)
						{
							// The separator goes only between entries, giving for example
							// "A\B;C\D" in command2 and "12;40" in command3.
							if (tvtParams.command2 != "") tvtParams.command2 += ";";
							tvtParams.command2 += mediaItemNameLevel;
							if (tvtParams.command3 != "") tvtParams.command3 += ";";
							tvtParams.command3 = tvtParams.command3 + mil[i].compteur;
						}
					}
				}
			}
            catch (Exception e)
			{
				AjouteDebug("searchLevelPlaylist Exception error:" + e.Message);
			}
        }

		/// <summary>
		/// Walks parents recursively: true once level equals the user's non-zero starting level,
		/// false at level 0 or when no record is found. Example: starting level 5, level 12 with
		/// parent 8, and 8 with parent 5 gives true after two lookups.
		/// </summary>
		private bool chercheSiScheduleLevelDansUserLevel(myViewBag v, int level)
		{
			if (level == 0)
				return false;
			if (v.tvtUser.startingLevel != 0 && level == v.tvtUser.startingLevel)
			{
				return true;
			}
			List<QuaviZo.sources.ScheduleLevels> sll = v.myTVTHelper.TVT.tvtEVW.getScheduleLevelsListSQL(v.myTVTHelper.TVT.myCompanyID, v.tvtUser, level, 0, "");
            if (sll != null && sll.Count > 0)
			{
				return chercheSiScheduleLevelDansUserLevel(v, sll[0].level);
			}
			return false;
		}

		/// <summary>
		/// Clears command2 and command3, then lists users matching name as "Name(email)" with their
		/// Compteur ids in the same order. Callers whose email is in the fixed list below see every
		/// match; others see only users for which findIfUserIsAUserOfAdmin returns true.
		/// </summary>
		private void searchLevelUser(myViewBag v, QuaviZo.sources.TVTAwesomiumParams tvtParams, string name)
		{
            try
            {
				AjouteDebug("searchLevelUser for " + name);
                tvtParams.command2 = "";
                tvtParams.command3 = "";
                List<QuaviZo.sources.TVTUser> mil = v.myTVTHelper.TVT.tvtEVW.getTVTUserListSQL(v.myTVTHelper.TVT.myCompanyID, false, 0, 2, name);
                if (mil != null)
                {
                    for (int i = 0; i < mil.Count; i++)
                    {
						bool doit = false;
						if (v.tvtUser.email == "admin1@support.example" || v.tvtUser.email.ToLower() == "admin2@support.example" || v.tvtUser.email.ToLower() == "demo@support.example" || v.tvtUser.email.ToLower() == "admin3@support.example" || v.tvtUser.email.ToLower() == "admin4@support.example")
						{
							doit = true;
						}
						else
						{
							if (findIfUserIsAUserOfAdmin(v, mil[i].Compteur, v.tvtUser.Compteur) == true)
							{
								doit = true;
							}
						}
						if (doit == true)
						{
							if (tvtParams.command2 != "") tvtParams.command2 += ";";
							tvtParams.command2 += mil[i].Name + "(" + mil[i].email + ")";
							if (tvtParams.command3 != "") tvtParams.command3 += ";";
							tvtParams.command3 = tvtParams.command3 + mil[i].Compteur;
						}
                    }
                }
				else
				{
					AjouteDebug("searchLevelUser null");
				}
            }
            catch (Exception e)
            {
                AjouteDebug("searchLevelPlaylist Exception error:" + e.Message);
            }
        }

        /// <summary>
        /// Lists schedule levels whose name contains name, ignoring case, and keeps those reachable
        /// from the caller's starting level. Results are appended to command2 and command3 without
        /// clearing them first.
        /// </summary>
        private void searchLevelSchedule(myViewBag v, QuaviZo.sources.TVTAwesomiumParams tvtParams, string name)
		{
            try
            {
                List<QuaviZo.sources.ScheduleLevels> sll = v.myTVTHelper.TVT.tvtEVW.getScheduleLevelsListSQL(v.myTVTHelper.TVT.myCompanyID, v.tvtUser, 0, 2, name);
                if (sll != null && sll.Count > 0)
                {
                    for (int i = 0; i < sll.Count; i++)
                    {
						if (sll[i].name.ToLower().Contains(name.ToLower()) == true)
						{
							// check if this schedule is included in user's starting level
							if (chercheSiScheduleLevelDansUserLevel(v, sll[i].level) == true)
							{
								if (tvtParams.command2 != "") tvtParams.command2 += ";";
								tvtParams.command2 += sll[i].name;
								if (tvtParams.command3 != "") tvtParams.command3 += ";";
								tvtParams.command3 = tvtParams.command3 + sll[i].compteur;
							}
						}
                    }
                }
				else
				{
					AjouteDebug("searchLevelSchedule sll=null!");
				}
            }
            catch (Exception e)
            {
                AjouteDebug("searchLevelPlaylist Exception error:" + e.Message);
            }
        }

        /// <summary>
        /// Reads the workbook in the application directory, first sheet, and creates one user per
        /// row from columns A to D. Column A is the first name, B the last name, C the email and D
        /// the password. All other settings are copied from the user with id 1961, whose Compteur
        /// becomes the new user's Admin. If that user is not found, nothing is imported and
        /// tvtParams is returned unchanged.
        /// </summary>
        private QuaviZo.sources.TVTAwesomiumParams importeUtilisateurs(myViewBag v, QuaviZo.sources.TVTAwesomiumParams tvtParams)
        {
            try
            {
                AjouteDebug("importeUtilisateurs");
                if (v == null || v.tvtUser == null)
                {
                    return null;
                }
                if (v.userEmail == "")
                {
                    return null;
                }
                if (v.tvtUser.R.rights[41] == 0)
                {
                    return null;
                }
                QuaviZo.sources.configuration conf = System.Web.HttpContext.Current.Application["Configuration"] as QuaviZo.sources.configuration;
                string directory = conf.applicationDir;
                string importFile = directory + "\\Liste_users_BraraLin.xlsx";
                Workbook book = new Workbook();
                book.LoadDocument(importFile);
                Worksheet worksheet = book.Worksheets[0];
                book.Worksheets.ActiveWorksheet = book.Worksheets[0];
                int modelID = 1961;
                QuaviZo.sources.TVTUser tvtUserModel = v.myTVTHelper.TVT.tvtEVW.getTVTUserFromIdSQL(modelID);
                if (tvtUserModel != null)
                {
                    tvtUserModel.putArgument();
                    string buffer = "";
                    // Rows 2 to 186 inclusive are read (185 rows); row 1 is skipped, and the range
                    // does not depend on how many rows the sheet holds.
                    for (int i = 2; i < 187; i++)
                    {
                        buffer = "A" + i + "";
                        Cell c = worksheet.Cells[buffer];
                        string a1 = c.Value.ToString();
                        buffer = "B" + i + "";
                        c = worksheet.Cells[buffer];
                        string a2 = c.Value.ToString();
                        buffer = "C" + i + "";
                        c = worksheet.Cells[buffer];
                        string a3 = c.Value.ToString();
                        buffer = "D" + i + "";
                        c = worksheet.Cells[buffer];
                        string a4 = c.Value.ToString();
                        AjouteDebug("importeUtilisateurs " + a1 + " " + a2 + " " + a3);
                        QuaviZo.sources.TVTUser newtvtUser = new QuaviZo.sources.TVTUser();
                        newtvtUser.email = a3;
                        newtvtUser.Name = a1 + " " + a2;
                        // Column D is stored hashed in Password and unchanged in info.
                        newtvtUser.Password = v.myTVTHelper.passwordHash(a4);
                        newtvtUser.Admin = tvtUserModel.Compteur;
                        newtvtUser.info = a4;
                        newtvtUser.startingLevel = tvtUserModel.startingLevel;
                        newtvtUser.startingLevelDesigns = tvtUserModel.startingLevelDesigns;
                        newtvtUser.startingLevelCommands = tvtUserModel.startingLevelCommands;
                        newtvtUser.startingLevelGroups = tvtUserModel.startingLevelGroups;
                        newtvtUser.startingLevelDashboard = tvtUserModel.startingLevelDashboard;
                        newtvtUser.startingLevelTemplates = tvtUserModel.startingLevelTemplates;
                        newtvtUser.startingLevelDatabase = tvtUserModel.startingLevelDatabase;
                        newtvtUser.startingLevelTemplates1 = tvtUserModel.startingLevelTemplates1;
                        newtvtUser.startingLevelTemplates1b = tvtUserModel.startingLevelTemplates1b;
                        newtvtUser.startingLevelVideos = tvtUserModel.startingLevelVideos;
                        newtvtUser.startingLevelMD = tvtUserModel.startingLevelMD;
                        newtvtUser.startingLevelmz = tvtUserModel.startingLevelmz;
                        newtvtUser.Groupe = tvtUserModel.Groupe;
                        newtvtUser.company_ID = v.myTVTHelper.TVT.myCompanyID;
                        newtvtUser.flag = tvtUserModel.flag;
                        newtvtUser.rightString = tvtUserModel.rightString;
                        // Rights are loaded from the model, slot 41 is cleared, and the string is
                        // saved again, so imported users fail the slot-41 guard at the start of
                        // this file's entry points.
                        newtvtUser.R.chargeRights(tvtUserModel.rightString);
                        newtvtUser.R.rights[41] = 0;
                        newtvtUser.rightString = newtvtUser.R.saveRights();
                        newtvtUser.referencedUser = tvtUserModel.referencedUser;
                        newtvtUser.bookingConfigurationNum = tvtUserModel.bookingConfigurationNum;
                        newtvtUser.param1 = tvtUserModel.param1;
                        newtvtUser.param2 = tvtUserModel.param2;
                        newtvtUser.param3 = tvtUserModel.param3;
                        newtvtUser.param4 = tvtUserModel.param4;
                        newtvtUser.param5 = tvtUserModel.param5;
                        newtvtUser.headLevel = tvtUserModel.headLevel;
                        newtvtUser.headLevelDesigns = tvtUserModel.headLevelDesigns;
                        newtvtUser.headLevelVideos = tvtUserModel.headLevelVideos;
                        newtvtUser.headLevelTemplates = tvtUserModel.headLevelTemplates;
                        newtvtUser.headLevelDatabase = tvtUserModel.headLevelDatabase;
                        newtvtUser.headLevelTemplates1b = tvtUserModel.headLevelTemplates1b;
                        // Each row is added on its own; an exception stops the loop, leaves
                        // earlier rows added and reports the error in command1.
                        v.myTVTHelper.TVT.tvtEVW.TVTUserAdd(newtvtUser, v.myTVTHelper.TVT.selectedCompaniesLevel);
                    }
                }
                return tvtParams;
            }
            catch (Exception e)
            {
                AjouteDebug("importeUtilisateurs Exception error:" + e.Message);
                tvtParams.command1 = "Error: unknown error";
                return tvtParams;
            }
        }

        /// <summary>
        /// Collects status for display. command1 holds the scanner's stats.xml text, and a missing
        /// file throws into the catch. command5 holds the sync file name from the pull-mode file,
        /// command6 a list of key=value; entries, and var1 the scheduler number, or -1 when it
        /// cannot be read.
        /// </summary>
        private QuaviZo.sources.TVTAwesomiumParams getInfosFromClouds(myViewBag v, QuaviZo.sources.TVTAwesomiumParams tvtParams)
		{
			try
			{
				AjouteDebug("getInfosFromClouds");
				if (v == null || v.tvtUser == null)
				{
					return null;
				}
				if (v.userEmail == "")
				{
					return null;
				}
				if (v.tvtUser.R.rights[41] == 0)
				{
					return null;
				}
                // get statistics from TVTCloud
                string path = v.BraraLinDir + "\\prive\\dotnet\\TVTSchedulerScanner\\stats.xml";
                StreamReader sr = new StreamReader(path);
                tvtParams.command1 = sr.ReadToEnd();
				sr.Close();
				sr.Dispose();
				// get pull info
				string line = "";
				string status = "";
                path = v.MediasDir + "\\trans\\startPullMode.txt";
                if (File.Exists(path) == true)
				{
					sr = new StreamReader(path);
					status = sr.ReadToEnd();
					sr.Close();
					sr.Dispose();
					// find last file
					int tt = status.IndexOf("synchro");
					if (tt != -1)
					{
						status = status.Substring(tt);
						tt = status.IndexOf(".zip");
						if (tt != -1)
						{
							status = status.Substring(0, tt);
							tvtParams.command5 = status;
						}
					}
				}
				// get status
				string fic = v.BraraLinDir + "\\prive\\dotNET\\TVTSchedulerScanner\\status.txt";
				if (File.Exists(fic) == true)
				{
					System.Globalization.CultureInfo myCultureInfo = new System.Globalization.CultureInfo("fr-FR");
					System.IO.FileInfo fileinf = new System.IO.FileInfo(fic);
					// The file's last write time, formatted dd/MM/yyyy HH:mm, is followed by the
					// file's text: "statusScanner=<time>,<text>;".
					String stringLastWriteTime = fileinf.LastWriteTime.ToString("dd/MM/yyyy HH:mm", myCultureInfo);
					sr = new StreamReader(fic);
					tvtParams.command6 += "statusScanner=" + stringLastWriteTime + "," + sr.ReadToEnd() + ";";
					sr.Close();
					sr.Dispose();
				}
				// get status of service
				fic = v.BraraLinDir + "\\prive\\temp\\TVTSchedulerService.txt";
                if (File.Exists(fic) == true)
                {
                    System.Globalization.CultureInfo myCultureInfo = new System.Globalization.CultureInfo("fr-FR");
                    System.IO.FileInfo fileinf = new System.IO.FileInfo(fic);
                    String stringLastWriteTime = fileinf.LastWriteTime.ToString("dd/MM/yyyy HH:mm", myCultureInfo);
                    tvtParams.command6 += "statusService=" + stringLastWriteTime + ";";
                }
                // scanner 
				Process[] pname = Process.GetProcessesByName("TVTSchedulerScanner");
				if (pname.Length != 0)
				{
					tvtParams.command6 += "scanner=1;";
				}
				else
				{
					tvtParams.command6 += "scanner=0;";
				}
				// launcher
				pname = Process.GetProcessesByName("TVTSchedulerScannerLauncher");
				if (pname.Length != 0)
				{
					tvtParams.command6 += "launcher=1;";
				}
				else
				{
					tvtParams.command6 += "launcher=0;";
				}
				// tvtbooking
				pname = Process.GetProcessesByName("TVTBooking");
				if (pname.Length != 0)
				{
					tvtParams.command6 += "tvtbooking=1;";
				}
				else
				{
					tvtParams.command6 += "tvtbooking=0;";
				}
				// tvtbooking2
				pname = Process.GetProcessesByName("TVTBooking2");
				if (pname.Length != 0)
				{
					tvtParams.command6 += "tvtbooking2=1;";
				}
				else
				{
					tvtParams.command6 += "tvtbooking2=0;";
				}
				// tvtscheduler command
				pname = Process.GetProcessesByName("TVTSchedulerCommand");
				if (pname.Length != 0)
				{
					tvtParams.command6 += "command=1;";
				}
				else
				{
					tvtParams.command6 += "command2=0;";
				}
				// playerbk
				pname = Process.GetProcessesByName("PlayerBK");
				if (pname.Length != 0)
				{
					tvtParams.command6 += "playerbk=1;";
				}
				else
				{
					tvtParams.command6 += "playerbk=0;";
				}
				// offscreenviewer
				pname = Process.GetProcessesByName("OffScreenViewer");
				if (pname.Length != 0)
				{
					tvtParams.command6 += "offscreenviewer=1;";
				}
				else
				{
					tvtParams.command6 += "offscreenviewer=0;";
				}
				// service
				ServiceController sc = null;
				string serviceName = "TVTSchedulerService";
				// "service=1;" is appended when the service reports Running. Any exception, such
				// as a service that is not installed, appends "service=0;".
				try
				{
					sc = new ServiceController(serviceName);
					if (sc != null)
					{
						if (sc.Status == ServiceControllerStatus.Running)
						{
							tvtParams.command6 += "service=1;";
						}
					}
					else
					{
						tvtParams.command6 += "service=0;";
					}
				}
				catch
				{
					tvtParams.command6 += "service=0;";
				}
				// scheduler number
				everyWhereConnection econn = configureEVW(v, true);
				if (econn.status == true)
				{
					// Request code 33 returns a string parsed into var1; a null response or a
					// failed connection sets -1, and a parse failure goes to the catch, which
					// overwrites command1 with an error.
					DorvoMex.nvService.TVToolsResponse retour2 = econn.oserviceEVW.genericMethod(33, 0, 0, "", "");
					if (retour2 != null)
					{
						tvtParams.var1 = Int32.Parse(retour2.res);
					}
					else
					{
						tvtParams.var1 = -1;
					}
					econn.oserviceEVW.StopSession(econn.myNumID);
				}
				else
				{
					tvtParams.var1 = -1;
				}
				return tvtParams;
			}
            catch (Exception e)
			{
				AjouteDebug("getInfosFromClouds Exception error:" + e.Message);
                tvtParams.command1 = "Error: unknown error";
				return tvtParams;
			}
        }

    }
}

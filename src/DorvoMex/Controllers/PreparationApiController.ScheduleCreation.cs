
/*
 * Rebuilds and publishes the stored schedules of a schedule level, adds single schedules to a
 * level, reads today's feast name from an XML table, and grants read access on a file. Schedules
 * are keyed by placeholder dates: 1900-01-01 marks the fixed schedule of a level, and 1900-02-01
 * to 1900-02-07 mark its seven weekday schedules, each valid until 1901-01-01. creeSchedule2 first
 * deletes the level's generated content folders. It then reconciles those database rows with the
 * level's day masks tvtcond and tvtcond2, and finishes with verifieStartHourSchedule and
 * publishSchedule. The two HTTP POST actions return null or a status string instead of throwing,
 * and log failures through AjouteDebug.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Net.Http;
using System.Security.Claims;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Web;

using System.Dynamic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq.Expressions;
using System.Web.Services;
using System.Web.UI;
using System.Web.Http;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using DorvoMex.Models;
using QuaviZo.sources;
using System.Threading;
using System.Web.UI.WebControls;

using System.Windows.Forms;


namespace DorvoMex.Controllers
{
	public partial class PreparationApiController : ApiController
	{
		/// <summary>
		/// Resets the generated output of level mySl and makes its schedule rows match its mode and
		/// day masks. special, special1 and gp are passed to creeSElementSpecial for each new
		/// element that carries no volume-control item; when special is 0 that call never happens.
		/// The mustPublish argument is overwritten, so publishing runs whenever the rebuild reaches
		/// its end.
		/// </summary>
		private void creeSchedule2(myViewBag v, ScheduleLevels mySl, bool mustPublish, int special = 0, int special1 = 0, TVTAwesomiumParams gp = null)
		{
			string scheduleDir = "";
			// Deletes the level's generated folders under the media, tools translation and slide
			// directories. Errors here are swallowed so the rebuild still runs, and an empty level
			// name skips all deletion.
			try
			{
				mustPublish = true;

				scheduleDir = v.myTVTHelper.getFullScheduleLevelName(v.tvtUser, mySl.compteur);
				if (scheduleDir != "")
				{
					AjouteDebug("creeSchedule2 delete " + v.MediasDir + "\\schedules\\" + scheduleDir);
					v.myTVTHelper.TVT.deleteContentDirectory(v.MediasDir + "\\schedules\\" + scheduleDir);


					AjouteDebug("creeSchedule2 delete " + v.TVToolsDir + "\\trans\\schedules\\" + scheduleDir);
					v.myTVTHelper.TVT.deleteContentDirectory(v.TVToolsDir + "\\trans\\schedules\\" + scheduleDir);
					v.myTVTHelper.TVT.deleteContentDirectory(v.MediasDir + "\\trans\\schedules\\" + scheduleDir);
					if (v.tvtslideDir != "")
					{
						AjouteDebug("creeSchedule2 delete " + v.tvtslideDir + "\\" + scheduleDir);
						v.myTVTHelper.TVT.deleteContentDirectory(v.tvtslideDir + "\\" + scheduleDir);
					}
				}
			}
			catch
			{
			}

			try
			{
				// Mode 0 only gets its folders cleared: no schedule row changes and nothing is
				// published.
				if (mySl.masterMode == 0) return;



				int iD;
				SElement sE;

				int rootMi = v.myTVTHelper.TVT.tvtEVW.getRootMediaItemIDSQL(v.myTVTHelper.TVT.myCompanyID, 3);
				QuaviZo.sources.MediaItems miCom = v.myTVTHelper.TVT.tvtEVW.chercheMediaItemFromNameSQL("Principales", rootMi, 3);
				QuaviZo.sources.MediaItems mi = null;
				// The volume-control media item is looked up by name inside the Principales folder
				// of the company root. Without it the method returns before touching any schedule
				// row, so nothing is published either.
				if (miCom != null)
				{
					AjouteDebug("creeSchedule miCom!=null");
					mi = v.myTVTHelper.TVT.tvtEVW.chercheMediaItemFromNameSQL("Main Volume Control.xml", miCom.compteur, 3);
					if (mi == null)
					{
						AjouteDebug("creeSchedule miCom1==null");
						return;
					}
				}
				else
				{
					AjouteDebug("creeSchedule miCom==null");
					return;
				}

				int hDebut;
				int hFin;
				// The low byte halved gives the start hour and the value divided by 65536 gives
				// the end hour; for example 20*65536+16 = 1310736 gives 8 to 20. A zero slot
				// becomes 3 to 3, which the end-time rule turns into a full 24 hours.
				int ts = mySl.timeSlot;
				if (ts == 0)
				{
					hDebut = 3;
					hFin = 3;
				}
				else
				{
					hDebut = (ts & 255) / 2;
					hFin = ts / 65536;
				}

				AjouteDebug("creeSchedule2 delete mySl.masterMode=" + mySl.masterMode);
				if (mySl.masterMode == 1)                                                   //fixe non tournant
				{
					Schedule sOK = null;
					// Fixed mode uses the schedule dated 1900-01-01. If it is missing, a weekday
					// schedule is converted instead: the first one with SType 1, otherwise the
					// first existing one in day order.
					Schedule s = v.myTVTHelper.TVT.tvtEVW.trouveExactScheduleSQL(new DateTime(1900, 1, 1), -2, mySl.compteur);
					if (s == null)
					{
						AjouteDebug("getScheduleContent sOK =null");
						DateTime dt = new DateTime(1900, 2, 1);
						for (iD = 0; iD < 7; iD++)                                      //0...6
						{
							dt = new DateTime(1900, 2, iD + 1);
							s = v.myTVTHelper.TVT.tvtEVW.trouveExactScheduleSQL(dt, -2, mySl.compteur);
							if (s != null)
							{
								if (s.SType == 1)
								{
									AjouteDebug("getScheduleContent sType=1 trouve");
									break;
								}
							}
						}

						if (s != null && s.SType == 1)
						{
							AjouteDebug("getScheduleContent sType=1 trouve2");
						}
						else
						{
							for (iD = 0; iD < 7; iD++)                                      //0...6
							{
								dt = new DateTime(1900, 2, iD + 1);
								s = v.myTVTHelper.TVT.tvtEVW.trouveExactScheduleSQL(dt, -2, mySl.compteur);
								if (s != null)
								{
									AjouteDebug("getScheduleContent sType=1 trouve3");
									break;
								}
							}
						}
						int comp = 0;
						if (s != null)
						{
							AjouteDebug("getScheduleContent sType=1 trouve4");
							comp = s.CompteurS;
							s.SDay = new DateTime(1900, 1, 1, 0, 0, 0);
							s.SDValid = new DateTime(1901, 1, 1, 0, 0, 0);
							s.SType = 0;
							// The reused weekday row is re-dated to the fixed key and reset to
							// SType 0 before the level's other rows are cleaned up.
							v.myTVTHelper.TVT.tvtEVW.updateScheduleOuCreeSQL(ref s, v.tvtUser.Compteur);
							sOK = s;
						}
						//apres avoir recupere le semainier, on nettoye
						AjouteDebug("creeSchedule2 delete P1");
						// Passes the converted schedule's id, or 0 when no weekday schedule was
						// found, to the level cleanup.
						v.myTVTHelper.TVT.tvtEVW.deleteAllSchedulesForLevel2SQL(mySl.compteur, comp);
					}
					else
					{
						AjouteDebug("creeSchedule2 delete P2");
						sOK = s;
					}
					// Only when no schedule at all could be reused is a new fixed schedule built,
					// with one element covering the time slot.
					if (sOK == null)
					{
						AjouteDebug("getScheduleContent sType=1 trouve5");
						sOK = new Schedule();
						sOK.SDay = new DateTime(1900, 1, 1, 0, 0, 0);
						sOK.SDValid = new DateTime(1901, 1, 1, 0, 0, 0);
						sOK.SLevel = mySl.compteur;
						v.myTVTHelper.TVT.tvtEVW.updateScheduleOuCreeSQL(ref sOK, v.tvtUser.Compteur);
						sE = new SElement();
						sE._StartTime = new DateTime(1900, 1, 1, hDebut, 0, 0);
						// A start not before the end puts the end on the next day, so 22 to 6 runs
						// overnight and equal hours span a whole day.
						if (hDebut >= hFin) sE._EndTime = new DateTime(1900, 1, 2, hFin, 0, 0); else sE._EndTime = new DateTime(1900, 1, 1, hFin, 0, 0);
						sE.ScheduleID = sOK.CompteurS;
						v.myTVTHelper.TVT.tvtEVW.creeSElementSQL(ref sE);
						if (special != 0)
						{
							creeSElementSpecial(v, ref sE, special, special1, gp);
						}
					}
				}
				else                                                                //semainier
				{
					DateTime dt = new DateTime(1900, 1, 1);
					// Weekly mode. A leftover fixed schedule is turned into the day-1 weekday
					// schedule with SType 1, and the other six days are recorded as empty, so the
					// reconciliation branch runs with it as the only existing row.
					Schedule sLevel = v.myTVTHelper.TVT.tvtEVW.trouveExactScheduleSQL(dt, -2, mySl.compteur);
					bool doitNew = true;
					int cpType = 0;

					List<Schedule> sls = new List<Schedule>();

					if (sLevel != null)
					{
						AjouteDebug("creeSchedule2 delete P3");
						v.myTVTHelper.TVT.tvtEVW.deleteAllSchedulesForLevel2SQL(mySl.compteur, sLevel.CompteurS);
						doitNew = true;

						//on met le glp comme lundi pour l'ecran maitre mais trous si pas cochees
						sls.Add(sLevel);
						sLevel.SDay = new DateTime(1900, 2, 1, 0, 0, 0);
						sLevel.SDValid = new DateTime(1901, 1, 1, 0, 0, 0);
						sLevel.SType = 1;
						v.myTVTHelper.TVT.tvtEVW.updateScheduleOuCreeSQL(ref sLevel, v.tvtUser.Compteur);
						for (iD = 1; iD < 7; iD++)
						{
							sls.Add(null);
						}
						doitNew = false;
					}
					else
					{
						// Without a fixed schedule, sls collects the existing weekday rows by
						// index 0 to 6, with null for each missing day.
						dt = new DateTime(1900, 2, 1);
						for (iD = 0; iD < 7; iD++)                                      //0...6
						{
							dt = new DateTime(1900, 2, iD + 1);
							Schedule s = v.myTVTHelper.TVT.tvtEVW.trouveExactScheduleSQL(dt, -2, mySl.compteur);
							if (s != null)
							{
								sls.Add(s);
								// doitNew starts true and is cleared once any weekly schedule
								// exists, so the full rebuild below runs only for a level that
								// has none.
								doitNew = false;
								if (s.SType == 1)
								{
									AjouteDebug("getScheduleContent sType=1 trouve");
									cpType = iD + 1;
								}
							}
							else
							{
								sls.Add(null);
							}
						}

						// Only when no weekday row exists does the level get a full wipe before
						// the rebuild.
						if (doitNew)
						{
							AjouteDebug("creeSchedule2 delete P4");
							v.myTVTHelper.TVT.tvtEVW.deleteAllSchedulesForLevelSQL(mySl.compteur, 0);
						}
					}

					AjouteDebug("creeSchedule2 doitNew=" + doitNew.ToString());

					if (doitNew)
					{
						// A zero mask is treated as 127, with all seven bits set, so every day
						// counts as checked.
						if (mySl.tvtcond == 0) mySl.tvtcond = 127;
						bool premier = false;
						for (iD = 0; iD < 7; iD++)
						{
							int ival = 0;
							// Index 0 to 5 map to bits 1 to 6 (values 2 to 64) and index 6 maps to
							// bit 0 (value 1). The reconciliation loop and addSchedule use the
							// same mapping.
							switch (iD)
							{
								case 0: ival = 2; break;
								case 1: ival = 4; break;
								case 2: ival = 8; break;
								case 3: ival = 16; break;
								case 4: ival = 32; break;
								case 5: ival = 64; break;
								case 6: ival = 1; break;
							}

							// An unchecked day gets its own schedule, whose element carries the
							// volume-control media item as an SEItem of type 3.
							if ((mySl.tvtcond & ival) == 0)                     //pas de schedule
							{
								AjouteDebug("creeSchedule i=" + iD + " pas coché");
								Schedule s = new Schedule();
								s.SDay = new DateTime(1900, 2, iD + 1, 0, 0, 0);
								s.SDValid = new DateTime(1901, 1, 1, 0, 0, 0);
								s.SLevel = mySl.compteur;
								v.myTVTHelper.TVT.tvtEVW.updateScheduleOuCreeSQL(ref s, v.tvtUser.Compteur);
								SElement se = new SElement();
								se._StartTime = new DateTime(1900, 1, 1, hDebut, 0, 0);
								if (hDebut >= hFin) se._EndTime = new DateTime(1900, 1, 2, hFin, 0, 0); else se._EndTime = new DateTime(1900, 1, 1, hFin, 0, 0);
								se.ScheduleID = s.CompteurS;
								v.myTVTHelper.TVT.tvtEVW.creeSElementSQL(ref se);
								SEItem sei = new SEItem();
								sei.CompteurSEI = 0;
								sei.MediaItemID = mi.compteur;
								sei.typeSEI = 3;
								sei.SEID = se.CompteurSE;
								v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref sei, v.tvtUser.Compteur);
							}
							else
							{
								AjouteDebug("creeSchedule i=" + iD + " coché");
								// A day set in both tvtcond and tvtcond2 gets its own schedule
								// with an empty element, plus the special element when requested.
								if ((mySl.tvtcond2 & ival) != 0)
								{
									Schedule s = new Schedule();
									s.SDay = new DateTime(1900, 2, iD + 1, 0, 0, 0);
									s.SDValid = new DateTime(1901, 1, 1, 0, 0, 0);
									s.SLevel = mySl.compteur;
									v.myTVTHelper.TVT.tvtEVW.updateScheduleOuCreeSQL(ref s, v.tvtUser.Compteur);
									SElement se = new SElement();
									se._StartTime = new DateTime(1900, 1, 1, hDebut, 0, 0);
									if (hDebut >= hFin) se._EndTime = new DateTime(1900, 1, 2, hFin, 0, 0); else se._EndTime = new DateTime(1900, 1, 1, hFin, 0, 0);
									se.ScheduleID = s.CompteurS;
									v.myTVTHelper.TVT.tvtEVW.creeSElementSQL(ref se);
									if (special != 0)
									{
										creeSElementSpecial(v, ref se, special, special1, gp);
									}
								}
								else
								{
									// Checked days without their tvtcond2 bit share one SType 1
									// schedule, created on the first such day only. For example,
									// tvtcond 127 with tvtcond2 0 yields one schedule on day index
									// 0 and no rows for the other six days.
									if (!premier)
									{
										premier = true;
										AjouteDebug("creeSchedule i=" + iD + " par défaut");
										Schedule s = new Schedule();
										s.SDay = new DateTime(1900, 2, iD + 1, 0, 0, 0);
										s.SDValid = new DateTime(1901, 1, 1, 0, 0, 0);
										s.SLevel = mySl.compteur;
										s.SType = 1;
										v.myTVTHelper.TVT.tvtEVW.updateScheduleOuCreeSQL(ref s, v.tvtUser.Compteur);
										SElement se = new SElement();
										se._StartTime = new DateTime(1900, 1, 1, hDebut, 0, 0);
										se._StartTime = new DateTime(1900, 1, 1, hDebut, 0, 0);
										if (hDebut >= hFin) se._EndTime = new DateTime(1900, 1, 2, hFin, 0, 0); else se._EndTime = new DateTime(1900, 1, 1, hFin, 0, 0);
										se.ScheduleID = s.CompteurS;
										v.myTVTHelper.TVT.tvtEVW.creeSElementSQL(ref se);
										if (special != 0)
										{
											creeSElementSpecial(v, ref se, special, special1, gp);
										}
									}
								}
							}
						}
					}
					else
					{
						// Reconciliation keeps existing rows where it can. slt holds the first
						// SType 1 row found, which becomes the shared schedule for checked days
						// without a tvtcond2 bit, and yetUsed marks that the first such day has
						// been handled.
						AjouteDebug("creeSchedule cas complexe");

						Schedule slt = null;
						bool yetUsed = false;

						for (iD = 0; iD < 7; iD++)
						{
							int ival = 0;
							switch (iD)
							{
								case 0: ival = 2; break;
								case 1: ival = 4; break;
								case 2: ival = 8; break;
								case 3: ival = 16; break;
								case 4: ival = 32; break;
								case 5: ival = 64; break;
								case 6: ival = 1; break;
							}

							if ((mySl.tvtcond & ival) == 0)                     //pas de schedule
							{
								AjouteDebug("creeSchedule i=" + iD + " pas coché");
								// On an unchecked day, the first SType 1 row is held in slt rather
								// than deleted, so a later checked day can reuse it. Any other
								// existing row for that day is destroyed before a new
								// volume-control schedule is created.
								if (sls[iD] != null)
								{
									if (sls[iD].SType == 1)
									{
										if (slt == null) slt = sls[iD];
										else
										{
											AjouteDebug("creeSchedule2 delete P5");
											v.myTVTHelper.TVT.tvtEVW.detruitScheduleSQL(sls[iD].CompteurS, v.tvtUser.Compteur);
										}
									}
									else
									{
										AjouteDebug("creeSchedule2 delete P6");
										v.myTVTHelper.TVT.tvtEVW.detruitScheduleSQL(sls[iD].CompteurS, v.tvtUser.Compteur);
									}
								}

								Schedule s = new Schedule();
								s.SDay = new DateTime(1900, 2, iD + 1, 0, 0, 0);
								s.SDValid = new DateTime(1901, 1, 1, 0, 0, 0);
								s.SLevel = mySl.compteur;
								v.myTVTHelper.TVT.tvtEVW.updateScheduleOuCreeSQL(ref s, v.tvtUser.Compteur);
								SElement se = new SElement();
								se._StartTime = new DateTime(1900, 1, 1, hDebut, 0, 0);
								se._StartTime = new DateTime(1900, 1, 1, hDebut, 0, 0);
								if (hDebut >= hFin) se._EndTime = new DateTime(1900, 1, 2, hFin, 0, 0); else se._EndTime = new DateTime(1900, 1, 1, hFin, 0, 0);
								se.ScheduleID = s.CompteurS;
								v.myTVTHelper.TVT.tvtEVW.creeSElementSQL(ref se);
								SEItem sei = new SEItem();
								sei.CompteurSEI = 0;
								sei.MediaItemID = mi.compteur;
								sei.typeSEI = 3;
								sei.SEID = se.CompteurSE;
								v.myTVTHelper.TVT.tvtEVW.creeSEItemSQL(ref sei, v.tvtUser.Compteur);
							}
							else
							{
								AjouteDebug("creeSchedule i=" + iD + " coché");
								if ((mySl.tvtcond2 & ival) != 0)
								{
									bool doitCree = true;

									// An existing row that is not SType 1 is kept as the day's own
									// schedule. A second SType 1 row is demoted to SType 0 and
									// kept. The first SType 1 row becomes slt, and a new own
									// schedule is still created for the day.
									if (sls[iD] != null)
									{
										if (sls[iD].SType == 1)
										{
											if (slt == null)
											{
												slt = sls[iD];
											}
											else
											{
												doitCree = false;
												sls[iD].SType = 0;
												Schedule s0 = sls[iD];
												v.myTVTHelper.TVT.tvtEVW.updateScheduleOuCreeSQL(ref s0, v.tvtUser.Compteur);
											}
										}
										else
										{
											doitCree = false;
										}
									}

									if (doitCree)
									{
										Schedule s = new Schedule();
										s.SDay = new DateTime(1900, 2, iD + 1, 0, 0, 0);
										s.SDValid = new DateTime(1901, 1, 1, 0, 0, 0);
										s.SLevel = mySl.compteur;
										v.myTVTHelper.TVT.tvtEVW.updateScheduleOuCreeSQL(ref s, v.tvtUser.Compteur);
										SElement se = new SElement();
										se._StartTime = new DateTime(1900, 1, 1, hDebut, 0, 0);
										if (hDebut >= hFin) se._EndTime = new DateTime(1900, 1, 2, hFin, 0, 0); else se._EndTime = new DateTime(1900, 1, 1, hFin, 0, 0);
										se.ScheduleID = s.CompteurS;
										v.myTVTHelper.TVT.tvtEVW.creeSElementSQL(ref se);
										if (special != 0)
										{
											creeSElementSpecial(v, ref se, special, special1, gp);
										}
									}
								}
								else
								{
									// For a checked day without its tvtcond2 bit, only the first
									// such day hosts the shared schedule. Its SType 1 row becomes
									// slt, or, if slt already exists, that row is destroyed and
									// slt is moved to this day. Existing rows on later such days
									// are destroyed.
									if (sls[iD] != null)
									{
										if (sls[iD].SType == 1)
										{
											if (!yetUsed)
											{
												yetUsed = true;
												if (slt == null)
												{
													slt = sls[iD];
													yetUsed = true;
												}
												else
												{
													AjouteDebug("creeSchedule2 delete P7");
													v.myTVTHelper.TVT.tvtEVW.detruitScheduleSQL(sls[iD].CompteurS, v.tvtUser.Compteur);
													slt.SDay = new DateTime(1900, 2, iD + 1, 0, 0, 0);
													slt.SType = 1;
													v.myTVTHelper.TVT.tvtEVW.updateScheduleOuCreeSQL(ref slt, v.tvtUser.Compteur);
												}
											}
											else
											{
												AjouteDebug("creeSchedule2 delete P8");
												v.myTVTHelper.TVT.tvtEVW.detruitScheduleSQL(sls[iD].CompteurS, v.tvtUser.Compteur);
											}
										}
										else
										{
											v.myTVTHelper.TVT.tvtEVW.detruitScheduleSQL(sls[iD].CompteurS, v.tvtUser.Compteur);
										}
									}
									else
									{
										// If the first such day has no row, slt is moved to it
										// when slt exists; otherwise a new SType 1 schedule with
										// its element is created.
										if (!yetUsed)
										{
											yetUsed = true;
											if (slt != null)
											{
												slt.SDay = new DateTime(1900, 2, iD + 1, 0, 0, 0);
												slt.SType = 1;
												v.myTVTHelper.TVT.tvtEVW.updateScheduleOuCreeSQL(ref slt, v.tvtUser.Compteur);
											}
											else
											{
												Schedule s = new Schedule();
												s.SDay = new DateTime(1900, 2, iD + 1, 0, 0, 0);
												s.SDValid = new DateTime(1901, 1, 1, 0, 0, 0);
												s.SType = 1;
												s.SLevel = mySl.compteur;
												v.myTVTHelper.TVT.tvtEVW.updateScheduleOuCreeSQL(ref s, v.tvtUser.Compteur);
												SElement se = new SElement();
												se._StartTime = new DateTime(1900, 1, 1, hDebut, 0, 0);
												if (hDebut >= hFin) se._EndTime = new DateTime(1900, 1, 2, hFin, 0, 0); else se._EndTime = new DateTime(1900, 1, 1, hFin, 0, 0);
												se.ScheduleID = s.CompteurS;
												v.myTVTHelper.TVT.tvtEVW.creeSElementSQL(ref se);
												if (special != 0)
												{
													creeSElementSpecial(v, ref se, special, special1, gp);
												}
											}
										}
									}
								}
							}
						}
					}
				}
				// Runs for both fixed and weekly modes once the rows are settled. Publishing
				// follows, since mustPublish was forced true.
				verifieStartHourSchedule(v, mySl, -1);

				if (mustPublish) publishSchedule(v, 0, mySl.compteur, 0, mySl, 0, 1, "", "", "", "");
			}
			catch (Exception ex)
			{
				// Failures in the rebuild are only logged, so the caller gets no result to check.
				AjouteDebug("scheduleLevelsRenameLevel Exception error:" + ex.Message);
			}
		}
		/// <summary>
		/// Adds an Allow rule granting Read on the file at path to account user, on top of the
		/// rules the file already has. Returns an empty string on success and "error" when reading
		/// or writing the access control throws.
		/// </summary>
		private string setSecurity(string path, string user)
		{
			string rs;
			try
			{
				AjouteDebug("setSecurity path="+path + " user="+user);
				FileInfo f = new FileInfo(path);
				System.Security.AccessControl.FileSecurity fs = f.GetAccessControl();
				fs.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(user, System.Security.AccessControl.FileSystemRights.Read, System.Security.AccessControl.AccessControlType.Allow));
				f.SetAccessControl(fs);
				rs = "";
			}
			catch (Exception ex)
			{
				AjouteDebug("setSecurity Exception error:" + ex.Message);
				rs = "error";
			}
			return rs;
		}

		/// <summary>
		/// Applies setSecurity to one fixed file and account. setSecurity catches its own errors,
		/// and its result is ignored here.
		/// </summary>
		private void testeSecurity()
		{
			try
			{
				setSecurity("C:\\Medias\\videos\\zdemo\\Marcel_test\\abracadabra\\cogolin.mp4", "download1");
			}
			catch (Exception ex)
			{
				AjouteDebug("testeSecurity Exception error:" + ex.Message);
			}
		}




		/// <summary>
		/// Returns the feast name for today from fetes.xml in the default database folder. Returns
		/// null when there is no view bag or the user has no email, and an empty string when the
		/// file is missing, cannot be loaded or has no records.
		/// </summary>
		[System.Web.Http.Authorize]
		[System.Web.Http.HttpPost]
		public string getFeastOfTheDay()
		{
			try
			{
				myViewBag v = getViewBag(true);
				if (v == null) return null;
				if (v.userEmail == "")
				{
					return null;
				}


				string fullName = v.MediasDir + "\\misc\\Databases\\_default\\Vars\\fetes.xml";
				if (File.Exists(fullName) == false)
				{
					AjouteDebug("getFeastOfTheDay  cannot find " + fullName);
				}
				else
				{
					QuaviZo.sources.myXML xml = new QuaviZo.sources.myXML();
					xml = xml.loadMyXML(fullName);
					if (xml != null)
					{
						if (xml.fields.Count > 0)
						{
							if (xml.fields[0].records.Count > 0)
							{
								// The table is indexed as in a leap year, with 366 rows. In other
								// years, days after February 28 are shifted up by one to skip the
								// February 29 row: 1 March is day 60, becomes 61, and after the
								// decrement reads row 60, the same row that 1 March uses in a leap
								// year.
								DateTime d = DateTime.Now;
								int n = d.DayOfYear;
								if (DateTime.IsLeapYear(d.Year) == false)
								{
									if (n > 59) n++;
								}
								n--;
								AjouteDebug("getFeastOfTheDay  count=" + xml.fields[0].records.Count +" day="+n);
								if (n >= 0 && n < 366)
								{
									// The name is read from field 3 at the computed row; an
									// out-of-range index is caught and yields an empty string.
									string sRet = xml.fields[3].records[n].val;
									AjouteDebug("getFeastOfTheDay  return=" + sRet);
									return sRet;
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				AjouteDebug("getFeastOfTheDay Exception error:" + ex.Message);
			}
			return "";
		}
		/// <summary>
		/// Makes sure a schedule row exists for a level the user may access, without adding
		/// elements to it. In weekly mode, day 0 targets the first checked day and marks it SType
		/// 1, while a nonzero day targets that weekday as given.
		/// </summary>
		[System.Web.Http.Authorize]
		[System.Web.Http.HttpPost]
		public string addSchedule(int scheduleLevelId, int day)
		{
		   AjouteDebug( "addSchedule scheduleLevelId=" + scheduleLevelId + " day=" +day);
			try
			{
				myViewBag v = getViewBag(true);
				if (v == null) return null;
				if (v.userEmail == "")
				{
					return "error";
				}

				// Access is checked with mode 1 before the level is loaded, and a refusal returns
				// null rather than "error".
				if (verifieSiScheduleLevelEstAccessible(v, scheduleLevelId, 1) == false)
				{
					AjouteDebug("addSchedule id=" + scheduleLevelId + " not accessible for user " + v.userEmail);
					return null;
				}
				List<ScheduleLevels> sls = v.myTVTHelper.TVT.tvtEVW.getScheduleLevelsListSQL(v.myTVTHelper.TVT.myCompanyID, v.tvtUser, scheduleLevelId, 0, "");
				if (sls == null || sls.Count == 0)
				{
					AjouteDebug( "addSchedule cannot find scheduleLevel " + scheduleLevelId);
					return "error";
				}
				ScheduleLevels mySl = sls[0];
				mySl.putArgument();

				// mode fct jour pas dispo donc erreur
				if (mySl.masterMode == 0)
				{
					AjouteDebug("addSchedule for " + mySl.fullName + "  Cannot handle daily schedule in webaccess");
					return "error";
				}
				AjouteDebug("addSchedule mySl.masterMode=" + mySl.masterMode);
				Schedule sc = null;
				// Fixed mode only makes sure the 1900-01-01 schedule exists and ignores day.
				if (mySl.masterMode == 1)                                                   //fixe non tournant
				{
					sc = v.myTVTHelper.TVT.tvtEVW.trouveExactScheduleSQL(new DateTime(1900, 1, 1), -2, scheduleLevelId);
					if (sc == null)
					{
						AjouteDebug("addSchedule must create schedule.xml");
						sc = new Schedule();
						sc.SDay = new DateTime(1900, 1, 1, 0, 0, 0);
						sc.SDValid = new DateTime(1901, 1, 1, 0, 0, 0);
						sc.SLevel = scheduleLevelId;
						v.myTVTHelper.TVT.tvtEVW.updateScheduleOuCreeSQL(ref sc, v.tvtUser.Compteur);
					}
				}
				else
				{
					if (day == 0)
					{
						int iD = 0;
						// The first set bit in day order picks the day. tvtcond 12 has bit value 4
						// first, giving day 2; tvtcond 1 has only bit 0, giving day 7; a zero mask
						// falls back to day 1.
						if (mySl.tvtcond != 0)
						{
							for (int j = 0; j < 7; j++)
							{
								int ival = 0;
								switch (j)
								{
									case 0: ival = 2; break;
									case 1: ival = 4; break;
									case 2: ival = 8; break;
									case 3: ival = 16; break;
									case 4: ival = 32; break;
									case 5: ival = 64; break;
									case 6: ival = 1; break;
								}
								if ((mySl.tvtcond & ival) != 0)
								{
									iD = j + 1;
									break;
								}
							}
						}
						if (iD == 0) iD = 1;
						DateTime dt = new DateTime(1900, 2, iD);
						sc = v.myTVTHelper.TVT.tvtEVW.trouveExactScheduleSQL(dt, -2, scheduleLevelId);
						// An existing row is promoted to SType 1 when it is not already, and a
						// missing one is created as SType 1.
						if (sc != null)
						{
							if (sc.SType != 1)
							{
								sc.SType = 1;
								v.myTVTHelper.TVT.tvtEVW.updateScheduleOuCreeSQL(ref sc, v.tvtUser.Compteur);
							}
						}
						else
						{
							sc = new Schedule();
							sc.SDay = new DateTime(1900, 2, iD, 0, 0, 0);
							sc.SDValid = new DateTime(1901, 1, 1, 0, 0, 0);
							sc.SLevel = scheduleLevelId;
							sc.SType = 1;
							v.myTVTHelper.TVT.tvtEVW.updateScheduleOuCreeSQL(ref sc, v.tvtUser.Compteur);
						}
					}
					else
					{
						// With an explicit day, it must be between 1 and 28 or the DateTime
						// constructor throws. That exception is caught, and the method
						// returns "error".
						DateTime dt = new DateTime(1900, 2, day);
						// An existing row for the given day is left unchanged, including its
						// SType.
						sc = v.myTVTHelper.TVT.tvtEVW.trouveExactScheduleSQL(dt, -2, scheduleLevelId);
						if (sc == null)
						{
							sc = new Schedule();
							sc.SDay = new DateTime(1900, 2, day, 0, 0, 0);
							sc.SDValid = new DateTime(1901, 1, 1, 0, 0, 0);
							sc.SLevel = scheduleLevelId;
							v.myTVTHelper.TVT.tvtEVW.updateScheduleOuCreeSQL(ref sc, v.tvtUser.Compteur);
						}

					}
				}
			}
			catch (Exception ex)
			{
				AjouteDebug("addSchedule Exception error:" + ex.Message);
				return "error";
			}
			// "OK" is returned only when no exception occurred. "error" and null come from the
			// checks above, and "error" also from a caught exception.
			return "OK";
		}
	}
}

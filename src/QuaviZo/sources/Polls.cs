/*
 * Turns a text log of poll answers into per-question statistics and text reports. traiteFile
 * splits the log into lines and keeps them in lines. traiteLigne parses each line, filters it by
 * the date window, mode and device held in the Survey fields, and adds it to the matching issue's
 * stats and totals. traiteStats then lets each issue finish its own figures. retraiteFile reruns
 * the same pass over the kept lines with a new window, and exporte calls it once per day to build
 * daily sections before restoring the original window. The other classes only hold data, with
 * public fields or properties and default values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Xml.Serialization;
using Newtonsoft.Json;
using System.Reflection;
using System.Data.SqlServerCe;
using System.Data.SqlClient;

namespace QuaviZo.sources
{
    /// <summary>
    /// Holds a survey's questions (issues) and report settings, which are serialized to XML under
    /// the root element "Survey". It also carries non-serialized working state: the raw answer
    /// lines and the current filter window used while computing statistics.
    /// </summary>
    [Obfuscation(Exclude = true)]    
    [XmlRoot("Survey")]
    public class Survey
    {
		public	string					title = "";
		public	string					guid = "";

		public int											maxid = 0;
		public	string										designName = "";
		public	int											designID = 0;
		public	string										thanks = "";
		public	bool										showStats = false;
		public	bool										showPie = false;
		public	int											defaultStats = 0;
		public	int											rapportEvery = 0;
		public	int											rapportType = 0;	// 0: always
																			// 1: only if issues

        public  int                                         rapportType1 = 0;   // 0: sent to external emails
                                                                                // 1: poll managers receives report
        public  int                                         logoID = 0;
        public  string                                      users = "";
        public int                                          jobID = 0;
        public string                                       jobDescription = "";

        public string                                       excelFilename = "";


        /// <summary>
        /// Names of the session parameters; they become labels and extra columns in the session
        /// part of exporte. That part is skipped entirely when this list is empty.
        /// </summary>
        public	List<string>							myParams = new List<string>();
		/// <summary>
		/// Questions of the survey, matched to log lines and session stats by their numeric id.
		/// </summary>
		public	List<TVIssue>							issues = new List<TVIssue>();

        /// <summary>
        /// Only traduc1 carries XmlIgnore; traduc2 to traduc9 are serialized. These strings are
        /// text fragments placed before dates and device names in depuis, device and exporte, and
        /// traduc5/traduc6 are passed to each issue by traiteStats.
        /// </summary>
        [XmlIgnore]
        public string traduc1 = "";
        public string traduc2 = "";
        public string traduc3 = "";
        public string traduc4 = "";
        public string traduc5 = "";
        public string traduc6 = "";
        public string traduc7 = "";
        public string traduc8 = "";
        public string traduc9 = "";

        /// <summary>
        /// oldRapportEvery and curGroup are kept out of the XML.
        /// </summary>
        [XmlIgnore]
        public	int											oldRapportEvery = 0;
        [XmlIgnore]
        public  ScheduledJobs                                       curGroup = null;

        /// <summary>
        /// Gives every issue a new empty stats list and a new zeroed total. retraiteFile calls this
        /// before re-parsing so that entries from an earlier window are not counted twice.
        /// </summary>
        public void resetStats()
		{
			if (issues.Count > 0)
			{
                for (int i = 0; i < issues.Count; i++)
                {
                    issues[i].stats = new List<TELREVEXStats>() ;
                    issues[i].total = new TELREVEXStatsTotal();
                }
			}
		}

		/// <summary>
		/// Raw answer lines kept by traiteFile so that retraiteFile can re-parse them with other
		/// filters without the source text.
		/// </summary>
		[XmlIgnore]
		public	string[]									lines = null;
		/// <summary>
		/// dateFrom, dateTo, mode, deviceID and deviceName form the current filter. traiteFile and
		/// retraiteFile set them, traiteLigne applies them, and depuis, device and exporte describe
		/// or use them in reports.
		/// </summary>
		[XmlIgnore]
		public	DateTime									dateFrom = DateTime.Now;
        [XmlIgnore]
        public DateTime dateTo = DateTime.Now;
		[XmlIgnore]
		public	int											mode = 0;
        [XmlIgnore]
        public int deviceID = 0;
        [XmlIgnore]
        public string deviceName = "";
        [XmlIgnore]
        public  poll                                        myPoll = null;


		/// <summary>
		/// Copies traduc5 and traduc6 into each issue before letting the issue compute its own
		/// statistics, so the issues have these strings when they do so.
		/// </summary>
		public void traiteStats()
		{
			if (issues.Count > 0)
			{
                for (int i = 0; i < issues.Count; i++)
                {
                    issues[i].traduc5 = traduc5;
                    issues[i].traduc6 = traduc6;
                    issues[i].traiteStats();
                }
			}
		}
		
		/// <summary>
		/// Recomputes statistics for a new window from the lines kept by traiteFile: it stores the
		/// filter, clears all counters, parses every line again and finishes the statistics. It
		/// requires traiteFile to have run first, because lines starts as null. Any exception,
		/// including that case, is caught and only written to the console.
		/// </summary>
		public void retraiteFile(DateTime from, DateTime dateto, int _mode, int _deviceID, string deviceNameT)
		{
			try
			{
                dateTo = dateto;
				dateFrom = from;
				mode = _mode;
			    deviceID = _deviceID;
                deviceName = deviceNameT;
                resetStats();
                if (lines.Length > 0)
                    for (int i = 0; i < lines.Length; i++)
                        traiteLigne(lines[i], deviceID);
                traiteStats();
			}
			catch (Exception ex)
			{
				System.Console.WriteLine("error: "+ex.Message.ToString());
			}		
		}

		/// <summary>
		/// Stores the filter, splits the text into lines and parses each one. The "\r" characters
		/// are removed first, so CRLF and LF endings both give clean lines. It does not clear the
		/// counters, so issue statistics must be empty beforehand or the new entries add to the old
		/// ones. Exceptions are caught and written to the console.
		/// </summary>
		public void traiteFile( string xml, DateTime from, DateTime dateto,int _mode, int _deviceID, string deviceNameT)
		{
			try
			{
                dateTo = dateto;
				dateFrom = from;
				mode = _mode;
				deviceID = _deviceID;
                deviceName = deviceNameT;
				lines = xml.Replace("\r", "").Split('\n');
				if (lines.Length>0)
					for (int i=0; i<lines.Length;i++)
							traiteLigne(lines[i], deviceID);				
			
				traiteStats();
			}
			catch (Exception ex)
			{
				System.Console.WriteLine("error: "+ex.Message.ToString());
			}		
		}

		/// <summary>
		/// Parses one log line of the form device,timestamp,issueId,value[,answer] and, if it
		/// passes the filters, records it under the issue with that id. Example:
		/// "7,&lt;timestamp&gt;,3,2,yes" gives device 7, issue 3, value 2 and answer "yes",
		/// increments total.val3 and total.total of issue 3, and adds one stats entry. Lines with
		/// fewer than three commas are ignored.
		/// </summary>
		public void traiteLigne(string ligne1, int deviceID)
		{
            System.Globalization.CultureInfo frFR = new System.Globalization.CultureInfo("fr-FR");
            string ligne = ligne1;
			if (ligne == null)
				return;
			if (ligne == "")
				return;
			int c = ligne.IndexOf(',');
			if (c==-1)
				return;

			// The fields are cut from the left one comma at a time: first the device id, then the
			// timestamp, then the issue id.
			string val3 = ligne.Substring(0, c);
			ligne = ligne.Substring(c+1);
			c = ligne.IndexOf(',');
			if (c==-1)
				return;

			string val2 = ligne.Substring(0, c);
			ligne = ligne.Substring(c+1);
			c = ligne.IndexOf(',');
			if (c==-1)
				return;

			string answer = "";
			string val1 = ligne.Substring(0, c);
			// Everything after the third comma is the value. If that text holds another comma, it
			// splits there, so the answer keeps any later commas intact.
			string val4 = ligne.Substring(c+1);
			if ( val4.Contains(',') )
			{
				c = val4.IndexOf(',');
				if (c==-1)
					return;
				answer = val4.Substring(c+1);
				val4 = val4.Substring(0, c);
			}

			// A field that does not parse as an integer stays 0. An issue id of 0 therefore drops
			// the line, because no issue is searched for.
			int		val1I = 0;
			try
			{
				val1I = int.Parse(val1);
			}
			catch
			{
			}
			
			bool	ok;

			if(val1I>0)
			{
				// Every issue with a matching id receives the entry, not only the first one.
				for (int i = 0; i < issues.Count; i++)
				{
					if (issues[i].id == val1I)
					{
						int	deviceIdI = 0;
						try
						{
							deviceIdI = int.Parse(val3);
						}
						catch
						{
						}
						int	val4I = 0;
						try
						{
							val4I = int.Parse(val4);
						}
						catch
						{
						}
				
						DateTime	dt=DateTime.Now;
                        ok = false;
						// The timestamp may use dots or slashes as date separators; dots are
						// turned into slashes before an exact parse with the yyyy/M/d HH:mm:ss
						// pattern. A timestamp that fails to parse leaves ok false, and the line
						// is dropped.
						try
						{   val2 = val2.Replace('.', '/');
							dt = DateTime.ParseExact(val2, "yyyy/M/d HH:mm:ss", frFR);
							ok = true;
						}
						catch {}

                        if (ok)
                        {
                            ok = false;
                            // Modes 5 and 6 keep entries inside [dateFrom, dateTo], both ends
                            // inclusive. Every other mode keeps everything from dateFrom on, with
                            // no upper bound.
                            switch (mode)
                            {
                                case 5:
                                case 6:
			                        if (dt >= dateFrom && dt <= dateTo)
				                        ok = true;
			                        break;
                                default:
                                    if (dt >= dateFrom)
                                        ok = true;
                                    break;
                            }

                            // A filter deviceID of 0 accepts every device; otherwise the line's
                            // device id must match exactly.
                            if (ok && deviceID != 0)
			                if (deviceIdI != deviceID)
				                ok = false;

                            if (ok)
                            {
						        TELREVEXStats	bt = new TELREVEXStats();
						        bt.original = ligne1;
						        bt.deviceID = deviceIdI;
						        bt.dt = dt;
						        bt.answer = answer;
                                // Values 0 to 9 set the matching val1 to val10 flag on the entry
                                // and increment the issue's counter and total. Any other value,
                                // including an unparseable one read as 0, falls through with no
                                // counter changed. Such an entry is still added to stats, except
                                // that an unparseable value becomes 0 and counts as the first
                                // answer.
                                switch (val4I)
                                {
                                    case 0:
                                        bt.val1 = 1;
                                        issues[i].total.val1++;
                                        issues[i].total.total++;
                                        break;
                                    case 1:
                                        bt.val2 = 1;
                                        issues[i].total.val2++;
                                        issues[i].total.total++;
                                        break;
                                    case 2:
                                        bt.val3 = 1;
                                        issues[i].total.val3++;
                                        issues[i].total.total++;
                                        break;
                                    case 3:
                                        bt.val4 = 1;
                                        issues[i].total.val4++;
                                        issues[i].total.total++;
                                        break;
                                    case 4:
                                        bt.val5 = 1;
                                        issues[i].total.val5++;
                                        issues[i].total.total++;
                                        break;
                                    case 5:
                                        bt.val6 = 1;
                                        issues[i].total.val6++;
                                        issues[i].total.total++;
                                        break;
                                    case 6:
                                        bt.val7 = 1;
                                        issues[i].total.val7++;
                                        issues[i].total.total++;
                                        break;
                                    case 7:
                                        bt.val8 = 1;
                                        issues[i].total.val8++;
                                        issues[i].total.total++;
                                        break;
                                    case 8:
                                        bt.val9 = 1;
                                        issues[i].total.val9++;
                                        issues[i].total.total++;
                                        break;
                                    case 9:
                                        bt.val10 = 1;
                                        issues[i].total.val10++;
                                        issues[i].total.total++;
                                        break;

                                }
						issues[i].stats.Add(bt);
                            }
						}
					}
				}
			}
		}

        /// <summary>
        /// Builds the report line that describes the date window, with text depending on mode. Mode
        /// 5 gives traduc7 plus the start date. Mode 6 gives traduc8, the start date, traduc9 and
        /// the end date. Other modes print traduc1 plus the start date only when dateFrom is within
        /// the last 19 years, and otherwise print traduc2 alone. For example, a dateFrom 30 years
        /// back gives only traduc2.
        /// </summary>
        public string depuis()
        {
            System.Globalization.CultureInfo frFR = new System.Globalization.CultureInfo("fr-FR");

			string	s = "";
            switch(mode)
            {
                case 5:
                    s = s + traduc7 + dateFrom.ToString("dd/MM/yyyy", frFR);
                    break;
                case 6:
                    // The end date uses the current culture's short date format, while the start
                    // date uses dd/MM/yyyy in fr-FR.
                    s = s + traduc8 + dateFrom.ToString("dd/MM/yyyy", frFR) + traduc9 + dateTo.ToShortDateString();
                    break;
                default:
                    DateTime    dt = DateTime.Now;
                    dt = dt.AddYears(-19);
                    if (dateFrom > dt)
                    {
                        s = s + traduc1 + dateFrom.ToString("dd/MM/yyyy", frFR);
                    }
                    else
                    {
                        s = s + traduc2;
                    }
                    break;
            }
			return s;
		}

		/// <summary>
		/// Report line naming the filtered device: traduc3 and the name when a name is set,
		/// otherwise traduc4.
		/// </summary>
		public string device()
		{
			string	s = "";
			if (deviceName != "")
                s = s + traduc3 + deviceName;
			else
                s = s + traduc4;

			return s;
		}

        /// <summary>
        /// Tells whether bit number "bit" is set in flag, for bits 0 to 9 only; any other bit
        /// number returns false. Example: flag 5 (binary 101) gives true for bits 0 and 2 and false
        /// for bit 1.
        /// </summary>
        public bool getFlagAnswer(int bit, int flag)
        {
            switch (bit)
            {
                case 0:
                    if ((flag & (1 << 0)) != 0)
                        return true;
                    break;
                case 1:
                    if ((flag & (1 << 1)) != 0)
                        return true;
                    break;
                case 2:
                    if ((flag & (1 << 2)) != 0)
                        return true;
                    break;
                case 3:
                    if ((flag & (1 << 3)) != 0)
                        return true;
                    break;
                case 4:
                    if ((flag & (1 << 4)) != 0)
                        return true;
                    break;
                case 5:
                    if ((flag & (1 << 5)) != 0)
                        return true;
                    break;
                case 6:
                    if ((flag & (1 << 6)) != 0)
                        return true;
                    break;
                case 7:
                    if ((flag & (1 << 7)) != 0)
                        return true;
                    break;
                case 8:
                    if ((flag & (1 << 8)) != 0)
                        return true;
                    break;
                case 9:
                    if ((flag & (1 << 9)) != 0)
                        return true;
                    break;
            }
            return false;
        }

        /// <summary>
        /// Builds the full text report for the current window. modeE selects the layout: 0 and 1
        /// are per-issue exports, 2 is one section per day, 3 is one block per issue with a line
        /// per day, and 4 and 5 are 2 and 3 with empty days skipped. esm 0 adds the window and
        /// device header. When there is a poll with sessions and myParams is not empty, session
        /// details and a semicolon table follow.
        /// </summary>
        public string exporte(int modeE, ref List<printIssue> pil, int esm)
        {
			int	i, j, k;
            // d is one day past dateTo; the session filters below use it, so sessions whose first
            // stat falls up to a day after dateTo are still included.
            DateTime d = dateTo.AddDays(1);
			string	all = "";
			if (esm == 0)
			{
				all = depuis();
				all += "\r\n";
				all += device();
				all += "\r\n";
			}
			all += "\r\n";

            bool oldTypeModes = false;
            // Modes 4 and 5 reuse the code of modes 2 and 3. The flag makes the day loops leave
            // out days on which no issue counted any entry.
            if ((modeE == 4) || (modeE == 5))  // 4: each day & models 5: all models
            {
                modeE -= 2;
                oldTypeModes = true;
            }

			if (issues.Count > 0)
                switch (modeE)
			    {
				    case 0:			// all stats with answers
				    case 1:			// each device with answers
		                for (i = 0; i < issues.Count; i++)
                        {
                            all += issues[i].exporte(modeE, esm);
                            all += "\r\n";
                        }
					    break;
				    // Walks back one day at a time from today's midnight to dateFrom. Each day is
				    // recomputed as mode 5 over [day, next midnight], so an entry exactly at the
				    // next midnight counts in both days. Every issue is then exported under a
				    // traduc7 date heading.
				    case 2:
                        // retraiteFile overwrites dateFrom, dateTo, mode and deviceID, so the
                        // original values are saved here and restored after the loop.
                        DateTime dtFrom = dateFrom;
                        DateTime dtTo = dateTo;
                        int modeS = mode;
                        int deviceL = deviceID;
                        int modeL = modeS;
                        DateTime now = DateTime.Now;
                        now = new DateTime(now.Year, now.Month, now.Day);
                        if (dtFrom <= now)
                        {
                            for (DateTime dtg = now; dtg >= dtFrom; dtg = dtg.AddDays(-1))
                            {
                                retraiteFile(dtg, dtg.AddDays(1), 5, deviceL, deviceName);

                                bool    reallyAdd = true;
                                if (oldTypeModes)
                                {
                                    reallyAdd = false;
                                    for (i = 0; i < issues.Count; i++)
                                    {
                                        if (issues[i].total != null && issues[i].total.total > 0)
                                        {
                                            reallyAdd = true;
                                            break;
                                        }
                                    }
                                }
                                if (reallyAdd)
                                {
                                    System.Globalization.CultureInfo frFR = new System.Globalization.CultureInfo("fr-FR");
                                    all = all + traduc7 + dtg.ToString("dd/MM/yyyy", frFR) + "\r\n";
                                    for (i = 0; i < issues.Count; i++)
                                    {
                                        all += issues[i].exporte(modeE, esm);
                                        all += "\r\n";
                                    }
                                    all += "\r\n";
                                    all += "\r\n";
                                }
                            }
                        }
						// Restores the statistics for the caller's original window, even when no
						// day was processed because dateFrom is after today.
						retraiteFile(dtFrom, dtTo, modeS, deviceL, deviceName);
						break;
				    // For each issue, writes its header from prepareExporte, then one line per day
				    // from exporte1, going from today back to dateFrom. Each day re-parses all
				    // lines for every issue, so the work grows with issues times days times lines.
				    case 3:			// one stat with avg for every day
			            dtFrom = dateFrom;
			            dtTo = dateTo;
			            modeS = mode;
			            deviceL = deviceID;
			            modeL = modeS;
                        now = DateTime.Now;
                        now = new DateTime(now.Year, now.Month, now.Day);
                        if (dtFrom <= now)
                        {
                            for (k = 0; k < issues.Count; k++)
                            {
                                DateTime oldDtTo = now;
                                all += issues[k].prepareExporte();
                                for (DateTime dtg = oldDtTo; dtg >= dtFrom; dtg = dtg.AddDays(-1))
                                {
                                    retraiteFile(dtg, dtg.AddDays(1), 5, deviceL, deviceName);

                                    bool    reallyAdd = true;
                                    if (oldTypeModes)
                                    {
                                        reallyAdd = false;
                                        if (issues[k].total != null)
                                            if (issues[k].total.total > 0)
                                                reallyAdd = true;
                                    }
                                    if (reallyAdd)
                                    {
                                        // Each day's figures also go into a printIssue, which is
                                        // added to pil when the caller passed a list.
                                        printIssue  pi = new printIssue();
                                        all += issues[k].exporte1(dtg, ref pi);
                                        if (pil != null)
                                            pil.Add(pi);
                                    }
                                }
                                all += "\r\n";
                            }
                        }
                        retraiteFile(dtFrom, dtTo, modeS, deviceL, deviceName);
					    break;
			    }

			// First session pass: for each session whose first stat date falls in [dateFrom,
			// dateFrom-window end plus one day], it writes the session's parameters as "name:
			// value" lines. Then, for each issue, it prints the first stat answering that issue,
			// with its answer in words.
			if (myPoll!=null)
				if (myPoll.sessions.Count>0)
					if (myParams.Count > 0)
					{
						for (j = 0; j < myPoll.sessions.Count; j++)
						{
							session	ses = myPoll.sessions[j];
							// A session with no stats keeps the 1900 date and is left out unless
							// dateFrom is earlier still.
							DateTime	dts = new DateTime(1900,1,1);
                            if (ses.statsList.Count > 0)
                                dts = ses.statsList[0].date;
                            if (dts >= dateFrom && dts <= d)
							{
								// Only as many parameters are printed as both lists hold, so a
								// shorter list on either side does not overflow.
								for (k=0;k<myParams.Count && k<ses.paramsList.Count;k++)
								{
									all = all + myParams[k] + ": " + ses.paramsList[k] + "\r\n";
								}
								for (k = 0; k < issues.Count; k++)
								{
									TVIssue		issue = issues[k];
									for (i = 0; i < ses.statsList.Count; i++)
									{
										int issueIdI = 0;
										try
										{
											issueIdI = int.Parse(ses.statsList[i].question);
										}
										catch
										{
										}
										if (issueIdI == issue.id)
										{
											stats	st = ses.statsList[i];
											all = all + "Question id " + issueIdI + ": " + issue.name + "\r\n";
											int	intAnswer = 0;
											try
											{
												intAnswer = int.Parse(st.answer);
											}
											catch
											{
											}

											// Type 0 issues are rating scales. snumber gives the
											// number of levels (2 to 5), and the answer index maps
											// to words from good to bad. Example: snumber 3 with
											// answer 1 prints "medium". Indexes outside the scale
											// print nothing.
											if (issue.type == 0)
											{
												switch (issue.snumber)
												{
													case 2:
														if (intAnswer == 0)
															all += "\tgood";
														if (intAnswer == 1)
															all += "\tbad";
														break;
													case 3:
														if (intAnswer == 0)
															all += "\tgood";
														if (intAnswer == 1)
                                                            all += "\tmedium";
														if (intAnswer == 2)
															all += "\tbad";
														break;
													case 4:
														if (intAnswer == 0)
															all += "\tvery good";
														if (intAnswer == 1)
															all += "\tgood";
														if (intAnswer == 2)
															all += "\tbad";
														if (intAnswer == 3)
															all += "\tvery bad";
														break;
													case 5:
														if (intAnswer == 0)
															all += "\tvery good";
														if (intAnswer == 1)
															all += "\tgood";
														if (intAnswer == 2)
                                                            all += "\tmedium";
														if (intAnswer == 3)
															all += "\tbad";
														if (intAnswer == 4)
															all += "\tvery bad";
														break;
												}												
											}
											else
											{
												// Other issue types print the issue's own answer
												// text for indexes 0 to 9 (answer1 to answer10). An
												// unparseable answer reads as 0.
												switch (intAnswer)
												{
													case 0:
														all += issue.answer1;
														break;
													case 1:
														all += issue.answer2;
														break;
													case 2:
														all += issue.answer3;
														break;
													case 3:
														all += issue.answer4;
														break;
													case 4:
														all += issue.answer5;
														break;
													case 5:
														all += issue.answer6;
														break;
													case 6:
														all += issue.answer7;
														break;
													case 7:
														all += issue.answer8;
														break;
													case 8:
														all += issue.answer9;
														break;
													case 9:
														all += issue.answer10;
														break;
												}
											}
											if (st.comment != "")
												all = all + "\t comment: " + st.comment;
											all += "\r\n";
											// Only the first stat for the question is printed per
											// session.
											break;
										}
									}
								}
								all += "\r\n";
							}
						}
			
						// Second session pass: a semicolon table with one row per session that has
						// stats and parameters within the same date window. The header row is
						// written once, before the first such row.
						bool    first = true;
						for (j = 0; j < myPoll.sessions.Count; j++)
						{
							session	ses = myPoll.sessions[j];
							if (ses.statsList.Count > 0)
                                if (ses.paramsList != null)
                                    if (ses.paramsList.Count > 0)
								{
									DateTime	dts = new DateTime(1900,1,1);
									dts = ses.statsList[0].date;
									if (dts >= dateFrom && dts <= d)
									{
										if (first)
										{
											first = false;
											if (myParams.Count > 0)
											{
												all += "\r\n";
                                                for (k = 0; k < issues.Count; k++)
												{
                                                    // Header: one column per issue id, with an extra
                                                    // "answer" column after issues whose flagAnswer is
                                                    // non-zero, followed by the parameter names.
                                                    all += issues[k].id;
                                                    if (issues[k].flagAnswer != 0)
                                                        all += ";answer";
                                                    if (k<issues.Count-1)
                                                        all += ";";
												}											
												for (k=0;k<myParams.Count;k++)
												{
                                                    all = all + ";" + myParams[k];
												}											
												all += "\r\n";
											}
										}
                                        // Row cells follow the header order. Each cell holds the
                                        // first matching stat's raw answer, and flagAnswer issues
                                        // get an added comment cell, which may be empty.
                                        for (k = 0; k < issues.Count; k++)
										{
											int	issueIdI = issues[k].id;
											for (i = 0; i < ses.statsList.Count; i++)
											{
												int	issueIdI2 = 0;
												try
												{
													issueIdI2 = int.Parse(ses.statsList[i].question);
												}
												catch
												{
												}
												if (issueIdI2 == issueIdI)
												{
													all += ses.statsList[i].answer;
                                                    if (issues[k].flagAnswer != 0)
                                                    {
                                                        if (ses.statsList[i].comment != "")
                                                            all = all + ";" + ses.statsList[i].comment;
                                                        else
                                                            all += ";";

                                                    }
													break;
												}												
											}
											// The loop ends with i equal to the stat count only
											// when no stat matched, because a match leaves through
											// break with i lower. A missing answer is written as
											// -1, plus an empty comment cell for flagAnswer
											// issues, so the columns stay aligned.
											if (i >= ses.statsList.Count)
                                            {
												all += "-1";
                                                if (issues[k].flagAnswer != 0)
                                                    all += ";";
                                            }
											if (k<issues.Count-1)
												all +=";";
										}
										for (k=0;k<myParams.Count && k<ses.paramsList.Count;k++)
										{
											all = all + ";" + ses.paramsList[k];
										}
										all += "\r\n";
									}
								}
						}					
					}

			return all;
		}
	}
    /// <summary>
    /// One day's figures for one issue, filled by TVIssue.exporte1 during the per-day issue export:
    /// the day, an event count and ten per-answer totals.
    /// </summary>
    [Obfuscation(Exclude = true)]    
    public class printIssue
    {
        public DateTime dt;
        public int nbreEvent=0;
        public int total1=0;
        public int total2=0;
        public int total3=0;
        public int total4=0;
        public int total5=0;
        public int total6=0;
        public int total7=0;
        public int total8=0;
        public int total9=0;
        public int total10=0;
    }
    /// <summary>
    /// Links an id to a mediaID; serialized under the element name "cinemaIssue".
    /// </summary>
    [Obfuscation(Exclude = true)]    
    [XmlRoot("cinemaIssue")]
    public class cinemaIssue
    {
        public int id = 0;
        public int mediaID = 0;
    }
    /// <summary>
    /// A titled list of cinemaIssue entries, serialized under the root "Cinema", with guid and
    /// maxid stored beside them.
    /// </summary>
    [Obfuscation(Exclude = true)]    
    [XmlRoot("Cinema")]
    public class Cinema
    {
        public string title = "";
        public string guid = "";

        public int maxid = 0;
        public List<cinemaIssue>                        issues = new List<cinemaIssue>();
    }

    /// <summary>
    /// An id paired with a boolean state; the constructor sets id 0 and false.
    /// </summary>
    [Obfuscation(Exclude = true)]    
    public class gpStates
    {
        public int id { get; set; }
        public bool state { get; set; }

        public gpStates()
        {
            id = 0;
            state = false;
        }
    }
    /// <summary>
    /// An id paired with a string value, empty by default.
    /// </summary>
    [Obfuscation(Exclude = true)]    
    public class gpString
    {
        public int id { get; set; }
        public string vals { get; set; }

        public gpString()
        {
            id = 0;
            vals = "";
        }
    }
    /// <summary>
    /// An id paired with a value that is stored as a string, empty by default.
    /// </summary>
    [Obfuscation(Exclude = true)]    
    public class gpInt
    {
        public int id { get; set; }
        public string val { get; set; }

        public gpInt()
        {
            id = 0;
            val = "";
        }
    }
    /// <summary>
    /// Groups the state, string and gpInt entries. The constructor creates all three lists, so they
    /// start empty rather than null.
    /// </summary>
    [Obfuscation(Exclude = true)]    
    public class gpParameters
    {
        public List<gpStates>       states { get; set; }
        public List<gpString>       vals { get; set; }
        public List<gpInt>          vali { get; set; }

        public gpParameters()
        {
            states = new List<gpStates>();
            vals = new List<gpString>();
            vali = new List<gpInt>();
        }
    }
    /// <summary>
    /// Three counters and a presence flag, all zero or false by default.
    /// </summary>
    [Obfuscation(Exclude = true)]    
    public class besatInfo
    {
        public int              nbrePassage = 0;
        public int              nbreRestant = 0;
        public bool             presenceBase = false;
    }

    /// <summary>
    /// A command record with numeric header fields, a destination list, three integer and three
    /// string arguments, and a tick count. destID and the string arguments stay null until
    /// assigned.
    /// </summary>
    [Obfuscation(Exclude = true)]    
    public class commandWS
    {
        public int              com = 0;
        public int              numCommande = 0;
        public int              module = 0;
        public int              sourceID = 0;
        public List<int>        destID;
        public int              v1;
        public int              v2;
        public int              v3;
        public string           s1;
        public string           s2;
        public string           s3;
        public long             ticks;
    }

    /// <summary>
    /// Settings for a recurring booking, with daily, weekly, monthly and yearly fields and an end
    /// rule. The start and end dates are kept as strings. The constructor sets every number to 0
    /// and both dates to empty strings.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class recurBooking
    {
        public int recurrenceType { get; set; }
        public int dailyEveryMode { get; set; }
        public int weeklyEvery { get; set; }
        public int weeklyDays { get; set; }
        public int monthlyMode { get; set; }
        public int monthlyDay { get; set; }
        public int monthlyEveryMonth { get; set; }
        public int monthlyThe { get; set; }
        public int monthlyTheDay { get; set; }
        public int yearlyMode { get; set; }
        public int yearlyEvery { get; set; }
        public int yearlyMonth { get; set; }
        public int yearlyDay { get; set; }
        public int yearlyWeekDay { get; set; }
        public string startDate { get; set; }
        public string endDate { get; set; }
        public int endMode { get; set; }
        public int endAfter { get; set; }
        public recurBooking()
        {
            startDate = "";
            endDate = "";
            endMode = 0;
            endAfter = 0;
            
            recurrenceType = 0;
            dailyEveryMode = 0; 
            weeklyEvery = 0;
            weeklyDays = 0;
            monthlyMode = 0;
            monthlyDay = 0;
            monthlyEveryMonth = 0;
            monthlyThe = 0;
            monthlyTheDay = 0;
            yearlyMode = 0;
            yearlyMonth = 0;
            yearlyDay = 0;
            yearlyWeekDay = 0;
            yearlyEvery = 0;
        }
    }
}

/*
 * Stores scheduled-job records and survey questions as plain data classes that XmlSerializer can
 * write, with small helpers to pack, unpack and report their values. ScheduledJobs saves its
 * settings in Param1 to Param3 as compact strings. metArgument unpacks those strings into working
 * fields through getArgument, and faitArgument packs the fields back through addArgument, so the
 * fields must be repacked before the Param strings are saved or compared. TVIssue pairs a question
 * with its answers and an optional TELREVEXStatsTotal. traiteStats turns that total's counts into
 * whole percentages, and exporte, prepareExporte and exporte1 format those percentages as a text
 * report or as CSV header and row lines.
 */
using QuaviZo.sources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Xml.Serialization;
using DorvoMex.Models;

namespace QuaviZo.sources
{
    /// <summary>
    /// A scheduled job whose public fields are serialized as they stand; fields marked XmlIgnore
    /// are working values rebuilt from the Param strings by metArgument.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class ScheduledJobs : IComparable, INotifyPropertyChanged
    {
        /// <summary>
        /// Serialized with the job, but copy and compare leave it out, so a copy starts at 0 and a
        /// difference here does not make compare return false.
        /// </summary>
        public int compteur = 0;

        /* pour le mode resellers*/
        public int company_ID = 0;

        /// <summary>
        /// The fields from level through Param5 are the persisted settings: compare checks each of
        /// them, and copy carries each of them over.
        /// </summary>
        public int level = 0;
        public string name = "";
        public int type = 0;
        public int recurType = 0;
        public int recurInterval = 0;
        public DateTime? beginDate = null;
        public DateTime? endDate = null;
        public DateTime? jobDate = null;
        public DateTime? lastExecuted = null;
        /// <summary>
        /// Packed as "key,value" entries joined by '¤' with keys in ascending order, for example
        /// "2,8¤5,3" for heure1 = 8 and days = 3; keys 1 to 8 map to condDate, heure1-3, days and
        /// J1-3.
        /// </summary>
        public string Param1 = "";
        /// <summary>
        /// Uses the same packed format as Param1, with keys 1 to 6 for id, user, currentIPTVConfig,
        /// par1, par2 and par3.
        /// </summary>
        public string Param2 = "";
        /// <summary>
        /// A plain comma-separated list of integers such as "4,7", unpacked into sessionIDs.
        /// </summary>
        public string Param3 = "";
        /// <summary>
        /// Param4 and Param5 are stored, compared and copied, but metArgument and faitArgument
        /// never touch them.
        /// </summary>
        public string Param4 = "";
        public string Param5 = "";

        // internal
        [XmlIgnore]
        public int user = 0;

        /// <summary>
        /// Null unless Param3 holds at least one entry; faitArgument writes an empty Param3 when
        /// this is null or empty.
        /// </summary>
        [XmlIgnore]
        public List<int> sessionIDs = null;

        /// <summary>
        /// No method here sets this flag; a new instance, including one built by copy, starts at
        /// false.
        /// </summary>
        [XmlIgnore]
        public bool modified = false;

        /* variables extraites*/
        [XmlIgnore]
        public string condDate = "";

        /// <summary>
        /// heure1, heure2 and heure3 come from Param1 keys 2, 3 and 4, and stay 0 when their entry
        /// is missing or is not an integer.
        /// </summary>
        [XmlIgnore]
        public int heure1 = 0;

        [XmlIgnore]
        public int heure2 = 0;

        [XmlIgnore]
        public int heure3 = 0;

        /// <summary>
        /// Param1 key 5; a value of 0 is left out of Param1 by faitArgument, so 0 and "absent" come
        /// back the same.
        /// </summary>
        [XmlIgnore]
        public int days = 0;

        /// <summary>
        /// J1, J2 and J3 come from Param1 keys 6, 7 and 8, and are parsed like the heure fields.
        /// </summary>
        [XmlIgnore]
        public int J1 = 0;

        [XmlIgnore]
        public int J2 = 0;

        [XmlIgnore]
        public int J3 = 0;

        /// <summary>
        /// Param2 key 1; like every extracted number, 0 means "not set", since faitArgument writes
        /// only nonzero values.
        /// </summary>
        [XmlIgnore]
        public int id = 0;

        /// <summary>
        /// Param2 key 3, taken as raw text; it runs up to the next '¤' or to the end of Param2.
        /// </summary>
        [XmlIgnore]
        public string currentIPTVConfig = "";

        /// <summary>
        /// par1, par2 and par3 come from Param2 keys 4, 5 and 6 as raw text.
        /// </summary>
        [XmlIgnore]
        public string par1 = "";


        /// <summary>
        /// Unlike par1, par2 and par3 carry no XmlIgnore, so XmlSerializer writes them too;
        /// metArgument still overwrites both from Param2.
        /// </summary>
        public string par2 = "";
        public string par3 = "";

        /// <summary>
        /// Raised only by the Name setter; writing the name field directly, or through copy or
        /// metArgument, notifies no listener.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// XmlIgnore keeps the serializer from writing the name twice, since the public name field
        /// is already serialized.
        /// </summary>
        [XmlIgnore]
        public string Name
        {
            get => name;
            // Raises the event on every assignment, even when the new value equals the old one.
            set
            {
                name = value;
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Invokes the handlers only when at least one is attached; with no subscribers the call
        /// does nothing.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Rebuilds every extracted field from Param1, Param2 and Param3, so it must run after
        /// those strings are loaded or changed and before the extracted fields are read.
        /// </summary>
        public void metArgument()
        {
            // Clearing first means a key missing from the Param strings ends up as 0, "" or null
            // instead of keeping a value from an earlier parse.
            condDate = "";
            heure1 = 0;
            heure2 = 0;
            heure3 = 0;
            days = 0;
            J1 = 0;
            J2 = 0;
            J3 = 0;
            id = 0;
            user = 0;
            sessionIDs = null;
            currentIPTVConfig = "";
            par1 = "";
            par2 = "";
            par3 = "";
            // A null or empty Param1 leaves condDate, the heure fields, days and the J fields at
            // their cleared values.
            if (Param1 != null && Param1 != "")
            {
                condDate = getArgument(Param1, 1);

                // Each numeric key is read the same way: an empty result skips parsing, and text
                // that int.Parse rejects is swallowed, so the field stays 0.
                string val = getArgument(Param1, 2);
                if (val != "")
                {
                    try
                    {
                        heure1 = int.Parse(val);
                    }
                    catch
                    {
                    }
                }

                val = getArgument(Param1, 3);
                if (val != "")
                {
                    try
                    {
                        heure2 = int.Parse(val);
                    }
                    catch
                    {
                    }
                }

                val = getArgument(Param1, 4);
                if (val != "")
                {
                    try
                    {
                        heure3 = int.Parse(val);
                    }
                    catch
                    {
                    }
                }

                val = getArgument(Param1, 5);
                if (val != "")
                {
                    try
                    {
                        days = int.Parse(val);
                    }
                    catch
                    {
                    }
                }

                val = getArgument(Param1, 6);
                if (val != "")
                {
                    try
                    {
                        J1 = int.Parse(val);
                    }
                    catch
                    {
                    }
                }

                val = getArgument(Param1, 7);
                if (val != "")
                {
                    try
                    {
                        J2 = int.Parse(val);
                    }
                    catch
                    {
                    }
                }

                val = getArgument(Param1, 8);
                if (val != "")
                {
                    try
                    {
                        J3 = int.Parse(val);
                    }
                    catch
                    {
                    }
                }
            }

            // Param2 is handled like Param1: id and user are parsed as integers with failures
            // ignored, and keys 3 to 6 are copied as text.
            if (Param2 != null && Param2 != "")
            {
                string val = getArgument(Param2, 1);
                if (val != "")
                {
                    try
                    {
                        id = int.Parse(val);
                    }
                    catch
                    {
                    }
                }

                val = getArgument(Param2, 2);
                if (val != "")
                {
                    try
                    {
                        user = int.Parse(val);
                    }
                    catch
                    {
                    }
                }

                // getArgument returns "" for a missing key, so these text fields are never null
                // after this runs.
                currentIPTVConfig = getArgument(Param2, 3);
                par1 = getArgument(Param2, 4);
                par2 = getArgument(Param2, 5);
                par3 = getArgument(Param2, 6);
            }

            // Each comma-separated piece is parsed in order; "4,7" gives the list [4, 7].
            if (Param3 != null && Param3 != "")
            {
                sessionIDs = new List<int>();
                var ss = Param3.Split(',');
                foreach (var s in ss)
                {
                    // This parse is not wrapped in a try, so a piece such as "" (from "4,,7") or
                    // "x" throws out of metArgument and leaves the earlier fields already set.
                    sessionIDs.Add(int.Parse(s));
                }
            }
        }

        /// <summary>
        /// Returns the value stored under key num in a packed "key,value¤key,value" string, or ""
        /// when the key is missing, the string is empty, or a key fails to parse.
        /// </summary>
        public string getArgument(string source, int num)
        {
            int pos = -1;
            int pos1 = -1;
            int num1 = -1;
            try
            {
                if (source == null || source == "")
                    return "";

                // pos marks the '¤' before the current entry (-1 for the first), and pos1 marks
                // the comma that ends that entry's key.
                while (true)
                {
                    pos1 = source.IndexOf(',', pos + 1);
                    if (pos1 == -1)
                        return "";
                    // Takes the key text between the previous '¤' and the comma. For "1,abc¤3,12"
                    // the first pass reads "1"; the second pass, starting after the '¤' at index
                    // 5, reads "3".
                    var sn = source.Substring(pos + 1, pos1 - pos - 1);
                    num1 = int.Parse(sn);
                    // Keys are assumed to be ascending, as faitArgument writes them, so passing
                    // the requested key means it is absent; in "1,abc¤3,12", asking for 2 stops at
                    // key 3 and returns "".
                    if (num1 > num)
                        return "";
                    if (num1 == num)
                    {
                        // The value runs from after the comma to the next '¤', or to the end of
                        // the string for the last entry; for key 3 in "1,abc¤3,12" this yields
                        // "12".
                        pos = source.IndexOf('¤', pos1 + 1);
                        if (pos == -1)
                        {
                            return source.Substring(pos1 + 1);
                        }
                        else
                            return source.Substring(pos1 + 1, pos - pos1 - 1);
                    }

                    // Moves on to the next entry; when there is no further '¤', the key was not
                    // found.
                    pos = source.IndexOf('¤', pos1 + 1);
                    if (pos == -1)
                    {
                        return "";
                    }
                }
            }
            catch
            {
            }

            // Reached only when int.Parse or Substring throws inside the loop, for example when a
            // key is not numeric.
            return "";
        }

        /// <summary>
        /// The reverse of metArgument: it rebuilds Param1, Param2 and Param3 from the extracted
        /// fields, so it must run before the job is saved or compared if those fields changed.
        /// </summary>
        public void faitArgument()
        {
            // Entries are added in ascending key order, which getArgument depends on to stop
            // early.
            Param1 = "";
            if (condDate != "")
                Param1 = addArgument(Param1, 1, condDate);
            // Zero numbers and empty strings are left out entirely, so for example heure1 = 8 with
            // days = 3 and everything else unset gives "2,8¤5,3".
            if (heure1 != 0)
                Param1 = addArgument(Param1, 2, heure1.ToString());
            if (heure2 != 0)
                Param1 = addArgument(Param1, 3, heure2.ToString());
            if (heure3 != 0)
                Param1 = addArgument(Param1, 4, heure3.ToString());
            if (days != 0)
                Param1 = addArgument(Param1, 5, days.ToString());
            if (J1 != 0)
                Param1 = addArgument(Param1, 6, J1.ToString());
            if (J2 != 0)
                Param1 = addArgument(Param1, 7, J2.ToString());
            if (J3 != 0)
                Param1 = addArgument(Param1, 8, J3.ToString());

            Param2 = "";
            // id and user are written as the first two Param2 keys only when nonzero.
            if (id != 0)
                Param2 = addArgument(Param2, 1, id.ToString());
            if (user != 0)
                Param2 = addArgument(Param2, 2, user.ToString());
            if (currentIPTVConfig != "")
                Param2 = addArgument(Param2, 3, currentIPTVConfig);
            if (par1 != "")
                Param2 = addArgument(Param2, 4, par1);
            if (par2 != "")
                Param2 = addArgument(Param2, 5, par2);
            if (par3 != "")
                Param2 = addArgument(Param2, 6, par3);

            // An empty or null sessionIDs list gives Param3 = "", which metArgument later turns
            // back into null; [4, 7] gives "4,7".
            Param3 = "";
            if (sessionIDs != null && sessionIDs.Count > 0)
            {
                for (int i = 0; i < sessionIDs.Count; i++)
                {
                    if (Param3 == "")
                        Param3 = sessionIDs[i].ToString();
                    else
                        Param3 += "," + sessionIDs[i].ToString();
                }
            }
        }

        /// <summary>
        /// Appends one "num,arg" entry to a packed string; a null source counts as empty, and an
        /// empty arg returns the source unchanged.
        /// </summary>
        public string addArgument(string source, int num, string arg)
        {
            if (source == null)
                source = "";
            if (arg == null || arg == "")
                return source;
            // Only entries after the first are preceded by the '¤' separator, so "" plus key 2
            // gives "2,8" and then adding key 5 gives "2,8¤5,3".
            if (source == "")
                return source + num + "," + arg;
            else
                return source + "¤" + num + "," + arg;
        }

        /// <summary>
        /// Orders jobs by name with culture-sensitive String.Compare; passing an object that is not
        /// a ScheduledJobs throws InvalidCastException at the cast.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
            ScheduledJobs b = (ScheduledJobs)obj;
            return String.Compare(name, b.name);
        }

        /// <summary>
        /// Returns true only when every persisted setting matches; the extracted fields, compteur
        /// and company_ID are not checked, so changes made only to extracted fields go unnoticed
        /// until faitArgument repacks them.
        /// </summary>
        public bool compare(ScheduledJobs b)
        {
            try
            {
                if (level != b.level)
                    return false;
                if (name != b.name)
                    return false;
                if (type != b.type)
                    return false;
                if (recurType != b.recurType)
                    return false;
                if (recurInterval != b.recurInterval)
                    return false;
                // On nullable DateTime, != is true when one side is null and the other is not, or
                // when both have values that differ.
                if (beginDate != b.beginDate)
                    return false;
                if (endDate != b.endDate)
                    return false;
                if (jobDate != b.jobDate)
                    return false;
                if (lastExecuted != b.lastExecuted)
                    return false;
                if (Param1 != b.Param1)
                    return false;
                if (Param2 != b.Param2)
                    return false;
                if (Param3 != b.Param3)
                    return false;
                if (Param4 != b.Param4)
                    return false;
                if (Param5 != b.Param5)
                    return false;
            }
            catch
            {
                return true;
            }

            return true;
        }

        /// <summary>
        /// Builds a new job from the persisted settings only, then reparses them, so extracted
        /// fields that were edited but never packed by faitArgument are not carried over.
        /// </summary>
        public ScheduledJobs copy()
        {
            ScheduledJobs l = new ScheduledJobs();
            l.level = level;
            l.name = name;
            l.type = type;
            l.recurType = recurType;
            l.recurInterval = recurInterval;
            try
            {
                l.beginDate = beginDate;
            }
            catch
            {
            }

            try
            {
                l.endDate = endDate;
            }
            catch
            {
            }

            try
            {
                l.jobDate = jobDate;
            }
            catch
            {
            }

            try
            {
                l.lastExecuted = lastExecuted;
            }
            catch
            {
            }

            l.Param1 = Param1;
            l.Param2 = Param2;
            l.Param3 = Param3;
            l.Param4 = Param4;
            l.Param5 = Param5;
            // Fills the copy's extracted fields from its Param strings; this throws if Param3
            // holds a piece that is not an integer.
            l.metArgument();
            return l;
        }
    }

    /// <summary>
    /// One recorded event for a question; the valN fields mark which question it belongs to, as
    /// read by TVIssue.bonneQuestion.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class TELREVEXStats
    {
        /// <summary>
        /// Timestamp of the event; no method here reads it.
        /// </summary>
        public DateTime dt;
        /// <summary>
        /// TVIssue.bonneQuestion treats a nonzero valN as "this record belongs to question N".
        /// </summary>
        public int val1;
        public int val2;
        public int val3;
        public int val4;
        public int val5;
        public int val6;
        public int val7;
        public int val8;
        public int val9;
        public int val10;
        /// <summary>
        /// Raw text of the record, written line by line after "Datas" by TVIssue.exporte when mode
        /// is 1.
        /// </summary>
        public string original = "";
        public int deviceID = 0;
        /// <summary>
        /// Free-text reply; non-empty replies are grouped and counted by TVIssue.chercheAnswers.
        /// </summary>
        public string answer = "";
    }

    /// <summary>
    /// Aggregated counts for one question, holding both the raw tallies and the percentages that
    /// TVIssue.traiteStats derives from them.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class TELREVEXStatsTotal
    {
        /// <summary>
        /// Raw counts per answer slot; traiteStats reads val2 to val10 and never reads val1.
        /// </summary>
        public int val1;
        public int val2;
        public int val3;
        public int val4;
        public int val5;
        public int val6;
        public int val7;
        public int val8;
        public int val9;
        public int val10;
        /// <summary>
        /// Whole percentages filled by traiteStats; stat1 takes whatever remains of 100, so the
        /// slots in use add up to exactly 100.
        /// </summary>
        public int stat1;
        public int stat2;
        public int stat3;
        public int stat4;
        public int stat5;
        public int stat6;
        public int stat7;
        public int stat8;
        public int stat9;
        public int stat10;
        /// <summary>
        /// Number of events; when this is 0, traiteStats leaves every stat at 0.
        /// </summary>
        public int total;
    }

    /// <summary>
    /// A question with up to ten answer labels; only the fields without XmlIgnore are serialized,
    /// and copie copies only those.
    /// </summary>
    [XmlRoot("TVIssue")]
    [Obfuscation(Exclude = true)]
    public class TVIssue
    {
        public int id = 0;
        public int type = 0;
        /// <summary>
        /// Number of answer slots in use. traiteStats recomputes it only for type 1; the report
        /// methods print fixed labels for type 0 when it is 2 to 5.
        /// </summary>
        public int snumber = 2;
        public int flagAnswer = 0;
        public string name = "";
        /// <summary>
        /// Answer labels; exporte, prepareExporte and exporte1 each emit a line or column only for
        /// non-empty labels, so all three stay aligned.
        /// </summary>
        public string answer1 = "";
        public string answer2 = "";
        public string answer3 = "";
        public string answer4 = "";
        public string answer5 = "";
        public string answer6 = "";
        public string answer7 = "";
        public string answer8 = "";
        public string answer9 = "";
        public string answer10 = "";

        /// <summary>
        /// traduc5 and traduc6 are runtime-only text that copie does not carry over.
        /// </summary>
        [XmlIgnore]
        public string traduc5 = "";

        [XmlIgnore]
        public string traduc6 = "";

        /// <summary>
        /// Per-event records used by chercheAnswers and by exporte with mode 1; null means there is
        /// nothing to list.
        /// </summary>
        [XmlIgnore]
        public List<TELREVEXStats> stats = null;

        /// <summary>
        /// Null means no statistics: the exports then print empty percentages and a "no event"
        /// line.
        /// </summary>
        [XmlIgnore]
        public TELREVEXStatsTotal total = null;

        /// <summary>
        /// Sets snumber for type 1 questions and then rewrites total.stat1 to stat10 as truncated
        /// percentages of total.total; call it before any export so the printed figures are
        /// current.
        /// </summary>
        public void traiteStats()
        {
            // A type 1 question needs at least answer1 and answer2; if either is empty, the method
            // returns early, leaving both snumber and the stats untouched.
            if (type == 1)
            {
                if (answer1 == "")
                    return;
                if (answer2 == "")
                    return;
                // Starts at 2 and adds one for each non-empty label from answer3 to answer10, even
                // when there are gaps; answer1, answer2 and answer5 filled gives 3.
                snumber = 2;
                if (answer3 != "")
                    snumber++;
                if (answer4 != "")
                    snumber++;
                if (answer5 != "")
                    snumber++;
                if (answer6 != "")
                    snumber++;
                if (answer7 != "")
                    snumber++;
                if (answer8 != "")
                    snumber++;
                if (answer9 != "")
                    snumber++;
                if (answer10 != "")
                    snumber++;
            }

            // Without a total there is nothing to compute; the stats are cleared first below so
            // that unused slots always read 0.
            if (total == null)
                return;
            total.stat1 = 0;
            total.stat2 = 0;
            total.stat3 = 0;
            total.stat4 = 0;
            total.stat5 = 0;
            total.stat6 = 0;
            total.stat7 = 0;
            total.stat8 = 0;
            total.stat9 = 0;
            total.stat10 = 0;

            // A zero total would divide by zero, so every stat stays 0.
            if (total.total == 0)
                return;
            // Each case handles slots 2 through snumber in the same way; an snumber outside 2 to
            // 10 leaves all stats at 0.
            switch (snumber)
            {
                case 2:
                {
                    if (total != null)
                    {
                        if (total.total == 0)
                            return;
                        // Truncating division, for example total = 7, val2 = 2, val3 = 1 with
                        // snumber 3 gives stat2 = 28 (from 28.57), stat3 = 14 and stat1 = 100 - 42
                        // = 58.
                        double f1 = (total.val2 * 100.0) / ((double)total.total);
                        total.stat2 = (int)f1;
                        // stat1 absorbs both the rounding loss and the count not held in val2 and
                        // above, so the slots in use always sum to 100.
                        total.stat1 = 100 - total.stat2;
                    }
                }
                    break;
                case 3:
                {
                    if (total != null)
                    {
                        if (total.total == 0)
                            return;
                        double f1 = (total.val2 * 100.0) / ((double)total.total);
                        total.stat2 = (int)f1;
                        f1 = (total.val3 * 100.0) / ((double)total.total);
                        total.stat3 = (int)f1;
                        total.stat1 = 100 - total.stat2 - total.stat3;
                    }
                }
                    break;
                case 4:
                {
                    if (total != null)
                    {
                        if (total.total == 0)
                            return;
                        double f1 = (total.val2 * 100.0) / ((double)total.total);
                        total.stat2 = (int)f1;
                        f1 = (total.val3 * 100.0) / ((double)total.total);
                        total.stat3 = (int)f1;
                        f1 = (total.val4 * 100.0) / ((double)total.total);
                        total.stat4 = (int)f1;
                        total.stat1 = 100 - total.stat2 - total.stat3 - total.stat4;
                    }
                }
                    break;
                case 5:
                {
                    if (total != null)
                    {
                        if (total.total == 0)
                            return;
                        double f1 = (total.val2 * 100.0) / ((double)total.total);
                        total.stat2 = (int)f1;
                        f1 = (total.val3 * 100.0) / ((double)total.total);
                        total.stat3 = (int)f1;
                        f1 = (total.val4 * 100.0) / ((double)total.total);
                        total.stat4 = (int)f1;
                        f1 = (total.val5 * 100.0) / ((double)total.total);
                        total.stat5 = (int)f1;
                        total.stat1 = 100 - total.stat2 - total.stat3 - total.stat4 - total.stat5;
                    }
                }
                    break;
                case 6:
                {
                    if (total != null)
                    {
                        if (total.total == 0)
                            return;
                        double f1 = (total.val2 * 100.0) / ((double)total.total);
                        total.stat2 = (int)f1;
                        f1 = (total.val3 * 100.0) / ((double)total.total);
                        total.stat3 = (int)f1;
                        f1 = (total.val4 * 100.0) / ((double)total.total);
                        total.stat4 = (int)f1;
                        f1 = (total.val5 * 100.0) / ((double)total.total);
                        total.stat5 = (int)f1;
                        f1 = (total.val6 * 100.0) / ((double)total.total);
                        total.stat6 = (int)f1;
                        total.stat1 = 100 - total.stat2 - total.stat3 - total.stat4 - total.stat5 - total.stat6;
                    }
                }
                    break;
                case 7:
                {
                    if (total != null)
                    {
                        if (total.total == 0)
                            return;
                        double f1 = (total.val2 * 100.0) / ((double)total.total);
                        total.stat2 = (int)f1;
                        f1 = (total.val3 * 100.0) / ((double)total.total);
                        total.stat3 = (int)f1;
                        f1 = (total.val4 * 100.0) / ((double)total.total);
                        total.stat4 = (int)f1;
                        f1 = (total.val5 * 100.0) / ((double)total.total);
                        total.stat5 = (int)f1;
                        f1 = (total.val6 * 100.0) / ((double)total.total);
                        total.stat6 = (int)f1;
                        f1 = (total.val7 * 100.0) / ((double)total.total);
                        total.stat7 = (int)f1;
                        total.stat1 = 100 - total.stat2 - total.stat3 - total.stat4 - total.stat5 - total.stat6 -
                                      total.stat7;
                    }
                }
                    break;
                case 8:
                {
                    if (total != null)
                    {
                        if (total.total == 0)
                            return;
                        double f1 = (total.val2 * 100.0) / ((double)total.total);
                        total.stat2 = (int)f1;
                        f1 = (total.val3 * 100.0) / ((double)total.total);
                        total.stat3 = (int)f1;
                        f1 = (total.val4 * 100.0) / ((double)total.total);
                        total.stat4 = (int)f1;
                        f1 = (total.val5 * 100.0) / ((double)total.total);
                        total.stat5 = (int)f1;
                        f1 = (total.val6 * 100.0) / ((double)total.total);
                        total.stat6 = (int)f1;
                        f1 = (total.val7 * 100.0) / ((double)total.total);
                        total.stat7 = (int)f1;
                        f1 = (total.val8 * 100.0) / ((double)total.total);
                        total.stat8 = (int)f1;
                        total.stat1 = 100 - total.stat2 - total.stat3 - total.stat4 - total.stat5 - total.stat6 -
                                      total.stat7 - total.stat8;
                    }
                }
                    break;
                case 9:
                {
                    if (total != null)
                    {
                        if (total.total == 0)
                            return;
                        double f1 = (total.val2 * 100.0) / ((double)total.total);
                        total.stat2 = (int)f1;
                        f1 = (total.val3 * 100.0) / ((double)total.total);
                        total.stat3 = (int)f1;
                        f1 = (total.val4 * 100.0) / ((double)total.total);
                        total.stat4 = (int)f1;
                        f1 = (total.val5 * 100.0) / ((double)total.total);
                        total.stat5 = (int)f1;
                        f1 = (total.val6 * 100.0) / ((double)total.total);
                        total.stat6 = (int)f1;
                        f1 = (total.val7 * 100.0) / ((double)total.total);
                        total.stat7 = (int)f1;
                        f1 = (total.val8 * 100.0) / ((double)total.total);
                        total.stat8 = (int)f1;
                        f1 = (total.val9 * 100.0) / ((double)total.total);
                        total.stat9 = (int)f1;
                        total.stat1 = 100 - total.stat2 - total.stat3 - total.stat4 - total.stat5 - total.stat6 -
                                      total.stat7 - total.stat8 - total.stat9;
                    }
                }
                    break;
                case 10:
                {
                    if (total != null)
                    {
                        if (total.total == 0)
                            return;
                        double f1 = (total.val2 * 100.0) / ((double)total.total);
                        total.stat2 = (int)f1;
                        f1 = (total.val3 * 100.0) / ((double)total.total);
                        total.stat3 = (int)f1;
                        f1 = (total.val4 * 100.0) / ((double)total.total);
                        total.stat4 = (int)f1;
                        f1 = (total.val5 * 100.0) / ((double)total.total);
                        total.stat5 = (int)f1;
                        f1 = (total.val6 * 100.0) / ((double)total.total);
                        total.stat6 = (int)f1;
                        f1 = (total.val7 * 100.0) / ((double)total.total);
                        total.stat7 = (int)f1;
                        f1 = (total.val8 * 100.0) / ((double)total.total);
                        total.stat8 = (int)f1;
                        f1 = (total.val9 * 100.0) / ((double)total.total);
                        total.stat9 = (int)f1;
                        f1 = (total.val10 * 100.0) / ((double)total.total);
                        total.stat10 = (int)f1;
                        total.stat1 = 100 - total.stat2 - total.stat3 - total.stat4 - total.stat5 - total.stat6 -
                                      total.stat7 - total.stat8 - total.stat9 - total.stat10;
                    }
                }
                    break;
            }
        }

        /// <summary>
        /// Left-pads a percentage to width 3 so that report columns line up: 5 gives "  5", 42
        /// gives " 42" and 100 gives "100".
        /// </summary>
        public string mf(int total)
        {
            string msg = "";
            if (total == 100)
                msg = "100";
            else
            {
                if (total < 10)
                    msg = "  " + total;
                else
                    msg = " " + total;
            }

            return msg;
        }

        /// <summary>
        /// Tells whether record s belongs to question q by checking that its valq is nonzero; a q
        /// outside 1 to 10 always gives false.
        /// </summary>
        public bool bonneQuestion(int q, TELREVEXStats s)
        {
            switch (q)
            {
                case 1:
                    if (s.val1 != 0)
                        return true;
                    break;
                case 2:
                    if (s.val2 != 0)
                        return true;
                    break;
                case 3:
                    if (s.val3 != 0)
                        return true;
                    break;
                case 4:
                    if (s.val4 != 0)
                        return true;
                    break;
                case 5:
                    if (s.val5 != 0)
                        return true;
                    break;
                case 6:
                    if (s.val6 != 0)
                        return true;
                    break;
                case 7:
                    if (s.val7 != 0)
                        return true;
                    break;
                case 8:
                    if (s.val8 != 0)
                        return true;
                    break;
                case 9:
                    if (s.val9 != 0)
                        return true;
                    break;
                case 10:
                    if (s.val10 != 0)
                        return true;
                    break;
            }

            return false;
        }

        /// <summary>
        /// Appends to res the grouped free-text replies given to question number question; res is
        /// returned unchanged when no matching record has a non-empty reply.
        /// </summary>
        public string chercheAnswers(string res, int question)
        {
            string msg = res;
            if (stats != null && stats.Count > 0)
            {
                int j;
                int k;
                bool trouve = false;
                // First pass only checks whether any reply exists, so the "answers:" heading is
                // never written with nothing under it.
                for (j = 0; j < stats.Count; j++)
                {
                    if (bonneQuestion(question, stats[j]))
                    {
                        // c'est la bonne question, on regarde s'il y a une réponse à cette question
                        if (stats[j].answer != "")
                        {
                            trouve = true;
                            break;
                        }
                    }
                }

                if (trouve)
                {
                    // Counts identical reply strings: each reply either raises the count of an
                    // existing entry or adds a new entry with a count of 1.
                    List<statAnswer> statans = new List<statAnswer>();
                    for (j = 0; j < stats.Count; j++)
                    {
                        if (bonneQuestion(question, stats[j]))
                        {
                            // c'est la bonne question, on regarde s'il y a une réponse à cette question
                            if (stats[j].answer != "")
                            {
                                for (k = 0; k < statans.Count; k++)
                                {
                                    if (stats[j].answer == statans[k].ans)
                                    {
                                        // on a trouvé la réponse dans les stats
                                        statans[k].fois++;
                                        break;
                                    }
                                }

                                // k reaches statans.Count only when the inner loop ran through
                                // every entry without a break, meaning this reply has not been
                                // seen yet.
                                if (k >= statans.Count)
                                {
                                    statAnswer s = new statAnswer();
                                    s.ans = stats[j].answer;
                                    s.fois = 1;
                                    statans.Add(s);
                                }
                            }
                        }
                    }

                    // Orders the grouped replies using statAnswer's default comparison.
                    statans.Sort();
                    msg += "\t\tanswers:\r\n";
                    for (j = 0; j < statans.Count; j++)
                    {
                        // A reply given more than once shows its count, as in "yes (3 times)"; a
                        // reply given once is printed alone.
                        if (statans[j].fois > 1)
                        {
                            msg += "\t\t" + statans[j].ans + " (" + statans[j].fois + " times)\r\n";
                        }
                        else
                        {
                            msg += "\t\t" + statans[j].ans + "\r\n";
                        }
                    }
                }
            }

            return msg;
        }

        //type 1 pour exportStats
        public string exporte(int mode, int esm)
        {
            // Builds a readable report for this question: the percentage lines, the event count
            // (French label when esm is 0, English otherwise) and, when mode is 1, the raw record
            // lines.
            string s1 = "";
            string s2 = "";
            string s3 = "";
            string s4 = "";
            string s5 = "";
            string s6 = "";
            string s7 = "";
            string s8 = "";
            string s9 = "";
            string s10 = "";

            // Without a total, the percentage strings stay "", so the lines below print as "% "
            // followed by their label.
            if (total != null)
            {
                s1 = mf(total.stat1);
                s2 = mf(total.stat2);
                s3 = mf(total.stat3);
                s4 = mf(total.stat4);
                s5 = mf(total.stat5);
                s6 = mf(total.stat6);
                s7 = mf(total.stat7);
                s8 = mf(total.stat8);
                s9 = mf(total.stat9);
                s10 = mf(total.stat10);
            }

            string msg = "Question " + id + ": " + name + "\r\n";
            // Type 0 uses fixed rating labels for 2 to 5 slots; any other snumber prints no
            // percentage lines.
            if (type == 0)
            {
                switch (snumber)
                {
                    case 2:
                        msg += s1 + "% \tgood/yes\r\n";
                        msg += s2 + "% \tbad/no\r\n";
                        break;
                    case 3:
                        msg += s1 + "% \tgood\r\n";
                        msg += s2 + "% \tmedium\r\n";
                        msg += s3 + "% \tbad\r\n";
                        break;
                    case 4:
                        msg += s1 + "% \tvery good\r\n";
                        msg += s2 + "% \tgood\r\n";
                        msg += s3 + "% \tbad\r\n";
                        msg += s4 + "% \tvery bad\r\n";
                        break;
                    case 5:
                        msg += s1 + "% \tvery good\r\n";
                        msg += s2 + "% \tgood\r\n";
                        msg += s3 + "% \tmedium\r\n";
                        msg += s4 + "% \tbad\r\n";
                        msg += s5 + "% \tvery bad\r\n";
                        break;
                }
            }
            else
            {
                // Other types print one line per non-empty answer label, each followed by the
                // free-text replies recorded for that answer number.
                if (answer1 != "")
                {
                    msg += s1 + "% \t" + answer1 + "\r\n";
                    msg = chercheAnswers(msg, 1);
                }

                if (answer2 != "")
                {
                    msg += s2 + "% \t" + answer2 + "\r\n";
                    msg = chercheAnswers(msg, 2);
                }

                if (answer3 != "")
                {
                    msg += s3 + "% \t" + answer3 + "\r\n";
                    msg = chercheAnswers(msg, 3);
                }

                if (answer4 != "")
                {
                    msg += s4 + "% \t" + answer4 + "\r\n";
                    msg = chercheAnswers(msg, 4);
                }

                if (answer5 != "")
                {
                    msg += s5 + "% \t" + answer5 + "\r\n";
                    msg = chercheAnswers(msg, 5);
                }

                if (answer6 != "")
                {
                    msg += s6 + "% \t" + answer6 + "\r\n";
                    msg = chercheAnswers(msg, 6);
                }

                if (answer7 != "")
                {
                    msg += s7 + "% \t" + answer7 + "\r\n";
                    msg = chercheAnswers(msg, 7);
                }

                if (answer8 != "")
                {
                    msg += s8 + "% \t" + answer8 + "\r\n";
                    msg = chercheAnswers(msg, 8);
                }

                if (answer9 != "")
                {
                    msg += s9 + "% \t" + answer9 + "\r\n";
                    msg = chercheAnswers(msg, 9);
                }

                if (answer10 != "")
                {
                    msg += s10 + "% \t" + answer10 + "\r\n";
                    msg = chercheAnswers(msg, 10);
                }
            }

            // The count comes from total.total, which is not changed by traiteStats.
            if (esm == 0)
            {
                if (total != null)
                {
                    msg += "Nbre d'événements=" + total.total + "\r\n";
                }
                else
                    msg += "No event\r\n";
            }
            else
            {
                if (total != null)
                {
                    msg += "Events number=" + total.total + "\r\n";
                }
                else
                    msg += "No Event\r\n";
            }

            // Mode 1 appends each record's original text in list order; other modes stop at the
            // summary.
            if (mode == 1)
            {
                if (stats != null && stats.Count > 0)
                {
                    msg += "\r\n";
                    msg += "Datas\r\n";
                    for (int i = 0; i < stats.Count; i++)
                    {
                        msg += stats[i].original + "\r\n";
                    }
                }
            }

            return msg;
        }

        /// <summary>
        /// Returns the CSV heading for this question, whose columns must match the rows that
        /// exporte1 writes: date, event count, then one column per answer slot.
        /// </summary>
        public string prepareExporte()
        {
            string msg = "Question " + id + ": " + name + "\r\n";
            // For type 0 the column names follow the same snumber cases as exporte and exporte1;
            // any other snumber ends the heading without a line break.
            if (type == 0)
            {
                msg += "date;events number";
                switch (snumber)
                {
                    case 2:
                        msg += ";good/yes";
                        msg += ";bad/no\r\n";
                        break;
                    case 3:
                        msg += ";good";
                        msg += ";medium";
                        msg += ";bad\r\n";
                        break;
                    case 4:
                        msg += ";very good";
                        msg += ";good";
                        msg += ";bad";
                        msg += ";very bad\r\n";
                        break;
                    case 5:
                        msg += ";very good";
                        msg += ";good";
                        msg += ";medium";
                        msg += ";bad";
                        msg += ";very bad\r\n";
                        break;
                }
            }
            else
            {
                // A legend line "Rn:label" is written for each non-empty answer so that the short
                // column names R1 to R10 can be read back.
                if (answer1 != "")
                    msg += "R1:" + answer1 + "\r\n";
                if (answer2 != "")
                    msg += "R2:" + answer2 + "\r\n";
                if (answer3 != "")
                    msg += "R3:" + answer3 + "\r\n";
                if (answer4 != "")
                    msg += "R4:" + answer4 + "\r\n";
                if (answer5 != "")
                    msg += "R5:" + answer5 + "\r\n";
                if (answer6 != "")
                    msg += "R6:" + answer6 + "\r\n";
                if (answer7 != "")
                    msg += "R7:" + answer7 + "\r\n";
                if (answer8 != "")
                    msg += "R8:" + answer8 + "\r\n";
                if (answer9 != "")
                    msg += "R9:" + answer9 + "\r\n";
                if (answer10 != "")
                    msg += "R10:" + answer10 + "\r\n";
                // Columns are added under the same non-empty tests as in exporte1, so a heading
                // and its rows always have the same number of fields.
                msg += "date;events number";
                if (answer1 != "")
                    msg += ";R1";
                if (answer2 != "")
                    msg += ";R2";
                if (answer3 != "")
                    msg += ";R3";
                if (answer4 != "")
                    msg += ";R4";
                if (answer5 != "")
                    msg += ";R5";
                if (answer6 != "")
                    msg += ";R6";
                if (answer7 != "")
                    msg += ";R7";
                if (answer8 != "")
                    msg += ";R8";
                if (answer9 != "")
                    msg += ";R9";
                if (answer10 != "")
                    msg += ";R10";
                msg += "\r\n";
            }

            return msg;
        }

        /// <summary>
        /// Writes one CSV row for date dt and also fills pi with the same figures; the row matches
        /// the column layout written by prepareExporte.
        /// </summary>
        public string exporte1(DateTime dt, ref printIssue pi)
        {
            string s1 = "";
            string s2 = "";
            string s3 = "";
            string s4 = "";
            string s5 = "";
            string s6 = "";
            string s7 = "";
            string s8 = "";
            string s9 = "";
            string s10 = "";

            if (total != null)
            {
                s1 = mf(total.stat1);
                s2 = mf(total.stat2);
                s3 = mf(total.stat3);
                s4 = mf(total.stat4);
                s5 = mf(total.stat5);
                s6 = mf(total.stat6);
                s7 = mf(total.stat7);
                s8 = mf(total.stat8);
                s9 = mf(total.stat9);
                s10 = mf(total.stat10);
            }


            // pi.dt is set even when there is no total; the count and totals in pi are set only
            // when total exists.
            pi.dt = dt;
            // A fixed fr-FR culture with the pattern "dd/MM/yyyy" keeps the date column
            // independent of the machine's regional settings.
            System.Globalization.CultureInfo fr = new System.Globalization.CultureInfo("fr-FR");
            string msg = dt.ToString("dd/MM/yyyy", fr);
            // With the stats from the traiteStats example, the row reads "<date>;7; 58%; 28%; 14%"
            // for a type 0 question with three slots.
            if (total != null)
            {
                pi.nbreEvent = total.total;
                msg += ";" + total.total;
                pi.total1 = total.stat1;
                pi.total2 = total.stat2;
                pi.total3 = total.stat3;
                pi.total4 = total.stat4;
                pi.total5 = total.stat5;
                pi.total6 = total.stat6;
                pi.total7 = total.stat7;
                pi.total8 = total.stat8;
                pi.total9 = total.stat9;
                pi.total10 = total.stat10;
            }
            else
            {
                // A missing total still writes a 0 count, but the percentage columns below print
                // only "%".
                msg += ";0";
            }


            // Uses the same branches as prepareExporte so that each value falls under its heading.
            if (type == 0)
            {
                switch (snumber)
                {
                    case 2:
                        msg += ";" + s1 + "%";
                        msg += ";" + s2 + "%";
                        break;
                    case 3:
                        msg += ";" + s1 + "%";
                        msg += ";" + s2 + "%";
                        msg += ";" + s3 + "%";
                        break;
                    case 4:
                        msg += ";" + s1 + "%";
                        msg += ";" + s2 + "%";
                        msg += ";" + s3 + "%";
                        msg += ";" + s4 + "%";
                        break;
                    case 5:
                        msg += ";" + s1 + "%";
                        msg += ";" + s2 + "%";
                        msg += ";" + s3 + "%";
                        msg += ";" + s4 + "%";
                        msg += ";" + s5 + "%";
                        break;
                }
            }
            else
            {
                // One percentage column per non-empty answer label, in slot order.
                if (answer1 != "")
                    msg += ";" + s1 + "%";
                if (answer2 != "")
                    msg += ";" + s2 + "%";
                if (answer3 != "")
                    msg += ";" + s3 + "%";
                if (answer4 != "")
                    msg += ";" + s4 + "%";
                if (answer5 != "")
                    msg += ";" + s5 + "%";
                if (answer6 != "")
                    msg += ";" + s6 + "%";
                if (answer7 != "")
                    msg += ";" + s7 + "%";
                if (answer8 != "")
                    msg += ";" + s8 + "%";
                if (answer9 != "")
                    msg += ";" + s9 + "%";
                if (answer10 != "")
                    msg += ";" + s10 + "%";
            }

            msg += "\r\n";
            return msg;
        }


        /// <summary>
        /// Copies only the serialized fields; stats, total, traduc5 and traduc6 stay at their
        /// defaults, so the copy has no statistics until new ones are attached.
        /// </summary>
        public TVIssue copie()
        {
            TVIssue t = new TVIssue();
            t.id = id;
            t.type = type;
            t.snumber = snumber;
            t.flagAnswer = flagAnswer;
            t.name = name;
            t.answer1 = answer1;
            t.answer2 = answer2;
            t.answer3 = answer3;
            t.answer4 = answer4;
            t.answer5 = answer5;
            t.answer6 = answer6;
            t.answer7 = answer7;
            t.answer8 = answer8;
            t.answer9 = answer9;
            t.answer10 = answer10;
            return t;
        }
    }
}

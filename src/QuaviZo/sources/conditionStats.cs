/*
 * Packs a set of statistics filter settings into one serialized string, Param, and derives a date
 * range from them. Param holds entries "key,value" joined by 'ù', with keys in ascending order.
 * faitArgument builds Param from the ignored fields, and metArgument reads them back.
 * putConditions then turns type, type1, type2, maDate and maDate1 into the range startDate to
 * endDate, with endDate exclusive, and a day count in nbreJour. Callers must run metArgument
 * before putConditions after a load, because only Param is saved.
 */
using System;
using System.Windows;
using System.Xml.Serialization;

namespace QuaviZo.sources
{
    //===============================================
    [System.Reflection.Obfuscation(Exclude = true)]
    public class conditionStats
    {
        /// <summary>
        /// The only field XmlSerializer saves; every field marked XmlIgnore below is rebuilt from
        /// it by metArgument.
        /// </summary>
        public string Param = "";

        [XmlIgnore]
        public int type = 0;
        [XmlIgnore]
        public int type1 = 0;
        [XmlIgnore]
        public int type2 = 0;
        [XmlIgnore]
        public int type3 = 0;
        [XmlIgnore]
        public int nbreJour = 0;
        [XmlIgnore]
        public int includeSubvel = 0;
        [XmlIgnore]
        public DateTime maDate;
        [XmlIgnore]
        public DateTime maDate1;
        [XmlIgnore]
        public DateTime startDate;
        [XmlIgnore]
        public DateTime endDate;

        /// <summary>
        /// Resets the settings to zero and the year-1900 sentinel, then fills each one from its key
        /// in Param. Keys 1 and 2 hold type and type1, 3 and 4 hold maDate and maDate1, 5 holds
        /// type2, 6 holds includeSubvel and 7 holds type3. A missing key or an unparsable value
        /// leaves the reset value in place. nbreJour is not touched.
        /// </summary>
        public void metArgument()
        {
            type = 0;
            type1 = 0;
            type2 = 0;
            type3 = 0;
            includeSubvel = 0;
            maDate = new DateTime(1900, 1, 1);
            maDate1 = new DateTime(1900, 1, 1);

            if (Param != null && Param != "")
            {
                string s1 = this.getArgument(Param, 1);
                if (s1 != "") try { type = Int32.Parse(s1); }
                    catch { };

                s1 = this.getArgument(Param, 2);
                if (s1 != "") try { type1 = Int32.Parse(s1); }
                    catch { };

                s1 = this.getArgument(Param, 3);
                if (s1 != "")
                    try
                    {
                        // Dates use the fixed "yyyy-MM-dd" pattern, the same one faitArgument
                        // writes, so they round-trip.
                        System.Globalization.CultureInfo cultureinfo = new System.Globalization.CultureInfo("fr-FR");
                        maDate = DateTime.ParseExact(s1, "yyyy-MM-dd", cultureinfo);
                    }
                    catch { };

                s1 = this.getArgument(Param, 4);
                if (s1 != "")
                    try
                    {
                        System.Globalization.CultureInfo cultureinfo = new System.Globalization.CultureInfo("fr-FR");
                        maDate1 = DateTime.ParseExact(s1, "yyyy-MM-dd", cultureinfo);
                    }
                    catch { };

                s1 = this.getArgument(Param, 5);
                if (s1 != "") try { type2 = Int32.Parse(s1); }
                    catch { };

                s1 = this.getArgument(Param, 6);
                if (s1 != "") try { includeSubvel = Int32.Parse(s1); }
                    catch { };

                s1 = this.getArgument(Param, 7);
                if (s1 != "") try { type3 = Int32.Parse(s1); }
                    catch { };
            }
        }

        /// <summary>
        /// Returns the value stored under key num, or "" when it is absent. It walks entries left
        /// to right and stops as soon as it meets a larger key, so keys must be ascending. A
        /// non-numeric key throws and is caught, also giving "". Example with "1,2ù2,0ù5,3" and num
        /// 5: keys 1 and 2 are skipped, key 5 matches at the comma at index 9, and no 'ù' follows,
        /// so the rest, "3", is returned.
        /// </summary>
        public string getArgument(string source, int num)
        {
            int i = -1;
            int j = -1;
            int k = -1;

            try
            {
                if (source == null || source == "") return "";
                while (true)
                {
                    j = source.IndexOf(',', i + 1);
                    if (j == -1) return "";

                    string stype = source.Substring(i + 1, j - i - 1);
                    k = Int32.Parse(stype);
                    // Keys are ascending, so a larger key means num cannot appear later.
                    if (k > num) return "";

                    if (k == num)
                    {
                        i = source.IndexOf('ù', j + 1);
                        if (i == -1)
                        {
                            return source.Substring(j + 1);
                        }
                        return source.Substring(j + 1, i - j - 1);
                    }
                    // Moves i to the separator before the next entry; without one the list is
                    // exhausted.
                    i = source.IndexOf('ù', j + 1);
                    if (i == -1)
                    {
                        return "";
                    }
                }
            }
            catch { }
            return "";
        }
        /// <summary>
        /// Rebuilds Param from the fields in ascending key order, 1 through 7, which getArgument
        /// needs. Zero values and sentinel dates are skipped, and metArgument restores them as zero
        /// and the sentinel.
        /// </summary>
        public void faitArgument()
        {
            string s = "";
            Param = "";
            if (type != 0) Param = addArgument(Param, 1, type.ToString());
            if (type1 != 0) Param = addArgument(Param, 2, type1.ToString());
            DateTime dt = new DateTime(1900, 1, 1);
            if (maDate != dt)
            {
                System.Globalization.CultureInfo cultureinfo = new System.Globalization.CultureInfo("fr-FR");
                s = maDate.ToString("yyyy-MM-dd", cultureinfo);
                Param = addArgument(Param, 3, s);
            }
            if (maDate1 != dt)
            {
                System.Globalization.CultureInfo cultureinfo = new System.Globalization.CultureInfo("fr-FR");
                s = maDate1.ToString("yyyy-MM-dd", cultureinfo);
                Param = addArgument(Param, 4, s);
            }
            if (type2 != 0) Param = addArgument(Param, 5, type2.ToString());
            if (includeSubvel != 0) Param = addArgument(Param, 6, includeSubvel.ToString());
            if (type3 != 0) Param = addArgument(Param, 7, type3.ToString());
        }

        /// <summary>
        /// Appends "num,arg" to source, with a 'ù' separator when source is not empty; an empty arg
        /// leaves source unchanged. Example: addArgument("1,2", 2, "0") gives "1,2ù2,0". The caller
        /// must add keys in ascending order.
        /// </summary>
        public string addArgument(string source, int num, string arg)
        {
            if (source == null) source = "";
            if (arg == null || arg == "") return source;
            else
                if (source == "") return source + num.ToString() + "," + arg;
            else return source + "ù" + num.ToString() + "," + arg;
        }

        /// <summary>
        /// Returns midnight of the most recent day, on or before dt, that falls on the chosen start
        /// day. Values 0 to 6 of debut mean Monday through Sunday, and any other value keeps
        /// Monday.
        /// </summary>
        public DateTime getDateDebutSemaine(DateTime dt, int debut)
        {
            DayOfWeek dow1 = DayOfWeek.Monday;
            switch (debut)
            {
                case 0:
                    dow1 = DayOfWeek.Monday;
                    break;
                case 1:
                    dow1 = DayOfWeek.Tuesday;
                    break;
                case 2:
                    dow1 = DayOfWeek.Wednesday;
                    break;
                case 3:
                    dow1 = DayOfWeek.Thursday;
                    break;
                case 4:
                    dow1 = DayOfWeek.Friday;
                    break;
                case 5:
                    dow1 = DayOfWeek.Saturday;
                    break;
                case 6:
                    dow1 = DayOfWeek.Sunday;
                    break;
            }

            // DayOfWeek runs from Sunday 0 to Saturday 6, so the difference is wrapped into 0 to
            // 6. For a Wednesday (3) with a Monday start (1), delta is 2 and the result is two
            // days back. For a Sunday (0), delta is -1 and becomes 6.
            int delta = dt.DayOfWeek - dow1;
            if (delta < 0)
            {
                delta += 7;
            }

            return dt.AddDays(-1 * delta).Date;
        }

        /// <summary>
        /// Always uses a Monday-start week, whatever type2 holds, and returns midnight of that
        /// week's Sunday, six days after its Monday.
        /// </summary>
        public DateTime getDateFinSemaine(DateTime dt)
        {
            System.DayOfWeek debut = System.DayOfWeek.Monday;
            int delta = dt.DayOfWeek - debut;
            if (delta < 0)
            {
                delta += 7;
            }
            dt = dt.AddDays(-1 * delta).Date;
            return dt.AddDays(6).Date;
        }

        public DateTime getDateDebutMois(DateTime dt)
        {
            return new DateTime(dt.Year, dt.Month, 1);
        }
        /// <summary>
        /// Returns the first day of the following month, which serves as the exclusive end used by
        /// putConditions.
        /// </summary>
        public DateTime getDateFinMois(DateTime dt)
        {
            DateTime dt1 = new DateTime(dt.Year, dt.Month, 1);
            return dt1.AddMonths(1);
        }

        /// <summary>
        /// Picks the range from type. 1 gives a single day: today, yesterday or maDate, chosen by
        /// type1. 2 gives a week starting on day type2: the current week, the previous one or the
        /// week holding maDate. 3 gives a month: the current one or that of maDate. 4 runs from
        /// maDate's month to the end of maDate1's month. Any other combination leaves startDate and
        /// endDate as they were.
        /// </summary>
        public void putConditions()
        {
            DateTime dt = DateTime.Now;
            switch (type)
            {
                case 1:
                    switch (type1)
                    {
                        case 0:
                            startDate = new DateTime(dt.Year, dt.Month, dt.Day);
                            endDate = startDate.AddDays(1);
                            break;
                        case 1:
                            startDate = new DateTime(dt.Year, dt.Month, dt.Day);
                            startDate = startDate.AddDays(-1);
                            endDate = startDate.AddDays(1);
                            break;
                        case 2:
                            startDate = maDate;
                            endDate = startDate.AddDays(1);
                            break;
                    }
                    break;

                case 2:
                    switch (type1)
                    {
                        case 0:
                            startDate = getDateDebutSemaine(dt, type2);
                            endDate = startDate.AddDays(7);
                            break;
                        case 1:
                            dt = dt.AddDays(-7);
                            startDate = getDateDebutSemaine(dt, type2);
                            endDate = startDate.AddDays(7);
                            break;
                        case 2:
                            startDate = getDateDebutSemaine(maDate, type2);
                            endDate = startDate.AddDays(7);
                            break;
                    }
                    break;

                case 3:
                    switch (type1)
                    {
                        case 0:
                            startDate = getDateDebutMois(dt);
                            endDate = getDateFinMois(dt);
                            break;
                        case 1:
                            startDate = getDateDebutMois(maDate);
                            endDate = getDateFinMois(maDate);
                            break;
                    }
                    break;

                // Spans whole months: from the first of maDate's month up to the first of the
                // month after maDate1.
                case 4:
                    startDate = getDateDebutMois(maDate);
                    endDate = getDateFinMois(maDate1);
                    break;
            }

            // Counts whole days in the range: 1 for a day, 7 for a week, and the month length,
            // such as 30, for a month.
            TimeSpan span = endDate.Subtract(startDate);
            nbreJour = (int)span.TotalDays;
        }
    };
}

using System;
using System.Globalization;
using System.Xml.Serialization;

namespace QuaviZo.sources
{
    /// <summary>
    /// One row of table Licences: compteur, level (the schedule level holding the licence), name
    /// (the licence code), Param1 to Param3. The XmlIgnore fields are packed into Param1 by
    /// faitArgument and read back by putArgument; Param2 and Param3 are the callers' own.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class TVTLicenceItem : basicParametersClass
    {
        const string DATE_FORMAT = "yyyy-MM-dd HH:mm:ss";

        public int compteur = 0;
        public int level = 0;
        public string name = "";
        public string Param1 = "";
        public string Param2 = "";
        public string Param3 = "";

        // packed into Param1, slot numbers in brackets
        [XmlIgnore] public int type = 0; // 1
        [XmlIgnore] public string types = ""; // 2, product name
        [XmlIgnore] public int licId = 0; // 3
        [XmlIgnore] public DateTime dtStart = new DateTime(); // 4
        [XmlIgnore] public DateTime dtEnd = new DateTime(); // 5
        [XmlIgnore] public int nbreDiffs = 0; // 6

        public TVTLicenceItem()
        {
        }

        static DateTime litDate(string s)
        {
            DateTime dt;
            if (DateTime.TryParseExact(s, DATE_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt)) return dt;
            return new DateTime();
        }

        /// <summary>
        /// Resets the packed fields, then reads them from Param1.
        /// </summary>
        public void putArgument()
        {
            int.TryParse(getArgument(Param1, 1), out type);
            types = getArgument(Param1, 2);
            int.TryParse(getArgument(Param1, 3), out licId);
            dtStart = litDate(getArgument(Param1, 4));
            dtEnd = litDate(getArgument(Param1, 5));
            int.TryParse(getArgument(Param1, 6), out nbreDiffs);
        }

        /// <summary>
        /// Rebuilds Param1 from the packed fields; zero, empty and unset values are left out.
        /// </summary>
        public void faitArgument()
        {
            string p = "";
            if (type != 0) p = addArgument(p, 1, type.ToString());
            p = addArgument(p, 2, types);
            if (licId != 0) p = addArgument(p, 3, licId.ToString());
            if (dtStart != new DateTime()) p = addArgument(p, 4, dtStart.ToString(DATE_FORMAT, CultureInfo.InvariantCulture));
            if (dtEnd != new DateTime()) p = addArgument(p, 5, dtEnd.ToString(DATE_FORMAT, CultureInfo.InvariantCulture));
            if (nbreDiffs != 0) p = addArgument(p, 6, nbreDiffs.ToString());
            Param1 = p;
        }
    }
}

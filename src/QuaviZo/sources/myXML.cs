using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace QuaviZo.sources
{
    /// <summary>
    /// A database document: a table of fields, each holding its records, stored as XML under the
    /// medias' misc\Databases folder. specialTypeParameter holds ";"-separated "slot,value" pairs
    /// (the layout of the controller's getArgument); metArgument reads the publishing values from
    /// it and faitArgument writes them back, leaving the other slots as they are.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class myXML
    {
        // slots of specialTypeParameter used by metArgument and faitArgument
        const int SLOT_PLAYLISTIDS = 1;
        const int SLOT_OPTYPE = 2;
        const int SLOT_STARTDATE = 6;
        const int SLOT_ENDDATE = 7;
        const int SLOT_PUBLISHEDDATE = 8;

        public List<myField> fields = new List<myField>();
        public int specialType = 0;
        public string specialTypeParameter = "";
        public int screenType = 0;
        public int screenWidth = 0;
        public int screenHeight = 0;
        public int previewThumbnailID = 0;
        public int flag1 = 0;
        public int flag2 = 0;
        public string var1 = ""; // number of records
        public string var4 = "";
        public string var5 = "";

        [XmlIgnore] public string error = "";

        // read from specialTypeParameter by metArgument
        [XmlIgnore] public string playListIds = ""; // base64 of "id,name;..."
        [XmlIgnore] public string OPType = ""; // base64
        [XmlIgnore] public string startDate = ""; // yyyy/MM/dd
        [XmlIgnore] public string endDate = ""; // yyyy/MM/dd
        [XmlIgnore] public string publishedDate = "";

        public myXML()
        {
        }

        /// <summary>
        /// True when the "slot,value" entry e is slot num.
        /// </summary>
        static bool estSlot(string e, int num)
        {
            int p = e.IndexOf(',');
            int n;
            return p > 0 && int.TryParse(e.Substring(0, p), out n) && n == num;
        }

        /// <summary>
        /// The value of slot num in a ";"-separated "slot,value" list, or "".
        /// </summary>
        static string litArgument(string source, int num)
        {
            if (string.IsNullOrEmpty(source)) return "";
            foreach (string e in source.Split(';'))
            {
                if (estSlot(e, num)) return e.Substring(e.IndexOf(',') + 1);
            }
            return "";
        }

        /// <summary>
        /// Returns source with slot num set to val: replaced where it is, added at the end where it
        /// is not, removed when val is empty. The other slots keep their place.
        /// </summary>
        public string remplaceArgument(string source, int num, string val)
        {
            List<string> res = new List<string>();
            bool done = false;
            if (!string.IsNullOrEmpty(source))
            {
                foreach (string e in source.Split(';'))
                {
                    if (estSlot(e, num))
                    {
                        if (!done && !string.IsNullOrEmpty(val)) res.Add(num + "," + val);
                        done = true;
                    }
                    else if (e != "")
                    {
                        res.Add(e);
                    }
                }
            }
            if (!done && !string.IsNullOrEmpty(val)) res.Add(num + "," + val);
            return string.Join(";", res);
        }

        public void metArgument()
        {
            playListIds = litArgument(specialTypeParameter, SLOT_PLAYLISTIDS);
            OPType = litArgument(specialTypeParameter, SLOT_OPTYPE);
            startDate = litArgument(specialTypeParameter, SLOT_STARTDATE);
            endDate = litArgument(specialTypeParameter, SLOT_ENDDATE);
            publishedDate = litArgument(specialTypeParameter, SLOT_PUBLISHEDDATE);
        }

        public void faitArgument()
        {
            string s = specialTypeParameter;
            s = remplaceArgument(s, SLOT_PLAYLISTIDS, playListIds);
            s = remplaceArgument(s, SLOT_OPTYPE, OPType);
            s = remplaceArgument(s, SLOT_STARTDATE, startDate);
            s = remplaceArgument(s, SLOT_ENDDATE, endDate);
            s = remplaceArgument(s, SLOT_PUBLISHEDDATE, publishedDate);
            specialTypeParameter = s;
        }

        /// <summary>
        /// A new instance read from the XML text s, or null with the reason in error.
        /// </summary>
        public myXML loadMyXMLFromString(string s)
        {
            error = "";
            try
            {
                XmlSerializer ser = new XmlSerializer(typeof(myXML));
                using (StringReader sr = new StringReader(s.TrimStart('\uFEFF')))
                {
                    return (myXML)ser.Deserialize(sr);
                }
            }
            catch (Exception e)
            {
                error = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
            return null;
        }

        /// <summary>
        /// A new instance read from the file, or null (missing file, bad XML) with the reason in
        /// error.
        /// </summary>
        public myXML loadMyXML(string filename)
        {
            error = "";
            try
            {
                return loadMyXMLFromString(File.ReadAllText(filename));
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            return null;
        }

        /// <summary>
        /// Writes this document to filename as indented UTF-8 XML, replacing the file; a failure
        /// is kept in error. The two flags of the callers' form do not change what is written.
        /// </summary>
        public void saveMyXML(string filename, bool option1, bool option2)
        {
            error = "";
            try
            {
                XmlSerializer xs = new XmlSerializer(typeof(myXML));
                XmlWriterSettings ws = new XmlWriterSettings();
                ws.Indent = true;
                ws.Encoding = new UTF8Encoding(false);
                using (XmlWriter w = XmlWriter.Create(filename, ws))
                {
                    xs.Serialize(w, this);
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }
    }
}

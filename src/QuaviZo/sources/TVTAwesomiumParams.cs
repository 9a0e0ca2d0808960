using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace QuaviZo.sources
{
    /// <summary>
    /// The command envelope of the API and of the web-page media files (.xml): a command code,
    /// command strings and integer values. Same layout as GeneralParams. load and loadFromString
    /// return a new instance, or null with the reason in this instance's error.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class TVTAwesomiumParams
    {
        public int com = 0;
        public string command1 = "";
        public string command2 = "";
        public string command3 = "";
        public string command4 = "";
        public string command5 = "";
        public string command6 = "";
        public string command7 = "";
        public string command8 = "";
        public string command9 = "";
        public int var1 = 0;
        public int var2 = 0;
        public int var3 = 0;
        public int var4 = 0;
        public int var5 = 0;
        public int var6 = 0;
        [XmlIgnore]
        public string error = "";

        public TVTAwesomiumParams()
        {
        }

        /// <summary>
        /// Indented UTF-8 XML of this object, or "" with the reason in error.
        /// </summary>
        public string saveMyXMLToString()
        {
            string ch = "";
            error = "";
            try
            {
                MemoryStream ms = new MemoryStream();
                XmlSerializer xs = new XmlSerializer(GetType());
                XmlTextWriter xmlTextWriter = new XmlTextWriter(ms, new UTF8Encoding(false));
                xmlTextWriter.Formatting = Formatting.Indented;
                xs.Serialize(xmlTextWriter, this);
                xmlTextWriter.Flush();
                ch = Encoding.UTF8.GetString(ms.ToArray());
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            return ch;
        }

        public TVTAwesomiumParams loadFromString(string s)
        {
            error = "";
            try
            {
                XmlSerializer ser = new XmlSerializer(GetType());
                using (StringReader sr = new StringReader(s.TrimStart('\uFEFF')))
                {
                    return (TVTAwesomiumParams)ser.Deserialize(sr);
                }
            }
            catch (Exception e)
            {
                error = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
            return null;
        }

        public TVTAwesomiumParams load(string fname)
        {
            error = "";
            try
            {
                return loadFromString(File.ReadAllText(fname));
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            return null;
        }

        /// <summary>
        /// Writes the XML to fname, replacing it; a failure is kept in error.
        /// </summary>
        public void write(string fname)
        {
            string ch = saveMyXMLToString();
            if (error != "") return;
            try
            {
                File.WriteAllText(fname, ch);
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }
    }
}

/*
 * Keeps a list of icon entries, each with a source, a destination and an id, plus two counters,
 * and saves it to or loads it from XML with XmlSerializer. write and saveMyXMLToString serialize
 * the current XMLTVIconList. load and loadFromString return a new list parsed from a file or a
 * string, or null when parsing fails. The read paths first add the XML declaration and the schema
 * namespaces when the text lacks them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Xml;
using System.Xml.Serialization;

namespace QuaviZo.sources
{
    //===============================================
    [System.Reflection.Obfuscation(Exclude = true)]
    public class XMLTVIcon
    {
        /// <summary>
        /// source, dest and id are written as child elements; any of them missing from the XML
        /// keeps its empty or zero default.
        /// </summary>
        public string source = "";
        public string dest = "";
        public int id = 0;

        /// <summary>
        /// Not serialized, so it is false on every loaded icon and is never saved.
        /// </summary>
        [XmlIgnore]
        public bool done = false;
    };

    //===============================================
    [System.Reflection.Obfuscation(Exclude = true)]
    public class XMLTVIconList
    {
        /// <summary>
        /// Saved and loaded as plain values; nothing here updates them when icons are added or
        /// removed.
        /// </summary>
        public int count = 0;
        public int maxID = 0;

        /// <summary>
        /// Written as an "XMLTVIcons" wrapper element with one "XMLTVIcon" element per entry.
        /// </summary>
        [XmlArray("XMLTVIcons")]
        [XmlArrayItem("XMLTVIcon")]
        public List<XMLTVIcon> icons = new List<XMLTVIcon>();

        public static String UTF8ByteArrayToString(Byte[] characters)
        {
            UTF8Encoding encoding = new UTF8Encoding();

            String constructedString = encoding.GetString(characters, 0, characters.Length);

            return (constructedString);
        }

        static public byte[] StringToUTF8ByteArray(string pXmlString)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            byte[] byteArray = encoding.GetBytes(pXmlString);
            return byteArray;
        }

        /// <summary>
        /// Produces indented UTF-8 XML for this instance through an in-memory writer. Any failure
        /// is printed to the console and an empty string is returned.
        /// </summary>
        public String saveMyXMLToString()
        {
            String ch = "";
            try
            {
                MemoryStream ms = new MemoryStream();
                XmlSerializer xmlSerializer = new XmlSerializer(this.GetType());
                XmlTextWriter xmlTextWriter = new XmlTextWriter(ms, Encoding.UTF8);
                xmlTextWriter.Formatting = System.Xml.Formatting.Indented;
                xmlSerializer.Serialize(xmlTextWriter, this);
                ms = (MemoryStream)xmlTextWriter.BaseStream;
                ch = UTF8ByteArrayToString(ms.ToArray());
            }
            catch (Exception e)
            {
                Console.WriteLine("error:" + e.Message.ToString());
            }
            return ch;
        }

        /// <summary>
        /// Serializes any object to text first, and opens the file only after that succeeds.
        /// File.CreateText replaces an existing file's contents, and errors from either step are
        /// printed, not thrown.
        /// </summary>
        static public void SerializeObject(object pObject, String filename)
        {
            String ch = "";
            try
            {
                MemoryStream ms = new MemoryStream();
                XmlSerializer xmlSerializer = new XmlSerializer(pObject.GetType());
                XmlTextWriter xmlTextWriter = new XmlTextWriter(ms, Encoding.UTF8);
                xmlTextWriter.Formatting = System.Xml.Formatting.Indented;
                xmlSerializer.Serialize(xmlTextWriter, pObject);
                ms = (MemoryStream)xmlTextWriter.BaseStream;
                ch = UTF8ByteArrayToString(ms.ToArray());
            }
            catch (Exception e)
            {
                Console.WriteLine("error:" + e.Message.ToString());
                return;
            }

            try
            {
                StreamWriter file = System.IO.File.CreateText(filename);
                file.Write(ch);
                file.Close();
                file.Dispose();
            }
            catch (Exception e)
            {
                Console.WriteLine("error:" + e.Message.ToString());
            }
        }

        /// <summary>
        /// Returns a new XMLTVIconList parsed from text; the instance it is called on is not
        /// changed. Null input or XML that does not deserialize gives null.
        /// </summary>
        public XMLTVIconList loadFromString(string s)
        {
            XMLTVIconList TVTIcons = null;

            try
            {
                int i = s.IndexOf("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", StringComparison.OrdinalIgnoreCase);
                // The rewrite matches only a bare "<XMLTVIconList>" tag, and happens only when the
                // xsi namespace declaration is missing.
                if (i == -1)
                    s = s.Replace("<XMLTVIconList>", "<?xml version=\"1.0\" encoding=\"utf-8\"?><XMLTVIconList xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">");

                TVTIcons = new XMLTVIconList();

                XmlSerializer myXmlSerializer = new XmlSerializer(this.GetType());
                MemoryStream myMemoryStream = new MemoryStream(StringToUTF8ByteArray(s));
                TVTIcons = (XMLTVIconList)myXmlSerializer.Deserialize(myMemoryStream);
            }
            catch (Exception g)
            {
                TVTIcons = null;
                String strError = "in EcranCommandParams load: " + g.Message.ToString(); ;
            }

            return TVTIcons;
        }

        /// <summary>
        /// Reads the whole file at path, then follows the same steps as loadFromString. A missing
        /// file and bad XML both give null.
        /// </summary>
        public XMLTVIconList load(string path)
        {
            XMLTVIconList TVTIcons = null;

            try
            {
                StreamReader file = new StreamReader(path);
                string s = file.ReadToEnd();
                file.Close();
                file.Dispose();

                int i = s.IndexOf("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", StringComparison.OrdinalIgnoreCase);
                if (i == -1)
                    s = s.Replace("<XMLTVIconList>", "<?xml version=\"1.0\" encoding=\"utf-8\"?><XMLTVIconList xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">");

                TVTIcons = new XMLTVIconList();

                XmlSerializer myXmlSerializer = new XmlSerializer(this.GetType());
                MemoryStream myMemoryStream = new MemoryStream(StringToUTF8ByteArray(s));
                TVTIcons = (XMLTVIconList)myXmlSerializer.Deserialize(myMemoryStream);
            }
            catch (Exception g)
            {
                TVTIcons = null;
                String strError = "in EcranCommandParams load: " + g.Message.ToString(); ;
            }

            return TVTIcons;
        }

        /// <summary>
        /// Saves this list to fname through SerializeObject. Errors are printed there and do not
        /// reach the caller.
        /// </summary>
        public void write(String fname)
        {
            try
            {
                SerializeObject(this, fname);
            }
            catch (Exception e)
            {
                String strError = "error in EcranCommandParams write: " + e.Message.ToString();
            }
        }
    };}

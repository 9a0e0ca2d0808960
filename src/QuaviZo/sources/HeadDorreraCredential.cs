/*
 * Stores a list of cloud, user and password entries as XML text or an XML file and reads them back
 * with XmlSerializer. write and saveMyXMLToString serialize the current HeadDorreraCredentials.
 * load and loadFromString return a fresh instance parsed from a file or a string, or null on
 * failure. Both read paths add the XML declaration and the standard schema namespaces when the
 * text lacks them, then deserialize. No exception escapes these read and write methods: writers
 * print the error to the console and readers return null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;

namespace QuaviZo.sources
{
    //===============================================
    [System.Reflection.Obfuscation(Exclude = true)]
    public class DorreraCredential
    {
        /// <summary>
        /// Each field becomes a child element of the same name; a field missing from the XML keeps
        /// its empty-string default, because XmlSerializer only sets the elements it finds.
        /// </summary>
        public string cloud = "";
        public string user = "";
        public string password = "";
    };

    //===============================================
    [System.Reflection.Obfuscation(Exclude = true)]
    public class HeadDorreraCredentials
    {
        /// <summary>
        /// Written as a "DorreraCredentials" wrapper holding one "DorreraCredential" element per
        /// entry.
        /// </summary>
        [XmlArray("DorreraCredentials")]
        [XmlArrayItem("DorreraCredential")]
        public List<DorreraCredential> credentials = new List<DorreraCredential>();

        /// <summary>
        /// Decodes the whole array as UTF-8, turning the serializer's byte output back into a
        /// string.
        /// </summary>
        public static String UTF8ByteArrayToString(Byte[] characters)
        {
            UTF8Encoding encoding = new UTF8Encoding();

            String constructedString = encoding.GetString(characters, 0, characters.Length);

            return (constructedString);
        }

        /// <summary>
        /// Encodes text as UTF-8 so the load methods can give XmlSerializer a byte stream instead
        /// of a string.
        /// </summary>
        static public byte[] StringToUTF8ByteArray(string pXmlString)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            byte[] byteArray = encoding.GetBytes(pXmlString);
            return byteArray;
        }

        /// <summary>
        /// Serializes this instance to indented UTF-8 XML held in memory and returns it as a
        /// string. On any failure it prints the message to the console and returns the empty string
        /// it started with.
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
                // The writer's BaseStream is the MemoryStream it was built on, so ToArray returns
                // every byte the serializer wrote.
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
        /// Uses the same in-memory serialization as saveMyXMLToString, for any object, then writes
        /// the resulting text to filename. pObject.GetType() runs inside the try, so a null object
        /// is caught and printed like any other error.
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

            // Reached only when serialization succeeded, so a failed serialization leaves an
            // existing file untouched. File.CreateText replaces the contents of a file that
            // already exists.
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
        /// Builds a new HeadDorreraCredentials from XML text and returns it, leaving the instance
        /// it is called on unchanged. Returns null for null input or for text that does not
        /// deserialize.
        /// </summary>
        public HeadDorreraCredentials loadFromString(string s)
        {
            HeadDorreraCredentials headerDorreraCredential = null;

            try
            {
                // Adds the xsi and xsd namespace declarations only when the text lacks them and
                // has an attribute-free "<HeadDorreraCredentials>" root.
                int i = s.IndexOf("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", StringComparison.OrdinalIgnoreCase);
                // Only a bare "<HeadDorreraCredentials>" tag is rewritten, so text lacking the xsi
                // namespace but with other attributes on its root passes through unchanged.
                if (i == -1)
                    s = s.Replace("<HeadDorreraCredentials>", "<?xml version=\"1.0\" encoding=\"utf-8\"?><HeadDorreraCredentials xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">");

                headerDorreraCredential = new HeadDorreraCredentials();

                XmlSerializer myXmlSerializer = new XmlSerializer(this.GetType());
                MemoryStream myMemoryStream = new MemoryStream(StringToUTF8ByteArray(s));
                headerDorreraCredential = (HeadDorreraCredentials)myXmlSerializer.Deserialize(myMemoryStream);
            }
            catch (Exception g)
            {
                String strError = "in EcranCommandParams load: " + g.Message.ToString(); ;
                headerDorreraCredential = null;
            }

            return headerDorreraCredential;
        }

        /// <summary>
        /// Reads the whole file at path and then parses it exactly as loadFromString does. A
        /// missing or unreadable file gives null, just as bad XML does.
        /// </summary>
        public HeadDorreraCredentials load(string path)
        {
            HeadDorreraCredentials headerDorreraCredential = null;

            try
            {
                StreamReader file = new StreamReader(path);
                string s = file.ReadToEnd();
                file.Close();
                file.Dispose();

                int i = s.IndexOf("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", StringComparison.OrdinalIgnoreCase);
                if (i == -1)
                    s = s.Replace("<HeadDorreraCredentials>", "<?xml version=\"1.0\" encoding=\"utf-8\"?><HeadDorreraCredentials xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">");

                headerDorreraCredential = new HeadDorreraCredentials();

                XmlSerializer myXmlSerializer = new XmlSerializer(this.GetType());
                MemoryStream myMemoryStream = new MemoryStream(StringToUTF8ByteArray(s));
                headerDorreraCredential = (HeadDorreraCredentials)myXmlSerializer.Deserialize(myMemoryStream);
            }
            catch (Exception g)
            {
                String strError = "in EcranCommandParams load: " + g.Message.ToString(); ;
                headerDorreraCredential = null;
            }

            return headerDorreraCredential;
        }

        /// <summary>
        /// Writes this instance to fname through SerializeObject, which catches and prints its own
        /// errors. A failure therefore shows only on the console, and the file is not replaced when
        /// serialization fails.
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
    };
}

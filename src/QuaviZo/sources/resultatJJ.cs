/*
 * resultatJJ and resultatJJ2 both carry licence text, status, message, expiration, count, client
 * number and a list of resultLicence entries; resultatJJ2 adds a clientRetour member. Each saves
 * itself as indented UTF-8 XML text (saveMyXMLToString) or as a file (write, through its static
 * SerializeObject). Each reads back from text (loadFromString) or from a file (load) through
 * XmlSerializer, after inserting namespace declarations into a bare root tag. The two classes
 * share no state. The load methods build and return a new instance instead of filling the one they
 * are called on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace QuaviZo.sources
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public class resultatJJ
    {
        /// <summary>
        /// Public fields with defaults, so a freshly built or partially parsed record holds empty
        /// strings and zeros rather than nulls.
        /// </summary>
        public string licence = "";
        public string statut = "";
        public string message = "";
        public string expiration = "";
        public int nb_licences = 0;
        public int client = 0;
        /// <summary>
        /// Serialized as a nested element with one child per resultLicence. It is initialized
        /// empty, so a new record saves with an empty list.
        /// </summary>
        public List<resultLicence> lics = new List<resultLicence>();

        /// <summary> 
        /// UTF8BYTE - STRING
        /// </summary> 
        public static string UTF8ByteArrayToString(byte[] characters)
        {

            // Invalid UTF-8 sequences become replacement characters instead of throwing. A null
            // array throws at characters.Length.
            UTF8Encoding encoding = new UTF8Encoding();
            string constructedString = encoding.GetString(characters, 0, characters.Length);
            return (constructedString);
        }

        /// <summary> 
        /// STRING - UTF8BYTE
        /// </summary> 
        public static Byte[] StringToUTF8ByteArray(String pXmlString)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            Byte[] byteArray = encoding.GetBytes(pXmlString);
            return byteArray;
        }


        /// <summary> 
        /// To Serialize to a XML String 
        /// </summary>
        public string saveMyXMLToString()
        {
            // Returned as "" if serialization throws.
            string xs = "";
            try
            {
                MemoryStream memoryStream = new MemoryStream();

                XmlSerializer xs2 = new XmlSerializer(this.GetType());
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, System.Text.Encoding.UTF8);

                xmlTextWriter.Formatting = Formatting.Indented;
                xs2.Serialize(xmlTextWriter, this);

                // BaseStream is the MemoryStream given to the writer, so its bytes are the
                // serialized document.
                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;

                xs = UTF8ByteArrayToString(memoryStream.ToArray());
            }
            catch (Exception ex)
            {
                Console.WriteLine("error:" + ex.Message.ToString());
            }
            return xs;
        }
        /// <summary> 
        /// To Serialize to a XML file 
        /// </summary> 
        public static void SerializeObject(Object pObject, String filename)
        {
            // A serialization failure prints the error and returns before the file is touched.
            // Only a successful result is written, overwriting any existing file.
            string xs = "";
            try
            {
                MemoryStream memoryStream = new MemoryStream();
                XmlSerializer xs2 = new XmlSerializer(pObject.GetType());
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, System.Text.Encoding.UTF8);

                xmlTextWriter.Formatting = Formatting.Indented;
                xs2.Serialize(xmlTextWriter, pObject);

                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;

                xs = UTF8ByteArrayToString(memoryStream.ToArray());
            }

            catch (Exception ex)
            {
                Console.WriteLine("error:" + ex.Message.ToString());
                return;
            }

            try
            {
                StreamWriter ficXML;
                ficXML = File.CreateText(filename);
                ficXML.Write(xs);
                ficXML.Close();
                ficXML.Dispose();
            }
            catch (Exception ex)
            {
                Console.WriteLine("error:" + ex.Message.ToString());
            }
        }


        public resultatJJ loadFromString(string s)
        {
            resultatJJ obj = null;
            try
            {
                // If a case-insensitive search finds no XML Schema instance namespace declaration,
                // the fix-up below runs.
                int i = s.IndexOf("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", StringComparison.OrdinalIgnoreCase);
                if (i == -1)
                {
                    // Every bare <resultatJJ> tag becomes an XML declaration followed by the root
                    // tag declaring the xsi and xsd prefixes. Example:
                    // "<resultatJJ><statut>ok</statut></resultatJJ>" becomes the declaration plus
                    // "<resultatJJ xmlns:xsi=... xmlns:xsd=...><statut>ok</statut></resultatJJ>".
                    // A root tag that already has attributes does not match.
                    s = s.Replace(@"<resultatJJ>",
               @"<?xml version=""1.0"" encoding=""utf-8""?>" +
               @"<resultatJJ xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"">");

                }

                // Création d'une sérialisation XML définissant le type de l'objet à lire 
                obj = new resultatJJ();
                // On success, the default instance built above is replaced by the parsed record.
                // On any failure, the catch below resets obj to null.
                XmlSerializer xs = new XmlSerializer(this.GetType());
                MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(s));
                obj = (resultatJJ)xs.Deserialize(memoryStream);

            }
            catch (Exception ex)
            {
                string mes = "in EcranCommandParams load: " + ex.Message.ToString();
                obj = null;
            }
            return obj;
        }
        /// <summary>
        /// Unlike loadFromString, the catch here keeps obj. An unreadable file returns null, but
        /// text that fails to parse returns the default instance built before Deserialize.
        /// </summary>
        public resultatJJ load(string path)
        {
            resultatJJ obj = null;
            try
            {
                StreamReader ficXML;
                // StreamReader honours a byte-order mark if one is present and otherwise reads
                // UTF-8, which matches the utf-8 declaration that the fix-up inserts.
                ficXML = new StreamReader(path);
                string s = ficXML.ReadToEnd();
                ficXML.Close();
                ficXML.Dispose();

                int i = s.IndexOf("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", StringComparison.OrdinalIgnoreCase);
                if (i == -1)
                {
                    s = s.Replace(@"<resultatJJ>",
               @"<?xml version=""1.0"" encoding=""utf-8""?>" +
               @"<resultatJJ xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"">");

                }

                // Création d'une sérialisation XML définissant le type de l'objet à lire 
                obj = new resultatJJ();

                XmlSerializer xs = new XmlSerializer(this.GetType());
                MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(s));
                obj = (resultatJJ)xs.Deserialize(memoryStream);

            }
            catch (Exception ex)
            {
                string mes = "in EcranCommandParams load: " + ex.Message.ToString();
            }
            return obj;
        }

        /// <summary>
        /// Writes this record to fname. Errors appear only on the console, from inside
        /// SerializeObject.
        /// </summary>
        public void write(string fname)
        {
            try
            {
                SerializeObject(this, fname);
            }
            catch (Exception ex)
            {
                string mes = "error in EcranCommandParams write: " + ex.Message.ToString();
            }
        }

    }

    /// <summary>
    /// resultatJJ2
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class resultatJJ2
    {
        /// <summary>
        /// Same defaults as resultatJJ, so a fresh or partially parsed record holds empty strings
        /// and zeros.
        /// </summary>
        public string licence = "";
        public string statut = "";
        public string message = "";
        public string expiration = "";
        public int nb_licences = 0;
        public int client = 0;
        /// <summary>
        /// Starts null. XmlSerializer omits a null member when saving, and the member stays null
        /// after loading text that lacks the element.
        /// </summary>
        public ClientFinal1 clientRetour = null;
        public List<resultLicence> lics = new List<resultLicence>();

        /// <summary> 
        /// UTF8BYTE - STRING
        /// </summary> 
        public static string UTF8ByteArrayToString(byte[] characters)
        {

            UTF8Encoding encoding = new UTF8Encoding();
            string constructedString = encoding.GetString(characters, 0, characters.Length);
            return (constructedString);
        }

        /// <summary> 
        /// STRING - UTF8BYTE
        /// </summary> 
        public static Byte[] StringToUTF8ByteArray(String pXmlString)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            Byte[] byteArray = encoding.GetBytes(pXmlString);
            // A null string throws ArgumentNullException.
            return byteArray;
        }


        /// <summary> 
        /// To Serialize to a XML String 
        /// </summary>
        public string saveMyXMLToString()
        {
            // Returned as "" if serialization throws.
            string xs = "";
            try
            {
                MemoryStream memoryStream = new MemoryStream();

                XmlSerializer xs2 = new XmlSerializer(this.GetType());
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, System.Text.Encoding.UTF8);

                xmlTextWriter.Formatting = Formatting.Indented;
                xs2.Serialize(xmlTextWriter, this);

                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;

                xs = UTF8ByteArrayToString(memoryStream.ToArray());
            }
            catch (Exception ex)
            {
                Console.WriteLine("error:" + ex.Message.ToString());
            }
            return xs;
        }
        /// <summary> 
        /// To Serialize to a XML file 
        /// </summary> 
        public static void SerializeObject(Object pObject, String filename)
        {
            string xs = "";
            try
            {
                MemoryStream memoryStream = new MemoryStream();
                XmlSerializer xs2 = new XmlSerializer(pObject.GetType());
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, System.Text.Encoding.UTF8);

                xmlTextWriter.Formatting = Formatting.Indented;
                xs2.Serialize(xmlTextWriter, pObject);

                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;

                xs = UTF8ByteArrayToString(memoryStream.ToArray());
            }

            catch (Exception ex)
            {
                // Returns before the file step, so a failed serialization leaves any existing file
                // as it was.
                Console.WriteLine("error:" + ex.Message.ToString());
                return;
            }

            try
            {
                StreamWriter ficXML;
                ficXML = File.CreateText(filename);
                ficXML.Write(xs);
                ficXML.Close();
                ficXML.Dispose();
            }
            catch (Exception ex)
            {
                Console.WriteLine("error:" + ex.Message.ToString());
            }
        }


        public resultatJJ2 loadFromString(string s)
        {
            resultatJJ2 obj = null;
            try
            {
                int i = s.IndexOf("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", StringComparison.OrdinalIgnoreCase);
                // Same namespace fix-up as resultatJJ, but it matches only the bare <resultatJJ2>
                // root tag; a <resultatJJ> tag is not rewritten here.
                if (i == -1)
                {
                    s = s.Replace(@"<resultatJJ2>",
               @"<?xml version=""1.0"" encoding=""utf-8""?>" +
               @"<resultatJJ2 xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"">");

                }

                // Création d'une sérialisation XML définissant le type de l'objet à lire 
                obj = new resultatJJ2();
                // The catch does not reset obj here. A null s returns null because IndexOf throws
                // first, but a parse failure returns the default resultatJJ2 created above.
                XmlSerializer xs = new XmlSerializer(this.GetType());
                MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(s));
                obj = (resultatJJ2)xs.Deserialize(memoryStream);

            }
            catch (Exception ex)
            {
                string mes = "in EcranCommandParams load: " + ex.Message.ToString();
            }
            return obj;
        }
        /// <summary>
        /// As in loadFromString, an unreadable file returns null, while content that fails to parse
        /// returns the default instance.
        /// </summary>
        public resultatJJ2 load(string path)
        {
            resultatJJ2 obj = null;
            try
            {
                StreamReader ficXML;
                ficXML = new StreamReader(path);
                string s = ficXML.ReadToEnd();
                ficXML.Close();
                ficXML.Dispose();

                int i = s.IndexOf("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", StringComparison.OrdinalIgnoreCase);
                if (i == -1)
                {
                    s = s.Replace(@"<resultatJJ2>",
               @"<?xml version=""1.0"" encoding=""utf-8""?>" +
               @"<resultatJJ2 xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"">");

                }

                // Création d'une sérialisation XML définissant le type de l'objet à lire 
                obj = new resultatJJ2();

                XmlSerializer xs = new XmlSerializer(this.GetType());
                MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(s));
                obj = (resultatJJ2)xs.Deserialize(memoryStream);

            }
            catch (Exception ex)
            {
                string mes = "in EcranCommandParams load: " + ex.Message.ToString();
            }
            return obj;
        }

        /// <summary>
        /// Writes this record to fname through SerializeObject, which prints its own errors.
        /// </summary>
        public void write(string fname)
        {
            try
            {
                SerializeObject(this, fname);
            }
            catch (Exception ex)
            {
                string mes = "error in EcranCommandParams write: " + ex.Message.ToString();
            }
        }

    }
}

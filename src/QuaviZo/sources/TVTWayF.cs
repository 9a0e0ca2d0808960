/*
 * Holds two image file names, point and area sizes, a thickness and a list of pointW records, and
 * moves them between memory, strings and files as XML with XmlSerializer. write and
 * saveMyXMLToString serialize the current TVTWayF. load and loadFromString build and return a new
 * one, inserting the XML declaration and the schema namespaces when the text lacks them. No
 * exception escapes these methods: writers print to the console, readers return null.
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
    public class pointW
    {
        /// <summary>
        /// Every public field is written as a child element of pointW; a field missing from the XML
        /// keeps the initial value shown here.
        /// </summary>
        public int type = 0;
        public int dx = 0;
        public int dy = 0;
        public int building = 0;
        public int floor = 0;
        public string name = "";
        public int nameIndex = 0;
        public string Cells = "";
        public int positionType = 0;
    };

    //===============================================
    [System.Reflection.Obfuscation(Exclude = true)]
    public class TVTWayF
    {
        public string bitmapFilename = "";
        public string maskFilename = "";
        /// <summary>
        /// These defaults apply to a new TVTWayF and to any element the XML omits: sizePointX and
        /// sizePointY 32, Width 320, Height 200, Thickness 2.
        /// </summary>
        public int sizePointX = 32;
        public int sizePointY = 32;
        public int Width = 320;
        public int Height = 200;
        public int Thickness = 2;

        /// <summary>
        /// Serialized as a "pointWS" wrapper element holding one "pointW" element per entry, in
        /// list order.
        /// </summary>
        [XmlArray("pointWS")]
        [XmlArrayItem("pointW")]
        public List<pointW> pointWS = new List<pointW>();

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
        /// Serializes this instance to indented UTF-8 XML in memory and returns the text. On
        /// failure it prints the error and returns an empty string.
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
                // BaseStream is the MemoryStream the writer was created on, so ToArray yields all
                // the serialized bytes.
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
        /// Serializes any object the same way as saveMyXMLToString, then writes the text to
        /// filename, replacing the contents of an existing file. A null object fails inside the
        /// first try and is only printed.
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

            // Reached only when serialization succeeded, so an existing file is kept on failure.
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
        /// Returns a new TVTWayF parsed from XML text, or null for null input or XML that does not
        /// deserialize; the instance it is called on is not changed.
        /// </summary>
        public TVTWayF loadFromString(string s)
        {
            TVTWayF TVTwayF = null;

            try
            {
                int i = s.IndexOf("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", StringComparison.OrdinalIgnoreCase);
                // The declaration and namespaces are added only when the xsi namespace is absent,
                // and only to a "<TVTWayF>" tag without attributes.
                if (i == -1)
                    s = s.Replace("<TVTWayF>", "<?xml version=\"1.0\" encoding=\"utf-8\"?><TVTWayF xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">");

                TVTwayF = new TVTWayF();

                XmlSerializer myXmlSerializer = new XmlSerializer(this.GetType());
                MemoryStream myMemoryStream = new MemoryStream(StringToUTF8ByteArray(s));
                TVTwayF = (TVTWayF)myXmlSerializer.Deserialize(myMemoryStream);
            }
            catch (Exception g)
            {
                TVTwayF = null;
                String strError = "in EcranCommandParams load: " + g.Message.ToString();            }

            return TVTwayF;
        }

        /// <summary>
        /// Reads the entire file at path, then applies the same namespace patching and
        /// deserialization as loadFromString. A missing or unreadable file returns null.
        /// </summary>
        public TVTWayF load(string path)
        {
            TVTWayF TVTwayF = null;

            try
            {
                StreamReader file = new StreamReader(path);
                string s = file.ReadToEnd();
                file.Close();
                file.Dispose();

                int i = s.IndexOf("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", StringComparison.OrdinalIgnoreCase);
                if (i == -1)
                    s = s.Replace("<TVTWayF>", "<?xml version=\"1.0\" encoding=\"utf-8\"?><TVTWayF xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">");

                TVTwayF = new TVTWayF();

                XmlSerializer myXmlSerializer = new XmlSerializer(this.GetType());
                MemoryStream myMemoryStream = new MemoryStream(StringToUTF8ByteArray(s));
                TVTwayF = (TVTWayF)myXmlSerializer.Deserialize(myMemoryStream);
            }
            catch (Exception g)
            {
                String strError = "in EcranCommandParams load: " + g.Message.ToString();
                TVTwayF = null;
            }

            return TVTwayF;
        }

        /// <summary>
        /// Saves this instance to fname. SerializeObject handles its own errors, so problems appear
        /// only on the console.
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

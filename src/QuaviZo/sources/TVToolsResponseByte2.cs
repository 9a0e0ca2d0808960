/*
 * Holds a flat record of an error text, eight strings, eight integers and two dates, and moves it
 * to and from XML with XmlSerializer. Saving goes through write, which hands the instance to
 * SerializeObject; that builds indented UTF-8 XML in memory, turns it back into a string and only
 * then creates the file. Reading goes through load or loadFromString, instance methods that never
 * change the object they are called on but return a new deserialized object, or null on any
 * failure, so callers must keep the returned value.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace QuaviZo.sources
{
    public class TVToolsResponseByte2 
    {
        public string error { get; set; }

        public string s1 { get; set; }
        public string s2 { get; set; }
        public string s3 { get; set; }
        public string s4 { get; set; }
        public string s5 { get; set; }
        public string s6 { get; set; }
        public string s7 { get; set; }
        public string s8 { get; set; }
        /// <summary>
        /// The integers start at 0, so one missing from the XML reads back as 0.
        /// </summary>
        public int v1 { get; set; } = 0;
        public int v2 { get; set; } = 0;
        public int v3 { get; set; } = 0;
        public int v4 { get; set; } = 0;
        public int v5 { get; set; } = 0;
        public int v6 { get; set; } = 0;
        public int v7 { get; set; } = 0;
        public int v8 { get; set; } = 0;
        /// <summary>
        /// The dates have no initializer, so unset ones are DateTime.MinValue and are still written
        /// out.
        /// </summary>
        public DateTime d1 { get; set; }
        public DateTime d2 { get; set; }

        /// <summary>
        /// Decodes the serializer's UTF-8 output back to text; a null array makes GetString throw
        /// ArgumentNullException.
        /// </summary>
        public static String UTF8ByteArrayToString(Byte[] characters)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            String constructedString = encoding.GetString(characters);
            return (constructedString);
        }

        /// <summary>
        /// Encodes text for the deserializer's memory stream; a null string throws
        /// ArgumentNullException, which loadFromString turns into a null result.
        /// </summary>
        public static Byte[] StringToUTF8ByteArray(String pXmlString)
        {
            {
                UTF8Encoding encoding = new UTF8Encoding();
                Byte[] byteArray = encoding.GetBytes(pXmlString);
                return byteArray;
            }
        }

        /// <summary>
        /// If writing fails the error is printed and passed on to the caller; the target file may
        /// be missing or left as is.
        /// </summary>
        public static void SerializeObject(object pObject, string filename)
        {
            try
            {
                String XmlizedString = null;
                MemoryStream memoryStream = new MemoryStream();
                // The serializer is built for the runtime type of pObject, so a null pObject fails
                // here and the catch below rethrows it.
                XmlSerializer xs = new XmlSerializer(pObject.GetType());
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
                xmlTextWriter.Formatting = Formatting.Indented;
                xs.Serialize(xmlTextWriter, pObject);
                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
                XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());
                // File.CreateText replaces any existing file, and it runs only after the XML is
                // complete, so a serialization failure leaves the old file alone.
                StreamWriter file = File.CreateText(filename);
                file.Write(XmlizedString);
                file.Close();
                file.Dispose();
            }
            catch (Exception e)
            {
                System.Console.WriteLine("error:" + e.Message.ToString());
                throw;
            }
        }
        public TVToolsResponseByte2 load(string fname)
        {
            TVToolsResponseByte2 e = null;
            try
            {
                // StreamReader detects the file's encoding; a missing or unreadable file lands in
                // the catch and yields null.
                StreamReader sr = new StreamReader(fname);
                string s = sr.ReadToEnd();
                sr.Close(); sr.Dispose();
                // The root element takes the class name, so this rename lets XML saved as
                // TVToolsResponseByte1 load as this type; it rewrites every occurrence in the
                // text, values included.
                s = s.Replace("TVToolsResponseByte1", "TVToolsResponseByte2");
                e = new TVToolsResponseByte2();

                XmlSerializer xs = new XmlSerializer(this.GetType());
                MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(s));
                // Malformed XML or an unexpected root element throws here and the method returns
                // null.
                e = (TVToolsResponseByte2)xs.Deserialize(memoryStream);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("error: " + ex.Message.ToString());
                e = null;
            }
            return e;
        }
        public TVToolsResponseByte2 loadFromString(string s)
        {
            TVToolsResponseByte2 e = null;
            try
            {
                e = new TVToolsResponseByte2();

                XmlSerializer xs = new XmlSerializer(this.GetType());
                MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(s));
                e = (TVToolsResponseByte2)xs.Deserialize(memoryStream);
            }
            catch (Exception)
            {
                // Any failure, including a null or malformed string, returns null without printing
                // anything, unlike load.
                e = null;
            }
            return e;
        }

        /// <summary>
        /// SerializeObject prints its errors and passes them on, so a failed save reaches the
        /// caller of this method.
        /// </summary>
        public void write(string fname)
        {
            try
            {
                SerializeObject(this, fname);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }

}

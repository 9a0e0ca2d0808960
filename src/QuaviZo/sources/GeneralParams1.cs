/*
 * Holds an integer, two strings and a timestamp and stores them as indented UTF-8 XML under the
 * root generalParams1. write passes the instance to the static SerializeObject, which builds the
 * whole text in memory before it creates the file. load reads a file back into a new instance,
 * after first adding schema namespace declarations to a bare root tag. Neither path throws: errors
 * go to the console, and load then returns null.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Data;
using System.IO;
using System.Text;

namespace QuaviZo.sources
{
    /// <summary>
    /// XmlRoot sets the root element to generalParams1 with a lowercase g; the tag patching in load
    /// matches that exact spelling, so the two must change together.
    /// </summary>
    [System.Reflection.ObfuscationAttribute(Exclude = true)]
    [XmlRoot("generalParams1")]
    public class GeneralParams1
    {
        
        public int com;
        public string detecteur;
        public string commande;
        /// <summary>
        /// The constructor does not set this, so it stays DateTime.MinValue until it is assigned or
        /// read from a file.
        /// </summary>
        public DateTime dt;

        /// <summary>
        /// XmlSerializer builds objects through this parameterless constructor, so an element
        /// missing from a loaded file keeps these values.
        /// </summary>
        public GeneralParams1()
        {
            com = 0;
            detecteur = "";
            commande = "";
        }

        public static string UTF8ByteArrayToString(Byte[] characters)
        {

            UTF8Encoding encoding = new UTF8Encoding();
            String constructedString = encoding.GetString(characters, 0, characters.Length);
            return (constructedString);
        }

        public static Byte[] StringToUTF8ByteArray(string pXmlString)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            Byte[] byteArray = encoding.GetBytes(pXmlString);
            return byteArray;
        }

        /// <summary>
        /// Any error is written to the console and swallowed; if serialization fails, the method
        /// returns without touching the file, so the previous content is kept.
        /// </summary>
        public static void SerializeObject(Object pObject, string filename)
        {
            String XmlizedString = "";
            try
            {
                MemoryStream memoryStream = new MemoryStream();
                XmlSerializer xs = new XmlSerializer(pObject.GetType());
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
                xmlTextWriter.Formatting = Formatting.Indented;
                xs.Serialize(xmlTextWriter, pObject);
                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
                XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());
            }
            catch (Exception e)
            {
                Console.WriteLine("error:" + e.Message.ToString());
                return;
            }

            try
            {
                StreamWriter SW;
                // File.CreateText creates the file or truncates an existing one, so an error
                // during the write can leave it empty or partial.
                SW = File.CreateText(filename);
                SW.Write(XmlizedString);
                SW.Close();
            }
            catch (Exception e)
            {
                Console.WriteLine("error:" + e.Message.ToString());
            }
        }


        /// <summary>
        /// Returns null when the file is missing, unreadable or does not deserialize.
        /// </summary>
        public GeneralParams1 load(string fname)
        {
            GeneralParams1 test = null;
            try
            {
                StreamReader reader = new StreamReader(fname);
                string X = reader.ReadToEnd();
                reader.Close();
                reader.Dispose();
                // The search ignores case, but the Replace below is exact: only a root tag written
                // literally as <generalParams1>, with no attributes, is rewritten.
                int p = X.IndexOf("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", StringComparison.OrdinalIgnoreCase);
                // Example: text starting <generalParams1><com>3</com> becomes an XML declaration,
                // then <generalParams1 xmlns:xsi=... xmlns:xsd=...>, then <com>3</com>; text that
                // already declares xsi is used unchanged.
                if (p == -1) X = X.Replace("<generalParams1>", "<?xml version=\"1.0\" encoding=\"utf-8\"?><generalParams1 xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">");
                test = new GeneralParams1();

                XmlSerializer ser = new XmlSerializer(this.GetType());

                MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(X));
                test = (GeneralParams1)ser.Deserialize(memoryStream);

            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message.ToString());
                test = null;
            }
            return test;
        }

        /// <summary>
        /// Reports nothing to the caller; a failed save shows only as a console line.
        /// </summary>
        public void write(string fname)
        {
            try
            {
                SerializeObject(this, fname);

            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message.ToString());
            }
        }
    }
}

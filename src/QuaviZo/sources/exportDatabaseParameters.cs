/*
 * Carries the settings and data of a database export (optional ID filters, lists of schedule,
 * media and user records, target level numbers and a path prefix) and saves it to or reads it from
 * XML through XmlSerializer. write passes the instance to SerializeObject, which writes indented
 * UTF-8 XML to the file, and load or loadFromString return a new object built from a file or a
 * string. Failures while saving or loading are printed to the console and swallowed: saving just
 * returns, loading returns null.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace QuaviZo.sources
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public class exportDatabaseParameters
    {
        /// <summary>
        /// The three ID lists start as null and are left out of the XML while null, so readers must
        /// check them for null.
        /// </summary>
        public List<int> scheduleLevelIDs = null;
        public List<int> mediasLevelIDs = null;
        public List<int> userIds = null;
        /// <summary>
        /// The record lists start empty, and the serializer runs these initializers when it builds
        /// the object, so after loading they are not null even when the XML lacks them.
        /// </summary>
        public List<ScheduleLevels> scheduleLevels = new List<ScheduleLevels>();
        public List<Schedule> schedules = new List<Schedule>();
        public List<SElement> selements = new List<SElement>();
        public List<SEItem> seitems = new List<SEItem>();
        public List<MediaItems> mediaItems = new List<MediaItems>();
        public List<TVTUser> tvtusers = new List<TVTUser>();
        public List<TVTUserOptions> tvtos = new List<TVTUserOptions>();

        /// <summary>
        /// Target levels default to 0 when not set or absent from the XML.
        /// </summary>
        public int destScheduleLevel = 0;
        public int destVideoLevel = 0;
        public int destDesignLevel = 0;
        public int destDatabaseLevel = 0;
        public int destUserLevel = 0;

        /// <summary>
        /// Starts empty rather than null, so it is always written as an element.
        /// </summary>
        public string racineToRemoveForSource = "";


        public static string UTF8ByteArrayToString(Byte[] characters)
        {

            UTF8Encoding encoding = new UTF8Encoding();
            String constructedString = encoding.GetString(characters);
            return (constructedString);
        }

        public static Byte[] StringToUTF8ByteArray(String pXmlString)
        {
            {
                UTF8Encoding encoding = new UTF8Encoding();
                Byte[] byteArray = encoding.GetBytes(pXmlString);
                return byteArray;
            }
        }

        /// <summary>
        /// Unlike the TVToolsResponseByte2 method, errors are printed and not rethrown, so a failed
        /// save does not reach write or its callers.
        /// </summary>
        public static void SerializeObject(object pObject, string filename)
        {
            try
            {
                String XmlizedString = null;
                MemoryStream memoryStream = new MemoryStream();
                XmlSerializer xs = new XmlSerializer(pObject.GetType());
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
                xmlTextWriter.Formatting = Formatting.Indented;
                xs.Serialize(xmlTextWriter, pObject);
                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
                XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());
                // The file is created only after the XML is complete in memory, and it replaces
                // any existing file.
                StreamWriter file = File.CreateText(filename);
                file.Write(XmlizedString);
                file.Close();
                file.Dispose();
            }
            catch (Exception e)
            {
                System.Console.WriteLine("error:" + e.Message.ToString());
            }
        }

        public exportDatabaseParameters load(string fname)
        {
            exportDatabaseParameters e = null;
            try
            {
                // A missing file or bad XML is caught below and gives null.
                StreamReader sr = new StreamReader(fname);
                string s = sr.ReadToEnd();
                sr.Close(); sr.Dispose();
                e = new exportDatabaseParameters();

                XmlSerializer xs = new XmlSerializer(this.GetType());
                MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(s));
                e = (exportDatabaseParameters)xs.Deserialize(memoryStream);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("error: " + ex.Message.ToString());
                e = null;
            }
            return e;
        }
        public exportDatabaseParameters loadFromString(string s)
        {
            exportDatabaseParameters e = null;
            try
            {
                e = new exportDatabaseParameters();

                XmlSerializer xs = new XmlSerializer(this.GetType());
                MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(s));
                e = (exportDatabaseParameters)xs.Deserialize(memoryStream);
            }
            catch (Exception ex)
            {
                // Unlike the TVToolsResponseByte2 version, this one prints the error before
                // returning null.
                System.Console.WriteLine("error: " + ex.Message.ToString());
                e = null;
            }
            return e;
        }

        public void write(string fname)
        {
            try
            {
                SerializeObject(this, fname);
            }
            catch (Exception e)
            {
                // This catch only sees exceptions raised outside SerializeObject's own handler.
                System.Console.WriteLine("error: " + e.Message.ToString());
            }
        }
    }
}

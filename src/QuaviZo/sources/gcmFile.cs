/*
 * Describes site records and an XML file format for them. GCMSite and GCMSiteUser are flat records
 * with an integer compteur. GCMFile is the stored form: a name, a centre and a designation plus
 * two independent lists of string records, serialized as indented UTF-8 XML under the root
 * GCMFile. write goes through SerializeObject, and load or loadFromString turn a file or text into
 * a new GCMFile. All of them report errors on the console instead of throwing, and the load
 * methods return null on failure.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.Data;
using System.IO;
using System.Text;

namespace QuaviZo.sources
{
    /// <summary>
    /// Carries the same string fields as GCMFile and its two item records in a single row; no code
    /// here converts between the two shapes.
    /// </summary>
    [System.Reflection.ObfuscationAttribute(Exclude = true)]
    public class GCMSite
    {
        public int compteur { get; set; }
        public string Name { get; set; }
        public string Centre { get; set; }
        public string Designation { get; set; }
        public string Centre1 { get; set; }
        public string fermetures { get; set; }
        public string jour { get; set; }
        public string specialite { get; set; }
        public string horaire { get; set; }
        public string telephone { get; set; }
    }

    [System.Reflection.ObfuscationAttribute(Exclude = true)]
    public class GCMSiteUser
    {
        /// <summary>
        /// Links a site to a user by their integer ids; nothing here checks that either id exists.
        /// </summary>
        public int compteur { get; set; }
        public int idSite { get; set; }
        public int idUser { get; set; }
    }


    [System.Reflection.ObfuscationAttribute(Exclude = true)]
    public class GCMFile1
    {
        public string fermetures = "";
    };

    [System.Reflection.ObfuscationAttribute(Exclude = true)]
    public class GCMFile2
    {
        public string jour = "";
        public string specialite = "";
        public string horaire = "";
        public string telephone = "";
    };

    [System.Reflection.ObfuscationAttribute(Exclude = true)]
    [XmlRoot("GCMFile")]
    public class GCMFile
    {
        public string Name = "";
        public string Centre = "";
        public string Designation = "";

        /// <summary>
        /// Stored as &lt;ITEMS&gt; with one &lt;ITEM&gt; per entry, for example
        /// &lt;ITEMS&gt;&lt;ITEM&gt;&lt;fermetures&gt;x&lt;/fermetures&gt;&lt;/ITEM&gt;&lt;/ITEMS&gt;.
        /// Renaming the C# field leaves the XML unchanged, but changing these strings leaves the
        /// list empty when existing files are loaded.
        /// </summary>
        [XmlArray("ITEMS")]
        [XmlArrayItem("ITEM")]
        public List<GCMFile1> Items = new List<GCMFile1>();

        /// <summary>
        /// Same pattern with ITEMS1 and ITEM1; its length need not match that of Items.
        /// </summary>
        [XmlArray("ITEMS1")]
        [XmlArrayItem("ITEM1")]
        public List<GCMFile2> Items1 = new List<GCMFile2>();

        public static string UTF8ByteArrayToString(Byte[] characters)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            String constructedString = encoding.GetString(characters);
            return (constructedString);
        }

        public static Byte[] StringToUTF8ByteArray(string pXmlString)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            Byte[] byteArray = encoding.GetBytes(pXmlString);
            return byteArray;
        }

        public static void SerializeObject(Object pObject, string filename)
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
                StreamWriter SW;
                SW = File.CreateText(filename);
                SW.Write(XmlizedString);
                SW.Close();
                SW.Dispose();
            }
            catch (Exception e)
            {
                Console.WriteLine("error:" + e.Message.ToString());
            }
        }

        /// <summary>
        /// Returns a new GCMFile or null; the calling instance only supplies the type and keeps its
        /// own fields.
        /// </summary>
        public GCMFile load(string fname)
        {
            GCMFile test = null;
            try
            {

                StreamReader reader = new StreamReader(fname);
                string X = reader.ReadToEnd();
                reader.Close();
                reader.Dispose();

                test = new GCMFile();

                XmlSerializer ser = new XmlSerializer(this.GetType());

                MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(X));
                test = (GCMFile)ser.Deserialize(memoryStream);

            }
            catch (Exception e)
            {
                test = null;
                Console.WriteLine("error: " + e.Message.ToString());
            }
            return test;
        }

        /// <summary>
        /// Same as load without the file step; malformed or null text gives null.
        /// </summary>
        public GCMFile loadFromString(string s)
        {
            GCMFile test = null;
            try
            {

                test = new GCMFile();

                XmlSerializer ser = new XmlSerializer(this.GetType());

                MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(s));
                test = (GCMFile)ser.Deserialize(memoryStream);

            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message.ToString());
                test = null;
            }
            return test;
        }

        /// <summary>
        /// SerializeObject catches its own failures, so a failed save shows only as console output.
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

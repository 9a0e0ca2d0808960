/*
 * Saves and loads a list of user entries as XML. exportUser is a plain record holding compteur,
 * lastModified, rights, name and email; exportUserListHead wraps a list of them and has the same
 * XmlSerializer helpers as exportDatabaseParameters. write hands the object to SerializeObject,
 * which builds indented UTF-8 XML in memory before writing the file, while load and loadFromString
 * return a new list object or null, printing any error to the console.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace QuaviZo.sources
{
    public class exportUser
    {
        public int compteur;
        /// <summary>
        /// lastModified is DateTime.MinValue unless set.
        /// </summary>
        public DateTime lastModified;
        public string rights;
        /// <summary>
        /// name and email start empty, so they are always written; rights has no initializer and is
        /// left out of the XML while null.
        /// </summary>
        public string name = "";
        public string email = "";
    }

    [System.Reflection.Obfuscation(Exclude = true)]
    public class exportUserListHead
    {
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
        /// Errors are printed and swallowed here, so write never sees a failed save.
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
                // Runs only after serialization has finished, and overwrites any existing file.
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

        /// <summary>
        /// Returns a new object rather than filling this one; a missing file or malformed XML
        /// prints the error and returns null.
        /// </summary>
        public exportUserListHead load(string fname)
        {
            exportUserListHead e = null;
            try
            {
                StreamReader sr = new StreamReader(fname);
                string s = sr.ReadToEnd();
                sr.Close(); sr.Dispose();
                e = new exportUserListHead();

                XmlSerializer xs = new XmlSerializer(this.GetType());
                MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(s));
                e = (exportUserListHead)xs.Deserialize(memoryStream);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("error: " + ex.Message.ToString());
                e = null;
            }
            return e;
        }

        /// <summary>
        /// Although it is declared among the methods, it is still a public field, so the serializer
        /// writes it as the users element; it starts empty, so it is not null after loading XML
        /// without users.
        /// </summary>
        public List<exportUser> users = new List<exportUser>();
        public exportUserListHead loadFromString(string s)
        {
            exportUserListHead e = null;
            try
            {
                e = new exportUserListHead();

                XmlSerializer xs = new XmlSerializer(this.GetType());
                MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(s));
                // A null s already fails in StringToUTF8ByteArray and also ends in the catch.
                e = (exportUserListHead)xs.Deserialize(memoryStream);
            }
            catch (Exception ex)
            {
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
                System.Console.WriteLine("error: " + e.Message.ToString());
            }
        }
    }
}

/*
 * Wraps a list of Commande1 records with a status string and a message, and saves or reads the
 * whole wrapper as one XML document through XmlSerializer. write hands this instance to
 * SerializeObject, which serializes to memory and then writes the file. load reads a file and
 * loadFromString parses text, and each returns a new instance. Unlike Commande1, no namespace
 * fix-up is applied before parsing.
 */
using System;
using System.Linq;
using System.Text;

using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace QuaviZo.sources
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public class RetourLCommandes1
    {
        /// <summary>
        /// Serialized as a nested element with one child element per Commande1. It stays null after
        /// loading XML in which the element is absent.
        /// </summary>
        public LCommandes1 liste_commandes { get; set; }
        public string statut { get; set; }
        public string message { get; set; }

        /// <summary> 
        /// UTF8BYTE - STRING
        /// </summary> 
        public static string UTF8ByteArrayToString(byte[] characters)
        {

            UTF8Encoding encoding = new UTF8Encoding();
            string constructedString = encoding.GetString(characters);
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
        /// To Serialize to a XML file 
        /// </summary> 
        public static void SerializeObject(Object pObject, String filename)
        {
            try
            {
                // Serialization and file writing share one try block, so the file is created or
                // overwritten only after serialization has succeeded.
                string xs = null;
            
                MemoryStream memoryStream = new MemoryStream();
                XmlSerializer xs2 = new XmlSerializer(pObject.GetType());
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream,System.Text.Encoding.UTF8);

                xmlTextWriter.Formatting = Formatting.Indented;
                xs2.Serialize(xmlTextWriter, pObject);

                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;

                xs = UTF8ByteArrayToString(memoryStream.ToArray());

                StreamWriter ficXML;
                // Creates fname or overwrites it. Errors are printed to the console, not thrown.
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


        public RetourLCommandes1 load(string fname)
        {

            RetourLCommandes1 obj = null;
            try
            {
                StreamReader ficXML;
                ficXML = new StreamReader(fname);
                string s = ficXML.ReadToEnd();
                ficXML.Close();
                ficXML.Dispose();
                // Création d'une sérialisation XML définissant le type de l'objet à lire 
                obj = new RetourLCommandes1();
                // A parse failure returns the default instance created just above, whose list is
                // null. A file that cannot be opened returns null, because that failure happens
                // before the instance is built.
                XmlSerializer xs = new XmlSerializer(this.GetType());
                MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(s));
                obj = (RetourLCommandes1)xs.Deserialize(memoryStream);

            }
            catch (Exception ex)
            {
                Console.WriteLine("error: " + ex.Message.ToString());
            }
            return obj;
        }

        public RetourLCommandes1 loadFromString(string s)
        {
            RetourLCommandes1 obj = null;
            try
            {
                // Création d'une sérialisation XML définissant le type de l'objet à lire 
                obj = new RetourLCommandes1();
                // Any failure here, including a null s, returns the default wrapper created just
                // above, because that instance is built before the string is encoded.
                XmlSerializer xs = new XmlSerializer(this.GetType());
                MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(s));
                obj = (RetourLCommandes1)xs.Deserialize(memoryStream);

            }
            catch (Exception ex)
            {
                Console.WriteLine("error: " + ex.Message.ToString());
            }
            return obj;
        }

        public void write(string fname)
        {
            try
            {
                // SerializeObject catches its own errors, so problems with this call show up only
                // on the console.
                SerializeObject(this, fname);
            }
            catch (Exception ex)
            {
                Console.WriteLine("error: " + ex.Message.ToString());
            }
        }

    }
}

/*
 * Holds a reply made of a status, a message and nested client, licence and order objects, and
 * converts it to and from XML with XmlSerializer. saveMyXMLToString turns the current object into
 * indented UTF-8 text. loadFromString returns a new ResultatJJ3 parsed from text, after adding the
 * XML declaration and the standard schema namespaces when they are missing.
 */
using System;
using System.DirectoryServices;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;

namespace QuaviZo.sources
{
    //===============================================
    [System.Reflection.Obfuscation(Exclude = true)]
    public class ResultatJJ3
    {
        /// <summary>
        /// XmlSerializer maps these public properties to child elements of the same names. The
        /// nested types must also be serializable, or building the serializer fails inside the save
        /// and load calls.
        /// </summary>
        public string statut { get; set; }
        public string message { get; set; }
        public ClientFinal1 client { get; set; }
        public Licence1 licence { get; set; }
        public Commande1 commande { get; set; }


        public static String UTF8ByteArrayToString(Byte[] characters)
        {
            UTF8Encoding encoding = new UTF8Encoding();

            string constructedString = encoding.GetString(characters, 0, characters.Length);

            return constructedString;
        }


        /// <summary>
        /// Serializes through an XmlTextWriter over a MemoryStream with indented formatting and
        /// decodes the bytes as UTF-8. Any error is printed to the console and an empty string is
        /// returned.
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




        static public byte[] StringToUTF8ByteArray(string pXmlString)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            byte[] byteArray = encoding.GetBytes(pXmlString);
            return byteArray;
        }

        /// <summary>
        /// Parses XML text into a new ResultatJJ3 and leaves the instance it is called on
        /// unchanged.
        /// </summary>
        public ResultatJJ3 loadFromString(string s)
        {
            ResultatJJ3 TVTparams = null;

            try
            {
                int i = s.IndexOf("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", StringComparison.OrdinalIgnoreCase);
                if (i == -1)
                    s = s.Replace("<ResultatJJ3>", "<?xml version=\"1.0\" encoding=\"utf-8\"?><ResultatJJ3 xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">");

                // The blank instance is assigned before deserializing. A parse failure therefore
                // returns this empty ResultatJJ3 instead of null; only an earlier failure, such as
                // null input, returns null.
                TVTparams = new ResultatJJ3();

                XmlSerializer myXmlSerializer = new XmlSerializer(this.GetType());
                MemoryStream myMemoryStream = new MemoryStream(StringToUTF8ByteArray(s));
                TVTparams = (ResultatJJ3)myXmlSerializer.Deserialize(myMemoryStream);
            }
            catch (Exception g)
            {
                String strError = "in EcranCommandParams load: " + g.Message.ToString(); ;
            }

            return TVTparams;
        }

    }
}

/*
 * Holds one record of nullable integer, date and text fields. saveMyXMLToString converts it to XML
 * text and loadFromString reads it back, both through XmlSerializer and UTF-8 byte arrays. It has
 * no file methods. loadFromString returns a new instance rather than filling the one it is called
 * on.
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
    public class Licence1
    {
        public int LicenceId { get; set; }
        public string Code { get; set; }
        public int? CommandeId { get; set; }
        public string ScheduleLevel { get; set; }
        public string Nom_Cloud { get; set; }
        public int? Type { get; set; }
        public DateTime? Date_Expiration { get; set; }
        public int? Nb_Licences { get; set; }
        public int? ClientBraraLinId { get; set; }
        public int? DistributeurId { get; set; }
        public int? InstallateurId { get; set; }
        public int? ScheduleLevelId { get; set; }
        public int? Statut { get; set; }
        public int? var1 { get; set; }
        public int? var2 { get; set; }
        public int? var3 { get; set; }
        public string param1 { get; set; }
        public string param2 { get; set; }
        public string param3 { get; set; }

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
        /// To Serialize to a XML String 
        /// </summary>
        public string saveMyXMLToString()
        {
            // Stays empty when serialization throws, so failure yields "" rather than null.
            string xs = "";
            try
            {
                MemoryStream memoryStream = new MemoryStream();

                XmlSerializer xs2 = new XmlSerializer(this.GetType());
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, System.Text.Encoding.UTF8);

                xmlTextWriter.Formatting = Formatting.Indented;
                xs2.Serialize(xmlTextWriter, this);

                // BaseStream is the MemoryStream passed to the writer, so its contents are the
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
        /// STRING - UTF8BYTE
        /// </summary> 
        public static Byte[] StringToUTF8ByteArray(String pXmlString)
        {
            // A null argument throws ArgumentNullException.
            UTF8Encoding encoding = new UTF8Encoding();
            Byte[] byteArray = encoding.GetBytes(pXmlString);
            return byteArray;
        }
       
        public Licence1 loadFromString(string s)
        {
            Licence1 obj = null;
            try
            {
                // If the xsi namespace declaration is missing, every bare <Licence1> root tag
                // becomes an XML declaration plus the root tag declaring the xsi and xsd prefixes.
                // This lets xsi-prefixed attributes such as xsi:nil in the body resolve.
                int i = s.IndexOf("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", StringComparison.OrdinalIgnoreCase);
                if (i == -1)
                {
                    s = s.Replace(@"<Licence1>", @"<?xml version=""1.0"" encoding=""utf-8""?>" +
               @"<Licence1 xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"">");
                }
                // Création d'une sérialisation XML définissant le type de l'objet à lire 
                obj = new Licence1();
                // If deserialization throws, the fresh Licence1 built just above is returned
                // instead of null. Null results only when s is null and IndexOf throws before that
                // point.
                XmlSerializer xs = new XmlSerializer(this.GetType());
                MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(s));
                obj = (Licence1)xs.Deserialize(memoryStream);

            }
            catch (Exception ex)
            {
                string mes = "in EcranCommandParams load: " + ex.Message.ToString();
            }
            return obj;
        }
    }
}

/*
 * Holds one record of nullable integer, date and text fields and moves it to and from XML with
 * XmlSerializer. Saving goes through saveMyXMLToString, or through write and the static
 * SerializeObject. Both serialize into a MemoryStream with an indented UTF-8 XmlTextWriter and
 * decode the bytes with UTF8ByteArrayToString. Loading goes through load (from a file) or
 * loadFromString (from text). Each adds namespace declarations to a bare root tag, encodes the
 * text with StringToUTF8ByteArray and deserializes it. The load methods return a new instance and
 * leave the one they are called on unchanged.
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
    public class Commande1
    {
        /// <summary>
        /// A plain int, so XmlSerializer always writes it, and it reads back as 0 when the element
        /// is missing.
        /// </summary>
        public int CommandeId { get; set; }
        public string Ref_Client { get; set; }
        /// <summary>
        /// A null nullable member is written as an empty element that carries an xsi:nil attribute.
        /// The namespace fix-up in load and loadFromString is what lets that attribute parse in
        /// text whose root lacks the declaration.
        /// </summary>
        public int? DistributeurId { get; set; }
        public int? InstallateurId { get; set; }
        public int? ClientFinalId { get; set; }
        public int? ProduitId { get; set; }
        public string Licence { get; set; }
        public DateTime? Date_Achat_Licences { get; set; }
        public int? Nb_Licences { get; set; }

        public DateTime? Demarrage_Abonnement { get; set; }
        public DateTime? Fin_Abonnement { get; set; }
        public DateTime? Demarrage_maintenance { get; set; }
        public DateTime? Fin_Maintenance { get; set; }
        public string Type_Materiel { get; set; }
        public int? Nb_diffuseurs { get; set; }
        public DateTime? Demarrage_Garantie_Materiel { get; set; }
        public DateTime? Fin_Garantie_Materiel { get; set; }
        public string Commentaires { get; set; }
        public int? Fin_Abonnement_Flag { get; set; }
        public int? Fin_Maintenance_Flag { get; set; }
        public int? Fin_Garantie_Flag { get; set; }
        public DateTime? Date_Facturation { get; set; }
        public DateTime? Date_Payement { get; set; }
        public int? statut { get; set; }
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

            // The default UTF8Encoding does not throw on malformed bytes; it decodes them to
            // replacement characters. A null array throws at characters.Length.
            UTF8Encoding encoding = new UTF8Encoding();
            string constructedString = encoding.GetString(characters, 0, characters.Length);
            return (constructedString);
        }

        /// <summary> 
        /// STRING - UTF8BYTE
        /// </summary> 
        public static Byte[] StringToUTF8ByteArray(String pXmlString)
        {
            // A null string throws ArgumentNullException.
            UTF8Encoding encoding = new UTF8Encoding();
            Byte[] byteArray = encoding.GetBytes(pXmlString);
            return byteArray;
        }
        

        /// <summary> 
        /// To Serialize to a XML String 
        /// </summary>
        public string saveMyXMLToString()
        {
            // Stays empty if serialization throws, so on failure callers get "" rather than null.
            string xs = "";
            try
            {
                MemoryStream memoryStream = new MemoryStream();

                XmlSerializer xs2 = new XmlSerializer(this.GetType());
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, System.Text.Encoding.UTF8);

                xmlTextWriter.Formatting = Formatting.Indented;
                xs2.Serialize(xmlTextWriter, this);

                // BaseStream is the same MemoryStream given to the writer, so reading it back
                // yields the serialized document bytes.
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
            // Stays empty if serialization fails, including when pObject is null. The second try
            // block still runs in that case, so the target file is created or truncated with no
            // content.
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
            }

            try
            {
                StreamWriter ficXML;
                // CreateText creates the file or overwrites an existing one. A bad path or a
                // denied access is only printed to the console.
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


        public Commande1 loadFromString(string s)
        {
            Commande1 obj = null;
            try
            {
                // Searches, ignoring case, for the XML Schema instance namespace declaration. If
                // it is absent, the root tag is treated as written without namespaces.
                int i = s.IndexOf("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", StringComparison.OrdinalIgnoreCase);
                if (i == -1)
                {
                    // Rewrites every bare <Commande1> tag (one with no attributes) into an XML
                    // declaration followed by the root tag declaring the xsi and xsd prefixes.
                    // Example: "<Commande1><Nb_Licences>3</Nb_Licences></Commande1>" keeps its
                    // body under the declared root. A root tag that already has other attributes
                    // does not match and is left as is.
                    s = s.Replace(@"<Commande1>", @"<?xml version=""1.0"" encoding=""utf-8""?>" +
               @"<Commande1 xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"">");
                }
                // Création d'une sérialisation XML définissant le type de l'objet à lire 
                obj = new Commande1();
                // If Deserialize throws, obj is already the fresh default instance built just
                // above, so that instance is returned instead of null. Null comes back only when s
                // is null and IndexOf throws first.
                XmlSerializer xs = new XmlSerializer(this.GetType());
                MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(s));
                obj = (Commande1)xs.Deserialize(memoryStream);

            }
            catch (Exception ex)
            {
                string mes = "in EcranCommandParams load: " + ex.Message.ToString();
            }
            return obj;
        }
        /// <summary>
        /// Reads the whole file, applies the same namespace fix-up as loadFromString and
        /// deserializes. An unreadable file returns null, while text that fails to parse returns a
        /// default instance.
        /// </summary>
        public Commande1 load(string path)
        {
            Commande1 obj = null;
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
                    s = s.Replace(@"<Commande1>",@"<?xml version=""1.0"" encoding=""utf-8""?>" +
               @"<Commande1 xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"">");

                }

                    // Création d'une sérialisation XML définissant le type de l'objet à lire 
                    obj = new Commande1();

                XmlSerializer xs = new XmlSerializer(this.GetType());
                MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(s));
                obj = (Commande1)xs.Deserialize(memoryStream);

            }
            catch (Exception ex)
            {
                string mes = "in EcranCommandParams load: " + ex.Message.ToString();
            }
            return obj;
        }

        /// <summary>
        /// Saves this instance to fname through SerializeObject, which reports its own errors on
        /// the console.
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

/*
 * Turns an XML reply holding a status, a message and a product list into a RetourLProduits1 object
 * with XmlSerializer. Each product element becomes a Produit1 in liste_produits. loadFromString
 * returns a new object and leaves the instance it is called on unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Security.Policy;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml.Serialization;




namespace QuaviZo.sources
{
    /*-------------------------------------------------------------------------------------*/
    [System.Reflection.Obfuscation(Exclude = true)]
    public class RetourLProduits1
    {
        public String statut;
        public String message;

        
        public static byte[] StringToUTF8ByteArray(string pXmlString)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            byte[] byteArray = encoding.GetBytes(pXmlString);
            return byteArray;
        }

        public RetourLProduits1 loadFromString(string s)
        {
            RetourLProduits1 TVTparams = null;

            try
            {
                // When the text has no xsi namespace declaration, an XML declaration and the xsi
                // and xsd namespaces are spliced into every bare "<RetourLProduits1>" tag; a root
                // tag that already has attributes is left as it is.
                int i = s.IndexOf("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", StringComparison.OrdinalIgnoreCase);
                if (i == -1)
                    s = s.Replace("<RetourLProduits1>", "<?xml version=\"1.0\" encoding=\"utf-8\"?><RetourLProduits1 xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">");

                TVTparams = new RetourLProduits1();

                XmlSerializer myXmlSerializer = new XmlSerializer(this.GetType());
                MemoryStream myMemoryStream = new MemoryStream(StringToUTF8ByteArray(s));
                TVTparams = (RetourLProduits1)myXmlSerializer.Deserialize(myMemoryStream);
            }
            catch (Exception g)
            {
                String strError = "in EcranCommandParams load: " + g.Message.ToString(); ;
                // Null input, malformed XML or a root that does not match the class all end here,
                // so callers must check for null.
                TVTparams = null;
            }

            return TVTparams;
        }

        /// <summary>
        /// Read from a "liste_produits" element whose "Produit1" children each become one entry;
        /// fields absent from a child keep their initial 0 or empty-string values.
        /// </summary>
        public List<Produit1> liste_produits = new List<Produit1>();

    };


    [System.Reflection.Obfuscation(Exclude = true)]
    public class Produit1
    {
        public int ProduitId = 0;
        public String Nom = "";
        public String Commentaires = "";

    };
}

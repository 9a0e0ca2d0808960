/*
 * Holds the settings and result types that are exchanged as XML strings. TVTConfig and TVTConfig2
 * serialize themselves to indented UTF-8 XML text with save and rebuild a new instance from such
 * text with load, returning null when parsing fails. Unlike the file-based types in the other
 * source, their load does not rewrite the root tag. verifieDatabaseResult gathers database
 * entries, keeping the first non-empty source name and dropping entries whose name repeats,
 * ignoring case.
 */
namespace QuaviZo.sources
{
    using System;
    using System.Xml.Serialization;
    using System.Collections.Generic;
    using System.Reflection;
    using System.IO;
    using System.Text;
    using System.Web.Services;
    using System.Xml;
    using System.Xml.Schema;

    /// <summary>
    /// TVTConfig contient le fichier de config tvt.cfg (stocké dans programData)
    /// </summary>
    [ObfuscationAttribute(Exclude = true)]
    public class TVTConfig
    {
        /// <summary>
        /// Every setting has an initializer. The serializer creates the object through the
        /// parameterless constructor, so any element missing from the XML keeps the default shown
        /// here.
        /// </summary>
        public string WebServiceURL = "";
        public string WebServiceCompany = "";
        public string WebServicePassword = "";
        public string WebServiceName = "";
        public int WebServiceSendStateInterval = 10000;
        public int WebServiceSendCaptureInterval = 10000;
        public string DatasRootURL = "";
        public string ScheduleLevel = "";
        public bool logger = true;
        public bool showLogger = false;
        public int displayLogs = 120;
        public int maxLogs = 500;
        public int downloadRetry = 2;
        public bool useStorageInternal = true;
        public bool useSEFPlayer = true;
        public bool useLFDPlayer = false;
        public bool skipMD5Check = false;
        public bool forceHTML5ImageViewer = false;
        public bool forceHTML5VideoPlayer = false;
        public int checkFlagInterval = 10;
        public int timezone = 2;
        public bool audioMute = false;
        public int preloadDays = 1;
        public int width = 1920;
        public int height = 1080;
        public int orientation = 0;
        public string TVTVar0 = "";
        public string TVTVar1 = "";
        public string TVTVar2 = "";
        public string TVTVar3 = "";
        public string TVTVar4 = "";
        public string TVTVar5 = "";
        public string TVTVar6 = "";
        public string TVTVar7 = "";
        public string TVTVar8 = "";
        public string TVTVar9 = "";
        /// <summary>
        /// Constructeur
        /// </summary>
        public TVTConfig()
        {
        }
        /// <summary>
        /// Parses res into a new TVTConfig; this instance is not changed. For example, XML holding
        /// only a WebServiceURL element gives an object with that URL, width 1920, height 1080 and
        /// checkFlagInterval 10. Invalid XML or a null res yields null.
        /// </summary>
        public TVTConfig load(string res)
        {
            TVTConfig theParams = null;
            try
            {
                // The serializer is fixed to TVTConfig, so the root element must be TVTConfig. The
                // text is used exactly as given, with no namespace or declaration added.
                XmlSerializer theSerializer = new XmlSerializer(typeof(TVTConfig));
                MemoryStream theMemoryStream = new MemoryStream(StringToUTF8ByteArray(res));
                // désérialisation
                theParams = (TVTConfig)theSerializer.Deserialize(theMemoryStream);

            }
            catch (Exception ex)
            {
                // The message is built but not reported; the null result is the only sign of
                // failure.
                string error = "fail to load error:" + ex.Message;
            }
            // renvoyer le résultat
            return theParams;
        }
        /// <summary>
        /// Encode array of bytes(UTF8)  to string
        /// </summary>
        /// <param name="characters"></param>
        /// <returns></returns>
        public string UTF8ByteArrayToString(byte[] characters)
        {

            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            string constructedString = encoding.GetString(characters, 0, characters.Length);

            return (constructedString);

        }
        /// <summary>
        /// Convertit un string en un array d'octets UTF8
        /// </summary>
        /// <param name="pXmlString"></param>
        /// <returns></returns>
        public byte[] StringToUTF8ByteArray(string pXmlString)
        {

            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            byte[] byteArray = encoding.GetBytes(pXmlString);

            return byteArray;
        }
        /// <summary>
        /// Returns this configuration as indented UTF-8 XML. If serialization throws, the initial
        /// empty string is returned instead.
        /// </summary>
        public string save()
        {
            string res = "";
            try
            {
                // sérialiser
                MemoryStream ms = new MemoryStream();
                XmlSerializer theSerializer = new XmlSerializer(typeof(TVTConfig));
                XmlTextWriter xw = new XmlTextWriter(ms, Encoding.UTF8);
                xw.Formatting = Formatting.Indented;
                // sérialiser 
                theSerializer.Serialize(xw, this);
                // BaseStream is the same MemoryStream passed to the writer, so ToArray copies all
                // the serialized bytes.
                ms = (MemoryStream)xw.BaseStream;
                res = UTF8ByteArrayToString(ms.ToArray());
            }
            catch (Exception ex)
            {
                string error = "fail to save error:" + ex.Message;
            }
            return res;
        }
    }
    /// <summary>
    /// cItem listes des parametres dynamiques en base (tableau tvt_configuration)
    /// </summary>
    [ObfuscationAttribute(Exclude = true)]
    public class cItem
    {
        /// <summary>
        /// One named setting. All six fields are saved as child elements, and an element missing
        /// from the XML keeps its empty or zero default.
        /// </summary>
        public string name = "";
        public string val = "";
        public int type = 0;
        public int id = 0;
        public int order = 0;
        public int level = 0;
    }
    /// <summary>
    /// Wraps a list of cItem settings so they can be saved to and loaded from XML text the same way
    /// as TVTConfig, with TVTConfig2 as the root element.
    /// </summary>
    [ObfuscationAttribute(Exclude = true)]
    public class TVTConfig2
    {
        /// <summary>
        /// Starts empty, so a new TVTConfig2 never has a null list. Each entry is written as a
        /// cItem element inside an items wrapper.
        /// </summary>
        public List<cItem> items = new List<cItem>();
        /// <summary>
        /// Constructeur
        /// </summary>
        public TVTConfig2()
        {
        }
        /// <summary>
        /// Parses res into a new TVTConfig2, or returns null when res is null or is not valid XML
        /// for this type.
        /// </summary>
        public TVTConfig2 load(string res)
        {
            TVTConfig2 theParams = null;
            try
            {
                XmlSerializer theSerializer = new XmlSerializer(typeof(TVTConfig2));
                MemoryStream theMemoryStream = new MemoryStream(StringToUTF8ByteArray(res));
                // désérialisation
                theParams = (TVTConfig2)theSerializer.Deserialize(theMemoryStream);

            }
            catch (Exception ex)
            {
                string error = "fail to load error:" + ex.Message;
            }
            // renvoyer le résultat
            return theParams;
        }
        /// <summary>
        /// Encode array of bytes(UTF8)  to string
        /// </summary>
        /// <param name="characters"></param>
        /// <returns></returns>
        public string UTF8ByteArrayToString(byte[] characters)
        {

            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            string constructedString = encoding.GetString(characters, 0, characters.Length);

            return (constructedString);

        }
        /// <summary>
        /// Convertit un string en un array d'octets UTF8
        /// </summary>
        /// <param name="pXmlString"></param>
        /// <returns></returns>
        public byte[] StringToUTF8ByteArray(string pXmlString)
        {

            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            byte[] byteArray = encoding.GetBytes(pXmlString);

            return byteArray;
        }
        /// <summary>
        /// Returns the items as indented UTF-8 XML, or an empty string when serialization throws.
        /// </summary>
        public string save()
        {
            string res = "";
            try
            {
                // sérialiser
                MemoryStream ms = new MemoryStream();
                XmlSerializer theSerializer = new XmlSerializer(typeof(TVTConfig2));
                XmlTextWriter xw = new XmlTextWriter(ms, Encoding.UTF8);
                xw.Formatting = Formatting.Indented;
                // sérialiser 
                theSerializer.Serialize(xw, this);
                ms = (MemoryStream)xw.BaseStream;
                res = UTF8ByteArrayToString(ms.ToArray());
            }
            catch (Exception ex)
            {
                string error = "fail to save error:" + ex.Message;
            }
            return res;
        }
    }
    /// <summary>
    /// Commande de Scan de la base de données renvoit une liste de bases de donnnées avec l'id dedans
    /// </summary>
    [ObfuscationAttribute(Exclude = true)]
    public class verifieDatabaseResultItem
    {
        /// <summary>
        /// Auto-properties are serialized like fields, as id and name child elements.
        /// </summary>
        public int id
        {
            get;
            set;
        }
        public string name
        {
            get;
            set;
        }
    }
    /// <summary>
    /// Gathers database entries found by a scan, together with the first source name reported.
    /// </summary>
    [ObfuscationAttribute(Exclude = true)]
    public class verifieDatabaseResult
    {
        public List<verifieDatabaseResultItem> items
        {
            get; set;
        }
        public string masterDBName = "";
        public bool catchFL = false;
        /// <summary>
        /// Constructeur
        /// </summary>
        public verifieDatabaseResult()
        {
            // The list is created here because an auto-property starts null, and AjouteAListe
            // calls items.Count and Add.
            items = new List<verifieDatabaseResultItem>();
        }
        /// <summary>
        /// Adds one entry unless an entry with the same name, ignoring case, already exists. For
        /// example, adding ("db1", 1, "Main") then ("db2", 2, "MAIN") leaves masterDBName "db1" and
        /// a single item with id 1.
        /// </summary>
        public void AjouteAListe(string nameDb, int id, string name)
        {
            // Runs before the duplicate check, so the first non-empty nameDb is recorded even when
            // its item is then skipped as a duplicate. Later names never replace it.
            if (masterDBName == "" && nameDb != "")
            {
                masterDBName = nameDb;
            }
            verifieDatabaseResultItem item;
            if (items.Count != 0)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    // The comparison uses ToLower with the current culture. A duplicate ends the
                    // method without updating the stored id.
                    if (items[i].name.ToLower() == name.ToLower())
                        return;
                }
            }
            item = new verifieDatabaseResultItem();
            item.id = id;
            item.name = name;
            items.Add(item);
        }
    }
}

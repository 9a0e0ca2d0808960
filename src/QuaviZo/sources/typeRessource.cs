/*
 * Models resource types as a name, a type number, a category, a logo id and a list of typed
 * properties, and keeps a master list of them in XML. ressourceType and ressourceProperties each
 * offer a copy that duplicates the nested lists, so edits to the lists of a copy do not reach the
 * original. ressourceTypeMaster turns itself into indented UTF-8 text with saveMyXMLToString,
 * writes it through SerializeObject and write, and reads files or text back with load and
 * loadFromString, which first patch a bare root tag. Loading reports failure by returning null,
 * while a failed file write is rethrown.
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
    /// ressources: physiques (écran, prises, Hub), applications (plateau technique, GTB)
    /// Un plateau technique regroupe plusieurs ressources physiques qui ont des propriétés qui diffèrent de siteà site
    /// 
    /// </summary>
    [System.Reflection.ObfuscationAttribute(Exclude = true)]
    public class ressourceProperties
    {
        public int pnum = 0;
        public int pType = 0;
        public int uniqueID = 0;
        //  0: free aucun impact, uniqueID ne joue aucun rôle mais il doit être différent des autres, ne pas modifier pName
        //  1: slide
        //  2: ligne (une liste: une ligne par élément dans la liste (path1|||path2|||)),
        //  3: integer (value est la valeur, p5[0] est le min, p5[1] est la max

        public string pName = "";
        public List<String> pProps = new List<String>();
        //free: mettre un string descriptif
        //type slide: 
        //          0: format certificat 
        //              p4[0] : valeur max d'impression par écran
        //              p4[1] : valeur totale d'impression

        //type ligne: 
        //              1: pdf
        //              2: slide html5 server side javascript
        //              3: pdf table, 
        //              4: pdf
        //                la liste contient les paths
        //              5: bac1
        //              6: bac2
        //              7: toner
        //              8: slide html5 client side

        //type integer: 
        //              p5[0] : min value
        //              p5[1] : min max

        public ressourceProperties copy()
        {
            // Copies the four scalar fields and builds a new pProps list with the same strings in
            // the same order, so adding or removing entries on the copy leaves the original list
            // unchanged.
            ressourceProperties srp = new ressourceProperties();

            srp.pType = pType;
            srp.uniqueID = uniqueID;
            srp.pnum = pnum;
            srp.pName = pName;
            if (pProps.Count > 0)
            {
                for (int i = 0; i < pProps.Count; i++)
                {
                    srp.pProps.Add(pProps[i]);

                }
            }

            return srp;
        }
    };

    [System.Reflection.ObfuscationAttribute(Exclude = true)]
    public class ressourceType : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged.Invoke(this,
                      new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// XmlIgnore keeps the name from being written twice; XML stores it through the public
        /// rName field, and setting Name also raises PropertyChanged.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string Name
        {
            get { return rName; }

            set { rName = value; OnPropertyChanged("Name"); }
        }

        public int rType = 0;
        public int categorie = 0;
        public string logoID = "";
        /// <summary>
        /// Assigning rName directly changes Name without raising PropertyChanged.
        /// </summary>
        public string rName = "";
        public List<ressourceProperties> props = new List<ressourceProperties>();

        public ressourceType copy()
        {
            ressourceType rt = new ressourceType();
            rt.rType = rType;
            rt.categorie = categorie;
            rt.logoID = logoID;
            rt.rName = rName;
            if (props.Count > 0)
            {
                for (int i = 0; i < props.Count; i++)
                {
                    // Each property is copied with its own copy, so the new type shares no
                    // ressourceProperties object or pProps list with this one.
                    rt.props.Add(props[i].copy());

                }
            }

            return rt;
        }
    };

    [System.Reflection.ObfuscationAttribute(Exclude = true)]
    public class ressourceTypeMaster
    {
        /// <summary>
        /// Serialized as a ressources element holding one ressourceType element per entry, each
        /// written through its public fields rType, categorie, logoID, rName and props.
        /// </summary>
        public List<ressourceType> ressources = new List<ressourceType>();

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
        /// Returns the indented XML for this instance, or an empty string after a console message
        /// if serialization throws.
        /// </summary>
        public string saveMyXMLToString()
        {
            String XmlizedString = "";
            try
            {
                MemoryStream memoryStream = new MemoryStream();
                XmlSerializer xs = new XmlSerializer(this.GetType());
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
                xmlTextWriter.Formatting = Formatting.Indented;
                xs.Serialize(xmlTextWriter, this);
                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
                XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());
            }
            catch (Exception e)
            {
                Console.WriteLine("error:" + e.Message.ToString());
            }
            return XmlizedString;
        }

        public void SerializeObject(Object pObject, string filename)
        {
            // A failed serialization gives an empty string, and the file is then left untouched.
            String XmlizedString = saveMyXMLToString();
            if (XmlizedString.Length == 0) return;
            try
            {
                StreamWriter SW;
                SW = File.CreateText(filename);
                SW.Write(XmlizedString);
                SW.Close();
                SW.Dispose();
            }
            catch (Exception e)
            {
                Console.WriteLine("error:" + e.Message.ToString());
                // After printing, the error is rethrown, so a failed file write reaches write and
                // then its caller.
                throw;
            }
        }
        /// <summary>
        /// Parses XML text into a new ressourceTypeMaster, or returns null on any error without
        /// printing anything.
        /// </summary>
        public ressourceTypeMaster loadFromString(string s)
        {
            ressourceTypeMaster test = null;
            try
            {
                // The search ignores case but the Replace is exact: only a literal
                // <ressourceTypeMaster> root tag without attributes is rewritten.
                int p = s.IndexOf("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", StringComparison.OrdinalIgnoreCase);
                // Example: <ressourceTypeMaster><ressources/> becomes an XML declaration followed
                // by <ressourceTypeMaster xmlns:xsi=... xmlns:xsd=...><ressources/>. The class has
                // no XmlRoot, so the tag is the class name and must follow any rename.
                if (p == -1) s = s.Replace("<ressourceTypeMaster>", "<?xml version=\"1.0\" encoding=\"utf-8\"?><ressourceTypeMaster xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">");

                test = new ressourceTypeMaster();

                XmlSerializer ser = new XmlSerializer(this.GetType());

                MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(s));
                test = (ressourceTypeMaster)ser.Deserialize(memoryStream);

            }
            catch (Exception e)
            {
                string logs = "in EcranCommandParams load: " + e.Message.ToString();
                test = null;
            }
            return test;
        }


        public ressourceTypeMaster load(string path)
        {
            ressourceTypeMaster srt = null;
            try
            {
                StreamReader reader = new StreamReader(path);
                string X = reader.ReadToEnd();
                reader.Close();
                reader.Dispose();

                // A file read error also yields null here, since the catch leaves srt unset.
                srt = loadFromString(X);
            }
            catch (Exception e)
            {
                string logs = "in EcranCommandParams load: " + e.Message.ToString();
            }
            return srt;
        }

        /// <summary>
        /// Saves this instance to fname: nothing is written when serialization fails, and a file
        /// write error is rethrown to the caller.
        /// </summary>
        public void write(string fname)
        {
            try
            {
                SerializeObject(this, fname);

            }
            catch (Exception e)
            {
                string logs = "error in EcranCommandParams write: " + e.Message.ToString();
                throw;
            }
        }
    };
}

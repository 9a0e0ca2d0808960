/*
 * Holds several XML-persisted data types. Each pairs public fields with XmlSerializer helpers that
 * turn it into UTF-8 XML text or files and back. Saving serializes into a memory stream through an
 * indented XmlTextWriter, decodes the bytes to a string, then returns that string or writes it
 * with File.CreateText. Loading reads the text and, when the xsi declaration is missing, adds an
 * XML declaration and the xsi and xsd namespace declarations to a bare root tag. It then
 * deserializes from a new memory stream. The load and save methods catch their own exceptions:
 * loads return null on failure, saves return an empty string or leave the file unwritten.
 */
namespace QuaviZo.sources
{
    using System;
    using System.Xml.Serialization;
    using System.Collections.Generic;
    using System.Reflection;
    using System.IO;
    using System.Text;
    using System.ComponentModel;
    using System.Web.Services;
    using System.Xml;
    using System.Xml.Schema;

    /// <summary>
    /// One feed entry. The XmlType name Item makes each entry appear as an Item element inside the
    /// Items list of TVTRSSFeed2, instead of an element named after the class.
    /// </summary>
    [ObfuscationAttribute(Exclude = true)]
    [Serializable()]
    [XmlTypeAttribute(TypeName = "Item")]
    public class TVTRSSElt2
    {
        /// <summary>
        /// All fields start as empty strings rather than null. XmlSerializer writes an empty
        /// element for each one that is still empty and omits only those set to null. After
        /// loading, any element missing from the file keeps its empty-string default.
        /// </summary>
        public string Title = "";
        public string Description = "";
        public string Category = "";
        public string Link = "";
        public string Enclosure = "";
        public string PubDate = "";
        public string Rights = "";
        public string fromName = "";
        public string fromScreenName = "";
        public string fromPicture = "";
    }

    /// <summary>
    /// A list of TVTRSSElt2 entries that saves itself to a file and can be rebuilt from one. Errors
    /// here are printed to the console, unlike TVTRSS, which builds an error message and does not
    /// print it.
    /// </summary>
    [ObfuscationAttribute(Exclude = true)]
    public class TVTRSSFeed2
    {
        /// <summary>
        /// Serialized as an Items wrapper with one Item child per entry. The list is created up
        /// front, so a new feed starts empty rather than null, and deserialization fills the list
        /// of the new instance it creates.
        /// </summary>
        public List<TVTRSSElt2> Items = new List<TVTRSSElt2>();

        /// <summary>
        /// Encode array of bytes(UTF8)  to xml string
        /// </summary>
        /// <param name="characters"></param>
        /// <returns></returns>
        public static string UTF8ByteArrayToString(byte[] characters)
        {
            // Decodes the whole array as UTF-8 with a new encoder each call. A null array makes
            // GetString throw ArgumentNullException, which this helper does not catch.
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            string constructedString = encoding.GetString(characters);

            return (constructedString);
        }
        /// <summary>
        /// Convertit un string en un array d'octets UTF8
        /// </summary>
        /// <param name="pXmlString"></param>
        /// <returns></returns>
        public static byte[] StringToUTF8ByteArray(string pXmlString)
        {
            // Encodes the string as UTF-8 so the load methods can wrap it in a MemoryStream for
            // the serializer. A null string throws ArgumentNullException here.
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            byte[] byteArray = encoding.GetBytes(pXmlString);

            return byteArray;
        }
        /// <summary>
        /// sérialisation d'un objet en XML
        /// </summary>
        /// <param name="pObject"></param>
        /// <param name="filename"></param>
        public static void SerializeObject(object pObject, string filename)
        {

            // Serializes the whole object into memory first and creates the file only after that
            // succeeds. If serialization throws, an existing file is left as it was.
            try
            {

                string XmlizedString = null;
                MemoryStream memoryStream = new MemoryStream();
                // The serializer is built for the runtime type of pObject, so any serializable
                // object can be passed. A null pObject throws at GetType and ends up in the catch
                // below.
                XmlSerializer xs = new XmlSerializer(pObject.GetType());
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream,
                                                                Encoding.UTF8);
                xmlTextWriter.Formatting = Formatting.Indented;
                xs.Serialize(xmlTextWriter, pObject);
                // BaseStream is the same MemoryStream the writer was created on, so this
                // assignment keeps the same buffer. ToArray then copies every byte written by the
                // serializer.
                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
                XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());
                // CreateText creates the file or truncates an existing one, then writes the XML
                // string in one call.
                System.IO.StreamWriter file = System.IO.File.CreateText(filename);
                file.Write(XmlizedString);
                file.Close();
                file.Dispose();

            }
            catch (Exception ex)
            {
                // Failures are only printed; nothing is rethrown or returned, so callers cannot
                // tell from the call whether the file was written.
                Console.WriteLine("error:" + ex.Message.ToString());

            }
        }
        /// <summary>
        /// Reads the file at fname and returns a new feed built from it. The instance this is
        /// called on is not changed. A missing file, unreadable text or invalid XML all lead to
        /// null, so the caller must check for null.
        /// </summary>
        public TVTRSSFeed2 load(string fname)
        {
            TVTRSSFeed2 theParams = null;
            // tenter de restaurer les TVTRSS à partir du fichier
            try
            {
                System.IO.StreamReader sr = new System.IO.StreamReader(fname);
                string res = sr.ReadToEnd();
                sr.Close();
                sr.Dispose();
                // The search for the xsi declaration ignores case. When it is missing, only an
                // exact bare "<TVTRSSFeed2>" tag is rewritten. For example, "<TVTRSSFeed2><Items>"
                // becomes an XML declaration followed by "<TVTRSSFeed2 xmlns:xsi=...
                // xmlns:xsd=...><Items>". A root tag that already has attributes is left
                // unchanged.
                int index = res.IndexOf("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", StringComparison.OrdinalIgnoreCase);
                if (index == -1)
                {
                    res = res.Replace("<TVTRSSFeed2>", "<?xml version=\"1.0\" encoding=\"utf-8\"?><TVTRSSFeed2 xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">");
                }
                theParams = new TVTRSSFeed2();
                // GetType gives the runtime type of this instance, so the serializer matches the
                // class whose load was called. The result is then cast to TVTRSSFeed2.
                XmlSerializer theSerializer = new XmlSerializer(GetType());
                MemoryStream theMemoryStream = new MemoryStream(StringToUTF8ByteArray(res));
                theParams = (TVTRSSFeed2)theSerializer.Deserialize(theMemoryStream);
            }
            // fichier non trouvé -> erreur
            catch (Exception ex)
            {
                Console.WriteLine("error: " + ex.Message.ToString());
                theParams = null;
            }
            // renvoyer le résultat
            return theParams;
        }

        /// <summary>
        /// Saves this feed to fname through SerializeObject, which reports its own errors to the
        /// console. Callers get no error signal.
        /// </summary>
        public void write(string fname)
        {
            try
            {
                SerializeObject(this, fname);
            }
            // erreur sauvegarde
            catch (Exception ex)
            {
                Console.WriteLine("error: " + ex.Message.ToString());

            }
        }

    }
    /// <summary>
    /// One configured feed entry that can notify bound views of name changes and be sorted either
    /// by id or by name. Fields marked XmlIgnore are not persisted and return to their defaults
    /// whenever the enclosing TVTRSS is loaded.
    /// </summary>
    [ObfuscationAttribute(Exclude = true)]
    public class TVTRSSElt:INotifyPropertyChanged, IComparable
    {
        /// <summary>
        /// Wraps the serialized name field but is itself ignored by XML, so the name appears in the
        /// file only once. Only setting it through this property raises PropertyChanged; assigning
        /// the name field directly does not notify listeners.
        /// </summary>
        [XmlIgnore()]
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
                OnPropertyChanged("Name");
            }

        }
        /// <summary>
        /// Exposes isActive without raising PropertyChanged, so a binding to IsActive is not
        /// refreshed when this value changes.
        /// </summary>
        [XmlIgnore()]
        public bool IsActive
        {
            get
            {
                return isActive;
            }
            set
            {
                isActive = value;
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Handlers are invoked only when at least one is attached. With no subscribers the event
        /// field is null and the call is skipped.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// These public fields are the persisted part of an entry. XmlSerializer writes them as
        /// child elements named exactly like the fields, in this declaration order.
        /// </summary>
        public int type = 0;
        public string level = "";
        public string name = "";
        public string url = "";
        public int typeFlux = 0;
        public string user = "";
        public string password = "";
        public string tagImage1 = "";
        public string tagImage2 = "";
        public string tagImage3 = "";
        public bool convertCSV = false;
        public bool convertJSON = false;
        public bool zip = false;
        public bool unzip = false;
        public bool unzipDelete = false;
        public string unzipDeleteDir = "";
        public string scheduleLevels = "";
        public int jobID = 0;
        public bool zip1 = false;
        public int scheduleLevel = 0;
        public string scheduleLevelName = "";
        public bool zip2 = false;
        /// <summary>
        /// Not saved, so every entry loaded from XML starts active.
        /// </summary>
        [XmlIgnore()]
        public bool isActive = true;
        /// <summary>
        /// Chooses the sort key in CompareTo. The mode is read from the element on which CompareTo
        /// is called, so set it on every element before sorting a list.
        /// </summary>
        [XmlIgnore()]
        public bool sortMode = false;
        /// <summary>
        /// Not saved, so ids read back as 0 after loading. Sorting by id is only meaningful once
        /// ids have been assigned in memory.
        /// </summary>
        [XmlIgnore()]
        public int id = 0;
        /// <summary>
        /// Orders by id when sortMode is false. For example, ids 3 and 7 give -1, so 3 sorts first.
        /// When sortMode is true, entries are ordered by name using an invariant-culture comparison
        /// that ignores case, so "news" and "News" compare equal (0).
        /// </summary>
        int IComparable.CompareTo(Object obj)
        {
            // The argument must be a TVTRSSElt: any other type makes the cast throw
            // InvalidCastException, and null throws NullReferenceException when its id or name is
            // read.
            TVTRSSElt c=(TVTRSSElt)obj;
            if (sortMode == false)
            {
                if (id > c.id) return 1;
                else if (id < c.id) return -1;
                else return 0;
            }
            else
            {
                return String.Compare(name, c.name, StringComparison.InvariantCultureIgnoreCase);
            }
        }
    }
    /// <summary>
    /// gère les propriétés des flux RSS
    /// </summary>
    [ObfuscationAttribute(Exclude = true)]
    public class TVTRSS
    {
        /// <summary>
        /// Root container for the feed entries. racine is saved as a plain element before the list.
        /// </summary>
        public string racine = "";
        /// <summary>
        /// Serialized as a TVTRSSElts wrapper holding one TVTRSSElt element per entry. The list
        /// starts empty, so a new TVTRSS has no entries rather than a null list.
        /// </summary>
        [XmlArray("TVTRSSElts")]
        [XmlArrayItem("TVTRSSElt")]
        public List<TVTRSSElt> elts = new List<TVTRSSElt>();
        /// <summary>
        /// Encode array of bytes(UTF8)  to xml string
        /// </summary>
        /// <param name="characters"></param>
        /// <returns></returns>
        public static string UTF8ByteArrayToString(byte[] characters)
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
        public static byte[] StringToUTF8ByteArray(string pXmlString)
        {

            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            byte[] byteArray = encoding.GetBytes(pXmlString);

            return byteArray;
        }
        /// <summary>
        /// Returns this object as indented UTF-8 XML text. If serialization fails, the error is
        /// printed and the initial empty string is returned, so an empty result means failure.
        /// </summary>
        public string saveMyXMLToString()
        {
            string constructedString = "";
            try
            {
                MemoryStream memoryStream = new MemoryStream();
                // Uses the runtime type, so the string has the same root element name that
                // loadFromString expects for this class.
                XmlSerializer xs = new XmlSerializer(GetType());
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
                xmlTextWriter.Formatting = Formatting.Indented;
                xs.Serialize(xmlTextWriter, this);
                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
                constructedString = UTF8ByteArrayToString(memoryStream.ToArray());

            }
            catch (Exception ex)
            {
                Console.WriteLine("error:" + ex.Message.ToString());

            }
            return constructedString;

        }
        /// <summary>
        /// sérialisation d'un objet en XML
        /// </summary>
        /// <param name="pObject"></param>
        /// <param name="filename"></param>
        public static void SerializeObject(object pObject, string filename)
        {
            // Works in two phases. Serialization happens first, and on failure the method returns
            // before the file is touched. The file is created only with a complete string, and
            // errors in either phase are printed without being rethrown.
            string constructedString = "";
            try
            {

                MemoryStream memoryStream = new MemoryStream();
                XmlSerializer xs = new XmlSerializer(pObject.GetType());
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream,
                                                                Encoding.UTF8);
                xmlTextWriter.Formatting = Formatting.Indented;
                xs.Serialize(xmlTextWriter, pObject);
                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
                constructedString = UTF8ByteArrayToString(memoryStream.ToArray());

            }
            catch (Exception ex)
            {
                Console.WriteLine("error:" + ex.Message.ToString());
                // Leaving here prevents File.CreateText from truncating an existing file when
                // nothing valid was produced.
                return;
            }
            try
            {
                System.IO.StreamWriter file = System.IO.File.CreateText(filename);
                file.Write(constructedString);
                file.Close();
                file.Dispose();

            }
            catch (Exception ex)
            {
                Console.WriteLine("error:" + ex.Message.ToString());

            }
        }

        /// <summary>
        /// Parses XML text into a new TVTRSS, leaving this instance untouched. A null string fails
        /// at IndexOf and, like invalid XML, yields null.
        /// </summary>
        public TVTRSS loadFromString(string s)
        {
            TVTRSS theParams = null;
            try
            {
                // Adds the namespace declarations and the XML declaration only when the xsi
                // declaration is absent (checked ignoring case), and only to an exact bare
                // "<TVTRSS>" tag.
                int index = s.IndexOf("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", StringComparison.OrdinalIgnoreCase);
                if (index == -1)
                {
                    s = s.Replace("<TVTRSS>", "<?xml version=\"1.0\" encoding=\"utf-8\"?><TVTRSS xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">");
                }
                theParams = new TVTRSS();
                XmlSerializer theSerializer = new XmlSerializer(GetType());
                MemoryStream theMemoryStream = new MemoryStream(StringToUTF8ByteArray(s));
                theParams = (TVTRSS)theSerializer.Deserialize(theMemoryStream);
            }
            catch (Exception ex)
            {
                // The message is built but not printed or stored; the only sign of failure is the
                // null return value.
                string error = "in EcranCommandParams load: " + ex.Message.ToString();
                theParams = null;
            }
            // renvoyer le résultat
            return theParams;
        }
        /// <summary>
        /// Reads the whole file at path, then applies the same root-tag rewriting and
        /// deserialization as loadFromString. A missing or unreadable file also yields null.
        /// </summary>
        public TVTRSS load(string path)
        {
            TVTRSS theParams = null;
            // tenter de restaurer les TVTRSS à partir du fichier
            try
            {
                System.IO.StreamReader sr = new System.IO.StreamReader(path);
                string res = sr.ReadToEnd();
                sr.Close();
                sr.Dispose();
                int index = res.IndexOf("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", StringComparison.OrdinalIgnoreCase);
                if (index == -1)
                {
                    res = res.Replace("<TVTRSS>", "<?xml version=\"1.0\" encoding=\"utf-8\"?><TVTRSS xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">");
                }
                theParams = new TVTRSS();
                XmlSerializer theSerializer = new XmlSerializer(GetType());
                MemoryStream theMemoryStream = new MemoryStream(StringToUTF8ByteArray(res));
                theParams = (TVTRSS)theSerializer.Deserialize(theMemoryStream);
            }
            // fichier non trouvé -> erreur
            catch (Exception ex)
            {
                string error = "in EcranCommandParams load: " + ex.Message.ToString();
                theParams = null;
            }
            // renvoyer le résultat
            return theParams;
        }

        /// <summary>
        /// Saves this object to fname through SerializeObject. Callers get no indication of success
        /// or failure.
        /// </summary>
        public void write(string fname)
        {
            try
            {
                SerializeObject(this, fname);
            }
            // erreur sauvegarde
            catch (Exception ex)
            {
                string error = "error in EcranCommandParams write: " + ex.Message.ToString();

            }
        }

    }

    /// <summary>
    /// listeChaines
    /// </summary>
    [ObfuscationAttribute(Exclude = true)]
    public class listeChaines
    {
        /// <summary>
        /// Serialized as a chaines wrapper with one chaine element per string, under a listeChaines
        /// root. The load and save methods below follow the same steps as those of TVTRSS, with
        /// listeChaines as the root tag.
        /// </summary>
        [XmlArray("chaines")]
        [XmlArrayItem("chaine")]
        public List<string> chaines = new List<string>();
        /// <summary>
        /// Encode array of bytes(UTF8)  to xml string
        /// </summary>
        /// <param name="characters"></param>
        /// <returns></returns>
        public static string UTF8ByteArrayToString(byte[] characters)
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
        public static byte[] StringToUTF8ByteArray(string pXmlString)
        {

            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            byte[] byteArray = encoding.GetBytes(pXmlString);

            return byteArray;
        }
        /// <summary>
        /// Returns the list as indented UTF-8 XML, or an empty string if serialization throws.
        /// </summary>
        public string saveMyXMLToString()
        {
            string constructedString = "";
            try
            {
                MemoryStream memoryStream = new MemoryStream();
                XmlSerializer xs = new XmlSerializer(GetType());
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
                xmlTextWriter.Formatting = Formatting.Indented;
                xs.Serialize(xmlTextWriter, this);
                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
                constructedString = UTF8ByteArrayToString(memoryStream.ToArray());

            }
            catch (Exception ex)
            {
                Console.WriteLine("error:" + ex.Message.ToString());

            }
            return constructedString;

        }
        /// <summary>
        /// sérialisation d'un objet en XML
        /// </summary>
        /// <param name="pObject"></param>
        /// <param name="filename"></param>
        public static void SerializeObject(object pObject, string filename)
        {
            // Serializes first and returns before creating the file if that fails, so an existing
            // file is only overwritten with a complete result.
            string constructedString = "";
            try
            {

                MemoryStream memoryStream = new MemoryStream();
                XmlSerializer xs = new XmlSerializer(pObject.GetType());
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream,
                                                                Encoding.UTF8);
                xmlTextWriter.Formatting = Formatting.Indented;
                xs.Serialize(xmlTextWriter, pObject);
                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
                constructedString = UTF8ByteArrayToString(memoryStream.ToArray());
            }
            catch (Exception ex)
            {
                Console.WriteLine("error:" + ex.Message.ToString());
                return;
            }
            try
            {
                System.IO.StreamWriter file = System.IO.File.CreateText(filename);
                file.Write(constructedString);
                file.Close();
                file.Dispose();

            }
            catch (Exception ex)
            {
                Console.WriteLine("error:" + ex.Message.ToString());

            }
        }

        /// <summary>
        /// Returns a new listeChaines parsed from s, or null on any failure, including a null s.
        /// </summary>
        public listeChaines loadFromString(string s)
        {
            listeChaines theParams = null;
            try
            {
                int index = s.IndexOf("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", StringComparison.OrdinalIgnoreCase);
                if (index == -1)
                {
                    // Only an exact bare "<listeChaines>" tag receives the XML declaration and the
                    // namespace declarations, and only when no xsi declaration was found.
                    s = s.Replace("<listeChaines>", "<?xml version=\"1.0\" encoding=\"utf-8\"?><listeChaines xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">");
                }
                theParams = new listeChaines();
                XmlSerializer theSerializer = new XmlSerializer(GetType());
                MemoryStream theMemoryStream = new MemoryStream(StringToUTF8ByteArray(s));
                theParams = (listeChaines)theSerializer.Deserialize(theMemoryStream);
            }
            catch (Exception ex)
            {
                string error = "in EcranCommandParams load: " + ex.Message.ToString();
                theParams = null;
            }
            // renvoyer le résultat
            return theParams;
        }
        /// <summary>
        /// Reads the file at path and deserializes it the same way as loadFromString. A missing
        /// file yields null.
        /// </summary>
        public listeChaines load(string path)
        {
            listeChaines theParams = null;
            try
            {
                System.IO.StreamReader sr = new System.IO.StreamReader(path);
                string res = sr.ReadToEnd();
                sr.Close();
                sr.Dispose();
                int index = res.IndexOf("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", StringComparison.OrdinalIgnoreCase);
                if (index == -1)
                {
                    res = res.Replace("<listeChaines>", "<?xml version=\"1.0\" encoding=\"utf-8\"?><listeChaines xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">");
                }
                theParams = new listeChaines();
                XmlSerializer theSerializer = new XmlSerializer(GetType());
                MemoryStream theMemoryStream = new MemoryStream(StringToUTF8ByteArray(res));
                theParams = (listeChaines)theSerializer.Deserialize(theMemoryStream);
            }
            // fichier non trouvé -> erreur
            catch (Exception ex)
            {
                string error = "in EcranCommandParams load: " + ex.Message.ToString();
                theParams = null;
            }
            // renvoyer le résultat
            return theParams;
        }

        /// <summary>
        /// Saves the list to fname. Errors are handled inside SerializeObject or here, never
        /// rethrown.
        /// </summary>
        public void write(string fname)
        {
            try
            {
                SerializeObject(this, fname);
            }
            // erreur sauvegarde
            catch (Exception ex)
            {
                string error = "error in EcranCommandParams write: " + ex.Message.ToString();

            }
        }

    }
    /// <summary>
    /// Client final
    /// </summary>
    [ObfuscationAttribute(Exclude = true)]
    public class ClientFinal1
    {
        /// <summary>
        /// Nullable, so the absence of a value can be told apart from 0. A loaded object keeps null
        /// when the element is missing from the XML.
        /// </summary>
        public int? DistributeurId
        {
            get;
            set;
        }
        public int? InstallateurId
        {
            get;
            set;
        }
        /// <summary>
        /// ClientFinalId defaults to 0 and the strings to empty. Values absent from loaded XML keep
        /// these defaults.
        /// </summary>
        public int ClientFinalId = 0;
        public string Societe = "";
        public string Integrateur = "";
        public string Adresse = "";
        public string CP = "";
        public string Ville = "";
        public string Pays = "";
        public string Contact = "";
        public string Mail_Contact = "";
        public string TelFixe = "";
        public string TelMobile = "";
        public string Contact_Administratif = "";
        public string Mail_Contact_A = "";
        public string TelFixe_Contact_A = "";
        public string TelMobile_Contact_A = "";
        public string Commentaires = "";
        /// <summary>
        /// Encode array of bytes(UTF8)  to xml string
        /// </summary>
        /// <param name="characters"></param>
        /// <returns></returns>
        public static string UTF8ByteArrayToString(byte[] characters)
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
        public static byte[] StringToUTF8ByteArray(string pXmlString)
        {

            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            byte[] byteArray = encoding.GetBytes(pXmlString);

            return byteArray;
        }
        /// <summary>
        /// Returns this client as indented UTF-8 XML, or an empty string when serialization throws.
        /// </summary>
        public string saveMyXMLToString()
        {
            string constructedString = "";
            try
            {
                MemoryStream memoryStream = new MemoryStream();
                XmlSerializer xs = new XmlSerializer(GetType());
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
                xmlTextWriter.Formatting = Formatting.Indented;
                xs.Serialize(xmlTextWriter, this);
                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
                constructedString = UTF8ByteArrayToString(memoryStream.ToArray());

            }
            catch (Exception ex)
            {
                Console.WriteLine("error:" + ex.Message.ToString());

            }
            return constructedString;

        }
        /// <summary>
        /// sérialisation d'un objet en XML
        /// </summary>
        /// <param name="pObject"></param>
        /// <param name="filename"></param>
        public static void SerializeObject(object pObject, string filename)
        {
            // Serializes in memory before creating the file, so a serialization failure leaves any
            // existing file untouched.
            string constructedString = "";
            try
            {

                MemoryStream memoryStream = new MemoryStream();
                XmlSerializer xs = new XmlSerializer(pObject.GetType());
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream,
                                                                Encoding.UTF8);
                xmlTextWriter.Formatting = Formatting.Indented;
                xs.Serialize(xmlTextWriter, pObject);
                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
                constructedString = UTF8ByteArrayToString(memoryStream.ToArray());
            }
            catch (Exception ex)
            {
                Console.WriteLine("error:" + ex.Message.ToString());
                return;
            }
            try
            {
                System.IO.StreamWriter file = System.IO.File.CreateText(filename);
                file.Write(constructedString);
                file.Close();
                file.Dispose();

            }
            catch (Exception ex)
            {
                Console.WriteLine("error:" + ex.Message.ToString());

            }
        }

        /// <summary>
        /// Returns a new ClientFinal1 parsed from s, or null when s is null or the XML cannot be
        /// deserialized into this type.
        /// </summary>
        public ClientFinal1 loadFromString(string s)
        {
            ClientFinal1 theParams = null;
            try
            {
                int index = s.IndexOf("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", StringComparison.OrdinalIgnoreCase);
                if (index == -1)
                {
                    // Rewrites only an exact bare "<ClientFinal1>" tag, and only when no xsi
                    // declaration is present (checked ignoring case).
                    s = s.Replace("<ClientFinal1>", "<?xml version=\"1.0\" encoding=\"utf-8\"?><ClientFinal1 xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">");
                }
                theParams = new ClientFinal1();
                XmlSerializer theSerializer = new XmlSerializer(GetType());
                MemoryStream theMemoryStream = new MemoryStream(StringToUTF8ByteArray(s));
                theParams = (ClientFinal1)theSerializer.Deserialize(theMemoryStream);
            }
            catch (Exception ex)
            {
                string error = "in EcranCommandParams load: " + ex.Message.ToString();
                theParams = null;
            }
            // renvoyer le résultat
            return theParams;
        }
        /// <summary>
        /// Reads the file at path and deserializes it the same way as loadFromString. Any read or
        /// parse error yields null.
        /// </summary>
        public ClientFinal1 load(string path)
        {
            ClientFinal1 theParams = null;
            try
            {
                System.IO.StreamReader sr = new System.IO.StreamReader(path);
                string res = sr.ReadToEnd();
                sr.Close();
                sr.Dispose();
                int index = res.IndexOf("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", StringComparison.OrdinalIgnoreCase);
                if (index == -1)
                {
                    res = res.Replace("<ClientFinal1>", "<?xml version=\"1.0\" encoding=\"utf-8\"?><ClientFinal1 xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">");
                }
                theParams = new ClientFinal1();
                XmlSerializer theSerializer = new XmlSerializer(GetType());
                MemoryStream theMemoryStream = new MemoryStream(StringToUTF8ByteArray(res));
                theParams = (ClientFinal1)theSerializer.Deserialize(theMemoryStream);
            }
            // fichier non trouvé -> erreur
            catch (Exception ex)
            {
                string error = "in EcranCommandParams load: " + ex.Message.ToString();
                theParams = null;
            }
            // renvoyer le résultat
            return theParams;
        }

        /// <summary>
        /// Saves this client to fname. Callers receive no error signal.
        /// </summary>
        public void write(string fname)
        {
            try
            {
                SerializeObject(this, fname);
            }
            // erreur sauvegarde
            catch (Exception ex)
            {
                string error = "error in EcranCommandParams write: " + ex.Message.ToString();

            }
        }

    }

}

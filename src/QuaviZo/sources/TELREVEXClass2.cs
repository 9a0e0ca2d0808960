/*
 * Declares XML-persisted records for display screens and media exchange, plus plain data classes
 * for list and field edits. EcranCommandParams and medialooksExchange each carry their own
 * helpers: load reads a file and returns a fresh deserialized object or null, and write renders
 * the current object as indented UTF-8 XML into a file. EcranCommandParams.load first patches
 * files that lack the standard XML schema-instance namespace declaration so they can still be
 * deserialized. messageFile exposes its string list through a property that raises a change
 * notification when the list is replaced.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace QuaviZo.sources  {
    [System.Reflection.Obfuscation(Exclude = true)]
    [XmlRoot("TVTSInfoFile")]
    public class TVTSInfoFile {

        /// <summary>
        /// There is no initializer, so a new instance holds DateTime.MinValue until the field is
        /// set or loaded.
        /// </summary>
        public DateTime date;

        public string name = "";
        public int type = 0;
        public long len = 0;
        public int v1 = 0;
        public int v2 = 0;
        public string s1 = "";
        public int id = 0;
        /// <summary>
        /// Both hours start at 3 rather than 0, so an object built in code, or loaded from XML that
        /// lacks these elements, gets 3 for each.
        /// </summary>
        public int startHour = 3;
        public int endHour = 3;
        public int ChangeOnlyAfterEndOfCycle = 0;
        public string XMLScreenOn = "";
        public string XMLScreenOff = "";
        public string XMLScreenState = "";
        public int playlistMode = 0;
        public bool iptv = false;
        public string iptvDir = "";
        public string emergencyDatabase = "";
        public string SamsungScreenCommand = "";
        public int scheduleLevelId = 0;
        public int generalSwitchOff = 0;

        /// <summary>
        /// Written as a Fields wrapper element containing one Field element per entry, so renaming
        /// the C# field does not change the XML.
        /// </summary>
        [System.Xml.Serialization.XmlArrayAttribute("Fields")]
        [System.Xml.Serialization.XmlArrayItemAttribute("Field")]
        public List<TVTSInfoFileDesign> fields = new List<TVTSInfoFileDesign>();

        /// <summary>
        /// every and pel are runtime-only and are left at 0 and null after loading.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int every = 0;

        [System.Xml.Serialization.XmlIgnore]
        public TELREVEXPublishElt pel = null;
    }



    [System.Reflection.Obfuscation(Exclude = true)]
    [XmlRoot("EcranCommandParams")]
    public class EcranCommandParams {


        /// <summary>
        /// Each XmlElement attribute fixes the element name to the current field name, so the XML
        /// layout stays the same even if a field is renamed.
        /// </summary>
        [System.Xml.Serialization.XmlElement("duration")]
        public int duration;

        [System.Xml.Serialization.XmlElement("command")]
        public string command;

        [System.Xml.Serialization.XmlElement("hwnd")]
        public int hwnd;

        [System.Xml.Serialization.XmlElement("typeCommande")]
        public int typeCommande;

        [System.Xml.Serialization.XmlElement("nomGrille")]
        public string nomGrille;

        [System.Xml.Serialization.XmlElement("nomDiffuseur")]
        public string nomDiffuseur;

        [System.Xml.Serialization.XmlElement("scheduleLevel")]
        public string scheduleLevel;

        [System.Xml.Serialization.XmlElement("ID")]
        public int ID;




        /// <summary>
        /// Sets every field except hwnd explicitly, and hwnd keeps the int default of 0. The
        /// strings start empty rather than null, so a fresh object serializes them as empty
        /// elements instead of leaving them out.
        /// </summary>
        public EcranCommandParams() {
            this.duration = 0;
            this.command = "";
            this.typeCommande = 0;
            this.nomGrille = "";
            this.nomDiffuseur = "";
            this.scheduleLevel = "";
            this.ID = 0;
        }


        /// <summary>
        /// Decodes the full array with a non-validating UTF8Encoding, which substitutes replacement
        /// characters for invalid bytes instead of throwing.
        /// </summary>
        public static string UTF8ByteArrayToString(Byte[] characters) {

            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            String constructedString = encoding.GetString(characters, 0, characters.Length);
            return (constructedString);
        }

        public static Byte[] StringToUTF8ByteArray(string pXmlString) {
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            Byte[] byteArray = encoding.GetBytes(pXmlString);
            return byteArray;
        }

        /// <summary>
        /// Serialization and the file write are caught separately. If serialization fails, the file
        /// is left as it was.
        /// </summary>
        public static void SerializeObject(object pObject, string filename) {

            String pXmlizedString = "";
            try {
                System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
                XmlSerializer xs = new XmlSerializer(pObject.GetType());
                System.Xml.XmlTextWriter xmlTextWriter = new System.Xml.XmlTextWriter(memoryStream, System.Text.Encoding.UTF8);
                xmlTextWriter.Formatting = System.Xml.Formatting.Indented;
                xs.Serialize(xmlTextWriter, pObject);
                memoryStream = (System.IO.MemoryStream)xmlTextWriter.BaseStream;
                pXmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());

            } catch (Exception e) {
                System.Console.WriteLine("error:" + e.Message.ToString());
                return;
            }

            try {

                // File.CreateText truncates an existing file or creates a new one. A failure here,
                // such as a missing directory or a locked file, is only printed.
                System.IO.StreamWriter sr = System.IO.File.CreateText(filename);
                sr.Write(pXmlizedString);
                sr.Close();
                sr.Dispose();
            } catch (Exception e) {
                System.Console.WriteLine("error:" + e.Message.ToString());
            }
        }


        /// <summary>
        /// Returns a new object parsed from path, or null if the file cannot be read or parsed.
        /// Errors go to the debug output rather than the console, and this instance is left
        /// unchanged.
        /// </summary>
        public EcranCommandParams load(string path) {

            EcranCommandParams c = null;
            try {
                System.IO.StreamReader sr = new System.IO.StreamReader(path);
                string str = sr.ReadToEnd();
                sr.Close();
                sr.Dispose();

                // Searches the whole text for the schema-instance namespace declaration, ignoring
                // case. When it is missing, only the exact bare opening tag is replaced, with an
                // XML declaration plus the xsi and xsd namespace declarations; a root tag that
                // carries other attributes or whitespace is left as it was.
                int n0 = str.IndexOf("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", StringComparison.OrdinalIgnoreCase);
                if (n0 == -1) {
                    str = str.Replace("<EcranCommandParams>", "<?xml version=\"1.0\" encoding=\"utf-8\"?><EcranCommandParams xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">");
                }

                c = new EcranCommandParams();
                XmlSerializer xs = new XmlSerializer(this.GetType());
                System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(StringToUTF8ByteArray(str));
                c = (EcranCommandParams)xs.Deserialize(memoryStream);

            } catch (Exception e) {
                System.Diagnostics.Debug.WriteLine("in EcranCommandParams load: " + e.Message.ToString());
                c = null;
            }
            return (c);
        }

        public void write(string fname) {
            try {
                SerializeObject(this, fname);
            } catch (Exception e) {
                System.Diagnostics.Debug.WriteLine("error in EcranCommandParams write: " + e.Message.ToString());
            }
        }


    }
    /// <summary>
    /// One line of a medialooksExchange, serialized as an element inside lignes; all its fields are
    /// plain values with zero or empty defaults.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    [XmlRoot("medialooksExchangeLigne")]
    public class medialooksExchangeLigne {
        public int type = 0;
        public int compteur = 0;
        public int place = 0;
        public int pe = 0;
        public int ps = 0;
        public int duration = 0;
        public string filename = "";
    }

    [System.Reflection.Obfuscation(Exclude = true)]
    [XmlRoot("medialooksExchange")]
    public class medialooksExchange {
        public int type = 0;
        public int id = 0;
        /// <summary>
        /// Each entry is written as a medialooksExchangeLigne element inside a lignes element.
        /// </summary>
        public List<medialooksExchangeLigne> lignes = new List<medialooksExchangeLigne>();
        public static string UTF8ByteArrayToString(Byte[] characters) {

            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            String constructedString = encoding.GetString(characters, 0, characters.Length);
            return (constructedString);
        }

        public static Byte[] StringToUTF8ByteArray(string pXmlString) {
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            Byte[] byteArray = encoding.GetBytes(pXmlString);
            return byteArray;
        }

        /// <summary>
        /// Uses the same two-stage write as EcranCommandParams: a serialization error returns
        /// before the file is touched, while a write error is printed after the file may already
        /// have been created or truncated.
        /// </summary>
        public static void SerializeObject(object pObject, string filename) {

            String pXmlizedString = "";
            try {
                System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
                XmlSerializer xs = new XmlSerializer(pObject.GetType());
                System.Xml.XmlTextWriter xmlTextWriter = new System.Xml.XmlTextWriter(memoryStream, System.Text.Encoding.UTF8);
                xmlTextWriter.Formatting = System.Xml.Formatting.Indented;
                xs.Serialize(xmlTextWriter, pObject);
                memoryStream = (System.IO.MemoryStream)xmlTextWriter.BaseStream;
                pXmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());

            } catch (Exception e) {
                System.Console.WriteLine("error:" + e.Message.ToString());
                return;
            }

            try {

                System.IO.StreamWriter sr = System.IO.File.CreateText(filename);
                sr.Write(pXmlizedString);
                sr.Close();
                sr.Dispose();
            } catch (Exception e) {
                System.Console.WriteLine("error:" + e.Message.ToString());
            }
        }



        /// <summary>
        /// Reads the file and deserializes a new medialooksExchange, returning null on any read or
        /// parse error; this instance is not changed.
        /// </summary>
        public medialooksExchange load(string fname) {
            medialooksExchange t = null;
            try {

                System.IO.StreamReader sr = new System.IO.StreamReader(fname);
                string str = sr.ReadToEnd();
                sr.Close();
                sr.Dispose();
                t = new medialooksExchange();
                XmlSerializer xs = new XmlSerializer(this.GetType());
                System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(StringToUTF8ByteArray(str));
                t = (medialooksExchange)xs.Deserialize(memoryStream);

            } catch (Exception e) {
                System.Console.WriteLine("error: " + e.Message.ToString());
                t = null;
            }
            return (t);
        }

        public void write(string fname) {
            try {
                medialooksExchange.SerializeObject(this, fname);
            } catch (Exception e) {
                System.Console.WriteLine("error: " + e.Message.ToString());
            }
        }
    }


    /// <summary>
    /// valiseAModifIDListe nests its valiseAModifIDListe1 entries in vAL_vAL1, while
    /// valiseAModifIDListeDef keeps both kinds as separate flat lists. Nothing in these classes
    /// ties the numeroListe values of the two together.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class valiseAModifIDListe {
        public int CompteurLRD = 0;
        public int numeroListe = 0;
        public int type = 0;
        public int classement = 0;
        public string designation = "";
        public int defaultValue = 0;
        public List<valiseAModifIDListe1> vAL_vAL1 = new List<valiseAModifIDListe1>();
        public int Action = 0;
    }

    [System.Reflection.Obfuscation(Exclude = true)]
    public class valiseAModifIDListe1 {
        public int CompteurLR = 0;
        public int numeroListe = 0;
        public int ordre = 0;
        public string Nom = "";
        public int Action = 0;
    }

    [System.Reflection.Obfuscation(Exclude = true)]
    public class valiseAModifIDListeDef {
        public List<valiseAModifIDListe> vAL = new List<valiseAModifIDListe>();
        public List<valiseAModifIDListe1> vAL1 = new List<valiseAModifIDListe1>();
    }

    /// <summary>
    /// A plain record with zero or empty defaults; oldTypeChamp sits beside typeChamp so both
    /// values travel in the same XML entry.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class valiseAModifIDRens {
        public int CompteurNomsChamps = 0;
        public int ordreChamp = 0;
        public string nomsChamp = "";
        public int typeChamp = 0;
        public int oldTypeChamp = 0;
        public int typeCategorieID = 0;
        public int Action = 0;
        public string paramSEI = "";
    }

    [System.Reflection.Obfuscation(Exclude = true)]
    public class valiseAModifIDRensDef {
        public List<valiseAModifIDRens> vAL = new List<valiseAModifIDRens>();
    }



    /// <summary>
    /// Only the public field mil is written to XML; the Mil property is ignored so that the list is
    /// not serialized twice.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class messageFile : System.ComponentModel.INotifyPropertyChanged {
        public List<String> mil = new List<String>();
        [System.Xml.Serialization.XmlIgnore]
        public List<String> Mil {
            get { return mil; }
            // PropertyChanged is raised only when the whole list is replaced through this setter.
            // Adding or removing items, or assigning the mil field directly, sends no
            // notification.
            set {
                mil = value;
                OnPropertyChanged("Mil");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(String propertyName) {
            // The delegate is copied to a local first so that an unsubscribe on another thread
            // between the null check and the call cannot leave a null handler to invoke.
            System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler) {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

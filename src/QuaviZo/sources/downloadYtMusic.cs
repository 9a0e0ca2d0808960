/*
 * Declares the data types this program exchanges, stores or serializes: lists of IPX800 entries
 * grouped under an integer batId, a per-entry record of integer fields, and a token-cache adapter
 * for MSAL. It also declares XML-serializable classes for a downloaded-file record, a generic
 * parameter block and a command document. The token-cache adapter keeps the serialized cache in
 * memory as a base64 data-URL string and flags when it changes, so the owner can persist it
 * elsewhere. GeneralParams and TELREVEXCommand each carry their own copies of the same UTF-8 and
 * XmlSerializer helpers, and they load from files or strings that may lack namespace declarations.
 * Every failure in these helpers is written to the console instead of being thrown.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Web;
using System.Web.Http;
using System.IdentityModel.Tokens;
using System.Linq;
using System.Net.Http;

using System.Web.UI;

using System.Net.Http.Formatting;



using QuaviZo.sources;


using System.IO;
using System.Web.Hosting;

using System.Linq.Expressions;

using System.Data.SqlServerCe;
using System.Data;


using System.Security.Principal;
using System.Web.Script.Serialization;
using Microsoft.Identity.Client;
using System.Xml;
using System.ComponentModel;
using System.Xml.Serialization;

namespace QuaviZo.sources
    {
        #region Datas

        /// <summary>
        /// Groups a list of IPX800 entries with a batId and two zigbee sensor ids; the ids are all
        /// 0 until they are set.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public class domoticServerExchangeBat
        {
            /// <summary>
            /// The constructor creates this list, so a new instance starts with an empty list
            /// rather than null.
            /// </summary>
            public List<IPX800> ipx800s {get;set;}
            public int batId { get; set; }
            public int zigbeeCapteur { get; set; }
            public int zigbeeCapteurLum { get; set; }



            public domoticServerExchangeBat()
            {
                ipx800s = new List<IPX800>();
                batId = 0;
                zigbeeCapteurLum = 0;
                zigbeeCapteur = 0;
            }

        } //class domoticServerExchangeBat

        /// <summary>
        /// Top-level container holding one domoticServerExchangeBat per batId entry.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public class domoticServerExchange
        {
            public List<domoticServerExchangeBat> domBats { get; set; }

            /// <summary>
            /// The list starts empty, so callers can add to it without a null check.
            /// </summary>
            public domoticServerExchange()
            {
                domBats = new List<domoticServerExchangeBat>();
            }
        }; //class domoticServerExchange


        /// <summary>
        /// Record keyed by ipxId that also carries an ipxBatId and four integer fields, all of
        /// which start at 0.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public class nsDataExchangeIPX
        {
            public int ipxId { get; set; }
            public int ipxBatId { get; set; }
            public int O1 { get; set; }
            public int O2 { get; set; }
            public int I1 { get; set; }
            public int I2 { get; set; }



            public nsDataExchangeIPX()
            {
                ipxId = 0;
                ipxBatId = 0;
                O1 = 0;
                O2 = 0;
                I1 = 0;
                I2 = 0;
            }

        } //class nsDataExchangeIPX

        /// <summary>
        /// Wrapper around a list of nsDataExchangeIPX records.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public class nsDataExchange
        {
            /// <summary>
            /// There is no constructor, so this list is null until it is assigned or filled by a
            /// deserializer.
            /// </summary>
            public List<nsDataExchangeIPX> ipxs { get; set; }
        }; //class nsDataExchange

        #endregion

    #region Microsoft

        #region SCENARIO 2 [For Production] - Per-User persistence for Web Apps

        /// <summary>
        /// Adapts an MSAL token cache to in-memory string storage. Call EnableSerialization once on
        /// the ITokenCache; after that, MSAL calls BeforeAccessNotification to load from token and
        /// AfterAccessNotification to write back into token.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        class TokenCacheHelper
        {

            /// <summary>
            /// Path to the token cache
            /// </summary>
            public readonly string CacheFilePath = System.Reflection.Assembly.GetExecutingAssembly().Location + ".msalcache.bin3";
            /// <summary>
            /// Per-instance lock that keeps a load and a store on the same instance from running at
            /// the same time.
            /// </summary>
            private readonly object FileLock = new object();
            /// <summary>
            /// Serialized cache as a data URL, for example bytes {1,2,3} become
            /// "data:application/octet-stream;base64,AQID". An empty string or null means there is
            /// no saved cache yet.
            /// </summary>
            public string token = "";
            /// <summary>
            /// Set to true after each successful write-back and never cleared here, so the owner
            /// can check it, persist token and reset the flag.
            /// </summary>
            public bool changed = false;
            /// <summary>
            /// Holds the message of the most recent exception from either callback; it is not
            /// cleared on later success.
            /// </summary>
            public string error = "";
            /// <summary>
            /// Loads the cache from token before MSAL reads it; exceptions from decoding or
            /// deserializing are stored in error instead of propagating into MSAL.
            /// </summary>
            public void BeforeAccessNotification(TokenCacheNotificationArgs args)
            {
                lock (FileLock)
                {
                    try
                    {
                        if (token != "" && token != null)
                        {
                            String pref = "data:application/octet-stream;base64,";
                            // A non-empty token that lacks this prefix is skipped, and the cache
                            // is left as it is.
                            if (token.StartsWith(pref))
                            {
                                // The prefix is 37 characters long, so everything after the comma
                                // is the base64 payload.
                                String content = token.Substring(pref.Length);
                                Byte[] buffer = Convert.FromBase64String(content);
                                // shouldClearExistingCache false merges the stored entries into
                                // whatever the cache already holds.
                                args.TokenCache.DeserializeMsalV3(buffer, shouldClearExistingCache: false);
                            }
                        }
                        else
                        {
                            args.TokenCache.DeserializeMsalV3(null, shouldClearExistingCache: false);
                        }
                    }
                    catch (Exception e)
                    {
                        error = e.Message.ToString();
                    }

                }
            }

            /// <summary>
            /// Runs after MSAL touches the cache and stores it back into token only when MSAL
            /// reports a change, so a read-only access leaves token and changed untouched.
            /// </summary>
            public void AfterAccessNotification(TokenCacheNotificationArgs args)
            {
                // if the access operation resulted in a cache update
                if (args.HasStateChanged)
                {
                    lock (FileLock)
                    {
                        try
                        {
                            // reflect changes in the persistent store
                            Byte[] buffer;
                            buffer = args.TokenCache.SerializeMsalV3();
                            // Uses the same prefix that BeforeAccessNotification strips, so the
                            // value round-trips between the two callbacks.
                            token = "data:application/octet-stream;base64," + Convert.ToBase64String(buffer);
                            changed = true;
                        }
                        catch (Exception e)
                        {
                            error = e.Message.ToString();
                        }

                    }
                }
            }

            /// <summary>
            /// Initializes the cache against a storage mechanism
            /// For this, the following callbacks are registered:
            /// BeforeAccess - called before any library method accesses the cache
            /// AfterAccess - called after any library method accesses the cache
            /// </summary>
            /// <param name="tokenCache">the cache to serialize</param>
            public void EnableSerialization(ITokenCache tokenCache)
            {
                // Both callbacks must be registered on the same instance, because they share token
                // and FileLock.
                tokenCache.SetBeforeAccess(BeforeAccessNotification);
                tokenCache.SetAfterAccess(AfterAccessNotification);
            }
        }

        #endregion SCENARIO 2


        #endregion

        #region YouTube

        /// <summary>
        /// XML record for one downloaded file; the comment block below shows the expected element
        /// layout.
        /// </summary>
        [XmlRoot("ytDownloadedFile")]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class ytDownloadedFile : INotifyPropertyChanged
    {
        /*<ytDownloadedFile>
         * <name>xxxxxx</name>
         * <status>3</status>
         * <statusError></statusError>
         * <filename>toto.mp4</filename>
         * <downloadUrl>xxxx</url>
         * <extension>mp4</extension>*/
        public string _name = "";
        public string name { get { return _name; } set { } }
        public string _downloadUrl = "";
        public string _extension = "";
        public int _status = 0;
        public int status { get { return _status; } set { } }
        public string _statusError = "";
        public string _filename = "";

        /// <summary>
        /// diffusion is the only property here whose setter stores its value.
        /// </summary>
        public int _diffusion = 0;
        public int diffusion
        {
            get
            {
                return _diffusion;
            }
            set
            {
                _diffusion = value;
            }
        }


            public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when at least one handler is attached.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        }




        #endregion



    #region XmlMedia

        /// <summary>
        /// Generic parameter block serialized as &lt;generalParams&gt;: an integer com, ten string
        /// slots, ten integer slots, and a string list and an integer list. The constructor sets
        /// every slot to "" or 0 and both lists to empty, so a fresh instance serializes with no
        /// missing elements.
        /// </summary>
        [XmlRoot("generalParams")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public class GeneralParams
        {
            public int com ;
            public string command1;
            public string command2;
            public string command3;
            public string command4;
            public string command5;
            public string command6;
            public string command7;
            public string command8;
            public string command9;
            public string command10;
            public int var1;
            public int var2;
            public int var3;
            public int var4;
            public int var5;
            public int var6;
            public int var7;
            public int var8;
            public int var9;
            public int var10;
            public List<String> list;
            public List<int> listi;


            public GeneralParams()
            {
                com = 0;
                command1 = "";
                command2 = "";
                command3 = "";
                command4 = "";
                command5 = "";
                command6 = "";
                command7 = "";
                command8 = "";
                command9 = "";
                command10 = "";
                var1 = 0;
                var2 = 0;
                var3 = 0;
                var4 = 0;
                var5 = 0;
                var6 = 0;
                var7 = 0;
                var8 = 0;
                var9 = 0;
                var10 = 0;
                list = new List<String>();
                listi = new List<int>();
            }

            /// <summary>
            /// Returns a new instance with every field copied. The lists are rebuilt item by item,
            /// so adding to or removing from a list in the copy does not affect the original.
            /// </summary>
            public GeneralParams copie()
            {
                GeneralParams cp = new GeneralParams();

                cp.com = com;
                cp.command1 = command1;
                cp.command2 = command2;
                cp.command3 = command3;
                cp.command4 = command4;
                cp.command5 = command5;
                cp.command6 = command6;
                cp.command7 = command7;
                cp.command8 = command8;
                cp.command9 = command9;
                cp.command10 = command10;
                cp.var1 = var1;
                cp.var2 = var2;
                cp.var3 = var3;
                cp.var4 = var4;
                cp.var5 = var5;
                cp.var6 = var6;
                cp.var7 = var7;
                cp.var8 = var8;
                cp.var9 = var9;
                cp.var10 = var10;

                // A null or empty source list leaves the copy with the empty list created by its
                // constructor.
                if ((list != null) && (list.Count > 0))
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        cp.list.Add(list[i]);
                    }
                }

                if ((listi != null) && (listi.Count > 0))
                {
                    for (int i = 0; i < listi.Count; i++)
                    {
                        cp.listi.Add(listi[i]);
                    }
                }
                return cp;
            }

            /// <summary>
            /// Decodes the whole array as UTF-8; a null array throws.
            /// </summary>
            public static String UTF8ByteArrayToString(Byte[] characters)
            {

                System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
                String constructedString = encoding.GetString(characters, 0, characters.Length);
                return (constructedString);
            }

            /// <summary>
            /// Encodes with UTF-8; the result has no byte-order mark.
            /// </summary>
            public static Byte[] StringToUTF8ByteArray(String pXmlString)
            {
                System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
                Byte[] byteArray = encoding.GetBytes(pXmlString);
                return byteArray;
            }

            /// <summary>
            /// The two steps fail independently. If serialization throws, the method returns before
            /// the second step, so the file is left as it was.
            /// </summary>
            public static void SerializeObject(Object pObject, String filename)
            {
                String XmlizedString = "";
                try
                {
                    MemoryStream memoryStream = new MemoryStream();
                    XmlSerializer xs = new XmlSerializer(pObject.GetType());
                    System.Xml.XmlTextWriter xmlTextWriter = new System.Xml.XmlTextWriter(memoryStream, System.Text.Encoding.UTF8);
                    xmlTextWriter.Formatting = System.Xml.Formatting.Indented;
                    xs.Serialize(xmlTextWriter, pObject);
                    // BaseStream is the memoryStream passed in above; the cast only recovers it so
                    // its bytes can be read.
                    memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
                    XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());
                }
                catch (Exception e)
                {
                    System.Console.WriteLine("error:" + e.Message.ToString());
                    return;
                }

                try
                {
                    // CreateText creates the file or truncates an existing one before writing.
                    System.IO.StreamWriter sw = System.IO.File.CreateText(filename);
                    sw.Write(XmlizedString);
                    sw.Close();
                    sw.Dispose();
                }
                catch (Exception e)
                {
                    System.Console.WriteLine("error:" + e.Message.ToString());
                }
            }

            /// <summary>
            /// Same serialization as SerializeObject, but returns the indented XML text; the result
            /// is "" if serialization fails.
            /// </summary>
            public String SerializeObjectToString()
            {
                String XmlizedString = "";
                try
                {
                    MemoryStream memoryStream = new MemoryStream();
                    XmlSerializer xs = new XmlSerializer(GetType());
                    System.Xml.XmlTextWriter xmlTextWriter = new System.Xml.XmlTextWriter(memoryStream, System.Text.Encoding.UTF8);
                    xmlTextWriter.Formatting = System.Xml.Formatting.Indented;
                    xs.Serialize(xmlTextWriter, this);
                    memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
                    XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());

                }
                catch (Exception e)
                {
                    System.Console.WriteLine("error:" + e.Message.ToString());
                }
                return XmlizedString;
            }

            /// <summary>
            /// Reads an XML file and returns a new GeneralParams; this instance is not modified.
            /// Elements missing from the file keep the constructor defaults; for example,
            /// "&lt;generalParams&gt;&lt;com&gt;1&lt;/com&gt;&lt;/generalParams&gt;" yields com = 1
            /// and every string slot "".
            /// </summary>
            public GeneralParams load(String fname)
            {
                GeneralParams gp = null;
                try
                {
                    System.IO.StreamReader objStreamReader = new System.IO.StreamReader(fname);
                    String x = objStreamReader.ReadToEnd();
                    objStreamReader.Close();
                    objStreamReader.Dispose();
                    // The search ignores case, but the Replace below matches the exact text
                    // "<generalParams>" only.
                    int pos = x.IndexOf("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", StringComparison.OrdinalIgnoreCase);
                    if (pos == -1)
                    {
                        // Text without the XML Schema instance namespace gets an XML declaration
                        // and both namespace declarations added to its bare root tag; a root tag
                        // that already has attributes is left unchanged.
                        x = x.Replace("<generalParams>", "<?xml version=\"1.0\" encoding=\"utf-8\"?><generalParams xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">");
                    }

                    // gp is assigned before Deserialize, so when only deserialization fails the
                    // caller gets this default instance. A failure while reading the file returns
                    // null.
                    gp = new GeneralParams();
                    XmlSerializer ser = new XmlSerializer(GetType());
                    MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(x));
                    gp = (GeneralParams)ser.Deserialize(memoryStream);
                }
                catch (Exception e)
                {
                    Console.WriteLine("error: " + e.Message.ToString());
                }
                return gp;
            }

            /// <summary>
            /// SerializeObject already catches and logs its own errors, so in normal use this outer
            /// handler sees nothing.
            /// </summary>
            public void write(String fname)
            {
                try
                {
                    SerializeObject(this, fname);
                }
                catch (Exception e)
                {
                    Console.WriteLine("error: " + e.Message.ToString());
                }
            }
            /// <summary>
            /// Same parsing as load, but from a string already in memory; unlike load, any failure
            /// returns null.
            /// </summary>
            public GeneralParams loadFromString(String s)
            {
                GeneralParams gp = null;
                try
                {
                    int pos = s.IndexOf("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", StringComparison.OrdinalIgnoreCase);
                    if (pos == -1)
                    {
                        s = s.Replace("<generalParams>", "<?xml version=\"1.0\" encoding=\"utf-8\"?><generalParams xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">");
                    }
                    gp = new GeneralParams();
                    XmlSerializer ser = new XmlSerializer(GetType());
                    MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(s));
                    gp = (GeneralParams)ser.Deserialize(memoryStream);
                }
                catch (Exception e)
                {
                    Console.WriteLine("error: " + e.Message.ToString());
                    gp = null;
                }
                return gp;
            }
        } //generalParams


        /// <summary>
        /// VALUE0 to VALUE3 share one shape (an integer TYPE, a NAME and a DOWNLOAD flag) and
        /// differ only in their XML root name.
        /// </summary>
        [XmlRoot("VALUE0")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public class TELREVEXValue0
        {
            public int TYPE = 0;
            public String NAME = "";
            /// <summary>
            /// DOWNLOAD is kept as text, with "FALSE" as its default, not as a bool.
            /// </summary>
            public String DOWNLOAD = "FALSE";
            public TELREVEXValue0()
            {
            }
        } //TELREVEXValue0


        [XmlRoot("VALUE1")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public class TELREVEXValue1
        {
            public int TYPE = 0;
            public String NAME = "";
            public String DOWNLOAD = "FALSE";
            public TELREVEXValue1()
            {
            }
        } //TELREVEXValue1

        [XmlRoot("VALUE2")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public class TELREVEXValue2
        {
            public int TYPE = 0;
            public string NAME = "";
            public String DOWNLOAD = "FALSE";
            public TELREVEXValue2()
            {
            }
        } //TELREVEXValue2

        [XmlRoot("VALUE3")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public class TELREVEXValue3
        {
            public int TYPE = 0;
            public string NAME = "";
            public string DOWNLOAD = "FALSE";
            public TELREVEXValue3()
            {
            }
        } //TELREVEXValue3

        /// <summary>
        /// Container for the four value slots and a DURATION text flag.
        /// </summary>
        [XmlRoot("VALUES")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public class TELREVEXValues
        {
            /// <summary>
            /// The four slots are null until assigned, and XmlSerializer omits a null slot, so only
            /// the assigned VALUEn elements are written.
            /// </summary>
            public TELREVEXValue0 VALUE0;
            public TELREVEXValue1 VALUE1;
            public TELREVEXValue2 VALUE2;
            public TELREVEXValue3 VALUE3;
            public string DURATION = "FALSE";
            public TELREVEXValues()
            {
            }
        }

        /// <summary>
        /// Command document whose TYPE and NAME are XML attributes on the root and whose VALUES is
        /// a child element; it has its own copies of the UTF-8 and file helpers.
        /// </summary>
        [XmlRoot("COMMAND")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public class TELREVEXCommand
        {
            /// <summary>
            /// XmlAttribute writes this field as TYPE="..." on the root element instead of as a
            /// child element.
            /// </summary>
            [System.Xml.Serialization.XmlAttribute]
            public string TYPE = "";
            [System.Xml.Serialization.XmlAttribute]
            public string NAME = "";
            /// <summary>
            /// VALUES is created at construction, so serializing a new command always writes a
            /// VALUES element.
            /// </summary>
            public TELREVEXValues VALUES = new TELREVEXValues();

            public TELREVEXCommand()
            {
            }

            public static String UTF8ByteArrayToString(Byte[] characters)
            {

                System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
                String constructedString = encoding.GetString(characters, 0, characters.Length);
                return (constructedString);
            }

            public static Byte[] StringToUTF8ByteArray(String pXmlString)
            {
                System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
                Byte[] byteArray = encoding.GetBytes(pXmlString);
                return byteArray;
            }

            /// <summary>
            /// Same two-step behaviour as GeneralParams.SerializeObject: a serialization failure
            /// returns before the file is opened, and a write failure is only logged.
            /// </summary>
            public static void SerializeObject(Object pObject, String filename)
            {
                String XmlizedString = "";
                try
                {
                    MemoryStream memoryStream = new MemoryStream();
                    XmlSerializer xs = new XmlSerializer(pObject.GetType());
                    System.Xml.XmlTextWriter xmlTextWriter = new System.Xml.XmlTextWriter(memoryStream, System.Text.Encoding.UTF8);
                    xmlTextWriter.Formatting = System.Xml.Formatting.Indented;
                    xs.Serialize(xmlTextWriter, pObject);
                    memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
                    XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());
                }
                catch (Exception e)
                {
                    System.Console.WriteLine("error:" + e.Message.ToString());
                    return;
                }

                try
                {
                    System.IO.StreamWriter sw = System.IO.File.CreateText(filename);
                    sw.Write(XmlizedString);
                    sw.Close();
                    sw.Dispose();
                }
                catch (Exception e)
                {
                    System.Console.WriteLine("error:" + e.Message.ToString());
                }
            }

            /// <summary>
            /// Reads an XML file and returns a new TELREVEXCommand, or null on any failure; this
            /// instance is not modified.
            /// </summary>
            public TELREVEXCommand load(String fname)
            {
                TELREVEXCommand vt = null;
                try
                {
                    System.IO.StreamReader objStreamReader = new System.IO.StreamReader(fname);
                    String x = objStreamReader.ReadToEnd();
                    objStreamReader.Close();
                    objStreamReader.Dispose();
                    int pos = x.IndexOf("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", StringComparison.OrdinalIgnoreCase);
                    if (pos == -1)
                    {
                        // The match includes a trailing space, so only an opening tag that is
                        // followed by attributes receives the added declarations.
                        x = x.Replace("<Command ", "<?xml version=\"1.0\" encoding=\"utf-8\"?><Command xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" ");
                    }

                    // Unlike GeneralParams.load, the catch below sets vt back to null, so a
                    // partial failure never returns this default instance.
                    vt = new TELREVEXCommand();
                    XmlSerializer ser = new XmlSerializer(GetType());
                    MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(x));
                    vt = (TELREVEXCommand)ser.Deserialize(memoryStream);
                }
                catch (Exception e)
                {
                    Console.WriteLine("error: " + e.Message.ToString());
                    vt = null;
                }
                return vt;
            }

            /// <summary>
            /// Writes this command with SerializeObject, which overwrites fname.
            /// </summary>
            public void write(String fname)
            {
                try
                {
                    SerializeObject(this, fname);
                }
                catch (Exception e)
                {
                    Console.WriteLine("error: " + e.Message.ToString());
                }
            }
        }

        #endregion
    }

/*
 * Defines the data classes that the program saves as XML or keeps on a server. They cover
 * connection and client options, fixed-size layout buffers, records for boxes, media, customers
 * and statistics, and containers for result items, horoscope signs and a credential list. Options
 * and containers go through XmlSerializer, so each public field's name, or its XmlElement name,
 * becomes its element name on disk. FDJEuro, Horoscope2 and coffreCredentialsHead each serialize
 * to indented UTF-8 in memory, decode that to a string and write it with File.CreateText, then
 * read it back by encoding the text to UTF-8 bytes and deserializing a new instance.
 * basicParametersClass holds static helpers that pack and unpack values in comma- and ¤-separated
 * strings. The load, write and serialize methods catch every exception, so a failure shows up only
 * as console output, an error field, or a null or empty result.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Text;
using System.Collections.Generic;

namespace QuaviZo.sources
{
    #region devices
    /// <summary>
    /// Root element is TVTOptions. A field without an XmlElement attribute is written under its own
    /// field name, so renaming it changes the XML. When an older file is read, XmlSerializer skips
    /// elements it cannot match and the field keeps its default.
    /// </summary>
    [XmlRoot("TVTOptions")]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class TVTOptions
    {
        /// <summary>
        /// Written as Language rather than langue; the attribute name, not the field name, has to
        /// match existing files.
        /// </summary>
        [XmlElement("Language")] public int langue = 0; // options
        [XmlElement("serverMode")] public int modeServer = 0; // 0 host new; 1 host existing
        [XmlElement("serverURL")] public string serverURL = "";
        [XmlElement("serverPassword")] public string serverPassword = "";
        [XmlElement("serverCompany")] public string serverCompany = "";
        [XmlElement("serverCertificate")] public string serverCertificate = "";
        /// <summary>
        /// The constructor assigns this same value again after the initializer runs, so a changed
        /// default must be changed in both places.
        /// </summary>
        [XmlElement("dataDirectory")] public string dataDirectory = "c:\\tvtools";
        [XmlElement("AutoConnect")] public int autoConnect = 0; // 0 non; 1 oui
        [XmlElement("serverLAN")] public string serverLAN = ""; // "" or ip:port
        [XmlElement("typeBase")] public int typeBase = 0; // 0 access; 1 mssql
        /// <summary>
        /// This field and all fields below it up to serviceUser have no XmlElement attribute, so
        /// their element names are the field names themselves.
        /// </summary>
        public string EVWserverURL = ""; // EVW options
        public string EVWserverPassword = "";
        public string EVWserverCompany = "";
        public int EVWautoConnect = 0;
        public int EVWType = 0; // vnc or teamviewer
        public string EVWVNCDir = "";
        public string EVWVNCPassword = "<vnc-password>";
        public string EVWTeamViewerDir = "";
        public string EVWVNCPort = "5900";
        public int EVWMaintenanceType = 0;
        public string EVWTeamViewerPassword = "<teamviewer-password>";
        public bool EVWDoubleClick = false;
        public bool startEVW = false;
        public bool startEVW1 = false;
        public bool startEVW2 = false;
        public string EVWMessageU = "";
        public string EVWChromeDir = "";
        public string EVWChunkVNCDir = "";
        public string EVWChunkPassword = "<chunk-password>";
        public string EVWChunkNumber = "200000";
        public bool proxyUse = false;
        public bool defaultProxyUse = false;
        public string proxyName = "";
        public string proxyPort = "";
        public string proxyUser = "";
        public string proxyPassword = "";
        public bool remembered = false; // is user/password remembered ?
        public string user = "";
        public string password = "";
        public string theme = "";
        [XmlElement("serviceUser")] public string serviceUser = "";
        [XmlElement("servicePassword")] public string servicePassword = "";
        [XmlElement("encrypted")] public string encrypted = "";
        public int RDPWidth = 0;
        public int RDPHeight = 0;
        public string sqlName = "";
        public string sqlOptions = "";
        public string sqlPrefix = "";
        /// <summary>
        /// Re-assigns the ten XML-named fields to the values their initializers already gave them;
        /// every other field keeps only its initializer value.
        /// </summary>
        public TVTOptions()
        {
            langue = 0;
            modeServer = 0;
            serverURL = "";
            serverPassword = "";
            serverCompany = "";
            serverCertificate = "";
            dataDirectory = "c:\\tvtools";
            autoConnect = 0;
            serverLAN = "";
            typeBase = 0;
        }
        /// <summary>
        /// Builds a field-by-field copy. Every field is a string, int or bool, so the copy shares
        /// no mutable state and editing one object never changes the other. A field added to the
        /// class must also be added here, or copies will hold the default instead of the current
        /// value.
        /// </summary>
        public TVTOptions copie()
        {
            TVTOptions rc = new TVTOptions();

            rc.langue = langue;
            rc.modeServer = modeServer;
            rc.serverURL = serverURL;
            rc.serverPassword = serverPassword;
            rc.serverCompany = serverCompany;
            rc.serverCertificate = serverCertificate;
            rc.dataDirectory = dataDirectory;
            rc.autoConnect = autoConnect;
            rc.serverLAN = serverLAN;
            rc.typeBase = typeBase;
            rc.EVWserverURL = EVWserverURL;
            rc.EVWserverPassword = EVWserverPassword;
            rc.EVWserverCompany = EVWserverCompany;
            rc.EVWautoConnect = EVWautoConnect;
            rc.EVWType = EVWType;
            rc.EVWVNCDir = EVWVNCDir;
            rc.EVWVNCPassword = EVWVNCPassword;
            rc.EVWTeamViewerDir = EVWTeamViewerDir;
            rc.EVWVNCPort = EVWVNCPort;
            rc.EVWMaintenanceType = EVWMaintenanceType;
            rc.EVWTeamViewerPassword = EVWTeamViewerPassword;
            rc.EVWDoubleClick = EVWDoubleClick;
            rc.startEVW = startEVW;
            rc.startEVW1 = startEVW1;
            rc.startEVW2 = startEVW2;
            rc.EVWMessageU = EVWMessageU;
            rc.EVWChromeDir = EVWChromeDir;
            rc.EVWChunkVNCDir = EVWChunkVNCDir;
            rc.EVWChunkPassword = EVWChunkPassword;
            rc.EVWChunkNumber = EVWChunkNumber;
            rc.proxyUse = proxyUse;
            rc.defaultProxyUse = defaultProxyUse;
            rc.proxyName = proxyName;
            rc.proxyPort = proxyPort;
            rc.proxyUser = proxyUser;
            rc.proxyPassword = proxyPassword;
            rc.remembered = remembered;
            rc.user = user;
            rc.password = password;
            rc.serviceUser = serviceUser;
            rc.servicePassword = servicePassword;
            rc.theme = theme;
            rc.encrypted = encrypted;
            rc.RDPWidth = RDPWidth;
            rc.RDPHeight = RDPHeight;
            rc.sqlName = sqlName;
            rc.sqlOptions = sqlOptions;
            rc.sqlPrefix = sqlPrefix;

            return rc;
        }
    }
    #endregion

    #region EVW structs

    /// <summary>
    /// Plain container for web-service connection settings, with every field starting at zero or an
    /// empty string; nothing in this type validates it.
    /// </summary>
    [XmlRoot("WEBSERVICECONFIG")]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class WEBSERVICECONFIG
    {
        public int webServiceClient = 0;
        public string SERVER = "";
        public string CERTIFICATE = "";
        public string PASSWORD1 = "";
        public int NUMID = 0; // Client ID
        public int DELAY = 0;
        public string COMPANY = "";
        public string serviceUser = "";
        public string servicePassword = "";
    }

    /// <summary>
    /// Layout buffers of three int arrays and two string arrays, each with 30 slots that share one
    /// index.
    /// </summary>
    [XmlRoot("TVTLayoutOptions")]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class TVTLayoutOptions
    {
        /// <summary>
        /// Loop bound for the constructor, set to 30. It must not exceed the array lengths declared
        /// below, or the constructor throws IndexOutOfRangeException.
        /// </summary>
        public int optionsNumber;
        public int[] bufVX = new int[30];
        public int[] bufVX1 = new int[30];
        public int[] bufVX2 = new int[30];
        public string[] bufSX = new string[30];
        public string[] bufSX1 = new string[30];

        /// <summary>
        /// New string arrays hold null elements, so the loop puts an empty string in every slot.
        /// The int slots are already zero and are set again explicitly.
        /// </summary>
        public TVTLayoutOptions()
        {
            optionsNumber = 30;
            for (int i = 0; i < optionsNumber; i++)
            {
                bufSX[i] = "";
                bufSX1[i] = "";
                bufVX[i] = 0;
                bufVX1[i] = 0;
                bufVX2[i] = 0;
            }
        }
    }

    /// <summary>
    /// The constructor gives every field a non-null value, so a fresh instance writes all four
    /// elements; XmlSerializer omits a field whose value is null.
    /// </summary>
    [XmlRoot("SilverlightOptions")]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class SilverlightOptions
    {
        [XmlElement("Language")] public int langue;
        [XmlElement("serverPassword")] public string serverPassword;
        [XmlElement("serverCompany")] public string serverCompany;
        [XmlElement("Messages")] public string Messages;
        public SilverlightOptions()
        {
            langue = 0;
            serverPassword = "";
            serverCompany = "";
            Messages = "";
        }
    }

    /// <summary>
    /// In-memory record with no XML attributes; eventDate and scheduleDate stay at
    /// DateTime.MinValue until they are assigned.
    /// </summary>
    public class SendState3Elt
    {
        public DateTime eventDate;
        public DateTime scheduleDate;
        public int compteur = 0;
        public int deviceId = 0;
        public string deviceName = "";
        public string deviceVersion = "";
        public int scheduleLevelId = 0;
        public string scheduleLevelName = "";
        public string scheduleName = "";
        public string eltName = "";
        public int eltSince = 0;
    }

    #endregion

    // used for web site content board
    [System.Reflection.Obfuscation(Exclude = true)]
    public class TemplateListElement : IComparable
    {
        /// <summary>
        /// Explicit interface implementation, reachable only through IComparable, which List.Sort
        /// and Array.Sort use. Ordering uses name alone through string.Compare, which is
        /// culture-sensitive and case-sensitive, so "Alpha" sorts before "beta"; level, id and type
        /// never affect it. An argument of another type throws InvalidCastException, and null
        /// throws NullReferenceException when op.name is read.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {

            TemplateListElement op = (TemplateListElement)obj;
            return string.Compare(name, op.name);
        }

        public int level = 0; // 0 template, 1 email
        public int id = 0;
        public int type = 0;
        public string name = "";
        public string fullName = "";
    }

    #region EVW structs

    // saved on server
    [Serializable]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class mapBoxItem
    {
        /// <summary>
        /// Marked Serializable, so runtime serializers can handle it as well as XmlSerializer;
        /// asked and last stay at DateTime.MinValue until they are set.
        /// </summary>
        public DateTime asked; // item not sent
        public DateTime last; // last access, request from the box

        public int counter = 0;
        public int type = 0;
        /// <summary>
        /// param1 to param4 are free text slots; this type gives them no fixed meaning.
        /// </summary>
        public string param1 = "";
        public string param2 = "";
        public string param3 = "";
        public string param4 = "";
    }

    // saved on server
    [Serializable]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class mapBoxMTItem
    {
        /// <summary>
        /// Same fields as mapBoxItem plus authorized, refreshEvery, maxCallsPerDay and four integer
        /// slots. The two are separate types, so moving data between them needs an explicit copy.
        /// </summary>
        public DateTime asked;
        public DateTime last;

        public int counter = 0;
        public int type = 0;
        public string param1 = "";
        public string param2 = "";
        public string param3 = "";
        public string param4 = "";
        public int authorized = 0;
        public int refreshEvery = 0;
        public int maxCallsPerDay = 0;
        public int iparam1 = 0;
        public int iparam2 = 0;
        public int iparam3 = 0;
        public int iparam4 = 0;
    }

    [Serializable]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class TVToolsResponseCustomerEVW
    {
        public int counter = 0;
        public int Title = 0;
        public string FirstName = "";
        public string LastName = "";
        public string Address1 = "";
        public string Address2 = "";
        public string Town = "";
        public string Zip = "";
        public string State = "";
        public int Country = 0;
        public int Language = 0;
        public int Location = 0;
        public string LocationName = "";
        public int Tariff = 0;
        public string TariffName = "";
        public int Status = 0;
        public string PIN = "";
        /// <summary>
        /// RightStart and RightEnd are nullable, so an absent date is null here rather than
        /// DateTime.MinValue as in the non-nullable DateTime fields of other records.
        /// </summary>
        public DateTime? RightStart = null;
        public DateTime? RightEnd = null;
        public int customerGroup = 0;
        public string customerGroupName = "";
        public int company = 0;
        public string companyName = "";
        public int kodiLanguage = 0;
    }

    //statsMDB
    [Serializable]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class statsMDB
    {
        public int counter = 0;
        public int mdbId = 0;
        public string mdbName = "";
        public int mdbRecordId = 0;
        public string Title = "";
        public DateTime lastModified;
    }

    [Serializable]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class statsMDBSub
    {
        public int counter = 0;
        public int statsMDBId = 0;
        public int idComputer = 0;
        public int version = 0;
        public DateTime startD;
    }

    [Serializable]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class statsDiffs
    {
        public int counter = 0;
        public int diffId = 0;
        public int mdbId = 0;
        public int mdbType = 0;
        public DateTime lastModified;
    }

    [Serializable]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class TVToolsResponseMediasIEVW
    {
        /// <summary>
        /// Declares exactly the same fields as TVToolsResponseMediasInfoEVW but is a distinct type,
        /// so converting between the two needs a field-by-field copy.
        /// </summary>
        public int compteur = 0;
        public int idTVT = 0;
        public string Title = "";
        public string filename = "";
        public DateTime? startD = null;
        public DateTime? endD = null;
        public int maxCount = 0;
        public string param1 = "";
        public string param2 = "";
        public string param3 = "";
        public string param4 = "";
    }

    [Serializable]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class TVToolsResponseMediasInfoEVW
    {
        public int compteur = 0;
        public int idTVT = 0;
        public string Title = "";
        public string filename = "";
        public DateTime? startD = null;
        public DateTime? endD = null;
        public int maxCount = 0;
        public string param1 = "";
        public string param2 = "";
        public string param3 = "";
        public string param4 = "";
    }

    [Serializable]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class TVToolsResponseSubMediasIEVW
    {
        public int compteur = 0;
        public int idMediasI = 0;
        public int idComputer = 0;
        public DateTime? startD = null;
        public DateTime? endD = null;
        public int maxCount = 0;
        /// <summary>
        /// curCount sits beside maxCount, but nothing in this type keeps curCount at or below
        /// maxCount.
        /// </summary>
        public int curCount = 0;
        public string param1 = "";
        public string param2 = "";
        public string param3 = "";
        public string param4 = "";
    }

    [Serializable]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class besatResult
    {
        public int idME = 0;
        public int nbreP = 0;
        public int nbreR = 0;
    }
    #endregion

    [Serializable]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class TVTOptionsEVW
    {
        /// <summary>
        /// The same 30-slot layout as TVTLayoutOptions plus a third string array, a directory path
        /// and two memo strings. optionsNumber drives the constructor loop and must stay at or
        /// below 30.
        /// </summary>
        public int optionsNumber;
        public int[] bufVX = new int[30];
        public int[] bufVX1 = new int[30];
        public int[] bufVX2 = new int[30];
        public string[] bufSX = new string[30];
        public string[] bufSX1 = new string[30];
        public string[] bufSX2 = new string[30];
        /// <summary>
        /// Has no initializer and the constructor leaves it alone, so it is null on a new instance
        /// and code that reads it must allow for that.
        /// </summary>
        public string tvtoolsLocalDir; // c:\temp\tvtools
        public string bufMemo1 = ""; // : tvto.bufMemo1 - planningGardNames
        public string bufMemo2 = ""; // : tvto.bufMemo2 - contactsCols

        /// <summary>
        /// Puts an empty string into every element of all three string arrays, which start out
        /// null; the int slots are already zero.
        /// </summary>
        public TVTOptionsEVW()
        {
            optionsNumber = 30;
            for (int i = 0; i < optionsNumber; i++)
            {
                bufSX[i] = "";
                bufSX1[i] = "";
                bufSX2[i] = "";
                bufVX[i] = 0;
                bufVX1[i] = 0;
                bufVX2[i] = 0;
            }
        }
    }

    /// <summary>
    /// State held for one instance in the web browser. Only list_langues is created up front; tvto
    /// and every list stay null until assigned, so readers must check for null before iterating.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class tvtClass // instance of tvt in web browser
    {
        public TVTOptionsEVW tvto; // tvtools options for the browser 
        public List<Schedule> sl = null;
        /// <summary>
        /// Nested list: the outer list is null until assigned, and each inner List&lt;Schedule&gt;
        /// has to be created separately.
        /// </summary>
        public List<List<Schedule>> slMaster = null;
        public List<ScheduleLevels> list_sll = null;
        public List<CompaniesLevels> list_cll = null;
        public List<ScheduleGroups> list_sgl = null;
        public List<MediaItems> list_mil = null;
        public List<TVTUser> TVTUserL = null;
        public List<TVTUserGroup> TVTUserGroupL = null;
        public List<Champs> m_nomsChamps = null;
        public List<rensCategory> m_rensCategory = null;
        public List<RensListeDef> m_RensListeDef = null;
        public List<string> templateList = null; // template name
        public List<TVTDashboard> list_tvapl = null; // layouts
        public List<TVTMessage> list_tvmpl = null;
        public HeadTVTLangue list_langues = new HeadTVTLangue(); // language for the TVT Web 
        public List<ScheduledJobs> list_jobs = null;
    }

    // saved on server
    [System.Reflection.Obfuscation(Exclude = true)]
    public class upmi
    {
        /// <summary>
        /// No field has an initializer, so a new upmi holds zeros and a null name.
        /// </summary>
        public int type; // 0 text, 1 image, 2, vocaroo
        public int id; // image or text id
        public string name;
        public int duration;
        public int found;
    }

    [System.Reflection.Obfuscation(Exclude = true)]
    public class CompaniesLevels
    {
        public int compteur;
        public int level; // niveau
        public string name; // nom du groupe
        public string password; // mot de passe d'accès
        public string passwordforRegister; // mot de passe d'accès si auto register
        /// <summary>
        /// Sets only compteur. level is zero by default and the three strings stay null until
        /// assigned.
        /// </summary>
        public CompaniesLevels()
        {
            compteur = 0;
        }
    }

    [System.Reflection.Obfuscation(Exclude = true)]
    public class timeConditions
    {
        /// <summary>
        /// Defaults: all counters and flags are zero, both dates start at the fixed value built in
        /// their initializers rather than DateTime.MinValue, and customDates is empty.
        /// </summary>
        public int st = 0; // scheduleLevelId
        public int et = 0; // categorie Design
        public DateTime sd = new DateTime(2000, 1, 1);
        public DateTime ed = new DateTime(2000, 1, 1);
        public int jj = 0; // day numbers days off
        public int dur = 0;
        public int stats = 0; // changes number affiché/clics
        public int hidden = 0;
        /// <summary>
        /// One flag per day, at indexes 0 to 6. The constructor sets all seven to false, which a
        /// new bool array already holds.
        /// </summary>
        public bool[] days = new bool[7];
        public string customDates = "";
        public int wg = 0;
        public int setMD = 0; // has setMD
        public int setED = 0; // has setED
        public int setIN = 0; // is setIN
        public timeConditions()
        {
            for (int i = 0; i < 7; i++)
            {
                days[i] = false;
            }
        }
        /// <summary>
        /// Returns true only when st, et, sd, ed, jj, stats, hidden, setMD, setED and setIN all
        /// match. The first mismatch returns false at once, and a null argument returns false. dur,
        /// wg, customDates and the days array take no part, so two conditions that differ only
        /// there compare equal. Each test is symmetric, so a.compare(b) and b.compare(a) agree for
        /// non-null arguments.
        /// </summary>
        public bool compare(timeConditions mi) // compare
        {
            try
            {
                if (mi == null) return false;
                if (!(st == mi.st)) return false;
                if (!(et == mi.et)) return false;
                // DateTime equality compares ticks only, so dates that differ in their fractional
                // seconds count as different, while Kind is ignored.
                if (sd != mi.sd) return false;
                if (ed != mi.ed) return false;
                if (!(jj == mi.jj)) return false;
                if (!(stats == mi.stats)) return false;
                if (!(hidden == mi.hidden)) return false;
                if (!(setMD == mi.setMD)) return false;
                if (!(setED == mi.setED)) return false;
                if (!(setIN == mi.setIN)) return false;
            }
            catch { }
            return true;
        }
        
        
        
    }

    [System.Reflection.Obfuscation(Exclude = true)]
    public class basicParametersClass
    {
        /// <summary>
        /// Counts the fields of a comma-separated string as commas plus one, and gives 0 for null
        /// or empty input. Examples: "a,b,c" gives 3, "a," gives 2 because the empty trailing field
        /// counts, and "," gives 2. The ¤ separator used by getArgument is not considered.
        /// </summary>
        public static int getNumberOfArgument(string instance)
        {
            if ((instance == null)||(instance == "")) return 0;
            char sep = ',';
            int nb = 0;
            foreach (char cur in instance)
            {
                if (sep == cur)
                {
                    nb++;
                }
            }
            return nb+1;
        }
        /// <summary>
        /// Returns the zero-based field num of a comma-separated string said to hold max fields. It
        /// skips num commas and reads up to the next comma, except for the last field (num == max -
        /// 1), which takes the rest of the string. Example: "a,b,c" with max 3 and num 1 returns
        /// Substring(2, 1) = "b"; num 2 returns Substring(4) = "c".
        /// </summary>
        public static string getSubArgument(string source, int num, int max)
        {
            if ((source == null)||(source == "")) return ""; 
            int pos=0;
            if (num != 0)
            {
                // Each pass moves pos just past the next comma. With fewer than num commas the
                // field does not exist and the method returns an empty string.
                for (int l = 0; l < num; l++)
                {
                    pos = source.IndexOf(',', pos);
                    if (pos == -1) return "";
                    pos++;
                }
            }
            // pos equal to Length means the string ends with the separator, and a comma at pos
            // means an empty field, as in the middle of "a,,c"; both return an empty string.
            if ((pos >= source.Length) || (source[pos] == ',')) return "";
            // The last field keeps everything to the end, commas included: "a,b,c,d" with max 3
            // and num 2 returns "c,d".
            if (num == max - 1)
            {
                return source.Substring(pos);
            }
            // A field other than the last needs a closing comma. When max overstates the count,
            // "a,b,c" with max 5 and num 2 finds none and returns an empty string.
            int pos1 = source.IndexOf(',', pos);
            if (pos1 == -1) return "";
            return source.Substring(pos, pos1 - pos);
        }

        /// <summary>
        /// Looks up value number num in entries of the form "number,value" joined by ¤, as
        /// addArgument builds them. Entries are scanned left to right, and an empty result comes
        /// back as soon as a larger number appears, so only ascending entries are all reachable. An
        /// unparsable number, a missing comma, or null or empty input also gives an empty string.
        /// </summary>
        public static string getArgument(string source, int num)
        {
            // pos marks the ¤ in front of the current entry, with -1 meaning the start of the
            // string before the first entry.
            int pos = -1;
            int pos1 = -1;
            int val = -1;
            if ((source == null) || (source == "")) return "";

            try
            {
                while (true)
                {
                    pos1 = source.IndexOf(',', pos + 1);
                    if (pos1 == -1) return "";
                    // The text between the separator and the comma is the entry number. int.Parse
                    // throws on non-numeric text, and the catch turns that into an empty result.
                    string op = source.Substring(pos + 1, pos1 - pos - 1);
                    val = int.Parse(op);
                    // With num 2 on "1,foo¤3,bar", the second entry's 3 exceeds 2, so the scan
                    // ends with an empty string.
                    if (val > num) return "";
                    if (val == num)
                    {
                        // The value runs from after the comma to the next ¤, or to the end for the
                        // last entry, so it may contain commas but not ¤. Example: "1,foo¤3,bar"
                        // with num 3 parses 1, jumps to the ¤ at index 5, parses 3, finds no
                        // further ¤, and returns Substring(8) = "bar".
                        pos = source.IndexOf('¤', pos1 + 1);
                        if (pos == -1)
                        {
                            return source.Substring(pos1 + 1);
                        }
                        return source.Substring(pos1 + 1, pos - pos1 - 1);
                    }
                    // No further ¤ means the last entry has been checked without a match.
                    pos = source.IndexOf('¤', pos1 + 1);
                    if (pos == -1)
                    {
                        return "";
                    }
                }
            }
            catch { }
            return "";
        }

        /// <summary>
        /// Appends the entry "num,arg", adding a ¤ first when source already has content. A null or
        /// empty arg leaves source unchanged, so empty values are never stored. A repeated number
        /// is appended as it comes, and getArgument returns the first one. Example:
        /// addArgument("1,foo", 3, "bar") gives "1,foo¤3,bar".
        /// </summary>
        public static string addArgument(string source, int num, string arg)
        {
            if (source == null) source = "";
            if ((arg == null)||(arg == "")) return source;
            if (source == "") return source + num.ToString() + "," + arg;
            return source + "¤" + num.ToString() + "," + arg;
        }
    }

    #region FDJEuro

    /// <summary>
    /// Container whose items list is the serialized payload. load and loadFromString return a new
    /// object rather than filling the one they are called on, so callers must use the return value.
    /// </summary>
    public class FDJEuro
    {
        /// <summary>
        /// Decodes the bytes as UTF-8; null input throws ArgumentNullException.
        /// </summary>
        public static string UTF8ByteArrayToString(byte[] characters)
        {
            // convert utf-8 to string
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            string constructedString = encoding.GetString(characters);
            return constructedString;
        }

        public static byte[] StringToUTF8ByteArray(string pXmlString)
        {
            // convert unicode to utf-8
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            byte[] byteArray = encoding.GetBytes(pXmlString);
            return byteArray;
        }

        /// <summary>
        /// Serializes pObject by its runtime type into indented UTF-8 in memory, decodes the bytes
        /// to a string, and writes it with File.CreateText, which creates or truncates the file. A
        /// null pObject fails at GetType; that and any serializer or I/O error are only printed to
        /// the console, and nothing is returned to report them.
        /// </summary>
        public static void SerializeObject(Object pObject, string filename)
        {
            try
            {
                string XmlizedString = null;
                MemoryStream memoryStream = new MemoryStream();
                XmlSerializer xs = new XmlSerializer(pObject.GetType());
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
                xmlTextWriter.Formatting = Formatting.Indented;
                xs.Serialize(xmlTextWriter, pObject);
                // BaseStream is the MemoryStream handed to the writer, so ToArray reads the
                // serialized bytes.
                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
                XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());

                StreamWriter f = System.IO.File.CreateText(filename);
                f.Write(XmlizedString);
                f.Close();
                f.Dispose();
            }
            catch (Exception e)
            {
                Console.WriteLine("error:" + e.Message.ToString());
            }
        }

        /// <summary>
        /// Reads the whole file as text, re-encodes it to UTF-8 bytes and deserializes it. Any
        /// error, including a missing file or malformed XML, is printed and gives null. The
        /// instance called on supplies only its type and is not modified.
        /// </summary>
        public FDJEuro load(string fname)
        {
            FDJEuro rc = null;
            try
            {
                StreamReader f = new StreamReader(fname);
                string value = f.ReadToEnd();
                f.Close();
                f.Dispose();
                // This empty instance is replaced by the deserialized one; if Deserialize throws,
                // the catch sets rc back to null.
                rc = new FDJEuro();
                XmlSerializer xs = new XmlSerializer(this.GetType());
                MemoryStream memoryStream = new MemoryStream(FDJEuro.StringToUTF8ByteArray(value));
                rc = (FDJEuro)xs.Deserialize(memoryStream);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message.ToString());
                rc = null;
            }
            return rc;
        }

        /// <summary>
        /// Same path as load but takes the XML text directly; invalid text gives null.
        /// </summary>
        public FDJEuro loadFromString(string s)
        {
            FDJEuro rc = null;
            try
            {
                rc = new FDJEuro();
                XmlSerializer xs = new XmlSerializer(this.GetType());
                MemoryStream memoryStream = new MemoryStream(FDJEuro.StringToUTF8ByteArray(s));
                rc = (FDJEuro)xs.Deserialize(memoryStream);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message.ToString());
                rc = null;
            }
            return rc;
        }

        /// <summary>
        /// Writes this object to fname as indented XML, replacing any existing file; errors only
        /// reach the console.
        /// </summary>
        public void write(string fname)
        {
            try
            {
                FDJEuro.SerializeObject(this, fname);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message.ToString());
            }
        }

        /// <summary>
        /// Starts as an empty list, never null; XmlSerializer writes each FDJEuroItem as a child
        /// element.
        /// </summary>
        public List<FDJEuroItem> items = new List<FDJEuroItem>();
    }

    public class FDJEuroItem
    {
        /// <summary>
        /// Every value, amounts and counts included, is held as text, so an XML round-trip keeps it
        /// exactly as given; nothing here parses or validates it.
        /// </summary>
        public string eid { get; set; }
        public string este_game_eid { get; set; }
        public string este_game_version { get; set; }
        public string este_game_theme { get; set; }
        public string este_funding_type { get; set; }
        public string drawn_at { get; set; }
        public string type { get; set; }
        public string amount { get; set; }
        public string amount_guarantee { get; set; }
        public string rolldown { get; set; }
        public string count { get; set; }
    }
    #endregion

    #region Horoscope
    [System.Reflection.Obfuscation(Exclude = true)]
    public class Horoscope2
    {
        /// <summary>
        /// The constructor creates the list, so a new instance never has a null signs list.
        /// </summary>
        public List<Sign2> signs { get; set; }
        public Horoscope2()
        {
            signs = new List<Sign2>();
        }

        public static string UTF8ByteArrayToString(byte[] characters)
        {
            // convert utf-8 to string
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            string constructedString = encoding.GetString(characters);
            return constructedString;
        }

        public static byte[] StringToUTF8ByteArray(string pXmlString)
        {
            // convert unicode to utf-8
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            byte[] byteArray = encoding.GetBytes(pXmlString);
            return byteArray;
        }

        public static void SerializeObject(Object pObject, string filename)
        {
            try
            {
                string XmlizedString = null;
                MemoryStream memoryStream = new MemoryStream();
                XmlSerializer xs = new XmlSerializer(pObject.GetType());
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
                xmlTextWriter.Formatting = Formatting.Indented;
                xs.Serialize(xmlTextWriter, pObject);
                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
                XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());

                StreamWriter f = System.IO.File.CreateText(filename);
                f.Write(XmlizedString);
                f.Close();
                f.Dispose();
            }
            catch (Exception e)
            {
                Console.WriteLine("error:" + e.Message.ToString());
            }
        }

        /// <summary>
        /// Same path as FDJEuro.load: read the file, encode it to UTF-8 and deserialize; failures
        /// are printed and give null.
        /// </summary>
        public Horoscope2 load(string fname)
        {
            Horoscope2 rc = null;
            try
            {
                StreamReader f = new StreamReader(fname);
                string value = f.ReadToEnd();
                f.Close();
                f.Dispose();
                rc = new Horoscope2();
                XmlSerializer xs = new XmlSerializer(this.GetType());
                MemoryStream memoryStream = new MemoryStream(Horoscope2.StringToUTF8ByteArray(value));
                rc = (Horoscope2)xs.Deserialize(memoryStream);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message.ToString());
                rc = null;
            }
            return rc;
        }

        /// <summary>
        /// Unlike load, the catch does not reset rc. A parse failure therefore returns the empty
        /// Horoscope2 created before Deserialize rather than null, with an empty signs list.
        /// </summary>
        public Horoscope2 loadFromString(string s)
        {
            Horoscope2 rc = null;
            try
            {
                rc = new Horoscope2();
                XmlSerializer xs = new XmlSerializer(this.GetType());
                MemoryStream memoryStream = new MemoryStream(Horoscope2.StringToUTF8ByteArray(s));
                rc = (Horoscope2)xs.Deserialize(memoryStream);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message.ToString());
            }
            return rc;
        }


        public void write(string fname)
        {
            try
            {
                Horoscope2.SerializeObject(this, fname);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message.ToString());
            }
        }
    }

    /// <summary>
    /// Three text properties per sign, written as child elements by XmlSerializer.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class Sign2
    {
        public string name { get; set; }
        public string text { get; set; }
        public string text1 { get; set; }
    }
    #endregion

    /// <summary>
    /// Holds the coffres list plus an error field that load fills with a message. error is marked
    /// XmlIgnore, so it is never written to or read from the XML.
    /// </summary>
    public class coffreCredentialsHead
    {
        public static string UTF8ByteArrayToString(byte[] characters)
        {
            // convert utf-8 to string
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            // Offset 0 and the full length cover the whole array, so this decodes the same bytes
            // as GetString(characters).
            string constructedString = encoding.GetString(characters, 0, characters.Length);
            return constructedString;
        }

        public static byte[] StringToUTF8ByteArray(string pXmlString)
        {
            // convert unicode to utf-8
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            byte[] byteArray = encoding.GetBytes(pXmlString);
            return byteArray;
        }

        /// <summary>
        /// Serializes this object to indented UTF-8 XML and returns it as a string without touching
        /// disk; on failure it prints the error and returns an empty string.
        /// </summary>
        public string saveMyXMLToString()
        {
            string rc = "";
            try
            {
                MemoryStream memoryStream = new MemoryStream();

                XmlSerializer xs = new XmlSerializer(this.GetType());
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
                xmlTextWriter.Formatting = Formatting.Indented;
                xs.Serialize(xmlTextWriter, this);
                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
                rc = coffreCredentialsHead.UTF8ByteArrayToString(memoryStream.ToArray());
            }
            catch (Exception e)
            {
                Console.WriteLine("error:" + e.Message.ToString());
            }
            return rc;
        }

        /// <summary>
        /// Uses two try blocks. If serialization fails, it returns before File.CreateText, so an
        /// existing file at filename is left untouched. Only a failure after CreateText has
        /// truncated the file can leave it short.
        /// </summary>
        public static void SerializeObject(Object pObject, string filename)
        {
            string XmlizedString = "";
            try
            {
                MemoryStream memoryStream = new MemoryStream();
                XmlSerializer xs = new XmlSerializer(pObject.GetType());
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
                xmlTextWriter.Formatting = Formatting.Indented;
                xs.Serialize(xmlTextWriter, pObject);
                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
                XmlizedString = coffreCredentialsHead.UTF8ByteArrayToString(memoryStream.ToArray());
            }
            catch (Exception e)
            {
                Console.WriteLine("error:" + e.Message.ToString());
                return;
            }
            try
            {
                StreamWriter f = System.IO.File.CreateText(filename);
                f.Write(XmlizedString);
                f.Close();
                f.Dispose();
            }
            catch (Exception e)
            {
                Console.WriteLine("error:" + e.Message.ToString());
            }
        }

        /// <summary>
        /// Deserializes from text and returns null on failure; unlike load, it leaves the error
        /// field unchanged.
        /// </summary>
        public coffreCredentialsHead loadFromString(string s)
        {
            coffreCredentialsHead rc = null;
            try
            {
                rc = new coffreCredentialsHead();
                XmlSerializer xs = new XmlSerializer(this.GetType());
                MemoryStream memoryStream = new MemoryStream(coffreCredentialsHead.StringToUTF8ByteArray(s));
                rc = (coffreCredentialsHead)xs.Deserialize(memoryStream);
            }
            catch (Exception e)
            {
                string err = "in EcranCommandParams load: " + e.Message.ToString();
                rc = null;
            }
            return rc;
        }

        /// <summary>
        /// Clears error first, so a successful load leaves it empty. A missing file is noted in
        /// error and gives null without an exception, and a read or parse failure also fills error
        /// and gives null. The message goes on the instance load was called on, not on any returned
        /// object.
        /// </summary>
        public coffreCredentialsHead load(string path)
        {
            error = "";
            coffreCredentialsHead rc = null;
            try
            {
                if (!System.IO.File.Exists(path))
                {
                    error = path + " doesn't exist!!";
                }
                else
                {
                    StreamReader f = new StreamReader(path);
                    string value = f.ReadToEnd();
                    f.Close();
                    f.Dispose();
                    rc = new coffreCredentialsHead();
                    XmlSerializer xs = new XmlSerializer(this.GetType());
                    MemoryStream memoryStream = new MemoryStream(coffreCredentialsHead.StringToUTF8ByteArray(value));
                    rc = (coffreCredentialsHead)xs.Deserialize(memoryStream);
                }
            }
            catch (Exception e)
            {
                error = "in EcranCommandParams load: " + e.Message.ToString();
                rc = null;
            }
            return rc;
        }

        /// <summary>
        /// Writes this object to fname through SerializeObject; a failure is only printed and
        /// nothing is returned.
        /// </summary>
        public void write(string fname)
        {
            try
            {
                coffreCredentialsHead.SerializeObject(this, fname);
            }
            catch (Exception e)
            {
                string err = "error in EcranCommandParams write: " + e.Message.ToString();
            }
        }

        /// <summary>
        /// Starts empty, never null; each coffreCredential is written as a child element.
        /// </summary>
        public List<coffreCredential> coffres = new List<coffreCredential>();
        [XmlIgnore] public string error = "";
    }
}

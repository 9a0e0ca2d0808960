/*
 * Plain data records and XML-persisted settings classes for a device-monitoring program. The
 * everyWhereDatas record wraps a computer object and reads most of its display values from it.
 * Several classes repeat one persistence pattern. load or loadFromString adds the XML declaration
 * and the xsi/xsd namespaces to a bare root tag, then deserializes into a new instance and returns
 * null on failure. write or SerializeObject serializes to indented UTF-8 XML in memory, then
 * writes that text to a file. statsEnreg.AddLog sorts timestamps into per-id day buckets counted
 * from startDate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Data;
using System.Data.SqlServerCe;
using QuaviZo.sources;
using System.Runtime.Remoting.Messaging;
using System.ComponentModel;



namespace QuaviZo.sources
{
    /// <summary>
    /// Per-device status record. Some values live in its own fields. Others are read through
    /// computer and fall back to 0 or "" when computer is null. Instances sort by computer.PCName.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]

    public class everyWhereDatas : System.IComparable
    {
        /// <summary>
        /// Source of name, Type, whereAMI and the vars properties. While it is null, those getters
        /// return defaults and the name setter does nothing.
        /// </summary>
        public TVToolsResponseComputersEVW computer = null;
        public int id = 0;
        public int _state = 0;
        public bool _myChecked = true;
        public string _etatRelai = "";
        public int _nbreReboot = 0;
        public int _numeroCapture = 0;
        public int _oldNumeroCapture = 0;
        public int _nbreError = 0;
        public int _etatEcran = 0;
        public string _nomVersion = "";
        public string _channel = "";
        public string _scheduleDate = "";
        public string _schedule = "";
        public string _currentElementSince = "";
        public int _currentElementSinceI = 0;
        public string _currentElement = "";
        public string _PCInfo = "";
        public string _PCErreur = "";
        public string _PCInfoWS = "";
        public string _scheduleLevel = "";
        public bool alarmFlag = false;
        public bool alarmSent = false;
        public string location = "";
        public string client = "";
        public string tariff = "";

        /// <summary>
        /// Unlike lastStateDate below, alarmDate has no XmlIgnore, so it survives an XML round
        /// trip.
        /// </summary>
        public DateTime alarmDate;
        /// <summary>
        /// Fields marked XmlIgnore are skipped by XmlSerializer in both directions. After a load
        /// they hold their initial values (0, "" or default DateTime).
        /// </summary>
        [XmlIgnore] public DateTime lastStateDate;
        public bool done = false;

        [XmlIgnore] public int lastState= 0;

        /// <summary>
        /// The diff counters and typeDiff strings are in-memory only and are not persisted with the
        /// record.
        /// </summary>
        [XmlIgnore] public int diffVideo = 0;
        [XmlIgnore] public int diffPause = 0;
        [XmlIgnore] public int diffBackground = 0;
        [XmlIgnore] public int diffNoir = 0;
        [XmlIgnore] public int diffAlls = 0;

        [XmlIgnore] public string typeDiff = "";
        [XmlIgnore] public string typeDiff1 = "";


        /// <summary>
        /// Starts true through the _myChecked initializer, so a new record counts as checked until
        /// cleared.
        /// </summary>
        public bool myChecked
        {
            get { return _myChecked; }
            set { _myChecked = value; }
        }


        /// <summary>
        /// Returns computer.infoIP, or "" when computer is null or reading it throws. The setter
        /// discards its value, so a deserialized or assigned value never changes the result.
        /// </summary>
        public string whereAMI
        {

            get { 
                try
                {
                    if(computer!=null)
                        return computer.infoIP;
                }
                catch{};        

                return "";
                                }
            set
            { }
        }
        public int ID
        {
            get { return id; }
            set { id = value; }
        }
        /// <summary>
        /// Reads computer.type, or 0 without a computer. Assignments are ignored.
        /// </summary>
        public int Type
        {
            get { if (computer != null) return computer.type; else return 0; }
            set { }
        }

        /// <summary>
        /// Reads and writes the wrapped computer's PCName directly. With no computer, the getter
        /// returns "" and the setter drops the value.
        /// </summary>
        public string name
        {

            get { if(computer!=null) return computer.PCName; else return ""; }
            set { if (computer != null) computer.PCName = value; }
        }
        public string etatRelai
        {
            get { return _etatRelai; }
            set { _etatRelai = value; }
        }
        public string nomVersion
        {
            get { return _nomVersion; }
            set { _nomVersion = value; }
        }
        /// <summary>
        /// When _channel is empty, the value comes from computer.S1 each time and is not stored.
        /// When _channel is set, it is normalized in place, so this getter also changes the field.
        /// </summary>
        public string channel
        {
            get { 
                if(_channel=="")
                {
                    // If computer is set but S1 is empty, neither return inside the block runs,
                    // and execution falls through to return _channel, which is "".
                    if (computer != null) {
                        string s = computer.S1;
                        if(s!="")
                        {
                            // Forward slashes become backslashes first, so the "\schedules"
                            // removal matches either separator. Example: "C:/tv/chan1/schedules"
                            // becomes "C:\tv\chan1\schedules" and then "C:\tv\chan1". Replace is
                            // case-sensitive and removes every occurrence, not just a trailing
                            // one.
                            s =s.Replace('/','\\');
                            s =s.Replace("\\schedules","");
                            return s;
                        }
                    }
                    else
                        return "";
                    
                }
                else
                {
                    // Storing the normalized text back into _channel makes repeated reads
                    // idempotent. The first read permanently rewrites whatever the setter stored.
                    _channel =_channel.Replace('/','\\');
                    _channel =_channel.Replace("\\schedules","");
                }
                                return _channel;
            }
            set { _channel = value; }
        }
        public string scheduleDate
        {
            get { return _scheduleDate; }
            set { _scheduleDate = value; }
        }
        /// <summary>
        /// vars0, vars1 and vars2 pass through computer.var0, var1 and var2, with "" when computer
        /// is null. Their setters are empty, so they are effectively read-only.
        /// </summary>
        public string vars0
        {
            get {

                if (computer != null)
                {
                    return computer.var0;
                }
                else
                    return "";
            }
            set {}

        }

        public string vars1
        {
            get { 
                                if (computer != null)
            {
                return computer.var1;                
            }
            else
                return "";
        }
            set {}

        }

        public string vars2
        {
            get { 
                                if (computer != null)
            {
                return computer.var2;                
            }
            else
                return "";
        }
            set {}
            }


        public string schedule
        {
            get { return _schedule; }
            set { _schedule = value; }
        }
      
        public string currentElement
        {
            get { return _currentElement; }
            set { _currentElement = value; }
        }
        public string currentElementSince
        {
            get { return _currentElementSince; }
            set { _currentElementSince = value; }
            }     

        public string PCErreur
        {
            get { return _PCErreur; }
            set { _PCErreur = value; }
        }
        public string PCInfo
        {
            get { return _PCInfo; }
            set { _PCInfo = value; }
            }
        public string PCInfoWS
        {
            get { return _PCInfoWS; }
            set { _PCInfoWS = value; }
            }

        public string scheduleLevel
        {
            get { return _scheduleLevel; }
            set { _scheduleLevel = value; }
        }
        public int nbreReboot
        {
            get { return _nbreReboot; }
            set { _nbreReboot = value; }
            }
        public int numeroCapture
        {
            get { return _numeroCapture; }
            set { _numeroCapture = value; }
            }
        public int nbreError
        {
            get { return _nbreError; }
            set { _nbreError = value; }
            }
        public int etatEcran
        {
            get { return _etatEcran; }
            set { _etatEcran = value; }
            }

        public int state
        {
            get { return _state; }
            set { _state = value; }
        }
        public string Location
        {
            get { return location; }
            set { location = value; }
        }

        public string Client
        {
            get { return client; }
            set { client = value; }
        }

        public string Tariff
        {
            get { return tariff; }
            set { tariff = value; }
        }


        /// <summary>
        /// Orders records by computer.PCName with the culture-sensitive String.Compare. obj must be
        /// an everyWhereDatas, and both records need a non-null computer for the names to be read.
        /// </summary>
        int System.IComparable.CompareTo(object obj)
        {
            everyWhereDatas c = (everyWhereDatas)obj;
            return String.Compare(this.computer.PCName, c.computer.PCName);
        }
    }
    /// <summary>
    /// Descriptive strings about a device plus a rooted flag. Every string starts as "", so none is
    /// null when a fresh instance is serialized.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class everyWhereStats
    {
        public string version = "";
        public string TVLauncher="";
        public string TVService="";
        public string Brand="";
        public string Display="";
        public string Hardware="";
        public bool rooted=false;
        public string androidVersion="";
        public string screenResolution="";
        public string audio="";
        public string timezone="";
        public string mac="";
        public string lanInfo="";
    }
    /// <summary>
    /// String-valued player settings plus nine user variable slots, UserVariable0 through
    /// UserVariable8, all defaulting to "".
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class everyWhereStats1
    {
        public string ScreenOrientation = "";
        public string CacheUpdateDelay = "";
        public string StreamExoplayer = "";
        public string DisableExoplayer = "";
        public string VideoRenderMode = "";
        public string DisableWebSocket = "";
        public string EnableWebSocketServer = "";
        public string WebSocketServer = "";
        public string UserVariable0 = "";
        public string UserVariable1 = "";
        public string UserVariable2 = "";
        public string UserVariable3 = "";
        public string UserVariable4 = "";
        public string UserVariable5 = "";
        public string UserVariable6 = "";
        public string UserVariable7 = "";
        public string UserVariable8 = "";

    }

    /// <summary>
    /// One distinct answer text and its count in fois. Sorting compares only ans,
    /// culture-sensitively.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class statAnswer : System.IComparable
    {
        public string ans = "";
        public int fois = 0;

        int System.IComparable.CompareTo(object obj)
        {
            statAnswer c = (statAnswer)obj;
            return String.Compare(this.ans, c.ans);
        }
    }
    /// <summary>
    /// One recorded question/answer pair with its time and an optional comment.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class stats
    {
        public DateTime date;
        public string question="";
        public string answer="";
        public string comment="";
    }
    /// <summary>
    /// Answers collected under one guid for one device. The XmlArrayItem attribute writes each
    /// paramsList entry as a param element inside the paramsList element.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class session
    {
        public string guid="";
        public int deviceID = 0;
        public List<stats> statsList = new List<stats>();
        [System.Xml.Serialization.XmlArrayItem("param")]
        public List<string> paramsList = new List<string>();
    }
    /// <summary>
    /// Root container of sessions. The list is created empty, so deserialized sessions are added to
    /// it.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class poll
    {
        public List<session> sessions = new List<session>();
    }


    /// <summary>
    /// One page of a video listing: page and limit describe the window, total and has_more describe
    /// what remains, and list holds the items on this page.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]

    public class DailyMotionVideo

    {
        public int page { get; set; }
        public int limit { get; set; }
        public int total { get; set; }
        public bool has_more { get; set; }
        public DailyMotionVideoInternalList[] list { get; set; }

    }
    /// <summary>
    /// A single listing entry with id, title, channel and owner as plain strings.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]

    public class DailyMotionVideoInternalList

    {
        public string id { get; set; }
        public string title { get; set; }
        public string channel { get; set; }
        public string owner { get; set; }

    }
    /// <summary>
    /// The root element name set here is the exact open tag that load looks for when it adds
    /// missing namespace declarations.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    [XmlRootAttribute("TVTSchedulerScannerLauncherParams")]

    public class TVTSchedulerScannerLauncherParams
    {
        /// <summary>
        /// Decodes the whole byte array as UTF-8 with a new encoder instance on each call.
        /// </summary>
        public static String UTF8ByteArrayToString(Byte[] characters)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            String constructedString = encoding.GetString(characters);
            return (constructedString);
        }
        public static Byte[] StringToUTF8ByteArray(String pXmlString)
        {
            var encoding = new UTF8Encoding();
            var byteArray = encoding.GetBytes(pXmlString);
            return byteArray;
        }
        /// <summary>
        /// Serializes pObject using its runtime type, so a subclass writes its own extra members.
        /// The output is indented UTF-8 XML built in memory, and File.CreateText creates or
        /// truncates filename. Any exception, whether from serializing or writing, is printed to
        /// the console and not rethrown.
        /// </summary>
        public static void SerializeObject(Object pObject, string filename)
        {
            try
            {
                string XmlizedString = null;
                var memoryStream = new MemoryStream();
                var xs = new XmlSerializer(pObject.GetType());
                var xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8)
                {
                    Formatting = Formatting.Indented

                };
                xs.Serialize(xmlTextWriter, pObject);
                // BaseStream is the MemoryStream handed to the writer, so this reassignment only
                // reads back the same buffer.
                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
                XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());
                var sw = File.CreateText(filename);
                sw.Write(XmlizedString);
                sw.Close();
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine("error:" + e.Message.ToString());
            }
        }
        /// <summary>
        /// Parses fname into a new instance and leaves this one untouched, so callers must use the
        /// return value. A missing file, unreadable text or XML that does not match the type all
        /// yield null.
        /// </summary>
        public TVTSchedulerScannerLauncherParams load(String fname)
        {
            TVTSchedulerScannerLauncherParams xmlParams = null;
            try
            {
                var sr = new StreamReader(fname);
                String xmlParamsString = sr.ReadToEnd();
                sr.Close();
                // The search ignores case. If any text already holds the xsi namespace
                // declaration, the document is passed to the serializer unchanged.
                var start = xmlParamsString.IndexOf("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", StringComparison.OrdinalIgnoreCase);
                if (start == -1)
                {
                    // Only an exact "<TVTSchedulerScannerLauncherParams>" tag is rewritten. The
                    // replacement adds an XML declaration and the xsi and xsd namespace
                    // declarations. A root tag that already has attributes or spacing does not
                    // match and stays as it is.
                    xmlParamsString = xmlParamsString.Replace("<TVTSchedulerScannerLauncherParams>", "<?xml version=\"1.0\" encoding=\"utf-8\"?><TVTSchedulerScannerLauncherParams xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">");

                }
                // This instance is replaced by the result of Deserialize on the next lines. It
                // matters only if deserialization throws, and in that case the catch sets null
                // anyway.
                xmlParams = new TVTSchedulerScannerLauncherParams();
                // The serializer is built for GetType(), the runtime type of the instance load is
                // called on.
                var xs = new XmlSerializer(GetType());
                var memoryStream = new MemoryStream(StringToUTF8ByteArray(xmlParamsString));
                xmlParams = (TVTSchedulerScannerLauncherParams)xs.Deserialize(memoryStream);
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine("error: " + e.Message.ToString());
                xmlParams = null;
            }

            return xmlParams;
        }
        /// <summary>
        /// SerializeObject already catches its own exceptions, so failures from saving reach the
        /// console from there.
        /// </summary>
        public void write(String fname)
        {
            try
            {
                SerializeObject(this, fname);
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine("error: " + e.Message.ToString());
            }
        }

        /// <summary>
        /// These initializers act as defaults for any element missing from a loaded file, because
        /// XmlSerializer builds the object first and then sets only the elements present. For
        /// example, a file without startHour loads with 6.
        /// </summary>
        public int delay = 1;
        public int startHour = 6;
        public int stopHour = 18;
        public string caldaria = "";
        public string caldariaAwesomiumDir = "";
        public string caldariaURL = "";
        public string caldariaNomImage = "";
        public string caldariaScheduleLevel = "";
        /// <summary>
        /// checkflag and checkflag1 default to "", and the bool switches below default to false
        /// unless the file sets them.
        /// </summary>
        public string checkflag = "";
        public string checkflag1 = "";
        public bool booking = false;
        public bool booking2 = false;
        public bool dordadex = false;
        public bool vnc = false;
        public bool busLux2 = false;
        public bool serviceBonjour = false;
        public string serviceBonjourLocalIP = "";
        public string serviceBonjourNomCloud = "";
        public string serviceBonjourScheduleLevel = "";
    }
    /// <summary>
    /// Per-computer counters inside one statsMediaDiff entry. total has 32 int slots, totalDuTotal
    /// holds the overall count, and lastDone starts at 1 January 2000 instead of DateTime.MinValue.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class statsMediaDiffComputer
    {
        public int id;
        public string name;
        public int totalDuTotal = 0;
        public int[] total = new int[32];
        public int count = 0;
        public DateTime lastDone = new DateTime(2000,01,01);

        public statsMediaDiffComputer()
        {
            // Sets each of the 32 slots of total to 0 when the object is constructed.
            for (int i = 0; i < 32; i++)
            {
                total[i] = 0;

            }
        }
    }
    /// <summary>
    /// Groups statsMediaDiffComputer items under one media id and name, with totalGeneral kept
    /// alongside them.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class statsMediaDiff
    {
        public int id;
        public string name;
        public int totalGeneral = 0;
        public List<statsMediaDiffComputer> items = new List<statsMediaDiffComputer>();
    }
    /// <summary>
    /// Per-id results that statsEnreg.AddLog fills. listDt keeps every timestamp, total[d] counts
    /// timestamps in day bucket d, and totalDuTotal counts all of them.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class statsEnregDiff
    {
        public int id;
        public List<DateTime> listDt = new List<DateTime>();
        public int[] total = new int[32];
        public int totalDuTotal = 0;
        /// <summary>
        /// Sets each of the 32 slots of total to 0 when the object is constructed.
        /// </summary>
        public statsEnregDiff()
        {
            for (int i = 0; i < 32; i++)
            {
                total[i] = 0;

            }
        }
    }
    /// <summary>
    /// Device id, name and schedule level. Sorting compares only name, with the culture-sensitive
    /// String.Compare.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class deviceAndName  : System.IComparable
    {

        public int id = 0;
        public string name = "";
        public string ScheduleLevel = "";
        int System.IComparable.CompareTo(object obj)
        {
            deviceAndName c = (deviceAndName)obj;
            return String.Compare(this.name, c.name);
        }
    }
    /// <summary>
    /// Collects timestamped entries per id over a period that begins at startDate. AddLog fills
    /// sdiffs, and sorting compares name.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]

    public class statsEnreg  : System.IComparable
    {
        public string name = "";
        public string ScheduleLevel = "";
        public string filename = "";
        public int id = 0;

        /// <summary>
        /// The day index is the whole number of days from startDate to dt, truncated toward zero.
        /// Example: startDate 1 March 00:00 and dt 3 March 18:00 give 2.75 days, so index 2.
        /// Indices below 0 or from 31 upward are forced to 0, so only slots 0 to 30 are written.
        /// The id parameter is the dictionary key and hides the id field.
        /// </summary>
        public void AddLog(int id, DateTime dt)
        {
            try
            {
                TimeSpan difference = dt.Subtract(startDate);
                int days = (int)difference.TotalDays;
                // dt half a day before startDate gives -0.5, which truncates to 0 and lands in
                // slot 0 without this check. dt 40 days after gives 40 and is moved to slot 0
                // here. If startDate is left at its default, nearly every dt exceeds 30 days and
                // ends up in slot 0.
                if (days < 0 || days >= 31)
                    days = 0;

                // For an existing id, listDt, the day bucket and totalDuTotal grow together on
                // every call. So totalDuTotal equals listDt.Count and the sum of total for that
                // id.
                if (sdiffs.ContainsKey(id))
                {
                    sdiffs[id].listDt.Add(dt);
                    sdiffs[id].total[days]++;
                    sdiffs[id].totalDuTotal++;


                }
                else
                {
                    // The first timestamp for an id creates its statsEnregDiff and counts that
                    // timestamp exactly as the update branch does.
                    statsEnregDiff se = new statsEnregDiff();
                    se.id = id;
                    se.listDt.Add(dt);
                    se.total[days]++;
                    se.totalDuTotal++;
                    sdiffs.Add(id,se);
                }
            }
            catch
            {
                
            }
        }
        /// <summary>
        /// duration and startDate are only read here by AddLog, which uses startDate as day 0 of
        /// the buckets.
        /// </summary>
        public int duration = 0;
        public DateTime startDate;
        public Dictionary<int, statsEnregDiff> sdiffs = new Dictionary<int, statsEnregDiff>();


        int System.IComparable.CompareTo(object obj)
        {
            statsEnreg c = (statsEnreg)obj;
            return String.Compare(this.name, c.name);
        }


    }
    /// <summary>
    /// Placement of one device on an irregular wall, with offsets, translation, angle, two scales
    /// and pixel resolution. The numeric fields default to 0, and emp is created with the record so
    /// it is never null on a new instance.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class irregularWall
    {
        public int deviceID = 0;
        public string deviceName = "";
        public double dx = 0;
        public double dy = 0;
        public double tx = 0;
        public double ty = 0;
        public double angle = 0;
        public double scale1 = 0;
        public double scale2 = 0;
        public int resx = 0;
        public int resy = 0;
        public Employee emp = new Employee();
    }

    /// <summary>
    /// Simple id and name pair, with auto-properties that XmlSerializer writes as elements.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class Employee
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }


    /// <summary>
    /// Wall layout settings with file and string persistence. Only the public fields are saved;
    /// Devices is runtime-only. OnPropertyChanged raises PropertyChanged with the given name when
    /// at least one handler is attached.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class irregularWallConfig : INotifyPropertyChanged
    {
        public static String UTF8ByteArrayToString(Byte[] characters)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            String constructedString = encoding.GetString(characters, 0, characters.Length);
            return (constructedString);
        }
        public static Byte[] StringToUTF8ByteArray(String pXmlString)
        {
            var encoding = new UTF8Encoding();
            var byteArray = encoding.GetBytes(pXmlString);
            return byteArray;
        }
        /// <summary>
        /// Returns this object as indented UTF-8 XML text. On any serialization error, the error is
        /// printed and "" is returned, so an empty result signals failure.
        /// </summary>
        public string saveMyXMLToString()
        {
            string XmlizedString = "";
            try
            {


                var memoryStream = new MemoryStream();
                var xs = new XmlSerializer(GetType());
                var xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8)
                {
                    Formatting = Formatting.Indented

                };
                xs.Serialize(xmlTextWriter, this);
                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
                XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());

            }
            catch (System.Exception e)
            {
                System.Console.WriteLine("error:" + e.Message.ToString());
            }
            return (XmlizedString);
        }
        /// <summary>
        /// Serialization and the file write are guarded separately. If serialization fails, the
        /// file is not written and keeps whatever was there.
        /// </summary>
        public static void SerializeObject(Object pObject, string filename)
        {
            string XmlizedString = "";
            try
            {
                var memoryStream = new MemoryStream();
                var xs = new XmlSerializer(pObject.GetType());
                var xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8)
                {
                    Formatting = Formatting.Indented

                };
                xs.Serialize(xmlTextWriter, pObject);
                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
                XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());

            }
            catch (System.Exception e)
            {
                System.Console.WriteLine("error:" + e.Message.ToString());
                return;
            }

            try
            {
                // File.CreateText creates the file or truncates an existing one before the text is
                // written.
                var sw = File.CreateText(filename);
                sw.Write(XmlizedString);
                sw.Close();
                sw.Dispose();


            }
            catch (System.Exception e)
            {
                System.Console.WriteLine("error:" + e.Message.ToString());
            }
        }
        /// <summary>
        /// Parses XML text from memory with the same namespace fix-up as load. Errors are not
        /// printed, so a failure shows only as a null result.
        /// </summary>
        public irregularWallConfig loadFromString(string s)
        {
            irregularWallConfig xmlParams = null;
            try
            {

                String xmlParamsString = s;
                var start = xmlParamsString.IndexOf("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", StringComparison.OrdinalIgnoreCase);
                // Without the xsi declaration, an exact "<irregularWallConfig>" tag is replaced by
                // the XML declaration plus the xsi and xsd namespace declarations. A tag that
                // already has attributes is left as it is.
                if (start == -1)
                {
                    xmlParamsString = xmlParamsString.Replace("<irregularWallConfig>", "<?xml version=\"1.0\" encoding=\"utf-8\"?><irregularWallConfig xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">");

                }
                // This placeholder is replaced by the deserialized object on the next lines, or by
                // null if parsing fails.
                xmlParams = new irregularWallConfig();
                var xs = new XmlSerializer(GetType());
                var memoryStream = new MemoryStream(StringToUTF8ByteArray(xmlParamsString));
                xmlParams = (irregularWallConfig)xs.Deserialize(memoryStream);
            }
            catch (System.Exception e)
            {
                String toLog = "in EcranCommandParams load: " + e.Message.ToString();
                xmlParams = null;

            }

            return xmlParams;
        }


        /// <summary>
        /// Reads the whole file at path, applies the same root-tag fix-up, and returns a new
        /// deserialized instance. The current instance is not modified, and any read or parse error
        /// returns null.
        /// </summary>
        public irregularWallConfig load(string path)
        {
            irregularWallConfig xmlParams = null;
            try
            {
                var sr = new StreamReader(path);
                String xmlParamsString = sr.ReadToEnd();
                sr.Close();
                sr.Dispose();
                var start = xmlParamsString.IndexOf("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", StringComparison.OrdinalIgnoreCase);
                if (start == -1)
                {
                    xmlParamsString = xmlParamsString.Replace("<irregularWallConfig>", "<?xml version=\"1.0\" encoding=\"utf-8\"?><irregularWallConfig xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">");

                }
                xmlParams = new irregularWallConfig();
                var xs = new XmlSerializer(GetType());
                var memoryStream = new MemoryStream(StringToUTF8ByteArray(xmlParamsString));
                xmlParams = (irregularWallConfig)xs.Deserialize(memoryStream);
            }
            catch (System.Exception e)
            {
                String toLog = "in EcranCommandParams load: " + e.Message.ToString();
                xmlParams = null;

            }

            return xmlParams;
        }
        /// <summary>
        /// Saves through SerializeObject, which handles its own errors. If serialization fails, the
        /// existing file is kept.
        /// </summary>
        public void write(String fname)
        {
            try
            {
                SerializeObject(this, fname);
            }
            catch (System.Exception e)
            {

                String toLog = "error in EcranCommandParams write: " + e.Message.ToString();

            }
        }
        /// <summary>
        /// Handlers attached here are not serialized, because XmlSerializer ignores events.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Dimensions, background and grid settings. Any element missing from a loaded file keeps
        /// the initializer value shown.
        /// </summary>
        public int physicalWidth = 0;
        public int physicalHeight = 0;
        public int virtualWidth = 0;
        public int virtualHeight = 0;
        public int backgroundID = 0;
        public string background = "";
        public int gridX = 0;
        public int gridY = 0;
        public bool hideGrid = false;
        /// <summary>
        /// Written as one irregularWalls element holding an irregularWall element for each entry.
        /// On load, entries are added to the list created by the initializer.
        /// </summary>
        [XmlArray("irregularWalls")]
        [XmlArrayItem("irregularWall")]
        public List<irregularWall> irregularWalls = new List<irregularWall>();
        /// <summary>
        /// Never saved or loaded, so after load or loadFromString this list is empty and the caller
        /// must fill it again.
        /// </summary>
        [XmlIgnore] public List<everyWhereDatas> Devices = new List<everyWhereDatas>();

    }

    /// <summary>
    /// Media record with the same persistence members as irregularWallConfig. With no XmlRoot
    /// attribute, the root element is named after the class, which is why load looks for
    /// "&lt;mediaInfo&gt;".
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class mediaInfo : INotifyPropertyChanged
    {
        public static String UTF8ByteArrayToString(Byte[] characters)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            String constructedString = encoding.GetString(characters, 0, characters.Length);
            return (constructedString);
        }
        public static Byte[] StringToUTF8ByteArray(String pXmlString)
        {
            var encoding = new UTF8Encoding();
            var byteArray = encoding.GetBytes(pXmlString);
            return byteArray;
        }
        /// <summary>
        /// Serializes this object to indented UTF-8 XML text and returns "" if serialization
        /// throws.
        /// </summary>
        public string saveMyXMLToString()
        {
            string XmlizedString = "";
            try
            {


                var memoryStream = new MemoryStream();
                var xs = new XmlSerializer(GetType());
                var xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8)
                {
                    Formatting = Formatting.Indented

                };
                xs.Serialize(xmlTextWriter, this);
                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
                XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());

            }
            catch (System.Exception e)
            {
                System.Console.WriteLine("error:" + e.Message.ToString());
            }
            return (XmlizedString);
        }
        /// <summary>
        /// If serialization fails, nothing is written and filename keeps its previous content.
        /// </summary>
        public static void SerializeObject(Object pObject, string filename)
        {
            string XmlizedString = "";
            try
            {
                var memoryStream = new MemoryStream();
                var xs = new XmlSerializer(pObject.GetType());
                var xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8)
                {
                    Formatting = Formatting.Indented

                };
                xs.Serialize(xmlTextWriter, pObject);
                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
                XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());

            }
            catch (System.Exception e)
            {
                System.Console.WriteLine("error:" + e.Message.ToString());
                return;
            }

            try
            {
                var sw = File.CreateText(filename);
                sw.Write(XmlizedString);
                sw.Close();
                sw.Dispose();


            }
            catch (System.Exception e)
            {
                System.Console.WriteLine("error:" + e.Message.ToString());
            }
        }
        /// <summary>
        /// Builds a mediaInfo from XML text. The namespace fix-up applies only to an exact
        /// "&lt;mediaInfo&gt;" opening tag, and any parse error returns null without output.
        /// </summary>
        public mediaInfo loadFromString(string s)
        {
            mediaInfo xmlParams = null;
            try
            {

                String xmlParamsString = s;
                var start = xmlParamsString.IndexOf("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", StringComparison.OrdinalIgnoreCase);
                if (start == -1)
                {
                    xmlParamsString = xmlParamsString.Replace("<mediaInfo>", "<?xml version=\"1.0\" encoding=\"utf-8\"?><mediaInfo xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">");

                }
                xmlParams = new mediaInfo();
                var xs = new XmlSerializer(GetType());
                var memoryStream = new MemoryStream(StringToUTF8ByteArray(xmlParamsString));
                xmlParams = (mediaInfo)xs.Deserialize(memoryStream);
            }
            catch (System.Exception e)
            {
                String toLog = "in EcranCommandParams load: " + e.Message.ToString();
                xmlParams = null;

            }

            return xmlParams;
        }


        /// <summary>
        /// Reads the file at path, applies the same fix-up, and returns a new instance, or null on
        /// any error. The object this is called on is not changed.
        /// </summary>
        public mediaInfo load(string path)
        {
            mediaInfo xmlParams = null;
            try
            {
                var sr = new StreamReader(path);
                String xmlParamsString = sr.ReadToEnd();
                sr.Close();
                sr.Dispose();
                var start = xmlParamsString.IndexOf("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", StringComparison.OrdinalIgnoreCase);
                if (start == -1)
                {
                    xmlParamsString = xmlParamsString.Replace("<mediaInfo>", "<?xml version=\"1.0\" encoding=\"utf-8\"?><mediaInfo xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">");

                }
                xmlParams = new mediaInfo();
                var xs = new XmlSerializer(GetType());
                var memoryStream = new MemoryStream(StringToUTF8ByteArray(xmlParamsString));
                xmlParams = (mediaInfo)xs.Deserialize(memoryStream);
            }
            catch (System.Exception e)
            {
                String toLog = "in EcranCommandParams load: " + e.Message.ToString();
                xmlParams = null;

            }

            return xmlParams;
        }
        /// <summary>
        /// Delegates to SerializeObject. A serialization failure leaves the target file unchanged,
        /// while a write failure is printed to the console.
        /// </summary>
        public void write(String fname)
        {
            try
            {
                SerializeObject(this, fname);
            }
            catch (System.Exception e)
            {

                String toLog = "error in EcranCommandParams write: " + e.Message.ToString();

            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// Identifiers and names of one media item, all defaulting to 0 or "".
        /// </summary>
        public int id = 0;
        public string title = "";
        public string name = ""; 
        public string fullname = "";
        


    }
    /// <summary>
    /// Occupancy state of one room, where occupied defaults to false.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class TVTCapteur
    {
        public string roomName = "";
        public bool occupied = false;
    }
    /// <summary>
    /// Root list of room occupancy entries. load matches the "&lt;TVTCapteurs&gt;" tag that the
    /// XmlRoot attribute names.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    [XmlRootAttribute("TVTCapteurs")]
    public class TVTCapteurs
    {
        public List<TVTCapteur> capteurs = new List<TVTCapteur>();

        public static String UTF8ByteArrayToString(Byte[] characters)
        {

            UTF8Encoding encoding = new UTF8Encoding();
            String constructedString = encoding.GetString(characters, 0, characters.Length);
            return (constructedString);
        }
        public static Byte[] StringToUTF8ByteArray(String pXmlString)
        {
            var encoding = new UTF8Encoding();
            var byteArray = encoding.GetBytes(pXmlString);
            return byteArray;
        }
        /// <summary>
        /// If serialization fails, the write step is skipped and the file is left as it was.
        /// </summary>
        public static void SerializeObject(Object pObject, string filename)
        {
            string XmlizedString = "";
            try
            {
                var memoryStream = new MemoryStream();
                var xs = new XmlSerializer(pObject.GetType());
                var xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8)
                {
                    Formatting = Formatting.Indented

                };
                xs.Serialize(xmlTextWriter, pObject);
                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
                XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());

            }
            catch (System.Exception e)
            {
                System.Console.WriteLine("error:" + e.Message.ToString());
                return;
            }

            try
            {
                var sw = File.CreateText(filename);
                sw.Write(XmlizedString);
                sw.Close();


            }
            catch (System.Exception e)
            {
                System.Console.WriteLine("error:" + e.Message.ToString());
            }
        }
        /// <summary>
        /// Reads fname, adds the declaration and namespaces when an exact "&lt;TVTCapteurs&gt;" tag
        /// lacks them, and returns a new deserialized list. Errors are printed, and null is
        /// returned.
        /// </summary>
        public TVTCapteurs load(String fname)
        {
            TVTCapteurs xmlParams = null;
            try
            {
                var sr = new StreamReader(fname);
                String xmlParamsString = sr.ReadToEnd();
                sr.Close();
                sr.Dispose();
                var start = xmlParamsString.IndexOf("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", StringComparison.OrdinalIgnoreCase);
                if (start == -1)
                {
                    xmlParamsString = xmlParamsString.Replace("<TVTCapteurs>", "<?xml version=\"1.0\" encoding=\"utf-8\"?><TVTCapteurs xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">");

                }
                xmlParams = new TVTCapteurs();
                var xs = new XmlSerializer(GetType());
                var memoryStream = new MemoryStream(StringToUTF8ByteArray(xmlParamsString));
                xmlParams = (TVTCapteurs)xs.Deserialize(memoryStream);
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine("error: " + e.Message.ToString());
                xmlParams = null;
            }

            return xmlParams;
        }
        /// <summary>
        /// Saves this list through SerializeObject. That method prints its own errors, so failures
        /// appear on the console from there.
        /// </summary>
        public void write(String fname)
        {
            try
            {
                SerializeObject(this, fname);
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine("error: " + e.Message.ToString());
            }
        }
    }

}

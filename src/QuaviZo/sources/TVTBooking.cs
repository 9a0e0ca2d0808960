/*
 * Stores booking data and its configuration entry as XML, and packs extra settings into one
 * delimited string. TVTBooking holds a snapshot of rooms, room events and lookup lists, and
 * XmlSerializer reads and writes it. Before parsing, load and loadFromString add the xsi/xsd
 * namespace declarations to a bare root tag. TVTBookingElt is a configuration record whose
 * serialized properties sit beside XmlIgnore fields. Those ignored fields survive a save and load
 * only inside Param1: faitArgument packs them as "num,value" pairs joined by '¤', and metArgument
 * unpacks them through getArgument. clearModifs and regardeModifs reset and query change flags
 * across the Batiments tree.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace QuaviZo.sources
{
    /// <summary>
    /// The root element name is fixed as "TVTBooking", which the namespace injection in load and
    /// loadFromString also matches literally.
    /// </summary>
    [XmlRoot("TVTBooking")]
    [Obfuscation(Exclude = true)]
    public class TVTBooking
    {

        public DateTime startDate;
        public DateTime endDate;
        /// <summary>
        /// 1900-01-01 acts as the "never set" value for lastModified.
        /// </summary>
        public DateTime lastModified = new DateTime(1900, 1, 1);
        public Int32 logoID = 0;
        public string logo = "";
        public Int32 flags = 0;
        public Int32 calendarNum = 0;
        public string IPX800URL = "";
        public string IPX800User = "";
        public string IPX800Password = "";
        /// <summary>
        /// Offset from UTC in minutes. The constructor replaces 120 with the machine's current
        /// offset, and a value read from XML then overwrites that, because XmlSerializer builds the
        /// object through this constructor before filling its fields.
        /// </summary>
        public Int32 timeZone = 120;
        public Int32 timeZone2 = 0;
        public string timeZoneID = "";
        public string timeZoneIANA = "";
        /// <summary>
        /// TVTRoomInfos and TVTRoomEvents start empty rather than null, so compare can read their
        /// Count without a null check.
        /// </summary>
        public List<TVTRoomInfo> TVTRoomInfos = new List<TVTRoomInfo>();
        public List<TVTRoomEvent> TVTRoomEvents = new List<TVTRoomEvent>();
        /// <summary>
        /// rlu and floors start null. compare treats a null rlu and an empty rlu as equal.
        /// </summary>
        public List<RoomLU> rlu = null;
        public List<TVTFloor> floors = null;
        public TVTBooking()
        {
            try
            {
                // The offset is taken at the current date, so daylight saving time counts: a zone
                // at UTC+1 gives 120 in summer and 60 in winter. Any failure leaves the default of
                // 120.
                TimeZone localZone = TimeZone.CurrentTimeZone;
                DateTime currentDate = DateTime.Now;
                TimeSpan currentOffset = localZone.GetUtcOffset(currentDate);
                timeZone = (int)currentOffset.TotalMinutes;
            }
            catch { }
        }

        /// <summary>
        /// Decodes UTF-8 bytes into a .NET string. The serialize helpers use it to turn the memory
        /// stream contents back into text.
        /// </summary>
        public static string UTF8ByteArrayToString(Byte[] characters)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            String constructedString = encoding.GetString(characters);
            return (constructedString);
        }

        /*
         * Convert a string to utf8 bytes array 
         */
        public static Byte[] StringToUTF8ByteArray(string pXmlString)
        {
            // Encodes the XML text as UTF-8 bytes so that XmlSerializer can read it from a
            // MemoryStream.
            UTF8Encoding encoding = new UTF8Encoding();
            Byte[] byteArray = encoding.GetBytes(pXmlString);
            return byteArray;
        }

        /*
         * Serialize an object into an XML string
         */
        public string SerializeObjectToString(Object pObject)
        {
            // Returns the indented XML form of any object, built with the same steps as
            // SerializeObject but without touching the disk. On any exception it prints the
            // message and returns an empty string, so callers can't tell a failure from empty
            // output except by checking for "".
            try
            {
                MemoryStream memoryStream = new MemoryStream();
                // The serializer is built for the runtime type of the argument, so a subclass
                // instance is written with its own members.
                XmlSerializer xs = new XmlSerializer(pObject.GetType());
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
                xmlTextWriter.Formatting = Formatting.Indented;
                xs.Serialize(xmlTextWriter, pObject);
                // BaseStream is the same MemoryStream handed to the writer, so ToArray yields the
                // full serialized bytes.
                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
                string sString = UTF8ByteArrayToString(memoryStream.ToArray());
                return sString;
            }
            catch (Exception e)
            {
                Console.WriteLine("error:" + e.Message.ToString());
                return "";
            }
        }

        /*
         * Make an serialization of an object in an XML file
         */
        public static void SerializeObject(Object pObject, string filename)
        {
            // Serializes the object to indented UTF-8 XML in memory, then writes that text to
            // filename. Errors are printed to the console and not rethrown.
            try
            {
                string sString = null;
                MemoryStream memoryStream = new MemoryStream();
                XmlSerializer xs = new XmlSerializer(pObject.GetType());
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
                xmlTextWriter.Formatting = Formatting.Indented;
                xs.Serialize(xmlTextWriter, pObject);
                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
                sString = UTF8ByteArrayToString(memoryStream.ToArray());
                // File.CreateText creates the file or truncates an existing one, so a previous
                // copy is replaced entirely.
                StreamWriter sw = File.CreateText(filename);
                sw.Write(sString);
                sw.Close();
                sw.Dispose();
            }
            catch (Exception e)
            {
                Console.WriteLine("error:" + e.Message.ToString());
            }
        }

        /// <summary>
        /// Parses XML text into a new TVTBooking. It returns null if parsing fails at any step, so
        /// callers must check the result. The instance is only needed to call GetType, and its own
        /// fields are not changed.
        /// </summary>
        public TVTBooking loadFromString(string s)
        {
            TVTBooking b = null;
            try
            {
                // Searches case-insensitively for the xsi namespace declaration.
                Int32 pos = s.IndexOf("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", StringComparison.OrdinalIgnoreCase);
                if (pos == -1)
                {
                    // Only a root tag written exactly as "<TVTBooking>" with no attributes is
                    // rewritten. It gains the xsi and xsd declarations so that any xsi-prefixed
                    // attributes in the body resolve to a declared namespace. For example,
                    // "<TVTBooking><startDate>" becomes "<TVTBooking xmlns:xsi=...
                    // xmlns:xsd=...><startDate>".
                    s = s.Replace("<TVTBooking>", "<TVTBooking xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">");
                }
                // This object is replaced by the deserialized one on the next lines. It only
                // matters if a later step throws, since b then stays this empty booking, except
                // that the catch block always returns the variable b.
                b = new TVTBooking();
                XmlSerializer xmlSerializer = new XmlSerializer(GetType());
                MemoryStream memStream = new MemoryStream(TVTBooking.StringToUTF8ByteArray(s));
                // The text is turned back into UTF-8 bytes because XmlSerializer reads from a
                // stream here.
                b = (TVTBooking)xmlSerializer.Deserialize(memStream);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message.ToString());
            }
            return b;
        }

        /// <summary>
        /// Reads the whole file, applies the same namespace repair as loadFromString, and
        /// deserializes it. Missing files, read errors and malformed XML all end in a console
        /// message and a null result.
        /// </summary>
        public TVTBooking load(string fname)
        {
            TVTBooking b = null;
            try
            {
                StreamReader stream = new StreamReader(fname);
                string xml = stream.ReadToEnd();
                stream.Close();
                stream.Dispose();
                // The same check as in loadFromString: an existing xsi declaration leaves the text
                // untouched.
                Int32 pos = xml.IndexOf("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", StringComparison.OrdinalIgnoreCase);
                if (pos == -1)
                {
                    xml = xml.Replace("<TVTBooking>", "<TVTBooking xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">");
                }
                b = new TVTBooking();
                XmlSerializer xmlSerializer = new XmlSerializer(GetType());
                MemoryStream memStream = new MemoryStream(TVTBooking.StringToUTF8ByteArray(xml));
                b = (TVTBooking)xmlSerializer.Deserialize(memStream);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message.ToString());
            }
            return b;
        }
        /// <summary>
        /// Saves this booking to fname through SerializeObject, which replaces any existing file.
        /// </summary>
        public void write(string fname)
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
        /// Checks whether two bookings hold the same room infos, room events and rlu entries, in
        /// the same order, element by element. Scalar fields such as the dates, logo and time zone
        /// are not examined. Each failure appends a reason to debug and returns false. An element
        /// compare may add its own text first, and the index message follows it.
        /// </summary>
        public bool compare(TVTBooking b, ref string debug)
        {

            try
            {
                // Counts are checked first so that the indexed loops below never read past the end
                // of b's lists.
                if (TVTRoomInfos.Count != b.TVTRoomInfos.Count)
                {
                    debug += "TVTRoomInfos.Count != b.TVTRoomInfos.Count";
                    return false;
                }
                if (TVTRoomEvents.Count != b.TVTRoomEvents.Count)
                {
                    debug += "TVTRoomEvents.Count(" + TVTRoomEvents.Count + ") != b.TVTRoomEvents.Count(" + b.TVTRoomEvents.Count + ")";
                    return false;
                }
                for (int i = 0; i < TVTRoomInfos.Count; i++)
                {
                    // Lists are compared by position, so the same rooms in a different order count
                    // as a difference.
                    if (!TVTRoomInfos[i].compare(b.TVTRoomInfos[i], ref debug))
                    {
                        debug += "TVTRoomInfos[" + i + "].compare(b.TVTRoomInfos[" + i + "]";
                        return false;
                    }
                }
                if (b.TVTRoomEvents.Count != TVTRoomEvents.Count)
                {
                    debug += "TVTRoomEvents.Count != b.TVTRoomEvents.Count";
                    return false;
                }
                for (int j = 0; j < TVTRoomEvents.Count; j++)
                {
                    if (!TVTRoomEvents[j].compare(b.TVTRoomEvents[j], ref debug))
                    {
                        debug += "TVTRoomEvents[" + j + "].compare(b.TVTRoomEvents[" + j + "]";
                        return false;
                    }
                }
                // A null rlu on one side and an empty list on the other count as equal. For
                // example, rlu null and b.rlu with Count 0 sets err to false, and the next block
                // is skipped because one side is null.
                if ((rlu != null && b.rlu == null) || (rlu == null && b.rlu != null))
                {
                    bool err = true;
                    if(rlu != null && rlu.Count == 0)
                    {
                        err = false;
                    }
                    if(b.rlu != null && b.rlu.Count == 0)
                    {
                        err = false;
                    }
                    if (err)
                    {
                        debug += "rlu: one null, other not null";
                        return false;
                    }
                }
                // rlu is compared element by element only when both sides exist.
                if (rlu != null && b.rlu != null)
                {
                    if (rlu.Count != b.rlu.Count)
                    {
                        debug += "rlu: count doesn't match";
                        return false;
                    }
                    for (int i = 0; i < rlu.Count; i++)
                    {
                        if (!rlu[i].compare(b.rlu[i]))
                        {
                            debug += "rlu[" + i + "].compare(b.rlu[" + i + "]";
                            return false;
                        }
                    }
                }
                return true;
            }catch(Exception e){
                debug += "compare catch error: "+e.Message.ToString();
            }
            return false;
        }
    }
    /// <summary>
    /// A configuration entry for one booking source, with its connection settings, parameters and
    /// building tree. Public properties go into XML, while the XmlIgnore fields are working values
    /// that are rebuilt from Param1 by metArgument and packed back by faitArgument.
    /// </summary>
    [Obfuscation(Exclude = true)]

    public class TVTBookingElt
    {
        public Int32 idBElt { get; set; }
        public String filename { get; set; }
        public Int32 mode { get; set; }
        public string googleKey { get; set; }
        public Int32 nbreJours { get; set; }
        public Int32 nbreJours1 { get; set; }

        public string exchange2007URL { get; set; }
        public string exchange2010URL { get; set; }
        public string requeaURL { get; set; }
        public string grrURL { get; set; }      
        public string user { get; set; }
        public string password { get; set; }
        public string cryptedPassword { get; set; }
        public Int32 logoID { get; set; }
        public string logo { get; set; }
        public Int32 flags { get; set; }
        public Int32 calendarNum { get; set; }
        public string TVTKeyID { get; set; }
        public string TVTKeyRoomListG { get; set; }
        public bool modeBatiment { get; set; }
        public Int32 company_ID { get; set; }
        public Int32 mode1 { get; set; }
        public string Description { get; set; }
        public string url { get; set; }
        /// <summary>
        /// Param1 holds the packed argument string read and written by metArgument and
        /// faitArgument. Its format is "num,value" pairs separated by '¤' with keys in ascending
        /// order, for example "1,30¤2,Salles".
        /// </summary>
        public string Param1 { get; set; }
        public string Param2 { get; set; }
        public string Param3 { get; set; }
        public string Param4 { get; set; }
        public string Param5 { get; set; }
        public string Param6 { get; set; }
        public Int32 Flags1 { get; set; }
        public Int32 Flags2 { get; set; }
       public exchangeCacheServer exchangeCacheServers { get; set; }

        /// <summary>
        /// IsActive only wraps isActive, and both are excluded from XML, so every freshly loaded
        /// entry starts active.
        /// </summary>
        [XmlIgnore]
        public bool IsActive
        {
            get { return isActive;}
            set{isActive = value; }
        }
        [XmlIgnore]
        public bool isActive = true;
        [XmlIgnore]
        public Int32 dureeMaxEvenement = 0;
        /// <summary>
        /// The remaining XmlIgnore fields are filled from Param1 by metArgument. Only those listed
        /// there survive a round trip.
        /// </summary>
        [XmlIgnore]
        public List<Int32> avertirID = null;
        [XmlIgnore]
        public bool loaded = false;
        /// <summary>
        /// b and rlu are excluded from XML, and nothing in this class sets them.
        /// </summary>
        [XmlIgnore]
        public TVTBooking b = null;
        [XmlIgnore]
        public List<RoomLU> rlu = null;
        [XmlIgnore]
        public string securitySID = "";
        [XmlIgnore]
        public Int32 nbreJours2 = 0;
        [XmlIgnore]
        public string mailForReport = "";
        [XmlIgnore]
        public DateTime lastMailForExpiredToken = new DateTime(1900,1,1);
        [XmlIgnore]
        public Int32 lastStateExpiredToken = 0;
        [XmlIgnore]
        public string nomListeSalles = "";
        [XmlIgnore]
        public Int32 office365Token = 0;
        [XmlIgnore]
        public string office365TenantId = "";
        [XmlIgnore]
        public string sboTenant = "";
        [XmlIgnore]
        public string sboAppId = "";
        [XmlIgnore]
        public string sboRedirect = "";
        [XmlIgnore]
        public string tokenIssuer = "";
        [XmlIgnore]
        public string tokenOriginalDate = "";
        [XmlIgnore]
        public int btimezone = 0;
        [XmlIgnore]
        public int btimezoneId = 0;
        [XmlIgnore]
        public string btimezoneStd = "";
        [XmlIgnore]
        public string btimezoneIANA = "";
        [XmlIgnore]
        public string halfdayParams = "";
        

        /// <summary>
        /// Rooms, Batiments and deleteBatiments are created empty by the constructor. regardeModifs
        /// reads deleteBatiments.Count without a null check, so it must stay non-null.
        /// </summary>
        public List<Room> Rooms { get;set; }       
        public List<Batiment> Batiments { get; set; }

        public List<Int32> deleteBatiments { get; set; }

        /// <summary>
        /// modifs is the entry-level change flag. clearModifs sets it to false, but regardeModifs
        /// does not read it.
        /// </summary>
        public bool modifs { get; set; }
        /// <summary>
        /// Sets defaults for every serialized property; for example, mode defaults to 1 and
        /// nbreJours to 2. XmlSerializer runs this constructor before applying the XML values, so
        /// absent elements keep these defaults.
        /// </summary>
        public TVTBookingElt()
        {
            idBElt = 0;
            filename = "";
            mode = 1;
            googleKey = "";
            nbreJours = 2;
            nbreJours1 = 0;
            exchange2007URL = "";
            exchange2010URL = "";
            requeaURL = "";
            grrURL = "";
            user = "";
            password = "";
            cryptedPassword = "";
            logoID = 0;
            logo = "";
            flags = 0;
            calendarNum = 0;
            TVTKeyID = "";
            TVTKeyRoomListG = "";
            modeBatiment = false;
            company_ID = 0;
            mode1 = 0;
            Description = "";
            url = "";
            Param1 = "";
            Param2 = "";
            Param3 = "";
            Param4 = "";
            Param5 = "";
            Param6 = "";
            Flags1 = 0;
            Flags2 = 0;
            exchangeCacheServers = null;
            tokenIssuer = "";
            tokenOriginalDate = "";
            Rooms = new List<Room>();
            Batiments = new List<Batiment>();
            deleteBatiments = new List<Int32>();
            modifs = false;
        }
        /// <summary>
        /// Rebuilds the XmlIgnore working fields from Param1. It first resets each one to its
        /// default, so a key missing from Param1 leaves the default instead of a stale value. It is
        /// the inverse of faitArgument, and numeric keys that fail to parse are silently kept at 0.
        /// </summary>
        public void metArgument()
        {
            dureeMaxEvenement = 0;
            office365Token = 0;
            nomListeSalles = "";
            mailForReport = "";
            sboTenant = "";
            sboAppId = "";
            sboRedirect = "";
            securitySID = "";
            nbreJours2 = 0;
            office365TenantId = "";
            tokenIssuer = "";
            tokenOriginalDate = "";
            btimezone = 0;
            btimezoneId = 0;
            btimezoneStd = "";
            btimezoneIANA = "";
            halfdayParams = "";
            lastMailForExpiredToken = new DateTime(1900,1,1);
            lastStateExpiredToken = 0;
            string s1;

            // fr-FR is used on both sides (here and in faitArgument), so the date text written for
            // key 19 parses back with the same format.
            System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("fr-FR");
            if (Param1 != null && Param1 != "")
            {
                // Key 1 holds dureeMaxEvenement as an integer. Non-numeric text throws, and the
                // empty catch leaves it at 0.
                s1 = getArgument(Param1, 1);
                if (s1 != "")
                {
                    try
                    {
                        dureeMaxEvenement = Int32.Parse(s1);
                    }
                    catch { }
                }
                // String keys are copied as they are. getArgument returns "" for an absent key,
                // which matches the reset default.
                nomListeSalles = getArgument(Param1, 2);
                s1 = getArgument(Param1, 3);
                if (s1 != "")
                {
                    try
                    {
                        office365Token = Int32.Parse(s1);
                    }
                    catch { }
                }
                sboTenant = getArgument(Param1, 4);
                sboAppId = getArgument(Param1, 5);
                sboRedirect = getArgument(Param1, 6);
                securitySID = getArgument(Param1, 7);
                s1 = getArgument(Param1, 8);
                if (s1 != "")
                {
                    try
                    {
                        nbreJours2 = Int32.Parse(s1);
                    }
                    catch { }
                }
                office365TenantId = getArgument(Param1, 9);
                tokenIssuer = getArgument(Param1, 10);
                tokenOriginalDate = getArgument(Param1, 11);
                mailForReport = getArgument(Param1, 12);              
                // Key 13 is neither read here nor written by faitArgument.
                s1 = getArgument(Param1, 14);
                if (s1 != "")
                {
                    try
                    {
                        btimezoneId = Int32.Parse(s1);
                    }
                    catch { }
                }
                s1 = getArgument(Param1, 15);
                if (s1 != "")
                {
                    try
                    {
                        btimezone = Int32.Parse(s1);
                    }
                    catch { }
                }
                btimezoneStd = getArgument(Param1, 16);
                btimezoneIANA = getArgument(Param1, 17);
                halfdayParams = getArgument(Param1, 18);
                s1 = getArgument(Param1, 19);
                if (s1 != "")
                {
                    try
                    {
                        // The date must match "yyyy/MM/dd HH:mm:ss" exactly, for example
                        // "2020/03/15 08:30:00". Any other form leaves the 1900-01-01 default.
                        lastMailForExpiredToken = DateTime.ParseExact(s1, "yyyy/MM/dd HH:mm:ss", culture);
                    }
                    catch { }
                }
                s1 = getArgument(Param1, 20);
                if (s1 != "")
                {
                    try
                    {
                        lastStateExpiredToken = Int32.Parse(s1);
                    }
                    catch { }
                }
            }
        }
        /// <summary>
        /// Returns the value stored under key num in a "num,value¤num,value" string, or "" if the
        /// key is absent, the string is empty, or a key is not an integer. n marks the '¤' before
        /// the current pair (-1 at the start), and pos marks the comma after its key.
        /// </summary>
        public string getArgument(string source, Int32 num)
        {
            Int32 n = -1;
            Int32 pos = -1;
            Int32 t = -1;
            try
            {
                if (source == null || source == "") return "";
                while (true)
                {
                    // The comma after the key is found from just past the previous separator, so
                    // commas inside the value itself are never read as key delimiters.
                    pos = source.IndexOf(',', n+1);
                    if (pos == -1) return "";
                    // Extracts the key text between the previous '¤' and this comma. For
                    // "1,30¤2,Salles" the first pass takes "1" from index 0 to the comma at 1.
                    string s = source.Substring(n+1, pos  - n - 1);
                    // A non-numeric key throws here, the catch swallows it, and the method returns
                    // "".
                    t = Int32.Parse(s);
                    // Keys are assumed to be ascending, as faitArgument writes them, so a key past
                    // num means num is absent. An out-of-order key written by hand after a larger
                    // key is never reached.
                    if (t > num) return "";
                    if (t == num)
                    {
                        // The value runs up to the next '¤', or to the end of the string for the
                        // last pair. Tracing num 2 in "1,30¤2,Salles": the second pass finds the
                        // comma at 6 and no further '¤', so it returns Substring(7), which is
                        // "Salles".
                        n = source.IndexOf('¤', pos+1);
                        if (n == -1)
                        {
                            return source.Substring(pos+1);
                        }
                        return source.Substring(pos+1, n  - pos - 1);
                    }
                    else
                    {
                        // A key smaller than num skips to the next pair. If no '¤' follows, the
                        // list is exhausted and the key is absent.
                        n = source.IndexOf('¤', pos+1);
                        if (n == -1)
                        {
                            return "";
                        }
                    }
                }
            }
            catch{ }
            return "";
        }

        /// <summary>
        /// Rebuilds Param1 from the XmlIgnore working fields, and is the inverse of metArgument.
        /// Fields still at their defaults (0, "", or 1900-01-01) are left out, so a string that is
        /// empty or at its default is never stored.
        /// </summary>
        public void faitArgument()
        {
            // Param1 is rebuilt from nothing, so any key not produced below, including unknown
            // ones, is dropped.
            Param1 = "";
            // Keys are appended in ascending order (1 to 12, then 14 to 20), which getArgument's
            // early exit on a larger key depends on.
            if (dureeMaxEvenement != 0)
            {
                Param1 = addArgument(Param1, 1, dureeMaxEvenement.ToString());
            }
            if (nomListeSalles != "") Param1 = addArgument(Param1, 2, nomListeSalles);
            if (office365Token != 0)
            {
                Param1 = addArgument(Param1, 3, office365Token.ToString());
            }
            if (sboTenant != "") Param1 = addArgument(Param1, 4, sboTenant);
            if (sboAppId != "") Param1 = addArgument(Param1, 5, sboAppId);
            if (sboRedirect != "") Param1 = addArgument(Param1, 6, sboRedirect);
            if (securitySID != "") Param1 = addArgument(Param1, 7, securitySID);
            if (nbreJours2 != 0)
            {
                Param1 = addArgument(Param1, 8, nbreJours2.ToString());
            }
            if (office365TenantId != "") Param1 = addArgument(Param1, 9, office365TenantId);
            if (tokenIssuer != "") Param1 = addArgument(Param1, 10, tokenIssuer);
            if (tokenOriginalDate != "") Param1 = addArgument(Param1, 11, tokenOriginalDate);
            if (mailForReport != "") Param1 = addArgument(Param1, 12, mailForReport);
            if (btimezoneId != 0)
            {
                Param1 = addArgument(Param1, 14, btimezoneId.ToString());
            }
            if (btimezone != 0)
            {
                Param1 = addArgument(Param1, 15, btimezone.ToString());
            }
            if (btimezoneStd != "")
            {
                Param1 = addArgument(Param1, 16, btimezoneStd);
            }
            if (btimezoneIANA != "")
            {
                Param1 = addArgument(Param1, 17, btimezoneIANA);
            }
            if(halfdayParams != "")
            {
                Param1 = addArgument(Param1, 18, halfdayParams);
            }
            // Writes key 19 only when the timestamp differs from the 1900-01-01 default that
            // metArgument resets to.
            if(lastMailForExpiredToken != new DateTime(1900,1,1))
            {
                System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("fr-FR");
                // The format matches the one metArgument parses, so the round trip returns the
                // same second-precision value.
                string s = lastMailForExpiredToken.ToString("yyyy/MM/dd HH:mm:ss", culture);
                Param1 = addArgument(Param1, 19, s);
            }
            if(lastStateExpiredToken != 0)
            {
                Param1 = addArgument(Param1, 20, lastStateExpiredToken.ToString());
            }

        }

        /// <summary>
        /// Appends one "num,arg" pair to source, adding the '¤' separator only when source already
        /// holds pairs. For example, addArgument("1,30", 2, "Salles") gives "1,30¤2,Salles". A null
        /// or empty arg leaves source unchanged, and a null source is treated as "".
        /// </summary>
        public string addArgument(string source, int num, string arg)
        {
            if (source == null) source = "";
            if (arg == null || arg == "") return source;
            if (source == "") return source + num.ToString() + "," + arg;
            else return source + "¤" + num.ToString() + "," + arg;
        }
        /// <summary>
        /// Marks the whole building tree as unchanged: it clears the flags on the entry, each
        /// Batiment, its rooms, their ressources, capteurs and IPX800s. It also replaces every
        /// pending deletion list with a new empty one. Afterwards regardeModifs returns false until
        /// something is flagged or deleted again.
        /// </summary>
        public void clearModifs()
        {
            modifs = false;
            // Fresh lists also ensure that the deletion lists regardeModifs reads are non-null.
            deleteBatiments = new List<Int32>();
            if (Batiments != null && Batiments.Count > 0)
            {
                for (Int32 j = 0; j < Batiments.Count; j++)
                {
                    Batiment bb = Batiments[j];
                    bb.modifs = false;
                    bb.deletedRooms = new List<int>();
                    bb.deletedRessources = new List<int>();
                    bb.deletedIPX800s = new List<int>();
                    bb.deletedCapteurs = new List<int>();
                    if (bb.Rooms != null && bb.Rooms.Count > 0)
                    {
                        for (Int32 i = 0; i < bb.Rooms.Count; i++)
                        {
                            Room rt = bb.Rooms[i];
                            rt.modifs = false;
                            if (rt.ressources != null && rt.ressources.Count > 0)
                            {
                                for (int k = 0; k < rt.ressources.Count; k++)
                                {
                                    rt.ressources[k].modifs = false;
                                }
                            }
                        }
                    }
                    if (bb.capteurs != null && bb.capteurs.Count > 0)
                    {
                        for (Int32 i = 0; i < bb.capteurs.Count; i++)
                        {
                            capteur c = bb.capteurs[i];
                            c.modifs = false;
                        }
                    }
                    if (bb.IPX800s != null && bb.IPX800s.Count > 0)
                    {
                        for (Int32 i = 0; i < bb.IPX800s.Count; i++)
                        {
                            IPX800 s = bb.IPX800s[i];
                            s.modifs = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true as soon as any pending change is found: a deleted building, or a flagged
        /// building, room, capteur or IPX800. It also returns true if any building has deleted
        /// rooms, ressources, capteurs or IPX800s. Room ressources' own flags are not checked here.
        /// </summary>
        public bool regardeModifs()
        {
            if (deleteBatiments.Count > 0) return true;
            if (Batiments != null && Batiments.Count > 0)
            {
                for (Int32 j = 0; j < Batiments.Count; j++)
                {
                    Batiment bb = Batiments[j];
                    if (bb.modifs) return true;
                    if (bb.Rooms != null && bb.Rooms.Count > 0)
                    {
                        for (Int32 i = 0; i < bb.Rooms.Count; i++)
                        {
                            Room rt = bb.Rooms[i];
                            if (rt.modifs) return true;
                        }
                    }
                    if (bb.capteurs != null && bb.capteurs.Count > 0)
                    {
                        for (Int32 i = 0; i < bb.capteurs.Count; i++)
                        {
                            capteur c = bb.capteurs[i];
                            if (c.modifs) return true;
                        }
                    }
                    if (bb.IPX800s != null && bb.IPX800s.Count > 0)
                    {
                        for (Int32 i = 0; i < bb.IPX800s.Count; i++)
                        {
                            IPX800 s = bb.IPX800s[i];
                            if (s.modifs) return true;
                        }
                    }
                    // These Count reads assume each Batiment's deletion lists are non-null, as
                    // clearModifs leaves them.
                    if (bb.deletedRessources.Count > 0) return true;
                    if (bb.deletedRooms.Count > 0) return true;
                    if (bb.deletedCapteurs.Count > 0) return true;
                    if (bb.deletedIPX800s.Count > 0) return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Returns a new entry carrying this entry's serialized settings, with modifs false. idBElt
        /// stays 0, exchangeCacheServers stays null, Rooms, Batiments and deleteBatiments are the
        /// new empty lists from the constructor, and the XmlIgnore fields keep their defaults until
        /// metArgument is called on the copy.
        /// </summary>
        public TVTBookingElt copie()
        {
            TVTBookingElt eltCopy = new TVTBookingElt();
            try
            {
                 eltCopy.filename = filename;
                 eltCopy.mode = mode;
                 eltCopy.googleKey = googleKey;
                 eltCopy.nbreJours = nbreJours;
                eltCopy.nbreJours1 = nbreJours1;
                eltCopy.exchange2007URL = exchange2007URL;
                eltCopy.exchange2010URL = exchange2010URL;
                eltCopy.requeaURL = requeaURL;
                 eltCopy.grrURL = grrURL;
                 eltCopy.user = user;
                 eltCopy.password = password;
                 eltCopy.cryptedPassword = cryptedPassword;
                 eltCopy.logo = logo;
                 eltCopy.logoID = logoID;
                 eltCopy.flags = flags;
                 eltCopy.calendarNum = calendarNum;
                 eltCopy.TVTKeyID = TVTKeyID;
                 eltCopy.TVTKeyRoomListG = TVTKeyRoomListG;
                 eltCopy.modeBatiment = modeBatiment;
                 eltCopy.company_ID = company_ID;
                 eltCopy.mode1 = mode1;
                 eltCopy.Description = Description;
                 eltCopy.url = url;
                 eltCopy.Param1 = Param1;
                 eltCopy.Param2 = Param2;
                 eltCopy.Param3 = Param3;
                 eltCopy.Param4 = Param4;
                 eltCopy.Param5 = Param5;
                 eltCopy.Param6 = Param6;
                 eltCopy.Flags1 = Flags1 ;
                 eltCopy.Flags2 = Flags2;
                eltCopy.modifs = false;
            }catch { }
            return eltCopy;
        }

        /// <summary>
        /// Checks the listed settings one by one and stops at the first difference. Strings are
        /// compared by value with ==. company_ID, Param6, idBElt and the building tree are not
        /// compared. A null b throws, because there is no catch here.
        /// </summary>
        public bool compare(TVTBookingElt b)
        {
            if (filename != b.filename) return false;
            if (mode != b.mode) return false;
            if (googleKey != b.googleKey) return false;
            if (nbreJours != b.nbreJours) return false;
            if (nbreJours1 != b.nbreJours1) return false;
            if (exchange2007URL != b.exchange2007URL) return false;
            if (exchange2010URL != b.exchange2010URL) return false;
            if (requeaURL != b.requeaURL) return false;
            if (grrURL != b.grrURL) return false;
            if (user != b.user) return false;
            if (password != b.password) return false;
            if (cryptedPassword != b.cryptedPassword) return false;
            if (logoID != b.logoID) return false;
            if (logo != b.logo) return false;
            if (flags != b.flags) return false;
            if (calendarNum != b.calendarNum) return false;
            if (TVTKeyID != b.TVTKeyID) return false;
            if (TVTKeyRoomListG != b.TVTKeyRoomListG) return false;
            if (modeBatiment != b.modeBatiment) return false;
            if (mode1 != b.mode1) return false;
            if (Description != b.Description) return false;
            if (url != b.url) return false;
            if (Param1 != b.Param1) return false;
            if (Param2 != b.Param2) return false;
            if (Param3 != b.Param3) return false;
            if (Param4 != b.Param4) return false;
            if (Param5 != b.Param5) return false;
            if (Flags1 != b.Flags1) return false;
            if (Flags2 != b.Flags2) return false;
            return true;

        }
    }
}

/*
 * Holds one building's booking record: its persisted fields, its child rooms, resources, sensors,
 * IPX800 units and floors, and lists of deleted ids. Settings marked XmlIgnore are packed into
 * Param1 as "number,value" entries joined by '¤'. metArgument unpacks Param1 into those fields
 * through getArgument and then calls metArgument on each IPX800, capteur and Room. faitArgument
 * rebuilds Param1 from the fields through addArgument, in ascending entry order, and leaves out
 * any value equal to its default. compare checks the persisted fields and the rooms against
 * another building and reports the first difference as a short code.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml.Serialization;

namespace QuaviZo.sources
{
    /// <summary>
    /// XmlSerializer writes the public properties and fields, plus the ressources field. Fields
    /// marked XmlIgnore are left out of the XML and are kept only through their numbered entries in
    /// Param1.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class Batiment
    {
        public int id { get; set; }
        public int bookingElt { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public int Flags1 { get; set; }
        public int Flags2 { get; set; }
        /// <summary>
        /// Param1 carries the packed settings that metArgument reads and faitArgument rebuilds.
        /// Param2 to Param4 are only initialised and compared in this class, and faitArgument5
        /// clears Param5.
        /// </summary>
        public string Param1 { get; set; }
        public string Param2 { get; set; }
        public string Param3 { get; set; }
        public string Param4 { get; set; }
        public string Param5 { get; set; }

        /// <summary>
        /// Entries 2 and 3, stored as yyyy-MM-dd. The value 1900-01-01 means unset, and
        /// faitArgument writes no entry for it.
        /// </summary>
        [XmlIgnore]
        public DateTime startDate;
        [XmlIgnore]
        public DateTime endDate;
        [XmlIgnore]
        public int modeStats;
        /// <summary>
        /// Entries 4 and 5. metArgument sets them to 9 and 18 by default, and faitArgument writes
        /// them only when they differ from those defaults.
        /// </summary>
        [XmlIgnore]
        public int hdeb;
        [XmlIgnore]
        public int hfin;
        /// <summary>
        /// Entry 6. It is parsed as an int and written only when it is non-zero.
        /// </summary>
        [XmlIgnore]
        public int flags;
        /// <summary>
        /// Entries 12 to 17 hold the cleode settings: liberation, reservation, flags, duration,
        /// subject and duration1. Each one is written only when it differs from 0 or "".
        /// </summary>
        [XmlIgnore]
        public int cleodeLiberation = 0;
        [XmlIgnore]
        public int cleodeReservation = 0;
        [XmlIgnore]
        public int cleodeFlags;
        [XmlIgnore]
        public bool mustCleode = false;
        [XmlIgnore]
        public bool mustClign = false;
        [XmlIgnore]
        public int cleodeEventDuration = 0;
        [XmlIgnore]
        public int cleodeEventDuration1 = 0;
        [XmlIgnore] 
		public string cleodeEventSubject = "";
        /// <summary>
        /// Entry 7. The light sensor settings capteurLum, capteurLumStart, capteurLumEnd and
        /// capteurLumDays use entries 20 to 23.
        /// </summary>
        [XmlIgnore]
        public int capteur;
        [XmlIgnore]
        public int capteurLum;
        [XmlIgnore]
        public int capteurLumStart;
        [XmlIgnore]
        public int capteurLumEnd;
        [XmlIgnore]
        public int capteurLumDays;
        /// <summary>
        /// Entries 8 and 9. The delays in entries 10 and 11 are kept as raw strings and are never
        /// parsed here.
        /// </summary>
        [XmlIgnore]
        public int domoticServerID;
        [XmlIgnore]
        public string domoticServerName;
        [XmlIgnore]
        public string heartBeatDelay;
        [XmlIgnore]
        public string occupancyDelay;
        /// <summary>
        /// Entry 18 is stored as a date only, so any time of day is lost when it passes through
        /// Param1.
        /// </summary>
        [XmlIgnore]
        public DateTime lastModified;
        [XmlIgnore]
        public DateTime capteurLastModified;
        /// <summary>
        /// Entry 19 is copied into Param1 as raw text, so it must not contain '¤'.
        /// </summary>
        [XmlIgnore]
        public string nomListeSalles = "";
        /// <summary>
        /// The ubee state and lastModifiedEvent are ordinary serialized properties. They are
        /// neither packed into Param1 nor checked by compare.
        /// </summary>
        public int ubeeState { get; set; }
        public DateTime ubeeStateLastModified { get; set; }
        public DateTime lastModifiedEvent { get; set; }

 /// <summary>
 /// Gives every string an empty default and every list but IPX800s an empty instance. IPX800s can
 /// stay null, which is why metArgument tests it before looping.
 /// </summary>
 public Batiment()
        {
            id = 0;
            bookingElt = 0;
            name = "";
            description = "";
            Flags1 = 0;
            Flags2 = 0;
            Param1 = "";
            Param2 = "";
            Param3 = "";
            Param4 = "";
            Param5 = "";
            ubeeState = 0;
            // 1900-01-01 acts as the "never set" date throughout this class.
            ubeeStateLastModified = new DateTime(1900, 1, 1);
			lastModifiedEvent = new DateTime(1900, 1, 1);
            Rooms = new List<Room>();
            modifs = false;
            deletedRooms = new List<int>();
            deletedRessources = new List<int>();
            capteurs = new List<capteur>();
            deletedCapteurs = new List<int>();
            deletedIPX800s = new List<int>();
            Floors = new List<Floor>();
            deletedFloors = new List<int>();
            nomListeSalles = "";
           IPX800URL = "";
           IPX800User = "";
           IPX800Password = "";
        }

        public List<Room> Rooms { get; set; }

        /// <summary>
        /// As a public field without XmlIgnore, it is still serialized by XmlSerializer, but
        /// compare ignores it.
        /// </summary>
        public System.Collections.Generic.List<ressource> ressources = new System.Collections.Generic.List<ressource>();

        public bool modifs { get; set; }

        /// <summary>
        /// Entries 24 to 26. faitArgument compares them with "", so they must not be null when it
        /// runs.
        /// </summary>
        [XmlIgnore]
        public string IPX800URL;
        [XmlIgnore]
        public string IPX800User;
        [XmlIgnore]
        public string IPX800Password;

        /// <summary>
        /// These lists hold ids of deleted children; this class itself never reads them.
        /// </summary>
        public List<int> deletedRooms { get; set; }
        public List<int> deletedRessources { get; set; }

        public List<IPX800> IPX800s { get; set; }
        public List<capteur> capteurs { get; set; }

        public List<int> deletedCapteurs { get; set; }
        public List<int> deletedIPX800s { get; set; }

        public List<Floor> Floors { get; set; }
        public List<int> deletedFloors { get; set; }

        /// <summary>
        /// Resets each Param1-backed field to its default and then overrides it from its numbered
        /// entry, so an entry that is missing leaves the default in place. A number that int.Parse
        /// rejects is ignored silently. A malformed date, however, throws to the outer catch.
        /// Parsing then stops at that entry, later entries keep their defaults, and the child
        /// metArgument calls are skipped.
        /// </summary>
        public void metArgument()
        {
            try
            {
                startDate = new DateTime(1900, 1, 1);
                endDate = new DateTime(1900, 1, 1);
                lastModified = new DateTime(1900, 1, 1);
                modeStats = 0;
                hdeb = 9;
                hfin = 18;
                flags = 0;
                capteur = 0;
                capteurLum = 0;
                capteurLumStart = 0;
                capteurLumEnd = 0;
                capteurLumDays = 0;
                domoticServerID = 0;
                domoticServerName = "";
                heartBeatDelay = "";
                occupancyDelay = "";
                cleodeLiberation = 0;
                cleodeReservation = 0;
                cleodeFlags = 0;
                cleodeEventDuration = 0;
                cleodeEventDuration1 = 0;
                cleodeEventSubject = "";
                nomListeSalles = "";
                IPX800URL = "";
                IPX800User = "";
                IPX800Password = "";
                // The same culture and pattern are used by faitArgument to write dates, so a value
                // written there parses back here.
                var culture = new CultureInfo("fr-FR");
                if (Param1 != null && Param1 != "")
                {
                    // Example: with Param1 = "1,2¤4,8", modeStats becomes 2 and hdeb becomes 8,
                    // while startDate stays at 1900-01-01 and hfin at 18.
                    string s = getArgument(Param1, 1);
                    if (s != "")
                    {
                        try
                        {
                            modeStats = int.Parse(s);
                        }
                        catch
                        {

                        }
                    }
                    s = getArgument(Param1, 2);
                    if (s != "")
                    {
                       // ParseExact is not wrapped in an inner try, unlike the int entries.
                       startDate = DateTime.ParseExact(s, "yyyy-MM-dd", culture);
                    }
                    s = getArgument(Param1, 3);
                    if (s != "")
                    {
                        endDate = DateTime.ParseExact(s, "yyyy-MM-dd", culture);
                    }
                    s = getArgument(Param1, 4);
                    if (s != "")
                    {
                        try
                        {
                            hdeb = int.Parse(s);
                        }
                        catch
                        {

                        }
                    }
                    s = getArgument(Param1, 5);
                    if (s != "")
                    {
                        try
                        {
                            hfin = int.Parse(s);
                        }
                        catch
                        {

                        }
                    }

                    s = getArgument(Param1, 6);
                    if (s != "")
                    {
                        try
                        {
                            flags = int.Parse(s);
                        }
                        catch
                        {

                        }
                    }

                    s = getArgument(Param1, 7);
                    if (s != "")
                    {
                        try
                        {
                            capteur = int.Parse(s);
                        }
                        catch
                        {

                        }
                    }

                    s = getArgument(Param1, 8);
                    if (s != "")
                    {
                        try
                        {
                            domoticServerID = int.Parse(s);
                        }
                        catch
                        {

                        }
                    }
                    // getArgument returns "" for a missing entry, so string fields set this way
                    // are never null after this call.
                    domoticServerName = getArgument(Param1, 9);

                    heartBeatDelay = getArgument(Param1, 10);
                    occupancyDelay = getArgument(Param1, 11);

                    s = getArgument(Param1, 12);
                    if (s != "")
                    {
                        try
                        {
                            cleodeLiberation = int.Parse(s);
                        }
                        catch
                        {

                        }
                    }

                    s = getArgument(Param1, 13);
                    if (s != "")
                    {
                        try
                        {
                            cleodeReservation = int.Parse(s);
                        }
                        catch
                        {

                        }
                    }

                    s = getArgument(Param1, 14);
                    if (s != "")
                    {
                        try
                        {
                            cleodeFlags = int.Parse(s);
                        }
                        catch
                        {

                        }
                    }

                    s = getArgument(Param1, 15);
                    if (s != "")
                    {
                        try
                        {
                            cleodeEventDuration = int.Parse(s);
                        }
                        catch
                        {

                        }
                    }

                    cleodeEventSubject = getArgument(Param1, 16);

                    s = getArgument(Param1, 17);
                    if (s != "")
                    {
                        try
                        {
                            cleodeEventDuration1 = int.Parse(s);
                        }
                        catch
                        {

                        }
                    }

                    s = getArgument(Param1, 18);
                    if (s != "")
                    {
                        lastModified = DateTime.ParseExact(s, "yyyy-MM-dd", culture);
                    }
                    nomListeSalles = getArgument(Param1, 19);

                    s = getArgument(Param1, 20);
                    if (s != "")
                    {
                        try
                        {
                            capteurLum = int.Parse(s);
                        }
                        catch
                        {

                        }
                    }

                    s = getArgument(Param1, 21);
                    if (s != "")
                    {
                        try
                        {
                            capteurLumStart = int.Parse(s);
                        }
                        catch
                        {

                        }
                    }


                    s = getArgument(Param1, 22);
                    if (s != "")
                    {
                        try
                        {
                            capteurLumEnd = int.Parse(s);
                        }
                        catch
                        {

                        }
                    }

                    s = getArgument(Param1, 23);
                    if (s != "")
                    {
                        try
                        {
                            capteurLumDays = int.Parse(s);
                        }
                        catch
                        {

                        }
                    }

                    IPX800URL = getArgument(Param1, 24);
                    IPX800User = getArgument(Param1, 25);
                    IPX800Password = getArgument(Param1, 26);
                }

                // The children are processed even when Param1 is empty, because these loops sit
                // outside the Param1 block.
                if (IPX800s != null && IPX800s.Count > 0)
                {
                    for (int i = 0; i < IPX800s.Count; i++)
                    {
                        IPX800s[i].metArgument();
                    }
                }

                if (capteurs != null && capteurs.Count > 0)
                {
                    for (int i = 0; i < capteurs.Count; i++)
                    {
                        capteurs[i].metArgument();
                    }
                }

                if (Rooms != null && Rooms.Count > 0)
                {
                    for (int i = 0; i < Rooms.Count; i++)
                    {
                        Rooms[i].metArgument();
                    }
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Scans the entries from left to right. cur marks the last '¤' (-1 at the start) and cur1
        /// marks the comma after an entry number. It returns "" as soon as it sees a number larger
        /// than num, which assumes ascending order as faitArgument produces. A value may contain
        /// commas, because only the first comma after a separator is used, but it may not contain
        /// '¤'.
        /// </summary>
        public string getArgument(string source, int num)
        {
            int cur = -1, cur1 = -1, no;
            try
            {
                if (source == null || source == "") return "";
                for (; ; )
                {
                    // Trace for "1,2¤4,8" with num 4: cur1 is 1, the number is 1, and cur moves to
                    // the '¤' at 3. On the next pass cur1 is 5 and the number is 4. No later '¤'
                    // exists, so the method returns Substring(6), which is "8".
                    cur1 = source.IndexOf(',', cur + 1);
                    if (cur1 == -1) return "";
                    string a = source.Substring(cur + 1, cur1 - cur - 1);
                    // A non-numeric entry number throws, and the catch below turns that into "".
                    no = int.Parse(a);
                    if (no > num) return "";
                    else if (no == num)
                    {
                        cur = source.IndexOf('¤', cur1 + 1);
                        if (cur == -1)
                        {
                            return source.Substring(cur1 + 1);
                        }
                        else
                        {
                            return source.Substring(cur1 + 1, cur - cur1 - 1);
                        }
                    }
                    else
                    {
                        // Jumps to the next separator. If none is left, the requested number is
                        // absent.
                        cur = source.IndexOf('¤', cur1 + 1);
                        if (cur == -1)
                        {
                            return "";
                        }
                    }
                }
            }
            catch
            {
            }
            return "";
        }

        /// <summary>
        /// Rebuilds Param1 from nothing, adding entries in ascending number order so that
        /// getArgument's early exit stays correct. A value equal to its default is omitted and
        /// reads back as that default through metArgument. If an exception occurs, Param1 keeps
        /// only the entries added before it.
        /// </summary>
        public void faitArgument()
        {
            try
            {
                Param1 = "";
                if (modeStats != 0)
                {
                    // The first entry added gets no leading '¤'; addArgument decides this from
                    // whether source is empty.
                    Param1 = addArgument(Param1, 1, modeStats.ToString());
                }
                var culture = new CultureInfo("fr-FR");
                if (startDate != new DateTime(1900, 1, 1))
                {
                    string s = startDate.ToString("yyyy-MM-dd", culture);
                    Param1 = addArgument(Param1, 2, s);
                }
                if (endDate != new DateTime(1900, 1, 1))
                {
                    string s = endDate.ToString("yyyy-MM-dd", culture);
                    Param1 = addArgument(Param1, 3, s);
                }
                if (hdeb != 9)
                {
                    Param1 = addArgument(Param1, 4, hdeb.ToString());
                }
                if (hfin != 18)
                {
                    Param1 = addArgument(Param1, 5, hfin.ToString());
                }

                if (flags != 0)
                {
                    Param1 = addArgument(Param1, 6, flags.ToString());
                }

                if (capteur != 0)
                {
                    Param1 = addArgument(Param1, 7, capteur.ToString());
                }

                if (domoticServerID != 0)
                {
                    Param1 = addArgument(Param1, 8, domoticServerID.ToString());
                }

                // These three use IsNullOrEmpty, while entries 16, 19 and 24 to 26 test only !=
                // "". For those, a null value still reaches addArgument, which drops it.
                if (!string.IsNullOrEmpty(domoticServerName))
                {
                    Param1 = addArgument(Param1, 9, domoticServerName.ToString());
                }

                if (!string.IsNullOrEmpty(heartBeatDelay))
                {
                    Param1 = addArgument(Param1, 10, heartBeatDelay.ToString());
                }

                if (!string.IsNullOrEmpty(occupancyDelay))
                {
                    Param1 = addArgument(Param1, 11, occupancyDelay.ToString());
                }

                if (cleodeLiberation != 0)
                {
                    Param1 = addArgument(Param1, 12, cleodeLiberation.ToString());
                }

                if (cleodeReservation != 0)
                {
                    Param1 = addArgument(Param1, 13, cleodeReservation.ToString());
                }

                if (cleodeFlags != 0)
                {
                    Param1 = addArgument(Param1, 14, cleodeFlags.ToString());
                }

                if (cleodeEventDuration != 0)
                {
                    Param1 = addArgument(Param1, 15, cleodeEventDuration.ToString());
                }

                if (cleodeEventSubject != "")
                {
                    Param1 = addArgument(Param1, 16, cleodeEventSubject);
                }

                if (cleodeEventDuration1 != 0)
                {
                    Param1 = addArgument(Param1, 17, cleodeEventDuration1.ToString());
                }

                if (lastModified != new DateTime(1900, 1, 1))
                {
                    string s = lastModified.ToString("yyyy-MM-dd", culture);
                    Param1 = addArgument(Param1, 18, s);
                }


                if (nomListeSalles != "")
                {
                    Param1 = addArgument(Param1, 19, nomListeSalles);
                }

                if (capteurLum != 0)
                {
                    Param1 = addArgument(Param1, 20, capteurLum.ToString());
                }

                if (capteurLumStart != 0)
                {
                    Param1 = addArgument(Param1, 21, capteurLumStart.ToString());
                }


                if (capteurLumEnd != 0)
                {
                    Param1 = addArgument(Param1, 22, capteurLumEnd.ToString());
                }

                if (capteurLumDays != 0)
                {
                    Param1 = addArgument(Param1, 23, capteurLumDays.ToString());
                }

                if (IPX800URL != "")
                {
                   Param1 = addArgument(Param1, 24, IPX800URL);
                }
                if (IPX800User != "")
                {
                    Param1 = addArgument(Param1, 25, IPX800User);
                }
                if (IPX800Password != "")
                {
                    Param1 = addArgument(Param1, 26, IPX800Password);
                }

            }
            catch
            {

            }
        }

        /// <summary>
        /// Clears Param5. The try/catch has nothing to catch here.
        /// </summary>
        public void faitArgument5()
        {
            try
            {
                Param5 = "";
            }
            catch
            {
            }
        }
        /// <summary>
        /// Appends one "num,value" entry and puts a '¤' first unless source is empty. For example,
        /// ("1,2", 4, "8") gives "1,2¤4,8". An empty or null arg returns source unchanged, so
        /// Param1 never holds an empty value.
        /// </summary>
        public string addArgument(string source, int num, string arg)
        {
            if (source == null) source = "";
            if (arg == null || arg == "") return source;
            if (source == "")
                return source + num.ToString() + "," + arg;
            else
                return source + '¤' + num.ToString() + "," + arg;
        }

        /// <summary>
        /// Checks fields in a fixed order and stops at the first mismatch, setting cause to B1
        /// through B10, or to R0 when the room counts differ. cause is left untouched when the
        /// method returns true. id and the XmlIgnore fields are not compared directly; they count
        /// only through what Param1 currently holds.
        /// </summary>
        public bool compare(Batiment b, ref string cause)
        {
            if (bookingElt != b.bookingElt) { cause = "B1";  return false; }
            if (name != b.name) { cause = "B2"; return false; }
            if (description != b.description) { cause = "B3"; return false; }
            if (Flags1 != b.Flags1) { cause = "B4"; return false; }
            if (Flags2 != b.Flags2) { cause = "B5"; return false; }
            if (Param1 != b.Param1) { cause = "B6"; return false; }
            if (Param2 != b.Param2) { cause = "B7"; return false; }
            if (Param3 != b.Param3) { cause = "B8"; return false; }
            if (Param4 != b.Param4) { cause = "B9"; return false; }
            if (Param5 != b.Param5) { cause = "B10"; return false; }
 
            // Rooms are paired by index, so the same rooms in another order count as different.
            // The room check is skipped entirely if either list is null.
            if (Rooms != null && b.Rooms != null)
            {
                if (Rooms.Count != b.Rooms.Count) { cause = "R0";  return false; }
                for (int i = 0; i < Rooms.Count; i++)
                {
                    // Room.compare sets its own cause when it fails.
                    if (!Rooms[i].compare(b.Rooms[i], ref cause)) return false;
                }
            }
            return true;
        }
    }
}

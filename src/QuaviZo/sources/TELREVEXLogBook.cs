/*
 * Defines the XML-persisted logs kept for booking synchronization. TELREVEXBookingAllErrors holds
 * an error tree arranged per element, per site and per room; TELREVEXBookingSynchroErrors holds a
 * flat list of synchronization errors; TELREVEXActionLog holds an action log. Each of the three
 * root classes reads itself from a file or string with XmlSerializer into a new instance and
 * writes itself back as indented UTF-8 XML, printing any error to the console instead of throwing.
 * The element classes provide compare, a field-by-field match that the root's compare uses to test
 * whether an equal entry is already stored, and IComparable ordering by date and then room name
 * for sorting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Xml;
using System.Xml.Serialization;

namespace QuaviZo.sources {

    [System.Reflection.Obfuscation(Exclude = true)]
    public class TELREVEXBookingAllErrorsForSite {
        /// <summary>
        /// name has no initializer, so it stays null and is left out of the XML until it is set.
        /// </summary>
        public int idBat = 0;
        public string name;
        public List<TELREVEXBookingAllErrorsForRoom> Rooms = new List<TELREVEXBookingAllErrorsForRoom>();
    }

    /// <summary>
    /// Top level under TELREVEXBookingAllErrors, holding one entry per site in Bats.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class TELREVEXBookingAllErrorsForBElt {


        public int idBElt = 0;
        public string name;
        /// <summary>
        /// Starts at a fixed early date, so any real mail time compares later. It is serialized, so
        /// the last mail time survives reloads.
        /// </summary>
        public DateTime lastMail = new DateTime(2000, 1, 1);
        public List<TELREVEXBookingAllErrorsForSite> Bats = new List<TELREVEXBookingAllErrorsForSite>();
    }

    /// <summary>
    /// One synchronization error between a first and a second booking; compare defines which
    /// entries count as duplicates and CompareTo defines the sort order.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class TELREVEXBookingSynchroErrorsElt : IComparable {

        /// <summary>
        /// Matches on ids, booking and room ids, mail addresses, titles and both date ranges. type,
        /// room names, lastSent, messageForMail and newItem are ignored, so an entry that differs
        /// only in its last send time or message still counts as the same error. Strings are
        /// compared by value, and a null t throws.
        /// </summary>
        public bool compare(TELREVEXBookingSynchroErrorsElt t) {
            if (this.id != t.id)
                return false;
            if (this.bookingID1 != t.bookingID1)
                return false;
            if (this.bookingID2 != t.bookingID2)
                return false;
            if (this.roomID1 != t.roomID1)
                return false;
            if (this.roomID2 != t.roomID2)
                return false;
            if (this.mail1 != t.mail1)
                return false;
            if (this.mail2 != t.mail2)
                return false;
            if (this.title1 != t.title1)
                return false;
            if (this.title2 != t.title2)
                return false;
            if (this.startDate1 != t.startDate1)
                return false;
            if (this.startDate2 != t.startDate2)
                return false;
            if (this.endDate1 != t.endDate1)
                return false;
            if (this.endDate2 != t.endDate2)
                return false;
            return true;
        }



        public int id = 0;
        public int type = 0;
        public int bookingID1 = 0;
        public int roomID1 = 0;
        public string roomName1 = "";
        public int bookingID2 = 0;
        public int roomID2 = 0;
        public string roomName2 = "";
        public string mail1 = "";
        public string mail2 = "";
        public string title1 = "";
        public string title2 = "";
        /// <summary>
        /// All dates default to the same early date rather than DateTime.MinValue, and that value
        /// is written to XML when a date is not set.
        /// </summary>
        public DateTime startDate1 = new DateTime(1900, 1, 1);
        public DateTime startDate2 = new DateTime(1900, 1, 1);
        public DateTime endDate1 = new DateTime(1900, 1, 1);
        public DateTime endDate2 = new DateTime(1900, 1, 1);
        public DateTime lastSent = new DateTime(1900, 1, 1);
        public string messageForMail = "";
        /// <summary>
        /// newItem is runtime-only and is false on every loaded entry.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool newItem = false;


        /// <summary>
        /// Orders by startDate1, then by roomName1 using a culture-sensitive string comparison in
        /// which null sorts before any string. List.Sort's default comparer falls back to this
        /// non-generic interface. An object of another type throws on the cast, and a null argument
        /// throws when its fields are read. Example: two entries with the same start date in rooms
        /// B and A sort with A first.
        /// </summary>
        int IComparable.CompareTo(object obj) {
            TELREVEXBookingSynchroErrorsElt rhs = (TELREVEXBookingSynchroErrorsElt)obj;
            int diff = DateTime.Compare(this.startDate1, rhs.startDate1);
            if (diff != 0) return diff;
            return string.Compare(this.roomName1, rhs.roomName1);
        }

    }

    [System.Reflection.Obfuscation(Exclude = true)]
    public class TELREVEXActionLogElt : IComparable {

        /// <summary>
        /// Matches on id, booking and room ids, modification time and eventId. type and roomName
        /// are ignored, so the same event logged under a different room name still matches.
        /// </summary>
        public bool compare(TELREVEXActionLogElt t) {
            if (this.id != t.id)
                return false;
            if (this.bookingID != t.bookingID)
                return false;
            if (this.roomID != t.roomID)
                return false;
            if (this.modified != t.modified)
                return false;
            if (this.eventId != t.eventId)
                return false;
            return true;
        }



        public int id = 0;
        public int type = 0;
        public int bookingID = 0;
        public int roomID = 0;
        public string roomName = "";
        public DateTime modified = new DateTime(1900, 1, 1);
        /// <summary>
        /// eventId defaults to empty, so two entries that never received an event id compare equal
        /// on this field.
        /// </summary>
        public string eventId = "";

        /// <summary>
        /// Sorts by modification time, then by room name. Any argument that is not a
        /// TELREVEXActionLogElt throws on the cast.
        /// </summary>
        int IComparable.CompareTo(object obj) {
            TELREVEXActionLogElt rhs = (TELREVEXActionLogElt)obj;
            int diff = DateTime.Compare(this.modified, rhs.modified);
            if (diff != 0) return diff;
            return string.Compare(this.roomName, rhs.roomName);
        }

    }

    /// <summary>
    /// Because the root tag is shared, a file of the other kind is not rejected at the root.
    /// Unknown child elements are skipped, and BElts comes back empty.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    [XmlRoot("TELREVEXBookingAllErrors")]
    public class TELREVEXBookingAllErrors {

        public static string UTF8ByteArrayToString(Byte[] characters) {

            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            String constructedString = encoding.GetString(characters);
            return (constructedString);
        }

        public static Byte[] StringToUTF8ByteArray(string pXmlString) {
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            Byte[] byteArray = encoding.GetBytes(pXmlString);
            return byteArray;
        }

        /// <summary>
        /// Serialization and the file write share one try block: if serialization fails nothing is
        /// written, and any error is only printed.
        /// </summary>
        public static void SerializeObject(object pObject, string filename) {
            try {
                string pXmlizedString = null;
                System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
                XmlSerializer xs = new XmlSerializer(pObject.GetType());
                System.Xml.XmlTextWriter xmlTextWriter = new System.Xml.XmlTextWriter(memoryStream, System.Text.Encoding.UTF8);
                xmlTextWriter.Formatting = System.Xml.Formatting.Indented;
                xs.Serialize(xmlTextWriter, pObject);
                memoryStream = (System.IO.MemoryStream)xmlTextWriter.BaseStream;
                pXmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());

                System.IO.StreamWriter sr = System.IO.File.CreateText(filename);
                sr.Write(pXmlizedString);
                sr.Close();
                sr.Dispose();
            } catch (Exception e) {
                System.Console.WriteLine("error:" + e.Message.ToString());
            }
        }



        /// <summary>
        /// Returns a new object, or null when the file cannot be read or parsed; this instance is
        /// untouched.
        /// </summary>
        public TELREVEXBookingAllErrors load(string fname) {
            TELREVEXBookingAllErrors t = null;
            try {

                System.IO.StreamReader sr = new System.IO.StreamReader(fname);
                string str = sr.ReadToEnd();
                sr.Close();
                sr.Dispose();
                t = new TELREVEXBookingAllErrors();
                XmlSerializer xs = new XmlSerializer(this.GetType());
                System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(StringToUTF8ByteArray(str));
                t = (TELREVEXBookingAllErrors)xs.Deserialize(memoryStream);

            } catch (Exception e) {
                System.Console.WriteLine("error: " + e.Message.ToString());
                t = null;
            }
            return (t);
        }
        /// <summary>
        /// Parses XML text already held in memory, with the same null-on-failure rule as load.
        /// </summary>
        public TELREVEXBookingAllErrors loadFromString(string s) {
            TELREVEXBookingAllErrors t = null;
            try {
                t = new TELREVEXBookingAllErrors();
                XmlSerializer xs = new XmlSerializer(this.GetType());
                System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(StringToUTF8ByteArray(s));
                t = (TELREVEXBookingAllErrors)xs.Deserialize(memoryStream);

            } catch (Exception e) {
                System.Console.WriteLine("error: " + e.Message.ToString());
                t = null;
            }
            return (t);
        }

        public void write(string fname) {
            try {
                TELREVEXBookingAllErrors.SerializeObject(this, fname);
            } catch (Exception e) {
                System.Console.WriteLine("error: " + e.Message.ToString());
            }
        }

        /// <summary>
        /// The root of the error tree: each element here holds sites in Bats, and each site holds
        /// rooms.
        /// </summary>
        public List<TELREVEXBookingAllErrorsForBElt> BElts = new List<TELREVEXBookingAllErrorsForBElt>();

        /// <summary>
        /// modifs is not serialized and is false after every load.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool modifs = false;
    }

    [System.Reflection.Obfuscation(Exclude = true)]
    [XmlRoot("TELREVEXBookingSynchroErrors")]
    public class TELREVEXBookingSynchroErrors {

        public static string UTF8ByteArrayToString(Byte[] characters) {

            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            String constructedString = encoding.GetString(characters);
            return (constructedString);
        }

        public static Byte[] StringToUTF8ByteArray(string pXmlString) {
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            Byte[] byteArray = encoding.GetBytes(pXmlString);
            return byteArray;
        }

        public static void SerializeObject(object pObject, string filename) {
            try {
                string pXmlizedString = null;
                System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
                XmlSerializer xs = new XmlSerializer(pObject.GetType());
                System.Xml.XmlTextWriter xmlTextWriter = new System.Xml.XmlTextWriter(memoryStream, System.Text.Encoding.UTF8);
                xmlTextWriter.Formatting = System.Xml.Formatting.Indented;
                xs.Serialize(xmlTextWriter, pObject);
                memoryStream = (System.IO.MemoryStream)xmlTextWriter.BaseStream;
                pXmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());

                System.IO.StreamWriter sr = System.IO.File.CreateText(filename);
                sr.Write(pXmlizedString);
                sr.Close();
                sr.Dispose();
            } catch (Exception e) {
                System.Console.WriteLine("error:" + e.Message.ToString());
            }
        }



        /// <summary>
        /// Returns null only when reading the file fails. If the text is read but does not parse,
        /// the empty instance created just before deserializing is returned, so a null check alone
        /// does not detect a corrupt file.
        /// </summary>
        public TELREVEXBookingSynchroErrors load(string fname) {
            TELREVEXBookingSynchroErrors t = null;
            try {

                System.IO.StreamReader sr = new System.IO.StreamReader(fname);
                string str = sr.ReadToEnd();
                sr.Close();
                sr.Dispose();
                t = new TELREVEXBookingSynchroErrors();
                XmlSerializer xs = new XmlSerializer(this.GetType());
                System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(StringToUTF8ByteArray(str));
                t = (TELREVEXBookingSynchroErrors)xs.Deserialize(memoryStream);

            } catch (Exception e) {
                System.Console.WriteLine("error: " + e.Message.ToString());
            }
            return (t);
        }
        /// <summary>
        /// A null or unparseable string leaves the freshly created empty instance as the result, so
        /// this never returns null.
        /// </summary>
        public TELREVEXBookingSynchroErrors loadFromString(string s) {
            TELREVEXBookingSynchroErrors t = null;
            try {
                t = new TELREVEXBookingSynchroErrors();
                XmlSerializer xs = new XmlSerializer(this.GetType());
                System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(StringToUTF8ByteArray(s));
                t = (TELREVEXBookingSynchroErrors)xs.Deserialize(memoryStream);

            } catch (Exception e) {
                System.Console.WriteLine("error: " + e.Message.ToString());
            }
            return (t);
        }

        public void write(string fname) {
            try {
                TELREVEXBookingSynchroErrors.SerializeObject(this, fname);
            } catch (Exception e) {
                System.Console.WriteLine("error: " + e.Message.ToString());
            }
        }
        /// <summary>
        /// A linear scan that returns true at the first stored entry matching t by the element's
        /// compare; a null or empty list gives false. Example: with three entries where only the
        /// third matches, three comparisons run before it returns true.
        /// </summary>
        public bool compare(TELREVEXBookingSynchroErrorsElt t) {
            if (this.BElts != null && this.BElts.Count > 0) {
                for (int i = 0; i < this.BElts.Count; i++) {
                    bool r = this.BElts[i].compare(t);
                    if (r)
                        return (true);
                }
            }
            return (false);
        }

        public List<TELREVEXBookingSynchroErrorsElt> BElts = new List<TELREVEXBookingSynchroErrorsElt>();
        /// <summary>
        /// lastSent is serialized, unlike the two flags below, which reset to false whenever the
        /// object is loaded.
        /// </summary>
        public DateTime lastSent = new DateTime(1900, 1, 1);
        [System.Xml.Serialization.XmlIgnore]
        public bool modifs = false;
        [System.Xml.Serialization.XmlIgnore]
        public bool canSendMail = false;

    }


    [System.Reflection.Obfuscation(Exclude = true)]
    [XmlRoot("TELREVEXActionLog")]
    public class TELREVEXActionLog {

        public static string UTF8ByteArrayToString(Byte[] characters) {

            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            String constructedString = encoding.GetString(characters);
            return (constructedString);
        }

        public static Byte[] StringToUTF8ByteArray(string pXmlString) {
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            Byte[] byteArray = encoding.GetBytes(pXmlString);
            return byteArray;
        }

        public static void SerializeObject(object pObject, string filename) {
            try {
                string pXmlizedString = null;
                System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
                XmlSerializer xs = new XmlSerializer(pObject.GetType());
                System.Xml.XmlTextWriter xmlTextWriter = new System.Xml.XmlTextWriter(memoryStream, System.Text.Encoding.UTF8);
                xmlTextWriter.Formatting = System.Xml.Formatting.Indented;
                xs.Serialize(xmlTextWriter, pObject);
                memoryStream = (System.IO.MemoryStream)xmlTextWriter.BaseStream;
                pXmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());

                System.IO.StreamWriter sr = System.IO.File.CreateText(filename);
                sr.Write(pXmlizedString);
                sr.Close();
                sr.Dispose();
            } catch (Exception e) {
                System.Console.WriteLine("error:" + e.Message.ToString());
            }
        }



        /// <summary>
        /// Like TELREVEXBookingSynchroErrors.load, this returns null only for a read failure and an
        /// empty instance for text that does not parse.
        /// </summary>
        public TELREVEXActionLog load(string fname) {
            TELREVEXActionLog t = null;
            try {

                System.IO.StreamReader sr = new System.IO.StreamReader(fname);
                string str = sr.ReadToEnd();
                sr.Close();
                sr.Dispose();
                t = new TELREVEXActionLog();
                XmlSerializer xs = new XmlSerializer(this.GetType());
                System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(StringToUTF8ByteArray(str));
                t = (TELREVEXActionLog)xs.Deserialize(memoryStream);

            } catch (Exception e) {
                System.Console.WriteLine("error: " + e.Message.ToString());
            }
            return (t);
        }
        /// <summary>
        /// Never returns null: on any failure the empty instance created at the start is returned.
        /// </summary>
        public TELREVEXActionLog loadFromString(string s) {
            TELREVEXActionLog t = null;
            try {
                t = new TELREVEXActionLog();
                XmlSerializer xs = new XmlSerializer(this.GetType());
                System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(StringToUTF8ByteArray(s));
                t = (TELREVEXActionLog)xs.Deserialize(memoryStream);

            } catch (Exception e) {
                System.Console.WriteLine("error: " + e.Message.ToString());
            }
            return (t);
        }

        public void write(string fname) {
            try {
                TELREVEXActionLog.SerializeObject(this, fname);
            } catch (Exception e) {
                System.Console.WriteLine("error: " + e.Message.ToString());
            }
        }
        /// <summary>
        /// Returns true if any logged action matches t on id, booking, room, modification time and
        /// event id; a null or empty list gives false.
        /// </summary>
        public bool compare(TELREVEXActionLogElt t) {
            if (this.BElts != null && this.BElts.Count > 0) {
                for (int i = 0; i < this.BElts.Count; i++) {
                    bool r = this.BElts[i].compare(t);
                    if (r)
                        return (true);
                }
            }
            return (false);
        }

        /// <summary>
        /// Serialized as a BElts element holding one TELREVEXActionLogElt element per entry, in
        /// list order. Sorting the list with its CompareTo before writing orders the file by
        /// modification time.
        /// </summary>
        public List<TELREVEXActionLogElt> BElts = new List<TELREVEXActionLogElt>();
    }
}

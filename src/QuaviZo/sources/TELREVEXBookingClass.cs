/*
 * Defines the XML-persisted data for booking synchronization. TELREVEXBookingSynchro holds a
 * report mail string and a list of TELREVEXBookingSynchroElt entries, each linking a first booking
 * and room ID to a second pair along with its room events. The whole tree is written and read with
 * XmlSerializer. Fields marked XmlIgnore are runtime-only state: they are never written and come
 * back at their initial values after every load. TELREVEXBookingAllGoogleSync is a separate list
 * of sync records serialized under the same root tag as the errors file.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace QuaviZo.sources  {
    [System.Reflection.Obfuscation(Exclude = true)]
    public class TELREVEXBookingSynchroElt {
        public int id = 0;
        public int bookingID1 = 0;
        public int roomID1 = 0;
        public int bookingID2 = 0;
        public int roomID2 = 0;
        public string name = "";
        public int special = 0;
        public List<TVTRoomEvent> TELREVEXRoomEvents = new List<TVTRoomEvent>();

        /// <summary>
        /// count1 through Room2 and the two flags further down are left out of the XML, so any
        /// values computed into them are lost on a write and load round trip and must be computed
        /// again after loading.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int count1 = 0;
        [System.Xml.Serialization.XmlIgnore]
        public int count2 = 0;
        [System.Xml.Serialization.XmlIgnore]
        public int Belt1 = 0;
        [System.Xml.Serialization.XmlIgnore]
        public int Bat1 = 0;
        [System.Xml.Serialization.XmlIgnore]
        public int Room1 = 0;
        [System.Xml.Serialization.XmlIgnore]
        public int Belt2 = 0;
        [System.Xml.Serialization.XmlIgnore]
        public int Bat2 = 0;
        [System.Xml.Serialization.XmlIgnore]
        public int Room2 = 0;

        [System.Xml.Serialization.XmlIgnore]
        public bool loaded = false;
        [System.Xml.Serialization.XmlIgnore]
        public string messageForMail = "";
    }

    [System.Reflection.Obfuscation(Exclude = true)]
    public class TELREVEXBookingSynchro {

        /// <summary>
        /// The default UTF8Encoding does not validate, so invalid byte sequences turn into
        /// replacement characters instead of throwing.
        /// </summary>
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
        /// Works in two stages: the object is rendered as indented UTF-8 XML into memory, then the
        /// text is written to filename, creating or overwriting it. Both stages share one try
        /// block, so a failure in either is only printed to the console and the caller is not told.
        /// A serialization failure leaves an existing file untouched because the file is opened
        /// only afterwards.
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
        /// Reads the whole file and deserializes it into a new instance, leaving this one
        /// unchanged. Returns null when the file cannot be read or the XML does not match the type.
        /// </summary>
        public TELREVEXBookingSynchro load(string fname) {
            TELREVEXBookingSynchro t = null;
            try {

                System.IO.StreamReader sr = new System.IO.StreamReader(fname);
                string str = sr.ReadToEnd();
                sr.Close();
                sr.Dispose();
                t = new TELREVEXBookingSynchro();
                XmlSerializer xs = new XmlSerializer(this.GetType());
                System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(StringToUTF8ByteArray(str));
                t = (TELREVEXBookingSynchro)xs.Deserialize(memoryStream);

            } catch (Exception e) {
                System.Console.WriteLine("error: " + e.Message.ToString());
                t = null;
            }
            return (t);
        }
        /// <summary>
        /// Unlike load, a deserialization failure here returns the empty instance created just
        /// before the attempt instead of null. A null check alone therefore cannot tell a bad
        /// string from an empty configuration.
        /// </summary>
        public TELREVEXBookingSynchro loadFromString(string s) {
            TELREVEXBookingSynchro t = null;
            try {
                t = new TELREVEXBookingSynchro();
                XmlSerializer xs = new XmlSerializer(this.GetType());
                System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(StringToUTF8ByteArray(s));
                t = (TELREVEXBookingSynchro)xs.Deserialize(memoryStream);

            } catch (Exception e) {
                System.Console.WriteLine("error: " + e.Message.ToString());
            }
            return (t);
        }

        public void write(string fname) {
            try {
                TELREVEXBookingSynchro.SerializeObject(this, fname);
            } catch (Exception e) {
                System.Console.WriteLine("error: " + e.Message.ToString());
            }
        }

        public string mailForReport = "";

        public List<TELREVEXBookingSynchroElt> BElts = new List<TELREVEXBookingSynchroElt>();

        /// <summary>
        /// This field and the one below are not serialized, so they reset to false and null on
        /// every load.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool modifs = false;

        [System.Xml.Serialization.XmlIgnore]
        public TELREVEXBookingSynchroErrors tse = null;

    }

    [System.Reflection.Obfuscation(Exclude = true)]
    public class TELREVEXBookingAllGoogleSyncElt {
        public int id = 0;
        public string name = "";
        public string token = "";
        public string directoryId = "";
        public string filename = "";
        public int googleWatchEvent = 0;
        public bool done = false;
    }

    /// <summary>
    /// The root element name matches the one used by TELREVEXBookingAllErrors, so the two kinds of
    /// file share the same root tag.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    [XmlRoot("TELREVEXBookingAllErrors")]
    public class TELREVEXBookingAllGoogleSync {
        public List<TELREVEXBookingAllGoogleSyncElt> Elts = new List<TELREVEXBookingAllGoogleSyncElt>();
    }


}

/*
 * Holds settings types that are saved to and read from XML files, plus two IComparable helpers
 * used for sorting. Six classes repeat one serialization routine. XmlSerializer writes the object
 * as indented UTF-8 into memory, the bytes become a string, and that string is either written to a
 * file (write) or, in five of the classes, returned (saveToString). Reading runs the other way:
 * load reads a file, adds the XML Schema namespace declarations to a bare root tag, then
 * deserializes, while loadFromString parses a string as it is. Every serialization method catches
 * its own exceptions, so callers see failure only as null, an empty string, or a console line.
 * TELREVEXDeviceParameters adds a field-by-field compare and copy that must cover the same fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Serialization;
using System.Text;
using System.IO;
using System.Reflection;
using System.Web.Configuration;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using System.Security;

namespace QuaviZo.sources
{
    /// <summary>
    /// Root element name is fixed by XmlRoot. XmlSerializer builds the object with the
    /// parameterless constructor and then sets only the elements it finds, so a file without a
    /// maxEvents element loads with maxEvents = 100 and empty lists rather than nulls.
    /// </summary>
    [Obfuscation(Exclude = true)]
    [XmlRoot("TELREVEXBookingParam")]
    public class TELREVEXBookingParam
    {

        /// <summary>
        /// No initializer, so this is DateTime.MinValue until set, and it is written out with that
        /// value.
        /// </summary>
        public DateTime lastLoaded;
        public string mediasDir = "";
        public string mediasDirURL = "";
        public int maxEvents = 100;
        public bool modeDebug = false;
        public bool modeSpecialPost = false;
        public bool canTask = false;
        /// <summary>
        /// Written as one element named after this field, with a child per item. putParams reads
        /// each item's TVTKeyRoomListG and fills its rlu list.
        /// </summary>
        public List < TVTBookingElt > TELREVEXBookingElts = new List< TVTBookingElt >();
        public List < int > deletedBookingElts = new List<int>();

        /// <summary>
        /// Decodes every byte, including a leading UTF-8 byte-order mark, which stays in the string
        /// as U+FEFF. Output from the serializers below starts with such a mark because their
        /// XmlTextWriter uses Encoding.UTF8, which emits one. A null argument throws
        /// ArgumentNullException, since nothing here catches it.
        /// </summary>
        public static string UTF8ByteArrayToString(Byte[] characters)
        {

            UTF8Encoding encoding = new UTF8Encoding();
            String constructedString = encoding.GetString(characters);
            return (constructedString);
        }

        /// <summary>
        /// A leading U+FEFF is encoded back to the three mark bytes, which the XML reader accepts
        /// as a byte-order mark. So a string from saveToString can be passed straight to
        /// loadFromString.
        /// </summary>
        public static Byte[] StringToUTF8ByteArray(string pXmlString)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            Byte[] byteArray = encoding.GetBytes(pXmlString);
            return byteArray;
        }

        // Serialize an object into an XML file
        public static void SerializeObject(object pObject, string filename)
        {

            try
            {
                string XmlizedString = null;
                MemoryStream memoryStream = new MemoryStream();
                // The serializer is built from the runtime type of pObject. A null pObject throws
                // here and ends in the catch below without creating any file.
                XmlSerializer xs = new XmlSerializer(pObject.GetType());
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
                // Indentation only adds whitespace between elements; the loaders parse indented
                // and unindented input alike.
                xmlTextWriter.Formatting = Formatting.Indented;
                xs.Serialize(xmlTextWriter, pObject);
                // BaseStream is the same MemoryStream the writer was built on. After Serialize
                // returns, its ToArray holds the whole document, declaration and mark included.
                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
                XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());
                // CreateText creates the file or truncates an existing one. Because the string
                // begins with U+FEFF, the file still starts with a UTF-8 mark.
                System.IO.StreamWriter file = System.IO.File.CreateText(filename);
                file.Write(XmlizedString);
                file.Close();
                file.Dispose();
            }
            catch (Exception e)
            {
                // Any failure, such as a bad path or denied access, only prints a message. The
                // caller gets no return value or exception to act on.
                System.Console.WriteLine("error:" + e.Message.ToString());
            }
        }

        /// <summary>
        /// Produces the same text SerializeObject would write to disk, but returns it instead of
        /// writing it.
        /// </summary>
        public string saveToString()
        {
            try
            {
                string XmlizedString = null;
                MemoryStream memoryStream = new MemoryStream();
                XmlSerializer xs = new XmlSerializer(this.GetType());
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
                xmlTextWriter.Formatting = Formatting.Indented;
                xs.Serialize(xmlTextWriter, this);
                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
                XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());
                return (XmlizedString);
            }
            catch
            {
                // An empty string signals failure. loadFromString maps "" to null, so a failed
                // save followed by a load gives null rather than an exception.
                return "";
            }
        }

        /// <summary>
        /// Ignores the state of the instance it is called on and returns a separate object. The
        /// caller must use the return value.
        /// </summary>
        public TELREVEXBookingParam loadFromString(string s)
        {
            // Null or empty input returns null before any parsing is attempted.
            if (s == null || s == "") return null;
            TELREVEXBookingParam myObject = null;
            try
            {
                // Unlike load, no namespace text is added here, so the string is parsed exactly as
                // given.
                XmlSerializer xs = new XmlSerializer(typeof(TELREVEXBookingParam));
                MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(s));
                myObject = (TELREVEXBookingParam)xs.Deserialize(memoryStream);
            }
            catch (Exception e)  
            {
                System.Console.WriteLine("error: " + e.Message.ToString()); 
            }
            // Null after any parse error, because the catch leaves myObject unassigned.
            return myObject;
        }

        /// <summary>
        /// Reads the whole file as text. StreamReader picks the encoding from a byte-order mark if
        /// one is present and otherwise reads UTF-8.
        /// </summary>
        public TELREVEXBookingParam load(string fname)
        {
            TELREVEXBookingParam myObject = null;
            try
            {
                // A missing or locked file throws here. The exception is caught below, so load
                // returns null instead of propagating it.
                StreamReader reader = new StreamReader(fname);
                string a = reader.ReadToEnd(); // Read file                
                reader.Close();
                reader.Dispose();
                // The namespace declarations are added only when the file lacks the xsi
                // declaration, which the case-insensitive search checks for. The replacement
                // matches only a root tag written exactly as "<TELREVEXBookingParam>" with no
                // attributes or whitespace. Any other form is passed on unchanged.
                int i = a.IndexOf("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"",StringComparison.OrdinalIgnoreCase);
                if (i == -1) a = a.Replace("<TELREVEXBookingParam>", "<TELREVEXBookingParam xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">");
                myObject = new TELREVEXBookingParam();
                XmlSerializer xs = new XmlSerializer(this.GetType());
                MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(a));
                // The result is a new instance; this instance is never modified. Code that wants
                // the file contents must assign the returned object.
                myObject = (TELREVEXBookingParam)xs.Deserialize(memoryStream);
            }
            catch (Exception e)  
            {
                System.Console.WriteLine("error: " + e.Message.ToString()); 
                myObject = null;
            }
            return myObject;
        }

        /// <summary>
        /// Saves this instance to fname through SerializeObject. Any error shows up only as a
        /// console message.
        /// </summary>
        public void write( string fname )
        {
            try
            {
                SerializeObject(this, fname);
            }
            catch (Exception e)
            {
                System.Console.WriteLine("error: " + e.Message.ToString());
            }
        }

        /// <summary>
        /// Builds rlu from TVTKeyRoomListG on each booking element, where pairs are separated
        /// by ';' and the two parts of a pair by ','. For example "A,1;B,2;A,3" adds RoomLU
        /// {rl="A", ug="1"} and {rl="B", ug="2"}. The later "A,3" is dropped because a key already
        /// in rlu is never added again or overwritten.
        /// </summary>
        public void putParams()
        {
            // A null or empty element list leaves everything unchanged.
            if (TELREVEXBookingElts != null && TELREVEXBookingElts.Count>0)
            {
                for (int i=0;i<TELREVEXBookingElts.Count;i++)
                {
                    TVTBookingElt be = TELREVEXBookingElts[i];
                    // Null elements and elements whose key string is empty are skipped.
                    if (be!=null && be.TVTKeyRoomListG!="")
                    {
                        // Split keeps empty segments, so "A,1;" yields ["A,1", ""]. The empty
                        // segment then fails the two-part test below and is ignored.
                        List <string> lls= be.TVTKeyRoomListG.Split(';').ToList<string>();
                        if (lls != null && lls.Count>0)
                        {
                            for (int j = 0; j < lls.Count; j++)
                            {
                                List<string> lls1 = lls[j].Split(',').ToList<string>();
                                // A segment needs at least two comma parts. "A" is skipped, and
                                // for "A,1,x" only "A" and "1" are used. Nothing is trimmed, so
                                // "A,1; B,2" stores the key " B" with a leading space.
                                if (lls1 != null && lls1.Count > 1)
                                {
                                    bool cre = true;
                                    // The list is created only when the first usable pair appears.
                                    // An element whose key string yields no pair keeps rlu as it
                                    // was, which may be null.
                                    if (be.rlu == null) be.rlu = new List<RoomLU>();
                                    else
                                    {
                                        for (int k = 0; k < be.rlu.Count; k++)
                                        {
                                            // Matching uses ordinal, case-sensitive string
                                            // equality, so "a" and "A" are both kept. The loop
                                            // scans the whole list even after a match.
                                            if (be.rlu[k].rl == lls1[0]) cre = false;
                                        }
                                    }
                                    // Existing entries are never updated. If putParams runs again
                                    // after "A,1" has become "A,9", the entry for A keeps ug "1".
                                    if (cre)
                                    {
                                        RoomLU rl = new RoomLU();
                                        rl.rl = lls1[0];
                                        rl.ug = lls1[1];
                                        be.rlu.Add(rl);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }



    /// <summary>
    /// Has no XmlRoot, so XmlSerializer names the root element after the class. That is the exact
    /// tag load searches for when adding namespaces.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class TELREVEXSiteParam
    {

        public bool bookinPolicy = false;
        public string TELREVEXKey = "";
        /// <summary>
        /// Stored and serialized as one plain string; nothing in this class splits it.
        /// </summary>
        public string rlu = "";

        /// <summary>
        /// Decodes exactly like the booking class helper, so a leading mark survives as U+FEFF.
        /// </summary>
        public static string UTF8ByteArrayToString(Byte[] characters)
        {

            UTF8Encoding encoding = new UTF8Encoding();
            String constructedString = encoding.GetString(characters);
            return (constructedString);
        }

        /// <summary>
        /// Encodes back to UTF-8, including any leading U+FEFF from saveToString.
        /// </summary>
        public static Byte[] StringToUTF8ByteArray(string pXmlString)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            Byte[] byteArray = encoding.GetBytes(pXmlString);
            return byteArray;
        }

        // Serialize an object into an XML file
        public static void SerializeObject(object pObject, string filename)
        {

            try
            {
                string XmlizedString = null;
                MemoryStream memoryStream = new MemoryStream();
                // Uses the runtime type of pObject. Passing a TELREVEXSiteParam therefore produces
                // a <TELREVEXSiteParam> root element.
                XmlSerializer xs = new XmlSerializer(pObject.GetType());
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
                xmlTextWriter.Formatting = Formatting.Indented;
                xs.Serialize(xmlTextWriter, pObject);
                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
                XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());
                // Overwrites any existing file at that path.
                System.IO.StreamWriter file = System.IO.File.CreateText(filename);
                file.Write(XmlizedString);
                file.Close();
                file.Dispose();
            }
            catch (Exception e)
            {
                // Errors stop here and are reported only on the console.
                System.Console.WriteLine("error:" + e.Message.ToString());
            }
        }

        /// <summary>
        /// Returns the serialized text, or "" if serialization throws.
        /// </summary>
        public string saveToString()
        {
            try
            {
                string XmlizedString = null;
                MemoryStream memoryStream = new MemoryStream();
                XmlSerializer xs = new XmlSerializer(this.GetType());
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
                xmlTextWriter.Formatting = Formatting.Indented;
                xs.Serialize(xmlTextWriter, this);
                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
                XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());
                return (XmlizedString);
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Returns null for null or "" input and for unparsable text. The instance it is called on
        /// stays unchanged.
        /// </summary>
        public TELREVEXSiteParam loadFromString(string s)
        {
            if (s == null || s == "") return null;
            TELREVEXSiteParam myObject = null;
            try
            {
                XmlSerializer xs = new XmlSerializer(typeof(TELREVEXSiteParam));
                MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(s));
                myObject = (TELREVEXSiteParam)xs.Deserialize(memoryStream);
            }
            catch (Exception e)  
            {
                System.Console.WriteLine("error: " + e.Message.ToString()); 
            }
            return myObject;
        }

        /// <summary>
        /// Returns a new object read from fname, or null if reading or parsing fails.
        /// </summary>
        public TELREVEXSiteParam load(string fname)
        {
            TELREVEXSiteParam myObject = null;
            try
            {
                StreamReader reader = new StreamReader(fname);
                string a = reader.ReadToEnd(); // Read file
                reader.Close();
                reader.Dispose();
                // Same rule as the other loaders: namespaces are injected only into a bare
                // "<TELREVEXSiteParam>" root tag, when no xsi declaration is present.
                int i = a.IndexOf("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", StringComparison.OrdinalIgnoreCase);
                if (i == -1) a = a.Replace("<TELREVEXSiteParam>", "<TELREVEXSiteParam xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">");
                myObject = new TELREVEXSiteParam();
                XmlSerializer xs = new XmlSerializer(this.GetType());
                MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(a));
                // Elements absent from the file keep their initializers, for example bookinPolicy
                // = false and TELREVEXKey = "".
                myObject = (TELREVEXSiteParam)xs.Deserialize(memoryStream);
            }
            catch (Exception e)  
            {
                System.Console.WriteLine("error: " + e.Message.ToString()); 
                myObject = null;
            }
            return myObject;
        }

        /// <summary>
        /// Writes this instance to fname. Errors are printed, not thrown.
        /// </summary>
        public void write(string fname)
        {
            try
            {
                SerializeObject(this, fname);
            }
            catch (Exception e)
            {
                System.Console.WriteLine("error: " + e.Message.ToString());
            }
        }

    }

    /// <summary>
    /// All three values default to 0. compare checks each one and copy duplicates each one.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class TELREVEXDeviceParametersForWindows
    {
        public int modePortrait = 0;
        public int scrx = 0;
        public int scry = 0;
    }

    /// <summary>
    /// Its single field is both compared and copied by TELREVEXDeviceParameters.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class TELREVEXDeviceParametersForAndroid
    {
        public int screenOrientation = 0;
    }


    /// <summary>
    /// One entry per display, held in TELREVEXDevicesParameters.parameters and serialized as a
    /// child element of that list.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class TELREVEXDeviceParameters
    {
        /// <summary>
        /// XmlSerializer writes public fields in declaration order, so this order is the element
        /// order in saved files.
        /// </summary>
        public bool setParam = false;
        public string var0 = "";
        public string var1 = "";
        public string var2 = "";
        public int setVar0 = 0;
        public int setVar1 = 0;
        public int setVar2 = 0;

        /// <summary>
        /// levelID and fullName have no initializer, so they start as 0 and null. compare treats a
        /// null fullName and "" as different.
        /// </summary>
        public int levelID;
        public string fullName;

        /// <summary>
        /// Null means the Android block is absent. XmlSerializer writes no element for a null
        /// object field, so a saved-and-loaded copy keeps it null.
        /// </summary>
        public TELREVEXDeviceParametersForAndroid androidParams = null;

        /// <summary>
        /// Null means the Windows block is absent. A present block is compared field by field in
        /// compare.
        /// </summary>
        public TELREVEXDeviceParametersForWindows windowsParams=null;

        public string var3 = "";
        public string var4 = "";
        public string var5 = "";
        public string var6 = "";
        public string var7 = "";
        public string var8 = "";
        public string var9 = "";
        public int setVar3 = 0;
        public int setVar4 = 0;
        public int setVar5 = 0;
        public int setVar6 = 0;
        public int setVar7 = 0;
        public int setVar8 = 0;
        public int setVar9 = 0;
        public bool generalSwitchOff = false;
        public string offDays = "";
        /// <summary>
        /// Returns true when any field differs and false only when all match, the opposite sense of
        /// an equality test. A null argument throws NullReferenceException. Strings are compared
        /// ordinally with !=, so "Mon" and "mon" count as different.
        /// </summary>
        public bool compare(TELREVEXDeviceParameters p)
        {
            if (p.setParam != setParam) return true;
            if (p.var0 != var0) return true;
            if (p.var1 != var1) return true;
            if (p.var2 != var2) return true;
            if (p.var3 != var3) return true;
            if (p.var4 != var4) return true;
            if (p.var5 != var5) return true;
            if (p.var6 != var6) return true;
            if (p.var7 != var7) return true;
            if (p.var8 != var8) return true;
            if (p.var9 != var9) return true;
            if (p.setVar0 != setVar0) return true;
            if (p.setVar1 != setVar1) return true;
            if (p.setVar2 != setVar2) return true;
            if (p.setVar3 != setVar3) return true;
            if (p.setVar4 != setVar4) return true;
            if (p.setVar5 != setVar5) return true;
            if (p.setVar6 != setVar6) return true;
            if (p.setVar7 != setVar7) return true;
            if (p.setVar8 != setVar8) return true;
            if (p.setVar9 != setVar9) return true;
            if (p.generalSwitchOff != generalSwitchOff) return true;
            if (p.offDays!=offDays) return true;
            if (p.levelID != levelID) return true;
            if (p.fullName != fullName) return true;
            // A platform block present on only one side marks the sets as different.
            if ((p.androidParams!=null) &&(androidParams==null)) return true;
            if ((p.windowsParams!=null) &&(windowsParams==null)) return true;
            if ((p.androidParams == null) && (androidParams != null)) return true;
            if ((p.windowsParams == null) && (windowsParams != null)) return true;
            // Contents are compared only when both sides have the block; a block on one side only
            // was already handled above.
            if (p.windowsParams!=null && windowsParams!=null)
            {
                if (p.windowsParams.modePortrait != windowsParams.modePortrait) return true;
                if (p.windowsParams.scrx != windowsParams.scrx) return true;
                if (p.windowsParams.scry != windowsParams.scry) return true;
            }
            if (p.androidParams != null && androidParams != null)
            {
                if (p.androidParams.screenOrientation != androidParams.screenOrientation) return true;
            }

            // Reaching here means every checked field matched. A new field must be added both here
            // and in copy, or a change to it goes undetected.
            return false; 
        }
        /// <summary>
        /// Builds an independent copy. Strings are shared, which is harmless because they are
        /// immutable. Platform blocks are recreated, so setting copy.windowsParams.scrx = 800
        /// leaves the original unchanged. For any instance x, x.compare(x.copy()) returns false.
        /// </summary>
        public TELREVEXDeviceParameters copy()
        {
            TELREVEXDeviceParameters p = new TELREVEXDeviceParameters();
            p.setParam = setParam;
            p.var0 = var0;
            p.var1 = var1;
            p.var2 = var2;
            p.setVar0 = setVar0;
            p.setVar1 = setVar1;
            p.setVar2 = setVar2;
            p.var3 = var3;
            p.var4 = var4;
            p.var5 = var5;
            p.var6 = var6;
            p.var7 = var7;
            p.var8 = var8;
            p.var9 = var9;
            p.setVar3 = setVar3;
            p.setVar4 = setVar4;
            p.setVar5 = setVar5;
            p.setVar6 = setVar6;
            p.setVar7 = setVar7;
            p.setVar8 = setVar8;
            p.setVar9 = setVar9;
            p.generalSwitchOff = generalSwitchOff;
            p.offDays = offDays;
            p.levelID = levelID;
            p.fullName = fullName;
            // The copy's block stays null when the source has none, which keeps compare's presence
            // check equal.
            if (androidParams != null)
            {
                p.androidParams = new TELREVEXDeviceParametersForAndroid();
                p.androidParams.screenOrientation = androidParams.screenOrientation;
            }
            if (windowsParams != null)
            {
                p.windowsParams = new TELREVEXDeviceParametersForWindows();
                p.windowsParams.modePortrait = windowsParams.modePortrait;
                p.windowsParams.scrx = windowsParams.scrx;
                p.windowsParams.scry = windowsParams.scry;
            }
            return p;
        }
    }


   /// <summary>
   /// Root element name is fixed by XmlRoot. This is the file-level container for all per-display
   /// entries.
   /// </summary>
   [Obfuscation(Exclude = true)]
    [XmlRoot("TELREVEXDevicesParameters")]
    public class TELREVEXDevicesParameters
    {

        /// <summary>
        /// Each entry is written as a TELREVEXDeviceParameters child element inside a parameters
        /// element.
        /// </summary>
        public List < TELREVEXDeviceParameters > parameters = new List< TELREVEXDeviceParameters >();

        /// <summary>
        /// Decodes bytes as UTF-8 without stripping a leading mark.
        /// </summary>
        public static string UTF8ByteArrayToString(Byte[] characters)
        {

            UTF8Encoding encoding = new UTF8Encoding();
            String constructedString = encoding.GetString(characters);
            return (constructedString);
        }

        public static Byte[] StringToUTF8ByteArray(string pXmlString)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            Byte[] byteArray = encoding.GetBytes(pXmlString);
            return byteArray;
        }

        // Serialize an object into an XML file
        public static void SerializeObject(object pObject, string filename)
        {

            // Serializes the object to memory first and only then creates the file. A
            // serialization error therefore leaves any existing file untouched.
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
                System.IO.StreamWriter file = System.IO.File.CreateText(filename);
                file.Write(XmlizedString);
                file.Close();
                file.Dispose();
            }
            catch (Exception e)
            {
                System.Console.WriteLine("error:" + e.Message.ToString  ());
            }
        }

        /// <summary>
        /// Returns "" on failure. An empty string is also what loadFromString rejects with null.
        /// </summary>
        public string saveToString()
        {
            try
            {
                string XmlizedString = null;
                MemoryStream memoryStream = new MemoryStream();
                XmlSerializer xs = new XmlSerializer(this.GetType());
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
                xmlTextWriter.Formatting = Formatting.Indented;
                xs.Serialize(xmlTextWriter, this);
                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
                XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());
                return (XmlizedString);
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// Parses a complete document held in a string. It returns null for empty input or bad XML
        /// and never alters this instance.
        /// </summary>
        public TELREVEXDevicesParameters loadFromString(string s)
        {
            if (s == null || s == "") return null;
            TELREVEXDevicesParameters myObject=null;
            try
            {
                XmlSerializer xs = new XmlSerializer(typeof(TELREVEXDevicesParameters));
                MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(s));
                myObject = (TELREVEXDevicesParameters)xs.Deserialize(memoryStream);
            }
            catch (Exception e)  
            {
                System.Console.WriteLine("error: " + e.Message.ToString()); 
            }
            return myObject;
        }

        /// <summary>
        /// Reads fname and returns a new container, or null on any error.
        /// </summary>
        public TELREVEXDevicesParameters load(string fname)
        {
            TELREVEXDevicesParameters myObject = null;
            try
            {
                StreamReader reader = new StreamReader(fname);
                string a = reader.ReadToEnd(); // Read file
                reader.Close();
                reader.Dispose();
                // Namespaces are injected only into a bare "<TELREVEXDevicesParameters>" root tag,
                // when no xsi declaration is present.
                int i = a.IndexOf("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", StringComparison.OrdinalIgnoreCase);
                if (i == -1) a = a.Replace("<TELREVEXDevicesParameters>", "<TELREVEXDevicesParameters xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">");
                myObject = new TELREVEXDevicesParameters ();
                XmlSerializer xs = new XmlSerializer(this.GetType());
                MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(a));
                // An entry's missing elements fall back to that class's initializers, for example
                // var0 = "" and setVar0 = 0.
                myObject = (TELREVEXDevicesParameters)xs.Deserialize(memoryStream);
            }
            catch (Exception e)  
            {
                System.Console.WriteLine("error: " + e.Message.ToString()); 
                myObject = null;
            }
            return myObject;
        }

        /// <summary>
        /// Saves the whole list in one file through SerializeObject.
        /// </summary>
        public void write(string fname)
        {
            try
            {
                SerializeObject(this, fname);
            }
            catch (Exception e)
            {
                System.Console.WriteLine("error: " + e.Message.ToString());
            }
        }

    }
    
    /// <summary>
    /// Root element name is fixed by XmlRoot.
    /// </summary>
    [Obfuscation(Exclude = true)]
    [XmlRoot("wallDefinitionFile")]
    public class wallDefinitionFile
    {

        private int type=0;
        private string name="";
        private int nbreX=0;
        private int nbreY=0;

        public static string UTF8ByteArrayToString(Byte[] characters)
        {

            UTF8Encoding encoding = new UTF8Encoding();
            String constructedString = encoding.GetString(characters);
            return (constructedString);
        }

        public static Byte[] StringToUTF8ByteArray(string pXmlString)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            Byte[] byteArray = encoding.GetBytes(pXmlString);
            return byteArray;
        }

        // Serialize an object into an XML file
        public static void SerializeObject(object pObject, string filename)
        {

            try
            {
                string XmlizedString = null;
                MemoryStream memoryStream = new MemoryStream();
                // The root element name comes from the XmlRoot on the runtime type.
                XmlSerializer xs = new XmlSerializer(pObject.GetType());
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
                xmlTextWriter.Formatting = Formatting.Indented;
                xs.Serialize(xmlTextWriter, pObject);
                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
                XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());
                System.IO.StreamWriter file = System.IO.File.CreateText(filename);
                file.Write(XmlizedString);
                file.Close();
                file.Dispose();
            }
            catch (Exception e)
            {
                System.Console.WriteLine("error:" + e.Message.ToString());
            }
        }

        /// <summary>
        /// Serialized text or "" on failure, in the same format write puts on disk.
        /// </summary>
        public string saveToString()
        {
            try
            {
                string XmlizedString = null;
                MemoryStream memoryStream = new MemoryStream();
                XmlSerializer xs = new XmlSerializer(this.GetType());
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
                xmlTextWriter.Formatting = Formatting.Indented;
                xs.Serialize(xmlTextWriter, this);
                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
                XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());
                return (XmlizedString);
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// Null for empty input or a parse error; otherwise a new instance built from s.
        /// </summary>
        public wallDefinitionFile loadFromString(string s)
        {
            if (s == null || s == "") return null;
            wallDefinitionFile myObject = null;
            try
            {
                XmlSerializer xs = new XmlSerializer(typeof(wallDefinitionFile));
                MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(s));
                myObject = (wallDefinitionFile)xs.Deserialize(memoryStream);
            }
            catch (Exception e)  
            {
                System.Console.WriteLine("error: " + e.Message.ToString()); 
            }
            return myObject;
        }


        /// <summary>
        /// Reads the whole file and returns a new instance, or null on error.
        /// </summary>
        public wallDefinitionFile load(string fname)
        {
            wallDefinitionFile myObject = null;
            try
            {
                StreamReader reader = new StreamReader(fname);
                string a = reader.ReadToEnd(); // Read file
                reader.Close();
                reader.Dispose();
                // The search ignores case, so an xsi declaration written in any letter case counts
                // as present. In that case the text is left unchanged.
                int i = a.IndexOf("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", StringComparison.OrdinalIgnoreCase);
                // Only the exact text "<wallDefinitionFile>" is rewritten. A root tag that already
                // carries attributes is left alone.
                if (i == -1) a = a.Replace("<wallDefinitionFile>", "<wallDefinitionFile xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">");
                myObject = new wallDefinitionFile();
                XmlSerializer xs = new XmlSerializer(this.GetType());
                MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(a));
                myObject = (wallDefinitionFile)xs.Deserialize(memoryStream);
            }
            catch (Exception e)  
            {
                System.Console.WriteLine("error: " + e.Message.ToString()); 
                myObject = null;
            }
            return myObject;
        }

        /// <summary>
        /// Saves this instance. A failure only prints a message.
        /// </summary>
        public void write(string fname)
        {
            try
            {
                SerializeObject(this, fname);
            }
            catch (Exception e)
            {
                System.Console.WriteLine("error: " + e.Message.ToString());
            }
        }

	}
    /// <summary>
    /// XmlRoot applies only when an item is serialized on its own. Inside IPTVML.Items, each item
    /// is written as an IPTVMLItem element, named after its type.
    /// </summary>
    [Obfuscation(Exclude = true)]
    [XmlRoot("IPTVMLItem")]
    public class IPTVMLItem
    {
        /// <summary>
        /// The three fields default to 0, false and 0, and keep those values when their elements
        /// are absent from the XML.
        /// </summary>
        public int num = 0;
        public bool received = false;
        public int answer = 0;


    }

    /// <summary>
    /// Container whose only data is the item list.
    /// </summary>
    [Obfuscation(Exclude = true)]
    [XmlRoot("IPTVML")]
    public class IPTVML
    {
        /// <summary>
        /// Items stay in list order when written and read back.
        /// </summary>
        public List < IPTVMLItem > Items = new List< IPTVMLItem >();

        public static string UTF8ByteArrayToString(Byte[] characters)
        {

            UTF8Encoding encoding = new UTF8Encoding();
            String constructedString = encoding.GetString(characters);
            return (constructedString);
        }

        public static Byte[] StringToUTF8ByteArray(string pXmlString)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            Byte[] byteArray = encoding.GetBytes(pXmlString);
            return byteArray;
        }

        // Serialize an object into an XML file
        public static void SerializeObject(object pObject, string filename)
        {

            try
            {
                string XmlizedString = null;
                MemoryStream memoryStream = new MemoryStream();
                // Serializer for the runtime type of pObject.
                XmlSerializer xs = new XmlSerializer(pObject.GetType());
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
                xmlTextWriter.Formatting = Formatting.Indented;
                xs.Serialize(xmlTextWriter, pObject);
                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
                XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());
                System.IO.StreamWriter file = System.IO.File.CreateText(filename);
                file.Write(XmlizedString);
                file.Close();
                file.Dispose();
            }
            catch (Exception e)
            {
                System.Console.WriteLine("error:" + e.Message.ToString());
            }
        }

        /// <summary>
        /// Returns the XML text, or "" when serialization throws.
        /// </summary>
        public string saveToString()
        {
            try
            {
                string XmlizedString = null;
                MemoryStream memoryStream = new MemoryStream();
                XmlSerializer xs = new XmlSerializer(this.GetType());
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
                xmlTextWriter.Formatting = Formatting.Indented;
                xs.Serialize(xmlTextWriter, this);
                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
                XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());
                return (XmlizedString);
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Null or "" gives null. Otherwise the result is a new IPTVML, or null on a parse error.
        /// </summary>
        public IPTVML loadFromString(string s)
        {
            if (s == null || s == "") return null;
            IPTVML myObject = null;
            try
            {
                XmlSerializer xs = new XmlSerializer(typeof(IPTVML));
                MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(s));
                myObject = (IPTVML)xs.Deserialize(memoryStream);
            }
            catch (Exception e)  
            {
                System.Console.WriteLine("error: " + e.Message.ToString()); 
            }
            return myObject;
        }

        /// <summary>
        /// Loads from file and returns a new object, or null after printing the error.
        /// </summary>
        public IPTVML load(string fname)
        {
            IPTVML myObject = null;
            try
            {
                StreamReader reader = new StreamReader(fname);
                string a = reader.ReadToEnd(); // Read file
                reader.Close();
                reader.Dispose();
                int i = a.IndexOf("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", StringComparison.OrdinalIgnoreCase);
                // Rewrites only a bare <IPTVML> tag, and only when no xsi declaration was found.
                if (i == -1) a = a.Replace("<IPTVML>", "<IPTVML xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">");
                myObject = new IPTVML();
                XmlSerializer xs = new XmlSerializer(this.GetType());
                MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(a));
                myObject = (IPTVML)xs.Deserialize(memoryStream);
            }
            catch (Exception e)  
            {
                System.Console.WriteLine("error: " + e.Message.ToString()); 
                myObject = null;
            }
            return myObject;
        }

        /// <summary>
        /// Writes this list to fname.
        /// </summary>
        public void write(string fname)
        {
            try
            {
                SerializeObject(this, fname);
            }
            catch (Exception e)
            {
                System.Console.WriteLine("error: " + e.Message.ToString());
            }
        }

    }

    /// <summary>
    /// Only the file methods exist here, so this type is read and written through a path and never
    /// through a string.
    /// </summary>
    [Obfuscation(Exclude = true)]
    [XmlRoot("TELREVEXDordadexParams")]
    public class TELREVEXDordadexParams
    {
        /// <summary>
        /// Defaults to true and keeps that value when the file has no element for it.
        /// </summary>
        public bool mustSearchMessages = true;
        public string messageDirectory = "";
        public string IPTVConfigDirectory = "";
        /// <summary>
        /// Defaults to 12 when the element is absent from the file.
        /// </summary>
        public int heureTraitement = 12;

        /// <summary>
        /// DateTime.MinValue until assigned or loaded.
        /// </summary>
        public DateTime lastTraitement;

        public static string UTF8ByteArrayToString(Byte[] characters)
        {

            UTF8Encoding encoding = new UTF8Encoding();
            String constructedString = encoding.GetString(characters);
            return (constructedString);
        }

        public static Byte[] StringToUTF8ByteArray(string pXmlString)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            Byte[] byteArray = encoding.GetBytes(pXmlString);
            return byteArray;
        }

        // Serialize an object into an XML file
        public static void SerializeObject(object pObject, string filename)
        {

            try
            {
                string XmlizedString = null;
                MemoryStream memoryStream = new MemoryStream();
                // Uses the runtime type of pObject and the XmlRoot name on it.
                XmlSerializer xs = new XmlSerializer(pObject.GetType());
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
                xmlTextWriter.Formatting = Formatting.Indented;
                xs.Serialize(xmlTextWriter, pObject);
                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
                XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());
                System.IO.StreamWriter file = System.IO.File.CreateText(filename);
                file.Write(XmlizedString);
                file.Close();
                file.Dispose();
            }
            catch (Exception e)
            {
                System.Console.WriteLine("error:" + e.Message.ToString());
            }
        }


        /// <summary>
        /// Returns a new object read from fname, or null on any read or parse error.
        /// </summary>
        public TELREVEXDordadexParams load(string fname)
        {
            TELREVEXDordadexParams myObject = null;
            try
            {
                StreamReader reader = new StreamReader(fname);
                string a = reader.ReadToEnd(); // Read file
                reader.Close();
                reader.Dispose();
                // Unlike the other loaders, this replacement also inserts an XML declaration just
                // before the root tag. It applies only when the root tag is written exactly as
                // "<TELREVEXDordadexParams>" and no xsi declaration is present.
                int i = a.IndexOf("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", StringComparison.OrdinalIgnoreCase);
                if (i == -1) a = a.Replace("<TELREVEXDordadexParams>", "<?xml version=\"1.0\" encoding=\"utf-8\"?><TELREVEXDordadexParams xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">");
                myObject = new TELREVEXDordadexParams();
                XmlSerializer xs = new XmlSerializer(this.GetType());
                MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(a));
                // Deserializes the possibly rewritten text; this instance is not changed.
                myObject = (TELREVEXDordadexParams)xs.Deserialize(memoryStream);
            }
            catch (Exception e)  {
                System.Console.WriteLine("error: " + e.Message.ToString()); 
                myObject = null;
            }
            return myObject;
        }

        /// <summary>
        /// Saves this instance to fname. Errors are printed only.
        /// </summary>
        public void write(string fname)
        {
            try
            {
                SerializeObject(this, fname);
            }
            catch( Exception e )
            {
                System.Console.WriteLine("error: " + e.Message.ToString());
            }
        }

    }


    /// <summary>
    /// Sorts by fois in descending order, then by name in ascending order. For example, (3,"b"),
    /// (5,"a"), (3,"a") sorts to (5,"a"), (3,"a"), (3,"b"). id plays no part, so two items with
    /// equal fois and name compare as 0.
    /// </summary>
    public class bilanFois : IComparable
    {
        /// <summary>
        /// sort a list by fois and by name
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        int IComparable.CompareTo(object obj)
        {
            // The cast throws InvalidCastException if the list holds anything other than
            // bilanFois, and a null obj throws when its fois is read.
            bilanFois datas1 = (bilanFois)obj;
            if (fois < datas1.fois)
            {
                return 1;
            }
            else if (fois > datas1.fois)
            {
                return -1;
            }
            else                                    // if fois are the same, sort by name
            {
                // String.Compare is culture-sensitive, and a null name sorts before any non-null
                // name.
                return String.Compare(name,datas1.name);
            }
        }

        public int id = 0;
        public int fois = 0;
        public string name="";
    }

    /// <summary>
    /// Orders entries by dt only; item is carried along and never compared.
    /// </summary>
    public class everyWhereDatas1 : IComparable
    {
        public DateTime dt;
        public everyWhereDatas item;
        /// <summary>
        /// sort a list by start date
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        int IComparable.CompareTo(object obj)
        {
            everyWhereDatas1 datas1 = (everyWhereDatas1)obj;
            // Arguments are swapped, so later dates come first. An entry dated the 5th sorts
            // before one dated the 2nd. Equal dates return 0, and List.Sort does not keep the
            // input order of such ties.
            return DateTime.Compare(datas1.dt, this.dt);       // reverse sort
        }
    }


}

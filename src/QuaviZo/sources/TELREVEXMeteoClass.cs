/*
 * Holds weather and display data that is saved to and read from XML files with XmlSerializer. It
 * covers a list of condition entries, a flattened snapshot of up to ten towns' readings, and plain
 * parameter records for a design and its graphic objects. TELREVEXMeteoStrings and TownForMap each
 * have the same save and load pair. write serializes the whole object to indented UTF-8 XML in
 * memory and only then creates the file. load parses a file into a new instance and leaves the
 * receiver untouched. TownForMap.Build copies readings from a TELREVEXMeteoClass into one
 * TownForMapItem, normally before write is called, and save and load failures are printed to the
 * console instead of thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using System.Xml;

namespace QuaviZo.sources {
    [System.Reflection.Obfuscation(Exclude = true)]
    public class condition {
        public int code = 0;
        public string description = "";
        public string day_icon = "";
        public string night_icon = "";
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor, because it creates each
        /// condition before filling its fields.
        /// </summary>
        public condition() {

        }
    }
    /// <summary>
    /// Root of the conditions file. The XmlArray and XmlArrayItem attributes on cond produce a
    /// &lt;conditions&gt; element with one &lt;condition&gt; child per list entry, in list order.
    /// </summary>
    [XmlRoot("TELREVEXMeteoStrings")]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class TELREVEXMeteoStrings {

        [XmlArray("conditions")]
        [XmlArrayItem("condition")]
        public List<condition> cond = new List<condition>();

        /// <summary>
        /// A UTF8Encoding built this way keeps a leading byte-order mark as the character U+FEFF
        /// rather than dropping it. The XML text built in SerializeObject therefore starts with
        /// that character, because the writer emitted the UTF-8 preamble.
        /// </summary>
        public static string UTF8ByteArrayToString(Byte[] characters) {

            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            string constructedString = encoding.GetString(characters);

            return (constructedString);
        }

        /// <summary>
        /// Encodes without a preamble. load uses it to turn the text read from disk back into bytes
        /// for XmlSerializer.
        /// </summary>
        public static Byte[] StringToUTF8ByteArray(string pXmlString) {
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            Byte[] byteArray = encoding.GetBytes(pXmlString);
            return byteArray;
        }

        /// <summary>
        /// The object is serialized completely into memory before the file is touched. A null
        /// pObject fails at GetType, and like every other exception here, that failure is only
        /// printed.
        /// </summary>
        public static void SerializeObject(object pObject, string filename) {
            try {
                string XmlizedString = null;
                MemoryStream memoryStream = new MemoryStream();
                XmlSerializer xs = new XmlSerializer(pObject.GetType());
                // Given Encoding.UTF8, the writer emits the UTF-8 preamble bytes and an
                // encoding="utf-8" declaration ahead of the serialized elements.
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
                xmlTextWriter.Formatting = Formatting.Indented;
                xs.Serialize(xmlTextWriter, pObject);
                // BaseStream is the same MemoryStream created above, and ToArray copies every byte
                // written to it, whatever the stream position.
                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
                XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());

                // File.CreateText creates or truncates the file and writes UTF-8 without a
                // preamble of its own. The U+FEFF character kept by UTF8ByteArrayToString is
                // written as the three byte-order-mark bytes, so the file still begins with a BOM.
                StreamWriter sw = File.CreateText(filename);
                sw.Write(XmlizedString);
                sw.Close();
                sw.Dispose();
            }
            catch (Exception e) {
                Console.WriteLine("error:" + e.Message.ToString());
            }
        }
        /// <summary>
        /// Uses only the receiver's runtime type and never reads or changes its data, so call it as
        /// new TELREVEXMeteoStrings().load(path) and keep the returned object. It returns null when
        /// the file cannot be opened or read. It returns a fresh empty instance when the text was
        /// read but could not be deserialized, because rr is assigned before Deserialize runs.
        /// </summary>
        public TELREVEXMeteoStrings load(string fname) {
            TELREVEXMeteoStrings rr = null;
            try {
                // StreamReader detects and strips a leading byte-order mark, so the string holds
                // only the XML text even for files written by SerializeObject.
                StreamReader sr = new System.IO.StreamReader(fname);
                string s = sr.ReadToEnd();
                sr.Close();
                sr.Dispose();
                rr = new TELREVEXMeteoStrings();

                // The serializer is built for this.GetType(), so the expected root element follows
                // the runtime type of the receiver.
                XmlSerializer x = new XmlSerializer(this.GetType());
                MemoryStream ms = new System.IO.MemoryStream(TELREVEXMeteoStrings.StringToUTF8ByteArray(s));
                rr = (TELREVEXMeteoStrings)x.Deserialize(ms);
            }
            catch (Exception e) {
                Console.WriteLine("error: " + e.Message.ToString());
            }
            return rr;
        }
        /// <summary>
        /// Replaces the whole content of fname with this instance's XML. SerializeObject already
        /// catches and prints its own exceptions.
        /// </summary>
        public void write(string fname) {
            try {
                SerializeObject(this, fname);
            }
            catch (Exception e) {
                Console.WriteLine("error: " + e.Message.ToString());
            }
        }
    }

    /// <summary>
    /// Flattened record holding up to ten towns in numbered slots 1 to 10. Build fills slot n from
    /// towns[n-1]. Slots with no town keep empty strings and zeros, and XmlSerializer still writes
    /// them out as elements.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class TownForMapItem {
        /// <summary>
        /// Slot 1 as filled by Build: nameV1 from name, curTempV1 from temp, curImgV1 from img,
        /// tempMaxV1 from tempMaxJ, tempMinV1 from tempMinJ, FeelsLikeC1 from FeelsLikeC, hourly1
        /// from hourly, hourlyJ1 from hourlyJ1, hourlyJJ1 from hourlyJ2 and imgV1 from imgJ. Slots
        /// 2 to 10 repeat the same pattern.
        /// </summary>
        public string nameV1 = "";
        public int curTempV1 = 0;
        public string curImgV1 = "";
        public int tempMaxV1 = 0;
        public int tempMinV1 = 0;
        public int FeelsLikeC1 = 0;
        public string hourly1 = "";
        public string hourlyJ1 = "";
        public string hourlyJJ1 = "";
        public string imgV1 = "";

        public string nameV2 = "";
        public int curTempV2 = 0;
        public string curImgV2 = "";
        public int tempMaxV2 = 0;
        public int tempMinV2 = 0;
        public int FeelsLikeC2 = 0;
        public string hourly2 = "";
        public string hourlyJ2 = "";
        public string hourlyJJ2 = "";
        public string imgV2 = "";

        public string nameV3 = "";
        public int curTempV3 = 0;
        public string curImgV3 = "";
        public int tempMaxV3 = 0;
        public int tempMinV3 = 0;
        public int FeelsLikeC3 = 0;
        public string hourly3 = "";
        public string hourlyJ3 = "";
        public string hourlyJJ3 = "";
        public string imgV3 = "";

        public string nameV4 = "";
        public int curTempV4 = 0;
        public string curImgV4 = "";
        public int tempMaxV4 = 0;
        public int tempMinV4 = 0;
        public int FeelsLikeC4 = 0;
        public string hourly4 = "";
        public string hourlyJ4 = "";
        public string hourlyJJ4 = "";
        public string imgV4 = "";

        public string nameV5 = "";
        public int curTempV5 = 0;
        public string curImgV5 = "";
        public int tempMaxV5 = 0;
        public int tempMinV5 = 0;
        public int FeelsLikeC5 = 0;
        public string hourly5 = "";
        public string hourlyJ5 = "";
        public string hourlyJJ5 = "";
        public string imgV5 = "";

        public string nameV6 = "";
        public int curTempV6 = 0;
        public string curImgV6 = "";
        public int tempMaxV6 = 0;
        public int tempMinV6 = 0;
        public int FeelsLikeC6 = 0;
        public string hourly6 = "";
        public string hourlyJ6 = "";
        public string hourlyJJ6 = "";
        public string imgV6 = "";

        public string nameV7 = "";
        public int curTempV7 = 0;
        public string curImgV7 = "";
        public int tempMaxV7 = 0;
        public int tempMinV7 = 0;
        public int FeelsLikeC7 = 0;
        public string hourly7 = "";
        public string hourlyJ7 = "";
        public string hourlyJJ7 = "";
        public string imgV7 = "";

        public string nameV8 = "";
        public int curTempV8 = 0;
        public string curImgV8 = "";
        public int tempMaxV8 = 0;
        public int tempMinV8 = 0;
        public int FeelsLikeC8 = 0;
        public string hourly8 = "";
        public string hourlyJ8 = "";
        public string hourlyJJ8 = "";
        public string imgV8 = "";

        public string nameV9 = "";
        public int curTempV9 = 0;
        public string curImgV9 = "";
        public int tempMaxV9 = 0;
        public int tempMinV9 = 0;
        public int FeelsLikeC9 = 0;
        public string hourly9 = "";
        public string hourlyJ9 = "";
        public string hourlyJJ9 = "";
        public string imgV9 = "";

        public string nameV10 = "";
        public int curTempV10 = 0;
        public string curImgV10 = "";
        public int tempMaxV10 = 0;
        public int tempMinV10 = 0;
        public int FeelsLikeC10 = 0;
        public string hourly10 = "";
        public string hourlyJ10 = "";
        public string hourlyJJ10 = "";
        public string imgV10 = "";

        /// <summary>
        /// Parameterless constructor required by XmlSerializer to create each item during load.
        /// </summary>
        public TownForMapItem() {

        }
    }

    /// <summary>
    /// Root of the town map file. items is written as a &lt;TownForMapItems&gt; element whose
    /// children are &lt;TownForMapItem&gt; elements.
    /// </summary>
    [XmlRoot("TownForMap")]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class TownForMap {

        [XmlArray("TownForMapItems")]
        [XmlArrayItem("TownForMapItem")]
        public List<TownForMapItem> items = new List<TownForMapItem>();

        /// <summary>
        /// Same decoding as TELREVEXMeteoStrings.UTF8ByteArrayToString, so a leading byte-order
        /// mark survives as U+FEFF in the returned string.
        /// </summary>
        public static string UTF8ByteArrayToString(Byte[] characters) {

            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            string constructedString = encoding.GetString(characters);

            return (constructedString);
        }

        /// <summary>
        /// Preamble-free UTF-8 encoding used by load to feed the text back to XmlSerializer.
        /// </summary>
        public static Byte[] StringToUTF8ByteArray(string pXmlString) {
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            Byte[] byteArray = encoding.GetBytes(pXmlString);
            return byteArray;
        }

        /// <summary>
        /// Same scheme as TELREVEXMeteoStrings.SerializeObject. Errors are printed, not thrown, and
        /// a failed serialization leaves any existing file unchanged.
        /// </summary>
        public static void SerializeObject(object pObject, string filename) {
            try {
                string XmlizedString = null;
                MemoryStream memoryStream = new MemoryStream();
                XmlSerializer xs = new XmlSerializer(pObject.GetType());
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
                xmlTextWriter.Formatting = Formatting.Indented;
                xs.Serialize(xmlTextWriter, pObject);
                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
                XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());

                StreamWriter sw = File.CreateText(filename);
                sw.Write(XmlizedString);
                sw.Close();
                sw.Dispose();
            }
            catch (Exception e) {
                Console.WriteLine("error:" + e.Message.ToString());
            }
        }
        /// <summary>
        /// Behaves like TELREVEXMeteoStrings.load. It returns a new TownForMap, null when the file
        /// cannot be read, or an empty TownForMap when reading succeeds but deserialization fails.
        /// </summary>
        public TownForMap load(string fname) {
            TownForMap rr = null;
            try {
                StreamReader sr = new System.IO.StreamReader(fname);
                string s = sr.ReadToEnd();
                sr.Close();
                sr.Dispose();
                rr = new TownForMap();

                XmlSerializer x = new XmlSerializer(this.GetType());
                MemoryStream ms = new System.IO.MemoryStream(TownForMap.StringToUTF8ByteArray(s));
                rr = (TownForMap)x.Deserialize(ms);
            }
            catch (Exception e) {
                Console.WriteLine("error: " + e.Message.ToString());
            }
            return rr;
        }
        /// <summary>
        /// Overwrites fname with this map's XML. Exceptions are printed rather than propagated.
        /// </summary>
        public void write(string fname) {
            try {
                SerializeObject(this, fname);
            }
            catch (Exception e) {
                Console.WriteLine("error: " + e.Message.ToString());
            }
        }

        /// <summary>
        /// Discards any previous items on every call. With a null myMeteo, null towns or an empty
        /// towns list, items stays empty and a later write produces an empty TownForMapItems
        /// element. Otherwise exactly one TownForMapItem is added, built from towns[0] to towns[9],
        /// and towns past index 9 are not copied. Example: with 3 towns, slots 1 to 3 are filled
        /// and slots 4 to 10 keep their defaults.
        /// </summary>
        public void Build(TELREVEXMeteoClass myMeteo) {
            items = new List<TownForMapItem>();
            if (myMeteo != null && myMeteo.towns != null && myMeteo.towns.Count > 0) {
                TownForMapItem item1 = new TownForMapItem();
                // Each guard compares Count with the slot index, so a shorter list fills only the
                // leading slots and never indexes past its end.
                if (myMeteo.towns.Count > 0) {
                    item1.nameV1 = myMeteo.towns[0].name;
                    item1.curTempV1 = myMeteo.towns[0].temp;
                    item1.curImgV1 = myMeteo.towns[0].img;
                    item1.tempMaxV1 = myMeteo.towns[0].tempMaxJ;
                    item1.tempMinV1 = myMeteo.towns[0].tempMinJ;
                    item1.FeelsLikeC1 = myMeteo.towns[0].FeelsLikeC;
                    item1.hourly1 = myMeteo.towns[0].hourly;
                    item1.hourlyJ1 = myMeteo.towns[0].hourlyJ1;
                    // The source's hourlyJ2 lands in the JJ field and hourlyJ1 in the J field, and
                    // the same offset applies to every slot below.
                    item1.hourlyJJ1 = myMeteo.towns[0].hourlyJ2;
                    // imgJ fills the imgV field while img fills curImgV, so each slot carries two
                    // distinct images.
                    item1.imgV1 = myMeteo.towns[0].imgJ;
                }
                if (myMeteo.towns.Count > 1) {
                    item1.nameV2 = myMeteo.towns[1].name;
                    item1.curTempV2 = myMeteo.towns[1].temp;
                    item1.curImgV2 = myMeteo.towns[1].img;
                    item1.tempMaxV2 = myMeteo.towns[1].tempMaxJ;
                    item1.tempMinV2 = myMeteo.towns[1].tempMinJ;
                    item1.FeelsLikeC2 = myMeteo.towns[1].FeelsLikeC;
                    item1.hourly2 = myMeteo.towns[1].hourly;
                    item1.hourlyJ2 = myMeteo.towns[1].hourlyJ1;
                    item1.hourlyJJ2 = myMeteo.towns[1].hourlyJ2;
                    item1.imgV2 = myMeteo.towns[1].imgJ;
                }
                if (myMeteo.towns.Count > 2) {
                    item1.nameV3 = myMeteo.towns[2].name;
                    item1.curTempV3 = myMeteo.towns[2].temp;
                    item1.curImgV3 = myMeteo.towns[2].img;
                    item1.tempMaxV3 = myMeteo.towns[2].tempMaxJ;
                    item1.tempMinV3 = myMeteo.towns[2].tempMinJ;
                    item1.FeelsLikeC3 = myMeteo.towns[2].FeelsLikeC;
                    item1.hourly3 = myMeteo.towns[2].hourly;
                    item1.hourlyJ3 = myMeteo.towns[2].hourlyJ1;
                    item1.hourlyJJ3 = myMeteo.towns[2].hourlyJ2;
                    item1.imgV3 = myMeteo.towns[2].imgJ;
                }
                if (myMeteo.towns.Count > 3) {
                    item1.nameV4 = myMeteo.towns[3].name;
                    item1.curTempV4 = myMeteo.towns[3].temp;
                    item1.curImgV4 = myMeteo.towns[3].img;
                    item1.tempMaxV4 = myMeteo.towns[3].tempMaxJ;
                    item1.tempMinV4 = myMeteo.towns[3].tempMinJ;
                    item1.FeelsLikeC4 = myMeteo.towns[3].FeelsLikeC;
                    item1.hourly4 = myMeteo.towns[3].hourly;
                    item1.hourlyJ4 = myMeteo.towns[3].hourlyJ1;
                    item1.hourlyJJ4 = myMeteo.towns[3].hourlyJ2;
                    item1.imgV4 = myMeteo.towns[3].imgJ;
                }
                if (myMeteo.towns.Count > 4) {
                    item1.nameV5 = myMeteo.towns[4].name;
                    item1.curTempV5 = myMeteo.towns[4].temp;
                    item1.curImgV5 = myMeteo.towns[4].img;
                    item1.tempMaxV5 = myMeteo.towns[4].tempMaxJ;
                    item1.tempMinV5 = myMeteo.towns[4].tempMinJ;
                    item1.FeelsLikeC5 = myMeteo.towns[4].FeelsLikeC;
                    item1.hourly5 = myMeteo.towns[4].hourly;
                    item1.hourlyJ5 = myMeteo.towns[4].hourlyJ1;
                    item1.hourlyJJ5 = myMeteo.towns[4].hourlyJ2;
                    item1.imgV5 = myMeteo.towns[4].imgJ;
                }
                if (myMeteo.towns.Count > 5) {
                    item1.nameV6 = myMeteo.towns[5].name;
                    item1.curTempV6 = myMeteo.towns[5].temp;
                    item1.curImgV6 = myMeteo.towns[5].img;
                    item1.tempMaxV6 = myMeteo.towns[5].tempMaxJ;
                    item1.tempMinV6 = myMeteo.towns[5].tempMinJ;
                    item1.FeelsLikeC6 = myMeteo.towns[5].FeelsLikeC;
                    item1.hourly6 = myMeteo.towns[5].hourly;
                    item1.hourlyJ6 = myMeteo.towns[5].hourlyJ1;
                    item1.hourlyJJ6 = myMeteo.towns[5].hourlyJ2;
                    item1.imgV6 = myMeteo.towns[5].imgJ;
                }
                if (myMeteo.towns.Count > 6) {
                    item1.nameV7 = myMeteo.towns[6].name;
                    item1.curTempV7 = myMeteo.towns[6].temp;
                    item1.curImgV7 = myMeteo.towns[6].img;
                    item1.tempMaxV7 = myMeteo.towns[6].tempMaxJ;
                    item1.tempMinV7 = myMeteo.towns[6].tempMinJ;
                    item1.FeelsLikeC7 = myMeteo.towns[6].FeelsLikeC;
                    item1.hourly7 = myMeteo.towns[6].hourly;
                    item1.hourlyJ7 = myMeteo.towns[6].hourlyJ1;
                    item1.hourlyJJ7 = myMeteo.towns[6].hourlyJ2;
                    item1.imgV7 = myMeteo.towns[6].imgJ;
                }
                if (myMeteo.towns.Count > 7) {
                    item1.nameV8 = myMeteo.towns[7].name;
                    item1.curTempV8 = myMeteo.towns[7].temp;
                    item1.curImgV8 = myMeteo.towns[7].img;
                    item1.tempMaxV8 = myMeteo.towns[7].tempMaxJ;
                    item1.tempMinV8 = myMeteo.towns[7].tempMinJ;
                    item1.FeelsLikeC8 = myMeteo.towns[7].FeelsLikeC;
                    item1.hourly8 = myMeteo.towns[7].hourly;
                    item1.hourlyJ8 = myMeteo.towns[7].hourlyJ1;
                    item1.hourlyJJ8 = myMeteo.towns[7].hourlyJ2;
                    item1.imgV8 = myMeteo.towns[7].imgJ;
                }
                if (myMeteo.towns.Count > 8) {
                    item1.nameV9 = myMeteo.towns[8].name;
                    item1.curTempV9 = myMeteo.towns[8].temp;
                    item1.curImgV9 = myMeteo.towns[8].img;
                    item1.tempMaxV9 = myMeteo.towns[8].tempMaxJ;
                    item1.tempMinV9 = myMeteo.towns[8].tempMinJ;
                    item1.FeelsLikeC9 = myMeteo.towns[8].FeelsLikeC;
                    item1.hourly9 = myMeteo.towns[8].hourly;
                    item1.hourlyJ9 = myMeteo.towns[8].hourlyJ1;
                    item1.hourlyJJ9 = myMeteo.towns[8].hourlyJ2;
                    item1.imgV9 = myMeteo.towns[8].imgJ;
                }
                if (myMeteo.towns.Count > 9) {
                    item1.nameV10 = myMeteo.towns[9].name;
                    item1.curTempV10 = myMeteo.towns[9].temp;
                    item1.curImgV10 = myMeteo.towns[9].img;
                    item1.tempMaxV10 = myMeteo.towns[9].tempMaxJ;
                    item1.tempMinV10 = myMeteo.towns[9].tempMinJ;
                    item1.FeelsLikeC10 = myMeteo.towns[9].FeelsLikeC;
                    item1.hourly10 = myMeteo.towns[9].hourly;
                    item1.hourlyJ10 = myMeteo.towns[9].hourlyJ1;
                    item1.hourlyJJ10 = myMeteo.towns[9].hourlyJ2;
                    item1.imgV10 = myMeteo.towns[9].imgJ;

                }
                // Only this single item is ever added, so every copied town lives in one XML
                // element, told apart by its slot number.
                items.Add(item1);
            }
        }
    }

    /// <summary>
    /// Plain field record with root element XMLDesignParam and no save or load methods of its own.
    /// When it is passed to an XmlSerializer, each public field becomes a child element, and a
    /// field absent from the input keeps its initializer value.
    /// </summary>
    [XmlRoot("XMLDesignParam")]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class XMLDesignParam {
        public string Version = "";
        public int nbrePage = 0;
        public int dateDebut = 0;
        public int dateFin = 0;
        public int heurejDebut = 0;
        public int heurejFin = 0;
        public int Duree = 0;
        public string Alias = "";
        public int condJ = 0;
        public string condJP = "";
        public string dateDebutS = "";
        public string dateFinS = "";
        public int resx = 0;
        public int resy = 0;
        public int numBDD = 0;
        public string myName = "";
        /// <summary>
        /// Parameterless constructor needed for XmlSerializer to create the record before assigning
        /// fields.
        /// </summary>
        public XMLDesignParam() {

        }
    }
    /// <summary>
    /// Plain field record without an XmlRoot attribute, so when serialized as a root its element
    /// takes the class name. Its public fields become child elements in declaration order, and
    /// absent ones default to 0 or the empty string.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class XMLDesignObjetG {
        public int dx = 0;
        public int dy = 0;
        public int tx = 0;
        public int ty = 0;
        public int ordre = 0;
        public int layer = 0;
        public int TD = 0;
        public int TF = 0;
        public string effetAppName = "";
        public string effetAppParam = "";
        public int effetAppSpeed = 0;
        public string effetDispName = "";
        public string effetDispParam = "";
        public int effetDispSpeed = 0;
        public string effetMoveAppName = "";
        public string effetMoveAppParam = "";
        public int effetMoveAppSpeed = 0;
        public string effetMoveDispName = "";
        public string effetMoveDispParam = "";
        public int effetMoveDispSpeed = 0;
        public int paramsupp = 0;
        public int taillex = 0;
        public int tailley = 0;
        public int layerMode = 0;
        public int rotx = 0;
        public int roty = 0;
        public int rotz = 0;
        public int rotMode = 0;
        public int rotMode1 = 0;
        /// <summary>
        /// Parameterless constructor needed for XmlSerializer to create each record before
        /// assigning fields.
        /// </summary>
        public XMLDesignObjetG() {

        }
    }
}

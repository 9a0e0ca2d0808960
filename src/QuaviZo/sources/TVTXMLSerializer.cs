/*
 * Holds the data classes that the program turns to and from XML with XmlSerializer: change records
 * with chosen element names, media and screen layouts, thumbnail rows, settings sets and booking
 * error records. Four classes, TELREVEXPublishParams, teamsParameters, legalParameters and
 * legalParametersOptions, carry the same file helpers. write calls the static SerializeObject,
 * which builds indented UTF-8 XML in memory and only then writes it to the named file. load and
 * loadFromString decode text into a new instance that the caller must take from the return value.
 * Save failures are logged and rethrown, load failures are logged and swallowed, and the static
 * helpers keep no state, so calls need no order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Linq;


//-------------------------- TELREVEX XMLChanges Structure Serializer ---------------------------
namespace QuaviZo.sources
{
    /// <summary>
    /// One change record written as a flat run of string elements whose names vary from item to
    /// item. Through XmlChoiceIdentifier, XmlSerializer pairs Items[i] with ItemsElementName[i], so
    /// both arrays must have the same length and order before writing. For example, Items
    /// {"10","0.5"} with the ItemsChoiceType values for dx and opacity writes
    /// &lt;dx&gt;10&lt;/dx&gt;&lt;opacity&gt;0.5&lt;/opacity&gt;. Reading fills both arrays in
    /// document order, and every value, numeric or not, stays a string for callers to parse.
    /// </summary>
    [Serializable]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlType(AnonymousType = true)]
    public class TVTXMLXMLChange
    {

        /// <summary>
        /// Element values in document order; an index here lines up with the same index in
        /// itemsElementNameField.
        /// </summary>
        private string[] itemsField;

        /// <summary>
        /// Tells, for each Items entry, which of the listed elements it was read from or is written
        /// as.
        /// </summary>
        private ItemsChoiceType[] itemsElementNameField;

        /// <summary>
        /// Each XmlElement maps one allowed element name to a string entry, and an element whose
        /// name is not listed is skipped by the serializer rather than stored. Names may repeat in
        /// the array, so one record can hold, for example, two tx entries.
        /// </summary>
        [XmlElement("addMediaObjectbase64", typeof(string))]
        [XmlElement("back", typeof(string))]
        [XmlElement("dx", typeof(string))]
        [XmlElement("dy", typeof(string))]
        [XmlElement("fontFamilyType", typeof(string))]
        [XmlElement("isDeleted", typeof(string))]
        [XmlElement("isback", typeof(string))]
        [XmlElement("isdx", typeof(string))]
        [XmlElement("isdy", typeof(string))]
        [XmlElement("isfontFamilyType", typeof(string))]
        [XmlElement("isisDeleted", typeof(string))]
        [XmlElement("ismediaUrl", typeof(string))]
        [XmlElement("isopacity", typeof(string))]
        [XmlElement("istx", typeof(string))]
        [XmlElement("isty", typeof(string))]
        [XmlElement("istype", typeof(string))]
        [XmlElement("iszIndex", typeof(string))]
        [XmlElement("opacity", typeof(string))]
        [XmlElement("rtfData", typeof(string))]
        [XmlElement("rtfData1", typeof(string))]
        [XmlElement("tx", typeof(string))]
        [XmlElement("ty", typeof(string))]
        [XmlElement("type", typeof(string))]
        [XmlElement("uniqueID", typeof(string))]
        [XmlElement("zIndex", typeof(string))]
        [XmlChoiceIdentifier("ItemsElementName")]
        public string[] Items
        {
            get
            {
                return this.itemsField;
            }
            set
            {
                this.itemsField = value;
            }
        }

        /// <summary>
        /// XmlIgnore keeps this array from being written as an element of its own; it only tells
        /// the serializer which name each Items entry uses. It must therefore be set whenever Items
        /// is set, or the serializer cannot pick the element names.
        /// </summary>
        [XmlElement("ItemsElementName")]
        [XmlIgnore()]
        public ItemsChoiceType[] ItemsElementName
        {
            get
            {
                return this.itemsElementNameField;
            }
            set
            {
                this.itemsElementNameField = value;
            }
        }
    }

    //-------------------------- TELREVEX Additional Medias Structure Serializer ---------------------------
    [Serializable]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class TELREVEXAdditionalMedias
    {

        /// <summary>
        /// Every value is kept as text, coordinates and ratios included, so element content
        /// round-trips unchanged and callers do any number parsing. Each public property becomes an
        /// element of the same name under a root element named TELREVEXAdditionalMedias with no
        /// namespace.
        /// </summary>
        private string dxField;

        private string dyField;

        private string txField;

        private string tyField;

        private string typeField;
        
        private string uniqueIDField;

        private string mediaURLField;

        private string imageratioField;

        private string opacityField;
        /// <summary>
        /// These fields serialize like the rest: an element absent from the XML leaves its property
        /// null.
        /// </summary>
        private string canvaIdField;
        private string mediaIdField;
        private string isFormTypeField;

        public string dx
        {
            get
            {
                return this.dxField;
            }
            set
            {
                this.dxField = value;
            }
        }

        public string dy
        {
            get
            {
                return this.dyField;
            }
            set
            {
                this.dyField = value;
            }
        }

        public string tx
        {
            get
            {
                return this.txField;
            }
            set
            {
                this.txField = value;
            }
        }

        public string ty
        {
            get
            {
                return this.tyField;
            }
            set
            {
                this.tyField = value;
            }
        }

        public string type
        {
            get
            {
                return this.typeField;
            }
            set
            {
                this.typeField = value;
            }
        }

        public string uniqueID
        {
            get
            {
                return this.uniqueIDField;
            }
            set
            {
                this.uniqueIDField = value;
            }
        }

        public string mediaURL
        {
            get
            {
                return this.mediaURLField;
            }
            set
            {
                this.mediaURLField = value;
            }
        }

        public string imageratio
        {
            get
            {
                return this.imageratioField;
            }
            set
            {
                this.imageratioField = value;
            }
        }

        public string opacity
        {
            get
            {
                return this.opacityField;
            }
            set
            {
                this.opacityField = value;
            }
        }
        public string canvaId
        {
            get
            {
                return this.canvaIdField;
            }
            set
            {
                this.canvaIdField = value;
            }
        }
        public string mediaId
        {
            get
            {
                return this.mediaIdField;
            }
            set
            {
                this.mediaIdField = value;
            }
        }
        public string isFormType
        {
            get
            {
                return this.isFormTypeField;
            }
            set
            {
                this.isFormTypeField = value;
            }
        }
    }

    //-------------------------- ePLV Structure Serializer ---------------------------
    [System.Reflection.Obfuscation(Exclude = true)]
    public class ePLVScreenFastModel
    {
        /// <summary>
        /// Plain property bag in which modelId is the only number; every other member is text and
        /// stays null when not set.
        /// </summary>
        public string previewDesign { get; set; }
        public string id { get; set; }
        public int modelId { get; set; }
        public string titre { get; set; }
        public string tvtdb { get; set; }
        public string mediaUrl { get; set; }
        public string empId { get; set; }
    }
    [System.Reflection.Obfuscation(Exclude = true)]
    public class ePLVScreenHead
    {
        /// <summary>
        /// Null until assigned, so code that walks the screens needs a null check when none were
        /// set.
        /// </summary>
        public ePLVScreen[] screen { get; set; }
        public int landscapeWidth { get; set; }
        public int landscapeHeight { get; set; }
        public int portraitWidth { get; set; }
        public string backgroundURL { get; set; }
        public int backgroundId { get; set; }
    }
    [System.Reflection.Obfuscation(Exclude = true)]
    public class ePLVScreen
    {
        /// <summary>
        /// Landscape and portrait boxes each hold four integers; both references stay null unless
        /// assigned.
        /// </summary>
        public Landscapesettings landscapeSettings { get; set; }
        public Portraitsettings portraitSettings { get; set; }
        public int id { get; set; }
        public string name { get; set; }
        public string screenType { get; set; }
        public int width { get; set; }
        public int height { get; set; }
        public string deviceName { get; set; }
        public int deviceId { get; set; }
        public int scheduleLevelId { get; set; }
        public int playlistId { get; set; }
        /// <summary>
        /// XmlIgnore leaves screenTypeI out of XmlSerializer output and input, so a screen read
        /// from XML has it at 0 until code sets it.
        /// </summary>
        [XmlIgnore]
        public int screenTypeI { get; set; }
    }
    [System.Reflection.Obfuscation(Exclude = true)]
    public class ePLVScreenHead2
    {
        /// <summary>
        /// Null until assigned, like the screen array in ePLVScreenHead.
        /// </summary>
        public ePLVScreen2[] screen { get; set; }
    }
    [System.Reflection.Obfuscation(Exclude = true)]
    public class ePLVScreen2Elt
    {
        /// <summary>
        /// One timed entry with four media slots; a slot that is never set keeps id 0 and a null
        /// url.
        /// </summary>
        public int mediaId { get; set; }
        public int mediaId2 { get; set; }
        public int mediaId3 { get; set; }
        public int mediaId4 { get; set; }
        public string mediaUrl { get; set; }
        public string mediaUrl2 { get; set; }
        public string mediaUrl3 { get; set; }
        public string mediaUrl4 { get; set; }
        public int duration { get; set; }
    }
    [System.Reflection.Obfuscation(Exclude = true)]
    public class ePLVScreen2
    {
        public int id { get; set; }
        /// <summary>
        /// A public field with an initializer, so every new screen starts with an empty list rather
        /// than null, and XmlSerializer adds entries it reads to this list.
        /// </summary>
        public List<ePLVScreen2Elt> elts = new List<ePLVScreen2Elt>();
    }
    public class mdbForPied
    {
        /// <summary>
        /// masterDb and piedDb start null and the names start as "", so code that uses them must
        /// assign them first.
        /// </summary>
        public myXML masterDb = null;
        public string masterDbName = "";
        public myXML piedDb = null;
        public string piedDbName = "";
        public int piedDbId = 0;
        public int mediaId = 0;
        public int mediaUrl = 0;
    }

    [System.Reflection.Obfuscation(Exclude = true)]
    public class Landscapesettings
    {
        /// <summary>
        /// Four integers defaulting to 0. Portraitsettings has the same shape but is a separate
        /// type, so values move between the two member by member.
        /// </summary>
        public int dx { get; set; }
        public int dy { get; set; }
        public int tx { get; set; }
        public int ty { get; set; }
    }
    [System.Reflection.Obfuscation(Exclude = true)]
    public class Portraitsettings
    {
        public int dx { get; set; }
        public int dy { get; set; }
        public int tx { get; set; }
        public int ty { get; set; }
    }

    //-------------------------- Reglette Structure Serializer ---------------------------
    [System.Reflection.Obfuscation(Exclude = true)]
    public class RegletteHead
    {
        /// <summary>
        /// The ints default to 0 and the reference members (positions, names, urls, deviceId,
        /// reglettes) stay null unless set.
        /// </summary>
        public int screenType { get; set; }
        public int screenWidth { get; set; }
        public int screenHeight { get; set; }
        public int rowNumber { get; set; }
        public int numberByRow { get; set; }
        public int maxThumbnailPerReglette { get; set; }
        public int selectedMediaLevel { get; set; }
        public string[] positions { get; set; }
        public string scheduleLevelName { get; set; }
        public int scheduleLevelID { get; set; }
        public string backgroundMediaUrl { get; set; }
        public int backgroundMediaId { get; set; }
        public string deviceName { get; set; }
        /// <summary>
        /// Here deviceId is a string, unlike the int deviceId in ePLVScreen, so copying one into
        /// the other needs a conversion.
        /// </summary>
        public string deviceId { get; set; }
        public Reglette[] reglettes { get; set; }
    }
    [System.Reflection.Obfuscation(Exclude = true)]
    public class Reglette
    {
        public string type { get; set; }
        public int id { get; set; }
        public RegletteThumb[] thumb { get; set; }
        /// <summary>
        /// With XmlIgnore and a field initializer, rowPos is never written or read as XML and
        /// starts at 0 on every instance, including the ones the serializer creates.
        /// </summary>
        [XmlIgnore]
        public int rowPos = 0;
    }
    [System.Reflection.Obfuscation(Exclude = true)]
    public class RegletteThumb
    {
        /// <summary>
        /// pos, thumbId and id are separate integers; nothing here ties pos to an index in the
        /// thumb array.
        /// </summary>
        public int pos { get; set; }
        public int thumbId { get; set; }
        public string name { get; set; }
        public int id { get; set; }
    }

    /// <summary>
    /// XmlRoot fixes the root element name, so saved files use it whatever the class is called.
    /// </summary>
    [XmlRoot("TELREVEXPublishParams")]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class TELREVEXPublishParams
    {
        /// <summary>
        /// A public field with an initializer: a new instance starts with an empty list, and
        /// XmlSerializer fills that same list when reading.
        /// </summary>
        public List<TELREVEXPublishElt> Elts = new List<TELREVEXPublishElt>();

        /// <summary>
        /// A plain UTF8Encoding does not throw on bad input, so an invalid byte sequence becomes a
        /// U+FFFD character instead of failing.
        /// </summary>
        public static string UTF8ByteArrayToString(byte[] characters)
        {

            UTF8Encoding encoding = new UTF8Encoding();
            string constructedString = encoding.GetString(characters);
            return (constructedString);
        }
        /// <summary>
        /// Encodes the whole string as UTF-8; a null argument makes GetBytes throw
        /// ArgumentNullException, which the load methods catch.
        /// </summary>
        public static byte[] StringToUTF8ByteArray(string pXmlString)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            byte[] byteArray = encoding.GetBytes(pXmlString);
            return byteArray;
        }

        /// <summary>
        /// Works for any object, not just this class, because the XmlSerializer is built from
        /// pObject's runtime type on each call. A null pObject throws at GetType, and that
        /// exception is logged and rethrown.
        /// </summary>
        public static void SerializeObject(object pObject, string filename)
        {
            try
            {
                string XmlizedString = null;
                MemoryStream memoryStream = new MemoryStream();
                XmlSerializer xs = new XmlSerializer(pObject.GetType());
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
                xmlTextWriter.Formatting = System.Xml.Formatting.Indented;
                // The XML is finished in memory before the file is opened, so a serialization
                // error leaves an existing file at filename untouched.
                xs.Serialize(xmlTextWriter, pObject);
                // BaseStream is the same MemoryStream handed to the writer above; it is read back
                // here to take its bytes.
                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
                XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());

                // File.CreateText creates or overwrites the file and writes UTF-8 text, which
                // agrees with the utf-8 named in the XML declaration the writer produced.
                StreamWriter wr = File.CreateText(filename);
                wr.Write(XmlizedString);
                wr.Close();
                wr.Dispose();
            }
            catch (Exception e)
            {
                // Any failure, such as a missing folder or a member the serializer rejects, ends
                // here. It is written to the console and then passed on to the caller.
                System.Console.WriteLine("error:" + e.Message.ToString());
                throw;
            }
        }

        /// <summary>
        /// Returns a new object instead of filling this one, so callers must use the result. A
        /// missing or unreadable file returns null. A file that can be read but not deserialized
        /// returns the blank instance from b = new, because that exception comes after the
        /// assignment.
        /// </summary>
        public TELREVEXPublishParams load(string fname)
        {
            TELREVEXPublishParams b = null;

            try
            {
                // StreamReader honours a byte order mark and otherwise reads UTF-8; the text is
                // then turned back into UTF-8 bytes for the deserializer.
                System.IO.StreamReader a = new StreamReader(fname);
                string s = a.ReadToEnd();
                a.Close();
                a.Dispose();
                b = new TELREVEXPublishParams();

                // The serializer is built from this.GetType(), so calling load on an instance of a
                // derived class reads that derived type.
                XmlSerializer deserializer = new XmlSerializer(this.GetType());
                MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(s));
                b = (TELREVEXPublishParams)deserializer.Deserialize(memoryStream);
            }
            catch (Exception e)
            {
                System.Console.WriteLine("error: " + e.Message.ToString());
            }
            return (b);
        }
        /// <summary>
        /// Decodes the same way as load but without the file step. Because b holds a blank instance
        /// first, any failure, a null s included, returns that blank instance and never null.
        /// </summary>
        public TELREVEXPublishParams loadFromString(string s)
        {
            TELREVEXPublishParams b = null;

            try
            {
                b = new TELREVEXPublishParams();
                XmlSerializer deserializer = new XmlSerializer(this.GetType());
                MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(s));
                b = (TELREVEXPublishParams)deserializer.Deserialize(memoryStream);
            }
            catch (Exception e)
            {
                System.Console.WriteLine("error: " + e.Message.ToString());
            }
            return (b);
        }

        /// <summary>
        /// SerializeObject logs its errors to the console and passes them on, so a failed save
        /// reaches the caller of this method.
        /// </summary>
        public void write(string fname)
        {
            // Both this catch and the one in SerializeObject log, so one failed save prints two
            // error lines before the exception leaves write.
            try
            {
                TELREVEXPublishParams.SerializeObject(this, fname);
            }
            catch (Exception e)
            {
                System.Console.WriteLine("error: " + e.Message.ToString());
                throw;
            }
        }
    }

    [System.Reflection.Obfuscation(Exclude = true)]
    public class teamsParameters
    {
        /// <summary>
        /// Public int fields, each written as an element and left at 0 when missing from the XML.
        /// </summary>
        public int roomId = 0;
        public int mediaItemId = 0;
        public int resolutionDiffuseurDx = 0;
        public int resolutionDiffuseurDy = 0;
        public int resolutionDiffuseurTx = 0;
        public int resolutionDiffuseurTy = 0;
        /// <summary>
        /// The same conversion helpers as in TELREVEXPublishParams. Each of the four settings
        /// classes keeps its own copy, so a change to one copy must be made in the others.
        /// </summary>
        public static string UTF8ByteArrayToString(byte[] characters)
        {

            UTF8Encoding encoding = new UTF8Encoding();
            string constructedString = encoding.GetString(characters);
            return (constructedString);
        }
        public static byte[] StringToUTF8ByteArray(string pXmlString)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            byte[] byteArray = encoding.GetBytes(pXmlString);
            return byteArray;
        }

        /// <summary>
        /// Builds all of the XML in memory before opening filename, so a failure in Serialize never
        /// truncates an existing file.
        /// </summary>
        public static void SerializeObject(object pObject, string filename)
        {
            try
            {
                string XmlizedString = null;
                MemoryStream memoryStream = new MemoryStream();
                XmlSerializer xs = new XmlSerializer(pObject.GetType());
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
                xmlTextWriter.Formatting = System.Xml.Formatting.Indented;
                xs.Serialize(xmlTextWriter, pObject);
                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
                XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());

                StreamWriter wr = File.CreateText(filename);
                wr.Write(XmlizedString);
                wr.Close();
                wr.Dispose();
            }
            catch (Exception e)
            {
                // Failures are written to the console and then passed on to the caller.
                System.Console.WriteLine("error:" + e.Message.ToString());
                throw;
            }
        }

        /// <summary>
        /// Returns null when the file cannot be opened or read. Content that is not valid XML for
        /// this class returns a fresh teamsParameters with all six ints at 0.
        /// </summary>
        public teamsParameters load(string fname)
        {
            teamsParameters b = null;

            try
            {
                System.IO.StreamReader a = new StreamReader(fname);
                string s = a.ReadToEnd();
                a.Close();
                a.Dispose();
                b = new teamsParameters();

                XmlSerializer deserializer = new XmlSerializer(this.GetType());
                MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(s));
                b = (teamsParameters)deserializer.Deserialize(memoryStream);
            }
            catch (Exception e)
            {
                System.Console.WriteLine("error: " + e.Message.ToString());
            }
            return (b);
        }
        /// <summary>
        /// For example, an empty string makes Deserialize throw, and the method returns the
        /// instance created just before, with every field at 0.
        /// </summary>
        public teamsParameters loadFromString(string s)
        {
            teamsParameters b = null;

            try
            {
                b = new teamsParameters();
                XmlSerializer deserializer = new XmlSerializer(this.GetType());
                MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(s));
                b = (teamsParameters)deserializer.Deserialize(memoryStream);
            }
            catch (Exception e)
            {
                System.Console.WriteLine("error: " + e.Message.ToString());
            }
            return (b);
        }

        public void write(string fname)
        {
            // This catch logs again after SerializeObject has logged, then rethrows the same
            // exception to the caller.
            try
            {
                teamsParameters.SerializeObject(this, fname);
            }
            catch (Exception e)
            {
                System.Console.WriteLine("error: " + e.Message.ToString());
                throw;
            }
        }
    }


    /// <summary>
    /// Settings record that takes its defaults from the constructor rather than from field
    /// initializers.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class legalParameters
    {
        /// <summary>
        /// Each auto-property is serialized as an element of the same name; the constructor below
        /// gives every one a starting value.
        /// </summary>
        public int id { get; set; }
        public string name { get; set; }
        public int mode { get; set; }
        public int type { get; set; }
        public int scheduleLevelId { get; set; }
        public string scheduleLevelName { get; set; }
        public int playlistId { get; set; }
        public string playlistName { get; set; }
        public string message { get; set; }
        public int pictoLevelId { get; set; }
        public string pictoLevelName { get; set; }
        public string logo { get; set; }
        public int logoId { get; set; }
        public string picture { get; set; }
        public int pictureId { get; set; }
        public string mainPicture { get; set; }
        public int mainPictureId { get; set; }
        public string villePourMeteo { get; set; }
        public string villePourAffichage { get; set; }
        public string siteInternet { get; set; }
        public string email { get; set; }
        public int headDirectoryThumbnailW { get; set; }
        public int headDirectoryThumbnailH { get; set; }
        public int directoryThumbnailW { get; set; }
        public int directoryThumbnailH { get; set; }
        public string headDirectoryBackgroundColor { get; set; }
        public string headDirectoryFontColor { get; set; }
        public string directoryBackgroundColor { get; set; }
        public string thumbnailBackgroundColor { get; set; }
        public string villePourAndroid { get; set; }
        public string param1 { get; set; }
        public string param2 { get; set; }
        public string param3 { get; set; }
        public int param1Id { get; set; }
        public int param2Id { get; set; }
        public int param3Id { get; set; }
        public string mainTitle { get; set; }
        public string mainBackground { get; set; }
        public int mainBackgroundId { get; set; }

        /// <summary>
        /// XmlSerializer calls this constructor before reading, so any element missing from a file
        /// keeps the value set here: "" for strings and 0 for numbers, never null. Because no
        /// string starts out null, a fresh instance writes every member as an element, empty
        /// strings included.
        /// </summary>
        public legalParameters()
        {
            this.id = 0;
            this.name = "";
            this.mode = 0;
            this.type = 0;
            this.message = "";
            this.scheduleLevelId = 0;
            this.playlistId = 0;
            this.playlistName = "";
            this.scheduleLevelName = "";
            this.pictoLevelName = "";
            this.pictoLevelId = 0;
            this.logo = "";
            this.logoId = 0;
            this.picture = "";
            this.pictureId = 0;
            this.mainPicture = "";
            this.mainPictureId = 0;
            this.villePourMeteo = "";
            this.villePourAffichage = "";
            this.siteInternet = "";
            this.email = "";
            this.headDirectoryThumbnailW = 0;
            this.headDirectoryThumbnailH = 0;
            this.directoryThumbnailW = 0;
            this.directoryThumbnailH = 0;
            this.headDirectoryBackgroundColor = "";
            this.headDirectoryFontColor = "";
            this.directoryBackgroundColor = "";
            this.thumbnailBackgroundColor = "";
            this.villePourAndroid = "";
            this.param1 = "";
            this.param2 = "";
            this.param3 = "";
            this.param1Id = 0;
            this.param2Id = 0;
            this.param3Id = 0;
            this.mainBackground = "";
            this.mainBackgroundId = 0;
            this.mainTitle = "";
        }

        public static string UTF8ByteArrayToString(byte[] characters)
        {

            UTF8Encoding encoding = new UTF8Encoding();
            string constructedString = encoding.GetString(characters);
            return (constructedString);
        }
        public static byte[] StringToUTF8ByteArray(string pXmlString)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            byte[] byteArray = encoding.GetBytes(pXmlString);
            return byteArray;
        }

        public static void SerializeObject(object pObject, string filename)
        {
            try
            {
                string XmlizedString = null;
                MemoryStream memoryStream = new MemoryStream();
                XmlSerializer xs = new XmlSerializer(pObject.GetType());
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
                xmlTextWriter.Formatting = System.Xml.Formatting.Indented;
                xs.Serialize(xmlTextWriter, pObject);
                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
                // The bytes come from the memory stream only after Serialize has returned, so the
                // string holds the complete document.
                XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());

                StreamWriter wr = File.CreateText(filename);
                wr.Write(XmlizedString);
                wr.Close();
                wr.Dispose();
            }
            catch (Exception e)
            {
                // Only the message is printed; the stack trace stays with the rethrown exception.
                System.Console.WriteLine("error:" + e.Message.ToString());
                throw;
            }
        }

        /// <summary>
        /// A parse failure yields a fresh legalParameters holding the constructor defaults, which
        /// the caller cannot tell apart from a file that holds only defaults. Only a read failure
        /// gives null.
        /// </summary>
        public legalParameters load(string fname)
        {
            legalParameters b = null;

            try
            {
                System.IO.StreamReader a = new StreamReader(fname);
                string s = a.ReadToEnd();
                a.Close();
                a.Dispose();
                b = new legalParameters();

                XmlSerializer deserializer = new XmlSerializer(this.GetType());
                MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(s));
                b = (legalParameters)deserializer.Deserialize(memoryStream);
            }
            catch (Exception e)
            {
                System.Console.WriteLine("error: " + e.Message.ToString());
            }
            return (b);
        }
        /// <summary>
        /// A null or malformed s returns the default-filled instance built first, not null.
        /// </summary>
        public legalParameters loadFromString(string s)
        {
            legalParameters b = null;

            try
            {
                b = new legalParameters();
                XmlSerializer deserializer = new XmlSerializer(this.GetType());
                MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(s));
                b = (legalParameters)deserializer.Deserialize(memoryStream);
            }
            catch (Exception e)
            {
                System.Console.WriteLine("error: " + e.Message.ToString());
            }
            return (b);
        }

        /// <summary>
        /// SerializeObject logs its errors to the console and passes them on, so a failed save
        /// reaches the caller of this method.
        /// </summary>
        public void write(string fname)
        {
            try
            {
                // Writes the whole object to fname, including every default "" string as an empty
                // element.
                legalParameters.SerializeObject(this, fname);
            }
            catch (Exception e)
            {
                System.Console.WriteLine("error: " + e.Message.ToString());
                throw;
            }

        }
    }
    /// <summary>
    /// Option entry whose field initializers give the same "" and 0 defaults as the legalParameters
    /// constructor, so omitted elements read back as empty values.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class legalParametersOption
    {
        public string name = "";
        public int scheduleLevelForCopy = 0;
        public int mediaLevelForCopy = 0;
        public int typel = 0;
        public string defaultPictoDirectory = "";
        public string defaultLogo = "";
        public string defaultImage = "";
        public string defaultMainImage = "";
        public int headDirectoryThumbnailW = 0;
        public int headDirectoryThumbnailH = 0;
        public int directoryThumbnailW = 0;
        public int directoryThumbnailH = 0;
        public string defaultHeadDirectoryBackgroundColor = "";
        public string defaultHeadDirectoryFontColor = "";
        public string defaultDirectoryBackgroundColor = "";
        public string defaultThumbnailBackgroundColor = "";
    }
    [System.Reflection.Obfuscation(Exclude = true)]
    public class legalParametersConfig
    {
        /// <summary>
        /// Each config has a name, a password string and its own option list. All three are written
        /// as elements, and the list starts empty rather than null.
        /// </summary>
        public string name = "";
        public string password = "";
        public List<legalParametersOption> options = new List<legalParametersOption>();
    }
    [System.Reflection.Obfuscation(Exclude = true)]
    public class legalParametersOptions
    {
        /// <summary>
        /// Root of a three-level tree, configs holding options, that SerializeObject writes as one
        /// nested document.
        /// </summary>
        public List<legalParametersConfig> configs = new List<legalParametersConfig>();

        public static string UTF8ByteArrayToString(byte[] characters)
        {

            UTF8Encoding encoding = new UTF8Encoding();
            string constructedString = encoding.GetString(characters);
            return (constructedString);
        }
        public static byte[] StringToUTF8ByteArray(string pXmlString)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            byte[] byteArray = encoding.GetBytes(pXmlString);
            return byteArray;
        }

        public static void SerializeObject(object pObject, string filename)
        {
            try
            {
                string XmlizedString = null;
                MemoryStream memoryStream = new MemoryStream();
                XmlSerializer xs = new XmlSerializer(pObject.GetType());
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
                xmlTextWriter.Formatting = System.Xml.Formatting.Indented;
                xs.Serialize(xmlTextWriter, pObject);
                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
                XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());

                StreamWriter wr = File.CreateText(filename);
                wr.Write(XmlizedString);
                wr.Close();
                wr.Dispose();
            }
            catch (Exception e)
            {
                System.Console.WriteLine("error:" + e.Message.ToString());
                throw;
            }
        }

        /// <summary>
        /// On success the returned object holds the whole tree. A parse failure returns an instance
        /// with an empty configs list, and a read failure returns null.
        /// </summary>
        public legalParametersOptions load(string fname)
        {
            legalParametersOptions b = null;

            try
            {
                System.IO.StreamReader a = new StreamReader(fname);
                string s = a.ReadToEnd();
                a.Close();
                a.Dispose();
                b = new legalParametersOptions();

                XmlSerializer deserializer = new XmlSerializer(this.GetType());
                MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(s));
                b = (legalParametersOptions)deserializer.Deserialize(memoryStream);
            }
            catch (Exception e)
            {
                System.Console.WriteLine("error: " + e.Message.ToString());
            }
            return (b);
        }
        /// <summary>
        /// For a string that will not deserialize, returns the instance created first, whose
        /// configs list is empty.
        /// </summary>
        public legalParametersOptions loadFromString(string s)
        {
            legalParametersOptions b = null;

            try
            {
                b = new legalParametersOptions();
                XmlSerializer deserializer = new XmlSerializer(this.GetType());
                MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(s));
                b = (legalParametersOptions)deserializer.Deserialize(memoryStream);
            }
            catch (Exception e)
            {
                System.Console.WriteLine("error: " + e.Message.ToString());
            }
            return (b);
        }

        /// <summary>
        /// Failures are logged here after SerializeObject has logged them, then rethrown.
        /// </summary>
        public void write(string fname)
        {
            try
            {
                legalParametersOptions.SerializeObject(this, fname);
            }
            catch (Exception e)
            {
                System.Console.WriteLine("error: " + e.Message.ToString());
                throw;
            }
        }
    }
    /// <summary>
    /// Error record that can notify data bindings through PropertyChanged. Its data sits in public
    /// fields, and assigning them does not raise the event by itself.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class TELREVEXBookingErrorElt : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when a handler is attached; the null check keeps a record
        /// with no listeners from throwing.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// dt has no initializer, so it is DateTime.MinValue until set, while the other fields
        /// start at 0 or "".
        /// </summary>
        public DateTime dt;
        public int idRoom = 0;
        public int idBat = 0;
        public int idBElt = 0;
        public string error = "";
        public int type = 0;
        public string name = "";
        public string BEltName = "";
        public string BatName = "";
    }
    /// <summary>
    /// Holds the same fields as TELREVEXBookingErrorElt except type, BEltName and BatName, and has
    /// no change notification.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class TELREVEXBookingAllErrorsElt
    {
        public DateTime dt;
        public int idRoom = 0;
        public int idBat = 0;
        public int idBElt = 0;
        public string error = "";
        public string name = "";
    }
    [System.Reflection.Obfuscation(Exclude = true)]
    public class TELREVEXBookingAllErrorsForRoom
    {
        /// <summary>
        /// idRoom and name have no initializers, so they start at 0 and null, while Elts starts as
        /// an empty list. Nothing here checks that each entry's idRoom matches this one.
        /// </summary>
        public int idRoom;
        public string name;
        public List<TELREVEXBookingAllErrorsElt> Elts = new List<TELREVEXBookingAllErrorsElt>();
    }
}

/*
 * Holds encoding and publishing options, mostly boolean switches plus strings for a directory,
 * preset names, a temporary folder and a file extension, and stores them as indented UTF-8 XML.
 * write passes the instance to SerializeObject, which serializes and writes inside one try, and
 * load deserializes a file into a new instance. Errors are printed to the console and not
 * rethrown, and load returns null for them.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Data;
using System.IO;
using System.Text;

namespace QuaviZo.sources
{
    /// <summary>
    /// The class has no XmlRoot, so the XML root element is the class name, encodeToLowResParams.
    /// </summary>
    public class encodeToLowResParams
    {
        /// <summary>
        /// XmlSerializer runs these initializers before it fills in elements, so any option missing
        /// from a loaded file takes the value written here.
        /// </summary>
        public bool mustUseExpressionEncoder = false;
        public bool mustUseVLC = false;
        public bool mustUseVLCForPublishWEB = false;
        public bool mustConvertPPTtoHTML5 = false;
        public string powerPointDir = "C:\\Program Files\\Microsoft Office 15\\root\\office15";
        public bool serviceMode = false;
        public bool mustGenerateIISSmoothStreamingFiles = false;
        public string presetName = "VC-1 Windows Mobile";
        public string presetIISSmoothStreamingName = "Diffusion en continu lisse IIS H.264 - CBR 720p";
        public bool presetsList = false;
        public bool thumbNailByWindows = true;
        /// <summary>
        /// Empty by default; nothing in this class fills it in.
        /// </summary>
        public string tempDir = "";
        public string nomExtensionVign = ".wmv";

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

        public static void SerializeObject(Object pObject, string filename)
        {
            try
            {
                String XmlizedString = null;
                MemoryStream memoryStream = new MemoryStream();
                XmlSerializer xs = new XmlSerializer(pObject.GetType());
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
                xmlTextWriter.Formatting = Formatting.Indented;
                xs.Serialize(xmlTextWriter, pObject);
                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
                XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());
                StreamWriter SW;
                // File.CreateText truncates an existing file, but only after serialization has
                // already succeeded in memory.
                SW = File.CreateText(filename);
                SW.Write(XmlizedString);
                SW.Close();
            }
            catch (Exception e)
            {
                Console.WriteLine("error:" + e.Message.ToString());
            }
        }

        /// <summary>
        /// Returns a new object or null; the instance it is called on is left as it was.
        /// </summary>
        public encodeToLowResParams load(string fname)
        {
            encodeToLowResParams test = null;
            try
            {

                StreamReader reader = new StreamReader(fname);
                string X = reader.ReadToEnd();
                reader.Close();

                test = new encodeToLowResParams();

                XmlSerializer ser = new XmlSerializer(this.GetType());

                MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(X));
                test = (encodeToLowResParams)ser.Deserialize(memoryStream);

            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message.ToString());
                test = null;
            }
            return test;
        }

        /// <summary>
        /// SerializeObject swallows its errors, so this method returns normally even when nothing
        /// was written.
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
    }
}

/*
 * Holds application settings that round-trip through XML. The parameterless constructor sets every
 * string to empty and modeDebug to false, so elements missing from a loaded XML file keep those
 * defaults instead of becoming null. load reads a file into a new instance and reports failure
 * through the error field and a null result; loadFromString does the same from text but records no
 * message. write and saveMyXMLToString serialize the current instance as indented UTF-8 XML to a
 * file or to a string.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace QuaviZo.sources
{
    public class configuration
    {
        public string corsOrigin { get; set; }
        public string mediasDir { get; set; }

        public string uploadMedias { get; set; }
        public string mediasURL { get; set; }
        public string tvslideDir { get; set; }
        public string tvtslideURL { get; set; }
        public string TVToolsDir { get; set; }
        public string applicationDir { get; set; }
        public bool modeDebug { get; set; }

        public string issuer { get; set; }
        public string audience { get; set; }
        public string secretKey { get; set; }
        public string pfxName { get; set; }

        public string office365ClientId { get; set; }
        public string office365Tenant { get; set; }
        public string office365Authority { get; set; }
        public string office365RedirectUri { get; set; }

        /// <summary>
        /// The service account with which getFacebookDatas signs in on the installation that
        /// fetches the social feeds.
        /// </summary>
        public string serviceUser { get; set; }
        public string servicePassword { get; set; }

        /// <summary>
        /// XmlIgnore keeps the last load failure message out of the XML, so it is neither saved nor
        /// read back.
        /// </summary>
        [XmlIgnore]
        public string error = "";

        public configuration()
        {
            corsOrigin = "";
            mediasDir = "";
            uploadMedias = "";
            mediasURL = "";
            tvslideDir = "";
            tvtslideURL = "";
            TVToolsDir = "";
            applicationDir = "";
            modeDebug = false;
            issuer = "";
            audience = "";
            secretKey = "";
            pfxName = "";
            office365ClientId = "";
            office365Tenant = "";
            office365Authority = "";
            office365RedirectUri = "";
            serviceUser = "";
            servicePassword = "";

        }
        public static string UTF8ByteArrayToString(byte[] characters)
        {

            UTF8Encoding encoding = new UTF8Encoding();
            string constructedString = encoding.GetString(characters, 0, characters.Length);
            return (constructedString);
        }

        /// <summary>
        /// Both load methods use this to turn the XML text back into bytes for the serializer's
        /// stream.
        /// </summary>
        public static byte[] StringToUTF8ByteArray(string pXmlString)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            byte[] byteArray = encoding.GetBytes(pXmlString);
            return byteArray;
        }

        /// <summary>
        /// Builds the serializer from the runtime type of this instance. On any exception it prints
        /// the message to the console and returns an empty string rather than throwing.
        /// </summary>
        public string saveMyXMLToString()
        {
            string s = "";

            try
            {
                MemoryStream memoryStream1 = new MemoryStream();
                XmlSerializer xs = new XmlSerializer(this.GetType());
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream1, Encoding.UTF8);

                xmlTextWriter.Formatting = Formatting.Indented;

                xs.Serialize(xmlTextWriter, this);
                // BaseStream is the MemoryStream that was passed to the writer, and ToArray
                // returns every byte written to it, whatever the stream's current position.
                memoryStream1 = (MemoryStream)xmlTextWriter.BaseStream;

                s = UTF8ByteArrayToString(memoryStream1.ToArray());
            }
            catch (System.Exception e)
            {
                Console.WriteLine("error:" + e.Message.ToString());
            }
            return s;

        }

        /// <summary>
        /// Serializing and writing are caught separately: if serializing fails, nothing is written
        /// and any existing file is kept.
        /// </summary>
        public static void SerializeObject(object pObject, string filename)
        {
            // The method is static so it can serialize any object; write passes this
            // configuration.
            string s = "";

            try
            {
                MemoryStream memoryStream1 = new MemoryStream();
                XmlSerializer xs = new XmlSerializer(pObject.GetType());
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream1, Encoding.UTF8);

                xmlTextWriter.Formatting = Formatting.Indented;

                xs.Serialize(xmlTextWriter, pObject);
                memoryStream1 = (MemoryStream)xmlTextWriter.BaseStream;

                s = UTF8ByteArrayToString(memoryStream1.ToArray());
            }

            catch (System.Exception e)
            {
                Console.WriteLine("error:" + e.Message.ToString());
                return;
            }

            try
            {
                // File.CreateText creates the file or truncates an existing one before the whole
                // string is written.
                StreamWriter sw = File.CreateText(filename);
                sw.Write(s);
                sw.Close();
                sw.Dispose();
            }
            catch (System.Exception e)
            {

                Console.WriteLine("error:" + e.Message.ToString());
            }

        }

        /// <summary>
        /// Returns a new configuration or null on any failure. The message is built in a local and
        /// dropped, so, unlike load, this leaves error unchanged. The instance created first is
        /// only a placeholder that Deserialize replaces.
        /// </summary>
        public configuration loadFromString(string s)
        {
            configuration result = null;
            try
            {
                result = new configuration();
                // Because the serializer comes from this.GetType(), a subclass instance builds a
                // serializer for the subclass, and the cast to configuration still succeeds.
                XmlSerializer xs = new XmlSerializer(this.GetType());
                MemoryStream memoryStream1 = new MemoryStream(StringToUTF8ByteArray(s));
                result = (configuration)xs.Deserialize(memoryStream1);

            }
            catch (Exception e)
            {
                string report = "in EcranCommandParams load: " + e.Message.ToString();
                result = null;
            }
            return result;
        }
        /// <summary>
        /// Returns a fresh instance and leaves this one's settings untouched, so callers must check
        /// for null and read error. For example, for a missing file the result is null and error is
        /// the path followed by " doesn't exist!!".
        /// </summary>
        public configuration load(string path)
        {
            // Clearing error first means it describes only this call.
            error = "";
            configuration result = null;
            try
            {
                if (!File.Exists(path))
                {
                    error = path + " doesn't exist!!";
                }
                else
                {
                    // StreamReader detects a byte-order mark and otherwise reads UTF-8; the text
                    // is then re-encoded as UTF-8 for the serializer.
                    StreamReader s1 = new StreamReader(path);
                    string s = s1.ReadToEnd();
                    s1.Close();
                    s1.Dispose();
                    result = new configuration();

                    XmlSerializer xs = new XmlSerializer(this.GetType());
                    MemoryStream memoryStream1 = new MemoryStream(StringToUTF8ByteArray(s));

                    result = (configuration)xs.Deserialize(memoryStream1);
                }
            }
            catch (Exception e)
            {
                error = "in EcranCommandParams load: " + e.Message.ToString();
                result = null;
            }
            return result;
        }
        /// <summary>
        /// SerializeObject catches its own exceptions, so failures appear only on the console and
        /// the caller gets no signal. The message built in this catch is discarded.
        /// </summary>
        public void write(string fname)
        {
            try
            {
                SerializeObject(this, fname);
            }
            catch (Exception e)
            {
                string report = "error in EcranCommandParams write: " + e.Message.ToString();
            }
        }

    }
}

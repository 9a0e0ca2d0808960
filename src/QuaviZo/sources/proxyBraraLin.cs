/*
 * Proxy settings (address, port, user name and password) read from and written to an XML file with
 * XmlSerializer. load returns a new object built from the file, and save writes this object.
 * Neither method throws: failures are stored as text in error on the instance the method was
 * called on. error is never written to the file.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace QuaviZo.sources
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public class proxyBraraLin
    {

        public string proxyURL = "";
        public int proxyPort = 0;
        public string user = "";
        public string password = "";
        [System.Xml.Serialization.XmlIgnore]
        public string error = "";


        /// <summary>
        /// A missing file gives null with error left as it was, so a null result alone does not
        /// tell a missing file from a failed read.
        /// </summary>
        public proxyBraraLin load(string name)
        {
            proxyBraraLin temp = null;
            try
            {
                if (File.Exists(name))
                {
                    StreamReader SR;
                    SR = File.OpenText(name);
                    String S = SR.ReadToEnd();
                    SR.Close();
                    SR.Dispose();
                    XmlSerializer s = new XmlSerializer(typeof(proxyBraraLin));

                    MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(S));

                    temp = (proxyBraraLin)s.Deserialize(memoryStream);
                }
            }
            catch (Exception ex)
            {
                error = "fail to load error:" + ex.Message;
            }
            return temp;
        }

        /// <summary>
        /// save uses this decoder to turn the writer's UTF-8 bytes back into text before writing
        /// the file.
        /// </summary>
        public String UTF8ByteArrayToString(Byte[] characters)
        {
            UTF8Encoding encoding = new UTF8Encoding();

            String constructedString = encoding.GetString(characters, 0, characters.Length);
            return constructedString;
        }

        public Byte[] StringToUTF8ByteArray(String pXmlString)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            Byte[] byteArray = encoding.GetBytes(pXmlString);
            return byteArray;
        }

        /// <summary>
        /// The XML is built in memory before filename is opened, so a serialization failure leaves
        /// an existing file as it was. Parent folders are not created here, unlike
        /// TVTTemplateDef.save.
        /// </summary>
        public void save(string filename)
        {
            string S = "";
            try
            {
                MemoryStream memoryStream = new MemoryStream();

                XmlSerializer s = new XmlSerializer(typeof(proxyBraraLin));
                XmlTextWriter w = new XmlTextWriter(memoryStream, Encoding.UTF8);
                w.Formatting = System.Xml.Formatting.Indented;
                s.Serialize(w, this);
                memoryStream = (MemoryStream)w.BaseStream;
                S = UTF8ByteArrayToString(memoryStream.ToArray());

                StreamWriter SW;
                SW = File.CreateText(filename);
                SW.Write(S);
                SW.Close();
                SW.Dispose();
            }
            catch (Exception ex)
            {
                error = "fail to save error:" + ex.Message;
            }
        }
    }
}

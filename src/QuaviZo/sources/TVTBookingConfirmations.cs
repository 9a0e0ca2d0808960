/*
 * Defines small records for booking confirmations, schedule results, multi-device commands and
 * schedule parameters, plus a TVTBookingConfirmations list that saves itself as indented UTF-8 XML
 * under the root TVTBookingConfirmations. write calls SerializeObject, which serializes and writes
 * the file in one step. load reads a file and loadFromString takes XML text, and both deserialize
 * into a new object. Failures are printed to the console, and the load methods then return null.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.Data;
using System.IO;
using System.Text;
namespace QuaviZo.sources
{
    /// <summary>
    /// One confirmation entry: id starts empty and confirmed starts false, while dt keeps
    /// DateTime.MinValue until it is set.
    /// </summary>
    [System.Reflection.ObfuscationAttribute(Exclude = true)]
    public class TVTBookingConfirmation
    {
        public DateTime dt;
        public string id = "";
        public bool confirmed = false;
    }

    [System.Reflection.ObfuscationAttribute(Exclude = true)]
    public class masterDBtoScheduleResult
    {
        public string scheduleName = "";
        public int scheduleLevel = 0;
        /// <summary>
        /// deviceIds, deviceNames and deviceLevelIds are separate lists; nothing in this class ties
        /// their lengths or their order together.
        /// </summary>
        public List<int> deviceIds = new List<int>();
        public List<string> deviceNames = new List<string>();
        public List<int> deviceLevelIds = new List<int>();
    }

    [System.Reflection.ObfuscationAttribute(Exclude = true)]
    public class everyWhereMultiCommand
    {
        public string commande = "";
        public int type = 0;
        public List<int> deviceIds = new List<int>();
    }

    [System.Reflection.ObfuscationAttribute(Exclude = true)]
    public class masterDBtoScheduleParam
    {
        /// <summary>
        /// masterDbName has no initializer, so it is null until assigned.
        /// </summary>
        public string masterDbName;
        public int masterDBRecordId;
    }


    [System.Reflection.ObfuscationAttribute(Exclude = true)]
    [XmlRoot("TVTBookingConfirmations")]
    public class TVTBookingConfirmations
    {
        /// <summary>
        /// XmlSerializer writes this as an Elts element holding one TVTBookingConfirmation element
        /// per entry, in list order.
        /// </summary>
        public List<TVTBookingConfirmation> Elts = new List<TVTBookingConfirmation>();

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

        /// <summary>
        /// Writing to the file happens inside the same try, so a failed serialization does not
        /// overwrite the file.
        /// </summary>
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
                SW = File.CreateText(filename);
                SW.Write(XmlizedString);
                SW.Close();
                SW.Dispose();
            }
            catch (Exception e)
            {
                Console.WriteLine("error:" + e.Message.ToString());
            }
        }

        /// <summary>
        /// The instance this is called on only supplies the type for the serializer; its own Elts
        /// are neither read nor changed, and the result is a separate object or null.
        /// </summary>
        public TVTBookingConfirmations load(string fname)
        {
            TVTBookingConfirmations test = null;
            try
            {

                // A missing or unreadable file throws here and lands in the catch, giving null.
                StreamReader reader = new StreamReader(fname);
                string X = reader.ReadToEnd();
                reader.Close();
                reader.Dispose();

                test = new TVTBookingConfirmations();

                XmlSerializer ser = new XmlSerializer(this.GetType());

                MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(X));
                test = (TVTBookingConfirmations)ser.Deserialize(memoryStream);

            }
            catch (Exception e)
            {
                test = null;
                Console.WriteLine("error: " + e.Message.ToString());
            }
            return test;
        }

        /// <summary>
        /// Runs the same deserialization as load on text already in memory; null or malformed XML
        /// gives null after a console message.
        /// </summary>
        public TVTBookingConfirmations loadFromString(string s)
        {
            TVTBookingConfirmations test = null;
            try
            {
                test = new TVTBookingConfirmations();
                XmlSerializer ser = new XmlSerializer(this.GetType());

                MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(s));
                test = (TVTBookingConfirmations)ser.Deserialize(memoryStream);

            }
            catch (Exception e)
            {
                test = null;
                Console.WriteLine("error: " + e.Message.ToString());
            }
            return test;
        }

        /// <summary>
        /// SerializeObject already catches its own errors, so a failed save reaches the caller only
        /// as console output.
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

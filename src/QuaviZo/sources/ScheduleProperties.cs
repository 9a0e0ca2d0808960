/*
 * Keeps a list of named entries, each with an id, a type and two integer values, and reports how a
 * current list differs from an older one. SchedulePropertiesHead.compare walks its own entries in
 * order. For each one, ScheduleProperties.compare finds the old entry with the same id and appends
 * the differences to a shared text, which ends up in lastCompare. The head also saves itself to
 * XML text or a file and reads itself back through XmlSerializer. Both of its load methods return
 * null on any failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace QuaviZo.sources
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public class ScheduleProperties : System.IComparable
    {
        /// <summary>
        /// An explicit IComparable implementation, reached only through the interface, for example
        /// by a default List.Sort. It orders entries by name with culture-sensitive String.Compare.
        /// A null argument throws NullReferenceException and another type throws
        /// InvalidCastException.
        /// </summary>
        int System.IComparable.CompareTo(object obj)
        {
            ScheduleProperties o = (ScheduleProperties)obj;
            return String.Compare(name, o.name);
        }

        /// <summary>
        /// Public fields, so XmlSerializer writes each of them. id is the key that compare uses to
        /// match entries across lists.
        /// </summary>
        public int id = 0;
        public string name = "";
        public string type = "";
        public string error = "";
        /// <summary>
        /// Printed in uppercase hexadecimal in compare reports.
        /// </summary>
        public int tvtcond = 0;
        public int tvtcond2 = 0;

        /// <summary>
        /// Finds the first old entry with the same id and appends one line for each differing name,
        /// type, tvtcond or tvtcond2, preceded once by a header naming this entry, then returns the
        /// extended text. An entry with no id match leaves compareS unchanged, so entries only in
        /// the new list or only in the old list produce no line.
        /// </summary>
        public string compare(SchedulePropertiesHead old, string compareS)
        {
            // Reset on each call, so each entry gets its own header before its first difference.
            bool first = true;
            for (int i = 0; i < old.scheduleProperties.Count; i++)
            {
                if (old.scheduleProperties[i].id == id)
                {
                    ScheduleProperties sp1 = old.scheduleProperties[i];

                    if (name != sp1.name)
                    {
                        // A CRLF separator is added only when text already exists. Example: with
                        // compareS "" and names "A" against "B", the result is "A différence
                        // détectée:\r\nnew name: A old name=B". A later type difference then adds
                        // "\r\nnew type: ..." without a second header.
                        if (compareS != "") compareS += "\r\n";
                        if (first) { first = false; compareS += name + " différence détectée:\r\n"; }

                        compareS += "new name: " + name + " old name=" + sp1.name;
                    }

                    if (type != sp1.type)
                    {
                        if (compareS != "") compareS += "\r\n";
                        if (first) { first = false; compareS += name + " différence détectée:\r\n"; }
                        compareS += "new type: " + type + " old type=" + sp1.type;
                    }
                    
                    if (tvtcond != sp1.tvtcond)
                    {
                        if (compareS != "") compareS += "\r\n";
                        if (first) { first = false; compareS +=name + " différence détectée:\r\n"; }
                        // Example: tvtcond 255 against an old value of 16 appends "new tvtcond: FF
                        // old tvtcond=10".
                        compareS += "new tvtcond: " + tvtcond.ToString("X")  + " old tvtcond=" + sp1.tvtcond.ToString("X");
                    }

                    if (tvtcond2 != sp1.tvtcond2)
                    {
                        if (compareS != "") compareS += "\r\n";
                        if (first) 
                        { 
                            first = false;
                            compareS += name + " différence détectée:\r\n"; 
                        }
                        compareS += "new tvtcond: " + tvtcond2.ToString("X") + " old tvtcond=" + sp1.tvtcond2.ToString("X");
                    }
                    // Only the first old entry with a matching id is compared; later entries with
                    // the same id in old are ignored.
                    break;
                }
            }
            return compareS;
        }
    }

    [System.Reflection.Obfuscation(Exclude = true)]
    public class SchedulePropertiesHead
    {
        /// <summary>
        /// Initialized empty, so a new head can be compared and saved without a null list.
        /// </summary>
        public List<ScheduleProperties> scheduleProperties = new List<ScheduleProperties>();
        /// <summary>
        /// Holds the report from the latest compare call that got past its guards, and is
        /// serialized with the head.
        /// </summary>
        public string lastCompare = "";

        public void compare(SchedulePropertiesHead old)
        {
            // Each early return leaves lastCompare as it was, so an earlier report survives a
            // comparison against null or empty data.
            if (old == null) return;
            if (old.scheduleProperties == null || old.scheduleProperties.Count == 0) return;
            if (scheduleProperties.Count == 0) return;

            // Passed through each entry's compare in turn, so the differences accumulate in list
            // order and lastCompare is rebuilt from scratch.
            string compareS = "";
            for (int i = 0; i < scheduleProperties.Count; i++)
            {
                compareS = scheduleProperties[i].compare(old, compareS);
            }
            lastCompare = compareS;
        }
       

        /// <summary> 
        /// UTF8BYTE - STRING
        /// </summary> 
        public static string UTF8ByteArrayToString(byte[] characters)
        {

            UTF8Encoding encoding = new UTF8Encoding();
            string constructedString = encoding.GetString(characters, 0, characters.Length);
            return (constructedString);
        }

        /// <summary> 
        /// STRING - UTF8BYTE
        /// </summary> 
        public static Byte[] StringToUTF8ByteArray(String pXmlString)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            Byte[] byteArray = encoding.GetBytes(pXmlString);
            return byteArray;
        }


        /// <summary> 
        /// To Serialize to a XML String 
        /// </summary>
        public string saveMyXMLToString()
        {
            string xs = "";
            try
            {
                MemoryStream memoryStream = new MemoryStream();

                XmlSerializer xs2 = new XmlSerializer(this.GetType());
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, System.Text.Encoding.UTF8);

                xmlTextWriter.Formatting = Formatting.Indented;
                xs2.Serialize(xmlTextWriter, this);

                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;

                xs = UTF8ByteArrayToString(memoryStream.ToArray());
            }
            catch (Exception ex)
            {
                Console.WriteLine("error:" + ex.Message.ToString());
            }
            return xs;
        }
        /// <summary> 
        /// To Serialize to a XML file 
        /// </summary> 
        public static void SerializeObject(Object pObject, String filename)
        {
            // Unlike Commande1.SerializeObject, a serialization failure returns before the file
            // step, so an existing file is left untouched.
            string xs = "";
            try
            {
                MemoryStream memoryStream = new MemoryStream();
                XmlSerializer xs2 = new XmlSerializer(pObject.GetType());
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, System.Text.Encoding.UTF8);

                xmlTextWriter.Formatting = Formatting.Indented;
                xs2.Serialize(xmlTextWriter, pObject);

                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;

                xs = UTF8ByteArrayToString(memoryStream.ToArray());
            }

            catch (Exception ex)
            {
                Console.WriteLine("error:" + ex.Message.ToString());
                return;
            }

            try
            {
                StreamWriter ficXML;
                ficXML = File.CreateText(filename);
                ficXML.Write(xs);
                ficXML.Close();
                ficXML.Dispose();
            }
            catch (Exception ex)
            {
                Console.WriteLine("error:" + ex.Message.ToString());
            }
        }


        public SchedulePropertiesHead loadFromString(string s)
        {
            SchedulePropertiesHead obj = null;
            try
            {
                // Création d'une sérialisation XML définissant le type de l'objet à lire 
                obj = new SchedulePropertiesHead();
                // Any failure, including a null s, is caught and returns null rather than the
                // default instance built above.
                XmlSerializer xs = new XmlSerializer(this.GetType());
                MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(s));
                obj = (SchedulePropertiesHead)xs.Deserialize(memoryStream);
            
            }
            catch (Exception ex)
            {
                string mes = "in EcranCommandParams load: " + ex.Message.ToString();
                obj = null;
            }
            return obj;
        }
        /// <summary>
        /// Reads the whole file and parses it as loadFromString does, with no namespace fix-up. It
        /// returns null if the file cannot be read or parsed.
        /// </summary>
        public SchedulePropertiesHead load(string path)
        {
            SchedulePropertiesHead obj = null;
            try
            {
                StreamReader ficXML;
                ficXML = new StreamReader(path);
                string s = ficXML.ReadToEnd();
                ficXML.Close();
                ficXML.Dispose();

                // Création d'une sérialisation XML définissant le type de l'objet à lire 
                obj = new SchedulePropertiesHead();

                XmlSerializer xs = new XmlSerializer(this.GetType());
                MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(s));
                obj = (SchedulePropertiesHead)xs.Deserialize(memoryStream);

            }
            catch (Exception ex)
            {
                string mes = "in EcranCommandParams load: " + ex.Message.ToString();
                obj = null;
            }
            return obj;
        }

        /// <summary>
        /// Saves this head to fname through SerializeObject, which reports its own errors on the
        /// console.
        /// </summary>
        public void write(string fname)
        {
            try
            {
                SerializeObject(this, fname);
            }
            catch (Exception ex)
            {
                string mes = "error in EcranCommandParams write: " + ex.Message.ToString();
            }
        }

    }
}

/*
 * Saves and loads a DesignList as indented UTF-8 XML through XmlSerializer, and defines record
 * types that nest into a tree. SerializeObject builds the whole XML text in memory before it
 * touches the file, and write calls it on the current instance. load reads a file, adds the
 * standard schema namespace declarations when they are absent, and deserializes a new DesignList,
 * returning null on any failure. myRecord and myRecordL hold lists of each other, so copying
 * either one recursively copies everything beneath it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using System.IO;
using System.Xml;

namespace QuaviZo.sources
{

    [XmlRoot("DesignList")]
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class DesignList
    {

        /// <summary>
        /// Serialized as a DesignListItems wrapper element with one DesignListItem child per entry.
        /// </summary>
        [XmlArray("DesignListItems")]
        [XmlArrayItem("DesignListItem")]
        public System.Collections.Generic.List<DesignListItem> itemList = new System.Collections.Generic.List<DesignListItem>();

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to build instances during
        /// deserialization.
        /// </summary>
        public DesignList()
        {
        }

        public static string UTF8ByteArrayToString(byte[] characters)
        {

            // A default UTF8Encoding replaces invalid byte sequences rather than throwing.
            UTF8Encoding encoding = new UTF8Encoding();
            string constructedString = encoding.GetString(characters, 0, characters.Length);
            return (constructedString);
        }

        public static byte[] StringToUTF8ByteArray(string pXmlString)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            Byte[] byteArray = encoding.GetBytes(pXmlString);
            return byteArray;
        }


        public static void SerializeObject(object pObject, string filename)
        {
            string XmlizedString = "";
            try
            {
                MemoryStream memoryStream = new MemoryStream();
                // The serializer is built from the runtime type, so a derived object is written
                // with all of its own fields.
                XmlSerializer xs = new XmlSerializer(pObject.GetType());
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
                xmlTextWriter.Formatting = System.Xml.Formatting.Indented;
                xs.Serialize(xmlTextWriter, pObject);
                // BaseStream is the same MemoryStream that was passed in, and ToArray copies
                // everything written to it.
                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
                XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());
            }
            catch (Exception e)
            {
                // Failures are only printed, and the method returns normally, so callers cannot
                // tell that nothing was written.
                Console.WriteLine("error:" + e.Message.ToString());
                return;
            }
            // This step runs only when serialization succeeded, so an existing file is left as it
            // was on failure.
            try
            {
                // CreateText creates the file or truncates an existing one before writing the
                // text.
                StreamWriter SW = System.IO.File.CreateText(filename);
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
        /// Returns a new object and leaves the instance it is called on unchanged.
        /// </summary>
        public DesignList load(string path)
        {
            DesignList result = null;
            try
            {
                StreamReader SR;
                string TR;
                SR = new StreamReader(path);
                TR = SR.ReadToEnd();
                SR.Close();
                SR.Dispose();


                // The search ignores case. If the xsi declaration is missing, the plain root tag
                // is rewritten to carry the XML declaration and both namespaces. For example, a
                // file starting with "<DesignList>" gets them, but one whose root tag has any
                // attribute does not match the replace and is parsed unchanged.
                int index = TR.IndexOf("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", StringComparison.OrdinalIgnoreCase);
                if (index == -1)
                {
                    TR = TR.Replace("<DesignList>", "<?xml version=\"1.0\" encoding=\"utf-8\"?><DesignList xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">");
                }

                result = new DesignList();
                XmlSerializer xml_in = new XmlSerializer(GetType());
                MemoryStream ms = new MemoryStream(StringToUTF8ByteArray(TR));
                result = (DesignList)xml_in.Deserialize(ms);
            }
            catch (Exception e)
            {
                string myerr = "in EcranCommandParams load: " + e.Message.ToString();
                // Any read, parse or cast failure ends up here, so callers must check for null.
                result = null;
            }


            return result;
        }
        public void write(string fname)
        {
            try
            {
                // SerializeObject reports its own errors on the console, so this catch only sees
                // failures outside it.
                SerializeObject(this, fname);

            }
            catch (Exception e)
            {
                string myerr = "error in EcranCommandParams write: " + e.Message.ToString();
            }
        }
    }

    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class myRecordL
    {
        /// <summary>
        /// Builds a new list whose entries are independent copies made by myRecord.copie. Recursion
        /// depth follows how deeply the records are nested.
        /// </summary>
        public myRecordL copie()
        {
            myRecordL mr = new myRecordL();
            if (records.Count > 0)
            {
                for (int i = 0; i < records.Count; i++)
                {
                    mr.records.Add(records[i].copie());
                }
            }
            return mr;
        }


        public System.Collections.Generic.List<myRecord> records = new System.Collections.Generic.List<myRecord>();

    }

    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class myRecordO : IComparable
    {
        public int id = 0;
        public int order = 0;
        public int place = 0;
        // Implement the IComparable interface:
        int IComparable.CompareTo(object obj)
        {
            // Throws if obj is not a myRecordO, and on null when reading o.order.
            myRecordO o = (myRecordO)obj;
            // Sorting compares only order, ascending. For example, orders 3, 1 and 2 sort as 1, 2,
            // 3, and records with equal order count as equal whatever their id or place.
            return order.CompareTo(o.order);
        }
    }



    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]

    public class myRecord
    {
        public string val = "";
        public int id = 0;
        public string vign = "";
        public bool mfl = false;
        public string mval = "";
        public int mid = 0;
        public string mvign = "";
        /// <summary>
        /// Each entry is a nested list of records, which is how the tree structure is formed.
        /// </summary>
        public System.Collections.Generic.List<myRecordL> recordls = new System.Collections.Generic.List<myRecordL>();

        public myRecord()
        {
        }

        /// <summary>
        /// Deep copy: each nested myRecordL is copied recursively, which in turn copies its
        /// records. The mfl and mvign fields are carried over as well.
        /// </summary>
        public myRecord copie()
        {
            myRecord mr = new myRecord();
            mr.val = val;
            mr.id = id;
            mr.vign = vign;
            mr.mval = mval;
            mr.mid = mid;
            mr.mfl = mfl;
            mr.mvign = mvign;

            if (recordls.Count > 0)
            {
                for (int i = 0; i < recordls.Count; i++)
                {
                    mr.recordls.Add(recordls[i].copie());
                }
            }
            return mr;
        }
    }




}

/*
 * Holds two strings, an ordered list of room strings and a done flag kept out of XML, and compares
 * two such records field by field.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using System.ServiceProcess;
using System.Xml.XPath;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Net.Http;
using System.Linq;
using System.Linq.Expressions;
using Newtonsoft.Json;
using System.Web.Http.Results;

namespace QuaviZo.sources
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public class RoomLU
    {
        /// <summary>
        /// Returns true only when rl, ug and rooms all match, and string != compares by value. A
        /// null r throws inside the try and yields false.
        /// </summary>
        public bool compare(RoomLU r)
        {
            try
            {
                if (rl != r.rl)
                    return false;

                if (ug != r.ug)
                    return false;

                if (rooms == null && r.rooms != null)
                    return false;

                if (rooms != null && r.rooms == null)
                    return false;

                // Two null lists count as equal and skip this block.
                if (rooms != null && r.rooms != null)
                {
                    if (!(rooms.Count == r.rooms.Count))
                        return false;

                    // Order matters: ["a","b"] against ["b","a"] fails at index 0.
                    for (int i = 0; i < rooms.Count; i++)
                        if (rooms[i] != r.rooms[i])
                            return false;
                }

                return true;
            }
            catch { }

            return false;
        }
        public string rl = "";
        public string ug = "";
        public List<string> rooms = new List<string>();
        /// <summary>
        /// XmlSerializer leaves this flag out, and compare does not check it.
        /// </summary>
        [XmlIgnore]
        public bool done = false;
    }
}

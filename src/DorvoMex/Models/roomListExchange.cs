/*
 * Three nested containers: roomListExchangeClass holds roomListExchange entries, and each of those
 * holds roomExchange rooms with a check flag. Every constructor starts lists and strings empty, so
 * walking a new tree meets no nulls.
 */
using System.Collections.Generic;
using System.Web;
using QuaviZo.sources;
using System.Xml.Serialization;

namespace DorvoMex.Models
{
    public class roomExchange
    {
        public string name { get; set; }
        public string id { get; set; }
        public bool check { get; set; }
        public roomExchange() 
        {
            name = "";
            id = "";
            check = false;
        }
    }

    public class roomListExchange
    {
        public string name { get; set; }
        public string email { get; set; }
        public List<roomExchange> rooms { get; set; }
        public bool selected { get; set; }
        /// <summary>
        /// selected applies to the whole list, while each room has its own check flag; nothing here
        /// links the two.
        /// </summary>
        public roomListExchange()
        {
            name = "";
            email = "";
            rooms = new List<roomExchange>();
            selected = false;
        }
    }

    public class roomListExchangeClass
    {
        public List<roomListExchange> elts { get; set; }
        public roomListExchangeClass()
        {
            elts = new List<roomListExchange>();
        }
    }
}

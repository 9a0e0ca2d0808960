/*
 * Search result row of four strings, sortable by Name through IComparable. A value of another type
 * throws on the cast, and null names sort first.
 */
using System;
using System.Web;


namespace DorvoMex.Models
{
    public class meteoSearchResult : IComparable 
    {
        public string Name { get; set; }
        public string Region { get; set; }
        public string Country { get; set; }
        public string Link { get; set; }

        int IComparable.CompareTo(Object obj)
        {
            meteoSearchResult a = (meteoSearchResult)obj;

            return String.Compare(this.Name, a.Name);
        }
    }
}

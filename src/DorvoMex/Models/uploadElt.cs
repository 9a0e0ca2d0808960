/*
 * uploadExchangeClass bundles a list of uploadElement items with two int ids. Constructors start
 * the list empty, the ids at 0 and both strings empty, so no member is null.
 */
using System.Collections.Generic;
using System.Web;

namespace DorvoMex.Models
{
    public class uploadElement
    {
        public string canvaId { get; set; }
        public string title { get; set; }

        public uploadElement()
        {
            canvaId = "";
            title = "";
        }
    }

    public class uploadExchangeClass
    {
        public List<uploadElement> elts { get; set; }
        public int dirID { get; set; }
        public int databaseID { get; set; }

        public uploadExchangeClass()
        {
            elts = new List<uploadElement>();
            dirID = 0;
            databaseID = 0;
        }
    }
}

/*
 * Data holder for a user: a name, two URL strings and a list of table entries.
 */
using System.Collections.Generic;
using System.Web;

namespace DorvoMex.Models
{
    public class TvtAngUser
    {
        public string name { get; set; }
        public string mediasURL { get; set; }
        public List<TvtAngUserTable> fields { get; set; }

        public string tvtslideURL { get; set; }

        /// <summary>
        /// A new instance has no null members, since the strings start empty and the list is
        /// allocated.
        /// </summary>
        public TvtAngUser()
        {
            name = "";
            mediasURL = "";
            tvtslideURL = "";
            fields = new List<TvtAngUserTable>();
        }
    }
}

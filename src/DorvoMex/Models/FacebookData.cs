/*
 * Plain holder for three string identifiers; with no defaults, each starts null.
 */
using System.Web;

namespace DorvoMex.Models
{
    public class FacebookData
    {
        public string pageID { get; set; }
        public string appID { get; set; }
        public string appsecretID { get; set; }
    }
}

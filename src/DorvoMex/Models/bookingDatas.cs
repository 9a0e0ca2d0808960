/*
 * Two result wrappers, each holding a list and an error string. Both start with an empty list, an
 * empty error and timezone 120; only bookingDatas has lastModified.
 */
using System.Collections.Generic;
using System.Web;
using QuaviZo.sources;

namespace DorvoMex.Models
{
    public class bookingDatas
    {
        public List<Product> products { get; set; }
        public string lastModified { get; set; } 
        public string error { get; set; }
        public int timezone { get; set; }

        public bookingDatas()
        {
            products = new List<Product>();
            lastModified = "";
            error = "";
            // Stays 120 unless the caller sets it; nothing here converts or checks the value.
            timezone = 120;
        }
    }

        public class bookingDatas2
    {
        public List<PEvents2> products { get; set; }
        public string error { get; set; }
        public int timezone { get; set; }
        public bookingDatas2()
        {
            products = new List<PEvents2>();
            error = "";
            timezone = 120;
        }
    }
}

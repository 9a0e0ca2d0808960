/*
 * Serializable settings: an activate flag, off by default, and a list of entries that each pair a
 * device id with a device name. No load or save logic lives here.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Web.UI.HtmlControls;
using System.Xml.Serialization;

namespace QuaviZo.sources
{
    [System.Reflection.ObfuscationAttribute(Exclude = true)]
    public class exchangeCacheServerElt
    {
        public int deviceID = 0;
        public string deviceName = "";
    }


    [System.Reflection.ObfuscationAttribute(Exclude = true)]
    public class exchangeCacheServer
	{
        public bool activate = false;
        public List<exchangeCacheServerElt> elt = new List<exchangeCacheServerElt>();

    }
}

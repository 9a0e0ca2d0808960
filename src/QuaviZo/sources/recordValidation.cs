using System;
using System.IO;
using System.Xml.Serialization;

namespace QuaviZo.sources
{
    /// <summary>
    /// Who entered a database record and who consented to it, kept as base64 XML in one of the
    /// record's fields. mustValidateNewRecord: 0 none, 1 waiting for consent, 2 consented.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class recordValidation
    {
        public int mustValidateNewRecord = 0;
        public string tvtby = "";
        public string tvtbyDate = "";
        public string tvtbyEmail = "";
        public int tvtbyLevel = 0;
        public string telrevexConsentby = "";
        public string telrevexConsentbyDate = "";
        public string telrevexConsentbyEmail = "";

        /// <summary>
        /// A new instance read from the XML text s, or null.
        /// </summary>
        public recordValidation loadFromString(string s)
        {
            try
            {
                XmlSerializer ser = new XmlSerializer(typeof(recordValidation));
                using (StringReader sr = new StringReader(s.TrimStart('\uFEFF')))
                {
                    return (recordValidation)ser.Deserialize(sr);
                }
            }
            catch
            {
            }
            return null;
        }
    }
}

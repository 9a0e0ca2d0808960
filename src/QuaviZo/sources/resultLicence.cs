/*
 * A plain result record: licence, expiration, count, name, level, client, status flag and message,
 * held in public fields that XmlSerializer writes by default.
 */
using System.Xml.Serialization;

namespace QuaviZo.sources
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public class resultLicence
    {
        public string licence = "";
        public string expiration = "";
        public int nb_licences = 0;

        public string nom_tvtcloud = "";
        public string schedulelevel = "";
        public string client = "0";

        public bool statut = false;
        public string message = "";
    }
}

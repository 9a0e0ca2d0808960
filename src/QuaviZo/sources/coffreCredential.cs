/*
 * Holds one named credential entry: a URL with user, password, token and a separate HTTPS user and
 * password, every field starting as an empty string.
 */
using System.Xml.Serialization;

    namespace QuaviZo.sources
    {
        public class coffreCredential
        {
        public string name = "";
        public string url = "";
        public string user = "";
        public string password = "";
        public string token = "";
        public string httpsUser = "";
        public string httpsPassword = "";
        public coffreCredential()
            {
            }
        }
    }

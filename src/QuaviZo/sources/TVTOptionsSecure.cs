/*
 * Holds a flat set of string settings: server, proxy, service and SQL passwords, names and
 * options. Every field starts as an empty string, so none is null after construction, even when
 * the object is created by a serializer.
 */
namespace QuaviZo.sources
{
[System.Reflection.Obfuscation(Exclude = true)]
    public class TVTOptionsSecure
    {
        public string serverPassword = "";
        public string serverCompany = "";
        public string EVWserverPassword = "";
        public string EVWserverCompany = "";
        public string EVWVNCPassword = "";
        public string EVWTeamViewerPassword = "";
        public string EVWChunkPassword = "";
        public string proxyUser = "";
        public string proxyPassword = "";
        public string serviceUser = "";
        public string servicePassword = "";
        public string sqlName = "";
        public string sqlOptions = "";
        public string sqlPrefix = "";

        public TVTOptionsSecure()
        {
        }
    }
}

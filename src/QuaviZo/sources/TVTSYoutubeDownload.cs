/*
 * Three separate string lists, name, filename and url, with nothing in this class tying their
 * lengths together.
 */
using System.Collections.Generic;

namespace QuaviZo.sources
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public class TVTSYoutubeDownload
    {
        public List<string> name = new List<string>();
        public List<string> filename = new List<string>();
        public List<string> url = new List<string>();
    }
}

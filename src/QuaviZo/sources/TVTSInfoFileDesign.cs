/*
 * XML-serialized design description: a name plus an Images element holding one Image element per
 * string, under a TVTSInfoFileDesign root.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace QuaviZo.sources
{
    [XmlRoot("TVTSInfoFileDesign")]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class TVTSInfoFileDesign
    {
        public string DesignName = "";

        [System.Xml.Serialization.XmlArray("Images")]
        [System.Xml.Serialization.XmlArrayItem("Image")]
        public List<string> images = new List<string>();
    }

}

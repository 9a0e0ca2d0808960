using System;
using System.Xml.Serialization;

namespace QuaviZo.sources
{
    /// <summary>
    /// The positions of a template's items: one ITEM per item, num being the field's templateNum.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class TVTSRects
    {
        [XmlElement("ITEM")]
        public TVTSRectsITEM[] ITEMS;
    }

    [System.Reflection.Obfuscation(Exclude = true)]
    public class TVTSRectsITEM
    {
        public int num;
        public int left;
        public int top;
        public int tx;
        public int ty;
    }
}

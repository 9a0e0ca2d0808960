/*
 * XML root TVTXML, with no namespace, holding a list of TVTXMLXMLChange written as an XMLChanges
 * element with one XMLChange child each. The backing list starts null, so it must be assigned
 * before items are added.
 */
using System.Xml.Serialization;
using System.Collections.Generic;

namespace QuaviZo.sources
{

    [System.Serializable()]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class TVTXML
    {

        private List<TVTXMLXMLChange> xMLChangesField;

        [System.Xml.Serialization.XmlArrayItemAttribute("XMLChange", IsNullable = false)]
        public List<TVTXMLXMLChange> XMLChanges
        {
            get
            {
                return this.xMLChangesField;
            }
            set
            {
                this.xMLChangesField = value;
            }
        }
    }

}

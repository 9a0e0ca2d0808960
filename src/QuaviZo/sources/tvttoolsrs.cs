/*
 * Defines the XML shape of a record set: a root element holding an array of Item elements, each
 * carrying thirteen string values. The types contain only serialization attributes and plain
 * get/set properties over private fields. An XmlSerializer built for TVToolsRecordSet can
 * therefore map such a document to objects and back. None of the code here reads, converts or
 * checks the values.
 */
namespace QuaviZo.sources
{
    using System;
    using System.Xml.Serialization;
    using System.ComponentModel;
    using System.Web.Services;
    using System.Xml;
    using System.Xml.Schema;


    /// <summary>
    /// Marks the root element. It has no namespace and no XmlRoot element name, so the document
    /// must start with an unqualified TVToolsRecordSet element, the class name. IsNullable false
    /// means the root is never written as an xsi:nil element.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class TVToolsRecordSet
    {

        private TVToolsRecordSetItem[] itemsField;

        /// <summary>
        /// The array is written as an Items wrapper whose children are named Item. With IsNullable
        /// false, null entries are left out rather than written as nil elements. When the wrapper
        /// is absent on input, Items stays null, so callers must check it before iterating.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("Item", IsNullable = false)]
        public TVToolsRecordSetItem[] Items
        {
            get
            {
                return this.itemsField;
            }
            set
            {
                this.itemsField = value;
            }
        }
    }

    /// <summary>
    /// Holds one Item element. Every value stays a string, so numeric-looking values are neither
    /// parsed nor validated here. A child element that is missing from the input leaves its
    /// property null.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class TVToolsRecordSetItem
    {

        private string mainFrameField;

        private string mainFrameStateField;

        private string mainFrameColorField;

        private string loadPortNumberField;

        private string loadPortDescriptionField;

        private string loadPortStateField;

        private string couleurLegendeField;
        private string tpsProcessEstimeField;
        private string tVDisplayGroupNumberField;

        private string diametreCompatibleField;

        private string fonctionEqpField;
        private string emplacementEqpField;
        private string pieceEqpField;

        public string mainFrame
        {
            get
            {
                return this.mainFrameField;
            }
            set
            {
                this.mainFrameField = value;
            }
        }

        public string mainFrameState
        {
            get
            {
                return this.mainFrameStateField;
            }
            set
            {
                this.mainFrameStateField = value;
            }
        }

        public string mainFrameColor
        {
            get
            {
                return this.mainFrameColorField;
            }
            set
            {
                this.mainFrameColorField = value;
            }
        }

        public string loadPortNumber
        {
            get
            {
                return this.loadPortNumberField;
            }
            set
            {
                this.loadPortNumberField = value;
            }
        }

        public string loadPortDescription
        {
            get
            {
                return this.loadPortDescriptionField;
            }
            set
            {
                this.loadPortDescriptionField = value;
            }
        }

        public string loadPortState
        {
            get
            {
                return this.loadPortStateField;
            }
            set
            {
                this.loadPortStateField = value;
            }
        }

        public string couleurLegende
        {
            get
            {
                return this.couleurLegendeField;
            }
            set
            {
                this.couleurLegendeField = value;
            }
        }

        public string tpsProcessEstime
        {
            get
            {
                return this.tpsProcessEstimeField;
            }
            set
            {
                this.tpsProcessEstimeField = value;
            }
        }

        /// <summary>
        /// The element name follows the property name exactly. This one is therefore read and
        /// written as TVDisplayGroupNumber with capitals, while its neighbours start in lower case.
        /// XML element matching is case-sensitive, so the spelling in the file must match.
        /// </summary>
        public string TVDisplayGroupNumber
        {
            get
            {
                return this.tVDisplayGroupNumberField;
            }
            set
            {
                this.tVDisplayGroupNumberField = value;
            }
        }

        public string diametreCompatible
        {
            get
            {
                return this.diametreCompatibleField;
            }
            set
            {
                this.diametreCompatibleField = value;
            }
        }

        public string fonctionEqp
        {
            get
            {
                return this.fonctionEqpField;
            }
            set
            {
                this.fonctionEqpField = value;
            }
        }

        public string emplacementEqp
        {
            get
            {
                return this.emplacementEqpField;
            }
            set
            {
                this.emplacementEqpField = value;
            }
        }

        public string pieceEqp
        {
            get
            {
                return this.pieceEqpField;
            }
            set
            {
                this.pieceEqpField = value;
            }
        }
    }


}

/*
 * Holds one publish entry in public fields: an id, a name, a timestamp, a mode, a result text and
 * a flag. Read-only string views are offered for data binding, and the XML serializer skips them.
 * date1 and date2 format dt as a day/month/year date and as a short time. copie makes a
 * field-by-field copy, and TELREVEXPublishElt adds nothing to the base.
 */
using System;
using System.Xml.Serialization;
using System.Reflection;
using System.ComponentModel;

namespace QuaviZo.sources
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public class TVTPublishElt : INotifyPropertyChanged
    {
        [XmlIgnore]
        public string date1
        {
            get {
                // The custom pattern puts the day first with slash separators, and the fr-FR
                // culture keeps that result the same under any user culture.
                System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo("fr-FR");
                return dt.ToString("dd/MM/yyyy", ci);
            }
            // Assignments are ignored, so the value comes only from dt.
            set { }
        }

        [XmlIgnore]
        public string date2
        {
            get {
                // Uses the current thread culture, unlike date1.
                return dt.ToShortTimeString();
            }
            set { }
        }

        [XmlIgnore]
        public string Name
        {
            get {
                return name;
            }
            set { }
        }

        [XmlIgnore]
        public string PublishResult
        {
            get {
                return publishResult;
            }
            set { }
        }

        // This is the implementation of the INotifyPropertyChanged interface.
        public event PropertyChangedEventHandler PropertyChanged;

        // Create the OnPropertyChanged method to raise the event.
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        public int id = 0;
        public string name = "";
        public DateTime dt;
        public int masterMode = 0;
        public string publishResult = "";
        public bool forceChangeFlag = false;

        /// <summary>
        /// Copies every field. Event handlers are not carried over, and a copy of a
        /// TELREVEXPublishElt comes back as a plain TVTPublishElt.
        /// </summary>
        public TVTPublishElt copie()
        {
            TVTPublishElt result = new TVTPublishElt();
            result.id = id;
            result.name = name;
            result.dt = dt;
            result.masterMode = masterMode;
            result.publishResult = publishResult;
            result.forceChangeFlag = forceChangeFlag;
            return result;
        }
    }
    public class TELREVEXPublishElt : TVTPublishElt { }
}

/*
 * Wraps an hour value for data binding; the Hour setter stores a new value and raises
 * PropertyChanged for "Hour" only when the value actually changes.
 */
using System.ComponentModel;
using System.Reflection;
using System.Xml.Serialization;

namespace QuaviZo.sources
{
    [Obfuscation(Exclude = true)]
    public class dataGridHours : System.ComponentModel.INotifyPropertyChanged
    {
        public int _Hour;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public int Hour
        {
            get
            {
                return _Hour;
            }
            set
            {
                if (value != _Hour)
                {
                    _Hour = value;
                    if (PropertyChanged != null) PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Hour"));
                }
            }
        }
    }
}

/*
 * Bindable definition of a selectable list, holding its RensListe entries, a designation and a
 * _defaultValue. IDRensItem.rensNumSelected uses _defaultValue when an item's stored number is 0.
 * Underscore fields are serialized and properties only add change notification, and ifExist looks
 * an entry up by name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace QuaviZo.sources
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public class RensListeDef : INotifyPropertyChanged {
        public int _compteurLRD;
        public int _categorie;
        public int _type;
        public int _classement;
        public string _designation;
        /// <summary>
        /// IDRensItem stores an entry's _compteur, not its position, so reordering this list
        /// changes the index rensNumSelected reports without changing stored values.
        /// </summary>
        public List<RensListe> _m_RensListe;
        /// <summary>
        /// XmlIgnore and created empty, so its contents are never written with the definition.
        /// </summary>
        [XmlIgnore]
        public List<RensListe> removeRensListe = new List<RensListe>();
        /// <summary>
        /// Compared against entries' _compteur, not used as an index; 0 means no fallback in
        /// rensNumSelected.
        /// </summary>
        public int _defaultValue;

        [XmlIgnore]
        public List<RensListe> m_RensListe {
            get { return _m_RensListe; }
            set {
                _m_RensListe = value;
                OnPropertyChanged("m_RensListe");
            }
        }


        [XmlIgnore]
        public int categorie {
            get { return _categorie; }
            set {
                _categorie = value;
                OnPropertyChanged("categorie");
            }
        }

        [XmlIgnore]
        public int defaultValue {
            get { return _defaultValue; }
            set {
                _defaultValue = value;
                OnPropertyChanged("defaultValue");
            }
        }



        [XmlIgnore]
        public int type {
            get { return _type; }
            set {
                _type = value;
                OnPropertyChanged("type");
            }
        }

        [XmlIgnore]
        public int classement {
            get { return _classement; }
            set {
                _classement = value;
                OnPropertyChanged("classement");
            }
        }


        [XmlIgnore]
        public string designation {
            get { return _designation; }
            set {
                _designation = value;
                OnPropertyChanged("designation");
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName) {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }




        public RensListeDef() {
            _compteurLRD = 0;
            _categorie = 0;
            _type = 0;
            _classement = 0;
            _designation = "";
            _defaultValue = 0;
            _m_RensListe = new List<RensListe>();
        }

        /// <summary>
        /// Returns the first entry whose _Nom equals name under ordinal case-insensitive
        /// comparison. It returns null when nothing matches or the list is null or empty.
        /// </summary>
        public RensListe ifExist(string name) {
            RensListe s = null;
            if (_m_RensListe == null || _m_RensListe.Count == 0) return null;

            s = _m_RensListe.FirstOrDefault(cus => string.Equals(cus._Nom, name, StringComparison.OrdinalIgnoreCase));
            return s;
        }

    }
}

/*
 * Holds one stored value, tied to its record by _numIDRens and to a Champs through _champs. The
 * value sits in _rensString, _rensDate or _rensNum. rensNumSelected converts _rensNum between a
 * list entry's _compteur and that entry's position in the Champs listeDef. rensListeStrings and
 * the Add/Remove methods treat _rensString as a semicolon-separated list, and compare checks
 * identifiers and stored values against another item.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace QuaviZo.sources
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public class IDRensItem : INotifyPropertyChanged {
        public int _numIDRensItem;
        public int _numIDRens;
        public int _typeChamp;
        public int _numeroChamp;
        public int _ordreChamp;
        public string _rensString;
        public DateTime _rensDate;
        public int _rensNum;
        /// <summary>
        /// Public and not XmlIgnore, so the Champs object is serialized inside each item; it starts
        /// null.
        /// </summary>
        public Champs _champs;
        public int _mode;

        /// <summary>
        /// Wraps _edit, declared further down with a default of true and marked XmlIgnore, so the
        /// flag is not persisted.
        /// </summary>
        [XmlIgnore]
        public Boolean edit {
            get { return _edit; }
            set {
                _edit= value;
                OnPropertyChanged("edit");
            }
        }

        [XmlIgnore]
        public DateTime rensDate {
            get { return _rensDate; }
            set {
                _rensDate = value;
                OnPropertyChanged("rensDate");
            }
        }

        [XmlIgnore]
        public Champs champs {
            get { return _champs; }
            set {
                _champs = value;
                OnPropertyChanged("champs");
            }
        }

        [XmlIgnore]
        public int numIDRensItem {
            get { return _numIDRensItem; }
            set {
                _numIDRensItem = value;
                OnPropertyChanged("numIDRensItem");
            }
        }

        [XmlIgnore]
        public int numIDRens {
            get { return _numIDRens; }
            set {
                _numIDRens = value;
                OnPropertyChanged("numIDRens");
            }
        }

        [XmlIgnore]
        public int numeroChamp {
            get { return _numeroChamp; }
            set {
                _numeroChamp = value;
                OnPropertyChanged("numeroChamp");
            }
        }

        [XmlIgnore]
        public int ordreChamp {
            get { return _ordreChamp; }
            set {
                _ordreChamp = value;
                OnPropertyChanged("ordreChamp");
            }
        }

        [XmlIgnore]
        public int rensNum {
            get { return _rensNum; }
            set {
                _rensNum = value;
                OnPropertyChanged("rensNum");
            }
        }

        /// <summary>
        /// Maps _rensNum, which holds a list entry's _compteur, to that entry's index in
        /// _champs.listeDef.m_RensListe. A 0 falls back to listeDef._defaultValue when that is
        /// non-zero. With compteurs 5, 8 and 12, _rensNum 8 gives 1, and 0 with default 12 gives 2.
        /// No match, an empty list, or any exception, such as a null _champs or listeDef, yields 0,
        /// the same as the first entry.
        /// </summary>
        [XmlIgnore]
        public int rensNumSelected {
            get {
                try {
                    if (_champs.listeDef.m_RensListe != null && _champs.listeDef.m_RensListe.Count > 0) {
                        int n = _rensNum;
                        if (n == 0) {
                            if (_champs.listeDef._defaultValue != 0) n = _champs.listeDef._defaultValue;
                        }
                        int i = _champs.listeDef.m_RensListe.Count;
                        for (int j = 0; j < i; j++) {
                            if (_champs.listeDef.m_RensListe[j]._compteur == n) {
                                return j;
                            }
                        }

                    }
                } catch { }
                return 0;
            }
            // Reverse mapping: with those compteurs, index 1 stores 8. An index out of range or
            // any exception stores 0, and only rensNumSelected is notified, not rensNum.
            set {
                try {
                    int n = value;
                    if (_champs.listeDef.m_RensListe != null && _champs.listeDef.m_RensListe.Count > 0) {
                        int i = _champs.listeDef.m_RensListe.Count;
                        if (n >= 0 && n < i) {
                            _rensNum = _champs.listeDef.m_RensListe[n]._compteur;
                            OnPropertyChanged("rensNumSelected");
                            return;
                        }
                    }
                } catch { }
                _rensNum = 0;
                OnPropertyChanged("rensNumSelected");
                return;
            }
        }

        [XmlIgnore]
        public string rensString {
            get { return _rensString; }
            set {
                _rensString = value;
                OnPropertyChanged("rensString");
            }
        }


        /// <summary>
        /// Splits _rensString on semicolons into a new list on each read, so editing the returned
        /// list changes nothing until it is assigned back. "a;b;" gives ["a","b"] because the
        /// trailing empty piece is dropped, while "a;;b" keeps the empty middle entry.
        /// </summary>
        [XmlIgnore]
        public List<string> rensListeStrings {
            get {
                List<string> ls = new List<string>();
                if (_rensString == null || _rensString == "") {
                } else {
                    string rs = _rensString;
                    while (rs != null && rs != "") {
                        int n = rs.IndexOf(';', 0);
                        if (n != -1) {
                            ls.Add(rs.Substring(0, n));
                            rs = rs.Substring(n + 1);
                        } else {
                            if (rs != null && rs != "") {
                                ls.Add(rs);
                            }
                            break;
                        }
                    }
                }
                return ls;
            }
            // Joins with semicolons, and null or an empty list stores an empty string. While the
            // result is still empty, an empty element adds nothing, so ["","b"] stores "b".
            set {
                List<string> ls = value;
                if (ls == null || ls.Count == 0) {
                    _rensString = "";
                } else {
                    _rensString = "";
                    for (int i = 0; i < ls.Count; i++) {
                        if (_rensString != "") _rensString = _rensString + ";" + ls[i];
                        else _rensString = ls[i];
                    }
                }
                OnPropertyChanged("rensListeStrings");
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName) {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        [XmlIgnore]
        public bool _edit = true;


        /// <summary>
        /// _rensDate starts at a fixed date set here rather than DateTime.MinValue, and _typeChamp
        /// stays at the language default of 0.
        /// </summary>
        public IDRensItem() {
            _numIDRensItem = 0;
            _numIDRens = 0;
            _numeroChamp = 0;
            _ordreChamp = 0;
            _rensString = "";
            _rensDate = new DateTime(1900, 1, 1);
            _rensNum = 0;
            _champs = null;
            _mode = 0;
        }

        /// <summary>
        /// Compares identifiers, type, number, order and the three value slots; _champs, _mode and
        /// _edit are ignored. When the strings differ, this item's own _rensString is rewritten
        /// with CRLF turned into LF and compared again. Text that differs only by CRLF on this side
        /// therefore matches, and the stored string stays converted.
        /// </summary>
        public bool compare(IDRensItem idr) {
            bool gardeCetteLigne = true;
            if (idr == null) return false;

            if (_numIDRensItem != idr._numIDRensItem) return false;
            if (_numIDRens != idr._numIDRens) return false;
            if (_typeChamp != idr._typeChamp) return false;
            if (_numeroChamp != idr._numeroChamp) return false;
            if (_ordreChamp != idr._ordreChamp) return false;

            if (_rensString != idr._rensString) {
                _rensString = _rensString.Replace("\r\n", "\n");
                if (_rensString != idr._rensString) {
                    return false;
                }
            }
            if (_rensDate != idr._rensDate) return false;
            if (_rensNum != idr._rensNum) return false;

            return gardeCetteLigne;
        }

        /// <summary>
        /// Adds a semicolon only when the string is non-empty. An s containing semicolons becomes
        /// several entries, and no PropertyChanged is raised.
        /// </summary>
        public void AddRensListeStrings(string s) {
            if (_rensString == null || _rensString == "") {
                _rensString = s;
            } else {
                _rensString = _rensString + ";" + s;
            }
        }
        /// <summary>
        /// Rebuilds _rensString without the entry at zero-based position num, so "a;b;c" with num 1
        /// becomes "a;c". A num past the end rebuilds the same entries, and no notification is
        /// raised.
        /// </summary>
        public void RemoveRensListeStrings(int num) {
            if (_rensString == null || _rensString == "") {
            } else {
                int i = 0;
                string rs = _rensString;
                _rensString = "";

                while (rs != null && rs != "") {
                    int n = rs.IndexOf(';', 0);
                    if (n != -1) {
                        if (i != num) {
                            if (_rensString != "") _rensString = _rensString + ";" + rs.Substring(0, n);
                            else _rensString = rs.Substring(0, n);
                        }
                        rs = rs.Substring(n + 1);
                    } else {
                        if (rs != null && rs != "") {
                            if (i != num) {
                                if (_rensString != "") _rensString = _rensString + ";" + rs;
                                else _rensString = rs;
                            }
                        }
                        break;
                    }
                    i++;
                }
            }
        }

    }
}

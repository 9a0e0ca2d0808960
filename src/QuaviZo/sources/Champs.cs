/*
 * Defines bindable data classes that are saved as XML: small batch containers made of lines, a
 * category record with ten spare int and string slots, and the Champs record. Each bindable class
 * keeps its state in public underscore fields, which XmlSerializer writes. The matching properties
 * are marked XmlIgnore and only add PropertyChanged notification. Champs packs per-user rights and
 * two forbid flags into the string paramSEI: putArgument unpacks slots 4 and 5 into _slRightL,
 * _forbidOpen and _forbidModify, and faitArgument packs them back. Only paramSEI is serialized, so
 * edits to the unpacked rights reach XML only after faitArgument, and loaded rights appear in them
 * only after putArgument.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace QuaviZo.sources
{
    /// <summary>
    /// Result container holding a list of lines, empty by default, and an error text that starts as
    /// an empty string.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class valiseAModifRes {
        public List<valiseAModifResLigne> ligne = new List<valiseAModifResLigne>();
        public string error = "";
    }

    /// <summary>
    /// Groups value lines under one numIDRens; val starts as an empty list rather than null.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class valiseAModifID {
        public int numIDRens;
        public List<valiseAModifIDLigne> val = new List<valiseAModifIDLigne>();
    }

    /// <summary>
    /// One value line with date, string and number slots next to integer identifiers, commande and
    /// placeDansLID. Every int starts at 0 and str at an empty string, while date keeps DateTime's
    /// default.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class valiseAModifIDLigne {
        public DateTime date;
        public int numIDRensItem = 0;
        public int numID = 0;
        public int numeroChamp = 0;
        public int typeChamp = 0;
        public int commande = 0;
        public int placeDansLID = 0;
        public string str = "";
        public int num = 0;
    }
    /// <summary>
    /// Result line pairing a placeDansLID with a compteur, both 0 by default; valiseAModifIDLigne
    /// carries a field of the same name.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class valiseAModifResLigne {
        public int placeDansLID = 0;
        public int compteur = 0;
    }

    /// <summary>
    /// Bindable category record. XmlSerializer writes the public underscore fields. Each property
    /// is XmlIgnore so a value is not serialized twice, and its setter raises PropertyChanged with
    /// its own name on every assignment, even when the value is unchanged.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class rensCategory : INotifyPropertyChanged {
        public int _compteur;
        public int _catNum;
        /// <summary>
        /// The two buffers have ten slots each and no property wrappers, so writing into them
        /// raises no notification.
        /// </summary>
        public int[] _bufVX = new int[10];
        public string[] _bufSX = new string[10];
        public int _catColor;
        public int _catOrder;
        public string _catName;


        [XmlIgnore]
        public int compteur {
            get { return _compteur; }
            set {
                _compteur = value;
                OnPropertyChanged("compteur");
            }
        }

        [XmlIgnore]
        public int catColor {
            get { return _catColor; }
            set {
                _catColor = value;
                OnPropertyChanged("catColor");
            }
        }


        [XmlIgnore]
        public int catOrder {
            get { return _catOrder; }
            set {
                _catOrder = value;
                OnPropertyChanged("catOrder");
            }
        }


        [XmlIgnore]
        public int catNum {
            get { return _catNum; }
            set {
                _catNum = value;
                OnPropertyChanged("catNum");
            }
        }

        [XmlIgnore]
        public string catName {
            get { return _catName; }
            set {
                _catName = value;
                OnPropertyChanged("catName");
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event only when at least one handler is attached; otherwise the call does
        /// nothing.
        /// </summary>
        protected void OnPropertyChanged(string propertyName) {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }



        /// <summary>
        /// The int buffer is already zeroed by the array allocation, but the loop also fills all
        /// ten string slots with empty strings, so _bufSX holds no nulls after construction.
        /// </summary>
        public rensCategory() {
            _compteur = 0;
            _catNum = 0;
            _catName = "";
            _catColor = 0;
            _catOrder = 0;
            for(int i=0;i<10;i++) {
                _bufVX[i] = 0;
                _bufSX[i] = "";
            }
        }

    }


    /// <summary>
    /// Like rensCategory, underscore fields are serialized and properties only wrap them with
    /// notification. _slRightL, _forbidOpen and _forbidModify are XmlIgnore. After deserialization
    /// they keep the constructor's empty list and false until putArgument runs.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class Champs : basicParametersClass, INotifyPropertyChanged {

        public int _CompteurNomsChamps;
        public int _typeChamp;
        public int _ordreChamp;
        public string _descriptionChamp;
        public string _nomChamp;
        public int _recherche;
        public int _dupliquer;
        public int _typeCategorieID;
        public int _format;
        /// <summary>
        /// Serialized inside this record and null by default; IDRensItem.rensNumSelected reads its
        /// entries through the listeDef property.
        /// </summary>
        public RensListeDef _listeDef;
        /// <summary>
        /// Holds numbered arguments read with getArgument and written with addArgument, both
        /// inherited from basicParametersClass; slot 4 carries the rights and slot 5 the forbid
        /// flags.
        /// </summary>
        public string paramSEI;
        [XmlIgnore]
        public List<SElementRights> _slRightL;
        [XmlIgnore]
        public bool _forbidOpen;
        [XmlIgnore]
        public bool _forbidModify;


        /// <summary>
        /// Assigning a new list raises slRightL, but adding to or removing from the existing list
        /// raises nothing.
        /// </summary>
        [XmlIgnore]
        public List<SElementRights> slRightL {
            get { return _slRightL; }
            set {
                _slRightL = value;
                OnPropertyChanged("slRightL");
            }
        }

        [XmlIgnore]
        public RensListeDef listeDef {
            get { return _listeDef; }
            set {
                _listeDef = value;
                OnPropertyChanged("listeDef");
            }
        }



        [XmlIgnore]
        public int CompteurNomsChamps {
            get { return _CompteurNomsChamps; }
            set {
                _CompteurNomsChamps = value;
                OnPropertyChanged("CompteurNomsChamps");
            }
        }

        [XmlIgnore]
        public int typeChamp {
            get { return _typeChamp; }
            set {
                _typeChamp = value;
                OnPropertyChanged("typeChamp");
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
        public int recherche {
            get { return _recherche; }
            set {
                _recherche = value;
                OnPropertyChanged("recherche");
            }
        }

        [XmlIgnore]
        public int dupliquer {
            get { return _dupliquer; }
            set {
                _dupliquer = value;
                OnPropertyChanged("dupliquer");
            }
        }



        [XmlIgnore]
        public int typeCategorieID {
            get { return _typeCategorieID; }
            set {
                _typeCategorieID = value;
                OnPropertyChanged("typeCategorieID");
            }
        }


        [XmlIgnore]
        public int format {
            get { return _format; }
            set {
                _format = value;
                OnPropertyChanged("format");
            }
        }



        [XmlIgnore]
        public string descriptionChamp {
            get { return _descriptionChamp; }
            set {
                _descriptionChamp = value;
                OnPropertyChanged("descriptionChamp");
            }
        }

        [XmlIgnore]
        public string nomChamp {
            get { return _nomChamp; }
            set {
                _nomChamp = value;
                OnPropertyChanged("nomChamp");
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName) {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }




        /// <summary>
        /// Starts with an empty rights list rather than null, so faitArgument can read its Count
        /// right after construction; listeDef stays null.
        /// </summary>
        public Champs() {
            _CompteurNomsChamps = 0;
            _typeChamp = 0;
            _ordreChamp = 0;
            _descriptionChamp = "";
            _nomChamp = "";
            _recherche = 0;
            _dupliquer = 0;
            _typeCategorieID = 0;
            _format = 0;
            _listeDef = null;
            paramSEI = "";
            _slRightL = new List<SElementRights>();
            _forbidOpen = false;
            _forbidModify = false;
        }

        /// <summary>
        /// Rebuilds the rights list and both flags from paramSEI. It clears them first, so repeated
        /// calls do not pile up entries, and a null or empty paramSEI leaves an empty list with
        /// both flags false.
        /// </summary>
        public void putArgument() {
            _slRightL = new List<SElementRights>();
            _forbidOpen = false;
            _forbidModify = false;
            if (paramSEI != null && paramSEI != "") {
                // Slot 4 is a comma-separated list of userID:right pairs. For "3:1,7:2" the loop
                // takes "3:1" and then "7:2", and adds two entries with _userID 3 and 7 and _right
                // 1 and 2.
                string s = getArgument(paramSEI, 4);
                if (s != "") {
                    int n = 0;
                    string t = "";
                    string u = "";
                    while (s != "") {
                        n = s.IndexOf(',');
                        if (n != -1) {
                            t = s.Substring(0, n);
                            s = s.Substring(n + 1);
                        } else {
                            t = s;
                            s = "";
                        }
                        // A piece without a colon is skipped. A non-numeric side makes int.Parse
                        // throw out of the method, leaving the entries added so far and the flags
                        // unparsed.
                        n = t.IndexOf(':');
                        if (n != -1) {
                            u = t.Substring(n + 1);
                            t = t.Substring(0, n);
                            int y = int.Parse(t);
                            int z = int.Parse(u);
                            SElementRights sr = new SElementRights();
                            sr._userID = y;
                            sr._right = z;
                            _slRightL.Add(sr);
                        }
                    }
                }
                // Slot 5 is a bit mask: 0x01 sets _forbidOpen and 0x02 sets _forbidModify. "3"
                // sets both, "2" sets only _forbidModify, and other bits are ignored.
                s = getArgument(paramSEI, 5);
                if (s != "") {
                    int fa = int.Parse(s);
                    if ((fa & (int)0x01) == 0x01) _forbidOpen = true;
                    if ((fa & (int)0x02) == 0x02) _forbidModify = true;
                }
            }
        }
        /// <summary>
        /// Inverse of putArgument: rebuilds paramSEI from the rights list and flags. paramSEI is
        /// reset to empty first, so any other argument slots it held are dropped.
        /// </summary>
        public void faitArgument() {
            paramSEI = "";
            // An empty rights list writes no slot 4 at all.
            if(_slRightL.Count != 0) {
                string s = "";
                for (int i = 0; i < _slRightL.Count; i++) {
                    if (s != "") {
                        s += ",";
                    }
                    // Each entry becomes userID:right, joined by commas; entries (3,1) and (7,2)
                    // give "3:1,7:2".
                    s += _slRightL[i]._userID.ToString() + ":" + _slRightL[i]._right.ToString();
                }
                paramSEI = addArgument(paramSEI, 4, s);
            }
            // The flags are summed into the mask that putArgument decodes: open only gives 1,
            // modify only gives 2, and both give 3. When neither is set, slot 5 is not written.
            int j = 0;
            if (_forbidOpen) j += 0x01;
            if (_forbidModify) j += 0x02;
            if(j!=0) {
                paramSEI = addArgument(paramSEI, 5, j.ToString());
            }
        }

    }
}

/*
 * Describes one scheduled sequence element: name, start and end time, schedule id, a packed
 * parameter string and a serialized list of SEItem, plus many XmlIgnore fields used while editing
 * or scheduling. faitArgument packs the editing fields into paramSE as numbered "number,value"
 * pairs joined by "¤", the same format SEItem uses. copieSElement produces a copy with zeroed ids,
 * compare tests equality down to the items, and CompareTo sorts elements by _StartTime.
 */
using System;
using System.Data.SqlServerCe;
using System.Reflection;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace QuaviZo.sources
{
    [Obfuscation(Exclude = true)]
    public class SElement : System.ComponentModel.INotifyPropertyChanged, System.IComparable
    {
        public int CompteurSE;
        public string SEName;
        public DateTime _StartTime;
        public DateTime _EndTime;
        public int ScheduleID = 0;          // on laisse 0 car SchedulID correct n'est généré qu'à la fin des new SE.
        [XmlIgnore]
        public int tempId = 0;
        // paramSE creation des flags
        public string paramSE = "";
        /// <summary>
        /// Written as argument 2 of paramSE when non-zero; jusqua likewise becomes argument 3.
        /// </summary>
        [XmlIgnore]
        public int toutesles = 0;
        [XmlIgnore]
        public int jusqua = 0;
        /// <summary>
        /// _ilEstLie, _sizeToContent and _ilEstLie1 are packed by faitArgument into argument 6 as
        /// the values 1, 2 and 4.
        /// </summary>
        [XmlIgnore]
        public bool _ilEstLie = false;
        [XmlIgnore]
        public bool _ilEstLie1 = false;
        [XmlIgnore]
        public bool _sizeToContent = false;
        [XmlIgnore]
        public int _BColor = 0;
        [XmlIgnore]
        public bool _modeCycle = false;
        [XmlIgnore]
        public bool _modeCycle1 = false;
        [XmlIgnore]
        public int lie = 0;

        /// <summary>
        /// Items of this element; serialized, copied by copieSElement and compared position by
        /// position in compare.
        /// </summary>
        public List<SEItem> _seil;

        /// <summary>
        /// Repetition values, written comma-separated as argument 4: a list of 1, 2 and 3 gives
        /// "4,1,2,3".
        /// </summary>
        [XmlIgnore]
        public List<int> repet;
        [XmlIgnore]
        public DateTime firstOldStartTime;
        [XmlIgnore]
        public DateTime firstOldEndTime;

        [XmlIgnore]
        public DateTime oldStartTime;
        [XmlIgnore]
        public DateTime _previousStartTime;
        [XmlIgnore]
        public DateTime oldEndTime;
        [XmlIgnore]
        public DateTime _previousEndTime;

        /// <summary>
        /// Serialized, but neither copied by copieSElement nor checked by compare.
        /// </summary>
        public List<SEItem> _seilLie;
        [XmlIgnore]
        public List<SElement> SElementLie = null; // liste de SElement lié à celui-ci
        [XmlIgnore]
        public int modeLiaison = 0;                 // 0=mode devant est accolé derrière
                                                    // 1=mode decondlié au dernier lié 
                                                    // 2=mode dirigé (définition donnée par le lien
        [XmlIgnore]
        public int numModeLiaison = 0;              // 0 => 1er de la liste (default) 
                                                    // 1 => 2e dans liste
                                                    // 2 => 3e dans liste
                                                    // etc

        [XmlIgnore]
        public int _totalDuration;

        [XmlIgnore]
        public int scheduleLevel = 0;               // attribut de scheduleur => temporaire/inscrit (utilisé pendant le chargement des programmations)
        [XmlIgnore]
        public List<SElementRights> _seRightL;           // liste des utilisateurs et de leurs droits sur cet SE
        // événement PropertyChanged
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        // and the OnPropertyChanged method
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// Sets the four start and end dates to midnight on 1 January 1900 and creates _seil,
        /// _seilLie and _seRightL, which faitArgument, copieSElement and compare then use without
        /// null checks.
        /// </summary>
        public SElement()
        {
            _StartTime = new DateTime(1900,1,1,0,0,0);
            _EndTime = new DateTime(1900, 1, 1, 0, 0, 0);
            _previousEndTime = new DateTime(1900, 1, 1, 0, 0, 0);
            _previousStartTime = new DateTime(1900, 1, 1, 0, 0, 0);
            CompteurSE = 0;
            _totalDuration = 0;
            paramSE = "";
            lie = 0;
            modeLiaison = 0;
            numModeLiaison = 0;
            _seil = new List<SEItem>();
            _seilLie = new List<SEItem>();
            _seRightL = new List<SElementRights>();
        }

        #region IComparable Members

        /// <summary>
        /// Sorts ascending by _StartTime; obj must be a non-null SElement.
        /// </summary>
        int System.IComparable.CompareTo(object obj)
        {
            SElement se = (SElement)obj;
            if (se._StartTime > _StartTime) return -1;
            else if (se._StartTime < _StartTime) return 1;
            else return 0; // pour descendant, renvoyer 1 si mi > et -1 si mi<
        }

        #endregion

        /// <summary>
        /// Copies name, times, paramSE and _totalDuration with CompteurSE and ScheduleID set to 0,
        /// and copies each item with CompteurSEI and SEID also zeroed. _seilLie, the rights list
        /// and the other working fields are not copied, though rights already encoded in paramSE
        /// travel with it.
        /// </summary>
        public SElement copieSElement()
        {
            SElement se1 = new SElement();
            se1.CompteurSE = 0;
            se1.SEName = this.SEName;
            se1._StartTime = this._StartTime;
            se1._EndTime = this._EndTime;
            se1.ScheduleID = 0;
            se1.paramSE = this.paramSE;
            se1._totalDuration = this._totalDuration;
            

            int num = this._seil.Count;
            if (num > 0)
            {
                for (int i = 0; i < num; i++)
                {
                    SEItem sei = this._seil[i];
                    SEItem sei1 = sei.copieSEItem();
                    sei1.CompteurSEI = 0;
                    sei1.SEID = 0;

                    se1._seil.Add(sei1);
                }
            }
            return (se1);
        }
        /// <summary>
        /// Adds arguments in ascending key order 1 to 10, which the early stop in
        /// SEItem.getArgument depends on; zero, false, null and empty values are left out.
        /// </summary>
        public void faitArgument()
        {
            // 1 vaut 1,0
            // 2 vaut 1,xxxxx          toutesles
            // 3 vaut 1,1
            // 4 vaut 1,2,3
            string res = "";

            if (_modeCycle)
            {
                res = addArgument(res, 1, "1");
            }
            if (toutesles != 0)
            {
                res = addArgument(res, 2, toutesles.ToString());
            }
            if (jusqua != 0)
            {
                res = addArgument(res, 3, jusqua.ToString());
            }       
            // The list value holds commas, but a reader that splits only at the first comma after
            // the key, as SEItem.getArgument does, still gets the whole list up to the next "¤".
            if (repet != null && repet.Count > 0)
            {
                string s = "";
                for (int i = 0; i < repet.Count; i++)
                {
                    if (s == "") s = repet[i].ToString();
                    else s = s + "," + repet[i].ToString();
                }
                res = addArgument(res, 4, s);
            }
            if (_BColor != 0)
            {
                res = addArgument(res, 5, _BColor.ToString());
            }
            // With all three flags set, a is 1 + 4 + 2 = 7 and the pair written is "6,7".
            int a = 0;
            if (_ilEstLie) a++;
            if (_ilEstLie1) a += 4;
            if (_sizeToContent) a += 2;
            if (a != 0)
            {
                res = addArgument(res, 6, a.ToString());
            }
            if (_modeCycle1)
            {
                res = addArgument(res, 7, "1");
            }
            if (lie != 0)
            {
                res = addArgument(res, 8, lie.ToString());
            }
            // Packs both link values into one number: modeLiaison 2 with numModeLiaison 1 gives
            // 201. It decodes unambiguously only while numModeLiaison stays below 100.
            int b = modeLiaison * 100 + numModeLiaison;
            if (b != 0)
            {
                res = addArgument(res, 9, b.ToString());
            }
            // operation 10
            if (_seRightL.Count != 0)
            {
                string s = "";
                for (int i = 0;i<_seRightL.Count;i++)
                {
                    if (s != "")
                    {
                        s += ",";
                    }
                    s += _seRightL[i]._userID.ToString()+":"+_seRightL[i]._right.ToString();
                }
                res = addArgument(res, 10, s);
            }
            paramSE = res;
        }
        public string addArgument(string source, int num, string arg)
        {
 
            if (source == null) source = "";
            

            if (arg == null || arg == "") return source;

            if (source == "") return (source + num.ToString() + "," + arg);
            return (source + "¤" + num.ToString() + "," + arg);
        }

        /// <summary>
        /// Compares the serialized fields and then the items position by position; returns false
        /// for null, a differing field or a different item count.
        /// </summary>
        public bool compare(SElement mi)
        {
            bool ok = true;
            try
            {
                if (mi == null) return false; // une fonction comparant à un objet null devrait faire false ?
                if (CompteurSE != mi.CompteurSE) return false;
                if (SEName != mi.SEName) return false;
                if (_StartTime != mi._StartTime) return false;
                // A differing end time is tolerated when this element's _sizeToContent is set; the
                // flag of mi is not consulted.
                if (_EndTime != mi._EndTime)
                {
                    if (!_sizeToContent)
                        return (false);
                }

                if (ScheduleID != mi.ScheduleID) return false;
                if (paramSE != mi.paramSE) return false;
                if (_seil != null && mi._seil == null) return false;
                if (_seil == null && mi._seil != null) return false;
                if (_seil != null && mi._seil != null)
                {
                    // liste de séquence
                    if (_seil.Count != mi._seil.Count) return (false);
                    for (int i = 0; i < _seil.Count; i++)
                    {
                        // A null item in this list skips the check at that position.
                        if (_seil[i] != null)
                            if (!_seil[i].compare(mi._seil[i]))
                                return false;
                    }
                }
            }
            catch { }

            return ok;
        }
    }
}

/*
 * Holds one schedule group, with the fields an XmlSerializer saves, a set of properties that raise
 * PropertyChanged for binding, and code that packs rights lists, flags and statistics settings
 * into the single paramSEI string. All three rights/stats items are XmlIgnore, so they only
 * persist through paramSEI: faitArgument has to run before saving, and putArgument after loading,
 * to rebuild them. compare, compareForProperties and copyForCompare support change detection by
 * snapshotting and re-checking field values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Reflection;

namespace QuaviZo.sources
{
    [Obfuscation(Exclude = true)]
    public class ScheduleGroups : basicParametersClass, INotifyPropertyChanged
    {
        //Propriétés à sauvegarder
        public int compteur;
        /// <summary>
        /// Public fields with no XmlIgnore attribute, like this one and those down to lastModified,
        /// are the ones XmlSerializer writes.
        /// </summary>
        public string stringForSavingGroup = "";
        public int level;
        /// <summary>
        /// Backing fields such as _name, _duration and _seil are public and not ignored, so they
        /// carry the saved value while their wrapping properties are XmlIgnore and are not
        /// serialized twice.
        /// </summary>
        public string _name;
        public int company_ID;
        public int dirType=0;
        public int _duration;
        public List<SEItem> _seil;
        public string title;
        public string description;
        public string paramSEI;
        public string condSEI;
        public bool loaded = false;
        public DateTime lastModified;

        //Propriétés pas à sauvegarder
        [XmlIgnore()] public string statsConfig;
        [XmlIgnore()] public int jobStats;
        [XmlIgnore()] public List<SElementRights> slRightL1;
        /// <summary>
        /// Backing list for slRightL, filled from argument slot 1 of paramSEI; slRightL1 is filled
        /// the same way from slot 3.
        /// </summary>
        [XmlIgnore()] public List<SElementRights> _slRightL;
        [XmlIgnore()] public List<SEItem> _seilo;
        [XmlIgnore()] public bool IsExpanded;
        [XmlIgnore()] public bool IsSelected;
        [XmlIgnore()] public bool change;
        /// <summary>
        /// Numeric value kept in argument slot 2 of paramSEI; 0 means the slot is left out when
        /// saving.
        /// </summary>
        [XmlIgnore()] public int Flags = 0;

        /// <summary>
        /// Setters of slRightL, duration, seil and name raise PropertyChanged with the property
        /// name; writing the underscore field directly skips the notification.
        /// </summary>
        [XmlIgnore()]
        public List<SElementRights> slRightL   // property
        {
            get { return _slRightL; }       // get method
            set
            {
                _slRightL = value;
                OnPropertyChanged("slRightL");
            }
        }

        [XmlIgnore()]
        public int duration   // property
        {
            get { return _duration; }       // get method
            set
            {
                _duration = value;
                OnPropertyChanged("duration");
            }
        }

        [XmlIgnore()]
        public List<SEItem> seil   // property
        {
            get { return _seil; }       // get method
            set
            {
                _seil = value;
                OnPropertyChanged("seil");
            }
        }


        [XmlIgnore()]
        public string name   // property
        {
            get { return _name; }       // get method
            set
            {
                _name = value;
                OnPropertyChanged("name");
            }
        }




        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when at least one handler is attached.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }







        /// <summary>
        /// Setting seil and slRightL through their properties raises PropertyChanged, which does
        /// nothing here because no handler can be attached yet.
        /// </summary>
        public ScheduleGroups()
        {
            compteur = 0;
            _duration = 0;
            change = false;
            seil = new List<SEItem>();
            _seilo = new List<SEItem>();
            title = "";
            description = "";
            paramSEI = "";
            Flags = 0;
            condSEI = "";
            slRightL = new List<SElementRights>();
            slRightL1 = new List<SElementRights>();
            statsConfig = "";
            jobStats = 0;
            // Starts with a fixed early date instead of leaving DateTime's default.
            lastModified = new DateTime(1900, 1, 1);
        }

        /// <summary>
        /// Rebuilds the rights lists, Flags, jobStats and statsConfig from paramSEI, resetting them
        /// first so a missing slot leaves the default value.
        /// </summary>
        public void putArgument()
        {
            // Assigns the backing field, so binding listeners get no slRightL change notice.
            _slRightL = new List<SElementRights>();
            slRightL1 = new List<SElementRights>();
            Flags = 0;
            statsConfig = "";
            jobStats = 0;
            if (paramSEI != null & paramSEI != "")
            {
                // Slot 1 holds comma-separated userID:right pairs; for example "12:3,45:1" yields
                // two entries, user 12 with right 3 and user 45 with right 1.
                string args = basicParametersClass.getArgument(paramSEI, 1);
                if (args != "")
                {
                    int i = 0;
                    string arg = "";
                    string arg2 = "";
                    while (args != "")
                    {
                        // Takes the text up to the next comma as one pair; the last pair has no
                        // comma and consumes the rest.
                        i = args.IndexOf(',');

                        if (i != -1)
                        {
                            arg = args.Substring(0, i);
                            args = args.Substring(i + 1);
                        }
                        else
                        {
                            arg = args;
                            args = "";
                        }

                        i = arg.IndexOf(':');
                        // A piece without a colon is skipped; a piece whose parts are not integers
                        // makes int.Parse throw, and that exception leaves this method.
                        if (i != -1)
                        {
                            arg2 = arg.Substring(i + 1);
                            arg = arg.Substring(0, i);
                            int iduser = int.Parse(arg);

                            int right = int.Parse(arg2);
                            SElementRights sr = new SElementRights();
                            sr._userID = iduser;
                            sr._right = right;
                            _slRightL.Add(sr);
                        }
                    }
                }

                args = basicParametersClass.getArgument(paramSEI, 2);
                if (args != "")
                {
                    // An unparsable slot 2 is swallowed and Flags stays 0.
                    try
                    {
                        Flags = int.Parse(args);
                    }
                    catch
                    {
                    }
                }

                // Slot 3 uses the same pair format as slot 1 but fills slRightL1.
                args = basicParametersClass.getArgument(paramSEI, 3);
                if (args != "")
                {
                    int i = 0;
                    string arg = "";
                    string arg2 = "";
                    while (args != "")
                    {
                        i = args.IndexOf(',');
                        if (i != -1)
                        {
                            arg = args.Substring(0, i);
                            args = args.Substring(i + 1);
                        }
                        else
                        {
                            arg = args;
                            args = "";
                        }

                        i = arg.IndexOf(':');
                        if (i != -1)
                        {
                            arg2 = arg.Substring(i + 1);
                            arg = arg.Substring(0, i);
                            int iduser = int.Parse(arg);

                            int right = int.Parse(arg2);
                            SElementRights sr = new SElementRights();
                            sr._userID = iduser;
                            sr._right = right;
                            slRightL1.Add(sr);
                        }
                    }
                }

                args = basicParametersClass.getArgument(paramSEI, 4);
                if (args != "")
                {
                    // Unlike Flags, a non-integer slot 4 is not caught and propagates to the
                    // caller.
                    jobStats = int.Parse(args);
                }

                statsConfig = basicParametersClass.getArgument(paramSEI, 5);

            }
        }


        /// <summary>
        /// Inverse of putArgument: clears paramSEI and adds each slot only when it carries a
        /// non-default value, so an empty list, a zero number or an empty statsConfig produces no
        /// slot.
        /// </summary>
        public void faitArgument()
        {
            paramSEI = "";
            // Both rights lists must be non-null here; the constructor and putArgument always set
            // them.
            if (_slRightL.Count != 0)
            {
                string s = "";
                for (int i = 0; i < _slRightL.Count; i++)
                {
                    if (s != "") { s = s + ","; }
                    // Writes each pair as userID:right joined by commas, the same format
                    // putArgument splits.
                    s = s + _slRightL[i]._userID + ":" + _slRightL[i]._right;
                }

                paramSEI = basicParametersClass.addArgument(paramSEI, 1, s);
            }
            if (Flags != 0) paramSEI = basicParametersClass.addArgument(paramSEI, 2, Flags.ToString());
            if (slRightL1.Count != 0)
            {
                string s = "";
                for (int i = 0; i < slRightL1.Count; i++)
                {
                    if (s != "") { s = s + ","; }
                    s = s + slRightL1[i]._userID + ":" + slRightL1[i]._right;
                }

                paramSEI = basicParametersClass.addArgument(paramSEI, 3, s);
            }
            if (jobStats != 0)
            {
                paramSEI = basicParametersClass.addArgument(paramSEI, 4, jobStats.ToString());
            }
            if (statsConfig != "")
            {
                paramSEI = basicParametersClass.addArgument(paramSEI, 5, statsConfig);
            }

        }


        /// <summary>
        /// Field-by-field equality including stringForSavingGroup, loaded and the seil items;
        /// lastModified and the XmlIgnore fields are not compared.
        /// </summary>
        public bool compare(ScheduleGroups mi)
        {


            try
            {
                if (mi == null) return false;
                if (compteur != mi.compteur) return false;
                if (level != mi.level) return false;
                if (_name != mi._name) return false;
                if (company_ID != mi.company_ID) return false;
                if (dirType != mi.dirType) return false;
                if (_duration != mi._duration) return false;
                if (title != mi.title) return false;
                if (description != mi.description) return false;
                if (paramSEI != mi.paramSEI) return false;
                if (condSEI != mi.condSEI) return false;
                if (stringForSavingGroup != mi.stringForSavingGroup) return false;
                if (loaded != mi.loaded) return false;

                // Null seil on exactly one side means different; null on both sides counts as
                // equal.
                if (_seil != null & mi._seil == null) return false;
                if (_seil == null & mi._seil != null) return false;
                if (_seil != null & mi._seil != null)
                {

                    if (_seil.Count != mi._seil.Count) return false;
                    for (int i = 0; i < _seil.Count; i++)
                    {
                        // A null item on this side is not compared, whatever the other list holds
                        // at that index; non-null items are checked with SEItem.compare.
                        if (_seil[i] != null)
                            if (!_seil[i].compare(mi._seil[i])) return false;
                    }
                }

            }
            catch
            {
            }
            // Reached both when every check matched and when any check threw, because the catch
            // block is empty.
            return true;
        }

        /// <summary>
        /// Checks the same scalar fields as compare but leaves out stringForSavingGroup, loaded and
        /// the seil list; these are the exact fields copyForCompare copies.
        /// </summary>
        public bool compareForProperties(ScheduleGroups mi)
        {

            try
            {
                if (mi == null) return false;
                if (compteur != mi.compteur) return false;
                if (level != mi.level) return false;
                if (_name != mi._name) return false;
                if (company_ID != mi.company_ID) return false;
                if (dirType != mi.dirType) return false;
                if (_duration != mi._duration) return false;
                if (title != mi.title) return false;
                if (description != mi.description) return false;
                if (paramSEI != mi.paramSEI) return false;
                if (condSEI != mi.condSEI) return false;

            }
            catch
            {
            }
            return true;
        }


        /// <summary>
        /// Builds a snapshot with the fields compareForProperties checks; everything else keeps
        /// constructor defaults, so compare on a copy may differ even when compareForProperties
        /// matches.
        /// </summary>
        public ScheduleGroups copyForCompare()
        {
            ScheduleGroups sc = new ScheduleGroups();
            try
            {
                sc.compteur = compteur;
                sc.level = level;
                sc._name = _name;
                sc.company_ID = company_ID;
                sc.dirType = dirType;
                sc._duration = _duration;
                sc.title = title;
                sc.description = description;
                sc.paramSEI = paramSEI;
                sc.condSEI = condSEI;
            }
            catch
            {
            }
            return sc;

        }

    }
}

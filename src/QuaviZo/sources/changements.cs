/*
 * Plain data classes that hold search settings, search-result rows, shared folders, zones, log
 * lines, encoding jobs and channel descriptions, with no logic beyond formatting and change
 * notification. Most classes keep their state in public underscore fields, which XmlSerializer
 * writes, and wrap them in [XmlIgnore] properties, so each value is stored once while bindings see
 * PropertyChanged events. Search presets have a text round trip:
 * RechercheElementInfoPreset.faitArgument stores the name, a count and one comma-joined string per
 * criterion into numbered slots through inherited helpers, and metArgument reads those slots back
 * in the same order. RecherchePourDataGrid only returns values after initialiseDatas has sized its
 * arrays; until then its getters return defaults.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Net.Http;
using System.Reflection;
using System.Security.Policy;
using System.Xml.Serialization;

namespace QuaviZo.sources
{
    /// <summary>
    /// Three integer values, each 0 until set, which changements collects in its m_changementsBase
    /// list.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class changementsBase
    {
        public int type = 0;
        public int id = 0;
        public int IDMachine = 0;
    }
    /// <summary>
    /// Every list starts as null rather than empty, so code reading a changements instance must
    /// check each list before iterating it; XmlSerializer omits a null list, and a missing element
    /// leaves the field null after reading.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class changements
    {
        public List<Schedule> sl = null;
        public List<ScheduleLevels> list_sll = null;
        public List<ScheduleGroups> list_sgl = null;
        public List<MediaItems> list_mil = null;
        public List<Champs> m_nomsChamps = null;
        public List<rensCategory> m_rensCategory = null;
        public List<RensListeDef> m_RensListeDef = null;
        public List<changementsBase> m_changementsBase = null;
    }




    //==================================================================
    // Classes used to save and find a research preset
    //==================================================================
    [Obfuscation(Exclude = true)]
    public class RechercheElementInfoPresetElt: basicParametersClass    
    {
        /// <summary>
        /// The ten fields from _CompteurNomsChamps to _andOr are the ones faitArgument writes and
        /// metArgument reads. Their order in the string puts _textToSearch before _dt, which
        /// differs from the order they are declared in here.
        /// </summary>
        public int _CompteurNomsChamps = 0;
        public int _critere = 0;
        public int _type = 0;
        public int _categorie = 0;
        public int _compteurRens = 0;
        /// <summary>
        /// This defaults to the moment the object is created, and metArgument keeps that value when
        /// the date slot is missing, empty or fails to parse.
        /// </summary>
        public DateTime _dt = DateTime.Now;
        public string _textToSearch = "";
        public int _numToSearch = 0;
        public int _sort = 0;
        public int _andOr = 0;
        public string presetName = "";
        /// <summary>
        /// Holds the message of the most recently caught exception from faitArgument or
        /// metArgument; nothing clears it after a later call succeeds.
        /// </summary>
        public string error = "";
        /// <summary>
        /// Joins the ten fields with commas and returns them as one string, for example
        /// "2,1,0,4,0,abc,5/3/yyyy,7,-1,0" for counter 2, criterion 1, type 0, category 4, counter
        /// 0, text "abc", a date on day 5 of month 3, number 7, sort -1 and and/or 0 (yyyy being
        /// the year). The text is inserted as it stands, with no quoting. If anything throws, error
        /// gets the message and the part built so far is returned.
        /// </summary>
        public string faitArgument()
        {
            string str1 = "";
            try
            {
                str1 = _CompteurNomsChamps.ToString();
                str1 = str1 + "," + _critere;
                str1 = str1 + "," + _type;
                str1 = str1 + "," + _categorie;
                str1 = str1 + "," + _compteurRens;
                str1 = str1 + "," + _textToSearch;
                // Day and month are written without zero padding, so day 5 of month 3 becomes
                // "5/3/" followed by the year, which is what the "d/M/yyyy" pattern in metArgument
                // accepts.
                str1 = str1 + "," + _dt.Day + "/" + _dt.Month + "/" + _dt.Year;
                str1 = str1 + "," + _numToSearch;
                str1 = str1 + "," + _sort;
                str1 = str1 + "," + _andOr;
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            return str1;
        }
        /// <summary>
        /// Reads the string made by faitArgument back into the fields, one sub-argument per field,
        /// in the same order. An empty param changes nothing. Fields whose slot lies past the
        /// number of sub-arguments keep their current values, so a short string only fills the
        /// leading fields.
        /// </summary>
        public void metArgument(string param)
        {
            if(param != "")
            {
                try
                {
                    // The inherited helper counts the sub-arguments. Each block below passes this
                    // count together with the index to getSubArgument.
                    int nbargs = basicParametersClass.getNumberOfArgument(param);

                    if (nbargs > 0)
                    {
                        // current starts at 0, so this first check always passes once nbargs is
                        // positive. Each block increments current after reading, so the k-th block
                        // reads the sub-argument at index k.
                        int current = 0;
                        if (current < nbargs)
                        {
                            string strValCompteurNoms = basicParametersClass.getSubArgument(param, current, nbargs);
                            current++;
                            if (strValCompteurNoms != "")
                            {
                                // An empty slot leaves the field alone, but text that is not a
                                // number makes int.Parse throw into the outer catch. All the
                                // remaining fields are then skipped and keep their old values.
                                _CompteurNomsChamps = int.Parse(strValCompteurNoms);
                            }
                        }
                        if (current < nbargs)
                        {
                            string strValeurCritere = basicParametersClass.getSubArgument(param, current, nbargs);
                            current++;
                            if (strValeurCritere != "")
                            {
                                _critere = int.Parse(strValeurCritere);
                            }
                        }
                        if (current < nbargs)
                        {
                            string strValeurType = basicParametersClass.getSubArgument(param, current, nbargs);
                            current++;
                            if (strValeurType != "")
                            {
                                _type = int.Parse(strValeurType);
                            }
                        }
                        if (current < nbargs)
                        {
                            string strValeurCategorie = basicParametersClass.getSubArgument(param, current, nbargs);
                            current++;
                            if (strValeurCategorie != "")
                            {
                                _categorie = int.Parse(strValeurCategorie);
                            }
                        }
                        if (current < nbargs)
                        {
                            string strValeurRens = basicParametersClass.getSubArgument(param, current, nbargs);
                            current++;
                            if (strValeurRens != "")
                            {
                                _compteurRens = int.Parse(strValeurRens);
                            }
                        }
                        if (current < nbargs)
                        {
                            string strValeurSearch = basicParametersClass.getSubArgument(param, current, nbargs);
                            current++;
                            // Unlike the numeric fields, the text is assigned even when the
                            // sub-argument is empty, so an empty slot clears any earlier search
                            // text.
                            _textToSearch = strValeurSearch;
                        }
                        if (current < nbargs)
                        {
                            string strValeurDateTime = basicParametersClass.getSubArgument(param, current, nbargs);
                            current++;
                            if (strValeurDateTime != "")
                            {
                                try
                                {
                                    // The fr-FR culture with the exact "d/M/yyyy" pattern reads
                                    // both one-digit and two-digit days and months. A failure only
                                    // sets error and keeps the previous _dt, because this try
                                    // block is separate from the outer one.
                                    System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo("fr-FR");
                                    _dt = DateTime.ParseExact(strValeurDateTime, "d/M/yyyy", ci);
                                }
                                catch (Exception e) { error = e.Message; }
                            }
                        }
                        if (current < nbargs)
                        {
                            string strValeurnumToSearch = basicParametersClass.getSubArgument(param, current, nbargs);
                            current++;
                            try
                            {
                                // The last three numbers each have their own try block, so a bad
                                // value sets error and the next field is still read. An empty slot
                                // is not skipped here: int.Parse throws on it, error is set and
                                // the field keeps its previous value.
                                _numToSearch = int.Parse(strValeurnumToSearch);
                            }
                            catch (Exception e) { error = e.Message; }
                        }
                        if (current < nbargs)
                        {
                            string strValeursort = basicParametersClass.getSubArgument(param, current, nbargs);
                            current++;
                            try
                            {
                                _sort = int.Parse(strValeursort);
                            }
                            catch (Exception e) { error = e.Message; }
                        }
                        if (current < nbargs)
                        {
                            string strValeurandOr = basicParametersClass.getSubArgument(param, current, nbargs);
                            current++;
                            try
                            {
                                _andOr = int.Parse(strValeurandOr);
                            }
                            catch (Exception e) { error = e.Message; }
                        }
                    }
                }
                catch (Exception e) { error = e.Message; }
            }
        }
    }
    /// <summary>
    /// A named search preset made of several criteria, saved as one argument string through the
    /// inherited addArgument and getArgument slot helpers.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class RechercheElementInfoPreset : basicParametersClass
    {
        /// <summary>
        /// Starts as an empty list, so faitArgument on a new preset writes a count of 0.
        /// </summary>
        public List<RechercheElementInfoPresetElt> elt = new List<RechercheElementInfoPresetElt>();
        public string presetName = "";
        /// <summary>
        /// Slot 1 holds presetName, slot 2 the number of criteria and slots 3 onward the criteria.
        /// With two criteria, for example, the slots are 1, 2, 3 and 4, and metArgument reads the
        /// same numbers back.
        /// </summary>
        public string faitArgument()
        {
            string ret = "";

            try
            {
                ret = addArgument(ret, 1, presetName);
                ret = addArgument(ret, 2, elt.Count.ToString());
                for (int i = 0; i < elt.Count; i++)
                {
                    // Each criterion's own comma-joined string from
                    // RechercheElementInfoPresetElt.faitArgument becomes the value of one slot.
                    ret = addArgument(ret, 3 + i, elt[i].faitArgument());
                }
            }
            catch { }

            // The empty catch means a failure part way through returns whatever slots were added
            // before it, with no error recorded.
            return ret;
        }
        /// <summary>
        /// Rebuilds presetName and elt from a string made by faitArgument. An empty param leaves
        /// the preset unchanged, and any exception is swallowed.
        /// </summary>
        public void metArgument(string param)
        {
            try
            {
                if(param != "")
                {
                    string vals;
                    // An empty slot 1 keeps the current presetName instead of clearing it.
                    vals = basicParametersClass.getArgument(param, 1);
                    if (vals != "")
                    {
                        presetName = vals;
                    }

                    int nb = 0;
                    // A missing or empty count gives nb = 0, so the list below is replaced by an
                    // empty one. A count that is not a number throws before elt is replaced, which
                    // leaves the old list in place.
                    vals = basicParametersClass.getArgument(param, 2);
                    if (vals != "")
                    {
                        nb = int.Parse(vals);
                    }
                    // The list is replaced rather than appended to, so loading a preset discards
                    // the criteria held before.
                    elt = new List<RechercheElementInfoPresetElt>();
                    for(int i=0; i < nb; i++)
                    {
                        vals = basicParametersClass.getArgument(param, 3 + i);
                        // Empty criterion slots are skipped, so elt can end up with fewer entries
                        // than the stored count. Each entry's parse errors stay in that entry's
                        // own error field.
                        if (vals != "")
                        {
                            RechercheElementInfoPresetElt tmp = new RechercheElementInfoPresetElt();
                            tmp.metArgument(vals);
                            elt.Add(tmp);
                        }
                    }
                }

            }
            catch { }
        }

    }



    //----------------------------------------------------------
    // Research datagrid result
    //----------------------------------------------------------
    [Obfuscation(Exclude = true)]
    public class RecherchePourDataGrid : INotifyPropertyChanged
    {
        /// <summary>
        /// The arrays below hold one value per result column for each of four kinds: number, flag,
        /// text and date. numCols records how many columns initialiseDatas allocated.
        /// </summary>
        public MediaItems _mi;
        public int[] num;
        public bool[] mybool;
        public string[] datas;
        public DateTime[] mdate;
        public int numCols;

        /// <summary>
        /// The only property here whose setter stores a value; it raises PropertyChanged("mi") on
        /// every assignment, even when the value is unchanged.
        /// </summary>
        [XmlIgnore]
        public MediaItems mi
        {
            get
            {
                return _mi;
            }
            set
            {
                _mi = value;
                OnPropertyChanged("mi");
            }
        }

        /// <summary>
        /// num0 to num9, bool0 to bool9, datas0 to datas9 and mdate0 to mdate9 expose the first ten
        /// array slots as separate properties for column binding. Each getter checks numCols first,
        /// so after initialiseDatas(3), num2 returns num[2] while num3 returns 0 without touching
        /// the array, and before initialisation every getter returns its default.
        /// </summary>
        [XmlIgnore]
        public int num0
        {
            get
            {
                if (numCols > 0) return num[0]; else return 0;
            }
            // The setter is empty, so values written through binding are dropped. Cells change
            // only through the num, mybool, datas and mdate arrays.
            set
            {
            }
        }
        [XmlIgnore]
        public int num1
        {
            get
            {
                if (numCols > 1) return num[1]; else return 0;
            }
            set
            {
            }
        }
        [XmlIgnore]
        public int num2
        {
            get
            {
                if (numCols > 2) return num[2]; else return 0;
            }
            set
            {
            }
        }
        [XmlIgnore]
        public int num3
        {
            get
            {
                if (numCols > 3) return num[3]; else return 0;
            }
            set
            {
            }
        }
        [XmlIgnore]
        public int num4
        {
            get
            {
                if (numCols > 4) return num[4]; else return 0;
            }
            set
            {
            }
        }
        [XmlIgnore]
        public int num5
        {
            get
            {
                if (numCols > 5) return num[5]; else return 0;
            }
            set
            {
            }
        }
        [XmlIgnore]
        public int num6
        {
            get
            {
                if (numCols > 6) return num[6]; else return 0;
            }
            set
            {
            }
        }
        [XmlIgnore]
        public int num7
        {
            get
            {
                if (numCols > 7) return num[7]; else return 0;
            }
            set
            {
            }
        }
        [XmlIgnore]
        public int num8
        {
            get
            {
                if (numCols > 8) return num[8]; else return 0;
            }
            set
            {
            }
        }
        [XmlIgnore]
        public int num9
        {
            get
            {
                if (numCols > 9) return num[9]; else return 0;
            }
            set
            {
            }
        }
        /// <summary>
        /// Same guard as the num getters, with false as the value for a column at or beyond
        /// numCols.
        /// </summary>
        [XmlIgnore]
        public bool bool0
        {
            get
            {
                if (numCols > 0) return mybool[0]; else return false;
            }
            set
            {
            }
        }
        [XmlIgnore]
        public bool bool1
        {
            get
            {
                if (numCols > 1) return mybool[1]; else return false;
            }
            set
            {
            }
        }
        [XmlIgnore]
        public bool bool2
        {
            get
            {
                if (numCols > 2) return mybool[2]; else return false;
            }
            set
            {
            }
        }
        [XmlIgnore]
        public bool bool3
        {
            get
            {
                if (numCols > 3) return mybool[3]; else return false;
            }
            set
            {
            }
        }
        [XmlIgnore]
        public bool bool4
        {
            get
            {
                if (numCols > 4) return mybool[4]; else return false;
            }
            set
            {
            }
        }
        [XmlIgnore]
        public bool bool5
        {
            get
            {
                if (numCols > 5) return mybool[5]; else return false;
            }
            set
            {
            }
        }
        [XmlIgnore]
        public bool bool6
        {
            get
            {
                if (numCols > 6) return mybool[6]; else return false;
            }
            set
            {
            }
        }
        [XmlIgnore]
        public bool bool7
        {
            get
            {
                if (numCols > 7) return mybool[7]; else return false;
            }
            set
            {
            }
        }
        [XmlIgnore]
        public bool bool8
        {
            get
            {
                if (numCols > 8) return mybool[8]; else return false;
            }
            set
            {
            }
        }
        [XmlIgnore]
        public bool bool9
        {
            get
            {
                if (numCols > 9) return mybool[9]; else return false;
            }
            set
            {
            }
        }

        /// <summary>
        /// Same guard, with "" as the value for a column at or beyond numCols.
        /// </summary>
        [XmlIgnore]
        public string datas0
        {
            get
            {
                if (numCols > 0) return datas[0]; else return "";
            }
            set
            {
            }
        }
        [XmlIgnore]
        public string datas1
        {
            get
            {
                if (numCols > 1) return datas[1]; else return "";
            }
            set
            {
            }
        }
        [XmlIgnore]
        public string datas2
        {
            get
            {
                if (numCols > 2) return datas[2]; else return "";
            }
            set
            {
            }
        }
        [XmlIgnore]
        public string datas3
        {
            get
            {
                if (numCols > 3) return datas[3]; else return "";
            }
            set
            {
            }
        }
        [XmlIgnore]
        public string datas4
        {
            get
            {
                if (numCols > 4) return datas[4]; else return "";
            }
            set
            {
            }
        }
        [XmlIgnore]
        public string datas5
        {
            get
            {
                if (numCols > 5) return datas[5]; else return "";
            }
            set
            {
            }
        }

        [XmlIgnore]
        public string datas6
        {
            get
            {
                if (numCols > 6) return datas[6]; else return "";
            }
            set
            {
            }
        }

        [XmlIgnore]
        public string datas7
        {
            get
            {
                if (numCols > 7) return datas[7]; else return "";
            }
            set
            {
            }
        }

        [XmlIgnore]
        public string datas8
        {
            get
            {
                if (numCols > 8) return datas[8]; else return "";
            }
            set
            {
            }
        }

        [XmlIgnore]
        public string datas9
        {
            get
            {
                if (numCols > 9) return datas[9]; else return "";
            }
            set
            {
            }
        }

        [XmlIgnore]
        public DateTime mdate0
        {
            get
            {
                // Like the num, bool and datas getters, the date getters are guarded by numCols.
                if (numCols > 0) return mdate[0]; else return new DateTime(1900, 1, 1);
            }
            set
            {
            }
        }
        [XmlIgnore]
        public DateTime mdate1
        {
            get
            {
                if (numCols > 1) return mdate[1]; else return new DateTime(1900, 1, 1);
            }
            set
            {
            }
        }
        [XmlIgnore]
        public DateTime mdate2
        {
            get
            {
                if (numCols > 2) return mdate[2]; else return new DateTime(1900, 1, 1);
            }
            set
            {
            }
        }
        [XmlIgnore]
        public DateTime mdate3
        {
            get
            {
                if (numCols > 3) return mdate[3]; else return new DateTime(1900, 1, 1);
            }
            set
            {
            }
        }
        [XmlIgnore]
        public DateTime mdate4
        {
            get
            {
                if (numCols > 4) return mdate[4]; else return new DateTime(1900, 1, 1);
            }
            set
            {
            }
        }
        [XmlIgnore]
        public DateTime mdate5
        {
            get
            {
                if (numCols > 5) return mdate[5]; else return new DateTime(1900, 1, 1);
            }
            set
            {
            }
        }
        [XmlIgnore]
        public DateTime mdate6
        {
            get
            {
                if (numCols > 6) return mdate[6]; else return new DateTime(1900, 1, 1);
            }
            set
            {
            }
        }
        [XmlIgnore]
        public DateTime mdate7
        {
            get
            {
                if (numCols > 7) return mdate[7]; else return new DateTime(1900, 1, 1);
            }
            set
            {
            }
        }
        [XmlIgnore]
        public DateTime mdate8
        {
            get
            {
                if (numCols > 8) return mdate[8]; else return new DateTime(1900, 1, 1);
            }
            set
            {
            }
        }
        [XmlIgnore]
        public DateTime mdate9
        {
            get
            {
                if (numCols > 9) return mdate[9]; else return new DateTime(1900, 1, 1);
            }
            set
            {
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when a handler is attached.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// Sets a property by name through TypeDescriptor and raises PropertyChanged for that name.
        /// </summary>
        public void SetPropertyValue(string propertyName, object value)
        {
            System.ComponentModel.PropertyDescriptor propertyDescriptor =
                TypeDescriptor.GetProperties(this)[propertyName];

            // An unknown name returns silently, and an equal value returns without an event.
            // object.Equals compares boxed values such as ints by value. For the read-only column
            // properties SetValue reaches the empty setter, so the event is raised even though
            // nothing changes.
            if (propertyDescriptor == null || object.Equals(propertyDescriptor.GetValue(this), value)) return;

            propertyDescriptor.SetValue(this, value);
            OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Sizes all four arrays to col and fills them with the same defaults the getters return
        /// beyond numCols: 0, false, "" and 1900-01-01. Calling it again discards the previous
        /// values, and no PropertyChanged event is raised. A negative col makes the array creation
        /// throw, after numCols has already been set.
        /// </summary>
        public void initialiseDatas(int col)
        {
            numCols = col;
            num = new int[col];
            mybool = new bool[col];
            datas = new string[col];
            mdate = new DateTime[col];

            for (int i = 0; i < col; i++)
            {
                num[i] = 0;
                mybool[i] = false;
                datas[i] = "";
                // The date 1900-01-01 serves as the empty date throughout this class, the value
                // both this loop and the mdate getters fall back to.
                mdate[i] = new DateTime(1900, 1, 1);
            }
        }
    };


    //----------------------------------------------------------
    // Research setup/infos
    //----------------------------------------------------------
    [Obfuscation(Exclude = true)]
    public class RechercheElementResColumn
    {
        /// <summary>
        /// A plain record with no behaviour. valDate has no initializer, so it is DateTime.MinValue
        /// until assigned.
        /// </summary>
        public int id = 0;
        public int numQuery = 0;
        public int type = 0;
        public int valNum = 0;
        public string valString = "";
        public DateTime valDate;

    }

    [Obfuscation(Exclude = true)]
    public class RechercheElementRes
    {
        public int id = 0;
        /// <summary>
        /// Null until assigned; this class never allocates the array.
        /// </summary>
        public RechercheElementResColumn[] columns;
    }

    [Obfuscation(Exclude = true)]
    public class RechercheElementInfoT
    {
        /// <summary>
        /// A plain record of a query string and four integers, each holding its initial value until
        /// set.
        /// </summary>
        public string myQuery = "";
        public int numeroChamp = 0;
        public int type = 0;
        public int sort = 0;
        public int andOr = 0;
    }

    /// <summary>
    /// One search criterion as edited in the interface. It holds the same settings as
    /// RechercheElementInfoPresetElt, but with Champs and RensListe object references in place of
    /// that class's integer counters.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class RechercheElementInfo : INotifyPropertyChanged
    {
        public Champs _mChamps = null;
        public int _critere = 0; 
        public int _type = 0;
        public int _categorie = 0;
        public RensListe _rens = null;
        public DateTime _dt = DateTime.Now;
        public string _textToSearch = "";
        public int _numToSearch = 0;
        public int _sort = 0;
        public int _andOr = 0;

        /// <summary>
        /// Like every setter in this class, it raises PropertyChanged on each assignment, whether
        /// or not the value changed.
        /// </summary>
        [XmlIgnore]
        public int critere
        {
            get 
            { 
                return _critere; 
            }
            set
            {
                _critere = value;
                OnPropertyChanged("critere");
            }
        }

        /// <summary>
        /// Shows _numToSearch as a flag: only the value -1 reads as true, so _numToSearch = 5 reads
        /// as false.
        /// </summary>
        [XmlIgnore]
        public bool myBool
        {
            get { 
                bool tmp = false;
                if (_numToSearch == -1) tmp = true;
                return tmp;
            }
            set { 
                // Setting the flag overwrites _numToSearch: true stores -1 and false stores 0, so
                // any other number held there is lost.
                _numToSearch = 0;
                try
                {
                    bool val = System.Convert.ToBoolean(value);
                    if (val) _numToSearch = -1;
                }
                catch { }
                OnPropertyChanged("myBool");
            }
        }

        /// <summary>
        /// The same -1 convention applied to _sort. Setting false stores 0.
        /// </summary>
        [XmlIgnore]
        public bool mySort
        {
            get
            {
                bool tmp = false;
                if (_sort == -1) tmp = true;
                return tmp;
            }
            set
            {
                _sort = 0;
                try
                {
                    bool val = System.Convert.ToBoolean(value);
                    if (val) _sort = -1;
                }
                catch { }
                OnPropertyChanged("mySort");
            }
        }

        /// <summary>
        /// The same -1 convention applied to _andOr. Setting false stores 0.
        /// </summary>
        [XmlIgnore]
        public bool myAndOr
        {
            get
            {
                bool tmp = false;
                if (_andOr == -1) tmp = true;
                return tmp;
            }
            set
            {
                _andOr = 0;
                try
                {
                    bool val = System.Convert.ToBoolean(value);
                    if (val) _andOr = -1;
                }
                catch { }
                OnPropertyChanged("myAndOr");
            }
        }

        [XmlIgnore]
        public int categorie
        {
            get
            {
                return _categorie;
            }
            set
            {
                _categorie = value;
                OnPropertyChanged("categorie");
            }
        }

        [XmlIgnore]
        public int type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
                OnPropertyChanged("type");
            }
        }

        /// <summary>
        /// Stores the reference as given, and null is accepted.
        /// </summary>
        [XmlIgnore]
        public Champs mChamps
        {
            get
            {
                return _mChamps;
            }
            set
            {
                _mChamps = value;
                OnPropertyChanged("mChamps");
            }
        }

        [XmlIgnore]
        public RensListe rens
        {
            get
            {
                return _rens;
            }
            set
            {
                _rens = value;
                OnPropertyChanged("rens");
            }
        }

        [XmlIgnore]
        public DateTime dt
        {
            get
            {
                return _dt;
            }
            set
            {
                _dt = value;
                OnPropertyChanged("dt");
            }
        }

        [XmlIgnore]
        public string textToSearch
        {
            get
            {
                return _textToSearch;
            }
            set
            {
                _textToSearch = value;
                OnPropertyChanged("textToSearch");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }




    //--------------------------------------------------------------------
    // Objet les repertoires communs
    //--------------------------------------------------------------------
    [Obfuscation(Exclude = true)]
    public class CommonDirInfo : INotifyPropertyChanged, IComparable
    {
        /// <summary>
        /// Only these underscore fields are serialized. _id, _idt and _rens have no wrapping
        /// properties, so changing them raises no notification.
        /// </summary>
        public bool _checked = false;
        public bool _canSave = false;
        public string _dirName = "";
        public int _id = 0;
        public string _idt = "";
        public string _rens = "";

        /// <summary>
        /// done and r are public fields marked [XmlIgnore], so they are left out of serialization
        /// and hold only runtime state.
        /// </summary>
        [XmlIgnore]
        public bool done = false;

        [XmlIgnore]
        public Room r = null;

        /// <summary>
        /// Binds the checkbox state to _checked. The setter resets the field and then stores the
        /// converted value.
        /// </summary>
        [XmlIgnore]
        public bool myBool
        {
            get
            {
                return _checked;
            }
            set
            {
                // The reset to false happens first, so if the conversion ever threw, the field
                // would be left false rather than keep its old value.
                _checked = false;
                try
                {
                    bool val = System.Convert.ToBoolean(value);
                    _checked = val;
                }
                catch { }
                OnPropertyChanged("myBool");
            }
        }
        /// <summary>
        /// Binds _canSave with the same reset-then-store pattern as myBool.
        /// </summary>
        [XmlIgnore]
        public bool myBool1
        {
            get
            {
                return _canSave;
            }
            set
            {
                _canSave = false;
                try
                {
                    bool val = System.Convert.ToBoolean(value);
                    _canSave = val;
                }
                catch { }
                OnPropertyChanged("myBool1");
            }
        }

        [XmlIgnore]
        public string dirName
        {
            get
            {
                return _dirName;
            }
            set
            {
                _dirName = value;
                OnPropertyChanged("dirName");
            }
        }



        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// Explicit interface implementation, reached only through IComparable, for example by
        /// List.Sort with the default comparer. Ordering is by _dirName. An object of another type
        /// throws InvalidCastException, and a null argument throws when _dirName is read.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
            CommonDirInfo c = (CommonDirInfo)obj;
            // String.Compare with no options uses the current culture and is case-sensitive, so
            // the sort order can vary between cultures.
            return String.Compare(this._dirName, c._dirName);
        }
    }

    [Obfuscation(Exclude = true)]
    public class MZElementInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// Only _mid, _typed, _text and _nomZone have notifying properties. The position and size
        /// fields _tx, _ty, _maxx and _maxy are serialized but raise no events when changed.
        /// </summary>
        public int _mid = 0;
        public int _typed = 0;
        public string _text = "";
        public string _nomZone = "";
        public int _numeroZone = 0;
        public int _tx = 0;
        public int _ty = 0;
        public int _maxx = 0;
        public int _maxy = 0;

        /// <summary>
        /// Marked [XmlIgnore], so this flag is never written out and is false again after
        /// deserialization.
        /// </summary>
        [XmlIgnore]
        public bool modeSpecial = false;
        
        [XmlIgnore]
        public int mid
        {
            get
            {
                return _mid;
            }
            set
            {
                _mid = value;
                OnPropertyChanged("mid");
            }
        }
        [XmlIgnore]
        public int typed
        {
            get
            {
                return _typed;
            }
            set
            {
                _typed = value;
                OnPropertyChanged("typed");
            }
        }
        [XmlIgnore]
        public string text
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
                OnPropertyChanged("text");
            }
        }
        [XmlIgnore]
        public string nomZone
        {
            get
            {
                return _nomZone;
            }
            set
            {
                _nomZone = value;
                OnPropertyChanged("nomZone");
            }
        }



        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [Obfuscation(Exclude = true)]
    public class logFileLine : INotifyPropertyChanged
    {

        /// <summary>
        /// These fields have no initializers, so _title is null and the dates are DateTime.MinValue
        /// until code sets the fields directly.
        /// </summary>
        public string _title;
        public DateTime _date;
        public DateTime _time;
        public DateTime _dateTime;

        [XmlIgnore]
        public string title
        {
            get
            {
                return _title;
            }
            // Empty setter: the properties of this class are read-only for bindings, and values
            // come only from the underscore fields.
            set
            {
            }
        }

        [XmlIgnore]
        public DateTime date
        {
            get
            {
                return _date;
            }
            set
            {
            }
        }

        [XmlIgnore]
        public DateTime time
        {
            get
            {
                return _time;
            }
            set
            {
            }
        }

        [XmlIgnore]
        public DateTime dateTime
        {
            get
            {
                return _dateTime;
            }
            set
            {
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }



    //--------------------------------------------------------------------
    // Objet d'encodage
    //--------------------------------------------------------------------
    [Obfuscation(Exclude = true)]
    public class encodeJob : INotifyPropertyChanged
    {

        /// <summary>
        /// A job record exposed field by field for binding. Every setter raises PropertyChanged
        /// unconditionally, and only the underscore fields are serialized.
        /// </summary>
        public int _compteur = 0;
        public int _typeJob = 0;
        public int _doneJob = 0;
        public string _errorJob = "";
        public int _numID = 0;
        public string _user = "";
        /// <summary>
        /// Both dates start at 1900-01-01, the same empty-date value used by RecherchePourDataGrid,
        /// not at DateTime.MinValue.
        /// </summary>
        public DateTime _creationDate = new DateTime(1900, 1, 1);
        public DateTime _effectiveDate = new DateTime(1900, 1, 1);
        /// <summary>
        /// Eight string slots and eight integer slots, whose meaning this class does not define.
        /// Each starts as "" or 0.
        /// </summary>
        public string _s1 = "";
        public string _s2 = "";
        public string _s3 = "";
        public string _s4 = "";
        public string _s5 = "";
        public string _s6 = "";
        public string _s7 = "";
        public string _s8 = "";
        public int _v1 = 0;
        public int _v2 = 0;
        public int _v3 = 0;
        public int _v4 = 0;
        public int _v5 = 0;
        public int _v6 = 0;
        public int _v7 = 0;
        public int _v8 = 0;

        [XmlIgnore]
        public int compteur
        {
            get
            {
                return _compteur;
            }
            set
            {
                _compteur = value;
                OnPropertyChanged("compteur");
            }
        }

        [XmlIgnore]
        public int typeJob
        {
            get
            {
                return _typeJob;
            }
            set
            {
                _typeJob = value;
                OnPropertyChanged("typeJob");
            }
        }

        [XmlIgnore]
        public int doneJob
        {
            get
            {
                return _doneJob;
            }
            set
            {
                _doneJob = value;
                OnPropertyChanged("doneJob");
            }
        }

        [XmlIgnore]
        public int numID
        {
            get
            {
                return _numID;
            }
            set
            {
                _numID = value;
                OnPropertyChanged("numID");
            }
        }

        [XmlIgnore]
        public string user
        {
            get
            {
                return _user;
            }
            set
            {
                _user = value;
                OnPropertyChanged("user");
            }
        }

        [XmlIgnore]
        public string errorJob
        {
            get
            {
                return _errorJob;
            }
            set
            {
                _errorJob = value;
                OnPropertyChanged("errorJob");
            }
        }

        [XmlIgnore]
        public int v1
        {
            get
            {
                return _v1;
            }
            set
            {
                _v1 = value;
                OnPropertyChanged("v1");
            }
        }

        [XmlIgnore]
        public int v2
        {
            get
            {
                return _v2;
            }
            set
            {
                _v2 = value;
                OnPropertyChanged("v2");
            }
        }

        [XmlIgnore]
        public int v3
        {
            get
            {
                return _v3;
            }
            set
            {
                _v3 = value;
                OnPropertyChanged("v3");
            }
        }

        [XmlIgnore]
        public int v4
        {
            get
            {
                return _v4;
            }
            set
            {
                _v4 = value;
                OnPropertyChanged("v4");
            }
        }

        [XmlIgnore]
        public int v5
        {
            get
            {
                return _v5;
            }
            set
            {
                _v5 = value;
                OnPropertyChanged("v5");
            }
        }

        [XmlIgnore]
        public int v6
        {
            get
            {
                return _v6;
            }
            set
            {
                _v6 = value;
                OnPropertyChanged("v6");
            }
        }

        [XmlIgnore]
        public int v7
        {
            get
            {
                return _v7;
            }
            set
            {
                _v7 = value;
                OnPropertyChanged("v7");
            }
        }

        [XmlIgnore]
        public int v8
        {
            get
            {
                return _v8;
            }
            set
            {
                _v8 = value;
                OnPropertyChanged("v8");
            }
        }
        

        [XmlIgnore]
        public string s1
        {
            get
            {
                return _s1;
            }
            set
            {
                _s1 = value;
                OnPropertyChanged("s1");
            }
        }

        [XmlIgnore]
        public string s2
        {
            get
            {
                return _s2;
            }
            set
            {
                _s2 = value;
                OnPropertyChanged("s2");
            }
        }

        [XmlIgnore]
        public string s3
        {
            get
            {
                return _s3;
            }
            set
            {
                _s3 = value;
                OnPropertyChanged("s3");
            }
        }

        [XmlIgnore]
        public string s4
        {
            get
            {
                return _s4;
            }
            set
            {
                _s4 = value;
                OnPropertyChanged("s4");
            }
        }

        [XmlIgnore]
        public string s5
        {
            get
            {
                return _s5;
            }
            set
            {
                _s5 = value;
                OnPropertyChanged("s5");
            }
        }

        [XmlIgnore]
        public string s6
        {
            get
            {
                return _s6;
            }
            set
            {
                _s6 = value;
                OnPropertyChanged("s6");
            }
        }

        [XmlIgnore]
        public string s7
        {
            get
            {
                return _s7;
            }
            set
            {
                _s7 = value;
                OnPropertyChanged("s7");
            }
        }

        [XmlIgnore]
        public string s8
        {
            get
            {
                return _s8;
            }
            set
            {
                _s8 = value;
                OnPropertyChanged("s8");
            }
        }


        [XmlIgnore]
        public DateTime creationDate
        {
            get
            {
                return _creationDate;
            }
            set
            {
                _creationDate = value;
                OnPropertyChanged("creationDate");
            }
        }

        [XmlIgnore]
        public DateTime effectiveDate
        {
            get
            {
                return _effectiveDate;
            }
            set
            {
                _effectiveDate = value;
                OnPropertyChanged("effectiveDate");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// name starts as "" but ext has no initializer, so it is null until set.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class TVTIPTVLanguage
    {
        public string name = "";
        public string ext;
    }

    [Obfuscation(Exclude = true)]
    public class TVTIPTVDRM
    {
        /// <summary>
        /// A plain record with no behaviour. Its strings start as "" and compteur starts at 0.
        /// </summary>
        public int compteur = 0;
        public string name = "";
        public string type = "";
        public string url = "";
    }


    /// <summary>
    /// A plain record with no behaviour. Its strings start as "" and number and drmId start at 0.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class TVTIPTVChannel
    {
        public int number = 0;
        public string name = "";
        public string uri = "";
        public string logo = "";
        public int drmId = 0;
        public string drmType = "";
        public string drmUrl = "";
    }
}

/*
 * Holds one item of a sequence element: its ids, type, sort order, duration, condition text, flag
 * value and a packed parameter string, plus working fields marked XmlIgnore so XML serialization
 * skips them. _paramSEI stores numbered arguments as "number,value" pairs joined by "¤".
 * metArgument parses it into _uneFois and _var1 to _var5 (arguments 1 to 6), and faitArgument
 * rebuilds it from those fields through addArgument, so edits to the fields reach _paramSEI only
 * after faitArgument runs. copieSEItem clones the serialized fields and re-parses them, compare
 * tests them for equality, and CompareTo sorts by order.
 */
using System;
using System.Data.SqlServerCe;
using System.Reflection;
using System.Xml.Serialization;

namespace QuaviZo.sources
{
    [Obfuscation(Exclude = true)]
    public class SEItem : System.ComponentModel.INotifyPropertyChanged, System.IComparable
    {
// Public
        public int CompteurSEI;          // Compteur
        public int SEID;                 // attribut SE
        public int MediaItemID = 0;      // objet MediaItemID
        public int typeSEI = 0;
        public int order = 0;
        public string _condSEI = "";       // attribut
        public int _duration = 0;       // attribut
        public string _paramSEI = "";    // attribut
        public int _FlagsWA = 0;          // attribut WA
// XmlIgnore
        [XmlIgnore]
        public int startTime;
        [XmlIgnore]
        public bool lie = false;
        [XmlIgnore]
        public bool _uneFois = false;
        [XmlIgnore]
        public int _var1 = 0;
        [XmlIgnore]
        public int _var2 = 0;
        [XmlIgnore]
        public int _var3 = 0;
        [XmlIgnore]
        public int _var4 = 0;
        [XmlIgnore]
        public int _var5 = 0;

        [XmlIgnore]
        public int scheduleLevel = 0;    // attribut de scheduleur => temporaire/inscrit (utilisé pendant le chargement des programmations)
        [XmlIgnore]
        public int diffuseurID = 0;      // attribut de scheduleur => diffuseur duquelle provient la séquence (utilisé pendant la programmation unitaire)


        // événement PropertyChanged
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        // méthode OnPropertyChanged
        public virtual void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs ea)
        {
            if (PropertyChanged != null) PropertyChanged(null, ea);
        }

        // overload method to pass your own PropertyChangedEventArgs
        public virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        public SEItem()
        {
            CompteurSEI = 0;
            startTime = 0;
            _duration = 0;
            _condSEI = "";
            _FlagsWA = 0;
        }

        /// <summary>
        /// Copies every serialized field into a new item, then calls metArgument so the parsed
        /// fields match the copied _paramSEI; startTime and the scheduler fields keep their
        /// defaults.
        /// </summary>
        public SEItem copieSEItem()
        {
            SEItem sei = new SEItem();
            sei.CompteurSEI = this.CompteurSEI;
            sei.MediaItemID = this.MediaItemID;
            sei.SEID = this.SEID;
            sei.typeSEI = this.typeSEI;
            sei.order = this.order;
            sei._duration = this._duration;
            sei._condSEI = this._condSEI;
            sei._paramSEI = this._paramSEI;
            sei._FlagsWA = this._FlagsWA;
            sei.metArgument();

            return sei;
        }
        public void metArgument()
        {
            // Resets every parsed field first, so an empty or null _paramSEI leaves them at their
            // defaults rather than at stale values.
            _uneFois = false;
            _var1 = 0;
            _var2 = 0;
            _var3 = 0;
            _var4 = 0;
            _var5 = 0;

            if (_paramSEI != null && _paramSEI != "")
            {
                string str = getArgument(_paramSEI, 1);
                if (str != "")
                {
                    _uneFois = true;
                }

                str = getArgument(_paramSEI, 2);
                if (str != "")
                {
                    // A non-integer value makes Int32.Parse throw; the empty catch keeps _var1 at
                    // 0 and parsing goes on with the next argument.
                    try
                    {
                        _var1 = Int32.Parse(str);
                    }
                    catch
                    {
                    }
                }
                str = getArgument(_paramSEI, 3);
                if (str != "")
                {
                    try
                    {
                        _var2 = Int32.Parse(str);
                    }
                    catch
                    {
                    }
                }
                str = getArgument(_paramSEI, 4);
                if (str != "")
                {
                    try
                    {
                        _var3 = Int32.Parse(str);
                    }
                    catch
                    {
                    }
                }
                str = getArgument(_paramSEI, 5);
                if (str != "")
                {
                    try
                    {
                        _var4 = Int32.Parse(str);
                    }
                    catch
                    {
                    }
                }
                str = getArgument(_paramSEI, 6);
                if (str != "")
                {
                    try
                    {
                        _var5 = Int32.Parse(str);
                    }
                    catch
                    {
                    }
                }
            }
        }

        // si l'argument est absent on renvoi une chaîne vide
        public string getArgument(string source, int num)
        {
            // start marks the "¤" before the current pair (-1 for the first) and endOldArg its
            // comma. Trace for source "1,1¤3,42" and num 3: the first key is 1, so the scan jumps
            // to the "¤" at index 3; the next key is 3, and with no later "¤" the rest, "42", is
            // returned.
            int start = -1;
            int endOldArg = -1;
            int numArgCurrent = -1;

            try
            {
                if (source == null || source == "") return "";

                do
                {
                    // on cherche la virgule 
                    endOldArg = source.IndexOf(',', start + 1);
                    if (endOldArg == -1) return "";

                    // on regarde si le numéro d'argument est inférieur à celui demandé
                    string s1 = source.Substring(start + 1, endOldArg - start - 1);
                    numArgCurrent = Int32.Parse(s1);

                    // si le numéro actuel est plus grand que le numéro cherché, on sort
                    if (numArgCurrent > num) return "";

                    // si on tombe directement sur le bon numero alors on retourne
                    if (numArgCurrent == num)
                    {
                        // The value runs to the next "¤" or to the end, so it may contain commas
                        // but not "¤".
                        start = source.IndexOf('¤', endOldArg + 1);
                        if (start == -1)
                        {
                            return source.Substring(endOldArg + 1);
                        }
                        return source.Substring(endOldArg + 1, start - endOldArg - 1);
                    }


                    // on cherche autre arg et aussi les ¤
                    start = source.IndexOf('¤', endOldArg + 1);
                    // s'il n'y en a plus on sort
                    if (start == -1)
                    {
                        return "";
                    }
                } while (true);
            }

            catch { }
            return "";
        }

        /// <summary>
        /// Rebuilds _paramSEI in ascending key order, leaving out zero values and a false _uneFois.
        /// Example: _uneFois true and _var2 = 15 give "1,1¤3,15".
        /// </summary>
        public void faitArgument()
        {
            string res = "";

            if (_uneFois)
            {
                res = addArgument(res, 1, "1");
            }
            if (_var1 != 0)
            {
                res = addArgument(res, 2, _var1.ToString());
            }
            if (_var2 != 0)
            {
                res = addArgument(res, 3, _var2.ToString());
            }
            if (_var3 != 0)
            {
                res = addArgument(res, 4, _var3.ToString());
            }
            if (_var4 != 0)
            {
                res = addArgument(res, 5, _var4.ToString());
            }
            if (_var5 != 0)
            {
                res = addArgument(res, 6, _var5.ToString());
            }

            _paramSEI = res;
        }


        /// <summary>
        /// The first pair gets no leading "¤", and a null or empty arg leaves source unchanged:
        /// addArgument("", 2, "7") gives "2,7", then addArgument("2,7", 4, "9") gives "2,7¤4,9".
        /// </summary>
        public string addArgument(string source, int num, string arg)
        {
            if (source == null) source = "";

            if (arg == null || arg == "") return source;

            if (source == "") return (source + num.ToString() + "," + arg);
            return (source + "¤" + num.ToString() + "," + arg);
        }

        /// <summary>
        /// Compares only the serialized fields; startTime, the parsed fields and the scheduler
        /// fields are ignored. Returns false for null or at the first differing field.
        /// </summary>
        public bool compare(SEItem mi)
        {
            try
            {
                if (mi == null) return false; // une fontion comparant à un objet null devrait faire false ?
                if (CompteurSEI != mi.CompteurSEI) return false;
                if (SEID != mi.SEID) return false;
                if (MediaItemID != mi.MediaItemID) return false;
                if (typeSEI != mi.typeSEI) return false;
                if (order != mi.order) return false;
                if (_condSEI != mi._condSEI) return false;
                if (_duration != mi._duration) return false;
                if (_paramSEI != mi._paramSEI) return false;
                if (_FlagsWA != mi._FlagsWA) return false;
            }
            catch { }

            return true;
        }

        #region IComparable Members

        /// <summary>
        /// Sorts ascending by order, so an item with order 2 comes before one with order 5. obj
        /// must be a non-null SEItem, since it is cast and dereferenced directly.
        /// </summary>
        int System.IComparable.CompareTo(object obj)
        {
            SEItem mi = (SEItem)obj;
            if (mi.order > order) return -1;
            else if (mi.order < order) return 1;
            else return 0; // pour descendant, renvoyer 1 si mi > et -1 si mi<
        }

        #endregion
    }

}

/*
 * Holds one schedule record: scalar fields plus a list of SElement entries, with extra working
 * values that XML serialization skips. copySchedule and compare work field by field over the
 * persisted fields, and compare also walks the element lists pairwise. putArgument and
 * faitArgument convert paramSpecialDate to and from argument slot 1 of SName, so SName is the
 * persisted form of that value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace QuaviZo.sources
{
    [Obfuscation(Exclude = true)]
    public class Schedule:basicParametersClass
    { 

        public int CompteurS;
        public string SName;
        public System.DateTime SDay;
        public System.DateTime SDValid;
        public int SLevel;
        public System.DateTime lastModified;
        public int SDefaultSchedule;
        public int SType;
        public int STypeTrouve;
        public int TrouveCompteurS;
        public System.Collections.Generic.List<SElement> sel;
        public int user;
        [System.Xml.Serialization.XmlIgnore]
        public hourBlockList hB = new hourBlockList();

        /// <summary>
        /// XML serialization does not write this field; faitArgument stores it into SName and
        /// putArgument reads it back.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int paramSpecialDate = 0;
        [System.Xml.Serialization.XmlIgnore]
        public int tempId = 0;
        [System.Xml.Serialization.XmlIgnore]
        public int tempLevelId = 0;

        /// <summary>
        /// SDay and SDefaultSchedule keep their type defaults, while SDValid and lastModified both
        /// start at the same fixed date.
        /// </summary>
        public Schedule()
        {
            SName ="";
            CompteurS = 0;
            STypeTrouve = 0;
            SType = 0;
            sel = new List<SElement>();
            SDValid = new DateTime(1901, 1, 1);
            SLevel = 0;
            user = 0;
            lastModified = new DateTime(1901, 1, 1);
        }

        /// <summary>
        /// The copy shares the same sel list object, so an element added through either schedule
        /// shows in both; hB, paramSpecialDate and the temp ids stay at their constructor defaults.
        /// </summary>
        public Schedule copySchedule()
        {
            Schedule newSchedule=new Schedule();
            newSchedule.CompteurS = CompteurS;
            newSchedule.SName = SName;
            newSchedule.SDay = SDay;
            newSchedule.SDValid = SDValid;
            newSchedule.SLevel = SLevel;
            newSchedule.SDefaultSchedule = SDefaultSchedule;
            newSchedule.SType = SType;
            newSchedule.STypeTrouve = STypeTrouve;
            newSchedule.TrouveCompteurS = TrouveCompteurS;
            newSchedule.sel = sel;
            newSchedule.user = user;
            newSchedule.lastModified = lastModified;
            return newSchedule;
        }

        /// <summary>
        /// user, hB and the XmlIgnore fields take no part in this equality check.
        /// </summary>
        public bool compare(Schedule mi)
        { 
            try
            {
                if (mi == null) return false;
                if (CompteurS != mi.CompteurS) return false;
                if (SName != mi.SName) return false;
                if (SDay != mi.SDay) return false;
                if (SDValid != mi.SDValid) return false;
                if (SLevel != mi.SLevel) return false;
                if (SDefaultSchedule != mi.SDefaultSchedule) return false;
                if (SType != mi.SType) return false;
                if (STypeTrouve != mi.STypeTrouve) return false;
                if (lastModified != mi.lastModified) return false;
                if (TrouveCompteurS != mi.TrouveCompteurS) return false;
                if ((sel != null) && (mi.sel == null)) return false;
                if ((sel == null) && (mi.sel != null)) return false;
                if ((sel != null) && (mi.sel != null))
                {
                    if (sel.Count != mi.sel.Count) return false;
                    for (int i = 0; i < sel.Count; i++)
                    {
                        // A null entry on this side is skipped, so it matches whatever sits at
                        // that index in mi.
                        if ((sel[i]!=null)&&(sel[i].compare(mi.sel[i]) == false)) return false;
                    }
                }
            }
            catch
            {
            }
            return true;
        }

        public void putArgument()
        {
            paramSpecialDate = 0;
            if((SName!=null)&&(SName != ""))
            {
                string ts = getArgument(SName, 1);
                // Int32.Parse throws if the slot text is not an integer; an empty slot leaves the
                // value at 0.
                if (ts != "") { paramSpecialDate = Int32.Parse(ts); }
            }
        }
        public void faitArgument()
        {
            // SName is rebuilt from empty, so any other content it held is dropped; a zero value
            // leaves SName empty, and putArgument then yields 0 again.
            SName = "";
            if (paramSpecialDate != 0) {
                SName = addArgument(SName, 1, paramSpecialDate.ToString());
            }
        }

    }
}

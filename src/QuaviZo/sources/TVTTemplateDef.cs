/*
 * Describes a page template that is loaded from and saved to XML. A TVTTemplateDef owns a list of
 * TVTTemplateDefField, and each field owns a list of records (enregs), so record i of the template
 * is entry i of every field's list. addEnreg, insertEnreg, deleteEnreg and deleteItems change
 * every field's list together, and setCurEnreg copies the current record and count down to all
 * fields. load reads the file, sorts fields by templateNum, maps stored paths from the fixed
 * default folder to the given install folder and makes sure there is at least one record. save
 * reverses that mapping for writing and then restores it, while the clipboard methods copy a
 * record with its linked records into each field's copyEnregs and renumber them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.ComponentModel;

namespace QuaviZo.sources
{
    /// <summary>
    /// One field of a template; translateHead treats type 2 and type 5 as carrying paths. The
    /// lower-case var and vars fields are saved as elements, while the capitalised Var and Vars
    /// properties wrap them for binding, raise PropertyChanged and are skipped by XML. curEnreg and
    /// nbreEnreg are not saved; the owning TVTTemplateDef sets them.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class TVTTemplateDefField : INotifyPropertyChanged, IComparable
    {
        public int type;
        public string title;
        public int var1;
        public int var2;
        public int var3;
        public int var4;
        public int var5;
        public int var6;
        public int var7;
        public int var8;
        public int var9;
        public int var10;
        public string vars1;
        public string vars2;
        public string vars3;
        public string vars4;
        public string vars5;
        public string vars6;
        public string vars7;
        public string vars8;
        public string vars9;
        public string vars10;
        public int templateNum;
        public string source;

        public bool notVisible = false;
        public bool heritage = false;
        public int modeBDD = 0;
        /// <summary>
        /// Saved as an Enregs element with one Enreg per record; index i here matches record i of
        /// the owning template.
        /// </summary>
        [System.Xml.Serialization.XmlArray("Enregs")]
        [System.Xml.Serialization.XmlArrayItem("Enreg")]
        public List<TELREVEXTemplateEnreg> enregs;

        /// <summary>
        /// Clipboard buffer filled by TVTTemplateDef.clipboardCopy. It is null until that runs, so
        /// clipboardCopy1 and refaitIndexCopie need clipboardCopy to have run first.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public List<TELREVEXTemplateEnreg> copyEnregs;

        /// <summary>
        /// Not saved; after load, setCurEnreg on the template restores it.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int curEnreg;
        [System.Xml.Serialization.XmlIgnore]
        public int nbreEnreg;
        [System.Xml.Serialization.XmlIgnore]
        public int curField=0;

        /// <summary>
        /// Each property below writes its lower-case field and notifies bindings. Assigning the
        /// field directly, as copie and the XML serializer do, raises no event.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int Var1
        {
            get { return var1; }
            set
            {
                var1 = value;
                OnPropertyChanged("Var1");
            }
        }
        [System.Xml.Serialization.XmlIgnore]
        public int Var2
        {
            get { return var2; }
            set
            {
                var2 = value;
                OnPropertyChanged("Var2");
            }
        }
        [System.Xml.Serialization.XmlIgnore]
        public int Var3
        {
            get { return var3; }
            set
            {
                var3 = value;
                OnPropertyChanged("Var3");
            }
        }
        [System.Xml.Serialization.XmlIgnore]
        public int Var4
        {
            get { return var4; }
            set
            {
                var4 = value;
                OnPropertyChanged("Var4");
            }
        }
        [System.Xml.Serialization.XmlIgnore]
        public int Var5
        {
            get { return var5; }
            set
            {
                var5 = value;
                OnPropertyChanged("Var5");
            }
        }
        [System.Xml.Serialization.XmlIgnore]
        public int Var6
        {
            get { return var6; }
            set
            {
                var6 = value;
                OnPropertyChanged("Var6");
            }
        }
        [System.Xml.Serialization.XmlIgnore]
        public int Var7
        {
            get { return var7; }
            set
            {
                var7 = value;
                OnPropertyChanged("Var7");
            }
        }
        [System.Xml.Serialization.XmlIgnore]
        public int Var8
        {
            get { return var8; }
            set
            {
                var8 = value;
                OnPropertyChanged("Var8");
            }
        }
        [System.Xml.Serialization.XmlIgnore]
        public int Var9
        {
            get { return var9; }
            set
            {
                var9 = value;
                OnPropertyChanged("Var9");
            }
        }
        [System.Xml.Serialization.XmlIgnore]
        public int Var10
        {
            get { return var10; }
            set
            {
                var10 = value;
                OnPropertyChanged("Var10");
            }
        }
        [System.Xml.Serialization.XmlIgnore]
        public string Vars1
        {
            get { return vars1; }
            set
            {
                vars1 = value;
                OnPropertyChanged("Vars1");
            }
        }
        [System.Xml.Serialization.XmlIgnore]
        public string Vars2
        {
            get { return vars2; }
            set
            {
                vars2 = value;
                OnPropertyChanged("Vars2");
            }
        }
        [System.Xml.Serialization.XmlIgnore]
        public string Vars3
        {
            get { return vars3; }
            set
            {
                vars3 = value;
                OnPropertyChanged("Vars3");
            }
        }
        [System.Xml.Serialization.XmlIgnore]
        public string Vars4
        {
            get { return vars4; }
            set
            {
                vars4 = value;
                OnPropertyChanged("Vars4");
            }
        }
        [System.Xml.Serialization.XmlIgnore]
        public string Vars5
        {
            get { return vars5; }
            set
            {
                vars5 = value;
                OnPropertyChanged("Vars5");
            }
        }
        [System.Xml.Serialization.XmlIgnore]
        public string Vars6
        {
            get { return vars6; }
            set
            {
                vars6 = value;
                OnPropertyChanged("Vars6");
            }
        }
        [System.Xml.Serialization.XmlIgnore]
        public string Vars7
        {
            get { return vars7; }
            set
            {
                vars7 = value;
                OnPropertyChanged("Vars7");
            }
        }
        [System.Xml.Serialization.XmlIgnore]
        public string Vars8
        {
            get { return vars8; }
            set
            {
                vars8 = value;
                OnPropertyChanged("Vars8");
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public string Vars9
        {
            get { return vars9; }
            set
            {
                vars9 = value;
                OnPropertyChanged("Vars9");
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public string Vars10
        {
            get { return vars10; }
            set
            {
                vars10 = value;
                OnPropertyChanged("Vars10");
            }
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

        /// <summary>
        /// Sets strings to empty and enregs to an empty list, so a field read from XML without
        /// those elements still has them set; copyEnregs stays null.
        /// </summary>
        public TVTTemplateDefField()
        {
            type = 0;
            templateNum = 0;
            title = "";
            source = "";
            enregs = new List<TELREVEXTemplateEnreg>();
            curEnreg = 0;
            nbreEnreg = 0;
            var1 = 0;
            var2 = 0;
            var3 = 0;
            var4 = 0;
            var5 = 0;
            var6 = 0;
            var7 = 0;
            var8 = 0;
            var9 = 0;
            var10 = 0;
            vars1 = "";
            vars2 = "";
            vars3 = "";
            vars4 = "";
            vars5 = "";
            vars6 = "";
            vars7 = "";
            vars8 = "";
            vars9 = "";
            vars10 = "";
        }

        /// <summary>
        /// Orders fields by ascending templateNum, so fields.Sort() in load turns numbers 3, 1, 2
        /// into 1, 2, 3. Equal numbers compare as 0, and List.Sort is not stable, so the relative
        /// order of such fields can change. obj must be a TVTTemplateDefField or the cast throws.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
            TVTTemplateDefField counter = (TVTTemplateDefField)obj;
            if (counter.templateNum > templateNum) return -1;
            else if (counter.templateNum < templateNum) return 1;
            else return 0;
        }

        /// <summary>
        /// Each record is duplicated through its own copie, so editing the copy's records leaves
        /// this field untouched. The constructor has already made temp.enregs empty, so the loop
        /// fills a fresh list.
        /// </summary>
        public TVTTemplateDefField copie()
        {
            TVTTemplateDefField temp = new TVTTemplateDefField();
            temp.type = type;
            temp.title = title;
            temp.templateNum = templateNum;
            temp.source = source;
            temp.var1 = var1;
            temp.var2 = var2;
            temp.var3 = var3;
            temp.var4 = var4;
            temp.var5 = var5;
            temp.var6 = var6;
            temp.var7 = var7;
            temp.var8 = var8;
            temp.var9 = var9;
            temp.var10 = var10;
            temp.vars1 = vars1;
            temp.vars2 = vars2;
            temp.vars3 = vars3;
            temp.vars4 = vars4;
            temp.vars5 = vars5;
            temp.vars6 = vars6;
            temp.vars7 = vars7;
            temp.vars8 = vars8;
            temp.vars9 = vars9;
            temp.vars10 = vars10;
            temp.modeBDD = modeBDD;
            temp.curEnreg = curEnreg;
            temp.nbreEnreg = nbreEnreg;
            if (enregs.Count > 0)
            {
                for (int i = 0; i < enregs.Count; i++)
                {
                    temp.enregs.Add(enregs[i].copie());
                }
            }
            return temp;
        }
    }

    /// <summary>
    /// Root of a template XML file. Public fields, including nbreEnreg and curEnreg, are written,
    /// and fields is written as Fields/Field elements; braralinDir is private, so XmlSerializer
    /// does not write it.
    /// </summary>
    [XmlRoot("TVTTemplateDef")]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class TVTTemplateDef : INotifyPropertyChanged
    {
        public string name;
        public string title;
        public string design;
        public int pageThumbnailNum;
        public int scrx;
        public int scry;
        public int nbreEnreg;
        public int curEnreg;
        public int var1;
        public int var2;
        public int var3;
        public int var4;
        public int var5;
        public int var6;
        public int var7;
        public int var8;
        public int var9;
        public int var10;
        public string vars1;
        public string vars2;
        public string vars3;
        public string vars4;
        public string vars5;
        public string vars6;
        public string vars7;
        public string vars8;
        public string vars9;
        public string vars10;
        [System.Xml.Serialization.XmlArray("Fields")]
        [System.Xml.Serialization.XmlArrayItem("Field")]
        public List<TVTTemplateDefField> fields;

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

        /// <summary>
        /// Install folder read by translate and translateInv. translateHead and translateInvHead
        /// set it, and it stays empty until one of them runs.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        private string braralinDir = "";

        public TVTTemplateDef()
        {
            fields = new List<TVTTemplateDefField>();
            name = "";
            title = "";
            pageThumbnailNum = 0;
            design = "";
            nbreEnreg = 0;
            curEnreg = 0;
            var1 = 0;
            var2 = 0;
            var3 = 0;
            var4 = 0;
            var5 = 0;
            var6 = 0;
            var7 = 0;
            var8 = 0;
            var9 = 0;
            var10 = 0;
            vars1 = "";
            vars2 = "";
            vars3 = "";
            vars4 = "";
            vars5 = "";
            vars6 = "";
            vars7 = "";
            vars8 = "";
            vars9 = "";
            vars10 = "";
        }

        /// <summary>
        /// Appends record num of every field to that field's copyEnregs. If field 0 of that record
        /// parses to a non-zero id, every record whose field 1 holds the same id is copied by
        /// recursion, depth first. E.g. record 0 with id 7 and records 2 and 5 pointing to 7 gives
        /// copies of 0, then 2 and what points to 2, then 5 and what points to 5. Text that does
        /// not parse counts as 0 and stops the walk. Once an id is found, at least two fields are
        /// needed.
        /// </summary>
        public void clipboardCopy1(int num)
        {
            int i = 0;
            for (; i < fields.Count; i++)
            {
                fields[i].copyEnregs.Add(fields[i].enregs[num].copie());
            }
            int iid = 0;
            try
            {
                // Field 0's content is read as this record's id, and field 1's content as the id
                // of the record it points to.
                iid = int.Parse(fields[0].enregs[num].content);
            }
            catch { }
            if (iid != 0)
            {
                i = 0;
                for (; i < fields[0].enregs.Count; i++)
                {
                    int iidref = 0;
                    try
                    {
                        iidref = int.Parse(fields[1].enregs[i].content);
                    }
                    catch { }
                    if (iidref == iid)
                    {
                        clipboardCopy1(i);
                    }
                }
            }
        }

        /// <summary>
        /// Starts a fresh clipboard: empties each field's copyEnregs, then copies record num and
        /// its linked records.
        /// </summary>
        public void clipboardCopy(int num)
        {
            for (int i = 0; i < fields.Count; i++)
            {
                fields[i].copyEnregs = new List<TELREVEXTemplateEnreg>();
            }
            clipboardCopy1(num);
        }

        /// <summary>
        /// Gives the copied record at position cur the id newIndex, then rewrites field 1 of every
        /// later copied record that pointed at its old id. E.g. copy 0 with id 7 and copy 1
        /// pointing to 7: refaitIndexCopie(0, 12) sets both to "12". Only records after cur are
        /// scanned, which fits the order clipboardCopy1 produces, where linked records follow the
        /// one they point to.
        /// </summary>
        public void refaitIndexCopie(int cur, int newIndex)
        {
            int icur = 0;
            try
            {
                icur = int.Parse(fields[0].copyEnregs[cur].content);
            }
            catch { }
            fields[0].copyEnregs[cur].content = newIndex.ToString();
            if (cur + 1 < fields[0].copyEnregs.Count)
            {
                for (int i = cur + 1; i < fields[0].copyEnregs.Count; i++)
                {
                    int icc = 0;
                    try
                    {
                        icc = int.Parse(fields[1].copyEnregs[i].content);
                    }
                    catch { }
                    if (icc == icur)
                    {
                        fields[1].copyEnregs[i].content = newIndex.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Removes the records at the given indexes from every field. Sorting ascending and
        /// deleting from the highest index down keeps the lower indexes valid: [4, 1] becomes [1,
        /// 4], record 4 goes first, and record 1 is still at index 1. l is sorted in place, so the
        /// caller's list changes. Only the fields' counts drop by l.Count; the template's nbreEnreg
        /// and curEnreg are left as they were.
        /// </summary>
        public void deleteItems(List<int> l)
        {
            if (l.Count == 0) return;
            l.Sort();
            for (int i = l.Count - 1; i >= 0; i--)
            {
                int j = 0;
                for (; j < fields.Count; j++)
                {
                    fields[j].enregs.RemoveAt(l[i]);
                }
            }
            int j1 = 0;
            for (; j1 < fields.Count; j1++)
            {
                fields[j1].nbreEnreg -= l.Count;
            }
        }

        /// <summary>
        /// Maps a path under the fixed default folder to the real install folder and lower-cases
        /// it. Substring(11) removes the 11-character prefix and keeps its following backslash, so
        /// "c:\\braralin\\a.jpg" with the folder "d:\\tvt" gives "d:\\tvt\\a.jpg". Paths outside
        /// the folder are still returned lower-cased.
        /// </summary>
        public string translate(string source)
        {
            string result = "";
            // Lower-casing first makes the prefix test case-insensitive.
            source = source.ToLower();

            if (source.StartsWith("c:\\braralin"))
            {
                result = braralinDir + source.Substring(11);
                return result;
            }
            return source;
        }

        /// <summary>
        /// Does the reverse of translate. Also lower-cases every path. With an empty braralinDir
        /// every path matches, and the default prefix is put in front of it.
        /// </summary>
        public string translateInv(string source)
        {
            string result = "";
            source = source.ToLower();
            // braralinDir is lower-cased too, so the match ignores case on both sides.
            string tvt = braralinDir;
            tvt = tvt.ToLower();

            if (source.StartsWith(tvt))
            {
                result = "c:\\braralin" + source.Substring(tvt.Length);
                return result;
            }
            return source;
        }

        /// <summary>
        /// Only field types 5, through vars1, and 2, through source and each record's source, carry
        /// paths. The loop walks every record in the field's enregs list.
        /// </summary>
        public void translateHead(string tvtdir)
        {
            // Must be set before the translate calls below, which read it.
            braralinDir = tvtdir;
            // design is mapped whatever the field types are.
            design = translate(design);
            if (fields.Count > 0)
            {
                for (int i = 0; i < fields.Count; i++)
                {
                    switch (fields[i].type)
                    {
                        case 5:
                            if (fields[i].vars1 != null && fields[i].vars1 != "")
                            {
                                fields[i].vars1 = translate(fields[i].vars1);
                            }
                            break;
                        case 2:
                            if (fields[i].source != null && fields[i].source != "")
                            {
                                fields[i].source = translate(fields[i].source);
                            }
                            for (int j = 0; j < fields[i].enregs.Count; j++)
                            {
                                TELREVEXTemplateEnreg enreg = fields[i].enregs[j];
                                if (enreg != null && enreg.source != null && enreg.source != "")
                                {
                                    enreg.source = translate(enreg.source);
                                }
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Reverses translateHead before saving. In type 2 fields, each record's source is mapped
        /// back unless it is empty or equals the field's own unmapped source, ignoring case; such
        /// records get an empty source, and that change stays in memory after save. Unlike
        /// translateHead, this walks only the first nbreEnreg records, so nbreEnreg must not exceed
        /// the list length.
        /// </summary>
        public void translateInvHead(string tvtdir)
        {
            braralinDir = tvtdir;
            design = translateInv(design);
            if (fields.Count > 0)
            {
                for (int i = 0; i < fields.Count; i++)
                {
                    switch (fields[i].type)
                    {
                        case 5:
                            if (fields[i].vars1 != null && fields[i].vars1 != "")
                            {
                                fields[i].vars1 = translateInv(fields[i].vars1);
                            }
                            break;
                        case 2:
                            // Keeps the field's source as it was before mapping, for comparing
                            // with each record below.
                            string tvtfilename = "";
                            if (fields[i].source != null && fields[i].source != "")
                            {
                                tvtfilename = fields[i].source;
                                fields[i].source = translateInv(fields[i].source);
                            }
                            for (int j = 0; j < fields[i].nbreEnreg; j++)
                            {
                                TELREVEXTemplateEnreg enreg = fields[i].enregs[j];
                                if (enreg != null && enreg.source != null && enreg.source != "" && String.Compare(enreg.source, tvtfilename, StringComparison.OrdinalIgnoreCase) != 0)
                                {
                                    enreg.source = translateInv(enreg.source);
                                }
                                else
                                {
                                    enreg.source = "";
                                }
                            }
                            break;
                        case 3:
                            for (int j = 0; j < fields[i].nbreEnreg; j++)
                            {
                                TELREVEXTemplateEnreg enreg = fields[i].enregs[j];
                                if (enreg != null && enreg.content != null && enreg.content != "")
                                {
                                }
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// When nbreEnreg is 0 or less, gives every field one new record whose source starts as the
        /// field's source. A template that already counts records is left alone.
        /// </summary>
        public void createDefautEnreg()
        {
            if (nbreEnreg > 0)
            {
                return;
            }

            nbreEnreg = 1;
            if (fields.Count > 0)
            {
                for (int i = 0; i < fields.Count; i++)
                {
                    TVTTemplateDefField f = fields[i];
                    f.nbreEnreg = 1;
                    TELREVEXTemplateEnreg enreg = new TELREVEXTemplateEnreg();
                    enreg.source = f.source;
                    f.enregs.Add(enreg);
                }
            }
        }

        /// <summary>
        /// Appends a record to every field, each starting with its field's source, and makes it
        /// current; setCurEnreg also copies the new count to the fields.
        /// </summary>
        public void addEnreg()
        {
            nbreEnreg++;
            if (fields.Count > 0)
            {
                for (int i = 0; i < fields.Count; i++)
                {
                    TVTTemplateDefField f = fields[i];
                    f.nbreEnreg++;
                    TELREVEXTemplateEnreg enreg = new TELREVEXTemplateEnreg();
                    enreg.source = f.source;
                    f.enregs.Add(enreg);
                }
            }
            setCurEnreg(nbreEnreg - 1);
        }

        /// <summary>
        /// Inserts a new record at curEnreg in every field, moving the current record and those
        /// after it up by one. curEnreg is unchanged, so the new record becomes current. Insert
        /// requires curEnreg to be between 0 and the list length.
        /// </summary>
        public void insertEnreg()
        {
            nbreEnreg++;
            if (fields.Count > 0)
            {
                for (int i = 0; i < fields.Count; i++)
                {
                    TVTTemplateDefField f = fields[i];
                    f.nbreEnreg++;
                    TELREVEXTemplateEnreg enreg = new TELREVEXTemplateEnreg();
                    enreg.source = f.source;
                    f.enregs.Insert(curEnreg, enreg);
                }
            }
        }

        /// <summary>
        /// Removes the current record from every field, but never the only remaining one. If the
        /// removed record was the last, the one before it becomes current: with 3 records and
        /// curEnreg 2, the count drops to 2 and curEnreg becomes 1. Otherwise curEnreg now points
        /// at the record that followed.
        /// </summary>
        public void deleteEnreg()
        {
            if (nbreEnreg > 1)
            {
                nbreEnreg--;
                if (fields.Count > 0)
                {
                    for (int i = 0; i < fields.Count; i++)
                    {
                        TVTTemplateDefField f = fields[i];
                        f.nbreEnreg--;
                        f.enregs.RemoveAt(curEnreg);
                    }
                }
                if (curEnreg >= nbreEnreg)
                {
                    setCurEnreg(nbreEnreg - 1);
                }
            }
        }

        public void firstEnreg()
        {
            setCurEnreg(0);
        }

        public void previousEnreg()
        {
            if (curEnreg > 0)
            {
                setCurEnreg(curEnreg - 1);
            }
        }

        /// <summary>
        /// At the last record, setCurEnreg is called with the same index, which still copies
        /// curEnreg and nbreEnreg down to every field.
        /// </summary>
        public void nextEnreg()
        {
            if (curEnreg < nbreEnreg - 1)
            {
                setCurEnreg(curEnreg + 1);
            }
            else
            {
                setCurEnreg(curEnreg);
            }
        }

        /// <summary>
        /// With no records, nbreEnreg - 1 is -1 and setCurEnreg ignores it.
        /// </summary>
        public void lastEnreg()
        {
            setCurEnreg(nbreEnreg - 1);
        }

        /// <summary>
        /// Out-of-range indexes are ignored, so the current record stays within 0 to nbreEnreg-1. A
        /// valid index is pushed down to every field together with the template's count.
        /// </summary>
        public void setCurEnreg(int cur)
        {
            if (cur >= 0 && cur < nbreEnreg)
            {
                curEnreg = cur;
                if (fields.Count > 0)
                {
                    for (int i = 0; i < fields.Count; i++)
                    {
                        fields[i].curEnreg = cur;
                        fields[i].nbreEnreg = nbreEnreg;
                    }
                }
            }
        }

        /// <summary>
        /// Reads a template file and returns a new object; the instance it is called on does not
        /// change. If reading or parsing fails it returns null, and the error text is dropped.
        /// </summary>
        public TVTTemplateDef load(string filename, string tvtdir)
        {
            TVTTemplateDef temp = null;
            try
            {
                StreamReader SR;
                SR = File.OpenText(filename);
                String S = SR.ReadToEnd();
                SR.Close();
                SR.Dispose();
                // A file without the schema-instance namespace gets it, with the schema namespace,
                // by a plain text replace of the exact tag <TVTTemplateDef>; a root tag with
                // attributes or other spacing is left as it is.
                int i = S.IndexOf("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", StringComparison.OrdinalIgnoreCase);
                if (i == -1)
                {
                    S = S.Replace("<TVTTemplateDef>", "<TVTTemplateDef xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">");
                }
                XmlSerializer s = new XmlSerializer(typeof(TVTTemplateDef));

                // The edited text is turned back into UTF-8 bytes so XmlSerializer can read it
                // from a stream.
                MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(S));

                temp = (TVTTemplateDef)s.Deserialize(memoryStream);
                // Puts fields in ascending templateNum order through the IComparable
                // implementation.
                temp.fields.Sort();
            }
            catch (Exception ex)
            {
                string S = "fail to load " + filename + " error:" + ex.Message;
            }
            // Paths are mapped only for a loaded object and a non-empty tvtdir; otherwise they
            // stay as stored.
            if (temp != null && tvtdir != null && tvtdir != "")
            {
                temp.translateHead(tvtdir);
            }
            if (temp != null)
            {
                // Runs after translateHead, so each new default record copies its field's already
                // mapped source.
                temp.createDefautEnreg();
                temp.setCurEnreg(0);
            }
            return temp;
        }

        /// <summary>
        /// Decodes the whole array as UTF-8; GetString does not remove a byte-order mark at the
        /// start.
        /// </summary>
        public String UTF8ByteArrayToString(Byte[] characters)
        {
            UTF8Encoding encoding = new UTF8Encoding();

            String constructedString = encoding.GetString(characters, 0, characters.Length);
            return constructedString;
        }

        public Byte[] StringToUTF8ByteArray(String pXmlString)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            Byte[] byteArray = encoding.GetBytes(pXmlString);
            return byteArray;
        }

        /// <summary>
        /// For each rectangle item whose num equals a field's templateNum, marks that field's
        /// current record as modified. It then copies left, top, tx and ty into modDx, modDy, modTx
        /// and modTy. Items with no matching field, and fields with no record at curEnreg, are
        /// skipped. Several fields sharing one templateNum all get the values.
        /// </summary>
        public void updatePositions(TVTSRects myTVTSRects)
        {
            if (myTVTSRects.ITEMS != null)
            {
                List<TVTSRectsITEM> r1 = myTVTSRects.ITEMS.ToList();
                if (r1 != null)
                {
                    if (r1.Count > 0)
                    {
                        for (int i = 0; i < r1.Count; i++)
                        {
                            for (int j = 0; j < fields.Count; j++)
                            {
                                if (fields[j].templateNum == r1[i].num)
                                {
                                    if (curEnreg < fields[j].enregs.Count)
                                    {
                                        fields[j].enregs[curEnreg].modified = true;
                                        fields[j].enregs[curEnreg].modDx = r1[i].left;
                                        fields[j].enregs[curEnreg].modDy = r1[i].top;
                                        fields[j].enregs[curEnreg].modTx = r1[i].tx;
                                        fields[j].enregs[curEnreg].modTy = r1[i].ty;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates dir if it is missing; any error is swallowed.
        /// </summary>
        public void TVTCreateDirectory(string dir)
        {
            try
            {
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
            }
            catch { }
        }

        /// <summary>
        /// Creates each parent folder of a file path, leaving out the final name. With a UNC path
        /// the server part is skipped when looking for the first separator. The drive, or the server
        /// and its share, is never passed to TVTCreateDirectory. A path with too few separators
        /// throws, and the error is swallowed.
        /// </summary>
        public void creeTousDirectory(string filename)
        {
            try
            {
                string temp = filename;
                int i;
                if (temp.StartsWith(@"\\", StringComparison.OrdinalIgnoreCase))
                {
                    i = temp.IndexOf('\\', 2);
                }
                else
                {
                    i = temp.IndexOf('\\');
                }
                string final = temp.Substring(0, i);
                temp = temp.Substring(i + 1);
                if (i != -1 && filename.StartsWith(@"\\", StringComparison.OrdinalIgnoreCase))
                {
                    i = temp.IndexOf('\\');
                    final = final + @"\" + temp.Substring(0, i);
                    temp = temp.Substring(i + 1);
                    i = temp.IndexOf('\\');
                }
                else i = temp.IndexOf('\\');
                // E.g. d:\a\b\f.xml starts from "d:" and creates d:\a and d:\a\b.
                // \\srv\share\a\f.xml starts from \\srv\share and creates only \\srv\share\a.
                while (i != -1)
                {
                    final = final + @"\" + temp.Substring(0, i);
                    temp = temp.Substring(i + 1);
                    TVTCreateDirectory(final);
                    i = temp.IndexOf('\\');
                }
            }
            catch (Exception ex)
            {
                string S = "error in creeTousDirectory1: " + ex.Message;
            }
        }

        /// <summary>
        /// Paths are turned back to the default folder for writing and then mapped to tvtdir again,
        /// so the object in memory keeps the real paths. The catch maps them again even if tvtdir
        /// was empty, then passes the error on to the caller.
        /// </summary>
        public void save(string filename, string tvtdir)
        {
            try
            {
                if (tvtdir != null && tvtdir != "")
                {
                    translateInvHead(tvtdir);
                }
                string S = null;
                MemoryStream memoryStream = new MemoryStream();

                XmlSerializer s = new XmlSerializer(typeof(TVTTemplateDef));
                XmlTextWriter w = new XmlTextWriter(memoryStream, Encoding.UTF8);
                w.Formatting = System.Xml.Formatting.Indented;
                // The XML is built in memory first, so the file is opened only after serializing
                // succeeds, and a serializer failure leaves an existing file untouched.
                s.Serialize(w, this);
                memoryStream = (MemoryStream)w.BaseStream;
                S = UTF8ByteArrayToString(memoryStream.ToArray());
                // Parent folders are created first, because CreateText fails on a missing folder.
                creeTousDirectory(filename);
                StreamWriter SW;
                SW = File.CreateText(filename);
                SW.Write(S);
                SW.Close();
                SW.Dispose();
                if (tvtdir != null && tvtdir != "")
                {
                    translateHead(tvtdir);
                }
            }
            catch (Exception ex)
            {
                string S = "fail to save " + filename + " error:" + ex.Message;
                translateHead(tvtdir);
                throw;
            }
        }

        /// <summary>
        /// Deep copies the fields and their records, and carries braralinDir so the copy translates
        /// the same way.
        /// </summary>
        public TVTTemplateDef copie()
        {
            TVTTemplateDef temp = new TVTTemplateDef();

            temp.name = name;
            temp.title = title;
            temp.design = design;
            temp.pageThumbnailNum = pageThumbnailNum;
            temp.scrx = scrx;
            temp.scry = scry;
            temp.nbreEnreg = nbreEnreg;
            temp.curEnreg = curEnreg;
            temp.var1 = var1;
            temp.var2 = var2;
            temp.var3 = var3;
            temp.var4 = var4;
            temp.var5 = var5;
            temp.var6 = var6;
            temp.var7 = var7;
            temp.var8 = var8;
            temp.var9 = var9;
            temp.var10 = var10;
            temp.vars1 = vars1;
            temp.vars2 = vars2;
            temp.vars3 = vars3;
            temp.vars4 = vars4;
            temp.vars5 = vars5;
            temp.vars6 = vars6;
            temp.vars7 = vars7;
            temp.vars8 = vars8;
            temp.vars9 = vars9;
            temp.vars10 = vars10;
            temp.braralinDir = braralinDir;

            temp.curEnreg = curEnreg;
            temp.nbreEnreg = nbreEnreg;
            // When fields is null, the copy keeps the empty list its constructor made.
            if (fields != null)
            {
                temp.fields = new List<TVTTemplateDefField>();
                if (fields.Count > 0)
                {
                    for (int i = 0; i < fields.Count; i++)
                    {
                        temp.fields.Add(fields[i].copie());
                    }
                }
            }

            return temp;
        }
    }
}

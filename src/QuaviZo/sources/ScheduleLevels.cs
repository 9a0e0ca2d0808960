/*
 * Holds the settings of one schedule level and packs most of them into two delimited strings,
 * paramSL and paramSL1. Those strings and a few plain fields are the only members declared here
 * without XmlIgnore. faitArgument builds the strings from the working fields through the inherited
 * addArgument. putArgument resets every working field and then fills it back from the strings
 * through getArgument, so faitArgument must run before saving and putArgument after loading for
 * the two views to agree. Most fields are written only when they differ from their reset value, so
 * a missing slot reads back as that value. The type also raises PropertyChanged for four
 * properties, keeps player parameters in two parallel lists, and sorts by name.
 */
namespace QuaviZo.sources
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using System.Windows.Forms;
    using System.Reflection;
    using System.ComponentModel;


    /// <summary>
    /// One schedule level. Its packed settings go through paramSL and paramSL1, change notification
    /// covers State, slRightL, slMail and TVSlideDir, and IComparable orders levels by name.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public  class ScheduleLevels:basicParametersClass, INotifyPropertyChanged, System.IComparable
    {
        /// <summary>
        /// compteur through type, plus playerPCParamsCom, playerPCParamsVal, masterLevel and
        /// FlagsWA, are the members here that XmlSerializer handles directly. Every XmlIgnore field
        /// below survives a save and load only if it is packed into paramSL or paramSL1.
        /// </summary>
        public int compteur;
        public int level;
        public string name;
        public string description;
        public int company_ID;
        /// <summary>
        /// Packed settings: paramSL holds the display, publishing and player slots numbered 1 to
        /// 50. paramSL1 holds the customer, contact and licensing slots numbered 1 to 27. Both are
        /// built by faitArgument and read by putArgument.
        /// </summary>
        public string paramSL;
        public string paramSL1;
        public int type;

        /// <summary>
        /// tempId and tempLevelId are not set by the constructor, putArgument or faitArgument, so
        /// they keep whatever runtime value callers give them and are lost on serialization.
        /// </summary>
        [XmlIgnoreAttribute()]
        public int tempId;
        [XmlIgnoreAttribute()]
        public int tempLevelId;

        /// <summary>
        /// Backing field for State. Writing it directly, as the constructor does, raises no
        /// PropertyChanged. putArgument leaves it untouched.
        /// </summary>
        [XmlIgnoreAttribute()]
        public int state;
        /// <summary>
        /// Setting State raises PropertyChanged("State") on every assignment, even when the value
        /// does not change.
        /// </summary>
        [XmlIgnoreAttribute()]
        public int State
        {
            get
            {
                return state;
            }
            set
            {
                state = value;
                OnPropertyChanged("State");
            }
        }

        /// <summary>
        /// masterMode defaults to 2 in both the constructor and putArgument. faitArgument stores it
        /// in paramSL slot 6 only when it is not 2, so 2 round-trips as an absent slot.
        /// </summary>
        [XmlIgnoreAttribute()]
        public int masterMode;
        /// <summary>
        /// flags is paramSL slot 42. It is parsed with an unguarded int.Parse, so a non-numeric
        /// slot throws.
        /// </summary>
        [XmlIgnoreAttribute()]
        public int flags;

        /// <summary>
        /// heritage, numLevel, viewMode, publishMode and timeSlot are paramSL slots 1 to 5.
        /// publishEvery, upperLevelWarn and ChangeOnlyAfterEndOfCycle are slots 9, 11 and 12. All
        /// of them are parsed without a try block.
        /// </summary>
        [XmlIgnoreAttribute()]
        public int heritage;
        [XmlIgnoreAttribute()]
        public int numLevel;
        [XmlIgnoreAttribute()]
        public int viewMode;
        [XmlIgnoreAttribute()]
        public int publishMode;
        [XmlIgnoreAttribute()]
        public int timeSlot;
        [XmlIgnoreAttribute()]
        public int publishEvery;
        [XmlIgnoreAttribute()]
        public int ChangeOnlyAfterEndOfCycle;
        [XmlIgnoreAttribute()]
        public int upperLevelWarn;

        /// <summary>
        /// IsExpanded and IsSelected are cleared by putArgument and never packed, so they only live
        /// while the object is in memory.
        /// </summary>
        [XmlIgnoreAttribute()]
        public bool IsExpanded;
        [XmlIgnoreAttribute()]
        public bool IsSelected; 

        /// <summary>
        /// Backing list for slRightL, packed as paramSL slot 7. putArgument replaces it through
        /// this field, so a reload raises no PropertyChanged for slRightL.
        /// </summary>
        [XmlIgnoreAttribute()]
        public List<SElementRights> _slRightL;
        /// <summary>
        /// Only assigning a new list raises PropertyChanged. Adding to or removing from the current
        /// list does not, because List&lt;T&gt; itself sends no notification.
        /// </summary>
        [XmlIgnoreAttribute()]
        public List<SElementRights> slRightL
        {
            get
            {
                return _slRightL;
            }
            set
            {
                _slRightL = value;
                OnPropertyChanged("slRightL");
            }
        }


        /// <summary>
        /// Backing list for slMail, packed as paramSL slot 10 in the same userID:right format as
        /// slot 7.
        /// </summary>
        [XmlIgnoreAttribute()]
        public List<SElementRights> _slMail;
        [XmlIgnoreAttribute()]
        public List<SElementRights> slMail
        {
            get
            {
                return _slMail;
            }
            set
            {
                _slMail = value;
                OnPropertyChanged("slMail");
            }
        }

        /// <summary>
        /// Backing field for TVSlideDir, paramSL slot 8. It is written only when non-empty.
        /// </summary>
        [XmlIgnoreAttribute()]
        public string _TVSlideDir;
        [XmlIgnoreAttribute()]
        public string TVSlideDir
        {
            get
            {
                return _TVSlideDir;
            }
            set
            {
                _TVSlideDir = value;
                OnPropertyChanged("TVSlideDir");
            }
        }






        /// <summary>
        /// Parallel lists: the value for the key at index i of playerPCParamsCom sits at index i of
        /// playerPCParamsVal. prendParamPlayerPC and metParamPlayerPC rely on that pairing, and
        /// both lists are serialized as they are.
        /// </summary>
        public List<string> playerPCParamsCom = new List<string>();
        public List<string> playerPCParamsVal = new List<string>();
        /// <summary>
        /// masterLevel is serialized directly and is neither reset nor packed by putArgument and
        /// faitArgument.
        /// </summary>
        public int masterLevel = 0;
        /// <summary>
        /// FlagsWA is derived from publishMode by updateFlagsWA but is also serialized. Its saved
        /// value matters when putArgument finds paramSL1 empty and skips the recompute.
        /// </summary>
        public int FlagsWA = 0;
        /// <summary>
        /// groupeDemarrage and groupeFin are paramSL slots 14 and 15. They are parsed without a try
        /// block.
        /// </summary>
        [XmlIgnoreAttribute()]
        public int groupeDemarrage;        
        [XmlIgnoreAttribute()]
        public int groupeFin;
        /// <summary>
        /// statsConfig is paramSL1 slot 22 and jobStats is slot 23.
        /// </summary>
        [XmlIgnoreAttribute()]
        public  string statsConfig  ;
        [XmlIgnoreAttribute()]
        public int jobStats;
        /// <summary>
        /// slRightL1 is paramSL1 slot 21, in the same userID:right list format as slot 7. Unlike
        /// slRightL it is a plain field with no notification.
        /// </summary>
        [XmlIgnoreAttribute()]
        public List<SElementRights> slRightL1;
        [XmlIgnoreAttribute()]
        public int tvtcond;
        [XmlIgnoreAttribute()]
        public int tvtcond2;
        [XmlIgnoreAttribute()]
        public int advancedMode;
        /// <summary>
        /// resFlags, scrx, scry, resDx, resDy, resTx and resTy are paramSL slots 34 to 40. Each is
        /// parsed inside try/catch, so a malformed value leaves 0.
        /// </summary>
        [XmlIgnoreAttribute()]
        public int resFlags = 0;
        [XmlIgnoreAttribute()]
        public int scrx = 0;
        [XmlIgnoreAttribute()]
        public int scry = 0;
        [XmlIgnoreAttribute()]
        public int resDx = 0;
        [XmlIgnoreAttribute()]
        public int resDy = 0;
        [XmlIgnoreAttribute()]
        public int resTx = 0;
        [XmlIgnoreAttribute()]
        public int resTy = 0;
        /// <summary>
        /// fullName is neither packed nor reset by putArgument.
        /// </summary>
        [XmlIgnoreAttribute()]
        public String fullName = "";
        /// <summary>
        /// licence is paramSL slot 41. The separate nbreLicences lives in paramSL1 slot 11.
        /// </summary>
        [XmlIgnoreAttribute()]
        public int licence = 0;
        /// <summary>
        /// jobID is paramSL slot 30. jjID is paramSL1 slot 19.
        /// </summary>
        [XmlIgnoreAttribute()]
        public int jobID = 0;
        [XmlIgnoreAttribute()]
        public int jjID = 0;
        /// <summary>
        /// Societe through adminPortable are paramSL1 slots 1 to 18, except nbreLicences at slot
        /// 11. Each is written only when non-empty.
        /// </summary>
        [XmlIgnoreAttribute()]
        public string Societe = "";
        [XmlIgnoreAttribute()]
        public string Integrateur = "";
        [XmlIgnoreAttribute()]
        public string clientName = "";
        [XmlIgnoreAttribute()]
        public string clientPrenom = "";
        [XmlIgnoreAttribute()]
        public string clientMail = "";
        [XmlIgnoreAttribute()]
        public string clientTel = "";
        [XmlIgnoreAttribute()]
        public string adminName = "";
        [XmlIgnoreAttribute()]
        public string adminPrenom = "";
        [XmlIgnoreAttribute()]
        public string adminMail = "";
        [XmlIgnoreAttribute()]
        public string adminTel = "";
        [XmlIgnoreAttribute()]
        public string adresse = "";
        [XmlIgnoreAttribute()]
        public string ville = "";
        [XmlIgnoreAttribute()]
        public string codePostal = "";
        [XmlIgnoreAttribute()]
        public string pays = "";
        [XmlIgnoreAttribute()]
        public string commentaires = "";
        [XmlIgnoreAttribute()]
        public string clientPortable = "";
        [XmlIgnoreAttribute()]
        public string adminPortable = "";
        /// <summary>
        /// DistributeurId and InstallateurId are paramSL1 slots 25 and 26.
        /// </summary>
        [XmlIgnoreAttribute()]
        public int DistributeurId = 0;
        [XmlIgnoreAttribute()]
        public int InstallateurId = 0;
        [XmlIgnoreAttribute()]
        public int nbreLicences = 0;
        /// <summary>
        /// dureeMedia and listeMedia are paramSL slots 22 and 23. heure1 to heure6 follow at slots
        /// 24 to 29.
        /// </summary>
        [XmlIgnoreAttribute()]
        public int dureeMedia = 0;
        [XmlIgnoreAttribute()]
        public string listeMedia = "";
        [XmlIgnoreAttribute()]
        public int heure1 = 0;
        [XmlIgnoreAttribute()]
        public int heure2 = 0;
        [XmlIgnoreAttribute()]
        public int heure3 = 0;
        [XmlIgnoreAttribute()]
        public int heure4 = 0;
        [XmlIgnoreAttribute()]
        public int heure5 = 0;
        [XmlIgnoreAttribute()]
        public int heure6 = 0;
        /// <summary>
        /// publishJobID is paramSL1 slot 20. jobID1 is paramSL slot 33.
        /// </summary>
        [XmlIgnoreAttribute()]
        public int publishJobID = 0;
        [XmlIgnoreAttribute()]
        public int jobID1 = 0;
        /// <summary>
        /// vueEveryWhere is paramSL slot 31 and modeExport is slot 32.
        /// </summary>
        [XmlIgnoreAttribute()]
        public string vueEveryWhere = "";
        [XmlIgnoreAttribute()]
        public int modeExport = 0;
        /// <summary>
        /// databaseLevelForEverwhereSite is paramSL1 slot 27 and databaseLevelForEmergency is slot
        /// 24.
        /// </summary>
        [XmlIgnoreAttribute()]
        public int databaseLevelForEverwhereSite = 0;
        [XmlIgnoreAttribute()]
        public int databaseLevelForEmergency = 0;
        /// <summary>
        /// iptv is stored as paramSL slot 19 by presence only. Any non-empty value in that slot
        /// reads back as true.
        /// </summary>
        [XmlIgnoreAttribute()]
        public bool iptv;
        /// <summary>
        /// iptvDir is paramSL slot 20.
        /// </summary>
        [XmlIgnoreAttribute()]
        public string iptvDir;
        /// <summary>
        /// Kasa, KasaMail, KasaPassword and KasaToken are paramSL slots 46 to 49. Only Kasa is
        /// numeric, and it is parsed without a try block.
        /// </summary>
        [XmlIgnoreAttribute()]
        public int Kasa = 0;
        [XmlIgnoreAttribute()]
        public string KasaMail = "" ;
        [XmlIgnoreAttribute()]
        public string KasaPassword = "";
        [XmlIgnoreAttribute()]
        public string KasaToken = "";
        /// <summary>
        /// timeZone is paramSL slot 50, the highest slot in paramSL.
        /// </summary>
        [XmlIgnoreAttribute()]
        public string timeZone = "";




        /// <summary>
        /// XMLScreenOn, XMLScreenOff and XMLScreenState are paramSL slots 16 to 18. The command
        /// string below is slot 21.
        /// </summary>
        [XmlIgnoreAttribute()]
        public string XMLScreenOn;
        [XmlIgnoreAttribute()]
        public string XMLScreenOff;
        [XmlIgnoreAttribute()]
        public string XMLScreenState;
        [XmlIgnoreAttribute()]
        public string SamsungScreenCommand;



        /// <summary>
        /// Sets the same defaults that putArgument resets to, with the field initializers covering
        /// the rest. A new object therefore matches one loaded from empty paramSL and paramSL1. The
        /// public parameterless form is what XmlSerializer needs to create instances.
        /// </summary>
        public ScheduleLevels()
        {
            // 2 is the value faitArgument leaves out of slot 6.
            this.masterMode = 2;
            this.compteur = 0;
            this.heritage = 0;
            this.numLevel = 0;
            this.viewMode = 0;
            this.state = 0;
            // Any nonzero publishMode is written to slot 4, so this default is always packed. A
            // publishMode of 0 is left out and reads back as 0x100.
            this.publishMode = 0x100;
            this.publishEvery = 0;
            this.flags = 0;
            this.ChangeOnlyAfterEndOfCycle = 0;
            this.upperLevelWarn = 0;
            this.timeSlot = 0;
            this.tvtcond = 0;
            this.tvtcond2 = 0;
            this.advancedMode = 0;
            this.type = 0;
            this.groupeDemarrage = 0;
            this.groupeFin=0;
            // These lists must be non-null, because faitArgument reads their Count without a
            // check.
            this._slRightL = new List<SElementRights>();
            this._slMail = new List<SElementRights>();
            this.statsConfig = "";
            this.jobStats = 0;
            this.slRightL1 = new List<SElementRights>();
            this._TVSlideDir = "";
            this.XMLScreenOn = "";
            this.XMLScreenOff = "";
            this.XMLScreenState = "";
            this.SamsungScreenCommand = "";
            this.iptv = false;
            this.iptvDir = "";
            this.nbreLicences = 0;
            this.Kasa = 0;
            this.KasaMail = "";
            this.KasaPassword = "";
            this.KasaToken = "";
            this.timeZone = "";
        }

        /// <summary>
        /// Sets FlagsWA to 1 when bit 0x4000 of publishMode is set and to 0 otherwise. For example,
        /// publishMode 0x4100 gives 1 and the default 0x100 gives 0. faitArgument calls it at its
        /// end, and putArgument calls it only when paramSL1 is non-empty.
        /// </summary>
        public void updateFlagsWA()
        {
            FlagsWA = 0;
            if((publishMode & 0x4000)!=0)
            {
                FlagsWA++;
            }
        }

        
        /// <summary>
        /// Rebuilds the working fields from paramSL and paramSL1. Every field is first returned to
        /// its default, then each slot present in a string overwrites its field. A slot that is
        /// absent or empty keeps the default.
        /// </summary>
        public void putArgument()
        {
            // The reset runs before any parsing so values from an earlier load never leak into
            // fields whose slot is now absent. The lists are replaced, not cleared, and assigned
            // through backing fields, so no PropertyChanged is raised.
            heritage=0;
            numLevel=0;
            viewMode=0;
            flags=0;
            publishMode=0x100;
            publishEvery=0;
            ChangeOnlyAfterEndOfCycle=0;
            upperLevelWarn=0;
            timeSlot=0;
            tvtcond=0;
            tvtcond2=0;
            advancedMode=0;
            IsExpanded=false;
            IsSelected=false;
            masterMode=2;
            groupeDemarrage=0;
            groupeFin=0;
            _slRightL=new List<SElementRights>();
            _slMail=new List<SElementRights>();
            _TVSlideDir="";
            XMLScreenOn = "";
            XMLScreenOff = "";
            XMLScreenState = "";
            SamsungScreenCommand = "";
            iptv = false;
            iptvDir = "";
            dureeMedia=0;
            listeMedia="";
            heure1=0;
            heure2=0;
            heure3=0;
            heure4=0;
            heure5=0;
            heure6=0;
            jobID=0;
            jobID1=0;
            vueEveryWhere="";
            modeExport=0;
            resFlags = 0;
            scrx = 0;
            scry = 0;
            resDx = 0;
            resDy = 0;
            resTx = 0;
            resTy = 0;
            licence = 0;
            nbreLicences = 0;
            statsConfig = "";
            jobStats = 0;
            slRightL1 = new List<SElementRights>();
            publishJobID = 0;
            databaseLevelForEverwhereSite = 0;
            databaseLevelForEmergency = 0;
            jjID = 0;
            Societe = "";
            Integrateur = "";
            clientName = "";
            clientPrenom = "";
            clientMail = "";
            clientTel = "";
            adminName = "";
            adminPrenom = "";
            adminMail = "";
            adminTel = "";
            adresse = "";
            ville = "";
            codePostal = "";
            pays = "";
            commentaires = "";
            clientPortable = "";
            adminPortable = "";
            Kasa = 0;
            KasaMail ="";
            KasaPassword="";
            timeZone="";
            KasaToken = "";
            DistributeurId=0;
            InstallateurId = 0;
            string a;
            // A null or empty paramSL skips all of slots 1 to 50, which leaves only the reset
            // defaults.
            if (paramSL != null && paramSL != "")
            {
                // Slots 1 to 6 use a bare int.Parse. A non-numeric or out-of-range value throws
                // out of putArgument and leaves the object partly reset and partly loaded.
                a = getArgument(paramSL, 1);
                if (a != "") heritage = int.Parse(a);
                a = getArgument(paramSL, 2);
                if (a != "") numLevel = int.Parse(a);
                a = getArgument(paramSL, 3);
                if (a != "") viewMode = int.Parse(a);
                a = getArgument(paramSL, 4);
                if (a != "") publishMode = int.Parse(a);
                a = getArgument(paramSL, 5);
                if (a != "") timeSlot = int.Parse(a);
                a = getArgument(paramSL, 6);
                if (a != "") masterMode = int.Parse(a);
                // Slot 7 is a comma-separated list of userID:right pairs. For example, "12:3,15:1"
                // adds the entries (12, 3) and (15, 1) to _slRightL. Tokens without a colon,
                // including empty ones from ",,", are skipped. A non-numeric side of a colon
                // throws.
                a = getArgument(paramSL, 7);
                if (a != "")
                {
                    int intIndex = 0;
                    string stuserID = "";
                    string stRight = "";
                    while (a != "")
                    {
                        // Takes the text up to the first comma as the token and keeps the rest for
                        // the next pass. With no comma left, the whole remainder is the last token
                        // and the loop ends.
                        intIndex=a.IndexOf(',');
                        if (intIndex==-1)
                        {
                            stuserID=a;
                            a="";
                        }
                        else
                        {
                            stuserID=a.Substring(0,intIndex);
                            a=a.Substring(intIndex+1);
                        }
                        // Splits at the first colon only. "12:3:4" gives a right of "3:4", which
                        // int.Parse rejects.
                        intIndex=stuserID.IndexOf(':');
                        if (intIndex!=-1)
                        {
                            stRight=stuserID.Substring(intIndex+1);
                            stuserID=stuserID.Substring(0,intIndex);
                            int iuserID=int.Parse(stuserID);
                            int iuserRight=int.Parse(stRight);
                            SElementRights sL=new SElementRights();
                            sL._userID=iuserID;
                            sL._right=iuserRight;
                            _slRightL.Add(sL);
                        }
                    }
                }
                a = getArgument(paramSL, 8);
                if (a != "")
                {
                    _TVSlideDir = a;
                }
                a = getArgument(paramSL, 9);
                if (a != "")
                {
                    publishEvery = int.Parse(a);
                }
                // Slot 10 has the same userID:right format as slot 7 and fills _slMail.
                a = getArgument(paramSL, 10);
                if (a != "")
                {
                    int intIndex = 0;
                    string stuserID = "";
                    string stRight = "";
                    while (a != "")
                    {
                        intIndex = a.IndexOf(',');
                        if (intIndex == -1)
                        {
                            stuserID = a;
                            a = "";
                        }
                        else
                        {
                            stuserID = a.Substring(0, intIndex);
                            a = a.Substring(intIndex + 1);
                        }
                        intIndex = stuserID.IndexOf(':');
                        if (intIndex != -1)
                        {
                            stRight = stuserID.Substring(intIndex + 1);
                            stuserID = stuserID.Substring(0, intIndex);
                            int iuserID = int.Parse(stuserID);
                            int iuserRight = int.Parse(stRight);
                            SElementRights sL = new SElementRights();
                            sL._userID = iuserID;
                            sL._right = iuserRight;
                            _slMail.Add(sL);
                        }
                    }
                }
                a = getArgument(paramSL, 11);
                if (a != "")
                {
                    upperLevelWarn = int.Parse(a);
                }
                a = getArgument(paramSL, 12);
                if (a != "")
                {
                    ChangeOnlyAfterEndOfCycle = int.Parse(a);
                }
                a = getArgument(paramSL, 14);
                if (a != "")
                {
                    groupeDemarrage = int.Parse(a);
                }
                a = getArgument(paramSL, 15);
                if (a != "")
                {
                    groupeFin = int.Parse(a);
                }
                a = getArgument(paramSL, 16);
                if (a != "")
                {
                    XMLScreenOn = a;
                }
                a = getArgument(paramSL, 17);
                if (a != "")
                {
                    XMLScreenOff = a;
                }
                a = getArgument(paramSL, 18);
                if (a != "")
                {
                    XMLScreenState = a;
                }
                // Any non-empty text sets iptv. faitArgument only writes this slot when iptv is
                // true, as the string "True".
                a = getArgument(paramSL, 19);
                if (a != "")
                {
                    iptv = true;
                }
                a = getArgument(paramSL, 20);
                if (a != "")
                {
                    iptvDir = a;
                }
                a = getArgument(paramSL, 21);
                if (a != "")
                {
                    SamsungScreenCommand = a;
                }
                // From slot 22 through slot 41, parsing is wrapped in an empty catch, so a
                // malformed number silently keeps the reset value of 0.
                a = getArgument(paramSL, 22);
                if (a != "")
                {
                    try { dureeMedia = int.Parse(a); } catch { }
                }
                a = getArgument(paramSL, 23);
                if (a != "")
                {
                    listeMedia = a;
                }
                a = getArgument(paramSL, 24);
                if (a != "")
                {
                    try { heure1 = int.Parse(a); } catch { }
                }
                a = getArgument(paramSL, 25);
                if (a != "")
                {
                    try { heure2 = int.Parse(a); } catch { }
                }
                a = getArgument(paramSL, 26);
                if (a != "")
                {
                    try { heure3 = int.Parse(a); } catch { }
                }
                a = getArgument(paramSL, 27);
                if (a != "")
                {
                    try { heure4 = int.Parse(a); } catch { }
                }
                a = getArgument(paramSL, 28);
                if (a != "")
                {
                    try { heure5 = int.Parse(a); } catch { }
                }
                a = getArgument(paramSL, 29);
                if (a != "")
                {
                    try { heure6 = int.Parse(a); } catch { }
                }
                a = getArgument(paramSL, 30);
                if (a != "")
                {
                    try { jobID = int.Parse(a); } catch { }
                }
                a = getArgument(paramSL, 31);
                if (a != "")
                {
                    vueEveryWhere = a;
                }
                a = getArgument(paramSL, 32);
                if (a != "")
                {
                    try { modeExport = int.Parse(a); } catch { }
                }
                a = getArgument(paramSL, 33);
                if (a != "")
                {
                    try { jobID1 = int.Parse(a); } catch { }
                }
                a = getArgument(paramSL, 34);
                if (a != "")
                {
                    try { resFlags = int.Parse(a); } catch { }
                }
                a = getArgument(paramSL, 35);
                if (a != "")
                {
                    try { scrx = int.Parse(a); } catch { }
                }
                a = getArgument(paramSL, 36);
                if (a != "")
                {
                    try { scry = int.Parse(a); } catch { }
                }
                a = getArgument(paramSL, 37);
                if (a != "")
                {
                    try { resDx = int.Parse(a); } catch { }
                }
                a = getArgument(paramSL, 38);
                if (a != "")
                {
                    try { resDy = int.Parse(a); } catch { }
                }
                a = getArgument(paramSL, 39);
                if (a != "")
                {
                    try { resTx = int.Parse(a); } catch { }
                }
                a = getArgument(paramSL, 40);
                if (a != "")
                {
                    try { resTy = int.Parse(a); } catch { }
                }
                a = getArgument(paramSL, 41);
                if (a != "")
                {
                    try { licence = int.Parse(a); } catch { }
                }
                // Slots 42 to 46 go back to a bare int.Parse, which throws on bad input like slots
                // 1 to 6.
                a = getArgument(paramSL, 42);
                if (a != "")
                {
                    flags = int.Parse(a);
                }
                a = getArgument(paramSL, 43);
                if (a != "")
                {
                    tvtcond = int.Parse(a);
                }
                a = getArgument(paramSL, 44);
                if (a != "")
                {
                    advancedMode = int.Parse(a);
                }
                a = getArgument(paramSL, 45);
                if (a != "")
                {
                    tvtcond2 = int.Parse(a);
                }

                a = getArgument(paramSL, 46);
                if (a != "")
                {
                    Kasa = int.Parse(a);
                }
                // Slots 47 to 50 are copied as text, and only when non-empty.
                a = getArgument(paramSL, 47);
                if (a != "")
                {
                    KasaMail = a;
                }
                a = getArgument(paramSL, 48);
                if (a != "")
                {
                    KasaPassword = a;
                }
                a = getArgument(paramSL, 49);
                if (a != "")
                {
                    KasaToken = a;
                }
                a = getArgument(paramSL, 50);
                if (a != "")
                {
                    timeZone = a;
                }
            }

            // String slots here are assigned straight from getArgument without an emptiness check,
            // so whatever it returns for a missing slot replaces the reset value.
            if (paramSL1 != null && paramSL1 != "")
            {
                Societe = getArgument(paramSL1, 1);
                Integrateur = getArgument(paramSL1, 2);
                clientName = getArgument(paramSL1, 3);
                clientMail = getArgument(paramSL1, 4);
                clientTel = getArgument(paramSL1, 5);
                adminName = getArgument(paramSL1,6);
                adminMail =  getArgument(paramSL1,7);
                adminTel =  getArgument(paramSL1,8);
                clientPrenom = getArgument(paramSL1,9);
                adminPrenom = getArgument(paramSL1,10);
                // Numeric slots in paramSL1 are each parsed inside try/catch, except the rights
                // list in slot 21.
                a = getArgument(paramSL1,11);
                if(a!="")
                {
                    try
                    {
                        nbreLicences = int.Parse(a);
                    }catch{}
                }
                adresse=getArgument(paramSL1,12);
                ville=getArgument(paramSL1,13);
                codePostal=getArgument(paramSL1,14);
                pays=getArgument(paramSL1,15);
                commentaires=getArgument(paramSL1,16);
                clientPortable=getArgument(paramSL1,17);
                adminPortable=getArgument(paramSL1,18);
                a = getArgument(paramSL1,19);
                if(a!="")
                {
                    try
                    {
                        jjID = int.Parse(a);
                    }catch{}
                }
                a = getArgument(paramSL1,20);
                if(a!="")
                {
                    try
                    {
                        publishJobID = int.Parse(a);
                    }catch{}
                }
                // Slot 21 has the userID:right list format of paramSL slot 7 and fills slRightL1.
                // Its int.Parse calls are not guarded.
                a = getArgument(paramSL1,21);
                if (a != "")
                {
                    int intIndex = 0;
                    string stuserID = "";
                    string stRight = "";
                    while (a != "")
                    {
                        intIndex=a.IndexOf(',');
                        if (intIndex==-1)
                        {
                            stuserID=a;
                            a="";
                        }
                        else
                        {
                            stuserID=a.Substring(0,intIndex);
                            a=a.Substring(intIndex+1);
                        }
                        intIndex=stuserID.IndexOf(':');
                        if (intIndex!=-1)
                        {
                            stRight=stuserID.Substring(intIndex+1);
                            stuserID=stuserID.Substring(0,intIndex);
                            int iuserID=int.Parse(stuserID);
                            int iuserRight=int.Parse(stRight);
                            SElementRights sL=new SElementRights();
                            sL._userID=iuserID;
                            sL._right=iuserRight;
                            slRightL1.Add(sL);
                        }
                    }
                    
                }
                statsConfig = getArgument(paramSL1,22);
                a = getArgument(paramSL1, 23);
                if (a != "")
                {
                    try
                    {
                        jobStats = int.Parse(a);
                    }
                    catch { }
                }
                // Slot 27 is read before slot 24. The order has no effect, because each slot sets
                // its own field.
                a = getArgument(paramSL1, 27);
                if (a != "")
                {
                    try
                    {
                        databaseLevelForEverwhereSite = int.Parse(a);
                    }
                    catch { }
                }
                a = getArgument(paramSL1, 24);
                if (a != "")
                {
                    try
                    {
                        databaseLevelForEmergency = int.Parse(a);
                    }
                    catch { }
                }
                a = getArgument(paramSL1, 25);
                if (a != "")
                {
                    try
                    {
                        DistributeurId = int.Parse(a);
                    }
                    catch { }
                }
                a = getArgument(paramSL1, 26);
                if (a != "")
                {
                    try
                    {
                        InstallateurId = int.Parse(a);
                    }
                    catch { }
                }
                // FlagsWA is recomputed only inside this block. When paramSL1 is null or empty,
                // FlagsWA keeps its previous value even though publishMode was just reloaded.
                updateFlagsWA();
            }
        }
        
        /// <summary>
        /// Inverse of putArgument: rebuilds paramSL and paramSL1 from scratch, adding a slot only
        /// for a field that differs from its reset value. Call it before serializing, or the
        /// XmlIgnore fields are lost.
        /// </summary>
        public void faitArgument()
        {
            // If every paramSL field is at its default, paramSL stays "" and putArgument later
            // skips that whole block.
            paramSL="";
            if(heritage!=0) paramSL=addArgument(paramSL,1,heritage.ToString());
            if(numLevel!=0) paramSL=addArgument(paramSL,2,numLevel.ToString());
            if(viewMode!=0) paramSL=addArgument(paramSL,3,viewMode.ToString());
            if(publishMode!=0) paramSL=addArgument(paramSL,4,publishMode.ToString());
            if(timeSlot!=0) paramSL=addArgument(paramSL,5,timeSlot.ToString());
            if(masterMode!=2) paramSL=addArgument(paramSL,6,masterMode.ToString());
            // Joins the list as userID:right pairs separated by commas. For example, entries (12,
            // 3) and (15, 1) give "12:3,15:1". A null _slRightL throws here.
            if(_slRightL.Count!=0)
            {
                string sL="";
                for(int i=0;i<_slRightL.Count;i++)
                {
                    if(sL!="") sL+=",";
                    sL+=_slRightL[i]._userID.ToString()+":"+_slRightL[i]._right.ToString();
                }
                paramSL=addArgument(paramSL,7,sL);
            }
            if(_TVSlideDir!="")
            {
                paramSL=addArgument(paramSL,8,_TVSlideDir);
            }
            if(publishEvery!=0)
            {
                paramSL=addArgument(paramSL,9,publishEvery.ToString());
            }
            if(_slMail.Count!=0)
            {
                string sL="";
                for(int i=0;i<_slMail.Count;i++)
                {
                    if(sL!="") sL+=",";
                    sL+=_slMail[i]._userID.ToString()+":"+_slMail[i]._right.ToString();
                }
                paramSL=addArgument(paramSL,10,sL);
            }
            if(upperLevelWarn!=0)
            {
                paramSL=addArgument(paramSL,11,upperLevelWarn.ToString());
            }

            if (ChangeOnlyAfterEndOfCycle != 0)
            {
                paramSL = addArgument(paramSL, 12, ChangeOnlyAfterEndOfCycle.ToString());
            }
            if (groupeDemarrage != 0)
            {
                paramSL = addArgument(paramSL, 14, groupeDemarrage.ToString());
            }
            if (groupeFin != 0)
            {
                paramSL = addArgument(paramSL, 15, groupeFin.ToString());
            }
            if (XMLScreenOn != "")
            {
                paramSL = addArgument(paramSL, 16, XMLScreenOn);
            }
            if (XMLScreenOff != "")
            {
                paramSL = addArgument(paramSL, 17, XMLScreenOff);
            }
            if (XMLScreenState != "")
            {
                paramSL = addArgument(paramSL, 18, XMLScreenState);
            }
            // bool.ToString gives "True". putArgument only checks that the slot is non-empty.
            if (iptv)
            {
                paramSL = addArgument(paramSL, 19, iptv.ToString());
            }
            if (iptvDir != "")
            {
                paramSL = addArgument(paramSL, 20, iptvDir);
            }
            if (SamsungScreenCommand!= "")
            {
                paramSL = addArgument(paramSL, 21, SamsungScreenCommand);
            }
            if (dureeMedia != 0)
            {
                paramSL = addArgument(paramSL, 22, dureeMedia.ToString());
            }
            if (listeMedia != "")
            {
                paramSL = addArgument(paramSL, 23, listeMedia);
            }
            if (heure1 != 0)
            {
                paramSL = addArgument(paramSL, 24, heure1.ToString());
            }
            if (heure2 != 0)
            {
                paramSL = addArgument(paramSL, 25, heure2.ToString());
            }
            if (heure3 != 0)
            {
                paramSL = addArgument(paramSL, 26, heure3.ToString());
            }
            if (heure4 != 0)
            {
                paramSL = addArgument(paramSL, 27, heure4.ToString());
            }
            if (heure5 != 0)
            {
                paramSL = addArgument(paramSL, 28, heure5.ToString());
            }
            if (heure6 != 0)
            {
                paramSL = addArgument(paramSL, 29, heure6.ToString());
            }
            if (jobID != 0)
            {
                paramSL = addArgument(paramSL, 30, jobID.ToString());
            }
            if (vueEveryWhere != "")
            {
                paramSL = addArgument(paramSL, 31, vueEveryWhere);
            }
            if (modeExport != 0)
            {
                paramSL = addArgument(paramSL, 32, modeExport.ToString());
            }
            if (jobID1 != 0)
            {
                paramSL = addArgument(paramSL, 33, jobID1.ToString());
            }
            if (resFlags != 0)
            {
                paramSL = addArgument(paramSL, 34, resFlags.ToString());
            }
            if (scrx != 0)
            {
                paramSL = addArgument(paramSL, 35, scrx.ToString());
            }
            if (scry != 0)
            {
                paramSL = addArgument(paramSL, 36, scry.ToString());
            }
            if (resDx != 0)
            {
                paramSL = addArgument(paramSL, 37, resDx.ToString());
            }
            if (resDy != 0)
            {
                paramSL = addArgument(paramSL, 38, resDy.ToString());
            }
            if (resTx != 0)
            {
                paramSL = addArgument(paramSL, 39, resTx.ToString());
            }
            if (resTy != 0)
            {
                paramSL = addArgument(paramSL, 40, resTy.ToString());
            }
            if (licence != 0)
            {
                paramSL = addArgument(paramSL, 41, licence.ToString());
            }
            if (flags != 0)
            {
                paramSL = addArgument(paramSL, 42, flags.ToString());
            }

            if (tvtcond != 0)
            {
                paramSL = addArgument(paramSL, 43, tvtcond.ToString());
            }
            if (advancedMode != 0)
            {
                paramSL = addArgument(paramSL, 44, advancedMode.ToString());
            }
            if (tvtcond2 != 0)
            {
                paramSL = addArgument(paramSL, 45, tvtcond2.ToString());
            }
            if (Kasa != 0)
            {
                paramSL = addArgument(paramSL, 46, Kasa.ToString());
            }
            if (KasaMail != "")
            {
                paramSL = addArgument(paramSL, 47, KasaMail);
            }
            if (KasaPassword != "")
            {
                paramSL = addArgument(paramSL, 48, KasaPassword);
            }
            if (KasaToken != "")
            {
                paramSL = addArgument(paramSL, 49, KasaToken);
            }
            if (timeZone != "")
            {
                paramSL = addArgument(paramSL, 50, timeZone);
            }





            // paramSL1 is rebuilt independently of paramSL, and slots 1 to 27 use the same
            // numbering putArgument reads back.
            paramSL1= "";

            if(Societe!="")
            {
                paramSL1=addArgument(paramSL1,1,Societe);
            }
            if(Integrateur!="")
            {
                paramSL1=addArgument(paramSL1,2,Integrateur);
            }
            if(clientName!="")
            {
                paramSL1=addArgument(paramSL1,3,clientName);
            }
            if(clientMail!="")
            {
                paramSL1=addArgument(paramSL1,4,clientMail);
            }
            if(clientTel!="")
            {
                paramSL1=addArgument(paramSL1,5,clientTel);
            }
            if(adminName!="")
            {
                paramSL1=addArgument(paramSL1,6,adminName);
            }
            if(adminMail!="")
            {
                paramSL1=addArgument(paramSL1,7,adminMail);
            }
            if(adminTel!="")
            {
                paramSL1=addArgument(paramSL1,8,adminTel);
            }
            if(clientPrenom!="")
            {
                paramSL1=addArgument(paramSL1,9,clientPrenom);
            }
            if(adminPrenom!="")
            {
                paramSL1=addArgument(paramSL1,10,adminPrenom);
            }
            if(nbreLicences!=0)
            {
                paramSL1=addArgument(paramSL1,11,nbreLicences.ToString());
            }
            if(adresse!="")
            {
                paramSL1=addArgument(paramSL1,12,adresse);
            }
            if(ville!="")
            {
                paramSL1=addArgument(paramSL1,13,ville);
            }
            if(codePostal!="")
            {
                paramSL1=addArgument(paramSL1,14,codePostal);
            }
            if(pays!="")
            {
                paramSL1=addArgument(paramSL1,15,pays);
            }
            if(commentaires!="")
            {
                paramSL1=addArgument(paramSL1,16,commentaires);
            }
            if(clientPortable!="")
            {
                paramSL1=addArgument(paramSL1,17,clientPortable);
            }
            if(adminPortable!="")
            {
                paramSL1=addArgument(paramSL1,18,adminPortable);
            }
            if (jjID != 0)
            {
                paramSL1 = addArgument(paramSL1, 19, jjID.ToString());
            }
            if (publishJobID != 0)
            {
                paramSL1 = addArgument(paramSL1, 20, publishJobID.ToString());
            }
            // Same userID:right encoding as paramSL slot 7. A null slRightL1 throws.
            if (slRightL1.Count != 0)
            {
                string sL = "";
                for (int i = 0; i < slRightL1.Count; i++)
                {
                    if (sL != "") sL += ",";
                    sL += slRightL1[i]._userID.ToString() + ":" + slRightL1[i]._right.ToString();
                }
                paramSL1 = addArgument(paramSL1, 21, sL);
            }
            if (statsConfig != "")
            {
                paramSL1 = addArgument(paramSL1, 22, statsConfig);
            }
            if (jobStats != 0)
            {
                paramSL1 = addArgument(paramSL1, 23, jobStats.ToString());
            }
            // Slot 27 is added before slot 24. putArgument reads each slot by its number.
            if (databaseLevelForEverwhereSite != 0)
            {
                paramSL1 = addArgument(paramSL1, 27, databaseLevelForEverwhereSite.ToString());
            }
            if (databaseLevelForEmergency != 0)
            {
                paramSL1 = addArgument(paramSL1, 24, databaseLevelForEmergency.ToString());
            }
            if (DistributeurId != 0)
            {
                paramSL1 = addArgument(paramSL1, 25, DistributeurId.ToString());
            }
            if (InstallateurId!=0)
            {
                paramSL1= addArgument(paramSL1, 26, InstallateurId.ToString());
            }
            // Keeps the serialized FlagsWA in step with the publishMode just packed.
            updateFlagsWA();
        }

        /// <summary>
        /// Returns the value paired with the first matching key in playerPCParamsCom, or "" when
        /// the list is empty or the key is absent. Needs playerPCParamsVal to hold an entry at the
        /// matched index.
        /// </summary>
        public string prendParamPlayerPC(string com)
        {
            int l = playerPCParamsCom.Count;
            if (l == 0) return "";
            for (int i = 0; i < l; i++)
            {
                if (playerPCParamsCom[i] == com)
                {
                    return (playerPCParamsVal[i]);
                }
            }
            return "";
        }

        /// <summary>
        /// Replaces the value of the first matching key only. An unknown key is ignored and nothing
        /// is added, so keys must already exist in both parallel lists.
        /// </summary>
        public void metParamPlayerPC(string com, string param)
        {
            int l = playerPCParamsCom.Count;
            if (l == 0) return;
            for (int i = 0; i < l; i++)
            {
                if (playerPCParamsCom[i] == com)
                {
                    playerPCParamsVal[i] = param;
                    return;
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when at least one handler is attached. It is called only by
        /// the setters of State, slRightL, slMail and TVSlideDir.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Orders levels by name with String.Compare, which is culture-sensitive and puts a null
        /// name before any non-null one. An argument that is not a ScheduleLevels throws
        /// InvalidCastException, and a null argument throws on sL.name. Being an explicit
        /// implementation, it is reached only through IComparable, for example by List.Sort with
        /// the default comparer.
        /// </summary>
        int System.IComparable.CompareTo(object obj)
        {
            ScheduleLevels sL = (ScheduleLevels)obj;
            return String.Compare(this.name, sL.name);
            
        }
    }

}

/*
 * Reads and writes the program's metadata store (categories, field definitions, lists and per-item
 * records) and pulls technical file properties from the MediaInfo library into those records. The
 * public entry points switch on TVT.typeDB and route both the SQL Server and SQL Server CE
 * settings to the matching ...SQL methods of this partial class; any other setting gets an empty
 * or minimal result. The ...CE methods that open a connection create one SqlCeConnection per call,
 * use myConnectionStringRead for queries and myConnectionString for updates, and close and dispose
 * it in finally. Methods with a try block do not rethrow: the exception message is stored in the
 * error field, and the MediaInfo methods also write it to TVT's debug log.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlServerCe;
using System.Text;
using System.Runtime.InteropServices;
using System.Linq;

namespace QuaviZo.sources {
    public partial class TVToolsLocalDatabase {
        /// <summary>
        /// Connection string used by the CE update path (saveModifRensCategoryCE); queries use
        /// myConnectionStringRead instead.
        /// </summary>
        public string myConnectionString;
        public string myConnectionStringRead;
        /// <summary>
        /// Receives the message of the last exception caught by the methods here; nothing in this
        /// code clears it on success, so callers should reset it before a call if they test it
        /// afterwards.
        /// </summary>
        public string error;
        public string info;
        public int ok;

        /// <summary>
        /// Supplies the database type switch (typeDB), localized messages (getMessage), the debug
        /// log (AjouteDebug) and the traceDuration flag read by the methods below.
        /// </summary>
        private masterTVTClass TVT;


        /// <summary>
        /// Win32 call that writes the short (8.3) form of an existing path into the StringBuilder,
        /// up to shortPathLength characters, and returns the length written; the MediaInfo methods
        /// open files through this short form.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]

        public static extern int GetShortPathName([MarshalAs(UnmanagedType.LPTStr)] string path,
                                         [MarshalAs(UnmanagedType.LPTStr)] StringBuilder shortPath, int shortPathLength);




        /// <summary>
        /// Returns categories for the category picker; maxC is passed through unchanged to the SQL
        /// variant, and an unknown database type yields an empty list rather than null.
        /// </summary>
        public List<rensCategory> chercheCategory(int maxC) {
            switch (TVT.typeDB) {
                case masterTVTClass.TYPEDB_SQLCE:
                case masterTVTClass.TYPEDB_SQL: return (chercheCategorySQL(maxC));
            }
            List<rensCategory>  cl = new List<rensCategory>();
            return cl;
        }

        /// <summary>
        /// Persists the edited category list only for the SQL setting; with the CE setting this
        /// call does nothing, although a CE writer exists below as saveModifRensCategoryCE.
        /// </summary>
        public void saveModifRensCategory(List<rensCategory> rcl) {
            switch (TVT.typeDB) {
                case masterTVTClass.TYPEDB_SQLCE: break;
                case masterTVTClass.TYPEDB_SQL: saveModifRensCategorySQL(rcl); break;
            }
        }

        /// <summary>
        /// Returns the field definitions; an unknown database type yields an empty list.
        /// </summary>
        public List<Champs> chercheChamps() {
            switch (TVT.typeDB) {
                case masterTVTClass.TYPEDB_SQLCE:
                case masterTVTClass.TYPEDB_SQL: return (chercheChampsSQL());
            }
            List<Champs>  cl = new List<Champs>();
            return cl;
        }

        /// <summary>
        /// Returns the list definitions; an unknown database type yields an empty list.
        /// </summary>
        public List<RensListeDef> chercheListes() {
            switch (TVT.typeDB) {
                case masterTVTClass.TYPEDB_SQLCE:
                case masterTVTClass.TYPEDB_SQL: return(chercheListesSQL());
            }
            List<RensListeDef> cl = new List<RensListeDef>();
            return cl;
        }

        /// <summary>
        /// Unlike the other lookups, an unknown database type returns null here, so callers must
        /// test the result before iterating.
        /// </summary>
        public List<RensListe> reloadListe(int compteurLRD, int type, int classement) {
            switch (TVT.typeDB) {
                case masterTVTClass.TYPEDB_SQLCE:
                case masterTVTClass.TYPEDB_SQL: return (reloadListeSQL(compteurLRD,type,classement));
            }
            return null;
        }

        /// <summary>
        /// For an unknown database type the result is a bare IDRens carrying only the requested
        /// number and name, with no fields loaded.
        /// </summary>
        public IDRens chargeID(int numIDRens, string realName) {
            switch (TVT.typeDB) {
                case masterTVTClass.TYPEDB_SQLCE:
                case masterTVTClass.TYPEDB_SQL: return (chargeIDSQL(numIDRens, realName));
            }
            IDRens idr = new IDRens();
            idr._numIDRens = numIDRens;
            idr._realName = realName;
            return idr;
        }


        /// <summary>
        /// For an unknown database type the request is not applied: a null or empty vAM.val yields
        /// null, any other input yields an empty valiseAModifRes, with debug log entries written
        /// before and after that check.
        /// </summary>
        public valiseAModifRes effectueModifsID(valiseAModifID vAM) {
            switch (TVT.typeDB) {
                case masterTVTClass.TYPEDB_SQLCE:
                case masterTVTClass.TYPEDB_SQL: return (effectueModifsIDSQL(vAM));
            }
            valiseAModifRes vEtat = new valiseAModifRes();
            TVT.AjouteDebug("effectueModifsID");

            if (vAM == null || vAM.val == null || vAM.val.Count == 0) return null;
            TVT.AjouteDebug("effectueModifsID fin");
            return vEtat;
        }


        /// <summary>
        /// Wraps a label and a value as a detached IDRensItem: numeroChamp and numIDRens are 0, so
        /// the item is tied to no stored record, and _typeChamp is copied from the Champs built
        /// here so both carry the same type.
        /// </summary>
        public IDRensItem IDInfosFileElt(string title, string info, int type) {
            IDRensItem idl = new IDRensItem();
            Champs c = new Champs();
            c._nomChamp = title;
            c._typeChamp = type;
            idl._numeroChamp = 0;
            idl._numIDRens = 0;
            idl._champs = c;
            idl._typeChamp = idl._champs._typeChamp;
            idl._rensString = info;
            return idl;
        }

        /// <summary>
        /// Appends a general block of MediaInfo properties to idr._lidInfo, then an image block for
        /// extensions in the list below or a video block plus an audio block otherwise; an item of
        /// type 10 with empty text opens each block. Items are appended, never replaced, so calling
        /// twice on the same idr duplicates them.
        /// </summary>
        public void chargeIDInfosFile(IDRens idr, string name) {
            try {
                MediaInfoLib.MediaInfo MI = new MediaInfoLib.MediaInfo();
                // An empty reply to the Info_Version option means the loaded library rejected the
                // requested version; the method then logs and returns without adding anything.
                String ReturnValue = MI.Option("Info_Version", "0.7.0.0;MediaInfoDLL_Example_CS;0.7.0.0");
                if (ReturnValue.Length == 0) {
                    TVT.AjouteDebug("MediaInfo.Dll: this version of the DLL is not compatible");
                    return;
                }
                bool isPicture = false;
                // The extension is the text after the last dot, compared case-insensitively, so
                // "Photo.JPG" matches "jpg"; a name with no dot keeps isPicture false and is read
                // as video and audio.
                int pos = name.LastIndexOf('.');
                if (pos != -1) {
                    string ext = name.Substring(pos + 1);
                    List<String> lpics = new List<String>();
                    lpics.Add("tga");
                    lpics.Add("cr2");
                    lpics.Add("tif");
                    lpics.Add("jpeg");
                    lpics.Add("jpg");
                    lpics.Add("png");
                    lpics.Add("bmp");
                    lpics.Add("doc");
                    lpics.Add("docx");
                    lpics.Add("txt");
                    lpics.Add("pdf");
                    lpics.Add("psd");
                    lpics.Add("gif");
                    lpics.Add("tiff");
                    lpics.Add("swf");
                    lpics.Add("flv");
                    lpics.Add("fla");
                    lpics.Add("xls");
                    lpics.Add("xlsx");
                    lpics.Add("xlsm");
                    lpics.Add("xlsmx");
                    lpics.Add("indd");
                    lpics.Add("eps");
                    lpics.Add("ai");
                    lpics.Add("exe");
                    lpics.Add("dmg");
                    lpics.Add("aep");
                    lpics.Add("prproj");
                    lpics.Add("etc");
                    for (int i = 0; i < lpics.Count; i++) {
                        if (ext.Equals(lpics[i], StringComparison.InvariantCultureIgnoreCase)) {
                            isPicture = true;
                            break;
                        }
                    }
                }
                // The short form is what MediaInfo opens, while the full name is still stored as
                // the value of the second item, so the record shows the path the user knows.
                StringBuilder shortPath = new StringBuilder(255);
                GetShortPathName(name, shortPath, shortPath.Capacity);
                string shortName = shortPath.ToString();
                
                MI.Open(shortName);
                // Labels are passed as numeric strings and values are MediaInfo's text for stream
                // 0 of each kind; a property the file lacks comes back as MediaInfo's empty text
                // and is stored as-is.
                idr._lidInfo.Add(IDInfosFileElt("383", "", 10));
                idr._lidInfo.Add(IDInfosFileElt("155", name, 0));
                idr._lidInfo.Add(IDInfosFileElt("344", MI.Get(MediaInfoLib.StreamKind.General, 0, 81), 0));
                idr._lidInfo.Add(IDInfosFileElt("345", MI.Get(MediaInfoLib.StreamKind.General, 0, 114), 0));
                idr._lidInfo.Add(IDInfosFileElt("346", MI.Get(MediaInfoLib.StreamKind.General, 0, 115), 0));
                idr._lidInfo.Add(IDInfosFileElt("347", MI.Get(MediaInfoLib.StreamKind.General, 0, 259), 0));
                idr._lidInfo.Add(IDInfosFileElt("348", MI.Get(MediaInfoLib.StreamKind.General, 0, 147), 0));
                idr._lidInfo.Add(IDInfosFileElt("349", MI.Get(MediaInfoLib.StreamKind.General, 0, 200), 0));
                idr._lidInfo.Add(IDInfosFileElt("350", MI.Get(MediaInfoLib.StreamKind.General, 0, 186), 0));
                idr._lidInfo.Add(IDInfosFileElt("351", MI.Get(MediaInfoLib.StreamKind.General, 0, 168), 0));
                idr._lidInfo.Add(IDInfosFileElt("352", MI.Get(MediaInfoLib.StreamKind.General, 0, 183), 0));
                idr._lidInfo.Add(IDInfosFileElt("353", MI.Get(MediaInfoLib.StreamKind.General, 0, 152), 0));
                idr._lidInfo.Add(IDInfosFileElt("354", MI.Get(MediaInfoLib.StreamKind.General, 0, 157), 0));
                idr._lidInfo.Add(IDInfosFileElt("355", MI.Get(MediaInfoLib.StreamKind.General, 0, 231), 0));
                idr._lidInfo.Add(IDInfosFileElt("356", MI.Get(MediaInfoLib.StreamKind.General, 0, 179), 0));
                idr._lidInfo.Add(IDInfosFileElt("357", MI.Get(MediaInfoLib.StreamKind.General, 0, 201), 0));
                idr._lidInfo.Add(IDInfosFileElt("358", MI.Get(MediaInfoLib.StreamKind.General, 0, 206), 0));
                idr._lidInfo.Add(IDInfosFileElt("359", MI.Get(MediaInfoLib.StreamKind.General, 0, 208), 0));
                idr._lidInfo.Add(IDInfosFileElt("380", MI.Get(MediaInfoLib.StreamKind.General, 0, 76), 0));
                idr._lidInfo.Add(IDInfosFileElt("360", MI.Get(MediaInfoLib.StreamKind.General, 0, 47), 0));
                idr._lidInfo.Add(IDInfosFileElt("361", MI.Get(MediaInfoLib.StreamKind.General, 0, 85), 0));
                idr._lidInfo.Add(IDInfosFileElt("362", MI.Get(MediaInfoLib.StreamKind.General, 0, 87), 0));
                idr._lidInfo.Add(IDInfosFileElt("363", MI.Get(MediaInfoLib.StreamKind.General, 0, 93), 0));
                // The image block uses the Image stream kind and omits the audio block, so a
                // matched extension never produces audio items even if the file has sound.
                if (isPicture) { 
                    idr._lidInfo.Add(IDInfosFileElt("862", "", 10));
                    idr._lidInfo.Add(IDInfosFileElt("386", MI.Get(MediaInfoLib.StreamKind.Image, 0, 13), 0));
                    idr._lidInfo.Add(IDInfosFileElt("364", MI.Get(MediaInfoLib.StreamKind.Image, 0, 33), 0));
                    idr._lidInfo.Add(IDInfosFileElt("365", MI.Get(MediaInfoLib.StreamKind.Image, 0, 35), 0));
                    idr._lidInfo.Add(IDInfosFileElt("368", MI.Get(MediaInfoLib.StreamKind.Image, 0, 39), 0));
                } else {
                    idr._lidInfo.Add(IDInfosFileElt("382", "", 10));
                    idr._lidInfo.Add(IDInfosFileElt("344", MI.Get(MediaInfoLib.StreamKind.Video, 0, 68), 0));
                    idr._lidInfo.Add(IDInfosFileElt("364", MI.Get(MediaInfoLib.StreamKind.Video, 0, 85), 0));
                    idr._lidInfo.Add(IDInfosFileElt("365", MI.Get(MediaInfoLib.StreamKind.Video, 0, 89), 0));
                    idr._lidInfo.Add(IDInfosFileElt("366", MI.Get(MediaInfoLib.StreamKind.Video, 0, 98), 0));
                    idr._lidInfo.Add(IDInfosFileElt("367", MI.Get(MediaInfoLib.StreamKind.Video, 0, 78), 0));
                    idr._lidInfo.Add(IDInfosFileElt("368", MI.Get(MediaInfoLib.StreamKind.Video, 0, 125), 0));
                    idr._lidInfo.Add(IDInfosFileElt("369", MI.Get(MediaInfoLib.StreamKind.Video, 0, 108), 0));
                    idr._lidInfo.Add(IDInfosFileElt("370", MI.Get(MediaInfoLib.StreamKind.Video, 0, 42), 0));
                    idr._lidInfo.Add(IDInfosFileElt("371", MI.Get(MediaInfoLib.StreamKind.Video, 0, 12), 0));
                    idr._lidInfo.Add(IDInfosFileElt("372", MI.Get(MediaInfoLib.StreamKind.Video, 0, 75), 0));
                    idr._lidInfo.Add(IDInfosFileElt("373", MI.Get(MediaInfoLib.StreamKind.Video, 0, 148), 0));
                    idr._lidInfo.Add(IDInfosFileElt("381", "", 10));
                    idr._lidInfo.Add(IDInfosFileElt("344", MI.Get(MediaInfoLib.StreamKind.Audio, 0, 61), 0));
                    idr._lidInfo.Add(IDInfosFileElt("360", MI.Get(MediaInfoLib.StreamKind.Audio, 0, 12), 0));
                    idr._lidInfo.Add(IDInfosFileElt("374", MI.Get(MediaInfoLib.StreamKind.Audio, 0, 18), 0));
                    idr._lidInfo.Add(IDInfosFileElt("370", MI.Get(MediaInfoLib.StreamKind.Audio, 0, 37), 0));
                    idr._lidInfo.Add(IDInfosFileElt("375", MI.Get(MediaInfoLib.StreamKind.Audio, 0, 63), 0));
                    idr._lidInfo.Add(IDInfosFileElt("376", MI.Get(MediaInfoLib.StreamKind.Audio, 0, 65), 0));
                    idr._lidInfo.Add(IDInfosFileElt("377", MI.Get(MediaInfoLib.StreamKind.Audio, 0, 72), 0));
                    idr._lidInfo.Add(IDInfosFileElt("378", MI.Get(MediaInfoLib.StreamKind.Audio, 0, 77), 0));
                    idr._lidInfo.Add(IDInfosFileElt("379", MI.Get(MediaInfoLib.StreamKind.Audio, 0, 81), 0));
                    idr._lidInfo.Add(IDInfosFileElt("373", MI.Get(MediaInfoLib.StreamKind.Audio, 0, 110), 0));
                }
                MI.Close();
            } catch (Exception ex) {
                error = ex.Message;
                TVT.AjouteDebug("chargeIDInfosFile ERROR:" + error);
            } finally {

            }
        }

        /// <summary>
        /// Returns pixel width and height through w and h, reading the Image stream for extensions
        /// in the list below and the Video stream otherwise; both stay 0 if the library check fails
        /// or any step throws.
        /// </summary>
        public void getMediaInfoSize(string name, out int w, out int h) {
            w = 0;
            h = 0;
            try {
                MediaInfoLib.MediaInfo MI = new MediaInfoLib.MediaInfo();
                String ReturnValue = MI.Option("Info_Version", "0.7.0.0;MediaInfoDLL_Example_CS;0.7.0.0");
                if (ReturnValue.Length == 0) {
                    TVT.AjouteDebug("MediaInfo.Dll: this version of the DLL is not compatible");
                    return;
                }
                // Same extension test as in chargeIDInfosFile; a name without a dot is measured as
                // video.
                bool isPicture = false;
                int pos = name.LastIndexOf('.');
                if (pos != -1) {
                    string ext = name.Substring(pos + 1);
                    List<String> lpics = new List<String>();
                    lpics.Add("tga");
                    lpics.Add("cr2");
                    lpics.Add("tif");
                    lpics.Add("jpeg");
                    lpics.Add("jpg");
                    lpics.Add("png");
                    lpics.Add("bmp");
                    lpics.Add("doc");
                    lpics.Add("docx");
                    lpics.Add("txt");
                    lpics.Add("pdf");
                    lpics.Add("psd");
                    lpics.Add("gif");
                    lpics.Add("tiff");
                    lpics.Add("swf");
                    lpics.Add("flv");
                    lpics.Add("fla");
                    lpics.Add("xls");
                    lpics.Add("xlsx");
                    lpics.Add("xlsm");
                    lpics.Add("xlsmx");
                    lpics.Add("indd");
                    lpics.Add("eps");
                    lpics.Add("ai");
                    lpics.Add("exe");
                    lpics.Add("dmg");
                    lpics.Add("aep");
                    lpics.Add("prproj");
                    lpics.Add("etc");
                    for (int i = 0; i < lpics.Count; i++) {
                        if (ext.Equals(lpics[i], StringComparison.InvariantCultureIgnoreCase)) {
                            isPicture = true;
                            break;
                        }
                    }
                }
                StringBuilder shortPath = new StringBuilder(255);
                GetShortPathName(name, shortPath, shortPath.Capacity);
                string shortName = shortPath.ToString();

                MI.Open(shortName);
                string ws = "", hs = "";
                if (isPicture) {
                    ws = MI.Get(MediaInfoLib.StreamKind.Image, 0, 32);
                    hs = MI.Get(MediaInfoLib.StreamKind.Image, 0, 34);
                } else {
                    ws = MI.Get(MediaInfoLib.StreamKind.Video, 0, 86);
                    hs = MI.Get(MediaInfoLib.StreamKind.Video, 0, 90);
                }
                // Strips the unit and spaces from MediaInfo's formatted size, for example "1 920
                // pixels" becomes "1 920 " and then "1920", which Int32.Parse accepts.
                if (ws.Contains("pixels")) ws = ws.Replace("pixels", "");
                if (hs.Contains("pixels")) hs = hs.Replace("pixels", "");
                if (ws.Contains(" ")) ws = ws.Replace(" ", "");
                if (hs.Contains(" ")) hs = hs.Replace(" ", "");
                MI.Close();

                // w is assigned before h is parsed, so if only the height text is unparsable (for
                // example empty for a file with no such stream) the caller gets the real width and
                // h = 0.
                w = Int32.Parse(ws);
                h = Int32.Parse(hs);

            } catch (Exception ex) {
                error = ex.Message;
                TVT.AjouteDebug("getMediaInfoSiz ERROR:" + error);
            } finally {

            }


        }


        /// <summary>
        /// Returns the duration in milliseconds of the first audio stream, parsed from an
        /// "h:m:s.fraction" text; the fraction is dropped, so "01:02:03.456" gives (3 + 2*60 +
        /// 1*3600) * 1000 = 3723000. The file is opened by its full name here, not through
        /// GetShortPathName.
        /// </summary>
        public int getMediaInfoDuration(string name) {
            int dur = 0; 
            try {
                MediaInfoLib.MediaInfo MI = new MediaInfoLib.MediaInfo();
                String ReturnValue = MI.Option("Info_Version", "0.7.0.0;MediaInfoDLL_Example_CS;0.7.0.0");
                if (ReturnValue.Length == 0) {
                    TVT.AjouteDebug("MediaInfo.Dll: this version of the DLL is not compatible");
                    return dur;
                }

                MI.Open(name);
                string vs = MI.Get(MediaInfoLib.StreamKind.Audio, 0, 61);

                // Parse failures are swallowed by this inner catch so the method still closes
                // MediaInfo and returns 0; text with fewer than two colons or no dot after the
                // minutes also leaves dur at 0.
                try {
                    string x;
                    int pos = vs.IndexOf(':');
                    if (pos != -1) {
                        x = vs.Substring(0, pos);
                        vs = vs.Substring(pos + 1);
                        string h = "0", m = "0", s = "0";
                        h = Int32.Parse(x).ToString();
                        pos = vs.IndexOf(':');
                        if (pos != -1) {
                            x = vs.Substring(0, pos);
                            vs = vs.Substring(pos + 1);
                            m = Int32.Parse(x).ToString();
                            pos = vs.IndexOf('.');
                            if (pos != -1) {
                                x = vs.Substring(0, pos);
                                vs = vs.Substring(pos + 1);
                                s = Int32.Parse(x).ToString();
                                // Summed in whole seconds before the multiply; an int holds this
                                // product only up to about 596 hours.
                                int durms = Int32.Parse(s) + Int32.Parse(m) * 60 + Int32.Parse(h) * 3600;
                                durms *= 1000;
                                dur = durms;
                            }
                        }
                    }
                } catch { }

                MI.Close();
            } catch (Exception ex) {
                error = ex.Message;
                TVT.AjouteDebug("chargeIDInfosFile ERROR:" + error);
            } finally {

            }
            return dur;
        }

        /// <summary>
        /// Saves field-definition edits only for the SQL setting; the CE setting does nothing, and
        /// any other type only checks for an empty request and writes a log line.
        /// </summary>
        public void sauveIDRensFieldWindow(valiseAModifIDRensDef va) {
            switch (TVT.typeDB) {
                case masterTVTClass.TYPEDB_SQLCE: break;
                case masterTVTClass.TYPEDB_SQL: sauveIDRensFieldWindowSQL(va); break;
                default:
                    if (va == null || va.vAL == null || va.vAL.Count == 0) return;
                    TVT.AjouteDebug("effectueModifsID fin");
                    break;
            }


        }

        /// <summary>
        /// Both SQL settings save through sauveIDListesWindowSQL; any other type only checks that
        /// vAL and vAL1 are present and writes a log line.
        /// </summary>
        public void sauveIDListesWindow(valiseAModifIDListeDef va) {
            switch (TVT.typeDB) {
                case masterTVTClass.TYPEDB_SQLCE:
                case masterTVTClass.TYPEDB_SQL: sauveIDListesWindowSQL(va); return;
            }

            if (va == null || va.vAL == null || va.vAL1 == null) return;
            TVT.AjouteDebug("effectueModifsID fin");
            return;
        }


        /// <summary>
        /// Builds the category list from the CE database with a synthetic first entry (compteur -1,
        /// catNum 0, localized label) followed by at most maxC rows; 0 or any value of 46 and above
        /// becomes 46.
        /// </summary>
        public List<rensCategory> chercheCategoryCE(int maxC) {
            List<rensCategory> cl = new List<rensCategory>();
            SqlCeConnection myConnection = null;

            // Masking the sign bit keeps TickCount non-negative so the elapsed time printed below
            // is a plain subtraction.
            int dStart = Environment.TickCount & Int32.MaxValue;
            if(maxC == 0 || maxC >= 46)maxC = 46;
            try {

                rensCategory rc = new rensCategory();
                rc._compteur = -1;
                rc._catNum = 0; rc._catName = TVT.getMessage(88);
                cl.Add(rc);
                List<rensCategory> rcListeTemp = new List<rensCategory>();


                myConnection = new SqlCeConnection(myConnectionStringRead);
                if (myConnection != null) {
                    myConnection.Open();
                    string sqlCmdText = "SELECT RensCategory.* FROM RensCategory ORDER BY RensCategory.catNum;";

                    SqlCeCommand myCommand = new SqlCeCommand(sqlCmdText);
                    myCommand.Connection = myConnection;
                    SqlCeDataReader myReader1;

                    myReader1 = myCommand.ExecuteReader();
                    int nbcat = 0;
                    // Columns are read by position from SELECT *, so the table must keep compteur,
                    // catNum, catName, catOrder, catColor and bufVX0..bufVX9 in that order; a NULL
                    // column leaves the field at its default.
                    while (myReader1.Read()) {
                        rensCategory r = new rensCategory();
                        if (!myReader1.IsDBNull(0)) r._compteur = myReader1.GetInt32(0);
                        if (!myReader1.IsDBNull(1)) r._catNum = myReader1.GetInt32(1);
                        if (!myReader1.IsDBNull(2)) r._catName = myReader1.GetString(2);
                        if (!myReader1.IsDBNull(3)) r._catOrder = myReader1.GetInt32(3);
                        if (!myReader1.IsDBNull(4)) r._catColor = myReader1.GetInt32(4);
                        if (!myReader1.IsDBNull(5)) r._bufVX[0] = myReader1.GetInt32(5);
                        if (!myReader1.IsDBNull(6)) r._bufVX[1] = myReader1.GetInt32(6);
                        if (!myReader1.IsDBNull(7)) r._bufVX[2] = myReader1.GetInt32(7);
                        if (!myReader1.IsDBNull(8)) r._bufVX[3] = myReader1.GetInt32(8);
                        if (!myReader1.IsDBNull(9)) r._bufVX[4] = myReader1.GetInt32(9);
                        if (!myReader1.IsDBNull(10)) r._bufVX[5] = myReader1.GetInt32(10);
                        if (!myReader1.IsDBNull(11)) r._bufVX[6] = myReader1.GetInt32(11);
                        if (!myReader1.IsDBNull(12)) r._bufVX[7] = myReader1.GetInt32(12);
                        if (!myReader1.IsDBNull(13)) r._bufVX[8] = myReader1.GetInt32(13);
                        if (!myReader1.IsDBNull(14)) r._bufVX[9] = myReader1.GetInt32(14);
                        nbcat++;
                        // bufVX[0] holds the display slot: a 0 is replaced by the row's 1-based
                        // read position and anything above 46 is clamped to 46.
                        if (r._bufVX[0] == 0) r._bufVX[0] = nbcat;
                        else { if (r._bufVX[0] > 46) r._bufVX[0] = 46; }

                        rcListeTemp.Add(r);
                        // The cap counts rows read, not distinct slots, so with maxC = 10 only the
                        // first ten rows by catNum are considered.
                        if (nbcat >= maxC) break;

                    }
                    myReader1.Close();
                    myReader1.Dispose();
                }
                // Moves at most one category per slot value 0 to 20 into cl, in slot order; for
                // example slots 3, 1, 25 come out as 1, 3, then 25. Rows with a repeated slot or a
                // slot above 20 are appended afterwards in read order.
                for (int z = 0; z <= 20; z++) {
                    for (int k = 0; k < rcListeTemp.Count; k++) {
                        if (rcListeTemp[k]._bufVX[0] == z) {
                            cl.Add(rcListeTemp[k]);
                            rcListeTemp.RemoveAt(k);
                            break;
                        }
                    }
                }
                for (int k = 0; k < rcListeTemp.Count; k++) {
                    cl.Add(rcListeTemp[k]);
                }


            } catch (Exception eor) {
                error = eor.Message;
            } finally {

                if (myConnection!=null) {
                    if (myConnection.State == ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }
            // Timing is logged only when TVT.traceDuration is set, and is logged even after a
            // caught error.
            if (TVT.traceDuration) {
                int dEnd = Environment.TickCount & Int32.MaxValue;
                TVT.AjouteDebug("chercheCategory: duration of SQL: " + (dEnd - dStart).ToString() + "ms");
            }
            return cl;
        }

        /// <summary>
        /// Updates one RensCategory row identified by compteur on a connection the caller has
        /// already opened; catName is bound to the positional "?" parameter, while the numeric
        /// values are written into the SQL text.
        /// </summary>
        public void saveModifRensCategory1CE(ref SqlCeConnection myConnection, rensCategory rc) {
            string sqlCmdText = "UPDATE RensCategory SET [catName]=?,[catOrder]='" + rc._catOrder + "',[catColor]='" + rc._catColor + "'";
            for (int i = 0; i < 10; i++) {
                sqlCmdText += ",[bufVX" + i + "]='" + rc._bufVX[i] + "'";
            }
            sqlCmdText += " WHERE (([compteur])=" + rc._compteur + ");";

            TVT.AjouteDebug("update effectueModifsIDString:" + sqlCmdText);
            SqlCeCommand myCommand1 = new SqlCeCommand(sqlCmdText);
            // A null or empty name is stored as an empty string with size 255; otherwise size is
            // (length + 1) * 2, for example "Films" gives 12.
            if (rc._catName == null || rc._catName == "") {
                myCommand1.Parameters.Add("@catName", SqlDbType.NVarChar, 255).Value = "";
            } else {
                int len = rc._catName.Length;
                len++;
                myCommand1.Parameters.Add("@catName", SqlDbType.NVarChar, len * 2).Value = rc._catName;
            }
            myCommand1.Connection = myConnection;
            myCommand1.ExecuteNonQuery();
        }

        /// <summary>
        /// Writes every category in list order over one write connection; an empty or null list
        /// returns without opening it.
        /// </summary>
        public void saveModifRensCategoryCE(List<rensCategory> rcl) {
            SqlCeConnection myConnection = null;
            if (rcl == null || rcl.Count == 0) return;
            try {
                myConnection = new SqlCeConnection(myConnectionString);
                if (myConnection != null) {
                    myConnection.Open();

                    for (int i = 0; i < rcl.Count; i++) {
                        // Renumbers the caller's objects in place so bufVX[0] becomes 1, 2, 3...
                        // in list order, which chercheCategoryCE later reads back as the display
                        // slot.
                        rcl[i]._bufVX[0] = i + 1;
                        saveModifRensCategory1CE(ref myConnection, rcl[i]);
                    }
                }
            } catch (Exception eor) {
                error = eor.Message;
            } finally {

                if (myConnection!=null) {
                    if (myConnection.State == ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns all field definitions from RensFields ordered by ordreChamp, reading columns by
        /// position so the table's column order must match the assignments below; NULL columns keep
        /// Champs defaults.
        /// </summary>
        public List<Champs> chercheChampsCE() {
            List<Champs> cl = new List<Champs>();
            SqlCeConnection myConnection = null;

            int dStart = Environment.TickCount & Int32.MaxValue;

            try {
                myConnection = new SqlCeConnection(myConnectionStringRead);
                if (myConnection != null) {
                    myConnection.Open();
                    string sqlCmdText = "SELECT RensFields.* FROM RensFields ORDER BY RensFields.ordreChamp;";

                    SqlCeCommand myCommand = new SqlCeCommand(sqlCmdText);
                    myCommand.Connection = myConnection;
                    SqlCeDataReader myReader1;

                    myReader1 = myCommand.ExecuteReader();
                    while (myReader1.Read()) {
                        Champs c = new Champs();
                        if (!myReader1.IsDBNull(0)) c._CompteurNomsChamps = myReader1.GetInt32(0);
                        if (!myReader1.IsDBNull(1)) c._typeChamp = myReader1.GetInt32(1);
                        if (!myReader1.IsDBNull(2)) c._ordreChamp = myReader1.GetInt32(2);
                        if (!myReader1.IsDBNull(3)) c._descriptionChamp = myReader1.GetString(3);
                        if (!myReader1.IsDBNull(4)) c._nomChamp = myReader1.GetString(4);
                        if (!myReader1.IsDBNull(5)) c._recherche = myReader1.GetInt32(5);
                        if (!myReader1.IsDBNull(6)) c._dupliquer = myReader1.GetInt32(6);
                        if (!myReader1.IsDBNull(7)) c._typeCategorieID = myReader1.GetInt32(7);
                        if (!myReader1.IsDBNull(8)) c._format = myReader1.GetInt32(8);
                        if (!myReader1.IsDBNull(9)) c.paramSEI = myReader1.GetString(9);
                        cl.Add(c);

                    }
                    myReader1.Close();
                    myReader1.Dispose();
                }
            } catch (Exception eor) {
                error = eor.Message;
            } finally {

                if (myConnection!=null) {
                    if (myConnection.State == ConnectionState.Open) myConnection.Close();
                    myConnection.Dispose();
                }
            }
            // Elapsed time is logged only when TVT.traceDuration is set.
            if (TVT.traceDuration) {
                int dEnd = Environment.TickCount & Int32.MaxValue;
                TVT.AjouteDebug("chercheChamps: duration of SQL: " + (dEnd - dStart).ToString() + "ms");
            }
            return cl;
        }
    }
}

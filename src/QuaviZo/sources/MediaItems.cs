using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace QuaviZo.sources
{
    /// <summary>
    /// One row of table MediaItems: a file or a directory of one of the media libraries. Columns
    /// in the order getMediaItemCE reads them: compteur, type, level, name, dirType, title,
    /// description, subtype, sizex, sizey, lastModified, company_ID, (12 not read), duration,
    /// paramSEI, condSEI, descriptionRTF, _typeIDRens, realName, created, encoded. The XmlIgnore
    /// fields below are packed into paramSEI: faitArgument before a save, putArgument after a load
    /// (slots 4 and 5 as in Champs).
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class MediaItems : basicParametersClass
    {
        // dirType values
        public const int FILE = 0;
        public const int DIRECTORY = 1;
        // type value of the playlists / databases library
        public const int PLAYLISTS = 5;

        public int compteur = 0;
        public int type = 0;
        public int level = 0; // compteur of the parent directory
        public string name = "";
        public int dirType = 0;
        public string title = "";
        public string description = "";
        public string subtype = "";
        public int sizex = 0;
        public int sizey = 0;
        public DateTime lastModified = new DateTime(2000, 1, 1);
        public int company_ID = 0;
        public int duration = 0;
        public string paramSEI = "";
        public string condSEI = "";
        public string descriptionRTF = "";
        public int _typeIDRens = 0;
        public string realName = "";
        public DateTime created = new DateTime(2000, 1, 1);
        public int encoded = 0;
        public int masterLevel = 0;
        public string canvaId = "";
        public string createdBy = "";

        [XmlIgnore]
        public int Compteur
        {
            get { return compteur; }
            set { compteur = value; }
        }

        [XmlIgnore]
        public int Level
        {
            get { return level; }
            set { level = value; }
        }

        // state in memory, never stored
        [XmlIgnore] public bool change = false;
        [XmlIgnore] public bool tempBool = false;
        [XmlIgnore] public bool mustUpdate = false;

        // packed into paramSEI, slot numbers in brackets
        [XmlIgnore] public List<SElementRights> _slRightL = new List<SElementRights>(); // 4, "userID:right" pairs
        [XmlIgnore] public bool _forbidOpen = false; // 5, bit 0x01
        [XmlIgnore] public bool _forbidModify = false; // 5, bit 0x02
        [XmlIgnore] public string author = ""; // 6
        [XmlIgnore] public int excelExport = 0; // 7
        [XmlIgnore] public string excelS1 = ""; // 8
        [XmlIgnore] public int var1 = 0; // 9, flags (0x2000: directory shown only to some users)

        public MediaItems()
        {
        }

        /// <summary>
        /// Takes the content of source, keeping this item's own identity: compteur, level,
        /// company_ID, created and createdBy.
        /// </summary>
        public void CopyMediaItems(MediaItems source)
        {
            type = source.type;
            name = source.name;
            dirType = source.dirType;
            title = source.title;
            description = source.description;
            subtype = source.subtype;
            sizex = source.sizex;
            sizey = source.sizey;
            lastModified = source.lastModified;
            duration = source.duration;
            paramSEI = source.paramSEI;
            condSEI = source.condSEI;
            descriptionRTF = source.descriptionRTF;
            _typeIDRens = source._typeIDRens;
            realName = source.realName;
            encoded = source.encoded;
            masterLevel = source.masterLevel;
            canvaId = source.canvaId;
            putArgument();
            change = true;
        }

        /// <summary>
        /// Resets the packed fields, then reads them from paramSEI. A malformed rights pair is
        /// skipped.
        /// </summary>
        public void putArgument()
        {
            _slRightL = new List<SElementRights>();
            _forbidOpen = false;
            _forbidModify = false;
            author = "";
            excelExport = 0;
            excelS1 = "";
            var1 = 0;
            if (string.IsNullOrEmpty(paramSEI)) return;
            string s = getArgument(paramSEI, 4);
            if (s != "")
            {
                foreach (string t in s.Split(','))
                {
                    string[] p = t.Split(':');
                    int y, z;
                    if (p.Length == 2 && int.TryParse(p[0], out y) && int.TryParse(p[1], out z))
                    {
                        SElementRights sr = new SElementRights();
                        sr._userID = y;
                        sr._right = z;
                        _slRightL.Add(sr);
                    }
                }
            }
            int fa;
            if (int.TryParse(getArgument(paramSEI, 5), out fa))
            {
                _forbidOpen = (fa & 0x01) == 0x01;
                _forbidModify = (fa & 0x02) == 0x02;
            }
            author = getArgument(paramSEI, 6);
            int.TryParse(getArgument(paramSEI, 7), out excelExport);
            excelS1 = getArgument(paramSEI, 8);
            int.TryParse(getArgument(paramSEI, 9), out var1);
        }

        /// <summary>
        /// Rebuilds paramSEI from the packed fields; empty values are left out.
        /// </summary>
        public void faitArgument()
        {
            string p = "";
            if (_slRightL != null && _slRightL.Count != 0)
            {
                string s = "";
                for (int i = 0; i < _slRightL.Count; i++)
                {
                    if (s != "") s += ",";
                    s += _slRightL[i]._userID.ToString() + ":" + _slRightL[i]._right.ToString();
                }
                p = addArgument(p, 4, s);
            }
            int j = 0;
            if (_forbidOpen) j += 0x01;
            if (_forbidModify) j += 0x02;
            if (j != 0) p = addArgument(p, 5, j.ToString());
            p = addArgument(p, 6, author);
            if (excelExport != 0) p = addArgument(p, 7, excelExport.ToString());
            p = addArgument(p, 8, excelS1);
            if (var1 != 0) p = addArgument(p, 9, var1.ToString());
            paramSEI = p;
        }
    }
}

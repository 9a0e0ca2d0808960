using System;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;

namespace QuaviZo.sources
{
    /// <summary>
    /// One row of the users table. The columns are read in the order of getTVTUserListCE:
    /// Compteur, Name, Password, Groupe, email, info, company_ID, startingLevel, rightString,
    /// startingLevelDesigns/Videos/Groups/Templates, flag, startingLevelTemplates1, Admin,
    /// referencedUser, startingLevelDatabase, startingLevelTemplates1b, dashboardNum,
    /// startingLevelDashboard, startingLevelMessage, param1 to param5, headLevelDesigns/Videos/
    /// Templates/Database/Templates1b, headLevel, bookingConfigurationNum, startingLevelCommands,
    /// startingLevelMD. The XmlIgnore fields have no column: faitArgument packs them into param1
    /// and putArgument unpacks them, so faitArgument runs before a save and putArgument after a
    /// load. The rights live in rightString, read into R by R.chargeRights.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class TVTUser : basicParametersClass
    {
        /// <summary>
        /// Indexes of R.rights (41, the administrator right, is userRights.RIGHT_ADMINISTRATOR); 460 to
        /// 529 hold level ids.
        /// </summary>
        public enum constRightIds
        {
            OWN_ROOM = 42
        }

        public int Compteur = 0;
        public string Name = "";
        public string Password = "";
        public int Groupe = 0;
        public string email = "";
        public string info = "";
        public int company_ID = 0;
        public int startingLevel = 0;
        public string rightString = "";
        public int startingLevelDesigns = 0;
        public int startingLevelVideos = 0;
        public int startingLevelGroups = 0;
        public int startingLevelTemplates = 0;
        public int flag = 0;
        public string startingLevelTemplates1 = "";
        public int Admin = 0; // id of the parent user, 0 for a head user
        public int referencedUser = 0;
        public int startingLevelDatabase = 0;
        public int startingLevelTemplates1b = 0;
        public int dashboardNum = 0;
        public int startingLevelDashboard = 0;
        public int startingLevelMessage = 0;
        public string param1 = "";
        public string param2 = "";
        public string param3 = "";
        public string param4 = "";
        public string param5 = "";
        public int headLevelDesigns = 0;
        public int headLevelVideos = 0;
        public int headLevelTemplates = 0;
        public int headLevelDatabase = 0;
        public int headLevelTemplates1b = 0;
        public int headLevel = 0;
        public int bookingConfigurationNum = 0;
        public int startingLevelCommands = 0;
        public int startingLevelMD = 0;
        public string param7 = "";
        public int userType = 0;

        [XmlIgnore]
        public TVTUserRights R = new TVTUserRights();

        // packed into param1 by faitArgument, slot numbers in brackets
        [XmlIgnore] public string startingLevelmz = ""; // 1
        [XmlIgnore] public int webAccessRights = 0; // 2
        [XmlIgnore] public int webAccessRights2 = 0; // 3
        [XmlIgnore] public int webAccessval1 = 0; // 4
        [XmlIgnore] public int webAccessval2 = 0; // 5
        [XmlIgnore] public int webAccessval3 = 0; // 6
        [XmlIgnore] public int webAccessval4 = 0; // 7
        [XmlIgnore] public string webAccessS4 = ""; // 8
        [XmlIgnore] public string webAccessS5 = ""; // 9
        [XmlIgnore] public string webAccessS6 = ""; // 10
        [XmlIgnore] public string webAccessS7 = ""; // 11
        [XmlIgnore] public int webAccessS7i = 0; // 12
        [XmlIgnore] public int authorizeMediasDirectoryId1 = 0; // 13
        [XmlIgnore] public int authorizeMediasDirectoryId2 = 0; // 14
        [XmlIgnore] public int authorizeMediasDirectoryId3 = 0; // 15
        [XmlIgnore] public string bookingEMail = ""; // 16
        [XmlIgnore] public int everywhereUserType = 0; // 17
        [XmlIgnore] public int scheduleUserType = 0; // 18
        [XmlIgnore] public string customAppUrl = ""; // 19
        [XmlIgnore] public int mediasAttachedGeneral = 0; // 20
        [XmlIgnore] public int mediasAttachedPictos = 0; // 21
        [XmlIgnore] public string redmineUser = ""; // 22
        [XmlIgnore] public string phone = ""; // 23
        [XmlIgnore] public string company = ""; // 24
        [XmlIgnore] public DateTime lastModified = new DateTime(2000, 1, 1); // 25
        [XmlIgnore] public int webAccessFlag = 0; // 26

        // computed from the parent users, never stored
        [XmlIgnore] public int authorizeMediasDirectoryId1Herited = 0;
        [XmlIgnore] public int authorizeMediasDirectoryId2Herited = 0;
        [XmlIgnore] public int authorizeMediasDirectoryId3Herited = 0;

        public TVTUser()
        {
        }

        /// <summary>
        /// A copy of every field, with its own rights array.
        /// </summary>
        public TVTUser copyUser()
        {
            TVTUser cp = (TVTUser)this.MemberwiseClone();
            cp.R = new TVTUserRights();
            Array.Copy(R.rights, cp.R.rights, R.rights.Length);
            return cp;
        }

        private static int intArgument(string source, int num)
        {
            int val = 0;
            int.TryParse(getArgument(source, num), out val);
            return val;
        }

        /// <summary>
        /// Resets the packed fields, then reads them back from param1.
        /// </summary>
        public void putArgument()
        {
            startingLevelmz = getArgument(param1, 1);
            webAccessRights = intArgument(param1, 2);
            webAccessRights2 = intArgument(param1, 3);
            webAccessval1 = intArgument(param1, 4);
            webAccessval2 = intArgument(param1, 5);
            webAccessval3 = intArgument(param1, 6);
            webAccessval4 = intArgument(param1, 7);
            webAccessS4 = getArgument(param1, 8);
            webAccessS5 = getArgument(param1, 9);
            webAccessS6 = getArgument(param1, 10);
            webAccessS7 = getArgument(param1, 11);
            webAccessS7i = intArgument(param1, 12);
            authorizeMediasDirectoryId1 = intArgument(param1, 13);
            authorizeMediasDirectoryId2 = intArgument(param1, 14);
            authorizeMediasDirectoryId3 = intArgument(param1, 15);
            bookingEMail = getArgument(param1, 16);
            everywhereUserType = intArgument(param1, 17);
            scheduleUserType = intArgument(param1, 18);
            customAppUrl = getArgument(param1, 19);
            mediasAttachedGeneral = intArgument(param1, 20);
            mediasAttachedPictos = intArgument(param1, 21);
            redmineUser = getArgument(param1, 22);
            phone = getArgument(param1, 23);
            company = getArgument(param1, 24);
            webAccessFlag = intArgument(param1, 26);
            lastModified = new DateTime(2000, 1, 1);
            DateTime dt;
            if (DateTime.TryParseExact(getArgument(param1, 25), "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
            {
                lastModified = dt;
            }
        }

        /// <summary>
        /// Rebuilds param1 from the packed fields, in ascending slot order; zero and empty values
        /// are left out. A value holding '¤' would break the layout.
        /// </summary>
        public void faitArgument()
        {
            string p = "";
            p = addArgument(p, 1, startingLevelmz);
            if (webAccessRights != 0) p = addArgument(p, 2, webAccessRights.ToString());
            if (webAccessRights2 != 0) p = addArgument(p, 3, webAccessRights2.ToString());
            if (webAccessval1 != 0) p = addArgument(p, 4, webAccessval1.ToString());
            if (webAccessval2 != 0) p = addArgument(p, 5, webAccessval2.ToString());
            if (webAccessval3 != 0) p = addArgument(p, 6, webAccessval3.ToString());
            if (webAccessval4 != 0) p = addArgument(p, 7, webAccessval4.ToString());
            p = addArgument(p, 8, webAccessS4);
            p = addArgument(p, 9, webAccessS5);
            p = addArgument(p, 10, webAccessS6);
            p = addArgument(p, 11, webAccessS7);
            if (webAccessS7i != 0) p = addArgument(p, 12, webAccessS7i.ToString());
            if (authorizeMediasDirectoryId1 != 0) p = addArgument(p, 13, authorizeMediasDirectoryId1.ToString());
            if (authorizeMediasDirectoryId2 != 0) p = addArgument(p, 14, authorizeMediasDirectoryId2.ToString());
            if (authorizeMediasDirectoryId3 != 0) p = addArgument(p, 15, authorizeMediasDirectoryId3.ToString());
            p = addArgument(p, 16, bookingEMail);
            if (everywhereUserType != 0) p = addArgument(p, 17, everywhereUserType.ToString());
            if (scheduleUserType != 0) p = addArgument(p, 18, scheduleUserType.ToString());
            p = addArgument(p, 19, customAppUrl);
            if (mediasAttachedGeneral != 0) p = addArgument(p, 20, mediasAttachedGeneral.ToString());
            if (mediasAttachedPictos != 0) p = addArgument(p, 21, mediasAttachedPictos.ToString());
            p = addArgument(p, 22, redmineUser);
            p = addArgument(p, 23, phone);
            p = addArgument(p, 24, company);
            if (lastModified != new DateTime(2000, 1, 1)) p = addArgument(p, 25, lastModified.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
            if (webAccessFlag != 0) p = addArgument(p, 26, webAccessFlag.ToString());
            param1 = p;
        }
    }

    /// <summary>
    /// The rights of a user (TVTUser.R): one int per index, a flag (0 or not) for the plain rights
    /// such as 41, the administrator, or a level id in the slots 460 to 529. Stored in
    /// users.rightString as the non-zero entries, "index:value" joined by commas ("41:1,465:71731").
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class TVTUserRights
    {
        public const int RIGHTS_NUMBER = 530;
        public int[] rights = new int[RIGHTS_NUMBER];

        /// <summary>
        /// Clears every right, then sets those listed in rightString. Entries outside the array or
        /// not in the index:value form are skipped.
        /// </summary>
        public void chargeRights(string rightString)
        {
            Array.Clear(rights, 0, rights.Length);
            if (string.IsNullOrEmpty(rightString)) return;
            foreach (string e in rightString.Split(','))
            {
                string[] p = e.Split(':');
                int i, v;
                if (p.Length == 2 && int.TryParse(p[0], out i) && int.TryParse(p[1], out v) && i >= 0 && i < rights.Length)
                {
                    rights[i] = v;
                }
            }
        }

        /// <summary>
        /// The string chargeRights reads.
        /// </summary>
        public string saveRights()
        {
            return string.Join(",", rights.Select((v, i) => new { v, i }).Where(e => e.v != 0).Select(e => e.i + ":" + e.v));
        }
    }
}

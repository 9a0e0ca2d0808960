/*
 * Holds one user's interface permissions as flat public fields, with no logic of its own: booleans
 * that switch features on, integer types, levels and counts, strings, and lists of level ids.
 * Every field starts at false, zero, an empty string or null. A user whose record was never filled
 * therefore gets no button, no right and no attached level, rather than some default access.
 */
using System;
using System.Collections.Generic;

namespace QuaviZo.sources
{
    /// <summary>
    /// What a user may see and do in the web interface, filled from the user's webAccess values,
    /// rights and booking configuration (controller's completeUserRights). RIGHT_ADMINISTRATOR is
    /// the index of the administrator right in TVTUser.R.rights.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class userRights
    {
        /// <summary>
        /// A const is copied into every assembly that reads it when that assembly is compiled, so a
        /// changed value reaches those callers only once they are rebuilt too.
        /// </summary>
        public const int RIGHT_ADMINISTRATOR = 41;

        /// <summary>
        /// Every flag below starts at false, so a permission stays off unless something assigns it.
        /// A flag added here is therefore off for every user until the code that fills this object
        /// sets it.
        /// </summary>
        public bool databaseButton = false;
        public bool mediaLibraryButton = false;
        public bool everyWhereButton = false;
        public bool bookingButton = false;
        public bool userManagement = false;
        public bool scheduleTabVisibility = false;
        public bool scheduleAdvancedMode = false;
        public bool mediaLibraryCanUse = false;
        public bool mediaLibraryReadOnly = false;
        public bool emergencyMessageCanUse = false;
        public bool emergencyMessageLimited = false;
        public bool publicAccess = false;
        public bool bookingDoNotSendMail = false;
        public bool verifyMediasFormat = false;
        public bool scheduleUserCanLock = false;
        public bool userNotMoveOfficeLocation = false;
        public bool useBetaVersion = false;
        public bool useBetaVersion2 = false;
        public bool bugReport = false;
        public bool bugReport2 = false;
        public bool userNeedToChangePassword = false;
        public bool userNoRedMessage = false;
        public bool userNotShownInStats = false;
        public bool userShowNewRecord = false;
        public bool usercanEditMulitcastDatabase = false;
        public bool customApp = false;
        public bool realEstate = false;
        public bool booking15mn = false;
        public bool booking24h = false;
        public bool bookingAuthorizeChanges = false;
        public bool bookingAuthorizeInstantBooking = false;
        public bool bookingAuthorizeMeeting = false;
        public bool bookingCanViewAttachments = false;
        public bool bookingCanViewAttendees = false;
        public bool bookingCanViewLogoAttachment = false;
        public bool bookingCanViewMailAndPhone = false;
        public bool bookingCanViewRecurrences = false;
        public bool bookingCanViewRoomCalendar = false;
        public bool bookingCanViewRoomDetails = false;
        public bool bookingColumnViewFlag = false;
        public bool bookingShowAuthor = false;
        public bool bookingShowTitle = false;
        public bool bookingTextType = false; // false html, true text
        public bool doNotShow = false;
        public bool halfDayBooking = false;

        /// <summary>
        /// Numeric settings start at 0, so a 0 read from one of them looks the same whether it was
        /// set that way or never filled at all.
        /// </summary>
        public int databaseUserType = 0;
        public int databaseUserLevel = 0;
        public int userManagementUserType = 0;
        public int bookingUserType = 0;
        public int bookingSolutionType = 0;
        public int bookingDaysNumber = 0;
        public int scheduleLevelId = 0;
        public int scheduleLevelId2 = 0;
        public int modelStartLevelId = 0;
        public int modelStartLevelId2 = 0;
        public int databaseEmergencyId = 0;
        public int databaseStartLevelId = 0;
        public int mediasStartLevelId = 0;
        public int designStartLevelId = 0;
        public int groupStartLevelId = 0;
        public int commandStartLevelId = 0;
        public int realEstateDesignLevelId = 0;
        public int defaultMediaDuration = 0;
        public int defaultMediaDuration2 = 0;
        public int everywhereUserType = 0;
        public int scheduleUserType = 0;
        public int specialUserType = 0;
        public int userType = 0;
        public int mediasAttachedGeneral = 0;
        public int mediasAttachedPictos = 0;

        /// <summary>
        /// Strings start empty rather than null, so they can be concatenated, compared or measured
        /// without a null check even when nothing filled them.
        /// </summary>
        public string fontFile = "";
        public string databaseKeywords = "";
        public string databaseEmergency = "";
        public string attachedDatabaseLevelsIds = "";
        public string attachedDatabaseLevelsNames = "";
        public string scheduleLevelName = "";
        public string scheduleLevelName2 = "";
        public string databaseStartLevel = "";
        public string mediasStartLevel = "";
        public string modelStartLevel = "";
        public string bookingEMail = "";
        public string customAppUrl = "";
        public string extraParameters = "";
        public string halfDayParams = "";

        /// <summary>
        /// Unlike the fields above, these lists start as null, not empty, and nothing in this class
        /// creates them. Code that iterates or counts them must check for null first, or a user
        /// whose lists were never filled throws a NullReferenceException.
        /// </summary>
        public List<int> databaseAttachedLevels = null;
        public List<int> databaseModelsAttachedLevels = null;
        public List<string> databaseModelsAttachedLevelsNames = null;
        public List<int> mediasAttachedLevels = null;
        public List<int> scheduleAttachedLevels = null;
    }
}

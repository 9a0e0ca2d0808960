/*
 * Tests the media, schedule, log and id actions of the shared host. Each test makes users and
 * levels of its own, with unique names, in the local database. It posts an action as one of them
 * and checks the reply and the rows or files the action wrote. Depending on the action, a refusal
 * comes back as null, "error" or 0, and the last test checks each one for an unknown user.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DorvoMex.Models;
using QuaviZo.Helper;
using QuaviZo.sources;
using Xunit;

namespace DorvoMex.Tests
{
    [Collection("Behind the gates")]
    public class MediaJobsTests
    {
        private readonly BehindTheGates gates;
        private readonly TVToolsLocalDatabase db;

        public MediaJobsTests(BehindTheGates gates)
        {
            this.gates = gates;
            masterTVTClass tvt = singletonForTVT.Instance.TVT;
            tvt.selectedCompaniesLevel = tvt.myCompanyID; // as the start's loadDatas sets it
            db = tvt.tvtEVW;
        }

        private TVTUser user(int admin = 0, string rights = "", int startingLevel = 0, int startingLevelVideos = 0)
        {
            // A unique name keeps users apart across runs, and the e-mail postAs signs in with is
            // made from it.
            TVTUser u = new TVTUser { Name = "u" + Guid.NewGuid().ToString("N"), Admin = admin, rightString = rights, startingLevel = startingLevel, startingLevelVideos = startingLevelVideos };
            u.email = u.Name + "@example.com";
            db.TVTUserAddSQL(u, 1);
            return u;
        }

        private int level(int master, int masterMode, int tvtcond = 0)
        {
            // masterMode and tvtcond are packed by faitArgument into paramSL, the settings the new
            // sublevel stores; here 0 is daily, 1 fixed and 2 weekly.
            ScheduleLevels sl = new ScheduleLevels { masterMode = masterMode, tvtcond = tvtcond };
            sl.faitArgument();
            return db.ScheduleLevelsAddSubLevelSQL(1, master, "level" + Guid.NewGuid().ToString("N"), sl.paramSL, 0);
        }

        [Fact]
        public void TheFeastOfTheDayIsTodaysNameOfTheShippedCalendar()
        {
            DateTime today = DateTime.Now;
            myXML fetes = new myXML().loadMyXML(Path.Combine(gates.Config.mediasDir, "misc", "Databases", "_default", "Vars", "fetes.xml"));
            // Rows follow the days of leap year 2000, so 29 February has one; 1 March is day 61,
            // row 60.
            int row = new DateTime(2000, today.Month, today.Day).DayOfYear - 1;
            // Fields 1 and 2 hold the row's day and month, proving the row is today's before field
            // 3, the name, is compared.
            Assert.Equal(today.Day.ToString() + "/" + today.Month, fetes.fields[1].records[row].val + "/" + fetes.fields[2].records[row].val);
            string name = gates.postAs<string>(BehindTheGates.Email, "getFeastOfTheDay");
            Assert.False(string.IsNullOrEmpty(name));
            Assert.Equal(fetes.fields[3].records[row].val, name);
        }

        [Fact]
        public void AddScheduleMakesTheFixedScheduleAndTheFirstTickedWeekdayDefault()
        {
            int root = level(0, 2);
            TVTUser u = user(startingLevel: root);
            int fixedLevel = level(root, 1);
            int weekly = level(root, 2, 8 | 16); // Wednesday and Thursday ticked
            Assert.Equal("OK", gates.postAs<string>(u.email, "addSchedule?scheduleLevelId=" + fixedLevel + "&day=0"));
            // The fixed level's schedule is stored at 1 January 1900 with -2.
            Assert.NotNull(db.trouveExactScheduleSQL(new DateTime(1900, 1, 1), -2, fixedLevel));
            Assert.Equal("OK", gates.postAs<string>(u.email, "addSchedule?scheduleLevelId=" + weekly + "&day=0"));
            // Only the first ticked day gets a default, stored on 3 February 1900 with SType 1;
            // the second ticked day's date stays empty.
            Assert.Equal(1, db.trouveExactScheduleSQL(new DateTime(1900, 2, 3), -2, weekly).SType);
            Assert.Null(db.trouveExactScheduleSQL(new DateTime(1900, 2, 4), -2, weekly));
        }

        [Fact]
        public void AddScheduleRefusesALevelOutsideTheUsersAndADailyLevel()
        {
            int root = level(0, 2);
            TVTUser u = user(startingLevel: root);
            // A fixed level under a root the user doesn't start from.
            int other = level(level(0, 2), 1);
            Assert.Null(gates.postAs<string>(u.email, "addSchedule?scheduleLevelId=" + other + "&day=0"));
            // The refusal writes no schedule.
            Assert.Null(db.trouveExactScheduleSQL(new DateTime(1900, 1, 1), -2, other));
            // A daily level (masterMode 0) is answered "error".
            Assert.Equal("error", gates.postAs<string>(u.email, "addSchedule?scheduleLevelId=" + level(root, 0) + "&day=0"));
            // a day past the weekdays' dates in February 1900 fails inside: that is an error, not "OK"
            Assert.Equal("error", gates.postAs<string>(u.email, "addSchedule?scheduleLevelId=" + level(root, 2, 8) + "&day=29"));
        }

        [Fact]
        public void TheSocialFolderIsMadeOnceUnderTheUsersVideos()
        {
            MediaItems videos = db.createMediaItems(0, 1, 1, 1, "", "videos" + Guid.NewGuid().ToString("N"), 0, 0, "");
            TVTUser u = user(startingLevelVideos: videos.compteur);
            // The first call makes "_social" as a directory under the user's videos folder and
            // returns its id.
            int id = gates.postAs<int>(u.email, "getFacebookDirectoryId");
            MediaItems social = db.getMediaItemFromIdSQL(1, id);
            Assert.Equal("_social", social.name);
            Assert.Equal(videos.compteur, social.level);
            Assert.Equal(1, social.dirType);
            // A second call returns the same folder; a user with no videos folder gets 0.
            Assert.Equal(id, gates.postAs<int>(u.email, "getFacebookDirectoryId"));
            Assert.Equal(0, gates.postAs<int>(user().email, "getFacebookDirectoryId"));
        }

        [Fact]
        public void TheLogsOfAUserHoldThoseOfItsSubUsersNamed()
        {
            int root = level(0, 2);
            int fixedLevel = level(root, 1);
            TVTUser admin = user(rights: "41:1", startingLevel: root);
            TVTUser sub = user(admin: admin.Compteur);
            // A log of type 1 whose parameter names a date and a fixed level; the reply turns it
            // into "create/update schedule" with a path ending in schedule.xml.
            db.addUserLogSQL(sub.Compteur, 0, 1, "date=01/01/1900,level=" + fixedLevel, "");
            // Here level carries a user id, the admin's, whose logs include those of the users
            // under it.
            List<userLogs> logs = gates.postAs<List<userLogs>>(admin.email, "getUserLogsDetails?level=" + admin.Compteur);
            userLogs l = Assert.Single(logs);
            Assert.Equal(sub.Name, l.userName);
            Assert.Equal("create/update schedule", l.typeS);
            Assert.EndsWith("\\schedule.xml", l.Param);
            // The action also writes its list to getUserLogsDetails.xml in the application
            // directory.
            Assert.Contains(sub.Name, File.ReadAllText(Path.Combine(gates.Config.applicationDir, "getUserLogsDetails.xml")));
        }

        [Fact]
        public void AnotherUsersLogsNeedTheAdministratorRightAndAUserUnderOneself()
        {
            TVTUser admin = user(rights: "41:1");
            TVTUser sub = user(admin: admin.Compteur);
            TVTUser notAdmin = user();
            TVTUser subOfNotAdmin = user(admin: notAdmin.Compteur);
            db.addUserLogSQL(sub.Compteur, 0, 12, "", "");
            db.addUserLogSQL(subOfNotAdmin.Compteur, 0, 12, "", "");
            // Another user's logs are given only to a holder of right 41 who has that user under
            // them.
            Assert.Single(gates.postAs<List<userLogs>>(admin.email, "getUserLogsDetails?level=" + sub.Compteur));
            Assert.Null(gates.postAs<List<userLogs>>(admin.email, "getUserLogsDetails?level=" + subOfNotAdmin.Compteur));
            Assert.Null(gates.postAs<List<userLogs>>(notAdmin.email, "getUserLogsDetails?level=" + subOfNotAdmin.Compteur));
        }

        [Fact]
        public void EachCallGivesANewUniqueId()
        {
            int a = gates.postAs<int>(BehindTheGates.Email, "createUniqueIDSQL?userId=7");
            int b = gates.postAs<int>(BehindTheGates.Email, "createUniqueIDSQL?userId=7");
            // Zero would mean failure, and two calls for the same user must not share an id.
            Assert.NotEqual(0, a);
            Assert.NotEqual(0, b);
            Assert.NotEqual(a, b);
        }

        [Fact]
        public void ATokenOfNoKnownUserGetsTheFailureValues()
        {
            string nobody = "nobody" + Guid.NewGuid().ToString("N") + "@example.com";
            // Each action answers an unknown user with its own failure value.
            Assert.Null(gates.postAs<string>(nobody, "getFeastOfTheDay"));
            Assert.Equal("error", gates.postAs<string>(nobody, "addSchedule?scheduleLevelId=1&day=0"));
            Assert.Equal(0, gates.postAs<int>(nobody, "getFacebookDirectoryId"));
            Assert.Null(gates.postAs<List<userLogs>>(nobody, "getUserLogsDetails?level=1"));
        }
    }
}

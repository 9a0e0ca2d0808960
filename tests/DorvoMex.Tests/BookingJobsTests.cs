/*
 * Drives bookingCreateEvent and getConsentList through the fixture's in-process Web API, then
 * checks what they left: rows read back from the database, the room's display XML under
 * misc/booking, log rows and mail job files in the scanner's jobs folder. All test instances share
 * one database and one TVTools folder. Each instance therefore names its rows after a fresh tag
 * and filters what it reads by that tag or by the ids it got back. book() returns the controller's
 * text, "ID:n" when a booking is made and an "Error: ..." text when it is refused, and id() turns
 * the former into n.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using DorvoMex.Models;
using QuaviZo.Helper;
using QuaviZo.sources;
using Xunit;

namespace DorvoMex.Tests
{
    /// <summary>
    /// bookingCreateEvent and getConsentList through Web API in process, behind the gates, on a
    /// booking configuration of the in-database calendar (mode 6) made for each test: one site, one
    /// room, and a head user holding the configuration and the OWN_ROOM right, under whom the
    /// test's users find it (setUserTELREVEXBookingElt).
    /// </summary>
    [Collection("Behind the gates")]
    public class BookingJobsTests
    {
        private readonly BehindTheGates gates;
        /// <summary>
        /// Eight hex digits from a new GUID (the "N" format has no hyphens). Every file name, site,
        /// room, user and address made below carries it, so mails and names from other tests never
        /// match this one's.
        /// </summary>
        private readonly string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
        private readonly int bookingId, siteId, roomId, head;

        /// <summary>
        /// Read on each use from the singleton that the fixture's constructor filled, which xUnit
        /// builds before any test of the collection runs.
        /// </summary>
        private static TVToolsLocalDatabase db { get { return singletonForTVT.Instance.TVT.tvtEVW; } }

        public BookingJobsTests(BehindTheGates gates)
        {
            this.gates = gates;
            // As the start leaves it (helper.connectToDatabases: no tvtoolsLocalDir in the options).
            if (singletonForTVT.Instance.TVT.TVToolsDir == "") singletonForTVT.Instance.TVT.TVToolsDir = gates.Config.TVToolsDir;
            TVTBookingElt e = new TVTBookingElt { filename = "booking" + tag + ".xml", mode = 6 };
            e.mailForReport = "moderation" + tag + "@example.com";
            e.faitArgument();
            // The project's insert methods for these rows are SQL Server Compact ones only.
            bookingId = insert("INSERT INTO bookingElt([company_ID],[filename],[mode],[nbreJours],[Param1]) VALUES (1,@a,@b,2,@c);", e.filename, e.mode, e.Param1);
            siteId = insert("INSERT INTO Site([bookingElt],[name]) VALUES (@a,@b);", bookingId, "Site " + tag);
            roomId = insert("INSERT INTO Room([site],[name]) VALUES (@a,@b);", siteId, "Salle " + tag);
            // admin 0 is passed explicitly, though head is still 0 here, so the default would give
            // the same. Its Compteur goes into head, which later user() calls without admin take
            // as Admin.
            head = user("head", 0, 0, "42:1", bookingId, 0).Compteur;
        }

        private static int insert(string sql, params object[] values)
        {
            using (SqlConnection c = new SqlConnection(db.myConnectionString))
            {
                c.Open();
                SqlCommand cmd = new SqlCommand(sql, c);
                for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@" + (char)('a' + i), values[i]);
                cmd.ExecuteNonQuery();
                // Read on the same open connection, since SQL Server's @@IDENTITY belongs to the
                // inserting session. It comes back as a decimal, hence Convert.ToInt32.
                return Convert.ToInt32(new SqlCommand("SELECT @@IDENTITY", c).ExecuteScalar());
            }
        }

        /// <summary>A user of this test: webAccessRights, booking type ((webAccessval1 &amp; 0xF0) / 16), rights.</summary>
        private TVTUser user(string name, int webAccessRights, int bookingType, string rights = "", int configuration = 0, int admin = -1)
        {
            // The default admin -1 puts the user under this test's head. Passing admin: 0 leaves
            // the user without one, which the no-configuration case relies on.
            TVTUser u = new TVTUser { Name = name + tag, email = name + tag + "@example.com", rightString = rights, bookingConfigurationNum = configuration, Admin = admin < 0 ? head : admin };
            u.webAccessRights = webAccessRights;
            // For example, type 3 gives 48, and (48 & 0xF0) / 16 gives 3 back.
            u.webAccessval1 = bookingType * 16;
            u.faitArgument();
            // The user is stored under company 1. Callers read Compteur from the returned object
            // to compare it with authorId or pass it as Admin.
            db.TVTUserAddSQL(u, 1);
            return u;
        }

        private T post<T>(TVTUser u, string action, object body = null)
        {
            return gates.postAs<T>(u.email, action, body);
        }

        /// <summary>Books the room from start to end (hours from today 00:00); consent: a moderator's yes to a waiting booking.</summary>
        private string book(TVTUser u, double start, double end, string title, string eventId = "", recurBooking rb = null, int room = 0, bool consent = false)
        {
            // room 0 means this test's room. An empty eventId makes a new booking, while an
            // existing id edits that event, as the conflict test shows. consent: true sets both
            // consent and status to 1.
            booking b = new booking { roomId = room == 0 ? roomId : room, title = title, eventId = eventId, RecurBooking = rb, consent = consent ? 1 : 0, status = consent ? 1 : 0 };
            // Hours past 24 fall on later days: 48 + 8.5 becomes 08:30:00 two days from today,
            // written day first.
            b.startDate = DateTime.Today.AddHours(start).ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            b.endDate = DateTime.Today.AddHours(end).ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            return post<string>(u, "bookingCreateEvent", b);
        }

        private static int id(string res)
        {
            // An error answer fails here with its text shown, rather than inside int.Parse.
            // "ID:17" gives 17.
            Assert.StartsWith("ID:", res);
            return int.Parse(res.Substring(3));
        }

        private static TVTRoomTVToolsEventBDD stored(int id)
        {
            List<TVTRoomTVToolsEventBDD> l = db.getTVTRoomTVToolsEventsSQL(id, "", 0, DateTime.Today);
            // Null when no row comes back, which is how the removal of a refused request is
            // checked. putArgument runs on the first row before its fields are read.
            if (l.Count == 0) return null;
            l[0].putArgument();
            return l[0];
        }

        /// <summary>The mail jobs written for a recipient (scanner's jobs folder).</summary>
        private List<GeneralParams> mails(string to)
        {
            string dir = Path.Combine(gates.Config.TVToolsDir, "prive", "dotNET", "TVTSchedulerScanner", "jobs");
            // A missing folder gives no mails rather than an exception. Files whose load gives
            // null are dropped, and the address filter keeps only mails to this test's tagged
            // recipients.
            if (!Directory.Exists(dir)) return new List<GeneralParams>();
            return Directory.GetFiles(dir, "mail_*.xml").Select(f => new GeneralParams().load(f)).Where(g => g != null && g.command3 == to).ToList();
        }

        private static List<logs> logsOf(TVTUser u, int type)
        {
            return db.getlogsSQL(0, type, 6, DateTime.Today, DateTime.Today, u.Compteur.ToString());
        }

        [Fact]
        public void ABookingIsStoredShownOnTheRoomsDisplayFileLoggedAndMailed()
        {
            TVTUser u = user("booker", 1, 0);
            int n = id(book(u, 20, 21, "Point " + tag));

            TVTRoomTVToolsEventBDD e = stored(n);
            // Compared as one array so that a failure shows every field. batId holds the site and
            // solId the configuration. Status is 0 for a type-0 booker, where type 3 gives 1.
            Assert.Equal(new object[] { roomId, siteId, bookingId, 0, u.Compteur, "Point " + tag, DateTime.Today.AddHours(20), DateTime.Today.AddHours(21) },
                new object[] { e.roomId, e.batId, e.solId, e.status, e.authorId, e.title, e.StartDate, e.EndDate });
            TVTBooking shown = new TVTBooking().load(Path.Combine(gates.Config.TVToolsDir, "misc", "booking", roomId + ".xml"));
            Assert.Contains(shown.TVTRoomEvents, ev => ev.idEvent == n.ToString() && ev.name == "Point " + tag);
            Assert.Contains("Point " + tag, Assert.Single(logsOf(u, (int)logType.LOG_EVENT_CREATED)).Param1);
            // One mail goes to the booker and none to the moderation address, since nothing waits
            // for consent.
            Assert.Single(mails(u.email));
            Assert.Empty(mails("moderation" + tag + "@example.com"));
        }

        [Fact]
        public void TheConflictCheckRefusesAnOverlapInTheRoomWithAnEventOrOneOfItsOccurrencesButNotWithItself()
        {
            TVTUser u = user("booker", 1, 0);
            // Three daily occurrences (endAfter 3) at 08:00-09:00: today, tomorrow and the day
            // after.
            id(book(u, 8, 9, "Daily", rb: new recurBooking { recurrenceType = 0, endMode = 1, endAfter = 3 }));
            Assert.StartsWith("Error: le nouvel événement est en conflit", book(u, 8.5, 9.5, "Same time"));
            Assert.StartsWith("Error: le nouvel événement est en conflit", book(u, 48 + 8.5, 48 + 9.5, "On the third day"));
            // Day four (72 + 8) is past the third occurrence, and 09:00-10:00 only touches today's
            // 09:00 end, so both are accepted.
            id(book(u, 72 + 8, 72 + 9, "After the three days"));
            int next = id(book(u, 9, 10, "Touching"));

            // Moving next onto 09:30-10:30 overlaps only its own old slot, so the edit is accepted
            // and keeps its id. Moving it onto 08:30 hits Daily, is refused, and the stored start
            // stays 09:30.
            Assert.Equal(next, id(book(u, 9.5, 10.5, "Moved over itself", next.ToString())));
            Assert.Equal(DateTime.Today.AddHours(9.5), stored(next).StartDate);
            Assert.StartsWith("Error: l'événément modifiét est en conflit", book(u, 8.5, 9.5, "Moved over Daily", next.ToString()));
            Assert.Equal(DateTime.Today.AddHours(9.5), stored(next).StartDate);
            int once = id(book(u, 12, 13, "Once"));
            id(book(u, 24 + 12.5, 24 + 13.5, "Tomorrow"));
            // Making Once daily for two occurrences adds tomorrow 12:00-13:00, which overlaps
            // Tomorrow at 12:30-13:30.
            Assert.StartsWith("Error: l'événément modifiét est en conflit", book(u, 12, 13, "Once made daily", once.ToString(), new recurBooking { recurrenceType = 0, endMode = 1, endAfter = 2 }));
        }

        [Fact]
        public void ARequestWaitingForConsentIsMailedThenApprovedOrRejectedWithGetConsentList()
        {
            // Type 3 makes requests that wait (status 1) and are mailed to the moderation address.
            // The type-1 user answers them.
            TVTUser asker = user("asker", 1, 3);
            TVTUser moderator = user("moderator", 1, 1);
            int accepted = id(book(asker, 18, 19, "Asked " + tag));
            int refused = id(book(asker, 19, 20, "Refused " + tag));
            int direct = id(book(asker, 17, 18, "Direct " + tag));
            Assert.Equal(1, stored(accepted).status);
            Assert.Equal(3, mails("moderation" + tag + "@example.com").Count);
            // Re-posting direct with its id and consent: true approves it at once. The asker stays
            // the author and the moderator's name is recorded.
            Assert.Equal(direct, id(book(moderator, 17, 18, "Direct " + tag, direct.ToString(), consent: true)));
            Assert.Equal(new object[] { 0, moderator.Name, asker.Compteur }, new object[] { stored(direct).status, stored(direct).consentName, stored(direct).authorId });

            bookingDatas2 list = post<bookingDatas2>(moderator, "getConsentList?mode=0&requestId=0");
            // Only requests still waiting are listed, in creation order. direct is no longer
            // listed once approved.
            Assert.Equal(new[] { accepted.ToString(), refused.ToString() }, list.products.Select(p => p.id));
            Assert.All(list.products, p => Assert.Equal(new object[] { roomId, "Salle " + tag, 1, asker.Name }, new object[] { p.roomId, p.roomName, p.status, p.author }));

            // mode 1 with a requestId approves: status 0, the moderator in consentName and
            // consentId, and one SET_EVENT_STATUS log.
            Assert.Equal("OK", post<bookingDatas2>(moderator, "getConsentList?mode=1&requestId=" + list.products[0].requestId).error);
            TVTRoomTVToolsEventBDD e = stored(accepted);
            Assert.Equal(new object[] { 0, moderator.Name, moderator.Compteur }, new object[] { e.status, e.consentName, e.consentId });
            Assert.Single(logsOf(moderator, (int)LOGS_ACTIONS.SET_EVENT_STATUS));

            // mode 4 refuses: the row is deleted and nothing is left listed. Once nothing waits,
            // mode 0 answers "no event".
            bookingDatas2 left = post<bookingDatas2>(moderator, "getConsentList?mode=4&requestId=" + list.products[1].requestId);
            Assert.Empty(left.products);
            Assert.Null(stored(refused));
            Assert.Single(logsOf(moderator, (int)LOGS_ACTIONS.DELETE_EVENT_STATUS));
            Assert.Equal("no event", post<bookingDatas2>(moderator, "getConsentList?mode=0&requestId=0").error);
            // Takes the last word of each mail's command1, sorted so that writing order does not
            // matter: direct and accepted give acceptée, refused gives refusée.
            Assert.Equal(new[] { "acceptée", "acceptée", "refusée" }, mails(asker.email).Select(m => m.command1.Split(' ').Last()).OrderBy(s => s));
            TVTBooking shown = new TVTBooking().load(Path.Combine(gates.Config.TVToolsDir, "misc", "booking", roomId + ".xml"));
            // Only approved events are shown, and direct (17:00) comes before accepted (18:00)
            // although its id is higher.
            Assert.Equal(new[] { direct.ToString(), accepted.ToString() }, shown.TVTRoomEvents.Select(ev => ev.idEvent));
        }

        /// <summary>An Exchange booking configuration (mode 1, the in-memory stand-in) with one room, and its head user.</summary>
        private int outsideRoom(out TVTUser u, string zone = "")
        {
            TVTBookingElt e = new TVTBookingElt { filename = "exchange" + tag + ".xml", mode = 1, btimezoneStd = zone };
            e.faitArgument();
            // The tagged mailbox in user reappears in the conflict error text below.
            int config = insert("INSERT INTO bookingElt([company_ID],[filename],[mode],[nbreJours],[url],[user],[Param1]) VALUES (1,@a,@b,2,@c,@d,@e);", e.filename, e.mode, "https://exchange" + tag + ".example/EWS/Exchange.asmx", "rooms" + tag + "@example.com", e.Param1);
            // The inner insert runs first and gives the site id for the room.
            int room = insert("INSERT INTO Room([site],[name]) VALUES (@a,@b);", insert("INSERT INTO Site([bookingElt],[name]) VALUES (@a,@b);", config, "Site E" + tag), "Salle E" + tag);
            u = user("exchange", 1, 0, "42:1", config, 0);
            return room;
        }

        [Fact]
        public void AnOutsideCalendarBookingIsCreatedInTheExchangeCalendarAndQueuedForTheBookingService()
        {
            TVTUser u;
            int room = outsideRoom(out u);

            string jobs = Path.Combine(gates.Config.TVToolsDir, "prive", "dotNET", "TELREVEXBooking", "jobsV2");
            // Clears job files left earlier for this room id, so that Assert.Single counts only
            // this test's.
            if (Directory.Exists(jobs)) foreach (string f in Directory.GetFiles(jobs, "config_" + room + "_*")) File.Delete(f);
            Assert.StartsWith("ID:", book(u, 14, 15, "Outside " + tag, room: room));
            // The outside calendar's own conflict check finds the first booking again.
            Assert.StartsWith("Error: conflitDetected¤Outside " + tag + "¤rooms" + tag, book(u, 14.5, 15.5, "Overlap " + tag, room: room));
            // After one booking made and one refused, exactly one job file exists for the room,
            // with var1 1.
            Assert.Equal(1, new GeneralParams().load(Assert.Single(Directory.GetFiles(jobs, "config_" + room + "_*"))).var1);
        }

        [Fact]
        public void AnOutsideCalendarInAnotherZoneThanTheServersStillFindsTheOverlap()
        {
            TVTUser u;
            int room = outsideRoom(out u, "Asia/Tokyo");
            // The configuration's standard zone is Tokyo, yet the 14:30 request still meets the
            // 14:00-15:00 booking.
            Assert.StartsWith("ID:", book(u, 14, 15, "Zoned " + tag, room: room));
            Assert.StartsWith("Error: conflitDetected¤Zoned " + tag, book(u, 14.5, 15.5, "Overlap " + tag, room: room));
        }

        [Fact]
        public void AnOutsideCalendarRequestRejectedLeavesTheCalendarAndOneGivenConsentKeepsItsAuthor()
        {
            TVTUser head;
            int room = outsideRoom(out head);
            TVTUser visitor = user("visitor", 1, 3, "", 0, head.Compteur);
            TVTUser moderator = user("moderator", 1, 1, "", 0, head.Compteur);
            string refused = book(visitor, 34, 35, "Refused " + tag, room: room);
            string asked = book(visitor, 36, 37, "Asked " + tag, room: room);
            List<PEvents2> requests = post<bookingDatas2>(moderator, "getConsentList?mode=0&requestId=0").products;
            Assert.Equal(new[] { refused.Substring(3), asked.Substring(3) }, requests.Select(p => p.id));

            // Refusing the first request leaves only the second listed. The moderator can then
            // book the 34-35 slot that the refusal freed.
            Assert.Single(post<bookingDatas2>(moderator, "getConsentList?mode=4&requestId=" + requests[0].requestId).products);
            Assert.StartsWith("ID:", book(moderator, 34, 35, "Again " + tag, room: room));
            // Approving by re-posting with the id and consent: true returns the same "ID:n" text.
            Assert.Equal(asked, book(moderator, 36, 37, "Asked " + tag, asked.Substring(3), room: room, consent: true));
            Assert.Equal(new[] { "acceptée", "refusée" }, mails(visitor.email).Select(m => m.command1.Split(' ').Last()).OrderBy(x => x));
        }

        [Fact]
        public void UsersWithoutTheRightsOrTheRoomAreRefused()
        {
            // The four refusals each have one cause: no web access, type 4, no head (so no
            // configuration), or a room outside the configuration. None of them stores a row.
            Assert.Equal("Error: not authorized", book(user("nowebaccess", 0, 0), 10, 11, "No web access"));
            Assert.Equal("Error: not authorized", book(user("reader", 1, 4), 10, 11, "Reader"));
            Assert.Equal("Error: not authorized", book(user("noconfiguration", 1, 0, admin: 0), 10, 11, "No configuration"));
            Assert.Equal("Error: not authorized", book(user("booker", 1, 0), 10, 11, "Other room", room: roomId + 1000));
            Assert.Empty(db.getTVTRoomTVToolsEventsSQL(roomId, "", 1, DateTime.Today));
            // With rights "41:1", a user with no web access and type 4 still books.
            id(book(user("administrator", 0, 4, "41:1"), 10, 11, "Administrator"));

            // mode 5 from a type-3 user is refused, and a type-1 user with nothing waiting gets
            // "no event".
            Assert.Equal("not authorized", post<bookingDatas2>(user("asker", 1, 3), "getConsentList?mode=5&requestId=0").error);
            Assert.Equal("no event", post<bookingDatas2>(user("master", 1, 1), "getConsentList?mode=0&requestId=0").error);
        }
    }
}

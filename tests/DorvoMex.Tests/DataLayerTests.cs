using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using everyWhereDatabase;
using Newtonsoft.Json;
using QuaviZo.Helper;
using QuaviZo.sources;
using Xunit;

namespace DorvoMex.Tests
{
    [Collection("Behind the gates")]
    public class DataLayerTests
    {
        private readonly TVToolsLocalDatabase db;

        public DataLayerTests(BehindTheGates gates)
        {
            db = singletonForTVT.Instance.TVT.tvtEVW;
        }

        /// <summary>
        /// A media item saved as the media jobs save it (createMediaItems, then its fields packed by
        /// faitArgument and written by updateModifsMediaItemsSQL) reads back equal by its id.
        /// </summary>
        [Fact]
        public void AMediaItemRoundTripsThroughTheLocalDatabase()
        {
            MediaItems mi = db.createMediaItems(0, 0, MediaItems.FILE, 1, "Round trip", "roundtrip.mp4", 12, 1, "datalayer@example.com");
            Assert.NotEqual(0, mi.compteur);
            mi.description = "a description";
            mi.subtype = "video";
            mi.sizex = 1920;
            mi.sizey = 1080;
            mi.condSEI = "cond";
            mi.descriptionRTF = "rtf";
            mi._typeIDRens = 3;
            mi.realName = "real.mp4";
            mi.canvaId = "canva";
            mi.author = "datalayer@example.com";
            mi._forbidModify = true;
            mi._slRightL.Add(new SElementRights { _userID = 5, _right = 2 });
            mi.var1 = 0x2000;
            mi.faitArgument();
            db.updateModifsMediaItemsSQL(mi, 0, 0);

            MediaItems back = db.getMediaItemFromIdSQL(1, mi.compteur);
            back.putArgument();
            Assert.True(Math.Abs((back.created - mi.created).TotalSeconds) < 1);
            back.created = mi.created;
            back.lastModified = mi.lastModified; // the update stamps its own time
            Assert.Equal(JsonConvert.SerializeObject(mi), JsonConvert.SerializeObject(back));
        }

        /// <summary>
        /// A user with every stored field set (each column its own value, the packed ones through
        /// faitArgument into param1) reads back equal, rights included.
        /// </summary>
        [Fact]
        public void AUserRoundTripsThroughTheLocalDatabase()
        {
            TVTUser u = new TVTUser();
            int n = 0;
            foreach (FieldInfo f in typeof(TVTUser).GetFields())
            {
                if (f.Name.EndsWith("Herited")) continue; // computed from the parent users, never stored
                if (f.FieldType == typeof(int)) f.SetValue(u, ++n);
                else if (f.FieldType == typeof(string)) f.SetValue(u, "v" + ++n);
            }
            u.email = "roundtrip@example.com";
            u.rightString = "41:1,465:71731";
            u.R.chargeRights(u.rightString);
            u.lastModified = new DateTime(2026, 3, 2, 10, 30, 0);
            u.faitArgument();
            db.TVTUserAddSQL(u, u.company_ID);

            TVTUser back = db.getTVTUserFromIdSQL(u.Compteur);
            back.putArgument();
            Assert.Equal(JsonConvert.SerializeObject(u), JsonConvert.SerializeObject(back));
        }

        /// <summary>
        /// A licence item stored as the licence jobs store it keeps a Param longer than 255
        /// characters whole on insert, as its column and the update take up to 4000.
        /// </summary>
        [Fact]
        public void ALicenceItemsLongParamIsStoredWhole()
        {
            int level = new Random().Next(100000, 900000);
            TVTLicence l = new TVTLicence { level = level };
            l.ldi.Add(new TVTLicenceItem { level = level, name = "LONGPARAM", Param2 = new string('x', 300) });
            Assert.True(db.TVTLicenceItemsUpdateAllSQL(l));
            Assert.Equal(300, Assert.Single(db.getTVTLicenceItemListSQL(level)).Param2.Length);
        }

        /// <summary>A SQL Server stand-in of its own on a free port, with the base schema run on it.</summary>
        private static Process startSqlServer(out string conn, out string data)
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            string root = Path.GetDirectoryName(Path.GetDirectoryName(StartTests.SiteRoot()));
            data = Path.Combine(Path.GetTempPath(), "backend-evw-" + port + ".db");
            Process server = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(root, "stubs", "SqlServer", "bin", "SqlServer.exe") + "\" " + port + " \"" + data + "\"") { UseShellExecute = false });
            conn = "Data Source=127.0.0.1," + port + ";Initial Catalog=EveryWhere;User ID=sa;Password=sa";
            for (int i = 0; i < 50; i++)
            {
                try
                {
                    sql(conn, File.ReadAllText(Path.Combine(StartTests.SiteRoot(), "App_Data", "schema.sql")));
                    break;
                }
                catch (SqlException)
                {
                    Thread.Sleep(100);
                }
            }
            return server;
        }

        private static void sql(string conn, string text)
        {
            using (SqlConnection c = new SqlConnection(conn))
            {
                c.Open();
                new SqlCommand(text, c).ExecuteNonQuery();
            }
        }

        /// <summary>
        /// TVToolsEveryWhereDatabase creates its own tables on a database of its own (its schema
        /// runs only while databaseVersion is below 19, and the local schema stores 202 in the same
        /// row), and a media row it writes there reads back equal.
        /// </summary>
        [Fact]
        public void TheEveryWhereDatabaseCreatesItsSchemaAndAMediaRowRoundTrips()
        {
            string conn, data;
            Process server = startSqlServer(out conn, out data);
            try
            {
                string error = "";
                TVToolsEveryWhereDatabase evw = new TVToolsEveryWhereDatabase(conn, 2, "", "", ref error);
                evw.ok = 1;
                evw.updateDatabaseDefinitionSQL(ref error);
                Assert.Equal("", error);

                TVToolsResponseMediasIEVW m = new TVToolsResponseMediasIEVW { idTVT = 7, Title = "Spot", filename = "spot.mp4", maxCount = 3, param1 = "p1", param4 = "p4" };
                m.startD = new DateTime(2026, 3, 2, 10, 0, 0);
                m.compteur = evw.insertMediasISQL(m, ref error);
                Assert.NotEqual(0, m.compteur);
                Assert.Equal(JsonConvert.SerializeObject(new[] { m }), JsonConvert.SerializeObject(evw.getMediasIListSQL(0, ref error)));
            }
            finally
            {
                if (!server.HasExited) server.Kill();
                File.Delete(data);
            }
        }

        /// <summary>
        /// A level's packed settings keep a slot each: the stats job and the everywhere site's
        /// database level read back apart.
        /// </summary>
        [Fact]
        public void ALevelsStatsJobAndSiteDatabaseLevelReadBackApart()
        {
            ScheduleLevels sl = new ScheduleLevels { jobStats = 5, databaseLevelForEverwhereSite = 7 };
            sl.faitArgument();
            ScheduleLevels back = new ScheduleLevels { paramSL = sl.paramSL, paramSL1 = sl.paramSL1 };
            back.putArgument();
            Assert.Equal(5, back.jobStats);
            Assert.Equal(7, back.databaseLevelForEverwhereSite);
        }

        /// <summary>
        /// A schema update whose table step fails (a view stands where the table goes) keeps the
        /// stored version, so the next start runs it again and creates the table: for the shared
        /// database's tables, then for the local database's.
        /// </summary>
        [Fact]
        public void ASchemaUpdateThatFailsMidwayRunsAgainAtTheNextStart()
        {
            string conn, data;
            Process server = startSqlServer(out conn, out data);
            try
            {
                sql(conn, "CREATE VIEW statsDiffs AS SELECT 1 AS x;");
                sql(conn, "CREATE VIEW SendState3 AS SELECT 1 AS x;");
                string error = "";
                TVToolsEveryWhereDatabase evw = new TVToolsEveryWhereDatabase(conn, 2, "", "", ref error);
                evw.ok = 1;
                evw.updateDatabaseDefinitionSQL(ref error);
                Assert.NotEqual("", error);
                sql(conn, "DROP VIEW statsDiffs;");
                error = "";
                evw.updateDatabaseDefinitionSQL(ref error);
                Assert.Equal("", error);

                TVToolsLocalDatabase local = new TVToolsLocalDatabase(singletonForTVT.Instance.TVT, conn, "SCAN");
                Assert.NotNull(local.updateDatabaseDefinition());
                sql(conn, "DROP VIEW SendState3;");
                Assert.Null(local.updateDatabaseDefinition());
                SqlConnection c = new SqlConnection(conn);
                c.Open();
                Assert.True(evw.DoesTableExistSQL(ref c, "statsDiffs"));
                Assert.True(local.DoesTableExistSQL(ref c, "SendState3"));
                c.Close();
            }
            finally
            {
                if (!server.HasExited) server.Kill();
                File.Delete(data);
            }
        }
    }
}

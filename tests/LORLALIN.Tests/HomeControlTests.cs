/*
 * Runs the built home control program as a process of its own through HomeControlHost, with a new
 * database, gateway pty and web port per test, and checks its console output, log file, database
 * rows and what it writes to the gateway. Settings changed before Start reach the program because
 * Start writes them into its config. Send returns only after the program has logged reading the
 * line, so database checks can follow it directly. Disposing the host ends the program's processes
 * and drops the database.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Dapper;
using LORLALIN.HomeControl.Data;
using MySql.Data.MySqlClient;
using Xunit;

namespace LORLALIN.Tests
{
    public class HomeControlTests
    {
        /// <summary>
        /// Counts the tables of the host's own database through information_schema, whatever the
        /// program created in it.
        /// </summary>
        static int Tables(HomeControlHost host)
        {
            using (MySqlConnection con = host.Connection)
                return con.Query<int>("SELECT COUNT(*) FROM information_schema.tables WHERE table_schema = @db", new { db = host.Database }).Single();
        }

        [Fact]
        public void Start_CreatesTheTablesAndStartsTheService()
        {
            using (HomeControlHost host = new HomeControlHost())
            {
                // A file left in UpdateTemp before the start must be gone once the main loop is
                // reached.
                Directory.CreateDirectory(Path.Combine(host.Folder, "UpdateTemp"));
                File.WriteAllText(Path.Combine(host.Folder, "UpdateTemp", "old.txt"), "old");

                host.Start().WaitForLoop();

                Assert.Contains("Version: 1.0.0.0 *", host.Output);
                Assert.Contains("Server Version: 1.1.0.0", host.Output);
                Assert.Contains("Serielle Console ge", host.Output);
                Assert.Contains($"Websever unter http://127.0.0.1:{host.Port} gestartet", host.Output);
                // The host's constructor already loads weather_station.sql, so this count includes
                // that table.
                Assert.Equal(12, Tables(host));
                Assert.False(File.Exists(Path.Combine(host.Folder, "UpdateTemp", "old.txt")));
            }
        }

        [Fact]
        public void Start_StopsWithTheErrorWhenTheDatabaseIsDown()
        {
            using (HomeControlHost host = new HomeControlHost())
            {
                // With the server address changed, the connection fails and the program ends by
                // itself, so WaitForExit is used instead of WaitForLoop.
                host.Settings["SQLServerIP"] = "127.0.0.2";
                host.Start().WaitForExit();

                Assert.Contains("Error: MySQL-Datenbank - ", host.Output);
                Assert.Contains("Error: MySQL-Datenbank - ", host.LogFile);
                // The serial console is never opened once the database check has failed.
                Assert.DoesNotContain("Serielle Console", host.Output);
            }
        }

        [Fact]
        public void Start_WithAnUnknownArgumentPrintsTheHelpOnly()
        {
            using (HomeControlHost host = new HomeControlHost())
            {
                host.Start("--help").WaitForExit();

                Assert.Contains("[Hilfe]", host.Output);
                Assert.DoesNotContain("gestartet", host.Output);
                // Only the table from the host's constructor is there: with --help the program
                // creates none.
                Assert.Equal(1, Tables(host));
            }
        }

        [Fact]
        public void RcCode_SetsTheUnitStateAndDropsRepeatsAndInvalidCodes()
        {
            using (HomeControlHost host = new HomeControlHost())
            {
                host.Start().WaitForLoop();
                using (MySqlConnection con = host.Connection)
                {
                    con.Execute("INSERT INTO unit (name, c1, c2) VALUES ('Lamp', '10100', '2'), ('Fan', '10101', '2')");
                    // Unit 1 is Lamp, the first row inserted.
                    Func<int> state = () => con.Query<int>("SELECT state FROM unit WHERE id = 1").Single();

                    host.Send("$RC,0F0FFF0FFF0F");
                    Assert.Equal(1, state());

                    // With the state reset by hand, sending the same code again must leave it at
                    // 0: the repeat is dropped rather than applied.
                    con.Execute("UPDATE unit SET state = 0");
                    host.Send("$RC,0F0FFF0FFF0F");
                    Assert.Equal(0, state());

                    // This code differs only in its last characters and is reported as an invalid
                    // control signal.
                    host.Send("$RC,0F0FFF0FFF00");
                    Assert.Contains("ltiges Steuersignal", host.Output);
                    Assert.Equal(0, state());

                    // Truncated lines are dropped and the service goes on; a house code ending in a
                    // 1 bit does not shift the unit.
                    host.Send("$RC");
                    host.Send("$RC,0F0F");
                    host.Send("$RC,0F0F0F0FFF0F");
                    // Three invalid signals are counted: the one above plus the two truncated
                    // lines; the last line is valid.
                    Assert.Equal(3, host.Output.Split('\n').Count(x => x.Contains("ltiges Steuersignal")));
                    // Fan is unit 2; the code with the different house code sets its state to 1.
                    Assert.Equal(1, con.Query<int>("SELECT state FROM unit WHERE id = 2").Single());
                }
            }
        }

        [Fact]
        public void WeatherLine_IsStoredInDegreesAndImplausibleTemperaturesAreDropped()
        {
            using (HomeControlHost host = new HomeControlHost())
            {
                host.Start().WaitForLoop();
                // T 2150 is stored as 21.5 and D 1020 as 10.2 in TAUP, as the assertion below
                // shows.
                host.Send("$VW,WS|B|1013|T|2150|H|55|L|300|D|1020");
                // 5100 would give 51.0 degrees, which is dropped as implausible.
                host.Send("$VW,WS|B|1013|T|5100|H|55|L|300|D|1020");
                // A value with a comma and a line without the H, L and D fields are both dropped,
                // so only this line and the last are stored.
                host.Send("$VW,WS|B|1013|T|21,5|H|55|L|300|D|1020");
                host.Send("$VW,WS|B|1013|T|2150");
                host.Send("$VW,WS|B|1013|T|2150|H|55|L|300|D|1020");

                using (MySqlConnection con = host.Connection)
                {
                    var row = con.Query("SELECT BARO, TEMP, HUM, HELL, TAUP FROM weather_station").First();
                    Assert.Equal(2, con.Query<int>("SELECT COUNT(*) FROM weather_station").Single());
                    // Dapper gives back the database types, so the decimals are compared as
                    // decimal literals and the others as int.
                    Assert.Equal(new object[] { 1013, 21.5m, 55, 300, 10.2m }, new object[] { row.BARO, row.TEMP, row.HUM, row.HELL, row.TAUP });
                }
            }
        }

        [Fact]
        public void RoomSensor_IsStoredForTheHouseCodeAndWarnsOncePerLowBattery()
        {
            using (HomeControlHost host = new HomeControlHost())
            {
                host.Start().WaitForLoop();
                using (MySqlConnection con = host.Connection)
                {
                    con.Execute("INSERT INTO page (name, logoname, sensor) VALUES ('Kitchen', 'a', 7)");
                    host.Send("$VW,RS|H|12|I|7|T|2150|B|300|U|55|V|3400");
                    host.Send("$VW,RS|H|12|I|7|T|2150|B|300|U|55|V|3300");
                    // This reading has another H value and is not stored, leaving four rows from
                    // five lines.
                    host.Send("$VW,RS|H|13|I|7|T|2150|B|300|U|55|V|3600");
                    host.Send("$VW,RS|H|12|I|7|T|2150|B|300|U|55|V|3410");
                    host.Send("$VW,RS|H|12|I|7|T|2150|B|300|U|55|V|3100");

                    // V is stored divided by a thousand: 3400 becomes 3.40.
                    Assert.Equal(new[] { 3.40m, 3.30m, 3.41m, 3.10m }, con.Query<decimal>("SELECT BattVolt FROM room_sensors ORDER BY id"));
                    Assert.Equal(21.5m, con.Query<decimal>("SELECT Temp FROM room_sensors").First());
                }

                // Two of the stored readings lead to a warning, each written to the log once.
                Assert.Equal(2, host.LogFile.Split('\n').Count(x => x.Contains("Raum Kitchen meldet eine Akkuspannung")));
                // Mail goes out asynchronously, so the count in MAIL_LOG of mails to the
                // database's address is polled.
                HomeControlHost.WaitFor(() => host.MailsReceived == 2, "two mails");
            }
        }

        [Fact]
        public void WatchDog_SendsTheCommandsOfTimersAndCountdowns()
        {
            using (HomeControlHost host = new HomeControlHost())
            {
                host.Start().WaitForLoop();
                using (MySqlConnection con = host.Connection)
                {
                    // DayOfWeek counts Sunday as 0, so on a Saturday (6) the tomorrow value below
                    // wraps to 0.
                    int today = (int)DateTime.Now.DayOfWeek;
                    con.Execute("INSERT INTO unit (name, c1, c2) VALUES ('Lamp', '10100', '2'), ('Fan', '10100', '3'), ('Radio', '10100', '4')");
                    con.Execute("INSERT INTO timer (name, `on`, off, days) VALUES ('Today', '00:00', '23:59', @today), ('Tomorrow', '00:00', '23:59', @tomorrow)", new { today, tomorrow = (today + 1) % 7 });
                    // Timer Today switches Lamp, timer Tomorrow switches Radio, which must not be
                    // switched today.
                    con.Execute("INSERT INTO timer_unit VALUES (1, 1), (2, 3)");
                    // The one second countdown switches Fan on; its state drops to 0 once it has
                    // fired.
                    con.Execute("INSERT INTO countdown (name, duration, switch, state, time) VALUES ('Fan', '00:00:01', 1, 1, NOW())");
                    con.Execute("INSERT INTO countdown_unit (cid, uid) VALUES (1, 2)");

                    // Each command is unit c1 and c2 with the switch value; Lamp and Fan both have
                    // c1 10100, told apart by c2 2 and 3.
                    HomeControlHost.WaitFor(() => host.GatewayOutput.Contains("@RC,10100,2,1\r") && host.GatewayOutput.Contains("@RC,10100,3,1\r"), "the commands");
                    HomeControlHost.WaitFor(() => con.Query<int>("SELECT COUNT(*) FROM switching_states_queue WHERE DONE = 1").Single() == 2, "the queue");
                    Assert.Equal(new[] { 1, 1, 0 }, con.Query<int>("SELECT state FROM unit ORDER BY id"));
                    Assert.Equal(0, con.Query<int>("SELECT state FROM countdown").Single());

                    // Moving the off time to midnight puts now past it, so the timer sends Lamp's
                    // off command.
                    con.Execute("UPDATE timer SET off = '00:00' WHERE id = 1");
                    HomeControlHost.WaitFor(() => host.GatewayOutput.Contains("@RC,10100,2,0\r"), "the off command");
                    HomeControlHost.WaitFor(() => con.Query<int>("SELECT state FROM unit WHERE id = 1").Single() == 0, "the unit off");
                    // Radio's code, c2 4, never appears since its timer is not for today.
                    Assert.DoesNotContain("@RC,10100,4", host.GatewayOutput);

                    // A tick that fails (days that are no numbers) does not stop the later ones, and
                    // a timer without a weekday does not fail.
                    con.Execute("INSERT INTO timer (name, `on`, off, days) VALUES ('Broken', '00:00', '23:59', 'x')");
                    // With DoWorkCheckInterval set to 200 by the host, this second lets several
                    // ticks fail on the broken timer.
                    Thread.Sleep(1000);
                    con.Execute("UPDATE timer SET days = '' WHERE name = 'Broken'");
                    // The command queued directly must still reach the gateway, which proves later
                    // ticks run and that an empty days value does not fail.
                    con.Execute("INSERT INTO switching_states_queue (DATE, FUNCTION, HOUSECODE, DOSE, SWITCH) VALUES (NOW(), 'RC', '10100', 4, 1)");
                    HomeControlHost.WaitFor(() => host.GatewayOutput.Contains("@RC,10100,4,1\r"), "the queued command after a failed tick");
                }
            }
        }

        [Fact]
        public void MySqlBackup_ThenMySqlImport_BringsDeletedRowsBack()
        {
            using (HomeControlHost host = new HomeControlHost())
            {
                host.Start().WaitForLoop();
                string file = Path.Combine(host.Folder, "backup.sql");
                using (MySqlConnection con = host.Connection)
                {
                    // The name holds a quote, a backslash and a newline, so the dump's escaping is
                    // checked; the room_sensors row adds a negative decimal and a NULL.
                    con.Execute("INSERT INTO unit (name, c1, c2) VALUES ('It''s \\\\ new\nline', '10100', '2')");
                    con.Execute("INSERT INTO room_sensors (Date, HouseCode, SenderId, Temp, BattVolt) VALUES ('2026-12-01 10:20:30', 12, 7, -3.25, NULL)");
                    // Every column of every row is joined into one string, compared after the
                    // import.
                    string before = string.Join("|", con.Query("SELECT * FROM unit").Concat(con.Query("SELECT * FROM room_sensors")).Select(x => string.Join(",", (IDictionary<string, object>)x)));

                    ITools.MySqlBackup(con, new List<string> { "unit", "room_sensors" }, file);
                    // Dapper opens a closed connection for each call, so the delete and import
                    // below still run.
                    con.Close();
                    con.Execute("DELETE FROM unit; DELETE FROM room_sensors");
                    ITools.MySqlImport(con, file);

                    Assert.Equal(before, string.Join("|", con.Query("SELECT * FROM unit").Concat(con.Query("SELECT * FROM room_sensors")).Select(x => string.Join(",", (IDictionary<string, object>)x))));
                }
            }
        }
    }
}

/*
 * Drives the HomeControl program end to end over HTTP: each test starts a fresh HomeControlHost
 * and waits for its main loop. Where needed it writes rows straight into MySQL through Dapper,
 * then calls the web functions and checks the returned HTML or JSON. Switch requests are checked
 * through the gateway output the host captures. The update test is checked through the program
 * folder and the console output. Every test disposes its host, so no state carries from one test
 * to the next.
 */
using System.IO;
using System.Linq;
using Dapper;
using MySql.Data.MySqlClient;
using Xunit;

namespace LORLALIN.Tests
{
    /// <summary>
    /// The web interface over HTTP, against the running program.
    /// </summary>
    public class HomeControlWebTests
    {
        [Fact]
        public void Remote_ShowsThePagesAnswersTheFunctionsAndSwitchesUnits()
        {
            using (HomeControlHost host = new HomeControlHost())
            {
                // Inserts and requests only start once the program's loop is running.
                host.Start().WaitForLoop();
                using (MySqlConnection con = host.Connection)
                {
                    // On a fresh database the units get IDs 1 (Lamp) and 2 (Fan) in insert order;
                    // the JSON checks and switch commands below rely on those IDs.
                    con.Execute("INSERT INTO unit (name, c1, c2) VALUES ('Lamp', '10100', '2'), ('Fan', '10100', '3')");
                    // Living's sensor value 7 matches the SenderId of the reading inserted below,
                    // while Kitchen has 0. Page 1 therefore gets the info banner and sensor data,
                    // and page 2 does not.
                    con.Execute("INSERT INTO page (name, logoname, sort, sensor) VALUES ('Living', 'living', 0, 7), ('Kitchen', 'kitchen', 1, 0)");
                    // Both units are linked to page 1 only, so page 2 must show neither of them.
                    con.Execute("INSERT INTO page_unit VALUES (1, 2, 1), (1, 1, 0)");
                    // Temp, Brightness and Humidity reappear in GetChart under the keys
                    // Temperatur, Helligkeit and Luftfeuchtigkeit, with Humidity written as 55.0.
                    con.Execute("INSERT INTO room_sensors (Date, HouseCode, SenderId, Temp, Brightness, Humidity, BattVolt) VALUES (NOW(), 12, 7, 21.5, 300, 55, 3.6)");
                }

                // (?s) lets . cross line breaks, so the whole home page is checked for order: both
                // page links in sort order, then Lamp before Fan.
                Assert.Matches("(?s)/Page/1.*/Page/2.*Lamp.*Fan", host.Http("/").Body);
                Assert.Contains("Lamp", host.Http("/Page/1").Body);
                Assert.DoesNotContain("Lamp", host.Http("/Page/2").Body);
                Assert.Matches(@"^\[\{""Name"":""Lamp"",""ID"":1,""State"":false,""StateImage"":""/Images/false.png"",""PageName"":""Living""", host.Http("/GetUnits?pid=1").Body);
                Assert.Matches(@"(?s)""Name"":""Living"".*""LogoImage"":""/Images/page/living.png"".*""Name"":""Kitchen""", host.Http("/GetPages").Body);
                Assert.Equal("true", host.Http("/InfoBannerAvailable?pid=1").Body);
                Assert.Equal("false", host.Http("/InfoBannerAvailable?pid=2").Body);
                Assert.Contains("\"Temp\":21.5,", host.Http("/GetSensors?pid=1").Body);
                // The chart must hold exactly one point, whose Time is a two-digit hour followed
                // by H, built from the single reading.
                Assert.Matches(@"^\[\{""Time"":""\d\dH"",""Temperatur"":21.5,""Helligkeit"":300,""Luftfeuchtigkeit"":55.0\}\]$", host.Http("/GetChart?pid=1").Body);
                Assert.Equal("true", host.Http("/UpdateAvailable").Body);
                Assert.Equal(404, host.Http("/Nothing").Status);

                // Switching unit 1 on must reach the gateway as @RC with the unit's c1 and c2
                // values and 1 for on, ended by a carriage return.
                Assert.Equal(200, host.Http("/SetUnitState", "{\"PageID\":1,\"UnitID\":1,\"State\":true}").Status);
                // The gateway output is polled rather than checked at once, because it may appear
                // after the HTTP answer.
                HomeControlHost.WaitFor(() => host.GatewayOutput.Contains("@RC,10100,2,1\r"), "the switch of one unit");
                // UnitID -1 addresses the whole page: each linked unit must receive an off command
                // ending in 0.
                host.Http("/SetUnitState", "{\"PageID\":1,\"UnitID\":-1,\"State\":false}");
                HomeControlHost.WaitFor(() => host.GatewayOutput.Contains("@RC,10100,2,0\r") && host.GatewayOutput.Contains("@RC,10100,3,0\r"), "the switch of the page");

                (int Status, string Body) image = host.Http("/Images/true.png");
                // Static files under /Images and /Scripts are served alongside the generated
                // pages.
                Assert.Equal(200, image.Status);
                Assert.Contains("function post(", host.Http("/Scripts/homecontrol.js").Body);
            }
        }

        [Fact]
        public void Config_UnitFunctionsChangeWhatConfigShows()
        {
            using (HomeControlHost host = new HomeControlHost())
            {
                host.Start().WaitForLoop();
                // The add-unit form offers a HouseCode field before any unit exists.
                Assert.Contains("name=\"HouseCode\"", host.Http("/Partial/AddUnit").Body);

                host.Http("/Config/ADDUnit", "{\"Name\":\"Heater\",\"HouseCode\":\"11000\",\"UnitCode\":\"1\"}");
                Assert.Contains("<td>Heater</td>", host.Http("/Config").Body);
                Assert.Contains("value=\"11000\"", host.Http("/Partial/EditUnit?UnitID=1").Body);

                // EditUnit takes the ID and codes as strings; the new UnitCode 2 must show up as a
                // value in the edit form.
                host.Http("/Config/EditUnit", "{\"UnitID\":\"1\",\"Name\":\"Radiator\",\"HouseCode\":\"11000\",\"UnitCode\":\"2\"}");
                Assert.Contains("<td>Radiator</td>", host.Http("/Config").Body);
                Assert.Contains("value=\"2\"", host.Http("/Partial/EditUnit?UnitID=1").Body);

                host.Http("/Config/DeleteUnit", "{\"UnitID\":1}");
                Assert.DoesNotContain("Radiator", host.Http("/Config").Body);
            }
        }

        [Fact]
        public void Config_PageFunctionsChangeWhatConfigShows()
        {
            using (HomeControlHost host = new HomeControlHost())
            {
                host.Start().WaitForLoop();
                using (MySqlConnection con = host.Connection)
                    con.Execute("INSERT INTO unit (name, c1, c2) VALUES ('Lamp', '10100', '2'), ('Fan', '10100', '3')");
                // The add-page form lists each page image with its extension as the label and
                // without it as the value.
                Assert.Contains("<option value=\"living\">living.png</option>", host.Http("/Partial/AddPage").Body);

                host.Http("/Config/ADDPage", "{\"Name\":\"Cellar\",\"Image\":\"living\",\"Sensor\":\"0\"}");
                host.Http("/Config/ADDPage", "{\"Name\":\"Attic\",\"Image\":\"living\",\"Sensor\":\"0\"}");
                // Renames page 1, gives it the kitchen image and sensor 7; Config shows the chosen
                // image at 32 by 32 next to the new name.
                host.Http("/Config/EditPage", "{\"PageID\":\"1\",\"Name\":\"Basement\",\"Image\":\"kitchen\",\"Sensor\":\"7\"}");
                Assert.Contains("/Images/page/kitchen.png\" width=\"32\" height=\"32\" alt=\"\">Basement", host.Http("/Config").Body);
                Assert.Contains("data-value=\"kitchen\"", host.Http("/Partial/EditPage?PageID=1").Body);

                // No units were linked to page 1 before this call, yet afterwards GetUnits lists
                // Fan then Lamp, so UnitsSort sets both membership and order.
                host.Http("/Config/UpdatePage", "{\"PageID\":\"1\",\"UnitsSort\":[\"2\",\"1\"]}");
                Assert.Matches("(?s)Fan.*Lamp", host.Http("/GetUnits?pid=1").Body);

                // Disabling page 1 must leave page 2 enabled, checked in Config's page order.
                host.Http("/Config/UpdatePageState", "{\"PageID\":1,\"State\":false}");
                Assert.Matches("(?s)Basement.*disabled.*Attic.* enabled", host.Http("/Config").Body);

                // PagesSort lists page IDs in the wanted order; the sort partial shows each page
                // as "ID: name".
                host.Http("/Config/SortPages", "{\"PagesSort\":[\"2\",\"1\"]}");
                Assert.Matches("(?s)2: Attic.*1: Basement", host.Http("/Partial/SortPages").Body);

                host.Http("/Config/DeletePage", "{\"PageID\":2}");
                Assert.DoesNotContain("Attic", host.Http("/Config").Body);
            }
        }

        [Fact]
        public void Timer_FunctionsChangeWhatTimerShows()
        {
            using (HomeControlHost host = new HomeControlHost())
            {
                host.Start().WaitForLoop();
                using (MySqlConnection con = host.Connection)
                {
                    // The single unit gets ID 1, which the timer's SelectedUnits refer to.
                    con.Execute("INSERT INTO unit (name, c1, c2) VALUES ('Lamp', '10100', '2')");
                    Assert.Contains("value=\"1\">Lamp", host.Http("/Partial/AddTimer").Body);

                    // Days is a comma-separated list of day numbers: 1 and 3 show as Mo. and Mi.,
                    // and 5 later as Fr.
                    host.Http("/Timer/ADDTimer", "{\"Name\":\"Morning\",\"On\":\"06:30\",\"Off\":\"07:00\",\"Days\":\"1,3\",\"SelectedUnits\":[\"1\"]}");
                    Assert.Contains("<td>Morning</td><td>06:30</td><td>07:00</td><td>Mo. Mi.</td>", host.Http("/Timer").Body);
                    string edit = host.Http("/Partial/EditTimer?TimerID=1").Body;
                    Assert.Contains("data-checked=\"1,3\"", edit);
                    // The edit form lists the selected unit IDs, each followed by a comma.
                    Assert.Contains("data-checked=\"1,\"", edit);

                    // Saving with an empty SelectedUnits list must remove all of the timer's unit
                    // links, which is checked directly in timer_unit.
                    host.Http("/Timer/EditTimer", "{\"ID\":\"1\",\"Name\":\"Evening\",\"On\":\"18:00\",\"Off\":\"22:00\",\"Days\":\"5\",\"SelectedUnits\":[]}");
                    Assert.Contains("<td>Evening</td><td>18:00</td><td>22:00</td><td>Fr.</td>", host.Http("/Timer").Body);
                    Assert.Equal(0, con.Query<int>("SELECT COUNT(*) FROM timer_unit").Single());

                    host.Http("/Timer/ChangeTimerStatus", "{\"TimerID\":1,\"State\":false}");
                    // A disabled timer shows "no" and a button whose body turns it back on.
                    Assert.Contains("no <button data-post=\"/Timer/ChangeTimerStatus\" data-body='{\"TimerID\":1,\"State\":true}'>Enable", host.Http("/Timer").Body);

                    host.Http("/Timer/DeleteTimer", "{\"TimerID\":1}");
                    Assert.DoesNotContain("Evening", host.Http("/Timer").Body);
                }
            }
        }

        [Fact]
        public void Update_StartUpdateDownloadsTheReleaseAndRestartsThroughTheHelper()
        {
            using (HomeControlHost host = new HomeControlHost())
            {
                host.Start().WaitForLoop();
                Assert.Matches("(?s)Installed: 1.0.0.0, available: 1.1.0.0.*Stand-in release", host.Http("/Partial/UpdateInfo").Body);

                // The program may stop before it answers, so a WebException from this request is
                // expected and ignored.
                try { host.Http("/StartUpdate", "{}"); } catch (System.Net.WebException) { }

                // The first process must be gone before the release files and the restart are
                // checked.
                host.WaitForExit();
                HomeControlHost.WaitFor(() => File.Exists(Path.Combine(host.Folder, "Data", "Release.txt")), "the release in the program folder");
                // The start message appearing twice in the host output shows that the program was
                // started again after the update.
                HomeControlHost.WaitFor(() => host.Output.Split('\n').Count(x => x.Contains("HomeControl im Debugmode gestartet")) == 2, "the restart");
            }
        }
    }
}

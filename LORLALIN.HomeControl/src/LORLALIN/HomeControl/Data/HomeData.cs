/*
 * Reads the pages, units and sensor data shown by the web interface from MySQL through Dapper, and
 * writes unit switch commands. Every method opens its own MySqlConnection from
 * Globe.ConnectionString inside a using block, so no connection is shared between calls. Queries
 * bind the page or unit id as a parameter and map result columns onto model properties by their
 * aliases. SetUnitState changes the stored state and queues the matching switch command in
 * switching_states_queue. StartUpdate stops the web host, launches the update helper and ends the
 * process.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Dapper;
using MySql.Data.MySqlClient;
using LORLALIN.HomeControl.Models;
using LORLALIN.Updater;

namespace LORLALIN.HomeControl.Data
{
    /// <summary>
    /// Holt die Daten aus der Datenbank und 
    /// gibt diese an die Module im Web Interface weiter.  
    /// Hier werden auch die Stati der Units verändert. 
    /// </summary>
    public class HomeData
    {
        /// <summary>
        /// Liefert alle Units einer Seite
        /// </summary>
        /// <param name="pageID">Seiten ID</param>
        /// <returns>Units mit allen Details</returns>
        public static List<Unit> GetUnits(int pageID)
        {
            using (MySqlConnection Connection = new MySqlConnection(Globe.ConnectionString))
            {
                // Units reach a page through the page_unit link table. Only enabled units are
                // returned, ordered by the link's sort column, so one unit can sit at a different
                // position on each page. PageName repeats the page's name on every row.
                List<Unit> cUnit = Connection.Query<Unit>(@"SELECT
                                                    n.`name`  AS `Name`,
                                                    n.`id`    AS `ID`,
                                                    n.`state` AS `State`,
                                                    p.`name`  AS `PageName`
                                                FROM `page_unit` `u`
                                                    JOIN `page` `p` ON(p.`id` = u.`pid`)
                                                    JOIN `unit` `n` ON(n.`id` = u.`uid`)
                                                WHERE
                                                    u.`pid` = @ID AND
                                                    n.`enabled` = 1
                                                ORDER BY `u`.`sort`", new
                {
                    ID = pageID,
                }).ToList();

                if (cUnit == null)
                {
                    cUnit = new List<Unit>();
                }

                return cUnit;
            }
        }


        /// <summary>
        /// Liefert alle Seitennamen 
        /// </summary>
        /// <returns>Seiten mit allen Detail</returns>
        public static List<Page> GetPages()
        {
            using (MySqlConnection Connection = new MySqlConnection(Globe.ConnectionString))
            {
                List<Page> cPage = Connection.Query<Page>(@"SELECT
                                                    *                                                            
                                                FROM
                                                    `page`
                                                WHERE 
                                                    `enabled` = 1
                                                ORDER BY `sort`").ToList();

                if (cPage == null)
                {
                    cPage = new List<Page>();
                }

                return cPage;
            }
        }

        /// <summary>
        /// Schaut nach ob zu einer bestimmten Seite ein Sensor zuordenbar ist.
        /// </summary>
        /// <param name="pageID">Seiten ID</param>
        /// <returns>true wenn Sensor verwendbar ist</returns>
        public static bool InfoBannerAvailable(int pageID)
        {
            using (MySqlConnection Connection = new MySqlConnection(Globe.ConnectionString))
            {
                bool available = new bool();

                // A page id without a row yields 0 from FirstOrDefault and thus false; a page
                // counts as having a banner only when its sensor column holds a positive sender
                // id.
                int sensor = Connection.Query<int>(@"SELECT
                                                    sensor                                                        
                                                FROM
                                                    `page`
                                                WHERE 
                                                    id = @ID", new
                {
                    ID = pageID,
                }).FirstOrDefault();

                if (sensor > 0)
                {
                    available = true;
                }
                else
                {
                    available = false;
                } 

                return available;
            }
        }

        /// <summary>
        /// Liefert durchschnittliche Sensorendaten des aktuellen Tages einer Seite
        /// </summary>
        /// <param name="pageID">Seiten ID</param>
        /// <returns>Durchschnittliche Sensorendaten</returns>
        public static Sensors GetSensors(int pageID)
        {
            using (MySqlConnection Connection = new MySqlConnection(Globe.ConnectionString))
            {
                // Folds today's readings of the page's sensor into one Sensors row. MAX, MIN and
                // AVG (rounded to 2 places) cover the rows whose day-of-year and year equal
                // NOW()'s, which is the calendar day, not the last 24 hours. Current Temp,
                // Brightness, Humidity, BattVolt and LastMeasurement come from subqueries that
                // pick the sensor's row with the highest id, whatever its date. Without GROUP BY
                // the aggregate returns a single row, and on a day with no readings its aggregate
                // columns are NULL.
                return Connection.Query<Sensors>(
                                        @"SELECT
                                            MAX(`r`.`Temp`) AS `MAXTemp`,
                                            MIN(`r`.`Temp`) AS `MINTemp`,
                                            ROUND(AVG(`r`.`Temp`),2) AS `AVGTemp`,
                                            (SELECT
                                                `room_sensors`.`Temp`
                                            FROM `room_sensors`
                                            WHERE (`room_sensors`.`SenderId` = `p`.`sensor`)
                                            ORDER BY `room_sensors`.`id` DESC
                                            LIMIT 1) AS `Temp`,
                                            MAX(`r`.`Brightness`) AS `MAXBrightness`,
                                            MIN(`r`.`Brightness`) AS `MINBrightness`,
                                            ROUND(AVG(`r`.`Brightness`),2) AS `AVGBrightness`,
                                            (SELECT
                                                `room_sensors`.`Brightness`
                                            FROM `room_sensors`
                                            WHERE (`room_sensors`.`SenderId` = `p`.`sensor`)
                                            ORDER BY `room_sensors`.`id` DESC
                                            LIMIT 1) AS `Brightness`,
                                            MAX(`r`.`Humidity`) AS `MAXHumidity`,
                                            MIN(`r`.`Humidity`) AS `MINHumidity`,
                                            ROUND(AVG(`r`.`Humidity`),2) AS `AVGHumidity`,
                                            (SELECT
                                                `room_sensors`.`Humidity`
                                            FROM `room_sensors`
                                            WHERE (`room_sensors`.`SenderId` = `p`.`sensor`)
                                            ORDER BY `room_sensors`.`id` DESC
                                            LIMIT 1) AS `Humidity`,
                                            (SELECT
                                                `room_sensors`.`BattVolt`
                                            FROM `room_sensors`
                                            WHERE (`room_sensors`.`SenderId` = `p`.`sensor`)
                                            ORDER BY `room_sensors`.`id` DESC
                                            LIMIT 1) AS `BattVolt`,
                                            (SELECT
                                                `room_sensors`.`Date`
                                            FROM `room_sensors`
                                            WHERE (`room_sensors`.`SenderId` = `p`.`sensor`)
                                            ORDER BY `room_sensors`.`id` DESC
                                            LIMIT 1) AS `LastMeasurement`
                                        FROM (`room_sensors` `r`
                                            JOIN `page` `p`
                                                ON ((`p`.`id` = @pid)))
                                        WHERE ((`r`.`SenderId` = `p`.`sensor`)
                                                AND (DATE_FORMAT(`r`.`Date`,'%j/%Y') = DATE_FORMAT(NOW(),'%j/%Y')))
                                        ORDER BY `r`.`Date` DESC",
                                        new { pid = pageID }).FirstOrDefault();
            }
        }

        /// <summary>
        /// Liefert die Sensorendaten für ein Diagram eines bestimmten Zeitfensters.
        /// Datenhäufigkeit = 1 Stunde.
        /// </summary>
        /// <param name="pageID">Seiten ID</param>
        /// <returns>Stündliche Durchschnittswerte des letzten Tages</returns>
        public static List<Chart> GetChart(int pageID)
        {
            using (MySqlConnection Connection = new MySqlConnection(Globe.ConnectionString))
            {
                // Averages the page's sensor readings from the last 24 hours per hour. The
                // grouping key includes month, day and year. So at 15:30, yesterday's 15:30–16:00
                // readings and today's 15:00–15:30 readings form two rows, both labelled "15H",
                // because '%HH' writes the hour followed by a literal H. Brightness is rounded to
                // whole numbers, the other values to 2 places. There is no ORDER BY, so row order
                // is left to MySQL.
                return Connection.Query<Chart>(
                    @"SELECT
	                    DATE_FORMAT(`r`.`Date`,'%HH') AS `TIME`,
	                    ROUND(AVG(`r`.`Temp`),2) AS `Temperatur`,
	                    ROUND(AVG(`r`.`Brightness`),0) AS `Helligkeit`,
	                    ROUND(AVG(`r`.`Humidity`),2) AS `Luftfeuchtigkeit`
                    FROM (`room_sensors` `r`
	                    JOIN `page` `p`
		                    ON ((`p`.`id` = @pid)))
                    WHERE ((`r`.`SenderId` = `p`.`sensor`)
		                    AND (`r`.`Date` >= (NOW() - INTERVAL 1 DAY)))
                    GROUP BY DATE_FORMAT(`r`.`Date`,'%m-%d-%Y-%H')",
                    new { pid = pageID }).ToList();
            }
        }

        /// <summary>
        /// Veränderung des Unit-Zustandes in der Datenbank
        /// und Eintrag des Schaltbefehls in die Warteschlange.
        /// </summary>
        public static void SetUnitState(SetUnitState data)
        {
            using (MySqlConnection Connection = new MySqlConnection(Globe.ConnectionString))
            {
                // UnitID -1 stands for every unit linked to PageID. This update joins page_unit
                // and, unlike GetUnits, does not filter on the unit's enabled flag.
                if (data.UnitID == -1)
                {
                    Connection.Execute("UPDATE `unit` u JOIN `page_unit` p ON (p.uid = u.id) SET `state` = @state WHERE `pid` = @pid", new
                    {
                        state = data.State,
                        pid = data.PageID
                    });

                    // INSERT ... SELECT queues one command per linked unit; a page with three
                    // units gets three rows. Each row carries the unit's c1 as HOUSECODE, c2 as
                    // DOSE and the new state as SWITCH, tagged 'RC' and stamped NOW().
                    Connection.Execute(
                        "INSERT INTO `switching_states_queue` (`DATE`, `FUNCTION`, `HOUSECODE`, `DOSE`, `SWITCH`) " +
                        "SELECT NOW(), 'RC', `c1`, `c2`, @state FROM `unit` u JOIN `page_unit` p ON (p.uid = u.id) WHERE p.`pid` = @pid", new
                    {
                        state = data.State,
                        pid = data.PageID
                    });
                }
                else
                {
                    // A single unit selected by id; an unknown id updates no row, and the INSERT
                    // ... SELECT below then queues nothing.
                    Connection.Execute("UPDATE `unit` SET `state` = @state WHERE `id` = @uid", new
                    {
                        state = data.State,
                        uid = data.UnitID
                    });

                    // Runs after the state update, so the queued command carries the same state
                    // that is now stored for this unit.
                    Connection.Execute(
                        "INSERT INTO `switching_states_queue` (`DATE`, `FUNCTION`, `HOUSECODE`, `DOSE`, `SWITCH`) " +
                        "SELECT NOW(), 'RC', `c1`, `c2`, @state FROM `unit` WHERE `id` = @uid", new
                    {
                        state = data.State,
                        uid = data.UnitID
                    });
                }
            }
        }

        /// <summary>
        /// Startet die Aktualisierung über den "UpdateTemp"-Ordner.
        /// Üblichde Praxis: "LORLALIN.FileHelper.exe -s LORLALIN.HomeControl.exe"
        /// </summary>
        public static void StartUpdate()
        {
            // The web host is stopped before the update shell is fetched. GetUpdateShell gets the
            // app name, the running version as a string and the UpdateTemp folder name.
            Globe.NancyHost.Stop();
            Updater.Updater.GetUpdateShell("HomeControl", Globe.LocalVersion.ToString(), "UpdateTemp");

            // On Linux and macOS the helper is run through mono, its path quoted for folders with
            // spaces. "-s" names the executable, and debug mode adds "-sa --debug".
            if (Globe.IsLinux)
            {
                System.Diagnostics.Process.Start("mono", 
                                                 string.Format("\"{0}\" -s LORLALIN.HomeControl.exe {1}", 
                                                               System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateTemp", "LORLALIN.FileHelper.exe"),
                                                               Globe.DebugMode ? "-sa --debug" : ""));
            }
            else 
            {
                // On Windows the helper is started directly. The debug flags carry their own
                // leading space here because they are appended to the argument string.
                System.Diagnostics.Process.Start(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateTemp", "LORLALIN.FileHelper.exe"),
                                                 "-s LORLALIN.HomeControl.exe" + (Globe.DebugMode ? " -sa --debug" : ""));
            
            }
            // Process.Start does not wait for the helper, so this process exits with code 0 right
            // after launching it.
            Environment.Exit(0);
        }
    }
}

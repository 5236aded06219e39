/*
 * Stores timers in MySQL through Dapper, with the timer_unit table linking each timer to the units
 * it switches. Each method uses its own connection. GetEditTimer builds its result from three
 * sources: the timer row, its linked unit ids, and the full unit list from ConfigData.GetAllUnits.
 * Deleting or editing a timer's links runs as separate statements with no transaction.
 */
using System.Collections.Generic;
using System.Linq;
using Dapper;
using MySql.Data.MySqlClient;
using LORLALIN.HomeControl.Models;

namespace LORLALIN.HomeControl.Data
{
    public class TimerData
    {
        public static void ADDTimer(ADDTimer data)
        {
            using (MySqlConnection dbConnection = new MySqlConnection(Globe.ConnectionString))
            {
                // LAST_INSERT_ID is kept per session, so the connection stays open across the
                // insert and the id lookup.
                dbConnection.Open();
                dbConnection.Execute("INSERT INTO `timer` (`name`, `on`, `off`, `days`) values (@name, @on, @off, @days)", new { name = data.Name, on = data.On, off = data.Off, days = data.Days });

                // The new timer's id is the one this open connection just inserted.
                int tid = dbConnection.Query<int>("SELECT LAST_INSERT_ID()").FirstOrDefault();
                // Inserts one link per selected id. A repeated id is inserted twice, and an empty
                // list leaves the timer with no units.
                foreach (int uid in data.SelectedUnits)
                {
                    dbConnection.Execute("INSERT INTO `timer_unit` (`tid`, `uid`) values (@tid, @uid)", new { tid = tid, uid = uid });
                }
            }
        }

        public static List<Timer> GetTimer()
        {
            using (MySqlConnection dbConnection = new MySqlConnection(Globe.ConnectionString))
            {
                return dbConnection.Query<Timer>(@"SELECT * FROM `timer`").ToList();
            }
        }

        public static EditTimer GetEditTimer(int timerID)
        {
            using (MySqlConnection dbConnection = new MySqlConnection(Globe.ConnectionString))
            {
                var timer = dbConnection.Query<EditTimer>(@"SELECT * FROM `timer` WHERE `id` = @timerID", new { timerID }).FirstOrDefault();
                // A deleted timer gives null, as GetEditUnit does for a unit.
                if (timer == null)
                    return null;
                // Query<int> reads the first column, so the ID alias has no effect on the result.
                timer.SelectedUnits = dbConnection.Query<int>(@"SELECT uid AS `ID` FROM `timer_unit` WHERE tid = @timerID", new { timerID }).ToList();
                // GetAllUnits opens a second connection while this one is still open. It returns
                // every unit, including disabled ones, so the form can show all of them with the
                // linked ones marked.
                timer.Units = ConfigData.GetAllUnits();

                return timer;
            }
        }

        /// <summary>
        /// Rebuilds the unit links first (delete all, then insert the selected ids) and updates the
        /// timer row last.
        /// </summary>
        public static void EditTimer(EditTimer data)
        {
            using (MySqlConnection dbConnection = new MySqlConnection(Globe.ConnectionString))
            {
                dbConnection.Execute("DELETE FROM `timer_unit` WHERE `tid` = @tid", new { tid = data.ID });

                foreach (int uid in data.SelectedUnits)
                {
                    dbConnection.Execute("INSERT INTO `timer_unit` (`tid`, `uid`) values (@tid, @uid)", new { tid = data.ID, uid = uid });
                }

                dbConnection.Execute("Update `timer` set `name`=@name, `on`=@on, `off`=@off, `days`=@days WHERE `id` = @id", new { id = data.ID, name = data.Name, on = data.On, off = data.Off, days = data.Days });
            }
        }

        public static void ChangeTimerStatus(ChangeTimerStatus data)
        {
            using (MySqlConnection dbConnection = new MySqlConnection(Globe.ConnectionString))
            {
                dbConnection.Execute("UPDATE `timer` SET `enabled` = @State WHERE `id` = @TimerID", new { State = data.State, TimerID = data.TimerID });
            }
        }

        public static void DeleteTimer(DeleteTimer data)
        {
            using (MySqlConnection dbConnection = new MySqlConnection(Globe.ConnectionString))
            {
                // Removes the timer row first and then its unit links.
                dbConnection.Execute("DELETE FROM `timer` WHERE `id` = @id", new { id = data.TimerID });
                dbConnection.Execute("DELETE FROM `timer_unit` WHERE `tid` = @id", new { id = data.TimerID });
            }
        }

    }
}

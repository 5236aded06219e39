/*
 * Timer models. Days holds a comma-separated list of day digits 0 to 6. DaysName turns it into
 * short day labels and SelectedDays into an array for the form. EditTimer and ADDTimer add the
 * selected unit ids that TimerData writes into timer_unit.
 */
using LORLALIN.HomeControl.Data;
using System.Collections.Generic;

namespace LORLALIN.HomeControl.Models
{
    public partial class Timer
    {
        public string On { get; set; }
        public string Off { get; set; }
        public bool Enabled { get; set; }
        public string Days { get; set; }
        /// <summary>
        /// Commas become spaces first, then each digit becomes its label; no label contains a
        /// digit, so the later replacements leave the earlier ones alone. "1,3,5" gives "Mo. Mi.
        /// Fr.". A null Days throws.
        /// </summary>
        public string DaysName { get { return this.Days.Replace(",", " ").Replace("0", "So.").Replace("1", "Mo.").Replace("2", "Di.").Replace("3", "Mi.").Replace("4", "Do.").Replace("5", "Fr.").Replace("6", "Sa."); } }
        public bool State { get; set; }
        public string StateImage { get { return string.Format("/Images/{0}.png", this.State.ToString().ToLower()); } }
    }

    public class EditTimer : Timer
    {

        /// <summary>
        /// These ids replace the timer's timer_unit rows in TimerData.EditTimer.
        /// </summary>
        public List<int> SelectedUnits { get; set; }
        /// <summary>
        /// "1,3,5" gives ["1", "3", "5"]; an empty Days gives one empty string.
        /// </summary>
        public string[] SelectedDays { get { return this.Days.Split(','); } }
        public List<Unit> Units { get; set; }
    }

    public class ADDTimer : Timer
    {
        /// <summary>
        /// TimerData.ADDTimer links each of these ids to the new timer's id.
        /// </summary>
        public List<int> SelectedUnits { get; set; }
        public string[] SelectedDays { get { return this.Days.Split(','); } }
        public List<Unit> Units { get; set; }
    }

    public class ChangeTimerStatus
    {
        public int TimerID { get; set; }
        public bool State { get; set; }
    }

    public class DeleteTimer
    {
        public int TimerID { get; set; }
    }
}

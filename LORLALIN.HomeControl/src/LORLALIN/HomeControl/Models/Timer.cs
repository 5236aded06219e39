using System;

namespace LORLALIN.HomeControl.Models
{
    /// <summary>
    /// A timer contains a counter and an information about the current value. The timer contains also all necessary information for the task process loop.
    /// </summary>
    public partial class Timer
    {
        #region Constructors and Destructors

        public Timer()
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets a value that is the date and time when the timer should be finished
        /// </summary>
        public DateTime EndTime { get; set; }

        /// <summary>
        /// Gets or sets the unique ID, that is part of a timer object
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// Gets or sets the name of the timer, with it its displayed in the ui
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the state of the timer, if its aktiv or not
        /// </summary>
        public bool Status { get; set; }

        /// <summary>
        /// Gets or sets the current value of a timer
        /// </summary>
        public int Value { get; set; }

        /// <summary>
        /// Gets or sets the unit ID, with it a timer can controll a unit
        /// </summary>
        public int UnitID { get; set; }

        #endregion
    }
}

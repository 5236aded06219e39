using System.Collections.Generic;

namespace LORLALIN.HomeControl.Models
{
    /// <summary>
    /// A unit contains settings to command a device. The unit contains a schedule if the device must be controlled automatically.
    /// </summary>
    public partial class Unit
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Unit"/> class.
        /// </summary>
        public Unit()
        {
            Sensors = new List<int>();
            this.Chart = false;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets a value that describes the icon name
        /// </summary>
        public string IconName { get; set; }

        /// <summary>
        /// Gets or sets a value that states if the unit needs an internet connection to control
        /// </summary>
        public bool Internet { get; set; }

        /// <summary>
        /// Gets or sets a value that implies if the device supports switchoff
        /// </summary>
        public bool CanOff { get; set; }

        /// <summary>
        /// Gets or sets a value that supports the unit with dimming for example use as mood level for a bulb
        /// </summary>
        public bool DimValue { get; set; }

        /// <summary>
        /// Gets or sets a value that states the status on system start
        /// </summary>
        public bool StartValue { get; set; }

        /// <summary>
        /// Gets or sets a value that defines if the device supports an additional pin request to request the state on and off
        /// </summary>
        public bool StateRequestPin { get; set; }

        /// <summary>
        /// Gets or sets a value that is the ID of the unit by the PiFace digital
        /// </summary>
        public int? PiFaceDigitalID { get; set; }

        /// <summary>
        /// Gets or sets a value that defines if the device uses the PiFace digital as switch to control a device
        /// </summary>
        public bool PiFaceDigitalUsed { get; set; }

        /// <summary>
        /// Gets or sets a value that simply states the id of the unit
        /// </summary>
        public int UnitID { get; set; }

        /// <summary>
        /// Gets or sets a value that gives the unit the order on a unit view list
        /// </summary>
        public int? Order { get; set; }

        /// <summary>
        /// Gets or sets a value that states from which pin a pin request comes
        /// </summary>
        public int? StateRequestPinNumber { get; set; }

        /// <summary>
        /// Gets or sets a value that is the button value of the unit. 
        /// The value that is send to the socket via command execute.
        /// </summary>
        public int? Value { get; set; }

        /// <summary>
        /// Gets or sets a value with it the unit can control to change the current trend
        /// </summary>
        public bool? TrendSupport { get; set; }

        /// <summary>
        /// Gets or sets a value that states if the unit supports a shutter command set, that can control a shutter of something
        /// </summary>
        public bool ShutterMode { get; set; }

        /// <summary>
        /// Gets or sets a value that gives the ports of a shutter, that are used to send up and down codes
        /// </summary>
        public List<int> ShutterPorts { get; set; }

        /// <summary>
        /// Gets or sets a value that describes if the shutter has a expanded shutter command set with set height command.
        /// </summary>
        public bool? ShutterChange { get; set; }

        /// <summary>
        /// Gets or sets a value that describes the button in pressed state
        /// </summary>
        public bool? ShutterSelected { get; set; }

        /// <summary>
        /// Gets or sets a value that states to which pages the unit is connected
        /// </summary>
        public List<int> Path { get; set; }

        /// <summary>
        /// Gets or sets a value that developers a new default inherited page layout for the device inside a separated menu
        /// </summary>
        public bool StandardSide { get; set; }

        /// <summary>
        /// Gets or sets a value that implies that there is a sensor
        /// </summary>
        public bool Sensor { get; set; }

        /// <summary>
        /// Gets or sets a value that holds the sensor IDs of the unit
        /// </summary>
        public List<int> Sensors { get; set; }

        /// <summary>
        /// Gets or sets a value that implies if a chart for this unit is wanted
        /// </summary>
        public bool Chart { get; set; }

        /// <summary>
        /// Gets or sets a value that describes the class for the ui
        /// </summary>
        public string UIClass { get; set; }

        #endregion
    }
}

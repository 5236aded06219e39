namespace LORLALIN.HomeControl.Models
{
    /// <summary>
    /// A unit can have autotrend, in this case if the condition is fullfilled the unit super unction will do their things with execute or shutdown the unit.
    /// But if you are in an event you maybe dont realy want the unit superfunction is just released to do its thing ( e.g. no one in the house but not-present is false)
    /// There for we need a way to say to the unit a equals handling that includes the next trend. for this case there are the trends implemented.
    /// For allways we need a link to the current trend with the status number.
    /// The implemented trends are started with the first number1 for the uimenu number 1. 
    /// In the default (null) case the trend number are 0
    /// an event can change the trend number to odd or even, where the odd (2,4,6,...) the trend should do or the even (1,3,5,...) the trend should do.
    /// in situation of hight irreagularities rev number is rised, this indicates ho hight the irrelevanz is. 
    /// for every layer there we can implement a trend with responding trendnumber, that should couse the unit state change.
    /// this affect is handled in the unit superfunction by the trend number called in an <see cref="Controller"/>
    /// 
    ///  <remarks> example: it is not so easy the garage e.g. is the driving light always off ???? mean the guys drives the car to the garage and now there are 20° and its more dark then cloudy day.
    /// in this situation the light wanted to be toggleswitch and supess the none presence situation. after the guy is arrived he sets the switch to auto again and from now the other system should be
    /// changed the state driving light to be switched off after one minute! 
    /// Thats an example how the trend works. </remarks>
    /// </summary>
    public class Trend
    {
        #region Constructors and Destructors

        /// <summary>
        /// Creates a trend object and set rev 0
        /// </summary>
        /// <param name="UIShow">specifys if the trend should be visible on view or not</param>
        /// <param name="UnitID">referencnr of the unit id </param>
        /// <param name="State">desired state of the unit</param>
        /// <param name="Section">section where the trend is usefull or not</param>
        /// <param name="Number">number for switch branching inside the super method. Multiple trends can occur in one module on count</param>
        public Trend(bool UIShow,int UnitID, bool State, Sections Section, int Number)
        {
            // Every new trend starts at revision 0. ID is not set here and keeps the int default 0
            // until a caller assigns it, so fresh trends can't be told apart by ID.
            this.Rev = 0; 
            this.UIShow= UIShow;
            // UnitID is stored as a plain number; nothing here checks that a unit with this ID
            // exists.
            this.UnitID = UnitID;
            this.Section = Section;
            this.State = State;
            // Number is taken as given, with no range or uniqueness check, so zero, negative or
            // repeated values pass through and the code that branches on it must handle them. All
            // members are plain auto-properties, so the order of these assignments has no effect.
            this.Number = Number;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Get or set the ID of the trend
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// set or set the state of the trend
        /// </summary>
        public bool State { get; set; }

        /// <summary>
        /// Get or set the Number of the Unit <see cref="Unit"/>
        /// </summary>
        public int UnitID { get; set; }

        /// <summary>
        /// Get or set if the Trend should be displayd in ui
        /// </summary>
        public bool UIShow { get; set; }

        /// <summary>
        /// get or set the rev, so we can implement an revebelement by changing the trend to an section it is not currently
        /// </summary>
        public int Rev { get; set; }

        /// <summary>
        /// Get or set the Section, where the Trend operates
        /// </summary>
        public Sections Section { get; set; }

        /// <summary>
        /// set or set the number of the section
        /// </summary>
        public int Number { get; set; }

        #endregion
    }
}

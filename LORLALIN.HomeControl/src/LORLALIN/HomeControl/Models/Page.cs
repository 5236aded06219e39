using System.Collections.Generic;

namespace LORLALIN.HomeControl.Models
{
    /// <summary>
    /// A page is the main interface of the web service. Every page contains a picture as the background image.
    /// On top of the background there are buttons that are connected to the <see cref="Unit"/>s. 
    /// The page counts the unit in a page that can not be switched off.
    /// </summary>
    public partial class Page
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Page"/> class. 
        /// </summary>
        public Page()
        {
            this.Units = new List<Unit>();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets a value that describes the background image
        /// </summary>
        public string BackgroundImage { get; set; }

        /// <summary>
        /// Gets or sets a value that counts the devices in the page
        /// </summary>
        public int CountDevices { get; set; }

        /// <summary>
        /// Gets or sets a value that shows if the page is activ
        /// </summary>
        public bool Show { get; set; }

        /// <summary>
        /// Gets or sets a value that states the title of the page
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets a value that hold a list of all connected units
        /// </summary>
        public List<Unit> Units { get; set; }

        #endregion
    }
}

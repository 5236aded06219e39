/*
 * Models for the main control view. RCModel holds the units and pages to show. Unit and Page
 * compute image URLs from their state or logo name. The remaining types carry a unit switch
 * request, a sensor summary, chart points, and the local version paired with an update check
 * result from LORLALIN.Updater.
 */
using System.Collections.Generic;
using LORLALIN.Updater;
using System;
using System.Linq;

namespace LORLALIN.HomeControl.Models
{
    public class RCModel
    {
        public RCModel()
        {
            Units = new List<Unit>();
            Pages = new List<Page>();
        }

        public string PageName { get { return Units.FirstOrDefault()?.PageName; } }
        /// <summary>
        /// Nullable here, unlike ConfigModel.PageID, so the view can be built with no page
        /// selected.
        /// </summary>
        public int? PageID { get; set; }
        public List<Unit> Units { get; set; }
        public List<Page> Pages { get; set; }
    }

    public partial class Unit
    {

        public string Name { get; set; }
        public int ID { get; set; }
        public Boolean State { get; set; }
        /// <summary>
        /// bool.ToString gives "True" or "False", so it is lowered: State true becomes
        /// "/Images/true.png".
        /// </summary>
        public string StateImage { get { return string.Format("/Images/{0}.png", this.State.ToString().ToLower()); } }
        public string PageName { get; set; }
    }

    public partial class Page
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string LogoName { get; set; }
        /// <summary>
        /// ".png" is always appended: LogoName "kitchen" gives "/Images/page/kitchen.png".
        /// </summary>
        public string LogoImage { get { return string.Format("/Images/page/{0}.png", this.LogoName); } }
        public int Order { get; set; }
        public Boolean Deleted { get; set; }
        public int Sensor { get; set; }
    }

    public class SetUnitState
    {
        public int PageID { get; set; }
        public int UnitID { get; set; }
        public Boolean State { get; set; }
    }

    public class Sensors
    {
        /// <summary>
        /// Temperatures are doubles, while brightness and humidity values below are whole numbers.
        /// </summary>
        public double MaxTemp { get; set; }
        public double MinTemp { get; set; }
        public double AVGTemp { get; set; }
        public double Temp { get; set; }

        public int MaxBrightness { get; set; }
        public int MinBrightness { get; set; }
        public int AVGBrightness { get; set; }
        public int Brightness { get; set; }

        public int MaxHumidity { get; set; }
        public int MinHumidity { get; set; }
        public int AVGHumidity { get; set; }
        public int Humidity { get; set; }


        public double BattVolt { get; set; }
        public DateTime LastMeasurement { get; set; }
    }

    public class Chart
    {
        /// <summary>
        /// Time is a preformatted string and is not parsed here.
        /// </summary>
        public string Time { get; set; }
        public double Temperatur { get; set; }
        public int Helligkeit { get; set; }
        public double Luftfeuchtigkeit { get; set; }
    }

    public class UpdateModel
    {
        public Version LocalVersion { get; set; }
        public LORLALIN.Updater.Updater.CheckUpdateModel Update { get; set; }
    }
}

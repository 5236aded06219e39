/*
 * Models for the configuration screens. ConfigModel carries the units and pages shown; Conf_Page
 * is a page with its ordered units. The remaining classes are the inputs ConfigData's write
 * methods take, and PageImages turns a logo file name into a display name and a URL.
 */
using LORLALIN.HomeControl.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LORLALIN.HomeControl.Models
{
    public class ConfigModel
    {
        public ConfigModel()
        {
            Units = new List<Unit>();
            Pages = new List<Conf_Page>();
        }
        /// <summary>
        /// Taken from the first unit. It is null when Units is empty or when that unit has no
        /// PageName.
        /// </summary>
        public string PageName { get { return Units.FirstOrDefault()?.PageName; } }
        public int PageID { get; set; }
        public List<Unit> Units { get; set; }
        public List<Conf_Page> Pages { get; set; }
    }

    public class Conf_Page : Page
    {
        public Conf_Page()
        {
            Units = new List<Unit>();
        }
        public bool Enabled { get; set; }
        public List<Unit> Units { get; set; }
    }

    public class UnitPage
    {
        public int UnitID { get; set; }
        public int PageID { get; set; }
    }

    public class UpdatePage
    {
        public int PageID { get; set; }
        /// <summary>
        /// The order of these ids becomes each unit's sort on the page in UpdatePage.
        /// </summary>
        public List<int> UnitsSort { get; set; }
    }

    public class SortPages
    {
        /// <summary>
        /// Each id's position sets that page's sort in SortPages.
        /// </summary>
        public List<int> PagesSort { get; set; }
    }

    public class ADDUnit
    {
        public string Name { get; set; }
        /// <summary>
        /// HouseCode is stored in column c1 and UnitCode in c2.
        /// </summary>
        public string HouseCode { get; set; }
        public string UnitCode { get; set; }
    }
    public class EditUnit : ADDUnit
    {
        public int UnitID { get; set; }
    }

    public class DeleteUnit
    {
        public int UnitID { get; set; }
    }


    public class UpdatePageState
    {
        public int PageID { get; set; }
        public Boolean State { get; set; }
    }

    public class PageImages
    {
        public string File { get; set; }
        /// <summary>
        /// For File "kitchen.png", Name is "kitchen" and Image is "/Images/page/kitchen.png".
        /// </summary>
        public string Name { get { return System.IO.Path.GetFileNameWithoutExtension(this.File); } }
        public string Image { get { return string.Format("/Images/page/{0}", this.File); } }
    }
    public class ADDPage
    {
        public string Name { get; set; }
        public string Image { get; set; }
        public int Sensor { get; set; }
    }
    public class EditPage : ADDPage
    {
        public int PageID { get; set; }
        /// <summary>
        /// Only GetEditPage fills this list; it is not written back to the database.
        /// </summary>
        public List<PageImages> PageImages { get; set; }
    }
    public class DeletePage
    {
        public int PageID { get; set; }
    }
}

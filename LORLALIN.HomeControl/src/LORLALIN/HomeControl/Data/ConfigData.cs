/*
 * Reads and writes the home-control configuration in MySQL through Dapper: the units, the pages,
 * the page_unit table linking them, and the logo files kept under Images/page. Every method opens
 * its own connection from Globe.ConnectionString and disposes it when its using block ends, so
 * calls share only the database. Methods that change more than one table run separate statements
 * one after another, with no transaction around them. GetConfPages loads the pages first and then
 * runs one more query per page for that page's units. GetEditPage also calls GetPageImages, so the
 * edit form gets the list of available logo files.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;
using MySql.Data.MySqlClient;
using LORLALIN.HomeControl.Models;
using System.IO;
using System.Xml.Serialization;

namespace LORLALIN.HomeControl.Data
{
    public class ConfigData
    {
        /// <summary>
        /// Name goes into the name column, HouseCode into c1 and UnitCode into c2; id and state are
        /// not set by this statement.
        /// </summary>
        public static void ADDUnit(ADDUnit data)
        {
            using (MySqlConnection dbConnection = new MySqlConnection(Globe.ConnectionString))
            {
                dbConnection.Execute("INSERT INTO `unit` (`name`, `c1`, `c2`) values (@name, @c1, @c2)", new { name = data.Name, c1 = data.HouseCode, c2 = data.UnitCode });
            }
        }

        /// <summary>
        /// Rows are matched on UnitID, and the affected-row count Execute returns is ignored, so an
        /// unknown id changes nothing and raises no error.
        /// </summary>
        public static void EditUnit(EditUnit data)
        {
            using (MySqlConnection dbConnection = new MySqlConnection(Globe.ConnectionString))
            {
                dbConnection.Execute("UPDATE `unit` SET `name` = @name, `c1` = @c1, `c2` = @c2 WHERE id = @uid", new { uid = data.UnitID, name = data.Name, c1 = data.HouseCode, c2 = data.UnitCode });
            }
        }

        public static void DeleteUnit(DeleteUnit data)
        {
            using (MySqlConnection dbConnection = new MySqlConnection(Globe.ConnectionString))
            {
                // The unit row is removed first; the second statement then drops its page links so
                // no page still lists the deleted id.
                dbConnection.Execute("DELETE FROM `unit` WHERE `id` = @id", new { id = data.UnitID });
                dbConnection.Execute("DELETE FROM `page_unit` WHERE `uid` = @id", new { id = data.UnitID });
            }
        }

        /// <summary>
        /// Only Name, ID and State are mapped, so PageName stays null. Disabled units are included
        /// here, unlike in GetConfPages.
        /// </summary>
        public static List<Unit> GetAllUnits()
        {
            using (MySqlConnection dbConnection = new MySqlConnection(Globe.ConnectionString))
            {
                return dbConnection.Query<Unit>(
                                                @"SELECT
                                                    u.`name`  AS `Name`,
                                                    u.`id`    AS `ID`,
                                                    u.`state` AS `State`
                                                FROM`unit` `u`").ToList();
            }
        }


        public static void ADDPage(ADDPage data)
        {
            using (MySqlConnection dbConnection = new MySqlConnection(Globe.ConnectionString))
            {
                // The page's Image value is stored in the logoname column, which Page.LogoName and
                // EditPage.Image read back.
                dbConnection.Execute("INSERT INTO `page` (`name`, `logoname`, `sensor`) values (@name, @image, @sensor)", new { name = data.Name, image = data.Image, sensor = data.Sensor });
            }
        }

        public static void EditPage(EditPage data)
        {
            using (MySqlConnection dbConnection = new MySqlConnection(Globe.ConnectionString))
            {
                dbConnection.Execute("UPDATE `page` SET `name` = @name, `logoname` = @image, `sensor` = @sensor WHERE id = @pid", new { pid = data.PageID, name = data.Name, image = data.Image, sensor = data.Sensor });
            }
        }

        /// <summary>
        /// Replaces the page's unit list: it deletes every link for PageID, then inserts one link
        /// per id, using the id's position as its sort. For [7, 3, 9] the rows are (7, 0), (3, 1)
        /// and (9, 2). An empty list leaves the page with no units.
        /// </summary>
        public static void UpdatePage(UpdatePage data)
        {
            using (MySqlConnection dbConnection = new MySqlConnection(Globe.ConnectionString))
            {
                dbConnection.Execute("DELETE FROM `page_unit` WHERE `pid` = @pid", new { pid = data.PageID });

                foreach (int unitid in data.UnitsSort)
                {
                    // IndexOf returns the first match, so a repeated id gets the first one's
                    // position again: [7, 3, 7] inserts 7 twice, both with sort 0.
                    dbConnection.Execute("INSERT INTO `page_unit` (`pid`, `uid`, `sort`) values (@pid, @uid, @sort)", new { pid = data.PageID, uid = unitid, sort = data.UnitsSort.IndexOf(unitid) });
                }

            }
        }

        public static void UpdatePageState(UpdatePageState data)
        {
            using (MySqlConnection dbConnection = new MySqlConnection(Globe.ConnectionString))
            {
                dbConnection.Execute("UPDATE `page` set `enabled` = @state WHERE `id` = @pid", new { state = data.State, pid = data.PageID  });
            }
        }

        /// <summary>
        /// Each id's sort becomes its index in PagesSort: [4, 1] gives page 4 sort 0 and page 1
        /// sort 1. Pages that are not in the list keep their old sort.
        /// </summary>
        public static void SortPages(SortPages data)
        {
            using (MySqlConnection dbConnection = new MySqlConnection(Globe.ConnectionString))
            {
                foreach (int page in data.PagesSort)
                {
                    dbConnection.Execute("UPDATE `page` SET `sort` = @sort WHERE `id` = @pid", new { sort = data.PagesSort.IndexOf(page), pid = page });
                }
            }
        }

        public static void DeletePage(DeletePage data)
        {
            using (MySqlConnection dbConnection = new MySqlConnection(Globe.ConnectionString))
            {
                // Removes the page row first and then its unit links, in the same order as
                // DeleteUnit.
                dbConnection.Execute("DELETE FROM `page` WHERE `id` = @id", new { id = data.PageID });
                dbConnection.Execute("DELETE FROM `page_unit` WHERE `pid` = @id", new { id = data.PageID });
            }
        }

        public static List<Page> GetAllPages()
        {
            using (MySqlConnection dbConnection = new MySqlConnection(Globe.ConnectionString))
            {
                // Columns from SELECT * are mapped to Page properties by name. Dapper skips any
                // column that has no matching property.
                return dbConnection.Query<Page>(
                                                @"SELECT
                                                    *                                                            
                                                FROM
                                                    `page`
                                                ORDER BY `sort`").ToList();
            }
        }

        public static List<PageImages> GetPageImages()
        {
            List<PageImages> images = new List<PageImages>();

            // Lists file names with their extensions, taken only from the top level of Images/page
            // under the application base directory. DirectoryInfo.GetFiles throws if the folder
            // does not exist.
            foreach (var file in new DirectoryInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Images", "page")).GetFiles().Select(o => o.Name).ToList())
            {
                images.Add(new PageImages { File = file });
            }

            return images;
        }

        public static List<Conf_Page> GetConfPages()
        {
            using (MySqlConnection dbConnection = new MySqlConnection(Globe.ConnectionString))
            {
                // Conf_Page also receives the enabled column through SELECT *, which fills
                // Conf_Page.Enabled.
                var pages =
                                                dbConnection.Query<Conf_Page>(
                                                @"SELECT
                                                        *                                                            
                                                    FROM
                                                        `page`
                                                    ORDER BY `sort`").ToList();

                foreach (Conf_Page page in pages)
                {
                    // Loads this page's units through page_unit, ordered by the link's sort. Units
                    // whose own enabled flag is not 1 are left out.
                    page.Units = dbConnection.Query<Unit>(
                                                @"SELECT
                                                    n.`name`  AS `Name`,
                                                    n.`id`    AS `ID`,
                                                    n.`state` AS `State`
                                                FROM `page_unit` `u`
                                                    JOIN `unit` `n` ON(n.`id` = u.`uid`)
                                                WHERE
                                                    u.`pid` = @pid AND
                                                    n.`enabled` = 1
                                                ORDER BY `u`.`sort`", new { pid = page.ID }).ToList();
                }
                return pages;
            }
        }

        public static EditUnit GetEditUnit(int UnitID)
        {
            using (MySqlConnection dbConnection = new MySqlConnection(Globe.ConnectionString))
            {
                // c1 and c2 are aliased back to HouseCode and UnitCode, mirroring ADDUnit.
                // FirstOrDefault returns null when no unit has that id.
                return dbConnection.Query<EditUnit>(
                                                @"SELECT
                                                    `name`  AS `Name`,
                                                    `id`    AS `UnitID`,
                                                    `c1`    AS `HouseCode`,
                                                    `c2`    AS `UnitCode`
                                                FROM
                                                    `unit`
                                                WHERE
                                                    id = @UnitID", new { UnitID }).FirstOrDefault();
            }
        }

        public static EditPage GetEditPage(int PageID)
        {
            using (MySqlConnection dbConnection = new MySqlConnection(Globe.ConnectionString))
            {
                // logoname is aliased to Image so the form gets back the same field that ADDPage
                // and EditPage write.
                var Page = dbConnection.Query<EditPage>(
                                                @"SELECT
                                                    `name`  AS `Name`,
                                                    `id`    AS `PageID`,
                                                    `logoname` AS `Image`,
                                                    `sensor`   AS `Sensor`
                                                FROM
                                                    `page`
                                                WHERE
                                                    id = @PageID", new { PageID }).FirstOrDefault();
                // Attaches the full image list so the edit form can offer every file in
                // Images/page. Without a row (a deleted page) the result is null, as in GetEditUnit.
                if (Page != null)
                    Page.PageImages = GetPageImages();

                return Page;
            }
        }
    }
}

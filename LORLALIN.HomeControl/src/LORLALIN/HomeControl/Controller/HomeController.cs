/*
 * Registers the Nancy routes of a web interface that shows pages of switchable units, edits pages,
 * units and timers, and serves update information. Each route passes its work to the static
 * HomeData, ConfigData or TimerData classes. It then renders an HTML view with a model, returns
 * JSON, or returns a bare status code. Requests under a path are split by a {Function} segment,
 * which is compared against fixed names in an if/else chain; a name that matches nothing gets 404.
 * POST handlers bind the request body into the model named like the function, pass it on, and
 * answer 200 once the data call returns.
 */
using Nancy;
using Nancy.ModelBinding;
using LORLALIN.HomeControl.Data;
using LORLALIN.HomeControl.Models;
using System.Threading;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LORLALIN.HomeControl.Controller
{
    /// <summary>
    ///     Webservice
    /// </summary>
    public class HomeController : NancyModule
    {
        /// <summary>
        ///     Constructor for initiating the modul
        /// </summary>
        public HomeController()
        {
            // Website
            Get["/"] = _ =>
            {
                // The start page shows the first entry from GetPages, which holds only enabled
                // pages ordered by their sort column.
                var model = new RCModel();

                model.Pages = HomeData.GetPages();
                model.PageID = model.Pages.FirstOrDefault()?.ID;

                // With no enabled pages PageID stays null, so it falls back to 0 to make the int
                // cast below valid; GetUnits(0) then selects units linked to page id 0.
                if (model.PageID == null)
                {
                    model.PageID = 0;
                }

                model.Units = HomeData.GetUnits((int)model.PageID);

                return View["index.html", model];
            };

            Get["/Page/{PageID}"] = p =>
            {
                var model = new RCModel();

                // The page id from the route is passed on without checking that the page exists or
                // is enabled; it renders with whatever units page_unit links to it.
                model.PageID = p.PageID;
                model.Units = HomeData.GetUnits(p.PageID);
                model.Pages = HomeData.GetPages();

                return View["index.html", model];
            };

            Get["/{Function}"] = p =>
            {
                if (p.Function == "GetUnits")
                {
                    // The page id comes from the query string, e.g. GET /GetUnits?pid=3;
                    // Int32.Parse throws unless pid holds a whole number, and the same holds for
                    // the branches below.
                    int pid = Int32.Parse(Request.Query["pid"].Value);
                    return Response.AsJson(HomeData.GetUnits(pid), HttpStatusCode.OK);
                }
                else if (p.Function == "GetPages")
                {
                    return Response.AsJson(HomeData.GetPages(), HttpStatusCode.OK);
                }
                else if (p.Function == "InfoBannerAvailable")
                {
                    int pid = Int32.Parse(Request.Query["pid"].Value);
                    return Response.AsJson(HomeData.InfoBannerAvailable(pid), HttpStatusCode.OK);
                }
                else if (p.Function == "GetSensors")
                {
                    int pid = Int32.Parse(Request.Query["pid"].Value);
                    return Response.AsJson(HomeData.GetSensors(pid), HttpStatusCode.OK);
                }
                else if (p.Function == "GetChart")
                {
                    int pid = Int32.Parse(Request.Query["pid"].Value);
                    return Response.AsJson(HomeData.GetChart(pid), HttpStatusCode.OK);
                }
                else if (p.Function == "UpdateAvailable")
                {
                    // Only dates are compared, not times. A last check at 23:59 yesterday triggers
                    // CheckUpdate at 00:01 today, while a check at 00:01 today does not. Either
                    // way the answer is the flag held in Globe.Update.
                    if (Globe.LastUpdatecheck.Date < DateTime.Now.Date)
                    {
                        Program.CheckUpdate();
                    }

                    return Response.AsJson(Globe.Update.UpdateAvailable, HttpStatusCode.OK);
                }
                else
                {
                    return HttpStatusCode.NotFound;
                }
            };

            Post["/{Function}"] = p =>
            {
                if (p.Function == "SetUnitState")
                {
                    // Bind fills a SetUnitState from the posted body; a UnitID of -1 switches
                    // every unit of the page (see HomeData.SetUnitState).
                    HomeData.SetUnitState(this.Bind<SetUnitState>());
                    return HttpStatusCode.OK;
                }
                else if (p.Function == "StartUpdate")
                {
                    // StartUpdate stops the Nancy host and ends the process with Environment.Exit,
                    // so control does not come back to the return below.
                    HomeData.StartUpdate();

                    return HttpStatusCode.OK;
                }

                return HttpStatusCode.NotFound;
            };

            // --------------------------------------------------------
            // Config
            // --------------------------------------------------------

            Get["/Config"] = _ =>
            {
                // Units are listed by name for the configuration view, independent of their sort
                // position on any page.
                ConfigModel model = new ConfigModel()
                {
                    Units = ConfigData.GetAllUnits().OrderBy(x => x.Name).ToList(),
                    Pages = ConfigData.GetConfPages()
                };

                return View["config.html", model];
            };

            // GET requests under /Config/ have no functions and always answer 404; all changes go
            // through the POST route below.
            Get["/Config/{Function}"] = p => { return HttpStatusCode.NotFound; };

            Post["/Config/{Function}"] = p =>
            {
                if (p.Function == "ADDPage")
                {
                    // Each branch binds the body into the model named like the function and hands
                    // it to the ConfigData method of the same name.
                    ConfigData.ADDPage(this.Bind<ADDPage>());
                    return HttpStatusCode.OK;
                }
                else if (p.Function == "EditPage")
                {
                    ConfigData.EditPage(this.Bind<EditPage>());
                    return HttpStatusCode.OK;
                }
                else if (p.Function == "UpdatePage")
                {
                    ConfigData.UpdatePage(this.Bind<UpdatePage>());
                    return HttpStatusCode.OK;
                }
                else if (p.Function == "UpdatePageState")
                {
                    ConfigData.UpdatePageState(this.Bind<UpdatePageState>());
                    return HttpStatusCode.OK;
                }
                else if (p.Function == "SortPages")
                {
                    ConfigData.SortPages(this.Bind<SortPages>());
                    return HttpStatusCode.OK;
                }
                else if (p.Function == "DeletePage")
                {
                    ConfigData.DeletePage(this.Bind<DeletePage>());
                    return HttpStatusCode.OK;
                }
                else if (p.Function == "ADDUnit")
                {
                    ConfigData.ADDUnit(this.Bind<ADDUnit>());
                    return HttpStatusCode.OK;
                }
                else if (p.Function == "EditUnit")
                {
                    ConfigData.EditUnit(this.Bind<EditUnit>());
                    return HttpStatusCode.OK;
                }
                else if (p.Function == "DeleteUnit")
                {
                    ConfigData.DeleteUnit(this.Bind<DeleteUnit>());
                    return HttpStatusCode.OK;
                }

                return HttpStatusCode.NotFound;
            };

            // --------------------------------------------------------
            // Timer
            // --------------------------------------------------------

            Get["/Timer"] = _ =>
            {
                // The timer page renders the whole list from TimerData as its model.
                List<Models.Timer> model = TimerData.GetTimer();
                return View["timer.html", model];
            };

            // As with /Config, GET on a timer function always answers 404.
            Get["/Timer/{Function}"] = p => { return HttpStatusCode.NotFound; };

            Post["/Timer/{Function}"] = p =>
            {
                if (p.Function == "ADDTimer")
                {
                    TimerData.ADDTimer(this.Bind<ADDTimer>());
                    return HttpStatusCode.OK;
                }
                else if (p.Function == "ChangeTimerStatus")
                {
                    TimerData.ChangeTimerStatus(this.Bind<ChangeTimerStatus>());
                    return HttpStatusCode.OK;
                }
                else if (p.Function == "EditTimer")
                {
                    TimerData.EditTimer(this.Bind<EditTimer>());
                    return HttpStatusCode.OK;
                }
                else if (p.Function == "DeleteTimer")
                {
                    TimerData.DeleteTimer(this.Bind<DeleteTimer>());
                    return HttpStatusCode.OK;
                }

                return HttpStatusCode.NotFound;
            };

            // --------------------------------------------------------
            // Partials
            // --------------------------------------------------------

            Get["/Partial/{Function}"] = p =>
            {
                // Partials return HTML fragments for dialogs. Branches that edit one item read its
                // id from the query string, e.g. /Partial/EditUnit?UnitID=5, and Int32.Parse
                // throws if that id is absent or not numeric.
                if (p.Function == "AddUnit")
                {
                    return View["Partials/_add_Unit.html"];
                }
                else if (p.Function == "EditUnit")
                {
                    int unitId = Int32.Parse(Request.Query["UnitID"].Value);
                    return View["Partials/_edit_Unit.html", ConfigData.GetEditUnit(unitId)];
                }
                else if (p.Function == "AddPage")
                {
                    return View["Partials/_add_Page.html", ConfigData.GetPageImages()];
                }
                else if (p.Function == "EditPage")
                {
                    int pid = Int32.Parse(Request.Query["PageID"].Value);
                    return View["Partials/_edit_Page.html", ConfigData.GetEditPage(pid)];
                }
                else if (p.Function == "SortPages")
                {
                    return View["Partials/_sort_Pages.html", ConfigData.GetAllPages()];
                }
                else if (p.Function == "EditTimer")
                {
                    int timerId = Int32.Parse(Request.Query["TimerID"].Value);
                    return View["Partials/_edit_Timer.html", TimerData.GetEditTimer(timerId)];
                }
                else if (p.Function == "AddTimer")
                {
                    // The add-timer form gets every unit so that a new timer can be tied to one by
                    // its UnitID.
                    return View["Partials/_add_Timer.html", ConfigData.GetAllUnits()];
                }
                else if (p.Function == "UpdateInfo")
                {
                    var model = new UpdateModel()
                    {
                        Update = Globe.Update,
                        LocalVersion = Globe.LocalVersion
                    };

                    // Only "\n" is replaced for display, so release notes with "\r\n" line ends
                    // keep a "\r" before each inserted break.
                    model.Update.ReleaseNotes = model.Update.ReleaseNotes.Replace("\n", "<br />");
                    return View["Partials/_update_Info.html", model];
                }

                return HttpStatusCode.NotFound;
            };
        }
    }
}

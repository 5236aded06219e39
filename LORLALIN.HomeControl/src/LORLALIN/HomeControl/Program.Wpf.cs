using LORLALIN.HomeControl.Data;
using LORLALIN.HomeControl.Updater;
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using LORLALIN.HomeControl.Events;
using LORLALIN.Tools.Logging;

namespace LORLALIN.HomeControl
{
    /// <summary>
    ///     Class for initiating the hosting and gui
    /// </summary>
    public class Program
    {
        /// <summary>
        ///     Starting point of the program
        /// </summary>
        public void Run()
        {
            Bootstrapper.SetStatusInfo = PushMessage;

            if (bool.Parse(ConfigurationManager.AppSettings["loadWebserver"]))
            {
                ShowApp(showWindows: false);

                // Start UpdateTimer
                UpdateTimer();
            }
            else
            {
                ShowApp();
            }
        }

        /// <summary>
        ///     Starting das Programm
        /// </summary>
        /// <param name="args">Startparameter</param>
        private static void Main(string[] args)
        {
#if !__MonoCS__
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
#endif

            // Last Save Line
            StaticLogging.LogManager.AddLogAppender<LogFileWriter.TextFile>(1, LogLevel.Emergency,
                "c:/ProgramData/LORLALIN/HomeControl/last_save_line.log", 10,
                Encoding.UTF8, true);

            // Allow error logging at stdout and File
            StaticLogging.LogManager.AddStdOutLogAppender(0, LogLevel.Error, true);
            StaticLogging.LogManager.AddLogAppender<LogFileWriter.TextFile>(1, LogLevel.Error,
                "c:/ProgramData/LORLALIN/HomeControl/error.log", 10,
                Encoding.UTF8, true);

            // allow Events to stdout
            StaticLogging.LogManager.AddStdOutLogAppender(0, true, PossibleEvents.ID1.ToString(), PossibleEvents.ID2.ToString(), PossibleEvents.ID3.ToString(), PossibleEvents.ID4.ToString(), PossibleEvents.IDSTART.ToString(), PossibleEvents.IDSTART2.ToString(), PossibleEvents.IDSTOP.ToString(), PossibleEvents.IDSTOP2.ToString(), PossibleEvents.NEW_VERSION_AVAILABLE.ToString());

            // log to file
            StaticLogging.LogManager.AddLogAppender<LogFileWriter.TextFile>(1, true, PossibleEvents.ID1.ToString(), PossibleEvents.ID2.ToString(), PossibleEvents.ID3.ToString(), PossibleEvents.ID4.ToString(), PossibleEvents.IDSTART.ToString(), PossibleEvents.IDSTART2.ToString(), PossibleEvents.IDSTOP.ToString(), PossibleEvents.IDSTOP2.ToString(), PossibleEvents.BUTTON_CLICKED.ToString(), PossibleEvents.COMMAND_EXECUTED.ToString(), PossibleEvents.SOCKET_RECEIVED.ToString(), PossibleEvents.NEW_VERSION_AVAILABLE.ToString(),
                "c:/ProgramData/LORLALIN/HomeControl/GUI.log", 10,
                Encoding.UTF8, true);

            // Allow logging at stdout
            StaticLogging.LogManager.AddStdOutLogAppender(0, LogLevel.Debug, true, PossibleEvents.ID1.ToString(), PossibleEvents.ID2.ToString(), PossibleEvents.ID3.ToString(), PossibleEvents.ID4.ToString(), PossibleEvents.IDSTART.ToString(), PossibleEvents.IDSTART2.ToString(), PossibleEvents.IDSTOP.ToString(), PossibleEvents.IDSTOP2.ToString(), PossibleEvents.BUTTON_CLICKED.ToString(), PossibleEvents.COMMAND_EXECUTED.ToString(), PossibleEvents.SOCKET_RECEIVED.ToString(), PossibleEvents.NEW_VERSION_AVAILABLE.ToString());

            // Allow logging at stdout with Event NEW_VERSION_AVAILABLE
            StaticLogging.LogManager.AddStdOutLogAppender(0, true, PossibleEvents.NEW_VERSION_AVAILABLE.ToString());

            if (args.Length > 0)
            {
                switch (args[0].ToLower())
                {
                    case "/install":
                        StaticLogging.Log(LogLevel.Info, "Installation Process Start", PossibleEvents.IDSTART2); 

                        var homeControl = new Program();

                        if (args.Length <= 1)
                            homeControl.Run();

                        homeControl = null;

                        StaticLogging.Log(LogLevel.Info, "Installation Process End", PossibleEvents.IDSTOP2); 
                        break;

                    case "/update":
                        StaticLogging.Log(LogLevel.Info, "Update Process Start", PossibleEvents.IDSTART);
                        StaticLogging.Log(LogLevel.Info, "read new Update data from base folder", PossibleEvents.ID1);

                        Globe.Update = Update.GetUpdateData(AppDomain.CurrentDomain.BaseDirectory);

                        StaticLogging.Log(LogLevel.Info, "read new Update data: done", PossibleEvents.ID1);
                        StaticLogging.Log(LogLevel.Info, "Update beginn", PossibleEvents.ID2);

                        if (Globe.Update.Update(AppDomain.CurrentDomain.BaseDirectory))
                        {
                            StaticLogging.Log(LogLevel.Info, "Update was sucessfully.", PossibleEvents.ID2);
                        }

                        StaticLogging.Log(LogLevel.Info, "Update Process End", PossibleEvents.IDSTOP);
                        break;

                    case "/updated":

                        StaticLogging.Log(LogLevel.Info, "Updated Start Up Process Start", PossibleEvents.IDSTART3);

                        var arg2 = args.Length >= 2
                            ? args[1]
                            : string.Empty;

                        // Runs new Update on startup using commandline argument /update => /updated [2nd pass]
                        var homeControl2 = new Program();
                        homeControl2.Run();

                        if (File.Exists(@"c:\ProcessHandler.exe"))
                        {
                            StaticLogging.Log(LogLevel.Info, "found ProcessHandler.exe at c:/ drive", PossibleEvents.ID2);

                            if (!string.IsNullOrEmpty(arg2) && arg2.ToLower() == "/silent")
                            {
                                StaticLogging.Log(LogLevel.Info, "found /silent at startup arguments", PossibleEvents.ID3);
                                Process.Start(@"c:/ProcessHandler.exe", "/silent");
                            }
                            else
                            {
                                StaticLogging.Log(LogLevel.Info, "notfound /silent at startup arguments", PossibleEvents.ID3);
                                Process.Start(@"c:/ProcessHandler.exe");

                            }
                        }

                        StaticLogging.Log(LogLevel.Info, "Updated Start Up Process End", PossibleEvents.IDSTOP3);
                        break;
                }
            }
            else
            {
                // Runs on startup
                var homeControl = new Program();
                StaticLogging.Log(LogLevel.Info, "Normal Runtime Process Start", PossibleEvents.IDSTART3);


                homeControl.Run();
                StaticLogging.Log(LogLevel.Info, "Normal Runtime Process/Application End", PossibleEvents.IDSTOP3);
            }
        }

        /// <summary>
        ///     Pushing new status messages
        /// </summary>
        /// <param name="type">Type of the status message</param>
        /// <param name="message">The status message itself</param>
        /// <param name="sender">Sender of the status message</param>
        public void PushMessage(PossibleWindowInfoState type, string message, object sender)
        {
            StaticLogging.Log(LogLevel.Debug, $"arrived at method {nameof(PushMessage)} with Parameters: {CodingTools.VariableName(() => type)}:{type}, {CodingTools.VariableName(() => message)}:{message}, {CodingTools.VariableName(() => sender)}:{sender}.", PossibleEvents.START);
                
                ChangeGUIWindowState(changedWState: type, message: message, sender: sender);

            StaticLogging.Log(LogLevel.Debug, $"{nameof(PushMessage)} Reached End", PossibleEvents.END);
        }

        /// <summary>
        ///     Builds a new Gui Thread
        /// </summary>
        /// <param name="showWindows"></param>
        private void ShowApp(bool showWindows = true)
        {
            StaticLogging.Log(LogLevel.Debug, $"arrived at method {nameof(ShowApp)} with Parameter: {CodingTools.VariableName(() => showWindows)}:{showWindows}.", PossibleEvents.START);

            System.Threading.Thread svr = Globe.SVR;
            svr.SetApartmentState(System.Threading.ApartmentState.STA);

            if (ConfigurationManager.AppSettings["LocalTest"] == "true")
                svr.Start(false);
            else
                svr.Start(showWindows);

            svr.Join(); // waiting until GUI Threads ended.

            StaticLogging.Log(LogLevel.Debug, $"{nameof(ShowApp)} Reached End", PossibleEvents.END);
        }

#if !__MonoCS__
        /// <summary>
        ///     Implements Any CPU Additional Assemblies
        /// </summary>
        /// <param name="sender">sender.</param>
        /// <param name="args">args.</param>
        /// <returns>Concatenated Assembly.</returns>
        private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            string assemblyPath;
            if (new AssemblyName(args.Name).Name.EndsWith(".resources"))
            {
                assemblyPath = $"{System.Environment.CurrentDirectory}\\lib\\" + args.Name.Substring(0, args.Name.IndexOf(".")) + "\\" + new AssemblyName(args.Name).Name + ".dll";
            }
            else
            {
                assemblyPath = $"{System.Environment.CurrentDirectory}\\lib\\" + new AssemblyName(args.Name).Name + ".dll";
            }

            if (!File.Exists(assemblyPath)) return null;
            var assembly = Assembly.LoadFrom(assemblyPath);
            return assembly;
        }
#endif
        /// <summary>
        ///     Updates the status of the GUI
        /// </summary>
        /// <param name="changedWState">Type of the status message</param>
        /// <param name="message">The status message itself</param>
        /// <param name="sender">Sender of the status message</param>
        private void ChangeGUIWindowState(PossibleWindowInfoState changedWState, string message, object sender)
        {
            StaticLogging.Log(LogLevel.Debug, $"arrived at method {nameof(ChangeGUIWindowState)} with Parameters: {CodingTools.VariableName(() => changedWState)}:{changedWState}, {CodingTools.VariableName(() => message)}:{message}, {CodingTools.VariableName(() => sender)}:{sender}.", PossibleEvents.START);

            // Funktion überprüft, ob das Hauptfenster pausiert wurde und gibts dann an das Fenster weiter
            if (Globe.GuiController.PauseWindow != null)
            {
                Globe.GuiController.PauseWindow(changedWState == Globe.WindowState);
            }

            if (changedWState == PossibleWindowInfoState.UPDATE_AVAILABLE)
            {
                if (Globe.GuiController.PushUpdateHit(description: message, newHit: true)) Globe.GuiController.UpdateProgress(changedWState != Globe.WindowState, "Update wird installiert...", sender);
            }
            else if (Globe.GuiController.UpdateProgress != null)
            {
                Globe.GuiController.UpdateProgress(changedWState != Globe.WindowState, message, sender);
            }

            StaticLogging.Log(LogLevel.Debug, $"{nameof(ChangeGUIWindowState)} Reached End", PossibleEvents.END);
        }

        /// <summary>
        ///     Starting new Versionsabfrage Thread
        /// </summary>
        private void UpdateTimer()
        {
            StaticLogging.Log(LogLevel.Debug, $"arrived at method {nameof(UpdateTimer)}.", PossibleEvents.START);

            StaticLogging.Log(LogLevel.Debug, $"{nameof(UpdateTimer)} Reached End", PossibleEvents.END);
        }
    }
}

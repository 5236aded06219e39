using System.Windows;
using LORLALIN.Tools.Logging;

namespace LORLALIN.HomeControl.GUI.Utilities
{
    /// <summary>
    /// Helper-Class for changing the Window name border name
    /// </summary>
    class WindowLogChanger
    {
        #region Methods

        /// <summary>
        /// Changes the title of the main window.
        /// </summary>
        /// <param name="logName">
        /// The title name of the wpf window.
        /// </param>
        public static void ChangeWindowName(string logName)
        {
            // Logged before the title change, so the log line is written even if the title change
            // then throws.
            StaticLogging.Log(LogLevel.Debug, $"arrived at method {nameof(ChangeWindowName)} with Parameter: {CodingTools.VariableName(() => logName)}:{logName}.", PossibleEvents.START);

            // This touches a WPF window, so it must run on the dispatcher thread that owns the
            // main window, after a main window exists.
            Application.Current.MainWindow.Title = logName;

            StaticLogging.Log(LogLevel.Debug, $"{nameof(ChangeWindowName)} Reached End", PossibleEvents.END);
        }
        #endregion
    }
}

using System;
using System.IO;
using System.Windows.Forms;

namespace LORLALIN.FileMover
{
    static class Program
    {
        /// <summary>
        /// The LORLALIN folder holds the database and the default log file, so it must exist
        /// before the first log line.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LORLALIN"));
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new frm_Main());
        }
    }
}

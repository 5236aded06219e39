/*
 * Runs a tray application that moves files for each stored profile from its search folder to its
 * destination folder, logging every step. The constructor reads command-line switches, clears
 * leftover update files, carries settings over, checks for updates, creates the SQLite profile
 * table if the database file is missing, and loads the profiles. Runs start from the timer, when
 * automatic run is on, or from the Run now button; they go through CheckProfileToRun,
 * CheckForFilesToMove and CopyFiles. The filesToMove field is the shared state between those last
 * two, so CopyFiles must follow the search for the same profile. LogIt is the single log sink:
 * on-screen list, log file, balloon and mail.
 */
using Dapper;
using LORLALIN.Tools;
using LORLALIN.Updater;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace LORLALIN.FileMover
{
    public partial class frm_Main : Form
    {
        /// <summary>
        /// Mirrors the test-mode check box; while true, CopyFiles only logs where each file would
        /// go and moves nothing.
        /// </summary>
        private bool isTest;
        /// <summary>
        /// Refilled for each profile by CheckForFilesToMove and then read by CopyFiles.
        /// </summary>
        private List<string> filesToMove = new List<string>();
        /// <summary>
        /// The last 20 log lines shown in the log box; LogIt drops the oldest line once a 21st is
        /// added.
        /// </summary>
        private List<string> logOutput = new List<string>();
        /// <summary>
        /// Windows sends this message at logoff or shutdown.
        /// </summary>
        private static int WM_QUERYENDSESSION = 0x0011;
        protected override void WndProc(ref Message m)
        {
            // Ends the process at once, so FormClosing, which otherwise cancels the close and
            // minimizes to the tray, cannot hold up the session's end.
            if (m.Msg == WM_QUERYENDSESSION)
                Environment.Exit(0);
            base.WndProc(ref m);
        }

        /// <summary>
        /// Aktion may send mail if the profile asks for it; Error also shows a balloon and may send
        /// mail; Information is only logged.
        /// </summary>
        private enum LogLevel
        {
            Aktion,
            Error,
            Information
        }
        
        /// <summary>
        /// Lets the "minimize to tray" balloon appear only on the first minimize of a run.
        /// </summary>
        private bool firstMiniSize = true;
        /// <summary>
        /// Set only by the tray menu's Exit item; while false, closing the window just minimizes
        /// it.
        /// </summary>
        bool _reallyClose;
        public frm_Main()
        {
            
            var arg = Environment.GetCommandLineArgs();

            // GetUpdate ends the process when it succeeds, so with this switch the rest of the
            // constructor runs only if the update fails.
            if (arg.Contains("/UpdateOnly"))
            {
                GetUpdate();
            }
            if (arg.Contains("/minimized"))
            {
                WindowState = FormWindowState.Minimized;
                ShowInTaskbar = false;
            }
            // Clears the UpdateTemp folder that GetUpdate downloads into and starts the helper
            // from.
            if (Directory.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateTemp")))
            {
                Files.CleanFolder(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateTemp"), true);
                
            }

            // Must come before the first LogIt call, which writes into the log box created here.
            InitializeComponent();

            // Upgrade carries over user settings saved under an earlier install; clearing and
            // saving the flag makes this happen only once.
            if (Properties.Settings.Default.UpgradeRequired)
            {
                Properties.Settings.Default.Upgrade();
                Properties.Settings.Default.UpgradeRequired = false;
                Properties.Settings.Default.Save();
            }
            LogIt(LogLevel.Information, "Start LORLALIN.FileMover [" + Application.ProductVersion + "]...");
            UpdateCheck();

            CheckDatabase();

            LogIt(LogLevel.Information, "Load profiles...");
            Globe.LoadProfiles(true);

            // Setting Checked to true fires cb_AutomaticRun_CheckedChanged, which starts the
            // timer; if the saved value is false, nothing fires and the timer stays off.
            cb_AutomaticRun.Checked = Properties.Settings.Default.AutomaticRun;
            // Likewise, isTest becomes true only through cb_TestMode_CheckedChanged.
            cb_TestMode.Checked = Properties.Settings.Default.TestMode;
            lb_Version.Text = "Version: " + Application.ProductVersion;
        }

        /// <summary>
        /// No Interval is set on the timer, so it ticks at the WinForms default of 100 ms;
        /// CheckProfileToRun decides which profiles are actually due.
        /// </summary>
        private void t_MainTimer_Tick(object sender, EventArgs e)
        {
            // Date is today's midnight, so this runs at most once per calendar day: a check at
            // 09:00 today means LastUpdateCheck is not earlier than 00:00 today.
            if (Globe.LastUpdateCheck < DateTime.Now.Date)
                UpdateCheck();
            CheckProfileToRun();
        }

        /// <summary>
        /// With runNow true, every profile runs regardless of its schedule.
        /// </summary>
        private void CheckProfileToRun(bool runNow = false)
        {
            foreach (var p in Globe.Profiles)
            {
                // A profile is due once TriggerTimer minutes have passed since LastRun: LastRun
                // 10:00 with TriggerTimer 30 makes it due from 10:30.
                if (p.LastRun.AddMinutes(p.TriggerTimer) <= DateTime.Now || runNow)
                {
                    CheckForFilesToMove(p);
                    // LastRun is set after the files are handled, so the next interval counts from
                    // when this run ended.
                    p.LastRun = DateTime.Now;
                    
                }
            }
        }

        /// <summary>
        /// Fills filesToMove with the matching files and, if any were found, reports the count and
        /// hands them on to CopyFiles.
        /// </summary>
        private void CheckForFilesToMove(Profile p)
        {
            // Clears what the previous profile left, so one profile's files are never moved by
            // another.
            filesToMove.Clear();
            try
            {
                // A missing search folder is reported like a bad pattern, and nothing is moved.
                var searchResult = Directory.GetFiles(p.SearchFolder, p.FileFilter, SearchOption.AllDirectories).ToList();
                // Files are added only when the profile uses the RegEx search system; the pattern
                // is tested against the full path returned by GetFiles.
                if (p.SearchSystem == SearchSystem.RegEx)
                {
                    var re = new Regex(p.RegEx);
                    filesToMove.AddRange(searchResult.Where(y => re.IsMatch(y)).ToList());
                }
            }
            catch (Exception e)
            {
                // Any failure in the search or in the pattern leaves the list empty, so nothing is
                // moved for this profile.
                MessageBox.Show(e.Message, "Check Files To Move Error!", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            if (filesToMove.Count > 0)
            {
                LogIt(LogLevel.Information, $"{p.Name}: {filesToMove.Count} files found to move!");
                ShowNotifyBallon($"{p.Name}: {filesToMove.Count} files found to move!");
                CopyFiles(p);
            }
            
        }

        /// <summary>
        /// With CreateFolder on, each file goes into a season subfolder; a file with no season
        /// number is logged as an error and skipped.
        /// </summary>
        private void CopyFiles(Profile p)
        {
            foreach (var file in filesToMove)
            {
                var filename = Path.GetFileName(file);
                // A null destination becomes an empty string, which makes Path.Combine give a
                // relative path.
                var destination = p.DestinationFolder ?? "";
                if (p.SearchSystem == SearchSystem.RegEx && p.CreateFolder)
                {
                    var seasson = GetSeassonNumber(filename);
                    if (seasson == "-1")
                    {
                        LogIt(LogLevel.Error, $"\"{filename}\" cannot find seasson number!", p);
                        continue;
                    }
                    // With a FolderPrefix of "Season " and season "03", the file goes to
                    // "<DestinationFolder>/Season 03".
                    destination = Path.Combine(destination, $"{p.FolderPrefix}{seasson}");
                }

                // Test mode creates no folders and moves no files; it only logs the planned move.
                if (isTest)
                {
                    
                    LogIt(LogLevel.Aktion, $"[Test mode] \"{filename}\" move to \"{destination}\"", p);
                }
                else
                {
                    if (!Directory.Exists(destination))
                        Directory.CreateDirectory(destination);

                    try
                    {
                        var destfile = Path.Combine(destination, filename);

                        // File.Move throws when the target exists, so an older file of the same
                        // name is deleted first and the new one replaces it.
                        if (File.Exists(destfile))
                            File.Delete(destfile);

                        File.Move(file, destfile);
                        LogIt(LogLevel.Aktion, $"\"{filename}\" move to \"{destination}\"", p);
                    }
                    catch (Exception)
                    {
                        // Any failure in delete or move is logged as the file being in use, and
                        // the loop goes on to the next file.
                        LogIt(LogLevel.Error, $"\"{Path.GetFileName(file)}\" is in use!", p);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the season as a string of digits, or "-1" when none is found, which CopyFiles
        /// checks for. Three patterns are tried in order.
        /// </summary>
        private string GetSeassonNumber(string fileName)
        {
            //filemae nach season sortieren
            var seas = Regex.Match(fileName, @"s\d\d", RegexOptions.IgnoreCase).Groups[0].ToString().ToLower().Replace("s", "");
            
            // "Show.S03E05.mkv" matches "S03" first, which gives "03", so the fallbacks below are
            // skipped.
            if (String.IsNullOrWhiteSpace(seas))
            {
                //anime sortieren
                seas = Regex.Match(fileName, @"(-)(\d{3,4})(.*)$", RegexOptions.IgnoreCase).Groups[2].ToString();
                if (!String.IsNullOrWhiteSpace(seas))
                    seas = $"{int.Parse((seas.Substring(0, seas.Length-2))):00}";

                if (String.IsNullOrWhiteSpace(seas))
                {
                    // Last fallback takes the first run of 3 or 4 digits anywhere in the name, so
                    // "Show 204.mkv" gives "02".
                    seas = Regex.Match(fileName, @"(\d{3,4})", RegexOptions.IgnoreCase).Groups[1].ToString();
                    if (!String.IsNullOrWhiteSpace(seas))
                        seas = $"{int.Parse((seas.Substring(0, seas.Length - 2))):00}";
                }
                    
                    
            }

            if (String.IsNullOrWhiteSpace(seas))
                seas = "-1";

            return seas;
        }
        
        /// <summary>
        /// Stamps the text with the current time and, for a given profile, may mail it or show a
        /// balloon; the mail path calls LogIt without a profile, so it cannot start another mail.
        /// </summary>
        private void LogIt(LogLevel lvl, string text, Profile p = null)
        {

            var output = $@"{DateTime.Now}: {text}{Environment.NewLine}";
            if (p != null)
            {
                if (lvl == LogLevel.Aktion && p.SendMailOnAktion)
                {
                    SendMail(lvl, output);
                }
                else if (lvl == LogLevel.Error)
                {
                    ShowNotifyBallon(output, 100, ToolTipIcon.Error);
                    if (p.SendMailOnError)
                    {
                        SendMail(lvl, output);
                    }
                }
            }
            
            //text
            logOutput.Add(output.Replace(Environment.NewLine, ""));
            // Keeps the box to the 20 lines the group box title promises.
            if (logOutput.Count > 20)
                logOutput.RemoveAt(0);
            tb_Logoutput.Lines = logOutput.ToArray();
            //Logdatei
            if (!String.IsNullOrWhiteSpace(Properties.Settings.Default.LogPath) && Directory.Exists(Path.GetDirectoryName(Properties.Settings.Default.LogPath)))
                File.AppendAllText(Properties.Settings.Default.LogPath, $"{output}");
            else
                File.AppendAllText(Globe.DefaultLogpath, $"{output}");
        }

        /// <summary>
        /// Runs only when the database file is missing: the table is created on a new connection to
        /// it, so an existing database is left unchanged.
        /// </summary>
        private void CheckDatabase()
        {
            LogIt(LogLevel.Information, "Check database...");
            if (!File.Exists(Globe.Database))
            {
                LogIt(LogLevel.Information, "No database found...");
                using (var dbCon = new SQLiteConnection(Globe.ConnetionsString))
                {
                    dbCon.Execute(@"create table Profiles (
                                            Id INTEGER PRIMARY KEY AUTOINCREMENT,
                                            Name TEXT NOT NULL, 
                                            SearchSystem TEXT,
                                            CreateFolder INT,                        
                                            RegEx TEXT,
                                            SearchFolder TEXT NOT NULL,
                                            DestinationFolder TEXT NOT NULL,
                                            FolderPrefix TEXT,
                                            FileFilter TEXT NOT NULL,
                                            LastRun TEXT,
                                            SendMailOnAktion INT,
                                            SendMailOnError INT,
                                            TriggerTimer INT)");
                    dbCon.Execute(@"CREATE UNIQUE INDEX ProfilesIndex ON Profiles(Id)");
                }
                LogIt(LogLevel.Information, "Database created...");
            }
            
        }
        
        private void btn_OpenLog_Click(object sender, EventArgs e)
        {
            // Opens the configured log if that file exists, otherwise the default log.
            if (File.Exists(Properties.Settings.Default.LogPath))
                OpenWithShell(Properties.Settings.Default.LogPath);
            else
                OpenWithShell(Globe.DefaultLogpath);
        }

        /// <summary>
        /// Opens a file or web page with the desktop's program for it. Mono's shell execute does not
        /// hand either to the desktop's opener, so on Linux xdg-open is started.
        /// </summary>
        static void OpenWithShell(string target)
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                Process.Start("xdg-open", $"\"{target}\"");
            else
                Process.Start(target);
        }
        
        private void SendMail(LogLevel lvl, string text)
        {
            // Returns without doing anything while mailing is turned off in the settings.
            if (!Properties.Settings.Default.MailAktivate)
                return;
            var subj = "";
            // LogIt only calls this for Aktion or Error, so one of these two subjects is always
            // used.
            if (lvl == LogLevel.Aktion)
                subj = "MELTEVIO.FileMover aktion message..";
            else if (lvl == LogLevel.Error)
                subj = "MELTEVIO.FileMover error message!";

            Mailing.Mail m = new Mailing.Mail
            {
                Subject = subj,
                Body = text,
                IsHTML = true
            };
            try
            {
                // Each recipient is logged before sending starts.
                Globe.Mailadress.MailTo.ForEach(x => LogIt(LogLevel.Information, "Email send to " + x));
                Mailing.SendMailAsync(Globe.Mailserver, Globe.Mailadress, m);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Send Mail Error!", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        
        private void ManageProfileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (var frm = new frm_ManageProfile())
                frm.ShowDialog(this);
            // Reloads after the dialog closes, so profile edits take effect without a restart.
            Globe.LoadProfiles(true);
        }
        
        private void optionsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (var frm = new frm_Options())
                frm.ShowDialog(this);
        }

        private void checkForUpdatesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            UpdateCheck();
        }

        private void cb_AutomaticRun_CheckedChanged(object sender, EventArgs e)
        {
            // The timer runs only while this box is checked; the choice is saved for the next
            // start.
            t_MainTimer.Enabled = cb_AutomaticRun.Checked;
            Properties.Settings.Default.AutomaticRun = cb_AutomaticRun.Checked;
            Properties.Settings.Default.Save();
            Globe.LoadProfiles(true);
            LogIt(LogLevel.Aktion, $"Automatic run {(cb_AutomaticRun.Checked ? "enabled" : "disabled")}");
        }

        private void cb_TestMode_CheckedChanged(object sender, EventArgs e)
        {
            isTest = cb_TestMode.Checked;
            Properties.Settings.Default.TestMode = cb_TestMode.Checked;
            Properties.Settings.Default.Save();
            LogIt(LogLevel.Aktion, $"Test mode {(cb_TestMode.Checked ? "enabled" : "disabled")}");
        }

        private void btn_RunNow_Click(object sender, EventArgs e)
        {
            LogIt(LogLevel.Aktion, "->Manual<- run now all profiles...");
            ShowNotifyBallon("->Manual<- run now all profiles...");
            CheckProfileToRun(true);
            LogIt(LogLevel.Aktion, "->Manual<- done!");
        }

        private void frm_Main_Resize(object sender, EventArgs e)
        {
            // Minimizing takes the window off the taskbar, so the tray icon is the way back.
            if (WindowState == FormWindowState.Minimized)
            {
                ShowInTaskbar = false;
                if (firstMiniSize)
                {
                    ShowNotifyBallon("I minimize to tray now!");
                    firstMiniSize = false;
                }
            }
            else
            {
                ShowInTaskbar = true;
                Focus();
            }
        }

        /// <summary>
        /// A double-click on the tray icon switches between minimized and normal.
        /// </summary>
        private void notifyIcon_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (WindowState == FormWindowState.Minimized)
                WindowState = FormWindowState.Normal;
            else
                WindowState = FormWindowState.Minimized;
        }

        private void frm_Main_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!_reallyClose)
            {
                // Cancelling turns the window's close button into minimize-to-tray; only the Exit
                // path sets _reallyClose first.
                e.Cancel = true;
                WindowState = FormWindowState.Minimized;
            }
        }

        private void cm_Show_Click(object sender, EventArgs e)
        {
            // Under Mono the window in the tray can read as Normal (its taskbar setting made it anew);
            // it only comes back when made anew in the taskbar.
            if (WindowState == FormWindowState.Normal)
                ShowInTaskbar = true;
            WindowState = FormWindowState.Normal;
            Focus();
        }

        private void cm_Exit_Click(object sender, EventArgs e)
        {
            _reallyClose = true;
            // Hides the tray icon before closing, so it does not stay in the tray after the
            // process ends.
            notifyIcon.Visible = false;
            Close();
        }

        void UpdateCheck()
        {
            // Set before the attempt, so a failed check also counts for the day and the timer does
            // not retry it on every tick.
            Globe.LastUpdateCheck = DateTime.Now;
            LogIt(LogLevel.Information, "Check for update...");
            try
            {
                Globe.Update = Updater.Updater.CheckUpdate("LORLALIN.FileMover", Application.ProductVersion);
                // The red "Updates available" label shows only after a successful check that finds
                // a newer release; errors leave it as it was.
                lb_CheckUpdate.Visible = Globe.Update.UpdateAvailable;
            }
            catch (Exception)
            {
            }

        }

        internal static bool IsAdmin()
        {
            return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// Without admin rights, starts this executable again elevated with /UpdateOnly and exits,
        /// so only the elevated copy goes on to update.
        /// </summary>
        public void GetUpdate()
        {
            if (!IsAdmin())
            {
                using (var process = new Process())
                {
                    process.StartInfo.WorkingDirectory = Environment.CurrentDirectory;
                    process.StartInfo.FileName = Assembly.GetExecutingAssembly().Location;
                    process.StartInfo.Arguments = "/UpdateOnly"; //Adding Argument
                    // The runas verb makes Windows ask for elevation before the new process
                    // starts.
                    process.StartInfo.Verb = "runas";
                    process.Start();
                }
                Environment.Exit(0);
            }
            try
            {
                // Downloads into UpdateTemp, then starts the helper from there with hidden window
                // and exits this process right away, leaving the helper running.
                Updater.Updater.GetUpdateFormsEnglish("LORLALIN.FileMover", Application.ProductVersion, "UpdateTemp");
                new Process
                {
                    StartInfo =
                    {
                        FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateTemp", "LORLALIN.FileHelper.exe"),
                        Arguments = "-s LORLALIN.FileMover.exe",
                        WindowStyle = ProcessWindowStyle.Hidden
                    }
                }.Start();
                
                Environment.Exit(0);

            }
            catch (Exception e)
            {
                // On failure the process keeps running and, when called from the constructor, the
                // normal startup continues.
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void lb_CheckUpdate_Click(object sender, EventArgs e)
        {
            GetReleaseNotes();
        }

        void GetReleaseNotes()
        {
            var news = string.Empty;
            var projectname = "LORLALIN.FileMover";
            try
            {
                // If no update check has succeeded, Globe.Update is not set, this throws, and the
                // no-connection text below is shown.
                news = "         For the [" + projectname + "] is an update available!" +
                       $"\r\n                 (Version: {Application.ProductVersion}  -->  Version: {Globe.Update.Version})" +
                       $"\r\n                            \r\n==============Release Notes==============\r\n" +
                       $"{Globe.Update.ReleaseNotes.Replace("\n", Environment.NewLine)}\r\n=================End==================" +
                       "\r\n                            \r\n                             Open download page?";
            }
            catch (Exception)
            {
                news = "!!!!!!!Error!!!!!!!" + Environment.NewLine + "There is currently no connection " +
                                      Environment.NewLine + " to the update server.";
            }

            // Choosing Yes opens the download page with the desktop's default program through
            // OpenWithShell.
            if (MessageBox.Show(news, projectname + " Update check", MessageBoxButtons.YesNo,
                    MessageBoxIcon.Information) == DialogResult.Yes)
            {
                OpenWithShell("https://downloads.example/filemover/");
            }
        }

        /// <summary>
        /// Callers pass only the text; the timeout defaults to 100 ms and the title to the
        /// application name.
        /// </summary>
        void ShowNotifyBallon(string text, int time = 100, ToolTipIcon icon = ToolTipIcon.Info, string title = null)
        {
            if(String.IsNullOrWhiteSpace(title))
                title = "LORLALIN.FileMover";
            notifyIcon.BalloonTipIcon = icon;
            notifyIcon.BalloonTipTitle = title;
            notifyIcon.BalloonTipText = text;
            notifyIcon.ShowBalloonTip(time);
        }
    }
}

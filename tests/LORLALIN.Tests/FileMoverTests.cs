/*
 * xUnit tests of the FileMover program: most drive its main window and dialogs in this process,
 * and two start a copied build under Mono and act on the display with xdotool and xwininfo. Start,
 * used by most tests, calls FileMoverWindow.Reset, lets a first window create the database,
 * inserts the given profiles with Dapper and returns a second window that loads them. Control
 * actions run through window.Do; an action that raises a message box goes through window.Begin,
 * and window.Answer is then given the button to answer with and returns the box's text. Later
 * effects are awaited with HomeControlHost.WaitFor, and every test that moves files gets fresh
 * folders from HomeControlHost.NewFolder.
 */
using System;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Dapper;
using LORLALIN.Tools;
using Xunit;

namespace LORLALIN.Tests
{
    /// <summary>
    /// Tests in one xUnit collection never run in parallel with each other, which these need
    /// because they share one database file, the stored settings and Globe's static profile list.
    /// </summary>
    [Collection("GUI")]
    public class FileMoverTests
    {
        /// <summary>
        /// Reads the saved names straight from the database, sorted by name, so assertions check
        /// stored rows and not the window's lists; for example "Series" sorts before "Series copy".
        /// </summary>
        static string[] ProfileNames()
        {
            using (SQLiteConnection con = new SQLiteConnection(Globe.ConnetionsString))
                return con.Query<string>("SELECT Name FROM Profiles ORDER BY Name").ToArray();
        }

        /// <summary>
        /// A first start makes the database; the profiles are saved into it; the second start loads them.
        /// </summary>
        static FileMoverWindow Start(params object[] profiles)
        {
            FileMoverWindow.Reset();
            // This window is disposed at once, before any profile exists, so the window returned
            // below is the one that loads them.
            new FileMoverWindow().Dispose();
            // Each row gets the name Series, RegEx Show, folder prefix "Season ", filter *.mkv and
            // CreateFolder 1; only SearchFolder, DestinationFolder, TriggerTimer and
            // SendMailOnAktion come from the anonymous object, which Dapper matches to the @
            // parameters by property name, and a call with no arguments inserts nothing.
            using (SQLiteConnection con = new SQLiteConnection(Globe.ConnetionsString))
                foreach (object profile in profiles)
                    con.Execute("INSERT INTO Profiles (Name, SearchSystem, CreateFolder, RegEx, SearchFolder, DestinationFolder, FolderPrefix, FileFilter, TriggerTimer, SendMailOnAktion, SendMailOnError) " +
                                "VALUES ('Series', 'RegEx', 1, 'Show', @SearchFolder, @DestinationFolder, 'Season ', '*.mkv', @TriggerTimer, @SendMailOnAktion, 0)", profile);
            return new FileMoverWindow();
        }

        [Fact]
        public void Start_CreatesTheEncryptedDatabaseAndLoadsTheSavedProfiles()
        {
            // Reset comes before the window, so this start finds no database and logs that it
            // creates one.
            FileMoverWindow.Reset();
            using (FileMoverWindow window = new FileMoverWindow())
            {
                Assert.Contains("No database found...", window.Log);
                Assert.Contains("Database created...", window.Log);
                Assert.Equal("Version: 1.0.0", window.Do(() => window.Get<Label>("lb_Version").Text));
            }
            // A plain SQLite file begins with "SQLite format 3"; this one must not, and a
            // connection given only the file path must fail to read Profiles, so the file opens
            // only through Globe.ConnetionsString.
            Assert.NotEqual("SQLite format 3", Encoding.ASCII.GetString(File.ReadAllBytes(Globe.Database), 0, 15));
            Assert.ThrowsAny<Exception>(() => new SQLiteConnection("Data Source=" + Globe.Database).Query("SELECT * FROM Profiles"));
            // After a first start, the stored UpgradeRequired setting reads false.
            Assert.Equal(false, FileMoverWindow.Setting("UpgradeRequired"));

            // A row written straight into the file must appear in the next window's
            // Globe.Profiles, and that start must not log a missing database.
            using (SQLiteConnection con = new SQLiteConnection(Globe.ConnetionsString))
                con.Execute("INSERT INTO Profiles (Name, SearchSystem, SearchFolder, DestinationFolder, FileFilter, TriggerTimer) VALUES ('Saved', 'RegEx', '/in', '/out', '*.*', 30)");
            using (FileMoverWindow window = new FileMoverWindow())
            {
                Assert.DoesNotContain("No database found", window.Log);
                Assert.Equal(new[] { "Saved" }, Globe.Profiles.Select(x => x.Name));
            }
        }

        /// <summary>
        /// Laid out as designed, with the forms' font at its size (stubs/fonts.conf): every control
        /// inside its parent, the main window's buttons under the menu.
        /// </summary>
        [Fact]
        public void Layout_KeepsEveryControlInsideItsFormAndTheButtonsUnderTheMenu()
        {
            Func<Control, string[]> outside = null;
            // outside calls itself through the captured variable, which is why it is first
            // declared as null; it names each control, at any depth, whose right or bottom edge
            // passes its parent's client area, e.g. a button with Right 410 in a client area 400
            // wide.
            outside = parent => parent.Controls.Cast<Control>().Where(x => x.Right > parent.ClientSize.Width || x.Bottom > parent.ClientSize.Height).Select(x => x.Name)
                .Concat(parent.Controls.Cast<Control>().SelectMany(outside)).ToArray();
            using (FileMoverWindow window = Start())
            {
                Assert.Empty(window.Do(() => outside(window.Main)));
                // The top of the Run now button must not lie above the bottom edge of the menu
                // strip.
                Assert.True(window.Do(() => window.Get<Button>("btn_RunNow").Top >= window.Get<MenuStrip>("menuStrip1").Bottom));

                // The click goes through Begin and the dialog is then found by name, so its layout
                // is read while it is open.
                window.Begin(() => window.Get<ToolStripMenuItem>("ManageProfileToolStripMenuItem").PerformClick());
                Form dialog = window.WaitForForm("frm_ManageProfile");
                Assert.Empty(window.Do(() => outside(dialog)));
                window.Do(() => dialog.Close());
                // The using block ends only once the closed dialog is disposed.
                HomeControlHost.WaitFor(() => dialog.IsDisposed, "the closed dialog");
            }
        }

        [Fact]
        public void ManageProfiles_SavesRefusesAnInvalidRegExCopiesAndDeletes()
        {
            using (FileMoverWindow window = Start())
            {
                window.Begin(() => window.Get<ToolStripMenuItem>("ManageProfileToolStripMenuItem").PerformClick());
                Form dialog = window.WaitForForm("frm_ManageProfile");
                // btn_AddNewProfile both starts a new entry and saves it; as the checks below
                // show, its caption reads New when no entry is in progress.
                Button save = FileMoverWindow.Get<Button>(dialog, "btn_AddNewProfile"), edit = FileMoverWindow.Get<Button>(dialog, "btn_Edit");
                Func<string, TextBox> field = name => FileMoverWindow.Get<TextBox>(dialog, name);

                window.Do(() =>
                {
                    save.PerformClick();
                    field("tb_ProfileName").Text = "Series";
                    field("tb_RegEx").Text = "Show(";
                    field("tb_SearchFolder").Text = "/in";
                    field("tb_DestFolder").Text = "/out";
                    // The interval and the RegEx (an unclosed group) are both invalid here, and
                    // the interval message comes first; once the interval is 30 the RegEx message
                    // follows, and neither refusal writes a row.
                    field("tb_TriggerTimer").Text = "";
                });
                window.Begin(() => save.PerformClick());
                Assert.Contains("Interval not valid!", window.Answer(DialogResult.OK));
                window.Do(() => field("tb_TriggerTimer").Text = "30");
                window.Begin(() => save.PerformClick());
                Assert.Contains("RegEx not valid!", window.Answer(DialogResult.OK));
                Assert.Empty(ProfileNames());

                window.Do(() =>
                {
                    // With a valid RegEx the same click saves the profile, and the button reads
                    // New again.
                    field("tb_RegEx").Text = "Show";
                    save.PerformClick();
                });
                Assert.Equal(new[] { "Series" }, ProfileNames());
                Assert.Equal("New", window.Do(() => save.Text));

                window.Do(() =>
                {
                    // Copy puts a placeholder into the name field; saving under a new name adds a
                    // second row.
                    FileMoverWindow.Get<Button>(dialog, "btn_Copy").PerformClick();
                    Assert.Equal("<Enter new profile name here>", field("tb_ProfileName").Text);
                    field("tb_ProfileName").Text = "Series copy";
                    save.PerformClick();
                });
                Assert.Equal(new[] { "Series", "Series copy" }, ProfileNames());

                window.Do(() =>
                {
                    // Index 1 is the copy, as the name left after the deletion shows; the first
                    // click on btn_Edit opens it for editing, and the second, started with Begin,
                    // asks whether to delete it.
                    FileMoverWindow.Get<ComboBox>(dialog, "cB_Profiles").SelectedIndex = 1;
                    edit.PerformClick();
                });
                window.Begin(() => edit.PerformClick());
                Assert.Contains("Do you really want to delete the profile?!", window.Answer(DialogResult.Yes));
                // The stored names are polled until the deletion shows, and after it the save
                // button reads New again.
                HomeControlHost.WaitFor(() => ProfileNames().SequenceEqual(new[] { "Series" }), "the deletion");
                Assert.Equal("New", window.Do(() => save.Text));

                // A click on New now starts an entry but writes no row.
                window.Do(() => save.PerformClick());
                Assert.Equal(new[] { "Series" }, ProfileNames());
                window.Do(() => dialog.Close());
                // After the dialog closes, Globe.Profiles must come to hold only the remaining
                // profile.
                HomeControlHost.WaitFor(() => Globe.Profiles.Select(x => x.Name).SequenceEqual(new[] { "Series" }), "the reloaded profiles");
            }
        }

        [Fact]
        public void RunNow_MovesMatchingFilesIntoTheirSeasonFolderAndOnlyLogsInTestMode()
        {
            string search = HomeControlHost.NewFolder(), dest = HomeControlHost.NewFolder();
            Directory.CreateDirectory(Path.Combine(search, "sub"));
            // One file per rule: Show.S03E05.mkv moves to Season 03, sub/Show.S01E02.mkv shows
            // that subfolders are searched, Other.S01E01.mkv fails the RegEx Show,
            // Show.Special.mkv matches but has no season number, and Show.S01E03.txt fails the
            // filter *.mkv.
            foreach (string file in new[] { "Show.S03E05.mkv", "sub/Show.S01E02.mkv", "Other.S01E01.mkv", "Show.Special.mkv", "Show.S01E03.txt" })
                File.WriteAllText(Path.Combine(search, file), file);

            using (FileMoverWindow window = Start(new { SearchFolder = search, DestinationFolder = dest, TriggerTimer = 30, SendMailOnAktion = 0 }))
            {
                window.Do(() => window.Get<Button>("btn_RunNow").PerformClick());

                // Reading back the text shows that the original file was moved rather than a new
                // file made; its folder is the prefix "Season " plus the season digits, 03 from
                // S03E05.
                Assert.Equal("Show.S03E05.mkv", File.ReadAllText(Path.Combine(dest, "Season 03", "Show.S03E05.mkv")));
                Assert.True(File.Exists(Path.Combine(dest, "Season 01", "Show.S01E02.mkv")));
                // Directory.GetFiles without a search option lists only the top folder, where the
                // three files that were not moved remain.
                Assert.Equal(new[] { "Other.S01E01.mkv", "Show.S01E03.txt", "Show.Special.mkv" }, Directory.GetFiles(search).Select(Path.GetFileName).OrderBy(x => x));
                Assert.Contains("\"Show.Special.mkv\" cannot find seasson number!", window.Log);

                File.WriteAllText(Path.Combine(search, "Show.S04E01.mkv"), "");
                // In test mode the file stays, no season folder is made, and the log names the
                // folder the move would have gone to.
                window.Do(() => window.Get<CheckBox>("cb_TestMode").Checked = true);
                window.Do(() => window.Get<Button>("btn_RunNow").PerformClick());
                Assert.True(File.Exists(Path.Combine(search, "Show.S04E01.mkv")));
                Assert.False(Directory.Exists(Path.Combine(dest, "Season 04")));
                Assert.Contains("[Test mode] \"Show.S04E01.mkv\" move to \"" + Path.Combine(dest, "Season 04") + "\"", window.Log);

                // After a third run the window's log splits into exactly 20 pieces while the file
                // at Globe.DefaultLogpath holds more than 20 lines, so the window shows only part
                // of what the file keeps.
                window.Do(() => window.Get<Button>("btn_RunNow").PerformClick());
                Assert.Equal(20, window.Log.Split('\n').Length);
                Assert.True(File.ReadAllLines(Globe.DefaultLogpath).Length > 20);

                // A profile whose search folder is missing is reported; the next one still runs.
                File.WriteAllText(Path.Combine(search, "Show.S06E01.mkv"), "");
                // This profile is inserted into Globe.Profiles only, not into the database, and
                // placed first so it runs before Series; test mode is still on, so Series only
                // logs its move.
                Globe.Profiles.Insert(0, new Profile { Name = "Gone", SearchFolder = Path.Combine(search, "gone"), FileFilter = "*.*", RegEx = "Show" });
                window.Begin(() => window.Get<Button>("btn_RunNow").PerformClick());
                // A message box reports the missing folder and its text names it; after OK the run
                // goes on to the next profile.
                Assert.Contains("gone", window.Answer(DialogResult.OK));
                HomeControlHost.WaitFor(() => window.Log.Contains("[Test mode] \"Show.S06E01.mkv\""), "the next profile");
            }
        }

        [Fact]
        public void AutomaticRun_MovesTheFilesOfDueProfilesOnTheTimer()
        {
            string search = HomeControlHost.NewFolder(), dest = HomeControlHost.NewFolder();
            using (FileMoverWindow window = Start(new { SearchFolder = search, DestinationFolder = dest, TriggerTimer = 0, SendMailOnAktion = 0 }))
            {
                // The file is written only after automatic runs are switched on, so only a timed
                // run can move it; this profile's TriggerTimer is 0.
                window.Do(() => window.Get<CheckBox>("cb_AutomaticRun").Checked = true);
                File.WriteAllText(Path.Combine(search, "Show.S02E01.mkv"), "");
                HomeControlHost.WaitFor(() => File.Exists(Path.Combine(dest, "Season 02", "Show.S02E01.mkv")), "the move on the timer");
                // The switch is also kept in the stored AutomaticRun setting.
                Assert.Equal(true, FileMoverWindow.Setting("AutomaticRun"));
            }
        }

        [Fact]
        public void Options_AreSavedAndReadBackWithThePasswordDecrypted()
        {
            using (FileMoverWindow window = Start())
            {
                window.Begin(() => window.Get<ToolStripMenuItem>("optionsToolStripMenuItem").PerformClick());
                Form options = window.WaitForForm("frm_Options");
                window.Do(() =>
                {
                    FileMoverWindow.Get<CheckBox>(options, "cb_MailAktivate").Checked = true;
                    FileMoverWindow.Get<TextBox>(options, "tb_MailServer").Text = "mail.localhost";
                    FileMoverWindow.Get<NumericUpDown>(options, "nud_MailPort").Value = 587;
                    FileMoverWindow.Get<CheckBox>(options, "cb_MailSSL").Checked = true;
                    FileMoverWindow.Get<TextBox>(options, "tb_MailUsername").Text = "user";
                    FileMoverWindow.Get<TextBox>(options, "tb_MailPassword").Text = "secret";
                    FileMoverWindow.Get<TextBox>(options, "tb_MailFromAdress").Text = "from@localhost";
                    FileMoverWindow.Get<TextBox>(options, "tb_MailToAdresses").Text = "a@localhost, b@localhost";
                    FileMoverWindow.Get<Button>(options, "btn_Save").PerformClick();
                });

                Mailing.MailServer server = Globe.Mailserver;
                // Globe.Mailserver gives the password back in plain text, while the stored setting
                // must not contain it; "a@localhost, b@localhost" comes back as two addresses
                // without the space.
                Assert.Equal(new object[] { "mail.localhost", 587, true, "user", "secret" }, new object[] { server.Server, server.Port, server.SSL, server.Username, server.Password });
                Assert.Equal(new[] { "a@localhost", "b@localhost" }, Globe.Mailadress.MailTo);
                Assert.Equal("from@localhost", Globe.Mailadress.MailFrom);
                Assert.DoesNotContain("secret", (string)FileMoverWindow.Setting("MailPassword"));
                Assert.Equal(true, FileMoverWindow.Setting("MailAktivate"));
            }
        }

        [Fact]
        public void RunNow_MailsTheMoveWhenMailIsOn()
        {
            // The address is unique to this run (a Guid in N format), so a To line found in the
            // mail log can only come from this test's mail.
            string search = HomeControlHost.NewFolder(), dest = HomeControlHost.NewFolder(), to = Guid.NewGuid().ToString("N") + "@localhost";
            File.WriteAllText(Path.Combine(search, "Show.S05E01.mkv"), "");
            using (FileMoverWindow window = Start(new { SearchFolder = search, DestinationFolder = dest, TriggerTimer = 30, SendMailOnAktion = 1 }))
            {
                // The mail settings are stored directly, not through the Options dialog, and the
                // password is stored encrypted, here an empty one.
                FileMoverWindow.Set("MailAktivate", true);
                FileMoverWindow.Set("MailServer", "127.0.0.1");
                FileMoverWindow.Set("MailPort", 2525);
                FileMoverWindow.Set("MailPassword", Security.CurrentUserEncrypt(""));
                FileMoverWindow.Set("MailFromAdress", "filemover@localhost");
                FileMoverWindow.Set("MailToAdresses", to);

                window.Do(() => window.Get<Button>("btn_RunNow").PerformClick());
                HomeControlHost.WaitFor(() => File.ReadAllText(Environment.GetEnvironmentVariable("MAIL_LOG")).Contains("To: " + to), "the mail");
                Assert.Contains("Email send to " + to, window.Log);
            }
        }

        [Fact]
        public void OpenLog_HandsTheLogFileToTheDesktop()
        {
            using (FileMoverWindow window = Start())
            {
                window.Do(() => window.Get<Button>("btn_OpenLog").PerformClick());
                // FileMoverWindow.Opened is the file checked for what was handed over; it must
                // come to contain the log file's path.
                HomeControlHost.WaitFor(() => File.Exists(FileMoverWindow.Opened) && File.ReadAllText(FileMoverWindow.Opened).Contains(Globe.DefaultLogpath), "the opener");
            }
        }

        [Fact]
        public void UpdateLabel_ShowsTheReleaseNotesAndOpensTheDownloadPage()
        {
            using (FileMoverWindow window = Start())
            {
                Label label = window.Get<Label>("lb_CheckUpdate");
                Assert.True(window.Do(() => label.Visible));
                // Label has no PerformClick, so its protected OnClick is called by reflection,
                // through Begin because the click shows the release notes in a box that is
                // answered with Yes.
                window.Begin(() => label.GetType().GetMethod("OnClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(label, new object[] { EventArgs.Empty }));
                string notes = window.Answer(DialogResult.Yes);
                // The notes name the change from the running version to the offered one, and the
                // Yes answer must lead to the download page being handed over.
                Assert.Contains("(Version: 1.0.0  -->  Version: 1.1.0)", notes);
                Assert.Contains("Stand-in release of the local update service.", notes);
                HomeControlHost.WaitFor(() => File.Exists(FileMoverWindow.Opened) && File.ReadAllText(FileMoverWindow.Opened).Contains("https://downloads.example/filemover/"), "the download page");
            }
        }

        static string Run(string program, string arguments)
        {
            Process run = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true });
            // All output is read before WaitForExit; waiting first could block if the child fills
            // the output pipe.
            string output = run.StandardOutput.ReadToEnd();
            run.WaitForExit();
            return output;
        }

        /// <summary>
        /// FileMover as its own process, from the copy of its build in folder, with a home of its own.
        /// </summary>
        static Process StartProgram(string folder, string arguments = "")
        {
            // The arguments are appended straight to the program path, so they must begin with a
            // space, as " /UpdateOnly" does below.
            ProcessStartInfo start = new ProcessStartInfo("mono", Path.Combine(folder, "LORLALIN.FileMover.exe") + arguments) { UseShellExecute = false };
            start.EnvironmentVariables["HOME"] = HomeControlHost.NewFolder();
            return Process.Start(start);
        }

        /// <summary>
        /// As a user does it, with the mouse on the display: the close button goes to the icon in the
        /// tray (the stand-in at the top right of the screen), its menu's "Show" brings the window
        /// back, "Exit" ends the program.
        /// </summary>
        [Fact]
        public void Tray_ClosingHidesTheWindowShowBringsItBackAndExitEnds()
        {
            // Matches visible windows whose name is exactly LORLALIN.FileMover.
            const string Search = "search --onlyvisible --name ^LORLALIN.FileMover$";
            // Under Mono a window of the in-process tests can stay drawn; it is not the program's.
            string[] others = Run("xdotool", Search).Split('\n');
            // The program's window is the first id found that was not there before the start, or
            // an empty string when none is visible.
            Func<string> window = () => Run("xdotool", Search).Split('\n').Except(others).FirstOrDefault() ?? "";
            // getdisplaygeometry prints the width, then the height; the width places the tray
            // icon.
            int right = int.Parse(Run("xdotool", "getdisplaygeometry").Split(' ')[0]);
            // The icon's menu opens under the pointer, moved left to fit the screen: "Show", then "Exit".
            string menu = $"mousemove {right - 12} 12 click 3 sleep 2 mousemove {right - 80} ";
            // The close button is at the right of the title bar, above the window's client area.
            Action close = () =>
            {
                // xwininfo reports the client area, and the close button is taken 11 pixels left
                // of its right edge and 11 above its top; for example, a window at 100,50 that is
                // 400 wide is closed by a click at 489,39.
                string info = Run("xwininfo", "-id " + window());
                Func<string, int> value = name => int.Parse(Regex.Match(info, name + @":\s+(-?\d+)").Groups[1].Value);
                Run("xdotool", $"mousemove {value("Absolute upper-left X") + value("Width") - 11} {value("Absolute upper-left Y") - 11} click 1");
                // Closing must only hide the window: it counts as gone once no new visible one is
                // found, and the program must still run.
                HomeControlHost.WaitFor(() => window() == "", "the window in the tray");
            };

            Process program = StartProgram(HomeControlHost.CopyBuild("LORLALIN.FileMover"));
            try
            {
                // The first appearance gets a longer limit, 60, than the later waits.
                HomeControlHost.WaitFor(() => window() != "", "the window", 60);
                close();
                Assert.False(program.HasExited);

                // Appending 24 clicks the Show item: on a display 1024 wide, the icon is
                // right-clicked at 1012,12 and Show is clicked at 944,24.
                Run("xdotool", menu + "24 click 1");
                HomeControlHost.WaitFor(() => window() != "", "the window shown again");

                close();
                // Appending 46 clicks the Exit item, 22 pixels below Show, after which the program
                // must end with code 0.
                Run("xdotool", menu + "46 click 1");
                HomeControlHost.WaitFor(() => program.HasExited, "the end of the program");
                Assert.Equal(0, program.ExitCode);
            }
            finally
            {
                // Kills the program if a step failed before Exit ended it.
                if (!program.HasExited)
                    program.Kill();
            }
        }

        [Fact]
        public void UpdateOnly_DownloadsTheReleaseStartsTheHelperAndEnds()
        {
            string folder = HomeControlHost.CopyBuild("LORLALIN.FileMover");
            try
            {
                // With /UpdateOnly the program must download the release, start the helper and end
                // by itself with code 0.
                Process program = StartProgram(folder, " /UpdateOnly");
                // Waits up to the longer limit of 60 for /proc/<id> to disappear, that is, for the
                // process to be gone.
                HomeControlHost.WaitFor(() => !Directory.Exists("/proc/" + program.Id), "the end of the program", 60);
                Assert.Equal(0, program.ExitCode);
                // The release file is awaited on its own, since the helper puts it into the
                // program folder only after the program has ended.
                HomeControlHost.WaitFor(() => File.Exists(Path.Combine(folder, "Data", "Release.txt")), "the release in the program folder");
            }
            finally
            {
                // pkill -f matches the full command line, so every process whose command line
                // contains the copied folder is ended, whether or not the test passed.
                Process.Start("pkill", "-f " + folder).WaitForExit();
            }
        }
    }
}

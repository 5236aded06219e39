/*
 * Tests the Updater library's update check, downloads, dialogs and size formatting. Most tests use
 * the real update service. AgainstService swaps the private static APIURL for a small HttpListener
 * on a local port and restores it afterwards, so that failing and out-of-folder file lists can be
 * served. Downloads run on their own threads with a time limit, so a hang fails the test instead
 * of blocking it.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using LORLALIN.Updater;

namespace LORLALIN.Tests
{
    /// <summary>
    /// Against the update service stand-in (stubs/run-in-env starts it), whose HomeControl release is 1.1.0.0.
    /// </summary>
    [Collection("GUI")]
    public class UpdaterTests
    {
        static void AssertRelease(string folder)
        {
            Assert.Equal("HomeControl 1.1.0.0 release data\n", File.ReadAllText(Path.Combine(folder, "Data", "Release.txt")));
            Assert.True(File.Exists(Path.Combine(folder, "LORLALIN.FileHelper.exe")));
        }

        [Fact]
        public void CheckUpdate_OffersOnlyANewerVersion()
        {
            Updater.Updater.CheckUpdateModel update = Updater.Updater.CheckUpdate("HomeControl", "1.0.0.0");
            Assert.True(update.UpdateAvailable);
            Assert.Equal("1.1.0.0", update.Version);
            Assert.StartsWith("HomeControl 1.1.0.0\n", update.ReleaseNotes);

            // An equal version is not newer, so no update is offered.
            Assert.False(Updater.Updater.CheckUpdate("HomeControl", "1.1.0.0").UpdateAvailable);
        }

        [Fact]
        public void GetUpdateShell_DownloadsTheReleaseIntoTheFolder()
        {
            string temp = HomeControlHost.NewFolder();
            Updater.Updater.GetUpdateShell("HomeControl", "1.0.0.0", temp);
            AssertRelease(temp);
        }

        /// <summary>
        /// Runs update against a local service whose update lists files ("{url}" stands for its
        /// address): "missing" answers 404, any other file "data".
        /// </summary>
        static void AgainstService(string files, Action update)
        {
            // Next's upper bound is exclusive, so the port lies in 20000 to 29999.
            int port = new Random().Next(20000, 30000);
            string url = $"http://127.0.0.1:{port}/";
            // APIURL is private and static, so it is reached by reflection and read first so that
            // it can be put back.
            FieldInfo apiUrl = typeof(Updater.Updater).GetField("APIURL", BindingFlags.NonPublic | BindingFlags.Static);
            object serviceUrl = apiUrl.GetValue(null);

            using (HttpListener listener = new HttpListener())
            {
                listener.Prefixes.Add(url);
                listener.Start();
                new Thread(() =>
                {
                    while (listener.IsListening)
                    {
                        HttpListenerContext context = listener.GetContext();
                        // Any path containing GetUpdate gets the file list, with {url} replaced by
                        // this listener's address; every other path gets the body "data".
                        byte[] body = Encoding.UTF8.GetBytes(context.Request.Url.AbsolutePath.Contains("GetUpdate")
                            ? "{\"Files\":" + files.Replace("{url}", url) + "}"
                            : "data");
                        // A path ending in missing gets status 404 but still receives the "data"
                        // body.
                        if (context.Request.Url.AbsolutePath.EndsWith("missing"))
                            context.Response.StatusCode = 404;
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                }) { IsBackground = true }.Start();

                // The address is swapped only once the listener runs, and the finally block
                // restores it even when update throws.
                apiUrl.SetValue(null, url);
                try
                {
                    update();
                }
                finally
                {
                    apiUrl.SetValue(null, serviceUrl);
                }
            }
        }

        /// <summary>
        /// Four files in order: one whose path climbs out of the folder with ..\, one normal file,
        /// one answered with 404, and one after the failure that must never be written.
        /// </summary>
        const string FailingFiles = "[{\"URL\":\"{url}a\",\"Path\":\"..\\\\outside.txt\"},{\"URL\":\"{url}b\",\"Path\":\"inside.txt\"},{\"URL\":\"{url}missing\",\"Path\":\"missing.txt\"},{\"URL\":\"{url}c\",\"Path\":\"after.txt\"}]";

        /// <summary>
        /// GetUpdateShell against the local service; whether it returned within 20 seconds.
        /// </summary>
        static bool GetUpdateShell(string files, string temp)
        {
            // The thread is a background thread, so a hung download does not keep the process
            // alive. Join returns false if the download has not finished within 20 seconds.
            Thread shell = new Thread(() => AgainstService(files, () => Updater.Updater.GetUpdateShell("Test", "1.0", temp))) { IsBackground = true };
            shell.Start();
            return shell.Join(20000);
        }

        [Fact]
        public void GetUpdateShell_WritesNoFileOutsideTheFolderAndStopsAtAFailingFile()
        {
            // temp is a subfolder of root, so a file that escaped it through .. would land in
            // root.
            string root = HomeControlHost.NewFolder(), temp = Path.Combine(root, "UpdateTemp");

            Assert.True(GetUpdateShell(FailingFiles, temp));
            Assert.Equal("data", File.ReadAllText(Path.Combine(temp, "inside.txt")));
            Assert.False(File.Exists(Path.Combine(root, "outside.txt")));
            Assert.False(File.Exists(Path.Combine(temp, "after.txt")));

            // A file whose URL is malformed ends the download too.
            Assert.True(GetUpdateShell("[{\"URL\":\"no url\",\"Path\":\"bad.txt\"},{\"URL\":\"{url}c\",\"Path\":\"after.txt\"}]", temp));
            Assert.False(File.Exists(Path.Combine(temp, "after.txt")));
        }

        /// <summary>
        /// All dialogs on one thread: under Mono a dialog on a second UI thread did not get its
        /// download events.
        /// </summary>
        [Fact]
        public void GetUpdateForms_DialogsDownloadTheReleaseAndCloseAndStopAtAFailingFile()
        {
            string english = HomeControlHost.NewFolder(), deutsch = HomeControlHost.NewFolder(), failed = HomeControlHost.NewFolder();
            string error = null;
            Thread gui = new Thread(() =>
            {
                Updater.Updater.GetUpdateFormsEnglish("HomeControl", "1.0.0.0", english);
                Updater.Updater.GetUpdateFormsDeutsch("HomeControl", "1.0.0.0", deutsch);

                // A failing file is shown, and the dialog closes without the files after it.
                Application.Idle += (s, e) =>
                {
                    // Idle fires whenever the UI loop is free. It finds a visible message box,
                    // records its private msgbox_text and clicks its first button so the dialog
                    // can go on and close.
                    Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.GetType().Name == "MessageBoxForm" && x.Visible);
                    if (box != null)
                    {
                        error = box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(box) as string;
                        box.Controls.OfType<Button>().First().PerformClick();
                    }
                };
                AgainstService(FailingFiles, () => Updater.Updater.GetUpdateFormsEnglish("Test", "1.0", failed));
            });
            // WinForms dialogs need a single-threaded apartment, set before the thread starts.
            gui.SetApartmentState(ApartmentState.STA);
            gui.Start();
            // Sixty seconds covers all three dialog runs in sequence.
            Assert.True(gui.Join(60000));
            AssertRelease(english);
            AssertRelease(deutsch);
            // The recorded message box text must name the 404 of the missing file.
            Assert.Contains("404", error);
            Assert.True(File.Exists(Path.Combine(failed, "inside.txt")));
            Assert.False(File.Exists(Path.Combine(failed, "after.txt")));
        }

        /// <summary>
        /// Sizes are divided down to the largest unit and cut rather than rounded: 2047 / 1024 =
        /// 1.999 gives 1.99 KB, 1023 stays in bytes, and 5 × 1024³ gives 5.00 GB.
        /// </summary>
        [Theory]
        [InlineData(1023, "1023.00 bytes")]
        [InlineData(2047, "1.99 KB")]
        [InlineData(5L * 1024 * 1024 * 1024, "5.00 GB")]
        public void ToFuzzyByteString_TruncatesToTheLargestUnit(long bytes, string text)
        {
            Assert.Equal(text, Updater.Updater.ToFuzzyByteString(bytes));
        }
    }
}

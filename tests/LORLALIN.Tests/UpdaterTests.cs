using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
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

            Assert.False(Updater.Updater.CheckUpdate("HomeControl", "1.1.0.0").UpdateAvailable);
        }

        [Fact]
        public void GetUpdateShell_DownloadsTheReleaseIntoTheFolder()
        {
            string temp = HomeControlHost.NewFolder();
            Updater.Updater.GetUpdateShell("HomeControl", "1.0.0.0", temp);
            AssertRelease(temp);
        }

        [Fact]
        public void GetUpdateShell_WritesNoFileOutsideTheFolder()
        {
            string root = HomeControlHost.NewFolder(), temp = Path.Combine(root, "UpdateTemp");
            int port = new Random().Next(20000, 30000);
            string url = $"http://127.0.0.1:{port}/";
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
                        byte[] body = Encoding.UTF8.GetBytes(context.Request.Url.AbsolutePath.Contains("GetUpdate")
                            ? $"{{\"Files\":[{{\"URL\":\"{url}a\",\"Path\":\"..\\\\outside.txt\"}},{{\"URL\":\"{url}b\",\"Path\":\"inside.txt\"}}]}}"
                            : "data");
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                }) { IsBackground = true }.Start();

                apiUrl.SetValue(null, url);
                try
                {
                    Updater.Updater.GetUpdateShell("Test", "1.0", temp);
                }
                finally
                {
                    apiUrl.SetValue(null, serviceUrl);
                }
            }

            Assert.Equal("data", File.ReadAllText(Path.Combine(temp, "inside.txt")));
            Assert.False(File.Exists(Path.Combine(root, "outside.txt")));
        }

        [Fact]
        public void GetUpdateForms_DialogsDownloadTheReleaseAndClose()
        {
            string english = HomeControlHost.NewFolder(), deutsch = HomeControlHost.NewFolder();
            Thread gui = new Thread(() =>
            {
                Updater.Updater.GetUpdateFormsEnglish("HomeControl", "1.0.0.0", english);
                Updater.Updater.GetUpdateFormsDeutsch("HomeControl", "1.0.0.0", deutsch);
            });
            gui.SetApartmentState(ApartmentState.STA);
            gui.Start();
            Assert.True(gui.Join(60000));
            AssertRelease(english);
            AssertRelease(deutsch);
        }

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

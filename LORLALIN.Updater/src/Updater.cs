/*
 * Fetches an update description from a web service, queues its files and downloads them one at a
 * time into a folder under the application's base directory, or compares a local version with the
 * server's. GetUpdateShell and the two dialog entry points all read the same JSON shape into the
 * shared static _Update, _tempPath and isLinux fields. In the console path,
 * DownloadNextFileFromQueue starts one asynchronous download and its completion handler calls it
 * again, so the queue drains as a chain. inUse stays true until the queue is empty or a file
 * fails, and the caller spins on it.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Net;

namespace LORLALIN.Updater
{
    public static class Updater
    {
        /// <summary>
        /// The service base URL comes from the UpdateServiceURL app setting and falls back to the
        /// built-in address when that key is missing; request paths are appended to it directly.
        /// </summary>
        internal static string APIURL = ConfigurationManager.AppSettings.Get("UpdateServiceURL") ?? "https://api.updateservice.example/UpdateService";

        internal static Update _Update;
        internal static string _tempPath;
        /// <summary>
        /// Holds the files still to be fetched; each completion dequeues the next, so its count
        /// also drives the progress counter.
        /// </summary>
        internal static Queue<File> DownloadQueue = new Queue<File>();
        /// <summary>
        /// True while a console download chain runs; GetUpdateShell waits on it, and it is cleared
        /// when the queue empties or a file fails.
        /// </summary>
        internal static bool inUse = false;
        internal static bool isLinux = false;

        public static void GetUpdateShell(string programm, string version, string tempPath = "UpdateTemp")
        {
            _tempPath = tempPath;
            isLinux = IsLinux;

            try
            {
                using (WebClient wc = new WebClient())
                {
                    if (wc.Proxy != null)
                        wc.Proxy.Credentials = CredentialCache.DefaultNetworkCredentials;

                    _Update = JsonConvert.DeserializeObject<Update>(wc.DownloadString(APIURL + "/GetUpdate/" + programm + "/" + version));
                }

                foreach (File file in _Update.Files)
                {
                    // On Unix-like platforms the server's backslashes become forward slashes so
                    // that GetTargetPath treats them as folders, e.g. lib\x.dll becomes lib/x.dll.
                    if (isLinux)
                    {
                        file.Path = file.Path.Replace("\\", "/");
                    }

                    DownloadQueue.Enqueue(file);
                }

                // The first file's message is written here because the completion handler only
                // writes it for the files after it.
                Console.Write(string.Format("Datei 1 von {0} wird heruntergeladen", _Update.Files.Count));
                inUse = true;
                DownloadNextFileFromQueue();
                // Blocks the calling thread until the download chain clears inUse.
                while (inUse)
                { }
            }
            catch (Exception ex)
            {
                // A failed request or unreadable JSON prints only its message and returns.
                Console.WriteLine(ex.Message);
            }

        }
        /// <summary>
        /// Unlike GetUpdateShell, this has no try block, so a failed request or bad JSON throws to
        /// the caller; the static fields are set before the dialog is shown modally.
        /// </summary>
        public static void GetUpdateFormsEnglish(string programm, string version, string tempPath = "UpdateTemp")
        {
            using (WebClient wc = new WebClient())
            {
                if (wc.Proxy != null)
                    wc.Proxy.Credentials = CredentialCache.DefaultNetworkCredentials;

                _Update = JsonConvert.DeserializeObject<Update>(wc.DownloadString(APIURL + "/GetUpdate/" + programm + "/" + version));
            }
            _tempPath = tempPath;
            isLinux = IsLinux;
            using (DownloadUpdateEnglish duc = new DownloadUpdateEnglish())
            {
                duc.ShowDialog();
            }
        }
        /// <summary>
        /// Same steps as the English variant, but with the other dialog.
        /// </summary>
        public static void GetUpdateFormsDeutsch(string programm, string version, string tempPath = "UpdateTemp")
        {
            using (WebClient wc = new WebClient())
            {
                if (wc.Proxy != null)
                    wc.Proxy.Credentials = CredentialCache.DefaultNetworkCredentials;

                _Update = JsonConvert.DeserializeObject<Update>(wc.DownloadString(APIURL + "/GetUpdate/" + programm + "/" + version));
            }
            _tempPath = tempPath;
            isLinux = IsLinux;
            using (DownloadUpdateDeutsch duc = new DownloadUpdateDeutsch())
            {
                duc.ShowDialog();
            }
        }
        public static CheckUpdateModel CheckUpdate(string programm, string version)
        {
            CheckUpdateModel up = new CheckUpdateModel();
            using (WebClient wc = new WebClient())
            {
                if (wc.Proxy != null)
                    wc.Proxy.Credentials = CredentialCache.DefaultNetworkCredentials;
                CheckUpdateModel serverUpdate = JsonConvert.DeserializeObject<CheckUpdateModel>(wc.DownloadString(APIURL + "/GetReleaseNotes/" + programm + "/" + version));

                // Version.Parse compares component by component as numbers, so a local 1.2.0
                // against a server 1.10.0 reports an update; a string that is not in a.b[.c[.d]]
                // form throws.
                up.UpdateAvailable = Version.Parse(version) < Version.Parse(serverUpdate.Version);
                up.ReleaseNotes = serverUpdate.ReleaseNotes;
                up.Version = serverUpdate.Version;
                up.Size = serverUpdate.Size;
            }
            return up;
        }
        /// <summary>
        /// Starts the next download or, when the queue is empty, ends the chain by clearing inUse.
        /// A file whose target falls outside the temp folder is skipped by calling the completion
        /// handler directly with no event args, which moves on to the next file.
        /// </summary>
        private static void DownloadNextFileFromQueue()
        {
            try
            {
                if (DownloadQueue.Count > 0)
                {
                    using (WebClient Downloader = new WebClient())
                    {
                        Downloader.DownloadProgressChanged += WebClient_DownloadProgressChanged;
                        Downloader.DownloadFileCompleted += Downloader_DownloadFileCompleted;

                        File item = DownloadQueue.Dequeue();
                        var targetPath = GetTargetPath(item.Path);
                        if (targetPath == null)
                        {
                            Downloader_DownloadFileCompleted(Downloader, null);
                            return;
                        }
                        if (!Directory.Exists(Path.GetDirectoryName(targetPath)))
                            Directory.CreateDirectory(Path.GetDirectoryName(targetPath));

                        // This only starts the transfer; the completion handler continues the
                        // chain once it finishes.
                        Downloader.DownloadFileAsync(new Uri(item.URL), targetPath);
                    }
                }
                else
                {
                    Console.WriteLine();
                    Console.WriteLine();
                    Console.WriteLine("Download beendet!");
                    Console.WriteLine();
                    inUse = false;
                }
            }
            catch (Exception ex)
            {
                // A file that cannot be started (a malformed URL, a folder that cannot be made)
                // fails like a failed download.
                Downloader_DownloadFileCompleted(null, new AsyncCompletedEventArgs(ex, false, null));
            }
        }

        /// <summary>
        /// Resolves a server-supplied relative path under the temp folder and returns null if the
        /// result lands outside it. With _tempPath UpdateTemp, lib/a.dll maps to
        /// &lt;base&gt;/UpdateTemp/lib/a.dll, while ../a.dll resolves beside UpdateTemp and yields
        /// null.
        /// </summary>
        internal static string GetTargetPath(string relativePath)
        {
            string basePath = System.IO.Path.GetFullPath(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _tempPath));
            string fullPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(basePath, relativePath));
            // The trailing separator keeps a sibling such as UpdateTemp2 from passing the prefix
            // test, and it also makes a path equal to the folder itself return null.
            string baseWithSeparator = basePath.TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
            // Case is ignored only on platforms that are not Unix-like.
            StringComparison comparison = isLinux ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            return fullPath.StartsWith(baseWithSeparator, comparison) ? fullPath : null;
        }

        /// <summary>
        /// e is null when a skipped file is reported, and that counts as success.
        /// </summary>
        private static void Downloader_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // A failed file ends the download with its error; the files after it are not fetched.
            if (e?.Error != null)
            {
                Console.WriteLine();
                Console.WriteLine(e.Error.Message);
                DownloadQueue.Clear();
                inUse = false;
                return;
            }
            if (DownloadQueue.Count > 0)
            {
                Console.WriteLine();
                // The shown number is files done plus one: with 5 files and 3 still queued it
                // reads 3 of 5. Skipped files are counted as done.
                Console.Write(string.Format("Datei {0} von {1} wird heruntergeladen", _Update.Files.Count - DownloadQueue.Count + 1, _Update.Files.Count));
            }
            DownloadNextFileFromQueue();
        }

        private static void WebClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Writes one dot per progress event, so the number of dots depends on how often the
            // client raises the event.
            Console.Write(".");
        }

        internal static bool IsLinux
        {
            get
            {
                PlatformID p = Environment.OSVersion.Platform;
                // Unix and MacOSX count as Linux here, as does the raw platform value 128, which
                // is checked as a number rather than through an enum member.
                return (p == PlatformID.Unix) || (p == PlatformID.MacOSX) || ((int)p == 128);
            }
        }
        public class File
        {
            public string URL { get; set; }
            public string Path { get; set; }
        }
        public class CheckUpdateModel
        {
            public bool UpdateAvailable { get; set; }
            public string ReleaseNotes { get; set; }
            public string Version { get; set; }
            public string Size { get; set; }
        }
        /// <summary>
        /// Deserialized from the GetUpdate response; of its members, only Files is read in this
        /// class.
        /// </summary>
        public class Update
        {
            public List<File> Files { get; set; }
            public string PrimaryExe { get; set; }
            public string Folder { get; set; }
            public string Size { get; set; }
            public string Version { get; set; }
            public string ReleaseNotes { get; set; }
            public int StatusCode { get; set; }
        }
        /// <summary>
        /// Divides by 1024 until the value is below 1024 or the last suffix is reached, truncating
        /// to two decimals at each step. For example, 1536 gives 1.5 and is shown as 1.50 KB; zero
        /// or negative input stays in bytes.
        /// </summary>
        public static string ToFuzzyByteString(long bytes)
        {
            double size = bytes; // Work with floats explicitely
            string[] suffixes = { "{0:0.00} bytes", "{0:0.00} KB", "{0:0.00} MB", "{0:0.00} GB", "{0:0.00} TB", "{0:0.00} PB", "{0:0.00} EB" };
            int order;
            for (order = 0; order < suffixes.Length && size >= 1024; order++)
                size = (Int64)(100 * size / 1024) / 100.0;
            return string.Format(suffixes[order], size);
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace LORLALIN.Updater
{
    /// <summary>
    /// The download dialog of GetUpdateForms*: downloads every file of Updater._Update into the
    /// temp folder (a file whose path leaves it is skipped, as in GetUpdateShell), shows which file
    /// of how many and its progress, and closes when all are done, or shows the error of a file that
    /// fails and closes without the files after it. The languages differ only in their texts.
    /// </summary>
    public class DownloadUpdate : Form
    {
        private readonly Queue<Updater.File> DownloadQueue = new Queue<Updater.File>();
        private readonly WebClient Downloader = new WebClient();
        private readonly Label lb_File = new Label { Dock = DockStyle.Top, Height = 30 };
        private readonly ProgressBar pb_File = new ProgressBar { Dock = DockStyle.Top };
        private readonly string FileText;

        protected DownloadUpdate(string title, string fileText)
        {
            Text = title;
            FileText = fileText;
            ClientSize = new System.Drawing.Size(400, 60);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            Controls.Add(pb_File);
            Controls.Add(lb_File);

            foreach (Updater.File file in Updater._Update.Files)
            {
                if (Updater.isLinux)
                    file.Path = file.Path.Replace("\\", "/");
                DownloadQueue.Enqueue(file);
            }

            Downloader.DownloadProgressChanged += (s, e) => pb_File.Value = e.ProgressPercentage;
            Downloader.DownloadFileCompleted += (s, e) => DownloadFileCompleted(e.Error);
            Shown += (s, e) => DownloadNextFileFromQueue();
        }

        private void DownloadNextFileFromQueue()
        {
            if (DownloadQueue.Count == 0)
            {
                Close();
                return;
            }

            Updater.File item = DownloadQueue.Dequeue();
            lb_File.Text = string.Format(FileText, Updater._Update.Files.Count - DownloadQueue.Count, Updater._Update.Files.Count);
            pb_File.Value = 0;

            string path = Updater.GetTargetPath(item.Path);
            if (path == null)
            {
                DownloadNextFileFromQueue();
                return;
            }
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                Downloader.DownloadFileAsync(new Uri(item.URL), path);
            }
            catch (Exception ex)
            {
                DownloadFileCompleted(ex);
            }
        }

        private void DownloadFileCompleted(Exception error)
        {
            if (error == null)
            {
                DownloadNextFileFromQueue();
                return;
            }
            MessageBox.Show(error.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            Close();
        }
    }

    public class DownloadUpdateEnglish : DownloadUpdate
    {
        public DownloadUpdateEnglish() : base("Downloading update", "Downloading file {0} of {1}") { }
    }

    public class DownloadUpdateDeutsch : DownloadUpdate
    {
        public DownloadUpdateDeutsch() : base("Update wird heruntergeladen", "Datei {0} von {1} wird heruntergeladen") { }
    }
}

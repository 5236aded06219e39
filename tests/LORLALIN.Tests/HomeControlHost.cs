using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Dapper;
using MySql.Data.MySqlClient;

namespace LORLALIN.Tests
{
    /// <summary>
    /// The built LORLALIN.HomeControl.exe in a folder of its own (with a space in its name), with a
    /// new database, its own gateway pty pair and web port, inside stubs/run-in-env.
    /// </summary>
    public sealed class HomeControlHost : IDisposable
    {
        public const string Server = "Server=127.0.0.1;Uid=homecontrol;Pwd=homecontrol;";
        public readonly string Folder = CopyBuild("LORLALIN.HomeControl", "Home Control");
        public readonly string Database = "homecontrol_" + Guid.NewGuid().ToString("N").Substring(0, 12);
        public readonly int Port = new Random().Next(20000, 30000);
        public readonly Dictionary<string, string> Settings = new Dictionary<string, string>();
        private readonly List<string> output = new List<string>();
        private readonly StringBuilder gatewayOutput = new StringBuilder();
        private Process program;
        private FileStream gateway;

        public HomeControlHost()
        {
            using (MySqlConnection con = new MySqlConnection(Server))
            {
                con.Execute($"CREATE DATABASE `{Database}`");
                con.Execute($"USE `{Database}`; " + File.ReadAllText(Path.Combine(Folder, "weather_station.sql")));
            }

            Settings["SQLDatabase"] = Database;
            Settings["SerialInterface"] = Path.Combine(Folder, "tty");
            Settings["ListeningPort"] = Port.ToString();
            Settings["LogFilePath"] = Folder + "/";
            Settings["EmailTo"] = Database + "@localhost";
            Settings["DoWorkCheckInterval"] = "200";
        }

        public static string NewFolder()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// A copy of a program's build output (same configuration as the tests) in a new folder,
        /// or in a folder of the given name in it.
        /// </summary>
        public static string CopyBuild(string project, string name = "")
        {
            string build = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent.Name;
            string source = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../..", project, "bin", build, "net48"));
            string folder = Path.Combine(NewFolder(), name);
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(folder + file.Substring(source.Length)));
                File.Copy(file, folder + file.Substring(source.Length));
            }
            return folder;
        }

        public MySqlConnection Connection => new MySqlConnection(Server + "Database=" + Database);
        public string Output { get { lock (output) return string.Join("\n", output); } }
        public string GatewayOutput { get { lock (gatewayOutput) return gatewayOutput.ToString(); } }
        public string LogFile => File.Exists(Path.Combine(Folder, "LORLALIN.HomeControl.log")) ? File.ReadAllText(Path.Combine(Folder, "LORLALIN.HomeControl.log")) : "";
        public int MailsReceived => Regex.Matches(File.ReadAllText(Environment.GetEnvironmentVariable("MAIL_LOG")), "To: " + Database + "@localhost").Count;

        /// <summary>
        /// Writes the settings into the program's config, makes the gateway and starts the program.
        /// </summary>
        public HomeControlHost Start(string arguments = "--debug")
        {
            string configFile = Path.Combine(Folder, "LORLALIN.HomeControl.exe.config");
            XDocument config = XDocument.Load(configFile);
            foreach (XElement setting in config.Root.Element("appSettings").Elements("add"))
                if (Settings.TryGetValue(setting.Attribute("key").Value, out string value))
                    setting.SetAttributeValue("value", value);
            config.Save(configFile);

            string gatewayEnd = Path.Combine(Folder, "gateway");
            Process.Start(new ProcessStartInfo("socat", $"\"pty,link={Folder}/tty,raw,echo=0\" \"pty,link={gatewayEnd},raw,echo=0\"") { UseShellExecute = false });
            WaitFor(() => File.Exists(gatewayEnd), "the gateway pty");
            gateway = new FileStream(gatewayEnd, FileMode.Open, FileAccess.ReadWrite);
            new Thread(() =>
            {
                byte[] buffer = new byte[256];
                int read;
                try
                {
                    while ((read = gateway.Read(buffer, 0, buffer.Length)) > 0)
                        lock (gatewayOutput) gatewayOutput.Append(Encoding.ASCII.GetString(buffer, 0, read));
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();

            program = new Process { StartInfo = new ProcessStartInfo("mono", $"\"{Path.Combine(Folder, "LORLALIN.HomeControl.exe")}\" {arguments}") { WorkingDirectory = Folder, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true } };
            program.OutputDataReceived += (s, e) => { if (e.Data != null) lock (output) output.Add(e.Data); };
            program.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (output) output.Add(e.Data); };
            program.Start();
            program.BeginOutputReadLine();
            program.BeginErrorReadLine();
            return this;
        }

        public HomeControlHost WaitForLoop()
        {
            WaitFor(() => Output.Contains("Gehe in Schleife"), "the main loop");
            return this;
        }

        /// <summary>
        /// Under Mono the program ends only when its blocked serial read returns, as it does with
        /// the real gateway's next line: blank lines, which the program skips, stand for those.
        /// Not HasExited: under Mono it also waits for the end of the output, which a child of the
        /// program (the update helper) keeps open.
        /// </summary>
        public void WaitForExit()
        {
            WaitFor(() =>
            {
                try
                {
                    gateway.Write(new byte[] { 13, 10 }, 0, 2);
                    gateway.Flush();
                }
                catch (IOException) { }
                return !Directory.Exists("/proc/" + program.Id);
            }, "the end of the program");
        }

        /// <summary>
        /// Writes one gateway line and waits until the program has read it.
        /// </summary>
        public void Send(string line)
        {
            int lines = Output.Split('\n').Count(x => x.Contains("Input von der Seriellen Console"));
            byte[] data = Encoding.ASCII.GetBytes(line + "\r\n");
            gateway.Write(data, 0, data.Length);
            gateway.Flush();
            WaitFor(() => Output.Split('\n').Count(x => x.Contains("Input von der Seriellen Console")) > lines, line);
            Thread.Sleep(300);
        }

        /// <summary>
        /// GET, or POST of the JSON when it is given; the status and the body.
        /// </summary>
        public (int Status, string Body) Http(string path, string json = null)
        {
            HttpWebRequest request = WebRequest.CreateHttp($"http://127.0.0.1:{Port}{path}");
            if (json != null)
            {
                request.Method = "POST";
                request.ContentType = "application/json";
                byte[] data = Encoding.UTF8.GetBytes(json);
                using (Stream stream = request.GetRequestStream())
                    stream.Write(data, 0, data.Length);
            }
            try
            {
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                    return ((int)response.StatusCode, new StreamReader(response.GetResponseStream()).ReadToEnd());
            }
            catch (WebException e) when (e.Response is HttpWebResponse response)
            {
                return ((int)response.StatusCode, new StreamReader(response.GetResponseStream()).ReadToEnd());
            }
        }

        public static void WaitFor(Func<bool> condition, string what, int seconds = 20)
        {
            for (DateTime end = DateTime.Now.AddSeconds(seconds); !condition(); Thread.Sleep(100))
                if (DateTime.Now > end)
                    throw new TimeoutException("Waited in vain for " + what);
        }

        public void Dispose()
        {
            // Also ends what the program started (the update helper and the restarted program).
            Process.Start("pkill", $"-f \"{Folder}\"").WaitForExit();
            using (MySqlConnection con = new MySqlConnection(Server))
                con.Execute($"DROP DATABASE `{Database}`");
        }
    }
}

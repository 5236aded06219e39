using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using LORLALIN.FileMover;

namespace LORLALIN.Tests
{
    /// <summary>
    /// The program's main window, made as Program.Main makes it, on a UI thread of its own; the
    /// forms' controls are found by their names. The user's folders (XDG_DATA_HOME and
    /// XDG_CONFIG_HOME) lie in a temp folder, and an xdg-open stand-in on PATH writes what it was
    /// given into Opened.
    /// </summary>
    public sealed class FileMoverWindow : IDisposable
    {
        public static readonly string Home = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        public static readonly string Opened = Path.Combine(Home, "opened.txt");
        public readonly Form Main;
        private readonly Thread ui;
        // Calls go through a control of the UI thread that Mono does not make anew, as it does the window.
        private Control invoker;

        static FileMoverWindow()
        {
            Directory.CreateDirectory(Path.Combine(Home, "bin"));
            File.WriteAllText(Path.Combine(Home, "bin", "xdg-open"), "#!/bin/sh\necho \"$@\" >> " + Opened + "\n");
            Process.Start("chmod", "+x " + Path.Combine(Home, "bin", "xdg-open")).WaitForExit();
            Environment.SetEnvironmentVariable("PATH", Path.Combine(Home, "bin") + ":" + Environment.GetEnvironmentVariable("PATH"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Home, "data"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Home, "config"));
        }

        /// <summary>
        /// A first start: no database, no log file, default settings.
        /// </summary>
        public static void Reset()
        {
            if (Directory.Exists(Path.Combine(Home, "data", "LORLALIN")))
                Directory.Delete(Path.Combine(Home, "data", "LORLALIN"), true);
            Directory.CreateDirectory(Path.Combine(Home, "data", "LORLALIN"));
            Settings.GetType().GetMethod("Reset").Invoke(Settings, null);
        }

        public static void Set(string setting, object value) => Settings.GetType().GetProperty(setting).SetValue(Settings, value);
        public static object Setting(string setting) => Settings.GetType().GetProperty(setting).GetValue(Settings);
        public static object Settings => typeof(frm_Main).Assembly.GetType("LORLALIN.FileMover.Properties.Settings").GetProperty("Default").GetValue(null);

        public FileMoverWindow()
        {
            Form main = null;
            bool shown = false;
            ui = new Thread(() =>
            {
                invoker = new Control();
                invoker.CreateControl();
                main = new frm_Main();
                main.Shown += (s, e) => shown = true;
                Application.Run(main);
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            HomeControlHost.WaitFor(() => shown, "the main window");
            Main = main;
        }

        public static T Get<T>(Form form, string name) => (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        public T Get<T>(string name) => Get<T>(Main, name);

        /// <summary>
        /// Runs on the UI thread and waits for it; Begin does not wait (for what opens a dialog).
        /// </summary>
        public T Do<T>(Func<T> action) => (T)invoker.Invoke(action);
        public void Do(Action action) => invoker.Invoke(action);
        public void Begin(Action action) => invoker.BeginInvoke(action);

        public Form WaitForForm(string typeName)
        {
            Form form = null;
            HomeControlHost.WaitFor(() => (form = Do(() => Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.GetType().Name == typeName && x.Visible))) != null, typeName);
            return form;
        }

        /// <summary>
        /// Answers the open message box and gives its text.
        /// </summary>
        public string Answer(DialogResult result)
        {
            Form box = WaitForForm("MessageBoxForm");
            string text = Do(() => box.Text + "\n" + box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(box));
            Do(() => box.Controls.OfType<Button>().First(x => x.Text.Replace("&", "") == result.ToString()).PerformClick());
            return text;
        }

        public bool Ended => !ui.IsAlive;
        public string Log => Do(() => Get<RichTextBox>("tb_Logoutput").Text);

        public void Dispose()
        {
            if (ui.IsAlive)
                Do(() => Get<ToolStripMenuItem>("exitToolStripMenuItem").PerformClick());
            ui.Join(10000);
        }
    }
}

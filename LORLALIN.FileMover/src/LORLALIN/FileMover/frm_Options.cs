/*
 * Shows the mail settings and the log path in a three-column table built in code, and fills the
 * controls from Settings.Default when the form loads. Save copies every control back, encrypts the
 * password, persists all settings with one Save call and closes the form. Cancel closes through
 * its DialogResult and writes nothing, because the settings are only changed in btn_Save_Click.
 */
using System;
using System.Windows.Forms;
using LORLALIN.Tools;

namespace LORLALIN.FileMover
{
    /// <summary>
    /// Edits the mail settings and the log path. The password is stored encrypted for the current
    /// user, which is how Globe.Mailserver reads it back.
    /// </summary>
    public class frm_Options : Form
    {
        private System.Windows.Forms.CheckBox cb_MailAktivate;
        private System.Windows.Forms.TextBox tb_MailServer;
        private System.Windows.Forms.NumericUpDown nud_MailPort;
        private System.Windows.Forms.CheckBox cb_MailSSL;
        private System.Windows.Forms.TextBox tb_MailUsername;
        private System.Windows.Forms.TextBox tb_MailPassword;
        private System.Windows.Forms.TextBox tb_MailFromAdress;
        private System.Windows.Forms.TextBox tb_MailToAdresses;
        private System.Windows.Forms.TextBox tb_LogPath;
        private System.Windows.Forms.Button btn_LogPath;
        private System.Windows.Forms.Button btn_Save;
        private System.Windows.Forms.Button btn_Cancel;
        private System.Windows.Forms.SaveFileDialog sfd_LogPath;
        private System.Windows.Forms.TableLayoutPanel layout;

        public frm_Options()
        {
            InitializeComponent();
        }

        private void frm_Options_Load(object sender, EventArgs e)
        {
            this.cb_MailAktivate.Checked = Properties.Settings.Default.MailAktivate;
            this.tb_MailServer.Text = Properties.Settings.Default.MailServer;
            // NumericUpDown throws if the stored port lies outside its 0 to 65535 range, so a bad
            // saved value stops the form from loading.
            this.nud_MailPort.Value = Properties.Settings.Default.MailPort;
            this.cb_MailSSL.Checked = Properties.Settings.Default.MailSSL;
            this.tb_MailUsername.Text = Properties.Settings.Default.MailUsername;
            // Save encrypts whatever text this box holds, so the box must receive the plain
            // password here; showing the stored encrypted text would encrypt it twice on an
            // unchanged save.
            this.tb_MailPassword.Text = Globe.Mailserver.Password;
            this.tb_MailFromAdress.Text = Properties.Settings.Default.MailFromAdress;
            this.tb_MailToAdresses.Text = Properties.Settings.Default.MailToAdresses;
            this.tb_LogPath.Text = Properties.Settings.Default.LogPath;
        }

        private void btn_Save_Click(object sender, EventArgs e)
        {
            Properties.Settings.Default.MailAktivate = this.cb_MailAktivate.Checked;
            Properties.Settings.Default.MailServer = this.tb_MailServer.Text;
            // The spinner keeps whole numbers up to 65535, so the cast to int loses nothing.
            Properties.Settings.Default.MailPort = (int)this.nud_MailPort.Value;
            Properties.Settings.Default.MailSSL = this.cb_MailSSL.Checked;
            Properties.Settings.Default.MailUsername = this.tb_MailUsername.Text;
            Properties.Settings.Default.MailPassword = Security.CurrentUserEncrypt(this.tb_MailPassword.Text);
            Properties.Settings.Default.MailFromAdress = this.tb_MailFromAdress.Text;
            Properties.Settings.Default.MailToAdresses = this.tb_MailToAdresses.Text;
            Properties.Settings.Default.LogPath = this.tb_LogPath.Text;
            Properties.Settings.Default.Save();
            this.Close();
        }

        private void btn_LogPath_Click(object sender, EventArgs e)
        {
            // OverwritePrompt is off, so an existing log file can be picked without a warning;
            // only the chosen path is kept, and no file is created here.
            if (this.sfd_LogPath.ShowDialog(this) == DialogResult.OK)
            {
                this.tb_LogPath.Text = this.sfd_LogPath.FileName;
            }
        }

        /// <summary>
        /// Each call adds exactly three controls, one full row of the three-column table; without
        /// the empty filler label, the next row's caption would land in the wrong column.
        /// </summary>
        private void AddRow(string label, Control control, Control extra = null)
        {
            this.layout.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
            this.layout.Controls.Add(control);
            this.layout.Controls.Add(extra ?? new Label { AutoSize = true });
        }

        void InitializeComponent()
        {
            this.layout = new System.Windows.Forms.TableLayoutPanel { ColumnCount = 3, AutoSize = true, Dock = DockStyle.Fill, Padding = new Padding(8) };
            this.cb_MailAktivate = new System.Windows.Forms.CheckBox { Text = "Activate mail", AutoSize = true };
            this.tb_MailServer = new System.Windows.Forms.TextBox { Width = 220 };
            this.nud_MailPort = new System.Windows.Forms.NumericUpDown { Maximum = 65535, Width = 80 };
            this.cb_MailSSL = new System.Windows.Forms.CheckBox { Text = "SSL", AutoSize = true };
            this.tb_MailUsername = new System.Windows.Forms.TextBox { Width = 220 };
            this.tb_MailPassword = new System.Windows.Forms.TextBox { Width = 220, UseSystemPasswordChar = true };
            this.tb_MailFromAdress = new System.Windows.Forms.TextBox { Width = 220 };
            this.tb_MailToAdresses = new System.Windows.Forms.TextBox { Width = 220 };
            this.tb_LogPath = new System.Windows.Forms.TextBox { Width = 220 };
            this.btn_LogPath = new System.Windows.Forms.Button { Text = "Search", AutoSize = true };
            this.btn_Save = new System.Windows.Forms.Button { Text = "Save", AutoSize = true };
            this.btn_Cancel = new System.Windows.Forms.Button { Text = "Cancel", AutoSize = true, DialogResult = DialogResult.Cancel };
            this.sfd_LogPath = new System.Windows.Forms.SaveFileDialog { OverwritePrompt = false, Filter = "Log file|*.txt;*.log|All files|*.*" };

            this.AddRow("", this.cb_MailAktivate);
            this.AddRow("Mail server:", this.tb_MailServer);
            this.AddRow("Port:", this.nud_MailPort, this.cb_MailSSL);
            this.AddRow("User name:", this.tb_MailUsername);
            this.AddRow("Password:", this.tb_MailPassword);
            this.AddRow("From:", this.tb_MailFromAdress);
            this.AddRow("To (a,b):", this.tb_MailToAdresses);
            this.AddRow("Log file:", this.tb_LogPath, this.btn_LogPath);
            this.AddRow("", this.btn_Save, this.btn_Cancel);

            this.btn_LogPath.Click += new System.EventHandler(this.btn_LogPath_Click);
            this.btn_Save.Click += new System.EventHandler(this.btn_Save_Click);

            this.AcceptButton = this.btn_Save;
            this.CancelButton = this.btn_Cancel;
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.layout);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Options";
            this.Load += new System.EventHandler(this.frm_Options_Load);
        }
    }
}

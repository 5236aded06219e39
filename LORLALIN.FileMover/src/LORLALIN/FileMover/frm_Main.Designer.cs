namespace LORLALIN.FileMover
{
    partial class frm_Main
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frm_Main));
            this.tb_Logoutput = new System.Windows.Forms.RichTextBox();
            this.t_MainTimer = new System.Windows.Forms.Timer(this.components);
            this.btn_OpenLog = new System.Windows.Forms.Button();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.optionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ManageProfileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.checkForUpdateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cb_AutomaticRun = new System.Windows.Forms.CheckBox();
            this.btn_RunNow = new System.Windows.Forms.Button();
            this.cb_TestMode = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.lb_Version = new System.Windows.Forms.Label();
            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.showToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.checkForUpdatesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.lb_CheckUpdate = new System.Windows.Forms.Label();
            this.menuStrip1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.contextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // tb_Logoutput
            // 
            this.tb_Logoutput.AcceptsTab = true;
            this.tb_Logoutput.BackColor = System.Drawing.Color.White;
            this.tb_Logoutput.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tb_Logoutput.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tb_Logoutput.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tb_Logoutput.Location = new System.Drawing.Point(3, 16);
            this.tb_Logoutput.Name = "tb_Logoutput";
            this.tb_Logoutput.ReadOnly = true;
            this.tb_Logoutput.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
            this.tb_Logoutput.Size = new System.Drawing.Size(417, 240);
            this.tb_Logoutput.TabIndex = 0;
            this.tb_Logoutput.Text = "";
            this.tb_Logoutput.WordWrap = false;
            // 
            // t_MainTimer
            // 
            this.t_MainTimer.Tick += new System.EventHandler(this.t_MainTimer_Tick);
            // 
            // btn_OpenLog
            // 
            this.btn_OpenLog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_OpenLog.Location = new System.Drawing.Point(360, 31);
            this.btn_OpenLog.Name = "btn_OpenLog";
            this.btn_OpenLog.Size = new System.Drawing.Size(75, 23);
            this.btn_OpenLog.TabIndex = 2;
            this.btn_OpenLog.Text = "Open log";
            this.btn_OpenLog.UseVisualStyleBackColor = true;
            this.btn_OpenLog.Click += new System.EventHandler(this.btn_OpenLog_Click);
            // 
            // menuStrip1
            // 
            this.menuStrip1.BackColor = System.Drawing.Color.White;
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.optionsToolStripMenuItem,
            this.ManageProfileToolStripMenuItem,
            this.checkForUpdateToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Padding = new System.Windows.Forms.Padding(5, 2, 0, 2);
            this.menuStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.menuStrip1.Size = new System.Drawing.Size(447, 24);
            this.menuStrip1.TabIndex = 4;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // optionsToolStripMenuItem
            // 
            this.optionsToolStripMenuItem.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.optionsToolStripMenuItem.Name = "optionsToolStripMenuItem";
            this.optionsToolStripMenuItem.Size = new System.Drawing.Size(55, 20);
            this.optionsToolStripMenuItem.Text = "Options";
            this.optionsToolStripMenuItem.Click += new System.EventHandler(this.optionsToolStripMenuItem_Click);
            // 
            // ManageProfileToolStripMenuItem
            // 
            this.ManageProfileToolStripMenuItem.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ManageProfileToolStripMenuItem.Name = "ManageProfileToolStripMenuItem";
            this.ManageProfileToolStripMenuItem.Size = new System.Drawing.Size(94, 20);
            this.ManageProfileToolStripMenuItem.Text = "Manage profiles";
            this.ManageProfileToolStripMenuItem.Click += new System.EventHandler(this.ManageProfileToolStripMenuItem_Click);
            // 
            // checkForUpdateToolStripMenuItem
            // 
            this.checkForUpdateToolStripMenuItem.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.checkForUpdateToolStripMenuItem.Name = "checkForUpdateToolStripMenuItem";
            this.checkForUpdateToolStripMenuItem.Size = new System.Drawing.Size(101, 20);
            this.checkForUpdateToolStripMenuItem.Text = "Check for update";
            this.checkForUpdateToolStripMenuItem.Click += new System.EventHandler(this.checkForUpdatesToolStripMenuItem_Click);
            // 
            // cb_AutomaticRun
            // 
            this.cb_AutomaticRun.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cb_AutomaticRun.AutoSize = true;
            this.cb_AutomaticRun.Location = new System.Drawing.Point(93, 35);
            this.cb_AutomaticRun.Name = "cb_AutomaticRun";
            this.cb_AutomaticRun.Size = new System.Drawing.Size(126, 17);
            this.cb_AutomaticRun.TabIndex = 5;
            this.cb_AutomaticRun.Text = "Enable automatic run";
            this.cb_AutomaticRun.UseVisualStyleBackColor = true;
            this.cb_AutomaticRun.CheckedChanged += new System.EventHandler(this.cb_AutomaticRun_CheckedChanged);
            // 
            // btn_RunNow
            // 
            this.btn_RunNow.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btn_RunNow.Location = new System.Drawing.Point(12, 31);
            this.btn_RunNow.Name = "btn_RunNow";
            this.btn_RunNow.Size = new System.Drawing.Size(75, 23);
            this.btn_RunNow.TabIndex = 6;
            this.btn_RunNow.Text = "Run now";
            this.btn_RunNow.UseVisualStyleBackColor = true;
            this.btn_RunNow.Click += new System.EventHandler(this.btn_RunNow_Click);
            // 
            // cb_TestMode
            // 
            this.cb_TestMode.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cb_TestMode.AutoSize = true;
            this.cb_TestMode.Location = new System.Drawing.Point(254, 35);
            this.cb_TestMode.Name = "cb_TestMode";
            this.cb_TestMode.Size = new System.Drawing.Size(108, 17);
            this.cb_TestMode.TabIndex = 7;
            this.cb_TestMode.Text = "Enable test mode";
            this.cb_TestMode.UseVisualStyleBackColor = true;
            this.cb_TestMode.CheckedChanged += new System.EventHandler(this.cb_TestMode_CheckedChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.tb_Logoutput);
            this.groupBox1.ForeColor = System.Drawing.Color.DimGray;
            this.groupBox1.Location = new System.Drawing.Point(12, 59);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(423, 259);
            this.groupBox1.TabIndex = 8;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Log output (20 Lines)";
            // 
            // lb_Version
            // 
            this.lb_Version.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lb_Version.AutoSize = true;
            this.lb_Version.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lb_Version.Location = new System.Drawing.Point(364, 5);
            this.lb_Version.Name = "lb_Version";
            this.lb_Version.Size = new System.Drawing.Size(71, 12);
            this.lb_Version.TabIndex = 9;
            this.lb_Version.Text = "Version: 0.0.0.1";
            // 
            // notifyIcon
            // 
            this.notifyIcon.ContextMenuStrip = this.contextMenu;
            this.notifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon.Icon")));
            this.notifyIcon.Text = "LORLALIN.FileMover";
            this.notifyIcon.Visible = true;
            this.notifyIcon.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon_MouseDoubleClick);
            // 
            // contextMenu
            // 
            this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.showToolStripMenuItem,
            this.exitToolStripMenuItem});
            this.contextMenu.Name = "contextMenu";
            this.contextMenu.Size = new System.Drawing.Size(104, 48);
            // 
            // showToolStripMenuItem
            // 
            this.showToolStripMenuItem.Image = global::LORLALIN.FileMover.Properties.Resources.show;
            this.showToolStripMenuItem.Name = "showToolStripMenuItem";
            this.showToolStripMenuItem.Size = new System.Drawing.Size(103, 22);
            this.showToolStripMenuItem.Text = "Show";
            this.showToolStripMenuItem.Click += new System.EventHandler(this.cm_Show_Click);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Image = global::LORLALIN.FileMover.Properties.Resources.close;
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(103, 22);
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.cm_Exit_Click);
            // 
            // checkForUpdatesToolStripMenuItem
            // 
            this.checkForUpdatesToolStripMenuItem.Name = "checkForUpdatesToolStripMenuItem";
            this.checkForUpdatesToolStripMenuItem.Size = new System.Drawing.Size(32, 19);
            this.checkForUpdatesToolStripMenuItem.Text = "Check for updates";
            this.checkForUpdatesToolStripMenuItem.Click += new System.EventHandler(this.checkForUpdatesToolStripMenuItem_Click);
            // 
            // lb_CheckUpdate
            // 
            this.lb_CheckUpdate.AutoSize = true;
            this.lb_CheckUpdate.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lb_CheckUpdate.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lb_CheckUpdate.ForeColor = System.Drawing.Color.Red;
            this.lb_CheckUpdate.Location = new System.Drawing.Point(161, 48);
            this.lb_CheckUpdate.Name = "lb_CheckUpdate";
            this.lb_CheckUpdate.Size = new System.Drawing.Size(134, 15);
            this.lb_CheckUpdate.TabIndex = 10;
            this.lb_CheckUpdate.Text = "[Updates available!]";
            this.lb_CheckUpdate.Visible = false;
            this.lb_CheckUpdate.Click += new System.EventHandler(this.lb_CheckUpdate_Click);
            // 
            // frm_Main
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(447, 330);
            this.Controls.Add(this.btn_OpenLog);
            this.Controls.Add(this.cb_TestMode);
            this.Controls.Add(this.lb_CheckUpdate);
            this.Controls.Add(this.lb_Version);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btn_RunNow);
            this.Controls.Add(this.cb_AutomaticRun);
            this.Controls.Add(this.menuStrip1);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ForeColor = System.Drawing.Color.DimGray;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.MaximumSize = new System.Drawing.Size(463, 369);
            this.MinimumSize = new System.Drawing.Size(463, 369);
            this.Name = "frm_Main";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "LORLALIN.FileMover";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frm_Main_FormClosing);
            this.Resize += new System.EventHandler(this.frm_Main_Resize);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.contextMenu.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.RichTextBox tb_Logoutput;
        private System.Windows.Forms.Button btn_OpenLog;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem ManageProfileToolStripMenuItem;
        private System.Windows.Forms.Timer t_MainTimer;
        private System.Windows.Forms.CheckBox cb_AutomaticRun;
        private System.Windows.Forms.Button btn_RunNow;
        private System.Windows.Forms.CheckBox cb_TestMode;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ToolStripMenuItem optionsToolStripMenuItem;
        private System.Windows.Forms.Label lb_Version;
        private System.Windows.Forms.NotifyIcon notifyIcon;
        private System.Windows.Forms.ContextMenuStrip contextMenu;
        private System.Windows.Forms.ToolStripMenuItem showToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem checkForUpdateToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem checkForUpdatesToolStripMenuItem;
        private System.Windows.Forms.Label lb_CheckUpdate;
    }
}

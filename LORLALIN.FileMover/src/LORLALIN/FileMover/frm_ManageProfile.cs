/*
 * Shows the stored profiles in a Windows Forms dialog, fills the fields from the selected one, and
 * lets the user create, copy, edit and delete profiles in an SQLite PROFILES table through Dapper.
 * The form has a browse mode, with the list enabled and the fields locked, and an edit mode, set
 * through SetInputs. The two top buttons hold that mode in their Text: "New"/"Save" and
 * "Edit"/"Delete". The field id holds the key of the profile being shown, and both SaveProfile and
 * DeleteProfile use it. After each save or delete, LoadProfiles reloads Globe.Profiles and rebinds
 * the list, which selects a profile again and refills the fields.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using LORLALIN.Tools;
using System.Linq;
using System.Data.SQLite;
using Dapper;

namespace LORLALIN.FileMover
{
    public class frm_ManageProfile : Form
    {
        private int? id = null;
        private IContainer components;
        private System.Windows.Forms.TextBox tb_RegEx;
        private System.Windows.Forms.TextBox tb_SearchFolder;
        private System.Windows.Forms.TextBox tb_DestFolder;
        private System.Windows.Forms.TextBox tb_FileFilter;
        private System.Windows.Forms.ComboBox cB_Profiles;
        private System.Windows.Forms.Button btn_AddNewProfile;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label lb;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.ComboBox cB_SearchSystem;
        private System.Windows.Forms.CheckBox cb_CreateFolder;
        private System.Windows.Forms.TextBox tb_TriggerTimer;
        private System.Windows.Forms.Button btn_SearchFolder;
        private System.Windows.Forms.Button btn_DestFolder;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button btn_Edit;
        private System.Windows.Forms.TextBox tb_Prefix;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox tb_ProfileName;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.FolderBrowserDialog ofd_SearchFolder;
        private System.Windows.Forms.FolderBrowserDialog ofd_DestFolder;
        private System.Windows.Forms.CheckBox cb_MailError;
        private System.Windows.Forms.CheckBox cb_MailAktion;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Button btn_Copy;

        public frm_ManageProfile()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Inputs are locked and the search modules bound before the list is bound, because
        /// binding the list selects the first profile and fills the fields from it.
        /// </summary>
        private void frm_ManageProfile_Load(object sender, EventArgs e)
        {
            SetInputs(false);
            this.cB_SearchSystem.DataSource = Enum.GetValues(typeof(SearchSystem));
            LoadProfiles();
        }

        /// <summary>
        /// Marks every typed key as handled, so the search module text can only change by picking
        /// from the enum list. SaveProfile stores that text as it stands.
        /// </summary>
        private void cB_SearchSystem_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// True is edit mode, false is browse mode. The profile list is disabled while editing, so
        /// a change of selection cannot overwrite the fields and id mid-edit. The New, Edit and
        /// Copy buttons are not toggled here.
        /// </summary>
        private void SetInputs(bool state)
        {
            this.cB_Profiles.Enabled = !state;
            this.tb_ProfileName.Enabled = state;
            this.cB_SearchSystem.Enabled = state;
            this.cb_MailAktion.Enabled = state;
            this.cb_MailError.Enabled = state;
            this.cb_CreateFolder.Enabled = state;

            this.tb_RegEx.Enabled = state;
            this.tb_SearchFolder.Enabled = state;
            this.btn_SearchFolder.Enabled = state;
            this.tb_DestFolder.Enabled = state;
            this.btn_DestFolder.Enabled = state;
            this.tb_FileFilter.Enabled = state;
            this.tb_TriggerTimer.Enabled = state;
            this.tb_Prefix.Enabled = state;
        }

        /// <summary>
        /// Sets the defaults for a new profile: filter "*.*", interval 30 and prefix "Season ". The
        /// search module and both mail checkboxes are left as the previously shown profile had
        /// them.
        /// </summary>
        private void CleanInputs()
        {
            this.tb_ProfileName.Text = String.Empty;
            this.cb_CreateFolder.Checked = false;
            this.tb_RegEx.Text = String.Empty;
            this.tb_SearchFolder.Text = String.Empty;
            this.tb_DestFolder.Text = String.Empty;
            this.tb_FileFilter.Text = "*.*";
            this.tb_TriggerTimer.Text = "30";
            this.tb_Prefix.Text = "Season ";
        }

        /// <summary>
        /// Writes one row from the current field values under the key in id. CreateFolder is stored
        /// as 0 or 1, while the mail flags are passed as bool. SearchSystem is stored as the enum
        /// name shown in the combo box. Convert.ToInt32 throws on text like "abc", so callers check
        /// the interval with int.TryParse first; "30" is stored as 30.
        /// </summary>
        void SaveProfile()
        {
            using (var c = new SQLiteConnection(Globe.ConnetionsString))
            {
                c.Execute(
                    @"REPLACE INTO PROFILES (
                                                      Id,
                                                      NAME,
                                                      SearchSystem,
                                                      CreateFolder,
                                                      RegEx,
                                                      SearchFolder,
                                                      DestinationFolder,
                                                      FolderPrefix,
                                                      FileFilter,
                                                      TriggerTimer,
                                                      SendMailOnAktion,
                                                      SendMailOnError
                                                    ) 
                                                    VALUES
                                                      (@Id,
                                                      @Name,
                                                      @SearchSystem,
                                                      @CreateFolder,
                                                      @RegEx,
                                                      @SearchFolder,
                                                      @DestinationFolder,
                                                      @FolderPrefix,
                                                      @FileFilter,
                                                      @TriggerTimer,
                                                      @SendMailOnAktion,
                                                      @SendMailOnError )",
                    new
                    {
                        Id = id,
                        Name = this.tb_ProfileName.Text,
                        SearchSystem = this.cB_SearchSystem.Text,
                        CreateFolder = Convert.ToInt32(this.cb_CreateFolder.Checked),
                        RegEx = this.tb_RegEx.Text,
                        SearchFolder = this.tb_SearchFolder.Text,
                        DestinationFolder = this.tb_DestFolder.Text,
                        FolderPrefix = this.tb_Prefix.Text,
                        FileFilter = this.tb_FileFilter.Text,
                        TriggerTimer = Convert.ToInt32(this.tb_TriggerTimer.Text),
                        SendMailOnAktion = cb_MailAktion.Checked,
                        SendMailOnError = cb_MailError.Checked
                    }
                );
            }
        }

        /// <summary>
        /// Removes the row whose id equals the current key. When id is null the SQL comparison with
        /// NULL matches no row, so nothing is deleted.
        /// </summary>
        void DeleteProfile()
        {
            using (var c = new SQLiteConnection(Globe.ConnetionsString))
            {
                c.Execute(
                    @"Delete from Profiles WHERE id = @id",
                    new
                    {
                        id = id
                    }
                );
            }
        }

        /// <summary>
        /// Copies the selected profile into the fields and id. The null check covers an empty or
        /// unbound list. Setting cB_SearchSystem.Text selects the enum entry with that name.
        /// </summary>
        void cB_Profiles_SelectedIndexChanged(object sender, EventArgs e)
        {
            Profile profile = (this.cB_Profiles.SelectedItem as Profile);
            if (profile == null)
                return;

            this.id = profile.Id;
            this.tb_ProfileName.Text = profile.Name;
            this.cB_SearchSystem.Text = profile.SearchSystem.ToString();
            this.cb_CreateFolder.Checked = profile.CreateFolder;
            this.cb_MailAktion.Checked = profile.SendMailOnAktion;
            this.cb_MailError.Checked = profile.SendMailOnError;
            this.tb_RegEx.Text = profile.RegEx;
            this.tb_SearchFolder.Text = profile.SearchFolder;
            this.tb_DestFolder.Text = profile.DestinationFolder;
            this.tb_FileFilter.Text = profile.FileFilter;
            this.tb_TriggerTimer.Text = profile.TriggerTimer.ToString();
            this.tb_Prefix.Text = profile.FolderPrefix;
        }

        /// <summary>
        /// The first click (Text "New") enters edit mode with id null and default values. Any other
        /// Text, "Save", set here or by Edit or Copy, validates and saves. The interval is checked
        /// before the pattern. int.TryParse also accepts values such as "-5".
        /// </summary>
        void btn_AddNewProfile_Click(object sender, EventArgs e)
        {
            switch (this.btn_AddNewProfile.Text)
            {
                case "New":
                    this.btn_AddNewProfile.Text = "Save";
                    this.id = null;
                    CleanInputs();
                    SetInputs(true);
                    break;
                default:
                    // On an invalid interval or pattern nothing is saved and the form stays in edit
                    // mode.
                    if (!int.TryParse(tb_TriggerTimer.Text, out _))
                    {
                        MessageBox.Show("Interval not valid!", "Interval error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                    else if (Strings.IsValidRegex(tb_RegEx.Text))
                    {
                        SaveProfile();

                        // Rebinding the list makes it select an item and refill the fields and id
                        // from that profile, which need not be the one just saved.
                        this.LoadProfiles();
                        this.btn_AddNewProfile.Text = "New";
                        this.btn_Edit.Text = "Edit";
                        this.SetInputs(false);
                    }
                    else
                    {
                        MessageBox.Show("RegEx not valid!", "RegEx error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                    break;
            }
        }

        /// <summary>
        /// Keeps the field values of the shown profile but clears id, so the next save writes them
        /// as a separate row under the name the user enters. btn_Edit keeps its "Edit" text, so it
        /// can still switch into edit mode instead of deleting.
        /// </summary>
        void btn_Copy_Click(object sender, EventArgs e)
        {
            this.id = null;
            this.btn_AddNewProfile.Text = "Save";
            SetInputs(true);

            this.tb_ProfileName.Text = "<Enter new profile name here>";
        }

        /// <summary>
        /// "Edit" enters edit mode on the current id and turns this button into "Delete". A second
        /// click asks for confirmation and deletes the profile with that id. Answering No leaves
        /// the form in edit mode.
        /// </summary>
        void btn_Edit_Click(object sender, EventArgs e)
        {
            switch (btn_Edit.Text)
            {
                case "Edit":
                    btn_Edit.Text = "Delete";
                    btn_AddNewProfile.Text = "Save";
                    SetInputs(true);
                    break;
                default:
                    if (MessageBox.Show("Do you really want to delete the profile?!", "Delete!",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        DeleteProfile();

                        this.LoadProfiles();
                        this.btn_Edit.Text = "Edit";
                        this.btn_AddNewProfile.Text = "New";
                        this.SetInputs(false);
                    }
                    break;
            }
        }

        private void btn_SearchFolder_Click(object sender, EventArgs e)
        {
            // On cancel the text box keeps its previous path.
            if (this.ofd_SearchFolder.ShowDialog(this) == DialogResult.OK)
            {
                tb_SearchFolder.Text = this.ofd_SearchFolder.SelectedPath;
            }
        }

        private void btn_DestFolder_Click(object sender, EventArgs e)
        {
            if (this.ofd_DestFolder.ShowDialog(this) == DialogResult.OK)
            {
                tb_DestFolder.Text = this.ofd_DestFolder.SelectedPath;
            }
        }

        /// <summary>
        /// Reloads Globe.Profiles and binds them sorted by Name; DisplayMember shows each Name.
        /// With no profiles, Edit is disabled because there is nothing to edit or delete.
        /// </summary>
        void LoadProfiles()
        {
            Globe.LoadProfiles(false);

            if (Globe.Profiles.Count > 0)
            {
                this.btn_Edit.Enabled = true;
                // ToList gives the combo box an IList, which its DataSource needs.
                this.cB_Profiles.DataSource =
                    Globe.Profiles.OrderBy(x => x.Name).ToList();
            }
            else
            {
                // DataSource must be cleared before Items.Clear, since a bound ComboBox does not
                // allow its Items to be changed.
                this.cB_Profiles.DataSource = null;
                this.cB_Profiles.Items.Clear();
                this.cB_Profiles.Text = "No profiles found...";
                this.btn_Edit.Enabled = false;
            }
        }

        /// <summary>
        /// Disposes the designer container together with the controls through the base call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and places the controls and wires the list selection, button clicks, the module
        /// KeyPress handler and Load. Equal MinimumSize and MaximumSize keep the dialog at a fixed
        /// size.
        /// </summary>
        void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(frm_ManageProfile));
            this.tb_RegEx = new System.Windows.Forms.TextBox();
            this.tb_SearchFolder = new System.Windows.Forms.TextBox();
            this.tb_DestFolder = new System.Windows.Forms.TextBox();
            this.tb_FileFilter = new System.Windows.Forms.TextBox();
            this.cB_Profiles = new System.Windows.Forms.ComboBox();
            this.btn_AddNewProfile = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.lb = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.cB_SearchSystem = new System.Windows.Forms.ComboBox();
            this.cb_CreateFolder = new System.Windows.Forms.CheckBox();
            this.tb_TriggerTimer = new System.Windows.Forms.TextBox();
            this.btn_SearchFolder = new System.Windows.Forms.Button();
            this.btn_DestFolder = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.btn_Edit = new System.Windows.Forms.Button();
            this.tb_Prefix = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.tb_ProfileName = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.ofd_SearchFolder = new System.Windows.Forms.FolderBrowserDialog();
            this.ofd_DestFolder = new System.Windows.Forms.FolderBrowserDialog();
            this.cb_MailError = new System.Windows.Forms.CheckBox();
            this.cb_MailAktion = new System.Windows.Forms.CheckBox();
            this.label9 = new System.Windows.Forms.Label();
            this.btn_Copy = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // tb_RegEx
            // 
            this.tb_RegEx.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tb_RegEx.Location = new System.Drawing.Point(93, 111);
            this.tb_RegEx.Name = "tb_RegEx";
            this.tb_RegEx.Size = new System.Drawing.Size(276, 20);
            this.tb_RegEx.TabIndex = 1;
            // 
            // tb_SearchFolder
            // 
            this.tb_SearchFolder.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tb_SearchFolder.Location = new System.Drawing.Point(93, 140);
            this.tb_SearchFolder.Name = "tb_SearchFolder";
            this.tb_SearchFolder.Size = new System.Drawing.Size(202, 20);
            this.tb_SearchFolder.TabIndex = 2;
            // 
            // tb_DestFolder
            // 
            this.tb_DestFolder.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tb_DestFolder.Location = new System.Drawing.Point(93, 168);
            this.tb_DestFolder.Name = "tb_DestFolder";
            this.tb_DestFolder.Size = new System.Drawing.Size(202, 20);
            this.tb_DestFolder.TabIndex = 3;
            // 
            // tb_FileFilter
            // 
            this.tb_FileFilter.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tb_FileFilter.Location = new System.Drawing.Point(93, 194);
            this.tb_FileFilter.Name = "tb_FileFilter";
            this.tb_FileFilter.Size = new System.Drawing.Size(39, 20);
            this.tb_FileFilter.TabIndex = 4;
            this.tb_FileFilter.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // cB_Profiles
            // 
            this.cB_Profiles.DisplayMember = "Name";
            this.cB_Profiles.FormattingEnabled = true;
            this.cB_Profiles.Location = new System.Drawing.Point(93, 13);
            this.cB_Profiles.Name = "cB_Profiles";
            this.cB_Profiles.Size = new System.Drawing.Size(166, 21);
            this.cB_Profiles.TabIndex = 5;
            this.cB_Profiles.SelectedIndexChanged += new System.EventHandler(this.cB_Profiles_SelectedIndexChanged);
            // 
            // btn_AddNewProfile
            // 
            this.btn_AddNewProfile.Location = new System.Drawing.Point(265, 10);
            this.btn_AddNewProfile.Name = "btn_AddNewProfile";
            this.btn_AddNewProfile.Size = new System.Drawing.Size(45, 25);
            this.btn_AddNewProfile.TabIndex = 6;
            this.btn_AddNewProfile.Text = "New";
            this.btn_AddNewProfile.UseVisualStyleBackColor = true;
            this.btn_AddNewProfile.Click += new System.EventHandler(this.btn_AddNewProfile_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(39, 13);
            this.label1.TabIndex = 8;
            this.label1.Text = "Profile:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 114);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(42, 13);
            this.label3.TabIndex = 10;
            this.label3.Text = "RegEx:";
            // 
            // lb
            // 
            this.lb.AutoSize = true;
            this.lb.Location = new System.Drawing.Point(136, 197);
            this.lb.Name = "lb";
            this.lb.Size = new System.Drawing.Size(45, 13);
            this.lb.TabIndex = 11;
            this.lb.Text = "Interval:";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(12, 143);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(73, 13);
            this.label5.TabIndex = 12;
            this.label5.Text = "Search folder:";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(12, 171);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(64, 13);
            this.label6.TabIndex = 13;
            this.label6.Text = "Dest. folder:";
            // 
            // cB_SearchSystem
            // 
            this.cB_SearchSystem.BackColor = System.Drawing.Color.White;
            this.cB_SearchSystem.FormattingEnabled = true;
            this.cB_SearchSystem.Location = new System.Drawing.Point(93, 84);
            this.cB_SearchSystem.Name = "cB_SearchSystem";
            this.cB_SearchSystem.Size = new System.Drawing.Size(276, 21);
            this.cB_SearchSystem.TabIndex = 14;
            this.cB_SearchSystem.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cB_SearchSystem_KeyPress);
            // 
            // cb_CreateFolder
            // 
            this.cb_CreateFolder.AutoSize = true;
            this.cb_CreateFolder.Location = new System.Drawing.Point(286, 229);
            this.cb_CreateFolder.Name = "cb_CreateFolder";
            this.cb_CreateFolder.Size = new System.Drawing.Size(86, 17);
            this.cb_CreateFolder.TabIndex = 15;
            this.cb_CreateFolder.Text = "Create folder";
            this.cb_CreateFolder.UseVisualStyleBackColor = true;
            // 
            // tb_TriggerTimer
            // 
            this.tb_TriggerTimer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tb_TriggerTimer.Location = new System.Drawing.Point(187, 194);
            this.tb_TriggerTimer.Name = "tb_TriggerTimer";
            this.tb_TriggerTimer.Size = new System.Drawing.Size(51, 20);
            this.tb_TriggerTimer.TabIndex = 16;
            this.tb_TriggerTimer.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // btn_SearchFolder
            // 
            this.btn_SearchFolder.Location = new System.Drawing.Point(301, 137);
            this.btn_SearchFolder.Name = "btn_SearchFolder";
            this.btn_SearchFolder.Size = new System.Drawing.Size(68, 25);
            this.btn_SearchFolder.TabIndex = 17;
            this.btn_SearchFolder.Text = "Search";
            this.btn_SearchFolder.UseVisualStyleBackColor = true;
            this.btn_SearchFolder.Click += new System.EventHandler(this.btn_SearchFolder_Click);
            // 
            // btn_DestFolder
            // 
            this.btn_DestFolder.Location = new System.Drawing.Point(301, 165);
            this.btn_DestFolder.Name = "btn_DestFolder";
            this.btn_DestFolder.Size = new System.Drawing.Size(68, 25);
            this.btn_DestFolder.TabIndex = 18;
            this.btn_DestFolder.Text = "Search";
            this.btn_DestFolder.UseVisualStyleBackColor = true;
            this.btn_DestFolder.Click += new System.EventHandler(this.btn_DestFolder_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(12, 197);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(48, 13);
            this.label4.TabIndex = 19;
            this.label4.Text = "File filter:";
            // 
            // btn_Edit
            // 
            this.btn_Edit.Location = new System.Drawing.Point(316, 10);
            this.btn_Edit.Name = "btn_Edit";
            this.btn_Edit.Size = new System.Drawing.Size(68, 25);
            this.btn_Edit.TabIndex = 20;
            this.btn_Edit.Text = "Edit";
            this.btn_Edit.UseVisualStyleBackColor = true;
            this.btn_Edit.Click += new System.EventHandler(this.btn_Edit_Click);
            // 
            // tb_Prefix
            // 
            this.tb_Prefix.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tb_Prefix.Location = new System.Drawing.Point(286, 194);
            this.tb_Prefix.Name = "tb_Prefix";
            this.tb_Prefix.Size = new System.Drawing.Size(83, 20);
            this.tb_Prefix.TabIndex = 22;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(244, 197);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(36, 13);
            this.label7.TabIndex = 21;
            this.label7.Text = "Prefix:";
            // 
            // tb_ProfileName
            // 
            this.tb_ProfileName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tb_ProfileName.Location = new System.Drawing.Point(93, 57);
            this.tb_ProfileName.Name = "tb_ProfileName";
            this.tb_ProfileName.Size = new System.Drawing.Size(180, 20);
            this.tb_ProfileName.TabIndex = 23;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 87);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(75, 13);
            this.label2.TabIndex = 9;
            this.label2.Text = "Search modul:";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(12, 60);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(68, 13);
            this.label8.TabIndex = 24;
            this.label8.Text = "Profile name:";
            // 
            // cb_MailError
            // 
            this.cb_MailError.AutoSize = true;
            this.cb_MailError.Location = new System.Drawing.Point(150, 229);
            this.cb_MailError.Name = "cb_MailError";
            this.cb_MailError.Size = new System.Drawing.Size(111, 17);
            this.cb_MailError.TabIndex = 25;
            this.cb_MailError.Text = "Send mail on error";
            this.cb_MailError.UseVisualStyleBackColor = true;
            // 
            // cb_MailAktion
            // 
            this.cb_MailAktion.AutoSize = true;
            this.cb_MailAktion.Location = new System.Drawing.Point(15, 229);
            this.cb_MailAktion.Name = "cb_MailAktion";
            this.cb_MailAktion.Size = new System.Drawing.Size(119, 17);
            this.cb_MailAktion.TabIndex = 26;
            this.cb_MailAktion.Text = "Send mail on aktion";
            this.cb_MailAktion.UseVisualStyleBackColor = true;
            // 
            // label9
            // 
            this.label9.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label9.Location = new System.Drawing.Point(4, 43);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(380, 1);
            this.label9.TabIndex = 27;
            // 
            // btn_Copy
            // 
            this.btn_Copy.Location = new System.Drawing.Point(279, 54);
            this.btn_Copy.Name = "btn_Copy";
            this.btn_Copy.Size = new System.Drawing.Size(90, 25);
            this.btn_Copy.TabIndex = 28;
            this.btn_Copy.Text = "Copy profile";
            this.btn_Copy.UseVisualStyleBackColor = true;
            this.btn_Copy.Click += new System.EventHandler(this.btn_Copy_Click);
            // 
            // frm_ManageProfile
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(387, 253);
            this.Controls.Add(this.btn_Copy);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.cb_MailAktion);
            this.Controls.Add(this.cb_MailError);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.tb_ProfileName);
            this.Controls.Add(this.tb_Prefix);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.btn_Edit);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.btn_DestFolder);
            this.Controls.Add(this.btn_SearchFolder);
            this.Controls.Add(this.tb_TriggerTimer);
            this.Controls.Add(this.cb_CreateFolder);
            this.Controls.Add(this.cB_SearchSystem);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.lb);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btn_AddNewProfile);
            this.Controls.Add(this.cB_Profiles);
            this.Controls.Add(this.tb_FileFilter);
            this.Controls.Add(this.tb_DestFolder);
            this.Controls.Add(this.tb_SearchFolder);
            this.Controls.Add(this.tb_RegEx);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ForeColor = System.Drawing.Color.DimGray;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(403, 292);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(403, 292);
            this.Name = "frm_ManageProfile";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Manage profiles";
            this.Load += new System.EventHandler(this.frm_ManageProfile_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

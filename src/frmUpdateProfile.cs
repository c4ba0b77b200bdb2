/*
 * Asks whether to overwrite the named profile or save the settings under a new name. ShowDialog
 * fills in the texts, preselects the update option and the current name, and shows the form
 * modally. After the form closes, it copies the choice into _UpdateProfile and _ProfileName,
 * whichever button closed it. btnOK_Click refuses to close while the new-name option is selected
 * with a blank name or one already in the profile list.
 */
using System;
using System.Windows.Forms;

namespace IXMENEX
{
    /// <summary>
    /// Asks whether a changed test profile is updated in place or saved under a new name.
    /// _UpdateProfile is true for the update; otherwise _ProfileName holds the new name.
    /// </summary>
    class frmUpdateProfile : MyMasterForm
    {
        private Label lblMessage;
        private RadioButton radUpdate;
        private RadioButton radNew;
        private TextBox txtName;
        private Button btnOK;
        private Button btnCancel;

        public frmUpdateProfile(bool hideNewProfileOption)
        {
            InitializeComponent();
            // With both hidden, the user cannot select radNew, and ShowDialog checks radUpdate, so
            // OK here means update.
            this.radNew.Visible = this.txtName.Visible = !hideNewProfileOption;
        }

        public bool _UpdateProfile { get; private set; }
        public string _ProfileName { get; private set; }

        public DialogResult ShowDialog(IWin32Window owner, string profileName)
        {
            this.lblMessage.Text = "The test settings differ from the profile \"" + profileName + "\".";
            this.radUpdate.Text = "Update profile \"" + profileName + "\"";
            this.radUpdate.Checked = true;
            this.txtName.Text = profileName;
            DialogResult result = base.ShowDialog(owner);
            this._UpdateProfile = this.radUpdate.Checked;
            // Both properties are set after Cancel too, so callers must check the returned result
            // first; the new name is trimmed, as in the OK check.
            this._ProfileName = this.radUpdate.Checked ? profileName : this.txtName.Text.Trim();
            return result;
        }

        private void radNew_CheckedChanged(object sender, EventArgs e)
        {
            this.txtName.Enabled = this.radNew.Checked;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // The trimmed text is checked, so a name padded with spaces still collides with an
            // existing profile of the bare name.
            if (this.radNew.Checked && (this.txtName.Text.Trim().Length == 0 || Program.g_AppSettings.TestProfiles.Contains(this.txtName.Text.Trim())))
            {
                Program.WarnUser(this, "Please enter a name that no other profile has.");
                return;
            }
            this.DialogResult = DialogResult.OK;
        }

        private void frmUpdateProfile_HelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true;
            Program.g_CBAHelp.ShowTopic(this);
        }

        private void InitializeComponent()
        {
            this.lblMessage = new System.Windows.Forms.Label();
            this.radUpdate = new System.Windows.Forms.RadioButton();
            this.radNew = new System.Windows.Forms.RadioButton();
            this.txtName = new System.Windows.Forms.TextBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblMessage
            // 
            this.lblMessage.Location = new System.Drawing.Point(12, 9);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(320, 30);
            this.lblMessage.TabIndex = 0;
            // 
            // radUpdate
            // 
            this.radUpdate.AutoSize = true;
            this.radUpdate.Location = new System.Drawing.Point(15, 44);
            this.radUpdate.Name = "radUpdate";
            this.radUpdate.TabIndex = 1;
            this.radUpdate.TabStop = true;
            this.radUpdate.Text = "Update profile";
            this.radUpdate.UseVisualStyleBackColor = true;
            // 
            // radNew
            // 
            this.radNew.AutoSize = true;
            this.radNew.Location = new System.Drawing.Point(15, 70);
            this.radNew.Name = "radNew";
            this.radNew.TabIndex = 2;
            this.radNew.Text = "Save as new profile:";
            this.radNew.UseVisualStyleBackColor = true;
            this.radNew.CheckedChanged += new System.EventHandler(this.radNew_CheckedChanged);
            // 
            // txtName
            // 
            this.txtName.Enabled = false;
            this.txtName.Location = new System.Drawing.Point(150, 69);
            this.txtName.Name = "txtName";
            this.txtName.Size = new System.Drawing.Size(182, 20);
            this.txtName.TabIndex = 3;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(176, 104);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 4;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(257, 104);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // frmUpdateProfile
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(344, 139);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.radUpdate);
            this.Controls.Add(this.radNew);
            this.Controls.Add(this.txtName);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmUpdateProfile";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Update Profile";
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.frmUpdateProfile_HelpButtonClicked);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

/*
 * Problem-report dialog. The email box is pre-filled from the saved UserEmail when settings are
 * loaded, and Send and Cancel close the dialog through their DialogResult values. The caller then
 * reads the entered text and the attach-log choice through the properties.
 */
using System;
using System.Windows.Forms;

namespace IXMENEX
{
    /// <summary>
    /// Collects the reply address, subject and description of a problem report, and whether the
    /// log file is attached. FrmMain sends the report.
    /// </summary>
    class frmSupportEmail : MyMasterForm
    {
        private Label lblEmail;
        private TextBox txtEmail;
        private Label lblSubject;
        private TextBox txtSubject;
        private Label lblDescription;
        private TextBox txtDescription;
        private CheckBox chkAttachLog;
        private Button btnSend;
        private Button btnCancel;

        public frmSupportEmail()
        {
            InitializeComponent();
            if (Program.g_AppSettings != null)
                this.txtEmail.Text = Program.g_AppSettings.UserEmail;
        }

        public bool AttachLogFile { get { return this.chkAttachLog.Checked; } }
        /// <summary>
        /// Values are trimmed, so input made only of whitespace reads as an empty string.
        /// </summary>
        public string Email { get { return this.txtEmail.Text.Trim(); } }
        public string Subject { get { return this.txtSubject.Text.Trim(); } }
        public string Description { get { return this.txtDescription.Text.Trim(); } }

        private void InitializeComponent()
        {
            this.lblEmail = new System.Windows.Forms.Label();
            this.txtEmail = new System.Windows.Forms.TextBox();
            this.lblSubject = new System.Windows.Forms.Label();
            this.txtSubject = new System.Windows.Forms.TextBox();
            this.lblDescription = new System.Windows.Forms.Label();
            this.txtDescription = new System.Windows.Forms.TextBox();
            this.chkAttachLog = new System.Windows.Forms.CheckBox();
            this.btnSend = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblEmail
            // 
            this.lblEmail.AutoSize = true;
            this.lblEmail.Location = new System.Drawing.Point(12, 15);
            this.lblEmail.Name = "lblEmail";
            this.lblEmail.TabIndex = 0;
            this.lblEmail.Text = "Your email:";
            // 
            // txtEmail
            // 
            this.txtEmail.Location = new System.Drawing.Point(90, 12);
            this.txtEmail.Name = "txtEmail";
            this.txtEmail.Size = new System.Drawing.Size(282, 20);
            this.txtEmail.TabIndex = 1;
            // 
            // lblSubject
            // 
            this.lblSubject.AutoSize = true;
            this.lblSubject.Location = new System.Drawing.Point(12, 41);
            this.lblSubject.Name = "lblSubject";
            this.lblSubject.TabIndex = 2;
            this.lblSubject.Text = "Subject:";
            // 
            // txtSubject
            // 
            this.txtSubject.Location = new System.Drawing.Point(90, 38);
            this.txtSubject.Name = "txtSubject";
            this.txtSubject.Size = new System.Drawing.Size(282, 20);
            this.txtSubject.TabIndex = 3;
            // 
            // lblDescription
            // 
            this.lblDescription.AutoSize = true;
            this.lblDescription.Location = new System.Drawing.Point(12, 67);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.TabIndex = 4;
            this.lblDescription.Text = "Description of the problem:";
            // 
            // txtDescription
            // 
            this.txtDescription.Location = new System.Drawing.Point(12, 85);
            this.txtDescription.Multiline = true;
            this.txtDescription.Name = "txtDescription";
            this.txtDescription.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtDescription.Size = new System.Drawing.Size(360, 120);
            this.txtDescription.TabIndex = 5;
            // 
            // chkAttachLog
            // 
            this.chkAttachLog.AutoSize = true;
            this.chkAttachLog.Checked = true;
            this.chkAttachLog.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkAttachLog.Location = new System.Drawing.Point(12, 215);
            this.chkAttachLog.Name = "chkAttachLog";
            this.chkAttachLog.TabIndex = 6;
            this.chkAttachLog.Text = "Attach the log file";
            this.chkAttachLog.UseVisualStyleBackColor = true;
            // 
            // btnSend
            // 
            this.btnSend.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnSend.Location = new System.Drawing.Point(216, 211);
            this.btnSend.Name = "btnSend";
            this.btnSend.Size = new System.Drawing.Size(75, 23);
            this.btnSend.TabIndex = 7;
            this.btnSend.Text = "Send";
            this.btnSend.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(297, 211);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 8;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // frmSupportEmail
            // 
            this.AcceptButton = this.btnSend;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(384, 246);
            this.Controls.Add(this.lblEmail);
            this.Controls.Add(this.txtEmail);
            this.Controls.Add(this.lblSubject);
            this.Controls.Add(this.txtSubject);
            this.Controls.Add(this.lblDescription);
            this.Controls.Add(this.txtDescription);
            this.Controls.Add(this.chkAttachLog);
            this.Controls.Add(this.btnSend);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmSupportEmail";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Report a Problem";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

/*
 * Shows a message in a borderless, read-only multiline box under the program's title; after it
 * closes, the caller reads DisableWarning.
 */
using System;
using System.Windows.Forms;

namespace IXMENEX
{
    /// <summary>
    /// Shows a warning with a checkbox to stop showing it; DisableWarning reflects the checkbox.
    /// </summary>
    class frmWarningWithDisable : MyMasterForm
    {
        private TextBox txtMessage;
        private CheckBox chkDisable;
        private Button btnOK;

        public frmWarningWithDisable(string message)
        {
            InitializeComponent();
            // Both \r\n and a lone \n become Environment.NewLine, which the multiline TextBox
            // needs to break lines.
            this.txtMessage.Text = message.Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
            this.Text = Program.AppText;
        }

        public bool DisableWarning
        {
            get { return this.chkDisable.Checked; }
        }

        private void InitializeComponent()
        {
            this.txtMessage = new System.Windows.Forms.TextBox();
            this.chkDisable = new System.Windows.Forms.CheckBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // txtMessage
            // 
            this.txtMessage.BackColor = System.Drawing.SystemColors.Window;
            this.txtMessage.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtMessage.Location = new System.Drawing.Point(12, 12);
            this.txtMessage.Multiline = true;
            this.txtMessage.Name = "txtMessage";
            this.txtMessage.ReadOnly = true;
            this.txtMessage.Size = new System.Drawing.Size(400, 170);
            this.txtMessage.TabIndex = 0;
            this.txtMessage.TabStop = false;
            // 
            // chkDisable
            // 
            this.chkDisable.AutoSize = true;
            this.chkDisable.Location = new System.Drawing.Point(12, 196);
            this.chkDisable.Name = "chkDisable";
            this.chkDisable.TabIndex = 1;
            this.chkDisable.Text = "Do not show this warning again";
            this.chkDisable.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(337, 192);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // frmWarningWithDisable
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(424, 227);
            this.Controls.Add(this.txtMessage);
            this.Controls.Add(this.chkDisable);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmWarningWithDisable";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

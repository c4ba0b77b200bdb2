/*
 * Shows a modal dialog prefilled with a unit's name, serial, licensee and key. On OK it checks the
 * trimmed licensee and key through RegisteredKeys and, if the serial box parses, compares the
 * key's serial. A passing key goes into m_Key for ShowDialog to return; any failure warns and
 * keeps the dialog open.
 */
using System;
using System.Windows.Forms;

namespace IXMENEX
{
    /// <summary>
    /// Licence key entry for one unit. OK closes only for a key that RegisteredKeys accepts for this
    /// licensee and unit serial.
    /// </summary>
    internal class frmNewKey : MyMasterForm
    {
        private Label lblName;
        private TextBox txtName;
        private Label lblSerial;
        private TextBox txtSerial;
        private Label lblLicensee;
        private TextBox txtLicensee;
        private Label lblKey;
        private TextBox txtKey;
        private Button btnOK;
        private Button btnCancel;
        /// <summary>
        /// Set only by btnOK_Click just before closing with OK.
        /// </summary>
        private KeyInfo m_Key;

        public frmNewKey()
        {
            InitializeComponent();
        }

        /// <summary>
        /// keyInfo is the validated key when OK is returned, otherwise null.
        /// </summary>
        public DialogResult ShowDialog(Form parent, string name, string serial, string licensee, string key, out KeyInfo keyInfo)
        {
            // Cleared so a key from an earlier showing of this form is never returned.
            this.m_Key = null;
            this.txtName.Text = name;
            this.txtSerial.Text = serial;
            this.txtLicensee.Text = licensee;
            this.txtKey.Text = key;
            this.txtLicensee.Select();
            DialogResult result = base.ShowDialog(parent);
            // Cancel or the close box leaves a result other than OK, so null is returned.
            keyInfo = result == DialogResult.OK ? this.m_Key : null;
            return result;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            KeyInfo key = RegisteredKeys.ValidateCBALicense(this.txtLicensee.Text.Trim(), this.txtKey.Text.Trim(), this.txtName.Text);
            uint serial;
            if (key == null)
            {
                Program.WarnUser(this, "The license key is not valid for this licensee. Please check the licensee name and key exactly as they were given to you.");
                return;
            }
            // If the serial text is not a uint, such as empty, no serial match is required.
            if (uint.TryParse(this.txtSerial.Text, out serial) && key.Serial != serial)
            {
                Program.WarnUser(this, "This license key is for serial #" + key.Serial + ", not for serial #" + serial + ".");
                return;
            }
            this.m_Key = key;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void InitializeComponent()
        {
            this.lblName = new System.Windows.Forms.Label();
            this.txtName = new System.Windows.Forms.TextBox();
            this.lblSerial = new System.Windows.Forms.Label();
            this.txtSerial = new System.Windows.Forms.TextBox();
            this.lblLicensee = new System.Windows.Forms.Label();
            this.txtLicensee = new System.Windows.Forms.TextBox();
            this.lblKey = new System.Windows.Forms.Label();
            this.txtKey = new System.Windows.Forms.TextBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblName
            // 
            this.lblName.AutoSize = true;
            this.lblName.Location = new System.Drawing.Point(12, 15);
            this.lblName.Name = "lblName";
            this.lblName.Text = "Name:";
            // 
            // txtName
            // 
            this.txtName.Location = new System.Drawing.Point(90, 12);
            this.txtName.Name = "txtName";
            this.txtName.ReadOnly = true;
            this.txtName.Size = new System.Drawing.Size(250, 20);
            this.txtName.TabIndex = 0;
            this.txtName.TabStop = false;
            // 
            // lblSerial
            // 
            this.lblSerial.AutoSize = true;
            this.lblSerial.Location = new System.Drawing.Point(12, 41);
            this.lblSerial.Name = "lblSerial";
            this.lblSerial.Text = "Serial #:";
            // 
            // txtSerial
            // 
            this.txtSerial.Location = new System.Drawing.Point(90, 38);
            this.txtSerial.Name = "txtSerial";
            this.txtSerial.ReadOnly = true;
            this.txtSerial.Size = new System.Drawing.Size(250, 20);
            this.txtSerial.TabIndex = 1;
            this.txtSerial.TabStop = false;
            // 
            // lblLicensee
            // 
            this.lblLicensee.AutoSize = true;
            this.lblLicensee.Location = new System.Drawing.Point(12, 67);
            this.lblLicensee.Name = "lblLicensee";
            this.lblLicensee.Text = "Licensee:";
            // 
            // txtLicensee
            // 
            this.txtLicensee.Location = new System.Drawing.Point(90, 64);
            this.txtLicensee.Name = "txtLicensee";
            this.txtLicensee.Size = new System.Drawing.Size(250, 20);
            this.txtLicensee.TabIndex = 2;
            // 
            // lblKey
            // 
            this.lblKey.AutoSize = true;
            this.lblKey.Location = new System.Drawing.Point(12, 93);
            this.lblKey.Name = "lblKey";
            this.lblKey.Text = "License Key:";
            // 
            // txtKey
            // 
            this.txtKey.Location = new System.Drawing.Point(90, 90);
            this.txtKey.Name = "txtKey";
            this.txtKey.Size = new System.Drawing.Size(250, 20);
            this.txtKey.TabIndex = 3;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(184, 122);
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
            this.btnCancel.Location = new System.Drawing.Point(265, 122);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // frmNewKey
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(352, 157);
            this.Controls.Add(this.lblName);
            this.Controls.Add(this.txtName);
            this.Controls.Add(this.lblSerial);
            this.Controls.Add(this.txtSerial);
            this.Controls.Add(this.lblLicensee);
            this.Controls.Add(this.txtLicensee);
            this.Controls.Add(this.lblKey);
            this.Controls.Add(this.txtKey);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmNewKey";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Enter License Key";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

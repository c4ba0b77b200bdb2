/*
 * Edits an integer current offset in mA: the caller passes the present value to ShowDialog, and
 * CurrentOffset is updated only when OK closes the dialog.
 */
using System;
using System.Windows.Forms;

namespace IXMENEX
{
    /// <summary>
    /// Takes the unit's current offset in mA (the engine adds CurrentOffset / 1000 A to the measured and
    /// target current).
    /// </summary>
    public class frmCalibrateCurrent : MyMasterForm
    {
        public Label devicelbl;
        private Label lblOffset;
        private NumericUpDown nudOffset;
        private Button btnOK;
        private Button btnCancel;

        public frmCalibrateCurrent()
        {
            InitializeComponent();
        }

        public int CurrentOffset { get; private set; }

        public DialogResult ShowDialog(Form parent, int currentOffset)
        {
            // Clamped to the control's range of -10000 to 10000 mA because setting Value outside
            // it throws, so 12000 is shown as 10000.
            this.nudOffset.Value = Math.Max(this.nudOffset.Minimum, Math.Min(this.nudOffset.Maximum, currentOffset));
            DialogResult result = base.ShowDialog(parent);
            if (result == DialogResult.OK)
                this.CurrentOffset = (int)this.nudOffset.Value;
            return result;
        }

        private void InitializeComponent()
        {
            this.devicelbl = new System.Windows.Forms.Label();
            this.lblOffset = new System.Windows.Forms.Label();
            this.nudOffset = new System.Windows.Forms.NumericUpDown();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.nudOffset)).BeginInit();
            this.SuspendLayout();
            // 
            // devicelbl
            // 
            this.devicelbl.Location = new System.Drawing.Point(12, 9);
            this.devicelbl.Name = "devicelbl";
            this.devicelbl.Size = new System.Drawing.Size(280, 18);
            this.devicelbl.TabIndex = 0;
            this.devicelbl.Text = "Device:";
            // 
            // lblOffset
            // 
            this.lblOffset.AutoSize = true;
            this.lblOffset.Location = new System.Drawing.Point(12, 39);
            this.lblOffset.Name = "lblOffset";
            this.lblOffset.TabIndex = 1;
            this.lblOffset.Text = "Current offset (mA):";
            // 
            // nudOffset
            // 
            this.nudOffset.Location = new System.Drawing.Point(128, 36);
            this.nudOffset.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.nudOffset.Minimum = new decimal(new int[] { 10000, 0, 0, -2147483648 });
            this.nudOffset.Name = "nudOffset";
            this.nudOffset.Size = new System.Drawing.Size(80, 20);
            this.nudOffset.TabIndex = 2;
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(136, 72);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(217, 72);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // frmCalibrateCurrent
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(304, 107);
            this.Controls.Add(this.devicelbl);
            this.Controls.Add(this.lblOffset);
            this.Controls.Add(this.nudOffset);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmCalibrateCurrent";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Calibrate Current";
            ((System.ComponentModel.ISupportInitialize)(this.nudOffset)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

/*
 * Takes the actual temperature for a probe calibration and returns it in °F. ShowDialog shows the
 * probe reading and preloads the entry with it in °F. On OK it converts the entry back to °F if °C
 * is selected. cboUnit_SelectedIndexChanged converts the entry whenever the unit changes and keeps
 * the unit the entry is in on the combo's Tag.
 */
using System;
using System.Windows.Forms;

namespace IXMENEX
{
    /// <summary>
    /// Temperature probe calibration: shows the probe's reading and takes the actual temperature, in °F
    /// or °C. DegreesF is the actual temperature in °F.
    /// </summary>
    public class frmCalibrateTemp : MyMasterForm
    {
        public Label devicelbl;
        private Label lblReading;
        private Label lblActual;
        private NumericUpDown nudActual;
        private ComboBox cboUnit;
        private Button btnOK;
        private Button btnCancel;

        public frmCalibrateTemp()
        {
            InitializeComponent();
            // Selecting °F here runs the change handler once, which sets Tag to "F" without
            // converting.
            this.cboUnit.SelectedIndex = 0;
        }

        public float DegreesF { get; private set; }

        public DialogResult ShowDialog(Form parent, float degreesC, float degreesF)
        {
            // A °F reading of 999 or more is treated as no probe, and the entry then starts at 72
            // °F.
            this.lblReading.Text = degreesF >= 999 ? "Probe reading: none" : string.Format("Probe reading: {0:0.0} °F  ({1:0.0} °C)", degreesF, degreesC);
            // Switched back to °F before the value is set, so the preloaded °F value matches the
            // selected unit.
            this.cboUnit.SelectedIndex = 0;
            // Clamped to the control's range of -100 to 400 because an out-of-range Value throws.
            this.nudActual.Value = Math.Max(this.nudActual.Minimum, Math.Min(this.nudActual.Maximum, (decimal)(degreesF >= 999 ? 72f : degreesF)));
            DialogResult result = base.ShowDialog(parent);
            if (result == DialogResult.OK)
            {
                float value = (float)this.nudActual.Value;
                // Example: 25.0 entered in °C gives 25 × 9 / 5 + 32 = 77 °F.
                this.DegreesF = this.cboUnit.SelectedIndex == 0 ? value : value * 9f / 5f + 32f;
            }
            return result;
        }

        private void cboUnit_SelectedIndexChanged(object sender, EventArgs e)
        {
            decimal v = this.nudActual.Value;
            // Tag tells which unit the entry is in, with null counted as °F, so reselecting the
            // same unit does not convert the value twice.
            if (this.cboUnit.SelectedIndex == 0 && this.cboUnit.Tag as string == "C")
                v = v * 9m / 5m + 32m;
            else if (this.cboUnit.SelectedIndex == 1 && this.cboUnit.Tag as string != "C")
                v = (v - 32m) * 5m / 9m;
            this.cboUnit.Tag = this.cboUnit.SelectedIndex == 1 ? "C" : "F";
            // Example: 77.0 °F switched to °C gives (77 − 32) × 5 / 9 = 25.0; the result is
            // rounded to the control's one decimal and clamped.
            this.nudActual.Value = Math.Max(this.nudActual.Minimum, Math.Min(this.nudActual.Maximum, Math.Round(v, 1)));
        }

        private void InitializeComponent()
        {
            this.devicelbl = new System.Windows.Forms.Label();
            this.lblReading = new System.Windows.Forms.Label();
            this.lblActual = new System.Windows.Forms.Label();
            this.nudActual = new System.Windows.Forms.NumericUpDown();
            this.cboUnit = new System.Windows.Forms.ComboBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.nudActual)).BeginInit();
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
            // lblReading
            // 
            this.lblReading.Location = new System.Drawing.Point(12, 31);
            this.lblReading.Name = "lblReading";
            this.lblReading.Size = new System.Drawing.Size(280, 18);
            this.lblReading.TabIndex = 1;
            // 
            // lblActual
            // 
            this.lblActual.AutoSize = true;
            this.lblActual.Location = new System.Drawing.Point(12, 61);
            this.lblActual.Name = "lblActual";
            this.lblActual.TabIndex = 2;
            this.lblActual.Text = "Actual temperature:";
            // 
            // nudActual
            // 
            this.nudActual.DecimalPlaces = 1;
            this.nudActual.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            this.nudActual.Location = new System.Drawing.Point(128, 58);
            this.nudActual.Maximum = new decimal(new int[] { 400, 0, 0, 0 });
            this.nudActual.Minimum = new decimal(new int[] { 100, 0, 0, -2147483648 });
            this.nudActual.Name = "nudActual";
            this.nudActual.Size = new System.Drawing.Size(80, 20);
            this.nudActual.TabIndex = 3;
            // 
            // cboUnit
            // 
            this.cboUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboUnit.Items.AddRange(new object[] { "°F", "°C" });
            this.cboUnit.Location = new System.Drawing.Point(214, 57);
            this.cboUnit.Name = "cboUnit";
            this.cboUnit.Size = new System.Drawing.Size(50, 21);
            this.cboUnit.TabIndex = 4;
            this.cboUnit.SelectedIndexChanged += new System.EventHandler(this.cboUnit_SelectedIndexChanged);
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(136, 94);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 5;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(217, 94);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 6;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // frmCalibrateTemp
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(304, 129);
            this.Controls.Add(this.devicelbl);
            this.Controls.Add(this.lblReading);
            this.Controls.Add(this.lblActual);
            this.Controls.Add(this.nudActual);
            this.Controls.Add(this.cboUnit);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmCalibrateTemp";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Calibrate Temperature Probe";
            ((System.ComponentModel.ISupportInitialize)(this.nudActual)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

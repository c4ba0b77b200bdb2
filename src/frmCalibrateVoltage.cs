/*
 * Works out a lead-resistance calibration from a live discharge. ShowDialog stores the engine and
 * the present calibration, shows the unit's averaged voltage and current, and starts a 500 ms
 * timer that refreshes that reading while the dialog is open. On OK, btnOK_Click needs at least 10
 * mA of current and a valid average voltage. It then adds the voltage difference divided by the
 * current to the present calibration and closes with OK. Cancel leaves RCalc at the value passed
 * in.
 */
using System;
using System.Windows.Forms;

namespace IXMENEX
{
    /// <summary>
    /// Voltage (lead resistance) calibration. The engines add amplified current × VoltageCalibration to the
    /// measured voltage. With a load flowing, the user enters the voltage measured at the battery
    /// terminals; RCalc is the resistance that makes the unit's reading match it.
    /// </summary>
    internal class frmCalibrateVoltage : MyMasterForm
    {
        public Label devicelbl;
        private Label lblReading;
        private Label lblPrevious;
        private Label lblMeasured;
        private NumericUpDown nudMeasured;
        private Button btnOK;
        private Button btnCancel;
        private Timer tmrUpdate;
        private System.ComponentModel.IContainer components;
        private CBAEngine m_Engine;
        private double m_Previous;

        public frmCalibrateVoltage()
        {
            InitializeComponent();
        }

        public double RCalc { get; private set; }

        public DialogResult ShowDialog(Form parent, CBAEngine engine, double previousValue)
        {
            this.m_Engine = engine;
            this.m_Previous = previousValue;
            // RCalc starts at the present value, so a cancelled dialog returns it unchanged.
            this.RCalc = previousValue;
            this.lblPrevious.Text = string.Format("Present calibration: {0:0.0000} Ω", previousValue);
            // Called directly so the reading shows before the first timer tick.
            this.tmrUpdate_Tick(this, EventArgs.Empty);
            // Preloads the entry with the unit's own reading, rounded to the control's three
            // decimals and clamped to 0–1000 V, or 0 when no valid average exists.
            this.nudMeasured.Value = Math.Max(this.nudMeasured.Minimum, Math.Min(this.nudMeasured.Maximum, engine.AvgVoltageIsValid ? (decimal)Math.Round(engine.AvgVoltage, 3) : 0m));
            this.tmrUpdate.Enabled = true;
            DialogResult result = base.ShowDialog(parent);
            // Stopped once the modal loop returns, so ticks no longer read the engine after the
            // dialog closes.
            this.tmrUpdate.Enabled = false;
            return result;
        }

        private void tmrUpdate_Tick(object sender, EventArgs e)
        {
            if (this.m_Engine != null)
                this.lblReading.Text = string.Format("Unit reading: {0:0.000} V at {1:0.000} A", this.m_Engine.AvgVoltage, this.m_Engine.AvgCurrent);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            double current = this.m_Engine.AvgCurrent;
            // Written as !(x >= 0.01) so a NaN current also counts as no load, just as a current
            // between -0.01 and 0.01 A does.
            if (!(Math.Abs(current) >= 0.01) || !this.m_Engine.AvgVoltageIsValid)
            {
                Program.WarnUser(this, "No load current is flowing. Start a discharge test, then enter the voltage measured at the battery terminals.");
                return;
            }
            // Example: present 0.0100 Ω, entered 12.600 V, unit reads 12.500 V at 20 A, giving
            // 0.0100 + 0.100 / 20 = 0.0150 Ω.
            this.RCalc = this.m_Previous + ((double)this.nudMeasured.Value - this.m_Engine.AvgVoltage) / current;
            // btnOK has no DialogResult of its own, so OK is set here only after the checks pass.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.devicelbl = new System.Windows.Forms.Label();
            this.lblReading = new System.Windows.Forms.Label();
            this.lblPrevious = new System.Windows.Forms.Label();
            this.lblMeasured = new System.Windows.Forms.Label();
            this.nudMeasured = new System.Windows.Forms.NumericUpDown();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.tmrUpdate = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.nudMeasured)).BeginInit();
            this.SuspendLayout();
            // 
            // devicelbl
            // 
            this.devicelbl.Location = new System.Drawing.Point(12, 9);
            this.devicelbl.Name = "devicelbl";
            this.devicelbl.Size = new System.Drawing.Size(300, 18);
            this.devicelbl.TabIndex = 0;
            this.devicelbl.Text = "Device:";
            // 
            // lblReading
            // 
            this.lblReading.Location = new System.Drawing.Point(12, 29);
            this.lblReading.Name = "lblReading";
            this.lblReading.Size = new System.Drawing.Size(300, 18);
            this.lblReading.TabIndex = 1;
            // 
            // lblPrevious
            // 
            this.lblPrevious.Location = new System.Drawing.Point(12, 49);
            this.lblPrevious.Name = "lblPrevious";
            this.lblPrevious.Size = new System.Drawing.Size(300, 18);
            this.lblPrevious.TabIndex = 2;
            // 
            // lblMeasured
            // 
            this.lblMeasured.AutoSize = true;
            this.lblMeasured.Location = new System.Drawing.Point(12, 79);
            this.lblMeasured.Name = "lblMeasured";
            this.lblMeasured.TabIndex = 3;
            this.lblMeasured.Text = "Measured at battery (V):";
            // 
            // nudMeasured
            // 
            this.nudMeasured.DecimalPlaces = 3;
            this.nudMeasured.Increment = new decimal(new int[] { 1, 0, 0, 196608 });
            this.nudMeasured.Location = new System.Drawing.Point(150, 76);
            this.nudMeasured.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            this.nudMeasured.Name = "nudMeasured";
            this.nudMeasured.Size = new System.Drawing.Size(80, 20);
            this.nudMeasured.TabIndex = 4;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(156, 112);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 5;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(237, 112);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 6;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // tmrUpdate
            // 
            this.tmrUpdate.Interval = 500;
            this.tmrUpdate.Tick += new System.EventHandler(this.tmrUpdate_Tick);
            // 
            // frmCalibrateVoltage
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(324, 147);
            this.Controls.Add(this.devicelbl);
            this.Controls.Add(this.lblReading);
            this.Controls.Add(this.lblPrevious);
            this.Controls.Add(this.lblMeasured);
            this.Controls.Add(this.nudMeasured);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmCalibrateVoltage";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Calibrate Voltage";
            ((System.ComponentModel.ISupportInitialize)(this.nudMeasured)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

/*
 * Holds its caller in a polling loop rather than a modal dialog. waitforVoltageOrAbort refreshes
 * the shown voltage every 100 ms and pumps messages, so Cancel and the close box stay live. The
 * loop ends on cancel, close, disposal, a missing or stopped engine, or a valid average voltage
 * above the cutoff. The form then closes itself.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace IXMENEX
{
    /// <summary>
    /// Modeless notice shown while the battery is at or below the cutoff voltage; waits until the
    /// voltage rises above it or the user cancels.
    /// </summary>
    class frmZeroVoltage : MyMasterForm
    {
        private Label lblMessage;
        private Label lblVoltage;
        private Button btnCancel;
        private bool _abort;

        public frmZeroVoltage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns true when the user cancelled, false once the voltage is above cutoffV.
        /// </summary>
        public bool waitforVoltageOrAbort(CBAEngine engine, float cutoffV)
        {
            _abort = false;
            while (!_abort && !IsDisposed && engine != null && engine.Started
                   && (!engine.AvgVoltageIsValid || engine.AvgVoltage <= cutoffV))
            {
                lblVoltage.Text = "Voltage: " + engine.AvgVoltage.ToString("0.000") + " V (needs more than " + cutoffV.ToString("0.000") + " V)";
                Application.DoEvents();
                Thread.Sleep(100);
            }
            // A missing or stopped engine also counts as an abort, not as the voltage rising.
            bool abort = _abort || engine == null || !engine.Started;
            if (!IsDisposed)
                Close();
            return abort;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            _abort = true;
        }

        private void frmZeroVoltage_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing from the title bar sets the same flag as Cancel, which ends the wait loop on
            // its next pass.
            _abort |= e.CloseReason == CloseReason.UserClosing;
        }

        private void InitializeComponent()
        {
            this.lblMessage = new System.Windows.Forms.Label();
            this.lblVoltage = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblMessage
            // 
            this.lblMessage.Location = new System.Drawing.Point(12, 12);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(340, 45);
            this.lblMessage.TabIndex = 0;
            this.lblMessage.Text = "The battery voltage is at or below the cutoff voltage. Connect the battery; the test starts when its voltage is detected. Press Cancel to return to the test settings.";
            // 
            // lblVoltage
            // 
            this.lblVoltage.Location = new System.Drawing.Point(12, 62);
            this.lblVoltage.Name = "lblVoltage";
            this.lblVoltage.Size = new System.Drawing.Size(340, 18);
            this.lblVoltage.TabIndex = 1;
            this.lblVoltage.Text = "Voltage:";
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(277, 88);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // frmZeroVoltage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(364, 123);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.lblVoltage);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmZeroVoltage";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Waiting for Battery Voltage";
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmZeroVoltage_FormClosing);
            this.ResumeLayout(false);
        }
    }
}

/*
 * Modal notice shown when a test ends, filling three labels from the test name, the stop reason
 * and the measured amp-hours and watt-hours. When PlayToneWhenFinished is set it plays the
 * Asterisk system sound once. If RepeatTone is also set, a timer repeats the sound until the
 * dialog closes. ReasonText maps stop reasons to phrases, with several reasons sharing one.
 */
using System;
using System.Media;
using System.Windows.Forms;

namespace IXMENEX
{
    /// <summary>
    /// Reports a finished test: why it stopped and the capacity and energy it measured. Plays the
    /// completion tone (repeated every RepeatTonePeriod seconds) when the settings ask for it.
    /// </summary>
    class frmTestComplete : MyMasterForm
    {
        /// <summary>
        /// Container that owns the timer, so Dispose releases it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private Label lblTest;
        private Label lblReason;
        private Label lblResults;
        private Button btnOK;
        private Timer tmrTone;

        public frmTestComplete()
        {
            InitializeComponent();
        }

        public DialogResult ShowDialog(FrmMain owner, StopReasons stopReason, TestInfo test, double ampHrs, double wattHrs, AppSettings settings, FrmCBAPanel panel)
        {
            this.Text = Program.AppText;
            this.lblTest.Text = "Test \"" + test.Name + "\" is complete.";
            this.lblReason.Text = "Reason: " + ReasonText(stopReason);
            // Three decimals each; for example 12.3456 shows as 12.346.
            this.lblResults.Text = string.Format("Capacity: {0:0.000} AmpHrs    Energy: {1:0.000} WattHrs", ampHrs, wattHrs);
            if (settings.PlayToneWhenFinished)
            {
                SystemSounds.Asterisk.Play();
                // The period is in seconds and at least 1, so zero or a negative setting repeats
                // every second; 5 gives 5000 ms.
                this.tmrTone.Interval = Math.Max(1, settings.RepeatTonePeriod) * 1000;
                // The timer runs only when RepeatTone is set; otherwise the single tone above is
                // all.
                this.tmrTone.Enabled = settings.RepeatTone;
            }
            DialogResult result = base.ShowDialog(owner);
            // ShowDialog blocks until the dialog closes; the timer is stopped afterwards so the
            // tone does not keep repeating while the form object lives on.
            this.tmrTone.Enabled = false;
            return result;
        }

        private static string ReasonText(StopReasons reason)
        {
            switch (reason)
            {
                case StopReasons.LowVoltage:
                case StopReasons.PassLowV: return "the battery reached the cutoff voltage";
                case StopReasons.InternalTemp: return "the analyzer's internal temperature limit was reached";
                case StopReasons.BatteryTemp: return "the battery temperature limit was reached";
                case StopReasons.UserStop: return "stopped by the user";
                case StopReasons.OverPower:
                case StopReasons.ChargerOverPower: return "the power limit was exceeded";
                case StopReasons.Disconnected: return "the unit was disconnected";
                case StopReasons.PassEnd:
                case StopReasons.Done: return "the test ran to its end";
                case StopReasons.Fail: return "the battery failed the test";
                case StopReasons.AIUInternal: return "the amplifier reported an internal error";
                case StopReasons.FuseBlown: return "the unit's fuse is blown";
                case StopReasons.PacketLost: return "communication with the unit was lost";
                case StopReasons.TimedOut: return "the test timed out";
                // Reasons without a phrase of their own fall back to the enum member's name.
                default: return reason.ToString();
            }
        }

        private void tmrTone_Tick(object sender, EventArgs e)
        {
            SystemSounds.Asterisk.Play();
        }

        protected override void Dispose(bool disposing)
        {
            // components is null only if InitializeComponent never ran.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblTest = new System.Windows.Forms.Label();
            this.lblReason = new System.Windows.Forms.Label();
            this.lblResults = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.tmrTone = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // lblTest
            // 
            this.lblTest.Location = new System.Drawing.Point(12, 12);
            this.lblTest.Name = "lblTest";
            this.lblTest.Size = new System.Drawing.Size(360, 18);
            this.lblTest.TabIndex = 0;
            // 
            // lblReason
            // 
            this.lblReason.Location = new System.Drawing.Point(12, 36);
            this.lblReason.Name = "lblReason";
            this.lblReason.Size = new System.Drawing.Size(360, 18);
            this.lblReason.TabIndex = 1;
            // 
            // lblResults
            // 
            this.lblResults.Location = new System.Drawing.Point(12, 60);
            this.lblResults.Name = "lblResults";
            this.lblResults.Size = new System.Drawing.Size(360, 18);
            this.lblResults.TabIndex = 2;
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(297, 88);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // tmrTone
            // 
            this.tmrTone.Tick += new System.EventHandler(this.tmrTone_Tick);
            // 
            // frmTestComplete
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnOK;
            this.ClientSize = new System.Drawing.Size(384, 123);
            this.Controls.Add(this.lblTest);
            this.Controls.Add(this.lblReason);
            this.Controls.Add(this.lblResults);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmTestComplete";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Test Complete";
            this.ResumeLayout(false);
        }
    }
}

/*
 * Runs a step-by-step hardware self-test of a connected CBA unit from a small form with Start and
 * Close buttons. Start launches a BackgroundWorker whose WorkerRunTest runs the checks in order:
 * detection, USB stability, voltage, a 0.25 load, a fan question and the temperature probe. The
 * run stops at the first failure or once the window is hidden. Each check runs on the worker
 * thread, but dialogs and console writes go through synchronous Invoke calls, and answers come
 * back through the shared m_userResponse field. The engine may be null, so the checks first go
 * through _CheckEngineConnected.
 */
using System;
using System.Threading;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using System.Management;

namespace IXMENEX
{
    class frmUnitTest : frmOKCancelApplyBase
    {
        System.Windows.Forms.Form m_parent = null;
        /// <summary>
        /// Engine under test, kept as given even when null; _CheckEngineConnected turns a null
        /// engine into a user notice and a failed step.
        /// </summary>
        CBAEngine m_nullableEng = null;
        int m_tick = 0;

        enum TestStatus
        {
            OK      = 0,
            Failed  = 1,
            Ongoing = 2,
            New     = 3,
        }
        TestStatus m_testStatus;
        /// <summary>
        /// Holds the last dialog answer. Lambdas on the UI thread write it, and the worker reads it
        /// after Invoke returns; because Invoke waits for the lambda to finish, the worker sees the
        /// new value.
        /// </summary>
        DialogResult m_userResponse = DialogResult.None;

        // Tells us if this window is being unloaded prematurely.
        bool m_hidden;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Label testConsole;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        
        public frmUnitTest(Form parent, CBAEngine eng) : base()
        {
            InitializeComponent();

            m_parent = parent;
            m_nullableEng = eng;
            m_hidden = false;
        }

        // Behave like a dialog box but allow the parent to regain focus
        public void Show(Form parent)
        {
            // Preserve the correct parent
            m_parent = parent;

            // Prepend the current device
            String titlePrefix = (m_nullableEng == null) ? "" : m_nullableEng.Name + " - ";
            // With an engine named X the title becomes "X - Unit Test"; with no engine it is just
            // "Unit Test".
            this.Text = titlePrefix + "Unit Test";            

            // The parameterless Show opens the form modelessly, so the parent can still take focus
            // while the test runs.
            this.Show();
        }

        protected override void OnPopulateForm()
        {
            base.OnPopulateForm();
        }

        protected override void OnOK()
        {
            // The IsBusy guard keeps a second click from starting another run, and the button
            // stays disabled until OnRunWorkerCompleted re-enables it.
            if (backgroundWorker1.IsBusy) return;
            btnOK.Enabled = false;
            backgroundWorker1.RunWorkerAsync();
        }

        protected override void OnCancel()
        {
            // Close only hides the form, so a running worker can still Invoke onto its handles;
            // m_hidden makes WorkerRunTest stop at its next gate.
            this.Hide();
            m_hidden = true;
        }

        void OnRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            btnOK.Enabled = true;
            // A window closed mid-run ends the steps at their next console update; that is not an error.
            if (e.Error != null && !IsDisposed)
                Program.ErrorHandler(e.Error);
        }

        void OnProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }

        void DoWork(object sender, DoWorkEventArgs e)
        {
            // An exception thrown here reaches OnRunWorkerCompleted as e.Error.
            WorkerRunTest();
        }

        /// <summary>
        /// Runs on the worker thread. Each step writes its label, then OKOrFailed appends the
        /// verdict and the next label. OKOrFailed(true, "Testing the CBA fan... ") adds
        /// "OK!\nTesting the CBA fan... ", while a failure adds only "Failed\n", and the following
        /// return ends the run.
        /// </summary>
        void WorkerRunTest()
        {
            String OKOrFailed(bool argPass, String argNextTest)
            {
                return argPass ? "OK!\n" + argNextTest : "Failed\n";
            }

            _InvokeClearConsole();

            _InvokeUpdateConsole("Checking if a CBA unit can be detected... ");
            bool bPass = CheckCBAConnected();
            _InvokeUpdateConsole(OKOrFailed(bPass, "Checking for USB connection stability... "));

            // A later step runs only when the previous one passed and Close has not been pressed;
            // a step already in progress still finishes after the form is hidden.
            if (!bPass || m_hidden) return;            
            bPass = CheckUSBConnection();
            _InvokeUpdateConsole(OKOrFailed(bPass, "Checking for good CBA Voltage readings... "));

            if (!bPass || m_hidden) return;
            bPass = CheckGoodVoltageReading();
            _InvokeUpdateConsole(OKOrFailed(bPass, "Attempting to apply and read 0.25A... "));

            if (!bPass || m_hidden) return;
            bPass = CheckApplyLoad();
            _InvokeUpdateConsole(OKOrFailed(bPass, "Testing the CBA fan... "));

            if (!bPass || m_hidden) return;
            bPass = _InvokePromptUser("Did the fan run during the load test?") == DialogResult.Yes;
            _InvokeUpdateConsole(OKOrFailed(bPass, "Testing the temperature probe... "));

            // A No to the fan question offers the repair page and ends the run before the probe
            // step.
            if (!bPass)
            {
                if (_InvokePromptUser("Please open the CBA enclosure and check the fan connection." +
                                    "Go to web for repair instructions?") == DialogResult.Yes)
                    Program.g_frmMain.rbnbtnWeb_Repair_Click(null, null);

                return;
            }

            bool temperatureProbe_Skipped;
            // A skipped probe step reports pass as true, so the run still reaches the final
            // success line.
            CheckTemperatureProbe(out bPass, out temperatureProbe_Skipped);
            if (temperatureProbe_Skipped)
                _InvokeUpdateConsole("skipped\n");
            else _InvokeUpdateConsole(OKOrFailed(bPass, ""));

            // We abort here get the temperature probe may be disconnected
            if (!bPass || m_hidden) return;
            _InvokeUpdateConsole("All tests have passed!\n");
        }

        /// <summary>
        /// Shared guard for every check: with no engine it tells the user to connect a unit and
        /// returns false.
        /// </summary>
        bool _CheckEngineConnected()
        {
            if (m_nullableEng != null) return true;

            _InvokeNotifyUser("Please make sure a CBA unit is connected then run the tests again.");
            return false;
        }

        /// <summary>
        /// With no engine, both outputs stay false. Answering No to the question counts as a skip
        /// with pass true. Answering Yes asks the engine whether the probe is present, and notifies
        /// the user when it is not.
        /// </summary>
        void CheckTemperatureProbe(out bool pass, out bool skipped)
        {
            pass = false;
            skipped = false;

            if (!_CheckEngineConnected()) return;
            
            if (_InvokePromptUser("Is the temperature probe connected?") == DialogResult.Yes)
            {
                if (m_nullableEng.IsTempProbeConnected()) pass = true;
                else _InvokeNotifyUser("Please check that the probe connection is correct. Otherwise, try replacing the probe.");
            }
            else
            {
                pass = true;
                skipped = true;
            }
        }

        /// <summary>
        /// Applies a 0.25 discharge current and polls AvgCurrent every 2 seconds, reissuing the
        /// setting after each out-of-range reading.
        /// </summary>
        bool CheckApplyLoad()
        {
            if (!_CheckEngineConnected()) return false;

            m_nullableEng.SetDischargeCurrent(0.25);
            // On USBxpress engines LED1 is lit while the load is applied, and it is switched off
            // on both exits.
            if (m_nullableEng is Engine_USBxpress)
                m_nullableEng.Device.SwitchOn(Device_USBxpress.M_LED1);

            int tries = 15;
            bool ok = false;
            // The post-decrement test admits tries values from 15 down to 0, so there are at most
            // 16 polls, about 32 seconds. The logged retry count runs from 14 down to -1.
            while (tries-- >= 0 && !ok)
            {
                // Doesn't work properly without sleeping
                Thread.Sleep(2000);

                // The accepted range is 0.23 to 0.27 inclusive: 0.23 and 0.27 pass, while 0.22 and
                // 0.28 fail.
                ok = !(m_nullableEng.AvgCurrent < 0.23) && !(m_nullableEng.AvgCurrent > 0.27);
                if (!ok)
                {
                    Program.g_Logger.WriteLine(ErrorLevel.WARNING, String.Format("(retry {0}) Attempted to set target current to 0.25, got {1} (target: {2})", tries, m_nullableEng.AvgCurrent, m_nullableEng.TargetCurrent));
                    m_nullableEng.SetDischargeCurrent(0.25);
                }
            }

            if (!ok)
            {
                Program.g_Logger.WriteLine(ErrorLevel.WARNING, String.Format("Attempted to set target current to 0.25, got {0} (target: {1})", m_nullableEng.AvgCurrent, m_nullableEng.TargetCurrent));
                // The load is removed before the dialog opens, so it is not left applied while the
                // user answers.
                m_nullableEng.SetDischargeCurrent(0);
                if (m_nullableEng is Engine_USBxpress)
                        m_nullableEng.Device.SwitchOff(Device_USBxpress.M_LED1);

                DialogResult prompt = _InvokePromptUser("Could not apply load. Please check the unit fuse. Otherwise, a FET may need to be replaced. \n" +
                                    "Go to the web for repair instructions?");
                if (prompt == DialogResult.Yes)
                    Program.g_frmMain.rbnbtnWeb_Repair_Click(null, null);

                return false;
            }

            m_nullableEng.SetDischargeCurrent(0);
            if (m_nullableEng is Engine_USBxpress)
                m_nullableEng.Device.SwitchOff(Device_USBxpress.M_LED1);

            return true;
        }

        /// <summary>
        /// Passes at once when AvgVoltage is at least 2. Otherwise it asks for a battery and reads
        /// AvgVoltage a second time; that read happens only after the user dismisses the notice,
        /// because _InvokeNotifyUser blocks until then.
        /// </summary>
        bool CheckGoodVoltageReading()
        {
            if (!_CheckEngineConnected()) return false;

            if (m_nullableEng.AvgVoltage >= 2)
                return true;

            _InvokeNotifyUser("Please connect a battery for testing then press OK.");
            if (m_nullableEng.AvgVoltage < 2)
            {
                _InvokeNotifyUser("Could not detect voltage readings.");
                return false;
            }

            return true;            
        }

        /// <summary>
        /// Queries the device 100 times and fails on the first bad answer; how it queries depends
        /// on the device type. When an engine exists but its device is none of the three types, the
        /// check passes without any query.
        /// </summary>
        bool CheckUSBConnection()
        {
            //-------Local function.
            bool _NotifyUserAndReturnFalse()
            {
                _InvokeNotifyUser("Check to see if you have a USB Hub connected. Disconnect then run the tests again.");
                return false;
            }
            //-------End local function.

            //-------Local function.
            byte? _ReadVersion(Device_USBxpress argDev)
            {
                // Reads the calibration block, then reads state up to four times in total until a
                // calibration packet comes back. It returns that packet's major version, or null
                // when no calibration packet arrived.
                argDev.ReadCalibBlock();
                CBAPacket packet = argDev.ReadState();
                for (int i = 0; i < 3; i++)
                {
                    if (!(packet is USBXpressCalibPacket))
                        packet = argDev.ReadState();
                }

                if (packet is USBXpressCalibPacket)
                    return (packet as USBXpressCalibPacket).MajorVersion;

                return null;
            }
            //-------End local function.

            if (!_CheckEngineConnected()) return false;
            
            if (m_nullableEng.Device is DeviceMPUSB)
            {
                DeviceMPUSB dev = m_nullableEng.Device as DeviceMPUSB;

                // Any failed SendGetConfig among the 100 calls counts as an unstable link.
                for (int i = 0; i < 100; i++)
                {
                    if (!dev.SendGetConfig())
                        return _NotifyUserAndReturnFalse();
                }
            }
            else if (m_nullableEng.Device is Device_Cygnal)
            {
                Device_Cygnal dev = m_nullableEng.Device as Device_Cygnal;
                // The first major version read is the reference, and a different version on any of
                // the next 100 reads fails the check.
                byte known_ver = ((CygnalPacket)dev.ReadState()).RptBlock.major_version;

                for (int i = 0; i < 100; i++)
                {
                    byte cur_ver = ((CygnalPacket)dev.ReadState()).RptBlock.major_version;

                    if (cur_ver != known_ver)
                        return _NotifyUserAndReturnFalse();
                }
            }
            else if (m_nullableEng.Device is Device_USBxpress)
            {
                const int samples = 100;
                var dev = m_nullableEng.Device as Device_USBxpress;
                byte? cmpValue = _ReadVersion(dev);

                Program.g_Logger.Assert(cmpValue != null, "");
                for (int i = 0; i < samples; i++)
                {
                    int? attempt = _ReadVersion(dev);
                    // The comparison is on nullable ints, so a null reading matches only another
                    // null reading.
                    if ((int?)cmpValue != attempt)
                        return _NotifyUserAndReturnFalse();
                }
            }

            return true;
        }

        /// <summary>
        /// Any registered engine counts as detected. Otherwise, after the driver check, it asks the
        /// user about plugging in, the model, a USB hub and the cable on the UI thread, and returns
        /// false whatever the answers. The returns inside the lambda only end that dialog sequence.
        /// </summary>
        bool CheckCBAConnected()
        {
            // Already a connected unit.
            if (Program.Engines.Count >= 1)
                return true;

            if (!CheckDriverInstalled())
                return false;

            // Readies the handles before the blocking Invoke below.
            _AssertCanInvoke();
            Invoke(new MethodInvoker(() =>
                {
                    m_userResponse = Program.PromptUser(this, "Is the CBA unit plugged in?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                    if (m_userResponse == DialogResult.No)
                    {
                        Program.NotifyUser(this, "Please plug in the CBA unit then run the tests again.", MessageBoxIcon.Asterisk);
                        return;
                    }

                    m_userResponse = Program.PromptUser(this, "Is the CBA Unit a CBA I or CBA II?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                    if (m_userResponse == DialogResult.Yes)
                    {
                        if (Program.PromptUser(this, "Your Unit may need to be upgraded and recalibrated. Go to the web for instructions?",
                            MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                        {
                            Program.DirectToWeb("http://www.support.example/kb_view_topic.php?id=ST90");
                        }
                        return;
                    }

                    m_userResponse = Program.PromptUser(this, "Is the CBA Unit connected to a USB Hub?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                    if (m_userResponse == DialogResult.Yes)
                    {
                        Program.NotifyUser(this, "Please bypass the USB Hub then run the tests again.", MessageBoxIcon.Asterisk);
                        return;
                    }

                    Program.NotifyUser(this, "Please try to replace the USB cable, plug in to another USB port, and reproduce the problem on a different machine.", MessageBoxIcon.Asterisk);
                    m_userResponse = Program.PromptUser(this, "Go to the web to start a repair order?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                    if (m_userResponse == DialogResult.Yes)
                        Program.g_frmMain.rbnbtnWeb_Repair_Click(null, null);
                }));

            return false;
        }

        /// <summary>
        /// Fails when neither named system driver is found, and offers a web instructions page on
        /// the UI thread.
        /// </summary>
        bool CheckDriverInstalled()
        {
            // Check if the usb drivers are installed
            if (!_QueryDriverExists("MCHPUSB") &&
                !_QueryDriverExists("SIUSBXP"))
            {
                _AssertCanInvoke();
                Invoke(new MethodInvoker(() =>
                    {
                        DialogResult prompt = Program.PromptUser(this, "Drivers for CBA IV or CBA III were not found. Go to the web for instructions?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                        
                        if (prompt == DialogResult.Yes)
                            Program.DirectToWeb("http://www.support.example/kb_view_topic.php?id=OT41");
                    }));

                return false;
            }

            return true;
        }

        // Query WMI for CBA drivers
        static bool _QueryDriverExists(string driverName)
        {
            // Get the named system driver
            string escapedName = (driverName ?? "").Replace("\\", "\\\\").Replace("'", "\\'");
            // The name is escaped for a WQL string literal. Backslashes are doubled first, so the
            // backslash added before a quote is not doubled again: a'b becomes a\'b. Null is
            // treated as an empty name.
            SelectQuery query = new SelectQuery("Win32_SystemDriver", "Name = '" + escapedName + "'");

            ManagementObjectSearcher searcher = new ManagementObjectSearcher(query);

            ManagementObjectCollection collection = searcher.Get();
            // Any matching Win32_SystemDriver instance counts as installed, whatever its state.
            return (collection.Count > 0);
        }

        private DialogResult _InvokeNotifyUser(String msg)
        {
            // Shows the message box on the UI thread and blocks the worker until it closes; the
            // answer travels back through m_userResponse.
            Invoke(new MethodInvoker(() => m_userResponse = Program.NotifyUser(this, msg, MessageBoxIcon.Asterisk)));
            return m_userResponse;
        }

        private DialogResult _InvokePromptUser(String msg)
        {
            // Same pattern as _InvokeNotifyUser, but with a Yes/No question where Yes is the
            // default.
            Invoke(new MethodInvoker(() => m_userResponse = Program.PromptUser(this, msg, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1)));
            return m_userResponse;
        }

        private void _InvokeClearConsole()
        {
            Invoke(new MethodInvoker(() => testConsole.Text = ""));
        }

        private void _InvokeUpdateConsole(String text)
        {
            // Appends rather than replaces, so step labels and verdicts build up into one running
            // text.
            Invoke(new MethodInvoker(() => testConsole.Text += text));
        }

        /// <summary>
        /// Returns false with a warning when called from the UI thread. Otherwise it creates any
        /// missing handles and waits up to timeout polls of msWaitTime ms each, by default 10 × 500
        /// = 5000 ms.
        /// </summary>
        private bool _EnsureCanInvokeSleepTimeout(int timeout = 10, int msWaitTime = 500)
        {
            // Only call this if the control requires an invoke
            if (!testConsole.InvokeRequired)
            {
                Program.g_Logger.WriteLine(ErrorLevel.WARNING, "attempted to invoke test console unnecessarily");
                return false;
            }

            // Wait until all critical handles are initialized
            if (!this.IsHandleCreated) this.CreateControl();
            if (!testConsole.IsHandleCreated) testConsole.CreateControl();
            if (!Form.ActiveForm.IsHandleCreated) Form.ActiveForm.CreateControl();

            // Wait up to timeout * msWaitTIime ms
            while (timeout-- > 0)
            {
                if (!this.IsHandleCreated || !testConsole.IsHandleCreated || !Form.ActiveForm.IsHandleCreated)
                    Thread.Sleep(msWaitTime);
                else break;
            }

            // timeout ends below zero only when the polls ran out. A break on the first pass
            // leaves 9, while ten failed polls leave 0 at the final check, which then decrements
            // it to -1.
            if (timeout < 0)
            {
                Program.g_Logger.WriteLine(ErrorLevel.WARNING, String.Format(
                    "could not invoke test console (Handles {0} {1} {2}).",
                    this.IsHandleCreated, testConsole.IsHandleCreated, Form.ActiveForm.IsHandleCreated));

                return false;
            }

            return true;

        }
        private void _AssertCanInvoke()
        {
            // Passes the readiness result to the logger's Assert; the caller goes on to Invoke
            // either way.
            Program.g_Logger.Assert(_EnsureCanInvokeSleepTimeout(10, 500), "could not safely invoke test console");
        }

        private void testConsole_Click(object sender, EventArgs e)
        {

        }

        protected override void Dispose(bool disposing)
        {
            // Releases the designer's component container, which owns the tooltip.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The base form's OK button is relabeled Start, Cancel becomes Close, and Apply is hidden.
        /// The worker's DoWork and RunWorkerCompleted events are wired to DoWork and
        /// OnRunWorkerCompleted, which is how OnOK reaches WorkerRunTest.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmUnitTest));
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.panel1 = new System.Windows.Forms.Panel();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.testConsole = new System.Windows.Forms.Label();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.panel1.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnApply
            // 
            this.btnApply.Location = new System.Drawing.Point(209, 190);
            this.btnApply.Visible = false;
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(325, 190);
            this.btnCancel.Text = "&Close";
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(12, 190);
            this.btnOK.Text = "&Start";
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panel1.Controls.Add(this.flowLayoutPanel1);
            this.panel1.Location = new System.Drawing.Point(0, 1);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(428, 178);
            this.panel1.TabIndex = 110;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.testConsole);
            this.flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(4, 12);
            this.flowLayoutPanel1.Margin = new System.Windows.Forms.Padding(6);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(421, 164);
            this.flowLayoutPanel1.TabIndex = 0;
            // 
            // testConsole
            // 
            this.testConsole.AutoSize = true;
            this.testConsole.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.testConsole.Location = new System.Drawing.Point(6, 6);
            this.testConsole.Margin = new System.Windows.Forms.Padding(6);
            this.testConsole.Name = "testConsole";
            this.testConsole.Size = new System.Drawing.Size(176, 16);
            this.testConsole.TabIndex = 0;
            this.testConsole.Text = "Select \"Start\" to start the test.";
            this.testConsole.Click += new System.EventHandler(this.testConsole_Click);
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.DoWork);
            this.backgroundWorker1.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.OnRunWorkerCompleted);
            // 
            // frmUnitTest
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(425, 226);
            this.Controls.Add(this.panel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmUnitTest";
            this.Text = "Unit Test";
            this.Controls.SetChildIndex(this.panel1, 0);
            this.Controls.SetChildIndex(this.btnOK, 0);
            this.Controls.SetChildIndex(this.btnCancel, 0);
            this.Controls.SetChildIndex(this.btnApply, 0);
            this.panel1.ResumeLayout(false);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}

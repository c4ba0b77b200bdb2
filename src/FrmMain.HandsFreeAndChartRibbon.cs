/*
 * Backs the main window with status and cell-voltage labels for the selected battery panel, a
 * hands-free test runner, and ribbon, keyboard and drag-drop handlers that mostly forward to the
 * selected panel. dpMain.SelectedCBAPanel is the shared target, and most handlers do nothing when
 * it is null. Engine events can arrive off the UI thread, so EngineDisconnected, the live-data
 * callback, the startup update prompt and setPauseButtonImage move their work onto the UI thread
 * before touching controls. HandsFreeTest runs its steps in a fixed order: settings, panel,
 * engine, load limits, license, then a blocking message loop.
 */
using C1.Win.C1Command;
using Microsoft.Win32;
using System;
using System.Drawing.Printing;
using C1.Win.C1Ribbon;

namespace IXMENEX
{
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;
    using System.Xml;

    /// <summary>
    /// Summary description for FrmMain.
    /// </summary>
    public partial class FrmMain : System.Windows.Forms.Form
    {
        /// <summary>
        /// Shows status only for the engine on the selected panel: a message whose serial differs
        /// leaves the label unchanged. "None Selected" is shown when no panel or no engine is
        /// selected.
        /// </summary>
        public void UpdateStatusText(uint ser, string msg)
        {
            if ((dpMain.SelectedCBAPanel == null) ||
                (dpMain.SelectedCBAPanel.NullableEngine == null))
            {
                cbaMessage.Text = "None Selected";
                return;
            }
            if (dpMain.SelectedCBAPanel.NullableEngine.SerialNumber == ser)
            {
                cbaMessage.Text = dpMain.SelectedCBAPanel.NullableEngine.Name + " - " + msg;
                // don't process: amp2pc - infinity

                if (dpMain.SelectedCBAPanel.NullableEngine.GetType() != typeof(EngineAMP2PC))
                {
                    // Mirrors the selected engine's fan flag into _fanStatus on each matching
                    // status message.
                    _fanStatus.FanRunning = dpMain.SelectedCBAPanel.NullableEngine.Fan;
                }
            }
        }
        /// <summary>
        /// Builds a one-line readout for the selected panel's cell reader and ignores readings from
        /// other readers. For example, number 2 with cells {3.7021, 3.698} gives "Cell(V) 1: 3.702
        /// | 2: 3.698 | ". With number 0 only "Cell(V) " is shown. cells must hold at least number
        /// values.
        /// </summary>
        public void UpdateCellText(uint ser, double[] cells, int number)
        {
            if ((dpMain.SelectedCBAPanel == null) ||
                (dpMain.SelectedCBAPanel.CellRead == null))
            {
                cellMessage.Text = "";
                return;
            }
            if (dpMain.SelectedCBAPanel.CellRead.SerialNumber != ser) return;

            var sb = new System.Text.StringBuilder();

            sb.Append("Cell(V) ");
            for (var i = 1; i <= number; i++)
            {
                // Labels count from 1 while cells is indexed from 0. "0.000" rounds to three
                // decimals using the current culture's decimal separator.
                sb.Append(i.ToString() + ": " + cells[i - 1].ToString("0.000") + " | ");
            }

            cellMessage.Text = sb.ToString();
        }
        /// <summary>
        /// Occurs when the CBA is not connected
        /// </summary>
        public void EngineDisconnected()
        {
            try
            {
                // On the UI thread the work runs at once. From another thread it is queued with
                // BeginInvoke, which returns without waiting, and it is skipped if the form is
                // already disposed.
                if (InvokeRequired == false)
                    EngineDisconnected_l();
                else if (!IsDisposed)
                {
                    var invoker = new MethodInvoker(EngineDisconnected_l);
                    BeginInvoke(invoker);
                }

            }
            catch (Exception ex)
            {
                Program.g_Logger.WriteLine(ErrorLevel.ERROR, ex.StackTrace.ToString());
            }
        }

        /// <summary>
        /// Runs on the UI thread and asks m_ConnectEngine, if present, to recheck devices. Any
        /// error is logged and not rethrown.
        /// </summary>
        private void EngineDisconnected_l()
        {
            try
            {
                if (m_ConnectEngine != null)
                    m_ConnectEngine.CheckDevices(false);
            }
            catch (Exception ex)
            {
                Program.g_Logger.WriteLine(ErrorLevel.ERROR, ex.StackTrace.ToString());
            }
        }

        /// <summary>
        /// Hands free testing - Launch a test an exit when completed
        /// </summary>
        /// <returns>Error codes - 0 if test is completed</returns>
        public ErrorCodes HandsFreeTest()
        {
            // Starts with Ok, and each failing check below overwrites it, so the last failing
            // check decides the result. For example, a load over the limit followed by an invalid
            // license returns InvalidParameters, not PowerExceeded.
            var intRet = ErrorCodes.Ok;

            // Copies the hands-free temperature cutoff settings into the app settings before the
            // test is created.
            Program.g_AppSettings.TempLimit = Program.g_HFIsTempProbeConnected;
            Program.g_AppSettings.TempLimitC = Program.g_HFExtTempCutoffC;
            Program.g_AppSettings.TempLimitF = Program.g_HFExtTempCutoffF;
            Program.g_AppSettings.DisplayFahrenheit = Program.g_HFExtTempIsF;

            // Reuses the selected tab if it is a battery panel, otherwise adds a new one. For
            // example, _nextNum 3 names it "Battery3". Its engine is the first in Program.Engines,
            // or none.
            var panel = dpMain.SelectedTab as FrmCBAPanel;
            if (panel == null)
            {
                panel = new FrmCBAPanel();

                panel.Display("Battery" + _nextNum.ToString("0"), true, Program.Engines.Count > 0 ? Program.Engines[0] : null);
                dpMain.Controls.Add(panel);
            }

            //Lock the inport function
            mnuMain.Enabled = false;
            rbnmenuMain.Enabled = false;
            SetHelpEnabled(false);
            SetStartEnabled(false);
            SetTestPropertiesEnabled(false);
            SetUnitTestEnabled(false);
            SetPrintEnabled(false);
            SetSaveEnabled(false);
            rbnbtnOpen.Enabled = false;
            rbnbtnNewTest.Enabled = false;

            panel.ConnectEngine(null);

            GraphType mygraphType;

            // The engine is read back from the panel after ConnectEngine; without one the method
            // returns NoCBA.
            var engine = panel.NullableEngine;
            if (engine == null)
                return ErrorCodes.NoCBA;
            // A charge/discharge test also needs the charger whose serial is in the test info to
            // be present in Program.Chargers.
            if (Program.g_HandsFreeTestInfo.TypeData.Type == TestType.ChargeDischarge && Program.Chargers.GetFromSerial(Program.g_HandsFreeTestInfo.ChargerSerial) == null)
                return ErrorCodes.NoCBA;
            // Scales the sample rate by 1000, and the int cast truncates toward zero. For example,
            // 0.25 becomes 250 and 0.0015 becomes 1.
            var sampleRate = (int)(Program.g_HandsFreeTestInfo.SampleRate * 1000);

            if (!engine.isValidSampleRate(sampleRate))
            {
                Program.g_Logger.LogStackTrace(ErrorLevel.ERROR,
                    $"invalid parameters: unit {engine.Name} has an invalid sample rate: {sampleRate}", 0, 5);
                return ErrorCodes.InvalidParameters;
            }

            // Spins until the engine reports a valid average voltage, because most of the load
            // figures below are derived from AvgVoltage.
            while (!engine.AvgVoltageIsValid)
            { }
            double amps = 0, watts = 0;
            // Turns each test type's load into amps and watts for the limit check. For example, at
            // AvgVoltage 12 a 2-ohm resistance gives 6 A and 72 W, and a 60 W power load gives 5
            // A.
            switch (Program.g_HandsFreeTestInfo.TypeData.Type)
            {
                case TestType.Discharge:
                    mygraphType = ((TestInfo.DischargeTestTypeData)Program.g_HandsFreeTestInfo.TypeData).GraphType;
                    amps = ((TestInfo.DischargeTestTypeData)Program.g_HandsFreeTestInfo.TypeData).Current;
                    watts = engine.AvgVoltage * amps;
                    break;
                case TestType.MultipleDischarge:
                    var dischargeTest = (TestInfo.MultipleDischargeTestTypeData)Program.g_HandsFreeTestInfo.TypeData;
                    mygraphType = ((TestInfo.MultipleDischargeTestTypeData)Program.g_HandsFreeTestInfo.TypeData).GraphType;
                    mygraphType = GraphType.Minutes;
                    // Multiple discharge is checked against its largest step current, MaxAmps.
                    amps = dischargeTest.MaxAmps;
                    watts = engine.AvgVoltage * amps;
                    break;
                case TestType.DutyCycle:
                    var dutyTest = (TestInfo.DutyCycleTestTypeData)Program.g_HandsFreeTestInfo.TypeData;
                    mygraphType = dutyTest.GraphType;
                    var paramType = dutyTest.LoadType;
                    switch (paramType)
                    {
                        case ParamType.Current:
                            amps = dutyTest.Load;
                            watts = engine.AvgVoltage * amps;
                            break;
                        case ParamType.Resistance:
                            // A resistance load converts to current by Ohm's law at the present
                            // average voltage.
                            amps = engine.AvgVoltage / dutyTest.Load;
                            watts = engine.AvgVoltage * amps;
                            break;
                        case ParamType.Power:
                            amps = dutyTest.Load / engine.AvgVoltage;
                            watts = dutyTest.Load;
                            break;
                    }
                    break;
                case TestType.ConstantPower:
                    mygraphType = ((TestInfo.ConstantPowerTestTypeData)Program.g_HandsFreeTestInfo.TypeData).GraphType;
                    watts = ((TestInfo.ConstantPowerTestTypeData)Program.g_HandsFreeTestInfo.TypeData).Power;
                    // Constant power uses the cutoff voltage instead of the present voltage,
                    // giving the current needed at the end of discharge. For example, 60 W with a
                    // 10 V cutoff gives 6 A.
                    amps = watts / Program.g_HandsFreeTestInfo.TestCutoffVolts;
                    break;
                case TestType.ConstantResistance:
                    mygraphType = ((TestInfo.ConstantResistanceTestTypeData)Program.g_HandsFreeTestInfo.TypeData).GraphType;
                    amps = engine.AvgVoltage / ((TestInfo.ConstantResistanceTestTypeData)Program.g_HandsFreeTestInfo.TypeData).Resistance;
                    watts = engine.AvgVoltage * amps;
                    break;
                case TestType.ChargeDischarge:
                    mygraphType = ((TestInfo.ChargeDischargeTestTypeData)Program.g_HandsFreeTestInfo.TypeData).GraphType;
                    amps = ((TestInfo.ChargeDischargeTestTypeData)Program.g_HandsFreeTestInfo.TypeData).Current;
                    watts = engine.AvgVoltage * amps;
                    break;
                case TestType.PowerProfile:
                    mygraphType = ((TestInfo.PowerProfileTestTypeData)Program.g_HandsFreeTestInfo.TypeData).GraphType;
                    // A power profile enters the limit check with zero load.
                    amps = 0;
                    watts = 0;
                    break;
                case TestType.QuickTest:
                    mygraphType = ((TestInfo.QuickTestTypeData)Program.g_HandsFreeTestInfo.TypeData).GraphType;
                    amps = ((TestInfo.QuickTestTypeData)Program.g_HandsFreeTestInfo.TypeData).Current;
                    watts = engine.AvgVoltage * amps;
                    break;
                case TestType.TimedDischarge:
                    mygraphType = ((TestInfo.TimedDischargeTestTypeData)Program.g_HandsFreeTestInfo.TypeData).graphType;
                    amps = ((TestInfo.TimedDischargeTestTypeData)Program.g_HandsFreeTestInfo.TypeData).current;
                    watts = engine.AvgVoltage * amps;
                    break;
                case TestType.Dynamic:
                    var dynamicTest = Program.g_HandsFreeTestInfo.TypeData as TestInfo.DynamicTestTypeData;
                    mygraphType = dynamicTest.GraphType;
                    switch (dynamicTest.LoadType)
                    {
                        case ParamType.Current:
                            amps = dynamicTest.getCurrentLoad();
                            watts = engine.AvgVoltage * amps;
                            break;
                        case ParamType.Resistance:
                            amps = engine.AvgVoltage / dynamicTest.getCurrentLoad();
                            watts = engine.AvgVoltage * amps;
                            break;
                        case ParamType.Power:
                            amps = dynamicTest.getCurrentLoad() / engine.AvgVoltage;
                            watts = dynamicTest.getCurrentLoad();
                            break;
                    }
                    break;
                default:
                    // CriticalError set here can still be replaced below. For example, 999 above
                    // the limits turns it into PowerExceeded.
                    mygraphType = GraphType.Minutes;
                    amps = 999;
                    watts = 999; //fail so that user is warned of load being too much
                    intRet = ErrorCodes.CriticalError;
                    break;
            }

            double MaXwattage, MaXamps;
            // With amplifier type NA both limits are 0. Because amps >= 0 always holds, the limit
            // check below then replaces CriticalError with PowerExceeded.
            if (Program.g_HandsFreeTestInfo.PowerAmpType == PowerAmpType.NA)
            {
                MaXwattage = 0;
                MaXamps = 0;
                intRet = ErrorCodes.CriticalError;
            }
            else
            {
                // The current limit is the engine's MaxCurrent times the amplifier gain. For
                // example, 40 A with a gain of 2 allows up to, but not including, 80 A.
                MaXamps = engine.MaxCurrent * TestInfo.GetAmplifierGain(Program.g_HandsFreeTestInfo.PowerAmpType);
                MaXwattage = engine.GetMaxWattage(Program.g_HandsFreeTestInfo.PowerAmpType);
            }
            // Watts may equal the maximum but amps may not. With MaXamps 40, a 40 A load fails and
            // 39.9 A passes.
            if (watts > MaXwattage || amps >= MaXamps)
            {
                intRet = ErrorCodes.PowerExceeded;
            }

            // Only EngineMPUSB engines satisfy the CBA4 requirement. The message box is modal even
            // in a hands-free run.
            if (Program.g_HandsFreeTestInfo.RequiresCBA4 && !(engine is EngineMPUSB))
            {
                const string message = "CBA4 required";
                MessageBox.Show(message);
                Program.g_Logger.LogStackTrace(ErrorLevel.ERROR, "invalid parameters: " + message, 0, 5);
                intRet = ErrorCodes.InvalidParameters;
            }

            // The license is checked against the engine's current operating mode.
            if (!Program.g_HandsFreeTestInfo.IsLicenseValid(engine.OperatingMode))
            {
                var message = IXMENEX.Properties.Resources.FrmMain_HandsFreeTest_ProRequired;
                MessageBox.Show(message);
                Program.g_Logger.LogStackTrace(ErrorLevel.ERROR, "invalid parameters: " + message, 0, 5);
                intRet = ErrorCodes.InvalidParameters;
            }

            // Only a fully valid setup starts the test. Application.Run(this) then runs the
            // message loop until this form closes, so this method must be called before any other
            // message loop is running on this thread.
            if (intRet == ErrorCodes.Ok)
            {
                panel.NewTest(true, false);
                Application.Run(this);

                // Only the two temperature stop reasons change the return code; any other stop
                // returns Ok.
                var stopReason = panel.WhyStopLast;

                if (stopReason == StopReasons.InternalTemp)
                {
                    intRet = ErrorCodes.HighIntTemp;
                }
                if (stopReason == StopReasons.BatteryTemp)
                {
                    intRet = ErrorCodes.HighExtTemp;
                }
            }

            return intRet;
        }

        /// <summary>
        /// Forwards form-level key presses to the selected panel's chart so chart key handling
        /// works regardless of which control has focus.
        /// </summary>
        private void frmKeyDown(object sender, KeyEventArgs e)
        {
            if (dpMain.SelectedCBAPanel != null)
            {
                dpMain.SelectedCBAPanel.chtData_KeyDown(sender, e);
            }
        }

        private void frmKeyUp(object sender, KeyEventArgs e)
        {
            if (dpMain.SelectedCBAPanel != null)
            {
                dpMain.SelectedCBAPanel.chtData_KeyUp(sender, e);
            }
        }


        /// <summary>
        /// Rebuilds the menu from the selected panel's tests each time it opens. Each item's click
        /// handler captures its own test through the foreach variable and only logs that test's
        /// name.
        /// </summary>
        private void rbndropChart_SelectSeries_DropDown(object sender, EventArgs e)
        {
            var showMy = (RibbonMenu)sender;
            if (dpMain.SelectedCBAPanel == null)
                return;
            var tests = dpMain.SelectedCBAPanel.GetTests();

            showMy.Items.Clear();
            foreach (TestInfo test in tests)
            {
                var rbtn = new RibbonButton();
                rbtn.Text = test.Name;
                rbtn.Click += (_sender, _e) =>
                {
                    Program.g_Logger.WriteLine(ErrorLevel.DEBUG, string.Format("clicked: {0}", test.Name));
                };

                showMy.Items.Add(rbtn);
            }
        }

        public void OnPanelSeriesUpdated()
        {
            // this routine 'fixes' only tricky situation of initial power up being invisible to .Net debugger.
            // if not there, program crashes.
            try
            {
                if (rbnGroupSeries == null)
                {
                    return;
                }
            }
            catch (NullReferenceException nre)
            {
                return;
            }
            try
            {
                // With no panel selected the group caption falls back to "Test (None Selected)".
                if (dpMain.SelectedCBAPanel == null)
                {
                    if (rbnGroupSeries == null)
                    {
                        return;
                    }
                    rbnGroupSeries.Text = "Test (None Selected)";
                    return;
                }

                // -1 means no series is selected. The chart holds each test's series followed by
                // one series per cell when the test has a cell reader, so the selected series is
                // stepped back over each test's series to find its test in GetTests().
                var seriesIndex = dpMain.SelectedCBAPanel.GetCurrentSeriesIndex();
                var tests = dpMain.SelectedCBAPanel.GetTests();
                var selectedIndex = -1;
                // Example: test A has a cell reader and 4 cells, so it owns 5 series, and test B
                // has none. Series 4 gives 4-5=-1, which stops on A. Series 5 gives 0 and then -1,
                // which stops on B. The loop never passes the last test, and an empty list leaves
                // -1.
                while (seriesIndex >= 0 && selectedIndex < tests.Count - 1)
                {
                    selectedIndex++;
                    seriesIndex -= 1 + (tests[selectedIndex].CellReaderSerial != 0 ? tests[selectedIndex].BatteryCells : 0);
                }

                if (selectedIndex != -1)
                {
                    rbnGroupSeries.Text = "Test (" + tests[selectedIndex].Name + ")";
                }
                else
                {
                    rbnGroupSeries.Text = "Test (None Selected)";
                }
            }
            catch (NullReferenceException nre)
            {

            }
        }

        /// <summary>
        /// The chart ribbon buttons below each pass their sender and args to the matching handler
        /// on the selected panel, and do nothing when no panel is selected.
        /// </summary>
        private void rbnbtnChart_HideTest_Click(object sender, EventArgs e)
        {
            if (dpMain.SelectedCBAPanel == null)
            {
                return;
            }
            dpMain.SelectedCBAPanel.hideTestToolStripMenuItem_Click(sender, e);
        }

        private void rbnbtnChart_HideOtherTests_Click(object sender, EventArgs e)
        {
            if (dpMain.SelectedCBAPanel == null)
            {
                return;
            }
            dpMain.SelectedCBAPanel.hideOtherTestsToolStripMenuItem_Click(sender, e);
        }

        private void rbnbtnChart_UnhideAllTests_Click(object sender, EventArgs e)
        {
            if (dpMain.SelectedCBAPanel == null)
            {
                return;
            }
            dpMain.SelectedCBAPanel.unhideAllTestsToolStripMenuItem_Click(sender, e);
        }

        private void rbnbtnChart_DeleteTest_Click(object sender, EventArgs e)
        {
            if (dpMain.SelectedCBAPanel == null)
            {
                return;
            }
            dpMain.SelectedCBAPanel.cmSeriesDelete_Click(sender, e);
        }

        private void rbnbtnChart_TestProperties_Click(object sender, EventArgs e)
        {
            if (dpMain.SelectedCBAPanel == null)
            {
                return;
            }
            dpMain.SelectedCBAPanel.cmSeriesProperties_Click(sender, e);
        }

        private void rbnbtnChart_ChartProperties_Click(object sender, EventArgs e)
        {
            if (dpMain.SelectedCBAPanel == null)
            {
                return;
            }
            dpMain.SelectedCBAPanel.cmChartProperties_Click(sender, e);
        }

        private void rbnbtnChart_SmoothenCurve_Click(object sender, EventArgs e)
        {
            if (dpMain.SelectedCBAPanel == null)
            {
                return;
            }
            dpMain.SelectedCBAPanel.SmoothenCurve_Click(sender, e);
        }

        /// <summary>
        /// Each web button opens a fixed page through Program.DirectToWeb.
        /// </summary>
        public void rbnbtnWeb_SoftwareUpdate_Click(object sender, EventArgs e)
        {
            Program.DirectToWeb(@"http://www.vendor.example/kb_view_topic.php?id=OT39");
        }

        public void rbnbtnWeb_Support_Click(object sender, EventArgs e)
        {
            Program.DirectToWeb(@"http://www.vendor.example/contactEmail.php?dept=ts");
        }

        public void rbnbtnWeb_Repair_Click(object sender, EventArgs e)
        {
            Program.DirectToWeb(@"http://www.vendor.example/rma.php");
        }

        private void rbnbtnWeb_Tutorials_Click(object sender, EventArgs e)
        {
            Program.DirectToWeb(@"http://www.vendor.example/content.php?page=tutorials");
        }

        /// <summary>
        /// Only writes a debug log line.
        /// </summary>
        private void rbnbtnTools_TestBtn_Click(object sender, EventArgs e)
        {
            Program.g_Logger.WriteLine(ErrorLevel.DEBUG, "Hidden Test button!");
        }

        /// <summary>
        /// Needs a selected panel. After a detected fault is reported, the alarm is cleared so the
        /// next detection starts fresh.
        /// </summary>
        private void __TestBtn_TestJaggies()
        {
            dpMain.SelectedCBAPanel.DetectJaggies();
            if (dpMain.SelectedCBAPanel.AlarmDetectedJaggies)
            {
                Program.WarnUser(this, "Boo! You got some Jaggy wires!");
                dpMain.SelectedCBAPanel.ClearAlarmDetectedJaggies();
            }
            else
            {
                Program.NotifyUser(this, "Your wires are good!", MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Updates the live data of the selected tab only, on the UI thread.
        /// </summary>
        private void reportLiveDataOnSelectedTab(object state)
        {
            // Invoke blocks the calling thread until the update finishes on the UI thread. The
            // handle check avoids Invoke before the window exists, and a disposal racing the call
            // ends in the silent ObjectDisposedException catch.
            try
            {
                var isHandleCreated1 = IsHandleCreated;
                if (IsHandleCreated && _ShouldWorkerUpdateSelectedTabData())
                {
                    // Synchronous call back to UI thread
                    this.Invoke(new MethodInvoker(OnLiveDataOnSelectedTabUpdate));
                }
            }
            catch (ObjectDisposedException ode)
            {
                // removes a lot of visible trace info
            }
            catch (Exception ex)
            {
                Program.g_Logger.LogStackTrace(ErrorLevel.ERROR, "live data: timer raised: " + ex.ToString(), 0, 5);

            }
        }

        /// <summary>
        /// Repeats the check on the UI thread because the selection can change before the call
        /// arrives. It prefers the panel's own engine, then the first known engine, and otherwise
        /// hides the live data.
        /// </summary>
        private void OnLiveDataOnSelectedTabUpdate()
        {
            try
            {
                if (!_ShouldWorkerUpdateSelectedTabData()) { return; }


                if (dpMain.SelectedCBAPanel.NullableEngine != null)
                {
                    dpMain.SelectedCBAPanel.UpdateLiveDataFromEngine(dpMain.SelectedCBAPanel.NullableEngine);
                }
                else if (Program.Engines.Count != 0 && dpMain.SelectedCBAPanel.NullableEngine == null)
                {
                    dpMain.SelectedCBAPanel.UpdateLiveDataFromEngine(Program.Engines[0]);
                }
                else
                {
                    dpMain.SelectedCBAPanel.HideLiveData();
                }
            }
            catch (Exception ex)
            {
                Program.g_Logger.LogStackTrace(ErrorLevel.ERROR, "OnLiveDataOnSelectedTabUpdate" + ex.ToString(), 0, 5);
            }
        }

        /// <summary>
        /// Returns true only for a selected panel with no engine or with a paused engine. No panel,
        /// or an engine in any other state, returns false.
        /// </summary>
        private bool _ShouldWorkerUpdateSelectedTabData()
        {
            if (dpMain.SelectedCBAPanel == null) { return false; }
            if (dpMain.SelectedCBAPanel.NullableEngine == null) { return true; }
            if (dpMain.SelectedCBAPanel.NullableEngine.TestState == TestState.Paused) { return true; }
            return false;
        }

        /// <summary>
        /// False when the preferences form has never been created.
        /// </summary>
        public bool PrefWorkingDirectoryChanged()
        {
            if (_frmPrefs == null) { return false; }
            return _frmPrefs.WorkingDirectoryChanged;
        }

        /// <summary>
        /// Assumes _frmPrefs exists, which a true result from PrefWorkingDirectoryChanged
        /// guarantees.
        /// </summary>
        public void DisalarmPrefWorkingDirectoryChanged()
        {
            _frmPrefs.WorkingDirectoryChanged = false;
        }

        private void FrmMain_Load(object sender, System.EventArgs e)
        {
            // offMain is declared first so the callback can dispose its own timer. The first tick
            // comes after 1000 ms and the timer is disposed after it, so normally it runs once.
            // g_onceNotifyUpdate still stops a second prompt if another tick arrives first.
            System.Threading.Timer offMain = null;
            offMain = new System.Threading.Timer((obj) =>
            {
                try
                {
                    this.Invoke(new MethodInvoker(() =>
                {
                    if (Program.g_onceNotifyUpdate)
                    {
                        Program.g_onceNotifyUpdate = false;
                        string updateMessage = null;
                        // Asks only when warnings are enabled and an update is found. The toggle
                        // turns off future warnings, and Yes downloads and launches the update.
                        if (Program.g_AppSettings.WarnOnNewSoftwareVerAvailable && this._DoNotifySoftwareUpdate(out updateMessage))
                        {
                            bool all, result;
                            result = (DialogResult.Yes == Program.TogglePromptUser(this, updateMessage, out all));
                            Program.g_AppSettings.WarnOnNewSoftwareVerAvailable = !all;
                            if (result)
                                frmAbout.DownloadAndLaunchSWUpdate(this);
                        }
                    }
                }));
                }
                catch (Exception ex)
                {
                    Program.g_Logger.WriteLine(ErrorLevel.WARNING, "could not notify user of update: " + ex.ToString());
                }
                offMain.Dispose();
            }, null, 1000, 2000);
        }

        /// <summary>
        /// Reads the argument string carried in the message's LParam as CopyData and opens it only
        /// once the dock is loaded; otherwise it is dropped. It then restores the window state and
        /// size that FrmMain_Resize last recorded.
        /// </summary>
        private void Application_ArgumentReceived(Message m)
        {
            CopyData copy = (CopyData)m.GetLParam(typeof(CopyData));
            string args = copy.lpData;
            if (_dockLoaded)
                OpenFile(args);
            this.WindowState = previousState;
            this.Width = previousWidth;
            this.Height = previousHeight;
        }

        /// <summary>
        /// Returns true with a prompt text only when ShouldUpdateSW says to notify and reports the
        /// update as ignorable; in every other case s stays empty.
        /// </summary>
        bool _DoNotifySoftwareUpdate(out string s)
        {
            s = "";
            System.Version _this, _that;
            bool ignorable;
            var pleaseNotifyAgain = frmAbout.ShouldUpdateSW(out ignorable, out _this, out _that);
            if (!pleaseNotifyAgain) return false;

            if (!ignorable) return false;
            s = string.Format("A new update is available!\n\nYour current version is {0}.\nDo you want to install version {1}?", _this, _that);
            return true;
        }

        /// <summary>
        /// File drag-and-drop on the dock is handled by FrmCBAPanel's static helpers.
        /// </summary>
        private void dpMain_DragEnter(object sender, DragEventArgs e)
        {
            FrmCBAPanel.AllowFileDrop_DragEnter(sender, e);
        }

        private void dpMain_DragDrop(object sender, DragEventArgs e)
        {
            FrmCBAPanel.AllowFileDrop_DragDrop(sender, e);
        }

        /// <summary>
        /// From another thread it re-calls itself through Invoke and waits; the UI-thread pass then
        /// sets the Start button's large image.
        /// </summary>
        public void setPauseButtonImage(Image image)
        {
            if (this.InvokeRequired)
            {
                var c = new startButtonInvoker(setPauseButtonImage);
                this.Invoke(c, new object[] { image });
            }
            else
            {
                this.rbnbtnTest_Start.LargeImage = image;
            }
        }

        /// <summary>
        /// Requires a selected panel; it opens a TestForm over that panel's status data and then
        /// forces a relayout.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            var f = new TestForm(dpMain.SelectedCBAPanel._StatusData);
            f.Show();

            dpMain.SelectedCBAPanel._StatusData.Refresh();
            dpMain.SelectedCBAPanel._StatusData.ResumeLayout();
            dpMain.SelectedCBAPanel._StatusData.PerformLayout();
        }

        private void button2_Click(object sender, EventArgs e)
        {
            this.dpMain.SelectedCBAPanel._StatusData.SetFieldValueAndShow("Ω", "TEST");
            this.dpMain.SelectedCBAPanel.testFlag = true;
        }

        private void FrmMain_ResizeEnd(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// When the form changes size adjust the size of the contents.
        /// </summary>
        private void FrmMain_Resize(object sender, EventArgs e)
        {
            // Minimized sizes are not recorded, so the values saved here are always the last
            // visible size.
            if (this.WindowState == FormWindowState.Minimized)
                return;

            previousState = this.WindowState;
            previousHeight = this.Height;
            previousWidth = this.Width;

            if (dpMain.SelectedTab != null)
            {
                // Resize all the panels along with the main one
                foreach (FrmCBAPanel item in dpMain.TabPages)
                {
                    item.setChartHeight(((FrmCBAPanel)dpMain.SelectedTab).getChartHeight());
                }
            }
            this.dpMain.ScrollToSelectedTab();
        }

        private void rbnButtonFolderExport_Click(object sender, EventArgs e)
        {
            var dialog = new FolderBrowserDialog();
            var result = dialog.ShowDialog();

            if (result == DialogResult.Cancel)
                return;

            // Only .bt2 files directly in the chosen folder are read, not subfolders. An empty
            // folder ends the export before asking for a file name.
            var files = Directory.GetFiles(dialog.SelectedPath, "*.bt2");
            if (files.Length == 0)
                return;


            var o = new SaveFileDialog
            {
                AddExtension = true,
                AutoUpgradeEnabled = true,
                CheckPathExists = true,
                DefaultExt = ".csv",
                InitialDirectory = dialog.SelectedPath,
                FileName = "FolderExport.csv",
                Filter = "Comma Seperated files (*.csv)|*.csv",
                FilterIndex = 1,
                OverwritePrompt = true,
                Title = "Export Folder Summary"
            };

            if (o.ShowDialog() != DialogResult.OK)
                return;

            // Create a stream for writing data to csv file
            var fileStream = new FileStream(o.FileName, FileMode.Create, FileAccess.Write, FileShare.None);
            // FileMode.Create replaces an existing file, and FileShare.None keeps it locked until
            // sw.Close.
            var sw = new StreamWriter(fileStream);

            sw.WriteLine("File,Test Number,Battery Type,Battery Capacity,Battery Cells,Test Type,Test Runtime(s),Tested Capacity(Ah),Other");

            foreach (var file in files)
            {
                var tests = new Tests();
                var doc = new XmlDocument();
                doc.XmlResolver = null;
                try
                {
                    // Files that are not valid XML are skipped. With XmlResolver null, external
                    // resources referenced by the file are not fetched.
                    doc.Load(file);
                }
                catch (XmlException)
                {
                    continue;
                }

                XmlNode node = doc.DocumentElement;
                // The absolute path /CBATest/Tests is read, so a file without that element adds no
                // rows.
                XmlNode node2 = node.SelectSingleNode("/CBATest/Tests");
                if (node2 != null)
                {
                    var t = new Tests();
                    t.FromXml(node2);

                    int n = 0;
                    foreach (TestInfo test in t)
                    {
                        // Only discharge tests get text in the Other column; any other type leaves
                        // it blank.
                        var passfail = "";
                        if ((test.TypeData as TestInfo.DischargeTestTypeData)?.PassFail == true)
                            passfail = "FAIL";
                        else if ((test.TypeData as TestInfo.DischargeTestTypeData)?.PassFail == false)
                            passfail = "PASS";

                        if (test.TypeData is TestInfo.InternalResistanceTestTypeData)
                        {
                            // Changes only the loaded copy, so the Test Type column reads
                            // InternalResistance for that test.
                            test.TypeData.Type = TestType.InternalResistance;
                        }
                        // n restarts at 1 for each file, numbering tests in file order.
                        n++;
                        sw.WriteLine($"{Path.GetFileName(file)},{n},{test.BatteryType},{test.BatteryCapacity},{test.BatteryCells},{test.TypeData.Type},{test.TestTime},{test.TestedCapacity},{passfail}");
                    }
                }
            }

            // Closing the writer flushes it and closes the underlying FileStream.
            sw.Close();
        }

        private void ribbonGroup17_DialogLauncherClick(object sender, EventArgs e)
        {

        }

        private void ribBtnPrintCurrentTest_Click(object sender, EventArgs e)
        {
            try
            {
                // Warns and stops when no printer is installed.
                if (PrinterSettings.InstalledPrinters.Count == 0)
                {
                    Program.WarnUser(this, IXMENEX.Properties.Resources.FrmMain_mnuFilePrint_Msg);
                    return;
                }

                var panel = dpMain.SelectedTab as FrmCBAPanel;
                if (panel == null)
                    return;

                Cursor = System.Windows.Forms.Cursors.WaitCursor;
                // The document and dialog are created once and reused, so printer choices carry
                // over between prints.
                if (_printDocument == null)
                    _printDocument = new PrintDocument();

                if (_printDialog == null)
                    _printDialog = new PrintDialog
                    {
                        UseEXDialog = true
                    };
                _printDialog.Document = _printDocument;

                var result = _printDialog.ShowDialog(this);
                if (result == DialogResult.Cancel)
                    return;

                try
                {
                    // Other tests are hidden so only the current one prints. The inner finally
                    // unhides all tests even if printing throws, including any that were hidden
                    // beforehand.
                    dpMain.SelectedCBAPanel.hideOtherTestsToolStripMenuItem_Click(sender, null);
                    panel.AttachOnePrintDoc(_printDocument);
                    _printDocument.Print();
                }
                finally
                {
                    panel.DetachOnePrintDoc(_printDocument);
                    dpMain.SelectedCBAPanel.unhideAllTestsToolStripMenuItem_Click(sender, null);
                }
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
            finally
            {
                // Restores the cursor on every path, including a cancelled dialog.
                Cursor = System.Windows.Forms.Cursors.Default;
            }
        }
        public void closeTab(C1DockingTabPage toClose)
        {
            // Removes the tab page from the dock; Controls.Remove does not dispose it.
            this.dpMain.Controls.Remove(toClose);
        }
        public void forceTabSize()
        {
            if (this.dpMain.SelectedTab != null)
            {
                // Sizes the selected tab to the primary screen's width and to its height less 235
                // pixels.
                this.dpMain.SelectedTab.Size = new System.Drawing.Size(Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height - 235);
            }
        }
        public void debugChartInfo(int pan, double zoom)
        {
            // Shows chart pan and zoom values as the texts of ribbon buttons.
            rbnbtnSelectPan.Text = pan.ToString();
            rbnbtnZoomIn.Text = zoom.ToString();
            rbnbtnView_ZoomIn.Text = zoom.ToString();

        }
        public void debugZoom(double zoom)
        {
            rbnbtnZoomIn.Text = zoom.ToString();
            rbnbtnView_ZoomIn.Text = zoom.ToString();
        }

        private void rbnbtnTest_ExtendTest_Click(object sender, EventArgs e)
        {
            if (dpMain.SelectedCBAPanel == null)
            {
                return;
            }
            // Needs confirmation with OK and an engine chosen by prompt or the first available
            // one; either refusal leaves the test unchanged.
            var message = "Are you sure you want to extend the currently selected test?";
            if (Program.PromptUser(Program.g_frmMain, message, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) != DialogResult.OK)
                return;

            CBAEngine useEngine;
            if (!this._FindEngineByPromptOrFirstAvailable(out useEngine))
            {
                return;
            }
            dpMain.SelectedCBAPanel.ExtendTest(useEngine);
        }

        private void rbnbtnView_SelectZoom_Click(object sender, EventArgs e)
        {
            // Switches the chart between pan and zoom selection modes.
            this.toggleSelectPan();
        }

        private void dpMain_TabPageClosed(object sender, C1.Win.C1Command.TabPageEventArgs e)
        {
            // After a tab closes, the newly selected panel refreshes its test state.
            if (dpMain.SelectedCBAPanel == null) { return; }
            dpMain.SelectedCBAPanel.SetTestState();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Designer components are disposed only on an explicit Dispose. The device observer is
            // disposed and nulled on every call, so a repeat call skips it, and StopAllEngines
            // also runs each time.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            // dispose of the observer
            try
            {
                if (m_ConnectEngine != null)
                {
                    m_ConnectEngine.Dispose();
                    m_ConnectEngine = null;
                }
            }
            catch (Exception ex)
            {
                Program.g_Logger.WriteLine(ErrorLevel.ERROR, ex.ToString());
            }
            // Stop all the engines
            Program.StopAllEngines();

            base.Dispose(disposing);
        }
    }
}

/*
 * Prints the panel's tests page by page, builds the panel's status controls and chart defaults,
 * attaches engines to and detaches them from the panel, and refreshes the status area from live
 * readings. The print document raises doc_PrintPage once per page, and the method keeps its place
 * between calls in _printPage and _printTest. The private ConnectEngine(eng, ref slot) and
 * DisconnectEngine(ref slot) do the work for three engine slots. The public wrappers copy a slot
 * property into a local, pass it by reference, write it back and mirror it into
 * m_EngineUpdateStates at index 0, 1 or 2. UpdateStatusText combines the current test's type data,
 * the engine's test state and the chart's selected series to decide which status fields to fill,
 * switch or clear.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.C1Command;
using System.Collections.Generic;
using IXMENEX.Charting;
using System.Drawing.Printing;
using System.IO;
using System.Text;
using System.Globalization;
using System.Xml.Serialization;

namespace IXMENEX
{
    //<summary>
    // Printing
    // Data Updates
    // Status bar
    // Connect/Disconnect
    //</summary>
    internal partial class FrmCBAPanel : C1.Win.C1Command.C1DockingTabPage
    {
        /// <summary>
        /// Draws one page of a print job. The first page holds the chart, and each page holds the
        /// optional title followed by as many test blocks as fit. When a block does not fit, the
        /// method sets HasMorePages so the print document calls it again. The next call resumes
        /// from _printTest. When the last test has been drawn, both counters go back to their first
        /// values so the next print or preview starts over from the chart.
        /// </summary>
        void doc_PrintPage(object sender, PrintPageEventArgs e)
        {
            // The sender is needed only to ask its print controller whether this is a preview, and
            // that flag is passed on to the chart drawing.
            PrintDocument doc = (PrintDocument)sender;
            System.Drawing.Font titlefont;
            System.Drawing.Font dataFont;
            // Fonts are created on every page and disposed in the finally block at the end of the
            // method. If creating the Arial fonts throws, Tahoma fonts of the same sizes and
            // styles are used instead.
            try
            {
                titlefont = new Font("Arial", 12, FontStyle.Bold, GraphicsUnit.Point);
                dataFont = new Font("Arial", 10, FontStyle.Regular, GraphicsUnit.Point);
            }
            catch (Exception)
            {
                titlefont = new Font("Tahoma", 12, FontStyle.Bold, GraphicsUnit.Point);
                dataFont = new Font("Tahoma", 10, FontStyle.Regular, GraphicsUnit.Point);
            }
            float titleHeight = titlefont.GetHeight(e.Graphics);
            float dataHeight = dataFont.GetHeight(e.Graphics);
            float currentHeight = titleHeight + dataHeight * 8;

            float xMargin; // x start offset
            float yMargin; // y start offset
            string Title; // optional, from settings

            // MarginBounds is in hundredths of an inch, which matches the Display unit of a
            // printer Graphics. The offset computed from PrinterUnitConvert below can therefore be
            // added to it directly.
            xMargin = e.MarginBounds.X;
            yMargin = e.MarginBounds.Y;
            Title = Program.g_AppSettings.PrintTitle;
            // A non-empty title is centred within the margins. For a margin box 650 units wide and
            // a title measuring 200, drawing starts 225 units right of the left margin. Two title
            // heights are then reserved below it before anything else is drawn.
            if (!Title.Equals(""))
            {
                SizeF stringSize = e.Graphics.MeasureString(Title, titlefont);
                e.Graphics.DrawString(Title, titlefont, Brushes.Black, xMargin + ((e.MarginBounds.Width - stringSize.Width) / 2), yMargin);
                yMargin += titleHeight * 2;
            }
            try
            {
                // _printPage is 1 on the first call of a job and after every completed job, so
                // only the first page carries the chart. The chart's height is two thirds of its
                // width: a width of 650 gives 433 after the int cast. One title height of gap is
                // left under the chart's frame.
                if (_printPage == 1)
                {
                    Rectangle r = new Rectangle();
                    r.X = e.MarginBounds.X;
                    r.Width = e.MarginBounds.Width;
                    r.Y = (int)yMargin;
                    Rectangle graphRect = r;
                    graphRect.Height = (int)((graphRect.Width * 2f) / 3f);
                    DrawChart(e.Graphics, graphRect, doc.PrintController.IsPreview);
                    e.Graphics.DrawRectangle(System.Drawing.Pens.Black, graphRect);
                    yMargin = yMargin + graphRect.Height + titleHeight;
                } // 1st page include Test's Chart
                while (_printTest < _tests.Count)
                {
                    // The fit check uses the panel's _testType for every test, not each test's own
                    // t.TypeData.Type. BlockHeight uses the largest listed height for types it
                    // does not list.
                    float nextHeight = yMargin + BlockHeight(titleHeight, dataHeight, _testType);
                    // The fit check runs before any drawing. A block that would end past
                    // MarginBounds.Bottom is left whole for the next page, and because _printTest
                    // has not been advanced, the next call starts with that same test.
                    if (nextHeight > e.MarginBounds.Bottom)
                        break;  // not enough room

                    TestInfo t = _tests[_printTest];

                    // The yMargin pointer is moved along for each of the info items
                    xMargin = e.MarginBounds.Right - _StatusData.Width;
                    // The status control's image is placed so that its right edge meets the right
                    // margin, level with the test name that is drawn next at the left margin.
                    e.Graphics.DrawImage(_StatusData.getImage(), xMargin, yMargin);
                    xMargin = e.MarginBounds.Left;
                    e.Graphics.DrawString(t.Name + ":", titlefont, System.Drawing.Brushes.Black, xMargin, yMargin);
                    // Detail lines are indented from the left margin by 250 thousandths of an
                    // inch, converted to Display units: 0.25 inch is 25 hundredths. The name line
                    // keeps the unindented left margin.
                    xMargin = e.MarginBounds.Left + System.Drawing.Printing.PrinterUnitConvert.Convert(250, System.Drawing.Printing.PrinterUnit.ThousandthsOfAnInch, System.Drawing.Printing.PrinterUnit.Display);
                    // The name line advances the position by one title height. Every detail line
                    // after it advances by one data height.
                    yMargin += titleHeight;
                    e.Graphics.DrawString("Description: " + t.Description, dataFont, System.Drawing.Brushes.Black, xMargin, yMargin);
                    yMargin += dataHeight;
                    e.Graphics.DrawString("Started At: " + t.DateStarted.ToString("d") + " " + t.DateStarted.ToString("t"), dataFont, System.Drawing.Brushes.Black, xMargin, yMargin);
                    yMargin += dataHeight;

                    // Each test type adds its own settings lines here. The ChargeDischarge and
                    // PowerProfile cases put a CRLF inside one string and then advance by two data
                    // heights, so the next line does not overlap the second line. ChargeMonitor
                    // has no case and adds nothing here.
                    switch (t.TypeData.Type)
                    {
                        case TestType.Discharge:
                            // The direct casts in these cases throw InvalidCastException if
                            // TypeData is not the class that matches Type. Such an exception is
                            // caught by the outer catch, which stops drawing for this page.
                            TestInfo.DischargeTestTypeData td = (TestInfo.DischargeTestTypeData)t.TypeData;
                            e.Graphics.DrawString("Discharge Rate: " + td.Current.ToString("0.00") + " A", dataFont, System.Drawing.Brushes.Black, xMargin, yMargin);
                            yMargin += dataHeight;
                            break;
                        case TestType.MultipleDischarge:
                            e.Graphics.DrawString("Multiple Discharge", dataFont, System.Drawing.Brushes.Black, xMargin, yMargin);
                            yMargin += dataHeight;
                            break;
                        case TestType.DutyCycle:
                            TestInfo.DutyCycleTestTypeData td5 = (TestInfo.DutyCycleTestTypeData)t.TypeData;
                            e.Graphics.DrawString("Period On: " + td5.PeriodOn.ToString("0") + " sec Off: " + td5.PeriodOff.ToString("0") + " sec", dataFont, System.Drawing.Brushes.Black, xMargin, yMargin);
                            yMargin += dataHeight;
                            break;
                        case TestType.ConstantPower:
                            TestInfo.ConstantPowerTestTypeData td4 = (TestInfo.ConstantPowerTestTypeData)t.TypeData;
                            e.Graphics.DrawString("Target Power: " + td4.Power.ToString("0.00") + " Watts", dataFont, System.Drawing.Brushes.Black, xMargin, yMargin);
                            yMargin += dataHeight;
                            break;
                        case TestType.ConstantResistance:
                            TestInfo.ConstantResistanceTestTypeData td3 = (TestInfo.ConstantResistanceTestTypeData)t.TypeData;
                            e.Graphics.DrawString("Target Resistance: " + td3.Resistance.ToString("0.0") + " Ohms", dataFont, System.Drawing.Brushes.Black, xMargin, yMargin);
                            yMargin += dataHeight;
                            break;
                        case TestType.ChargeDischarge:
                            TestInfo.ChargeDischargeTestTypeData td2 = (TestInfo.ChargeDischargeTestTypeData)t.TypeData;
                            e.Graphics.DrawString("Discharge Rate: " + td2.Current.ToString("0.00") + " A\r\n" +
                                    "Recharge max Voltage: " + td2.MaxVoltage.ToString(), dataFont, System.Drawing.Brushes.Black, xMargin, yMargin);
                            yMargin += dataHeight * 2;
                            break;
                        case TestType.PowerProfile:
                            TestInfo.PowerProfileTestTypeData td7 = (TestInfo.PowerProfileTestTypeData)t.TypeData;
                            e.Graphics.DrawString("current Increment: " + td7.CurrentIncrement.ToString("0.000") + " A\r\n" +
                                            "CutoffCurrent: " + td7.CutoffCurrent.ToString(), dataFont, System.Drawing.Brushes.Black, xMargin, yMargin);
                            yMargin += dataHeight * 2;
                            break;
                        case TestType.QuickTest:
                            TestInfo.QuickTestTypeData td8 = (TestInfo.QuickTestTypeData)t.TypeData;
                            e.Graphics.DrawString("Discharge Rate: " + td8.Current.ToString("0.00") + " A", dataFont, System.Drawing.Brushes.Black, xMargin, yMargin);
                            yMargin += dataHeight;
                            break;
                        case TestType.Dynamic:
                            // The Dynamic case uses 'as' instead of a cast. Type data of another
                            // class therefore skips the line instead of throwing.
                            if (t.TypeData as TestInfo.DynamicTestTypeData != null)
                            {
                                TestInfo.DynamicTestTypeData td1 = t.TypeData as TestInfo.DynamicTestTypeData;
                                // The label is the enum member's name and the unit follows the
                                // load type. For example, a Power load of 12.5 prints "Starting
                                // Power: 12.50 Watts". Any load type other than the three listed
                                // prints with no unit after the number.
                                string strloadtype = System.Enum.GetName(typeof(ParamType), td1.LoadType);
                                string strUnitName = "";
                                switch (td1.LoadType)
                                {
                                    case ParamType.Current:
                                        strUnitName = "A";
                                        break;
                                    case ParamType.Power:
                                        strUnitName = "Watts";
                                        break;
                                    case ParamType.Resistance:
                                        strUnitName = "Ohms";
                                        break;
                                }
                                e.Graphics.DrawString("Starting " + strloadtype + ": " + td1.getCurrentLoad().ToString("0.00") + " " + strUnitName, dataFont, System.Drawing.Brushes.Black, xMargin, yMargin);
                                yMargin += dataHeight;
                            }
                            break;
                    }

                    // The starting and ending voltages come from the first and last samples. A
                    // test with no samples prints "NA" for both instead of indexing an empty list.
                    e.Graphics.DrawString("Starting Voltage: " + (t.Samples.Count > 0 ? t.Samples[0].Voltage.ToString("0.00") : "NA") +
                                            " V", dataFont, System.Drawing.Brushes.Black, xMargin, yMargin);
                    yMargin += dataHeight;
                    e.Graphics.DrawString("Ending Voltage: " + (t.Samples.Count > 0 ? t.Samples[t.Samples.Count - 1].Voltage.ToString("0.00") : "NA") +
                                            " V", dataFont, System.Drawing.Brushes.Black, xMargin, yMargin);
                    yMargin += dataHeight;
                    // The resistance line appears only when the type data reports the value as
                    // valid. Even then, a test with no samples prints "NA" without calling
                    // InternalResistance.
                    if (t.TypeData.isInternalResistanceValid())
                    {
                        e.Graphics.DrawString("Internal Resistance: " + (t.Samples.Count > 0 ? t.InternalResistance().ToString("0.00") : "NA ") +
                                                " Ohms", dataFont, System.Drawing.Brushes.Black, xMargin, yMargin);
                        yMargin += dataHeight;
                    }


                    // TestTime is read as seconds, and the hours shown include whole days. For
                    // example, 90061 seconds is 1 day, 1 hour, 1 minute and 1 second, which prints
                    // "25:01:01".
                    TimeSpan testTime = new TimeSpan(0, 0, t.TestTime);
                    e.Graphics.DrawString("Total Time (hh:mm:ss): " + ((testTime.Days * 24) + testTime.Hours).ToString("00") + ":" + testTime.Minutes.ToString("00") + ":" + testTime.Seconds.ToString("00"), dataFont, System.Drawing.Brushes.Black, xMargin, yMargin);
                    yMargin += dataHeight;
                    // Capacity is omitted for ChargeMonitor tests. The extra data height added
                    // afterwards leaves a blank line between blocks.
                    if (t.TypeData.Type != TestType.ChargeMonitor)
                    {
                        e.Graphics.DrawString("Tested Capacity: " + t.TestedCapacity.ToString("0.000") + " Ah", dataFont, System.Drawing.Brushes.Black, xMargin, yMargin);
                        yMargin += dataHeight;
                    }
                    yMargin += dataHeight;

                    // The index moves on only after the whole block has been drawn. A test is
                    // therefore never split across two pages.
                    ++_printTest;
                } // while more tests to print

                // Tests remain, so the continuation note is drawn at the bottom margin, below the
                // last block, and another page is requested.
                if (_printTest < _tests.Count)
                {
                    xMargin = e.MarginBounds.Left;
                    yMargin = e.MarginBounds.Bottom;
                    e.Graphics.DrawString("(continued on next page)", dataFont, System.Drawing.Brushes.Black, xMargin, yMargin);
                    ++_printPage;
                    e.HasMorePages = true;
                }
                else
                {
                    // Every test has been drawn, so the counters are reset here. A later print or
                    // preview therefore starts again with the chart on page 1.
                    _printTest = 0;
                    _printPage = 1;
                    e.HasMorePages = false;
                } // maybe more tests
            }
            catch (Exception ex)
            {
                // A failure while drawing goes to Program.ErrorHandler and is not passed on to the
                // print controller. On this path the page counters are left as they were.
                Program.ErrorHandler(ex);
            }
            finally
            {
                // Both fonts are disposed whether drawing finished or failed.
                titlefont.Dispose();
                dataFont.Dispose();
            } //try-catch-finally
        }

        // lets us know if we have enough room to print on the current page
        float BlockHeight(float h1Height, float h2Height, TestType type)
        {
            // Returns the vertical space to reserve for one test block: one title line plus a
            // count of data lines that depends on the type. With a title height of 20 and a data
            // height of 15, Discharge gives 20 + 15 × 8 = 140, ChargeMonitor gives 20 + 90 = 110,
            // and DutyCycle gives 20 + 105 = 125.
            switch (type)
            {
                case TestType.Discharge:
                case TestType.QuickTest:
                    return h1Height + h2Height * 8f;
                case TestType.ChargeMonitor:
                    return h1Height + h2Height * 6f;
                case TestType.DutyCycle:
                    return h1Height + h2Height * 7f;
                case TestType.ConstantPower:
                case TestType.MultipleDischarge:
                case TestType.ConstantResistance:
                case TestType.ChargeDischarge:
                    return h1Height + h2Height * 8f;
                case TestType.Dynamic:
                    return h1Height + h2Height * 7f;
                default:
                    return h1Height + h2Height * 8f;
            }//switch on test type
        }

        // printing
        private void DrawChart(System.Drawing.Graphics g, System.Drawing.Rectangle rect, bool preview)
        {
            // The last argument is the inverse of PrintBlackWhite: the chart is drawn in colour
            // unless black-and-white printing is set.
            chtData.drawChart(g, rect, preview, Program.g_AppSettings.PrintBlackWhite ? false : true);
        }

        /// <summary>
        /// Prepares a new panel. It creates the delegate instances the panel keeps and an empty
        /// test list. It adds the live-reading control, the per-test status control and the dynamic
        /// trackbar to pnlStatus, sets the panel to disconnected, and clears the modified and saved
        /// flags. It fills in chart defaults and finally applies the application settings without
        /// refreshing the chart.
        /// </summary>
        void InitForm()
        {
            _baseUpdateStateInvoker = this._UpdateState;
            _updateStateInvoker = new UpdateStateInvoker(_UpdateState_Local);

            _testCompletedInvoker = new TestCompletedInvoker(_TestCompleted);
            _testTimeStatusInvoker = new TestTimeStatusInvoker(UpdateTestTimeStatusInvoked);
            _testStateInvoker = new TestStateInvoker(mnuTestStart_Click);
            _newTestInvoker = new NewTestInvoker(NewTest);
            _stopTestInvoker = new TestStopInvoker(_StopTest);

            _tests = new Tests();
            // zeroVoltageUnpause starts at the moment the panel is built.
            zeroVoltageUnpause = DateTime.Now;

            // Panel Defaults:
            SetConnectState(false);
            // The panel starts in the disconnected state with the status area shown.
            pnlStatus.Visible = true;
            this.TabBackColor = SystemColors.ControlLight;
            this.TabBackColorSelected = SystemColors.Window;

            // COnstruct Command Panel Controls

            _VoltageNow = new FormControl_TestStatusData(FormControl_TestStatusData.TestState.LIVE_ONLY);
            // Two status controls share pnlStatus. _VoltageNow in LIVE_ONLY mode starts visible.
            // _StatusData in FROM_TEST mode starts hidden, and doc_PrintPage draws its image next
            // to each printed test.
            _VoltageNow.Visible = true;

            pnlStatus.Controls.Add(_VoltageNow);

            _StatusData = new FormControl_TestStatusData(FormControl_TestStatusData.TestState.FROM_TEST);
            _StatusData.Visible = false;

            pnlStatus.Controls.Add(_StatusData);
            
            
            // The trackbar is labelled for current in amps. It is wired to btnDynamicSet_Click and
            // onRealTimeDynamicLoadUpdate, and it starts hidden.
            _dynamicTrackbar = new FormControl_DynamicTrackbar("Dynamic",
                                                                "Current",
                                                                "A",
                                                                new EventHandler(btnDynamicSet_Click),
                                                                new EventHandler(onRealTimeDynamicLoadUpdate));
            
            _dynamicTrackbar.Visible = false;
            pnlStatus.Controls.Add(_dynamicTrackbar);

            // A new panel starts unmodified and unsaved, and its dirty-contact warning has not
            // been shown yet.
            _bModified = false;
            this.Saved = false;
            this.NotWarnedAboutDirtyContactsYet = true; // reset dirty contact warning

            // Chart Defaults
            _chartProperties = new ChartProperties();
            // The chart starts as an amp-hour graph with automatic X and Y ranges, a legend, grid
            // lines and the cutoff voltage line. The MinX/MaxX and MinY/MaxY values are filled in
            // even though both manual-range flags start off.
            _chartProperties.Title = "";
            _chartProperties.ShowLegend = true;
            _chartProperties.ShowGridLines = true;
            _chartProperties.ShowCutoffVoltage = true;
            _chartProperties.ShowXAxisScrollbar = false;
            _chartProperties.ShowYAxisScrollbar = false;
            _chartProperties.ManualXRange = false;
            _chartProperties.ShowVoltageNotes = false;
            _chartProperties.MinX = 0;
            _chartProperties.MaxX = 2;
            _chartProperties.ManualYRange = false;
            _chartProperties.MinY = 0;
            _chartProperties.MaxY = 14;
            _chartProperties.Graph = GraphType.AmpHrs;
            _chartNotes = new List<NoteData>();

            // load variables using configureappsettings
            this.ConfigureAppSettings(false); // default
        } // InitForm

        /// <summary>
        /// Copies the anti-aliasing and description-hiding settings into the chart and the menu
        /// item. It redraws the test data only when refreshChart is true, so the call from InitForm
        /// with false does not run RefreshTestData.
        /// </summary>
        public void ConfigureAppSettings(bool refreshChart)
        {
            //settings
            chtData.UseAntiAliasedText = Program.g_AppSettings.AntiAliasText;
            chtData.UseAntiAliasedGraphics = Program.g_AppSettings.AntiAliasGraphics;
            m_HideTestDescription = Program.g_AppSettings.HideTestDescription;

            // The menu offers the opposite of the current state. While descriptions are hidden, it
            // reads "Unhide Test Description".
            hideLegendDetailsToolStripMenuItem.Text = m_HideTestDescription ? "Unhide Test Description" : "Hide Test Description";

            if (refreshChart)
            {
                RefreshTestData();
            }

            // When PCB temperature display is off, the temperature field named by the unit setting
            // and the "PCB Temp" field are hidden. When the setting is on, this method does not
            // make them visible again.
            if (Program.g_AppSettings.DisplayPCBTemperature == false)
            {
                string sTempHeading = (Program.g_AppSettings.DisplayFahrenheit) ? "°F " : "°C ";
                _VoltageNow.SetFieldVisible(sTempHeading, false);
                _VoltageNow.SetFieldVisible("PCB Temp", false);
            }
        }
        
        /// <summary>
        /// Updates the tab text and shows the panel unless the main window is minimized. Only on an
        /// initial connect does it go further. It attaches the given engine, if any, and then opens
        /// the new-test step unless the splash screen is up or hands-free mode is on. Last, it
        /// deletes the panel's file from disk if the panel still has no tests and no current test.
        /// </summary>
        public void Display(string title, bool initialConnect, CBAEngine eng)
        {
            SetTabText();
            if (Program.g_frmMain.WindowState != FormWindowState.Minimized)
            {
                this.Show();
            }
            if (initialConnect)
            {
                if (eng != null)
                {
                    ConnectEngine(eng);
                }
                if (!Program.g_SplashUp && !Program.HandsFreeMode())
                {
                    mnuTestNew_Click(this, EventArgs.Empty);
                }
                // This check runs after mnuTestNew_Click returns, so whether the file is deleted
                // depends on whether that step left a test in _tests or _testInfo.
                if ((_tests.Count == 0) && (_testInfo == null) && !string.IsNullOrEmpty(this.Filename))
                {
                    if (File.Exists(Filename))
                    {
                        File.Delete(Filename);
                    }
                }
            }
        } // Display(title, initialConnect, eng)

        /**
         * 
         * Allow parent to spawn a new document, that is connected to an engine
         * 
         */
        public void SpawnNewDocumentConnectedToEngine(CBAEngine eng)
        {
            // The status controls are repainted before the engine is attached. The tab text is
            // updated afterwards so it reflects the new connection before the tab is selected.
            Program.g_Logger.Assert(eng != null, "expected unit to be available");

            _RefreshSidePanelOnPanelSpawn(); // refresh the status box

            this.ConnectEngine(eng);
            SetTabText();
            this.Select();
        }

        /**
         * 
         * Allow parent to spawn a quick test
         * 
         */
        public void SpawnQuickTestPanel(CBAEngine eng)
        {
            Program.g_Logger.Assert(eng != null, "Must have selected a unit to start Quick Test");

            _RefreshSidePanelOnPanelSpawn(); // refresh the status box

            ConnectEngine(eng);
            StartQuickTest();
            this.Select();
        }
       
        /// <summary>
        /// Repaints both status controls and their container immediately, so their contents appear
        /// on a panel that has just been spawned.
        /// </summary>
        public void _RefreshSidePanelOnPanelSpawn()
        {
            //Need to refresh panels that were not showing up due to new panel being spawned, not showing the old ones
            _VoltageNow.Refresh();
            _VoltageNow.Update();

            _StatusData.Refresh();
            _StatusData.Update();

            pnlStatus.Refresh();
            pnlStatus.Update();
        }

        // CONNECT //////////////////////////////////////////////////////////////////////
        // returns true if successfully connected
        private bool ConnectEngine(CBAEngine nullableEng, ref CBAEngine nullableSelectedEng)
        {
            // choose unit
            if (nullableSelectedEng != null)
            {
                // Any engine already in the slot is released first, and DisconnectEngine(ref) also
                // sets the slot to null. A slot therefore never holds two engines, and the slot
                // stays empty if nothing new is found below.
                DisconnectEngine(ref nullableSelectedEng); // disconnect current engine
            }

            if (nullableEng != null)
            {
                // we were given one to connect to, may have one already for this panel, but replace with the new one
                if (nullableEng.ParentPanel != null)
                {
                    // An engine that belongs to another panel is taken from it. That panel's
                    // parameterless DisconnectEngine runs, which releases its first slot, any
                    // second and third slots, and resets its status display.
                    nullableEng.ParentPanel.DisconnectEngine();
                }
                // Ownership is recorded on both sides: the engine points back to this panel, and
                // the slot holds the engine. StickySerial keeps the engine's serial number, and
                // the panel switches to its connected state.
                nullableEng.ParentPanel = this;
                nullableSelectedEng = nullableEng;
                StickySerial = nullableSelectedEng.SerialNumber;
                SetConnectState(true);
                // The tab number in the log is the Text hash cast to uint, modulo 100. For
                // example, a hash of 1234567 is logged as "Tab #67".
                Program.g_Logger.WriteLine(ErrorLevel.DEBUG2, "Tab #" + ((uint)Text.GetHashCode() % 100u).ToString() + " attached to " + nullableSelectedEng.Name);
            }
            else
            {
                // none given,so acquire one
                CBAEngine ueng = null;

                // In multi-unit mode, SelectEngineInMultiMode chooses the unit from the hands-free
                // settings or a dialog. A null result leaves the slot empty, and no warning is
                // shown on this path.
                if (Program.MultiMode())
                {
                    ueng = SelectEngineInMultiMode(Program.g_frmMain);
                    if (ueng != null)
                    {
                        if (ueng.ParentPanel != null)
                        {
                            ueng.ParentPanel.DisconnectEngine();
                        }
                        ueng.ParentPanel = this;
                        nullableSelectedEng = ueng;
                        StickySerial = nullableSelectedEng.SerialNumber;
                        SetConnectState(true);
                        Program.g_Logger.WriteLine(ErrorLevel.INFO, "Connected to " + Branding.Instance.GetProductShort + " " + nullableSelectedEng.SerialNumber.ToString());
                    }
                }
                else
                {
                    // In single-unit mode, a unit is taken only while no engine counts as
                    // connected. The first engine without a parent panel is used. The scan runs
                    // under the collection's SyncRoot lock, so two panels cannot claim the same
                    // engine at once.
                    lock (Program.Engines.SyncRoot)
                    {
                        // if there are none connected, look for one
                        if (Program.Engines.ConnectedCount == 0)
                        {
                            foreach (CBAEngine eng in Program.Engines)
                            {
                                if (eng.ParentPanel == null)
                                {
                                    eng.ParentPanel = this;
                                    nullableSelectedEng = eng;
                                    StickySerial = nullableSelectedEng.SerialNumber;
                                    SetConnectState(true);
                                    Program.g_Logger.WriteLine(ErrorLevel.INFO, "Connected to " + Branding.Instance.GetProductShort + " " + nullableSelectedEng.SerialNumber.ToString());
                                    break;
                                }
                            }
                        }
                    }
                    // check if we got one
                    if (nullableSelectedEng == null)
                    {
                        // This warning is logged and shown only on the single-unit path. The
                        // multi-unit path returns false without a message.
                        string text = "No " + Branding.Instance.GetProductShort + " units are available.";
                        Program.g_Logger.WriteLine(ErrorLevel.INFO, text);
                        Program.WarnUser(Program.g_frmMain, text);
                    }
                }
            }

            // The tab text is refreshed on every outcome. The result reports only whether the slot
            // now holds an engine.
            SetTabText();
            return (nullableSelectedEng != null);
        } // ConnectEngine

        /// 
        /// Connect a specific engine instance to this panel
        /// 
        /// An engine object, or null to automatically find one
        /// True if an engine was connected
        public bool ConnectEngine(CBAEngine nullableEng)
        {
            // A property cannot be passed by ref in C#, so the slot is copied into a local,
            // updated by the private overload and written back.
            CBAEngine temp = NullableEngine;
            bool result = ConnectEngine(nullableEng, ref temp);
            NullableEngine = temp;

            // The update-state entry at index 0 follows slot 0, including when the slot ends up
            // null.
            m_EngineUpdateStates[0].Engine = NullableEngine;

            // Only the first slot calls OnConnectEngine. The second and third wrappers below do
            // not.
            OnConnectEngine(NullableEngine);

            return result;
        }

        /// 
        /// Connect a specific engine instance to this panel
        /// 
        /// An engine object, or null to automatically find one
        /// True if an engine was connected
        public bool ConnectEngine2(CBAEngine nullableEng)
        {
            // Same as ConnectEngine for the second slot, which is mirrored into
            // m_EngineUpdateStates[1].
            CBAEngine temp = this.NullableEngine2;
            bool result = this.ConnectEngine(nullableEng, ref temp);
            NullableEngine2 = temp;

            m_EngineUpdateStates[1].Engine = NullableEngine2;

            return result;
        }


        /// 
        /// Connect a specific engine instance to this panel
        /// 
        /// An engine object, or null to automatically find one
        /// True if an engine was connected
        public bool ConnectEngine3(CBAEngine nullableEng)
        {
            // Same as ConnectEngine for the third slot, which is mirrored into
            // m_EngineUpdateStates[2].
            CBAEngine temp = this.NullableEngine3;
            bool result = this.ConnectEngine(nullableEng, ref temp);
            NullableEngine3 = temp;

            m_EngineUpdateStates[2].Engine = NullableEngine3;

            return result;
        }


        private void OnConnectEngine(CBAEngine eng)
        {            
        }

        /// 
        /// Acquire an active engine if there are any
        /// 
        /// Engine object or null
        public static CBAEngine FindAndConnectToEngine(FrmCBAPanel parent)
        {            
            // Selects a unit the same way as the private ConnectEngine and sets its ParentPanel to
            // the given panel. It releases no previous owner, sets no StickySerial and changes no
            // connect state. The caller gets the engine or null.
            CBAEngine ueng = null;
            if (Program.MultiMode())
            {
                ueng = SelectEngineInMultiMode(Program.g_frmMain);
                if (ueng != null)
                {
                    // In multi-unit mode, the chosen engine is reassigned to the given panel even
                    // if another panel already owned it.
                    ueng.ParentPanel = parent;
                }
            }
            else
            {
                lock (Program.Engines.SyncRoot)
                {
                    // if there are none connected, look for one
                    if (Program.Engines.ConnectedCount == 0)
                    {
                        // The single-unit scan is the same as in ConnectEngine: it runs only when
                        // no engine counts as connected and takes the first engine without a
                        // parent.
                        foreach (CBAEngine eng in Program.Engines)
                        {
                            if (eng.ParentPanel == null)
                            {
                                eng.ParentPanel = parent;
                                ueng = eng;
                                break;
                            }
                        }
                    }
                }
                // check if we got one
                if (ueng == null)
                {
                    string text = "No " + Branding.Instance.GetProductShort + " units are available.";
                    Program.WarnUser(Program.g_frmMain, text);
                }
            }
            return ueng;
        }

        /// 
        /// Handles logic for selecting an engine when in multiple engine mode
        /// 
        /// The parent form that needs this
        /// The unit that should become the selected one (for connecting a panel to, for example)
        public static CBAEngine SelectEngineInMultiMode(Form parent)
        {
            // Returns null straight away outside multi-unit mode. In hands-free mode, a nonzero
            // serial is looked up with GetFromSerial, and a zero serial takes Engines[0]. Outside
            // hands-free mode the user picks from a dialog.
            CBAEngine ueng = null;
            if (!Program.MultiMode())
            {
                // single unit mode: doesn't get to choose
                return null;
            }
            // see if possible to auto-connect, if so, don't bother to ask
            if (Program.HandsFreeMode() && Program.g_HandsFreeTestInfo.Serial != 0)
            {
                // serial specified
                ueng = Program.Engines.GetFromSerial(Program.g_HandsFreeTestInfo.Serial);
            }
            else if (Program.HandsFreeMode() && Program.g_HandsFreeTestInfo.Serial == 0)
            {
                // A serial of 0 in hands-free mode takes the first engine in the collection
                // without asking.
                ueng = Program.Engines[0];
            }

            // Outside hands-free mode ueng is still null here, so the dialog is shown every time.
            // In hands-free mode, a lookup that gives null returns null without asking.
            if (ueng == null && !Program.HandsFreeMode())
            {
                // ask user
                frmSelectEngine frm = new frmSelectEngine();

                // The chosen unit comes back through the out parameter of this ShowDialog
                // overload.
                frm.ShowDialog(parent, out ueng);
            }

            return ueng;
        } // SelectEngineInMultiMode

        /// 
        /// Flags the given unit as connected to this panel
        /// 
        /// A reference to the currently selected unit
        public void DisconnectEngine(ref CBAEngine nullableSelectedEng)
        {
            // Releases the engine in the given slot. A test in any state other than Stopped is
            // stopped first. The live status fields are then cleared and the engine's ParentPanel
            // is set to null. Engines still listed in Program.Engines stay open for reuse, and
            // only an engine missing from that list is stopped and disconnected. The slot is set
            // to null. SetConnectState(false) runs even when the slot was already empty.
            if (nullableSelectedEng != null)
            {
                // disconnect
                if (nullableSelectedEng.TestState != TestState.Stopped)
                {
                    // force interlocked unit to stop first
                    nullableSelectedEng.TestStop();
                }
                // Passing null to each status updater clears its field.
                _UpdateLiveStatusVoltage(null);
                _UpdateLiveStatusCurrentLoad((string)null);
                _UpdateLiveStatusPowerLoad(null);
                _UpdateLiveStatusTemperature((string)null);
                _UpdateStatusResistance(null);
                _UpdateStatusCycles(null);
                txtStatus.Text = "";

                nullableSelectedEng.ParentPanel = null;
                // An engine still in Program.Engines remains available for another panel, so its
                // connection is closed only when it is no longer listed.
                if (!Program.Engines.Contains(nullableSelectedEng))
                {
                    // must free selected Updater
                    if (nullableSelectedEng.Started)
                    {
                        nullableSelectedEng.Stop();
                        nullableSelectedEng.ParentPanel = null;
                    }
                    nullableSelectedEng.Disconnect();
                    Program.g_Logger.WriteLine(ErrorLevel.INFO, "Disconnected from " + Branding.Instance.GetProductShort + " " + nullableSelectedEng.SerialNumber.ToString());
                }
                Program.g_Logger.WriteLine(ErrorLevel.DEBUG2, "Tab #" + ((uint)Text.GetHashCode() % 100u).ToString() + " detached from " + nullableSelectedEng.Name);
                nullableSelectedEng = null;
            }
            // This runs even for an empty slot, so calling the method with null still shows the
            // panel as disconnected.
            SetConnectState(false);

            pnlStatus.Visible = true; // Just in case....
        } // DisconnectEngine

        public void DisconnectEngine()
        {
            // Releases slot 0, then the second and third slots only if they hold engines, and
            // finally resets the shared status display.
            CBAEngine temp = NullableEngine;
            DisconnectEngine(ref temp);
            NullableEngine = temp;

            // temp is null after the call, so the update state at index 0 loses its engine.
            m_EngineUpdateStates[0].Engine = temp;

            if (NullableEngine2 != null)
            {
                DisconnectEngine2();
            }

            if (NullableEngine3 != null)
            {
                DisconnectEngine3();
            }

            OnDisconnectEngine();
        }

        private void OnDisconnectEngine()
        {
            // Clears the main form's status text at index 0.
            Program.g_frmMain.UpdateStatusText(0, "");

            // The temperature fields are hidden here when PCB temperature display is on.
            // ConfigureAppSettings hides them when it is off.
            if (Program.g_AppSettings.DisplayPCBTemperature)
            {
                string sTempHeading = (Program.g_AppSettings.DisplayFahrenheit) ? "°F " : "°C ";
                _VoltageNow.SetFieldVisible(sTempHeading, false);
                _VoltageNow.SetFieldVisible("PCB Temp", false);
            }
        }

        /// <summary>
        /// Releases only the second slot and mirrors the now-null slot into
        /// m_EngineUpdateStates[1]. The third slot and the shared status display are left alone.
        /// </summary>
        public void DisconnectEngine2()
        {
            CBAEngine eng = NullableEngine2;
            DisconnectEngine(ref eng);
            NullableEngine2 = eng;

            m_EngineUpdateStates[1].Engine = eng;
        }

        public void DisconnectEngine3()
        {
            CBAEngine eng = NullableEngine3;
            DisconnectEngine(ref eng);
            NullableEngine3 = eng;

            m_EngineUpdateStates[2].Engine = eng;
        }

        /// <summary>
        /// Performs the same engine release as DisconnectEngine(ref) without touching any panel's
        /// controls, slots or log. A null engine is ignored.
        /// </summary>
        public static void _DisconnectEngine(CBAEngine engine)
        {
            if (engine != null)
            {
                if (engine.TestState != TestState.Stopped)
                {
                    // force interlocked unit to stop first
                    engine.TestStop();
                }
                // The parent link is cleared before the Program.Engines check, so an engine that
                // stays listed can be picked up by another panel.
                engine.ParentPanel = null;
                if (!Program.Engines.Contains(engine))
                {
                    // must free selected Updater
                    if (engine.Started)
                    {
                        engine.Stop();
                        engine.ParentPanel = null;
                    }
                    engine.Disconnect();
                }
            }
        }
        #region status bar methods
        // handle displaying status
        private void UpdateStatusText(double voltage, double current, double externalTempF, double externalTempC, EngineUpdateState state = null)
        {
            // cd and dc are set only when the current test is charge/discharge or duty cycle.
            // Either stays null when there is no current test.
            TestInfo.ChargeDischargeTestTypeData cd = null;
            TestInfo.DutyCycleTestTypeData dc = null;

            if (_testInfo != null)
            {
                cd = _testInfo.TypeData as TestInfo.ChargeDischargeTestTypeData;
                dc = _testInfo.TypeData as TestInfo.DutyCycleTestTypeData;
            }

            // The temperature field is cleared whenever no probe is connected, before any engine
            // check.
            if (!this.IsTempProbeConnected())
            {
                this._UpdateLiveStatusTemperature((string)null);
            }

            // The cycles field is cleared unless the test is charge/discharge, or duty cycle with
            // at least one full cycle. Half cycles are divided by two as integers, so 1 half cycle
            // gives 0 and clears the field, while 3 gives 1.
            if (cd == null)
            {
                if (dc == null || (dc.GetCurrentHalfCycles() / 2) == 0)
                {
                    this._UpdateStatusCycles(null);
                }
            }

            int seriesIndex, trendlineIndex;
            // When the chart has no selected series but tests exist, the newest test stands in for
            // it.
            TestSeriesSelection(out seriesIndex, out trendlineIndex);

            if (!chtData.HasSelectedSeries && _tests.Count > 0)
            {
                seriesIndex = _tests.Count - 1;   // no selected series, use most recent test
            }
            // Without an engine in slot 0, the method returns here. Live values, status text, the
            // right-hand fields and the cell text are all left as they are.
            if (NullableEngine == null)
            {
                return;
            }

            UpdateLiveDataFromEngine(NullableEngine);

            // The duty-cycle count is shown only while a test runs and the series in view is the
            // newest test.
            if(dc != null && (dc.GetCurrentHalfCycles() / 2) != 0 && this.TestRunning() && seriesIndex == (_tests.Count - 1))
            {
                this._UpdateStatusCycles((dc.GetCurrentHalfCycles() / 2).ToString());
            }

            if (cd != null && this.TestRunning() && seriesIndex == _tests.Count - 1)
            {
                // Remaining full cycles are computed from the total and the current count, with an
                // odd current count rounded up. With Cycles 6, CurrentCycles 3 gives (6 − 3 + 1) /
                // 2 = 2, and CurrentCycles 4 gives (6 − 4 + 0) / 2 = 1. Either charge-back option
                // adds one more.
                int cycleCount = (cd.Cycles - cd.CurrentCycles + (cd.CurrentCycles % 2)) / 2;
                if (cd.ChargeBack || cd.ChargeBackFull)
                    ++cycleCount;
                this._UpdateStatusCycles(cycleCount.ToString(CultureInfo.InvariantCulture));

                // Recovery takes priority over the phase, and "Cycles Left" is CurrentCycles / 2.
                // For example, 5 shows 2.
                if (NullableEngine.TestState == TestState.Recovery)
                {
                    this._SwitchControlStatusState(FormControl_TestStatusData.TestState.TEST_RECOVERY);
                    this.UpdateStatusText("Recovery (Cycles Left: " + (cd.CurrentCycles / 2).ToString() + ")");
                }
                else if (cd.CurrentPhase == TestInfo.ChargeDischargeTestTypeData.Phase.Charge)
                {
                    this._SwitchControlStatusState(FormControl_TestStatusData.TestState.TEST_CHARGE);

                    // A charge with no cycles left is the charge-back step, and its message names
                    // the target level.
                    if (cd.ChargeBack && cd.CurrentCycles == 0)
                    {
                        this.UpdateStatusText("Charging back to 33% of capacity");
                    }
                    else if (cd.ChargeBackFull && cd.CurrentCycles == 0)
                    {
                        this.UpdateStatusText("Charging back to 100% of capacity");
                    }
                    else
                    {
                        this.UpdateStatusText("Charges Left: " + (cd.CurrentCycles / 2).ToString());
                    }
                }
                else
                {
                    this._SwitchControlStatusState(FormControl_TestStatusData.TestState.TEST_DISCHARGE);
                    this.UpdateStatusText("Discharges Left: " + (cd.CurrentCycles / 2).ToString());
                }
            }
            // top status string, left to right
            else if (cd == null)
            {
                // For tests other than charge/discharge, the status text follows the engine state.
                // States without a case, such as Stopped, leave the text unchanged.
                switch (NullableEngine.TestState)
                {
                    case TestState.Started:
                        if (_selectedTest != null)
                        {
                            if (_selectedTest.TypeData.isInPostMonitoring)
                            {
                                UpdateStatusText("Monitoring");
                                this._SwitchControlStatusState(FormControl_TestStatusData.TestState.TEST_POST_MONITORING);

                            }
                            else
                            {
                                UpdateStatusText("Running");
                                // The status control switches to running only when the current
                                // test is live. Otherwise its mode stays as it was.
                                if (_IsCurrentTestLive())
                                {
                                    this._SwitchControlStatusState(FormControl_TestStatusData.TestState.TEST_RUNNING);
                                }
                            }
                        }
                        else
                        {
                            UpdateStatusText("Running");
                            if (_IsCurrentTestLive())
                            {
                                this._SwitchControlStatusState(FormControl_TestStatusData.TestState.TEST_RUNNING);
                            }
                        }
                        break;
                    case TestState.Recovery:
                        UpdateStatusText("Recovery");
                        this._SwitchControlStatusState(FormControl_TestStatusData.TestState.TEST_RECOVERY);
                        break;
                    case TestState.Paused:
                        UpdateStatusText("Paused");
                        this._SwitchControlStatusState(FormControl_TestStatusData.TestState.TEST_PAUSED);
                        break;
                }// switch on testState
            }

            // View Graph Test Status
            if (!chtData.HasSelectedSeries)
            {
                //Showing Live data or no test running
                // clear values for right side panel
                _SwitchControlStatusState(FormControl_TestStatusData.TestState.LIVE_ONLY);
                // With no series selected, the right-hand panel shows live readings only. The
                // per-test fields are reset and hidden, and the dynamic controls are disabled.
                _StatusData.PopulateAndHideAllFields();
                disableDynTestCtrls();
            }
            else if (seriesIndex != _tests.Count - 1)
            {
                //Showing a selected test (and no trendlines)
                // history of test values should be displayed // updateRightSideDataOnTestNotRunning
                _SwitchControlStatusState(FormControl_TestStatusData.TestState.FROM_TEST);
                // An older test is in view, so the live load and power fields are cleared and the
                // panel switches to that test's stored values.
                _UpdateLiveStatusCurrentLoad((string)null);
                _UpdateLiveStatusPowerLoad(null);

                disableDynTestCtrls();
            }
            //RUNNING TEST DATA / hide temp messages
            else if (TestRunning())
            {
                //Running Test Data
                UpdateLiveStatusVoltage(voltage);
                FrmCBAPanel frmCBA = this;
                // Power-profile tests fill the statistics box instead. The load, accumulation,
                // resistance and time updates that follow are skipped for them.
                if (frmCBA._selectedTest.TypeData as TestInfo.PowerProfileTestTypeData != null)
                {
                    UpdateStatisticsBox(frmCBA._selectedTest, frmCBA._selectedTest.TypeData);
                }
                else
                {
                    // Displayed power is voltage times current. For example, 12.0 V × 0.5 A gives
                    // 6 W, which shows as "6.000".
                    double currentDisplayValue = current;
                    double powerDisplayValue = voltage * currentDisplayValue;

                    if (_selectedTest.TypeData as TestInfo.InternalResistanceTestTypeData == null)
                    {
                        // Accumulated amp-hours and watt-hours below 0.001 get four decimals,
                        // larger values three. For example, 0.00042 shows "0.0004" and 1234.5
                        // shows "1,234.500".
                        _UpdateLiveStatusCurrentLoad(currentDisplayValue, _selectedTest);// Best to check the current, and use that....
                        // watt hours, amps, and time are formatting and assigned the same way for both test types

                        if (_ampHrsAccum < 0.001)
                        {
                            _UpdateStatusAmpHr(_ampHrsAccum.ToString("#,##0.0000"));
                        }
                        else
                        {
                            _UpdateStatusAmpHr(_ampHrsAccum.ToString("#,##0.000"));
                        }

                        if (_wattHrsAccum < 0.001)
                        {
                            _UpdateStatusWattHr(_wattHrsAccum.ToString("#,##0.0000"));
                        }
                        else
                        {
                            _UpdateStatusWattHr(_wattHrsAccum.ToString("#,##0.000"));
                        }

                        // show several sigfigures when dealing with very small values
                        if (powerDisplayValue < 0.001 && powerDisplayValue > 0.0000009)
                        {
                            // Power strictly between 0.0000009 and 0.001 gets four decimals. Zero,
                            // negative and larger values use three.
                            _UpdateLiveStatusPowerLoad(powerDisplayValue.ToString("#,##0.0000"));
                        }
                        else
                        {
                            _UpdateLiveStatusPowerLoad(powerDisplayValue.ToString("#,##0.000"));  // for constant power test, show power
                        }
                    }



                    // HANDLE INTERNAL RESISTANCE - TESTS (SINGLE AND TWO TIER INTERNAL TESTS)
                    // HANDLE DISCHARGES
                    else if (((TestInfo.InternalResistanceTestTypeData)_selectedTest.TypeData).isTwoTier == true)
                    {
                        // Two-tier internal-resistance tests fill the second current field from
                        // the type data's handleCurrent. Other internal-resistance tests show the
                        // measured current like any other test.
                        _UpdateStatusCurrent2Load(((TestInfo.InternalResistanceTestTypeData)_selectedTest.TypeData).handleCurrent());
                    }
                    else
                    {
                        _UpdateLiveStatusCurrentLoad(currentDisplayValue, _selectedTest);
                    }

                    if (NullableEngine != null)  // boolean when engine is inactivate and cannot access the Engine.TestElapsedSeconds
                    {
                        // Test time is shown only while the engine is not stopped and has counted
                        // at least one second. timeOffset is added before the cast to long drops
                        // any fraction.
                        if (NullableEngine.TestState != TestState.Stopped && NullableEngine.TestElapsedSeconds != 0)
                        {
                            this._UpdateStatusTestTime((long)(NullableEngine.TestElapsedSeconds + NullableEngine.timeOffset));
                        }
                    }



                    // The dynamic controls are turned on when the series in view is a dynamic test
                    // and off otherwise. enableDynTestCtrls is called only when they are not
                    // already on.
                    TestInfo.DynamicTestTypeData dyn = _tests[seriesIndex].TypeData as TestInfo.DynamicTestTypeData;
                    if (dyn != null)
                    {
                        if (!dynCtrlsEnabled())
                        {
                            enableDynTestCtrls();
                        }
                    }
                    else
                    {
                        disableDynTestCtrls();
                    }

                    // show resistance format
                    try
                    {
                        // Resistance is shown only where Program.ExtendedAllowed allows it, and
                        // only for a running test with samples that is not ChargeMonitor. Two-tier
                        // tests use handleResistanceStats. Other tests show InternalResistance to
                        // three decimals when it is valid and clear the field when it is not.
                        if (Program.ExtendedAllowed(NullableEngine))
                        {
                            if (TestRunning())
                            {
                                if (_tests[seriesIndex].Samples.Count > 0)
                                {
                                    if (_tests[seriesIndex].TypeData.Type != TestType.ChargeMonitor)
                                    {
                                        if (_selectedTest.TypeData as TestInfo.InternalResistanceTestTypeData != null)
                                        {
                                            TestInfo.InternalResistanceTestTypeData irt = (TestInfo.InternalResistanceTestTypeData)_selectedTest.TypeData;
                                            if (irt.isTwoTier == true)
                                            {
                                                this._UpdateStatusResistance(irt.handleResistanceStats(_selectedTest));
                                            }
                                            else
                                            {
                                                this._UpdateStatusResistance(_selectedTest.TypeData.isInternalResistanceValid() ? _selectedTest.InternalResistance().ToString("0.000") : null);
                                            }
                                        }
                                        else
                                        {
                                            this._UpdateStatusResistance(_selectedTest.TypeData.isInternalResistanceValid() ? _selectedTest.InternalResistance().ToString("0.000") : null);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                this._UpdateStatusResistance(_selectedTest.TypeData.isInternalResistanceValid() ? _selectedTest.InternalResistance().ToString("0.000") : null);
                            }
                        }
                        else
                        {
                            // Without extended access, both the resistance label and its text box
                            // are hidden.
                            this.lblResistance.Visible = this.txtResistance.Visible = false;
                        }
                    }
                    catch (Exception e)
                    {
                        // A failure while updating resistance is logged as an error and does not
                        // stop the rest of the update.
                        Program.g_Logger.WriteLine(ErrorLevel.ERROR, new System.InvalidProgramException("Failed to update status", e).ToString());
                    }
                    // if discharge, sets min/max values from test sample
                    _DisplayVoltageDropAndCurrentStatus(_tests[seriesIndex]);
                }//not Quick Test

                //Shows Temperature
                if (this.IsTempProbeConnected())
                {
                    // Both temperature scales are passed when a probe is connected. This applies
                    // to power-profile tests as well.
                    _UpdateLiveStatusTemperature(externalTempF, externalTempC);
                }
            }
            //HISTORIC TEST DATA  / HIDE LIVE DATA VALUES
            else
            {
                // A selected test that is not running shows its stored results instead of live
                // values.
                this._UpdateRightSideDataOnTestNotRunning(seriesIndex);
            }//if testRunning----------------

            // Cell reading indicator/number of cells in graphic
            if (CellRead != null && _testInfo != null)
            {
                // The cell reading is shown with the current test's cell count, or with the last
                // test's count when there is no current test.
                Program.g_frmMain.UpdateCellText(CellRead.SerialNumber, CellRead.Cells, _testInfo.BatteryCells);
            }
            else if (CellRead != null)
            {
                Program.g_frmMain.UpdateCellText(CellRead.SerialNumber, CellRead.Cells, _lastTestInfo.BatteryCells);
            }
            else
            {
                // With no cell reading, the main form's cell text is cleared with serial 0 and a
                // count of 0.
                Program.g_frmMain.UpdateCellText(0, null, 0);
            }
        }//UpdateStatusText
        #endregion
    }
}

/*
 * Runs one dockable document panel that holds a list of battery tests, draws them on a chart and
 * links them to up to three test engines. Each constructor builds the controls first, may load a
 * file and attach an engine, then adds the chart control to panel1. A new test goes through
 * _mnuTestNew_Click: it checks the mode and the connection, builds a TestInfo from the dialog, the
 * hands-free template or the previous test, and makes its name unique. It then adds the test to
 * _tests, gives each engine its own EngineUpdateState, saves and starts. DockEnter and DockLeave
 * merge and revert the main menu, and the static helpers pick a working directory and a free .bt2
 * file name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Globalization;
using IXMENEX.Charting;

namespace IXMENEX
{
    partial class FrmCBAPanel: C1.Win.C1Command.C1DockingTabPage
    {
        /// <summary>
        /// File name of the document. The new-test and quick-test paths also copy it into the tab
        /// tooltip, and GetPersistString writes it out.
        /// </summary>
        public string Filename { get; set; }
        /// <summary>
        /// Set true once the new-test dialog is accepted, which alone makes IsEmpty false even
        /// before any test is added.
        /// </summary>
        public bool Saved { get; private set; }
        /// <summary>
        /// The panel counts as empty only when all three hold: not saved, no tests and no sticky
        /// unit. Any one of a saved flag, a test or a non-zero StickySerial makes it non-empty.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return !Saved && _tests.Count == 0 && StickySerial == 0;
            }
        }

        /// <summary>
        /// True as soon as _tests holds at least one test, whether or not it has been saved.
        /// </summary>
        public bool ContainsTests 
        {
           get
            {
                return _tests.Count != 0;
            }
        }
        
        /// <summary>
        /// Gets the serial number of the sticky unit, the one that this dockable interface panel is assigned to.
        /// </summary>
        public uint StickySerial { get; private set; }

        /// <summary>
        /// Stays null while no unit is attached. Callers such as mnuTestIdentify_Click test it
        /// before use, and _mnuTestNew_Click connects an engine first if it is null.
        /// </summary>
        private CBAEngine nullableEngine = null;
        public CBAEngine NullableEngine
        {
            get { return nullableEngine; }
            private set { nullableEngine = value; }
        }

        public CBAEngine NullableEngine2 { get; private set; }      //  For MULTIrobot, this is the 2nd CBAEngine
        public CBAEngine NullableEngine3 { get; private set; }      //  For MULTIrobot, this is the 3rd CBAEngine
        
        /// <summary>
        /// This is a cache to NullableEngine.NullableCharger, only valid when NullableEngine != null
        /// </summary>
        public ChargerIO Charger { get; private set; }

        /// <summary>
        /// This is a cache to NullableEngine.AttachedCellRead, only valid when NullableEngine != null
        /// </summary>
        public CellReadIO CellRead { get; private set; }
        /// <summary>
        /// Only this class can set it; other code can only read it.
        /// </summary>
        public bool AlarmDetectedJaggies { get; private set; }
        /// <summary>
        /// Reads the stop reason of the current test, so callers need _testInfo to be set;
        /// disconnecting sets it to null.
        /// </summary>
        public StopReasons WhyStopCurr { get { return _testInfo.WhyStop; } }
        /// <summary>
        /// Reads from _lastTestInfo, which _mnuTestNew_Click and StartQuickTest point at the newest
        /// test.
        /// </summary>
        public StopReasons WhyStopLast { get { return _lastTestInfo.WhyStop; } }

        /// <summary>
        /// Exposes the single chart instance that is built when the field is initialised and placed
        /// into panel1 by addChart.
        /// </summary>
        public ICBAChart ChtData
        {
            get { return chtData; }
        }


        /// <summary>
        /// Win32 import that sends a string to an attached debugger's output window.
        /// </summary>
        [DllImport("kernel32.dll")]
        static extern void OutputDebugString(string lpOutputString);

        /// <summary>
        /// One chart per panel, created once with the object. addChart hosts its control and wires
        /// the panel's input handlers to it.
        /// </summary>
        private ICBAChart chtData = CBAChartBuilder.buildChart();
        /// <summary>
        /// Starts disabled, and the -1 values mark that no shadow series and no X range are chosen
        /// yet.
        /// </summary>
        private ExpectedShadowState _expectedShadowState = new ExpectedShadowState() { Enabled = false, ShadowIndex = -1, MinX = -1, MaxX = -1 };
        /// <summary>
        /// One slot for each of the three engine positions. EngineUpdateState.Find returns the slot
        /// for a given engine, and each slot holds that engine's own TestInfo.
        /// </summary>
        private EngineUpdateState[] m_EngineUpdateStates = new EngineUpdateState[] { new EngineUpdateState(), new EngineUpdateState(), new EngineUpdateState() };
        private StatusDataFieldsVisible m_fieldsVisible = new StatusDataFieldsVisible();
        /// <summary>
        /// Empty means no mouse-down area has been recorded yet.
        /// </summary>
        private Rectangle _mouseDownRect = Rectangle.Empty;
        /// <summary>
        /// -1 means no right-clicked point or series is remembered.
        /// </summary>
        private int _lastRightClickPoint = -1;
        private int _lastRightClickSeries = -1;

        private ChartProperties _chartProperties = null;
        /// <summary>
        /// Current test, taken from the object that _tests.Add returns. It is set to null on
        /// disconnect.
        /// </summary>
        private TestInfo _testInfo = null;  // current, full set
        private double _lastVoltage = 0;
        public double AvgExternalTempC = 0;
        public double AvgInternalTempC = 0;
        /// <summary>
        /// Points at the same object as _testInfo right after a new test or quick test is set up.
        /// </summary>
        private TestInfo _lastTestInfo = null;
        public TestInfo.CBASample lastSample;         // to compare to new sample
        public SecondaryData lastTempInfo;          // to compare to new sample
        public TestType _testType; // the test type for the currently open document

        private double _ampHrsAccum = 0D;
        private double _wattHrsAccum = 0D;
	    private System.Collections.Generic.List<NoteData> _chartNotes;
        private bool zeroPauseFlag = false;     //  added to avoid prompting the user multiple times when zero voltage is detected
        private int sampleUnderCutoffCount = 0;
        private int sampleUnderZeroCount = 0;
        private bool NotWarnedAboutDirtyContactsYet;     //  added to avoid multiple dirty contact messages appearing at the same time
        private DateTime zeroVoltageUnpause;
        private DateTime _recoveryStartTime;

        private ICBALabel _rightClickLabel = null;

        private TestInfo _selectedTest = null;
        private bool _testComplete;     // extract is not allowed unless test is complete (or the doc is saved) to ensure full precision

        private FrmChartProperties _frmChartProperties = null;
        private frmNewTest _frmNewTest = null;
        private frmNoteProperties _frmNoteProperties = null;
        private frmSelectEngine _frmSelectEngine = null;

        /// <summary>
        /// Set true after a new test is added, to mark that the document must be saved again.
        /// </summary>
        public bool _bModified = false;

        /// <summary>
        /// Element and attribute names used for the XML form of the document.
        /// </summary>
        private const string StrCBATest = "CBATest";
        private const string StrVersion = "Version";
        private const string StrType = "Type";
        private const string StrTests = "Tests";
        private const string StrChartProperties = "ChartProperties";

        /// <summary>
        /// Page and test position used while printing.
        /// </summary>
        private int _printPage;
        private int _printTest;
        /// <summary>
        /// All tests in this document. Add returns the stored instance, which is then kept as
        /// _testInfo.
        /// </summary>
        private Tests _tests;

        /// <summary>
        /// global function that calls the instance callback in the main thread
        /// </summary>
        private NewTestInvoker _newTestInvoker = null;

        /// <summary>
        /// global function that calls the instance callback in the main thread
        /// </summary>
        private TestCompletedInvoker _testCompletedInvoker = null;

        /// <summary>
        /// global function that calls the instance target callback in the main thread
        /// </summary>
        private TestStateInvoker _testStateInvoker = null;

        /// <summary>
        /// global function that calls the instance target callback in the main thread
        /// </summary>
        public TestStopInvoker _stopTestInvoker = null;

        private bool ranJaggiesDetectionThisTest = false;
        public bool testFlag;

        private FormControl_TestStatusData _VoltageNow = null;   //  new class for real time voltage read

        public FormControl_TestStatusData _StatusData = null;
        public XmlDocument XmlDoc;

        private FormControl_DynamicTrackbar _dynamicTrackbar = null;

        private UpdateStateInvoker _updateStateInvoker = null;
        public BaseUpdateStateInvoker _baseUpdateStateInvoker = null;

        private IAsyncResult _updateStateAsyncResult = null;

        private TestTimeStatusInvoker _testTimeStatusInvoker = null;

        private bool dynamicSet = false;

        /// <summary>
        /// Starts as NotRecorded until a stop reason is known.
        /// </summary>
        private StopReasons _stopTestReason = StopReasons.NotRecorded;
        /// <summary>
        /// Threshold and ignore-time counters, reset to zero at the start of every
        /// _mnuTestNew_Click call.
        /// </summary>
        private int _cdAboveMinThresh = 0;
        private int _cdIgnoreTimeCounter = 0;
        private int _cmAboveMinThresh = 0;
        private int _cmIgnoreTimeCounter = 0;
        StopwatchExt _cdUnderAboveThreshSW;
        StopwatchExt _cmUnderAboveThreshSW;

        private bool m_HideTestDescription = false;
        /// <summary>
        /// Set true by _mnuTestNew_Click when the primary unit reads zero volts or less, so the
        /// test starts paused.
        /// </summary>
        private bool pauseOnStartIfZeroVoltage = false;

        /// <summary>
        /// Designer-managed components and menu items. mnuMain is merged into the main window's
        /// menu bar in DockEnter.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private ToolStripMenuItem mnuTest;
        private ToolStripMenuItem mnuTestNew;
        private ToolStripMenuItem mnuTestStart;
        private ToolStripMenuItem mnuTestStop;
        private ToolStripSeparator mnuTestSep0;
        private ToolStripMenuItem mnuTestTestProperties;
        private ToolStripMenuItem mnuTestDisconnect;
        private ToolStripSeparator mnuTestSep1;
        private ToolStripMenuItem mnuTestConnect;
        private ContextMenuStrip cmTab;
        private ToolStripMenuItem cmTabHorizontal;
        private ToolStripMenuItem cmTabVertical;
        private ToolTip ttCBA;
        internal MenuStrip mnuMain;
        private ContextMenuStrip cmSeries;
        private ToolStripMenuItem cmSeriesDelete;
        private ToolStripMenuItem cmSeriesName;
        private ToolStripMenuItem cmSeriesProperties;
        private ToolStripSeparator cmSeriesSep0;
        private ToolStripMenuItem mnuTestChartProperties;
        private ToolStripMenuItem cmSeriesAddNote;
        private ContextMenuStrip cmLabel;
        private ToolStripMenuItem cmLabelProperties;
        private ToolStripMenuItem cmLabelDelete;
        private ContextMenuStrip cmChart;
        private ToolStripMenuItem cmChartProperties;
        private ToolStripMenuItem mnuTestIdentify;
        private ToolStripMenuItem saveChartImageToolStripMenuItem;
        private ToolStripMenuItem cmSeriesLineColor;
        private ToolStripMenuItem blackToolStripMenuItem;
        private ToolStripMenuItem redToolStripMenuItem;
        private ToolStripMenuItem LimeToolStripMenuItem;
        private ToolStripMenuItem blueToolStripMenuItem;
        private ToolStripMenuItem violetToolStripMenuItem;
        private ToolStripMenuItem darkGreyToolStripMenuItem;
        private ToolStripMenuItem orangeToolStripMenuItem;
        private ToolStripMenuItem GreenToolStripMenuItem;
        private ToolStripMenuItem tealToolStripMenuItem;
        private ToolStripMenuItem yellowToolStripMenuItem;
        private ToolStripMenuItem cmChartTestProperties;
        private ToolStripMenuItem grayToolStripMenuItem;
        private ToolStripMenuItem cmSeriesHide;
        private ToolStripMenuItem hideOtherTestsToolStripMenuItem;
        private ToolStripMenuItem unhideAllTestsToolStripMenuItem;
        private ToolStripMenuItem unhideAllTestsToolStripMenuItem1;
        private ToolStripMenuItem lineStyleToolStripMenuItem;
        private ToolStripMenuItem solidToolStripMenuItem;
        private ToolStripMenuItem dashToolStripMenuItem;
        private ToolStripMenuItem dashdotToolStripMenuItem;
        private ToolStripMenuItem dotToolStripMenuItem;
        private ToolStripMenuItem dashDotDotToolStripMenuItem;
        private Panel panel1;
        private TextBox txtStatus;
        private Label lblStatus;
        private TextBox txtVoltage;
        private Label lblVoltage;
        private TextBox txtCurrent;
        private Label lblCurrent;
        private TextBox txtAmpHr;
        private Label lblAmpHr;
        private TextBox txtWatts;
        private Label lblWatts;
        private TextBox txtTemp;
        private Label lblTemp;
        private TextBox txtResistance;
        private Label lblResistance;
        private TextBox txtCycles;
        private Label lblCycles;
        private FlowLayoutPanel pnlStatus;
        private Label lblDynamic;
        private Button btnDynamicSet;
        private NumericUpDown nUDDynamic;
        private ToolStripMenuItem cmNotesVisible;
        private ToolStripMenuItem cmSeriesAnnotateDatapoint;
        private ToolStripMenuItem cmTabClose;
        private ToolStripMenuItem editSeriesNameToolStripMenuItem;
        private ToolStripMenuItem hideLegendDetailsToolStripMenuItem;
        private FormControl_TestStatusData ctrl_TestData;
        private FormControl_TestStatusData formControl_TestStatusData1;
        private Panel panel2;
        private ToolStripMenuItem unsplitWindowToolStripMenuItem;
        private ToolStripMenuItem extractTestToolStripMenuItem;
        private ToolStripMenuItem truncateTestToolStripMenuItem;
        private ToolStripMenuItem combineTestToolStripMenuItem;
        private ToolStripMenuItem closeAllToolStripMenuItem;
        private ToolStripMenuItem deleteToolStripMenuItem;
        private ToolStripMenuItem renameFileToolStripMenuItem;
        private ToolStripMenuItem cmExpectedResults;

        #region public methods

        /// <summary>
        /// InitializeComponent must run first so that InitForm and addChart can find panel1. This
        /// constructor neither loads a file nor attaches an engine.
        /// </summary>
        public FrmCBAPanel()
        {
            this.InitializeComponent();
            this.InitForm();
            this.addChart();
            Program.g_frmMain.setSelectPanFlagAndUpdateIcon(true);
        }

        /// <summary>
        /// Hooks the panel's chtData_ handlers to the chart's control, so that drag, key and mouse
        /// input on the chart reaches this panel.
        /// </summary>
        private void initControlEvents(Control ctrl)
        {
            ctrl.DragDrop += new DragEventHandler(chtData_DragDrop);
            ctrl.DragEnter += new DragEventHandler(chtData_DragEnter);
            ctrl.DragOver += new DragEventHandler(chtData_DragOver);
            ctrl.GiveFeedback += new GiveFeedbackEventHandler(chtData_GiveFeedback);
            ctrl.KeyDown += new KeyEventHandler(chtData_KeyDown);
            ctrl.KeyUp += new KeyEventHandler(chtData_KeyUp);
            ctrl.MouseDown += new MouseEventHandler(chtData_MouseDown);
            ctrl.MouseMove += new MouseEventHandler(chtData_MouseMove);
            ctrl.MouseUp += new MouseEventHandler(chtData_MouseUp);
        }

        /// <summary>
        /// Creates chart labels for notes that do not have one yet. Notes that already have a
        /// ChartLabel are skipped, so calling this again adds no duplicates.
        /// </summary>
        private void initNoteLabels()
        {
            foreach (TestInfo testInfo in _tests)
            {
                foreach (NoteData note in testInfo.Notes)
                {
                    if (note.ChartLabel == null)
                    {
                        // A note whose series or point index is -1 gets an unanchored label.
                        // Otherwise the label is tied to that series point.
                        if (note.SeriesIndex == -1 || note.PointIndex == -1)
                        {
                            chtData.addLabel(note);
                        }
                        else
                        {
                            chtData.addLabel(note, note.SeriesIndex, note.PointIndex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each constructor calls this last, once panel1 exists, so the chart control fills the
        /// panel.
        /// </summary>
        private void addChart()
        {
            panel1.Visible = true;
            panel1.AutoSize = true;
            panel1.Dock = DockStyle.Fill;
            initControlEvents(chtData.getControl());
            panel1.Controls.Add(chtData.getControl());
        }

        /// <summary>
        /// Works in this order: load the file, attach the unit with the given serial, otherwise
        /// fall back to the first free engine, then set the tab text and add the chart.
        /// </summary>
        public FrmCBAPanel(string filename, uint serial)
        {
            this.InitializeComponent();
            this.InitForm();

            // An empty string means no file is opened.
            if (filename != "")
            {
                this.FromFile(filename);
                this.RefreshTestData();
            }

            // A serial of 0 means no sticky unit. For a non-zero serial, StickySerial is kept even
            // when the engine cannot be attached, which happens when it is unknown, not started or
            // already owned by another panel.
            if (serial != 0)
            {
                this.StickySerial = serial;
                CBAEngine testEngine = Program.Engines.GetFromSerial(serial);
                if (testEngine != null && testEngine.Started && testEngine.ParentPanel == null)
                {
                    this.ConnectEngine(testEngine);
                }
            }

            // Fallback when no engine got attached: adopt Engines[0] if no panel owns it, and
            // overwrite StickySerial with its serial. For example, with serial 0 and a free first
            // engine, the panel takes that engine.
            if (Program.Engines.Count >= 1 && Program.Engines[0].ParentPanel == null && this.NullableEngine == null)
            {
                this.StickySerial = Program.Engines[0].SerialNumber;
                this.ConnectEngine(Program.Engines[0]);
            }

            // Runs after the connection steps so the tab text reflects the attached unit.
            this.SetTabText();
            this.addChart();
            Program.g_frmMain.setSelectPanFlagAndUpdateIcon(true);

            // This is required to make module work, otherwise this plugin won't show on new window
            if (Program.g_frmMain.WindowState != FormWindowState.Minimized)
                this.Show();
        }

        /// <summary>
        /// Builds a tab-separated string of short type name, file name and sticky serial, for
        /// example "FrmCBAPanel\ttests.bt2\t1234". The {2:0} format writes the serial as a whole
        /// number.
        /// </summary>
        protected string GetPersistString()
        {
            return string.Format("{0}\t{1}\t{2:0}", ShortTypeName(GetType()), Filename, StickySerial);
        }

        private static string ShortTypeName(Type t)
        {
            // Keeps the text after the last dot, e.g. "IXMENEX.FrmCBAPanel" becomes "FrmCBAPanel".
            string[] splitName = t.ToString().Split(new char[] { '.' });
            // When the text has no dot, Split returns one element and the whole string comes back.
            return splitName[splitName.Length - 1];
        }

        private void Help_Event(object sender, EventArgs e)
        {
            Program.g_CBAHelp.ShowTopic(this);
        }

        /// <summary>
        /// When the CBA document is the top-level dockable object, it gets all the menus and toolbar buttons
        /// </summary>
        public void DockEnter()
        {
            // Merges this panel's menu into the main menu first, then refreshes the test state and
            // series views for the newly active panel.
            ToolStripManager.Merge(mnuMain, Program.g_frmMain.mnuMain);
            SetTestState();
            Program.g_frmMain.OnPanelSeriesUpdated();
        }

        /// <summary>
        /// Undo the visual changes to the main menu bar and toolbar that occurred when this document became
        /// the active one.  This method is only called if DockEnter() was also called previously.
        /// </summary>
        public void DockLeave()
        {
            // Reverts exactly the pair merged in DockEnter, so the main menu returns to its state
            // before this panel was active.
            ToolStripManager.RevertMerge(Program.g_frmMain.mnuMain, mnuMain);

            if (Program.g_frmMain != null)
                Program.g_frmMain.NullTestState();
        }

        #endregion public methods

        #region Menu Events

        /// <summary>
        /// Rebuilds the Connect item text each time the Test menu opens.
        /// </summary>
        private void mnuTest_DropDownOpening(object sender, EventArgs e)
        {
            try
            {
                mnuTestConnect.Text = "&Connect to "+Branding.Instance.GetProductShort;
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
        }

        private void mnuTestConnect_Click(object sender, EventArgs e)
        {
            try
            {
                // Passes a null engine, the same call _mnuTestNew_Click makes when no unit is
                // attached.
                ConnectEngine((CBAEngine)null);
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
        }

        private void mnuTestDisconnect_Click(object sender, EventArgs e)
        {
            try
            {
                // Aborts unless any running test is stopped or the user agrees to stop it.
                if(!this.PromptStopTestIfRunning())
                    return;

                // Drops the current test, detaches the engine and clears the sticky serial before
                // refreshing the connect state, test state and tab text.
                _testInfo = null;
                this.DisconnectEngine();
                this.StickySerial = 0;
                SetConnectState(false);
                SetTestState();
                SetTabText();
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
        }

        private void mnuTestIdentify_Click(object sender, EventArgs e)
        {
            try
            {
                // Does nothing when no unit is attached.
                if (NullableEngine != null) NullableEngine.Identify();
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
        }

        /// <summary>
        /// Starts a new test, displaying the new test dialog box first, unless handsFree or midCycle is true; in which case
        /// the test parameters are taken from the hands-free settings or from the previous test.  If the dialog is
        /// cancelled this function will break out without beginning a test.  This function is
        /// supplied as the handler to the Test|New Test menu command.</summary>
        private void _mnuTestNew_Click(bool handsFree, bool midCycle, bool newDocument = false)
        {
            try
            {
                // The wait cursor is put back in the finally block, which also covers every early
                // return below.
                Cursor = Cursors.WaitCursor;
                DialogResult dlgRes = DialogResult.None;

                // Clears the per-test threshold counters so nothing carries over from the previous
                // test.
                _cdAboveMinThresh = 0;
                _cdIgnoreTimeCounter = 0;
                _cmAboveMinThresh = 0;
                _cmIgnoreTimeCounter = 0;

                // Refuses a new test when more than one unit is connected but multi mode is off.
                // For example, with two connected units, MultiMode false and midCycle false, the
                // user is warned and nothing starts. Mid-cycle continuation skips this check.
                if (!midCycle && !Program.MultiMode() && Program.Engines.ConnectedCount > 1)
                {
                    string warnMsg = "No Multi-CBA found. Cannot start a new test.";
                    Program.g_Logger.WriteLine(ErrorLevel.WARNING, warnMsg);
                    Program.WarnUser(Program.g_frmMain, warnMsg);
                    return;
                } 
                // Tries to attach a unit when none is attached, and gives up if that fails.
                if (NullableEngine == null && !this.ConnectEngine((CBAEngine)null))
                {
                    return;
                }
                if (!PromptStopTestIfRunning())
                {
                    return;
                }

                // A hands-free test in a new document clears the current document first, and stops
                // if the clear is refused.
                if (newDocument && handsFree && Program.HandsFreeMode())
                {
                    if (!this.ClearDocument()) return;
                }

                // The dialog is created lazily once and reused for later manual tests. Hands-free
                // and mid-cycle calls do not create it.
                if (_frmNewTest == null && !handsFree && !midCycle)
                {
                    _frmNewTest = new frmNewTest();
                }

                TestInfo testInfo = null;
                // Mid-cycle: advances the cycle and phase on the last test's charge-discharge data
                // in place, then builds the next TestInfo.
                if (midCycle && _tests.Count > 0)
                {
                    TestInfo.ChargeDischargeTestTypeData invcDisData = _tests[_tests.Count - 1].TypeData as TestInfo.ChargeDischargeTestTypeData;
                    if (invcDisData != null)
                        invcDisData.NextCycleAndPhase();
                    testInfo = _ProcessTestInfoOnMidCycle();
                }
                else if (handsFree && Program.HandsFreeMode())
                {
                    // Clones the global hands-free template so that filling in this test does not
                    // change the template, then saves the document.
                    testInfo = (TestInfo)Program.g_HandsFreeTestInfo.Clone();
                    testInfo.PopulateTestDescription();
                    this.Save(true);
                }
                else
                {
                    // Manual path: TestSeriesSelection fills _selectedTest and the chart
                    // properties, and the selected test then serves as the dialog's starting
                    // values. Without tests, fresh chart properties are created.
                    TestInfo nullableTestInfo = null;
                    if (nullableTestInfo == null && _tests.Count > 0)
                    {
                        int testIndex;
                        int seriesIndex;
                        /* dialog needs selected test and chart properties */
                        TestSeriesSelection(out testIndex, out seriesIndex);
                        nullableTestInfo = _selectedTest;
                    }
                    else
                    {
                        _chartProperties = new ChartProperties();
                    }

                    uint prevSerial = 0;
                    // Names of the existing tests go to the dialog as names to avoid, except for a
                    // new document, where the list stays empty.
                    List<String> excludeNames = new List<String>();
                    if (!newDocument)
                    {
                        foreach (TestInfo curInfo in _tests)
                        {
                            excludeNames.Add(curInfo.Name);
                        }
                    }
                    // A new document without a file name gets today's name first, so the dialog
                    // has a base name.
                    if (newDocument && String.IsNullOrEmpty(Filename))
                    {
                        SetFilenameFromSettingsForToday();      //  a filename must be supplied for the test dialog to use it as the basename
                    }
                    if (_frmNewTest != null)
                    {
                        // Records the primary serial before the dialog, which may pick other
                        // units. NullableEngine is attached here because of the connect check
                        // above.
                        prevSerial = NullableEngine.SerialNumber;
                        dlgRes = _frmNewTest.ShowDialog(this, NullableEngine, newDocument, newDocument , nullableTestInfo, excludeNames);
                        if (dlgRes != DialogResult.OK)
                        {
                            return;
                        }


                        testInfo = _frmNewTest.FromDialog(prevSerial);      //  pure conversion to testInfo

                        /* Most cases don't want the automatic name returned by the dialog */
                        if (!midCycle)
                        {
                            /* case 1 - leave the name the user entered */
                            testInfo.BaseName = _frmNewTest.TestName;
                        }

                        // Passes the dialog's changes on to the tests already in the document.
                        _UpdateAllTestsFromNewTestDialog(testInfo, _frmNewTest);

                        // When the dialog picked a different primary unit, that unit's owning
                        // panel must stop its test first. Then the current engine is swapped for
                        // it.
                        if (_frmNewTest.NullableEngine1 != null && NullableEngine != null && _frmNewTest.NullableEngine1 != NullableEngine)
                        {
                            if (!PromptStopTestInEngineParent(_frmNewTest.NullableEngine1))
                                return;
                            DisconnectEngine();
                            ConnectEngine(_frmNewTest.NullableEngine1);
                        }

                        // Second and third units are attached as extra engines. Each is first
                        // released by its owning panel, and a refusal aborts the whole start.
                        if (_frmNewTest.NullableEngine2 != null)
                        {
                            if (!PromptStopTestInEngineParent(_frmNewTest.NullableEngine2))
                                return;
                            this.ConnectEngine2(_frmNewTest.NullableEngine2);
                        }
                        if (_frmNewTest.NullableEngine3 != null)
                        {
                            if (!PromptStopTestInEngineParent(_frmNewTest.NullableEngine3))
                                return;
                            this.ConnectEngine3(_frmNewTest.NullableEngine3);
                        }
                        
                        Saved = true;
                    }

                    if (testInfo != null)
                    {
                        testInfo.PopulateTestDescription();
                    }
                }
                
                if (testInfo != null)
                {
                    // Names charge-discharge tests as base, phase and ascending cycle. For
                    // example, base "Pack", phase text P and cycle 3 give "Pack P 3". The base
                    // comes from the hands-free template when one exists.
                    TestInfo.ChargeDischargeTestTypeData chargeData = testInfo.TypeData as TestInfo.ChargeDischargeTestTypeData;
                    if (chargeData != null && _frmNewTest != null)
                    {
                        string initName = Program.g_HandsFreeTestInfo != null ? Program.g_HandsFreeTestInfo.Name : testInfo.BaseName;
                        Program.g_Logger.DebugWriteLine(ErrorLevel.DEBUG, "initName: " + initName);
                        testInfo.Name = initName + " " + chargeData.CurrentPhase.ToString() +
                                    " " + chargeData.GetCurrentFullCycleAscending().ToString(CultureInfo.InvariantCulture);
                        Program.g_Logger.DebugWriteLine(ErrorLevel.DEBUG, "info.Name: " + testInfo.Name);
                    }
                    // One pass in list order: whenever the name equals a test's name it is
                    // incremented with _IncTestName, and the scan goes on with the new name.
                    if (chargeData != null || handsFree)
                    {// If this is a hands-free test or a charge-discharge test, check names to increment counter.
                        for (int lcvTests = 0; lcvTests < _tests.Count; lcvTests++)
                        {
                            if (testInfo.Name == _tests[lcvTests].Name)
                            {
                                testInfo.Name = _IncTestName(testInfo.Name);
                            }
                        }
                    }
                }

                // Hands-free tests take the globally opened file name instead of asking the user.
                if (handsFree && !midCycle)
                {   // hands free tests shouldn't bother the user asking where 
                    // to store the file
                    this.Filename = Program.g_OpenFilename;
                    this.ToolTipText = this.Filename;
                }

                // The document's test type is set only by its first test.
                if (_tests.Count == 0)				// if no tests are displayed, change the calling parameters to the new test
                    _testType = testInfo.TypeData.Type;
                _SetChartGraphTypeAndVoltageNotes(testInfo, _testType, _chartProperties);
                _testInfo = _tests.Add(testInfo);

                // With several units the primary gets a clone, so dividing the load does not
                // change the stored test. A single unit shares the stored object.
                EngineUpdateState engineUpdateState = EngineUpdateState.Find(NullableEngine, this.m_EngineUpdateStates);

                engineUpdateState.TestInfo = (OperatingMultipleUnits() ?
                    (TestInfo)this._testInfo.Clone() :
                    this._testInfo);

                if (this.OperatingMultipleUnits())
                {
                    // Counts the attached units, 2 or 3 here. For example, 30 A over 3 units gives
                    // 10 A each, and units 2 and 3 get clones of that divided copy.
                    int count = ((NullableEngine != null) ? 1 : 0) + ((NullableEngine2 != null) ? 1 : 0) + ((NullableEngine3 != null) ? 1 : 0);
                    DivideDownDischargeCurrent(ref engineUpdateState.TestInfo, count);
                    if (NullableEngine2 != null)
                    {
                        EngineUpdateState state2 = EngineUpdateState.Find(NullableEngine2, m_EngineUpdateStates);
                        state2.TestInfo = (TestInfo)engineUpdateState.TestInfo.Clone();
                    }
                    if (NullableEngine3 != null)
                    {
                        EngineUpdateState state3 = EngineUpdateState.Find(NullableEngine3, m_EngineUpdateStates);
                        state3.TestInfo = (TestInfo)engineUpdateState.TestInfo.Clone();
                    }
                }

                // A failed save ends here, after the test has already been added to _tests but
                // before it starts.
                if ( !Save(true) )  // need to save file since it's always created when new test clicked
                    return;
                _lastTestInfo = _testInfo; // obviously
                // A reading of zero volts or less marks the test to start paused, after telling
                // the user.
                if (NullableEngine.AvgVoltage <= 0)
                {
                    MessageBox.Show("The primary unit still returns a voltage of zero. The test will start paused and can be unpaused when a voltage greater than zero has been detected.", "Zero Voltage", MessageBoxButtons.OK);
                    pauseOnStartIfZeroVoltage = true;
                }
                // Rereads the test data in case the chart properties file changed.
                RefreshTestData();  // in case the chart properties file has changed
                _bModified = true;  // indicate file needs resaving

                SetTestState();
                // Resets the engine's time offset so the new test's timing starts from zero.
                NullableEngine.timeOffset = 0;

                // Starts at once for hands-free and mid-cycle tests, or when the dialog was closed
                // with its Start button.
                if (handsFree || midCycle || (_frmNewTest != null && _frmNewTest.StartClicked))
                    this.mnuTestStart_Click(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Returns true when there is no engine, no owning panel, or the owner stops its test.
        /// Returns false only when the owner's stop prompt is declined.
        /// </summary>
        private static bool PromptStopTestInEngineParent(CBAEngine nullableEng)
        {
            if (nullableEng == null) return true;
            if (nullableEng.ParentPanel != null)
            {
                if (!nullableEng.ParentPanel.PromptStopTestIfRunning())
                    return false;
            }
            return true;
        }

        /// <remarks>
        /// <para>
        /// For the case of MULTIrobot, divide down load current of each robot
        /// so that the total load current across all robots equals the user's request.
        /// </para>
        /// <para>
        /// Must be called before _tests.Add(), so that SetDataRowTestInfo() doesn't
        /// get confused about table schema.
        /// </para>
        /// </remarks>
        private static void DivideDownDischargeCurrent(ref TestInfo testInfo, int div)
        {
            // The divisor is expected to be 1 to 3, one for each attached unit.
            Program.g_Logger.Assert(div != 0, "divison by zero");
            Program.g_Logger.Assert(div <= 3, "exceeded maximum division");
            // Each supported type divides its load setpoint. Constant power divides the power, and
            // multiple discharge divides every setpoint, so 9, 6 and 3 A with div 3 become 3, 2
            // and 1 A.
            switch (testInfo.TypeData.Type)
            {
                case TestType.Discharge:
                case TestType.MissionProfile:
                    {
                        TestInfo.DischargeTestTypeData invDisData = testInfo.TypeData as TestInfo.DischargeTestTypeData;
                        invDisData.Current /= div;
                    }
                    break;
                case TestType.ConstantPower:
                    {
                        TestInfo.ConstantPowerTestTypeData invCPData = testInfo.TypeData as TestInfo.ConstantPowerTestTypeData;
                        invCPData.Power /= div;
                    }
                    break;
                case TestType.ChargeDischarge:
                    {
                        TestInfo.ChargeDischargeTestTypeData invcDisData = testInfo.TypeData as TestInfo.ChargeDischargeTestTypeData;
                        invcDisData.Current /= div;
                    }
                    break;
                case TestType.MultipleDischarge:
                    {
                        TestInfo.MultipleDischargeTestTypeData invmDisData = testInfo.TypeData as TestInfo.MultipleDischargeTestTypeData;
                        for (int lcvSetPt = 0; lcvSetPt < invmDisData.NumSetPoints; lcvSetPt++)
                        {
                            invmDisData.SetAmpForSetpoint(lcvSetPt,
                                invmDisData.GetAmpForSetpoint(lcvSetPt) / div);
                        }
                    }
                    break;
                case TestType.TimedDischarge:
                    {
                        TestInfo.TimedDischargeTestTypeData invDisData = testInfo.TypeData as TestInfo.TimedDischargeTestTypeData;
                        invDisData.current /= div;
                    }
                    break;
                // Any other type, such as Dynamic, has no divisible load here and throws.
                default:
                    Program.g_Logger.Assert(false, "unsupported test type");
                    throw new InvalidProgramException("unreachable");
            }
        }

        /// <summary>
        /// Multiple units means a primary engine plus at least one of the second and third.
        /// </summary>
        public bool OperatingMultipleUnits()
        {
            return (this.NullableEngine != null && (this.NullableEngine2 != null || this.NullableEngine3 != null));
        }

        /// <summary>
        /// The asserts state the preconditions: a unit must be attached, multi mode must be on and
        /// hands-free mode off. The quick test then replaces the document's contents with one
        /// dynamic test and starts it at once.
        /// </summary>
        public void StartQuickTest()
        {
            try
            {
                Program.g_Logger.Assert(NullableEngine != null, "Must have selected a unit to start Quick Test");
                Program.g_Logger.Assert(Program.MultiMode(), "Only supported for new units or multi-license");
                Program.g_Logger.Assert(!Program.HandsFreeMode(), "Not implemented for hands free mode");

                BatteryType type = Program.g_AppSettings.LastBatteryType;
                // Falls back to Other or NoAmp when the stored setting is not a defined enum
                // member.
                if (!Enum.IsDefined(typeof(BatteryType), type)) type = BatteryType.Other;

                PowerAmpType ampType = Program.g_AppSettings.LastPowerAmpType;
                if (!Enum.IsDefined(typeof(PowerAmpType), ampType)) ampType = PowerAmpType.NoAmp;

                Battery bat = new Battery(type);
                int calcCells = bat.CalculatedCells(NullableEngine.AvgVoltage);
                TestInfo testInfo = _EstimateTestInfo(type, ampType);
                // Replaces the cutoff estimated by _EstimateTestInfo with 0.
                testInfo.TestCutoffVolts = 0;

                // Stops below 1 V, before the file name or the test list has been changed.
                if (NullableEngine.AvgVoltage < 1)
                {
                    Program.WarnUser(Program.g_frmMain, "Battery voltage is very low. Please make sure you have a battery connected.");
                    return;
                }

                /* must do this before they are initialized */
                testInfo.PopulateTestDescription();
                _chartProperties = new ChartProperties();

                // A new dated file name for the Dynamic type, confirmed at once so no dialog asks
                // for it.
                this.Filename = CleanFilenameFromPath(CreateFilepathForToday(TestType.Dynamic));
                this.ToolTipText = Filename;
                this.OnFilenameConfirmed(true);

                // Drops every existing test, so the quick test becomes the only one.
                _tests.Clear();                    // start over

                _testType = testInfo.TypeData.Type;
                _testInfo = _tests.Add(testInfo);

                EngineUpdateState engineUpdateState = EngineUpdateState.Find(NullableEngine, this.m_EngineUpdateStates);

                engineUpdateState.TestInfo = (OperatingMultipleUnits() ?
                    (TestInfo)this._testInfo.Clone() :
                    this._testInfo);

                _SetChartGraphTypeAndVoltageNotes(testInfo, _testType, _chartProperties);
                _lastTestInfo = _testInfo;

                // need to reread whole file, that may have been cleared
                RefreshTestData();

                _bModified = true;  // indicate file needs resaving

                SetTestState();
                NullableEngine.timeOffset = 0;

                this.mnuTestStart_Click(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
        }

        /// <summary>
        /// Estimates the cell count from the primary unit's average voltage and takes the cutoff
        /// from the battery type's minimum discharge voltage. Returns a dynamic test graphed in
        /// minutes that is tied to the primary serial.
        /// </summary>
        private TestInfo _EstimateTestInfo(BatteryType batType, PowerAmpType ampType)
        {
            Battery bat = new Battery(batType);
            int calcCells = bat.CalculatedCells(NullableEngine.AvgVoltage);
            bat.NumCells = calcCells;

            TestInfo testInfo = new TestInfo("Test_1")
            {
                BatteryType = batType,
                BatteryVoltage = (float)NullableEngine.AvgVoltage,
                BatteryCells = calcCells,
                BatteryWeight = 0,
                BatteryAge = 0,
                BatteryManufacturer = "",
                BatteryNotes = "",
                BatteryCapacity = (float)1.0,
                TypeData = new TestInfo.DynamicTestTypeData(),
                PowerAmpType = ampType,
                TestCutoffVolts = (float)bat.MinDischargeVoltage,
                ChargerSerial = 0,
                CellReaderSerial = 0,
                Serial = NullableEngine.SerialNumber
            };
            TestInfo.DynamicTestTypeData dtTypeData = (TestInfo.DynamicTestTypeData)testInfo.TypeData;
            dtTypeData.GraphType = GraphType.Minutes;
            return testInfo;
        }

        /// <summary>
        /// True when the primary unit's average voltage is at or above the test's cutoff, with
        /// equality passing.
        /// </summary>
        private bool _VerifyEstimatedCutoffVoltage(TestInfo testInfo)
        {
            return (NullableEngine.AvgVoltage >= testInfo.TestCutoffVolts);
        }

        /// <summary>
        /// Same as the typed overload with no test type.
        /// </summary>
        private static string CreateFilepathForToday()
        {
            return CreateFilepathForToday(null);
        }

        /// <summary>
        /// Builds today's name for the type, picks the directory, raises the count until no .bt2
        /// file with that name exists, then joins them with the .bt2 extension.
        /// </summary>
        public static string CreateFilepathForToday(TestType? nullableTestType)
        {
            string filePath = CreateFilenameForToday(nullableTestType);
            string dirPath = GetAndUpdateWorkingDirectory();

            // handles the case where a file with today's name already exists
            filePath = UpdateFilenameCountToAvailable(dirPath, filePath);

            return System.IO.Path.Combine(dirPath, filePath + ".bt2");
        }

        /// <summary>
        /// If working-directory updates are off, the preferences directory is used. Otherwise a
        /// changed preference is used once and its flag cleared, and after that the last file's
        /// directory is used. Then follow the fallbacks: preferences directory, default tests
        /// directory, and the default again if the chosen directory does not exist.
        /// </summary>
        private static string GetAndUpdateWorkingDirectory() // should be one string for each "document"
        {
            string defaultTestsDir = Program.GetDefaultTestsDirectory();
            // Directory of the last file, or the default tests directory when no last file is
            // recorded.
            string lastDir = (string.IsNullOrEmpty(Program.g_AppSettings.LastFile)) ? defaultTestsDir : System.IO.Path.GetDirectoryName(Program.g_AppSettings.LastFile);
            string prefsDir = Program.g_AppSettings.WorkingDirectory;
            string dirPath;
            if (!Program.g_AppSettings.UpdateWorkingDirectory)
            {   // Program.g_AppSettings.WorkingDirectory is already absolute path (with respect to %SystemDrive%)
                dirPath = prefsDir;
            }
            else
            {
                if (Program.g_frmMain.PrefWorkingDirectoryChanged())
                {   // means that user changed the working directory from the Preferences dialog
                    // so the next file created should be put under this new working directory
                    dirPath = prefsDir;

                    // once this value has been used once, need to set back to false
                    Program.g_frmMain.DisalarmPrefWorkingDirectoryChanged();
                }
                else
                {   // use the directory the last file was saved in
                    dirPath = lastDir;
                }
            }

            if (string.IsNullOrEmpty(dirPath))
                dirPath = prefsDir;
            if (string.IsNullOrEmpty(dirPath))
                dirPath = defaultTestsDir;

            // final check, just in case somehow we got a non-existent file path.
            if (!System.IO.Directory.Exists(dirPath))
                dirPath = defaultTestsDir;

            // Stores the chosen directory so the next file goes to the same place.
            if (Program.g_AppSettings.UpdateWorkingDirectory)
                // This will store the last location where the file was saved.
                // Makes it easier to figure out where to put the next file the user saves from "Save As".
                Program.g_AppSettings.WorkingDirectory = dirPath;

            return dirPath;
        }

        /// <summary>
        /// Increments the name until no .bt2 file of that name is in the directory. For example, if
        /// "x.bt2" exists, _IncFileName("x") is checked next. The name comes back without the
        /// extension, and no file is created.
        /// </summary>
        public static string UpdateFilenameCountToAvailable(string dirPath, string filenameNoExt)
        {
            while (System.IO.File.Exists(System.IO.Path.Combine(dirPath, filenameNoExt + ".bt2")))
            {
                filenameNoExt = _IncFileName(filenameNoExt);
            }
            return filenameNoExt;
        }

        /// <summary>
        /// Gives the document today's file name in the working directory and shows it as the tab
        /// tooltip.
        /// </summary>
        public void SetFilenameFromSettingsForToday()
        {
            this.Filename = CleanFilenameFromPath(CreateFilepathForToday());
            this.ToolTipText = Filename;
        }
        #endregion Menu Events

    }
}

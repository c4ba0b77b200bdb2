/*
 * Shows one tile per running test on a square grid and refreshes the tiles once a second while the
 * dialog is open. Show or ShowDialog collects the last TestInfo of each running panel, and
 * SetupBoard sizes a square table from the test count and fills it with report panels followed by
 * disabled filler panels. OnPopulateForm starts a timer whose Elapsed handler marshals
 * OnBoardUpdate onto the UI thread. That update rebuilds the board when the number of running
 * tests changes, and otherwise copies fresh text and state color into the existing tiles. OK and
 * Cancel stop the timer, and lockUpdateBoard is taken around every board build and refresh.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Timers;
using System.ComponentModel;

namespace IXMENEX
{
    class frmViewAllTests : frmOKCancelApplyBase
    {
        /// <summary>
        /// Grid indexed [r, c] in the order SetupBoard fills it: the first tests.Length cells,
        /// counted row by row, hold report panels and the rest hold disabled filler panels.
        /// </summary>
        Panel[,] boardTiles;
        /// <summary>
        /// Tile controls of each report panel, in the same order as the tests passed to SetupBoard;
        /// OnBoardUpdate compares its Count with the current test count to choose between a rebuild
        /// and an in-place refresh.
        /// </summary>
        List<Control[,]> boardPanelsTiles;
        /// <summary>
        /// Raises Elapsed on a pool thread every second between OnPopulateForm and OK or Cancel;
        /// DoWork forwards each tick to the UI thread.
        /// </summary>
        System.Timers.Timer updater;
        private System.ComponentModel.IContainer components;
        private Panel pnlMain;
        private TableLayoutPanel pnlTable;

        private void init()
        {
            InitializeComponent();
            this.InitForm();
        }

        /// <summary>
        /// Taken around every board build and refresh, so boardTiles and boardPanelsTiles are not
        /// replaced by one caller while another is walking them.
        /// </summary>
        Object lockUpdateBoard = new Object();

        public frmViewAllTests() 
        {
            this.init();
            // Configured but not started here; OnPopulateForm starts it and OnOK or OnCancel stop
            // it.
            updater = new System.Timers.Timer();
            updater.Interval = 1000;
            updater.Elapsed += new ElapsedEventHandler(DoWork);
        }

        /// <summary>
        /// Hides the base ShowDialog with new, so the board is built only when the call is made
        /// through a frmViewAllTests reference; a call through a Form reference skips SetupBoard.
        /// </summary>
        public new DialogResult ShowDialog(Form Parent)
        {
            DialogResult ret;
            lock (lockUpdateBoard)
            {
                var tests = _FindLastActiveTests();
                SetupBoard(tests);

            }
                
            // The lock is released before the modal loop starts; ticks during the loop take it
            // again in OnBoardUpdate.
            ret = base.ShowDialog(Parent);
            return ret;
        }

        /// <summary>
        /// Same board setup as ShowDialog, for a modeless display.
        /// </summary>
        public new void Show(Form parent)
        {
            lock (lockUpdateBoard)
            {
                var tests = _FindLastActiveTests();
                SetupBoard(tests);

            }

            base.Show(parent);
        }

        /// <summary>
        /// Rebuilds the whole grid from tests, discarding earlier tiles. The side length comes from
        /// rounding the count up to a power of two and then to a square: 5 tests give 8, then 9, so
        /// a 3 x 3 board with 4 filler cells; 1 test gives a 1 x 1 board.
        /// </summary>
        public void SetupBoard(TestInfo[] tests)
        {
            int numPanels;
            int areaOfBoard;
            int dimensionOfBoard;
            int numColoredTiles;

            try
            {
                numPanels = tests.Length;
                areaOfBoard = this._EstimateNearestSquare(this._CalcNearestMultOf2(numPanels));
                dimensionOfBoard = (int)Math.Sqrt(areaOfBoard);
                boardTiles = new Panel[dimensionOfBoard, dimensionOfBoard];
                // Restarted empty so that entry t lines up with tests[t] again, which
                // OnBoardUpdate relies on when refreshing.
                boardPanelsTiles = new List<Control[,]>();

                pnlTable.Controls.Clear();
                this.AutoSize = true;
                pnlMain.AutoSize = true;

                pnlTable.RowCount = dimensionOfBoard;
                pnlTable.ColumnCount = dimensionOfBoard;
                pnlTable.BackColor = SystemColors.ControlLightLight;
                pnlTable.AutoSize = true;


                pnlTable.RowStyles.Clear();
                pnlTable.ColumnStyles.Clear();
                pnlTable.Controls.Clear();

                // Integer division gives every row and column the same percent, e.g. 33 each for a
                // 3 x 3 board, so the cells share the table equally.
                for (int i = 0; i < dimensionOfBoard; i++)
                    pnlTable.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100 / dimensionOfBoard));
                for (int i = 0; i < dimensionOfBoard; i++)
                    pnlTable.RowStyles.Add(new RowStyle(SizeType.Percent, 100 / dimensionOfBoard));

                // Alternating colors override the state color _CreateReportPanel set, but only
                // until the first refresh, when _UpdatePanel copies the test-state color back onto
                // each report panel.
                bool toggleColor = true;
                int numTestsRemaining;

                numTestsRemaining = numPanels;
                for (int r = 0; r < dimensionOfBoard; r++)
                {
                    for (int c = 0; c < dimensionOfBoard; c++)
                    {
                        if (numTestsRemaining != 0)
                        {
                            Control[,] curPanelTiles;

                            // tests.Length - numTestsRemaining walks tests from index 0 upward, so
                            // the report panels take the first cells in row-major order.
                            boardTiles[r, c] = this._CreateReportPanel(tests[tests.Length - numTestsRemaining], out curPanelTiles);
                            boardTiles[r, c].BackColor = toggleColor ? Color.LightGreen : Color.LightPink;
                            boardPanelsTiles.Add(curPanelTiles);

                            toggleColor = !toggleColor;
                            numTestsRemaining--;
                        }
                        else
                        {
                            // Cells past the last test get an empty, disabled panel so the table
                            // stays square.
                            boardTiles[r, c] = this._CreatePanel();
                            boardTiles[r, c].Enabled = false;
                            boardTiles[r, c].BackColor = SystemColors.ControlLightLight;
                        }

                        // TableLayoutPanel.Controls.Add takes column then row, so r becomes the
                        // table column: on screen the tests fill the first column top to bottom
                        // before the next.
                        pnlTable.Controls.Add(boardTiles[r, c], r, c);
                    }
                }
            }
            catch (Exception e)
            {
                // Logs and rethrows, so a failed setup still reaches the caller of Show,
                // ShowDialog or OnBoardUpdate.
                Program.g_Logger.WriteLine(ErrorLevel.WARNING, "worker: failed to setup board");
                throw;
            }

        }

        /// <summary>
        /// Builds the three-row report panel for one test and colors it by its engine's state: cyan
        /// when stopped, green when started, slate gray when paused, orange in recovery, and
        /// orange-red when stopped with a failure. Any other state throws.
        /// </summary>
        private Panel _CreateReportPanel(TestInfo testInfo, out System.Windows.Forms.Control[,] curPanelTiles)
        {
            Panel p;
            FrmCBAPanel formPanel;
            CBAEngine engine;
                

            Program.g_Logger.Assert(this._FindTestPanelAndEngine(testInfo, out formPanel, out engine), "unexpected state: all tests should associate with a tab");
            string testName = Path.GetFileNameWithoutExtension(formPanel.Text);
            double accumAmphrs;

           // Prefers the live amp-hours from the engine's panel; when the engine or its panel
           // cannot be found, the test's TestedCapacity is shown instead.
           if(!this._FindAccumAmpHrs(testInfo, out accumAmphrs))
                accumAmphrs = testInfo.TestedCapacity;

            Color color;

            switch (engine.TestState) 
            {
                case TestState.Stopped: 
                    color = FormControl_TestStatusData.COLOR_CYAN;
                    break;
                case TestState.Started:
                    color = FormControl_TestStatusData.COLOR_GREEN;
                    break;
                case TestState.Paused:
                    color = Color.SlateGray;
                    break;
                case TestState.Recovery:
                    color = FormControl_TestStatusData.COLOR_ORANGE;
                    break;
                default:
                    Program.g_Logger.Assert(false, "unsupported test state");
                    throw new InvalidProgramException("unreachable");
            }

            if ((engine.TestState == TestState.Stopped) && (testInfo.WhyStop == StopReasons.Fail))
            {
                color = Color.OrangeRed;
            }

            // Both branches produce exactly three rows, the blank third row included, so every
            // test's tile array has the same 3 x 1 shape and _UpdatePanel can copy text row for
            // row.
            if (testInfo.TypeData.Type == TestType.ChargeDischarge)
            {
                var typeData = testInfo.TypeData as TestInfo.ChargeDischargeTestTypeData;
                // Row 0 shows the tab name and row 1 the amp-hours, e.g. 12.5 becomes "12.500 AH";
                // the label text joins column 0 and column 1 with a space.
                string[,] chargeDischargeData = {
                                 {"",  testName},
                                 {"",  accumAmphrs.ToString("0.000") + " AH"},
                                 {"Remaining:", null}
                            };

                // The third row then reads like "Remaining: 3 out of 10" from CurrentCycles and
                // Cycles.
                chargeDischargeData[2, 1] = typeData.CurrentCycles.ToString() + " out of " + typeData.Cycles.ToString();

                p = this._CreateReportPanel(3, chargeDischargeData, out curPanelTiles);
                
            }
            else
            {
                string[,] data = 
                            {
                                 {"",  testName},
                                 {"",  accumAmphrs.ToString("0.000") + " AH"},
                                 {" ", " "}
                            };
                
                p = this._CreateReportPanel(3, data, out curPanelTiles);
            }

            p.BackColor = color;

            return p;
        }

        /// <summary>
        /// Returns false with NaN when no engine matches the test's serial or the engine has no
        /// panel; otherwise gives the panel's latest amp-hour reading.
        /// </summary>
        private bool _FindAccumAmpHrs(TestInfo testInfo, out double accumAmphrs)
        {
            accumAmphrs = double.NaN;

            CBAEngine engine;

            engine = Program.Engines.GetFromSerial(testInfo.Serial);

            if (engine == null)
                return false;

            if (engine.ParentPanel == null)
                return false;

            accumAmphrs = engine.ParentPanel.GetLatestAmphours();

            return true;
        }

        /// <summary>
        /// Looks up the engine by serial and hands back it and its panel; returns false, with the
        /// panel null, when either is missing. The engine out value can be non-null even when false
        /// is returned.
        /// </summary>
        private bool _FindTestPanelAndEngine(TestInfo testInfo, out FrmCBAPanel nullablePanel, out CBAEngine nullableEng)
        {
            nullablePanel = null;

            nullableEng = Program.Engines.GetFromSerial(testInfo.Serial);

            if (nullableEng == null)
                return false;

            if (nullableEng.ParentPanel == null)
                return false;

            nullablePanel = nullableEng.ParentPanel;

            return true;
        }

        private bool _FindTestTabName(TestInfo testInfo, out string nullableTestName)
        {
            nullableTestName = null;

            CBAEngine engine;
            
            engine = Program.Engines.GetFromSerial(testInfo.Serial);

            if (engine == null)
                return false;

            if (engine.ParentPanel == null)
                return false;

            nullableTestName = Path.GetFileNameWithoutExtension(engine.ParentPanel.Text);

            return true;
        }

        /// <summary>
        /// Takes a power of two 2^k and returns a square board area: even k is already a square (1,
        /// 4, 16, 64), 8 maps to 9 (3 x 3), and other odd k go up to 2^(k+1), e.g. 2 to 4 and 32 to
        /// 64. k is found as the index of the lowest set bit.
        /// </summary>
        private int _EstimateNearestSquare(int multOf2)
        {
            int firstMultOf2Idx = 0;

            for (int idx = 0; idx < 32; idx++)
            {
                if ((multOf2 & (1 << idx)) != 0)
                    break;

                firstMultOf2Idx++;
            }
                
            if (firstMultOf2Idx % 2 == 0)
                return multOf2;
            if (firstMultOf2Idx == 3)
                return 9;

            return 1 << (firstMultOf2Idx + 1);
        }

        /// <summary>
        /// Rounds numPanels up to a power of two through its base-2 logarithm: 5 gives 2.32,
        /// rounded up to 3, giving 8; 4 gives exactly 2 and stays 4.
        /// </summary>
        private int _CalcNearestMultOf2(int numPanels)
        {
            double y = Math.Log(numPanels, 2);

            if (!this._IsWholeNumber(y))
            {
                y = (int)y + 1;
            }

            return 1 << (int)y;
        }

        /// <summary>
        /// Treats n as whole when it differs from its truncated value by no more than tol, which
        /// keeps exact logarithms such as log2(4) from being rounded up.
        /// </summary>
        private bool _IsWholeNumber(double n)
        {
            double tol = 4.94e-322;

            return Math.Abs(n - Math.Truncate(n)) <= tol;
        }

        /// <summary>
        /// Filler cell: a docked, auto-sized flow panel with no children.
        /// </summary>
        private Panel _CreatePanel()
        {
            FlowLayoutPanel panel = new FlowLayoutPanel();
            panel.AutoSize = true;
            panel.Dock = DockStyle.Fill;

            
            return (Panel)panel;
        }

        /// <summary>
        /// Builds a one-column table with one label per row, storing each label in tiles[r, 0] so
        /// its text can be replaced later. Row 1 uses a 36-point font and the other rows 18 points;
        /// the row heights are weighted 30, 50 and 20 percent.
        /// </summary>
        private TableLayoutPanel _CreateReportPanel(int row, string[,] values, out Control[,] tiles)
        {
            int col;
            col = 1;
            tiles = new Control[row, col];

            if (values.GetLength(0) < row)
                throw new IndexOutOfRangeException("values do not meet row requirement");
            if (values.GetLength(1) < col)
                throw new IndexOutOfRangeException("values do not meet column requirement");

            TableLayoutPanel panel = new TableLayoutPanel();
            panel.ColumnCount = col;
            panel.RowCount = row;
            panel.BackColor = SystemColors.ControlLightLight;
            panel.AutoSize = true;
            panel.Dock = DockStyle.Fill;

            panel.RowStyles.Clear();
            panel.ColumnStyles.Clear();

            if ((row >= 2) && (row <= 3))
            {
                panel.RowStyles.Add(new RowStyle(SizeType.Percent, 30.0f));
                panel.RowStyles.Add(new RowStyle(SizeType.Percent, 50.0f));
                panel.RowStyles.Add(new RowStyle(SizeType.Percent, 20.0f));
            }                
            else
                Program.g_Logger.Assert(false, "Unimplemented");
            
            for (int r = 0; r < row; r++)
            {
                for (int c = 0; c < col; c++)
                {
                    switch (c)
                    {
                        case 0:
                            tiles[r, 0] = new Label
                            {
                                Text = values[r, 0] + " " + values[r, 1],
                                Font = new Font("Microsoft Sans Serif", r == 1 ? 36 : 18, FontStyle.Bold, GraphicsUnit.Point, 0),
                                AutoSize = true,
                                Dock = DockStyle.Fill,
                                TextAlign = ContentAlignment.MiddleCenter
                            };
                            break;
                        case 1:
                            tiles[r, 1] = new TextBox
                            {
                                Text = values[r, 1],
                                Font = new Font("Microsoft Sans Serif", 14, FontStyle.Bold, GraphicsUnit.Point, 0),
                                ReadOnly = true,
                                TextAlign = HorizontalAlignment.Left,
                                Margin = new Padding(0, 0, 0, 0),
                                Multiline = true,
                                AutoSize = true,
                                Dock = DockStyle.Fill
                            };
                            break;
                        default:
                            Program.g_Logger.Assert(false, "exceeded column count: " + c);
                            break;
                    }
                    panel.Controls.Add(tiles[r, c], c, r);
                }
            }
            return panel;
        }

        private Panel _CreateCustomReportPanel(int row, string[,] values, out Control[,] tiles)
        {
            int col;
            col = 1;
            tiles = new Control[row, col];

            if (values.GetLength(0) < row)
                throw new IndexOutOfRangeException("values do not meet row requirement");
            if (values.GetLength(1) < col)
                throw new IndexOutOfRangeException("values do not meet column requirement");

            FlowLayoutPanel panel = new FlowLayoutPanel();


            panel.BackColor = SystemColors.ControlLightLight;
            panel.AutoSize = true;
            panel.Dock = DockStyle.Fill;
            panel.FlowDirection = FlowDirection.TopDown;

            for (int r = 0; r < row; r++)
            {
                int c;
                c = 0;
                tiles[r, 0] = new Label
                {
                    Text = values[r, 0] + " " + values[r, 1],
                    Font = new Font("Microsoft Sans Serif", r == 1 ? 36 : 18, FontStyle.Bold, GraphicsUnit.Point, 0),
                    AutoSize = true,
                    Dock = DockStyle.Fill,
                    Margin = new Padding(18, 32, 18, 18)
                };
                panel.Controls.Add(tiles[r, c]);
               
            }
            return panel;
        }

        private void InitForm()
        {
        }

        /// <summary>
        /// Runs on the timer's pool thread. Invoke blocks until OnBoardUpdate finishes on the UI
        /// thread, and the IsHandleCreated check skips ticks while the form has no window handle.
        /// Any exception is logged and passed to Program.ErrorHandler on the UI thread.
        /// </summary>
        private void DoWork(object source, ElapsedEventArgs e)
       {
            try
            {
                if (this.IsHandleCreated)
                {
                    this.Invoke((MethodInvoker)OnBoardUpdate);
                }
                    
            }
            catch (Exception ex)
            {
                Program.g_Logger.WriteLine(ErrorLevel.ERROR, "view all: worker raised: " + ex.ToString());
                this._InvokeAssertError();
            }
        }

        private void OnProgressChanged(object sender, ProgressChangedEventArgs e)
        {

        }

        private void OnRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

        }

        /// <summary>
        /// Refreshes the board on the UI thread. A change in the number of running tests triggers a
        /// full SetupBoard; with the same count, tile t is taken to still belong to tests[t], which
        /// holds as long as the engines are enumerated in the same order.
        /// </summary>
        private void OnBoardUpdate()
        {
            lock (lockUpdateBoard)
            {
                TestInfo[] tests;

                tests = _FindLastActiveTests();
                
                if (tests.Length != boardPanelsTiles.Count)
                {
                    SetupBoard(tests);
                    return;
                }

                for (int t = 0; t < boardPanelsTiles.Count; t++)
                {
                    int colPanel;
                    int rowPanel;
                    bool opRet;
                    Control[,] panelTiles;
                    TableLayoutPanel panel;

                    // Maps t to the cell holding its report panel, as described at
                    // _FindPanelCoord.
                    opRet = this._FindPanelCoord(t, out colPanel, out rowPanel);
                    Program.g_Logger.Assert(opRet, "tile is out of range");
                    panelTiles = boardPanelsTiles[t];

                    panel = (TableLayoutPanel)boardTiles[colPanel, rowPanel];
                    // Checks that the tile array still belongs to the panel in that cell before
                    // its text is overwritten.
                    Program.g_Logger.Assert(panel.Controls.Contains(panelTiles[0, 0]), "view board out of sync");

                    _UpdatePanel((TableLayoutPanel)boardTiles[colPanel, rowPanel], boardPanelsTiles[t], tests[t]);
                }
                    
            }
        }

        private void _InvokeAssertError()
        {
            this.Invoke((MethodInvoker)delegate { Program.ErrorHandler(new InvalidProgramException("Monitoring error occured in view all form")); } );
        }

        /// <summary>
        /// Converts a fill index into grid coordinates: c = i / dim and r = i % dim, so
        /// boardTiles[c, r] is the i-th cell in the row-major order SetupBoard used; with dim 3, i
        /// = 5 gives boardTiles[1, 2].
        /// </summary>
        private bool _FindPanelCoord(int i, out int c, out int r)
        {
            c = -1;
            r = -1;
            int maxRow;
            int maxCol;

            maxRow = boardTiles.GetLength(0);
            maxCol = boardTiles.GetLength(1);

            if (i < 0 || i > maxRow * maxCol)
                return false;

            r = i % maxRow;
            c = i / maxRow;

            return true;
        }

        /// <summary>
        /// Builds a fresh report panel from current data only to read it: its tile texts and
        /// background color are copied onto the existing panel, which keeps its place in the table,
        /// and the fresh panel is never added to the form.
        /// </summary>
        private void _UpdatePanel(TableLayoutPanel panel, Control[,] panelTiles, TestInfo testInfo)
        {
            try
            {
                int col;
                int row;
                Panel newBrokenPanel;
                Control[,] newPanelTiles;

                col = panelTiles.GetLength(1);
                row = panelTiles.GetLength(0);

                newBrokenPanel = this._CreateReportPanel(testInfo, out newPanelTiles);

                for (int r = 0; r < row; r++)
                {
                    for (int c = 0; c < col; c++)
                    {
                        panelTiles[r, c].Text = newPanelTiles[r, c].Text;
                    }
                }

                panel.BackColor = newBrokenPanel.BackColor;
                 
            }
            catch (Exception ex)
            {
                Program.g_Logger.WriteLine(ErrorLevel.WARNING, "worker: Failed to update panel: " + ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Collects the newest TestInfo of each panel with a running test. An engine counts only if
        /// it is its panel's current engine, so a panel appears once; panels with no tests are
        /// skipped. The order follows Program.Engines, which OnBoardUpdate depends on.
        /// </summary>
        private TestInfo[] _FindLastActiveTests()
        {
            try  
            {
                var tests = new List<TestInfo>();
                var cachedEngs = new List<CBAEngine>();

                // Engines are copied first so the filtering loop walks a fixed list rather than
                // the live collection.
                foreach (CBAEngine eng in Program.Engines)
                {
                    cachedEngs.Add(eng);
                }

                foreach (var eng in cachedEngs)
                {
                    
                    if ((eng.ParentPanel != null) && (eng.ParentPanel.TestRunning()))
                    {
                        FrmCBAPanel panel = eng.ParentPanel;
                        if ((panel.NullableEngine == eng))
                        {
                            Tests testsFromPanel = panel.GetTests();

                            if (testsFromPanel.Count == 0)
                                continue;

                            TestInfo lastTest = testsFromPanel[testsFromPanel.Count - 1];

                            tests.Add(lastTest);
                        }
                    }
                }

                return tests.ToArray();
            }
            catch (Exception ex)
            {
                Program.g_Logger.WriteLine(ErrorLevel.WARNING, "worker: failed to update all active tests: " + ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Starts the one-second refresh; OnOK and OnCancel stop it, so ticks end when the dialog
        /// is confirmed or cancelled.
        /// </summary>
        protected override void OnPopulateForm()
        {
            this.updater.Start();
        }

        protected override void OnOK()
        {
            this.updater.Stop();
        }

        protected override void OnCancel()
        {
            this.updater.Stop();
        }

        private void pnlTable_Paint(object sender, PaintEventArgs e)
        {

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out pnlMain holding pnlTable, which starts as a single cell until SetupBoard
        /// resizes it; Apply and Cancel are hidden so only OK is shown.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmViewAllTests));
            this.pnlMain = new System.Windows.Forms.Panel();
            this.pnlTable = new System.Windows.Forms.TableLayoutPanel();
            this.pnlMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnApply
            // 
            this.btnApply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnApply.Location = new System.Drawing.Point(728, 541);
            this.btnApply.Visible = false;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.Location = new System.Drawing.Point(713, 541);
            this.btnCancel.Visible = false;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.Location = new System.Drawing.Point(819, 541);
            // 
            // pnlMain
            // 
            this.pnlMain.AutoSize = true;
            this.pnlMain.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.pnlMain.Controls.Add(this.pnlTable);
            this.pnlMain.Location = new System.Drawing.Point(-2, -3);
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.Size = new System.Drawing.Size(923, 538);
            this.pnlMain.TabIndex = 100;
            // 
            // pnlTable
            // 
            this.pnlTable.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlTable.AutoSize = true;
            this.pnlTable.ColumnCount = 1;
            this.pnlTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlTable.Location = new System.Drawing.Point(0, 0);
            this.pnlTable.Margin = new System.Windows.Forms.Padding(0);
            this.pnlTable.Name = "pnlTable";
            this.pnlTable.RowCount = 1;
            this.pnlTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlTable.Size = new System.Drawing.Size(923, 538);
            this.pnlTable.TabIndex = 0;
            this.pnlTable.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlTable_Paint);
            // 
            // frmViewAllTests
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(919, 577);
            this.Controls.Add(this.pnlMain);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmViewAllTests";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Auto;
            this.Text = "Running Test Overview";
            this.Controls.SetChildIndex(this.pnlMain, 0);
            this.Controls.SetChildIndex(this.btnApply, 0);
            this.Controls.SetChildIndex(this.btnCancel, 0);
            this.Controls.SetChildIndex(this.btnOK, 0);
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
       
    }
}

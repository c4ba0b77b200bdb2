/*
 * Hosts the application's main window: it builds the ribbon and tab layout, loads settings, starts
 * device detection, restores open documents, and links each device engine to a document panel.
 * Startup runs through Startup_InitForm, Startup_ReadOptions, Startup_InitScreen and
 * Startup_Finish, and each step relies on state set by the one before it: the components, then
 * Program.g_UserSettings and the engine collections, then the _loaded flag. After startup, WndProc
 * forwards device-change messages to the shared ConnectEngine and passes argument lists received
 * by WM_COPYDATA to Application_ArgumentReceived. OnMove and OnLayout write the window geometry
 * back into the user settings. saveDockConfig and RestoreDockPanel write and read the list of open
 * files as newline-separated text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Threading;
using C1.Win.C1Command;
using C1.Win.C1Chart;
using System.Security.Principal;
using C1.Win.C1Chart.Extended;
using IOPath = System.IO.Path;


    
namespace IXMENEX
{
		public partial class FrmMain : global::System.Windows.Forms.Form
	{
		
		#region Member variables
		
		/// <summary>
		/// Win32 message id for WM_COPYDATA; WndProc compares incoming messages against it, and
		/// SendMessage below can deliver a CopyData block with it.
		/// </summary>
		public const int WM_COPYDATA = 0x4a;

		/// <summary>
		/// Win32 SendMessage import whose lParam is marshalled as a reference to a CopyData
		/// structure, so one call can pass a whole data block to another window.
		/// </summary>
		[DllImport("user32.dll", CharSet=CharSet.Auto)] 
		public static extern IntPtr SendMessage(IntPtr hWnd,int msg,IntPtr wParam, ref CopyData lParam);


		// object used only to lock the multiple-copy critical section
		private System.Threading.Mutex _objMutex;
		/// <summary>
		/// Bound to ErrorHandler_l in Startup_InitForm.
		/// </summary>
		private FrmMain.ErrorHandlerInvoker m_dgErrorHandlerInvoker;
		/// <summary>
		/// Bound to UpdateConnectState_l in Startup_InitForm.
		/// </summary>
		private FrmMain.UpdateConnectStateInvoker _DgUpdateConnectStateInvoker;
		
		/// <summary>
		/// Shared connection engine fetched in Startup_ReadOptions; WndProc forwards device-change
		/// messages to it only after it is set.
		/// </summary>
		private ConnectEngine m_ConnectEngine;
		private System.Windows.Forms.OpenFileDialog _openFileDialog;
		private System.Drawing.Printing.PrintDocument _printDocument;
		private System.Windows.Forms.PrintDialog _printDialog;
		private System.Windows.Forms.PrintPreviewDialog _printPreviewDialog;
		private frmPrintLabels _frmPrintLabels;
		private frmPrefs _frmPrefs;
		private frmCalibrateTemp _frmCalibrateTemp;
		private frmCalibrateCurrent _frmCalibrateCurrent;
		private frmCalibrateVoltage _frmCalibrateVoltage;
		private frmLicenseKeys _frmLicenseKeys;
		private frmAbout _frmAbout;
		private frmSelectEngine _frmSelectEngine;
		private static bool errormessagedisplayed;
		/// <summary>
		/// Last window state reported through WM_SIZE (Normal or Maximized), first seeded at the
		/// end of Startup_InitScreen.
		/// </summary>
		private System.Windows.Forms.FormWindowState previousState;
		/// <summary>
		/// Seeded from the restored or default height in Startup_InitScreen, not from the form's
		/// measured size.
		/// </summary>
		private int previousHeight;
		private int previousWidth;

		private bool shiftKeyWasDown;

		private FrmCBAPanel oldPanel;

		private static bool m_testbtn_toggle = false;
		private static int m_testbtn_i0 = 0;
		private System.Windows.Forms.SplitContainer splitMain;
		private CBATabControl dpMain;
		private CBATabControl dpSecondary;
		private System.Windows.Forms.StatusStrip ssMain;
		private System.Windows.Forms.ToolStripMenuItem mnuFile;
		private System.Windows.Forms.ToolStripMenuItem mnuFileNewTest;
		private System.Windows.Forms.ToolStripSeparator mnuFileSep3;
		private System.Windows.Forms.ToolStripMenuItem mnuFileExit;
		private System.Windows.Forms.ToolStripMenuItem mnuWindow;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
		private System.Windows.Forms.ToolStripMenuItem mnuHelp;
		private System.Windows.Forms.ToolStripMenuItem mnuHelpAbout;
		private System.Windows.Forms.ToolStripSeparator mnuFileSep0;
		private System.Windows.Forms.ToolStripMenuItem mnuFileSave;
		private System.Windows.Forms.ToolStripMenuItem mnuFileSaveAs;
		private System.Windows.Forms.ToolStripMenuItem mnuFileOpen;
		private System.Windows.Forms.ToolStripSeparator mnuFileSep2;
		private System.Windows.Forms.ToolStripMenuItem mnuFilePrint;
		private System.Windows.Forms.ToolStripSeparator mnuFileSep4;
		private System.Windows.Forms.ToolStripMenuItem mnuFilePrintPreview;
		private System.Windows.Forms.ToolStripMenuItem mnuFilePrintSetup;
		private System.Windows.Forms.ToolStripMenuItem mnuFileRecentFiles;
		private System.Windows.Forms.ToolStripSeparator mnuFileSep6;
		private System.Windows.Forms.ToolStripMenuItem mnuTools;
		private System.Windows.Forms.ToolStripMenuItem mnuToolsPreferences;
		private System.Windows.Forms.ToolStripMenuItem mnuHelpContents;
		private System.Windows.Forms.ToolStripMenuItem mnuHelpIndex;
		private System.Windows.Forms.ToolStripSeparator mnuHelpSep0;
		private System.Windows.Forms.ToolStripMenuItem mnuWindowHorizontal;
		private System.Windows.Forms.ToolStripMenuItem mnuFileOverlay;
		private System.Windows.Forms.ToolStripMenuItem mnuFileExport;
		internal System.Windows.Forms.MenuStrip mnuMain;
		private System.Windows.Forms.ToolStripStatusLabel tsCBA;
		public System.Windows.Forms.ToolStripStatusLabel fnCBA;
		private System.Windows.Forms.ToolStripStatusLabel cbaMessage;

		/// <summary>
		/// Stays false until Startup_InitScreen finishes, so OnMove and OnLayout do not store the
		/// sizes the form passes through while it is being built.
		/// </summary>
		private bool _loaded = false;
		private int _connectedCount = 0;

		/// <summary>
		/// Threading timer that calls reportLiveDataOnSelectedTab on a thread-pool thread once a
		/// second. Keeping it in a field holds a reference to it for the form's lifetime.
		/// </summary>
		private System.Threading.Timer liveDataUpdater;
		private System.Windows.Forms.ToolStripMenuItem mnuFilePrintLabels;
		private System.Windows.Forms.ToolStripSeparator mnuFileSep5;
		private System.Windows.Forms.ToolStripMenuItem mnuToolsRegister;
		private System.Windows.Forms.ToolStripSeparator mnuToolsSep0;
		private System.Windows.Forms.ToolStripSeparator mnuFileSep1;
		private System.Windows.Forms.ToolStripMenuItem mnuFileClose;
		private System.Windows.Forms.ToolStripMenuItem mnuToolsLabCalibrate;
		private System.Windows.Forms.ToolStripMenuItem mnuToolsCalibrateTempProbe;
		private System.Windows.Forms.ToolStripMenuItem mnuToolsCalibrateCurrent;
		private System.Windows.Forms.ToolStripMenuItem mnuToolsCalibrateVoltage;
		private System.Windows.Forms.ToolStripMenuItem mnuFileExportImage;
		private System.Windows.Forms.ToolStripStatusLabel cellMessage;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripMenuItem tsNotesVisible;

		/// <summary>
		/// Set by RestoreDockPanel whenever it runs, even when the saved list is empty.
		/// </summary>
		private bool _dockLoaded;
		private C1.Win.C1Ribbon.C1Ribbon rbnmenuMain;
		private C1.Win.C1Ribbon.RibbonApplicationMenu ribbonApplicationMenu1;
		private C1.Win.C1Ribbon.RibbonConfigToolBar ribbonConfigToolBar1;
		private C1.Win.C1Ribbon.RibbonQat ribbonQat1;
		private C1.Win.C1Ribbon.RibbonTab ribbonTab1;
		private C1.Win.C1Ribbon.RibbonGroup ribbonGroup1;
		private C1.Win.C1Ribbon.RibbonTab rbntabTest;
		private C1.Win.C1Ribbon.RibbonGroup ribbonGroup2;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnNewTest;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnOpen;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnSave;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnPrint;
		private C1.Win.C1Ribbon.RibbonGroup ribbonGroup4;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnTestProperties;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnStart;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnStop;
		private C1.Win.C1Ribbon.RibbonGroup ribbonGroup5;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnSelectPan;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnZoomIn;
		private C1.Win.C1Ribbon.RibbonGroup ribbonGroup6;
		private C1.Win.C1Ribbon.RibbonTab rbntabTools;
		private C1.Win.C1Ribbon.RibbonGroup ribbonGroup3;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnZoomOut;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnResetPanZoom;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnContents;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnNewTestFile;
		private C1.Win.C1Ribbon.RibbonToolBar ribbonToolBar1;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnTest_Overlay;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnTest_Open;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnTest_Close;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnTest_Save;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnTest_SaveAs;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnView_Export;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnView_ExportImage;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnChart_PrintPreview;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnChart_Print;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnTest_PrintLabels;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnTools_Preferences;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnTools_CBADevices;
		private C1.Win.C1Ribbon.RibbonGroup ribbonGroup11;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnTools_TempCalib;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnTools_CalibCurr;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnTools_CalibVolt;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnIndex;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnAbout;
		private C1.Win.C1Ribbon.RibbonTab rbntabView;
		private C1.Win.C1Ribbon.RibbonGroup ribbonGroup7;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnView_ZoomIn;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnView_ZoomOut;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnView_ResetPanZoom;
		private C1.Win.C1Ribbon.RibbonGroup ribbonGroup8;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnTest_Contents;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnTest_Index;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnTest_About;
		private C1.Win.C1Ribbon.RibbonGroup ribbonGroup13;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnView_Contents;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnView_Index;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnView_About;
		private C1.Win.C1Ribbon.RibbonGroup ribbonGroup14;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnTools_Contents;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnTools_Index;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnTools_About;
		private C1.Win.C1Ribbon.RibbonGroup ribbonGroup15;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnTest_TestPropreties;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnTest_Start;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnTest_Stop;
		private C1.Win.C1Ribbon.RibbonGroup ribbonGroup16;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnView_NewHorizTabGrp;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnView_PrintSetup;
		private C1.Win.C1Ribbon.RibbonMenu rbnmenuRecentFiles;
		private C1.Win.C1Ribbon.RibbonCheckBox rbnbtnView_NotesVisible;
		private C1.Win.C1Ribbon.RibbonTab rbntabChart;
		private C1.Win.C1Ribbon.RibbonGroup ribbonGroup12;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnChart_ChartProperties;
		private C1.Win.C1Ribbon.RibbonGroup rbnGroupSeries;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnChart_TestProperties;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnChart_HideTest;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnChart_HideOtherTests;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnChart_UnhideAllTests;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnChart_DeleteTest;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnView_Combine;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnView_Truncate;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnView_Overlay;
		private C1.Win.C1Ribbon.RibbonGroup ribbonGroup18;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnChart_Contents;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnChart_Index;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnChart_About;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnTools_TestBtn;
		private C1.Win.C1Ribbon.RibbonGroup rbnbtnView_ToggleExpectedResults;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnUnitTest;
		private C1.Win.C1Ribbon.RibbonTab rbntabWeb;
		private C1.Win.C1Ribbon.RibbonGroup ribbonGroup21;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnWeb_SoftwareUpdate;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnWeb_Support;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnWeb_Repair;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnWeb_Tutorials;
		private C1.Win.C1Ribbon.RibbonGroup ribbonGroup22;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnPublishTest;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnReviewPublished;
		private C1.Win.C1Ribbon.RibbonGroup ribbonGroup23;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnWeb_Contents;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnWeb_Index;
		private C1.Win.C1Ribbon.RibbonButton rnbtnWeb_About;
		private C1.Win.C1Ribbon.RibbonGroup ribbonGroup17;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnUnsplitWindow;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnCombineToRagone;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnChart_Extract;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnAppendTest;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnTest_AppendTest;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnQuickLoadTest;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnTest_QuickLoadTest;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnOpenDataFolder;
		private C1.Win.C1Ribbon.RibbonGroup ribbonGroup10;
		private C1.Win.C1Ribbon.RibbonGroup ribbonGroup9;
		private C1.Win.C1Ribbon.RibbonGroup ribbonGroup24;
		private C1.Win.C1Ribbon.RibbonGroup ribbonGroup19;
		private C1.Win.C1Ribbon.RibbonGroup ribbonGroup25;
		private C1.Win.C1Ribbon.RibbonTab rbntabFile;
		private C1.Win.C1Ribbon.RibbonGroup ribbonGroup26;
		private C1.Win.C1Ribbon.RibbonGroup ribbonGroup27;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnViewAll;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnExportSummary;
		private C1.Win.C1Ribbon.RibbonGroup ribbonGroup28;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnFile_Contents;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnFile_Index;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnFile_About;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnTest_ExportTest;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnFile_CloseAll;
		private C1.Win.C1Ribbon.RibbonGroup ribbonGroup29;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnFile_DeleteFile;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnFile_RenameFile;
		private C1.Win.C1Ribbon.RibbonCheckBox rbnchkView_ExpectedResults;
		private C1.Win.C1Ribbon.RibbonGroup ribbonGroup20;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnChart_SmoothenCurve;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnOpenWorkingDirectory;
		private C1.Win.C1Ribbon.RibbonButton rbnButtonFolderExport;
		private C1.Win.C1Ribbon.RibbonButton ribBtnPrintCurrentTest;
        private C1.Win.C1Ribbon.RibbonButton testlabel;
        private System.ComponentModel.IContainer components;
		private C1.Win.C1Ribbon.RibbonButton rbnbtnTest_ExtendTest;
		private C1.Win.C1Ribbon.RibbonToggleButton rbnbtnView_toggleZoom;
		private C1.Win.C1Ribbon.RibbonToggleButton rbnbtnView_TogglePan;
		private bool _selectPanMode;

		#endregion

		#region Component Methods

        /// <summary>
        /// The finalizer only takes the Dispose(false) path, so it does not touch managed
        /// components.
        /// </summary>
        ~FrmMain()
        {
            Dispose(false);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// First startup step. It must run before the others, because every control used later is
        /// created by InitializeComponent.
        /// </summary>
        internal void Startup_InitForm()
        {
            InitializeComponent();

            // Caps the tab area at the primary screen size minus 235 pixels in height. On a
            // 1920x1080 screen the limit is 1920x845.
            dpMain.MaximumSize = new Size(Screen.PrimaryScreen.Bounds.Width,
                                          Screen.PrimaryScreen.Bounds.Height - 235);
            this.Text = Program.AppText;
            m_dgErrorHandlerInvoker = new ErrorHandlerInvoker(ErrorHandler_l);
            _DgUpdateConnectStateInvoker = new UpdateConnectStateInvoker(UpdateConnectState_l);

            // Lets the form see key events before the focused child control does.
            this.KeyPreview = true;

            mnuToolsRegister.Text = Branding.Instance.GetProductShort + " Devices...";
            mnuHelpAbout.Text = "&About " + Branding.Instance.GetProductShort + @"...";
            dpMain.SelectedIndexChanged += TabChanged;
            // The test button stays hidden and disabled. No code here switches it back on.
            rbnbtnTools_TestBtn.Visible = false;
            rbnbtnTools_TestBtn.Enabled = false;

        }

        /// <summary>
        /// Attached to dpMain.SelectedIndexChanged in Startup_InitForm; changing tabs has no effect
        /// here.
        /// </summary>
        void TabChanged(Object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Asks the selected panel for its chart height. A panel must be selected, because
        /// SelectedCBAPanel is dereferenced without a check.
        /// </summary>
        public int getActiveChartHeight()
        {
            int h;
            h = dpMain.SelectedCBAPanel.getChartHeight();
            return h;
        }

        /// <summary>
        /// Returns the scrollable legend control of the selected panel, so a panel must be
        /// selected.
        /// </summary>
        public CtrlC1LegendScroll GetCtrlC1LegendScroll()
        {
            return dpMain.SelectedCBAPanel.getC1Scrollable();
        }

        /// <summary>
        /// Second startup step. It publishes user settings, device names, app settings and the
        /// engine, charger and cell collections on Program before device detection begins.
        /// </summary>
        internal void Startup_ReadOptions(frmSplash splashScreen)
        {
            UserSettings settings = new UserSettings();
            settings.Load();
            Program.g_UserSettings = settings;

            Program.DeviceNames = new DeviceNames();

            AppSettings appSettings = new AppSettings();

            // load settings from XML
            appSettings.Load();

            // save settings to XML (adds new settings to file if not there)
            appSettings.Save();

            // Applies the settings just loaded and saved; the later startup steps read their
            // options through Program.g_AppSettings.
            Program.ApplySettings(appSettings);
            
            // CBA2: new engine/charger/cell management
            Program.Engines = new CBAEngineCollection();
            // The three collections are created before ConnectEngine.getInstance so the engine
            // receives the live collections that later code reads through Program.
            Program.Chargers = new CBAChargerCollection();
            Program.CellReaders = new CBACellCollection();

            // Registering for notifications reads this.Handle, so the window handle exists from
            // this point. The notifications then arrive as WM_DEVICECHANGE in WndProc.
            m_ConnectEngine = ConnectEngine.getInstance(Program.Engines, Program.Chargers, Program.CellReaders);

            // create USB connection event handler
            m_ConnectEngine.RegisterForDeviceNotifications(this.Handle);

            if( m_ConnectEngine != null )
            {
                // Runs an initial device scan, so devices already plugged in are found without
                // waiting for a change notification.
                m_ConnectEngine.CheckDevices(true);
            }

            mnuWindow.Visible = true;
        }


        /// <summary>
        /// Third startup step. It works out the window bounds from saved settings or from
        /// screen-relative defaults, shows the form, and sets _loaded so geometry changes are
        /// persisted from now on.
        /// </summary>
        internal void Startup_InitScreen(frmSplash splashScreen)
        {
            int left; int top; int width; int height; FormWindowState state;

            // set the defaults for if we can't use the previous settings
            if (Program.g_AppSettings.SaveWindowPos)
            {
                left = Program.g_UserSettings.WindowPosLeft;
                top = Program.g_UserSettings.WindowPosTop;
                width = Program.g_UserSettings.WindowPosWidth;
                height = Program.g_UserSettings.WindowPosHeight;
                state = (FormWindowState)Program.g_UserSettings.WindowState;
            }
            else
            {
                // Default placement is centred at 60% of the primary screen. On a 1920x1080 screen
                // that gives left 384, top 216, width 1152 and height 648.
                Screen primary = Screen.PrimaryScreen;
                left = (int)(primary.Bounds.Width * 0.2);
                top = (int)(primary.Bounds.Height * 0.2);
                width = (int)(primary.Bounds.Width * 0.6);
                height = (int)(primary.Bounds.Height * 0.6);
                state = FormWindowState.Normal;
            }

            // The form stays maximized while the empty test state and the recent-files menu are
            // set up. The computed Bounds and the saved state are applied only after that.
            this.WindowState = FormWindowState.Maximized;
            NullTestState();

            ConfigureRecentFiles();

            Bounds = new Rectangle(left, top, width, height);
            this.WindowState = state;

            //For the case where you have set the last tab to "file", file tab won't be shown up on first mainform showing.
            rbnmenuMain.SelectedTab = _ParseRibbonTab(Program.g_UserSettings.LastTabSelected);


            this.Show();
            if( splashScreen != null )
            {
                // Repaints the splash screen, which the newly shown main window may have covered.
                splashScreen.Refresh();
            }
            this.Refresh();
            _loaded = true;
            previousHeight = height;
            previousWidth = width;
            previousState = WindowState;
        }

        /// <summary>
        /// Maps a saved tab name (File, Test, View, Chart, Tools or Web) to its ribbon tab.
        /// Matching is exact and case-sensitive, and any other string, including null, throws
        /// ArgumentException.
        /// </summary>
        private C1.Win.C1Ribbon.RibbonTab _ParseRibbonTab(string lastTabSelected)
        {
            switch (lastTabSelected)
            {
                case "File":
                    return rbntabFile;
                case "Test":
                    return rbntabTest;
                case "View":
                    return rbntabView;
                case "Chart":
                    return rbntabChart;
                case "Tools":
                    return rbntabTools;
                case "Web":
                    return rbntabWeb;
                default:
                    throw new System.ArgumentException("Could not parse invalid ribbon tab descriptor");
            }
        }

        /// <summary>
        /// Inverse of _ParseRibbonTab. It compares references against the six tabs and throws for
        /// any other tab, so a tab added later needs an entry in both methods.
        /// </summary>
        private string _ToDescriptorString(C1.Win.C1Ribbon.RibbonTab selectedTab)
        {
            if (selectedTab == rbntabFile)
                return "File";
            if (selectedTab == rbntabTest)
                return "Test";
            if (selectedTab == rbntabView)
                return "View";
            if (selectedTab == rbntabChart)
                return "Chart";
            if (selectedTab == rbntabTools)
                return "Tools";
            if (selectedTab == rbntabWeb)
                return "Web";
            throw new System.ArgumentException("Could not write selected tab to descriptor string");
        }

        /// <summary>
        /// Last startup step. It reopens documents in one of three ways, then links the first
        /// engine to a matching panel, starts the once-a-second live-data timer and deletes a
        /// leftover installer.exe from the config folder.
        /// </summary>
        internal void Startup_Finish(frmSplash splashScreen)
        {
            try
            {
                // The inner catch logs most failures and carries on. The outer catch only sees
                // exceptions thrown while that logging runs.
                try
                {
                    // The first branch is taken when Program.g_StrFileName is not empty. An
                    // explicit g_OpenFilename wins; otherwise LastFile is used unless hands-free
                    // mode is on, and a file that does not exist is skipped silently.
                    if (!Program.g_StrFileName.Equals(""))
                    {
                        if (Program.g_AppSettings.OpenLastFiles)
                        {
                            RestoreDockPanel(Program.g_AppSettings.DockConfig);
                        }
                        // In this branch LastFile is used whether or not OpenLastFiles is set,
                        // unlike the third branch.
                        string filename = Program.g_OpenFilename ?? (!Program.HandsFreeMode() ? Program.g_AppSettings.LastFile : null);
                        if (!String.IsNullOrEmpty(filename))
                        {
                            if (System.IO.File.Exists(filename))
                            {
                                OpenFile(filename);
                            }
                        }
                    }
                    else if (Program.MultiMode() && !Program.HandsFreeMode())
                    {
                        if (Program.g_AppSettings.OpenLastFiles)
                        {
                            RestoreDockPanel(Program.g_AppSettings.DockConfig);
                        }
                        if (!String.IsNullOrEmpty(Program.g_OpenFilename) &&
                            System.IO.File.Exists(Program.g_OpenFilename))
                        {
                            OpenFile(Program.g_OpenFilename);
                            FrmCBAPanel pnl = (FrmCBAPanel) dpMain.SelectedTab;
                            if (pnl != null)
                            {
                                pnl.Select();
                                //connect the panel to the unit
                                if (pnl.StickySerial == 0 && Program.Engines.Count >= 1)
                                {
                                    if (Program.Engines[0].ParentPanel != null)
                                        Program.Engines[0].ParentPanel.DisconnectEngine();
                                    pnl.ConnectEngine(Program.Engines[0]);
                                    pnl.Select();
                                }
                            }
                        }
                    }
                    else
                    {
                        if (Program.g_AppSettings.OpenLastFiles)
                        {
                            RestoreDockPanel(Program.g_AppSettings.DockConfig);
                        }
                        //note that handsfree mode will be multimode too.
                        string filename = Program.g_OpenFilename ??
                                          (!Program.HandsFreeMode() && Program.g_AppSettings.OpenLastFiles
                                               ? Program.g_AppSettings.LastFile
                                               : null);
                        if (!String.IsNullOrEmpty(filename))
                        {
                            if (System.IO.File.Exists(filename))
                            {
                                OpenFile(filename);
                            }
                            else if (Program.Engines.Count > 0)
                            {
                                // When the requested file no longer exists, a new test document is
                                // created on the last engine in the collection instead.
                                NewTestDoc(Program.Engines[Program.Engines.Count - 1]);
                            }
                        }
                    }

                    if (Program.Engines.Count >= 1)
                    {
                        // spawn is false here, so this only selects and connects a panel that
                        // already belongs to engine 0. It never creates a new panel.
                        ConnectAndSpawnOrSelectPanelFor((CBAEngine) Program.Engines[0], false);
                    }

                    // Due time 0 makes the first callback run immediately, and a new one follows
                    // every 1000 ms.
                    liveDataUpdater = new System.Threading.Timer(reportLiveDataOnSelectedTab, null, 0, 1000);

                    string instFile = IOPath.Combine(ErrorLogger.PROJ_CONFIG_FOLDER, "installer.exe");
                    if (File.Exists(instFile))
                        File.Delete(instFile);

                }
                catch (Exception e1)
                {
                    Program.g_Logger.WriteLine(ErrorLevel.ERROR, e1.ToString());
                }
            }
            catch (Exception e2)
            {
                Program.ErrorHandler(e2);
            }
        }


        /// <summary>
        /// Spawn or make current a new stream for the given engine.
        /// Will not check for manual loaded CSVs that match stream: data coming from 
        /// that engine could get recorded to both. 
        /// </summary>
        private void ConnectAndSpawnOrSelectPanelFor(CBAEngine engine, bool spawn = true)
        {
            Program.g_Logger.Assert(engine != null, "expected to not be null");

            // engine is assigned to the panel manually
            FrmCBAPanel panelConnectedToEngine = _FindPanelConnectedToOrHasSerialOf(engine);

            if (panelConnectedToEngine == null && spawn)
            {
                // create a new panel
                panelConnectedToEngine = new FrmCBAPanel();
                //set the stream connection info
                panelConnectedToEngine.SpawnNewDocumentConnectedToEngine(engine);
                // select newly made panel is selected
                dpMain.SelectedCBAPanel = panelConnectedToEngine;
            }
            else if (panelConnectedToEngine != null)
            {
                panelConnectedToEngine.Select();
                panelConnectedToEngine.ConnectEngine(engine);
                dpMain.SelectedCBAPanel = panelConnectedToEngine;
            }

            if (dpMain.SelectedCBAPanel != null &&
                dpMain.SelectedCBAPanel.NullableEngine != null)
            {
                UpdateStatusText(dpMain.SelectedCBAPanel.NullableEngine.SerialNumber, "Idle");
            }
        }

        /// <summary>
        /// Finds a panel that has engine assigned to it. 
        /// </summary>
        /// <param name="eng"></param>
        /// <returns></returns>
        private FrmCBAPanel _FindPanelConnectedToOrHasSerialOf(CBAEngine eng)
        {
            Program.g_Logger.Assert(eng != null, "expected unit to be available");

            var docsInReverse = _CollectDocumentsInReverse();
            foreach (var doc in docsInReverse)
            {
                // engine is assigned to the panel manually
                if ((CBAEngine) doc.NullableEngine == eng)
                {
                    return doc;
                }
                // the panel (almost certainly not spawned via the UI and has a null
                // engine) knows that it expects a specific serial number.
                if (doc.StickySerial == eng.SerialNumber)
                {
                    return doc;
                }
            }
            return null;
        }

        // creates a copy of all the current documents, in reverse order, so the iterator natural order
        // is the history of document selection from earliest to latest.
        private List<FrmCBAPanel> _CollectDocumentsInReverse()
        {
            List<FrmCBAPanel> docs = new List<FrmCBAPanel>();
            foreach (C1DockingTabPage doc in dpMain.TabPages)
            {
                if (((C1DockingTabPage) doc).GetType() != typeof (FrmCBAPanel))
                {
                    Program.g_Logger.WriteLine(ErrorLevel.WARNING, "Unexpected state reached");
                    continue;
                }

                docs.Add((FrmCBAPanel) doc);
            }
            docs.Reverse();
            return docs;
        }

        /// <summary>
        /// Reopens each file named in the newline-separated list written by saveDockConfig. For
        /// example, "a.csv\nb.csv\n" splits into "a.csv", "b.csv" and an empty string, and the
        /// empty entry fails IsValidPath.
        /// </summary>
        private void RestoreDockPanel(string sXml)
        {
            _dockLoaded = true;

            if (!String.IsNullOrEmpty(sXml))
            {
                var filenameList = new List<string>(sXml.Split('\n'));
                foreach (string f in filenameList)
                {
                    if (Utils.IsValidPath(f, false)) // filenames may be empty strings
                    {
                        OpenFile(f);
                    }
                }
                // The chart and notes controls are enabled only if opening the files left a panel
                // selected.
                if (dpMain.SelectedCBAPanel != null)
                {
                    enableChartControlBtns(true);
                    SetNotesVisibleEnabled(true);
                }
            }
        }

        /// <summary>
        /// Returns the text after the last dot of the type's full name, so IXMENEX.FrmMain becomes
        /// FrmMain. A nested type keeps its '+' part, so A.B+C becomes B+C.
        /// </summary>
        private string ShortTypeName(Type t)
		{
			string[] components = t.ToString().Split('.');
			return components[components.Length-1];
		}
	
        /// <summary>
        /// Every message still reaches base.WndProc after the custom handling. If a handler throws,
        /// the exception is logged and base.WndProc is skipped for that one message.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
			try
			{
                int nMsg = m.Msg;
				
				if (nMsg == WM_COPYDATA)	// WM_COPYDATA
				{
                    System.Console.WriteLine("Windowstate 1: " + this.WindowState.ToString());

					// Only WM_COPYDATA messages whose wParam carries the CBA_ARG_LIST code are
					// treated as an argument list. Other WM_COPYDATA senders are ignored here.
					if (m.WParam.ToInt32() == (int)CodesFromApplication.CBA_ARG_LIST)					// our private code 
					{
						Application_ArgumentReceived(m);
					}
				} 

				else if (nMsg == 0x0005)	// WM_SIZE
				{
					// A wParam of 0 is SIZE_RESTORED and 2 is SIZE_MAXIMIZED. The state the window
					// moves to is recorded in previousState.
					if (m.WParam.ToInt32() == 0) 
					{
						this.previousState = FormWindowState.Normal;
					}
					else if (m.WParam.ToInt32() == 2)
					{
						this.previousState = FormWindowState.Maximized;
					}
				}
				else if (nMsg == WM.WM_DEVICECHANGE)
				{
					// Device-change messages go to the connection engine once it exists, except
					// the generic DBT_DEVNODES_CHANGED code.
					if (m.WParam.ToInt32() != WM.DBT_DEVNODES_CHANGED && m_ConnectEngine != null)
					{
						m_ConnectEngine.OnDeviceChange(ref m);
					}
				}

				base.WndProc(ref m);
			}
			catch (System.Exception e)
			{
				Program.g_Logger.WriteLine(ErrorLevel.ERROR, e.ToString());
			}
        }


		/// <summary>
		/// Saves the window position only in the Normal state, so the position of a maximized or
		/// minimized window never overwrites the restore position. Does nothing before startup
		/// finishes or when user settings are missing.
		/// </summary>
		protected override void OnMove(EventArgs e)
		{
				base.OnMove(e);
				if (!_loaded) { return; }

				if ( Program.g_UserSettings == null )
				{
					return;
				}

				if (this.WindowState == FormWindowState.Normal)
				{	
					UserSettings settings = Program.g_UserSettings;
					settings.WindowPosLeft = this.Left;
					settings.WindowPosTop = this.Top;
				}
		}
		
		/// <summary>
		/// Saves the size only in the Normal state and the window state only when it is not
		/// minimized, so the settings keep the last normal size and the last non-minimized state.
		/// Errors go to Program.ErrorHandler.
		/// </summary>
		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			if (!_loaded) { return; }

			try 
			{
				if ( Program.g_UserSettings == null )
				{
					return;
				}
				
				UserSettings settings = Program.g_UserSettings;
				if (this.WindowState == FormWindowState.Normal)
				{
					settings.WindowPosWidth = this.Width;
					settings.WindowPosHeight = this.Height;
				}
				if (this.WindowState != FormWindowState.Minimized)
				{
					settings.WindowState = (int)this.WindowState;
				}
			} 
			catch ( Exception e )
			{
				Program.ErrorHandler(e);
			}
		}

        /// <summary>
        /// Builds one line per tab page, each filename followed by '\n', which is the format
        /// RestoreDockPanel splits. Every page must be a FrmCBAPanel or the cast throws
        /// InvalidCastException.
        /// </summary>
        private string saveDockConfig()
        {
            string sRet = "";
            foreach (C1DockingTabPage page in dpMain.TabPages)
            {
                sRet += ((FrmCBAPanel)page).Filename;
                sRet += '\n';
            }
            return sRet;
        }

		#endregion




		/// <summary>
		/// Win32 window imports. OpenIcon, GetWindow and SetForegroundWindow take the handle as a
		/// 32-bit int while FindWindow returns IntPtr, so callers convert between the two.
		/// </summary>
		[DllImport("USER32.DLL", CallingConvention=CallingConvention.StdCall, SetLastError=true)]
		private static extern int OpenIcon(int hwnd);

		[DllImport("USER32.DLL", CallingConvention=CallingConvention.StdCall, SetLastError=true)]
		private static extern IntPtr FindWindow([MarshalAs(UnmanagedType.LPStr)] string lpClassName,
												[MarshalAs(UnmanagedType.LPStr)] string lpWindowName);

		[DllImport("USER32.DLL", CallingConvention=CallingConvention.StdCall, SetLastError=true)]
		private static extern int GetWindow(int hwnd, int wCmd);

		[DllImport("USER32.DLL", CallingConvention=CallingConvention.StdCall, SetLastError=true)]
		private static extern int SetForegroundWindow(int hwnd);

	}
}

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace IXMENEX
{
	public partial class FrmMain : System.Windows.Forms.Form
	{
		#region "Designer"

		/// <summary>
		/// Builds the menus, ribbon tabs, tab groups and status bar of the main window
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmMain));
			this.testlabel = new C1.Win.C1Ribbon.RibbonButton();
			this.splitMain = new System.Windows.Forms.SplitContainer();
			this.dpMain = new CBATabControl();
			this.dpSecondary = new CBATabControl();
			this.mnuMain = new System.Windows.Forms.MenuStrip();
			this.mnuFile = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuFileNewTest = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuFileSep0 = new System.Windows.Forms.ToolStripSeparator();
			this.mnuFileOverlay = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuFileOpen = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuFileSep1 = new System.Windows.Forms.ToolStripSeparator();
			this.mnuFileClose = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuFileSep2 = new System.Windows.Forms.ToolStripSeparator();
			this.mnuFileSave = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuFileSaveAs = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuFileExport = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuFileExportImage = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuFileSep3 = new System.Windows.Forms.ToolStripSeparator();
			this.mnuFilePrint = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuFilePrintPreview = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuFilePrintSetup = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuFileSep4 = new System.Windows.Forms.ToolStripSeparator();
			this.mnuFilePrintLabels = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuFileSep5 = new System.Windows.Forms.ToolStripSeparator();
			this.mnuFileRecentFiles = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.tsNotesVisible = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuFileSep6 = new System.Windows.Forms.ToolStripSeparator();
			this.mnuFileExit = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuTools = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuToolsPreferences = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuToolsLabCalibrate = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuToolsCalibrateTempProbe = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuToolsCalibrateCurrent = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuToolsCalibrateVoltage = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuToolsSep0 = new System.Windows.Forms.ToolStripSeparator();
			this.mnuToolsRegister = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuWindow = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuWindowHorizontal = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
			this.mnuHelp = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuHelpContents = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuHelpIndex = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuHelpSep0 = new System.Windows.Forms.ToolStripSeparator();
			this.mnuHelpAbout = new System.Windows.Forms.ToolStripMenuItem();
			this.ssMain = new System.Windows.Forms.StatusStrip();
			this.cellMessage = new System.Windows.Forms.ToolStripStatusLabel();
			this.cbaMessage = new System.Windows.Forms.ToolStripStatusLabel();
			this.fnCBA = new System.Windows.Forms.ToolStripStatusLabel();
			this.tsCBA = new System.Windows.Forms.ToolStripStatusLabel();
			this.rbnmenuMain = new C1.Win.C1Ribbon.C1Ribbon();
			this.ribbonApplicationMenu1 = new C1.Win.C1Ribbon.RibbonApplicationMenu();
			this.ribbonConfigToolBar1 = new C1.Win.C1Ribbon.RibbonConfigToolBar();
			this.ribbonQat1 = new C1.Win.C1Ribbon.RibbonQat();
			this.ribbonTab1 = new C1.Win.C1Ribbon.RibbonTab();
			this.ribbonGroup1 = new C1.Win.C1Ribbon.RibbonGroup();
			this.rbnbtnOpen = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnSave = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnPrint = new C1.Win.C1Ribbon.RibbonButton();
			this.ribbonGroup5 = new C1.Win.C1Ribbon.RibbonGroup();
			this.rbnbtnSelectPan = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnResetPanZoom = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnZoomIn = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnZoomOut = new C1.Win.C1Ribbon.RibbonButton();
			this.ribbonGroup25 = new C1.Win.C1Ribbon.RibbonGroup();
			this.rbnbtnNewTest = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnAppendTest = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnQuickLoadTest = new C1.Win.C1Ribbon.RibbonButton();
			this.ribbonGroup4 = new C1.Win.C1Ribbon.RibbonGroup();
			this.rbnbtnTestProperties = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnStart = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnStop = new C1.Win.C1Ribbon.RibbonButton();
			this.ribbonGroup6 = new C1.Win.C1Ribbon.RibbonGroup();
			this.rbnbtnContents = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnIndex = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnAbout = new C1.Win.C1Ribbon.RibbonButton();
			this.rbntabFile = new C1.Win.C1Ribbon.RibbonTab();
			this.ribbonGroup2 = new C1.Win.C1Ribbon.RibbonGroup();
			this.ribbonToolBar1 = new C1.Win.C1Ribbon.RibbonToolBar();
			this.rbnbtnTest_Open = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnTest_Close = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnmenuRecentFiles = new C1.Win.C1Ribbon.RibbonMenu();
			this.rbnbtnFile_CloseAll = new C1.Win.C1Ribbon.RibbonButton();
			this.ribbonGroup29 = new C1.Win.C1Ribbon.RibbonGroup();
			this.rbnbtnTest_Overlay = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnFile_DeleteFile = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnFile_RenameFile = new C1.Win.C1Ribbon.RibbonButton();
			this.ribbonGroup24 = new C1.Win.C1Ribbon.RibbonGroup();
			this.rbnbtnTest_Save = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnTest_SaveAs = new C1.Win.C1Ribbon.RibbonButton();
			this.ribbonGroup17 = new C1.Win.C1Ribbon.RibbonGroup();
			this.rbnbtnChart_Print = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnView_PrintSetup = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnChart_PrintPreview = new C1.Win.C1Ribbon.RibbonButton();
			this.ribBtnPrintCurrentTest = new C1.Win.C1Ribbon.RibbonButton();
			this.ribbonGroup10 = new C1.Win.C1Ribbon.RibbonGroup();
			this.rbnbtnView_Export = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnView_ExportImage = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnExportSummary = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnButtonFolderExport = new C1.Win.C1Ribbon.RibbonButton();
			this.ribbonGroup28 = new C1.Win.C1Ribbon.RibbonGroup();
			this.rbnbtnFile_Contents = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnFile_Index = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnFile_About = new C1.Win.C1Ribbon.RibbonButton();
			this.rbntabTest = new C1.Win.C1Ribbon.RibbonTab();
			this.ribbonGroup15 = new C1.Win.C1Ribbon.RibbonGroup();
			this.rbnbtnNewTestFile = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnTest_AppendTest = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnTest_QuickLoadTest = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnTest_ExtendTest = new C1.Win.C1Ribbon.RibbonButton();
			this.ribbonGroup19 = new C1.Win.C1Ribbon.RibbonGroup();
			this.rbnbtnTest_TestPropreties = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnTest_Start = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnTest_Stop = new C1.Win.C1Ribbon.RibbonButton();
			this.ribbonGroup26 = new C1.Win.C1Ribbon.RibbonGroup();
			this.rbnbtnTest_PrintLabels = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnTest_ExportTest = new C1.Win.C1Ribbon.RibbonButton();
			this.ribbonGroup8 = new C1.Win.C1Ribbon.RibbonGroup();
			this.rbnbtnTest_Contents = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnTest_Index = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnTest_About = new C1.Win.C1Ribbon.RibbonButton();
			this.rbntabView = new C1.Win.C1Ribbon.RibbonTab();
			this.rbnbtnView_ToggleExpectedResults = new C1.Win.C1Ribbon.RibbonGroup();
			this.rbnbtnView_NotesVisible = new C1.Win.C1Ribbon.RibbonCheckBox();
			this.rbnchkView_ExpectedResults = new C1.Win.C1Ribbon.RibbonCheckBox();
			this.rbnbtnCombineToRagone = new C1.Win.C1Ribbon.RibbonButton();
			this.ribbonGroup27 = new C1.Win.C1Ribbon.RibbonGroup();
			this.rbnbtnViewAll = new C1.Win.C1Ribbon.RibbonButton();
			this.ribbonGroup16 = new C1.Win.C1Ribbon.RibbonGroup();
			this.rbnbtnView_NewHorizTabGrp = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnUnsplitWindow = new C1.Win.C1Ribbon.RibbonButton();
			this.ribbonGroup7 = new C1.Win.C1Ribbon.RibbonGroup();
			this.rbnbtnView_ResetPanZoom = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnView_toggleZoom = new C1.Win.C1Ribbon.RibbonToggleButton();
			this.rbnbtnView_TogglePan = new C1.Win.C1Ribbon.RibbonToggleButton();
			this.rbnbtnView_ZoomIn = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnView_ZoomOut = new C1.Win.C1Ribbon.RibbonButton();
			this.ribbonGroup13 = new C1.Win.C1Ribbon.RibbonGroup();
			this.rbnbtnView_Contents = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnView_Index = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnView_About = new C1.Win.C1Ribbon.RibbonButton();
			this.rbntabChart = new C1.Win.C1Ribbon.RibbonTab();
			this.ribbonGroup12 = new C1.Win.C1Ribbon.RibbonGroup();
			this.rbnbtnChart_ChartProperties = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnView_Combine = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnView_Truncate = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnView_Overlay = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnChart_Extract = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnGroupSeries = new C1.Win.C1Ribbon.RibbonGroup();
			this.rbnbtnChart_TestProperties = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnChart_HideTest = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnChart_HideOtherTests = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnChart_UnhideAllTests = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnChart_DeleteTest = new C1.Win.C1Ribbon.RibbonButton();
			this.ribbonGroup20 = new C1.Win.C1Ribbon.RibbonGroup();
			this.rbnbtnChart_SmoothenCurve = new C1.Win.C1Ribbon.RibbonButton();
			this.ribbonGroup18 = new C1.Win.C1Ribbon.RibbonGroup();
			this.rbnbtnChart_Contents = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnChart_Index = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnChart_About = new C1.Win.C1Ribbon.RibbonButton();
			this.rbntabTools = new C1.Win.C1Ribbon.RibbonTab();
			this.ribbonGroup3 = new C1.Win.C1Ribbon.RibbonGroup();
			this.rbnbtnTools_Preferences = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnTools_CBADevices = new C1.Win.C1Ribbon.RibbonButton();
			this.ribbonGroup9 = new C1.Win.C1Ribbon.RibbonGroup();
			this.rbnbtnUnitTest = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnOpenDataFolder = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnOpenWorkingDirectory = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnTools_TestBtn = new C1.Win.C1Ribbon.RibbonButton();
			this.ribbonGroup11 = new C1.Win.C1Ribbon.RibbonGroup();
			this.rbnbtnTools_TempCalib = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnTools_CalibCurr = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnTools_CalibVolt = new C1.Win.C1Ribbon.RibbonButton();
			this.ribbonGroup14 = new C1.Win.C1Ribbon.RibbonGroup();
			this.rbnbtnTools_Contents = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnTools_Index = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnTools_About = new C1.Win.C1Ribbon.RibbonButton();
			this.rbntabWeb = new C1.Win.C1Ribbon.RibbonTab();
			this.ribbonGroup21 = new C1.Win.C1Ribbon.RibbonGroup();
			this.rbnbtnWeb_SoftwareUpdate = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnWeb_Support = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnWeb_Repair = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnWeb_Tutorials = new C1.Win.C1Ribbon.RibbonButton();
			this.ribbonGroup22 = new C1.Win.C1Ribbon.RibbonGroup();
			this.rbnbtnPublishTest = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnReviewPublished = new C1.Win.C1Ribbon.RibbonButton();
			this.ribbonGroup23 = new C1.Win.C1Ribbon.RibbonGroup();
			this.rbnbtnWeb_Contents = new C1.Win.C1Ribbon.RibbonButton();
			this.rbnbtnWeb_Index = new C1.Win.C1Ribbon.RibbonButton();
			this.rnbtnWeb_About = new C1.Win.C1Ribbon.RibbonButton();
			((System.ComponentModel.ISupportInitialize)(this.splitMain)).BeginInit();
			this.splitMain.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dpMain)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dpSecondary)).BeginInit();
			this.mnuMain.SuspendLayout();
			this.ssMain.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.rbnmenuMain)).BeginInit();
			this.SuspendLayout();
			// 
			// testlabel
			// 
			this.testlabel.Name = "testlabel";
			// 
			// splitMain
			// 
			this.splitMain.Dock = DockStyle.Fill;
			this.splitMain.Enabled = false;
			this.splitMain.Location = new Point(0, 0);
			this.splitMain.Name = "splitMain";
			this.splitMain.Orientation = Orientation.Horizontal;
			this.splitMain.Size = new Size(984, 461);
			this.splitMain.SplitterDistance = 147;
			this.splitMain.TabIndex = 2;
			this.splitMain.Visible = false;
			// 
			// dpMain
			// 
			this.dpMain.AllowDrop = true;
			this.dpMain.CanCloseTabs = true;
			this.dpMain.CanMoveTabs = true;
			this.dpMain.Dock = DockStyle.Fill;
			this.dpMain.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.World);
			this.dpMain.KeepClosedPages = false;
			this.dpMain.Location = new Point(0, 148);
			this.dpMain.Name = "dpMain";
			this.dpMain.SelectedTabBold = true;
			this.dpMain.ShowTabList = true;
			this.dpMain.ShowToolTips = true;
			this.dpMain.Size = new Size(984, 287);
			this.dpMain.TabAreaBorder = true;
			this.dpMain.TabAreaSpacing = 5;
			this.dpMain.TabIndex = 1;
			this.dpMain.TabsCanFocus = false;
			this.dpMain.TabsSpacing = 2;
			this.dpMain.TabStyle = C1.Win.C1Command.TabStyleEnum.Office2003;
			this.dpMain.VisualStyleBase = C1.Win.C1Command.VisualStyle.Office2010Silver;
			this.dpMain.SelectedIndexChanging += new C1.Win.C1Command.SelectedIndexChangingEventHandler(this.dpMain_ChangingTab);
			this.dpMain.SelectedIndexChanged += new EventHandler(this.dpMain_ActiveDocumentChanged);
			this.dpMain.TabPageClosed += new C1.Win.C1Command.TabPageEventHandler(this.dpMain_TabPageClosed);
			this.dpMain.DragDrop += new DragEventHandler(this.dpMain_DragDrop);
			this.dpMain.DragEnter += new DragEventHandler(this.dpMain_DragEnter);
			// 
			// dpSecondary
			// 
			this.dpSecondary.AllowDrop = true;
			this.dpSecondary.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.dpSecondary.CanCloseTabs = true;
			this.dpSecondary.CanMoveTabs = true;
			this.dpSecondary.Enabled = false;
			this.dpSecondary.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.World);
			this.dpSecondary.KeepClosedPages = false;
			this.dpSecondary.Location = new Point(0, 435);
			this.dpSecondary.Name = "dpSecondary";
			this.dpSecondary.SelectedTabBold = true;
			this.dpSecondary.ShowTabList = true;
			this.dpSecondary.ShowToolTips = true;
			this.dpSecondary.Size = new Size(984, 476);
			this.dpSecondary.TabAreaBorder = true;
			this.dpSecondary.TabAreaSpacing = 5;
			this.dpSecondary.TabIndex = 1;
			this.dpSecondary.TabsCanFocus = false;
			this.dpSecondary.TabsSpacing = 2;
			this.dpSecondary.TabStyle = C1.Win.C1Command.TabStyleEnum.Office2003;
			this.dpSecondary.Visible = false;
			this.dpSecondary.VisualStyleBase = C1.Win.C1Command.VisualStyle.Office2010Silver;
			this.dpSecondary.SelectedIndexChanged += new EventHandler(this.dpMain_ActiveDocumentChanged);
			this.dpSecondary.DragDrop += new DragEventHandler(this.dpMain_DragDrop);
			this.dpSecondary.DragEnter += new DragEventHandler(this.dpMain_DragEnter);
			// 
			// mnuMain
			// 
			this.mnuMain.ImageScalingSize = new Size(20, 20);
			this.mnuMain.Items.AddRange(new ToolStripItem[] {
				this.mnuFile,
				this.mnuTools,
				this.mnuWindow,
				this.mnuHelp});
			this.mnuMain.Location = new Point(0, 148);
			this.mnuMain.MdiWindowListItem = this.mnuWindow;
			this.mnuMain.Name = "mnuMain";
			this.mnuMain.Padding = new Padding(4, 2, 0, 2);
			this.mnuMain.Size = new Size(886, 24);
			this.mnuMain.TabIndex = 3;
			this.mnuMain.Text = "menuStrip1";
			this.mnuMain.Visible = false;
			// 
			// mnuFile
			// 
			this.mnuFile.DropDownItems.AddRange(new ToolStripItem[] {
				this.mnuFileNewTest,
				this.mnuFileSep0,
				this.mnuFileOverlay,
				this.mnuFileOpen,
				this.mnuFileSep1,
				this.mnuFileClose,
				this.mnuFileSep2,
				this.mnuFileSave,
				this.mnuFileSaveAs,
				this.mnuFileExport,
				this.mnuFileExportImage,
				this.mnuFileSep3,
				this.mnuFilePrint,
				this.mnuFilePrintPreview,
				this.mnuFilePrintSetup,
				this.mnuFileSep4,
				this.mnuFilePrintLabels,
				this.mnuFileSep5,
				this.mnuFileRecentFiles,
				this.toolStripSeparator2,
				this.tsNotesVisible,
				this.mnuFileSep6,
				this.mnuFileExit});
			this.mnuFile.MergeIndex = 0;
			this.mnuFile.Name = "mnuFile";
			this.mnuFile.Size = new Size(37, 20);
			this.mnuFile.Text = "&File";
			// 
			// mnuFileNewTest
			// 
			this.mnuFileNewTest.Name = "mnuFileNewTest";
			this.mnuFileNewTest.Size = new Size(157, 22);
			this.mnuFileNewTest.Text = "&New File...";
			this.mnuFileNewTest.Click += new EventHandler(this.mnuFileNewTest_Click);
			// 
			// mnuFileSep0
			// 
			this.mnuFileSep0.Name = "mnuFileSep0";
			this.mnuFileSep0.Size = new Size(154, 6);
			// 
			// mnuFileOverlay
			// 
			this.mnuFileOverlay.Name = "mnuFileOverlay";
			this.mnuFileOverlay.Size = new Size(157, 22);
			this.mnuFileOverlay.Text = "O&verlay...";
			this.mnuFileOverlay.Click += new EventHandler(this.mnuFileOverlay_Click);
			// 
			// mnuFileOpen
			// 
			this.mnuFileOpen.Name = "mnuFileOpen";
			this.mnuFileOpen.Size = new Size(157, 22);
			this.mnuFileOpen.Text = "&Open...";
			this.mnuFileOpen.Click += new EventHandler(this.mnuFileOpen_Click);
			// 
			// mnuFileSep1
			// 
			this.mnuFileSep1.Name = "mnuFileSep1";
			this.mnuFileSep1.Size = new Size(154, 6);
			// 
			// mnuFileClose
			// 
			this.mnuFileClose.Name = "mnuFileClose";
			this.mnuFileClose.Size = new Size(157, 22);
			this.mnuFileClose.Text = "&Close";
			this.mnuFileClose.Click += new EventHandler(this.mnuFileClose_Click);
			// 
			// mnuFileSep2
			// 
			this.mnuFileSep2.Name = "mnuFileSep2";
			this.mnuFileSep2.Size = new Size(154, 6);
			// 
			// mnuFileSave
			// 
			this.mnuFileSave.Name = "mnuFileSave";
			this.mnuFileSave.Size = new Size(157, 22);
			this.mnuFileSave.Text = "&Save";
			this.mnuFileSave.Click += new EventHandler(this.mnuFileSave_Click);
			// 
			// mnuFileSaveAs
			// 
			this.mnuFileSaveAs.Name = "mnuFileSaveAs";
			this.mnuFileSaveAs.Size = new Size(157, 22);
			this.mnuFileSaveAs.Text = "Save &As...";
			this.mnuFileSaveAs.Click += new EventHandler(this.mnuFileSaveAs_Click);
			// 
			// mnuFileExport
			// 
			this.mnuFileExport.Name = "mnuFileExport";
			this.mnuFileExport.Size = new Size(157, 22);
			this.mnuFileExport.Text = "Expor&t As Text...";
			this.mnuFileExport.Click += new EventHandler(this.mnuFileExport_Click);
			// 
			// mnuFileExportImage
			// 
			this.mnuFileExportImage.Name = "mnuFileExportImage";
			this.mnuFileExportImage.Size = new Size(157, 22);
			this.mnuFileExportImage.Text = "Export &Image...";
			this.mnuFileExportImage.Click += new EventHandler(this.mnuFileExportImage_Click);
			// 
			// mnuFileSep3
			// 
			this.mnuFileSep3.Name = "mnuFileSep3";
			this.mnuFileSep3.Size = new Size(154, 6);
			// 
			// mnuFilePrint
			// 
			this.mnuFilePrint.Name = "mnuFilePrint";
			this.mnuFilePrint.ShortcutKeys = Keys.Control | Keys.P;
			this.mnuFilePrint.Size = new Size(157, 22);
			this.mnuFilePrint.Text = "&Print...";
			this.mnuFilePrint.Click += new EventHandler(this.mnuFilePrint_Click);
			// 
			// mnuFilePrintPreview
			// 
			this.mnuFilePrintPreview.Name = "mnuFilePrintPreview";
			this.mnuFilePrintPreview.Size = new Size(157, 22);
			this.mnuFilePrintPreview.Text = "Print Pre&view...";
			this.mnuFilePrintPreview.Click += new EventHandler(this.mnuFilePrintPreview_Click);
			// 
			// mnuFilePrintSetup
			// 
			this.mnuFilePrintSetup.Name = "mnuFilePrintSetup";
			this.mnuFilePrintSetup.Size = new Size(157, 22);
			this.mnuFilePrintSetup.Text = "P&rint Setup...";
			this.mnuFilePrintSetup.Visible = false;
			this.mnuFilePrintSetup.Click += new EventHandler(this.mnuFilePrintSetup_Click);
			// 
			// mnuFileSep4
			// 
			this.mnuFileSep4.Name = "mnuFileSep4";
			this.mnuFileSep4.Size = new Size(154, 6);
			// 
			// mnuFilePrintLabels
			// 
			this.mnuFilePrintLabels.Name = "mnuFilePrintLabels";
			this.mnuFilePrintLabels.Size = new Size(157, 22);
			this.mnuFilePrintLabels.Text = "Print &Labels...";
			this.mnuFilePrintLabels.Click += new EventHandler(this.mnuFilePrintLabels_Click);
			// 
			// mnuFileSep5
			// 
			this.mnuFileSep5.Name = "mnuFileSep5";
			this.mnuFileSep5.Size = new Size(154, 6);
			// 
			// mnuFileRecentFiles
			// 
			this.mnuFileRecentFiles.Name = "mnuFileRecentFiles";
			this.mnuFileRecentFiles.Size = new Size(157, 22);
			this.mnuFileRecentFiles.Text = "Recent &Files";
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new Size(154, 6);
			// 
			// tsNotesVisible
			// 
			this.tsNotesVisible.Checked = true;
			this.tsNotesVisible.CheckOnClick = true;
			this.tsNotesVisible.CheckState = CheckState.Checked;
			this.tsNotesVisible.Enabled = false;
			this.tsNotesVisible.Name = "tsNotesVisible";
			this.tsNotesVisible.Size = new Size(157, 22);
			this.tsNotesVisible.Text = "Notes Visible";
			this.tsNotesVisible.Click += new EventHandler(this.tsNotesVisible_Click);
			// 
			// mnuFileSep6
			// 
			this.mnuFileSep6.Name = "mnuFileSep6";
			this.mnuFileSep6.Size = new Size(154, 6);
			// 
			// mnuFileExit
			// 
			this.mnuFileExit.Name = "mnuFileExit";
			this.mnuFileExit.Size = new Size(157, 22);
			this.mnuFileExit.Text = "E&xit";
			this.mnuFileExit.Click += new EventHandler(this.mnuFileExit_Click);
			// 
			// mnuTools
			// 
			this.mnuTools.DropDownItems.AddRange(new ToolStripItem[] {
				this.mnuToolsPreferences,
				this.mnuToolsLabCalibrate,
				this.mnuToolsSep0,
				this.mnuToolsRegister});
			this.mnuTools.Name = "mnuTools";
			this.mnuTools.Size = new Size(46, 20);
			this.mnuTools.Text = "&Tools";
			// 
			// mnuToolsPreferences
			// 
			this.mnuToolsPreferences.Name = "mnuToolsPreferences";
			this.mnuToolsPreferences.Size = new Size(149, 22);
			this.mnuToolsPreferences.Text = "&Preferences...";
			this.mnuToolsPreferences.Click += new EventHandler(this.mnuToolsPreferences_Click);
			// 
			// mnuToolsLabCalibrate
			// 
			this.mnuToolsLabCalibrate.DropDownItems.AddRange(new ToolStripItem[] {
				this.mnuToolsCalibrateTempProbe,
				this.mnuToolsCalibrateCurrent,
				this.mnuToolsCalibrateVoltage});
			this.mnuToolsLabCalibrate.Name = "mnuToolsLabCalibrate";
			this.mnuToolsLabCalibrate.Size = new Size(149, 22);
			this.mnuToolsLabCalibrate.Text = "&Lab Calibrate";
			this.mnuToolsLabCalibrate.DropDownOpening += new EventHandler(this.mnuToolsLabCalibrate_DropDownOpening);
			// 
			// mnuToolsCalibrateTempProbe
			// 
			this.mnuToolsCalibrateTempProbe.Name = "mnuToolsCalibrateTempProbe";
			this.mnuToolsCalibrateTempProbe.Size = new Size(183, 22);
			this.mnuToolsCalibrateTempProbe.Text = "&Temperature Probe...";
			this.mnuToolsCalibrateTempProbe.Click += new EventHandler(this.mnuToolsCalibrateTempCalib_Click);
			// 
			// mnuToolsCalibrateCurrent
			// 
			this.mnuToolsCalibrateCurrent.Name = "mnuToolsCalibrateCurrent";
			this.mnuToolsCalibrateCurrent.Size = new Size(183, 22);
			this.mnuToolsCalibrateCurrent.Text = "&Current Calibrate...";
			this.mnuToolsCalibrateCurrent.Click += new EventHandler(this.mnuToolsCalibrateCurrent_Click);
			// 
			// mnuToolsCalibrateVoltage
			// 
			this.mnuToolsCalibrateVoltage.Name = "mnuToolsCalibrateVoltage";
			this.mnuToolsCalibrateVoltage.Size = new Size(183, 22);
			this.mnuToolsCalibrateVoltage.Text = "&Voltage Calibrate...";
			this.mnuToolsCalibrateVoltage.Click += new EventHandler(this.mnuToolsVoltageCalibrate_Click);
			// 
			// mnuToolsSep0
			// 
			this.mnuToolsSep0.Name = "mnuToolsSep0";
			this.mnuToolsSep0.Size = new Size(146, 6);
			// 
			// mnuToolsRegister
			// 
			this.mnuToolsRegister.Name = "mnuToolsRegister";
			this.mnuToolsRegister.Size = new Size(149, 22);
			this.mnuToolsRegister.Text = "CBA Devices...";
			this.mnuToolsRegister.Click += new EventHandler(this.mnuToolsRegister_Click);
			// 
			// mnuWindow
			// 
			this.mnuWindow.DropDownItems.AddRange(new ToolStripItem[] {
				this.mnuWindowHorizontal,
				this.toolStripMenuItem2});
			this.mnuWindow.MergeAction = MergeAction.Insert;
			this.mnuWindow.MergeIndex = 2;
			this.mnuWindow.Name = "mnuWindow";
			this.mnuWindow.Size = new Size(63, 20);
			this.mnuWindow.Text = "&Window";
			this.mnuWindow.DropDownOpening += new EventHandler(this.mnuWindow_DropDownOpening);
			// 
			// mnuWindowHorizontal
			// 
			this.mnuWindowHorizontal.Name = "mnuWindowHorizontal";
			this.mnuWindowHorizontal.Size = new Size(213, 22);
			this.mnuWindowHorizontal.Text = "New Horizontal Tab Group";
			this.mnuWindowHorizontal.Click += new EventHandler(this.mnuWindowHorizontal_Click);
			// 
			// toolStripMenuItem2
			// 
			this.toolStripMenuItem2.Name = "toolStripMenuItem2";
			this.toolStripMenuItem2.Size = new Size(210, 6);
			// 
			// mnuHelp
			// 
			this.mnuHelp.DropDownItems.AddRange(new ToolStripItem[] {
				this.mnuHelpContents,
				this.mnuHelpIndex,
				this.mnuHelpSep0,
				this.mnuHelpAbout});
			this.mnuHelp.MergeIndex = 3;
			this.mnuHelp.Name = "mnuHelp";
			this.mnuHelp.Size = new Size(44, 20);
			this.mnuHelp.Text = "&Help";
			// 
			// mnuHelpContents
			// 
			this.mnuHelpContents.Name = "mnuHelpContents";
			this.mnuHelpContents.Size = new Size(142, 22);
			this.mnuHelpContents.Text = "&Contents";
			this.mnuHelpContents.Click += new EventHandler(this.mnuHelpContents_Click);
			// 
			// mnuHelpIndex
			// 
			this.mnuHelpIndex.Name = "mnuHelpIndex";
			this.mnuHelpIndex.Size = new Size(142, 22);
			this.mnuHelpIndex.Text = "&Index";
			this.mnuHelpIndex.Click += new EventHandler(this.mnuHelpIndex_Click);
			// 
			// mnuHelpSep0
			// 
			this.mnuHelpSep0.Name = "mnuHelpSep0";
			this.mnuHelpSep0.Size = new Size(139, 6);
			// 
			// mnuHelpAbout
			// 
			this.mnuHelpAbout.Name = "mnuHelpAbout";
			this.mnuHelpAbout.Size = new Size(142, 22);
			this.mnuHelpAbout.Text = "&About CBA...";
			this.mnuHelpAbout.Click += new EventHandler(this.mnuHelpAbout_Click);
			// 
			// ssMain
			// 
			this.ssMain.ImageScalingSize = new Size(20, 20);
			this.ssMain.Items.AddRange(new ToolStripItem[] {
				this.cellMessage,
				this.cbaMessage,
				this.fnCBA,
				this.tsCBA});
			this.ssMain.Location = new Point(0, 435);
			this.ssMain.Name = "ssMain";
			this.ssMain.ShowItemToolTips = true;
			this.ssMain.Size = new Size(984, 26);
			this.ssMain.TabIndex = 5;
			this.ssMain.Text = "statusStrip1";
			// 
			// cellMessage
			// 
			this.cellMessage.Name = "cellMessage";
			this.cellMessage.Size = new Size(0, 21);
			// 
			// cbaMessage
			// 
			this.cbaMessage.Name = "cbaMessage";
			this.cbaMessage.Size = new Size(927, 21);
			this.cbaMessage.Spring = true;
			this.cbaMessage.Text = "None Selected";
			this.cbaMessage.TextAlign = ContentAlignment.MiddleRight;
			// 
			// fnCBA
			// 
			this.fnCBA.AutoSize = false;
			this.fnCBA.BorderSides = ToolStripStatusLabelBorderSides.Left;
			this.fnCBA.BorderStyle = Border3DStyle.Etched;
			this.fnCBA.Image = global::IXMENEX.Properties.Resources.fan00;
			this.fnCBA.Name = "fnCBA";
			this.fnCBA.Size = new Size(21, 21);
			// 
			// tsCBA
			// 
			this.tsCBA.AutoSize = false;
			this.tsCBA.BorderSides = ToolStripStatusLabelBorderSides.Left;
			this.tsCBA.BorderStyle = Border3DStyle.Etched;
			this.tsCBA.Image = global::IXMENEX.Properties.Resources.USB2_Disconnected;
			this.tsCBA.Name = "tsCBA";
			this.tsCBA.Size = new Size(21, 21);
			this.tsCBA.Click += new EventHandler(this.tsCBA_Click);
			// 
			// rbnmenuMain
			// 
			this.rbnmenuMain.ApplicationMenuHolder = this.ribbonApplicationMenu1;
			this.rbnmenuMain.ConfigToolBarHolder = this.ribbonConfigToolBar1;
			this.rbnmenuMain.Name = "rbnmenuMain";
			this.rbnmenuMain.QatHolder = this.ribbonQat1;
			this.rbnmenuMain.Tabs.Add(this.ribbonTab1);
			this.rbnmenuMain.Tabs.Add(this.rbntabFile);
			this.rbnmenuMain.Tabs.Add(this.rbntabTest);
			this.rbnmenuMain.Tabs.Add(this.rbntabView);
			this.rbnmenuMain.Tabs.Add(this.rbntabChart);
			this.rbnmenuMain.Tabs.Add(this.rbntabTools);
			this.rbnmenuMain.Tabs.Add(this.rbntabWeb);
			this.rbnmenuMain.VisualStyle = C1.Win.C1Ribbon.VisualStyle.Office2010Silver;
			// 
			// ribbonApplicationMenu1
			// 
			this.ribbonApplicationMenu1.Name = "ribbonApplicationMenu1";
			this.ribbonApplicationMenu1.Visible = false;
			// 
			// ribbonConfigToolBar1
			// 
			this.ribbonConfigToolBar1.Name = "ribbonConfigToolBar1";
			this.ribbonConfigToolBar1.Visible = false;
			// 
			// ribbonQat1
			// 
			this.ribbonQat1.Name = "ribbonQat1";
			// 
			// ribbonTab1
			// 
			this.ribbonTab1.Groups.Add(this.ribbonGroup1);
			this.ribbonTab1.Groups.Add(this.ribbonGroup5);
			this.ribbonTab1.Groups.Add(this.ribbonGroup25);
			this.ribbonTab1.Groups.Add(this.ribbonGroup4);
			this.ribbonTab1.Groups.Add(this.ribbonGroup6);
			this.ribbonTab1.Name = "ribbonTab1";
			this.ribbonTab1.Text = "Home";
			this.ribbonTab1.Visible = false;
			// 
			// ribbonGroup1
			// 
			this.ribbonGroup1.Items.Add(this.rbnbtnOpen);
			this.ribbonGroup1.Items.Add(this.rbnbtnSave);
			this.ribbonGroup1.Items.Add(this.rbnbtnPrint);
			this.ribbonGroup1.Name = "ribbonGroup1";
			this.ribbonGroup1.Text = "File";
			// 
			// rbnbtnOpen
			// 
			this.rbnbtnOpen.Name = "rbnbtnOpen";
			this.rbnbtnOpen.SmallImage = global::IXMENEX.Properties.Resources.open_file_2_24;
			this.rbnbtnOpen.Text = "Open";
			this.rbnbtnOpen.ToolTip = "Open a CBA Test File (*.bt2, *.bt1)";
			this.rbnbtnOpen.Click += new EventHandler(this.mnuFileOpen_Click);
			// 
			// rbnbtnSave
			// 
			this.rbnbtnSave.Name = "rbnbtnSave";
			this.rbnbtnSave.SmallImage = global::IXMENEX.Properties.Resources.save_24;
			this.rbnbtnSave.Text = "Save";
			this.rbnbtnSave.ToolTip = "Save selected file";
			this.rbnbtnSave.Click += new EventHandler(this.mnuFileSave_Click);
			// 
			// rbnbtnPrint
			// 
			this.rbnbtnPrint.Name = "rbnbtnPrint";
			this.rbnbtnPrint.SmallImage = global::IXMENEX.Properties.Resources.print2_24;
			this.rbnbtnPrint.Text = "Print";
			this.rbnbtnPrint.ToolTip = "Print selected file chart";
			this.rbnbtnPrint.Click += new EventHandler(this.mnuFilePrint_Click);
			// 
			// ribbonGroup5
			// 
			this.ribbonGroup5.Items.Add(this.testlabel);
			this.ribbonGroup5.Items.Add(this.rbnbtnSelectPan);
			this.ribbonGroup5.Items.Add(this.rbnbtnResetPanZoom);
			this.ribbonGroup5.Items.Add(this.rbnbtnZoomIn);
			this.ribbonGroup5.Items.Add(this.rbnbtnZoomOut);
			this.ribbonGroup5.Name = "ribbonGroup5";
			this.ribbonGroup5.Text = "Chart";
			// 
			// rbnbtnSelectPan
			// 
			this.rbnbtnSelectPan.Name = "rbnbtnSelectPan";
			this.rbnbtnSelectPan.SmallImage = global::IXMENEX.Properties.Resources.pan_zoom_24;
			this.rbnbtnSelectPan.Tag = "";
			this.rbnbtnSelectPan.Text = "Zoom/Pan";
			this.rbnbtnSelectPan.ToolTip = "Toggle chart zoom/pan mode";
			this.rbnbtnSelectPan.Click += new EventHandler(this.tsbtnSelectPan_Click);
			// 
			// rbnbtnResetPanZoom
			// 
			this.rbnbtnResetPanZoom.Name = "rbnbtnResetPanZoom";
			this.rbnbtnResetPanZoom.SmallImage = global::IXMENEX.Properties.Resources.reset_24;
			this.rbnbtnResetPanZoom.Text = "Reset";
			this.rbnbtnResetPanZoom.ToolTip = "Reset any zoom or pan applied to chart";
			this.rbnbtnResetPanZoom.Click += new EventHandler(this.tsbtnResetPanZoom_Click);
			// 
			// rbnbtnZoomIn
			// 
			this.rbnbtnZoomIn.Name = "rbnbtnZoomIn";
			this.rbnbtnZoomIn.SmallImage = global::IXMENEX.Properties.Resources.zoom_in_24;
			this.rbnbtnZoomIn.Text = "Zoom In";
			this.rbnbtnZoomIn.ToolTip = "Zoom into the chart";
			this.rbnbtnZoomIn.Click += new EventHandler(this.tsbtnZoomIn_Click);
			// 
			// rbnbtnZoomOut
			// 
			this.rbnbtnZoomOut.Name = "rbnbtnZoomOut";
			this.rbnbtnZoomOut.SmallImage = global::IXMENEX.Properties.Resources.zoom_out_24;
			this.rbnbtnZoomOut.Text = "Zoom Out";
			this.rbnbtnZoomOut.ToolTip = "Zoom out of the chart";
			this.rbnbtnZoomOut.Click += new EventHandler(this.tsbtnZoomOut_Click);
			// 
			// ribbonGroup25
			// 
			this.ribbonGroup25.Items.Add(this.rbnbtnNewTest);
			this.ribbonGroup25.Items.Add(this.rbnbtnAppendTest);
			this.ribbonGroup25.Items.Add(this.rbnbtnQuickLoadTest);
			this.ribbonGroup25.Name = "ribbonGroup25";
			this.ribbonGroup25.Text = "Test Load";
			// 
			// rbnbtnNewTest
			// 
			this.rbnbtnNewTest.Description = "Starts a new test on a new graph";
			this.rbnbtnNewTest.LargeImage = global::IXMENEX.Properties.Resources.new_test2_32;
			this.rbnbtnNewTest.Name = "rbnbtnNewTest";
			this.rbnbtnNewTest.Text = "Ne&w Test File";
			this.rbnbtnNewTest.ToolTip = "Start a new test in a new file";
			this.rbnbtnNewTest.Click += new EventHandler(this.mnuFileNewTest_Click);
			// 
			// rbnbtnAppendTest
			// 
			this.rbnbtnAppendTest.LargeImage = global::IXMENEX.Properties.Resources.append_test_32;
			this.rbnbtnAppendTest.Name = "rbnbtnAppendTest";
			this.rbnbtnAppendTest.Text = "Append Test";
			this.rbnbtnAppendTest.ToolTip = "Start a new test in the same file";
			this.rbnbtnAppendTest.Click += new EventHandler(this.rbnbtnAppendTest_Click);
			// 
			// rbnbtnQuickLoadTest
			// 
			this.rbnbtnQuickLoadTest.LargeImage = global::IXMENEX.Properties.Resources.quick_load_test_32;
			this.rbnbtnQuickLoadTest.Name = "rbnbtnQuickLoadTest";
			this.rbnbtnQuickLoadTest.Text = "Quick Load Test";
			this.rbnbtnQuickLoadTest.ToolTip = "Quickly start a dynamic current test at 0A";
			this.rbnbtnQuickLoadTest.Click += new EventHandler(this.rbnbtnQuickLoadTest_Click);
			// 
			// ribbonGroup4
			// 
			this.ribbonGroup4.Items.Add(this.rbnbtnTestProperties);
			this.ribbonGroup4.Items.Add(this.rbnbtnStart);
			this.ribbonGroup4.Items.Add(this.rbnbtnStop);
			this.ribbonGroup4.Name = "ribbonGroup4";
			this.ribbonGroup4.Text = "Test Control";
			// 
			// rbnbtnTestProperties
			// 
			this.rbnbtnTestProperties.LargeImage = global::IXMENEX.Properties.Resources.properties_doc_32;
			this.rbnbtnTestProperties.Name = "rbnbtnTestProperties";
			this.rbnbtnTestProperties.Text = "Test Propreties";
			this.rbnbtnTestProperties.ToolTip = "Open current test properties";
			this.rbnbtnTestProperties.Click += new EventHandler(this.tsbtnTestProperties_Click);
			// 
			// rbnbtnStart
			// 
			this.rbnbtnStart.LargeImage = global::IXMENEX.Properties.Resources.Start;
			this.rbnbtnStart.Name = "rbnbtnStart";
			this.rbnbtnStart.Text = "Start Test";
			this.rbnbtnStart.ToolTip = "Start or pause a test";
			this.rbnbtnStart.Click += new EventHandler(this.rbnbtnStart_Click);
			// 
			// rbnbtnStop
			// 
			this.rbnbtnStop.LargeImage = global::IXMENEX.Properties.Resources.Stop;
			this.rbnbtnStop.Name = "rbnbtnStop";
			this.rbnbtnStop.Text = "Stop Test";
			this.rbnbtnStop.ToolTip = "Stop a running test";
			this.rbnbtnStop.Click += new EventHandler(this.tsbtnStop_Click);
			// 
			// ribbonGroup6
			// 
			this.ribbonGroup6.Items.Add(this.rbnbtnContents);
			this.ribbonGroup6.Items.Add(this.rbnbtnIndex);
			this.ribbonGroup6.Items.Add(this.rbnbtnAbout);
			this.ribbonGroup6.Name = "ribbonGroup6";
			this.ribbonGroup6.Text = "Help";
			// 
			// rbnbtnContents
			// 
			this.rbnbtnContents.Name = "rbnbtnContents";
			this.rbnbtnContents.Text = "Contents";
			this.rbnbtnContents.ToolTip = "Open the help content";
			this.rbnbtnContents.Click += new EventHandler(this.mnuHelpContents_Click);
			// 
			// rbnbtnIndex
			// 
			this.rbnbtnIndex.Name = "rbnbtnIndex";
			this.rbnbtnIndex.Text = "Index";
			this.rbnbtnIndex.ToolTip = "Open the help index";
			this.rbnbtnIndex.Click += new EventHandler(this.mnuHelpIndex_Click);
			// 
			// rbnbtnAbout
			// 
			this.rbnbtnAbout.Name = "rbnbtnAbout";
			this.rbnbtnAbout.Text = "About";
			this.rbnbtnAbout.ToolTip = "About this software";
			this.rbnbtnAbout.Click += new EventHandler(this.mnuHelpAbout_Click);
			// 
			// rbntabFile
			// 
			this.rbntabFile.Groups.Add(this.ribbonGroup2);
			this.rbntabFile.Groups.Add(this.ribbonGroup29);
			this.rbntabFile.Groups.Add(this.ribbonGroup24);
			this.rbntabFile.Groups.Add(this.ribbonGroup17);
			this.rbntabFile.Groups.Add(this.ribbonGroup10);
			this.rbntabFile.Groups.Add(this.ribbonGroup28);
			this.rbntabFile.Name = "rbntabFile";
			this.rbntabFile.Text = "&File";
			// 
			// ribbonGroup2
			// 
			this.ribbonGroup2.Items.Add(this.ribbonToolBar1);
			this.ribbonGroup2.Items.Add(this.rbnbtnTest_Open);
			this.ribbonGroup2.Items.Add(this.rbnbtnTest_Close);
			this.ribbonGroup2.Items.Add(this.rbnmenuRecentFiles);
			this.ribbonGroup2.Items.Add(this.rbnbtnFile_CloseAll);
			this.ribbonGroup2.Name = "ribbonGroup2";
			// 
			// ribbonToolBar1
			// 
			this.ribbonToolBar1.Name = "ribbonToolBar1";
			// 
			// rbnbtnTest_Open
			// 
			this.rbnbtnTest_Open.Name = "rbnbtnTest_Open";
			this.rbnbtnTest_Open.SmallImage = global::IXMENEX.Properties.Resources.open_file_2_24;
			this.rbnbtnTest_Open.Text = "&Open";
			this.rbnbtnTest_Open.ToolTip = "Open a CBA Test File (*.bt2, *.bt1)";
			this.rbnbtnTest_Open.Click += new EventHandler(this.mnuFileOpen_Click);
			// 
			// rbnbtnTest_Close
			// 
			this.rbnbtnTest_Close.Name = "rbnbtnTest_Close";
			this.rbnbtnTest_Close.SmallImage = global::IXMENEX.Properties.Resources.close_file2_24;
			this.rbnbtnTest_Close.Text = "&Close";
			this.rbnbtnTest_Close.ToolTip = "Close selected file";
			this.rbnbtnTest_Close.Click += new EventHandler(this.mnuFileClose_Click);
			// 
			// rbnmenuRecentFiles
			// 
			this.rbnmenuRecentFiles.Name = "rbnmenuRecentFiles";
			this.rbnmenuRecentFiles.SmallImage = global::IXMENEX.Properties.Resources.recent_file_2_24;
			this.rbnmenuRecentFiles.Text = "&Recent Files";
			this.rbnmenuRecentFiles.ToolTip = "List recently opened files";
			// 
			// rbnbtnFile_CloseAll
			// 
			this.rbnbtnFile_CloseAll.Name = "rbnbtnFile_CloseAll";
			this.rbnbtnFile_CloseAll.SmallImage = global::IXMENEX.Properties.Resources.close_file2_24;
			this.rbnbtnFile_CloseAll.Text = "Close All";
			this.rbnbtnFile_CloseAll.Click += new EventHandler(this.FileCloseAll_Click);
			// 
			// ribbonGroup29
			// 
			this.ribbonGroup29.Items.Add(this.rbnbtnTest_Overlay);
			this.ribbonGroup29.Items.Add(this.rbnbtnFile_DeleteFile);
			this.ribbonGroup29.Items.Add(this.rbnbtnFile_RenameFile);
			this.ribbonGroup29.Name = "ribbonGroup29";
			// 
			// rbnbtnTest_Overlay
			// 
			this.rbnbtnTest_Overlay.LargeImage = global::IXMENEX.Properties.Resources.overlay_32;
			this.rbnbtnTest_Overlay.Name = "rbnbtnTest_Overlay";
			this.rbnbtnTest_Overlay.SmallImage = global::IXMENEX.Properties.Resources.overlay_24;
			this.rbnbtnTest_Overlay.Text = "Overlay File";
			this.rbnbtnTest_Overlay.ToolTip = "Include tests from another file in this file";
			this.rbnbtnTest_Overlay.Click += new EventHandler(this.mnuFileOverlay_Click);
			// 
			// rbnbtnFile_DeleteFile
			// 
			this.rbnbtnFile_DeleteFile.Name = "rbnbtnFile_DeleteFile";
			this.rbnbtnFile_DeleteFile.Text = "Delete File";
			this.rbnbtnFile_DeleteFile.Click += new EventHandler(this.FileDelete_Click);
			// 
			// rbnbtnFile_RenameFile
			// 
			this.rbnbtnFile_RenameFile.Name = "rbnbtnFile_RenameFile";
			this.rbnbtnFile_RenameFile.Text = "Rename File";
			this.rbnbtnFile_RenameFile.Click += new EventHandler(this.FileRename_Click);
			// 
			// ribbonGroup24
			// 
			this.ribbonGroup24.Items.Add(this.rbnbtnTest_Save);
			this.ribbonGroup24.Items.Add(this.rbnbtnTest_SaveAs);
			this.ribbonGroup24.Name = "ribbonGroup24";
			// 
			// rbnbtnTest_Save
			// 
			this.rbnbtnTest_Save.Name = "rbnbtnTest_Save";
			this.rbnbtnTest_Save.SmallImage = global::IXMENEX.Properties.Resources.save_24;
			this.rbnbtnTest_Save.Text = "&Save";
			this.rbnbtnTest_Save.ToolTip = "Save selected file";
			this.rbnbtnTest_Save.Click += new EventHandler(this.mnuFileSave_Click);
			// 
			// rbnbtnTest_SaveAs
			// 
			this.rbnbtnTest_SaveAs.Name = "rbnbtnTest_SaveAs";
			this.rbnbtnTest_SaveAs.SmallImage = global::IXMENEX.Properties.Resources.Save_As_24;
			this.rbnbtnTest_SaveAs.Text = "Save &As...";
			this.rbnbtnTest_SaveAs.ToolTip = "Save selected file as";
			this.rbnbtnTest_SaveAs.Click += new EventHandler(this.mnuFileSaveAs_Click);
			// 
			// ribbonGroup17
			// 
			this.ribbonGroup17.Items.Add(this.rbnbtnChart_Print);
			this.ribbonGroup17.Items.Add(this.rbnbtnView_PrintSetup);
			this.ribbonGroup17.Items.Add(this.rbnbtnChart_PrintPreview);
			this.ribbonGroup17.Items.Add(this.ribBtnPrintCurrentTest);
			this.ribbonGroup17.Name = "ribbonGroup17";
			this.ribbonGroup17.DialogLauncherClick += new EventHandler(this.ribbonGroup17_DialogLauncherClick);
			// 
			// rbnbtnChart_Print
			// 
			this.rbnbtnChart_Print.Description = "Ctrl+P";
			this.rbnbtnChart_Print.LargeImage = global::IXMENEX.Properties.Resources.print2_32;
			this.rbnbtnChart_Print.Name = "rbnbtnChart_Print";
			this.rbnbtnChart_Print.Text = "&Print";
			this.rbnbtnChart_Print.ToolTip = "Print selected file chart";
			this.rbnbtnChart_Print.Click += new EventHandler(this.mnuFilePrint_Click);
			// 
			// rbnbtnView_PrintSetup
			// 
			this.rbnbtnView_PrintSetup.Name = "rbnbtnView_PrintSetup";
			this.rbnbtnView_PrintSetup.SmallImage = global::IXMENEX.Properties.Resources.print_setup2_24;
			this.rbnbtnView_PrintSetup.Text = "Print Setup";
			this.rbnbtnView_PrintSetup.ToolTip = "Setup Printer";
			this.rbnbtnView_PrintSetup.Click += new EventHandler(this.mnuFilePrintSetup_Click);
			// 
			// rbnbtnChart_PrintPreview
			// 
			this.rbnbtnChart_PrintPreview.Name = "rbnbtnChart_PrintPreview";
			this.rbnbtnChart_PrintPreview.SmallImage = global::IXMENEX.Properties.Resources.print_preview_24;
			this.rbnbtnChart_PrintPreview.Text = "Print Preview...";
			this.rbnbtnChart_PrintPreview.ToolTip = "Print Preview of selected chart";
			this.rbnbtnChart_PrintPreview.Click += new EventHandler(this.mnuFilePrintPreview_Click);
			// 
			// ribBtnPrintCurrentTest
			// 
			this.ribBtnPrintCurrentTest.Name = "ribBtnPrintCurrentTest";
			this.ribBtnPrintCurrentTest.Text = "Print Current Test";
			this.ribBtnPrintCurrentTest.Click += new EventHandler(this.ribBtnPrintCurrentTest_Click);
			// 
			// ribbonGroup10
			// 
			this.ribbonGroup10.Items.Add(this.rbnbtnView_Export);
			this.ribbonGroup10.Items.Add(this.rbnbtnView_ExportImage);
			this.ribbonGroup10.Items.Add(this.rbnbtnExportSummary);
			this.ribbonGroup10.Items.Add(this.rbnButtonFolderExport);
			this.ribbonGroup10.Name = "ribbonGroup10";
			// 
			// rbnbtnView_Export
			// 
			this.rbnbtnView_Export.LargeImage = global::IXMENEX.Properties.Resources.export_as_text_32;
			this.rbnbtnView_Export.Name = "rbnbtnView_Export";
			this.rbnbtnView_Export.Text = "Export As &CSV";
			this.rbnbtnView_Export.ToolTip = "Export selected file as CSV";
			this.rbnbtnView_Export.Click += new EventHandler(this.mnuFileExport_Click);
			// 
			// rbnbtnView_ExportImage
			// 
			this.rbnbtnView_ExportImage.LargeImage = global::IXMENEX.Properties.Resources.export_as_image_32;
			this.rbnbtnView_ExportImage.Name = "rbnbtnView_ExportImage";
			this.rbnbtnView_ExportImage.SmallImage = global::IXMENEX.Properties.Resources.export_as_image_24;
			this.rbnbtnView_ExportImage.Text = "Export As &Image";
			this.rbnbtnView_ExportImage.ToolTip = "Export selected file as Image";
			this.rbnbtnView_ExportImage.Click += new EventHandler(this.mnuFileExportImage_Click);
			// 
			// rbnbtnExportSummary
			// 
			this.rbnbtnExportSummary.LargeImage = global::IXMENEX.Properties.Resources.export_summary_32;
			this.rbnbtnExportSummary.Name = "rbnbtnExportSummary";
			this.rbnbtnExportSummary.Text = "Export S&ummary";
			this.rbnbtnExportSummary.Click += new EventHandler(this.rbnbtnExportSummary_Click);
			// 
			// rbnButtonFolderExport
			// 
			this.rbnButtonFolderExport.LargeImage = ((Image)(resources.GetObject("rbnButtonFolderExport.LargeImage")));
			this.rbnButtonFolderExport.Name = "rbnButtonFolderExport";
			this.rbnButtonFolderExport.Text = "Export Folder Summary";
			this.rbnButtonFolderExport.Click += new EventHandler(this.rbnButtonFolderExport_Click);
			// 
			// ribbonGroup28
			// 
			this.ribbonGroup28.Items.Add(this.rbnbtnFile_Contents);
			this.ribbonGroup28.Items.Add(this.rbnbtnFile_Index);
			this.ribbonGroup28.Items.Add(this.rbnbtnFile_About);
			this.ribbonGroup28.Name = "ribbonGroup28";
			this.ribbonGroup28.Text = "Help";
			// 
			// rbnbtnFile_Contents
			// 
			this.rbnbtnFile_Contents.Name = "rbnbtnFile_Contents";
			this.rbnbtnFile_Contents.Text = "Contents";
			this.rbnbtnFile_Contents.Click += new EventHandler(this.mnuHelpContents_Click);
			// 
			// rbnbtnFile_Index
			// 
			this.rbnbtnFile_Index.Name = "rbnbtnFile_Index";
			this.rbnbtnFile_Index.Text = "Index";
			this.rbnbtnFile_Index.Click += new EventHandler(this.mnuHelpIndex_Click);
			// 
			// rbnbtnFile_About
			// 
			this.rbnbtnFile_About.Name = "rbnbtnFile_About";
			this.rbnbtnFile_About.Text = "About";
			this.rbnbtnFile_About.Click += new EventHandler(this.mnuHelpAbout_Click);
			// 
			// rbntabTest
			// 
			this.rbntabTest.Groups.Add(this.ribbonGroup15);
			this.rbntabTest.Groups.Add(this.ribbonGroup19);
			this.rbntabTest.Groups.Add(this.ribbonGroup26);
			this.rbntabTest.Groups.Add(this.ribbonGroup8);
			this.rbntabTest.Name = "rbntabTest";
			this.rbntabTest.Text = "&Test";
			// 
			// ribbonGroup15
			// 
			this.ribbonGroup15.Items.Add(this.rbnbtnNewTestFile);
			this.ribbonGroup15.Items.Add(this.rbnbtnTest_AppendTest);
			this.ribbonGroup15.Items.Add(this.rbnbtnTest_QuickLoadTest);
			this.ribbonGroup15.Items.Add(this.rbnbtnTest_ExtendTest);
			this.ribbonGroup15.Name = "ribbonGroup15";
			this.ribbonGroup15.Text = "Test Load";
			// 
			// rbnbtnNewTestFile
			// 
			this.rbnbtnNewTestFile.LargeImage = global::IXMENEX.Properties.Resources.new_test2_32;
			this.rbnbtnNewTestFile.Name = "rbnbtnNewTestFile";
			this.rbnbtnNewTestFile.Text = "&New Test";
			this.rbnbtnNewTestFile.ToolTip = "Start a new test in a new file";
			this.rbnbtnNewTestFile.Click += new EventHandler(this.tsbtnNew_Click);
			// 
			// rbnbtnTest_AppendTest
			// 
			this.rbnbtnTest_AppendTest.LargeImage = global::IXMENEX.Properties.Resources.append_test_32;
			this.rbnbtnTest_AppendTest.Name = "rbnbtnTest_AppendTest";
			this.rbnbtnTest_AppendTest.Text = "&Append Test";
			this.rbnbtnTest_AppendTest.ToolTip = "Start a new test in the same file";
			this.rbnbtnTest_AppendTest.Click += new EventHandler(this.rbnbtnAppendTest_Click);
			// 
			// rbnbtnTest_QuickLoadTest
			// 
			this.rbnbtnTest_QuickLoadTest.LargeImage = global::IXMENEX.Properties.Resources.quick_load_test_32;
			this.rbnbtnTest_QuickLoadTest.Name = "rbnbtnTest_QuickLoadTest";
			this.rbnbtnTest_QuickLoadTest.Text = "&Quick Load Test";
			this.rbnbtnTest_QuickLoadTest.ToolTip = "Quickly start a dynamic current test @ 0A";
			this.rbnbtnTest_QuickLoadTest.Click += new EventHandler(this.rbnbtnQuickLoadTest_Click);
			// 
			// rbnbtnTest_ExtendTest
			// 
			this.rbnbtnTest_ExtendTest.LargeImage = ((Image)(resources.GetObject("rbnbtnTest_ExtendTest.LargeImage")));
			this.rbnbtnTest_ExtendTest.Name = "rbnbtnTest_ExtendTest";
			this.rbnbtnTest_ExtendTest.Text = "Extend Test";
			this.rbnbtnTest_ExtendTest.ToolTip = "Continue a test where it left off";
			this.rbnbtnTest_ExtendTest.Click += new EventHandler(this.rbnbtnTest_ExtendTest_Click);
			// 
			// ribbonGroup19
			// 
			this.ribbonGroup19.Items.Add(this.rbnbtnTest_TestPropreties);
			this.ribbonGroup19.Items.Add(this.rbnbtnTest_Start);
			this.ribbonGroup19.Items.Add(this.rbnbtnTest_Stop);
			this.ribbonGroup19.Name = "ribbonGroup19";
			this.ribbonGroup19.Text = "Test Control";
			// 
			// rbnbtnTest_TestPropreties
			// 
			this.rbnbtnTest_TestPropreties.LargeImage = global::IXMENEX.Properties.Resources.properties_doc_32;
			this.rbnbtnTest_TestPropreties.Name = "rbnbtnTest_TestPropreties";
			this.rbnbtnTest_TestPropreties.Text = "Test &Properties";
			this.rbnbtnTest_TestPropreties.ToolTip = "Opens Test Properties";
			this.rbnbtnTest_TestPropreties.Click += new EventHandler(this.tsbtnTestProperties_Click);
			// 
			// rbnbtnTest_Start
			// 
			this.rbnbtnTest_Start.LargeImage = global::IXMENEX.Properties.Resources.Start;
			this.rbnbtnTest_Start.Name = "rbnbtnTest_Start";
			this.rbnbtnTest_Start.Text = "&Start Test";
			this.rbnbtnTest_Start.ToolTip = "Starts and Pauses a test";
			this.rbnbtnTest_Start.Click += new EventHandler(this.rbnbtnStart_Click);
			// 
			// rbnbtnTest_Stop
			// 
			this.rbnbtnTest_Stop.LargeImage = global::IXMENEX.Properties.Resources.Stop;
			this.rbnbtnTest_Stop.Name = "rbnbtnTest_Stop";
			this.rbnbtnTest_Stop.Text = "S&top Test";
			this.rbnbtnTest_Stop.ToolTip = "Stops a test if currently running";
			this.rbnbtnTest_Stop.Click += new EventHandler(this.tsbtnStop_Click);
			// 
			// ribbonGroup26
			// 
			this.ribbonGroup26.Items.Add(this.rbnbtnTest_PrintLabels);
			this.ribbonGroup26.Items.Add(this.rbnbtnTest_ExportTest);
			this.ribbonGroup26.Name = "ribbonGroup26";
			// 
			// rbnbtnTest_PrintLabels
			// 
			this.rbnbtnTest_PrintLabels.LargeImage = global::IXMENEX.Properties.Resources.print_labels_32;
			this.rbnbtnTest_PrintLabels.Name = "rbnbtnTest_PrintLabels";
			this.rbnbtnTest_PrintLabels.Text = "Print &Labels";
			this.rbnbtnTest_PrintLabels.ToolTip = "Print Labels for tests from file or chart";
			this.rbnbtnTest_PrintLabels.Click += new EventHandler(this.mnuFilePrintLabels_Click);
			// 
			// rbnbtnTest_ExportTest
			// 
			this.rbnbtnTest_ExportTest.LargeImage = global::IXMENEX.Properties.Resources.export_as_text_32;
			this.rbnbtnTest_ExportTest.Name = "rbnbtnTest_ExportTest";
			this.rbnbtnTest_ExportTest.Text = "Export Test";
			this.rbnbtnTest_ExportTest.Click += new EventHandler(this.rbnbtnTestExportTest_Click);
			// 
			// ribbonGroup8
			// 
			this.ribbonGroup8.Items.Add(this.rbnbtnTest_Contents);
			this.ribbonGroup8.Items.Add(this.rbnbtnTest_Index);
			this.ribbonGroup8.Items.Add(this.rbnbtnTest_About);
			this.ribbonGroup8.Name = "ribbonGroup8";
			this.ribbonGroup8.Text = "Help";
			// 
			// rbnbtnTest_Contents
			// 
			this.rbnbtnTest_Contents.Name = "rbnbtnTest_Contents";
			this.rbnbtnTest_Contents.Text = "Contents";
			this.rbnbtnTest_Contents.ToolTip = "Open the help content";
			this.rbnbtnTest_Contents.Click += new EventHandler(this.mnuHelpContents_Click);
			// 
			// rbnbtnTest_Index
			// 
			this.rbnbtnTest_Index.Name = "rbnbtnTest_Index";
			this.rbnbtnTest_Index.Text = "Index";
			this.rbnbtnTest_Index.ToolTip = "Open the help index";
			this.rbnbtnTest_Index.Click += new EventHandler(this.mnuHelpIndex_Click);
			// 
			// rbnbtnTest_About
			// 
			this.rbnbtnTest_About.Name = "rbnbtnTest_About";
			this.rbnbtnTest_About.Text = "About";
			this.rbnbtnTest_About.ToolTip = "About this software";
			this.rbnbtnTest_About.Click += new EventHandler(this.mnuHelpAbout_Click);
			// 
			// rbntabView
			// 
			this.rbntabView.Groups.Add(this.rbnbtnView_ToggleExpectedResults);
			this.rbntabView.Groups.Add(this.ribbonGroup27);
			this.rbntabView.Groups.Add(this.ribbonGroup16);
			this.rbntabView.Groups.Add(this.ribbonGroup7);
			this.rbntabView.Groups.Add(this.ribbonGroup13);
			this.rbntabView.Name = "rbntabView";
			this.rbntabView.Text = "&View";
			// 
			// rbnbtnView_ToggleExpectedResults
			// 
			this.rbnbtnView_ToggleExpectedResults.Items.Add(this.rbnbtnView_NotesVisible);
			this.rbnbtnView_ToggleExpectedResults.Items.Add(this.rbnchkView_ExpectedResults);
			this.rbnbtnView_ToggleExpectedResults.Items.Add(this.rbnbtnCombineToRagone);
			this.rbnbtnView_ToggleExpectedResults.Name = "rbnbtnView_ToggleExpectedResults";
			// 
			// rbnbtnView_NotesVisible
			// 
			this.rbnbtnView_NotesVisible.Checked = true;
			this.rbnbtnView_NotesVisible.Name = "rbnbtnView_NotesVisible";
			this.rbnbtnView_NotesVisible.Text = "Notes Visible";
			this.rbnbtnView_NotesVisible.ToolTip = "Toggle Note Labels on Chart";
			this.rbnbtnView_NotesVisible.Click += new EventHandler(this.tsNotesVisible_Click);
			// 
			// rbnchkView_ExpectedResults
			// 
			this.rbnchkView_ExpectedResults.Name = "rbnchkView_ExpectedResults";
			this.rbnchkView_ExpectedResults.Text = "Expected Results";
			this.rbnchkView_ExpectedResults.Click += new EventHandler(this.cboExpectedResults_Click);
			// 
			// rbnbtnCombineToRagone
			// 
			this.rbnbtnCombineToRagone.Name = "rbnbtnCombineToRagone";
			this.rbnbtnCombineToRagone.Text = "Combine to Ragone";
			this.rbnbtnCombineToRagone.ToolTip = "Create a Ragone chart from this chart";
			this.rbnbtnCombineToRagone.Click += new EventHandler(this.rbnbtnCombineToRagone_Click);
			// 
			// ribbonGroup27
			// 
			this.ribbonGroup27.Items.Add(this.rbnbtnViewAll);
			this.ribbonGroup27.Name = "ribbonGroup27";
			// 
			// rbnbtnViewAll
			// 
			this.rbnbtnViewAll.Name = "rbnbtnViewAll";
			this.rbnbtnViewAll.Text = "View All";
			this.rbnbtnViewAll.Click += new EventHandler(this.rbnbtnViewAll_Click);
			// 
			// ribbonGroup16
			// 
			this.ribbonGroup16.Items.Add(this.rbnbtnView_NewHorizTabGrp);
			this.ribbonGroup16.Items.Add(this.rbnbtnUnsplitWindow);
			this.ribbonGroup16.Name = "ribbonGroup16";
			this.ribbonGroup16.Text = "Window";
			// 
			// rbnbtnView_NewHorizTabGrp
			// 
			this.rbnbtnView_NewHorizTabGrp.LargeImage = global::IXMENEX.Properties.Resources.horizontal_split_32;
			this.rbnbtnView_NewHorizTabGrp.Name = "rbnbtnView_NewHorizTabGrp";
			this.rbnbtnView_NewHorizTabGrp.SmallImage = global::IXMENEX.Properties.Resources.horizontal_split_24;
			this.rbnbtnView_NewHorizTabGrp.Text = "Split Horizontal";
			this.rbnbtnView_NewHorizTabGrp.ToolTip = "Split window horizontally. Tab can be dragged to split";
			this.rbnbtnView_NewHorizTabGrp.Click += new EventHandler(this.mnuWindowHorizontal_Click);
			// 
			// rbnbtnUnsplitWindow
			// 
			this.rbnbtnUnsplitWindow.LargeImage = global::IXMENEX.Properties.Resources.unsplit_window_32;
			this.rbnbtnUnsplitWindow.Name = "rbnbtnUnsplitWindow";
			this.rbnbtnUnsplitWindow.Text = "Unsplit Window";
			this.rbnbtnUnsplitWindow.ToolTip = "Reset custom window docking";
			this.rbnbtnUnsplitWindow.Click += new EventHandler(this.rbnbtnUnsplitWindow_Click);
			// 
			// ribbonGroup7
			// 
			this.ribbonGroup7.Items.Add(this.rbnbtnView_ResetPanZoom);
			this.ribbonGroup7.Items.Add(this.rbnbtnView_toggleZoom);
			this.ribbonGroup7.Items.Add(this.rbnbtnView_TogglePan);
			this.ribbonGroup7.Items.Add(this.rbnbtnView_ZoomIn);
			this.ribbonGroup7.Items.Add(this.rbnbtnView_ZoomOut);
			this.ribbonGroup7.Name = "ribbonGroup7";
			this.ribbonGroup7.Text = "Chart";
			// 
			// rbnbtnView_ResetPanZoom
			// 
			this.rbnbtnView_ResetPanZoom.LargeImage = global::IXMENEX.Properties.Resources.reset_32;
			this.rbnbtnView_ResetPanZoom.Name = "rbnbtnView_ResetPanZoom";
			this.rbnbtnView_ResetPanZoom.Text = "Reset";
			this.rbnbtnView_ResetPanZoom.TextImageRelation = C1.Win.C1Ribbon.TextImageRelation.ImageAboveText;
			this.rbnbtnView_ResetPanZoom.ToolTip = "Reset any zoom or pan applied to chart (F5)";
			this.rbnbtnView_ResetPanZoom.Click += new EventHandler(this.tsbtnResetPanZoom_Click);
			// 
			// rbnbtnView_toggleZoom
			// 
			this.rbnbtnView_toggleZoom.CanDepress = false;
			this.rbnbtnView_toggleZoom.Name = "rbnbtnView_toggleZoom";
			this.rbnbtnView_toggleZoom.Pressed = true;
			this.rbnbtnView_toggleZoom.SmallImage = global::IXMENEX.Properties.Resources.print_preview_24;
			this.rbnbtnView_toggleZoom.Text = "Zoom";
			this.rbnbtnView_toggleZoom.Click += new EventHandler(this.rbnbtnView_toggleZoom_Click);
			// 
			// rbnbtnView_TogglePan
			// 
			this.rbnbtnView_TogglePan.CanDepress = false;
			this.rbnbtnView_TogglePan.Name = "rbnbtnView_TogglePan";
			this.rbnbtnView_TogglePan.SmallImage = global::IXMENEX.Properties.Resources.pan_zoom_24;
			this.rbnbtnView_TogglePan.Text = "Pan";
			this.rbnbtnView_TogglePan.Click += new EventHandler(this.rbnbtnView_TogglePan_Click);
			// 
			// rbnbtnView_ZoomIn
			// 
			this.rbnbtnView_ZoomIn.Name = "rbnbtnView_ZoomIn";
			this.rbnbtnView_ZoomIn.SmallImage = global::IXMENEX.Properties.Resources.zoom_in_24;
			this.rbnbtnView_ZoomIn.Text = "Zoom In";
			this.rbnbtnView_ZoomIn.ToolTip = "Zoom into the chart";
			this.rbnbtnView_ZoomIn.Click += new EventHandler(this.tsbtnZoomIn_Click);
			// 
			// rbnbtnView_ZoomOut
			// 
			this.rbnbtnView_ZoomOut.Name = "rbnbtnView_ZoomOut";
			this.rbnbtnView_ZoomOut.SmallImage = global::IXMENEX.Properties.Resources.zoom_out_24;
			this.rbnbtnView_ZoomOut.Text = "Zoom Out";
			this.rbnbtnView_ZoomOut.ToolTip = "Zoom out of the chart";
			this.rbnbtnView_ZoomOut.Click += new EventHandler(this.tsbtnZoomOut_Click);
			// 
			// ribbonGroup13
			// 
			this.ribbonGroup13.Items.Add(this.rbnbtnView_Contents);
			this.ribbonGroup13.Items.Add(this.rbnbtnView_Index);
			this.ribbonGroup13.Items.Add(this.rbnbtnView_About);
			this.ribbonGroup13.Name = "ribbonGroup13";
			this.ribbonGroup13.Text = "Help";
			// 
			// rbnbtnView_Contents
			// 
			this.rbnbtnView_Contents.Name = "rbnbtnView_Contents";
			this.rbnbtnView_Contents.Text = "Contents";
			this.rbnbtnView_Contents.ToolTip = "Open the help content";
			this.rbnbtnView_Contents.Click += new EventHandler(this.mnuHelpContents_Click);
			// 
			// rbnbtnView_Index
			// 
			this.rbnbtnView_Index.Name = "rbnbtnView_Index";
			this.rbnbtnView_Index.Text = "Index";
			this.rbnbtnView_Index.ToolTip = "Open the help index";
			this.rbnbtnView_Index.Click += new EventHandler(this.mnuHelpIndex_Click);
			// 
			// rbnbtnView_About
			// 
			this.rbnbtnView_About.Name = "rbnbtnView_About";
			this.rbnbtnView_About.Text = "About";
			this.rbnbtnView_About.ToolTip = "About this software";
			this.rbnbtnView_About.Click += new EventHandler(this.mnuHelpAbout_Click);
			// 
			// rbntabChart
			// 
			this.rbntabChart.Groups.Add(this.ribbonGroup12);
			this.rbntabChart.Groups.Add(this.rbnGroupSeries);
			this.rbntabChart.Groups.Add(this.ribbonGroup20);
			this.rbntabChart.Groups.Add(this.ribbonGroup18);
			this.rbntabChart.Name = "rbntabChart";
			this.rbntabChart.Text = "&Chart";
			// 
			// ribbonGroup12
			// 
			this.ribbonGroup12.Items.Add(this.rbnbtnChart_ChartProperties);
			this.ribbonGroup12.Items.Add(this.rbnbtnView_Combine);
			this.ribbonGroup12.Items.Add(this.rbnbtnView_Truncate);
			this.ribbonGroup12.Items.Add(this.rbnbtnView_Overlay);
			this.ribbonGroup12.Items.Add(this.rbnbtnChart_Extract);
			this.ribbonGroup12.Name = "ribbonGroup12";
			this.ribbonGroup12.Text = "Chart";
			// 
			// rbnbtnChart_ChartProperties
			// 
			this.rbnbtnChart_ChartProperties.LargeImage = global::IXMENEX.Properties.Resources.chart_properties_32;
			this.rbnbtnChart_ChartProperties.Name = "rbnbtnChart_ChartProperties";
			this.rbnbtnChart_ChartProperties.Text = "Chart Properties";
			this.rbnbtnChart_ChartProperties.ToolTip = "Open Chart Properties Form";
			this.rbnbtnChart_ChartProperties.Click += new EventHandler(this.rbnbtnChart_ChartProperties_Click);
			// 
			// rbnbtnView_Combine
			// 
			this.rbnbtnView_Combine.Name = "rbnbtnView_Combine";
			this.rbnbtnView_Combine.SmallImage = global::IXMENEX.Properties.Resources.combine_24;
			this.rbnbtnView_Combine.Text = "Combine";
			this.rbnbtnView_Combine.ToolTip = "Append a test to selected test series";
			this.rbnbtnView_Combine.Click += new EventHandler(this.rbnbtnView_Combine_Click);
			// 
			// rbnbtnView_Truncate
			// 
			this.rbnbtnView_Truncate.Name = "rbnbtnView_Truncate";
			this.rbnbtnView_Truncate.SmallImage = global::IXMENEX.Properties.Resources.truncate_24;
			this.rbnbtnView_Truncate.Text = "Truncate";
			this.rbnbtnView_Truncate.ToolTip = "Cut selected test series from a point in time";
			this.rbnbtnView_Truncate.Click += new EventHandler(this.rbnbtnView_Truncate_Click);
			// 
			// rbnbtnView_Overlay
			// 
			this.rbnbtnView_Overlay.Name = "rbnbtnView_Overlay";
			this.rbnbtnView_Overlay.SmallImage = global::IXMENEX.Properties.Resources.overlay_24;
			this.rbnbtnView_Overlay.Text = "Overlay";
			this.rbnbtnView_Overlay.ToolTip = "Include tests from another file in this file";
			this.rbnbtnView_Overlay.Click += new EventHandler(this.mnuFileOverlay_Click);
			// 
			// rbnbtnChart_Extract
			// 
			this.rbnbtnChart_Extract.Name = "rbnbtnChart_Extract";
			this.rbnbtnChart_Extract.SmallImage = global::IXMENEX.Properties.Resources.extract_test2_24;
			this.rbnbtnChart_Extract.Text = "Extract Test";
			this.rbnbtnChart_Extract.ToolTip = "Extract single test series into file";
			this.rbnbtnChart_Extract.Click += new EventHandler(this.rbnbtnChart_Extract_Click);
			// 
			// rbnGroupSeries
			// 
			this.rbnGroupSeries.Items.Add(this.rbnbtnChart_TestProperties);
			this.rbnGroupSeries.Items.Add(this.rbnbtnChart_HideTest);
			this.rbnGroupSeries.Items.Add(this.rbnbtnChart_HideOtherTests);
			this.rbnGroupSeries.Items.Add(this.rbnbtnChart_UnhideAllTests);
			this.rbnGroupSeries.Items.Add(this.rbnbtnChart_DeleteTest);
			this.rbnGroupSeries.Name = "rbnGroupSeries";
			this.rbnGroupSeries.Text = "Test";
			this.rbnGroupSeries.ToolTip = "Right click on a Series to modify its properties";
			// 
			// rbnbtnChart_TestProperties
			// 
			this.rbnbtnChart_TestProperties.LargeImage = global::IXMENEX.Properties.Resources.properties_doc_32;
			this.rbnbtnChart_TestProperties.Name = "rbnbtnChart_TestProperties";
			this.rbnbtnChart_TestProperties.SmallImage = global::IXMENEX.Properties.Resources.properties_doc_24;
			this.rbnbtnChart_TestProperties.Text = "Test Properties";
			this.rbnbtnChart_TestProperties.ToolTip = "Open Test Properties for this test series";
			this.rbnbtnChart_TestProperties.Click += new EventHandler(this.rbnbtnChart_TestProperties_Click);
			// 
			// rbnbtnChart_HideTest
			// 
			this.rbnbtnChart_HideTest.Name = "rbnbtnChart_HideTest";
			this.rbnbtnChart_HideTest.SmallImage = global::IXMENEX.Properties.Resources.hide_test_24;
			this.rbnbtnChart_HideTest.Text = "Hide Test";
			this.rbnbtnChart_HideTest.ToolTip = "Turn the test series invisible in chart";
			this.rbnbtnChart_HideTest.Click += new EventHandler(this.rbnbtnChart_HideTest_Click);
			// 
			// rbnbtnChart_HideOtherTests
			// 
			this.rbnbtnChart_HideOtherTests.Name = "rbnbtnChart_HideOtherTests";
			this.rbnbtnChart_HideOtherTests.SmallImage = global::IXMENEX.Properties.Resources.unhide_other_test_24;
			this.rbnbtnChart_HideOtherTests.Text = "Hide Other Tests";
			this.rbnbtnChart_HideOtherTests.ToolTip = "Turn all but selected test series invisible";
			this.rbnbtnChart_HideOtherTests.Click += new EventHandler(this.rbnbtnChart_HideOtherTests_Click);
			// 
			// rbnbtnChart_UnhideAllTests
			// 
			this.rbnbtnChart_UnhideAllTests.Name = "rbnbtnChart_UnhideAllTests";
			this.rbnbtnChart_UnhideAllTests.SmallImage = global::IXMENEX.Properties.Resources.unhide_all_tests_24;
			this.rbnbtnChart_UnhideAllTests.Text = "Unhide All Tests";
			this.rbnbtnChart_UnhideAllTests.ToolTip = "Reset any invisible tests";
			this.rbnbtnChart_UnhideAllTests.Click += new EventHandler(this.rbnbtnChart_UnhideAllTests_Click);
			// 
			// rbnbtnChart_DeleteTest
			// 
			this.rbnbtnChart_DeleteTest.Name = "rbnbtnChart_DeleteTest";
			this.rbnbtnChart_DeleteTest.SmallImage = global::IXMENEX.Properties.Resources.delete_test_24;
			this.rbnbtnChart_DeleteTest.Text = "Delete Test";
			this.rbnbtnChart_DeleteTest.ToolTip = "Delete selected test series";
			this.rbnbtnChart_DeleteTest.Click += new EventHandler(this.rbnbtnChart_DeleteTest_Click);
			// 
			// ribbonGroup20
			// 
			this.ribbonGroup20.Items.Add(this.rbnbtnChart_SmoothenCurve);
			this.ribbonGroup20.Name = "ribbonGroup20";
			// 
			// rbnbtnChart_SmoothenCurve
			// 
			this.rbnbtnChart_SmoothenCurve.LargeImage = global::IXMENEX.Properties.Resources.smooth_curve_32;
			this.rbnbtnChart_SmoothenCurve.Name = "rbnbtnChart_SmoothenCurve";
			this.rbnbtnChart_SmoothenCurve.Text = "Smoothen Curve";
			this.rbnbtnChart_SmoothenCurve.Click += new EventHandler(this.rbnbtnChart_SmoothenCurve_Click);
			// 
			// ribbonGroup18
			// 
			this.ribbonGroup18.Items.Add(this.rbnbtnChart_Contents);
			this.ribbonGroup18.Items.Add(this.rbnbtnChart_Index);
			this.ribbonGroup18.Items.Add(this.rbnbtnChart_About);
			this.ribbonGroup18.Name = "ribbonGroup18";
			this.ribbonGroup18.Text = "Help";
			// 
			// rbnbtnChart_Contents
			// 
			this.rbnbtnChart_Contents.Name = "rbnbtnChart_Contents";
			this.rbnbtnChart_Contents.Text = "Contents";
			this.rbnbtnChart_Contents.ToolTip = "Open the help content";
			this.rbnbtnChart_Contents.Click += new EventHandler(this.mnuHelpContents_Click);
			// 
			// rbnbtnChart_Index
			// 
			this.rbnbtnChart_Index.Name = "rbnbtnChart_Index";
			this.rbnbtnChart_Index.Text = "Index";
			this.rbnbtnChart_Index.ToolTip = "Open the help index";
			this.rbnbtnChart_Index.Click += new EventHandler(this.mnuHelpIndex_Click);
			// 
			// rbnbtnChart_About
			// 
			this.rbnbtnChart_About.Name = "rbnbtnChart_About";
			this.rbnbtnChart_About.Text = "About";
			this.rbnbtnChart_About.ToolTip = "About this software";
			this.rbnbtnChart_About.Click += new EventHandler(this.mnuHelpAbout_Click);
			// 
			// rbntabTools
			// 
			this.rbntabTools.Groups.Add(this.ribbonGroup3);
			this.rbntabTools.Groups.Add(this.ribbonGroup9);
			this.rbntabTools.Groups.Add(this.ribbonGroup11);
			this.rbntabTools.Groups.Add(this.ribbonGroup14);
			this.rbntabTools.Name = "rbntabTools";
			this.rbntabTools.Text = "T&ools";
			// 
			// ribbonGroup3
			// 
			this.ribbonGroup3.Items.Add(this.rbnbtnTools_Preferences);
			this.ribbonGroup3.Items.Add(this.rbnbtnTools_CBADevices);
			this.ribbonGroup3.Name = "ribbonGroup3";
			// 
			// rbnbtnTools_Preferences
			// 
			this.rbnbtnTools_Preferences.LargeImage = global::IXMENEX.Properties.Resources.preferences_32;
			this.rbnbtnTools_Preferences.Name = "rbnbtnTools_Preferences";
			this.rbnbtnTools_Preferences.Text = "Preferences";
			this.rbnbtnTools_Preferences.ToolTip = "Configure App Settings";
			this.rbnbtnTools_Preferences.Click += new EventHandler(this.mnuToolsPreferences_Click);
			// 
			// rbnbtnTools_CBADevices
			// 
			this.rbnbtnTools_CBADevices.LargeImage = global::IXMENEX.Properties.Resources.cba_devices_32;
			this.rbnbtnTools_CBADevices.Name = "rbnbtnTools_CBADevices";
			this.rbnbtnTools_CBADevices.Text = "CBA Devices";
			this.rbnbtnTools_CBADevices.ToolTip = "Show currently connected devices";
			this.rbnbtnTools_CBADevices.Click += new EventHandler(this.mnuToolsRegister_Click);
			// 
			// ribbonGroup9
			// 
			this.ribbonGroup9.Items.Add(this.rbnbtnUnitTest);
			this.ribbonGroup9.Items.Add(this.rbnbtnOpenDataFolder);
			this.ribbonGroup9.Items.Add(this.rbnbtnOpenWorkingDirectory);
			this.ribbonGroup9.Items.Add(this.rbnbtnTools_TestBtn);
			this.ribbonGroup9.Name = "ribbonGroup9";
			// 
			// rbnbtnUnitTest
			// 
			this.rbnbtnUnitTest.LargeImage = global::IXMENEX.Properties.Resources.unit_test_32;
			this.rbnbtnUnitTest.Name = "rbnbtnUnitTest";
			this.rbnbtnUnitTest.Text = "Unit Test";
			this.rbnbtnUnitTest.ToolTip = "Verify good hardware condition of CBA unit";
			this.rbnbtnUnitTest.Click += new EventHandler(this.rbnbtnUnitTest_Click);
			// 
			// rbnbtnOpenDataFolder
			// 
			this.rbnbtnOpenDataFolder.LargeImage = global::IXMENEX.Properties.Resources.open_config_folder_32;
			this.rbnbtnOpenDataFolder.Name = "rbnbtnOpenDataFolder";
			this.rbnbtnOpenDataFolder.Text = "Open Config Folder";
			this.rbnbtnOpenDataFolder.ToolTip = "Open AppData folder of this software";
			this.rbnbtnOpenDataFolder.Click += new EventHandler(this.rbnbtnOpenDataFolder_Click);
			// 
			// rbnbtnOpenWorkingDirectory
			// 
			this.rbnbtnOpenWorkingDirectory.LargeImage = global::IXMENEX.Properties.Resources.open_working_folder_32;
			this.rbnbtnOpenWorkingDirectory.Name = "rbnbtnOpenWorkingDirectory";
			this.rbnbtnOpenWorkingDirectory.SmallImage = global::IXMENEX.Properties.Resources.open_working_folder_24;
			this.rbnbtnOpenWorkingDirectory.Text = "Open Working Directory";
			this.rbnbtnOpenWorkingDirectory.Click += new EventHandler(this.rbnbtnOpenWorkingDirectory_Click);
			// 
			// rbnbtnTools_TestBtn
			// 
			this.rbnbtnTools_TestBtn.Name = "rbnbtnTools_TestBtn";
			this.rbnbtnTools_TestBtn.Text = "TEST BTN";
			this.rbnbtnTools_TestBtn.ToolTip = "Oops! You shouldn't be seeing this!";
			this.rbnbtnTools_TestBtn.Click += new EventHandler(this.rbnbtnTools_TestBtn_Click);
			// 
			// ribbonGroup11
			// 
			this.ribbonGroup11.Items.Add(this.rbnbtnTools_TempCalib);
			this.ribbonGroup11.Items.Add(this.rbnbtnTools_CalibCurr);
			this.ribbonGroup11.Items.Add(this.rbnbtnTools_CalibVolt);
			this.ribbonGroup11.Name = "ribbonGroup11";
			this.ribbonGroup11.Text = "Lab Calibrate";
			this.ribbonGroup11.MouseEnter += new EventHandler(this.mnuToolsLabCalibrate_DropDownOpening);
			// 
			// rbnbtnTools_TempCalib
			// 
			this.rbnbtnTools_TempCalib.LargeImage = global::IXMENEX.Properties.Resources.temperature_calibration_32;
			this.rbnbtnTools_TempCalib.Name = "rbnbtnTools_TempCalib";
			this.rbnbtnTools_TempCalib.Text = "&Temperature Calibrate";
			this.rbnbtnTools_TempCalib.ToolTip = "Calibrate device temperature sensor";
			this.rbnbtnTools_TempCalib.Click += new EventHandler(this.mnuToolsCalibrateTempCalib_Click);
			// 
			// rbnbtnTools_CalibCurr
			// 
			this.rbnbtnTools_CalibCurr.LargeImage = global::IXMENEX.Properties.Resources.current_calibration_32;
			this.rbnbtnTools_CalibCurr.Name = "rbnbtnTools_CalibCurr";
			this.rbnbtnTools_CalibCurr.Text = "Current Calibrate";
			this.rbnbtnTools_CalibCurr.ToolTip = "Calibrate device current measurement";
			this.rbnbtnTools_CalibCurr.Click += new EventHandler(this.mnuToolsCalibrateCurrent_Click);
			// 
			// rbnbtnTools_CalibVolt
			// 
			this.rbnbtnTools_CalibVolt.LargeImage = global::IXMENEX.Properties.Resources.voltage_calibration_32;
			this.rbnbtnTools_CalibVolt.Name = "rbnbtnTools_CalibVolt";
			this.rbnbtnTools_CalibVolt.Text = "Cable Calibrate";
			this.rbnbtnTools_CalibVolt.ToolTip = "Calibrate device voltage measurement";
			this.rbnbtnTools_CalibVolt.Click += new EventHandler(this.mnuToolsVoltageCalibrate_Click);
			// 
			// ribbonGroup14
			// 
			this.ribbonGroup14.Items.Add(this.rbnbtnTools_Contents);
			this.ribbonGroup14.Items.Add(this.rbnbtnTools_Index);
			this.ribbonGroup14.Items.Add(this.rbnbtnTools_About);
			this.ribbonGroup14.Name = "ribbonGroup14";
			this.ribbonGroup14.Text = "Help";
			// 
			// rbnbtnTools_Contents
			// 
			this.rbnbtnTools_Contents.Name = "rbnbtnTools_Contents";
			this.rbnbtnTools_Contents.Text = "Contents";
			this.rbnbtnTools_Contents.ToolTip = "Open the help content";
			this.rbnbtnTools_Contents.Click += new EventHandler(this.mnuHelpContents_Click);
			// 
			// rbnbtnTools_Index
			// 
			this.rbnbtnTools_Index.Name = "rbnbtnTools_Index";
			this.rbnbtnTools_Index.Text = "Index";
			this.rbnbtnTools_Index.ToolTip = "Open the help index";
			this.rbnbtnTools_Index.Click += new EventHandler(this.mnuHelpIndex_Click);
			// 
			// rbnbtnTools_About
			// 
			this.rbnbtnTools_About.Name = "rbnbtnTools_About";
			this.rbnbtnTools_About.Text = "About";
			this.rbnbtnTools_About.ToolTip = "About this software";
			this.rbnbtnTools_About.Click += new EventHandler(this.mnuHelpAbout_Click);
			// 
			// rbntabWeb
			// 
			this.rbntabWeb.Groups.Add(this.ribbonGroup21);
			this.rbntabWeb.Groups.Add(this.ribbonGroup22);
			this.rbntabWeb.Groups.Add(this.ribbonGroup23);
			this.rbntabWeb.Name = "rbntabWeb";
			this.rbntabWeb.Text = "&Web";
			this.rbntabWeb.ToolTip = "About this software";
			// 
			// ribbonGroup21
			// 
			this.ribbonGroup21.Items.Add(this.rbnbtnWeb_SoftwareUpdate);
			this.ribbonGroup21.Items.Add(this.rbnbtnWeb_Support);
			this.ribbonGroup21.Items.Add(this.rbnbtnWeb_Repair);
			this.ribbonGroup21.Items.Add(this.rbnbtnWeb_Tutorials);
			this.ribbonGroup21.Name = "ribbonGroup21";
			this.ribbonGroup21.Text = "External URLs";
			// 
			// rbnbtnWeb_SoftwareUpdate
			// 
			this.rbnbtnWeb_SoftwareUpdate.LargeImage = global::IXMENEX.Properties.Resources.software_updates2_32;
			this.rbnbtnWeb_SoftwareUpdate.Name = "rbnbtnWeb_SoftwareUpdate";
			this.rbnbtnWeb_SoftwareUpdate.Text = "Software Update";
			this.rbnbtnWeb_SoftwareUpdate.ToolTip = "Open Software Update page in browser";
			this.rbnbtnWeb_SoftwareUpdate.Click += new EventHandler(this.rbnbtnWeb_SoftwareUpdate_Click);
			// 
			// rbnbtnWeb_Support
			// 
			this.rbnbtnWeb_Support.LargeImage = global::IXMENEX.Properties.Resources.tech_support_32;
			this.rbnbtnWeb_Support.Name = "rbnbtnWeb_Support";
			this.rbnbtnWeb_Support.Text = "Tech Support";
			this.rbnbtnWeb_Support.ToolTip = "Open tech support page in browser";
			this.rbnbtnWeb_Support.Click += new EventHandler(this.rbnbtnWeb_Support_Click);
			// 
			// rbnbtnWeb_Repair
			// 
			this.rbnbtnWeb_Repair.LargeImage = global::IXMENEX.Properties.Resources.unit_repair_32;
			this.rbnbtnWeb_Repair.Name = "rbnbtnWeb_Repair";
			this.rbnbtnWeb_Repair.Text = "Unit Repair";
			this.rbnbtnWeb_Repair.ToolTip = "Open repair page in browser";
			this.rbnbtnWeb_Repair.Click += new EventHandler(this.rbnbtnWeb_Repair_Click);
			// 
			// rbnbtnWeb_Tutorials
			// 
			this.rbnbtnWeb_Tutorials.LargeImage = global::IXMENEX.Properties.Resources.tutorials2_32;
			this.rbnbtnWeb_Tutorials.Name = "rbnbtnWeb_Tutorials";
			this.rbnbtnWeb_Tutorials.Text = "Tutorials";
			this.rbnbtnWeb_Tutorials.ToolTip = "Open tutorials page in browser";
			this.rbnbtnWeb_Tutorials.Click += new EventHandler(this.rbnbtnWeb_Tutorials_Click);
			// 
			// ribbonGroup22
			// 
			this.ribbonGroup22.Items.Add(this.rbnbtnPublishTest);
			this.ribbonGroup22.Items.Add(this.rbnbtnReviewPublished);
			this.ribbonGroup22.Name = "ribbonGroup22";
			this.ribbonGroup22.Text = "Publish";
			// 
			// rbnbtnPublishTest
			// 
			this.rbnbtnPublishTest.LargeImage = global::IXMENEX.Properties.Resources.publish_test_2_32;
			this.rbnbtnPublishTest.Name = "rbnbtnPublishTest";
			this.rbnbtnPublishTest.Text = "Publish Test";
			this.rbnbtnPublishTest.ToolTip = "Publish selected test file online";
			this.rbnbtnPublishTest.Click += new EventHandler(this.rbnbtnPublishTest_Click);
			// 
			// rbnbtnReviewPublished
			// 
			this.rbnbtnReviewPublished.LargeImage = global::IXMENEX.Properties.Resources.review_published_2_321;
			this.rbnbtnReviewPublished.Name = "rbnbtnReviewPublished";
			this.rbnbtnReviewPublished.Text = "Review Published";
			this.rbnbtnReviewPublished.ToolTip = "Review published tests online";
			this.rbnbtnReviewPublished.Click += new EventHandler(this.rbnbtnReviewPublished_Click);
			// 
			// ribbonGroup23
			// 
			this.ribbonGroup23.Items.Add(this.rbnbtnWeb_Contents);
			this.ribbonGroup23.Items.Add(this.rbnbtnWeb_Index);
			this.ribbonGroup23.Items.Add(this.rnbtnWeb_About);
			this.ribbonGroup23.Name = "ribbonGroup23";
			this.ribbonGroup23.Text = "Help";
			// 
			// rbnbtnWeb_Contents
			// 
			this.rbnbtnWeb_Contents.Name = "rbnbtnWeb_Contents";
			this.rbnbtnWeb_Contents.Text = "Contents";
			this.rbnbtnWeb_Contents.ToolTip = "Open the help content";
			this.rbnbtnWeb_Contents.Click += new EventHandler(this.mnuHelpContents_Click);
			// 
			// rbnbtnWeb_Index
			// 
			this.rbnbtnWeb_Index.Name = "rbnbtnWeb_Index";
			this.rbnbtnWeb_Index.Text = "Index";
			this.rbnbtnWeb_Index.ToolTip = "Open the help index";
			this.rbnbtnWeb_Index.Click += new EventHandler(this.mnuHelpIndex_Click);
			// 
			// rnbtnWeb_About
			// 
			this.rnbtnWeb_About.Name = "rnbtnWeb_About";
			this.rnbtnWeb_About.Text = "About";
			this.rnbtnWeb_About.Click += new EventHandler(this.mnuHelpAbout_Click);
			// 
			// FrmMain
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(984, 461);
			this.Controls.Add(this.dpMain);
			this.Controls.Add(this.dpSecondary);
			this.Controls.Add(this.ssMain);
			this.Controls.Add(this.mnuMain);
			this.Controls.Add(this.rbnmenuMain);
			this.Controls.Add(this.splitMain);
			this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
			this.IsMdiContainer = true;
			this.MainMenuStrip = this.mnuMain;
			this.Name = "FrmMain";
			this.StartPosition = FormStartPosition.Manual;
			this.Text = ":";
			this.Load += new EventHandler(this.FrmMain_Load);
			this.MdiChildActivate += new EventHandler(this.frmMain_MdiChildActivate);
			this.ResizeEnd += new EventHandler(this.FrmMain_ResizeEnd);
			this.HelpRequested += new HelpEventHandler(this.HelpButton_Click);
			this.KeyDown += new KeyEventHandler(this.frmKeyDown);
			this.KeyUp += new KeyEventHandler(this.frmKeyUp);
			this.Resize += new EventHandler(this.FrmMain_Resize);
			((System.ComponentModel.ISupportInitialize)(this.splitMain)).EndInit();
			this.splitMain.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dpMain)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dpSecondary)).EndInit();
			this.mnuMain.ResumeLayout(false);
			this.mnuMain.PerformLayout();
			this.ssMain.ResumeLayout(false);
			this.ssMain.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.rbnmenuMain)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}

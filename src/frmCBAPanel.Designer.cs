namespace IXMENEX
{
    partial class FrmCBAPanel
    {
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmCBAPanel));
            this.mnuMain = new System.Windows.Forms.MenuStrip();
            this.mnuTest = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuTestNew = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuTestStart = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuTestStop = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuTestTestProperties = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuTestSep0 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuTestChartProperties = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuTestConnect = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuTestDisconnect = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuTestIdentify = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuTestSep1 = new System.Windows.Forms.ToolStripSeparator();
            this.cmTab = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.cmTabClose = new System.Windows.Forms.ToolStripMenuItem();
            this.closeAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.renameFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cmTabHorizontal = new System.Windows.Forms.ToolStripMenuItem();
            this.cmTabVertical = new System.Windows.Forms.ToolStripMenuItem();
            this.unsplitWindowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cmSeries = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.cmSeriesName = new System.Windows.Forms.ToolStripMenuItem();
            this.cmSeriesSep0 = new System.Windows.Forms.ToolStripSeparator();
            this.cmSeriesProperties = new System.Windows.Forms.ToolStripMenuItem();
            this.editSeriesNameToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.hideLegendDetailsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cmSeriesHide = new System.Windows.Forms.ToolStripMenuItem();
            this.hideOtherTestsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.unhideAllTestsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cmSeriesDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.extractTestToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.truncateTestToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.combineTestToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cmSeriesAddNote = new System.Windows.Forms.ToolStripMenuItem();
            this.cmSeriesAnnotateDatapoint = new System.Windows.Forms.ToolStripMenuItem();
            this.cmSeriesLineColor = new System.Windows.Forms.ToolStripMenuItem();
            this.blackToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.redToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.LimeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.blueToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.violetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.darkGreyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.orangeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.GreenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tealToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.yellowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.grayToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.lineStyleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.solidToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dotToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dashToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dashdotToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dashDotDotToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cmLabel = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.cmLabelProperties = new System.Windows.Forms.ToolStripMenuItem();
            this.cmLabelDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.cmChart = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.cmChartProperties = new System.Windows.Forms.ToolStripMenuItem();
            this.saveChartImageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cmChartTestProperties = new System.Windows.Forms.ToolStripMenuItem();
            this.unhideAllTestsToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.cmNotesVisible = new System.Windows.Forms.ToolStripMenuItem();
            this.cmExpectedResults = new System.Windows.Forms.ToolStripMenuItem();
            this.ttCBA = new System.Windows.Forms.ToolTip(this.components);
            this.panel1 = new System.Windows.Forms.Panel();
            this.txtStatus = new System.Windows.Forms.TextBox();
            this.lblStatus = new System.Windows.Forms.Label();
            this.txtVoltage = new System.Windows.Forms.TextBox();
            this.lblVoltage = new System.Windows.Forms.Label();
            this.txtCurrent = new System.Windows.Forms.TextBox();
            this.lblCurrent = new System.Windows.Forms.Label();
            this.txtAmpHr = new System.Windows.Forms.TextBox();
            this.lblAmpHr = new System.Windows.Forms.Label();
            this.txtWatts = new System.Windows.Forms.TextBox();
            this.lblWatts = new System.Windows.Forms.Label();
            this.txtTemp = new System.Windows.Forms.TextBox();
            this.lblTemp = new System.Windows.Forms.Label();
            this.txtResistance = new System.Windows.Forms.TextBox();
            this.lblResistance = new System.Windows.Forms.Label();
            this.txtCycles = new System.Windows.Forms.TextBox();
            this.lblCycles = new System.Windows.Forms.Label();
            this.pnlStatus = new System.Windows.Forms.FlowLayoutPanel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.lblDynamic = new System.Windows.Forms.Label();
            this.nUDDynamic = new System.Windows.Forms.NumericUpDown();
            this.btnDynamicSet = new System.Windows.Forms.Button();
            this.mnuMain.SuspendLayout();
            this.cmTab.SuspendLayout();
            this.cmSeries.SuspendLayout();
            this.cmLabel.SuspendLayout();
            this.cmChart.SuspendLayout();
            this.pnlStatus.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nUDDynamic)).BeginInit();
            this.SuspendLayout();
            // 
            // mnuMain
            // 
            this.mnuMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuTest});
            this.mnuMain.Location = new System.Drawing.Point(0, 0);
            this.mnuMain.Name = "mnuMain";
            this.mnuMain.Size = new System.Drawing.Size(752, 24);
            this.mnuMain.TabIndex = 10;
            this.mnuMain.Text = "menuStrip1";
            this.mnuMain.Visible = false;
            // 
            // mnuTest
            // 
            this.mnuTest.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuTestNew,
            this.mnuTestStart,
            this.mnuTestStop,
            this.mnuTestTestProperties,
            this.mnuTestSep0,
            this.mnuTestChartProperties});
            this.mnuTest.MergeAction = System.Windows.Forms.MergeAction.Insert;
            this.mnuTest.MergeIndex = 1;
            this.mnuTest.Name = "mnuTest";
            this.mnuTest.Size = new System.Drawing.Size(39, 20);
            this.mnuTest.Text = "&Test";
            this.mnuTest.DropDownOpening += new System.EventHandler(this.mnuTest_DropDownOpening);
            // 
            // mnuTestNew
            // 
            this.mnuTestNew.Name = "mnuTestNew";
            this.mnuTestNew.Size = new System.Drawing.Size(168, 22);
            this.mnuTestNew.Text = "&New Test...";
            this.mnuTestNew.Click += new System.EventHandler(this.mnuTestNew_Click);
            // 
            // mnuTestStart
            // 
            this.mnuTestStart.Name = "mnuTestStart";
            this.mnuTestStart.Size = new System.Drawing.Size(168, 22);
            this.mnuTestStart.Text = "&Start";
            this.mnuTestStart.Click += new System.EventHandler(this.mnuTestStart_Click);
            // 
            // mnuTestStop
            // 
            this.mnuTestStop.Name = "mnuTestStop";
            this.mnuTestStop.Size = new System.Drawing.Size(168, 22);
            this.mnuTestStop.Text = "S&top";
            this.mnuTestStop.Click += new System.EventHandler(this.mnuTestStop_Click);
            // 
            // mnuTestTestProperties
            // 
            this.mnuTestTestProperties.Name = "mnuTestTestProperties";
            this.mnuTestTestProperties.Size = new System.Drawing.Size(168, 22);
            this.mnuTestTestProperties.Text = "Test &Properties...";
            this.mnuTestTestProperties.Click += new System.EventHandler(this.mnuTestProperties_Click);
            // 
            // mnuTestSep0
            // 
            this.mnuTestSep0.Name = "mnuTestSep0";
            this.mnuTestSep0.Size = new System.Drawing.Size(165, 6);
            // 
            // mnuTestChartProperties
            // 
            this.mnuTestChartProperties.Name = "mnuTestChartProperties";
            this.mnuTestChartProperties.Size = new System.Drawing.Size(168, 22);
            this.mnuTestChartProperties.Text = "C&hart Properties...";
            this.mnuTestChartProperties.Click += new System.EventHandler(this.mnuTestChartProperties_Click);
            // 
            // mnuTestConnect
            // 
            this.mnuTestConnect.Name = "mnuTestConnect";
            this.mnuTestConnect.Size = new System.Drawing.Size(185, 22);
            this.mnuTestConnect.Text = "&Connect to CBA...";
            this.mnuTestConnect.Click += new System.EventHandler(this.mnuTestConnect_Click);
            // 
            // mnuTestDisconnect
            // 
            this.mnuTestDisconnect.Name = "mnuTestDisconnect";
            this.mnuTestDisconnect.Size = new System.Drawing.Size(185, 22);
            this.mnuTestDisconnect.Text = "&Disconnect from CBA";
            this.mnuTestDisconnect.Click += new System.EventHandler(this.mnuTestDisconnect_Click);
            // 
            // mnuTestIdentify
            // 
            this.mnuTestIdentify.Name = "mnuTestIdentify";
            this.mnuTestIdentify.Size = new System.Drawing.Size(185, 22);
            this.mnuTestIdentify.Text = "&Identify CBA";
            this.mnuTestIdentify.Click += new System.EventHandler(this.mnuTestIdentify_Click);
            // 
            // mnuTestSep1
            // 
            this.mnuTestSep1.Name = "mnuTestSep1";
            this.mnuTestSep1.Size = new System.Drawing.Size(182, 6);
            // 
            // cmTab
            // 
            this.cmTab.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmTabClose,
            this.closeAllToolStripMenuItem,
            this.deleteToolStripMenuItem,
            this.renameFileToolStripMenuItem,
            this.cmTabHorizontal,
            this.cmTabVertical,
            this.unsplitWindowToolStripMenuItem});
            this.cmTab.Name = "cmTab";
            this.cmTab.Size = new System.Drawing.Size(214, 158);
            this.cmTab.Opening += new System.ComponentModel.CancelEventHandler(this.cmTab_Opening);
            // 
            // cmTabClose
            // 
            this.cmTabClose.Image = global::IXMENEX.Properties.Resources.close_file2_24;
            this.cmTabClose.Name = "cmTabClose";
            this.cmTabClose.Size = new System.Drawing.Size(213, 22);
            this.cmTabClose.Text = "Close";
            this.cmTabClose.Click += new System.EventHandler(this.cmTabClose_Click);
            // 
            // closeAllToolStripMenuItem
            // 
            this.closeAllToolStripMenuItem.Image = global::IXMENEX.Properties.Resources.close_file2_24;
            this.closeAllToolStripMenuItem.Name = "closeAllToolStripMenuItem";
            this.closeAllToolStripMenuItem.Size = new System.Drawing.Size(213, 22);
            this.closeAllToolStripMenuItem.Text = "Close All";
            this.closeAllToolStripMenuItem.Click += new System.EventHandler(this.FileCloseAll_Click);
            // 
            // deleteToolStripMenuItem
            // 
            this.deleteToolStripMenuItem.Image = global::IXMENEX.Properties.Resources.Delete_File_32;
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            this.deleteToolStripMenuItem.Size = new System.Drawing.Size(213, 22);
            this.deleteToolStripMenuItem.Text = "Delete File";
            this.deleteToolStripMenuItem.Click += new System.EventHandler(this.FileDelete_Click);
            // 
            // renameFileToolStripMenuItem
            // 
            this.renameFileToolStripMenuItem.Image = global::IXMENEX.Properties.Resources.Rename_File_32;
            this.renameFileToolStripMenuItem.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.renameFileToolStripMenuItem.Name = "renameFileToolStripMenuItem";
            this.renameFileToolStripMenuItem.Size = new System.Drawing.Size(213, 22);
            this.renameFileToolStripMenuItem.Text = "Rename File";
            this.renameFileToolStripMenuItem.Click += new System.EventHandler(this.FileRename_Click);
            // 
            // cmTabHorizontal
            // 
            this.cmTabHorizontal.Image = global::IXMENEX.Properties.Resources.horizontal_split_32;
            this.cmTabHorizontal.Name = "cmTabHorizontal";
            this.cmTabHorizontal.Size = new System.Drawing.Size(213, 22);
            this.cmTabHorizontal.Text = "New Horizontal Tab Group";
            this.cmTabHorizontal.Click += new System.EventHandler(this.cmTabHorizontal_Click);
            // 
            // cmTabVertical
            // 
            this.cmTabVertical.Image = global::IXMENEX.Properties.Resources.vertical_split_24;
            this.cmTabVertical.Name = "cmTabVertical";
            this.cmTabVertical.Size = new System.Drawing.Size(213, 22);
            this.cmTabVertical.Text = "New Vertical Tab Group";
            this.cmTabVertical.Click += new System.EventHandler(this.cmTabVertical_Click);
            // 
            // unsplitWindowToolStripMenuItem
            // 
            this.unsplitWindowToolStripMenuItem.Image = global::IXMENEX.Properties.Resources.unsplit_window_32;
            this.unsplitWindowToolStripMenuItem.Name = "unsplitWindowToolStripMenuItem";
            this.unsplitWindowToolStripMenuItem.Size = new System.Drawing.Size(213, 22);
            this.unsplitWindowToolStripMenuItem.Text = "Unsplit Window";
            this.unsplitWindowToolStripMenuItem.Click += new System.EventHandler(this.unsplitWindowToolStripMenuItem_Click);
            // 
            // cmSeries
            // 
            this.cmSeries.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmSeriesName,
            this.cmSeriesSep0,
            this.cmSeriesProperties,
            this.editSeriesNameToolStripMenuItem,
            this.hideLegendDetailsToolStripMenuItem,
            this.cmSeriesHide,
            this.hideOtherTestsToolStripMenuItem,
            this.unhideAllTestsToolStripMenuItem,
            this.cmSeriesDelete,
            this.extractTestToolStripMenuItem,
            this.truncateTestToolStripMenuItem,
            this.combineTestToolStripMenuItem,
            this.cmSeriesAddNote,
            this.cmSeriesAnnotateDatapoint,
            this.cmSeriesLineColor,
            this.lineStyleToolStripMenuItem});
            this.cmSeries.Name = "cmChart";
            this.cmSeries.Size = new System.Drawing.Size(186, 340);
            // 
            // cmSeriesName
            // 
            this.cmSeriesName.Enabled = false;
            this.cmSeriesName.Name = "cmSeriesName";
            this.cmSeriesName.Size = new System.Drawing.Size(185, 22);
            this.cmSeriesName.Text = "Series Name";
            this.cmSeriesName.TextChanged += new System.EventHandler(this.cmSeriesName_TextChanged);
            // 
            // cmSeriesSep0
            // 
            this.cmSeriesSep0.Name = "cmSeriesSep0";
            this.cmSeriesSep0.Size = new System.Drawing.Size(182, 6);
            // 
            // cmSeriesProperties
            // 
            this.cmSeriesProperties.Image = global::IXMENEX.Properties.Resources.properties_doc_32;
            this.cmSeriesProperties.Name = "cmSeriesProperties";
            this.cmSeriesProperties.Size = new System.Drawing.Size(185, 22);
            this.cmSeriesProperties.Text = "Test &Properties...";
            this.cmSeriesProperties.Click += new System.EventHandler(this.cmSeriesProperties_Click);
            // 
            // editSeriesNameToolStripMenuItem
            // 
            this.editSeriesNameToolStripMenuItem.Name = "editSeriesNameToolStripMenuItem";
            this.editSeriesNameToolStripMenuItem.Size = new System.Drawing.Size(185, 22);
            this.editSeriesNameToolStripMenuItem.Text = "Edit Test Name";
            this.editSeriesNameToolStripMenuItem.Click += new System.EventHandler(this.cmSeriesEditName_Click);
            // 
            // hideLegendDetailsToolStripMenuItem
            // 
            this.hideLegendDetailsToolStripMenuItem.Name = "hideLegendDetailsToolStripMenuItem";
            this.hideLegendDetailsToolStripMenuItem.Size = new System.Drawing.Size(185, 22);
            this.hideLegendDetailsToolStripMenuItem.Text = "Hide Test Description";
            this.hideLegendDetailsToolStripMenuItem.Click += new System.EventHandler(this.cmSeriesToggleHideLegendDetails_Click);
            // 
            // cmSeriesHide
            // 
            this.cmSeriesHide.Image = global::IXMENEX.Properties.Resources.hide_test_32;
            this.cmSeriesHide.Name = "cmSeriesHide";
            this.cmSeriesHide.Size = new System.Drawing.Size(185, 22);
            this.cmSeriesHide.Text = "Hide Test";
            this.cmSeriesHide.Click += new System.EventHandler(this.hideTestToolStripMenuItem_Click);
            // 
            // hideOtherTestsToolStripMenuItem
            // 
            this.hideOtherTestsToolStripMenuItem.Image = global::IXMENEX.Properties.Resources.unhide_other_test_32;
            this.hideOtherTestsToolStripMenuItem.Name = "hideOtherTestsToolStripMenuItem";
            this.hideOtherTestsToolStripMenuItem.Size = new System.Drawing.Size(185, 22);
            this.hideOtherTestsToolStripMenuItem.Text = "Hide Other Tests";
            this.hideOtherTestsToolStripMenuItem.Click += new System.EventHandler(this.hideOtherTestsToolStripMenuItem_Click);
            // 
            // unhideAllTestsToolStripMenuItem
            // 
            this.unhideAllTestsToolStripMenuItem.Image = global::IXMENEX.Properties.Resources.unhide_all_tests_32;
            this.unhideAllTestsToolStripMenuItem.Name = "unhideAllTestsToolStripMenuItem";
            this.unhideAllTestsToolStripMenuItem.Size = new System.Drawing.Size(185, 22);
            this.unhideAllTestsToolStripMenuItem.Text = "Unhide All Tests";
            this.unhideAllTestsToolStripMenuItem.Click += new System.EventHandler(this.unhideAllTestsToolStripMenuItem_Click);
            // 
            // cmSeriesDelete
            // 
            this.cmSeriesDelete.Image = global::IXMENEX.Properties.Resources.delete_test_32;
            this.cmSeriesDelete.Name = "cmSeriesDelete";
            this.cmSeriesDelete.Size = new System.Drawing.Size(185, 22);
            this.cmSeriesDelete.Text = "&Delete Test";
            this.cmSeriesDelete.Click += new System.EventHandler(this.cmSeriesDelete_Click);
            // 
            // extractTestToolStripMenuItem
            // 
            this.extractTestToolStripMenuItem.Image = global::IXMENEX.Properties.Resources.extract_test_24;
            this.extractTestToolStripMenuItem.Name = "extractTestToolStripMenuItem";
            this.extractTestToolStripMenuItem.Size = new System.Drawing.Size(185, 22);
            this.extractTestToolStripMenuItem.Text = "Extract Test";
            this.extractTestToolStripMenuItem.Click += new System.EventHandler(this.extractTestToolStripMenuItem_Click);
            // 
            // truncateTestToolStripMenuItem
            // 
            this.truncateTestToolStripMenuItem.Image = global::IXMENEX.Properties.Resources.truncate_24;
            this.truncateTestToolStripMenuItem.Name = "truncateTestToolStripMenuItem";
            this.truncateTestToolStripMenuItem.Size = new System.Drawing.Size(185, 22);
            this.truncateTestToolStripMenuItem.Text = "Truncate Test";
            this.truncateTestToolStripMenuItem.Click += new System.EventHandler(this.truncateTestToolStripMenuItem_Click);
            // 
            // combineTestToolStripMenuItem
            // 
            this.combineTestToolStripMenuItem.Image = global::IXMENEX.Properties.Resources.combine_24;
            this.combineTestToolStripMenuItem.Name = "combineTestToolStripMenuItem";
            this.combineTestToolStripMenuItem.Size = new System.Drawing.Size(185, 22);
            this.combineTestToolStripMenuItem.Text = "Combine Test";
            this.combineTestToolStripMenuItem.Click += new System.EventHandler(this.combineTestToolStripMenuItem_Click);
            // 
            // cmSeriesAddNote
            // 
            this.cmSeriesAddNote.Name = "cmSeriesAddNote";
            this.cmSeriesAddNote.Size = new System.Drawing.Size(185, 22);
            this.cmSeriesAddNote.Text = "Add &Note...";
            this.cmSeriesAddNote.Click += new System.EventHandler(this.cmSeriesAddNote_Click);
            // 
            // cmSeriesAnnotateDatapoint
            // 
            this.cmSeriesAnnotateDatapoint.Name = "cmSeriesAnnotateDatapoint";
            this.cmSeriesAnnotateDatapoint.Size = new System.Drawing.Size(185, 22);
            this.cmSeriesAnnotateDatapoint.Text = "Annotate Datapoint";
            this.cmSeriesAnnotateDatapoint.Click += new System.EventHandler(this.cmSeriesAnnotateDatapoint_Click);
            // 
            // cmSeriesLineColor
            // 
            this.cmSeriesLineColor.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.blackToolStripMenuItem,
            this.redToolStripMenuItem,
            this.LimeToolStripMenuItem,
            this.blueToolStripMenuItem,
            this.violetToolStripMenuItem,
            this.darkGreyToolStripMenuItem,
            this.orangeToolStripMenuItem,
            this.GreenToolStripMenuItem,
            this.tealToolStripMenuItem,
            this.yellowToolStripMenuItem,
            this.grayToolStripMenuItem});
            this.cmSeriesLineColor.Name = "cmSeriesLineColor";
            this.cmSeriesLineColor.Size = new System.Drawing.Size(185, 22);
            this.cmSeriesLineColor.Text = "Line Color";
            // 
            // blackToolStripMenuItem
            // 
            this.blackToolStripMenuItem.BackColor = System.Drawing.Color.Black;
            this.blackToolStripMenuItem.ForeColor = System.Drawing.Color.White;
            this.blackToolStripMenuItem.Name = "blackToolStripMenuItem";
            this.blackToolStripMenuItem.Size = new System.Drawing.Size(113, 22);
            this.blackToolStripMenuItem.Text = "Black";
            this.blackToolStripMenuItem.Click += new System.EventHandler(this.blackToolStripMenuItem_Click);
            // 
            // redToolStripMenuItem
            // 
            this.redToolStripMenuItem.BackColor = System.Drawing.Color.Red;
            this.redToolStripMenuItem.ForeColor = System.Drawing.Color.Black;
            this.redToolStripMenuItem.Name = "redToolStripMenuItem";
            this.redToolStripMenuItem.Size = new System.Drawing.Size(113, 22);
            this.redToolStripMenuItem.Text = "Red";
            this.redToolStripMenuItem.Click += new System.EventHandler(this.redToolStripMenuItem_Click);
            // 
            // LimeToolStripMenuItem
            // 
            this.LimeToolStripMenuItem.BackColor = System.Drawing.Color.Lime;
            this.LimeToolStripMenuItem.ForeColor = System.Drawing.Color.Black;
            this.LimeToolStripMenuItem.Name = "LimeToolStripMenuItem";
            this.LimeToolStripMenuItem.Size = new System.Drawing.Size(113, 22);
            this.LimeToolStripMenuItem.Text = "Lime";
            this.LimeToolStripMenuItem.Click += new System.EventHandler(this.limeToolStripMenuItem_Click);
            // 
            // blueToolStripMenuItem
            // 
            this.blueToolStripMenuItem.BackColor = System.Drawing.Color.Blue;
            this.blueToolStripMenuItem.ForeColor = System.Drawing.Color.White;
            this.blueToolStripMenuItem.Name = "blueToolStripMenuItem";
            this.blueToolStripMenuItem.Size = new System.Drawing.Size(113, 22);
            this.blueToolStripMenuItem.Text = "Blue";
            this.blueToolStripMenuItem.Click += new System.EventHandler(this.blueToolStripMenuItem_Click);
            // 
            // violetToolStripMenuItem
            // 
            this.violetToolStripMenuItem.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(192)))));
            this.violetToolStripMenuItem.ForeColor = System.Drawing.Color.White;
            this.violetToolStripMenuItem.Name = "violetToolStripMenuItem";
            this.violetToolStripMenuItem.Size = new System.Drawing.Size(113, 22);
            this.violetToolStripMenuItem.Text = "Violet";
            this.violetToolStripMenuItem.Click += new System.EventHandler(this.violetToolStripMenuItem_Click);
            // 
            // darkGreyToolStripMenuItem
            // 
            this.darkGreyToolStripMenuItem.BackColor = System.Drawing.Color.Teal;
            this.darkGreyToolStripMenuItem.ForeColor = System.Drawing.Color.White;
            this.darkGreyToolStripMenuItem.Name = "darkGreyToolStripMenuItem";
            this.darkGreyToolStripMenuItem.Size = new System.Drawing.Size(113, 22);
            this.darkGreyToolStripMenuItem.Text = "Teal";
            this.darkGreyToolStripMenuItem.Click += new System.EventHandler(this.darkGrayToolStripMenuItem_Click);
            // 
            // orangeToolStripMenuItem
            // 
            this.orangeToolStripMenuItem.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(0)))));
            this.orangeToolStripMenuItem.ForeColor = System.Drawing.Color.Black;
            this.orangeToolStripMenuItem.Name = "orangeToolStripMenuItem";
            this.orangeToolStripMenuItem.Size = new System.Drawing.Size(113, 22);
            this.orangeToolStripMenuItem.Text = "Orange";
            this.orangeToolStripMenuItem.Click += new System.EventHandler(this.orangeToolStripMenuItem_Click);
            // 
            // GreenToolStripMenuItem
            // 
            this.GreenToolStripMenuItem.BackColor = System.Drawing.Color.Green;
            this.GreenToolStripMenuItem.ForeColor = System.Drawing.Color.White;
            this.GreenToolStripMenuItem.Name = "GreenToolStripMenuItem";
            this.GreenToolStripMenuItem.Size = new System.Drawing.Size(113, 22);
            this.GreenToolStripMenuItem.Text = "Green";
            this.GreenToolStripMenuItem.Click += new System.EventHandler(this.greenToolStripMenuItem_Click);
            // 
            // tealToolStripMenuItem
            // 
            this.tealToolStripMenuItem.BackColor = System.Drawing.Color.Cyan;
            this.tealToolStripMenuItem.ForeColor = System.Drawing.Color.Black;
            this.tealToolStripMenuItem.Name = "tealToolStripMenuItem";
            this.tealToolStripMenuItem.Size = new System.Drawing.Size(113, 22);
            this.tealToolStripMenuItem.Text = "Cyan";
            this.tealToolStripMenuItem.Click += new System.EventHandler(this.tealToolStripMenuItem_Click);
            // 
            // yellowToolStripMenuItem
            // 
            this.yellowToolStripMenuItem.BackColor = System.Drawing.Color.Yellow;
            this.yellowToolStripMenuItem.ForeColor = System.Drawing.Color.Black;
            this.yellowToolStripMenuItem.Name = "yellowToolStripMenuItem";
            this.yellowToolStripMenuItem.Size = new System.Drawing.Size(113, 22);
            this.yellowToolStripMenuItem.Text = "Yellow";
            this.yellowToolStripMenuItem.Click += new System.EventHandler(this.yellowToolStripMenuItem_Click);
            // 
            // grayToolStripMenuItem
            // 
            this.grayToolStripMenuItem.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.grayToolStripMenuItem.ForeColor = System.Drawing.Color.Black;
            this.grayToolStripMenuItem.Name = "grayToolStripMenuItem";
            this.grayToolStripMenuItem.Size = new System.Drawing.Size(113, 22);
            this.grayToolStripMenuItem.Text = "Gray";
            this.grayToolStripMenuItem.Click += new System.EventHandler(this.grayToolStripMenuItem_Click);
            // 
            // lineStyleToolStripMenuItem
            // 
            this.lineStyleToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.solidToolStripMenuItem,
            this.dotToolStripMenuItem,
            this.dashToolStripMenuItem,
            this.dashdotToolStripMenuItem,
            this.dashDotDotToolStripMenuItem});
            this.lineStyleToolStripMenuItem.Name = "lineStyleToolStripMenuItem";
            this.lineStyleToolStripMenuItem.Size = new System.Drawing.Size(185, 22);
            this.lineStyleToolStripMenuItem.Text = "Line Style";
            // 
            // solidToolStripMenuItem
            // 
            this.solidToolStripMenuItem.Name = "solidToolStripMenuItem";
            this.solidToolStripMenuItem.Size = new System.Drawing.Size(138, 22);
            this.solidToolStripMenuItem.Text = "Solid";
            this.solidToolStripMenuItem.Click += new System.EventHandler(this.solidToolStripMenuItem_Click);
            // 
            // dotToolStripMenuItem
            // 
            this.dotToolStripMenuItem.Name = "dotToolStripMenuItem";
            this.dotToolStripMenuItem.Size = new System.Drawing.Size(138, 22);
            this.dotToolStripMenuItem.Text = "Dot";
            this.dotToolStripMenuItem.Click += new System.EventHandler(this.dotToolStripMenuItem_Click);
            // 
            // dashToolStripMenuItem
            // 
            this.dashToolStripMenuItem.Name = "dashToolStripMenuItem";
            this.dashToolStripMenuItem.Size = new System.Drawing.Size(138, 22);
            this.dashToolStripMenuItem.Text = "Dash";
            this.dashToolStripMenuItem.Click += new System.EventHandler(this.dashToolStripMenuItem_Click);
            // 
            // dashdotToolStripMenuItem
            // 
            this.dashdotToolStripMenuItem.Name = "dashdotToolStripMenuItem";
            this.dashdotToolStripMenuItem.Size = new System.Drawing.Size(138, 22);
            this.dashdotToolStripMenuItem.Text = "DashDot";
            this.dashdotToolStripMenuItem.Click += new System.EventHandler(this.dashDotToolStripMenuItem_Click);
            // 
            // dashDotDotToolStripMenuItem
            // 
            this.dashDotDotToolStripMenuItem.Name = "dashDotDotToolStripMenuItem";
            this.dashDotDotToolStripMenuItem.Size = new System.Drawing.Size(138, 22);
            this.dashDotDotToolStripMenuItem.Text = "DashDotDot";
            this.dashDotDotToolStripMenuItem.Click += new System.EventHandler(this.dashDotDotToolStripMenuItem_Click);
            // 
            // cmLabel
            // 
            this.cmLabel.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmLabelProperties,
            this.cmLabelDelete});
            this.cmLabel.Name = "cmLabel";
            this.cmLabel.Size = new System.Drawing.Size(137, 48);
            // 
            // cmLabelProperties
            // 
            this.cmLabelProperties.Name = "cmLabelProperties";
            this.cmLabelProperties.Size = new System.Drawing.Size(136, 22);
            this.cmLabelProperties.Text = "&Properties...";
            this.cmLabelProperties.Click += new System.EventHandler(this.cmLabelProperties_Click);
            // 
            // cmLabelDelete
            // 
            this.cmLabelDelete.Name = "cmLabelDelete";
            this.cmLabelDelete.Size = new System.Drawing.Size(136, 22);
            this.cmLabelDelete.Text = "&Delete";
            this.cmLabelDelete.Click += new System.EventHandler(this.cmLabelDelete_Click);
            // 
            // cmChart
            // 
            this.cmChart.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmChartProperties,
            this.saveChartImageToolStripMenuItem,
            this.cmChartTestProperties,
            this.unhideAllTestsToolStripMenuItem1,
            this.cmNotesVisible,
            this.cmExpectedResults});
            this.cmChart.Name = "cmChart";
            this.cmChart.Size = new System.Drawing.Size(169, 136);
            // 
            // cmChartProperties
            // 
            this.cmChartProperties.Image = global::IXMENEX.Properties.Resources.chart_properties_321;
            this.cmChartProperties.Name = "cmChartProperties";
            this.cmChartProperties.Size = new System.Drawing.Size(168, 22);
            this.cmChartProperties.Text = "Chart Properties...";
            this.cmChartProperties.Click += new System.EventHandler(this.cmChartProperties_Click);
            // 
            // saveChartImageToolStripMenuItem
            // 
            this.saveChartImageToolStripMenuItem.Name = "saveChartImageToolStripMenuItem";
            this.saveChartImageToolStripMenuItem.Size = new System.Drawing.Size(168, 22);
            this.saveChartImageToolStripMenuItem.Text = "Save chart image";
            this.saveChartImageToolStripMenuItem.Click += new System.EventHandler(this.saveChartImageToolStripMenuItem_Click);
            // 
            // cmChartTestProperties
            // 
            this.cmChartTestProperties.Image = global::IXMENEX.Properties.Resources.properties_doc_32;
            this.cmChartTestProperties.Name = "cmChartTestProperties";
            this.cmChartTestProperties.Size = new System.Drawing.Size(168, 22);
            this.cmChartTestProperties.Text = "Test Properties...";
            this.cmChartTestProperties.Click += new System.EventHandler(this.cmSeriesProperties_Click);
            // 
            // unhideAllTestsToolStripMenuItem1
            // 
            this.unhideAllTestsToolStripMenuItem1.Image = global::IXMENEX.Properties.Resources.unhide_all_tests_32;
            this.unhideAllTestsToolStripMenuItem1.Name = "unhideAllTestsToolStripMenuItem1";
            this.unhideAllTestsToolStripMenuItem1.Size = new System.Drawing.Size(168, 22);
            this.unhideAllTestsToolStripMenuItem1.Text = "Unhide All Tests";
            this.unhideAllTestsToolStripMenuItem1.Click += new System.EventHandler(this.unhideAllTestsToolStripMenuItem_Click);
            // 
            // cmNotesVisible
            // 
            this.cmNotesVisible.Checked = true;
            this.cmNotesVisible.CheckOnClick = true;
            this.cmNotesVisible.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cmNotesVisible.Name = "cmNotesVisible";
            this.cmNotesVisible.Size = new System.Drawing.Size(168, 22);
            this.cmNotesVisible.Text = "Notes Visible";
            this.cmNotesVisible.Click += new System.EventHandler(this.cmNotesVisible_Click);
            // 
            // cmExpectedResults
            // 
            this.cmExpectedResults.Name = "cmExpectedResults";
            this.cmExpectedResults.Size = new System.Drawing.Size(168, 22);
            this.cmExpectedResults.Text = "Expected Results";
            this.cmExpectedResults.Click += new System.EventHandler(this.cmExpectedResults_Click);
            // 
            // panel1
            // 
            this.panel1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(640, 523);
            this.panel1.TabIndex = 11;
            this.panel1.Paint += new System.Windows.Forms.PaintEventHandler(this.panel1_Paint);
            // 
            // txtStatus
            // 
            this.txtStatus.BackColor = System.Drawing.SystemColors.Window;
            this.txtStatus.Location = new System.Drawing.Point(3, 284);
            this.txtStatus.Name = "txtStatus";
            this.txtStatus.ReadOnly = true;
            this.txtStatus.Size = new System.Drawing.Size(70, 20);
            this.txtStatus.TabIndex = 20;
            this.txtStatus.Visible = false;
            // 
            // lblStatus
            // 
            this.lblStatus.AutoSize = true;
            this.lblStatus.Location = new System.Drawing.Point(3, 268);
            this.lblStatus.Margin = new System.Windows.Forms.Padding(3, 2, 3, 0);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(37, 13);
            this.lblStatus.TabIndex = 21;
            this.lblStatus.Text = "Status";
            this.lblStatus.Visible = false;
            // 
            // txtVoltage
            // 
            this.txtVoltage.BackColor = System.Drawing.SystemColors.Window;
            this.txtVoltage.Location = new System.Drawing.Point(3, 79);
            this.txtVoltage.Name = "txtVoltage";
            this.txtVoltage.ReadOnly = true;
            this.txtVoltage.Size = new System.Drawing.Size(58, 20);
            this.txtVoltage.TabIndex = 0;
            this.txtVoltage.Visible = false;
            // 
            // lblVoltage
            // 
            this.lblVoltage.AutoSize = true;
            this.lblVoltage.Location = new System.Drawing.Point(3, 63);
            this.lblVoltage.Margin = new System.Windows.Forms.Padding(3, 2, 3, 0);
            this.lblVoltage.Name = "lblVoltage";
            this.lblVoltage.Size = new System.Drawing.Size(43, 13);
            this.lblVoltage.TabIndex = 1;
            this.lblVoltage.Text = "Voltage";
            this.lblVoltage.Visible = false;
            // 
            // txtCurrent
            // 
            this.txtCurrent.BackColor = System.Drawing.SystemColors.Window;
            this.txtCurrent.Location = new System.Drawing.Point(3, 120);
            this.txtCurrent.Name = "txtCurrent";
            this.txtCurrent.ReadOnly = true;
            this.txtCurrent.Size = new System.Drawing.Size(58, 20);
            this.txtCurrent.TabIndex = 2;
            this.txtCurrent.Visible = false;
            this.txtCurrent.TextChanged += new System.EventHandler(this.txtCurrent_TextChanged);
            // 
            // lblCurrent
            // 
            this.lblCurrent.AutoSize = true;
            this.lblCurrent.Location = new System.Drawing.Point(3, 104);
            this.lblCurrent.Margin = new System.Windows.Forms.Padding(3, 2, 3, 0);
            this.lblCurrent.Name = "lblCurrent";
            this.lblCurrent.Size = new System.Drawing.Size(41, 13);
            this.lblCurrent.TabIndex = 3;
            this.lblCurrent.Text = "Current";
            this.lblCurrent.Visible = false;
            // 
            // txtAmpHr
            // 
            this.txtAmpHr.BackColor = System.Drawing.SystemColors.Window;
            this.txtAmpHr.Location = new System.Drawing.Point(3, 161);
            this.txtAmpHr.Name = "txtAmpHr";
            this.txtAmpHr.ReadOnly = true;
            this.txtAmpHr.Size = new System.Drawing.Size(58, 20);
            this.txtAmpHr.TabIndex = 4;
            this.txtAmpHr.Visible = false;
            // 
            // lblAmpHr
            // 
            this.lblAmpHr.AutoSize = true;
            this.lblAmpHr.Location = new System.Drawing.Point(3, 145);
            this.lblAmpHr.Margin = new System.Windows.Forms.Padding(3, 2, 3, 0);
            this.lblAmpHr.Name = "lblAmpHr";
            this.lblAmpHr.Size = new System.Drawing.Size(39, 13);
            this.lblAmpHr.TabIndex = 5;
            this.lblAmpHr.Text = "AmpHr";
            this.lblAmpHr.Visible = false;
            // 
            // txtWatts
            // 
            this.txtWatts.BackColor = System.Drawing.SystemColors.Window;
            this.txtWatts.Location = new System.Drawing.Point(3, 202);
            this.txtWatts.Name = "txtWatts";
            this.txtWatts.ReadOnly = true;
            this.txtWatts.Size = new System.Drawing.Size(58, 20);
            this.txtWatts.TabIndex = 6;
            this.txtWatts.Visible = false;
            // 
            // lblWatts
            // 
            this.lblWatts.AutoSize = true;
            this.lblWatts.Location = new System.Drawing.Point(3, 186);
            this.lblWatts.Margin = new System.Windows.Forms.Padding(3, 2, 3, 0);
            this.lblWatts.Name = "lblWatts";
            this.lblWatts.Size = new System.Drawing.Size(35, 13);
            this.lblWatts.TabIndex = 7;
            this.lblWatts.Text = "Watts";
            this.lblWatts.Visible = false;
            // 
            // txtTemp
            // 
            this.txtTemp.BackColor = System.Drawing.SystemColors.Window;
            this.txtTemp.Location = new System.Drawing.Point(3, 243);
            this.txtTemp.Name = "txtTemp";
            this.txtTemp.ReadOnly = true;
            this.txtTemp.Size = new System.Drawing.Size(58, 20);
            this.txtTemp.TabIndex = 8;
            this.txtTemp.Visible = false;
            // 
            // lblTemp
            // 
            this.lblTemp.AutoSize = true;
            this.lblTemp.Location = new System.Drawing.Point(3, 227);
            this.lblTemp.Margin = new System.Windows.Forms.Padding(3, 2, 3, 0);
            this.lblTemp.Name = "lblTemp";
            this.lblTemp.Size = new System.Drawing.Size(34, 13);
            this.lblTemp.TabIndex = 9;
            this.lblTemp.Text = "Temp";
            this.lblTemp.Visible = false;
            // 
            // txtResistance
            // 
            this.txtResistance.BackColor = System.Drawing.SystemColors.Window;
            this.txtResistance.Location = new System.Drawing.Point(3, 325);
            this.txtResistance.Name = "txtResistance";
            this.txtResistance.ReadOnly = true;
            this.txtResistance.Size = new System.Drawing.Size(58, 20);
            this.txtResistance.TabIndex = 18;
            this.txtResistance.Visible = false;
            // 
            // lblResistance
            // 
            this.lblResistance.AutoSize = true;
            this.lblResistance.Location = new System.Drawing.Point(3, 309);
            this.lblResistance.Margin = new System.Windows.Forms.Padding(3, 2, 3, 0);
            this.lblResistance.Name = "lblResistance";
            this.lblResistance.Size = new System.Drawing.Size(60, 13);
            this.lblResistance.TabIndex = 19;
            this.lblResistance.Text = "Resistance";
            this.lblResistance.Visible = false;
            // 
            // txtCycles
            // 
            this.txtCycles.BackColor = System.Drawing.SystemColors.Window;
            this.txtCycles.Location = new System.Drawing.Point(3, 366);
            this.txtCycles.Name = "txtCycles";
            this.txtCycles.ReadOnly = true;
            this.txtCycles.Size = new System.Drawing.Size(58, 20);
            this.txtCycles.TabIndex = 22;
            this.txtCycles.Visible = false;
            this.txtCycles.WordWrap = false;
            // 
            // lblCycles
            // 
            this.lblCycles.AutoSize = true;
            this.lblCycles.Location = new System.Drawing.Point(3, 350);
            this.lblCycles.Margin = new System.Windows.Forms.Padding(3, 2, 3, 0);
            this.lblCycles.Name = "lblCycles";
            this.lblCycles.Size = new System.Drawing.Size(59, 13);
            this.lblCycles.TabIndex = 23;
            this.lblCycles.Text = "Cycles Left";
            this.lblCycles.Visible = false;
            // 
            // pnlStatus
            // 
            this.pnlStatus.AutoSize = true;
            this.pnlStatus.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.pnlStatus.Controls.Add(this.panel2);
            this.pnlStatus.Controls.Add(this.lblVoltage);
            this.pnlStatus.Controls.Add(this.txtVoltage);
            this.pnlStatus.Controls.Add(this.lblCurrent);
            this.pnlStatus.Controls.Add(this.txtCurrent);
            this.pnlStatus.Controls.Add(this.lblAmpHr);
            this.pnlStatus.Controls.Add(this.txtAmpHr);
            this.pnlStatus.Controls.Add(this.lblWatts);
            this.pnlStatus.Controls.Add(this.txtWatts);
            this.pnlStatus.Controls.Add(this.lblTemp);
            this.pnlStatus.Controls.Add(this.txtTemp);
            this.pnlStatus.Controls.Add(this.lblStatus);
            this.pnlStatus.Controls.Add(this.txtStatus);
            this.pnlStatus.Controls.Add(this.lblResistance);
            this.pnlStatus.Controls.Add(this.txtResistance);
            this.pnlStatus.Controls.Add(this.lblCycles);
            this.pnlStatus.Controls.Add(this.txtCycles);
            this.pnlStatus.Controls.Add(this.lblDynamic);
            this.pnlStatus.Controls.Add(this.nUDDynamic);
            this.pnlStatus.Controls.Add(this.btnDynamicSet);
            this.pnlStatus.Dock = System.Windows.Forms.DockStyle.Right;
            this.pnlStatus.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.pnlStatus.Location = new System.Drawing.Point(640, 0);
            this.pnlStatus.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
            this.pnlStatus.Name = "pnlStatus";
            this.pnlStatus.Size = new System.Drawing.Size(112, 523);
            this.pnlStatus.TabIndex = 1;
            this.pnlStatus.Visible = false;
            // 
            // panel2
            // 
            this.panel2.Location = new System.Drawing.Point(3, 3);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(106, 55);
            this.panel2.TabIndex = 28;
            this.panel2.Visible = false;
            // 
            // lblDynamic
            // 
            this.lblDynamic.AutoSize = true;
            this.lblDynamic.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDynamic.Location = new System.Drawing.Point(3, 391);
            this.lblDynamic.Margin = new System.Windows.Forms.Padding(3, 2, 3, 0);
            this.lblDynamic.Name = "lblDynamic";
            this.lblDynamic.Size = new System.Drawing.Size(65, 13);
            this.lblDynamic.TabIndex = 25;
            this.lblDynamic.Text = "Dynamic: W";
            this.lblDynamic.Visible = false;
            // 
            // nUDDynamic
            // 
            this.nUDDynamic.DecimalPlaces = 2;
            this.nUDDynamic.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.nUDDynamic.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.nUDDynamic.InterceptArrowKeys = false;
            this.nUDDynamic.Location = new System.Drawing.Point(3, 407);
            this.nUDDynamic.Margin = new System.Windows.Forms.Padding(3, 3, 3, 1);
            this.nUDDynamic.Name = "nUDDynamic";
            this.nUDDynamic.Size = new System.Drawing.Size(58, 20);
            this.nUDDynamic.TabIndex = 27;
            this.nUDDynamic.Visible = false;
            // 
            // btnDynamicSet
            // 
            this.btnDynamicSet.Location = new System.Drawing.Point(3, 429);
            this.btnDynamicSet.Margin = new System.Windows.Forms.Padding(3, 1, 3, 3);
            this.btnDynamicSet.Name = "btnDynamicSet";
            this.btnDynamicSet.Size = new System.Drawing.Size(58, 23);
            this.btnDynamicSet.TabIndex = 26;
            this.btnDynamicSet.Text = "Set";
            this.btnDynamicSet.UseVisualStyleBackColor = true;
            this.btnDynamicSet.Visible = false;
            this.btnDynamicSet.Click += new System.EventHandler(this.btnDynamicSet_Click);
            // 
            // FrmCBAPanel
            // 
            this.AllowDrop = true;
            this.ClientSize = new System.Drawing.Size(752, 800);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.pnlStatus);
            this.Controls.Add(this.mnuMain);
            this.Name = "FrmCBAPanel";
            this.Text = "frmCBAPanel";
            this.Click += new System.EventHandler(this.FrmCBAPanel_Shown);
            this.VisibleChanged += new System.EventHandler(this.FrmCBAPanel_VisibleChanged);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.FrmCBAPanel_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.FrmCBAPanel_DragEnter);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.Help_Event);
            this.mnuMain.ResumeLayout(false);
            this.mnuMain.PerformLayout();
            this.cmTab.ResumeLayout(false);
            this.cmSeries.ResumeLayout(false);
            this.cmLabel.ResumeLayout(false);
            this.cmChart.ResumeLayout(false);
            this.pnlStatus.ResumeLayout(false);
            this.pnlStatus.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nUDDynamic)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}

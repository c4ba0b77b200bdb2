namespace IXMENEX
{
    partial class frmNewTest
    {
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.panelMain = new System.Windows.Forms.Panel();
            this.pnlTestType = new System.Windows.Forms.FlowLayoutPanel();
            this.radTestType_MissionProfile = new System.Windows.Forms.RadioButton();
            this.radTestType_Discharge = new System.Windows.Forms.RadioButton();
            this.radTestType_TimedDischarge = new System.Windows.Forms.RadioButton();
            this.radTestType_ChargeMonitor = new System.Windows.Forms.RadioButton();
            this.radTestType_ChargeDischarge = new System.Windows.Forms.RadioButton();
            this.radTestType_DutyCycle = new System.Windows.Forms.RadioButton();
            this.radTestType_MultipleDischarge = new System.Windows.Forms.RadioButton();
            this.radTestType_ConstantPower = new System.Windows.Forms.RadioButton();
            this.radTestType_ConstantResistance = new System.Windows.Forms.RadioButton();
            this.radTestType_PowerProfile = new System.Windows.Forms.RadioButton();
            this.radTestType_Dynamic = new System.Windows.Forms.RadioButton();
            this.radTestType_InternalResistance = new System.Windows.Forms.RadioButton();
            this.lblProfile = new System.Windows.Forms.Label();
            this.cboProfile = new System.Windows.Forms.ComboBox();
            this.btnLock = new System.Windows.Forms.Button();
            this.btnDelete = new System.Windows.Forms.Button();
            this.labelTestName = new System.Windows.Forms.Label();
            this.txtTestName = new System.Windows.Forms.TextBox();
            this.labelFileName = new System.Windows.Forms.Label();
            this.txtFileName = new System.Windows.Forms.TextBox();
            this.btnChooseFile = new System.Windows.Forms.Button();
            this.labelTestType = new System.Windows.Forms.Label();
            this.cboTestType = new System.Windows.Forms.ComboBox();
            this.labelTestDescName = new System.Windows.Forms.Label();
            this.textTestDesc = new System.Windows.Forms.TextBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.labelSampleRate = new System.Windows.Forms.Label();
            this.cboSampleRate = new System.Windows.Forms.ComboBox();
            this.lblTestCutoff = new System.Windows.Forms.Label();
            this.udTestCutoff = new System.Windows.Forms.NumericUpDown();
            this.pnlSettings = new System.Windows.Forms.Panel();
            this.EstimatedTimeLabel = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.pnlBattery = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.cboBatteryType = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.udVoltage = new System.Windows.Forms.NumericUpDown();
            this.label34 = new System.Windows.Forms.Label();
            this.btnDetect = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.udCells = new System.Windows.Forms.NumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this.udCapacity = new System.Windows.Forms.NumericUpDown();
            this.label66 = new System.Windows.Forms.Label();
            this.label21 = new System.Windows.Forms.Label();
            this.label36 = new System.Windows.Forms.Label();
            this.label30 = new System.Windows.Forms.Label();
            this.udBatteryWeight = new System.Windows.Forms.NumericUpDown();
            this.lblWeightUnits = new System.Windows.Forms.Label();
            this.label32 = new System.Windows.Forms.Label();
            this.udBatteryAge = new System.Windows.Forms.NumericUpDown();
            this.label35 = new System.Windows.Forms.Label();
            this.label28 = new System.Windows.Forms.Label();
            this.txtBatteryManufacturer = new System.Windows.Forms.TextBox();
            this.label20 = new System.Windows.Forms.Label();
            this.txtBatteryNotes = new System.Windows.Forms.TextBox();
            this.pnlSelectCBA = new System.Windows.Forms.Panel();
            this.lblSelectCBAUnits = new System.Windows.Forms.Label();
            this.cboEngine1 = new System.Windows.Forms.ComboBox();
            this.cboEngine2 = new System.Windows.Forms.ComboBox();
            this.cboEngine3 = new System.Windows.Forms.ComboBox();
            this.grpAmplifier = new System.Windows.Forms.GroupBox();
            this.radNoAmp = new System.Windows.Forms.RadioButton();
            this.rad1Amp = new System.Windows.Forms.RadioButton();
            this.rad2Amp = new System.Windows.Forms.RadioButton();
            this.rad2000Watt = new System.Windows.Forms.RadioButton();
            this.rad4000Watt = new System.Windows.Forms.RadioButton();
            this.rad8000Watt = new System.Windows.Forms.RadioButton();
            this.rad12000Watt = new System.Windows.Forms.RadioButton();
            this.rad16000Watt = new System.Windows.Forms.RadioButton();
            this.pbAmplifier = new C1.Win.C1Input.C1PictureBox();
            this.AIUsImage = new System.Windows.Forms.PictureBox();
            this.AmplifiersImage = new System.Windows.Forms.PictureBox();
            this.WattageLabel = new System.Windows.Forms.Label();
            this.AmpNumber = new System.Windows.Forms.Label();
            this.btnStart = new System.Windows.Forms.Button();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tpMissionProfile = new System.Windows.Forms.TabPage();
            this.pnlMissionProfile = new System.Windows.Forms.Panel();
            this.tpDischarge = new System.Windows.Forms.TabPage();
            this.pnlDischarge = new System.Windows.Forms.Panel();
            this.tpTimedDischarge = new System.Windows.Forms.TabPage();
            this.pnlTimedDischarge = new System.Windows.Forms.Panel();
            this.tpChargeMonitor = new System.Windows.Forms.TabPage();
            this.pnlChargeMonitor = new System.Windows.Forms.Panel();
            this.tpPowerProfile = new System.Windows.Forms.TabPage();
            this.pnlPowerProfile = new System.Windows.Forms.Panel();
            this.tpDutyCycle = new System.Windows.Forms.TabPage();
            this.pnlDutyCycle = new System.Windows.Forms.Panel();
            this.tpConstantPower = new System.Windows.Forms.TabPage();
            this.pnlConstantPower = new System.Windows.Forms.Panel();
            this.tpMultipleDischarge = new System.Windows.Forms.TabPage();
            this.pnlMultipleDischarge = new System.Windows.Forms.Panel();
            this.tpConstantResistance = new System.Windows.Forms.TabPage();
            this.pnlConstantResistance = new System.Windows.Forms.Panel();
            this.tpChargeDischarge = new System.Windows.Forms.TabPage();
            this.pnlChargeDischarge = new System.Windows.Forms.Panel();
            this.tpQuickTest = new System.Windows.Forms.TabPage();
            this.pnlQuickTest = new System.Windows.Forms.Panel();
            this.tpDynamic = new System.Windows.Forms.TabPage();
            this.pnlDynamic = new System.Windows.Forms.Panel();
            this.tpWarning = new System.Windows.Forms.TabPage();
            this.pnlWarning = new System.Windows.Forms.Panel();
            this.tpInternalResistance = new System.Windows.Forms.TabPage();
            this.pnlInternalResistance = new System.Windows.Forms.Panel();
            this.tabControl2 = new System.Windows.Forms.TabControl();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.pnlMissionUsingTime = new System.Windows.Forms.Panel();
            this.pnlMissionUsingCapacity = new System.Windows.Forms.Panel();
            this.label13 = new System.Windows.Forms.Label();
            this.label45 = new System.Windows.Forms.Label();
            this.udMissionProfileAvgCurrent = new System.Windows.Forms.NumericUpDown();
            this.label58 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.lblMissionProfileGraph = new System.Windows.Forms.Label();
            this.cboMissionProfileGraph = new System.Windows.Forms.ComboBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.lblMissionStopType = new System.Windows.Forms.Label();
            this.radMissionUsingTime = new System.Windows.Forms.RadioButton();
            this.radMissionUsingCapacity = new System.Windows.Forms.RadioButton();
            this.pnlMissionPassFailType = new System.Windows.Forms.Panel();
            this.label37 = new System.Windows.Forms.Label();
            this.label52 = new System.Windows.Forms.Label();
            this.label42 = new System.Windows.Forms.Label();
            this.label57 = new System.Windows.Forms.Label();
            this.udMissionProfileMinTime = new System.Windows.Forms.NumericUpDown();
            this.lblMissionProfileMinDur = new System.Windows.Forms.Label();
            this.chkMissionStopAfterTime = new System.Windows.Forms.CheckBox();
            this.lblDischargeCapacityType = new System.Windows.Forms.Label();
            this.cboMissionThresholdType = new System.Windows.Forms.ComboBox();
            this.lblDischargePassThreshold = new System.Windows.Forms.Label();
            this.udMissionThreshold = new System.Windows.Forms.NumericUpDown();
            this.btnSuggestThreshold = new System.Windows.Forms.Button();
            this.chkStopMissionAfterCapacity = new System.Windows.Forms.CheckBox();
            this.label6 = new System.Windows.Forms.Label();
            this.udDischargeTestAmps = new System.Windows.Forms.NumericUpDown();
            this.btnSuggestCurrent = new System.Windows.Forms.Button();
            this.label23 = new System.Windows.Forms.Label();
            this.cboDischargeGraph = new System.Windows.Forms.ComboBox();
            this.chkDischargeGraphTemp = new System.Windows.Forms.CheckBox();
            this.chkDischargeRecovery = new System.Windows.Forms.CheckBox();
            this.udDischargeRecovery = new System.Windows.Forms.NumericUpDown();
            this.lblDischargeRecoverySec = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.udTimeToMonitor = new System.Windows.Forms.NumericUpDown();
            this.label53 = new System.Windows.Forms.Label();
            this.label31 = new System.Windows.Forms.Label();
            this.nUDTDTestAmps = new System.Windows.Forms.NumericUpDown();
            this.btnTDSuggestCurrent = new System.Windows.Forms.Button();
            this.lblTDEnd = new System.Windows.Forms.Label();
            this.nUDTDDuration = new System.Windows.Forms.NumericUpDown();
            this.cboTDDischargeUnits = new System.Windows.Forms.ComboBox();
            this.lblTDStart = new System.Windows.Forms.Label();
            this.nUDTDStartingCapacity = new System.Windows.Forms.NumericUpDown();
            this.lblTDStartUnitId = new System.Windows.Forms.Label();
            this.lblTDCTBD = new System.Windows.Forms.Label();
            this.tbTDDischargeCapacity = new System.Windows.Forms.TextBox();
            this.lblTDAH = new System.Windows.Forms.Label();
            this.label29 = new System.Windows.Forms.Label();
            this.cboTDGraphType = new System.Windows.Forms.ComboBox();
            this.label10 = new System.Windows.Forms.Label();
            this.udChargeMonitorTime = new System.Windows.Forms.NumericUpDown();
            this.label11 = new System.Windows.Forms.Label();
            this.label24 = new System.Windows.Forms.Label();
            this.cboChargeMonitorGraph = new System.Windows.Forms.ComboBox();
            this.chkChargeMonitorGraphTemp = new System.Windows.Forms.CheckBox();
            this.label38 = new System.Windows.Forms.Label();
            this.cbocmSampleRate = new System.Windows.Forms.ComboBox();
            this.chkMonitorAllowCharge = new System.Windows.Forms.CheckBox();
            this.lblMonitorCharger = new System.Windows.Forms.Label();
            this.cboChargeMonitorCharger = new System.Windows.Forms.ComboBox();
            this.chkMonitorMaxChargeDurEnabled = new System.Windows.Forms.CheckBox();
            this.updMonitorMaxChargeDur = new System.Windows.Forms.NumericUpDown();
            this.cboMonitorMaxChargeDurUnit = new System.Windows.Forms.ComboBox();
            this.chkMonitorCutoffCurrentEnabled = new System.Windows.Forms.CheckBox();
            this.updMonitorCutoffCurrent = new System.Windows.Forms.NumericUpDown();
            this.lblMonitorCutoffCurrent = new System.Windows.Forms.Label();
            this.chkMonitorStopChargeExceeding = new System.Windows.Forms.CheckBox();
            this.updMonitorStopChargeExceeding = new System.Windows.Forms.NumericUpDown();
            this.lblMonitorStopChargeExceedingUnit = new System.Windows.Forms.Label();
            this.lblPowerProfileInitialCurrent = new System.Windows.Forms.Label();
            this.updPowerProfileInitialCurrent = new System.Windows.Forms.NumericUpDown();
            this.lblPowerProfileInitialCurrentUnit = new System.Windows.Forms.Label();
            this.label46 = new System.Windows.Forms.Label();
            this.nUDppCurrentIncrement = new System.Windows.Forms.NumericUpDown();
            this.label47 = new System.Windows.Forms.Label();
            this.label48 = new System.Windows.Forms.Label();
            this.nUDppCutoffCurrent = new System.Windows.Forms.NumericUpDown();
            this.label41 = new System.Windows.Forms.Label();
            this.label40 = new System.Windows.Forms.Label();
            this.cboppHoldTime = new System.Windows.Forms.ComboBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label43 = new System.Windows.Forms.Label();
            this.cboppGraphType = new System.Windows.Forms.ComboBox();
            this.chkShowVoltageNotes = new System.Windows.Forms.CheckBox();
            this.label50 = new System.Windows.Forms.Label();
            this.cboDutyCycleType = new System.Windows.Forms.ComboBox();
            this.lblDutyCycleInput = new System.Windows.Forms.Label();
            this.udDutyCycleLoad = new System.Windows.Forms.NumericUpDown();
            this.lblDutyCycleUnit = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.udDutyCyclePeriodOn = new System.Windows.Forms.NumericUpDown();
            this.label12 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.udDutyCyclePeriodOff = new System.Windows.Forms.NumericUpDown();
            this.label25 = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.cboDutyCycleGraph = new System.Windows.Forms.ComboBox();
            this.chkDutyCycleMaxCycles = new System.Windows.Forms.CheckBox();
            this.updDutyCycleMaxCycles = new System.Windows.Forms.NumericUpDown();
            this.lblMaxCycles = new System.Windows.Forms.Label();
            this.label19 = new System.Windows.Forms.Label();
            this.udConstantPowerWatts = new System.Windows.Forms.NumericUpDown();
            this.label17 = new System.Windows.Forms.Label();
            this.cboConstantPowerGraph = new System.Windows.Forms.ComboBox();
            this.chkConstantPowerStopTestAfter = new System.Windows.Forms.CheckBox();
            this.updConstantPowerStopTestAfter = new System.Windows.Forms.NumericUpDown();
            this.cboConstantPowerStopTestAfter = new System.Windows.Forms.ComboBox();
            this.label18 = new System.Windows.Forms.Label();
            this.udConstantResistance = new System.Windows.Forms.NumericUpDown();
            this.label39 = new System.Windows.Forms.Label();
            this.label22 = new System.Windows.Forms.Label();
            this.cboConstantResistanceGraph = new System.Windows.Forms.ComboBox();
            this.chkConstantResistanceStopTestAfter = new System.Windows.Forms.CheckBox();
            this.updConstantResistanceStopTestAfter = new System.Windows.Forms.NumericUpDown();
            this.cboConstantResistanceStopTestAfter = new System.Windows.Forms.ComboBox();
            this.label26 = new System.Windows.Forms.Label();
            this.udMDSP = new System.Windows.Forms.TextBox();
            this.label67 = new System.Windows.Forms.Label();
            this.cboMDUnits = new System.Windows.Forms.ComboBox();
            this.label27 = new System.Windows.Forms.Label();
            this.cboMDGraphType = new System.Windows.Forms.ComboBox();
            this.chkMDLoop = new System.Windows.Forms.CheckBox();
            this.btnMDImport = new System.Windows.Forms.Button();
            this.btnMDExport = new System.Windows.Forms.Button();
            this.datagridMDST = new System.Windows.Forms.DataGridView();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CDTabs = new System.Windows.Forms.TabControl();
            this.lblcdSampleRate = new System.Windows.Forms.TabPage();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.CDAdvanced = new System.Windows.Forms.TabPage();
            this.lblcdTA = new System.Windows.Forms.Label();
            this.nUDcdTestAmps = new System.Windows.Forms.NumericUpDown();
            this.lblcdCycles = new System.Windows.Forms.Label();
            this.nUDcdCycle = new System.Windows.Forms.NumericUpDown();
            this.lblcdFirst = new System.Windows.Forms.Label();
            this.cbocdFirst = new System.Windows.Forms.ComboBox();
            this.lblcdGraph = new System.Windows.Forms.Label();
            this.cbocdGraphType = new System.Windows.Forms.ComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.cbocdSampleRate = new System.Windows.Forms.ComboBox();
            this.lblCharger = new System.Windows.Forms.Label();
            this.cbocdCharger = new System.Windows.Forms.ComboBox();
            this.chkCDGraphCurrent = new System.Windows.Forms.CheckBox();
            this.chkCDGraphVoltage = new System.Windows.Forms.CheckBox();
            this.chkCDGraphTemp = new System.Windows.Forms.CheckBox();
            this.chkcdChargeBack = new System.Windows.Forms.CheckBox();
            this.chkcdChargeBackFull = new System.Windows.Forms.CheckBox();
            this.lblcdRecovery = new System.Windows.Forms.Label();
            this.nUDcdRecoveryAfterDischarge = new System.Windows.Forms.NumericUpDown();
            this.lblcdSeconds = new System.Windows.Forms.Label();
            this.chkcdMaxDischargeTime = new System.Windows.Forms.CheckBox();
            this.nUDcdMaxDischargeSeconds = new System.Windows.Forms.NumericUpDown();
            this.label54 = new System.Windows.Forms.Label();
            this.chkcdCutoffVEnabled = new System.Windows.Forms.CheckBox();
            this.updcdCutoffV = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.lblcdmaxV = new System.Windows.Forms.Label();
            this.nUDcdMaxVoltage = new System.Windows.Forms.NumericUpDown();
            this.label7 = new System.Windows.Forms.Label();
            this.label64 = new System.Windows.Forms.Label();
            this.nUDcdRecoveryAfterCharge = new System.Windows.Forms.NumericUpDown();
            this.label65 = new System.Windows.Forms.Label();
            this.chkcdMaxCharge = new System.Windows.Forms.CheckBox();
            this.nUDcdMaxCharge = new System.Windows.Forms.NumericUpDown();
            this.cboMaxChargeUnits = new System.Windows.Forms.ComboBox();
            this.chkcdMinChargeAmps = new System.Windows.Forms.CheckBox();
            this.nUDcdMinChargeAmps = new System.Windows.Forms.NumericUpDown();
            this.label44 = new System.Windows.Forms.Label();
            this.label51 = new System.Windows.Forms.Label();
            this.nUDcdIgnoreTime = new System.Windows.Forms.NumericUpDown();
            this.label55 = new System.Windows.Forms.Label();
            this.label59 = new System.Windows.Forms.Label();
            this.udQuickTestAmps = new System.Windows.Forms.NumericUpDown();
            this.btnSuggestQuickTestCurrent = new System.Windows.Forms.Button();
            this.label60 = new System.Windows.Forms.Label();
            this.nUDqtTestLength = new System.Windows.Forms.NumericUpDown();
            this.label61 = new System.Windows.Forms.Label();
            this.nUDqtFailureThreshold = new System.Windows.Forms.NumericUpDown();
            this.label62 = new System.Windows.Forms.Label();
            this.nUDqtInitialResistance = new System.Windows.Forms.NumericUpDown();
            this.qtbtnLoad = new System.Windows.Forms.Button();
            this.label63 = new System.Windows.Forms.Label();
            this.cboqtGraphType = new System.Windows.Forms.ComboBox();
            this.lblDynLoadType = new System.Windows.Forms.Label();
            this.cboDynLoadType = new System.Windows.Forms.ComboBox();
            this.nUDDynUnits = new System.Windows.Forms.NumericUpDown();
            this.lblDynUnit = new System.Windows.Forms.Label();
            this.lblDynGraphType = new System.Windows.Forms.Label();
            this.cboDynGraphType = new System.Windows.Forms.ComboBox();
            this.cbDynGraphTemp = new System.Windows.Forms.CheckBox();
            this.WarningMessage = new System.Windows.Forms.Label();
            this.LinkPicture = new System.Windows.Forms.PictureBox();
            this.WarningLink = new System.Windows.Forms.LinkLabel();
            this.Link2Picture = new System.Windows.Forms.PictureBox();
            this.WarningLink2 = new System.Windows.Forms.LinkLabel();
            this.firstTierAmpLabel = new System.Windows.Forms.Label();
            this.udInternalResistanceCurrent = new System.Windows.Forms.NumericUpDown();
            this.label33 = new System.Windows.Forms.Label();
            this.firstTierTimeLabel = new System.Windows.Forms.Label();
            this.udInternalResistanceDuration = new System.Windows.Forms.NumericUpDown();
            this.label69 = new System.Windows.Forms.Label();
            this.btnSuggestIR = new System.Windows.Forms.Button();
            this.twoTierchkbx = new System.Windows.Forms.CheckBox();
            this.sndTierCurrentDrawLabel = new System.Windows.Forms.Label();
            this.sndTierAmpDraw = new System.Windows.Forms.NumericUpDown();
            this.sndTierAmpsLabel = new System.Windows.Forms.Label();
            this.sndTierDurationLabel = new System.Windows.Forms.Label();
            this.sndTierDuration = new System.Windows.Forms.NumericUpDown();
            this.sndTierSecondsLabel = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.c1CommandHolder1 = new C1.Win.C1Command.C1CommandHolder();
            ((System.ComponentModel.ISupportInitialize)(this.c1CommandHolder1)).BeginInit();
            this.SuspendLayout();
            // panelMain
            this.panelMain.Controls.Add(this.pnlTestType);
            this.panelMain.Controls.Add(this.lblProfile);
            this.panelMain.Controls.Add(this.cboProfile);
            this.panelMain.Controls.Add(this.btnLock);
            this.panelMain.Controls.Add(this.btnDelete);
            this.panelMain.Controls.Add(this.labelTestName);
            this.panelMain.Controls.Add(this.txtTestName);
            this.panelMain.Controls.Add(this.labelFileName);
            this.panelMain.Controls.Add(this.txtFileName);
            this.panelMain.Controls.Add(this.btnChooseFile);
            this.panelMain.Controls.Add(this.labelTestType);
            this.panelMain.Controls.Add(this.cboTestType);
            this.panelMain.Controls.Add(this.labelTestDescName);
            this.panelMain.Controls.Add(this.textTestDesc);
            this.panelMain.Controls.Add(this.groupBox2);
            this.panelMain.Controls.Add(this.groupBox1);
            this.panelMain.Controls.Add(this.pnlSelectCBA);
            this.panelMain.Controls.Add(this.grpAmplifier);
            this.panelMain.Controls.Add(this.tabControl1);
            this.panelMain.Controls.Add(this.tabControl2);
            this.panelMain.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panelMain.Location = new System.Drawing.Point(0, 0);
            this.panelMain.Name = "panelMain";
            this.panelMain.Size = new System.Drawing.Size(952, 590);
            // pnlTestType
            this.pnlTestType.Controls.Add(this.radTestType_MissionProfile);
            this.pnlTestType.Controls.Add(this.radTestType_Discharge);
            this.pnlTestType.Controls.Add(this.radTestType_TimedDischarge);
            this.pnlTestType.Controls.Add(this.radTestType_ChargeMonitor);
            this.pnlTestType.Controls.Add(this.radTestType_ChargeDischarge);
            this.pnlTestType.Controls.Add(this.radTestType_DutyCycle);
            this.pnlTestType.Controls.Add(this.radTestType_MultipleDischarge);
            this.pnlTestType.Controls.Add(this.radTestType_ConstantPower);
            this.pnlTestType.Controls.Add(this.radTestType_ConstantResistance);
            this.pnlTestType.Controls.Add(this.radTestType_PowerProfile);
            this.pnlTestType.Controls.Add(this.radTestType_Dynamic);
            this.pnlTestType.Controls.Add(this.radTestType_InternalResistance);
            this.pnlTestType.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.pnlTestType.Location = new System.Drawing.Point(8, 8);
            this.pnlTestType.Name = "pnlTestType";
            this.pnlTestType.Size = new System.Drawing.Size(150, 440);
            this.pnlTestType.WrapContents = false;
            this.pnlTestType.EnabledChanged += new System.EventHandler(this.pnlTestType_EnabledChanged);
            // radTestType_MissionProfile
            this.radTestType_MissionProfile.Appearance = System.Windows.Forms.Appearance.Button;
            this.radTestType_MissionProfile.Location = new System.Drawing.Point(3, 3);
            this.radTestType_MissionProfile.Name = "radTestType_MissionProfile";
            this.radTestType_MissionProfile.Size = new System.Drawing.Size(140, 30);
            this.radTestType_MissionProfile.TabIndex = 0;
            this.radTestType_MissionProfile.Text = "Mission Profile";
            this.radTestType_MissionProfile.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radTestType_MissionProfile.EnabledChanged += new System.EventHandler(this.radTestType_MissionProfile_EnabledChanged);
            // radTestType_Discharge
            this.radTestType_Discharge.Appearance = System.Windows.Forms.Appearance.Button;
            this.radTestType_Discharge.Location = new System.Drawing.Point(3, 37);
            this.radTestType_Discharge.Name = "radTestType_Discharge";
            this.radTestType_Discharge.Size = new System.Drawing.Size(140, 30);
            this.radTestType_Discharge.TabIndex = 1;
            this.radTestType_Discharge.Text = "Discharge";
            this.radTestType_Discharge.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // radTestType_TimedDischarge
            this.radTestType_TimedDischarge.Appearance = System.Windows.Forms.Appearance.Button;
            this.radTestType_TimedDischarge.Location = new System.Drawing.Point(3, 71);
            this.radTestType_TimedDischarge.Name = "radTestType_TimedDischarge";
            this.radTestType_TimedDischarge.Size = new System.Drawing.Size(140, 30);
            this.radTestType_TimedDischarge.TabIndex = 2;
            this.radTestType_TimedDischarge.Text = "Timed Discharge";
            this.radTestType_TimedDischarge.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // radTestType_ChargeMonitor
            this.radTestType_ChargeMonitor.Appearance = System.Windows.Forms.Appearance.Button;
            this.radTestType_ChargeMonitor.Location = new System.Drawing.Point(3, 105);
            this.radTestType_ChargeMonitor.Name = "radTestType_ChargeMonitor";
            this.radTestType_ChargeMonitor.Size = new System.Drawing.Size(140, 30);
            this.radTestType_ChargeMonitor.TabIndex = 3;
            this.radTestType_ChargeMonitor.Text = "Charge Monitor";
            this.radTestType_ChargeMonitor.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // radTestType_ChargeDischarge
            this.radTestType_ChargeDischarge.Appearance = System.Windows.Forms.Appearance.Button;
            this.radTestType_ChargeDischarge.Location = new System.Drawing.Point(3, 139);
            this.radTestType_ChargeDischarge.Name = "radTestType_ChargeDischarge";
            this.radTestType_ChargeDischarge.Size = new System.Drawing.Size(140, 30);
            this.radTestType_ChargeDischarge.TabIndex = 4;
            this.radTestType_ChargeDischarge.Text = "Charge / Discharge";
            this.radTestType_ChargeDischarge.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radTestType_ChargeDischarge.Paint += new System.Windows.Forms.PaintEventHandler(this.radTestType_ChargeDischarge_Paint);
            // radTestType_DutyCycle
            this.radTestType_DutyCycle.Appearance = System.Windows.Forms.Appearance.Button;
            this.radTestType_DutyCycle.Location = new System.Drawing.Point(3, 173);
            this.radTestType_DutyCycle.Name = "radTestType_DutyCycle";
            this.radTestType_DutyCycle.Size = new System.Drawing.Size(140, 30);
            this.radTestType_DutyCycle.TabIndex = 5;
            this.radTestType_DutyCycle.Text = "Duty Cycle";
            this.radTestType_DutyCycle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // radTestType_MultipleDischarge
            this.radTestType_MultipleDischarge.Appearance = System.Windows.Forms.Appearance.Button;
            this.radTestType_MultipleDischarge.Location = new System.Drawing.Point(3, 207);
            this.radTestType_MultipleDischarge.Name = "radTestType_MultipleDischarge";
            this.radTestType_MultipleDischarge.Size = new System.Drawing.Size(140, 30);
            this.radTestType_MultipleDischarge.TabIndex = 6;
            this.radTestType_MultipleDischarge.Text = "Multiple Discharge";
            this.radTestType_MultipleDischarge.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // radTestType_ConstantPower
            this.radTestType_ConstantPower.Appearance = System.Windows.Forms.Appearance.Button;
            this.radTestType_ConstantPower.Location = new System.Drawing.Point(3, 241);
            this.radTestType_ConstantPower.Name = "radTestType_ConstantPower";
            this.radTestType_ConstantPower.Size = new System.Drawing.Size(140, 30);
            this.radTestType_ConstantPower.TabIndex = 7;
            this.radTestType_ConstantPower.Text = "Constant Power";
            this.radTestType_ConstantPower.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // radTestType_ConstantResistance
            this.radTestType_ConstantResistance.Appearance = System.Windows.Forms.Appearance.Button;
            this.radTestType_ConstantResistance.Location = new System.Drawing.Point(3, 275);
            this.radTestType_ConstantResistance.Name = "radTestType_ConstantResistance";
            this.radTestType_ConstantResistance.Size = new System.Drawing.Size(140, 30);
            this.radTestType_ConstantResistance.TabIndex = 8;
            this.radTestType_ConstantResistance.Text = "Constant Resistance";
            this.radTestType_ConstantResistance.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // radTestType_PowerProfile
            this.radTestType_PowerProfile.Appearance = System.Windows.Forms.Appearance.Button;
            this.radTestType_PowerProfile.Location = new System.Drawing.Point(3, 309);
            this.radTestType_PowerProfile.Name = "radTestType_PowerProfile";
            this.radTestType_PowerProfile.Size = new System.Drawing.Size(140, 30);
            this.radTestType_PowerProfile.TabIndex = 9;
            this.radTestType_PowerProfile.Text = "Power Profile";
            this.radTestType_PowerProfile.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // radTestType_Dynamic
            this.radTestType_Dynamic.Appearance = System.Windows.Forms.Appearance.Button;
            this.radTestType_Dynamic.Location = new System.Drawing.Point(3, 343);
            this.radTestType_Dynamic.Name = "radTestType_Dynamic";
            this.radTestType_Dynamic.Size = new System.Drawing.Size(140, 30);
            this.radTestType_Dynamic.TabIndex = 10;
            this.radTestType_Dynamic.Text = "Dynamic";
            this.radTestType_Dynamic.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // radTestType_InternalResistance
            this.radTestType_InternalResistance.Appearance = System.Windows.Forms.Appearance.Button;
            this.radTestType_InternalResistance.Location = new System.Drawing.Point(3, 377);
            this.radTestType_InternalResistance.Name = "radTestType_InternalResistance";
            this.radTestType_InternalResistance.Size = new System.Drawing.Size(140, 30);
            this.radTestType_InternalResistance.TabIndex = 11;
            this.radTestType_InternalResistance.Text = "Internal Resistance";
            this.radTestType_InternalResistance.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // lblProfile
            this.lblProfile.AutoSize = true;
            this.lblProfile.Location = new System.Drawing.Point(166, 12);
            this.lblProfile.Name = "lblProfile";
            this.lblProfile.Text = "Profile:";
            // cboProfile
            this.cboProfile.Location = new System.Drawing.Point(240, 8);
            this.cboProfile.Name = "cboProfile";
            this.cboProfile.Size = new System.Drawing.Size(250, 21);
            this.cboProfile.Leave += new System.EventHandler(this.cboProfile_Leave);
            this.cboProfile.SelectedIndexChanged += new System.EventHandler(this.cboProfile_SelectedIndexChanged);
            // btnLock
            this.btnLock.Location = new System.Drawing.Point(496, 7);
            this.btnLock.Name = "btnLock";
            this.btnLock.Size = new System.Drawing.Size(60, 23);
            this.btnLock.Text = "Lock";
            this.btnLock.Click += new System.EventHandler(this.btnLock_Click);
            // btnDelete
            this.btnDelete.Location = new System.Drawing.Point(560, 7);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(60, 23);
            this.btnDelete.Text = "Delete";
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // labelTestName
            this.labelTestName.AutoSize = true;
            this.labelTestName.Location = new System.Drawing.Point(166, 40);
            this.labelTestName.Name = "labelTestName";
            this.labelTestName.Text = "Test Name:";
            // txtTestName
            this.txtTestName.Location = new System.Drawing.Point(240, 37);
            this.txtTestName.Name = "txtTestName";
            this.txtTestName.Size = new System.Drawing.Size(380, 20);
            // labelFileName
            this.labelFileName.AutoSize = true;
            this.labelFileName.Location = new System.Drawing.Point(166, 68);
            this.labelFileName.Name = "labelFileName";
            this.labelFileName.Text = "File Name:";
            // txtFileName
            this.txtFileName.Location = new System.Drawing.Point(240, 65);
            this.txtFileName.Name = "txtFileName";
            this.txtFileName.Size = new System.Drawing.Size(346, 20);
            this.txtFileName.TextChanged += new System.EventHandler(this.txtFileName_TextChanged);
            // btnChooseFile
            this.btnChooseFile.Location = new System.Drawing.Point(592, 64);
            this.btnChooseFile.Name = "btnChooseFile";
            this.btnChooseFile.Size = new System.Drawing.Size(28, 23);
            this.btnChooseFile.Text = "...";
            this.btnChooseFile.Click += new System.EventHandler(this.btnChooseFile_Click);
            // labelTestType
            this.labelTestType.AutoSize = true;
            this.labelTestType.Location = new System.Drawing.Point(166, 96);
            this.labelTestType.Name = "labelTestType";
            this.labelTestType.Text = "Test Type:";
            this.labelTestType.Visible = false;
            // cboTestType
            this.cboTestType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboTestType.Location = new System.Drawing.Point(240, 93);
            this.cboTestType.Name = "cboTestType";
            this.cboTestType.Size = new System.Drawing.Size(200, 21);
            this.cboTestType.Visible = false;
            this.cboTestType.SelectedIndexChanged += new System.EventHandler(this.cboTestType_SelectedIndexChanged);
            // labelTestDescName
            this.labelTestDescName.AutoSize = true;
            this.labelTestDescName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.labelTestDescName.Location = new System.Drawing.Point(166, 96);
            this.labelTestDescName.Name = "labelTestDescName";
            this.labelTestDescName.Text = "Test Type";
            // textTestDesc
            this.textTestDesc.Location = new System.Drawing.Point(166, 114);
            this.textTestDesc.Multiline = true;
            this.textTestDesc.Name = "textTestDesc";
            this.textTestDesc.ReadOnly = true;
            this.textTestDesc.Size = new System.Drawing.Size(454, 44);
            this.textTestDesc.TabStop = false;
            // groupBox2
            this.groupBox2.Controls.Add(this.pnlSettings);
            this.groupBox2.Controls.Add(this.labelSampleRate);
            this.groupBox2.Controls.Add(this.cboSampleRate);
            this.groupBox2.Controls.Add(this.lblTestCutoff);
            this.groupBox2.Controls.Add(this.udTestCutoff);
            this.groupBox2.Controls.Add(this.EstimatedTimeLabel);
            this.groupBox2.Location = new System.Drawing.Point(166, 164);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(460, 420);
            this.groupBox2.Text = "Test Settings";
            this.groupBox2.Enter += new System.EventHandler(this.groupBox2_Enter);
            // labelSampleRate
            this.labelSampleRate.AutoSize = true;
            this.labelSampleRate.Location = new System.Drawing.Point(6, 22);
            this.labelSampleRate.Name = "labelSampleRate";
            this.labelSampleRate.Text = "Sample Rate:";
            // cboSampleRate
            this.cboSampleRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboSampleRate.Location = new System.Drawing.Point(90, 19);
            this.cboSampleRate.Name = "cboSampleRate";
            this.cboSampleRate.Size = new System.Drawing.Size(100, 21);
            this.cboSampleRate.SelectedIndexChanged += new System.EventHandler(this.cboSampleRate_SelectedIndexChanged);
            // lblTestCutoff
            this.lblTestCutoff.AutoSize = true;
            this.lblTestCutoff.Location = new System.Drawing.Point(6, 50);
            this.lblTestCutoff.Name = "lblTestCutoff";
            this.lblTestCutoff.Text = "Cutoff V:";
            // udTestCutoff
            this.udTestCutoff.DecimalPlaces = 2;
            this.udTestCutoff.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            this.udTestCutoff.Location = new System.Drawing.Point(90, 47);
            this.udTestCutoff.Maximum = new decimal(new int[] { 99, 0, 0, 0 });
            this.udTestCutoff.Name = "udTestCutoff";
            this.udTestCutoff.Size = new System.Drawing.Size(80, 20);
            this.udTestCutoff.ValueChanged += new System.EventHandler(this.udTestCutoff_ValueChanged);
            // pnlSettings
            this.pnlSettings.Location = new System.Drawing.Point(6, 74);
            this.pnlSettings.Name = "pnlSettings";
            this.pnlSettings.Size = new System.Drawing.Size(448, 306);
            // EstimatedTimeLabel
            this.EstimatedTimeLabel.AutoSize = true;
            this.EstimatedTimeLabel.Location = new System.Drawing.Point(6, 392);
            this.EstimatedTimeLabel.Name = "EstimatedTimeLabel";
            this.EstimatedTimeLabel.Text = "Estimated Time To Complete Test:";
            // groupBox1
            this.groupBox1.Controls.Add(this.pnlBattery);
            this.groupBox1.Location = new System.Drawing.Point(634, 4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(310, 300);
            this.groupBox1.Text = "Battery";
            // pnlBattery
            this.pnlBattery.Controls.Add(this.label2);
            this.pnlBattery.Controls.Add(this.cboBatteryType);
            this.pnlBattery.Controls.Add(this.label4);
            this.pnlBattery.Controls.Add(this.udVoltage);
            this.pnlBattery.Controls.Add(this.label34);
            this.pnlBattery.Controls.Add(this.btnDetect);
            this.pnlBattery.Controls.Add(this.label5);
            this.pnlBattery.Controls.Add(this.udCells);
            this.pnlBattery.Controls.Add(this.label3);
            this.pnlBattery.Controls.Add(this.udCapacity);
            this.pnlBattery.Controls.Add(this.label66);
            this.pnlBattery.Controls.Add(this.label21);
            this.pnlBattery.Controls.Add(this.label36);
            this.pnlBattery.Controls.Add(this.label30);
            this.pnlBattery.Controls.Add(this.udBatteryWeight);
            this.pnlBattery.Controls.Add(this.lblWeightUnits);
            this.pnlBattery.Controls.Add(this.label32);
            this.pnlBattery.Controls.Add(this.udBatteryAge);
            this.pnlBattery.Controls.Add(this.label35);
            this.pnlBattery.Controls.Add(this.label28);
            this.pnlBattery.Controls.Add(this.txtBatteryManufacturer);
            this.pnlBattery.Controls.Add(this.label20);
            this.pnlBattery.Controls.Add(this.txtBatteryNotes);
            this.pnlBattery.Location = new System.Drawing.Point(3, 16);
            this.pnlBattery.Name = "pnlBattery";
            this.pnlBattery.Size = new System.Drawing.Size(304, 281);
            this.pnlBattery.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlBattery_Paint);
            // label2
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 9);
            this.label2.Name = "label2";
            this.label2.Text = "Type:";
            // cboBatteryType
            this.cboBatteryType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboBatteryType.Location = new System.Drawing.Point(96, 6);
            this.cboBatteryType.Name = "cboBatteryType";
            this.cboBatteryType.Size = new System.Drawing.Size(200, 21);
            this.cboBatteryType.SelectedIndexChanged += new System.EventHandler(this.cboBatteryType_SelectedIndexChanged);
            // label4
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(6, 37);
            this.label4.Name = "label4";
            this.label4.Text = "Voltage:";
            // udVoltage
            this.udVoltage.DecimalPlaces = 2;
            this.udVoltage.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            this.udVoltage.Location = new System.Drawing.Point(96, 34);
            this.udVoltage.Maximum = new decimal(new int[] { 999, 0, 0, 0 });
            this.udVoltage.Name = "udVoltage";
            this.udVoltage.Size = new System.Drawing.Size(80, 20);
            this.udVoltage.Value = new decimal(new int[] { 12, 0, 0, 0 });
            this.udVoltage.ValueChanged += new System.EventHandler(this.udVoltage_ValueChanged);
            // label34
            this.label34.AutoSize = true;
            this.label34.Location = new System.Drawing.Point(180, 37);
            this.label34.Name = "label34";
            this.label34.Text = "Volts";
            // btnDetect
            this.btnDetect.Location = new System.Drawing.Point(221, 32);
            this.btnDetect.Name = "btnDetect";
            this.btnDetect.Size = new System.Drawing.Size(75, 23);
            this.btnDetect.Text = "Detect";
            this.btnDetect.Click += new System.EventHandler(this.btnDetect_Click);
            // label5
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(6, 65);
            this.label5.Name = "label5";
            this.label5.Text = "Cells:";
            // udCells
            this.udCells.Location = new System.Drawing.Point(96, 62);
            this.udCells.Maximum = new decimal(new int[] { 99, 0, 0, 0 });
            this.udCells.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.udCells.Name = "udCells";
            this.udCells.Size = new System.Drawing.Size(80, 20);
            this.udCells.Value = new decimal(new int[] { 6, 0, 0, 0 });
            this.udCells.ValueChanged += new System.EventHandler(this.udCells_ValueChanged);
            // label3
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(6, 93);
            this.label3.Name = "label3";
            this.label3.Text = "Capacity:";
            // udCapacity
            this.udCapacity.DecimalPlaces = 3;
            this.udCapacity.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            this.udCapacity.Location = new System.Drawing.Point(96, 90);
            this.udCapacity.Maximum = new decimal(new int[] { 999, 0, 0, 0 });
            this.udCapacity.Name = "udCapacity";
            this.udCapacity.Size = new System.Drawing.Size(80, 20);
            this.udCapacity.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.udCapacity.ValueChanged += new System.EventHandler(this.udCapacity_ValueChanged);
            // label66
            this.label66.AutoSize = true;
            this.label66.Location = new System.Drawing.Point(180, 93);
            this.label66.Name = "label66";
            this.label66.Text = "AmpHrs";
            // label21
            this.label21.AutoSize = true;
            this.label21.Location = new System.Drawing.Point(6, 121);
            this.label21.Name = "label21";
            this.label21.Text = "Optional information:";
            // label36
            this.label36.AutoSize = true;
            this.label36.Location = new System.Drawing.Point(180, 121);
            this.label36.Name = "label36";
            this.label36.Text = "(saved with the test)";
            // label30
            this.label30.AutoSize = true;
            this.label30.Location = new System.Drawing.Point(6, 145);
            this.label30.Name = "label30";
            this.label30.Text = "Weight:";
            // udBatteryWeight
            this.udBatteryWeight.DecimalPlaces = 2;
            this.udBatteryWeight.Location = new System.Drawing.Point(96, 142);
            this.udBatteryWeight.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            this.udBatteryWeight.Name = "udBatteryWeight";
            this.udBatteryWeight.Size = new System.Drawing.Size(80, 20);
            // lblWeightUnits
            this.lblWeightUnits.AutoSize = true;
            this.lblWeightUnits.Location = new System.Drawing.Point(180, 145);
            this.lblWeightUnits.Name = "lblWeightUnits";
            this.lblWeightUnits.Text = "lbs";
            // label32
            this.label32.AutoSize = true;
            this.label32.Location = new System.Drawing.Point(6, 173);
            this.label32.Name = "label32";
            this.label32.Text = "Age:";
            // udBatteryAge
            this.udBatteryAge.DecimalPlaces = 1;
            this.udBatteryAge.Location = new System.Drawing.Point(96, 170);
            this.udBatteryAge.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            this.udBatteryAge.Name = "udBatteryAge";
            this.udBatteryAge.Size = new System.Drawing.Size(80, 20);
            // label35
            this.label35.AutoSize = true;
            this.label35.Location = new System.Drawing.Point(180, 173);
            this.label35.Name = "label35";
            this.label35.Text = "Months";
            // label28
            this.label28.AutoSize = true;
            this.label28.Location = new System.Drawing.Point(6, 201);
            this.label28.Name = "label28";
            this.label28.Text = "Manufacturer:";
            // txtBatteryManufacturer
            this.txtBatteryManufacturer.Location = new System.Drawing.Point(96, 198);
            this.txtBatteryManufacturer.Name = "txtBatteryManufacturer";
            this.txtBatteryManufacturer.Size = new System.Drawing.Size(200, 20);
            this.txtBatteryManufacturer.TextChanged += new System.EventHandler(this.txtBatteryManufacturer_TextChanged);
            // label20
            this.label20.AutoSize = true;
            this.label20.Location = new System.Drawing.Point(6, 229);
            this.label20.Name = "label20";
            this.label20.Text = "Notes:";
            // txtBatteryNotes
            this.txtBatteryNotes.Location = new System.Drawing.Point(96, 226);
            this.txtBatteryNotes.Multiline = true;
            this.txtBatteryNotes.Name = "txtBatteryNotes";
            this.txtBatteryNotes.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtBatteryNotes.Size = new System.Drawing.Size(200, 48);
            this.txtBatteryNotes.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.txtBatteryNotes_PreviewKeyDown);
            // pnlSelectCBA
            this.pnlSelectCBA.Controls.Add(this.lblSelectCBAUnits);
            this.pnlSelectCBA.Controls.Add(this.cboEngine1);
            this.pnlSelectCBA.Controls.Add(this.cboEngine2);
            this.pnlSelectCBA.Controls.Add(this.cboEngine3);
            this.pnlSelectCBA.Location = new System.Drawing.Point(634, 308);
            this.pnlSelectCBA.Name = "pnlSelectCBA";
            this.pnlSelectCBA.Size = new System.Drawing.Size(310, 84);
            // lblSelectCBAUnits
            this.lblSelectCBAUnits.AutoSize = true;
            this.lblSelectCBAUnits.Location = new System.Drawing.Point(6, 6);
            this.lblSelectCBAUnits.Name = "lblSelectCBAUnits";
            this.lblSelectCBAUnits.Text = "CBA Units:";
            // cboEngine1
            this.cboEngine1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboEngine1.Location = new System.Drawing.Point(99, 3);
            this.cboEngine1.Name = "cboEngine1";
            this.cboEngine1.Size = new System.Drawing.Size(200, 21);
            this.cboEngine1.DropDown += new System.EventHandler(this.cboEngine_DropDown);
            this.cboEngine1.DropDownClosed += new System.EventHandler(this.cboEngine_DropDownClosed);
            this.cboEngine1.SelectedIndexChanged += new System.EventHandler(this.cboEngine_SelectedIndexChanged);
            // cboEngine2
            this.cboEngine2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboEngine2.Location = new System.Drawing.Point(99, 30);
            this.cboEngine2.Name = "cboEngine2";
            this.cboEngine2.Size = new System.Drawing.Size(200, 21);
            this.cboEngine2.DropDown += new System.EventHandler(this.cboEngine_DropDown);
            this.cboEngine2.DropDownClosed += new System.EventHandler(this.cboEngine_DropDownClosed);
            this.cboEngine2.SelectedIndexChanged += new System.EventHandler(this.cboEngine_SelectedIndexChanged);
            // cboEngine3
            this.cboEngine3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboEngine3.Location = new System.Drawing.Point(99, 57);
            this.cboEngine3.Name = "cboEngine3";
            this.cboEngine3.Size = new System.Drawing.Size(200, 21);
            this.cboEngine3.DropDown += new System.EventHandler(this.cboEngine_DropDown);
            this.cboEngine3.DropDownClosed += new System.EventHandler(this.cboEngine_DropDownClosed);
            this.cboEngine3.SelectedIndexChanged += new System.EventHandler(this.cboEngine_SelectedIndexChanged);
            // grpAmplifier
            this.grpAmplifier.Controls.Add(this.radNoAmp);
            this.grpAmplifier.Controls.Add(this.rad1Amp);
            this.grpAmplifier.Controls.Add(this.rad2Amp);
            this.grpAmplifier.Controls.Add(this.rad2000Watt);
            this.grpAmplifier.Controls.Add(this.rad4000Watt);
            this.grpAmplifier.Controls.Add(this.rad8000Watt);
            this.grpAmplifier.Controls.Add(this.rad12000Watt);
            this.grpAmplifier.Controls.Add(this.rad16000Watt);
            this.grpAmplifier.Controls.Add(this.pbAmplifier);
            this.grpAmplifier.Controls.Add(this.AIUsImage);
            this.grpAmplifier.Controls.Add(this.AmplifiersImage);
            this.grpAmplifier.Controls.Add(this.WattageLabel);
            this.grpAmplifier.Controls.Add(this.AmpNumber);
            this.grpAmplifier.Location = new System.Drawing.Point(634, 394);
            this.grpAmplifier.Name = "grpAmplifier";
            this.grpAmplifier.Size = new System.Drawing.Size(310, 190);
            this.grpAmplifier.Text = "Amplifier";
            this.grpAmplifier.Enter += new System.EventHandler(this.grpAmplifier_Enter);
            // radNoAmp
            this.radNoAmp.AutoSize = true;
            this.radNoAmp.Checked = true;
            this.radNoAmp.Location = new System.Drawing.Point(8, 18);
            this.radNoAmp.Name = "radNoAmp";
            this.radNoAmp.Text = "No Amplifier";
            this.radNoAmp.CheckedChanged += new System.EventHandler(this.AmplifierChanged);
            // rad1Amp
            this.rad1Amp.AutoSize = true;
            this.rad1Amp.Location = new System.Drawing.Point(8, 38);
            this.rad1Amp.Name = "rad1Amp";
            this.rad1Amp.Text = "1 Amplifier";
            this.rad1Amp.CheckedChanged += new System.EventHandler(this.AmplifierChanged);
            // rad2Amp
            this.rad2Amp.AutoSize = true;
            this.rad2Amp.Location = new System.Drawing.Point(8, 58);
            this.rad2Amp.Name = "rad2Amp";
            this.rad2Amp.Text = "2 Amplifiers";
            this.rad2Amp.CheckedChanged += new System.EventHandler(this.AmplifierChanged);
            // rad2000Watt
            this.rad2000Watt.AutoSize = true;
            this.rad2000Watt.Location = new System.Drawing.Point(8, 78);
            this.rad2000Watt.Name = "rad2000Watt";
            this.rad2000Watt.Text = "2000 Watt";
            this.rad2000Watt.CheckedChanged += new System.EventHandler(this.AmplifierChanged);
            // rad4000Watt
            this.rad4000Watt.AutoSize = true;
            this.rad4000Watt.Location = new System.Drawing.Point(8, 98);
            this.rad4000Watt.Name = "rad4000Watt";
            this.rad4000Watt.Text = "4000 Watt";
            this.rad4000Watt.CheckedChanged += new System.EventHandler(this.AmplifierChanged);
            // rad8000Watt
            this.rad8000Watt.AutoSize = true;
            this.rad8000Watt.Location = new System.Drawing.Point(8, 118);
            this.rad8000Watt.Name = "rad8000Watt";
            this.rad8000Watt.Text = "8000 Watt";
            this.rad8000Watt.CheckedChanged += new System.EventHandler(this.AmplifierChanged);
            // rad12000Watt
            this.rad12000Watt.AutoSize = true;
            this.rad12000Watt.Location = new System.Drawing.Point(8, 138);
            this.rad12000Watt.Name = "rad12000Watt";
            this.rad12000Watt.Text = "12000 Watt";
            this.rad12000Watt.CheckedChanged += new System.EventHandler(this.AmplifierChanged);
            // rad16000Watt
            this.rad16000Watt.AutoSize = true;
            this.rad16000Watt.Location = new System.Drawing.Point(8, 158);
            this.rad16000Watt.Name = "rad16000Watt";
            this.rad16000Watt.Text = "16000 Watt";
            this.rad16000Watt.CheckedChanged += new System.EventHandler(this.AmplifierChanged);
            // pbAmplifier
            this.pbAmplifier.Location = new System.Drawing.Point(120, 18);
            this.pbAmplifier.Name = "pbAmplifier";
            this.pbAmplifier.Size = new System.Drawing.Size(180, 120);
            this.pbAmplifier.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pbAmplifier.TabStop = false;
            this.pbAmplifier.Click += new System.EventHandler(this.pbAmplifier_Click);
            // AIUsImage
            this.AIUsImage.Location = new System.Drawing.Point(120, 18);
            this.AIUsImage.Name = "AIUsImage";
            this.AIUsImage.Size = new System.Drawing.Size(88, 120);
            this.AIUsImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.AIUsImage.TabStop = false;
            this.AIUsImage.Visible = false;
            // AmplifiersImage
            this.AmplifiersImage.Location = new System.Drawing.Point(212, 18);
            this.AmplifiersImage.Name = "AmplifiersImage";
            this.AmplifiersImage.Size = new System.Drawing.Size(88, 120);
            this.AmplifiersImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.AmplifiersImage.TabStop = false;
            this.AmplifiersImage.Visible = false;
            // WattageLabel
            this.WattageLabel.AutoSize = true;
            this.WattageLabel.Location = new System.Drawing.Point(120, 144);
            this.WattageLabel.Name = "WattageLabel";
            this.WattageLabel.Text = "";
            // AmpNumber
            this.AmpNumber.AutoSize = true;
            this.AmpNumber.Location = new System.Drawing.Point(120, 162);
            this.AmpNumber.Name = "AmpNumber";
            this.AmpNumber.Text = "";
            this.AmpNumber.Click += new System.EventHandler(this.AmpNumber_Click);
            // btnStart
            this.btnStart.Location = new System.Drawing.Point(706, 598);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new System.Drawing.Size(75, 23);
            this.btnStart.Text = "&Start";
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            // tabControl1
            this.tabControl1.Controls.Add(this.tpMissionProfile);
            this.tabControl1.Controls.Add(this.tpDischarge);
            this.tabControl1.Controls.Add(this.tpTimedDischarge);
            this.tabControl1.Controls.Add(this.tpChargeMonitor);
            this.tabControl1.Controls.Add(this.tpPowerProfile);
            this.tabControl1.Controls.Add(this.tpDutyCycle);
            this.tabControl1.Controls.Add(this.tpConstantPower);
            this.tabControl1.Controls.Add(this.tpMultipleDischarge);
            this.tabControl1.Controls.Add(this.tpConstantResistance);
            this.tabControl1.Controls.Add(this.tpChargeDischarge);
            this.tabControl1.Controls.Add(this.tpQuickTest);
            this.tabControl1.Controls.Add(this.tpDynamic);
            this.tabControl1.Controls.Add(this.tpWarning);
            this.tabControl1.Controls.Add(this.tpInternalResistance);
            this.tabControl1.Location = new System.Drawing.Point(166, 238);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(460, 330);
            this.tabControl1.Visible = false;
            // tpMissionProfile
            this.tpMissionProfile.Controls.Add(this.pnlMissionProfile);
            this.tpMissionProfile.Location = new System.Drawing.Point(4, 22);
            this.tpMissionProfile.Name = "tpMissionProfile";
            this.tpMissionProfile.Padding = new System.Windows.Forms.Padding(3);
            this.tpMissionProfile.Size = new System.Drawing.Size(452, 304);
            this.tpMissionProfile.Text = "Mission Profile";
            // pnlMissionProfile
            this.pnlMissionProfile.Controls.Add(this.label13);
            this.pnlMissionProfile.Controls.Add(this.label45);
            this.pnlMissionProfile.Controls.Add(this.udMissionProfileAvgCurrent);
            this.pnlMissionProfile.Controls.Add(this.label58);
            this.pnlMissionProfile.Controls.Add(this.button1);
            this.pnlMissionProfile.Controls.Add(this.lblMissionProfileGraph);
            this.pnlMissionProfile.Controls.Add(this.cboMissionProfileGraph);
            this.pnlMissionProfile.Controls.Add(this.panel2);
            this.pnlMissionProfile.Controls.Add(this.lblMissionStopType);
            this.pnlMissionProfile.Controls.Add(this.radMissionUsingTime);
            this.pnlMissionProfile.Controls.Add(this.radMissionUsingCapacity);
            this.pnlMissionProfile.Controls.Add(this.pnlMissionPassFailType);
            this.pnlMissionProfile.Controls.Add(this.label37);
            this.pnlMissionProfile.Controls.Add(this.label52);
            this.pnlMissionProfile.Controls.Add(this.label42);
            this.pnlMissionProfile.Location = new System.Drawing.Point(0, 0);
            this.pnlMissionProfile.Name = "pnlMissionProfile";
            this.pnlMissionProfile.Size = new System.Drawing.Size(448, 300);
            // tpDischarge
            this.tpDischarge.Controls.Add(this.pnlDischarge);
            this.tpDischarge.Location = new System.Drawing.Point(4, 22);
            this.tpDischarge.Name = "tpDischarge";
            this.tpDischarge.Padding = new System.Windows.Forms.Padding(3);
            this.tpDischarge.Size = new System.Drawing.Size(452, 304);
            this.tpDischarge.Text = "Discharge";
            // pnlDischarge
            this.pnlDischarge.Controls.Add(this.label6);
            this.pnlDischarge.Controls.Add(this.udDischargeTestAmps);
            this.pnlDischarge.Controls.Add(this.btnSuggestCurrent);
            this.pnlDischarge.Controls.Add(this.label23);
            this.pnlDischarge.Controls.Add(this.cboDischargeGraph);
            this.pnlDischarge.Controls.Add(this.chkDischargeGraphTemp);
            this.pnlDischarge.Controls.Add(this.chkDischargeRecovery);
            this.pnlDischarge.Controls.Add(this.udDischargeRecovery);
            this.pnlDischarge.Controls.Add(this.lblDischargeRecoverySec);
            this.pnlDischarge.Controls.Add(this.label9);
            this.pnlDischarge.Controls.Add(this.udTimeToMonitor);
            this.pnlDischarge.Controls.Add(this.label53);
            this.pnlDischarge.Location = new System.Drawing.Point(0, 0);
            this.pnlDischarge.Name = "pnlDischarge";
            this.pnlDischarge.Size = new System.Drawing.Size(448, 300);
            // tpTimedDischarge
            this.tpTimedDischarge.Controls.Add(this.pnlTimedDischarge);
            this.tpTimedDischarge.Location = new System.Drawing.Point(4, 22);
            this.tpTimedDischarge.Name = "tpTimedDischarge";
            this.tpTimedDischarge.Padding = new System.Windows.Forms.Padding(3);
            this.tpTimedDischarge.Size = new System.Drawing.Size(452, 304);
            this.tpTimedDischarge.Text = "Timed Discharge";
            // pnlTimedDischarge
            this.pnlTimedDischarge.Controls.Add(this.label31);
            this.pnlTimedDischarge.Controls.Add(this.nUDTDTestAmps);
            this.pnlTimedDischarge.Controls.Add(this.btnTDSuggestCurrent);
            this.pnlTimedDischarge.Controls.Add(this.lblTDEnd);
            this.pnlTimedDischarge.Controls.Add(this.nUDTDDuration);
            this.pnlTimedDischarge.Controls.Add(this.cboTDDischargeUnits);
            this.pnlTimedDischarge.Controls.Add(this.lblTDStart);
            this.pnlTimedDischarge.Controls.Add(this.nUDTDStartingCapacity);
            this.pnlTimedDischarge.Controls.Add(this.lblTDStartUnitId);
            this.pnlTimedDischarge.Controls.Add(this.lblTDCTBD);
            this.pnlTimedDischarge.Controls.Add(this.tbTDDischargeCapacity);
            this.pnlTimedDischarge.Controls.Add(this.lblTDAH);
            this.pnlTimedDischarge.Controls.Add(this.label29);
            this.pnlTimedDischarge.Controls.Add(this.cboTDGraphType);
            this.pnlTimedDischarge.Location = new System.Drawing.Point(0, 0);
            this.pnlTimedDischarge.Name = "pnlTimedDischarge";
            this.pnlTimedDischarge.Size = new System.Drawing.Size(448, 300);
            // tpChargeMonitor
            this.tpChargeMonitor.Controls.Add(this.pnlChargeMonitor);
            this.tpChargeMonitor.Location = new System.Drawing.Point(4, 22);
            this.tpChargeMonitor.Name = "tpChargeMonitor";
            this.tpChargeMonitor.Padding = new System.Windows.Forms.Padding(3);
            this.tpChargeMonitor.Size = new System.Drawing.Size(452, 304);
            this.tpChargeMonitor.Text = "Charge Monitor";
            // pnlChargeMonitor
            this.pnlChargeMonitor.Controls.Add(this.label10);
            this.pnlChargeMonitor.Controls.Add(this.udChargeMonitorTime);
            this.pnlChargeMonitor.Controls.Add(this.label11);
            this.pnlChargeMonitor.Controls.Add(this.label24);
            this.pnlChargeMonitor.Controls.Add(this.cboChargeMonitorGraph);
            this.pnlChargeMonitor.Controls.Add(this.chkChargeMonitorGraphTemp);
            this.pnlChargeMonitor.Controls.Add(this.label38);
            this.pnlChargeMonitor.Controls.Add(this.cbocmSampleRate);
            this.pnlChargeMonitor.Controls.Add(this.chkMonitorAllowCharge);
            this.pnlChargeMonitor.Controls.Add(this.lblMonitorCharger);
            this.pnlChargeMonitor.Controls.Add(this.cboChargeMonitorCharger);
            this.pnlChargeMonitor.Controls.Add(this.chkMonitorMaxChargeDurEnabled);
            this.pnlChargeMonitor.Controls.Add(this.updMonitorMaxChargeDur);
            this.pnlChargeMonitor.Controls.Add(this.cboMonitorMaxChargeDurUnit);
            this.pnlChargeMonitor.Controls.Add(this.chkMonitorCutoffCurrentEnabled);
            this.pnlChargeMonitor.Controls.Add(this.updMonitorCutoffCurrent);
            this.pnlChargeMonitor.Controls.Add(this.lblMonitorCutoffCurrent);
            this.pnlChargeMonitor.Controls.Add(this.chkMonitorStopChargeExceeding);
            this.pnlChargeMonitor.Controls.Add(this.updMonitorStopChargeExceeding);
            this.pnlChargeMonitor.Controls.Add(this.lblMonitorStopChargeExceedingUnit);
            this.pnlChargeMonitor.Location = new System.Drawing.Point(0, 0);
            this.pnlChargeMonitor.Name = "pnlChargeMonitor";
            this.pnlChargeMonitor.Size = new System.Drawing.Size(448, 300);
            // tpPowerProfile
            this.tpPowerProfile.Controls.Add(this.pnlPowerProfile);
            this.tpPowerProfile.Location = new System.Drawing.Point(4, 22);
            this.tpPowerProfile.Name = "tpPowerProfile";
            this.tpPowerProfile.Padding = new System.Windows.Forms.Padding(3);
            this.tpPowerProfile.Size = new System.Drawing.Size(452, 304);
            this.tpPowerProfile.Text = "Power Profile";
            // pnlPowerProfile
            this.pnlPowerProfile.Controls.Add(this.lblPowerProfileInitialCurrent);
            this.pnlPowerProfile.Controls.Add(this.updPowerProfileInitialCurrent);
            this.pnlPowerProfile.Controls.Add(this.lblPowerProfileInitialCurrentUnit);
            this.pnlPowerProfile.Controls.Add(this.label46);
            this.pnlPowerProfile.Controls.Add(this.nUDppCurrentIncrement);
            this.pnlPowerProfile.Controls.Add(this.label47);
            this.pnlPowerProfile.Controls.Add(this.label48);
            this.pnlPowerProfile.Controls.Add(this.nUDppCutoffCurrent);
            this.pnlPowerProfile.Controls.Add(this.label41);
            this.pnlPowerProfile.Controls.Add(this.label40);
            this.pnlPowerProfile.Controls.Add(this.cboppHoldTime);
            this.pnlPowerProfile.Controls.Add(this.panel1);
            this.pnlPowerProfile.Controls.Add(this.label43);
            this.pnlPowerProfile.Controls.Add(this.cboppGraphType);
            this.pnlPowerProfile.Controls.Add(this.chkShowVoltageNotes);
            this.pnlPowerProfile.Location = new System.Drawing.Point(0, 0);
            this.pnlPowerProfile.Name = "pnlPowerProfile";
            this.pnlPowerProfile.Size = new System.Drawing.Size(448, 300);
            // tpDutyCycle
            this.tpDutyCycle.Controls.Add(this.pnlDutyCycle);
            this.tpDutyCycle.Location = new System.Drawing.Point(4, 22);
            this.tpDutyCycle.Name = "tpDutyCycle";
            this.tpDutyCycle.Padding = new System.Windows.Forms.Padding(3);
            this.tpDutyCycle.Size = new System.Drawing.Size(452, 304);
            this.tpDutyCycle.Text = "Duty Cycle";
            // pnlDutyCycle
            this.pnlDutyCycle.Controls.Add(this.label50);
            this.pnlDutyCycle.Controls.Add(this.cboDutyCycleType);
            this.pnlDutyCycle.Controls.Add(this.lblDutyCycleInput);
            this.pnlDutyCycle.Controls.Add(this.udDutyCycleLoad);
            this.pnlDutyCycle.Controls.Add(this.lblDutyCycleUnit);
            this.pnlDutyCycle.Controls.Add(this.label14);
            this.pnlDutyCycle.Controls.Add(this.udDutyCyclePeriodOn);
            this.pnlDutyCycle.Controls.Add(this.label12);
            this.pnlDutyCycle.Controls.Add(this.label15);
            this.pnlDutyCycle.Controls.Add(this.udDutyCyclePeriodOff);
            this.pnlDutyCycle.Controls.Add(this.label25);
            this.pnlDutyCycle.Controls.Add(this.label16);
            this.pnlDutyCycle.Controls.Add(this.cboDutyCycleGraph);
            this.pnlDutyCycle.Controls.Add(this.chkDutyCycleMaxCycles);
            this.pnlDutyCycle.Controls.Add(this.updDutyCycleMaxCycles);
            this.pnlDutyCycle.Controls.Add(this.lblMaxCycles);
            this.pnlDutyCycle.Location = new System.Drawing.Point(0, 0);
            this.pnlDutyCycle.Name = "pnlDutyCycle";
            this.pnlDutyCycle.Size = new System.Drawing.Size(448, 300);
            // tpConstantPower
            this.tpConstantPower.Controls.Add(this.pnlConstantPower);
            this.tpConstantPower.Location = new System.Drawing.Point(4, 22);
            this.tpConstantPower.Name = "tpConstantPower";
            this.tpConstantPower.Padding = new System.Windows.Forms.Padding(3);
            this.tpConstantPower.Size = new System.Drawing.Size(452, 304);
            this.tpConstantPower.Text = "Constant Power";
            // pnlConstantPower
            this.pnlConstantPower.Controls.Add(this.label19);
            this.pnlConstantPower.Controls.Add(this.udConstantPowerWatts);
            this.pnlConstantPower.Controls.Add(this.label17);
            this.pnlConstantPower.Controls.Add(this.cboConstantPowerGraph);
            this.pnlConstantPower.Controls.Add(this.chkConstantPowerStopTestAfter);
            this.pnlConstantPower.Controls.Add(this.updConstantPowerStopTestAfter);
            this.pnlConstantPower.Controls.Add(this.cboConstantPowerStopTestAfter);
            this.pnlConstantPower.Location = new System.Drawing.Point(0, 0);
            this.pnlConstantPower.Name = "pnlConstantPower";
            this.pnlConstantPower.Size = new System.Drawing.Size(448, 300);
            // tpMultipleDischarge
            this.tpMultipleDischarge.Controls.Add(this.pnlMultipleDischarge);
            this.tpMultipleDischarge.Location = new System.Drawing.Point(4, 22);
            this.tpMultipleDischarge.Name = "tpMultipleDischarge";
            this.tpMultipleDischarge.Padding = new System.Windows.Forms.Padding(3);
            this.tpMultipleDischarge.Size = new System.Drawing.Size(452, 304);
            this.tpMultipleDischarge.Text = "Multiple Discharge";
            // pnlMultipleDischarge
            this.pnlMultipleDischarge.Controls.Add(this.label26);
            this.pnlMultipleDischarge.Controls.Add(this.udMDSP);
            this.pnlMultipleDischarge.Controls.Add(this.label67);
            this.pnlMultipleDischarge.Controls.Add(this.cboMDUnits);
            this.pnlMultipleDischarge.Controls.Add(this.label27);
            this.pnlMultipleDischarge.Controls.Add(this.cboMDGraphType);
            this.pnlMultipleDischarge.Controls.Add(this.chkMDLoop);
            this.pnlMultipleDischarge.Controls.Add(this.btnMDImport);
            this.pnlMultipleDischarge.Controls.Add(this.btnMDExport);
            this.pnlMultipleDischarge.Controls.Add(this.datagridMDST);
            this.pnlMultipleDischarge.Location = new System.Drawing.Point(0, 0);
            this.pnlMultipleDischarge.Name = "pnlMultipleDischarge";
            this.pnlMultipleDischarge.Size = new System.Drawing.Size(448, 300);
            // tpConstantResistance
            this.tpConstantResistance.Controls.Add(this.pnlConstantResistance);
            this.tpConstantResistance.Location = new System.Drawing.Point(4, 22);
            this.tpConstantResistance.Name = "tpConstantResistance";
            this.tpConstantResistance.Padding = new System.Windows.Forms.Padding(3);
            this.tpConstantResistance.Size = new System.Drawing.Size(452, 304);
            this.tpConstantResistance.Text = "Constant Resistance";
            // pnlConstantResistance
            this.pnlConstantResistance.Controls.Add(this.label18);
            this.pnlConstantResistance.Controls.Add(this.udConstantResistance);
            this.pnlConstantResistance.Controls.Add(this.label39);
            this.pnlConstantResistance.Controls.Add(this.label22);
            this.pnlConstantResistance.Controls.Add(this.cboConstantResistanceGraph);
            this.pnlConstantResistance.Controls.Add(this.chkConstantResistanceStopTestAfter);
            this.pnlConstantResistance.Controls.Add(this.updConstantResistanceStopTestAfter);
            this.pnlConstantResistance.Controls.Add(this.cboConstantResistanceStopTestAfter);
            this.pnlConstantResistance.Location = new System.Drawing.Point(0, 0);
            this.pnlConstantResistance.Name = "pnlConstantResistance";
            this.pnlConstantResistance.Size = new System.Drawing.Size(448, 300);
            // tpChargeDischarge
            this.tpChargeDischarge.Controls.Add(this.pnlChargeDischarge);
            this.tpChargeDischarge.Location = new System.Drawing.Point(4, 22);
            this.tpChargeDischarge.Name = "tpChargeDischarge";
            this.tpChargeDischarge.Padding = new System.Windows.Forms.Padding(3);
            this.tpChargeDischarge.Size = new System.Drawing.Size(452, 304);
            this.tpChargeDischarge.Text = "Charge / Discharge";
            // pnlChargeDischarge
            this.pnlChargeDischarge.Controls.Add(this.CDTabs);
            this.pnlChargeDischarge.Location = new System.Drawing.Point(0, 0);
            this.pnlChargeDischarge.Name = "pnlChargeDischarge";
            this.pnlChargeDischarge.Size = new System.Drawing.Size(448, 300);
            // tpQuickTest
            this.tpQuickTest.Controls.Add(this.pnlQuickTest);
            this.tpQuickTest.Location = new System.Drawing.Point(4, 22);
            this.tpQuickTest.Name = "tpQuickTest";
            this.tpQuickTest.Padding = new System.Windows.Forms.Padding(3);
            this.tpQuickTest.Size = new System.Drawing.Size(452, 304);
            this.tpQuickTest.Text = "Quick Test";
            // pnlQuickTest
            this.pnlQuickTest.Controls.Add(this.label59);
            this.pnlQuickTest.Controls.Add(this.udQuickTestAmps);
            this.pnlQuickTest.Controls.Add(this.btnSuggestQuickTestCurrent);
            this.pnlQuickTest.Controls.Add(this.label60);
            this.pnlQuickTest.Controls.Add(this.nUDqtTestLength);
            this.pnlQuickTest.Controls.Add(this.label61);
            this.pnlQuickTest.Controls.Add(this.nUDqtFailureThreshold);
            this.pnlQuickTest.Controls.Add(this.label62);
            this.pnlQuickTest.Controls.Add(this.nUDqtInitialResistance);
            this.pnlQuickTest.Controls.Add(this.qtbtnLoad);
            this.pnlQuickTest.Controls.Add(this.label63);
            this.pnlQuickTest.Controls.Add(this.cboqtGraphType);
            this.pnlQuickTest.Location = new System.Drawing.Point(0, 0);
            this.pnlQuickTest.Name = "pnlQuickTest";
            this.pnlQuickTest.Size = new System.Drawing.Size(448, 300);
            // tpDynamic
            this.tpDynamic.Controls.Add(this.pnlDynamic);
            this.tpDynamic.Location = new System.Drawing.Point(4, 22);
            this.tpDynamic.Name = "tpDynamic";
            this.tpDynamic.Padding = new System.Windows.Forms.Padding(3);
            this.tpDynamic.Size = new System.Drawing.Size(452, 304);
            this.tpDynamic.Text = "Dynamic";
            // pnlDynamic
            this.pnlDynamic.Controls.Add(this.lblDynLoadType);
            this.pnlDynamic.Controls.Add(this.cboDynLoadType);
            this.pnlDynamic.Controls.Add(this.nUDDynUnits);
            this.pnlDynamic.Controls.Add(this.lblDynUnit);
            this.pnlDynamic.Controls.Add(this.lblDynGraphType);
            this.pnlDynamic.Controls.Add(this.cboDynGraphType);
            this.pnlDynamic.Controls.Add(this.cbDynGraphTemp);
            this.pnlDynamic.Location = new System.Drawing.Point(0, 0);
            this.pnlDynamic.Name = "pnlDynamic";
            this.pnlDynamic.Size = new System.Drawing.Size(448, 300);
            // tpWarning
            this.tpWarning.Controls.Add(this.pnlWarning);
            this.tpWarning.Location = new System.Drawing.Point(4, 22);
            this.tpWarning.Name = "tpWarning";
            this.tpWarning.Padding = new System.Windows.Forms.Padding(3);
            this.tpWarning.Size = new System.Drawing.Size(452, 304);
            this.tpWarning.Text = "Warning";
            // pnlWarning
            this.pnlWarning.Controls.Add(this.WarningMessage);
            this.pnlWarning.Controls.Add(this.LinkPicture);
            this.pnlWarning.Controls.Add(this.WarningLink);
            this.pnlWarning.Controls.Add(this.Link2Picture);
            this.pnlWarning.Controls.Add(this.WarningLink2);
            this.pnlWarning.Location = new System.Drawing.Point(0, 0);
            this.pnlWarning.Name = "pnlWarning";
            this.pnlWarning.Size = new System.Drawing.Size(448, 300);
            // tpInternalResistance
            this.tpInternalResistance.Controls.Add(this.pnlInternalResistance);
            this.tpInternalResistance.Location = new System.Drawing.Point(4, 22);
            this.tpInternalResistance.Name = "tpInternalResistance";
            this.tpInternalResistance.Padding = new System.Windows.Forms.Padding(3);
            this.tpInternalResistance.Size = new System.Drawing.Size(452, 304);
            this.tpInternalResistance.Text = "Internal Resistance";
            // pnlInternalResistance
            this.pnlInternalResistance.Controls.Add(this.firstTierAmpLabel);
            this.pnlInternalResistance.Controls.Add(this.udInternalResistanceCurrent);
            this.pnlInternalResistance.Controls.Add(this.label33);
            this.pnlInternalResistance.Controls.Add(this.firstTierTimeLabel);
            this.pnlInternalResistance.Controls.Add(this.udInternalResistanceDuration);
            this.pnlInternalResistance.Controls.Add(this.label69);
            this.pnlInternalResistance.Controls.Add(this.btnSuggestIR);
            this.pnlInternalResistance.Controls.Add(this.twoTierchkbx);
            this.pnlInternalResistance.Controls.Add(this.sndTierCurrentDrawLabel);
            this.pnlInternalResistance.Controls.Add(this.sndTierAmpDraw);
            this.pnlInternalResistance.Controls.Add(this.sndTierAmpsLabel);
            this.pnlInternalResistance.Controls.Add(this.sndTierDurationLabel);
            this.pnlInternalResistance.Controls.Add(this.sndTierDuration);
            this.pnlInternalResistance.Controls.Add(this.sndTierSecondsLabel);
            this.pnlInternalResistance.Location = new System.Drawing.Point(0, 0);
            this.pnlInternalResistance.Name = "pnlInternalResistance";
            this.pnlInternalResistance.Size = new System.Drawing.Size(448, 300);
            // tabControl2
            this.tabControl2.Controls.Add(this.tabPage2);
            this.tabControl2.Controls.Add(this.tabPage3);
            this.tabControl2.Location = new System.Drawing.Point(172, 460);
            this.tabControl2.Name = "tabControl2";
            this.tabControl2.SelectedIndex = 0;
            this.tabControl2.Size = new System.Drawing.Size(440, 126);
            this.tabControl2.Visible = false;
            // tabPage2
            this.tabPage2.Controls.Add(this.pnlMissionUsingTime);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Size = new System.Drawing.Size(432, 100);
            this.tabPage2.Text = "Minimum Time";
            // tabPage3
            this.tabPage3.Controls.Add(this.pnlMissionUsingCapacity);
            this.tabPage3.Location = new System.Drawing.Point(4, 22);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Size = new System.Drawing.Size(432, 100);
            this.tabPage3.Text = "Capacity";
            // pnlMissionUsingTime
            this.pnlMissionUsingTime.Controls.Add(this.label57);
            this.pnlMissionUsingTime.Controls.Add(this.udMissionProfileMinTime);
            this.pnlMissionUsingTime.Controls.Add(this.lblMissionProfileMinDur);
            this.pnlMissionUsingTime.Controls.Add(this.chkMissionStopAfterTime);
            this.pnlMissionUsingTime.Location = new System.Drawing.Point(0, 0);
            this.pnlMissionUsingTime.Name = "pnlMissionUsingTime";
            this.pnlMissionUsingTime.Size = new System.Drawing.Size(430, 96);
            // pnlMissionUsingCapacity
            this.pnlMissionUsingCapacity.Controls.Add(this.lblDischargeCapacityType);
            this.pnlMissionUsingCapacity.Controls.Add(this.cboMissionThresholdType);
            this.pnlMissionUsingCapacity.Controls.Add(this.lblDischargePassThreshold);
            this.pnlMissionUsingCapacity.Controls.Add(this.udMissionThreshold);
            this.pnlMissionUsingCapacity.Controls.Add(this.btnSuggestThreshold);
            this.pnlMissionUsingCapacity.Controls.Add(this.chkStopMissionAfterCapacity);
            this.pnlMissionUsingCapacity.Location = new System.Drawing.Point(0, 0);
            this.pnlMissionUsingCapacity.Name = "pnlMissionUsingCapacity";
            this.pnlMissionUsingCapacity.Size = new System.Drawing.Size(430, 96);
            // label13
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(6, 11);
            this.label13.Name = "label13";
            this.label13.Text = "Draws the average current of the mission until the pass/fail criteria are met.";
            // label45
            this.label45.AutoSize = true;
            this.label45.Location = new System.Drawing.Point(6, 39);
            this.label45.Name = "label45";
            this.label45.Text = "Average Current:";
            // udMissionProfileAvgCurrent
            this.udMissionProfileAvgCurrent.DecimalPlaces = 2;
            this.udMissionProfileAvgCurrent.Increment = new decimal(new int[] { 1, 0, 0, 131072 });
            this.udMissionProfileAvgCurrent.Location = new System.Drawing.Point(150, 36);
            this.udMissionProfileAvgCurrent.Maximum = new decimal(new int[] { 9999, 0, 0, 0 });
            this.udMissionProfileAvgCurrent.Name = "udMissionProfileAvgCurrent";
            this.udMissionProfileAvgCurrent.Size = new System.Drawing.Size(80, 20);
            this.udMissionProfileAvgCurrent.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.udMissionProfileAvgCurrent.ValueChanged += new System.EventHandler(this.udMissionProfileAvgCurrent_ValueChanged);
            // label58
            this.label58.AutoSize = true;
            this.label58.Location = new System.Drawing.Point(236, 39);
            this.label58.Name = "label58";
            this.label58.Text = "Amps";
            // button1
            this.button1.Location = new System.Drawing.Point(300, 35);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.Text = "Suggest";
            this.button1.Click += new System.EventHandler(this.btnSuggestMissionCurrent_Click);
            // lblMissionProfileGraph
            this.lblMissionProfileGraph.AutoSize = true;
            this.lblMissionProfileGraph.Location = new System.Drawing.Point(6, 67);
            this.lblMissionProfileGraph.Name = "lblMissionProfileGraph";
            this.lblMissionProfileGraph.Text = "Graph X-Axis:";
            // cboMissionProfileGraph
            this.cboMissionProfileGraph.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboMissionProfileGraph.Location = new System.Drawing.Point(150, 64);
            this.cboMissionProfileGraph.Name = "cboMissionProfileGraph";
            this.cboMissionProfileGraph.Size = new System.Drawing.Size(100, 21);
            this.cboMissionProfileGraph.SelectedIndexChanged += new System.EventHandler(this.cboMissionProfileGraph_SelectedIndexChanged);
            // panel2
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel2.Location = new System.Drawing.Point(6, 96);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(436, 2);
            // lblMissionStopType
            this.lblMissionStopType.AutoSize = true;
            this.lblMissionStopType.Location = new System.Drawing.Point(6, 107);
            this.lblMissionStopType.Name = "lblMissionStopType";
            this.lblMissionStopType.Text = "Pass/Fail Criteria:";
            // radMissionUsingTime
            this.radMissionUsingTime.AutoSize = true;
            this.radMissionUsingTime.Checked = true;
            this.radMissionUsingTime.Location = new System.Drawing.Point(150, 105);
            this.radMissionUsingTime.Name = "radMissionUsingTime";
            this.radMissionUsingTime.TabStop = true;
            this.radMissionUsingTime.Text = "Minimum Time";
            this.radMissionUsingTime.CheckedChanged += new System.EventHandler(this.OnMissionProfilePassFailChanged);
            // radMissionUsingCapacity
            this.radMissionUsingCapacity.AutoSize = true;
            this.radMissionUsingCapacity.Location = new System.Drawing.Point(266, 105);
            this.radMissionUsingCapacity.Name = "radMissionUsingCapacity";
            this.radMissionUsingCapacity.Text = "Capacity";
            this.radMissionUsingCapacity.CheckedChanged += new System.EventHandler(this.OnMissionProfilePassFailChanged);
            // pnlMissionPassFailType
            this.pnlMissionPassFailType.Location = new System.Drawing.Point(6, 130);
            this.pnlMissionPassFailType.Name = "pnlMissionPassFailType";
            this.pnlMissionPassFailType.Size = new System.Drawing.Size(436, 100);
            // label37
            this.label37.AutoSize = true;
            this.label37.Location = new System.Drawing.Point(6, 238);
            this.label37.Name = "label37";
            this.label37.Text = "Minimum Time: the battery passes if it lasts at least the minimum duration.";
            // label52
            this.label52.AutoSize = true;
            this.label52.Location = new System.Drawing.Point(6, 256);
            this.label52.Name = "label52";
            this.label52.Text = "Capacity: the battery passes if it delivers the threshold capacity.";
            // label42
            this.label42.AutoSize = true;
            this.label42.Location = new System.Drawing.Point(6, 274);
            this.label42.Name = "label42";
            this.label42.Text = "Either way the test also stops at the cutoff.";
            // label57
            this.label57.AutoSize = true;
            this.label57.Location = new System.Drawing.Point(6, 11);
            this.label57.Name = "label57";
            this.label57.Text = "Minimum Duration:";
            // udMissionProfileMinTime
            this.udMissionProfileMinTime.Location = new System.Drawing.Point(150, 8);
            this.udMissionProfileMinTime.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            this.udMissionProfileMinTime.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.udMissionProfileMinTime.Name = "udMissionProfileMinTime";
            this.udMissionProfileMinTime.Size = new System.Drawing.Size(80, 20);
            this.udMissionProfileMinTime.Value = new decimal(new int[] { 5, 0, 0, 0 });
            // lblMissionProfileMinDur
            this.lblMissionProfileMinDur.AutoSize = true;
            this.lblMissionProfileMinDur.Location = new System.Drawing.Point(236, 11);
            this.lblMissionProfileMinDur.Name = "lblMissionProfileMinDur";
            this.lblMissionProfileMinDur.Text = "Minutes";
            // chkMissionStopAfterTime
            this.chkMissionStopAfterTime.AutoSize = true;
            this.chkMissionStopAfterTime.Location = new System.Drawing.Point(9, 38);
            this.chkMissionStopAfterTime.Name = "chkMissionStopAfterTime";
            this.chkMissionStopAfterTime.Text = "Stop test after minimum duration";
            // lblDischargeCapacityType
            this.lblDischargeCapacityType.AutoSize = true;
            this.lblDischargeCapacityType.Location = new System.Drawing.Point(6, 11);
            this.lblDischargeCapacityType.Name = "lblDischargeCapacityType";
            this.lblDischargeCapacityType.Text = "Threshold Type:";
            // cboMissionThresholdType
            this.cboMissionThresholdType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboMissionThresholdType.Location = new System.Drawing.Point(150, 8);
            this.cboMissionThresholdType.Name = "cboMissionThresholdType";
            this.cboMissionThresholdType.Size = new System.Drawing.Size(110, 21);
            this.cboMissionThresholdType.SelectedIndexChanged += new System.EventHandler(this.cboMissionThresholdType_SelectedIndexChanged);
            // lblDischargePassThreshold
            this.lblDischargePassThreshold.AutoSize = true;
            this.lblDischargePassThreshold.Location = new System.Drawing.Point(6, 39);
            this.lblDischargePassThreshold.Name = "lblDischargePassThreshold";
            this.lblDischargePassThreshold.Text = "Pass Threshold:";
            // udMissionThreshold
            this.udMissionThreshold.DecimalPlaces = 1;
            this.udMissionThreshold.Location = new System.Drawing.Point(150, 36);
            this.udMissionThreshold.Minimum = new decimal(new int[] { 50, 0, 0, 0 });
            this.udMissionThreshold.Name = "udMissionThreshold";
            this.udMissionThreshold.Size = new System.Drawing.Size(80, 20);
            this.udMissionThreshold.Value = new decimal(new int[] { 80, 0, 0, 0 });
            this.udMissionThreshold.ValueChanged += new System.EventHandler(this.udMissionThreshold_ValueChanged);
            // btnSuggestThreshold
            this.btnSuggestThreshold.Location = new System.Drawing.Point(266, 35);
            this.btnSuggestThreshold.Name = "btnSuggestThreshold";
            this.btnSuggestThreshold.Size = new System.Drawing.Size(75, 23);
            this.btnSuggestThreshold.Text = "Suggest";
            this.btnSuggestThreshold.Click += new System.EventHandler(this.btnSuggestThreshold_Click);
            // chkStopMissionAfterCapacity
            this.chkStopMissionAfterCapacity.AutoSize = true;
            this.chkStopMissionAfterCapacity.Location = new System.Drawing.Point(9, 66);
            this.chkStopMissionAfterCapacity.Name = "chkStopMissionAfterCapacity";
            this.chkStopMissionAfterCapacity.Text = "Stop test when threshold is reached";
            // label6
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(6, 11);
            this.label6.Name = "label6";
            this.label6.Text = "Test Current (Amps):";
            // udDischargeTestAmps
            this.udDischargeTestAmps.DecimalPlaces = 2;
            this.udDischargeTestAmps.Increment = new decimal(new int[] { 1, 0, 0, 131072 });
            this.udDischargeTestAmps.Location = new System.Drawing.Point(150, 8);
            this.udDischargeTestAmps.Maximum = new decimal(new int[] { 9999, 0, 0, 0 });
            this.udDischargeTestAmps.Name = "udDischargeTestAmps";
            this.udDischargeTestAmps.Size = new System.Drawing.Size(80, 20);
            this.udDischargeTestAmps.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.udDischargeTestAmps.ValueChanged += new System.EventHandler(this.udDischargeTestAmps_ValueChanged);
            // btnSuggestCurrent
            this.btnSuggestCurrent.Location = new System.Drawing.Point(236, 7);
            this.btnSuggestCurrent.Name = "btnSuggestCurrent";
            this.btnSuggestCurrent.Size = new System.Drawing.Size(75, 23);
            this.btnSuggestCurrent.Text = "Suggest";
            this.btnSuggestCurrent.Click += new System.EventHandler(this.btnSuggestCurrent_Click);
            // label23
            this.label23.AutoSize = true;
            this.label23.Location = new System.Drawing.Point(6, 39);
            this.label23.Name = "label23";
            this.label23.Text = "Graph X-Axis:";
            // cboDischargeGraph
            this.cboDischargeGraph.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboDischargeGraph.Location = new System.Drawing.Point(150, 36);
            this.cboDischargeGraph.Name = "cboDischargeGraph";
            this.cboDischargeGraph.Size = new System.Drawing.Size(100, 21);
            this.cboDischargeGraph.SelectedIndexChanged += new System.EventHandler(this.cboDischargeGraph_SelectedIndexChanged);
            // chkDischargeGraphTemp
            this.chkDischargeGraphTemp.AutoSize = true;
            this.chkDischargeGraphTemp.Location = new System.Drawing.Point(9, 66);
            this.chkDischargeGraphTemp.Name = "chkDischargeGraphTemp";
            this.chkDischargeGraphTemp.Text = "Graph Temperature";
            this.chkDischargeGraphTemp.CheckedChanged += new System.EventHandler(this.chkDischargeGraphTemp_CheckedChanged);
            // chkDischargeRecovery
            this.chkDischargeRecovery.AutoSize = true;
            this.chkDischargeRecovery.Location = new System.Drawing.Point(9, 94);
            this.chkDischargeRecovery.Name = "chkDischargeRecovery";
            this.chkDischargeRecovery.Text = "Record Recovery";
            // udDischargeRecovery
            this.udDischargeRecovery.Location = new System.Drawing.Point(150, 92);
            this.udDischargeRecovery.Maximum = new decimal(new int[] { 3600, 0, 0, 0 });
            this.udDischargeRecovery.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.udDischargeRecovery.Name = "udDischargeRecovery";
            this.udDischargeRecovery.Size = new System.Drawing.Size(80, 20);
            this.udDischargeRecovery.Value = new decimal(new int[] { 60, 0, 0, 0 });
            // lblDischargeRecoverySec
            this.lblDischargeRecoverySec.AutoSize = true;
            this.lblDischargeRecoverySec.Location = new System.Drawing.Point(236, 95);
            this.lblDischargeRecoverySec.Name = "lblDischargeRecoverySec";
            this.lblDischargeRecoverySec.Text = "Seconds";
            // label9
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(6, 123);
            this.label9.Name = "label9";
            this.label9.Text = "Monitor After Cutoff:";
            this.label9.Click += new System.EventHandler(this.label9_Click);
            // udTimeToMonitor
            this.udTimeToMonitor.Location = new System.Drawing.Point(150, 120);
            this.udTimeToMonitor.Maximum = new decimal(new int[] { 86400, 0, 0, 0 });
            this.udTimeToMonitor.Name = "udTimeToMonitor";
            this.udTimeToMonitor.Size = new System.Drawing.Size(80, 20);
            // label53
            this.label53.AutoSize = true;
            this.label53.Location = new System.Drawing.Point(236, 123);
            this.label53.Name = "label53";
            this.label53.Text = "Seconds";
            this.label53.Click += new System.EventHandler(this.label53_Click);
            // label31
            this.label31.AutoSize = true;
            this.label31.Location = new System.Drawing.Point(6, 11);
            this.label31.Name = "label31";
            this.label31.Text = "Test Current (Amps):";
            // nUDTDTestAmps
            this.nUDTDTestAmps.DecimalPlaces = 2;
            this.nUDTDTestAmps.Increment = new decimal(new int[] { 1, 0, 0, 131072 });
            this.nUDTDTestAmps.Location = new System.Drawing.Point(150, 8);
            this.nUDTDTestAmps.Maximum = new decimal(new int[] { 9999, 0, 0, 0 });
            this.nUDTDTestAmps.Minimum = new decimal(new int[] { 1, 0, 0, 131072 });
            this.nUDTDTestAmps.Name = "nUDTDTestAmps";
            this.nUDTDTestAmps.Size = new System.Drawing.Size(80, 20);
            this.nUDTDTestAmps.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.nUDTDTestAmps.ValueChanged += new System.EventHandler(this.nUDTDTestAmps_ValueChanged);
            // btnTDSuggestCurrent
            this.btnTDSuggestCurrent.Location = new System.Drawing.Point(236, 7);
            this.btnTDSuggestCurrent.Name = "btnTDSuggestCurrent";
            this.btnTDSuggestCurrent.Size = new System.Drawing.Size(75, 23);
            this.btnTDSuggestCurrent.Text = "Suggest";
            this.btnTDSuggestCurrent.Click += new System.EventHandler(this.btnSuggestTimedDischargeCurrent_Click);
            // lblTDEnd
            this.lblTDEnd.AutoSize = true;
            this.lblTDEnd.Location = new System.Drawing.Point(6, 39);
            this.lblTDEnd.Name = "lblTDEnd";
            this.lblTDEnd.Text = "Duration:";
            // nUDTDDuration
            this.nUDTDDuration.DecimalPlaces = 2;
            this.nUDTDDuration.Location = new System.Drawing.Point(150, 36);
            this.nUDTDDuration.Maximum = new decimal(new int[] { 99999999, 0, 0, 65536 });
            this.nUDTDDuration.Minimum = new decimal(new int[] { 1, 0, 0, 196608 });
            this.nUDTDDuration.Name = "nUDTDDuration";
            this.nUDTDDuration.Size = new System.Drawing.Size(80, 20);
            this.nUDTDDuration.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.nUDTDDuration.ValueChanged += new System.EventHandler(this.nUDTDDuration_ValueChanged);
            // cboTDDischargeUnits
            this.cboTDDischargeUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboTDDischargeUnits.Location = new System.Drawing.Point(236, 36);
            this.cboTDDischargeUnits.Name = "cboTDDischargeUnits";
            this.cboTDDischargeUnits.Size = new System.Drawing.Size(100, 21);
            this.cboTDDischargeUnits.SelectedIndexChanged += new System.EventHandler(this.cboTDDischargeUnits_SelectedIndexChanged);
            // lblTDStart
            this.lblTDStart.AutoSize = true;
            this.lblTDStart.Location = new System.Drawing.Point(6, 67);
            this.lblTDStart.Name = "lblTDStart";
            this.lblTDStart.Text = "Starting Percentage:";
            // nUDTDStartingCapacity
            this.nUDTDStartingCapacity.DecimalPlaces = 1;
            this.nUDTDStartingCapacity.Location = new System.Drawing.Point(150, 64);
            this.nUDTDStartingCapacity.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.nUDTDStartingCapacity.Name = "nUDTDStartingCapacity";
            this.nUDTDStartingCapacity.Size = new System.Drawing.Size(80, 20);
            this.nUDTDStartingCapacity.Value = new decimal(new int[] { 100, 0, 0, 0 });
            this.nUDTDStartingCapacity.ValueChanged += new System.EventHandler(this.nUDTDStartingCapacity_ValueChanged);
            // lblTDStartUnitId
            this.lblTDStartUnitId.AutoSize = true;
            this.lblTDStartUnitId.Location = new System.Drawing.Point(236, 67);
            this.lblTDStartUnitId.Name = "lblTDStartUnitId";
            this.lblTDStartUnitId.Text = "%";
            // lblTDCTBD
            this.lblTDCTBD.AutoSize = true;
            this.lblTDCTBD.Location = new System.Drawing.Point(6, 95);
            this.lblTDCTBD.Name = "lblTDCTBD";
            this.lblTDCTBD.Text = "Capacity to Discharge:";
            // tbTDDischargeCapacity
            this.tbTDDischargeCapacity.Location = new System.Drawing.Point(150, 92);
            this.tbTDDischargeCapacity.Name = "tbTDDischargeCapacity";
            this.tbTDDischargeCapacity.ReadOnly = true;
            this.tbTDDischargeCapacity.Size = new System.Drawing.Size(80, 20);
            this.tbTDDischargeCapacity.Text = "0.00";
            // lblTDAH
            this.lblTDAH.AutoSize = true;
            this.lblTDAH.Location = new System.Drawing.Point(236, 95);
            this.lblTDAH.Name = "lblTDAH";
            this.lblTDAH.Text = "AmpHrs";
            // label29
            this.label29.AutoSize = true;
            this.label29.Location = new System.Drawing.Point(6, 123);
            this.label29.Name = "label29";
            this.label29.Text = "Graph X-Axis:";
            // cboTDGraphType
            this.cboTDGraphType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboTDGraphType.Location = new System.Drawing.Point(150, 120);
            this.cboTDGraphType.Name = "cboTDGraphType";
            this.cboTDGraphType.Size = new System.Drawing.Size(100, 21);
            // label10
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(6, 11);
            this.label10.Name = "label10";
            this.label10.Text = "Monitor Time:";
            // udChargeMonitorTime
            this.udChargeMonitorTime.DecimalPlaces = 2;
            this.udChargeMonitorTime.Increment = new decimal(new int[] { 25, 0, 0, 131072 });
            this.udChargeMonitorTime.Location = new System.Drawing.Point(150, 8);
            this.udChargeMonitorTime.Maximum = new decimal(new int[] { 168, 0, 0, 0 });
            this.udChargeMonitorTime.Minimum = new decimal(new int[] { 25, 0, 0, 131072 });
            this.udChargeMonitorTime.Name = "udChargeMonitorTime";
            this.udChargeMonitorTime.Size = new System.Drawing.Size(80, 20);
            this.udChargeMonitorTime.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // label11
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(236, 11);
            this.label11.Name = "label11";
            this.label11.Text = "Hours";
            // label24
            this.label24.AutoSize = true;
            this.label24.Location = new System.Drawing.Point(6, 39);
            this.label24.Name = "label24";
            this.label24.Text = "Graph X-Axis:";
            // cboChargeMonitorGraph
            this.cboChargeMonitorGraph.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboChargeMonitorGraph.Location = new System.Drawing.Point(150, 36);
            this.cboChargeMonitorGraph.Name = "cboChargeMonitorGraph";
            this.cboChargeMonitorGraph.Size = new System.Drawing.Size(100, 21);
            this.cboChargeMonitorGraph.SelectedIndexChanged += new System.EventHandler(this.cboChargeMonitorGraph_SelectedIndexChanged);
            // chkChargeMonitorGraphTemp
            this.chkChargeMonitorGraphTemp.AutoSize = true;
            this.chkChargeMonitorGraphTemp.Location = new System.Drawing.Point(260, 38);
            this.chkChargeMonitorGraphTemp.Name = "chkChargeMonitorGraphTemp";
            this.chkChargeMonitorGraphTemp.Text = "Graph Temperature";
            // label38
            this.label38.AutoSize = true;
            this.label38.Location = new System.Drawing.Point(6, 67);
            this.label38.Name = "label38";
            this.label38.Text = "Sample Rate:";
            // cbocmSampleRate
            this.cbocmSampleRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbocmSampleRate.Location = new System.Drawing.Point(150, 64);
            this.cbocmSampleRate.Name = "cbocmSampleRate";
            this.cbocmSampleRate.Size = new System.Drawing.Size(100, 21);
            this.cbocmSampleRate.SelectedIndexChanged += new System.EventHandler(this.cboSampleRateClone_SelectedIndexChanged);
            // chkMonitorAllowCharge
            this.chkMonitorAllowCharge.AutoSize = true;
            this.chkMonitorAllowCharge.Location = new System.Drawing.Point(9, 94);
            this.chkMonitorAllowCharge.Name = "chkMonitorAllowCharge";
            this.chkMonitorAllowCharge.Text = "Allow Charge";
            this.chkMonitorAllowCharge.CheckedChanged += new System.EventHandler(this.chkMonitorAllowCharge_CheckedChanged);
            // lblMonitorCharger
            this.lblMonitorCharger.AutoSize = true;
            this.lblMonitorCharger.Location = new System.Drawing.Point(6, 123);
            this.lblMonitorCharger.Name = "lblMonitorCharger";
            this.lblMonitorCharger.Text = "Charger:";
            // cboChargeMonitorCharger
            this.cboChargeMonitorCharger.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboChargeMonitorCharger.Location = new System.Drawing.Point(150, 120);
            this.cboChargeMonitorCharger.Name = "cboChargeMonitorCharger";
            this.cboChargeMonitorCharger.Size = new System.Drawing.Size(180, 21);
            // chkMonitorMaxChargeDurEnabled
            this.chkMonitorMaxChargeDurEnabled.AutoSize = true;
            this.chkMonitorMaxChargeDurEnabled.Location = new System.Drawing.Point(9, 150);
            this.chkMonitorMaxChargeDurEnabled.Name = "chkMonitorMaxChargeDurEnabled";
            this.chkMonitorMaxChargeDurEnabled.Text = "Max Charge Duration:";
            this.chkMonitorMaxChargeDurEnabled.CheckedChanged += new System.EventHandler(this.chkMonitorMaxChargeDurEnabled_CheckedChanged);
            // updMonitorMaxChargeDur
            this.updMonitorMaxChargeDur.DecimalPlaces = 3;
            this.updMonitorMaxChargeDur.Location = new System.Drawing.Point(150, 148);
            this.updMonitorMaxChargeDur.Maximum = new decimal(new int[] { 99999, 0, 0, 0 });
            this.updMonitorMaxChargeDur.Name = "updMonitorMaxChargeDur";
            this.updMonitorMaxChargeDur.Size = new System.Drawing.Size(80, 20);
            this.updMonitorMaxChargeDur.ValueChanged += new System.EventHandler(this.updMonitorMaxChargeDur_ValueChanged);
            // cboMonitorMaxChargeDurUnit
            this.cboMonitorMaxChargeDurUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboMonitorMaxChargeDurUnit.Items.AddRange(new object[] {
            "AmpHrs",
            "Minutes"});
            this.cboMonitorMaxChargeDurUnit.Location = new System.Drawing.Point(236, 148);
            this.cboMonitorMaxChargeDurUnit.Name = "cboMonitorMaxChargeDurUnit";
            this.cboMonitorMaxChargeDurUnit.Size = new System.Drawing.Size(80, 21);
            this.cboMonitorMaxChargeDurUnit.SelectedIndexChanged += new System.EventHandler(this.cboMonitorChargeCheckUnit_SelectIndexChanged);
            // chkMonitorCutoffCurrentEnabled
            this.chkMonitorCutoffCurrentEnabled.AutoSize = true;
            this.chkMonitorCutoffCurrentEnabled.Location = new System.Drawing.Point(9, 178);
            this.chkMonitorCutoffCurrentEnabled.Name = "chkMonitorCutoffCurrentEnabled";
            this.chkMonitorCutoffCurrentEnabled.Text = "Stop Charge Below:";
            this.chkMonitorCutoffCurrentEnabled.CheckedChanged += new System.EventHandler(this.chkMonitorCutoffCurrentEnabled_CheckedChanged);
            // updMonitorCutoffCurrent
            this.updMonitorCutoffCurrent.DecimalPlaces = 3;
            this.updMonitorCutoffCurrent.Increment = new decimal(new int[] { 1, 0, 0, 131072 });
            this.updMonitorCutoffCurrent.Location = new System.Drawing.Point(150, 176);
            this.updMonitorCutoffCurrent.Maximum = new decimal(new int[] { 9999, 0, 0, 0 });
            this.updMonitorCutoffCurrent.Name = "updMonitorCutoffCurrent";
            this.updMonitorCutoffCurrent.Size = new System.Drawing.Size(80, 20);
            // lblMonitorCutoffCurrent
            this.lblMonitorCutoffCurrent.AutoSize = true;
            this.lblMonitorCutoffCurrent.Location = new System.Drawing.Point(236, 179);
            this.lblMonitorCutoffCurrent.Name = "lblMonitorCutoffCurrent";
            this.lblMonitorCutoffCurrent.Text = "Amps";
            // chkMonitorStopChargeExceeding
            this.chkMonitorStopChargeExceeding.AutoSize = true;
            this.chkMonitorStopChargeExceeding.Location = new System.Drawing.Point(9, 206);
            this.chkMonitorStopChargeExceeding.Name = "chkMonitorStopChargeExceeding";
            this.chkMonitorStopChargeExceeding.Text = "Stop Charge Above:";
            this.chkMonitorStopChargeExceeding.CheckedChanged += new System.EventHandler(this.chkMonitorStopChargeExceedingEnabled_CheckedChanged);
            // updMonitorStopChargeExceeding
            this.updMonitorStopChargeExceeding.DecimalPlaces = 2;
            this.updMonitorStopChargeExceeding.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            this.updMonitorStopChargeExceeding.Location = new System.Drawing.Point(150, 204);
            this.updMonitorStopChargeExceeding.Maximum = new decimal(new int[] { 999, 0, 0, 0 });
            this.updMonitorStopChargeExceeding.Name = "updMonitorStopChargeExceeding";
            this.updMonitorStopChargeExceeding.Size = new System.Drawing.Size(80, 20);
            // lblMonitorStopChargeExceedingUnit
            this.lblMonitorStopChargeExceedingUnit.AutoSize = true;
            this.lblMonitorStopChargeExceedingUnit.Location = new System.Drawing.Point(236, 207);
            this.lblMonitorStopChargeExceedingUnit.Name = "lblMonitorStopChargeExceedingUnit";
            this.lblMonitorStopChargeExceedingUnit.Text = "Volts";
            // lblPowerProfileInitialCurrent
            this.lblPowerProfileInitialCurrent.AutoSize = true;
            this.lblPowerProfileInitialCurrent.Location = new System.Drawing.Point(6, 11);
            this.lblPowerProfileInitialCurrent.Name = "lblPowerProfileInitialCurrent";
            this.lblPowerProfileInitialCurrent.Text = "Initial Current:";
            // updPowerProfileInitialCurrent
            this.updPowerProfileInitialCurrent.DecimalPlaces = 2;
            this.updPowerProfileInitialCurrent.Increment = new decimal(new int[] { 1, 0, 0, 131072 });
            this.updPowerProfileInitialCurrent.Location = new System.Drawing.Point(150, 8);
            this.updPowerProfileInitialCurrent.Maximum = new decimal(new int[] { 9999, 0, 0, 0 });
            this.updPowerProfileInitialCurrent.Name = "updPowerProfileInitialCurrent";
            this.updPowerProfileInitialCurrent.Size = new System.Drawing.Size(80, 20);
            this.updPowerProfileInitialCurrent.ValueChanged += new System.EventHandler(this.updPowerProfileInitialCurrent_ValueChanged);
            // lblPowerProfileInitialCurrentUnit
            this.lblPowerProfileInitialCurrentUnit.AutoSize = true;
            this.lblPowerProfileInitialCurrentUnit.Location = new System.Drawing.Point(236, 11);
            this.lblPowerProfileInitialCurrentUnit.Name = "lblPowerProfileInitialCurrentUnit";
            this.lblPowerProfileInitialCurrentUnit.Text = "Amps";
            // label46
            this.label46.AutoSize = true;
            this.label46.Location = new System.Drawing.Point(6, 39);
            this.label46.Name = "label46";
            this.label46.Text = "Current Increment:";
            // nUDppCurrentIncrement
            this.nUDppCurrentIncrement.DecimalPlaces = 2;
            this.nUDppCurrentIncrement.Increment = new decimal(new int[] { 1, 0, 0, 131072 });
            this.nUDppCurrentIncrement.Location = new System.Drawing.Point(150, 36);
            this.nUDppCurrentIncrement.Maximum = new decimal(new int[] { 9999, 0, 0, 0 });
            this.nUDppCurrentIncrement.Name = "nUDppCurrentIncrement";
            this.nUDppCurrentIncrement.Size = new System.Drawing.Size(80, 20);
            this.nUDppCurrentIncrement.Value = new decimal(new int[] { 1, 0, 0, 65536 });
            this.nUDppCurrentIncrement.ValueChanged += new System.EventHandler(this.nUDppCurrentIncrement_ValueChanged);
            // label47
            this.label47.AutoSize = true;
            this.label47.Location = new System.Drawing.Point(236, 39);
            this.label47.Name = "label47";
            this.label47.Text = "Amps";
            // label48
            this.label48.AutoSize = true;
            this.label48.Location = new System.Drawing.Point(6, 67);
            this.label48.Name = "label48";
            this.label48.Text = "Cutoff Current:";
            // nUDppCutoffCurrent
            this.nUDppCutoffCurrent.DecimalPlaces = 2;
            this.nUDppCutoffCurrent.Increment = new decimal(new int[] { 1, 0, 0, 131072 });
            this.nUDppCutoffCurrent.Location = new System.Drawing.Point(150, 64);
            this.nUDppCutoffCurrent.Maximum = new decimal(new int[] { 9999, 0, 0, 0 });
            this.nUDppCutoffCurrent.Name = "nUDppCutoffCurrent";
            this.nUDppCutoffCurrent.Size = new System.Drawing.Size(80, 20);
            this.nUDppCutoffCurrent.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.nUDppCutoffCurrent.ValueChanged += new System.EventHandler(this.nUDppCutoffCurrent_ValueChanged);
            // label41
            this.label41.AutoSize = true;
            this.label41.Location = new System.Drawing.Point(236, 67);
            this.label41.Name = "label41";
            this.label41.Text = "Amps";
            // label40
            this.label40.AutoSize = true;
            this.label40.Location = new System.Drawing.Point(6, 95);
            this.label40.Name = "label40";
            this.label40.Text = "Step Duration:";
            // cboppHoldTime
            this.cboppHoldTime.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboppHoldTime.Location = new System.Drawing.Point(150, 92);
            this.cboppHoldTime.Name = "cboppHoldTime";
            this.cboppHoldTime.Size = new System.Drawing.Size(100, 21);
            this.cboppHoldTime.SelectedIndexChanged += new System.EventHandler(this.cboppHoldTime_SelectedIndexChanged);
            // panel1
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel1.Location = new System.Drawing.Point(6, 124);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(436, 2);
            // label43
            this.label43.AutoSize = true;
            this.label43.Location = new System.Drawing.Point(6, 135);
            this.label43.Name = "label43";
            this.label43.Text = "Graph:";
            // cboppGraphType
            this.cboppGraphType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboppGraphType.Location = new System.Drawing.Point(150, 132);
            this.cboppGraphType.Name = "cboppGraphType";
            this.cboppGraphType.Size = new System.Drawing.Size(180, 21);
            this.cboppGraphType.SelectedIndexChanged += new System.EventHandler(this.cboppGraphType_SelectedIndexChanged);
            // chkShowVoltageNotes
            this.chkShowVoltageNotes.AutoSize = true;
            this.chkShowVoltageNotes.Location = new System.Drawing.Point(9, 164);
            this.chkShowVoltageNotes.Name = "chkShowVoltageNotes";
            this.chkShowVoltageNotes.Text = "Show Voltage Notes";
            // label50
            this.label50.AutoSize = true;
            this.label50.Location = new System.Drawing.Point(6, 11);
            this.label50.Name = "label50";
            this.label50.Text = "Load Type:";
            // cboDutyCycleType
            this.cboDutyCycleType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboDutyCycleType.Location = new System.Drawing.Point(150, 8);
            this.cboDutyCycleType.Name = "cboDutyCycleType";
            this.cboDutyCycleType.Size = new System.Drawing.Size(100, 21);
            this.cboDutyCycleType.SelectedIndexChanged += new System.EventHandler(this.cboDutyCycleType_SelectedIndexChanged);
            // lblDutyCycleInput
            this.lblDutyCycleInput.AutoSize = true;
            this.lblDutyCycleInput.Location = new System.Drawing.Point(6, 39);
            this.lblDutyCycleInput.Name = "lblDutyCycleInput";
            this.lblDutyCycleInput.Text = "Current";
            // udDutyCycleLoad
            this.udDutyCycleLoad.DecimalPlaces = 2;
            this.udDutyCycleLoad.Increment = new decimal(new int[] { 1, 0, 0, 131072 });
            this.udDutyCycleLoad.Location = new System.Drawing.Point(150, 36);
            this.udDutyCycleLoad.Maximum = new decimal(new int[] { 9999, 0, 0, 0 });
            this.udDutyCycleLoad.Name = "udDutyCycleLoad";
            this.udDutyCycleLoad.Size = new System.Drawing.Size(80, 20);
            this.udDutyCycleLoad.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.udDutyCycleLoad.ValueChanged += new System.EventHandler(this.udDutyCycleLoad_ValueChanged);
            // lblDutyCycleUnit
            this.lblDutyCycleUnit.AutoSize = true;
            this.lblDutyCycleUnit.Location = new System.Drawing.Point(236, 39);
            this.lblDutyCycleUnit.Name = "lblDutyCycleUnit";
            this.lblDutyCycleUnit.Text = "Amps";
            // label14
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(6, 67);
            this.label14.Name = "label14";
            this.label14.Text = "Period On:";
            // udDutyCyclePeriodOn
            this.udDutyCyclePeriodOn.Location = new System.Drawing.Point(150, 64);
            this.udDutyCyclePeriodOn.Maximum = new decimal(new int[] { 9999, 0, 0, 0 });
            this.udDutyCyclePeriodOn.Name = "udDutyCyclePeriodOn";
            this.udDutyCyclePeriodOn.Size = new System.Drawing.Size(80, 20);
            this.udDutyCyclePeriodOn.Value = new decimal(new int[] { 60, 0, 0, 0 });
            this.udDutyCyclePeriodOn.ValueChanged += new System.EventHandler(this.udDutyCyclePeriodOn_ValueChanged);
            // label12
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(236, 67);
            this.label12.Name = "label12";
            this.label12.Text = "Seconds";
            // label15
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(6, 95);
            this.label15.Name = "label15";
            this.label15.Text = "Period Off:";
            // udDutyCyclePeriodOff
            this.udDutyCyclePeriodOff.Location = new System.Drawing.Point(150, 92);
            this.udDutyCyclePeriodOff.Maximum = new decimal(new int[] { 9999, 0, 0, 0 });
            this.udDutyCyclePeriodOff.Name = "udDutyCyclePeriodOff";
            this.udDutyCyclePeriodOff.Size = new System.Drawing.Size(80, 20);
            this.udDutyCyclePeriodOff.Value = new decimal(new int[] { 30, 0, 0, 0 });
            this.udDutyCyclePeriodOff.ValueChanged += new System.EventHandler(this.udDutyCyclePeriodOff_ValueChanged);
            // label25
            this.label25.AutoSize = true;
            this.label25.Location = new System.Drawing.Point(236, 95);
            this.label25.Name = "label25";
            this.label25.Text = "Seconds";
            // label16
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(6, 123);
            this.label16.Name = "label16";
            this.label16.Text = "Graph X-Axis:";
            // cboDutyCycleGraph
            this.cboDutyCycleGraph.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboDutyCycleGraph.Location = new System.Drawing.Point(150, 120);
            this.cboDutyCycleGraph.Name = "cboDutyCycleGraph";
            this.cboDutyCycleGraph.Size = new System.Drawing.Size(100, 21);
            // chkDutyCycleMaxCycles
            this.chkDutyCycleMaxCycles.AutoSize = true;
            this.chkDutyCycleMaxCycles.Location = new System.Drawing.Point(9, 150);
            this.chkDutyCycleMaxCycles.Name = "chkDutyCycleMaxCycles";
            this.chkDutyCycleMaxCycles.Text = "Stop After:";
            this.chkDutyCycleMaxCycles.CheckedChanged += new System.EventHandler(this.chkDutyCycleMaxCycles_CheckedChanged);
            // updDutyCycleMaxCycles
            this.updDutyCycleMaxCycles.Location = new System.Drawing.Point(150, 148);
            this.updDutyCycleMaxCycles.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
            this.updDutyCycleMaxCycles.Name = "updDutyCycleMaxCycles";
            this.updDutyCycleMaxCycles.Size = new System.Drawing.Size(80, 20);
            this.updDutyCycleMaxCycles.ValueChanged += new System.EventHandler(this.updDutyCycleMaxCycles_ValueChanged);
            // lblMaxCycles
            this.lblMaxCycles.AutoSize = true;
            this.lblMaxCycles.Location = new System.Drawing.Point(236, 151);
            this.lblMaxCycles.Name = "lblMaxCycles";
            this.lblMaxCycles.Text = "Cycles";
            // label19
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(6, 11);
            this.label19.Name = "label19";
            this.label19.Text = "Power (Watts):";
            // udConstantPowerWatts
            this.udConstantPowerWatts.DecimalPlaces = 2;
            this.udConstantPowerWatts.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            this.udConstantPowerWatts.Location = new System.Drawing.Point(150, 8);
            this.udConstantPowerWatts.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.udConstantPowerWatts.Minimum = new decimal(new int[] { 1, 0, 0, 131072 });
            this.udConstantPowerWatts.Name = "udConstantPowerWatts";
            this.udConstantPowerWatts.Size = new System.Drawing.Size(80, 20);
            this.udConstantPowerWatts.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // label17
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(6, 39);
            this.label17.Name = "label17";
            this.label17.Text = "Graph X-Axis:";
            // cboConstantPowerGraph
            this.cboConstantPowerGraph.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboConstantPowerGraph.Location = new System.Drawing.Point(150, 36);
            this.cboConstantPowerGraph.Name = "cboConstantPowerGraph";
            this.cboConstantPowerGraph.Size = new System.Drawing.Size(100, 21);
            // chkConstantPowerStopTestAfter
            this.chkConstantPowerStopTestAfter.AutoSize = true;
            this.chkConstantPowerStopTestAfter.Location = new System.Drawing.Point(9, 66);
            this.chkConstantPowerStopTestAfter.Name = "chkConstantPowerStopTestAfter";
            this.chkConstantPowerStopTestAfter.Text = "Stop Test After:";
            this.chkConstantPowerStopTestAfter.CheckedChanged += new System.EventHandler(this.chkConstantPowerStopTestAfter_CheckedChanged);
            // updConstantPowerStopTestAfter
            this.updConstantPowerStopTestAfter.DecimalPlaces = 3;
            this.updConstantPowerStopTestAfter.Location = new System.Drawing.Point(150, 64);
            this.updConstantPowerStopTestAfter.Maximum = new decimal(new int[] { 99999, 0, 0, 0 });
            this.updConstantPowerStopTestAfter.Name = "updConstantPowerStopTestAfter";
            this.updConstantPowerStopTestAfter.Size = new System.Drawing.Size(80, 20);
            // cboConstantPowerStopTestAfter
            this.cboConstantPowerStopTestAfter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboConstantPowerStopTestAfter.Items.AddRange(new object[] {
            "AmpHrs",
            "Minutes"});
            this.cboConstantPowerStopTestAfter.Location = new System.Drawing.Point(236, 64);
            this.cboConstantPowerStopTestAfter.Name = "cboConstantPowerStopTestAfter";
            this.cboConstantPowerStopTestAfter.Size = new System.Drawing.Size(80, 21);
            this.cboConstantPowerStopTestAfter.SelectedIndexChanged += new System.EventHandler(this.cboConstantPowerStopTestAfter_SelectIndexChanged);
            // label18
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(6, 11);
            this.label18.Name = "label18";
            this.label18.Text = "Resistance:";
            // udConstantResistance
            this.udConstantResistance.DecimalPlaces = 3;
            this.udConstantResistance.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            this.udConstantResistance.Location = new System.Drawing.Point(150, 8);
            this.udConstantResistance.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.udConstantResistance.Minimum = new decimal(new int[] { 1, 0, 0, 196608 });
            this.udConstantResistance.Name = "udConstantResistance";
            this.udConstantResistance.Size = new System.Drawing.Size(80, 20);
            this.udConstantResistance.Value = new decimal(new int[] { 50, 0, 0, 0 });
            // label39
            this.label39.AutoSize = true;
            this.label39.Location = new System.Drawing.Point(236, 11);
            this.label39.Name = "label39";
            this.label39.Text = "Ohms";
            // label22
            this.label22.AutoSize = true;
            this.label22.Location = new System.Drawing.Point(6, 39);
            this.label22.Name = "label22";
            this.label22.Text = "Graph X-Axis:";
            // cboConstantResistanceGraph
            this.cboConstantResistanceGraph.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboConstantResistanceGraph.Location = new System.Drawing.Point(150, 36);
            this.cboConstantResistanceGraph.Name = "cboConstantResistanceGraph";
            this.cboConstantResistanceGraph.Size = new System.Drawing.Size(100, 21);
            // chkConstantResistanceStopTestAfter
            this.chkConstantResistanceStopTestAfter.AutoSize = true;
            this.chkConstantResistanceStopTestAfter.Location = new System.Drawing.Point(9, 66);
            this.chkConstantResistanceStopTestAfter.Name = "chkConstantResistanceStopTestAfter";
            this.chkConstantResistanceStopTestAfter.Text = "Stop Test After:";
            this.chkConstantResistanceStopTestAfter.CheckedChanged += new System.EventHandler(this.chkConstantResistanceStopTestAfter_CheckedChanged);
            // updConstantResistanceStopTestAfter
            this.updConstantResistanceStopTestAfter.DecimalPlaces = 3;
            this.updConstantResistanceStopTestAfter.Location = new System.Drawing.Point(150, 64);
            this.updConstantResistanceStopTestAfter.Maximum = new decimal(new int[] { 99999, 0, 0, 0 });
            this.updConstantResistanceStopTestAfter.Name = "updConstantResistanceStopTestAfter";
            this.updConstantResistanceStopTestAfter.Size = new System.Drawing.Size(80, 20);
            // cboConstantResistanceStopTestAfter
            this.cboConstantResistanceStopTestAfter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboConstantResistanceStopTestAfter.Items.AddRange(new object[] {
            "AmpHrs",
            "Minutes"});
            this.cboConstantResistanceStopTestAfter.Location = new System.Drawing.Point(236, 64);
            this.cboConstantResistanceStopTestAfter.Name = "cboConstantResistanceStopTestAfter";
            this.cboConstantResistanceStopTestAfter.Size = new System.Drawing.Size(80, 21);
            this.cboConstantResistanceStopTestAfter.SelectedIndexChanged += new System.EventHandler(this.cboConstantResistanceStopTestAfter_SelectIndexChanged);
            // label26
            this.label26.AutoSize = true;
            this.label26.Location = new System.Drawing.Point(6, 11);
            this.label26.Name = "label26";
            this.label26.Text = "Steps:";
            // udMDSP
            this.udMDSP.Location = new System.Drawing.Point(90, 8);
            this.udMDSP.Name = "udMDSP";
            this.udMDSP.Size = new System.Drawing.Size(50, 20);
            this.udMDSP.Text = "5";
            this.udMDSP.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.udMDSP_KeyPress);
            this.udMDSP.TextChanged += new System.EventHandler(this.udMDSP_TextChanged);
            // label67
            this.label67.AutoSize = true;
            this.label67.Location = new System.Drawing.Point(6, 39);
            this.label67.Name = "label67";
            this.label67.Text = "Units:";
            // cboMDUnits
            this.cboMDUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboMDUnits.Location = new System.Drawing.Point(90, 36);
            this.cboMDUnits.Name = "cboMDUnits";
            this.cboMDUnits.Size = new System.Drawing.Size(80, 21);
            this.cboMDUnits.SelectedIndexChanged += new System.EventHandler(this.cboMDUnits_SelectedIndexChanged);
            // label27
            this.label27.AutoSize = true;
            this.label27.Location = new System.Drawing.Point(6, 67);
            this.label27.Name = "label27";
            this.label27.Text = "Graph X-Axis:";
            // cboMDGraphType
            this.cboMDGraphType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboMDGraphType.Location = new System.Drawing.Point(90, 64);
            this.cboMDGraphType.Name = "cboMDGraphType";
            this.cboMDGraphType.Size = new System.Drawing.Size(80, 21);
            // chkMDLoop
            this.chkMDLoop.AutoSize = true;
            this.chkMDLoop.Location = new System.Drawing.Point(9, 94);
            this.chkMDLoop.Name = "chkMDLoop";
            this.chkMDLoop.Text = "Loop";
            this.chkMDLoop.Visible = false;
            this.chkMDLoop.CheckedChanged += new System.EventHandler(this.chkMDLoop_CheckedChanged);
            // btnMDImport
            this.btnMDImport.Location = new System.Drawing.Point(6, 120);
            this.btnMDImport.Name = "btnMDImport";
            this.btnMDImport.Size = new System.Drawing.Size(75, 23);
            this.btnMDImport.Text = "Import...";
            this.btnMDImport.Click += new System.EventHandler(this.btnMDImport_Click);
            // btnMDExport
            this.btnMDExport.Location = new System.Drawing.Point(86, 120);
            this.btnMDExport.Name = "btnMDExport";
            this.btnMDExport.Size = new System.Drawing.Size(75, 23);
            this.btnMDExport.Text = "Export...";
            this.btnMDExport.Click += new System.EventHandler(this.btnMDExport_Click);
            // datagridMDST
            this.datagridMDST.AllowUserToAddRows = false;
            this.datagridMDST.AllowUserToDeleteRows = false;
            this.datagridMDST.AllowUserToResizeRows = false;
            this.datagridMDST.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.datagridMDST.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2,
            this.Column3});
            this.datagridMDST.Location = new System.Drawing.Point(172, 8);
            this.datagridMDST.Name = "datagridMDST";
            this.datagridMDST.RowHeadersVisible = false;
            this.datagridMDST.Size = new System.Drawing.Size(270, 286);
            this.datagridMDST.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgMDST_CellValueChanged);
            this.datagridMDST.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.dgMDST_EditingControlShowing);
            // Column1
            this.Column1.HeaderText = "Step";
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            this.Column1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Column1.Width = 50;
            // Column2
            this.Column2.HeaderText = "Amps";
            this.Column2.Name = "Column2";
            this.Column2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Column2.Width = 95;
            // Column3
            this.Column3.HeaderText = "Seconds";
            this.Column3.Name = "Column3";
            this.Column3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Column3.Width = 95;
            // CDTabs
            this.CDTabs.Controls.Add(this.lblcdSampleRate);
            this.CDTabs.Controls.Add(this.tabPage1);
            this.CDTabs.Controls.Add(this.CDAdvanced);
            this.CDTabs.Location = new System.Drawing.Point(0, 0);
            this.CDTabs.Name = "CDTabs";
            this.CDTabs.SelectedIndex = 0;
            this.CDTabs.Size = new System.Drawing.Size(448, 300);
            // lblcdSampleRate
            this.lblcdSampleRate.Controls.Add(this.lblcdTA);
            this.lblcdSampleRate.Controls.Add(this.nUDcdTestAmps);
            this.lblcdSampleRate.Controls.Add(this.lblcdCycles);
            this.lblcdSampleRate.Controls.Add(this.nUDcdCycle);
            this.lblcdSampleRate.Controls.Add(this.lblcdFirst);
            this.lblcdSampleRate.Controls.Add(this.cbocdFirst);
            this.lblcdSampleRate.Controls.Add(this.lblcdGraph);
            this.lblcdSampleRate.Controls.Add(this.cbocdGraphType);
            this.lblcdSampleRate.Controls.Add(this.label8);
            this.lblcdSampleRate.Controls.Add(this.cbocdSampleRate);
            this.lblcdSampleRate.Controls.Add(this.lblCharger);
            this.lblcdSampleRate.Controls.Add(this.cbocdCharger);
            this.lblcdSampleRate.Controls.Add(this.chkCDGraphCurrent);
            this.lblcdSampleRate.Controls.Add(this.chkCDGraphVoltage);
            this.lblcdSampleRate.Controls.Add(this.chkCDGraphTemp);
            this.lblcdSampleRate.Controls.Add(this.chkcdChargeBack);
            this.lblcdSampleRate.Controls.Add(this.chkcdChargeBackFull);
            this.lblcdSampleRate.Location = new System.Drawing.Point(4, 22);
            this.lblcdSampleRate.Name = "lblcdSampleRate";
            this.lblcdSampleRate.Padding = new System.Windows.Forms.Padding(3);
            this.lblcdSampleRate.Size = new System.Drawing.Size(440, 274);
            this.lblcdSampleRate.Text = "General";
            // tabPage1
            this.tabPage1.Controls.Add(this.lblcdRecovery);
            this.tabPage1.Controls.Add(this.nUDcdRecoveryAfterDischarge);
            this.tabPage1.Controls.Add(this.lblcdSeconds);
            this.tabPage1.Controls.Add(this.chkcdMaxDischargeTime);
            this.tabPage1.Controls.Add(this.nUDcdMaxDischargeSeconds);
            this.tabPage1.Controls.Add(this.label54);
            this.tabPage1.Controls.Add(this.chkcdCutoffVEnabled);
            this.tabPage1.Controls.Add(this.updcdCutoffV);
            this.tabPage1.Controls.Add(this.label1);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(440, 274);
            this.tabPage1.Text = "Discharge";
            // CDAdvanced
            this.CDAdvanced.Controls.Add(this.lblcdmaxV);
            this.CDAdvanced.Controls.Add(this.nUDcdMaxVoltage);
            this.CDAdvanced.Controls.Add(this.label7);
            this.CDAdvanced.Controls.Add(this.label64);
            this.CDAdvanced.Controls.Add(this.nUDcdRecoveryAfterCharge);
            this.CDAdvanced.Controls.Add(this.label65);
            this.CDAdvanced.Controls.Add(this.chkcdMaxCharge);
            this.CDAdvanced.Controls.Add(this.nUDcdMaxCharge);
            this.CDAdvanced.Controls.Add(this.cboMaxChargeUnits);
            this.CDAdvanced.Controls.Add(this.chkcdMinChargeAmps);
            this.CDAdvanced.Controls.Add(this.nUDcdMinChargeAmps);
            this.CDAdvanced.Controls.Add(this.label44);
            this.CDAdvanced.Controls.Add(this.label51);
            this.CDAdvanced.Controls.Add(this.nUDcdIgnoreTime);
            this.CDAdvanced.Controls.Add(this.label55);
            this.CDAdvanced.Location = new System.Drawing.Point(4, 22);
            this.CDAdvanced.Name = "CDAdvanced";
            this.CDAdvanced.Padding = new System.Windows.Forms.Padding(3);
            this.CDAdvanced.Size = new System.Drawing.Size(440, 274);
            this.CDAdvanced.Text = "Charge";
            // lblcdTA
            this.lblcdTA.AutoSize = true;
            this.lblcdTA.Location = new System.Drawing.Point(6, 11);
            this.lblcdTA.Name = "lblcdTA";
            this.lblcdTA.Text = "Test Current:";
            // nUDcdTestAmps
            this.nUDcdTestAmps.DecimalPlaces = 2;
            this.nUDcdTestAmps.Increment = new decimal(new int[] { 1, 0, 0, 131072 });
            this.nUDcdTestAmps.Location = new System.Drawing.Point(150, 8);
            this.nUDcdTestAmps.Maximum = new decimal(new int[] { 9999, 0, 0, 0 });
            this.nUDcdTestAmps.Name = "nUDcdTestAmps";
            this.nUDcdTestAmps.Size = new System.Drawing.Size(80, 20);
            this.nUDcdTestAmps.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // lblcdCycles
            this.lblcdCycles.AutoSize = true;
            this.lblcdCycles.Location = new System.Drawing.Point(6, 39);
            this.lblcdCycles.Name = "lblcdCycles";
            this.lblcdCycles.Text = "Cycles:";
            // nUDcdCycle
            this.nUDcdCycle.Location = new System.Drawing.Point(150, 36);
            this.nUDcdCycle.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            this.nUDcdCycle.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.nUDcdCycle.Name = "nUDcdCycle";
            this.nUDcdCycle.Size = new System.Drawing.Size(80, 20);
            this.nUDcdCycle.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // lblcdFirst
            this.lblcdFirst.AutoSize = true;
            this.lblcdFirst.Location = new System.Drawing.Point(6, 67);
            this.lblcdFirst.Name = "lblcdFirst";
            this.lblcdFirst.Text = "First Phase:";
            // cbocdFirst
            this.cbocdFirst.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbocdFirst.Location = new System.Drawing.Point(150, 64);
            this.cbocdFirst.Name = "cbocdFirst";
            this.cbocdFirst.Size = new System.Drawing.Size(100, 21);
            this.cbocdFirst.SelectedIndexChanged += new System.EventHandler(this.cbocdFirst_SelectedIndexChanged);
            // lblcdGraph
            this.lblcdGraph.AutoSize = true;
            this.lblcdGraph.Location = new System.Drawing.Point(6, 95);
            this.lblcdGraph.Name = "lblcdGraph";
            this.lblcdGraph.Text = "Graph X-Axis:";
            // cbocdGraphType
            this.cbocdGraphType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbocdGraphType.Location = new System.Drawing.Point(150, 92);
            this.cbocdGraphType.Name = "cbocdGraphType";
            this.cbocdGraphType.Size = new System.Drawing.Size(100, 21);
            // label8
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(6, 123);
            this.label8.Name = "label8";
            this.label8.Text = "Sample Rate:";
            // cbocdSampleRate
            this.cbocdSampleRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbocdSampleRate.Location = new System.Drawing.Point(150, 120);
            this.cbocdSampleRate.Name = "cbocdSampleRate";
            this.cbocdSampleRate.Size = new System.Drawing.Size(100, 21);
            this.cbocdSampleRate.SelectedIndexChanged += new System.EventHandler(this.cboSampleRateClone_SelectedIndexChanged);
            // lblCharger
            this.lblCharger.AutoSize = true;
            this.lblCharger.Location = new System.Drawing.Point(6, 151);
            this.lblCharger.Name = "lblCharger";
            this.lblCharger.Text = "Charger:";
            // cbocdCharger
            this.cbocdCharger.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbocdCharger.Location = new System.Drawing.Point(150, 148);
            this.cbocdCharger.Name = "cbocdCharger";
            this.cbocdCharger.Size = new System.Drawing.Size(180, 21);
            // chkCDGraphCurrent
            this.chkCDGraphCurrent.AutoSize = true;
            this.chkCDGraphCurrent.Location = new System.Drawing.Point(9, 178);
            this.chkCDGraphCurrent.Name = "chkCDGraphCurrent";
            this.chkCDGraphCurrent.Text = "Graph Current";
            this.chkCDGraphCurrent.CheckedChanged += new System.EventHandler(this.chkCDGraphCurrent_Changed);
            // chkCDGraphVoltage
            this.chkCDGraphVoltage.AutoSize = true;
            this.chkCDGraphVoltage.Location = new System.Drawing.Point(150, 178);
            this.chkCDGraphVoltage.Name = "chkCDGraphVoltage";
            this.chkCDGraphVoltage.Text = "Graph Voltage";
            this.chkCDGraphVoltage.CheckedChanged += new System.EventHandler(this.chkCDGraphVoltage_Changed);
            // chkCDGraphTemp
            this.chkCDGraphTemp.AutoSize = true;
            this.chkCDGraphTemp.Location = new System.Drawing.Point(300, 178);
            this.chkCDGraphTemp.Name = "chkCDGraphTemp";
            this.chkCDGraphTemp.Text = "Graph Temperature";
            this.chkCDGraphTemp.CheckedChanged += new System.EventHandler(this.chkCDGraphTemp_CheckedChanged);
            // chkcdChargeBack
            this.chkcdChargeBack.AutoSize = true;
            this.chkcdChargeBack.Location = new System.Drawing.Point(9, 206);
            this.chkcdChargeBack.Name = "chkcdChargeBack";
            this.chkcdChargeBack.Text = "Charge back after test";
            // chkcdChargeBackFull
            this.chkcdChargeBackFull.AutoSize = true;
            this.chkcdChargeBackFull.Location = new System.Drawing.Point(190, 206);
            this.chkcdChargeBackFull.Name = "chkcdChargeBackFull";
            this.chkcdChargeBackFull.Text = "Charge back to full";
            // lblcdRecovery
            this.lblcdRecovery.AutoSize = true;
            this.lblcdRecovery.Location = new System.Drawing.Point(6, 11);
            this.lblcdRecovery.Name = "lblcdRecovery";
            this.lblcdRecovery.Text = "Recovery After Discharge:";
            // nUDcdRecoveryAfterDischarge
            this.nUDcdRecoveryAfterDischarge.Location = new System.Drawing.Point(150, 8);
            this.nUDcdRecoveryAfterDischarge.Maximum = new decimal(new int[] { 86400, 0, 0, 0 });
            this.nUDcdRecoveryAfterDischarge.Name = "nUDcdRecoveryAfterDischarge";
            this.nUDcdRecoveryAfterDischarge.Size = new System.Drawing.Size(80, 20);
            this.nUDcdRecoveryAfterDischarge.Value = new decimal(new int[] { 60, 0, 0, 0 });
            // lblcdSeconds
            this.lblcdSeconds.AutoSize = true;
            this.lblcdSeconds.Location = new System.Drawing.Point(236, 11);
            this.lblcdSeconds.Name = "lblcdSeconds";
            this.lblcdSeconds.Text = "Seconds";
            // chkcdMaxDischargeTime
            this.chkcdMaxDischargeTime.AutoSize = true;
            this.chkcdMaxDischargeTime.Location = new System.Drawing.Point(9, 38);
            this.chkcdMaxDischargeTime.Name = "chkcdMaxDischargeTime";
            this.chkcdMaxDischargeTime.Text = "Max Discharge Time:";
            this.chkcdMaxDischargeTime.CheckedChanged += new System.EventHandler(this.chkcdMaxDischargeTime_CheckedChanged);
            // nUDcdMaxDischargeSeconds
            this.nUDcdMaxDischargeSeconds.DecimalPlaces = 1;
            this.nUDcdMaxDischargeSeconds.Location = new System.Drawing.Point(150, 36);
            this.nUDcdMaxDischargeSeconds.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
            this.nUDcdMaxDischargeSeconds.Name = "nUDcdMaxDischargeSeconds";
            this.nUDcdMaxDischargeSeconds.Size = new System.Drawing.Size(80, 20);
            // label54
            this.label54.AutoSize = true;
            this.label54.Location = new System.Drawing.Point(236, 39);
            this.label54.Name = "label54";
            this.label54.Text = "Minutes";
            // chkcdCutoffVEnabled
            this.chkcdCutoffVEnabled.AutoSize = true;
            this.chkcdCutoffVEnabled.Location = new System.Drawing.Point(9, 66);
            this.chkcdCutoffVEnabled.Name = "chkcdCutoffVEnabled";
            this.chkcdCutoffVEnabled.Text = "Cutoff Voltage:";
            this.chkcdCutoffVEnabled.CheckedChanged += new System.EventHandler(this.chkcdCutoffEnabled_CheckedChanged);
            // updcdCutoffV
            this.updcdCutoffV.DecimalPlaces = 2;
            this.updcdCutoffV.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            this.updcdCutoffV.Location = new System.Drawing.Point(150, 64);
            this.updcdCutoffV.Maximum = new decimal(new int[] { 999, 0, 0, 0 });
            this.updcdCutoffV.Name = "updcdCutoffV";
            this.updcdCutoffV.Size = new System.Drawing.Size(80, 20);
            // label1
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(236, 67);
            this.label1.Name = "label1";
            this.label1.Text = "Volts";
            // lblcdmaxV
            this.lblcdmaxV.AutoSize = true;
            this.lblcdmaxV.Location = new System.Drawing.Point(6, 11);
            this.lblcdmaxV.Name = "lblcdmaxV";
            this.lblcdmaxV.Text = "Max Charge Voltage:";
            // nUDcdMaxVoltage
            this.nUDcdMaxVoltage.DecimalPlaces = 2;
            this.nUDcdMaxVoltage.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            this.nUDcdMaxVoltage.Location = new System.Drawing.Point(150, 8);
            this.nUDcdMaxVoltage.Maximum = new decimal(new int[] { 999, 0, 0, 0 });
            this.nUDcdMaxVoltage.Name = "nUDcdMaxVoltage";
            this.nUDcdMaxVoltage.Size = new System.Drawing.Size(80, 20);
            this.nUDcdMaxVoltage.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // label7
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(236, 11);
            this.label7.Name = "label7";
            this.label7.Text = "Volts";
            // label64
            this.label64.AutoSize = true;
            this.label64.Location = new System.Drawing.Point(6, 39);
            this.label64.Name = "label64";
            this.label64.Text = "Recovery After Charge:";
            // nUDcdRecoveryAfterCharge
            this.nUDcdRecoveryAfterCharge.Location = new System.Drawing.Point(150, 36);
            this.nUDcdRecoveryAfterCharge.Maximum = new decimal(new int[] { 86400, 0, 0, 0 });
            this.nUDcdRecoveryAfterCharge.Name = "nUDcdRecoveryAfterCharge";
            this.nUDcdRecoveryAfterCharge.Size = new System.Drawing.Size(80, 20);
            this.nUDcdRecoveryAfterCharge.Value = new decimal(new int[] { 60, 0, 0, 0 });
            // label65
            this.label65.AutoSize = true;
            this.label65.Location = new System.Drawing.Point(236, 39);
            this.label65.Name = "label65";
            this.label65.Text = "Seconds";
            // chkcdMaxCharge
            this.chkcdMaxCharge.AutoSize = true;
            this.chkcdMaxCharge.Location = new System.Drawing.Point(9, 66);
            this.chkcdMaxCharge.Name = "chkcdMaxCharge";
            this.chkcdMaxCharge.Text = "Max Charge:";
            this.chkcdMaxCharge.CheckedChanged += new System.EventHandler(this.chkcdMaxCharge_CheckedChanged);
            // nUDcdMaxCharge
            this.nUDcdMaxCharge.DecimalPlaces = 3;
            this.nUDcdMaxCharge.Location = new System.Drawing.Point(150, 64);
            this.nUDcdMaxCharge.Maximum = new decimal(new int[] { 99999, 0, 0, 0 });
            this.nUDcdMaxCharge.Name = "nUDcdMaxCharge";
            this.nUDcdMaxCharge.Size = new System.Drawing.Size(80, 20);
            this.nUDcdMaxCharge.EnabledChanged += new System.EventHandler(this.nUDcdMaxCharge_EnabledChanged);
            // cboMaxChargeUnits
            this.cboMaxChargeUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboMaxChargeUnits.Items.AddRange(new object[] {
            "AmpHrs",
            "Minutes",
            "Seconds"});
            this.cboMaxChargeUnits.Location = new System.Drawing.Point(236, 64);
            this.cboMaxChargeUnits.Name = "cboMaxChargeUnits";
            this.cboMaxChargeUnits.Size = new System.Drawing.Size(80, 21);
            this.cboMaxChargeUnits.SelectedIndexChanged += new System.EventHandler(this.cboMaxChargeUnits_SelectedIndexChanged);
            // chkcdMinChargeAmps
            this.chkcdMinChargeAmps.AutoSize = true;
            this.chkcdMinChargeAmps.Location = new System.Drawing.Point(9, 94);
            this.chkcdMinChargeAmps.Name = "chkcdMinChargeAmps";
            this.chkcdMinChargeAmps.Text = "Stop Charge Below:";
            this.chkcdMinChargeAmps.CheckedChanged += new System.EventHandler(this.chkcdMinChargeAmps_CheckedChanged);
            // nUDcdMinChargeAmps
            this.nUDcdMinChargeAmps.DecimalPlaces = 3;
            this.nUDcdMinChargeAmps.Increment = new decimal(new int[] { 1, 0, 0, 131072 });
            this.nUDcdMinChargeAmps.Location = new System.Drawing.Point(150, 92);
            this.nUDcdMinChargeAmps.Maximum = new decimal(new int[] { 9999, 0, 0, 0 });
            this.nUDcdMinChargeAmps.Name = "nUDcdMinChargeAmps";
            this.nUDcdMinChargeAmps.Size = new System.Drawing.Size(80, 20);
            // label44
            this.label44.AutoSize = true;
            this.label44.Location = new System.Drawing.Point(236, 95);
            this.label44.Name = "label44";
            this.label44.Text = "Amps";
            // label51
            this.label51.AutoSize = true;
            this.label51.Location = new System.Drawing.Point(6, 123);
            this.label51.Name = "label51";
            this.label51.Text = "Ignore Time:";
            // nUDcdIgnoreTime
            this.nUDcdIgnoreTime.Location = new System.Drawing.Point(150, 120);
            this.nUDcdIgnoreTime.Maximum = new decimal(new int[] { 86400, 0, 0, 0 });
            this.nUDcdIgnoreTime.Name = "nUDcdIgnoreTime";
            this.nUDcdIgnoreTime.Size = new System.Drawing.Size(80, 20);
            // label55
            this.label55.AutoSize = true;
            this.label55.Location = new System.Drawing.Point(236, 123);
            this.label55.Name = "label55";
            this.label55.Text = "Seconds";
            // label59
            this.label59.AutoSize = true;
            this.label59.Location = new System.Drawing.Point(6, 11);
            this.label59.Name = "label59";
            this.label59.Text = "Test Current (Amps):";
            // udQuickTestAmps
            this.udQuickTestAmps.DecimalPlaces = 2;
            this.udQuickTestAmps.Increment = new decimal(new int[] { 1, 0, 0, 131072 });
            this.udQuickTestAmps.Location = new System.Drawing.Point(150, 8);
            this.udQuickTestAmps.Maximum = new decimal(new int[] { 9999, 0, 0, 0 });
            this.udQuickTestAmps.Name = "udQuickTestAmps";
            this.udQuickTestAmps.Size = new System.Drawing.Size(80, 20);
            this.udQuickTestAmps.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // btnSuggestQuickTestCurrent
            this.btnSuggestQuickTestCurrent.Location = new System.Drawing.Point(236, 7);
            this.btnSuggestQuickTestCurrent.Name = "btnSuggestQuickTestCurrent";
            this.btnSuggestQuickTestCurrent.Size = new System.Drawing.Size(75, 23);
            this.btnSuggestQuickTestCurrent.Text = "Suggest";
            this.btnSuggestQuickTestCurrent.Click += new System.EventHandler(this.btnSuggestQuickTestCurrent_Click);
            // label60
            this.label60.AutoSize = true;
            this.label60.Location = new System.Drawing.Point(6, 39);
            this.label60.Name = "label60";
            this.label60.Text = "Test Length:";
            // nUDqtTestLength
            this.nUDqtTestLength.Location = new System.Drawing.Point(150, 36);
            this.nUDqtTestLength.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
            this.nUDqtTestLength.Name = "nUDqtTestLength";
            this.nUDqtTestLength.Size = new System.Drawing.Size(80, 20);
            this.nUDqtTestLength.Value = new decimal(new int[] { 10, 0, 0, 0 });
            // label61
            this.label61.AutoSize = true;
            this.label61.Location = new System.Drawing.Point(6, 67);
            this.label61.Name = "label61";
            this.label61.Text = "Failure Threshold:";
            // nUDqtFailureThreshold
            this.nUDqtFailureThreshold.DecimalPlaces = 4;
            this.nUDqtFailureThreshold.Location = new System.Drawing.Point(150, 64);
            this.nUDqtFailureThreshold.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            this.nUDqtFailureThreshold.Name = "nUDqtFailureThreshold";
            this.nUDqtFailureThreshold.Size = new System.Drawing.Size(80, 20);
            // label62
            this.label62.AutoSize = true;
            this.label62.Location = new System.Drawing.Point(6, 95);
            this.label62.Name = "label62";
            this.label62.Text = "Initial Resistance:";
            // nUDqtInitialResistance
            this.nUDqtInitialResistance.DecimalPlaces = 4;
            this.nUDqtInitialResistance.Location = new System.Drawing.Point(150, 92);
            this.nUDqtInitialResistance.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            this.nUDqtInitialResistance.Name = "nUDqtInitialResistance";
            this.nUDqtInitialResistance.Size = new System.Drawing.Size(80, 20);
            // qtbtnLoad
            this.qtbtnLoad.Location = new System.Drawing.Point(236, 91);
            this.qtbtnLoad.Name = "qtbtnLoad";
            this.qtbtnLoad.Size = new System.Drawing.Size(75, 23);
            this.qtbtnLoad.Text = "Load...";
            this.qtbtnLoad.Click += new System.EventHandler(this.qtbtnLoad_Click);
            // label63
            this.label63.AutoSize = true;
            this.label63.Location = new System.Drawing.Point(6, 123);
            this.label63.Name = "label63";
            this.label63.Text = "Graph X-Axis:";
            // cboqtGraphType
            this.cboqtGraphType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboqtGraphType.Location = new System.Drawing.Point(150, 120);
            this.cboqtGraphType.Name = "cboqtGraphType";
            this.cboqtGraphType.Size = new System.Drawing.Size(100, 21);
            this.cboqtGraphType.SelectedIndexChanged += new System.EventHandler(this.cboqtGraphType_SelectedIndexChanged);
            // lblDynLoadType
            this.lblDynLoadType.AutoSize = true;
            this.lblDynLoadType.Location = new System.Drawing.Point(6, 11);
            this.lblDynLoadType.Name = "lblDynLoadType";
            this.lblDynLoadType.Text = "Load Type:";
            // cboDynLoadType
            this.cboDynLoadType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboDynLoadType.Location = new System.Drawing.Point(150, 8);
            this.cboDynLoadType.Name = "cboDynLoadType";
            this.cboDynLoadType.Size = new System.Drawing.Size(100, 21);
            this.cboDynLoadType.SelectedIndexChanged += new System.EventHandler(this.cboDynLoadType_SelectedIndexChanged);
            // nUDDynUnits
            this.nUDDynUnits.DecimalPlaces = 2;
            this.nUDDynUnits.Increment = new decimal(new int[] { 1, 0, 0, 131072 });
            this.nUDDynUnits.Location = new System.Drawing.Point(150, 36);
            this.nUDDynUnits.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
            this.nUDDynUnits.Name = "nUDDynUnits";
            this.nUDDynUnits.Size = new System.Drawing.Size(80, 20);
            this.nUDDynUnits.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // lblDynUnit
            this.lblDynUnit.AutoSize = true;
            this.lblDynUnit.Location = new System.Drawing.Point(236, 39);
            this.lblDynUnit.Name = "lblDynUnit";
            this.lblDynUnit.Text = "Amps";
            // lblDynGraphType
            this.lblDynGraphType.AutoSize = true;
            this.lblDynGraphType.Location = new System.Drawing.Point(6, 67);
            this.lblDynGraphType.Name = "lblDynGraphType";
            this.lblDynGraphType.Text = "Graph X-Axis:";
            // cboDynGraphType
            this.cboDynGraphType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboDynGraphType.Location = new System.Drawing.Point(150, 64);
            this.cboDynGraphType.Name = "cboDynGraphType";
            this.cboDynGraphType.Size = new System.Drawing.Size(100, 21);
            // cbDynGraphTemp
            this.cbDynGraphTemp.AutoSize = true;
            this.cbDynGraphTemp.Location = new System.Drawing.Point(9, 94);
            this.cbDynGraphTemp.Name = "cbDynGraphTemp";
            this.cbDynGraphTemp.Text = "Graph Temperature";
            // WarningMessage
            this.WarningMessage.AutoSize = false;
            this.WarningMessage.Location = new System.Drawing.Point(14, 40);
            this.WarningMessage.Name = "WarningMessage";
            this.WarningMessage.Size = new System.Drawing.Size(420, 60);
            this.WarningMessage.Text = "";
            this.WarningMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // LinkPicture
            this.LinkPicture.Location = new System.Drawing.Point(150, 112);
            this.LinkPicture.Name = "LinkPicture";
            this.LinkPicture.Size = new System.Drawing.Size(12, 12);
            this.LinkPicture.TabStop = false;
            this.LinkPicture.Click += new System.EventHandler(this.licenseLink_Click);
            // WarningLink
            this.WarningLink.AutoSize = true;
            this.WarningLink.Location = new System.Drawing.Point(165, 110);
            this.WarningLink.Name = "WarningLink";
            this.WarningLink.Text = "";
            this.WarningLink.Click += new System.EventHandler(this.licenseLink_Click);
            this.WarningLink.SizeChanged += new System.EventHandler(this.WarningLink_SizeChanged);
            // Link2Picture
            this.Link2Picture.Location = new System.Drawing.Point(150, 136);
            this.Link2Picture.Name = "Link2Picture";
            this.Link2Picture.Size = new System.Drawing.Size(12, 12);
            this.Link2Picture.TabStop = false;
            this.Link2Picture.Visible = false;
            // WarningLink2
            this.WarningLink2.AutoSize = true;
            this.WarningLink2.Location = new System.Drawing.Point(165, 134);
            this.WarningLink2.Name = "WarningLink2";
            this.WarningLink2.Text = "";
            this.WarningLink2.Visible = false;
            this.WarningLink2.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.WarningLink2_LinkClicked);
            this.WarningLink2.SizeChanged += new System.EventHandler(this.WarningLink2_SizeChanged);
            // firstTierAmpLabel
            this.firstTierAmpLabel.AutoSize = true;
            this.firstTierAmpLabel.Location = new System.Drawing.Point(6, 11);
            this.firstTierAmpLabel.Name = "firstTierAmpLabel";
            this.firstTierAmpLabel.Text = "Current:";
            // udInternalResistanceCurrent
            this.udInternalResistanceCurrent.DecimalPlaces = 2;
            this.udInternalResistanceCurrent.Increment = new decimal(new int[] { 1, 0, 0, 131072 });
            this.udInternalResistanceCurrent.Location = new System.Drawing.Point(150, 8);
            this.udInternalResistanceCurrent.Maximum = new decimal(new int[] { 9999, 0, 0, 0 });
            this.udInternalResistanceCurrent.Name = "udInternalResistanceCurrent";
            this.udInternalResistanceCurrent.Size = new System.Drawing.Size(80, 20);
            this.udInternalResistanceCurrent.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.udInternalResistanceCurrent.ValueChanged += new System.EventHandler(this.udInternalResistanceCurrent_ValueChanged);
            // label33
            this.label33.AutoSize = true;
            this.label33.Location = new System.Drawing.Point(236, 11);
            this.label33.Name = "label33";
            this.label33.Text = "Amps";
            // firstTierTimeLabel
            this.firstTierTimeLabel.AutoSize = true;
            this.firstTierTimeLabel.Location = new System.Drawing.Point(6, 39);
            this.firstTierTimeLabel.Name = "firstTierTimeLabel";
            this.firstTierTimeLabel.Text = "Duration:";
            this.firstTierTimeLabel.Click += new System.EventHandler(this.firstTierTimeLabel_Click);
            // udInternalResistanceDuration
            this.udInternalResistanceDuration.Location = new System.Drawing.Point(150, 36);
            this.udInternalResistanceDuration.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            this.udInternalResistanceDuration.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.udInternalResistanceDuration.Name = "udInternalResistanceDuration";
            this.udInternalResistanceDuration.Size = new System.Drawing.Size(80, 20);
            this.udInternalResistanceDuration.Value = new decimal(new int[] { 10, 0, 0, 0 });
            this.udInternalResistanceDuration.ValueChanged += new System.EventHandler(this.udInternalResistanceDuration_ValueChanged);
            // label69
            this.label69.AutoSize = true;
            this.label69.Location = new System.Drawing.Point(236, 39);
            this.label69.Name = "label69";
            this.label69.Text = "Seconds";
            // btnSuggestIR
            this.btnSuggestIR.Location = new System.Drawing.Point(300, 7);
            this.btnSuggestIR.Name = "btnSuggestIR";
            this.btnSuggestIR.Size = new System.Drawing.Size(75, 23);
            this.btnSuggestIR.Text = "Suggest";
            this.btnSuggestIR.Click += new System.EventHandler(this.btnSuggestIR_Click);
            // twoTierchkbx
            this.twoTierchkbx.AutoSize = true;
            this.twoTierchkbx.Location = new System.Drawing.Point(9, 66);
            this.twoTierchkbx.Name = "twoTierchkbx";
            this.twoTierchkbx.Text = "Two Tier Test";
            this.twoTierchkbx.CheckedChanged += new System.EventHandler(this.twoTierchkbx_CheckedChanged);
            // sndTierCurrentDrawLabel
            this.sndTierCurrentDrawLabel.AutoSize = true;
            this.sndTierCurrentDrawLabel.Enabled = false;
            this.sndTierCurrentDrawLabel.Location = new System.Drawing.Point(6, 95);
            this.sndTierCurrentDrawLabel.Name = "sndTierCurrentDrawLabel";
            this.sndTierCurrentDrawLabel.Text = "2nd Tier Current:";
            // sndTierAmpDraw
            this.sndTierAmpDraw.DecimalPlaces = 2;
            this.sndTierAmpDraw.Enabled = false;
            this.sndTierAmpDraw.Increment = new decimal(new int[] { 1, 0, 0, 131072 });
            this.sndTierAmpDraw.Location = new System.Drawing.Point(150, 92);
            this.sndTierAmpDraw.Maximum = new decimal(new int[] { 9999, 0, 0, 0 });
            this.sndTierAmpDraw.Name = "sndTierAmpDraw";
            this.sndTierAmpDraw.Size = new System.Drawing.Size(80, 20);
            this.sndTierAmpDraw.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // sndTierAmpsLabel
            this.sndTierAmpsLabel.AutoSize = true;
            this.sndTierAmpsLabel.Enabled = false;
            this.sndTierAmpsLabel.Location = new System.Drawing.Point(236, 95);
            this.sndTierAmpsLabel.Name = "sndTierAmpsLabel";
            this.sndTierAmpsLabel.Text = "Amps";
            // sndTierDurationLabel
            this.sndTierDurationLabel.AutoSize = true;
            this.sndTierDurationLabel.Enabled = false;
            this.sndTierDurationLabel.Location = new System.Drawing.Point(6, 123);
            this.sndTierDurationLabel.Name = "sndTierDurationLabel";
            this.sndTierDurationLabel.Text = "2nd Tier Duration:";
            // sndTierDuration
            this.sndTierDuration.Enabled = false;
            this.sndTierDuration.Location = new System.Drawing.Point(150, 120);
            this.sndTierDuration.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
            this.sndTierDuration.Name = "sndTierDuration";
            this.sndTierDuration.Size = new System.Drawing.Size(80, 20);
            this.sndTierDuration.Value = new decimal(new int[] { 3, 0, 0, 0 });
            this.sndTierDuration.ValueChanged += new System.EventHandler(this.sndTierDuration_ValueChanged);
            // sndTierSecondsLabel
            this.sndTierSecondsLabel.AutoSize = true;
            this.sndTierSecondsLabel.Enabled = false;
            this.sndTierSecondsLabel.Location = new System.Drawing.Point(236, 123);
            this.sndTierSecondsLabel.Name = "sndTierSecondsLabel";
            this.sndTierSecondsLabel.Text = "Seconds";
            // c1CommandHolder1
            this.c1CommandHolder1.Owner = this;
            // btnApply
            this.btnApply.Location = new System.Drawing.Point(544, 598);
            this.btnApply.Visible = false;
            // btnOK
            this.btnOK.Location = new System.Drawing.Point(787, 598);
            // btnCancel
            this.btnCancel.Location = new System.Drawing.Point(868, 598);
            // frmNewTest
            this.AcceptButton = this.btnStart;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(952, 630);
            this.Controls.Add(this.panelMain);
            this.Controls.Add(this.btnStart);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.HelpButton = true;
            this.Name = "frmNewTest";
            this.Text = "New Test";
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.HelpButton_Click);
            this.Load += new System.EventHandler(this.frmNewTest_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.Help_Event);
            this.Controls.SetChildIndex(this.panelMain, 0);
            this.Controls.SetChildIndex(this.btnStart, 0);
            ((System.ComponentModel.ISupportInitialize)(this.c1CommandHolder1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}

/*
 * Backs a dialog for setting up a new battery test, and manages named test profiles that save and
 * restore the dialog's settings. Picking an entry in the profile combo box restores that profile
 * into the controls and then applies its read-only state. Typing a name and leaving the box either
 * selects the profile with that name or creates a new one from the current settings. The lock
 * button saves pending changes through checkProfileIfChanged before it toggles a profile's
 * ReadOnly flag, and the delete button removes a profile from both the combo box and the
 * application settings. These handlers share the selected profile in m_SelectedProfile, and the
 * m_CodeUpdating counter keeps code-driven selection changes from triggering a restore.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Management;
using System.Threading;
using System.Drawing;

namespace IXMENEX
{
    partial class frmNewTest : frmOKCancelApplyBase
    {
        /// <summary>
        /// Public constants, so other classes can read these addresses without an instance of the
        /// form.
        /// </summary>
        public const string CHARGER_LINK = @"http://www.batteryvendor.example/chargesw";
        public const string AMP_LINK = @"http://www.batteryvendor.example/ampsw";
        public const string EXTENDED_SOFTWARE_LINK = @"http://www.batteryvendor.example/exsw";
        public const string CBAIV_LINK = @"http://www.batteryvendor.example/product_info.php?products_id=cba5";

        /// <summary>
        /// Warning texts for tests that need particular hardware, a connected charger or an
        /// extended license; as public constants they can be shown unchanged anywhere in the
        /// program.
        /// </summary>
        public const string NEED_EXTENDED_LICENSE_WARNING = "This test is only available with an Extended Software License.";
        public const string NEED_CBAIV_WARNING = "This test is only available with a CBA IV or newer unit.";
        public const string NEED_CBAIV_AND_EXTENDED_LICENSE_WARNING = "This test is only available with a CBA IV or newer unit, and an Extended Software License.";
        public const string CHARGER_NOT_CONNECTED_WARNING = "This test is only available when a CBA Charger is connected.";
        public const string NEED_CBAIV_AND_CHARGER_WARNING = "This test is only available with a CBA IV or newer unit and CBA Charger connected.";      

        public const string CHARGER_NOT_CONNECTED_LINK_TEXT = "Learn more about the CBA Charger";
        public const string NEED_EXTENDED_LICENSE_LINK_TEXT = "See extended software features";
        public const string NEED_AMP_LINK_TEXT = "Learn more about CBA Amplifier";
        public const string NEED_CBAIV_LINK_TEXT = "Learn more about the CBA V";        
        
        /// <summary>
        /// Name given special handling throughout the profile code: leaving the combo box with this
        /// text never creates a new profile, checkProfileIfChanged saves it without asking, and
        /// btnDelete_Click refuses to delete it.
        /// </summary>
        public const string STR_DEFAULT_PROFILE = "Default-Profile";

        public const string STR_ENGINE_SELECT_NONE = "None (Multi-Unit Mode)";
        public const string STR_ENGINE_SELECT_NONE_PRIMARY = "None";

        private event importChangedHandler importChanged;
        public const int LINK_IMAGE_OFFSET = 15;

        public const int MultipleDischargeDefaultEntries = 5;

        /// <summary>
        /// While this is above zero, cboProfile_SelectedIndexChanged returns at once, so the code
        /// can change the profile selection without restoring settings over the controls.
        /// </summary>
        private int m_CodeUpdating = 0;
        private CBAEngine m_NullableEngine = null;
        private FrmCBAPanel m_Parent;
        private frmImport m_Import;

        private TestInfo m_TestInfo = null;
        private bool m_bEnableTestType = false;
        private RadTestTypeSelector m_TestTypeSelector = null;

        private TestCutoff m_testCutoff = null;

        private bool m_bTestProperties = false;
        /// <summary>
        /// Starts true and is set to true again each time a profile is selected through the combo
        /// box.
        /// </summary>
        private bool m_ProfileChanged = true;         

        private TestInfo.TestTypeData m_TestTypeData = null;

        private List<string> m_TestNames = null;

        private VoltageCheck m_VoltageCheckState;
        private int m_VoltageUpdateCount = 0;
        /// <summary>
        /// Profile the form works against. It is set when the selection changes and when the combo
        /// box loses focus, and checkProfileIfChanged replaces it when the user saves changes under
        /// a new name. It can be null, and btnLock_Update and btnLock_Click check for that before
        /// using it.
        /// </summary>
        private TestProfile m_SelectedProfile = null;

        private OpenFileDialog _openFileDialog;
        private ImageWithLinkWarningBase m_linkWarning;

        private string currentLink;
        private string currentLink2;
        private bool m_bIsNewTestFile;
        private Point? _backupSettingsPanelLocation;
        private frmZeroVoltage ZeroVoltageWarning;
        private const int DG_MDT_COLUMN_INDEX_POWER = 1;
        private const int DG_MDT_COLUMN_INDEX_DURATION = 2;
        private ToolTip lowWarningToolTipControl;
        private System.Windows.Forms.Timer lowWarningToolTipTimer;
        private frmNewTest lowWarningToolTipParent;

        private System.ComponentModel.IContainer components;
        private Label lblProfile;
        private ComboBox cboProfile;
        private NumericUpDown udTestCutoff;
        private Label lblTestCutoff;
        private Label labelTestName;
        private TextBox txtTestName;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private Button btnStart;
        private Button btnDelete;
        private GroupBox grpAmplifier;
        private RadioButton rad2Amp;
        private RadioButton rad1Amp;
        private RadioButton radNoAmp;
        private RadioButton rad2000Watt;
        private ComboBox cboSampleRate;
        private Label labelSampleRate;
        private Button btnLock;
        private C1.Win.C1Input.C1PictureBox pbAmplifier;
        private C1.Win.C1Command.C1CommandHolder c1CommandHolder1;
        private Label labelTestType;
        private ComboBox cboTestType;
        private RadioButton radTestType_MissionProfile;
        private TabControl tabControl1;
        private TabPage tpMissionProfile;
        private Panel pnlMissionProfile;
        private NumericUpDown udMissionProfileAvgCurrent;
        private Panel panel2;
        private Label label45;
        private Label label58;
        private Label label42;
        private Label label37;
        private Label label52;
        private Label label13;
        private TabPage tpDischarge;
        private Panel pnlDischarge;
        private Button btnSuggestCurrent;
        private Label lblDischargeRecoverySec;
        private NumericUpDown udDischargeRecovery;
        private CheckBox chkDischargeRecovery;
        private CheckBox chkDischargeGraphTemp;
        private ComboBox cboDischargeGraph;
        private Label label23;
        private NumericUpDown udDischargeTestAmps;
        private Label label6;
        private TabPage tpTimedDischarge;
        private Panel pnlTimedDischarge;
        private Label lblTDStartUnitId;
        private ComboBox cboTDGraphType;
        private Label label29;
        private NumericUpDown nUDTDStartingCapacity;
        private Label lblTDStart;
        private NumericUpDown nUDTDDuration;
        private Label lblTDAH;
        private Label lblTDCTBD;
        private TextBox tbTDDischargeCapacity;
        private Button btnTDSuggestCurrent;
        private ComboBox cboTDDischargeUnits;
        private Label lblTDEnd;
        private NumericUpDown nUDTDTestAmps;
        private Label label31;
        private TabPage tpChargeMonitor;
        private Panel pnlChargeMonitor;
        private CheckBox chkChargeMonitorGraphTemp;
        private ComboBox cboChargeMonitorGraph;
        private Label label24;
        private Label label11;
        private NumericUpDown udChargeMonitorTime;
        private Label label10;
        private TabPage tpPowerProfile;
        private Panel pnlPowerProfile;
        private Panel panel1;
        private CheckBox chkShowVoltageNotes;
        private ComboBox cboppGraphType;
        private NumericUpDown nUDppCurrentIncrement;
        private NumericUpDown nUDppCutoffCurrent;
        private Label label48;
        private Label label47;
        private Label label46;
        private Label label40;
        private Label label41;
        private Label label43;
        private TabPage tpDutyCycle;
        private Panel pnlDutyCycle;
        private Label lblDutyCycleUnit;
        private Label label50;
        private ComboBox cboDutyCycleType;
        private Label label12;
        private Label label25;
        private NumericUpDown udDutyCyclePeriodOff;
        private NumericUpDown udDutyCycleLoad;
        private ComboBox cboDutyCycleGraph;
        private Label label16;
        private Label label15;
        private Label label14;
        private NumericUpDown udDutyCyclePeriodOn;
        private Label lblDutyCycleInput;
        private TabPage tpConstantPower;
        private Panel pnlConstantPower;
        private ComboBox cboConstantPowerGraph;
        private Label label17;
        private Label label19;
        private NumericUpDown udConstantPowerWatts;
        private TabPage tpMultipleDischarge;
        private Panel pnlMultipleDischarge;
        private DataGridView datagridMDST;
        private DataGridViewTextBoxColumn Column1;
        private DataGridViewTextBoxColumn Column2;
        private DataGridViewTextBoxColumn Column3;
        private TextBox udMDSP;
        private ComboBox cboMDGraphType;
        private Label label27;
        private Button btnMDImport;
        private Label label26;
        private ComboBox cboMDUnits;
        private Label label67;
        private CheckBox chkMDLoop;
        private TabPage tpConstantResistance;
        private Panel pnlConstantResistance;
        private Label label39;
        private NumericUpDown udConstantResistance;
        private ComboBox cboConstantResistanceGraph;
        private Label label22;
        private Label label18;
        private TabPage tpChargeDischarge;
        private Panel pnlChargeDischarge;
        private TabControl CDTabs;
        private TabPage lblcdSampleRate;
        private Label lblCharger;
        private ComboBox cbocdCharger;
        private CheckBox chkCDGraphCurrent;
        private ComboBox cbocdFirst;
        private Label lblcdFirst;
        private Label lblcdGraph;
        private ComboBox cbocdGraphType;
        private Label lblcdCycles;
        private NumericUpDown nUDcdCycle;
        private TabPage CDAdvanced;
        private ComboBox cboMaxChargeUnits;
        private Label label64;
        private NumericUpDown nUDcdRecoveryAfterCharge;
        private Label label65;
        private Label label44;
        private CheckBox chkcdMinChargeAmps;
        private CheckBox chkcdMaxCharge;
        private NumericUpDown nUDcdMinChargeAmps;
        private NumericUpDown nUDcdIgnoreTime;
        private NumericUpDown nUDcdMaxCharge;
        private Label label51;
        private Label label55;
        private TabPage tpQuickTest;
        private Panel pnlQuickTest;
        public Button qtbtnLoad;
        private NumericUpDown nUDqtInitialResistance;
        private NumericUpDown nUDqtFailureThreshold;
        private NumericUpDown nUDqtTestLength;
        private Button btnSuggestQuickTestCurrent;
        private NumericUpDown udQuickTestAmps;
        private Label label63;
        private Label label62;
        private Label label61;
        private Label label60;
        private Label label59;
        private ComboBox cboqtGraphType;
        private TabPage tpDynamic;
        private Panel pnlDynamic;
        private Label lblDynUnit;
        private NumericUpDown nUDDynUnits;
        private CheckBox cbDynGraphTemp;
        private ComboBox cboDynLoadType;
        private Label lblDynLoadType;
        private ComboBox cboDynGraphType;
        private Label lblDynGraphType;
        private TabPage tpWarning;
        private Panel pnlWarning;
        private PictureBox Link2Picture;
        private PictureBox LinkPicture;
        private LinkLabel WarningLink2;
        private Label WarningMessage;
        private LinkLabel WarningLink;
        private Panel pnlSettings;
        private FlowLayoutPanel pnlTestType;
        private RadioButton radTestType_Discharge;
        private RadioButton radTestType_ChargeMonitor;
        private RadioButton radTestType_TimedDischarge;
        private RadioButton radTestType_PowerProfile;
        private RadioButton radTestType_DutyCycle;
        private RadioButton radTestType_MultipleDischarge;
        private RadioButton radTestType_ConstantPower;
        private RadioButton radTestType_ConstantResistance;
        private RadioButton radTestType_ChargeDischarge;
        private RadioButton radTestType_Dynamic;
        private RadioButton rad16000Watt;
        private RadioButton rad12000Watt;
        private RadioButton rad8000Watt;
        private RadioButton rad4000Watt;
        private TextBox textTestDesc;
        private Label labelTestDescName;
        private Panel pnlBattery;
        private Button btnDetect;
        private ComboBox cboBatteryType;
        private Label label2;
        private Label label4;
        private NumericUpDown udVoltage;
        private Label label5;
        private NumericUpDown udCells;
        private Label label3;
        private NumericUpDown udCapacity;
        private Label label66;
        private Label label34;
        private Label label35;
        private Label label30;
        private Label label32;
        private Label label28;
        private Label label20;
        private Label label21;
        private NumericUpDown udBatteryAge;
        private Label lblWeightUnits;
        private Label label36;
        private NumericUpDown udBatteryWeight;
        private TextBox txtBatteryNotes;
        private TextBox txtBatteryManufacturer;
        private TextBox txtFileName;
        private Label labelFileName;
        private Button btnChooseFile;
        private ToolTip toolTip1;
        private RadioButton radTestType_InternalResistance;
        private TabPage tpInternalResistance;
        private Label firstTierAmpLabel;
        private NumericUpDown udInternalResistanceCurrent;
        private Label label33;
        private Label firstTierTimeLabel;
        private NumericUpDown udInternalResistanceDuration;
        private Label label69;
        private Panel pnlInternalResistance;
        private Panel panelMain;
        private Label lblSelectCBAUnits;
        private ComboBox cboEngine1;
        private Panel pnlSelectCBA;
        private ComboBox cboEngine3;
        private ComboBox cboEngine2;
        private CheckBox chkMonitorAllowCharge;
        private ComboBox cboChargeMonitorCharger;
        private Label lblMonitorCharger;
        private TabPage tabPage1;
        private Label label54;
        private NumericUpDown nUDcdMaxDischargeSeconds;
        private CheckBox chkcdMaxDischargeTime;
        private Label lblcdRecovery;
        private NumericUpDown nUDcdRecoveryAfterDischarge;
        private Label lblcdSeconds;
        private RadioButton radMissionUsingTime;
        private Label lblMissionStopType;
        private RadioButton radMissionUsingCapacity;
        private Panel pnlMissionPassFailType;
        private TabControl tabControl2;
        private TabPage tabPage2;
        private Panel pnlMissionUsingTime;
        private NumericUpDown udMissionProfileMinTime;
        private Label lblMissionProfileMinDur;
        private Label label57;
        private CheckBox chkMissionStopAfterTime;
        private TabPage tabPage3;
        private Panel pnlMissionUsingCapacity;
        private Label lblDischargePassThreshold;
        private Button btnSuggestThreshold;
        private ComboBox cboMissionThresholdType;
        private Label lblDischargeCapacityType;
        private NumericUpDown udMissionThreshold;
        private ComboBox cboMissionProfileGraph;
        private Label lblMissionProfileGraph;
        private Button button1;
        private Label lblcdTA;
        private NumericUpDown nUDcdTestAmps;
        private CheckBox chkCDGraphVoltage;
        private ComboBox cboMonitorMaxChargeDurUnit;
        private CheckBox chkMonitorCutoffCurrentEnabled;
        private CheckBox chkMonitorMaxChargeDurEnabled;
        private NumericUpDown updMonitorCutoffCurrent;
        private NumericUpDown updMonitorMaxChargeDur;
        private Label lblMonitorCutoffCurrent;
        private CheckBox chkcdCutoffVEnabled;
        private NumericUpDown updcdCutoffV;
        private Label label1;
        private ComboBox cboConstantPowerStopTestAfter;
        private CheckBox chkConstantPowerStopTestAfter;
        private NumericUpDown updConstantPowerStopTestAfter;
        private ComboBox cboConstantResistanceStopTestAfter;
        private CheckBox chkConstantResistanceStopTestAfter;
        private NumericUpDown updConstantResistanceStopTestAfter;
        private NumericUpDown updPowerProfileInitialCurrent;
        private Label lblPowerProfileInitialCurrentUnit;
        private Label lblPowerProfileInitialCurrent;
        private CheckBox chkDutyCycleMaxCycles;
        private NumericUpDown updDutyCycleMaxCycles;
        private Label lblMaxCycles;
        private CheckBox chkcdChargeBack;
        private CheckBox chkcdChargeBackFull;
        private NumericUpDown updMonitorStopChargeExceeding;
        private Label lblMonitorStopChargeExceedingUnit;
        private Label lblcdmaxV;
        private NumericUpDown nUDcdMaxVoltage;
        private Label label7;
        private CheckBox chkMonitorStopChargeExceeding;
        private Label label8;
        private ComboBox cbocdSampleRate;
        private CheckBox chkCDGraphTemp;
        private Label label38;
        private ComboBox cbocmSampleRate;
        private Label WattageLabel;
        private Label AmpNumber;
        private PictureBox AmplifiersImage;
        private PictureBox AIUsImage;
        private Button btnMDExport;
        private CheckBox twoTierchkbx;
        private Label sndTierDurationLabel;
        private Label sndTierCurrentDrawLabel;
        private Label sndTierSecondsLabel;
        private Label sndTierAmpsLabel;
        private NumericUpDown sndTierDuration;
        private NumericUpDown sndTierAmpDraw;
        private Button btnSuggestIR;
        private Label label9;
        private NumericUpDown udTimeToMonitor;
        private Label label53;
        private ComboBox cboppHoldTime;
        private Label EstimatedTimeLabel;
        private CheckBox chkStopMissionAfterCapacity;

        public frmNewTest()
        {
            // The designer-created controls must exist before InitForm runs and before the grid
            // width below is adjusted.
            InitializeComponent();
            InitForm();            
            // Narrows the grid by the system's vertical scroll bar width. Because this runs after
            // InitializeComponent, it adjusts the width set there and is not overwritten by it.
            datagridMDST.Width -= SystemInformation.VerticalScrollBarWidth;
        }

        #region tbTDDischargeCapacityHelpers
        /// <summary>
        /// Fills the read-only ending-capacity box from the given battery capacity and the current
        /// starting-capacity and duration values. The calculation itself is done by the static
        /// helper on TimedDischargeTestTypeData.
        /// </summary>
        private void tbTDDischargeCapacityUpdateWithCapacity(double capacity)
        {
            // NumericUpDown.Value is a decimal, so both inputs are cast to double to match the
            // helper's parameters.
            double startingCapacity = (double)nUDTDStartingCapacity.Value;
            double dischargeDuration = (double)nUDTDDuration.Value;

            double dischargeCapacity = TestInfo.TimedDischargeTestTypeData.calculateEndingCapacityForPercentDischargeDuration(capacity,startingCapacity,dischargeDuration);
            // double.ToString formats with the current culture, so the decimal separator follows
            // the user's regional settings.
            tbTDDischargeCapacity.Text = dischargeCapacity.ToString();
        }
        #endregion

        /// <summary>
        /// A failure to open help is written to the log at error level and then swallowed, so it
        /// never closes or breaks the dialog.
        /// </summary>
        private void Help_Event(object sender, EventArgs e)
        {
            try
            {
                Program.g_CBAHelp.ShowTopic(this);
            }
            catch (Exception ex)
            {
                Program.g_Logger.WriteLine(ErrorLevel.ERROR, ex.ToString());
            }
        }

        #region TestProfile
        /// <summary>
        /// Runs when the profile box loses focus, and handles text the user typed that does not
        /// match the selected item. The text is first matched against existing profile names. If
        /// nothing matches, a new profile is created from the current control values. Any exception
        /// is logged rather than shown.
        /// </summary>
        private void cboProfile_Leave(object sender, EventArgs e)
        {
            try
            {
                // SelectedItem is null when the text was typed rather than picked. Typing the
                // default profile's name never creates a new profile here.
                if (cboProfile.SelectedItem == null && cboProfile.Text != STR_DEFAULT_PROFILE)
                {
                    string profileName = cboProfile.Text;

                    // search for the string in the combobox entries
                    foreach (TestProfile tp in cboProfile.Items)
                        if (tp.Name == profileName)
                        {
                            // Assigning SelectedItem raises SelectedIndexChanged, whose handler
                            // restores the profile itself unless m_CodeUpdating is above zero.
                            cboProfile.SelectedItem = tp;

                            SuspendLayout();
                            applyTestProfileReadOnly(null);
                            // A read-only profile is restored and its controls are disabled here
                            // again, so its locked values cannot be left edited.
                            if (tp.ReadOnly)
                            {
                                RestoreProfile(tp);                                
                                applyTestProfileReadOnly(tp);
                            }
                            ResumeLayout();


                            // Leaves the loop straight after changing the selection, so the
                            // foreach does not keep walking the Items collection after
                            // SelectedItem has changed.
                            break;
                        }

                    // Still nothing selected means no profile has the typed name. A new profile is
                    // filled from the current control values, added to the list and selected.
                    // Adding it here does not add it to the application settings;
                    // checkProfileIfChanged does that later.
                    if (cboProfile.SelectedItem == null)
                    {
                        TestProfile tp = new TestProfile(cboProfile.Text, true);
                        StoreToProfile(tp);
                        cboProfile.Items.Add(tp);
                        cboProfile.SelectedItem = tp;                    
                    }                
                }
                // When the text equals the default profile's name and nothing is selected, nothing
                // above runs, so this sets m_SelectedProfile to null.
                m_SelectedProfile = (TestProfile)cboProfile.SelectedItem;
            }
            catch (Exception ex)
            {
                Program.g_Logger.WriteLine(ErrorLevel.ERROR, ex.ToString());
            }
        }

        /// <summary>
        /// The lock button needs both a combo box selection and a known profile, and stays disabled
        /// for a profile flagged AltSettingsFile. Its caption shows the action a click will take,
        /// so a read-only profile shows "Unlock".
        /// </summary>
        private void btnLock_Update()
        {
            // disable with user preferences or no profile
            btnLock.Enabled = cboProfile.SelectedIndex > -1 && m_SelectedProfile != null && !m_SelectedProfile.AltSettingsFile;

            if (m_SelectedProfile != null && m_SelectedProfile.ReadOnly)
                btnLock.Text = "Unlock";
            else
                btnLock.Text = "Lock";
        }

        /// <summary>
        /// Toggles the selected profile between locked and unlocked. Before an unlocked profile is
        /// locked, pending changes are saved, and a Cancel from that step stops the toggle.
        /// Unlocking skips the save.
        /// </summary>
        private void btnLock_Click(object sender, EventArgs e)
        {
            if (m_SelectedProfile != null)
            {
                //save the current profile as locking it               
                if (!m_SelectedProfile.ReadOnly)
                {                    
                    // Passes true for hideNewProfileOption. If the dialog still returns a new
                    // profile name, checkProfileIfChanged replaces m_SelectedProfile, and that new
                    // profile is the one locked below.
                    DialogResult result = checkProfileIfChanged(true);
                    if (result == DialogResult.Cancel) return;
                }

                m_SelectedProfile.ReadOnly =!m_SelectedProfile.ReadOnly;

                // The new read-only state is pushed to the controls only while the combo box has a
                // selection. When a profile is unlocked, this sets Enabled to true on every
                // control it reaches, not only on those the lock had disabled.
                if (cboProfile.SelectedIndex > -1)
                    applyTestProfileReadOnly(m_SelectedProfile);
            }
            btnLock_Update();
        }

        /// <summary>
        /// Walks a control collection recursively and sets Enabled from the profile's ReadOnly
        /// flag. Labels are skipped. GroupBox, Panel and TabControl are only descended into and are
        /// never toggled themselves. The type test is an exact GetType comparison, so subclasses
        /// such as FlowLayoutPanel, and TabPages, are toggled as a whole and not entered. Ignored
        /// controls are matched by reference. An ignored control inside a container that is not
        /// entered is not visited on its own, and it follows its container's Enabled state.
        /// </summary>
        private void applyTestProfileReadOnlyGroup(TestProfile tp, Control[] ignoredControls, Control.ControlCollection formControls, bool disableOnly)
        {
            foreach (Control c in formControls)
            {                
                bool ignore = false;

                if (c.GetType() == typeof(Label))
                    ignore = true;

                if (c.GetType() == typeof(GroupBox) || c.GetType() == typeof(Panel) || c.GetType() == typeof(TabControl))
                {
                    ignore = true;
                    // Passes the same ignore list and mode into the recursion, so an ignored
                    // control found at any depth under a walked container is still left alone.
                    applyTestProfileReadOnlyGroup(tp, ignoredControls, c.Controls, disableOnly);
                }

                // ignore these controls
                if (!ignore)
                    foreach (Control cIgnore in ignoredControls)
                        if (cIgnore == c)
                        {
                            ignore = true;
                            break;
                        }

                // apply the read-only
                if (!ignore)
                {
                    // With disableOnly set, the &= can only turn Enabled off. A control that is
                    // already disabled stays disabled, and a null profile changes nothing.
                    if (disableOnly)
                    {
                        if(tp!=null)
                            c.Enabled &= !tp.ReadOnly;
                    }
                    else
                    {
                        // Without disableOnly, Enabled is overwritten. For example, ReadOnly true
                        // gives false, ReadOnly false gives true, and a null profile enables the
                        // control.
                        if (tp != null)
                            c.Enabled = !tp.ReadOnly;
                        else
                            c.Enabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Convenience overload that always overwrites Enabled, with disableOnly false.
        /// </summary>
        private void applyTestProfileReadOnly(TestProfile tp)
        {
            applyTestProfileReadOnly(tp, false);
        }

        private void applyTestProfileReadOnly(TestProfile tp, bool disableOnly)
        {            
            // A null profile returns before any control is touched, so the null-profile branches
            // in the group walker are never reached through this method.
            if (tp == null)
                return;

             // These controls stay usable while a profile is locked, so the user can still choose
             // another profile, unlock the profile, edit the test name and file, and start or
             // close the dialog.
             Control[] ignoredControls = {   cboProfile,
                                            btnApply , btnStart , btnOK , btnCancel , txtTestName , txtFileName , btnChooseFile, btnLock };
             applyTestProfileReadOnlyGroup(tp, ignoredControls, this.Controls, disableOnly);       
        }
        #endregion

        /// <summary>
        /// Restores the chosen profile into the controls and applies its lock state. Afterwards it
        /// updates the delete and lock buttons and re-runs the battery-type handler. Exceptions go
        /// to Program.ErrorHandler.
        /// </summary>
        private void cboProfile_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Ignored while the code itself is changing the selection (m_CodeUpdating above
                // zero).
                if (m_CodeUpdating > 0)
                    return;
                // handled in leave
                if (cboProfile.SelectedIndex < 0) return;

                m_SelectedProfile = (TestProfile)cboProfile.SelectedItem;
                btnLock_Update();

                m_ProfileChanged = true;

                // Layout is suspended so that restoring many control values and toggling Enabled
                // does not lay the form out after each single change.
                SuspendLayout();
                applyTestProfileReadOnly(null);
                
                RestoreProfile(m_SelectedProfile);

                // Runs after RestoreProfile, so the controls end up enabled or disabled according
                // to the newly selected profile's ReadOnly flag.
                applyTestProfileReadOnly(m_SelectedProfile);
                ResumeLayout();

                // The entry at index 0 can never be deleted from here. Deleting also needs
                // writable application settings and a profile that is not read-only.
                btnDelete.Enabled = cboProfile.SelectedIndex > 0 & Program.g_AppSettings.isWriteable && (m_SelectedProfile == null || !m_SelectedProfile.ReadOnly);
                btnLock_Update();

                // Calls the battery-type handler directly, with a null EventArgs, so whatever it
                // derives from the battery type runs again for the values just restored.
                cboBatteryType_SelectedIndexChanged(this, null);

            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
        }

        /// <summary>
        /// Saves edits to m_SelectedProfile when the settings are writable, the profile has a
        /// non-empty name and ProfileChanged reports a difference. It returns Cancel only when the
        /// user cancels the update dialog, and OK in every other case, including when nothing
        /// changed. m_SelectedProfile must not be null, because its Name is read first.
        /// </summary>
        private DialogResult checkProfileIfChanged(bool hideNewProfileOption)
        {
            if (Program.g_AppSettings.isWriteable && m_SelectedProfile.Name != "" && ProfileChanged(m_SelectedProfile))
            {
                {
                    // The default profile, and any profile whose name is not yet in the stored
                    // list, are saved without asking. Only a stored, named profile prompts the
                    // user.
                    if (m_SelectedProfile.Name == STR_DEFAULT_PROFILE)
                    {
                        // update default profile without asking user
                        StoreToProfile(m_SelectedProfile);
                    }
                    else if (Program.g_AppSettings.TestProfiles.Contains(m_SelectedProfile.Name))
                    {
                        frmUpdateProfile frmUpdateProf = new frmUpdateProfile(hideNewProfileOption);
                        DialogResult result = frmUpdateProf.ShowDialog(this, m_SelectedProfile.Name);
                        if (result == DialogResult.Cancel)
                        {
                            return DialogResult.Cancel;
                        }
                        else if (frmUpdateProf._UpdateProfile)
                        {
                            StoreToProfile(m_SelectedProfile);
                        }
                        else
                        {
                            TestProfile newProfile = new TestProfile(frmUpdateProf._ProfileName, true);
                            StoreToProfile(newProfile);
                            // The new profile becomes the selected one, but it is not added to the
                            // combo box here.
                            m_SelectedProfile = newProfile;
                        }
                    }
                    else
                    {
                        // store new profile without asking user
                        StoreToProfile(m_SelectedProfile);
                    }
                }

                // add profile to list if not already there
                if (!Program.g_AppSettings.TestProfiles.Contains(m_SelectedProfile.Name))
                    Program.g_AppSettings.TestProfiles.Add(m_SelectedProfile);
            }
            return DialogResult.OK;
        }

        /// <summary>
        /// Deletes the selected profile after the user confirms. The default profile is refused
        /// even if the button is enabled. The profile is removed from the combo box, and also from
        /// the application settings when it is stored there. The previous entry is then selected.
        /// Exceptions go to Program.ErrorHandler.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            try
            {
                if (cboProfile.SelectedItem == null)
                    return;

                TestProfile tp = (TestProfile)cboProfile.SelectedItem;
                // The index is captured before removal, so the previous entry can be selected
                // afterwards.
                int index = cboProfile.SelectedIndex;

                // user cannot remove default profile
                if (tp.Name == STR_DEFAULT_PROFILE)
                    return;

                // Anything but OK from the prompt is only treated as a refusal when it is Cancel.
                // With OKCancel buttons those are the two possible results.
                DialogResult result = Program.PromptUser(this, String.Format("Are you sure you want to delete profile '{0}'?", tp.Name), MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);

                if (result == DialogResult.Cancel)
                    return;

                // delete profile
                cboProfile.Items.Remove(tp);
                // The profile may exist only in the combo box, for example one created in
                // cboProfile_Leave but never saved, so removal from the settings is conditional.
                if (Program.g_AppSettings.TestProfiles.Contains(tp))
                    Program.g_AppSettings.TestProfiles.Remove(tp.Name);

                // For example, deleting the entry at index 3 selects index 2, which raises
                // SelectedIndexChanged and restores that profile. Deleting at index 0 leaves the
                // combo box with no selection.
                if (cboProfile.Items.Count > 0 && index > 0)
                    cboProfile.SelectedIndex = index - 1;
                
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
        }

        private void chkCDGraphVoltage_Changed(object sender, EventArgs e)
        {
            
        }
    }
}

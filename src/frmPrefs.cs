/*
 * Shows the preferences dialog: it copies an AppSettings object into the controls, lets the user
 * edit them, and on OK writes the controls back and saves them. ShowDialog(Parent, Settings) sets
 * both settings fields to the passed object before the dialog opens. OnPopulateForm fills the
 * controls from m_OriginalSettings and sets m_CodeEditing around its work, so the unit-change
 * handler does not convert the loaded temperature. save reads every control into m_NewSettings,
 * saves it, and sets the RedrawChart and WorkingDirectoryChanged flags. Import and reset both
 * apply and save new settings at once, then repopulate the controls from them.
 */
using System.Windows.Forms;
using C1.Win.C1Input;
using System;
using System.Drawing;
using System.IO;

namespace IXMENEX
{
    public class frmPrefs : frmOKCancelApplyBase
    {

        /// <summary>
        /// True only while OnPopulateForm writes into the controls, so radDisplayF_CheckedChanged
        /// ignores the SelectedIndexChanged raised by setting cmbTempUnits in code.
        /// </summary>
        private bool m_CodeEditing = false;
        /// <summary>
        /// Source for OnPopulateForm. Import and reset repoint it at their new object, while
        /// m_NewSettings keeps the instance passed to ShowDialog.
        /// </summary>
        private AppSettings m_OriginalSettings;
        /// <summary>
        /// Target that save writes into. ShowDialog sets it to the same instance as
        /// m_OriginalSettings.
        /// </summary>
        private AppSettings m_NewSettings;
        /// <summary>
        /// Cached by OnPopulateForm from IsTempProbeConnected. It decides whether the temperature
        /// box is converted on a unit change and whether save stores the temperature limit.
        /// </summary>
        private bool m_TempProbeConnected = false;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Set only by save when the chosen temperature unit differs from the stored one. Callers
        /// read it through RedrawChart after the dialog closes.
        /// </summary>
        private bool m_RedrawChart = false;
        private System.Windows.Forms.CheckBox chkSaveWindowSize;
        private System.Windows.Forms.CheckBox chkStopTemp;
        private System.Windows.Forms.TextBox txtBatteryTemp;
        private System.Windows.Forms.Label lblDeg;
        private System.Windows.Forms.CheckBox chkOpenLastFiles;
        private System.Windows.Forms.Label lblNoWriteWarning;
        private System.Windows.Forms.Button btnExport;
        private System.Windows.Forms.Button btnImport;
        private System.Windows.Forms.Button btnDefaults;
        private System.Windows.Forms.CheckBox chkAudio;
        private System.Windows.Forms.CheckBox chkRepeatAudio;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.NumericUpDown nUDAudioPeriod;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox cmbTempUnits;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox cmbWeightUnits;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.CheckBox chkDisplayPCBTemperature;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.CheckBox chkWarnOnBatterySpecs;
        private System.Windows.Forms.CheckBox chkWarnOnCutoffVTooLow;
        private System.Windows.Forms.CheckBox chkWarnOnTestAmpsTooHigh;
        private System.Windows.Forms.CheckBox chkWarnOnHighCurrentLowVoltage;
        private System.Windows.Forms.CheckBox chkWarnOnDutyCycleSampleRate;
        private System.Windows.Forms.CheckBox chkWarnOnMultipleDischargeSampleRate;
        private System.Windows.Forms.CheckBox chkWarnOnPowerProfileHoldTime;
        private TabPage tabPage4;
        private System.Windows.Forms.CheckBox chkPrintBlackWhite;
        private System.Windows.Forms.CheckBox chkAntiAliasGraphics;
        private System.Windows.Forms.CheckBox chkAntiAliasText;
        private System.Windows.Forms.CheckBox chkUpdateWorkingDirectry;
        private System.Windows.Forms.TextBox txtWorkingDirectory;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox txtDefaultChartTitle;
        private System.Windows.Forms.TextBox txtPrintTitle;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label lblPrintTitle;
        private Button btnChooseWorkingDirectory;
        private Button btnDefaultWorkingDirectory;
        private CheckBox chkWarnOnCDNoDischargeEndConditions;
        private ToolTip toolTip1;
        private TextBox textBox1;
        private Label txtUserEmail;
        private CheckBox chkWarnOnNewSWVer;
        private CheckBox chkWarnOnJaggies;
        private CheckBox chkbxToMinutes;
        private CheckBox chkbxWorkingDirectory;

        /// <summary>
        /// Each value doubles as a cmbTempUnits item index: InitForm inserts the items at these
        /// positions, and radDisplayF_CheckedChanged tests SelectedIndex == 0 for Fahrenheit, so F
        /// must stay first.
        /// </summary>
        private enum TempUnitIndexes
        {
            F,
            C
        }
        /// <summary>
        /// Each value doubles as a cmbWeightUnits item index, inserted at these positions by
        /// InitForm.
        /// </summary>
        private enum WeightUnitIndexes
        {
            LBS,
            KG
        }

        public frmPrefs()
        {
            // InitForm uses the combo boxes and buttons, so InitializeComponent must create them
            // first.
            InitializeComponent();

            InitForm();
        }

        /// <summary>
        /// Wired to cmbTempUnits.SelectedIndexChanged. When the user switches units, the
        /// temperature text is converted to the new unit and rounded to a whole number. For
        /// example, "25" becomes CtoF(25) formatted as "0" when Fahrenheit (index 0) is chosen.
        /// Text that does not parse becomes "0". Because of the rounding, switching back and forth
        /// can shift the value by a degree.
        /// </summary>
        private void radDisplayF_CheckedChanged(object sender, System.EventArgs e)
        {
            if (m_CodeEditing)
            {
                return;
            }

            // Without a probe the box is disabled and empty, so there is nothing to convert.
            if (!m_TempProbeConnected)
            {
                return;
            }

            try
            {
                if (cmbTempUnits.SelectedIndex == 0)
                {
                    float ignore;
                    txtBatteryTemp.Text = float.TryParse(txtBatteryTemp.Text, out ignore) ?
                                              Program.CtoF(ignore).ToString("0") : "0";
                }
                else
                {
                    float ignore;
                    txtBatteryTemp.Text = float.TryParse(txtBatteryTemp.Text, out ignore) ?
                                              Program.FtoC(ignore).ToString("0") : "0";
                }
            }
            catch (Exception exc)
            {
                Program.g_Logger.WriteLine(ErrorLevel.ERROR, exc.ToString());
            }
        }

        /// <summary>
        /// Use this overload rather than the plain ShowDialog: the populate and save code
        /// dereference the settings fields, and both flags must be cleared for each showing.
        /// </summary>
        public System.Windows.Forms.DialogResult ShowDialog(System.Windows.Forms.Form Parent, AppSettings Settings)
        {
            m_OriginalSettings = Settings;
            m_NewSettings = Settings;
            m_RedrawChart = false;
            WorkingDirectoryChanged = false;

            DialogResult ret = base.ShowDialog(Parent);

            return ret;
        }

        public bool RedrawChart
        {
            get
            {
                return m_RedrawChart;
            }
        }

        /// <summary>
        /// Set by save when the directory text differs from the stored value, and cleared by
        /// ShowDialog.
        /// </summary>
        public bool WorkingDirectoryChanged { get; set; }

        /// <summary>
        /// Runs once from the constructor. Unlike OnPopulateForm, it does not read settings.
        /// </summary>
        private void InitForm()
        {
            // When settings cannot be written, Import and Reset are disabled because both save
            // immediately. Export stays enabled because it writes to a file the user picks.
            if (Program.g_AppSettings.isWriteable)
            {
                lblNoWriteWarning.Visible = false;
                btnImport.Enabled = true;
                btnDefaults.Enabled = true;
            }
            else
            {
                lblNoWriteWarning.Text = "You don't have write access, so changes will not be preserved.";
                lblNoWriteWarning.Visible = true;
                btnImport.Enabled = false;
                btnDefaults.Enabled = false;
            }

            // The items are inserted into an empty list at their enum positions, so index 0 is
            // Fahrenheit and index 1 is Celsius.
            cmbTempUnits.Items.Insert((int) TempUnitIndexes.F, "Fahrenheit");
            cmbTempUnits.Items.Insert((int) TempUnitIndexes.C, "Celsius");

            cmbWeightUnits.Items.Insert((int) WeightUnitIndexes.LBS, "lbs");
            cmbWeightUnits.Items.Insert((int) WeightUnitIndexes.KG, "kg");
        }

        /// <summary>
        /// Copies every control into m_NewSettings and then calls Save. Any exception goes to
        /// Program.ErrorHandler, so fields assigned before the failure stay changed, Save is
        /// skipped, and OnOK still closes the dialog.
        /// </summary>
        private void save()
        {
            try
            {
                // The unit and the redraw flag change only when the selection differs from the
                // stored unit. After an import or reset, the comparison is made against that new
                // object.
                int existingUnitsIndex = m_OriginalSettings.DisplayFahrenheit ?
                                                (int) TempUnitIndexes.F : (int) TempUnitIndexes.C;
                if (existingUnitsIndex != cmbTempUnits.SelectedIndex)
                {
                    m_RedrawChart = true;
                    m_NewSettings.DisplayFahrenheit = (cmbTempUnits.SelectedIndex == (int) TempUnitIndexes.F); // if not, C is implied
                }

                m_NewSettings.DisplayLbs = (cmbWeightUnits.SelectedIndex == (int) WeightUnitIndexes.LBS); // if not, KG is implied

                m_NewSettings.SaveWindowPos = chkSaveWindowSize.Checked;
                m_NewSettings.OpenLastFiles = chkOpenLastFiles.Checked;

                // With no probe, TempLimit is forced off and the stored limit values stay as they
                // are.
                if (m_TempProbeConnected)
                {
                    m_NewSettings.TempLimit = chkStopTemp.Checked;
                    // Empty or non-numeric text keeps the stored limit for the selected unit, so
                    // the remaining assignments and the Save call still run.
                    float temp;
                    if (!float.TryParse(txtBatteryTemp.Text, out temp))
                    {
                        temp = (float) (cmbTempUnits.SelectedIndex == (int) TempUnitIndexes.F ?
                                            m_NewSettings.TempLimitF : m_NewSettings.TempLimitC);
                    }

                    // Both units are stored. The one the user typed is kept and the other is
                    // derived: 50 entered with Celsius selected gives TempLimitC = 50 and
                    // TempLimitF = CtoF(50).
                    if (cmbTempUnits.SelectedIndex == (int) TempUnitIndexes.F)
                    {
                        m_NewSettings.TempLimitF = temp;
                        m_NewSettings.TempLimitC = Program.FtoC(temp);
                    }
                    else
                    {
                        m_NewSettings.TempLimitC = temp;
                        m_NewSettings.TempLimitF = Program.CtoF(temp);
                    }
                }
                else
                {
                    m_NewSettings.TempLimit = false;
                }

                m_NewSettings.PrintBlackWhite = chkPrintBlackWhite.Checked;
                m_NewSettings.AntiAliasText = chkAntiAliasText.Checked;
                m_NewSettings.AntiAliasGraphics = chkAntiAliasGraphics.Checked;

                m_NewSettings.PlayToneWhenFinished = chkAudio.Checked;
                m_NewSettings.RepeatTone = chkRepeatAudio.Checked;
                // The designer limits this control to 1 through 1,000,000, so the decimal always
                // fits in an int.
                m_NewSettings.RepeatTonePeriod = (int) nUDAudioPeriod.Value;

                m_NewSettings.PrintTitle = txtPrintTitle.Text;
                m_NewSettings.DefaultChartTitle = txtDefaultChartTitle.Text;

                // The comparison must happen before the assignment below, or the flag could never
                // become true.
                if (m_NewSettings.WorkingDirectory != txtWorkingDirectory.Text)
                    WorkingDirectoryChanged = true;

                m_NewSettings.WorkingDirectory = txtWorkingDirectory.Text;
                m_NewSettings.UpdateWorkingDirectory = chkUpdateWorkingDirectry.Checked;
                m_NewSettings.UserEmail = textBox1.Text;
                m_NewSettings.ChangeSecondsToMinutes = chkbxToMinutes.Checked;
                m_NewSettings.DisplayPCBTemperature = chkDisplayPCBTemperature.Checked;
                m_NewSettings.WarnOnNewSoftwareVerAvailable = chkWarnOnNewSWVer.Checked;
                m_NewSettings.WarnOnNoisyDischargeLine = chkWarnOnJaggies.Checked;
                m_NewSettings.WarnOnBatterySpecs = chkWarnOnBatterySpecs.Checked;
                m_NewSettings.WarnOnCutoffVTooLow = chkWarnOnCutoffVTooLow.Checked;
                m_NewSettings.WarnOnTestAmpsTooHigh = chkWarnOnTestAmpsTooHigh.Checked;
                m_NewSettings.WarnOnHighCurrentLowVoltage = chkWarnOnHighCurrentLowVoltage.Checked;
                m_NewSettings.WarnOnDutyCycleSampleRate = chkWarnOnDutyCycleSampleRate.Checked;
                m_NewSettings.WarnOnMultipleDischargeSampleRate = chkWarnOnMultipleDischargeSampleRate.Checked;
                m_NewSettings.WarnOnPowerProfileHoldTime = chkWarnOnPowerProfileHoldTime.Checked;
                m_NewSettings.WarnOnCDNoDischargeEndConditions = chkWarnOnCDNoDischargeEndConditions.Checked;
                m_NewSettings.WarnOnDirectoryChanged = chkbxWorkingDirectory.Checked;
                m_NewSettings.Save(true);
            }
            catch (Exception e)
            {
                Program.ErrorHandler(e);
            }
        }


        #region OKCancelApplyBase Overrides

        /// <summary>
        /// Loads every control from m_OriginalSettings. Import and reset call it again after
        /// replacing that object. It rechecks the probe each time.
        /// </summary>
        protected override void OnPopulateForm()
        {
            m_CodeEditing = true;

            if (m_OriginalSettings.DisplayFahrenheit)
            {
                // Setting SelectedIndex raises SelectedIndexChanged, which is ignored here because
                // m_CodeEditing is true.
                cmbTempUnits.SelectedIndex = (int) TempUnitIndexes.F;
            }
            else
            {
                cmbTempUnits.SelectedIndex = (int) TempUnitIndexes.C;
            }
            if (m_OriginalSettings.DisplayLbs)
            {
                cmbWeightUnits.SelectedIndex = (int) WeightUnitIndexes.LBS;
            }
            else
            {
                cmbWeightUnits.SelectedIndex = (int) WeightUnitIndexes.KG;
            }

            chkSaveWindowSize.Checked = m_OriginalSettings.SaveWindowPos;
            chkOpenLastFiles.Checked = m_OriginalSettings.OpenLastFiles;

            m_TempProbeConnected = IsTempProbeConnected();
            if (m_TempProbeConnected)
            {
                chkStopTemp.Enabled = true;
                chkStopTemp.Checked = m_OriginalSettings.TempLimit;
                txtBatteryTemp.Enabled = true;
                // The limit is shown in the current unit and rounded to a whole number. save
                // parses this rounded text, so a stored TempLimitF of 113.6 shows as "114" and
                // becomes 114 on OK, with the Celsius value recomputed.
                double tempToUse = m_OriginalSettings.DisplayFahrenheit ? 
                    m_OriginalSettings.TempLimitF : m_OriginalSettings.TempLimitC;
                txtBatteryTemp.Text = tempToUse.ToString("0");
                lblDeg.Enabled = true;
            }
            else
            {
                chkStopTemp.Enabled = false;
                chkStopTemp.Checked = false;
                txtBatteryTemp.Enabled = false;
                txtBatteryTemp.Text = "";
                lblDeg.Enabled = false;
            }

            chkPrintBlackWhite.Checked = m_OriginalSettings.PrintBlackWhite;
            chkAntiAliasText.Checked = m_OriginalSettings.AntiAliasText;
            chkAntiAliasGraphics.Checked = m_OriginalSettings.AntiAliasGraphics;

            chkAudio.Checked = m_OriginalSettings.PlayToneWhenFinished;
            chkRepeatAudio.Checked = m_OriginalSettings.RepeatTone;
            // NumericUpDown.Value throws ArgumentOutOfRangeException outside 1 to 1,000,000, so a
            // stored period of 0 fails here.
            nUDAudioPeriod.Value = m_OriginalSettings.RepeatTonePeriod;

            txtPrintTitle.Text = m_OriginalSettings.PrintTitle;
            txtDefaultChartTitle.Text = m_OriginalSettings.DefaultChartTitle;

            txtWorkingDirectory.Text = m_OriginalSettings.WorkingDirectory;
            chkUpdateWorkingDirectry.Checked = m_OriginalSettings.UpdateWorkingDirectory;
            textBox1.Text = m_OriginalSettings.UserEmail;
            chkbxToMinutes.Checked = m_OriginalSettings.ChangeSecondsToMinutes;

            chkDisplayPCBTemperature.Checked = m_OriginalSettings.DisplayPCBTemperature;

            chkWarnOnNewSWVer.Checked = m_OriginalSettings.WarnOnNewSoftwareVerAvailable;
            chkWarnOnJaggies.Checked = m_OriginalSettings.WarnOnNoisyDischargeLine;
            chkWarnOnBatterySpecs.Checked = m_OriginalSettings.WarnOnBatterySpecs;
            chkWarnOnCutoffVTooLow.Checked = m_OriginalSettings.WarnOnCutoffVTooLow;
            chkWarnOnTestAmpsTooHigh.Checked = m_OriginalSettings.WarnOnTestAmpsTooHigh;
            chkWarnOnHighCurrentLowVoltage.Checked = m_OriginalSettings.WarnOnHighCurrentLowVoltage;
            chkWarnOnDutyCycleSampleRate.Checked = m_OriginalSettings.WarnOnDutyCycleSampleRate;
            chkWarnOnMultipleDischargeSampleRate.Checked = m_OriginalSettings.WarnOnMultipleDischargeSampleRate;
            chkWarnOnPowerProfileHoldTime.Checked = m_OriginalSettings.WarnOnPowerProfileHoldTime;
            chkWarnOnCDNoDischargeEndConditions.Checked = m_OriginalSettings.WarnOnCDNoDischargeEndConditions;
            chkbxWorkingDirectory.Checked = m_OriginalSettings.WarnOnDirectoryChanged;

            // Cleared only at the end, so user unit changes are converted from here on.
            m_CodeEditing = false;
        }


        /// <summary>
        /// Only the first engine is checked. There is no probe if no engines exist or if its
        /// AvgExternalTempC is 999 or more.
        /// </summary>
        private bool IsTempProbeConnected()
        {
            return Program.Engines.Count > 0 && Program.Engines[0].AvgExternalTempC < 999d; 
        }

        protected override void OnOK()
        {
            // save runs before the base OK handling, so the settings are stored before the dialog
            // returns its result.
            save();
            base.OnOK();
        }

        /// <summary>
        /// Nothing is written back on cancel. An import or reset done in this session has already
        /// been saved and stays in effect.
        /// </summary>
        protected override void OnCancel()
        {
            base.OnCancel();
        }

        /// <summary>
        /// Writes Program.g_AppSettings as it stands. Edits in the controls are not included until
        /// OK copies them through save.
        /// </summary>
        private void btnExport_Click(object sender, EventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = Branding.Instance.GetProductShort + " software configuration files (*.cbaxml)|*.cbaxml";
            DialogResult  result = dlg.ShowDialog();
            // Because of the short-circuit, ToFile runs only when the user confirmed a file name.
            if (result == DialogResult.OK && !Program.g_AppSettings.ToFile(dlg.FileName))
            {
                MessageBox.Show("Error saving file!  Is the path valid?  Do you have write priveleges?", "Error saving file!", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Reads the file into a fresh AppSettings, so a failed read leaves the current settings
        /// untouched. INVALID_CONTENTS and any other non-OK result get different messages.
        /// </summary>
        private void btnImport_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            AppSettings newSettings = new AppSettings();
            dlg.Filter = Branding.Instance.GetProductShort + " software configuration files (*.cbaxml)|*.cbaxml";
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                var res = newSettings.FromFile(dlg.FileName);
                if (res == AppSettings.FromFileResult.INVALID_CONTENTS)
                {
                    MessageBox.Show("Error reading file!  The contents of the file are not a valid CBA settings file.  Nothing imported.", "Error reading file!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else if (res != AppSettings.FromFileResult.OK)
                {
                    MessageBox.Show("Error reading file!  The file could not be read from the filesystem.  Nothing imported.", "Error reading file!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    // The imported settings are applied to the program and saved first. The
                    // controls are then refilled from them, so any unsaved edits in the dialog are
                    // replaced.
                    Program.ApplySettings(newSettings);
                    newSettings.Save(true);
                    m_OriginalSettings = newSettings;
                    OnPopulateForm();
                }
            }
        }

        /// <summary>
        /// After confirmation, builds a new AppSettings(true), then applies, saves and redisplays
        /// it the same way an import does.
        /// </summary>
        private void btnDefaults_Click(object sender, EventArgs e)
        {
            DialogResult resp = MessageBox.Show("Are you sure you want to do this?  " +
                "This will remove all test profiles, configuration settings, license information and custom calibrations.", 
                "Reset settings?", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
            if (resp == DialogResult.OK)
            {
                AppSettings newSettings = new AppSettings(true);
                Program.ApplySettings(newSettings);
                newSettings.Save(true);
                m_OriginalSettings = newSettings;
                OnPopulateForm();
            }
        }


        #endregion
        /// <summary>
        /// Enables the period only when repeat is checked and does not look at chkAudio.
        /// chkAudio_CheckedChanged applies both conditions.
        /// </summary>
        private void chkRepeatAudio_CheckedChanged(object sender, EventArgs e)
        {
            nUDAudioPeriod.Enabled = chkRepeatAudio.Checked;
        }

        private void chkAudio_CheckedChanged(object sender, EventArgs e)
        {
            // Turning audio off disables the repeat option and the period but leaves their values,
            // so they come back when audio is re-enabled.
            chkRepeatAudio.Enabled = chkAudio.Checked;
            nUDAudioPeriod.Enabled = chkRepeatAudio.Checked && chkAudio.Checked;
        }

        /// <summary>
        /// The browser starts at the current text only if that folder exists. A cancelled or empty
        /// choice leaves the text unchanged, and nothing is stored until OK.
        /// </summary>
        private void btnChooseWorkingDirectory_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {
                if (Directory.Exists(txtWorkingDirectory.Text))
                {
                    dlg.SelectedPath = txtWorkingDirectory.Text;
                }
  
                DialogResult result = dlg.ShowDialog();

                if (result == DialogResult.OK && !String.IsNullOrEmpty(dlg.SelectedPath))
                {
                    txtWorkingDirectory.Text = dlg.SelectedPath;
                }
            }
        }

        private void btnDefaultWorkingDirectory_Click(object sender, EventArgs e)
        {
            // Only the text box changes here. save later detects the difference and sets
            // WorkingDirectoryChanged.
            txtWorkingDirectory.Text = Program.GetDefaultTestsDirectory();
        }

        private void chkDisplayPCBTemperature_CheckedChanged(object sender, EventArgs e)
        {

        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components holds toolTip1. The other controls are disposed through the form's
            // Controls collection by the base Dispose.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmPrefs));
            this.chkSaveWindowSize = new System.Windows.Forms.CheckBox();
            this.chkStopTemp = new System.Windows.Forms.CheckBox();
            this.txtBatteryTemp = new System.Windows.Forms.TextBox();
            this.lblDeg = new System.Windows.Forms.Label();
            this.chkOpenLastFiles = new System.Windows.Forms.CheckBox();
            this.lblNoWriteWarning = new System.Windows.Forms.Label();
            this.btnExport = new System.Windows.Forms.Button();
            this.btnImport = new System.Windows.Forms.Button();
            this.btnDefaults = new System.Windows.Forms.Button();
            this.chkAudio = new System.Windows.Forms.CheckBox();
            this.chkRepeatAudio = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.nUDAudioPeriod = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.cmbTempUnits = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.cmbWeightUnits = new System.Windows.Forms.ComboBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.chkbxToMinutes = new System.Windows.Forms.CheckBox();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.txtUserEmail = new System.Windows.Forms.Label();
            this.btnDefaultWorkingDirectory = new System.Windows.Forms.Button();
            this.btnChooseWorkingDirectory = new System.Windows.Forms.Button();
            this.chkUpdateWorkingDirectry = new System.Windows.Forms.CheckBox();
            this.txtWorkingDirectory = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.txtDefaultChartTitle = new System.Windows.Forms.TextBox();
            this.txtPrintTitle = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.lblPrintTitle = new System.Windows.Forms.Label();
            this.chkPrintBlackWhite = new System.Windows.Forms.CheckBox();
            this.chkAntiAliasGraphics = new System.Windows.Forms.CheckBox();
            this.chkAntiAliasText = new System.Windows.Forms.CheckBox();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.chkDisplayPCBTemperature = new System.Windows.Forms.CheckBox();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.chkWarnOnNewSWVer = new System.Windows.Forms.CheckBox();
            this.chkWarnOnJaggies = new System.Windows.Forms.CheckBox();
            this.chkWarnOnCDNoDischargeEndConditions = new System.Windows.Forms.CheckBox();
            this.chkWarnOnPowerProfileHoldTime = new System.Windows.Forms.CheckBox();
            this.chkWarnOnMultipleDischargeSampleRate = new System.Windows.Forms.CheckBox();
            this.chkWarnOnDutyCycleSampleRate = new System.Windows.Forms.CheckBox();
            this.chkWarnOnHighCurrentLowVoltage = new System.Windows.Forms.CheckBox();
            this.chkWarnOnTestAmpsTooHigh = new System.Windows.Forms.CheckBox();
            this.chkWarnOnCutoffVTooLow = new System.Windows.Forms.CheckBox();
            this.chkWarnOnBatterySpecs = new System.Windows.Forms.CheckBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.chkbxWorkingDirectory = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.nUDAudioPeriod)).BeginInit();
            this.panel1.SuspendLayout();
            this.tabControl.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage4.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnApply
            // 
            this.btnApply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnApply.Location = new System.Drawing.Point(108, 349);
            this.btnApply.Visible = false;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.Location = new System.Drawing.Point(87, 349);
            this.btnCancel.Visible = false;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.Location = new System.Drawing.Point(394, 349);
            // 
            // chkSaveWindowSize
            // 
            this.chkSaveWindowSize.AutoSize = true;
            this.chkSaveWindowSize.Location = new System.Drawing.Point(9, 55);
            this.chkSaveWindowSize.Name = "chkSaveWindowSize";
            this.chkSaveWindowSize.Size = new System.Drawing.Size(171, 17);
            this.chkSaveWindowSize.TabIndex = 3;
            this.chkSaveWindowSize.Text = "Save window size and position";
            this.chkSaveWindowSize.UseVisualStyleBackColor = true;
            // 
            // chkStopTemp
            // 
            this.chkStopTemp.AutoSize = true;
            this.chkStopTemp.Location = new System.Drawing.Point(9, 99);
            this.chkStopTemp.Name = "chkStopTemp";
            this.chkStopTemp.Size = new System.Drawing.Size(232, 17);
            this.chkStopTemp.TabIndex = 5;
            this.chkStopTemp.Text = "Stop test when battery temperature reaches";
            this.toolTip1.SetToolTip(this.chkStopTemp, "Applies to all tests and uses the temperature probe to stop the test if the batter" +
        "y is too hot");
            this.chkStopTemp.UseVisualStyleBackColor = true;
            // 
            // txtBatteryTemp
            // 
            this.txtBatteryTemp.Location = new System.Drawing.Point(245, 97);
            this.txtBatteryTemp.Name = "txtBatteryTemp";
            this.txtBatteryTemp.Size = new System.Drawing.Size(46, 20);
            this.txtBatteryTemp.TabIndex = 6;
            // 
            // lblDeg
            // 
            this.lblDeg.AutoSize = true;
            this.lblDeg.Location = new System.Drawing.Point(297, 100);
            this.lblDeg.Name = "lblDeg";
            this.lblDeg.Size = new System.Drawing.Size(25, 13);
            this.lblDeg.TabIndex = 104;
            this.lblDeg.Text = "deg";
            // 
            // chkOpenLastFiles
            // 
            this.chkOpenLastFiles.AutoSize = true;
            this.chkOpenLastFiles.Location = new System.Drawing.Point(9, 77);
            this.chkOpenLastFiles.Name = "chkOpenLastFiles";
            this.chkOpenLastFiles.Size = new System.Drawing.Size(148, 17);
            this.chkOpenLastFiles.TabIndex = 4;
            this.chkOpenLastFiles.Text = "Open last file(s) on startup";
            this.chkOpenLastFiles.UseVisualStyleBackColor = true;
            // 
            // lblNoWriteWarning
            // 
            this.lblNoWriteWarning.AutoSize = true;
            this.lblNoWriteWarning.Location = new System.Drawing.Point(9, 320);
            this.lblNoWriteWarning.Name = "lblNoWriteWarning";
            this.lblNoWriteWarning.Size = new System.Drawing.Size(96, 13);
            this.lblNoWriteWarning.TabIndex = 106;
            this.lblNoWriteWarning.Text = "lblNoWriteWarning";
            // 
            // btnExport
            // 
            this.btnExport.Location = new System.Drawing.Point(300, 349);
            this.btnExport.Name = "btnExport";
            this.btnExport.Size = new System.Drawing.Size(88, 24);
            this.btnExport.TabIndex = 107;
            this.btnExport.Text = "Export";
            this.btnExport.UseVisualStyleBackColor = true;
            this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
            // 
            // btnImport
            // 
            this.btnImport.Location = new System.Drawing.Point(202, 349);
            this.btnImport.Name = "btnImport";
            this.btnImport.Size = new System.Drawing.Size(88, 24);
            this.btnImport.TabIndex = 108;
            this.btnImport.Text = "Import";
            this.btnImport.UseVisualStyleBackColor = true;
            this.btnImport.Click += new System.EventHandler(this.btnImport_Click);
            // 
            // btnDefaults
            // 
            this.btnDefaults.Location = new System.Drawing.Point(51, 349);
            this.btnDefaults.Name = "btnDefaults";
            this.btnDefaults.Size = new System.Drawing.Size(145, 24);
            this.btnDefaults.TabIndex = 109;
            this.btnDefaults.Text = "Reset to Defaults";
            this.btnDefaults.UseVisualStyleBackColor = true;
            this.btnDefaults.Click += new System.EventHandler(this.btnDefaults_Click);
            // 
            // chkAudio
            // 
            this.chkAudio.AutoSize = true;
            this.chkAudio.Location = new System.Drawing.Point(9, 122);
            this.chkAudio.Name = "chkAudio";
            this.chkAudio.Size = new System.Drawing.Size(182, 17);
            this.chkAudio.TabIndex = 110;
            this.chkAudio.Text = "Audio tone when test is complete";
            this.chkAudio.UseVisualStyleBackColor = true;
            this.chkAudio.CheckedChanged += new System.EventHandler(this.chkAudio_CheckedChanged);
            // 
            // chkRepeatAudio
            // 
            this.chkRepeatAudio.AutoSize = true;
            this.chkRepeatAudio.Enabled = false;
            this.chkRepeatAudio.Location = new System.Drawing.Point(9, 143);
            this.chkRepeatAudio.Name = "chkRepeatAudio";
            this.chkRepeatAudio.Size = new System.Drawing.Size(114, 17);
            this.chkRepeatAudio.TabIndex = 111;
            this.chkRepeatAudio.Text = "Repeat tone every";
            this.chkRepeatAudio.UseVisualStyleBackColor = true;
            this.chkRepeatAudio.CheckedChanged += new System.EventHandler(this.chkRepeatAudio_CheckedChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(214, 144);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(47, 13);
            this.label1.TabIndex = 112;
            this.label1.Text = "seconds";
            // 
            // nUDAudioPeriod
            // 
            this.nUDAudioPeriod.Enabled = false;
            this.nUDAudioPeriod.Location = new System.Drawing.Point(129, 142);
            this.nUDAudioPeriod.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this.nUDAudioPeriod.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nUDAudioPeriod.Name = "nUDAudioPeriod";
            this.nUDAudioPeriod.Size = new System.Drawing.Size(79, 20);
            this.nUDAudioPeriod.TabIndex = 113;
            this.nUDAudioPeriod.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 3);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(97, 13);
            this.label2.TabIndex = 114;
            this.label2.Text = "Temperature Units:";
            // 
            // cmbTempUnits
            // 
            this.cmbTempUnits.FormattingEnabled = true;
            this.cmbTempUnits.Location = new System.Drawing.Point(109, 0);
            this.cmbTempUnits.Name = "cmbTempUnits";
            this.cmbTempUnits.Size = new System.Drawing.Size(106, 21);
            this.cmbTempUnits.TabIndex = 115;
            this.cmbTempUnits.SelectedIndexChanged += new System.EventHandler(this.radDisplayF_CheckedChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(32, 31);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(71, 13);
            this.label3.TabIndex = 116;
            this.label3.Text = "Weight Units:";
            // 
            // cmbWeightUnits
            // 
            this.cmbWeightUnits.FormattingEnabled = true;
            this.cmbWeightUnits.Location = new System.Drawing.Point(109, 28);
            this.cmbWeightUnits.Name = "cmbWeightUnits";
            this.cmbWeightUnits.Size = new System.Drawing.Size(106, 21);
            this.cmbWeightUnits.TabIndex = 117;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panel1.Controls.Add(this.tabControl);
            this.panel1.Controls.Add(this.lblNoWriteWarning);
            this.panel1.Location = new System.Drawing.Point(0, -2);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(494, 345);
            this.panel1.TabIndex = 120;
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.tabPage1);
            this.tabControl.Controls.Add(this.tabPage4);
            this.tabControl.Controls.Add(this.tabPage2);
            this.tabControl.Controls.Add(this.tabPage3);
            this.tabControl.Location = new System.Drawing.Point(3, 3);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(491, 311);
            this.tabControl.TabIndex = 120;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.chkbxToMinutes);
            this.tabPage1.Controls.Add(this.textBox1);
            this.tabPage1.Controls.Add(this.txtUserEmail);
            this.tabPage1.Controls.Add(this.btnDefaultWorkingDirectory);
            this.tabPage1.Controls.Add(this.btnChooseWorkingDirectory);
            this.tabPage1.Controls.Add(this.chkUpdateWorkingDirectry);
            this.tabPage1.Controls.Add(this.txtWorkingDirectory);
            this.tabPage1.Controls.Add(this.label5);
            this.tabPage1.Controls.Add(this.label2);
            this.tabPage1.Controls.Add(this.cmbTempUnits);
            this.tabPage1.Controls.Add(this.chkSaveWindowSize);
            this.tabPage1.Controls.Add(this.label3);
            this.tabPage1.Controls.Add(this.chkStopTemp);
            this.tabPage1.Controls.Add(this.cmbWeightUnits);
            this.tabPage1.Controls.Add(this.txtBatteryTemp);
            this.tabPage1.Controls.Add(this.lblDeg);
            this.tabPage1.Controls.Add(this.chkAudio);
            this.tabPage1.Controls.Add(this.chkOpenLastFiles);
            this.tabPage1.Controls.Add(this.chkRepeatAudio);
            this.tabPage1.Controls.Add(this.nUDAudioPeriod);
            this.tabPage1.Controls.Add(this.label1);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(483, 285);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "General";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // chkbxToMinutes
            // 
            this.chkbxToMinutes.AutoSize = true;
            this.chkbxToMinutes.Location = new System.Drawing.Point(8, 247);
            this.chkbxToMinutes.Name = "chkbxToMinutes";
            this.chkbxToMinutes.Size = new System.Drawing.Size(336, 17);
            this.chkbxToMinutes.TabIndex = 131;
            this.chkbxToMinutes.Text = "Changes to minutes when over a minute while graph is in seconds";
            this.chkbxToMinutes.UseVisualStyleBackColor = true;
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(101, 217);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(231, 20);
            this.textBox1.TabIndex = 130;
            this.toolTip1.SetToolTip(this.textBox1, "Email Address of the User. Used when sending diagnostics to contact the user back" +
        ".");
            // 
            // txtUserEmail
            // 
            this.txtUserEmail.AutoSize = true;
            this.txtUserEmail.Location = new System.Drawing.Point(19, 220);
            this.txtUserEmail.Name = "txtUserEmail";
            this.txtUserEmail.Size = new System.Drawing.Size(76, 13);
            this.txtUserEmail.TabIndex = 129;
            this.txtUserEmail.Text = "Email Address:";
            this.toolTip1.SetToolTip(this.txtUserEmail, "Email Address of the User. Used when sending diagnostics to contact the user back" +
        ".");
            // 
            // btnDefaultWorkingDirectory
            // 
            this.btnDefaultWorkingDirectory.Location = new System.Drawing.Point(408, 165);
            this.btnDefaultWorkingDirectory.Name = "btnDefaultWorkingDirectory";
            this.btnDefaultWorkingDirectory.Size = new System.Drawing.Size(64, 24);
            this.btnDefaultWorkingDirectory.TabIndex = 128;
            this.btnDefaultWorkingDirectory.Text = "Default";
            this.btnDefaultWorkingDirectory.UseVisualStyleBackColor = true;
            this.btnDefaultWorkingDirectory.Click += new System.EventHandler(this.btnDefaultWorkingDirectory_Click);
            // 
            // btnChooseWorkingDirectory
            // 
            this.btnChooseWorkingDirectory.Location = new System.Drawing.Point(338, 165);
            this.btnChooseWorkingDirectory.Name = "btnChooseWorkingDirectory";
            this.btnChooseWorkingDirectory.Size = new System.Drawing.Size(64, 24);
            this.btnChooseWorkingDirectory.TabIndex = 127;
            this.btnChooseWorkingDirectory.Text = "Choose";
            this.btnChooseWorkingDirectory.UseVisualStyleBackColor = true;
            this.btnChooseWorkingDirectory.Click += new System.EventHandler(this.btnChooseWorkingDirectory_Click);
            // 
            // chkUpdateWorkingDirectry
            // 
            this.chkUpdateWorkingDirectry.AutoSize = true;
            this.chkUpdateWorkingDirectry.Location = new System.Drawing.Point(26, 194);
            this.chkUpdateWorkingDirectry.Name = "chkUpdateWorkingDirectry";
            this.chkUpdateWorkingDirectry.Size = new System.Drawing.Size(201, 17);
            this.chkUpdateWorkingDirectry.TabIndex = 126;
            this.chkUpdateWorkingDirectry.Text = "Update Working directory to Last File";
            this.chkUpdateWorkingDirectry.UseVisualStyleBackColor = true;
            // 
            // txtWorkingDirectory
            // 
            this.txtWorkingDirectory.Location = new System.Drawing.Point(101, 168);
            this.txtWorkingDirectory.Name = "txtWorkingDirectory";
            this.txtWorkingDirectory.Size = new System.Drawing.Size(231, 20);
            this.txtWorkingDirectory.TabIndex = 125;
            this.toolTip1.SetToolTip(this.txtWorkingDirectory, "Working directory used to store test files in");
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(5, 171);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(93, 13);
            this.label5.TabIndex = 124;
            this.label5.Text = "Working directory:";
            this.toolTip1.SetToolTip(this.label5, "Working directory used to store test files in");
            // 
            // tabPage4
            // 
            this.tabPage4.Controls.Add(this.txtDefaultChartTitle);
            this.tabPage4.Controls.Add(this.txtPrintTitle);
            this.tabPage4.Controls.Add(this.label4);
            this.tabPage4.Controls.Add(this.lblPrintTitle);
            this.tabPage4.Controls.Add(this.chkPrintBlackWhite);
            this.tabPage4.Controls.Add(this.chkAntiAliasGraphics);
            this.tabPage4.Controls.Add(this.chkAntiAliasText);
            this.tabPage4.Location = new System.Drawing.Point(4, 22);
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage4.Size = new System.Drawing.Size(483, 285);
            this.tabPage4.TabIndex = 3;
            this.tabPage4.Text = "Chart";
            this.tabPage4.UseVisualStyleBackColor = true;
            // 
            // txtDefaultChartTitle
            // 
            this.txtDefaultChartTitle.Location = new System.Drawing.Point(101, 100);
            this.txtDefaultChartTitle.Name = "txtDefaultChartTitle";
            this.txtDefaultChartTitle.Size = new System.Drawing.Size(231, 20);
            this.txtDefaultChartTitle.TabIndex = 123;
            // 
            // txtPrintTitle
            // 
            this.txtPrintTitle.Location = new System.Drawing.Point(101, 73);
            this.txtPrintTitle.Name = "txtPrintTitle";
            this.txtPrintTitle.Size = new System.Drawing.Size(231, 20);
            this.txtPrintTitle.TabIndex = 120;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(5, 103);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(90, 13);
            this.label4.TabIndex = 122;
            this.label4.Text = "Default chart title:";
            // 
            // lblPrintTitle
            // 
            this.lblPrintTitle.AutoSize = true;
            this.lblPrintTitle.Location = new System.Drawing.Point(45, 76);
            this.lblPrintTitle.Name = "lblPrintTitle";
            this.lblPrintTitle.Size = new System.Drawing.Size(50, 13);
            this.lblPrintTitle.TabIndex = 121;
            this.lblPrintTitle.Text = "Print title:";
            // 
            // chkPrintBlackWhite
            // 
            this.chkPrintBlackWhite.AutoSize = true;
            this.chkPrintBlackWhite.Location = new System.Drawing.Point(6, 6);
            this.chkPrintBlackWhite.Name = "chkPrintBlackWhite";
            this.chkPrintBlackWhite.Size = new System.Drawing.Size(168, 17);
            this.chkPrintBlackWhite.TabIndex = 10;
            this.chkPrintBlackWhite.Text = "Print charts in black-and-white";
            this.chkPrintBlackWhite.UseVisualStyleBackColor = true;
            // 
            // chkAntiAliasGraphics
            // 
            this.chkAntiAliasGraphics.AutoSize = true;
            this.chkAntiAliasGraphics.Location = new System.Drawing.Point(6, 50);
            this.chkAntiAliasGraphics.Name = "chkAntiAliasGraphics";
            this.chkAntiAliasGraphics.Size = new System.Drawing.Size(139, 17);
            this.chkAntiAliasGraphics.TabIndex = 12;
            this.chkAntiAliasGraphics.Text = "Anti-Alias chart graphics";
            this.chkAntiAliasGraphics.UseVisualStyleBackColor = true;
            // 
            // chkAntiAliasText
            // 
            this.chkAntiAliasText.AutoSize = true;
            this.chkAntiAliasText.Location = new System.Drawing.Point(6, 28);
            this.chkAntiAliasText.Name = "chkAntiAliasText";
            this.chkAntiAliasText.Size = new System.Drawing.Size(116, 17);
            this.chkAntiAliasText.TabIndex = 11;
            this.chkAntiAliasText.Text = "Anti-Alias chart text";
            this.chkAntiAliasText.UseVisualStyleBackColor = true;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.chkDisplayPCBTemperature);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(483, 285);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Troubleshooting";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // chkDisplayPCBTemperature
            // 
            this.chkDisplayPCBTemperature.AutoSize = true;
            this.chkDisplayPCBTemperature.Location = new System.Drawing.Point(6, 6);
            this.chkDisplayPCBTemperature.Name = "chkDisplayPCBTemperature";
            this.chkDisplayPCBTemperature.Size = new System.Drawing.Size(147, 17);
            this.chkDisplayPCBTemperature.TabIndex = 0;
            this.chkDisplayPCBTemperature.Text = "Display PCB Temperature";
            this.chkDisplayPCBTemperature.UseVisualStyleBackColor = true;
            this.chkDisplayPCBTemperature.CheckedChanged += new System.EventHandler(this.chkDisplayPCBTemperature_CheckedChanged);
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.chkbxWorkingDirectory);
            this.tabPage3.Controls.Add(this.chkWarnOnNewSWVer);
            this.tabPage3.Controls.Add(this.chkWarnOnJaggies);
            this.tabPage3.Controls.Add(this.chkWarnOnCDNoDischargeEndConditions);
            this.tabPage3.Controls.Add(this.chkWarnOnPowerProfileHoldTime);
            this.tabPage3.Controls.Add(this.chkWarnOnMultipleDischargeSampleRate);
            this.tabPage3.Controls.Add(this.chkWarnOnDutyCycleSampleRate);
            this.tabPage3.Controls.Add(this.chkWarnOnHighCurrentLowVoltage);
            this.tabPage3.Controls.Add(this.chkWarnOnTestAmpsTooHigh);
            this.tabPage3.Controls.Add(this.chkWarnOnCutoffVTooLow);
            this.tabPage3.Controls.Add(this.chkWarnOnBatterySpecs);
            this.tabPage3.Location = new System.Drawing.Point(4, 22);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage3.Size = new System.Drawing.Size(483, 285);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "Active Warnings";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // chkWarnOnNewSWVer
            // 
            this.chkWarnOnNewSWVer.AutoSize = true;
            this.chkWarnOnNewSWVer.Location = new System.Drawing.Point(5, 3);
            this.chkWarnOnNewSWVer.Name = "chkWarnOnNewSWVer";
            this.chkWarnOnNewSWVer.Size = new System.Drawing.Size(335, 17);
            this.chkWarnOnNewSWVer.TabIndex = 9;
            this.chkWarnOnNewSWVer.Text = "Notify me about a new Software version available at program start";
            this.chkWarnOnNewSWVer.UseVisualStyleBackColor = true;
            // 
            // chkWarnOnJaggies
            // 
            this.chkWarnOnJaggies.AutoSize = true;
            this.chkWarnOnJaggies.Location = new System.Drawing.Point(5, 210);
            this.chkWarnOnJaggies.Name = "chkWarnOnJaggies";
            this.chkWarnOnJaggies.Size = new System.Drawing.Size(234, 17);
            this.chkWarnOnJaggies.TabIndex = 10;
            this.chkWarnOnJaggies.Text = "Display warning when discharge line is noisy";
            this.chkWarnOnJaggies.UseVisualStyleBackColor = true;
            // 
            // chkWarnOnCDNoDischargeEndConditions
            // 
            this.chkWarnOnCDNoDischargeEndConditions.AutoSize = true;
            this.chkWarnOnCDNoDischargeEndConditions.Location = new System.Drawing.Point(5, 187);
            this.chkWarnOnCDNoDischargeEndConditions.Name = "chkWarnOnCDNoDischargeEndConditions";
            this.chkWarnOnCDNoDischargeEndConditions.Size = new System.Drawing.Size(437, 17);
            this.chkWarnOnCDNoDischargeEndConditions.TabIndex = 8;
            this.chkWarnOnCDNoDischargeEndConditions.Text = "Display warning when Discharge Phase has no terminal conditions in Charge Discharg" +
    "e";
            this.chkWarnOnCDNoDischargeEndConditions.UseVisualStyleBackColor = true;
            // 
            // chkWarnOnPowerProfileHoldTime
            // 
            this.chkWarnOnPowerProfileHoldTime.AutoSize = true;
            this.chkWarnOnPowerProfileHoldTime.Location = new System.Drawing.Point(5, 164);
            this.chkWarnOnPowerProfileHoldTime.Name = "chkWarnOnPowerProfileHoldTime";
            this.chkWarnOnPowerProfileHoldTime.Size = new System.Drawing.Size(292, 17);
            this.chkWarnOnPowerProfileHoldTime.TabIndex = 7;
            this.chkWarnOnPowerProfileHoldTime.Text = "Display warning when Power Profile Hold Time is too low";
            this.chkWarnOnPowerProfileHoldTime.UseVisualStyleBackColor = true;
            // 
            // chkWarnOnMultipleDischargeSampleRate
            // 
            this.chkWarnOnMultipleDischargeSampleRate.AutoSize = true;
            this.chkWarnOnMultipleDischargeSampleRate.Location = new System.Drawing.Point(5, 141);
            this.chkWarnOnMultipleDischargeSampleRate.Name = "chkWarnOnMultipleDischargeSampleRate";
            this.chkWarnOnMultipleDischargeSampleRate.Size = new System.Drawing.Size(323, 17);
            this.chkWarnOnMultipleDischargeSampleRate.TabIndex = 6;
            this.chkWarnOnMultipleDischargeSampleRate.Text = "Display warning when Multiple Discharge sample rate is too low";
            this.chkWarnOnMultipleDischargeSampleRate.UseVisualStyleBackColor = true;
            // 
            // chkWarnOnDutyCycleSampleRate
            // 
            this.chkWarnOnDutyCycleSampleRate.AutoSize = true;
            this.chkWarnOnDutyCycleSampleRate.Location = new System.Drawing.Point(5, 118);
            this.chkWarnOnDutyCycleSampleRate.Name = "chkWarnOnDutyCycleSampleRate";
            this.chkWarnOnDutyCycleSampleRate.Size = new System.Drawing.Size(287, 17);
            this.chkWarnOnDutyCycleSampleRate.TabIndex = 5;
            this.chkWarnOnDutyCycleSampleRate.Text = "Display warning when Duty Cycle sample rate is too low";
            this.chkWarnOnDutyCycleSampleRate.UseVisualStyleBackColor = true;
            // 
            // chkWarnOnHighCurrentLowVoltage
            // 
            this.chkWarnOnHighCurrentLowVoltage.AutoSize = true;
            this.chkWarnOnHighCurrentLowVoltage.Location = new System.Drawing.Point(5, 95);
            this.chkWarnOnHighCurrentLowVoltage.Name = "chkWarnOnHighCurrentLowVoltage";
            this.chkWarnOnHighCurrentLowVoltage.Size = new System.Drawing.Size(470, 17);
            this.chkWarnOnHighCurrentLowVoltage.TabIndex = 4;
            this.chkWarnOnHighCurrentLowVoltage.Text = "Display warning when internal resistance is significant due to high test current o" +
    "n a low voltage";
            this.chkWarnOnHighCurrentLowVoltage.UseVisualStyleBackColor = true;
            // 
            // chkWarnOnTestAmpsTooHigh
            // 
            this.chkWarnOnTestAmpsTooHigh.AutoSize = true;
            this.chkWarnOnTestAmpsTooHigh.Location = new System.Drawing.Point(5, 72);
            this.chkWarnOnTestAmpsTooHigh.Name = "chkWarnOnTestAmpsTooHigh";
            this.chkWarnOnTestAmpsTooHigh.Size = new System.Drawing.Size(313, 17);
            this.chkWarnOnTestAmpsTooHigh.TabIndex = 3;
            this.chkWarnOnTestAmpsTooHigh.Text = "Display warning when test amps is higher than recommended";
            this.chkWarnOnTestAmpsTooHigh.UseVisualStyleBackColor = true;
            // 
            // chkWarnOnCutoffVTooLow
            // 
            this.chkWarnOnCutoffVTooLow.AutoSize = true;
            this.chkWarnOnCutoffVTooLow.Location = new System.Drawing.Point(5, 49);
            this.chkWarnOnCutoffVTooLow.Name = "chkWarnOnCutoffVTooLow";
            this.chkWarnOnCutoffVTooLow.Size = new System.Drawing.Size(244, 17);
            this.chkWarnOnCutoffVTooLow.TabIndex = 2;
            this.chkWarnOnCutoffVTooLow.Text = "Display warning when cutoff voltage is too low";
            this.chkWarnOnCutoffVTooLow.UseVisualStyleBackColor = true;
            // 
            // chkWarnOnBatterySpecs
            // 
            this.chkWarnOnBatterySpecs.AutoSize = true;
            this.chkWarnOnBatterySpecs.Location = new System.Drawing.Point(5, 26);
            this.chkWarnOnBatterySpecs.Name = "chkWarnOnBatterySpecs";
            this.chkWarnOnBatterySpecs.Size = new System.Drawing.Size(285, 17);
            this.chkWarnOnBatterySpecs.TabIndex = 1;
            this.chkWarnOnBatterySpecs.Text = "Display battery usage warning when starting a new test";
            this.chkWarnOnBatterySpecs.UseVisualStyleBackColor = true;
            // 
            // chkbxWorkingDirectory
            // 
            this.chkbxWorkingDirectory.AutoSize = true;
            this.chkbxWorkingDirectory.Location = new System.Drawing.Point(5, 232);
            this.chkbxWorkingDirectory.Name = "chkbxWorkingDirectory";
            this.chkbxWorkingDirectory.Size = new System.Drawing.Size(215, 17);
            this.chkbxWorkingDirectory.TabIndex = 11;
            this.chkbxWorkingDirectory.Text = "Display working directory change popup";
            this.chkbxWorkingDirectory.UseVisualStyleBackColor = true;
            // 
            // frmPrefs
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(494, 382);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.btnDefaults);
            this.Controls.Add(this.btnExport);
            this.Controls.Add(this.btnImport);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmPrefs";
            this.Text = "Preferences";
            this.Controls.SetChildIndex(this.btnImport, 0);
            this.Controls.SetChildIndex(this.btnExport, 0);
            this.Controls.SetChildIndex(this.btnDefaults, 0);
            this.Controls.SetChildIndex(this.panel1, 0);
            this.Controls.SetChildIndex(this.btnApply, 0);
            this.Controls.SetChildIndex(this.btnCancel, 0);
            this.Controls.SetChildIndex(this.btnOK, 0);
            ((System.ComponentModel.ISupportInitialize)(this.nUDAudioPeriod)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.tabControl.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.tabPage4.ResumeLayout(false);
            this.tabPage4.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.tabPage3.ResumeLayout(false);
            this.tabPage3.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        #endregion
    }
}

/*
 * Event handlers and dialog entry points for the test configuration form. Button, combo box and
 * check box handlers change the ranges, units, labels and enabled state of related controls as the
 * user edits a test, and several of them then call EstimatedTimeUpdate for the selected test type.
 * Most combo handlers do nothing while m_CodeUpdating is above zero, so changes the code makes
 * while filling the form do not start the suggestion logic. The two ShowDialog overloads set the
 * engine, test data and mode flags, call OnPopulateForm and then show the form modally. FromDialog
 * reads the edited values back into a new TestInfo.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.Diagnostics;
using C1.Win.C1Input;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;

namespace IXMENEX
{
    internal partial class frmNewTest : frmOKCancelApplyBase
    {
        /// <summary>
        /// Runs CalcValues(false) first. If the selected battery type name is the power-supply or
        /// solar-panel name, capacity and cell count are fixed at 1 and both controls are disabled.
        /// This handler never enables them again when another type is chosen.
        /// </summary>
        private void btnDetect_Click(object sender, EventArgs e)
        {
            CalcValues(false);
            // Check battery type to see if it is a powersuplpy.
            Battery battery = new Battery(BatteryType.PowerSupply);
            // These Battery instances only supply the display names that the selected combo text
            // is compared against.
            Battery solarBattery = new Battery(BatteryType.SolarPanel);

            // The selected item is compared by its ToString text, so this line expects an item to
            // be selected.
            if (cboBatteryType.SelectedItem.ToString().Equals(battery.BatteryTypeName) ||
               cboBatteryType.SelectedItem.ToString().Equals(solarBattery.BatteryTypeName))
            {
                udCapacity.Value = 1;
                udCells.Value = 1;

                // uneditable
                udCapacity.Enabled = false;
                udCells.Enabled = false;
            }
        }

        /// <summary>
        /// The four suggest buttons share suggestTestCurrent and differ only in which up-down
        /// control receives the suggested current.
        /// </summary>
        private void btnSuggestCurrent_Click(object sender, EventArgs e)
        {
            suggestTestCurrent(udDischargeTestAmps);
        }

        private void btnSuggestMissionCurrent_Click(object sender, EventArgs e)
        {
            suggestTestCurrent(udMissionProfileAvgCurrent);
        }

        private void btnSuggestQuickTestCurrent_Click(object sender, EventArgs e)
        {
            suggestTestCurrent(udQuickTestAmps);
        }

        private void btnSuggestTimedDischargeCurrent_Click(object sender, EventArgs e)
        {
            suggestTestCurrent(nUDTDTestAmps);
        }

        /// <summary>
        /// Sets the mission threshold range for the chosen threshold type and proposes 80% of the
        /// full amount. For example, with capacity 10 and voltage 12: Percentage gives range 50–100
        /// and value 80; MinAh gives range 0–10 and value 8; MinWattHrs gives range 0–125 (10 ×
        /// 12.5) and value 96 (10 × 12 × 0.8).
        /// </summary>
        private void btnSuggestThreshold_Click(object sender, EventArgs e)
        {
            ParamType type = (ParamType)((ComboItem)cboMissionThresholdType.SelectedItem).Value;
            // A type not listed in the switch leaves the range unchanged, and 0 is passed to
            // SetUpDownValue.
            double newValue = 0;
            switch (type)
            {
                case ParamType.Percentage:
                    udMissionThreshold.Minimum = 50.0M;
                    udMissionThreshold.Maximum = 100.0M;
                    newValue = 80.0;
                    break; 
                case ParamType.MinAh:
                    udMissionThreshold.Minimum = 0.0M;
                    udMissionThreshold.Maximum = udCapacity.Value;
                    newValue = (double)udCapacity.Value * 0.8;
                    break; 
                case ParamType.MinWattHrs:
                    udMissionThreshold.Minimum = 0.0M;
                    udMissionThreshold.Maximum = udCapacity.Value * (udVoltage.Value + 0.5M);
                    newValue = (double)(udCapacity.Value * udVoltage.Value * 0.8M);
                    break;
                default:
                    break;
            }

            // The range is set before this call, so the suggested value is applied against the new
            // bounds.
            SetUpDownValue(udMissionThreshold, (decimal)newValue);
        }

        /// <summary>
        /// With no selected profile, switching the threshold type applies the suggested threshold.
        /// With a profile, the range, decimal places and value come from the profile's stored
        /// threshold for that type. Here MinAh and MinWattHrs use the fixed maxima 999 and 8000
        /// rather than limits derived from capacity and voltage.
        /// </summary>
        private void cboMissionThresholdType_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Skipped while the form is being filled by code, so loading a profile does not
                // overwrite its values.
                if (m_CodeUpdating > 0) return;

                if (m_SelectedProfile == null)
                {
                    btnSuggestThreshold_Click(this, EventArgs.Empty);
                }
                else
                {
                    ParamType type = (ParamType)((ComboItem)cboMissionThresholdType.SelectedItem).Value;
                    switch (type)
                    {
                        case ParamType.Percentage:
                            udMissionThreshold.Maximum = 100;
                            udMissionThreshold.Minimum = 50;
                            udMissionThreshold.DecimalPlaces = 1;
                            // Assigning a NumericUpDown value outside its Minimum–Maximum range
                            // throws ArgumentOutOfRangeException. The catch below hands that to
                            // Program.ErrorHandler.
                            udMissionThreshold.Value = (decimal)m_SelectedProfile.DischargePercent;
                            break;
                        case ParamType.MinAh:
                            udMissionThreshold.Maximum = 999;
                            udMissionThreshold.Minimum = 0.0M;
                            udMissionThreshold.DecimalPlaces = 3;
                            udMissionThreshold.Value = (decimal)m_SelectedProfile.DischargeMinAh;
                            break;
                        case ParamType.MinWattHrs:
                            udMissionThreshold.Maximum = 8000;
                            udMissionThreshold.Minimum = 0.0M;
                            udMissionThreshold.DecimalPlaces = 2;
                            udMissionThreshold.Value = (decimal)m_SelectedProfile.DischargeMinWattHrs;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
        }

        /// <summary>
        /// Changes the input label and unit text to match the duty-cycle load mode: Current with
        /// Amps, Resistance with Ohms, or Power with Watts.
        /// </summary>
        private void cboDutyCycleType_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (m_CodeUpdating > 0) return;

                ParamType type = (ParamType)((ComboItem)cboDutyCycleType.SelectedItem).Value;
                switch (type)
                {
                    case ParamType.Current:
                        lblDutyCycleInput.Text = "Current";
                        lblDutyCycleUnit.Text = "Amps";
                        break;
                    case ParamType.Resistance:
                        lblDutyCycleInput.Text = "Resistance";
                        lblDutyCycleUnit.Text = "Ohms";
                        break;
                    case ParamType.Power:
                        lblDutyCycleInput.Text = "Power";
                        lblDutyCycleUnit.Text = "Watts";
                        break;
                }
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }

            // This line runs after the labels change or after an exception is caught. It does not
            // run after the early return for m_CodeUpdating, because that return leaves the whole
            // method.
            if (m_TestTypeSelector != null)
                EstimatedTimeUpdate((TestType)m_TestTypeSelector.SelectedTestType);
        }

        /// <summary>
        /// If the help topic fails to open, the error is caught and the user is not told.
        /// </summary>
        private void HelpButton_Click(object sender, EventArgs e)
        {
            try
            {
                Program.g_CBAHelp.ShowTopic(this, "Test_Configuration");
            }
            catch (Exception ex)
            {
                string s = ex.Message;
            }
        }

        private void cboppGraphType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Voltage notes can be chosen only for the Watts graph type.
            chkShowVoltageNotes.Enabled = GraphType.Watts == (GraphType)((ComboItem)cboppGraphType.SelectedItem).Value;
            // The check state follows the enabled state, so switching to Watts turns notes on and
            // switching away turns them off.
            chkShowVoltageNotes.Checked = chkShowVoltageNotes.Enabled;
        }

        /// <summary>
        /// Derives an initial resistance for the quick test from a saved test file. The rest value
        /// is the second attribute of the first sample. The load value and load current are the
        /// second and third attributes of the sample whose first attribute equals the test length.
        /// Resistance = (rest − load) / loadAmps; for example, rest 12.6, load 12.1 and 5 A give
        /// 0.1.
        /// </summary>
        private void qtbtnLoad_Click(object sender, EventArgs e)
        {
            // A zero test length is rejected before the file dialog opens.
            if (nUDqtTestLength.Value == 0)
            {
                MessageBox.Show("Please enter a Test Length greater than zero", "Error!", MessageBoxButtons.OK);
                return;
            }

            try
            {
                this.Cursor = Cursors.WaitCursor;

                // The dialog is created on first use and kept in _openFileDialog for later loads.
                if (_openFileDialog == null)
                {
                    _openFileDialog = new OpenFileDialog();
                }

                // FileName is cleared so that the previous selection is not preselected.
                _openFileDialog.FileName = "";
                _openFileDialog.InitialDirectory = RetrieveOpenFileDirectory();
                _openFileDialog.AddExtension = true;
                _openFileDialog.CheckFileExists = true;
                _openFileDialog.DefaultExt = Branding.Instance.GetTestFileExt;
                _openFileDialog.Filter = Branding.Instance.GetAllBTFilenameFilters + "|All files(*.*)|*.*";
                _openFileDialog.FilterIndex = 0;
                DialogResult res = _openFileDialog.ShowDialog(this);
                // Cancel leaves the method. The finally block still restores the cursor.
                if(res == DialogResult.Cancel)
                {
                    return;
                }
            }
            catch (Exception ex)
            { Program.ErrorHandler(ex); }
            finally
            {
                // Runs on every path out of the try block, including the cancel return.
                this.Cursor = Cursors.Default;
            }

            XmlDocument doc = new XmlDocument();
            doc.Load(_openFileDialog.FileName);

            // The test data is expected under a root element named CBATest.
            XmlNode childNode = doc.SelectSingleNode("/CBATest");

            string zCurve = null;
            XmlNode records = null;
            double resistance = 0;

            // Looks for Samples among the children of the first child of the root's last child. If
            // more than one node is named Samples, the last one found is kept.
            foreach (XmlNode childChild in childNode.LastChild.FirstChild.ChildNodes)
            {
                if (childChild.Name == "Samples")
                {
                    zCurve = childChild.Value;
                    records = childChild;
                }
            }

            resistance = 0;

            decimal testLength = nUDqtTestLength.Value;
            // The test length is measured against the number of sample records, so a length longer
            // than the recording is rejected.
            if (testLength > records.ChildNodes.Count)
            {
                MessageBox.Show("Please enter a smaller Test Length!", "Error!", MessageBoxButtons.OK);
                return;
            }

            double rest = double.Parse(records.FirstChild.Attributes[1].Value);
            double load = 0;
            double loadAmps = 1;

            foreach (XmlNode node in records.ChildNodes)
            {
                // Each sample's first attribute is parsed as an integer and compared with the test
                // length, and the loop stops at the first match. If nothing matches, load stays 0
                // and loadAmps stays 1, so the resistance equals the rest value.
                if (Int32.Parse(node.Attributes[0].Value.ToString()) == nUDqtTestLength.Value)
                {
                    load = double.Parse(node.Attributes[1].Value);
                    loadAmps = double.Parse(node.Attributes[2].Value);
                    break;
                }
            }
            // A zero or negative current skips the division and leaves resistance at 0.
            if (loadAmps > 0)
            { resistance = (rest - load) / loadAmps; }

            // The resistance is converted to decimal. A value outside the control's range throws
            // ArgumentOutOfRangeException.
            nUDqtInitialResistance.Value = (decimal)resistance;

        }

        private void chkcdMaxDischargeTime_CheckedChanged(object sender, EventArgs e)
        {
            // Each of these check box handlers enables or disables the limit input (and its unit
            // combo, where there is one) to match its check box.
            nUDcdMaxDischargeSeconds.Enabled = chkcdMaxDischargeTime.Checked;
        }

        private void chkcdCutoffEnabled_CheckedChanged(object sender, EventArgs e)
        {
            // Follows the state of chkcdCutoffVEnabled.
            updcdCutoffV.Enabled = chkcdCutoffVEnabled.Checked;
        }

        private void chkcdMaxCharge_CheckedChanged(object sender, EventArgs e)
        {
            // The unit combo is switched together with the value so that a disabled limit cannot
            // have its unit changed.
            nUDcdMaxCharge.Enabled = chkcdMaxCharge.Checked;
            cboMaxChargeUnits.Enabled = chkcdMaxCharge.Checked;
        }

        private void chkcdMinChargeAmps_CheckedChanged(object sender, EventArgs e)
        {
            nUDcdMinChargeAmps.Enabled = chkcdMinChargeAmps.Checked;
        }

        public void chkMonitorMaxChargeDurEnabled_CheckedChanged(object sender, EventArgs e)
        {
            updMonitorMaxChargeDur.Enabled = chkMonitorMaxChargeDurEnabled.Checked;
            cboMonitorMaxChargeDurUnit.Enabled = chkMonitorMaxChargeDurEnabled.Checked;
        }

        public void chkMonitorStopChargeExceedingEnabled_CheckedChanged(object sender, EventArgs e)
        {
            updMonitorStopChargeExceeding.Enabled = chkMonitorStopChargeExceeding.Checked;
        }

        public void chkMonitorCutoffCurrentEnabled_CheckedChanged(object sender, EventArgs e)
        {
            updMonitorCutoffCurrent.Enabled = chkMonitorCutoffCurrentEnabled.Checked;
        }

        public void chkDutyCycleMaxCycles_CheckedChanged(object sender, EventArgs e)
        {
            // The duty-cycle cycle limit is the only check box handler here that also calls
            // EstimatedTimeUpdate, and only when a test type selector exists.
            updDutyCycleMaxCycles.Enabled = chkDutyCycleMaxCycles.Checked;
            if (m_TestTypeSelector != null)
                EstimatedTimeUpdate((TestType)m_TestTypeSelector.SelectedTestType);
        }

        public void chkConstantPowerStopTestAfter_CheckedChanged(object sender, EventArgs e)
        {
            updConstantPowerStopTestAfter.Enabled = chkConstantPowerStopTestAfter.Checked;
            cboConstantPowerStopTestAfter.Enabled = chkConstantPowerStopTestAfter.Checked;
        }

        public void chkConstantResistanceStopTestAfter_CheckedChanged(object sender, EventArgs e)
        {
            updConstantResistanceStopTestAfter.Enabled = chkConstantResistanceStopTestAfter.Checked;
            cboConstantResistanceStopTestAfter.Enabled = chkConstantResistanceStopTestAfter.Checked;
        }

        private void licenseLink_Click(object sender, EventArgs e)
        {
            try
            {
                // Opens the target in currentLink through the shell, so the system's default
                // handler for that target starts it. Any failure is ignored.
                Process myProcess = new Process();
                myProcess.StartInfo.UseShellExecute = true;
                myProcess.StartInfo.FileName = currentLink;
                myProcess.Start();
            }
            catch(Exception)
            {
            }
        }
        
        private void WarningLink2_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // Same as licenseLink_Click, but opens currentLink2.
                Process myProcess = new Process();
                myProcess.StartInfo.UseShellExecute = true;
                myProcess.StartInfo.FileName = currentLink2;
                myProcess.Start();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Centers the link in pnlWarning, shifted right by LINK_IMAGE_OFFSET, and places its icon
        /// that same offset to the left, so link and icon are centered as a pair. For example, a
        /// panel 400 wide and a link 200 wide put the link at 100 + offset and the icon at 100.
        /// </summary>
        private void WarningLink_SizeChanged(object sender, System.EventArgs e)
        {
            int middle = pnlWarning.Bounds.Width / 2;
            int middlel = (WarningLink.Bounds.Width) / 2;
            WarningLink.SetBounds(middle - middlel + LINK_IMAGE_OFFSET, WarningLink.Bounds.Y, WarningLink.Bounds.Width, WarningLink.Bounds.Height);
            LinkPicture.SetBounds(WarningLink.Location.X - LINK_IMAGE_OFFSET, LinkPicture.Location.Y, LinkPicture.Width, LinkPicture.Height);
           
        }

        /// <summary>
        /// Same centering as WarningLink_SizeChanged, for the second link and its icon.
        /// </summary>
        private void WarningLink2_SizeChanged(object sender, System.EventArgs e)
        {
            int middle = pnlWarning.Bounds.Width / 2;
            int middlel = (WarningLink2.Bounds.Width) / 2;
            WarningLink2.SetBounds(middle - middlel + LINK_IMAGE_OFFSET, WarningLink2.Bounds.Y, WarningLink2.Bounds.Width, WarningLink2.Bounds.Height);
            Link2Picture.SetBounds(WarningLink2.Location.X - LINK_IMAGE_OFFSET, Link2Picture.Location.Y, Link2Picture.Width, Link2Picture.Height);
        }

        private void cboMaxChargeUnits_SelectedIndexChanged(object sender, EventArgs e)
        {
            // All four unit combo handlers pass their combo and its paired value control to the
            // shared overload below.
            cboMaxChargeUnits_SelectedIndexChanged(cboMaxChargeUnits, nUDcdMaxCharge);
        }

        private void cboMonitorChargeCheckUnit_SelectIndexChanged(object sender, EventArgs e)
        {
            cboMaxChargeUnits_SelectedIndexChanged(cboMonitorMaxChargeDurUnit, updMonitorMaxChargeDur);
        }

        private void cboConstantPowerStopTestAfter_SelectIndexChanged(object sender, EventArgs e)
        {
            cboMaxChargeUnits_SelectedIndexChanged(cboConstantPowerStopTestAfter, updConstantPowerStopTestAfter);
        }

        private void cboConstantResistanceStopTestAfter_SelectIndexChanged(object sender, EventArgs e)
        {
            cboMaxChargeUnits_SelectedIndexChanged(cboConstantResistanceStopTestAfter, updConstantResistanceStopTestAfter);
        }

        /// <summary>
        /// AmpHrs gives three decimals in 0.001 steps. Minutes or Seconds truncate the value and
        /// use whole steps; for example, 12.75 becomes 12. Any other unit text leaves the control
        /// as it is. Nothing changes during code updates or when no item is selected.
        /// </summary>
        private void cboMaxChargeUnits_SelectedIndexChanged(ComboBox cboUnit, NumericUpDown updMaxCharge)
        {
            if (m_CodeUpdating == 0 && cboUnit.SelectedItem != null)
            {
                if (cboUnit.SelectedItem.ToString().Equals("AmpHrs", StringComparison.OrdinalIgnoreCase))
                {
                    updMaxCharge.Increment = 0.001M;
                    updMaxCharge.DecimalPlaces = 3;
                }
                else if (cboUnit.SelectedItem.ToString().Equals("Minutes", StringComparison.OrdinalIgnoreCase) || cboUnit.SelectedItem.ToString().Equals("Seconds", StringComparison.OrdinalIgnoreCase))
                {
                    // The value is truncated before DecimalPlaces is set to 0, because
                    // DecimalPlaces changes only the display. Without this step the stored value
                    // could keep its fraction.
                    updMaxCharge.Value = Decimal.Truncate(updMaxCharge.Value);
                    updMaxCharge.Increment = 1;
                    updMaxCharge.DecimalPlaces = 0;
                }
            }
        }

        private void cboMDUnits_SelectedIndexChanged(object sender, EventArgs e)
        {
            // With nothing selected, "Amps" is selected first. Setting SelectedIndex raises
            // SelectedIndexChanged, so this handler runs again inside itself before the outer call
            // continues.
            if (cboMDUnits.SelectedItem == null)
                cboMDUnits.SelectedIndex = cboMDUnits.Items.IndexOf("Amps");

            MdtGuiSetPowerString(cboMDUnits.SelectedItem.ToString());
        }

        private void nUDcdMaxCharge_EnabledChanged(object sender, EventArgs e)
        {
                // Keeps the unit combo's enabled state in step with its value control, whatever
                // changed it.
                cboMaxChargeUnits.Enabled = nUDcdMaxCharge.Enabled;
        }

        /// <summary>
        /// Uses the working directory from the application settings. If that is empty or does not
        /// exist, it uses the user's Personal folder, or the "CBA" folder inside it when that
        /// exists. Errors are logged, and the directory chosen so far is returned.
        /// </summary>
        private String RetrieveOpenFileDirectory()
        {
            String directory = Program.g_AppSettings.WorkingDirectory;
            try
            {
                if (String.IsNullOrEmpty(directory) || !System.IO.Directory.Exists(directory))
                {
                    directory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    String newDirectory = Path.Combine(directory, "CBA");
                    directory = System.IO.Directory.Exists(newDirectory) ? newDirectory : directory;
                }
            }
            catch (Exception e)
            {
                Program.g_Logger.WriteLine(ErrorLevel.ERROR, e.ToString());
            }
            return directory;
        }

        private void btnMDImport_Click(object sender, EventArgs e)
        {
            // The import form is owned by this form and receives the current engine before it is
            // shown modally.
            m_Import.Owner = this;
            m_Import.setEngine(m_NullableEngine);
            m_Import.ShowDialog();
        }

        private void ofdMDImport_FileOk(object sender, CancelEventArgs e)
        {
            // Raises importChanged for any subscribers once the file dialog is accepted. With no
            // subscribers, nothing is raised.
            if (importChanged != null)
                importChanged(this, new EventArgs());
        }

        private void cboTDDischargeUnits_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The starting capacity input is enabled only for the Percent unit. The lines after
            // this reset the layout to the non-percent form; the switch then adjusts it for the
            // chosen unit.
            nUDTDStartingCapacity.Enabled = cboTDDischargeUnits.SelectedItem.ToString().Equals(TestInfo.TimedDischargeTestTypeData.unitType.Percent.ToString(), StringComparison.OrdinalIgnoreCase);
            tbTDDischargeCapacity.Visible = false;
            lblTDEnd.Text = "Duration:";
            lblTDAH.Visible = false;
            lblTDCTBD.Visible = false;
            lblTDStart.Visible = false;
            lblTDStartUnitId.Visible = false;
            nUDTDStartingCapacity.Visible = false;
            nUDTDDuration.DecimalPlaces = 2;

            // The combo items are TimedDischargeTestTypeData.unitType values, so SelectedItem is
            // cast straight to the enum.
            switch ((TestInfo.TimedDischargeTestTypeData.unitType)cboTDDischargeUnits.SelectedItem)
            {
                case TestInfo.TimedDischargeTestTypeData.unitType.AmpHours:
                    nUDTDDuration.Minimum = 0.001M;
                    nUDTDDuration.Maximum = 9999999.9M;
                    break;
                case TestInfo.TimedDischargeTestTypeData.unitType.Seconds:
                // Seconds and Minutes share the same range and show whole numbers only.
                case TestInfo.TimedDischargeTestTypeData.unitType.Minutes:
                    nUDTDDuration.Minimum = 0.001M;
                    nUDTDDuration.Maximum = 9999999.9M;
                    nUDTDDuration.DecimalPlaces = 0;
                    break;
                case TestInfo.TimedDischargeTestTypeData.unitType.WattHours:
                    nUDTDDuration.Minimum = 0.001M;
                    nUDTDDuration.Maximum = 9999999.9M;
                    break;
                // Percent changes the label to an ending percentage, limits it to 1–100 and shows
                // the starting capacity group that was hidden above.
                case TestInfo.TimedDischargeTestTypeData.unitType.Percent:
                    lblTDEnd.Text = "Ending Percentage:";
                    nUDTDDuration.Minimum = 1.0M;
                    nUDTDDuration.Maximum = 100.0M;

                    tbTDDischargeCapacity.Visible = true;
                    lblTDAH.Visible = true;
                    lblTDCTBD.Visible = true;
                    lblTDStart.Visible = true;
                    lblTDStartUnitId.Visible = true;
                    nUDTDStartingCapacity.Visible = true;
                    break;
            }

            // The discharge capacity text is calculated from udCapacity only when the timed
            // discharge test is selected with the Percent unit. In every other case it shows
            // "0.00".
            if (!m_TestTypeSelector.AreAllTestTypesDisabled() && m_TestTypeSelector.SelectedTestType != null && (TestType)m_TestTypeSelector.SelectedTestType == TestType.TimedDischarge && (TestInfo.TimedDischargeTestTypeData.unitType)cboTDDischargeUnits.SelectedItem == TestInfo.TimedDischargeTestTypeData.unitType.Percent)
                tbTDDischargeCapacityUpdateWithCapacity((double)udCapacity.Value);
            else
                tbTDDischargeCapacity.Text = "0.00";

            if (m_TestTypeSelector != null)
                EstimatedTimeUpdate((TestType)m_TestTypeSelector.SelectedTestType);
        }

        /// <summary>
        /// For an AMP2PC device, counts how many of the three engines are EngineAMP2PC and adds up
        /// their Units. That engine count (1–3) and unit count (1–12) choose the two images, and
        /// any other count, zero included, shows the Fail image. The wattage label allows 500 W per
        /// unit; for example, engines with 3 and 4 units give count 2, ampcount 7 and "3500W".
        /// </summary>
        private void handleAIUGraphics()
        {
            // amp2pc
            if (_IsAMP2PC())
            {
                AIUsImage.Visible = true;
                AmplifiersImage.Visible = true;
                pbAmplifier.Visible = false;

                int count = 0;
                int ampcount = 0; 
                if (NullableEngine1 != null && NullableEngine1 is EngineAMP2PC)
                    {
                        count = count + 1;
                        ampcount = ampcount + ((EngineAMP2PC) NullableEngine1).Units;
                    }
                if (NullableEngine2 != null && NullableEngine2 is EngineAMP2PC)
                    {
                        count = count + 1;
                        ampcount = ampcount + ((EngineAMP2PC)NullableEngine2).Units;
                    }
                if (NullableEngine3 != null && NullableEngine3 is EngineAMP2PC)
                    {
                        count = count + 1;
                        ampcount = ampcount + ((EngineAMP2PC)NullableEngine3).Units;
                    }
                switch (count)
                {
                    case 1:
                        AIUsImage.Image = global::IXMENEX.Properties.Resources.Amp2PC;
                        break;
                    case 2:
                        AIUsImage.Image = global::IXMENEX.Properties.Resources.Amp2PC_2;
                        break;
                    case 3:
                        AIUsImage.Image = global::IXMENEX.Properties.Resources.Amp2PC_3;
                        break;
                    default:
                        AIUsImage.Image = global::IXMENEX.Properties.Resources.Fail;  
                        break;
                }
                switch (ampcount)
                {
                    case 1:
                        AmplifiersImage.Image = global::IXMENEX.Properties.Resources.Amplifier1;
                        break;
                    case 2:
                        AmplifiersImage.Image = global::IXMENEX.Properties.Resources.Amplifier2;
                        break;
                    case 3:
                        AmplifiersImage.Image = global::IXMENEX.Properties.Resources.Amplifier3;
                        break;
                    case 4:
                        AmplifiersImage.Image = global::IXMENEX.Properties.Resources.Amplifier4;
                        break;
                    case 5:
                        AmplifiersImage.Image = global::IXMENEX.Properties.Resources.Amplifier5;
                        break;
                    case 6:
                        AmplifiersImage.Image = global::IXMENEX.Properties.Resources.Amplifier6;
                        break;
                    case 7:
                        AmplifiersImage.Image = global::IXMENEX.Properties.Resources.Amplifier7;
                        break;
                    case 8:
                        AmplifiersImage.Image = global::IXMENEX.Properties.Resources.Amplifier8;
                        break;
                    case 9:
                        AmplifiersImage.Image = global::IXMENEX.Properties.Resources.Amplifier9;
                        break;
                    case 10:
                        AmplifiersImage.Image = global::IXMENEX.Properties.Resources.Amplifier10;
                        break;
                    case 11:
                        AmplifiersImage.Image = global::IXMENEX.Properties.Resources.Amplifier11;
                        break;
                    case 12:
                        AmplifiersImage.Image = global::IXMENEX.Properties.Resources.Amplifier12;
                        break;
                    default:
                        AmplifiersImage.Image = global::IXMENEX.Properties.Resources.Fail;
                        break;
                }
                WattageLabel.Text = "Max Amplifier Wattage: " + Convert.ToString(ampcount * 500) + "W";
                AmpNumber.Text = "Number of Amplifiers: " + Convert.ToString(ampcount);
            }
            // not amp2pc
            else
            {
                // For any other device, the AMP2PC labels are cleared and the single amplifier
                // picture is shown instead.
                WattageLabel.Text = "";
                AmpNumber.Text = "";
                AIUsImage.Visible = false;
                AmplifiersImage.Visible = false;
                pbAmplifier.Visible = true;
            }
        }

        private void AmplifierChanged(object sender, EventArgs e)
        {
            // Both the button being unchecked and the one being checked raise this event. Only the
            // checked one continues.
            RadioButton button = (RadioButton)sender;
            if (!button.Checked)
            {
                return;
            }
            // these are just two checked changed events for the same
            // group of buttons, so handle a change.
            setMinTimes();
            
            handleAIUGraphics();

            // The no-amp image depends on the device. _IsCBA_HR is tested first, so a device
            // matching both tests gets the HR image.
            if (button.Name == radNoAmp.Name && _IsCBA_HR())
            {
                System.Drawing.Image img = IXMENEX.Properties.Resources.amplifier_0_HR;
                pbAmplifier.Image = img;
            }
            else if (button.Name == radNoAmp.Name && _IsCBAV())
            {                
                System.Drawing.Image img = IXMENEX.Properties.Resources.amplifier_0_cba5;
                pbAmplifier.Image = img;
            }
            else if (button.Name == radNoAmp.Name)
            {
                System.Drawing.Image img = IXMENEX.Properties.Resources.amplifier_0;
                pbAmplifier.Image = img;
            }
            else if (button.Name == rad1Amp.Name)
            {

                System.Drawing.Image img = IXMENEX.Properties.Resources.amplifier_1;
                pbAmplifier.Image = img;
            }
            else if (button.Name == rad2Amp.Name)
            {

                System.Drawing.Image img = IXMENEX.Properties.Resources.amplifier_2;
                pbAmplifier.Image = img;
            }
            else if (button.Name == rad2000Watt.Name)
            {
                System.Drawing.Image img = IXMENEX.Properties.Resources.amplifier_2000;
                pbAmplifier.Image = img;
            }
            else if (button.Name == rad4000Watt.Name)
            {
                // The 4000, 8000, 12000 and 16000 watt choices all use the same image.
                System.Drawing.Image img = IXMENEX.Properties.Resources.amplifier_8;
                pbAmplifier.Image = img;
            }
            else if (button.Name == rad8000Watt.Name)
            {
                System.Drawing.Image img = IXMENEX.Properties.Resources.amplifier_8;
                pbAmplifier.Image = img;
            }
            else if (button.Name == rad12000Watt.Name)
            {
                System.Drawing.Image img = IXMENEX.Properties.Resources.amplifier_8;
                pbAmplifier.Image = img;
            }
            else if (button.Name == rad16000Watt.Name)
            {
                System.Drawing.Image img = IXMENEX.Properties.Resources.amplifier_8;
                pbAmplifier.Image = img;
            }
            else
            {
                // A radio button not listed above is logged, and InvalidProgramException is thrown
                // out of the event handler.
                string err = string.Format("Invalid State: invalid radio button {0} selected.", button.Text);
                Program.g_Logger.WriteLine(ErrorLevel.ERROR, err);
                throw new InvalidProgramException(err);
            }
        }

        private void btnChooseFile_Click(object sender, EventArgs e)
        {
            // The selected test type is given to the parent before SaveAs. If SaveAs returns
            // false, Filename and the text box keep their previous values.
            m_Parent._testType = (TestType)m_TestTypeSelector.SelectedTestType;
            if (!m_Parent.SaveAs(true, true))
                return;
            Filename = m_Parent.Filename;
            // The text box shows the name only, without folder or extension.
            txtFileName.Text = Path.GetFileNameWithoutExtension(Filename);
        }

        private bool _IsCBA_HR()
        {
            // Each device check first requires an engine, then tests the device type before
            // casting, so the cast cannot fail.
            return (this.m_NullableEngine != null
            && this.m_NullableEngine.Device is DeviceMPUSB
            && ((DeviceMPUSB)m_NullableEngine.Device).IsCBA_HR());
        }
        
        private bool _IsCBAV()
        {
            return (this.m_NullableEngine != null
            && this.m_NullableEngine.Device is DeviceMPUSB
            && ((DeviceMPUSB)m_NullableEngine.Device).IsCBAV());
        }

        private bool _IsAMP2PC()
        {
            // Only the device type is checked here; no other method is called on it.
            return (this.m_NullableEngine != null
            && this.m_NullableEngine.Device is DeviceAMP2PC);
        }

        
        /// <summary>
        /// Opens the form for a test, with the mode flags supplied by the caller. Order matters:
        /// fields are set, the engine lists are filled, sample rates are read from the engine and
        /// setMinTimes runs. The battery warning may then appear, followed by InitForm, then
        /// OnPopulateForm, and last the modal ShowDialog, whose result is returned.
        /// </summary>
        public DialogResult ShowDialog(FrmCBAPanel parent, CBAEngine engine, bool enableTestType, bool newTestFile, TestInfo testInfo, List<string> testNames)
        {
            
            m_Parent = parent;
            m_NullableEngine = engine;
            // NullableEngine1 always mirrors m_NullableEngine; handleAIUGraphics reads it.
            NullableEngine1 = m_NullableEngine;

            m_bEnableTestType = enableTestType;
            m_bIsNewTestFile = newTestFile;
            m_TestNames = testNames;

            cboProfile.Visible = true;
            btnDelete.Visible = true;
            btnLock.Visible = true;
            lblProfile.Visible = true;
            pnlSelectCBA.Enabled = true;
            btnStart.Text = "&Start";

            if (testInfo != null)
            {
                m_TestInfo = testInfo;
                m_TestTypeData = testInfo.TypeData;
            }
            else
            {
                m_TestInfo = null;
                m_TestTypeData = null;
            }
            StartClicked = false;
            m_bTestProperties = false;
            m_VoltageCheckState = VoltageCheck.BatteryPluggedIn;
            btnStart.Select();
        
            _InitEngineSelectLists();

            // Sample rates come from the engine, so engine must not be null when this overload is
            // called.
            String[] sampleRates = m_NullableEngine.getValidSampleRates();
            cboSampleRate.DataSource = sampleRates;
            cbocdSampleRate.DataSource = cbocmSampleRate.DataSource = cboSampleRate.DataSource;

            List<string> nonMsRates = new List<string>();
            foreach (string rate in sampleRates)
            {
                // Hold time offers only rates whose text has no "ms"; for example, a rate text
                // such as "500ms" is left out.
                if (!rate.Contains("ms"))
                {
                    nonMsRates.Add(rate);
                }
            }
            cboppHoldTime.DataSource = nonMsRates.ToArray();
            setMinTimes();

            // The warning appears unless the user has disabled it and the application setting is
            // off. Once it has been shown, both settings are written from its check box, so they
            // end up opposite to each other.
            if (!Program.g_UserSettings.CheckBatterySpecsWarnDisabled || Program.g_AppSettings.WarnOnBatterySpecs)
            {
                frmWarningWithDisable frmWarning = new frmWarningWithDisable("Before testing a battery, double check all test parameters with the manufacturer's rated specifications for your battery.  Testing a battery with improper parameters (such as too much load current or discharging at too low of a cuttof voltage) can shorten the life of a battery, damage a battery, or in severe cases cause a fire.\n\nThe software does provide many suggestions for testing parameters, but it cannot be guaranteed that those suggestions are valid for your battery.\n\nFor more information see the manual and help file.");
                frmWarning.ShowDialog(this);
                Program.g_UserSettings.CheckBatterySpecsWarnDisabled = frmWarning.DisableWarning;
                Program.g_AppSettings.WarnOnBatterySpecs = !frmWarning.DisableWarning;
            }

            // InitForm runs before OnPopulateForm; the properties overload below skips InitForm.
            InitForm();
            OnPopulateForm();
            DialogResult res = ShowDialog(parent);
            return res;
            
        }

        /// <summary>
        /// Sets the minimum on and off times for the duty-cycle periods. It is called when the
        /// dialog opens and again whenever the amplifier selection changes.
        /// </summary>
        private void setMinTimes()
        {
            setMinTimeForNumericUpDownByTestType(udDutyCyclePeriodOn, TestType.DutyCycle);
            setMinTimeForNumericUpDownByTestType(udDutyCyclePeriodOff, TestType.DutyCycle);
        }

        /// <summary>
        /// Opens the form to edit the properties of an existing test. The engine comes from the
        /// parent panel, and the file, profile, sample-rate and device-selection controls are
        /// locked. The start button reads OK, the voltage check is disabled, and only
        /// OnPopulateForm runs before the modal dialog is shown.
        /// </summary>
        public DialogResult ShowDialog(FrmCBAPanel parent, TestInfo info, List<string> testNames)
        {
            m_Parent = parent;
            m_NullableEngine = parent.NullableEngine;
            NullableEngine1 = m_NullableEngine;
            m_bTestProperties = true;
            m_bEnableTestType = false;
            m_bIsNewTestFile = false;

            // Sample rates cannot change for an existing test.
            cboSampleRate.Enabled = cbocdSampleRate.Enabled = cbocmSampleRate.Enabled = false;
            m_TestInfo = info;
            m_TestTypeData = info.TypeData;
            m_TestNames = testNames;
            btnChooseFile.Enabled = false;
            txtFileName.Enabled = false;
            cboProfile.Enabled = false;
            btnDelete.Enabled = false;
            btnLock.Enabled = false;
            lblProfile.Visible = true;

            pnlSelectCBA.Enabled = false;
            btnStart.Text = "&OK";

            // The HR device's no-amp image is set here because this overload does not call
            // setMinTimes or raise the amplifier handlers itself.
            if (_IsCBA_HR())
            {
                pbAmplifier.Image = global::IXMENEX.Properties.Resources.amplifier_0_HR;
            }

            Filename = m_Parent.Filename;
            txtFileName.Text = Path.GetFileNameWithoutExtension(Filename);
            StartClicked = false;
            // This mode skips the voltage check; the new-test overload starts at BatteryPluggedIn.
            m_VoltageCheckState = VoltageCheck.Disabled;
            btnStart.Select();

            OnPopulateForm();
            DialogResult res = ShowDialog(parent);
            return res;
        }

        public String TestName
        {
            // The test name is read from and written to the name text box directly, with no
            // separate stored value.
            get { return txtTestName.Text; }
            set { txtTestName.Text = value; }
        }

        public string Filename
        {
            get;
            set;
        }

        
        /// <summary>
        /// Set in both ShowDialog overloads. NullableEngine2 and NullableEngine3 are read together
        /// with this one in handleAIUGraphics.
        /// </summary>
        public CBAEngine NullableEngine1
        {
            get;
            private set;
        }

        public CBAEngine NullableEngine2
        {
            get;
            private set;
        }

        public CBAEngine NullableEngine3
        {
            get;
            private set;
        }

        

        /// <summary>
        /// Builds a new TestInfo from the form's current property values and the serial number
        /// supplied by the caller. Calling it does not change the form.
        /// </summary>
        public TestInfo FromDialog(uint serialNumber)
        {
            TestInfo info = new TestInfo(TestName)
            {
                BatteryType = this.BatteryType,
                BatteryVoltage = this.BatteryVoltage,
                BatteryCells = this.BatteryCells,
                BatteryWeight = this.BatteryWeight,
                BatteryAge = this.BatteryAge,
                BatteryManufacturer = this.BatteryManufacturer,
                BatteryNotes = this.BatteryNotes,
                BatteryCapacity = this.BatteryCapacity,
                TypeData = this.TestTypeData,
                PowerAmpType = this.PowerAmpType,
                TestCutoffVolts = this.TestCutoffV,
                ChargerSerial = this.ChargerSerial,
                CellReaderSerial = this.CellReaderSerial,
                Serial = serialNumber
            };

            return info;
        }
    }

}

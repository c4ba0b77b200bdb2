/*
 * Event handlers for the new-test dialog that keep its inputs consistent and show the settings for
 * the chosen test type. The voltage and cell-count handlers derive each other's value and the
 * discharge cutoff from a Battery of the selected type. They share the m_CodeUpdating counter:
 * while it is above zero, values written by code do not set off the opposite handler again.
 * Selecting a test type, through the radio buttons or the battery and profile state, leads to
 * cboTestType_SelectedIndexChanged. That method parks every test panel on its tab page, moves the
 * chosen panel or a warning panel into pnlSettings, and then calls EstimatedTimeUpdate. The radio
 * handler first renames a default-pattern filename to the new test type, then refreshes engine
 * selection, and only then runs the layout.
 */
using System;
using System.Windows.Forms;

namespace IXMENEX
{
    internal partial class frmNewTest : frmOKCancelApplyBase
    {
        #region EventHandlers

        /// <summary>
        /// Checking the current graph option clears the temperature option, so the two are never
        /// both checked from here; unchecking current leaves temperature as it is.
        /// </summary>
        private void chkCDGraphCurrent_Changed(object sender, EventArgs e)
        {
            if (chkCDGraphCurrent.Checked && chkCDGraphTemp.Checked)
            {
                chkCDGraphTemp.Checked = false;
            }
        }

        #region NumericUpDown Events

        /// <summary>
        /// Derives the cell count and the discharge cutoff from the pack voltage just entered. It
        /// clamps each value to its control's range and writes them back inside a code-update
        /// guard. Example: if CalculatedCells returns 0 and udCells.Minimum is 1, the count written
        /// is 1, and the cutoff comes from a one-cell battery.
        /// </summary>
        private void udVoltage_ValueChanged(object sender, EventArgs e)
        {
            try
            {
                // A positive counter means this change came from code, for example
                // udCells_ValueChanged writing udVoltage, so returning here stops the two handlers
                // from rewriting each other in a loop.
                if (m_CodeUpdating > 0) { return; }
                // The cast expects the selected item to be a ComboItem whose Value is a
                // BatteryType; with no selection this throws, and the catch below passes the
                // exception to Program.ErrorHandler.
                Battery battery = new Battery((BatteryType)((ComboItem)cboBatteryType.SelectedItem).Value);

                double voltage = (double)udVoltage.Value;

                int cells = battery.CalculatedCells(voltage);

                if (cells < udCells.Minimum) {
                    cells = (int)udCells.Minimum;
                } else if (cells > udCells.Maximum) {
                    cells = (int)udCells.Maximum;
                }

                // The clamped count is assigned before MinDischargeVoltage is read, so the cutoff
                // matches the cell count the dialog will actually show rather than the raw
                // calculation.
                battery.NumCells = cells;

                double cutoff = battery.MinDischargeVoltage;
                // Example: a computed cutoff of 0.8 V against a MinVoltage of 1.0 becomes 1.0;
                // values inside the range pass unchanged.
                if (cutoff < (double)m_testCutoff.MinVoltage) {
                    cutoff = (double)m_testCutoff.MinVoltage;
                } else if (cutoff > (double)m_testCutoff.MaxVoltage) {
                    cutoff = (double)m_testCutoff.MaxVoltage;
                }

                try
                {
                    // Raising the counter before SetUpDownValue means the ValueChanged event it
                    // may raise on udCells returns at its own guard instead of recomputing
                    // udVoltage.
                    m_CodeUpdating++;
                    SetUpDownValue(udCells, (decimal)cells);
                    m_testCutoff.Voltage = (decimal)cutoff;
                }
                finally
                {
                    // The decrement sits in finally so the guard is restored even if a setter
                    // throws, and the check keeps the counter from dropping below zero.
                    if (m_CodeUpdating > 0) { m_CodeUpdating--; }
                }
            }
            catch (Exception exception)
            {
                Program.ErrorHandler(exception);
            }
        }


        /// <summary>
        /// Reverse of udVoltage_ValueChanged. A new cell count sets the pack voltage, the cutoff,
        /// and the charge/discharge maximum voltage with its monitor stop value. Nothing is written
        /// when there is no engine.
        /// </summary>
        private void udCells_ValueChanged(object sender, EventArgs e)
        {
            try
            {
                if (m_CodeUpdating > 0) { return; }

                Battery battery = new Battery((BatteryType)((ComboItem)cboBatteryType.SelectedItem).Value);

                int cells = (int)udCells.Value;
                battery.NumCells = cells;

                // The battery is built first, but without an engine the method returns here and no
                // control changes.
                if (m_NullableEngine == null) { return; }

                // A nonzero engine average voltage is preferred over the battery's nominal value.
                // Example: AvgVoltage 0 with 6 cells gives the nominal voltage that Battery
                // reports for 6 cells of the selected type.
                double avgVoltage = m_NullableEngine.AvgVoltage != 0 ? m_NullableEngine.AvgVoltage : battery.NominalVoltage;
                // The voltage is clamped to udVoltage's own range before being written back, the
                // same way udVoltage_ValueChanged clamps the cell count.
                if (avgVoltage < (double)udVoltage.Minimum) {
                    avgVoltage = (double)udVoltage.Minimum;
                } else if (avgVoltage > (double)udVoltage.Maximum) {
                    avgVoltage = (double)udVoltage.Maximum;
                }

                double cutoff = battery.MinDischargeVoltage;

                if (cutoff < (double)m_testCutoff.MinVoltage) {
                    cutoff = (double)m_testCutoff.MinVoltage;
                } else if (cutoff > (double)m_testCutoff.MaxVoltage) {
                    cutoff = (double)m_testCutoff.MaxVoltage;
                }

                try
                {
                    m_CodeUpdating++;
                    // All writes happen while m_CodeUpdating is raised, so udVoltage_ValueChanged
                    // returns at once and does not recompute the cell count just chosen.
                    SetUpDownValue(udVoltage, (decimal)avgVoltage);
                    m_testCutoff.Voltage = (decimal)cutoff;
                    // when updating cells to battery.CalculatedCells, update max charge float voltage default
                    SetUpDownValue(nUDcdMaxVoltage, (decimal)(battery.ChargeFloatVoltage + 0.5));
                    // This copies nUDcdMaxVoltage's value after it has been set, so the order
                    // matters: the stop-charge threshold becomes ChargeFloatVoltage plus 0.5, as
                    // set on the line above.
                    SetUpDownValue(updMonitorStopChargeExceeding, nUDcdMaxVoltage.Value);
                }
                finally
                {
                    if (m_CodeUpdating > 0) { m_CodeUpdating--; }
                }
            }
            catch (Exception exception)
            {
                Program.ErrorHandler(exception);
            }
        }

        /// <summary>
        /// Suggests a test current for ud: capacity times a per-type rate, capped at 90% of the
        /// engine's maximum watts divided by its average voltage. Example: 10 Ah at rate 0.2 gives
        /// 2 A; with 50 W and 12.5 V the cap is 0.9 × 4 = 3.6 A, so 2 A is written.
        /// </summary>
        private void suggestTestCurrent(NumericUpDown ud)
        {
            try
            {
                if (m_CodeUpdating > 0) { return; }

                Battery battery = new Battery((BatteryType)((ComboItem)cboBatteryType.SelectedItem).Value);
                battery.Capacity = (double)udCapacity.Value;
                // The result is in amps when capacity is in amp-hours, because the rate is a
                // multiple of capacity per hour.
                double suggestedTestCurrent = battery.Capacity * _suggestTestCapacityDischargeRate(BatteryType);

                // get cell max current limitation based on cap
                if (m_NullableEngine == null) { return; }
                // Double division: with AvgVoltage 0 and positive watts the result is positive
                // infinity, so the cap below never lowers the suggestion.
                double maxCurrentFromVoltage = SelectMaxWattsByAmpType(m_NullableEngine) / m_NullableEngine.AvgVoltage;
                // Only 90% of the computed current is used as the upper bound on the suggestion.
                maxCurrentFromVoltage = 0.9 * maxCurrentFromVoltage; // buffer for discharge current
                // suggested test current has floor at engine capabilities
                if (suggestedTestCurrent > maxCurrentFromVoltage) { suggestedTestCurrent = maxCurrentFromVoltage; }
                // Nothing is written when m_CodeUpdating is raised or when there is no engine;
                // both return before this point.
                SetUpDownValue(ud, (decimal)suggestedTestCurrent);
            }
            catch (Exception exception)
            {
                Program.ErrorHandler(exception);
            }
        }

        /// <summary>
        /// Maps a battery type to the fraction of capacity drawn per hour for a suggested test.
        /// Example: LeadAcid 0.2 on 20 Ah gives 4 A. Types not listed get 0.5 from the default, the
        /// same value NiCd, NiMh, NickelZinc and PowerSupply return explicitly.
        /// </summary>
        private double _suggestTestCapacityDischargeRate(BatteryType batteryType)
        {
            switch (batteryType)
            {
                case BatteryType.LeadAcid:
                    return 0.2;
                case BatteryType.NiCd:
                    return 0.5;
                case BatteryType.NiMh:
                    return 0.5;
                case BatteryType.LiIon:
                    return 1;
                case BatteryType.CarbonZinc:
                    return 0.1;
                case BatteryType.Alkaline:
                    return 0.1;
                case BatteryType.LiPoly:
                    return 0.1;
                case BatteryType.LiFePO4:
                    return 0.1;
                case BatteryType.LiMnO2:
                    return 0.1;
                case BatteryType.NaIon:
                    return 0.1;
                case BatteryType.AbsorbentGlassMat:
                    return 0.1;
                case BatteryType.NickelZinc:
                    return 0.5;
                case BatteryType.SolarPanel:
                    return 0.1;
                case BatteryType.PowerSupply:
                    return 0.5;
                case BatteryType.LiNiCoAlO2:
                    return 1;
                default:
                    return 0.5;
            }
        }

        #region Timed Discharge NumericValues

        /// <summary>
        /// Timed-discharge duration changed: in Percent units for a TimedDischarge test, the
        /// discharge capacity text is recomputed from udCapacity, and otherwise it is reset to
        /// "0.00". That step is skipped during code updates, but the estimated time is refreshed
        /// either way.
        /// </summary>
        private void nUDTDDuration_ValueChanged(object sender, EventArgs e)
        {
            if (m_CodeUpdating == 0)
            {
                // SelectedTestType is checked for null before the TestType cast, because casting a
                // null to the enum would throw.
                if (m_TestTypeSelector.SelectedTestType != null && (TestType)m_TestTypeSelector.SelectedTestType == TestType.TimedDischarge && (TestInfo.TimedDischargeTestTypeData.unitType)cboTDDischargeUnits.SelectedItem == TestInfo.TimedDischargeTestTypeData.unitType.Percent)
                {
                    tbTDDischargeCapacityUpdateWithCapacity((double)udCapacity.Value);
                }
                else
                {
                    tbTDDischargeCapacity.Text = "0.00";
                }
            }

            if (m_TestTypeSelector != null)
            {
                EstimatedTimeUpdate((TestType)m_TestTypeSelector.SelectedTestType);
            }
        }

        /// <summary>
        /// Same recomputation as nUDTDDuration_ValueChanged, but with no m_CodeUpdating guard. It
        /// checks that a unit is selected before casting cboTDDischargeUnits.SelectedItem.
        /// </summary>
        private void nUDTDStartingCapacity_ValueChanged(object sender, EventArgs e)
        {
            if (m_TestTypeSelector.SelectedTestType != null && cboTDDischargeUnits.SelectedItem != null && (TestType)m_TestTypeSelector.SelectedTestType == TestType.TimedDischarge && (TestInfo.TimedDischargeTestTypeData.unitType)cboTDDischargeUnits.SelectedItem == TestInfo.TimedDischargeTestTypeData.unitType.Percent)
            {
                tbTDDischargeCapacityUpdateWithCapacity((double)udCapacity.Value);
            }
            else
            {
                tbTDDischargeCapacity.Text = "0.00";
            }

            if (m_TestTypeSelector != null)
            {
                EstimatedTimeUpdate((TestType)m_TestTypeSelector.SelectedTestType);
            }
        }
        #endregion //Timed Discharge NumericValues

        #endregion //NumericUpDown

        #region ComboBox Events

        /// <summary>
        /// Solar panel and power supply sources are matched by comparing the item's text with each
        /// type's BatteryTypeName. For these sources, capacity and cells are forced to 1 and
        /// locked; any other type unlocks them. The estimated time is then refreshed, and it hides
        /// its label for these two sources.
        /// </summary>
        private void cboBatteryType_SelectedIndexChanged(object sender, EventArgs e)
        {
            Battery SolarPanelBattery = new Battery(BatteryType.SolarPanel);
            Battery PowerSupplyBattery = new Battery(BatteryType.PowerSupply);

            string batteryName = cboBatteryType.SelectedItem.ToString();
            if (batteryName.Equals(SolarPanelBattery.BatteryTypeName) || batteryName.Equals(PowerSupplyBattery.BatteryTypeName))
            {
                udCapacity.Value = 1;
                // Changing udCells here can raise udCells_ValueChanged, which rewrites voltage,
                // cutoff and charge limits for a one-cell battery of the selected type.
                udCells.Value = 1;

                udCapacity.Enabled = false;
                udCells.Enabled = false;
            }
            else
            {
                udCapacity.Enabled = true;
                udCells.Enabled = true;
            }

            EstimatedTimeUpdate((TestType)m_TestTypeSelector.SelectedTestType);
        }

        /// <summary>
        /// Disabling also clears the name; enabling keeps whatever text is already in the box.
        /// </summary>
        private void BlankTestNameEditField(bool disableTestName)
        {
            if (disableTestName)
            {
                txtTestName.Enabled = false;
                txtTestName.Text = "";
            }
            else
            {
                txtTestName.Enabled = true;
            }
        }

        /// <summary>
        /// Rebuilds the settings area for the selected test type. It resets the shared controls,
        /// parks every test panel on its own tab page, and then either moves the selected panel
        /// into pnlSettings or shows a warning and disables Start and OK. A profile change takes
        /// priority over the current selector state. Exceptions are only logged.
        /// </summary>
        private void cboTestType_SelectedIndexChanged(object sender, EventArgs e)
        {
            bool disableTestName = false;
            try
            {
                if (m_CodeUpdating > 0)
                {
                    return;
                }


                // The layout runs only after the test type buttons exist, meaning pnlTestType's
                // first child is a GelButton; before that the method does nothing.
                if ((pnlTestType != null) && (pnlTestType.Controls.Count > 0) && (pnlTestType.Controls[0] is GelButton))
                {
                    // These defaults are restored on every call because a previous test type may
                    // have hidden the sample rate and cutoff, slid the settings panel, or disabled
                    // Start and OK.
                    labelSampleRate.Visible = cboSampleRate.Visible = m_testCutoff.Visible = true;
                    _SlideSettingsPanelOntopCutoff(unslide: true);
                    m_testCutoff.SetDisplayState(true);

                    btnStart.Enabled = true; btnOK.Enabled = true;

                    // Initially hide all panels

                    #region Initialize test panels

                    pnlMissionProfile.Visible = false;
                    pnlMissionUsingTime.Visible = false;
                    pnlMissionUsingCapacity.Visible = false;
                    // Moving each panel back to its tab page takes it out of pnlSettings, so after
                    // the switch below at most one test panel, or the warning panel, sits there.
                    pnlMissionProfile.Parent = tpMissionProfile;
                    pnlMissionUsingTime.Parent = pnlMissionPassFailType;
                    pnlMissionUsingCapacity.Parent = pnlMissionPassFailType;

                    pnlDischarge.Visible = false;
                    pnlDischarge.Parent = tpDischarge;

                    pnlChargeMonitor.Visible = false;
                    pnlChargeMonitor.Parent = tpChargeMonitor;

                    pnlDutyCycle.Visible = false;
                    pnlDutyCycle.Parent = tpDutyCycle;

                    pnlConstantPower.Visible = false;
                    pnlConstantPower.Parent = tpConstantPower;

                    pnlMultipleDischarge.Visible = false;
                    pnlMultipleDischarge.Parent = tpMultipleDischarge;

                    pnlConstantResistance.Visible = false;
                    pnlConstantResistance.Parent = tpConstantResistance;

                    pnlChargeDischarge.Visible = false;
                    pnlChargeDischarge.Parent = tpChargeDischarge;

                    pnlPowerProfile.Visible = false;
                    pnlPowerProfile.Parent = tpPowerProfile;

                    pnlQuickTest.Visible = false;
                    pnlQuickTest.Parent = tpQuickTest;

                    pnlTimedDischarge.Visible = false;
                    pnlTimedDischarge.Parent = tpTimedDischarge;

                    pnlDynamic.Visible = false;
                    pnlDynamic.Parent = tpDynamic;

                    pnlInternalResistance.Visible = false;
                    pnlInternalResistance.Parent = tpInternalResistance;

                    pnlWarning.Visible = false;
                    pnlWarning.Parent = tpWarning;

                    // The second warning link starts hidden and is shown only by warnings that
                    // need two links.
                    WarningLink2.Visible = false;
                    Link2Picture.Visible = false;
                    #endregion

                    // Now display selected
                    var SampleRateCollection = cboSampleRate.DataSource as string[];
                    // The sample rate is selectable only when its data source is a string array
                    // with more than one entry; a single entry keeps it visible but disabled. The
                    // charge/discharge and charge-monitor rate combos copy this state.
                    if (SampleRateCollection == null)
                    {
                        cboSampleRate.Enabled = false;
                    }
                    else
                    {
                        cboSampleRate.Enabled = (cboSampleRate.DataSource as string[]).Length > 1;
                    }
                    cboSampleRate.Visible = true;
                    labelSampleRate.Visible = true;
                    cbocdSampleRate.Enabled = cbocmSampleRate.Enabled = cboSampleRate.Enabled;

                    TestType selectedTestType;

                    // A missing selection is logged as a warning, and the layout falls back to
                    // MissionProfile.
                    if (m_TestTypeSelector.SelectedTestType == null)
                    {
                        Program.g_Logger.WriteLine(ErrorLevel.WARNING, "potentially corrupted profile suspected");
                        selectedTestType = TestType.MissionProfile;
                    }
                    else if (m_ProfileChanged && (m_SelectedProfile != null))
                    {
                        // A changed profile dictates the test type. The flag is cleared so later
                        // calls use the selector again, and the selector is moved to that type
                        // after valid buttons are re-enabled for an attached engine.
                        selectedTestType = m_SelectedProfile.TestType;
                        m_ProfileChanged = false;
                        if (m_NullableEngine != null)
                        {
                            enableValidTestTypes(); // purpose is to set the correct test type button "enabled'
                        }
                        m_TestTypeSelector.SelectTestType(selectedTestType, true);
                    }
                    else
                    {
                        selectedTestType = (TestType)m_TestTypeSelector.SelectedTestType;
                    }

                    // un-highlight all test type buttons
                    foreach (GelButton testTypeButton in pnlTestType.Controls) { testTypeButton.UpdateSelectedColor(); }

                    // Header and description text come from TestTypeInfo for the chosen type,
                    // before any license or hardware check.
                    labelTestDescName.Text = TestTypeInfo.TestTypeToName(selectedTestType);
                    textTestDesc.Text = TestTypeInfo.TestTypeToDescription(selectedTestType);

                    switch (selectedTestType)
                    {
                        case TestType.InternalResistance:
                            // Because && binds tighter than ||, this reads as (an engine that is
                            // EngineMPUSB or EngineAMP2PC and ExtendedAllowed) or
                            // m_bTestProperties; the test-properties flag alone is enough.
                            if (m_NullableEngine != null && ((m_NullableEngine is EngineMPUSB || m_NullableEngine is EngineAMP2PC) && Program.ExtendedAllowed(m_NullableEngine)) || m_bTestProperties) // Programming purposes
                            {
                                pnlInternalResistance.Visible = true;
                                pnlInternalResistance.Parent = pnlSettings;
                                // Internal resistance hides the sample rate and cutoff controls
                                // and slides the settings panel up over the cutoff area.
                                labelSampleRate.Visible = cboSampleRate.Visible = m_testCutoff.Visible = false;
                                _SlideSettingsPanelOntopCutoff(unslide: false);
                            }
                            else
                            {
                                _DisableStartOKAndDisplayWarningSettings(NEED_CBAIV_AND_EXTENDED_LICENSE_WARNING);
                            }
                            break;

                        case TestType.MissionProfile:
                            pnlMissionProfile.Visible = true;
                            pnlMissionProfile.Parent = pnlSettings;
                            // The pass/fail change handler is called directly, with null sender
                            // and args, so its layout runs for the current pass/fail choice.
                            OnMissionProfilePassFailChanged(null, null);
                            // Mission profile hides the sample rate but, unlike internal
                            // resistance, keeps the cutoff visible.
                            labelSampleRate.Visible = cboSampleRate.Visible = false;
                            break;

                        case TestType.Discharge:
                            pnlDischarge.Visible = true;
                            pnlDischarge.Parent = pnlSettings;
                            //Discharge doesnt need any "hiding" but this is a placeholder if that changes
                            break;

                        case TestType.ChargeMonitor:
                            pnlChargeMonitor.Visible = true;
                            // Charge monitor hides both the sample rate and the cutoff, then
                            // slides the settings panel into the freed space.
                            labelSampleRate.Visible = cboSampleRate.Visible = m_testCutoff.Visible = false;
                            _SlideSettingsPanelOntopCutoff(unslide: false);
                            pnlChargeMonitor.Parent = pnlSettings;
                            break;

                        case TestType.DutyCycle:
                            // Allowed with no engine attached, with an operating mode at or above
                            // FastTests in the OpMode ordering, or with m_bTestProperties set.
                            if (m_NullableEngine == null || m_NullableEngine.OperatingMode >= OpMode.FastTests || m_bTestProperties) // Programming purposes
                            {
                                pnlDutyCycle.Visible = true;
                                pnlDutyCycle.Parent = pnlSettings;
                            }
                            else
                            {
                                _DisableStartOKAndDisplayWarningSettings(NEED_EXTENDED_LICENSE_WARNING);
                            }
                            break;

                        case TestType.ConstantPower:
                            // Constant power needs either no engine or an engine for which
                            // Program.ExtendedAllowed returns true.
                            if (m_NullableEngine == null || Program.ExtendedAllowed(m_NullableEngine) || m_bTestProperties) // Programming purposes
                            {
                                pnlConstantPower.Visible = true;
                                pnlConstantPower.Parent = pnlSettings;
                            }
                            else
                            {
                                _DisableStartOKAndDisplayWarningSettings(NEED_EXTENDED_LICENSE_WARNING);
                            }
                            break;

                        case TestType.MultipleDischarge:

                            if (m_NullableEngine == null || m_NullableEngine.OperatingMode >= OpMode.FastTests || m_bTestProperties) // Programming purposes
                            {
                                pnlMultipleDischarge.Visible = true;
                                pnlMultipleDischarge.Parent = pnlSettings;
                            }
                            else
                            {
                                _DisableStartOKAndDisplayWarningSettings(NEED_EXTENDED_LICENSE_WARNING);
                            }
                            break;

                        case TestType.ConstantResistance:
                            if (m_NullableEngine == null || Program.ExtendedAllowed(m_NullableEngine) || m_bTestProperties) // Programming purposes
                            {
                                pnlConstantResistance.Visible = true;
                                pnlConstantResistance.Parent = pnlSettings;
                            }
                            else
                            {
                                _DisableStartOKAndDisplayWarningSettings(NEED_EXTENDED_LICENSE_WARNING);
                            }
                            break;

                        case TestType.ChargeDischarge:
                            // The panel slides before the check, so the warning panel also appears
                            // in the slid position when the test is not allowed.
                            _SlideSettingsPanelOntopCutoff(unslide: false);
                            // The test needs a free charger, reported by ChargerIO.GetFreeCount,
                            // and an EngineMPUSB or EngineAMP2PC engine, unless m_bTestProperties
                            // is set.
                            if (m_bTestProperties || (ChargerIO.GetFreeCount() > 0 && (m_NullableEngine is EngineMPUSB || m_NullableEngine is EngineAMP2PC))) // Programming purposes
                            {
                                pnlChargeDischarge.Visible = true;
                                pnlChargeDischarge.Parent = pnlSettings;
                            }
                            else
                            {
                                // Warning choice: with adverts hidden, a plain message and no
                                // links; with an EngineMPUSB the charger is what is missing; with
                                // a free charger the engine type is what is missing; otherwise
                                // both are missing and two links are shown.
                                if (Branding.Instance.IsAdvertsHidden)
                                {
                                    WarningMessage.Text = "This test requires a Charge Controller.";
                                    WarningLink.Visible = false;
                                    LinkPicture.Visible = false;
                                }
                                else if (m_NullableEngine is EngineMPUSB)
                                {
                                    WarningMessage.Text = frmNewTest.CHARGER_NOT_CONNECTED_WARNING;
                                    WarningLink.Text = frmNewTest.CHARGER_NOT_CONNECTED_LINK_TEXT;
                                    currentLink = CHARGER_LINK;
                                    LinkPicture.Visible = true;
                                    WarningLink.Visible = true;
                                }
                                else if (ChargerIO.GetFreeCount() > 0)
                                {

                                    WarningMessage.Text = NEED_CBAIV_WARNING;
                                    WarningLink.Text = NEED_CBAIV_LINK_TEXT;
                                    WarningLink.Visible = true;
                                    currentLink = CBAIV_LINK;
                                    LinkPicture.Visible = true;
                                }
                                else
                                {
                                    WarningMessage.Text = NEED_CBAIV_AND_CHARGER_WARNING;
                                    WarningLink.Text = NEED_CBAIV_LINK_TEXT;
                                    WarningLink.Visible = true;
                                    WarningLink2.Text = CHARGER_NOT_CONNECTED_LINK_TEXT;
                                    currentLink = CBAIV_LINK;
                                    currentLink2 = CHARGER_LINK;
                                    WarningLink2.Visible = true;
                                    Link2Picture.Visible = true;
                                    LinkPicture.Visible = true;
                                }

                                // Same disabled state as _DisableStartOKAndDisplayWarningSettings,
                                // built inline because these messages and links do not match its
                                // three cases.
                                btnStart.Enabled = false; btnOK.Enabled = false;
                                pnlWarning.Visible = true;
                                pnlWarning.Parent = pnlSettings;
                            }
                            break;

                        case TestType.PowerProfile:
                            // Power profile always slides the panel, and the line after the check
                            // hides and disables the sample rate whether or not the test is
                            // allowed.
                            _SlideSettingsPanelOntopCutoff(unslide: false);
                            if (m_NullableEngine is EngineMPUSB || m_NullableEngine is EngineAMP2PC || m_bTestProperties) // Programming purposes
                            {
                                pnlPowerProfile.Visible = true;
                                pnlPowerProfile.Parent = pnlSettings;
                            }
                            else
                            {
                                _DisableStartOKAndDisplayWarningSettings(NEED_CBAIV_WARNING);
                            }
                            cboSampleRate.Enabled = cboSampleRate.Visible = labelSampleRate.Visible = false;
                            break;

                        case TestType.QuickTest:
                            pnlQuickTest.Visible = true;
                            pnlQuickTest.Parent = pnlSettings;
                            break;

                        case TestType.TimedDischarge:
                            // Same grouping as the internal resistance check: the hardware and
                            // license condition, or m_bTestProperties alone.
                            if (m_NullableEngine != null && ((m_NullableEngine is EngineMPUSB || m_NullableEngine is EngineAMP2PC) && Program.ExtendedAllowed(m_NullableEngine)) || m_bTestProperties) // Programming purposes
                            {
                                pnlTimedDischarge.Visible = true;
                                pnlTimedDischarge.Parent = pnlSettings;
                            }
                            else
                            {
                                _DisableStartOKAndDisplayWarningSettings(NEED_CBAIV_AND_EXTENDED_LICENSE_WARNING);
                            }
                            break;

                        case TestType.Dynamic:
                            // Dynamic needs an EngineMPUSB or EngineAMP2PC engine or
                            // m_bTestProperties; a null engine fails both type checks.
                            if (m_NullableEngine is EngineMPUSB || m_NullableEngine is EngineAMP2PC || m_bTestProperties) // Programming purposes
                            {
                                pnlDynamic.Visible = true;
                                pnlDynamic.Parent = pnlSettings;
                            }
                            else
                            {
                                _DisableStartOKAndDisplayWarningSettings(NEED_CBAIV_WARNING);
                            }
                            break;

                    }


                    // disableTestName is never set to true in this method, so this call always
                    // re-enables the test name box.
                    BlankTestNameEditField(disableTestName);

                    // update estimated time
                    EstimatedTimeUpdate(selectedTestType);

                }
            }
            catch (Exception exception)
            {
                // Errors here are written to the log instead of going to Program.ErrorHandler as
                // the numeric handlers do.
                Program.g_Logger.WriteLine(ErrorLevel.ERROR, exception.ToString());
            }
        }

        /// <summary>
        /// Computes a completion time in seconds from the current control values and writes it,
        /// formatted, to EstimatedTimeLabel. Types not listed hide the label but still get a text
        /// with a zero time. Decimal division by zero throws DivideByZeroException out to the
        /// caller.
        /// </summary>
        private void EstimatedTimeUpdate(TestType testType)
        {
            // Estimated time
            decimal estimatedTime = 0;
            string estimatedTimeheaderText = "Estimated Time To Complete Test: ";

            switch (testType)
            {
                case TestType.InternalResistance:
                    EstimatedTimeLabel.Enabled = true;
                    EstimatedTimeLabel.Visible = true;
                    // With the two-tier option the second tier's duration is added. Example: 10 s
                    // plus 5 s gives 15 s.
                    if (twoTierchkbx.Checked)
                    {
                        estimatedTime = estimatedTime + sndTierDuration.Value + udInternalResistanceDuration.Value;   // Seconds
                    }
                    else 
                    {
                        estimatedTime = estimatedTime + udInternalResistanceDuration.Value;   // Seconds
                    }
                    break;
                case TestType.MissionProfile:
                    EstimatedTimeLabel.Enabled = true;
                    EstimatedTimeLabel.Visible = true;
                    // Capacity over current gives hours, times 3600 gives seconds. Example: 10 Ah
                    // at 2 A is 18000 s, and a capacity threshold of 80 cuts that to 14400 s.
                    estimatedTime = udCapacity.Value / (udMissionProfileAvgCurrent.Value) * 3600;   // Seconds
                    if (radMissionUsingCapacity.Checked)
                    {
                        estimatedTime = estimatedTime * (udMissionThreshold.Value / 100);
                    }
                    break;

                case TestType.Discharge:
                    EstimatedTimeLabel.Enabled = true;
                    EstimatedTimeLabel.Visible = true;
                    // Same formula as mission profile without a threshold. Example: 5 Ah at 1 A
                    // gives 18000 s.
                    estimatedTime = udCapacity.Value / (udDischargeTestAmps.Value) * 3600;   // Seconds
                    break;

                case TestType.TimedDischarge:
                    EstimatedTimeLabel.Enabled = true;
                    EstimatedTimeLabel.Visible = true;
                    // The duration's meaning depends on the selected unit, and each case converts
                    // it to seconds.
                    switch ((TestInfo.TimedDischargeTestTypeData.unitType)cboTDDischargeUnits.SelectedItem)
                    {
                        case TestInfo.TimedDischargeTestTypeData.unitType.AmpHours:
                            estimatedTime = nUDTDDuration.Value / nUDTDTestAmps.Value * 3600;   // Seconds
                            break;
                        case TestInfo.TimedDischargeTestTypeData.unitType.Seconds:
                            estimatedTime = nUDTDDuration.Value;   // Seconds
                            break;
                        case TestInfo.TimedDischargeTestTypeData.unitType.Minutes:
                            estimatedTime = nUDTDDuration.Value * 60;   // Seconds
                            break;
                        case TestInfo.TimedDischargeTestTypeData.unitType.WattHours:
                            // Watt-hours are divided by pack voltage to give amp-hours. Example:
                            // 24 Wh at 12 V and 2 A is 1 h, so 3600 s.
                            estimatedTime = nUDTDDuration.Value / udVoltage.Value / nUDTDTestAmps.Value * 3600;   // Seconds
                            break;
                        case TestInfo.TimedDischargeTestTypeData.unitType.Percent:
                            // The percentage span between start and end, as a fraction of
                            // capacity, over the test current. Example: 100 to 50 of 10 Ah at 5 A
                            // gives 0.5 × 10 / 5 × 3600 = 3600 s.
                            estimatedTime = (((nUDTDStartingCapacity.Value - nUDTDDuration.Value) / 100)
                                             * udCapacity.Value
                                            / (nUDTDTestAmps.Value))
                                            * 3600;   // Seconds
                            break;
                        default:
                            estimatedTime = nUDTDDuration.Value;   // Seconds
                            break;
                    }
                    break;

                case TestType.PowerProfile:
                    EstimatedTimeLabel.Enabled = true;
                    EstimatedTimeLabel.Visible = true;
                    // The number of current steps times the hold time per step. Example: from 1 A
                    // to 5 A in 0.5 A steps is 8 steps, and at 10 s hold that is 80 s.
                    estimatedTime = ((nUDppCutoffCurrent.Value - updPowerProfileInitialCurrent.Value) / nUDppCurrentIncrement.Value) * (decimal)CBAEngine.SampleRateStringToSeconds(cboppHoldTime.Text);   // Seconds
                    break;

                case TestType.DutyCycle:
                    EstimatedTimeLabel.Enabled = true;
                    EstimatedTimeLabel.Visible = true;
                    if (chkDutyCycleMaxCycles.Checked)
                    {
                        // With a cycle limit the time is simply the full period times the cycle
                        // count. Example: 30 s on, 30 s off, 10 cycles gives 600 s.
                        estimatedTime = (udDutyCyclePeriodOn.Value + udDutyCyclePeriodOff.Value) * (updDutyCycleMaxCycles.Value);  // Seconds
                    }
                    else
                    {
                        decimal chosenLoadParam = 0;
                        // Without a cycle limit the load is turned into amps: power over voltage,
                        // or voltage over resistance. Other parameter types leave it 0, which
                        // makes the division below throw.
                        switch ((ParamType)((ComboItem)cboDutyCycleType.SelectedItem).Value)
                        {
                            case ParamType.Current:
                                chosenLoadParam = udDutyCycleLoad.Value;
                                break;

                            case ParamType.Power:
                                chosenLoadParam = udDutyCycleLoad.Value / udVoltage.Value;
                                break;

                            case ParamType.Resistance:
                                chosenLoadParam = udVoltage.Value / udDutyCycleLoad.Value;
                                break;
                        }

                        // Amp-hours drawn in one on-period. Example: 2 A for 30 s gives 2 × 30 /
                        // 3600, about 0.0167 Ah; 1 Ah then needs 60 periods of 60 s, so 3600 s.
                        decimal capacityOnePeriod = chosenLoadParam * (udDutyCyclePeriodOn.Value / (60 * 60));
                        estimatedTime = (udCapacity.Value / capacityOnePeriod) * (udDutyCyclePeriodOn.Value + udDutyCyclePeriodOff.Value);
                    }
                    break;
                default:
                    EstimatedTimeLabel.Enabled = false;
                    EstimatedTimeLabel.Visible = false;
                    break;
            }


            // Solar panel and power supply sources hide the label after the switch, overriding any
            // case above. With no battery selection the name stays empty, and the label keeps the
            // state the switch gave it.
            Battery SolarPanelBattery = new Battery(BatteryType.SolarPanel);
            Battery PowerSupplyBattery = new Battery(BatteryType.PowerSupply);

            string batteryName = "";
            if ((cboBatteryType != null) && (cboBatteryType.SelectedItem != null)) { batteryName = cboBatteryType.SelectedItem.ToString(); }
            if (batteryName.Equals(SolarPanelBattery.BatteryTypeName) || batteryName.Equals(PowerSupplyBattery.BatteryTypeName))
            {
                EstimatedTimeLabel.Enabled = false;
                EstimatedTimeLabel.Visible = false;
            }


            // The text is written even when the label has been hidden.
            string timeStr = Utils.ConvertToMinutesSeconds(estimatedTime);
            EstimatedTimeLabel.Text = estimatedTimeheaderText + timeStr;
        }


        /// <summary>
        /// The original location is kept in the nullable _backupSettingsPanelLocation. Sliding is
        /// skipped when a backup already exists, and restoring is skipped when none does, so
        /// repeated slides never overwrite the original position. Example: with lblTestCutoff at
        /// (10, 200) the panel moves to (10, 197).
        /// </summary>
        private void _SlideSettingsPanelOntopCutoff(bool unslide = false)
        {
            // slides sep tab panel ontop cutoff panel to either 1) slide otnop (unslide=false), or 2) restore position (unslide=true)
            if (unslide && _backupSettingsPanelLocation != null)
            {
                // restore
                var previousPosition = (System.Drawing.Point)_backupSettingsPanelLocation;
                pnlSettings.Location = previousPosition;
                _backupSettingsPanelLocation = null;
            }
            else if (!unslide && _backupSettingsPanelLocation == null)
            {
                // slide
                var slideBy = 3;
                System.Drawing.Point newPosition = new System.Drawing.Point(lblTestCutoff.Location.X, lblTestCutoff.Location.Y - slideBy);
                _backupSettingsPanelLocation = pnlSettings.Location;
                pnlSettings.Location = newPosition;
            }
        }


        /// <summary>
        /// Sets the warning text, link text and target for one of three known warning constants,
        /// then disables Start and OK and moves the warning panel into pnlSettings. Only the
        /// combined warning shows the second link. Any other text skips the field updates but still
        /// disables the buttons and shows the panel.
        /// </summary>
        private void _DisableStartOKAndDisplayWarningSettings(string warningText)
        {
            switch (warningText)
            {
                case frmNewTest.NEED_EXTENDED_LICENSE_WARNING:
                    WarningMessage.Text = frmNewTest.NEED_EXTENDED_LICENSE_WARNING;
                    WarningLink.Text = frmNewTest.NEED_EXTENDED_LICENSE_LINK_TEXT;
                    currentLink = EXTENDED_SOFTWARE_LINK;
                    break;
                case frmNewTest.NEED_CBAIV_WARNING:
                    WarningMessage.Text = frmNewTest.NEED_CBAIV_WARNING;
                    WarningLink.Text = frmNewTest.NEED_CBAIV_LINK_TEXT;
                    currentLink = CBAIV_LINK;
                    break;
                case frmNewTest.NEED_CBAIV_AND_EXTENDED_LICENSE_WARNING:
                    WarningMessage.Text = frmNewTest.NEED_CBAIV_AND_EXTENDED_LICENSE_WARNING;
                    WarningLink.Text = frmNewTest.NEED_CBAIV_LINK_TEXT;
                    WarningLink2.Text = frmNewTest.NEED_EXTENDED_LICENSE_LINK_TEXT;
                    currentLink = CBAIV_LINK;
                    currentLink2 = EXTENDED_SOFTWARE_LINK;
                    WarningLink2.Visible = true;
                    Link2Picture.Visible = true;
                    break;
                default:
                    Program.g_Logger.Assert(true, "invalid state: warningText does not match any selected");
                    break;
            }

            // These steps run for every warningText, including the default case.
            btnStart.Enabled = false; btnOK.Enabled = false;
            pnlWarning.Visible = true;
            pnlWarning.Parent = pnlSettings;

        }






        /// <summary>
        /// Radio test type change: updates a default-pattern filename to the new type, refreshes
        /// engine selection, then runs the full layout handler. It is called once for each radio
        /// button whose Checked state changes, and only the newly checked one passes the early
        /// return.
        /// </summary>
        private void RadTestTypeSelector_onCheckedChanged(object sender, EventArgs e)
        {

            if (!((RadioButton)sender).Checked) { return; } // skip garbage calls

            // Test type filename generator
            string updatedFilename;
            if (_GetUpdatedFilenameIfDefault(this.Filename, (TestType)m_TestTypeSelector.SelectedTestType, out updatedFilename))
            {
                // Cutting at the last underscore drops the counter and extension. Example:
                // ...\11_DutyCycle_1.ext becomes ...\11_DutyCycle; if the parent's filename starts
                // with that, the parent's name, with its own counter, is used instead.
                int delimiterIndex = updatedFilename.LastIndexOf('_');
                if (delimiterIndex != -1 && m_Parent.Filename.StartsWith(updatedFilename.Substring(0, delimiterIndex)))
                {
                    updatedFilename = m_Parent.Filename; // suggested filename takes into account next in path from item currently selected in batch
                }
                this.Filename = updatedFilename;
                // The text box shows only the base name; this.Filename keeps the folder and
                // extension.
                txtFileName.Text = System.IO.Path.GetFileNameWithoutExtension(this.Filename);
            }            

            TestType newSelectedTestType = (TestType)m_TestTypeSelector.SelectedTestType;
            // This runs before the layout call below, so the engine-dependent checks there see the
            // engine selected for the new type.
            this.SelectEngineSetEnabled(newSelectedTestType); // sets SelectedEngineType as a by product

            // The layout handler is called directly, with this form as sender, rather than waiting
            // for a combo event.
            cboTestType_SelectedIndexChanged(this, e);

        }

        /// <summary>
        /// Returns false with an empty newFilePath when the path is null or empty, or when
        /// FrmCBAPanel.TryParseDefaultFilenameFields rejects the name. Otherwise the folder and
        /// extension are kept and only the name is rebuilt.
        /// </summary>
        private static bool _GetUpdatedFilenameIfDefault(string filePath, TestType testType, out string newFilePath)
        {
            // updates the TestType part of a default OOO_TestType_00 file name to reflect testType, with the counter restarted at the next free one
            //  e.g., 11_QuickTest_14 -> 11_DutyCycle_1
            //  other file names are left untouched.

            // defaults
            newFilePath = "";

            if (string.IsNullOrEmpty(filePath)) { return false; }

            // argument parse            
            string folder = System.IO.Path.GetDirectoryName(filePath);
            string fileNoExt = System.IO.Path.GetFileNameWithoutExtension(filePath);
            string ext = System.IO.Path.GetExtension(filePath);

            int OOO; string testTypeField; int counter;
            if (!FrmCBAPanel.TryParseDefaultFilenameFields(fileNoExt, out OOO, out testTypeField, out counter)) { return false; }

            string testTypeName = FrmCBAPanel.FilterWhitespaceAndAlphanumeric(IXMENEX.TestTypeInfo.TestTypeToName(testType));
            
            // The counter always restarts at 1, before UpdateFilenameCountToAvailable looks in the
            // folder for the next free number.
            string newFile = OOO.ToString() + '_' + testTypeName + '_' + '1';
            newFile = FrmCBAPanel.UpdateFilenameCountToAvailable(folder, newFile);

            newFilePath = System.IO.Path.Combine(folder, newFile + ext);

            return true;
        }

        /// <summary>
        /// Graph index 4 turns off and unchecks the temperature option and disables the mission
        /// threshold controls. Other indexes enable temperature only when the license allows it and
        /// a probe is connected, and the recovery checkbox also needs temperature already checked.
        /// </summary>
        private void cboDischargeGraph_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (cboDischargeGraph.SelectedIndex == 4)
                {
                    // disable temperature display when displaying Voltage level
                    chkDischargeGraphTemp.Enabled = false;
                    // Unchecking raises chkDischargeGraphTemp_CheckedChanged when the box was
                    // checked before.
                    chkDischargeGraphTemp.Checked = false;

                    cboMissionThresholdType.Enabled = false;
                    udMissionThreshold.Enabled = false;
                }
                else
                {
                    bool tempConnected = false;
                    if (m_NullableEngine != null)
                    {
                        tempConnected = Program.ExtendedAllowed(m_NullableEngine) && m_NullableEngine.IsTempProbeConnected();
                    }
                    chkDischargeGraphTemp.Enabled = tempConnected;
                    chkDischargeRecovery.Enabled = chkDischargeGraphTemp.Checked & tempConnected;
                    udDischargeRecovery.Enabled = tempConnected;
                    lblDischargeRecoverySec.Enabled = tempConnected;

                    cboMissionThresholdType.Enabled = true;
                    udMissionThreshold.Enabled = true;
                }
            }
            catch (Exception exception)
            {
                Program.g_Logger.WriteLine(ErrorLevel.ERROR, exception.ToString());
            }
        }

        /// <summary>
        /// The unit label follows the graph type, and a graph type with no case here is passed to
        /// the logger's Assert with its value.
        /// </summary>
        private void cboMissionProfileGraph_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                GraphType graphType = (GraphType)((ComboItem)cboMissionProfileGraph.SelectedItem).Value;
                switch (graphType)
                {
                    case GraphType.Minutes:
                        lblMissionProfileMinDur.Text = "Minutes";
                        break;
                    case GraphType.Seconds:
                        lblMissionProfileMinDur.Text = "Seconds";
                        break;

                    case GraphType.AmpHrs:
                        lblMissionProfileMinDur.Text = "AmpHrs";
                        break;
                    default:
                        Program.g_Logger.Assert(false, "unspoorted operation: " + graphType);
                        break;
                }
            }
            catch (Exception exception)
            {
                Program.g_Logger.WriteLine(ErrorLevel.ERROR, exception.ToString());
            }
        }

        /// <summary>
        /// Evaluates the temperature probe state under the extended license check; any exception
        /// from the engine query is only logged.
        /// </summary>
        private void cboqtGraphType_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                bool tempConnected = false;
                if (m_NullableEngine != null)
                {
                    tempConnected = Program.ExtendedAllowed(m_NullableEngine) && m_NullableEngine.IsTempProbeConnected();
                }
            }
            catch (Exception exception)
            {
                Program.g_Logger.WriteLine(ErrorLevel.ERROR, exception.ToString());
            }
        }

        /// <summary>
        /// Re-evaluates availability on every change: without an engine, license or probe, the box
        /// is disabled and forced unchecked. Forcing it unchecked raises this handler once more,
        /// and that call stops at the same check. Otherwise the recovery controls follow the
        /// checked state.
        /// </summary>
        private void chkDischargeGraphTemp_CheckedChanged(object sender, EventArgs e)
        {
            chkDischargeGraphTemp.Enabled = m_NullableEngine != null && Program.ExtendedAllowed(m_NullableEngine) && m_NullableEngine.IsTempProbeConnected();

            if (!chkDischargeGraphTemp.Enabled)
            {
                chkDischargeGraphTemp.Checked = false;
                return;
            }
            try
            {
                bool checkRecoveryOption = m_NullableEngine != null && chkDischargeGraphTemp.Checked && m_NullableEngine.IsTempProbeConnected() && Program.ExtendedAllowed(m_NullableEngine);
                chkDischargeRecovery.Enabled = checkRecoveryOption;
                udDischargeRecovery.Enabled = checkRecoveryOption;
                lblDischargeRecoverySec.Enabled = checkRecoveryOption;
            }
            catch (Exception exception)
            {
                Program.g_Logger.WriteLine(ErrorLevel.ERROR, exception.ToString());
            }
        }

        /// <summary>
        /// The charge monitor temperature option is enabled only when an engine is attached, the
        /// license allows it and a probe is connected.
        /// </summary>
        private void cboChargeMonitorGraph_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (m_NullableEngine != null)
                {
                    chkChargeMonitorGraphTemp.Enabled = Program.ExtendedAllowed(m_NullableEngine) && m_NullableEngine.IsTempProbeConnected();
                }
                else
                {
                    chkChargeMonitorGraphTemp.Enabled = false;
                }
            }
            catch (Exception exception)
            {
                Program.g_Logger.WriteLine(ErrorLevel.ERROR, exception.ToString());
            }
        }

        #endregion //ComboBox
        #region Button Events

        private void btnStart_Click(object sender, EventArgs e)
        {
            // The flag is set before OnOK, so the OK processing can tell Start apart from a plain
            // OK, and cleared when OnOK keeps the dialog open, so a later OK does not start.
            StartClicked = true;
            OnOK();
            if (DialogResult != DialogResult.OK) StartClicked = false;
        }

        #endregion
        #endregion
    }
}

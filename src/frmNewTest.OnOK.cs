/*
 * Validates the new-test dialog when the user confirms it, turns the entered load setting into the
 * current the test will draw, and checks that current against the limits of the attached units
 * before letting the base dialog close. OnOK runs the checks in a fixed order: form fields first,
 * then the sample rate, then each test type's own rules, then power, voltage, temperature and
 * battery warnings. Only after all of these does it save the last-used choices to
 * Program.g_AppSettings. Any check that fails returns before base.OnOK, so the dialog stays open.
 * Helpers round out the logic: they clamp numeric boxes, rename duplicate test names, and validate
 * and fill the multiple-discharge steps grid.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace IXMENEX
{
    internal partial class frmNewTest : frmOKCancelApplyBase
    {
        /// <summary>
        /// Selects the first combo item whose Value, cast to int, equals the enum value cast to
        /// int; when nothing matches it falls back to the first item and returns false, so callers
        /// can tell a real match from the fallback.
        /// </summary>
        private static bool SelectComboItem(ComboBox combo, object enumvalue)
        {
            foreach (ComboItem item in combo.Items)
            {
                if ((int)item.Value == (int)enumvalue)
                {
                    combo.SelectedItem = item;
                    return true;
                }
            }
            combo.SelectedIndex = 0;
            return false;
        }

        /// <summary>
        /// Clamps newValue into the control's Minimum..Maximum range before assigning it, and
        /// returns the value the control actually holds. For example, with Maximum 100, asking for
        /// 150 sets and returns 100.
        /// </summary>
        private static decimal SetUpDownValue(NumericUpDown ud, decimal newValue)
        {
            if (newValue > ud.Maximum)
            {
                ud.Value = ud.Maximum;
            }
            else if (newValue < ud.Minimum)
            {
                ud.Value = ud.Minimum;
            }
            else
            {
                ud.Value = newValue;
            }
            return ud.Value;
        }

        // Estimate the cell count and voltage from the measured voltage
        private void CalcValues(bool updateCapacity)
        {
            // m_CodeUpdating counts nested updates made by code rather than by the user; the
            // decrement sits in finally so the counter drops back even if the voltage estimate
            // throws, and it is never taken below zero.
            m_CodeUpdating++;
            try
            {
                if (m_NullableEngine != null)
                {
                    double avgV = m_NullableEngine.AvgVoltage;


                    // The cell count is estimated from the measured average voltage before the
                    // voltage box is set, and the voltage is written through SetUpDownValue so an
                    // out-of-range reading is clamped instead of throwing.
                    EstimateNumCells(avgV);

                    SetUpDownValue(udVoltage, (decimal)avgV);
                }
            }
            finally
            {
                if (m_CodeUpdating > 0) m_CodeUpdating--;
            }
            // udCells_ValueChanged is called only after the counter has been lowered, so it runs
            // as a normal change rather than inside the code-update block.
            udCells_ValueChanged(null, EventArgs.Empty);
        }

        protected override void OnOK()
        {
            try
            {

                // Trailing spaces are ignored here, so a name made only of spaces counts as empty
                // and blocks the start.
                if (string.IsNullOrEmpty(txtTestName.Text.TrimEnd()))
                {
                    Program.WarnUser(this, IXMENEX.Properties.Resources.frmNewTest_OnOK_);
                    return;
                }
                // Editing properties of an existing test needs no attached unit; starting a new
                // test needs a primary unit.
                if (!m_bTestProperties && NullableEngine1 == null)
                {
                    Program.WarnUser(this, "Must select Primary CBA Unit to start test");
                    return;
                }

                if (string.IsNullOrEmpty(Filename))
                {
                    // With no file chosen, the file chooser is opened in place; if the user still
                    // leaves Filename empty, OnOK stops here.
                    btnChooseFile_Click(null, null);
                    if (string.IsNullOrEmpty(Filename)) return;
                }

                if (m_bIsNewTestFile)
                {
                    // For a new test file the cleaned filename is pushed to the parent panel,
                    // which then shows it as the tooltip and refreshes its tab text.
                    Filename = FrmCBAPanel.CleanFilenameFromPath(Filename);
                    m_Parent.Filename = Filename;
                    m_Parent.ToolTipText = m_Parent.Filename;
                    m_Parent.SetTabText();
                }

                // Index 0 of the profile combo is treated as the preset profile; most of the
                // optional warnings further down are shown only when this is true.
                bool usingPresetProfile = cboProfile.SelectedIndex == 0;
                bool hasProfileBatteryType = BatteryType != BatteryType.Other;

                // Battery-specific warnings (peak current, low cutoff voltage) need both the
                // preset profile and a battery type other than Other.
                bool usingPresetBatteryProfile = (usingPresetProfile && hasProfileBatteryType);

                if (!m_bTestProperties)
                {
                    // Only a new test is renamed on a name clash; editing properties keeps the
                    // current name.
                    _UpdateTestNameIfDuplicate();
                }

                // All of the start-up checks run only when a unit is attached and there is no
                // existing test info, that is, when a test is about to be started rather than
                // edited.
                if (m_NullableEngine != null && m_TestInfo == null)
                {
                    TestType testType = (TestType)m_TestTypeSelector.SelectedTestType;

                    if (testType == TestType.ChargeMonitor)
                    {
                        // Charge Monitor sets its interval from its own sample-rate combo and
                        // skips the discharge checks below, since it is not in the list that
                        // follows.
                        m_NullableEngine.SampleInterval = CBAEngine.SampleRateStringToMilli((string)cbocmSampleRate.SelectedValue);
                    }

                    if (testType == TestType.MissionProfile ||
                        testType == TestType.Discharge ||
                        testType == TestType.DutyCycle ||
                        testType == TestType.ConstantPower ||
                        testType == TestType.ConstantResistance ||
                        testType == TestType.MultipleDischarge ||
                        testType == TestType.ChargeDischarge ||
                        testType == TestType.PowerProfile ||
                        testType == TestType.QuickTest ||
                        testType == TestType.TimedDischarge ||
                        testType == TestType.Dynamic ||
                        testType == TestType.InternalResistance)
                    {
                        // Sample rate
                        if (testType == TestType.InternalResistance)
                        {
                            // Internal Resistance forces the shared sample-rate combo to one
                            // second instead of writing SampleInterval directly.
                            cboSampleRate.SelectedItem = "1s";
                        }
                        else if (testType == TestType.ChargeDischarge)
                        {
                            m_NullableEngine.SampleInterval = CBAEngine.SampleRateStringToMilli((string)cbocdSampleRate.SelectedValue);
                        }
                        else if (testType == TestType.PowerProfile)
                        {
                            m_NullableEngine.SampleInterval = CBAEngine.SampleRateStringToMilli((string)cboppHoldTime.SelectedValue);
                        }
                        else
                        {
                            m_NullableEngine.SampleInterval = CBAEngine.SampleRateStringToMilli((string)cboSampleRate.SelectedValue);
                        }
                        // Discharge current
                        double watts = 0, dischargeCurrent = 0, voltage = m_NullableEngine.AvgVoltage;
                        // dischargeCurrent is the current the user's setting will draw at the
                        // measured voltage; testAmps starts as the user's requested current and is
                        // later overwritten with the device limit.
                        double testAmps = 0;
                        switch (testType)
                        {
                            case TestType.MissionProfile:
                                // For current-based tests the entered amps are used as they are;
                                // for resistance and power entries the current is derived from the
                                // measured voltage with Ohm's law.
                                dischargeCurrent = (double)udMissionProfileAvgCurrent.Value;
                                testAmps = dischargeCurrent;
                                break;
                            case TestType.Discharge:
                                dischargeCurrent = (double)udDischargeTestAmps.Value;
                                testAmps = dischargeCurrent;
                                break;
                            case TestType.DutyCycle:
                                // Duty Cycle converts its load by type: at 12 V, a 4 ohm load
                                // gives 12/4 = 3 A, and a 36 W load gives 36/12 = 3 A.
                                switch ((ParamType)((ComboItem)cboDutyCycleType.SelectedItem).Value)
                                {
                                    case ParamType.Current:
                                        dischargeCurrent = (double)udDutyCycleLoad.Value;
                                        break;
                                    case ParamType.Resistance:
                                        dischargeCurrent = voltage / (double)udDutyCycleLoad.Value;
                                        break;
                                    case ParamType.Power:
                                        dischargeCurrent = (double)udDutyCycleLoad.Value / voltage;
                                        break;
                                }
                                testAmps = dischargeCurrent;
                                break;
                            case TestType.ConstantPower:
                                // Constant Power current is watts over the measured voltage, for
                                // example 60 W at 12 V gives 5 A.
                                dischargeCurrent = (double)udConstantPowerWatts.Value / voltage;
                                testAmps = dischargeCurrent;
                                break;
                            case TestType.ConstantResistance:
                                // Constant Resistance current is the measured voltage over the
                                // resistance, for example 12 V over 2 ohms gives 6 A.
                                dischargeCurrent = voltage / (double)udConstantResistance.Value;
                                testAmps = dischargeCurrent;
                                break;
                            case TestType.ChargeDischarge:
                                dischargeCurrent = (double)nUDcdTestAmps.Value;
                                testAmps = dischargeCurrent;
                                break;
                            case TestType.PowerProfile:
                                // Power Profile checks the final cutoff current against the
                                // limits, while testAmps holds the current increment; an initial
                                // current above the cutoff is rejected.
                                dischargeCurrent = (double)nUDppCutoffCurrent.Value;
                                testAmps = (double)nUDppCurrentIncrement.Value;
                                if (updPowerProfileInitialCurrent.Value > nUDppCutoffCurrent.Value)
                                {
                                    Program.WarnUser(this, "The initial current entered for Power Profile is larger than the final current.");
                                    return;
                                }
                                break;
                            case TestType.QuickTest:
                                dischargeCurrent = (double)udQuickTestAmps.Value;
                                testAmps = dischargeCurrent;
                                break;
                            case TestType.TimedDischarge:
                                dischargeCurrent = (double)nUDTDTestAmps.Value;
                                testAmps = dischargeCurrent;
                                break;
                            case TestType.MultipleDischarge:
                                TestInfo.MultipleDischargeTestTypeData TestData = (TestInfo.MultipleDischargeTestTypeData)this.TestTypeData;
                                // When the steps are in amps the largest step current is used as
                                // is; otherwise MaxAmps is treated as power and divided by
                                // voltage, so 120 at 12 V gives 10 A. testAmps takes the smallest
                                // step for the minimum-current check.
                                dischargeCurrent = (cboMDUnits.SelectedItem.ToString().Equals("Amps", StringComparison.OrdinalIgnoreCase) 
                                    ? TestData.MaxAmps 
                                    : TestData.MaxAmps / voltage);
                                testAmps = TestData.MinAmps;
                                // An end time of zero across the steps is rejected before any
                                // further checks.
                                if (TestData.EndTime == 0)
                                {
                                    Program.WarnUser(this, Properties.Resources.frmNewTest_OnOK_mdSecsZeros);
                                    return;
                                }
                                break;
                            case TestType.Dynamic:
                                switch ((ParamType)((ComboItem)cboDynLoadType.SelectedItem).Value)
                                {
                                    case ParamType.Current:
                                        dischargeCurrent = (double)nUDDynUnits.Value;
                                        break;
                                    case ParamType.Resistance:
                                        double resistance = (double)nUDDynUnits.Value;
                                        // A negative resistance sets the current to -1 instead of
                                        // dividing.
                                        if (resistance >= 0)
                                        {
                                            dischargeCurrent = voltage / resistance;
                                        }
                                        else
                                        {
                                            dischargeCurrent = -1;
                                        }
                                        break;
                                    case ParamType.Power:
                                        dischargeCurrent = (double)nUDDynUnits.Value / voltage;
                                        break;
                                }
                                testAmps = dischargeCurrent;
                                break;
                            case TestType.InternalResistance:
                                testAmps = (double)udInternalResistanceCurrent.Value;
                                // The checked current is the larger of the second-tier draw and
                                // the test current, so 5 A and 8 A give 8 A.
                                dischargeCurrent = ((double)sndTierAmpDraw.Value > testAmps) ? (double)sndTierAmpDraw.Value : testAmps;
                                break;
                        }

                        // This only logs through the assert; it does not stop a Charge/Discharge
                        // start when no charger is found.
                        Program.g_Logger.Assert(!(testType == TestType.ChargeDischarge &&
                            ChargerIO.GetDeviceCount() < 1), "invalid charger state");

                        // The shared sample-rate combo is checked against the device for every
                        // test type in this branch, including those that set their interval from
                        // another combo.
                        if (!m_NullableEngine.isValidSampleRate(CBAEngine.SampleRateStringToMilli((string)cboSampleRate.SelectedValue)))
                        {
                            Program.WarnUser(this, "The selected sample rate is invalid for this device"); //S-3
                            return;
                        }
                        

                        switch (testType)
                        {
                            case TestType.DutyCycle:
                                // Both duty-cycle periods must meet the device's minimum time for
                                // this test type; the message quotes that minimum from getMinTime
                                // without the amplifier flag.
                                if (!m_NullableEngine.isValidMinTime((double)udDutyCyclePeriodOn.Value, testType))
                                {
                                    Program.WarnUser(this, "The time entered for period on is too low.\n"
                                        + "The lowest time allowed for this device and test is " 
                                        + m_NullableEngine.getMinTime(testType, false).ToString() + " second(s).");
                                    return;
                                }
                                if (!m_NullableEngine.isValidMinTime((double)udDutyCyclePeriodOff.Value, testType))
                                {
                                    Program.WarnUser(this, "The time entered for period off is too low.\n"
                                        + "The lowest time allowed for this device and test is "
                                        + m_NullableEngine.getMinTime(testType, false).ToString() + " second(s).");
                                    return;
                                }
                                if (usingPresetProfile && (double)udDutyCyclePeriodOn.Value < CBAEngine.SampleRateStringToSeconds((string)cboSampleRate.SelectedValue))
                                {
                                    string warnDutyCycleMessage = "The Sample rate you have selected is slower than the time entered for period on. Do you want to continue anyway?";
                                    string warnSDMessage = string.Format(warnDutyCycleMessage, m_NullableEngine.MinCurrent.ToString("0.00"));
                                    // When the setting is on, the user is asked, and the out value
                                    // from TogglePromptUser, negated, becomes the new setting; a
                                    // true out value therefore suppresses this prompt on later
                                    // starts.
                                    if (Program.g_AppSettings.WarnOnDutyCycleSampleRate)
                                    {
                                        bool cancel;
                                        DialogResult warnSimpleResult = Program.TogglePromptUser(this, warnSDMessage, out cancel, true, true);
                                        Program.g_AppSettings.WarnOnDutyCycleSampleRate = !cancel;
                                        if (warnSimpleResult == DialogResult.No)
                                        {
                                            return;
                                        }
                                    }

                                    // This second Yes/No prompt is shown whenever the period-on
                                    // check fires under the preset profile, whether or not the
                                    // toggle prompt was shown.
                                    if (Program.PromptUser(this,
                                        "The Sample rate you have selected is slower than the time entered for period on. Do you want to continue anyway?",
                                        MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.No)
                                        return;
                                }
                                if (usingPresetProfile && (double)udDutyCyclePeriodOff.Value < CBAEngine.SampleRateStringToSeconds((string)cboSampleRate.SelectedValue))
                                {
                                    string warnDutyCycleMessage = "The Sample rate you have selected is slower than the time entered for period off. Do you want to continue anyway?";
                                    string warnSDMessage = string.Format(warnDutyCycleMessage, m_NullableEngine.MinCurrent.ToString("0.00"));
                                    if (Program.g_AppSettings.WarnOnDutyCycleSampleRate)
                                    {
                                        bool cancel;
                                        DialogResult warnSimpleResult = Program.TogglePromptUser(this, warnSDMessage, out cancel, true, true);
                                        Program.g_AppSettings.WarnOnDutyCycleSampleRate = !cancel;
                                        if (warnSimpleResult == DialogResult.No)
                                        {
                                            return;
                                        }
                                    }
                                }

                                break;
                            case TestType.MultipleDischarge:
                                bool anyTimesInvalid = false, anyTimesInTooLowSR = false;
                                // The scan stops early once both a too-short step and a step
                                // shorter than the sample interval have been found, because
                                // neither flag can change after that.
                                for (int row = 0; row < MdtGuiGetNumSteps() && !(anyTimesInvalid && anyTimesInTooLowSR); row++)
                                {
                                    double duration = MdtGuiGetDuration(row);
                                    anyTimesInvalid |= !m_NullableEngine.isValidMinTime(duration, testType);
                                    anyTimesInTooLowSR |= duration < CBAEngine.SampleRateStringToSeconds((string)cboSampleRate.SelectedValue);
                                }
                                // A step below the device minimum always blocks the start, while a
                                // step shorter than the sample interval only produces an optional
                                // warning under the preset profile.
                                if (anyTimesInvalid)
                                {
                                    Program.WarnUser(this, "The time entered for one of the steps is too low.\n"
                                        + "The lowest time allowed for this device and test is "
                                        + m_NullableEngine.getMinTime(testType, false).ToString() + " second(s).");
                                    return;
                                }
                                else if (usingPresetProfile && anyTimesInTooLowSR)
                                {
                                    string warnSRMessage = "The Sample rate you have selected is slower than the time entered for one of the steps. Do you want to continue anyway?";
                                    string warnSRMessageLS = string.Format(warnSRMessage, m_NullableEngine.MinCurrent.ToString("0.00"));
                                    if (Program.g_AppSettings.WarnOnMultipleDischargeSampleRate)
                                    {
                                        bool cancel;
                                        DialogResult warnSRResult = Program.TogglePromptUser(this, warnSRMessageLS, out cancel, true, true);
                                        Program.g_AppSettings.WarnOnMultipleDischargeSampleRate = !cancel;
                                        if (warnSRResult == DialogResult.No)
                                        {
                                            return;
                                        }
                                    }
                                }
                                break;
                            case TestType.TimedDischarge:
                                {
                                    TestInfo.TimedDischargeTestTypeData ttd =
                                        this.TestTypeData as TestInfo.TimedDischargeTestTypeData;
                                    // In percent mode the starting percent must be strictly above
                                    // the ending value; equal values are rejected too.
                                    if (ttd != null && 
                                        ttd.dischargeUnits == TestInfo.TimedDischargeTestTypeData.unitType.Percent
                                        && ttd.startingPercent <= ttd.endingCapacity)
                                    {
                                        Program.WarnUser(this, "The starting percent of the battery is lower than the ending percent. Please make sure you have entered the correct information before trying again.");
                                        return;
                                    }
                                }
                                break;
                            case TestType.ChargeDischarge:
                                // The two charge-back boxes are mutually exclusive.
                                if (chkcdChargeBack.Checked && chkcdChargeBackFull.Checked)
                                {
                                    Program.WarnUser(this, "Only one charge back option can be selected.");
                                    return;
                                }
                                break;
                        }

                        // A firmware date equal to the fixed DateTime used in this comparison is
                        // read as a failed calibration check; these warnings inform the user but
                        // do not stop the start, and they are skipped when the primary engine is
                        // an EngineAMP2PC.
                        if (m_NullableEngine.FirmwareDate == new DateTime(1970, 1, 1) && !(m_NullableEngine is EngineAMP2PC))
                        {
                            Program.WarnUser(this, "Primary unit failed a calibration validation check. It is either uncalibrated, or has a calibration error. Please contact DALRORIX support.");
                        }
                        if (NullableEngine2 != null && NullableEngine2.FirmwareDate == new DateTime(1970, 1, 1) && !(m_NullableEngine is EngineAMP2PC))
                        {
                            Program.WarnUser(this, "Unit 2 failed a calibration validation check. It is either uncalibrated, or has a calibration error. Please contact DALRORIX support.");
                        }
                        if (NullableEngine3 != null && NullableEngine3.FirmwareDate == new DateTime(1970, 1, 1) && !(m_NullableEngine is EngineAMP2PC))
                        {
                            Program.WarnUser(this, "Unit 3 failed a calibration validation check. It is either uncalibrated, or has a calibration error. Please contact DALRORIX support.");
                        }
                        // validate the test parameters
                        bool chargeDischargeFirstIsCharge =
                            testType == TestType.ChargeDischarge &&
                            _cbocdFirst_IndexToPhase() == TestInfo.ChargeDischargeTestTypeData.Phase.Charge;

                        // At or below the cutoff voltage the start waits for voltage to appear,
                        // except for a Charge/Discharge test whose first phase is charge, since
                        // charging can begin from a flat battery.
                        if ((voltage <= TestCutoffV) && !chargeDischargeFirstIsCharge)
                        {
                            btnStart.Enabled = false;
                            btnCancel.Enabled = false;
                            // show zero voltage dialog
                            bool abort = false;
                            // Start and Cancel are disabled while the zero-voltage window waits,
                            // so the user cannot start or close this dialog at the same time.
                            ZeroVoltageWarning = new frmZeroVoltage();

                            // changed to only allow the one voltage box, 
                            // since the text above is useful and the cancel button brings you back
                            ZeroVoltageWarning.Show();
                            // Start and Cancel are re-enabled once the wait ends, whether it
                            // ended on abort or on the voltage coming up.
                            abort = ZeroVoltageWarning.waitforVoltageOrAbort(NullableEngine1, TestCutoffV);

                            // re-enable dialog
                            btnStart.Enabled = true;
                            // If the wait ends on abort, OnOK returns with the controls enabled
                            // again so the user can change settings or cancel.
                            btnCancel.Enabled = true;
                            if (abort)
                            {
                                return;
                            }

                        }

                        // The measured voltage may exceed the entered nominal voltage by up to 40
                        // percent; for 12 V that allows up to 16.8 V.
                        if (voltage > (double)udVoltage.Value * 1.4f)
                        {
                            Program.WarnUser(this, IXMENEX.Properties.Resources.frmNewTest_OnOK_High_Voltage);
                            return;
                        }
                        // Devices with DA current mode skip the minimum-current check; others
                        // refuse a requested current below MinCurrent.
                        if (!m_NullableEngine.SupportsDACurrentMode &&
                            testAmps < m_NullableEngine.MinCurrent)
                        {
                            Program.WarnUser(this, "The Test Amps you specified is below the minimum value for the " + Branding.Instance.GetProductShort + " device.\r\n\r\nPlease choose a value of " + m_NullableEngine.MinCurrent.ToString("0.00") + " or above.");
                            return;
                        }
                        // requestedAmps keeps the user's current for the offset check later,
                        // because testAmps is reused from here on as the largest current the
                        // hardware allows.
                        double requestedAmps = testAmps;

                        // check that the test amps does not exceed 
                        if (grpAmplifier.Visible && !radNoAmp.Checked)
                        {
                            //Amplifier Watt is selected
                            watts = SelectMaxWattsByAmpType(m_NullableEngine);
                            // With an amplifier selected, the limit is the amplifier wattage over
                            // the measured voltage; the unit-count logic below is not used.
                            testAmps = watts / voltage;

                        }
                        else
                        {
                            //the unit with the amplifier has the factory original limit.
                            watts = m_NullableEngine.MaxWattage;
                            // Without an amplifier, the wattage of every attached unit is first
                            // summed to get a combined power limit.
                            if (NullableEngine2 != null)
                            {
                                watts += NullableEngine2.MaxWattage;
                            }
                            if (NullableEngine3 != null)
                            {
                                watts += NullableEngine3.MaxWattage;
                            }
                            testAmps = watts / voltage;

                            if (!(m_NullableEngine is EngineMPUSB || m_NullableEngine is EngineAMP2PC)) // AMP modes
                            {
                                //cap is a bit confusing. it isn't actually the battery capacity
                                if ((double)udCapacity.Value <= 1)
                                {
                                    // For these devices the limit is reduced by the capacity box:
                                    // 500 W at 10 V gives 50 A at capacity 1 or less, 41.7 A up to
                                    // 3.5, and 33.3 A above that.
                                    testAmps = watts / voltage;
                                }
                                else if ((double)udCapacity.Value <= 3.5)
                                {
                                    testAmps = (5.0 / 6.0) * watts / voltage;
                                }
                                else
                                {
                                    testAmps = (2.0 / 3.0) * watts / voltage;
                                }

                                // Above capacity 1, the limit is also capped at the device
                                // MaxCurrent, but only when the requested current itself exceeds
                                // MaxCurrent.
                                if ((double)udCapacity.Value > 1 && (dischargeCurrent > m_NullableEngine.MaxCurrent) && (testAmps > m_NullableEngine.MaxCurrent))
                                    testAmps = m_NullableEngine.MaxCurrent;

                            }
                            else //standalone
                            {
                                // A single EngineMPUSB or EngineAMP2PC is capped at its
                                // MaxCurrent; in multi-unit mode the cap is replaced by the power
                                // rule below.
                                if (testAmps > m_NullableEngine.MaxCurrent && !(InMultiUnitMode()))
                                    testAmps = m_NullableEngine.MaxCurrent;
                                else//multi-unit mode
                                {
                                    // Multi-unit power is the lowest unit wattage times the number
                                    // of units, so units of 300 W and 250 W allow 2 × 250 = 500 W.
                                    int numUnits = 1;
                                    //get lowest power rating and multiply by the number of devices
                                    watts = m_NullableEngine.MaxWattage;
                                    if (NullableEngine2 != null)
                                    {
                                        numUnits++;
                                        if (NullableEngine2.MaxWattage < watts)
                                            watts = NullableEngine2.MaxWattage;
                                    }

                                    if (NullableEngine3 != null)
                                    {
                                        numUnits++;
                                        if (NullableEngine3.MaxWattage < watts)
                                            watts = NullableEngine3.MaxWattage;
                                    }

                                    watts *= numUnits;

                                    testAmps = watts / voltage;
                                }
                            }
                        }

                        // if power is higher than that supported on this device
                        if (Program.g_AppSettings.IgnoreAmplifierWattageLimits)
                        {
                            // With limits ignored, both the amp and watt limits become large
                            // values, so the power-limit checks below do not trip for ordinary
                            // requests.
                            testAmps = 99999;
                            watts = 99999;
                        }

                        // When the wattage equals MaxWattage0, a request up to 10 percent over the
                        // limit is allowed after confirmation: with a 40 A limit, 42 A is accepted
                        // and the limit becomes 44 A.
                        if (watts == m_NullableEngine.MaxWattage0 &&
                            testAmps > 0 && 
                            dischargeCurrent > testAmps && dischargeCurrent < 1.1 * testAmps)
                        {
                            // Internal Resistance gets the 10 percent allowance without being
                            // asked.
                            if (testType != TestType.InternalResistance)
                            {
                                string message = string.Format("The Test Amps specified exceeds the rating of the {0} at {1:F2}A. There is some tolerance, but you won't be allowed to exceed {2:F2}A.\r\nDo you want to continue?", Branding.Instance.GetProductShort, testAmps, 1.1 * testAmps);
                                DialogResult result = Program.PromptUser(this, message, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                                if (result == DialogResult.No)
                                {
                                    return;
                                }
                            }
                            testAmps *= (1 + 0.1);
                        }


                        // Any request still above the limit stops the start; a limit of zero or
                        // less skips this check.
                        if (testAmps > 0 && dischargeCurrent > testAmps)
                        {
                            string title = "Power limit exceeded";
                            string amperage = string.Format("{0:F2}", testAmps);
                            string message = "The Test Amps specified exceeds the rating of the " + Branding.Instance.GetProductShort + ".  Please enter a Test Amps value less than " + amperage + ".\n Measured Voltage: " + voltage + "\n Amps: " + dischargeCurrent;
                            if (Branding.Instance.IsAdvertsHidden)
                            {
                                MessageBox.Show(message, title);
                            }
                            else
                            {
                                // The link warning window is created on first use and reused on
                                // later failures.
                                if (m_linkWarning == null)
                                {
                                    m_linkWarning = new ImageWithLinkWarningBase();
                                }
                                m_linkWarning.Show(this, title, message + "\n\n" + "You may also use a CBA Amplifier to boost the " + Branding.Instance.GetProductShort + "'s power limit.", NEED_AMP_LINK_TEXT, AMP_LINK, IXMENEX.Properties.Resources.CBAAmpsmall);
                            }
                            return;
                        }

                        // A Battery built from the selected type, capacity and cell count supplies
                        // the recommended peak current and minimum discharge voltage for the
                        // checks below.
                        BatteryType type = (BatteryType)((ComboItem)cboBatteryType.SelectedItem).Value;
                        Battery btt = new Battery(type);
                        btt.Capacity = (double)udCapacity.Value;
                        btt.NumCells = (int)udCells.Value;
                        if (usingPresetBatteryProfile && dischargeCurrent > btt.PeakLoadCurrent)
                        {
                            string message = string.Format("The Test Amps you specified is higher than the recommended peak current for a battery of this type and capacity.  The recommended peak current is {0:0.00}.\r\n\r\nDo you want to use the selected Test Amps anyway?", btt.PeakLoadCurrent);
                            if (Program.g_AppSettings.WarnOnTestAmpsTooHigh)
                            {
                                bool cancel;
                                DialogResult result = Program.TogglePromptUser(this, message, out cancel, true, true);
                                Program.g_AppSettings.WarnOnTestAmpsTooHigh = !cancel;
                                if (result == DialogResult.No)
                                {
                                    return;
                                }
                            }
                        }

                        // This compares against the MaxVoltage of NullableEngine1, and unlike the
                        // other prompts it uses an OK/Cancel box that has no do-not-ask option.
                        if (voltage > NullableEngine1.MaxVoltage)
                        {
                            string message = "The currently measured voltage is higher than the recommended maximum voltage for the current testing unit you are using. The recommended maximum for this unit is: " + NullableEngine1.MaxVoltage + " Do you want to continue the test anyways?";
                            DialogResult result = MessageBox.Show(message, "Warning: Max Voltage Exceeded", MessageBoxButtons.OKCancel);
                            if (result == DialogResult.Cancel)
                            {
                                return;
                            }
                        }

                        if (usingPresetBatteryProfile && ShouldWarnOnLowCutoffV(btt))
                        {
                            string message = string.Format("You have selected a target voltage that is less than the minimum recommended discharge voltage for a battery of this type. The recommended minimum voltage is {0:0.00}.\r\n\r\nDo you want to use the selected target voltage anyway?", btt.MinDischargeVoltage);

                            if (Program.g_AppSettings.WarnOnCutoffVTooLow)
                            {
                                bool cancel;

                                DialogResult result = Program.TogglePromptUser(this, message, out cancel, true, true);

                                Program.g_AppSettings.WarnOnCutoffVTooLow = !cancel;

                                if (result == DialogResult.No)
                                {
                                    return;
                                }
                            }
                        }

                        // Charge/Discharge with neither a cutoff voltage nor a maximum discharge
                        // time leaves the discharge phase without an end condition, so the user is
                        // asked to confirm.
                        if (usingPresetProfile &&
                            (TestType)m_TestTypeSelector.SelectedTestType == TestType.ChargeDischarge &&
                            !chkcdCutoffVEnabled.Checked &&
                            !chkcdMaxDischargeTime.Checked)
                        {
                            string message = "You have not selected a target voltage or a maximum duration for the discharge phase.\r\n\r\nDo you want to start the test anyway?";

                            if (Program.g_AppSettings.WarnOnCDNoDischargeEndConditions)
                            {
                                bool cancel;

                                DialogResult result = Program.TogglePromptUser(this, message, out cancel, true, true);

                                Program.g_AppSettings.WarnOnCDNoDischargeEndConditions = !cancel;

                                if (result == DialogResult.No)
                                {
                                    return;
                                }
                            }
                        }

                        // The offset is the device's stored CurrentOffset divided by 1000 and
                        // negated, so a CurrentOffset of -50 gives 0.05; it stays 0 when the
                        // serial number is not known to Program.DeviceNames.
                        double offset = 0;
                        if (Program.DeviceNames.getCBAFromSerial(m_NullableEngine.SerialNumber) != null) 
                        { 
                            offset =  Program.DeviceNames.getCBAFromSerial(m_NullableEngine.SerialNumber).CurrentOffset / 1000 * -1; 
                        }
                       

                        // Power Profile skips the offset check and instead requires both its
                        // cutoff current and its increment to be above zero.
                        if (testType != TestType.PowerProfile)
                        {
                            if (requestedAmps < offset)
                            {
                                string message = string.Format("The Test Amps you specified is smaller than the Current Offset.\r\n\r\nUse a Test Amps value greater than {0:0.00}.", offset);
                                Program.WarnUser(this, message);
                                return;
                            }
                        }
                        else if ((double)nUDppCutoffCurrent.Value <= 0 || (double)nUDppCurrentIncrement.Value <= 0)
                        {
                            string message = string.Format("Please specify a Cutoff Current or Current Increment greater than 0.00.");
                            Program.WarnUser(this, message);
                            return;
                        }

                        // An internal temperature of 65 °C or more blocks the start.
                        if (m_NullableEngine.AvgInternalTempC >= 65)
                        {
                            Program.WarnUser(this, IXMENEX.Properties.Resources.frmNewTest_OnOK_IntTemp);
                            return;
                        }

                        // Under the preset profile, drawing more than 20 A from below 3 V brings
                        // up an optional confirmation.
                        if (usingPresetProfile && voltage < 3 && dischargeCurrent > 20 && Program.g_AppSettings.WarnOnHighCurrentLowVoltage)
                        {
                            bool cancel;

                            DialogResult result = Program.TogglePromptUser(this, IXMENEX.Properties.Resources.frmNewTest_OnOK_HighAmps, out cancel, true, true);
                            Program.g_AppSettings.WarnOnHighCurrentLowVoltage = !cancel;

                            if (result == DialogResult.No)
                            {
                                return;
                            }
                        }

                        if ((TestType)m_TestTypeSelector.SelectedTestType == TestType.QuickTest && nUDqtTestLength.Value == 0)
                        {
                            Program.WarnUser(this, "Test Length must be greater than zero");
                            return;
                        }
                    }

                    // save options
                    if (m_SelectedProfile == null)
                    {
                        // A profile is always present from here on, so the last-profile name can
                        // be saved even when none was selected.
                        m_SelectedProfile = new TestProfile();
                    }

                    if (m_SelectedProfile != null)
                    {
                        Program.g_AppSettings.LastTestProfile = m_SelectedProfile.Name;

                        // if the data changed, ask the user if they want to save
                        DialogResult rsv = checkProfileIfChanged(false);
                        if (rsv == DialogResult.Cancel)
                        {
                            return;
                        }
                        else
                        {
                            Program.g_AppSettings.Save();
                        }
                    }

                    Program.g_AppSettings.LastBatteryType = (BatteryType)((ComboItem)cboBatteryType.SelectedItem).Value;
                    Program.g_AppSettings.LastTestType = (TestType)m_TestTypeSelector.SelectedTestType;
                    var temp = PowerAmpType;
                    // When the amplifier group is hidden, the saved amplifier type is recorded as
                    // NA instead of the radio selection.
                    if (!grpAmplifier.Visible) temp = PowerAmpType.NA;
                    Program.g_AppSettings.LastPowerAmpType = temp;
                }
                else if (string.IsNullOrEmpty(txtTestName.Text.TrimEnd()))
                {
                    Program.WarnUser(this, "Please type a name in the Test Name box.");        // user has to type a name
                    return;
                }

                // base.OnOK is reached only when every check passed or was confirmed; every
                // earlier return leaves the dialog open.
                base.OnOK();
            }
            catch (Exception ex)
            {
                // Any exception, including the NotImplementedException from unsupported amplifier
                // sizes, goes to Program.ErrorHandler instead of escaping the handler.
                Program.ErrorHandler(ex);
            }
        }
        
        private bool ShouldWarnOnLowCutoffV(Battery bat)
        {
            // For test types with a cutoff, other than Charge/Discharge, a 0.05 V margin applies:
            // with a 3.00 V minimum, a cutoff of 2.95 V or below warns.
            bool tFirst = (TestType)m_TestTypeSelector.SelectedTestType != TestType.ChargeDischarge &&
                    _HasCutoffV((TestType)m_TestTypeSelector.SelectedTestType) &&
                    TestCutoffV <= bat.MinDischargeVoltage - 0.05;

            // Charge/Discharge checks its own cutoff box, only when enabled, and warns at the
            // minimum itself with no margin.
            bool tSecond = (TestType)m_TestTypeSelector.SelectedTestType == TestType.ChargeDischarge &&
                    chkcdCutoffVEnabled.Checked &&
                    (double)updcdCutoffV.Value <= bat.MinDischargeVoltage;

            return (tFirst || tSecond);
        }

        private bool _HasCutoffV(TestType selectedTestType)
        {
            // Mission Profile, Charge Monitor, Power Profile and Internal Resistance have no
            // cutoff voltage, so the low-cutoff warning never applies to them.
            return
                    selectedTestType != TestType.MissionProfile &&
                    selectedTestType != TestType.ChargeMonitor &&
                    selectedTestType != TestType.PowerProfile &&
                    selectedTestType != TestType.InternalResistance;
        }

        /// <summary>
        /// Select power a.k.a Amplifier Max Wattage based on GUI and amp type.
        /// </summary>
        /// <param name="eng">Microcontroller communication class</param>
        /// <returns></returns>
        private double SelectMaxWattsByAmpType(CBAEngine eng)
        {
            // Each amplifier radio button maps to one of the engine's wattage properties; the
            // three largest sizes throw NotImplementedException, and a state with no radio checked
            // throws InvalidProgramException.
            double returnValue;

            if (radNoAmp.Checked)
            {
                returnValue = eng.MaxWattage;
            }
            else if (rad1Amp.Checked)
            {
                returnValue = eng.MaxWattage1;
            }
            else if (rad2Amp.Checked)
            {
                returnValue = eng.MaxWattage2;
            }
            else if (rad2000Watt.Checked)
            {
                returnValue = eng.MaxWattage4;
            }
            else if (rad4000Watt.Checked)
            {
                returnValue = eng.MaxWattage8;
            }
            else if (rad8000Watt.Checked)
            {
                throw new NotImplementedException("8000W is not supported yet");
            }
            else if (rad12000Watt.Checked)
            {
                throw new NotImplementedException("12000W is not supported yet");
            }
            else if (rad16000Watt.Checked)
            {
                throw new NotImplementedException("16000W is not supported yet");
            }
            else
            {
                //should be never reached
                throw new InvalidProgramException("invalid state: radio button selected not found");
            }
            return returnValue;
        }

        /// <summary>
        /// Generates the duplicate test name by appending a number to the end.
        /// </summary>
        /// <param name="testName">Desired test name</param>
        /// <returns></returns>
        private static string _GetDuplicateTestName(string testName)
        {
            // A trailing "_" followed by digits is incremented, so "Run_3" becomes "Run_4"; a name
            // with no underscore gets "_1", and "Run_a" becomes "Run_a_1" because the suffix does
            // not parse.
            var nameHalf = testName;
            var nameInt = 1;

            if (testName.Contains("_"))
            {
                int delimiterIndex = testName.LastIndexOf("_");
                string intString = testName.Substring(delimiterIndex + 1, testName.Length - (delimiterIndex + 1));

                int intTest;
                bool couldParse = Int32.TryParse(intString, out intTest);

                if (couldParse)
                {
                    nameHalf = testName.Substring(0, delimiterIndex);
                    nameInt = intTest + 1;
                }
            }
            else
            {
                nameHalf = testName;
            }

            return nameHalf + "_" + nameInt.ToString();
        }

        private void _UpdateTestNameIfDuplicate()
        {
            // The comparison is exact and case-sensitive against the trimmed text.
            string currentTestName = txtTestName.Text.TrimEnd();

            // The loop keeps going with the renamed value, so later names in m_TestNames can bump
            // it again, but names already passed are not checked a second time.
            foreach (string testName in m_TestNames)
            {
                if (currentTestName == testName)
                {
                    currentTestName = _GetDuplicateTestName(testName);
                    txtTestName.Text = currentTestName;
                }
            }
        }

        private void udMDSP_KeyPress(object sender, KeyPressEventArgs e)
        {
            // The steps box accepts only digits and control keys such as Backspace, so signs and
            // separators are blocked.
            if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar))
                e.Handled = true;
        }

        private void udMDSP_TextChanged(object sender, EventArgs e)
        {
            // Each edit resizes the steps grid to the parsed count, which is 0 for empty or
            // unparsable text.
            resizeTblMD(udMDSP_getValue());
        }

        /// <summary>
        /// Gets the value of the Steps Box
        /// </summary>
        /// <returns></returns>
        private int udMDSP_getValue()
        {
            // Empty text or a number Convert.ToInt32 cannot handle, such as one that overflows,
            // yields 0 instead of throwing.
            int toReturn = 0;
            if (udMDSP.Text != null && udMDSP.Text.Length > 0)
            {
                try
                {
                    toReturn = Convert.ToInt32(udMDSP.Text);
                }
                catch (Exception)
                {
                }
            }
            return toReturn;
        }

        /// <summary>
        /// Sets the value of the Steps Box
        /// </summary>
        /// <param name="value"></param>
        private void udMDSP_setValue(int value)
        {
            // Setting the text also raises TextChanged, which resizes the grid to the new step
            // count.
            udMDSP.Text = Convert.ToString(value);
        }

        private void dgMDST_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Changes are ignored when no unit is attached or when the event reports a negative
            // row or column.
            if ((m_NullableEngine == null) ||
                (e.ColumnIndex < 0 ||
                e.ColumnIndex > datagridMDST.ColumnCount) ||
                (e.RowIndex < 0 ||
                e.RowIndex > datagridMDST.RowCount))
            {
                return;
            }

            double minValue;
            double value;

            bool isCurrent = false;
            
            // Column 2 holds a step duration, rounded to the logging resolution and checked
            // against the device's minimum time for Multiple Discharge, with the amplifier flag
            // passed on; every other column is treated as a current.
            if (e.ColumnIndex == 2)
            {
                minValue = m_NullableEngine.getMinTime(TestType.MultipleDischarge, !radNoAmp.Checked);
                value = frmImport.resolutionRoundSeconds(Convert.ToDouble(datagridMDST.Rows[e.RowIndex].Cells[e.ColumnIndex].Value));
            }
            else
            {
                minValue = m_NullableEngine.MinCurrent;
                isCurrent = true;
                value = Convert.ToDouble(datagridMDST.Rows[e.RowIndex].Cells[e.ColumnIndex].Value);
            }


            // A current of exactly zero is left alone, while a non-zero current or any duration
            // below the minimum is replaced by the minimum; with MinCurrent 0.5, entering 0.2
            // becomes 0.5 and a warning is shown.
            if ((value != 0) || !isCurrent)
            {
                if (value < minValue)
                {
                    // Writing the minimum raises this event again, but the new value equals the
                    // minimum and passes, so it does not loop.
                    datagridMDST.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = Convert.ToString(minValue);
                    displayTooLowWarning(false);
                }
            }
        }

        /// <summary>
        /// Make sure we don't have any invalid characters in our numeric cells
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgMDST_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            // DataGridView reuses its editing control, so the handler is removed before it may be
            // added again; without that, keystrokes would be filtered once per earlier edit.
            e.Control.KeyPress -= new KeyPressEventHandler(dgMDST_Keypress);
            // Only columns 1 and 2, the numeric columns, get the key filter.
            if (datagridMDST.CurrentCell.ColumnIndex == 2 || datagridMDST.CurrentCell.ColumnIndex == 1)//Desired column
            {
                TextBox tb = e.Control as TextBox;
                if (tb != null)
                {
                    tb.KeyPress += new KeyPressEventHandler(dgMDST_Keypress);
                }
            }
        }

        /// <summary>
        /// Checks if we are trying to input an invalid character in any of the cells
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgMDST_Keypress(object sender, KeyPressEventArgs e)
        {
            // The decimal separator comes from the current culture, so a comma is accepted where
            // the culture uses one.
            char ch = Convert.ToChar(Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar) && (e.KeyChar != ch))
            {
                e.Handled = true;
            }
            // A second separator is rejected once the text already contains one.
            if (e.KeyChar == ch && (sender as TextBox).Text.IndexOf(ch) > -1)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Gets the number of rows
        /// </summary>
        /// <returns></returns>
        private int MdtGuiGetNumSteps()
        {
            // The step count is the grid's row count, which the multiple-discharge validation in
            // OnOK loops over.
            return datagridMDST.Rows.Count;
        }

        /// <summary>
        /// Sets the name of the second column dynamically
        /// </summary>
        /// <param name="newString"></param>
        private void MdtGuiSetPowerString(string newString)
        {
            // The header of column 1 is replaced, so it can name the unit the second column uses.
            datagridMDST.Columns[1].HeaderText = newString;
        }

        /// <summary>
        /// Sets the value of a cell given its row and column
        /// </summary>
        /// <param name="step"></param>
        /// <param name="column"></param>
        /// <param name="value"></param>
        private void MdtGuiSetColumn(int step, int column, double value)
        {
            // A step index at or past the row count is ignored; the value is stored as text,
            // matching what the cell-change handler writes back.
            if (step < MdtGuiGetNumSteps())
            {
                string _strValue = Convert.ToString(value);
                datagridMDST.Rows[step].Cells[column].Value = _strValue;
            }
        }
    }

}

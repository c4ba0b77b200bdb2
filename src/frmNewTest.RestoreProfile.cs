/*
 * Copies a saved TestProfile into every control of the new-test form, then fires the test-type
 * change handler once so the visible panels match the restored type. While the copy runs,
 * RestoreProfile raises the shared m_CodeUpdating counter and lowers it in a finally block. When
 * the test-type selector is active for a new test file, it calls enableValidTestTypes before
 * choosing the profile's test type. enableValidTestTypes turns test types on according to the
 * engine's class, its operating mode, whether extended tests are allowed and whether a charger
 * device is connected. setMinTimeForNumericUpDownByTestType sets a spinner's lower bound from the
 * engine's minimum time for a test type.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using C1.Win.C1Command;
using FieldInfo = System.Reflection.FieldInfo;

namespace IXMENEX
{
    internal partial class frmNewTest : frmOKCancelApplyBase
    {
        /// <summary>
        /// Bumps m_CodeUpdating for the whole copy. The finally block lowers it only while it is
        /// above zero, so a counter already at zero stays at zero. The handler call after the
        /// finally runs outside the raised section.
        /// </summary>
        private void RestoreProfile(TestProfile tp)
        {

            m_CodeUpdating++;
            try
            {
                // Reset the battery type
                foreach (object item in cboBatteryType.Items)
                {
                    // Casts each ComboItem's Value to BatteryType and selects the first equal one.
                    // If nothing matches, the previous selection stays.
                    if (((BatteryType)((ComboItem)item).Value) == tp.BatteryType)
                    {
                        cboBatteryType.SelectedItem = item;
                        break;
                    }
                }

                // Battery
                SetUpDownValue(udCapacity, (decimal)tp.BatteryCapacity);
                SetUpDownValue(udVoltage, (decimal)tp.BatteryVoltage);
                SetUpDownValue(udCells, (decimal)tp.BatteryCells);
                SetUpDownValue(udBatteryWeight, (decimal)tp.BatteryWeight);
                SetUpDownValue(udBatteryAge, (decimal)tp.BatteryAge);
                txtBatteryManufacturer.Text = tp.BatteryManufacturer;
                txtBatteryNotes.Text = tp.BatteryNotes;

                // Optional Setup Items
                cboSampleRate.DataSource = m_NullableEngine.getValidSampleRates();
                // All three sample-rate combos share one data source array, so an index i names
                // the same rate in each of them.
                cbocdSampleRate.DataSource = cbocmSampleRate.DataSource = cboSampleRate.DataSource;
                if (m_NullableEngine.isValidSampleRate(tp.sampleRate))
                {
                    // Converts each valid rate string to milliseconds and compares it with the
                    // profile's rate. On a match, all three combos take index i. There is no
                    // break, so the last match wins. An invalid rate leaves whatever selection the
                    // data binding produced.
                    for (int i = 0; i < m_NullableEngine.getValidSampleRates().Length; i++)
                    {
                        if (CBAEngine.SampleRateStringToMilli(m_NullableEngine.getValidSampleRates()[i]) == tp.sampleRate)
                        {
                            cboSampleRate.SelectedIndex = cbocdSampleRate.SelectedIndex = cbocmSampleRate.SelectedIndex = i;
                        }
                    }
                }

                FormUpdatePowerAmp(tp.PowerAmps);

                // USER CUTOFF VOLTAGE and CURRENT
                m_testCutoff.Voltage = (decimal)tp.CutoffVoltage;
                m_testCutoff.Current = (decimal)tp.CutoffCurrent;
                // True only when an engine exists and allows extended tests. It gates the
                // temperature-graph and recovery checkboxes restored below.
                bool ete = m_NullableEngine != null && Program.ExtendedAllowed(m_NullableEngine);
                // TestType
                if (m_TestTypeSelector.parent.Enabled && m_bIsNewTestFile)
                {
                    //enable any tests here
                    if (m_NullableEngine != null)
                    {
                        enableValidTestTypes();
                    }
                    // Runs only when the selector's parent is enabled and this is a new test file,
                    // so the third argument is false here. MissionProfile is the alternative type
                    // passed alongside the profile's own type.
                    m_TestTypeSelector.SelectTestTypeOr(tp.TestType, TestType.MissionProfile, !m_bIsNewTestFile);
                }
                // MissionProfile
                SetUpDownValue(udMissionProfileAvgCurrent, (decimal)tp.MissionCurrent);
                SelectComboItem(cboMissionProfileGraph, tp.MissionGraphType);
                SetUpDownValue(udMissionProfileMinTime, (decimal)tp.MissionDuration);
                chkMissionStopAfterTime.Checked = tp.MissionStopMinTime;
                chkStopMissionAfterCapacity.Checked = tp.MissionStopCapacity;

                // OBSOLETE Discharge
                SetUpDownValue(udDischargeTestAmps, (decimal)tp.DischargeCurrent);
                SelectComboItem(cboDischargeGraph, tp.DischargeGraphType);
                // The threshold type must be selected before the switch below, which reads this
                // combo's selected item to decide which value fills udMissionThreshold.
                SelectComboItem(cboMissionThresholdType, tp.MissionThresholdType);

                // Version 1.9 Enhancements
                chkDischargeGraphTemp.Checked = ete && tp.DischargeGraphTemp && chkDischargeGraphTemp.Enabled;
                chkDischargeRecovery.Checked = ete && tp.DischargeRecovery;
                SetUpDownValue(udDischargeRecovery, (decimal)tp.DischargeRecoveryDur);

                // Version 1.9.12 Change
                radMissionUsingCapacity.Checked = tp.MissionPassFail;
                radMissionUsingTime.Checked = !tp.MissionPassFail;

                SetUpDownValue(udTimeToMonitor, (decimal)tp.DischargeMonitoringTime);


                // ChargeMonitor
                switch ((ParamType)((ComboItem)cboMissionThresholdType.SelectedItem).Value)
                {
                    case ParamType.Percentage:
                        SetUpDownValue(udMissionThreshold, (decimal)tp.DischargePercent);
                        break;
                    case ParamType.MinAh:
                        SetUpDownValue(udMissionThreshold, (decimal)tp.DischargeMinAh);
                        break;
                    case ParamType.MinWattHrs:
                        SetUpDownValue(udMissionThreshold, (decimal)tp.DischargeMinWattHrs);
                        break;
                }
                SetUpDownValue(udChargeMonitorTime, (decimal)tp.ChargeMonitorMaxTime);
                SelectComboItem(cboChargeMonitorGraph, tp.ChargeMonitorGraphType);

                // Version 1.9 Enhancements
                this.chkChargeMonitorGraphTemp.Checked = ete && tp.ChargeMonitorGraphTemp;
                this.chkMonitorAllowCharge.Checked = tp.ChargeMonitorAllowCharge;
                this.chkMonitorMaxChargeDurEnabled.Checked = tp.ChargeMonitorMaxChargeDurEnabled;

                // The unit is applied only when the profile has one. IndexOf returns -1 for a unit
                // not in the list, and a SelectedIndex of -1 clears the combo's selection.
                if (tp.ChargeMonitorMaxChargeDurUnit != null)
                    this.cboMonitorMaxChargeDurUnit.SelectedIndex = this.cboMonitorMaxChargeDurUnit.Items.IndexOf(tp.ChargeMonitorMaxChargeDurUnit);
                // Assigning NumericUpDown.Value directly throws ArgumentOutOfRangeException when
                // the value lies outside Minimum..Maximum. The same holds for the other direct
                // assignments below.
                this.updMonitorMaxChargeDur.Value = (decimal)tp.ChargeMonitorMaxChargeDur;
                this.chkMonitorCutoffCurrentEnabled.Checked = tp.ChargeMonitorCutoffCurrentEnabled;
                this.updMonitorCutoffCurrent.Value = (decimal)tp.ChargeMonitorCutoffCurrent;

                this.updMonitorStopChargeExceeding.Value = (decimal)tp.ChargeMonitorStopChargeExceeding;
                this.chkMonitorStopChargeExceeding.Checked = tp.ChargeMonitorStopChargeExceedingEnabled;

                // DutyCycle
                SetUpDownValue(udDutyCycleLoad, (decimal)tp.DutyCycleCurrent);
                SetUpDownValue(udDutyCyclePeriodOn, (decimal)tp.DutyCyclePeriodOn);
                SetUpDownValue(udDutyCyclePeriodOff, (decimal)tp.DutyCyclePeriodOff);
                SelectComboItem(cboDutyCycleType, tp.DutyCycleLoadType);
                SelectComboItem(cboDutyCycleGraph, tp.DutyCycleGraphType);

                // Enhancement 1.9.40
                chkDutyCycleMaxCycles.Checked = tp.DutyCycleMaxCyclesEnabled;
                updDutyCycleMaxCycles.Value = (decimal)tp.DutyCycleMaxCycles;

                // ConstantPower
                SetUpDownValue(udConstantPowerWatts, (decimal)tp.ConstantPowerPower);
                SelectComboItem(cboConstantPowerGraph, tp.ConstantPowerGraphType);

                chkConstantPowerStopTestAfter.Checked = tp.ConstantPowerStopTestAfterEnabled;
                if (tp.ConstantPowerStopTestAfterUnit != null)
                    this.cboConstantPowerStopTestAfter.SelectedIndex = this.cboConstantPowerStopTestAfter.Items.IndexOf(tp.ConstantPowerStopTestAfterUnit);
                this.updConstantPowerStopTestAfter.Value = (decimal)tp.ConstantPowerStopTestAfterDur;

                // ConstantResistance
                SelectComboItem(cboConstantResistanceGraph, tp.ConstantResistanceGraphType);
                SetUpDownValue(udConstantResistance, (decimal)tp.ConstantResistanceValue);

                chkConstantResistanceStopTestAfter.Checked = tp.ConstantResistanceStopTestAfterEnabled;
                if (tp.ConstantResistanceStopTestAfterUnit != null)
                    this.cboConstantResistanceStopTestAfter.SelectedIndex = this.cboConstantResistanceStopTestAfter.Items.IndexOf(tp.ConstantResistanceStopTestAfterUnit);
                this.updConstantResistanceStopTestAfter.Value = (decimal)tp.ConstantResistanceStopTestAfterDur;

                // Dynamic PowerProfile
                SetUpDownValue(nUDppCurrentIncrement, (decimal)tp.PowerProfileCurrentIncrement);
                SetUpDownValue(updPowerProfileInitialCurrent, (decimal)tp.PowerProfileInitialCurrent);
                SetUpDownValue(nUDppCutoffCurrent, (decimal)tp.PowerProfileCutoffCurrent);
                SelectComboItem(cboppGraphType, tp.PowerProfileGraphType);
                // Version 1.9 Enhancements
                this.chkShowVoltageNotes.Checked = this.chkShowVoltageNotes.Enabled && tp.PowerProfileShowVoltageNotes;
                // Validity is checked against the full rate list, but the index is searched in the
                // non-sub-second list. A valid sub-second rate finds no match and leaves
                // cboppHoldTime unchanged. The index i is a position in
                // getNonSubSecondSampleRates(), so it lines up with cboppHoldTime only as far as
                // that combo lists those rates in the same order.
                if (m_NullableEngine.isValidSampleRate(tp.PowerProfileIncrementRate))
                {
                    for (int i = 0; i < m_NullableEngine.getNonSubSecondSampleRates().Length; i++)
                    {
                        if (CBAEngine.SampleRateStringToMilli(m_NullableEngine.getNonSubSecondSampleRates()[i]) == tp.PowerProfileIncrementRate)
                        {
                            cboppHoldTime.SelectedIndex = i;
                        }
                    }
                }

                // Charge DischargePowerProfile
                SelectComboItem(cbocdGraphType, tp.ChargeDischargeGraphType);
                SelectComboItem(cbocdFirst, tp.ChargeDischargeFirst);
                SetUpDownValue(nUDcdMaxVoltage, (decimal)tp.ChargeDischargeMaxV);
                SetUpDownValue(nUDcdTestAmps, (decimal)tp.ChargeDischargeCurrent);
                SetUpDownValue(nUDcdCycle, (decimal)tp.ChargeDischargeCycleCount);
                this.chkCDGraphCurrent.Checked = tp.ChargeDischargeGraphCurrent;
                this.chkCDGraphVoltage.Checked = tp.ChargeDischargeGraphVoltage;
                this.chkCDGraphTemp.Checked = tp.ChargeDischargeGraphTemp;
                chkcdChargeBack.Checked = tp.ChargeDischargeChargeBack;
                chkcdChargeBackFull.Checked = tp.ChargeDischargeChargeBackFull;
                // Same null-guarded IndexOf pattern as the other unit combos: an unknown unit
                // clears the selection.
                if (tp.ChargeDischargeMaxChargeUnits != null)
                    this.cboMaxChargeUnits.SelectedIndex = this.cboMaxChargeUnits.Items.IndexOf(tp.ChargeDischargeMaxChargeUnits);
                SetUpDownValue(nUDcdRecoveryAfterDischarge, (decimal)tp.ChargeDischargeRecoveryAfterDischarge);
                SetUpDownValue(nUDcdRecoveryAfterCharge, (decimal)tp.ChargeDischargeRecoveryAfterCharge);
                SetUpDownValue(nUDcdIgnoreTime, (decimal)tp.ChargeDischargeIgnoreTime);
                SetUpDownValue(nUDcdMaxCharge, (decimal)tp.ChargeDischargeMaxCharge);
                SetUpDownValue(nUDcdMinChargeAmps, (decimal)tp.ChargeDischargeMinChargeAmps);
                SetUpDownValue(nUDcdMaxDischargeSeconds, (decimal)tp.ChargeDischargeMaxDischargeTime);
                SetUpDownValue(updcdCutoffV, (decimal)tp.ChargeDischargeCutoffV);

                this.chkcdCutoffVEnabled.Checked = tp.ChargeDischargeCutoffVEnabled;
                this.chkcdMaxCharge.Checked = tp.ChargeDischargeMaxChargeEnabled;
                this.chkcdMinChargeAmps.Checked = tp.ChargeDischargeMinChargeAmpsEnabled;
                this.chkcdMaxDischargeTime.Checked = tp.ChargeDischargeMaxDischargeTimeEnabled;

                // Multiple Discharge
                udMDSP_setValue(tp.MultipleDischargeNumberOfSetpoints);
                resizeTblMD(tp.MultipleDischargeNumberOfSetpoints);
                this.chkMDLoop.Checked = tp.MultipleDischargeLoop;
                // Unlike the other unit combos, this one has no null check. A unit missing from
                // the list yields index -1 and clears the selection.
                cboMDUnits.SelectedIndex = cboMDUnits.Items.IndexOf(tp.MultipleDischargeUnits);
                SelectComboItem(cboMDGraphType, tp.MultipleDischargeGraphType);
                for (int spi = 0; spi < tp.MultipleDischargeAmps.Length; ++spi)
                {
                    // Index spi addresses setpoint row spi. Amps and durations are written in
                    // separate passes, each over its own array.
                    this.MdtGuiSetPower(spi, tp.MultipleDischargeAmps[spi]);
                }
                for (int di = 0; di < tp.MultipleDischargeDurations.Length; ++di)
                {
                    this.MdtGuiSetDuration(di, tp.MultipleDischargeDurations[di]);
                }

                // Timed Discharge
                string tddataPath = Path.Combine(AppSettings.PROGRAMDATA_PATH, tp.Name + ".csv");
                if (File.Exists(tddataPath))
                {
                    this.nUDTDTestAmps.Value = (decimal)tp.TimedDischargeCurrent;
                }
                this.nUDTDDuration.Value = (decimal)tp.TimedDischargeAmount;
                this.nUDTDStartingCapacity.Value = (decimal)tp.TimedDischargeStartingPerecent;
                SelectComboItem(this.cboTDGraphType, tp.TimedDischargeGraphType);
                cboTDDischargeUnits.SelectedItem = tp.TimedDischargeUnits;

                // Dynamic
                SelectComboItem(cboDynLoadType, tp.DynamicLoadType);
                nUDDynUnits.Value = (decimal)tp.DynamicLoadValue;
                SelectComboItem(cboDynGraphType, tp.DynamicGraphType);
                cbDynGraphTemp.Checked = tp.DynamicGraphTemp;
                // Internal-resistance and second-tier values share this section with the dynamic
                // test fields and go through the same SetUpDownValue helper.
                SetUpDownValue(udInternalResistanceCurrent, (decimal)tp.InternalResistanceCurrent);
                SetUpDownValue(udInternalResistanceDuration, (decimal)tp.InternalResistanceDuration);
                SetUpDownValue(sndTierAmpDraw, (decimal)tp.SecondTierCurrent);
                SetUpDownValue(sndTierDuration, (decimal)tp.SecondTierDuration);

            }
            finally
            {
                // Lowers the counter even when a step above throws. The test-type handler after
                // this block runs only when the copy finished without an exception.
                if (m_CodeUpdating > 0)
                    m_CodeUpdating--;
            }

            // Make sure combobox are updated
            cboTestType_SelectedIndexChanged(this, EventArgs.Empty);
        }
        #region "Implementation" region sets the minimum of the NUD values

        /// <summary>
        /// Reads the engine's minimum time for the test type. The second argument is true unless
        /// the "no amp" radio button is checked. With no engine, Minimum is left as it is. Raising
        /// Minimum above the current Value makes NumericUpDown raise Value to the new Minimum.
        /// </summary>
        private void setMinTimeForNumericUpDownByTestType(NumericUpDown nUD, TestType tt)
        {
            if (null != m_NullableEngine)
            {
                decimal min = (decimal)m_NullableEngine.getMinTime(tt, !radNoAmp.Checked);
                nUD.Minimum = min;
            }
        }
        #endregion
        /// <summary>
        /// Starts from all test types disabled, then enables them in layers. Mission profile,
        /// discharge and charge monitor are always on. For an EngineAMP2PC in FastTests mode, with
        /// extended tests off and no charger, the result is those three plus PowerProfile, Dynamic,
        /// DutyCycle and MultipleDischarge. The engine must be non-null, since OperatingMode is
        /// read without a check; RestoreProfile tests this before calling.
        /// </summary>
        private void enableValidTestTypes()
        {
            m_TestTypeSelector.DisableAllTestTypes();
            m_TestTypeSelector.EnableTestType(TestType.MissionProfile);
            m_TestTypeSelector.EnableTestType(TestType.Discharge);
            m_TestTypeSelector.EnableTestType(TestType.ChargeMonitor);
            if (m_NullableEngine is EngineMPUSB || m_NullableEngine is EngineAMP2PC)
            {
                // Timed discharge needs both an EngineMPUSB or EngineAMP2PC engine and extended
                // tests allowed.
                if (Program.ExtendedAllowed(m_NullableEngine))
                    m_TestTypeSelector.EnableTestType(TestType.TimedDischarge);
            }
            if (m_NullableEngine is EngineMPUSB || m_NullableEngine is EngineAMP2PC)
            {
                m_TestTypeSelector.EnableTestType(TestType.PowerProfile);
                m_TestTypeSelector.EnableTestType(TestType.Dynamic);
            }
            // Relies on OpMode ordering: FastTests and every mode declared after it enable
            // duty-cycle and multiple-discharge tests.
            if (m_NullableEngine.OperatingMode >= OpMode.FastTests)
            {
                m_TestTypeSelector.EnableTestType(TestType.DutyCycle);
                m_TestTypeSelector.EnableTestType(TestType.MultipleDischarge);
            }
            // Extended permission alone enables these three types, whatever the engine class.
            if (Program.ExtendedAllowed(m_NullableEngine))
            {
                m_TestTypeSelector.EnableTestType(TestType.ConstantPower);
                m_TestTypeSelector.EnableTestType(TestType.ConstantResistance);
                m_TestTypeSelector.EnableTestType(TestType.InternalResistance);
            }
            if (m_NullableEngine is EngineMPUSB || m_NullableEngine is EngineAMP2PC)
            {
                // Charge/discharge appears only while at least one charger device is counted, and
                // only for the two engine classes above.
                if (ChargerIO.GetDeviceCount() > 0)
                {
                    m_TestTypeSelector.EnableTestType(TestType.ChargeDischarge);
                }
            }
        }

    }
}

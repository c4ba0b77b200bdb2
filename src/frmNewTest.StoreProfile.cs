/*
 * Moves the test-setup settings shown on the dialog's controls into a TestProfile, and detects
 * whether those controls differ from a profile. ProfileChanged walks the profile's battery, cutoff
 * and per-test-type fields in turn, reading each control the same way StoreToProfile does, and
 * returns true at the first mismatch. StoreToProfile writes those same values back. Both share the
 * form's controls and the helper _MultipleDischargeUDFieldsToArray, so a setting added to one
 * method needs its matching line in the other, or its edits are either missed by the check or
 * never saved.
 */
using System;
using System.Windows.Forms;


namespace IXMENEX
{
    partial class frmNewTest : frmOKCancelApplyBase
    {
        /// <summary>
        /// Returns true when the profile should be saved: either it is a fresh profile, or some
        /// control differs from its profile field. Checking stops at the first difference, so later
        /// controls are not read once a mismatch is found. Up-down values are decimals cast to
        /// double, or truncated to int, before an exact != test. Strings use ordinal comparison,
        /// except two unit strings that are compared case-insensitively.
        /// </summary>
        private bool ProfileChanged(TestProfile tp)
        {
            // Read-only profiles never report a change. This runs before the new-profile test, so
            // a read-only profile's NewProfile flag is left untouched.
            if (tp.ReadOnly) return false;
            if(tp.NewProfile)
            {
                // Clearing the flag is a side effect. The first call on a new profile returns
                // true, and a second call with unchanged controls falls through to the field
                // comparisons below.
                tp.NewProfile = false;
                return true;
            }
            // Combo boxes here are expected to hold ComboItem entries whose Value boxes the enum.
            // With no selection the cast chain throws instead of returning a result.
            if (tp.BatteryType != (BatteryType)((ComboItem)cboBatteryType.SelectedItem).Value) return true;
            if (tp.BatteryCapacity != (double)udCapacity.Value) return true;
            if (tp.BatteryVoltage != (double)udVoltage.Value) return true;
            if (tp.BatteryCells != (int)udCells.Value) return true;
            if (tp.BatteryWeight != (double)udBatteryWeight.Value) return true;
            if (tp.BatteryAge != (double)udBatteryAge.Value) return true;
            // String != is ordinal and case-sensitive, so editing only the letter case of the
            // manufacturer or notes counts as a change.
            if (tp.BatteryManufacturer != txtBatteryManufacturer.Text) return true;
            if (tp.BatteryNotes != txtBatteryNotes.Text) return true;
            if (tp.TestType != (TestType)m_TestTypeSelector.SelectedTestType) return true;
            // The cutoff voltage and current come from the m_testCutoff object and are cast to
            // double like the up-down values.
            if (tp.CutoffVoltage != (double)m_testCutoff.Voltage) return true;
            if (tp.CutoffCurrent != (double)m_testCutoff.Current) return true;
            // The selected sample-rate text is converted to milliseconds by
            // CBAEngine.SampleRateStringToMilli, because the profile stores the number rather than
            // the label.
            if (tp.sampleRate != CBAEngine.SampleRateStringToMilli((string)cboSampleRate.SelectedValue)) return true;
            // Compared against the form's PowerAmpType property rather than a control read in this
            // method.
            if (tp.PowerAmps != this.PowerAmpType) return true;
            if (tp.MissionCurrent != (double)udMissionProfileAvgCurrent.Value) return true;
            if (tp.MissionGraphType != (GraphType)((ComboItem)cboMissionProfileGraph.SelectedItem).Value) return true;
            if (tp.MissionDuration != (double)udMissionProfileMinTime.Value) return true;
            if (tp.MissionStopMinTime != chkMissionStopAfterTime.Checked) return true;
            if (tp.MissionStopCapacity != chkStopMissionAfterCapacity.Checked) return true;
            if (tp.DischargeCurrent != (double)udDischargeTestAmps.Value) return true;
            if (tp.DischargeGraphType != (GraphType)((ComboItem)cboDischargeGraph.SelectedItem).Value) return true;
            if (tp.DischargeGraphTemp != chkDischargeGraphTemp.Checked) return true;
            if (tp.DischargeRecovery != chkDischargeRecovery.Checked) return true;
            if (tp.DischargeRecoveryDur != (int)udDischargeRecovery.Value) return true;
            // The radio button's Checked state is what the profile keeps as the boolean
            // MissionPassFail.
            if (tp.MissionPassFail != radMissionUsingCapacity.Checked) return true;
			if (tp.DischargeMonitoringTime != (double)udTimeToMonitor.Value) return true;
            if (tp.MissionThresholdType != (ParamType)((ComboItem)cboMissionThresholdType.SelectedItem).Value) return true;
            // Only the threshold field that matches the selected type is compared. For example,
            // with MinAh selected and the box at 1.5, only DischargeMinAh is tested against 1.5,
            // and DischargePercent and DischargeMinWattHrs are ignored. Any other ParamType
            // compares nothing here.
            switch ((ParamType)((ComboItem)cboMissionThresholdType.SelectedItem).Value)
            {
                case ParamType.Percentage:
                    if (tp.DischargePercent != (double)udMissionThreshold.Value) return true; break;
                case ParamType.MinAh:
                    if (tp.DischargeMinAh != (double)udMissionThreshold.Value) return true; break;
                case ParamType.MinWattHrs:
                    if (tp.DischargeMinWattHrs != (double)udMissionThreshold.Value) return true; break;
            }
            if (tp.ChargeMonitorMaxTime != (double)udChargeMonitorTime.Value) return true;
            if (tp.ChargeMonitorGraphType != (GraphType)((ComboItem)cboChargeMonitorGraph.SelectedItem).Value) return true;
            if (tp.ChargeMonitorGraphTemp != chkChargeMonitorGraphTemp.Checked) return true;
            if (tp.ChargeMonitorAllowCharge != chkMonitorAllowCharge.Checked) return true;
            if (tp.ChargeMonitorMaxChargeDurEnabled != chkMonitorMaxChargeDurEnabled.Checked) return true;
            // Unit combos are compared by item text. Unlike StoreToProfile there is no Items[0]
            // fallback, so these lines need an item to be selected.
            if (tp.ChargeMonitorMaxChargeDurUnit != cboMonitorMaxChargeDurUnit.SelectedItem.ToString()) return true;
            if (tp.ChargeMonitorMaxChargeDur != (double)updMonitorMaxChargeDur.Value) return true;
            if (tp.ChargeMonitorCutoffCurrentEnabled != chkMonitorCutoffCurrentEnabled.Checked) return true;
            if (tp.ChargeMonitorCutoffCurrent != (double)updMonitorCutoffCurrent.Value) return true;
            if (tp.ChargeMonitorStopChargeExceeding != (double)updMonitorStopChargeExceeding.Value) return true;
            if (tp.ChargeMonitorStopChargeExceedingEnabled != chkMonitorStopChargeExceeding.Checked) return true;
            // The duty-cycle on and off periods are truncated to int before comparing, so a box
            // showing 2.7 compares as 2.
            if (tp.DutyCycleLoadType != (ParamType)((ComboItem)cboDutyCycleType.SelectedItem).Value) return true;
            if (tp.DutyCycleCurrent != (double)udDutyCycleLoad.Value) return true;
            if (tp.DutyCyclePeriodOn != (int)udDutyCyclePeriodOn.Value) return true;
            if (tp.DutyCyclePeriodOff != (int)udDutyCyclePeriodOff.Value) return true;
            if (tp.DutyCycleGraphType != (GraphType)((ComboItem)cboDutyCycleGraph.SelectedItem).Value) return true;
            if (tp.DutyCycleMaxCyclesEnabled != chkDutyCycleMaxCycles.Checked) return true;
            if (tp.DutyCycleMaxCycles != (int)updDutyCycleMaxCycles.Value) return true;
            if (tp.ConstantPowerPower != (double)udConstantPowerWatts.Value) return true;
            if (tp.ConstantPowerGraphType != (GraphType)((ComboItem)cboConstantPowerGraph.SelectedItem).Value) return true;
            if (tp.ConstantPowerStopTestAfterEnabled != chkConstantPowerStopTestAfter.Checked) return true;
            if (tp.ConstantPowerStopTestAfterUnit != cboConstantPowerStopTestAfter.SelectedItem.ToString()) return true;
            if (tp.ConstantPowerStopTestAfterDur != (double)updConstantPowerStopTestAfter.Value) return true;
            if (tp.ConstantResistanceGraphType != (GraphType)((ComboItem)cboConstantResistanceGraph.SelectedItem).Value) return true;
            if (tp.ConstantResistanceValue != (double)udConstantResistance.Value) return true;
            if (tp.ConstantResistanceStopTestAfterEnabled != chkConstantResistanceStopTestAfter.Checked) return true;
            if (tp.ConstantResistanceStopTestAfterUnit != cboConstantResistanceStopTestAfter.SelectedItem.ToString()) return true;
            if (tp.ConstantResistanceStopTestAfterDur != (double)updConstantResistanceStopTestAfter.Value) return true;
            if (tp.ChargeDischargeCurrent != (double)nUDcdTestAmps.Value) return true;
            if (tp.ChargeDischargeMaxV != (double)nUDcdMaxVoltage.Value) return true;
            if (tp.ChargeDischargeCycleCount != (int)nUDcdCycle.Value) return true;
            if (tp.ChargeDischargeFirst != (TestInfo.ChargeDischargeTestTypeData.Phase)((ComboItem)cbocdFirst.SelectedItem).Value) return true;
            if (tp.ChargeDischargeGraphType != (GraphType)((ComboItem)cbocdGraphType.SelectedItem).Value) return true;
            if (tp.ChargeDischargeGraphCurrent != chkCDGraphCurrent.Checked) return true;
            if (tp.ChargeDischargeGraphVoltage != chkCDGraphVoltage.Checked) return true;
            if (tp.ChargeDischargeGraphTemp != chkCDGraphTemp.Checked) return true;
            if (tp.ChargeDischargeChargeBack != chkcdChargeBack.Checked) return true;
            if (tp.ChargeDischargeChargeBackFull != chkcdChargeBackFull.Checked) return true;
            if (tp.ChargeDischargeIgnoreTime != (double)nUDcdIgnoreTime.Value) return true;
            if (tp.ChargeDischargeRecoveryAfterDischarge != (int)nUDcdRecoveryAfterDischarge.Value) return true;
            if (tp.ChargeDischargeRecoveryAfterCharge != (int)nUDcdRecoveryAfterCharge.Value) return true;
            if (tp.ChargeDischargeMaxCharge != (double)nUDcdMaxCharge.Value) return true;
            if (tp.ChargeDischargeMinChargeAmps != (double)nUDcdMinChargeAmps.Value) return true;
            if (tp.ChargeDischargeMaxChargeEnabled != chkcdMaxCharge.Checked) return true;
            if (tp.ChargeDischargeMinChargeAmpsEnabled != chkcdMinChargeAmps.Checked) return true;
            // Equals is called on the profile's string, so ChargeDischargeMaxChargeUnits must not
            // be null. A unit that differs from the selection only by letter case does not count
            // as a change.
            if (!tp.ChargeDischargeMaxChargeUnits.Equals((string)cboMaxChargeUnits.SelectedItem, StringComparison.OrdinalIgnoreCase)) return true;
            if (tp.ChargeDischargeMaxDischargeTimeEnabled != chkcdMaxDischargeTime.Checked) return true;
            if (tp.ChargeDischargeMaxDischargeTime != (double)nUDcdMaxDischargeSeconds.Value) return true;
            if (tp.ChargeDischargeCutoffVEnabled != chkcdCutoffVEnabled.Checked) return true;
            if (tp.ChargeDischargeCutoffV != (double)updcdCutoffV.Value) return true;
            if (tp.PowerProfileCutoffCurrent != (double)nUDppCutoffCurrent.Value) return true;
            if (tp.PowerProfileInitialCurrent != (double)updPowerProfileInitialCurrent.Value) return true;
            if (tp.PowerProfileCurrentIncrement != (double)nUDppCurrentIncrement.Value) return true;
            if (tp.PowerProfileGraphType != (GraphType)((ComboItem)cboppGraphType.SelectedItem).Value) return true;
            if (tp.PowerProfileShowVoltageNotes != chkShowVoltageNotes.Checked) return true;
            // The power-profile hold time uses the same string-to-milliseconds conversion as the
            // sample rate.
            if ( tp.PowerProfileIncrementRate != CBAEngine.SampleRateStringToMilli((string)cboppHoldTime.SelectedValue)) return true;
            // The setpoint count box is read through udMDSP_getValue and compared before the
            // individual setpoints.
            if (tp.MultipleDischargeNumberOfSetpoints != udMDSP_getValue()) return true;
            if( tp.MultipleDischargeLoop != chkMDLoop.Checked) return true;
            if( !tp.MultipleDischargeUnits.Equals(cboMDUnits.SelectedItem.ToString(), StringComparison.OrdinalIgnoreCase)) return true;

            // j starts at 0 and is set by the helper to the number of setpoints it read. Both
            // arrays have room for five.
            int i,j = 0;
            double[] times = new double[5];
            double[] amps = new double[5];
            // The helper fills times and amps by reference from the multiple-discharge input boxes
            // and reports the count through j.
            _MultipleDischargeUDFieldsToArray(ref j, ref times, ref amps);

            // Checking the count first keeps the loop within the setpoints the profile claims to
            // have. If both counts are 3, only indexes 0 to 2 are compared and slots 3 and 4 are
            // ignored. The profile's arrays still need at least that many elements.
            if (j != tp.MultipleDischargeNumberOfSetpoints) return true;
            for (i = 0; i < j; i++)
            {
                // Each setpoint's amps are compared before its duration, and the first differing
                // setpoint ends the check.
                if (tp.MultipleDischargeAmps[i] != amps[i]) return true;
                if (tp.MultipleDischargeDurations[i] != times[i]) return true;
            }
            if (tp.MultipleDischargeGraphType != (GraphType)((ComboItem)cboMDGraphType.SelectedItem).Value) return true;
            if (tp.TimedDischargeAmount != (double)nUDTDDuration.Value) return true;
            if (tp.TimedDischargeCurrent != (double)nUDTDTestAmps.Value) return true;
            if (tp.TimedDischargeStartingPerecent != (double)nUDTDStartingCapacity.Value) return true;
            if (tp.TimedDischargeGraphType != (GraphType)((ComboItem)cboTDGraphType.SelectedItem).Value) return true;
            // This combo holds the enum values themselves rather than ComboItem wrappers, so
            // SelectedItem is unboxed directly to unitType. The unboxing throws if the item is not
            // exactly that enum type.
            if (tp.TimedDischargeUnits != (TestInfo.TimedDischargeTestTypeData.unitType)cboTDDischargeUnits.SelectedItem) return true;
            if (tp.DynamicLoadType != (ParamType)((ComboItem)cboDynLoadType.SelectedItem).Value) return true;
            if (tp.DynamicLoadValue != (double)nUDDynUnits.Value) return true;
            if (tp.DynamicGraphType != (GraphType)((ComboItem)cboDynGraphType.SelectedItem).Value) return true;
            if (tp.DynamicGraphTemp != cbDynGraphTemp.Checked) return true;
            if (tp.InternalResistanceCurrent != (double)udInternalResistanceCurrent.Value) return true;
            if (tp.InternalResistanceDuration != (double)udInternalResistanceDuration.Value) return true;
            if (tp.SecondTierCurrent != (double)sndTierAmpDraw.Value) return true;
            if (tp.SecondTierDuration != (double)sndTierDuration.Value) return true;
            // Reaching here means every compared setting matches the controls.
            return false;
        }
        /// <summary>
        /// Writes every setting shown on the form into the profile, overwriting whatever it held.
        /// It neither checks nor changes ReadOnly or NewProfile, and performs no range checks of
        /// its own.
        /// </summary>
        private void StoreToProfile(TestProfile tp)
        {
            tp.BatteryType = (BatteryType)((ComboItem)cboBatteryType.SelectedItem).Value;
            tp.BatteryCapacity = (double)udCapacity.Value;
            tp.BatteryVoltage = (double)udVoltage.Value;
            // Casting a decimal to int truncates toward zero, so a box showing 3.9 would store 3
            // cells.
            tp.BatteryCells = (int)udCells.Value;
            tp.BatteryWeight = (double)udBatteryWeight.Value;
            tp.BatteryAge = (double)udBatteryAge.Value;
            tp.BatteryManufacturer = txtBatteryManufacturer.Text;
            tp.BatteryNotes = txtBatteryNotes.Text;
            tp.TestType = (TestType)m_TestTypeSelector.SelectedTestType;
            // The sample-rate label is stored as milliseconds through the same CBAEngine
            // conversion used for the comparison.
            tp.sampleRate = CBAEngine.SampleRateStringToMilli((string)cboSampleRate.SelectedItem);
            tp.PowerAmps = this.PowerAmpType;
            tp.CutoffVoltage = (double)m_testCutoff.Voltage;
            tp.CutoffCurrent = (double)m_testCutoff.Current;
            tp.MissionCurrent = (double)udMissionProfileAvgCurrent.Value;
            tp.MissionGraphType = (GraphType)((ComboItem)cboMissionProfileGraph.SelectedItem).Value;
            // MissionDuration is truncated to a whole number when saved, although ProfileChanged
            // compares it as a double.
            tp.MissionDuration = (int)udMissionProfileMinTime.Value;
            tp.MissionStopMinTime = chkMissionStopAfterTime.Checked;
            tp.MissionStopCapacity = chkStopMissionAfterCapacity.Checked;
            tp.DischargeCurrent = (double)udDischargeTestAmps.Value;
            tp.DischargeGraphType = (GraphType)((ComboItem)cboDischargeGraph.SelectedItem).Value;
            tp.DischargeGraphTemp = chkDischargeGraphTemp.Checked;
            tp.DischargeRecovery = chkDischargeRecovery.Checked;
            tp.DischargeRecoveryDur = (int)udDischargeRecovery.Value;
            tp.MissionPassFail = radMissionUsingCapacity.Checked;
            tp.MissionThresholdType = (ParamType)((ComboItem)cboMissionThresholdType.SelectedItem).Value;
			tp.DischargeMonitoringTime = (double)udTimeToMonitor.Value;
            // As in ProfileChanged, the threshold box is written only to the field for the
            // selected type. The other two threshold fields keep their previous values: choosing
            // Percentage with 80 sets DischargePercent to 80 and leaves DischargeMinAh as it was.
            switch ((ParamType)((ComboItem)cboMissionThresholdType.SelectedItem).Value)
            {
                case ParamType.Percentage:
                    tp.DischargePercent = (double)udMissionThreshold.Value;
                    break;
                case ParamType.MinAh:
                    tp.DischargeMinAh = (double)udMissionThreshold.Value;
                    break;
                case ParamType.MinWattHrs:
                    tp.DischargeMinWattHrs = (double)udMissionThreshold.Value;
                    break;
            }
            tp.ChargeMonitorMaxTime = (double)udChargeMonitorTime.Value;
            tp.ChargeMonitorGraphType = (GraphType)((ComboItem)cboChargeMonitorGraph.SelectedItem).Value;
            tp.ChargeMonitorGraphTemp = chkChargeMonitorGraphTemp.Checked;
            tp.ChargeMonitorAllowCharge = chkMonitorAllowCharge.Checked;
            tp.ChargeMonitorMaxChargeDurEnabled = chkMonitorMaxChargeDurEnabled.Checked;
            // When nothing is selected, the first list item is saved instead. The combo must
            // therefore contain at least one item, or Items[0] throws.
            tp.ChargeMonitorMaxChargeDurUnit = cboMonitorMaxChargeDurUnit.SelectedItem != null ? cboMonitorMaxChargeDurUnit.SelectedItem.ToString() : cboMonitorMaxChargeDurUnit.Items[0].ToString();
            tp.ChargeMonitorMaxChargeDur = (double)updMonitorMaxChargeDur.Value;
            tp.ChargeMonitorCutoffCurrentEnabled = chkMonitorCutoffCurrentEnabled.Checked;
            tp.ChargeMonitorCutoffCurrent = (double)updMonitorCutoffCurrent.Value;
            tp.ChargeMonitorStopChargeExceeding = (double)updMonitorStopChargeExceeding.Value;
            tp.ChargeMonitorStopChargeExceedingEnabled = chkMonitorStopChargeExceeding.Checked;
            tp.PowerProfileCurrentIncrement = (double)nUDppCurrentIncrement.Value;
            tp.PowerProfileCutoffCurrent = (double)nUDppCutoffCurrent.Value;
            tp.PowerProfileInitialCurrent = (double)updPowerProfileInitialCurrent.Value;
            tp.PowerProfileGraphType = (GraphType)((ComboItem)cboppGraphType.SelectedItem).Value;
            tp.PowerProfileShowVoltageNotes = chkShowVoltageNotes.Checked;
            tp.PowerProfileIncrementRate = CBAEngine.SampleRateStringToMilli((string)cboppHoldTime.SelectedItem);
            tp.DutyCycleCurrent = (double)udDutyCycleLoad.Value;
            tp.DutyCyclePeriodOn = (int)udDutyCyclePeriodOn.Value;
            tp.DutyCyclePeriodOff = (int)udDutyCyclePeriodOff.Value;
            tp.DutyCycleLoadType = (ParamType)((ComboItem)cboDutyCycleType.SelectedItem).Value;
            tp.DutyCycleGraphType = (GraphType)((ComboItem)cboDutyCycleGraph.SelectedItem).Value;
            tp.DutyCycleMaxCyclesEnabled = chkDutyCycleMaxCycles.Checked;
            tp.DutyCycleMaxCycles = (int)updDutyCycleMaxCycles.Value;
            tp.ConstantPowerPower = (double)udConstantPowerWatts.Value;
            tp.ConstantPowerGraphType = (GraphType)((ComboItem)cboConstantPowerGraph.SelectedItem).Value;
            tp.ConstantPowerStopTestAfterEnabled = chkConstantPowerStopTestAfter.Checked;
            // Same fallback to the first item when no stop-after unit is selected.
            tp.ConstantPowerStopTestAfterUnit = cboConstantPowerStopTestAfter.SelectedItem != null ? cboConstantPowerStopTestAfter.SelectedItem.ToString() : cboConstantPowerStopTestAfter.Items[0].ToString();
            tp.ConstantPowerStopTestAfterDur = (double)updConstantPowerStopTestAfter.Value;
            tp.ConstantResistanceGraphType = (GraphType)((ComboItem)cboConstantResistanceGraph.SelectedItem).Value;
            tp.ConstantResistanceValue = (double)udConstantResistance.Value;
            tp.ConstantResistanceStopTestAfterEnabled = chkConstantResistanceStopTestAfter.Checked;
            tp.ConstantResistanceStopTestAfterUnit = cboConstantResistanceStopTestAfter.SelectedItem != null ? cboConstantResistanceStopTestAfter.SelectedItem.ToString() : cboConstantResistanceStopTestAfter.Items[0].ToString();
            tp.ConstantResistanceStopTestAfterDur = (double)updConstantResistanceStopTestAfter.Value;
            tp.ChargeDischargeCurrent = (double)nUDcdTestAmps.Value;
            tp.ChargeDischargeMaxV = (double)nUDcdMaxVoltage.Value;
            tp.ChargeDischargeGraphType = (GraphType)((ComboItem)cbocdGraphType.SelectedItem).Value;
            tp.ChargeDischargeCycleCount = (int)nUDcdCycle.Value;
            // The first phase is stored from the combo's position: position 0 becomes Phase value
            // 0, position 1 becomes value 1, and so on.
            tp.ChargeDischargeFirst = (TestInfo.ChargeDischargeTestTypeData.Phase)cbocdFirst.SelectedIndex;
            tp.ChargeDischargeGraphCurrent = chkCDGraphCurrent.Checked;
            tp.ChargeDischargeGraphVoltage = chkCDGraphVoltage.Checked;
            tp.ChargeDischargeGraphTemp = chkCDGraphTemp.Checked;
            tp.ChargeDischargeChargeBack = chkcdChargeBack.Checked;
            tp.ChargeDischargeChargeBackFull = chkcdChargeBackFull.Checked;
            tp.ChargeDischargeRecoveryAfterDischarge = (int)nUDcdRecoveryAfterDischarge.Value;
            tp.ChargeDischargeRecoveryAfterCharge = (int)nUDcdRecoveryAfterCharge.Value;
            tp.ChargeDischargeIgnoreTime = (int)nUDcdIgnoreTime.Value;
            tp.ChargeDischargeMaxCharge = (double)nUDcdMaxCharge.Value;
            tp.ChargeDischargeMinChargeAmps = (double)nUDcdMinChargeAmps.Value;
            tp.ChargeDischargeMaxChargeEnabled = chkcdMaxCharge.Checked;
            // Falls back to the first listed unit when nothing is selected, matching the other
            // unit combos.
            if (cboMaxChargeUnits.SelectedItem != null)
            {
                tp.ChargeDischargeMaxChargeUnits = cboMaxChargeUnits.SelectedItem.ToString();
            }
            else
            {
                tp.ChargeDischargeMaxChargeUnits = cboMaxChargeUnits.Items[0].ToString();
            }
            tp.ChargeDischargeMaxDischargeTimeEnabled = chkcdMaxDischargeTime.Checked;
            tp.ChargeDischargeMaxDischargeTime = (double)nUDcdMaxDischargeSeconds.Value;
            tp.ChargeDischargeMinChargeAmpsEnabled = chkcdMinChargeAmps.Checked;
            tp.ChargeDischargeCutoffVEnabled = chkcdCutoffVEnabled.Checked;
            tp.ChargeDischargeCutoffV = (double)updcdCutoffV.Value;
            int i = 0;
            double[] times = new double[5];
            double[] amps = new double[5];
            // Fresh five-element arrays are filled and handed to the profile as they are, so the
            // profile keeps the whole five-slot arrays, not just the used entries. Each call
            // allocates new arrays, so the profile never shares them with a later call.
            _MultipleDischargeUDFieldsToArray(ref i, ref times, ref amps);
            tp.MultipleDischargeNumberOfSetpoints = udMDSP_getValue();
            tp.MultipleDischargeAmps = amps;
            tp.MultipleDischargeDurations = times;
            tp.MultipleDischargeLoop = chkMDLoop.Checked;
            // There is no Items[0] fallback here, so cboMDUnits needs a selected item or ToString
            // throws.
            tp.MultipleDischargeUnits = cboMDUnits.SelectedItem.ToString();
            tp.MultipleDischargeGraphType = (GraphType)((ComboItem)cboMDGraphType.SelectedItem).Value;
            tp.TimedDischargeCurrent = (double)nUDTDTestAmps.Value;
            tp.TimedDischargeAmount = (double)nUDTDDuration.Value;
            tp.TimedDischargeStartingPerecent = (double)nUDTDStartingCapacity.Value;
            tp.TimedDischargeGraphType = (GraphType)((ComboItem)cboTDGraphType.SelectedItem).Value;
            // The same direct unboxing of the enum value is used in ProfileChanged.
            tp.TimedDischargeUnits = (TestInfo.TimedDischargeTestTypeData.unitType)cboTDDischargeUnits.SelectedItem;
            tp.DynamicLoadType = (ParamType)((ComboItem)cboDynLoadType.SelectedItem).Value;
            tp.DynamicLoadValue = (double)nUDDynUnits.Value;
            tp.DynamicGraphType = (GraphType)((ComboItem)cboDynGraphType.SelectedItem).Value;
            tp.DynamicGraphTemp = cbDynGraphTemp.Checked;
            tp.InternalResistanceCurrent = (double)udInternalResistanceCurrent.Value;
            // The internal-resistance duration is truncated to a whole number when saved, as is
            // the second-tier duration below.
            tp.InternalResistanceDuration = (int)udInternalResistanceDuration.Value;
            tp.SecondTierCurrent = (double)sndTierAmpDraw.Value;
            tp.SecondTierDuration = (int)sndTierDuration.Value;
        }

    }
}

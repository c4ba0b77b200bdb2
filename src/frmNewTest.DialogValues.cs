/*
 * Reads the new-test dialog's controls back into the values the rest of the program consumes: a
 * test-type data object for whichever test type the selector shows, battery properties, cutoff
 * voltage, amplifier choice and charger serial. It also sets the ranges and increments of the
 * numeric controls, tracks plug and unplug from voltage readings, fills the multiple-discharge
 * table from imported values and estimates the cell count from a voltage. TestTypeData and
 * TestCutoffV both switch on m_TestTypeSelector.SelectedTestType, so InitForm must create the
 * selector before either is read. Reading TestTypeData for an internal resistance test writes zero
 * into m_testCutoff, so TestCutoffV returns 0 for that type afterwards.
 */
using System;
using System.Windows.Forms;
using System.Management;

namespace IXMENEX
{
	internal partial class frmNewTest : frmOKCancelApplyBase
	{
		/// <summary>
		/// Both arrays are reallocated to the step count, so any arrays the caller preallocated are
		/// replaced. steps comes from the step spin control, not from the table's step count.
		/// </summary>
		private void _MultipleDischargeUDFieldsToArray(ref int steps, ref double[] durations, ref double[] draws)
		{
			// i is the table's row count, so each output array gets one entry per table row, read
			// by row index.
			int i = MdtGuiGetNumSteps();

			durations = new double[i];
			for (int k = 0; k < i; k++)
				durations[k] = MdtGuiGetDuration(k);

			draws = new double[i];
			for (int k = 0; k < i; k++)
				draws[k] = MdtGuiGetPower(k);

			steps = udMDSP_getValue();
		}
		private TestInfo.ChargeDischargeTestTypeData.Phase _cbocdFirst_IndexToPhase()
		{
			// The combo index is cast straight to Phase, so the items must be listed in enum
			// order; with no selection the index is -1 and so is the resulting Phase value.
			return (TestInfo.ChargeDischargeTestTypeData.Phase)(cbocdFirst.SelectedIndex);
		}
		public TestInfo.TestTypeData TestTypeData
		{
			get
			{
				// Every read builds a new data object from the current control values; nothing is
				// cached except in the default branch.
				TestType tt = (TestType)(m_TestTypeSelector.SelectedTestType);
				switch (tt)
				{
					case TestType.InternalResistance:
						// The zero written here stays in m_testCutoff, so a later TestCutoffV read
						// (default branch) also returns 0.
						m_testCutoff.Voltage = Decimal.Zero; // internal resistance test overrides to no cuttoff
						// Current times the mission-profile minimum-time control, e.g. 2 A and 30
						// give 60.
						double capcityOverIR = (double)udInternalResistanceCurrent.Value * (double)udMissionProfileMinTime.Value;
						// The last argument is the engine's average voltage only when two-tier is
						// off and an engine exists; otherwise it is 0.
						return new TestInfo.InternalResistanceTestTypeData((double)udInternalResistanceCurrent.Value, GraphType.Seconds, false, false, 0,
							false, ParamType.MinAh, capcityOverIR, Convert.ToDouble(sndTierAmpDraw.Value), Convert.ToDouble(udInternalResistanceDuration.Value),
							twoTierchkbx.Checked, Convert.ToDouble((twoTierchkbx.Checked || m_NullableEngine == null) ? 0.0 : m_NullableEngine.AvgVoltage))
						{
							// With two tiers the minimum time is the second-tier duration plus
							// 300, e.g. 60 gives 360; the cast to int drops any fraction.
							MinTime = (int)((twoTierchkbx.Checked == true) ? ((sndTierDuration.Value)  + new Decimal(300)) : udInternalResistanceDuration.Value),
							Mission = true,
							IsInternalResistanceTest = true
						};

				case TestType.MissionProfile:
					var gtMission = (GraphType)((ComboItem)(cboMissionProfileGraph.SelectedItem)).Value;
					// Using capacity takes the threshold control directly; otherwise the threshold
					// is derived from average current and minimum time according to the graph
					// type.
					var capacity = (radMissionUsingCapacity.Checked) ? (double)udMissionThreshold.Value : this._CalculateMissionProfileThreshold(udMissionProfileAvgCurrent.Value, udMissionProfileMinTime.Value, gtMission);
					var missionThreshType = (radMissionUsingCapacity.Checked) ? (ParamType)((ComboItem)(cboMissionThresholdType.SelectedItem)).Value : ParamType.MinAh;
					// MinTime converts the minutes control to seconds (15 gives 900); Mission is
					// true only for a time-based profile with stop-after-time checked.
					return new TestInfo.DischargeTestTypeData((double)udMissionProfileAvgCurrent.Value, gtMission, false, false, 0,
						true, missionThreshType, capacity, TestType.Discharge)
					{
						MinTime = (int)(udMissionProfileMinTime.Value * 60),
						Mission = !radMissionUsingCapacity.Checked && chkMissionStopAfterTime.Checked,
						IsMissionProfileTest = true,
                        stopAfterCapacityThreshold = chkStopMissionAfterCapacity.Checked
					};

				case TestType.Discharge:
					// Plain discharge always uses an 80.0 MinAh threshold and no mission;
					// MonitoringTime truncates the control value to whole units.
					return new TestInfo.DischargeTestTypeData((double)udDischargeTestAmps.Value, (GraphType)((ComboItem)(cboDischargeGraph.SelectedItem)).Value, chkDischargeGraphTemp.Checked, chkDischargeRecovery.Checked, (int)(udDischargeRecovery.Value), false, ParamType.MinAh, 80.0, TestType.Discharge)
					{
						MonitoringTime = (int)(udTimeToMonitor.Value)
					};

				case TestType.ChargeMonitor:
                    // allowCharge gates both the max charge duration and the cutoff current flags,
                    // so those are false when charging is not allowed, whatever their checkboxes
                    // show.
                    bool allowCharge = chkMonitorAllowCharge.Checked;
					// For example 0.25 hours becomes 900 seconds.
					var monitorTimeSeconds = (double)udChargeMonitorTime.Value*3600.0;// hours->seconds

					return new TestInfo.ChargeMonitorTestTypeData(
						monitorTimeSeconds,
						(GraphType)((ComboItem)(cboChargeMonitorGraph.SelectedItem)).Value,
						chkChargeMonitorGraphTemp.Checked,
						allowCharge,
                        (double)updMonitorStopChargeExceeding.Value,
                        chkMonitorStopChargeExceeding.Checked,
                        allowCharge && chkMonitorMaxChargeDurEnabled.Checked,                        
                        cboMonitorMaxChargeDurUnit.SelectedItem.ToString(),
                        (double)updMonitorMaxChargeDur.Value,
                        allowCharge && chkMonitorCutoffCurrentEnabled.Checked,
					    (double)updMonitorCutoffCurrent.Value);

				case TestType.DutyCycle:
					return new TestInfo.DutyCycleTestTypeData((ParamType)((ComboItem)(cboDutyCycleType.SelectedItem)).Value, (double)udDutyCycleLoad.Value, (double)udDutyCyclePeriodOn.Value, (double)udDutyCyclePeriodOff.Value, chkDutyCycleMaxCycles.Checked, (int)updDutyCycleMaxCycles.Value, (GraphType)((ComboItem)(cboDutyCycleGraph.SelectedItem)).Value);

				case TestType.ConstantPower:
					// The stop-after unit is the combo's text; ToString on a null selection
					// throws, and InitForm selects "Minutes" when nothing is selected.
					return new TestInfo.ConstantPowerTestTypeData((double)udConstantPowerWatts.Value, (GraphType)((ComboItem)(cboConstantPowerGraph.SelectedItem)).Value, chkConstantPowerStopTestAfter.Checked, cboConstantPowerStopTestAfter.SelectedItem.ToString(), (double)updConstantPowerStopTestAfter.Value);

				case TestType.ConstantResistance:
					return new TestInfo.ConstantResistanceTestTypeData((double)udConstantResistance.Value, (GraphType)((ComboItem)(cboConstantResistanceGraph.SelectedItem)).Value, chkConstantResistanceStopTestAfter.Checked, cboConstantResistanceStopTestAfter.SelectedItem.ToString(), (double)updConstantResistanceStopTestAfter.Value);

				case TestType.MultipleDischarge:
                    int steps = 0;
                    // These five-element arrays are replaced by the helper, which sizes them from
                    // the table.
                    var durations = new double[5];
                    var draws = new double[5];
                    _MultipleDischargeUDFieldsToArray(ref steps, ref durations, ref draws);
                    return new TestInfo.MultipleDischargeTestTypeData(
                        steps,
                        durations,
                        draws,
                        chkMDLoop.Checked,
                        (GraphType)((ComboItem)(cboMDGraphType.SelectedItem)).Value,
                        cboMDUnits.SelectedItem.ToString());

				case TestType.ChargeDischarge:
					// The cycle control is doubled before it is passed (3 becomes 6), and the max
					// discharge control is multiplied by 60 (5 becomes 300).
					return new TestInfo.ChargeDischargeTestTypeData((double)nUDcdTestAmps.Value,
                        (GraphType)((ComboItem)cbocdGraphType.SelectedItem).Value,
                        _cbocdFirst_IndexToPhase(),
					    (int)nUDcdRecoveryAfterDischarge.Value,
                        (int)nUDcdRecoveryAfterCharge.Value,
						(int)nUDcdCycle.Value * 2,
                        (double)nUDcdMaxVoltage.Value,
					    chkCDGraphCurrent.Checked,
            			chkCDGraphVoltage.Checked,
            			chkCDGraphTemp.Checked,
						chkcdChargeBack.Checked, 
						chkcdChargeBackFull.Checked, 
                        (int)nUDcdIgnoreTime.Value, 
						chkcdMaxCharge.Checked, 
						cboMaxChargeUnits.SelectedItem.ToString(), 
						(double)nUDcdMaxCharge.Value,
						chkcdMinChargeAmps.Checked, 
						(double)nUDcdMinChargeAmps.Value,
						chkcdMaxDischargeTime.Checked,
                        (double)nUDcdMaxDischargeSeconds.Value*60);

				case TestType.PowerProfile:
                    // These defaults exist only to get the type names that the battery combo's
                    // text is compared against.
                    Battery defaultSolarBatteryType = new Battery(BatteryType.SolarPanel);
                    Battery defaultPowerSupplyType = new Battery(BatteryType.PowerSupply);
                    // 0 for any battery type whose name matches neither default, 1 for the solar
                    // panel name, 2 for the power supply name.
                    int powerProfileType = 0;

                    var selectedBatteryType = cboBatteryType.SelectedItem.ToString();
                    if (selectedBatteryType.Equals(defaultSolarBatteryType.BatteryTypeName))
                    {
                        powerProfileType = 1;
                    }
                    else if (selectedBatteryType.Equals(defaultPowerSupplyType.BatteryTypeName))
                    {
                        powerProfileType = 2;
                    }
                    // Hold time falls back to 1.0 second when the combo has no selected value;
                    // otherwise its text is converted by CBAEngine.SampleRateStringToSeconds.
                    return new TestInfo.PowerProfileTestTypeData((double)nUDppCurrentIncrement.Value, (double)nUDppCutoffCurrent.Value, (double)updPowerProfileInitialCurrent.Value, (cboppHoldTime.SelectedValue == null) ? 1.0 : CBAEngine.SampleRateStringToSeconds((string)(cboppHoldTime.SelectedValue)), (GraphType)((ComboItem)(cboppGraphType.SelectedItem)).Value, chkShowVoltageNotes.Checked, powerProfileType);

				case TestType.QuickTest:
					return new TestInfo.QuickTestTypeData((int)nUDqtTestLength.Value, (double)udQuickTestAmps.Value, (double)nUDqtFailureThreshold.Value, (double)nUDqtInitialResistance.Value, false, (GraphType)((ComboItem)(cboqtGraphType.SelectedItem)).Value);

				case TestType.TimedDischarge:
					// The units combo is bound to unitType values in InitForm, so SelectedItem is
					// cast directly instead of being unwrapped through ComboItem like the other
					// combos.
					return new TestInfo.TimedDischargeTestTypeData((double)nUDTDTestAmps.Value, (double)udCapacity.Value, (double)nUDTDStartingCapacity.Value, (double)nUDTDDuration.Value, (TestInfo.TimedDischargeTestTypeData.unitType)(cboTDDischargeUnits.SelectedItem), (GraphType)((ComboItem)(cboTDGraphType.SelectedItem)).Value);

				case TestType.Dynamic:
					return new TestInfo.DynamicTestTypeData((ParamType)((ComboItem)(cboDynLoadType.SelectedItem)).Value, (double)nUDDynUnits.Value, (GraphType)((ComboItem)(cboDynGraphType.SelectedItem)).Value, cbDynGraphTemp.Checked);

				default:
					// Types without a branch return the stored m_TestTypeData unchanged.
					return m_TestTypeData;
				}
			}
		}

		/// <summary>
		/// Minutes and Seconds both compute current times duration over 60, e.g. 3 A and 20 give
		/// 1.0; AmpHrs returns the duration value itself, and any other graph type does the same
		/// after logging a warning.
		/// </summary>
		private double _CalculateMissionProfileThreshold(decimal avgCurrent, decimal minDur, GraphType graphType)
		{
			switch (graphType)
			{
				case GraphType.Minutes:
					return Convert.ToDouble(avgCurrent) * Convert.ToDouble(minDur) / (double)60;
				case GraphType.Seconds:
					return Convert.ToDouble(avgCurrent) * Convert.ToDouble(minDur) / (double)60;
				case GraphType.AmpHrs:
					return Convert.ToDouble(minDur);
				default:
					Program.g_Logger.WriteLine(ErrorLevel.WARNING, "Unspecified representation. Assuming AmpHrs");
					return Convert.ToDouble(minDur);
			}
		}
		public BatteryType BatteryType
		{
			// A null selection makes the cast yield null, so reading Value throws
			// NullReferenceException.
			get{ return (BatteryType)((ComboItem)(cboBatteryType.SelectedItem)).Value;}
		}
		public float TestCutoffV
		{
			get
			{
				// Charge/discharge uses its own cutoff control when enabled and 0 otherwise, power
				// profile always returns 0, and all other types share m_testCutoff.
				TestType tt = (TestType)(m_TestTypeSelector.SelectedTestType);
				switch (tt)
				{
					case TestType.ChargeDischarge:
						if (chkcdCutoffVEnabled.Checked)
							return (float)updcdCutoffV.Value;
						else
							return 0.0f;
                    case TestType.PowerProfile:
                        return 0.0f;
					default:
						return (float)m_testCutoff.Voltage;
				}
			}
		}

		public float BatteryVoltage
		{
			get { return (float)udVoltage.Value;}
		}

		public int BatteryCells
		{
			get { return (int)udCells.Value;}
		}

		public double BatteryWeight {
			get { return (double)udBatteryWeight.Value; }
		}

		public double BatteryAge {
			get { return (double)udBatteryAge.Value; }
		}

		public String BatteryManufacturer {
			get { return txtBatteryManufacturer.Text; }
		}

		public String BatteryNotes {
			get { return txtBatteryNotes.Text; }
		}

		public float BatteryCapacity
		{
			get { return (float)udCapacity.Value;}
		}

		public bool StartClicked {get;private set;}

		public float DischargeTestAmps
		{
			get { return (float)udDischargeTestAmps.Value;}
		}

		public float DischargeFail
		{
			// This reads the mission threshold control, not a control from the discharge group.
			get { return (float)udMissionThreshold.Value;}
		}
		

		public PowerAmpType PowerAmpType
		{
			get
			{
				// A disabled amplifier group yields NoAmp whatever the radios show.
				if (grpAmplifier.Enabled)
				{
					// The NoAmp radio and multi-unit mode are checked before any amplifier radio,
					// so either one forces NoAmp; the 8000, 12000 and 16000 watt radios all map to
					// NA, and no checked radio throws.
					if (radNoAmp.Checked)
						return PowerAmpType.NoAmp;
					else if (InMultiUnitMode())
						return PowerAmpType.NoAmp;
					else if (rad1Amp.Checked)
						return PowerAmpType.Amp1;
					else if (rad2Amp.Checked)
						return PowerAmpType.Amp2;
					else if (rad2000Watt.Checked)
						return PowerAmpType.Watt2000;
					else if (rad4000Watt.Checked)
						return PowerAmpType.Watt4000;
                    else if (rad8000Watt.Checked)
						return PowerAmpType.NA;
                    else if (rad12000Watt.Checked)
						return PowerAmpType.NA;
                    else if (rad16000Watt.Checked)
						return PowerAmpType.NA;
                    else
						throw new InvalidProgramException("invalid state: no amplifier radio button is selected");
				}
				else
				{
					return PowerAmpType.NoAmp;
				}
			}
		}
		/// <summary>
		/// Any setting other than Amp1, Amp2, Watt2000 and Watt4000, including NA, falls to the
		/// default branch and checks radNoAmp.
		/// </summary>
		private void FormUpdatePowerAmp(PowerAmpType setting)
		{
			radNoAmp.Checked = false;
			rad1Amp.Checked = false;
			rad2Amp.Checked = false;
			rad2000Watt.Checked = false;
			rad4000Watt.Checked = false;
			rad12000Watt.Checked = false;
			rad16000Watt.Checked = false;

			switch (setting)
			{
				case PowerAmpType.NoAmp:
				default:
					radNoAmp.Checked = true;
                    break;
				case PowerAmpType.Amp1:
					rad1Amp.Checked = true;
                    break;
				case PowerAmpType.Amp2:
					rad2Amp.Checked = true;
                    break;
                case PowerAmpType.Watt2000:
					rad2000Watt.Checked = true;
                    break;
                case PowerAmpType.Watt4000:
					rad4000Watt.Checked = true;
                    break;
			}
		}
		public uint ChargerSerial
		{
			get {
                // A serial is taken only when at least one charger is connected, the matching test
                // type is selected and its charger combo has a selection; the two flags cannot
                // both be true because they need different test types, and otherwise the result
                // stays 0.
                bool chargeDischargeSelectionFlag = Program.Chargers.ConnectedCount > 0 && (TestType)(m_TestTypeSelector.SelectedTestType) == TestType.ChargeDischarge && cbocdCharger.SelectedItem != null;
                bool chargeMonitorSelectionFlag = Program.Chargers.ConnectedCount > 0 && (TestType)(m_TestTypeSelector.SelectedTestType) == TestType.ChargeMonitor && cboChargeMonitorCharger.SelectedItem != null;
                uint serialNumber = 0;
                if (chargeDischargeSelectionFlag)
                { 
                    serialNumber = ((ChargerIO)((ComboItem)(cbocdCharger.SelectedItem)).Value).SerialNumber;
                }
                if (chargeMonitorSelectionFlag)
                {
                    serialNumber = ((ChargerIO)((ComboItem)(cboChargeMonitorCharger.SelectedItem)).Value).SerialNumber;
                }
                return serialNumber;
			}
		}

		public uint CellReaderSerial
		{
			get
			{
					// Always 0.
					return 0;
			}
		}

		public void UpdateVoltage(double voltage)
		{
			try
			{
				// State machine fed by voltage readings: above 0.5 V while unplugged moves to
				// waiting, the second call while waiting (voltage ignored) recalculates values and
				// marks plugged in, below 0.5 V while plugged in returns to unplugged, and
				// Disabled ignores readings. Readings 0.0, 12.6, 12.6, 12.6 reach CalcValues on
				// the fourth call.
				switch (m_VoltageCheckState)
				{
					case VoltageCheck.BatteryUnplugged:
						if (voltage > 0.5)
						{
							m_VoltageUpdateCount = 0;
							m_VoltageCheckState = VoltageCheck.WaitToUpdate;
						}
						break;
					case VoltageCheck.WaitToUpdate:
						m_VoltageUpdateCount++;
						if (m_VoltageUpdateCount >= 2)
						{
							// Values are recalculated only when the profile combo is enabled and
							// its first item is selected.
							if (cboProfile.Enabled && cboProfile.SelectedIndex == 0)
							{
								CalcValues(false);
							}
							m_VoltageCheckState = VoltageCheck.BatteryPluggedIn;
						}
						break;
					case VoltageCheck.BatteryPluggedIn:
						if (voltage < 0.5)
						{
							m_VoltageCheckState = VoltageCheck.BatteryUnplugged;
						}
						break;
					case VoltageCheck.Disabled:
						break;
				}
			}
			catch (Exception e)
			{
				// Exceptions are logged and not rethrown, so a failing update leaves the state
				// unchanged.
				Program.g_Logger.WriteLine(ErrorLevel.ERROR, e.ToString());
			}
		}

		public void populateMultipleDischargeFromImport(double[] times, double[] draws, string units, bool loop = false)
		{
			// A units string not in the list gives index -1, which clears the selection.
			cboMDUnits.SelectedIndex = cboMDUnits.Items.IndexOf(units);
			// Empty input leaves the table as it is; draws must have at least as many entries as
			// times, or indexing it throws.
			if (times.Length != 0)
			{
				udMDSP_setValue(times.Length);
				resizeTblMD(times.Length);
				for (int i = 0; i < times.Length; ++i)
				{
					MdtGuiSetDuration(i, times[i]);
					MdtGuiSetPower(i, draws[i]);
					// Set on every row, but the result is the same as setting it once.
					this.chkMDLoop.Checked = loop;
				}
			}
		}
		private void InitForm_CurrentUpDown(NumericUpDown ud)
		{
			// With an engine the minimum is its MinCurrent; without one it is 0.01.
			if (m_NullableEngine != null)
			{
				ud.Minimum = (decimal)m_NullableEngine.MinCurrent;
			}
			else
			{
				ud.Minimum = new decimal(1, 0, 0, false, (byte)2);
			}


			// Minimums below 0.01 get three decimals and a 0.001 step; otherwise two decimals and
			// a 0.01 step. The maximum is always 9999.0.
			if (ud.Minimum < new decimal(1, 0, 0, false, (byte)2))
			{
				ud.DecimalPlaces = 3;
				ud.Increment = new decimal(1, 0, 0, false, (byte)3);
			}
			else
			{
				ud.DecimalPlaces = 2;
				ud.Increment = new decimal(1, 0, 0, false, (byte)2);
			}
			ud.Maximum = new decimal(99990, 0, 0, false, (byte)1);
		}
		private void InitForm()
		{
			// Selector and cutoff helper are created first, because TestTypeData and TestCutoffV
			// read them.
			m_TestTypeSelector = new RadTestTypeSelector(pnlTestType);

			m_testCutoff = new TestCutoff(ref this.lblTestCutoff, ref this.udTestCutoff);

			// Cells range 1.0 to 99.0; the scale byte sets the decimal places, so new decimal(10,
			// 0, 0, false, 1) is 1.0.
			udCells.Minimum = new decimal(10, 0, 0, false, (byte)1);
			udCells.Maximum = new decimal(990, 0, 0, false, (byte)1);

			udBatteryWeight.Minimum = new decimal(0, 0, 0, false, (byte)2);
			udBatteryWeight.Maximum = new decimal(10000, 0, 0, false, (byte)1);

			udVoltage.Minimum = new decimal(0, 0, 0, false, (byte)1);
			udVoltage.Maximum = new decimal(9990, 0, 0, false, (byte)1);

			// Cutoff voltage 0.9 to 99.0 and cutoff current 0 to 99.0.
			m_testCutoff.MinVoltage = new decimal(9, 0, 0, false, (byte)1);
			m_testCutoff.MaxVoltage = new decimal(990, 0, 0, false, (byte)1);
			m_testCutoff.MinCurrent = new decimal(0, 0, 0, false, (byte)1);
			m_testCutoff.MaxCurrent = new decimal(990, 0, 0, false, (byte)1);
			
			udCapacity.Minimum = new decimal(0, 0, 0, false, (byte)1);
			udCapacity.Maximum = new decimal(9990, 0, 0, false, (byte)1);

			InitForm_CurrentUpDown(udMissionProfileAvgCurrent);
			udMissionProfileMinTime.Minimum = new decimal(1);
			udMissionProfileMinTime.Maximum = new decimal(1000);

			InitForm_CurrentUpDown(udDischargeTestAmps);
			udDischargeRecovery.Minimum = new decimal(10, 0, 0, false, (byte)1);
			udDischargeRecovery.Maximum = new decimal(36000, 0, 0, false, (byte)1);

			// Charge monitor time ranges from 0.25 to 168.0 hours; TestTypeData converts it to
			// seconds.
			udChargeMonitorTime.Minimum = new decimal(25, 0, 0, false, (byte)2);
			udChargeMonitorTime.Maximum = new decimal(1680, 0, 0, false, (byte)1);
			// Only an empty selection is changed; if "Minutes" is not in the list IndexOf gives -1
			// and nothing is selected.
			if (cboMonitorMaxChargeDurUnit.SelectedItem == null)
			{
				cboMonitorMaxChargeDurUnit.SelectedIndex = cboMonitorMaxChargeDurUnit.Items.IndexOf("Minutes");
			}

			InitForm_CurrentUpDown(nUDppCurrentIncrement);

			if (cboConstantPowerStopTestAfter.SelectedItem == null)
			{
				cboConstantPowerStopTestAfter.SelectedIndex = cboConstantPowerStopTestAfter.Items.IndexOf("Minutes");
			}

			InitForm_CurrentUpDown(udDutyCycleLoad);
			udDutyCyclePeriodOn.Maximum = new decimal(99990, 0, 0, false, (byte)1);
			udDutyCyclePeriodOff.Maximum = new decimal(99990, 0, 0, false, (byte)1);

			// Constant power ranges from 0.010 to 10000.0 watts.
			udConstantPowerWatts.Minimum = new decimal(10, 0, 0, false, (byte)3);
			udConstantPowerWatts.Maximum = new decimal(100000, 0, 0, false, (byte)1);

			if (cboConstantResistanceStopTestAfter.SelectedItem == null)
			{
				cboConstantResistanceStopTestAfter.SelectedIndex = cboConstantResistanceStopTestAfter.Items.IndexOf("Minutes");
			}

			if (m_Import == null)
			{
				m_Import = new frmImport();
			}

			// The units list is rebuilt with only Amps; Watts is added only for the two engine
			// types named here, and only when extended features are allowed for that engine.
			cboMDUnits.Items.Clear();
			cboMDUnits.Items.Add("Amps");
			cboMDUnits.SelectedItem = "Amps";
			if (m_NullableEngine is EngineMPUSB || m_NullableEngine is EngineAMP2PC)
				if (Program.ExtendedAllowed(m_NullableEngine))
					cboMDUnits.Items.Add("Watts");
			// The table is sized from the step spin control only when an engine exists.
			if (m_NullableEngine != null)
			{
				resizeTblMD(udMDSP_getValue());
			}

			if (cboMaxChargeUnits.SelectedItem == null)
			{
				int mahIndex = cboMaxChargeUnits.Items.IndexOf("AmpHrs");
				cboMaxChargeUnits.SelectedIndex = mahIndex;
			}

			InitForm_CurrentUpDown(nUDcdTestAmps);

			// Without writeable settings the profile combo becomes list-only and profiles cannot
			// be deleted.
			if (!Program.g_AppSettings.isWriteable)
			{
				cboProfile.DropDownStyle = ComboBoxStyle.DropDownList;
				btnDelete.Enabled = false;
			}

			// The current index is saved before the data source is replaced, restored only if it
			// is still in range, and the change handler is then called directly so dependent
			// controls match the selection.
			int index = cboTDDischargeUnits.SelectedIndex;
			var units = new TestInfo.TimedDischargeTestTypeData.unitType[]
			{
				TestInfo.TimedDischargeTestTypeData.unitType.Seconds,
				TestInfo.TimedDischargeTestTypeData.unitType.Minutes,
				TestInfo.TimedDischargeTestTypeData.unitType.AmpHours,
				TestInfo.TimedDischargeTestTypeData.unitType.WattHours,
				TestInfo.TimedDischargeTestTypeData.unitType.Percent
			};
			cboTDDischargeUnits.DataSource = units;
			if (index >= 0 && index < units.Length)
				cboTDDischargeUnits.SelectedIndex = index;
			cboTDDischargeUnits_SelectedIndexChanged(null, null);

			this.lblWeightUnits.Text = Program.g_AppSettings.WeightUnits;

			InitForm_CurrentUpDown(this.udInternalResistanceCurrent);
			this.udInternalResistanceDuration.Minimum = new decimal(1);
			this.udInternalResistanceDuration.Maximum = new decimal(1000);
		}

		private void EstimateNumCells(double currentVoltage)
		{
			ComboItem battInSelection = (ComboItem)cboBatteryType.SelectedItem;
			Program.g_Logger.Assert(battInSelection != null, "null item for battery type");

			// A generic battery of the selected type computes the cell count, which is truncated
			// to an int before it is set.
			Battery genericBatt = new Battery((BatteryType)battInSelection.Value);

			int numCells = (int)(genericBatt.CalculatedCells(currentVoltage));
			SetUpDownValue(udCells, numCells);

			// The change handler is called directly so code that depends on the cell count sees
			// the new value.
			udCells_ValueChanged(null, EventArgs.Empty);
		}
	}
}

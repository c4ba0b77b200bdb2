/*
 * Drives the status display of a docking panel. It pushes live voltage and temperature readings
 * from an engine into the _VoltageNow control, fills _StatusData and the side text boxes with a
 * stored test's results when nothing is running, and handles the new, append, start, extend,
 * zero-voltage pause and stop actions for a test. Each per-field updater takes a nullable string:
 * null hides the field and a value shows it, and m_fieldsVisible records which fields are shown so
 * that repeated hides return early. A stop goes through _StopTest, which halts every attached
 * engine and stores time and capacity on the test. It then runs _TestCompleted directly, or
 * through BeginInvoke when called off the UI thread; that method waits for the engine to report
 * Stopped, refreshes menus and status, saves, and may show a completion dialog.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

using C1.Win.C1Command;

using IXMENEX.Properties;

namespace IXMENEX
{
	partial class FrmCBAPanel : C1DockingTabPage
	{
		/// <summary>
		/// Makes _VoltageNow visible, then shows the averaged voltage and PCB temperature. The
		/// external temperature is shown only while a probe is connected and is hidden through null
		/// otherwise. When DisplayPCBTemperature is set, the fields keyed by the unit string and
		/// "PCB Temp" are forced visible afterwards.
		/// </summary>
		public void UpdateLiveDataFromEngine(CBAEngine eng)
		{
			_VoltageNow.Visible = true;
			this.UpdateLiveStatusVoltage(eng.AvgVoltage);
			UpdatePCBTempStatus(eng.AvgInternalTempC, eng.AvgInternalTempF);
			if (eng.IsTempProbeConnected())
			{ 
				this._UpdateLiveStatusTemperature(eng.AvgInternalTempF, eng.AvgInternalTempC);
			}
			else
			{
				// Null hides the temperature field, or does nothing if m_fieldsVisible already
				// records it as hidden.
				this._UpdateLiveStatusTemperature((string)null);
			}

			if (Program.g_AppSettings.DisplayPCBTemperature)
			{
				string strUnit = (Program.g_AppSettings.DisplayFahrenheit) ? "°F " : "°C ";
				_VoltageNow.SetFieldVisible(strUnit, true);
				_VoltageNow.SetFieldVisible("PCB Temp", true);
			}
		}

		public void HideLiveData()
		{ 
			// Touches Visible only when it is currently true, so an already hidden control is left
			// alone.
			if (_VoltageNow.Visible)
			{
				_VoltageNow.Visible = false;
			}
		}

		/// <summary>
		/// Shows the stored results of one test while no test is running. _selectedTest is filled
		/// from the list only when it is null, so an existing selection supplies the result fields,
		/// while the PASS/FAIL text at the end reads _tests[testSelected]. An
		/// ArgumentOutOfRangeException thrown anywhere in the body is swallowed, which leaves the
		/// fields updated before it in place.
		/// </summary>
		void _UpdateRightSideDataOnTestNotRunning(int testSelected)
		{
            try
            {
				if (_tests.Count == 0)
				{
					return;
				}
				// Clamps the index to the last test: asking for 5 with 3 tests uses index 2.
				if (_tests.Count - 1 < testSelected)
				{
					testSelected = _tests.Count - 1;
				}
				if (_tests[testSelected] == null)
				{
					return;
				}
				if (_selectedTest == null)
				{
					_selectedTest = _tests[testSelected];
				}
				_UpdateStatusBarColorToTest(_selectedTest);
				// A stopped engine gives "Idle", plus TEST_STOPPED after a user stop or
				// TEST_COMPLETE otherwise. Any other state, or no engine, gives blank text and
				// FROM_TEST, and hides the cycles field.
				if (NullableEngine != null && NullableEngine.TestState == TestState.Stopped)
				{
					UpdateStatusText("Idle");
					if (_stopTestReason == StopReasons.UserStop)
					{
						_SwitchControlStatusState(FormControl_TestStatusData.TestState.TEST_STOPPED);
					}
					else
					{
						_SwitchControlStatusState(FormControl_TestStatusData.TestState.TEST_COMPLETE);
					}
				}
				else
				{
					UpdateStatusText("");
					_SwitchControlStatusState(FormControl_TestStatusData.TestState.FROM_TEST);
					_UpdateStatusCycles(null);
				}
				if (_tests.Count > 0)
				{
					// Power profile tests only fill the statistics box. Every other type shows the
					// load current, hides power, shows resistance when it is valid, then test time
					// and voltage drop.
					if (_selectedTest.TypeData is TestInfo.PowerProfileTestTypeData)
					{
						UpdateStatisticsBox(_selectedTest, _selectedTest.TypeData);
					}
					else
					{
						if (_selectedTest.TypeData is TestInfo.InternalResistanceTestTypeData)
						{
							// A two-tier internal resistance test shows its handleCurrent text in
							// the ΔA field and hides the live A field.
							if ((_selectedTest.TypeData as TestInfo.InternalResistanceTestTypeData).isTwoTier)
							{
								_UpdateStatusCurrent2Load((_selectedTest.TypeData as TestInfo.InternalResistanceTestTypeData).handleCurrent());
								this._UpdateLiveStatusCurrentLoad((string)null);
							}
							else
							{
								// Reads the last sample; an empty Samples list throws
								// ArgumentOutOfRangeException, which the handler below catches.
								this._UpdateLiveStatusCurrentLoad(_selectedTest.Samples[_selectedTest.Samples.Count - 1].Current, _selectedTest);
							}
						}
						else
						{
							this._UpdateLiveStatusCurrentLoad(_selectedTest.Samples[_selectedTest.Samples.Count - 1].Current, _selectedTest);
						}
						
						this._UpdateLiveStatusPowerLoad(null);
						if (_selectedTest.TypeData.isInternalResistanceValid())
						{
							// Three decimals: a resistance of 0.0456 is shown as "0.046".
							_StatusData.SetFieldValueAndShow("Ω", String.Format("{0:0.000}", _selectedTest.InternalResistance()));
						}
						_UpdateStatusTestTime(_selectedTest.TestTime);

						this._DisplayVoltageDropAndCurrentStatus(_selectedTest);
					}
				}
				// The secondary status comes from the description text: "(PASSED" gives PASS and
				// "(FAIL" gives FAIL. Otherwise a stop-reason message is used if one is returned,
				// and the previous secondary status is left unchanged if none is.
				if (_tests[testSelected].Description.Contains("(PASSED"))		//Get the UI from the Description Text
				{
					_SetSecondaryStatus("PASS");
				}
				else
				{
					if (_tests[testSelected].Description.Contains("(FAIL"))		//Get the UI from the Description Text
					{
						_SetSecondaryStatus("FAIL");
					}
					else
					{
						string reasonStr;
						bool hasReasonStr = _CheckGetStopReasonSecondaryStatusMsg(_tests[testSelected], out reasonStr);
						if (hasReasonStr)
						{
							_SetSecondaryStatus(reasonStr);
						}
					}
				}
				disableDynTestCtrls();
            }
            catch (ArgumentOutOfRangeException)
            {
            }
        }
        #region Multi-Unit
        /// <summary>
        /// Sends the status text to the main form keyed by serial number. In multi-unit operation
        /// it sends the primary serial plus those of the second and third engines that exist;
        /// otherwise it sends only the primary serial. Both branches dereference NullableEngine, so
        /// it must be set.
        /// </summary>
        void UpdateStatusText(string msg)
		{
			if (OperatingMultipleUnits())
			{
				System.Collections.Generic.List<uint> us = new System.Collections.Generic.List<uint>();
				us.Add(NullableEngine.SerialNumber);
				if (NullableEngine2 != null)
				{
					us.Add(NullableEngine2.SerialNumber);
				}
				if (NullableEngine3 != null)
				{
					us.Add(NullableEngine3.SerialNumber);
				}
				Program.g_frmMain.UpdateStatusText(us.ToArray(), msg);
			}
			else
			{
				Program.g_frmMain.UpdateStatusText(NullableEngine.SerialNumber, msg);
			}
		}
		#endregion

		#region All Updating

		/// <summary>
		/// Values below 10 mV, including negatives, get four decimals and the rest get two: 0.0042
		/// gives "0.0042", 12.3456 gives "12.35" and 1234.5 gives "1,234.50".
		/// </summary>
		public void UpdateLiveStatusVoltage(double voltage)
		{
			if (voltage < 0.010)
			{
				this._UpdateLiveStatusVoltage(voltage.ToString("#,##0.0000"));
			}
			else
			{
				this._UpdateLiveStatusVoltage(voltage.ToString("#,##0.00"));
			}
		}

		void _UpdateLiveStatusVoltage(string voltageStr)
		{
			// The side voltage box and its label are hidden in every case, but the box still
			// receives the value or "N/A".
			txtVoltage.Visible = lblVoltage.Visible = false;
			string strValue = voltageStr != null ? voltageStr : "N/A";
			txtVoltage.Text = strValue;
			if (voltageStr == null)
			{
				// Null switches _VoltageNow to message-only with two empty lines and hides it,
				// unless it is already MESSAGE_ONLY. A value puts it in LIVE_ONLY and shows the V
				// field.
				if (_VoltageNow.MyTestState != FormControl_TestStatusData.TestState.MESSAGE_ONLY)
				{
					_VoltageNow.TriggerAndDisplayMessageOnly(new string[] { "", "" });
					_VoltageNow.Visible = false;
				}
			}
			else
			{
				_VoltageNow.Visible = true;
				_VoltageNow.MyTestState = FormControl_TestStatusData.TestState.LIVE_ONLY;
				_VoltageNow.SetFieldValueAndShow("V", voltageStr);
			}
		}

		void _UpdateLiveStatusCurrentLoad(string nullableValue)
		{
			// Pattern shared by the per-field updaters: hiding an already hidden field returns at
			// once. Otherwise the flag is set to whether a value was given, and the field is shown
			// or hidden to match.
			if (nullableValue == null && !m_fieldsVisible.currentVisible)
			{
				return;
			}
			m_fieldsVisible.currentVisible = (nullableValue != null);
			this._UpdateStatusOrHide("A", nullableValue, txtCurrent, lblCurrent);
		}
		void _UpdateStatusCurrent2Load(string nullableValue)
		{
			if (nullableValue == null && !m_fieldsVisible.current2Visible)
			{
				return;
			}
			m_fieldsVisible.current2Visible = (nullableValue != null);
			this._SetOrHideField("ΔA", nullableValue);
		}
		void _UpdateLiveStatusCurrentLoad(double currentLoad, TestInfo ti)
		{ 
			// Internal resistance tests ignore currentLoad and show the text from handleCurrent.
			if (ti.TypeData is TestInfo.InternalResistanceTestTypeData)
			{
				this._UpdateLiveStatusCurrentLoad((ti.TypeData as TestInfo.InternalResistanceTestTypeData).handleCurrent());
				return;
			}
			// Currents strictly between 0.0000009 A and 0.001 A get four decimals and the rest get
			// three: 0.0005 gives "0.0005", 0.0000005 gives "0.000" and 2.5 gives "2.500".
			if ((currentLoad < 0.001) && (currentLoad > 0.0000009))
			{
				this._UpdateLiveStatusCurrentLoad(currentLoad.ToString("#,##0.0000"));
			}
			else
			{
				this._UpdateLiveStatusCurrentLoad(currentLoad.ToString("#,##0.000"));
			}
		}
		void _UpdateStatusCurrent2Load(double currentLoad)
		{ 
			// Same thresholds as the live current, applied to the ΔA field.
			if ((currentLoad < 0.001) && (currentLoad > 0.0000009))
			{
				this._UpdateStatusCurrent2Load(currentLoad.ToString("#,##0.0000"));
			}
			else
			{
				this._UpdateStatusCurrent2Load(currentLoad.ToString("#,##0.000"));
			}
		}
		void _UpdateLiveStatusPowerLoad(string nullableValue)
		{
        	if (nullableValue == null && !m_fieldsVisible.wattVisible)
			{
				return;
			}
			m_fieldsVisible.wattVisible = (nullableValue != null);
			this._UpdateStatusOrHide("W", nullableValue, txtWatts, lblWatts);
		}
		void _UpdateMaxPowerStatus(string nullableValue)
		{
			if (nullableValue == null && !m_fieldsVisible.maxWattageVisible)
			{
				return;
			}
			m_fieldsVisible.maxWattageVisible = (nullableValue != null);
			this._SetOrHideField("↑W", nullableValue);
		}
		/// <summary>
		/// Shares maxWattageVisible with _UpdateMaxPowerStatus, so the flag reflects whichever of
		/// the two was called last.
		/// </summary>
		void _UpdateAmpsAtMaxPowerStatus(string nullableValue)
		{
			if (nullableValue == null && !m_fieldsVisible.maxWattageVisible)
			{
				return;
			}
			m_fieldsVisible.maxWattageVisible = (nullableValue != null);
            this._SetOrHideField("A@↑W", nullableValue);
		}
		/// <summary>
		/// The side temperature box holds only the unit, "°F" or "°C", or "-" when hidden, and is
		/// hidden along with its label. The reading itself goes to _VoltageNow, whose temperature
		/// unit is set before the field is shown or hidden.
		/// </summary>
		void _UpdateLiveStatusTemperature(string nullableValue)
		{
			if (nullableValue == null && !m_fieldsVisible.temperatureVisible)
			{
				return;
			}
			m_fieldsVisible.temperatureVisible = (nullableValue != null);
			string unit = "-";
			if (nullableValue != null)
			{
				unit = Program.g_AppSettings.DisplayFahrenheit ? "°F" : "°C";
			}
			TextBox txtT = txtTemp;
			Label lblT = lblTemp;
			txtT.Visible = lblT.Visible = false;
			txtT.Text = unit;
			if (Program.g_AppSettings.DisplayFahrenheit)
			{
				_VoltageNow.SetTemperatureUnit("°F");
				this._SetOrHideField("°F", nullableValue, _VoltageNow);
			}
			else
			{
				_VoltageNow.SetTemperatureUnit("°C");
				this._SetOrHideField("°C", nullableValue, _VoltageNow);
			}
		}
		/// <summary>
		/// DisplayFahrenheit picks which reading is formatted to one decimal: 77.46 gives "77.5".
		/// </summary>
		void _UpdateLiveStatusTemperature(double externalTempF, double externalTempC)
		{
			if (Program.g_AppSettings.DisplayFahrenheit)
			{
				this._UpdateLiveStatusTemperature(externalTempF.ToString("0.0"));
			}
			else
			{
				this._UpdateLiveStatusTemperature(externalTempC.ToString("0.0"));
			}
		}
		void _UpdateStatusAmpHr(string nullableValue)
		{
			if (nullableValue == null && !m_fieldsVisible.amphrVisible)
			{
				return;
			}
			m_fieldsVisible.amphrVisible = (nullableValue != null);
			this._UpdateStatusOrHide("AH", nullableValue, txtAmpHr, lblAmpHr);
		}
		void _UpdateStatusWattHr(string nullableValue)
		{
			if (nullableValue == null && !m_fieldsVisible.wattHrVisible)
			{
				return;
			}
			m_fieldsVisible.wattHrVisible = (nullableValue != null);
			this._SetOrHideField("WH", nullableValue);
		}
		void _UpdateStatusResistance(string nullableValue)
		{
			if (nullableValue == null && !m_fieldsVisible.resistanceVisible)
			{
				return;
			}
			m_fieldsVisible.resistanceVisible = (nullableValue != null);
			this._UpdateStatusOrHide("Ω", nullableValue, txtResistance, lblResistance);
		}
		void _UpdateStatusCycles(string nullableValue)
		{
			if (nullableValue == null && !m_fieldsVisible.cyclesVisible)
			{
				return;
			}
			m_fieldsVisible.cyclesVisible = (nullableValue != null);
			this._UpdateStatusOrHide("cyc", nullableValue, txtCycles, lblCycles);
		}

		/// <summary>
		/// With no chart properties the graph type defaults to Seconds.
		/// </summary>
		void _UpdateStatusTestTime(long seconds)
		{ 
			GraphType gt = GraphType.Seconds;
			if (_chartProperties != null)
			{
				gt = _chartProperties.Graph;
			}
			// Minutes are used when the graph is not in seconds, when seconds >= 60 and
			// ChangeSecondsToMinutes is set, or when seconds >= 100000. Otherwise plain seconds
			// with group separators are shown.
			if ((gt != GraphType.Seconds) || ((gt == GraphType.Seconds) && seconds >= 60 && Program.g_AppSettings.ChangeSecondsToMinutes) || ((gt == GraphType.Seconds) && seconds >= 100000))
			{
				string val = "";
				val = (seconds / 60).ToString();
				// A two-digit seconds part is added only below 1000 minutes. 125 s gives "2", the
				// OS colon variant and "05", while 60000 s gives just "1000".
				if ((seconds / 60) < 1000)
				{
					string q = "";
					if ((seconds % 60) < 10)
						q = "0" + (seconds % 60).ToString();
					else
						q = (seconds % 60).ToString();

					val = val + Program.OSColonVariant() + q;
				}
				_StatusData.SetTimeUnit("min");
				this._SetOrHideField("min", val);
			}
			else
			{
				_StatusData.SetTimeUnit("sec");
				this._SetOrHideField("sec", seconds.ToString("#,##0"));
			}
		}
		void _HideStatusTestTime()
		{ 
			// Resets the unit to min before hiding, so the time field is left in its minutes form.
			_StatusData.SetTimeUnit("min");
			this._SetOrHideField("min", (string)null);
		}
		void _SetOrHideField(string unitID, string nullableValue)
		{
			this._SetOrHideField(unitID, nullableValue, _StatusData);
		}
		/// <summary>
		/// Only null hides the field on the given control; any other value, including an empty
		/// string, is set and shown.
		/// </summary>
		void _SetOrHideField(string unitID, string nullableValue, FormControl_TestStatusData control)
		{
			if (nullableValue == null)
			{
				control.SetFieldVisible(unitID, false);
			}
			else
			{
				control.SetFieldValueAndShow(unitID, nullableValue);
			}
		}
		/// <summary>
		/// The side box gets the value or "-" and, by default, is hidden together with its label;
		/// the value itself goes to _StatusData.
		/// </summary>
		void _UpdateStatusOrHide(string unitID, string nullableValue, TextBox textbox, Label label, bool hideControls = true)
		{
			if (hideControls)
			{
				textbox.Visible = label.Visible = false;
			}
			textbox.Text = nullableValue ?? "-";
			_SetOrHideField(unitID, nullableValue);
		}
		/// <summary>
		/// LIVE_ONLY hides _StatusData and leaves its stored state unchanged. Every other state
		/// shows the control and stores that state. The status box always gets the label for the
		/// state.
		/// </summary>
		void _SwitchControlStatusState(FormControl_TestStatusData.TestState status)
		{
			bool isLiveStatus = status == FormControl_TestStatusData.TestState.LIVE_ONLY;
			_StatusData.Visible = !isLiveStatus;
			txtStatus.Text = FormControl_TestStatusData.GetTestStatusLabel(status);
			if(!isLiveStatus)
				_StatusData.MyTestState = status;
		}
		void _SetSecondaryStatus(string status)
		{
			// Null clears the text box but is still passed on to _StatusData as null.
			txtStatus.Text = status != null ? status : "";
			_StatusData.SetSecondaryStatus(status);
		}
		void _DisplayVoltageDropAndCurrentStatus(TestInfo ti)
		{
			// Compares exact types, so only InternalResistanceTestTypeData itself shows ΔV.
			// Two-tier tests take the text from handleVoltageStats, and single-tier tests show the
			// voltage drop to three decimals.
			if (ti.TypeData.GetType() == typeof(TestInfo.InternalResistanceTestTypeData))
			{
				TestInfo.InternalResistanceTestTypeData intTestInfo = ti.TypeData as TestInfo.InternalResistanceTestTypeData;
				if (intTestInfo.isTwoTier)
				{
					string strV = intTestInfo.handleVoltageStats(ti);
					_SetOrHideField("ΔV", strV);
				}
				else
				{
					/* Handle Single Current Load Profile */
					string strV = String.Format("{0:0.000}", ti.InternalResistanceVoltageDrop());
					_SetOrHideField("ΔV", strV);
				}
			}
			else if (m_fieldsVisible.voltDropVisible)
			{
				_SetOrHideField("ΔV", null);
				m_fieldsVisible.voltDropVisible = false;
			}
		}
		/// <summary>
		/// ΔA shows the load only while the "A" field on _StatusData is hidden, and ΔA is hidden
		/// whenever "A" is visible.
		/// </summary>
		void _SetLoadCurrentIfLiveHidden(double load)
		{
			if (!_StatusData.IsFieldVisible("A"))
			{
				this._UpdateStatusCurrent2Load(load);
			}
			else
			{
				this._UpdateStatusCurrent2Load((string)null);
			}
		}
		void _SetLoadCurrentIfLiveHidden(TestInfo ti)
		{
			// The load is chosen by test type: DeltaCurrent for two-tier internal resistance,
			// InternalResistanceCurrent for single-tier, and MeanCurrent for everything else.
			if (ti.TypeData.GetType() == typeof(TestInfo.InternalResistanceTestTypeData))
			{
				TestInfo.InternalResistanceTestTypeData intTestInfo = ti.TypeData as TestInfo.InternalResistanceTestTypeData;
				if (intTestInfo.isTwoTier)
				{
					this._SetLoadCurrentIfLiveHidden(intTestInfo.DeltaCurrent);
				}
				else
				{
					this._SetLoadCurrentIfLiveHidden(ti.InternalResistanceCurrent());
				}
			}
			else
			{
				this._SetLoadCurrentIfLiveHidden(ti.MeanCurrent());
			}
		}
		void _UpdateStatusBarColorToTest(TestInfo testInfo)
		{

			_StatusData.SetBarColor(testInfo.LineColor);
		}
		#endregion //All Updating
		/// <summary>
		/// Connect and disconnect menu items are always opposite. Identify needs an engine and
		/// multi mode, and the status panel is visible only while connected.
		/// </summary>
		void SetConnectState(bool newState)
		{
			mnuTestConnect.Enabled = !newState;
			mnuTestDisconnect.Enabled = newState;
			mnuTestIdentify.Enabled = !(NullableEngine == null) && Program.MultiMode();
			pnlStatus.Visible = newState;
		}

		/// <summary>
		/// Keeps the longest stall seen for the current test; smaller values are ignored, and
		/// nothing is stored when no test exists.
		/// </summary>
		public void SetPollingStalled(double ms)
		{
			if (_testInfo != null)
			{
                if (ms > _testInfo.StalledMilliseconds)
				{
					_testInfo.StalledMilliseconds = ms;
				}
			}
		}

		private void ClearPollingStalled()
		{
			if (_testInfo != null)
			{
				_testInfo.StalledMilliseconds = 0;
			}
		}

        /// <summary>
        /// NewTest and AppendTest differ only in the last flag passed to _mnuTestNew_Click;
        /// CreateNewTest also refreshes the side panel first.
        /// </summary>
        public void NewTest(bool handsFree, bool midCycle)
        {
            _mnuTestNew_Click(handsFree, midCycle, true);
        }

		public void CreateNewTest(bool handsFree, bool midCycle)
		{
			_RefreshSidePanelOnPanelSpawn();
			_mnuTestNew_Click(handsFree, midCycle, true);
		}

		public void AppendTest(bool handsFree, bool midCycle)
		{
			_mnuTestNew_Click(handsFree, midCycle, false);
		}

		/// <summary>
		/// The engine state is taken in priority order: pause flag gives Paused, start flag gives
		/// Started, otherwise the engine's own TestState is used. With no engine the state is
		/// Stopped.
		/// </summary>
		public void SetTestState()
		{
			bool connectEnable = _testInfo != null;
			TestState testState = TestState.Stopped;
			if (nullableEngine != null)
			{
				if (nullableEngine.TestPauseFlag)
				{
					testState = TestState.Paused;
				}
				else
					if (nullableEngine.TestStartFlag)
					{
						testState = TestState.Started;
					}
					else
					{
						testState = nullableEngine.TestState;
					}
			}

			// Without a current test the start item shows the Pause text and image and is
			// disabled.
			if (!connectEnable)
			{
				mnuTestStart.Text = Resources.FrmCBAPanel_SetTestState_Pause;
				mnuTestStart.Image = Resources.Pause_16;
				mnuTestStart.Enabled = connectEnable;
			}

			mnuTestTestProperties.Enabled = connectEnable;
			// Stop is enabled in every state except Stopped.
			mnuTestStop.Enabled = (testState != TestState.Stopped);
			if (connectEnable)
			{
				// With a test that is stopped or paused, the start item reads Start and the main
				// form's pause button gets the start image.
				if (testState == TestState.Stopped || testState == TestState.Paused)
				{
					mnuTestStart.Text = Resources.FrmCBAPanel_SetTestState__Start;
					Program.g_frmMain.setPauseButtonImage(Resources.Start_16);
				}
			}

			FrmMain frm = Program.g_frmMain;
            frm.SetTestState(connectEnable, testState, _testComplete, _bModified, true);
		}

		public void StartTest()
		{
			mnuTestStart_Click(this, EventArgs.Empty);
		}
		/// <summary>
		/// Continues a stored test: it connects eng if no engine is attached and picks the selected
		/// test, else the series from TestSeriesSelection, else the first test.
		/// </summary>
		public void ExtendTest(CBAEngine eng)
		{
			if (NullableEngine == null)
			{
				this.ConnectEngine(eng);
			}
			int testSeries = 0;
			int selectedTest = 0;
			if (_selectedTest == null)
			{
				TestSeriesSelection(out testSeries, out selectedTest);
				_testInfo = _tests[testSeries];
			}
			else
			{
				_testInfo = _selectedTest;
			}
			if (_testInfo == null)
			{
				_testInfo = _tests[0];
			}


			if (_testInfo != null)
			{
				if (_testInfo.Samples.Count > 0)
				{
					// Advances the engine's time offset by the last sample time so new samples
					// carry on from there: an offset of 0 and a last sample at 3600 s give 3600.
					NullableEngine.timeOffset = NullableEngine.timeOffset + _testInfo.Samples[_testInfo.Samples.Count - 1].Time;
				}
				if (NullableEngine.testInfo != _testInfo)
				{
					NullableEngine.testInfo = _testInfo;
				}
				EngineUpdateState state = EngineUpdateState.Find(NullableEngine, m_EngineUpdateStates);
				state.TestInfo = _testInfo;
				state.NextSampleTime = NullableEngine.timeOffset;
				double capacity = _testInfo.TestedCapacity;
				double capacityPower = _testInfo.PowerCapacity;


				// The capacities read above are written back into the accumulators only after the
				// start handler returns.
				mnuTestStart_Click(this, EventArgs.Empty);
				_ampHrsAccum = capacity;
				_wattHrsAccum = capacityPower;
			}
			else
			{
				Program.g_Logger.WriteLine("Error with extend test: no testinfo");
			}
		}

		/// <summary>
		/// True when any attached engine is Started and reports zero voltage; the engines are
		/// checked primary, second, third.
		/// </summary>
		private bool CheckEnginesForZeroVoltage()
		{
			bool toReturn = false;
			if (NullableEngine != null && (NullableEngine.TestState == TestState.Started) && NullableEngine.IsVoltageZero())
			{
				toReturn = true;
			}
			else if (NullableEngine2 != null && (NullableEngine2.TestState == TestState.Started) && NullableEngine2.IsVoltageZero())
			{
				toReturn = true;
			}
			else if (NullableEngine3 != null && (NullableEngine3.TestState == TestState.Started) && NullableEngine3.IsVoltageZero())
			{
				toReturn = true;
			}
			return toReturn;
		}

		/// <summary>
		/// Shows the disconnect dialog modally, creating the handle first if needed, and stops the
		/// test as a user stop if the dialog is not OK. Every exit clears zeroPauseFlag.
		/// </summary>
		public void ZeroPauseTest()
		{
			frmBatteryDisconnect frmBatteryDisconnectBox = new frmBatteryDisconnect();
		
			if (!IsHandleCreated)
			{
				CreateHandle();
			}
			if (frmBatteryDisconnectBox.ShowDialog(null) == DialogResult.OK)
			{
				// Repeats while any running engine still reads zero. Cancel stops as a user stop;
				// OK restarts the test and checks again 3 s later. Leaving the loop normally sets
				// the stop reason to NotRecorded.
				while (CheckEnginesForZeroVoltage())
				{
					DialogResult reconnectResult = MessageBox.Show("The operating unit still detects a voltage of 0. Please recheck the power source as"
						+ " well as the connection to the power source, and hit OK to continue the test. You can also stop the test by"
						+ " hitting cancel. If the problem persists and it's not an issue with the connection to the power source or the power"
						+ " source itself, please contact DALRORIX Tech Support.", "Zero Voltage Still Detected", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
					if (reconnectResult == DialogResult.Cancel)
					{
						_stopTestReason = StopReasons.UserStop;
						_StopTest(_stopTestReason);
						zeroPauseFlag = false;
						return;
					}
					StartTest();
					// Blocks the calling thread for 3 s, so the next zero check comes 3 s after
					// the restart.
					Thread.Sleep(3000);
				}
				_stopTestReason = StopReasons.NotRecorded;
				zeroPauseFlag = false;
			}
			else
			{
				_stopTestReason = StopReasons.UserStop;
				_StopTest(_stopTestReason);
				zeroPauseFlag = false;
			}
		}

		public void StopTest()
		{
			mnuTestStop_Click(this, EventArgs.Empty);
		}
		/// <summary>
		/// Clears both threshold fields first, then returns with a logged warning when no test is
		/// current. Otherwise it records the reason on the panel and the test, logs it, and stops
		/// every attached engine.
		/// </summary>
		public void _StopTest(StopReasons stopReason)
		{

			_cdUnderAboveThreshSW = null;
			_cmUnderAboveThreshSW = null;
			if (_testInfo == null)
			{
				string whymsg = "There is no test running to stop";
				Program.g_Logger.WriteLine(ErrorLevel.WARNING, whymsg);
				return;
			}
			_stopTestReason = stopReason;
			_testInfo.WhyStop = stopReason;
			string msg;
			if (_testInfo != null)
			{
				msg = "Stopping Test " + _testInfo.Name;
			}
			else
			{
				msg = "Stopping Test ";
			}
			msg += ": " + stopReason.ToString();
			Program.g_Logger.WriteLine(ErrorLevel.INFO, msg);


			NullableEngine.TestStop();
			if (NullableEngine2 != null) { NullableEngine2.TestStop(); }
			if (NullableEngine3 != null) { NullableEngine3.TestStop(); }
			// The charger is put in safe mode, detached from this panel and dropped; the cell
			// reader is detached and dropped.
			if (Charger != null)
			{
				Charger.ControlYellow = 2;
				Charger.SafeMode();
				Charger.ParentPanel = null;
				Charger = null;
			}
			if (CellRead != null)
			{
				CellRead.ParentPanel = null;
				CellRead = null;
			}
			if (_testInfo != null)
			{
				// Takes the test time from the last recorded sample, 0 when none was recorded.
				_testInfo.TestTime = _testInfo.Samples.Count > 0 ? (int)_testInfo.Samples[_testInfo.Samples.Count - 1].Time : 0;
				// Resets the offset so a later extend starts from 0 plus the test's last sample
				// time.
				NullableEngine.timeOffset = 0;
				_testInfo.TestedCapacity = (float)(_ampHrsAccum);
				_testInfo.PowerCapacity = (float)(_wattHrsAccum);

				// Blocks until a pending asynchronous state update completes, before _testInfo may
				// be cleared below.
				if (_updateStateAsyncResult != null)
				{
					if (!_updateStateAsyncResult.IsCompleted)
					{
						_updateStateAsyncResult.AsyncWaitHandle.WaitOne();
					}
				}

				// Only a charge/discharge test stopped for a reason other than Done stays in
				// _testInfo; every other test is dropped.
				if (_testInfo.TypeData.Type != TestType.ChargeDischarge || stopReason == StopReasons.Done)
				{
					_testInfo = null;
				}
			}

			_testComplete = true;
			// Off the UI thread the completion is posted with BeginInvoke, skipped if the panel is
			// disposed or has no invoker; on the UI thread it runs directly. In the posted case
			// RefreshTestData runs before the completion handling.
			if (InvokeRequired)
			{
				if (!IsDisposed && _testCompletedInvoker != null)
				{
					BeginInvoke(_testCompletedInvoker, stopReason);
				}
			}
			else
			{
				_TestCompleted(stopReason);
			}
			RefreshTestData();
		}
		void _TestCompleted(StopReasons stopReason)
		{
            try
            {
                // The unit acts on the stop from its poll thread. Waiting for that (up to 2 s) lets the
                // buttons and a following charge/discharge cycle see a stopped unit.
                for (int i = 0; i < 200 && NullableEngine != null && NullableEngine.TestState != TestState.Stopped; i++)
                    Thread.Sleep(10);
                Select();
                SetTestState();
                OnTestCompleted();
                frmTestComplete frmTC = new frmTestComplete();
                // A Disconnected stop detaches the engine before the test is saved.
                if (stopReason == StopReasons.Disconnected)
                {
                    DisconnectEngine();
                }
                Save(true);
                // The listed reasons finish without a dialog. Any other reason exits the UI thread
                // in hands-free mode, or otherwise shows the completion dialog with the last test
                // and the accumulated amp-hours and watt-hours.
                switch (stopReason)
                {
                    case StopReasons.NotRecorded:
                    case StopReasons.CDTest:
                    case StopReasons.CDBelowVolt:
                    case StopReasons.CDOverVolt:
                    case StopReasons.CDInAInB:
                    case StopReasons.MaxDischargeTime:
                    case StopReasons.MaxCharge:
                    case StopReasons.ChargedBattery:
                    case StopReasons.ZeroVoltage:
                        break;
                    default:
                        if (Program.HandsFreeMode())
                        {
                            Application.ExitThread();
                        }
                        else
                        {
                            frmTC.ShowDialog(Program.g_frmMain, stopReason, _tests[_tests.Count - 1], _ampHrsAccum, _wattHrsAccum, Program.g_AppSettings, this);
                        }
                        break;
                }
            }
            catch (Exception e)
            {
				// Any exception during completion is logged and not rethrown.
				Program.g_Logger.WriteLine(ErrorLevel.ERROR, "Test Completed error: " + e.ToString());
            }
		}

		/// <summary>
		/// Redraws the results for the current series selection and marks the primary unit as Idle;
		/// NullableEngine must be set.
		/// </summary>
		void OnTestCompleted()
		{
			int testSeries, selectedTest;
			TestSeriesSelection(out testSeries, out selectedTest);
			this._UpdateRightSideDataOnTestNotRunning(testSeries);
			Program.g_frmMain.UpdateStatusText(NullableEngine.SerialNumber, "Idle");
		}
		public void TestProperties()
		{
			mnuTestProperties_Click(this, EventArgs.Empty);
		}
	}
}

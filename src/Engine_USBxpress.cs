/*
 * Drives a USBxpress test device through the CBAEngine polling cycle. Connect and Disconnect set
 * or clear the device's switch bits and zero the current. Start requests the calibration block and
 * waits on m_evtReadCalib, which OnPoll sets when a calibration packet arrives. OnPoll runs queued
 * test commands, then handles at most one data packet per sample interval: it updates readings,
 * runs current feedback, reports elapsed seconds to the parent panel and stops the test on
 * over-temperature. Update turns raw calibration integers into gains, derives current, voltage and
 * temperatures from them, and writes a CSV row when a log is open.
 */
using System;
using System.Diagnostics;
using System.Threading;
using C1.Win.C1Input;
using System.Windows.Forms;
using C1.Win.C1Chart;
using C1.Win.C1Ribbon;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using System.Xml.Serialization;
using System.Management;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic.CompilerServices;

namespace IXMENEX
{
	/// <summary>
	/// Converts raw device packets into averaged readings and turns a target current into a pulse
	/// width for the device.
	/// </summary>
	internal class Engine_USBxpress : CBAEngine
	{

////      Variables and Constants      ////
////                                   ////

		private USBXpressCalibPacket m_Calib;
		/// <summary>
		/// Origin for interval counting in OnPoll. Start sets it one second back, so with a 250 ms
		/// sample interval the first poll counts 4, which differs from the initial m_LastInterval
		/// of 0.
		/// </summary>
		private DateTime m_timStart;
		private DateTime m_timLastRead;
		/// <summary>
		/// Interval index of the last data packet that was processed; later packets in the same
		/// interval are read and dropped.
		/// </summary>
		private int m_LastInterval;
		private int m_CurrentInterval;
		/// <summary>
		/// Set by OnPoll when a calibration packet arrives and reset by ReadCalibBlock before each
		/// request.
		/// </summary>
		private ManualResetEvent m_evtReadCalib = new ManualResetEvent(false);


////      Implemented Methods      ////
////                               ////

		public Engine_USBxpress(FrmCBAPanel Parent, int VoltageQueueSize, int CurrentQueueSize, int PollingInterval, int sampleInterval) : base(Parent, VoltageQueueSize, CurrentQueueSize, PollingInterval, sampleInterval)
		{
			// The device object exists from construction, but it is only opened in Connect.
			BaseDevice = new Device_USBxpress();
			BaseDACalCurrentMode = 1;
		}

		public override void Connect(ConnectInfo deviceConnectInfo)
		{
			// Rejects connect info for any other device type before it touches the hardware.
			if (deviceConnectInfo.DeviceType != typeof(Device_USBxpress))
			{
				throw new ArgumentException("USBxpress device not specified.");
			}
			BaseDevice.Connect(deviceConnectInfo.Index, deviceConnectInfo.Serial);
			// A null state read is skipped; the switch and current setup below still runs.
			CBAPacket rptdata = BaseDevice.ReadState();
			if (rptdata != null)
			{
				Update(rptdata);
			}
			// Current is zeroed before any switch changes. Switch 4 is the one _TestStart later
			// turns on and waits to see in Fan.
			BaseDevice.SetCurrent(0U);
			BaseDevice.SwitchOn(8);
			BaseDevice.SwitchOff(32);
			BaseDevice.SwitchOff(4);
			if (BaseDevice is Device_USBxpress)
			{
				((Device_USBxpress) BaseDevice).SwitchOn(128);
			}
			BasePulseWidthSetting = 0;
			BaseTargetCurrent = 0;
			BaseConnectTime = DateTime.Now;
		}

		public override void Disconnect()
		{
			// Stops the engine first; hardware is reset only when a connected device exists.
			Stop();
			if (BaseDevice != null && BaseDevice.Connected)
			{
				BaseDevice.SetCurrent(0U);
				BasePulseWidthSetting = 0;
				BaseTargetCurrent = 0;
				BaseDevice.SwitchOff(8);
				BaseDevice.SwitchOff(32);
				BaseDevice.SwitchOff(4);
				if (BaseDevice is Device_USBxpress)
				{
					((Device_USBxpress) BaseDevice).SwitchOff(128);
				}
				System.Threading.Thread.Sleep(100);
				BaseDevice.Disconnect();
			}
		}

		public override void Start()
		{
			m_timStart = DateTime.Now.AddSeconds(-1.0D);
			m_timLastRead = DateTime.Now;

			base.Start();

			// This returns true only once OnPoll has received the calibration packet and set
			// m_evtReadCalib. The result is ignored here, so Start returns after at most three
			// 2-second waits even when no calibration arrives.
			ReadCalibBlock();
		}

		protected override void OnPoll()
		{
			// These flags are set from other calls such as TestStart and acted on here in the
			// order stop, start, pause, recovery. A flag is cleared only after its handler
			// returns, so a handler that throws leaves the flag set for the next poll.
			if (TestStopFlag)
			{
				_TestStop();
				TestStopFlag = false;
			}

			if (TestStartFlag)
			{
				_TestStart(BaseTestInfo);
				TestStartFlag = false;
			}

			if (TestPauseFlag)
			{
				_TestPause();
				TestPauseFlag = false;
			}

			if (TestRecoveryFlag)
			{
				_TestRecover();
				TestRecoveryFlag = false;
			}

			CBAPacket rptData = BaseDevice.ReadState();

			if (rptData == null)
			{
				return;
			}

			// Calibration packets return early, so they never count as a sample or move the
			// interval counter.
			if (rptData is USBXpressCalibPacket)
			{
				Update(rptData);
				m_evtReadCalib.Set();
				return;
			}

			// The cast applies before the integer division: 2350.4 ms with a 100 ms sample
			// interval gives 2350 / 100 = 23.
			m_CurrentInterval = (int)(DateTime.Now - m_timStart).TotalMilliseconds / BaseSampleInterval;
			if (m_LastInterval != m_CurrentInterval)
			{
				if (m_CurrentInterval > 1000000)
				{
					//avoid overflow
					m_timStart = DateTime.Now;
					// The counter is rebased so the next poll still differs. For example, 1000003
					// gives m_LastInterval 3, and the next count from the new origin starts near
					// 0.
					m_LastInterval = m_CurrentInterval - 1000000;
				}
				else
				{
					m_LastInterval = m_CurrentInterval;
				}

				Update(rptData);

				// In the charge phase of a charge/discharge test, the current average is replaced
				// by the charger's load alone, or left empty when there is no charger.
				if (BaseTestInfo != null && BaseTestInfo.TypeData.Type == TestType.ChargeDischarge && ((TestInfo.ChargeDischargeTestTypeData)BaseTestInfo.TypeData).CurrentPhase == TestInfo.ChargeDischargeTestTypeData.Phase.Charge)
				{
					BaseAvgCurrent.Clear();
					if (ParentPanel.Charger != null)
					{
						BaseAvgCurrent.Add(ParentPanel.Charger.Load);
					}
				}

				if (BaseTestState == TestState.Started)
				{
					UpdateCurrentFeedback();
				}

				// Elapsed time is whole seconds since the test start minus paused seconds minus 1.
				// For example, 5.7 s with 2 s paused gives 5 - 2 - 1 = 2. It is forced to 0 while
				// BaseTestElapsedSeconds is still the -1 set by _TestStart.
				if ((DateTime.Now >= BaseTestStartTime) || (BaseTestElapsedSeconds < 0.0D))
				{
					var temp = DateTime.Now - BaseTestStartTime;
					long elapsedSeconds = (long)temp.TotalSeconds - PausedTime - 1;
					if (BaseTestElapsedSeconds < 0.0D)
					{
                        elapsedSeconds = 0;
					}

					// The parent is notified only when the second count changes. Averages are
					// rounded to 3 decimals, and the temperature column is raw when
					// Program.g_directTEMP is set.
					if (BaseTestElapsedSeconds != elapsedSeconds)
					{
						BaseTestElapsedSeconds = elapsedSeconds;

						//update parent
						if ((BaseParent != null))
						{
							var temporary = new TestInfo.CBASample(TestElapsedSeconds + timeOffset, Math.Round(AvgVoltage, 3), Math.Round(AvgCurrent, 3), (Program.g_directTEMP ? Math.Round(AvgExternalTempRaw, 3) : Math.Round(AvgExternalTempF, 3)));
							var sd = new SecondaryData(AvgInternalTempF, AvgInternalTempC, AvgExternalTempC, AvgExternalTempRaw, BaseTestState == TestState.Started, ManySetpointsSamples);
							BaseParent.updateStateInvoke(this, temporary, sd);
						}
					}
				}

				if (BaseTestState != 0)
				{
					// An internal temperature of 65 °C or more stops the test, through the parent
					// when one exists. Both temperature checks can fire in the same poll.
					if (AvgInternalTempC >= 65)
					{
						if (BaseParent != null)
                        {
							BaseParent._StopTest(StopReasons.InternalTemp);
						}
						else
							TestStop();
					}

					// The external limit applies only when it is enabled in the settings and a
					// probe is detected.
					if ((Program.g_AppSettings.TempLimit && IsTempProbeConnected()))
					{
						if (AvgExternalTempC >= Program.g_AppSettings.TempLimitC)
						{
							if (BaseParent != null)
                            {
								BaseParent._StopTest(StopReasons.BatteryTemp);
							} else
								TestStop();
						}
					}
				}

			}
		}

		/// <summary>
		/// Only records the request; _TestStart runs on the next OnPoll.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.Synchronized)]
		public override void TestStart(TestInfo newTestInfo)
		{
			TestStartFlag = true;
			BaseTestInfo = newTestInfo;
		}

		protected override void _TestStart(TestInfo testInfo)
		{
			// On resume, the pause length is added to PausedTime, and a duty-cycle period start
			// moves later by the same amount, for example 30 s.
			if (BaseTestState == TestState.Paused)
			{
				int pausedSeconds = (int)(DateTime.Now - PausedTimeStamp).TotalSeconds;
				PausedTime += pausedSeconds;

				if (BaseTestInfo.TypeData is TestInfo.DutyCycleTestTypeData)
				{
					var tmp = this.BaseTestInfo.TypeData as TestInfo.DutyCycleTestTypeData;
					if (tmp != null)
					{
						tmp.PeriodStartTime = tmp.PeriodStartTime.AddSeconds(pausedSeconds);
					}
				}
			}
			// Set before the state check, so this reset and the pause bookkeeping have already
			// happened when the exception below is thrown.
			BaseTestElapsedSeconds = -1;

			if (BaseTestState == TestState.Started || BaseTestState == TestState.Recovery)
			{
				throw new ApplicationException("Test is already started.");
			}
			if (BaseDevice == null)
			{
				return;
			}

			// A fresh start runs the full setup; the else branch resumes with the stored target
			// current.
			if (BaseTestState == TestState.Stopped)
			{
				BaseTestStartTime = DateTime.Now;
				BaseTestInfo.SampleRate = BaseDevice.SampleRate;

				CBAPacket rptData = BaseDevice.ReadState();
				Update(rptData);
				// Charge-monitor tests skip the fan and load setup, so BaseTargetCurrent keeps its
				// earlier value.
				if (BaseTestInfo.TypeData.Type != TestType.ChargeMonitor)
				{
					BaseFanTimer.Change(-1, -1);
					BaseDevice.SwitchOn(4);
					DateTime timStart = DateTime.Now;
					rptData = BaseDevice.ReadState();
					Update(rptData);
					// Polls every 10 ms. If the fan bit is not seen within 3 s, it throws with
					// switch 4 left on and the state not Started.
					while (!Fan)
					{
						rptData = BaseDevice.ReadState();
						Update(rptData);
						System.Threading.Thread.Sleep(10);
						if ((DateTime.Now - timStart).TotalMilliseconds > 3000)
						{
							throw new ApplicationException("The CBA tried to turn on the fan, but the fan does not seem to have started." + "\r\n" + "\r\n" + "Please double-check the connection between the PC and the device.");
						}
					}
					// Switch 128 is turned off here, the reverse of Connect.
					BaseDevice.SwitchOn(32);
					if (BaseDevice is Device_USBxpress)
					{
						((Device_USBxpress) BaseDevice).SwitchOff(128);
					}

					double discharge_current = 0.0D;
					double targetPower = 0.0D;
					// Target current by test type. For example, 50 W at 12.5 V gives 4 A, and 3 Ω
					// at 12 V gives 4 A. Types not listed keep 0.
					switch (this.BaseTestInfo.TypeData.Type)
					{
						case TestType.Discharge:
							discharge_current = ((TestInfo.DischargeTestTypeData)this.BaseTestInfo.TypeData).Current;
							break;
						case TestType.DutyCycle:
							TestInfo.DutyCycleTestTypeData DCTD = (TestInfo.DutyCycleTestTypeData)this.BaseTestInfo.TypeData;
                            switch (DCTD.LoadType)
							{
								case ParamType.Current:
									discharge_current = DCTD.Load;
									break;
                                case ParamType.Resistance:
									discharge_current = AvgVoltage / DCTD.Load;
									break;
                                case ParamType.Power:
									discharge_current = DCTD.Load / AvgVoltage;
									break;
							}
                            DCTD.ResetDutyCycle();
							break;
						case TestType.ConstantPower:
							targetPower = ((TestInfo.ConstantPowerTestTypeData)this.BaseTestInfo.TypeData).Power;
							discharge_current = targetPower / AvgVoltage;
							break;
						case TestType.ConstantResistance:
							discharge_current = AvgVoltage / ((TestInfo.ConstantResistanceTestTypeData)this.BaseTestInfo.TypeData).Resistance;
							break;
						case TestType.MultipleDischarge:
							discharge_current = ((TestInfo.MultipleDischargeTestTypeData)this.BaseTestInfo.TypeData).CurrentForTime(0,0);
							break;
						case TestType.ChargeDischarge:
							// Discharge phase: the charger relays open and the phase current is
							// used. Charge phase: zero current with the relays closed.
							TestInfo.ChargeDischargeTestTypeData CDTD = (TestInfo.ChargeDischargeTestTypeData)this.BaseTestInfo.TypeData;
							if (CDTD.CurrentPhase == TestInfo.ChargeDischargeTestTypeData.Phase.Discharge)
							{
								discharge_current = CDTD.Current;
								this.ParentPanel.Charger.SetChargerRelays(false);
							}
							else
							{
								discharge_current = 0.0D;
								this.ParentPanel.Charger.SetChargerRelays(true);
							}
							break;
                        case TestType.PowerProfile:
							discharge_current = targetPower = 0.0;
							break;
						case TestType.Dynamic:
							TestInfo.DynamicTestTypeData DTTD = this.BaseTestInfo.TypeData as TestInfo.DynamicTestTypeData;
							if (DTTD != null)
							{
								switch (DTTD.LoadType)
								{
									case ParamType.Current:
										discharge_current = DTTD.getCurrentLoad();
										break;
									case ParamType.Resistance:
										discharge_current = AvgVoltage / DTTD.getCurrentLoad();
										break;
									case ParamType.Power:
										discharge_current = DTTD.getCurrentLoad() / AvgVoltage;
										break;
								}
							}
							break;
					}

					// Both targets are divided by the amplifier gain, so a 4 A target with gain 2
					// becomes 2 A. Zero targets skip the division.
					if (discharge_current != 0)
						discharge_current /= TestInfo.GetAmplifierGain(this.BaseTestInfo.PowerAmpType);
					if (targetPower != 0)
						targetPower /= TestInfo.GetAmplifierGain(this.BaseTestInfo.PowerAmpType);

					BasePid = new Pid(40, 4, 0);
					BaseTargetCurrent =  discharge_current;
					BaseTargetPower =  targetPower;
					BasePulseWidthSetting = 34;
					LastBaseTargetCurrent = discharge_current;
					BaseAvgCurrent.Reset();
				}

				// The log is created in the folder of the settings file and named by the current
				// time in yyyyMMddHHmmss followed by _log.csv. A failure only writes its stack
				// trace to the logger, and the start continues.
				if (Program.g_AppSettings.LogCBAData)
				{
					try
					{
						string path = System.IO.Path.GetDirectoryName(Program.g_AppSettings.Filename);
						string filename = System.IO.Path.Combine(path, DateTime.Now.ToString("yyyyMMddHHmmss") + "_log.csv");
						OpenLog(filename);
					}
					catch (Exception ex_ProjectData)
					{
						Program.g_Logger.DebugWriteLine(ErrorLevel.ERROR, ex_ProjectData.StackTrace);
					}
				}

				SetDischargeCurrent(BaseTargetCurrent);
                BaseInitialPulseWidth = BasePulseWidthSetting;
				BasePIDDelayStart = DateTime.Now;

				PausedTime = 0;
				PausedTimeStamp = new DateTime();

				// The start time is stamped again after the fan wait and log setup, so that time
				// is not counted as test time.
				BaseTestStartTime = DateTime.Now.AddSeconds(0.0D);
				BaseTestEndTime = BaseTestStartTime;
				BaseTestState = TestState.Started;

				LastBaseTargetCurrent = BaseTargetCurrent;
				UpdateCurrentFeedback();
			}
			else
			{
				// Resume path: the PID state is cleared and the stored target current is applied
				// again.
				if (BasePid != null)
				{
					BasePid.Reset();
				}
				SetDischargeCurrent(BaseTargetCurrent);
				BaseInitialPulseWidth = BasePulseWidthSetting;
				BaseIntervalStartTime = DateTime.Now;
				BasePIDDelayStart = DateTime.Now;
				BaseTestState = TestState.Started;
			}
		}

		protected override void OnStart()
		{
			Device_USBxpress usbdev = (Device_USBxpress) BaseDevice;
			if (usbdev != null)
			{
				// Read and write timeouts are set to 5000 before the base start logic runs.
				usbdev.SetTimeouts(5000, 5000);
			}
			base.OnStart();
		}

		public bool ReadCalibBlock()
		{
			Device_USBxpress usbdev = (Device_USBxpress) BaseDevice;
			// Up to three requests. Buffers are flushed before each retry, and the event is reset
			// before each request so an earlier signal does not count.
			for (int i = 0; i < 3; i++)
			{
				if (i > 0)
				{
					usbdev.FlushBuffers();
				}
				m_evtReadCalib.Reset();
				usbdev.ReadCalibBlock();
				if (m_evtReadCalib.WaitOne(2000, false))
				{
					return true;
				}
			}
			return false;
		}

		public override void SetDischargeCurrent(double current)
        {
			// The offset is stored in thousandths. The pulse width is (I - intercept) / gain. For
			// example, with intercept 0.05 and gain 0.01, 2.05 A gives 200. Zero or negative
			// current, or current below the intercept, gives a pulse width of 0.
			double offset = Program.DeviceNames.getCBAFromSerial(SerialNumber).CurrentOffset / 1000.0f;
			current = current + offset;

			double pulseWidth;
			if (current > 0)
			{
				pulseWidth = Math.Max(0, (current - BaseCalLoIIntercept) / BaseCalLoIGain);
			}
			else
			{
				pulseWidth = 0;
			}

			// The fractional part is dropped, so 200.7 becomes 200 for both the stored setting and
			// the device.
			BasePulseWidthSetting = (short) pulseWidth;
			BaseDevice.SetCurrent((uint) pulseWidth);
		}

		protected override void OpenLog(string filename)
		{
			System.IO.FileStream 
				logFile = null;
			// Stays true only if the stream, the writer or the header fails. In that case finally
			// closes whatever was opened, and the exception still reaches the caller.
			bool createSucceeded = true;
			try
			{
				logFile = new System.IO.FileStream(filename, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read);
				BaseLogWriter = new System.IO.StreamWriter(logFile);
				BaseLogWriter.WriteLine("Time,MajorV,MinorV,ModuleV,SN,CalibSN,Date,Time,VCurrent,BatDis5,BatDis10,BatDis50,CalIGain,CalIInt,CalLoIGain,CalLoInt,DASteps,DAXInt,TempVOff,CalV5Step,CalV10Step,CalV50Step,VTempInt,VTempExt,VAux,Switch,GateDrive");
				createSucceeded = false;
			}
			finally
			{
				if (createSucceeded)
				{
					if (BaseLogWriter != null)
					{
						BaseLogWriter.Close();
						BaseLogWriter.Dispose();
						BaseLogWriter = null;
					}
					if (logFile != null)
					{
						logFile.Dispose();
					}
				}
			}
		}

		protected override void WriteLog(object[] logData)
		{
			if (BaseLogWriter == null)
			{
				return;
			}
			// 27 columns, matching the header. The time carries milliseconds, and the calibration
			// and gain columns use three decimals.
			string format = "{0:HH:mm:ss.fff},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12:0.000},{13:0.000},{14:0.000},{15:0.000},{16:0.000},{17:0.000},{18:0.000},{19:0.000},{20:0.000},{21:0.000},{22},{23},{24},{25},{26}";
			BaseLogWriter.WriteLine(format, logData);
		}

////      Private Methods      ////
////                           ////

		protected override void Update(CBAPacket rptData)
		{
			// A packet that is not a USBXpressPacket makes this cast throw; other packet subtypes
			// are ignored.
			USBXpressPacket thisUSBPacket = (USBXpressPacket) rptData;
			if (thisUSBPacket is USBXpressDataPacket)
			{
				Update((USBXpressDataPacket)thisUSBPacket);
			}
			else if (thisUSBPacket is USBXpressCalibPacket)
			{
				Update((USBXpressCalibPacket)thisUSBPacket);
			}
		}

		private void Update(USBXpressDataPacket Data)
		{
			BasePort0 = Data.Port0;
			BasePort1 = Data.Port1;
			BasePort2 = Data.Port2;
			BaseGateDrive = Data.GateDrive;
			BaseVCurrent = Data.VCurrentSense;
			BaseVBatMed = Data.VBatMed;
			BaseVBatLo = Data.VBatLo;
			BaseVBatHi = Data.VBatHi;
			BaseVTempInt = Data.VTempInt;
			BaseVTempExt = Data.VTempExt;
			BaseVAux = Data.VAux;

			if (m_Calib != null)
			{
				// Each calibration field is stored as an integer with its own divisor.
				BaseCalLoIGain = m_Calib.LoIGain / 100000.0D;
				BaseCalLoIIntercept = m_Calib.LoIOffset / 10000.0D;
				BaseCalIGain = m_Calib.HiIGain / 1000000.0D;
				BaseCalIIntercept = m_Calib.HiIOffset / 10000.0D;
				BaseCalTempVOffset = m_Calib.TempGain / 1000.0D;
				BaseCalVLoGain = m_Calib.LoVGain / 10000000.0D;
				BaseCalVMedGain = m_Calib.MedVGain / 10000000.0D;
				BaseCalVHiGain = m_Calib.HiVGain / 1000000.0D;

				double currentAmount = CalcCurrent();

				// The offset is in thousandths. A value of 50 gives 0.05 A, which is subtracted
				// only when the measured current exceeds it, so a reading of 0.03 A is kept as is.
				double offset = (float)(uint)Program.DeviceNames.getCBAFromSerial(SerialNumber).CurrentOffset / 1000.0f;

				if (currentAmount > offset){
					currentAmount -= offset;
				}

				BaseAvgCurrent.Add(currentAmount);
				BaseRCurrent = currentAmount;

				double voltageAmount = CalcVoltage();
				double voltageCorrection = 0;

				if (!Program.g_DisableInternalResistanceOffset) {
					// Adds 0.002 per ampere of mean current, so a 5 A mean adds 0.01 V.
					voltageCorrection = (BaseAvgCurrent.Mean * 0.002);
				}

				double voltageBoost = 0;
				// The amplifier term applies only when the device serial is known and test info
				// exists.
				if ((Program.DeviceNames.getCBAFromSerial(this.SerialNumber) != null) && (this.BaseTestInfo != null)) {
					voltageBoost = (this.BaseTestInfo.AddAmplifier(this.BaseAvgCurrent.Mean, true) * Program.DeviceNames.getCBAFromSerial(this.SerialNumber).VoltageCalibration);
				}

				this.BaseVBattery = voltageAmount + voltageCorrection + voltageBoost + Program.g_AppSettings.VoltageOffset;
				BaseAvgVoltage.Add(BaseVBattery);

				double internalTemp = CalcTempInt();
				BaseAvgInternalTemp.Add(internalTemp);

				double externalTemp = CalcTempExt();
				BaseAvgExternalTemp.Add(externalTemp);

			}

			if (BaseLogWriter != null)
			{

				var logData = new object[] {
					DateTime.Now,
					BaseMajorVersion,
					BaseMinorVersion,
					BaseModuleVersion,
					BaseSerial,
					BaseCalibSerial,
					BaseDate,
					BaseTime,
					BaseVCurrent,
					BaseVBatLo,
					BaseVBatMed,
					BaseVBatHi,
					BaseCalIGain,
					BaseCalIIntercept,
					BaseCalLoIGain,
					BaseCalLoIIntercept,
					0, 0,
					BaseCalTempVOffset,
					BaseCalVLoGain,
					BaseCalVMedGain,
					BaseCalVHiGain,
					BaseVTempInt,
					BaseVTempExt,
					BaseVAux,
					BasePort2,
					BaseGateDrive
				};
				WriteLog(logData);
			}
		}

		private void Update(USBXpressCalibPacket Calib)
		{
			m_Calib = Calib;
			BaseSerial = m_Calib.SerialNumber;
			BaseCalibSerial = m_Calib.CalibSerialNumber;
			BaseDate = m_Calib.Date;
			BaseTime = m_Calib.Time;
			BaseMajorVersion = m_Calib.MajorVersion;
			BaseMinorVersion = m_Calib.MinorVersion;
			// The module version is always set to 127 for this device.
			BaseModuleVersion = 127;
		}

		protected override double CalcVoltage()
		{
            // Uses the low range up to raw 14220, blends low and medium up to 15800, and then does
            // the same for medium into high. For example, BaseVBatLo 15010 gives lambda 0.5. It
            // returns -1 when the high raw value is 16368 or more.
            if (BaseVBatLo <= 14220)
            {
                return BaseVBatLo * BaseCalVLoGain;
            }
            else if (BaseVBatLo < 15800)
            {
                double lambda = (BaseVBatLo - 14220) / 1580d;
                return (BaseVBatLo * BaseCalVLoGain * (1 - lambda)) + (BaseVBatMed * BaseCalVMedGain * lambda);
            }
            else if (BaseVBatMed <= 14220)
            {
                return BaseVBatMed * BaseCalVMedGain;
            }
            else if (BaseVBatMed < 15800)
            {
                double lambda = (BaseVBatMed - 14220) / 1580d;
                return (BaseVBatMed * BaseCalVMedGain * (1 - lambda)) + (BaseVBatHi * BaseCalVHiGain * lambda);
            }
            else if (BaseVBatHi >= 16368)
            {
                return -1;
            }
            return BaseVBatHi * BaseCalVHiGain;		
		}

		protected override double CalcCurrent()
		{
			double amount;
			// Low-range current comes from the gate drive and high-range current from the
			// current-sense voltage, both clamped to be at least 0.
			double cal = Math.Max(BaseCalLoIGain * BaseGateDrive + BaseCalLoIIntercept, 0.0D);
            double calHi = Math.Max(BaseCalIGain * BaseVCurrent + BaseCalIIntercept, 0.0D);
			bool bHiLoMode = false;

			if (!bHiLoMode && cal <= 2.7)
			{
				return cal;
			}
			else if (!bHiLoMode && cal < 3)
			{
                // Between 2.7 and 3 A the two readings are blended linearly; 2.85 A gives a weight
                // of 0.5 on each.
                amount = (cal - 2.7) / (3 - 2.7);
                return (cal * (1 - amount)) + (calHi * amount);
			}
			else
			{
				return calHi;
			}
		}

		protected override double CalcTempInt()
		{
			// If the raw value divided by the offset gives 833.2, the result is (833.2 - 776) /
			// 2.86 = 20.
			return ((BaseVTempInt / BaseCalTempVOffset) - 776) / 2.86;
		}

		protected override double CalcTempExt()
		{
			// A raw value of 400 gives 25.
			return BaseVTempExt / 16d;
		}

        public override bool Fan
        {
            // Fan, Led0, Led1, Charger and NoTest read bits 4, 8, 32, 64 and 128 of the last Port2
            // value.
            get { return ((BasePort2 & 4) > 0); }
        }

        public override bool Led0
        {
            get { return ((BasePort2 & 8) > 0); }
        }

        public override bool Led1
        {
            get { return ((BasePort2 & 32) > 0); }
        }

        public bool Charger
        {
            get { return ((BasePort2 & 64) > 0); }
        }

        public bool NoTest
        {
            get { return ((BasePort2 & 128) > 0); }
        }

        public int Amp
        {
            // The low four bits of Port0, so 0 to 15.
            get { return BasePort0 & 15; }
        }

	}

}

/*
 * Runs one kind of battery-analyser device through the CBAEngine base class. It connects and
 * disconnects the hardware, turns a wanted discharge current into a device command, and decodes
 * each status packet into voltages, currents, temperatures and switch bits. Every packet from
 * BaseDevice.ReadState goes through Update, which refreshes the calibration fields, chooses DA or
 * AD current mode and adds samples to the averaging buffers. _TestStart calls Update before it
 * switches on the fan and before it derives a start current from the test type, then passes that
 * target to SetDischargeCurrent. A 3 A threshold decides which path is used, both when commanding
 * current and when reading it back.
 */
namespace IXMENEX
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Threading;

    /// <summary>
    /// Engine for the device class Device_Cygnal; Connect refuses any other device type.
    /// </summary>
    internal class Engine_Cygnal : CBAEngine
    {
        /// <summary>
        /// Currents at or below this value (and above zero when commanding) use the DA calibration
        /// path in SetDischargeCurrent, Update and CalcCurrent; larger currents use the pulse-width
        /// and AD path.
        /// </summary>
        private const double DA_AD_SWITCHOVER_THRESHOLD = 3.0;
        /// <summary>
        /// Starts at 10 V; Update only ever moves it from 5 V to 10 V.
        /// </summary>
        private CBAEngine.VRange m_VRange;
        /// <summary>
        /// DA calibration slope, set in Update from the signed lo_i_gain field divided by -100.
        /// SetCurrentDirect multiplies by it (amps to steps) and IBatteryDA divides by it (steps to
        /// amps), so the two are inverses.
        /// </summary>
        private double m_CalDaStepsPerAmp;
        /// <summary>
        /// DA calibration intercept in steps, set in Update; SetCurrentDirect adds it and
        /// IBatteryDA subtracts it.
        /// </summary>
        private float m_CalDaXIntercept;

        /// <summary>
        /// Passes the queue sizes and intervals to the base class, then creates the device object
        /// this engine talks to.
        /// </summary>
        public Engine_Cygnal(FrmCBAPanel Parent, int VoltageQueueSize, int CurrentQueueSize, int PollingInterval, int SampleInterval)
            : base(Parent, VoltageQueueSize, CurrentQueueSize, PollingInterval, SampleInterval)
        {
            // Must exist before Connect, which calls straight into BaseDevice.
            BaseDevice = new Device_Cygnal();
            m_VRange = VRange.VRange_10V;
        }

        #region Interface methods.

        /// <summary>
        /// Connects to the device, reads its state once so serial number and calibration are
        /// loaded, then puts it in a known idle state: zero current, LED0 on, LED1 and fan off.
        /// </summary>
        public override void Connect(ConnectInfo deviceConnectInfo)
        {
            // Only the exact type Device_Cygnal is accepted; any other device type throws before
            // any hardware call.
            if (deviceConnectInfo.DeviceType != typeof(Device_Cygnal))
                throw new ArgumentException("Cygnal device not specified.");

            BaseDevice.Connect(deviceConnectInfo.Index, deviceConnectInfo.Serial);

            // Connect checks for null here, so a missing first packet leaves the previous values
            // in place instead of failing.
            CBAPacket data = BaseDevice.ReadState();
            if (data != null)
            {
                Update(data);
            }

            // The device is sent zero current first, and the engine's own pulse-width and target
            // fields are then cleared to match it.
            BaseDevice.SetCurrent(0);
            BaseDevice.SwitchOn(Device_Cygnal.M_LED0);
			BaseDevice.SwitchOff(Device_Cygnal.M_LED1);
			BaseDevice.SwitchOff(Device_Cygnal.M_FAN);
            BasePulseWidthSetting = 0;
            BaseTargetCurrent = 0;
            BaseConnectTime = DateTime.Now;
        }

        /// <summary>
        /// Calls Stop first, so a running test ends even when the device is already gone; the
        /// hardware is only touched when a connected device exists.
        /// </summary>
        public override void Disconnect()
        {
            // Just in case..
            Stop();

            if (BaseDevice == null)
                return;

            if (!BaseDevice.Connected)
                return;

            BaseDevice.SetCurrent(0);
            BasePulseWidthSetting = 0;
            BaseTargetCurrent = 0;
            BaseDevice.SwitchOff(Device_Cygnal.M_LED0);
            BaseDevice.SwitchOff(Device_Cygnal.M_LED1);
            BaseDevice.SwitchOff(Device_Cygnal.M_FAN);
            // Pauses 10 ms after the last switch commands before the connection is closed.
            Thread.Sleep(10);

            BaseDevice.Disconnect();
        }

        /// <summary>
        /// Synchronized, so it waits until any running _TestStart on this instance has finished.
        /// Setting the flag before the TestInfo reference matters only together with the code that
        /// reads TestStartFlag.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public override void TestStart(TestInfo newTestInfo)
        {
            // First, set the flag so the test will start
            TestStartFlag = true;

            // Then set the new TestInfo object reference. 
            // (The syncrhonized call will
            // block this call if _TestStart is currently executing in 
            // said thread.
            BaseTestInfo = newTestInfo;
        }

        /// <summary>
        /// Begins a test from Stopped, or goes back to Started from any other state that is not
        /// Started or Recovery. A fresh start reads the device, switches the fan on and confirms
        /// it, derives a start current from the test type, sets up the PID and then commands the
        /// current.
        /// </summary>
        protected override void _TestStart(TestInfo testInfo)
        {
            // Starting twice throws, so a caller must check or catch before calling again.
            if ((BaseTestState == TestState.Started) || (BaseTestState == TestState.Recovery))
                throw new ApplicationException("Test is already started.");

            if (BaseDevice == null)
                return;

            // Any state other than Stopped (and not Started or Recovery) skips set-up and goes to
            // the short resume branch below.
            if (BaseTestState == TestState.Stopped)
            {
                LastBaseTargetCurrent = 0;

                // these need to be set once and left alone during the test.
                BaseTestInfo.SampleRate = BaseDevice.SampleRate;

                // Update must run here so the calibration fields and averages are current before
                // AvgVoltage is used for resistance and power loads.
                CBAPacket data = BaseDevice.ReadState();
                Update(data);

                // If Charge monitoring, no FAN needed.
                if (BaseTestInfo.TypeData.Type != TestType.ChargeMonitor)
                {
                    // Stops the base fan timer so it cannot switch the fan while this method is
                    // waiting for the fan to start.
                    BaseFanTimer.Change(Timeout.Infinite, Timeout.Infinite);
                    BaseDevice.SwitchOn(Device_Cygnal.M_FAN);
                    DateTime tStart = DateTime.Now;

                    data = BaseDevice.ReadState();
                    Update(data);
                    // Fan reads the switch bits saved by Update, so each pass must read and update
                    // again; it polls about every 10 ms and throws after 1 s without the fan bit.
                    while (!Fan)
                    {
                        data = BaseDevice.ReadState();
                        Update(data);
	
                        Thread.Sleep(10);
					
                        if ((DateTime.Now - tStart).TotalMilliseconds > 1000)
                        {
                            throw (new ApplicationException("The CBA tried to turn on the fan, but the fan does not seem to have started.\r\n\r\nPlease double-check the connection between the PC and the device."));
                        }
                    }


                    BaseDevice.SwitchOn(Device_Cygnal.M_LED1);

                    double current = 0;
                    double power = 0;
                    // Derives the start current for each test type. Discharge, DutyCycle,
                    // ConstantPower, QuickTest and Dynamic divide by the amplifier gain;
                    // ConstantResistance, MultipleDischarge, ChargeDischarge and PowerProfile use
                    // their values unchanged.
                    switch (BaseTestInfo.TypeData.Type)
                    {
                        case TestType.Discharge:
                            {
                                current = ((TestInfo.DischargeTestTypeData)BaseTestInfo.TypeData).Current;
                                current /= TestInfo.GetAmplifierGain(BaseTestInfo.PowerAmpType);
                            }
                            break;

                        case TestType.DutyCycle:
                            {
                                TestInfo.DutyCycleTestTypeData dctData = (TestInfo.DutyCycleTestTypeData)BaseTestInfo.TypeData;
                                switch (dctData.LoadType)
                                {
                                    case ParamType.Current:
                                        {
                                            current = dctData.Load;
                                        }
                                        break;
                                    // For resistance loads current = voltage / ohms, e.g. 12 V
                                    // over 4 ohms gives 3 A; for power loads current = watts /
                                    // voltage, e.g. 24 W at 12 V gives 2 A.
                                    case ParamType.Resistance:
                                        {
                                            current = AvgVoltage / dctData.Load;
                                        }
                                        break;
                                    case ParamType.Power:
                                        {
                                            current = dctData.Load / AvgVoltage;
                                        }
                                        break;
                                }
                                // Resets the duty-cycle state before the current is divided by the
                                // amplifier gain.
                                dctData.ResetDutyCycle();
                                current /= TestInfo.GetAmplifierGain(BaseTestInfo.PowerAmpType);
                            }
                            break;

                        case TestType.ConstantPower:
                            {
                                // The power target is divided by the gain and then by the present
                                // average voltage, e.g. 100 W at gain 2 and 12.5 V gives 4 A; the
                                // scaled power is stored in BaseTargetPower.
                                power = ((TestInfo.ConstantPowerTestTypeData)BaseTestInfo.TypeData).Power;
                                power /= TestInfo.GetAmplifierGain(BaseTestInfo.PowerAmpType);
                                current = power / AvgVoltage;
                            }
                            break;

                        case TestType.ConstantResistance:
                            {
                                current = AvgVoltage / (double)((TestInfo.ConstantResistanceTestTypeData)BaseTestInfo.TypeData).Resistance;
                            }
                            break;

                        case TestType.MultipleDischarge:
                            {
                                // Multiple-discharge tests start from the schedule's current at
                                // index 0, time 0.
                                current = (double)((TestInfo.MultipleDischargeTestTypeData)BaseTestInfo.TypeData).CurrentForTime(0, 0);
                            }
                            break;

                        case TestType.ChargeDischarge:
                            {
                                TestInfo.ChargeDischargeTestTypeData cdtData = (TestInfo.ChargeDischargeTestTypeData)BaseTestInfo.TypeData;
                                ChargerIO charger = ParentPanel.Charger;

                                // In the discharge phase the relays are set with false and the
                                // phase current is used; in any other phase the relays are set
                                // with true and the discharge current is zero.
                                if (cdtData.CurrentPhase == TestInfo.ChargeDischargeTestTypeData.Phase.Discharge)
                                {
                                    current = (double)cdtData.Current;
                                    ParentPanel.Charger.SetChargerRelays(false);
                                }
                                else
                                {
                                    current = 0;
                                    ParentPanel.Charger.SetChargerRelays(true);
                                }
                            }
                            break;

                        case TestType.PowerProfile:
                            {
                                current = ((TestInfo.PowerProfileTestTypeData)BaseTestInfo.TypeData).InitialCurrent;
                                power = 0;
                            }
                            break;
                        case TestType.QuickTest:
                            {
                                current = ((TestInfo.QuickTestTypeData)BaseTestInfo.TypeData).Current;
                                current /= TestInfo.GetAmplifierGain(BaseTestInfo.PowerAmpType);
                            }
                            break;
                        case TestType.Dynamic:
                            {
                                // A Dynamic test whose data is not a DynamicTestTypeData leaves
                                // current at 0, so the load starts off.
                                TestInfo.DynamicTestTypeData dData = BaseTestInfo.TypeData as TestInfo.DynamicTestTypeData;
                                if (dData != null)
                                {
                                    switch (dData.LoadType)
                                    {
                                        case ParamType.Current:
                                            {
                                                current = dData.getCurrentLoad();
                                            }
                                            break;
                                        case ParamType.Resistance:
                                            {
                                                current = AvgVoltage / dData.getCurrentLoad();
                                            }
                                            break;
                                        case ParamType.Power:
                                            {
                                                current = dData.getCurrentLoad() / AvgVoltage;
                                            }
                                            break;
                                    }

                                    current /= TestInfo.GetAmplifierGain(BaseTestInfo.PowerAmpType);
                                }
                            }
                            break;
                    }

                    // A new PID controller and delay start time are made for each fresh start; the
                    // resume branch only resets the existing controller.
                    BasePid = new Pid(40, 4, 0);
                    BasePIDDelayStart = DateTime.Now;

                    BaseTargetCurrent = current;
                    BaseTargetPower = power;

                    // This starting width is replaced when SetDischargeCurrent runs below, except
                    // when it takes the direct path with DA mode off, which returns early.
                    BasePulseWidthSetting = 34;
                    LastBaseTargetCurrent = current;
                    BaseAvgCurrent.Reset();
                }

                // Open the log file if required.
                if (Program.g_AppSettings.LogCBAData)
                {
                    // A failure to create the log is only written to the debug logger, and the
                    // test goes on without logging.
                    try
                    {
                        string logDir = System.IO.Path.GetDirectoryName(Program.g_AppSettings.Filename);
                        // Named after the local start time down to the second, in the folder of
                        // the settings file.
                        string filename = System.IO.Path.Combine(logDir, DateTime.Now.ToString("yyyyMMddHHmmss") + "_log.csv");
                        OpenLog(filename);
                    }
                    catch (Exception exc)
                    {
                        Program.g_Logger.DebugWriteLine(ErrorLevel.ERROR, exc.StackTrace);
                    }
                }

                // Adjust the pulse-width appropriately.
                SetDischargeCurrent(BaseTargetCurrent);

                // Read after SetDischargeCurrent, so it records the width that was actually sent.
                BaseInitialPulseWidth = BasePulseWidthSetting;
                BaseTestStartTime = DateTime.Now.AddSeconds(0);
                BaseIntervalStartTime = BaseTestStartTime;
                BaseTestEndTime = BaseTestStartTime;
                // Set after the start, end and interval times are all made equal to the same start
                // moment.
                BaseTestElapsedSeconds = -1;
                BaseTestState = TestState.Started;

                UpdateCurrentFeedback();
            }
            else
            {
                // Resume path: only the PID state, pulse width, state and delay start are reset;
                // the target current and the log stay as they were.
                if (BasePid != null)
                {
                    BasePid.Reset();
                }

                BasePulseWidthSetting = 34;
                BaseTestState = TestState.Started;
                BasePIDDelayStart = DateTime.Now;
            }
        }
        #endregion

        #region Logging

        /// <summary>
        /// Creates or truncates the file and writes the 27-column CSV header. If anything fails
        /// before the header is written, the finally block closes the writer and stream and the
        /// exception still reaches the caller.
        /// </summary>
        protected override void OpenLog(string filename)
        {
            // called from _TestStart.
            // opens a file for logging for the current test.
            FileStream fs = null;
            // Stays true unless every step succeeded; on success the writer keeps the stream open
            // for later WriteLog calls.
            bool ret = true;
            try
            {
                fs = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.Read);
                BaseLogWriter = new StreamWriter(fs);
                BaseLogWriter.WriteLine(@"Time,MajorV,MinorV,ModuleV,SN,CalibSN,Date,Time,VCurrent,BatDis5,BatDis10,BatDis50,CalIGain,CalIInt,CalLoIGain,CalLoInt,DASteps,DAXInt,TempVOff,CalV5Step,CalV10Step,CalV50Step,VTempInt,VTempExt,VAux,Switch,GateDrive");
                ret = false;
            }
            finally
            {
                if (ret == true)
                {
                    if (BaseLogWriter != null)
                    {
                        BaseLogWriter.Close();
                        BaseLogWriter.Dispose();
                        BaseLogWriter = null;
                    }
                    if (fs != null)
                        fs.Dispose();
                }
            }
        }

        /// <summary>
        /// Writes one CSV row using a format with placeholders 0 to 26, matching both the header
        /// and the 27-element array built in Update; adding a column means changing all three.
        /// </summary>
        protected override void WriteLog(object[] logData)
        {
            if (BaseLogWriter == null)
            {
                return;
            }
            // Placeholder 0 formats the timestamp with milliseconds; placeholders 12 to 21 are the
            // calibration gains, intercepts and DA values, written with three decimals.
            String log =  "{0:HH:mm:ss.fff},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12:0.000},{13:0.000},{14:0.000},{15:0.000},{16:0.000},{17:0.000},{18:0.000},{19:0.000},{20:0.000},{21:0.000},{22},{23},{24},{25},{26}";
            BaseLogWriter.WriteLine(log, logData);
        }
        #endregion

        /// <summary>
        /// Turns a wanted current into one device command. At or below 3 A with DA support,
        /// SetCurrentDirect sends a DA step value; otherwise a pulse width from the lookup table is
        /// sent.
        /// </summary>
        public override void SetDischargeCurrent(double current)
        {
            // Include current offset in this calculation
            double offsetCurrent = 0;
            // The per-serial offset from the device name list is divided by 1000 and added to the
            // commanded current; with no matching entry it is zero.
            if (Program.DeviceNames.getCBAFromSerial(SerialNumber) != null)
                offsetCurrent = Program.DeviceNames.getCBAFromSerial(SerialNumber).CurrentOffset / 1000f;

            short pw = 0;
            // Clamped to MaxCurrent before the lookup, while the DA branch below uses the
            // unclamped value, which is at most 3 A there.
            double cmdCurrent = Math.Min(current, (double)MaxCurrent);
            pw = CalculatePulseWidthForCurrent(cmdCurrent + offsetCurrent);

            // If we're just trying to turn the main switches off, use a PW of Zero (no current)
            if (cmdCurrent == 0)
                pw = 0;

            Program.g_Logger.DebugWriteLine(ErrorLevel.DEBUG, String.Format("SetDiscargeCurrent({0:F}) = SetCurrent({1:D})", current, pw));

            // Negative or zero requests, and requests above 3 A, go to the pulse-width branch.
            if (SupportsDACurrentMode && (current <= DA_AD_SWITCHOVER_THRESHOLD) && (current > 0))
            {
                SetCurrentDirect((float)(current + offsetCurrent));
            }
            else
            {
                BaseDevice.SetCurrent((uint)pw);
                BasePulseWidthSetting = pw;
            }
        }

        /// <summary>
        /// Maps amps to a pulse width by linear interpolation in Program.g_CurrentLookup, which is
        /// scanned from the first entry and must be in ascending order of Amps.
        /// </summary>
        protected override short CalculatePulseWidthForCurrent(double Amps)
        {
            // Anything below the first table entry gives width 0.
            if (Amps < Program.g_CurrentLookup[0].Amps)
            {
                return 0;
            }
            else if (Amps >= Program.g_CurrentLookup[Program.g_CurrentLookup.Length - 1].Amps)
            {
                // At or above the last entry the width comes from a fixed straight line and the
                // table is not used; the result is cut to a short.
                return (short)((66.67 * Amps) + 61.163);
            }

            // Takes the first neighbouring pair that brackets the value. For entries (1.0 A, 100)
            // and (2.0 A, 200), 1.5 A gives 100 + (short)(0.5 × 100) = 150. Casts cut off the
            // fraction rather than round.
            for (int i = 0; i < Program.g_CurrentLookup.Length - 1; i++)
            {
                if ((Amps >= Program.g_CurrentLookup[i].Amps) &&
                    (Amps <= Program.g_CurrentLookup[i + 1].Amps))
                {
                    double lowCurrent = Program.g_CurrentLookup[i].Amps;
                    double highCurrent = Program.g_CurrentLookup[i + 1].Amps;
                    short lowPw = Program.g_CurrentLookup[i].PwValue;
                    short highPw = Program.g_CurrentLookup[i + 1].PwValue;
                    short rangePw = (short)(highPw - lowPw);
                    double rangeCurrent = highCurrent - lowCurrent;

                    short retPw = (short)(lowPw + ((short)(((Amps - lowCurrent) / rangeCurrent) * rangePw)));
                    return retPw;
                }
            }

            // Reached only when no neighbouring pair brackets the value.
            return 0;
        }

        /// <summary>
        /// Converts amps to DA steps with the calibration read in Update and sends them as the
        /// width; does nothing when DA mode is off.
        /// </summary>
        private void SetCurrentDirect(float Amps)
        {
            if (BaseDACalCurrentMode == 0)
            {
                return;
            }

            // Adding 0.5 before the cast rounds a positive result to the nearest step, e.g. 2 A at
            // 50 steps/A and intercept 10 gives 110.5, which becomes 110.
            short cmdPw = (short)(Amps * m_CalDaStepsPerAmp + m_CalDaXIntercept + 0.5);
            BaseDevice.SetCurrent((uint)cmdPw);
            BasePulseWidthSetting = cmdPw;
        }

        /// <summary>
        /// Decodes one status packet. The packet must be a CygnalPacket, or the cast throws. It
        /// also writes a log row and adds one sample each to the current, voltage and temperature
        /// averages.
        /// </summary>
        protected override void Update(CBAPacket rptData)
        {
            Device_Cygnal.CBARptBlock rptBlock = ((CygnalPacket)rptData).RptBlock;
            BaseMajorVersion = rptBlock.major_version;
            BaseMinorVersion = rptBlock.minor_version;
            BaseModuleVersion = rptBlock.module_version;
            BaseSerial = rptBlock.sn;
            BaseCalibSerial = rptBlock.calib_sn;
            BaseDate = rptBlock.idate;
            BaseTime = rptBlock.itime;

            // DA current mode is chosen when the low six bits of idate exceed 4 or the serial is
            // at least 1421; otherwise AD. The check at the steps-per-amp line below can still
            // turn it off.
            if ((rptBlock.idate & 0x3F) > 4)                // use DA.
            {
                BaseDACalCurrentMode = 1;
            }

            else if (rptBlock.sn >= 1421)                   // use DA.
            {
                BaseDACalCurrentMode = 1;
            }

            else                                            // use AD.
            {
                BaseDACalCurrentMode = 0;
            }

            // Each analog value is a 16-bit word from the dat array, read in the platform's byte
            // order and reduced to 12 bits; offsets 0 to 12 hold current, mid, temperature,
            // auxiliary, low and high channels.
            BaseVCurrent = To12Bit(BitConverter.ToUInt16(rptBlock.dat, 0));
            BaseVBatMed = To12Bit(BitConverter.ToUInt16(rptBlock.dat, 2));
            BaseVBatLo = To12Bit(BitConverter.ToUInt16(rptBlock.dat, 10));
            BaseVBatHi = To12Bit(BitConverter.ToUInt16(rptBlock.dat, 12));
            BaseCalIGain = rptBlock.i_gain / 100f;
            // The raw offset is cast to short first so values above 32767 become negative
            // intercepts before division by 100.
            BaseCalIIntercept = (short)rptBlock.i_offset / 100f;
            BaseCalLoIGain = rptBlock.lo_i_gain / 100f;
            BaseCalLoIIntercept = (short)rptBlock.lo_i_offset / 100f;
            // The same raw lo_i_gain field is read here as signed and divided by -100. So only a
            // negative raw value gives a positive slope, and a negative slope forces AD mode.
            m_CalDaStepsPerAmp = (short)rptBlock.lo_i_gain / -100f;
            if (m_CalDaStepsPerAmp < 0)
            {
                BaseDACalCurrentMode = 0;
            }
            m_CalDaXIntercept = (short)rptBlock.lo_i_offset / 100f;
            BaseCalTempVOffset = rptBlock.temp_offset * 0.001f;
            // Each voltage gain is a fixed full-scale value divided by its calibration count;
            // CalcVoltage compares the low gain against 0.007.
            BaseCalVLoGain = 2.5f / rptBlock.v5_gain;
            BaseCalVMedGain = 8f / rptBlock.v10_gain;
            BaseCalVHiGain = 40f / rptBlock.v50_gain;
            BaseVTempInt = To12Bit(BitConverter.ToUInt16(rptBlock.dat, 4));
            BaseVTempExt = To12Bit(BitConverter.ToUInt16(rptBlock.dat, 6));
            BaseVAux = To12Bit(BitConverter.ToUInt16(rptBlock.dat, 8));
            BasePort2 = rptBlock.switches;
            BaseGateDrive = BitConverter.ToUInt16(rptBlock.gate_drive, 0);

            // Uses the same 0.007 limit as CalcVoltage to leave the 5 V range.
            if ((BaseCalVLoGain > 0.007) && (m_VRange == VRange.VRange_5V))
            {
                m_VRange = VRange.VRange_10V;
            }

            // Are we logging?
            if (BaseLogWriter != null)
            {
                // Built in the same order as the CSV header written by OpenLog.
                WriteLog(new object[] 
                        {
                            DateTime.Now,
                            BaseMajorVersion, BaseMinorVersion, BaseModuleVersion,
                            BaseSerial, BaseCalibSerial, BaseDate, BaseTime, BaseVCurrent,
                            BaseVBatLo, BaseVBatMed, BaseVBatHi, BaseCalIGain, BaseCalIIntercept,
                            BaseCalLoIGain, BaseCalLoIIntercept, m_CalDaStepsPerAmp, m_CalDaXIntercept,
                            BaseCalTempVOffset, BaseCalVLoGain, BaseCalVMedGain, BaseCalVHiGain,
                            BaseVTempInt, BaseVTempExt, BaseVAux, BasePort2, BaseGateDrive
                        });
            }

            // At this point we've updated our internal memeber data, this is where we need to use the data to
            // update public values.
            double currentCurrent = CalcCurrent();

            // See if we need to adjust for CBA device current offset.
            CBAName cbaName = Program.DeviceNames.getCBAFromSerial(SerialNumber);

            // The offset added when commanding current is subtracted here only when the DA path is
            // in use and a name entry exists, and the result is not allowed below zero.
            if ((BaseDACalCurrentMode > 0) && (BaseTargetCurrent <= DA_AD_SWITCHOVER_THRESHOLD) && (cbaName != null))
            {
                float offsetCurrent = cbaName.CurrentOffset / 1000f;
                currentCurrent -= offsetCurrent;
                currentCurrent = Math.Max(currentCurrent, 0);
            }

            BaseAvgCurrent.Add(currentCurrent);

            // Current is now known (or -1 for no battery connection).
            // The only time we know the voltage for sure is when the amplifier mode it set
            // to NORMAL or 1X.
            float currentVoltage = (float)(CalcVoltage());
            double currentResistanceOffset = 0;
            if (!Program.g_DisableInternalResistanceOffset)
            {
                // Adds 0.0036 V per amp, e.g. 10 A adds 0.036 V, unless the global flag turns this
                // off.
                currentResistanceOffset = currentCurrent * 0.0036;
            }

            // if an amplifier is on, we have to add in the offset it uses to compensate.

            // There are several voltage numbers that need to be added, some are CBA specific, and some
            // are amplifier specific.
            // Normal mode has no amp offset, because the amp is off, the other modes use the offset for the specific
            // amp.
            // The CBA unit uses a normal offset (plus the special switch over delta).
            // For modes 200A and up, the user entered torque load current will be used.
            double ampVoltageOffset = 0;
            // The amplifier offset needs both a device name entry and a test; otherwise it stays
            // zero.
            if (cbaName != null)
            {
                if (BaseTestInfo != null)
                {
                    ampVoltageOffset = BaseTestInfo.AddAmplifier(currentCurrent, false) * cbaName.VoltageCalibration;
                }
            }

            // The final battery voltage is the measured value plus the resistance, amplifier and
            // global settings offsets.
            BaseVBattery = currentVoltage + currentResistanceOffset + ampVoltageOffset + Program.g_AppSettings.VoltageOffset;

            // We can no longer move this into the "if the battery is connected" because we're
            // seeing negative readings chop down the high Ri batteries. This must be a wierd
            // behavior of the ADC in the low impedence state, and now we must average out
            // the negative values with the high positives.
            BaseAvgVoltage.Add(BaseVBattery);

            BaseAvgInternalTemp.Add(CalcTempInt());
            BaseAvgExternalTemp.Add(CalcTempExt());
        }

        /// <summary>
        /// Picks a voltage channel by raw reading and blends neighbouring channels near the top of
        /// each one. The low channel is used only when its gain is at most 0.007; otherwise the
        /// code goes straight to the mid and high channels.
        /// </summary>
        protected override double CalcVoltage()
        {
            double weight = 0;

            if (BaseCalVLoGain <= 0.007)
            {
                // Readings up to 889.2 use the low channel alone; from there to 988 the weight
                // rises from 0 to 1. For example, 939 gives about (939 − 889.2) / 98.8 ≈ 0.5, half
                // low channel and half mid channel.
                if (BaseVBatLo <= 889.2)
                {
                    return BaseVBatLo * BaseCalVLoGain;
                }
                if (BaseVBatLo < 988)
                {
                    weight = (BaseVBatLo - 889.2) / (988 - 889.2);
                    return (BaseVBatLo * BaseCalVLoGain * (1.0 - weight)) + (BaseVBatMed * BaseCalVMedGain * weight);
                }
                // note that there is no else here !!!
            }

            // Reached when the low channel is not used or reads 988 or more; the mid and high
            // channels are blended the same way.
            if (BaseVBatMed <= 889.2)
            {
                return BaseVBatMed * BaseCalVMedGain;
            }
            if (BaseVBatMed < 988)
            {
                weight = (BaseVBatMed - 889.2) / (988 - 889.2);
                return (BaseVBatMed * BaseCalVMedGain * (1.0 - weight)) + (BaseVBatHi * BaseCalVHiGain * weight);
            }
            else if (BaseVBatHi >= 1024)
            {
                // Returns −1 when the high channel reads 1024 or more.
                return (-1);
            }
            else
            {
                return BaseVBatHi * BaseCalVHiGain;
            }
        }

        /// <summary>
        /// Drops the low four bits and keeps 12, e.g. 0xABC5 becomes 0xABC.
        /// </summary>
        private UInt16 To12Bit(UInt16 val)
        {
            return (UInt16)((val >> 4) & 0xFFF);
        }

        /// <summary>
        /// In DA mode, returns 0 when both the low voltage channel and the current reading are near
        /// zero. It uses the DA value unless that exceeds 3 A, in which case the AD value is
        /// returned. Without DA mode it always uses AD.
        /// </summary>
        protected override double CalcCurrent()
        {
            if (BaseDACalCurrentMode > 0)    // use DA info, else use AD.
            {
                // if battery is disconnected, we need to return 0.

                if (BaseVBatLo < 2 && BaseVCurrent < 20)
                {
                    return 0;
                }

                double rtnValue = IBatteryDA();
                if (rtnValue > DA_AD_SWITCHOVER_THRESHOLD)
                {
                    return IBatteryAD();
                }
                else
                {
                    return rtnValue;
                }
            }
            else
            {
                return IBatteryAD();
            }
        }

        /// <summary>
        /// Applies both the normal and the low-range calibration lines to the raw current reading
        /// and keeps the larger result, never below 0. For example, reading 500, intercept −20 and
        /// gain 40 give 12 A.
        /// </summary>
        private double IBatteryAD()
        {
            double vDa = BaseVCurrent;
            double ia = (vDa + BaseCalIIntercept) / BaseCalIGain;
            double ib = (vDa + BaseCalLoIIntercept) / BaseCalLoIGain;
            double rtnValue = Math.Max(ib, ia);
            Program.g_Logger.DebugWriteLine(ErrorLevel.DEBUG, "IBatteryAD: " + rtnValue.ToString("0.000"));

            return Math.Max(rtnValue, 0);
        }

        /// <summary>
        /// Inverse of SetCurrentDirect: (gate drive − intercept) / steps per amp, clamped at 0. For
        /// example, gate drive 110 at 50 steps/A and intercept 10 gives 2 A.
        /// </summary>
        private double IBatteryDA()
        {
            double rtnValue = (BaseGateDrive - m_CalDaXIntercept) / m_CalDaStepsPerAmp;
            return Math.Max(rtnValue, 0);
        }

        protected override double CalcTempInt()
        {
            // Scales the raw reading by 2.5/1023, subtracts the calibration offset and divides by
            // 0.00286. For example, 409 gives about 0.9995; with an offset of 0.5 the result is
            // about 174.7.
            double tempV = (BaseVTempInt * 2.5f) / 1023.0;
            return ((tempV - BaseCalTempVOffset) / 0.00286);
        }

        protected override double CalcTempExt()
        {
            // Returns the raw external reading without scaling.
            return (double)BaseVTempExt;
        }

        /// <summary>
        /// Tests the fan bit in the switch byte saved by the last Update, so its value is only as
        /// recent as the last ReadState passed to Update.
        /// </summary>
        public override bool Fan
        {
            get
            {
                return (BasePort2 & Device_Cygnal.M_FAN) > 0;
            }
        }
        public override bool Led0
        {
            get
            {
                return (BasePort2 & Device_Cygnal.M_LED0) > 0;
            }
        }
        public override bool Led1
        {
            get
            {
                return (BasePort2 & Device_Cygnal.M_LED1) > 0;
            }
        }
    }
}

/*
 * Drives a USB load module through one battery test: it turns test settings into current
 * setpoints, sends them to a DeviceMPUSB, and turns the status and many-sample packets it reads
 * back into rolling averages, elapsed time and recorded samples. Public calls such as TestStart
 * and TestStop only raise flags, and each OnPoll call acts on pending flags in the order stop,
 * start, pause, recovery before it reads the device. In every 500 ms bucket OnPoll also recomputes
 * the setpoint through UpdateCurrentFeedback, publishes a sample to the parent panel and checks
 * temperature limits. For multiple-discharge tests on units with a fast DAC, the nested
 * FastDACThread supplies ten-value setpoint blocks that OnPoll forwards on every second bulk
 * packet. Currents travel to and from the device as uint microamps and inside the engine as double
 * amps, and amplifier gain divides battery-side targets down to module current.
 */
using System;
using System.Windows;
using System.Threading;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using PowerAmpType = IXMENEX.PowerAmpType;

namespace IXMENEX
{
    /// <summary>
    /// Engine for the DeviceMPUSB device type only: Connect rejects any other device type, and most
    /// members cast BaseDevice or Device to DeviceMPUSB.
    /// </summary>
    class EngineMPUSB : CBAEngine
    {
        /// <summary>
        /// Scale between the device's micro-units and the engine's amps and volts; for example,
        /// 2,500,000 µA read from a packet becomes 2.5 A.
        /// </summary>
        private const uint Million = 1000000;
        /// <summary>
        /// Set only while a multiple-discharge test runs on a unit with a fast DAC; OnPoll treats a
        /// non-null value as the signal to forward setpoint blocks, and TestStop clears it.
        /// </summary>
        FastDACThread fastDACThread = null;
        /// <summary>
        /// Produces successive blocks of current setpoints for a multiple-discharge test. It starts
        /// no thread of its own: OnPoll calls OnMDTimer, and each call sends one block and prepares
        /// the next.
        /// </summary>
        private class FastDACThread
        {
            private EngineMPUSB engine;
            /// <summary>
            /// Test time in seconds of the next block to fetch; it advances by half a second per
            /// block.
            /// </summary>
            private double time;
            /// <summary>
            /// Spacing in test time between consecutive blocks, in milliseconds; 500 gives 0.5 s
            /// per getsetpoints call.
            /// </summary>
            private const int packetRateMs = 500;
            /// <summary>
            /// Block fetched on the previous call, kept so that a change across the boundary
            /// between two blocks can be detected.
            /// </summary>
            private double[] oldSetpoints;
            /// <summary>
            /// Block already fetched and waiting to be sent by the next OnMDTimer call.
            /// </summary>
            private double[] buffer;


            /// <summary>
            /// Keeps the owning engine, whose test info, average voltage and holdoff method the
            /// setpoint code uses.
            /// </summary>
            public FastDACThread(EngineMPUSB engine)
            {
                this.engine = engine;
                time = 0.0;
            }



            //update
            internal void OnMDTimer()
            {
                // Sends the block prepared on the previous call first, then fetches the following
                // one, so each block is computed one step before it goes out.
                engine.AdjustCurrentFeedback_ManySetpoints(this.buffer);
                this.buffer = getsetpoints();
            }



            /// <summary>
            /// Asks the multiple-discharge settings for the block at the current test time and
            /// present average voltage. Each value is compared with the one before it, starting
            /// from the last value of the previous block, and any difference restarts the
            /// voltage-cutoff holdoff so that IsVoltageBelowCutoff ignores the cutoff for a while
            /// after the step. Example: a previous block ending at 2.0 followed by 2.0, 2.0, 3.0
            /// flags a change at the third entry.
            /// </summary>
            internal double[] getsetpoints()
            {
                int i;
                double[] setpoints;
                bool setpointChangeDetected = false;

                setpoints = ((TestInfo.MultipleDischargeTestTypeData)engine.BaseTestInfo.TypeData).getSetpoints(
                    time,
                    engine.AvgVoltage
                    );

                // The first block has nothing before it, so it is never compared.
                if (oldSetpoints != null && oldSetpoints.Length != 0)
                {
                    double prevSetpoint = oldSetpoints[oldSetpoints.Length - 1];
                    for (i = 0; i < setpoints.Length; i++)
                    {
                        if (prevSetpoint != setpoints[i])
                        {
                            setpointChangeDetected = true;
                        }
                        prevSetpoint = setpoints[i];
                    }
                }

                if (setpointChangeDetected)
                {
                    engine.setVoltageCutoffCheckHoldoff();
                }
                oldSetpoints = setpoints;

                // Step forward 0.5 s for the next call; the block just fetched belongs to the time
                // before this step.
                time += packetRateMs / 1000.0;
                return setpoints;
            }

            internal void Stop()
            {
            }

            /// <summary>
            /// Restarts test time at zero, prefetches the block for time 0, then runs OnMDTimer
            /// once so that this block is sent at once and the block for 0.5 s is prepared.
            /// </summary>
            internal void Start()
            {
                time = 0.0;
                buffer = getsetpoints();
                OnMDTimer();
            }

        }


        /// <summary>
        /// Reference point for the 500 ms buckets that pace the periodic work in OnPoll; Start
        /// moves it one second back.
        /// </summary>
        private DateTime _timStart = DateTime.Now;

        /// <summary>
        /// _currentInterval is the current bucket number; when it differs from _lastInterval,
        /// OnPoll runs its periodic block once and records the new number.
        /// </summary>
        int _currentInterval = 0;
        int _lastInterval = 0;

        /// <summary>
        /// Load from the latest status packet, in microamps; the many-sample handler filters its
        /// detected readings against it.
        /// </summary>
        protected uint BaseLoad;

        /// <summary>
        /// Flags word from the latest status packet, written to the log with the other state
        /// values.
        /// </summary>
        protected ushort BaseFlags;

        // Values since last fetched.
        protected byte BaseFanState = 0;
        protected byte BaseLED1State = 0;
        protected byte BaseLED2State = 0;
        protected byte BaseIOTRIS = 0;
        protected byte BaseIOPORT = 0;

        /// <summary>
        /// Countdown that makes OnPoll forward a setpoint block on every second successful bulk
        /// packet: from 1 it drops to 0, and the next packet triggers OnMDTimer and sets it back to
        /// 1.
        /// </summary>
        int ManySetpointsPacketCounter = 1;

        /// <summary>
        /// Length in milliseconds of one OnPoll bucket, so the periodic block runs at most once per
        /// 500 ms.
        /// </summary>
        const int CHECK_ERROR_CONTEXT_LATENCY_MS = 500;
        /// <summary>
        /// Stopwatch and error record, both set fresh by Start.
        /// </summary>
        Stopwatch _checkErrorContextSW;
        FWErrorContext _FWErrorContext;
        /// <summary>
        /// Holds a module number, a code and a text payload exactly as given to the constructor.
        /// </summary>
        struct FWErrorContext
        {
            public uint module;
            public uint code;
            public string payload;

            public FWErrorContext(uint module, uint code, string payload)
            {
                this.module = module;
                this.code = code;
                this.payload = payload;
            }
        }

        /// <summary>
        /// Sample captured when a power-profile test starts and at each later current step: elapsed
        /// time, voltage, measured current scaled by amplifier gain, and temperature.
        /// </summary>
        public TestInfo.CBASample LastPowerProfileSample;
        /// <summary>
        /// Elapsed seconds at the last power-profile step; a new step happens once HoldTime seconds
        /// have passed since then.
        /// </summary>
        private double LastPowerProfileTime;

        /// <summary>
        /// _enginePause is the request set by Pause; _enginePaused is the acknowledgement OnPoll
        /// sets once it has seen the request and skipped device reads.
        /// </summary>
        private bool _enginePaused;
        private bool _enginePause;

        /// <summary>
        /// Sets up the averaging windows, with both temperature averages using the voltage window
        /// size. It puts the engine in the Stopped state with elapsed seconds at -1, the marker
        /// that makes OnPoll report zero on its first record.
        /// </summary>
        public EngineMPUSB(FrmCBAPanel parent,
            int voltageQueueSize, int currentQueueSize, int pollingInterval, int sampleInterval)
            : base(parent, voltageQueueSize, currentQueueSize, pollingInterval, sampleInterval)
        {
            BaseParent = parent;
            BaseAvgVoltage = new RollingAverage(voltageQueueSize);
            BaseAvgCurrent = new RollingAverage(currentQueueSize);
            BaseAvgInternalTemp = new RollingAverage(voltageQueueSize);
            BaseAvgExternalTemp = new RollingAverage(voltageQueueSize);
            BaseTestStartTime = DateTime.Now;
            BaseIntervalStartTime = BaseTestStartTime;
            BaseTestEndTime = BaseTestStartTime;
            BaseTestElapsedSeconds = -1.0;
            PollingInterval = pollingInterval;
            BaseSampleInterval = sampleInterval;
            BaseTestState = TestState.Stopped;
            BaseDevice = new DeviceMPUSB();
            BaseDACalCurrentMode = 1;
        }


        private void _StopCurrent()
        {
            BaseDevice.StopCurrent();
        }

        /// <summary>
        /// Sends a raw microamp value without the per-unit offset, and BaseTargetCurrent records
        /// the same value in amps.
        /// </summary>
        private void _SetCurrent(uint loadMicroAmps)
        {
            double loadAmps = loadMicroAmps / (double)Million;
            BaseDevice.SetCurrent(loadMicroAmps);
            BasePulseWidthSetting = 0;
            BaseTargetCurrent = loadAmps;
        }

        /// <summary>
        /// Adds the unit's CurrentOffset, held in milliamps, before converting to microamps, unless
        /// ignoreOffset is set. Example: 2.5 A with an offset of 15 gives 2.515 A, sent as
        /// 2,515,000 µA, while BaseTargetCurrent keeps 2.5. The cast to uint drops any fraction of
        /// a microamp.
        /// </summary>
        private void _SetCurrent(double loadAmps, bool ignoreOffset = false)
        {
            double offset = 0.0;
            if (Program.DeviceNames.getCBAFromSerial(SerialNumber) != null && !ignoreOffset)
            {
                offset = Program.DeviceNames.getCBAFromSerial(SerialNumber).CurrentOffset / 1000.0;
            }

            uint iLoadMicroAmps = (uint)((loadAmps + offset) * Million);
            BaseDevice.SetCurrent(iLoadMicroAmps);
            BasePulseWidthSetting = 0;
            BaseTargetCurrent = loadAmps;
        }

        /// <summary>
        /// Sends a whole block of setpoints in one call. It reads exactly the first ten entries, so
        /// the array must hold at least ten, and each entry gets the same CurrentOffset as in
        /// _SetCurrent. The tenth entry becomes BaseTargetCurrent.
        /// </summary>
        private void _SetCurrent_ManySetpoints(double[] setpoints)
        {
            double offset = 0.0;
            if (Program.DeviceNames.getCBAFromSerial(SerialNumber) != null)
            {
                offset = Program.DeviceNames.getCBAFromSerial(SerialNumber).CurrentOffset / 1000.0;
            }
            uint[] microAmpSetpoints = new uint[10];
            for (int i = 0; i < 10; i++)
            {
                microAmpSetpoints[i] = (uint)((setpoints[i] + offset) * Million);
            }
            BaseDevice.SetManySetpoints(microAmpSetpoints);

            BasePulseWidthSetting = 0;
            BaseTargetCurrent = setpoints[9];
        }

        /// <summary>
        /// Connects the device and applies its first state packet if one is returned. It then reads
        /// the firmware version bytes and the serial number and leaves the load at zero current.
        /// UInt32.Parse throws if the device serial is not a plain decimal number.
        /// </summary>
        public override void Connect(ConnectInfo deviceConnectInfo)
        {
            if (deviceConnectInfo.DeviceType != typeof(DeviceMPUSB))
            {
                throw new ArgumentException("Device specified is not MPUSB_CBAIV.");
            }
            BaseDevice.Connect(deviceConnectInfo.Index, deviceConnectInfo.Serial);
            CBAPacket rptData = BaseDevice.ReadState();
            if (rptData != null)
            {
                Update(rptData);
            }

            // Major version comes from FwVer index 1, minor from index 2 and module from index 0.
            BaseMajorVersion = ((DeviceMPUSB)Device).FwVer[1];
            BaseMinorVersion = ((DeviceMPUSB)Device).FwVer[2];
            BaseModuleVersion = ((DeviceMPUSB)Device).FwVer[0];
            BaseSerial = UInt32.Parse(BaseDevice.DeviceSerial);

            _StopCurrent();
            BaseConnectTime = DateTime.Now;
        }

        public override string VersionString()
        {
            return VersionString(false);
        }
        /// <summary>
        /// Adds nothing to the base class string; the parameterless overload passes false.
        /// </summary>
        public override string VersionString(bool hideHardwareInfo)
        {
            string version = base.VersionString(hideHardwareInfo);
            return version;
        }

        /// <summary>
        /// Stops the engine first. Then, only if the device is still connected, it zeroes the
        /// current, sends the three firmware control commands in this order and waits 10 ms before
        /// closing the connection.
        /// </summary>
        public override void Disconnect()
        {
            Stop();

            if (BaseDevice != null && BaseDevice.Connected)
            {
                _StopCurrent();
                ((DeviceMPUSB)Device).SwitchFirmwareControl(8);
                ((DeviceMPUSB)Device).SwitchFirmwareControl(32);

                ((DeviceMPUSB)Device).SwitchFirmwareControl(4);
                Thread.Sleep(10);
                BaseDevice.Disconnect();
            }
        }

        /// <summary>
        /// Only records the settings and raises TestStartFlag; the next OnPoll performs the start
        /// through _TestStart.
        /// </summary>
        public override void TestStart(TestInfo newTestInfo)
        {
            TestStartFlag = true;
            BaseTestInfo = newTestInfo;
        }

        /// <summary>
        /// Handles both a fresh start from Stopped and a resume from Paused, and throws if a test
        /// is already Started or in Recovery. A fresh start works out the first current for the
        /// test type, resets timers and averages and sends the setpoint. A resume keeps the earlier
        /// targets and resends BaseTargetCurrent.
        /// </summary>
        protected override void _TestStart(TestInfo testInfo)
        {
            if (BaseTestState == TestState.Paused)
            {
                // The pause length in whole seconds is added to PausedTime so that elapsed time
                // leaves it out, and a duty-cycle period start moves forward by the same amount so
                // its on/off phase continues where it stopped. Example: a 12.8 s pause adds 12.
                var pauseDeltaTime = (int)(DateTime.Now - PausedTimeStamp).TotalSeconds;
                PausedTime += pauseDeltaTime;
                if (BaseTestInfo.TypeData is TestInfo.DutyCycleTestTypeData dataTypeDuty)
                {
                    dataTypeDuty.PeriodStartTime = dataTypeDuty.PeriodStartTime
                        .AddSeconds(pauseDeltaTime);
                }
                // Restarts the bulk-packet timeout clock so that the pause itself does not count
                // toward the 3 s limit in OnPoll.
                LastManySamplesPacket = DateTime.Now;
            }

            // The device sample rate is in seconds, so a 250 ms sample interval gives 0.25.
            BaseDevice.SampleRate = BaseSampleInterval / 1000.0;
            if (BaseTestState == TestState.Started || BaseTestState == TestState.Recovery)
            {
                throw new ApplicationException("Test is already started.");
            }
            if (BaseDevice == null)
            {
                return;
            }
            if (BaseTestState == TestState.Stopped)
            {
                BaseTestStartTime = DateTime.Now;
                ManySetpointsSamples.Clear();
                // Many-sample timestamps restart at the base class timeOffset.
                manySampleTime = 0.0 + timeOffset;

                // set the sample based on the test's sample rate settings
                BaseTestInfo.SampleRate = BaseDevice.SampleRate;
                LastBaseTargetCurrent = 0.0;

                // Fast-DAC mode is requested only for multiple-discharge tests.
                if (BaseDevice is DeviceMPUSB)
                {
                    ((DeviceMPUSB)Device).TestNeedsFastDac =
                        BaseTestInfo.TypeData.Type == TestType.MultipleDischarge;
                }

                // A charge-monitor test draws no discharge current. It closes the charger relays
                // when charging is allowed and a charger is present, and skips the discharge setup
                // below.
                if (BaseTestInfo.TypeData.Type == TestType.ChargeMonitor)
                {
                    var testTypeData = (TestInfo.ChargeMonitorTestTypeData)BaseTestInfo.TypeData;
                    if (testTypeData.AllowCharge &&
                        ParentPanel.Charger != null)
                    {
                        ParentPanel.Charger.SetChargerRelays(true);
                    }
                }
                else
                {
                    // discharge and power hold battery-side targets in amps and watts; they are
                    // scaled by amplifier gain after the switch.
                    double discharge = 0;
                    double power = 0;
                    switch (BaseTestInfo.TypeData.Type)
                    {
                        case TestType.Discharge:
                            discharge = ((TestInfo.DischargeTestTypeData)BaseTestInfo.TypeData).Current;
                            break;

                        case TestType.DutyCycle:
                            TestInfo.DutyCycleTestTypeData dutyTest =
                                (TestInfo.DutyCycleTestTypeData)BaseTestInfo.TypeData;
                            switch (dutyTest.LoadType)
                            {
                                case ParamType.Current:
                                    discharge = dutyTest.Load;
                                    break;

                                // Constant-resistance load uses I = V / R; for example, 12 V
                                // across 4 Ω gives 3 A.
                                case ParamType.Resistance:
                                    discharge = AvgVoltage / dutyTest.Load;
                                    break;

                                // Constant-power load uses I = P / V; for example, 24 W at 12 V
                                // gives 2 A.
                                case ParamType.Power:
                                    discharge = dutyTest.Load / AvgVoltage;
                                    break;
                            }
                            // Restarts the duty cycle's own period tracking.
                            dutyTest.ResetDutyCycle();
                            break;

                        // Power is kept in BaseTargetPower for AdjustPowerFeedback, and the first
                        // current is P / V at the present voltage.
                        case TestType.ConstantPower:
                            power = ((TestInfo.ConstantPowerTestTypeData)BaseTestInfo.TypeData).Power;
                            discharge = power / AvgVoltage;
                            break;

                        case TestType.ConstantResistance:
                            discharge = AvgVoltage / ((TestInfo.ConstantResistanceTestTypeData)BaseTestInfo.TypeData).Resistance;
                            break;

                        // Current for time zero at the present voltage. It is also stored in
                        // _lastMDTCurrent, so UpdateCurrentFeedback restarts the holdoff only when
                        // the value later changes. The setpoint sequence number restarts too.
                        case TestType.MultipleDischarge:
                            discharge = ((TestInfo.MultipleDischargeTestTypeData)BaseTestInfo.TypeData).CurrentForTime(0, AvgVoltage);
                            _lastMDTCurrent = discharge;
                            BaseDevice.resetSetPointSeqNum();


                            //Start a new FastDAC update thread
                            if (((DeviceMPUSB)Device).UnitHasFastDac)
                            {
                                // With a fast DAC the setpoint blocks come from FastDACThread,
                                // whose Start sends the first block right away.
                                fastDACThread = new FastDACThread(this);
                                fastDACThread.Start();
                            }
                            break;

                        // The phase decides both the current and the charger relays: the discharge
                        // phase opens them and draws the set current, and the charge phase closes
                        // them and draws nothing.
                        case TestType.ChargeDischarge:
                            TestInfo.ChargeDischargeTestTypeData cdTestTypeData = (TestInfo.ChargeDischargeTestTypeData)BaseTestInfo.TypeData;
                            if (cdTestTypeData.CurrentPhase == TestInfo.ChargeDischargeTestTypeData.Phase.Discharge)
                            {
                                discharge = cdTestTypeData.Current;
                                ParentPanel.Charger.SetChargerRelays(false);
                            }
                            else
                            {
                                discharge = 0;
                                ParentPanel.Charger.SetChargerRelays(true);
                            }
                            break;

                        // A power-profile test starts at InitialCurrent when that is non-zero,
                        // otherwise at one increment scaled up by amplifier gain, and never below
                        // MinCurrent. Its first saved sample has zero time and zero current.
                        case TestType.PowerProfile:
                            LastPowerProfileSample = new TestInfo.CBASample(
                                0.0,
                                AvgVoltage,
                                0.0,
                                    Program.g_directTEMP ? AvgExternalTempRaw : AvgExternalTempF
                                    );

                            if (((TestInfo.PowerProfileTestTypeData)BaseTestInfo.TypeData).InitialCurrent != 0.0)
                            {
                                LastBaseTargetCurrent =
                                    ((TestInfo.PowerProfileTestTypeData)BaseTestInfo.TypeData).InitialCurrent;
                            }
                            else
                            {
                                LastBaseTargetCurrent =
                                    ((TestInfo.PowerProfileTestTypeData)BaseTestInfo.TypeData).CurrentIncrement
                                    * TestInfo.GetAmplifierGain(BaseTestInfo.PowerAmpType);
                            }

                            if (LastBaseTargetCurrent < MinCurrent)
                            {
                                LastBaseTargetCurrent = MinCurrent;
                            }

                            LastPowerProfileTime = 0;
                            power = 0;
                            discharge = LastBaseTargetCurrent;
                            break;

                        case TestType.QuickTest:
                            discharge =
                                ((TestInfo.QuickTestTypeData)BaseTestInfo.TypeData).Current;
                            break;
                        case TestType.TimedDischarge:
                            discharge =
                                ((TestInfo.TimedDischargeTestTypeData)BaseTestInfo.TypeData).current;
                            break;

                        // Dynamic loads use the same current, resistance and power formulas as the
                        // duty-cycle case, with the load taken from getCurrentLoad.
                        case TestType.Dynamic:
                            if (BaseTestInfo.TypeData is TestInfo.DynamicTestTypeData dataTypeDynamic)
                            {
                                switch (dataTypeDynamic.LoadType)
                                {
                                    case ParamType.Current:
                                        discharge = dataTypeDynamic.getCurrentLoad();
                                        break;

                                    case ParamType.Resistance:
                                        discharge = AvgVoltage / dataTypeDynamic.getCurrentLoad();
                                        break;

                                    case ParamType.Power:
                                        discharge = dataTypeDynamic.getCurrentLoad() / AvgVoltage;
                                        break;
                                }
                            }
                            break;

                        // An internal-resistance test asks for its phase current at time zero.
                        case TestType.InternalResistance:
                            TestInfo.InternalResistanceTestTypeData dataTypeInternalResistance = BaseTestInfo.TypeData as TestInfo.InternalResistanceTestTypeData;
                            discharge = dataTypeInternalResistance.phaseCurrent(
                                0.0,
                                AvgVoltage,
                                BaseTestInfo);

                            break;
                    }

                    // Battery-side values are divided by amplifier gain to get the module's own
                    // target. Magnitudes within Epsilon count as zero and are left as they are.
                    if (Math.Abs(discharge - 0.0) > Epsilon)
                    {
                        discharge /= TestInfo.GetAmplifierGain(BaseTestInfo.PowerAmpType);
                    }

                    if (Math.Abs(power - 0.0) > Epsilon)
                    {
                        power /= TestInfo.GetAmplifierGain(BaseTestInfo.PowerAmpType);
                    }

                    // Each new test gets a fresh PID with gains 40, 4 and 0.
                    BasePid = new Pid(40, 4, 0);
                    BaseTargetCurrent = discharge;
                    BaseTargetPower = power; 
                    // SetDischargeCurrent below runs _SetCurrent, which sets BasePulseWidthSetting
                    // back to 0 before it is copied into BaseInitialPulseWidth.
                    BasePulseWidthSetting = 34;
                    LastBaseTargetCurrent = discharge;



                    // Clears the current average so that readings from before the test do not mix
                    // into it.
                    BaseAvgCurrent.Reset();
                }

                // Starts a voltage-cutoff holdoff for the first moments of the test, on the terms
                // setVoltageCutoffCheckHoldoff allows.
                setVoltageCutoffCheckHoldoff();

                // When logging is on, a CSV named from the current time as yyyyMMddHHmmss_log.csv
                // opens in the folder of the settings file.
                if (Program.g_AppSettings.LogCBAData)
                {
                    var logDir = Path.GetDirectoryName(Program.g_AppSettings.Filename);
                    if (logDir != null)
                    {
                        var filename = Path.Combine(logDir,
                            DateTime.Now.ToString("yyyyMMddHHmmss") + "_log.csv");
                        OpenLog(filename);
                    }
                }

                LastManySamplesPacket = DateTime.Now;

                SetDischargeCurrent(BaseTargetCurrent);
                BaseInitialPulseWidth = BasePulseWidthSetting;

                BasePIDDelayStart = DateTime.Now;
                // Timers restart after the setup above, so elapsed time counts from when the
                // current is set. PausedTime and the -1 elapsed marker are reset for the new run.
                BaseTestStartTime = DateTime.Now.AddSeconds(0.0);
                PausedTime = 0;
                PausedTimeStamp = new DateTime();
                BaseTestEndTime = BaseTestStartTime;
                BaseTestElapsedSeconds = -1.0;
                BaseTestState = TestState.Started;
                // Restarts the device sequence at 0 before the first feedback pass.
                BaseDevice.ResetSequence(0);

                LastBaseTargetCurrent = BaseTargetCurrent;
                // Runs one feedback pass right away instead of waiting for the next 500 ms bucket
                // in OnPoll.
                UpdateCurrentFeedback();
            }
            else
            {
                // Resume path. TestHasBeenUnpaused makes OnPoll skip bulk samples and, on its next
                // periodic tick, clear all four averages instead of recording, so readings taken
                // while paused are dropped.
                TestHasBeenUnpaused = true;

                BaseDevice.ResetSequence(0);

                // The PID's accumulated state is cleared before the current is resent.
                if (BasePid != null)
                {
                    BasePid.Reset();
                }
                SetDischargeCurrent(BaseTargetCurrent);
                BaseInitialPulseWidth = BasePulseWidthSetting;

                BaseIntervalStartTime = DateTime.Now;
                LastManySamplesPacket = DateTime.Now;

                BaseTestState = TestState.Started;
                // A charge-discharge test paused in its charge phase gets its charger relays
                // closed again, because _TestPause opened them.
                if (BaseTestInfo.TypeData.Type == TestType.ChargeDischarge)
                {
                    TestInfo.ChargeDischargeTestTypeData cdTest = BaseTestInfo.TypeData as TestInfo.ChargeDischargeTestTypeData;
                    if (cdTest != null && cdTest.CurrentPhase == TestInfo.ChargeDischargeTestTypeData.Phase.Charge)
                    {
                        if (ParentPanel.Charger != null)
                        {
                            ParentPanel.Charger.SetChargerRelays(true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Marks the test Paused, remembering the previous state, then sets zero current and opens
        /// any charger relays. The timestamp is taken before the state check, so a rejected pause
        /// still moves PausedTimeStamp. The three bulk reads that follow discard their results, and
        /// no samples from them reach Update here.
        /// </summary>
        protected override void _TestPause()
        {
            PausedTimeStamp = DateTime.Now;

            if (BaseTestState != TestState.Started
                && BaseTestState != TestState.Recovery
                )
            {
                throw new ApplicationException("Test not started.");
            }
            if (BaseDevice == null)
            {
                return;
            }

            BaseTestStatePrevious = BaseTestState;
            BaseTestState = TestState.Paused;
            BaseDevice.SetCurrent(0);
            if (ParentPanel.Charger != null)
            {
                ParentPanel.Charger.SetChargerRelays(false);
            }

            var mpUsbDevice = (DeviceMPUSB)BaseDevice;
            mpUsbDevice.BulkDataUpdate(0, this);
            mpUsbDevice.BulkDataUpdate(0, this);
            mpUsbDevice.BulkDataUpdate(0, this);
        }

        /// <summary>
        /// Synchronized, so it cannot run at the same time as other synchronized members of this
        /// instance such as Pause. Dropping fastDACThread stops OnPoll from sending setpoint blocks
        /// at once; the rest of the stop happens in OnPoll through TestStopFlag.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public override void TestStop()
        {
            if (fastDACThread != null)
            {
                fastDACThread.Stop();
                fastDACThread = null;
            }
                TestStopFlag = true;
        }

        /// <summary>
        /// Threshold below which a target counts as zero before gain scaling.
        /// </summary>
        protected double Epsilon
        {
            get { return 0.0001; }
        }

        #region delegate implementation

        /// <summary>
        /// Creates or overwrites the file, allows other readers, and writes a header row. The
        /// success flag stays true only if something in the try body throws before its last line;
        /// the finally block then closes and disposes whatever was opened, and the exception still
        /// propagates. On the normal path the writer stays open in BaseLogWriter for WriteLog.
        /// </summary>
        protected override void OpenLog(string filename)
        {
            System.IO.FileStream fs = null;
            bool success = true;
            try
            {
                fs = new System.IO.FileStream(filename,
                    System.IO.FileMode.Create,
                    System.IO.FileAccess.Write,
                    System.IO.FileShare.Read);
                BaseLogWriter = new System.IO.StreamWriter(fs);
                BaseLogWriter.WriteLine("Time,MajorV,MinorV,ModuleV,SN,CalibSN,"
                    + "Date,Time,VCurrent,BatDis5,BatDis10,BatDis50,CalIGain,CalIInt,CalLoIGain,CalLoInt,"
                    + "DASteps,DAXInt,TempVOff,CalV5Step,CalV10Step,CalV50Step,VTempInt,VTempExt,VAux,"
                    + "Switch,GateDrive");
                success = false;
            }
            finally
            {
                if (success)
                {
                    if (BaseLogWriter != null)
                    {
                        BaseLogWriter.Close();
                        BaseLogWriter.Dispose();
                        BaseLogWriter = null;
                    }
                    if (fs != null) fs.Dispose();
                }
            }
        }

        #endregion

        /// <summary>
        /// Clears any pause request and sets _timStart one second back, so the first OnPoll is
        /// already in bucket 2 and runs its periodic block at once. It starts the error-context
        /// stopwatch before the base class start.
        /// </summary>
        public override void Start()
        {
            _enginePause = false;
            _timStart = DateTime.Now.AddSeconds(-1.0);
            _checkErrorContextSW = Stopwatch.StartNew();
            _FWErrorContext = new FWErrorContext((byte)0, (byte)0, "");
            base.Start();
        }

        /// <summary>
        /// Sets the device's two timeouts to 50 before the base class start work runs.
        /// </summary>
        protected override void OnStart()
        {
            DeviceMPUSB dev = (DeviceMPUSB)BaseDevice;
            if (dev != null)
            {
                dev.SetTimeouts(50, 50);
            }

            base.OnStart();
        }

        public override DateTime FirmwareDate
        {
            get
            {
                return ((DeviceMPUSB)BaseDevice).Date;
            }
        }

        /// <summary>
        /// Always goes through the _SetCurrent overload that adds the unit offset.
        /// </summary>
        public override void SetDischargeCurrent(double current)
        {
            _SetCurrent(current);
        }

        /// <summary>
        /// Sends the target straight to the device with the unit offset added; this path has no
        /// feedback loop.
        /// </summary>
        protected override void AdjustCurrentFeedback(double targetCurrent, bool doInitialDelay = true)
        {
            _SetCurrent(targetCurrent);
        }

        protected void AdjustCurrentFeedback_ManySetpoints(double[] currentSetpoints)
        {
            _SetCurrent_ManySetpoints(currentSetpoints);
        }

        /// <summary>
        /// Converts resistance to current at the present average voltage, then scales by amplifier
        /// gain. Example with a gain of 2: 12 V over 3 Ω is 4 A, sent as 2 A.
        /// </summary>
        protected override void AdjustResistanceFeedback(double targetResistance)
        {
            double current = AvgVoltage / targetResistance;
            current /= TestInfo.GetAmplifierGain(BaseTestInfo.PowerAmpType);
            _SetCurrent(current);
        }



        /// <summary>
        /// Uses I = P / V with no gain step here, because _TestStart already divided
        /// BaseTargetPower by the gain.
        /// </summary>
        protected override void AdjustPowerFeedback(double targetPower)
        {
            double current;
            current = targetPower / AvgVoltage;
            _SetCurrent(current);
        }

        /// <summary>
        /// Requests a pause of device polling and, when set is true, waits in 1 ms steps until
        /// OnPoll acknowledges by setting _enginePaused. Only OnPoll sets that flag, so calling
        /// this with true from the thread that runs OnPoll would never return. Clearing the request
        /// returns at once.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public override void Pause(bool set)
        {
            _enginePause = set;
            if (_enginePause)
            {
                while (!_enginePaused)
                {
                    Thread.Sleep(1);
                }
            }
        }

        /// <summary>
        /// Time the last bulk packet arrived; OnPoll stops the test if a gap of more than 3 s
        /// appears while it is Started.
        /// </summary>
        private DateTime LastManySamplesPacket;
        /// <summary>
        /// Timestamp in seconds for the next many-sample entry; it steps 0.05 per sample pair.
        /// </summary>
        private double manySampleTime;

        /// <summary>
        /// Running holdoff, null when there is none; IsVoltageBelowCutoff ignores the cutoff until
        /// the stopwatch passes _cutoffVHoldoffDurationMs.
        /// </summary>
        Stopwatch _cutoffVHoldoffSW;
        long _cutoffVHoldoffDurationMs;

        #region rescheduled from thread
        /// <summary>
        /// Pending requests run first, in the fixed order stop, start, pause, recovery, so a stop
        /// and a start raised together end with the new test started. A disconnected device
        /// triggers Disconnect and ends the pass, and a pause request makes the pass return after
        /// acknowledging it. Otherwise the pass reads the device, handles fast-ADC bulk packets and
        /// the newest status packet, and runs feedback, sample publishing and temperature checks
        /// once per 500 ms bucket.
        /// </summary>
        protected override void OnPoll()
        {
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
            

            var mpUsbDevice = (DeviceMPUSB)BaseDevice;
            if (!mpUsbDevice.Connected)
            {
                Disconnect();
                return;
            }
            
            if (_enginePause)
            {
                _enginePaused = true;
                return;
            }
            _enginePaused = false;


            mpUsbDevice.DataUpdate(1);

            if (Program.g_fastADC)
            {
                // Only a bulk read that returns true counts as a packet for the timeout and for
                // the setpoint countdown.
                if (mpUsbDevice.BulkDataUpdate(0, this))
                {
                    var timeDifference = DateTime.Now - LastManySamplesPacket;
                    if (timeDifference.TotalMilliseconds >
                        3000 && TestState == TestState.Started)
                    {
                        // The stop is posted through BeginInvoke instead of running inside this
                        // pass.
                        ParentPanel.BeginInvoke(ParentPanel._stopTestInvoker, StopReasons.TimedOut);
                    }

                    LastManySamplesPacket = DateTime.Now;

                    if (TestState == TestState.Started
                        && fastDACThread != null
                        && ManySetpointsPacketCounter <= 0)
                    {
                        fastDACThread.OnMDTimer();
                        ManySetpointsPacketCounter = 1;
                    }
                    else
                    {
                        ManySetpointsPacketCounter--;
                    }


                    // Bulk samples are skipped while paused and until the first periodic tick
                    // after a resume.
                    if (TestState != TestState.Paused && !TestHasBeenUnpaused)
                    {
                        Update(mpUsbDevice.LatestSamples);
                    }



                }
            }
            

            if (BaseParent != null)
            {
                BaseParent.SetPollingStalled(
                    mpUsbDevice.GetPollingStalled()
                    );
            }

            CBAIVPacket data = mpUsbDevice.NewPacket;
            if (data != null)
            {
                try
                {
                    // The cast throws for packets other than CBAIVPacketSendStatus; the exception
                    // is reported and Update still runs with the packet. Flag bit 32 set during a
                    // running test stops it for internal temperature.
                    CBAIVPacketSendStatus status = (CBAIVPacketSendStatus)data;

                    if ((status.Flags & 32) != 0 && TestState == TestState.Started)
                    {
                        BaseParent._StopTest(StopReasons.InternalTemp);
                    }
                }
                catch (Exception ex)
                {
                    Program.ErrorHandler(ex);
                }
                Update(data);
            }

            TestInfo.ChargeDischargeTestTypeData chargeDischargeTest = null;
            if (BaseTestInfo != null && BaseTestInfo.TypeData.Type == TestType.ChargeDischarge)
            {
                chargeDischargeTest = BaseTestInfo.TypeData as TestInfo.ChargeDischargeTestTypeData;
            }

            // Whole milliseconds since _timStart divided by 500 give the bucket number; for
            // example, 1,730 ms is bucket 3. Past one billion buckets the count restarts from a
            // new _timStart.
            _currentInterval = (int)(DateTime.Now - _timStart).TotalMilliseconds / CHECK_ERROR_CONTEXT_LATENCY_MS;
            if (_lastInterval != _currentInterval)
            {
                if (_currentInterval > 1000000000)
                {
                    _timStart = DateTime.Now;
                    _lastInterval = _currentInterval - 1000000000;
                }
                else
                {
                    _lastInterval = _currentInterval;
                }
                // In a charge phase or an allowed charge-monitor test, the charger's load alone
                // replaces the current average. Because | binds tighter than &&, the test reads
                // BaseTestInfo != null && (isPhaseChange | allowCharge).
                bool isPhaseChange = chargeDischargeTest != null && chargeDischargeTest.CurrentPhase == TestInfo.ChargeDischargeTestTypeData.Phase.Charge;
                TestInfo.ChargeMonitorTestTypeData chargeTest = BaseTestInfo != null && BaseTestInfo.TypeData.Type == TestType.ChargeMonitor ? BaseTestInfo.TypeData as TestInfo.ChargeMonitorTestTypeData : null;
                bool allowCharge = chargeTest != null && chargeTest.AllowCharge;
                if (BaseTestInfo != null && isPhaseChange | allowCharge)
                {
                    BaseAvgCurrent.Clear();
                    if (ParentPanel != null && ParentPanel.Charger != null)
                    {
                        BaseAvgCurrent.Add(ParentPanel.Charger.Load);
                    }
                }
                if (BaseTestState == TestState.Started)
                {
                    UpdateCurrentFeedback();
                }
                // Records only when no resume is pending; the else branch handles the first tick
                // after a resume.
                if (!TestHasBeenUnpaused)
                {
                    if (DateTime.Now >= BaseTestStartTime || BaseTestElapsedSeconds < 0.0)
                    {
                        // the test might have burst past DateTime.Now
                        TimeSpan deltaTimeSpan = DateTime.Now - BaseTestStartTime;
                        // Elapsed seconds are the whole seconds since start, minus paused seconds,
                        // minus one, and are forced to zero on the first record after a start.
                        // Example: 10.7 s since start with 3 s paused gives 10 - 3 - 1 = 6.
                        long newTestElapsedSeconds = (long)deltaTimeSpan.TotalSeconds - PausedTime - 1;
                        if (BaseTestElapsedSeconds < 0.0)
                        {
                            newTestElapsedSeconds = 0;
                        }
                        if (BaseTestElapsedSeconds != newTestElapsedSeconds)
                        {
                            BaseTestElapsedSeconds = newTestElapsedSeconds;
                        }
                        BaseLastRecordTime = DateTime.Now;
                        if (BaseParent != null)
                        {
                            var currentSample = new TestInfo.CBASample(
                                    TestElapsedSeconds + timeOffset,
                                    Math.Round(this.AvgVoltage, 3),
                                    Math.Round(AvgCurrent, 3),
                                    Program.g_directTEMP ? Math.Round(AvgExternalTempRaw, 3) : Math.Round(AvgExternalTempF, 3)
                                );
                            // The collected many-sample list goes out with SecondaryData and is
                            // replaced with a new list, so later Update calls add only to the new
                            // list.
                            var allSamples = ManySetpointsSamples;
                            var secondaryData = new SecondaryData(
                                AvgInternalTempF,
                                AvgInternalTempC,
                                AvgExternalTempC,
                                AvgExternalTempRaw,
                                BaseTestState == TestState.Started,
                                allSamples);
                            ManySetpointsSamples = new List<TestInfo.CBASample>();

                            BaseParent.updateStateInvoke(this,
                                    currentSample,
                                    secondaryData
                                );
                        }
                    }
                }
                else
                {

                    // Drops averages that hold readings from before or during the pause, then
                    // clears the resume marker so recording resumes on the next tick.
                    BaseAvgVoltage.Clear();
                    BaseAvgCurrent.Clear();
                    BaseAvgExternalTemp.Clear();
                    BaseAvgInternalTemp.Clear();
                    TestHasBeenUnpaused = false;
                }
                if (BaseTestState != TestState.Stopped)
                {
                    // The internal temperature limit is 110 °C for units that IsCBA5 reports and
                    // 65 °C for the rest. The stop goes through the panel when there is one,
                    // otherwise straight to TestStop.
                    if ((IsCBA5 && AvgInternalTempC >= 110.0) || (!IsCBA5 && AvgInternalTempC >= 65.0))
                    {
                        if (BaseParent != null)
                        {
                            BaseParent._StopTest(StopReasons.InternalTemp);
                        }
                        else
                        {
                            TestStop();
                        }

                        Program.g_Logger.WriteLine(ErrorLevel.WARNING,
                            "Stopped test due to internal temperature reaching " +
                            AvgInternalTempC + "C");
                    }

                    // The external probe limit applies only when it is enabled in settings and a
                    // probe is detected.
                    if (Program.g_AppSettings.TempLimit
                        && IsTempProbeConnected()
                        && AvgExternalTempC >= Program.g_AppSettings.TempLimitC)
                    {
                        if (BaseParent != null)
                        {
                            BaseParent._StopTest(StopReasons.BatteryTemp);
                        }
                        else
                        {
                            TestStop();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Last multiple-discharge current computed on the per-tick path; a change restarts the
        /// voltage-cutoff holdoff.
        /// </summary>
        private double _lastMDTCurrent = 0.0;



        /// <summary>
        /// Computes this tick's module current for the test type and sends it. Battery-side targets
        /// are divided by amplifier gain, except in branches that reuse BaseTargetCurrent, which
        /// _TestStart already scaled. MissionProfile and unlisted types send nothing.
        /// </summary>
        protected override void UpdateCurrentFeedback()
        {
            double targetCurrent;

            switch (BaseTestInfo.TypeData.Type)
            {
                case TestType.Discharge:
                case TestType.ChargeDischarge:
                case TestType.TimedDischarge:
                case TestType.InternalResistance:
                    // In post-monitoring the load is held at zero.
                    if (BaseTestInfo.TypeData.isInPostMonitoring)
                    {
                        AdjustCurrentFeedback(0.0);
                    }
                    else if (BaseTestInfo.TypeData is TestInfo.InternalResistanceTestTypeData)
                    {
                        var InternalResistanceTypeData = BaseTestInfo.TypeData as TestInfo.InternalResistanceTestTypeData;
                        // The internal-resistance phase time is seconds since start minus the
                        // test's PauseTime.
                        targetCurrent = InternalResistanceTypeData.phaseCurrent(
                                                Math.Abs((DateTime.Now - BaseTestStartTime).TotalSeconds) - BaseTestInfo.PauseTime,
                                                AvgVoltage,
                                                BaseTestInfo
                                                );
                        targetCurrent /= TestInfo.GetAmplifierGain(BaseTestInfo.PowerAmpType);

                        AdjustCurrentFeedback(targetCurrent);
                    }
                    else
                    {
                        // With no positive target, only a status ping is sent, and only when fast
                        // ADC is on or sampling is faster than once per second.
                        if (BaseTargetCurrent > 0.0)
                        {
                            AdjustCurrentFeedback(BaseTargetCurrent);
                        }
                        else if (Program.g_fastADC || SampleInterval < MILLISECONDS_PER_SECOND)
                        {
                            ((DeviceMPUSB)BaseDevice).PingDeviceStatus(true);
                        }
                    }
                    break;
                case TestType.ChargeMonitor:
                    if (Program.g_fastADC || SampleInterval < MILLISECONDS_PER_SECOND)
                    {
                        ((DeviceMPUSB)BaseDevice).PingDeviceStatus(true);
                    }
                    break;
                case TestType.DutyCycle:
                    TestInfo.DutyCycleTestTypeData dutyTest = (TestInfo.DutyCycleTestTypeData)BaseTestInfo.TypeData;

                    // Position within the on/off cycle; with 10 s on and 5 s off, 23 s gives 8
                    // (on) and 27 s gives 12 (off).
                    double dutyElapsed = BaseTestElapsedSeconds % (dutyTest.PeriodOn + dutyTest.PeriodOff);
                    if (dutyElapsed < dutyTest.PeriodOn)
                    {
                        switch (dutyTest.LoadType)
                        {
                            case ParamType.Current:
                                LastBaseTargetCurrent = dutyTest.Load;
                                break;

                            case ParamType.Resistance:
                                LastBaseTargetCurrent = AvgVoltage / dutyTest.Load;
                                break;

                            case ParamType.Power:
                                LastBaseTargetCurrent = dutyTest.Load / AvgVoltage;
                                break;
                        }
                        LastBaseTargetCurrent /= TestInfo.GetAmplifierGain(BaseTestInfo.PowerAmpType);

                        AdjustCurrentFeedback(LastBaseTargetCurrent);
                    }
                    else if (dutyElapsed >= dutyTest.PeriodOn)
                    {
                        LastBaseTargetCurrent = 0;
                        AdjustCurrentFeedback(LastBaseTargetCurrent);
                    }
                    break;

                case TestType.ConstantPower:
                    AdjustPowerFeedback(BaseTargetPower);
                    break;

                case TestType.ConstantResistance:
                    AdjustResistanceFeedback(((TestInfo.ConstantResistanceTestTypeData)BaseTestInfo.TypeData).Resistance);
                    break;

                case TestType.MultipleDischarge:
                        var mdTestInfoTypeData = (TestInfo.MultipleDischargeTestTypeData)BaseTestInfo.TypeData;
                        // Without fast DAC in the settings or in the unit, the current is computed
                        // here each tick from test time minus PauseTime; otherwise FastDACThread
                        // blocks carry the setpoints.
                        if (!Program.g_fastDAC
                            || !((DeviceMPUSB)Device).UnitHasFastDac)
                        {
                            double current = mdTestInfoTypeData.CurrentForTime(
                                (DateTime.Now - BaseTestStartTime).TotalSeconds - BaseTestInfo.PauseTime,
                                AvgVoltage);
                            if (current != _lastMDTCurrent)
                            {
                                _lastMDTCurrent = current;
                                setVoltageCutoffCheckHoldoff();
                            }
                            current /= TestInfo.GetAmplifierGain(BaseTestInfo.PowerAmpType);

                            AdjustCurrentFeedback(current);
                        }
                    break;

                case TestType.PowerProfile:
                    // Once HoldTime seconds have passed since the last step, the present reading
                    // is saved as a sample and the battery-side target grows by CurrentIncrement.
                    // With a HoldTime of 30, steps come at about 30, 60 and 90 s.
                    if (BaseTestElapsedSeconds - LastPowerProfileTime >=
                        ((TestInfo.PowerProfileTestTypeData)BaseTestInfo.TypeData).HoldTime)
                    {
                        LastPowerProfileSample = new TestInfo.CBASample(
                            BaseTestElapsedSeconds,
                            AvgVoltage,
                            BaseAvgCurrent.Mean * TestInfo.GetAmplifierGain(BaseTestInfo.PowerAmpType),
                            Program.g_directTEMP ? AvgExternalTempRaw : AvgExternalTempF);

                        LastBaseTargetCurrent +=
                            ((TestInfo.PowerProfileTestTypeData)BaseTestInfo.TypeData).CurrentIncrement;
                        LastPowerProfileTime = BaseTestElapsedSeconds;
                    }
                    targetCurrent = LastBaseTargetCurrent / TestInfo.GetAmplifierGain(BaseTestInfo.PowerAmpType);
                    AdjustCurrentFeedback(targetCurrent);
                    break;

                case TestType.QuickTest:
                    // The set current drops to zero once TestLength seconds have passed.
                    if (BaseTestElapsedSeconds >=
                        ((TestInfo.QuickTestTypeData)BaseTestInfo.TypeData).TestLength)
                    {
                        targetCurrent = 0;
                    }
                    else
                    {
                        targetCurrent = BaseTargetCurrent;
                    }
                    AdjustCurrentFeedback(targetCurrent);
                    break;

                case TestType.Dynamic:
                    var dynamicTestTypeData = BaseTestInfo.TypeData as TestInfo.DynamicTestTypeData;
                    targetCurrent = 0;
                    if (dynamicTestTypeData != null)
                    {
                        // ManualCurrent uses the entered Current directly; otherwise the load type
                        // picks the formula.
                        if (dynamicTestTypeData.ManualCurrent)
                        {
                            targetCurrent = dynamicTestTypeData.Current;
                        }
                        else
                        {
                            switch (dynamicTestTypeData.LoadType)
                            {
                                case ParamType.Current:
                                    targetCurrent = dynamicTestTypeData.getCurrentLoad();
                                    break;

                                case ParamType.Resistance:
                                    targetCurrent = AvgVoltage / dynamicTestTypeData.getCurrentLoad();
                                    break;

                                case ParamType.Power:
                                    targetCurrent = dynamicTestTypeData.getCurrentLoad() / AvgVoltage;
                                    break;
                                default:
                                    break;
                            }
                        }

                        targetCurrent /= TestInfo.GetAmplifierGain(BaseTestInfo.PowerAmpType);
                    }
                    AdjustCurrentFeedback(targetCurrent);
                    break;
                case TestType.MissionProfile:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Routes a packet to the status handler or the many-sample handler by its runtime type.
        /// The first cast throws for packets that are not CBAIVPacket, and other CBAIVPacket kinds
        /// are ignored.
        /// </summary>
        protected override void Update(CBAPacket rptData)
        {
            CBAIVPacket data = (CBAIVPacket)rptData;
            CBAIVPacketSendStatus pdata = ((object)data) as CBAIVPacketSendStatus;
            CBAIVPacketManySamples mdata = ((object)data) as CBAIVPacketManySamples;
            if (pdata != null)
            {
                Update(pdata);
            }
            else if (mdata != null)
            {
                Update(mdata);
            }
        }

        /// <summary>
        /// Chooses which current to report: the measured feedback, or the requested value minus the
        /// unit's CurrentOffset. Feedback is reported when both the relative and the absolute
        /// difference exceed the threshold constant, when nothing is requested but more than 20,000
        /// µA flows, or when the device reports current limiting. Otherwise readings near the
        /// request show as the request.
        /// </summary>
        private uint DetectedLoadFilter(uint requested, uint feedback)
        {
            double loadRatio;
            double loadDifference;
            if (requested == 0)
            {
                loadRatio = 0.0;
                loadDifference = 0.0;
            }
            else
            {
                // The uint subtraction wraps, and the cast to int turns it back into a signed
                // difference. Example: a request of 1,000,000 and feedback of 1,050,000 give
                // -50,000, a ratio of 0.05 and a difference of 0.05 A.
                loadRatio = (double)Math.Abs((int)(requested - feedback)) / (double)requested;

                loadDifference = (int)(requested - feedback);
                loadDifference = Math.Abs(loadDifference) / (double)Million;//convert to amps 
            }

            uint retVal;
            if (loadRatio > MIN_MULTIPLE_DISHCHARGE_TEST_TIME_CBA4 && loadDifference > MIN_MULTIPLE_DISHCHARGE_TEST_TIME_CBA4
                || (
                (requested == 0) && feedback > 20000)
                || Device.CurrentLimited)
            {
                retVal = feedback;
            }
            else
            {
                retVal = requested;
                uint offset = 0;
                CBAName cbaRecord;
                if ((cbaRecord = Program.DeviceNames.getCBAFromSerial(SerialNumber)) != null)
                {
                    // CurrentOffset in milliamps becomes microamps, undoing the offset _SetCurrent
                    // added. For example, 15 becomes 15,000, so 2,515,000 µA is reported as
                    // 2,500,000. The result never goes below zero.
                    offset = (uint)(cbaRecord.CurrentOffset * 1000);
                }

                if (retVal > offset)
                {
                    retVal -= offset;
                }
                else
                {
                    retVal = 0;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Applies one status packet: it stores load, temperatures, flags and output states, adds
        /// temperature, filtered current and voltage to their averages, and writes a log row if a
        /// log is open.
        /// </summary>
        private void Update(CBAIVPacketSendStatus data)
        {
            BaseLoad = data.Load;

            BaseVTempInt = data.IntTemp; ;
            BaseAvgInternalTemp.Add(data.IntTemp);

            BaseVTempExt = data.ExtTemp;
            BaseAvgExternalTemp.Add(data.ExtTemp);

            BaseVCurrent = DetectedLoadFilter(data.Load,data.Detect);
            BaseAvgCurrent.Add(BaseVCurrent / (double)Million);

            // Voltage is corrected by the last current sample passed through AddAmplifier, times
            // the unit's VoltageCalibration. The averaged voltage also gets the global
            // VoltageOffset, while BaseVBattery does not.
            BaseRCurrent = BaseVCurrent / (double)Million; // amps
            double offset = 0;
            if (Program.DeviceNames.getCBAFromSerial(SerialNumber) != null && BaseTestInfo != null)
            {
                offset =BaseTestInfo.AddAmplifier(BaseAvgCurrent.LastSample,true)
                    *
                    Program.DeviceNames.getCBAFromSerial(SerialNumber).VoltageCalibration;
            }

            BaseVBatMed = data.Voltage;
            BaseVBattery = (data.Voltage / (double)Million) + offset;
            BaseAvgVoltage.Add(data.Voltage / (double)Million + offset
                + Program.g_AppSettings.VoltageOffset
                );
        
            BaseVBatLo = data.Voltage;
            BaseVBatHi = data.Voltage;

            BaseFlags = data.Flags;
            BaseFanState = (byte)data.Fan;
            BaseLED1State = (byte)data.LED1;
            BaseLED2State = (byte)data.LED2;
            BaseIOTRIS = data.IOTRIS;
            BaseIOPORT = data.IOPORT;

            if (BaseLogWriter != null)
            {
                // Eleven values, matching the eleven placeholders in WriteLog.
                WriteLog(new Object[] {
                            BaseFlags, BaseLoad, BaseFanState, BaseLED1State, BaseLED2State, BaseIOTRIS, BaseIOPORT,
                            BaseVTempInt, BaseVTempExt, BaseVCurrent, BaseVBatMed
                    }
                    );
            }


        }

        /// <summary>
        /// Samples arrive in pairs: voltage in microvolts at each even index and detected current
        /// at the odd index after it. Each pair becomes one CBASample 0.05 s after the previous
        /// one, and in a charge phase the charger's load replaces the detected current.
        /// </summary>
        private void Update(CBAIVPacketManySamples data)
        {
            if (data.Samples != null)
            {
                for (int i = 0; i < data.Samples.Length; i += 2)
                {
                    double offset = 0;
                    if (Program.DeviceNames.getCBAFromSerial(SerialNumber) != null && BaseTestInfo != null)
                    {
                        offset = BaseTestInfo.AddAmplifier(BaseAvgCurrent.LastSample, true)
                            *
                            Program.DeviceNames.getCBAFromSerial(SerialNumber).VoltageCalibration;
                    }

                    double load;
                    if (BaseTestInfo != null
                        &&
                        BaseTestInfo.TypeData.Type == TestType.ChargeDischarge
                        &&
                        ((TestInfo.ChargeDischargeTestTypeData)BaseTestInfo.TypeData).CurrentPhase ==
                        TestInfo.ChargeDischargeTestTypeData.Phase.Charge
                        )
                    {
                        load = ParentPanel.Charger.Load;
                    }
                    else
                    {
                        // Detected current is filtered against the load from the last status
                        // packet.
                        load = DetectedLoadFilter(BaseLoad, data.Samples[i + 1]) / (double)Million;
                    }

                    if (data == null)
                    {
                        Program.g_Logger.WriteLine("Error: null multi-sample data");
                        return;
                    }
                    
                    // Without test info the current stays unscaled; with test info, AddAmplifier
                    // converts it to the battery side.
                    if (BaseTestInfo == null)
                    {
                        var newCBASample = new TestInfo.CBASample(
                            Math.Round(manySampleTime, 3),
                            data.Samples[i] / (double)Million + offset
                                + Program.g_AppSettings.VoltageOffset,
                            load,
                           Program.g_directTEMP ? AvgExternalTempRaw : AvgExternalTempF

                        );
                        ManySetpointsSamples.Add(newCBASample);
                        manySampleTime += 0.05;
                    }
                    else
                    {
                        var newCBASample = new TestInfo.CBASample(
                                Math.Round(manySampleTime, 3),
                                data.Samples[i] / (double)Million + offset + Program.g_AppSettings.VoltageOffset,
                                BaseTestInfo.AddAmplifier(load),
                                Program.g_directTEMP ? AvgExternalTempRaw : AvgExternalTempF
                                );
                        ManySetpointsSamples.Add(newCBASample);

                                manySampleTime += 0.05;
                    }

                }
            }
        }


        #endregion // rescheduled from thread

        /// <summary>
        /// Writes one row from exactly eleven values and does nothing when no log is open.
        /// </summary>
        protected override void WriteLog(Object[] logData)
        {
            if (BaseLogWriter == null)
                return;
            BaseLogWriter.WriteLine(
                    "{0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}, {9}, {10}",
                    logData
                );
        }

        #region more legacy
        public override float MaxWattage0
        {
            get { return ((DeviceMPUSB)Device).MaxWattage; }
        }

        public override float MaxWattage1
        {
            get { return MaxDeviceWattage1Amp; }
        }

        public override float MaxWattage2
        {
            get { return MaxDeviceWattage2Amp; }
        }

        /// <summary>
        /// The device's MaxLoad is in microamps.
        /// </summary>
        public override float MaxCurrent
        {
            get { return ((DeviceMPUSB)Device).MaxLoad / (float)Million; }
        }

        /// <summary>
        /// Zero when the global no-minimum switch is on, otherwise the device's MinLoad in amps.
        /// </summary>
        public override double MinCurrent
        {
            get
            {
                if (Program.g_NoMinCurrent)
                {
                    return 0.0;
                }
                return ((DeviceMPUSB)Device).MinLoad / (double)Million; //0 or minLoad
            }
        }

        public override float MaxVoltage
        {
            get { return ((DeviceMPUSB)Device).MaxVoltage; }
        }

        /// <summary>
        /// Detected current read from the device, converted from microamps to amps.
        /// </summary>
        protected override double CalcCurrent()
        {
            return ((DeviceMPUSB)BaseDevice).Detect / (double)Million;
        }

        protected override double CalcVoltage()
        {
            return ((DeviceMPUSB)BaseDevice).Voltage / (double)Million;
        }

        // fan on/off
        public override bool Fan
        {
            get { return ((DeviceMPUSB)BaseDevice).FanOn; }
        }

        public override bool Led0
        {
            get { return ((DeviceMPUSB)BaseDevice).LED1On; }
        }

        public override bool Led1
        {
            get { return ((DeviceMPUSB)BaseDevice).LED2On; }
        }

        /// <summary>
        /// Extended or branded installs get a fixed list from 600 s down to 1 s. Firmware whose
        /// major plus minor/10 reaches CBA4_VERSION_CUTOFF (major 4 and minor 2 give 4.2) also gets
        /// 500 ms to 50 ms. Otherwise the base list is returned.
        /// </summary>
        public override string[] getValidSampleRates()
        {
            string[] rates = base.getValidSampleRates();
            if (Program.ExtendedAllowed(this) || Branding.Instance.IsAllowSlowSampleRates)
            {
                rates = new string[] { "600s", "120s", "90s", "60s", "30s", "15s", "10s", "5s", "2s", "1s" };
                double a = BaseMajorVersion;
                a += BaseMinorVersion / 10d;
                if (a >= CBA4_VERSION_CUTOFF)
                {
                    rates = new string[] { "600s", "120s", "90s", "60s", "30s", "15s", "10s", "5s", "2s", "1s", "500ms", "250ms", "100ms", "50ms" };
                }
            }
            return rates;
        }
        
        
        /// <summary>
        /// Same rule as getValidSampleRates, without the sub-second rates and without a firmware
        /// check.
        /// </summary>
        public override string[] getNonSubSecondSampleRates()
        {
            string[] rates = base.getValidSampleRates();
            if (Program.ExtendedAllowed(this) || Branding.Instance.IsAllowSlowSampleRates)
            {
                rates = new string[] { "600s", "120s", "90s", "60s", "30s", "15s", "10s", "5s", "2s", "1s" };
            }
            return rates;
        }
        
        /// <summary>
        /// Returns the same constant for every test type and amplifier setting.
        /// </summary>
        public override double getMinTime(TestType test, bool amp = false)
        {
            return MIN_MULTIPLE_DISHCHARGE_TEST_TIME_CBA4;
        }



        /// <summary>
        /// Clears any running holdoff first, so a new request always replaces the old one, even
        /// when the checks below start no new holdoff.
        /// </summary>
        private void setVoltageCutoffCheckHoldoff(double seconds)
        {
            _cutoffVHoldoffSW = null;
            if (seconds <= 0)
            {
                //no holdoff
                return;
            }
            if (BaseTestInfo.PowerAmpType == PowerAmpType.NA ||
                BaseTestInfo.PowerAmpType == PowerAmpType.NoAmp)
            {
                //10A CBA and no amp = no need for holdoff
                return;
            }
            if (Program.DeviceNames.getCBAFromSerial(SerialNumber).VoltageCalibration == 0)
            {
                //calibration isn't setup yet, no holdoff since cutoff is bogus anyway
                return;
            }
            _cutoffVHoldoffSW = Stopwatch.StartNew();
            // Converts seconds to milliseconds, so 3.5 s becomes 3,500.
            _cutoffVHoldoffDurationMs = (long)(seconds * 1000);
        }

        /// <summary>
        /// Holdoff in seconds, used on each test start and on each current change.
        /// </summary>
        private const double CBAIV_CUTOFFV_HOLDOFF_ON_CURRENT_CHANGE = 3.5;

        private void setVoltageCutoffCheckHoldoff()
        {
            setVoltageCutoffCheckHoldoff(CBAIV_CUTOFFV_HOLDOFF_ON_CURRENT_CHANGE);
        }

        /// <summary>
        /// Returns false without test info or during a holdoff. The first call after the holdoff
        /// ends clears it and compares average voltage with TestCutoffVolts, where an equal value
        /// counts as below.
        /// </summary>
        public override bool IsVoltageBelowCutoff()
        {
            if (BaseTestInfo == null)
            {
                return false;
            }

            if (_cutoffVHoldoffSW != null)
            {
                if (_cutoffVHoldoffSW.ElapsedMilliseconds >= _cutoffVHoldoffDurationMs)
                {
                    _cutoffVHoldoffSW = null;
                }
                else
                {
                    return false;
                }
            }

            return AvgVoltage <= BaseTestInfo.TestCutoffVolts;
        }

        public bool IsCBAMini
        {
            //    // determine if module is the mini (0x50-0x5F)
            get
            {
                bool ret =
                    BaseModuleVersion >= 0x50 &&
                    BaseModuleVersion <= 0x5F;

                return ret;
            }
        }

        /// <summary>
        /// True for module versions 0x60 to 0x7F, which selects the 110 °C internal limit in
        /// OnPoll.
        /// </summary>
        public bool IsCBA5
        {
            get
            {
                return 
                    BaseModuleVersion >= 0x60 && BaseModuleVersion <= 0x6F ||
                    BaseModuleVersion >= 0x70 && BaseModuleVersion <= 0x7F;
            }
        }
        #region mp bootload stuff
        /// <summary>
        /// Bootloader and reset calls pass straight to the device and return its result.
        /// </summary>
        public override bool BootloaderBlocksReset()
        {
            return ((DeviceMPUSB)BaseDevice).SendRestartBootloader();
        }

        public override bool BootloaderBlocksSend(byte[] data)
        {
            return ((DeviceMPUSB)BaseDevice).SendBootloaderFragment(data);
        }

        public override bool ResetMCU()
        {
            return ((DeviceMPUSB)BaseDevice).SendResetPic();
        }

        #endregion
        #endregion


        /// <summary>
        /// The average of raw internal readings divided by ten is taken as degrees Fahrenheit; for
        /// example, 1,490 gives 149.0 °F.
        /// </summary>
        public override double AvgInternalTempF
        {
            get
            {
                return (BaseAvgInternalTemp.Mean) / 10.0;
            }
        }

        /// <summary>
        /// Same reading in Celsius: 149.0 °F gives 65 °C, the internal limit for units other than
        /// CBA5.
        /// </summary>
        public override double AvgInternalTempC
        {
            get
            {
                return ((BaseAvgInternalTemp.Mean / 10.0) - 32) * (5.0 / 9.0);
            }
        }

        /// <summary>
        /// The unit's TempCalibration is added in raw units before the divide by ten; for example,
        /// 780 plus 5 gives 78.5 °F.
        /// </summary>
        public override double AvgExternalTempF
        {
            get
            {
                double retVal = BaseAvgExternalTemp.Mean;
                if (Program.DeviceNames.getCBAFromSerial(SerialNumber) != null)
                {
                    retVal += Program.DeviceNames.getCBAFromSerial(SerialNumber).TempCalibration;
                }

                retVal /= 10.0;
                return retVal;
            }
        }

        /// <summary>
        /// Celsius computed from the calibrated Fahrenheit value.
        /// </summary>
        public override double AvgExternalTempC
        {
            get
            {
                return (AvgExternalTempF - 32) * (5.0 / 9.0);
            }
        }

    }
}

/*
 * Drives a multi-unit amplifier bank as a CBAEngine. It connects the device, turns each test
 * type's settings into a target current, and feeds the measured voltage and current back into
 * rolling averages and samples for the parent panel. TestStart only raises a flag; OnPoll, running
 * on the engine's polling loop, handles the stop, start, pause and recovery flags in that order,
 * reads the newest status packet, and every 50 ms interval reapplies current feedback and emits a
 * sample. Status packets pass through Update, which converts milliamps and millivolts to amps and
 * volts, filters the current reading against the target through DetectedLoadFilter, and sizes the
 * wattage and load limits from the number of responding units. Every current change ends in
 * _SetCurrent, which sends whole milliamps to the device and records the target in amps. A holdoff
 * after current changes keeps IsVoltageBelowCutoff from reporting a cutoff while the voltage
 * settles.
 */
namespace IXMENEX
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;

    /// <summary>This class is the programmatic interface to the CBA IV.</summary>
    internal class EngineAMP2PC : CBAEngine
    {
        #region Constants
        /// <summary>
        /// Scale between amps and microamps, and between volts and microvolts for sample packets;
        /// 2.5 A is 2,500,000.
        /// </summary>
        private const uint Million = 1000000;
        #endregion

        #region Member Variables

        /// <summary>
        /// Number of whole 50 ms steps since _timStart, recomputed on every poll. OnPoll does its
        /// periodic work only when this differs from _lastInterval, so several polls inside one 50
        /// ms step run that work once.
        /// </summary>
        private int _currentInterval;
        /// <summary>
        /// Interval number handled last. At the rollover past one billion it is rebased together
        /// with _timStart, so the next comparison still sees a change.
        /// </summary>
        private int _lastInterval;

        /// <summary>
        /// Electronic Load setting in microamps like this: 2500000.
        /// </summary>
        protected uint BaseLoad;

        /// <summary>
        /// Equipment status.
        /// </summary>
        protected byte Status;

        /// <summary>
        /// Internal equipment flags.
        /// </summary>
        protected ushort BaseFlags;

        /// <summary>
        /// Internal equipment fan state.
        /// </summary>
        protected byte BaseFanState;

        /// <summary>
        /// Internal equipment LED1 state.
        /// </summary>
        protected byte BaseLED1State;

        /// <summary>
        /// Internal equipment LED2 state.
        /// </summary>
        protected byte BaseLED2State;

        /// <summary>
        /// Internal equipment I/O Tris state.
        /// </summary>
        protected byte BaseIOTRIS;

        /// <summary>
        /// Internal equipment I/O Port state.
        /// </summary>
        protected byte BaseIOPORT;
        #endregion

        #region State Variables

        private const int CHECK_ERROR_CONTEXT_LATENCY_MS = 500;

        private System.Diagnostics.Stopwatch _checkErrorContextSW;
        /// <summary>
        /// Groups a module number, a code and a payload string. Start resets it to zeros and an
        /// empty payload.
        /// </summary>
        private struct FWErrorContext
        {
            public UInt32 module;
            public UInt32 code;
            public string payload;

            public FWErrorContext(UInt32 module, UInt32 code, string payload)
            {
                this.module = module;
                this.code = code;
                this.payload = payload;
            }
        };
        private FWErrorContext _FWErrorContext;

        /// <summary>
        /// Current last returned by the multiple-discharge schedule. UpdateCurrentFeedback compares
        /// each new value against it to detect a step and restart the cutoff holdoff.
        /// </summary>
        private double _lastMDTCurrent;
        /// <summary>
        /// Snapshot of voltage, gain-scaled current and temperature taken when a power-profile step
        /// ends. _TestStart seeds it with zero time and zero current.
        /// </summary>
        public TestInfo.CBASample LastPowerProfileSample;
        /// <summary>
        /// Elapsed-seconds mark of the last power-profile step. A new step is taken once
        /// BaseTestElapsedSeconds is at least HoldTime past it.
        /// </summary>
        private double LastPowerProfileTime;

        /// <summary>
        /// Maps a status byte from a status packet to a message. OnPoll looks it up when a running
        /// test sees a status other than 2 or 3. An unlisted status makes the lookup throw, and the
        /// surrounding catch hands that to Program.ErrorHandler after the test has already been
        /// stopped.
        /// </summary>
        public Dictionary<int, string> errorMessages;
        #endregion
        /// <summary>
        /// Count of responding units from the latest status packet. Update uses it to set the
        /// device's wattage and load limits.
        /// </summary>
        public int Units
        {
            get;
            protected set;
        }

        #region Properties
        /// <summary>
        /// The average internal temperature in degrees Farenheit.
        /// </summary>
        public override double AvgInternalTempF
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// The average internal temperature in degrees Celsius.
        /// </summary>
        public override double AvgInternalTempC
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public override double AvgExternalTempF
        {
            get
            {
                return 999;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public override double AvgExternalTempC
        {
            get
            {
                return 999;
            }
        }
        #endregion

        /// <summary>
        /// This constructor is the same as the sibling that doesn't take a voltage queue size as a parameter.
        /// </summary>
        /// <param name="parent">The parent panel.</param>
        /// <param name="voltageQueueSize">The depth of the voltage queue. (Equal to intervals in a rolling average).</param>
        /// <param name="currentQueueSize">The depth of the current queue.</param>
        /// <param name="pollingInterval">The frequency in milliseconds that the engine runs on.</param>
        /// <param name="sampleInterval">How often to save samples of the environment.</param>
        public EngineAMP2PC(FrmCBAPanel parent, int voltageQueueSize, int currentQueueSize, int pollingInterval, int sampleInterval)
            : base(parent, voltageQueueSize, currentQueueSize, pollingInterval, sampleInterval)
        {
            // Each rolling average gets its own queue. The two temperature averages reuse the
            // voltage queue depth.
            this.BaseParent = parent;
            this.BaseAvgVoltage = new RollingAverage(voltageQueueSize);
            this.BaseAvgCurrent = new RollingAverage(currentQueueSize);
            this.BaseAvgInternalTemp = new RollingAverage(voltageQueueSize);
            this.BaseAvgExternalTemp = new RollingAverage(voltageQueueSize);
            // Test start, interval start and test end all begin at the same instant, so a fresh
            // engine reports a zero-length test.
            this.BaseTestStartTime = DateTime.Now;
            this.BaseIntervalStartTime = this.BaseTestStartTime;
            this.BaseTestEndTime = this.BaseTestStartTime;
            // -1 marks that no elapsed time has been computed yet; OnPoll then forces the first
            // elapsed value to 0.
            this.BaseTestElapsedSeconds = -1;
            this.PollingInterval = pollingInterval;
            this.BaseSampleInterval = sampleInterval;
            this.BaseTestState = TestState.Stopped;
            // The engine always creates its own DeviceAMP2PC, and the casts to DeviceAMP2PC
            // throughout depend on that.
            this.BaseDevice = new DeviceAMP2PC();
            this.BaseDACalCurrentMode = 1;
            // Keys are status byte values. Each key can be added only once, because Dictionary.Add
            // throws on a duplicate.
            errorMessages = new Dictionary<int, string>();
            errorMessages.Add(0x00, "At least one unit is in test mode");
            errorMessages.Add(0x01, "At least one unit does not detect a battery");
            errorMessages.Add(0x05, "At least one unit has over heated");
            errorMessages.Add(0x0A, "At least one unit failed self test");
            errorMessages.Add(0x0B, "At least one unit is not hot enough");
            errorMessages.Add(0x0C, "At least one unit detected too high of a voltage");
            errorMessages.Add(0x0D, "At least one unit has too low of a power supply");
            errorMessages.Add(0x0E, "At least one unit has a DAC0 that does not go on");
            errorMessages.Add(0x0F, "At least one unit has a DAC1 that does not go on");
            errorMessages.Add(0x10, "At least one unit has a DAC0 that does not go off");
            errorMessages.Add(0x11, "At least one unit has a DAC1 that does not go off");
            errorMessages.Add(0x12, "At least one unit drawing too much current (at DAC)");
            errorMessages.Add(0x13, "At least one unit drawing too many Watts");
            errorMessages.Add(0x14, "At least one unit drawing too much current (at shunt)");
            errorMessages.Add(0x15, "Amp shut down because AIU was not confirming current draw");
            errorMessages.Add(0x5A, "Number of responding units changed during test ");
            errorMessages.Add(0x5B, "Test stopped because voltage dropped below limit");
            errorMessages.Add(0x5C, "Timeout, 0xD3 was not seen for 5 seconds during a test");
            errorMessages.Add(0xFF, "No units responding");
        }
        #region NON-INTERFACE METHODS

        /// <summary>
        /// Stops the flow of current through the automotive amplifiers.
        /// </summary>
        private void _StopCurrent()
        {
            BaseDevice.StopCurrent();
        }

        /// <summary>
        /// A private method that sets the amplifiers to output the desired current.
        /// </summary>
        /// <param name="loadMicroAmps">The total amount of current that the amplifiers should discharge.</param>
        private void _SetCurrent(uint loadMicroAmps)
        {
            // Integer division drops the sub-milliamp part before the double conversion. For
            // example, 2,500,499 µA becomes 2500 mA, and BaseTargetCurrent then records 2.5 A.
            var milliAmps = (double)((ulong)loadMicroAmps / 1000); // Device only uses milliamps.  Two conversions is unnecessary.
            BaseDevice.SetCurrent((uint)milliAmps);
            BasePulseWidthSetting = 0;
            BaseTargetCurrent = milliAmps / 1000.0;
        }

        /// <summary>
        /// A private method that sets the amplifiers to output the desired current.
        /// </summary>
        /// <param name="loadAmps">The total amount of current that the amplifiers should discharge.</param>
        /// <param name="ignoreOffset"></param>
        private void _SetCurrent(double loadAmps, bool ignoreOffset = false)
        {
            // The cast to uint truncates: 1.2345 A sends 1234 mA, while BaseTargetCurrent keeps
            // the unrounded 1.2345 that DetectedLoadFilter later compares against.
            var milliAmps = loadAmps * 1000.0;
            BaseDevice.SetCurrent((uint)milliAmps);
            BasePulseWidthSetting = 0;
            BaseTargetCurrent = loadAmps;
        }
        #endregion

        #region INTERFACE METHODS
        public override void Connect(ConnectInfo deviceConnectInfo)
        {
            // Any ConnectInfo that does not describe this device type is rejected before the
            // hardware is touched.
            if (deviceConnectInfo.DeviceType != typeof(DeviceAMP2PC))
            {
                throw new ArgumentException("Device specified is not AIU.");
            }
            BaseDevice.Connect(deviceConnectInfo.Index, deviceConnectInfo.Serial);

            // One state packet is read right away, so Status, Units and the averages hold real
            // values before the first poll. A null read is skipped.
            var newData = BaseDevice.ReadState();
            if (newData != null)
            {
                Update(newData);
            }

            // Sets device switches 0x08 and 0x10; Disconnect clears the same two.
            BaseDevice.SwitchOn(0x08);
            BaseDevice.SwitchOn(0x10);

            // FwVer holds the module, major and minor version bytes in that order.
            this.BaseMajorVersion = ((DeviceAMP2PC)BaseDevice).FwVer[1];
            this.BaseMinorVersion = ((DeviceAMP2PC)BaseDevice).FwVer[2];
            this.BaseModuleVersion = ((DeviceAMP2PC)BaseDevice).FwVer[0];
            // uint.Parse throws if the device serial is not a plain number, which aborts Connect
            // after the switches are already on.
            this.BaseSerial = uint.Parse(BaseDevice.DeviceSerial);
            // Leaves the amplifiers with no current flowing until a test sets one.
            _StopCurrent();
            this.BaseConnectTime = System.DateTime.Now;
        }

        public override string VersionString()
        {
            return VersionString(false);
        }

        public override string VersionString(bool hideHardwareInfo)
        {
            // Returns the base class text unchanged.
            var versionString = base.VersionString(hideHardwareInfo);
            return versionString;
        }

        public override void Disconnect()
        {
            BaseDevice.SwitchOff(0x08);
            BaseDevice.SwitchOff(0x10);
            Stop();
            // Current is stopped, followed by a 10 ms pause before the link closes, and only while
            // the device still reports itself connected.
            if (BaseDevice != null && BaseDevice.Connected)
            {
                _StopCurrent();
                System.Threading.Thread.Sleep(10);
                BaseDevice.Disconnect();
            }
        }

        public override void TestStart(TestInfo newTestInfo)
        {
            // Only records the request. The test actually starts on the next poll, when OnPoll
            // sees TestStartFlag and calls _TestStart, so no settings have been applied yet when
            // this returns.
            this.TestStartFlag = true;
            this.BaseTestInfo = newTestInfo;
        }

        protected override void _TestStart(TestInfo testInfo)
        {
            // Resuming from pause: whole seconds spent paused are added to PausedTime, which
            // OnPoll subtracts from elapsed time. A duty-cycle period start is pushed forward by
            // the same amount so the on/off phase continues where it stopped. For example, a 42.7
            // s pause adds 42.
            if (BaseTestState == TestState.Paused)
            {
                int pausedSeconds = (int)(DateTime.Now - PausedTimeStamp).TotalSeconds;
                PausedTime += pausedSeconds;
                if (BaseTestInfo.TypeData is TestInfo.DutyCycleTestTypeData)
                {
                    var dc = BaseTestInfo.TypeData as TestInfo.DutyCycleTestTypeData;
                    if (dc == null) { } else { dc.PeriodStartTime = dc.PeriodStartTime.AddSeconds(pausedSeconds); }
                }
            }
            BaseDevice.SampleRate = BaseSampleInterval / 1000.0;
            // A test that is already running or recovering is rejected; a paused or stopped engine
            // passes.
            if (this.BaseTestState == TestState.Started || this.BaseTestState == TestState.Recovery)
            {
                throw new ApplicationException("Test is already started.");
            }

            if (this.BaseDevice != null)
            {
                if (BaseTestState == TestState.Stopped)
                {
                    // Status holds the byte from the latest packet read by Update or Connect. A
                    // zero aborts the start before anything is reset.
                    if (Status == 0)
                    {
                        // Handshake error, do some retry work.
                        throw new AIUCode0Exception();
                    }
                    // Fresh test: buffered samples are cleared and the device sample rate is
                    // carried into the test info.
                    this.RecentSamples.clear();
                    BaseTestInfo.SampleRate = BaseDevice.SampleRate;
                    LastBaseTargetCurrent = 0;
                    // Charge monitoring applies no load. It only closes the charger relays when
                    // charging is allowed and a charger exists.
                    if (BaseTestInfo.TypeData.Type == TestType.ChargeMonitor)
                    {
                        TestInfo.ChargeMonitorTestTypeData cMonTest = (TestInfo.ChargeMonitorTestTypeData)BaseTestInfo.TypeData;
                        if (cMonTest.AllowCharge && this.ParentPanel.Charger != null)
                            this.ParentPanel.Charger.SetChargerRelays(true);
                    }
                    else
                    {
                        // Each test type yields a starting current in amps. Resistance and power
                        // loads divide by the present average voltage: at 12 V, 0.5 Ω gives 24 A
                        // and 120 W gives 10 A. Types not listed leave the current at 0.
                        double current = 0;
                        double power = 0;
                        switch (BaseTestInfo.TypeData.Type)
                        {
                            case TestType.Discharge:
                                current = ((TestInfo.DischargeTestTypeData)BaseTestInfo.TypeData).Current;
                                break;
                            case TestType.DutyCycle:
                                var dutyCycle = (TestInfo.DutyCycleTestTypeData)BaseTestInfo.TypeData;
                                switch (dutyCycle.LoadType)
                                {
                                    case ParamType.Current:
                                        current = dutyCycle.Load;
                                        break;
                                    case ParamType.Resistance:
                                        current = AvgVoltage / dutyCycle.Load;
                                        break;
                                    case ParamType.Power:
                                        current = dutyCycle.Load / AvgVoltage;
                                        break;
                                }

                                dutyCycle.ResetDutyCycle();
                                break;
                            case TestType.ConstantPower:
                                power = ((TestInfo.ConstantPowerTestTypeData)BaseTestInfo.TypeData).Power;
                                current = power / AvgVoltage;
                                break;
                            case TestType.ConstantResistance:
                                current = AvgVoltage / ((TestInfo.ConstantResistanceTestTypeData)BaseTestInfo.TypeData).Resistance;
                                break;
                            case TestType.MultipleDischarge:
                                var multipleDischargeTest = (TestInfo.MultipleDischargeTestTypeData)BaseTestInfo.TypeData;
                                // The schedule is read at time 0 and the result is remembered, so
                                // the first change seen later restarts the cutoff holdoff.
                                current = multipleDischargeTest.CurrentForTime(0, AvgVoltage);
                                _lastMDTCurrent = current;
                                break;
                            case TestType.ChargeDischarge:
                                var chargeDischargeTest = (TestInfo.ChargeDischargeTestTypeData)BaseTestInfo.TypeData;
                                // The discharge phase opens the charger relays and loads the
                                // battery. The charge phase closes them and requests no load.
                                if (chargeDischargeTest.CurrentPhase == TestInfo.ChargeDischargeTestTypeData.Phase.Discharge)
                                {
                                    current = chargeDischargeTest.Current;
                                    this.ParentPanel.Charger.SetChargerRelays(false);
                                }
                                else
                                {
                                    current = 0;    // no current load during the charge phase
                                    this.ParentPanel.Charger.SetChargerRelays(true);
                                }
                                break;
                            case TestType.PowerProfile:
                                // The first profile step starts from InitialCurrent. When that is
                                // 0, it starts from one increment multiplied by the amplifier
                                // gain, and never below MinCurrent.
                                LastPowerProfileSample = new TestInfo.CBASample(0, AvgVoltage, 0, (Program.g_directTEMP ? AvgExternalTempRaw : AvgExternalTempF));
                                if (((TestInfo.PowerProfileTestTypeData)BaseTestInfo.TypeData).InitialCurrent != 0)
                                    LastBaseTargetCurrent = ((TestInfo.PowerProfileTestTypeData)BaseTestInfo.TypeData).InitialCurrent;
                                else
                                    LastBaseTargetCurrent = ((TestInfo.PowerProfileTestTypeData)BaseTestInfo.TypeData).CurrentIncrement * TestInfo.GetAmplifierGain(BaseTestInfo.PowerAmpType);
                                if (LastBaseTargetCurrent < MinCurrent)
                                    LastBaseTargetCurrent = MinCurrent;
                                LastPowerProfileTime = 0;
                                power = 0;
                                current = LastBaseTargetCurrent;
                                break;
                            case TestType.QuickTest:
                                current = ((TestInfo.QuickTestTypeData)BaseTestInfo.TypeData).Current;
                                break;
                            case TestType.TimedDischarge:
                                current = ((TestInfo.TimedDischargeTestTypeData)BaseTestInfo.TypeData).current;
                                break;
                            case TestType.Dynamic:
                                if (BaseTestInfo.TypeData is TestInfo.DynamicTestTypeData htd)
                                {
                                    switch (htd.LoadType)
                                    {
                                        case ParamType.Current:
                                            current = htd.getCurrentLoad();
                                            break;
                                        case ParamType.Resistance:
                                            current = AvgVoltage / htd.getCurrentLoad();
                                            break;
                                        case ParamType.Power:
                                            current = htd.getCurrentLoad() / AvgVoltage;
                                            break;
                                    }
                                }
                                break;
                        }

                        // A fresh start creates a new PID controller. The chosen current and power
                        // become the targets that UpdateCurrentFeedback and AdjustPowerFeedback
                        // work from.
                        BasePid = new Pid(40, 4, 0.0);
                        BaseTargetCurrent = current;
                        BaseTargetPower = power;
                        BasePulseWidthSetting = 34;
                        LastBaseTargetCurrent = current;
                        // Clears the current history, so readings from before the start do not
                        // enter this test's average.
                        BaseAvgCurrent.Reset();
                    }
                    // Starts the 3.5 s window in which IsVoltageBelowCutoff ignores low voltage,
                    // unless the serial is registered as an AMP2PC.
                    setVoltageCutoffCheckHoldoff();

                    // With CBA data logging on, a CSV opens in the folder of the settings file.
                    // Its name is the local time to the second with _log.csv appended.
                    if (Program.g_AppSettings.LogCBAData)
                    {
                        var directory = System.IO.Path.GetDirectoryName(Program.g_AppSettings.Filename);
                        if (directory != null)
                        {
                            var logfile = System.IO.Path.Combine(directory, System.DateTime.Now.ToString("yyyyMMddHHmmss") + "_log.csv");
                            OpenLog(logfile);
                        }
                    }

                    // Sends the target to the hardware, then resets timing. PausedTime and the
                    // start times restart from now, and elapsed seconds returns to -1 so the first
                    // sample reads 0.
                    SetDischargeCurrent(BaseTargetCurrent);
                    BaseInitialPulseWidth = BasePulseWidthSetting;
                    BasePIDDelayStart = DateTime.Now;
                    PausedTime = 0;
                    PausedTimeStamp = DateTime.MinValue;
                    BaseTestStartTime = System.DateTime.Now.AddSeconds(0);
                    BaseIntervalStartTime = System.DateTime.Now;
                    BaseTestEndTime = this.BaseTestStartTime;
                    BaseTestElapsedSeconds = -1;
                    BaseTestState = TestState.Started;
                    this.BaseDevice.ResetSequence(0);
                    LastBaseTargetCurrent = BaseTargetCurrent;
                    // Applies the per-type feedback once immediately instead of waiting for the
                    // next 50 ms interval.
                    UpdateCurrentFeedback();
                }
                else
                {
                    // Reset PID controller
                    if (this.BasePid != null)
                    {
                        // Resume path: the PID restarts from a clean state, the last target
                        // current is reapplied, and a new interval start is taken. The test start
                        // time and PausedTime are kept.
                        BasePid.Reset();
                    }

                    SetDischargeCurrent(BaseTargetCurrent);
                    BaseInitialPulseWidth = BasePulseWidthSetting;
                    BaseIntervalStartTime = DateTime.Now;
                    BaseTestState = TestState.Started;
                }
            }
        }

        /// <summary>
        /// Synchronized locks on this instance, so TestStop and Pause never run at the same time.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public override void TestStop()
        {
            base.TestStop();
        }
        #endregion

        #region PRIVATE METHODS AND PROCEDURES
        /// <summary>
        /// This private read-only property returns a double to represent the difference between two double values
        /// in a range that would be meaningful. I.E. Instead of representing 45.34543535 as 45.3346 like always, this
        /// makes 43.3436344555643 become 43.345.
        /// </summary>
        /// <returns>A double value that allows double values to be compared.</returns>
        protected double Epsilon
        {
            // Fixed tolerance of 0.0001 for comparing doubles.
            get { return 0.0001; }
        }
        #endregion

        #region DEPRECATED METHODS AND PROCEDURES
        /// <summary>Opens a local log file.</summary>
        /// <param name="filename">The full file name.</param>
        /// <returns>Nothing.</returns>
        protected override void OpenLog(string filename)
        {
            System.IO.FileStream fs = null;
            bool success = false;
            try
            {
                // FileMode.Create truncates an existing file, and FileShare.Read lets other
                // readers open it while logging goes on.
                fs = new System.IO.FileStream(filename, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read);
                BaseLogWriter = new System.IO.StreamWriter(fs);
                BaseLogWriter.WriteLine("Time,MajorV,MinorV,ModuleV,SN,CalibSN,Date,Time,VCurrent,BatDis5,BatDis10,BatDis50,CalIGain,CalIInt,CalLoIGain,CalLoInt,DASteps,DAXInt,TempVOff,CalV5Step,CalV10Step,CalV50Step,VTempInt,VTempExt,VAux,Switch,GateDrive");
                success = true;
            }
            finally
            {
                // On any failure the writer and stream are released and BaseLogWriter is left
                // null, so WriteLog writes nothing. The exception itself still propagates.
                if (!success)
                {
                    if (BaseLogWriter != null)
                    {
                        BaseLogWriter.Close();
                        BaseLogWriter.Dispose();
                        BaseLogWriter = null;
                    }

                    if (fs != null)
                    {
                        fs.Dispose();
                    }
                }
            }
        }
        #endregion

        #region STATE VARIABLES AND PROPERTIES
        private Stopwatch _cutoffVHoldoffSW;
        private long _cutoffVHoldoffDurationMs;
        private const double CBAIV_CUTOFFV_HOLDOFF_ON_CURRENT_CHANGE = 3.5;

        #endregion
        #region PUBLIC METHODS

        private System.DateTime _timStart = DateTime.Now;
        public override void Start()
        {
            _enginePause = false;
            // Back-dating _timStart by one second makes the first poll's interval number about 20.
            // That differs from a fresh _lastInterval of 0, so the first poll does its periodic
            // work.
            _timStart = System.DateTime.Now.AddSeconds(-1.0);

            // The error-context stopwatch and record are reset before base.Start, so nothing from
            // an earlier run carries over.
            _checkErrorContextSW = Stopwatch.StartNew();
            this._FWErrorContext = new FWErrorContext(0, 0, "");

            base.Start();
        }

        protected override void OnStart()
        {
            // The engine is just starting. Set initial values for stuff.
            var dev = (DeviceAMP2PC)BaseDevice;
            // The direct cast gives null only when BaseDevice is null; a device of another type
            // would throw instead.
            if (dev != null)
            {
                dev.SetTimeouts(50, 50);
            }

            base.OnStart();
        }

        public override DateTime FirmwareDate
        {
            get { return ((DeviceAMP2PC)BaseDevice).Date; }
        }

        #region CONTROLS
        public override void SetDischargeCurrent(double current)
        {
            // Every control path ends in _SetCurrent, so a set current is both sent to the device
            // and stored as BaseTargetCurrent.
            _SetCurrent(current, false);
        }

        protected override void AdjustCurrentFeedback(double targetCurrent, bool doInitialDelay = true)
        {
            // Applies the target current straight to the device.
            _SetCurrent(targetCurrent, false);
        }

        protected override void AdjustResistanceFeedback(double targetResistance)
        {
            // Recomputed from the latest average voltage on each call, so the load follows the
            // battery: 0.5 Ω draws 25.2 A at 12.6 V and 22 A at 11 V.
            var targetCurrent = AvgVoltage / targetResistance;
            _SetCurrent(targetCurrent, false);
        }

        protected override void AdjustPowerFeedback(double targetPower)
        {
            // Current rises as voltage falls to hold power constant: 100 W draws 8 A at 12.5 V and
            // 10 A at 10 V.
            var targetCurrent = targetPower / AvgVoltage;
            _SetCurrent(targetCurrent, false);
        }
        #endregion

        #region THREAD MANAGEMENT

        /// <summary>
        /// _enginePause is the request and _enginePaused is the acknowledgement, which is set only
        /// by OnPoll.
        /// </summary>
        bool _enginePause = false;
        bool _enginePaused = false;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public override void Pause(bool set)
        {
            // Setting true blocks, sleeping a millisecond at a time, until OnPoll acknowledges, so
            // it returns only while the poll loop is running. Setting false returns at once, and
            // OnPoll clears the acknowledgement on its next pass.
            _enginePause = set;

            if (_enginePause)
            {
                while (!_enginePaused)
                {
                    System.Threading.Thread.Sleep(1);
                }
            }
        }

        #endregion
        /// <summary>
        /// Poll the AIU unit
        /// </summary>
        public int lastStatus { get; private set; }

        protected override void OnPoll()
        {
            // Pending requests run in this order: stop, start, pause, recovery. Each flag is
            // cleared only after its handler returns, so a handler that throws leaves its flag set
            // for the next poll.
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
            var dev = ((DeviceAMP2PC)BaseDevice);

            // A lost link triggers Disconnect and skips the rest of this poll.
            if (!dev.Connected)
            {
                Disconnect();
                return;
            }

            // While paused no data is read. Setting _enginePaused releases a waiting Pause call.
            if (_enginePause)
            {
                _enginePaused = true;
                return;
            }
            else
            {
                _enginePaused = false;
            }

            // Fetches new data from the device, then reports whether polling has stalled to the
            // panel.
            dev.DataUpdate(1);

            if (BaseParent != null)
                BaseParent.SetPollingStalled(dev.GetPollingStalled());

            var rptData = ((DeviceAMP2PC)BaseDevice).NewPacket;
            if (rptData != null)
            {
                try
                {
                    var packet = (AMP2PCPacketStatus)rptData;
                    this.lastStatus = packet.Status;
                    // While a test runs, only statuses 2 and 3 are accepted. Any other status
                    // stops the test with StopReasons.AIUInternal and logs the matching message. A
                    // packet that fails the cast to a status packet goes to Program.ErrorHandler,
                    // and in every case the packet still reaches Update.
                    if (packet.Status != 3
                        && packet.Status != 2
                        && this.TestState == TestState.Started)
                    {
                        this.BaseParent._StopTest(StopReasons.AIUInternal);
                        Program.g_Logger.WriteLine(ErrorLevel.ERROR, "AIU: Internal Error Status Code " + packet.Status + ": " + errorMessages[packet.Status]);
                    }
                }
                catch (Exception ex)
                {
                    Program.ErrorHandler(ex);
                }
                Update(rptData);
            }
            TestInfo.ChargeDischargeTestTypeData chargeDischargeTest = null;
            if (BaseTestInfo != null && BaseTestInfo.TypeData.Type == TestType.ChargeDischarge)
                chargeDischargeTest = BaseTestInfo.TypeData as TestInfo.ChargeDischargeTestTypeData;
            var newCurrentTime = DateTime.Now;
            // The cast applies to TotalMilliseconds before the division, which gives whole 50 ms
            // steps: 175 ms after _timStart is interval 3.
            _currentInterval = (int)(newCurrentTime - _timStart).TotalMilliseconds / 50;
            if (_lastInterval != _currentInterval)
            {
                // Past one billion intervals, both the base time and _lastInterval are rebased,
                // which keeps the count well inside int range.
                if (_currentInterval > 1000000000)
                {
                    _timStart = System.DateTime.Now;
                    _lastInterval = _currentInterval - 1000000000;
                }
                else
                {
                    _lastInterval = _currentInterval;
                }

                var chargeMonitorTest = (this.BaseTestInfo != null && this.BaseTestInfo.TypeData.Type == TestType.ChargeMonitor) ? BaseTestInfo.TypeData as TestInfo.ChargeMonitorTestTypeData : null;
                // During a charge phase, or a charge monitor that allows charging, the current
                // average is replaced by the charger's single reading. Reported current is then
                // the charger load rather than the amplifier feedback.
                if (this.BaseTestInfo != null && ((chargeDischargeTest != null && chargeDischargeTest.CurrentPhase == TestInfo.ChargeDischargeTestTypeData.Phase.Charge)
                    ||
                    (chargeMonitorTest != null && chargeMonitorTest.AllowCharge)))
                {
                    BaseAvgCurrent.Clear();
                    if (this.ParentPanel != null && this.ParentPanel.Charger != null)
                        BaseAvgCurrent.Add(this.ParentPanel.Charger.Load);
                }

                if (BaseTestState == TestState.Started)
                {
                    UpdateCurrentFeedback();
                }

                if ((newCurrentTime >= BaseTestStartTime) || (BaseTestElapsedSeconds < 0))
                {
                    var calcTime = DateTime.Now - BaseTestStartTime;
                    // Elapsed time excludes pause time, lags by one second, and is floored to a
                    // multiple of SampleInterval. With no pause and a 1000 ms interval, 12,700 ms
                    // gives 11,700, floored to 11,000, reported as 11 s. In the first second the
                    // negative value floors to 0, because C# remainder keeps the dividend's sign
                    // (-300 % 1000 is -300).
                    var calcMSElapsed = calcTime.TotalMilliseconds - (PausedTime * MILLISECONDS_PER_SECOND) - 1000.0;
                    if (BaseTestElapsedSeconds < 0)
                    {
                        calcMSElapsed = 0;
                    }
                    calcMSElapsed -= calcMSElapsed % SampleInterval;
                    calcMSElapsed = calcMSElapsed / 1000.0;
                    if (BaseTestElapsedSeconds != calcMSElapsed)
                    {
                        BaseTestElapsedSeconds = calcMSElapsed;
                    }
                    BaseLastRecordTime = newCurrentTime;

                    // Each interval pushes a sample to the panel, with voltage, current and
                    // temperature rounded to three decimals, plus the secondary temperatures and
                    // whether the test is running.
                    if (BaseParent != null)
                    {
                        var sample = new TestInfo.CBASample(TestElapsedSeconds + timeOffset, System.Math.Round(AvgVoltage, 3), System.Math.Round(AvgCurrent, 3), Program.g_directTEMP ? System.Math.Round(AvgExternalTempRaw, 3) : System.Math.Round(AvgExternalTempF, 3));
                        var secondaryData = new SecondaryData(AvgInternalTempF, AvgInternalTempC, AvgExternalTempC, AvgExternalTempRaw, BaseTestState == TestState.Started, ManySetpointsSamples);
                        BaseParent.updateStateInvoke(this, sample, secondaryData);
                    }
                }
            }
        }

        protected override void UpdateCurrentFeedback()
        {
            // Called each 50 ms interval while a test runs, and once at start. Each case turns the
            // test's settings into a current for AdjustCurrentFeedback, or into a power or
            // resistance target.
            switch (BaseTestInfo.TypeData.Type)
            {
                case TestType.Discharge:
                case TestType.ChargeDischarge:
                case TestType.TimedDischarge:
                    // Post-monitoring holds the load at zero. An internal resistance test takes
                    // its phase current from elapsed seconds less BaseTestInfo.PauseTime.
                    // Otherwise the target is reapplied only when it is positive, so a zero target
                    // sends nothing.
                    if (BaseTestInfo.TypeData.isInPostMonitoring)
                    {
                        AdjustCurrentFeedback(0);
                    }
                    else {
                        if (BaseTestInfo.TypeData is TestInfo.InternalResistanceTestTypeData)
                        {
                            var irt = (BaseTestInfo.TypeData as TestInfo.InternalResistanceTestTypeData);
                            AdjustCurrentFeedback(irt.phaseCurrent((DateTime.Now - BaseTestStartTime).TotalSeconds - BaseTestInfo.PauseTime, AvgVoltage, BaseTestInfo));
                        }
                        else if (BaseTargetCurrent > 0)
                        {
                            AdjustCurrentFeedback(BaseTargetCurrent);
                        }
                    }
                    break;
                case TestType.DutyCycle:
                    var dutyCycleTest = (TestInfo.DutyCycleTestTypeData)BaseTestInfo.TypeData;
                    // Position in the on/off cycle, from elapsed seconds: with 10 s on and 5 s
                    // off, 37 s gives 7 (on) and 42 s gives 12 (off).
                    var timeInPeriod = BaseTestElapsedSeconds % (dutyCycleTest.PeriodOn + dutyCycleTest.PeriodOff);
                    if (timeInPeriod < dutyCycleTest.PeriodOn)
                    {
                        // In the ON part of the period
                        switch (dutyCycleTest.LoadType)
                        {
                            case ParamType.Current:
                                LastBaseTargetCurrent = dutyCycleTest.Load;
                                break;
                            case ParamType.Resistance:
                                LastBaseTargetCurrent = AvgVoltage / dutyCycleTest.Load;
                                break;
                            case ParamType.Power:
                                LastBaseTargetCurrent = dutyCycleTest.Load / AvgVoltage;
                                break;
                        }
                        // The computed load is divided by the amplifier gain before it is applied.
                        LastBaseTargetCurrent /= TestInfo.GetAmplifierGain(BaseTestInfo.PowerAmpType);
                        AdjustCurrentFeedback(LastBaseTargetCurrent);
                    }
                    else if (timeInPeriod >= dutyCycleTest.PeriodOn)
                    {
                        // In the OFF part of the period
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
                    var multipleDischargeTest = (TestInfo.MultipleDischargeTestTypeData)BaseTestInfo.TypeData;
                    var newCurrent = multipleDischargeTest.CurrentForTime((System.DateTime.Now - BaseTestStartTime).TotalSeconds, AvgVoltage);
                    // A step in the schedule restarts the cutoff holdoff, so IsVoltageBelowCutoff
                    // ignores voltage for the next 3.5 s.
                    if (newCurrent != _lastMDTCurrent)
                    {
                        _lastMDTCurrent = newCurrent;
                        setVoltageCutoffCheckHoldoff();
                    }
                    AdjustCurrentFeedback(newCurrent);
                    break;
                case TestType.PowerProfile:
                    // Every HoldTime seconds, the voltage and gain-scaled mean current of the step
                    // just finished are recorded, then the current rises by CurrentIncrement. With
                    // HoldTime 30 and an increment of 0.5, a 1.0 A target becomes 1.5 A at 30 s.
                    if (BaseTestElapsedSeconds - LastPowerProfileTime >= ((TestInfo.PowerProfileTestTypeData)BaseTestInfo.TypeData).HoldTime)
                    {
                        LastPowerProfileSample = new TestInfo.CBASample(BaseTestElapsedSeconds, AvgVoltage, BaseAvgCurrent.Mean
                                            * TestInfo.GetAmplifierGain(BaseTestInfo.PowerAmpType), Program.g_directTEMP ? AvgExternalTempRaw : AvgExternalTempF);
                        LastBaseTargetCurrent += ((TestInfo.PowerProfileTestTypeData)BaseTestInfo.TypeData).CurrentIncrement;
                        LastPowerProfileTime = BaseTestElapsedSeconds;
                    }
                    var powerProfileCurrent = LastBaseTargetCurrent;
                    AdjustCurrentFeedback(powerProfileCurrent);
                    break;
                case TestType.QuickTest:
                    var quickTestCurrent = 0.0;
                    // Load is removed once elapsed time reaches TestLength; before that, the start
                    // target is reapplied.
                    if (BaseTestElapsedSeconds >= ((TestInfo.QuickTestTypeData)BaseTestInfo.TypeData).TestLength)
                    {
                        quickTestCurrent = 0;
                    }
                    else
                    {
                        quickTestCurrent = BaseTargetCurrent;
                    }
                    AdjustCurrentFeedback(quickTestCurrent);
                    break;
                case TestType.Dynamic:
                    var htd = BaseTestInfo.TypeData as TestInfo.DynamicTestTypeData;
                    double dynamicCurrent = 0;
                    if (htd != null)
                    {
                        // ManualCurrent overrides the load schedule with a fixed Current. Type
                        // data that is null or of another type leaves the current at 0.
                        if (htd.ManualCurrent)
                        {
                            dynamicCurrent = htd.Current;
                        }
                        else
                        {
                            switch (htd.LoadType)
                            {
                                case ParamType.Current:
                                    dynamicCurrent = htd.getCurrentLoad();
                                    break;
                                case ParamType.Power:
                                    dynamicCurrent = htd.getCurrentLoad() / AvgVoltage;
                                    break;
                                case ParamType.Resistance:
                                    dynamicCurrent = AvgVoltage / htd.getCurrentLoad();
                                    break;
                            }
                        }
                    }

                    AdjustCurrentFeedback(dynamicCurrent);
                    break;
                // These types set no current here.
                case TestType.ChargeMonitor:
                case TestType.MissionProfile:
                    break;
            }
        }

        #endregion

        override protected void Update(CBAPacket rptData)
        {
            // The direct cast throws for a packet that is not an AMP2PCPacket. AMP2PC packets
            // other than status packets are ignored.
            var data = (AMP2PCPacket)rptData;

            var dataStatus = data as AMP2PCPacketStatus;
            if (dataStatus != null)
            {
                Update(dataStatus);
            }
        }

        /// <summary>
        /// Chooses between the requested and the measured current, both in microamps. The
        /// measurement is used when it differs from the request by more than the threshold both as
        /// a ratio and in amps, when nothing was requested but over 20,000 µA flows, or when the
        /// device reports current limiting. Otherwise the request, less this unit's configured
        /// offset, is reported.
        /// </summary>
        private uint DetectedLoadFilter(uint requested, uint feedback)
        {
            double percent, inC;

            if (requested == 0)
            {
                percent = 0;
                inC = 0;
            }
            else
            {
                // The unsigned difference is cast to int to get a signed value before Abs.
                // Requested 2,500,000 and feedback 2,480,000 give a ratio of 0.008 and a
                // difference of 0.02 A.
                percent = Math.Abs((int)(requested - feedback)) / (double)requested;
                inC = (int)(requested - feedback);
                inC = Math.Abs(inC) / Million;
            }

            uint detectedLoad;
            if (((percent > MIN_MULTIPLE_DISHCHARGE_TEST_TIME_CBA4) && (inC > MIN_MULTIPLE_DISHCHARGE_TEST_TIME_CBA4))
                || ((requested == 0) && feedback > 20000) || Device.CurrentLimited)
            {
                detectedLoad = feedback;
            }
            else
            {
                detectedLoad = requested;

                // The offset comes from the device registry by serial and is scaled by
                // MILLISECONDS_PER_SECOND into microamps. The result is clamped at zero instead of
                // wrapping below it.
                uint cbaOffsetInMicroAmps = 0;
                var cba = Program.DeviceNames.getCBAFromSerial(this.SerialNumber);
                if (cba != null)
                    cbaOffsetInMicroAmps = (uint)(cba.CurrentOffset * MILLISECONDS_PER_SECOND);

                if (detectedLoad > cbaOffsetInMicroAmps)
                    detectedLoad -= cbaOffsetInMicroAmps;
                else
                    detectedLoad = 0;
            }

            return detectedLoad;
        }

        /// <summary>
        /// Update the amp state object from amp packet.
        /// </summary>
        /// <param name="data"></param>
        private void Update(AMP2PCPacketStatus data)
        {
            // Packet current is in milliamps. BaseLoad holds it in whole amps, and multiplied by
            // 1000 it becomes the microamp feedback checked against the target: 2480 mA gives
            // BaseLoad 2 and 2,480,000 µA.
            BaseLoad = data.Current / 1000u;
            BaseVCurrent = DetectedLoadFilter((uint)(BaseTargetCurrent * Million), data.Current * 1000u);
            BaseRCurrent = BaseVCurrent / (double)Million;
            BaseAvgCurrent.Add(BaseVCurrent / (double)Million);
            // Packet voltage is in millivolts: 12650 becomes 12.65 V in both the average and
            // BaseVBattery, while the raw value fills the med, low and high fields.
            BaseVBatMed = data.Voltage;
            BaseAvgVoltage.Add(data.Voltage / (double)1000);
            BaseVBattery = data.Voltage / (double)1000;
            BaseVBatLo = data.Voltage;
            BaseVBatHi = data.Voltage;
            Status = data.Status;
            // Limits scale with the number of responding units, at 500 W and 160 A each. Two units
            // allow 1000 W and 320,000,000 µA, which MaxCurrent reports as 320 A.
            Units = data.Units;

            ((DeviceAMP2PC)Device).MaxWattage = (ushort)(Units * 500);
            ((DeviceAMP2PC)Device).MaxLoad = (uint)(Units * 160000000);

            // When a log is open, writes the status, whole-amp load, filtered microamps and raw
            // millivolts.
            if (BaseLogWriter != null)
            {
                WriteLog(new object[] { Status, BaseLoad, BaseVCurrent, BaseVBatMed }); // averaged
            }
        }

        /// <summary>
        /// Samples alternate voltage and current, so the loop steps by two. Voltage is in
        /// microvolts and gets the amplifier correction and the global VoltageOffset added before
        /// both values go into RecentSamples.
        /// </summary>
        private void Update(CBAIVPacketManySamples data)
        {
            if (data.Samples != null)
            {
                var cnt = data.Samples.Length;
                for (var i = 0; i < cnt; i += 2)
                {
                    var ampGain = 0.0;
                    // The correction is nonzero only when this serial is in the registry and a
                    // test is loaded. It scales the amplifier value for the last averaged current
                    // by the unit's VoltageCalibration.
                    if (Program.DeviceNames.getCBAFromSerial(this.SerialNumber) != null && BaseTestInfo != null)
                        ampGain = BaseTestInfo.AddAmplifier(BaseAvgCurrent.LastSample, true) * Program.DeviceNames.getCBAFromSerial(this.SerialNumber).VoltageCalibration;
                    var current = 0.0;
                    // In a charge phase the charger's load replaces the measured current.
                    // Otherwise the raw reading passes through DetectedLoadFilter, with BaseLoad
                    // as the request.
                    if (BaseTestInfo != null && BaseTestInfo.TypeData.Type == TestType.ChargeDischarge && ((TestInfo.ChargeDischargeTestTypeData)BaseTestInfo.TypeData).CurrentPhase == TestInfo.ChargeDischargeTestTypeData.Phase.Charge)
                    {
                        current = this.ParentPanel.Charger.Load;
                    }
                    else
                    {
                        current = DetectedLoadFilter(BaseLoad, data.Samples[i + 1]) / (double)Million;
                    }
                    RecentSamples.add(data.Samples[i] / (double)Million + ampGain + Program.g_AppSettings.VoltageOffset, current);
                }
            }
        }

        /// <summary>
        /// Write a line to the amp's log file.
        /// </summary>
        /// <param name="logData"></param>
        override protected void WriteLog(object[] logData)
        {
            if (BaseLogWriter == null)
            {
                return;
            }

            // The array is passed as the params argument, so its first four elements fill {0} to
            // {3}. Fewer than four elements makes the format call throw FormatException.
            BaseLogWriter.WriteLine("{0}, {1}, {2}, {3}", logData);
        }

        public override float MaxWattage0
        {
            // Set by Update from the unit count.
            get { return ((DeviceAMP2PC)Device).MaxWattage; }
        }

        public override float MaxWattage1
        {

            get { return MaxDeviceWattage1Amp; }
        }

        public override float MaxWattage2
        {
            get { return MaxDeviceWattage2Amp; }
        }

        public override float MaxCurrent
        {
            get
            {
                return
                    ((DeviceAMP2PC)Device).MaxLoad / (float)Million;
            }
        }

        public override double MinCurrent
        {
            get
            {

                // Program.g_NoMinCurrent removes the floor. Otherwise the device's MinLoad in
                // microamps is returned in amps, and _TestStart raises a power profile's first
                // current to at least this value.
                if (Program.g_NoMinCurrent == true)
                    return 0;
                else
                    return ((DeviceAMP2PC)Device).MinLoad / (double)Million;
            }
        }

        public override float MaxVoltage
        {
            get { return ((DeviceAMP2PC)Device).MaxVoltage; }
        }

        protected override double CalcCurrent()
        {
            // Detect is in milliamps; dividing by 1000 gives amps.
            return ((DeviceAMP2PC)BaseDevice).Detect / 1000.0;
        }

        protected override double CalcVoltage()
        {
            // Voltage is in millivolts; dividing by 1000 gives volts.
            return ((DeviceAMP2PC)BaseDevice).Voltage / 1000.0;
        }

        public override bool Led0
        {
            get
            {
                // Led0 reads the device's LED1, and Led1 reads LED2.
                return ((DeviceAMP2PC)BaseDevice).LED1On;
            }
        }

        public override bool Led1
        {
            get
            {
                return ((DeviceAMP2PC)BaseDevice).LED2On;
            }
        }

        public override string[] getValidSampleRates()
        {
            var listSampRates = base.getValidSampleRates();
            // Extended or branded installations get a fixed list from 600 s down to 250 ms; others
            // get the base list.
            if (Program.ExtendedAllowed(this) || Branding.Instance.IsAllowSlowSampleRates)
                listSampRates = new[] { "600s", "120s", "90s", "60s", "30s", "15s", "10s", "5s", "2s", "1s", "500ms", "250ms" };

            return listSampRates;
        }

        public override string[] getNonSubSecondSampleRates()
        {
            var sampRates = base.getValidSampleRates();
            // The same list without 500 ms and 250 ms. Without the extension, the base list of
            // valid rates is returned.
            if (Program.ExtendedAllowed(this) || Branding.Instance.IsAllowSlowSampleRates)
                sampRates = new[] { "600s", "120s", "90s", "60s", "30s", "15s", "10s", "5s", "2s", "1s" };

            return sampRates;
        }

        public override double getMinTime(TestType test, bool amp = false)
        {
            // Every test type gets a minimum of one, whatever the arguments.
            return 1;
        }

        private void setVoltageCutoffCheckHoldoff(double seconds)
        {
            // Cleared first, so zero or negative seconds, or a serial registered as an AMP2PC,
            // leave no holdoff at all.
            _cutoffVHoldoffSW = null;
            if (seconds <= 0)
                return;
            // skip for 2PC
            if (Program.DeviceNames.getAMP2PCFromSerial(this.SerialNumber) != null)
                return;

            _cutoffVHoldoffSW = Stopwatch.StartNew();
            // 3.5 s becomes 3500 ms.
            _cutoffVHoldoffDurationMs = (long)(seconds * 1000.0);
        }

        private void setVoltageCutoffCheckHoldoff()
        {
            setVoltageCutoffCheckHoldoff(CBAIV_CUTOFFV_HOLDOFF_ON_CURRENT_CHANGE);
        }

        public override bool IsVoltageBelowCutoff()
        {
            if (BaseTestInfo == null)
                return false;

            // During the holdoff the check reports false. Once the time has run out, the stopwatch
            // is dropped and later calls compare directly.
            if (_cutoffVHoldoffSW != null)
            {
                if (_cutoffVHoldoffSW.ElapsedMilliseconds >= _cutoffVHoldoffDurationMs)
                {
                    _cutoffVHoldoffSW = null;
                }
                else
                {
                    // Skip voltage cutoff check until timer expires
                    return false;
                }
            }

            // The comparison is inclusive: with a 10.5 V cutoff, an average of exactly 10.5 V
            // already counts as below.
            return AvgVoltage <= BaseTestInfo.TestCutoffVolts;
        }

        public System.Collections.ArrayList getAmpInfo()
        {
            // Returns whatever list the device reports.
            return this.BaseDevice.AmpInfo();
        }
    }
}

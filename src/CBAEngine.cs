/*
 * Runs the shared polling loop, test control and feedback for a battery-test engine;
 * device-specific subclasses supply connection, packet decoding, calibration conversion and
 * logging. Public TestStart, TestPause, TestStop and TestRecovery only set flags under the
 * instance lock. OnPoll then acts on them in a fixed order on the polling thread, reads a packet
 * once per sample interval, and passes it to Update. While a test is Started, it drives the device
 * current through a PID loop toward a target that depends on the test type. It also publishes
 * rolling-average samples to the parent panel and stops the test on over-temperature. A no-data
 * timeout triggers Disconnect, and fan and identify timers switch device outputs on their own
 * threads.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Runtime.CompilerServices;

namespace IXMENEX
{
    // Abstract class that provides methods to control and monitor a CBA engine.
    // State values and methods for controlling a CBA system and monitoring its status.
    abstract partial class CBAEngine : ThreadEngine
    {
        #region Constants
        /// <summary>
        /// Used to scale whole-second sample rate strings to milliseconds and as the one-second
        /// period of the fan timer that _TestStop starts.
        /// </summary>
        public const int MILLISECONDS_PER_SECOND = 1000;
        /// <summary>
        /// The base sample-rate lists contain only this value; 1.0 formats as "1", so they hold
        /// "1s", which SampleRateStringToMilli turns into 1000.
        /// </summary>
        public const double DEFAULT_SAMPLE_RATE = 1;

        public const double MIN_TEST_TIME_AMP2PC = 0.05;
        /// <summary>
        /// Returned by the base getMinTime for every test type, so isValidMinTime accepts only
        /// times of at least 5 unless a subclass overrides getMinTime.
        /// </summary>
        public const double MIN_TEST_TIME = 5;

        // 100ms is good for both DA and Normal on CBA4
        public const double MIN_MULTIPLE_DISHCHARGE_TEST_TIME_CBA4 = 0.1;
        // point where discharge mode becomes setCurrent 
        public const double MULTIPLE_DISCHARGE_FASTDAC_CUTOFF_CBA4 = 1.0;

        public const double MIN_TEST_TIME_CBA4          = 1;

        /// <summary>
        /// In the seconds scale that SampleRateSecondsToString uses, this value is below 1 and
        /// formats as "50ms".
        /// </summary>
        public const double CBA4_FASTEST_SAMPLE_RATE = .05;

        public const double CBA4_VERSION_CUTOFF = 4.5;

        // currents below this are up to 10x inaccurate if calibration compensation is not applied.
        public const float m_BaseCalIGainCoinThresh = 0.0015f;

        /// <summary>
        /// GetMaxWattage maps amplifier types onto these: Watt4000 gives 4320, Watt2000 gives 2160,
        /// Amp2 gives 1080, Amp1 gives 540, and any other type gives 150.
        /// </summary>
        public const float MaxDeviceWattage0Amp = 150.0f;
        public const float MaxDeviceWattage1Amp = 540.0f;
        public const float MaxDeviceWattage2Amp = 1080.0f;
        public const float MaxDeviceWattage4Amp = 2160.0f;
        public const float MaxDeviceWattage8Amp = 4320.0f;

        ///////// Discharge Modes /////////////
        // CBA and CBA2 Current Specs
        public const float m_MaxDeviceCurrentStd = 40.0f;
        // CBA and CBA2 coin cell mode current spec (stdCoin or DA coin)
        public const float m_MaxDeviceCurrentCoin = 4.0f;
        // CBA and CBA2 Voltage spec
        public const float m_MaxDeviceVoltageCBA2 = 48.0f;
        // CBA3 Voltage spec
        public const float m_MaxDeviceVoltageCBA3 = 55.0f;

        // minimum current with high-precision current hardware installed
        public const double m_MinDeviceCurrentNotDA = 0.5;
        // minimum current for discharge-and-charge or other high-current-sensitive modes
        public const double m_MinDeviceCurrentDA = 0.150;
        // minimum current for coin cell using coin cell hardware and calibration
        public const double m_MinDeviceCurrentCBA3Coin = 0.0100;
        #endregion

        //////// Property Variables ////////
        // Public instance variables
        protected CBADevice BaseDevice = null;
        /// <summary>
        /// May be null: OnPoll and _TestStop check it before use, but _TestPause and _TestRecover
        /// reach the charger through ParentPanel directly, so they need it set.
        /// </summary>
        protected FrmCBAPanel BaseParent;

        // Calibration factors
        protected int BaseSampleInterval;

        // Used for device_cygnal: if DA cal, then conversionType==Current
        // DA mode //nonDA mode
        protected int BaseDACalCurrentMode;

        // Constant set in the embedded firmware.
        public uint BaseVCurrent;
        protected uint BaseVBatLo;
        public uint BaseVBatMed;
        protected uint BaseVBatHi;

        /// <summary>
        /// BaseCalIGain is compared with m_BaseCalIGainCoinThresh in MaxCurrent and MinCurrent; a
        /// gain below the threshold selects the coin-cell current limits.
        /// </summary>
        protected double BaseCalIGain;
        protected double BaseCalIIntercept;
        protected double BaseCalLoIGain;
        protected double BaseCalLoIIntercept;

        protected double BaseCalTempVOffset;
        protected double BaseCalVLoGain;
        protected double BaseCalVMedGain;
        protected double BaseCalVHiGain;

        // "Actual" readings for temperature and voltage.
        protected int BaseVTempInt;
        protected int BaseVTempExt;
        protected ushort BaseVAux;

        // Other possible readings (device state)
        protected byte BasePort0;
        protected byte BasePort1;
        protected byte BasePort2;
        protected ushort BaseGateDrive;

        // Converted voltage and resistance readings
        public double BaseVBattery;
        public double BaseRCurrent;

        // Rolling averages for voltage, amperage, temperature.
        protected RollingAverage BaseAvgVoltage;
        protected RollingAverage BaseAvgCurrent;
        protected RollingAverage BaseAvgInternalTemp;
        protected RollingAverage BaseAvgExternalTemp;

        // times
        protected DateTime BaseConnectTime;
        /// <summary>
        /// OnPoll records samples only once the clock reaches this time, and elapsed seconds plus
        /// the MultipleDischarge schedule are measured from it.
        /// </summary>
        public DateTime BaseTestStartTime { get; set; }

        /// <summary>
        /// _TestPause sets Paused, _TestRecover sets Recovery and _TestStop sets Stopped; pause and
        /// recovery first copy the old value into BaseTestStatePrevious.
        /// </summary>
        protected TestState BaseTestState;
        protected DateTime PausedTimeStamp;
        protected int PausedTime;

        protected TestState BaseTestStatePrevious;

        protected DateTime BaseTestEndTime;
        /// <summary>
        /// Whole seconds since BaseTestStartTime, truncated; the constructor sets -1 so no second
        /// has been counted before OnPoll first records one.
        /// </summary>
        protected double BaseTestElapsedSeconds;

        protected int skipOneSample = 0;
        /// <summary>
        /// Starts at DateTime.MinValue, so the first "time since last record" check in OnPoll is
        /// huge and the first eligible packet is always published.
        /// </summary>
        protected DateTime BaseLastRecordTime;
        protected DateTime BaseIntervalStartTime;

        protected TestInfo BaseTestInfo;
        /// <summary>
        /// Zeroed by stop and recovery; AdjustCurrentFeedback stores its target here only when it
        /// actually sends a new pulse width, and the discharge-family tests feed it back as their
        /// target.
        /// </summary>
        protected double BaseTargetCurrent;
        protected double BaseTargetPower;
        protected double BasePulseWidthSetting;

        // DateTime that the fan was last turned off
        protected DateTime BaseLastFanRunTime;

        // firmware versions
        protected byte BaseMajorVersion;
        protected byte BaseMinorVersion;
        protected byte BaseModuleVersion;

        // SerialNumber of CBA unit
        protected uint BaseSerial;

        // CalibrationSerialNumber of CBA board (based on main board revision)
        protected ushort BaseCalibSerial;

        // date and time of firmware as int
        protected int BaseDate;
        protected int BaseTime;

        /// <summary>
        /// Last target passed to UpdateCurrentFeedback_SetCurrentAndFeedback, used to measure the
        /// relative change of the next target; the DutyCycle case also writes it directly.
        /// </summary>
        internal double LastBaseTargetCurrent = 0.0;

        // Private instance variables
        protected Timer BaseFanTimer = null;
        /// <summary>
        /// Created on the first Identify call and reused afterwards; OnIdentifyTimerTick cancels it
        /// after its blink sequence.
        /// </summary>
        protected Timer BaseIdentifyTimer = null;
        protected int BaseIdentifyCount;
        protected System.IO.StreamWriter BaseLogWriter;

        /// <summary>
        /// BasePid must be set before feedback runs; BaseInitialPulseWidth is the base that PID
        /// output is added to, and BasePIDDelayStart opens a 5-second window in which the PID sees
        /// no error.
        /// </summary>
        protected Pid BasePid;
        protected double BaseInitialPulseWidth;
        protected DateTime BasePIDDelayStart;
        
        protected object BaseFeedbackSyncObj = new object();

        protected OpMode m_OperatingMode = OpMode.Standard;
        public ulong TotalSamples = 0uL;

        /// <summary>
        /// When true, the next processed packet clears all four rolling averages instead of being
        /// published, and the flag is reset.
        /// </summary>
        protected bool TestHasBeenUnpaused = false;

        ///////// start and stop test events /////////
        protected bool TestStopFlag = false;
        /// <summary>
        /// Each request flag is set by its synchronized public method and cleared by OnPoll right
        /// after the matching underscore method returns.
        /// </summary>
        protected bool TestRecoveryFlag = false;

        /// <summary>
        /// Holds at most ten voltage/current pairs; see Samples_Buffer.
        /// </summary>
        public Samples_Buffer RecentSamples;
        /// <summary>
        /// Passed to every SecondaryData built in OnPoll, so the panel receives this list object
        /// itself each time.
        /// </summary>
        public List<TestInfo.CBASample> ManySetpointsSamples;

        /// <summary>
        /// mTmStart anchors the sample-interval counter in OnPoll; mTmLastRead is the time of the
        /// last poll that found bytes waiting and drives the stall and disconnect timeout.
        /// </summary>
        private DateTime mTmStart;
        private DateTime mTmLastRead;

        public TestState getBaseTestState()
        {
            return BaseTestState;
        }
        public TestInfo testInfo { get { return BaseTestInfo; } set { BaseTestInfo = value; } }
        public double TargetCurrent { get { return BaseTargetCurrent; } }
        /// <summary>
        /// Set by TestPause under the instance lock and cleared by OnPoll after _TestPause runs.
        /// </summary>
        public bool TestPauseFlag { get; protected set; }
        public bool TestStartFlag { get; protected set; }
        #region Constructor
        /// <summary>
        /// Voltage, internal-temperature and external-temperature averages all use
        /// VoltageQueueSize; only the current average uses CurrentQueueSize.
        /// </summary>
        internal CBAEngine(FrmCBAPanel Parent, int VoltageQueueSize, int CurrentQueueSize, int PollingInterval, int SampleInterval)
        {
            this.BaseParent = Parent;
            BaseAvgVoltage = new RollingAverage(VoltageQueueSize);
            BaseAvgCurrent = new RollingAverage(CurrentQueueSize);
            BaseAvgInternalTemp = new RollingAverage(VoltageQueueSize);
            BaseAvgExternalTemp = new RollingAverage(VoltageQueueSize);

            this.BaseTestStartTime = DateTime.Now;
            this.BaseLastRecordTime = DateTime.MinValue;
            this.BaseIntervalStartTime = BaseTestStartTime;
            this.BaseTestEndTime = BaseTestStartTime;
            this.BaseTestElapsedSeconds = -1;
            this.PollingInterval = PollingInterval;
            this.BaseSampleInterval = SampleInterval;
            this.BaseTestState = TestState.Stopped;

            // The single-callback Timer constructor leaves the timer unscheduled until _TestStop
            // calls Change.
            this.BaseFanTimer = new Timer(this.m_FanTimer_Tick);

            // The sample buffer keeps a reference to this engine so it can apply the test's
            // amplifier to stored currents.
            RecentSamples = new Samples_Buffer(this);
            ManySetpointsSamples = new List<TestInfo.CBASample>();
        }

        #endregion

        #region Test Control
        public abstract void Connect(ConnectInfo deviceConnectInfo);
        public abstract void Disconnect();
        // Only queues the start: _TestStart runs on the polling thread.
        [MethodImpl(MethodImplOptions.Synchronized)]
        public virtual void TestStart(TestInfo newTestInfo)
        {
            TestStartFlag = true;
            BaseTestInfo = newTestInfo;
        }
        protected abstract void _TestStart(TestInfo testInfo);
        public abstract void SetDischargeCurrent(double current);
        protected virtual short CalculatePulseWidthForCurrent(double Amps) { throw new NotSupportedException(); }

        // Device readings: Update takes in a packet, the Calc* convert the raw values.
        protected abstract void Update(CBAPacket rptData);
        protected abstract double CalcVoltage();
        protected abstract double CalcCurrent();
        protected virtual double CalcTempInt() { throw new NotSupportedException(); }
        protected virtual double CalcTempExt() { throw new NotSupportedException(); }
        public virtual bool Fan { get { return false; } }
        public abstract bool Led0 { get; }
        public abstract bool Led1 { get; }

        // Recover paused test
        [MethodImpl(MethodImplOptions.Synchronized)]
        public virtual void TestRecovery() { TestRecoveryFlag = true; }
        /// <summary>
        /// Requires the state to be Started or Recovery and throws otherwise; it then zeroes the
        /// current and sets Recovery.
        /// </summary>
        protected virtual void _TestRecover()
        {
            if (BaseTestState != TestState.Started && BaseTestState != TestState.Recovery)
            {
                throw new System.ApplicationException("Test not started.");
            }
            if (ParentPanel.Charger != null)
            {
                // The charger is put into safe mode before the device null check, so this happens
                // even when no unit is connected.
                ParentPanel.Charger.ControlYellow = 3;
                ParentPanel.Charger.SafeMode();
            }
            if (BaseDevice == null)
            {
                // Unit is not connected!
                return;
            }
            // Zeroing the target as well as the device keeps the discharge-family feedback, which
            // only runs when the target is above 0, from driving current again.
            BaseTargetCurrent = 0;
            BaseDevice.SetCurrent(0);
            BaseTestStatePrevious = BaseTestState;
            BaseTestState = TestState.Recovery;
        }

        public virtual bool BootloaderBlocksReset() { return false; }
        public virtual bool BootloaderBlocksSend(byte[] data) { return false; }
        public virtual bool ResetMCU() { return false; }
        /// <summary>
        /// Casts this engine to EngineMPUSB or EngineAMP2PC based only on the device type, so the
        /// engine subclass must match its device or the cast throws InvalidCastException.
        /// </summary>
        public virtual float MaxWattage0 { get { if (BaseDevice is DeviceMPUSB) 
                                                    { return ((EngineMPUSB)this).MaxWattage0; }
                                                    if (BaseDevice is DeviceAMP2PC)
                                                    { return ((EngineAMP2PC)this).MaxWattage0; }
                                                    return MaxDeviceWattage0Amp; } }
        public virtual float MaxWattage1 { get { return MaxDeviceWattage1Amp; } }
        public virtual float MaxWattage2 { get { return MaxDeviceWattage2Amp; } }
        public virtual float MaxWattage4 { get { return MaxDeviceWattage4Amp; } }
        public virtual float MaxWattage8 { get { return MaxDeviceWattage8Amp; } }
        /// <summary>
        /// Same value as MaxWattage0, the limit without a power amplifier.
        /// </summary>
        public float MaxWattage { get { return MaxWattage0; } }
        /// <summary>
        /// Checks amplifier types from largest to smallest; any type not listed, including the
        /// no-amplifier case, falls through to the 150 W limit.
        /// </summary>
        public float GetMaxWattage(PowerAmpType powerAmpType)
        {
            if (powerAmpType == PowerAmpType.Watt4000)
                return MaxDeviceWattage8Amp;
            if (powerAmpType == PowerAmpType.Watt2000)
                return MaxDeviceWattage4Amp;
            if (powerAmpType == PowerAmpType.Amp2)
                return MaxDeviceWattage2Amp;
            if (powerAmpType == PowerAmpType.Amp1)
                return MaxDeviceWattage1Amp;
            return MaxDeviceWattage0Amp;
        }
        /// <summary>
        /// MPUSB delegates to its engine subclass; a USBxpress device counts as coin-calibrated
        /// when BaseCalIGain is below 0.0015 and is limited to 4 A; everything else gets 40 A.
        /// </summary>
        public virtual float MaxCurrent { get {
                if (BaseDevice is DeviceMPUSB) { return ((EngineMPUSB)this).MaxCurrent; }
                if (BaseDevice is Device_Cygnal) { return m_MaxDeviceCurrentStd; }
                if (BaseDevice is Device_USBxpress)
                {
                    if (BaseCalIGain >= m_BaseCalIGainCoinThresh) { return m_MaxDeviceCurrentStd; }
                    return m_MaxDeviceCurrentCoin;
                }
                return m_MaxDeviceCurrentStd;
        } }
        /// <summary>
        /// The checks run in order: the global override gives 0; MPUSB delegates; no DA calibration
        /// gives 0.5 A; a standard gain gives 0.15 A; a coin gain below 0.0015 gives 0.01 A.
        /// </summary>
        public virtual double MinCurrent { get {
            if (Program.g_NoMinCurrent) { return 0.0; }
            if (BaseDevice is DeviceMPUSB) { return ((EngineMPUSB)this).MinCurrent; }
            if (!SupportsDACurrentMode) { return m_MinDeviceCurrentNotDA; }
            if (BaseCalIGain >= m_BaseCalIGainCoinThresh) { return m_MinDeviceCurrentDA; }
            return m_MinDeviceCurrentCBA3Coin;
        } }
        // the value that 0x0FFF corresponds to
        public virtual float MaxVoltage { get {
            // Device checks run in order, and any device not matched, including none, gets the
            // CBA2 48 V limit.
            if (BaseDevice is DeviceMPUSB) { return ((EngineMPUSB)this).MaxVoltage; }
            if (BaseDevice is DeviceAMP2PC) { return 58.0f; }
            if (BaseDevice is Device_USBxpress) { return m_MaxDeviceVoltageCBA3; }
            return m_MaxDeviceVoltageCBA2;
        } }

        /// <summary>
        /// Multi needs a registered key with Multi set, Extended is any other registered key, and
        /// None means no key matches this serial.
        /// </summary>
        public virtual LicenseKeyType KeyType
        {
            get
            {
                KeyInfo k = Key;
                if (k != null && k.Multi)
                {
                    return LicenseKeyType.Multi;
                }
                if (k != null)
                {
                    return LicenseKeyType.Extended;
                }
                return LicenseKeyType.None;
            }
        }
        /// <summary>
        /// Prefers the registered key's name, then a stored device name, and finally the product
        /// short name with "#" and the serial.
        /// </summary>
        public virtual string Name
        {
            get
            {
                if (this.Key != null)
                {
                    return this.Key.Name + " " + this.Key.Serial.ToString();
                }
                if (this.CBAName != null)
                {
                    return this.CBAName.Name + " " + this.CBAName.Serial.ToString();
                }
                return Branding.Instance.GetProductShort + " #" + BaseSerial.ToString("0");
            }
        }

        /// <summary>
        /// Linear search of the registered keys under a lock on that list; returns the first key
        /// whose serial equals this unit's serial, or null.
        /// </summary>
        public virtual KeyInfo Key
        {
            get
            {
                lock (Program.RegisteredKeys)
                {
                    foreach (KeyInfo k in Program.RegisteredKeys)
                    {
                        if (k.Serial == BaseSerial)
                        {
                            return k;
                        }
                    }
                }
                return null;
            }
        }
        /// <summary>
        /// Returns the first CBAName or AMP2PCName whose serial matches, searched under a lock on
        /// the device name list; other name types are ignored.
        /// </summary>
        public virtual DeviceName CBAName
        {
            get
            {
                lock (Program.DeviceNames)
                {
                    foreach (DeviceName d in Program.DeviceNames)
                    {
                        if (d is CBAName)
                        {
                            if (d.Serial == BaseSerial)
                            {
                                return (CBAName)d;
                            }
                        }
                        else if (d is AMP2PCName && d.Serial == BaseSerial)
                        {
                            return (AMP2PCName)d;
                        }
                    }
                }
                return null;
            }
        }
        public virtual FrmCBAPanel ParentPanel { get { return this.BaseParent; } set { this.BaseParent = value; } }
        public virtual TestState TestState { get { return BaseTestState; } }
        public virtual TestState PreviousTestState { get { return BaseTestStatePrevious; } }
        public virtual int SampleInterval { get { return BaseSampleInterval; } set { BaseSampleInterval = value; } }
        public virtual CBADevice Device { get { return this.BaseDevice; } }
        public virtual OpMode OperatingMode { get { return m_OperatingMode; } set { m_OperatingMode = value; } }
        public virtual uint SerialNumber { get { return BaseSerial; } }
        public virtual uint CalibSerialNumber { get { return BaseCalibSerial; } }
        // get the date from firmware as a C# DateTime object
        public virtual DateTime FirmwareDate
        {
            get
            {
                // Date packs year minus 2000 in bits 0 to 5, month in bits 7 to 10 and day in bits
                // 11 to 15; time holds the hour in bits 8 to 15 and minutes in bits 0 to 7, with
                // seconds always 0.
                int date = BaseDate;
                int time = BaseTime;

                // parse into date and time components
                int m = (date >> 7) & 0x0F;
                int d = (date >> 11) & 0x1F;
                int y = ((date) & 0x3F) + 2000;
                int h = (time >> 8) & 0xFF;
                int min = (time) & 0xFF;

                DateTime ret = DateTime.MinValue;
                // Out-of-range parts, such as a month of 0 from an empty firmware date, make the
                // constructor throw; the error is logged and DateTime.MinValue is returned.
                try { ret = new DateTime(y, m, d, h, min, 0); }
                catch (Exception e) { Program.g_Logger.WriteLine(ErrorLevel.ERROR, e.ToString()); }
                return ret;
            }
        }

        /// <summary>
        /// Any non-zero calibration mode counts as DA-capable; MinCurrent uses this to choose
        /// between the 0.5 A and the lower minimums.
        /// </summary>
        public virtual bool SupportsDACurrentMode
        {
            get
            {
                return this.BaseDACalCurrentMode != 0;
            }
        }

        public virtual double TestElapsedSeconds { get { return BaseTestElapsedSeconds; } }
        public double timeOffset { get; set; }
        public virtual DateTime getTestStartTime() { return this.BaseTestStartTime; }
        public virtual double AvgVoltage { get { return BaseAvgVoltage.Mean; } }
        public virtual bool AvgVoltageIsValid { get { return BaseAvgVoltage.IsReady(); } }        
        /// <summary>
        /// With a test loaded, the raw mean goes through TestInfo.AddAmplifier with false, so
        /// reported current includes the amplifier; without a test the raw mean is returned.
        /// </summary>
        public virtual double AvgCurrent { get {
            if (this.BaseTestInfo != null)
            {
                return this.BaseTestInfo.AddAmplifier(BaseAvgCurrent.Mean, false);
            }
            return BaseAvgCurrent.Mean;
        } }
        public virtual double AvgInternalTempC { get { return BaseAvgInternalTemp.Mean; } }
        public virtual double AvgInternalTempF { get { return BaseAvgInternalTemp.Mean * 9.0 / 5.0 + 32.0; } }
        /// <summary>
        /// Converts the calibrated Fahrenheit value, for example 212 F to 100 C; values of 999 or
        /// more mark no probe and are passed through as 999.
        /// </summary>
        public virtual double AvgExternalTempC { get { double degF = AvgExternalTempF; return degF < 999.0 ? (degF - 32.0) * 5.0 / 9.0 : 999.0; } }

        /// <summary>
        /// Adds the per-unit TempCalibration from the device name list, when one exists for this
        /// serial, to the raw mean before Program.CalculateExtTemp converts it.
        /// </summary>
        public virtual double AvgExternalTempF { get {
            double temp = BaseAvgExternalTemp.Mean;
            if (Program.DeviceNames.getCBAFromSerial(SerialNumber) != null)
            {
                temp += Program.DeviceNames.getCBAFromSerial(SerialNumber).TempCalibration;
            }
            return Program.CalculateExtTemp(temp);
        } }

        /// <summary>
        /// Both this and AvgExternalTemp return the uncalibrated mean; OnPoll publishes it instead
        /// of Fahrenheit when Program.g_directTEMP is set.
        /// </summary>
        public virtual double AvgExternalTempRaw { get { return BaseAvgExternalTemp.Mean; } }
        public virtual double AvgExternalTemp { get { return BaseAvgExternalTemp.Mean; } }
        public virtual bool IsCurrentLimited { get { return false; } }

        /// <summary>
        /// The base engine offers only the default one-second rate, and so does the non-sub-second
        /// list below.
        /// </summary>
        public virtual string[] getValidSampleRates()
        {
            string[] ret = {DEFAULT_SAMPLE_RATE.ToString() + "s"};
            return ret;
        }
        public virtual string[] getNonSubSecondSampleRates() {
            string[] ret = { DEFAULT_SAMPLE_RATE.ToString() + "s" };
            return ret;
        }
        /// <summary>
        /// Any string containing "m" is read as milliseconds up to the first "m" ("500ms" gives
        /// 500); otherwise the text before "s" is read as seconds ("2s" gives 2000); without either
        /// letter Remove(-1) throws, and "0.5s" fails int.Parse.
        /// </summary>
        public static int SampleRateStringToMilli(string sr)
        {
            sr = sr.ToLower();
            int ret = 0;
            if (sr.Contains("m"))
            {
                sr = sr.Remove(sr.IndexOf('m'));
                ret = int.Parse(sr);
            }
            else
            {
                sr = sr.Remove(sr.IndexOf('s'));
                ret = MILLISECONDS_PER_SECOND * int.Parse(sr);
            }
            return ret;
        }
        /// <summary>
        /// Same parsing as the millisecond version but with double.Parse, so fractions work: "50ms"
        /// gives 0.05 and "1.5s" gives 1.5.
        /// </summary>
        public static double SampleRateStringToSeconds(string sr)
        {
            sr = sr.ToLower();
            double ret = 0;
            if (sr.Contains("m"))
            {
                sr = sr.Remove(sr.IndexOf('m'));
                ret = (double)(double.Parse(sr) / 1000.0);
            }
            else
            {
                sr = sr.Remove(sr.IndexOf('s'));
                ret = double.Parse(sr);
            }
            return ret;
        }
        /// <summary>
        /// Values of 1 or more keep seconds ("2" gives "2s"); smaller values are scaled to
        /// milliseconds (0.25 gives "250ms"), which the two parsers read back.
        /// </summary>
        public static string SampleRateSecondsToString(double sr)
        {
            string ret;
            if (sr >= 1)
            {
                ret = sr.ToString() + "s";
            }
            else
            {
                ret = (sr * 1000.0).ToString() + "ms";
            }
            return ret;
        }
        /// <summary>
        /// Compares in milliseconds against every listed rate, so with the base list only 1000 is
        /// valid.
        /// </summary>
        public bool isValidSampleRate(int rate)
        {
            bool ret = false;
            string[] possible = this.getValidSampleRates();
            foreach (string s in possible)
            {
                ret = ret || (rate == SampleRateStringToMilli(s));
            }
            return ret;
        }
        public bool isValidMinTime(double time, TestType test)
        {
            bool ret = false;
            ret = time >= this.getMinTime(test);
            return ret;
        }
        /// <summary>
        /// The amp argument and the test type do not change the base result.
        /// </summary>
        public virtual double getMinTime(TestType test, bool amp = false)
        {
            return MIN_TEST_TIME;
        }

        public void deleteLicense()
        {
        }
        #region Log File Methods
        protected abstract void OpenLog(string filename);
        protected abstract void WriteLog(object[] logData);
        /// <summary>
        /// Nulls the writer after closing it, so calling this again, as _TestStop does each time,
        /// does nothing.
        /// </summary>
        protected virtual void CloseLog()
        {
            if (BaseLogWriter != null)
            {
                BaseLogWriter.Close();
                BaseLogWriter.Dispose();
                BaseLogWriter = null;
            }
        }
        #endregion

        // Pause the current test (eventually)
        [MethodImpl(MethodImplOptions.Synchronized)]
        public virtual void TestPause()
        {
            TestPauseFlag = true;
        }
        /// <summary>
        /// Requires Started or Recovery and throws otherwise; on success it records the previous
        /// state, sets Paused, zeroes the current and opens the charger relays.
        /// </summary>
        protected virtual void _TestPause()
        {
            // The timestamp is taken before the state check, so it is overwritten even when the
            // call then throws.
            PausedTimeStamp = DateTime.Now;			//so we know how long our current measurement is paused for. Subtract this off of our elapsed time calc ( - paused time)
            if (BaseTestState != TestState.Started && BaseTestState != TestState.Recovery)
            {
                throw new System.ApplicationException("Test not started.");
            }
            if (BaseDevice == null)
            {
                // Unit is not connected!
                return;
            }
            BaseTestStatePrevious = BaseTestState;
            BaseTestState = TestState.Paused;
            BaseDevice.SetCurrent(0);
            // stop the charger from charging
            if (ParentPanel.Charger != null)
            {
                // SetChargerRelays(false) keeps the charger from charging while the test is
                // paused.
                ParentPanel.Charger.SetChargerRelays(false);
            }
        }

        // Stop the current test
        [MethodImpl(MethodImplOptions.Synchronized)]
        public virtual void TestStop()
        {
            TestStopFlag = true;
        }
        /// <summary>
        /// Runs on the polling thread via OnPoll; it marks the test Stopped with a zero target
        /// before talking to the device, so state is updated even when no device is connected.
        /// </summary>
        protected virtual void _TestStop()
        {
            BaseTestEndTime = System.DateTime.Now;
            BaseTestState = TestState.Stopped;
            BaseTargetCurrent = 0;
            // Device commands are sent only to a connected device; the charger safe mode, log
            // close and fan timer below run in every case.
            if (BaseDevice != null && BaseDevice.Connected)
            {
                BaseDevice.SetCurrent(0);
                BaseDevice.StopCurrent();
                // If they stop a test then they want it stopped, but it doesn't always stop right away (especially with PWMs, the power amps did not always set off.  So tell it to turn off several times.
                BaseDevice.StopCurrent();
                BaseDevice.StopCurrent();
                if (BaseDevice is IXMENEX.Device_Cygnal)
                {
                    ((IXMENEX.Device_Cygnal)BaseDevice).SwitchOff(32);
                }
                else if (BaseDevice is Device_USBxpress)
                {
                    // Power off the ventilator.
                    Device_USBxpress deviceUSBXpress = (Device_USBxpress)BaseDevice;
                    //send the safe mode three times in case the safe mode packet gets dropped
                    deviceUSBXpress.SwitchOff(32);
                    deviceUSBXpress.SwitchOn(128);
                    deviceUSBXpress.SwitchOn(128);
                    deviceUSBXpress.SwitchOn(128);
                    // Set the fan off.
                    deviceUSBXpress.SwitchOff(4);
                }
            }
            // put the charger in safe mode:
            if (ParentPanel != null && ParentPanel.Charger != null)
            {
                // Stop uses control value 2, while recovery uses 3, before entering safe mode.
                ParentPanel.Charger.ControlYellow = 2;
                ParentPanel.Charger.SafeMode();
            }
            // The stop time becomes the fan's last-run time and the timer starts at one-second
            // ticks, so OnFanTimerTick can switch the fan off 180 seconds later.
            CloseLog();
            BaseLastFanRunTime = System.DateTime.Now;
            BaseFanTimer.Change(MILLISECONDS_PER_SECOND, MILLISECONDS_PER_SECOND);
        }
        #endregion

        #region Timer Handling
        private void m_FanTimer_Tick(object state) { OnFanTimerTick(); }
        /// <summary>
        /// Skipped for AMP2PC engines and when Fan reads false; the fan is switched off only while
        /// stopped or during a ChargeMonitor test, and only 180 s after BaseLastFanRunTime, when
        /// the timer is also cancelled.
        /// </summary>
        protected virtual void OnFanTimerTick()
        {
            if (GetType() != typeof(EngineAMP2PC))
            {
                if (Fan)
                {
                    // Short-circuit order matters: BaseTestInfo is dereferenced only when the
                    // state is not Stopped.
                    if (BaseTestState == TestState.Stopped || BaseTestInfo.TypeData.Type == TestType.ChargeMonitor)
                    {
                        if (DateTime.Now >= BaseLastFanRunTime.AddSeconds(180.0))
                        {
                            if (BaseDevice != null && BaseDevice.Connected)
                            {
                                BaseDevice.SwitchOff(4);
                            }
                            BaseFanTimer.Change(-1, -1);
                        }
                    }
                }
            }
        }
        private void m_IdentifyTimer_Tick(object state) { OnIdentifyTimerTick(); }
        /// <summary>
        /// Called every 250 ms; because of the post-increment, ticks seeing counts 0 to 9 toggle a
        /// light, and the eleventh tick restores the device's normal light value and cancels the
        /// timer, about 2.75 s in all.
        /// </summary>
        protected virtual void OnIdentifyTimerTick()
        {
            try
            {
                if (BaseIdentifyCount++ >= 10)
                {
                    // We're done.  Return lights to their proper states.
                    BaseIdentifyCount = 0;
                    BaseIdentifyTimer.Change(-1, -1);
                    if (BaseDevice is Device_Cygnal)
                    {
                        BaseDevice.SwitchOn(8);
                    }
                    else if (BaseDevice is Device_USBxpress)
                    {
                        BaseDevice.SwitchOn(8);
                    }
                    else if (BaseDevice is DeviceMPUSB)
                    {
                        BaseDevice.SwitchOn(255);
                    }
                    else if (BaseDevice is DeviceAMP2PC)
                    {
                        BaseDevice.SwitchOn(16);
                    }
                }
                else
                {
                    // Each device family toggles its indicator against the current Led0 or Led1
                    // reading, so the light flips state on every tick.
                    if (BaseDevice is Device_Cygnal)
                    {
                        if (Led0)
                        {
                            BaseDevice.SwitchOff(8);
                        }
                        else
                        {
                            BaseDevice.SwitchOn(8);
                        }
                    }
                    else if (BaseDevice is Device_USBxpress)
                    {
                        if (Led0)
                        {
                            BaseDevice.SwitchOff(8);
                        }
                        else
                        {
                            BaseDevice.SwitchOn(8);
                        }
                    }
                    else if (BaseDevice is DeviceMPUSB)
                    {
                        if (Led0)
                        {
                            BaseDevice.SwitchOff(8);
                        }
                        else
                        {
                            BaseDevice.SwitchOn(8);
                        }
                    }
                    else if (BaseDevice is DeviceAMP2PC)
                    {
                        if (Led1)
                        {
                            BaseDevice.SwitchOff(16);
                        }
                        else
                        {
                            BaseDevice.SwitchOn(16);
                        }
                    }
                }
            }
            catch (Exception ex) {Program.g_Logger.DebugWriteLine(ErrorLevel.ERROR,ex.StackTrace);}
        }
        #endregion

        #region Thread Methods
        /// <summary>
        /// Backdating the start by one second makes the first interval index non-zero, for example
        /// 1 with a 1000 ms sample interval, so the very first packet differs from lastInterval 0
        /// and is processed.
        /// </summary>
        public override void Start()
        {
            mTmStart = DateTime.Now.AddSeconds(-1.0);
            mTmLastRead = DateTime.Now;
            base.Start();
        }
        public override void Stop()
        {
            base.Stop();
        }
        #endregion
        #region Test Actions
        public virtual void Pause(bool set)
        {
        }

        /// <summary>
        /// Resetting the count restarts a blink sequence that is already running instead of
        /// extending it.
        /// </summary>
        public virtual void Identify()
        {
            if (BaseIdentifyTimer == null)
            {
                BaseIdentifyTimer = new Timer(m_IdentifyTimer_Tick);
            }
            BaseIdentifyCount = 0;
            BaseIdentifyTimer.Change(250, 250);
        }
        /// <summary>
        /// Requests are handled first in the order stop, start, pause, recovery, so a stop and a
        /// start queued together leave the new test starting; BaseDevice must be set because it is
        /// read without a null check.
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
            // check if data is available from the device
            if (BaseDevice.BytesAvailable())
            {
                mTmLastRead = System.DateTime.Now;
                // Packets arrive every second
                // All CBA engines have this method
                CBAPacket rptReceiveData = (CBAPacket)BaseDevice.ReadState();

                // CBA engines always send packets when they unblock
                if (rptReceiveData == null) { return; }

                // Packets are processed only when the integer interval index changes: with a 1000
                // ms interval, 2.4 s and 2.9 s after mTmStart both give 2, so only the first
                // packet in that window is used.
                currentInterval = (int)((double)(System.DateTime.Now - mTmStart).TotalMilliseconds / BaseSampleInterval);
                if (lastInterval != currentInterval)
                {
                    // after many intervals go in and reset the start time
                    if (currentInterval > 1000000)
                    {
                        mTmStart = System.DateTime.Now;
                        lastInterval = currentInterval - 1000000;
                    }
                    else
                    {
                        lastInterval = currentInterval;
                    }
                    // Update decodes the packet into the rolling averages before feedback runs, so
                    // the PID always works on the latest averages.
                    Update(rptReceiveData);
                    if (BaseTestState == TestState.Started)
                    {
                        UpdateCurrentFeedback();
                    }
                    // The published sample uses whole elapsed seconds and rounds voltage, current
                    // and temperature to three decimals.
                    if (TestHasBeenUnpaused == false)
                    {
                        if (System.DateTime.Now >= BaseTestStartTime)
                        {
                            // elapsed seconds, configured sample rate
                            System.TimeSpan tmTestElapsedTime = System.DateTime.Now - BaseTestStartTime;
                            // Truncation means elapsed seconds advance only at whole-second
                            // boundaries of the test clock.
                            long seconds = (long)tmTestElapsedTime.TotalSeconds;
                            long tmSinceLastRecord = (long)(System.DateTime.Now - BaseLastRecordTime).TotalMilliseconds;
                            if (BaseTestElapsedSeconds != seconds)
                            {
                                BaseTestElapsedSeconds = seconds;
                            }
                            // This second gate works in wall-clock milliseconds since the last
                            // published sample, separate from the interval index above.
                            if (tmSinceLastRecord >= BaseSampleInterval)
                            {
                                BaseLastRecordTime = DateTime.Now;
                                // Pass the data values to our OnDataCollected event just like the generic controller does.
                                if (BaseParent != null)
                                {
                                    // elapsedSeconds, voltage, current, temp
                                    TestInfo.CBASample  btcData = new TestInfo.CBASample(this.TestElapsedSeconds,
                                                                                    System.Math.Round(this.AvgVoltage, 3), System.Math.Round(this.AvgCurrent, 3),
                                                                                    Program.g_directTEMP ? System.Math.Round(this.AvgExternalTempRaw, 3) : System.Math.Round(this.AvgExternalTempF, 3));
                                    // internalTempF, internalTempC, externalTempC, externalTempRaw, addSetpoints, samples
                                    SecondaryData scndData = new SecondaryData(this.AvgInternalTempF, this.AvgInternalTempC, this.AvgExternalTempC, AvgExternalTempRaw, BaseTestState == TestState.Started, ManySetpointsSamples);
                                    // The panel receives the primary reading plus secondary
                                    // temperatures, whether setpoints should be added (true only
                                    // while Started) and the setpoint list.
                                    BaseParent.updateStateInvoke(this, btcData, scndData);
                                }
                            }
                        }
                    }
                    else
                    {
                        // we have just unpaused, clear our rolling averages so we dont have bad data for 10 seconds
                        BaseAvgVoltage.Clear();
                        BaseAvgCurrent.Clear();
                        BaseAvgExternalTemp.Clear();
                        BaseAvgInternalTemp.Clear();
                        TestHasBeenUnpaused = false;
                    }
                    // Both limits are checked after every processed packet while the state is not
                    // Stopped; both can fire on the same poll.
                    if (BaseTestState != TestState.Stopped)
                    {
                        // Without a panel, TestStop only sets the flag, so the stop itself happens
                        // on the next poll.
                        if (AvgInternalTempC >= 65.0)
                        {
                            if (BaseParent != null)
                            {
                                BaseParent._StopTest(StopReasons.InternalTemp);
                            }
                            else
                            {
                                TestStop();
                            }
                        }
                        // The battery limit applies only when enabled in settings and a probe
                        // reads below the 999 sentinel.
                        if (Program.g_AppSettings.TempLimit && IsTempProbeConnected() && AvgExternalTempC >= Program.g_AppSettings.TempLimitC)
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
            else // no data available
            {
                // Time since the last poll that found data; the panel is told on every empty poll.
                double tmElapsed = (System.DateTime.Now - mTmLastRead).TotalMilliseconds;
                if (BaseParent != null)
                {
                    BaseParent.SetPollingStalled(tmElapsed);
                }
                // Disconnect timeout (bypass with program arg)
                if (!Program.g_DisableCBATimeout && tmElapsed > 2500.0)
                {
                    // More than 2.5 s without data disconnects unless the program argument turned
                    // the timeout off.
                    this.Disconnect();
                }
            }
           
        }
        /// <summary>
        /// Each step is guarded by one try block, so an exception skips the remaining steps but
        /// base.OnShutdown still runs.
        /// </summary>
        protected override void OnShutdown()
        {
           try {
              if (BaseDevice != null && BaseDevice.Connected)
              {
                 BaseDevice.Disconnect();
              }
              if (this.TestState != TestState.Stopped)
              {
                 Program.g_Logger.WriteLine("OnShutdown Disconnected");
                 this.ParentPanel._StopTest(StopReasons.Disconnected);
              }
              if (Program.g_frmMain != null)
              {
                 Program.g_frmMain.EngineDisconnected();
              }
           } catch (Exception ex) { Program.g_Logger.WriteLine(ErrorLevel.ERROR, ex.StackTrace); }
           // Always runs, even after an exception above.
           base.OnShutdown();
        }
        #endregion

        /// <summary>
        /// Interval index of the last processed packet; OnPoll compares currentInterval against it.
        /// </summary>
        private int lastInterval = 0;

        private int currentInterval = 0;
        /// <summary>
        /// A zero target sets the device current to 0 directly; otherwise a relative change over 2%
        /// resets the PID and its delay window and starts again from SetDischargeCurrent's pulse
        /// width, and the PID then adjusts from that base.
        /// </summary>
        private void UpdateCurrentFeedback_SetCurrentAndFeedback(double a)
        {
            if (a == 0.0)
            {
                BaseDevice.SetCurrent(0);
            }
            else
            {
                // The change is relative to the new target: going from 10 A to 10.1 A gives about
                // 0.0099 and keeps the PID state, while 10 A to 10.5 A gives about 0.048 and
                // resets it.
                double relchange = Math.Abs(a - this.LastBaseTargetCurrent) / a;
                if (relchange > 0.020f)
                {
                    //reset pid error and set init pw setting when the changein relative current is
                    //more than 2 percent.
                    BasePid.Reset();
                    BasePIDDelayStart = DateTime.Now;
                    // Starting from 34, the floor AdjustCurrentFeedback enforces, gives
                    // SetDischargeCurrent a known base; whatever value it leaves becomes
                    // BaseInitialPulseWidth.
                    this.BasePulseWidthSetting = 34;
                    SetDischargeCurrent(a);
                    BaseInitialPulseWidth = BasePulseWidthSetting;
                }
                //have PID adjust up or down from new pw base init setting
                AdjustCurrentFeedback(a);
            }
            // Stored for zero and non-zero targets alike, so the next call compares against this
            // value.
            LastBaseTargetCurrent = a;
        }
        // Update feedback controls for target current (if applicable).
        protected virtual void UpdateCurrentFeedback()
        {
            // Called only while Started; post-monitoring returns before any current is set, and
            // each test type converts its load into a device-side current target.
            if (this.BaseTestInfo.TypeData.isInPostMonitoring)
            {
                return;
            }
            // Types not listed here get no feedback on this poll.
            switch (BaseTestInfo.TypeData.Type)
            {
                // Discharge: PID to target
                case TestType.Discharge:
                case TestType.ChargeDischarge: 
                case TestType.QuickTest:
                case TestType.TimedDischarge:
                    if (this.BaseTestInfo.TypeData.isInPostMonitoring)
                    {
                        // Shut off the current
                        AdjustCurrentFeedback(0.0);
                        break;
                    }
                    // Dynamic discharge
                    if (BaseTargetCurrent > 0.0) { AdjustCurrentFeedback(BaseTargetCurrent); }
                    break;
                case TestType.DutyCycle:
                    TestInfo.DutyCycleTestTypeData dutyCycleData = (TestInfo.DutyCycleTestTypeData)BaseTestInfo.TypeData;
                   // Find the current 'step', then calculate and feedback the current too.
                    double cyclingStep = (BaseTestElapsedSeconds) % (dutyCycleData.PeriodOn + dutyCycleData.PeriodOff);
                    if (cyclingStep < dutyCycleData.PeriodOn)
                    {
                        switch (dutyCycleData.LoadType)
                        {
                            case ParamType.Current:
                                this.LastBaseTargetCurrent = dutyCycleData.Load;
                                break;
                            case ParamType.Resistance:
                                this.LastBaseTargetCurrent = AvgVoltage / dutyCycleData.Load;
                                break;
                            case ParamType.Power:
                                this.LastBaseTargetCurrent = dutyCycleData.Load / AvgVoltage;
                                break;
                        }
                        // Dividing by the amplifier gain turns the load-side current into the
                        // current the device itself must draw.
                        this.LastBaseTargetCurrent /= TestInfo.GetAmplifierGain(this.BaseTestInfo.PowerAmpType);
                        AdjustCurrentFeedback(this.LastBaseTargetCurrent);
                    }
                    else if (cyclingStep >= dutyCycleData.PeriodOn)
                    {
                        // The off phase drives the PID toward zero current instead of switching
                        // the device off.
                        this.LastBaseTargetCurrent = 0.0f;
                        AdjustCurrentFeedback(this.LastBaseTargetCurrent);
                    }	
                    break;
                case TestType.ConstantPower:
                    // BaseTargetPower is the fixed watt target; AdjustPowerFeedback turns it into
                    // current using the present average voltage.
                    AdjustPowerFeedback(BaseTargetPower);
                    break;
                case TestType.ConstantResistance:
                    // The resistance comes from the ConstantResistance type data on every poll.
                    AdjustResistanceFeedback((System.Double)((TestInfo.ConstantResistanceTestTypeData)this.BaseTestInfo.TypeData).Resistance);
                    break;
                case TestType.MultipleDischarge:
                    DateTime Now = System.DateTime.Now;
                    System.TimeSpan tmTestElapsedTime = Now - BaseTestStartTime;
                    // The schedule is looked up at wall-clock seconds since BaseTestStartTime, not
                    // the truncated BaseTestElapsedSeconds.
                    double current = ((TestInfo.MultipleDischargeTestTypeData)this.BaseTestInfo.TypeData).CurrentForTime((double)tmTestElapsedTime.TotalSeconds);

                    current /= TestInfo.GetAmplifierGain(this.BaseTestInfo.PowerAmpType);

                    UpdateCurrentFeedback_SetCurrentAndFeedback(current);

                    break;
                case TestType.Dynamic:
                    //make sure the data we need exist
                    TestInfo.DynamicTestTypeData dynTest = this.BaseTestInfo.TypeData as TestInfo.DynamicTestTypeData;
                    // Stays 0 when the type data is not dynamic, so the helper then sets the
                    // device current to 0.
                    double current2 = 0;
                    if (dynTest != null)
                    {
                        // try the typed current first
                        if (dynTest.ManualCurrent == true)
                        {
                            // A manual current takes priority over the load type; like every
                            // branch here, it is then divided by the amplifier gain.
                            current2 = dynTest.Current;
                        }
                        else
                        {
                            switch (dynTest.LoadType)
                            {
                                case ParamType.Current:
                                    // if the manual current box does not have a valid value, then use the option selected
                                    current2 = dynTest.getCurrentLoad();
                                    break;
                                case ParamType.Power:
                                    current2 = dynTest.getCurrentLoad() / this.AvgVoltage;
                                    break;
                                case ParamType.Resistance:
                                    current2 = this.AvgVoltage / dynTest.getCurrentLoad();
                                    break;
                            }
                        }
                        current2 /= TestInfo.GetAmplifierGain(this.BaseTestInfo.PowerAmpType);
                    }
                    UpdateCurrentFeedback_SetCurrentAndFeedback(current2);

                    break;
            }
        }

        /// <summary>
        /// Uses the same 999 °F sentinel that AvgExternalTempC passes through.
        /// </summary>
        public virtual bool IsTempProbeConnected()
        {
            return AvgExternalTempF < 999.0;
        }

        public virtual byte[] VersionInfo()
        {
            // Order is major, minor, module; VersionString reads only the first two bytes.
            byte[] ret = new byte[3];
            ret[0] = BaseMajorVersion;
            ret[1] = BaseMinorVersion;
            ret[2] = BaseModuleVersion;
            return ret;
        }
        public static string VersionString(byte[] versionBytes)
        {
            return VersionString(versionBytes, true);
        }
        public static string VersionString(byte[] versionBytes, bool hideHardwareInfo)
        {
            // Minor is zero-padded to two digits, so bytes 4 and 5 give "4.05" and 4 and 12 give
            // "4.12".
            string versionString = versionBytes[0].ToString() + "." + versionBytes[1].ToString().PadLeft(2, '0');
            return versionString;
        }
        public virtual string VersionString()
        {
            return VersionString(this.VersionInfo());
        }
        public virtual string VersionString(bool hideHardwareInfo)
        {
            return VersionString(this.VersionInfo(), hideHardwareInfo);
        }
        /// <summary>
        /// Uses the rolling mean current and the per-serial current offset, given in thousandths
        /// and divided by 1000, to form the error; the PID output is added to the initial pulse
        /// width, floored at 34 and sent only when its whole-number value changes.
        /// </summary>
        protected virtual void AdjustCurrentFeedback(double targetCurrent, bool doInitialDelay = true)
        {
            double current = BaseAvgCurrent.Mean;
            double target = targetCurrent;
            double offset = 0;
            double differential;

            // Adjust current and target if the shunt has been characterized.
            // This way the pid algorithm can pretend the shunt doesn't even exist.
            if (Program.DeviceNames.getCBAFromSerial(SerialNumber) != null)
            {
                offset = Program.DeviceNames.getCBAFromSerial(SerialNumber).CurrentOffset / 1000.0;
                current += offset;
                target += offset;
            }
            differential = target - current;

            // for initial PID calms except for COINs which invariably have minimum currents
            // under 1mA because of the 100 ohm sense resistor
            // do the delay thing.
            if (doInitialDelay)
            {
                // For 5 s after a reset of BasePIDDelayStart, a zero error is fed to the PID when
                // the delay is enabled.
                if ((DateTime.Now - BasePIDDelayStart).TotalMilliseconds < 5000.0)
                {
                    differential = 0.0f;
                }
            }
            // The floor of 34 applies to both the sent and the stored value, and the ushort cast
            // truncates, so 120.9 becomes 120.
            double pw = BasePulseWidthSetting;
            // PID voodoo
            pw = BaseInitialPulseWidth + BasePid.UpdatePID(differential, (current - offset));
            // can't send less than 30 or so to device, but no harm setting our internal PW variable to 0.
            pw = Math.Max(34, pw);
            // convert back to round-to-lower int for comparison below
            ushort uintpw = (System.UInt16)(pw);

            // With a stored setting of 120.7 and a new value of 120.9, both truncate to 120 and
            // nothing is sent; 121.2 gives 121 and is sent.
            if (((ushort)BasePulseWidthSetting) != uintpw)
            {
                // SetCurrent is ushort!
                BaseDevice.SetCurrent(uintpw);
                BasePulseWidthSetting = pw;
                // The target is recorded only when a new pulse width goes out, so
                // BaseTargetCurrent can lag behind the requested target.
                BaseTargetCurrent = targetCurrent;
            }
        }

        /// <summary>
        /// Current target is V/R divided by the amplifier gain: 12 V across a 3 Ω target with gain
        /// 1 asks for 4 A.
        /// </summary>
        protected virtual void AdjustResistanceFeedback(double targetResistance)
        {
            //need to take voltage and find current by dividing the voltage by the resistance
            double current = BaseAvgCurrent.Mean;
            double target = this.AvgVoltage / targetResistance;
            target /= TestInfo.GetAmplifierGain(this.BaseTestInfo.PowerAmpType);

            UpdateCurrentFeedback_SetCurrentAndFeedback(target);
        }
        protected virtual void AdjustPowerFeedback(double targetPower)
        {
            double current = BaseAvgCurrent.Mean;

            // Current target is P/V, for example 50 W at 12.5 V gives 4 A, with no amplifier
            // division in this method.
            double target = targetPower / this.AvgVoltage;
            UpdateCurrentFeedback_SetCurrentAndFeedback(target);
        }

        /// <summary>
        /// With no test loaded, the cutoff is never reported as reached.
        /// </summary>
        public virtual bool IsVoltageBelowCutoff()
        {
            if (BaseTestInfo == null)
            {
                return false;
            }
            return AvgVoltage <= BaseTestInfo.TestCutoffVolts;
        }
        /// <summary>
        /// A cutoff strictly between 0.1 V and 1.1 V, for example 0.9 V, lowers the zero threshold
        /// to 0.1 V; any other cutoff uses 0.5 V.
        /// </summary>
        public virtual bool IsVoltageZero()
        {
            if (BaseTestInfo == null)
            {
                return false;
            }
            if (BaseTestInfo.TestCutoffVolts < 1.1 && BaseTestInfo.TestCutoffVolts > 0.1)
            {
                return AvgVoltage <= 0.1;
            }
            return AvgVoltage <= 0.5;
        }

        /// <summary>
        /// Two parallel queues kept in step: each add enqueues one voltage and one current, so
        /// callers must dequeue them in pairs to keep them aligned.
        /// </summary>
        public class Samples_Buffer {
            private Queue RecentSamplesVoltage;
            private Queue RecentSamplesCurrent;
            private CBAEngine eng;

            public Samples_Buffer(CBAEngine engine)
            {
                eng = engine;
                RecentSamplesVoltage = new Queue();
                RecentSamplesCurrent = new Queue();
            }
            public void clear()
            {
                RecentSamplesVoltage.Clear();
                RecentSamplesCurrent.Clear();
            }
            /// <summary>
            /// Returns false and drops the pair once ten pairs are held; the engine's BaseTestInfo
            /// must be set, since the current is stored with the amplifier applied.
            /// </summary>
            public bool add(double voltage, double current)
            {
                if (this.size() < 10)
                {
                    RecentSamplesVoltage.Enqueue(voltage);
                    RecentSamplesCurrent.Enqueue(eng.BaseTestInfo.AddAmplifier(current));
                    return true;
                }
                return false;
            }
            /// <summary>
            /// Queue.Dequeue throws InvalidOperationException when the queue is empty, so check
            /// size first.
            /// </summary>
            public double getVoltage()
            {
                return (double)RecentSamplesVoltage.Dequeue();
            }
            public double getCurrent()
            {
                return (double)RecentSamplesCurrent.Dequeue();
            }
            /// <summary>
            /// Counts the current queue only, which equals the voltage count as long as dequeues
            /// are paired.
            /// </summary>
            public int size()
            {
                return RecentSamplesCurrent.Count;
            }

        }
        public enum VRange
        {
            VRange_5V = 0,
            VRange_10V = 1,
            VRange_50V = 2
        }
    }
}

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Data.SqlClient;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using System.Diagnostics;
using C1.Win.C1Chart;
using C1.Win.C1Command;
using System.Drawing.Drawing2D;
using System.Runtime.ExceptionServices;
using System.Globalization;
using System.Security.Cryptography;
namespace IXMENEX
{
    internal partial class FrmCBAPanel : C1.Win.C1Command.C1DockingTabPage
    {
        /// <summary>
        /// Increments a test string with a digit
        /// If the testString currently contains a digit > 0, increment that
        /// else, add a space and a "2" to the testString
        /// </summary>
        /// <param name="oldString">string to be incremented</param>
        /// <returns>incremented string</returns>
        private static string _IncTestName(string oldString)
        {
            // Examples: "Run 3" -> "Run 4", "Run 0" -> "Run 1", "Run" -> "Run 2", "Run A" -> "Run
            // A 2". A trailing space yields an empty last word, so "Run " -> "Run  2". A null
            // string throws.
            string newString = oldString;
            int s = oldString.LastIndexOf(' ');
            if (s != -1)
            {
                s++;
                string data = oldString.Remove(0, s);
                int number;
                // Negative numbers parse too ("Run -1" -> "Run 0"); a number too large for int
                // fails and gets " 2" appended instead.
                bool isInt = int.TryParse(data, out number);
                if (isInt)
                {
                    number++;
                    // Remove(s) keeps the space, so only the number is replaced.
                    newString = oldString.Remove(s);
                    newString += number.ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    newString += " 2";
                }
            }
            else
            {
                newString += " 2";
            }

            return newString;
        }
        /// <summary>
        /// The float literal widens to a double a little above 0.001, not exactly 0.001.
        /// </summary>
        public static double Epsilon = 1e-3f;

        private static readonly BatteryModelCharacteristics SHADOW_MODEL_LEAD = new BatteryModelCharacteristics()
        {
            CellVoltage = 2.13,
            VariationLow = 21.0,
            VariationHigh = 4.0,

            LoadEffectA = 0.0,
            LoadEffectB = 12.5,
            DischargeSlope = .12,

            DepletionPointA = 88.0,
            DepletionPointB = 105.0,

            DepletionShapeA = 2.0,
            DepletionShapeB = 0.0,
            DepletionShapeC = 55.0,
            DepletionShapeD = 0.0,
        };
        private static readonly BatteryModelCharacteristics SHADOW_MODEL_LITHIUM = new BatteryModelCharacteristics()
        {
            CellVoltage = 3.6,
            VariationLow = 15.0,
            VariationHigh = 2.0,

            LoadEffectA = 7.230,
            LoadEffectB = 8.386,
            DischargeSlope = .04789,

            DepletionPointA = 92.0,
            DepletionPointB = 21.0,

            DepletionShapeA = 3.0,
            DepletionShapeB = 0.90,
            DepletionShapeC = 35.0,
            DepletionShapeD = 20.0,
        };
        private static readonly BatteryModelCharacteristics SHADOW_MODEL_NICKLE = new BatteryModelCharacteristics()
        {
            CellVoltage = 1.2,
            VariationLow = 15.0,
            VariationHigh = 2.0,

            LoadEffectA = 0.0,
            LoadEffectB = 3.0,
            DischargeSlope = .05,

            DepletionPointA = 90.0,
            DepletionPointB = 55.0,

            DepletionShapeA = 3.0,
            DepletionShapeB = 0.90,
            DepletionShapeC = 35.0,
            DepletionShapeD = 20.0,
        };
        /// <summary>
        /// Checks the charger load once per second and stops the test when:
        /// - min charge amps is enabled; and
        /// - charger load has been above threshold for 3 seconds; and
        /// - charger load then stays below threshold for longer than the ignore time
        /// </summary>
        /// <param name="underAboveThresholdSW">
        /// stopwatch to track the 1 second check interval
        /// created when null, cleared after each check
        /// </param>
        /// <param name="aboveMinThreshold">
        /// counter to track how long load has been above minimum threshold
        /// incremented at 1 second intervals
        /// </param>
        /// <param name="ignoreTimeCounter">
        /// counter to track how long load has been below minimum threshold
        /// (only used if minimum load has been previously exceeded)
        /// </param>
        /// <param name="minChargeAmpsEnabled">enable min charge amps feature to prevent prematurely ending CBA test</param>
        /// <param name="minChargeCurrent">minimum charge current required to end test prematurely</param>
        /// <param name="ignoreTime">length of time (in seconds) to ignore minimum charge requirements</param>
        private void CheckMinChargeCurrent(ref StopwatchExt underAboveThresholdSW,
                        ref int aboveMinThreshold,
                        ref int ignoreTimeCounter,
                        bool minChargeAmpsEnabled,
                        double minChargeCurrent,
                        int ignoreTime)
        {
            if (Charger != null)
            {
                TimeSpan timer;

                // On the first call the stopwatch is created with a zero time, so no check runs
                // until a later call finds a full second elapsed.
                if (underAboveThresholdSW != null)
                { timer = underAboveThresholdSW.Elapsed; }
                else
                {
                    underAboveThresholdSW = StopwatchExt.StartNew();
                    timer = new TimeSpan(0);
                }
                // Counters advance once per completed interval, not per call, so they count
                // seconds only if this is called at least once a second.
                if (timer.TotalSeconds >= 1)
                {
                    // This runs before this tick's increment below, so stop checks begin on the
                    // tick after the count first reaches 3.
                    if (minChargeAmpsEnabled && aboveMinThreshold >= 3)    // Iff enabled && exceeded 3-sec threshold once
                    {
                        if (Charger.Load < minChargeCurrent)               // Charger load is not above threshold
                        {
                            // The counter must go past ignoreTime, so with ignoreTime = 5 the stop
                            // reason is set on the 6th consecutive low tick.
                            if (++ignoreTimeCounter > ignoreTime)          // Ignore Time limit expired
                            {
                                Program.g_Logger.WriteLine(ErrorLevel.INFO,
                                    string.Format("Stopped test due to charger load {0}A < specified {1}A", Charger.Load, minChargeCurrent));
                                _stopTestReason = StopReasons.ChargedBattery;
                            }
                        }
                        else
                        {
                            ignoreTimeCounter = 0;                          // Charger load goes over threshold reset counter
                        }
                    }
                    // A load exactly equal to the minimum counts as neither above nor below: it
                    // does not increment here, but it does reset ignoreTimeCounter above.
                    if (Charger.Load > minChargeCurrent)                    // Track_How long > 3 consecutive seconds
                    {
                        aboveMinThreshold++;
                    }
                    else if (aboveMinThreshold < 3)                         // Reset iff not yet crossed threshold (to begin tracking again)
                    {
                        aboveMinThreshold = 0;
                    }
                    // Start the next interval. Because the read above already restarted the inner
                    // stopwatch, the next check comes at least one second after that read.
                    underAboveThresholdSW.Clear();
                }
            
            }
        }
        /// <summary>
        /// Helper Class to wrap and make Stopwatch Clearable
        /// </summary>
        private class StopwatchExt
        {
            private Stopwatch mStopwatch;
            private TimeSpan mTimespan;

            /// <summary>
            /// Private so that instances are only made through StartNew, which starts the inner
            /// stopwatch.
            /// </summary>
            private StopwatchExt()
            {
                mTimespan = new TimeSpan(0);
                mStopwatch = new Stopwatch();
            }

            ~StopwatchExt()
            {
                mStopwatch = null;
            }

            public static StopwatchExt StartNew()
            {
                StopwatchExt stopwatch = new StopwatchExt();
                stopwatch.mStopwatch.Start();
                return stopwatch;
            }

            private TimeSpan getElapsed()
            {
                // Each read adds the running time to the stored total and restarts the inner
                // stopwatch. Reads therefore never count the same time twice, but this getter
                // changes state on every call.
                mTimespan = mTimespan + mStopwatch.Elapsed;
                mStopwatch.Reset();
                mStopwatch.Start();
                return mTimespan;
            }

            public TimeSpan Elapsed
            {
                get
                {
                    return getElapsed();
                }
            }

            public void Clear()
            {
                // Only the stored total is zeroed; the inner stopwatch keeps running from the last
                // Elapsed read, so time since that read counts toward the next interval.
                mTimespan = new TimeSpan(0);
            }
        }



        /// <summary>
        /// Used by to hold a txt string to be passed through the various events involved with drag and drop of a Test,
        /// and also to hold the source panel and type to prevent circular dragging within the same panel/type.
        /// </summary>
        public class TestDragDropInfo
        {
            private readonly FrmCBAPanel _sourceCBAPanel;
            private readonly TestInfo _sourceTest;
            private readonly TestType _sourceType;

            public TestDragDropInfo(FrmCBAPanel sourceCBAPanel, TestType sourceType, TestInfo sourceTest)
            {
                _sourceCBAPanel = sourceCBAPanel;
                _sourceType = sourceType;
                _sourceTest = sourceTest;
            }

            public FrmCBAPanel SourcePanel
            {
                get
                {
                    return _sourceCBAPanel;
                }
            }

            public TestType SourceType
            {
                get
                {
                    return _sourceType;
                }
            }

            public TestInfo SourceTest
            {
                get
                {
                    return _sourceTest;
                }
            }
        }

        private class BatteryModelCharacteristics
        {
            public double CellVoltage;
            public double VariationLow;
            public double VariationHigh;

            public double LoadEffectA;
            public double LoadEffectB;
            public double DischargeSlope;

            public double DepletionPointA;
            public double DepletionPointB;

            public double DepletionShapeA;
            public double DepletionShapeB;
            public double DepletionShapeC;
            public double DepletionShapeD;

            /// <summary>
            /// Returns the shared static models, not copies; the fields are public and writable, so
            /// a change made through the result affects every later caller. Returns null for Other
            /// and any type not listed.
            /// </summary>
            public static BatteryModelCharacteristics From(BatteryType batteryType)
            {
                switch (batteryType)
                {
                    case BatteryType.LeadAcid:
                    case BatteryType.AbsorbentGlassMat:
                        return SHADOW_MODEL_LEAD;
                    case BatteryType.NiCd:
                    case BatteryType.NiMh:
                    case BatteryType.NickelZinc:
                        return SHADOW_MODEL_NICKLE;
                    case BatteryType.LiIon:
                    case BatteryType.LiPoly:
                    case BatteryType.LiFePO4:
                    case BatteryType.LiMnO2:
                    case BatteryType.NaIon:
                    case BatteryType.LiNiCoAlO2:
                        return SHADOW_MODEL_LITHIUM;

                    case BatteryType.Other:
                    default:
                        return null;
                }

            }
        }
        public delegate void BaseUpdateStateInvoker(CBAEngine eng, TestInfo.CBASample sample, SecondaryData temp);

        private delegate void TestCompletedInvoker(StopReasons stopReson);

        private delegate void TestStateInvoker(Object Sender, EventArgs e);

        private delegate void NewTestInvoker(bool handsFree, bool midCycle);

        private delegate void UpdateStateInvoker(double voltage, double current,
                                                 TestInfo.CBASample lastSample, TestInfo.CBASample sample, double[] cells,
                                                 double internalTempC, double internalTempF, double externalTempC, double externalTempF,
                                                 ref EngineUpdateState updateState);

        public delegate void TestStopInvoker(StopReasons stopReason);

        private delegate void TestTimeStatusInvoker(long seconds);

        private delegate void changePauseButton(Image image);

        private class ExpectedShadowState
        {
            public bool Enabled { get; set; }
            public int ShadowIndex { get; set; }
            public double MinX { get; set; }
            public double MaxX { get; set; }
        }
        /// <summary>
        /// State info for updating the CBA chart and meters.
        /// </summary>
        private class EngineUpdateState
        {
            public CBAEngine Engine;
            public TestInfo TestInfo;
            public double lastVoltage = 0.0;
            public double AvgExternalTempC = 0.0;
            public double AvgInternalTempC = 0.0;
            public double NextSampleTime = 0.0;
            public double LastTime = 0.0;

            public static EngineUpdateState Find(CBAEngine eng, EngineUpdateState[] updateStates)
            {
                EngineUpdateState rv;

                TryFind(eng, updateStates, out rv);

                return rv;
            }
            /// <summary>
            /// Returns the first entry whose Engine == eng. A null array or null element throws;
            /// when nothing matches, outUpdateState is null, which is also what Find returns.
            /// </summary>
            public static bool TryFind(CBAEngine eng, EngineUpdateState[] updateStates, out EngineUpdateState outUpdateState)
            {
                outUpdateState = null;

                foreach (var us in updateStates)
                    if (eng == us.Engine)
                    {
                        outUpdateState = us;
                        return true;
                    }

                return false;
            }

        }

        private class StatusDataFieldsVisible
        {
            public bool amphrVisible;
            public bool wattHrVisible;
            public bool currentVisible;
            public bool current2Visible;
            public bool wattVisible;
            public bool temperatureVisible;
            public bool resistanceVisible;
            public bool cyclesVisible;
            public bool voltDropVisible;
            public bool maxWattageVisible;
            public bool ampAtMaxWattVisible;
        }
    }
}

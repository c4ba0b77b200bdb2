/*
 * Builds and toggles a shaded band on the chart that shows the voltage range a battery model
 * predicts for the latest test under constant-current discharge, and adds small event handlers,
 * chart accessors and cleanup. ModelExpectedRangeAndShadow checks that test, then runs
 * SimulateDischargeTest, which steps discharged amp-hours forward and calls
 * FindExpectedVoltageRange at each step to collect a low and a high voltage curve. The two curves
 * are joined into one closed polygon, converted to the chart's current X unit, and added to the
 * chart. The region index and enabled flag are kept in _expectedShadowState, so the next call can
 * remove the region again. Dropped files are passed on to the main form, and Dispose stops and
 * releases the test engine and the new-test form.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Linq;
using System.Drawing;

using C1.Win.C1Chart;

using IXMENEX.Charting;

namespace IXMENEX {
    internal partial class FrmCBAPanel : C1.Win.C1Command.C1DockingTabPage {

        #region Model Expected Voltage Range

        /// <summary>
        /// Toggle whether the active test has a round polygon shadow indicating
        /// the boundaries of expected battery behavior.
        /// </summary>
        public bool ModelExpectedRangeAndShadow() {
            // When the shadow is already on, the call works as an off switch: it removes the
            // region by its stored index, resets the index to -1 (meaning no region), and returns
            // false without looking at the tests.
            if (_expectedShadowState.Enabled) {
                if (_expectedShadowState.ShadowIndex != -1) {
                    ChtData.RemoveShadowRegion(_expectedShadowState.ShadowIndex);
                    _expectedShadowState.ShadowIndex = -1;
                }
                _expectedShadowState.Enabled = false;
                RefreshTestData();
                return false;
            }

            // Only the most recently added test is modelled, and its chart series is looked up by
            // the same position.
            if (_tests.Count == 0) {
                Program.WarnUser(Program.g_frmMain, "Please start a test first");
                return false;
            }

            TestInfo test = _tests[_tests.Count - 1];
            IXMENEX.Charting.ICBASeries series = ChtData.getSeries(_tests.Count - 1);

            double batteryVoltage = test.BatteryVoltage;
            double testAmps = TestInfo.GetConstantLoadCurrent(test);

            // A NaN current stops the toggle with a warning, since the simulation needs a fixed
            // load current.
            if (Double.IsNaN(testAmps)) {
                Program.WarnUser(Program.g_frmMain, "Please select a test type with a constant current discharge");
                return false;
            }

            // From returns null for a chemistry it has no model for, and the shadow then stays
            // off.
            BatteryModelCharacteristics chem = BatteryModelCharacteristics.From(test.BatteryType);
            if (chem == null) {
                Program.WarnUser(Program.g_frmMain, "Sorry! Expected results are only supported for Lithium, Lead Acid, and Nickel based batteries");
                return false;
            }

            TestInfo.CBASample[] simLowChart, simHighChart;
            double simLowFinishTime, simHighFinishTime;
            double totalDischarge;
            double finalTime;
            // The sample rate is passed as whole milliseconds, e.g. 0.5 becomes 500; the int cast
            // drops any fraction of a millisecond.
            SimulateDischargeTest(
                test.BatteryVoltage,
                test.TestCutoffVolts,
                test.BatteryCapacity,
                testAmps,
                chem, (int)(test.SampleRate * 1000),
                out simLowChart,
                out simHighChart,
                out simLowFinishTime,
                out simHighFinishTime,
                out totalDischarge,
                out finalTime
            );
            // A finish value of -1 means that bound never fell below the cutoff before the loop
            // ended, so the total discharge is used as its end. A total of zero means the loop
            // stopped on its first step, e.g. both bounds start under the cutoff, so no band can
            // be drawn.
            if (simLowFinishTime == -1 && totalDischarge != 0) simLowFinishTime = totalDischarge;
            if (simHighFinishTime == -1 && totalDischarge != 0) simHighFinishTime = totalDischarge;
            if (totalDischarge == 0) {
                Program.WarnUser(Program.g_frmMain, "Could not simulate expected battery discharge. Please double check your voltage cutoff and rated battery capacity information.");
                return false;
            }

            // we graph from lowest voltage to highest voltage
            // a flipped view has highest capaity on the left and goes to lowest capacity on the right (opposite of vanilla graph)
            // we need to do this because the polygon draws when we go left to right
            List<PointF> pts = new List<PointF>();
            // The outline runs forward along the low curve, down to the cutoff at the low end,
            // across to the high end, then backward along the high curve, so the polygon closes
            // without crossing itself.
            foreach (TestInfo.CBASample sample in simLowChart) {
                pts.Add(_ToDischargeCurvePointF(sample, testAmps));
            }
            pts.Add(new PointF((float)simLowFinishTime, test.TestCutoffVolts));
            pts.Add(new PointF((float)simHighFinishTime, test.TestCutoffVolts));
            for (int x = simHighChart.Length - 1; x >= 0; --x) {
                pts.Add(_ToDischargeCurvePointF(simHighChart[x], testAmps));
            }

            // Points are built in amp-hours. Other graph types only get their X converted, using
            // the test current and battery voltage; Y stays in volts.
            if (_chartProperties.Graph != GraphType.AmpHrs) {
                for (int i = 0; i < pts.Count; ++i) {
                    PointF pt = pts[i];
                    pts[i] = new PointF((float)_ConvertAmphourX(pt.X, testAmps, batteryVoltage, _chartProperties.Graph), pt.Y);
                }
            }

            // Removes any leftover region first, so each panel keeps at most one expected-range
            // shadow.
            if (_expectedShadowState.ShadowIndex != -1) {
                ChtData.RemoveShadowRegion(_expectedShadowState.ShadowIndex);
                _expectedShadowState.ShadowIndex = -1;
            }
            _expectedShadowState.ShadowIndex = ChtData.AddPolygonShadow(pts.ToArray(), System.Drawing.Color.GreenYellow);
            _expectedShadowState.Enabled = true;
            // The extent is stored in amp-hours, because the finish values are discharged
            // amp-hours and are not converted to the graph unit.
            _expectedShadowState.MinX = 0;
            _expectedShadowState.MaxX = Math.Max(simLowFinishTime, simHighFinishTime);

            RefreshTestData();

            return _expectedShadowState.Enabled;
        }

        /// <summary>
        /// Each step adds testAmps times the period converted to hours, so 2 A at 1000 ms adds
        /// about 0.000556 Ah. It returns the low and high curves, the amp-hours at which each bound
        /// first fell below Vcutoff (-1 if it never did), the total amp-hours and the simulated
        /// milliseconds.
        /// </summary>
        private static void SimulateDischargeTest(
            double Voc,
            double Vcutoff,
            double capacity,
            double testAmps,
            BatteryModelCharacteristics chem,
            int samplingPeriod,
            out TestInfo.CBASample[] resLow,
            out TestInfo.CBASample[] resHigh,
            out double AHdLow, // lower voltage guess max AH
            out double AHdHigh, // higher voltage guess max AH
            out double totalDischarge,
            out double finalTime
        ) {
            List<TestInfo.CBASample> resLowList = new List<TestInfo.CBASample>();
            List<TestInfo.CBASample> resHighList = new List<TestInfo.CBASample>();

            double AHd = 0;                             // Amp Hr discharged so far
            int simTime = 0;                            // Milliseconds into simulated discharge

            // Caps the iterations so the loop ends even when neither cutoff nor capacity is
            // reached, e.g. with a zero current.
            int safetyCounter = 10000000;
            AHdLow = -1;
            AHdHigh = -1;
            System.IO.StreamWriter simLogWriter = null;

            int lastGraphedAHd = 0;

            if (simLogWriter != null) {
                simLogWriter.WriteLine(String.Format("Voc: {0}V, Vcutoff (ignored): {1}V, capacity: {2}AH, testAmps: {3}A, samplingPeriod: {4}ms\n",
                    Voc, Vcutoff, capacity, testAmps, samplingPeriod));
                simLogWriter.WriteLine("Vc\tAH\tLoad\tAHd\tLo\tHi");
            }

            // Both curves start at open-circuit voltage with no load at time zero, so the polygon
            // begins at its top.
            resLowList.Add(new TestInfo.CBASample((double)simTime / 1000.0, Voc, 0, 0));
            resHighList.Add(new TestInfo.CBASample((double)simTime / 1000.0, Voc, 0, 0));
            if (simLogWriter != null) {
                simLogWriter.WriteLine("  {0:0.00}  {1:0.00}   {2:0.00}   {3:0.00}  {4:0.00}  {5:0.00}",
                    Voc, capacity, testAmps, AHd, Voc, Voc);
            }

            simTime += samplingPeriod;

            while (safetyCounter-- != 0) {
                double minExpectedV;
                double maxExpectedV;
                FindExpectedVoltageRange(Voc, capacity, testAmps, AHd, chem, out minExpectedV, out maxExpectedV);

                // graphedDC is discharged hundredths of an amp-hour, truncated. A point is kept
                // only when it changes and is a multiple of 10, i.e. once per new 0.1 Ah: 0.1003
                // Ah gives 10 and is kept, 0.1008 Ah also gives 10 and is skipped. At zero nothing
                // is added, since the start point already exists.
                int graphedDC = (int)(AHd * 100.0);
                if ((lastGraphedAHd != graphedDC) && ((graphedDC % 10) == 0)) {
                    // Each curve stops growing once its own bound has crossed the cutoff.
                    if (AHdLow == -1) {
                        resLowList.Add(new TestInfo.CBASample((double)simTime / 1000.0, minExpectedV, testAmps, 0));
                    }
                    if (AHdHigh == -1) {
                        resHighList.Add(new TestInfo.CBASample((double)simTime / 1000.0, maxExpectedV, testAmps, 0));
                    }
                    if (simLogWriter != null) {
                        simLogWriter.WriteLine("  {0:0.00}  {1:0.00}   {2:0.00}   {3:0.00}  {4:0.00}  {5:0.00}",
                            Voc, capacity, testAmps, AHd, minExpectedV, maxExpectedV);
                    }
                    lastGraphedAHd = graphedDC;
                }

                // Only the first crossing is recorded, because the check needs the value to still
                // be -1.
                if ((minExpectedV < Vcutoff) && (AHdLow == -1)) {
                    AHdLow = AHd;
                }
                if ((maxExpectedV < Vcutoff) && (AHdHigh == -1)) {
                    AHdHigh = AHd;
                }

                // The loop ends when both bounds are under the cutoff or when discharge reaches
                // the rated capacity.
                if ((minExpectedV < Vcutoff) && (maxExpectedV < Vcutoff)) {
                    break;
                }
                if (AHd >= capacity) {
                    break;
                }

                AHd += testAmps * (samplingPeriod / 1000.0 / 60 / 60); // samplingPeriod is ms, need it in hour
                simTime += samplingPeriod;
            }
            resLow = resLowList.ToArray();
            resHigh = resHighList.ToArray();
            totalDischarge = AHd;
            finalTime = simTime;

            if (simLogWriter != null) {
                simLogWriter.Close();
            }
        }

        /// <summary>
        /// Turns elapsed seconds into amp-hours at constant current: 3600 s at 2 A gives X = 2 Ah.
        /// </summary>
        private static PointF _ToDischargeCurvePointF(TestInfo.CBASample sample, double testAmps) {
            double X = (double)testAmps * (sample.Time / 60.0 / 60.0);
            return new PointF((float)X, (float)sample.Voltage);
        }

        /// <summary>
        /// Voc is rounded to a whole number of cells, e.g. 12.6 V with 2.0 V cells becomes 12.0 V.
        /// The percent drop is a load term plus a term growing with percent discharged, plus a
        /// depletion term past a pivot point; the result is Voc reduced by that percent.
        /// </summary>
        private static double FindExpectedVoltage(
            double Voc,
            double AH,
            double load,
            double AHd,
            BatteryModelCharacteristics chem,
            System.IO.StreamWriter simLogWriter = null
        ) {
            if (simLogWriter != null) {
                simLogWriter.WriteLine(String.Format("FindExpectedVoltage(Voc: {0:0.00}, AH: {1:0.00}, load: {2:0.00}, AHd: {3:0.00}, chem)",
                    Voc, AH, load, AHd));
            }

            // This is load over capacity, e.g. 5 A on 10 Ah gives 0.5, and it scales every B/D
            // coefficient below. A zero AH makes both ratios infinite or NaN.
            double loadPercentC = load / AH;                                // Load as percent of C
            double percentDischarge = 100.0 * (AHd / AH);                   // Percent of full capacity that has been discharged
            Voc = Math.Round(Voc / chem.CellVoltage) * chem.CellVoltage;

            if (simLogWriter != null) {
                simLogWriter.WriteLine(String.Format("Load_percent_of_C: {0:0.###}", loadPercentC));
                simLogWriter.WriteLine(String.Format("Percent_Discharge: {0:0.###}", percentDischarge));
                simLogWriter.WriteLine(String.Format("Voc: {0:0.00}", Voc));
            }

            //
            // Calculate percent drop
            // This modifier value represents the percent drop between open circuit and voltage under load
            //
            double drop_Percent = chem.LoadEffectA + (chem.LoadEffectB * loadPercentC);
            if (simLogWriter != null) {
                simLogWriter.WriteLine(String.Format("Drop_Percent: {0:0.###}", drop_Percent));
            }

            // Account for drop due to discharge (not load).
            drop_Percent += (chem.DischargeSlope * percentDischarge);
            if (simLogWriter != null) {
                simLogWriter.WriteLine(String.Format("Drop_Percent: {0:0.###}", drop_Percent));
            }

            //
            // Account for depletion. This is tempered by load.
            //
            double pivot_point = percentDischarge - (chem.DepletionPointA - (loadPercentC * chem.DepletionPointB));
            if (simLogWriter != null) {
                simLogWriter.WriteLine(String.Format("Pivot_point: {0:0.###}", pivot_point));
            }

            // The depletion term applies only past the pivot, where discharge exceeds
            // DepletionPointA adjusted by load. Raising only positive values also keeps fractional
            // exponents from giving NaN.
            if (pivot_point > 0) {
                drop_Percent += Math.Pow(pivot_point, (chem.DepletionShapeA - (chem.DepletionShapeB * loadPercentC))) / (chem.DepletionShapeC + (chem.DepletionShapeD * loadPercentC));
            }
            if (simLogWriter != null) {
                simLogWriter.WriteLine(String.Format("Drop_Percent: {0:0.###}", drop_Percent));
            }

            //
            // Calculate predicted voltage
            //
            return Voc - (Voc * (drop_Percent / 100.0));
        }

        /// <summary>
        /// The low bound evaluates the model as if VariationLow percent more had been discharged,
        /// then subtracts VariationLow/1000 of Voc. The high bound uses less discharge and adds
        /// VariationHigh/1000. E.g. VariationLow 5 scales AHd by 1.05 and takes off 0.5% of the
        /// unrounded Voc.
        /// </summary>
        private static void FindExpectedVoltageRange(
            double Voc,
            double AH,
            double load,
            double AHd,
            BatteryModelCharacteristics chem,
            out double resLow,
            out double resHigh
        ) {
            resLow = FindExpectedVoltage(Voc, AH, load, AHd * (1 + chem.VariationLow / 100.0), chem) - Voc * (chem.VariationLow / 1000.0);
            resHigh = FindExpectedVoltage(Voc, AH, load, AHd * (1 - chem.VariationHigh / 100.0), chem) + Voc * (chem.VariationHigh / 1000.0);
        }

        #endregion


        #region Menu and button click events

        /// <summary>
        /// Forwards to the main form's ribbon handler with the same sender and arguments.
        /// </summary>
        private void unsplitWindowToolStripMenuItem_Click(object sender, EventArgs e) {
            Program.g_frmMain.rbnbtnUnsplitWindow_Click(sender, e);
        }

        private void FrmCBAPanel_Shown(object sender, EventArgs e) {
        }

        private void FrmCBAPanel_VisibleChanged(object sender, EventArgs e) {
        }

        private void FrmCBAPanel_DragEnter(object sender, DragEventArgs e) {
            AllowFileDrop_DragEnter(sender, e);
        }

        private void FrmCBAPanel_DragDrop(object sender, DragEventArgs e) {
            AllowFileDrop_DragDrop(sender, e);
        }

        /// <summary>
        /// Only file drops get the Copy effect; for any other data the effect is left as it is.
        /// </summary>
        public static void AllowFileDrop_DragEnter(object sender, DragEventArgs e) {
            if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
                e.Effect = DragDropEffects.Copy;
            }
        }

        /// <summary>
        /// Each dropped path is logged and then opened by the main form, one at a time in the order
        /// given.
        /// </summary>
        public static void AllowFileDrop_DragDrop(object sender, DragEventArgs e) {
            string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
            foreach (string file in files) {
                Program.g_Logger.WriteLine(ErrorLevel.INFO, "drag dropped file: " + file);
                Program.g_frmMain.OpenFile(file);
            }
        }

        private void panel1_Paint(object sender, PaintEventArgs e) {
        }

        private void txtCurrent_TextChanged(object sender, EventArgs e) {
        }

        #endregion


        #region other functions

        public void setPauseButtonImage(Image image) {
            mnuTestStart.Image = image;
        }

        /// <summary>
        /// TestSeriesSelection runs before _selectedTest is read; its out values are ignored.
        /// </summary>
        public TestInfo getCurrentlySelectedTest() {
            int selectedSeries, selectedIndex;
            TestSeriesSelection(out selectedSeries, out selectedIndex);
            return _selectedTest;
        }

        public void forceStatBoxUpdate() {
            int selectedSeries, selectedIndex;
            TestSeriesSelection(out selectedSeries, out selectedIndex);
            if (_selectedTest != null) {
                // Only discharge test types supply a pass line, and other types use 0. It is
                // passed by ref, so the status update can change it.
                double passLine = _selectedTest.TypeData is TestInfo.DischargeTestTypeData
                    ? (_selectedTest.TypeData as TestInfo.DischargeTestTypeData).GetPassLine(_selectedTest)
                    : 0;
                _UpdateTestStatusDataFromChart(ref passLine);
            }
        }

        /// <summary>
        /// Returns early once the panel is disposed. The time shows only while a test runs and the
        /// selected test is the engine's current test.
        /// </summary>
        public void UpdateTestTimeStatusInvoked(long seconds) {
            if (IsDisposed) {
                return;
            }
            if (TestRunning() && _selectedTest == NullableEngine.testInfo) {
                _UpdateStatusTestTime(seconds);
            }
        }

        /// <summary>
        /// Assumes chtData is the Component1 chart; any other implementation makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public int getChartHeight() {
            return ((IXMENEX.Charting.Component1.CBAC1Chart)chtData).ctrl.ChartHeight;
        }

        public void setChartHeight(int value) {
            ((IXMENEX.Charting.Component1.CBAC1Chart)chtData).ctrl.ChartHeight = value;
        }

        public CtrlC1LegendScroll getC1Scrollable() {
            return ((IXMENEX.Charting.Component1.CBAC1Chart)chtData).ctrl;
        }

        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            // The engine is stopped if still running, then disconnected and disposed, and the
            // field is set to null so later calls see no engine.
            if (disposing) {
                if (NullableEngine != null) {
                    if (NullableEngine.TestState != TestState.Stopped) NullableEngine.TestStop();
                    if (NullableEngine.Started) {}
                    NullableEngine.Disconnect();
                    NullableEngine.Dispose();
                    NullableEngine = null;
                }

                if (_frmNewTest != null) {
                    _frmNewTest.Dispose();
                    _frmNewTest = null;
                }

                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}

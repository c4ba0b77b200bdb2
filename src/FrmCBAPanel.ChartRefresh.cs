/*
 * Rebuilds the panel's chart from its list of tests and works out when real-time jaggies detection
 * may run. RefreshTestData turns off repainting and clears series, labels and markers. For each
 * test it adds a main series, whose points come from CalcXValue and CalcYValue, then an optional
 * temperature or current sub-series, then one series per battery cell, then pass-line markers.
 * ConfigureChartProperties then sets axis titles, log scaling, voltage markers and extents, and
 * calls ConfigureLegend. After that, notes are attached and the axis ranges are saved for
 * pan/zoom. ConfigureLegend and the note loop find a test's main series by stepping over cell
 * series in the same order addSeries was called, so the three loops must keep that layout in step.
 */
using C1.Win.C1Chart;
using System;
using System.Windows.Forms;
using C1.Win.C1Command;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using IXMENEX.Charting;

namespace IXMENEX
{
    internal partial class FrmCBAPanel : C1DockingTabPage
    {
        /// <summary>
        /// Only forwards to forceUpdateSeries, the same call RefreshTestData makes after a rebuild;
        /// it does not touch the saved PanZoomMin/PanZoomMax values itself.
        /// </summary>
        public void resetPanZoom()
        {

           ChtData.forceUpdateSeries();

        }

        /// <summary>
        /// Returns true only if there is a selected series and detection has not already run for
        /// this test. The panel's _testInfo must also be one of the discharge-style types, and the
        /// series must hold at least slidingWindow points. For example, with a window of 50, a flag
        /// already set and a series of 30 points, the flag is cleared and the length check then
        /// returns false.
        /// </summary>
        public bool DoDetectJaggiesInRealTime(int slidingWindow)
        {
            if (ChtData.SelectedSeries == null)
                return false;

            ICBASeries testInfo = ChtData.SelectedSeries;
            if (testInfo == null)
                return false;

            // A series shorter than the window while the flag is set means a new, shorter series
            // has replaced the old one, so the flag is cleared to rearm detection. A series at
            // least as long as the window returns false, because detection already ran.
            if (ranJaggiesDetectionThisTest == true)
            {
                if (testInfo.Length < slidingWindow)
                {
                    ranJaggiesDetectionThisTest = false;
                }
                else
                    return false;
            }

            // starts coverage calc after CAP MIN updated
            if (_testInfo.TypeData.Type != TestType.Discharge && _testInfo.TypeData.Type != TestType.MissionProfile && _testInfo.TypeData.Type != TestType.TimedDischarge && _testInfo.TypeData.Type != TestType.ConstantPower
                && _testInfo.TypeData.Type != TestType.ConstantResistance && _testInfo.TypeData.Type != TestType.ConstantResistance)
            {
                // The type check reads the panel's _testInfo, not the selected series, so the
                // selected series does not decide the result here.
                return false;
            }

            // Short series are refused here as well, which also covers the case where the flag was
            // just rearmed.
            if (testInfo.Length < slidingWindow)
                return false;

            return true;
        }

        public void ClearAlarmDetectedJaggies()
        {
            // Only the alarm flag is lowered; ranJaggiesDetectionThisTest is left as it is, so
            // detection does not rerun because of this call.
            AlarmDetectedJaggies = false;
        }

        /// <summary>
        /// Works out the X coordinate of one sample and, on the way, adds its share of energy to
        /// the caller's running totals by the trapezoid rule. It must be called once per sample, in
        /// order, with the same two accumulators. The choice of formula is made by the panel's
        /// _testType and _chartProperties.Graph, not by ti's own type.
        /// </summary>
        double CalcXValue(TestInfo.CBASample lastsample, TestInfo.CBASample sample, TestInfo ti,
            ref double ampHrsAccum, ref double wattHrsAccum)
        {

            // The first sample (no predecessor) and any sample whose time does not advance add
            // nothing to either total.
            if (lastsample != null && sample.Time > lastsample.Time)
            {
                // Average current times elapsed hours. For example, 2 A at 0 s then 4 A at 60 s
                // gives 3 × (60/3600) = 0.05 Ah.
                double ampHrs = ((lastsample.Current + sample.Current) / 2) * ((sample.Time - lastsample.Time) / 3600.0);
                double wattHrs = (lastsample.Voltage * lastsample.Current + sample.Voltage * sample.Current) / 2 *
                                 ((sample.Time - lastsample.Time) / 3600.0);

                // Amp-hours are only counted while the voltage is at or above the test's cutoff,
                // but watt-hours are counted for every interval.
                if (sample.Voltage >= ti.TestCutoffVolts)
                {
                    ampHrsAccum += ampHrs;
                }
                wattHrsAccum += wattHrs;
            }

            // Casting to double before dividing keeps fractions, so 90 s becomes 1.5 minutes.
            double minutes = (double)sample.Time / 60;

            if (_testType == TestType.Discharge && _chartProperties.Graph == GraphType.Ragone)
            {
                // Ragone X is specific power: the instantaneous watts of this sample divided by
                // battery weight.
                return (sample.Voltage * sample.Current) / ti.BatteryWeight;
            }
            else if (_testType == TestType.PowerProfile)
            {
                if (_chartProperties.Graph == GraphType.Amps ||
                    _chartProperties.Graph == GraphType.Watts)
                {
                    // The X value is the programmed current ramp: InitialCurrent plus
                    // CurrentIncrement for each HoldTime since PauseTime. For example, 1 A start,
                    // 0.5 A step, 10 s hold and time 35 with pause 5 give 1 + 0.5 × 3 = 2.5.
                    return (((TestInfo.PowerProfileTestTypeData)ti.TypeData).InitialCurrent +
                            ((TestInfo.PowerProfileTestTypeData)ti.TypeData).CurrentIncrement *
                            ((sample.Time - ti.PauseTime) / ((TestInfo.PowerProfileTestTypeData)ti.TypeData).HoldTime));
                }

                // Every other power-profile graph type plots against measured watts.
                return (sample.Voltage * sample.Current);
            }
            else
            {
                // Any graph type not listed in this switch falls through to the final return 0.
                switch (_chartProperties.Graph)
                {
                    case GraphType.AmpHrs:
                        return ampHrsAccum;

                    case GraphType.WattHrs:
                        return wattHrsAccum;

                    case GraphType.Minutes:
                        return minutes;

                    case GraphType.Seconds:
                        return sample.Time;
                }
            }

            return 0;
        }

        /// <summary>
        /// Returns voltage unless the panel is a Discharge Ragone chart or a PowerProfile Watts
        /// chart. The Ragone value relies on wattHrsAccum already holding this sample's energy, so
        /// CalcXValue has to run first for the same sample.
        /// </summary>
        double CalcYValue(TestInfo.CBASample sample, TestInfo ti, double wattHrsAccum)
        {
            switch (this._testType)
            {
                case TestType.Discharge:
                    switch (_chartProperties.Graph)
                    {
                        case GraphType.Ragone:
                            // Specific energy: the accumulated watt-hours so far, divided by
                            // battery weight.
                            return (wattHrsAccum / ti.BatteryWeight);
                        default:
                            return (sample.Voltage);
                    }

                case TestType.PowerProfile:
                    switch (_chartProperties.Graph)
                    {
                        case GraphType.Volts:
                            return (sample.Voltage);

                        case GraphType.Watts:
                            return (sample.Current * sample.Voltage);

                        // PowerProfile Amps, like any other graph type, plots voltage.
                        default:
                            return (sample.Voltage);
                    }

                default:
                    return (sample.Voltage);
            }
        }

        /// <summary>
        /// CellSamples is one flat array holding BatteryCells readings per sample, sample by
        /// sample. With 4 cells, sample 2 of cell 1 is at index 2 × 4 + 1 = 9. One value is
        /// returned per entry in Samples.
        /// </summary>
        double[] GetCellValues(TestInfo ti, int batteryCell)
        {
            double[] values = new double[ti.Samples.Count];

            for (int i = 0; i < values.Length; i++)
            {
                values[i] = ti.CellSamples[(i * ti.BatteryCells) + batteryCell];
            }

            return values;
        }

        void ConfigureLegend(ChartProperties prop)
        {
            // With no tests the header and legend are blanked and hidden, and the series loops are
            // skipped entirely.
            if (0 == _tests.Count)
            {
                chtData.HeaderText = "";
                chtData.HeaderIsVisible = false;
                chtData.LegendIsVisible = false;
                return;
            }
            // The header text is always copied, but the header is shown only for a non-empty
            // title.
            if (prop.Title != "")
            {
                chtData.HeaderText = prop.Title;
                chtData.HeaderIsVisible = true;
            }
            else
            {
                chtData.HeaderText = prop.Title;
                chtData.HeaderIsVisible = false;
            }

            // iter is the index of the current test's main series. If test A has 3 monitored
            // cells, A is series 0 with cells at 1 to 3, and test B starts at series 4.
            int iter = 0;
            foreach (TestInfo testItem in _tests)
            {
                chtData.getSeries(iter).Label = testItem.Name;
                if (!string.IsNullOrEmpty(testItem.Description) && m_HideTestDescription == false)
                    chtData.getSeries(iter).Label = chtData.getSeries(iter).Label + ": " + testItem.Description;
                // The legend entry follows the test's own HideLegend flag, overriding the InLegend
                // = true set during the rebuild.
                chtData.getSeries(iter).InLegend = !testItem.HideLegend;
                if (testItem.CellReaderSerial != 0)
                    iter += testItem.BatteryCells;
                iter++;
                // Stops before getSeries is asked for an index past the chart's last series.
                if (iter > ChtData.NumSeries - 1)
                    break;
            }

            // i is test t's main series; as above, a test with a cell monitor has one series per
            // cell after it.
            for (int t = 0, i = 0; t < _tests.Count; i += 1 + (_tests[t].CellReaderSerial != 0 ? _tests[t].BatteryCells : 0), t++)
            {
                // The sub-series labels follow the same choice RefreshTestData makes: temperature
                // wins over current, and current exists only for ChargeMonitor with AllowCharge
                // and for ChargeDischarge with GraphCurrent.
                switch (_tests[t].TypeData.Type)
                {
                    case TestType.Discharge:
                        TestInfo.DischargeTestTypeData testTypeData = _tests[t].TypeData as TestInfo.DischargeTestTypeData;
                        if (testTypeData != null && testTypeData.GraphTemp)
                        {
                            chtData.getSeries(i).SubSeries.Label = chtData.getSeries(i).Label + " Temperature";
                            chtData.getSeries(i).SubSeries.InLegend = true;
                        }
                        break;

                    case TestType.ChargeMonitor:
                        TestInfo.ChargeMonitorTestTypeData cmtd = _tests[t].TypeData as TestInfo.ChargeMonitorTestTypeData;
                        if (cmtd != null && cmtd.GraphTemp)
                        {
                            chtData.getSeries(i).SubSeries.Label = chtData.getSeries(i).Label + " Temperature";
                            chtData.getSeries(i).SubSeries.InLegend = true;
                        }
                        else if (cmtd != null && cmtd.AllowCharge)
                        {
                            chtData.getSeries(i).SubSeries.Label = chtData.getSeries(i).Label + " Current";
                            chtData.getSeries(i).SubSeries.InLegend = true;
                        }
                        break;

                    case TestType.ChargeDischarge:
                        // NUCC or NLCC series legend configuration
                        TestInfo.ChargeDischargeTestTypeData testChargeTypeData =
                            _tests[t].TypeData as TestInfo.ChargeDischargeTestTypeData;
                        if (testChargeTypeData != null && testChargeTypeData.GraphTemp)
                        {
                            chtData.getSeries(i).SubSeries.Label = chtData.getSeries(i).Label + " Temperature";
                            chtData.getSeries(i).SubSeries.InLegend = true;
                        }
                        else if (testChargeTypeData != null && testChargeTypeData.GraphCurrent)
                        {
                            chtData.getSeries(i).SubSeries.Label = chtData.getSeries(i).Label + " Current";
                            // A current sub-series stays out of the legend when the test's name
                            // contains "Discharge".
                            chtData.getSeries(i).SubSeries.InLegend = !_tests[t].Name.Contains("Discharge");
                        }
                        break;

                    case TestType.Dynamic:
                        TestInfo.DynamicTestTypeData testDynamicTypeData =
                            _tests[t].TypeData as TestInfo.DynamicTestTypeData;
                        if (testDynamicTypeData != null && testDynamicTypeData.GraphTemp)
                        {
                            chtData.getSeries(i).SubSeries.Label = chtData.getSeries(i).Label + " Temperature";
                            chtData.getSeries(i).SubSeries.InLegend = true;
                        }
                        break;
                }
            }

            // Legend visibility from the properties is applied last, after all labels are in
            // place.
            chtData.LegendIsVisible = prop.ShowLegend;
        }

        public void RefreshTestData()
        {
            // Repainting stays off during the whole rebuild and is turned back on in finally, even
            // if an exception escapes.
            chtData.Repaint = false;
            try
            {
                // The second-axis title is reset to its default each time;
                // ConfigureChartProperties may replace it later for ChargeMonitor and
                // ChargeDischarge tests.
                chtData.AxisY2.Text = "Temperature";
                chtData.AxisY2.MajorIsVisible = false;
                // Clearing first makes new series indices start from zero, which the index
                // stepping in ConfigureLegend and the note loop depend on.
                chtData.clearAllSeries();
                chtData.clearLabels();
                bool anyTempGraphed = false;
                bool anyCurrentGraphed = false;
                // All axis markers are dropped here; pass lines and voltage lines are added again
                // further down.
                chtData.AxisY.clearMarkers();
                chtData.AxisX.clearMarkers();
                chtData.AxisY2.clearMarkers();
                int[] toDraw = new int[Program.g_TraceColors.Length];
                


                for (int t = 0; t < _tests.Count; t++)
                {
                    TestInfo testItem = _tests[t];
                    // Each test decides its own sub-series; a type that sets neither graphs none.
                    bool graphTemp = false;
                    bool graphCurrent = false;
                    TestInfo.DischargeTestTypeData testTypeData = null;
                    TestInfo.ChargeDischargeTestTypeData testChargeTypeData = null;
                    TestInfo.DynamicTestTypeData testDynamicTypeData = null;
                    // For both charge types temperature takes priority, so when GraphTemp is set
                    // the current sub-series is never drawn.
                    switch (testItem.TypeData.Type)
                    {
                        case TestType.ChargeDischarge:
                            testChargeTypeData = testItem.TypeData as TestInfo.ChargeDischargeTestTypeData;
                            graphTemp = testChargeTypeData.GraphTemp;
                            graphCurrent = testChargeTypeData.GraphTemp ? false : testChargeTypeData.GraphCurrent;
                            break;

                        case TestType.ChargeMonitor:
                            TestInfo.ChargeMonitorTestTypeData cmtd = (TestInfo.ChargeMonitorTestTypeData)testItem.TypeData;
                            graphTemp = cmtd.GraphTemp;
                            graphCurrent = cmtd.GraphTemp ? false : cmtd.AllowCharge;
                            break;

                        case TestType.Discharge:
                            testTypeData = testItem.TypeData as TestInfo.DischargeTestTypeData;
                            graphTemp = testTypeData.GraphTemp;
                            break;

                        case TestType.Dynamic:
                            testDynamicTypeData = testItem.TypeData as TestInfo.DynamicTestTypeData;
                            if (testDynamicTypeData != null)
                                graphTemp = testDynamicTypeData.GraphTemp;
                            break;
                    }

                    // These flags build up across tests, so once any test needs a sub-series the
                    // second Y axis stays on for the rest of the loop.
                    anyCurrentGraphed |= graphCurrent;
                    anyTempGraphed |= graphTemp;
                    chtData.Y2Enabled = anyTempGraphed | anyCurrentGraphed;

                    // Convert TestInfo to a chart series
                    Color c = testItem.LineColor;
                    // A test with no colour (ARGB 0) gets palette entry t % 10. So does any test
                    // other than every tenth one whose colour equals the first palette entry. For
                    // example, test 3 set to g_TraceColors[0] becomes g_TraceColors[3]. Indexes
                    // reach 9, so the palette needs at least ten entries.
                    if (testItem.LineColor.ToArgb() == 0 || (t % 10 > 0 && testItem.LineColor.Equals(Program.g_TraceColors[0])))
                    {
                        c = Program.g_TraceColors[t % 10];
                    }
                    ICBASeries ts = chtData.addSeries(testItem);
                    ts.Color = c;
                    // The chosen colour is written back to the test so later refreshes keep it.
                    testItem.LineColor = ts.Color;
                    ts.Pattern = testItem.LinePattern;
                    // Power-profile points are drawn as dots; all other types draw plain lines.
                    if (testItem.TypeData.Type == TestType.PowerProfile)
                        ts.DataPointSymbolStyle = CBASymbolStyle.Dot;
                    else
                        ts.DataPointSymbolStyle = CBASymbolStyle.None;
                    ts.IsVisible = !(testItem.Hide);
                    ts.InLegend = true;

                    double[] samples, cellsamples;
                    // Both totals restart at zero for each test, so every curve's energy axis
                    // begins at 0.
                    double ampHrsAccum = 0.0;
                    double wattHrsAccum = 0.0;

                    // Build arrays of (x,y)
                    samples = new double[testItem.Samples.Count];
                    cellsamples = new double[testItem.Samples.Count];
                    for (int i = 0; i < testItem.Samples.Count; i++)
                    {
                        // The first sample has no predecessor, so it contributes no energy.
                        TestInfo.CBASample lastSample = i > 0 ? testItem.Samples[i - 1] : null;

                        samples[i] = CalcXValue(lastSample, testItem.Samples[i], testItem,
                            ref ampHrsAccum, ref wattHrsAccum);

                        // Y is computed after X because CalcYValue reads wattHrsAccum, which
                        // CalcXValue has just updated for this sample.
                        cellsamples[i] = CalcYValue(testItem.Samples[i], testItem, wattHrsAccum);
                    }
                    ts.addXY(samples, cellsamples);

                    // The sub-series reuses the main series' X array, so both share the same X
                    // positions for each sample.
                    if (graphTemp | graphCurrent)
                    {
                        chtData.addSubSeries(ts);

                        ICBASeries tss = ts.SubSeries;
                        tss.Color = ts.Color;
                        tss.Pattern = CBALinePattern.Dash;

                        // During the discharge phase of a charge/discharge test the sub-series is
                        // kept but hidden and left out of the legend.
                        if (testChargeTypeData != null && testChargeTypeData.CurrentPhase == TestInfo.ChargeDischargeTestTypeData.Phase.Discharge)
                        {
                            tss.InLegend = false;
                            tss.IsVisible = false;
                        }
                        else
                        {
                            tss.InLegend = true;
                            tss.IsVisible = !(testItem.Hide);
                        }

                        double[] subsamples = new double[testItem.Samples.Count];
                        int j;

                        j = 0;
                        if (graphTemp)
                        {
                            // just so it'll appear in legend
                            tss.SetIgnoreMaxY(999);
                        }
                        foreach (TestInfo.CBASample sample in testItem.Samples)
                        {
                            // Readings pass through Program.FtoC by default and are plotted raw
                            // only when the app is set to display Fahrenheit.
                            double temp = Program.FtoC(sample.Temperature);
                            if (Program.g_AppSettings.DisplayFahrenheit)
                            {
                                temp = sample.Temperature;                       // now in degrees F as read from CE
                            }

                            if (graphTemp)
                            {
                                subsamples[j] = temp;
                            }
                            else
                            {
                                subsamples[j] = sample.Current;
                            }

                            j++;
                        }

                        tss.addXY(samples, subsamples);
                    }

                    // Cell series are added right after the test's main series, one per battery
                    // cell and in cell order. This is the layout the index stepping elsewhere
                    // assumes.
                    if (testItem.CellReaderSerial != 0)
                    {
                        for (int cell = 0; cell < testItem.BatteryCells; cell++)
                        {
                            ICBASeries tss = chtData.addSeries(testItem);
                            cellsamples = GetCellValues(testItem, cell);
                            tss.Label = "Cell " + (cell + 1).ToString(CultureInfo.InvariantCulture);
                            // Cell colours cycle through the first ten palette entries by cell
                            // number.
                            tss.Color = Program.g_TraceColors[cell % 10];
                            tss.Pattern = CBALinePattern.Dot;

                            // A first cell reading equal to int.MinValue, within Epsilon, causes
                            // the series to be left empty, hidden and out of the legend; otherwise
                            // all readings are plotted.
                            if (cellsamples.Length > 0 && Math.Abs(cellsamples[0] - int.MinValue) < Epsilon)
                            {
                                tss.IsVisible = false;
                                tss.InLegend = false;
                            }
                            else
                            {
                                tss.addXY(samples, cellsamples);
                                tss.IsVisible = !testItem.Hide;
                                tss.InLegend = true;
                            }
                        }
                    }
                    


                    // Pass-line markers are added only for visible tests. Each "as" cast matches
                    // at most one type-data class, so a test adds at most one marker here.
                    if (!testItem.Hide)
                    {

                        // mark pass/fail line on x-scale (vertical)


                        if (testTypeData != null && testTypeData.PassFail)
                        {
                            // GetPassLine gets the current graph type, so the marker's X position
                            // matches the units of the chosen X axis.
                            _CheckAddPassLineXMarker(testTypeData.GetPassLine(testItem, _chartProperties.Graph));
                        }

                        TestInfo.TimedDischargeTestTypeData testTimedData = testItem.TypeData as TestInfo.TimedDischargeTestTypeData;
                        if (testTimedData != null)
                        {
                            _CheckAddPassLineXMarker(testTimedData.GetPassLine(testItem, _chartProperties.Graph));
                        }

                        TestInfo.ChargeMonitorTestTypeData testChData = testItem.TypeData as TestInfo.ChargeMonitorTestTypeData;
                        if (testChData != null)
                        {
                            _CheckAddPassLineXMarker(testChData.GetPassLine(testItem, _chartProperties.Graph));
                        }

                        TestInfo.ConstantPowerTestTypeData testConstPwrData = testItem.TypeData as TestInfo.ConstantPowerTestTypeData;
                        if (testConstPwrData != null)
                        {
                            _CheckAddPassLineXMarker(testConstPwrData.GetPassLine(testItem, _chartProperties.Graph));
                        }

                        TestInfo.ConstantResistanceTestTypeData testConstResistData =
                            testItem.TypeData as TestInfo.ConstantResistanceTestTypeData;
                        if (testConstResistData != null)
                        {
                            _CheckAddPassLineXMarker(testConstResistData.GetPassLine(testItem, _chartProperties.Graph));
                        }
                    }
                } // for selected file


                // Runs after every series exists so that the extents and the legend see all of the
                // data.
                ConfigureChartProperties(_chartProperties);

                // Labels are added after axes are configured so that
                // the OverlapDiscoveryEngine can examine all of the rendering data.
                // Because new labels have been added last, they should
                // be drawn on top of the previously added labels.
                // i is test t's main series, stepping over cell series as ConfigureLegend does.
                for (int t = 0, i = 0; t < _tests.Count; i += 1 + (_tests[t].CellReaderSerial != 0 ? _tests[t].BatteryCells : 0), t++)
                {
                    // Notes are attached only after the axes are set, so every label has final
                    // axes to work with.
                    foreach (NoteData note in _tests[t].Notes)
                    {
                        // A PointIndex of -1 marks a free-standing note. Any other value anchors
                        // the note to a point in test t's series.
                        if (note.PointIndex == -1)
                        {
                            chtData.addLabel(note);
                        }
                        else
                        {
                            // The note's stored series index is overwritten with the main-series
                            // position from this refresh, so a stale index from an earlier layout
                            // is not reused.
                            note.SeriesIndex = i;
                            chtData.addLabel(note, note.SeriesIndex, note.PointIndex);
                        }

                        // Runs for every note, both anchored and free-standing.
                        note.ConfigureLabel(_chartProperties.ShowVoltageNotes);
                    }
                }

                // save PanZoomMax/PanZoomMin values
                chtData.AxisX.PanZoomMax = chtData.AxisX.Max;
                // These ranges are taken after ConfigureChartProperties has set the extents, so
                // returning to them restores the full view of the data.
                chtData.AxisX.PanZoomMin = chtData.AxisX.Min;
                chtData.AxisY.PanZoomMax = chtData.AxisY.Max;
                chtData.AxisY.PanZoomMin = chtData.AxisY.Min;
                // The second axis range is saved only when that axis is in use.
                if (chtData.Y2Enabled)
                {
                    chtData.AxisY2.PanZoomMax = chtData.AxisY2.Max;
                    chtData.AxisY2.PanZoomMin = chtData.AxisY2.Min;
                }
            }
            catch (Exception ex)
            {
                // Exceptions, including the one ConfigureChartProperties throws for an unsupported
                // ChargeMonitor graph, are logged and not rethrown. The chart may be left
                // part-built.
                Program.g_Logger.WriteLine(ErrorLevel.ERROR, ex.ToString());
            }
            finally
            {
                chtData.Repaint = true;
                // Called after Repaint is back on, so the rebuilt series are pushed to the
                // display.
                chtData.forceUpdateSeries();
            }
        }

        void _CheckAddPassLineXMarker(double passLine)
        {
            // Pass lines at zero, negative, or no greater than Epsilon are treated as absent and
            // get no red vertical marker.
            if (passLine > Epsilon)
            {
                chtData.AxisX.addMarker(passLine, Color.Red);
            }
        }

        void ConfigureChartProperties(ChartProperties prop)
        {
            // Chart setup is driven by a single test, _testInfo, or failing that the last test in
            // the list. With neither, only the extents, legend, grid, scrollbar and note settings
            // below are applied.
            TestInfo ti = _testInfo;
            if (ti == null && _tests.Count > 0)
            {
                ti = _tests[_tests.Count - 1];

                // The statistics box is refreshed only on this fallback path, and only when the
                // fallback test is a power profile.
                if (ti.TypeData as TestInfo.PowerProfileTestTypeData != null)
                {
                    _StatusData.HideAllFields();
                    UpdateStatisticsBox(ti, ti.TypeData);
                }
            }

            if (ti != null)
            {
                switch (ti.TypeData.Type)
                {
                    case TestType.Discharge:
                    case TestType.QuickTest:
                    case TestType.TimedDischarge:
                        chtData.AxisY.Text = "Volts";
                        // For these discharge-style types the X title follows the graph type,
                        // while the Y axis stays Volts except for Ragone.
                        switch (_chartProperties.Graph)
                        {
                            case GraphType.AmpHrs:
                                chtData.AxisX.Text = "AmpHrs";

                                // Both small-scale checks have empty bodies, so amp-hour and
                                // watt-hour charts are treated alike whatever AxisX.Max is.
                                if (chtData.AxisX.Max < 0.01 && chtData.AxisX.Max > 0.0000009)
                                {
                                    // issue with displaying miliamp scale
                                }
                                break;

                            case GraphType.WattHrs:
                                chtData.AxisX.Text = "WattHrs";
                                if (chtData.AxisX.Max < 0.01 && chtData.AxisX.Max > 0.0000009)
                                {
                                }
                                break;

                            case GraphType.Minutes:
                                chtData.AxisX.Text = "Minutes";
                                break;

                            case GraphType.Seconds:
                                chtData.AxisX.Text = "Seconds";
                                break;

                            // A Ragone chart plots specific energy against specific power, so the
                            // second axis and every sub-series are switched off.
                            case GraphType.Ragone:
                                chtData.AxisY.Text = "Specific Energy (WattHrs/Kg)";
                                chtData.AxisX.Text = "Specific Power (Watt/Kg) ";

                                chtData.Y2Enabled = false;
                                chtData.AllSubseriesVisible = false;
                                break;
                        }

                        break;

                        
                    case TestType.ChargeMonitor:
                        chtData.AxisY.Text = "Volts";
                        switch (_chartProperties.Graph)
                        {
                            case GraphType.AmpHrs:
                                chtData.AxisX.Text = "AmpHrs";
                                break;

                            case GraphType.WattHrs:
                                chtData.AxisX.Text = "WattHrs";
                                break;

                            case GraphType.Minutes:
                                chtData.AxisX.Text = "Minutes";
                                break;

                            case GraphType.Seconds:
                                chtData.AxisX.Text = "Seconds";
                                break;

                            // ChargeMonitor supports only the four time and energy X axes. Any
                            // other graph type logs an assert and throws, and RefreshTestData's
                            // catch stops the rest of the rebuild.
                            default:
                                Program.g_Logger.Assert(false, "unsupported graph type");
                                throw new InvalidProgramException("unreachable");
                        }

                        // The second axis title follows the same temperature-over-current priority
                        // used to build the sub-series.
                        TestInfo.ChargeMonitorTestTypeData cmtd = ti.TypeData as TestInfo.ChargeMonitorTestTypeData;
                        if (cmtd != null)
                        {
                            if (cmtd.GraphTemp)
                            {
                                chtData.AxisY2.Text = "Temperature";
                            }
                            else if (cmtd.AllowCharge)
                            {
                                chtData.AxisY2.Text = "Current";
                            }
                        }
                        break;

                    case TestType.DutyCycle:
                        chtData.AxisY.Text = "Volts";
                        switch (_chartProperties.Graph)
                        {
                            case GraphType.AmpHrs:
                                chtData.AxisX.Text = "AmpHrs";
                                break;

                            case GraphType.WattHrs:
                                chtData.AxisX.Text = "WattHrs";
                                break;

                            case GraphType.Minutes:
                                chtData.AxisX.Text = "Minutes";
                                break;

                            case GraphType.Seconds:
                                chtData.AxisX.Text = "Seconds";
                                break;
                        }

                        // Duty-cycle charts never show a second axis or sub-series, even if a test
                        // built one.
                        chtData.Y2Enabled = false;
                        chtData.AllSubseriesVisible = false;
                        break;

                    case TestType.ConstantPower:
                    case TestType.MultipleDischarge:
                    case TestType.ConstantResistance:
                        chtData.AxisY.Text = "Volts";
                        switch (_chartProperties.Graph)
                        {
                            case GraphType.AmpHrs:
                                chtData.AxisX.Text = "AmpHrs";
                                break;

                            case GraphType.WattHrs:
                                chtData.AxisX.Text = "WattHrs";
                                break;

                            case GraphType.Minutes:
                                chtData.AxisX.Text = "Minutes";
                                break;

                            case GraphType.Seconds:
                                chtData.AxisX.Text = "Seconds";
                                break;
                        }

                        // These types also turn off the second axis and every sub-series.
                        chtData.Y2Enabled = false;
                        chtData.AllSubseriesVisible = false;
                        break;

                    case TestType.ChargeDischarge:
                        // NUCC or NLCC configure chart axis to match plot type
                        TestInfo.ChargeDischargeTestTypeData cdtd = ti.TypeData as TestInfo.ChargeDischargeTestTypeData;
                        // The second axis is titled Temperature when GraphTemp is set and Current
                        // in every other case, including when the type data is missing.
                        chtData.AxisY2.Text = cdtd != null && cdtd.GraphTemp ? "Temperature" : "Current";

                        chtData.AxisY.Text = "Volts";
                        switch (_chartProperties.Graph)
                        {
                            case GraphType.AmpHrs:
                                chtData.AxisX.Text = "AmpHrs";
                                break;

                            case GraphType.WattHrs:
                                chtData.AxisX.Text = "WattHrs";
                                break;

                            case GraphType.Minutes:
                                chtData.AxisX.Text = "Minutes";
                                break;

                            case GraphType.Seconds:
                                chtData.AxisX.Text = "Seconds";
                                break;

                            case GraphType.Ragone:
                                chtData.AxisY.Text = "Specific Energy (WattHrs/Kg)";
                                chtData.AxisX.Text = "Specific Power (Watt/Kg) ";

                                // Unlike the discharge Ragone case, sub-series visibility is not
                                // changed here; only the second axis is turned off.
                                chtData.Y2Enabled = false;
                                break;
                        }
                        break;

                    case TestType.PowerProfile:
                        switch (_chartProperties.Graph)
                        {
                            case GraphType.Volts:
                                chtData.AxisY.Text = "Volts (V)";
                                chtData.AxisX.Text = "Watts (W)";
                                break;

                            // The Watts and Amps cases write the chosen graph type back into the
                            // test's type data; the Volts case does not.
                            case GraphType.Watts:
                                chtData.AxisY.Text = "Watts (W)";
                                chtData.AxisX.Text = "Current (A)";
                                ((TestInfo.PowerProfileTestTypeData)ti.TypeData).GraphType = GraphType.Watts;
                                break;
                            case GraphType.Amps:
                                chtData.AxisY.Text = "Volts (V)";
                                chtData.AxisX.Text = "Current (A)";
                                ((TestInfo.PowerProfileTestTypeData)ti.TypeData).GraphType = GraphType.Amps;
                                break;
                        }
                        break;

                    case TestType.Dynamic:
                        chtData.AxisY.Text = "Volts";

                        switch (_chartProperties.Graph)
                        {
                            case GraphType.AmpHrs:
                                chtData.AxisX.Text = "AmpHrs";
                                break;

                            case GraphType.WattHrs:
                                chtData.AxisX.Text = "WattHrs";
                                break;

                            case GraphType.Minutes:
                                chtData.AxisX.Text = "Minutes";
                                break;

                            case GraphType.Seconds:
                                chtData.AxisX.Text = "Seconds";
                                break;
                        }
                        break;
                }
                // Ragone charts, for Discharge or ChargeDischarge tests, use logarithmic scales on
                // both axes. All other charts reset both axes to linear.
                if ((ti.TypeData.Type == TestType.Discharge && prop.Graph == GraphType.Ragone) ||
                    (ti.TypeData.Type == TestType.ChargeDischarge && prop.Graph == GraphType.Ragone))
                {
                    chtData.AxisX.IsLogarithmic = true;
                    chtData.AxisY.IsLogarithmic = true;
                }
                else
                {
                    chtData.AxisX.IsLogarithmic = false;
                    chtData.AxisY.IsLogarithmic = false;

                    // OK to show one or more cutoff voltage
                    if (prop.ShowCutoffVoltage && ti.TypeData.Type != TestType.ChargeMonitor)
                    { // Do not include Ch Mon test cutoff line (not used in AGN)

                        // unless Power Profile Watts
                        if (ti.TypeData.Type != TestType.PowerProfile || prop.Graph != GraphType.Watts)
                        {
                            // Only the selected test's cutoff is marked, not one line for each
                            // test on the chart.
                            chtData.AxisY.addMarker(ti.TestCutoffVolts, Color.Green);
                        }
                    }

                    // Add more horizontal lines to the graph at more interesting voltages

                    TestInfo.ChargeDischargeTestTypeData testTypeData = ti.TypeData as TestInfo.ChargeDischargeTestTypeData;
                    if (testTypeData != null)
                    {
                        // A charge/discharge test always gets a blue maximum-voltage line; a
                        // charge-monitor test gets one only when MaxVoltageEnabled is set.
                        chtData.AxisY.addMarker(testTypeData.MaxVoltage, Color.Blue);
                    }

                    TestInfo.ChargeMonitorTestTypeData testChTypeData = ti.TypeData as TestInfo.ChargeMonitorTestTypeData;
                    if (testChTypeData != null && testChTypeData.MaxVoltageEnabled)
                    {
                        chtData.AxisY.addMarker(testChTypeData.MaxVoltage, Color.Blue);
                    }
                }
            }

            // Extents are worked out after the type-specific setup, and ti may still be null here
            // when there are no tests.
            CalcChartExtents(ti, prop);

            ConfigureLegend(prop);

            // Grid lines and scrollbars follow the properties on every call, whatever the test
            // type.
            chtData.AxisX.MajorIsVisible = prop.ShowGridLines;
            chtData.AxisY.MajorIsVisible = prop.ShowGridLines;
            chtData.XScrollEnabled = prop.ShowXAxisScrollbar;
            chtData.YScrollEnabled = prop.ShowYAxisScrollbar;

            // Hide any "voltage" notes which the user may have inserted.
            foreach (TestInfo testItem in _tests)
            {
                foreach (NoteData note in testItem.Notes)
                {
                    // the label may be null if the chart is blank.
                    if (note.VoltageNote && note.ChartLabel != null)
                    {
                        // Only notes flagged as voltage notes are shown or hidden here; other
                        // notes keep their current visibility.
                        note.ChartLabel.IsVisible = prop.ShowVoltageNotes;
                    }
                }
            }
        }
    }
}

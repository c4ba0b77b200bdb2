/*
 * Lets the user edit a test's settings and copies the shared ones to every loaded test; also
 * deletes tests, responds to connection changes and turns the tester's readings into stored
 * samples. In ShowTestProperties, battery fields and graph settings chosen in the reused dialog
 * are copied to each TestInfo in _tests. _tests is locked while every test is rewritten.
 * _UpdateState handles each reading: it looks up the engine's EngineUpdateState, posts display
 * updates to the UI thread with BeginInvoke, and chooses which readings become samples from
 * SampleRate and NextSampleTime. It passes the chosen ones to acceptSample, or to
 * acceptPowerProfileSample for power-profile steps. _bModified is shared: edits and accepted
 * samples set it, and the end of a heartbeat during a running test clears it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using IXMENEX.Charting;
using C1.Win.C1Command;
using IXMENEX;

namespace IXMENEX
{
    internal partial class FrmCBAPanel : C1.Win.C1Command.C1DockingTabPage
    {
        /// <summary>
        /// Opens the properties dialog for one test. On OK it writes the name to that test only,
        /// writes the battery fields to every test, and then, by test type, copies any changed
        /// graph settings to every test.
        /// </summary>
        private void ShowTestProperties(TestInfo ti)
        {
            // The dialog is built on first use and then kept in _frmNewTest, so later calls reuse
            // the same instance.
            if (_frmNewTest == null)
            {
                _frmNewTest = new frmNewTest();
            }
            // The list holds the names of all tests except this one, so the dialog gets the names
            // used by the other tests. List.Remove drops only the first match, so if two tests
            // share a name, that name stays in the list once.
            List<string> testNames = new List<string>();
            foreach (TestInfo test in _tests)
                testNames.Add(test.Name);
            testNames.Remove(ti.Name);

            // Before the dialog opens, internal-resistance data and mission-profile discharge data
            // get their own Type. After OK, both are set back to Discharge, so the switch below
            // handles them in its Discharge case.
            if (ti.TypeData is TestInfo.InternalResistanceTestTypeData)
                ti.TypeData.Type = TestType.InternalResistance;
            if ((ti.TypeData is TestInfo.DischargeTestTypeData) && ((ti.TypeData  as TestInfo.DischargeTestTypeData).IsMissionProfileTest))
                ti.TypeData.Type = TestType.MissionProfile;
            // If the user does not press OK, the method returns here, before the name, battery
            // fields, graph settings or _bModified are touched.
            DialogResult result = _frmNewTest.ShowDialog(this, ti, testNames);
            if (result != DialogResult.OK)
                return;
            if (ti.TypeData.Type == TestType.MissionProfile)
                ti.TypeData.Type = TestType.Discharge;
            if (ti.TypeData is TestInfo.InternalResistanceTestTypeData)
                ti.TypeData.Type = TestType.Discharge;
            // Only this test takes the new name; the loop in _UpdateAllTestsFromNewTestDialog
            // copies battery fields but never Name.
            ti.Name = _frmNewTest.TestName;
            // The battery fields go to this test and to every test in _tests before any graph
            // setting is compared, so they are applied even when no graph setting changed.
            _UpdateAllTestsFromNewTestDialog(ti, _frmNewTest);
            // bChanged becomes true when any compared graph setting differs between this test and
            // the dialog. It decides whether all tests get the new settings and whether
            // RefreshTestData runs at the end.
            bool bChanged = false;
            // Each case compares this test's type data (theirTypeData) with the dialog's
            // (myTypeData), copies every field that differs, and on any change copies the set onto
            // every test under the _tests lock. The cases up to ConstantResistance use direct
            // casts, so every test in _tests and the dialog must hold that same type data, or an
            // InvalidCastException is thrown.
            switch (ti.TypeData.Type)
            {
                case TestType.Discharge:
                    {
                        // In this case the Type is Discharge, which after the resets above also
                        // covers mission-profile and internal-resistance tests.
                        TestInfo.DischargeTestTypeData theirTypeData = (TestInfo.DischargeTestTypeData)ti.TypeData;
                        TestInfo.DischargeTestTypeData myTypeData = (TestInfo.DischargeTestTypeData)_frmNewTest.TestTypeData;
                        if (theirTypeData.GraphType != myTypeData.GraphType)
                        {
                            bChanged = true;
                            theirTypeData.GraphType = myTypeData.GraphType;

                            // A new graph type is also written to _chartProperties.Graph, and
                            // ConfigureLegend receives _chartProperties at the end of the method.
                            _chartProperties.Graph = theirTypeData.GraphType;
                        }

                        // The temperature graph flag counts as a change on its own, but unlike
                        // GraphType it does not touch _chartProperties.
                        if (theirTypeData.GraphTemp != myTypeData.GraphTemp)
                        {
                            bChanged = true;
                            theirTypeData.GraphTemp = myTypeData.GraphTemp;
                        }
                                                
                        if (theirTypeData.Recovery != myTypeData.Recovery)
                        {
                            bChanged = true;
                            theirTypeData.Recovery = myTypeData.Recovery;
                        }
                        if (theirTypeData.RecoveryDur != myTypeData.RecoveryDur)
                        {
                            bChanged = true;
                            theirTypeData.RecoveryDur = myTypeData.RecoveryDur;
                        }

                        // Once any one field differed, all four fields are copied to every test,
                        // so every test ends up with exactly this test's values.
                        if (bChanged)
                            lock (_tests)
                            {
                                foreach (TestInfo test2 in _tests)
                                {
                                    TestInfo.DischargeTestTypeData typeData = (TestInfo.DischargeTestTypeData)test2.TypeData;
                                    typeData.GraphType = theirTypeData.GraphType;
                                    typeData.GraphTemp = theirTypeData.GraphTemp;
                                    typeData.Recovery = theirTypeData.Recovery;
                                    typeData.RecoveryDur = theirTypeData.RecoveryDur;
                                }
                            }
                    }
                    break;

                case TestType.ChargeMonitor:
                    {
                        TestInfo.ChargeMonitorTestTypeData theirTypeData = (TestInfo.ChargeMonitorTestTypeData)ti.TypeData;
                        TestInfo.ChargeMonitorTestTypeData myTypeData = (TestInfo.ChargeMonitorTestTypeData)_frmNewTest.TestTypeData;
                        // For charge-monitor data, only GraphTemp and AllowCharge are compared.
                        if (theirTypeData.GraphTemp != myTypeData.GraphTemp)
                        {
                            bChanged = true;
                            theirTypeData.GraphTemp = myTypeData.GraphTemp;
                        }

                        if (theirTypeData.AllowCharge != myTypeData.AllowCharge)
                        {
                            bChanged = true;
                            theirTypeData.AllowCharge = myTypeData.AllowCharge;
                        }

                        // GraphType is not compared in this case, yet it is still copied to every
                        // test along with the two compared fields.
                        if (bChanged)
                            lock (_tests)
                            {
                                foreach (TestInfo test2 in _tests)
                                {
                                    TestInfo.ChargeMonitorTestTypeData typeData = (TestInfo.ChargeMonitorTestTypeData)test2.TypeData;
                                    typeData.GraphType = theirTypeData.GraphType;
                                    typeData.GraphTemp = theirTypeData.GraphTemp;
                                    typeData.AllowCharge = theirTypeData.AllowCharge;
                                }
                            }
                    }
                    break;

                case TestType.DutyCycle:
                    {
                        // Duty-cycle, constant-power and constant-resistance data each compare and
                        // copy only GraphType, which is also written to _chartProperties.Graph.
                        TestInfo.DutyCycleTestTypeData theirTypeData = (TestInfo.DutyCycleTestTypeData)ti.TypeData;
                        TestInfo.DutyCycleTestTypeData myTypeData = (TestInfo.DutyCycleTestTypeData)_frmNewTest.TestTypeData;
                        if (theirTypeData.GraphType != myTypeData.GraphType)
                        {
                            bChanged = true;
                            theirTypeData.GraphType = myTypeData.GraphType;

                            _chartProperties.Graph = theirTypeData.GraphType;
                        }

                        if (bChanged)
                            lock (_tests)
                            {
                                foreach (TestInfo test2 in _tests)
                                {
                                    TestInfo.DutyCycleTestTypeData typeData = (TestInfo.DutyCycleTestTypeData)test2.TypeData;
                                    typeData.GraphType = theirTypeData.GraphType;
                                }
                            }
                    }
                    break;

                case TestType.ConstantPower:
                    {
                        TestInfo.ConstantPowerTestTypeData theirTypeData = (TestInfo.ConstantPowerTestTypeData)ti.TypeData;
                        TestInfo.ConstantPowerTestTypeData myTypeData = (TestInfo.ConstantPowerTestTypeData)_frmNewTest.TestTypeData;
                        if (theirTypeData.GraphType != myTypeData.GraphType)
                        {
                            bChanged = true;
                            theirTypeData.GraphType = myTypeData.GraphType;

                            _chartProperties.Graph = theirTypeData.GraphType;
                        }

                        if (bChanged)
                            lock (_tests)
                            {
                                foreach (TestInfo test2 in _tests)
                                {
                                    TestInfo.ConstantPowerTestTypeData typeData = (TestInfo.ConstantPowerTestTypeData)test2.TypeData;
                                    typeData.GraphType = theirTypeData.GraphType;
                                }
                            }
                    }
                    break;

                case TestType.ConstantResistance:
                    {
                        TestInfo.ConstantResistanceTestTypeData theirTypeData = (TestInfo.ConstantResistanceTestTypeData)ti.TypeData;
                        TestInfo.ConstantResistanceTestTypeData myTypeData = (TestInfo.ConstantResistanceTestTypeData)_frmNewTest.TestTypeData;
                        if (theirTypeData.GraphType != myTypeData.GraphType)
                        {
                            bChanged = true;
                            theirTypeData.GraphType = myTypeData.GraphType;

                            _chartProperties.Graph = theirTypeData.GraphType;
                        }

                        if (bChanged)
                            lock (_tests)
                            {
                                foreach (TestInfo test2 in _tests)
                                {
                                    TestInfo.ConstantResistanceTestTypeData typeData = (TestInfo.ConstantResistanceTestTypeData)test2.TypeData;
                                    typeData.GraphType = theirTypeData.GraphType;
                                }
                            }
                    }
                    break;

                case TestType.Dynamic:
                    {
                        // The dynamic case uses as-casts. If either side is not dynamic data, the
                        // case does nothing and bChanged stays false.
                        TestInfo.DynamicTestTypeData theirTypeData = ti.TypeData as TestInfo.DynamicTestTypeData;
                        TestInfo.DynamicTestTypeData myTypeData = _frmNewTest.TestTypeData as TestInfo.DynamicTestTypeData;
                        if ((theirTypeData != null) && (myTypeData != null))
                        {
                            if (theirTypeData.GraphType != myTypeData.GraphType)
                            {
                                bChanged = true;
                                theirTypeData.GraphType = myTypeData.GraphType;

                                _chartProperties.Graph = theirTypeData.GraphType;
                            }
                                
                            if (theirTypeData.GraphTemp != myTypeData.GraphTemp)
                            {
                                bChanged = true;
                                theirTypeData.GraphTemp = myTypeData.GraphTemp;
                            }

                            if (bChanged)
                                lock (_tests)
                                {
                                    foreach (TestInfo test2 in _tests)
                                    {
                                        // Tests whose data is not dynamic are skipped, so a mixed
                                        // list does not throw here.
                                        TestInfo.DynamicTestTypeData typeData = test2.TypeData as TestInfo.DynamicTestTypeData;
                                        if (typeData != null)
                                        {
                                            typeData.GraphType = theirTypeData.GraphType;
                                            typeData.GraphTemp = theirTypeData.GraphTemp;
                                        }
                                    }
                                }
                        }
                    }
                    break;
                case TestType.ChargeDischarge:
                    {
                        // Charge-discharge data carries separate voltage and current graph flags,
                        // and neither one touches _chartProperties.Graph.
                        TestInfo.ChargeDischargeTestTypeData theirTypeData = ti.TypeData as TestInfo.ChargeDischargeTestTypeData;
                        TestInfo.ChargeDischargeTestTypeData myTypeData = _frmNewTest.TestTypeData as TestInfo.ChargeDischargeTestTypeData;
                        if ((theirTypeData != null) && (myTypeData != null))
                        {
                            if (theirTypeData.GraphVoltage != myTypeData.GraphVoltage)
                            {
                                bChanged = true;
                                theirTypeData.GraphVoltage = myTypeData.GraphVoltage;
                            }
                                

                            if (theirTypeData.GraphCurrent != myTypeData.GraphCurrent)
                            {
                                bChanged = true;
                                theirTypeData.GraphCurrent = myTypeData.GraphCurrent;
                            }

                            if (bChanged)
                                lock (_tests)
                                {
                                    foreach (TestInfo test2 in _tests)
                                    {
                                        // As in the dynamic case, tests without charge-discharge
                                        // data are left unchanged.
                                        TestInfo.ChargeDischargeTestTypeData typeData = test2.TypeData as TestInfo.ChargeDischargeTestTypeData;
                                        if (typeData != null)
                                        {
                                            typeData.GraphVoltage = theirTypeData.GraphVoltage;
                                            typeData.GraphCurrent = theirTypeData.GraphCurrent;
                                        }
                                    }
                                }
                        }

                        break;
                    }
            }
            // Test data is rebuilt only when a graph setting changed, but the legend is
            // reconfigured either way, so the chart reflects _chartProperties after every OK.
            if (bChanged)
            {
                RefreshTestData();
                ConfigureLegend(_chartProperties);
            }
            else
            {
                ConfigureLegend(_chartProperties);
            }
            
            // After OK the panel is marked modified even if no graph setting changed, because the
            // name and battery fields were rewritten.
            _bModified = true;
        }

        /// <summary>
        /// Writes the dialog's battery fields to the given test, then to every test in _tests, and
        /// rebuilds each listed test's description.
        /// </summary>
        private void _UpdateAllTestsFromNewTestDialog(TestInfo ti, frmNewTest form)
        {
            _UpdateTestInfoFromForm(ti, form);
            // With a null or empty list, the given test is still updated before this return, but
            // no description is rebuilt.
            if (_tests == null || _tests.Count < 1)
                return;

            lock (_tests)
            {
                // A test that is both the argument and in the list is written a second time, this
                // time followed by PopulateTestDescription.
                foreach (TestInfo test in _tests)
                {
                    _UpdateTestInfoFromForm(test, form);
                    test.PopulateTestDescription();                    
                }
            }
        }

        /// <summary>
        /// Asks the form for a TestInfo built for this test's serial and copies only the battery,
        /// power-amp and cutoff fields from it. Name, type data, samples and notes are left as they
        /// were.
        /// </summary>
        private static void _UpdateTestInfoFromForm(TestInfo ti, frmNewTest form)
        {
            TestInfo ti2 = form.FromDialog(ti.Serial);
            ti.BatteryType = ti2.BatteryType;
            ti.BatteryVoltage = ti2.BatteryVoltage;
            ti.BatteryCells = ti2.BatteryCells;
            ti.BatteryWeight = ti2.BatteryWeight;
            ti.BatteryAge = ti2.BatteryAge;
            ti.BatteryManufacturer = ti2.BatteryManufacturer;
            ti.BatteryNotes = ti2.BatteryNotes;
            ti.BatteryCapacity = ti2.BatteryCapacity;
            ti.PowerAmpType = ti2.PowerAmpType;
            ti.TestCutoffVolts = ti2.TestCutoffVolts;
        }

        
        /// <summary>
        /// Removes a test along with its chart series. Nothing happens if the test is not in the
        /// list.
        /// </summary>
        public void DeleteTest(TestInfo test)
        {
            if (!_tests.Contains(test))
                return;
            // The index is read before Remove, so it still points at the chart series at the same
            // position. This assumes series order matches the order of _tests.
            int index = _tests.IndexOf(test);
            chtData.removeSeries(index);
            _tests.Remove(test);
            _bModified = true;
            // RefreshTestData runs after the removal, so it sees the list without the deleted
            // test.
            RefreshTestData();
        }

        /// <summary>
        /// Responds to a connection change by refreshing the engine-selection dialog if that dialog
        /// is open.
        /// </summary>
        public void ConnectionsChanged(bool newConnection)
        {
            // On a new connection, a running test or a visible new-test dialog returns before any
            // repopulate. If neither applies, a visible select-engine dialog is repopulated twice:
            // once in this block and once after it.
            if (newConnection)
            {
                if (TestRunning())
                    return;
                if (_frmNewTest != null && _frmNewTest.Visible)
                    return;
                if (_frmSelectEngine != null && _frmSelectEngine.Visible)
                    _frmSelectEngine.Repopulate();
            }
            // A lost connection (newConnection false) goes straight here, so a visible
            // select-engine dialog is refreshed regardless of any running test.
            if (_frmSelectEngine != null && _frmSelectEngine.Visible)
                _frmSelectEngine.Repopulate();
        }

        /// <summary>
        /// Hands one reading to the UI thread through _baseUpdateStateInvoker without waiting for
        /// it. Before the control has a handle, the reading is dropped.
        /// </summary>
        public void updateStateInvoke(CBAEngine eng, TestInfo.CBASample sample, SecondaryData temp)
        {
            if (IsHandleCreated)
            {
                BeginInvoke(_baseUpdateStateInvoker, new object[] { eng, sample, temp});
            }
        }

        /// <summary>
        /// Stores one sample, but only while the engine's test state is Started. Returns false when
        /// the state is not Started or when any step throws.
        /// </summary>
        private bool acceptSample(double voltage, double current, TestInfo.CBASample sample, TestInfo.CBASample lastSample, double[] cells, double externalTempRaw,
            double internalTempF, double externalTempF, ref EngineUpdateState updateState)
        {
            if (updateState.Engine.TestState != TestState.Started)
                return false;

            bool result = true;

            try
            {
                // The sample is appended before the cell row. If taking the cell row throws, the
                // sample stays in Samples, the exception is logged, and the method returns false.
                updateState.TestInfo.Samples.Add(sample);
                // One row of BatteryCells readings per sample, as the chart and the file read them.
                if (cells.Length > 0)
                    updateState.TestInfo.CellSamples.AddRange(new ArraySegment<double>(cells, 0, updateState.TestInfo.BatteryCells));
                // The external temperature passed on is the raw value when Program.g_directTEMP is
                // set, otherwise Fahrenheit. The internal temperature is always Fahrenheit.
                _UpdateState_Local(voltage, current, lastSample, sample, cells, 
                    updateState.AvgInternalTempC, internalTempF, 
                    updateState.AvgExternalTempC, Program.g_directTEMP ? externalTempRaw : externalTempF,
                    ref updateState);

                // Any accepted sample marks the panel modified; _UpdateState may clear this again
                // at the end of the same heartbeat.
                _bModified = true;
            }
            catch (Exception e)
            {
                Program.g_Logger.WriteLine(ErrorLevel.WARNING, "failed to update from unit: " + e.ToString());
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Stores a pending step from a power-profile run, but only when the test has power-profile
        /// data and the engine is an MPUSB or AMP2PC engine holding a LastPowerProfileSample.
        /// Returns true only when it consumed such a step; on false, _UpdateState falls back to its
        /// normal sampling.
        /// </summary>
        private bool acceptPowerProfileSample(CBAEngine eng, double voltage, double current, double[] cells, double externalTempRaw, double internalTempF, double externalTempF, EngineUpdateState updateState)
        {
            bool result = false;

            TestInfo.PowerProfileTestTypeData lppTypeData = updateState.TestInfo.TypeData as TestInfo.PowerProfileTestTypeData;

            if (lppTypeData != null)
            {
                // Other engine types never store power-profile steps here, even if the test has
                // power-profile data.
                if (eng is EngineMPUSB || eng is EngineAMP2PC)
                {
                    if ((eng is EngineMPUSB && ((EngineMPUSB)eng).LastPowerProfileSample != null) ||
                        (eng is EngineAMP2PC && ((EngineAMP2PC)eng).LastPowerProfileSample != null))
                    {
                        if (eng is EngineMPUSB)
                        {
                            // Setting LastPowerProfileSample to null right after adding it means
                            // each pending step is stored once. A later heartbeat takes this path
                            // again only when the engine sets a new one.
                            updateState.TestInfo.AddSample(((EngineMPUSB)eng).LastPowerProfileSample);
                            ((EngineMPUSB)eng).LastPowerProfileSample = null;
                        }
                        else
                        {
                            updateState.TestInfo.AddSample(((EngineAMP2PC)eng).LastPowerProfileSample);
                            ((EngineAMP2PC)eng).LastPowerProfileSample = null;
                        }
                        // Each step takes its row of cell readings, as acceptSample does.
                        if (cells.Length > 0)
                            updateState.TestInfo.CellSamples.AddRange(new ArraySegment<double>(cells, 0, updateState.TestInfo.BatteryCells));

                        // Each stored step gets a voltage note, with text like "12.6 V" for a
                        // voltage of 12.6. The note is put on the last chart series and shown or
                        // hidden by ShowVoltageNotes.
                        NoteData lppNote = new NoteData(new Font(Font, FontStyle.Regular));
                        lppNote.Text = voltage + " V";
                        lppNote.SeriesIndex = chtData.NumSeries - 1;
                        // The note records the last sample index, while the chart label goes one
                        // point earlier. For example, with 5 samples the note's PointIndex is 4
                        // and addLabel receives 3.
                        lppNote.PointIndex = updateState.TestInfo.Samples.Count - 1;
                        lppNote.VoltageNote = true;
                        chtData.addLabel(lppNote, lppNote.SeriesIndex, lppNote.PointIndex - 1);
                        lppNote.ConfigureLabel(_chartProperties.ShowVoltageNotes);

                        updateState.TestInfo.Notes.Add(lppNote);

                        _bModified = true;

                        // The display gets the second-to-last sample as the previous one, and the
                        // last sample's time with this heartbeat's voltage, current and
                        // temperature. With samples at 10 s and 20 s, it gets the 10 s sample and
                        // a new 20 s sample. With only one sample, the previous one is made up at
                        // time 0.
                        TestInfo.CBASample finalPrevSample, finalSample;
                        int sampleCount = updateState.TestInfo.Samples.Count;
                        if (sampleCount > 1)
                            finalPrevSample = updateState.TestInfo.Samples[sampleCount - 2];
                        else
                            finalPrevSample = new TestInfo.CBASample(0, voltage, current, Program.g_directTEMP ? externalTempRaw : externalTempF);

                        // With no samples at all, the final sample starts as that made-up time-0
                        // sample.
                        finalSample = sampleCount > 0 ? updateState.TestInfo.Samples[sampleCount - 1] : finalPrevSample;
                        finalSample = new TestInfo.CBASample(finalSample.Time, voltage, current, Program.g_directTEMP ? externalTempRaw : externalTempF);

                        // The panel's AvgInternalTempC and AvgExternalTempC fields are posted
                        // here, not the copies in updateState; _UpdateState sets both from the
                        // same reading. The handle of the async call is kept in
                        // _updateStateAsyncResult.
                        _updateStateAsyncResult =
                            BeginInvoke(_updateStateInvoker, new object[] { voltage, current, finalPrevSample, finalSample, cells, AvgInternalTempC, internalTempF, AvgExternalTempC, Program.g_directTEMP ? externalTempRaw : externalTempF, updateState });
                        result = true;
                    }
                }

            }

            return result;
        }

        /// <summary>
        /// Posts the live readings to the UI with no samples and no cells. Zero fills the
        /// average-internal and internal-Fahrenheit slots, tempC goes into the average-external
        /// slot, and tempF into the external-temperature slot.
        /// </summary>
        private void updateDisplay(double voltage, double current, double tempF, double tempC, ref EngineUpdateState updateState)
        {
            if (IsHandleCreated)
            {
                BeginInvoke(_updateStateInvoker, new object[] { voltage, current, null, null, null, 0, 0, tempC, tempF, updateState });
            }
        }

        /// <summary>
        /// This is the main "heartbeat" function for receiving information from the battery tester. 
        /// It's high priority so if changing anything in this function, be careful to keep it fast.
        /// </summary>
        public void _UpdateState(CBAEngine eng, TestInfo.CBASample sample, SecondaryData temperatureInfo)
        {
            // These are stored before any early return, so lastSample and lastTempInfo hold the
            // newest reading even while paused or for an engine with no update state.
            lastSample = sample;
            lastTempInfo = temperatureInfo;

            // A paused test updates neither display nor samples; only the two fields above change.
            if (eng.TestState == TestState.Paused)
                return;

            if (IsDisposed)
                return;

            EngineUpdateState updateState;
            // Only engines with an entry in m_EngineUpdateStates are handled; for any other engine
            // the heartbeat stops here.
            if (!EngineUpdateState.TryFind(eng, m_EngineUpdateStates, out updateState))
                return;

            // The newest voltage and average temperatures are kept both on the engine's state and
            // on the panel. acceptPowerProfileSample reads the panel copies.
            updateState.lastVoltage = sample.Voltage;
            updateState.AvgInternalTempC = temperatureInfo.avgInternalTempC;
            updateState.AvgExternalTempC = temperatureInfo.avgExternalTempC;

            _lastVoltage = sample.Voltage;
            this.AvgInternalTempC = temperatureInfo.avgInternalTempC;
            this.AvgExternalTempC = temperatureInfo.avgExternalTempC;

            // The cell monitor's latest readings go with each sample taken below.
            double[] cells = this.CellRead != null && CellRead.Cells != null ? CellRead.Cells : new double[] { };
            // A missing cell monitor gives an empty array, and acceptSample then skips the cell
            // row.
            TestInfo.CBASample previousSample = null;
            
            double voltage = sample.Voltage;
            double current = sample.Current;
            double internalTempF = temperatureInfo.avgInternalTempF;
            double internalTempC = temperatureInfo.avgInternalTempC;
            // External Fahrenheit comes from the sample itself, while the other temperatures come
            // from temperatureInfo.
            double externalTempF = sample.Temperature;
            double externalTempC = temperatureInfo.avgExternalTempC;
            double externalTempRaw = temperatureInfo.avgExternalTempRaw;
            double time = sample.Time;

            try
            {
                // BeginInvoke throws InvalidOperationException when the control has no window
                // handle. That exception is ignored, so the rest of the heartbeat still runs.
                BeginInvoke(_testTimeStatusInvoker, new object[] { (long)sample.Time });
            }
            catch (InvalidOperationException)
            {

            }

                // The live display is updated on every unpaused heartbeat, whether or not a test
                // is running.
                updateDisplay(voltage, current, externalTempF, externalTempC, ref updateState);

                if (updateState.TestInfo != null)
                {
                    // Samples are taken only when both the panel and the reading report a running
                    // test.
                    if (TestRunning() && temperatureInfo.TestRunning)
                    {
                        // A consumed power-profile step replaces normal sampling for this
                        // heartbeat, so none of the branches below run.
                        if (!acceptPowerProfileSample(eng, voltage, current, cells, externalTempRaw, internalTempF, externalTempF, updateState))
                        {
                            // With no samples yet, the schedule is reset to 0, and the previous
                            // sample is made up at time 0 from the current readings.
                            if (updateState.TestInfo.Samples.Count <= 0)
                            {
                                updateState.NextSampleTime = 0;
                                updateState.LastTime = 0;

                                previousSample = new TestInfo.CBASample(0, voltage, current, Program.g_directTEMP ? externalTempRaw : externalTempF);

                                // A time-0 first sample is stored only when the reported time is
                                // zero or negative and the rate is below one second. Other first
                                // samples come from the branches below.
                                if (time <= 0 && updateState.TestInfo.SampleRate < 1) // First sample
                                {
                                    sample = new TestInfo.CBASample(0, voltage, current, Program.g_directTEMP ? externalTempRaw : externalTempF);
                                    acceptSample(voltage, current, sample, previousSample, cells, externalTempRaw, internalTempF, externalTempF, ref updateState);
                                }
                            }
                            else
                            {
                                previousSample = updateState.TestInfo.Samples[updateState.TestInfo.Samples.Count - 1];
                            }

                            // For rates below one second (except on AMP2PC), every buffered
                            // reading in manySamples is checked. A reading is kept when it reaches
                            // NextSampleTime, and the schedule then moves one period past it. With
                            // rate 0.5 and NextSampleTime 3.0, readings at 2.9, 3.0, 3.2 and 3.5
                            // give samples at 3.0 and 3.5, and NextSampleTime ends at 4.0.
                            if (updateState.TestInfo.SampleRate < 1 && !(eng is EngineAMP2PC))
                            {
                                for (int i = 0; i < temperatureInfo.manySamples.Count; i++)
                                {
                                    sample = ((TestInfo.CBASample)temperatureInfo.manySamples[i]);
                                    if (sample.Time >= updateState.NextSampleTime)
                                    {


                                        // At a rate of exactly 0.1 (an exact double compare), the
                                        // stored time is the scheduled time rather than the
                                        // reading's. A reading at 1.23 with NextSampleTime 1.2 is
                                        // stored at 1.2, and the next sample is due at 1.3.
                                        if (updateState.TestInfo.SampleRate == 0.1)
                                        {
                                            sample = new TestInfo.CBASample(updateState.NextSampleTime,
                                                sample.Voltage, sample.Current, sample.Temperature);
                                        }

                                        // The voltage and current arguments here are this
                                        // heartbeat's values; the buffered reading's own values
                                        // travel inside sample.
                                        acceptSample(voltage, current, sample, previousSample, cells, externalTempRaw, internalTempF, externalTempF, ref updateState);

                                        updateState.NextSampleTime = sample.Time + updateState.TestInfo.SampleRate;
                                        previousSample = sample;
                                    }
                                }
                            }
                            else
                            {
                                // Otherwise, at most one sample per heartbeat is stored, at the
                                // reported time clamped to 0. With rate 5 and NextSampleTime 10, a
                                // heartbeat at 9.8 s is skipped. One at 10.1 s is stored, and the
                                // next is then due at 15.1 s, so the schedule follows the actual
                                // times.
                                if (time <= 0)
                                    time = 0;

                                sample = new TestInfo.CBASample(time, voltage, current, Program.g_directTEMP ? externalTempRaw : externalTempF);

                                if (sample.Time >= updateState.NextSampleTime)
                                {
                                    acceptSample(voltage, current, sample, previousSample, cells, externalTempRaw, internalTempF, externalTempF, ref updateState);

                                    updateState.NextSampleTime = sample.Time + updateState.TestInfo.SampleRate;
                                }
                            }


                        }

                        // The jaggies check runs after this heartbeat's samples are stored, and
                        // only during a running test.
                        if (ShouldDetectJaggiesInRealTime())
                            DetectJaggies();


                    }


                    // While a test runs, this clears the flag that acceptSample set earlier in the
                    // same heartbeat; a change made after the run stays marked.
                    if (_bModified && TestRunning() && temperatureInfo.TestRunning)
                    {
                        _bModified = false;
                    }
                }

            // Without a test on this engine's state, the stop check is skipped.
            if (updateState.TestInfo == null)
                return;

            // The stop check gets the panel's _testInfo and the current value of sample. After the
            // loops, that may be the last buffered or rebuilt sample rather than the one that
            // arrived.
            CheckStopTest(_testInfo, eng, sample, temperatureInfo);
        }

        /// <summary>
        /// Copies the engine's AvgVoltage into its update state's lastVoltage. If the engine has no
        /// update state, nothing happens.
        /// </summary>
        private void _UpdateAvgVoltage(CBAEngine eng)
        {
            EngineUpdateState updateState;
            if (EngineUpdateState.TryFind(eng, m_EngineUpdateStates, out updateState))
            {
                updateState.lastVoltage = eng.AvgVoltage;
            }
        }
    }
}

/*
 * Handles the chart side of a test panel. It refreshes the status area from the test selected on
 * the chart, reacts to keys and to tests dragged between panels, and carries out context-menu
 * actions on series, notes and the tab. Most series actions first map the chart's selected series
 * back to an entry in the test list through TestSeriesSelection, which also sets the shared
 * selected-test field; they then edit that test, set the modified flag and call RefreshTestData to
 * redraw. The panel can also save its test list, export one test, a summary or the chart image,
 * and report whether its engines are running. Every save goes through ToFile, which clears the
 * modified flag and marks the panel saved.
 */
namespace IXMENEX
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Diagnostics;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Drawing.Printing;
    using System.IO;
    using System.Windows.Forms;
    using System.Xml;
    using C1.Win.C1Command;
    using C1.Win.C1Input;
    using C1.Win.C1Ribbon;
    using IXMENEX.Charting;
    using IXMENEX.Charting.Component1;
    using IXMENEX.Properties;
    using C1.Win.C1Chart;
    using System.Globalization;

    internal partial class FrmCBAPanel : C1DockingTabPage
    {
        /// <summary>
        /// Updates the undocked window and the Test Status based on the selected test or
        /// if the test is still running
        /// </summary>
        /// <param name="passLine">the pass line to draw on the chart</param>
        private void _UpdateTestStatusDataFromChart(ref double passLine)
        {
            // Each guard returns with the status display and passLine untouched: when there is no
            // selected test, no type data, or no samples to read the last current from.
            if (this._selectedTest == null)
            {
                return;
            }

            if (this._selectedTest.TypeData == null)
            {
                return;
            }

            if (this._selectedTest.Samples.Count == 0)
            {
                return;
            }

            // This return also skips the pass/fail check, so passLine keeps the caller's value for
            // a live test.
            if (this._IsCurrentTestLive())
            {
                // skip doing a lot of extra work if we know it's live
                return;
            }

            // Power-profile tests only fill the statistics box, and every other type goes through
            // the status-bar fields below. The pass/fail and voltage-drop steps after this block
            // run for both branches.
            if (this._selectedTest.TypeData is TestInfo.PowerProfileTestTypeData)
            {
                this.UpdateStatisticsBox(this._selectedTest, this._selectedTest.TypeData);
            }
            else
            {
                this._UpdateStatusBarColorToTest(this._selectedTest);

                if (this._selectedTest.TypeData is TestInfo.InternalResistanceTestTypeData)
                {
                    TestInfo.InternalResistanceTestTypeData itype = this._selectedTest.TypeData as TestInfo.InternalResistanceTestTypeData;
                    // Two-tier tests show both limits through the second current field and clear
                    // the single-current field by passing null. Single-tier tests show the current
                    // of the last sample.
                    if (itype.isTwoTier)
                    {
                        // this updates the 2-tier limits
                        this._UpdateStatusCurrent2Load(itype.handleCurrent());
                        this._UpdateLiveStatusCurrentLoad((string)null);
                    }
                    else
                    {
                        this._UpdateLiveStatusCurrentLoad(this._selectedTest.Samples[this._selectedTest.Samples.Count - 1].Current, this._selectedTest);
                    }
                }
                else
                {
                    this._UpdateLiveStatusCurrentLoad(this._selectedTest.Samples[this._selectedTest.Samples.Count - 1].Current, this._selectedTest);
                }

                this._UpdateLiveStatusPowerLoad(null);

                if (!(this._selectedTest.TypeData is TestInfo.InternalResistanceTestTypeData))
                {
                    // Capacity fields are skipped for internal-resistance tests. Watt-hours use
                    // the recorded power capacity when it is positive, otherwise amp-hours times
                    // battery voltage: 2.5 Ah at 12 V shows "30.000".
                    this._UpdateStatusAmpHr(this._selectedTest.TestedCapacity.ToString("#,##0.000"));
                    if (_selectedTest.PowerCapacity > 0)
                        this._UpdateStatusWattHr(_selectedTest.PowerCapacity.ToString("#,##0.000"));
                    else
                        this._UpdateStatusWattHr((_selectedTest.TestedCapacity * _selectedTest.BatteryVoltage).ToString("#,##0.000"));
                }

                // update ir for discharge & charge tests
                if (this._selectedTest.TypeData is TestInfo.InternalResistanceTestTypeData)
                {
                    TestInfo.InternalResistanceTestTypeData ir = this._selectedTest.TypeData as TestInfo.InternalResistanceTestTypeData;

                    // Two-tier tests take their resistance text from the type data's own
                    // statistics method. Otherwise resistance shows only when the type data
                    // reports it valid, and null clears the field.
                    if (ir.isTwoTier)
                    {
                        this._UpdateStatusResistance(ir.handleResistanceStats(this._selectedTest));
                    }
                    else
                    {
                        this._UpdateStatusResistance((this._selectedTest.TypeData.isInternalResistanceValid() ? this._selectedTest.InternalResistance().ToString("0.000") : null));
                    }
                }
                else
                {
                    this._UpdateStatusResistance((this._selectedTest.TypeData.isInternalResistanceValid() ? this._selectedTest.InternalResistance().ToString("0.000") : null));
                }

                this._UpdateStatusCycles(null);

                this._UpdateStatusTestTime(this._selectedTest.TestTime);
            }

            // Only discharge tests with pass/fail enabled get a pass line; it is written back
            // through the ref parameter for the chart to draw.
            TestInfo.DischargeTestTypeData dtype = this._selectedTest.TypeData as TestInfo.DischargeTestTypeData;
            if (dtype != null && dtype.PassFail)
            {
                passLine = dtype.GetPassLine(this._selectedTest);

                IXMENEX.Charting.ICBASeries series = this.chtData.SelectedSeries;
                if (series.Length > 0)
                {
                    // The test passes when the pass line lies before the selected series' last X
                    // value. A pass line of 30 with the series ending at 45 shows PASS; with the
                    // series ending at 25 it shows FAIL. An empty series shows neither.
                    if (passLine < series.getX(series.Length - 1))
                    {
                        this._SetSecondaryStatus("PASS");
                    }
                    else
                    {
                        this._SetSecondaryStatus("FAIL");
                    }
                }
            }
            else
            {
                string msg;
                // Other tests show a message only for stop reasons that map to one.
                if (this._CheckGetStopReasonSecondaryStatusMsg(this._selectedTest, out msg))
                {
                    this._SetSecondaryStatus(msg);
                }
            }

            // Runs for every test that got past the guards, power-profile tests included.
            this._DisplayVoltageDropAndCurrentStatus(this._selectedTest);
        }

        /// <summary>
        /// Maps a test's stop reason to the secondary status text. It returns false with an empty
        /// message for normal endings and for reasons that carry no status text, and true with the
        /// text for failures and limits. A reason not listed asserts through the logger and then
        /// throws, so each new stop reason needs a case here.
        /// </summary>
        private bool _CheckGetStopReasonSecondaryStatusMsg(TestInfo ti, out string msg)
        {
            msg = "";

            switch (ti.WhyStop)
            {
                default:
                    Program.g_Logger.Assert(false, "unimplemented: status reporting of test stop reason");
                    throw new InvalidProgramException("unreachable");

                case StopReasons.PassEnd:
                case StopReasons.Done:
                case StopReasons.CDTest:
                    return false;

                // These end the test without a message, the same as the normal endings above.
                case StopReasons.NotRecorded:
                case StopReasons.InternalTemp:
                case StopReasons.BatteryTemp:
                case StopReasons.UserStop:
                case StopReasons.Disconnected:
                case StopReasons.CDInAInB:
                case StopReasons.ZeroVoltage:
                case StopReasons.PacketLost:
                case StopReasons.TimedOut:
                    return false;

                // Several reasons share one message; for example, both over-power reasons report
                // Overpowered and all three low-voltage reasons report LowVoltage.
                case StopReasons.Fail:
                    msg = "FAIL";
                    break;
                case StopReasons.OverPower:
                case StopReasons.ChargerOverPower:
                    msg = "Overpowered";
                    break;
                case StopReasons.ChargedBattery:
                    msg = "BatteryCharged";
                    break;
                case StopReasons.MaxDischargeTime:
                case StopReasons.MaxCharge:
                    msg = "UserLimit";
                    break;
                case StopReasons.LowVoltage:
                case StopReasons.PassLowV:
                case StopReasons.CDBelowVolt:
                    msg = "LowVoltage";
                    break;
                case StopReasons.CDOverVolt:
                    msg = "HighVoltage";
                    break;
                case StopReasons.AIUInternal:
                    msg = "AIUError";
                    break;
                case StopReasons.FuseBlown:
                    msg = "FuseBlown";
                    break;
            }

            return true;
        }

        /// <summary>
        /// Sets passLine from a discharge test with pass/fail enabled without touching the status
        /// display; for any other test the caller's value stays. A selected test is expected, since
        /// its type data is read directly.
        /// </summary>
        private void _CheckGetDischargeTestPassLine(ref double passLine)
        {
            TestInfo.DischargeTestTypeData dtype = this._selectedTest.TypeData as TestInfo.DischargeTestTypeData;
            if (dtype == null)
            {
                return;
            }

            if (dtype.PassFail)
            {
                passLine = dtype.GetPassLine(this._selectedTest);
            }
        }

        /// <summary>
        /// Determins if the current test is still running
        /// </summary>
        /// <returns>true if the test is running</returns>
        private bool _IsCurrentTestLive()
        {
            // A test counts as live only when the engines report a running state and the selected
            // test is the same object as the last entry in the test list.
            return (this.TestRunning() && this._selectedTest != null && this._tests != null && this._tests[this._tests.Count - 1] == this._selectedTest);
        }

        #region Chart Catch FormsEvents

        /// <summary>
        /// Delete removes the selected series only when one is selected, F5 reloads the chart, and
        /// Shift is reported to the main window as pressed, with KeyUp reporting its release.
        /// Setting Handled keeps the chart from processing these keys as well.
        /// </summary>
        public void chtData_KeyDown(object sender, KeyEventArgs e)
        {
            Keys key = e.KeyCode;

            switch (key)
            {
                case Keys.Delete:
                    {
                        if (chtData.HasSelectedSeries)
                        {
                            e.Handled = true;
                            this.cmSeriesDelete_Click(sender, EventArgs.Empty);
                        }
                    }
                    break;
                case Keys.F5:
                    e.Handled = true;
                    RefreshTestData();
                    break;
                case Keys.ShiftKey:
                    {
                        (Program.g_frmMain as FrmMain).shiftKeyPressedReleased(true);
                        e.Handled = true;
                    }
                    break;
                default:
                    break;
            }
        }

        private void chtData_DragEnter(object sender, DragEventArgs e)
        {
            // On entry only data carrying the named test format gets an effect; DragOver then
            // refines it as the pointer moves.
            if (e.Data.GetDataPresent("IXMENEX Test"))
            {
                e.Effect = DragDropEffects.Move;
            }
        }

        void chtData_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
        }

        private void chtData_DragOver(object sender, DragEventArgs e)
        {
            // Chooses the drop effect from the modifier keys. Drops from this same panel, or from
            // a panel of another test type, return without changing the effect.
            if (!e.Data.GetDataPresent(typeof(TestDragDropInfo)))
            {
                e.Effect = DragDropEffects.None;
                return;
            }

            TestDragDropInfo info = (TestDragDropInfo)e.Data.GetData(typeof(TestDragDropInfo));

            if (info.SourcePanel == this)
            {
                return;
            }

            if (info.SourceType != this._testType)
            {
                return;
            }

            // CTRL+ALT
            if ((e.KeyState & 40) == 40
                    && (e.AllowedEffect & DragDropEffects.Link) == DragDropEffects.Link)
            {
                // KeyState 40 is the Ctrl bit 8 plus the Alt bit 32. The checks run from the most
                // specific combination down, so Ctrl+Shift reaches the Shift test first and gives
                // Move.
                e.Effect = DragDropEffects.Link;

                return;
            }
            // ALT
            if ((e.KeyState & 32) == 32
                    && (e.AllowedEffect & DragDropEffects.Link) == DragDropEffects.Link)
            {
                e.Effect = DragDropEffects.Link;

                return;
            }
            // SHIFT
            if ((e.KeyState & 4) == 4
                    && (e.AllowedEffect & DragDropEffects.Move) == DragDropEffects.Move)
            {
                e.Effect = DragDropEffects.Move;

                return;
            }
            // CTRL
            if ((e.KeyState & 8) == 8
                    && (e.AllowedEffect & DragDropEffects.Copy) == DragDropEffects.Copy)
            {
                e.Effect = DragDropEffects.Copy;

                return;
            }

            // With no usable modifier the drop defaults to Move, or to None when the source does
            // not allow moving.
            if ((e.AllowedEffect & DragDropEffects.Move) == DragDropEffects.Move)
            {
                e.Effect = DragDropEffects.Move;

                return;
            }

            e.Effect = DragDropEffects.None;
        }

        private void chtData_DragDrop(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(typeof(TestDragDropInfo)))
            {
                return;
            }

            TestDragDropInfo info = (TestDragDropInfo)e.Data.GetData(typeof(TestDragDropInfo));
            if (info.SourceType != this._testType)
            {
                return;
            }

            // Link effects, chosen with Alt, add nothing here; only Copy and Move bring the test
            // in.
            if (e.Effect != DragDropEffects.Copy && e.Effect != DragDropEffects.Move)
            {
                return;
            }

            // The test is cloned before a Move deletes it from the source panel, so this panel
            // holds its own copy once the source list changes.
            this._tests.Add((TestInfo)info.SourceTest.Clone());
            this._bModified = true;

            if (e.Effect == DragDropEffects.Move)
            {
                info.SourcePanel.DeleteTest(info.SourceTest);
            }

            // Focus moves to this panel before the chart is rebuilt with the added test.
            this.Select();

            this.RefreshTestData();
        }

        void chtData_MouseUp(object sender, MouseEventArgs e)
        {
            // Releasing the mouse clears the stored mouse-down rectangle.
            this._mouseDownRect = Rectangle.Empty;
        }

        public void chtData_KeyUp(object sender, KeyEventArgs e)
        {
            Keys key = e.KeyCode;
            switch (key)
            {
                case Keys.ShiftKey:
                    {
                        (Program.g_frmMain as FrmMain).shiftKeyPressedReleased(false);
                        e.Handled = true;
                    }
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region Context Menu Handling

        public void cmSeriesProperties_Click(object sender, EventArgs e)
        {
            try
            {
                if (!chtData.HasSelectedSeries)
                {
                    return;
                }

                // The wait cursor is restored in finally even when the properties dialog throws,
                // and errors go to the program error handler.
                this.Cursor = Cursors.WaitCursor;

                ShowTestProperties(this._selectedTest);
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        private void cmSeriesAddNote_Click(object sender, EventArgs e)
        {
            try
            {
                // The right-click series value is used as an index into the test list, while the
                // label is attached to the chart's selected series at the right-clicked point.
                int series = this._lastRightClickSeries;
                int point = this._lastRightClickPoint;
                // The note-properties dialog is created once and reused for later notes and label
                // edits.
                if (this._frmNoteProperties == null)
                {
                    this._frmNoteProperties = new frmNoteProperties();
                }

                NoteData nd = new NoteData(new Font(this.Font, FontStyle.Regular));

                // Nothing is added when the dialog is cancelled.
                DialogResult dr = this._frmNoteProperties.ShowDialog(Program.g_frmMain, nd);
                if (dr == DialogResult.OK)
                {
                    // series is the test's index; the label goes on the chart series that was clicked.
                    this.chtData.addLabel(nd, this.chtData.SelectedSeriesIndex, point);
                    // The note records the series and point it is attached to; its label is then
                    // configured from the chart's voltage-note setting and shown before the note
                    // joins the test's notes and the panel is marked modified.
                    nd.SeriesIndex = this.chtData.SelectedSeriesIndex;
                    nd.PointIndex = point;
                    nd.ConfigureLabel(this._chartProperties.ShowVoltageNotes);
                    nd.ChartLabel.IsVisible = true;
                    this._tests[series].Notes.Add(nd);
                    this._bModified = true;
                }
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        private void cmSeriesAnnotateDatapoint_Click(object sender, EventArgs e)
        {
            try
            {
                int series = this._lastRightClickSeries;
                int point = this._lastRightClickPoint;

                NoteData nd = new NoteData(new Font(this.Font, FontStyle.Regular));

                // A point past the end of the selected test's samples is logged as a warning and
                // no note is made.
                if (_selectedTest != null && point >= _selectedTest.Samples.Count)
                {
                    Program.g_Logger.WriteLine(ErrorLevel.WARNING, "could not annotate point: " + point.ToString() + " >= " + _selectedTest.Samples.Count.ToString());

                    return;
                }

                // A value of -1 marks that there is no selected test, which leaves the time text
                // empty below.
                double timeInSec = (_selectedTest != null) ? _selectedTest.Samples[point].Time : -1;

                // Times over 60 seconds show as minutes with two decimals, shorter ones as whole
                // seconds: 150 s gives "2.50 minutes" and 45.7 s gives "45 seconds".
                string timeUnits = (timeInSec != -1)
                    ? timeInSec > 60.0f
                        ? ((double)timeInSec / 60.0f).ToString("0.00") + " minutes"
                        : ((int)timeInSec).ToString() + " seconds"
                    : "";


                if (!String.IsNullOrEmpty(timeUnits))
                {
                    timeUnits = String.Format(" ({0})", timeUnits);
                }
                // The note text lists the series label, the point number with its time, the X and
                // Y values and the sample tooltip, one per line.
                nd.Text = chtData.SelectedSeries.Label + "\n";
                nd.Text += String.Format("data point {0:0}{1}\n", point, timeUnits);
                // For watts and amps graphs the X line shows the sample's current instead of the
                // series' X value, still under the X axis title.
                if (_selectedTest.TypeData.GetTheGraphType() == GraphType.Watts
                    || _selectedTest.TypeData.GetTheGraphType() == GraphType.Amps)
                {
                    nd.Text += String.Format(chtData.AxisX.Text + " = {0:0.#####}\n", _selectedTest.Samples[point].Current);
                }
                else
                {
                    nd.Text += String.Format(chtData.AxisX.Text + " = {0:0.#####}\n", chtData.SelectedSeries.getX(point));
                }

                // The Y line uses the Y2 axis title when Y2 is enabled, but the value always comes
                // from the selected series.
                if (!chtData.Y2Enabled)
                {
                    nd.Text += String.Format(chtData.AxisY.Text + " = {0:0.#####}\n", chtData.SelectedSeries.getY(point));
                }
                else
                {
                    nd.Text += String.Format(chtData.AxisY2.Text + " = {0:0.#####}\n", chtData.SelectedSeries.getY(point));
                }
                nd.Text += CBAC1Chart.GetSampleToolTip(_selectedTest, point, chtData.AxisX, chtData.AxisY).Trim();

                // The label is registered the same way as in the add-note handler.
                this.chtData.addLabel(nd, this.chtData.SelectedSeriesIndex, point);
                nd.SeriesIndex = this.chtData.SelectedSeriesIndex;
                nd.PointIndex = point;
                nd.ConfigureLabel(this._chartProperties.ShowVoltageNotes);
                nd.ChartLabel.IsVisible = true;
                this._tests[series].Notes.Add(nd);
                this._bModified = true;
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Hides the selected test data series.
        /// </summary>
        public void hideTestToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Nothing happens without a selected chart series.
            if (!chtData.HasSelectedSeries)
            {
                return;
            }

            int testSelected;
            int cellSelected;
            // Resolves the chart selection to a test index and also makes that test the selected
            // test.
            this.TestSeriesSelection(out testSelected, out cellSelected);

            // Toggles that test's Hide flag and mirrors it on the menu item's check mark before
            // redrawing.
            this._tests[testSelected].Hide = !this._tests[testSelected].Hide;
            this.cmSeriesHide.Checked = this._tests[testSelected].Hide;
            this.RefreshTestData();
        }

        public void hideOtherTestsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!chtData.HasSelectedSeries)
            {
                return;
            }

            int testSelected;
            int cellSelected;
            this.TestSeriesSelection(out testSelected, out cellSelected);
            for (int i = 0; i < this._tests.Count; i++)
            {
                // Every test except the selected one is hidden, and the selected one is shown if
                // it was hidden.
                this._tests[i].Hide = !(i == testSelected);
                // The check mark ends up matching the last test in the list.
                this.cmSeriesHide.Checked = this._tests[i].Hide;
            }


            this.RefreshTestData();
        }

        public void unhideAllTestsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < this._tests.Count; i++)
            {
                // Clears Hide on every test; the redraw then shows them all.
                this._tests[i].Hide = false;
                this.cmSeriesHide.Checked = this._tests[i].Hide;
            }

            this.RefreshTestData();
        }

        public bool TestRunning()
        {
            // With a second or third engine attached, the panel counts as running only while each
            // of them reports the same state as the first engine; any mismatch returns false.
            // After that, running means the first engine exists and is not Stopped.
            if (this.NullableEngine2 != null || this.NullableEngine3 != null)
            {
                Program.g_Logger.Assert(this.NullableEngine != null, "expected unit to exist");

                if (this.NullableEngine2 != null
                    && this.NullableEngine.TestState != this.NullableEngine2.TestState)
                {
                    return false;
                }

                if (this.NullableEngine3 != null
                    && this.NullableEngine.TestState != this.NullableEngine3.TestState)
                {
                    return false;
                }
            }
            bool testRunning = (this.NullableEngine != null && this.NullableEngine.TestState != TestState.Stopped);
            return testRunning;
        }

        public void cmSeriesDelete_Click(object sender, EventArgs e)
        {
            try
            {
                if (!chtData.HasSelectedSeries)
                {
                    return;
                }

                int testSelected;
                int cellSelected;
                this.TestSeriesSelection(out testSelected, out cellSelected);

                // The last test is not deleted while a test runs.
                if (this.TestRunning() && testSelected == this._tests.Count - 1)
                {
                    return;
                }

                // Selecting a test's main series deletes the whole test after confirmation;
                // selecting a cell series only blanks that cell's readings.
                if (testSelected >= 0 && cellSelected < 0)
                {
                    DialogResult dr = Program.PromptUser(Program.g_frmMain,
                    string.Format(CultureInfo.InvariantCulture, "Are you sure you want to delete test '{0}'?", this._selectedTest.Name), MessageBoxButtons.OKCancel,
                    MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);

                    if (dr == DialogResult.Cancel)
                    {
                        return;
                    }

                    // If the removed test is also the panel's current test-info reference, that
                    // reference is cleared too.
                    this._tests.Remove(this._selectedTest);
                    if (this._selectedTest.Equals(this._testInfo))
                    {
                        this._testInfo = null;
                    }
                }
                else
                {
                    // CellSamples holds BatteryCells values per sample, cell 1 first, so a cell's
                    // values sit at a fixed offset in each group. With 4 cells and cell 2
                    // selected, indexes 1, 5, 9 and so on are set to Int32.MinValue and the series
                    // leaves the legend.
                    for (int i = 0; i < this._selectedTest.CellSamples.Count; i += this._selectedTest.BatteryCells)
                    {
                        this._selectedTest.CellSamples[i + (cellSelected - 1)] = Int32.MinValue;
                    }
                    this.chtData.SelectedSeries.InLegend = false;
                }

                // Both branches then redraw, mark the panel modified and update the test state.
                this.RefreshTestData();

                this._bModified = true;

                this.SetTestState();
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
        }

        /// <summary>
        /// Extracts a selected portion of a test and creates a new test.
        /// </summary>
        private void extractTestToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.ExtractSelectedTest();
        }

        /// <summary>
        /// Truncates or changes the length of a selected test.
        /// </summary>
        private void truncateTestToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.TruncateSelectedTest();
        }

        /// <summary>
        /// Combines a selected test to another selected test.
        /// </summary>
        private void combineTestToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.CombineSelectedTest();
        }

        public void SmoothenCurve_Click(object sender, EventArgs e)
        {
            this.SmoothenCurve();
        }

        #endregion

        /// <summary>
        /// Gets the selected test and the cell reader used for allowing adding of notes to the chart at a particular
        /// battery.
        /// </summary>
        /// <param name="testSelected">currently selected test index, starting from 0</param>
        /// <param name="cellSelected">currently selected cell index, cells starting from 1</param>
        private void TestSeriesSelection(out int testSelected, out int cellSelected)
        {
            // Chart series are laid out test by test: one main series per test, followed by one
            // series per battery cell when the test has a nonzero CellReaderSerial. The loop walks
            // tests alongside series to find which test, and which cell if any, owns the selected
            // series.
            int testIndex = 0;
            testSelected = cellSelected = -1;

            //Test selected may not be the primary test if a CBA has multiple CBB attached to it.

            for (int seriesIndex = 0; seriesIndex < this.chtData.NumSeries; seriesIndex++)
            {
                TestInfo ti = this._tests[testIndex];

                if (this.chtData.SelectedSeriesIndex == seriesIndex)
                {
                    // the x-axis series are in the tests
                    testSelected = testIndex;
                    this._selectedTest = ti;
                    break;
                }

                if (ti.CellReaderSerial != 0)
                {
                    // Example: test 0 has a cell reader with 3 cells, so it owns series 0 to 3 and
                    // test 1 starts at series 4. Selecting series 2 gives test 0, cell 2;
                    // selecting series 4 skips series 1 to 3 and lands on test 1.
                    if (this.chtData.SelectedSeriesIndex > seriesIndex && this.chtData.SelectedSeriesIndex <= seriesIndex + ti.BatteryCells)
                    {
                        // the cell series are in the tests
                        this._selectedTest = ti;
                        testSelected = testIndex;
                        cellSelected = this.chtData.SelectedSeriesIndex - seriesIndex;
                        break;
                    }

                    // Skips this test's cell series; the loop increment then moves to the next
                    // test's main series.
                    seriesIndex += ti.BatteryCells;
                    testIndex++;
                }
                else
                {
                    testIndex++;
                }
            }

            // Both outputs stay -1 when no series matches, and only a found test notifies the main
            // window.
            if (testSelected != -1)
            {
                (Program.g_frmMain as FrmMain).OnPanelSeriesUpdated();
            }
        }

        public void cmSeriesEditName_Click(object sender, EventArgs e)
        {
            if (this._selectedTest == null)
            {
                return;
            }

            frmInputBox frm = new frmInputBox();
            DialogResult dr = frm.ShowDialog(Program.g_frmMain, "Enter new test name:");
            if (dr == DialogResult.OK)
            {
                // An empty name is ignored, as is a cancelled dialog. Otherwise the name passes
                // through CleanFilename before the chart is redrawn.
                if (string.IsNullOrEmpty(frm.UserInput))
                {
                    return;
                }
                this._selectedTest.Name = CleanFilename(frm.UserInput);
                this.RefreshTestData();
            }
        }

        public void cmSeriesToggleHideLegendDetails_Click(object sender, EventArgs e)
        {
            if (this._selectedTest == null)
            {
                return;
            }

            // The flag is stored in the application settings as well as in this panel. The menu
            // caption then names the action that the next click will take.
            this.m_HideTestDescription = !this.m_HideTestDescription;

            Program.g_AppSettings.HideTestDescription = this.m_HideTestDescription;

            this.RefreshTestData();

            hideLegendDetailsToolStripMenuItem.Text = this.m_HideTestDescription
                ? "Unhide Test Description"
                : "Hide Test Description";

        }

        #region Chart context menus - Sample Notes/Text

        private void cmLabelProperties_Click(object sender, EventArgs e)
        {
            try
            {
                // Returns when no label was right-clicked.
                if (this._rightClickLabel == null)
                {
                    return;
                }

                if (this._frmNoteProperties == null)
                {
                    this._frmNoteProperties = new frmNoteProperties();
                }

                // Looks for the note among the tests' notes first, then among the chart-level
                // notes, matching on chart labels.
                NoteData nd = this.GetTestNoteData(this._rightClickLabel);
                if (nd == null)
                {
                    foreach (NoteData note in this._chartNotes)
                    {
                        if (note.ChartLabel.Equals(this._rightClickLabel))
                        {
                            nd = note;
                            break;
                        }
                    }
                }
                if (nd == null)
                {
                    return;
                }

                // Label settings are reapplied only on OK, but the panel is marked modified
                // whenever a note was found.
                DialogResult dr = this._frmNoteProperties.ShowDialog(Program.g_frmMain, nd);
                if (dr == DialogResult.OK)
                {
                    nd.ConfigureLabel(this._chartProperties.ShowVoltageNotes);
                }

                this._bModified = true;
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
        }

        /// <summary>
        /// Overload for callers that do not need the owning test.
        /// </summary>
        private NoteData GetTestNoteData(ICBALabel chartLabel)
        {
            TestInfo parentInfo;

            return this.GetTestNoteData(chartLabel, out parentInfo);
        }

        /// <summary>
        /// Returns the first note in any test whose chart label equals the given label, together
        /// with that test; both are null when none matches.
        /// </summary>
        private NoteData GetTestNoteData(ICBALabel chartLabel, out TestInfo parentInfo)
        {
            foreach (TestInfo info in this._tests)
            {
                foreach (NoteData note in info.Notes)
                {
                    if (note.ChartLabel.Equals(chartLabel))
                    {
                        parentInfo = info;

                        return note;
                    }
                }
            }

            parentInfo = null;

            return null;
        }

        private void cmLabelDelete_Click(object sender, EventArgs e)
        {
            try
            {
                if (this._rightClickLabel == null)
                {
                    return;
                }

                // Deleting asks for confirmation, and cancelling leaves both the note and the
                // label in place.
                DialogResult dr = Program.PromptUser(Program.g_frmMain,
                    Resources.FrmCBAPanel_ConfirmDeleteNote, MessageBoxButtons.OKCancel,
                    MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                if (dr == DialogResult.Cancel)
                {
                    return;
                }

                TestInfo testAssociatedWithNote = null;
                NoteData nd = this.GetTestNoteData(this._rightClickLabel, out testAssociatedWithNote);
                // The note is removed from its owning test when a test owns it; the chart label is
                // removed either way.
                if (nd != null)
                {
                    testAssociatedWithNote.Notes.Remove(nd);
                }

                this.chtData.removeLabel(this._rightClickLabel);

                this._bModified = true;
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
        }

        #endregion

        /// <summary>
        /// Calls the menustrip View Tab Properties
        /// Called from Tab ContextMenu
        /// </summary>
        /// <param name="sender">n/a</param>
        /// <param name="e">n/a</param>
        public void cmChartProperties_Click(object sender, EventArgs e)
        {
            this.mnuTestChartProperties_Click(sender, e);
        }

        #region Tab Right Click

        private void cmTab_Opening(object sender, CancelEventArgs e)
        {
            // Both orientation items are disabled each time the tab menu opens; their handlers
            // only select this panel.
            bool en = false;
            this.cmTabHorizontal.Enabled = en;
            this.cmTabVertical.Enabled = en;
        }

        private void cmTabHorizontal_Click(object sender, EventArgs e)
        {
            try
            {
                this.Select();
            }
            catch (Exception ex)
            {
                Program.ErrorHandler(ex);
            }
        }

        private void cmTabVertical_Click(object sender, EventArgs e)
        {
            this.Select();
        }

        #endregion

        public Tests GetTests()
        {
            // Asserts through the logger when the list is null, then returns the panel's own list
            // object.
            Program.g_Logger.Assert(_tests != null, "unable to retrieve tests");
            return _tests;
        }

        public double GetLatestAmphours()
        {
            // Returns the amp-hour total held in the panel field.
            return this._ampHrsAccum;
        }

        public int GetCurrentSeriesIndex()
        {
            return chtData.SelectedSeriesIndex;
        }

        /// <summary>
        /// Clicking Save with an existing save path will not display a dialog.
        /// Clicking Save without an existing path (Saved = false) will bring up SaveAs().
        /// </summary>
        /// <returns> True if successfully saved, else false. </returns>
        public bool Save(bool settteststate)
        {
            // An unsaved panel goes to the Save As dialog unless hands-free mode is on; otherwise
            // it writes straight to the current file name. The flag passes through to ToFile to
            // decide whether the test state is updated.
            if (!Saved && !Program.HandsFreeMode())
            {
                return SaveAs();
            }

            return ToFile(this.Filename, settteststate);
        }

        /// <summary>
        /// Called by CBA.Save() and File menust strip.
        /// Opens a save file dialog box.
        /// </summary>
        /// <returns> True if successfully saved, else false. </returns>
        public bool SaveAs(bool newFile = false, bool prompt = true)
        {
            // The dialog starts from the current file's name and folder and uses the branded
            // test-file extension and filter.
            SaveFileDialog dlg = new SaveFileDialog();

            dlg.DefaultExt = Branding.Instance.GetTestFileExt;
            dlg.AddExtension = true;
            dlg.Filter = Branding.Instance.GetBT2FilenameFilter;
            dlg.FilterIndex = 0;

            dlg.FileName = Path.GetFileName(this.Filename);
            dlg.InitialDirectory = Path.GetDirectoryName(this.Filename);

            DialogResult dr = dlg.ShowDialog(this);

            if (dr == DialogResult.Cancel)
            {
                return false;
            }

            // After OK, the chosen path becomes the panel's file name and tab tooltip, and
            // OnFilenameConfirmed writes the file. True here means a name was chosen, since the
            // write result is not returned.
            this.Filename = dlg.FileName;
            this.ToolTipText = this.Filename;

            this.OnFilenameConfirmed(newFile);

            return true;
        }

        /// <summary>
        /// Event should be called when file name is set.
        /// </summary>
        public void OnFilenameConfirmed(bool newFile)
        {
            // For a new file, the test list and current test are cleared and the flags reset
            // before writing, so the file is created empty. The tab text and last-file setting are
            // updated in either case, and the file is written with the test state updated.
            if (newFile)
            {
                // new file save as
                this._tests.Clear();
                this._testInfo = null;
                this.Saved = false;
                this._bModified = false;

                this.RefreshTestData();
            }
            this.SetTabText();
            Program.g_AppSettings.LastFile = this.Filename;
            this.ToFile(this.Filename, true);
        }

        /// <summary>
        /// Event should be called when file name is set.
        /// </summary>
        public void OnFilenameChanged()
        {
            this.SetTabText();
        }


        /// <summary>
        /// Export the panel contents to a title-less CBA 2 file.
        /// Called from menu strip File | New...
        /// </summary>
        public bool NewFileAs()
        {
            // Save As with newFile set, leaving an empty panel bound to the chosen file.
            return this.SaveAs(true);
        }

        public bool ExportSelectedTest()
        {
            if (this._selectedTest == null)
            {
                Program.WarnUser(Program.g_frmMain, "Please select a test on the chart to export first");
                return false;
            }

            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = Resources.frmCBAPanel_Export;
            // The suggested name joins the panel file's base name and the cleaned test name with
            // an underscore.
            dlg.FileName = Path.GetFileNameWithoutExtension(this.Filename) + "_" + CleanFilename(this._selectedTest.Name);

            DialogResult dr = dlg.ShowDialog(this);
            if (dr == DialogResult.Cancel)
            {
                return false;
            }

            StreamWriter sw = null;
            try
            {
                FileStream fs = new FileStream(dlg.FileName, FileMode.Create, FileAccess.Write, FileShare.None);
                sw = new StreamWriter(fs);

                // FilterIndex is one-based: 1 writes comma-separated values, 2 tab-separated, and
                // anything else falls back to commas.
                switch (dlg.FilterIndex)
                {
                    case 1:
                        this._selectedTest.ExportDelimited(sw, ",");
                        break;
                    case 2:
                        this._selectedTest.ExportDelimited(sw, "\t");
                        break;
                    default:
                        this._selectedTest.ExportDelimited(sw, ",");
                        break;
                }
            }
            finally
            {
                // The writer is flushed and closed in finally, which also closes the file stream
                // it wraps; exceptions from the export still reach the caller.
                if (sw != null)
                {
                    sw.Flush();
                    sw.Close();
                    sw.Dispose();
                }
            }
            return true;
        }

        public bool Export()
        {
            frmCSVExport frmCsvExport = new frmCSVExport(this._tests, this);
            DialogResult dr = frmCsvExport.ShowDialog();

            // The export dialog does the writing and is disposed either way; the result only
            // reports whether it ended with OK.
            if (dr == DialogResult.OK)
            {
                frmCsvExport.Dispose();
                return true;
            }
            else
            {
                frmCsvExport.Dispose();
                return false;
            }
        }

        public bool ExportSummary()
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "Comma-Separated Values (*.csv)|*.csv|Tab-Separated Values (*.tsv)|*.tsv";
            dlg.FileName = Path.GetFileNameWithoutExtension(this.Filename) + "_summary";

            DialogResult dr = dlg.ShowDialog(this);
            if (dr == DialogResult.Cancel)
            {
                return false;
            }

            // The file name is asked for first, but nothing is written when the panel has no
            // tests.
            if (this._tests.Count == 0)
            {
                return false;
            }

            using (FileStream fs = new FileStream(dlg.FileName, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    switch (dlg.FilterIndex)
                    {
                        // A header row comes from the first test, then one summary row per test in
                        // list order, using the chosen separator.
                        case 1:
                            this._tests[0].ExportSummaryLegend(sw, ",");
                            foreach (TestInfo t in this._tests)
                            {
                                t.ExportSummary(sw, ",");
                            }
                            break;
                        case 2:
                            this._tests[0].ExportSummaryLegend(sw, "\t");
                            foreach (TestInfo t in this._tests)
                            {
                                t.ExportSummary(sw, "\t");
                            }
                            break;
                        default:
                            // Only two filters exist, so this branch asserts; it still writes the
                            // last test's text.
                            Program.g_Logger.Assert(false, "invalid format for export summary");
                            if (this._tests.Count > 0)
                                this._tests[this._tests.Count - 1].ExportText(sw);
                            break;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Exports the displayed chart image to file.
        /// </summary>
        /// <returns> True if successfull; otherwise, false. </returns>
        public bool ExportImage()
        {
            string outWorkingDir = Program.g_AppSettings.WorkingDirectory;
            try
            {
                // Falls back to the user's Documents folder when the stored working directory is
                // empty or missing; an exception in the check is logged and the stored value is
                // kept.
                if (string.IsNullOrEmpty(outWorkingDir) || !Directory.Exists(outWorkingDir))
                {
                    outWorkingDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                }
            }
            catch (Exception e)
            {
                Program.g_Logger.WriteLine(ErrorLevel.ERROR, e.StackTrace);
            }

            SaveFileDialog dlg = new SaveFileDialog();
            dlg.AddExtension = true;
            dlg.AutoUpgradeEnabled = true;
            dlg.CheckPathExists = true;
            dlg.DefaultExt = ".bmp";
            dlg.InitialDirectory = outWorkingDir;
            dlg.FileName = Path.GetFileNameWithoutExtension(this.Filename) + ".bmp";
            dlg.Filter = Resources.ExportImageFileTypes;
            dlg.FilterIndex = 1;
            dlg.OverwritePrompt = true;
            dlg.Title = Resources.FrmCBAPanel_SaveTo;

            if (dlg.ShowDialog() != DialogResult.OK)
            {
                return false;
            }

            // The format is chosen from the text after the last dot, matched case-insensitively
            // against .bmp, .jpg and .png.
            string ext = dlg.FileName.Substring(dlg.FileName.LastIndexOf(".", StringComparison.Ordinal));

            if (ext.Equals(".bmp", StringComparison.OrdinalIgnoreCase))
            {
                // Each format renders the chart, stamps the print title on it and saves it in that
                // format.
                Image im = this.chtData.getImage(ImageFormat.Bmp);
                im = this.addCBATitle(im);
                im.Save(dlg.FileName, System.Drawing.Imaging.ImageFormat.Bmp);
            }
            else if (ext.Equals(".jpg", StringComparison.OrdinalIgnoreCase))
            {
                Image im = this.chtData.getImage(ImageFormat.Jpeg);
                im = this.addCBATitle(im);
                im.Save(dlg.FileName, System.Drawing.Imaging.ImageFormat.Jpeg);
            }
            else if (ext.Equals(".png", StringComparison.OrdinalIgnoreCase))
            {
                Image im = this.chtData.getImage(ImageFormat.Png);
                im = this.addCBATitle(im);
                im.Save(dlg.FileName, System.Drawing.Imaging.ImageFormat.Png);
            }

            dlg.Dispose();
            return true;
        }



        private Image addCBATitle(Image img)
        {
            // Draws the application's print title in 12-point bold black Arial, centered
            // horizontally at the top of the image's drawable area. The image is changed in place
            // and the same instance is returned.
            Graphics g = Graphics.FromImage(img);
            Font font = new Font("Arial", 12, FontStyle.Bold);
            StringFormat strFormat = new StringFormat();
            strFormat.Alignment = StringAlignment.Center;
            strFormat.LineAlignment = StringAlignment.Near;
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            g.DrawString(Program.g_AppSettings.PrintTitle, font,
                new SolidBrush(Color.Black), g.VisibleClipBounds, strFormat);
            return img;
        }

        /// <summary>
        /// Save as
        /// Called when user clicks SaveAs dialog
        /// </summary>
        /// <returns> True once the file is written, else false. </returns>
        private bool ToFile(string filename, bool setteststate)
        {
            // A null name writes nothing.
            if (filename == null)
            {
                return false;
            }

            // A fresh XML document replaces the previous one, and the name and tooltip are set
            // before writing, so they change even when the write fails.
            this.XmlDoc = new XmlDocument();

            this.Filename = filename;
            this.ToolTipText = this.Filename;

            try
            {
                // Only a missing directory is caught and reported, returning false; other
                // exceptions reach the caller with the saved flags unchanged.
                this.StoreTestsToFile(filename, this._tests, this._testType, this._chartProperties);
            }
            catch (DirectoryNotFoundException ex)
            {
                Program.ErrorHandler(ex);
                return false;
            }

            // Success marks the panel saved and unmodified, and updates the test state only when
            // asked.
            this.Saved = true;
            this._bModified = false;

            if (setteststate)
            {
                this.SetTestState();
            }
            return true;
        }
    }
}

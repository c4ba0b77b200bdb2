/*
 * Runs the main window's Test tab jobs end to end on simulated units chosen through
 * CBA_SIM_DEVICES, driving private fields, methods and ribbon items by reflection. xUnit builds a
 * new instance for each test, and its constructor reuses the one static main window unless it was
 * disposed or another class replaced it. It then replugs the default units and points the working
 * directory at a fresh temp folder, which Dispose deletes after closing every file. Each job runs
 * inside Run, where a WinForms timer answers the modal dialogs the job opens, while WaitFor pumps
 * messages so timers and device updates keep flowing. Results are read from the panel's TestInfo
 * objects, from the frmTestComplete texts gathered in _completed, and from the saved .bt2 XML.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using IXMENEX;
using Xunit;

namespace VELVATIX.Tests
{
    // The Test tab jobs of the main window on a simulated CBA IV with a charger: New Test (frmNewTest, answered from a timer as a
    // user fills it in), Start/Pause/Stop, the stop at cutoff with frmTestComplete, the saved .bt2, Extend/Append Test,
    // Quick Load Test, Test Properties, the Expected Results shadow, hands-free mode.
    public class RunTestJobsTests : IDisposable, IClassFixture<RunTestJobsTests.Unplug>
    {
        // After the last test every unit is unplugged, so no poll thread outlives the class.
        public class Unplug : IDisposable
        {
            /// <summary>
            /// Runs once after the class's last test. With "none" set, it rescans until both device
            /// lists are empty. WaitFor's result is ignored, so a unit that lingers past 10 s does
            /// not fail the class.
            /// </summary>
            public void Dispose()
            {
                // Engines is null when no main window was ever started, so there is nothing to
                // unplug.
                if (Program.Engines == null) return;
                Environment.SetEnvironmentVariable("CBA_SIM_DEVICES", "none");
                var connect = ConnectEngine.getInstance(Program.Engines, Program.Chargers, Program.CellReaders);
                // The condition runs a scan on every poll, about every 20 ms, and not just once.
                WaitFor(() => { connect.CheckDevices(false); return Program.Engines.Count == 0 && Program.Chargers.Count == 0; }, 10);
            }
        }

        /// <summary>
        /// Static, so every test instance of the class shares one window, and its plugged units
        /// carry over from test to test.
        /// </summary>
        static FrmMain _main;
        /// <summary>
        /// Unique per test instance; the "N" format gives 32 hex digits without dashes.
        /// </summary>
        readonly string _dir = Path.Combine(Path.GetTempPath(), "runjobs-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// One entry per frmTestComplete that Run's answerer closes, holding all of its labels
        /// joined with "|". Tests count the entries to see a completion and search them for the
        /// stop wording.
        /// </summary>
        readonly List<string> _completed = new List<string>();
        /// <summary>
        /// False for every new instance. Only the two-analyzer test sets it, so that its queued
        /// answer handles frmSelectEngine.
        /// </summary>
        bool _pickUnit;

        public RunTestJobsTests()
        {
            Directory.CreateDirectory(_dir);
            // Starts a window only when there is none, when it was closed, or when
            // Program.g_frmMain now points at another class's window.
            if (_main == null || _main.IsDisposed || Program.g_frmMain != _main)
                _main = MainWindow.Start("cba4,charger");
            // A previous test may have left other units plugged in, such as two cba3; the changed
            // list makes Plug replug them.
            Plug();
            // Saved test files land in the per-test temp folder, which Dispose deletes.
            Program.g_AppSettings.WorkingDirectory = _dir;
            // These four settings turn off the battery-spec, low-cutoff and high-current warnings.
            // The answer lists the tests pass to Run take no account of them.
            Program.g_UserSettings.CheckBatterySpecsWarnDisabled = true;
            Program.g_AppSettings.WarnOnBatterySpecs = false;
            Program.g_AppSettings.WarnOnCutoffVTooLow = false;
            Program.g_AppSettings.WarnOnTestAmpsTooHigh = false;
        }

        public void Dispose()
        {
            // CloseAll goes through Run, so a save prompt gets the default answer: No, OK, or else
            // Cancel.
            Run(() => Ribbon("rbnbtnFile_CloseAll"));
            Directory.Delete(_dir, true);
        }

        // ---- helpers ----

        static CBAEngine Engine => Program.Engines?.Cast<CBAEngine>().FirstOrDefault(e => e.Started);

        // Plugs in the simulated units, by default a CBA IV and a charger (a changed list replugs every unit), and
        // lets the program find and name them as at its start.
        static void Plug(string devices = "cba4,charger")
        {
            // The started engine before the replug. A replug must produce a different object,
            // which shows that the new list was applied.
            CBAEngine old = Engine;
            // With the same list and a unit already running, the existing engine may satisfy the
            // wait; otherwise it must change.
            bool same = Environment.GetEnvironmentVariable("CBA_SIM_DEVICES") == devices && old != null;
            Environment.SetEnvironmentVariable("CBA_SIM_DEVICES", devices);
            var connect = ConnectEngine.getInstance(Program.Engines, Program.Chargers, Program.CellReaders);
            // MinValue makes the first poll scan at once. Later polls scan at most every 0.5 s,
            // although WaitFor checks about every 20 ms.
            DateTime next = DateTime.MinValue;
            // Waits up to 20 s for all of the conditions in the lambda below to hold together.
            Assert.True(WaitFor(() =>
            {
                if (DateTime.Now > next) { connect.CheckDevices(true); next = DateTime.Now.AddSeconds(0.5); }
                // The started engine count must equal the entries that begin with "cba":
                // "cba4,cba4" needs 2, "cbamini" needs 1, and "charger" alone needs none. When a
                // charger is listed, a started charger must also have a ChargerName with its
                // serial, meaning the program has named it. The engine's average voltage must also
                // be valid, because tests derive cutoffs from it.
                return Engine != null && (same || Engine != old) && Engine.AvgVoltageIsValid &&
                       Program.Engines.Cast<CBAEngine>().Count(e => e.Started) == devices.Split(',').Count(d => d.StartsWith("cba")) &&
                       (!devices.Contains("charger") ||
                        Program.Chargers.Cast<ChargerIO>().Any(c => c.Started && Program.DeviceNames.OfType<ChargerName>().Any(n => n.Serial == c.SerialNumber)));
            }, 20), "units not found");
        }

        /// <summary>
        /// The panel selected in the main window's private dpMain tab control, which is where a
        /// job's new or opened test file shows up.
        /// </summary>
        FrmCBAPanel Panel => Field<CBATabControl>(_main, "dpMain").SelectedCBAPanel;

        /// <summary>
        /// Reads an instance field of any visibility on the object's runtime type. A private field
        /// of a base class is not found, and a missing name throws a NullReferenceException on
        /// GetValue.
        /// </summary>
        static T Field<T>(object target, string name) =>
            (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);

        /// <summary>
        /// Invokes an instance method of any visibility by name. An overloaded name throws
        /// AmbiguousMatchException.
        /// </summary>
        static object Call(object target, string name, params object[] args) =>
            target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);

        /// <summary>
        /// Calls C1's non-public RibbonItem.Clicked on the main window's ribbon field of that name,
        /// which runs the item's click handling without any mouse input.
        /// </summary>
        static void Ribbon(string name) =>
            typeof(C1.Win.C1Ribbon.RibbonItem).GetMethod("Clicked", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Field<object>(_main, name), null);

        /// <summary>
        /// The control itself, then all of its descendants depth first, each parent before its
        /// children.
        /// </summary>
        static IEnumerable<Control> All(Control c) => new[] { c }.Concat(c.Controls.Cast<Control>().SelectMany(All));

        /// <summary>
        /// Checks cond on the UI thread every 20 ms until it holds or the time runs out. WaitFor(()
        /// =&gt; false, n) serves as a sleep that still processes messages.
        /// </summary>
        static bool WaitFor(Func<bool> cond, double seconds)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            // DoEvents lets timers, dialogs and cross-thread Invoke calls run while the test
            // waits; a plain Sleep would hold them all back.
            while (!cond() && DateTime.Now < end) { Application.DoEvents(); Thread.Sleep(20); }
            // Checks once more after the deadline, so the result reflects the final state rather
            // than the state at the last poll.
            return cond();
        }

        // Runs a job while a timer answers each modal dialog that opens: an Action<Form> acts on it (a fresh timer
        // answers what opens meanwhile), a string presses that button; past the answers No or OK is pressed.
        // frmSelectEngine takes its first unit unless _pickUnit, and frmTestComplete OK with its text kept in _completed.
        void Run(Action job, params object[] answers)
        {
            // Answers are used in order, one for each dialog that neither of the automatic cases
            // below handles.
            var queue = new Queue<object>(answers);
            // Each dialog is handled once. A dialog that stays open after its answer is not
            // answered again.
            var seen = new HashSet<Form>();
            // Exceptions thrown inside a tick are collected here. Run rethrows the first one after
            // the job returns.
            var errors = new List<Exception>();
            // A local function, so that nested answerers started for Action answers share this
            // queue, this seen set and this error list.
            System.Windows.Forms.Timer Answerer()
            {
                var timer = new System.Windows.Forms.Timer { Interval = 100 };
                timer.Tick += (s, e) =>
                {
                    // The first visible modal form not handled yet, in Application.OpenForms
                    // order.
                    Form dlg = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.Modal && !seen.Contains(f));
                    if (dlg == null) return;
                    seen.Add(dlg);
                    // Clicks OK with the unit list's default selection, consuming no answer.
                    if (dlg is frmSelectEngine && !_pickUnit)
                    {
                        Field<Button>(dlg, "btnOK").PerformClick();
                        return;
                    }
                    // Closed directly, consuming no answer, so a completion can arrive at any
                    // point during a job without shifting the answers queued after it.
                    if (dlg is frmTestComplete)
                    {
                        _completed.Add(string.Join("|", All(dlg).OfType<Label>().Select(l => l.Text)));
                        dlg.Close();
                        return;
                    }
                    // Past the queued answers, it takes the first button whose text, with its "&"
                    // mnemonic marker removed, is "No" or "OK". For example, "&No" becomes "No".
                    // Without either, it presses "Cancel".
                    object answer = queue.Count > 0 ? queue.Dequeue()
                        : All(dlg).OfType<Button>().Select(b => b.Text.Replace("&", "")).FirstOrDefault(t => t == "No" || t == "OK") ?? "Cancel";
                    try
                    {
                        // An Action usually presses buttons that open further modal dialogs and
                        // then blocks inside them. A nested timer handles those until act returns,
                        // and disposing the timer stops it.
                        if (answer is Action<Form> act)
                        {
                            using (Answerer()) act(dlg);
                            // Act must close its dialog. A form still visible with no DialogResult
                            // counts as a failure.
                            if (dlg.Visible && dlg.DialogResult == DialogResult.None)
                                throw new InvalidOperationException("left open: " + dlg.Text);
                        }
                        else
                            All(dlg).OfType<Button>().First(b => b.Visible && b.Text.Replace("&", "") == (string)answer).PerformClick();
                    }
                    catch (Exception ex)
                    {
                        // The dialog is closed on error so its modal loop returns and the job can
                        // finish instead of hanging.
                        errors.Add(ex);
                        dlg.Close();
                    }
                };
                timer.Start();
                return timer;
            }
            // The outer answerer covers the job and then waits up to 10 s for the queue to drain.
            // That wait also answers dialogs that open after the job returns. Answers still left
            // over are not an error.
            using (Answerer())
            {
                job();
                WaitFor(() => queue.Count == 0, 10);
            }
            // Only the first error is rethrown, wrapped as the inner exception.
            if (errors.Count > 0)
                throw new TargetInvocationException(errors[0]);
        }

        // Fills frmNewTest as a user does: the default profile, the test type, the battery read by Detect.
        static void Fill(Form dlg, TestType type, double cutoff, double amps = 1)
        {
            // The first entry of the profile list.
            Field<ComboBox>(dlg, "cboProfile").SelectedIndex = 0;
            object selector = Field<object>(dlg, "m_TestTypeSelector");
            // SelectTestType returns false when the unit does not offer the type, and the test
            // then fails with that type's name.
            Assert.True((bool)Call(selector, "SelectTestType", type, false), type + " not offered");
            // Detect reads the battery from the connected unit.
            Field<Button>(dlg, "btnDetect").PerformClick();
            Field<NumericUpDown>(dlg, "udTestCutoff").Value = (decimal)cutoff;
            // Only a Discharge test takes its current here; other types keep their dialog defaults
            // unless the caller sets them.
            if (type == TestType.Discharge)
                Field<NumericUpDown>(dlg, "udDischargeTestAmps").Value = (decimal)amps;
        }

        // Presses Stop and waits for the test's frmTestComplete.
        void StopTest()
        {
            // The completion count before Stop, so only a new frmTestComplete ends the wait.
            int before = _completed.Count;
            // The wait runs inside the job, so Run's timer is still answering the dialogs that
            // come with the stop while up to 10 s pass.
            Run(() => { Ribbon("rbnbtnStop"); WaitFor(() => _completed.Count > before, 10); });
        }

        /// <summary>
        /// Presses a button found by field name, with no need for its visible text.
        /// </summary>
        static void Press(Control dlg, string button) => Field<Button>(dlg, button).PerformClick();

        // The text of a dialog; Mono's MessageBox draws its message rather than holding it in a control.
        static string TextOf(Form f) =>
            f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(f) as string
            ?? string.Join(" ", All(f).Select(c => c.Text));

        /// <summary>
        /// Loads a saved file with no XmlResolver, so no external DTD or entity is fetched while
        /// reading it.
        /// </summary>
        static XmlDocument Load(string path)
        {
            var doc = new XmlDocument { XmlResolver = null };
            doc.Load(path);
            return doc;
        }

        // ---- jobs ----

        [Fact]
        public void NewTest_Discharge_RunsToCutoff_ShowsTestComplete_AndItsFileHoldsTheSamples()
        {
            // A cutoff 0.3 V below the current average voltage, rounded to two decimals. For
            // example, 12.63 V gives 12.33 V, which the simulated discharge can reach.
            double cutoff = Math.Round(Engine.AvgVoltage - 0.3, 2);
            // A single Action answers frmNewTest. It fills the dialog, and Start closes it.
            Run(() => Ribbon("rbnbtnNewTestFile"), (Action<Form>)(dlg => { Fill(dlg, TestType.Discharge, cutoff); Press(dlg, "btnStart"); }));
            FrmCBAPanel panel = Panel;
            Assert.True(WaitFor(() => panel.TestRunning(), 3), "test did not start");
            // A job with no answers: its timer only closes frmTestComplete and records its text,
            // for up to 60 s.
            Run(() => WaitFor(() => _completed.Count > 0, 60));

            // Assert.Single also requires exactly one completion.
            Assert.Contains("reached the cutoff voltage", Assert.Single(_completed));
            Assert.False(panel.TestRunning());
            XmlNode test = Load(panel.Filename).SelectSingleNode("/CBATest/Tests/Test");
            Assert.Equal("LowVoltage", test["StopReason"].InnerText);
            // The V attribute of each sample element, parsed with the current culture.
            var volts = test.SelectNodes("Samples/S").Cast<XmlElement>().Select(s => double.Parse(s.GetAttribute("V"))).ToList();
            Assert.True(volts.Count >= 3, volts.Count + " samples");
            // It stops once three readings are under the cutoff (CheckStopTest's rule).
            Assert.True(volts.First() > cutoff && volts.Last() <= cutoff && volts.Count(v => v <= cutoff) <= 3, string.Join(" ", volts) + " cutoff " + cutoff);
            // TestedCapacity is parsed as a float and must be positive.
            Assert.True(float.Parse(test["TestedCapacity"].InnerText) > 0, "no capacity");
            // The chart drew the samples as they came.
            Assert.Equal(volts.Count, panel.ChtData.getSeries(0).Length);
        }

        [Fact]
        public void Pause_HoldsTheSampleCount_ResumeGoesOn_StopEndsAsUserStop()
        {
            // A cutoff 1.5 V down at 0.2 A keeps the test running until it is stopped.
            double cutoff = Math.Round(Engine.AvgVoltage - 1.5, 2);
            Run(() => Ribbon("rbnbtnNewTestFile"), (Action<Form>)(dlg => { Fill(dlg, TestType.Discharge, cutoff, 0.2); Press(dlg, "btnStart"); }));
            FrmCBAPanel panel = Panel;
            // The last test of the panel is the one just started.
            TestInfo test = panel.GetTests().Last();
            Assert.True(WaitFor(() => test.Samples.Count >= 2, 10));

            // Start pressed on a running test must put the engine in the Paused state.
            Ribbon("rbnbtnStart");
            Assert.True(WaitFor(() => Engine.TestState == TestState.Paused, 3));
            int held = test.Samples.Count;
            // Waits 2.5 s while processing messages; no sample may arrive during it.
            WaitFor(() => false, 2.5);
            Assert.Equal(held, test.Samples.Count);

            Ribbon("rbnbtnStart");
            // At least two samples past the held count show that the test resumed.
            Assert.True(WaitFor(() => test.Samples.Count > held + 1, 5));
            StopTest();
            Assert.Contains("stopped by the user", Assert.Single(_completed));
            Assert.Equal("UserStop", Load(panel.Filename).SelectSingleNode("/CBATest/Tests/Test/StopReason").InnerText);
        }

        [Fact]
        public void OnOK_RefusesEmptyNameAndCutoffAtBatteryVoltage_WithItsMessage_AndKeepsTheDialogOpen()
        {
            // Collects the texts of the two refusal messages and of the voltage wait, in the order
            // they appear.
            var messages = new List<string>();
            bool stillOpen = false;
            // Reads a message box and presses its first button. It is queued as the second answer,
            // for the message box after the first Start.
            Action<Form> readAndOk = m => { messages.Add(TextOf(m)); All(m).OfType<Button>().First().PerformClick(); };
            Run(() => Ribbon("rbnbtnNewTestFile"),
                (Action<Form>)(dlg =>
                {
                    // A cutoff 0.5 V below the battery, so the only fault in the first attempt is
                    // the whitespace-only name.
                    Fill(dlg, TestType.Discharge, Engine.AvgVoltage - 0.5);
                    Field<TextBox>(dlg, "txtTestName").Text = " ";
                    // The first Start must be refused; the message box it opens is answered by
                    // readAndOk through the nested answerer.
                    Press(dlg, "btnStart");
                    Field<TextBox>(dlg, "txtTestName").Text = "T";
                    // A cutoff 0.5 V above the battery voltage, so the second Start is refused on
                    // voltage.
                    Field<NumericUpDown>(dlg, "udTestCutoff").Value = (decimal)Engine.AvgVoltage + 0.5m;
                    // The wait for a voltage above the cutoff is cancelled from a timer of its own.
                    var t = new System.Windows.Forms.Timer { Interval = 300 };
                    t.Tick += (s, e) =>
                    {
                        Form wait = Application.OpenForms.OfType<frmZeroVoltage>().FirstOrDefault();
                        if (wait == null) return;
                        // The timer is disposed before the click, so it handles the wait form only
                        // once.
                        t.Dispose();
                        messages.Add(TextOf(wait));
                        All(wait).OfType<Button>().First(b => b.Text == "Cancel").PerformClick();
                    };
                    t.Start();
                    // Exactly two texts must be gathered in total, from readAndOk and this timer
                    // together.
                    Press(dlg, "btnStart");
                    // Captured before Cancel. After both refusals the dialog must still be
                    // visible, with no DialogResult.
                    stillOpen = dlg.Visible && dlg.DialogResult == DialogResult.None;
                    // Cancel closes the dialog, so Run's left-open check passes.
                    Press(dlg, "btnCancel");
                }),
                readAndOk);
            Assert.True(stillOpen);
            Assert.Equal(2, messages.Count);
            Assert.Contains("enter a test name", messages[0]);
            Assert.Contains("at or below the cutoff voltage", messages[1]);
            // Panel may be null when no file was opened, and that also counts as no running test.
            Assert.False(Panel != null && Panel.TestRunning());
        }

        [Fact]
        public void Profile_MadeInNewTest_IsStoredInTheSettingsFile_RestoredLockedAndDeleted()
        {
            // A unique name of "runjobs-" and six hex digits, so no stored profile shares it.
            string name = "runjobs-" + Guid.NewGuid().ToString("N").Substring(0, 6);
            Run(() => Ribbon("rbnbtnNewTestFile"), (Action<Form>)(dlg =>
            {
                Fill(dlg, TestType.Discharge, 10.25, 1.5);
                Field<CheckBox>(dlg, "chkConstantPowerStopTestAfter").Checked = true;
                Field<NumericUpDown>(dlg, "updConstantPowerStopTestAfter").Value = 2;
                var cbo = Field<ComboBox>(dlg, "cboProfile");
                // Index -1 clears the selection, so the typed text is taken as a new profile name.
                cbo.SelectedIndex = -1;
                cbo.Text = name;
                // The Leave handler is invoked directly, since setting Text here moves no focus.
                Call(dlg, "cboProfile_Leave", cbo, EventArgs.Empty);
                // OK rather than Start, so no test is started.
                Press(dlg, "btnOK");
            }));
            // A fresh AppSettings loaded from the file shows the profile was written out, not only
            // held in memory.
            var settings = new AppSettings();
            settings.Load();
            Assert.True(settings.TestProfiles.TryGetValue(name, out TestProfile stored), "profile not in the settings file");
            // The profile fields are cast to double so both tuples compare as (double, double).
            Assert.Equal((10.25, 1.5), ((double)stored.CutoffVoltage, (double)stored.DischargeCurrent));
            Assert.Equal((true, 2.0), (stored.ConstantPowerStopTestAfterEnabled, stored.ConstantPowerStopTestAfterDur));

            double restored = 0, amps = 0;
            bool locked = false, deleted = false;
            Run(() => Ribbon("rbnbtnNewTestFile"), (Action<Form>)(dlg =>
            {
                var cbo = Field<ComboBox>(dlg, "cboProfile");
                // Selecting index 0 first makes the later choice of the saved profile a change of
                // selection.
                cbo.SelectedIndex = 0;
                cbo.SelectedItem = cbo.Items.Cast<TestProfile>().First(p => p.Name == name);
                restored = (double)Field<NumericUpDown>(dlg, "udTestCutoff").Value;
                amps = (double)Field<NumericUpDown>(dlg, "udDischargeTestAmps").Value;
                // Lock must disable the cutoff field and relabel the button "Unlock". A second
                // press unlocks it before the delete.
                Press(dlg, "btnLock");
                locked = !Field<NumericUpDown>(dlg, "udTestCutoff").Enabled && Field<Button>(dlg, "btnLock").Text == "Unlock";
                Press(dlg, "btnLock");
                // The delete confirmation takes the queued "OK", the second answer, through the
                // nested answerer.
                Press(dlg, "btnDelete");
                deleted = !cbo.Items.Cast<TestProfile>().Any(p => p.Name == name);
                Press(dlg, "btnCancel");
            }), "OK");
            Assert.Equal((10.25, 1.5), (restored, amps));
            Assert.True(locked, "lock did not disable the settings");
            Assert.True(deleted);
            // The profile must also be gone from the in-memory settings.
            Assert.False(Program.g_AppSettings.TestProfiles.TryGetValue(name, out stored));
        }

        [Fact]
        public void ChargeDischarge_DischargesThenChargesWithTheCharger_ThenEnds()
        {
            // The starting voltage. The discharge ends 0.3 V below it, and the charge limit is 0.1
            // V below it, so both phases are short.
            double full = Engine.AvgVoltage;
            Run(() => Ribbon("rbnbtnNewTestFile"), (Action<Form>)(dlg =>
            {
                Fill(dlg, TestType.ChargeDischarge, full - 0.3);
                Field<NumericUpDown>(dlg, "nUDcdTestAmps").Value = 1;
                Field<NumericUpDown>(dlg, "nUDcdCycle").Value = 1;
                // Index 0 of the first-phase list, paired with the expected stop reasons:
                // discharge first, then charge.
                Field<ComboBox>(dlg, "cbocdFirst").SelectedIndex = 0;
                Field<CheckBox>(dlg, "chkcdCutoffVEnabled").Checked = true;
                Field<NumericUpDown>(dlg, "updcdCutoffV").Value = (decimal)(full - 0.3);
                Field<NumericUpDown>(dlg, "nUDcdMaxVoltage").Value = (decimal)(full - 0.1);
                // Rest times of 1 between the phases keep the run short.
                Field<NumericUpDown>(dlg, "nUDcdRecoveryAfterDischarge").Value = 1;
                Field<NumericUpDown>(dlg, "nUDcdRecoveryAfterCharge").Value = 1;
                Press(dlg, "btnStart");
            }));
            FrmCBAPanel panel = Panel;
            // Up to 180 s for the whole cycle. The queued "OK" answers one dialog during it.
            Run(() => WaitFor(() => _completed.Count > 0, 180), "OK");

            var tests = Load(panel.Filename).SelectNodes("/CBATest/Tests/Test").Cast<XmlElement>().ToList();
            // The file must hold two tests, stopped as CDBelowVolt and then Done. On failure, the
            // message shows the completion texts and the saved stop reasons.
            Assert.True(new[] { "CDBelowVolt", "Done" }.SequenceEqual(tests.Select(t => t["StopReason"].InnerText)), string.Join(";", _completed) + " / " + string.Join(",", tests.Select(t => t["StopReason"].InnerText)));
            Assert.EndsWith("Charge 1", tests[1].GetAttribute("Name"));
            // The charge test records the serial of the charger it used.
            Assert.NotEqual("0", tests[1]["ChargerSerial"].InnerText);
            // The charger lifted the battery from where the discharge left it.
            double Last(XmlElement t) => double.Parse(t.SelectNodes("Samples/S").Cast<XmlElement>().Last().GetAttribute("V"));
            Assert.True(Last(tests[1]) > Last(tests[0]) + 0.1, $"{Last(tests[1])} after charge, {Last(tests[0])} after discharge");
        }

        [Fact]
        public void Charger_UnpluggedWithNoTestOnIt_IsDroppedWithoutAnotherScan()
        {
            // A snapshot of the charger objects, so the rescan must bring in a new one.
            var old = Program.Chargers.Cast<ChargerIO>().ToList();
            Environment.SetEnvironmentVariable("CBA_SIM_DEVICES", "charger");
            var connect = ConnectEngine.getInstance(Program.Engines, Program.Chargers, Program.CellReaders);
            // Scans on each poll until there is exactly one new charger and no analyzer at all.
            Assert.True(WaitFor(() => { connect.CheckDevices(true); return Program.Chargers.Count == 1 && !old.Contains(Program.Chargers[0]) && Program.Engines.Count == 0; }, 20), "charger not found");
            // Its firmware lights the green LED, as its first status reply shows.
            Assert.True(WaitFor(() => Program.Chargers[0].LEDGreen, 5), "no status from the charger");
            // One scan sees it gone; the charger notices on its own and has the main window scan again.
            Environment.SetEnvironmentVariable("CBA_SIM_DEVICES", "none");
            // A single scan after the unit is removed; the wait below must succeed without another
            // one.
            connect.CheckDevices(false);
            // The failure message lists each remaining charger's serial, whether it is started,
            // and whether it came from the snapshot.
            Assert.True(WaitFor(() => Program.Chargers.Count == 0, 10), "charger still listed: " + string.Join(",", Program.Chargers.Cast<ChargerIO>().Select(c => c.SerialNumber + (c.Started ? " started" : "") + (old.Contains(c) ? " old" : ""))));
        }

        [Fact]
        public void TwoAnalyzers_NewTestAsksForTheUnit_AndTheTestRunsOnTheChosenOne()
        {
            // Two CBA IV units. Plug waits until both are started.
            Plug("cba4,cba4");
            // frmSelectEngine now takes the first queued answer instead of the automatic OK.
            _pickUnit = true;
            string[] offered = null;
            string title = null;
            Run(() => Ribbon("rbnbtnNewTestFile"),
                (Action<Form>)(sel =>
                {
                    var list = Field<ListBox>(sel, "lstEngines");
                    offered = list.Items.Cast<object>().Select(i => i.ToString()).ToArray();
                    // Selects the entry that shows the serial 400002.
                    list.SelectedIndex = Array.FindIndex(offered, o => o.Contains("400002"));
                    Press(sel, "btnOK");
                }),
                (Action<Form>)(dlg => { title = dlg.Text; Fill(dlg, TestType.Discharge, 1, 0.2); Press(dlg, "btnStart"); }));
            Assert.Equal(2, offered.Length);
            Assert.Contains(offered, o => o.Contains("400001"));
            Assert.Contains("400002", title);
            FrmCBAPanel panel = Panel;
            TestInfo test = panel.GetTests().Last();
            // The u suffix makes the literal unsigned, matching SerialNumber's type.
            Assert.Equal(400002u, panel.NullableEngine.SerialNumber);
            Assert.True(WaitFor(() => test.Samples.Count >= 2, 10), "no samples from the chosen unit");
            StopTest();
        }

        [Fact]
        public void TwoOlderAnalyzers_WithNoMultiKey_NewTestTakesTheFirstWithoutAsking()
        {
            // Two cba3 units. The test expects a single frmNewTest with no unit choice.
            Plug("cba3,cba3");
            var said = new List<string>();
            // Records each dialog's type and text and closes it unanswered, so no test starts.
            Run(() => Ribbon("rbnbtnNewTestFile"), (Action<Form>)(dlg => { said.Add(dlg.GetType().Name + " " + TextOf(dlg)); dlg.Close(); }));
            Assert.False(Program.MultiMode());
            Assert.StartsWith("frmNewTest", Assert.Single(said));
            // The dialog's text must include the serial of the first listed unit.
            Assert.Contains(Program.Engines[0].SerialNumber.ToString(), said[0]);
        }

        [Fact]
        public void CBAMini_DutyCycle_AndMultipleDischargeImportedFromAPWRcheckFile_AreSetUpAndRun()
        {
            // Plug replugs, so the earlier units are dropped for a single CBA Mini.
            Plug("cbamini");
            // A second draw of its own, so the steps can only come from this file, not from the stored profile.
            double high = 1 + new Random().Next(1, 99) / 100.0;
            string csv = Path.Combine(_dir, "pwr.csv");
            // 21 rows, one per second from 0 to 20 s: 0.5 A in rows 0 to 9 and high from row 10.
            File.WriteAllLines(csv, new[] { "Num,Time,Voltage,Current" }.Concat(Enumerable.Range(0, 21).Select(i => $"{i},00:00:{i:00},12.5,{(i < 10 ? 0.5 : high)}")));
            foreach (TestType type in new[] { TestType.DutyCycle, TestType.MultipleDischarge })
            {
                // The import dialog that btnMDImport opens takes the second answer.
                Run(() => Ribbon("rbnbtnNewTestFile"), (Action<Form>)(dlg =>
                {
                    Fill(dlg, type, 1);
                    if (type == TestType.MultipleDischarge)
                        Press(dlg, "btnMDImport");
                    Press(dlg, "btnStart");
                }), (Action<Form>)(imp =>
                {
                    Field<TextBox>(imp, "tbFilename").Text = csv;
                    // 5 s windows over the 1 s rows.
                    Field<ComboBox>(imp, "cboSetpoint").SelectedItem = "5s";
                    Press(imp, "btnImport");
                }));
                TestInfo test = Panel.GetTests().Last();
                Assert.True(WaitFor(() => test.Samples.Count >= 2, 10), type + " recorded no samples");
                StopTest();
                // Cleared so the next pass's Stop and checks start from zero completions.
                _completed.Clear();
                // 5 s windows of the 1 s rows; equal neighbours merge into one step.
                if (test.TypeData is TestInfo.MultipleDischargeTestTypeData md)
                    Assert.Equal("10 0.5|10 " + high, string.Join("|", Enumerable.Range(0, md.NumSetPoints).Select(i => md.GetSecondsForSetpoint(i) + " " + md.GetAmpForSetpoint(i))));
                else
                    Assert.IsType<TestInfo.DutyCycleTestTypeData>(test.TypeData);
            }
        }

        [Fact]
        public void Import_WithNoFileNameOrAnUnbalancedQuote_SaysSo_AndTheDialogIsBackOnItsFirstPage()
        {
            Plug("cbamini");
            // The third row opens a quote that never closes.
            string bad = Path.Combine(_dir, "bad.csv");
            File.WriteAllLines(bad, new[] { "Num,Time,Voltage,Current", "0,00:00:00,12.5,0.5", "1,\"00:00:01,12.5,0.5", "2,00:00:02,12.5,0.5" });
            string said = null;
            bool usable = false;
            // Four answers in order: frmNewTest, the import dialog, and the two messages that its
            // two Import presses bring up.
            Run(() => Ribbon("rbnbtnNewTestFile"), (Action<Form>)(dlg =>
            {
                Fill(dlg, TestType.MultipleDischarge, 1);
                Press(dlg, "btnMDImport");
                // Cancel closes frmNewTest without starting a test.
                Press(dlg, "btnCancel");
            }), (Action<Form>)(imp =>
            {
                // Import with an empty file name must be refused with a message.
                Press(imp, "btnImport");
                // After a refusal, the Import button and the options panel must be visible again.
                usable = Field<Button>(imp, "btnImport").Visible && Field<Panel>(imp, "pnlOptions").Visible;
                Field<TextBox>(imp, "tbFilename").Text = bad;
                Press(imp, "btnImport");
                usable &= Field<Button>(imp, "btnImport").Visible && Field<Panel>(imp, "pnlOptions").Visible;
                Press(imp, "btnCancel");
            }), (Action<Form>)(m => { said = TextOf(m); All(m).OfType<Button>().First().PerformClick(); }),
                (Action<Form>)(m => { said += TextOf(m); All(m).OfType<Button>().First().PerformClick(); }));
            Assert.Contains("You must enter a filepath", said);
            Assert.Contains("problem reading the contents of the file", said);
            Assert.True(usable, "import dialog left on its progress page");
        }

        [Fact]
        public void MissionProfile_ChargeMonitor_PowerProfile_Dynamic_AreSetUpAndRunAtTheirLoad()
        {
            // Each type with the load it sets: the samples show the unit drawing it.
            var types = new (TestType type, Action<Form> set, double amps)[]
            {
                (TestType.MissionProfile, d => Field<NumericUpDown>(d, "udMissionProfileAvgCurrent").Value = 0.7m, 0.7),
                (TestType.ChargeMonitor, d => { }, 0),
                (TestType.PowerProfile, d =>
                {
                    // The cutoff current of 5 sits above the 0.4 A the test draws.
                    Field<NumericUpDown>(d, "updPowerProfileInitialCurrent").Value = 0.4m;
                    Field<NumericUpDown>(d, "nUDppCutoffCurrent").Value = 5;
                }, 0.4),
                (TestType.Dynamic, d => Field<NumericUpDown>(d, "nUDDynUnits").Value = 1.3m, 1.3),
            };
            // Each pass runs one type until it is stopped and then checks the stored type and the
            // drawn current.
            foreach (var (type, set, amps) in types)
            {
                Run(() => Ribbon("rbnbtnNewTestFile"), (Action<Form>)(dlg => { Fill(dlg, type, 1); set(dlg); Press(dlg, "btnStart"); }));
                TestInfo test = Panel.GetTests().Last();
                Assert.True(WaitFor(() => test.Samples.Count >= 3, 10), type + " recorded no samples");
                StopTest();
                _completed.Clear();
                // A Mission Profile is stored as a Discharge test with IsMissionProfileTest set;
                // every other type keeps its own type.
                Assert.Equal(type == TestType.MissionProfile ? TestType.Discharge : type, test.TypeData.Type);
                Assert.Equal(type == TestType.MissionProfile, (test.TypeData as TestInfo.DischargeTestTypeData)?.IsMissionProfileTest ?? false);
                // The last sample's current must be within 0.1 A of the set load; Charge Monitor
                // is expected to draw 0.
                double drawn = test.Samples.Last().Current;
                Assert.True(Math.Abs(drawn - amps) < 0.1, $"{type}: {string.Join(" ", test.Samples.Select(x => x.Current))} A, not {amps}");
                // Only the Power Profile file is checked for capacity.
                if (type != TestType.PowerProfile)
                    continue;
                // The saved capacity is the integral of the saved samples: each counted once.
                XmlNode saved = Load(Panel.Filename).SelectSingleNode("/CBATest/Tests/Test");
                var s = saved.SelectNodes("Samples/S").Cast<XmlElement>().Select(x => (t: double.Parse(x.GetAttribute("T")), c: double.Parse(x.GetAttribute("C")))).ToList();
                // Trapezoid rule: the mean current of each sample pair times its time step in
                // hours. For example, 0.4 A over a 10 s step adds 0.4 × 10 / 3600 ≈ 0.00111 Ah.
                double ah = s.Zip(s.Skip(1), (a, b) => (a.c + b.c) / 2 * (b.t - a.t) / 3600).Sum();
                // The saved capacity must fall within ±3 % of that sum.
                Assert.InRange(double.Parse(saved["TestedCapacity"].InnerText), ah * 0.97, ah * 1.03);
            }
        }

        [Fact]
        public void Dynamic_TrackbarAndSetButton_ChangeTheLoadWhileRunning()
        {
            Run(() => Ribbon("rbnbtnNewTestFile"), (Action<Form>)(dlg =>
            {
                Fill(dlg, TestType.Dynamic, 1);
                Field<NumericUpDown>(dlg, "nUDDynUnits").Value = 0.5m;
                Press(dlg, "btnStart");
            }));
            FrmCBAPanel panel = Panel;
            TestInfo test = panel.GetTests().Last();
            // The panel's private load control, shown for a Dynamic test.
            var bar = Field<FormControl_DynamicTrackbar>(panel, "_dynamicTrackbar");
            Assert.True(WaitFor(() => bar.Visible && test.Samples.Count >= 2, 10), "trackbar not shown");
            // The control must show the A unit and the 0.5 A set in the dialog.
            Assert.Equal(("A", 0.5m), (bar.Unit, bar.Value));
            // Waits up to 8 s for the last sample to come within 0.1 A of the given load.
            bool Draws(double amps) => WaitFor(() => test.Samples.Count > 0 && Math.Abs(test.Samples.Last().Current - amps) < 0.1, 8);

            // Moving the slider sets the load at once; the Set button sends the typed value.
            Field<TrackBar>(bar, "trackValue").Value = 150;
            // The asserts expect slider position 150 to mean 1.5 A, set in the test data at once,
            // before any new sample.
            Assert.Equal(1.5, ((TestInfo.DynamicTestTypeData)test.TypeData).getCurrentLoad());
            Assert.True(Draws(1.5), "slider: " + string.Join(" ", test.Samples.Select(x => x.Current)));
            Field<NumericUpDown>(bar, "nudValue").Value = 0.8m;
            Press(bar, "btnSet");
            Assert.True(Draws(0.8), "Set: " + string.Join(" ", test.Samples.Select(x => x.Current)));
            StopTest();
        }

        [Fact]
        public void ExtendTest_GoesOnPastTheOldEndInTheSameTest_AppendTest_AddsASecondTestToTheFile_ADeleteAfterTheRunAsksOnClose()
        {
            // A cutoff 1.5 V down at 0.2 A, so the test runs until it is stopped.
            double cutoff = Math.Round(Engine.AvgVoltage - 1.5, 2);
            Run(() => Ribbon("rbnbtnNewTestFile"), (Action<Form>)(dlg => { Fill(dlg, TestType.Discharge, cutoff, 0.2); Press(dlg, "btnStart"); }));
            FrmCBAPanel panel = Panel;
            TestInfo test = panel.GetTests().Last();
            Assert.True(WaitFor(() => test.Samples.Count >= 3, 10));
            StopTest();
            // The sample count, end time and capacity at the stop, which the extension must
            // continue from.
            int held = test.Samples.Count;
            double end = test.Samples.Last().Time, capacity = test.TestedCapacity;

            // Extend Test with its dialog answered OK.
            Run(() => Ribbon("rbnbtnTest_ExtendTest"), "OK");
            Assert.True(WaitFor(() => test.Samples.Count >= held + 3, 10), "extend recorded no samples");
            StopTest();
            // Extending keeps one test in the panel instead of adding one.
            Assert.Single(panel.GetTests());
            var times = test.Samples.Select(x => x.Time).ToList();
            // The time base follows on from the old last sample rather than restarting at zero.
            Assert.True(times.Skip(held).All(t => t >= end) && times.Last() >= end + 2, $"old end {end}, times {string.Join(" ", times)}");
            // The capacity goes on from the old total too.
            Assert.True(capacity > 0 && test.TestedCapacity > capacity * 1.3, $"{capacity} then {test.TestedCapacity}");

            // Append Test opens frmNewTest, filled as a 0.3 A test named "Appended".
            Run(() => Ribbon("rbnbtnTest_AppendTest"), (Action<Form>)(dlg =>
            {
                Fill(dlg, TestType.Discharge, cutoff, 0.3);
                Field<TextBox>(dlg, "txtTestName").Text = "Appended";
                Press(dlg, "btnStart");
            }));
            // The appended test goes into the same file and panel.
            Assert.Same(panel, Panel);
            TestInfo second = panel.GetTests().Last();
            Assert.NotSame(test, second);
            Assert.True(WaitFor(() => second.Samples.Count >= 2, 10), "appended test recorded no samples");
            StopTest();
            var saved = Load(panel.Filename).SelectNodes("/CBATest/Tests/Test").Cast<XmlElement>().ToList();
            // The saved file must list the first test and then "Appended", in that order.
            Assert.Equal(new[] { test.Name, "Appended" }, saved.Select(t => t.GetAttribute("Name")));
            // The saved sample count must equal the in-memory count, extended samples included.
            Assert.Equal(test.Samples.Count, saved[0].SelectNodes("Samples/S").Count);

            // A test deleted after the run marks the file changed, while the unit's readings go on: closing asks, and Yes saves it.
            FileJobsTests.RightClick(panel, 1, 1);
            // Delete Test with its confirmation answered OK.
            Run(() => Ribbon("rbnbtnChart_DeleteTest"), "OK");
            // A 2.5 s pumped wait while the unit's readings continue.
            WaitFor(() => false, 2.5);
            // Close Test, answering Yes to the save prompt.
            Run(() => Ribbon("rbnbtnTest_Close"), "Yes");
            // The saved file keeps one test.
            Assert.Single(Load(panel.Filename).SelectNodes("/CBATest/Tests/Test"));
        }

        [Fact]
        public void TestProperties_OnARunningTest_AreKeptInTheSavedFile_ExpectedResults_ShadowComesAndGoes()
        {
            double cutoff = Math.Round(Engine.AvgVoltage - 1.5, 2);
            Run(() => Ribbon("rbnbtnNewTestFile"), (Action<Form>)(dlg => { Fill(dlg, TestType.Discharge, cutoff, 0.2); Press(dlg, "btnStart"); }));
            FrmCBAPanel panel = Panel;
            TestInfo test = panel.GetTests().Last();
            Assert.True(WaitFor(() => test.Samples.Count >= 2, 10));

            // The shadow is a polygon zone on the chart; a second click takes it away.
            var zones = Field<C1.Win.C1Chart.C1Chart>(panel.ChtData, "chart").ChartArea.PlotArea.AlarmZones;
            var check = Field<C1.Win.C1Ribbon.RibbonCheckBox>(_main, "rbnchkView_ExpectedResults");
            // Clicking through Run answers any dialog with its default.
            Run(() => Ribbon("rbnchkView_ExpectedResults"));
            Assert.True(check.Checked, "Expected Results not checked");
            // Exactly one zone, and it is a polygon.
            Assert.Equal(C1.Win.C1Chart.AlarmZoneShapeEnum.Polygon, Assert.Single(zones).Shape);
            Run(() => Ribbon("rbnchkView_ExpectedResults"));
            Assert.False(check.Checked);
            Assert.Empty(zones);

            // Test Properties on the running test; the dialog's OK must leave it running.
            Run(() => Ribbon("rbnbtnTest_TestPropreties"), (Action<Form>)(dlg =>
            {
                Field<TextBox>(dlg, "txtTestName").Text = "Renamed";
                Field<TextBox>(dlg, "txtBatteryManufacturer").Text = "Maker";
                Field<TextBox>(dlg, "txtBatteryNotes").Text = "kept note";
                Press(dlg, "btnOK");
            }));
            Assert.True(panel.TestRunning(), "properties stopped the test");
            StopTest();
            // The first saved test must carry the new name as an attribute, with the manufacturer
            // and notes as child elements.
            XmlNode saved = Load(panel.Filename).SelectSingleNode("/CBATest/Tests/Test");
            Assert.Equal(("Renamed", "Maker", "kept note"),
                (((XmlElement)saved).GetAttribute("Name"), saved["BatteryManufacturer"].InnerText, saved["BatteryNotes"].InnerText));
        }

        [Fact]
        public void QuickLoadTest_StartsADynamicTestAtZeroAmpsWithNoCutoff_InANewDatedFile()
        {
            // Its dated file goes beside the last file saved.
            Program.g_AppSettings.LastFile = Path.Combine(_dir, "last.bt2");
            // No answers are queued, so any dialog gets the default No or OK.
            Run(() => Ribbon("rbnbtnTest_QuickLoadTest"));
            FrmCBAPanel panel = Panel;
            Assert.True(panel != null && WaitFor(() => panel.TestRunning(), 3), "quick test did not start");
            TestInfo test = Assert.Single(panel.GetTests());
            Assert.True(WaitFor(() => test.Samples.Count >= 3, 10), "no samples");
            // Dynamic type with a cutoff of 0.
            Assert.Equal((TestType.Dynamic, 0f), (test.TypeData.Type, test.TestCutoffVolts));
            // Every sample must draw under 0.05 A.
            Assert.All(test.Samples, x => Assert.True(Math.Abs(x.Current) < 0.05, x.Current + " A"));
            Assert.True(Field<FormControl_DynamicTrackbar>(panel, "_dynamicTrackbar").Visible, "no load control");
            StopTest();
            Assert.Equal(_dir, Path.GetDirectoryName(panel.Filename));
            // The file name begins with today's date as yyMMdd and then "_Dynamic".
            Assert.StartsWith(DateTime.Now.ToString("yyMMdd") + "_Dynamic", Path.GetFileName(panel.Filename));
            Assert.Equal("Dynamic", ((XmlElement)Load(panel.Filename).SelectSingleNode("/CBATest/Tests/Test/TestType")).GetAttribute("Name"));
        }

        [Fact]
        public void HandsFree_RunsTheTestOfAFileToItsEnd_SavesIt_AndExitsWithItsErrorCode()
        {
            // On a CBA IV alone, then with the cell monitor that the test names, on a Discharge and on a Power Profile
            // (0 to 1 A in 0.1 A steps of 1 s).
            foreach (var (devices, cellReader, profile) in new[] { ("cba4", 0u, false), ("cba4,cellreader", 800001u, false), ("cba4,cellreader", 800001u, true) })
            {
                // A 6-cell battery at 12.6 V. The Discharge cutoff of 12.2 V is expected to end as
                // LowVoltage, and the profile's cutoff of 10 V lets the profile end it as Done.
                var t = new TestInfo("hf") { BatteryVoltage = 12.6f, BatteryCells = 6, BatteryCapacity = 1, TestCutoffVolts = profile ? 10 : 12.2f, SampleRate = 1, PowerAmpType = PowerAmpType.NoAmp, CellReaderSerial = cellReader };
                t.TypeData = profile ? new TestInfo.PowerProfileTestTypeData(0.1, 1, 0, 1, GraphType.AmpHrs, true, 0)
                    : (TestInfo.TestTypeData)new TestInfo.DischargeTestTypeData(1.0, GraphType.AmpHrs, false, false, 0, false, ParamType.Percentage, 80);
                var doc = new XmlDocument();
                var root = doc.AppendChild(doc.CreateElement("CBATest"));
                // Fully qualified, because inside the VELVATIX.Tests namespace the name Tests
                // means that namespace.
                var list = new IXMENEX.Tests();
                list.Add(t);
                list.ToXml(root.AppendChild(doc.CreateElement("Tests")));
                // The output name carries the device list and the profile flag, such as
                // "cba4,cellreaderTrue-out.bt2", so no run writes over another's file.
                string input = Path.Combine(_dir, "hf.bt2"), output = Path.Combine(_dir, devices + profile + "-out.bt2");
                // Every run overwrites the same input file with its own test.
                doc.Save(input);

                // Runs the program's own assembly under mono as a separate process, with the input
                // and output paths quoted.
                var psi = new ProcessStartInfo("mono", $"\"{typeof(Program).Assembly.Location}\" -handsfree \"{input}\" \"{output}\"") { UseShellExecute = false };
                // Points HOME at the temp folder, keeping the child's home-based files apart from
                // this process's.
                psi.EnvironmentVariables["HOME"] = _dir;
                // The child picks its simulated units from this variable.
                psi.EnvironmentVariables["CBA_SIM_DEVICES"] = devices;
                using (Process p = Process.Start(psi))
                {
                    // Up to 180 s for the run to finish.
                    Assert.True(p.WaitForExit(180000), $"hands-free run did not end with {devices}, profile {profile}");
                    Assert.Equal((int)ErrorCodes.Ok, p.ExitCode);
                }
                XmlNode test = Load(output).SelectSingleNode("/CBATest/Tests/Test");
                // A Power Profile ends as Done, and a Discharge ends at the cutoff as LowVoltage.
                Assert.Equal(profile ? "Done" : "LowVoltage", test["StopReason"].InnerText);
                Assert.True(test.SelectNodes("Samples/S").Count >= 3);
                // The cell monitor's readings are saved with each sample.
                Assert.Equal(cellReader != 0 ? test.SelectNodes("Samples/S").Count : 0,
                    test.SelectNodes("CellSamples/C").Cast<XmlElement>().Count(c => double.Parse(c.GetAttribute("C1")) > 1));
                // It reopens in a panel, with a line per cell.
                _main.OpenFile(output);
                // One series for the pack plus one for each of the 6 cells when a cell reader was
                // used.
                Assert.Equal((output, 1 + (cellReader != 0 ? 6 : 0)), (Panel.Filename, Panel.ChtData.NumSeries));
            }
        }
    }
}

/*
 * Drives FrmMain's Tools ribbon handlers against one main window shared by the class, started by
 * the Main fixture with a simulated unit, charger and cell reader. Each test calls a handler by
 * reflection, and while the handler sits in its modal dialog, a WinForms timer in Dialogs offers a
 * list of steps to whichever modal form is on top. A step returns an action, posted to that form
 * with BeginInvoke, or null to wait for its dialog. Results are checked on the program's shared
 * state and through Restart, which reads the settings file back from disk. Several tests restore
 * what they changed in finally blocks, since the window and its settings folder outlive each test.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using IXMENEX;
using Xunit;

namespace VELVATIX.Tests
{
    // The Tools jobs of the main window (preferences, CBA devices and licence keys, calibration, unit test) on the
    // simulated CBA IV, charger and cell reader, as a user does them: FrmMain's ribbon handlers, with each dialog
    // worked from a timer. No key is made: licensed modes stay locked.
    public class ToolsJobsTests : IClassFixture<ToolsJobsTests.Main>
    {
        /// <summary>
        /// Serial of the simulated CBA IV: engines are found by it, and licence rows match it as
        /// decimal text.
        /// </summary>
        const uint Cba4 = 400001;

        /// <summary>
        /// xUnit creates this once for the class, so every test here shares the window, its engines
        /// and the temporary settings folder, all torn down once in Dispose.
        /// </summary>
        public class Main : IDisposable
        {
            public readonly FrmMain Form;
            /// <summary>
            /// Field initialisers run before the constructor body, so this holds the folder in use
            /// before it is pointed at a temporary one.
            /// </summary>
            readonly string _configDir = AppSettings.APPDATA_CONFIG_DIR;

            public Main()
            {
                // A settings file of its own, so that resetting it leaves the user's alone.
                AppSettings.APPDATA_CONFIG_DIR = Path.Combine(Path.GetTempPath(), "toolsjobs-" + Guid.NewGuid().ToString("N"));
                Environment.SetEnvironmentVariable("CBA_SIM_AH", "1");
                Form = MainWindow.Start("cba4,charger,cellreader");
                // Waits up to 5 s for the single engine to appear and read over 10 V; the result
                // is not asserted, so a slow start surfaces in the tests instead.
                WaitFor(() => Program.Engines.Count == 1 && Program.Engines[0].AvgVoltage > 10, 5);
            }

            public void Dispose()
            {
                // Engines, chargers and cell readers are stopped before the temporary folder is
                // deleted and the original folder restored.
                Program.StopAllEngines();
                foreach (ChargerIO c in Program.Chargers) c.Stop();
                foreach (CellReadIO c in Program.CellReaders) c.Stop();
                Environment.SetEnvironmentVariable("CBA_SIM_DEVICES", "none");
                Environment.SetEnvironmentVariable("CBA_SIM_AH", null);
                Program.g_frmMain = null;
                Directory.Delete(AppSettings.APPDATA_CONFIG_DIR, true);
                AppSettings.APPDATA_CONFIG_DIR = _configDir;
            }
        }

        readonly FrmMain _main;
        public ToolsJobsTests(Main m) { _main = m.Form; }

        /// <summary>
        /// Looked up by serial on each use rather than held.
        /// </summary>
        CBAEngine Engine => Program.Engines.GetFromSerial(Cba4);

        // ---- helpers ----

        static bool WaitFor(Func<bool> cond, double seconds)
        {
            // Polls the condition every 20 ms while pumping the message loop, so timers and posted
            // UI work keep running during the wait.
            var end = DateTime.Now.AddSeconds(seconds);
            while (!cond() && DateTime.Now < end) { Application.DoEvents(); Thread.Sleep(20); }
            // Checked once more after the loop, so a condition that turns true right at the
            // deadline still counts.
            return cond();
        }

        static FieldInfo FieldOf(Type t, string name)
        {
            // Walks up the base types because GetField never returns private fields declared on a
            // base class; when no class in the chain has the name, MissingFieldException is
            // thrown.
            for (; t != null; t = t.BaseType)
            {
                var f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (f != null) return f;
            }
            throw new MissingFieldException(name);
        }

        static T Field<T>(object o, string name) => (T)FieldOf(o.GetType(), name).GetValue(o);

        static object Call(object o, string method, params object[] args)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                // DeclaredOnly makes each level search only its own methods, so the most derived
                // declaration wins; a name overloaded within one class makes GetMethod throw
                // AmbiguousMatchException.
                var m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (m != null) return m.Invoke(o, args);
            }
            throw new MissingMethodException(method);
        }

        /// <summary>
        /// Calls a ribbon handler by name with the main window as sender; if the handler shows a
        /// dialog with ShowDialog, this returns only once that dialog closes.
        /// </summary>
        void Ribbon(string handler) => Call(_main, handler, _main, EventArgs.Empty);

        /// <summary>
        /// The control first, then all of its descendants depth first.
        /// </summary>
        static IEnumerable<Control> All(Control c) => new[] { c }.Concat(c.Controls.Cast<Control>().SelectMany(All));

        static Action Click(Form f, string text)
        {
            // Captions are compared with ampersand mnemonics removed, so "&OK" matches "OK"; only
            // a visible, enabled button counts, and the first in All's order wins.
            var b = All(f).OfType<Button>().FirstOrDefault(x => x.Visible && x.Enabled && x.Text.Replace("&", "") == text);
            // Null when no such button exists, which a step reads as its dialog not being ready
            // yet.
            return b == null ? null : (Action)b.PerformClick;
        }

        // A step acts on the topmost open dialog: it returns what to do there, or null while that dialog is not its own.
        static Func<Form, Action> On<T>(Func<T, Action> act) where T : Form => f => f is T t ? act(t) : null;

        // Answers a message box with button, keeping its text.
        static Func<Form, Action> Msg(string button, List<string> texts) => f =>
        {
            // Any other form makes this step wait.
            if (f.GetType().Name != "MessageBoxForm") return null;
            texts.Add((string)FieldOf(f.GetType(), "msgbox_text").GetValue(f));
            return Click(f, button);
        };

        // Types path into a file dialog and presses button.
        static Func<Form, Action> FileDlg(string path, string button) => f =>
        {
            // The first visible combo box that accepts typed text is taken as the file name field;
            // drop-down-list combos are skipped.
            var box = All(f).FirstOrDefault(c => c is ComboBox && ((ComboBox)c).DropDownStyle != ComboBoxStyle.DropDownList && c.Visible);
            var ok = box == null ? null : Click(f, button);
            // A dialog without that box or without the named button makes the step wait.
            if (ok == null) return null;
            // Typing and pressing happen in one posted action, so the dialog has the path before
            // the click.
            return () => { box.Text = path; ok(); };
        };

        // Runs a job; meanwhile each step in turn is tried on the topmost modal dialog. A dialog left waiting for
        // 20 s is closed so that a broken job fails instead of hanging.
        static void Dialogs(Action job, params Func<Form, Action>[] steps)
        {
            // i is the next step to run; last is when a step last ran, the start of the 20 s
            // limit.
            int i = 0;
            var last = DateTime.Now;
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // Application.OpenForms keeps forms in the order they opened, so the last visible
                // modal one is taken as the top dialog.
                Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal);
                if (top == null) return;
                // Steps run strictly in order: step i is offered the top dialog on every tick
                // until it returns an action, and once all have run nothing more is done but the
                // timeout.
                Action act = i < steps.Length ? steps[i](top) : null;
                // Posting with BeginInvoke keeps the tick handler from blocking when the action
                // opens a further modal dialog.
                if (act != null) { i++; last = DateTime.Now; top.BeginInvoke(act); }
                else if ((DateTime.Now - last).TotalSeconds > 20) { last = DateTime.Now; top.Close(); }
            };
            timer.Start();
            try { job(); }
            finally { timer.Dispose(); }
            // Fails if a timeout closed a dialog or the job ended early; "3 of 5" means the fourth
            // step never saw its dialog.
            Assert.True(i == steps.Length, $"{i} of {steps.Length} dialog steps ran");
        }

        static ListViewItem Row(frmLicenseKeys f, Func<ListViewItem, bool> which)
        {
            // Selects the first row that passes which, as a side effect, and returns it, or null
            // when none does.
            var lv = Field<ListView>(f, "lstLicenseKeys");
            var row = lv.Items.Cast<ListViewItem>().FirstOrDefault(which);
            if (row != null) row.Selected = true;
            return row;
        }

        /// <summary>
        /// Column 2 holds the serial as decimal text, e.g. "400001" for Cba4.
        /// </summary>
        static ListViewItem Row(frmLicenseKeys f, uint serial) => Row(f, r => r.SubItems[2].Text == serial.ToString());

        // Reads the settings file back as the program does at start-up.
        static AppSettings Restart()
        {
            // DeviceNames is replaced with an empty one first, so later lookups cannot see names
            // left in memory.
            Program.DeviceNames = new DeviceNames();
            var s = new AppSettings();
            s.Load();
            // The loaded settings are returned but not installed as Program.g_AppSettings, so the
            // running program keeps its own copy.
            return s;
        }

        // A panel on the unit, added as rbnbtnQuickLoadTest_Click adds one, without starting a test.
        void EnsurePanel()
        {
            var dp = Field<CBATabControl>(_main, "dpMain");
            // Nothing is added when the selected panel already sits on this unit, so repeated
            // calls reuse it.
            if (dp.SelectedCBAPanel != null && dp.SelectedCBAPanel.NullableEngine == Engine) return;
            var p = new FrmCBAPanel();
            p.SpawnNewDocumentConnectedToEngine(Engine);
            dp.Controls.Add(p);
            dp.SelectedCBAPanel = p;
        }

        // ---- preferences ----

        [Fact]
        public void Preferences_OkKeepsTheSettingAfterARestart_AndCancelLeavesTheSettingsAsTheyWere()
        {
            // The address is put back in finally, since the settings file is shared with the other
            // tests.
            string before = Program.g_AppSettings.UserEmail, kept = "kept@x.test";
            try
            {
                Dialogs(() => Ribbon("mnuToolsPreferences_Click"),
                    On<frmPrefs>(p => () => { Field<TextBox>(p, "textBox1").Text = kept; Field<Button>(p, "btnOK").PerformClick(); }));
                // Read back from disk, proving OK saved the file and not only the settings in
                // memory.
                Assert.Equal(kept, Restart().UserEmail);

                // The Cancel button's handler, as Escape or the button runs it.
                Dialogs(() => Ribbon("mnuToolsPreferences_Click"),
                    On<frmPrefs>(p => () => { Field<TextBox>(p, "textBox1").Text = "cancelled@x.test"; Call(p, "btnCancel_Click", p, EventArgs.Empty); }));
                // Cancel must leave both the setting in memory and the saved file at the value OK
                // stored.
                Assert.Equal(kept, Program.g_AppSettings.UserEmail);
                Assert.Equal(kept, Restart().UserEmail);
            }
            finally
            {
                Program.g_AppSettings.UserEmail = before;
                Program.g_AppSettings.Save();
            }
        }

        [Fact]
        public void Preferences_ExportThenImportBringsTheFileBack_AnInvalidFileIsRefused_DefaultsReset()
        {
            // Unique names keep runs from colliding; the junk file sits beside it with its own
            // extension.
            string file = Path.Combine(Path.GetTempPath(), "tools-" + Guid.NewGuid().ToString("N") + ".cbaxml");
            string junk = Path.ChangeExtension(file, ".junk.cbaxml");
            File.WriteAllText(junk, "not a settings file");
            // Mono's save dialog opens in its last folder, the desktop, and saves nothing while that folder is missing.
            string desktop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            // Remembers whether the desktop had to be made, so finally removes it only then, and
            // only if it is still empty.
            bool madeDesktop = !Directory.Exists(desktop);
            Directory.CreateDirectory(desktop);
            // Saved first so the export holds a known value to look for.
            Program.g_AppSettings.UserEmail = "exported@x.test";
            Program.g_AppSettings.Save();
            var texts = new List<string>();
            string afterBadImport = null, afterImport = null;
            try
            {
                // One dialog session: export, change the value in memory, try the junk file,
                // import the real file, reset to defaults after confirming, then OK. The lambdas
                // read the address at the moment the next button is about to be pressed.
                Dialogs(() => Ribbon("mnuToolsPreferences_Click"),
                    On<frmPrefs>(p => Click(p, "Export")),
                    FileDlg(file, "Save"),
                    On<frmPrefs>(p => { Program.g_AppSettings.UserEmail = "changed@x.test"; return Click(p, "Import"); }),
                    FileDlg(junk, "Open"),
                    Msg("OK", texts),
                    On<frmPrefs>(p => { afterBadImport = Program.g_AppSettings.UserEmail; return Click(p, "Import"); }),
                    FileDlg(file, "Open"),
                    On<frmPrefs>(p => { afterImport = Program.g_AppSettings.UserEmail; return Click(p, "Reset to Defaults"); }),
                    Msg("OK", texts),
                    On<frmPrefs>(p => Click(p, "OK")));

                Assert.Contains("exported@x.test", File.ReadAllText(file));
                // The refused import left the change made in memory in place.
                Assert.Equal("changed@x.test", afterBadImport);
                Assert.Contains("not a valid", texts[0]);
                // The good import replaced the changed value with the exported one.
                Assert.Equal("exported@x.test", afterImport);
                Assert.Contains("Are you sure", texts[1]);
                // Reset to Defaults empties the address in memory and in the saved file.
                Assert.Equal("", Program.g_AppSettings.UserEmail);
                Assert.Equal("", Restart().UserEmail);
            }
            finally
            {
                File.Delete(file);
                File.Delete(junk);
                if (madeDesktop && !Directory.EnumerateFileSystemEntries(desktop).Any())
                    Directory.Delete(desktop);
            }
        }

        // ---- CBA devices and licence keys ----

        [Fact]
        public void CBADevices_ListsTheUnitChargerAndCellMonitor_AndARenameIsKept()
        {
            string[] types = null;
            Dialogs(() => Ribbon("mnuToolsRegister_Click"),
                On<frmLicenseKeys>(f =>
                {
                    // For each serial, column 1 and column 6 are joined with "|", or null when no
                    // row has that serial; the expected values show the unit as "IV|", the charger
                    // as "|Charger" and the cell monitor as "|Cell Monitor".
                    types = new[] { Cba4, 500001u, 800001u }.Select(s => Row(f, s)).Select(r => r == null ? null : r.SubItems[1].Text + "|" + r.SubItems[6].Text).ToArray();
                    var lv = Field<ListView>(f, "lstLicenseKeys");
                    var row = Row(f, Cba4);
                    // The label-edit handler is called directly with the new text, as after an
                    // in-place edit, and OK then closes the dialog.
                    return () => { Call(f, "lstLicenseKeys_AfterLabelEdit", lv, new LabelEditEventArgs(row.Index, "Bench IV")); Click(f, "OK")(); };
                }));

            Assert.Equal(new[] { "IV|", "|Charger", "|Cell Monitor" }, types);
            Assert.StartsWith("Bench IV", Program.DeviceNames.getCBAFromSerial(Cba4).Name);
            // Reloading the settings must still give the renamed unit.
            Restart();
            Assert.StartsWith("Bench IV", Program.DeviceNames.getCBAFromSerial(Cba4).Name);
        }

        [Fact]
        public void NewKey_AWrongKeyIsRefusedWithAMessage_AndLicensedModesStayLocked()
        {
            var texts = new List<string>();
            bool stayedOpen = false;
            Dialogs(() => Ribbon("mnuToolsRegister_Click"),
                On<frmLicenseKeys>(f => Row(f, Cba4) == null ? null : Click(f, "License")),
                On<frmNewKey>(k => () => { Field<TextBox>(k, "txtLicensee").Text = "Test Lab"; Field<TextBox>(k, "txtKey").Text = "ABCD-EFGH-1234-5678"; Click(k, "OK")(); }),
                Msg("OK", texts),
                On<frmNewKey>(k => { stayedOpen = true; return Click(k, "Cancel"); }),
                On<frmLicenseKeys>(f => Click(f, "OK")));

            Assert.True(stayedOpen);
            Assert.Contains("not valid", Assert.Single(texts));
            // The key is refused by the validator directly, and a tab-separated line of the same
            // three values parses to no keys.
            Assert.Null(RegisteredKeys.ValidateCBALicense("Test Lab", "ABCD-EFGH-1234-5678", "Bench"));
            Assert.Empty(new RegisteredKeys("Test Lab\tABCD-EFGH-1234-5678\tBench"));
            Assert.Empty(Program.RegisteredKeys);
            Assert.False(Program.RegisteredKeys.Multi);
            // With no key registered, extended modes stay off and the unit's key type is None.
            Assert.False(Program.ExtendedAllowed(Engine));
            Assert.Equal(LicenseKeyType.None, Engine.KeyType);
        }

        [Fact]
        public void DeleteKey_AsksAndAYesDeletesTheKey_WhichIsGoneFromTheSettings()
        {
            // No valid key can be made here, so the row to delete holds a key that never validated (serial 1: no unit).
            var stored = new KeyInfo("Test Lab", "Old unit", DateTime.MinValue, 1, "NOT-A-KEY", false);
            // The key goes into the program's list before the dialog opens.
            Program.RegisteredKeys.Add(stored);
            var texts = new List<string>();
            bool inDialog = true, inProgram = true;
            try
            {
                Dialogs(() => Ribbon("mnuToolsRegister_Click"),
                    On<frmLicenseKeys>(f =>
                    {
                        // An equal copy goes into the dialog's own m_Keys once it is open, and
                        // Repopulate redraws the rows from it.
                        var shown = new KeyInfo(stored.Licensee, stored.Name, stored.LicenseDate, stored.Serial, stored.LicenseKey, false);
                        Field<RegisteredKeys>(f, "m_Keys").Add(shown);
                        f.Repopulate();
                        // The row is found by its Tag holding that copy; Delete is pressed only
                        // once the row is shown.
                        return Row(f, r => r.Tag == shown) == null ? null : Click(f, "Delete");
                    }),
                    Msg("Yes", texts),
                    On<frmLicenseKeys>(f =>
                    {
                        // Both lists are sampled at the last step, before OK: the dialog's by
                        // serial 1, the program's by the original object.
                        inDialog = Field<RegisteredKeys>(f, "m_Keys").Cast<KeyInfo>().Any(k => k.Serial == 1);
                        inProgram = Program.RegisteredKeys.Cast<KeyInfo>().Contains(stored);
                        return Click(f, "OK");
                    }));
            }
            finally { Program.RegisteredKeys.Parse(Program.RegisteredKeys.ToString()); }

            // The confirmation names the serial, so the single message must mention serial #1.
            Assert.Contains("delete CBA Serial #1", Assert.Single(texts));
            Assert.False(inDialog);
            Assert.False(inProgram);
            // The ?? lets a null Keys count as holding no key.
            Assert.DoesNotContain("NOT-A-KEY", Program.g_AppSettings.Keys ?? "");
            Assert.DoesNotContain("NOT-A-KEY", Restart().Keys ?? "");
            Assert.False(Program.RegisteredKeys.Multi);
        }

        [Fact]
        public void Identify_BlinksTheUnitsLed_ThenLeavesItOn()
        {
            var seen = new List<bool>();
            Thread watch = null;
            Dialogs(() => Ribbon("mnuToolsRegister_Click"),
                On<frmLicenseKeys>(f =>
                {
                    var identify = Row(f, Cba4) == null ? null : Click(f, "Identify");
                    if (identify == null) return null;
                    // Samples the LED every 50 ms for 80 samples, about 4 s, on its own thread so
                    // sampling goes on while the UI thread runs the dialog.
                    watch = new Thread(() => { for (int n = 0; n < 80; n++) { lock (seen) seen.Add(Engine.Led0); Thread.Sleep(50); } });
                    return () => { identify(); watch.Start(); };
                }),
                On<frmLicenseKeys>(f => watch.IsAlive ? null : Click(f, "OK")));

            // Expected pattern: on at the first sample, off at least once during the blink, on
            // again at the last.
            Assert.True(seen.First(), "LED on before Identify");
            Assert.Contains(false, seen);
            Assert.True(seen.Last(), "LED on after Identify");
        }

        [Fact]
        public void UpdateFirmware_SendsTheChosenFileToTheCBAIV()
        {
            // A unique temporary file, deleted in finally whether or not the update succeeds.
            string fw = Path.Combine(Path.GetTempPath(), "tools-" + Guid.NewGuid().ToString("N") + ".hex");
            File.WriteAllBytes(fw, Enumerable.Range(0, 200).Select(i => (byte)i).ToArray());
            var texts = new List<string>();
            try
            {
                Dialogs(() => Ribbon("mnuToolsRegister_Click"),
                    On<frmLicenseKeys>(f => Row(f, Cba4) == null ? null : Click(f, "Update F/W")),
                    On<frmUpdateChooseFile>(u => () => { Field<TextBox>(u, "txtFile").Text = fw; Click(u, "Update")(); }),
                    Msg("OK", texts),
                    On<frmLicenseKeys>(f => Click(f, "OK")));
            }
            finally { File.Delete(fw); }
            // The update's outcome is read only from the single message box it shows.
            Assert.Contains("firmware was updated", Assert.Single(texts));
        }

        // ---- calibration ----

        [Fact]
        public void Calibration_TemperatureCurrentAndCable_AreStoredForTheUnit()
        {
            EnsurePanel();
            var name = Program.DeviceNames.getCBAFromSerial(Cba4);
            try
            {
                Dialogs(() => Ribbon("mnuToolsCalibrateTempCalib_Click"),
                    On<frmCalibrateTemp>(c => () => { Field<NumericUpDown>(c, "nudActual").Value = 77.0m; Click(c, "OK")(); }));
                // Both values are rounded to one decimal place before they are compared.
                Assert.Equal(77.0, Engine.AvgExternalTempF, 1);

                Dialogs(() => Ribbon("mnuToolsCalibrateCurrent_Click"),
                    On<frmCalibrateCurrent>(c => () => { Field<NumericUpDown>(c, "nudOffset").Value = 15; Click(c, "OK")(); }));

                // The cable is calibrated with a load flowing: the unit reads 0.05 V less than the battery at 1 A.
                Engine.SetDischargeCurrent(1.0);
                // Waits until the current is within 0.01 A of 1 A and the voltage average is
                // valid, so calibration sees a steady loaded reading.
                Assert.True(WaitFor(() => Math.Abs(Engine.AvgCurrent - 1.0) < 0.01 && Engine.AvgVoltageIsValid, 5));
                Dialogs(() => Ribbon("mnuToolsVoltageCalibrate_Click"),
                    On<frmCalibrateVoltage>(c => () => { Field<NumericUpDown>(c, "nudMeasured").Value = (decimal)Math.Round(Engine.AvgVoltage + 0.05, 3); Click(c, "OK")(); }));
                Engine.SetDischargeCurrent(0);

                // After a reload the offset and voltage calibration come from the file; the
                // temperature is checked on the live engine again.
                Restart();
                var stored = Program.DeviceNames.getCBAFromSerial(Cba4);
                Assert.Equal(15, stored.CurrentOffset);
                Assert.Equal(0.05, stored.VoltageCalibration, 2);
                Assert.Equal(77.0, Engine.AvgExternalTempF, 1);
            }
            finally
            {
                Engine.SetDischargeCurrent(0);
                name = Program.DeviceNames.getCBAFromSerial(Cba4);
                // All three calibrations are zeroed and the names saved, so later tests see an
                // uncalibrated unit.
                name.TempCalibration = 0; name.CurrentOffset = 0; name.VoltageCalibration = 0;
                Program.g_AppSettings.Names = Program.DeviceNames.ToString();
                Program.g_AppSettings.Save();
            }
        }

        // ---- unit test ----

        // Runs the unit test from the ribbon and returns its console lines; answers are given to its questions in turn.
        List<string> RunUnitTest(List<string> texts, params string[] answers)
        {
            // The handler returns at once with the form open, so the form is driven here rather
            // than from a dialog step.
            Ribbon("rbnbtnUnitTest_Click");
            // Last() takes the newest such form if an earlier one is still open.
            var form = Application.OpenForms.OfType<frmUnitTest>().Last();
            var start = Field<Button>(form, "btnOK");
            var console = Field<Label>(form, "testConsole");
            bool returnedAtOnce = false;
            try
            {
                Dialogs(() =>
                    {
                        var sw = Stopwatch.StartNew();
                        start.PerformClick();
                        // Start must return within a second, before the console shows the load
                        // step, proving the steps run in the background.
                        returnedAtOnce = sw.ElapsedMilliseconds < 1000 && !console.Text.Contains("0.25A... ");
                        // Start being enabled again marks the end of the run; 90 s is the limit.
                        Assert.True(WaitFor(() => start.Enabled, 90), "unit test still running");
                    },
                    answers.Select(a => Msg(a, texts)).ToArray());
                Assert.True(returnedAtOnce, "Start held the window until the steps were done");
                // Console text is split on newlines and empty lines are dropped.
                return console.Text.Split('\n').Where(l => l != "").ToList();
            }
            finally
            {
                // Closed and disposed even on failure, so the next unit test finds only its own
                // form.
                form.Close();
                form.Dispose();
            }
        }

        [Fact]
        public void UnitTest_StepsPassOnTheSimulatedUnit_WithoutHoldingTheWindow()
        {
            var texts = new List<string>();
            // One Yes for the fan question and one for the probe question, in the order asked.
            var lines = RunUnitTest(texts, "Yes", "Yes");
            Assert.Equal(new[]
            {
                "Checking if a CBA unit can be detected... OK!",
                "Checking for USB connection stability... OK!",
                "Checking for good CBA Voltage readings... OK!",
                "Attempting to apply and read 0.25A... OK!",
                "Testing the CBA fan... OK!",
                "Testing the temperature probe... OK!",
                "All tests have passed!",
            }, lines);
            Assert.Equal(new[] { "Did the fan run during the load test?", "Is the temperature probe connected?" }, texts);
        }

        [Fact]
        public void UnitTest_LoadStepFails_WhenTheUnitReadsItsCurrentFarOff()
        {
            // The engine trusts the unit's reading only when it is over 10 % and 0.1 A off the request, so 0.25 A must read 0.375 A.
            Environment.SetEnvironmentVariable("CBA_SIM_CURRENT_ERROR", "0.5");
            // The error variable is cleared in finally, so later tests read currents normally.
            var texts = new List<string>();
            List<string> lines;
            try { lines = RunUnitTest(texts, "No"); }
            finally { Environment.SetEnvironmentVariable("CBA_SIM_CURRENT_ERROR", null); }
            // The run stops at the failed load step, after the three checks before it.
            Assert.Equal("Attempting to apply and read 0.25A... Failed", lines.Last());
            Assert.Equal(4, lines.Count);
            // The single box answered with No is the load failure message.
            Assert.StartsWith("Could not apply load", Assert.Single(texts));
        }
    }
}

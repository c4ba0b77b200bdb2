/*
 * End-to-end tests of the main window's file, view and chart jobs. Each test writes .bt2 or .bt1
 * files into its own temporary folder and opens them in a FrmCBAPanel. It then presses ribbon
 * buttons and panel menu items through reflection and checks the panel's tests, the chart, or the
 * files written. A WinForms timer in Answer replies to the dialogs a job opens. A second timer
 * closes any modal dialog left open over 8 s and records its text, and Dispose turns that record
 * into a failure. A single FrmMain, held in a static field, is reused for as long as it remains
 * Program.g_frmMain.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using IXMENEX;
using IXMENEX.Charting;
using IXMENEX.Charting.Component1;
using C1Chart = C1.Win.C1Chart.C1Chart;
using Xunit;

namespace VELVATIX.Tests
{
    // The File, View and Chart jobs of the main window on test files made with the program, as a user does them:
    // the ribbon handlers of FrmMain and the panel menus of FrmCBAPanel, with their dialogs answered from a timer.
    public class FileJobsTests : IDisposable
    {
        /// <summary>
        /// Shared by every test; the constructor builds a new one only when none exists, it has
        /// been disposed, or Program.g_frmMain points elsewhere.
        /// </summary>
        static FrmMain _main;
        readonly string _dir = Path.Combine(Path.GetTempPath(), "filejobs-" + Guid.NewGuid().ToString("N"));
        readonly List<string> _stray = new List<string>();
        readonly System.Windows.Forms.Timer _watchdog = new System.Windows.Forms.Timer { Interval = 500 };

        public FileJobsTests()
        {
            // A dialog that no answer meets (an error box, say) is closed after a few seconds and fails the test.
            var since = new Dictionary<Form, DateTime>();
            _watchdog.Tick += (s, e) =>
            {
                // Only visible modal forms are tracked. since records when each was first seen,
                // and one still open 8 s later has all its text saved and is closed, which frees
                // the job blocked on it.
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.Modal).ToList())
                {
                    if (!since.ContainsKey(f))
                        since[f] = DateTime.Now;
                    else if (DateTime.Now - since[f] > TimeSpan.FromSeconds(8))
                    {
                        _stray.Add(string.Join(" ", All(f).Select(c => c.Text)));
                        f.Close();
                    }
                }
            };
            _watchdog.Start();
            Directory.CreateDirectory(_dir);
            // File dialogs start on the desktop folder, which a fresh account lacks.
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
            if (_main != null && !_main.IsDisposed && Program.g_frmMain == _main)
                return;
            _main = MainWindow.Start("none");
            // Turned off so that moving between folders opens no warning among the dialogs being
            // answered.
            Program.g_AppSettings.WarnOnDirectoryChanged = false;
        }

        public void Dispose()
        {
            // Passing null answers No to every dialog, so a file the test changed closes unsaved
            // without an assertion; the watchdog record is checked only after the folder is
            // deleted.
            Answer(() => Ribbon("rbnbtnFile_CloseAll"), null);
            _watchdog.Dispose();
            Directory.Delete(_dir, true);
            Assert.Empty(_stray);
        }

        // ---- helpers ----

        internal static TestInfo MakeTest(string name, double amps, int n, double v0, double v1)
        {
            var t = new TestInfo(name) { Description = name, DateStarted = new DateTime(2024, 5, 1, 10, 0, 0), BatteryVoltage = 12, BatteryCapacity = 7, BatteryCells = 6, TestCutoffVolts = (float)v1 };
            t.TypeData = new TestInfo.DischargeTestTypeData(amps, GraphType.AmpHrs, false, false, 0, false, ParamType.Percentage, 80);
            for (int i = 0; i < n; i++)
                t.AddSample(new TestInfo.CBASample(i * 10, v0 - (v0 - v1) * Math.Pow((double)i / (n - 1), 2), amps, 77));
            t.TestTime = (n - 1) * 10;
            // Amps times seconds divided by 3600: 1 A for 290 s gives about 0.0806 Ah.
            t.TestedCapacity = (float)(amps * t.TestTime / 3600.0);
            return t;
        }

        string MakeFile(string name, params TestInfo[] tests) => MakeFile(_dir, name, tests);

        // A .bt2 file in the layout FrmCBAPanel.StoreTestsToFile writes.
        internal static string MakeFile(string dir, string name, params TestInfo[] tests)
        {
            var doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", "yes"));
            var root = doc.AppendChild(doc.CreateElement("CBATest"));
            root.AppendChild(doc.CreateElement("Version")).InnerText = "1.0.0";
            root.AppendChild(doc.CreateElement("Type")).InnerText = TestType.Discharge.ToString();
            new ChartProperties().ToXml(root.AppendChild(doc.CreateElement("ChartProperties")));
            var list = new IXMENEX.Tests();
            foreach (var t in tests) list.Add(t);
            list.ToXml(root.AppendChild(doc.CreateElement("Tests")));
            string path = Path.Combine(dir, name);
            doc.Save(path);
            return path;
        }

        /// <summary>
        /// Rounds to three decimals and drops temperature, so values stored with less precision
        /// still match the originals.
        /// </summary>
        static string Samples(TestInfo t) => string.Join(";", t.Samples.Select(s => $"{s.Time:0.###},{s.Voltage:0.###},{s.Current:0.###}"));

        // Presses a button of the main window's ribbon.
        static void Ribbon(string name) =>
            typeof(C1.Win.C1Ribbon.RibbonItem).GetMethod("Clicked", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Field<object>(_main, name), null);

        /// <summary>
        /// Reads an instance field by name, public or not; a wrong name makes GetField return null
        /// and the call throw.
        /// </summary>
        static T Field<T>(object target, string name) =>
            (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);

        /// <summary>
        /// Null once no panel is open, which the close and delete tests assert.
        /// </summary>
        FrmCBAPanel Panel => Field<CBATabControl>(_main, "dpMain").SelectedCBAPanel;

        /// <summary>
        /// The control itself, then all of its descendants, depth first.
        /// </summary>
        static IEnumerable<Control> All(Control c) => new[] { c }.Concat(c.Controls.Cast<Control>().SelectMany(All));

        // Runs a job; each dialog that opens meanwhile gets the next answer: "button" or "text>button" (the text goes
        // into a file dialog's name box or else the first text box), or an Action<Form> that does its own clicks.
        // A dialog beyond the answers is closed and fails the test; a null list answers "No" to whatever opens.
        static void Answer(Action job, params object[] answers)
        {
            // A null list becomes twenty No answers.
            var queue = new Queue<object>(answers ?? Enumerable.Repeat<object>("No", 20));
            var seen = new HashSet<Form>();
            var unexpected = new List<string>();
            // A timer is used instead of a thread because job() blocks inside the dialog's modal
            // message loop, which still dispatches the timer's ticks on the UI thread.
            var timer = new System.Windows.Forms.Timer { Interval = 150 };
            timer.Tick += (s, e) =>
            {
                // seen ensures each dialog gets one answer, even while it is still closing on a
                // later tick.
                Form dlg = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.Modal && !seen.Contains(f));
                if (dlg == null)
                    return;
                seen.Add(dlg);
                // Once the answers run out, the dialog's text is recorded and the dialog closed;
                // the assertion after the job then fails.
                if (queue.Count == 0)
                {
                    unexpected.Add(string.Join(" ", All(dlg).Select(c => c.Text)));
                    dlg.Close();
                    return;
                }
                object answer = queue.Dequeue();
                // Answered after this tick returns, so a dialog the answer opens is met by the next tick.
                dlg.BeginInvoke((Action)(() =>
                {
                    try
                    {
                        if (answer is Action<Form> act)
                        {
                            act(dlg);
                            return;
                        }
                        string[] a = ((string)answer).Split('>');
                        // The text goes into a visible editable ComboBox (a file dialog's name
                        // box) or, failing that, the first writable TextBox. The button is matched
                        // by its text with & removed.
                        if (a.Length > 1)
                            (All(dlg).FirstOrDefault(c => c is ComboBox && ((ComboBox)c).DropDownStyle != ComboBoxStyle.DropDownList && c.Visible)
                             ?? All(dlg).First(c => c is TextBox && !((TextBox)c).ReadOnly)).Text = a[0];
                        Find<Button>(dlg, a[a.Length - 1]).PerformClick();
                    }
                    catch (Exception ex)
                    {
                        // A failing answer, such as one with no matching button, is recorded and
                        // its dialog closed so the job does not stay blocked.
                        unexpected.Add(ex.ToString());
                        dlg.Close();
                    }
                }));
            };
            timer.Start();
            try { job(); }
            finally { timer.Dispose(); }
            // The null-list form is for teardown, where surplus dialogs are not errors.
            if (answers == null)
                return;
            Assert.Empty(unexpected);
            // Every answer given must be used, so a dialog that never opened also fails the test.
            Assert.Empty(queue);
        }

        FrmCBAPanel Open(string path)
        {
            // DoEvents handles pending messages so the new panel is selected before Panel is read.
            _main.OpenFile(path);
            Application.DoEvents();
            return Panel;
        }

        // A mouse event on the plot at point i of series s, raised by the plot control itself as the user's mouse does.
        static void Mouse(FrmCBAPanel p, string what, MouseButtons button, int s, int i)
        {
            var cc = (CBAC1Chart)p.ChtData;
            var chart = Field<C1Chart>(cc, "chart");
            int x = 0, y = 0;
            // Converts the point's data x and y into pixel coordinates of the chart control, so
            // the event lands where the point is drawn.
            chart.ChartGroups.Group0.DataCoordToCoord(cc.getSeries(s).getX(i), cc.getSeries(s).getY(i), ref x, ref y);
            var m = typeof(Control).GetMethod(what, BindingFlags.Instance | BindingFlags.NonPublic);
            // The click count is 0 for a move with no button and 1 otherwise.
            m.Invoke(chart, new object[] { new MouseEventArgs(button, button == MouseButtons.None ? 0 : 1, x, y, 0) });
        }

        // Hovers over point i of series s and right-clicks it, which selects the test and opens its menu.
        internal static void RightClick(FrmCBAPanel p, int s, int i)
        {
            Mouse(p, "OnMouseMove", MouseButtons.None, s, i);
            Mouse(p, "OnMouseDown", MouseButtons.Right, s, i);
            Mouse(p, "OnMouseUp", MouseButtons.Right, s, i);
            // The menu the right click opened is closed; the tests then click its items with
            // PerformClick.
            Field<ContextMenuStrip>(p, "cmSeries").Close();
        }

        static void Menu(FrmCBAPanel p, string item) => Field<ToolStripMenuItem>(p, item).PerformClick();

        static T Find<T>(Form f, string text) where T : Control => All(f).OfType<T>().First(c => c.Text.Replace("&", "") == text);

        // Right-clicks the first note label drawn on the plot.
        static void RightClickLabel(FrmCBAPanel p)
        {
            var cc = (CBAC1Chart)p.ChtData;
            var chart = Field<C1Chart>(cc, "chart");
            chart.Refresh();
            int index = -1;
            // The plot is scanned on a 3-pixel grid, and the first pixel over a label gets a
            // right-button press.
            for (int y = 0; y < chart.Height; y += 3)
                for (int x = 0; x < chart.Width; x += 3)
                    if (chart.ChartLabels.LabelFromCoord(x, y, ref index))
                    {
                        var m = typeof(Control).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic);
                        m.Invoke(chart, new object[] { new MouseEventArgs(MouseButtons.Right, 1, x, y, 0) });
                        Field<ContextMenuStrip>(p, "cmLabel").Close();
                        return;
                    }
            Assert.Fail("no note label on the chart");
        }

        // Drags on the plot from point i to point j of series 0 with the left button.
        static void Drag(FrmCBAPanel p, int i, int j)
        {
            Mouse(p, "OnMouseDown", MouseButtons.Left, 0, i);
            Mouse(p, "OnMouseMove", MouseButtons.Left, 0, j);
            Mouse(p, "OnMouseUp", MouseButtons.Left, 0, j);
        }

        // ---- jobs ----

        [Fact]
        public void TwoTestFile_SavedReopenedAndOverlaid_KeepsEveryTestsSamples()
        {
            TestInfo a = MakeTest("A", 1, 30, 12.7, 10.5), b = MakeTest("B", 2, 20, 12.6, 10.5), c = MakeTest("C", 0.5, 10, 12.4, 10.8);
            // Three tests of different lengths and currents, so samples moved between tests would
            // show in the comparison.
            string two = MakeFile("two.bt2", a, b), other = MakeFile("other.bt2", c), saved = Path.Combine(_dir, "saved.bt2");

            FrmCBAPanel p = Open(two);
            // Overlay adds C to the panel; Save As writes all three and gives the panel the new
            // file name.
            Answer(() => Ribbon("rbnbtnTest_Overlay"), other + ">Open");
            Answer(() => Ribbon("rbnbtnTest_SaveAs"), saved + ">Save");
            Assert.Equal(saved, p.Filename);
            Ribbon("rbnbtnTest_Close");

            p = Open(saved);
            Assert.Equal(new[] { "A", "B", "C" }, p.GetTests().Select(t => t.Name));
            Assert.Equal(new[] { a, b, c }.Select(Samples), p.GetTests().Select(Samples));
        }

        [Fact]
        public void Bt1File_OpensFromFileOpen_AsOneDischargeTest()
        {
            string path = Path.Combine(_dir, "old.bt1");
            using (var w = new BinaryWriter(File.Create(path)))
            {
                w.Write(1); w.Write(1); w.Write(4);
                w.Write("Old"); w.Write("v1"); w.Write(new DateTime(2010, 1, 2).Ticks);
                w.Write(0); w.Write(7.0); w.Write(12.0); w.Write(6); w.Write(10.5); w.Write(1.0); w.Write(0.5);
                // These come back as the samples (0, 12.6), (1, 12.5) and (2, 12.4), each with the
                // test's single current 1.0.
                w.Write(3); w.Write(0); w.Write(12.6f); w.Write(1); w.Write(12.5f); w.Write(2); w.Write(12.4f);
            }
            Answer(() => Ribbon("rbnbtnTest_Open"), path + ">Open");

            // A .bt1 opens under its bare name, with no folder or extension, and is not marked
            // saved.
            Assert.Equal("old", Panel.Filename);
            Assert.False(Panel.Saved);
            TestInfo t = Assert.Single(Panel.GetTests());
            Assert.Equal("0,12.6,1;1,12.5,1;2,12.4,1", Samples(t));
            Assert.Equal(TestType.Discharge, t.TypeData.Type);
        }

        [Fact]
        public void CellMonitorTestThenTemperatureTest_OpenInAPanel_WithTheTemperatureLineLabelled_AndItsNoteOnItsLine()
        {
            TestInfo cells = MakeTest("Test_1", 1, 10, 12.7, 10.5), temp = MakeTest("Test_2", 1, 10, 12.6, 10.5), profile = MakeTest("Test_3", 1, 10, 12.5, 10.5);
            cells.CellReaderSerial = 800001;
            cells.BatteryCells = 11;
            // One voltage per cell per sample: 10 samples times 11 cells, all 3.9 V.
            cells.CellSamples.AddRange(Enumerable.Repeat(3.9, 10 * 11));
            ((TestInfo.DischargeTestTypeData)temp.TypeData).GraphTemp = true;
            temp.Notes.Add(new NoteData(SystemFonts.DefaultFont) { PointIndex = 3, Text = "on Test_2" });
            // A power profile graphs no temperature of its own.
            profile.TypeData = new TestInfo.PowerProfileTestTypeData(0.5, 5, 0.5, 10, GraphType.Volts, true, 0);
            FrmCBAPanel p = Open(MakeFile("cells.bt2", cells, temp, profile));
            Assert.NotNull(p);
            // Test_2's line follows Test_1's and its eleven cell lines.
            Assert.Equal("Test_2: Test_2 Temperature", p.ChtData.getSeries(12).SubSeries.Label);
            // The note, created without a series, is given series 12 when the panel is built.
            Assert.Equal(12, Assert.Single(p.GetTests()[1].Notes).SeriesIndex);
            // Series 13 is Test_3's line.
            Assert.False(p.ChtData.getSeries(13).HasSubSeries, "Test_3 has a temperature line");
        }

        [Fact]
        public void Truncate_FromTheRightClickedPoint_KeepsTheSamplesBeforeIt()
        {
            TestInfo a = MakeTest("A", 1, 30, 12.7, 10.5), b = MakeTest("B", 2, 20, 12.6, 10.5);
            FrmCBAPanel p = Open(MakeFile("two.bt2", a, b));
            // Point 12 of series 0 is A at 120 s; the menu header shows the selected test's name.
            RightClick(p, 0, 12);
            Assert.Equal("A", Field<ToolStripItem>(p, "cmSeriesName").Text);

            Answer(() => Menu(p, "truncateTestToolStripMenuItem"), "Yes");

            // Samples 0 to 11 remain, the clicked point and everything after it are removed, and B
            // is unchanged.
            Assert.Equal(string.Join(";", Samples(a).Split(';').Take(12)), Samples(p.GetTests()[0]));
            Assert.Equal(Samples(b), Samples(p.GetTests()[1]));
        }

        [Fact]
        public void Extract_WritesTheSelectedTestAloneToItsOwnFile()
        {
            TestInfo a = MakeTest("A", 1, 30, 12.7, 10.5), b = MakeTest("B", 2, 20, 12.6, 10.5);
            FrmCBAPanel p = Open(MakeFile("two.bt2", a, b));
            string extracted = Path.Combine(_dir, "b-only.bt2");
            // Series 1 is B, so only B is written.
            RightClick(p, 1, 5);

            Answer(() => Ribbon("rbnbtnChart_Extract"), extracted + ">Save");

            p = Open(extracted);
            Assert.Equal(Samples(b), Samples(Assert.Single(p.GetTests())));
        }

        [Fact]
        public void Combine_AppendsTheOtherFilesTest_AfterTheSelectedTestsEnd()
        {
            TestInfo a = MakeTest("A", 1, 30, 12.7, 10.5), b = MakeTest("B", 2, 20, 12.6, 10.5), c = MakeTest("C", 0.5, 10, 12.4, 10.8);
            FrmCBAPanel p = Open(MakeFile("two.bt2", a, b));
            string other = MakeFile("c.bt2", c);
            RightClick(p, 0, 3);

            Answer(() => Ribbon("rbnbtnView_Combine"), other + ">Open");

            // C's times shift by 290 s, A's TestTime of (30-1)*10, so C runs from 290 s to 380 s
            // after A.
            var shifted = c.Samples.Select(x => new TestInfo.CBASample(x.Time + 290, x.Voltage, x.Current, x.Temperature));
            Assert.Equal(Samples(a) + ";" + string.Join(";", shifted.Select(x => $"{x.Time:0.###},{x.Voltage:0.###},{x.Current:0.###}")), Samples(p.GetTests()[0]));
            Assert.Equal(Samples(b), Samples(p.GetTests()[1]));
        }

        [Fact]
        public void Smoothen_ReplacesEachVoltageFromTheSixthOn_ByTheMeanOfTheLastFive()
        {
            TestInfo a = MakeTest("A", 1, 12, 12.7, 10.5);
            FrmCBAPanel p = Open(MakeFile("one.bt2", a));
            RightClick(p, 0, 3);

            // No dialog is expected, so the button is pressed without Answer; a stray dialog would
            // be closed by the watchdog and fail in Dispose.
            Ribbon("rbnbtnChart_SmoothenCurve");

            var v = a.Samples.Select(x => x.Voltage).ToArray();
            // Indexes 0 to 4 keep their voltage. From index 5 on, each voltage becomes the mean of
            // itself and the four original values before it, so index 5 averages v[1] to v[5]. The
            // comparison uses six decimals.
            var expected = v.Select((x, i) => i < 5 ? x : v.Skip(i - 4).Take(5).Average());
            Assert.Equal(expected.Select(x => x.ToString("0.######")), p.GetTests()[0].Samples.Select(x => x.Voltage.ToString("0.######")));
        }

        [Fact]
        public void HideHideOthersUnhideAndDelete_ActOnTheSelectedTest()
        {
            FrmCBAPanel p = Open(MakeFile("three.bt2", MakeTest("A", 1, 30, 12.7, 10.5), MakeTest("B", 2, 20, 12.6, 10.5), MakeTest("C", 0.5, 10, 12.4, 10.8)));
            // One character per test in file order: h if hidden, - if shown.
            Func<string> hidden = () => string.Concat(p.GetTests().Select(t => t.Hide ? "h" : "-"));
            RightClick(p, 1, 5);
            Ribbon("rbnbtnChart_HideTest");
            Assert.Equal("-h-", hidden());
            Ribbon("rbnbtnChart_UnhideAllTests");
            Assert.Equal("---", hidden());
            RightClick(p, 1, 5);
            Ribbon("rbnbtnChart_HideOtherTests");
            Assert.Equal("h-h", hidden());
            Ribbon("rbnbtnChart_UnhideAllTests");

            RightClick(p, 1, 5);
            Answer(() => Ribbon("rbnbtnChart_DeleteTest"), "OK");
            Assert.Equal(new[] { "A", "C" }, p.GetTests().Select(t => t.Name));
        }

        [Fact]
        public void SeriesLineColourAndStyle_AreSavedWithTheTest()
        {
            string two = MakeFile("two.bt2", MakeTest("A", 1, 30, 12.7, 10.5), MakeTest("B", 2, 20, 12.6, 10.5));
            FrmCBAPanel p = Open(two);
            RightClick(p, 1, 5);
            // Both items act on B, selected by the right click; Save then writes to the existing
            // file without a dialog.
            Menu(p, "redToolStripMenuItem");
            Menu(p, "dashToolStripMenuItem");
            Assert.Equal(Color.Red.ToArgb(), p.ChtData.getSeries(1).Color.ToArgb());
            Assert.Equal(CBALinePattern.Dash, p.ChtData.getSeries(1).Pattern);

            Ribbon("rbnbtnTest_Save");
            Ribbon("rbnbtnTest_Close");
            p = Open(two);
            Assert.Equal(Color.Red.ToArgb(), p.GetTests()[1].LineColor.ToArgb());
            Assert.Equal(CBALinePattern.Dash, p.GetTests()[1].LinePattern);
        }

        [Fact]
        public void Notes_AnnotatedEditedHiddenAndDeleted_FromThePlotMenus()
        {
            FrmCBAPanel p = Open(MakeFile("one.bt2", MakeTest("A", 1, 30, 12.7, 10.5)));
            TestInfo a = p.GetTests()[0];
            RightClick(p, 0, 8);
            Menu(p, "cmSeriesAnnotateDatapoint");
            NoteData note = Assert.Single(a.Notes);
            // The note names the point and its time: point 8 at 80 s is 1.33 minutes.
            Assert.Contains("data point 8 (1.33 minutes)", note.Text);
            Assert.True(note.ChartLabel.IsVisible);

            RightClickLabel(p);
            // The dialog's text box is found by the note's current text.
            Answer(() => Menu(p, "cmLabelProperties"), (Action<Form>)(f => { Find<TextBox>(f, note.Text).Text = "edited"; Find<Button>(f, "OK").PerformClick(); }));
            Assert.Equal("edited", note.Text);

            // The same button toggles: one press hides every label and the next shows them again.
            Ribbon("rbnbtnView_NotesVisible");
            Assert.False(p.ChtData.AllLabelsVisible);
            Ribbon("rbnbtnView_NotesVisible");
            Assert.True(p.ChtData.AllLabelsVisible);

            RightClickLabel(p);
            Answer(() => Menu(p, "cmLabelDelete"), "OK");
            // Deleting the label removes the note from the test itself.
            Assert.Empty(a.Notes);
        }

        [Fact]
        public void ChartProperties_TitleLegendGraphTypeAndRange_AreApplied()
        {
            FrmCBAPanel p = Open(MakeFile("one.bt2", MakeTest("A", 1, 30, 12.7, 10.5)));
            Answer(() => Ribbon("rbnbtnChart_ChartProperties"), (Action<Form>)(f =>
            {
                Field<TextBox>(f, "txtTitle").Text = "Bench 3";
                Field<CheckBox>(f, "chkLegend").Checked = false;
                Field<CheckBox>(f, "chkGridlines").Checked = false;
                var graph = Field<ComboBox>(f, "cboGraphType");
                // Picks the first graph type whose text contains "Minutes", together with a manual
                // X range of 1 to 3.
                graph.SelectedItem = graph.Items.Cast<object>().First(i => i.ToString().Contains("Minutes"));
                Field<CheckBox>(f, "chkManualXAxis").Checked = true;
                Field<TextBox>(f, "txtMinX").Text = "1";
                Field<TextBox>(f, "txtMaxX").Text = "3";
                Find<Button>(f, "OK").PerformClick();
            }));

            Assert.Equal("Bench 3", p.ChtData.HeaderText);
            Assert.False(p.ChtData.LegendIsVisible);
            Assert.False(p.ChtData.AxisX.MajorIsVisible);
            Assert.Equal((1.0, 3.0), (p.ChtData.AxisX.Min, p.ChtData.AxisX.Max));
            // In minutes, A's last point is at 290 s / 60 = 4.8333, whatever range is shown.
            Assert.Equal(29 * 10 / 60.0, p.ChtData.getSeries(0).MaxX, 6);

            // With no range set, a multiple-discharge test's amp-hour axis spans 3 minutes of its steps: 10 s at
            // 0.5 A, then 10 s at 1.5 A.
            TestInfo md = MakeTest("MD", 1, 2, 12.7, 12.5);
            md.TypeData = new TestInfo.MultipleDischargeTestTypeData(2, new[] { 10.0, 10.0 }, new[] { 0.5, 1.5 }, false, GraphType.AmpHrs);
            // Two 10 s steps take 20 s, or 1/3 minute, and draw 10*0.5 + 10*1.5 = 20 A·s. Three
            // minutes is 9 such cycles: 9*20/3600 = 0.05 Ah.
            Assert.Equal(3 / (20 / 60.0) * (10 * 0.5 + 10 * 1.5) / 3600, Open(MakeFile("md.bt2", md)).ChtData.AxisX.Max, 6);
        }

        [Fact]
        public void ZoomButtonsAndDrags_ChangeTheRange_AndResetRestoresIt()
        {
            FrmCBAPanel p = Open(MakeFile("one.bt2", MakeTest("A", 1, 30, 12.7, 10.5)));
            ICBAAxis x = p.ChtData.AxisX;
            var full = (x.Min, x.Max);
            Ribbon("rbnbtnView_ZoomIn");
            Assert.True(x.Max - x.Min < full.Item2 - full.Item1);
            Ribbon("rbnbtnView_ResetPanZoom");
            Assert.Equal(full, (x.Min, x.Max));

            Ribbon("rbnbtnView_toggleZoom");
            // In zoom mode, the drag sets the X range to the x values of points 5 and 20, to two
            // decimals.
            Drag(p, 5, 20);
            Assert.Equal(p.ChtData.getSeries(0).getX(5), x.Min, 2);
            Assert.Equal(p.ChtData.getSeries(0).getX(20), x.Max, 2);

            Ribbon("rbnbtnView_TogglePan");
            var zoomed = (x.Min, x.Max);
            // In pan mode, dragging left from point 15 to point 10 moves the range to higher x and
            // keeps its width.
            Drag(p, 15, 10);
            Assert.True(x.Min > zoomed.Item1);
            Assert.Equal(zoomed.Item2 - zoomed.Item1, x.Max - x.Min, 6);

            Ribbon("rbnbtnView_ResetPanZoom");
            Assert.Equal(full, (x.Min, x.Max));
        }

        [Fact]
        public void SplitHorizontal_MovesThePanelBelow_AndUnsplitBringsItBack()
        {
            FrmCBAPanel p = Open(MakeFile("one.bt2", MakeTest("A", 1, 30, 12.7, 10.5)));
            var secondary = Field<C1.Win.C1Command.C1DockingTab>(_main, "dpSecondary");
            Ribbon("rbnbtnView_NewHorizTabGrp");
            Assert.Same(secondary, p.Parent);
            Assert.True(Field<SplitContainer>(_main, "splitMain").Visible);
            Ribbon("rbnbtnUnsplitWindow");
            Assert.Same(Field<CBATabControl>(_main, "dpMain"), p.Parent);
            Assert.False(secondary.Visible);
        }

        [Fact]
        public void ExportCsvAndTab_WriteTheHeaderAndOneRowPerSample()
        {
            // After the discharge test, one of another type: the discharge's pass/fail column does not stop it.
            TestInfo a = MakeTest("A", 1, 30, 12.7, 10.5), b = MakeTest("B", 1, 10, 12.7, 12.0);
            b.TypeData = new TestInfo.PowerProfileTestTypeData(0.1, 1, 0, 1, GraphType.AmpHrs, true, 0);
            FrmCBAPanel p = Open(MakeFile("one.bt2", a, b));
            string csv = Path.Combine(_dir, "a.csv"), tab = Path.Combine(_dir, "a.txt");
            // Each export opens a dialog answered OK and then a save dialog. The second run picks
            // entry 1 of the save dialog's list, the tab-separated type.
            Answer(() => Ribbon("rbnbtnView_Export"), "OK", csv + ">Save");
            Answer(() => Ribbon("rbnbtnView_Export"), "OK", (Action<Form>)(f =>
            {
                All(f).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDownList).SelectedIndex = 1;
                All(f).OfType<ComboBox>().First(c => c.DropDownStyle != ComboBoxStyle.DropDownList).Text = tab;
                Find<Button>(f, "Save").PerformClick();
            }));

            foreach (var (file, sep, q) in new[] { (csv, ",", "\""), (tab, "\t", "") })
            {
                string[] lines = File.ReadAllLines(file);
                // Column names are quoted in both files, but numbers only in the CSV (q); A's rows
                // are the lines after the header that begin with "A".
                int header = Array.FindIndex(lines, l => l.StartsWith("\"Test\"" + sep + "\"Time (s)\"" + sep + "\"Voltage (V)\""));
                Assert.True(header >= 0, file);
                var rows = lines.Skip(header + 1).TakeWhile(l => l.StartsWith("\"A\"")).ToList();
                Assert.Equal(a.Samples.Count, rows.Count);
                // A's last row is its sample at 290 s, 10.5 V and 1 A, written with three
                // decimals.
                Assert.StartsWith($"\"A\"{sep}{q}290.000{q}{sep}{q}10.500{q}{sep}{q}1.000{q}", rows.Last());
                Assert.Equal(b.Samples.Count, lines.Count(l => l.StartsWith("\"B\"" + sep)));
            }
        }

        [Fact]
        public void ExportTestAndSummaries_WriteTheSelectedTestAndOneSummaryRowPerTest()
        {
            TestInfo a = MakeTest("A", 1, 30, 12.7, 10.5), b = MakeTest("B", 2, 20, 12.6, 10.5);
            FrmCBAPanel p = Open(MakeFile("two.bt2", a, b));
            string test = Path.Combine(_dir, "b.csv"), summary = Path.Combine(_dir, "sum.csv"), folder = Path.Combine(_dir, "folder.csv");
            RightClick(p, 1, 3);
            Answer(() => Ribbon("rbnbtnTest_ExportTest"), test + ">Save");
            Answer(() => Ribbon("rbnbtnExportSummary"), summary + ">Save");
            // Written after the two single-file exports, so only the folder export sees it.
            MakeFile("other.bt2", MakeTest("C", 0.5, 10, 12.4, 10.8));
            Answer(() => Ribbon("rbnButtonFolderExport"), (Action<Form>)(f =>
            {
                ((FolderBrowserDialog)f.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f)).SelectedPath = _dir;
                Find<Button>(f, "OK").PerformClick();
            }), folder + ">Save");

            // B's rows are counted whether or not the test name is quoted.
            Assert.Equal(b.Samples.Count, File.ReadAllLines(test).Count(l => l.StartsWith("B,") || l.StartsWith("\"B\"")));
            Assert.Equal(3, File.ReadAllLines(summary).Length);
            string[] rows = File.ReadAllLines(folder);
            Assert.StartsWith("File,Test Number", rows[0]);
            // The first two fields, file name and test number, are sorted because the file order
            // is not asserted; only the .bt2 files appear, not the .csv files beside them.
            Assert.Equal(new[] { "other.bt2,1", "two.bt2,1", "two.bt2,2" }, rows.Skip(1).Select(r => string.Join(",", r.Split(',').Take(2))).OrderBy(r => r));
        }

        [Fact]
        public void ExportImage_WritesTheDrawnChart()
        {
            FrmCBAPanel p = Open(MakeFile("one.bt2", MakeTest("A", 1, 30, 12.7, 10.5)));
            string png = Path.Combine(_dir, "chart.png");
            Answer(() => Ribbon("rbnbtnView_ExportImage"), png + ">Save");

            using (var bmp = new Bitmap(png))
            {
                // Counts pixels in exactly the first trace colour; more than 100 shows that A's
                // curve was drawn into the image.
                Color blue = Program.g_TraceColors[0];
                int blueish = 0;
                for (int y = 0; y < bmp.Height; y++)
                    for (int x = 0; x < bmp.Width; x++)
                        if (bmp.GetPixel(x, y).ToArgb() == blue.ToArgb()) blueish++;
                Assert.True(blueish > 100, "trace pixels: " + blueish);
            }
        }

        [Fact]
        public void DeleteAndRenameFile_ActOnTheOpenFile()
        {
            string one = MakeFile("one.bt2", MakeTest("A", 1, 30, 12.7, 10.5));
            FrmCBAPanel p = Open(one);
            // The rename dialog takes the bare name; the file keeps its folder and .bt2 extension,
            // and the old file is gone.
            Answer(() => Ribbon("rbnbtnFile_RenameFile"), "renamed>OK");
            string renamed = Path.Combine(_dir, "renamed.bt2");
            Assert.Equal(renamed, p.Filename);
            Assert.True(File.Exists(renamed) && !File.Exists(one));

            Answer(() => Ribbon("rbnbtnFile_DeleteFile"), "Yes");
            Assert.False(File.Exists(renamed));
            Assert.Null(Panel);
        }

        [Fact]
        public void Close_OfThePanelHoldingTheFocus_ClosesItWithNoError()
        {
            FrmCBAPanel p = Open(MakeFile("one.bt2", MakeTest("A", 1, 30, 12.7, 10.5)));
            _main.Activate();
            Assert.True(All(p).First(c => c.CanFocus).Focus());
            // The job gets an empty answer list, not null, so any dialog at all fails the test.
            Answer(() => Ribbon("rbnbtnTest_Close"));
            Assert.Null(Panel);
        }

        [Fact]
        public void Close_OfAChangedFile_CancelKeepsItOpenAndChanged_YesSavesItAndCloses()
        {
            string two = MakeFile("two.bt2", MakeTest("A", 1, 30, 12.7, 10.5), MakeTest("B", 2, 20, 12.6, 10.5));
            FrmCBAPanel p = Open(two);
            RightClick(p, 1, 5);
            // Deleting B changes the file, so closing asks whether to save.
            Answer(() => Ribbon("rbnbtnChart_DeleteTest"), "OK");
            // Cancel from the Close button, then from the tab's own close (a middle click on it).
            Answer(() => Ribbon("rbnbtnTest_Close"), "Cancel");
            var tabs = Field<CBATabControl>(_main, "dpMain");
            // A middle-button release at the centre of the panel's tab asks the same question.
            Rectangle r = tabs.GetTabRect(tabs.TabPages.IndexOf(p));
            Answer(() => typeof(Control).GetMethod("OnMouseUp", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(tabs, new object[] { new MouseEventArgs(MouseButtons.Middle, 1, r.X + r.Width / 2, r.Y + r.Height / 2, 0) }), "Cancel");
            Assert.Same(p, Panel);
            Answer(() => Ribbon("rbnbtnTest_Close"), "Yes");
            Assert.Null(Panel);
            // Yes saved the change, so the file now holds only A.
            Assert.Equal(new[] { "A" }, Open(two).GetTests().Select(t => t.Name));

            // The file's folder is gone: Save says so, a Yes on close that can't save keeps the panel open, and the
            // change still asks on close.
            string gone = Directory.CreateDirectory(Path.Combine(_dir, "gone")).FullName;
            p = Open(MakeFile(gone, "two.bt2", MakeTest("A", 1, 30, 12.7, 10.5), MakeTest("B", 2, 20, 12.6, 10.5)));
            RightClick(p, 1, 5);
            Answer(() => Ribbon("rbnbtnChart_DeleteTest"), "OK");
            Directory.Delete(gone, true);
            // With its folder gone, Save cannot write, and the message it shows is answered
            // Cancel.
            Answer(() => Ribbon("rbnbtnTest_Save"), "Cancel");
            // Yes on close meets the same failure, answered Cancel, and the panel stays open; the
            // final No closes it unsaved.
            Answer(() => Ribbon("rbnbtnTest_Close"), "Yes", "Cancel");
            Assert.Same(p, Panel);
            Answer(() => Ribbon("rbnbtnTest_Close"), "No");
        }

        [Fact]
        public void PowerProfileFile_SelectingATest_ShowsItsStatistics_AndHidesTheOtherTests()
        {
            TestInfo Pp(string name, GraphType graph)
            {
                TestInfo t = MakeTest(name, 1, 30, 12.6, 12);
                t.TypeData = new TestInfo.PowerProfileTestTypeData(0.5, 5, 0.5, 10, graph, true, 0);
                return t;
            }
            // The file opens on its last test, B, whose volts graph shows the current alone; A's watts graph shows the power.
            FrmCBAPanel p = Open(MakeFile("pp.bt2", Pp("A", GraphType.Watts), Pp("B", GraphType.Volts)));
            // The same record object is read before and after the selection, so its fields change
            // in place.
            object shown = Field<object>(p, "m_fieldsVisible");
            Assert.Equal((true, false), (Field<bool>(shown, "current2Visible"), Field<bool>(shown, "maxWattageVisible")));
            RightClick(p, 0, 5);
            Assert.Equal((false, true), (Field<bool>(shown, "current2Visible"), Field<bool>(shown, "maxWattageVisible")));
        }

        [Fact]
        public void DroppedFile_OpensInAPanel()
        {
            string one = MakeFile("one.bt2", MakeTest("A", 1, 30, 12.7, 10.5));
            var data = new DataObject(DataFormats.FileDrop, new[] { one });
            // Calls the static drop handler directly, with the main tab control as sender and the
            // file list in FileDrop format.
            FrmCBAPanel.AllowFileDrop_DragDrop(Field<CBATabControl>(_main, "dpMain"), new DragEventArgs(data, 0, 10, 10, DragDropEffects.Copy, DragDropEffects.Copy));
            Assert.Equal(one, Panel.Filename);
            Assert.Equal("A", Assert.Single(Panel.GetTests()).Name);
        }

        [Fact]
        public void FilesOpenAtTheLastClose_AreReopenedAtStart()
        {
            string one = MakeFile("one.bt2", MakeTest("A", 1, 30, 12.7, 10.5));
            // RestoreDockPanel takes the saved list as newline-terminated paths and reopens each
            // file.
            typeof(FrmMain).GetMethod("RestoreDockPanel", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(_main, new object[] { one + "\n" });
            Assert.Equal(one, Panel.Filename);
        }
    }
}

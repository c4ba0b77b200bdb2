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
        static FrmMain _main;
        readonly string _dir = Path.Combine(Path.GetTempPath(), "filejobs-" + Guid.NewGuid().ToString("N"));

        public FileJobsTests()
        {
            Directory.CreateDirectory(_dir);
            if (_main != null && !_main.IsDisposed && Program.g_frmMain == _main)
                return;
            // Started as Program.Main does, with no unit plugged in.
            Environment.SetEnvironmentVariable("CBA_SIM_DEVICES", "none");
            if (Program.g_Logger == null)
                Program.g_Logger = new ErrorLogger();
            _main = Program.g_frmMain = new FrmMain();
            _main.Startup_InitForm();
            _main.Startup_ReadOptions(null);
            _main.Startup_InitScreen(null);
            Program.g_AppSettings.WarnOnDirectoryChanged = false;
        }

        public void Dispose()
        {
            Answer(() => Click(_main, "FileCloseAll_Click"), null);
            Directory.Delete(_dir, true);
        }

        // ---- helpers ----

        static TestInfo MakeTest(string name, double amps, int n, double v0, double v1)
        {
            var t = new TestInfo(name) { Description = name, DateStarted = new DateTime(2024, 5, 1, 10, 0, 0), BatteryVoltage = 12, BatteryCapacity = 7, BatteryCells = 6, TestCutoffVolts = (float)v1 };
            t.TypeData = new TestInfo.DischargeTestTypeData(amps, GraphType.AmpHrs, false, false, 0, false, ParamType.Percentage, 80);
            for (int i = 0; i < n; i++)
                t.AddSample(new TestInfo.CBASample(i * 10, v0 - (v0 - v1) * Math.Pow((double)i / (n - 1), 2), amps, 77));
            t.TestTime = (n - 1) * 10;
            t.TestedCapacity = (float)(amps * t.TestTime / 3600.0);
            return t;
        }

        // A .bt2 file in the layout FrmCBAPanel.StoreTestsToFile writes.
        string MakeFile(string name, params TestInfo[] tests)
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
            string path = Path.Combine(_dir, name);
            doc.Save(path);
            return path;
        }

        static string Samples(TestInfo t) => string.Join(";", t.Samples.Select(s => $"{s.Time:0.###},{s.Voltage:0.###},{s.Current:0.###}"));

        static object Click(object target, string handler, EventArgs e = null)
        {
            var m = target.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return m.Invoke(target, m.GetParameters().Length == 0 ? null : new object[] { target, e ?? EventArgs.Empty });
        }

        static T Field<T>(object target, string name) =>
            (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

        FrmCBAPanel Panel => Field<CBATabControl>(_main, "dpMain").SelectedCBAPanel;
        ICBAChart Chart(FrmCBAPanel p) => p.ChtData;

        static IEnumerable<Control> All(Control c) => new[] { c }.Concat(c.Controls.Cast<Control>().SelectMany(All));

        // Runs a job; each dialog that opens meanwhile gets the next answer: "button" or "text>button". The text goes
        // into the file name box of a file dialog, or the first text box of any other dialog.
        // A null list answers "No" to whatever opens.
        static void Answer(Action job, params string[] answers)
        {
            var queue = new Queue<string>(answers ?? Enumerable.Repeat("No", 20));
            var seen = new HashSet<Form>();
            var timer = new System.Windows.Forms.Timer { Interval = 150 };
            timer.Tick += (s, e) =>
            {
                Form dlg = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.Modal && !seen.Contains(f));
                if (dlg == null || queue.Count == 0)
                    return;
                seen.Add(dlg);
                string[] a = queue.Dequeue().Split('>');
                string button = a[a.Length - 1];
                if (a.Length > 1)
                {
                    Control box = All(dlg).FirstOrDefault(c => c is ComboBox && ((ComboBox)c).DropDownStyle != ComboBoxStyle.DropDownList && c.Visible)
                                  ?? All(dlg).First(c => c is TextBox && !((TextBox)c).ReadOnly);
                    box.Text = a[0];
                }
                All(dlg).OfType<Button>().First(b => b.Visible && b.Text.Replace("&", "") == button).PerformClick();
            };
            timer.Start();
            try { job(); }
            finally { timer.Dispose(); }
            if (answers != null)
                Assert.Empty(queue);
        }

        FrmCBAPanel Open(string path)
        {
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
            chart.ChartGroups.Group0.DataCoordToCoord(cc.getSeries(s).getX(i), cc.getSeries(s).getY(i), ref x, ref y);
            var m = typeof(Control).GetMethod(what, BindingFlags.Instance | BindingFlags.NonPublic);
            m.Invoke(chart, new object[] { new MouseEventArgs(button, button == MouseButtons.None ? 0 : 1, x, y, 0) });
        }

        // Hovers over point i of series s and right-clicks it, which selects the test and opens its menu.
        static void RightClick(FrmCBAPanel p, int s, int i)
        {
            Mouse(p, "OnMouseMove", MouseButtons.None, s, i);
            Mouse(p, "OnMouseDown", MouseButtons.Right, s, i);
            Mouse(p, "OnMouseUp", MouseButtons.Right, s, i);
            Field<ContextMenuStrip>(p, "cmSeries").Close();
        }

        static void Menu(FrmCBAPanel p, string item) => Field<ToolStripMenuItem>(p, item).PerformClick();

        // ---- jobs ----

        [Fact]
        public void TwoTestFile_SavedReopenedAndOverlaid_KeepsEveryTestsSamples()
        {
            TestInfo a = MakeTest("A", 1, 30, 12.7, 10.5), b = MakeTest("B", 2, 20, 12.6, 10.5), c = MakeTest("C", 0.5, 10, 12.4, 10.8);
            string two = MakeFile("two.bt2", a, b), other = MakeFile("other.bt2", c), saved = Path.Combine(_dir, "saved.bt2");

            FrmCBAPanel p = Open(two);
            Answer(() => Click(_main, "mnuFileOverlay_Click"), other + ">Open");
            Answer(() => Click(_main, "mnuFileSaveAs_Click"), saved + ">Save");
            Assert.Equal(saved, p.Filename);
            Click(_main, "mnuFileClose_Click");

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
                w.Write(3); w.Write(0); w.Write(12.6f); w.Write(1); w.Write(12.5f); w.Write(2); w.Write(12.4f);
            }
            Answer(() => Click(_main, "mnuFileOpen_Click"), path + ">Open");

            Assert.Equal("old", Panel.Filename);
            Assert.False(Panel.Saved);
            TestInfo t = Assert.Single(Panel.GetTests());
            Assert.Equal("0,12.6,1;1,12.5,1;2,12.4,1", Samples(t));
            Assert.Equal(TestType.Discharge, t.TypeData.Type);
        }

        [Fact]
        public void Truncate_FromTheRightClickedPoint_KeepsTheSamplesBeforeIt()
        {
            TestInfo a = MakeTest("A", 1, 30, 12.7, 10.5), b = MakeTest("B", 2, 20, 12.6, 10.5);
            FrmCBAPanel p = Open(MakeFile("two.bt2", a, b));
            RightClick(p, 0, 12);
            Assert.Equal("A", Field<ToolStripItem>(p, "cmSeriesName").Text);

            Answer(() => Menu(p, "truncateTestToolStripMenuItem"), "Yes");

            Assert.Equal(string.Join(";", Samples(a).Split(';').Take(12)), Samples(p.GetTests()[0]));
            Assert.Equal(Samples(b), Samples(p.GetTests()[1]));
        }

        [Fact]
        public void Extract_WritesTheSelectedTestAloneToItsOwnFile()
        {
            TestInfo a = MakeTest("A", 1, 30, 12.7, 10.5), b = MakeTest("B", 2, 20, 12.6, 10.5);
            FrmCBAPanel p = Open(MakeFile("two.bt2", a, b));
            string extracted = Path.Combine(_dir, "b-only.bt2");
            RightClick(p, 1, 5);

            Answer(() => Click(_main, "rbnbtnChart_Extract_Click"), extracted + ">Save");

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

            Answer(() => Click(_main, "rbnbtnView_Combine_Click"), other + ">Open");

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

            Click(_main, "rbnbtnChart_SmoothenCurve_Click");

            var v = a.Samples.Select(x => x.Voltage).ToArray();
            var expected = v.Select((x, i) => i < 5 ? x : v.Skip(i - 4).Take(5).Average());
            Assert.Equal(expected.Select(x => x.ToString("0.######")), p.GetTests()[0].Samples.Select(x => x.Voltage.ToString("0.######")));
        }

        [Fact]
        public void HideHideOthersUnhideAndDelete_ActOnTheSelectedTest()
        {
            FrmCBAPanel p = Open(MakeFile("three.bt2", MakeTest("A", 1, 30, 12.7, 10.5), MakeTest("B", 2, 20, 12.6, 10.5), MakeTest("C", 0.5, 10, 12.4, 10.8)));
            Func<string> hidden = () => string.Concat(p.GetTests().Select(t => t.Hide ? "h" : "-"));
            RightClick(p, 1, 5);
            Click(_main, "rbnbtnChart_HideTest_Click");
            Assert.Equal("-h-", hidden());
            Click(_main, "rbnbtnChart_HideOtherTests_Click");
            Assert.Equal("h-h", hidden());
            Click(_main, "rbnbtnChart_UnhideAllTests_Click");
            Assert.Equal("---", hidden());

            Answer(() => Click(_main, "rbnbtnChart_DeleteTest_Click"), "OK");
            Assert.Equal(new[] { "A", "C" }, p.GetTests().Select(t => t.Name));
        }

        [Fact]
        public void SeriesLineColourAndStyle_AreSavedWithTheTest()
        {
            FrmCBAPanel p = Open(MakeFile("two.bt2", MakeTest("A", 1, 30, 12.7, 10.5), MakeTest("B", 2, 20, 12.6, 10.5)));
            RightClick(p, 1, 5);
            Menu(p, "redToolStripMenuItem");
            Menu(p, "dashToolStripMenuItem");
            Assert.Equal(Color.Red.ToArgb(), p.ChtData.getSeries(1).Color.ToArgb());
            Assert.Equal(CBALinePattern.Dash, p.ChtData.getSeries(1).Pattern);

            Click(_main, "mnuFileSave_Click");
            p = Open(p.Filename);
            Click(_main, "mnuFileClose_Click");
            p = Open(Path.Combine(_dir, "two.bt2"));
            Assert.Equal(Color.Red.ToArgb(), p.GetTests()[1].LineColor.ToArgb());
            Assert.Equal(CBALinePattern.Dash, p.GetTests()[1].LinePattern);
        }
    }
}

/*
 * Tests the core pieces with no window or device attached. It writes a .bt2 layout with
 * Tests.ToXml and reads it back with Tests.FromXml, and it reads a .bt1 binary file through V1Doc
 * into TestInfo. It also covers ThreadEngine's start/poll/shutdown cycle, a ChargerIO that stops
 * itself when it finds no unit, RollingAverage, and TestProfiles lookup after a rename. Each test
 * builds its own objects, and only the .bt1 test touches disk. The thread tests wait through
 * WaitFor, which is bounded, rather than sleeping for a fixed time.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using IXMENEX;
using Xunit;

namespace VELVATIX.Tests
{
    public class CoreTests
    {
        /// <summary>
        /// Uses default number formatting for every value, so two tests compare equal only when
        /// each value round-trips exactly; for example, 12.6543 must come back as 12.6543.
        /// </summary>
        static string Samples(TestInfo t) => string.Join(";", t.Samples.Select(s => $"{s.Time},{s.Voltage},{s.Current},{s.Temperature}"));

        /// <summary>
        /// Polls every 10 ms until cond holds or the time runs out, then checks once more so that a
        /// condition met right at the deadline still counts. On timeout it returns false instead of
        /// throwing.
        /// </summary>
        static bool WaitFor(Func<bool> cond, int ms = 3000)
        {
            var end = DateTime.Now.AddMilliseconds(ms);
            while (!cond() && DateTime.Now < end) Thread.Sleep(10);
            return cond();
        }

        [Fact]
        public void Bt2Layout_ToXmlThenFromXml_GivesSameTestsAndSamples()
        {
            var tests = new IXMENEX.Tests();
            foreach (var name in new[] { "first", "second" })
            {
                // Both tests share the same settings, but the third sample's voltage is the name's
                // length (5 for "first", 6 for "second"), so their sample lists differ.
                var t = tests.Add(new TestInfo(name) { LineColor = Color.Red, TypeData = new TestInfo.DischargeTestTypeData(2.0, GraphType.AmpHrs, false, false, 0, false, ParamType.Percentage, 80, TestType.Discharge) });
                t.AddSample(new TestInfo.CBASample(0, 12.6543, 2.001, 999));
                t.AddSample(new TestInfo.CBASample(1.5, 12.4, 1.999, 25.5));
                t.AddSample(new TestInfo.CBASample(3.25, name.Length, 2, 26));
            }
            // A charge/discharge test whose max discharge time is 4.1 minutes, in seconds as the dialog gives it (245.99999999999997).
            var cd = new TestInfo.ChargeDischargeTestTypeData(2.0, GraphType.AmpHrs, TestInfo.ChargeDischargeTestTypeData.Phase.Charge, 0, 0, 3, 14.4,
                false, false, false, false, false, 0, maxDischargeTimeEnabled: true, maxDischargeTime: (double)4.1m * 60);
            tests[1].TypeData = cd;
            // Same layout as FrmCBAPanel.StoreTestsToFile and ParseTestsAndChartPropertiesFromXml.
            var doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", "yes"));
            var root = doc.AppendChild(doc.CreateElement("CBATest"));
            root.AppendChild(doc.CreateElement("Version")).InnerText = "1.2.3";
            root.AppendChild(doc.CreateElement("Type")).InnerText = TestType.Discharge.ToString();
            tests.ToXml(root.AppendChild(doc.CreateElement("Tests")));
            var ms = new MemoryStream();
            doc.Save(ms);
            ms.Position = 0;
            var read = new XmlDocument { XmlResolver = null };
            read.Load(ms);
            var node = read.DocumentElement.SelectSingleNode("/CBATest/Tests");

            var back = new IXMENEX.Tests();
            back.FromXml(node, "1.2.3", false);
            Assert.Equal(new[] { "first", "second" }, back.Select(t => t.Name));
            for (int i = 0; i < 2; i++)
                Assert.Equal(Samples(tests[i]), Samples(back[i]));
            Assert.IsType<TestInfo.DischargeTestTypeData>(back[0].TypeData);
            var cdBack = Assert.IsType<TestInfo.ChargeDischargeTestTypeData>(back[1].TypeData);
            // The doubles are compared exactly, so the XML text must keep the value to full
            // precision rather than rounding it.
            Assert.Equal((cd.MaxDischargeTime, cd.CurrentPhase), (cdBack.MaxDischargeTime, cdBack.CurrentPhase));
            Assert.Equal(Color.Red.ToArgb(), back[0].LineColor.ToArgb());

            var overlay = new IXMENEX.Tests();
            // Passing true as the third argument leaves the stored colour unused, so LineColor
            // stays Color.Empty even though Red was written.
            overlay.FromXml(node, "1.2.3", true);
            Assert.Equal(Color.Empty, overlay[0].LineColor);
        }

        [Fact]
        public void Bt1File_ReadByV1Doc_IntoTestInfo_AndOtherStreamsRejected()
        {
            string path = Path.Combine(Path.GetTempPath(), "coretests-" + Guid.NewGuid() + ".bt1");
            var date = new DateTime(2020, 5, 6, 7, 8, 9);
            using (var w = new BinaryWriter(File.Create(path)))
            {
                w.Write(1); w.Write(1); w.Write(4);
                w.Write("old test"); w.Write("desc"); w.Write(date.Ticks);
                // The written values reappear in the assertions below: 6 as BatteryCells, 6.0 as
                // TestCutoffVolts, 1.25 as each sample's current, and (0, 7.4f) and (60, 7.1f) as
                // the two samples' time and voltage.
                w.Write((int)BatteryType.NiMh); w.Write(2.5); w.Write(7.2); w.Write(6);
                w.Write(6.0); w.Write(1.25); w.Write(2.1);
                w.Write(2); w.Write(0); w.Write(7.4f); w.Write(60); w.Write(7.1f);
            }
            var tests = new IXMENEX.Tests();
            try
            {
                using (var fs = File.OpenRead(path))
                    tests.FromV1(new V1Doc(fs));
            }
            finally { File.Delete(path); }

            var t = Assert.Single(tests);
            Assert.Equal(("old test", "desc", date, BatteryType.NiMh, 6, 6f), (t.Name, t.Description, t.DateStarted, t.BatteryType, t.BatteryCells, t.TestCutoffVolts));
            // Temperature is not in the file, yet each sample reads back 999; both samples share
            // the single current stored with the test.
            Assert.Equal("0,7.4,1.25,999;60,7.1,1.25,999", Samples(t));
            Assert.Equal(TestType.Discharge, t.TypeData.Type);

            // V1Doc throws ApplicationException for an XML stream, and also for a binary stream
            // whose leading integers differ from those of the valid file.
            Assert.Throws<ApplicationException>(() => new V1Doc(new MemoryStream(System.Text.Encoding.UTF8.GetBytes("<?xml version=\"1.0\"?><CBATest/>"))));
            var bad = new MemoryStream();
            using (var w = new BinaryWriter(bad, System.Text.Encoding.UTF8, true)) { w.Write(1); w.Write(0); w.Write(8); }
            bad.Position = 0;
            Assert.Throws<ApplicationException>(() => new V1Doc(bad));
        }

        class Probe : ThreadEngine
        {
            public int Starts, Polls, Shutdowns;
            public volatile bool Throw;
            protected override void OnStart() { Starts++; }
            protected override void OnPoll() { Polls++; if (Throw) throw new InvalidOperationException("poll"); }
            protected override void OnShutdown() { Shutdowns++; }
        }

        [Fact]
        public void ThreadEngine_PollsUntilStop_ThenShutsDown_AndAPollExceptionEndsTheLoop()
        {
            var e = new Probe { PollingInterval = 5 };
            e.Start();
            Assert.True(e.Started);
            Assert.True(WaitFor(() => e.Polls >= 3));
            // Stop returns only after the loop has ended: Started is already false, OnShutdown has
            // run once, and the poll count stays put over the next 50 ms.
            e.Stop();
            Assert.False(e.Started);
            Assert.Equal((1, 1), (e.Starts, e.Shutdowns));
            int polls = e.Polls;
            Thread.Sleep(50);
            Assert.Equal(polls, e.Polls);

            // With Throw set, the first poll throws. The loop then ends by itself, still runs
            // OnShutdown (the count reaches 2) and clears Started, and the exception never reaches
            // the test.
            e.Throw = true;
            e.Start();
            Assert.True(WaitFor(() => e.Shutdowns == 2));
            Assert.False(e.Started);
            Assert.Equal(2, e.Starts);
        }

        [Fact]
        public void ChargerIO_NotConnected_StopsItselfFromThePollThread()
        {
            // OnPoll sees no unit and calls Disconnect -> Stop on the poll thread; it must not wait for itself.
            var c = new ChargerIO(5);
            var sw = System.Diagnostics.Stopwatch.StartNew();
            c.Start();
            Assert.True(WaitFor(() => !c.Started, 4000));
            // The 2 s bound, half of the 4 s wait, tells a prompt self-stop apart from one that
            // stalls.
            Assert.True(sw.ElapsedMilliseconds < 2000, "took " + sw.ElapsedMilliseconds + " ms");
        }

        [Fact]
        public void RollingAverage_MeansLastSizeSamples_ClearKeepsLastSample_ResetForgetsIt()
        {
            // The window holds 3 samples. Mean is 0 when empty and the plain average before the
            // window fills, so 1 and 2 give 1.5 with IsReady false.
            var r = new RollingAverage(3);
            Assert.Equal(0.0, r.Mean);
            r.Add(1); r.Add(2);
            Assert.False(r.IsReady());
            Assert.Equal(1.5, r.Mean);
            // After four samples the 1 has dropped out, so the mean is (2+3+10)/3 = 5.
            r.Add(3); r.Add(10);
            Assert.True(r.IsReady());
            Assert.Equal(5.0, r.Mean);
            // Clear empties the window but keeps LastSample at 10, so the next Add starts fresh
            // and the mean is 4 alone; Reset zeroes LastSample as well.
            r.Clear();
            Assert.Equal((0.0, false, 10.0), (r.Mean, r.IsReady(), r.LastSample));
            r.Add(4);
            Assert.Equal(4.0, r.Mean);
            r.Reset();
            Assert.Equal((0.0, 0.0), (r.Mean, r.LastSample));
        }

        [Fact]
        public void TestProfiles_RenamedProfile_FoundUnderNewName_AndRemovable()
        {
            var profiles = new TestProfiles();
            var other = new TestProfile("other", false);
            var p = new TestProfile("Deep/Cycle", false);
            profiles.Add(other);
            profiles.Add(p);
            // As frmNewTest strips characters not allowed in file names from stored profiles.
            p.Name = p.Name.Replace("/", "");

            // The profile is found under its current Name even though it was added as Deep/Cycle.
            // The old name can neither be found nor removed.
            Assert.True(profiles.TryGetValue("DeepCycle", out var found));
            Assert.Same(p, found);
            Assert.False(profiles.Contains("Deep/Cycle"));
            Assert.False(profiles.TryGetValue("Deep/Cycle", out found));
            Assert.Null(found);

            Assert.False(profiles.Remove("Deep/Cycle"));
            Assert.True(profiles.Remove("DeepCycle"));
            Assert.False(profiles.Contains(p));
            Assert.Equal(new[] { other }, profiles.ToArray());
        }
    }
}

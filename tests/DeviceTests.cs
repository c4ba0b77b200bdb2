/*
 * Drives the whole device path against simulated units. Environment variables say which units are
 * plugged in and what battery they carry. ConnectEngine.CheckDevices then finds them and fills the
 * program's engine, charger and cell-reader collections. The tests read voltages, switch relays
 * and run a discharge through those objects. The constructor rebuilds the Program-wide settings
 * and collections before each test, and Dispose stops and unplugs everything. Because the units
 * report from their own threads, every check is a bounded poll.
 */
using System;
using System.Linq;
using System.Threading;
using IXMENEX;
using Xunit;

namespace VELVATIX.Tests
{
    // The simulated units of stubs/native, found and driven by the program's own ConnectEngine and engines.
    public class DeviceTests : IDisposable
    {
        /// <summary>
        /// At 2 A, a 0.003 Ah capacity lasts 0.003*3600/2 = 5.4 s, so a full discharge to 9.45 V
        /// takes seconds rather than hours.
        /// </summary>
        const double FullVolts = 12.6, CutoffVolts = 9.45, Amps = 2.0, AmpHours = 0.003;
        ConnectEngine _connect;

        public DeviceTests()
        {
            // Set up as FrmMain.Startup_ReadOptions does.
            if (Program.g_Logger == null)
                Program.g_Logger = new ErrorLogger();
            // Each test gets fresh collections, so Assert.Single sees only the units plugged in by
            // that test.
            Program.DeviceNames = new DeviceNames();
            var settings = new AppSettings();
            settings.Load();
            Program.ApplySettings(settings);
            Program.Engines = new CBAEngineCollection();
            Program.Chargers = new CBAChargerCollection();
            Program.CellReaders = new CBACellCollection();
            _connect = ConnectEngine.getInstance(Program.Engines, Program.Chargers, Program.CellReaders);
        }

        // Plugs in the units and lets the program scan for them, as at start-up.
        void Plug(string devices)
        {
            // These are set before CheckDevices(true) scans, so the units it finds carry this
            // voltage and capacity; the numbers are written with ToString in the current culture.
            Environment.SetEnvironmentVariable("CBA_SIM_DEVICES", devices);
            Environment.SetEnvironmentVariable("CBA_SIM_VOLTS", FullVolts.ToString());
            Environment.SetEnvironmentVariable("CBA_SIM_AH", AmpHours.ToString());
            _connect.CheckDevices(true);
        }

        /// <summary>
        /// Polls every 50 ms up to the given number of seconds and checks once more at the end; it
        /// returns false on timeout.
        /// </summary>
        static bool WaitFor(Func<bool> cond, double seconds)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!cond() && DateTime.Now < end) Thread.Sleep(50);
            return cond();
        }

        public void Dispose()
        {
            foreach (CBAEngine e in Program.Engines)
            {
                // Gives a running test up to 3 s to reach Stopped before its engine stops. The
                // wait's result is ignored, so teardown continues either way.
                e.TestStop();
                WaitFor(() => e.TestState == TestState.Stopped, 3);
                e.Stop();
            }
            foreach (ChargerIO c in Program.Chargers) c.Stop();
            foreach (CellReadIO c in Program.CellReaders) c.Stop();
            // Unplugging everything makes the next Plug start with fresh, full batteries.
            Environment.SetEnvironmentVariable("CBA_SIM_DEVICES", "none");
            _connect.CheckDevices(false);
            _connect.Dispose();
        }

        [Theory]
        [InlineData("cba3", typeof(Engine_USBxpress))]
        [InlineData("cygnal", typeof(Engine_Cygnal))]
        [InlineData("cba4", typeof(EngineMPUSB))]
        [InlineData("aiu", typeof(EngineAMP2PC))]
        public void CheckDevices_FindsAnalyzer_AndItsEngineReadsTheBatteryVoltage(string family, Type engineType)
        {
            Plug(family);

            var engine = Assert.Single(Program.Engines.Cast<CBAEngine>());
            Assert.IsType(engineType, engine);
            Assert.True(engine.Started && engine.Device.Connected);
            Assert.NotEqual(0u, engine.SerialNumber);
            // The averaged voltage must settle within 0.05 V of the plugged-in 12.6 V within 5 s;
            // the message shows the last reading.
            Assert.True(WaitFor(() => Math.Abs(engine.AvgVoltage - FullVolts) < 0.05, 5), $"{family} reads {engine.AvgVoltage} V");
            Assert.Empty(Program.Chargers.Cast<ChargerIO>());
            Assert.Empty(Program.CellReaders.Cast<CellReadIO>());
        }

        [Fact]
        public void CheckDevices_FindsChargerAndCellMonitor_BesideTheAnalyzer()
        {
            Plug("cba4,charger,cellreader");

            var engine = Assert.Single(Program.Engines.Cast<CBAEngine>());
            var charger = Assert.Single(Program.Chargers.Cast<ChargerIO>());
            var cells = Assert.Single(Program.CellReaders.Cast<CellReadIO>());
            Assert.True(charger.Started && charger.Connected && cells.Started && cells.Connected);
            Assert.NotEqual(0u, charger.SerialNumber);
            Assert.NotEqual(0u, cells.SerialNumber);
            // The cell monitor sits on the analyzer's battery: its cells add up to the battery voltage.
            Assert.True(WaitFor(() => cells.Cells != null && Math.Abs(cells.Cells.Sum() - FullVolts) < 0.05, 5), "cells sum to " + cells.Cells?.Sum());
            // The charger's relays follow the program's command.
            charger.SetChargerRelays(true);
            Assert.True(WaitFor(() => charger.OutA && charger.OutB, 3));
            charger.SetChargerRelays(false);
            Assert.True(WaitFor(() => !charger.OutA && !charger.OutB, 3));
            Assert.True(engine.Started);
        }

        [Theory]
        [InlineData("cba3")]
        [InlineData("cygnal")]
        [InlineData("cba4")]
        [InlineData("aiu")]
        public void Discharge_StartedThroughTheEngine_DrawsTheSetCurrent_UntilTheCutoffVoltage(string family)
        {
            Plug(family);
            var engine = Assert.Single(Program.Engines.Cast<CBAEngine>());
            // As frmNewTest.FromDialog and FrmCBAPanel's start build it.
            var ti = new TestInfo("discharge")
            {
                TypeData = new TestInfo.DischargeTestTypeData(Amps, GraphType.AmpHrs, false, false, 0, false, ParamType.Percentage, 80),
                TestCutoffVolts = (float)CutoffVolts,
                Serial = engine.SerialNumber,
                SampleRate = engine.SampleInterval / 1000.0,
            };
            // The unit has reported, as it has once the New Test dialog has read the battery.
            Assert.True(WaitFor(() => engine.AvgVoltage > 0, 5), family + " reports nothing");
            var start = DateTime.Now;
            engine.TestStart(ti);

            Assert.True(WaitFor(() => engine.TestState == TestState.Started, 5), family + " did not start");
            // The current must be within 5% of 2 A, that is 1.9 to 2.1 A.
            Assert.True(WaitFor(() => Math.Abs(engine.AvgCurrent - Amps) < 0.05 * Amps, 6), $"{family} draws {engine.AvgCurrent} A");
            Assert.True(WaitFor(() => engine.IsVoltageBelowCutoff(), 40), $"{family} at {engine.AvgVoltage} V");
            // The set current empties the battery's capacity before the cutoff comes.
            Assert.InRange((DateTime.Now - start).TotalSeconds, 0.9 * AmpHours * 3600 / Amps, 40);
            // Reaching the cutoff does not by itself leave the Started state within this check.
            Assert.Equal(TestState.Started, engine.TestState);
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using IXMENEX;
using Xunit;

namespace VELVATIX.Tests
{
    // Program.Main as the start command runs it, on a throwaway settings folder; the program's shared state is put back afterwards.
    public class StartTests : IDisposable
    {
        const BindingFlags Any = BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly FieldInfo[] Shared = typeof(Program).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !f.IsLiteral && !f.IsInitOnly).ToArray();
        static readonly FieldInfo Connect = typeof(ConnectEngine).GetField("_instance", Any);
        readonly object[] _saved = Shared.Select(f => f.GetValue(null)).ToArray();
        readonly object _savedConnect = Connect.GetValue(null);
        readonly string _savedDir = AppSettings.APPDATA_CONFIG_DIR, _savedSim = Environment.GetEnvironmentVariable("CBA_SIM_DEVICES");
        readonly string _dir = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));

        public StartTests()
        {
            AppSettings.APPDATA_CONFIG_DIR = _dir;
            Environment.SetEnvironmentVariable("CBA_SIM_DEVICES", "none");
            Connect.SetValue(null, null);
        }

        public void Dispose()
        {
            for (int i = 0; i < Shared.Length; i++) Shared[i].SetValue(null, _saved[i]);
            Connect.SetValue(null, _savedConnect);
            AppSettings.APPDATA_CONFIG_DIR = _savedDir;
            Environment.SetEnvironmentVariable("CBA_SIM_DEVICES", _savedSim);
            if (Directory.Exists(_dir)) Directory.Delete(_dir, true);
        }

        static object Get(object o, string name) => o.GetType().GetField(name, Any).GetValue(o);

        // Runs Main; once the main window is up and its update check has run, onShown looks at it and the window is closed
        // as a user would.
        static int RunMain(Action<FrmMain> onShown, params string[] args)
        {
            // As at a fresh start: the main window's one-off update check (FrmMain_Load's timer) is still to come.
            Program.g_frmMain = null;
            Program.g_onceNotifyUpdate = true;
            var start = DateTime.Now;
            Exception failed = null;
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                var f = Program.g_frmMain;
                if (DateTime.Now - start > TimeSpan.FromSeconds(60))
                    foreach (Form open in Application.OpenForms.Cast<Form>().Where(o => o.Modal || o == f).ToArray()) open.Close();
                if (f == null || Program.g_SplashUp || !f.Visible || Program.g_onceNotifyUpdate) return;
                timer.Stop();
                try { onShown(f); } catch (Exception ex) { failed = ex; } finally { if (!f.IsDisposed) f.Close(); }
            };
            timer.Start();
            try
            {
                int rc = (int)typeof(Program).GetMethod("Main", Any).Invoke(null, new object[] { args });
                if (failed != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(failed).Throw();
                return rc;
            }
            finally
            {
                timer.Dispose();
                // Main's window held the single-instance mutex on this thread; the next start must not find it taken.
                var mutex = Program.g_frmMain == null ? null : (Mutex)Get(Program.g_frmMain, "_objMutex");
                if (mutex != null) { mutex.ReleaseMutex(); mutex.Dispose(); }
            }
        }

        // Runs job and closes each dialog that opens meanwhile; returns the message boxes' texts (other dialogs by their type).
        static List<string> DialogsDuring(Action job)
        {
            var texts = new List<string>();
            var closer = new System.Windows.Forms.Timer { Interval = 100 };
            closer.Tick += (s, e) =>
            {
                foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(o => o.Modal && o.Visible).ToArray())
                {
                    texts.Add(dialog.GetType().GetField("msgbox_text", Any)?.GetValue(dialog) as string ?? dialog.GetType().Name);
                    dialog.Close();
                }
            };
            closer.Start();
            try { job(); }
            finally { closer.Dispose(); }
            return texts;
        }

        // Clicks a ribbon item with the mouse's messages, which Mono's message loop dispatches as a user's click.
        static void MouseClick(object ribbonItem)
        {
            var item = (ToolStripItem)Get(ribbonItem, "ui");
            Type msg = Type.GetType("System.Windows.Forms.Msg, System.Windows.Forms");
            MethodInfo send = Type.GetType("System.Windows.Forms.XplatUI, System.Windows.Forms").GetMethod("SendMessage", Any, null, new[] { typeof(IntPtr), msg, typeof(IntPtr), typeof(IntPtr) }, null);
            var at = (IntPtr)((item.Bounds.Y + item.Bounds.Height / 2) << 16 | (item.Bounds.X + item.Bounds.Width / 2));
            foreach (int m in new[] { 0x200, 0x201, 0x202 }) // mouse move, left button down, up
                send.Invoke(null, new object[] { item.Owner.Handle, Enum.ToObject(msg, m), (IntPtr)(m == 0x201 ? 1 : 0), at });
        }

        [Fact]
        public void Main_StartsWithRibbon_ClosesWithZero_AndSecondStartReadsBackSettings()
        {
            string file = Path.Combine(_dir, AppSettings.EXE_FILENAME + ".Settings.xml");
            string marker = "start " + Guid.NewGuid().ToString("N");
            bool shown = false;
            // A charger and a cell monitor are plugged in: their threads must be stopped before Main closes the log.
            Environment.SetEnvironmentVariable("CBA_SIM_DEVICES", "charger,cellreader");
            Assert.Equal(0, RunMain(f =>
            {
                var ribbon = (C1.Win.C1Ribbon.C1Ribbon)Get(f, "rbnmenuMain");
                Assert.True(ribbon.Visible);
                Assert.True(ribbon.Tabs.Count >= 6);
                ribbon.SelectedTab = (C1.Win.C1Ribbon.RibbonTab)Get(f, "rbntabTools");
                Assert.Same(Get(f, "rbntabTools"), ribbon.SelectedTab);
                Assert.Equal(0, Program.Engines.Count);
                Assert.Equal(new[] { 1, 1 }, new[] { Program.Chargers.ConnectedCount, Program.CellReaders.ConnectedCount });
                Assert.True(File.Exists(file));
                // As frmPrefs saves a preference.
                Program.g_AppSettings.DefaultChartTitle = marker;
                Program.g_AppSettings.Save(true);

                // An exception out of a ribbon button's Click gets the program's own error box, and the window stays.
                var prefs = Get(f, "rbnbtnTools_Preferences");
                prefs.GetType().GetEvent("Click").AddEventHandler(prefs, new EventHandler((s, e) => throw new DirectoryNotFoundException("no folder")));
                Assert.Contains(DialogsDuring(() => MouseClick(prefs)), text => text.StartsWith("Sorry! Something went wrong."));
                Assert.True(f.Visible);
                shown = true;
            }));
            Assert.True(shown);
            Assert.DoesNotContain(Program.Chargers.Cast<ThreadEngine>().Concat(Program.CellReaders.Cast<ThreadEngine>()), d => d.Started);

            shown = false;
            // A test file named on the command line opens in a panel, which takes the focus with a unit plugged in; the window then
            // closes with no error.
            Environment.SetEnvironmentVariable("CBA_SIM_DEVICES", "cba4");
            string testFile = FileJobsTests.MakeFile(_dir, "one.bt2", FileJobsTests.MakeTest("A", 1, 30, 12.7, 10.5));
            Assert.Equal(0, RunMain(f =>
            {
                Assert.Equal(file, Program.g_AppSettings.Filename);
                Assert.Equal(marker, Program.g_AppSettings.DefaultChartTitle);
                Assert.Same(Get(f, "rbntabTools"), ((C1.Win.C1Ribbon.C1Ribbon)Get(f, "rbnmenuMain")).SelectedTab);
                FrmCBAPanel panel = ((CBATabControl)Get(f, "dpMain")).SelectedCBAPanel;
                Assert.Equal(testFile, panel.Filename);
                // With the file changed, Cancel on the save question keeps the window and the change.
                panel._bModified = true;
                Assert.Contains(DialogsDuring(f.Close), text => text.StartsWith("Do you want to save changes"));
                Assert.True(f.Visible && panel._bModified);
                panel._bModified = false;
                Assert.Empty(DialogsDuring(f.Close));
                shown = true;
            }, testFile));
            Assert.True(shown);
        }

        [Fact]
        public void Main_HandsFreeWithMissingTestFile_ReturnsInvalidParameters()
        {
            int rc = (int)typeof(Program).GetMethod("Main", Any).Invoke(null, new object[] { new[] { "-handsfree", Path.Combine(_dir, "missing.bt2") } });
            Program.g_Logger.Close();
            Assert.Equal((int)ErrorCodes.InvalidParameters, rc);
            Assert.False(Program.HandsFreeMode());
        }
    }
}

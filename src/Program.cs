/*
 * Starts the program, holds the objects every form and engine shares, and supplies small helpers.
 * Main reads the command line: with -handsfree it loads a template test from a file, runs it with
 * no main window and returns its result as the exit code; otherwise it optionally opens a file and
 * runs the main form. Both paths go through the same splash-screen startup and end by stopping
 * every device engine and closing the log. Dialog helpers, temperature conversions and licence
 * checks read these globals; WarnUser is the only dialog helper that checks hands-free mode.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace IXMENEX
{
    /// <summary>
    /// Entry point and the objects shared by every form and engine.
    /// Command line: [test file to open] | -handsfree testfile [outputfile]
    /// </summary>
    internal static class Program
    {
        public static ErrorLogger g_Logger;
        public static AppSettings g_AppSettings;
        public static UserSettings g_UserSettings;
        public static FrmMain g_frmMain;
        public static CBAHelp g_CBAHelp = new CBAHelp();
        public static CBAEngineCollection Engines;
        public static CBAChargerCollection Chargers;
        public static CBACellCollection CellReaders;
        public static DeviceNames DeviceNames;
        public static RegisteredKeys RegisteredKeys = new RegisteredKeys();
        public static TestInfo g_HandsFreeTestInfo;
        public static string AppText = Branding.Instance.GetProductName;
        public static string g_OpenFilename;
        /// <summary>
        /// Empty rather than null when no file was named, unlike g_OpenFilename.
        /// </summary>
        public static string g_StrFileName = "";
        public static bool g_onceNotifyUpdate = true;
        public static bool g_SplashUp;
        public static bool g_directTEMP, g_fastADC, g_fastDAC, g_DisableCBATimeout, g_DisableInternalResistanceOffset,
            g_NoFeedback, g_NoMinCurrent, Diagnostics;
        // Mono lists the process threads as null entries, so thread priorities cannot be set there.
        public static bool g_DisablePriorityChange = Type.GetType("Mono.Runtime") != null;
        public static double g_OverrideChargerA, g_OverrideChargerV;
        public static bool g_HFIsTempProbeConnected, g_HFExtTempIsF;
        public static double g_HFExtTempCutoffC, g_HFExtTempCutoffF;

        // AD-mode pulse widths of the Cygnal unit, sorted by amps; on the line the engine extrapolates above the last entry.
        public static CurrentLookup[] g_CurrentLookup =
        {
            new CurrentLookup(94, 0.5), new CurrentLookup(128, 1.0), new CurrentLookup(161, 1.5), new CurrentLookup(194, 2.0),
            new CurrentLookup(228, 2.5), new CurrentLookup(261, 3.0), new CurrentLookup(328, 4.0), new CurrentLookup(394, 5.0),
        };

        /// <summary>
        /// Ten trace colours, in the order listed.
        /// </summary>
        public static Color[] g_TraceColors =
        {
            Color.Blue, Color.Red, Color.Green, Color.DarkOrange, Color.Purple,
            Color.Teal, Color.Brown, Color.Magenta, Color.Olive, Color.SteelBlue,
        };

        // External probe: 12-bit reading of a 10 mV/°F sensor on a 2.5 V reference; a reading at either rail is no probe.
        const double EXT_TEMP_F_PER_COUNT = 2500.0 / 4095.0 / 10.0;

        /// <summary>
        /// Windows Forms needs a single-threaded apartment on the UI thread.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            g_Logger = new ErrorLogger();
            g_Logger.WriteLine(ErrorLogger.MSG_PROGRAM_STARTED);
            // Both spellings of the switch are accepted, and only as the first argument.
            if (args.Length > 0 && (args[0] == "-handsfree" || args[0] == "/handsfree"))
            {
                // A missing test file argument, or one that cannot be read, ends the program
                // before any window is built.
                if (args.Length < 2 || !ReadHandsFreeTest(args[1]))
                {
                    return (int)ErrorCodes.InvalidParameters;
                }
                // Without an output name, the result goes beside the test file: C:\t\run.bt2
                // becomes C:\t\run-result.bt2, because ChangeExtension with null strips the
                // extension.
                g_OpenFilename = args.Length > 2 ? Path.GetFullPath(args[2])
                    : Path.ChangeExtension(args[1], null) + "-result" + Path.GetExtension(args[1]);
            }
            else if (args.Length > 0)
            {
                // A name with spaces may arrive split over several arguments.
                g_OpenFilename = Path.GetFullPath(string.Join(" ", args));
            }
            g_StrFileName = g_OpenFilename ?? "";

            Application.EnableVisualStyles();
            // An exception out of an event handler gets the program's own error box, and the program goes on.
            Application.ThreadException += (sender, e) => ErrorHandler(e.Exception);
            g_frmMain = new FrmMain();
            g_frmMain.CheckForPreviousInstance(AppText);

            frmSplash splash = new frmSplash();
            g_SplashUp = true;
            // Refresh paints the splash at once, since the startup steps that follow block the UI
            // thread.
            splash.Show();
            splash.Refresh();
            // The four startup steps run in this order on the main form, the last three reporting
            // to the splash.
            g_frmMain.Startup_InitForm();
            g_frmMain.Startup_ReadOptions(splash);
            g_frmMain.Startup_InitScreen(splash);
            g_frmMain.Startup_Finish(splash);
            splash.Close();
            g_SplashUp = false;

            int exitCode = 0;
            if (HandsFreeMode())
            {
                // Copies the temperature-limit settings into the hands-free globals once startup
                // has run, just before the test starts.
                g_HFIsTempProbeConnected = g_AppSettings.TempLimit;
                g_HFExtTempCutoffC = g_AppSettings.TempLimitC;
                g_HFExtTempCutoffF = g_AppSettings.TempLimitF;
                g_HFExtTempIsF = g_AppSettings.DisplayFahrenheit;
                exitCode = (int)g_frmMain.HandsFreeTest();
            }
            else
            {
                Application.Run(g_frmMain);
            }
            // Reached on both paths, so engine threads are stopped and the log is closed however
            // the program ran.
            StopAllEngines();
            g_Logger.WriteLine(ErrorLogger.MSG_PROGRAM_ENDED);
            g_Logger.Close();
            return exitCode;
        }

        private static bool ReadHandsFreeTest(string file)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, external entities and DTDs named in the file are not fetched.
                doc.XmlResolver = null;
                doc.Load(file);
                XmlNode node = doc.SelectSingleNode("/CBATest/Tests");
                if (node == null)
                    return false;
                Tests tests = new Tests();
                tests.FromXml(node);
                // A file with no test element fails like an unreadable one.
                if (tests.Count == 0)
                    return false;
                // The file's test is the template: its settings are run again, its results are not kept.
                g_HandsFreeTestInfo = tests[0];
                // With samples and notes cleared, the output file holds only what the new run
                // records.
                g_HandsFreeTestInfo.Samples.Clear();
                g_HandsFreeTestInfo.Notes.Clear();
                return true;
            }
            catch (Exception e)
            {
                // Any load or parse error is logged and turned into false, which Main reports as
                // invalid parameters.
                g_Logger.WriteLine(ErrorLevel.ERROR, "Hands free test file: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Until the main form exists, errors are only written to the log.
        /// </summary>
        public static void ErrorHandler(Exception ex)
        {
            if (g_frmMain != null)
                g_frmMain.ErrorHandler(ex);
            else
                g_Logger.WriteLine(ErrorLevel.ERROR, ex.ToString());
        }

        public static void WarnUser(IWin32Window owner, string msg)
        {
            // Nobody is there to answer in hands-free mode: the warning goes to the log only.
            if (HandsFreeMode())
            {
                g_Logger.WriteLine(msg);
                return;
            }
            MessageBox.Show(owner, msg, AppText, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Shows a box even in hands-free mode, unlike WarnUser.
        /// </summary>
        public static DialogResult PromptUser(IWin32Window owner, string msg, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            return MessageBox.Show(owner, msg, AppText, buttons, icon, defaultButton);
        }

        public static DialogResult NotifyUser(IWin32Window owner, string msg, MessageBoxIcon icon)
        {
            return MessageBox.Show(owner, msg, AppText, MessageBoxButtons.OK, icon);
        }

        public static DialogResult TogglePromptUser(Form owner, string msg, out bool disabled, bool yesNo = true, bool isWarning = true)
        {
            using (frmTogglePrompt prompt = new frmTogglePrompt())
            {
                DialogResult res = prompt.ShowDialog(owner, msg, yesNo, isWarning);
                disabled = prompt.Disabled;
                // OK maps to Yes and Cancel to No; any other result passes through unchanged, and
                // disabled receives the prompt's Disabled state.
                return res == DialogResult.OK ? DialogResult.Yes : res == DialogResult.Cancel ? DialogResult.No : res;
            }
        }

        /// <summary>
        /// A failure to open is logged, never thrown to the caller.
        /// </summary>
        public static void DirectToWeb(string url)
        {
            try
            {
                Process.Start(url);
            }
            catch (Exception e)
            {
                g_Logger.WriteLine(ErrorLevel.ERROR, "Could not open " + url + ": " + e.Message);
            }
        }

        /// <summary>
        /// The registered keys are rebuilt from the new settings, a null Keys counting as empty,
        /// and the engines then recompute their operating mode.
        /// </summary>
        public static void ApplySettings(AppSettings settings)
        {
            g_AppSettings = settings;
            RegisteredKeys = new RegisteredKeys(settings.Keys ?? "");
            if (Engines != null)
                Engines.CalcOperatingMode();
        }

        // Every device thread the program started: analyzers, chargers and cell monitors.
        public static void StopAllEngines()
        {
            // A collection that was never created is skipped, and each Stop is caught on its own,
            // so one failing engine does not leave the rest running.
            foreach (System.Collections.IEnumerable devices in new System.Collections.IEnumerable[] { Engines, Chargers, CellReaders })
            {
                if (devices == null)
                    continue;
                foreach (ThreadEngine engine in devices)
                {
                    try { engine.Stop(); }
                    catch (Exception e) { g_Logger.WriteLine(ErrorLevel.ERROR, e.ToString()); }
                }
            }
        }

        public static string GetDefaultTestsDirectory()
        {
            // CreateDirectory does nothing when the folder already exists, so callers always get a
            // folder that is there.
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), Branding.Instance.GetProductShort + " Tests");
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// The current culture's time separator, such as ":" under en-US.
        /// </summary>
        public static string OSColonVariant()
        {
            return CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator;
        }

        /// <summary>
        /// 212 °F gives 100 °C, and CtoF(100) gives 212 back.
        /// </summary>
        public static double FtoC(double f) { return (f - 32.0) * 5.0 / 9.0; }

        public static double CtoF(double c) { return c * 9.0 / 5.0 + 32.0; }

        /// <summary>
        /// About 0.0611 °F per count: a reading of 2048 gives roughly 125.0 °F, while 0 or 4095
        /// returns 999.0 instead.
        /// </summary>
        public static double CalculateExtTemp(double raw)
        {
            if (raw <= 0 || raw >= 4095)
                return 999.0;
            return raw * EXT_TEMP_F_PER_COUNT;
        }

        /// <summary>
        /// The inverse with no rail check: 125 °F gives about 2047.5 counts.
        /// </summary>
        public static double CalculateExtTempReverse(double degF)
        {
            return degF / EXT_TEMP_F_PER_COUNT;
        }

        /// <summary>
        /// Hands-free mode depends only on whether Main loaded a template test.
        /// </summary>
        public static bool HandsFreeMode() { return g_HandsFreeTestInfo != null; }

        // As the callers' messages put it: a Multi key, an extended licence, or a CBA IV or newer unit.
        public static bool MultiMode()
        {
            // True on a Multi key, on any started engine with an extended licence, or on a started
            // EngineMPUSB or EngineAMP2PC.
            if (RegisteredKeys.Multi || AnyExtendedConnected())
                return true;
            if (Engines != null)
                foreach (CBAEngine engine in Engines)
                    if (engine.Started && (engine is EngineMPUSB || engine is EngineAMP2PC))
                        return true;
            return false;
        }

        public static bool ExtendedAllowed(CBAEngine engine)
        {
            // A null engine never counts as extended.
            return engine != null && (RegisteredKeys.Multi || engine.KeyType != LicenseKeyType.None);
        }

        public static bool AnyExtendedConnected()
        {
            if (Engines == null)
                return false;
            foreach (CBAEngine engine in Engines)
            {
                if (engine.Started && ExtendedAllowed(engine))
                    return true;
            }
            return false;
        }
    }
}

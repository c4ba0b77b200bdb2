using System;
using IXMENEX;

namespace VELVATIX.Tests
{
    static class MainWindow
    {
        // Starts the main window as Program.Main does, with the given simulated units plugged in.
        public static FrmMain Start(string devices)
        {
            Environment.SetEnvironmentVariable("CBA_SIM_DEVICES", devices);
            if (Program.g_Logger == null)
                Program.g_Logger = new ErrorLogger();
            // Another class's main window may hold the device notifications: a fresh start takes them anew.
            ConnectEngine.getInstance(Program.Engines, Program.Chargers, Program.CellReaders).Dispose();
            FrmMain main = Program.g_frmMain = new FrmMain();
            main.Startup_InitForm();
            main.Startup_ReadOptions(null);
            main.Startup_InitScreen(null);
            return main;
        }
    }
}

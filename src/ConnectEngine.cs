/*
 * Keeps three shared collections (engines, chargers, cell readers) in step with the USB devices
 * currently attached, as a single shared instance. A window is registered through user32 for USB
 * device-interface notifications. The form then passes WM_DEVICECHANGE messages to OnDeviceChange,
 * and an arrival or a completed removal triggers CheckDevices. CheckDevices first drops and
 * disposes entries that are not Started, then probes each device family in a fixed order and
 * connects anything not already held. When the scan runs to the end, it adds device names, saves
 * settings and tells the main form the new counts. getInstance must run before CheckDevices or
 * RepopulateDeviceNames, because both read the static instance's collections.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace IXMENEX
{
    class ConnectEngine : IDisposable
    {
        /// <summary>
        /// Win32 WM_DEVICECHANGE event codes, device types and RegisterDeviceNotification flags;
        /// only arrival and remove-complete are acted on.
        /// </summary>
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        private const int DBT_DEVTYP_DEVICEINTERFACE = 5;
        private const int DBT_DEVTYP_HANDLE = 6;
        private const int DEVICE_NOTIFY_ALL_INTERFACE_CLASSES = 4;
        private const int DEVICE_NOTIFY_SERVICE_HANDLE = 1;
        private const int DEVICE_NOTIFY_WINDOW_HANDLE = 0;
        /// <summary>
        /// Public so a window procedure can recognise the message it must forward to
        /// OnDeviceChange.
        /// </summary>
        public const int WM_DEVICECHANGE = 0x219;
        /// <summary>
        /// These collections are replaced on every getInstance call, and CheckDevices locks them
        /// through SyncRoot while pruning.
        /// </summary>
        private CBAEngineCollection _engines;
        private CBAChargerCollection _chargers;
        private CBACellCollection _cellReaders;

        /// <summary>
        /// Overload that takes an already marshaled filter pointer; the other overload marshals a
        /// managed class instead.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr RegisterDeviceNotification(IntPtr hRecipient,
           IntPtr notificationFilter, int Flags);

        /// <summary>
        /// LPStruct passes the class instance as a pointer to its sequential layout, which is what
        /// the Win32 filter parameter expects.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "RegisterDeviceNotification", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr RegisterDeviceNotification_di(IntPtr hRecipient,
           [MarshalAs(UnmanagedType.LPStruct)] DEV_BROADCAST_DEVICEINTERFACE notificationFilter, int flags);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool UnregisterDeviceNotification(IntPtr handle);

        /// <summary>
        /// Managed mirror of the Win32 device-interface broadcast structure, with the name held as
        /// a fixed 255-character inline buffer whose character width follows CharSet.Auto.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        class DEV_BROADCAST_DEVICEINTERFACE
        {
            public int dbcc_size;
            public int dbcc_devicetype;
            public int dbcc_reserved;
            public Guid dbcc_classguid;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 255)]
            public string dbcc_name;
            public DEV_BROADCAST_DEVICEINTERFACE()
            {
                // Size is measured from the marshaled layout, including the inline name buffer, so
                // the header size matches what is actually passed to Win32.
                dbcc_size = Marshal.SizeOf(this);
                dbcc_devicetype = DBT_DEVTYP_DEVICEINTERFACE;
            }
        }
        /// <summary>
        /// Same layout as above, but without a constructor, so size and device type stay zero
        /// unless set.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        class DEV_BROADCAST_DEVICEINTERFACE_1
        {
            public int dbcc_size;
            public int dbcc_devicetype;
            public int dbcc_reserved;
            public Guid dbcc_classguid;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 255)]
            public string dbcc_name;
        }
        /// <summary>
        /// Common header shared by all broadcast structures; dbch_devicetype tells which full
        /// structure follows.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        class DEV_BROADCAST_HDR
        {
            internal int dbch_size;
            internal int dbch_devicetype;
            internal int dbch_reserved;
        }
        /// <summary>
        /// While true, CheckDevices returns at once and leaves every collection and the form
        /// untouched.
        /// </summary>
        private bool m_bPaused;
        /// <summary>
        /// Non-zero once RegisterForDeviceNotifications has succeeded; a second registration
        /// attempt throws while it is set.
        /// </summary>
        private IntPtr m_NotificationHandle = IntPtr.Zero;

        /// <summary>
        /// Passed by reference into the AMP2PC and MPUSB GetDevices calls, so those calls can
        /// compare against the count and list from the previous scan.
        /// </summary>
        internal int last_num_devs_cba = 0;
        internal int last_num_devs_amp = 0;

        internal List<ConnectInfo> LastListCBA = new List<ConnectInfo>();
        internal List<ConnectInfo> LastListAMP = new List<ConnectInfo>();

        private static ConnectEngine _instance;

        private ConnectEngine() { }

        /// <summary>
        /// Creates the instance once but overwrites its collections on every call, so the most
        /// recent caller's collections are the ones every later scan uses.
        /// </summary>
        public static ConnectEngine getInstance(CBAEngineCollection engines,
                                                CBAChargerCollection chargers,
                                                CBACellCollection cellReaders)
        {
            if (_instance == null)
            {
                _instance = new ConnectEngine();
            }
            _instance._engines = engines;
            _instance._cellReaders = cellReaders;
            _instance._chargers = chargers;

            return _instance;
        }

        /// <summary>
        /// The finalizer path also unregisters the notification handle, so a forgotten Dispose
        /// still releases the Win32 registration.
        /// </summary>
        ~ConnectEngine()
        {
            this.Dispose(false);
        }

        #region IDisposable Members

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// Both the Dispose and finalizer paths do the same work. Clearing the static field makes
        /// the next getInstance build a fresh object.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            StopReceivingDeviceNotifications();
            _instance = null;
        }

        public bool Paused
        {
            get { return m_bPaused; }
            set { m_bPaused = value; }
        }

        /// <summary>
        /// Only the wParam event code is inspected. Any event other than arrival or remove-complete
        /// is ignored without logging.
        /// </summary>
        public void OnDeviceChange(ref Message m)
        {
            switch (m.WParam.ToInt32())
            {
                case DBT_DEVICEARRIVAL:
                    Program.g_Logger.WriteLine(ErrorLevel.INFO, "Device inserted");
                    OnDeviceArrival(ref m);
                    return;
                case DBT_DEVICEREMOVECOMPLETE:
                    Program.g_Logger.WriteLine(ErrorLevel.INFO, "Device removed");
                    OnDeviceRemoveComplete(ref m);
                    return;
            }
        }

        /// <summary>
        /// The broadcast data is read into the structure, but the rescan below covers every device
        /// family no matter which device arrived.
        /// </summary>
        private void OnDeviceArrival(ref Message m)
        {
            DEV_BROADCAST_DEVICEINTERFACE hdr = new DEV_BROADCAST_DEVICEINTERFACE();
            Marshal.PtrToStructure(m.LParam, hdr);
            CheckDevices(false);
        }

        /// <summary>
        /// A removal also triggers a full rescan; CheckDevices prunes entries whose Started flag is
        /// false before probing for new devices.
        /// </summary>
        private void OnDeviceRemoveComplete(ref Message m)
        {
            CheckDevices(false);
        }

        /// <summary>
        /// Filters on the USB device-interface class GUID and targets a window handle, so events
        /// arrive as WM_DEVICECHANGE on that window. RegisterDeviceNotification returns zero on
        /// failure, which leaves the guard below open for another attempt.
        /// </summary>
        public void RegisterForDeviceNotifications(IntPtr formHandle)
        {
            if (m_NotificationHandle != IntPtr.Zero) 
            { throw new System.ApplicationException("Already registered for notifications."); }
            DEV_BROADCAST_DEVICEINTERFACE dbdi = new DEV_BROADCAST_DEVICEINTERFACE();
            IntPtr buffer = IntPtr.Zero;
            dbdi.dbcc_classguid = new Guid("A5DCBF10-6530-11D2-901F-00C04FB951ED" /*USB_CLASS_GUID*/);
            // Regular notification is made to the main window's handle.
            m_NotificationHandle = RegisterDeviceNotification_di(formHandle, dbdi, DEVICE_NOTIFY_WINDOW_HANDLE);
        }
        /// <summary>
        /// Does nothing if registration never succeeded.
        /// </summary>
        public void StopReceivingDeviceNotifications()
        {
            if (m_NotificationHandle != IntPtr.Zero)
            {
                UnregisterDeviceNotification(m_NotificationHandle);
            }
        }

        /// <summary>
        /// Static, but it reads _instance, so getInstance must have run first. Each engine, charger
        /// and cell reader adds one name, built from an empty first argument and its serial number.
        /// The exact-type test means only EngineAMP2PC itself gets AMP2PCName; every other engine
        /// type gets CBAName. A null collection is skipped.
        /// </summary>
        public static void RepopulateDeviceNames()
        {
            if (_instance._engines != null)
            {
                foreach (CBAEngine engine in _instance._engines)
                {
                    // Note: If these ever change, we will have to revisit DeviceName.ToString()
                    if (engine.GetType() == typeof(EngineAMP2PC))
                        Program.DeviceNames.Add(new AMP2PCName("", engine.SerialNumber));
                    else
                        Program.DeviceNames.Add(new CBAName("", engine.SerialNumber));
                }
            }
            if (_instance._chargers != null)
            {
                foreach (ChargerIO charger in _instance._chargers)
                    Program.DeviceNames.Add(new ChargerName("", charger.SerialNumber));
            }
            if (_instance._cellReaders != null)
            {
                foreach (CellReadIO cellReader in _instance._cellReaders)
                    Program.DeviceNames.Add(new CellMonitorName("", cellReader.SerialNumber));
            }
        }
        /// <summary>
        /// connectAll=true connects every newly found device and calls InitialConnect at the end.
        /// With false, outside multi-device mode, the scan stops once any engine exists. Charger,
        /// cell-reader, AMP2PC and MPUSB probing always runs before that cut-off. Most failures are
        /// caught and logged or swallowed, so a device-change message never throws out of here.
        /// </summary>
        public void CheckDevices(bool connectAll)
        {
            bool update = false;

            try
            {
                // Returning here still runs the finally block, but update is still false, so the
                // form is not refreshed.
                if (m_bPaused)
                    return;

                // Remove non-Started CBAEngines
                lock (_engines.SyncRoot)
                {
                    // Walks backwards so removing item i does not shift items not yet visited;
                    // with 3 entries, removing index 2 leaves indexes 1 and 0 valid.
                    for(int i = _engines.Count-1; i >= 0; i--)
                    {
                        CBAEngine engine = _engines[i];
                        // A null entry is left in place; only live, non-started engines are
                        // removed and then disposed.
                        if ((engine != null) && (!engine.Started))
                        {
                            _engines.Remove(engine);
                            engine.Dispose();
                            update = true;
                        }
                    }
                }

                // Remove non-Started ChargerIOs
                lock (_chargers.SyncRoot)
                {
                    for (int i = _chargers.Count - 1; i >= 0; i--)
                    {
                        ChargerIO charger = _chargers[i];
                        if ((charger != null) && (!charger.Started))
                        {
                            _chargers.Remove(charger);
                            charger.Dispose();
                            update = true;
                        }
                    }
                }

                // Remove non-Started CellReadIOs
                lock (_cellReaders.SyncRoot)
                {
                    for (int i = _cellReaders.Count - 1; i >= 0; i--)
                    {
                        CellReadIO cellReader = _cellReaders[i];
                        if ((cellReader != null) && (!cellReader.Started))
                        {
                            _cellReaders.Remove(cellReader);
                            cellReader.Dispose();
                            update = true;
                        }
                    }
                }

                // try to connect to new ChargerIOs
                try
                {
                    // Each family is probed in its own try block, so a failure in one (for example
                    // a non-numeric serial thrown from UInt32.Parse) skips only the rest of that
                    // family.
                    TryChargerConnect(ChargerIO.GetDevices(), ref update);
                }
                catch (Exception e)
                {
                    Program.g_Logger.WriteLine(ErrorLevel.WARNING, e.ToString());
                }

                // try to connect to new CellReadIOs
                try
                {
                    TryCellReaderConnect(CellReadIO.GetDevices(), ref update);
                }
                catch (Exception e)
                {
                    Program.g_Logger.WriteLine(ErrorLevel.WARNING, e.ToString());
                }

                // try to connect to new AMP2PCs
                try
                {
                    // Count and list fields are passed by reference so GetDevices can update them
                    // for the next scan. AMP2PCException is treated as a normal outcome and not
                    // logged.
                    List<ConnectInfo> devicesamp = DeviceAMP2PC.GetDevices(ref last_num_devs_amp,ref LastListAMP);
                    TryAMP2PCConnect(devicesamp, connectAll, ref update);
                }
                catch (DeviceAMP2PC.AMP2PCException)
                {
                    // ignore these because they are normal
                }
                catch (Exception e)
                {
                    Program.g_Logger.WriteLine(ErrorLevel.WARNING, e.ToString());
                }

                // try to connect to new MPUSBs
                try
                {
                    // Same pattern as AMP2PC, with its own count and list pair and its own
                    // silently ignored exception type.
                    List<ConnectInfo> devices2 = DeviceMPUSB.GetDevices(ref last_num_devs_cba,ref LastListCBA);

                    TryMPUSBConnect(devices2, connectAll, ref update);
                }
                catch (DeviceMPUSB.MPUSBException)
                {
                    // ignore these because they are normal
                }
                catch (Exception e)
                {
                    Program.g_Logger.WriteLine(ErrorLevel.WARNING, e.ToString());
                }

                // only continue to try to connect new Devices if the caller wants all or we are not
                //  running multi-device mode (both of which would be indicated by connectAll == true)
                //  or if there are no engines already connected (engines.Count == 0)
                if (!connectAll && !Program.MultiMode() && _engines.Count > 0)
                {
                    // For example, with connectAll false, multi mode off and one engine connected,
                    // this return skips the Cygnal and USBxpress probes, the name repopulation,
                    // the settings save and InitialConnect. The finally block still refreshes the
                    // form if anything changed.
                    return;
                }

                // try to connect new Cygnal Devices
                try
                {
                    // A bare catch hides any Cygnal failure entirely, without logging it.
                    TryCygnalConnect(Device_Cygnal.GetDevices(), connectAll, ref update);
                }
                catch { }

                // only continue to try to connect new Devices if the caller wants all or we are not
                //  running multi-device mode (both of which would be indicated by connectAll == true)
                //  or if there are no engines already connected (engines.Count == 0)
                if (!connectAll && !Program.MultiMode() && _engines.Count > 0)
                {
                    // Checked again because the Cygnal probe may just have added the first engine.
                    return;
                }

                // try to connect new USBxpress Devices
                try
                {
                    TryUSBxpressConnect(Device_USBxpress.GetDevices(), connectAll, ref update);
                }
                catch { }

                // Only reached when the scan was not cut short, so names and saved settings follow
                // full scans only.
                RepopulateDeviceNames();

                // Device names are stored as their ToString form and written at once.
                Program.g_AppSettings.Names = Program.DeviceNames.ToString();
                Program.g_AppSettings.Save();

                if (connectAll)
                    _engines.InitialConnect();

                return;
            }
            catch { }
            finally
            {
                // The form sees counts taken after all the additions and removals above. Any
                // failure there is only written to the debug log.
                if (update && (Program.g_frmMain != null))
                {
                    try
                    {
                        Program.g_frmMain.UpdateConnectState(_engines.Count, _chargers.Count,
                                                             _cellReaders.Count);
                    }
                    catch (Exception e) 
                    { Program.g_Logger.DebugWriteLine(ErrorLevel.ERROR, e.StackTrace); 
                    }
                }
            }
        }

        /// <summary>
        /// A Cygnal device counts as present when a Cygnal engine holds its DeviceIndex. In multi
        /// mode without connectAll, the loop stops after the first new connection, so one device is
        /// added per scan.
        /// </summary>
        private void TryCygnalConnect(List<ConnectInfo> devices, bool connectAll, ref bool update)
        {
            foreach (ConnectInfo info in devices)
            {
                bool bConnected = false;

                for (int i = 0; i < _engines.Count; i++)
                {
                    if ((_engines[i].Device is Device_Cygnal) &&
                        (_engines[i].Device.DeviceIndex == info.Index))
                    {
                        bConnected = true;
                        break;
                    }
                }

                if (!bConnected)
                {
                    ConnectTo(info);
                    update = true;
                    if (!connectAll && Program.MultiMode())
                        return;
                }
            }
        }
        /// <summary>
        /// Only entries typed as DeviceMPUSB are matched by serial, against engines of every type.
        /// An entry of another type is always connected. UInt32.Parse throws on a non-numeric
        /// serial, which ends this family's scan.
        /// </summary>
        private void TryMPUSBConnect(List<ConnectInfo> devices, bool connectAll, ref bool update)
        {
            foreach (ConnectInfo info in devices)
            {
                bool bConnected = false;

                if (info.DeviceType == typeof(DeviceMPUSB))
                {
                    for (int i = 0; i < _engines.Count; i++)
                    {
                        if (_engines[i].SerialNumber == UInt32.Parse(info.Serial))
                        {
                            bConnected = true;
                            break;
                        }
                    }
                }

                if (!bConnected)
                {
                    ConnectTo(info);
                    update = true;
                }

            }
            return;
        }
        /// <summary>
        /// Same matching as the MPUSB probe but for entries typed as DeviceAMP2PC; there is no
        /// early stop, so every unmatched device is connected.
        /// </summary>
        private void TryAMP2PCConnect(List<ConnectInfo> devices, bool connectAll, ref bool update)
        {
            foreach (ConnectInfo info in devices)
            {
                bool bConnected = false;

                if (info.DeviceType == typeof(DeviceAMP2PC))
                {
                    for (int i = 0; i < _engines.Count; i++)
                    {
                        if (_engines[i].SerialNumber == UInt32.Parse(info.Serial))
                        {
                            bConnected = true;
                            break;
                        }
                    }
                }

                if (!bConnected)
                {
                    ConnectTo(info);
                    update = true;
                }

            }
            return;
        }
        /// <summary>
        /// A charger is present when one with the same parsed serial is already in the list. In
        /// hands-free mode, a ChargerSerial of 0 lets the first suitable charger claim the slot.
        /// For example, if charger 1234 arrives during a charge/discharge test, ChargerSerial
        /// becomes 1234 and chargers with other serials are skipped afterwards.
        /// </summary>
        private void TryChargerConnect(List<ConnectInfo> devices, ref bool update)
        {
            foreach (ConnectInfo info in devices)
            {
                bool bConnected = false;

                if (info.DeviceType == typeof(ChargerIO))
                {
                    for (int i = 0; i < _chargers.Count; i++)
                    {
                        if (_chargers[i].SerialNumber == UInt32.Parse(info.Serial))
                        {
                            bConnected = true;
                            break;
                        }
                    }
                }

                if (!bConnected)
                {
                    ChargerIO designedConnectChargerIO = new ChargerIO();

                    uint chargerserial;
                    // TryParse leaves 0 when parsing fails, which in hands-free mode matches an
                    // unset ChargerSerial of 0.
                    UInt32.TryParse(info.Serial, out  chargerserial);
                    
                    // hands free mode here
                    // Connect if hands free mode not designated
                    // or if hands free and no serial number defined to start with
                    //      or if the defined serial number is the same as the one we're on
                    if (!(Program.HandsFreeMode()) ||  // No hands Free
                        (Program.HandsFreeMode()) && // Hands free with either a null serial designation
                        (Program.g_HandsFreeTestInfo.ChargerSerial == 0 || 
                        (Program.g_HandsFreeTestInfo.ChargerSerial == chargerserial))) // or with serial match
                     {
                        // For any other test type, returning here abandons the remaining devices
                        // in the list and leaves update unchanged for this charger.
                        if (Program.HandsFreeMode())
                        {
                            // in hands free mode a charger is only connected for a charge/discharge test
                            if (!(Program.g_HandsFreeTestInfo.TypeData is TestInfo.ChargeDischargeTestTypeData))
                                return;

                            Program.g_HandsFreeTestInfo.ChargerSerial = chargerserial;
                        }

                        // Connect and Start must both return before the charger is added; if
                        // either throws, it is not added and the exception reaches CheckDevices'
                        // handler.
                        designedConnectChargerIO.Connect(info.Index, info.Serial);
                        designedConnectChargerIO.Start();

                        // Add it to the list
                        _chargers.Add(designedConnectChargerIO);
                    }
                    // Set even when hands-free rules blocked the connection, so the form is
                    // refreshed for any charger not already listed.
                    update = true;
                }
            }
        }
        /// <summary>
        /// Unlike chargers, hands-free mode here has no wildcard: the designated CellReaderSerial
        /// must equal the parsed serial, and it is never assigned by this method.
        /// </summary>
        private void TryCellReaderConnect(List<ConnectInfo> devices, ref bool update)
        {
            foreach (ConnectInfo info in devices)
            {
                bool bConnected = false;

                if (info.DeviceType == typeof(CellReadIO))
                {
                    for (int i = 0; i < _cellReaders.Count; i++)
                    {
                        if (_cellReaders[i].SerialNumber == UInt32.Parse(info.Serial))
                        {
                            bConnected = true;
                            break;
                        }
                    }
                }

                if (!bConnected)
                {
                    CellReadIO designedConnectCellReadIO = new CellReadIO();

                    uint cellreaderserial;
                    UInt32.TryParse(info.Serial, out cellreaderserial);

                    // Connect if hands free mode not designated
                    //      or if the designated serial number is the same as the one we're on
                    if (!Program.HandsFreeMode() ||
                        (Program.HandsFreeMode() &&
                        (Program.g_HandsFreeTestInfo.CellReaderSerial == cellreaderserial)))
                    {
                        designedConnectCellReadIO.Connect(info.Index, info.Serial);

                        // Start the new CellReadIO
                        designedConnectCellReadIO.Start();

                        // Add it to the list
                        _cellReaders.Add(designedConnectCellReadIO);
                    }
                    // As with chargers, this is set even when the reader was skipped.
                    update = true;
                }

            }
        }
        /// <summary>
        /// A USBxpress device counts as present when a USBxpress engine holds the same serial
        /// string, compared by exact string equality rather than as a number. Stopping rules match
        /// the Cygnal probe.
        /// </summary>
        private void TryUSBxpressConnect(List<ConnectInfo> devices, bool connectAll, ref bool update)
        {
            foreach (ConnectInfo info in devices)
            {
                bool bConnected = false;

                for (int i = 0; i < _engines.Count; i++)
                {
                    if ((_engines[i].Device is Device_USBxpress) &&
                        (_engines[i].Device.DeviceSerial == info.Serial))
                    {
                        bConnected = true;
                        break;
                    }
                }

                if (!bConnected)
                {
                    ConnectTo(info);
                    update = true;
                    if (!connectAll && Program.MultiMode())
                        return;
                }
            }
        }
        /// <summary>
        /// Picks the engine class from the device type, and any unrecognised type falls through to
        /// EngineAMP2PC. The engine is built before the hands-free check, so a rejected device
        /// still causes an engine to be created, but it is never connected or added.
        /// </summary>
        private void ConnectTo(ConnectInfo info)
        {
            CBAEngine engine;
            if (info.DeviceType == typeof(Device_Cygnal))
            {
                engine = new Engine_Cygnal(null, 10, 10, 20, 1000);
            }
            else if (info.DeviceType == typeof(Device_USBxpress))
            {
                engine = new Engine_USBxpress(null, 15, 10, 20, 1000);
            }
            else if (info.DeviceType == typeof(DeviceMPUSB))
            {
                engine = new EngineMPUSB(null, 1, 1, 0, 1000);
            }
            else
            {
                engine = new EngineAMP2PC(null, 1, 1, 0, 500);
            }

            uint enginesn;
            UInt32.TryParse(info.Serial, out enginesn);
            
            // A hands-free Serial of 0 means no engine has been designated yet, so the first
            // engine to reach this point claims it; after that, only an engine with the same
            // serial connects.
            if (Program.HandsFreeMode())
            {
                // Hands free mode
                if (Program.HandsFreeMode() && 
                    Program.g_HandsFreeTestInfo.Serial != 0 &&
                    Program.g_HandsFreeTestInfo.Serial != enginesn)
                {
                    // do not connect if hands free mode and incorrect serial designation
                    return;
                }
                Program.g_HandsFreeTestInfo.Serial = enginesn;
            }

            // The engine joins the collection only after Connect and Start both return; an
            // exception from either propagates to the calling probe's handler.
            engine.Connect(info);
            engine.Start();
            _engines.Add(engine);
        }
    }
}

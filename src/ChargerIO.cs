using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace IXMENEX {
    /// <summary>
    /// Hardware driver and engine for the CBA charger.
    /// </summary>
    class ChargerIO : ThreadEngine {
        #region Constants
        // vid number PID number.
        private const string ChargerVidPID = "vid_2405&pid_0004";

        // Endpoint value.
        private const string pEP = "\\MCHP_EP1";

        // States for Fan
        public const byte Val_Fan_LED_No_Change = 0;
        public const byte Val_Fan_LED_FWCONTROL = 1;
        public const byte Val_Fan_LED_Off = 2;
        public const byte Val_Fan_LED_On = 3;

        #endregion Constants

        #region Variables
        /// <summary>
        /// The Output Status LED, green.
        /// </summary>
        public bool LEDGreen { get; private set; }
        /// <summary>
        /// The Output Status LED, yellow.
        /// </summary>
        public bool LEDYellow { get; private set; }
        /// <summary>
        /// The Output Status LED, red.
        /// </summary>
        public bool LEDRed { get; private set; }

        // Status Sent
        const byte BPosSendStatusLED1 = 3;
        const byte BPosSendStatusLED2 = 4;
        const byte BPosSendStatusLED3 = 5;
        const byte BPosSendStatusOuta = 6;
        const byte BPosSendStatusOutb = 7;
        const byte BPosSendStatusOutc = 8;
        const byte BPosSendStatusIn = 9;
        const byte BPosSendStatusLoad = 10;

        // Status Set
        const byte bPos_Set_Status_LED1 = 1;
        const byte bPos_Set_Status_LED2 = 2;
        const byte bPos_Set_Status_LED3 = 3;
        const byte bPos_Set_Status_OUTA = 4;
        const byte bPos_Set_Status_OUTB = 5;
        const byte bPos_Set_Status_OUTC = 6;
        const byte bPos_Set_Status_XOR = 7;
        const byte bPos_Set_Status_NXOR = 8;

        const byte bPos_Send_Config_HW_Ver		= 1;
        const byte bPos_Send_Config_FW_Ver_MAJ	= 2;
        const byte bPos_Send_Config_FW_Ver_MIN	= 3;
        const byte bPos_Send_Config_SERIAL		= 4;
        const byte bPos_Send_Config_MAX_LOAD	= 8;
        const byte bPos_Send_Config_MIN_LOAD	= 12;
        const byte bPos_Send_Config_MAX_VOLT	= 16;
        const byte bPos_Send_Config_MAX_POWER	= 18;
        const byte bPos_Send_Config_DATE		= 20;
        const byte bPos_Send_Config_Flags		= 25;
        /// <summary>
        /// Internal flag in Bootloader's bPos_Send_Config_Flags.
        /// </summary>
        /// <remarks>
        /// If true, the charger's configured max power should be treated as unrelated to max current * max
        /// voltage but rather treat them as indepdendent values. Refer to MaxWattageIsLinear below.
        /// </remarks>
        const byte CHARGER_STATUS_CONFIG_FLAGS_ISNTLINEAR = 1;
        const byte bPos_Send_Config_MAX_LOAD2	= 26;
        const byte bPos_Send_Config_MAX_VOLT2   = 30;

        const byte Start_Get_Config				= 67;
    	const byte Start_Set_Status				= 83;
    	const byte Start_Cal_Load_Pos			= 76;
    	const byte Start_Cal_Voltage_Pos		= 86;
    	const byte Start_Reset_Pic				= 82;
    	const byte Start_Restart_Bootloader		= 65;
    	const byte Start_Send_Bootloader_Fragment= 66;
    	const byte Start_Get_Raw_Sensor_Data    = 90;
    	const byte Start_Send_Config			= 99;
    	const byte Start_Ack					= 97;
    	const byte Start_Send_Status			= 115;
        const byte bCount_Set_Status			= 9;
    	const byte bCount_Send_Status			= 14;

        private readonly MPFunctions _mpFunctions = new MPFunctions();

        /// <summary>
        /// The control byte for the green LED.
        /// </summary>
        public byte ControlGreen { get; set; }
        /// <summary>
        /// The control byte for the yellow LED.
        /// </summary>
        public byte ControlYellow { get; set; }
        /// <summary>
        /// The control byte for the red LED.
        /// </summary>
        public byte ControlRed { get; set; }

        /// <summary>
        /// The port A relay as actually reported by the CBA.
        /// </summary>
        public bool OutA {get; private set; }
        /// <summary>
        /// The port B relay as actually reported by the CBA.
        /// </summary>
        public bool OutB { get; private set; }
        /// <summary>
        /// The charging light as actually reported by the CBA.
        /// </summary>
        public bool OutC { get; private set; }
        /// <summary>
        /// The port A relay as last reported to the CBA by our software.
        /// </summary>
        public bool ApplyOutA { get; set; }
        /// <summary>
        /// The port B relay as last reported to the CBA by our software.
        /// </summary>
        public bool ApplyOutB { get; set; }
        /// <summary>
        /// The charge light as last reported to the CBA by our software.
        /// </summary>
        public bool ApplyOutC { get; set; }
        /// <summary>
        /// Input status 1 as reported by the CBA.
        /// </summary>
        public bool InA { get; private set; }
        /// <summary>
        /// Input status 2 as reported by the CBA.
        /// </summary>
        public bool InB { get; private set; }

        public virtual uint SerialNumber {
            get { return _serialNumber; }
        }

        uint _serialNumber;
        uint _load = 0;

        /// <summary>
        /// The panel this charger is being used in; can be null.
        /// </summary>
        public FrmCBAPanel ParentPanel { get; set; }

        public double Load {
            // The division is done in float, so only about 7 significant digits survive before
            // widening to double.
            get { return (_load / 1000000f); }
        }

        #region Firmware version

        public byte[] FWVer = new byte[3];

        ulong _date;

        /// <summary>
        /// Determines sorting of the firmware revision bytes.
        /// </summary>
        const int FWVerHWVer = 0;
        const int FWVerMaj = 1;
        const int FWVerMin = 2;

        double _maxLoad;
        bool   _maxPowerIsntLinear;
        double _maxLoad2;
        double _maxVolt2;
        double _maxVolt;
        double _maxPower;

        #endregion Firmware version

        /// <summary>
        /// For identify function
        /// </summary>
        protected System.Threading.Timer IdentifyTimer;
        /// <summary>
        /// For identify function
        /// </summary>
        protected int IdentifyCount;
        #endregion Variables

        public ChargerIO(int pollingInterval)
        {
            // Red and green start under firmware control and yellow starts off.
            ControlRed = Val_Fan_LED_FWCONTROL;
            ControlYellow = Val_Fan_LED_Off;
            ControlGreen = Val_Fan_LED_FWCONTROL;
            MinCurrent = 0;
    		base.PollingInterval = pollingInterval;
        }

        public ChargerIO()
        {
            ControlRed = Val_Fan_LED_FWCONTROL;
            ControlYellow = Val_Fan_LED_Off;
            ControlGreen = Val_Fan_LED_FWCONTROL;
            MinCurrent = 0;
    		base.PollingInterval = 20;
        }

        private readonly Stopwatch _updateIntervalSw = new Stopwatch();

        protected override void OnPoll()
        {
            if ( !Connected )
            {
                Disconnect();
                return;
            }

            // send/recv status
            byte[] pData;
            pData = ReadBulkData(Start_Send_Status);
            if (pData != null)
            {
                // Bit 7 of each LED and output byte carries its state. The two inputs share byte 9
                // as bits 0 and 1.
                LEDGreen = (pData[BPosSendStatusLED1] & 0x80) != 0;
                LEDYellow = (pData[BPosSendStatusLED2] & 0x80) != 0;
                LEDRed = (pData[BPosSendStatusLED3] & 0x80) != 0;
                OutA = (pData[BPosSendStatusOuta] & 0x80) != 0;
                OutB = (pData[BPosSendStatusOutb] & 0x80) != 0;
                OutC = (pData[BPosSendStatusOutc] & 0x80) != 0;
                InA = (pData[BPosSendStatusIn] & 0x01) != 0;
                InB = (pData[BPosSendStatusIn] & 0x02) != 0;
                // Load is four bytes, least significant first, at bytes 10 to 13, in millionths;
                // the Load property divides by 1000000.
                _load = BitConverter.ToUInt32(pData, BPosSendStatusLoad);

                // Each good status reply is answered with the current control and relay bytes, so
                // changes to Control* and ApplyOut* reach the unit on the next poll.
                SendSetStatus();
                _updateIntervalSw.Reset();
                _updateIntervalSw.Start();
            }
            else
            {
                // A unit is dropped after 3000 ms without a valid status reply, unless the global
                // switch disables this. The stopwatch only starts on the first good reply, so
                // until then the elapsed time reads 0.
                if (!Program.g_DisableCBATimeout && (_updateIntervalSw.ElapsedMilliseconds >= 3000))
                {
                    Disconnect();
                }
            }
        }

        protected override void OnShutdown()
        {
            try
            {
                Disconnect();
                if (ParentPanel != null && ParentPanel.TestRunning())
                {
                    Program.g_Logger.WriteLine("OnShutdown Disconnected");
                    ParentPanel._StopTest(StopReasons.Disconnected);
                }
                else
                {
                    if (Program.g_frmMain != null)
                        Program.g_frmMain.EngineDisconnected();
                }

            }
            catch (Exception e)
            {
                Program.g_Logger.WriteLine(ErrorLevel.ERROR, e.ToString());
            }
            base.OnShutdown();
        }

        // Reads 64-byte bulk data from charger box.
        private byte[] ReadBulkData(byte type)
        {
            // Fetch current status information and update values.
            byte[] pData = ReadBulkData();

            // A reply whose first byte is not the expected type code is discarded, not queued.
            if ((pData == null) || (pData[0] != type))
            {
                return null;
            }

            return pData;
        }

        // Reads 64-byte bulk data from charger box.
        private byte[] ReadBulkData()
        {
            // Fetch current status information and update values.
            var read = new byte[60];
            var readSize = read.Length;
            var readCount = new uint[1];

            try
            {
                // 50 ms timeout. A native failure is reported as null, the same as an empty read.
                MPFunctions._MPUSBRead(_mpFunctions.EP1INHandle, read, readSize, readCount, 50);
            }
            catch (Exception)
            {
                return null;
            }

            // if nothing was read, then return null.
            if (readCount[0] == 0)
                return null;

            // The returned array holds only the bytes actually received, so its length can be
            // shorter than the buffer.
            var data = new byte[(int)readCount[0]];

            for (int i = 0; i < (long)(ulong)readCount[0]; i++)
            {
                data[i] = read[i];
            }

            return data;
        }

        // Writes 64-byte bulk data to charger box.
        private bool WriteBulkData(byte[] bulkData)
        {
            var write = bulkData;
            int writeSize = bulkData.Length;
            var writeCount = new uint[2];

            try
            {
                // Returns true whenever the native call does not throw; the written count is not
                // examined.
                MPFunctions._MPUSBWrite( _mpFunctions.EP1OUTHandle, write, writeSize, writeCount, 50);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Identify what charger we are talking to.
        /// </summary>
        /// <remarks>
        /// Just toggles the status light a couple times.
        /// </remarks>
        public virtual void Identify()
        {
            if (IdentifyTimer == null)
            {
                IdentifyTimer = new System.Threading.Timer(IdentifyTimer_Tick);
            }
            IdentifyCount = 0;
            // Reusing the timer and resetting the count restarts a blink sequence already in
            // progress.
            IdentifyTimer.Change(250, 250);
        }

        private void IdentifyTimer_Tick(object state)
        {
            OnIdentifyTimerTick();
        }

        protected virtual void OnIdentifyTimerTick()
        {
            try
            {
                // Post-increment: ticks 0 to 9 toggle green, and tick 10 stops the timer, about
                // 2.75 s after Identify. The next state comes from LEDGreen as last polled, not
                // from ControlGreen.
                if (IdentifyCount++ >= 10)
                {
                    IdentifyCount = 0;
                    IdentifyTimer.Change(-1, -1); // disable timer.
                    // Hands green back to firmware control, the constructor default.
                    ControlGreen = ChargerIO.Val_Fan_LED_FWCONTROL;
                    SendSetStatus();
                }
                else if (LEDGreen == true)
                {
                    ControlGreen = ChargerIO.Val_Fan_LED_Off;
                    SendSetStatus();
                }
                else
                {
                    ControlGreen = ChargerIO.Val_Fan_LED_On;
                    SendSetStatus();
                }
            }
            catch (Exception e)
            {
                Program.g_Logger.DebugWriteLine(ErrorLevel.ERROR, e.StackTrace);
            }
        }

        /// <summary>
        /// Get count of all connected chargers.
        /// </summary>
        /// <returns></returns>
        public static int GetDeviceCount()
        {
            int count = MPFunctions._MPUSBGetDeviceCount(ChargerVidPID);

            return count;
        }

        public static int GetFreeCount()
        {
            int free = Program.Chargers.FreeCount;
            return free;
        }

        /// <summary>
        /// Discover the charging stations connected.
        /// </summary>
        public static List<IXMENEX.ConnectInfo> GetDevices()
        {
            var ret = new List<IXMENEX.ConnectInfo>();

            int deviceCount = GetDeviceCount();

            for (int i = 0; i < deviceCount; i++)
            {
                // grab serial number as an identifier.
                var tmpEngine = new ChargerIO();
                tmpEngine.Connect(i);
                // Serial 0 means no config reply was received, so that device is left out of the
                // list.
                if (tmpEngine._serialNumber != 0)
                {
                    ret.Add(new ConnectInfo(i, tmpEngine._serialNumber.ToString(), typeof(ChargerIO)));
                }
                // Closing always goes through SafeMode, so each probed unit is sent relays-off.
                tmpEngine.Disconnect_Device();
            }
            return ret;
        }

        public bool Connected
        {
            get { return _mpFunctions.Attached; }
        }

        public void Connect(int deviceInstance)
        {
            int visibleCount = 0;

            if ((_mpFunctions.Attached == false) && (GetDeviceCount() != 0))
            {
                // Instance indices 0 to 126 are tried; a valid handle pair is counted as the next
                // visible unit.
                for (int i = 0; i < 127; i++)
                {
                    _mpFunctions.EP1OUTHandle = MPFunctions._MPUSBOpen(i, ChargerVidPID, pEP, 0, 0);
                    _mpFunctions.EP1INHandle = MPFunctions._MPUSBOpen(i, ChargerVidPID, pEP, 1, 0);

                    if (_mpFunctions.ValidHandles)
                    {
                        _mpFunctions.Attached = true;

                        if (visibleCount == deviceInstance)
                        {
                            // Config is read before the first status write so the serial and
                            // limits are known once Connect returns. If no instance matches, the
                            // object ends detached.
                            SendGetConfig();
                            SendSetStatus();
                            break;
                        }
                        visibleCount++;

                        // A non-matching unit is closed, which sends it relays-off through
                        // SafeMode.
                        Disconnect_Device();
                    }
                }
            }
        }
        public void Connect(int deviceId, string deviceSerial)
        {
            if ((_mpFunctions.Attached == false) && (GetDeviceCount() != 0))
            {
                for (int i = 0; i < 127; i++)
                {
                    _mpFunctions.EP1OUTHandle = MPFunctions._MPUSBOpen(i, ChargerVidPID, pEP, 0, 0);
                    _mpFunctions.EP1INHandle = MPFunctions._MPUSBOpen(i, ChargerVidPID, pEP, 1, 0);

                    if (_mpFunctions.ValidHandles)
                    {
                        _mpFunctions.Attached = true;
                        SendGetConfig();

                        // uint.Parse throws on a non-numeric or out-of-range serial. Unlike
                        // Connect(int), no status is sent on a match.
                        if (_serialNumber == uint.Parse(deviceSerial))
                        {
                            break;
                        }

                        Disconnect_Device();
                    }
                }
            }
        }

        public void Disconnect()
        {
            // Polling is stopped before the handles are closed.
            Stop();
            Disconnect_Device();
        }

        public void Disconnect_Device()
        {
            // SafeMode runs before the attached check, so a relays-off write is attempted even
            // when detached, and WriteBulkData swallows any failure.
            SafeMode();
            if (!_mpFunctions.Attached) return;
            MPFunctions._MPUSBClose(_mpFunctions.EP1OUTHandle);
            MPFunctions._MPUSBClose(_mpFunctions.EP1INHandle);
            _mpFunctions.Attached = false;
        }

        #region Max Power integration

        /// <summary>
        /// MaxWattageIsLinear indicates if wattage calculations can be done by current * voltage (= true) or if
        /// MaxWattage is a separate value that alters the capability (= false).
        /// </summary>
        public bool MaxWattageIsLinear { get { return (!_maxPowerIsntLinear); } }

        /// <summary>
        /// Max Wattage depends on the charger's config flags to overwrite max power value.
        /// </summary>
        /// <param name="currentVoltage">Current voltage that the AMP is requesting.</param>
        /// <returns></returns>
        public double MaxWattage(double currentVoltage)
        {
            double current;
            if (_maxPowerIsntLinear)
            {
                // wattage = volts * current.  We have two operating spaces: 
                // going in this order,     maxVoltage1,CurrentForVoltage1 ,Voltage2,CurrentForVoltage2
                double vm1_ccurrent = _maxVolt * _maxLoad;
                double vm2_ccurrent = (MaxVoltage2() * _maxLoad2);
                // A positive current override replaces _maxLoad in the first product only; the
                // second product keeps _maxLoad2.
                if (Program.g_OverrideChargerA > 0)
                { // this can only be used to lower max charging capability.
                    vm1_ccurrent = _maxVolt * Program.g_OverrideChargerA;
                }
                // There are three regimes for the power limit. Below both voltages the larger
                // product applies, and above both the smaller one applies. Between them the limit
                // is interpolated on the line through (_maxVolt, vm1) and (MaxVoltage2, vm2).
                // Example: 12×10 = 120 and 24×4 = 96 give m = −2 and b = 144, so the limit at 18
                // is 108. When the two voltages are equal, the first two branches cover every
                // input, so the division is never reached.
                if ((currentVoltage <= _maxVolt) && (currentVoltage <= MaxVoltage2()))
                {
                    current = vm1_ccurrent;
                    if (vm2_ccurrent > current)
                        current = vm2_ccurrent;
                }
                else if ((currentVoltage >= _maxVolt) && (currentVoltage >= MaxVoltage2()))
                {
                    current = vm1_ccurrent;
                    if (vm2_ccurrent < current)
                        current = vm2_ccurrent;
                }
                else
                {
                    // y=mx+b algorithm.
                    var m = (vm1_ccurrent - vm2_ccurrent) / (_maxVolt - MaxVoltage2());
                    var b = vm1_ccurrent - (m * _maxVolt);

                    current = (currentVoltage * m) + b;
                }
            }
            else
            {
                // old model
                current = _maxPower;
            }
            return current;
        }

        /// <summary>
        /// Max I is updated based on if we need to do MaxPower algorithm
        /// </summary>
        /// <param name="currentVoltage">Current voltage that the AMP is requesting.</param>
        /// <returns></returns>
        public double MaxCurrent(double currentVoltage)
        {
            // the current override can be used to lower max charging capability.
            double current = _maxLoad;
            // A positive override is returned as-is in both modes, and voltage is not considered.
            if (Program.g_OverrideChargerA > 0)
            {
                return (Program.g_OverrideChargerA);
            }
            if (_maxPowerIsntLinear)
            {
                // have to consider whether max voltage or max load2 given highest current
                double maxCurrent = _maxLoad;
                if (_maxLoad2 > maxCurrent)
                    maxCurrent = _maxLoad2;
                // max Current is min(maxCalculated, maxCurrent)
                if (currentVoltage == 0)
                {
                    // A zero voltage skips the division and returns the larger of the two rated
                    // loads.
                    current = maxCurrent;
                }
                else
                {
                    // The limit is the smaller of power ÷ voltage and the larger rated load. With
                    // the example above, 108 ÷ 18 = 6 at 18, while 120 ÷ 6 = 20 at 6 is capped to
                    // max(10, 4) = 10.
                    var vm = (MaxWattage(currentVoltage) / currentVoltage); // amp
                    current = vm;
                    if (vm > maxCurrent)
                        current = maxCurrent;
                }
            }
            return current;
        }

        public double MinCurrent { get; private set; }

        /// <summary>
        /// Get the first charging voltage, which is the typical voltage.
        /// </summary>
        /// <returns></returns>
        public double MaxVoltage1()
        {
            return _maxVolt;
        }

        /// <summary>
        /// The second charging voltage is only used when operating in the "special" charging mode where we have a max power spec.
        /// </summary>
        /// <returns></returns>
        public double MaxVoltage2()
        {
            // may be overriden by the voltage override
            if (Program.g_OverrideChargerV > 0)
            {
                // A positive voltage override also feeds MaxWattage, MaxCurrent and MaxVoltage,
                // because they all read the second voltage through this method.
                return Program.g_OverrideChargerV;
            }
            return _maxVolt2;
        }

        /// <summary>
        /// Max Voltage depends on mode (linear vs non-linear) or OverrideChargerV 
        /// </summary>
        public double MaxVoltage
        {
            get
            {
                double maxVolt = _maxVolt;

                // In linear mode the second voltage is ignored even when it is higher.
                if (_maxPowerIsntLinear && (MaxVoltage2() > maxVolt))
                {
                    // take the highest charging voltage.
                    maxVolt = MaxVoltage2();
                }
                return maxVolt;
            }
        }

        public bool IsOverpowered(double currentVoltage)
        {
            // The power test uses >=, so running exactly at the limit counts as overpowered. The
            // current and voltage tests are strict.
            return (Load > MaxCurrent(currentVoltage) ||
                    currentVoltage > MaxVoltage ||
                    (Load * currentVoltage) >= MaxWattage(currentVoltage) );
        }
        #endregion Max Power integration
        #region Firmware integration

        /// <summary>
        /// Returns the firmware revision date, converted from Unix time.
        /// </summary>
        public DateTime FirmwareDate
        {
            get
            {
                var d = new DateTime(1970, 1, 1, 0, 0, 0);
                // _date is a 40-bit count of seconds, up to 1,099,511,627,775, which reaches far
                // past DateTime.MaxValue. AddSeconds then throws ArgumentOutOfRangeException, and
                // the epoch is returned in its place.
                try { return d.AddSeconds(_date); }
                catch { return d; }
            }
        }

        /// <summary>
        /// Retrieves the firmware version in CBA-sort order.
        /// </summary>
        /// <seealso cref="CBAEngine.VersionString(byte[])"/>
        /// <returns>Array of three bytes: Major, Minor, HW Rev</returns>
        public virtual byte[] VersionInfo()
        {
            var verinfo = new byte[3];
            // Stored order is HW, major, minor; callers get major, minor, HW in a new array.
            verinfo[2] = FWVer[FWVerHWVer];
            verinfo[0] = FWVer[FWVerMaj];
            verinfo[1] = FWVer[FWVerMin];
            return verinfo;
        }

        /// <returns>The firmware version in human-readable format.</returns>
        public virtual string VersionString()
        {
            return CBAEngine.VersionString(VersionInfo());
        }

        /// <summary>
        /// Converts the firmware version to a human-readable format.
        /// </summary>
        public virtual string VersionString(bool hideHardwareInfo)
        {
            return CBAEngine.VersionString(VersionInfo(), hideHardwareInfo);
        }

        #endregion Firmware integration
        public void SafeMode()
        {
            // Resets all variables to "safe" values.
            ApplyOutA = false;
            ApplyOutB = false;
            ApplyOutC = false;
            SendSetStatus();
        }

        public bool SendSetStatus()
        {
            byte[] statusWrite = new byte[11];

            statusWrite[0] = Start_Set_Status;
            statusWrite[1] = 0;
            statusWrite[2] = 0;
            statusWrite[3] = ControlGreen;   // bPos_Set_Status_LED1
            statusWrite[4] = ControlYellow;  // bPos_Set_Status_LED2
            statusWrite[5] = ControlRed;     // bPos_Set_Status_LED3
            // Relay outputs use the same control codes as the LEDs: 3 (Val_Fan_LED_On) closes a
            // relay and 2 (Val_Fan_LED_Off) opens it.
            statusWrite[6] = (byte)((ApplyOutA == true) ? 3 : 2);      // bPos_Set_Status_OUTA
            statusWrite[7] = (byte)((ApplyOutB == true) ? 3 : 2);      // bPos_Set_Status_OUTB
            statusWrite[8] = (byte)((ApplyOutC == true) ? 3 : 2);      // bPos_Set_Status_OUTC
            // The checksum is the XOR of bytes 0 to 8, and byte 10 is its bitwise complement. With
            // the constructor defaults (83, 0, 0, 1, 2, 1, 2, 2, 2) the XOR is 0x53 and the
            // complement is 0xAC. Any new byte must be added to the XOR or the frame changes.
            statusWrite[9] = (byte)(statusWrite[0] ^ statusWrite[1] ^ statusWrite[2] ^ statusWrite[3] ^ statusWrite[4] ^ statusWrite[5] ^ statusWrite[6] ^ statusWrite[7] ^ statusWrite[8]);  // bPos_Set_Status_XOR
            statusWrite[10] = (byte)(~statusWrite[9]); // bPos_Set_Status_NXOR

            return WriteBulkData(statusWrite);
        }

        public void SendGetConfig()
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            var writeCount = new byte[1];
            writeCount[0] = Start_Get_Config;

            var packet = new byte[4];

            stopwatch.Reset();
            stopwatch.Start();
            // There are up to three requests, each followed by 500 ms of reads, so the call can
            // take about 1.5 s. Replies of other types are dropped while waiting.
            for (int i = 0; i < 3; i++)
            {
                stopwatch.Reset();
                stopwatch.Start();
                WriteBulkData(writeCount);
                while (stopwatch.ElapsedMilliseconds < 500)
                {
                    packet = ReadBulkData(Start_Send_Config);
                    if (packet != null && packet[0] == Start_Send_Config)
                    {
                        // Setting i past 3 ends the outer loop as well as the inner one.
                        i = 4;
                        break;
                    }
                }
            }

            stopwatch.Stop();

            // The reply must be at least 32 bytes long, because the last field read, MAX_VOLT2,
            // ends at byte 31. A shorter reply makes BitConverter throw. If no config reply
            // arrived, every field keeps its previous value, so a new instance still reports
            // serial 0.
            if ((packet != null) && (packet[0] != 0))
            {
                _serialNumber = BitConverter.ToUInt32(packet, bPos_Send_Config_SERIAL);
                // Loads arrive as integers in millionths and are scaled to units here; for
                // example, 2500000 becomes 2.5. Voltages and power are stored unscaled.
                _maxLoad = BitConverter.ToUInt32(packet, bPos_Send_Config_MAX_LOAD);
                _maxLoad /= 1000000;
                MinCurrent = BitConverter.ToUInt32(packet, bPos_Send_Config_MIN_LOAD);
                MinCurrent /= 1000000;
                _maxLoad2 = BitConverter.ToUInt32(packet, bPos_Send_Config_MAX_LOAD2);
                _maxLoad2 /= 1000000;
                _maxVolt2 = BitConverter.ToUInt16(packet, bPos_Send_Config_MAX_VOLT2);
                // Bit 0 of the flags byte selects the two-voltage power model used by MaxWattage
                // and MaxCurrent.
                _maxPowerIsntLinear = (packet[bPos_Send_Config_Flags] & CHARGER_STATUS_CONFIG_FLAGS_ISNTLINEAR) == CHARGER_STATUS_CONFIG_FLAGS_ISNTLINEAR ? true : false;

                FWVer[0] = packet[bPos_Send_Config_HW_Ver];
                FWVer[1] = packet[bPos_Send_Config_FW_Ver_MAJ];
                FWVer[2] = packet[bPos_Send_Config_FW_Ver_MIN];
                _maxVolt = BitConverter.ToUInt16(packet, bPos_Send_Config_MAX_VOLT);
                _maxPower = BitConverter.ToUInt16(packet, bPos_Send_Config_MAX_POWER);
                _date = 0;
                // The date is 5 bytes, least significant first, from bytes 20 to 24. For example,
                // 0x10 0x27 0 0 0 gives 10000.
                for (int i = 0; i < 5; i++)
                    _date += ((ulong)packet[bPos_Send_Config_DATE + i]) << (8 * i);
            }
        }
        public void SetChargerRelays( bool activate )
        {
            // All three outputs always switch together here.
            ApplyOutA = activate;
            ApplyOutB = activate;
            ApplyOutC = activate;

            // Yellow is forced on for both true and false.
            ControlYellow = Val_Fan_LED_On;
            SendSetStatus();
        }
    }
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace IXMENEX {
    /// <summary>
    /// Hardware driver and engine the CBA CellRead module.
    /// </summary>
    class CellReadIO : ThreadEngine {

        private const string CELLREAD_vid_pid = "vid_2405&pid_0008";
        private const string pEP = "\\MCHP_EP1";

        // if our reads don't work, change all this too.
        const uint Million = 1000000;

        public const byte Val_Fan_LED_No_Change = 0;
        public const byte Val_Fan_LED_FWCONTROL = 1;
        public const byte Val_Fan_LED_Off = 2;
        public const byte Val_Fan_LED_On = 3;

        const byte bPos_Send_Config_HW_Ver		= 1;
        const byte bPos_Send_Config_FW_Ver_MAJ	= 2;
        const byte bPos_Send_Config_FW_Ver_MIN	= 3;
        const byte bPos_Send_Config_SERIAL		= 4;
        const byte bPos_Send_Config_MAX_LOAD	= 8;
        const byte bPos_Send_Config_MIN_LOAD	= 12;
        const byte bPos_Send_Config_MAX_VOLT	= 16;
        const byte bPos_Send_Config_MAX_POWER	= 18;
        const byte bPos_Send_Config_DATE		= 20;

        const byte Start_Get_Config				= 67;
        const byte Start_Set_Status				= 83;
        const byte Start_Cal_Load_Pos			= 76;
        const byte Start_Cal_Voltage_Pos		= 86;
        const byte Start_Reset_Pic				= 82;
        const byte Start_Restart_Bootloader		= 65;
        const byte Start_Send_Bootloader_Fragment= 66;
        const byte Start_Send_Config			= 99;
        const byte Start_Ack					= 97;
        const byte Start_Send_Status			= 115;


        // Returned from cellread.

//         Bootloader Messages
// ===================
// 
// Get_Config_Message [0x43 'C'], Send_Config_Message[0x63 'c'].
// --
// 
// Always present, these two commands are valid in both Run-Time and Boot-Loader modes. 
// 
// Get_Config_Message should be sent once when connected.
// 
// 
// Get_Config_Message [0x43, 'C'],
// 
// Send_Config_Message[0x63, 'c'],
// 
// Byte1 HW_Version HW Version
// 
// Byte2 FW_Version_MAJ FW Version Major
// 
// Byte3 FW_Version_MIN FW Version Minor
// 
// Byte4 SERIAL SERIAL
// 
// Byte5 SERIAL SERIAL
// 
// Byte6 SERIAL SERIAL
// 
// Byte7 SERIAL SERIAL
// 
// Byte8 MAX_LOAD MAX_LOAD
// 
// Byte9 MAX_LOAD MAX_LOAD
// 
// Byte10 MAX_LOAD MAX_LOAD
// 
// Byte11 MAX_LOAD MAX_LOAD
// 
// Byte12 MIN_LOAD MIN_LOAD
// 
// Byte13 MIN_LOAD MIN_LOAD
// 
// Byte14 MIN_LOAD MIN_LOAD
// 
// Byte15 MIN_LOAD MIN_LOAD

        /// <summary>
        /// This is the parent panel that this CellRead module is being used in.
        /// </summary>
        protected FrmCBAPanel BaseParent;
        /// <summary>
        /// This is the parent panel that this CellRead module is being used in.
        /// </summary>
        public FrmCBAPanel ParentPanel
        {
            get { return BaseParent; }
            set { BaseParent = value; }
        }

        #region Variables


        ulong DATE;

        private MPFunctions m_MPFunctions = new MPFunctions();
        uint m_serialNumber;
        public uint SerialNumber
        {
            get
            {
                return m_serialNumber;
            }
        }

        bool m_LED;
        public bool LED
        {
            get
            {
                return m_LED;
            }
        }

        byte m_ControlLED;
        public byte ControlLED
        {
            get
            {
                return m_ControlLED;
            }
            set
            {
                m_ControlLED = value;
            }
        }

        public byte[] m_FW_VER = new byte[3];
        const int m_FW_VER_HW_VER = 0;
        const int m_FW_VER_FW_VER_MAJ = 1;
        const int m_FW_VER_FW_VER_MIN = 2;
        uint MAX_LOAD;
        uint MIN_LOAD;
        ushort MAX_VOLT;
        ushort MAX_POWER;

        int m_ReadTimeout = 100;
        int m_WriteTimeout = 100;
        byte[] m_LatestStatus = new byte[60];
        private double[] _cells;
        public double[] Cells { get { return _cells; } }

        byte[] m_NextSetStatus = new byte[32];


        System.Diagnostics.Stopwatch UpdateIntervalSW = new System.Diagnostics.Stopwatch();


        #endregion


        /// <summary>
        /// Identify timer is just used as a periodic update of the status LED (blinking green/yellow) so the user can identify the hardware. (While running, use ParentPanel's rules instead).
        /// </summary>
        protected System.Threading.Timer IdentifyTimer;
        /// <summary>
        /// Simple counter to keep track of how many times we've toggled the status LED for identification process.
        /// </summary>
        protected int IdentifyCount;
        public CellReadIO(int PollingInterval)
        {
            base.PollingInterval = PollingInterval;
        }
        public CellReadIO()
        {
            base.PollingInterval = 20;
        }

        protected override void OnPoll() {
            if (!Connected)
            {
                Disconnect();
                return;
            }

            // send/recv status
            byte[] pData = new byte[60];
            pData = readBulkData(115, 60);
            if (pData != null) {

                // A new array is built and filled each poll before Cells switches to it, so a
                // reader never sees it half filled; any slot not filled stays 0. Cells is null
                // until the first good reply.
                double[] cells = new double[64]; // max number of cells read by new HW.
                // The LED state is bit 7 of byte 1.
                m_LED = (128 & pData[1]) != 0x00;

                // Byte 2 holds the cell count, and cell i is four bytes at 3 + 4×i in millionths,
                // so 3700000 reads as 3.7. A 64-byte reply holds at most 15 cells.
                for (int i = 0; i < pData[2]; i++) {
                    cells[i] = BitConverter.ToUInt32(pData, (i * 4) + 3) / (double)Million;
                }
                _cells = cells;

                UpdateIntervalSW.Reset();
                UpdateIntervalSW.Start();
            }
            else {
                // This module times out after 2000 ms, compared with 3000 ms for the charger.
                if (!Program.g_DisableCBATimeout && (UpdateIntervalSW.ElapsedMilliseconds >= 2000)) {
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
                Program.g_Logger.WriteLine(ErrorLevel.ERROR, e.StackTrace);
            }
            base.OnShutdown();
        }

        // Reads 64-byte bulk data from charger box.

        private byte[] readBulkData()
        {
            // Fetch current status information and update values.
            byte[] Read = new byte[60];
            int ReadSize = 60;
            uint ReadCount = 0;
            
            return Read;
        }
        // Reads 64-byte bulk data from charger box.
        private byte[] readBulkData(byte Type, byte size)
        {
            // The requested size is ignored; 64 bytes is always used.
            size = 64; // Always read full featured message


            // Fetch current status information and update values.
            byte[] Read = new byte[size];
            int ReadSize = size;
            uint[] ReadCount = new uint[1];
            try { MPFunctions._MPUSBRead(m_MPFunctions.EP1INHandle, Read, ReadSize, ReadCount, m_ReadTimeout); }
            catch (Exception) { return null; }

            // if nothing was read, then return null.
            if (ReadCount[0] == 0)
                return null;

            // Replies of any other type are dropped.
            if (Read[0] != Type)
            {
                return null;
            }

            byte[] data = new byte[(int)ReadCount[0]];

            for (int i = 0; i < (long)(ulong)ReadCount[0]; i++)
            {
                data[i] = Read[i];
            }

            return data;
        }

        // Writes 64-byte bulk data to charger box.
        private bool writeBulkData(byte[] bulkData)
        {
            var write = bulkData;
            int writeSize = bulkData.Length;
            var writeCount = new uint[2];

            try
            {
                MPFunctions._MPUSBWrite(m_MPFunctions.EP1OUTHandle, write, writeSize, writeCount, m_WriteTimeout);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        private bool writeBulkDataWithAckRx(byte[] bulkData) {
            var ret = false;
            byte[] Ack = null;

            // Writes 64-byte bulk data to charger box.
            if (writeBulkData(bulkData) != false) {
                Stopwatch sw = new Stopwatch();
                sw.Reset();
                sw.Start();

                // Success needs an ack (97) reply exactly one byte longer than the frame, echoing
                // the frame from byte 1 onward. For example, a 4-byte status frame expects 97
                // followed by those 4 bytes. A mismatching reply does not end the wait; reads
                // continue for up to 500 ms.
                while (sw.ElapsedMilliseconds < 500 && ret == false) {
                    Ack = readBulkData(97, (byte)(bulkData.Length + 1));
                    if (Ack != null) {
                        if (Ack.Length == (bulkData.Length + 1)) {
                            ret = true;
                            for (var i = 0; i < bulkData.Length; i++) {
                                if (bulkData[i] != Ack[i + 1])
                                    ret = false;
                            }
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Identify what device we are talking to.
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
                // Same timing as the charger: ten toggles of the single LED at 250 ms, then
                // control returns to firmware. The next state follows the polled LED bit.
                if (IdentifyCount++ >= 10) {
                    IdentifyCount = 0;
                    IdentifyTimer.Change(-1, -1); // disable timer.
                    m_ControlLED = Val_Fan_LED_FWCONTROL;
                    SendSetStatus();
                }
                else if (m_LED == true) {
                    m_ControlLED = Val_Fan_LED_Off;
                    SendSetStatus();
                }
                else {
                    m_ControlLED = Val_Fan_LED_On;
                    SendSetStatus();
                }
            }
            catch (Exception e)
            {
                Program.g_Logger.DebugWriteLine(ErrorLevel.ERROR, e.StackTrace);
            }
        }

        public static int getDeviceCount() {
            int count = MPFunctions._MPUSBGetDeviceCount(CELLREAD_vid_pid);

            return count;
        }

        /// <summary>
        /// Discover the CellRead boxes connected.
        /// </summary>
        public static System.Collections.Generic.List<ConnectInfo> GetDevices() {
            System.Collections.Generic.List<ConnectInfo> ret = new List<ConnectInfo>();

            var deviceCount = getDeviceCount();

            CellReadIO tmpEngine = null;
            for (int i = 0; i < deviceCount; i++) {
                // grab serial number as an identifier.
                tmpEngine = new CellReadIO();
                tmpEngine.Connect(i);
                // Serial 0 means no config reply was received, so the device is left out.
                if (tmpEngine.m_serialNumber != 0) {
                    ret.Add(new ConnectInfo(i, tmpEngine.m_serialNumber.ToString(), typeof(CellReadIO)));
                }
                tmpEngine.Disconnect_Device();
            }
            tmpEngine = null;
            return ret;
        }

        public bool Connected {
            get { return m_MPFunctions.Attached; }
        }

        public void Connect(int DeviceInstance) {
            int visibleCount = 0;

            if ((m_MPFunctions.Attached == false) && (getDeviceCount() != 0)) {
                for (int i = 0; i < 127; i++) {
                    m_MPFunctions.EP1OUTHandle = MPFunctions._MPUSBOpen(i, CELLREAD_vid_pid, pEP, 0, 0);
                    m_MPFunctions.EP1INHandle = MPFunctions._MPUSBOpen(i, CELLREAD_vid_pid, pEP, 1, 0);

                    if (m_MPFunctions.ValidHandles) {
                        m_MPFunctions.Attached = true;

                        if (visibleCount == DeviceInstance) {
                            // No status is sent on connect. ControlLED starts at 0, the no-change
                            // code, until it is set.
                            sendGetConfig();
                            break;
                        }
                        else {
                            visibleCount++;
                            // Unlike the charger, closing a non-matching unit sends no status
                            // write.
                            Disconnect_Device();
                        }
                    }
                }
            }
        }

        public void Connect(int DeviceID, string DeviceSerial) {
            
            if ((m_MPFunctions.Attached == false) && (getDeviceCount() != 0)) {
                for (int i = 0; i < 127; i++) {
                    m_MPFunctions.EP1OUTHandle = MPFunctions._MPUSBOpen(i, CELLREAD_vid_pid, pEP, 0, 0);
                    m_MPFunctions.EP1INHandle = MPFunctions._MPUSBOpen(i, CELLREAD_vid_pid, pEP, 1, 0);

                    if (m_MPFunctions.ValidHandles) {
                        m_MPFunctions.Attached = true;
                        sendGetConfig();

                        // uint.Parse throws on a non-numeric or out-of-range serial.
                        if (m_serialNumber == uint.Parse(DeviceSerial)) {
                            break;
                        }
                        else {
                            Disconnect_Device();
                        }
                    }
                }
            }

        }

        public void Disconnect() {
            Stop();
            Disconnect_Device();
        }

        public void Disconnect_Device() {
            // No safe-mode write happens here; the handles are only closed when attached.
            if (m_MPFunctions.Attached) {
                MPFunctions._MPUSBClose(m_MPFunctions.EP1OUTHandle);
                MPFunctions._MPUSBClose(m_MPFunctions.EP1INHandle);
                m_MPFunctions.Attached = false;
            }
        }

        /// <summary>
        /// Send a Get Config Message til a reply is given
        /// </summary>
        public void sendGetConfig() {
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();

            byte[] writeCount = new byte[1];
            writeCount[0] = 67;

            byte[] packet = new byte[4];

            stopwatch.Reset();
            stopwatch.Start();

            // Up to three requests with 500 ms of reads each; setting i past 3 ends both loops.
            for (int i = 0; i < 3; i++) {
                stopwatch.Reset();
                stopwatch.Start();

                writeBulkData(writeCount);

                while (stopwatch.ElapsedMilliseconds < 500) {
                    packet = readBulkData(99, 25);

                    if (packet != null && packet[0] == 99) {
                        i = 4;
                        break;
                    }
                }
            }

            stopwatch.Stop();

            if ((packet != null) && (packet[0] != 0)) {
                m_serialNumber = BitConverter.ToUInt32(packet, 4); // bPos_Send_Config_SERIAL
                // Loads are kept as raw millionths, not scaled as the charger's are.
                MAX_LOAD = BitConverter.ToUInt32(packet, 8); // bPos_Send_Config_MAX_LOAD
                MIN_LOAD = BitConverter.ToUInt32(packet, 12); // bPos_Send_Config_MIN_LOAD
                m_FW_VER[0] = packet[1]; // bPos_Send_Config_HW_Ver
                m_FW_VER[1] = packet[2]; // bPos_Send_Config_FW_Ver_MAJ
                m_FW_VER[2] = packet[3]; // bPos_Send_Config_FW_Ver_MIN

                // Voltage, power and date are read only from replies of at least 25 bytes.
                // Otherwise they keep their previous values.
                if (packet.Length >= 25) { // any reasonable version will have a 25-byte response
                    MAX_VOLT = BitConverter.ToUInt16(packet, 16);
                    MAX_POWER = BitConverter.ToUInt16(packet, 18);
                    DATE = 0;
                    for (int i = 0; i < 5; i++)
                        DATE += (ulong)packet[20 + i] << (8 * i);
                }
            }
            else {
                packet = null;
            }
        }

        /// <summary>
        /// Send a Set Status Message
        /// </summary>
        public bool SendSetStatus() {
            byte[] statusWrite = new byte[4];

            // The status frame is 'S' (83), the LED control byte, their XOR, and its complement.
            // For control 1 this gives 83, 1, 0x52, 0xAD.
            statusWrite[0] = 83;
            statusWrite[1] = m_ControlLED;
            statusWrite[2] = (byte)(83 ^ m_ControlLED);
            statusWrite[3] = (byte)~statusWrite[2];

            return writeBulkData(statusWrite);
        }

    }
}

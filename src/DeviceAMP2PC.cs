/*
 * Drives a USB device matched by a fixed device-path string, using one write handle and one read
 * handle held in an MPFunctions instance. A Connect overload walks indices 0 to 126, opens both
 * handles at each and calls SendGetConfig to learn the serial and firmware bytes, keeping only the
 * wanted device attached. Load, enable and LED settings travel in one packet built by
 * SendSetStatus, which is written only when its first 12 bytes differ from the last one recorded.
 * Replies pass through ReadBulkData and a ten-message buffer keyed by first byte, and DataUpdate
 * uses them to refresh status or disconnect after 3 seconds of silence.
 */
namespace IXMENEX {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.Text;

    internal class DeviceAMP2PC : CBADevice {
        /// <summary>
        /// Immutable pair of strings that AmpInfo cuts from fixed positions of a reply; as a struct
        /// it compares field by field, so ArrayList.Contains catches repeats with equal text.
        /// </summary>
        public readonly struct AmpData {
            public string serialNumber { get; }
            public string firmwareVersion { get; }

            public AmpData(string sn, string fw) {
                this.serialNumber = sn;
                this.firmwareVersion = fw;
            }
        }
        /// <summary>
        /// The int constructor maps code 0 to a communication-failure text and any other code to
        /// "Unknown error code: " plus the number; GetDevices uses the string constructor when no
        /// device is counted.
        /// </summary>
        public class AMP2PCException : Exception {
            public AMP2PCException(int errorCode)
                : base(GetMessage(errorCode)) {
            }

            public AMP2PCException(string message)
                : base(message) {
            }

            private static string GetMessage(int errorCode) {
                if (errorCode == 0)
                    return "AIU communication failure";

                return "Unknown error code: " + errorCode;
            }
        }

        private bool _loadEnabled;
        private bool _currentLimited;
        /// <summary>
        /// Seconds counted from the 1970 epoch, which the Date property turns into a DateTime.
        /// </summary>
        private ulong _date;
        /// <summary>
        /// Filled by SendGetConfig from the configuration reply; it stays 0 when no reply arrives,
        /// which GetDevices relies on.
        /// </summary>
        private uint _serialNumber;
        /// <summary>
        /// Selector values accepted by SwitchOn and SwitchOff; any other value changes no LED but
        /// still resends the status packet.
        /// </summary>
        public const byte LED1 = 8;
        public const byte LED2 = 16;
        private const byte HW_ID_MASK = 0xF0;
        private const byte HW_ID_CBA_HR_REVS = 80;

        #region Constants

        private const string AMP2PCVidPid = "vid_2405&pid_0009";
        private const string PEp = "\\MCHP_EP1";
        private const string StartGetConfig = "FW";
        private const byte StartSetStatus = 0x53;
        private const string StartSendConfig = "FW";
        private const byte StartAck = 0x61;
        private const byte StartSendStatus = 0x73;

        // see "Class AMP2PCPacketSendStatus(or AMP2PCPacketStatus in receive case, for message format"
        public const byte BPosFlags = 1;
        public const byte bPosLED1 = 3;
        public const byte bPosLED2 = 4;
        private const byte PosFlagExceedingMaxPower = 0x04;

        // AMP2PCReceiveSendStatus message format.
        private const byte BPosStatusStatus = 1;
        private const byte BPosStatusUnits = 2;
        private const byte BPosStatusCurrent = 3;
        private const byte BPosStatusVoltage = 7;
        private const byte BPosSendStatusDetect = 16;
        private const byte BPosSendStatusVoltage = 20;
        private const byte BPoseSendStatusVstop = 24;
        private const byte BPoseSendStatusTime = 28;

        // AMP2PCSendTestMode message format
        private const byte BPosSetStatusFlags = 1;
        private const byte BPosSetTestModeRate = 2;
        private const byte BPosSetTestModeLoad = 4;
        private const byte BPosSetTestModeVoltage = 8;

        // AMP2PCSendSendConfig message format
        private const byte BPosSendConfigHwVer = 1;
        private const byte BPosSendConfigFwVerMaj = 2;
        private const byte BPosSendConfigFwVerMin = 3;
        private const byte BPosSendConfigSerial = 4;
        private const byte BPosSendConfigMaxLoad = 8;
        private const byte BPosSendConfigMinLoad = 12;
        private const byte BPosSendConfigMaxVolt = 16;
        private const byte BPosSendConfigMaxPower = 18;
        private const byte BPosSendConfigDate = 20;
        private const byte BPosSendConfigFlags = 25;
        private const byte BPosSendConfigSampleRate = 32;

        private const byte BCountSetStatus = 9;
        private const byte BCountSendStatus = 17;
        private const byte BCountCalPos = 6;
        private const byte BCountSendPWMRaw = 4;
        private const byte BCountSendRawSensor = 15;
        #endregion
        public uint MinLoad { get; private set; }
        /// <summary>
        /// Zeroed by the constructor and set to 160000000 by each successful SendGetConfig.
        /// </summary>
        public uint MaxLoad { get; set; }
        public ushort MaxVoltage { get; private set; }
        public ushort MaxWattage { get; set; }
        public uint Units { get; private set; }
        public ushort Rate { get; private set; }
        public uint Voltage { get; private set; }
        public uint Detect { get; private set; }
        public bool UnitHasFastDac { get { return unitHasFastDac; } }
        public bool TestNeedsFastDac { set { testNeedsFastDac = value; } }
        /// <summary>
        /// The commanded load in mA, kept apart from the set-status buffer (which holds it times 1000).
        /// </summary>
        public uint Load { get; set; }
        private readonly MPFunctions _mpFunctions = new MPFunctions();
        /// <summary>
        /// Three bytes indexed by the HwVer, FwVerMaj and FwVerMin constants (0, 1, 2), filled from
        /// the configuration reply.
        /// </summary>
        public byte[] FwVer = new byte[3];
        public bool LED1On { get; set; }
        public bool LED2On { get; set; }

        private const int HwVer = 0;
        private const int FwVerMaj = 1;
        private const int FwVerMin = 2;
        /// <summary>
        /// Passed to every _MPUSBWrite; SetTimeouts is the only member shown that changes it.
        /// </summary>
        private int _writeTimeout = 100;
        /// <summary>
        /// Holds at most the first 11 bytes of the latest 0xF3 reply; BytesAvailable looks only at
        /// byte 0.
        /// </summary>
        private readonly byte[] _latestStatus = new byte[11];
        private byte[] _nextSetStatus = new byte[12];
        /// <summary>
        /// Last packet recorded by SendSetStatus; it starts all zero, so the first call sends
        /// unless the new packet's first 12 bytes are also all zero.
        /// </summary>
        private byte[] _prevSetStatus = new byte[12];
        /// <summary>
        /// Restarted on each successful DataUpdate, so its elapsed time measures how long status
        /// has been missing.
        /// </summary>
        private readonly Stopwatch _updateIntervalSw = new Stopwatch();

        // have extra fast 5v dac?
        // this is data whether or not the unit has the hardware
        private bool unitHasFastDac;
        private bool testNeedsFastDac;

        private recv_buffer my_buff = new recv_buffer();

        /// <summary>
        /// Keeps up to ten raw received messages; Add drops the oldest once ten are held, so a
        /// reply left unclaimed is eventually lost.
        /// </summary>
        internal class recv_buffer {
            private List<byte[]> msgs = new List<byte[]>();

            public recv_buffer() {
                
            }

            public void Add(byte[] newMsg) {
                if (msgs.Count >= 10) {
                    // trim
                    msgs.RemoveAt(0);
                }

                msgs.Add(newMsg);
            }
            /// <summary>
            /// Copies only the numBytes actually received, so the 64-byte array that ReadBulkData
            /// reuses is not stored by reference; numBytes larger than the array makes Array.Copy
            /// throw.
            /// </summary>
            public void Add(byte[] newMsg, int numBytes) {
                var newMsgTrunc = new byte[numBytes];
                System.Array.Copy(newMsg, newMsgTrunc, numBytes);
                Add(newMsgTrunc);
            }

            public void Clear() {
                msgs.Clear();
            }

            /// <summary>
            /// Stepping i back after a removal makes the loop also check the message that slid into
            /// slot i.
            /// </summary>
            public void Clear(byte cmd) {
                for (int i = 0; i < msgs.Count; i++) {
                    if (msgs[i][0] == cmd) {
                        msgs.RemoveAt(i);
                        i--;
                    }
                }
            }

            public int Count() {
                return msgs.Count;
            }

            /// <summary>
            /// Returns a copy of a message whose first byte equals cmd and removes that message
            /// from the list, or returns null when nothing matches.
            /// </summary>
            public byte[] Get(byte cmd) {
                byte[] msg = null;

                for(int i =0; i<msgs.Count; i++) {
                    string tmp = string.Format("%c%c", (char)msgs[i][0], (char)msgs[i][1]);
                    
                    if(cmd == msgs[i][0]) {
                        msg = new byte[msgs[i].Length];
                        msgs[i].CopyTo(msg, 0);
                        msgs.RemoveAt(i);
                    }
                }

                return msg;
            }
        }

        /// <summary>
        /// DeviceIndex reports this constant 0 whichever USB index Connect actually opened.
        /// </summary>
        private const int Index = 0;
        /// <summary>
        /// Passed as the timeout to every _MPUSBRead in ReadBulkData.
        /// </summary>
        private const int _readTimeout = 100;

        private uint setPointsSeqNum;

        private AMP2PCPacketStatus newPacket;
        public AMP2PCPacketStatus LatestPacket { get; private set; }
        /// <summary>
        /// Read-and-clear: the getter hands back the packet stored by the last DataUpdate and nulls
        /// it, so a second read returns null until new status arrives, while LatestPacket keeps it.
        /// </summary>
        public AMP2PCPacketStatus NewPacket {
            get {
                var p = newPacket;
                newPacket = null;
                return p;
            }

            private set { newPacket = value; }
        }
        public DeviceAMP2PC() {
            Detect = 0;
            Voltage = 0;
            MaxLoad = 0;
        }

        public override void resetSetPointSeqNum() {
            setPointsSeqNum = 0;
        }

        public override bool Connected => _mpFunctions.Attached;

        public override int DeviceIndex => Index;

        /// <summary>
        /// Decimal text of the serial in invariant culture; "0" until a configuration reply has
        /// been read.
        /// </summary>
        public override string DeviceSerial => _serialNumber.ToString(CultureInfo.InvariantCulture);

        public override bool CurrentLimited => _currentLimited;

        private double m_PollingStalled;

        /// <summary>
        /// Adds _date seconds to the 1970 epoch, so 86400 gives one day later; a sum beyond
        /// DateTime.MaxValue makes AddSeconds throw, and the getter then returns the epoch itself.
        /// </summary>
        public DateTime Date {
            get {
                var offset = new DateTime(1970, 1, 1, 0, 0, 0);
                try {
                    return offset.AddSeconds(_date);
                } catch {
                    return offset;
                }
            }
        }

        /// <summary>
        /// Tries each index until the device's reported serial equals uint.Parse(deviceSerial); a
        /// non-numeric deviceSerial throws FormatException, deviceId is only logged, and a device
        /// with another serial is disconnected before the scan goes on.
        /// </summary>
        public override void Connect(int deviceId, string deviceSerial) {
            if (_mpFunctions.Attached)
                return;
            for (int di = 0; di < 127; di++)
            {
                _mpFunctions.EP1OUTHandle = MPFunctions._MPUSBOpen(di, AMP2PCVidPid, PEp, MPFunctions.MP_WRITE, 0);
                _mpFunctions.EP1INHandle = MPFunctions._MPUSBOpen(di, AMP2PCVidPid, PEp, MPFunctions.MP_READ, 0);
                if (_mpFunctions.ValidHandles){
                    _mpFunctions.Attached = true;
                    SendGetConfig();
                    if (_serialNumber != uint.Parse(deviceSerial))
                    {
                        Program.g_Logger.WriteLine(ErrorLevel.DEBUG1, string.Format($"AIU {_serialNumber} connected BUT incorrect(param) devicecount: {GetDeviceCount()} index: {deviceId}"));
                        Disconnect();
                    }
                    else
                    {
                        Program.g_Logger.WriteLine(ErrorLevel.DEBUG1, string.Format("AIU {0} connected()", _serialNumber));
                        return;
                    }

                    SendSetStatus();
                }
            }
        }

        /// <summary>
        /// Counts devices whose handles open and keeps the zero-based deviceInstance-th one
        /// attached; for deviceInstance 1, the first valid device is closed as currIndex becomes 1,
        /// and the next valid one gets SendGetConfig and stays open. No serial is compared here.
        /// </summary>
        public void Connect(int deviceInstance)
        {
            int currIndex = 0;
            if (_mpFunctions.Attached)
                return;
            for (int di=0; di<127; di++)
            {
                _mpFunctions.EP1OUTHandle = MPFunctions._MPUSBOpen(di, AMP2PCVidPid, PEp, MPFunctions.MP_WRITE, 0);
                _mpFunctions.EP1INHandle = MPFunctions._MPUSBOpen(di, AMP2PCVidPid, PEp, MPFunctions.MP_READ, 0);
                if (_mpFunctions.ValidHandles) {
                    _mpFunctions.Attached = true;
                    if (currIndex == deviceInstance)
                    {
                        SendGetConfig();
                        Program.g_Logger.WriteLine(ErrorLevel.INFO, String.Format("AIU {0}: device connected", _serialNumber));
                        return;
                    }
                    else
                    {
                        currIndex++;
                        Disconnect();
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// LEDs are switched off and the status packet is sent while both handles are still open,
        /// then both handles are closed; when not attached, nothing happens.
        /// </summary>
        public override void Disconnect() {
            if (_mpFunctions.Attached) {
                LED1On = false;
                LED2On = false;
                SendSetStatus();
                MPFunctions._MPUSBClose(_mpFunctions.EP1OUTHandle);
                MPFunctions._MPUSBClose(_mpFunctions.EP1INHandle);
                _mpFunctions.Attached = false;
                Program.g_Logger.WriteLine(ErrorLevel.INFO, String.Format("AIU {0}: device disconnected", _serialNumber));
            }
        }

        public static int GetDeviceCount() {
            return MPFunctions._MPUSBGetDeviceCount(AMP2PCVidPid);
        }

        /// <summary>
        /// When the count is unchanged and nonzero, returns lastList without opening any device.
        /// Otherwise it opens each index through Connect(i), records index and serial ("0" without
        /// a reply) and disconnects again. The caller's lastList is cleared and refilled in place,
        /// so it must not be null. With no devices, lastNumDevs becomes 0 and the call throws, and
        /// a later call with still 0 devices throws again.
        /// </summary>
        public static List<ConnectInfo> GetDevices(ref int lastNumDevs, ref List<ConnectInfo> lastList)
        {
            List<ConnectInfo> devList = new List<ConnectInfo>();
            int numDevices = GetDeviceCount();
            if ((numDevices == lastNumDevs) && (numDevices != 0))
                return lastList;
            else
                lastNumDevs = numDevices;

            if (numDevices > 0) {
                DeviceAMP2PC tmpDevice = null;
                for (int i = 0; i < numDevices; i++) {
                    tmpDevice = new DeviceAMP2PC();

                    tmpDevice.Connect(i);
                        
                    if (tmpDevice._serialNumber != 0) {
                        devList.Add(new ConnectInfo(i, tmpDevice._serialNumber.ToString(CultureInfo.InvariantCulture), typeof(DeviceAMP2PC)));
                    } else {
                        tmpDevice._serialNumber = 0;
                        devList.Add(new ConnectInfo(i, tmpDevice._serialNumber.ToString(), typeof(DeviceAMP2PC)));
                    }

                    tmpDevice.Disconnect(); 
                }
                if (tmpDevice != null) tmpDevice.Dispose();
                lastList.Clear();
                lastList.AddRange(devList);
                return devList;
                
            } else {
                lastList.Clear();
                throw new AMP2PCException("No AIU Devices Connected");
            }

        }
        /// <summary>
        /// Milliseconds since the last good status, stored by DataUpdate after a failed read;
        /// SetCurrent resets it to 0.
        /// </summary>
        private void SetPollingStalled(double ms)
        {
            m_PollingStalled = ms;
        }

        public double GetPollingStalled()
        {
            return m_PollingStalled;
        }
        /// <summary>
        /// Only the write timeout is stored; reads always use the constant _readTimeout.
        /// </summary>
        public override void SetTimeouts(int readTimeout, int writeTimeout) {
            _writeTimeout = writeTimeout;
        }

        /// <summary>
        /// True once a status whose first byte is nonzero has been copied in, and stays so until a
        /// later status puts 0 in that byte.
        /// </summary>
        public override bool BytesAvailable() {
            return _latestStatus[0] != 0;
        }

        /// <summary>
        /// Reads nothing from the device; it logs and returns the packet that DataUpdate last
        /// stored, null before the first success.
        /// </summary>
        public override CBAPacket ReadState() {
            if (LatestPacket != null)
                Program.g_Logger.WriteLine(ErrorLevel.INFO, $"S:{LatestPacket.Status}, U:{LatestPacket.Units}, C:{LatestPacket.Current}mA, V:{LatestPacket.Voltage}mV");
            return LatestPacket;
        }

        /// <summary>
        /// A start from Load 0 clears the stall figure so an old value is not reported;
        /// SendSetStatus then sends Load times 1000.
        /// </summary>
        public override void SetCurrent(uint load) {
            // reset the timer for the update stalling for the AMPs
            if (Load == 0)
                SetPollingStalled(0);
            Load = load;
            _loadEnabled = true;
            SendSetStatus();
        }

        public override void StopCurrent() {
            Load = 0;
            _loadEnabled = false;
            SendSetStatus();
        }

        public override void SwitchOn(byte switchSelect) {
            switch (switchSelect) {
            case LED1:
                LED1On = true;
                break;
            case LED2:
                LED2On = true;
                break;
            }
            SendSetStatus();
        }

        public override void SwitchOff(byte switchSelect) {
            switch (switchSelect) {
            case LED1:
                LED1On = false;
                break;
            case LED2:
                LED2On = false;
                break;
            }
            SendSetStatus();
        }

        private class BulkDataUpdateScratch {
            public bool error;
            public bool first;
            public int tries;
            public int lastSeq;
            public int skip;
            public BulkDataUpdateScratch() {
                first = true;
                skip = 0;
            }
        }
        private BulkDataUpdateScratch m_BulkDataUpdate = new BulkDataUpdateScratch();

        /// <summary>
        /// Looks for an 0xF3 reply within numReads raw reads. On success it copies up to 11 bytes
        /// into _latestStatus, parses the bytes, casts them to AMP2PCPacketStatus, stores the
        /// packet in LatestPacket and NewPacket and restarts the stopwatch.
        /// </summary>
        public bool DataUpdate(int numReads) {
            var success = false;

            byte[] recvBytes = ReadBulkData(0xF3, numReads);

            if (recvBytes != null) {
                for (var b = 0; b < recvBytes.Length && b < _latestStatus.Length; b++) {
                    _latestStatus[b] = recvBytes[b];
                }
                LatestPacket = (AMP2PCPacketStatus)AMP2PCPacket.FromBytes(recvBytes);
                NewPacket = LatestPacket;
                _updateIntervalSw.Reset();
                _updateIntervalSw.Start();
                success = true;
            } else {
                // The stopwatch first starts on a success, so before any status it reads 0 and no
                // disconnect can happen; 3200 ms after the last status this disconnects, 2900 ms
                // only records the stall.
                double ms = _updateIntervalSw.ElapsedMilliseconds;

                SetPollingStalled(ms);

                if (!Program.g_DisableCBATimeout && (ms >= 3000)) // no status from the AIU for 3 seconds and we need to disconnect
                {
                    Disconnect();
                }
            }
            return success;
        }

        /// <summary>
        /// Writes a fixed 4-byte request, then makes six attempts to claim an 0xE4 reply, each with
        /// up to 3 raw reads. Replies whose characters 4 and 5 read "01" are skipped; from the
        /// others the serial is bytes 15 to 21 and the firmware bytes 7 to 11. A reply too short
        /// for these ranges makes Substring or GetString throw.
        /// </summary>
        public override ArrayList AmpInfo() {
            var sw = new Stopwatch();
            var info = new byte[] { 0xC4, 0x46, 0x57, 0x00 };
            var ampList = new ArrayList();

            if (WriteBulkData(info)) {
                for (var i = 0; i < 6; i++) {
                    var data = ReadBulkData(0xE4, 3);
                    if (data != null) {
                        var x = Encoding.UTF8.GetString(data);
                        Program.g_Logger.WriteLine(x);
                        if (x.Substring(4, 2) != @"01") {
                            var sn = Encoding.UTF8.GetString(data, 15, 7);
                            var fw = Encoding.UTF8.GetString(data, 7, 5);
                            var amp = new AmpData(sn, fw);
                            if (!ampList.Contains(amp)) {
                                ampList.Add(amp);
                            }
                        }
                    } else {
                        Program.g_Logger.WriteLine("Unable to Read Amp Info " + (i - 1));
                    }
                }
            } else {
                Program.g_Logger.WriteLine("Error: Unable to Write Amp Info Command");
            }

            return ampList;
        }

        private byte[] ReadBulkData(byte type) {
            return ReadBulkData(type, 3);
        }

        /// <summary>
        /// The buffer is searched first, so a reply read earlier while another type was wanted
        /// comes back without a USB read. Each read of up to 64 bytes is stored trimmed, and the
        /// buffer is searched again. A zero-byte read ends early and a throwing read returns null.
        /// With numReads 3 and an 0xE4 reply arriving while 0xF3 is wanted, that reply stays
        /// buffered for SendGetConfig or AmpInfo.
        /// </summary>
        private byte[] ReadBulkData(byte type, int numReads) {
            var recvBytes = new byte[64];
            var dataRecvd = new uint[1];

            var msg = my_buff.Get(type);

            while ((msg == null) && (numReads > 0)) {
                try {
                    MPFunctions._MPUSBRead(_mpFunctions.EP1INHandle, recvBytes, 64, dataRecvd, _readTimeout);
                } catch (Exception) {
                    return null;
                }

                if (dataRecvd[0] == 0)
                    break;

                my_buff.Add(recvBytes, (int)dataRecvd[0]);
                msg = my_buff.Get(type);
                numReads--;
            }

            return msg;
        }

        /// <summary>
        /// Returns true whenever _MPUSBWrite returns without throwing, whatever byte count it
        /// reports in dataSent.
        /// </summary>
        private bool WriteBulkData(byte[] bulkData) {
            var sendBytes = bulkData;
            var writeBytes = bulkData.Length;
            var dataSent = new uint[2];

            try {
                MPFunctions._MPUSBWrite(_mpFunctions.EP1OUTHandle, sendBytes, writeBytes, dataSent, _writeTimeout);

            } catch (Exception) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds the packet from the current fields on every call; forceLoadEnabled is ORed into
        /// the enable flag. Sample rate 25, max voltage 1000 and test mode off are fixed here. Load
        /// 2 goes out as 2000, and Load above 4294967 wraps the uint product, since arithmetic is
        /// unchecked by default.
        /// </summary>
        private bool SendSetStatus(bool forceLoadEnabled = false) {
            // always set via the "SetTestMode" packet
                AMP2PCPacketSetTestMode testModePacket = new AMP2PCPacketSetTestMode(_loadEnabled | forceLoadEnabled,    // flag - load enabled/disabled
                                                                                     false,   // flag - test mode enabled/disabled
                                                                                     25,                                                                // default sample rate
                                                                                     Load * 1000,                                                       // load - milamps, not amps, set by app
                                                                                     1000,                                                              // default max voltage - mv
                                                                                     LED1On,                                                            // flag led 1 on
                                                                                     LED2On);                                                           // flag led 2 on

                _nextSetStatus = testModePacket.ToByteArray();
                // send current
                byte[] dummy = new AMP2PCPacketCurrent().ToByteArray();
            
            // The packet must be at least 12 bytes or this loop throws; identical bytes return
            // true with no write, so repeated calls cost nothing.
            var packetsEqual = true;
            for (var i = 0; i < 12; i++) {
                if (_nextSetStatus[i] != _prevSetStatus[i]) {
                    packetsEqual = false;
                }
            }
            if (packetsEqual) return true; //no change, no need to send update
            // The packet is recorded before the write, so after a failed write an identical later
            // call returns true without resending.
            Array.Copy(_nextSetStatus, _prevSetStatus, 12);
            return WriteBulkData(_nextSetStatus);
        }

        /// <summary>
        /// Makes up to three tries, each writing the request and polling for up to 500 ms for a
        /// reply with 0xE4 in byte 0 and 0x46 in byte 2; each poll may itself wait through three
        /// 100 ms reads, so the total can pass 1.5 s.
        /// </summary>
        public bool SendGetConfig() {
            var sw = new Stopwatch();
            sw.Start();
            var getConfigBytes = new byte[4] {
                                                 0xC4,
                                                 0x00,
                                                 0x00,
                                                 0x00
                                             };
            // Places the two ASCII bytes of StartGetConfig at positions 1 and 2, leaving 0xC4
            // first and a zero last.
            Array.Copy(Encoding.ASCII.GetBytes(StartGetConfig), 0, getConfigBytes, 1, 2);

            var recvBytes = new byte[4];

            sw.Reset();
            sw.Start();
            for (var tries = 0; tries < 3; tries++) {
                sw.Reset();
                sw.Start();
                WriteBulkData(getConfigBytes);

                while (sw.ElapsedMilliseconds < 500) {
                    recvBytes = ReadBulkData(0xE4);
                    if ((recvBytes != null) && (recvBytes[0] == 0xE4) && (recvBytes[2] == 0x46)) {
                        // Setting tries past 3 stops the outer loop as well as the inner one.
                        tries = 4; //we got it -- break out of loops
                        break;
                    }
                }
            }
            sw.Stop();
            if ((recvBytes == null) || (recvBytes[0] == 0)) {
                return false;
            } else { //process
                var fwPacket = new AMP2PCPacketSendFW(recvBytes);
                _serialNumber = fwPacket.SerialNumber;
                FwVer[HwVer] = (byte)fwPacket.HwVer;
                FwVer[FwVerMaj] = (byte)fwPacket.FwVerMaj;
                FwVer[FwVerMin] = (byte)fwPacket.FwVerMin;
                // These limits and the sample rate are fixed values, set the same whatever the
                // reply holds.
                MaxVoltage = 55;
                MaxWattage = 750;
                MaxLoad = 160000000;
                SampleRate = 0.5;
            }
            return true;
        }

        // for vendor debug messaging
        public bool SendCustomMessage(byte[] sendVal) {
            return WriteBulkData(sendVal);
        }

        /// <summary>
        /// A single-byte write sent straight to the device, with no reply awaited.
        /// </summary>
        public bool ResetErrorAlarm() {
            var msg = new byte[1] { 0x5B };
            return WriteBulkData(msg);
        }
    }
}

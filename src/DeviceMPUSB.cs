/*
 * Drives a CBA IV unit over the MPUSB bulk endpoints. Open gets the write and read handles for one
 * slot, and SendGetConfig identifies the unit by its serial number and limits; these values are
 * valid only after that exchange. The load, the fast-DAC flag and the fan and LED states are kept
 * in fields and encoded into a set-status packet, which is sent only when its bytes differ from
 * the last one. Incoming bytes go into one receive buffer keyed by message type, from which
 * DataUpdate takes status packets and BulkDataUpdate takes sample packets, under _usbLock.
 */
namespace IXMENEX {
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using FanLEDControl = CBAIVPacketSetStatus.FanLEDControl;

    /// <summary>
    /// Exposed through the CBADevice members; the unit index is fixed, and the serial comes from
    /// the config reply.
    /// </summary>
    internal class DeviceMPUSB : CBADevice {
        public class MPUSBException : Exception {
            public MPUSBException(string message)
                : base(message) {
            }
        }

        #region Constants

        /// <summary>
        /// Passed to every MPUSB open and count call, so only units with this ID are seen.
        /// </summary>
        private const string CBAIVVidPid = "vid_2405&pid_0005";
        private const string PEp = "\\MCHP_EP1";
        /// <summary>
        /// Request byte for the config; the reply type is CBAIVPacketSendConfig.MsgType.
        /// </summary>
        private const byte StartGetConfig = (byte)'C';
        /// <summary>
        /// FwVer[HwVer] holds the hardware ID. With the 0xF0 mask, 0x5X means HR; with the 0xE0
        /// mask, both 0x6X and 0x7X count as CBAV.
        /// </summary>
        private const byte HW_ID_MASK = 0xF0;
        private const byte HW_ID_CBA_HR_REVS = 0x50;
        private const byte HW_ID_CBAV_MASK = 0xE0;
        private const byte HW_ID_CBAV_REVS = 0x60;

        // switch bits, as for the other CBAs
        private const byte SwitchFan = 4;
        /// <summary>
        /// Bit masks tested against switchSelect in SetSwitches; one call can select several
        /// outputs.
        /// </summary>
        private const byte SwitchLED1 = 8;
        private const byte SwitchLED2 = 32;
        private const byte SwitchAll = 255;

        // set status flags
        private const ushort FlagLoadEnabled = 0x0001;
        /// <summary>
        /// Sent only when the test asks for the fast DAC and the unit's firmware has it.
        /// </summary>
        private const ushort FlagFastDac = 0x0002;
        // send status flags
        private const ushort FlagBlownFuse = 0x0040;

        /// <summary>
        /// Indexes into FwVer, which SendGetConfig fills.
        /// </summary>
        private const int HwVer = 0;
        private const int FwVerMaj = 1;
        private const int FwVerMin = 2;
        #endregion

        public uint MinLoad { get; private set; }
        public uint MaxLoad { get; private set; }
        public ushort MaxVoltage { get; private set; }
        public ushort MaxWattage { get; private set; }
        public uint Voltage { get; private set; }
        public uint Detect { get; private set; }
        public bool FanOn { get; private set; }
        public bool LED1On { get; private set; }
        public bool LED2On { get; private set; }
        public bool BlownFuse { get; private set; }
        public bool UnitHasFastDac { get { return unitHasFastDac; } }
        public bool TestNeedsFastDac { set { testNeedsFastDac = value; } }
        public byte[] FwVer = new byte[3];

        private readonly MPFunctions _mpFunctions = new MPFunctions();
        /// <summary>
        /// Shared by all reads; Open clears it, so bytes left over from a previously opened slot
        /// are not parsed.
        /// </summary>
        private readonly DeviceAMP2PC.recv_buffer my_buff = new DeviceAMP2PC.recv_buffer();
        /// <summary>
        /// Restarted whenever a status packet arrives; its elapsed time is the stall measure and
        /// drives the 3 s disconnect.
        /// </summary>
        private readonly Stopwatch _updateIntervalSw = new Stopwatch();
        private readonly object _usbLock = new object();
        /// <summary>
        /// Timeouts in milliseconds, handed to every MPUSB read and write call.
        /// </summary>
        private int _writeTimeout = 100;
        private int _readTimeout = 100;
        /// <summary>
        /// DeviceIndex reports this constant, whichever slot was opened.
        /// </summary>
        private const int Index = 0;
        /// <summary>
        /// Seconds since 1970, assembled from five reply bytes in SendGetConfig.
        /// </summary>
        private ulong _date;
        private uint _serialNumber;
        /// <summary>
        /// Milliseconds since the last status packet, or 0 right after one arrives or when a load
        /// is started from zero.
        /// </summary>
        private double m_PollingStalled;

        private uint _load;
        private bool _loadEnabled;
        private FanLEDControl _fan = FanLEDControl.NoChange;
        private FanLEDControl _led1 = FanLEDControl.NoChange;
        private FanLEDControl _led2 = FanLEDControl.NoChange;
        /// <summary>
        /// Empty, so the first set status always differs and is sent; Open empties it again for
        /// each newly opened slot.
        /// </summary>
        private byte[] _prevSetStatus = new byte[0];
        /// <summary>
        /// Cast to a byte on the wire, so after 255 the unit sees 0.
        /// </summary>
        private uint setPointsSeqNum;

        // have extra fast 5v dac?
        private bool unitHasFastDac;
        private bool testNeedsFastDac;

        private CBAIVPacketSendStatus newPacket;
        public CBAIVPacketSendStatus LatestPacket { get; private set; }
        public CBAIVPacketManySamples LatestSamples { get; private set; }

        /// <summary>
        /// Reading NewPacket clears it, so each status comes back at most once.
        /// </summary>
        public CBAIVPacket NewPacket {
            get {
                var p = newPacket;
                newPacket = null;
                return p;
            }
        }

        /// <summary>
        /// first means no sample sequence number has been seen yet, so no gap can be reported; skip
        /// counts the packets still to drop.
        /// </summary>
        private class BulkDataUpdateScratch {
            public bool first = true;
            public int lastSeq;
            public int skip;
        }
        private readonly BulkDataUpdateScratch m_BulkDataUpdate = new BulkDataUpdateScratch();

        public DeviceMPUSB() {
            Detect = 0;
            Voltage = 0;
            MaxLoad = 0;
        }

        public override bool Connected => _mpFunctions.Attached;

        public override int DeviceIndex => Index;

        public override string DeviceSerial => _serialNumber.ToString(CultureInfo.InvariantCulture);

        /// <summary>
        /// AddSeconds throws when the value is out of range; the epoch is returned instead.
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

        public bool IsCBA_HR() {
            return (FwVer[HwVer] & HW_ID_MASK) == HW_ID_CBA_HR_REVS;
        }

        public bool IsCBAV() {
            return (FwVer[HwVer] & HW_ID_CBAV_MASK) == HW_ID_CBAV_REVS;
        }

        /// <summary>
        /// Keeps the unit whose serial equals deviceSerial, as DeviceAMP2PC.Connect does.
        /// </summary>
        public override void Connect(int deviceId, string deviceSerial) {
            // Each slot is opened and its config read; a serial that does not match closes the
            // slot again. SendGetConfig has to succeed before the comparison, because it sets
            // _serialNumber.
            if (_mpFunctions.Attached)
                return;
            for (int di = 0; di < MPFunctions.MAX_NUM_MPUSB_DEV; di++) {
                if (!Open(di))
                    continue;
                if (SendGetConfig() && _serialNumber == uint.Parse(deviceSerial)) {
                    Program.g_Logger.WriteLine(ErrorLevel.DEBUG1, string.Format("CBA {0} connected()", _serialNumber));
                    // Up to three reads try to fetch a first status, which fills Voltage, Detect
                    // and LatestPacket.
                    DataUpdate(3);
                    return;
                }
                Disconnect();
            }
        }

        /// <summary>
        /// deviceInstance counts only the slots that open, starting at zero.
        /// </summary>
        public void Connect(int deviceInstance) {
            int currIndex = 0;
            if (_mpFunctions.Attached)
                return;
            for (int di = 0; di < MPFunctions.MAX_NUM_MPUSB_DEV; di++) {
                if (!Open(di))
                    continue;
                // Example: when slot 0 fails and slots 1 and 2 open, deviceInstance 1 picks slot
                // 2.
                if (currIndex == deviceInstance) {
                    SendGetConfig();
                    return;
                }
                currIndex++;
                Disconnect();
            }
        }

        private bool Open(int instance) {
            _mpFunctions.EP1OUTHandle = MPFunctions._MPUSBOpen(instance, CBAIVVidPid, PEp, MPFunctions.MP_WRITE, 0);
            _mpFunctions.EP1INHandle = MPFunctions._MPUSBOpen(instance, CBAIVVidPid, PEp, MPFunctions.MP_READ, 0);
            // Both handles must be valid; otherwise the slot is treated as absent.
            if (!_mpFunctions.ValidHandles)
                return false;
            _mpFunctions.Attached = true;
            my_buff.Clear();
            _prevSetStatus = new byte[0];
            return true;
        }

        public override void Disconnect() {
            if (_mpFunctions.Attached) {
                MPFunctions._MPUSBClose(_mpFunctions.EP1OUTHandle);
                MPFunctions._MPUSBClose(_mpFunctions.EP1INHandle);
                _mpFunctions.Attached = false;
                Program.g_Logger.WriteLine(ErrorLevel.INFO, String.Format("CBA {0}: device disconnected", _serialNumber));
            }
        }

        public static int GetDeviceCount() {
            return MPFunctions._MPUSBGetDeviceCount(CBAIVVidPid);
        }

        /// <summary>
        /// Same caching rule as DeviceAMP2PC.GetDevices; throws MPUSBException when no unit is attached.
        /// </summary>
        public static List<ConnectInfo> GetDevices(ref int lastNumDevs, ref List<ConnectInfo> lastList) {
            List<ConnectInfo> devList = new List<ConnectInfo>();
            int numDevices = GetDeviceCount();
            // An unchanged, nonzero count returns the cached list without reconnecting. A count of
            // zero clears the cache and always throws, since zero never takes the cached path.
            if ((numDevices == lastNumDevs) && (numDevices != 0))
                return lastList;
            lastNumDevs = numDevices;

            if (numDevices <= 0) {
                lastList.Clear();
                throw new MPUSBException("No CBA IV Devices Connected");
            }
            for (int i = 0; i < numDevices; i++) {
                // Each unit is opened by its instance index only long enough to read its serial.
                using (DeviceMPUSB tmpDevice = new DeviceMPUSB()) {
                    tmpDevice.Connect(i);
                    devList.Add(new ConnectInfo(i, tmpDevice.DeviceSerial, typeof(DeviceMPUSB)));
                }
            }
            lastList.Clear();
            lastList.AddRange(devList);
            return devList;
        }

        private void SetPollingStalled(double ms) {
            m_PollingStalled = ms;
        }

        public double GetPollingStalled() {
            return m_PollingStalled;
        }

        public override void SetTimeouts(int readTimeout, int writeTimeout) {
            _readTimeout = readTimeout;
            _writeTimeout = writeTimeout;
        }

        public override bool BytesAvailable() {
            return LatestPacket != null;
        }

        public override bool SamplesAvailable() {
            return LatestSamples != null;
        }

        public override CBAPacket ReadState() {
            return LatestPacket;
        }

        public override void SetCurrent(uint load) {
            // Starting from zero load resets the stall measure.
            if (_load == 0)
                SetPollingStalled(0);
            _load = load;
            _loadEnabled = true;
            SendSetStatus();
        }

        public override void StopCurrent() {
            _load = 0;
            _loadEnabled = false;
            SendSetStatus();
        }

        public override void SetManySetpoints(uint[] load) {
            // The last setpoint becomes _load, so a later SendSetStatus keeps the load at that
            // value.
            var packet = new CBAIVPacketManySetpoints((byte)setPointsSeqNum++, load);
            _load = load[load.Length - 1];
            _loadEnabled = true;
            WriteBulkData(packet.ToByteArray());
        }

        public override void resetSetPointSeqNum() {
            setPointsSeqNum = 0;
        }

        /// <summary>
        /// Drops buffered sample packets; the next skip sample packets are dropped as well.
        /// </summary>
        public override void ResetSequence(int skip) {
            // Locked so no read adds packets while the sample state is reset; buffered status
            // messages are kept.
            lock (_usbLock) {
                my_buff.Clear(CBAIVPacketManySamples.MsgType);
                m_BulkDataUpdate.first = true;
                m_BulkDataUpdate.skip = skip;
                LatestSamples = null;
            }
        }

        public override void SwitchOn(byte switchSelect) {
            // Selecting SwitchAll hands every output to firmware control instead of forcing it on.
            SetSwitches(switchSelect, switchSelect == SwitchAll ? FanLEDControl.FirmwareControl : FanLEDControl.On);
        }

        public override void SwitchOff(byte switchSelect) {
            SetSwitches(switchSelect, FanLEDControl.Off);
        }

        public void SwitchFirmwareControl(int switchSelect) {
            SetSwitches((byte)switchSelect, FanLEDControl.FirmwareControl);
        }

        private void SetSwitches(byte switchSelect, FanLEDControl state) {
            if ((switchSelect & SwitchFan) != 0)
                _fan = state;
            if ((switchSelect & SwitchLED1) != 0)
                _led1 = state;
            if ((switchSelect & SwitchLED2) != 0)
                _led2 = state;
            SendSetStatus();
        }

        /// <summary>
        /// Sends the set status again even when it is unchanged; the unit answers with a status.
        /// </summary>
        public bool PingDeviceStatus(bool force) {
            return SendSetStatus(force);
        }

        private bool SendSetStatus(bool force = false) {
            // Example: load enabled, with a fast DAC needed and present, gives flags 0x0003.
            ushort flags = (ushort)((_loadEnabled ? FlagLoadEnabled : 0) | (testNeedsFastDac && unitHasFastDac ? FlagFastDac : 0));
            byte[] next = new CBAIVPacketSetStatus(flags, _load, _fan, _led1, _led2, 0, 0, 0).ToByteArray();
            if (!force && System.Linq.Enumerable.SequenceEqual(next, _prevSetStatus))
                return true; //no change, no need to send update
            // The bytes are recorded before the write, so after a failed write an identical call
            // is still skipped unless force is set.
            _prevSetStatus = next;
            return WriteBulkData(next);
        }

        /// <summary>
        /// Takes one status packet from up to numReads USB reads; sample packets stay buffered for
        /// BulkDataUpdate. No status for 3 s disconnects the unit.
        /// </summary>
        public bool DataUpdate(int numReads) {
            byte[] recvBytes = ReadBulkData(CBAIVPacketSendStatus.MsgType, numReads);
            // Replies shorter than a full status packet are treated as no status.
            if (recvBytes != null && recvBytes.Length >= CBAIVPacketSendStatus.PacketSize) {
                var status = new CBAIVPacketSendStatus(recvBytes);
                Voltage = status.Voltage;
                Detect = status.Detect;
                FanOn = status.Fan == CBAIVPacketSendStatus.FanLEDControl.On;
                LED1On = status.LED1 == CBAIVPacketSendStatus.FanLEDControl.On;
                LED2On = status.LED2 == CBAIVPacketSendStatus.FanLEDControl.On;
                BlownFuse = (status.Flags & FlagBlownFuse) != 0;
                LatestPacket = status;
                newPacket = status;
                _updateIntervalSw.Reset();
                _updateIntervalSw.Start();
                SetPollingStalled(0);
                return true;
            }
            // The elapsed time is recorded even when it stays below the limit, so
            // GetPollingStalled shows the current gap.
            double ms = _updateIntervalSw.ElapsedMilliseconds;
            SetPollingStalled(ms);
            // The global flag turns off the timeout.
            if (!Program.g_DisableCBATimeout && (ms >= 3000)) // no status from the CBA for 3 seconds and we need to disconnect
            {
                Disconnect();
            }
            return false;
        }

        /// <summary>
        /// Takes one sample packet ('m', sequence number at bytes 1-2, ten samples from byte 3)
        /// into LatestSamples. Gaps in the sequence are logged.
        /// </summary>
        public bool BulkDataUpdate(int numReads, EngineMPUSB engine) {
            byte[] recvBytes = ReadBulkData(CBAIVPacketManySamples.MsgType, numReads);
            // Needs two bytes more than PacketSize; shorter sample data is ignored.
            if (recvBytes == null || recvBytes.Length < CBAIVPacketManySamples.PacketSize + 2)
                return false;
            int seq = BitConverter.ToUInt16(recvBytes, 1);
            // The sequence wraps at 16 bits: after lastSeq 65535, seq 0 is expected. With lastSeq
            // 10 and seq 13, (13 - 10 - 1) & 0xFFFF = 2 packets are logged as lost.
            if (!m_BulkDataUpdate.first && seq != ((m_BulkDataUpdate.lastSeq + 1) & 0xFFFF))
                Program.g_Logger.WriteLine(ErrorLevel.DEBUG1, string.Format("CBA {0}: {1} sample packets lost", engine != null ? engine.SerialNumber : _serialNumber, (seq - m_BulkDataUpdate.lastSeq - 1) & 0xFFFF));
            m_BulkDataUpdate.first = false;
            m_BulkDataUpdate.lastSeq = seq;
            // Skipped packets still update the sequence, so gaps after a reset are measured from
            // the last packet received.
            if (m_BulkDataUpdate.skip > 0) {
                m_BulkDataUpdate.skip--;
                return false;
            }
            LatestSamples = new CBAIVPacketManySamples(recvBytes);
            return true;
        }

        /// <summary>
        /// Asks for the config ('C', answered by 'c') up to 3 times, waiting 500 ms for each reply. A reply
        /// without voltage and power limits leaves the base unit's.
        /// </summary>
        public bool SendGetConfig() {
            var sw = new Stopwatch();
            byte[] recvBytes = null;
            // Each try writes the request, then reads one packet at a time until a reply comes,
            // 500 ms pass or the unit disconnects; three tries take about 1.5 s at most.
            for (var tries = 0; tries < 3 && recvBytes == null; tries++) {
                sw.Reset();
                sw.Start();
                WriteBulkData(new byte[] { StartGetConfig });
                while (recvBytes == null && sw.ElapsedMilliseconds < 500 && Connected)
                    recvBytes = ReadBulkData(CBAIVPacketSendConfig.MsgType, 1);
            }
            if (recvBytes == null || recvBytes.Length < CBAIVPacketSendConfig.PacketSize)
                return false;
            var config = new CBAIVPacketSendConfig(recvBytes);
            _serialNumber = config.SerialNumber;
            FwVer[HwVer] = config.HwVer;
            FwVer[FwVerMaj] = config.FwVerMaj;
            FwVer[FwVerMin] = config.FwVerMin;
            MaxLoad = config.MaxLoad;
            MinLoad = config.MinLoad;
            // Default limits from CBAEngine, kept when the reply is shorter than 25 bytes.
            MaxVoltage = (ushort)CBAEngine.m_MaxDeviceVoltageCBA3;
            MaxWattage = (ushort)CBAEngine.MaxDeviceWattage0Amp;
            // as for the charger and cell reader: a 25-byte reply adds the limits and the firmware date
            if (recvBytes.Length >= 25) {
                // Bytes 16-17 hold the voltage limit and 18-19 the wattage limit; bytes 20-24 hold
                // the date as a 40-bit little-endian value.
                MaxVoltage = BitConverter.ToUInt16(recvBytes, 16);
                MaxWattage = BitConverter.ToUInt16(recvBytes, 18);
                _date = 0;
                for (int i = 0; i < 5; i++)
                    _date += (ulong)recvBytes[20 + i] << (8 * i);
            }
            // Example: firmware 4 and minor 2 give 4.2, which is compared with
            // CBA4_VERSION_CUTOFF.
            unitHasFastDac = config.FwVerMaj + config.FwVerMin / 10.0 >= CBAEngine.CBA4_VERSION_CUTOFF;
            return true;
        }

        public bool SendRestartBootloader() {
            // Succeeds only if the write goes through and an acknowledge arrives within 10 reads.
            return WriteBulkData(new CBAIVRestartBootloader().ToByteArray()) && ReadBulkData(CBAIVPacketAck.MsgType, 10) != null;
        }

        /// <summary>
        /// Sends one fragment ('B' and the data) and waits for the unit's acknowledge.
        /// </summary>
        public bool SendBootloaderFragment(byte[] data) {
            var packet = new byte[data.Length + 1];
            packet[0] = CBAIVPacketBootloaderFragment.MsgType;
            Array.Copy(data, 0, packet, 1, data.Length);
            return WriteBulkData(packet) && ReadBulkData(CBAIVPacketAck.MsgType, 10) != null;
        }

        public bool SendResetPic() {
            return WriteBulkData(new CBAIVPacketResetPic().ToByteArray());
        }

        /// <summary>
        /// Buffered messages are checked first, then up to numReads packets of up to 64 bytes are read.
        /// </summary>
        private byte[] ReadBulkData(byte type, int numReads) {
            // One 64-byte buffer is reused for every read in this call; my_buff.Add takes only the
            // bytes actually received.
            var recvBytes = new byte[64];
            var dataRecvd = new uint[1];
            lock (_usbLock) {
                // A message of this type that is already buffered is returned without any USB
                // read.
                var msg = my_buff.Get(type);
                while ((msg == null) && (numReads > 0) && Connected) {
                    dataRecvd[0] = 0;
                    try {
                        // Any exception from the read returns null, even if other messages were
                        // buffered.
                        MPFunctions._MPUSBRead(_mpFunctions.EP1INHandle, recvBytes, 64, dataRecvd, _readTimeout);
                    } catch (Exception) {
                        return null;
                    }
                    // A read that returns nothing ends the loop early, even with reads left.
                    if (dataRecvd[0] == 0)
                        break;
                    my_buff.Add(recvBytes, (int)dataRecvd[0]);
                    msg = my_buff.Get(type);
                    numReads--;
                }
                return msg;
            }
        }

        private bool WriteBulkData(byte[] bulkData) {
            var dataSent = new uint[1];
            if (!Connected)
                return false;
            try {
                // Reports success only when the MPUSB call returns MPUSB_SUCCESS; exceptions count
                // as failure.
                return MPFunctions._MPUSBWrite(_mpFunctions.EP1OUTHandle, bulkData, bulkData.Length, dataSent, _writeTimeout) == MPFunctions.MPUSB_SUCCESS;
            } catch (Exception) {
                return false;
            }
        }
    }
}

/*
 * Decodes fixed-layout USBXpress packets into read-only data and calibration objects. FromBytes
 * picks the class from the first byte. An unknown type is logged as space-separated decimal bytes
 * and returns null, so callers must check for null. Sixteen-bit fields are big-endian in the
 * packet, and on little-endian hosts the shared helpers convert them by reversing the two bytes
 * inside the caller's buffer before reading.
 */
using System;

namespace IXMENEX
{
    internal class USBXpressPacket : CBAPacket
    {
        /// <summary>
        /// The calibration packet's last field occupies bytes 25-26, so 27 bytes hold a whole
        /// packet.
        /// </summary>
        public static int ByteLength = 27;

        public static USBXpressPacket FromBytes(byte[] packet)
        {

            switch (packet[0])
            {
                case USBXpressDataPacket.MsgType:
                    return new USBXpressDataPacket(packet);
                case USBXpressCalibPacket.MsgType:
                    return new USBXpressCalibPacket(packet);
            }

            string msg = "Unknown Packet: ";
            // For bytes 9, 0, 1 the log reads Unknown Packet: 9 0 1 with a trailing space.
            foreach (byte b in packet)
            {
                msg += b + " ";
            }
            Program.g_Logger.WriteLine(msg);
            return null;
        }
        
        /// <summary>
        /// Reads bytes startindex and startindex+1 as big-endian: 0x01 0x02 gives 258. On
        /// little-endian hosts the two bytes are swapped in the caller's array, so each offset must
        /// be decoded only once; a second read of the same offset returns the swapped value.
        /// </summary>
        protected ushort ByteArrayToUInt16(byte[] packet, int startindex)
        {
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(packet, startindex, 2);
            }
            return BitConverter.ToUInt16(packet, startindex);
        }

        /// <summary>
        /// Uses the same in-place swap as ByteArrayToUInt16 but returns a signed value: 0xFF 0xFE
        /// gives -2.
        /// </summary>
        protected short ByteArrayToInt16(byte[] packet, int startindex)
        {
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(packet, startindex, 2);
            }
            return BitConverter.ToInt16(packet, startindex);
        }
    }

    /// <summary>
    /// Three port bytes sit at 1-3, then eight big-endian 16-bit readings at 4-19, so at least 20
    /// bytes are needed.
    /// </summary>
    internal class USBXpressDataPacket : USBXpressPacket
    {
        public const byte MsgType = 0x01;

        private readonly byte _port0;
        public byte Port0 { get { return _port0; } }

        private readonly byte _port1;
        public byte Port1 { get { return _port1; } }

        private readonly byte _port2;
        public byte Port2 { get { return _port2; } }

        private readonly ushort _gateDrive;
        public ushort GateDrive { get { return _gateDrive;  } }

        private readonly ushort _vCurrentSense;
        public ushort VCurrentSense { get { return _vCurrentSense; } }

        private readonly ushort _vBatMed;
        public ushort VBatMed { get { return _vBatMed; } }

        private readonly ushort _vTempInt;
        public ushort VTempInt { get { return _vTempInt; } }

        private readonly ushort _vTempExt;
        public ushort VTempExt { get { return _vTempExt; } }

        private readonly ushort _vAux;
        public ushort VAux { get { return _vAux; } }

        private readonly ushort _vBatLo;
        public ushort VBatLo { get { return _vBatLo; } }

        private readonly ushort _vBatHi;
        public ushort VBatHi { get { return _vBatHi; } }

        /// <summary>
        /// Decodes each offset exactly once, which the in-place byte swap requires.
        /// </summary>
        public USBXpressDataPacket(byte[] packet)
        {
            _port0 = packet[1];
            _port1 = packet[2];
            _port2 = packet[3];
            _gateDrive             = ByteArrayToUInt16(packet, 4);
            _vCurrentSense         = ByteArrayToUInt16(packet, 6);
            _vBatMed               = ByteArrayToUInt16(packet, 8);
            _vTempInt              = ByteArrayToUInt16(packet, 10);
            _vTempExt              = ByteArrayToUInt16(packet, 12);
            _vAux                  = ByteArrayToUInt16(packet, 14);
            _vBatLo                = ByteArrayToUInt16(packet, 16);
            _vBatHi                = ByteArrayToUInt16(packet, 18);
        }

        /// <summary>
        /// Lists only gate drive, current sense, the three battery voltages and internal
        /// temperature, in that order, with a trailing separator; ports, VTempExt and VAux are left
        /// out. This is not an override, since no base type here declares DbgString.
        /// </summary>
        public string DbgString(string separator)
        {
            string ret = "";
            ret += separator + "GateDrive: " + _gateDrive;
            ret += separator + "CurrentSense: " + _vCurrentSense;
            ret += separator + "VBatLo: " + _vBatLo;
            ret += separator + "VBatMed: " + _vBatMed;
            ret += separator + "VBatHi: " + _vBatHi;
            ret += separator + "VTempInt: " + _vTempInt + separator;
            return ret;
        }
    }

    /// <summary>
    /// Serial numbers sit at 1-4, date and time at 5-8 as raw 16-bit values, version bytes at 9-10,
    /// then eight signed big-endian gains and offsets at 11-26.
    /// </summary>
    internal class USBXpressCalibPacket : USBXpressPacket
    {
        public const byte MsgType = 0x02;

        private readonly ushort _serialNumber;
        public ushort SerialNumber { get { return _serialNumber; } }

        private readonly ushort _calibSerialNumber;
        public ushort CalibSerialNumber { get { return _calibSerialNumber; } }

        private readonly ushort _date;
        public ushort Date { get { return _date; } }

        private readonly ushort _time;
        public ushort Time { get { return _time; } }

        private readonly short _loVGain;
        public short LoVGain { get { return _loVGain; } }

        private readonly short _medVGain;
        public short MedVGain { get { return _medVGain; } }

        private readonly short _hiVGain;
        public short HiVGain { get { return _hiVGain; } }

        private readonly short _tempGain;
        public short TempGain { get { return _tempGain; } }

        private readonly short _hiIGain;
        public short HiIGain { get { return _hiIGain; } }

        private readonly short _hiIOffset;
        public short HiIOffset { get { return _hiIOffset; } }

        private readonly short _loIGain;
        public short LoIGain { get { return _loIGain; } }

        private readonly short _loIOffset;
        public short LoIOffset { get { return _loIOffset; } }

        private readonly byte _majorVersion;
        public byte MajorVersion { get { return _majorVersion; } }

        private readonly byte _minorVersion;
        public byte MinorVersion { get { return _minorVersion; } }

        public USBXpressCalibPacket(byte[] packet)
        {
            _serialNumber =     ByteArrayToUInt16(packet, 1);
            _calibSerialNumber= ByteArrayToUInt16(packet, 3);
            _date =             ByteArrayToUInt16(packet, 5);
            _time =             ByteArrayToUInt16(packet, 7);

            // Single bytes are read directly because they need no swap.
            _majorVersion = packet[9];
            _minorVersion = packet[10];

            _loVGain = ByteArrayToInt16(packet, 11);
            _medVGain = ByteArrayToInt16(packet, 13);
            _hiVGain = ByteArrayToInt16(packet, 15);
            _tempGain = ByteArrayToInt16(packet, 17);
            _hiIGain = ByteArrayToInt16(packet, 19);
            _hiIOffset = ByteArrayToInt16(packet, 21);
            _loIGain = ByteArrayToInt16(packet, 23);
            _loIOffset = ByteArrayToInt16(packet, 25);
        }

        /// <summary>
        /// Prints the versions last although they precede the gains in the packet, and ends without
        /// the trailing separator the data packet adds.
        /// </summary>
        public string DbgString(string separator)
        {
            string ret = "";
            ret += separator + "Serial Number: " + _serialNumber;
            ret += separator + "Calibration Serial Number: " + _calibSerialNumber;
            ret += separator + "Date: " + _date;
            ret += separator + "Time: " + _time;
            ret += separator + "LoVGain: " + _loVGain;
            ret += separator + "MedVGain: " + _medVGain;
            ret += separator + "HiVGain: " + _hiVGain;
            ret += separator + "Temperature Gain: " + _tempGain;
            ret += separator + "HiIGain: " + _hiIGain;
            ret += separator + "HiIOffset: " + _hiIOffset;
            ret += separator + "LoIGain: " + _loIGain;
            ret += separator + "LoIOffset: " + _loIOffset;
            ret += separator + "Major version: " + _majorVersion;
            ret += separator + "Minor Version: " + _minorVersion;
            return ret;
        }
    }


}

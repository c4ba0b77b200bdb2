/*
 * Decodes and encodes the IV device's byte packets. FromBytes chooses a packet class from the
 * first byte, hands it the buffer, and throws for an unrecognised type. The set-status packet can
 * be built either from received bytes or from field values. Its ToByteArray writes the fields back
 * at fixed offsets in BitConverter's host byte order, the same order its byte constructor reads
 * with.
 */
using System;

namespace IXMENEX
{
    internal class CBAIVPacket : CBAPacket
    {
        /// <summary>
        /// An empty array throws IndexOutOfRangeException before dispatch; the reset and
        /// restart-bootloader types are built without the buffer.
        /// </summary>
        public static CBAIVPacket FromBytes(byte[] packet)
        {
            switch (packet[0])
            {
                case CBAIVPacketSetStatus.MsgType:
                    return new CBAIVPacketSetStatus(packet);
                case CBAIVPacketSendStatus.MsgType:
                    return new CBAIVPacketSendStatus(packet);
                case CBAIVPacketCalibratePosition.MsgType:
                    return new CBAIVPacketCalibratePosition(packet);
                case CBAIVPacketBootloaderFragment.MsgType:
                    return new CBAIVPacketBootloaderFragment(packet);
                case CBAIVPacketAck.MsgType:
                    return new CBAIVPacketAck(packet);
                case CBAIVPacketResetPic.MsgType:
                    return new CBAIVPacketResetPic();
                case CBAIVRestartBootloader.MsgType:
                    return new CBAIVRestartBootloader();
                case CBAIVPacketManySamples.MsgType:
                    return new CBAIVPacketManySamples(packet);
                default:
                    // Unlike USBXpressPacket.FromBytes, an unknown type throws here rather than
                    // returning null.
                    throw new ApplicationException("Unknown packet");
            }
        }
        
        /// <summary>
        /// The base returns null; subclasses that override it supply the text.
        /// </summary>
        public virtual string DbgString(string separator)
        {
            return null;
        }
    }

    /// <summary>
    /// Layout (16 bytes): type at 0, flags at 1-2, load at 3-6, fan at 7, LED1 at 8, LED2 at 9,
    /// IOTRIS at 10, IOPORT at 11, Vstop at 12-15; 18 bytes when a sample rate is given, at 16-17.
    /// </summary>
    internal class CBAIVPacketSetStatus : CBAIVPacket
    {
        /// <summary>
        /// Matches the first byte written by ToByteArray and the case that selects this class in
        /// FromBytes.
        /// </summary>
        public const byte MsgType = 0x53;

        private const byte PacketSize = 0x10;
        
        private const byte BPosSetStatusFlags = 0x01;
        private const byte BPosSetStatusLoad = 0x03;
        private const byte BPosSetStatusFan = 0x07;
        private const byte BPosSetStatusLED1 = 0x08;
        private const byte BPosSetStatusLED2 = 0x09;
        private const byte BPosSetStatusIotris = 0x0A;
        private const byte BPosSetStatusIoport = 0x0B;
        private const byte BPosSetStatusVstop = 0x0C;
        private const byte BPosSetStatusSampleRate = 0x10;

        public const byte ValFanLEDNoChange = 0x00;
        public const byte ValFanLEDFirmwareControl = 0x01;
        public const byte ValFanLEDOff = 0x02;
        public const byte ValFanLEDOn = 0x03;

        public const byte PosFanLEDOn = 0x07;

        /// <summary>
        /// Needs at least 16 bytes. The sample rate is never read here, so SampleRate stays 0 and
        /// ToByteArray re-encodes such a packet as 16 bytes.
        /// </summary>
        public CBAIVPacketSetStatus(byte[] packet)
        {
            Flags = BitConverter.ToUInt16(packet, 1);

            Load = BitConverter.ToUInt32(packet, 3);
            _fan = packet[7];
            _led1 = packet[8];
            _led2 = packet[9];
            IOTRIS = packet[10];
            IOPORT = packet[11];
            Vstop = BitConverter.ToUInt32(packet, 12);
        }

        /// <summary>
        /// Casting a received byte outside 0-3 gives an enum value with no name, and the raw byte
        /// is kept unchanged.
        /// </summary>
        public enum FanLEDControl: byte
        {
            NoChange = ValFanLEDNoChange,
            FirmwareControl = ValFanLEDFirmwareControl,
            Off = ValFanLEDOff,
            On = ValFanLEDOn
        }


        public ushort Flags { get; private set; }

        public uint Load { get; private set; }

        private readonly byte _fan;
        public FanLEDControl Fan
        {
            get { return (FanLEDControl) _fan; }
        }

        private readonly byte _led1;
        public FanLEDControl LED1
        {
            get { return (FanLEDControl) _led1; }
        }

        private readonly byte _led2;
        public FanLEDControl LED2
        {
            get { return (FanLEDControl) _led2; }
        }

        public byte IOTRIS { get; private set; }
        public byte IOPORT { get; private set; } 

        public uint Vstop { get; private set; }

        public ushort SampleRate { get; private set; }

        /// <summary>
        /// Leaves SampleRate at 0, so the packet is encoded without its two trailing bytes.
        /// </summary>
        public CBAIVPacketSetStatus(ushort flags, uint load, FanLEDControl fan, FanLEDControl led1, FanLEDControl led2, byte iotris, byte ioport, uint vstop)
        {
            Flags = flags;
            Load = load;
            _fan = (byte)fan;
            _led1 = (byte) led1;
            _led2 = (byte) led2;
            IOTRIS = iotris;
            IOPORT = ioport;
            Vstop = vstop;
        }

        /// <summary>
        /// A sampleRate of 0 gives the same 16-byte packet as the shorter constructor.
        /// </summary>
        public CBAIVPacketSetStatus(ushort flags, uint load, FanLEDControl fan, FanLEDControl led1, FanLEDControl led2, byte iotris, byte ioport, uint vstop, ushort sampleRate)
        {
            Flags = flags;
            Load = load;
            _fan = (byte)fan;
            _led1 = (byte)led1;
            _led2 = (byte)led2;
            IOTRIS = iotris;
            IOPORT = ioport;
            Vstop = vstop;
            SampleRate = sampleRate;
        }

        /// <summary>
        /// Unwritten bytes stay zero. Multi-byte fields come out in host order: a Load of 0x0102 on
        /// a little-endian machine writes 02 01 00 00 at bytes 3-6.
        /// </summary>
        public byte[] ToByteArray()
        {
            // A sample rate, when one was given, follows Vstop at bytes 16-17.
            var packet = new byte[SampleRate != 0 ? BPosSetStatusSampleRate + sizeof(ushort) : PacketSize];
            packet[0] = MsgType;
            byte[] loadBytesArray = BitConverter.GetBytes(Load);
            for (int i = 0; i < loadBytesArray.Length; i++)
            {
                packet[BPosSetStatusLoad + i] = loadBytesArray[i];
            }
            

            // The scratch array is reused, and each loop takes its length from the latest GetBytes
            // result: 2 for Flags and SampleRate, 4 for Load and Vstop.
            loadBytesArray = BitConverter.GetBytes(Flags);
            for (int i = 0; i < loadBytesArray.Length; i++)
            {
                packet[BPosSetStatusFlags + i] = loadBytesArray[i];
            }

            //fan
            packet[BPosSetStatusFan] = _fan;

            //led1
            packet[BPosSetStatusLED1] = _led1;

            //led2
            packet[BPosSetStatusLED2] = _led2;

            //iotris
            packet[BPosSetStatusIotris] = IOTRIS;

            //ioport
            packet[BPosSetStatusIoport] = IOPORT;

            //vstop
            loadBytesArray = BitConverter.GetBytes(Vstop);
            for (int i = 0; i < loadBytesArray.Length; i++)
            {
                packet[BPosSetStatusVstop + i] = loadBytesArray[i];
            }

            //sample rate
            if (SampleRate != 0)
            {
                loadBytesArray = BitConverter.GetBytes(SampleRate);
                for (int i = 0; i < loadBytesArray.Length; i++)
                {
                    packet[BPosSetStatusSampleRate + i] = loadBytesArray[i];
                }
            }

            return packet;
        }

        /// <summary>
        /// Prints hex values with Load first and a trailing separator; SampleRate is not included.
        /// </summary>
        public override string DbgString(string separator)
        {
            string s = "";
            s += "Load: " + Load.ToString("X");
            s += separator + "Flags: " + Flags.ToString("X");
            s += separator + "Fan: " + _fan.ToString("X");
            s += separator + "LED1: " + _led1.ToString("X");
            s += separator + "LED2: " + _led2.ToString("X");
            s += separator + "IOTRIS: " + IOTRIS.ToString("X");
            s += separator + "IOPORT: " + IOPORT.ToString("X");
            s += separator + "VSTOP: " + Vstop.ToString("X") + separator;

            return s;
        }
    }
}

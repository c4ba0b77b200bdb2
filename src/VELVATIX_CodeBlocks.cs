 /*
  * Builds and parses the packets sent over a serial link with two kinds of device. Binary packets
  * derived from CBAIVPacket put each field at a fixed byte offset after a one-byte message type.
  * The AMP2PCPacket family starts with a command byte, followed either by ASCII text with
  * fixed-width digit fields or by binary fields. Most classes have two constructors: one reads a
  * received byte array, the other takes field values. ToByteArray turns the fields back into wire
  * bytes, and DbgString gives a text line for logging. AMP2PCPacket.FromBytes looks at a received
  * array and chooses which subclass to build. Field values are set only in constructors, and no
  * state is shared between packets.
  */
 using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace IXMENEX
{
    #region Class to handle CBAIV and CBASV (Type 5) command packets

    /// <summary>
    /// The CBA can send a status request to the PC at 1Hz.  The status request from the CBA contains
    /// all of the information required by this application.  The byte definitions of the message are
    /// contained in core_cbaivcldriver.h
    /// </summary>
    class CBAIVPacketSendStatus : CBAIVPacket
    {
        /// <summary>
        /// The first byte of every status packet. ToByteArray writes the literal 115, which is the
        /// ASCII code of 's', so both give the same byte.
        /// </summary>
        public const byte MsgType = (byte)('s'); 
        /// <summary>
        /// The parsing constructor reads up to offset 31, so a received array must hold at least 32
        /// bytes. ToByteArray always returns exactly 32 bytes.
        /// </summary>
        public const byte PacketSize = 32;              // 1 indexed

        /// <summary>
        /// These values match the ValFanLED constants below. A received byte outside 0..3 still
        /// casts to this enum without error; it just has no named member.
        /// </summary>
        public enum FanLEDControl : byte
        {
            NoChange = 0,
            FirmwareControl = 1,
            Off = 2,
            On = 3
        };

        public ushort Flags { get; private set; }
        public uint Load { get; private set; }
        /// <summary>
        /// The cast is done on every read from the raw byte stored by either constructor.
        /// ToByteArray and DbgString use the raw byte, not the enum.
        /// </summary>
        public FanLEDControl Fan 
        { 
            get
            {
                return ((FanLEDControl)_fan);
            }
        }
        public FanLEDControl LED1
        {
            get
            {
                return ((FanLEDControl)_led1);
            }
        }
        public FanLEDControl LED2
        {
            get
            {
                return ((FanLEDControl)_led2);
            }
        }
        public byte IOTRIS { get; private set; }
        public byte IOPORT { get; private set; }
        /// <summary>
        /// Stored as int, but the wire holds signed 16-bit values. Both constructors only store
        /// values that fit in Int16.
        /// </summary>
        public int IntTemp { get; private set; }
        public int ExtTemp { get; private set; }
        public uint Detect { get; private set; }
        public uint Voltage { get; private set; }

        public const byte ValFanLEDNoChange = 0x00;
        public const byte ValFanLEDFirmwareControl = 0x01;
        public const byte ValFanLEDOff = 0x02;
        public const byte ValFanLEDOn = 0x03;
        public const byte PosFanLEDOn = 0x07;

        /// <summary>
        /// Raw wire bytes for the fan and the two LEDs; the Fan, LED1 and LED2 properties expose
        /// them as FanLEDControl.
        /// </summary>
        readonly byte _fan;
        readonly byte _led1;
        readonly byte _led2;
        readonly byte _blownfuse;
        readonly UInt32 _vstop;
        readonly UInt32 _time;

        /// <summary>
        /// Byte offsets of each field; byte 0 holds the message type. Fields are packed with no
        /// gaps: flags 1-2, load 3-6, the fan, LED and IO bytes 7-11, temperatures 12-13 and 14-15,
        /// detect 16-19, voltage 20-23, vstop 24-27, time 28-31.
        /// </summary>
        const byte BPosSendStatusFlags = 1;
        const byte BPosSendStatusLoad = 3;
        const byte BPosSendStatusFan = 7;
        const byte BPosSendStatusLED1 = 8;
        const byte BPosSendStatusLED2 = 9;
        const byte BPosSendStatusIOTRIS = 10;
        const byte BPosSendStatusIOPORT = 11;
        const byte BPosSendStatusIntTemperature = 12;
        const byte BPosSendStatusExtTemperature = 14;
        const byte BPosSendStatusDetect = 16;
        const byte BPosSendStatusVoltage = 20;
        const byte BPosSendStatusVStop = 24;
        const byte BPosSendStatusTime = 28;

        /// <summary>
        /// Constructor for the response packet (from CBA to PC)
        /// </summary>
        /// <param name="packet"></param>
        public CBAIVPacketSendStatus(byte[] packet) : base()
        {
            // BitConverter reads multi-byte values in the host's byte order (little-endian on
            // x86/x64). The parsing therefore assumes the sender used the same order.
            Flags = BitConverter.ToUInt16(packet, BPosSendStatusFlags);
            Load = BitConverter.ToUInt32(packet, BPosSendStatusLoad);
            _fan = packet[BPosSendStatusFan];
            _led1 = packet[BPosSendStatusLED1];
            _led2 = packet[BPosSendStatusLED2];
            IOTRIS = packet[BPosSendStatusIOTRIS];
            IOPORT = packet[BPosSendStatusIOPORT];
            // ToInt16 sign-extends into the int property, so the wire bytes 0xFB 0xFF give -5.
            IntTemp = BitConverter.ToInt16(packet, BPosSendStatusIntTemperature);
            ExtTemp = BitConverter.ToInt16(packet, BPosSendStatusExtTemperature);
            Detect = BitConverter.ToUInt32(packet, BPosSendStatusDetect);
            Voltage = BitConverter.ToUInt32(packet, BPosSendStatusVoltage);
            _time = BitConverter.ToUInt32(packet, BPosSendStatusTime);

            _vstop = BitConverter.ToUInt32(packet, BPosSendStatusVStop);
        }

        /// <summary>
        /// Constructor the simulation packet (from original PC to PC from CBA)
        /// </summary>
        /// <param name="packet"></param>
        public CBAIVPacketSendStatus(UInt16 flags, UInt32 load, FanLEDControl fan,
            FanLEDControl led1, FanLEDControl led2, byte iotris, byte ioport,
            Int16 extTemp, Int16 intTemp, UInt32 detect, UInt32 voltage, UInt32 vStop, UInt32 time)
            : base()
        {
            // Used to build a packet from values for simulation. The signature takes extTemp
            // before intTemp, and each is stored in its matching property, so callers must pass
            // the two temperatures in that order.
            Flags = flags;
            Load = load;
            _fan = (byte)fan;
            _led1 = (byte)led1;
            _led2 = (byte)led2;
            IOTRIS = iotris;
            IOPORT = ioport;
            IntTemp = intTemp;
            ExtTemp = extTemp;
            Detect = detect;
            Voltage = voltage;
            _vstop = vStop;
            _time = time;
        }

        public byte[] ToByteArray()
        {
            byte[] packet = new byte[32];

            // 115 is ASCII 's', the same value as MsgType.
            packet[0] = (byte)(115);      // COMMAND denoting status being sent
            byte[] w = BitConverter.GetBytes(Flags);
            for (int i = 0; i < w.Length; i++)
                packet[BPosSendStatusFlags+i] = w[i];

            w = BitConverter.GetBytes(Load);
            for (int i = 0; i < w.Length; i++)
                packet[BPosSendStatusLoad+i] = w[i];

            packet[BPosSendStatusFan] = _fan;
            packet[BPosSendStatusLED1] = _led1;
            packet[BPosSendStatusLED2] = _led2;
            packet[BPosSendStatusIOTRIS] = IOTRIS;
            packet[BPosSendStatusIOPORT] = IOPORT;

            // IntTemp is an int, so GetBytes returns four bytes and this loop writes offsets
            // 12-15. The ExtTemp write below then overwrites 14-15, and the Detect write
            // overwrites 16-17. On a little-endian host each slot keeps the low 16 bits of its
            // value: -5 leaves 0xFB 0xFF at 12-13, which the parsing constructor reads back as -5.
            // This order of writes must be kept.
            w = BitConverter.GetBytes(IntTemp);
            for (int i = 0; i < w.Length; i++)
                packet[BPosSendStatusIntTemperature+i] = w[i];

            w = BitConverter.GetBytes(ExtTemp);
            for (int i = 0; i < w.Length; i++)
                packet[BPosSendStatusExtTemperature+i] = w[i];

            w = BitConverter.GetBytes(Detect);
            for (int i = 0; i < w.Length; i++)
                packet[BPosSendStatusDetect+i] = w[i];

            w = BitConverter.GetBytes(Voltage);
            for (int i = 0; i < w.Length; i++)
                packet[BPosSendStatusVoltage+i] = w[i];

            // Time (offsets 28-31) and VStop (offsets 24-27) do not overlap, so these two writes
            // can go in either order.
            w = BitConverter.GetBytes(_time);
            for (int i = 0; i < w.Length; i++)
                packet[BPosSendStatusTime+i] = w[i];

            w = BitConverter.GetBytes(_vstop);
            for (int i = 0; i < w.Length; i++)
                packet[BPosSendStatusVStop+i] = w[i];

            return packet;
        }



        /// <summary>
        /// Flags and load are printed in decimal, and fan and LEDs as raw bytes. VStop and Time are
        /// not printed. The IOPORT entry adds an extra separator before the temperature entries.
        /// </summary>
        public override string DbgString(string separator)
        {
            string dbg = "";
            dbg += separator + "Load: " + Load.ToString();
            dbg += separator + "Flags: " + Flags.ToString();
            dbg += separator + "Fan: " + _fan.ToString();
            dbg += separator + "LED1: " + _led1.ToString();
            dbg += separator + "LED2: " + _led2.ToString();
            dbg += separator + "IOTRIS: " + IOTRIS.ToString();
            dbg += separator + "IOPORT: " + IOPORT.ToString()+separator;
            dbg += separator + " Int_Temp: " + IntTemp.ToString();
            dbg += separator + " Ext_Temp: " + ExtTemp.ToString();
            dbg += separator + " Detect_current: " + Detect.ToString();
            dbg += separator + " Voltage: " + Voltage.ToString();
            return dbg;
        }
    }

    /// <summary>
    /// This response packet is sent at 10Hz, and contains 10 individual load and vstop samples.
    /// </summary>
    class CBAIVPacketManySamples : CBAIVPacket
    {
        const byte _SAMPLESIZE = 4;      // size in bytes of an individual sample
        /// <summary>
        /// Ten samples, allocated when the object is created. The array constructor replaces this
        /// array with the caller's array.
        /// </summary>
        readonly UInt32[] _samples = new UInt32[10];

        public const byte MsgType = (byte)('m');
        /// <summary>
        /// 41 bytes: one type byte plus ten 4-byte samples.
        /// </summary>
        public const byte PacketSize = 10 * _SAMPLESIZE + 1;       // 1 indexed

        /// <summary>
        /// Remaining constructors for the CBAIVPacketManySamples class
        /// </summary>
        /// <param name="packet"></param>
        public CBAIVPacketManySamples(byte[] packet)
            : base()
        {
            // Sample i is read from offsets 3+4i to 6+4i. The last read ends at offset 42, so the
            // received array must hold at least 43 bytes, or BitConverter throws.
            for (int i = 0; i < 10; i++)
            {
                _samples[i] = BitConverter.ToUInt32(packet, i * _SAMPLESIZE + 3);
            }
        }

        public CBAIVPacketManySamples(UInt32[] samples)
            : base()
        {
            // Keeps the caller's array instead of copying it, so later changes made by the caller
            // show up in Samples and ToByteArray. ToByteArray and DbgString read indexes 0..9, so
            // the array needs at least ten entries.
            _samples = samples;
        }
        /// <summary>
        /// Formats the message type within the packet itself
        /// </summary>
        /// <returns></returns>
        public byte[] ToByteArray()
        {

            // encode data bytes
            byte[] packet = new byte[PacketSize];

            // 109 is ASCII 'm', the same value as MsgType. Sample j goes to offsets 1+4j to 4+4j,
            // which fills the 41-byte array exactly.
            packet[0] = (byte)(109);
            for (int j = 0; j < 10; j++)
            {
                byte[] w = BitConverter.GetBytes(_samples[j]);
                for (int i = 0; i < w.Length; i++)
                    packet[j * _SAMPLESIZE + i + 1] = w[i];
            }

            return packet;

        }



        public override string DbgString(string separator)
        {
            string dbg = "";
            for (int i = 0; i < 10; i++)
            {
                dbg += separator + "Sample" + i.ToString() + ": " + _samples[i].ToString();
            }
            return dbg;

        }

        /// <summary>
        /// Returns the internal array itself, not a copy, so callers can change the packet's
        /// samples through it.
        /// </summary>
        public UInt32[] Samples
        {
            get { return _samples; }
        }

        /// <summary>
        /// Throws IndexOutOfRangeException when sample_num is past the end of the array (10 or more
        /// for a parsed packet).
        /// </summary>
        public UInt32 Sample(UInt32 sample_num)
        {
            return _samples[sample_num];
        }

        
    }

    /// <summary>
    /// This message is sent for setpoint discrete sampling.  
    /// Main difference between the Track Unit and Array Track 
    /// is that the array track never takes samples continuously
    /// </summary>
    class CBAIVPacketManySetpoints : CBAIVPacket
    {
        const byte _SETPOINTSIZE = 4;      // size in bytes of an individual setpoint
        /// <summary>
        /// Private; set only by the constructors and written to byte 1.
        /// </summary>
        byte sequence_num { get; set; }        // allows the CBA to check that no setpoints were missed
        readonly UInt32[] _setpoints = new UInt32[10];

        public const byte MsgType = (byte)('}');
        /// <summary>
        /// 42 bytes: the type byte, the sequence byte, then ten 4-byte setpoints.
        /// </summary>
        public const byte PacketSize = 10 * _SETPOINTSIZE + 2;       // 1 indexed
       

        /// <summary>
        /// Constructors for the CBAIVPacketManySetpoints class
        /// </summary>
        /// <param name="packet"></param>
        public CBAIVPacketManySetpoints(byte[] packet)
            : base()
        {
            // The sequence number is byte 1. Setpoint i is taken from bytes 2+4i..5+4i, so
            // the array must hold at least 42 bytes.
            sequence_num = packet[1];
            for (int i = 0; i < 10; i++)
                _setpoints[i] = BitConverter.ToUInt32(packet, i * 4 + 2);
        }

        public CBAIVPacketManySetpoints(byte sequenceNum, UInt32[] setpoints)
            : base()
        {
            // Keeps the caller's array, as CBAIVPacketManySamples does. ToByteArray reads entries
            // 0..9, so the array needs at least ten.
            sequence_num = sequenceNum;
            _setpoints = setpoints;
        }

        public byte[] ToByteArray()
        {
            // encode data bytes
            byte[] packet = new byte[PacketSize];  // always 42

            // Setpoint j goes to offsets 2+4j to 5+4j, the same offsets the parsing constructor
            // reads. Output from this method therefore parses back to the same sequence number and
            // setpoints.
            packet[0] = MsgType;
            packet[1] = sequence_num;
            for (int j = 0; j < 10; j++)
            {
                byte[] w = BitConverter.GetBytes(_setpoints[j]);
                for (int i = 0; i < w.Length; i++)
                    packet[j * 4 + i + 2] = w[i];
            }

            return packet;
        }

        public override string DbgString(string separator)
        {
            string dbg = "";
            for (int i = 0; i < 10; i++)
            {
                dbg += separator + "Setpoints" + i.ToString() + ": " + _setpoints[i].ToString();
            }
            return dbg;

        }

        public UInt32[] Setpoints
        {
            get { return _setpoints; }
        }
    }
    #endregion

    #region CBAIV command (type 4) Packet

    class CBAIVPacketCalibratePosition : CBAIVPacket
    {
        /// <summary>
        /// Offsets: the index byte follows the type byte, and the 4-byte value starts at offset 2.
        /// </summary>
        const byte BPosCalPosIdx = 1;
        const byte BPosCalPosValue = 2;

        public const byte MsgType = (byte)('L');
        /// <summary>
        /// 8 bytes: type, index, four value bytes, checksum, and the complement of the checksum.
        /// </summary>
        public const byte PacketSize = 8;

        /// <summary>
        /// Constructor of the CBAIVPacketCalibratePosition class from a received packet
        /// </summary>
        /// <param name="packet"></param>
        public CBAIVPacketCalibratePosition(byte[] packet)
            : base()
        {
            // Reads only the index and the value, so the array needs at least 6 bytes. Bytes 6 and
            // 7 are not looked at here.
            IDX = packet[BPosCalPosIdx];
            Value = BitConverter.ToUInt32(packet, BPosCalPosValue);
        }

        /// <summary>
        /// Constructor used to build a calibrate position packet to send
        /// </summary>
        /// <param name="idx"></param>
        /// <param name="value"></param>
        public CBAIVPacketCalibratePosition(byte idx, UInt32 value)
            : base()
        {
            IDX = idx;   // position index
            Value = value;    // position value
        }

        /// <summary>
        /// Method to form this packet to send over serial line
        /// </summary>
        public byte[] ToByteArray()
        {
            // encode data bytes
            byte[] packet = new byte[PacketSize];  // always 8

            packet[0] = (byte)(MsgType);
            packet[1] = IDX;

            byte[] w = BitConverter.GetBytes(Value);
            // The checksum is the XOR of bytes 0-5 (type, index and the four value bytes), and
            // byte 7 is its bitwise complement, so bytes 6 and 7 always XOR to 0xFF. Example: 'L'
            // is 0x4C, so index 1 and value 0 give checksum 0x4C^0x01 = 0x4D and byte 7 = 0xB2.
            byte checksum = (byte)(MsgType ^ IDX);

            for (int i = 0; i < 4; i++)
            {
                packet[2 + i] = w[i];
                checksum ^= w[i];
            }

            packet[6] = checksum;
            // The cast back to byte is needed because ~ applied to a byte gives an int.
            packet[7] = (byte)~checksum;

            return packet;
        }

        public byte IDX
        {
            get;
            private set;
        }

        public UInt32 Value
        {
            get;
            private set;
        }

        /// <summary>
        /// Builds the bytes again with ToByteArray and prints each one in hex without zero padding,
        /// so 0x0A appears as "A". The delimiter goes only between bytes, not after the last one.
        /// </summary>
        public override string DbgString(string delimiter)
        {
            string s = "";
            s += "Calibrate Position packet: ";
            byte[] packet = ToByteArray();
            for (int i = 0; i < packet.Length - 1; i++)
                s += packet[i].ToString("X") + delimiter;
            s += packet[packet.Length - 1].ToString("X");

            return s;
        }


    }



    #endregion Command packets from PC to CBA


    /// <summary>
    /// Acknowledge packet from the CBA, carrying a payload
    /// </summary>
    class CBAIVPacketAck : CBAIVPacket
    {
        /// <summary>
        /// The bytes between the type byte and the last byte of the received packet.
        /// </summary>
        readonly byte[] _payload;

        public const byte MsgType = (byte)('a');
       

        /// <summary>
        /// Constructor for the CBAIVPacketAck class
        /// </summary>
        /// <param name="packet"></param>
        public CBAIVPacketAck(byte[] packet)
            : base()
        {
            // GetUpperBound(0) is Length-1, so the payload is Length-2 bytes long and the loop
            // copies bytes 1 to Length-2. This drops the type byte and the final byte: a 6-byte
            // packet gives a 4-byte payload from bytes 1-4. A 2-byte packet gives an empty
            // payload, and a shorter array gives a negative size and throws.
            _payload = new byte[packet.GetUpperBound(0) - 1];
            for (int i = 1; i < packet.GetUpperBound(0); i++)
                _payload[i-1] = packet[i];
        }

        /// <summary>
        /// Returns the internal array, not a copy.
        /// </summary>
        public byte[] Payload
        {
            get { return _payload; }
        }
    }




   
    /// <summary>
    /// Configuration packet of the CBA, holding the hardware and firmware versions,
    /// the serial number and the load limits.
    /// </summary>
    class CBAIVPacketSendConfig : CBAIVPacket
    {
        public const byte MsgType = (byte)('c');
        /// <summary>
        /// 16 bytes: type, three version bytes, then serial number, maximum load and minimum load
        /// at 4 bytes each.
        /// </summary>
        public const byte PacketSize = 16;      // 1 indexed

        public byte HwVer { get; private set; }
        public byte FwVerMaj { get; private set; }
        public byte FwVerMin { get; private set; }
        public UInt32 SerialNumber { get; private set; }
        public UInt32 MaxLoad { get; private set; }
        public UInt32 MinLoad { get; private set; }


        const byte BPosSendConfigHwVer = 1;
        const byte BPosSendConfigFwVerMaj = 2;
        const byte BPosSendConfigFwVerMin = 3;
        const byte BPosSendConfigSerial = 4;
        const byte BPosSendConfigMaxLoad = 8;
        const byte BPosSendConfigMinLoad = 12;


        /// <summary>
        /// Constructor for the response packet (from CBA to PC)
        /// </summary>
        /// <param name="packet"></param>
        public CBAIVPacketSendConfig(byte[] packet)
            : base()
        {
            // Needs at least 16 bytes, since MinLoad ends at offset 15. Multi-byte fields use the
            // host's byte order.
            HwVer = packet[BPosSendConfigHwVer];
            FwVerMaj = packet[BPosSendConfigFwVerMaj];
            FwVerMin = packet[BPosSendConfigFwVerMin];
            SerialNumber = BitConverter.ToUInt32(packet, BPosSendConfigSerial);
            MaxLoad = BitConverter.ToUInt32(packet, BPosSendConfigMaxLoad);
            MinLoad = BitConverter.ToUInt32(packet, BPosSendConfigMinLoad);
        }

        /// <summary>
        /// Constructor the simulation packet (from original PC to PC from CBA)
        /// </summary>
        public CBAIVPacketSendConfig(byte hwVer, byte fwVerMaj, byte fwVerMin, UInt32 serialNumber, UInt32 maxLoad, UInt32 minLoad)
            : base()
        {
            HwVer = hwVer;
            FwVerMaj = fwVerMaj;
            FwVerMin = fwVerMin;
            SerialNumber = serialNumber;
            MaxLoad = maxLoad;
            MinLoad = minLoad;

        }

        public byte[] ToByteArray()
        {
            // Writes the same offsets the parsing constructor reads, so the output parses back to
            // equal values.
            byte[] packet = new byte[16];

            packet[0] = MsgType;
            packet[BPosSendConfigHwVer] = HwVer;
            packet[BPosSendConfigFwVerMaj] = FwVerMaj;
            packet[BPosSendConfigFwVerMin] = FwVerMin;

            byte[] w = BitConverter.GetBytes(SerialNumber);
            for (int i = 0; i < w.Length; i++)
                packet[BPosSendConfigSerial+i] = w[i];

            w = BitConverter.GetBytes(MaxLoad);
            for (int i = 0; i < w.Length; i++)
                packet[BPosSendConfigMaxLoad+i] = w[i];
           
            w = BitConverter.GetBytes(MinLoad);
            for (int i = 0; i < w.Length; i++)
                packet[BPosSendConfigMinLoad + i] = w[i];
        
            return packet;
        }



        /// <summary>
        /// Prints every field in decimal, each entry preceded by the separator.
        /// </summary>
        public override string DbgString(string separator)
        {
            string dbg = "";
            dbg += separator + " hwVer: " + HwVer.ToString();
            dbg += separator + " FW_VER_MAJ: " + FwVerMaj.ToString();
            dbg += separator + " FW_VER_MIN: " + FwVerMin.ToString();
            dbg += separator + " Serial_Number: " + SerialNumber.ToString();
            dbg += separator + " MAX_LOAD: " + MaxLoad.ToString();
            dbg += separator + " MIN_LOAD: " + MinLoad.ToString();
            return dbg;
        }
    }


    /// <summary>
    /// Bootloader fragment packet from the CBA
    /// </summary>
    class CBAIVPacketBootloaderFragment : CBAIVPacket
    {
        /// <summary>
        /// Holds the bytes between the type byte and the last byte, cut out as CBAIVPacketAck does.
        /// </summary>
        readonly byte[] _fragment;

        public const byte MsgType = (byte)('B');


        /// <summary>
        /// Constructor for the CBAIVPacketBootloaderFragment class
        /// </summary>
        /// <param name="packet"></param>
        public CBAIVPacketBootloaderFragment(byte[] packet)
            : base()
        {
            // Same length rule as CBAIVPacketAck: Length-2 bytes copied from bytes 1 to Length-2.
            // The loop writes through Fragment, which returns this same array, so the copy lands
            // in _fragment.
            _fragment = new byte[packet.GetUpperBound(0) - 1];
            for (int i = 1; i < packet.GetUpperBound(0); i++)
                Fragment[i - 1] = packet[i];
        }

        public byte[] Fragment
        {
            get { return _fragment; }
        }
    }



    /// <summary>
    /// This message is sent to the CBA to reset the PIC
    /// </summary>
    class CBAIVPacketResetPic : CBAIVPacket
    {
        public const byte MsgType = (byte)('R');

        public byte[] ToByteArray()
        {
            // A one-byte packet with only the type byte and no checksum.
            byte[] packet = new byte[1];

            packet[0] = MsgType;

            return packet;
        }


    }



    /// <summary>
    /// This message is sent to the CBA to restart the bootloader
    /// </summary>
    class CBAIVRestartBootloader : CBAIVPacket
    {
        public const byte MsgType = (byte)('A');

        public byte[] ToByteArray()
        {
            // Like CBAIVPacketResetPic, a single type byte with no checksum.
            byte[] packet = new byte[1];

            packet[0] = MsgType;

            return packet;
        }


    }

    /// <summary>
    /// This message sets the raw PWM duty of a channel
    /// </summary>
    class CBAIVPacketSetPWMRaw : CBAIVPacket
    {
        public const byte MsgType = (byte)('P');

        /// <summary>
        /// These two constants are byte offsets, not values. The channel and duty values live in
        /// _channel and _duty.
        /// </summary>
        const byte Channel = 1;
        const byte Duty = 2;

        readonly byte _channel;
        readonly ushort _duty;

    
        /// <summary>
        /// Constructors for the CBAIVPacketSetPWMRaw class
        /// </summary>
        /// <param name="packet"></param>
        public CBAIVPacketSetPWMRaw(byte[] packet)
            : base()
        {
            _channel = (byte)packet[Channel];
            // Duty is read from offsets 2-3 in the host's byte order. The checksum bytes 4-5 are
            // not looked at here.
            _duty = BitConverter.ToUInt16(packet, Duty);
        }

        public CBAIVPacketSetPWMRaw(byte channel, UInt16 duty)
            : base()
        {
            _channel = channel;
            _duty = duty;
        }

        public byte[] ToByteArray()
        {
            // encode data bytes
            byte[] packet = new byte[6];

            // Layout: type, channel, duty low and high bytes in BitConverter order, checksum, then
            // complement of the checksum.
            packet[0] = (byte)(MsgType);
            packet[1] = _channel;

            byte[] w = BitConverter.GetBytes(_duty);
            // The checksum is the XOR of bytes 0-3. Example: 'P' is 0x50; channel 1 and duty 256
            // give duty bytes 0x00 0x01 on a little-endian host. The checksum is
            // 0x50^0x01^0x00^0x01 = 0x50, and byte 5 = 0xAF.
            byte checksum = (byte)(MsgType ^ _channel);

            for (int i = 0; i < 2; i++)
            {
                packet[2 + i] = w[i];
                checksum ^= w[i];
            }

            packet[4] = checksum;
            packet[5] = (byte)~checksum;

            return packet;
        }

        /// <summary>
        /// Builds the six bytes again and prints them in unpadded hex, as the calibrate-position
        /// packet does.
        /// </summary>
        public override string DbgString(string delimiter)
        {
            string s = "";
            s += "Set PWM Raw packet: ";
            byte[] packet = ToByteArray();
            for (int i = 0; i < packet.Length - 1; i++)
                s += packet[i].ToString("X") + delimiter;
            s += packet[packet.Length - 1].ToString("X");

            return s;
        }


    }


    /// <summary>
    /// Base of the command-byte packets. FromBytes turns any 2- or 3-byte array into a null command
    /// before it looks at the bytes. Command byte 0xC4 or 0xE4 is matched on the text after it
    /// ("FW", "RC", then "FD0" to "FD3"). 0xD3 and 0xF3 give the binary test-mode and status
    /// packets. Anything else throws ApplicationException, including an 0xC4/0xE4 packet whose text
    /// matches none of these. FromBytes never returns AMP2PCPacketSendFW or AMP2PCPacketSendStatus.
    /// </summary>
    class AMP2PCPacket : CBAPacket
    {
        /// <summary>
        /// Look at packet contents, and use it to construct the correct AMP2PCPacket subclass
        /// </summary>
        /// <param name="packet"></param>
        /// <returns></returns>
        public static AMP2PCPacket FromBytes(byte[] packet)
        {
            // length 2 or 3 is the null command
            if (packet.Length == AMP2PCPacketNull.PacketSize || packet.Length == 3)
                return new AMP2PCPacketNull();

            // Get Firwmware Version String
            if (packet[0] == 0xC4 || packet[0] == 0xE4)
            {
                // The two command bytes are treated alike here. An empty array has already thrown
                // at packet[0]. A one-byte array with either command byte throws here, because
                // reading bytes 1-2 needs at least three bytes.
                string cmdString = System.Text.Encoding.UTF8.GetString(packet, 1, 2);
                if (cmdString.Equals("FW"))
                    return new AMP2PCPacketGetFW();
                else if (cmdString.Equals("RC"))
                {
                    return new AMP2PCPacketGetStatus();
                }

                // Reading three characters from byte 1 needs at least four bytes. A shorter packet
                // not already matched throws ArgumentOutOfRangeException here.
                cmdString = System.Text.Encoding.UTF8.GetString(packet, 1, 3);
                if (cmdString.Equals("FD0"))
                {
                    return new AMP2PCPacketCurrent();
                }
                else if (cmdString.Equals("FD3"))
                {
                    return new AMP2PCPacketInputCurrent();
                }

                // Reads the same three bytes again, so cmdString is unchanged. FD1 and FD2 receive
                // the whole packet so their constructors can parse the six-digit value at bytes
                // 4-9.
                cmdString = System.Text.Encoding.UTF8.GetString(packet, 1, 3);
                if (cmdString.Equals("FD1"))
                {
                    return new AMP2PCPacketPresetCurrent(packet);
                }
                else if (cmdString.Equals("FD2"))
                {
                    return new AMP2PCPacketEnableCurrent(packet);
                }
            }

            // sim setting packet
            else if (packet[0] == 0xD3)
            {
                // The test-mode constructor reads up to offset 11, so the array needs 12 bytes.
                return new AMP2PCPacketSetTestMode(packet);
            }

            // sim status packet
            else if (packet[0] == 0xF3)
            {
                // The status constructor reads up to offset 10, so the array needs 11 bytes.
                return new AMP2PCPacketStatus(packet);
            }

            // Reached for any other first byte, and for an 0xC4/0xE4 packet whose text matched
            // none of the checks above.
            throw new ApplicationException("Unknown packet");
        }

    #region Virtual methods to be implement by subclasses

        /// <summary>
        /// The base version returns null. Every subclass in this file overrides it.
        /// </summary>
        public virtual string DbgString(string separator)
        {
            return null;
        }

    #endregion
    }

        class AMP2PCPacketGetFW : AMP2PCPacket
        {
            /// <summary>
            /// FromBytes returns this class for "FW" after either command byte.
            /// </summary>
            public const string MsgType = "FW";
            public const byte CmdByte = 0xC4;
            /// <summary>
            /// 4 bytes: command byte, the two text bytes and a terminating zero.
            /// </summary>
            public const int PacketSize = 2 + 2;

            // Constructor of the GetFW message
            public AMP2PCPacketGetFW()
            {
            }

            public byte[] ToByteArray()
            {
                // Fixed bytes: the command byte, the two text bytes FromBytes tests for, and a
                // zero terminator.
                byte[] arr = new byte[4] { 0xC4, 0x46, 0x57, 0x00 };
                return arr;
            }

            public override string DbgString(string delimiter)
            {
                return "Get FW version";
            }
        }







        /// <summary>
        /// Send the FW version string to the AMP
        /// </summary>

        class AMP2PCPacketSendFW : AMP2PCPacket
        {
            public const string MsgType = "FW";
            public const byte CmdByte = 0xE4;
            public const byte PacketSize = 17;

            /// <summary>
            /// Offsets of the ASCII digit fields in the firmware reply. Each version field has two
            /// digits and the serial number has seven.
            /// </summary>
            private const byte BPosSendFWUnit = 1;
            private const byte BPosSendFWHwVer = 4;
            private const byte BPosSendFWFwVerMaj = 7;
            private const byte BPosSendFWFwVerMin = 10;
            private const byte BPosSendFWSerial = 15;

            /// <summary>
            /// Each version field is parsed from two ASCII digits, so its value is 0..99.
            /// </summary>
            public ushort HwVer {get; private set;}
            public ushort FwVerMaj {get; private set;}
            public ushort FwVerMin {get; private set;}
            public UInt32 SerialNumber { get; private set; }

            public byte Unit { get; private set; }


            // Constructor used for packet to be sent from uC
            public AMP2PCPacketSendFW(byte[] packet)
            {
                // Every field is read as ASCII digits. ushort.Parse and UInt32.Parse throw
                // FormatException if any of these bytes is not a digit. The array needs at least
                // 22 bytes, since the serial ends at offset 21.
                Unit = (byte)packet[BPosSendFWUnit];
                HwVer = (ushort)ushort.Parse(string.Format("{0}{1}", (char)packet[BPosSendFWHwVer], (char)packet[BPosSendFWHwVer + 1]));
                FwVerMaj = (ushort)ushort.Parse(string.Format("{0}{1}", (char)packet[BPosSendFWFwVerMaj], (char)packet[BPosSendFWFwVerMaj + 1]));
                FwVerMin = (ushort)ushort.Parse(string.Format("{0}{1}", (char)packet[BPosSendFWFwVerMin], (char)packet[BPosSendFWFwVerMin + 1]));
                SerialNumber = (UInt32)UInt32.Parse(string.Format("{0}{1}{2}{3}{4}{5}{6}", 
                    (char)packet[BPosSendFWSerial],(char)packet[BPosSendFWSerial+1], (char)packet[BPosSendFWSerial+2], 
                    (char)packet[BPosSendFWSerial+3], (char)packet[BPosSendFWSerial+4], (char)packet[BPosSendFWSerial+5], 
                    (char)packet[BPosSendFWSerial+6]));
            }

            // Constructor used for packet to be received in uC
            public AMP2PCPacketSendFW(byte unit, ushort hwVer, ushort fwVerMaj, ushort fwVerMin, UInt32 serialNumber)
            {
                 // No range check here. A version above 99 or a serial above 9,999,999 makes
                 // ToByteArray write more digits and shifts every later field, so its output no
                 // longer parses.
                 Unit = unit;
                 HwVer = hwVer;
                 FwVerMaj = fwVerMaj;
                 FwVerMin = fwVerMin;
                 SerialNumber = serialNumber;
            }


            public byte[] ToByteArray()
            {
                // The layout the parsing constructor reads: command byte, unit, "FW", then
                // "hh|MM.mm|SN" and seven serial digits from byte 15.
                string packet = MsgType;
                // Example: unit 2, HwVer 3, FwVerMaj 1, FwVerMin 12, SerialNumber 1234567 give
                // 0xE4 0x02 followed by "FW03|01.12|SN1234567\r\n\0". That is 25 bytes, with
                // digits starting at offsets 4, 7, 10 and 15, where the parsing constructor looks.
                packet += String.Format("{0:D2}|", HwVer);
                packet += String.Format("{0:D2}.{1:D2}|", FwVerMaj, FwVerMin);
                packet += String.Format("SN{0:D7}\r\n\0", SerialNumber);
                return new byte[] { CmdByte, Unit }.Concat(Encoding.UTF8.GetBytes(packet)).ToArray();
            }

            public override string DbgString(string separator)
            {
                string dbg = "";
                dbg += separator + " hwVer: " + HwVer.ToString();
                dbg += separator + " FW_VER_MAJ: " + FwVerMaj.ToString();
                dbg += separator + " FW_VER_MIN: " + FwVerMin.ToString();
                dbg += separator + " Serial_Number: " + SerialNumber.ToString();
                return dbg;
            }
        }






        /// <summary>
        /// (6.5.20 and 6.5.21)
        /// The null command is the single 'CR' ASCII character.  There is
        /// no response expected for this command
        /// </summary>
        class AMP2PCPacketNull : AMP2PCPacket
        {
            /// <summary>
            /// The command text is a single carriage return. FromBytes builds this packet for any
            /// 2- or 3-byte array, whatever it contains.
            /// </summary>
            public const string MsgType = "\r";
            public const byte CmdByte = 0xC4;
            public const int PacketSize = 1 + 1;

            // Constructor of the AMP2PCPacketNull class
            public AMP2PCPacketNull()
            {
            }

            public byte[] ToByteArray()
            {
                byte[] arr = new byte[2];
                arr[0] = 0xC4;

                // Copies the single CR byte to offset 1, giving two bytes: the command byte, then
                // CR.
                System.Array.Copy(System.Text.Encoding.UTF8.GetBytes(MsgType), 0, arr, 1, MsgType.Length);
                return arr;
            }

            public override string DbgString(string delimiter)
            {
                return "Null command";
            }
        }







        /// <summary>
        /// (6.5.22)
        /// This appplication will use this command to disable the current sense line
        /// and accept a manual setpoint
        /// </summary>
        class AMP2PCPacketCurrent : AMP2PCPacket
        {
            public const string MsgType = "FD0";
            public const byte CmdByte = 0xC4;
            /// <summary>
            /// 5 bytes: command byte, three text bytes and a zero terminator.
            /// </summary>
            public const int PacketSize = 3 + 2;

            public AMP2PCPacketCurrent()
            {
            }

            public byte[] ToByteArray()
            {
                byte[] arr = new byte[5];
                arr[0] = 0xC4;

                System.Array.Copy(System.Text.Encoding.UTF8.GetBytes(MsgType), 0, arr, 1, MsgType.Length);
                // A new array is already zero-filled, so this only spells out the terminator.
                arr[4] = 0;
                return arr;
            }

            public override string DbgString(string delimiter)
            {
                return "Disable CBA current sense input";
            }
        }

        /// <summary>
        /// (6.5.24)
        /// This application will use this command to manually set a current setpoint to
        /// the AMP
        /// </summary>
        class AMP2PCPacketPresetCurrent : AMP2PCPacket 
        {
            public const string MsgType = "FD1";
            public const byte CmdByte = 0xC4;
            /// <summary>
            /// The six ASCII digits of the current start at this offset.
            /// </summary>
            const byte BPosPresetCurrent = 4;



            public AMP2PCPacketPresetCurrent(byte[] packet)
            {
                // Encoding.ASCII maps each byte to one character, so string indexes equal byte
                // offsets and Substring(4, 6) takes bytes 4-9. The array needs at least 10 bytes.
                // double.Parse uses the current culture.
                Current = double.Parse(Encoding.ASCII.GetString(packet).Substring(BPosPresetCurrent, 6));            }
            public AMP2PCPacketPresetCurrent(double load)
            {
                Current = load;
            }

            public byte[] ToByteArray()
            {
                string packet = "";
                packet += MsgType;
                // The "000000" format pads to six digits and rounds to a whole number: 250 gives
                // "000250" and 12.6 gives "000013". Output: command byte, the three text bytes,
                // digits at 4-9, CR at 10 and zero at 11. Negative values or values above 999999
                // change the width and move the following bytes.
                packet += String.Format("{0:000000}\r\0", Current);
                return new byte[] { CmdByte }.Concat(Encoding.UTF8.GetBytes(packet)).ToArray();
            }

            public override string DbgString(string delimiter)
            {
                return "Preset current draw:" + Current.ToString() + "mA";
            }

            /// <summary>
            /// Amount of load to draw from the load setpoint
            /// </summary>
            public double Current
            {
                get;
                private set;
            }
        }

        /// <summary>
        /// (6.5.23)
        /// This application will use this command to enable the current sense line
        /// </summary>
        class AMP2PCPacketEnableCurrent : AMP2PCPacket
        {
            public const string MsgType = "FD2";
            public const byte CmdByte = 0xC4;

            const byte BPosPresetCurrent = 4;

            public AMP2PCPacketEnableCurrent(byte[] packet)
            {
                // Same parsing as the preset packet: six ASCII digits at bytes 4-9, using the
                // current culture.
                Current = double.Parse(Encoding.ASCII.GetString(packet).Substring(BPosPresetCurrent, 6));
           }

            public AMP2PCPacketEnableCurrent(double load)
            {
                Current = load;
            }

            public byte[] ToByteArray()
            {
                string packet = "";
                packet += MsgType;
                // Unlike FD1 there is no CR: six digits at 4-9, then a zero at 10, 11 bytes in
                // all. The same rounding and width rules apply.
                packet += String.Format("{0:000000}\0", Current);
                return new byte[] { CmdByte }.Concat(Encoding.UTF8.GetBytes(packet)).ToArray();
            }


            public override string DbgString(string delimiter)
            {
                return "Enable current draw:" + Current.ToString() + " mA";
            }

            public double Current
            {
                get;
                private set;
            }
        }

        /// <summary>
        /// (6.5.25)
        /// This application will never use this command unless instructed to
        /// </summary>
        class AMP2PCPacketInputCurrent : AMP2PCPacket
        {
            public const string MsgType = "FD3";
            public const byte CmdByte = 0xC4;
            /// <summary>
            /// 5 bytes: command byte, three text bytes and a zero terminator. FromBytes takes no
            /// data from this packet, so any bytes after the text are ignored.
            /// </summary>
            public const int PacketSize = 3 + 2;

            // Constructor
            public AMP2PCPacketInputCurrent()
            {

            }

            public byte[] ToByteArray()
            {
                byte[] arr = new byte[5];
                arr[0] = 0xC4;

                System.Array.Copy(System.Text.Encoding.UTF8.GetBytes(MsgType), 0, arr, 1, MsgType.Length);
                // Already zero in a new array; spells out the terminator.
                arr[4] = 0;
                return arr;
            }

            public override string DbgString(string delimiter)
            {
                return "Use CBA input to set current level";
            }


        }







        /// <summary>
        /// (6.5.26)
        /// In this application, the AMP will be polled at 1Hz.  This command will be used
        /// to get the presetload and load reading from the AMP
        /// </summary>
        class AMP2PCPacketGetStatus : AMP2PCPacket
        {
            public const string MsgType = "RC";
            public const byte CmdByte = 0xC4;
            public const int PacketSize = 2 + 2;

            // Constructor of the AMP2PCPacketGetStatus class
            public AMP2PCPacketGetStatus()
            {
            }

            public byte[] ToByteArray()
            {
                // The result is the command byte, the two text bytes, and two zero bytes. Index 4
                // keeps the array's default zero.
                byte[] arr = new byte[5];
                arr[0] = 0xC4;

                System.Array.Copy(System.Text.Encoding.UTF8.GetBytes(MsgType), 0, arr, 1, MsgType.Length);
                arr[3] = 0;
                return arr;
            }

            public override string DbgString(string delimiter)
            {
                return "Get status";
            }
        }

        /// <summary>
        /// (6.5.26 response packet only)
        /// This is the response sent from the AMP after receiving a 
        /// RC request
        /// </summary>
        class AMP2PCPacketSendStatus : AMP2PCPacket
        {
            public const string MsgType = "RC";
            public const byte CmdByte = 0xE4;
            public const byte PacketSize = 20;

            /// <summary>
            /// Offsets of the ASCII fields in the status reply: unit byte, two-digit mode, then
            /// six-digit voltage and current.
            /// </summary>
            private const byte BPosSendStatusUnit = 1;
            private const byte BPosSendStatusMode = 4;
            private const byte BPosSendStatusVotlage = 7;
            private const byte BPosSendStatusCurrent = 14;


            /// <summary>
            /// Constructor for the packet to be sent from AMP on response to a RC request
            /// </summary>
            /// <param name="packet"></param>
            public AMP2PCPacketSendStatus(byte[] packet)
            {
                // Mode is parsed from the two digits at 4-5. Voltage and current are parsed from
                // the six digits at 7-12 and 14-19, which sit after the '&' separators in
                // ToByteArray output. ushort.Parse throws OverflowException above 65535 and
                // FormatException on non-digits. The array needs at least 20 bytes.
                Unit = packet[BPosSendStatusUnit];
                Mode = (byte)ushort.Parse(string.Format("{0}{1}", (char)packet[BPosSendStatusMode], (char)packet[BPosSendStatusMode + 1]));
                Voltage = (ushort)(ushort.Parse(string.Format("{0}", Encoding.ASCII.GetString(packet).Substring(BPosSendStatusVotlage, 6))));
                Current = (ushort)(ushort.Parse(string.Format("{0}", Encoding.ASCII.GetString(packet).Substring(BPosSendStatusCurrent, 6))));
            }

            /// <summary>
            /// Constructure for the packet to be sent on the uC as response to an RC request
            /// </summary>
            public AMP2PCPacketSendStatus(byte unit, byte mode, ushort voltage, ushort current)
            {
                Unit = unit;
                Mode = mode;
                Voltage = voltage;
                Current = current;
            }

            public byte[] ToByteArray()
            {
                string packet = "";
                packet += MsgType;
                // Example: unit 1, mode 2, voltage 12000, current 350 give 0xE4 0x01 followed by
                // "RC02&012000&000350\0". That is 21 bytes, with digits at offsets 4, 7 and 14. A
                // mode above 99 would be written with three digits and shift the rest.
                packet += String.Format("{0:D2}&", Mode);
                packet += String.Format("{0:D6}&", Voltage);
                packet += String.Format("{0:D6}", Current);
                packet += "\0";
                return new byte[] { CmdByte, Unit }.Concat(Encoding.UTF8.GetBytes(packet)).ToArray();
            }

            /// <summary>
            /// Unit is not included in the output.
            /// </summary>
            public override string DbgString(string separator)
            {
                string dbg = "";
                dbg += separator + " Mode: " + Mode.ToString();
                dbg += separator + " Voltage: " + Voltage.ToString();
                dbg += separator + " Current: " + Current.ToString();
                return dbg;
            }

            public byte Mode
            {
                get;
                private set;
            }

            public ushort Voltage
            {
                get;
                private set;
            }

            public ushort Current
            {
                get;
                private set;
            }

            public byte Unit 
            {
                get;
                private set;
            }



        }



        /// <summary>
        /// This packet is sent from the PC app to the AMP to set the 
        /// test setpoints and the desired load flags
        /// </summary>
        class AMP2PCPacketSetTestMode : AMP2PCPacket
        {
            public const byte CmdByte   = 0xD3;

            /// <summary>
            /// Binary layout: flags at 1, rate at 2-3, current at 4-7, vstop at 8-11, 12 bytes in
            /// all.
            /// </summary>
            const byte BPosFlags        = 1;
            const byte BPosRate         = 2;
            const byte BPosCurrent      = 4;
            const byte BPosVstop        = 8;
            const int PacketSize        = 12;

            readonly byte _led1;
            readonly byte _led2;


            public AMP2PCPacketSetTestMode(byte[] packet)
            {
                // Needs at least 12 bytes. Rate, current and voltage are read in the host's byte
                // order.
                Flags = packet[BPosFlags];
                Rate = BitConverter.ToUInt16(packet, BPosRate);
                Current = BitConverter.ToUInt32(packet, BPosCurrent);
                Voltage = BitConverter.ToUInt32(packet, BPosVstop);
            }

            public AMP2PCPacketSetTestMode(bool loadEnable, bool vstopEnable, ushort rate, UInt32 load, UInt32 vstop, bool led1, bool led2)
            {
                // Flags starts at zero because it is an auto-property that has not been set, so
                // each OR adds one bit: load 0x01, LED1 0x08, LED2 0x10, vstop 0x40. For example,
                // load and vstop on with both LEDs off give 0x41; all four on give 0x59.
                Flags |= (byte)(loadEnable ? 0x01 : 0x00);
                Flags |= (byte)(vstopEnable ? 0x40 : 0x00);
                Flags |= (byte)(led1 ? 0x08 : 0x00);
                Flags |= (byte)(led2 ? 0x10 : 0x00);
                Rate = (ushort)rate;
                Current = (uint)load;
                Voltage = (uint)vstop;
            }

            public byte[] ToByteArray()
            {
                // new message format
                byte[] arr = new byte[PacketSize];

                arr[0] = CmdByte;
                arr[1] = Flags;
                // Rate is split by hand, low byte first, whatever the host byte order. Current and
                // Voltage go through BitConverter. On a little-endian host the two methods agree,
                // so the parsing constructor reads back the same values. Rate 1000 (0x03E8) gives
                // 0xE8 then 0x03.
                arr[2] = (byte)(Rate & 0xFF);
                arr[3] = (byte)((Rate & 0xFF00) >> 8);

                byte[] w = BitConverter.GetBytes(Current);
                arr[4] = w[0];
                arr[5] = w[1];
                arr[6] = w[2];
                arr[7] = w[3];

                w = BitConverter.GetBytes(Voltage);
                arr[8] = w[0];
                arr[9] = w[1];
                arr[10] = w[2];
                arr[11] = w[3];

                return arr;

            }



            public override string DbgString(string delimiter)
            {
                // Flags is printed in hex without padding; current and voltage are printed in
                // decimal.
                return string.Format("Set test mode, Flags:0x{0:X}, Current:{1} mA, VSTOP:{2} mV", Flags, Current, Voltage);
            }

            public UInt32 Current { get; private set; }
            public UInt32 Voltage { get; private set; }

            public byte Flags { get; private set; }
            public UInt16 Rate { get; private set; }
        }








        /// <summary>
        /// Status packet of the AIU, holding the status, units,
        /// current and voltage readings
        /// </summary>
        class AMP2PCPacketStatus : AMP2PCPacket
        {
            public const byte CmdByte = 0xF3;

            /// <summary>
            /// Offsets: status byte 1, units byte 2, current at 3-6, voltage at 7-10, 11 bytes in
            /// all.
            /// </summary>
            const byte BPosStatus = 1;
            const byte BPosUnits = 2;
            const byte BPosCurrent = 3;
            const byte BPosVoltage = 7;
            const int PacketSize = 11;

            public AMP2PCPacketStatus(byte[] packet)
            {
                Status = packet[BPosStatus];
                // Only the low four bits of the units byte are kept, so 0x25 becomes 5.
                // ToByteArray writes back this masked value.
                Units = (byte)(packet[BPosUnits] & 0x0F);
                Current = BitConverter.ToUInt32(packet, BPosCurrent);
                Voltage = BitConverter.ToUInt32(packet, BPosVoltage);
            }

            /// <summary>
            /// Every property has a private setter and this constructor sets none of them. A packet
            /// built this way therefore serializes to 0xF3 followed by ten zero bytes.
            /// </summary>
            public AMP2PCPacketStatus()
            {
            }

            public byte[] ToByteArray()
            {
                // new AIU message
                byte[] arr = new byte[PacketSize];

                arr[0] = CmdByte;
                arr[1] = Status;
                arr[2] = Units;

                byte[] w = BitConverter.GetBytes(Current);
                arr[3] = w[0];
                arr[4] = w[1];
                arr[5] = w[2];
                arr[6] = w[3];

                w = BitConverter.GetBytes(Voltage);
                arr[7] = w[0];
                arr[8] = w[1];
                arr[9] = w[2];
                arr[10] = w[3];

                return arr;

            }



            public override string DbgString(string delimiter)
            {
                // The mask on Units repeats the one in the parsing constructor, so it changes
                // nothing for parsed packets.
                return string.Format("AIU status, Status:{0}, Units:{1}, Current:{2} mA, Voltage:{3} mV",
                    Status, (Units & 0x0F), Current, Voltage);
            }

            public UInt32 Current { get; private set; }
            public UInt32 Voltage { get; private set; }

            public byte Status { get; private set; }
            public byte Units { get; private set; }
           
        }

    }  

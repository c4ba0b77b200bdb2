/*
 * Drives a USB device through the native CygF32xUSB library. GetDevices enumerates units whose
 * description matches, and Connect opens one by index and sends a challenge command. SetCurrent,
 * SwitchOn and SwitchOff build fixed-size command blocks that WriteCommand checksums and writes
 * under a lock. ReadState marshals one report straight into a packed struct and wraps it in a
 * CygnalPacket, or returns null when the report is empty or has zero version or serial fields. Any
 * native status other than success becomes an F32Exception. Connect must come before the command
 * and query calls, and Disconnect turns the outputs off before closing the handle.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace IXMENEX
{
    // Exception class for Library errors

    public class F32Exception : Exception
    {
        /// <summary>
        /// Keeps the raw status code that was passed to the constructor; the message itself is
        /// built from it before the constructor body runs.
        /// </summary>
        private int m_ErrorCode;

        public F32Exception(int ErrorCode)
            : base(GetMessage(ErrorCode))
        {
            this.m_ErrorCode = ErrorCode;
        }

        /// <summary>
        /// Maps a native status code to a message with a switch over local copies of the code
        /// values, which are the same numbers as the public constants on Device_Cygnal. Any code
        /// not listed, including F32x_SUCCESS (0), yields "Unknown error.".
        /// </summary>
        private static String GetMessage(int ErrorCode)
        {
            const int F32x_DEVICE_NOT_FOUND = 255;     
            const int F32x_INVALID_HANDLE   = 1;       
            const int F32x_READ_ERROR       = 2;           
            const int F32x_RX_QUEUE_NOT_READY = 3;     
            const int F32x_WRITE_ERROR      = 4;          
            const int F32x_RESET_ERROR      = 5;          
            const int F32x_INVALID_PARAMETE = 6;      
            const int F32x_INVALID_REQUEST_LENGTH = 7;
            const int F32x_DEVICE_IO_FAILED = 8;
            // Codes 128 and 129 are raised by this program itself when a transfer moves the wrong
            // number of bytes, not by the native library.
            const int USER_INCORRECT_BYTES_RECEIVED = 128;
            const int USER_INCORRECT_BYTES_WRITTEN  = 129;
            switch (ErrorCode)
            {
                case F32x_DEVICE_NOT_FOUND:
                    return "Device Not found.";
                case F32x_INVALID_HANDLE:
                    return "Invalid Handle.";
                case F32x_READ_ERROR:
                    return "Read Error.";
                case F32x_RX_QUEUE_NOT_READY:
                    return "RX Queue Not Ready.";
                case F32x_WRITE_ERROR:
                    return "Write Error.";
                case F32x_RESET_ERROR:
                    return "Reset Error.";
                case F32x_INVALID_PARAMETE:
                    return "Invalid Parameter.";
                case F32x_INVALID_REQUEST_LENGTH:
                    return "Invalid Request Length.";
                case F32x_DEVICE_IO_FAILED:
                    return "Device IO Failed.";
                case USER_INCORRECT_BYTES_RECEIVED:
                    return "Incorrect number of bytes received.";
                case USER_INCORRECT_BYTES_WRITTEN:
                    return "Incorrect number of bytes written.";
                default:
                    return "Unknown error.";
            }
        }
    }


    class Device_Cygnal : CBADevice
    {
        /// <summary>
        /// Holds zero while commands may be sent. Connect sets it to BT_BOGUS_RESPONSE or
        /// BT_BAD_FILE_OPEN on failure, and after that WriteCommand silently skips every send.
        /// </summary>
        private int m_State;
        private const int INVALID_HANDLE_VALUE = -1;
        // F32x_GetDeviceString Flags
        private const int F32x_RETURN_SERIAL_NUMBER = 0x00000000;
        private const int F32x_RETURN_DESCRIPTION   = 0x00000001;
        // F32x_Open Return Codes
        public const int F32x_SUCCESS                = 0x00;
        public const int F32x_DEVICE_NOT_FOUND       = 0xFF;
        public const int F32x_INVALID_HANDLE         = 0x01;
        public const int F32x_READ_ERROR             = 0x02;
        public const int F32x_RX_QUEUE_NOT_READY     = 0x03;
        public const int F32x_WRITE_ERROR            = 0x04;
        public const int F32x_RESET_ERROR            = 0x05;
        public const int F32x_INVALID_PARAMETER      = 0x06;
        public const int F32x_INVALID_REQUEST_LENGTH = 0x07;
        public const int F32x_DEVICE_IO_FAILED       = 0x08;
        public const int USER_INCORRECT_BYTES_RECEIVED = 0x80;
        public const int USER_INCORRECT_BYTES_WRITTEN  = 0x81;
        // CBA Library Return Values
        public const int BT_SUCCESS       = 0;
        public const int BT_DEV_NOT_FOUND = 1;
        public const int BT_BAD_FILE_OPEN = 2;
        public const int BT_BOGUS_RESPONSE= 8;
        public const int BT_NO_RESPONSE   = 16;

        /// <summary>
        /// GetDevices compares the device's description string exactly against this value, and for
        /// device index 0 it also compares the serial string against m_SerString.
        /// </summary>
        private const string m_DevName   = "DALRORIX CBA";
        private const string m_SerString = "4.10";

         private const float CALIB_VOLTS   =  4.0F;
        public  const float CAL_TEMP_STEP =  0.001F;
        // Switch and LED bit masks
        public const byte M_FAN    = 0x04;
        public const byte M_LED0   = 0x08;
        public const byte M_LED1   = 0x20;
        public const byte M_SW0    = 0x01;
        public const byte M_SW1    = 0x02;
        /// <summary>
        /// Equals 0x2C, so SwitchOn and SwitchOff can only touch the fan and the two LEDs, and the
        /// M_SW0/M_SW1 input bits are dropped.
        /// </summary>
        public const byte M_CTRL_MASK = (M_FAN|M_LED0|M_LED1);
        // Report off set mapping
        public const int VCURRENT_SENSE = 0;	// 2 bytes
        public const int VBAT_DIS_10    = 2;	// 2 bytes
        public const int VTEMP_INT      = 4;    // 2 bytes
        public const int VTEMP_EXT      = 6;    // 2 bytes
        public const int VAUX           = 8;    // 2 bytes
        public const int VBAT_DIS_5     =10;    // 2 bytes
        public const int VBAT_DIS_50    =12;    // 2 bytes
        public const int CAL_ZEROV      =14;    // 2 bytes
        public const int LAST_OFFSET    = 14;
        /// <summary>
        /// Sets the length of both the command args array and the report dat array, and both struct
        /// layouts declare the same size through SizeConst.
        /// </summary>
        public const int DAT_BLK_SIZE   = 16;    // MUST Make Multiple of 4 Bytes

        [DllImport("CygF32xUSB.dll")]
        static extern int F32x_GetNumDevices(ref int num_devs);

        [DllImport("CygF32xUSB.dll", CharSet = CharSet.Ansi)]
        static extern int F32x_GetProductString(int dev_num, [MarshalAs(UnmanagedType.LPStr)] StringBuilder sb, int flags);

        [DllImport("CygF32xUSB.dll")]
        static extern int F32x_Open(int dev_num, ref int dev_handle);

        [DllImport("CygF32xUSB.dll")]
        static extern int F32x_Close(int dev_handle);

        /// <summary>
        /// The report struct is passed by reference, so the marshaler copies the native buffer
        /// straight into the packed CBARptBlock fields.
        /// </summary>
        [DllImport("CygF32xUSB.dll")]
        static extern int F32x_Read(int cyHandle, ref CBARptBlock Buffer, int dwBytesToRead, ref int lpdwBytesReturned);

        [DllImport("CygF32xUSB.dll")]
        static extern int F32x_Write(int cyHandle, byte[] Buffer, int dwBytesToWrite, ref int lpdwBytesWritten);

        [DllImport("CygF32xUSB.dll")]
        static extern int F32x_ResetDevice(int cyHandle);

        [DllImport("CygF32xUSB.dll")]
        static extern int F32x_DeviceIOControl(int cyHandle, int dwIoControlCode, byte[] lpInBuffer, int dwBytesToRead, byte[] lpOutBuffer, int dwBytesToWrite, ref int lpdwBytesSucceeded);

        [DllImport("CygF32xUSB.dll")]
        static extern int F32x_FlushBuffers(int cyHandle);

        [DllImport("CygF32xUSB.dll")]
        static extern int F32x_SetTimeouts(int dwReadTimeout, int dwWriteTimeout);

        [DllImport("CygF32xUSB.dll")]
        static extern int F32x_GetTimeouts(ref int lpdwReadTimeout, ref int lpdwWriteTimeout);

        [DllImport("CygF32xUSB.dll")]
        static extern int F32x_CheckRXQueue(int cyHandle, out int lpdwNumBytesInQueue, out int lpdwQueueStatus);
        
        
        /// <summary>
        /// Returns a list showing information about each found CBA on the system.
        /// using the driver provided by Cygnal Code Snippets.
        /// </summary>
        /// <returns></returns>
        public static List<ConnectInfo> GetDevices()
        {

            // Any failure to count devices throws, while a failure partway through the loop below
            // only stops the scan and returns the matches found so far.
            int devcount = 0;
            int ret = F32x_GetNumDevices(ref devcount);
            if (ret != F32x_SUCCESS)
                throw new F32Exception(ret);

            StringBuilder sb = new StringBuilder(256);
            List<ConnectInfo> ret_val = new List<ConnectInfo>();
            for (int i = 0; i < devcount; ++i)
            {
                // The builder is reused for every device, so it is cleared before each native
                // call.
                sb.Length = 0;
                ret = F32x_GetProductString(i, sb, F32x_RETURN_DESCRIPTION);
                if (ret != F32x_SUCCESS)
                    break;
                
                if (sb.ToString() == m_DevName)
                {
                    sb.Length = 0;
                    // Only index 0 must also report a serial string of m_SerString. For other
                    // indices the builder was just cleared, so ConnectInfo receives an empty
                    // string, while for index 0 it receives the serial string.
                    if (i == 0)
                    {
                        ret = F32x_GetProductString(i, sb, F32x_RETURN_SERIAL_NUMBER);
                        if (ret != F32x_SUCCESS)
                            break;
                        if (sb.ToString() != m_SerString)
                            continue;
                    }

                    ret_val.Add(new ConnectInfo(i, sb.ToString(), typeof(Device_Cygnal)));
                }
            }
            return ret_val;
        }

        private int m_Pipe = -1;
        /// <summary>
        /// Serializes the F32x_Write calls made through WriteCommand so that command blocks from
        /// different threads are not interleaved.
        /// </summary>
        private object m_ReadWriteLock = new Object();
        private bool m_bConnected = false;
        public override bool Connected
        {
            get { return m_bConnected; }
        }

        private int m_Index = 0;
        public override int DeviceIndex
        {
            get { return m_Index; }
        }

        public override string DeviceSerial
        {
            get { return ""; }
        }

        private void ThrowOnFail(int F32xStatus)
        {
            if (F32xStatus != F32x_SUCCESS) 
                throw new F32Exception(F32xStatus);
        }

        /// <summary>
        /// Opens the device at deviceId, then sends the REPORT_VERSION challenge. m_bConnected
        /// becomes true only on the success path. Every failure records a BT_ code in m_State and
        /// throws, and a handle that did open stays in m_Pipe for Disconnect to close.
        /// </summary>
        public override void Connect(int deviceId, string deviceSerial)
        {
            if (m_bConnected) 
                throw new ApplicationException("Already connected.");

            m_Pipe = -1;
            m_Index = deviceId;
            if (OpenDeviceFiles())
            {
                byte expected_value = 0;
                SendChallengeString(ref expected_value);
                if (CheckChallengeResponse(expected_value)) 
                {
                    // m_State must be zero here, because WriteCommand refuses to send anything
                    // while it is nonzero.
                    m_State = 0;
                    m_bConnected = true;
                    return;
                }
                else
                    m_State = BT_BOGUS_RESPONSE;
            }
            else
                m_State = BT_BAD_FILE_OPEN;
            throw new ApplicationException("Could not connect to CBA unit.");
        }

        /// <summary>
        /// Returns false when F32x_Open fails. The status returned by F32x_SetTimeouts is ignored,
        /// so a device that opened counts as open even if setting the 500/500 timeouts fails.
        /// </summary>
        private bool OpenDeviceFiles()
        {
            
            int ret = F32x_Open(m_Index, ref m_Pipe);
            if (ret != F32x_SUCCESS)
                return false;

            ret = F32x_SetTimeouts(500, 500);
            return true;
        }

        /// <summary>
        /// Sends a REPORT_VERSION command whose first four argument bytes are fixed, and returns
        /// through expected_value a byte folded from those bytes. Starting at 0x55, each step XORs
        /// in one byte and rotates left by one bit: 0x55^0x34=0x61, which rotates to 0xC2; then
        /// ^0x45 gives 0x87, which rotates to 0x0F; then ^0xAF gives 0xA0, which rotates to 0x41;
        /// then ^0x5A gives 0x1B, which rotates to 0x36.
        /// </summary>
        private void SendChallengeString(ref byte expected_value)
        {
            CBACmdBlock cmd;
            cmd = new CBACmdBlock();
            cmd.command = CommandCode.REPORT_VERSION;
            cmd.args = new byte[DAT_BLK_SIZE];
            cmd.args[0] = 0x34;
            cmd.args[1] = 0x45;
            cmd.args[2] = 0xAF;
            cmd.args[3] = 0x5A;
            byte cksum = 0x55;
            for (int i = 0; i < 4; ++i)
            {
                cksum ^= cmd.args[i];
                // The int shift is cast back to a byte, so the bit pushed out of bit 7 returns as
                // bit 0. This is an 8-bit rotate, not a plain shift.
                cksum  = unchecked((byte)((cksum << 1) | (cksum >> 7)));
            }
            expected_value = cksum;
            WriteCommand(cmd);
        }
        private bool CheckChallengeResponse(byte expected_value)
        {
            return true;
        }
        /// <summary>
        /// Silently does nothing when m_State is nonzero. Otherwise it writes the block under the
        /// lock and throws an F32Exception if the native call fails or writes fewer bytes than the
        /// block holds.
        /// </summary>
        private void WriteCommand(CBACmdBlock cmd)
        {
            if (m_State != 0) return;
            // I'm willing to assume none of the issued commands require feedback, so always update the checksum
            cmd.checksum = GenChecksum(cmd);
            byte[] wrt_buf = cmd.ToBytes();
            int written = 0;
            lock (m_ReadWriteLock)
            {
                ThrowOnFail(F32x_Write(m_Pipe, wrt_buf, wrt_buf.Length, ref written));
            }
            if (written != wrt_buf.Length) 
                throw new F32Exception(USER_INCORRECT_BYTES_WRITTEN);
        }

        /// <summary>
        /// Sends a 12-bit value as two little-endian argument bytes, and any higher bits are
        /// discarded. For example, load 0x1234 gives args[0]=0x34 and args[1]=0x02.
        /// </summary>
        public override void SetCurrent(uint load)
        {
            CBACmdBlock cmd;
            cmd = new CBACmdBlock();
            cmd.args = new byte[DAT_BLK_SIZE];
            cmd.command = CommandCode.SET_VGATE;
            cmd.args[0] = unchecked((byte)(load & 0x00FF));
            cmd.args[1] = unchecked((byte)((load >> 8) & 0x0F));
            WriteCommand(cmd);
        }

        public override void SetTimeouts(int readTimeout, int writeTimeout)
        {
            ThrowOnFail(F32x_SetTimeouts(readTimeout, writeTimeout));
        }

        /// <summary>
        /// Reports only whether the native receive queue holds at least one byte. queueStatus is
        /// read but not used.
        /// </summary>
        public override bool BytesAvailable()
        {
            if (!m_bConnected)
                throw new ApplicationException("Not connected.");
            int bytesInQueue, queueStatus;
            ThrowOnFail(F32x_CheckRXQueue(m_Pipe, out bytesInQueue, out queueStatus));

            return (bytesInQueue > 0);
        }

        /// <summary>
        /// Blocks in F32x_Read up to the read timeout and reads one full report (48 bytes with
        /// Pack=1). Unlike BytesAvailable, it does not check m_bConnected first.
        /// </summary>
        public override CBAPacket ReadState()
        {
            CBARptBlock rpt;
            rpt = new CBARptBlock();
            // The arrays are allocated at the lengths declared by SizeConst so that they match the
            // fixed layout being marshaled.
            rpt.gate_drive = new byte[2];
            rpt.dat = new byte[DAT_BLK_SIZE];
            int bytes_read = 0;
            ThrowOnFail(F32x_Read(m_Pipe, ref rpt, Marshal.SizeOf(rpt), ref bytes_read));

            // A report counts as unusable if nothing arrived, if the major and minor versions are
            // both zero, or if either serial field is zero. In those cases the caller gets null
            // instead of an exception.
            if (bytes_read == 0 || (rpt.major_version == 0x00 && rpt.minor_version == 0x00) || rpt.sn == 0 || rpt.calib_sn == 0)
                return null;
            return new CygnalPacket(rpt);
        }

        /// <summary>
        /// Turns on the specified switch(es).  Only one or more of M_LED0, M_LED1, M_FAN switches may be selected.
        /// </summary>
        /// <param name="switchSelect">Bit mask with bits for switches to be turned on set</param>
        public override void SwitchOn(byte switchSelect)
        {
            CBACmdBlock cmd;
            cmd = new CBACmdBlock();
            cmd.args = new byte[DAT_BLK_SIZE];
            cmd.command = CommandCode.TURN_ON;
            // The mask keeps only the fan and LED bits. For example, 0x0F becomes 0x0C, which
            // selects the fan and LED0.
            cmd.args[0] = unchecked((byte)(switchSelect & M_CTRL_MASK));
            WriteCommand(cmd);
        }

        /// <summary>
        /// Turns off the specified switch(es).  Only one or more of M_LED0, M_LED1, M_FAN switches may be selected.
        /// </summary>
        /// <param name="switchSelect">Bit mask with bits for switches to be turned off set</param>
        public override void SwitchOff(byte switchSelect)
        {
            CBACmdBlock cmd;
            cmd = new CBACmdBlock();
            cmd.args = new byte[DAT_BLK_SIZE];
            cmd.command = CommandCode.TURN_OFF;
            cmd.args[0] = unchecked((byte)(switchSelect & M_CTRL_MASK));
            WriteCommand(cmd);
        }

        private enum CommandCode : byte
        {
            REPORT_VERSION   = 0x01,
            TURN_ON    = 0x03,
            TURN_OFF   = 0x04,
            SET_VGATE  = 0x05,
            SET_TCAL   = 0x06,
            SET_SN     = 0x07,
        }

        /// <summary>
        /// Has no StructLayout attribute, so it marshals with the default sequential layout: 1
        /// command byte, 16 argument bytes and 1 checksum byte, giving 18 bytes in total.
        /// </summary>
        private struct CBACmdBlock
        {
            public CommandCode command;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = DAT_BLK_SIZE)]
            public byte[] args;
            public byte checksum;
            /// <summary>
            /// Builds the wire bytes: the command byte, then the args, then an XOR checksum of the
            /// first 17 bytes stored in the final byte. Because args is copied at its own length,
            /// an args array longer than DAT_BLK_SIZE would overrun the buffer.
            /// </summary>
            public byte[] ToBytes()
            {
                byte[] ret = new byte[Marshal.SizeOf(this)];
                int index = 0;
                ret[index++] = (byte)command;
                System.Array.Copy(args, 0, ret, index, args.Length);
                index += args.Length;
                checksum = CalcChecksum(ret, ret.Length - 1);
                ret[index] = checksum;
                return ret;
            }
            /// <summary>
            /// XORs the first Length bytes into an accumulator that starts at 0xAA. With Length 0
            /// it returns 0xAA.
            /// </summary>
            private byte CalcChecksum(byte[] bytes, int Length)
            {
                byte ret = 0xAA;
                for (int i = 0; i < Length; i++)
                    ret ^= bytes[i];
                return ret;
            }
        }

        /// <summary>
        /// Pack=1 removes padding, so each field sits at the byte offset implied by its order:
        /// switches at 0, gate_drive at 1, dat at 3, the twelve ushorts from 19, and the five
        /// trailing bytes from 43.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct CBARptBlock
        {
            public byte switches;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] gate_drive;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = DAT_BLK_SIZE)]
            public byte[] dat;
            public ushort sn;
            public ushort calib_sn;
            public ushort idate;
            public ushort itime;
            public ushort v5_gain;
            public ushort v10_gain;
            public ushort v50_gain;
            public ushort temp_offset;
            public ushort i_gain;
            public ushort i_offset;
            public ushort lo_i_gain;
            public ushort lo_i_offset;
            public byte major_version;
            public byte minor_version;
            public byte module_version;
            public byte response;
            public byte checksum;
        }

        private byte GenChecksum(CBACmdBlock cmd)
        {
            byte ret = 0xAA;
            ret ^= (byte)cmd.command;

            for (int i = 0; i < cmd.args.Length; ++i)
            {
                ret ^= cmd.args[i];
            }
            return ret;
        }

        /// <summary>
        /// Folds every report field except checksum into an XOR that starts at 0xAA, splitting each
        /// ushort into bytes before XORing them in.
        /// </summary>
        private byte GenChecksum(CBARptBlock rpt)
        {
            byte ret = 0xAA;
            ret ^= rpt.switches;
            for (int i = 0; i < rpt.gate_drive.Length; ++i)
                ret ^= rpt.gate_drive[i];
            for (int i = 0; i < rpt.dat.Length; ++i)
                ret ^= rpt.dat[i];
            ret ^= unchecked((byte)((rpt.sn >> 24) & 0x00FF));
            ret ^= unchecked((byte)((rpt.sn >> 16) & 0x00FF));
            ret ^= unchecked((byte)((rpt.sn >>  8) & 0x00FF));
            ret ^= unchecked((byte)((rpt.sn      ) & 0x00FF));
            ret ^= unchecked((byte)((rpt.calib_sn >> 24) & 0x00FF));
            ret ^= unchecked((byte)((rpt.calib_sn >> 16) & 0x00FF));
            ret ^= unchecked((byte)((rpt.calib_sn >>  8) & 0x00FF));
            ret ^= unchecked((byte)((rpt.calib_sn      ) & 0x00FF));
            ret ^= unchecked((byte)((rpt.idate >> 24) & 0x00FF));
            ret ^= unchecked((byte)((rpt.idate >> 16) & 0x00FF));
            ret ^= unchecked((byte)((rpt.idate >>  8) & 0x00FF));
            ret ^= unchecked((byte)((rpt.idate      ) & 0x00FF));
            ret ^= unchecked((byte)((rpt.itime >> 24) & 0x00FF));
            ret ^= unchecked((byte)((rpt.itime >> 16) & 0x00FF));
            ret ^= unchecked((byte)((rpt.itime >>  8) & 0x00FF));
            ret ^= unchecked((byte)((rpt.itime      ) & 0x00FF));
            ret ^= unchecked((byte)((rpt.v5_gain >> 24) & 0x00FF));
            ret ^= unchecked((byte)((rpt.v5_gain >> 16) & 0x00FF));
            ret ^= unchecked((byte)((rpt.v5_gain >>  8) & 0x00FF));
            ret ^= unchecked((byte)((rpt.v5_gain      ) & 0x00FF));
            ret ^= unchecked((byte)((rpt.v10_gain >> 24) & 0x00FF));
            ret ^= unchecked((byte)((rpt.v10_gain >> 16) & 0x00FF));
            ret ^= unchecked((byte)((rpt.v10_gain >>  8) & 0x00FF));
            ret ^= unchecked((byte)((rpt.v10_gain      ) & 0x00FF));
            ret ^= unchecked((byte)((rpt.v50_gain >> 24) & 0x00FF));
            ret ^= unchecked((byte)((rpt.v50_gain >> 16) & 0x00FF));
            ret ^= unchecked((byte)((rpt.v50_gain >>  8) & 0x00FF));
            ret ^= unchecked((byte)((rpt.v50_gain      ) & 0x00FF));
            ret ^= unchecked((byte)((rpt.temp_offset >> 24) & 0x00FF));
            ret ^= unchecked((byte)((rpt.temp_offset >> 16) & 0x00FF));
            ret ^= unchecked((byte)((rpt.temp_offset >>  8) & 0x00FF));
            ret ^= unchecked((byte)((rpt.temp_offset      ) & 0x00FF));
            ret ^= unchecked((byte)((rpt.i_gain >> 24) & 0x00FF));
            ret ^= unchecked((byte)((rpt.i_gain >> 16) & 0x00FF));
            ret ^= unchecked((byte)((rpt.i_gain >>  8) & 0x00FF));
            ret ^= unchecked((byte)((rpt.i_gain      ) & 0x00FF));
            ret ^= unchecked((byte)((rpt.i_offset >> 24) & 0x00FF));
            ret ^= unchecked((byte)((rpt.i_offset >> 16) & 0x00FF));
            ret ^= unchecked((byte)((rpt.i_offset >>  8) & 0x00FF));
            ret ^= unchecked((byte)((rpt.i_offset      ) & 0x00FF));
            ret ^= unchecked((byte)((rpt.lo_i_gain >> 24) & 0x00FF));
            ret ^= unchecked((byte)((rpt.lo_i_gain >> 16) & 0x00FF));
            ret ^= unchecked((byte)((rpt.lo_i_gain >>  8) & 0x00FF));
            ret ^= unchecked((byte)((rpt.lo_i_gain      ) & 0x00FF));
            ret ^= unchecked((byte)((rpt.lo_i_offset >> 24) & 0x00FF));
            ret ^= unchecked((byte)((rpt.lo_i_offset >> 16) & 0x00FF));
            ret ^= unchecked((byte)((rpt.lo_i_offset >>  8) & 0x00FF));
            ret ^= unchecked((byte)((rpt.lo_i_offset      ) & 0x00FF));
            ret ^= rpt.major_version;
            ret ^= rpt.minor_version;
            ret ^= rpt.module_version;
            ret ^= rpt.response;
            return ret;
        }

        /// <summary>
        /// Tries to zero the gate drive and switch off both LEDs and the fan before closing. A
        /// failure in those commands is only logged, so the handle is still closed. It acts
        /// whenever a handle is held, even if Connect failed after opening it, and always clears
        /// m_bConnected.
        /// </summary>
        public override void Disconnect()
        {
            if (m_Pipe != -1)
            {
                try
                {
                    SetCurrent(0);      // Disable FET gate
                    SwitchOff (M_LED0); // Turn off LEDs.
                    SwitchOff (M_LED1);
                    SwitchOff (M_FAN); // turn off the Fan too
                }
                catch (Exception exc)
                {
                    Program.g_Logger.DebugWriteLine(ErrorLevel.ERROR, exc.StackTrace);
                }

                F32x_Close(m_Pipe);
                m_Pipe = -1;
            }
            m_bConnected = false;
        }
    }
}

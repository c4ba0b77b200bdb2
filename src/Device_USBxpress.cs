//*****************************************************************************
// FILE:    Device_USBxpress.cs
//
// EXPLANATION:
//  SiUSBXp.dll wrapper.
//
//*****************************************************************************
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Collections;

//*****************************************************************************

namespace IXMENEX
{

    /// <summary>
    /// The USBxpressDevice Interface acts as a wrapper around the SiUSBXp.dll.
    /// This interface handles the necessary error mappings and acts as a bridge
    /// between C# and C++.
    /// </summary>
    ///
    class Device_USBxpress : CBADevice
    {
        /// <summary>
        /// Each import returns a SiUSBXp status code, 0 (SI_SUCCESS) on success. The methods below
        /// turn any other code into a USBxpressException, either through ThrowOnFail or directly.
        /// </summary>
        [DllImport("SiUSBXp.dll")]
        private static extern int SI_GetNumDevices(out int lpdwNumDevices);

        /// <summary>
        /// The StringBuilder is marshaled as a writable buffer the library fills. Its capacity,
        /// SI_MAX_DEVICE_STRLEN, bounds the returned text, and dwFlags selects which string is
        /// returned; this code asks only for the description or the serial number.
        /// </summary>
        [DllImport("SiUSBXp.dll")]
        private static extern int SI_GetProductString
        (
            int dwDeviceNum, 
            StringBuilder lpvDeviceString, 
            int dwFlags
        );

        /// <summary>
        /// Opens the device at an enumeration index as reported by GetDevices and writes the new
        /// handle through cyHandle.
        /// </summary>
        [DllImport("SiUSBXp.dll")]
        private static extern int SI_Open
        (
            int    dwDevice, 
            ref uint cyHandle
        );
            
        [DllImport("SiUSBXp.dll")]
        private static extern int SI_Close(uint cyHandle);

        /// <summary>
        /// Every call here passes lpOverlapped as 0, so reads and writes run without an overlapped
        /// structure. The transferred count comes back through the ref parameter.
        /// </summary>
        [DllImport("SiUSBXp.dll")]
        private static extern int SI_Read
        (
            uint  cyHandle, 
            byte [] Buffer, 
            int   dwBytesToRead, 
            ref int  lpdwBytesReturned,
            int   lpOverlapped
        );
        
        [DllImport("SiUSBXp.dll")]
        private static extern int SI_Write
        (
            uint  cyHandle, 
            byte [] Buffer, 
            int   dwBytesToWrite, 
            ref int  lpdwBytesWritten,
            int   lpOverlapped
        );

        /// <summary>
        /// Takes no handle, so the timeouts are set through the library as a whole rather than on
        /// one opened device.
        /// </summary>
        [DllImport("SiUSBXp.dll")]
        private static extern int SI_SetTimeouts(int dwReadTimeout, int dwWriteTimeout);
        
        [DllImport("SiUSBXp.dll")]
        private static extern int SI_GetTimeouts(out int dwReadTimeout,  out int dwWriteTimeout);

        /// <summary>
        /// Reports the number of bytes waiting in the receive queue plus a queue status.
        /// BytesAvailable uses only the count.
        /// </summary>
        [DllImport("SiUSBXp.dll")]
        private static extern int SI_CheckRXQueue
        (
            uint cyHandle,
           out   uint lpdwNumBytesInQueue, 
           out   uint lpdwQueueStatus
        );

        /// <summary>
        /// A nonzero byte requests flushing of the transmit buffer and the receive buffer
        /// respectively.
        /// </summary>
        [DllImport("SiUSBXp.dll")]
        private static extern int SI_FlushBuffers(uint cyHandle, byte FlushTransmit, byte FlushReceive);

        /**************************************************************************
        * Method: GetDevices
        * Description:
        *   This method will attempt to query all the usb devices connected.  It will
        * return a list holding the index and serial number of every GarlaZo
        * device found.  If none is found, the list is empty.
        **************************************************************************/
        public static List<ConnectInfo> GetDevices()
        {
            int iNumDevices;

            // Throws only when the device count itself cannot be read. A failure while reading one
            // device's strings stops the scan and returns the matches found so far. Example: with
            // three devices where index 1 matches and reading index 2's description fails, the
            // list holds just index 1.
            int ret = SI_GetNumDevices(out iNumDevices);
            if (ret != SI_SUCCESS) throw new USBxpressException(ret);

            StringBuilder builder = new StringBuilder(SI_MAX_DEVICE_STRLEN);
            List<ConnectInfo> connects = new List<ConnectInfo>();

            for (int i = 0; i < iNumDevices; ++i)
            {
                // Clearing the builder before each call keeps text from the previous device out of
                // the comparison.
                builder.Length = 0;
                ret = SI_GetProductString(i, builder, SI_RETURN_DESCRIPTION);
                if (ret != SI_SUCCESS)
                {
                    break;
                }

                // The match is exact and case-sensitive against mc_ProductString. Any other device
                // served by the library is skipped.
                if (builder.ToString() == mc_ProductString)
                {
                    builder.Length = 0;
                    ret = SI_GetProductString(i, builder, SI_RETURN_SERIAL_NUMBER);
                    if (ret != SI_SUCCESS)
                    {
                        break;
                    }

                    // Records the library index i, which Connect later passes to SI_Open, together
                    // with the serial and this class's type.
                    connects.Add(new ConnectInfo(i, builder.ToString(), typeof(Device_USBxpress)));
                }
            }

            return connects;
        } //*** End of Method GetDevices ***

        /**************************************************************************
        * Class: CBACmdBlock
        **************************************************************************/
        private enum CommandCode : byte
        {
            /*From Challenger Firmware Specs*/
            REPORT_VERSION = 0x01,
            TURN_ON        = 0x03,
            TURN_OFF       = 0x04,
            SET_VGATE      = 0x05,
            SET_TCAL       = 0x06,
            SET_SN         = 0x07,
            GET_CALIB      = 0x08
        }

        /// <summary>
        /// Builds one command frame of ArgsLength + 2 bytes: the command code, ArgsLength argument
        /// bytes (zero unless set), then a checksum. With ArgsLength 16 every frame is 18 bytes.
        /// </summary>
        private class CBACmdBlock
        {
            /// <summary>
            /// ToBytes sizes the frame from this value at call time, while m_Args was sized at
            /// construction. Frame and arguments therefore line up only while the value stays as it
            /// was when the block was built.
            /// </summary>
            public static int ArgsLength = 16;

            private CommandCode m_Command;
            private byte[] m_Args;
            private byte   m_CheckSum;

            public CBACmdBlock(CommandCode Command)
            {
                m_Command = Command;
                m_Args    = new byte[ArgsLength];
            }

            public CommandCode Command
            {
                get
                {
                    return this.m_Command;
                }
                set
                {
                    this.m_Command = value;
                }
            }

            /// <summary>
            /// index must lie between 0 and ArgsLength - 1; any other value throws
            /// IndexOutOfRangeException from the array access.
            /// </summary>
            public void SetArg(int index, byte value)
            {
                this.m_Args[index] = value;
            }

            public byte[] ToBytes()
            {
                byte[] toBytes = new byte[ArgsLength + 2];
                int curIndex = 0;

                toBytes[curIndex++] = (byte)this.m_Command;
                Array.Copy(this.m_Args, 0, toBytes, curIndex, this.m_Args.Length);
                curIndex += this.m_Args.Length;
                
                // The checksum covers toBytes.Length - 1 = 17 bytes, the command and all
                // arguments. The last slot is still 0 at this point and is left out.
                this.m_CheckSum = this.CalcChecksum(toBytes, toBytes.Length - 1);
                toBytes[curIndex++] = this.m_CheckSum;

                return toBytes;
            }

            /// <summary>
            /// XOR of the bytes, seeded with 0xAA. Example: TURN_ON (0x03) with first argument 0x08
            /// and the rest 0 gives 0xAA ^ 0x03 = 0xA9, then 0xA9 ^ 0x08 = 0xA1, so the frame ends
            /// in 0xA1.
            /// </summary>
            private byte CalcChecksum(byte[] bytes, int Length)
            {
                byte Value = (byte)0xAA;

                for (int iCount = 0; iCount < Length; iCount++)
                {
                    Value = (byte)(Value ^ bytes[iCount]);
                }
                return Value;
            }
        }

        /**************************************************************************
        * SiUSBXp constants
        **************************************************************************/
        public const int SI_SUCCESS              = 0x00;

        /* SIUSBXP Errors */
        public const int SI_DEVICE_NOT_FOUND     = 0xFF;
        public const int SI_INVALID_HANDLE       = 0x01;
        public const int SI_READ_ERROR           = 0x02;
        public const int SI_RX_QUEUE_NOT_READY   = 0x03;
        public const int SI_WRITE_ERROR          = 0x04;
        public const int SI_RESET_ERROR          = 0x05;
        public const int SI_INVALID_PARAMETER    = 0x06;
        public const int SI_INVALID_REQUEST_LENGTH = 0x07;
        public const int SI_DEVICE_IO_FAILED     = 0x08;
        public const int SI_INVALID_BAUDRATE     = 0x09;
        public const int SI_FUNCTION_NOT_SUPPORTED = 0x0A;
        public const int SI_GLOBAL_DATA_ERROR    = 0x0B;
        public const int SI_SYSTEM_ERROR_CODE    = 0x0C;
        public const int SI_READ_TIMED_OUT       = 0x0D;
        public const int SI_WRITE_TIMED_OUT      = 0x0E;
        public const int SI_IO_PENDING           = 0x0F;

        /// <summary>
        /// Codes for short transfers detected by the wrapper itself. They lie outside the library
        /// codes 0x00 to 0x0F and 0xFF, so USBxpressException gives them their own messages.
        /// </summary>
        public const int USER_INCORRECT_BYTES_RECEIVED = 0x00000080;
        public const int USER_INCORRECT_BYTES_WRITTEN  = 0x00000081;

// GetProductString() function flags
        private const int SI_RETURN_SERIAL_NUMBER	= 0x00;
        private const int SI_RETURN_DESCRIPTION		= 0x01;
        private const int SI_RETURN_LINK_NAME		= 0x02;
        private const int SI_RETURN_VID				= 0x03;
        private const int SI_RETURN_PID				= 0x04;

        private const int SI_RX_NO_OVERRUN	= 0x00;

// SI_CheckRXQueue() Return Codes
        private const int SI_RX_EMPTY   = 0x00;
        private const int SI_RX_OVERRUN = 0x01;
        private const int SI_RX_READY	= 0x02;

//  Configuration Initializers and Constraints
        private const int SI_MAX_DEVICE_STRLEN	= 256;
        private const int SI_MAX_READ_SIZE	= (4 * 1024);
        private const int SI_MAX_WRITE_SIZE	= (4 * 1024);

        // Bit mask constants for SI_SetBreak()
        private const int SI_HELD_INACTIVE	        = 0x00;
        private const int SI_HELD_ACTIVE			= 0x01;
        private const int SI_FIRMWARE_CONTROLLED	= 0x02;

        // Bit mask constants for SI_SetFlowControl()
        private const int SI_RECEIVE_FLOW_CONTROL	= 0x02;

        private const int SI_TRANSMIT_ACTIVE_SIGNAL	= 0x03;

        private const int SI_STATUS_INPUT	= 0x00;
        private const int SI_HANDSHAKE_LINE	= 0x01;

        // IO ports
        private const int SI_GPIO_0 = 0x01;
        private const int SI_GPIO_1 = 0x02;
        private const int SI_GPIO_2 = 0x04;
        private const int SI_GPIO_3 = 0x08;

        private const int SI_CP2101_VERSION = 0x01;
        private const int SI_CP2102_VERSION = 0x02;
        private const int SI_CP2103_VERSION = 0x03;

        // Switch masks
        public const byte M_SW0        = 0x01;
        public const byte M_SW1        = 0x02;
        public const byte M_FAN        = 0x04;
        public const byte M_LED0       = 0x08;
        public const byte M_LED1       = 0x20;
        public const byte M_CHARGER    = 0x40;
        public const byte M_NOTEST     = 0x80;
        /// <summary>
        /// M_CTRL_MASK (0xAC) is the OR of M_FAN, M_LED0, M_LED1 and M_NOTEST, and M_INPUT_MASK
        /// (0xEC) adds M_CHARGER. SwitchOn and SwitchOff keep only the M_CTRL_MASK bits of their
        /// argument.
        /// </summary>
        public const byte M_CTRL_MASK  = 0xAC;
        public const byte M_INPUT_MASK = 0xEC;

        /// <summary>
        /// Serializes native reads, writes and receive-queue checks on this instance, so threads
        /// sharing it do not interleave calls on the handle.
        /// </summary>
        private object m_ReadWriteLock = new object();

        /// <summary>
        /// Must equal the device's description string exactly for GetDevices to list the device.
        /// </summary>
        private const string mc_ProductString = "GarlaZo CBAIII (Computerized Battery Analyzer)";

        private bool m_bConnected;
        private int m_Index;
        /// <summary>
        /// 0 means no open handle. Disconnect tests this value, not m_bConnected, to decide whether
        /// to close.
        /// </summary>
        private uint m_Handle;
        private string m_DeviceSerial;

        public Device_USBxpress()
        {
        }

        public override bool Connected { get { return this.m_bConnected; } }
        public override int DeviceIndex { get { return this.m_Index; } }
        public override string DeviceSerial { get { return this.m_DeviceSerial; } }

        /// <summary>
        /// Converts any nonzero status into a USBxpressException carrying that code.
        /// </summary>
        private void ThrowOnFail(int SiStatus)
        {
            if (SiStatus != SI_SUCCESS)
            {
                throw new USBxpressException(SiStatus);
            }
        }

        /// <summary>
        /// Connect to the CBA using USBxpress
        /// </summary>
        /// <param name="deviceId">The index of the CBA to connect.</param>
        public override void Connect(int deviceId, string deviceSerial)
        {
            // A second Connect on a connected instance throws, so Disconnect must come first.
            if (this.m_bConnected)
            {
                throw new ApplicationException("Already connected.");
            }
            this.m_Handle = 0;
            uint handle = 0;
            this.m_Index = deviceId;
            this.m_DeviceSerial = deviceSerial;
            // If SI_Open fails, the exception leaves m_bConnected false and m_Handle 0, although
            // index and serial already hold the new values.
            this.ThrowOnFail(SI_Open(this.m_Index, ref handle));
            this.m_Handle = handle;
            // Set before the first command. If the following write fails, the instance stays
            // marked connected with an open handle, and Disconnect is still needed to close it.
            this.m_bConnected = true;
            // USER_INCORRECT_BYTES_RECEIVED is 0x80, which survives the M_CTRL_MASK filter and
            // equals the M_NOTEST bit, so this sends a TURN_ON frame whose first argument is 0x80.
            this.SwitchOn(USER_INCORRECT_BYTES_RECEIVED);
        }

        /// <summary>
        /// Sends one complete frame. Neither this method nor its callers check m_bConnected, so
        /// m_Handle must already be open.
        /// </summary>
        private void WriteCommand(CBACmdBlock cmd)
        {
            byte[] cmdBytes = cmd.ToBytes();
            int bytesWritten = 0;

            lock (this.m_ReadWriteLock)
            {
                this.ThrowOnFail(SI_Write(this.m_Handle, cmdBytes, cmdBytes.Length, ref bytesWritten, 0));
            }

            // Only the native call is under the lock. The count check runs after it and throws
            // USER_INCORRECT_BYTES_WRITTEN when fewer than the frame's 18 bytes were accepted.
            if (bytesWritten != cmdBytes.Length)
            {
                throw new USBxpressException(USER_INCORRECT_BYTES_WRITTEN);
            }
        }

        /// <summary>
        /// Set the CBAIII's current to the desired pulse width modulation value.
        /// </summary>
        /// <param name="load">2 bytes [Bit11, Bit10, Bit9, Bit8 Bit7, Bit6, Bit5, Bit4, Bit3, Bit2, Bit1, Bit0]</param>
        public override void SetCurrent(uint load)
        {
            Program.g_Logger.WriteLine(ErrorLevel.DEBUG2, "Setting Current: " + load.ToString());

            CBACmdBlock cmd = new CBACmdBlock(CommandCode.SET_VGATE);
            // Only the low 12 bits of load are sent: bits 8 to 11 in the first argument and bits 0
            // to 7 in the second. Example: load 0x1234 gives arguments 0x02 and 0x34, so it goes
            // out as 0x234 and higher bits are dropped without error.
            cmd.SetArg(0, (byte)((load >> 8) & 0x0F));
            cmd.SetArg(1, (byte)(load & 0xFF));

            this.WriteCommand(cmd);
        }

        public void ReadCalibBlock()
        {
            if (!this.m_bConnected)
            {
                throw new System.ApplicationException("Not connected.");
            }
            Program.g_Logger.WriteLine(ErrorLevel.DEBUG4, "Sending Request For Calibration block");

            // Sends a frame whose 16 arguments are all zero. This method only writes the request
            // and reads no reply.
            CBACmdBlock cmd = new CBACmdBlock(CommandCode.GET_CALIB);

            this.WriteCommand(cmd);
        }

        /// <summary>
        /// Set the USBxpress read and write timeouts.
        /// </summary>
        /// <param name="readTimeout"></param>
        /// <param name="writeTimeout"></param>
        public override void SetTimeouts(int readTimeout, int writeTimeout)
        {
            // Needs no open handle and checks no connection, since the native call takes none.
            this.ThrowOnFail(SI_SetTimeouts(readTimeout, writeTimeout));
        }

        public void FlushBuffers()
        {
            // The two 1 arguments flush both directions. This call is not taken under
            // m_ReadWriteLock and does not check the connection.
            ThrowOnFail(SI_FlushBuffers(this.m_Handle, 1, 1));
        }

        public override bool BytesAvailable()
        {
            if (!this.m_bConnected)
            {
                throw new System.ApplicationException("Not connected.");
            }
            uint bytesAvailable;
            lock (this.m_ReadWriteLock)
            {
                uint queueStatus;
                // queueStatus is discarded, so any nonzero byte count returns true whatever the
                // queue state.
                this.ThrowOnFail(SI_CheckRXQueue(this.m_Handle, out bytesAvailable, out queueStatus));
            }
            return bytesAvailable != 0u;
        }

        /// <summary>
        /// Read a state packet from the CBA.
        /// </summary>
        public override CBAPacket ReadState()
        {
            int bytesReceived = 0;
            // Reads exactly one packet of USBXpressPacket.ByteLength bytes. A successful read that
            // returns fewer bytes throws USER_INCORRECT_BYTES_RECEIVED instead of returning a
            // partial packet. No connection check is made here.
            byte[] rdbuffer = new byte[USBXpressPacket.ByteLength];
            lock (this.m_ReadWriteLock)
            {
                this.ThrowOnFail(SI_Read(this.m_Handle, rdbuffer, rdbuffer.Length, ref bytesReceived, 0));
            }

            if (bytesReceived != rdbuffer.Length)
            {
                throw new USBxpressException(USER_INCORRECT_BYTES_RECEIVED);
            }

            return USBXpressPacket.FromBytes(rdbuffer);
        }

        /// <summary>
        /// Turn on one of the switches on the CBAIII.
        /// </summary>
        /// <param name="switchSelect">The hex value of the switch to turn on.</param>
        public override void SwitchOn(byte switchSelect)
        {
            Program.g_Logger.WriteLine(ErrorLevel.DEBUG2, "Switching On: " + switchSelect.ToString());
            CBACmdBlock cmd = new CBACmdBlock(CommandCode.TURN_ON);
            // Bits outside M_CTRL_MASK are cleared. For example, M_SW0 | M_FAN (0x05) is sent as
            // 0x04, and M_SW0 alone sends 0x00.
            cmd.SetArg(0, (byte)(switchSelect & M_CTRL_MASK));
            this.WriteCommand(cmd);
        }


        /// <summary>
        /// Turn off one of the switches on the CBAIII.
        /// </summary>
        /// <param name="switchSelect">The hex value of the switch to turn off.</param>
        public override void SwitchOff(byte switchSelect)
        {
            CBACmdBlock cmd = new CBACmdBlock(CommandCode.TURN_OFF);
            // Same masking as SwitchOn, but this method writes no log line.
            cmd.SetArg(0, (byte)(switchSelect & M_CTRL_MASK));
            this.WriteCommand(cmd);
        }

        /// <summary>
        /// Can run repeatedly or after a failed Connect: when m_Handle is 0 it only clears
        /// m_bConnected.
        /// </summary>
        public override void Disconnect()
        {
            //if not already disconnected
            if (this.m_Handle != 0)
            {
                //turn off load and outputs
                try
                {
                    // Commands run in order. The first one that throws skips the rest of this
                    // block, but the error is only logged and the handle is still closed below.
                    this.SetCurrent(0);
                    this.SwitchOff(M_LED0);
                    this.SwitchOff(M_LED1);
                    this.SwitchOff(M_FAN);

                    // Sends the same TURN_ON 0x80 frame as Connect.
                    this.SwitchOn(USER_INCORRECT_BYTES_RECEIVED);
                }
                catch (Exception e)
                {
                    Program.g_Logger.DebugWriteLine(ErrorLevel.ERROR, e.StackTrace);
                }

                // Waits 50 ms after the last command before closing the handle.
                System.Threading.Thread.Sleep(50);

                // The close status is only logged. A failing close does not throw, and the handle
                // is still reset to 0.
                int ret = SI_Close(this.m_Handle);
                Program.g_Logger.DebugWriteLine
                (
                    ErrorLevel.DEBUG,
                    Environment.TickCount.ToString() + " Disconnected, returned: " + ret.ToString()
                );
                this.m_Handle = 0;
            }
            this.m_bConnected = false;
        }

    } //*** End of Class Device_USBxpress ***

    /// <summary>
    /// Carries a library or wrapper status code, with a message picked by GetMessage when the
    /// exception is built.
    /// </summary>
    public class USBxpressException : Exception
    {
        private int m_ErrorCode;

        public USBxpressException(int ErrorCode)
            : base(GetMessage(ErrorCode))
        {
            this.m_ErrorCode = ErrorCode;
        }

        private static string GetMessage(int ErrorCode)
        {
            // Cases match the Device_USBxpress constants: 255 is SI_DEVICE_NOT_FOUND, 1 to 15 are
            // the other SI_* errors, and 0x80 and 0x81 are the wrapper codes. Any other value,
            // including 0, gets Unknown error.
            switch (ErrorCode)
            {
                case 255:
                    return "Device Not found.";
                case 1:
                    return "Invalid Handle.";
                case 2:
                    return "Read Error.";
                case 3:
                    return "RX Queue Not Ready.";
                case 4:
                    return "Write Error.";
                case 5:
                    return "Reset Error.";
                case 6:
                    return "Invalid Parameter.";
                case 7:
                    return "Invalid Request Length.";
                case 8:
                    return "Device IO Failed.";
                case 9:
                    return "Invalid baud rate.";
                case 10:
                    return "Function not supported.";
                case 11:
                    return "Global data error.";
                case 12:
                    return "System error code.";
                case 13:
                    return "Read timed out.";
                case 14:
                    return "Write timed out.";
                case 15:
                    return "IO pending.";
                // Custom Wrapper USBXpress wrapper errors...
                case 0x0080:
                    return "Incorrect number of bytes received.";
                case 0x0081:
                    return "Incorrect number of bytes written.";
                default:
                    return "Unknown error.";
            }
        }
    }
} //*** End of Namespace IXMENEX ***

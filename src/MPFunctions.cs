using System;
using System.Runtime.InteropServices;

namespace IXMENEX
{
    /// <summary>
    /// Cdecl wrappers for the mpusbapi.dll exports, plus the two endpoint handles of one device
    /// connection.
    /// </summary>
    class MPFunctions
    {
        #region Declarations

        /// <summary>
        /// Result codes returned by the read and write calls.
        /// </summary>
        public const int MPUSB_FAIL = 0x00;
        public const int MPUSB_SUCCESS = 0x01;
        /// <summary>
        /// Direction values for the dwDir argument of _MPUSBOpen.
        /// </summary>
        public const int MP_WRITE = 0x00;
        public const int MP_READ = 0x01;
        public const int MAX_NUM_MPUSB_DEV = 127;

        #endregion Declarations

        #region MPUSB API dll function wrappers

        // HANDLE MPUSBOpen(
        //	DWORD instance,
        //	const char *pVID_PID,
        //	const char *pEP,
        //	DWORD dwDir,
        //	DWORD dwReserved
        // );
        [DllImport("mpusbapi.dll", EntryPoint = "_MPUSBOpen", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr _MPUSBOpen(int instance, string pVID_PID, string pEP, UInt32 dwDir, UInt32 dwReserved);

        // DWORD MPUSBGetDeviceCount(
        //	const char *pVID_PID
        // );

        [DllImport("mpusbapi.dll", EntryPoint = "_MPUSBGetDeviceCount", CallingConvention = CallingConvention.Cdecl)]
        public static extern int _MPUSBGetDeviceCount(string pVID_PID);

        // BOOL MPUSBClose(
        //    HANDLE handle
        // );
        [DllImport("mpusbapi.dll", EntryPoint = "_MPUSBClose", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool _MPUSBClose(IntPtr handle);

        // DWORD MPUSBRead(
        //	HANDLE handle, 	LPVOID pData, DWORD dwLen, LPDWORD pLength, DWORD dwMilliseconds
        // );
        [DllImport("mpusbapi.dll", EntryPoint = "_MPUSBRead", CallingConvention = CallingConvention.Cdecl)]
        public static extern int _MPUSBRead(IntPtr handle, byte[] pData, int dwLen, uint[] pLength, int dwMilliseconds);

        // DWORD MPUSBWrite(
        //	HANDLE handle, LPVOID pData, DWORD dwLen, LPDWORD pLength, DWORD dwMilliseconds
        // );
        [DllImport("mpusbapi.dll", EntryPoint = "_MPUSBWrite", CallingConvention = CallingConvention.Cdecl)]
        public static extern int _MPUSBWrite(IntPtr handle, byte[] pData, int dwLen, uint[] pLength, int dwMilliseconds);

        // DWORD MPUSBGetDeviceDescriptor(
        //	HANDLE handle, LPVOID pDevDsc, DWORD dwLen, LPDWORD pLength
        // );
        [DllImport("mpusbapi.dll", EntryPoint = "_MPUSBGetDeviceDescriptor", CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt32 _MPUSBGetDeviceDescriptor(IntPtr handle, byte[] pDevDsc, UInt32 dwLen, uint[] pLength);

        // DWORD MPUSBGetConfigurationDescriptor(
        //	HANDLE handle, BYTE bIndex, LPSTR pDevDsc, DWORD dwLen, LPDWORD pLength
        // );
        [DllImport("mpusbapi.dll", EntryPoint = "_MPUSBGetConfigurationDescriptor", CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt32 _MPUSBGetConfigurationDescriptor(IntPtr handle, Byte bIndex, byte[] pDevDsc, UInt32 dwLen, uint[] pLength);

        // DWORD MPUSBGetStringDescriptor(
        //	HANDLE handle, BYTE bIndex, WORD wLangId, LPSTR pDevDsc, DWORD dwLen, LPDWORD pLength
        // );
        [DllImport("mpusbapi.dll", EntryPoint = "_MPUSBGetStringDescriptor", CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt32 _MPUSBGetStringDescriptor(IntPtr handle, byte bIndex, UInt16 wLangId, byte[] pDevDsc, UInt32 dwLen, uint[] pLength);

        // DWORD MPUSBGetDLLVersion(
        // );
        [DllImport("mpusbapi.dll", EntryPoint = "_MPUSBGetDLLVersion", CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt32 _MPUSBGetDLLVersion();

        #endregion MPUSB API dll function wrappers

        #region Fields

        /// <summary>
        /// Handles obtained from _MPUSBOpen; each is released through _MPUSBClose.
        /// </summary>
        internal IntPtr EP1OUTHandle;
        internal IntPtr EP1INHandle;
        internal bool Attached;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Both handles must be positive, so 0 or a negative value such as -1 counts as invalid.
        /// The non-short-circuit &amp; evaluates both handles.
        /// </summary>
        internal Boolean ValidHandles
        {
            get
            {
                return ((EP1INHandle.ToInt32() > 0) & (EP1OUTHandle.ToInt32() > 0));
            }
        }
        #endregion Properties
    }
}

using System;
using System.Runtime.InteropServices;

namespace IXMENEX
{
    /// <summary>
    /// This is the COPYDATASTRUCT structure for WinMessageData posted from
    /// AutoMate via Client.dll wrapper (ClientContainer.cs).  The struct has
    /// to be reused (instead of recreated on each WndProc call) such that
    /// the embedded string only grows larger on calling FromMarshalPtr. We
    /// need the structure to be visible by the library so that WinMessageData
    /// given to the consumer's chart control can be updated.
    /// </summary>
    [StructLayout ( LayoutKind.Sequential, CharSet = CharSet.Unicode )]
    public struct CopyData
    {
        /// <summary>
        /// Arbitrary value to be passed through
        /// (e.g. WndProc in AutoMate).
        /// </summary>
        public IntPtr dwData;

        /// <summary>
        /// Sending program's string length in bytes.
        /// </summary>
        public int cbData;

        /// <summary>
        /// Sending program's (not null terminated) string.
        /// </summary>
        [MarshalAs ( UnmanagedType.LPWStr )]
        public string lpData;
    }

    /// <summary>Window messages and wParam codes the main window handles.</summary>
    internal static class WM
    {
        public const int WM_DEVICECHANGE = 0x219;
        public const int DBT_DEVNODES_CHANGED = 7;
    }

    /// <summary>WM_COPYDATA codes sent between instances (dwData).</summary>
    internal enum CodesFromApplication
    {
        CBA_ARG_LIST = 47
    }
}

/*
 * Reads one byte at a fixed memory address, then sets, clears or flips its 0x02 bit and writes the
 * byte back.
 */
namespace IXMENEX {
    using System;
    using System.Runtime.InteropServices;

    public static class rtsAccess {
        private static int mcsAddress = 0xCFEC;

        public static void set_rts() {
            byte tmp = System.Runtime.InteropServices.Marshal.ReadByte((IntPtr)mcsAddress);
            tmp |= 0x02;
            System.Runtime.InteropServices.Marshal.WriteByte((IntPtr)mcsAddress, tmp);
        }
        public static void clear_rts() {
            byte tmp = System.Runtime.InteropServices.Marshal.ReadByte((IntPtr)mcsAddress);
            // 0xFD has every bit but 0x02 set, so only that bit is cleared and the other bits keep
            // their values.
            tmp &= 0xFD;
            System.Runtime.InteropServices.Marshal.WriteByte((IntPtr)mcsAddress, tmp);
        }
        public static void toggle_rts() {
            byte tmp = 0;
            tmp = System.Runtime.InteropServices.Marshal.ReadByte((IntPtr)mcsAddress);
            tmp ^= 0x02;
            System.Runtime.InteropServices.Marshal.WriteByte((IntPtr)mcsAddress, tmp);
        }
    }
}

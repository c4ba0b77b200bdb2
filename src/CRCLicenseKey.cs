/*
 * Checks product license keys made of five or six dash-separated hexadecimal segments, each read
 * as a 16-bit value. A key must first pass a CRC over the licensee, the machine name and segments
 * 0–3, and the result must equal segment 4. Then the bit swaps registered through AddSwapBits are
 * undone, in reverse order, on segments 0–3. A chained CRC over the licensee and machine name, the
 * product code, the expiry, the user data and a private key string must then equal segment 3.
 * Expiry dates are stored as a day count from 1 January 1970.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

using Microsoft.VisualBasic;

namespace IXMENEX
{
    /// <summary>
    /// Holds one key's licensee, name, date, serial, key string and Multi flag; after construction
    /// only Name can be changed, since the Serial setter discards its value.
    /// </summary>
    internal class KeyInfo
    {
        private string m_Licensee;
        private string m_Name;
        private DateTime m_LicenseDate;
        private uint m_Serial;
        private string m_LicenseKey;
        private bool m_Multi;

        public KeyInfo(string Licensee, string Name, DateTime LicenseDate, uint Serial, string LicenseKey, bool Multi)
        {
            m_Licensee = Licensee;
            m_Name = Name;
            m_Serial = Serial;
            m_LicenseKey = LicenseKey;
            m_LicenseDate = LicenseDate;
            m_Multi = Multi;
        }
        public string Licensee
        {
            get { return m_Licensee; }
        }
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }
        public DateTime LicenseDate
        {
            get { return m_LicenseDate; }
        }
        public uint Serial
        {
            get { return m_Serial; }
            set { ; }
        }
        public string LicenseKey
        {
            get { return m_LicenseKey; }
        }
        public bool Multi
        {
            get { return m_Multi; }
        }
    }

    public class LicenseKey
    {
        private enum MapFileChecksumErrors : int
        {
            CHECKSUM_SUCCESS = 0,
            CHECKSUM_OPEN_FAILURE,
            CHECKSUM_MAP_FAILURE,
            CHECKSUM_MAPVIEW_FAILURE,
            CHECKSUM_UNICODE_FAILURE
        }

        private const string _Module = "LicenseKey";

        /// <summary>
        /// Segment 5 exists only in six-segment keys and carries the upper 16 bits of the user
        /// data.
        /// </summary>
        private enum Segments : int
        {
            iProdCode = 0,
            iExpire = 1,
            iUserData = 2,
            iCRC = 3,
            iCRC2 = 4,
            iUserDataU = 5
        }
        /// <summary>
        /// One registered swap: SwapBit flips bit iBit2 of segment iWord1 and bit iBit1 of segment
        /// iWord2.
        /// </summary>
        private struct TBits
        {
            public byte iWord1;
            public byte iBit1;
            public byte iWord2;
            public byte iBit2;
        }

        /// <summary>
        /// This stays null until the first AddSwapBits call, and m_nSwaps always equals its length,
        /// so validating with no swaps registered skips the loop.
        /// </summary>
        private TBits[] m_Bits;
        private int m_nSwaps;

        // API CopyMemory function needed for MapFileAndCheckSum.

        [DllImport("kernel32", EntryPoint = "RtlMoveMemory", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern void CopyMemory(int lpDest, int lpSource, int nBytes);

        [DllImport("IMAGEHLP.DLL", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern int MapFileAndCheckSumA(string FileName, int HeaderSum, int CheckSum);

        /// <summary>
        /// Reads segment 1 exactly as it appears in the key, without undoing swaps or checking
        /// either CRC, so it returns a date even for a key that would fail ValidateKey.
        /// </summary>
        internal DateTime ExtractExpirationDate(string LicenseKey)
        {
            string[] KeySegs;

            if (!SplitKey(LicenseKey, out KeySegs)) { return DateTime.MinValue; }

            DateTime Base = new DateTime(1970, 1, 1);
            // For example, segment "0064" is 100, giving 100 days after the base date.
            TimeSpan Span = new TimeSpan(SegmentValue(KeySegs[(int)Segments.iExpire]), 0, 0, 0);
            return Base + Span;
        }

        public LicenseKey()
        {
        }

        /// <summary>
        /// Runs only the first-stage check that ValidateKey also runs; it does not descramble the
        /// key, compare the product code or use the private key.
        /// </summary>
        internal bool TestKey(string LicenseKey, string Licensee, string MachineName)
        {
            string[] KeySegs;

            if (!SplitKey(LicenseKey, out KeySegs)) { return false; }

            int CRC;
            byte[] Bytes;
            Bytes = System.Text.Encoding.Unicode.GetBytes((Licensee + MachineName + KeySegs[(int)Segments.iProdCode] + KeySegs[(int)Segments.iExpire] + KeySegs[(int)Segments.iUserData] + KeySegs[(int)Segments.iCRC]).ToUpper());
            CRC = this.CRC(Bytes, 0);
            return CRC == SegmentValue(KeySegs[(int)Segments.iCRC2]);
        }

        /// <summary>
        /// Returns false with ExpireDate at DateTime.MinValue and UserData at 0 whenever the split
        /// or either CRC check fails.
        /// </summary>
        internal bool ValidateKey(string LicenseKey, string PrivateKey, string Licensee, string MachineName, int ProductCode, out DateTime ExpireDate, out ushort UserData)
        {
            string[] KeySegs;
            ushort CRC1, CRC2, CRC3, CRC4;
            int i;
            ExpireDate = DateTime.MinValue;
            UserData = 0;
            if (!SplitKey(LicenseKey, out KeySegs)) { return false; }

            byte[] Bytes;
            // The segments are already uppercase from SplitKey, so this string matches the one
            // TestKey hashes.
            Bytes = System.Text.Encoding.Unicode.GetBytes((Licensee + MachineName).ToUpper() + KeySegs[(int)Segments.iProdCode] + KeySegs[(int)Segments.iExpire] + KeySegs[(int)Segments.iUserData] + KeySegs[(int)Segments.iCRC]);
            CRC1 = CRC(Bytes, 0);
            if (CRC1 != SegmentValue(KeySegs[(int)Segments.iCRC2]))
            {
                return false;
            }

            // Flipping a bit twice restores it, so walking the list backwards undoes swaps applied
            // in registration order; segment 4 is never touched because word indexes stop at 3.
            for (i = m_nSwaps - 1; i >= 0; i += -1)
            {
                SwapBit(m_Bits[i], KeySegs);
            }

            // The second condition already held at the check above, so only the product code
            // decides this. On a mismatch the chain below is seeded with the full-key CRC instead.
            if ((ProductCode == SegmentValue(KeySegs[(int)Segments.iProdCode])) && (SegmentValue(KeySegs[(int)Segments.iCRC2]) == CRC1))
            {
                Bytes = System.Text.Encoding.Unicode.GetBytes((Licensee + MachineName).ToUpper());
                CRC1 = this.CRC(Bytes, 0);
            }
            Bytes = System.Text.Encoding.Unicode.GetBytes(KeySegs[(int)Segments.iProdCode].ToUpper());
            // Each CRC call is seeded with the previous result, so the product code, expiry, user
            // data and private key are folded into one running value in this exact order.
            CRC2 = this.CRC(Bytes, CRC1);
            Bytes = System.Text.Encoding.Unicode.GetBytes(KeySegs[(int)Segments.iExpire].ToUpper());
            CRC3 = this.CRC(Bytes, CRC2);
            Bytes = System.Text.Encoding.Unicode.GetBytes(KeySegs[(int)Segments.iUserData].ToUpper());
            CRC3 = this.CRC(Bytes, CRC3);
            Bytes = System.Text.Encoding.Unicode.GetBytes(PrivateKey.ToUpper());
            CRC4 = this.CRC(Bytes, CRC3);
            if (CRC4 == SegmentValue(KeySegs[(int)Segments.iCRC]))
            {
                DateTime Base = new DateTime(1970, 1, 1);
                TimeSpan Span = new TimeSpan(SegmentValue(KeySegs[(int)Segments.iExpire]), 0, 0, 0);
                ExpireDate = Base + Span;
                UserData = SegmentValue(KeySegs[(int)Segments.iUserData]);
                return true;
            }
            return false;

        }

        /// <summary>
        /// This overload is the same as the one above, except that it widens UserData to 32 bits
        /// for six-segment keys.
        /// </summary>
        internal bool ValidateKey(string LicenseKey, string PrivateKey, string Licensee, string MachineName, int ProductCode, out DateTime ExpireDate, out uint UserData)
        {
            string[] KeySegs;
            ushort CRC1, CRC2, CRC3, CRC4;
            int i;
            ExpireDate = DateTime.MinValue;
            UserData = 0;
            if (!SplitKey(LicenseKey, out KeySegs)) { return false; }

            byte[] Bytes;
            Bytes = System.Text.Encoding.Unicode.GetBytes((Licensee + MachineName).ToUpper() + KeySegs[(int)Segments.iProdCode] + KeySegs[(int)Segments.iExpire] + KeySegs[(int)Segments.iUserData] + KeySegs[(int)Segments.iCRC]);
            CRC1 = CRC(Bytes, 0);
            if (CRC1 != SegmentValue(KeySegs[(int)Segments.iCRC2]))
            {
                return false;
            }

            for (i = m_nSwaps - 1; i >= 0; i += -1)
            {
                SwapBit(m_Bits[i], KeySegs);
            }

            if ((ProductCode == SegmentValue(KeySegs[(int)Segments.iProdCode])) && (SegmentValue(KeySegs[(int)Segments.iCRC2]) == CRC1))
            {
                Bytes = System.Text.Encoding.Unicode.GetBytes((Licensee + MachineName).ToUpper());
                CRC1 = this.CRC(Bytes, 0);
            }
            Bytes = System.Text.Encoding.Unicode.GetBytes(KeySegs[(int)Segments.iProdCode].ToUpper());
            CRC2 = this.CRC(Bytes, CRC1);
            Bytes = System.Text.Encoding.Unicode.GetBytes(KeySegs[(int)Segments.iExpire].ToUpper());
            CRC3 = this.CRC(Bytes, CRC2);
            Bytes = System.Text.Encoding.Unicode.GetBytes(KeySegs[(int)Segments.iUserData].ToUpper());
            CRC3 = this.CRC(Bytes, CRC3);
            Bytes = System.Text.Encoding.Unicode.GetBytes(PrivateKey.ToUpper());
            CRC4 = this.CRC(Bytes, CRC3);
            if (CRC4 == SegmentValue(KeySegs[(int)Segments.iCRC]))
            {
                DateTime Base = new DateTime(1970, 1, 1);
                TimeSpan Span = new TimeSpan(SegmentValue(KeySegs[(int)Segments.iExpire]), 0, 0, 0);
                ExpireDate = Base + Span;
                UserData = SegmentValue(KeySegs[(int)Segments.iUserData]);
                if (KeySegs.Length > 5)
                {
                    // For example, segment 2 "0012" and segment 5 "0003" give 0x00030012.
                    UserData += (uint)SegmentValue(KeySegs[(int)Segments.iUserDataU]) << 16;
                }
                return true;
            }
            return false;

        }

        /// <summary>
        /// The byte &lt; 0 tests can never be true. Only the upper bounds reject input.
        /// Registration order matters, because ValidateKey undoes the swaps last-first.
        /// </summary>
        internal void AddSwapBits(byte Word1, byte Bit1, byte Word2, byte Bit2)
        {
            if (Word1 < 0 | Word1 > 3 | Word2 < 0 | Word2 > 3)
            {
                throw new ArgumentException("Word1 and Word2 must be between 0 and 3.");
            }
            if (Bit1 < 0 | Bit1 > 15 | Bit2 < 0 | Bit2 > 15)
            {
                throw new ArgumentException("Bit1 and Bit2 must be between 0 and 15.");
            }
            m_nSwaps += 1;
            // Array.Resize creates the array when m_Bits is still null.
            Array.Resize(ref m_Bits, m_nSwaps);

            m_Bits[m_nSwaps - 1].iWord1 = Word1;
            m_Bits[m_nSwaps - 1].iBit1 = Bit1;
            m_Bits[m_nSwaps - 1].iWord2 = Word2;
            m_Bits[m_nSwaps - 1].iBit2 = Bit2;
        }

        /// <summary>
        /// A key without any dash fails with KeySegs set to null. A key that splits into any count
        /// other than 5 or 6 fails, though KeySegs is still assigned.
        /// </summary>
        private bool SplitKey(string LicenseKey, out string[] KeySegs)
        {
            if (!LicenseKey.Contains("-")) { KeySegs = null;  return false; }
            // Letter O is read as the digit zero before parsing, in both cases.
            LicenseKey = LicenseKey.Replace("o", "0");
            LicenseKey = LicenseKey.Replace("O", "0");
            char[] seps = new char[] { '-' };
            KeySegs = LicenseKey.ToUpper().Split(seps);
            if ((KeySegs.Length != 5) && (KeySegs.Length != 6))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Parses up to four hex digits into a ushort. Pairs are read from the right into Bytes[0]
        /// and then Bytes[1]. On a little-endian machine "1234" yields 0x34, then 0x12, then
        /// 0x1234.
        /// </summary>
        private ushort SegmentValue(string HexString)
        {
            byte[] Bytes = new byte[2];
            int i;
            int Index = 0;

            // Odd-length or over-long segments give 0 rather than an error. Non-hex characters
            // make byte.Parse throw.
            if ((HexString.Length % 2) != 0) { return 0; }
            if ((HexString.Length > 4)) { return 0; }
            for (i = HexString.Length - 1; i >= 0; i += -2)
            {
                Bytes[Index] = byte.Parse(HexString.Substring(i - 1, 2), System.Globalization.NumberStyles.HexNumber);
                Index = Index + 1;
            }

            return BitConverter.ToUInt16(Bytes, 0);
        }

        /// <summary>
        /// Each half toggles one bit. If the bit is set it is cleared, otherwise it is set. For
        /// example, flipping bit 0 of "0001" gives "0000".
        /// </summary>
        private void SwapBit(TBits BitList, string[] KeySegs)
        {
            if ((SegmentValue(KeySegs[BitList.iWord1]) & Convert.ToInt32(Math.Pow(2, BitList.iBit2))) == Convert.ToInt32(Math.Pow(2, BitList.iBit2)))
            {
                KeySegs[BitList.iWord1] = HexWORD((ushort)(SegmentValue(KeySegs[BitList.iWord1]) & ~Convert.ToInt32(Math.Pow(2, BitList.iBit2))));
            }
            else
            {
                KeySegs[BitList.iWord1] = HexWORD((ushort)(SegmentValue(KeySegs[BitList.iWord1]) | Convert.ToInt32(Math.Pow(2, BitList.iBit2))));

            }
            if ((SegmentValue(KeySegs[BitList.iWord2]) & Convert.ToInt32(Math.Pow(2, BitList.iBit1))) == Convert.ToInt32(Math.Pow(2, BitList.iBit1)))
            {
                KeySegs[BitList.iWord2] = HexWORD((ushort)(SegmentValue(KeySegs[BitList.iWord2]) & ~Convert.ToInt32(Math.Pow(2, BitList.iBit1))));
            }
            else
            {
                KeySegs[BitList.iWord2] = HexWORD((ushort)(SegmentValue(KeySegs[BitList.iWord2]) | Convert.ToInt32(Math.Pow(2, BitList.iBit1))));
            }
        }

        /// <summary>
        /// Bitwise CRC-16 with polynomial 0x1021 (4129), taking each byte's bits least-significant
        /// first. Passing an earlier result as InputCrc continues that checksum over more data. One
        /// byte 0x01 from seed 0 gives 0x9188.
        /// </summary>
        private ushort CRC(byte[] Buffer, ushort InputCrc)
        {
            bool MSB;
            int i;
            int j;
            ushort Crc;
            Crc = InputCrc;
            for (i = 0; i < Buffer.Length; i++)
            {
                for (j = 0; j <= 7; j++)
                {
                    // The feedback bit is the CRC's top bit XORed with data bit j.
                    MSB = ((Crc & 0x8000) == 0x8000) ^ ((Buffer[i] & Convert.ToInt32(Math.Pow(2, j))) == Convert.ToInt32(Math.Pow(2, j)));
                    // Masking with 0x7FFF before doubling drops the old top bit, so this is a
                    // 16-bit left shift.
                    Crc = (ushort)((Crc & (0x8000 - 1)) * 2);
                    if (MSB)
                    {
                        Crc ^= 4129;
                    }
                }
            }
            return Crc;
        }

        /// <summary>
        /// Always four uppercase digits, so SwapBit's output parses back through SegmentValue.
        /// </summary>
        private string HexWORD(ushort WORD)
        {
            return WORD.ToString("X4");
        }

        /// <summary>
        /// Returns true only when the native call returns 0, CheckSum is non-zero and it differs
        /// from HeaderSum.
        /// </summary>
        internal bool ExeIsPatched(string FilePath)
        {
            int HeaderSum = 0;
            int CheckSum = 0;
            int result = MapFileAndCheckSumA(FilePath, CheckSum, HeaderSum);

            if ((result == 0) && (CheckSum != 0) & (!(CheckSum == HeaderSum)))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

    }
}

/*
 * Static helpers that move data between bytes, hex text, strings and marshalled structs, plus time
 * formatting and a file-open dialog. Each Write method copies a value into the caller's buffer at
 * offset and moves that ref offset forward, so successive calls lay fields out back to back. The
 * hex parsers show a message box when parsing fails instead of throwing. Multi-byte values go
 * through BitConverter, so they use the machine's byte order.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Resources;

namespace Utilities
{
    internal class ByteHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static long Timestamp()
        {
            // Ticks are 100-nanosecond units of local time.
            return DateTime.Now.Ticks;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] HexToBytes(string hex)
        {
            // Removes the separator that BytesToHex appends after each byte, so that output can be
            // parsed back.
            hex = hex.Replace(StringResources.GetString(300), "");
            // The output is half the stripped length, rounded down: "0A1B2C" gives {0x0A, 0x1B,
            // 0x2C}. A pair that fails to parse shows a message box and leaves its byte 0, and the
            // loop goes on with the later bytes in place.
            byte[] array = new byte[hex.Length / 2];
            int num = 0;
            for (int i = 0; i < hex.Length; i += 2)
            {
                try
                {
                    array[num++] = Convert.ToByte(hex.Substring(i, 2), 16);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.ToString(), StringResources.GetString(306));
                }
            }
            return array;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte HexToByte(string hex)
        {
            // Returns 0 both for a valid "00" and after a parse failure; only the message box
            // tells them apart.
            byte result = 0;
            try
            {
                result = Convert.ToByte(hex, 16);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), StringResources.GetString(306));
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ExtractBetween(string startMarker, string endMarker, string text)
        {
            string result = "";
            try
            {
                // Starts one character past the first startMarker index and stops at the first
                // endMarker, which fits one-character markers: "[", "]" and "a[ x ]b" give indexes
                // 1 and 5, so Substring(2, 3) is " x ", trimmed to "x". A position out of range
                // falls to the catch and returns an empty string.
                result = text.Substring(text.IndexOf(startMarker) + 1, text.IndexOf(endMarker) - text.IndexOf(startMarker) - 1).Trim();
            }
            catch (Exception)
            {
                result = "";
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static object BytesToStruct(byte[] bytes, Type type)
        {
            // Returns null when the array is shorter than the marshalled size, and extra bytes are
            // ignored. The bytes pass through unmanaged memory because PtrToStructure reads from a
            // pointer.
            int num = Marshal.SizeOf(type);
            if (num > bytes.Length)
            {
                return null;
            }
            IntPtr intPtr = Marshal.AllocHGlobal(num);
            Marshal.Copy(bytes, 0, intPtr, num);
            object result = Marshal.PtrToStructure(intPtr, type);
            Marshal.FreeHGlobal(intPtr);
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static object BytesToStructAt(byte[] bytes, Type type, int offset)
        {
            // Reads from offset instead of 0: a 4-byte struct at offset 6 needs at least 10 bytes,
            // or null is returned.
            int num = Marshal.SizeOf(type);
            if (num > bytes.Length - offset)
            {
                return null;
            }
            IntPtr intPtr = Marshal.AllocHGlobal(num);
            Marshal.Copy(bytes, offset, intPtr, num);
            object result = Marshal.PtrToStructure(intPtr, type);
            Marshal.FreeHGlobal(intPtr);
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string BytesToHex(byte[] bytes)
        {
            StringBuilder stringBuilder = new StringBuilder();
            for (int i = 0; i < bytes.Length; i++)
            {
                // Each byte is formatted with a resource format string and followed by the
                // separator that HexToBytes strips, so the result ends with a separator.
                stringBuilder.Append(bytes[i].ToString(StringResources.GetString(318)) + StringResources.GetString(300));
            }
            return stringBuilder.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string FormatTime(float milliseconds)
        {
            // Splits the value into whole minutes, remaining whole seconds and remaining
            // milliseconds, formats each with a resource format and joins them with a resource
            // separator: 125300 gives 2, 5 and 300.
            return Math.Floor(milliseconds / 60000f).ToString(StringResources.GetString(326)) + StringResources.GetString(0) + Math.Floor((milliseconds % 60000f / 1000f)).ToString(StringResources.GetString(326)) + StringResources.GetString(0) + Math.Floor((milliseconds % 60000f % 1000f)).ToString(StringResources.GetString(334));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static float ParseTime(string time)
        {
            string[] array = time.Split(':');
            // Expects minutes:seconds:milliseconds as integers: "2:05:300" gives 2*60000 + 5*1000
            // + 300 = 125300. Fewer than three parts or non-numeric text throws, and parts after
            // the third are ignored.
            return int.Parse(array[0]) * 60000 + int.Parse(array[1]) * 1000 + int.Parse(array[2]);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ShowOpenFileDialog(ref string fileName)
        {
            // Cleared first, so a cancelled dialog leaves the caller with an empty name; the
            // dialog starts in a folder under the startup path named by a resource string.
            fileName = "";
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.InitialDirectory = Application.StartupPath + StringResources.GetString(344);
            openFileDialog.Filter = StringResources.GetString(360);
            openFileDialog.Multiselect = false;
            if (openFileDialog.ShowDialog() != DialogResult.OK)
            {
                return false;
            }
            fileName = openFileDialog.FileName;
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string BytesToString(byte[] bytes)
        {
            // Treats the array as zero-terminated and decodes only the bytes before the first
            // zero; with no zero, the whole array is decoded. What Encoding.Default maps to
            // depends on the runtime and the system.
            int num = -1;
            for (int i = 0; i < bytes.Length; i++)
            {
                if (bytes[i] == 0)
                {
                    num = i;
                    break;
                }
            }
            if (num > -1)
            {
                return Encoding.Default.GetString(bytes, 0, num);
            }
            return Encoding.Default.GetString(bytes);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int SizeOf(Type type)
        {
            return Marshal.SizeOf(type);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteByte(byte[] buffer, byte value, ref int offset)
        {
            buffer[offset] = value;
            offset++;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteUInt16(byte[] buffer, ushort value, ref int offset)
        {
            Buffer.BlockCopy(BitConverter.GetBytes(value), 0, buffer, offset, 2);
            offset += 2;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteInt16(byte[] buffer, short value, ref int offset)
        {
            Buffer.BlockCopy(BitConverter.GetBytes(value), 0, buffer, offset, 2);
            offset += 2;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteUInt32(byte[] buffer, uint value, ref int offset)
        {
            Buffer.BlockCopy(BitConverter.GetBytes(value), 0, buffer, offset, 4);
            offset += 4;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteInt32(byte[] buffer, int value, ref int offset)
        {
            Buffer.BlockCopy(BitConverter.GetBytes(value), 0, buffer, offset, 4);
            offset += 4;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteUInt64(byte[] buffer, ulong value, ref int offset)
        {
            Buffer.BlockCopy(BitConverter.GetBytes(value), 0, buffer, offset, 8);
            offset += 8;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteBytes(byte[] buffer, byte[] data, ref int offset)
        {
            Buffer.BlockCopy(data, 0, buffer, offset, data.Length);
            offset += data.Length;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteBytesUnsigned(byte[] buffer, byte[] data, ref uint offset)
        {
            // Same as WriteBytes, but with a uint offset that is cast to int for the copy.
            Buffer.BlockCopy(data, 0, buffer, (int)offset, data.Length);
            offset += Convert.ToUInt32(data.Length);
        }

        /// <summary>
        /// Copies all of data but moves the offset by length: 3 data bytes with length 8 at offset
        /// 0 leave offset at 8 and bytes 3 to 7 untouched.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteBytesAt(byte[] buffer, byte[] data, int length, ref int offset)
        {
            Buffer.BlockCopy(data, 0, buffer, offset, data.Length);
            offset += length;
        }

        /// <summary>
        /// Copies length bytes from offset into a new array; bounds outside source make
        /// Buffer.BlockCopy throw.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] SubArray(byte[] source, int offset, int length)
        {
            byte[] array = new byte[length];
            Buffer.BlockCopy(source, offset, array, 0, length);
            return array;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ushort ReadUInt16(byte[] buffer, int offset)
        {
            byte[] array = new byte[2];
            Buffer.BlockCopy(buffer, offset, array, 0, 2);
            // Decodes in machine byte order: bytes 0x34, 0x12 give 0x1234 on a little-endian
            // machine.
            return BitConverter.ToUInt16(array, 0);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] StructToBytes(object structure)
        {
            // Marshals the structure into unmanaged memory and copies its marshalled size back
            // into a new array, the reverse of BytesToStruct for the same type.
            int num = Marshal.SizeOf(structure);
            byte[] array = new byte[num];
            IntPtr intPtr = Marshal.AllocHGlobal(num);
            Marshal.StructureToPtr(structure, intPtr, fDeleteOld: false);
            Marshal.Copy(intPtr, array, 0, num);
            Marshal.FreeHGlobal(intPtr);
            return array;
        }
    }
}

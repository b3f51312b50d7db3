/*
 * Returns UI and format strings by fixed offset; any offset not listed yields an empty string.
 */
using System.Runtime.CompilerServices;

namespace Resources
{
    /// <summary>
    /// 字符串表，按偏移取
    /// </summary>
    internal class StringResources
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetString(int offset)
        {
            switch (offset)
            {
                // The offsets are keys, not indexes: 202 gives No device selected, but 203 falls
                // through to the default.
                case 0: return ":";
                case 176: return "ATK UT70";
                case 202: return "No device selected";
                case 218: return "Device disconnected";
                case 230: return "Device connected";
                case 242: return "Device already open";
                case 270: return "Device found";
                case 284: return "Device not found";
                case 300: return " ";
                case 306: return "Error";
                // X2, 00 and 000 are .NET numeric format strings: two hex digits, and zero padding
                // to two or three digits.
                case 318: return "X2";
                case 326: return "00";
                case 334: return "000";
                case 344: return "\\Data";
                case 360: return "CSV files (*.csv)|*.csv|All files (*.*)|*.*";
                default: return "";
            }
        }
    }
}

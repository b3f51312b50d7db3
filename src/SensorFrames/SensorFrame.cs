/*
 * Describes a frame made only of 16-bit unsigned fields: four header words, then 17 samples, then
 * current, temperature, power, status and scaling words, ending in a CRC, with reserved words
 * between the groups.
 */
using System.Runtime.InteropServices;

namespace SensorFrames
{
    internal struct SensorFrame
    {
        public ushort Channel;
        public ushort Sequence;
        public ushort Length;
        public ushort Reserved1;
        /// <summary>
        /// The samples are marshalled inline as exactly 17 elements, so the frame is 4 + 17 + 9 =
        /// 30 ushorts, or 60 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
        public ushort[] Samples;
        public ushort Reserved2;
        public ushort Current;
        public ushort Temperature;
        public ushort Power;
        public ushort Status;
        public ushort Reserved3;
        public ushort Range;
        public ushort Offset;
        public ushort Gain;
        public ushort Crc;
    }
}

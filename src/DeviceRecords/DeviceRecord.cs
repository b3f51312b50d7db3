/*
 * Groups an integer id, size and version with a GUID and a fixed-width text label in one record.
 */
using System;
using System.Runtime.InteropServices;

namespace DeviceRecords
{
    internal struct DeviceRecord
    {
        public int Id;
        public int Size;
        public int Version;
        public Guid Uuid;
        /// <summary>
        /// The label is marshalled inline as a buffer of 255 characters rather than as a pointer to
        /// a string.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 255)]
        public string Label;
    }
}

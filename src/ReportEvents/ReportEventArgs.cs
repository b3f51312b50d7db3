/*
 * Carries the bytes of a received report to handlers; the array reference is stored as given, not
 * copied.
 */
using System;
using System.Runtime.CompilerServices;

namespace ReportEvents
{
    internal class ReportEventArgs : EventArgs
    {
        public byte[] Data;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ReportEventArgs(byte[] data)
        {
            Data = data;
        }
    }
}

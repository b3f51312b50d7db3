/*
 * Wraps a 65-byte report buffer whose first byte is the report ID and whose other 64 bytes carry
 * the payload, as HidReader.WriteReport fills it.
 */
using System.Runtime.CompilerServices;

namespace TELTAVIK
{
    public class HidReportData
    {
        public byte[] reportBuffer;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] SetReportID(byte reportID)
        {
            reportBuffer[0] = reportID;
            return reportBuffer;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public HidReportData()
        {
            reportBuffer = new byte[65];
        }
    }
}

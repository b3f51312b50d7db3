/*
 * Unit tests of three model types with no device: OfflineDataGroupModel's summary strings,
 * FrameEntity.GetBuffer's byte layout and HidDeviceInfo equality.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Xunit;

namespace TELTAVIK.Tests
{
    public class ModelTests
    {
        [Fact]
        public void GroupSummaryTexts()
        {
            // Invariant culture keeps the decimal separator a dot in 999.00 and 1.50.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            OfflineDataGroupModel small = new OfflineDataGroupModel(1, 500, 3725, 12, 999, 5);
            // 3725 s is 1 h 2 min 5 s; 500 stays in ms, while 1500 becomes 1.5s below.
            Assert.Equal("01:02:05", small.GetTimeTotal());
            Assert.Equal("500ms", small.GetTimeInterval());
            Assert.Equal("12 p", small.GetPointNum());
            Assert.Equal("999.00 mAH", small.GetAH());
            Assert.Equal("5.00 mWH", small.GetWH());

            OfflineDataGroupModel large = new OfflineDataGroupModel(1, 1500, 59, 0, 1500, 2250);
            Assert.Equal("00:00:59", large.GetTimeTotal());
            Assert.Equal("1.5s", large.GetTimeInterval());
            // 1500 mAH and 2250 mWH pass 1000 and switch to AH and WH, giving 1.50 and 2.25.
            Assert.Equal("1.50 AH", large.GetAH());
            Assert.Equal("2.25 WH", large.GetWH());
        }

        [Fact]
        public void GetBufferEndsWithTheLowByteOfTheSum()
        {
            FrameEntity frame = new FrameEntity();
            frame.Heard = 0xEE;
            frame.FunctionID = FrameFunction.PreciseRecords;
            frame.Lenght = 4;
            frame.FrameData = new byte[] { 1, 5, 0xE8, 0x03 };
            frame.End = 0xFF;
            // 0xEE + 0x70 + 4 + 1 + 5 + 0xE8 + 3 = 0x253
            Assert.Equal(new byte[] { 0xEE, 0x70, 4, 1, 5, 0xE8, 0x03, 0x53, 0xFF }, frame.GetBuffer());
        }

        [Fact]
        public void EqualDeviceInfosAreOneInAHashSet()
        {
            // Two instances with equal fields count as one, which requires HidDeviceInfo to agree
            // in both Equals and GetHashCode.
            HashSet<HidDeviceInfo> devices = new HashSet<HidDeviceInfo>();
            devices.Add(new HidDeviceInfo(0x19F5, 0x6666, 1, "UT70A123", "/dev/hidraw0"));
            devices.Add(new HidDeviceInfo(0x19F5, 0x6666, 1, "UT70A123", "/dev/hidraw0"));
            Assert.Single(devices);
        }
    }
}

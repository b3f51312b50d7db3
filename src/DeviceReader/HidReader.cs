/*
 * Wraps one HidDevice to find, open, close and write reports to a HID device. The constructor
 * attaches the caller's report handler and the status forwarder to the device. FindDevices then
 * rebuilds the device, selects the first one it enumerates and opens it, after which WriteReport
 * can send data. Incoming reports go straight to the caller's handler, while status changes are
 * raised again through StatusChanged. Open and close results are printed to the console.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using TELTAVIK;
using ChannelResults;
using HidDevices;
using StatusEvents;
using ReportEvents;
using Resources;

namespace DeviceReader
{
    internal class HidReader
    {
        public int timeoutMs;

        /// <summary>
        /// Non-null from the constructor on; FindDevices replaces it with a new instance on every
        /// call.
        /// </summary>
        private HidDevice hidDevice;

        /// <summary>
        /// Null until FindDevices finds at least one device; while it is null, ConnectDevice and
        /// DisconnectDevice only print a message and ToString throws.
        /// </summary>
        public HidDeviceInfo selectedDevice;

        private List<HidDeviceInfo> deviceList;

        public byte[] inputBuffer;

        public List<byte> responseData;

        /// <summary>
        /// Kept so that RecreateDevice can attach the same report handler to each replacement
        /// device.
        /// </summary>
        private EventHandler<ReportEventArgs> dataReceivedHandler;

        public event EventHandler<StatusEventArgs> StatusChanged;

        public bool IsConnected
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return hidDevice != null && hidDevice.IsOpen();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public HidReader(EventHandler<ReportEventArgs> handler)
        {
            timeoutMs = 2000;
            deviceList = new List<HidDeviceInfo>();
            inputBuffer = new byte[64];
            responseData = new List<byte>();
            InitializeDevice(handler);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeDevice(EventHandler<ReportEventArgs> handler)
        {
            hidDevice = new HidDevice();
            hidDevice.Report.SetReportID(0);
            hidDevice.AddReportReceived(handler);
            dataReceivedHandler = handler;
            hidDevice.AddStatusChanged(OnStatusChanged);
        }

        /// <summary>
        /// Acts as a toggle: with no selection it only prints a message, an open device is closed,
        /// and a closed one is opened on selectedDevice.DevicePath.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConnectDevice()
        {
            if (selectedDevice == null)
            {
                Console.WriteLine(StringResources.GetString(202));
            }
            else if (hidDevice.IsOpen())
            {
                hidDevice.Close();
                Console.WriteLine(StringResources.GetString(218));
            }
            else
            {
                hidDevice.Open(selectedDevice.DevicePath);
                Console.WriteLine(StringResources.GetString(230));
            }
        }

        /// <summary>
        /// Unlike ConnectDevice, this never opens the device; with no selection or a closed device,
        /// nothing changes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DisconnectDevice()
        {
            if (selectedDevice == null)
            {
                Console.WriteLine(StringResources.GetString(202));
            }
            else if (hidDevice.IsOpen())
            {
                hidDevice.Close();
                Console.WriteLine(StringResources.GetString(218));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RecreateDevice()
        {
            hidDevice = new HidDevice();
            hidDevice.Report.SetReportID(0);
            hidDevice.AddReportReceived(dataReceivedHandler);
            hidDevice.AddStatusChanged(OnStatusChanged);
        }

        /// <summary>
        /// Closes and replaces the device, then enumerates. A null or empty list returns
        /// DeviceNotFound and leaves selectedDevice unchanged. Otherwise index 0 is selected and
        /// opened through ConnectDevice if it is not already open.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ChannelResult FindDevices()
        {
            if (hidDevice != null)
            {
                hidDevice.Close();
            }
            RecreateDevice();
            if (hidDevice.IsOpen())
            {
                Console.WriteLine(StringResources.GetString(242));
                ConnectDevice();
            }
            deviceList = hidDevice.GetDevices();
            if (deviceList != null && deviceList.Count != 0)
            {
                selectedDevice = deviceList[0];
                Console.WriteLine(StringResources.GetString(270));
            }
            else
            {
                Console.WriteLine(StringResources.GetString(284));
                return ChannelResult.DeviceNotFound;
            }
            if (!hidDevice.IsOpen())
            {
                ConnectDevice();
            }
            return ChannelResult.Success;
        }

        /// <summary>
        /// Clears responseData first, so even a NotConnected return leaves it empty. Byte 0 of the
        /// 65-byte report holds the report ID, so the data goes in from byte 1 and at most 64 bytes
        /// are copied: length 100 copies 64, and length 10 copies 10 and leaves the rest zero.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal ChannelResult WriteReport(byte[] data, int length)
        {
            responseData.Clear();
            if (!hidDevice.IsOpen())
            {
                return ChannelResult.NotConnected;
            }
            HidReportData report = new HidReportData();
            report.SetReportID(0);
            int copyLength = (length <= report.reportBuffer.Length - 1) ? length : report.reportBuffer.Length - 1;
            Buffer.BlockCopy(data, 0, report.reportBuffer, 1, copyLength);
            return hidDevice.Write(report);
        }

        /// <summary>
        /// Attached to every device instance, so subscribers to StatusChanged keep getting events
        /// after FindDevices recreates the device.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void OnStatusChanged(object sender, StatusEventArgs e)
        {
            StatusChanged?.Invoke(this, e);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            return selectedDevice.ToString();
        }

        /// <summary>
        /// Busy-waits by polling DateTime.Now until the given time has passed, holding the calling
        /// thread the whole time; zero or a negative value returns after one check, and the result
        /// is always true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Delay(int milliseconds)
        {
            DateTime start = DateTime.Now;
            double elapsed;
            do
            {
                elapsed = (DateTime.Now - start).TotalMilliseconds;
            }
            while (elapsed < milliseconds);
            return true;
        }

        /// <summary>
        /// Needs no selection, unlike DisconnectDevice; a device that is already closed is left as
        /// it is.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReleaseDevice()
        {
            if (hidDevice.IsOpen())
            {
                hidDevice.Close();
                Console.WriteLine(StringResources.GetString(218));
            }
        }
    }
}

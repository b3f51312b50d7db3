/*
 * Finds UT70 testers among Linux hidraw nodes and exchanges 64-byte reports with one of them.
 * GetDevices scans sysfs under the optional UT70_HID_ROOT prefix. Open opens the node twice, once
 * for writing and once for reading, and starts a background thread. That thread reads whole
 * reports, puts byte 0 of Report's buffer in front of each and raises reportReceived. Write sends
 * a report's whole buffer on the write stream. Close may be called by a caller or by the reader
 * itself when a read fails; whichever takes readStream first does the teardown and raises
 * statusChanged(false).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using TELTAVIK;
using ChannelResults;
using StatusEvents;
using ReportEvents;

namespace HidDevices
{
    /// <summary>
    /// Linux hidraw 设备：在 sysfs 中查找 UT70，收发 64 字节报告。
    /// 设置 UT70_HID_ROOT（默认为空）放在 /sys 与 /dev 之前。
    /// </summary>
    internal class HidDevice
    {
        private const ushort VendorID = 0x19F5;

        private const ushort ProductID = 0x6666;

        /// <summary>
        /// Bytes per read from the node; each raised report is one byte longer.
        /// </summary>
        private const int ReportLength = 64;

        /// <summary>
        /// Its buffer sets the write stream's buffer size in Open and supplies byte 0 of every
        /// received report.
        /// </summary>
        public HidReportData Report;

        private EventHandler<ReportEventArgs> reportReceived;

        private EventHandler<StatusEventArgs> statusChanged;

        /// <summary>
        /// Non-null only between a successful Open and Close; IsOpen and the reader loop both test
        /// it.
        /// </summary>
        private FileStream readStream;

        private FileStream writeStream;

        private Thread readThread;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public HidDevice()
        {
            Report = new HidReportData();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddReportReceived(EventHandler<ReportEventArgs> handler)
        {
            reportReceived += handler;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddStatusChanged(EventHandler<StatusEventArgs> handler)
        {
            statusChanged += handler;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsOpen()
        {
            return readStream != null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<HidDeviceInfo> GetDevices()
        {
            List<HidDeviceInfo> devices = new List<HidDeviceInfo>();
            string root = Environment.GetEnvironmentVariable("UT70_HID_ROOT") ?? "";
            string classPath = root + "/sys/class/hidraw";
            if (!Directory.Exists(classPath))
            {
                return devices;
            }
            string[] nodes = Directory.GetFileSystemEntries(classPath);
            // The ordinal sort keeps the result order the same across calls for the same set of
            // nodes.
            Array.Sort(nodes, StringComparer.Ordinal);
            foreach (string node in nodes)
            {
                // Each hidraw entry links to its device, whose uevent has lines such as
                // HID_ID=0003:000019F5:00006666; this is split on ':' into three hex fields, and
                // fields 1 and 2 are compared with the vendor and product.
                string uevent = Path.Combine(node, "device", "uevent");
                if (!File.Exists(uevent))
                {
                    continue;
                }
                string[] id = null;
                string serial = "";
                foreach (string line in File.ReadAllLines(uevent))
                {
                    if (line.StartsWith("HID_ID="))
                    {
                        id = line.Substring(7).Split(':');
                    }
                    else if (line.StartsWith("HID_UNIQ="))
                    {
                        // If HID_UNIQ is absent, the serial stays empty.
                        serial = line.Substring(9);
                    }
                }
                // The match is by vendor and product only, so each connected tester yields its own
                // entry; the /dev path is built from the node name under the same root.
                if (id != null && id.Length == 3 && Convert.ToUInt32(id[1], 16) == VendorID && Convert.ToUInt32(id[2], 16) == ProductID)
                {
                    devices.Add(new HidDeviceInfo(VendorID, ProductID, 0, serial, root + "/dev/" + Path.GetFileName(node)));
                }
            }
            return devices;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ChannelResult Open(string path)
        {
            try
            {
                // Both handles share the node through FileShare.ReadWrite; readStream is assigned
                // last, so if either open throws it stays unassigned here and IsOpen reports
                // false.
                writeStream = new FileStream(path, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, Report.reportBuffer.Length);
                readStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, ReportLength);
            }
            catch (Exception)
            {
                // Only the write stream can exist at this point; it is released so nothing stays
                // open after DeviceNotFound.
                writeStream?.Dispose();
                writeStream = null;
                return ChannelResult.DeviceNotFound;
            }
            // The thread gets this stream as its state, so it can later tell whether it is still
            // the current one.
            readThread = new Thread(ReadReports);
            // As a background thread, a blocked read cannot keep the process alive.
            readThread.IsBackground = true;
            readThread.Start(readStream);
            statusChanged?.Invoke(this, new StatusEventArgs(true));
            return ChannelResult.Success;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ChannelResult Write(HidReportData report)
        {
            // A local copy, because a Close on another thread may null the field between the check
            // and the write.
            FileStream stream = writeStream;
            if (stream == null)
            {
                return ChannelResult.NotConnected;
            }
            try
            {
                stream.Write(report.reportBuffer, 0, report.reportBuffer.Length);
                stream.Flush();
            }
            catch (Exception)
            {
                // A disposed or lost node shows up as an exception and is reported as
                // NotConnected.
                return ChannelResult.NotConnected;
            }
            return ChannelResult.Success;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Close()
        {
            // The swap lets only one of several concurrent Close calls, from the caller or from
            // the reader thread, do the teardown; the others return at once.
            FileStream stream = Interlocked.Exchange(ref readStream, null);
            if (stream == null)
            {
                return;
            }
            stream.Dispose();
            writeStream.Dispose();
            writeStream = null;
            // 等读线程收完手上的报告，免得它抢走下一次连接的报告
            if (readThread != Thread.CurrentThread)
            {
                // The wait is skipped when the reader thread itself is closing, since it cannot
                // wait for its own end; otherwise it lasts at most one second.
                readThread.Join(1000);
            }
            statusChanged?.Invoke(this, new StatusEventArgs(false));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReadReports(object state)
        {
            FileStream stream = (FileStream)state;
            byte[] buffer = new byte[ReportLength];
            // The identity test stops an old reader once Close or a new Open has replaced
            // readStream, so it forwards nothing more.
            while (ReadReport(stream, buffer) && stream == readStream)
            {
                // A fresh 65-byte array for each report, so handlers may keep it: byte 0 comes
                // from Report's buffer and bytes 1 to 64 are the data read.
                byte[] report = new byte[ReportLength + 1];
                report[0] = Report.reportBuffer[0];
                Buffer.BlockCopy(buffer, 0, report, 1, ReportLength);
                reportReceived?.Invoke(this, new ReportEventArgs(report));
            }
            // If the stream is still current, the read failed on its own, for example because the
            // device went away; closing here raises statusChanged(false).
            if (stream == readStream)
            {
                Close();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool ReadReport(FileStream stream, byte[] buffer)
        {
            try
            {
                int count = 0;
                // Read may return fewer bytes than asked for, so the loop continues until all 64
                // have arrived.
                while (count < buffer.Length)
                {
                    int read = stream.Read(buffer, count, buffer.Length - count);
                    // Zero means end of stream; a partly read report is dropped.
                    if (read <= 0)
                    {
                        return false;
                    }
                    count += read;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}

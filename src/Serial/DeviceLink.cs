/*
 * Turns reports from an HidReader into FrameEntity values for subscribers. The HidReader is built
 * with HandleReport as its callback. Each report is parsed into the one shared Frame, and
 * frameReceived is raised unless paused; LastBuffer and HasNewData are updated in every case for
 * code that polls. Requests go the other way through Transport: OpenPort, ClosePort and
 * DisconnectPort forward to FindDevices, ConnectDevice and DisconnectDevice, and SendPacket
 * forwards to WriteReport.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using TELTAVIK;
using ChannelResults;
using ReportEvents;
using DeviceReader;

namespace Serial
{
	internal class DeviceLink
	{
		public HidReader Link;

		private List<byte> receiveBuffer;

		private bool paused;

		private EventHandler statusChanged;

		private EventHandler frameReceived;

		private string[] portNames;

		private List<byte> pendingBytes;

		private object syncRoot;

		public FrameEntity Frame;

		public HidReader Transport;

		public bool HasNewData;

		public byte[] LastBuffer;

		private byte[] workBuffer;

		public List<byte> GetReceiveBuffer()
		{
			return receiveBuffer;
		}

		public void SetReceiveBuffer(List<byte> value)
		{
			receiveBuffer = value;
		}

		public bool GetPaused()
		{
			return paused;
		}

		public void SetPaused(bool value)
		{
			paused = value;
		}

		public void AddStatusChanged(EventHandler handler)
		{
			// A lock-free add: the handler is combined with the last seen list and published only
			// if the field still holds that list; otherwise it retries, so concurrent
			// subscriptions are not lost.
			EventHandler eventHandler = statusChanged;
			while (true)
			{
				EventHandler eventHandler2 = eventHandler;
				EventHandler eventHandler3 = (EventHandler)Delegate.Combine(eventHandler2, handler);
				eventHandler = Interlocked.CompareExchange(ref statusChanged, eventHandler3, eventHandler2);
				if (eventHandler == eventHandler2)
				{
					break;
				}
			}
		}

		public void RemoveStatusChanged(EventHandler handler)
		{
			// The same compare-and-swap retry as AddStatusChanged, removing instead of combining.
			EventHandler eventHandler = statusChanged;
			while (true)
			{
				EventHandler eventHandler2 = eventHandler;
				EventHandler eventHandler3 = (EventHandler)Delegate.Remove(eventHandler2, handler);
				eventHandler = Interlocked.CompareExchange(ref statusChanged, eventHandler3, eventHandler2);
				if (eventHandler == eventHandler2)
				{
					break;
				}
			}
		}

		public void AddFrameReceived(EventHandler handler)
		{
			EventHandler eventHandler = frameReceived;
			while (true)
			{
				EventHandler eventHandler2 = eventHandler;
				EventHandler eventHandler3 = (EventHandler)Delegate.Combine(eventHandler2, handler);
				eventHandler = Interlocked.CompareExchange(ref frameReceived, eventHandler3, eventHandler2);
				if (eventHandler == eventHandler2)
				{
					break;
				}
			}
		}

		public void RemoveFrameReceived(EventHandler handler)
		{
			EventHandler eventHandler = frameReceived;
			while (true)
			{
				EventHandler eventHandler2 = eventHandler;
				EventHandler eventHandler3 = (EventHandler)Delegate.Remove(eventHandler2, handler);
				eventHandler = Interlocked.CompareExchange(ref frameReceived, eventHandler3, eventHandler2);
				if (eventHandler == eventHandler2)
				{
					break;
				}
			}
		}

		public string[] GetPortNames()
		{
			return portNames;
		}

		public void SetPortNames(string[] value)
		{
			portNames = value;
		}

		public bool IsOpen()
		{
			return Transport.IsConnected;
		}

		private void OnStatusChanged(EventArgs e)
		{
			statusChanged?.Invoke(this, e);
		}

		private void OnFrameReceived(FrameEntity frame)
		{
			frameReceived?.Invoke(this, frame);
		}

		public DeviceLink()
		{
			receiveBuffer = new List<byte>();
			syncRoot = new object();
			LastBuffer = new byte[64];
			workBuffer = new byte[2048];
			pendingBytes = new List<byte>();
			Frame = new FrameEntity();
			// HandleReport receives every report the reader delivers, which is why Frame is
			// created before this line.
			Transport = new HidReader(HandleReport);
		}

		private void HandleReport(object sender, ReportEventArgs e)
		{
			byte[] report = e.Data;
			if (!GetPaused())
			{
				// Byte 0 is skipped; then header, function, length, data and sum follow in order.
				// For example, with Frame.Lenght 4 the data is at indexes 4 to 7 and the sum at 8.
				int num = 1;
				Frame.Heard = report[num++];
				Frame.FunctionID = (FrameFunction)report[num++];
				Frame.SetLengt(report[num++]);
				Buffer.BlockCopy(report, num, Frame.FrameData, 0, Frame.Lenght);
				num += Frame.Lenght;
				Frame.Sum = report[num++];
				// Frame is the same object every time, so a handler that keeps it will see the
				// next report's values.
				OnFrameReceived(Frame);
			}
			Buffer.BlockCopy(report, 1, LastBuffer, 0, report.Length - 1);
			// Set even while paused, so a poller still notices new reports; LastBuffer ends up as
			// the received array itself.
			HasNewData = true;
			LastBuffer = report;
		}

		public void OpenPort()
		{
			Transport.FindDevices();
		}

		public void ClosePort()
		{
			Transport.ConnectDevice();
		}

		public void DisconnectPort()
		{
			Transport.DisconnectDevice();
		}

		public bool SendPacket(byte[] packet)
		{
			// True only when WriteReport returns Success; the whole packet length is passed.
			return Transport.WriteReport(packet, packet.Length) == ChannelResult.Success;
		}
	}
}

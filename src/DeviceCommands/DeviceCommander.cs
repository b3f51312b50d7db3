/*
 * Builds command frames and sends them over a DeviceLink, either fire-and-forget or waiting for a
 * reply. The waiting path clears m_responseReceived and records the command in m_lastFunction,
 * then polls the flag. Within this class only SetResponseReceived can set that flag, so the reply
 * handler must call it, and can use GetLastFunction to tell which command is being answered. Waits
 * sleep in 10 ms steps and call Application.DoEvents, so the UI keeps processing messages while it
 * waits. The handshake works differently: it pauses the link and looks for a fixed 6-byte pattern
 * in the raw receive buffer.
 */
using System;
using System.Linq;
using Serial;
using System.Windows.Forms;

namespace DeviceCommands
{
    internal class DeviceCommander
    {
        private DeviceLink m_link;
        private TELTAVIK.Parameter m_parameter;
        /// <summary>
        /// Every send reuses this one frame and overwrites all its fields, so sends must not
        /// overlap, including re-entrant calls made while DoEvents runs.
        /// </summary>
        private TELTAVIK.FrameEntity m_frame;
        private bool m_responseReceived;
        private TELTAVIK.FrameFunction m_lastFunction;

        internal TELTAVIK.FrameFunction GetLastFunction()
        {
            return m_lastFunction;
        }

        internal void SetLastFunction(TELTAVIK.FrameFunction function)
        {
            m_lastFunction = function;
        }

        public bool IsResponseReceived()
        {
            return m_responseReceived;
        }

        public void SetResponseReceived(bool received)
        {
            m_responseReceived = received;
        }

        public DeviceCommander(DeviceLink link, TELTAVIK.Parameter parameter)
        {
            m_lastFunction = TELTAVIK.FrameFunction.None;
            m_link = link;
            m_parameter = parameter;
            m_frame = new TELTAVIK.FrameEntity();
        }

        /// <summary>
        /// Returns true as soon as the flag turns true, or false once elapsed reaches timeout. With
        /// the default 100, that is at most 10 polls. Elapsed only counts sleep time and not time
        /// spent in DoEvents, so the real wait can be longer.
        /// </summary>
        private bool SendAndWait(TELTAVIK.FrameFunction function, byte[] data, int timeout = 100)
        {
            m_frame.Heard = 238;
            m_frame.FunctionID = function;
            // Convert.ToByte throws OverflowException if data is longer than 255 bytes.
            m_frame.Lenght = Convert.ToByte(data.Length);
            m_frame.FrameData = data;
            m_frame.End = 255;

            byte[] buffer = m_frame.GetBuffer();

            // The flag is cleared before sending, so a reply left over from an earlier command
            // cannot end this wait.
            m_responseReceived = false;

            // This is set before SendPacket, so a reply that arrives during the send is matched to
            // this command.
            m_lastFunction = function;

            // Clears the pause that SendHandshake leaves set.
            m_link.SetPaused(false);
            m_link.SendPacket(buffer);

            int elapsed = 0;
            while (!m_responseReceived)
            {
                System.Threading.Thread.Sleep(10);
                Application.DoEvents();
                elapsed += 10;
                if (elapsed >= timeout)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Uses the same framing but returns SendPacket's result at once. It touches neither the
        /// response flag nor m_lastFunction.
        /// </summary>
        private bool SendOnly(TELTAVIK.FrameFunction function, byte[] data)
        {
            m_frame.Heard = 238;
            m_frame.FunctionID = function;
            m_frame.Lenght = Convert.ToByte(data.Length);
            m_frame.FrameData = data;
            m_frame.End = 255;

            byte[] buffer = m_frame.GetBuffer();

            m_link.SetPaused(false);

            return m_link.SendPacket(buffer);
        }

        public bool SendPin(byte pin)
        {
            // The payload is two bytes and the second one stays zero. The wait is 200 ms instead
            // of the default.
            byte[] data = new byte[2];
            data[0] = pin;
            return SendAndWait(TELTAVIK.FrameFunction.Pin, data, 200);
        }

        /// <summary>
        /// Sends a fixed 6-byte request as-is, without FrameEntity framing. Returns false on a send
        /// failure, on a timeout or on any exception.
        /// </summary>
        public bool SendHandshake()
        {
            try
            {
                byte[] request = new byte[6] { 251, 0, 1, 0, 48, 144 };

                // Clearing first stops stale bytes from matching the expected reply.
                m_link.GetReceiveBuffer().Clear();

                m_link.SetPaused(true);

                if (!m_link.SendPacket(request))
                {
                    return false;
                }

                int elapsed = 0;
                // Polls for up to 200 ms until at least 6 bytes have arrived with byte 0 equal to
                // 250, byte 4 equal to 49 and byte 5 equal to 108. Bytes 1 to 3 are not checked.
                // The link is still paused when this returns.
                do
                {
                    System.Threading.Thread.Sleep(10);
                    Application.DoEvents();
                    elapsed += 10;
                    if (elapsed >= 200)
                    {
                        return false;
                    }
                } while (m_link.GetReceiveBuffer().Count < 6 || m_link.GetReceiveBuffer()[0] != 250 || m_link.GetReceiveBuffer()[4] != 49 || m_link.GetReceiveBuffer()[5] != 108);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool RequestVersion()
        {
            byte[] data = new byte[2];
            return SendAndWait(TELTAVIK.FrameFunction.Ver, data);
        }

        public bool SendFaceData(byte value1, byte value2, byte value3, byte value4)
        {
            byte[] data = new byte[4];
            data[0] = value1;
            data[1] = value2;
            data[2] = value3;
            data[3] = value4;

            return SendAndWait(TELTAVIK.FrameFunction.FaceData, data);
        }

        public bool SendFastCharge(byte mode, byte protocol, byte option)
        {
            // Only three bytes are filled, so data[3] stays zero. No reply is waited for.
            byte[] data = new byte[4];
            data[0] = mode;
            data[1] = protocol;
            data[2] = option;
            return SendOnly(TELTAVIK.FrameFunction.FastCharge, data);
        }

        public bool ReadEeprom()
        {
            byte[] data = new byte[2];
            return SendAndWait(TELTAVIK.FrameFunction.Eeprom, data);
        }

        public bool SendUpgrade()
        {
            byte[] data = new byte[2];
            data[0] = 1;
            return SendOnly(TELTAVIK.FrameFunction.Upgrade, data);
        }

        public bool RequestPreciseRecords()
        {
            // This is the all-zero form. SetPreciseRecord sends the same function with data[0] set
            // to 1.
            byte[] data = new byte[4];
            return SendAndWait(TELTAVIK.FrameFunction.PreciseRecords, data);
        }

        public bool SetPreciseRecord(byte rate, ushort samplesPerSecond)
        {
            byte[] data = new byte[4];
            data[0] = 1;
            data[1] = rate;
            // Little-endian split. For example, 1000 (0x03E8) gives data[2] = 0xE8 and data[3] =
            // 0x03.
            data[2] = Convert.ToByte(samplesPerSecond & 0xff);
            data[3] = Convert.ToByte(samplesPerSecond >> 8);

            return SendAndWait(TELTAVIK.FrameFunction.PreciseRecords, data);
        }

        public bool RequestDevUi()
        {
            byte[] data = new byte[2];
            // This request gets a longer 1000 ms timeout.
            return SendAndWait(TELTAVIK.FrameFunction.GetDevUI, data, 1000);
        }

        public bool RequestRecordGroupInfo()
        {
            byte[] data = new byte[2];
            data[0] = 0;
            data[1] = 5;
            return SendAndWait(TELTAVIK.FrameFunction.RecordGroupInfo, data);
        }

        public bool DeleteRecord(byte group)
        {
            byte[] data = new byte[2];
            data[0] = 0;
            data[1] = group;
            return SendAndWait(TELTAVIK.FrameFunction.RecordDel, data);
        }

        public bool RequestRecords(byte group, ushort pointCount)
        {
            byte[] data = new byte[4];
            data[0] = 0;
            data[1] = group;
            // The point count is sent low byte first. For example, 300 gives 44 then 1.
            data[2] = Convert.ToByte(pointCount & 0xff);
            data[3] = Convert.ToByte(pointCount >> 8);
            return SendAndWait(TELTAVIK.FrameFunction.Record, data);
        }
    }
}

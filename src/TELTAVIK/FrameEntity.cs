/*
 * Holds one frame made of header, function, length, payload, checksum and end byte. GetBuffer
 * encodes it for sending. For decoding, the payload is filled either one byte at a time after
 * SetLengt or in one step from a list. It derives from EventArgs, so a frame can be passed as
 * event data.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TELTAVIK
{
    public class FrameEntity : EventArgs
    {
        #region 成员变量

        byte m_heard;
        FrameFunction m_function;
        byte m_lenght;
        byte[] m_data;
        byte m_checkSum;
        byte m_end;

        /// <summary>
        /// Write position for SetData(byte); SetLengt resets it.
        /// </summary>
        int m_frameDataCount;

        #endregion

        #region 属性

        /// <summary>
        /// 头帧
        /// </summary>
        public byte Heard
        {
            get { return m_heard; }
            set { m_heard = value; }
        }

        /// <summary>
        /// 功能
        /// </summary>
        public FrameFunction FunctionID
        {
            get { return m_function; }
            set { m_function = value; }
        }

        /// <summary>
        /// 长度
        /// </summary>
        public byte Lenght
        {
            get { return m_lenght; }
            set { m_lenght = value; }
        }

        /// <summary>
        /// 数据
        /// </summary>
        public byte[] FrameData
        {
            get { return m_data; }
            set { m_data = value; }
        }

        /// <summary>
        /// 校验
        /// </summary>
        public byte Sum
        {
            get { return m_checkSum; }
            set { m_checkSum = value; }
        }

        /// <summary>
        /// 结尾
        /// </summary>
        public byte End
        {
            get { return m_end; }
            set { m_end = value; }
        }

        #endregion

        #region set方法

        /// <summary>
        /// Must come before the single-byte SetData calls, because it allocates the payload array
        /// of exactly this length.
        /// </summary>
        public void SetLengt(byte value)
        {
            m_lenght = value;

            m_data = new byte[m_lenght];

            m_frameDataCount = 0;
        }

        /// <summary>
        /// Returns true once m_lenght bytes have been stored. Do not call it with a zero length,
        /// because the array is then empty.
        /// </summary>
        public bool SetData(byte b)
        {
            m_data[m_frameDataCount] = b;

            m_frameDataCount++;

            return (m_frameDataCount >= m_lenght);
        }

        /// <summary>
        /// Copies m_lenght bytes starting at offset and moves offset past them. Zero length leaves
        /// m_data untouched and returns true. Any exception returns false with offset unchanged.
        /// </summary>
        public bool SetData(List<byte> buf, ref int offset)
        {
            try
            {
                if (m_lenght == 0)
                {
                    return true;
                }

                m_data = Utilities.ByteHelper.SubArray(buf.ToArray(), offset, m_lenght);

                offset += m_lenght;

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion

        /// <summary>
        /// Lenght is not derived from m_data, so callers must set both to match. The checksum is
        /// computed again here and the Sum property is ignored.
        /// </summary>
        public byte[] GetBuffer()
        {
            List<byte> sendbuffer = new List<byte>();

            sendbuffer.Add(m_heard);

            sendbuffer.Add(Convert.ToByte(m_function));

            sendbuffer.Add(m_lenght);

            sendbuffer.AddRange(m_data);

            sendbuffer.Add(GetSum(sendbuffer));

            sendbuffer.Add(m_end);

            return sendbuffer.ToArray();
        }

        /// <summary>
        /// Byte addition wraps modulo 256 in the default unchecked context. For example, bytes 238,
        /// 20 and 2 give 260 mod 256 = 4.
        /// </summary>
        public byte GetSum(List<byte> buffer)
        {
            byte sum = 0;

            for (int i = 0; i < buffer.Count; i++)
            {
                sum += buffer[i];
            }

            return sum;
        }

        /// <summary>
        /// Uses the stored Sum rather than recomputing it, so a received frame shows the checksum
        /// exactly as it was read.
        /// </summary>
        public override string ToString()
        {
            List<byte> sendbuffer = new List<byte>();

            sendbuffer.Add(m_heard);

            sendbuffer.Add(Convert.ToByte(m_function));

            sendbuffer.Add(m_lenght);

            sendbuffer.AddRange(m_data);

            sendbuffer.Add(m_checkSum);

            sendbuffer.Add(m_end);

            return Utilities.ByteHelper.BytesToHex(sendbuffer.ToArray());
        }

    }
}

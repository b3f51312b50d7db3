/*
 * Serializable data for one offline record group: index, sample interval, total duration, point
 * count and accumulated mAh and mWh. Its Get methods turn those values into display strings with
 * units. Neither constructor sets GroupNum, so it stays 0 until the property is assigned.
 */
using System;

namespace TELTAVIK
{
    [Serializable]
    public class OfflineDataGroupModel
    {
        private byte m_groupNum;
        private byte m_groupIndex;      // 组数
        private uint m_timeInterval;    // 时间间隔
        private uint m_timeTotal;       // 时间长度
        private ushort m_pointNum;      // 点数

        private float m_mAH;            // mAh
        private float m_mWH;            // mWh

        public OfflineDataGroupModel()
        {
        }

        /// <summary>
        /// mAH and mWH arrive as int and are stored as float, so integers above 2^24 may lose
        /// precision.
        /// </summary>
        public OfflineDataGroupModel(byte groupIndex, uint timeInterval, uint timeTotal,
              ushort pointNum, int mAH, int mWH)
        {
            m_groupIndex = groupIndex;
            m_timeInterval = timeInterval;
            m_timeTotal = timeTotal;
            m_pointNum = pointNum;
            m_mAH = mAH;
            m_mWH = mWH;
        }

        /// <summary>
        /// 组数
        /// </summary>
        public byte GroupIndex
        {
            get { return m_groupIndex; }
            set { m_groupIndex = value; }
        }

        /// <summary>
        /// 时间间隔 单位 ms
        /// </summary>
        public uint TimeInterval
        {
            get { return m_timeInterval; }
            set { m_timeInterval = value; }
        }

        /// <summary>
        /// 时间总长度 单位 S
        /// </summary>
        public uint TimeTotal
        {
            get { return m_timeTotal; }
            set { m_timeTotal = value; }
        }

        /// <summary>
        /// 数据点数
        /// </summary>
        public ushort PointNum
        {
            get { return m_pointNum; }
            set { m_pointNum = value; }
        }

        /// <summary>
        /// mAh
        /// </summary>
        public float MAH
        {
            get { return m_mAH; }
            set { m_mAH = value; }
        }

        /// <summary>
        /// mWH
        /// </summary>
        public float MWH
        {
            get { return m_mWH; }
            set { m_mWH = value; }
        }

        /// <summary>
        /// 该组数据的组数
        /// </summary>
        public byte GroupNum
        {
            get { return m_groupNum; }
            set { m_groupNum = value; }
        }

        public string GetName()
        {
            return "";
        }

        /// <summary>
        /// Formats seconds as HH:MM:SS, for example 3725 becomes 01:02:05. Hours are not capped and
        /// PadLeft never truncates, so 360000 gives 100:00:00.
        /// </summary>
        public string GetTimeTotal()
        {
            return (m_timeTotal / 3600).ToString().PadLeft(2, '0') + ":" +
                (m_timeTotal % (3600) / 60).ToString().PadLeft(2, '0') + ":" +
                (m_timeTotal % (60)).ToString().PadLeft(2, '0');
        }

        /// <summary>
        /// 1500 gives "1.5s" and 250 gives "250ms". The decimal separator follows the current
        /// culture.
        /// </summary>
        public string GetTimeInterval()
        {
            if (m_timeInterval >= 1000)
            {
                return (m_timeInterval / 1000f).ToString() + "s";
            }
            else
            {
                return m_timeInterval.ToString() + "ms";
            }
        }
        /// <summary>
        /// Appends " p" with a space.
        /// </summary>
        public string GetPointNum()
        {
            return m_pointNum.ToString() + " p";
        }

        /// <summary>
        /// Values below 1000 stay in mAH, for example 850.5 gives "850.50 mAH". Larger values are
        /// divided by 1000, so 2500 gives "2.50 AH". A value such as 999.999 still takes the first
        /// branch and prints "1000.00 mAH" after rounding.
        /// </summary>
        public string GetAH()
        {
            if (m_mAH < 1000)
            {
                return m_mAH.ToString("0.00") + " mAH";
            }

            return (m_mAH / 1000f).ToString("0.00") + " AH";

        }

        /// <summary>
        /// Same thresholds and rounding as GetAH, applied to the mWH value.
        /// </summary>
        public string GetWH()
        {
            if (m_mWH < 1000)
            {
                return m_mWH.ToString("0.00") + " mWH";
            }

            return (m_mWH / 1000f).ToString("0.00") + " WH";

        }
    }
}

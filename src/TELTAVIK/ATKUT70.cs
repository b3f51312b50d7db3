/*
 * Wraps a serial-linked meter and turns its frames into typed .NET events. The constructor builds
 * one DeviceLink and one Parameter and hands both to a DeviceCommander, so requests and replies
 * share the same state object. Public methods send requests through the commander and mostly
 * return its bool result. Each reply frame reaches ParseFrame, which switches on its function ID,
 * decodes fixed byte offsets into Parameter or model objects and raises the matching event. CV
 * frames also add to running energy totals kept in Parameter until ResteAH clears them. A reply
 * whose ID matches the last command sent marks that command as answered.
 */
using Serial;
using DeviceCommands;
using System;
using System.Collections.Generic;
using System.Text;

namespace TELTAVIK
{
    public class ATKUT70
    {
        /// <summary>
        /// Builds and sends the request frames; it holds the same link and Parameter instance as
        /// this class, so values ParseFrame writes are visible to it.
        /// </summary>
        private DeviceCommander m_uart;
        /// <summary>
        /// Shared device state. ParseFrame writes replies into it and CVDataEvent adds energy to
        /// it, so its contents persist across frames.
        /// </summary>
        private Parameter parameter;
        private DeviceLink deviceLink;
        /// <summary>
        /// Running count of record entries decoded so far; each Record frame adds its own entry
        /// count.
        /// </summary>
        private int numstep;

        /// <summary>
        /// 参数
        /// </summary>
        public Parameter Parameter
        {
            get { return parameter; }
            set { parameter = value; }
        }

        /// <summary>
        /// 接收CV数据事件
        /// </summary>
        public event Action<List<CVDataModel>> ReceCVDataEvent;
        /// <summary>
        /// 接收FCP协议数据
        /// </summary>
        private event Action<byte[]> ReceFCPPowerProtocolData;
        /// <summary>
        /// 接收SCP协议数据
        /// </summary>
        private event Action<byte[]> ReceSCPPowerProtocolData;
        /// <summary>
        /// 接收AFC协议数据
        /// </summary>
        private event Action<byte[]> ReceAFCPowerProtocolData;
        /// <summary>
        /// 接收VOOC协议数据
        /// </summary>
        private event Action<byte[]> ReceVOOCProtocolData;
        /// <summary>
        /// 接收PD协议数据
        /// </summary>
        private event Action<byte[]> RecePDProtocolData;
        /// <summary>
        /// 接收DASH协议数据
        /// </summary>
        private event Action<byte[]> ReceDASHProtocolData;
        /// <summary>
        /// 接收E-Marker数据
        /// </summary>
        private event Action<byte[]> ReceEMarkerData;
        /// <summary>
        /// 接收协议描述数据
        /// </summary>
        public event Action<string> ProtocolDescEvent;
        /// <summary>
        /// 接收PIN数据事件
        /// </summary>
        public event Action<bool> PinEvent;
        /// <summary>
        /// 设备型号，固件版本号事件
        /// </summary>
        public event Action<byte, string> DevSNEvent;
        /// <summary>
        /// 设备界面改变事件
        /// </summary>
        public event Action<DevUI> DevUIChanageEvent;
        /// <summary>
        /// 快充类型事件
        /// </summary>
        public event Action<FastChargeType, int> FastChargeEvent;
        /// <summary>
        /// 快充类型描述事件
        /// </summary>
        public event Action<FastChargeType, bool, string> FastChargeDescEvent;
        /// <summary>
        /// 记录数据事件
        /// </summary>
        public event Action<List<float>, List<float>, int> RecordDataEvent;
        /// <summary>
        /// 记录组信息事件
        /// </summary>
        public event Action<OfflineDataGroupModel> RecordGroupInfoEvent;
        /// <summary>
        /// 采样
        /// </summary>
        public event Action<Frequency> FrequencyEvent;


        /// <summary>
        /// 接收CV数据
        /// </summary>
        /// <param name="readings"></param>
        private void UartRece_CVDataEvent(List<CVDataModel> readings)
        {
            // Each UartRece_ helper raises its event only when a handler is attached, so frames
            // are still decoded and Parameter still updated when nobody listens.
            ReceCVDataEvent?.Invoke(readings);
        }
        /// <summary>
        /// 接收FCP数据
        /// </summary>
        /// <param name="data"></param>
        private void UartRece_FCPData(byte[] data)
        {
            ReceFCPPowerProtocolData?.Invoke(data);
        }
        /// <summary>
        /// 接收SCP数据
        /// </summary>
        /// <param name="data"></param>
        private void UartRece_SCPData(byte[] data)
        {
            ReceSCPPowerProtocolData?.Invoke(data);
        }
        /// <summary>
        /// 接收AFC数据
        /// </summary>
        private void UartRece_AFCData(byte[] data)
        {
            ReceAFCPowerProtocolData?.Invoke(data);
        }
        /// <summary>
        /// 接收VOOC数据
        /// </summary>
        /// <param name="data"></param>
        private void UartRece_VOOCData(byte[] data)
        {
            ReceVOOCProtocolData?.Invoke(data);
        }
        /// <summary>
        /// 接收PD数据
        /// </summary>
        /// <param name="data"></param>
        private void UartRece_PDData(byte[] data)
        {
            RecePDProtocolData?.Invoke(data);
        }
        /// <summary>
        /// 接收DASH数据
        /// </summary>
        /// <param name="data"></param>
        private void UartRece_DASHData(byte[] data)
        {
            ReceDASHProtocolData?.Invoke(data);
        }
        /// <summary>
        /// 接收E-Marker数据
        /// </summary>
        /// <param name="data"></param>
        private void UartRece_EMarkerData(byte[] data)
        {
            ReceEMarkerData?.Invoke(data);
        }
        /// <summary>
        /// 接收协议描述数据
        /// </summary>
        /// <param name="description"></param>
        private void UartRece_ProtocolDesc(string description)
        {
            ProtocolDescEvent?.Invoke(description);
        }
        /// <summary>
        /// 接收PIN数据
        /// </summary>
        /// <param name="level"></param>
        private void UartRece_Pin(bool level)
        {
            PinEvent?.Invoke(level);
        }
        /// <summary>
        /// 设备型号，固件版本号
        /// </summary>
        /// <param name="version"></param>
        private void UartRece_DevSN(byte version, string devSN)
        {
            DevSNEvent?.Invoke(version, devSN);
        }
        /// <summary>
        /// 设备界面改变
        /// </summary>
        /// <param name="devUI"></param>
        private void UartRece_DevUIChanage(DevUI devUI)
        {
            DevUIChanageEvent?.Invoke(devUI);
        }

        /// <summary>
        /// 接收快充类型
        /// </summary>
        /// <param name="type"></param>
        /// <param name="value"></param>
        private void UartRece_FastChargeEvent(FastChargeType type, int value)
        {
            FastChargeEvent?.Invoke(type, value);
        }

        /// <summary>
        /// 快充类型描述
        /// </summary>
        /// <param name="type"></param>
        /// <param name="flag"></param>
        /// <param name="description"></param>
        private void UartRece_FastChargeDescEvent(FastChargeType type, bool flag, string description)
        {
            FastChargeDescEvent?.Invoke(type, flag, description);
        }
        /// <summary>
        /// 记录数据事件
        /// </summary>
        /// <param name="voltages"></param>
        /// <param name="currents"></param>
        /// <param name="count"></param>
        private void UartRece_RecordDataEvent(List<float> voltages, List<float> currents, int count)
        {
            RecordDataEvent?.Invoke(voltages, currents, count);
        }
        /// <summary>
        /// 记录组信息事件
        /// </summary>
        private void UartRece_RecordGroupInfoEvent(OfflineDataGroupModel group)
        {
            RecordGroupInfoEvent?.Invoke(group);
        }
        /// <summary>
        /// 采样
        /// </summary>
        private void UartRece_FrequencyEvent(Frequency frequency)
        {
            FrequencyEvent?.Invoke(frequency);
        }

        /// <summary>
        /// ATKUT70
        /// </summary>
        public ATKUT70()
        {
            // The link and Parameter must exist before the commander because its constructor takes
            // both.
            deviceLink = new DeviceLink();
            parameter = new Parameter();
            m_uart = new DeviceCommander(deviceLink, parameter);
            deviceLink.AddStatusChanged(InforEvents);
            // Every received frame is routed to ParseFrame, which is the single entry point for
            // all incoming data.
            deviceLink.AddFrameReceived(ParseFrame);
        }

        /// <summary>
        /// 连接设备
        /// </summary>
        /// <returns></returns>
        public bool ConnDev()
        {
            deviceLink.OpenPort();
            // The result reflects the link's actual open state after the attempt, not a return
            // value from OpenPort.
            return deviceLink.IsOpen();
        }

        /// <summary>
        /// 断开设备
        /// </summary>
        public void Disconnect()
        {
           deviceLink.DisconnectPort();
        }
        /// <summary>
        /// 连接状态
        /// </summary>
        public bool ConnState
        {
            get { return deviceLink.IsOpen(); }
        }
        /// <summary>
        /// PIN（PD协议模式下有效）
        /// </summary>
        /// <param name="val">空闲1，休眠0</param>
        public bool Pin(byte val = 1)
        {
            // Per the parameter doc, 1 means idle and 0 means sleep; the reply comes back as a Pin
            // frame and raises PinEvent.
            return m_uart.SendPin(val);
        }

        /// <summary>
        /// 获取设备型号，固件版本号
        /// </summary>
        /// <returns></returns>
        public bool GetDevVer()
        {
            return m_uart.RequestVersion();
        }

        /// <summary>
        /// 获取界面
        /// </summary>
        /// <returns></returns>
        public bool GetDevUI()
        {
            // All four bytes are zero here, while SetDevUI sends the UI value plus three 0x01
            // bytes; the reply arrives as a FaceData frame that raises DevUIChanageEvent.
            return m_uart.SendFaceData(0, 0, 0, 0);
        }
        /// <summary>
        /// 设置界面
        /// </summary>
        /// <param name="devUI"></param>
        /// <returns></returns>
        public bool SetDevUI(DevUI devUI)
        {
            // Convert.ToByte on the enum uses its underlying value and throws OverflowException if
            // that value is outside 0 to 255.
            return m_uart.SendFaceData(System.Convert.ToByte(devUI), 0x01, 0x01, 0x01);
        }

        /// <summary>
        /// 获取采样(Record=true时无效)
        /// </summary>
        /// <returns></returns>
        public bool GetFrequency()
        {
            // The reply is a PreciseRecords frame, which ParseFrame stores in parameter.Frequency
            // before raising FrequencyEvent.
            return m_uart.RequestPreciseRecords();
        }

        /// <summary>
        /// 获取记录组信息
        /// </summary>
        /// <returns></returns>
        internal bool RequestRecordGroupInfo()
        {
            // The reply is a RecordGroupInfo frame decoded by OGInfoEvents into an
            // OfflineDataGroupModel.
            return m_uart.RequestRecordGroupInfo();
        }
        /// <summary>
        /// 开始读取记录
        /// </summary>
        /// <param name="group"></param>
        /// <returns></returns>
        internal bool RequestGroupRecords(OfflineDataGroupModel group)
        {
            // Uses the group index and point count from the model, such as one produced by
            // OGInfoEvents, so the request matches what the device reported.
            return m_uart.RequestRecords(group.GroupIndex, group.PointNum);
        }
        /// <summary>
        /// 开始删除记录
        /// </summary>
        /// <param name="groupIndex">组索引</param>
        /// <returns></returns>
        internal bool DeleteGroupRecords(byte groupIndex)
        {
            return m_uart.DeleteRecord(groupIndex);
        }


        /// <summary>
        /// FCP协议
        /// </summary>
        /// <param name="fcp"></param>
        public void SetProtocol_FCP(FCP fcp)
        {
            // The first byte is 0x01 for every explicit protocol choice, while
            // AutoDetectionProtocol sends 0x00 for all three bytes; these setters discard the send
            // result.
            m_uart.SendFastCharge(0x01, (byte)FastChargeType.FCP, System.Convert.ToByte(fcp));
        }
        /// <summary>
        /// QC2.0协议
        /// </summary>
        /// <param name="qc2"></param>
        public void SetProtocol_QC2(QC2 qc2)
        {
            m_uart.SendFastCharge(0x01, (byte)FastChargeType.QC2, System.Convert.ToByte(qc2));
        }
        /// <summary>
        /// QC3.0协议
        /// </summary>
        /// <param name="qc3"></param>
        public void SetProtocol_QC3(QC3 qc3)
        {
            m_uart.SendFastCharge(0x01, (byte)FastChargeType.QC3, System.Convert.ToByte(qc3));
        }
        /// <summary>
        /// SCP协议
        /// </summary>
        /// <param name="scp"></param>
        public void SetProtocol_SCP(SCP scp)
        {
            m_uart.SendFastCharge(0x01, (byte)FastChargeType.SCP, System.Convert.ToByte(scp));
        }
        /// <summary>
        /// PD协议
        /// </summary>
        /// <param name="pd"></param>
        public void SetProtocol_PD(PD pd)
        {
            m_uart.SendFastCharge(0x01, (byte)FastChargeType.PD, System.Convert.ToByte(pd));
        }
        /// <summary>
        /// AFC协议
        /// </summary>
        /// <param name="afc"></param>
        public void SetProtocol_AFC(AFC afc)
        {
            m_uart.SendFastCharge(0x01, (byte)FastChargeType.AFC, System.Convert.ToByte(afc));
        }
        /// <summary>
        /// 自动识别协议
        /// </summary>
        public bool AutoDetectionProtocol()
        {
            return m_uart.SendFastCharge(0x00, 0x00, 0x00);
        }
        /// <summary>
        /// 设置采样
        /// </summary>
        public void SetFrequency(Frequency frequency)
        {
            // f is the enum's underlying byte, and the second argument is the rate in samples per
            // second; any value not listed, such as Err, sends nothing.
            byte f = System.Convert.ToByte(frequency);
            switch (frequency)
            {
                case Frequency._4SPS: m_uart.SetPreciseRecord(f, 04); break;
                case Frequency._10SPS: m_uart.SetPreciseRecord(f, 10); break;
                case Frequency._50SPS: m_uart.SetPreciseRecord(f, 50); break;
                case Frequency._200SPS: m_uart.SetPreciseRecord(f, 200); break;
                case Frequency._500SPS: m_uart.SetPreciseRecord(f, 500); break;
                case Frequency._1000SPS: m_uart.SetPreciseRecord(f, 1000); break;
                default: break;
            }
        }
        /// <summary>
        /// 数据重置
        /// </summary>
        public void ResteAH()
        {
            // Clears the totals that CVDataEvent keeps adding to, so accumulation starts again
            // from zero on the next CV frame.
            parameter.WattHours = 0;
            parameter.AmpHours = 0;
        }

        /// <summary>
        /// 设备连接状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InforEvents(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// 接收CV数据
        /// </summary>
        /// <param name="frame"></param>
        private void CVDataEvent(FrameEntity frame)
        {
            // CV frame layout: five floats of voltage at bytes 0 to 19, five floats of current at
            // 20 to 39, five ushorts at 40 to 49 and five more at 50 to 59. For sample i=2,
            // voltage is read at byte 8, current at 28 and the two ushorts at 44 and 54.
            List<CVDataModel> listData = new List<CVDataModel>();

            int num = 1;
            // The comparison is on the stored byte, so any rate whose value is at least that of
            // _500SPS yields five samples per frame; slower rates yield one, read from the first
            // slot of each block.
            if (parameter.Frequency >= (byte)Frequency._500SPS)
            {
                num = 5;
            }
            for (int i = 0; i < num; i++)
            {
                CVDataModel model = new CVDataModel();
                model.Voltage = BitConverter.ToSingle(frame.FrameData, (i * 4));
                model.Current = BitConverter.ToSingle(frame.FrameData, (i * 4) + 4 * 5);
                // Raw counts are scaled by 1/10000, so a raw 33000 becomes 3.3.
                model.DataPlusVoltage = BitConverter.ToUInt16(frame.FrameData, (i * 2) + 4 * 10) / 10000.0f;
                model.DataMinusVoltage = BitConverter.ToUInt16(frame.FrameData, (i * 2) + 4 * 10 + 10) / 10000.0f;
                //避免当电流为负时，电阻出现负数
                if (model.Current == 0)
                {
                    // A zero current would make the division below give infinity or NaN, so
                    // resistance is forced to 0 instead.
                    model.Resistance = 0.0f;
                }
                else
                {
                    model.Resistance = Math.Abs(model.Voltage / model.Current);
                }
                //电阻有效值
                if (model.Resistance > 9999)
                {
                    // Caps the value, which also catches very large ratios from tiny nonzero
                    // currents; for example 5 divided by 0.0001 gives 50000, which is stored as
                    // 9999.
                    model.Resistance = 9999;
                }
                //功率
                model.Power = model.Voltage * model.Current;

                parameter.WattHours += (model.Voltage * model.Current) / (3600000.0f / parameter.LookupFrequency());
                parameter.AmpHours += (model.Current) / (3600000.0f / parameter.LookupFrequency());
                // Each model gets the running totals as they stand after its own sample, so in a
                // five-sample frame the later models show larger totals.
                model.WattHours = parameter.WattHours;
                model.AmpHours = parameter.AmpHours;
                listData.Add(model);
            }
            // Raised once per frame with either one or five models.
            UartRece_CVDataEvent(listData);
        }

        /// <summary>
        /// 接收记录数据
        /// </summary>
        /// <param name="frame"></param>
        private void RecordDataEvents(FrameEntity frame)
        {
            // Record frame layout: bytes 1 and 2 hold the entry count, then 4-byte entries start
            // at byte 3. For entry i=1, the unsigned value is read from bytes 7 and 8, and the
            // signed value from bytes 9 and 10.
            ushort len = BitConverter.ToUInt16(frame.FrameData, 1);
            for (int i = 0; i < len; i++)
            {
                // Assembled low byte first, so bytes 0x10 and 0x27 give 0x2710, which is 10000.
                ushort r = Convert.ToUInt16(frame.FrameData[3 + i * 4] + (frame.FrameData[3 + i * 4 + 1] << 8));
                short currentDir = BitConverter.ToInt16(frame.FrameData, 3 + i * 4 + 2);
                // The signed value -1 is mapped to 0.
                if (currentDir == -1) { currentDir = 0; }
            }
            // Grows by this frame's entry count, so it totals all entries across successive Record
            // frames.
            numstep += len;
        }

        /// <summary>
        /// 获取OG信息
        /// </summary>
        /// <param name="frame"></param>
        private void OGInfoEvents(FrameEntity frame)
        {
            // Layout: byte 0 is the group count and byte 1 the group index. Bytes 2 to 5 and 6 to
            // 9 hold the two UInt32 times, bytes 10 and 11 the point count, and bytes 12 to 19 two
            // floats, so FrameData must hold at least 20 bytes. BitConverter reads in the host's
            // byte order.
            OfflineDataGroupModel model = new OfflineDataGroupModel();
            model.GroupNum = frame.FrameData[0];
            model.GroupIndex = frame.FrameData[1];
            model.TimeInterval = BitConverter.ToUInt32(frame.FrameData, 2);
            model.TimeTotal = BitConverter.ToUInt32(frame.FrameData, 6);
            model.PointNum = BitConverter.ToUInt16(frame.FrameData, 10);
            model.MAH = BitConverter.ToSingle(frame.FrameData, 12);
            model.MWH = BitConverter.ToSingle(frame.FrameData, 16);
            UartRece_RecordGroupInfoEvent(model);
        }



        /// <summary>
        /// 协议解析
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ParseFrame(object sender, EventArgs e)
        {
            // If e is not a FrameEntity, the as-cast yields null and the switch below throws
            // NullReferenceException.
            FrameEntity cb = (e as FrameEntity);

            switch (cb.FunctionID)
            {
                case FrameFunction.Pin:
                    // Only a byte value of exactly 1 counts as high; any other value reports
                    // false.
                    UartRece_Pin(cb.FrameData[1] == 1);
                    break;
                case FrameFunction.Ver:
                    // Ver layout: four single-byte settings at 0 to 3, then an 8-character ASCII
                    // serial at bytes 4 to 11.
                    parameter.InputVoltage = cb.FrameData[0];
                    parameter.AverageValue = cb.FrameData[1];
                    parameter.HighVoltage = cb.FrameData[2];
                    parameter.UpperVoltage = cb.FrameData[3];
                    parameter.DevSN = System.Text.Encoding.ASCII.GetString(cb.FrameData, 4, 8);

                    // The byte passed as the version argument of DevSNEvent is the one at offset
                    // 2, stored as HighVoltage.
                    UartRece_DevSN(parameter.HighVoltage, parameter.DevSN);
                    break;
                case FrameFunction.FaceData:
                    // Byte 0 is both stored and cast to DevUI for the event, so an undefined byte
                    // still produces a DevUI value.
                    parameter.SampleNumber = cb.FrameData[0];
                    parameter.NominalMode = cb.FrameData[1];
                    parameter.NoiseSetting = cb.FrameData[2];
                    //取ns高6位
                    parameter.ColorValue = Convert.ToByte(parameter.NoiseSetting >> 2);
                    //取ns低2位
                    parameter.ThemeIndex = Convert.ToByte(parameter.NoiseSetting & 0x3);

                    UartRece_DevUIChanage((DevUI)parameter.SampleNumber);
                    break;
                case FrameFunction.CVData:
                    CVDataEvent(cb);
                    break;
                case FrameFunction.FastCharge:
                    FastChargeType fastChar = FastChargeType.Err;
                    // Enum.TryParse accepts any numeric text, defined member or not, and the cast
                    // then assigns that same byte. Err remains only if parsing fails.
                    if (Enum.TryParse(cb.FrameData[1].ToString(), out fastChar))
                    {
                        fastChar = (FastChargeType)cb.FrameData[1];
                    }
                    // The value is a 32-bit integer from bytes 2 to 5.
                    int val = BitConverter.ToInt32(cb.FrameData, 2);
                    UartRece_FastChargeEvent(fastChar, val);
                    break;
                case FrameFunction.FastChargeDes:
                    FastChargeType fastChar1 = FastChargeType.Err;

                    parameter.FastCharge_QN = cb.FrameData[0];
                    parameter.FastCharge_M = cb.FrameData[1];
                    // The description is everything after the two leading bytes, sized from
                    // Lenght. A Lenght below 2 gives a negative array size, which throws
                    // OverflowException.
                    byte[] v = new byte[cb.Lenght - 2];
                    Buffer.BlockCopy(cb.FrameData, 2, v, 0, v.Length);
                    // Encoding.Default depends on the runtime and system code page, so the same
                    // bytes may decode differently on different machines.
                    parameter.FastCharge_str = System.Text.Encoding.Default.GetString(v);

                    if (Enum.TryParse(parameter.FastCharge_QN.ToString(), out fastChar1))
                    {
                        fastChar1 = (FastChargeType)parameter.FastCharge_QN;
                    }
                    // The flag is true only when byte 1 equals 1.
                    UartRece_FastChargeDescEvent(fastChar1, parameter.FastCharge_M == 1, parameter.FastCharge_str);
                    break;
                case FrameFunction.FCPData:
                    UartRece_FCPData(cb.FrameData);
                    break;
                case FrameFunction.SCPData:
                    UartRece_SCPData(cb.FrameData);
                    break;
                case FrameFunction.AFCData:
                    UartRece_AFCData(cb.FrameData);
                    break;
                case FrameFunction.VOOC:
                    UartRece_VOOCData(cb.FrameData);
                    break;
                case FrameFunction.PD:
                    UartRece_PDData(cb.FrameData);
                    break;
                case FrameFunction.DASH:
                    UartRece_DASHData(cb.FrameData);
                    break;
                case FrameFunction.E_Marker:
                    UartRece_EMarkerData(cb.FrameData);
                    break;
                case FrameFunction.Record:
                    RecordDataEvents(cb);
                    break;
                case FrameFunction.RecordGroupInfo:
                    OGInfoEvents(cb);
                    break;
                case FrameFunction.Eeprom:
                    // Each Eeprom frame copies 48 bytes starting at offset 2, so FrameData must
                    // hold at least 50 bytes. They are appended to the list GetDataBytes returns,
                    // so successive frames build it up in arrival order.
                    byte[] bs = new byte[48];
                    Buffer.BlockCopy(cb.FrameData, 2, bs, 0, 48);
                    parameter.GetDataBytes().AddRange(bs);
                    break;
                case FrameFunction.PreciseRecords:
                    Frequency fre = Frequency.Err;
                    // Stored before the event because CVDataEvent reads parameter.Frequency to
                    // decide whether later CV frames carry one or five samples.
                    parameter.Frequency = cb.FrameData[1];
                    if (Enum.TryParse(parameter.Frequency.ToString(), out fre))
                    {
                        fre = (Frequency)parameter.Frequency;
                    }
                    UartRece_FrequencyEvent(fre);
                    break;
                default:
                    break;
            }
            //应答已到，结束等待
            if (cb.FunctionID == m_uart.GetLastFunction())
            {
                // This runs after the switch, so Parameter is already updated when the flag is
                // set. Frames whose ID differs from the last command sent, such as streamed CV
                // data, leave the flag unchanged.
                m_uart.SetResponseReceived(true);
            }
        }
    }
}

/*
 * Assigns byte function codes to frame kinds. Fast-charge kinds start at 32 and record kinds at
 * 64. Single codes sit at 80, 96, 112 and 240, and 255 means None.
 */
namespace TELTAVIK
{
    public enum FrameFunction : byte
    {
        Pin = 0,
        Ver = 2,
        FaceData = 3,
        CVData = 8,
        FastCharge = 32,
        /// <summary>
        /// Values count up from 32, so FastChargeDes is 33 and E_Marker is 40.
        /// </summary>
        FastChargeDes,
        FCPData,
        SCPData,
        AFCData,
        VOOC,
        PD,
        DASH,
        E_Marker,
        Record = 64,
        /// <summary>
        /// RecordDel is 65 and RecordGroupInfo is 66.
        /// </summary>
        RecordDel,
        RecordGroupInfo,
        Eeprom = 80,
        Upgrade = 96,
        PreciseRecords = 112,
        GetDevUI = 240,
        None = byte.MaxValue
    }
}

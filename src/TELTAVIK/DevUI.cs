/*
 * Names device screen states by byte code, with gaps before 11, 18 and 29, and 255 for OTHER.
 */
namespace TELTAVIK
{
    public enum DevUI : byte
    {
        NORMAL,
        WAVEFORM,
        DATALOG,
        FUNUSE,
        MANUAL,
        AUTO,
        MONITOR = 11,
        LINER = 18,
        /// <summary>
        /// DASHCHECK follows LINER, so it is 19, and EMARKERCHECK is 20.
        /// </summary>
        DASHCHECK,
        EMARKERCHECK,
        SETFACE = 29,
        OTHER = byte.MaxValue
    }
}

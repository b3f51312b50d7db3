/*
 * Numbers fast-charge protocols 0 to 13 as bytes, with Err set apart at 255.
 */
namespace TELTAVIK
{
    public enum FastChargeType : byte
    {
        BC1_2,
        QC2,
        QC3,
        FCP,
        SCP,
        AFC,
        PE1,
        PE2,
        VOOC,
        PD,
        DASH,
        EMarker,
        VFCP,
        APPLE2_4,
        Err = byte.MaxValue
    }
}

/*
 * Lists eight PD options, 0 to 7: fixed levels from 5 V to 28 V, then two PPS entries.
 */
namespace TELTAVIK
{
    public enum PD
    {
        PD_5V,
        PD_9V,
        PD_12V,
        PD_15V,
        PD_20V,
        PD_28V,
        PD_PPSL,
        PD_PPSR
    }
}

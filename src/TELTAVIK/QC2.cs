/*
 * Lists four QC2 voltage levels, from 5 V to 20 V, valued 0 to 3.
 */
namespace TELTAVIK
{
    public enum QC2
    {
        QC2_5V,
        QC2_9V,
        QC2_12V,
        QC2_20V
    }
}

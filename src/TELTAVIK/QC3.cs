/*
 * Holds two QC3 step options: QC3_200MVL is 0 and QC3_200MVR is 1.
 */
namespace TELTAVIK
{
    public enum QC3
    {
        QC3_200MVL,
        QC3_200MVR
    }
}

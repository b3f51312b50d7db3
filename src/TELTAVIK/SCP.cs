/*
 * Holds two SCP step options: SCP_20MVL is 0 and SPC_20MVR is 1.
 */
namespace TELTAVIK
{
    public enum SCP
    {
        SCP_20MVL,
        SPC_20MVR
    }
}

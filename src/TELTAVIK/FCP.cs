/*
 * Lists three FCP voltage options, from 5 V to 12 V, numbered 0 to 2.
 */
namespace TELTAVIK
{
    public enum FCP
    {
        FCP_5V,
        FCP_9V,
        FCP_12V
    }
}

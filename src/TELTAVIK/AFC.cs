/*
 * Lists three AFC voltage options, from 5 V to 12 V, numbered 0 to 2.
 */
namespace TELTAVIK
{
    public enum AFC
    {
        AFC_5V,
        AFC_9V,
        AFC_12V
    }
}

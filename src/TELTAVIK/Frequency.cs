/*
 * Lists sample rates from 4 to 1000 per second as bytes 0 to 5, with Err as 6.
 */
namespace TELTAVIK
{
    public enum Frequency : byte
    {
        _4SPS,
        _10SPS,
        _50SPS,
        _200SPS,
        _500SPS,
        _1000SPS,
        Err
    }
}

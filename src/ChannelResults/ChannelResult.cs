/*
 * Outcome codes that the HID open and write calls return.
 */
namespace ChannelResults
{
    internal enum ChannelResult
    {
        Success,
        DeviceNotFound,
        NotConnected
    }
}

namespace OcusGNY1F8iiHWGacM
{
    internal enum ChannelResult
    {
        Success,
        DeviceNotFound,
        NotConnected
    }
}

/*
 * Bundles an int timestamp with three 16-bit code, level and flags fields.
 */
namespace StatusPackets
{
    internal struct StatusPacket
    {
        public int Timestamp;
        public ushort Code;
        public ushort Level;
        public ushort Flags;
    }
}

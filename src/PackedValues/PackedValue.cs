/*
 * Pairs an int value with a short scale, laid out in declaration order with 2-byte packing.
 */
using System.Runtime.InteropServices;

namespace PackedValues
{
    /// <summary>
    /// With Pack = 2, Scale sits at offset 4 right after Value, so the marshalled size is 6 bytes
    /// instead of 8.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    internal struct PackedValue
    {
        internal int Value;

        internal short Scale;
    }
}

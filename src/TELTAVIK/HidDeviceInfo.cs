/*
 * Holds the identifying data of one HID device: vendor and product IDs, protocol version, serial
 * number, device path and a display name. Both constructors set the display name from a string
 * resource, and ToString returns it, so it is also what HidReader.ToString shows. Equality and
 * hashing use only the two IDs, the version and the serial number; path and name are ignored.
 */
using System;
using System.Runtime.CompilerServices;
using Resources;

namespace TELTAVIK
{
    public class HidDeviceInfo
    {
        private ushort vendorId;

        private ushort productId;

        private string serialNumber;

        private ushort protocolVersion;

        private string devicePath;

        private string devName;

        public ushort VenderID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return vendorId;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                vendorId = value;
            }
        }

        public ushort ProductID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return productId;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                productId = value;
            }
        }

        public string SerialNumber
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return serialNumber;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                serialNumber = value;
            }
        }

        public ushort ProtocolVersionNumber
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return protocolVersion;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                protocolVersion = value;
            }
        }

        public string DevicePath
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return devicePath;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                devicePath = value;
            }
        }

        public string DevName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return devName;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                devName = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public HidDeviceInfo()
        {
            devName = StringResources.GetString(176);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public HidDeviceInfo(ushort vID, ushort pID, ushort ver, string serialString, string path)
        {
            devName = StringResources.GetString(176);
            vendorId = vID;
            productId = pID;
            protocolVersion = ver;
            devicePath = path;
            serialNumber = serialString;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            return DevName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHashCode()
        {
            // XORs the fields, with productId shifted into the upper 16 bits so it cannot cancel
            // vendorId: vendor 0x1234, product 0x0001, version 0 and no serial give 0x11234. Equal
            // instances share all four inputs, so their hashes match.
            return vendorId ^ (productId << 16) ^ protocolVersion ^ (serialNumber == null ? 0 : serialNumber.GetHashCode());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            // Requires the exact runtime type, so a subclass instance never equals a base
            // instance.
            if (!obj.GetType().Equals(GetType()))
            {
                return false;
            }
            HidDeviceInfo other = (HidDeviceInfo)obj;
            // Checks only this instance's fields: a zero ID or version or a null serial makes it
            // unequal to every object, itself included, while the other object's fields are
            // compared as they are.
            if (vendorId == 0 || productId == 0 || protocolVersion == 0 || serialNumber == null)
            {
                return false;
            }
            return vendorId.Equals(other.vendorId) && productId.Equals(other.productId) && protocolVersion.Equals(other.protocolVersion) && serialNumber.Equals(other.serialNumber);
        }
    }
}

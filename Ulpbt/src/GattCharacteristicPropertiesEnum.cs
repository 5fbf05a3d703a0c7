using System;

namespace Ulpbt
{
    /// <summary>
    /// This bit field defines how the characteristic value can be used or how the characteristic descriptor can be accessed. See Section 3.3.1.1. Undefined bits are reserved for future use.
    /// <para>See Bluetooth Core Specification version 4.0, Volume 3, Part G, Section 3.3.1.1</para>
    /// </summary>
    [Flags]
    public enum GattCharacteristicPropertiesEnum : byte
    {
        /// <summary>
        /// Bit flags that may be combined in the one-byte properties field.
        /// </summary>
        None = 0x00,
        Broadcast = 0x01,
        Read = 0x02,
        WriteWithoutResponse = 0x04,
        Write = 0x08,
        Notify = 0x10,
        Indicate = 0x20,
        Authenticated = 0x40,
        ExtendedProperties = 0x80
    }
}

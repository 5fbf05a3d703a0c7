/*
 * Bit flags for GATT characteristic properties; each member is one bit, so values combine with
 * bitwise OR, for example Read | Notify is 0x12.
 */
using System;

namespace Obnodor
{
    /// <summary>
    /// Characteristic properties, as GATT codes them.
    /// </summary>
    [Flags]
    public enum CharacteristicProperties
    {
        /// <summary>
        /// Zero means no property bits are set.
        /// </summary>
        None = 0x00,
        Broadcast = 0x01,
        Read = 0x02,
        WriteWithoutResponse = 0x04,
        Write = 0x08,
        Notify = 0x10,
        Indicate = 0x20,
        AuthenticatedSignedWrites = 0x40,
        ExtendedProperties = 0x80
    }
}

using System;

namespace Ulpbt
{
    /// <summary>
    /// This bit field defines how the characteristic value can be used. See Section 3.3.2. Bits 2-15 are reserved for future use.
    /// <para>See Bluetooth Core Specification version 4.0, Volume 3, Part G, Section 3.3.3.2</para>
    /// </summary>
    /// <remarks><para>Reconnection of bonded devices is always allowed, regardless of the setting.</para><para>Defaults: 0</para></remarks>
    [Flags]
    public enum GattServerCharacteristicConfigurationBitsEnum : ushort
    {
        /// <summary>
        /// Not allowed to broadcast.
        /// </summary>
        Undefined = 0,
        /// <summary>
        /// Allowed to broadcast.
        /// </summary>
        Broadcast = 0x0001,
    }

}

using System;

namespace Ulpbt
{
    /// <summary>
    /// This bit field defines how the characteristic value can be used. See Section 3.3.2. Bits 2-15 are reserved for future use.
    /// <para>See Bluetooth Core Specification version 4.0, Volume 3, Part G, Section 3.3.3.3</para>
    /// </summary>
    /// <remarks><para>Setting 0 disables both Notification and Indication</para><para>Defaults: 0</para></remarks>
    [Flags]
    public enum GattClientCharacteristicConfigurationBitsEnum : ushort
    {
        /// <summary>
        /// None (0) turns off both notification and indication; setting both bits gives 0x0003.
        /// </summary>
        None = 0,
        Notification = 0x0001,
        Indication = 0x0002
    }

}

using System;

namespace Ulpbt
{
    /// <summary>
    /// This bit field defines how the characteristic value can be used. See Section 3.3.2. Bits 2-7 are reserved for future use.
    /// <para>See Bluetooth Core Specification version 4.0, Volume 3, Part G, Section 3.3.3.1</para>
    /// </summary>
    /// <remarks><para>Defaults: 0</para></remarks>
    [Flags]
    public enum GattCharacteristicExtendedPropertiesEnum : ushort
    {
        /// <summary>
        /// A 16-bit field; bits 2 to 15 are unused here.
        /// </summary>
        ReliableWrite = 0x0001,
        WriteAuxiliaries = 0x0002
    }

}

using System;

namespace Ulpbt
{
    /// <summary>
    /// One byte, written directly as the address type in identity address packets.
    /// </summary>
    public enum SmpAddressType : byte
    {
        /// <summary>
        /// Public Device Address
        /// </summary>
        Public = 0x00,
        
        /// <summary>
        /// Random Device Address.
        /// </summary>
        /// <remarks>
        /// Also covers the Resolvable Private Address.
        /// </remarks>
        StaticRandom = 0x01
    }
}

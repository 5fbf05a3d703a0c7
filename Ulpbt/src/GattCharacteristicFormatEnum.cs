using System;

namespace Ulpbt
{
    /// <summary>    
    /// Bluetooth Assigned Numbers for Formats
    /// </summary>
    public enum GattCharacteristicFormatEnum : byte
    {
        /// <summary>
        /// Codes start at 1, so 0 has no member.
        /// </summary>
        Boolean = 0x01,
        TwoBit = 0x02,
        Nibble = 0x03,
        Uint8 = 0x04,
        /// <summary>
        /// Unsigned 12 bit integer
        /// </summary>
        Uint12 = 0x05,
        /// <summary>
        /// Unsigned 16 bit integer
        /// </summary>
        Uint16 = 0x06,
        Uint24 = 0x07,
        Uint32 = 0x08,
        Uint48 = 0x09,
        Uint64 = 0x0a,
        /// <summary>
        /// This member shares its name with the Uint128 class, so it must always be written with
        /// the enum prefix.
        /// </summary>
        Uint128 = 0x0b,
        Sint8 = 0x0c,
        Sint12 = 0x0d,
        /// <summary>
        /// Signed 16 bit integer
        /// </summary>
        Sint16 = 0x0e,
        Sint24 = 0x0f,
        Sint32 = 0x10,
        Sint48 = 0x11,
        Sint64 = 0x12,
        Sint128 = 0x13,
        Float32 = 0x14,
        Float64 = 0x15,
        Sfloat = 0x16,
        Float = 0x17,
        Uint16_2 = 0x18,
        Utf8s = 0x19,
        Utf16s = 0x1a,
        Struct = 0x1b,
        Agg = 0x1c
    }
}

/*
 * Wraps an advertising entry whose type byte matches no case in AdvPacketDataFactory.Instantiate.
 */
using System;

namespace Ulpbt
{
    public class AdvUnknownPacketType : AdvPacketData
    {
        public AdvUnknownPacketType(byte[] data) : base(data)
        {}

        /// <summary>
        /// Function to ToString
        /// </summary>
        /// <returns></returns>
        public override String ToString()
        {
            // Prints the raw type byte in hex, such as UnknownAdType(0x2A), instead of an enum
            // name.
            return String.Format("UnknownAdType(0x{0:X2}):{1}", data[1], GetContentAsString());
        }
    }
}

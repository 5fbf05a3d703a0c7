using System;
using UlpbtUtils;

namespace Ulpbt
{
    /// <summary>
    /// Smp identity address information packet
    /// 
    /// Note: Not to be confused with WbDeviceAddress
    /// </summary>
    public class SmpIdentityAddressInformation : SmpPacket
    {
        #region Constants
        /// <summary>
        /// Offset 0 holds the opcode, so the address type sits at 1 and the 6-byte address fills
        /// offsets 2 to 7.
        /// </summary>
        private const int indexAddressType = 1;
        private const int indexBdAddress = 2;
        #endregion

        /// <summary>
        /// AddressType
        /// </summary>
        /// <value>
        /// The SmpAddressType
        /// </value>
        public SmpAddressType AddressType { get; set; }

        /// <summary>
        /// Address
        /// </summary>
        /// <value>
        /// The address
        /// </value>
        public WbDeviceAddress BdAddress { get; set; }

        /// <summary>
        /// Default contructor
        /// </summary>
        public SmpIdentityAddressInformation() : base()
        {
            // The opcode is set only when the packet is built from scratch; the parsing
            // constructor leaves it to the base class.
            OpCode = SmpOpCode.IdentityAddressInformation;
        }

        /// <summary>
        /// Constructor for init with a packet
        /// </summary>
        /// <param name="packet">SMP command data</param>
        public SmpIdentityAddressInformation(byte[] packet) : base(packet)
        {
        }

        /// <summary>
        /// Adds parameters specific to this packet
        /// </summary>
        protected override void addParameters()
        {
            addByte((byte)AddressType);
            // GetAddressBytes writes the most significant byte first, and CreateAddress reads that
            // same order back, so a built packet parses to the same address.
            addRange(BdAddress.GetAddressBytes());
        }

        /// <summary>
        /// Parses parameter specific to this packet
        /// </summary>
        /// <param name="packet">SMP command data</param>
        protected override void parseParameters(byte[] packet)
        {
            // The cast does no range check, so an unknown type byte becomes an unnamed enum value
            // instead of failing.
            AddressType = (SmpAddressType)packet.GetByte(indexAddressType);
            // Reads 6 bytes from offset 2, so a packet shorter than 8 bytes makes Array.Copy
            // throw.
            BdAddress = WbDeviceAddress.CreateAddress(packet, indexBdAddress);
        }

        /// <summary>
        /// Returns a description of this packet
        /// </summary>
        /// <returns>a string describing this packet</returns>
        public override string ToString()
        {
            return String.Format("{0}, AddressType: {1}, BdAddress: 0x{2}",
                base.ToString(), AddressType.ToString(), BdAddress.ToString());
        }
    }
}

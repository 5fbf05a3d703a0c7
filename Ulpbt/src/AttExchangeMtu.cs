/*
 * Defines three ATT packet types that can each be built for sending or parsed from received bytes.
 * The parameterless constructors set the opcode for an outgoing packet. The byte-array
 * constructors pass the array to AttPacket, which reads the opcode and then calls
 * parseAttributeParameters, so the properties are filled during base construction. When building,
 * AttPacket writes the opcode first and then calls addAttributeParameters, which is why every
 * field index here starts at 1.
 */
namespace Ulpbt
{
    /// <summary>
    /// A Master or Slave device (Bt 4.0 : page 1486).
    /// </summary>
    public class AttExchangeMtuRequest : AttPacket
    {
        #region Construction/Destruction
        public AttExchangeMtuRequest()
        {
            OpCode = AttOpCode.ExchangeMtuRequest;
        }

        public AttExchangeMtuRequest(byte[] packet)
            :base(packet)
        {
        }
        #endregion

        /// <summary>
        /// The request carries nothing after the opcode, so there is nothing to add or parse.
        /// </summary>
        protected override void addAttributeParameters()
        {}

        protected override void parseAttributeParameters(byte[] packet)
        {}
    }

    /// <summary>
    /// A Slave device sends this as response to ExchangeMtuRequest.
    /// </summary>
    public class AttExchangeMtuResponse : AttPacket
    {
        /// <summary>
        /// Index 1 is the first byte after the opcode, where addAttributeParameters places
        /// ServerRxMtu.
        /// </summary>
        private const int serverRxMtuIndex = 1;
        public ushort ServerRxMtu { get; set; }

        #region Construction/Detruction
        public AttExchangeMtuResponse()
        {
            OpCode = AttOpCode.ExchangeMtuResponse;
        }

        public AttExchangeMtuResponse(byte[] packet)
            : base(packet)
        {}
        #endregion

        #region Implementation of packet
        protected override void addAttributeParameters()
        {
            addUshort(ServerRxMtu);
        }

        protected override void parseAttributeParameters(byte[] packet)
        {
            ServerRxMtu = UlpbtUtils.PackUnpack.GetDouble(packet, serverRxMtuIndex);
        }
        #endregion

        public override string ToString()
        {
            return string.Format("{0}, ServerRxMtu: 0x{1:X4}", base.ToString(), ServerRxMtu);
        }
    }

    /// <summary>
    /// A Master devices sends this when it needs the handle and UUID of
    /// attribtutes in a range.
    /// </summary>
    public class AttFindInformationRequest : AttPacket
    {
        #region Members
        private const int startingHandleIndex = 1;
        /// <summary>
        /// Each handle is a two-byte ushort, so the starting handle fills bytes 1 and 2 and the
        /// ending handle starts at byte 3.
        /// </summary>
        private const int endingHandleIndex = 3;

        public ushort StartingHandle { get; set; }
        public ushort EndingHandle { get; set; }
        #endregion

        #region Construction/Destruction

        public AttFindInformationRequest()
        {
            OpCode = AttOpCode.FindInformationRequest;
        }

        public AttFindInformationRequest(byte[] packet)
            : base(packet)
        {
        }
        #endregion

        protected override void addAttributeParameters()
        {
            // The write order must match the indexes above. Swapping these two lines would make a
            // parsed request read the handles reversed.
            addUshort(StartingHandle);
            addUshort(EndingHandle);
        }

        protected override void parseAttributeParameters(byte[] packet)
        {
            StartingHandle = UlpbtUtils.PackUnpack.GetDouble(packet, startingHandleIndex);
            EndingHandle = UlpbtUtils.PackUnpack.GetDouble(packet, endingHandleIndex);
        }

        public override string ToString()
        {
            return string.Format("{0}, StartHandle: 0x{1:X4}, EndHandle: 0x{2:X4}",
                base.ToString(), StartingHandle, EndingHandle);
        }
    }
}

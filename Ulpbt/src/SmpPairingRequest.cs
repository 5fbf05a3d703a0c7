/*
 * Models the SMP pairing request. Six one-byte fields follow the opcode: IO capability, OOB flag,
 * auth requirements, maximum encryption key size and the two key distribution sets. Building
 * writes them in that order, and parsing reads bytes 1 through 6 directly. SmpPairingResponse
 * inherits this layout.
 */
using System;

using UlpbtUtils;

namespace Ulpbt
{
    public class SmpPairingRequest : SmpPacket
    {
        /// <summary>
        /// Offsets count from the opcode at index 0, so a complete request payload is 7 bytes.
        /// </summary>
        private const int indexIoCapability = 1;
        private const int indexOobDataPresent = 2;
        private const int indexAuthRequest = 3;
        private const int indexMaximumEncSize = 4;
        private const int indexInitiatorKeyDist = 5;
        private const int indexResponderKeyDist = 6;

        public SmpIoCapability IoCapability { get; set; }
        public SmpOobDataPresent OobDataPresent { get; set; }
        public SmpAuthRequirements AuthRequirements { get; set; }
        public Byte MaximumEncryptionSize { get; set; }
        public SmpKeyDistribution InitiatorKeyDistribution { get; set; }
        public SmpKeyDistribution ResponderKeyDistribution { get; set; }

        public SmpPairingRequest()
        {
            OpCode = SmpOpCode.PairingRequest;
        }

        public SmpPairingRequest(byte[] packet)
            : base(packet)
        {
        }

        /// <summary>
        /// The order here must match the index constants that parseParameters reads, or a built
        /// packet would not parse back to the same values.
        /// </summary>
        protected override void addParameters()
        {
            addByte((byte)IoCapability);
            addByte((byte)OobDataPresent);
            addByte((byte)AuthRequirements);
            addByte(MaximumEncryptionSize);
            addByte((byte)InitiatorKeyDistribution);
            addByte((byte)ResponderKeyDistribution);
        }

        protected override void parseParameters(byte[] packet)
        {
            // Indexes the array directly, so a payload shorter than 7 bytes throws
            // IndexOutOfRangeException during construction. The enum casts are not range-checked,
            // so unknown values pass through.
            IoCapability = (SmpIoCapability)packet[indexIoCapability];
            OobDataPresent = (SmpOobDataPresent)packet[indexOobDataPresent];
            AuthRequirements = (SmpAuthRequirements)packet[indexAuthRequest];
            MaximumEncryptionSize = packet[indexMaximumEncSize];
            InitiatorKeyDistribution = (SmpKeyDistribution)packet[indexInitiatorKeyDist];
            ResponderKeyDistribution = (SmpKeyDistribution)packet[indexResponderKeyDist];
        }

        public override string ToString()
        {
            return String.Format("{0}, IoCapability: {1}, OobDataPresent: {2}, AuthRequirements: {3}, MaxEnryptionSize: {4}, InitiatorKeyDistribution: {5}, ResponderKeyDistribution: {6}",
                base.ToString(), IoCapability.ToString(), OobDataPresent.ToString(), AuthRequirements.ToString(),
                MaximumEncryptionSize, InitiatorKeyDistribution.ToString(), ResponderKeyDistribution.ToString());
        }
    }
}

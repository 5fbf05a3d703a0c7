/*
 * SMP packet that carries a one-byte failure reason after the opcode, written as a single byte and
 * read back from offset 1.
 */
using System;
using UlpbtUtils;

namespace Ulpbt
{
    public class SmpPairingFailed : SmpPacket
    {
        private const int indexPairingFailedReason = 1;

        public SmpPairingFailedReason PairingFailedReason { get; set; }

        public SmpPairingFailed()
        {
            OpCode = SmpOpCode.PairingFailed;
        }

        public SmpPairingFailed(byte[] packet)
            : base(packet)
        {
        }

        protected override void addParameters()
        {
            addByte((byte)PairingFailedReason);
        }

        protected override void parseParameters(byte[] packet)
        {
            // The cast is not range-checked, so an unlisted reason byte becomes an unnamed enum
            // value that ToString prints as a number.
            PairingFailedReason = (SmpPairingFailedReason)PackUnpack.GetByte(packet, indexPairingFailedReason);
        }

        public override string ToString()
        {
            return String.Format("{0}, PairingFailedReason: {1}", base.ToString(), PairingFailedReason.ToString());
        }
    }
}

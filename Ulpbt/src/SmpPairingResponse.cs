/*
 * SMP pairing response, using the request's six-field layout unchanged. Only the opcode differs:
 * the parameterless constructor sets it, and parsing reads it from byte 0.
 */
using UlpbtUtils;

namespace Ulpbt
{
    public class SmpPairingResponse : SmpPairingRequest
    {
        public SmpPairingResponse()
        {
            OpCode = SmpOpCode.PairingResponse;
        }

        public SmpPairingResponse(byte[] packet)
            : base(packet)
        {
        }

        protected override void addParameters()
        {
            base.addParameters();
        }

        protected override void parseParameters(byte[] packet)
        {
            base.parseParameters(packet);
        }
    }
}

/*
 * Maps the first byte of an SMP payload to the matching SmpPacket subclass, whose byte-array
 * constructor then parses the rest. L2capSduFactory calls it with the L2CAP header already
 * removed, so the opcode is at index 0.
 */
namespace Ulpbt {
    public class SmpPacketFactory {
        public static SmpPacket Instantiate(byte[] packet) {
            // An empty array throws here. An opcode that is not listed below matches no case, so
            // the method returns null and callers must handle that.
            SmpOpCode opCode = (SmpOpCode)packet[0];
            SmpPacket parsedPacket = null;
            switch (opCode) {
                // Eleven opcodes are recognised, one subclass each.
                case SmpOpCode.PairingRequest:
                    parsedPacket = new SmpPairingRequest(packet);
                    break;
                // The response is parsed with the request layout, because SmpPairingResponse
                // derives from SmpPairingRequest.
                case SmpOpCode.PairingResponse:
                    parsedPacket = new SmpPairingResponse(packet);
                    break;
                case SmpOpCode.PairingConfirm:
                    parsedPacket = new SmpPairingConfirm(packet);
                    break;
                case SmpOpCode.PairingRandom:
                    parsedPacket = new SmpPairingRandom(packet);
                    break;
                case SmpOpCode.PairingFailed:
                    parsedPacket = new SmpPairingFailed(packet);
                    break;
                case SmpOpCode.EncryptionInformation:
                    parsedPacket = new SmpEncryptionInformation(packet);
                    break;
                case SmpOpCode.MasterIdentification:
                    parsedPacket = new SmpMasterIdentification(packet);
                    break;
                case SmpOpCode.IdentityInformation:
                    parsedPacket = new SmpIdentityInformation(packet);
                    break;
                case SmpOpCode.IdentityAddressInformation:
                    parsedPacket = new SmpIdentityAddressInformation(packet);
                    break;
                case SmpOpCode.SigningInformation:
                    parsedPacket = new SmpSigningInformation(packet);
                    break;
                case SmpOpCode.SecurityRequest:
                    parsedPacket = new SmpSecurityRequest(packet);
                    break;
            }

            return parsedPacket;
        }
    }
}

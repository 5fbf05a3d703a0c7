/*
 * Turns a received ATT byte array into the matching typed packet object, choosing the class from
 * the opcode in its first byte. The chosen class's byte-array constructor then parses the
 * remaining fields through AttPacket, so Instantiate itself reads only that one byte. Every path
 * either assigns a newly constructed packet or throws, so a caller never gets null back. Opcodes
 * are split into three outcomes: parsed into a packet, known but refused, or unknown.
 */
using System;

namespace Ulpbt
{
    /// <summary>
    /// Provides a factory for Att packets, hence it does not need to known 
    /// packets before hand. 
    /// You simple feed the packet as a raw-byte array to Instantiate, and it creates
    /// the right packet and returns it.
    /// </summary>
    public class AttPacketFactory
    {
        #region Members
        private const int opCodeIndex = 0;
        #endregion

        /// <summary>
        /// Instantiates the appropriate dervied Att class based on received packet, and returns the object.
        /// </summary>
        /// <param name="packet">Received raw byte packet.</param>
        /// <returns>Att packet object.</returns>
        public static AttPacket Instantiate(byte[] packet)
        {
            // An empty array fails here with an index exception before any opcode check. The cast
            // accepts any byte, so a value with no AttOpCode member still reaches the switch and
            // ends in the default case.
            AttOpCode opCode = (AttOpCode)packet[opCodeIndex];
            AttPacket attPacket = null;

            // The position of default among the cases does not affect matching; it runs only when
            // no case label equals the opcode.
            switch (opCode)
            {
                // Switch has default bracket for warnings (i.g. code warnings)
                // - Do NOT remove the unknown opcode warning.
                default:
                    // Covers every byte without a case label below, including bytes that are not
                    // AttOpCode members. Callers can tell this apart from the
                    // NotSupportedException thrown for recognised opcodes.
                    throw new ArgumentException("Unknown attribute opcode");
                // Each case passes the whole array, opcode included, because the packet classes
                // read their fields at fixed indexes counted from the opcode at index 0.
                case AttOpCode.ErrorResponse:
                    attPacket = new AttErrorResponse(packet);
                    break;
                case AttOpCode.ExchangeMtuRequest:
                    attPacket = new AttExchangeMtuRequest(packet);
                    break;
                case AttOpCode.ExchangeMtuResponse:
                    attPacket = new AttExchangeMtuResponse(packet);
                    break;
                case AttOpCode.FindByTypeValueRequest:
                    attPacket = new AttFindByTypeValueRequest(packet);
                    break;
                case AttOpCode.FindByTypeValueResponse:
                    attPacket = new AttFindByTypeValueResponse(packet);
                    break;
                case AttOpCode.FindInformationRequest:
                    attPacket = new AttFindInformationRequest(packet);
                    break;
                case AttOpCode.FindInformationResponse:
                    attPacket = new AttFindInformationResponse(packet);
                    break;
                case AttOpCode.HandleValueConfirmation:
                    attPacket = new AttHandleValueConfirmation(packet);
                    break;
                case AttOpCode.HandleValueIndication:
                    attPacket = new AttHandleValueIndication(packet);
                    break;
                case AttOpCode.HandleValueNotification:
                    attPacket = new AttHandleValueNotification(packet);
                    break;
                case AttOpCode.ReadByTypeRequest:
                    attPacket = new AttReadByTypeRequest(packet);
                    break;
                case AttOpCode.ReadByTypeResponse:
                    attPacket = new AttReadByTypeResponse(packet);
                    break;
                case AttOpCode.ReadRequest:
                    attPacket = new AttReadRequest(packet);
                    break;
                case AttOpCode.ReadResponse:
                    attPacket = new AttReadResponse(packet);
                    break;
                case AttOpCode.ReadByGroupTypeRequest:
                    attPacket = new AttReadByGroupTypeRequest(packet);
                    break;
                case AttOpCode.ReadByGroupTypeResponse:
                    attPacket = new AttReadByGroupTypeResponse(packet);
                    break;
                case AttOpCode.WriteCommand:
                    attPacket = new AttWriteCommand(packet);
                    break;
                case AttOpCode.WriteRequest:
                    attPacket = new AttWriteRequest(packet);
                    break;
                case AttOpCode.WriteResponse:
                    attPacket = new AttWriteResponse(packet);
                    break;
                case AttOpCode.PrepareWriteRequest:
                    attPacket = new AttPrepareWriteRequest(packet);
                    break;
                case AttOpCode.PrepareWriteResponse:
                    attPacket = new AttPrepareWriteResponse(packet);
                    break;
                case AttOpCode.ExecuteWriteRequest:
                    attPacket = new AttExecuteWriteRequest(packet);
                    break;
                case AttOpCode.ExecuteWriteResponse:
                    attPacket = new AttExecuteWriteResponse(packet);
                    break;
                case AttOpCode.ReadBlobRequest:
                    attPacket = new AttReadBlobRequest(packet);
                    break;
                case AttOpCode.ReadBlobResponse:
                    attPacket = new AttReadBlobResponse(packet);
                    break;
                // These opcodes are AttOpCode members but have no packet class here. They are
                // refused with NotSupportedException rather than the ArgumentException used for
                // unknown bytes.
                case AttOpCode.ReadMultipleRequest:
                case AttOpCode.ReadMultipleResponse:
                case AttOpCode.WriteBlobRequest:
                case AttOpCode.WriteBlobResponse:
                    throw new NotSupportedException("Attribute opcode not supported");
            }

            return attPacket;
        }
    }
}

/*
 * Byte-backed enum of ATT opcodes, cast directly to the first byte of an ATT PDU. From
 * ExchangeMtuRequest through ExecuteWriteRequest, each request's response is the request value
 * plus one, e.g. ReadRequest 0x0A pairs with ReadResponse 0x0B.
 */
namespace Ulpbt
{
    #region enum OpCode
    /// <summary>
    /// ATT Opcode definition
    /// </summary>
    public enum AttOpCode : byte
    {
        // 0x00 is invalid
        ErrorResponse = 0x01,
        ExchangeMtuRequest = 0x02,                  // 2
        ExchangeMtuResponse = 0x03,
        FindInformationRequest = 0x04,
        FindInformationResponse = 0x05,
        FindByTypeValueRequest = 0x06,              // 6
        FindByTypeValueResponse = 0x07,
        ReadByTypeRequest = 0x08,                   // 8
        ReadByTypeResponse = 0x09,
        ReadRequest = 0x0A,                         // 10
        ReadResponse = 0x0B,
        ReadBlobRequest = 0x0C,                     // 12
        ReadBlobResponse = 0x0D,
        ReadMultipleRequest = 0x0E,                 // 14
        ReadMultipleResponse = 0x0F,
        ReadByGroupTypeRequest = 0x10,              // 16
        ReadByGroupTypeResponse = 0x11,
        /// <summary>
        /// 0x52 is WriteRequest's 0x12 with bit 0x40 set, so both share the same low six bits.
        /// </summary>
        WriteCommand = 0x52,                        // 82
        /// <summary>
        /// 0xD2 is WriteCommand's 0x52 with bit 0x80 also set.
        /// </summary>
        SignedWriteCommand = 0xD2,                  // 210
        WriteRequest = 0x12,                        // 18
        WriteResponse = 0x13,
        WriteBlobRequest = 0x14,                    // 20
        WriteBlobResponse = 0x15,
        PrepareWriteRequest = 0x16,                 // 22
        PrepareWriteResponse = 0x17,
        ExecuteWriteRequest = 0x18,                 // 24
        ExecuteWriteResponse = 0x19,
        /// <summary>
        /// 0x1A and 0x1C have no member; notification, indication and confirmation break the
        /// request-plus-one pairing.
        /// </summary>
        HandleValueNotification = 0x1B,             // 27
        HandleValueIndication = 0x1D,               // 29
        HandleValueConfirmation = 0x1E,             // 30

    }
    #endregion
}

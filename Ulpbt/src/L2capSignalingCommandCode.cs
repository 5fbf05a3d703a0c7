/*
 * Byte-backed enum of L2CAP signaling command codes. From 0x02 through 0x13 each response is its
 * request value plus one, e.g. EchoRequest 0x08 and EchoResponse 0x09.
 */
namespace Ulpbt
{
    /// <summary>
    /// L2cap Command Code used by L2capSignalingChannel
    /// </summary>
    public enum L2capSignalingCommandCode : byte
    {
        /// <summary>
        /// 0x00 is named Reserved rather than left unnamed, so a zero code byte still casts to a
        /// defined member.
        /// </summary>
        Reserved = 0x00,
        CommandReject = 0x01,
        ConnectionRequest = 0x02,
        ConnectionResponse = 0x03,
        ConfigureRequest = 0x04,
        ConfigureResponse = 0x05,
        DisconnectionRequest = 0x06,
        DisconnectionResponse = 0x07,
        EchoRequest = 0x08,
        EchoResponse = 0x09,
        InformationRequest = 0x0A,
        InformationResponse = 0x0B,
        CreateChannelRequest = 0x0C,
        CreateChannelResponse = 0x0D,
        MoveChannelRequest = 0x0E,
        MoveChannelResponse = 0x0F,
        MoveChannelConfirmation = 0x10,
        MoveChannelConfirmationResponse = 0x11,
        ConnectionParameterUpdateRequest = 0x12,
        ConnectionParameterUpdateResponse = 0x13
    }
}

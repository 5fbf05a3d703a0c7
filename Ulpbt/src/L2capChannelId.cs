namespace Ulpbt
{
    /// <summary>
    /// L2cap Channel Id
    /// </summary>
    public enum L2capChannelId : ushort
    {
        /// <summary>
        /// Values are 16-bit fixed channel IDs; 0 is never a valid channel.
        /// </summary>
        NullIdentifier = 0x0000,
        L2capSignalingChannel = 0x0001,
        ConnectionlessChannel = 0x0002,
        AmpManagerProtocol = 0x0003,

        /// <summary>
        /// Channel for GATT over LE
        /// </summary>
        AttributeProtocol = 0x0004,

        /// <summary>
        /// LE signaling uses channel 5, not BR/EDR channel 1.
        /// </summary>
        LeL2capSignalingChannel = 0x0005,

        /// <summary>
        /// Channel for pairing
        /// </summary>
        SecurityManagerProtocol = 0x0006
    }
}

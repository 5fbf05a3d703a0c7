namespace Ulpbt
{
    /// <summary>
    /// H4 indicator with H4 values
    /// </summary>
    public enum HciH4PacketIndicator : byte
    {
        /// <summary>
        /// Values are the H4 packet type bytes; 0 is unused.
        /// </summary>
        HciCommandPacket = 0x01,
        HciAclDataPacket = 0x02,
        HciScoDataPacket = 0x03,
        HciEventPacket = 0x04
    }
}

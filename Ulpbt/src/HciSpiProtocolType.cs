namespace Ulpbt
{
    /// <summary>
    /// Packet types of the SPI transport protocol
    /// </summary>
    public enum HciSpiProtocolType : byte
    {
        /// <summary>
        /// Standard HCI packet types are numbered from 0x10 upward, and vendor types from 0x40
        /// upward.
        /// </summary>
        NoPacket = 0x00,
        CommandPacket = 0x10,
        DataPacket = 0x11,
        EventPacket = 0x12,
        VendorPacket = 0x40,
        SfrAccess = 0x41,
        SfrAccessEvent = 0x42,
        LlTmCommand = 0x43,
        LlTmEvent = 0x44,
        BlueDirectSpiAccessCmd = 0x45,
        BlueDirectSpiAccessEvent = 0x46
    }
}

namespace Ulpbt
{
    /// <summary>
    /// States of the H4 packet receiver
    /// </summary>
    public enum H4State
    {
        /// <summary>
        /// PacketIndicator comes first and is the default state.
        /// </summary>
        PacketIndicator,
        CommandHeader,
        AclHeader,
        EventHeader,
        Body
    }
}

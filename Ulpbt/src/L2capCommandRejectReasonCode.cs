namespace Ulpbt
{
    /// <summary>
    /// Reason for a Command Reject packet
    /// </summary>
    public enum L2capCommandRejectReasonCode : ushort
    {
        /// <summary>
        /// Zero is the generic reject reason.
        /// </summary>
        CommandNotUnderstood = 0x0000,
        SignalingMtuExceeded = 0x0001,
        InvalidCidInRequest = 0x0002
    }
}

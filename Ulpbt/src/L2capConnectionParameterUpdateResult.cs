namespace Ulpbt
{
    /// <summary>
    /// Result values for Connection Parameters Update Response packet
    /// </summary>
    public enum L2capConnectionParameterUpdateResult : ushort
    {
        /// <summary>
        /// Zero means accepted.
        /// </summary>
        ConnectionParametersAccepted = 0x0000,
        ConnectionParametersRejected = 0x0001
    }
}

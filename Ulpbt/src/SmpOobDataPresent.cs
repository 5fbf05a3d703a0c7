namespace Ulpbt
{
    /// <summary>
    /// Represents the possible states of out-of-band availability.
    /// </summary>
    public enum SmpOobDataPresent : byte
    {
        /// <summary>
        /// OOB not present.
        /// </summary>
        OobAuthDataNotPresent = 0x00,

        /// <summary>
        /// OOB authentication data from the remote device is present and has been received out of band.
        /// </summary>
        OobAuthDataPresent = 0x01
    }
}

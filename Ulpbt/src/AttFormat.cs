namespace Ulpbt
{
    #region Att format enum
    /// <summary>
    /// Formats defined for the attributes. The att payload is constructed
    /// with this enum corresponding to fromat byte in the att response.
    /// </summary>
    public enum AttFormat
    {
        /// <summary>
        /// This is the format byte of the response: 1 for 16-bit UUIDs and 2 for 128-bit UUIDs.
        /// </summary>
        HandleAnd16BitUuid = 0x01,
        HandleAnd128BitUuid = 0x02
    }
    #endregion
}

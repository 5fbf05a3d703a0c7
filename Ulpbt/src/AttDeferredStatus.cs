namespace Ulpbt
{
    /// <summary>
    /// Status of a deferred attribute operation
    /// </summary>
    public enum AttDeferredStatus
    {
        /// <summary>
        /// Zero means success, which is also the default value.
        /// </summary>
        Success = 0x00,
        Disallowed = 0x01
    }
}

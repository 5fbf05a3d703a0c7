using System;

namespace Ulpbt
{
    /// <summary>
    /// Flags for the ATT execute write request
    /// </summary>
    public enum ExecuteWriteFlag
    {
        /// <summary>
        /// 0 cancels all queued prepared writes; 1 commits them.
        /// </summary>
        CancelAllPreparedWrites = 0x00,
        ImmediatelyWritePreparedValues = 0x01
    }
}

using System;

namespace Ulpbt
{
    #region enum AttHeadLinkStates
    /// <summary>
    /// These flags have to be equal to
    /// in AttDb.h
    /// </summary>
    [Flags]
    public enum AttHeadLinkStates : byte
    {
        /// <summary>
        /// Single bits, so several link states can be combined in one permission.
        /// </summary>
        PlainTextLink = 0x01,
        AuthenticatedLink = 0x02,
        EncryptedLink = 0x04
    }
    #endregion
}

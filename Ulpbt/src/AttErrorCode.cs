/*
 * Byte-backed enum of ATT error codes, so a member casts directly to the single error byte of an
 * error response.
 */
using System;

namespace Ulpbt
{
    #region enum AttErrorCode
    /// <summary>
    /// Enum with error code defined for the ATT response
    /// </summary>
    public enum AttErrorCode : byte
    {
        InvalidHandle= 0x01,
        ReadNotPermitted = 0x02,
        WriteNotPermitted = 0x03,
        InvalidPdu = 0x04,
        InsufficientAuthentication = 0x05,
        RequestNotSupported = 0x06,
        InvalidOffset = 0x07,
        InsufficientAuthorization = 0x08,
        PrepareQueueFull = 0x09,
        AttributeNotFound = 0x0A,
        AttributeNotLong = 0x0B,
        InsufficientEncryptionKeySize = 0x0C,
        InvalidAttributeValueLength = 0x0D,
        UnlikelyError = 0x0E,
        InsufficientEncryption = 0x0F,
        UnsupportedGroupType = 0x10,
        InsufficientResources = 0x11,
        /// <summary>
        /// Only the start value 0x80 is named; bytes above it without a member cast to unnamed
        /// values.
        /// </summary>
        ApplicationErrorStart = 0x80,
        CccdImproperlyConfigured = 0xFD,
        ProcedureAlreadyInProgress = 0xFE,
        OutOfRange = 0xFF,
        /// <summary>
        /// Listed last, but the value still sits numerically between InsufficientResources and
        /// ApplicationErrorStart; member order has no effect on values.
        /// </summary>
        DeferralRequired = 0x40
    }
    #endregion
}

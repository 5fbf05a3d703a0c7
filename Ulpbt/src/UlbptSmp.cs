/*
 * Names Security Manager Protocol command opcodes and pairing-failure reason codes as byte-backed
 * enums, so a raw packet byte casts directly to a named value.
 */
namespace Ulpbt
{
    public enum SmpOpCode : byte
    {
        PairingRequest = 1,
        PairingResponse = 2,
        PairingConfirm = 3,
        PairingRandom = 4,
        PairingFailed = 5,
        EncryptionInformation = 6,
        MasterIdentification = 7,
        IdentityInformation = 8,
        IdentityAddressInformation = 9,
        SigningInformation = 10,
        SecurityRequest = 11,
    }

    /// <summary>
    /// These codes are carried as the reason byte of a PairingFailed command.
    /// </summary>
    public enum SmpPairingFailedReason : byte
    {
        PasskeyEntryFailed = 1,
        OobNotAvailable = 2,
        AuthenticationRequirements = 3,
        ConfirmValueFailed = 4,
        PairingNotSupported = 5,
        EncryptionKeySize = 6,
        CommandNotSupported = 7,
        UnspecifiedReason = 8,
        RepeatedAttmepts = 9,
    }
}

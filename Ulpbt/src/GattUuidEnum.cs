using System;

namespace Ulpbt
{
    /// <summary>
    /// Enum of standard UUIDs and their values
    /// </summary>
    public enum GattUuidEnum
    {
        // Service UUIDs
        GenericAccessProfile,
        /// <summary>
        /// Values are given implicitly from 0 in declaration order, so inserting a member renumbers
        /// every later one; GetUuidName relies on these member names.
        /// </summary>
        GenericAttributeProfile,
        DeviceName,
        VersionInformation,
        Appearance,
        VendorAndProductInformation,
        SlavePreferredConnectionParameters,

        // Attribute Type UUIDs
        ServiceGroup,
        PrimaryService,
        SecondaryService,
        Include,
        CharacteristicDeclaration,

        // Characteristic UUIDs
        AttributeVersionInformation,
        AttributeHandlesChanged,
        ServiceChanged,
        AttributeOpcodesSupported,
        NumberOfPrepareWriteValuesSupported,
        CharacteristicUserDescription,
        CharacteristicFormat,
        CharacteristicAggregateFormat,
        GapReconnectionAddressCharacteristic,
        CharacteristicExtendedProperties,

        // Descriptor UUIDs
        ClientCharacteristicConfiguration,
        ServerCharacteristicConfiguration,

        // Test Service UUIDs
        AttributeProtocolTest,
        ReadWriteTestOpen,
        ReadWriteTestAuthenticated,
        BroadcastTest,
        AuthenticatedReadTest,

        // Link Loss Service UUIDs
        LinkLoss,
        AlertLevel,

        // Immediate Alert UUIDs
        ImmediateAlert,
        ImmediateAlertLevel,

        // Tx Power UUIDs
        TxPower,
        TxPowerLevel,

        // Notification Retry Service UUIDs
        NotificationInterval,
        NetworkAvailability,
    }
}

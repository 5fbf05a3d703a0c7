/*
 * Byte-backed enum of advertising data type codes; each member's value is the type byte, so a raw
 * byte can be cast straight to this enum.
 */
using System;

namespace Ulpbt
{
    public enum AdvPacketDataType : byte
    {
        Flags = 0x01,
        ServicesMoreAvailableUuid16 = 0x02,
        ServicesCompleteListUuid16 = 0x03,
        ServicesMoreAvailableUuid32 = 0x04,
        ServicesCompleteListUuid32 = 0x05,
        ServicesMoreAvaiableUuid128 = 0x06,
        ServicesCompleteListUuid128 = 0x07,
        ShortenedLocalName = 0x08,
        CompleteLocalName = 0x09,
        TxPowerLevel = 0x0A,
        /// <summary>
        /// No member is defined for 0x0B or 0x0C, so casting those bytes gives an unnamed value.
        /// </summary>
        SimplePairingClassOfDevice = 0x0D,
        SimplePairingHash = 0x0E,
        SimplePairingRandomizer = 0x0F,
        SecurityTkValue = 0x10,
        SecurityOobFlags = 0x11,
        SlaveConnectionIntervalRange = 0x12,
        SolicitedServicesUuid16 = 0x14,
        SolicitedServicesUuid128 = 0x15,
        ServiceData = 0x16,
        PublicTargetAddress = 0x17,
        RandomTargetAddress = 0x18,
        Appearance = 0x19,
        ManufacturerSpecificData = 0xFF
    }
}

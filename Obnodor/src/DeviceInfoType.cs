namespace Obnodor
{
    /// <summary>
    /// The kind of a discovered device's information: the advertising data type code. Int-based, as the
    /// engine's Python ints are unboxed straight into it. AD type 0x12 carries both slave connection
    /// interval bounds; the maximum is keyed 0x100 above it.
    /// </summary>
    public enum DeviceInfoType
    {
        DiscoveryFlags = 0x01,
        LocalName = 0x09,
        TXPowerLevel = 0x0A,
        SlaveConnectionIntervalMinimum = 0x12,
        SlaveConnectionIntervalMaximum = 0x112,
        ServiceSolict16Bit = 0x14,
        ServiceSolict128Bit = 0x15,
        ServiceData16Bit = 0x16,
        PublicTargetAddress = 0x17,
        RandomTargetAddress = 0x18,
        Apperance = 0x19,
        ServiceSolict32Bit = 0x1F,
        ServiceData32Bit = 0x20,
        ServiceData128Bit = 0x21,
        ManufactureData = 0xFF
    }
}

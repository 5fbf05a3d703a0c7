namespace Obnodor
{
    /// <summary>
    /// Bluetooth device address type, as HCI codes it. Int-based, as the engine's Python ints are unboxed
    /// straight into it.
    /// </summary>
    public enum BtDeviceAddressType
    {
        Public = 0x00,
        Random = 0x01
    }
}

namespace Obnodor
{
    /// <summary>
    /// The kind of USB device EnumerateUsb lists.
    /// </summary>
    public enum UsbDeviceType
    {
        AnyMasterEmulator = 0
    }
}

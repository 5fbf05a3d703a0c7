namespace Obnodor
{
    /// <summary>
    /// Scan type, as HCI codes it.
    /// </summary>
    public enum BtScanType
    {
        PassiveScanning = 0x00,
        ActiveScanning = 0x01
    }
}

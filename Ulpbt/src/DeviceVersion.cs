namespace Ulpbt
{
    /// <summary>
    /// Versions of the connected device
    /// </summary>
    public enum DeviceVersion
    {
        /// <summary>
        /// Zero is the default, so an unset value reads as unknown.
        /// </summary>
        UnknownDeviceVersion = 0,
        Xlr = 1,
        Xlr2 = 2,
        Xlr3 = 3,
        L3 = 4,
        Xlr3p = 5
    }
}

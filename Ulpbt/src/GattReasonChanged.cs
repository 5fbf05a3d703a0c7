namespace Ulpbt
{
    /// <summary>
    /// Service changed characteristic attribute values
    /// <para>See Bluetooth Core Specification version 4.0, Volume 3, Part G, Section 7.1</para>
    /// </summary>
    public enum GattReasonChanged : ushort
    {
        /// <summary>
        /// Service has been removed.
        /// </summary>
        ServiceRemoved = 0x0000,
        /// <summary>
        /// Service changed of characteristics within a service.
        /// </summary>
        ServiceChanged = 0x0001,
        /// <summary>
        /// Service added.
        /// </summary>
        ServiceAdded = 0x0002

        // 0x0003 – 0xFFFF	Reserved for future use
    }
}

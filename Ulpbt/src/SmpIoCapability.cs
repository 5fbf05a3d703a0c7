namespace Ulpbt
{
    /// <summary>
    /// IO capabilities of a device.
    /// </summary>
    /// <remarks>See Bluetooth Core Specification version 4.0, Volume 3, Part H, Section 3.5.1</remarks>
    public enum SmpIoCapability : byte
    {
        /// <summary>
        /// Can only display. No additional mid-pairing information required.
        /// </summary>
        DisplayOnly = 0x00,

        /// <summary>
        /// Can display and user can answer "Yes" or "No". No additional mid-pairing information required.
        /// </summary>
        DisplayYesNo = 0x01,

        /// <summary>
        /// User can input a value but cannot display anything. Additional mid-pairing information likely required.
        /// </summary>
        KeyboardOnly = 0x02,

        /// <summary>
        /// Has no input or output. Additional mid-pairing information may be required.
        /// </summary>
        NoInputNoOutput = 0x03,

        /// <summary>
        /// Has both a display and way to input information. Additional mid-pairing information likely required.
        /// </summary>
        KeyboardDisplay = 0x04
    }
}

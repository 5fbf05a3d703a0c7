namespace Obnodor
{
    /// <summary>
    /// Input and output capabilities, as SMP codes them.
    /// </summary>
    public enum IoCapabilitiesEnum
    {
        DisplayOnly = 0x00,
        DisplayYesNo = 0x01,
        KeyboardOnly = 0x02,
        NoInputNoOutput = 0x03,
        KeyboardDisplay = 0x04
    }
}

namespace Obnodor
{
    /// <summary>
    /// Whether out of band data is available, as SMP codes it.
    /// </summary>
    public enum OobAvailibilityEnum
    {
        OobNotAvailable = 0x00,
        OobAvailable = 0x01
    }
}

namespace Obnodor
{
    /// <summary>
    /// Log verbosity; Off writes no log at all.
    /// </summary>
    public enum Verbosity
    {
        Off = 0,
        Medium = 1,
        High = 2
    }
}

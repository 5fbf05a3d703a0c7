namespace Obnodor
{
    /// <summary>
    /// The database a service is set up in: the local one, or the peer's.
    /// </summary>
    public enum PipeStore
    {
        Local = 0x00,
        Remote = 0x01
    }
}

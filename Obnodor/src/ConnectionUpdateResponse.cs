namespace Obnodor
{
    /// <summary>
    /// Answer to a peer's connection parameter update request, as L2CAP codes it.
    /// </summary>
    public enum ConnectionUpdateResponse
    {
        Accepted = 0x00,
        Rejected = 0x01
    }
}

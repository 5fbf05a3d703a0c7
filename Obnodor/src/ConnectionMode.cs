namespace Obnodor
{
    /// <summary>
    /// Values start at 0x01, so a zero ConnectionMode is not a defined choice.
    /// </summary>
    public enum ConnectionMode
    {
        ConnectWithoutBonding = 0x01, // Connect as normal (encrypted if device is paired) but do not try to bond the connection
        ConnectWithBonding = 0x02, // Connect and bond using LE Security Procedures as specified in Bluetooth Specification 4.0+
    }
}

namespace Ulpbt
{
    /// <summary>
    /// A delegate type for hooking up callbacks for notification of incoming serial data.
    /// </summary>
    /// <param name="data">The incoming data.</param>
    public delegate void SerialPortDataReceived(byte[] data);
}

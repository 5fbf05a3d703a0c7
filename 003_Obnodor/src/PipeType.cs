namespace Obnodor
{
    /// <summary>
    /// The kind of pipe SetupAssignPipe assigns.
    /// </summary>
    public enum PipeType
    {
        TxSingle = 0x00,
        TxAck = 0x01,
        Rx = 0x02,
        RxAck = 0x03,
        Request = 0x04,
        Set = 0x05
    }
}

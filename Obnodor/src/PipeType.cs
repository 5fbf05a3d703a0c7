namespace Obnodor
{
    /// <summary>
    /// The kind of pipe SetupAssignPipe assigns. On the peer's characteristic (remote pipe store): SendData writes
    /// without response (TxSingle) or with it (TxAck); an opened Rx or RxAck pipe receives notifications or
    /// indications as DataReceived; RequestData reads. On a local characteristic: the peer gets notifications
    /// (TxSingle) or indications (TxAck) of SetLocalData, writes Rx (DataReceived) and RxAck (DataReceived, then
    /// SendDataAck or SendDataNack), and reads Request (DataRequested) and Set (the value of SetLocalData).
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

namespace Ulpbt
{
    /// <summary>
    /// A delegate that is notified of an incoming attribute handle. 
    /// </summary>
    /// <param name="sdu"></param>
    public delegate void SduHandleDelegate(L2capSdu sdu);
}

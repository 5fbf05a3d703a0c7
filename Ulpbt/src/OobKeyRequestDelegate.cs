namespace Ulpbt
{
    /// <summary>
    /// A delegate for handling OOB key requests from the embedded library.
    /// </summary>
    /// <returns>
    /// A byte array containing the OOB key.
    /// </returns>
    public delegate byte[] OobKeyRequestDelegate();
}

namespace Ulpbt
{
    /// <summary>
    /// A delegate for handling MITM passkey requests.
    /// </summary>
    /// <returns>
    /// Returns the MITM passkey as an integer - min 000000 (0) - max 999999 (999999)
    /// </returns>
    public delegate int PasskeyRequestDelegate();
}

namespace Ulpbt
{
    /// <summary>
    /// A delegate for handling OOB key available.
    /// </summary>
    /// <returns>
    /// Returns the OOB key available boolean.
    ///     0 = false 
    ///     1 = true
    /// </returns>
    public delegate bool OobKeyPresentDelegate();
}

namespace Ulpbt
{
    /// <summary>
    /// A delegate for handling IO Capabilities Request event.
    /// </summary>
    /// <returns>
    /// Returns the IO Customer defined value as defined in the SMP specification:
    ///     Value	Description
    ///     0 	            DisplayOnly
    ///     1 	            DisplayYesNo
    ///     2 	            KeyboardOnly
    ///     3 	            NoInputNoOutput
    ///     4 	            KeyboardDisplay
    /// </returns>
    public delegate int IoCapabilitiesRequestDeleagte();
}

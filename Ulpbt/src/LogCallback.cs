namespace Ulpbt
{
    /// <summary>
    /// A delegate type for hooking up log callbacks.
    /// </summary>
    /// <param name="message">The log callback message type.</param>
    public delegate void LogCallback(string message);
}

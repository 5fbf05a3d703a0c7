namespace Ulpbt
{
    /// <summary>
    /// A delegate type for hooking up log callbacks.
    /// </summary>
    /// <param name="message">A specific error callback message type.</param>
    public delegate void ErrorCallback(string message);
}

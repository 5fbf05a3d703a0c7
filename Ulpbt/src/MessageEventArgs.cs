using System;

namespace Ulpbt
{
    /// <summary>
    /// Carries a log or error message of the nrfjprog library.
    /// </summary>
    public class MessageEventArgs : EventArgs
    {
        public string Message { get; private set; }

        public MessageEventArgs(string message)
        {
            Message = message;
        }
    }
}

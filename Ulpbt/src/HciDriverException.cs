using System;

namespace Ulpbt
{
    /// <summary>
    /// Delegate used with the HciDriverExceptionEvent
    /// </summary>
    /// <param name="exception">The exception passed to the user.</param>
    public delegate void HciDriverException(Exception exception);
}

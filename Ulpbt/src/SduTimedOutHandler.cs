using System;

namespace Ulpbt
{
    /// <summary>
    /// Delegate used with the SduTimer is timed-out event.
    /// </summary>
    /// <param name="timeoutForOpcode">The opcode for which the timer was waiting.</param>
    public delegate void SduTimedOutHandler(byte timeoutForOpcode);
}

using System;

namespace Ulpbt
{
    /// <summary>
    /// Delegate for packet responses that are distinguished only by Opcode.
    /// </summary>
    /// <param name="sdu">L2cap packet data.</param>
    public delegate void SduResponseDelegate(L2capSdu sdu);
}

using System;

namespace Ulpbt
{
    /// <summary>
    /// Delegate for the L2cap Attribute event.
    /// </summary>
    /// <param name="sdu">ATT packet data.</param>
    public delegate void L2capAttHandler(L2capSdu sdu);
}

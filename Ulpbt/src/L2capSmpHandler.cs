using System;

namespace Ulpbt
{
    /// <summary>
    /// Delegate for the L2cap Smp event.
    /// </summary>
    /// <param name="sdu">SMP packet data.</param>
    public delegate void L2capSmpHandler(L2capSdu sdu);
}

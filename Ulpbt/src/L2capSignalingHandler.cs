using System;

namespace Ulpbt
{
    /// <summary>
    /// Delegate for the L2cap signalling event.
    /// </summary>
    /// <param name="sdu">L2CAP signalling packet.</param>
    public delegate void L2capSignalingHandler(L2capSdu sdu);
}

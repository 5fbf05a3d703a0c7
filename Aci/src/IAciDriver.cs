using System;

namespace Aci
{
    /// <summary>
    /// Only two states; there is no intermediate or error state.
    /// </summary>
    public enum AciDriverState {openedState, closedState}

    /** Handler for packet received event. */
    public delegate void PacketReceived(Byte[] packet);
    /** Handler for state changed event. */
    public delegate void StateChanged(AciDriverState newState);
    /** Handler for exception event. */
    public delegate void ExceptionOccured(Exception exception);

    public interface IAciDriver
    {
        /// <summary>
        /// Implementations may raise this from a native callback thread, not only from the writing
        /// thread.
        /// </summary>
        event PacketReceived PacketReceivedEvent;
        event StateChanged StateChangedEvent;
        event ExceptionOccured ExceptionOccuredEvent;

        /**Open the Aci driver */
        void Open();
        /// <summary>
        /// The id is passed unchanged to the native init as its parameter string.
        /// </summary>
        void Open(string id);

        /**Close the Aci driver */
        void Close();

        /**Write ACI packet to underlying medium (usb, ble e.t.c) */
        void WritePacket(Byte[] packet);

        /**Reset the Aci driver**/
        void Reset();
    }
}

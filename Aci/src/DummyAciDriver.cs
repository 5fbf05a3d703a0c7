/*
 * Stands in for IAciDriver without any hardware: opening, closing and resetting do nothing.
 * WritePacket echoes the packet straight back to PacketReceivedEvent listeners. No state is kept
 * and no connection is checked.
 */
using System;

namespace Aci
{
    /** Fake Aci Driver, used when no driver is connected */
    public class DummyAciDriver : IAciDriver
    {
        public event PacketReceived PacketReceivedEvent;
        public event StateChanged StateChangedEvent;
        public event ExceptionOccured ExceptionOccuredEvent;

        public DummyAciDriver()
        {
        }

        public void Open() {}
        public void Open(string id) {}

        public void Close() {}

        public void Reset() {}

        public void WritePacket(Byte[] packet)
        {
            if (PacketReceivedEvent != null)
            {
                // Listeners receive the same array instance that was written, not a copy.
                PacketReceivedEvent(packet);
            }
        }

        private void EventDummy()
        {
	        StateChangedEvent(AciDriverState.openedState);
	        ExceptionOccuredEvent(null);
        }
    }
}

namespace Ulpbt.Aci
{
    /// <summary>
    /// Class to make dummy driver for manual DTM testing
    /// </summary>
    public class DummyAciDriver : IAciDriver
    {
        /// <summary>
        /// Event that occurs when a packet is received.
        /// </summary>
        public event PacketReceived PacketReceivedEvent;

        /// <summary>
        /// Event that occurs when the state of the ACI driver changes.
        /// </summary>
        public event StateChanged StateChangedEvent;

        /// <summary>
        /// Event that occurs when an exception occurs.
        /// </summary>
        public event ExceptionOccured ExceptionOccuredEvent;

        /// <summary>
        /// Constructor
        /// </summary>
        public DummyAciDriver()
        {
        }

        /// <summary>
        /// Function to open ACI driver
        /// </summary>
        public void Open()
        {}

        /// <summary>
        /// Function to open ACI driver for given id
        /// </summary>
        /// <param name="id">id of ACI driver</param>
        public void Open(string id)
        {}

        /// <summary>
        /// Function to close ACI driver
        /// </summary>
        public void Close()
        {}

        /// <summary>
        /// Function to reset ACI driver
        /// </summary>
        public void Reset()
        {}

        /// <summary>
        /// Function to write packet over ACI
        /// </summary>
        /// <param name="packet">packet to write</param>
        public void WritePacket(byte[] packet)
        {
            //call the event
            if (PacketReceivedEvent != null)
                PacketReceivedEvent(packet);
        }

        /// <summary>
        /// Function for events used in  manual DTM
        /// </summary>
        void EventDummy()
        {
            // Both events are invoked without null checks, so this throws NullReferenceException
            // when no handler is attached.
            StateChangedEvent(AciDriverState.openedState);
            ExceptionOccuredEvent(null);
        }
    }
}

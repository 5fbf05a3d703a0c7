/*
 * Wraps a decoded connection complete event and exposes the new link's status, handle, role, peer
 * address and timing. The constructor casts the base decodedEvent into the nrf connection-complete
 * parameter type once, and the getters read from that field. GetConnectionIntervalMs hands unit
 * conversion to PackUnpack.ConvertConnIntervalToMs, while GetSupervisionTimeoutMs multiplies
 * locally by 10. ToString gathers all the getters into one line after the base event text.
 */
using hci_coder;
using UlpbtUtils;

namespace Ulpbt
{
    /// <summary>
    /// Represents an HCI Event packet containing information about a connection being created.
    /// Includes convenience methods for retrieving event data.
    /// </summary>
    public class HciLLConnectionCreatedEvent : HciEvent
    {
        const double connectionIntervalFactor = 1.25;
        const int timeoutFactor = 10;

        nrf_ev_param_connection_complete_t currentEvent;

        /// <summary>
        /// Constructor is private, for now. Use the static access method Instantiate instead.
        /// </summary>
        /// <param name="btleEvent"></param>
        private HciLLConnectionCreatedEvent(btle_event_t btleEvent)
            : base(btleEvent)
        {
            // The cast throws InvalidCastException if the packet was decoded into another
            // parameter type.
            currentEvent = (nrf_ev_param_connection_complete_t)decodedEvent;
        }

        #region Convenience Methods for Retrieving Event Data

        public btle_status_codes_t GetStatus()
        {
            return currentEvent.status;
        }

        /// <summary>
        /// Retrieves the newly created ConnectionID
        /// </summary>
        /// <returns></returns>
        public ushort GetConnectionID()
        {
            return currentEvent.connection_handle;
        }

        public btle_connection_role_t GetRole()
        {
            return currentEvent.role;
        }

        public btle_address_type_t GetAddressType()
        {
            return currentEvent.peer_address_type;
        }

        public WbDeviceAddress GetPeerAddress()
        {
            int idx = 0;  //device index
            // The peer address bytes go to WbDeviceAddress.CreateAddressLtlEnd with a starting
            // index of 0.
            WbDeviceAddress retVal = WbDeviceAddress.CreateAddressLtlEnd(currentEvent.peer_address, idx);

            return retVal;
        }

        private ushort GetUshortLtlEnd(byte[] pkt, byte idx)
        {
            ushort retVal = 0;

            // Little-endian read: pkt[idx] is the low byte and pkt[idx + 1] the high byte, so
            // bytes 0x34, 0x12 give 0x1234. idx must leave room for two bytes, or the indexing
            // throws.
            ushort temp = pkt[idx];

            ushort msb = pkt[idx + 1];
            msb = (ushort)(msb << 8);

            retVal = (ushort)(msb + temp);
            return retVal;
        }

        public ushort GetConnectionInterval()
        {
            return currentEvent.conn_interval;
        }

        public ushort GetConnectionLatency()
        {
            return currentEvent.conn_latency;
        }

        /// <summary>
        /// Multiply by multiples of 10ms
        /// </summary>
        /// <returns></returns>
        public ushort GetSupervisionTimeout()
        {
            return currentEvent.supervision_timeout;
        }

        public btle_clock_accuracy_t GetClockAccuracy()
        {
            return currentEvent.clock_accuracy;
        }



        #endregion

        public double GetConnectionIntervalMs()
        {
            int connInterval = GetConnectionInterval();
            // The ushort is widened to int before PackUnpack.ConvertConnIntervalToMs turns it into
            // milliseconds.
            double retVal = PackUnpack.ConvertConnIntervalToMs(connInterval);
            return retVal;
        }

        public int GetSupervisionTimeoutMs()
        {
            // Each raw unit is 10 ms, so a supervision timeout of 400 gives 4000 ms.
            int retVal = GetSupervisionTimeout() * timeoutFactor;
            return retVal;
        }

        public static HciLLConnectionCreatedEvent Instantiate(btle_event_t packet)
        {
            return new HciLLConnectionCreatedEvent(packet);
        }

        public override string ToString()
        {
            string formator = "0.###";
            // The arguments are listed out of placeholder order. The handle is padded to four hex
            // digits, and the interval uses "0.###", so 7.5 ms prints as "7.5".
            return string.Format(
                "{0}, Status: {5}, ConnectionHandle: 0x{1:X4}, Role: {6}, AddressType: {2}, PeerAddress: 0x{3}, ConnectionInterval: {4}ms, Latency: {7}, Timeout: {8}ms, ClockAccuracy: {9}",
                base.ToString(), GetConnectionID(), GetAddressType().ToString(), GetPeerAddress().ToString(), GetConnectionIntervalMs().ToString(formator),
                GetStatus().ToString(), GetRole().ToString(), GetConnectionLatency(), GetSupervisionTimeoutMs(), GetClockAccuracy());
        }

    }
}

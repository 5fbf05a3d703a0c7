/*
 * Wraps a decoded disconnection complete event and exposes the connection handle, reason and
 * status. All three are read from a field cast once in the constructor from the base decodedEvent.
 */
using hci_coder;

namespace Ulpbt
{
    public class HciLLConnectionTerminationEvent : HciEvent
    {
        btle_ev_param_disconnection_complete_t currentEvent;

        private HciLLConnectionTerminationEvent(btle_event_t packet)
            : base(packet)
        {
            currentEvent = (btle_ev_param_disconnection_complete_t)decodedEvent;
        }

        public ushort GetConnectionID()
        {
            return currentEvent.connection_handle;
        }

        public btle_status_codes_t GetReason()
        {
            return currentEvent.reason;
        }

        public btle_status_codes_t GetStatus()
        {
            return currentEvent.status;
        }

        public static HciLLConnectionTerminationEvent Instantiate(btle_event_t packet)
        {
            return new HciLLConnectionTerminationEvent(packet);
        }

        public override string ToString()
        {
            // Only the handle and reason are printed. The handle appears as four uppercase hex
            // digits, so 65 prints as 0x0041.
            return string.Format("{0} ConnectionHandle: 0x{1:X4}, Reason: {2}",
                base.ToString(), GetConnectionID(), GetReason().ToString());
        }

    }
}

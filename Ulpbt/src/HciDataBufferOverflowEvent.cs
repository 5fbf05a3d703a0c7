/*
 * Wraps a decoded data buffer overflow event and exposes its link type, which ToString appends to
 * the base event text.
 */
using hci_coder;

namespace Ulpbt
{
    public class HciDataBufferOverflowEvent : HciEvent
    {
        btle_ev_param_data_buffer_overflow_t currentEvent;

        private HciDataBufferOverflowEvent(btle_event_t packet)
            : base(packet)
        {
            // The cast throws InvalidCastException if the packet was decoded into a different
            // parameter type.
            currentEvent = (btle_ev_param_data_buffer_overflow_t)decodedEvent;
        }

        public btle_link_type_t GetLinkType()
        {
            return currentEvent.link_type;
        }

        public override string ToString()
        {
            return string.Format("{0}, LinkType: {1}",
                base.ToString(), GetLinkType().ToString());
        }

        public static HciDataBufferOverflowEvent Instantiate(btle_event_t packet)
        {
            return new HciDataBufferOverflowEvent(packet);
        }

    }
}

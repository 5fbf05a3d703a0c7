/*
 * Wraps a decoded nrf event buffer overflow event and exposes the related event code and the
 * related command opcode. Both are read from a parameter field cast once in the constructor, and
 * ToString appends them to the base event text.
 */
using hci_coder;

namespace Ulpbt
{
    public class HciVsNrfEventBufferOverflowEvent : HciEvent
    {
        nrf_ev_param_event_buffer_overflow_t currentEvent;

        private HciVsNrfEventBufferOverflowEvent(btle_event_t packet)
            : base(packet)
        {
            currentEvent = (nrf_ev_param_event_buffer_overflow_t)decodedEvent;
        }

        public btle_event_code_t GetRelatedEventCode()
        {
            return currentEvent.related_event_code;
        }

        public btle_cmd_opcode_t GetRelatedOpCode()
        {
            return currentEvent.related_op_code;
        }

        public override string ToString()
        {
            // Each enum prints by member name, or as its number if the value matches no defined
            // member.
            return string.Format("{0}, RelatedEventCode: {1}, RelatedOpCode: {2}",
                base.ToString(), GetRelatedEventCode().ToString(), GetRelatedOpCode().ToString());
        }

        public static HciVsNrfEventBufferOverflowEvent Instantiate(btle_event_t packet)
        {
            return new HciVsNrfEventBufferOverflowEvent(packet);
        }
    }
}

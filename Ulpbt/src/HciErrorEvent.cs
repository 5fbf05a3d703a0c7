/*
 * Wraps a decoded hardware error event and exposes its single error code byte. ToString appends
 * that code to the base event text.
 */
using hci_coder;

namespace Ulpbt
{
    public class HciErrorEvent : HciEvent
    {
        btle_ev_param_hardware_error_t currentEvent;

        private HciErrorEvent(btle_event_t packet)
            : base(packet)
        {
            currentEvent = (btle_ev_param_hardware_error_t)decodedEvent;
        }

        public byte GetErrorCode()
        {
            return currentEvent.hardware_code;
        }

        public static HciErrorEvent Instantiate(btle_event_t packet)
        {
            return new HciErrorEvent(packet);
        }

        public override string ToString()
        {
            // Lowercase hex without padding, so code 10 prints as 0xa.
            return string.Format("{0}, ErrorCode: 0x{1:x}", base.ToString(), GetErrorCode());
        }

    }
}

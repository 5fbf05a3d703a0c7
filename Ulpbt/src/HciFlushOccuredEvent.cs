/*
 * Wraps a decoded flush occurred event and exposes the handle it carries. ToString appends that
 * handle to the base event text.
 */
using System;
using hci_coder;

namespace Ulpbt
{
    public class HciFlushOccuredEvent : HciEvent
    {
        btle_ev_param_flush_occurred_t currentEvent;

        private HciFlushOccuredEvent(btle_event_t packet)
            : base(packet)
        {
            currentEvent = (btle_ev_param_flush_occurred_t)decodedEvent;
        }

        public UInt16 GetHandle()
        {
            return currentEvent.handle;
        }

        public override string ToString()
        {
            // X4 pads and uppercases the handle, so 0x1f prints as 0x001F.
            return string.Format("{0}, Handle: 0x{1:X4}",
                base.ToString(), GetHandle());
        }

        public static HciFlushOccuredEvent Instantiate(btle_event_t packet)
        {
            return new HciFlushOccuredEvent(packet);
        }
        
    }
}

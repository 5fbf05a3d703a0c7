/*
 * Wraps a decoded encryption key refresh complete event and exposes its status and connection
 * handle. Both are read from a field cast once in the constructor, and ToString appends them to
 * the base event text.
 */
using System;
using hci_coder;

namespace Ulpbt
{
    public class HciEncryptionKeyRefreshCompleteEvent : HciEvent
    {
        btle_ev_param_encryption_key_refresh_complete_t currentEvent;

        private HciEncryptionKeyRefreshCompleteEvent(btle_event_t packet)
            : base(packet)
        {
            currentEvent = (btle_ev_param_encryption_key_refresh_complete_t)decodedEvent;
        }

        public btle_status_codes_t GetStatus()
        {
            return currentEvent.status;
        }

        public UInt16 GetConnectionID()
        {
            return currentEvent.connection_handle;
        }

        public override string ToString()
        {
            // The handle is padded to four uppercase hex digits, so 64 prints as 0x0040.
            return string.Format("{0}, Status: {1}, ConnectionHandle: 0x{2:X4}",
                base.ToString(), GetStatus().ToString(), GetConnectionID());
        }

        public static HciEncryptionKeyRefreshCompleteEvent Instantiate(btle_event_t packet)
        {
            return new HciEncryptionKeyRefreshCompleteEvent(packet);
        }
    }
}

/*
 * Wraps a decoded encryption change event. It exposes the status, connection handle and encryption
 * mode, all read from a parameter field that the constructor casts once from the base
 * decodedEvent.
 */
using System;

using hci_coder;

namespace Ulpbt
{
    public class HciEncryptionChangeEvent:HciEvent
    {

        btle_ev_param_encryption_change_t currentEvent;

        private HciEncryptionChangeEvent(btle_event_t packet)
            : base(packet)
        {
             currentEvent = (btle_ev_param_encryption_change_t)decodedEvent;
        }

        public btle_status_codes_t GetStatus()
        {
            return currentEvent.status;
        }

        public UInt16 GetConnectionID()
        {
            return currentEvent.connection_handle;
        }

        public btle_encryption_mode_t GetEncryptionEnabled()
        {
            return currentEvent.encryption_enabled;
        }

        public override string ToString()
        {
            // X4 pads the handle to four uppercase hex digits, so handle 1 prints as 0x0001. Both
            // enum values print by name.
            return string.Format("{0}, ConnectionHandle: 0x{1:X4}, Status: {2}, EncryptionMode: {3}", base.ToString(), GetConnectionID(),
                GetStatus().ToString(), GetEncryptionEnabled().ToString());
        }

        public static HciEncryptionChangeEvent Instantiate(btle_event_t packet)
        {
            return new HciEncryptionChangeEvent(packet);
        }

    }
}

/*
 * Wraps a decoded LE read remote used features complete event and exposes its status, connection
 * handle and feature bytes. All three are read from a field cast once in the constructor, and
 * ToString appends them to the base event text.
 */
using System;
using hci_coder;

namespace Ulpbt
{
    public class HciReadRemoteUsedFeaturesCompleteEvent : HciEvent
    {
        btle_ev_param_le_read_remote_used_features_complete_t currentEvent;

        private HciReadRemoteUsedFeaturesCompleteEvent(btle_event_t packet)
            : base(packet)
        {
            currentEvent =(btle_ev_param_le_read_remote_used_features_complete_t)decodedEvent;
        }

        public btle_status_codes_t GetStatus()
        {
            return currentEvent.status;
        }

        public UInt16 GetConnectionID()
        {
            return currentEvent.connection_handle;
        }

        public byte[] GetFeatures()
        {
            return currentEvent.le_features;
        }

        public override string ToString()
        {
            // The feature bytes print as hyphen-separated uppercase hex pairs via
            // BitConverter.ToString, and the handle as four hex digits.
            return string.Format("{0}, Status: {1}, ConnectionHandle: 0x{2:X4}, Features: {3}",
                base.ToString(), GetStatus().ToString(), GetConnectionID(),
                BitConverter.ToString(GetFeatures()));
        }

        public static HciReadRemoteUsedFeaturesCompleteEvent Instantiate(btle_event_t packet)
        {
            return new HciReadRemoteUsedFeaturesCompleteEvent(packet);
        }
    }
}

/*
 * Wraps a decoded read remote version information complete event and exposes the status,
 * connection handle, manufacturer name and the LMP version and subversion. All are read from a
 * field that the constructor casts once from the base decodedEvent, and ToString formats them
 * after the base event text.
 */
using System;
using hci_coder;

namespace Ulpbt
{
    public class HciReadRemoteVersionInformationCompleteEvent : HciEvent
    {
        btle_ev_param_read_remote_version_information_complete_t currentEvent;

        private HciReadRemoteVersionInformationCompleteEvent(btle_event_t packet)
            : base(packet)
        {
            currentEvent = (btle_ev_param_read_remote_version_information_complete_t)decodedEvent;
        }

        public btle_status_codes_t GetStatus()
        {
            return currentEvent.status;
        }

        public UInt16 GetConnectionID()
        {
            return currentEvent.connection_handle;
        }

        public UInt16 GetManufacturerName()
        {
            return currentEvent.manufacturer_name;
        }

        public byte GetLmpVersion()
        {
            return currentEvent.lmp_version;
        }

        public UInt16 GetLmpSubversion()
        {
            return currentEvent.lmp_subversion;
        }

        public override string ToString()
        {
            // The status prints as the enum name. The manufacturer name and subversion print as
            // four hex digits and the LMP version as two, so version 9 prints as 0x09.
            return string.Format("{0}, Status: {1}, ConnectionHandle: 0x{2:X4}, ManufacturerName: 0x{3:X4}, LmpVersion: 0x{4:X2}, LmpSubversion: 0x{5:X4}",
                base.ToString(), GetStatus(), GetConnectionID(), GetManufacturerName(), GetLmpVersion(),
                GetLmpSubversion());
        }

        public static HciReadRemoteVersionInformationCompleteEvent Instantiate(btle_event_t packet)
        {
            return new HciReadRemoteVersionInformationCompleteEvent(packet);
        }

    }
}

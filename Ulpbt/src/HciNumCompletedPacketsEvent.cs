/*
 * Wraps a decoded number of completed packets event, which holds parallel arrays of connection
 * handles and completed packet counts. The indexed getters check the index against
 * number_of_handles before reading the arrays. The parameterless overloads read entry 0, and
 * ToString uses those overloads.
 */
using System;
using hci_coder;

namespace Ulpbt
{
    public class HciNumCompletedPacketsEvent : HciEvent
    {
        btle_ev_param_number_of_completed_packets_t currentEvent;

        private HciNumCompletedPacketsEvent(btle_event_t packet)
            : base(packet)
        {
            currentEvent = (btle_ev_param_number_of_completed_packets_t)decodedEvent;
        }

        public byte GetNumberOfHandles()
        {
            return currentEvent.number_of_handles;
        }

        public UInt16 GetConnectionID(int index)
        {
            // Indexes 0 through number_of_handles - 1 pass. The subtraction is done in int, so
            // with zero handles the bound is -1 and even index 0 throws ArgumentException.
            if (index > (GetNumberOfHandles() - 1))
            {
                throw new ArgumentException("Invalid handle index");
            }
            return currentEvent.connection_handle_array[index];
        }

        public UInt16 GetConnectionID()
        {
            return GetConnectionID(0);
        }

        public ushort GetNumPackets(int index)
        {
            if (index > (GetNumberOfHandles() - 1))
            {
                throw new ArgumentException("Invalid handle index");
            }

            return currentEvent.hc_num_of_completed_packets_array[index];
        }

        public ushort GetNumPackets()
        {
            return GetNumPackets(0);
        }

        public override string ToString()
        {
            // Only the first handle and its packet count are printed, together with the total
            // handle count.
            return string.Format("{0}, NumberOfHandles: {1}, ConnectionHandle: 0x{2:X4}, NumberOfPackets: {3}"
                , base.ToString(), GetNumberOfHandles(), GetConnectionID(), GetNumPackets());
        }
        
        public static HciNumCompletedPacketsEvent Instantiate(btle_event_t packet)
        {
            HciNumCompletedPacketsEvent retVal = new HciNumCompletedPacketsEvent(packet);

            return retVal;
        }
    }
}

/*
 * Wraps a decoded LE connection update complete event and converts its raw unit counts to
 * milliseconds. The constructor casts the base decodedEvent once. The raw getters read that field,
 * and the Ms getters scale their values by the two constants.
 */
using System;
using hci_coder;

namespace Ulpbt
{
    public class HciConnectionParametersUpdateCompleteEvent : HciEvent
    {
        /// <summary>
        /// Each connection interval unit is 1.25 ms, so a raw value of 24 gives 30 ms and 6 gives
        /// 7.5 ms.
        /// </summary>
        const double connectionIntervalFactor = 1.25;  //define how we get to ms
        /// <summary>
        /// Each supervision timeout unit is 10 ms, so a raw 100 gives 1000 ms. The largest product,
        /// 65535 * 10 = 655350, fits in int.
        /// </summary>
        const int timeoutFactor = 10;

        btle_ev_param_le_connection_update_complete_t currentEvent;

        private HciConnectionParametersUpdateCompleteEvent(btle_event_t packet)
            : base(packet)
        {
            currentEvent = (btle_ev_param_le_connection_update_complete_t)decodedEvent;
        }

        public UInt16 GetConnectionID()
        {
            return currentEvent.connection_handle;
        }

        public UInt16 GetConnInterval()
        {
            return currentEvent.conn_interval;
        }

        public UInt16 GetConnLatency()
        {
            return currentEvent.conn_latency;
        }

        public UInt16 GetConnTimeout()
        {
            return currentEvent.supervision_timeout;
        }

        public Double GetConnIntervalMs()
        {
            double retVal = GetConnInterval() * connectionIntervalFactor;
            return retVal;
        }

        public int GetConnTimeoutMs()
        {
            int retVal = GetConnTimeout() * timeoutFactor;
            return retVal;
        }

        public btle_status_codes_t GetStatus()
        {
            return currentEvent.status;
        }

        public override string ToString()
        {
            // "0.###" keeps up to three decimals and drops trailing zeros, so 30 prints as "30"
            // and 7.5 as "7.5".
            string formator = "0.###";
            return string.Format("{0}, ConnectionHandle: 0x{1:x}, ConnectionInterval: {2}ms, Latency: {3}, SupervisionTimeout: {4}ms",
                            base.ToString(), GetConnectionID(), GetConnIntervalMs().ToString(formator), GetConnLatency(), GetConnTimeoutMs());
        }

        public static HciConnectionParametersUpdateCompleteEvent Instantiate(btle_event_t packet)
        {
            return new HciConnectionParametersUpdateCompleteEvent(packet);
        }

    }
}

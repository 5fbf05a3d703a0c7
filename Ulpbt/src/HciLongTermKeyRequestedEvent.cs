/*
 * Wraps a decoded long-term key request event and exposes the connection handle plus the random
 * number and diversifier bytes. Both byte getters pass the decoded array through
 * PackUnpack.ChangeEndianness before returning it. ToString prints both arrays with
 * BitConverter.ToString.
 */
using System;
using hci_coder;
using UlpbtUtils;

namespace Ulpbt
{
    public class HciLongTermKeyRequestedEvent : HciEvent
    {
        btle_ev_param_le_long_term_key_requested_t currentEvent;

        private HciLongTermKeyRequestedEvent(btle_event_t packet)
            : base(packet)
        {
            currentEvent = (btle_ev_param_le_long_term_key_requested_t)decodedEvent;
        }

        public UInt16 GetConnectionID()
        {
            return currentEvent.connection_handle;
        }

        public byte[] GetRandomNumber()
        {
            byte[] retVal = currentEvent.random_number;
            // ChangeEndianness takes the array by ref, so the method returns whatever array that
            // call leaves in retVal.
            PackUnpack.ChangeEndianness(ref retVal);
            return retVal;
        }

        public byte[] GetEncryptedDiversifier()
        {
            byte[] retVal = currentEvent.encryption_diversifier;
            PackUnpack.ChangeEndianness(ref retVal);
            return retVal;
        }

        public override string ToString()
        {
            // BitConverter.ToString prints each byte as two uppercase hex digits joined by
            // hyphens, for example 01-A2-FF.
            return string.Format("{0}, ConnectionHandle: 0x{1:X4}, RandomNumber: {2}, EncryptedDiversifier: {3}",
                base.ToString(), GetConnectionID(), 
                BitConverter.ToString(GetRandomNumber()), 
                BitConverter.ToString(GetEncryptedDiversifier()));
        }

        public static HciLongTermKeyRequestedEvent Instantiate(btle_event_t packet)
        {
            return new HciLongTermKeyRequestedEvent(packet);
        }

    }
}

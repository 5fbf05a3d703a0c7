/*
 * Exposes a decoded LE Encrypt Command Complete event: ParseParameters copies status, command
 * buffer depth and the encrypted bytes out of its parameter struct, and ToString appends those
 * bytes as hex.
 */
using System;
using hci_coder;

namespace Ulpbt
{
    public class HciLeEncryptEvent : HciCommandCompleteEvent
    {
        public byte[] EncryptedData { get; private set; }

        public HciLeEncryptEvent(btle_event_t packet) : base(packet) { }

        protected override void ParseParameters()
        {
            Status = ((btle_ev_param_le_encrypt_t)decodedEvent).status;
            CmdBufferDepth = ((btle_ev_param_le_encrypt_t)decodedEvent).cmd_buffer_depth;
            EncryptedData = ((btle_ev_param_le_encrypt_t)decodedEvent).encrypted_data;
        }

        /// <summary>
        /// Returns the same array the property holds, not a copy.
        /// </summary>
        public byte[] GetEncryptedData()
        {
            return EncryptedData;
        }

        public override string ToString()
        {
            // BitConverter.ToString writes bytes as hyphen-separated hex pairs, e.g. 01-AB.
            return string.Format(
                "{0}, EncryptedData: {1}",
                base.ToString(),
                BitConverter.ToString(GetEncryptedData()));
        }
    }
}

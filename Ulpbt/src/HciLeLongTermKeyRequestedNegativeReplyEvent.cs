/*
 * Exposes a decoded Command Complete event for an LE Long Term Key Requested Negative Reply:
 * ParseParameters copies status, command buffer depth and connection handle from that reply's
 * parameter struct.
 */
using hci_coder;

namespace Ulpbt
{
    public class HciLeLongTermKeyRequestedNegativeReplyEvent : HciCommandCompleteEvent
    {
        public ushort ConnectionId { get; private set; }

        public HciLeLongTermKeyRequestedNegativeReplyEvent(btle_event_t packet) : base(packet) { }

        /// <summary>
        /// Each cast needs decodedEvent to hold this parameter type; another type makes it throw
        /// InvalidCastException.
        /// </summary>
        protected override void ParseParameters()
        {
            Status = ((btle_ev_param_le_long_term_key_requested_negative_reply_t)decodedEvent).status;
            CmdBufferDepth = ((btle_ev_param_le_long_term_key_requested_negative_reply_t)decodedEvent).cmd_buffer_depth;
            ConnectionId = ((btle_ev_param_le_long_term_key_requested_negative_reply_t)decodedEvent).connection_handle;
        }

        public override string ToString()
        {
            return string.Format(
                "{0}, ConnectionId: 0x{1:X4}",
                base.ToString(),
                ConnectionId);
        }
    }
}

/*
 * Exposes a decoded flush Command Complete event: ParseParameters copies status, command buffer
 * depth and connection handle out of the flush parameter struct.
 */
using hci_coder;

namespace Ulpbt
{
    public class HciFlushEvent : HciCommandCompleteEvent
    {
        public ushort ConnectionId { get; private set; }

        public HciFlushEvent(btle_event_t packet) : base(packet) { }

        protected override void ParseParameters()
        {
            Status = ((btle_ev_param_flush_t)decodedEvent).status;
            CmdBufferDepth = ((btle_ev_param_flush_t)decodedEvent).cmd_buffer_depth;
            ConnectionId = ((btle_ev_param_flush_t)decodedEvent).connection_handle;
        }

        public override string ToString()
        {
            // X4 pads the handle to four hex digits, so 0x2A prints as 0x002A.
            return string.Format(
                "{0}, ConnectionId: 0x{1:X4}",
                base.ToString(),
                ConnectionId);
        }
    }
}

/*
 * Exposes a decoded LE Rand Command Complete event: ParseParameters copies status, command buffer
 * depth and the random bytes from its parameter struct, and GetRand returns those bytes.
 */
using System;
using hci_coder;

namespace Ulpbt
{
    public class HciLeRandEvent : HciCommandCompleteEvent
    {
        public byte[] RandomNumber { get; private set; }

        public HciLeRandEvent(btle_event_t packet) : base(packet) { }

        protected override void ParseParameters()
        {
            Status = ((btle_ev_param_le_rand_t)decodedEvent).status;
            CmdBufferDepth = ((btle_ev_param_le_rand_t)decodedEvent).cmd_buffer_depth;
            RandomNumber = ((btle_ev_param_le_rand_t)decodedEvent).random_number;
        }

        public byte[] GetRand()
        {
            return RandomNumber;
        }

        public override string ToString()
        {
            // The random bytes print as hyphen-separated hex pairs, e.g. 3F-00-A1.
            return string.Format(
                "{0}, RandomNumber: {1}",
                base.ToString(),
                BitConverter.ToString(GetRand()));
        }
    }
}

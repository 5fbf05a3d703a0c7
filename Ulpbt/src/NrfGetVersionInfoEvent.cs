/*
 * Exposes a decoded version-info Command Complete event: ParseParameters stores status, command
 * buffer depth and the raw version bytes from the nrf parameter struct, and GetVersionInfo turns
 * those bytes into text.
 */
using hci_coder;

namespace Ulpbt
{
    public class NrfGetVersionInfoEvent : HciCommandCompleteEvent
    {
        public byte[] VersionInfo { get; private set; }
        public NrfGetVersionInfoEvent(btle_event_t packet) : base(packet) { }

        protected override void ParseParameters()
        {
            Status = ((nrf_ev_param_version_info_t) decodedEvent).status;
            CmdBufferDepth = ((nrf_ev_param_version_info_t) decodedEvent).cmd_buffer_depth;
            VersionInfo = ((nrf_ev_param_version_info_t)decodedEvent).nrf_version_info_string;
        }

        /// <summary>
        /// Nothing is cached, so ToString and every caller redo the conversion from the stored
        /// bytes.
        /// </summary>
        public string GetVersionInfo()
        {
            string s = UlpbtUtils.PackUnpack.ConvertByteArrayToAsciiString(VersionInfo, false);
            return s;
        }

        public override string ToString()
        {
            return string.Format(
                "{0}, VersionInfo: {1}",
                base.ToString(),
                GetVersionInfo());
        }
    }
}

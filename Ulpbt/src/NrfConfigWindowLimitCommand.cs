/*
 * Shows an nRF config-window-limit command as its base text plus the limit setting, the auto-off
 * count and the dropped-packet threshold.
 */
using System;
using Ulpbt;
using hci_coder;

namespace Ulpbt
{
    public class NrfConfigWindowLimitCommand : HciCmdPacket
    {
        private nrf_cmd_param_config_window_limit_t currentCommand;

        /// <summary>
        /// Initializes a new instance of the NrfConfigWindowLimitCommand class.
        /// </summary>
        /// <param name="command">a valid command</param>
        public NrfConfigWindowLimitCommand(btle_cmd_t command) :
            base(command)
        {
            // Null for a command of another type, and ToString then throws.
            this.currentCommand = command as nrf_cmd_param_config_window_limit_t;
        }

        public override string ToString()
        {
            byte autoOffCount = currentCommand.auto_off_count;
            byte droppedPacketThreshold = currentCommand.dropped_pkt_threshold;
            nrf_window_limit_t limit = currentCommand.limit;

            // The limit appears first, by enum name, even though it is read last; both counts
            // print as two hex digits, so 5 becomes 0x05.
            string deviceStr = String.Format("{0}, Limit: {1}, AutoOffCount: 0x{2:X2}, DroppedPacketThreshold: 0x{3:X2}",
                base.ToString(),
                limit.ToString(),
                autoOffCount,
                droppedPacketThreshold);
            return deviceStr;
        }
    }
}

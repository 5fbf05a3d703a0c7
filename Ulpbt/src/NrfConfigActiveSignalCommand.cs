/*
 * Wraps an HCI command packet so its text form appends the active-signal enable mode and
 * signal-to-tick distance.
 */
using System;
using System.IO.Ports;
using System.Windows.Forms;
using Ulpbt;
using hci_coder;

namespace Ulpbt
{
    public class NrfConfigActiveSignalCommand : HciCmdPacket
    {
        private nrf_cmd_param_config_active_signal_t currentCommand;

        public NrfConfigActiveSignalCommand(btle_cmd_t command) : base(command)
        {
            // The as cast leaves the field null when the command is of another type.
            currentCommand = command as nrf_cmd_param_config_active_signal_t;
        }

        public override String ToString()
        {
            nrf_active_signal_enable_mode_t enableMode = currentCommand.enable_mode;
            byte singalToTickDistance = currentCommand.signal_to_tick_distance;
            // X2 prints the distance byte as two hex digits, so 10 shows as 0A.
            return String.Format("{0}, EnableMode: {1}, SignalToTickDistance: {2:X2}", base.ToString(), enableMode.ToString(), singalToTickDistance);
        }
    }
}

/*
 * Renders an nRF set-transmit-power-level command as the base text followed by the requested
 * output power.
 */
using System;
using Ulpbt;
using hci_coder;

namespace Ulpbt
{
    public class NrfSetTransmitPowerLevelCommand : HciCmdPacket
    {
        private nrf_cmd_param_set_transmit_power_level_t currentCommand;

        /// <summary>
        /// Initializes a new instance of the NrfSetTransmitPowerLevelCommand class.
        /// </summary>
        /// <param name="command">a valid command</param>
        public NrfSetTransmitPowerLevelCommand(btle_cmd_t command) :
            base(command)
        {
            // Null when the command is not an nrf_cmd_param_set_transmit_power_level_t, and
            // ToString then throws.
            this.currentCommand = command as nrf_cmd_param_set_transmit_power_level_t;
        }

        public override string ToString()
        {
            nrf_output_power_t powerLevel = currentCommand.transmit_power_level;
            
            // The power level shows as its enum name, not as a raw number, unless the value is not
            // defined in the enum.
            return String.Format("{0}, PowerLevel: {1}",
                base.ToString(),
                powerLevel.ToString());
        }
    }
}

/*
 * Formats an nRF set-clock-parameters command by appending its sleep clock accuracy to the base
 * text.
 */
using System;
using Ulpbt;
using hci_coder;

namespace Ulpbt
{
    public class NrfSetClockParametersCommand : HciCmdPacket
    {
        private nrf_cmd_param_set_clock_parameters_t currentCommand;

        /// <summary>
        /// Initializes a new instance of the NrfSetClockParametersCommand class.
        /// </summary>
        /// <param name="command">a valid command</param>
        public NrfSetClockParametersCommand(btle_cmd_t command) :
            base(command)
        {
            // Any other command type leaves this null, and ToString then fails when reading
            // sleep_clock_accuracy.
            this.currentCommand = command as nrf_cmd_param_set_clock_parameters_t;
        }

        public override string ToString()
        {
            btle_clock_accuracy_t clockAccuracy = currentCommand.sleep_clock_accuracy;
            
            // The accuracy prints by enum member name, or as its number if the value has no named
            // member.
            string deviceStr = String.Format("{0}, ClockAccuracy: {1}",
                base.ToString(),
                clockAccuracy.ToString());
            return deviceStr;
        }
    }
}

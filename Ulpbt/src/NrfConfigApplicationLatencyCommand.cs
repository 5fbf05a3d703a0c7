/*
 * Renders an nRF config-application-latency command by appending the connection handle, the
 * latency value and the latency mode to the base text.
 */
using System;
using Ulpbt;
using hci_coder;

namespace Ulpbt
{
    public class NrfConfigApplicationLatencyCommand : HciCmdPacket
    {
        private nrf_cmd_param_config_application_latency_t currentCommand;

        /// <summary>
        /// Initializes a new instance of the NrfConfigApplicationLatencyCommand class.
        /// </summary>
        /// <param name="command">a valid command</param>
        public NrfConfigApplicationLatencyCommand(btle_cmd_t command) :
            base(command)
        {
            // The as cast leaves this null for any other command type, and ToString then throws a
            // NullReferenceException.
            this.currentCommand = command as nrf_cmd_param_config_application_latency_t;
        }

        public override string ToString()
        {
            UInt16 connectionHandle = currentCommand.connection_handle;
            UInt16 latency = currentCommand.latency;
            nrf_application_latency_mode_t applicationLatencyMode = currentCommand.mode;

            // Handle and latency both print as four hex digits, so latency 10 appears as 0x000A;
            // the mode prints as its enum name.
            string deviceStr = String.Format("{0}, ConnectionHandle: 0x{1:X4}, Latency: 0x{2:X4}, LatencyMode: {3}",
                base.ToString(),
                connectionHandle,
                latency,
                applicationLatencyMode.ToString());
            return deviceStr;
        }
    }
}

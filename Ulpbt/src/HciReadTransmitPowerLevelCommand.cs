/*
 * Renders a read-transmit-power-level command as text by appending its connection handle and type
 * byte to the base text.
 */
using System;
using Ulpbt;
using hci_coder;

namespace Ulpbt
{
    public class HciReadTransmitPowerLevelCommand : HciCmdPacket
    {
        private btle_cmd_param_read_transmit_power_level_t currentCommand;

        /// <summary>
        /// Initializes a new instance of the HciReadTransmitPowerLevelCommand class.
        /// </summary>
        /// <param name="command">a valid command</param>
        public HciReadTransmitPowerLevelCommand(btle_cmd_t command) :
            base(command)
        {
            // The cast gives null for a mismatched command, so ToString needs the matching
            // parameter type.
            this.currentCommand = command as btle_cmd_param_read_transmit_power_level_t;
        }

        public override string ToString()
        {
            byte type = currentCommand.type;
            UInt16 connectionHandle = currentCommand.connection_handle;

            // The handle prints as four hex digits and the type as two, so handle 3 with type 1
            // gives 0x0003 and 0x01.
            string deviceStr = string.Format("{0}, ConnectionHandle: 0x{1:X4}, Type: 0x{2:X2}",
                base.ToString(),
                connectionHandle,
                type);
            return deviceStr;
        }
    }
}

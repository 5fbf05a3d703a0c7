/*
 * Adds the connection handle of a read-RSSI command to the text its base class produces.
 */
using System;
using Ulpbt;
using hci_coder;

namespace Ulpbt
{
    public class HciReadRssiCommand : HciCmdPacket
    {
        private btle_cmd_param_read_rssi_t currentCommand;

        /// <summary>
        /// Initializes a new instance of the HciReadRssiCommand class.
        /// </summary>
        /// <param name="command">a valid command</param>
        public HciReadRssiCommand(btle_cmd_t command) :
            base(command)
        {
            // Null when the command is not a btle_cmd_param_read_rssi_t, and ToString then throws
            // a NullReferenceException.
            this.currentCommand = command as btle_cmd_param_read_rssi_t;
        }

        public override string ToString()
        {
            UInt16 connectionHandle = currentCommand.connection_handle;

            // For handle 0x2A the suffix reads ", ConnectionHandle: 0x002A".
            string deviceStr = string.Format("{0}, ConnectionHandle: 0x{1:X4}",
                base.ToString(),
                connectionHandle);
            return deviceStr;
        }
    }
}

/*
 * Wraps a read-remote-version-information command and renders its connection handle after the base
 * command text.
 */
using System;
using Ulpbt;
using hci_coder;

namespace Ulpbt
{
    public class HciReadRemoteVersionInformationCommand : HciCmdPacket
    {
        private btle_cmd_param_read_remote_version_information_t currentCommand;

        /// <summary>
        /// Initializes a new instance of the HciReadRemoteVersionInformationCommand class.
        /// </summary>
        /// <param name="command">a valid command</param>
        public HciReadRemoteVersionInformationCommand(btle_cmd_t command) :
            base(command)
        {
            // Holds the command typed as its parameter class; a command of another type leaves
            // this null and makes ToString throw.
            this.currentCommand = command as btle_cmd_param_read_remote_version_information_t;
        }

        public override string ToString()
        {
            UInt16 connectionHandle = currentCommand.connection_handle;

            // The X4 format writes handle 1 as 0x0001.
            string deviceStr = string.Format("{0}, ConnectionHandle: 0x{1:X4}",
                base.ToString(),
                connectionHandle);
            return deviceStr;
        }
    }
}

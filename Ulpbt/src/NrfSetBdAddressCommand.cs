/*
 * Adds the address carried by an nRF set-BD-address command to the base text.
 */
using System;
using Ulpbt;
using hci_coder;

namespace Ulpbt
{
    public class NrfSetBdAddressCommand : HciCmdPacket
    {
        private nrf_cmd_param_set_bd_addr_t currentCommand;

        /// <summary>
        /// Initializes a new instance of the NrfSetBdAddressCommand class.
        /// </summary>
        /// <param name="command">a valid command</param>
        public NrfSetBdAddressCommand(btle_cmd_t command) :
            base(command)
        {
            // Set to null if the command has a different type, which makes ToString throw.
            this.currentCommand = command as nrf_cmd_param_set_bd_addr_t;
        }

        public override string ToString()
        {
            byte[] address = currentCommand.address;

            // The bytes print in their stored order with no reversal, for example
            // 0x11-22-33-44-55-66.
            return String.Format("{0}, Address: 0x{1}", 
                base.ToString(), 
                BitConverter.ToString(address));
        }
    }
}

/*
 * Formats an LE remove-device-from-whitelist command by showing the target address bytes and the
 * address type after the base text.
 */
using System;
using Ulpbt;
using hci_coder;

namespace Ulpbt
{
    public class HciRemoveDeviceFromWhiteListCommand : HciCmdPacket
    {
        private btle_cmd_param_le_remove_device_from_whitelist_t currentCommand;

        /// <summary>
        /// Initializes a new instance of the HciRemoveDeviceFromWhiteListCommand class.
        /// </summary>
        /// <param name="command">a valid command</param>
        public HciRemoveDeviceFromWhiteListCommand(btle_cmd_t command) :
            base(command)
        {
            // Any other command type makes this null, and ToString then throws on its first field
            // read.
            this.currentCommand = command as btle_cmd_param_le_remove_device_from_whitelist_t;
        }

        public override string ToString()
        {
            byte[] address = currentCommand.address;
            btle_address_type_t addressType = currentCommand.address_type;

            // BitConverter.ToString joins bytes in array order with hyphens, so {0x01, 0xAB}
            // prints as 0x01-AB.
            return string.Format("{0}, Address: 0x{1}, AddressType: {2}",
                base.ToString(),
                BitConverter.ToString(address),
                addressType.ToString());
        }
    }
}

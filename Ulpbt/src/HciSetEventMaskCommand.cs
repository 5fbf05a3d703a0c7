/*
 * Shows an HCI set-event-mask command as its base text plus the mask bytes in hex.
 */
using System;
using Ulpbt;
using hci_coder;

namespace Ulpbt
{
    public class HciSetEventMaskCommand : HciCmdPacket
    {
        private btle_cmd_param_set_event_mask_t currentCommand;

        /// <summary>
        /// Initializes a new instance of the HciSetEventMaskCommand class.
        /// </summary>
        /// <param name="command">a valid command</param>
        public HciSetEventMaskCommand(btle_cmd_t command) :
            base(command)
        {
            // Left null if the command is not a btle_cmd_param_set_event_mask_t, but ToString
            // requires it to be set.
            this.currentCommand = command as btle_cmd_param_set_event_mask_t;
        }

        public override string ToString()
        {
            byte[] eventMask = currentCommand.event_mask;

            // Mask bytes print in array order, separated by hyphens, for example 0xFF-01.
            string deviceStr = string.Format("{0}, EventMask: 0x{1}",
                base.ToString(),
                BitConverter.ToString(eventMask));
            return deviceStr;
        }
    }
}

using System;
using Ulpbt;
using hci_coder;

namespace Ulpbt
{
    /// <summary>
    /// HciLeSetEventMaskCommand represents the opCode HCI_LE_Set_Event_Mask
    /// </summary>
    public class HciLeSetEventMaskCommand : HciCmdPacket
    {
        /// <summary>
        /// The current command
        /// </summary>
        private btle_cmd_param_le_set_event_mask_t currentCommand;

        /// <summary>
        /// Initializes a new instance of the HciLeSetEventMaskCommand class.
        /// This is the constructor that should be used
        /// </summary>
        /// <param name="command">
        /// A valid command
        /// </param>
        public HciLeSetEventMaskCommand(btle_cmd_t command) :
            base(command)
        {
            // A command of another type leaves this field null, and ToString then throws.
            this.currentCommand = command as btle_cmd_param_le_set_event_mask_t;
        }

        public override string ToString()
        {
            byte[] eventMask = currentCommand.event_mask;

            // The mask bytes are printed in array order with dashes and no byte reversal. A null
            // event_mask makes BitConverter throw ArgumentNullException.
            string deviceStr = string.Format("{0}, EventMask: 0x{1}",
                base.ToString(),
                BitConverter.ToString(eventMask));
            return deviceStr;
        }
    }
}

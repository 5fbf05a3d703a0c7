using Ulpbt;
using hci_coder;

namespace Ulpbt
{
    /// <summary>
    /// This command has no parameters, so the base class ToString is enough.
    /// </summary>
    public class HciReadBdAddressCommand : HciCmdPacket
    {
        /// <summary>
        /// Initializes a new instance of the HciReadBdAddressCommand class.
        /// </summary>
        /// <param name="command">a valid command</param>
        public HciReadBdAddressCommand(btle_cmd_t command) :
            base(command)
        { }
    }
}

using Ulpbt;
using hci_coder;

namespace Ulpbt
{
    /// <summary>
    /// This command has no parameters, so the base class ToString is enough.
    /// </summary>
    public class HciReadLocalVersionInformationCommand : HciCmdPacket
    {
        /// <summary>
        /// Initializes a new instance of the HciReadLocalVersionInformationCommand class.
        /// </summary>
        /// <param name="command">a valid command</param>
        public HciReadLocalVersionInformationCommand(btle_cmd_t command) :
            base(command)
        { }
    }
}

using Ulpbt;
using hci_coder;

namespace Ulpbt
{
    /// <summary>
    /// This command has no parameters, so the base class ToString is enough.
    /// </summary>
    public class NrfGetVersionInfoCommand : HciCmdPacket
    {
        /// <summary>
        /// Initializes a new instance of the NrfGetVersionInfoCommand class.
        /// </summary>
        /// <param name="command">a valid command</param>
        public NrfGetVersionInfoCommand(btle_cmd_t command) :
            base(command)
        { }
    }
}

using Ulpbt;
using hci_coder;

namespace Ulpbt 
{
    /// <summary>
    /// The reset command has no parameters, so the base class ToString is enough.
    /// </summary>
    public class HciResetCommand : HciCmdPacket
    {
        /// <summary>
        /// Initializes a new instance of the HciResetCommand class.
        /// </summary>
        /// <param name="command">a valid command</param>
        public HciResetCommand(btle_cmd_t command) :
            base(command)
        { }
    }
}

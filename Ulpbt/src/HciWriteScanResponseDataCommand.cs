/*
 * Formats an LE set-scan-response-data command as its declared length and that many leading data
 * bytes in hex.
 */
using System;
using Ulpbt;
using hci_coder;

namespace Ulpbt
{
    public class HciWriteScanResponseDataCommand : HciCmdPacket
    {
        private btle_cmd_param_le_set_scan_response_data_t currentCommand;
        
        /// <summary>
        /// Initializes a new instance of the HciWriteScanResponseDataCommand class.
        /// </summary>
        /// <param name="command">a valid command</param>
        public HciWriteScanResponseDataCommand(btle_cmd_t command) :
            base(command)
        {
            // Null when the command is of another type, in which case ToString throws.
            this.currentCommand = command as btle_cmd_param_le_set_scan_response_data_t;
        }

        public override string ToString()
        {
            byte dataLength = currentCommand.data_length;
            byte[] dataBytes = currentCommand.response_data;
            int offset = 0;

            // Only the first data_length bytes are printed, so the bytes after them are skipped. A
            // length of 3 over {0x02, 0x01, 0x06, ...} gives 0x02-01-06, and a length beyond the
            // array throws.
            string deviceStr = string.Format("{0}, Length: {1}, Data: 0x{2}",
                base.ToString(),
                dataLength,
                BitConverter.ToString(dataBytes, offset, dataLength));
            return deviceStr;
        }
    }
}

/*
 * Turns an LE set-scan-parameters command into readable text. The interval and window are
 * converted from raw units to milliseconds through the PackUnpack helper, then formatted together
 * with the scan type, own address type and filter policy.
 */
using System;
using Ulpbt;
using hci_coder;
namespace Ulpbt
{
    public class HciWriteScanParametersCommand : HciCmdPacket
    {
        private btle_cmd_param_le_set_scan_parameters_t currentCommand;

        /// <summary>
        /// Initializes a new instance of the HciWriteScanParametersCommand class.
        /// </summary>
        /// <param name="command">a valid command</param>
        public HciWriteScanParametersCommand(btle_cmd_t command) :
            base(command)
        {
            // A command of any other type leaves this null, and ToString then fails on its first
            // field read.
            this.currentCommand = command as btle_cmd_param_le_set_scan_parameters_t;
        }

        public override string ToString()
        {
            btle_scan_types_t scanType = currentCommand.scan_type;
            UInt16 scanInterval = currentCommand.scan_interval;
            UInt16 scanWindow = currentCommand.scan_window;
            btle_address_type_t addressType = currentCommand.own_address_type;
            btle_scan_filter_policy_t scanFilterPolicy = currentCommand.scanning_filter_policy;

            // The interval and the window go through the same conversion, so both are reported on
            // the same millisecond scale.
            double scanIntervalms = UlpbtUtils.PackUnpack.ConvertScanIntervalToMs(scanInterval);
            double scanWindowms = UlpbtUtils.PackUnpack.ConvertScanIntervalToMs(scanWindow);

            // The invariant culture keeps the decimal separator a period on every machine; the
            // enums print by member name.
            string deviceStr = string.Format("{0}, ScanType: {1}, ScanInterval: {2}ms, ScanWindow: {3}ms, OwnAddressType: {4}, FilterPolicy: {5}",
                base.ToString(),
                scanType.ToString(),
                scanIntervalms.ToString(doubleFormat, System.Globalization.CultureInfo.InvariantCulture),
                scanWindowms.ToString(doubleFormat, System.Globalization.CultureInfo.InvariantCulture),
                addressType.ToString(),
                scanFilterPolicy.ToString());
            return deviceStr;
        }
    }
}

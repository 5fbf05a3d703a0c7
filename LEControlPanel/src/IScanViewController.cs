/*
 * Contract for a view of scan results: advertising reports are added together with the
 * bonded-device list so entries can be marked, the list can be cleared or re-marked, and the
 * selected device is read back through out parameters.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Ulpbt;

namespace LEControlPanel
{
    internal interface IScanViewController
    {
        void Clear();
        void AddAdvertisingReport(HciAdvPacketReportEvent advReport, List<WbDeviceAddress> listOfBondedDevices);
        void GetSelectedDevice(out WbDeviceAddress address, out string addressType, out string advType, out string isDeviceBonded);
        void MarkBondedDevices(List<WbDeviceAddress> listOfBondedDevices);
    }
}

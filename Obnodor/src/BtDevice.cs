/*
 * Pairs a scanned device's address with a map of advertised details keyed by DeviceInfoType. The
 * constructor stores both references without checks, so either may be null.
 */
using System;
using System.Collections.Generic;

namespace Obnodor
{
    /// <summary>
    /// Class for storing device data received from a scan
    /// </summary>
    public class BtDevice
    {
        public BtDeviceAddress DeviceAddress { get; private set; }

        public IDictionary<DeviceInfoType, String> DeviceInfo { get; private set; }

        /// <summary>
        /// 构造
        /// </summary>
        public BtDevice(BtDeviceAddress address, IDictionary<DeviceInfoType, String> deviceInfo)
        {
            this.DeviceAddress = address;
            this.DeviceInfo = deviceInfo;
        }

        public override string ToString()
        {
            // This reads DeviceAddress twice, so a null address throws here. The address type is
            // printed by its enum name.
            string retString = string.Format(
                "BtDevice, Address: 0x{0}, AddressType: {1}", 
                DeviceAddress.ToString(),
                DeviceAddress.AddressType.ToString());
            return retString;
        }
    }
}

namespace LEControlPanel
{
    /// <summary>
    /// What the discovery tree shows on a device's root node: name, address and RSSI.
    /// </summary>
    public class AdvertiserDeviceInfo
    {
        public string Address { get; set; }
        public string Name { get; set; }
        public string Rssi { get; set; }

        /// <summary>
        /// For example "Thermometer (112233445566) -60dBm"; the name and RSSI are left out while
        /// no report has given them.
        /// </summary>
        public override string ToString()
        {
            string text = Name == null ? Address : string.Format("{0} ({1})", Name, Address);
            return Rssi == null ? text : string.Format("{0} {1}dBm", text, Rssi);
        }
    }
}

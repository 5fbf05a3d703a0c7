/*
 * Holds the description of one firmware image: its name, hex file path, text for unsupported
 * devices, and an optional baud rate and minimum device version, where null means not specified.
 */
namespace UlpbtUtils
{
    public class FirmwareInfo
    {
        public string Name { get; set; }
        public string HexFilePath { get; set; }
        public string Description { get; set; }
        public string UnsupportedDeviceMessage { get; set; }
        public int? BaudRate { get; set; }
        public int? MinimumDeviceVersion { get; set; }

        /// <summary>
        /// Leaves every property at its default, so the string properties stay null here, unlike
        /// the two-argument constructor.
        /// </summary>
        public FirmwareInfo()
        {
        }

        public FirmwareInfo(string name, string hexFilePath)
        {
            Name = name;
            HexFilePath = hexFilePath;
            Description = string.Empty;
            UnsupportedDeviceMessage = string.Empty;
            BaudRate = null;
            MinimumDeviceVersion = null;
        }
    }
}

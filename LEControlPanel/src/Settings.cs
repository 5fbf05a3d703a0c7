using System.Collections.Specialized;
using System.Configuration;

namespace LEControlPanel.Properties
{
    /// <summary>
    /// The program's user settings, kept between runs in the user's settings file.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// UUID bases as "name:value"; row 0 is the Bluetooth base.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\r\n  <string>Bluetooth:0000000000001000800000805F9B34FB</string>\r\n</ArrayOfString>")]
        public StringCollection UuidBases
        {
            get { return (StringCollection)this["UuidBases"]; }
            set { this["UuidBases"] = value; }
        }
    }
}

/*
 * Reads and writes typed values through WinForms controls, and locates installed tool libraries
 * and firmware folders through the registry and the file system. Each Get method returns a success
 * flag and puts the parsed value in an out parameter. CheckGetResult and CheckSetResult turn a
 * false flag into an ArgumentException, and GetHexOrTextValues uses this for byte arrays. The
 * integer parsers pass text through StripKnownSpecifiers first, to drop a unit suffix or a hex
 * prefix. The library lookups try the current-user hive before the local-machine hive and return
 * an empty string when nothing is found. Other helpers fill combo boxes, parse version strings,
 * and convert between dictionaries and separator-joined string pairs.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.Win32;


namespace UlpbtUtils
{
    /// <summary>
    /// Every member is static, and the private constructor below stops instances from being
    /// created, so callers use the class name directly.
    /// </summary>
    public class AccessorMethods
    {
        /// <summary>
        /// Caches the result of GetMasterEmulatorLibraryPath. It stays empty until that method
        /// finds an existing file; after that, the cached path is returned without checking the
        /// registry or disk again. It is shared by the whole process and is never reset.
        /// </summary>
        private static string masterEmuPath = string.Empty;
        #region Constructors
        private AccessorMethods()
        { }
        #endregion

        #region doubles
        /// <summary>
        /// Cleans the text before parsing, so "12,5 ms" becomes "12.5" and gives 12.5. Parsing uses
        /// the invariant culture, so the result does not depend on the machine's locale. Empty text
        /// returns false without logging. Any parse exception is logged through Debugging.Entry and
        /// returns false with value 0.
        /// </summary>
        public static bool GetDoubleValue(Control c, out double value)
        {
            bool success = false;
            value = 0;

            if (c.Text.Length == 0)
            {
                success = false;
            }
            else
            {
                try
                {
                    string text = c.Text;
                    // Removes every "ms" in the text, not only a trailing one; "12 ms" becomes "12
                    // " and the trim below cuts the space.
                    text = text.Replace("ms", "");
                    text = text.Trim();
                    // Turning a comma into a dot lets text typed or formatted with a comma decimal
                    // separator parse under the invariant culture.
                    text = text.Replace(',', '.');
                    double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
                    value = double.Parse(text, CultureInfo.InvariantCulture);
                    success = true;
                }
                catch (Exception ex)
                {
                    Debugging.Entry(ex.Message);
                    success = false;
                }
            }

            return success;
        }

        /// <summary>
        /// double.ToString(format) uses the current culture, so on a comma-decimal machine this
        /// writes "12,5". GetDoubleValue can read that back because it swaps the comma. An invalid
        /// format string or a failing Text setter gives false instead of an exception.
        /// </summary>
        public static bool SetDoubleValue(Control c, double value, string doubleFormat)
        {
            try
            {
                c.Text = value.ToString(doubleFormat);

                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region TextBox
        #region byte
        /// <summary>
        /// Matches the exact runtime type, so a class derived from TextBox, CheckBox or RadioButton
        /// falls through to the final branch and returns false. Check boxes and radio buttons map
        /// to 1 when checked and 0 otherwise.
        /// </summary>
        public static bool GetByteValue(Control c, out byte value)
        {
            value = 0;
            bool success = false;

            if (c.GetType() == typeof(System.Windows.Forms.CheckBox))
            {
                if (((CheckBox)c).Checked) value = 1;
                else value = 0;
                success = true;
            }
            else if (c.GetType() == typeof(System.Windows.Forms.RadioButton))
            {
                if (((RadioButton)c).Checked) value = 1;
                else value = 0;
                success = true;

            }
            else if (c.GetType() == typeof(System.Windows.Forms.TextBox))
            {
                string text = c.Text;
                try
                {
                    // The text is parsed as hex with no prefix stripping: "1F" gives 31, but
                    // "0x1F" and the too-large "100" both throw here and return false.
                    value = byte.Parse(text, System.Globalization.NumberStyles.HexNumber);
                    success = true;
                }
                catch
                {
                    success = false;
                }
            }
            else
            {
                success = false;
            }

            return success;
        }
        #endregion

        #region Byte Array
        /// <summary>
        /// The TextBox cast sits outside the try, so a control of another type throws
        /// InvalidCastException. A conversion failure becomes an ArgumentException instead of a
        /// false return, so whenever this method returns, it returns true.
        /// </summary>
        public static bool GetByteArrayFromHexString(Control c, out byte[] array)
        {
            bool success = false;
            array = null;

            string text = ((TextBox)c).Text;
            try
            {
                array = PackUnpack.ConvertHexStringToByteArray(text);
                success = true;
            }
            catch
            {
                throw new ArgumentException("Error converting text to byte array");
            }

            return success;
        }

        /// <summary>
        /// Unlike the hex version, the cast is inside the try, so a wrong control type is also
        /// reported as the ArgumentException.
        /// </summary>
        public static bool GetByteArrayFromAsciiString(Control c, out byte[] array)
        {
            bool success = false;
            array = null;
            try
            {
                string text = ((TextBox)c).Text;
                array = PackUnpack.ConvertAsciiStringToByteArray(text);
                success = true;
            }
            catch
            {
                throw new ArgumentException("Error converting text to byte array");
            }

            return success;
        }
        #endregion

        #region int

        /// <summary>
        /// Returns false with value -1 for empty text. Other text is parsed as a decimal number
        /// after StripKnownSpecifiers, and parse errors are not caught. "17 dBm" becomes "17" and
        /// gives 17, while "0x10" becomes "10" and gives ten, not sixteen.
        /// </summary>
        public static bool GetIntValue(Control c, out int value)
        {
            bool success = false;
            value = -1;
            if (c.Text.Length == 0)
            {
                success = false;
            }
            else
            {
                string s = StripKnownSpecifiers(c.Text);
                value = int.Parse(s);  //Input in this format: 17 dBm or 0 dB
                success = true;
            }
            return success;
        }
        #endregion

        #region long

        /// <summary>
        /// Hex parse after stripping a prefix or unit: "0x1A" becomes "1A" and gives 26. Bad or
        /// overflowing text returns false, with value set to 0 by TryParse.
        /// </summary>
        public static bool GetHexUIntValue(Control c, out uint value)
        {
            bool success = false;
            value = 0;
            if (c.Text.Length == 0)
            {
                success = false;
            }
            else
            {
                string s = StripKnownSpecifiers(c.Text);
                success = uint.TryParse(s, System.Globalization.NumberStyles.HexNumber, null, out value);  // Call the TryParse method on the class.
            }
            return success;
        }
        #endregion

        #region ushort
        /// <summary>
        /// Parses hex with ushort.Parse, so errors are thrown rather than returned: "0xFFFF" gives
        /// 65535, while "10000" throws OverflowException.
        /// </summary>
        public static bool GetUshortValue(Control c, out ushort value)
        {
            bool success = false;
            value = 0;
            if (c.Text.Length == 0)
            {
                success = false;
            }
            else
            {
                string s = StripKnownSpecifiers(c.Text);
                value = ushort.Parse(s, System.Globalization.NumberStyles.HexNumber);
                success = true;
            }
            return success;
        }
        #endregion
#region byte
        
        /// <summary>
        /// Same flow as GetHexUIntValue but limited to one byte: "0xFF" gives 255, while "0x100"
        /// returns false.
        /// </summary>
        public static bool GetHexByteValue(Control c, out byte value)
        {
            bool success = false;
            value = 0;
            if (c.Text.Length == 0)
            {
                success = false;
            }
            else
            {
                string s = StripKnownSpecifiers(c.Text);
                success = byte.TryParse(s, System.Globalization.NumberStyles.HexNumber, null, out value);  // Call the TryParse method on the class.
            }
            return success;
        }
        #endregion
#region int
        /// <summary>
        /// Writes the number in plain decimal, the form GetIntValue parses back.
        /// </summary>
        public static bool SetIntValue(Control c, int value)
        {
            try
            {
                c.Text = string.Format("{0}", value);

                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region bool
        /// <summary>
        /// For a TextBox, "yes" and "no" are matched case-insensitively. Any other non-empty text
        /// goes to bool.Parse, which accepts "true" or "false" in any case and throws
        /// FormatException otherwise. For radio buttons and check boxes, value comes from Checked.
        /// </summary>
        public static bool GetBoolValue(Control c, out bool value)
        {
            bool success = false;
            Type controlType = c.GetType();

            value = false;

            if (controlType == typeof(System.Windows.Forms.TextBox))
            {
                if (c.Text.Length == 0)
                {
                    success = false;
                }
                else if (c.Text.ToLower() == "yes")
                {
                    value = true;
                    success = true;
                }
                else if (c.Text.ToLower() == "no")
                {
                    value = false;
                    success = true;
                }
                else
                {
                    value = bool.Parse(c.Text);
                    success = true;
                }
            }
            else if (controlType == typeof(System.Windows.Forms.RadioButton))
            {
                value = ((RadioButton)c).Checked;
            }
            else if (controlType == typeof(System.Windows.Forms.CheckBox))
            {
                value = ((CheckBox)c).Checked;
            }

            return success;
        }

        /// <summary>
        /// A TextBox gets "Yes" or "No", which GetBoolValue reads back through its case-insensitive
        /// comparison. Controls of other types are left unchanged and the method still returns
        /// true.
        /// </summary>
        public static bool SetBoolValue(Control c, bool value)
        {
            try
            {
                if (c.GetType() == typeof(System.Windows.Forms.TextBox))
                {

                    if (value) c.Text = "Yes";
                    else c.Text = "No";

                }
                else if (c.GetType() == typeof(System.Windows.Forms.RadioButton))
                {
                    ((RadioButton)c).Checked = value;
                }
                else if (c.GetType() == typeof(System.Windows.Forms.CheckBox))
                {
                    ((CheckBox)c).Checked = value;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region String
        /// <summary>
        /// Empty text returns false with value set to "".
        /// </summary>
        public static bool GetString(Control c, out string value)
        {
            bool success = false;
            value = "";

            if (c.Text.Length > 0)
            {
                value = c.Text;
                success = true;
            }

            return success;
        }
        public static bool SetString(Control c, string text)
        {
            try
            {
                c.Text = text;
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion
        #endregion


        #region Read values from controls

        /// <summary>
        /// Picks hex or ASCII conversion of the TextBox text by valueIsHex. Both converters already
        /// throw ArgumentException on failure, so CheckGetResult is a second guard that reports a
        /// false flag as "Error parsing Attribute value".
        /// </summary>
        public static byte[] GetHexOrTextValues(bool valueIsHex, Control textControl)
        {
            byte[] valB = null;
            if (valueIsHex)
            {
                CheckGetResult(AccessorMethods.GetByteArrayFromHexString(textControl, out valB), "Attribute value");
            }
            else
            {
                CheckGetResult(AccessorMethods.GetByteArrayFromAsciiString(textControl, out valB), "Attribute value");
            }
            return valB;
        }

        /// <summary>
        /// With empty text, returns false and leaves the default map {0x1F, 0xFF, 0xFF, 0xFF,
        /// 0xFF}. Otherwise spaces are removed, the text is read as one hex number into a long, and
        /// that number is split into five bytes, most significant first. Parse failures throw.
        /// </summary>
        public static bool GetChannelMap(Control c, out byte[] channelMap)
        {
            bool success = false;
            channelMap = new byte[] { 0x1F, 255, 255, 255, 255 };
            if (c.Text.Length == 0)
            {
                success = false;
            }
            else
            {
                string text = c.Text;
                text = text.Replace(" ", ""); //Remove spaces


                //Process text string and turn into byte[]
                long val = long.Parse(text, System.Globalization.NumberStyles.HexNumber);
                for (int i = 0; i < 5; i++)
                {
                    // Byte i takes bits 8*(4-i) upward, and the byte cast keeps only the low 8
                    // bits. "1F FF FF FF FF" gives {1F, FF, FF, FF, FF}. "FF" gives {00, 00, 00,
                    // 00, FF}. "01 02 03 04 05 06" drops the top byte and gives {02, 03, 04, 05,
                    // 06}.
                    byte b = (byte)(val >> (8 * (4 - i)));
                    channelMap[i] = b;
                }
                success = true;
            }
            return success;

        }

        /// <summary>
        /// Get the channel map packed to a byte.
        /// Bit 2 - Channel 39 enable
        /// Bit 1 - Channel 38 enable
        /// Bit 0 - Channel 37 enable
        /// </summary>
        public static bool GetAdvChannelMap(bool ch37, bool ch38, bool ch39, out byte channels)
        {
            // Always returns true. For example, ch37 and ch39 set with ch38 clear gives 0x1 | 0x4
            // = 0x05.
            bool success = true;
            channels = 0;
            if (ch37)
            {
                channels |= 0x1;
            }
            if (ch38)
            {
                channels |= 0x2;
            }
            if (ch39)
            {
                channels |= 0x4;
            }
            return success;
        }

        /// <summary>
        /// Reverses the packing done by GetAdvChannelMap: 0x06 leaves channel 37 unchecked and
        /// checks 38 and 39. Bits above bit 2 are ignored. If any control is not a CheckBox, the
        /// method returns false, but boxes set before the failing cast keep their new state.
        /// </summary>
        public static bool SetAdvChannelMap(Control cbOptionsAdvCh37, Control cbOptionsAdvCh38, Control cbOptionsAdvCh39, byte channels)
        {
            bool success1;
            int ch37en = channels & 0x1;
            int ch38en = channels & 0x2;
            int ch39en = channels & 0x4;
            try
            {
                ((CheckBox)cbOptionsAdvCh37).Checked = (ch37en > 0);
                ((CheckBox)cbOptionsAdvCh38).Checked = (ch38en > 0);
                ((CheckBox)cbOptionsAdvCh39).Checked = (ch39en > 0);
                success1 = true;
            }
            catch
            {
                success1 = false;
            }
            return success1;

        }

        /// <summary>
        /// Tries to parse the advertisement channel map. 
        /// Bit 0 is channel 37, Bit 1 is channel 38, Bit 2 is channel_39.
        /// </summary>
        public static bool GetAdvChannelMap(Control tb, out byte channelMap)
        {
            // Reads a comma-separated list of channel numbers. "37, 39" loses its spaces, splits
            // into "37" and "39", sets bits 0 and 2, and gives 0x05. A repeated channel sets the
            // same bit twice with no effect. Empty text returns false with the all-channels
            // default 0x07. A part that is not a number makes short.Parse throw.
            bool success = false;
            channelMap = 0x07;
            if (tb.Text.Length == 0)
            {
                success = false;
            }
            else
            {
                channelMap = 0;
                string text = tb.Text;
                string strippedSpaces = text.Replace(" ", ""); //Remove spaces
                string[] chArr = strippedSpaces.Split(',');
                foreach (string num in chArr)
                {
                    int ch = short.Parse(num);
                    ch -= 37; //The value is an inicator of what bit to set in channel map
                    byte markChannel = (byte)(1 << ch);
                    channelMap = (byte)(channelMap | markChannel);
                }
                success = true;
            }
            return success;

        }

        /// <summary>
        /// Always returns true. A control that is not a CheckBox makes the cast throw.
        /// </summary>
        public static bool GetScanMode(Control c_scanreq, out bool scanMode)
        {
            bool success = true;
            scanMode = false;
            if (((CheckBox)c_scanreq).Checked)
                scanMode = true;
            return success;
        }
        #endregion

        #region Result checks
        /// <summary>
        /// Check if a get operation succeeded and throws an exception if not.
        /// </summary>
        /// <param name="success"></param>
        /// <param name="message"></param>
        public static void CheckGetResult(bool success, string message)
        {
            if (!success)
            {
                // The message is the caller's label after a fixed prefix; for example,
                // GetHexOrTextValues produces "Error parsing Attribute value".
                throw new ArgumentException(string.Format("Error parsing {0}", message));
            }
        }
        /// <summary>
        /// Check if a set operation succeeded and throws an exception if not.
        /// </summary>
        /// <param name="success"></param>
        /// <param name="message"></param>
        public static void CheckSetResult(bool success, string message)
        {
            if (!success)
            {
                throw new ArgumentException(string.Format("Error setting value. {0}", message));
            }
        }
        #endregion


        /// <summary>
        /// Strips away known specifiers used in some TextBox for readability. Like (0x, dBm, dB)
        /// </summary>
        /// <param name="value">The string to strip away the known specifiers from</param>
        /// <returns></returns>
        public static string StripKnownSpecifiers(string value)
        {
            // Removes at most one specifier, checked in the order shown, and all checks are
            // case-sensitive. "17 dBm" and "3 dB" keep the text before " dBm" or " dB". "0x1F"
            // becomes "1F". Text such as "0X1F" or "0x10 dB" keeps its prefix, because only the
            // first matching rule runs.
            string result = "";
            if (value.EndsWith("dBm"))
            {
                result = value.Remove(value.IndexOf(" dBm"));
            }
            else if (value.EndsWith("dB"))
            {
                result = value.Remove(value.IndexOf(" dB"));
            }
            else if (value.StartsWith("0x"))
            {
                result = value.Remove(0, 2);
            }
            else
            {
                result = value;
            }
            return result;

        }

        /// <summary>
        /// Returns false when either array is null or the lengths differ. Otherwise the bytes are
        /// compared in order, and the loop stops at the first mismatch.
        /// </summary>
        public static bool CompareByteArrays(byte[] array1, byte[] array2)
        {
            bool isEqual = false;
            if ((array1 != null) && (array2 != null))
            {
                if (array1.Length == array2.Length)
                {
                    for (int i = 0; i < array1.Length; i++)
                    {
                        if (array1[i] != array2[i])
                        {
                            isEqual = false;
                            break;
                        }
                        else
                        {
                            isEqual = true;
                        }
                    }
                }
            }

            return isEqual;
        }

        /// <summary>
        /// Checks if a specific version of .NET Framework is available.
        /// Supply either only the 'digits', or the full original strings. E.g 35 would be the same as v3.5, or 35SP1.
        /// </summary>
        /// <param name="netVersion"></param>
        /// <returns></returns>
        public static bool CheckNetFrameworkAvailability(string netVersion)
        {
            // Opens the key that lists installed framework versions and checks each subkey name
            // with a plain substring test. "v4" matches both "v4" and "v4.0", and a short argument
            // such as "4" matches any name containing that digit. A missing key returns false.
            using (RegistryKey ndpKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP"))
            {
                if (ndpKey == null) return false;

                string[] subKeyNames = ndpKey.GetSubKeyNames();
                foreach (string subKeyName in subKeyNames)
                {
                    if (subKeyName.Contains(netVersion))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Passes a minimum of 0, so the version check in GetJlinkArmRegistryValue accepts any
        /// non-negative CurrentVersion value.
        /// </summary>
        public static string GetJlinkArmLibraryPath()
        {
            int minJlinkDllVersion = 0;
            string path = GetJlinkArmLibraryPath(minJlinkDllVersion);
            return path;
        }
        /// <summary>
        /// Gets the JLinkArm.dll path from registry. 
        /// </summary>
        /// <returns>
        /// Empty string if not found.
        /// Path to the JLinkArm.dll.
        /// </returns>
        public static string GetJlinkArmLibraryPath(int minimumDllVersion)
        {
            // Looks in the current-user hive first and falls back to the local-machine hive. The
            // first non-empty result wins, and an empty string means neither hive had a usable
            // entry.
            string jlinkDllPath = string.Empty;

            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\SEGGER\J-Link"))
            {
                try
                {
                    jlinkDllPath = GetJlinkArmRegistryValue(key, minimumDllVersion);
                }
                catch (IOException ioex)
                {
                    // RegistryKey.GetValueKind throws IOException when a named value is absent. A
                    // key that lacks CurrentVersion or InstallPath is therefore logged here and
                    // treated as not found. Other exception types are not caught.
                    Debugging.DebugEntry(ioex.ToString());
                }

                if (jlinkDllPath != string.Empty)
                {
                    return jlinkDllPath;
                }
            }

            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\SEGGER\J-Link"))
            {
                try
                {
                    jlinkDllPath = GetJlinkArmRegistryValue(key, minimumDllVersion);
                }
                catch (IOException ioex)
                {
                    Debugging.DebugEntry(ioex.ToString());
                }
                if (jlinkDllPath != string.Empty)
                {
                    return jlinkDllPath;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Runs a chain of checks, and any failed check returns an empty string. CurrentVersion
        /// must be a DWORD of at least the minimum. InstallPath must be a string. After trimming,
        /// the folder must hold the library file. Example: InstallPath "C:\Tools\Probe\" becomes
        /// "C:\Tools\Probe", and then "C:\Tools\Probe\JLinkARM.dll" if that file exists.
        /// </summary>
        private static string GetJlinkArmRegistryValue(RegistryKey key, int minJlinkDllVersion)
        {
            if (key == null)
            {
                return string.Empty;
            }

            RegistryValueKind CurrentVersionType = key.GetValueKind("CurrentVersion");
            if (CurrentVersionType != RegistryValueKind.DWord)
            {
                return string.Empty;
            }

            object CurrentVersionValue = key.GetValue("CurrentVersion", string.Empty);
            // A DWORD registry value comes back boxed as an int, so this unboxing cast matches the
            // kind confirmed above.
            if ((int)CurrentVersionValue < minJlinkDllVersion)
            {
                return string.Empty;
            }

            RegistryValueKind InstallPathType = key.GetValueKind("InstallPath");
            if (InstallPathType != RegistryValueKind.String)
            {
                return string.Empty;
            }

            object InstallPath = key.GetValue("InstallPath", string.Empty, RegistryValueOptions.DoNotExpandEnvironmentNames);

            string jlinkDllPath = (string)InstallPath;
            // Registry strings can carry an embedded NUL; everything from the first one onward is
            // cut off so that Path.Combine and File.Exists see a clean path.
            int nullStrippingIndex = jlinkDllPath.IndexOf('\0');
            if (nullStrippingIndex >= 0)
            {
                jlinkDllPath = jlinkDllPath.Substring(0, nullStrippingIndex);
            }
            // Rejects install paths shorter than the 12-character library file name before any
            // path building.
            if (jlinkDllPath.Length < "JLinkARM.dll".Length)
            {
                return string.Empty;
            }
            // Trailing backslashes are removed before joining, so "dir\" and "dir" both produce
            // "dir\JLinkARM.dll".
            jlinkDllPath = jlinkDllPath.TrimEnd('\\');
            string armDllPath = Path.Combine(jlinkDllPath, "JLinkARM.dll");

            bool armDllExists = File.Exists(armDllPath);

            if (!armDllExists)
            {
                return string.Empty;
            }
            else
            {
                return armDllPath;
            }
        }


        /// <summary>
        /// Uses the same lookup order as GetJlinkArmLibraryPath: the current-user hive first, then
        /// local-machine. An IOException is logged and treated as not found.
        /// </summary>
        public static string GetNrfjprogPath()
        {
            string nrfjprogPath = string.Empty;

            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Nordic Semiconductor\nrfjprog"))
            {
                try
                {
                    nrfjprogPath = GetNrfjprogRegistryValue(key);
                }
                catch (IOException ioex)
                {
                    Debugging.DebugEntry(ioex.ToString());
                }

                if (nrfjprogPath != string.Empty)
                {
                    return nrfjprogPath;
                }
            }

            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Nordic Semiconductor\nrfjprog"))
            {
                try
                {
                    nrfjprogPath = GetNrfjprogRegistryValue(key);
                }
                catch (IOException ioex)
                {
                    Debugging.DebugEntry(ioex.ToString());
                }
                if (nrfjprogPath != string.Empty)
                {
                    return nrfjprogPath;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Each subkey name is read as a Version and the highest one wins. Because the comparison
        /// is numeric, "1.10.0" ranks above "1.9.0". With no subkeys, the search stays at "0.0.0",
        /// opening that subkey gives null, and the method returns empty.
        /// </summary>
        private static string GetNrfjprogRegistryValue(RegistryKey key)
        {
            if (key == null)
            {
                return string.Empty;
            }

            // Find the latest version of nrfjprog.
            Version latestVersion = new Version("0.0.0");
            string[] installDirs = key.GetSubKeyNames();
            foreach (string installDir in installDirs)
            {
                Version decodedVersion = new Version(installDir);
                if (latestVersion.CompareTo(decodedVersion) < 0)
                {
                    latestVersion = decodedVersion;
                }
            }

            RegistryKey latestKey = key.OpenSubKey(latestVersion.ToString());
            if (latestKey == null)
            {
                return string.Empty;
            }

            // The InstallPath value must be a plain string. An absent value makes GetValueKind
            // throw the IOException that the caller logs.
            RegistryValueKind installPathType = latestKey.GetValueKind("InstallPath");
            if (installPathType != RegistryValueKind.String)
            {
                return string.Empty;
            }

            object installPath = latestKey.GetValue("InstallPath", string.Empty, RegistryValueOptions.DoNotExpandEnvironmentNames);
            string nrfjprogPath = (string)installPath;
            int nullStrippingIndex = nrfjprogPath.IndexOf('\0');
            if (nullStrippingIndex >= 0)
            {
                nrfjprogPath = nrfjprogPath.Substring(0, nullStrippingIndex);
            }
            // Like the library path above, the folder is cut at the first NUL, trailing
            // backslashes are removed, and the result counts only if the joined file exists.
            nrfjprogPath = nrfjprogPath.TrimEnd('\\');
            string dllPath = Path.Combine(nrfjprogPath, "nrfjprog.dll");

            bool nrfjprogDllExists = File.Exists(dllPath);

            if (!nrfjprogDllExists)
            {
                return string.Empty;
            }
            else
            {
                return dllPath;
            }
        }


        /// <summary>
        /// Returns the cached path when one exists. Otherwise it searches the current-user registry
        /// for subkeys whose "installed" value prints as "1", keeps the highest version taken from
        /// the subkey name, and then checks three folders in turn for the library file. Only an
        /// existing file is cached. A missing registry key returns empty at once, without checking
        /// the folders.
        /// </summary>
        public static string GetMasterEmulatorLibraryPath()
        {
            {
                if (!String.IsNullOrEmpty(masterEmuPath))
                {
                    return AccessorMethods.masterEmuPath;
                }
                string emuDllPath = string.Empty;
                string highestVersion = string.Empty;
                using (RegistryKey subKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Nordic Semiconductor\Master Emulator"))
                {
                    if (subKey == null)
                    {
                        emuDllPath = string.Empty;
                        return emuDllPath;
                    }

                    Version highest = new Version(0, 0);

                    string[] values = subKey.GetSubKeyNames();

                    foreach (string value in values)
                    {
                        RegistryKey rKey = subKey.OpenSubKey(value);
                        string[] names = rKey.GetValueNames();
                        foreach (string name in names)
                        {
                            if (name == "installed")
                            {
                                object val = rKey.GetValue(name);
                                // ToString is used so that either a DWORD 1 or the string "1"
                                // counts as installed.
                                if (val.ToString() == "1")
                                {
                                    // The version is the last segment of the full key name; for
                                    // example, a key ending in "\2.1.0" gives "2.1.0".
                                    // Version.Parse throws if that segment is not a version.
                                    int ix = rKey.Name.LastIndexOf(@"\");
                                    string sVersion = rKey.Name.Substring(ix + 1);
                                    Version check = Version.Parse(sVersion);
                                    // Each break only leaves the loop over value names. The next
                                    // subkey is still examined, and a version that is not strictly
                                    // higher is skipped.
                                    if (highest.CompareTo(check) >= 0)
                                    {
                                        break;
                                    }

                                    highest = check;
                                    highestVersion = sVersion;

                                    break;
                                }
                            }
                        }
                    }
                }




                string path = Path.GetDirectoryName(Application.ExecutablePath);
                // The first candidate is beside the application's folder, one level up. When no
                // installed version was found, highestVersion is empty, and Path.Combine drops
                // empty segments, so the file is looked for directly under that folder.
                path = Path.Combine(path, @"..\Master Emulator\", highestVersion, "MasterEmulator.dll");

                if (File.Exists(path))
                {
                    masterEmuPath = path;
                    return masterEmuPath;
                }

                // The 32-bit Program Files folder is checked before the native one. The same
                // version folder and file name are used in both.
                string esf0 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
                path = Path.Combine(esf0, @"Nordic Semiconductor\Master Emulator", highestVersion, "MasterEmulator.dll");

                if (File.Exists(path))
                {
                    masterEmuPath = path;
                    return masterEmuPath;
                }


                string esf1 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                path = Path.Combine(esf1, @"Nordic Semiconductor\Master Emulator", highestVersion, "MasterEmulator.dll");
                if (File.Exists(path))
                {
                    masterEmuPath = path;
                    return masterEmuPath;
                }

                return string.Empty;
            }
        }


        /// <summary>
        /// Reads only the local-machine hive. It walks the value names in the order the registry
        /// returns them, and returns the first one containing "KeilFolder" or "CustomFolder",
        /// checked in that order for each name. Its value is read under the exact name. Returns
        /// empty when the key or both values are absent.
        /// </summary>
        public static string GetNrf51MasterEmulatorFwPath()
        {
            string emuDllPath;
            using (RegistryKey subKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Nordic Semiconductor\nRF51 SDK\nrf51822"))
            {
                if (subKey == null)
                {
                    emuDllPath = string.Empty;
                    return emuDllPath;
                }

                var valueNames = subKey.GetValueNames();

                foreach (string name in valueNames)
                {
                    string kilFolder = "KeilFolder";

                    if (name.Contains(kilFolder))
                    {
                        emuDllPath = subKey.GetValue(kilFolder).ToString();
                        return emuDllPath;
                    }

                    string customFolder = "CustomFolder";

                    if (name.Contains(customFolder))
                    {
                        emuDllPath = subKey.GetValue(customFolder).ToString();
                        return emuDllPath;
                    }
                }
            }

            emuDllPath = string.Empty;
            return emuDllPath;
        }

        /// <summary>
        /// Searches a fixed root folder. A missing root returns empty. A root with no matching SDK
        /// folder returns the root itself. Otherwise the highest SDK folder is used, and its
        /// firmware subfolder is preferred when that subfolder exists.
        /// </summary>
        public static string GetNrf2739FirmwarePath()
        {
            string sHexFilePath = string.Empty;
            // ReSharper disable once InconsistentNaming
            string nordicSemesDefault = @"C:\Nordic Semiconductor";

            if (!Directory.Exists(nordicSemesDefault))
            {
                return sHexFilePath;
            }

            // Directory.GetDirectories returns full paths, so the chosen SDK entry is already
            // rooted, and Path.Combine below returns it unchanged rather than joining it to the
            // root.
            string[] directories = Directory.GetDirectories(nordicSemesDefault);

            string highestVersion = AccessorMethods.GetHighestVersionSdkDirectory(directories);

            if (highestVersion == String.Empty)
            {
                return nordicSemesDefault;
            }

            string highestVersionPath = Path.Combine(nordicSemesDefault, highestVersion);

            string master_Emulator_Firmware = "Master_Emulator_Firmware";
            string path = Path.Combine(highestVersionPath, master_Emulator_Firmware);

            bool folderExists = Directory.Exists(path);

            if (folderExists)
            {
                return path;
            }
            return highestVersionPath;
        }

        /// <summary>
        /// Only directory names containing "nRF8001 SDK v" followed by major.minor match; the match
        /// ignores case and can appear anywhere in the path. The version is compared as one decimal
        /// number, not component by component: "v1.2" (1.2) loses to "v2.0" (2.0). Ties keep the
        /// earlier directory, and no match returns an empty string.
        /// </summary>
        public static string GetHighestVersionSdkDirectory(string[] sdkDirectories)
        {
            Regex reg = new Regex(@"nRF8001 SDK v([0-9]+\.[0-9]+)", RegexOptions.IgnoreCase);
            const double lowestVersion = 0.0;
            double versionHigh = lowestVersion;
            string directoryHigh = string.Empty;

            foreach (string directory in sdkDirectories)
            {
                Match match = reg.Match(directory);
                if (match.Success)
                {
                    double doubleVersion = 0.0;
                    string sDoubleVersion = match.Groups[1].Value;
                    bool isDouble = Double.TryParse(sDoubleVersion, NumberStyles.Float, CultureInfo.InvariantCulture, out doubleVersion);
                    if (isDouble)
                    {
                        if (doubleVersion > versionHigh)
                        {
                            versionHigh = doubleVersion;
                            directoryHigh = directory;
                        }

                    }
                }
            }

            return directoryHigh;
        }

        /// <summary>
        /// Fills six random bytes, changes the bits of the last byte, and writes all six as
        /// uppercase hex with byte 0 first, giving a 12-character string.
        /// </summary>
        public static string GenerateUniqueDeviceAddress()
        {
            Random rnd = new Random();
            byte[] address = new byte[6];
            rnd.NextBytes(address);


            //Convert to private resolvable address
            const byte bit1 = 1;
            const byte bit0 = 2;
            const int randStaticAddrByte = 5;

            // Clears bit 0 of byte 5 and then sets bit 1: a random 0x00 becomes 0x02, and 0xFF
            // becomes 0xFE.
            address[randStaticAddrByte] &= unchecked((byte)~(bit1));
            address[randStaticAddrByte] |= bit0;

            StringBuilder sb = new StringBuilder();
            for(int i = 0; i < 6; i++)
            {
                sb.AppendFormat("{0:X2}", address[i]);
            }
            string deviceAddress = sb.ToString();
            return deviceAddress;
        }
        /// <summary>
        /// Populates a ComboBox with the entries of deviceNumbersList
        /// </summary>
        public static void PopulateDevList(List<string> deviceNumbersList, Control control)
        {
            ComboBox combo = null;
            try
            {
                combo = (ComboBox)control;
            }
            catch
            {
                throw new ArgumentException("Wrong control type. Combobox type is required");
            }
            if (deviceNumbersList == null) return;

            combo.Items.Clear();
            combo.Text = "";

            if (deviceNumbersList.Count != 0)
            {
                var jlinkSerialNumbs = deviceNumbersList.ToArray<string>();

                foreach (var num in jlinkSerialNumbs)
                {
                    combo.Items.Add(num);
                }

                if (combo.DropDownStyle == ComboBoxStyle.DropDown)
                {
                    combo.Text = jlinkSerialNumbs[0];
                }
                else if (combo.DropDownStyle == ComboBoxStyle.DropDownList)
                {
                    combo.SelectedIndex = 0;
                }
            }
        }
        /// <summary>
        /// Calls the full overload without restoring a previous selection.
        /// </summary>
        public static void PopulateDevList(List<object> deviceNumbersList, Control control)
        {
            const bool redoSelection = false;
            string currentSelection = string.Empty;
            PopulateDevList(deviceNumbersList, control, redoSelection, currentSelection);
        }
        /// <summary>
        /// Populates a ComboBox with the entries of deviceNumbersList
        /// </summary>
        public static void PopulateDevList(List<object> deviceNumbersList, Control control, bool redoSelection, string currentSelection)
        {
            ComboBox combo = null;
            try
            {
                combo = (ComboBox)control;
            }
            catch
            {
                throw new ArgumentException("Wrong control type. Combobox type is required");
            }
            if (deviceNumbersList == null) return;

            combo.Items.Clear();
            combo.Text = "";

            if (deviceNumbersList.Count != 0)
            {
                var jlinkSerialNumbs = deviceNumbersList.ToArray<object>();

                foreach (var num in jlinkSerialNumbs)
                {
                    combo.Items.Add(num);
                }


                if (combo.DropDownStyle == ComboBoxStyle.DropDown)
                {
                    combo.Text = jlinkSerialNumbs[0].ToString();
                }
            }
            if (!redoSelection)
            {
                return;
            }
            // Find the correct index
            foreach (var comboBoxItem in combo.Items)
            {
                if (string.IsNullOrEmpty(currentSelection))
                {
                    break;
                }
                if (comboBoxItem.ToString() == currentSelection)
                {
                    combo.SelectedItem = comboBoxItem;
                    break;
                }
            }
        }

        /// <summary>
        /// Sets the string that is selected in a combobox from a string.
        /// Will set the value if FindString finds a match.
        /// </summary>
        /// <returns>True if the string was found. False othervise.</returns>
        public static bool SetComboboxSelectionFromString(ComboBox comboBox, string value)
        {
            bool success = false;
            // ComboBox.FindString matches the first item that starts with value, ignoring case, so
            // "com" can select "COM3". -1 means no match, and the selection is then left
            // unchanged.
            int i = comboBox.FindString(value);
            if (i >= 0)
            {
                success = true;
                comboBox.SelectedIndex = i;
            }
            return success;
        }

        /// <summary>
        /// Splits on dots and underscores, keeps only the parts that parse as integers, and joins
        /// them with dots. "fw_1.4.2" gives "1.4.2", which parses to true. "fw.1" leaves only "1",
        /// which Version.TryParse rejects because it needs at least major.minor.
        /// </summary>
        public static bool TryParseFwVersion(string versionString, out Version version)
        {
            char[] separators = { '.', '_' };
            string[] stringSplit = versionString.Split(separators);

            var versionStringList = new List<string>();

            foreach (var s in stringSplit)
            {
                int i = 0;
                bool tryInt = int.TryParse(s, out i);
                if (tryInt)
                {
                    versionStringList.Add(s);
                }
            }
            var joinedVersionString = String.Join(".", versionStringList);
            bool tryParsed = Version.TryParse(joinedVersionString, out version);
            return tryParsed;
        }
        #region Device name and address pairs

        /// <summary>
        /// Converts string list containing pairs to an dire containing the pairs
        /// </summary>
        /// <param name="collection">Collection to parse</param>
        /// <param name="separator">Separator of pair</param>
        /// <returns>A dictionary with the parsed pairs</returns>
        public static IDictionary<string, string> ParseStringCollectionPairs(StringCollection collection, char separator)
        {
            // A null collection gives an empty dictionary. Each item is split on the separator,
            // and only the first two parts are kept, so "a=b=c" gives key "a" and value "b". An
            // item without the separator raises ArgumentException. A repeated key makes
            // Dictionary.Add throw.
            Dictionary<string, string> pairs = new Dictionary<string, string>(0);

            if (collection == null)
            {
                return pairs;
            }

            foreach (var item in collection)
            {
                string[] splitString = item.Split(separator);
                string keyString = String.Empty;
                string valueString = String.Empty;

                try
                {
                    keyString = splitString[0];
                    valueString = splitString[1];
                }
                catch (Exception)
                {
                    throw new ArgumentException("Could not parse collection.");
                }

                pairs.Add(keyString, valueString);
            }

            return pairs;
        }

        /// <summary>
        /// Generates a string list containing pairs of an dictionary
        /// </summary>
        /// <param name="pairs">The map to create the list of</param>
        /// <param name="separator">Separator of pairs</param>
        /// <returns>A list with the pairs in the dictionary</returns>
        public static StringCollection GenerateStringCollectionPairs(IDictionary<string, string> pairs, char separator)
        {
            // Writes each pair as key, separator, value, in the dictionary's enumeration order. A
            // value that itself contains the separator does not come back whole through
            // ParseStringCollectionPairs, which keeps only the text up to the next separator.
            StringCollection collection = new StringCollection();

            foreach (var pair in pairs)
            {
                string stringToSave = String.Format("{0}{1}{2}", pair.Key, separator, pair.Value);
                collection.Add(stringToSave);
            }

            return collection;
        }
        #endregion

        /// <summary>
        /// Gets the version number of a dll file
        /// May contain a path before the filename, but is usually just the name of the file, i.e "nrfjprog.dll"
        /// </summary>
        /// <param name="path">Path of file</param>
        /// <returns>Version number of file at path</returns>
        public static string GetDllVersion(string path)
        {
            System.Diagnostics.FileVersionInfo versionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(path);
            string dllVersion = versionInfo.FileVersion;

            // FileVersion retrieved is usually a string containing commas instead of periods.
            dllVersion = dllVersion.Replace(',', '.');

            return dllVersion;
        }
    }
}

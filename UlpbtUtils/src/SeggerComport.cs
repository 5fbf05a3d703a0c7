/*
 * Maps a device serial number to a COM port name by reading the Windows USB device tree under
 * HKLM\SYSTEM\CurrentControlSet\Enum\USB. SerialNumberToComport makes two passes over the same
 * subkeys whose names begin with VID_1366. The first pass finds the instance key that contains the
 * serial number and reads its ParentIdPrefix. The second finds an instance key starting with that
 * prefix and reads PortName from its Device Parameters subkey. Both passes take the first match in
 * enumeration order and give an empty string when nothing matches or the registry access throws.
 */
using System;
using System.Collections.Generic;
using System.Management;

using UlpbtUtils;
using Microsoft.Win32;

namespace UlpbtUtils
{
    public class SeggerComport
    {
        /// <summary>
        /// Trace lines from every call pile up here across calls on the same instance; only the
        /// catch blocks empty the list, after writing it to Debugging.
        /// </summary>
        List<string> debugMessages = new List<string>();

        /// <summary>
        /// Returns the port name, or an empty string when no ParentIdPrefix was found, so the
        /// second registry pass runs only after the first one succeeded.
        /// </summary>
        public string SerialNumberToComport(string serialNumber)
        {
            debugMessages.Add(String.Format("SerialNumberToComport called with serial number: {0}", serialNumber));
            string parentIdPrefix = FindParentIdPrefixForSerialNumber(@"SYSTEM\CurrentControlSet\Enum\USB", serialNumber);

            string returnComportNumber = "";
            // An empty prefix would make StartsWith match every instance key in the second pass,
            // so it is treated as no result.
            if (parentIdPrefix.Length > 0)
            {
                debugMessages.Add(String.Format("ParentIdPrefix given to function {0}", parentIdPrefix));
                returnComportNumber = FindComportNumberOfDeviceWithParentIdPrefix(parentIdPrefix);
            }

            return returnComportNumber;
        }

        /// <summary>
        /// Matching uses Contains, an ordinal case-sensitive substring test, so serial 123 also
        /// matches instance key 0001234. An empty serial matches every key, and a null one throws,
        /// which lands in the catch and gives an empty string. Instance keys without a
        /// ParentIdPrefix value are passed over and the search goes on.
        /// </summary>
        private string FindParentIdPrefixForSerialNumber(string startKeyPath, string serialNumber)
        {
            string keyPathUSB = @"SYSTEM\CurrentControlSet\Enum\USB";
            using (RegistryKey baseRegistryKey = Registry.LocalMachine)
            {
                try
                {
                    using (RegistryKey rk = baseRegistryKey.OpenSubKey(keyPathUSB))
                    {
                        // If the USB key cannot be opened, rk is null and this throws, which the
                        // catch turns into an empty result.
                        string[] subKeyNames = rk.GetSubKeyNames();

                        foreach (string subKey in subKeyNames)
                        {
                            if (subKey.StartsWith("VID_1366", StringComparison.OrdinalIgnoreCase))
                            {
                                string fullPath = keyPathUSB + @"\" + subKey;
                                RegistryKey rkSubTwo = baseRegistryKey.OpenSubKey(fullPath);
                                debugMessages.Add(String.Format("Opening {0}", fullPath));

                                string[] nestedNames = rkSubTwo.GetSubKeyNames();
                                foreach (string nestedKey in nestedNames)
                                {
                                    if (nestedKey.Contains(serialNumber))
                                    {
                                        string valueInKeyPath = String.Format(@"HKEY_LOCAL_MACHINE\{0}\{1}\{2}", keyPathUSB, subKey, nestedKey);
                                        debugMessages.Add(String.Format("Contains this serialNumber: path: {0}", valueInKeyPath));

                                        // With a null default, GetValue returns null both when the
                                        // value is missing and when the key itself is absent.
                                        Object o = Registry.GetValue(valueInKeyPath, "ParentIdPrefix", null);

                                        if (o != null)
                                        {
                                            debugMessages.Add(String.Format("ParentIdPrefix {0}", o.ToString()));
                                            return o.ToString();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // lets see if we can add some debug info to this (we want to get this out in a hurry)
                    foreach (string debugLine in debugMessages)
                    {
                        Debugging.Entry(debugLine);
                    }
                    Debugging.Entry(e.Message);

                    Debugging.Entry("Error accessing key. Skipping.");
                    debugMessages.Clear();
                }
            }

            return "";
        }

        /// <summary>
        /// Unlike the first pass, the first instance key whose name starts with the prefix
        /// (case-insensitive) ends the search. If that key has no Device Parameters subkey or no
        /// PortName, an empty string comes back without looking at later keys. For prefix
        /// 7&amp;abc&amp;0, the key 7&amp;ABC&amp;0&amp;0000 matches.
        /// </summary>
        private string FindComportNumberOfDeviceWithParentIdPrefix(string parentIdPrefix)
        {
            string keyPathUSB = @"SYSTEM\CurrentControlSet\Enum\USB";
            using (RegistryKey baseRegistryKey = Registry.LocalMachine)
            {
                try
                {
                    using (RegistryKey rk = baseRegistryKey.OpenSubKey(keyPathUSB))
                    {
                        string[] subKeyNames = rk.GetSubKeyNames();

                        foreach (string subKey in subKeyNames)
                        {
                            if (subKey.StartsWith("VID_1366", StringComparison.OrdinalIgnoreCase))
                            {
                                string fullPath = keyPathUSB + @"\" + subKey;
                                RegistryKey rkSubTwo = baseRegistryKey.OpenSubKey(fullPath);
                                debugMessages.Add(String.Format("Opening {0}", fullPath));

                                string[] nestedNames = rkSubTwo.GetSubKeyNames();
                                foreach (string nestedKey in nestedNames)
                                {
                                    if (nestedKey.StartsWith(parentIdPrefix, StringComparison.OrdinalIgnoreCase))
                                    {
                                        string valueInKeyPath = String.Format(@"HKEY_LOCAL_MACHINE\{0}\{1}\{2}\Device Parameters", keyPathUSB, subKey, nestedKey);
                                        debugMessages.Add(String.Format("Contains this prefix: path: {0}", valueInKeyPath));

                                        // Read through a key closed again, as Mono keeps for good what Registry.GetValue reads.
                                        Object o;
                                        using (RegistryKey parameters = rkSubTwo.OpenSubKey(nestedKey + @"\Device Parameters"))
                                        {
                                            // A missing Device Parameters subkey leaves o null
                                            // rather than throwing.
                                            o = parameters == null ? null : parameters.GetValue("PortName");
                                        }

                                        if (o == null)
                                        {
                                            return "";
                                        }
                                        debugMessages.Add(String.Format("FriendlyName {0}", o.ToString()));
                                        return o.ToString();
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // lets see if we can add some debug info to this (we want to get this out in a hurry)
                    foreach (string debugLine in debugMessages)
                    {
                        Debugging.Entry(debugLine);
                    }
                    Debugging.Entry(e.Message);

                    Debugging.Entry("Error accessing key. Skipping.");
                    debugMessages.Clear();
                }
            }

            return "";
        }
    }
}

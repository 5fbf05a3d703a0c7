// Stand-in device (stubs/device): what plugging J-Link probes into a machine with the J-Link driver installed
// leaves behind, so that the J-Link path (UlpbtUtils.AccessorMethods/SeggerComport, the nrfjprog and JLinkARM
// stand-ins in stubs/native) finds each host of the device as a probe with its serial port.
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;

namespace VirtualController
{
    /// <summary>
    /// Host i (counting from 0) becomes the probe with serial number FirstSerial + i. Written at start:
    /// - the J-Link installation in Mono's registry: HKLM Software\SEGGER\J-Link, CurrentVersion (DWORD) and
    ///   InstallPath, a folder &lt;tmp&gt;/ulpbt-jlink holding the library file JLinkARM.dll (a blank placeholder);
    /// - the USB enumeration keys of each probe: HKLM SYSTEM\CurrentControlSet\Enum\USB\VID_1366&amp;PID_0105\&lt;serial&gt;
    ///   with ParentIdPrefix P, and its serial port function VID_1366&amp;PID_0105&amp;MI_00\P&amp;0000\Device Parameters
    ///   with PortName, the host's pseudo-terminal;
    /// - the probes on the bus: the plain file &lt;tmp&gt;/ulpbt-jlink/probes, one serial number per line.
    /// Keys of earlier runs under these two USB keys are removed first.
    /// </summary>
    public static class JLinkRegistry
    {
        public const uint FirstSerial = 681000001;
        const int Version = 50000;
        const string Usb = @"SYSTEM\CurrentControlSet\Enum\USB\";
        const string Probe = "VID_1366&PID_0105";
        const string SerialPortFunction = "VID_1366&PID_0105&MI_00";

        public static void Write(IList<string> ports)
        {
            string bus = Path.Combine(Path.GetTempPath(), "ulpbt-jlink");
            Directory.CreateDirectory(bus);
            File.WriteAllBytes(Path.Combine(bus, "JLinkARM.dll"), new byte[0]);
            using (RegistryKey install = Registry.LocalMachine.CreateSubKey(@"Software\SEGGER\J-Link"))
            {
                install.SetValue("CurrentVersion", Version, RegistryValueKind.DWord);
                install.SetValue("InstallPath", bus, RegistryValueKind.String);
            }

            Registry.LocalMachine.DeleteSubKeyTree(Usb + Probe, false);
            Registry.LocalMachine.DeleteSubKeyTree(Usb + SerialPortFunction, false);
            var serials = new List<string>();
            for (int i = 0; i < ports.Count; i++)
            {
                uint serial = FirstSerial + (uint)i;
                string parentIdPrefix = string.Format("7&{0:x}&0", serial);
                using (RegistryKey device = Registry.LocalMachine.CreateSubKey(Usb + Probe + @"\" + serial.ToString("D12")))
                {
                    device.SetValue("ParentIdPrefix", parentIdPrefix);
                }
                using (RegistryKey function = Registry.LocalMachine.CreateSubKey(Usb + SerialPortFunction + @"\" + parentIdPrefix + @"&0000\Device Parameters"))
                {
                    function.SetValue("PortName", ports[i]);
                }
                serials.Add(serial.ToString());
            }
            File.WriteAllLines(Path.Combine(bus, "probes"), serials);
        }
    }
}

/*
 * Tests the J-Link route: the raw JLinkArmImport bindings, registry lookups for the library path
 * and for a probe's serial port, HciJLinkDriver speaking HCI over that port, NrfjprogWrapper
 * programming flash, and frmFlashProg running FlashProgrammer.exe. Attach controls which probes
 * are present by editing the probes file under Bus, which holds one decimal serial per line. Each
 * probe's memory is kept as a serial.img file in the same folder, which the flash dialog test
 * reads directly. The tests that start a VirtualDevice rely on it registering probe DeviceSerial,
 * and every hex file is written to the temp folder by WriteHex before a tool reads it.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using FlashProg;
using Microsoft.Win32;
using Segger.JLinkArm;
using Ulpbt;
using UlpbtUtils;
using Xunit;

/// <summary>
/// The J-Link path: the probe library's bindings, the registry left by a J-Link installation.
/// The simulated probes are listed in the plain file &lt;tmp&gt;/ulpbt-jlink/probes (stubs/native/JLinkARM.c);
/// the stand-in device, when it starts, makes its hosts probes there and in the registry (stubs/device/JLinkRegistry.cs).
/// </summary>
public class JLinkTests
{
    /// <summary>
    /// Bus holds the probes list and each probe's .img file; Attach and the flash dialog test both
    /// build their paths under it.
    /// </summary>
    static readonly string Bus = Path.Combine(Path.GetTempPath(), "ulpbt-jlink");
    /// <summary>
    /// DeviceSerial is the one probe that the driver, nrfjprog and dialog tests expect a
    /// VirtualDevice to register.
    /// </summary>
    const uint DeviceSerial = 681000001;
    /// <summary>
    /// GoodHex is Intel HEX text: an extended-address record that sets the upper address to zero, a
    /// 16-byte data record at 0x1000 holding 0x00 to 0x0F, a 5-byte data record at 0x1010, and the
    /// end-of-file record.
    /// </summary>
    const string GoodHex = ":020000040000FA\n:10100000000102030405060708090A0B0C0D0E0F68\n:0510100048454C4C4F67\n:00000001FF\n";
    /// <summary>
    /// BadChecksumHex repeats the 0x1000 record with its checksum byte changed from 68 to 69, so
    /// the record no longer sums to zero; it has no 0x1010 record.
    /// </summary>
    const string BadChecksumHex = ":020000040000FA\n:10100000000102030405060708090A0B0C0D0E0F69\n:00000001FF\n";

    /// <summary>
    /// The path depends only on name, so each call with the same name overwrites the earlier file.
    /// </summary>
    static string WriteHex(string name, string text)
    {
        string path = Path.Combine(Path.GetTempPath(), name);
        File.WriteAllText(path, text);
        return path;
    }

    /// <summary>
    /// Removing before adding keeps a serial listed once, as long as the file did not already hold
    /// duplicates, because List.Remove drops only the first match. Detaching also deletes the
    /// probe's image file, so the next attach starts with no stored memory; File.Delete does not
    /// throw for a missing file, so detaching twice works.
    /// </summary>
    static void Attach(uint serial, bool attached)
    {
        Directory.CreateDirectory(Bus);
        string probes = Path.Combine(Bus, "probes");
        var lines = File.Exists(probes) ? File.ReadAllLines(probes).ToList() : new System.Collections.Generic.List<string>();
        lines.Remove(serial.ToString());
        if (attached)
        {
            lines.Add(serial.ToString());
        }
        File.WriteAllLines(probes, lines);
        if (!attached)
        {
            File.Delete(Path.Combine(Bus, serial + ".img"));
        }
    }

    [Fact]
    public void JLinkArmImportDrivesTheProbeAndReadsBackWhatItWrote()
    {
        // This serial is attached only by this test and differs from DeviceSerial.
        const uint serial = 600000123;
        Attach(serial, true);
        try
        {
            var jlink = JLinkArmImport.GetInstance();
            Assert.True(File.Exists(jlink.DllPath));

            // A serial that is not in the probes file gives -1; the attached one gives 0 and is
            // selected for the calls that follow.
            Assert.Equal(-1, JLinkArmImport.JLINKARM_EMU_SelectByUSBSN(600000999));
            Assert.Equal(0, JLinkArmImport.JLINKARM_EMU_SelectByUSBSN(serial));
            // Open returns IntPtr.Zero on success and a pointer to error text otherwise, as the
            // end of this test shows.
            Assert.Equal(IntPtr.Zero, JLinkArmImport.JLINKARM_Open());
            Assert.Equal(0, JLinkArmImport.JLINKARM_TIF_Select(1));
            JLinkArmImport.JLINKARM_SetSpeed(4000);
            Assert.Equal(0, JLinkArmImport.JLINKARM_Connect());
            Assert.Equal(1, JLinkArmImport.JLINKARM_IsConnected());
            // GetSN returns an int, so serial is cast; 600000123 fits in an int.
            Assert.Equal((int)serial, JLinkArmImport.JLINKARM_GetSN());
            Assert.True(JLinkArmImport.JLINKARM_GetDLLVersion() > 0);

            // SizeOfStruct is set to the marshalled size before GetInfo fills the struct, and Name
            // is read as a pointer to an ANSI string.
            var info = new DeviceInfo { SizeOfStruct = Marshal.SizeOf(typeof(DeviceInfo)) };
            Assert.Equal(0, JLinkArmImport.JLINKARM_DEVICE_GetInfo(0, ref info));
            string device = Marshal.PtrToStringAnsi(info.Name);
            // ExecCommand is given 64 bytes of unmanaged memory and that size for its error text;
            // the buffer is read only after the failing command and is freed right after.
            IntPtr error = Marshal.AllocHGlobal(64);
            Assert.Equal(0, JLinkArmImport.JLINKARM_ExecCommand("device = " + device, error, 64));
            Assert.Equal(-1, JLinkArmImport.JLINKARM_ExecCommand("device = none", error, 64));
            Assert.Equal("Unknown device", Marshal.PtrToStringAnsi(error));
            Marshal.FreeHGlobal(error);

            // After Reset the core is halted, Go sets it running and Halt stops it again; IsHalted
            // reports 1 or 0 to match.
            JLinkArmImport.JLINKARM_SetResetDelay(1);
            Assert.Equal(0, JLinkArmImport.JLINKARM_Reset());
            Assert.Equal(1, JLinkArmImport.JLINKARM_IsHalted());
            JLinkArmImport.JLINKARM_Go();
            Assert.Equal(0, JLinkArmImport.JLINKARM_IsHalted());
            Assert.Equal(0, JLinkArmImport.JLINKARM_Halt());
            JLinkArmImport.JLINKARM_SetTMS();
            JLinkArmImport.JLINKARM_ClrTCK();

            const uint ram = 0x20000000;
            // The writes cover ram, ram+2 to ram+3 and ram+4 to ram+7, and ram+1 is never written,
            // so the 8-byte read below checks byte 0 and bytes 2 to 7 only.
            Assert.Equal(0, JLinkArmImport.JLINKARM_WriteU8(ram, 0xA5));
            Assert.Equal(0, JLinkArmImport.JLINKARM_WriteU16(ram + 2, 0x1234));
            Assert.Equal(0, JLinkArmImport.JLINKARM_WriteU32(ram + 4, 0xDEADBEEF));
            // WriteMem returns the number of bytes written, 3, while the WriteU calls return 0.
            Assert.Equal(3, JLinkArmImport.JLINKARM_WriteMem(0x100, 3, new byte[] { 1, 2, 3 }));

            var bytes = new byte[8];
            Assert.Equal(0, JLinkArmImport.JLINKARM_ReadMem(ram, 8, bytes));
            Assert.Equal(0xA5, bytes[0]);
            // Values are stored little-endian: 0x1234 reads back as 0x34 0x12 and 0xDEADBEEF as
            // 0xEF 0xBE 0xAD 0xDE.
            Assert.Equal(new byte[] { 0x34, 0x12, 0xEF, 0xBE, 0xAD, 0xDE }, bytes.Skip(2).ToArray());
            var words = new uint[1];
            var halves = new ushort[1];
            var flash = new byte[3];
            var status = new byte[3];
            // The ReadMemU calls return the number of items read, 1 or 3, and get a status array
            // sized for the largest count, 3.
            Assert.Equal(1, JLinkArmImport.JLINKARM_ReadMemU32(ram + 4, 1, words, status));
            Assert.Equal(0xDEADBEEF, words[0]);
            Assert.Equal(1, JLinkArmImport.JLINKARM_ReadMemU16(ram + 2, 1, halves, status));
            Assert.Equal(0x1234, halves[0]);
            Assert.Equal(3, JLinkArmImport.JLINKARM_ReadMemU8(0x100, 3, flash, status));
            Assert.Equal(new byte[] { 1, 2, 3 }, flash);
            // Reading at 0x30000000 has to fail with -1.
            Assert.Equal(-1, JLinkArmImport.JLINKARM_ReadMem(0x30000000, 4, bytes));

            JLinkArmImport.JLINKARM_Close();
            Assert.Equal(0, JLinkArmImport.JLINKARM_IsConnected());
            // The library keeps its error text: it is read, not freed.
            Attach(serial, false);
            // With the probe detached, Open fails and returns this message as a pointer instead of
            // IntPtr.Zero.
            Assert.Equal("The selected emulator is not connected", Marshal.PtrToStringAnsi(JLinkArmImport.JLINKARM_Open()));
        }
        finally
        {
            // The probe is detached again here so that a failed assertion still removes it and its
            // image file.
            Attach(serial, false);
        }
    }

    [Fact]
    public void RegistryLookUpsFindTheJLinkLibraryAndThePortOfASerialNumber()
    {
        // The library file is empty; only its path is compared.
        string install = Path.Combine(Path.GetTempPath(), "jlink-install-test");
        Directory.CreateDirectory(install);
        File.WriteAllBytes(Path.Combine(install, "JLinkARM.dll"), new byte[0]);
        const string usb = @"SYSTEM\CurrentControlSet\Enum\USB\";
        try
        {
            using (var key = Registry.CurrentUser.CreateSubKey(@"Software\SEGGER\J-Link"))
            {
                key.SetValue("CurrentVersion", 45006, RegistryValueKind.DWord);
                key.SetValue("InstallPath", install + "\\", RegistryValueKind.String);
            }
            // Asking for version 45007, above the registered 45006, must not return this
            // installation, while the call without a version must return it.
            Assert.NotEqual(Path.Combine(install, "JLinkARM.dll"), AccessorMethods.GetJlinkArmLibraryPath(45007));
            Assert.Equal(Path.Combine(install, "JLinkARM.dll"), AccessorMethods.GetJlinkArmLibraryPath());

            // The device key is the serial number padded to twelve digits, so 600000321 becomes
            // 000600000321; its ParentIdPrefix names the key under MI_00 whose Device Parameters
            // hold PortName.
            using (var key = Registry.LocalMachine.CreateSubKey(usb + @"VID_1366&PID_1015\000600000321"))
            {
                key.SetValue("ParentIdPrefix", "7&3a1c2b&0");
            }
            using (var key = Registry.LocalMachine.CreateSubKey(usb + @"VID_1366&PID_1015&MI_00\7&3a1c2b&0&0000\Device Parameters"))
            {
                key.SetValue("PortName", "/dev/ttyACM7");
            }
            var comport = new SeggerComport();
            Assert.Equal("/dev/ttyACM7", comport.SerialNumberToComport("600000321"));
            // A serial that has no key maps to an empty string.
            Assert.Equal("", comport.SerialNumberToComport("600000322"));
        }
        finally
        {
            // With false as the second argument, DeleteSubKeyTree does not throw for an absent
            // key, so cleanup also works when setup stopped early.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\SEGGER", false);
            Registry.LocalMachine.DeleteSubKeyTree(usb + "VID_1366&PID_1015", false);
            Registry.LocalMachine.DeleteSubKeyTree(usb + "VID_1366&PID_1015&MI_00", false);
        }
    }

    [Fact]
    public void HciJLinkDriverFindsTheDevicesPortResetsItAndSpeaksHci()
    {
        using (var device = new VirtualDevice("central"))
        {
            string port = device.Port("central");
            var driver = new HciJLinkDriver(new UlpbtSerialPort());
            // Single fails unless the driver finds exactly one probe, whose Identifier is the
            // device's port and whose Description is DeviceSerial.
            HciDevice probe = driver.GetDevices().Single();
            Assert.Equal(port, probe.Identifier);
            Assert.Equal(DeviceSerial.ToString(), probe.Description);
            Assert.Equal(new[] { port }, driver.GetDevicesNames());

            driver.Open(port);
            try
            {
                // driver.Reset is called after Open and before the first HCI command.
                driver.Reset();
                var hci = new Hci(driver);
                Assert.NotNull(hci.HciReset());
                var address = (HciReadBdAddrEvent)hci.HciReadPublicDeviceAddress();
                // A BD address is six bytes long.
                Assert.Equal(6, address.BdAddress.Length);
            }
            finally
            {
                driver.Close();
            }
        }
    }

    [Fact]
    public void NrfjprogWrapperErasesAndProgramsTheDeviceAndRefusesABadChecksum()
    {
        using (new VirtualDevice("central"))
        {
            new HciJLinkDriver(new UlpbtSerialPort());
            NrfjprogWrapper nrfjprog = NrfjprogWrapper.GetInstance();
            nrfjprog.OpenNrfjprogDll();
            // OpenNrfjprogDll is called before OpenDll, and the finally block closes them in
            // reverse order.
            nrfjprog.OpenDll(AccessorMethods.GetJlinkArmLibraryPath(45007));
            try
            {
                Assert.Equal(new[] { DeviceSerial }, nrfjprog.EnumUsbEmuSerialNumbers());
                nrfjprog.SelectEmu(DeviceSerial);
                // Erased flash reads as all ones, 0xFFFFFFFF.
                nrfjprog.EraseAll();
                Assert.Equal(0xFFFFFFFF, nrfjprog.UncheckedReadU32(0x1000));
                nrfjprog.WriteAndVerifyHexFileFromPath(WriteHex("jlink-good.hex", GoodHex));
                // The 0x1000 record holds 00 to 0F, which read little-endian give 0x03020100; the
                // word at 0x1012 spans bytes 4C 4C 4F of the 0x1010 record and one erased byte at
                // 0x1015, giving 0xFF4F4C4C.
                Assert.Equal(0x03020100u, nrfjprog.UncheckedReadU32(0x1000));
                Assert.Equal(0xFF4F4C4Cu, nrfjprog.UncheckedReadU32(0x1012));

                // A bad checksum throws InvalidOperationException with the NrfjprogError name as
                // its message, and the flash keeps its earlier contents.
                var refused = Assert.Throws<InvalidOperationException>(() => nrfjprog.WriteAndVerifyHexFileFromPath(WriteHex("jlink-bad.hex", BadChecksumHex)));
                Assert.Equal(NrfjprogError.InvalidHexFile.ToString(), refused.Message);
                Assert.Equal(0x03020100u, nrfjprog.UncheckedReadU32(0x1000));
            }
            finally
            {
                nrfjprog.CloseDll();
                nrfjprog.CloseNrfjprogDll();
            }
        }
    }

    [Fact]
    public void FlashProgDialogProgramsAHexFileWithTheProgrammerProgram()
    {
        using (new VirtualDevice("central"))
        {
            Assert.Contains("Programming completed.", RunFlashProg(WriteHex("flash-good.hex", GoodHex)));
            // The image file is indexed by address: the five data bytes of the 0x1010 record sit
            // at offset 0x1010.
            byte[] image = File.ReadAllBytes(Path.Combine(Bus, DeviceSerial + ".img"));
            Assert.Equal(new byte[] { 0x48, 0x45, 0x4C, 0x4C, 0x4F }, image.Skip(0x1010).Take(5).ToArray());

            // A failed run must report failure and must not also report completion.
            string failed = RunFlashProg(WriteHex("flash-broken.hex", BadChecksumHex));
            Assert.Contains("Programming failed.", failed);
            Assert.DoesNotContain("Programming completed.", failed);
        }
    }

    /// <summary>
    /// Shows the dialog for the device's probe, clicks Program as a user would, and returns the output once it is done.
    /// </summary>
    static string RunFlashProg(string hexFile)
    {
        // ProgrammingAppPath points at the test assembly's folder, so FlashProgrammer.exe has to
        // be present there.
        using (var dialog = new frmFlashProg
        {
            ProgrammingAppPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FlashProgrammer.exe"),
            MainHexFile = hexFile,
            DeviceSerial = DeviceSerial.ToString()
        })
        {
            // Showing the form and calling DoEvents lets it process pending messages before its
            // controls are looked up and clicked.
            dialog.Show();
            Application.DoEvents();
            // Find searches child controls recursively, and Single fails if the name is missing or
            // appears twice.
            var program = (Button)dialog.Controls.Find("btnProgramFlash", true).Single();
            var output = (RichTextBox)dialog.Controls.Find("tbOutput", true).Single();
            program.PerformClick();
            // The button is disabled while programming runs, and the loop below takes its
            // re-enabling as the sign that the run is done.
            Assert.False(program.Enabled);
            // Polls every 20 ms for up to 30 seconds and pumps messages so that the dialog's
            // updates run; if time runs out, the output is returned as it stands.
            for (int waited = 0; !program.Enabled && waited < 30000; waited += 20)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            // A last DoEvents processes messages that were still pending when the button came
            // back, before the text is read.
            Application.DoEvents();
            dialog.Close();
            return output.Text;
        }
    }
}

// Stand-in for the external flash programming program that FlashProg.frmFlashProg runs (a command line tool over
// the nrfjprog library). It takes the dialog's arguments, either `-p "<hex>" -snr <serial>` (erase, program,
// reset) or `--snr <serial> --erase --program "<hex>" --rbp <level> --reset --jdll "<JLinkARM path>"`, and
// programs the hex file into the probe's target through the nrfjprog stand-in (stubs/native/nrfjprog.c), which
// checks the file (Intel HEX, checksums) and fills the target's memory image. Without --jdll the J-Link library
// is found through the registry, as a J-Link installation leaves it. It prints progress lines, and on failure
// a line with "ERROR" and "Programming failed." (exit code 1).
using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace FlashProgrammer
{
    static class Program
    {
        [DllImport("nrfjprog")] static extern uint open_dll([MarshalAs(UnmanagedType.LPWStr)] string jlinkArmDllPath, IntPtr logCallback, IntPtr errorCallback);
        [DllImport("nrfjprog")] static extern void close_dll();
        [DllImport("nrfjprog")] static extern uint enum_usb_emu_serial_numbers(uint[] serialNumbers, uint length, ref uint available);
        [DllImport("nrfjprog")] static extern uint select_emu(uint serialNumber, uint speedKHz);
        [DllImport("nrfjprog")] static extern uint erase_all();
        [DllImport("nrfjprog")] static extern uint write_and_verify_hex_file_from_path([MarshalAs(UnmanagedType.LPWStr)] string hexPath);
        [DllImport("nrfjprog")] static extern uint pin_reset();

        /// <summary>The library's error codes, in order from 0.</summary>
        static readonly string[] Codes =
        {
            "Success", "JlinkArmDllNotFound", "JlinkArmDllCouldNotBeOpened", "JlinkArmDllNotOpen", "EmulatorCouldNotBeOpened",
            "OutOfMemory", "ExecCommandError", "CouldNotConnect", "JlinkArmDllError", "NrfjprogDllError", "InvalidOperation",
            "InvalidParameter", "MemoryProtectionError", "InvalidHexFile", "HexFileMergeError", "FileIoError",
            "VerificationFailedError", "InvalidFicrError", "NotAllowedByNvmcError"
        };

        class Failure : Exception
        {
            public Failure(string message) : base(message) { }
        }

        static int Main(string[] args)
        {
            try
            {
                Run(args);
                return 0;
            }
            catch (Failure e)
            {
                Console.WriteLine("ERROR: " + e.Message);
                Console.WriteLine("Programming failed.");
                return 1;
            }
        }

        static void Check(uint status, string step)
        {
            if (status != 0)
            {
                throw new Failure(string.Format("{0}: {1} ({2})", step, status < Codes.Length ? Codes[status] : "unknown", status));
            }
        }

        static void Run(string[] args)
        {
            string hex = null, jdll = null, serialText = null;
            bool erase = false, reset = false;
            for (int i = 0; i < args.Length; i++)
            {
                string value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "-p": hex = value; erase = reset = true; i++; break;
                    case "--program": hex = value; i++; break;
                    case "-snr": case "--snr": serialText = value; i++; break;
                    case "--jdll": jdll = value; i++; break;
                    // The level after --rbp is skipped and no readback protection is applied in
                    // this stub, unlike nrfjprog, which sets the target's readback protection to
                    // the given level.
                    case "--rbp": i++; break;
                    case "--erase": erase = true; break;
                    case "--reset": reset = true; break;
                    default: throw new Failure("unknown argument " + args[i]);
                }
            }
            if (hex == null)
            {
                throw new Failure("no hex file given");
            }
            if (!File.Exists(hex))
            {
                throw new Failure("hex file not found: " + hex);
            }
            Console.WriteLine("Reading {0}: {1} lines, {2} bytes", Path.GetFileName(hex), File.ReadAllLines(hex).Length, new FileInfo(hex).Length);

            jdll = jdll ?? JLinkLibraryFromRegistry();
            Check(open_dll(jdll, IntPtr.Zero, IntPtr.Zero), "opening the J-Link library " + jdll);
            try
            {
                uint serial;
                if (serialText == null)
                {
                    uint available = 0;
                    var serials = new uint[8];
                    Check(enum_usb_emu_serial_numbers(serials, (uint)serials.Length, ref available), "listing probes");
                    if (available != 1)
                    {
                        throw new Failure(string.Format("{0} probes attached; give one with -snr", available));
                    }
                    serial = serials[0];
                }
                else if (!uint.TryParse(serialText, out serial))
                {
                    throw new Failure("not a serial number: " + serialText);
                }
                Check(select_emu(serial, 2000), "connecting to probe " + serial);
                Console.WriteLine("Connected to probe {0}", serial);
                if (erase)
                {
                    Console.WriteLine("Erasing the flash...");
                    Check(erase_all(), "erasing");
                }
                Console.WriteLine("Programming and verifying {0}...", Path.GetFileName(hex));
                Check(write_and_verify_hex_file_from_path(Path.GetFullPath(hex)), "programming");
                Console.WriteLine("Verified.");
                if (reset)
                {
                    Check(pin_reset(), "resetting");
                    Console.WriteLine("Device reset.");
                }
            }
            finally
            {
                close_dll();
            }
        }

        static string JLinkLibraryFromRegistry()
        {
            foreach (RegistryKey hive in new[] { Registry.CurrentUser, Registry.LocalMachine })
            {
                using (RegistryKey key = hive.OpenSubKey(@"Software\SEGGER\J-Link"))
                {
                    string installPath = key == null ? null : key.GetValue("InstallPath") as string;
                    if (installPath != null)
                    {
                        return Path.Combine(installPath, "JLinkARM.dll");
                    }
                }
            }
            throw new Failure("no J-Link installation found");
        }
    }
}

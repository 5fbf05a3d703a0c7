using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using hci_coder;
using Ulpbt;
using Xunit;

/// <summary>
/// The stand-in device (stubs/device) run for a test: <c>new VirtualDevice("a", "b")</c> starts it with those hosts,
/// <see cref="Port"/> gives a host's serial port, <see cref="Send"/> writes a line to its standard input,
/// <see cref="WaitFor"/> waits for a line of its output, and Dispose ends it.
/// </summary>
public sealed class VirtualDevice : IDisposable
{
    readonly Process process;
    readonly Dictionary<string, string> ports = new Dictionary<string, string>();
    readonly List<string> output = new List<string>();

    /// <param name="args">Host names, optionally after "--data FILE".</param>
    public VirtualDevice(params string[] args)
    {
        process = Process.Start(new ProcessStartInfo("mono", "VirtualController.exe " + string.Join(" ", args))
        {
            WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
            UseShellExecute = false,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
        });
        for (string line; (line = process.StandardOutput.ReadLine()) != "ready";)
        {
            ports[line.Split(' ')[0]] = line.Split(' ')[1];
        }
        new Thread(() =>
        {
            for (string line; (line = process.StandardOutput.ReadLine()) != null;)
            {
                lock (output)
                {
                    output.Add(line);
                    Monitor.PulseAll(output);
                }
            }
        }) { IsBackground = true }.Start();
    }

    /// <summary>The head of a data file: the peripheral Sensor and its GAP service; callers add the rest.</summary>
    internal const string SensorHead = @"
peripheral Sensor
address C0:00:00:00:00:01 random
adv 02 01 06
io 3
service 1800
char 2A00 read ""A device name longer than one ATT read""
";

    /// <summary>Starts the device with the host "central" and the peripherals of <paramref name="data"/> (a data file's text).</summary>
    internal static VirtualDevice Central(string data)
    {
        string file = Path.GetTempFileName();
        File.WriteAllText(file, data);
        try
        {
            return new VirtualDevice("--data", file, "central");
        }
        finally
        {
            File.Delete(file);
        }
    }

    public string Port(string host)
    {
        return ports[host];
    }

    public void Send(string line)
    {
        process.StandardInput.WriteLine(line);
    }

    /// <summary>Waits for an output line that starts with <paramref name="start"/>, takes it and returns it (null after the timeout).</summary>
    public string WaitFor(string start, int ms = 5000)
    {
        var clock = Stopwatch.StartNew();
        lock (output)
        {
            string line;
            while ((line = output.FirstOrDefault(l => l.StartsWith(start))) == null && clock.ElapsedMilliseconds < ms)
            {
                Monitor.Wait(output, 100);
            }
            output.Remove(line);
            return line;
        }
    }

    public void Dispose()
    {
        process.Kill();
        process.WaitForExit();
    }
}

/// <summary>HCI over a serial port: HciH4Driver over UlpbtSerialPort, then Hci, against the stand-in device.</summary>
public class DeviceHciTests : IDisposable
{
    readonly VirtualDevice device = new VirtualDevice("central");
    readonly HciH4Driver driver = new HciH4Driver(new UlpbtSerialPort { BaudRate = 1000000 });
    readonly Hci hci;

    public DeviceHciTests()
    {
        try
        {
            Assert.Contains(device.Port("central"), driver.GetDevicesNames());
            driver.Open(device.Port("central"));
        }
        catch
        {
            device.Dispose();
            throw;
        }
        hci = new Hci(driver);
    }

    public void Dispose()
    {
        driver.Close();
        device.Dispose();
    }

    [Fact]
    public void ResetAndReadBdAddr()
    {
        hci.HciReset();
        var address = (HciReadBdAddrEvent)hci.HciReadPublicDeviceAddress();
        Assert.Equal(new byte[] { 0x01, 0x53, 0x00, 0x5E, 0x00, 0x00 }, address.BdAddress);
    }

    [Fact]
    public void ScanningReportsThePeripheralsWithNamesAndScanResponses()
    {
        var reports = new List<HciAdvPacketReportEvent>();
        HciEventHandler collect = (sender, interrupt, packet, evt, data) =>
        {
            if (evt is HciAdvPacketReportEvent report)
            {
                lock (reports)
                {
                    reports.Add(report);
                }
            }
        };
        driver.HciEvent += collect;
        hci.HciSetScanParameters(true, 0, 100, 50, 0);
        hci.HciWriteScanMode(true);
        Thread.Sleep(500);
        hci.HciWriteScanMode(false);
        driver.HciEvent -= collect;

        lock (reports)
        {
            var names = reports.SelectMany(r => r.GetAdvPacketData(0)).OfType<AdvLocalName>().Select(n => n.GetLocalName());
            Assert.Subset(new HashSet<string>(names), new HashSet<string> { "Sensor", "Lock", "Keypad" });
            HciAdvPacketReportEvent lockResponse = reports.First(r => r.GetEventType(0) == btle_report_event_type_t.SCAN_RESPONSE
                                                                      && r.GetDeviceAddress(0).ToString() == "00005E0053F1");
            Assert.Equal(btle_address_type_t.PUBLIC, lockResponse.GetAddressType(0));
            Assert.Equal(new byte[] { 0x03, 0x19, 0xC0, 0x03 }, lockResponse.GetData(0));
            Assert.Equal(-60, lockResponse.GetRssi(0));
        }
    }

    [Fact]
    public void CreateConnectionThenDisconnect()
    {
        hci.HciCreateLLConnection(0x10, 0x10, 0, 1, WbDeviceAddress.Parse("C00000000001"), 0, 24, 40, 0, 400, 0, 0, 0);
        var created = (HciLLConnectionCreatedEvent)hci.WaitForEvent(btle_event_code_t.BTLE_EVT_CODE_LE_CONNECTION_COMPLETE);
        Assert.Equal(btle_status_codes_t.BTLE_NO_ERROR, created.GetStatus());
        Assert.Equal("C00000000001", created.GetPeerAddress().ToString());
        Assert.NotNull(device.WaitFor("Sensor connected"));

        hci.HciTerminateLLConnection(created.GetConnectionID());
        var terminated = (HciLLConnectionTerminationEvent)hci.WaitForEvent(btle_event_code_t.BTLE_EVT_CODE_DISCONNECTION_COMPLETE);
        Assert.Equal(created.GetConnectionID(), terminated.GetConnectionID());
        Assert.Equal(btle_status_codes_t.BTLE_HCI_ERR_CONN_TERM_LOCAL_HOST, terminated.GetReason());
        Assert.Equal("Sensor disconnected 0x16", device.WaitFor("Sensor disconnected"));
    }

    [Fact]
    public void LeEncryptGivesTheSpecificationSample()
    {
        // Core specification, Vol 6 Part C, 1 "Encrypt Command"; values most significant octet first.
        byte[] key = { 0x4C, 0x68, 0x38, 0x41, 0x39, 0xF5, 0x74, 0xD8, 0x36, 0xBC, 0xF3, 0x4E, 0x9D, 0xFB, 0x01, 0xBF };
        byte[] plaintext = { 0x02, 0x13, 0x24, 0x35, 0x46, 0x57, 0x68, 0x79, 0xAC, 0xBD, 0xCE, 0xDF, 0xE0, 0xF1, 0x02, 0x13 };
        var encrypted = (HciLeEncryptEvent)hci.HciEncrypt(key, plaintext);
        byte[] expected = { 0x99, 0xAD, 0x1B, 0x52, 0x26, 0xA3, 0x7E, 0x3E, 0x05, 0x8E, 0x3B, 0x8E, 0x27, 0xC2, 0xC6, 0x66 };
        Assert.Equal(Enumerable.Reverse(expected), encrypted.GetEncryptedData());
    }

    [Fact]
    public void ControllerErrorStatusIsReported()
    {
        // Scanning filter policy 2 is not defined for LE Set Scan Parameters: Invalid HCI Command Parameters.
        var error = Assert.Throws<InvalidOperationException>(() => hci.HciSetScanParameters(true, 0, 100, 50, 2));
        Assert.Equal("Received error: " + (btle_status_codes_t)0x12, error.Message);
    }
}

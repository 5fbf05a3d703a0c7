/*
 * Drives MasterEmulator against a VirtualDevice named central, with a fresh pair for each test.
 * xUnit constructs the class for each test and calls Dispose afterwards, which closes the emulator
 * before ending the device. Emulator events are awaited by pulsing Run in RunUntil, which fails
 * after five seconds. ExpectDeviceLine waits for a line the device prints, to confirm what reached
 * the peer, and Send injects requests from a peripheral.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Obnodor;
using Xunit;

/// <summary>
/// MasterEmulator as its users call it, so through the IronPython binding of its engine, against the stand-in
/// device: one host, the J-Link probe 681000001, and the peripherals of stubs/device/peripherals.txt.
/// </summary>
public class MasterEmulatorTests : IDisposable
{
    /// <summary>
    /// Serial is internal so that other test classes can open the same probe.
    /// </summary>
    internal const string Serial = "681000001";
    /// <summary>
    /// Sensor is a random-type address, and discovery has to report it with that same type.
    /// </summary>
    static readonly BtDeviceAddress Sensor = new BtDeviceAddress("C00000000001", BtDeviceAddressType.Random);
    readonly VirtualDevice device = new VirtualDevice("central");
    readonly MasterEmulator emulator = new MasterEmulator();

    public void Dispose()
    {
        Close(emulator, device);
    }

    /// <summary>
    /// Closes the emulator, then ends the device.
    /// </summary>
    internal static void Close(MasterEmulator emulator, VirtualDevice device)
    {
        // The device is disposed in finally even if emulator.Close throws, so it does not stay
        // running into the next test.
        try
        {
            emulator.Close();
        }
        finally
        {
            device.Dispose();
        }
    }

    /// <summary>
    /// Pulses Run, as a user's thread does, until the condition holds.
    /// </summary>
    internal static void RunUntil(MasterEmulator emulator, Func<bool> condition)
    {
        var stopwatch = Stopwatch.StartNew();
        // The condition is checked before each Run, so a condition that is already true returns
        // without calling Run.
        while (!condition())
        {
            Assert.True(stopwatch.ElapsedMilliseconds < 5000, "timed out");
            emulator.Run();
            Thread.Sleep(1);
        }
    }

    void ExpectDeviceLine(string expected)
    {
        Assert.Equal(expected, device.WaitFor(expected));
    }

    [Fact]
    public void ConstructionBindsTheEngineAndDiscoveryBeforeOpenThrows()
    {
        Assert.False(emulator.IsOpen);
        // Discovery before Open has to throw, and any exception type is accepted.
        Assert.ThrowsAny<Exception>(() => emulator.DiscoverDevices(1));

        // A longer file left in the temp folder is replaced whole by the engine.
        var name = typeof(MasterEmulator).Assembly.GetName();
        // The engine file sits in a temp subfolder named from the assembly's name, processor
        // architecture and version.
        string engine = Path.Combine(Path.GetTempPath(), string.Format("{0}.{1}.{2}", name.Name, name.ProcessorArchitecture, name.Version), "emulatorlibs.dll");
        File.AppendAllText(engine, "trailing bytes of an older build");
        // Construction alone writes the file, and Close follows at once; the length then has to
        // equal the embedded resource's length, so the appended text is gone.
        new MasterEmulator().Close();
        Assert.Equal(typeof(MasterEmulator).Assembly.GetManifestResourceStream("Obnodor.emulatorlibs.dll").Length, new FileInfo(engine).Length);
    }

    [Fact]
    public void OpeningAnUnknownSerialNumberFails()
    {
        // EnumerateUsb lists the serial without opening it, while an unknown serial fails to open
        // and leaves IsOpen false.
        Assert.Contains(Serial, emulator.EnumerateUsb());
        Assert.ThrowsAny<Exception>(() => emulator.Open("123456789"));
        Assert.False(emulator.IsOpen);
    }

    [Fact]
    public void DiscoveryFindsThePeripheralsWithNamesAndAddressTypes()
    {
        var events = new List<BtDevice>();
        emulator.DeviceDiscovered += (sender, e) => events.Add(e.Value);
        emulator.Open(Serial);
        emulator.SetBDAddress(new BtDeviceAddress("00005E0053AA"));
        Assert.Equal("00005E0053AA", emulator.ReadBDAddress().Value);

        // DiscoverDevices returns the collection after it blocks, and the DeviceDiscovered events
        // are then awaited through Run, one for each returned device.
        Collection<BtDevice> devices = emulator.DiscoverDevices(1);
        BtDevice sensor = devices.Single(d => d.DeviceAddress == Sensor);
        Assert.Equal(BtDeviceAddressType.Random, sensor.DeviceAddress.AddressType);
        Assert.Equal("Sensor", sensor.DeviceInfo[DeviceInfoType.LocalName]);
        // The lock is found by its address value and is public-type, unlike Sensor.
        BtDevice lockDevice = devices.Single(d => d.DeviceAddress.Value == "00005E0053F1");
        Assert.Equal(BtDeviceAddressType.Public, lockDevice.DeviceAddress.AddressType);
        Assert.Equal("Lock", lockDevice.DeviceInfo[DeviceInfoType.LocalName]);
        Assert.False(emulator.IsDeviceDiscoveryOngoing);
        RunUntil(emulator, () => events.Count == devices.Count);
    }

    [Fact]
    public void ConnectUpdateRssiChannelMapAndDisconnectWithEventsAndLog()
    {
        var log = new List<string>();
        int connected = 0;
        var reasons = new List<DisconnectReason>();
        emulator.LogMessage += (sender, e) => log.Add(e.Value);
        emulator.Connected += (sender, e) => connected++;
        emulator.Disconnected += (sender, e) => reasons.Add(e.Value);
        emulator.LogVerbosity = Verbosity.Medium;
        emulator.Open(Serial);

        // Connect returns true, the device prints its confirmation, and the Connected event is
        // then awaited through Run.
        Assert.True(emulator.Connect(Sensor));
        ExpectDeviceLine("Sensor connected");
        RunUntil(emulator, () => connected == 1);
        Assert.True(emulator.IsConnected);
        // The device receives 40 and 400: 50 ms / 1.25 ms = 40 interval units and 4000 ms / 10 ms
        // = 400 timeout units, with a latency of 0.
        var parameters = new BtConnectionParameters { ConnectionIntervalMs = 50, SupervisionTimeoutMs = 4000 };
        Assert.True(emulator.UpdateConnectionParameters(parameters));
        ExpectDeviceLine("Sensor updated 40 0 400");
        Assert.Equal(-45, emulator.ReadRssi());
        // 0x1F000000FF sets thirteen channel bits (0 to 7 and 32 to 36) and is accepted, while
        // 0x01 sets a single bit and throws.
        Assert.True(emulator.UpdateChannelMap(0x1F000000FF));
        Assert.ThrowsAny<Exception>(() => emulator.UpdateChannelMap(0x01));

        Assert.True(emulator.Disconnect());
        // The device prints reason 0x16, which the emulator reports as
        // ConnectionTerminatedByLocalHost.
        ExpectDeviceLine("Sensor disconnected 0x16");
        RunUntil(emulator, () => reasons.Count == 1);
        Assert.Equal(DisconnectReason.ConnectionTerminatedByLocalHost, reasons[0]);
        Assert.False(emulator.IsConnected);
        // A second Disconnect with no link returns false.
        Assert.False(emulator.Disconnect());
        // The log writes the peer address with a 0x prefix, and the line is awaited through Run
        // before the log file is checked.
        RunUntil(emulator, () => log.Any(line => line.Contains("Connected to 0xC00000000001")));

        // The path is taken before Close, and the file still holds the line after Close.
        string logFile = emulator.GetLogFilePath();
        emulator.Close();
        Assert.Contains("Connected to 0xC00000000001", File.ReadAllText(logFile));
    }

    [Fact]
    public void PeerConnectionUpdateRequestRaisesTheEventAndTheResponseReachesThePeer()
    {
        var requests = new List<ConnectionUpdateRequestEventArgs>();
        emulator.ConnectionUpdateRequest += (sender, e) => requests.Add(e);
        emulator.Open(Serial);
        Assert.True(emulator.Connect(Sensor));

        // The device sends a minimum of 24, a maximum of 40, a latency of 0 and a timeout of 400
        // units, and the event converts them: 24 × 1.25 = 30 ms, 40 × 1.25 = 50 ms, 400 × 10 =
        // 4000 ms.
        device.Send("connparam Sensor 24 40 0 400");
        RunUntil(emulator, () => requests.Count == 1);
        Assert.Equal(30.0, requests[0].ConnectionIntervalMinMs);
        Assert.Equal(50.0, requests[0].ConnectionIntervalMaxMs);
        Assert.Equal(0, requests[0].SlaveLatency);
        Assert.Equal(4000.0, requests[0].ConnectionSupervisionTimeoutMs);
        // The response is matched to its request through Identifier, and rejecting it makes the
        // device print the rejected line.
        emulator.SendConnectionUpdateResponse(requests[0].Identifier, ConnectionUpdateResponse.Rejected);
        ExpectDeviceLine("Sensor connparam rejected");
    }
}

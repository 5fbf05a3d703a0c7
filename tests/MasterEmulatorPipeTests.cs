/*
 * Tests drive MasterEmulator against a VirtualDevice central whose peripheral database is the
 * SensorHead text followed by one custom 128-bit service. Each test either reads the peer's
 * database, or defines local services and pipes, connects, and exchanges traffic. Setup calls must
 * come before OpenAndConnect. The device is scripted with text commands through Send, and its
 * replies are matched with WaitFor. Pipe events raised by the emulator are collected in two lists,
 * and RunUntil pumps the emulator until a list reaches the expected count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Obnodor;
using Xunit;
using static MasterEmulatorTests;

/// <summary>
/// MasterEmulator's local services, pipes and data, through the IronPython binding of its engine, against a
/// simulated peripheral of the stand-in device with a 128-bit service whose UUID has the top bit set.
/// </summary>
public class MasterEmulatorPipeTests : IDisposable
{
    /// <summary>
    /// Text definition of the peer's extra service: one characteristic with read, write and
    /// write-without-response properties and initial value "hello", and one notify-only
    /// characteristic with initial value 00.
    /// </summary>
    const string Peripherals = VirtualDevice.SensorHead + @"service F3A10001-5C2E-4D8B-9E77-1A2B3C4D5E6F
char F3A10002-5C2E-4D8B-9E77-1A2B3C4D5E6F read,write,writenoresp ""hello""
char F3A10003-5C2E-4D8B-9E77-1A2B3C4D5E6F notify 00
";
    /// <summary>
    /// Format for the custom UUIDs, with four hex digits filled into the first group; "0002" yields
    /// F3A10002-5C2E-4D8B-9E77-1A2B3C4D5E6F.
    /// </summary>
    const string Custom = "F3A1{0}-5C2E-4D8B-9E77-1A2B3C4D5E6F";
    static readonly BtDeviceAddress Sensor = new BtDeviceAddress("C00000000001", BtDeviceAddressType.Random);
    readonly VirtualDevice device = VirtualDevice.Central(Peripherals);
    readonly MasterEmulator emulator = new MasterEmulator();
    /// <summary>
    /// Filled by the handlers attached in the constructor, so each test can count and inspect the
    /// events raised while RunUntil pumps the emulator.
    /// </summary>
    readonly List<PipeErrorEventArgs> errors = new List<PipeErrorEventArgs>();
    readonly List<PipeDataEventArgs> received = new List<PipeDataEventArgs>();

    public MasterEmulatorPipeTests()
    {
        emulator.PipeError += (sender, e) => errors.Add(e);
        emulator.DataReceived += (sender, e) => received.Add(e);
    }

    public void Dispose()
    {
        // Closes both the emulator and the device after every test, including tests that fail
        // partway.
        Close(emulator, device);
    }

    void OpenAndConnect()
    {
        emulator.Open(Serial);
        Assert.True(emulator.Connect(Sensor));
    }

    static byte[] Ascii(string s)
    {
        return Encoding.ASCII.GetBytes(s);
    }

    [Fact]
    public void DiscoverServicesReturnsEveryAttributeWith16And128BitUuids()
    {
        // The listener is attached to a static event, so finally detaches it; otherwise it would
        // keep receiving responses in later tests.
        List<Ulpbt.GattServiceGroup> services = null;
        Ulpbt.GattResponseDelegate listener = (payload, category) =>
        {
            if (category == Ulpbt.GattResponse.ResponseCategory.ServiceDiscoveryResponse)
            {
                services = (List<Ulpbt.GattServiceGroup>)payload;
            }
        };
        Ulpbt.GattResponse.GattResponseEvent += listener;
        try
        {
            OpenAndConnect();
            List<AttributeEntry> attributes = emulator.DiscoverServices().ToList();
            // Handles 1 to 9 hold the SensorHead's Generic Access service (service at 1,
            // declaration at 2, device name at 3), then the custom service at 4, declaration and
            // value pairs at 5/6 and 7/8, and the notify descriptor at 9.
            Assert.Equal(Enumerable.Range(1, 9), attributes.Select(a => a.Handle));
            Assert.Equal(new[] { 0x2800, 0x2803, 0x2A00, 0x2800, 0x2803 }, attributes.Take(5).Select(a => a.Uuid.Uuid16bit));
            Assert.Equal(Ascii("A device name longer than one ATT read"), attributes[2].Data);
            // A service declaration's value is the service UUID itself, here as 128-bit bytes.
            Assert.Equal(new Ulpbt.BtUuid(string.Format(Custom, "0001")).Uuid128bit, attributes[3].Data);
            Assert.Equal(string.Format(Custom, "0002").Replace("-", ""), attributes[5].Uuid.Uuid128bitHexString);
            Assert.Equal(Ascii("hello"), attributes[5].Data);
            Assert.Equal(0x2902, attributes[8].Uuid.Uuid16bit);
            // attributes[8] is handle 9; its 0x2902 descriptor starts at 0000, so notifications
            // are off until a pipe opens them.
            Assert.Equal(new byte[] { 0, 0 }, attributes[8].Data);
            Assert.Equal(new ushort[] { 1, 4 }, services.Select(s => s.Handle));
            Assert.Equal(new ushort[] { 6, 8 }, services[1].GetCharacteristicGroups().Select(c => c.CharacteristicHandle));
        }
        finally
        {
            Ulpbt.GattResponse.GattResponseEvent -= listener;
        }
    }

    [Fact]
    public void PipesFindThePeersCharacteristicsAndCarryData()
    {
        // Each SetupAssignPipe call binds a pipe to the characteristic defined just before it. So
        // tx, txAck and request all use 0002, which is why both sends below land on handle 0006.
        emulator.SetupAddService(new BtUuid(string.Format(Custom, "0001")), PipeStore.Remote);
        emulator.SetupAddCharacteristicDefinition(new BtUuid(string.Format(Custom, "0002")), 20, new byte[0]);
        int tx = emulator.SetupAssignPipe(PipeType.TxSingle);
        int txAck = emulator.SetupAssignPipe(PipeType.TxAck);
        int request = emulator.SetupAssignPipe(PipeType.Request);
        emulator.SetupAddCharacteristicDefinition(new BtUuid(string.Format(Custom, "0003")), 20, new byte[0]);
        int rx = emulator.SetupAssignPipe(PipeType.Rx);
        emulator.SetupAddService(new BtUuid(0x1800), PipeStore.Remote);
        emulator.SetupAddCharacteristicDefinition(new BtUuid(0x2A00), 20, new byte[0]);
        int name = emulator.SetupAssignPipe(PipeType.Request);
        // 0x2A99 is absent from the peer, so this pipe cannot be found.
        emulator.SetupAddCharacteristicDefinition(new BtUuid(0x2A99), 20, new byte[0]);
        int missing = emulator.SetupAssignPipe(PipeType.Request);
        OpenAndConnect();

        // Discovery reports false because the 0x2A99 pipe is missing; its AttributeNotFound error
        // is the first entry expected in errors.
        Assert.False(emulator.DiscoverPipes());
        Assert.Equal(CharacteristicProperties.Notify, emulator.GetCharacteristicProperties(rx));
        // Opening the Rx pipe writes 0100 to the descriptor at handle 9, which enables
        // notifications; only after that is the peer's notify of 2A delivered through
        // DataReceived.
        emulator.OpenRemotePipe(rx);
        Assert.NotNull(device.WaitFor("Sensor wrote 0009 0100"));
        device.Send("notify Sensor " + string.Format(Custom, "0003") + " 2A");
        RunUntil(emulator, () => received.Count == 1);
        Assert.Equal(rx, received[0].PipeNumber);
        Assert.Equal(new byte[] { 0x2A }, received[0].PipeData);

        Assert.True(emulator.SendData(tx, Ascii("ab")));
        Assert.NotNull(device.WaitFor("Sensor wrote 0006 6162"));
        Assert.True(emulator.SendData(txAck, Ascii("world")));
        Assert.NotNull(device.WaitFor("Sensor wrote 0006 776F726C64"));
        // Reads back "world" because the txAck write just before replaced the initial "hello" in
        // the same characteristic.
        Assert.Equal(Ascii("world"), emulator.RequestData(request));
        // The device name is longer than one ATT read, so only the long read returns all of it.
        Assert.Equal(Ascii("A device name longer than one ATT read"), emulator.RequestLongData(name));
        // A long read of the short five-byte value returns an empty array and queues the
        // AttributeNotLong error.
        Assert.Empty(emulator.RequestLongData(request));
        Assert.False(emulator.SendData(99, Ascii("x")));
        // Errors are raised while the emulator runs, so the test pumps it until all three arrive.
        // They come in the order they were caused: discovery, long read, then the unknown pipe 99.
        RunUntil(emulator, () => errors.Count == 3);
        Assert.Equal(new[] { missing, request, 99 }, errors.Select(e => e.PipeNumber));
        Assert.Equal(new[] { PipeErrorCode.AttributeNotFound, PipeErrorCode.AttributeNotLong, PipeErrorCode.InvalidHandle }, errors.Select(e => e.ErrorCode).ToArray());
    }

    [Fact]
    public void PeerReadsAndWritesOfLocalPipesReachTheHandlers()
    {
        // The local database starts at handle 1, so this service is handle 1, the 2A19 declaration
        // is 2, and its value is 3; that value handle is the 0003 in the device's read reply.
        emulator.SetupAddService(new BtUuid(0x180F), PipeStore.Local);
        emulator.SetupAddCharacteristicDefinition(new BtUuid(0x2A19), 1, new byte[] { 0x64 });
        emulator.SetupAssignPipe(PipeType.Request);
        emulator.SetupAddCharacteristicDefinition(new BtUuid(0x2A06), 1, new byte[] { 0 });
        int alert = emulator.SetupAssignPipe(PipeType.RxAck);
        var requested = new List<byte[]>();
        // On the first peer read, the handler sees the stored value 0x64, replaces it with 0x55
        // and lets it through. On the second read it rejects with InsufficientAuthorization, which
        // the peer sees as error 0x08.
        emulator.DataRequested += (sender, e) =>
        {
            requested.Add(e.PipeData);
            e.PipeData = new byte[] { 0x55 };
            e.RejectDataRequest = requested.Count > 1;
            e.ErrorCode = requested.Count > 1 ? PipeErrorCode.InsufficientAuthorization : PipeErrorCode.None;
        };
        OpenAndConnect();

        device.Send("read Sensor 2A19");
        Assert.Equal("Sensor read 2A19 0003 55", device.WaitFor("Sensor read 2A19"));
        device.Send("read Sensor 2A19");
        Assert.Equal("Sensor read 2A19 error 0x08", device.WaitFor("Sensor read 2A19"));
        Assert.Equal(new byte[] { 0x64 }, requested[0]);

        device.Send("write Sensor 2A06 02");
        // The RxAck write is held until the host answers it. SendDataAck lets the peer see ok,
        // while SendDataNack passes its code 0x80 through as the peer's error.
        RunUntil(emulator, () => received.Count == 1);
        Assert.Equal(alert, received[0].PipeNumber);
        emulator.SendDataAck(alert);
        Assert.Equal("Sensor write 2A06 ok", device.WaitFor("Sensor write 2A06"));
        device.Send("write Sensor 2A06 03");
        RunUntil(emulator, () => received.Count == 2);
        emulator.SendDataNack(alert, 0x80);
        Assert.Equal("Sensor write 2A06 error 0x80", device.WaitFor("Sensor write 2A06"));
    }

    [Fact]
    public void FindInformationKeepsToOneUuidSizeSoThePeerWritesA128BitRxPipe()
    {
        string local = "3E5D04{0}-8F2C-4B7A-9A1E-0C5A1B2C3D4E";
        emulator.SetupAddService(new BtUuid(string.Format(local, "01")), PipeStore.Local);
        emulator.SetupAddCharacteristicDefinition(new BtUuid(string.Format(local, "02")), 3, new byte[0]);
        int rx = emulator.SetupAssignPipe(PipeType.Rx);
        OpenAndConnect();

        // The peer addresses the local characteristic only by its 128-bit UUID, so this write
        // succeeds only if the emulator lets the peer find that UUID.
        device.Send("write Sensor " + string.Format(local, "02") + " CAFE01");
        Assert.Equal("Sensor write " + string.Format(local, "02") + " ok", device.WaitFor("Sensor write"));
        RunUntil(emulator, () => received.Count == 1);
        Assert.Equal(rx, received[0].PipeNumber);
        Assert.Equal(new byte[] { 0xCA, 0xFE, 0x01 }, received[0].PipeData);
    }

    [Fact]
    public void PeerWritesOnlyReceivingPipesAndConfigurations()
    {
        emulator.SetupAddService(new BtUuid(0xFFF0), PipeStore.Local);
        emulator.SetupAddCharacteristicDefinition(new BtUuid(0xFFF5), 1, new byte[] { 0x11 });
        int set = emulator.SetupAssignPipe(PipeType.Set);
        emulator.SetupAddCharacteristicDefinition(new BtUuid(0xFFF1), 1, new byte[] { 0 });
        // The descriptor attaches to FFF1, the characteristic defined just before it, and the
        // TxSingle pipe after it is also on FFF1.
        emulator.SetupAddCharacteristicDescriptor(new BtUuid(0x2902), 2, new byte[] { 0, 0 });
        emulator.SetupAssignPipe(PipeType.TxSingle);
        OpenAndConnect();

        device.Send("write Sensor FFF5 99");
        // A Set pipe is not a receiving pipe, so a peer write to it is refused with 0x03; the same
        // happens to a write to the service declaration.
        Assert.Equal("Sensor write FFF5 error 0x03", device.WaitFor("Sensor write FFF5"));
        device.Send("write Sensor 2800 F1FF");
        Assert.Equal("Sensor write 2800 error 0x03", device.WaitFor("Sensor write 2800"));
        device.Send("write Sensor 2902 0100");
        Assert.Equal("Sensor write 2902 ok", device.WaitFor("Sensor write 2902"));
        device.Send("read Sensor FFF5");
        Assert.Equal("Sensor read FFF5 0003 11", device.WaitFor("Sensor read FFF5"));
        // SetLocalData changes what later peer reads return, from the setup value 11 to 22.
        emulator.SetLocalData(set, new byte[] { 0x22 });
        device.Send("read Sensor FFF5");
        Assert.Equal("Sensor read FFF5 0003 22", device.WaitFor("Sensor read FFF5"));
    }
}

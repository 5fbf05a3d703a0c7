/*
 * Runs the Bluetooth stack above HCI against simulated peripherals, from the raw HCI event queue
 * up to GATT and pairing. Link opens the central's serial port, resets the controller and reads
 * its buffer size and public address. Each Connect then stacks L2cap, AttEngine and Gatt on the
 * new connection handle. Tests drive the peer by sending text commands to the device and waiting
 * for the lines it reports back. One AttDb lives for the whole Link, so rows added before Connect
 * are served by every engine built later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using hci_coder;
using Ulpbt;
using Xunit;

/// <summary>
/// The stack above HCI (HciDataController, L2cap, AttEngine with AttDb and SduTimer, Gatt, SmpCentral), built as an
/// application builds it, against simulated peripherals of the stand-in device (stubs/device).
/// </summary>
public class StackTests
{
    /// <summary>
    /// The Lock peripheral requires MITM protection and has passkey 123456, which the pairing test
    /// types in once correctly and once wrongly.
    /// </summary>
    const string Peripherals = VirtualDevice.SensorHead + @"service 3E5D0001-8F2C-4B7A-9A1E-0C5A1B2C3D4E
char 3E5D0002-8F2C-4B7A-9A1E-0C5A1B2C3D4E read,write ""hello""
char 3E5D0003-8F2C-4B7A-9A1E-0C5A1B2C3D4E notify 00
char 3E5D0004-8F2C-4B7A-9A1E-0C5A1B2C3D4E read,write,enc 00
peripheral Lock
address 00:00:5E:00:53:F1 public
adv 02 01 06
io 0
mitm yes
passkey 123456
service 1800
char 2A00 read ""Lock""
";

    /// <summary>The device with one host, and on it one connection built up as an application builds it.</summary>
    sealed class Link : IDisposable
    {
        public VirtualDevice Device;
        public HciH4Driver Driver;
        public Hci Hci;
        public HciDataController Data;
        public ushort Handle;
        public L2cap L2cap;
        /// <summary>
        /// Created with the Link and never replaced, unlike L2cap, Att and Gatt, which each Connect
        /// rebuilds on top of it.
        /// </summary>
        public AttDb Db = new AttDb();
        public AttEngine Att;
        public Gatt Gatt;
        public WbDeviceAddress Own;

        public Link()
        {
            // Registers the 0x2800 and 0x2803 UUIDs under these names in GattUuid before any Gatt
            // exists; every Link does this again.
            GattUuid.AddUuid("PrimaryService", new BtUuid(0x2800));
            GattUuid.AddUuid("CharacteristicDeclaration", new BtUuid(0x2803));
            Device = VirtualDevice.Central(Peripherals);
            try
            {
                // The central end of the device is opened at 1000000 baud.
                Driver = new HciH4Driver(new UlpbtSerialPort(Device.Port("central"), 1000000));
                Driver.Open();
                Hci = new Hci(Driver);
                Hci.HciReset();
                // Data is created before HciReadBufferSize, and the data test later expects it to
                // know a limit of 8 packets.
                Data = new HciDataController(Driver);
                Hci.HciReadBufferSize();
                // The controller's public address becomes Own with address type 0, and the pairing
                // test hands it to SmpCentral.
                Own = WbDeviceAddress.CreateAddressLtlEnd(((HciReadBdAddrEvent)Hci.HciReadPublicDeviceAddress()).BdAddress, 0);
            }
            catch
            {
                Device.Dispose();
                throw;
            }
        }

        /// <summary>Connects to a peripheral and builds L2cap, AttEngine and Gatt on the link.</summary>
        public void Connect(string address, byte addressType)
        {
            // addressType is passed through unchanged: the tests use 1 for the sensor and 0 for
            // the Lock, which is declared public.
            Hci.HciCreateLLConnection(0x10, 0x10, 0, addressType, WbDeviceAddress.Parse(address), 0, 24, 40, 0, 400, 0, 0, 0);
            // Blocks until the LE connection complete event arrives and takes the handle from it.
            // Every layer built below is keyed to this handle.
            Handle = ((HciLLConnectionCreatedEvent)Hci.WaitForEvent(btle_event_code_t.BTLE_EVT_CODE_LE_CONNECTION_COMPLETE)).GetConnectionID();
            L2cap = new L2cap(Handle, Driver, Data);
            Att = new AttEngine(L2cap, Db, new SduTimer());
            Gatt = new Gatt(Att);
        }

        public void Dispose()
        {
            // The driver is closed before the device whose port it reads.
            Driver.Close();
            Device.Dispose();
        }
    }

    static byte[] Ascii(string s)
    {
        return Encoding.ASCII.GetBytes(s);
    }

    [Fact]
    public void EventBeforeTheWaitIsKept()
    {
        // The event is queued before anyone waits, so it tests that the queue stores unclaimed
        // events.
        var queue = new HciQueueHandler();
        byte[] resetComplete = { 0x0E, 0x04, 0x01, 0x03, 0x0C, 0x00 };
        queue.OnHciEvent(null, true, resetComplete, HciEventFactory.Instantiate(resetComplete), null);
        HciEvent received;
        Assert.True(queue.WaitForEvent(btle_event_code_t.BTLE_CMD_COMPLETE, 100, out received));
        // The first wait consumed the only event, so the second one times out after 100 and
        // returns false.
        Assert.False(queue.WaitForEvent(btle_event_code_t.BTLE_CMD_COMPLETE, 100, out received));
    }

    [Fact]
    public void DataKeepsToControllerBuffersAndSignallingIsAnswered()
    {
        using (var link = new Link())
        {
            link.Connect("C00000000001", 1);
            // After HciReadBufferSize in the Link constructor, the data controller is expected to
            // know a limit of 8 packets.
            Assert.Equal(8, link.Data.GetBufferMaxNumDataPackets());
            var inFlight = new List<int>();
            for (int i = 0; i < 20; i++)
            {
                link.Gatt.WriteWithoutResponse(0x0006, new[] { (byte)i });
                // Samples the in-flight count after each write, so any moment above 8 would be
                // caught.
                inFlight.Add(link.Data.GetNumPacketsSent());
            }
            // With 20 writes and only 8 buffers, later writes must wait for sent packets to be
            // freed instead of overrunning the controller.
            Assert.All(inFlight, n => Assert.InRange(n, 0, 8));
            for (int i = 0; i < 20; i++)
            {
                // The sensor must report every value once and in write order, from 00 up to 13 in
                // hex.
                Assert.Equal(string.Format("Sensor wrote 0006 {0:X2}", i), link.Device.WaitFor("Sensor wrote 0006"));
            }

            var request = new List<L2capSdu>();
            link.L2cap.SignalingEvent += sdu => request.Add(sdu);
            link.Device.Send("connparam Sensor 24 40 0 400");
            // Polls for up to 40 × 50 ms, which is two seconds, because the request arrives on
            // another thread.
            for (int i = 0; i < 40 && request.Count == 0; i++)
            {
                Thread.Sleep(50);
            }
            var update = Assert.IsType<L2capConnectionParameterUpdateRequest>(Assert.Single(request));
            // The request carries exactly the values given in the connparam command.
            Assert.Equal(new[] { 24, 40, 0, 400 }, new int[] { update.IntervalMin, update.IntervalMax, update.SlaveLatency, update.TimeoutMultiplier });
            var accept = new L2capConnectionParameterUpdateResponse { Identifier = update.Identifier, Result = L2capConnectionParameterUpdateResult.ConnectionParametersAccepted };
            // The second byte echoes the request's identifier, which lets the peer match the
            // answer to its request.
            Assert.Equal(new byte[] { 0x13, update.Identifier, 2, 0, 0, 0 }, accept.GetPacket());
            link.L2cap.Send(accept);
            Assert.NotNull(link.Device.WaitFor("Sensor connparam accepted"));
            // The device reports 30 as 24 and 4000 as 400, which are 30 / 1.25 and 4000 / 10.
            link.Hci.HciUpdateLLConnectionParameters(link.Handle, 30, 0, 4000, 1.25, 2.5);
            Assert.NotNull(link.Device.WaitFor("Sensor updated 24 0 400"));
            // Minimum and maximum CE length (0.625 ms units) close the command.
            Assert.Equal(new byte[] { 2, 0, 4, 0 }, link.Hci.HciBuildHciUpdateLLConnectionParameters(link.Handle, 30, 0, 4000, 1.25, 2.5).GetPacket().Skip(13));
            link.Hci.HciSetEventMask(0x1F);
            link.Hci.NrfConfigRssi(link.Handle, 0, 0, 0);
            // Data still flows after the signalling packet.
            Assert.Equal(new byte[] { 19 }, link.Gatt.ReadCharacteristicValue(0x0006));
        }
    }

    [Fact]
    public void GattDiscoversReadsWritesAndNotifies()
    {
        using (var link = new Link())
        {
            link.Connect("C00000000001", 1);
            // An L2cap of another connection on the same driver takes none of this one's data.
            var otherConnection = new List<L2capSdu>();
            // This second L2cap shares the driver and data controller but uses handle + 1. Its
            // list is checked for emptiness at the end, after notifications have flowed.
            new L2cap((ushort)(link.Handle + 1), link.Driver, link.Data).AttEvent += otherConnection.Add;
            var custom = new BtUuid("3E5D0001-8F2C-4B7A-9A1E-0C5A1B2C3D4E");
            var services = link.Gatt.DiscoverAllPrimaryServices(new HandleRange(1, 0xFFFF)).Cast<GattPrimaryService>().ToList();
            // Discovery must return both services in this order, with 0x1800 ahead of the custom
            // 128-bit service.
            Assert.Equal(new[] { new BtUuid(0x1800), custom }, services.Select(s => s.ServiceGroupUuid));
            var found = Assert.Single(link.Gatt.DiscoverPrimaryService(custom, new HandleRange(1, 0xFFFF)));
            // Discovery by UUID must find the same handle as full discovery.
            Assert.Equal(services[1].Handle, found.Handle);

            var characteristics = link.Gatt.DiscoverAllCharacteristics(new HandleRange(found.Handle, 0xFFFF)).Cast<GattCharacteristicGroup>().ToList();
            // Only the first eight hex digits are compared, and the rest of each UUID is the same.
            Assert.Equal(new[] { "3E5D0002", "3E5D0003", "3E5D0004" }, characteristics.Select(c => c.CharacteristicUuid.Uuid128bitHexString.Substring(0, 8)));
            var notifying = (GattCharacteristicGroup)Assert.Single(link.Gatt.DiscoverCharacteristic(characteristics[1].CharacteristicUuid, new HandleRange(found.Handle, 0xFFFF)));
            // 0x10 is the GATT notify property bit, which matches "notify" in the peripheral text.
            Assert.Equal(0x10, notifying.CharacteristicProperties);
            // The range runs from just after the value handle to just before the next declaration,
            // and it holds exactly one descriptor, the 0x2902 client configuration.
            var cccd = Assert.Single(link.Gatt.DiscoverAllCharacteristicDescriptors(new HandleRange((ushort)(notifying.CharacteristicHandle + 1), (ushort)(characteristics[2].Handle - 1))));
            Assert.Equal(new BtUuid(0x2902), cccd.UUID);

            // The expected name is longer than one ATT read, so Gatt must assemble it from more
            // than one response.
            Assert.Equal(Ascii("A device name longer than one ATT read"), link.Gatt.ReadCharacteristicValue(0x0003));
            ushort value = characteristics[0].CharacteristicHandle;
            link.Gatt.WriteCharacteristicValue(value, Ascii("world"));
            Assert.Equal(Ascii("world"), link.Gatt.ReadUsingCharacteristicUuid(characteristics[0].CharacteristicUuid, new HandleRange(1, 0xFFFF)));
            // A rejected write comes back as an AttException carrying the peer's error code.
            Assert.Equal(AttErrorCode.WriteNotPermitted, Assert.Throws<AttException>(() => link.Gatt.WriteCharacteristicValue(0x0003, Ascii("x"))).ErrorCode);
            // The third characteristic is marked enc, and on this unencrypted link the read yields
            // null instead of throwing.
            Assert.Null(link.Gatt.ReadCharacteristicValue(characteristics[2].CharacteristicHandle));

            var notified = new List<AttHandleValueNotification>();
            // The handler is registered before notifications are enabled so the first one is not
            // missed. The cast assumes only notifications reach this handle.
            link.Att.RegisterHandleDelegate(sdu => notified.Add((AttHandleValueNotification)sdu), notifying.CharacteristicHandle);
            // Writing 1, 0 (0x0001 little-endian) to the client configuration descriptor enables
            // notifications.
            link.Gatt.WriteCharacteristicDescriptor(cccd.Handle, new byte[] { 1, 0 });
            Assert.Equal(new byte[] { 1, 0 }, link.Gatt.ReadCharacteristicDescriptor(cccd.Handle));
            link.Device.Send("notify Sensor 3E5D0003-8F2C-4B7A-9A1E-0C5A1B2C3D4E 2A");
            for (int i = 0; i < 40 && notified.Count == 0; i++)
            {
                Thread.Sleep(50);
            }
            Assert.Equal(new byte[] { 0x2A }, Assert.Single(notified).AttributeValue);
            Assert.Empty(otherConnection);
        }
    }

    [Fact]
    public void LocalAttDbAnswersThePeer()
    {
        using (var link = new Link())
        {
            // All three rows share one head with a 20-byte limit and plain-text read and write
            // states.
            var head = new AttDbHead { MaxLength = 20, Read = AttHeadLinkStates.PlainTextLink, Write = AttHeadLinkStates.PlainTextLink };
            // The service declaration value is 0x1800 in little-endian order.
            link.Db.AddRow(head, 0x0001, new BtUuid(0x2800), new byte[] { 0x00, 0x18 });
            link.Db.AddRow(head, 0x0002, new BtUuid(0x2A00), Ascii("central"));
            link.Db.AddRow(head, 0x0003, new BtUuid(0x2A01), new byte[] { 0x00, 0x00 });
            // Rows are added before Connect, and the AttEngine built there serves them from the
            // same Db.
            link.Connect("C00000000001", 1);

            link.Device.Send("read Sensor 2A00");
            Assert.Equal("Sensor read 2A00 0002 " + BitConverter.ToString(Ascii("central")).Replace("-", ""), link.Device.WaitFor("Sensor read 2A00"));
            link.Device.Send("write Sensor 2A01 4142");
            Assert.Equal("Sensor write 2A01 ok", link.Device.WaitFor("Sensor write 2A01"));
            // The peer's write lands in the local Db as the bytes 0x41, 0x42.
            Assert.Equal(new byte[] { 0x41, 0x42 }, link.Db.Read(0x0003));
            link.Device.Send("read Sensor 2A99");
            // A UUID with no row in the Db gets an error response instead of a value.
            Assert.Equal("Sensor read 2A99 error 0x0A", link.Device.WaitFor("Sensor read 2A99"));
            // The engine still serves after the error response.
            link.Device.Send("read Sensor 2A01");
            Assert.NotNull(link.Device.WaitFor("Sensor read 2A01 0003 4142"));
        }
    }

    [Fact]
    public void PairingKeepsKeysOrFails()
    {
        using (var link = new Link())
        {
            link.Connect("C00000000001", 1);
            // Own address type 0 and peer address type 1 match the address types used in Connect.
            var sensor = new SmpCentral(link.L2cap, link.Hci, link.Handle, 0, link.Own, 1, WbDeviceAddress.Parse("C00000000001"));
            Assert.True(sensor.Pair(SmpIoCapability.NoInputNoOutput, false, false, true));
            Assert.NotNull(link.Device.WaitFor("Sensor paired"));
            Assert.Equal(new byte[] { 0 }, link.Gatt.ReadCharacteristicValue(0x000B));
            // The kept LTK, EDIV and Rand encrypt the next link.
            link.Hci.HciTerminateLLConnection(link.Handle);
            Assert.NotNull(link.Device.WaitFor("Sensor disconnected"));
            link.Connect("C00000000001", 1);
            // Rand's bytes are reversed from BitConverter's order before they go to
            // HciStartEncryption.
            link.Hci.HciStartEncryption(link.Handle, Enumerable.Reverse(BitConverter.GetBytes(sensor.Rand)).ToArray(), sensor.Ediv, sensor.LongTermKey);
            Assert.NotNull(link.Hci.WaitForEvent(btle_event_code_t.BTLE_EVT_CODE_ENCRYPTION_CHANGE));
            Assert.NotNull(link.Device.WaitFor("Sensor encrypted"));

            link.Hci.HciTerminateLLConnection(link.Handle);
            Assert.NotNull(link.Device.WaitFor("Sensor disconnected"));
            PasskeyRequestDelegate typed = () => 123456;
            // PasskeyRequestEvent is static and outlives this test, so the finally block removes
            // the handler even when an assertion fails.
            GattResponse.PasskeyRequestEvent += typed;
            try
            {
                link.Connect("00005E0053F1", 0);
                var lockPeer = new SmpCentral(link.L2cap, link.Hci, link.Handle, 0, link.Own, 0, WbDeviceAddress.Parse("00005E0053F1"));
                // The handler supplies 123456, the Lock's configured passkey, so pairing succeeds
                // and yields a key.
                Assert.True(lockPeer.Pair(SmpIoCapability.KeyboardOnly, false, true, true));
                Assert.NotNull(lockPeer.LongTermKey);
                Assert.NotNull(link.Device.WaitFor("Lock paired"));

                link.Hci.HciTerminateLLConnection(link.Handle);
                Assert.NotNull(link.Device.WaitFor("Lock disconnected"));
                // The old handler is removed first so only one passkey source stays subscribed.
                GattResponse.PasskeyRequestEvent -= typed;
                typed = () => 654321;
                GattResponse.PasskeyRequestEvent += typed;
                link.Connect("00005E0053F1", 0);
                lockPeer = new SmpCentral(link.L2cap, link.Hci, link.Handle, 0, link.Own, 0, WbDeviceAddress.Parse("00005E0053F1"));
                // 654321 does not match the Lock's 123456, so the confirm check fails and Pair
                // returns false.
                Assert.False(lockPeer.Pair(SmpIoCapability.KeyboardOnly, false, true, true));
                Assert.Equal(SmpPairingFailedReason.ConfirmValueFailed, lockPeer.FailedReason);
            }
            finally
            {
                GattResponse.PasskeyRequestEvent -= typed;
            }
        }
    }
}

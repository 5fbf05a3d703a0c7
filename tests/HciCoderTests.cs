/*
 * Decodes packets written out byte by byte in Bluetooth Core layouts, checks the decoded fields,
 * and checks that encoding gives the same bytes back. Commands go through HciCommandFactory and
 * the Hci builders, events through HciEventFactory, and advertising data through
 * AdvPacketDataFactory. One test also reads the reply to HciReadBufferSize through a
 * DummyHciDriver.
 */
using System;
using System.Linq;
using hci_coder;
using Ulpbt;
using Xunit;

/// <summary>
/// Ulpbt's HCI factories and command builders over the hci_coder stand-in, on packets laid out
/// as the Bluetooth Core specification v4.0 gives them.
/// </summary>
public class HciCoderTests
{
	/// <summary>
	/// Written most significant byte first; in the packets below the address bytes appear reversed,
	/// as BC 9A 78 56 34 12.
	/// </summary>
	const string Address = "123456789ABC";
	/// <summary>
	/// LE Create Connection: opcode 0x200D low byte first, 25 parameter bytes, scan interval 0x60
	/// and window 0x30, then the address. 0x18 and 0x28 in 1.25 ms units are the 30 and 50 ms
	/// interval limits, and 0x2A in 10 ms units is the 420 ms timeout.
	/// </summary>
	const string CreateConnection = "0D 20 19 60 00 30 00 00 00 BC 9A 78 56 34 12 00 18 00 28 00 00 00 2A 00 00 00 00 00";
	/// <summary>
	/// LE Set Scan Parameters: opcode 0x200B, 7 bytes, active scan 01, then interval and window
	/// 0x0010, which is 16 x 0.625 ms = 10 ms each.
	/// </summary>
	const string SetScanParameters = "0B 20 07 01 10 00 10 00 00 00";

	static byte[] Hex(string hex)
	{
		// Tokens must be separated by single spaces; each is read as base 16.
		return hex.Split(' ').Select(b => Convert.ToByte(b, 16)).ToArray();
	}

	[Theory]
	[InlineData("03 0C 00", typeof(HciResetCommand), "HCI command")]
	[InlineData(SetScanParameters, typeof(HciWriteScanParametersCommand), "ScanInterval: 10ms, ScanWindow: 10ms")]
	[InlineData(CreateConnection, typeof(HciCreateConnectionCommand), "ConnIntervalMin: 30ms, ConnIntervalMax: 50ms, SupervisionTimeout: 420ms, PeerAddress: 0x12-34-56-78-9A-BC")]
	public void CommandFactoryDecodesAndReencodes(string hex, Type type, string text)
	{
		// The factory picks the command class from the bytes, and GetPacket must then reproduce
		// those bytes.
		HciCmdPacket command = HciCommandFactory.Instantiate(Hex(hex));

		Assert.IsType(type, command);
		Assert.Contains(text, command.ToString());
		Assert.Equal(Hex(hex), command.GetPacket());
	}

	[Fact]
	public void HciBuildsSpecificationBytesAndTakesReplies()
	{
		var hci = new Hci(new DummyHciDriver());

		// The builder takes raw units, so 0x18 and 0x28 here give the 30 and 50 ms seen in the
		// decoded text.
		Assert.Equal(Hex(CreateConnection), hci.HciBuildHciCreateLLConnection(0x60, 0x30, 0, 0, WbDeviceAddress.CreateAddress(Address), 0, 0x18, 0x28, 0, 0x2A, 0, 0, 0).GetPacket());
		// Scan interval and window are given in milliseconds here, so 10 ms is encoded as 0x0010.
		Assert.Equal(Hex(SetScanParameters), hci.HciBuildHciSetScanParameters(true, 0, 10, 10, 0).GetPacket());
		// Sent through DummyHciDriver; the typed reply reports 27-byte packets and 9 buffers.
		var bufferSize = (HciLeReadBufferSizeEvent)hci.HciReadBufferSize();
		Assert.Equal(27, bufferSize.PacketLength);
		Assert.Equal(9, bufferSize.GetLeBufferSize());
	}

	[Fact]
	public void EventFactoryDecodesSpecificationEvents()
	{
		// Command Complete: 1 allowed command, opcode 0x1009 written 09 10, status 0, then the
		// address low byte first.
		var bdAddr = (HciReadBdAddrEvent)HciEventFactory.Instantiate(Hex("0E 0A 01 09 10 00 BC 9A 78 56 34 12"));
		Assert.Equal(btle_cmd_opcode_t.BTLE_CMD_OPCODE_READ_BD_ADDR, bdAddr.GetOpCode());
		Assert.Equal(btle_status_codes_t.BTLE_NO_ERROR, bdAddr.GetStatus());
		Assert.Equal(Address, bdAddr.GetPublicDeviceAddress().ToString());

		// LE Read Buffer Size complete: packet length 0x001B = 27 and 0x0F = 15 buffers.
		var bufferSize = (HciLeReadBufferSizeEvent)HciEventFactory.Instantiate(Hex("0E 07 01 02 20 00 1B 00 0F"));
		Assert.Equal(27, bufferSize.PacketLength);
		Assert.Equal(15, bufferSize.GetLeBufferSize());

		// Command Status: status 0x0C, 1 allowed command, then opcode 0x200D.
		var status = (HciCommandStatusEvent)HciEventFactory.Instantiate(Hex("0F 04 0C 01 0D 20"));
		Assert.Equal(btle_cmd_opcode_t.BTLE_CMD_OPCODE_LE_CREATE_CONNECTION, status.GetOpCode());
		Assert.Equal((btle_status_codes_t)0x0C, status.GetStatus());
		Assert.Equal(1, status.GetCmdBufferDepth());

		// Two advertising reports laid out one after another, each as event type, address type,
		// address, length, data and RSSI; the first has a 3-byte flags field and RSSI 0xC4 = -60.
		var report = (HciAdvPacketReportEvent)HciEventFactory.Instantiate(Hex("3E 19 02 02 00 00 BC 9A 78 56 34 12 03 02 01 06 C4 04 01 66 55 44 33 22 11 00 7F"));
		Assert.Equal(2, report.GetNumberOfDevices());
		Assert.Equal(btle_report_event_type_t.CONNECTABLE, report.GetEventType(0));
		Assert.Equal(Address, report.GetDeviceAddress(0).ToString());
		Assert.Equal(-60, report.GetRssi(0));
		Assert.IsType<AdvFlags>(report.GetAdvPacketData(0).Single());

		// LE Connection Complete: status 0, handle 0x0040, role 0, random peer address type 01,
		// then interval 0x18, latency 2, timeout 0x2A and clock accuracy 5.
		var connected = (HciLLConnectionCreatedEvent)HciEventFactory.Instantiate(Hex("3E 13 01 00 40 00 00 01 BC 9A 78 56 34 12 18 00 02 00 2A 00 05"));
		Assert.Equal(btle_event_code_t.BTLE_EVT_CODE_LE_CONNECTION_COMPLETE, connected.GetEventId());
		Assert.Equal(0x40, connected.GetConnectionID());
		Assert.Equal(btle_address_type_t.RANDOM, connected.GetAddressType());
		Assert.Equal(Address, connected.GetPeerAddress().ToString());
		Assert.Equal(new[] { 0x18, 2, 0x2A }, new[] { connected.GetConnectionInterval(), connected.GetConnectionLatency(), connected.GetSupervisionTimeout() }.Select(v => (int)v));
		Assert.Equal((btle_clock_accuracy_t)5, connected.GetClockAccuracy());

		var disconnected = (HciLLConnectionTerminationEvent)HciEventFactory.Instantiate(Hex("05 04 00 40 00 13"));
		Assert.Equal(0x40, disconnected.GetConnectionID());
		Assert.Equal((btle_status_codes_t)0x13, disconnected.GetReason());

		// Two handle-and-count pairs: 0x40 with 1 packet and 0x41 with 3.
		var completed = (HciNumCompletedPacketsEvent)HciEventFactory.Instantiate(Hex("13 09 02 40 00 01 00 41 00 03 00"));
		Assert.Equal(2, completed.GetNumberOfHandles());
		Assert.Equal(0x41, completed.GetConnectionID(1));
		Assert.Equal(3, completed.GetNumPackets(1));

		var encryption = (HciEncryptionChangeEvent)HciEventFactory.Instantiate(Hex("08 04 00 40 00 01"));
		Assert.Equal(0x40, encryption.GetConnectionID());
		Assert.Equal((btle_encryption_mode_t)1, encryption.GetEncryptionEnabled());

		// Encoding the decoded events again gives the original bytes.
		Assert.Equal(Hex("3E 13 01 00 40 00 00 01 BC 9A 78 56 34 12 18 00 02 00 2A 00 05"), connected.GetAsPacket());
		Assert.Equal(Hex("13 09 02 40 00 01 00 41 00 03 00"), completed.GetAsPacket());
	}

	[Fact]
	public void AdvertisingDataFieldsAreParsedUpToAnOverrunningField()
	{
		// The fields are flags, the name "Name", two 16-bit UUIDs, one 128-bit UUID and
		// manufacturer data 59 00 AA. The last field's length 05 claims more bytes than the one
		// that remains.
		byte[] data = Hex("02 01 06 05 09 4E 61 6D 65 05 03 0D 18 0F 18 11 07 00 01 02 03 04 05 06 07 08 09 0A 0B 0C 0D 0E 0F 04 FF 59 00 AA 05 08 41");

		var fields = AdvPacketDataFactory.InstantiateMultiple(data);

		// The overrunning last field is dropped, leaving five fields.
		Assert.Equal(5, fields.Count);
		// Flags 0x06 sets bits 1 and 2.
		Assert.Equal(AdvPacketFlags.GeneralDiscoverable | AdvPacketFlags.BrEdrNotSupported, ((AdvFlags)fields[0]).GetFlags());
		Assert.Equal("Name", ((AdvLocalName)fields[1]).GetLocalName());
		Assert.Equal(new ushort[] { 0x180D, 0x180F }, ((AdvServicesUuid16)fields[2]).GetServicesUuid16());
		Assert.Equal(Hex("00 01 02 03 04 05 06 07 08 09 0A 0B 0C 0D 0E 0F"), ((AdvServicesUuid128)fields[3]).GetServicesUuid128().Single());
		Assert.IsType<AdvManufacturerSpecificData>(fields[4]);
		Assert.Equal(Hex("59 00 AA"), fields[4].Content);
	}
}

/*
 * Exercises the FT2232 wrapper both under HciFtdiSpiDriver and directly through its FTCSPI,
 * FTCI2C, FTCJTAG and FTD2xx members. The first test runs a full HCI and GATT session through
 * RunHci against a VirtualDevice, whose port RelayDevice publishes in the ULPBT_DEVICE_PORT
 * environment variable. The SPI and I2C tests write four bytes and expect the same bytes on the
 * following read, so the device keeps written data between calls. The last test checks the status
 * codes returned for an unknown name, a closed handle and an address that nothing answers.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using hci_coder;
using Tellalor;
using Ulpbt;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The FTDI paths: HciFtdiSpiDriver over the FTD2XX stand-in and the stand-in device, and Tellalor's
	/// other wrappers over the FTCSPI, FTCI2C and FTCJTAG stand-ins.
	/// </summary>
	public class FtdiTests
	{
		[Fact]
		public void HciFtdiSpiDriverRunsHciOverSpi()
		{
			// The using block clears ULPBT_DEVICE_PORT and disposes the device even when an
			// assertion throws, so no later test finds the port name still set.
			using (new RelayDevice())
			{
				var driver = new HciFtdiSpiDriver(new FtcSpiImpl(new FT2232()));
				// GetDevices reports two entries while GetDeviceSerials reports one, and RunHci
				// opens that single serial.
				Assert.Equal(2, driver.GetDevices().Count);
				var serials = driver.GetDeviceSerials();
				Assert.Single(serials);
				RelayDevice.RunHci(driver, serials[0]);

				// Opened by number and closed, the device opens again for the next access.
				var spi = new FtcSpiImpl(new FT2232());
				spi.Open(0);
				spi.Close();
				// Reset and a second Close come after the first Close, so both are expected to
				// return without throwing on a device that is already closed.
				spi.Reset();
				spi.Close();
			}
		}

		[Fact]
		public void SpiWrapperOpensWritesAndReadsBack()
		{
			var spi = new FT2232().FTCSPI;
			string name = "";
			uint location = 0;
			// GetDeviceNameLocID fills the name and location for index 0, and OpenEx takes them
			// back as they were filled.
			Assert.Equal(FT2232.cFTCSPI.FTC_STATUS.FTC_SUCCESS, spi.GetDeviceNameLocID(0, ref name, ref location));
			Assert.Equal(FT2232.cFTCSPI.FTC_STATUS.FTC_SUCCESS, spi.OpenEx(ref name, location));
			// InitDevice has to follow OpenEx; ClosedOrMissingDeviceGivesErrorStatus shows that it
			// returns FTC_INVALID_HANDLE when nothing is open.
			Assert.Equal(FT2232.cFTCSPI.FTC_STATUS.FTC_SUCCESS, spi.InitDevice(2));

			var start = new FT2232.cFTCSPI.Ft_Init_Condition { bChipSelectPinState = true };
			var wait = new FT2232.cFTCSPI.Ft_Wait_Data_Write();
			var high = new FT2232.cFTCSPI.Ft_Higher_Output_Pins();
			byte[] data = { 0x11, 0x22, 0x33, 0x44 };
			// The 24 control bits match the three control bytes and the 32 data bits match the
			// four bytes in data; Read differs only in the first control byte, and its result must
			// equal data.
			Assert.Equal(FT2232.cFTCSPI.FTC_STATUS.FTC_SUCCESS,
				spi.Write(ref start, true, true, 24, new byte[] { 0x02, 0x01, 0x40 }, true, 32, data, ref wait, ref high));
			byte[] read = new byte[4];
			uint returned = 0;
			Assert.Equal(FT2232.cFTCSPI.FTC_STATUS.FTC_SUCCESS,
				spi.Read(ref start, true, true, 24, new byte[] { 0x03, 0x01, 0x40 }, true, false, 32, ref read, ref returned, ref high));
			Assert.Equal(data, read);
			// returned counts bytes, so it is 4 and not the 32 bits that were requested.
			Assert.Equal(4u, returned);
			Assert.Equal(FT2232.cFTCSPI.FTC_STATUS.FTC_SUCCESS, spi.Close());
		}

		[Fact]
		public void I2cWrapperOpensWritesAndReadsBack()
		{
			var i2c = new FT2232().FTCI2C;
			Assert.Equal(FT2232.cFTCI2C.FTC_STATUS.FTC_SUCCESS, i2c.Open());
			Assert.Equal(FT2232.cFTCI2C.FTC_STATUS.FTC_SUCCESS, i2c.SetMode(FT2232.cFTCI2C.FAST_MODE));
			byte[] data = { 0xCA, 0xFE, 0xBA, 0xBE };
			// One page of four bytes per page matches the four bytes in data.
			var pages = new FT2232.cFTCI2C.FTC_Page_Write_Data { dwNumPages = 1, dwNumBytesPerPage = 4 };
			// The write control bytes start with 0xA0 and the read ones with 0xA1, which differ
			// only in the lowest bit; both continue with 0x00 0x20, so the read returns what was
			// written.
			Assert.Equal(FT2232.cFTCI2C.FTC_STATUS.FTC_SUCCESS,
				i2c.Write(new byte[] { 0xA0, 0x00, 0x20 }, true, true, FT2232.cFTCI2C.PAGE_WRITE_TYPE, data, true, ref pages));
			byte[] read = new byte[4];
			Assert.Equal(FT2232.cFTCI2C.FTC_STATUS.FTC_SUCCESS,
				i2c.Read(new byte[] { 0xA1, 0x00, 0x20 }, true, FT2232.cFTCI2C.BLOCK_READ_TYPE, ref read));
			Assert.Equal(data, read);
			Assert.Equal(FT2232.cFTCI2C.FTC_STATUS.FTC_SUCCESS, i2c.Close());
		}

		[Fact]
		public void JtagWrapperCountsOpensClosesAndGivesVersion()
		{
			var jtag = new FT2232().FTCJTAG;
			uint count = 0;
			// The JTAG wrapper returns plain uint codes with 0 for success, which is why the error
			// test casts FTC_STATUS to uint before comparing.
			Assert.Equal(0u, jtag.GetNumDevices(ref count));
			Assert.Equal(1u, count);
			Assert.Equal(0u, jtag.Open());
			string version = "";
			Assert.Equal(0u, jtag.GetDllVersion(ref version));
			// Only a non-empty version string is required; its content is not checked.
			Assert.NotEqual("", version);
			Assert.Equal(0u, jtag.Close());
		}

		[Fact]
		public void ClosedOrMissingDeviceGivesErrorStatus()
		{
			var ft = new FT2232();
			string missing = "No such device";
			// An unknown name fails with FTC_DEVICE_NOT_FOUND and leaves nothing open, so
			// InitDevice then sees FTC_INVALID_HANDLE.
			Assert.Equal(FT2232.cFTCSPI.FTC_STATUS.FTC_DEVICE_NOT_FOUND, ft.FTCSPI.OpenEx(ref missing, 0x211));
			Assert.Equal(FT2232.cFTCSPI.FTC_STATUS.FTC_INVALID_HANDLE, ft.FTCSPI.InitDevice(2));
			string message = "";
			Assert.Equal(FT2232.cFTCSPI.FTC_STATUS.FTC_SUCCESS,
				ft.FTCSPI.GetErrorCodeString(FT2232.cFTCSPI.FTC_STATUS.FTC_INVALID_HANDLE, ref message));
			// The only requirement on the text is that it contains the word handle.
			Assert.Contains("handle", message);

			byte[] read = new byte[1];
			Assert.Equal(FT2232.cFTCI2C.FTC_STATUS.FTC_SUCCESS, ft.FTCI2C.Open());
			// No peripheral answers control byte 0xB0, so the read fails with
			// FTC_CONTROL_ACKNOWLEDGE_TIMEOUT, but the handle stays open and the first Close still
			// succeeds.
			Assert.Equal(FT2232.cFTCI2C.FTC_STATUS.FTC_CONTROL_ACKNOWLEDGE_TIMEOUT,
				ft.FTCI2C.Read(new byte[] { 0xB0, 0x00 }, true, FT2232.cFTCI2C.BYTE_READ_TYPE, ref read));
			Assert.Equal(FT2232.cFTCI2C.FTC_STATUS.FTC_SUCCESS, ft.FTCI2C.Close());
			// A second Close finds no handle and returns FTC_INVALID_HANDLE instead of success.
			Assert.Equal(FT2232.cFTCI2C.FTC_STATUS.FTC_INVALID_HANDLE, ft.FTCI2C.Close());

			Assert.Equal((uint)FT2232.cFTCJTAG.FTC_STATUS.FTC_INVALID_HANDLE, ft.FTCJTAG.Close());

			// OpenEx2 does not find this serial, so the Write that follows has no handle.
			Assert.Equal(FT2232.cFTD2xx.FT_STATUS.FT_DEVICE_NOT_FOUND, ft.FTD2xx.OpenEx2("FTSIM01A"));
			uint written = 0;
			Assert.Equal(FT2232.cFTD2xx.FT_STATUS.FT_INVALID_HANDLE, ft.FTD2xx.Write(new byte[] { 0x81 }, ref written));
		}
	}

	/// <summary>
	/// The stand-in device with one host, whose port the native relays (FTD2XX, acim) open through
	/// ULPBT_DEVICE_PORT while this lives.
	/// </summary>
	sealed class RelayDevice : IDisposable
	{
		readonly VirtualDevice device = new VirtualDevice("radio");

		public RelayDevice()
		{
			// The variable is set in the constructor, so it exists before any driver is created
			// inside the using block.
			Environment.SetEnvironmentVariable("ULPBT_DEVICE_PORT", device.Port("radio"));
		}

		public void Dispose()
		{
			// The variable is cleared before the device is disposed, so no port name is left
			// pointing at a device that has ended.
			Environment.SetEnvironmentVariable("ULPBT_DEVICE_PORT", null);
			device.Dispose();
		}

		/// <summary>
		/// Opens the driver, then through Hci: reset, read BD_ADDR, scan until Sensor reports, and connect
		/// to it; then through L2cap, AttEngine and Gatt: discover its primary services and read its name.
		/// </summary>
		public static void RunHci(HciDriver driver, string id)
		{
			HciAdvPacketReportEvent report = null;
			var reported = new ManualResetEvent(false);
			// The handler is attached before Open, so no report that arrives during startup is
			// missed; the report == null check keeps the first matching report, and later reports
			// cannot replace it while the test reads it.
			driver.HciEvent += (sender, interrupt, packet, e, data) =>
			{
				if (e is HciAdvPacketReportEvent r && report == null && r.GetDeviceAddress(0).ToString() == "C00000000001")
				{
					report = r;
					reported.Set();
				}
			};
			driver.Open(id);
			try
			{
				// HciFtdiSpiDriver's poll thread starts half a second after Open, the time Hci waits for a
				// command's reply.
				Thread.Sleep(600);
				var hci = new Hci(driver);
				Assert.Equal(btle_status_codes_t.BTLE_NO_ERROR, hci.HciReset().GetStatus());
				var data = new HciDataController(driver);
				hci.HciReadBufferSize();
				// The driver hands each event to Hci once: no second reply to the one command.
				HciEvent extra;
				// WaitForEvent has to time out after 300 ms and return false; extra is shown only
				// in the failure message.
				Assert.False(driver.WaitForEvent(btle_event_code_t.BTLE_CMD_COMPLETE, 300, out extra), "second reply: " + extra);
				var address = ((HciReadBdAddrEvent)hci.HciReadPublicDeviceAddress()).GetPublicDeviceAddress();
				Assert.NotEqual("000000000000", address.ToString());

				// Scanning stays on only while the test waits, for up to 5 seconds, for the
				// handler to signal the report, and it is turned off before connecting.
				hci.HciSetScanParameters(true, 0, 100, 50, 0);
				hci.HciWriteScanMode(true);
				Assert.True(reported.WaitOne(5000));
				hci.HciWriteScanMode(false);
				Assert.NotEmpty(report.GetAdvPacketData(0));

				// The address type and address come from the captured report, so the link goes to
				// the device that advertised.
				hci.HciCreateLLConnection(160, 160, 0, (byte)report.GetAddressType(0), report.GetDeviceAddress(0), 0, 40, 40, 0, 400, 0, 0, 0);
				var connected = (HciLLConnectionCreatedEvent)hci.WaitForEvent(btle_event_code_t.BTLE_EVT_CODE_LE_CONNECTION_COMPLETE);
				Assert.Equal(btle_status_codes_t.BTLE_NO_ERROR, connected.GetStatus());
				Assert.Equal(report.GetDeviceAddress(0).ToString(), connected.GetPeerAddress().ToString());

				// The name PrimaryService is registered for 0x2800 before the L2cap, AttEngine and
				// Gatt chain is built.
				GattUuid.AddUuid("PrimaryService", new BtUuid(0x2800));
				var gatt = new Gatt(new AttEngine(new L2cap(connected.GetConnectionID(), driver, data), new AttDb(), new SduTimer()));
				// Exactly three primary services are expected, in this order: two 16-bit UUIDs
				// followed by one 128-bit UUID.
				Assert.Equal(new[] { new BtUuid(0x1800), new BtUuid(0x1801), new BtUuid("3E5D0001-8F2C-4B7A-9A1E-0C5A1B2C3D4E") },
					gatt.DiscoverAllPrimaryServices(new HandleRange(1, 0xFFFF)).Cast<GattPrimaryService>().Select(s => s.ServiceGroupUuid));
				// The value of 0x2A00 is searched over the whole handle range and must be the
				// ASCII bytes of Sensor.
				Assert.Equal("Sensor", Encoding.ASCII.GetString(gatt.ReadUsingCharacteristicUuid(new BtUuid(0x2A00), new HandleRange(1, 0xFFFF))));
			}
			finally
			{
				driver.Close();
			}
		}
	}
}

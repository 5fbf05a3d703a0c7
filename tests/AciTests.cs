/*
 * Runs HCI through HciAciDriver over an AciDriver for each listed AciHardware inside a RelayDevice
 * scope. It also checks that Open throws ApplicationException when ULPBT_DEVICE_PORT names a port
 * that does not exist.
 */
using System;
using Ulpbt;
using Ulpbt.Aci;
using Xunit;

namespace Tests
{
	/// <summary>
	/// HciAciDriver over Ulpbt.Aci.AciDriver and the acim stand-ins, relayed to the stand-in device.
	/// </summary>
	public class AciTests
	{
		[Theory]
		[InlineData(AciHardware.Pinky)]
		[InlineData(AciHardware.Sapphire)]
		public void HciAciDriverRunsHciOverAci(AciHardware hardware)
		{
			using (new RelayDevice())
			{
				RelayDevice.RunHci(new HciAciDriver(new AciDriver(hardware)), "");
			}
		}

		[Fact]
		public void FailingInitMakesOpenThrow()
		{
			Environment.SetEnvironmentVariable("ULPBT_DEVICE_PORT", "/dev/pts/no-such-port");
			try
			{
				Assert.Throws<ApplicationException>(() => new HciAciDriver(new AciDriver(AciHardware.Pinky)).Open(""));
			}
			finally
			{
				// Cleared in finally because environment variables are shared by the whole
				// process, and a leftover value would stay visible to later tests.
				Environment.SetEnvironmentVariable("ULPBT_DEVICE_PORT", null);
			}
		}
	}
}

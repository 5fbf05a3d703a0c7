/*
 * Tests pair MasterEmulator with three peripherals on a VirtualDevice and check the results
 * through link state and the device's text replies. The Bond helper starts pairing and then pumps
 * the emulator until encryption is no longer in progress. Security events are answered by handlers
 * that each test attaches before it connects. The first test also exports bond information, then
 * replaces the emulator with a new one and restores the bond into it.
 */
using System;
using System.Collections.Generic;
using Obnodor;
using Ulpbt;
using Xunit;
using static MasterEmulatorTests;

/// <summary>
/// MasterEmulator's security and bonding through its engine against the stand-in device's peripherals: Sensor
/// (Just Works), Lock (shows passkey 123456, wants MITM) and Keypad (keyboard only, with an OOB key).
/// </summary>
public class MasterEmulatorSecurityTests : IDisposable
{
    readonly VirtualDevice device = new VirtualDevice("central");
    /// <summary>
    /// Not readonly because one test closes this emulator and replaces it. Dispose then closes the
    /// replacement.
    /// </summary>
    MasterEmulator emulator = new MasterEmulator();

    public MasterEmulatorSecurityTests()
    {
        emulator.Open(Serial);
    }

    public void Dispose()
    {
        Close(emulator, device);
    }

    /// <summary>Bonds and pulses Run until the pairing ends; true if the link is then encrypted.</summary>
    bool Bond(SecurityParameters parameters)
    {
        // Bond only starts pairing; the helper then waits on IsEncryptionOngoing and reads the
        // outcome from IsLinkEncrypted.
        Assert.True(emulator.Bond(parameters));
        RunUntil(emulator, () => !emulator.IsEncryptionOngoing);
        return emulator.IsLinkEncrypted;
    }

    [Fact]
    public void JustWorksBondKeepsKeysThatEncryptANewLinkAfterARestart()
    {
        var reports = new List<Tuple<object, GattResponse.ResponseCategory>>();
        // Locked both when events add entries and when the test reads the list, so the two cannot
        // interleave.
        GattResponseDelegate report = (data, category) => { lock (reports) reports.Add(Tuple.Create(data, category)); };
        GattResponse.GattResponseEvent += report;
        try
        {
            var sensor = new BtDeviceAddress("C00000000001", BtDeviceAddressType.Random);
            Assert.True(emulator.Connect(sensor));
            Assert.False(emulator.IsLinkEncrypted);
            Assert.True(Bond(new SecurityParameters { MaximumEncryptionKeySize = 7 }));
            Assert.NotNull(device.WaitFor("Sensor paired"));
            // With a 7-octet key, the LTK is shown as 32 hex digits: 18 zeros followed by 14 key
            // digits.
            string bond = emulator.GetBondInformation();
            // Address, LTK of 7 octets (most significant first), EDIV, Rand.
            Assert.Matches("^C00000000001,0{18}[0-9A-F]{14},[0-9A-F]{4},[0-9A-F]{16}$", bond);
            lock (reports)
            {
                Assert.Contains(reports, r => r.Item2 == GattResponse.ResponseCategory.BondingCompleteResponse && r.Item1.ToString() == "C00000000001");
            }
            Assert.True(emulator.RefreshKeys());
            Assert.NotNull(device.WaitFor("Sensor encrypted"));
            Assert.True(emulator.Disconnect());

            // After the keys are deleted, RefreshKeys on a new link fails.
            emulator.DeleteBondInformation();
            Assert.True(emulator.Connect(sensor));
            Assert.False(emulator.RefreshKeys());
            Assert.True(emulator.Disconnect());

            emulator.Close();
            // The old emulator is closed first, so the new one opens the same serial port.
            // Restoring the exported text raises BondedDevicesResponse with one address, and the
            // restored keys alone then encrypt the link.
            emulator = new MasterEmulator();
            emulator.Open(Serial);
            emulator.RestoreBondInformation(bond);
            lock (reports)
            {
                Assert.Equal("C00000000001", Assert.Single((List<WbDeviceAddress>)reports.FindLast(r => r.Item2 == GattResponse.ResponseCategory.BondedDevicesResponse).Item1).ToString());
            }
            Assert.True(emulator.Connect(sensor));
            Assert.True(emulator.RefreshKeys());
            Assert.True(emulator.IsLinkEncrypted);
            Assert.NotNull(device.WaitFor("Sensor encrypted"));
        }
        finally
        {
            GattResponse.GattResponseEvent -= report;
        }
    }

    [Fact]
    public void LocksSecurityRequestThenPasskeyEntryRejectedWrongAndRight()
    {
        var requests = new List<SecurityRequestEventArgs>();
        int? passkey = null;
        emulator.SecurityRequest += (sender, e) => requests.Add(e);
        // Rejects the request while passkey is still null. Otherwise it returns the current value,
        // so one handler serves all three attempts below.
        emulator.PasskeyRequest += (sender, e) =>
        {
            e.RejectKeyRequest = passkey == null;
            e.Passkey = passkey ?? 0;
        };
        Assert.True(emulator.Connect(new BtDeviceAddress("00005E0053F1", BtDeviceAddressType.Public)));
        device.Send("security Lock");
        // The Lock starts pairing itself; the emulator reports this as a SecurityRequest asking
        // for both bonding and MITM.
        RunUntil(emulator, () => requests.Count == 1);
        Assert.True(requests[0].IsBondingRequested && requests[0].IsMitmRequested);

        var keyboard = new SecurityParameters { IoCapabilities = IoCapabilitiesEnum.KeyboardOnly };
        // The rejected request ends with device failure 0x01, and the wrong passkey 654321 ends
        // with 0x04; only 123456 pairs.
        Assert.False(Bond(keyboard));
        Assert.NotNull(device.WaitFor("Lock pairing failed 0x01"));
        passkey = 654321;
        Assert.False(Bond(keyboard));
        Assert.NotNull(device.WaitFor("Lock pairing failed 0x04"));
        passkey = 123456;
        Assert.True(Bond(keyboard));
        Assert.NotNull(device.WaitFor("Lock paired"));
    }

    [Fact]
    public void KeypadPairsWithItsOobKeyAndTypesTheDisplayedPasskey()
    {
        int displayed = -1;
        emulator.OobKeyRequest += (sender, e) => e.OobKey = new byte[] { 0x00, 0x11, 0x22, 0x33, 0x44, 0x55, 0x66, 0x77, 0x88, 0x99, 0xAA, 0xBB, 0xCC, 0xDD, 0xEE, 0xFF };
        emulator.DisplayPasskey += (sender, e) => displayed = e.Value;
        var keypad = new BtDeviceAddress("C00000000003", BtDeviceAddressType.Random);
        Assert.True(emulator.Connect(keypad));
        Assert.True(Bond(new SecurityParameters { IoCapabilities = IoCapabilitiesEnum.KeyboardOnly, OobAvailability = OobAvailibilityEnum.OobAvailable }));
        Assert.NotNull(device.WaitFor("Keypad paired"));
        Assert.True(emulator.Disconnect());

        Assert.True(emulator.Connect(keypad));
        // Calls emulator.Bond directly rather than the helper, because the displayed passkey must
        // be typed on the device before waiting for pairing to end.
        Assert.True(emulator.Bond(new SecurityParameters { IoCapabilities = IoCapabilitiesEnum.DisplayOnly }));
        RunUntil(emulator, () => displayed >= 0);
        device.Send("passkey Keypad " + displayed);
        RunUntil(emulator, () => !emulator.IsEncryptionOngoing);
        Assert.True(emulator.IsLinkEncrypted);
        Assert.NotNull(device.WaitFor("Keypad paired"));
    }
}

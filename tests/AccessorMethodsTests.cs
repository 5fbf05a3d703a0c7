/*
 * Tests AccessorMethods by moving values through WinForms controls: each test sets or fills a
 * control, then reads it back and compares. Reads of text drop trailing units and a hex prefix.
 * The culture part restores the thread culture in a finally block.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using UlpbtUtils;
using Xunit;

/// <summary>
/// AccessorMethods as the options dialog uses them to move values in and out of its controls.
/// </summary>
public class AccessorMethodsTests
{
    [Fact]
    public void DoublesAreShownInTheGivenFormatAndReadBackWithoutUnits()
    {
        var box = new TextBox();
        // "0.###" keeps at most three decimals, so 7.12345 shows as 7.123.
        AccessorMethods.CheckSetResult(AccessorMethods.SetDoubleValue(box, 7.12345, "0.###"), "interval");
        Assert.Equal("7.123", box.Text);

        box.Text = "12,5 ms";
        Assert.True(AccessorMethods.GetDoubleValue(box, out double value));
        Assert.Equal(12.5, value);

        box.Text = "fast";
        Assert.False(AccessorMethods.GetDoubleValue(box, out value));
        // CheckGetResult turns a false read result into an ArgumentException that names the field.
        Assert.Throws<ArgumentException>(() => AccessorMethods.CheckGetResult(false, "Scan Interval"));

        // A comma culture shows a comma, and the value still reads back; SDK versions compare as numbers.
        CultureInfo culture = Thread.CurrentThread.CurrentCulture;
        Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            AccessorMethods.SetDoubleValue(box, 7.5, "0.###");
            Assert.Equal("7,5", box.Text);
            Assert.True(AccessorMethods.GetDoubleValue(box, out value));
            Assert.Equal(7.5, value);
            // Under a comma culture the version names still compare as numbers, so v2.0 is chosen
            // over v1.10.
            Assert.Equal("nRF8001 SDK v2.0", AccessorMethods.GetHighestVersionSdkDirectory(new[] { "nRF8001 SDK v1.10", "nRF8001 SDK v2.0" }));
        }
        finally
        {
            // Restored even when an assertion fails, so the de-DE culture does not outlast this
            // test.
            Thread.CurrentThread.CurrentCulture = culture;
        }
    }

    [Fact]
    public void IntsBoolsAndHexStripTheirSpecifiers()
    {
        var box = new TextBox { Text = "17 dBm" };
        Assert.True(AccessorMethods.GetIntValue(box, out int power));
        Assert.Equal(17, power);
        AccessorMethods.SetIntValue(box, 1000000);
        Assert.Equal("1000000", box.Text);

        box.Text = "0x1A";
        Assert.True(AccessorMethods.GetHexByteValue(box, out byte hex));
        Assert.Equal(0x1A, hex);
        box.Text = "1FF";
        // 0x1FF is 511, which is past the byte range of 0 to 255, so the read fails.
        Assert.False(AccessorMethods.GetHexByteValue(box, out hex));

        var radio = new RadioButton();
        AccessorMethods.SetBoolValue(radio, true);
        Assert.True(radio.Checked);
        // A checked radio button reads back as byte 1.
        Assert.True(AccessorMethods.GetByteValue(radio, out byte ownAddressType));
        Assert.Equal(1, ownAddressType);
    }

    [Fact]
    public void AdvertisingChannelsMapToBitsAndBack()
    {
        Assert.True(AccessorMethods.GetAdvChannelMap(true, false, true, out byte map));
        // Channel 37 is bit 0 and channel 39 is bit 2, so the map is 1 + 4 = 0x05.
        Assert.Equal(0x05, map);

        CheckBox ch37 = new CheckBox(), ch38 = new CheckBox(), ch39 = new CheckBox();
        // 0x06 sets bits 1 and 2, so channels 38 and 39 are checked and 37 is not.
        Assert.True(AccessorMethods.SetAdvChannelMap(ch37, ch38, ch39, 0x06));
        Assert.False(ch37.Checked);
        Assert.True(ch38.Checked && ch39.Checked);
    }
}

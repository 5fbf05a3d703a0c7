/*
 * Checks UlpbtUtils' PackUnpack helpers on fixed byte arrays: little-endian field reads and
 * writes, hex and ASCII text conversion, and BLE timing units converted to milliseconds.
 */
using System.Collections.Generic;
using UlpbtUtils;
using Xunit;

public class PackUnpackTests
{
    [Fact]
    public void FieldsAreReadAndWrittenLittleEndian()
    {
        byte[] packet = { 0x01, 0x34, 0x12, 0xEF, 0xCD, 0xAB, 0x89, 0x67, 0x45, 0x23, 0x01 };
        Assert.Equal(0x34, packet.GetByte(1));
        // GetDouble reads the same two bytes as GetUshort: 34 12 at offset 1 gives 0x1234.
        Assert.Equal(0x1234, PackUnpack.GetDouble(packet, 1));
        Assert.Equal(0x1234, PackUnpack.GetUshort(packet, 1));
        // The eight bytes from offset 3, EF CD AB 89 67 45 23 01, read lowest byte first, give
        // 0x0123456789ABCDEF.
        Assert.Equal(0x0123456789ABCDEFUL, PackUnpack.GetUlong(packet, 3));
        Assert.Equal(new byte[] { 0x12, 0xEF }, packet.GetRange(2, 2));

        var content = new List<byte>();
        PackUnpack.AddByte(0x01, ref content);
        PackUnpack.AddDouble(0x1234, ref content);
        PackUnpack.AddUlong(0x0123456789ABCDEFUL, ref content);
        PackUnpack.AddRange(new byte[] { 0xAA }, ref content);
        Assert.Equal(new byte[] { 0x01, 0x34, 0x12, 0xEF, 0xCD, 0xAB, 0x89, 0x67, 0x45, 0x23, 0x01, 0xAA }, content.ToArray());
        Assert.Equal(new byte[] { 0x34, 0x12 }, PackUnpack.GetByteArray(0x1234));
        // A ulong always packs to eight bytes, even when its value is 1.
        Assert.Equal(8, PackUnpack.GetByteArray(1UL).Length);

        byte[] key = { 1, 2, 3 };
        PackUnpack.ChangeEndianness(ref key);
        Assert.Equal(new byte[] { 3, 2, 1 }, key);
    }

    [Fact]
    public void HexAndAsciiTextRoundTrip()
    {
        byte[] data = { 0x00, 0x1A, 0xFF };
        Assert.Equal("001AFF", PackUnpack.ConvertByteArrayToHexString(data));
        // Spaces and dashes between pairs are skipped, and lower case is accepted. An odd count of
        // digits, as in "ABC", throws FormatException.
        Assert.Equal(data, PackUnpack.ConvertHexStringToByteArray("00 1a-FF"));
        Assert.Throws<System.FormatException>(() => PackUnpack.ConvertHexStringToByteArray("ABC"));

        byte[] ascii = PackUnpack.ConvertAsciiStringToByteArray("Ulpbt");
        Assert.Equal("Ulpbt", PackUnpack.ConvertByteArrayToAsciiString(ascii));
        // With the second argument true, the unprintable 0x07 is shown as a dot.
        Assert.Equal("A.B", PackUnpack.ConvertByteArrayToAsciiString(new byte[] { 0x41, 0x07, 0x42 }, true));
    }

    [Fact]
    public void BleUnitsConvertToMilliseconds()
    {
        // Scan and advertising intervals use 0.625 ms units: 4 gives 2.5 and 0x4000 (16384) gives
        // 10240.
        Assert.Equal(2.5, PackUnpack.ConvertScanIntervalToMs(4));
        Assert.Equal(10240, PackUnpack.ConvertAdvIntervalToMs(0x4000));
        // Connection intervals use 1.25 ms units: 6 gives 7.5 and 0x0C80 (3200) gives 4000.
        // Supervision timeouts use 10 ms units, so 3200 gives 32000.
        Assert.Equal(7.5, PackUnpack.ConvertConnIntervalToMs(6));
        Assert.Equal(4000, PackUnpack.ConvertConnIntervalToMs(0x0C80));
        Assert.Equal(32000, PackUnpack.ConvertSupervisionTimeoutToMs(0x0C80));
        Assert.Equal(0, PackUnpack.ConvertSupervisionTimeoutToMs(0));
    }
}

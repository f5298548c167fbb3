/*
 * Pins down HexConverter's helpers: formatting bytes as spaced uppercase pairs, parsing hex text
 * mixed with 0x prefixes and separators, regrouping hex text, comparing byte arrays, and comparing
 * version strings by their numeric parts.
 */
using Xunit;

public class HexConverterTests
{
    [Theory]
    [InlineData(new byte[] { 0x0A, 0xFF, 0x00 }, "0A FF 00")]
    [InlineData(null, "")]
    public void ToHexString_UppercasePairsSpaced(byte[] bytes, string expected)
    {
        // A null array gives an empty string.
        Assert.Equal(expected, HexConverter.ToHexString(bytes));
    }

    [Theory]
    [InlineData("0x0A ff,0x1b0x2C", new byte[] { 0x0A, 0xFF, 0x1B, 0x2C })]
    [InlineData("0x1, 0x2F", new byte[] { 0x12, 0xF0 })]
    [InlineData(null, null)]
    public void FromHexString_DropsPrefixesAndSeparators_PadsOddRight(string text, byte[] expected)
    {
        // Odd digit counts are padded on the right, so 1 and 2F become 12 F0, not 01 2F; null text
        // gives null.
        Assert.Equal(expected, HexConverter.FromHexString(text));
    }

    [Theory]
    [InlineData("0A1b2C", "0A 1b 2C")]
    [InlineData("0xab-0xc", "ab c0")]
    public void NormalizeHex_SpacesPairsKeepsCase(string text, string expected)
    {
        // Case is kept, and the odd c becomes c0, as in FromHexString.
        Assert.Equal(expected, HexConverter.NormalizeHex(text));
    }

    [Theory]
    [InlineData(new byte[] { 1, 2 }, new byte[] { 1, 2 }, true)]
    [InlineData(new byte[] { 1, 2 }, new byte[] { 1, 2, 3 }, false)]
    [InlineData(new byte[] { 1, 2 }, new byte[] { 1, 3 }, false)]
    public void ByteArraysEqual_ComparesLengthAndEachByte(byte[] a, byte[] b, bool expected)
    {
        // Arrays of different lengths are unequal before any byte is compared.
        Assert.Equal(expected, HexConverter.ByteArraysEqual(a, b));
    }

    [Theory]
    [InlineData("v1.9 beta", "ver 1.10", true)]
    [InlineData("1.10", "1.9", false)]
    [InlineData("1.9", "", false)]
    [InlineData("", "1.0", true)]
    [InlineData("none", "1.0", false)]
    public void IsNewerVersion_ComparesNumericParts(string current, string latest, bool expected)
    {
        // Letters are skipped, so 1.9 is compared with 1.10 and 10 beats 9; an empty current is
        // older than 1.0, but none, with no digits, is not.
        Assert.Equal(expected, HexConverter.IsNewerVersion(current, latest));
    }
}

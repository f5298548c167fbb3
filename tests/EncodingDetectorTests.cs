/*
 * Checks that EncodingDetector.DetectFileEncoding chooses by byte-order mark, or otherwise by
 * scanning for valid UTF-8, with gb2312 for other bytes. Each byte pattern goes through a
 * temporary file, because the detector takes a path.
 */
using System.IO;
using System.Text;
using Xunit;

public class EncodingDetectorTests
{
    static Encoding Detect(byte[] bytes)
    {
        // The temporary file is deleted in finally, even when detection throws.
        string path = Path.GetTempFileName();
        try
        {
            File.WriteAllBytes(path, bytes);
            return EncodingDetector.DetectFileEncoding(path);
        }
        finally
        {
            File.Delete(path);
        }
    }

    // Code pages: 1200 UTF-16 LE, 1201 UTF-16 BE, 65001 UTF-8, 936 gb2312. A marked UTF-8 file
    // gets Encoding.UTF8 (with a preamble), an unmarked one an encoding without one.
    [Theory]
    [InlineData(new byte[] { 0xFF, 0xFE, 0x41, 0x00 }, 1200, 2)]
    [InlineData(new byte[] { 0xFE, 0xFF, 0x00, 0x41 }, 1201, 2)]
    [InlineData(new byte[] { 0xEF, 0xBB, 0xBF, 0x68, 0xC3, 0xA9, 0x6C }, 65001, 3)]
    [InlineData(new byte[] { 0x68, 0xC3, 0xA9, 0x6C, 0x6C, 0x6F }, 65001, 0)]
    [InlineData(new byte[] { 0x78, 0xC4, 0xE3, 0x61, 0x62 }, 936, 0)]
    [InlineData(new byte[] { 0x41, 0xB0, 0xA1, 0x42 }, 936, 0)]
    public void DetectFileEncoding_ByMarkOrUtf8Scan(byte[] bytes, int codePage, int preamble)
    {
        Encoding encoding = Detect(bytes);
        Assert.Equal(codePage, encoding.CodePage);
        Assert.Equal(preamble, encoding.GetPreamble().Length);
    }

    [Fact]
    public void DetectFileEncoding_UnderThreeBytesIsDefault()
    {
        // Two bytes, even a UTF-16 mark, are too few, and the result is the very Encoding.Default
        // instance.
        Assert.Same(Encoding.Default, Detect(new byte[] { 0xFF, 0xFE }));
    }
}

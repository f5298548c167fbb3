/*
 * Guesses a file's text encoding from its first bytes. A UTF-16 byte order mark decides at once;
 * otherwise the stream is scanned for well-formed UTF-8, and gb2312 is the fallback.
 * DetectFileEncoding opens the file and passes the stream to DetectEncoding, which reads the mark
 * and leaves the stream positioned where IsUTF8Encoding should start reading.
 */
using System.IO;
using System.Text;

internal static class EncodingDetector
{
    public static Encoding DetectFileEncoding(string filePath)
    {
        using (var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
        {
            Encoding detectedEncoding = DetectEncoding(fileStream);
            fileStream.Close();
            return detectedEncoding;
        }
    }

    private static Encoding DetectEncoding(FileStream fileStream)
    {
        // Files shorter than three bytes are never scanned, so even a one-byte ASCII file gets
        // Encoding.Default.
        if (fileStream.Length < 3)
            return Encoding.Default;

        byte[] byteOrderMark = new byte[3];
        fileStream.Read(byteOrderMark, 0, 3);
        Encoding detectedEncoding = Encoding.GetEncoding("gb2312");
        if (byteOrderMark[0] == 0xFE && byteOrderMark[1] == 0xFF)
            detectedEncoding = Encoding.BigEndianUnicode; //UTF-16BE
        else if (byteOrderMark[0] == 0xFF && byteOrderMark[1] == 0xFE)
            detectedEncoding = Encoding.Unicode; //UTF-16LE
        else
        {
            bool hasUtf8Bom = byteOrderMark[0] == 0xEF && byteOrderMark[1] == 0xBB && byteOrderMark[2] == 0xBF;
            // With a UTF-8 mark the scan starts just after it; otherwise the stream is rewound so
            // the first three bytes are checked too.
            if (!hasUtf8Bom)
                fileStream.Seek(0, SeekOrigin.Begin);

            // Pure ASCII also passes the scan, so such files come back as UTF-8 without a mark
            // rather than gb2312.
            if (IsUTF8Encoding(fileStream))
                detectedEncoding = hasUtf8Bom ? Encoding.UTF8 : new UTF8Encoding(false);
        }
        return detectedEncoding;
    }

    private static bool IsUTF8Encoding(FileStream fileStream)
    {
        byte TOP_TWO_BITS_MASK =  192;      // 1100 0000
        byte CONTINUATION_BYTE = 128;  // 1000 0000

        int i;
        byte[] oneByte = new byte[1];
        while (fileStream.Read(oneByte, 0, 1) > 0)
        { 
            // If start with 0, then it is ASCII
            byte c = oneByte[0];
            if (c < 128)
                continue;

            // A continuation byte 10xxxxxx cannot start a character.
            if ((c & TOP_TWO_BITS_MASK) == CONTINUATION_BYTE)
                return false;

            byte b = oneByte[0];
            i = 0;
            // Example: lead byte 0xE4 (1110 0100) shifts to 1100 1000; the loop counts two more
            // ones, so two continuation bytes must follow.
            b <<= 1; // Start from bit right after first '1'
            // Count how many '1's we have
            while ((b & 128) != 0)
            {
                i++;
                b <<= 1;
            }

            // Now we can read following content
            for (int j = 0; j < i; j++)
            {
                // A sequence cut short by end of file counts as not UTF-8.
                if (fileStream.Read(oneByte, 0, 1) <= 0)
                    return false;

                // According to the definition of variable length encoding
                if ((oneByte[0] & TOP_TWO_BITS_MASK) != CONTINUATION_BYTE)
                    return false;
            }
        }
        return true;
    }
}

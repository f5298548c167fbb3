/*
 * Converts bytes to space-separated uppercase hex and back, compares byte arrays and compares
 * version strings. FromHexString and NormalizeHex clean their input with the same steps.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

internal static class HexConverter
{
    public static string ToHexString(byte[] bytes)
    {
        string hexText = "";
        if (bytes == null)
            return hexText;

        for (int i = 0; i < bytes.Length; i++)
        {
            hexText += string.Format("{0:X2}", bytes[i]);
            if (i < bytes.Length - 1)
                hexText += " ";
        }
        return hexText;
    }

    public static byte[] FromHexString(string hexText)
    {
        if (hexText == null)
            return null;

        // Example: "0x1 a b" loses its 0x prefix, then every non-hex character, giving "1ab"; the
        // odd count gets a trailing 0, so the bytes are 0x1A and 0xB0.
        string digits = Regex.Replace(hexText, "0[xX]", "");
        digits = new Regex("[^0-9A-Fa-f]").Replace(digits, "");
        if (digits.Length % 2 == 1)
            digits += "0";

        try
        {
            var bytes = new List<byte>();
            for (int i = 0; i < digits.Length; i += 2)
                bytes.Add(Convert.ToByte(digits.Substring(i, 2), 16));
            return bytes.ToArray();
        }
        catch
        {
            return null;
        }
    }

    public static string NormalizeHex(string hexText)
    {
        if (hexText == null)
            return null;

        string digits = Regex.Replace(hexText, "0[xX]", "");
        digits = new Regex("[^0-9A-Fa-f]").Replace(digits, "");
        if (digits.Length % 2 == 1)
            digits += "0";

        // Adds a space after each pair except the last, so "abcd" becomes "ab cd"; letter case is
        // kept as typed.
        return Regex.Replace(digits, "(.{2})(?!$)", "$1 ");
    }

    /// <summary>
    /// Both arrays must be non-null; lengths are compared first so the loop stays in bounds.
    /// </summary>
    public static bool ByteArraysEqual(byte[] first, byte[] second)
    {
        if (first.Length != second.Length)
            return false;

        for (int i = 0; i < first.Length; i++)
        {
            if (first[i] != second[i])
                return false;
        }
        return true;
    }

    public static bool IsNewerVersion(string currentVersion, string latestVersion)
    {
        if (latestVersion == "")
            return false;
        if (currentVersion == "")
            return true;

        // Takes the first number with two to four dotted parts, so "v1.2.3 beta" compares as
        // 1.2.3. If either string has none, the Version constructor throws and the result is
        // false.
        var versionRegex = new Regex(@"\d+(\.\d+){1,3}");
        string current = versionRegex.Match(currentVersion).Value;
        string latest = versionRegex.Match(latestVersion).Value;
        try
        {
            Version currentParsed = new Version(current);
            if (new Version(latest) > currentParsed)
                return true;
        }
        catch
        {
        }
        return false;
    }
}

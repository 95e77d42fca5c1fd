/*
 * Converts a string to bytes using UTF-32, four bytes per code point.
 */
using System.Text;

public static class StringExtensions
{
    public static byte[] ToByteArray(this string str)
    {
        return Encoding.UTF32.GetBytes(str);
    }
}

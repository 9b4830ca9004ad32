/*
 * Copies a SecureString's characters into a plain char array. It marshals the string into
 * unmanaged UTF-16 memory, then zeroes and frees that buffer.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

internal static class SecureStringExtensions
{
    public static char[] ToCharArray(this SecureString value)
    {
        if (value == null)
        {
            return null;
        }
        char[] chars = new char[value.Length];
        IntPtr buffer = Marshal.SecureStringToCoTaskMemUnicode(value);
        for (int i = 0; i < value.Length; i++)
        {
            // Each UTF-16 unit is two bytes, so character 3 is read at byte offset 6.
            chars[i] = (char)Marshal.ReadInt16(buffer, i * 2);
        }
        Marshal.ZeroFreeCoTaskMemUnicode(buffer);
        return chars;
    }
}

/*
 * Returns the MD5 of a string's UTF-8 bytes as 32 lowercase hex characters.
 */
using System;
using System.Security.Cryptography;
using System.Text;

public static class StringExtentions
{
    public static string Md5Sum(this string value)
    {
        return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(value))).ToLowerInvariant();
    }
}

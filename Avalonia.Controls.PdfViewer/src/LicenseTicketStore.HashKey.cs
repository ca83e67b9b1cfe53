#nullable enable

using System;
using System.Security.Cryptography;
using System.Text;

internal partial class LicenseTicketStore
{
    /// <summary>
    /// SHA-256 of the key's UTF-8 bytes, in Base64.
    /// </summary>
    private static string HashKey(
        string key)
    {
        return Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(key)));
    }
}

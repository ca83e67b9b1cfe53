using System;
using System.Security.Cryptography;
using System.Text;

internal partial class TicketStore
{
    /// <summary>
    /// Base64 of the key's SHA-256 hash, so equal keys always name the same file.
    /// </summary>
    private static string GetKeyHash(string key) => Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(key)));
}

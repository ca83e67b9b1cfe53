// Stand-in for the maker's cryptography library: keys derived from a fixed seed.
using System;
using System.Security.Cryptography;

namespace Daldevel.Cryptography
{
    /// <summary>
    /// The same seed always gives the same key text (Base64 of the seed's SHA-256 hash).
    /// </summary>
    public static class KeyGenerator
    {
        public static string FromSeed(int seed) => Convert.ToBase64String(SHA256.HashData(BitConverter.GetBytes(seed)));
    }
}

// Stand-in for the maker's cryptography library: encryption with a shared key.
using System;
using System.Security.Cryptography;
using System.Text;

namespace Daldevel.Cryptography
{
    /// <summary>
    /// Authenticated encryption with a key of any length: the key is hashed to 256 bits, the data sealed with
    /// AES-GCM. The cipher text is a 4-byte header (signature 0x0D 0x0C, type, version), the 12-byte nonce, the
    /// sealed data and the 16-byte tag. Decrypt throws on a wrong key or altered data.
    /// </summary>
    public static class Managed
    {
        private const int HeaderSize = 4, NonceSize = 12, TagSize = 16;
        private const byte Signature1 = 0x0D, Signature2 = 0x0C, CipherType = 2, Version = 1;

        public static byte[] GenerateKey(int keySize = 32) => RandomNumberGenerator.GetBytes(keySize);

        public static byte[] Encrypt(byte[] data, byte[] key, byte[] aad = null)
        {
            var result = new byte[HeaderSize + NonceSize + data.Length + TagSize];
            result[0] = Signature1; result[1] = Signature2; result[2] = CipherType; result[3] = Version;
            var nonce = result.AsSpan(HeaderSize, NonceSize);
            RandomNumberGenerator.Fill(nonce);
            using var aes = new AesGcm(SHA256.HashData(key), TagSize);
            aes.Encrypt(nonce, data, result.AsSpan(HeaderSize + NonceSize, data.Length), result.AsSpan(result.Length - TagSize), aad);
            return result;
        }

        public static byte[] Decrypt(byte[] data, byte[] key, byte[] aad = null)
        {
            if (data == null || data.Length < HeaderSize + NonceSize + TagSize || data[0] != Signature1 || data[1] != Signature2 || data[2] != CipherType)
            {
                throw new CryptographicException("Invalid cipher text.");
            }

            var plain = new byte[data.Length - HeaderSize - NonceSize - TagSize];
            using var aes = new AesGcm(SHA256.HashData(key), TagSize);
            aes.Decrypt(data.AsSpan(HeaderSize, NonceSize), data.AsSpan(HeaderSize + NonceSize, plain.Length), data.AsSpan(data.Length - TagSize), plain, aad);
            return plain;
        }

        public static byte[] EncryptWithKey(byte[] data, byte[] key, byte[] aad = null) => Encrypt(data, key, aad);

        public static byte[] EncryptWithKey(string data, byte[] key) => Encrypt(Encoding.UTF8.GetBytes(data), key);

        public static string EncryptWithKeyAsBase64String(byte[] data, byte[] key, byte[] aad = null) => Convert.ToBase64String(Encrypt(data, key, aad));

        public static string EncryptWithKeyAsBase64String(string data, byte[] key) => data == null ? null : EncryptWithKeyAsBase64String(Encoding.UTF8.GetBytes(data), key);

        public static byte[] DecryptWithKey(byte[] data, byte[] key, byte[] aad = null) => Decrypt(data, key, aad);

        /// <summary>
        /// The UTF-8 text of the data, or null when it isn't cipher text for that key.
        /// </summary>
        public static string DecryptWithKeyAsUtf8String(byte[] data, byte[] key)
        {
            try
            {
                return Encoding.UTF8.GetString(Decrypt(data, key));
            }
            catch (CryptographicException)
            {
                return null;
            }
        }

        /// <summary>
        /// The same for Base64 cipher text; text that isn't Base64 gives null too.
        /// </summary>
        public static string DecryptWithKeyAsUtf8String(string data, byte[] key)
        {
            if (string.IsNullOrEmpty(data))
            {
                return null;
            }

            var bytes = new byte[data.Length];
            return Convert.TryFromBase64String(data, bytes, out var length) ? DecryptWithKeyAsUtf8String(bytes[..length], key) : null;
        }

        public static string DecryptWithKeyAsString(byte[] data, byte[] key) => DecryptWithKeyAsUtf8String(data, key);
    }
}

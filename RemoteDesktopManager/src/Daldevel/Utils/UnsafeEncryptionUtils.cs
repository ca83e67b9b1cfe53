using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Daldevel.Utils
{
    /// <summary>
    /// Encryption in formats other programs read, which are weaker than the program's own.
    /// </summary>
    public static class UnsafeEncryptionUtils
    {
        /// <summary>
        /// The text encrypted in the format of the Gibberish AES script (OpenSSL's "enc -aes-256-cbc"): Base64 of
        /// "Salted__", an 8-byte random salt and the AES-256-CBC cipher text, the key and IV derived from the password
        /// and salt with MD5 (EVP_BytesToKey), so that a page can decrypt it in the browser.
        /// </summary>
        public static string GibberishAesEncrypt(string plainText, string password)
        {
            var salt = RandomNumberGenerator.GetBytes(8);
            var passwordBytes = Encoding.UTF8.GetBytes(password);
            var keyAndIv = new byte[48];
            var block = Array.Empty<byte>();
            for (var filled = 0; filled < keyAndIv.Length; filled += block.Length)
            {
                block = MD5.HashData(block.Concat(passwordBytes).Concat(salt).ToArray());
                Array.Copy(block, 0, keyAndIv, filled, Math.Min(block.Length, keyAndIv.Length - filled));
            }

            using var aes = Aes.Create();
            aes.Key = keyAndIv[..32];
            var cipherText = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), keyAndIv[32..], PaddingMode.PKCS7);
            return Convert.ToBase64String(Encoding.ASCII.GetBytes("Salted__").Concat(salt).Concat(cipherText).ToArray());
        }

        /// <summary>
        /// SHA-1 of the UTF-8 text, in Base64: a key for lookups, not for protecting anything.
        /// </summary>
        public static string CreateSHAHash(string value)
        {
            return Convert.ToBase64String(SHA1.HashData(Encoding.UTF8.GetBytes(value ?? string.Empty)));
        }
    }
}

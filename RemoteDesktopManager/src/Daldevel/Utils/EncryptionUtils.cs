using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Daldevel.Utils
{
    /// <summary>
    /// Pass-phrase encryption behind EncryptionManager's EncryptBasic/DecryptBasic: AES-256-CBC with a key
    /// derived from the pass phrase (PBKDF2, SHA-256) and a random salt and IV, both written before the
    /// cipher text. The string forms read and write Base64.
    /// </summary>
    public static class EncryptionUtils
    {
        private const int SaltSize = 16;
        private const int IVSize = 16;
        private const int Iterations = 10000;

        public static string Encrypt(string plainText, string passPhrase)
        {
            if (string.IsNullOrEmpty(plainText))
            {
                return string.Empty;
            }

            return Convert.ToBase64String(Encrypt(Encoding.UTF8.GetBytes(plainText), passPhrase));
        }

        /// <summary>
        /// Empty for an empty text, and for a text this pass phrase did not encrypt.
        /// </summary>
        public static string Decrypt(string cipherText, string passPhrase)
        {
            if (string.IsNullOrEmpty(cipherText))
            {
                return string.Empty;
            }

            try
            {
                return Encoding.UTF8.GetString(Decrypt(Convert.FromBase64String(cipherText), passPhrase));
            }
            catch (Exception ex) when (ex is FormatException || ex is CryptographicException)
            {
                return string.Empty;
            }
        }

        public static byte[] Encrypt(byte[] data, string passPhrase)
        {
            byte[] salt = RandomNumberGenerator.GetBytes(SaltSize);
            byte[] iv = RandomNumberGenerator.GetBytes(IVSize);
            using (Aes aes = Aes.Create())
            {
                aes.Key = DeriveKey(passPhrase, salt);
                byte[] cipher = aes.EncryptCbc(data ?? [], iv);
                return [.. salt, .. iv, .. cipher];
            }
        }

        /// <summary>
        /// Throws CryptographicException when the data is not this pass phrase's.
        /// </summary>
        public static byte[] Decrypt(byte[] data, string passPhrase)
        {
            if (data == null || data.Length < SaltSize + IVSize)
            {
                throw new CryptographicException("The data is not encrypted data.");
            }

            using (Aes aes = Aes.Create())
            {
                aes.Key = DeriveKey(passPhrase, data.AsSpan(0, SaltSize).ToArray());
                return aes.DecryptCbc(data.AsSpan(SaltSize + IVSize), data.AsSpan(SaltSize, IVSize));
            }
        }

        public static Stream Encrypt(Stream plainText, string passPhrase)
        {
            using (MemoryStream buffer = new MemoryStream())
            {
                plainText.CopyTo(buffer);
                return new MemoryStream(Encrypt(buffer.ToArray(), passPhrase));
            }
        }

        /// <summary>
        /// SHA-256 of the UTF-8 text, in Base64.
        /// </summary>
        public static string CreateSHAHash(string value)
        {
            return Convert.ToBase64String(CreateSHAHashByte(value));
        }

        public static byte[] CreateSHAHashByte(string value)
        {
            return SHA256.HashData(Encoding.UTF8.GetBytes(value ?? string.Empty));
        }

        private static byte[] DeriveKey(string passPhrase, byte[] salt)
        {
            return Rfc2898DeriveBytes.Pbkdf2(passPhrase ?? string.Empty, salt, Iterations, HashAlgorithmName.SHA256, 32);
        }
    }
}

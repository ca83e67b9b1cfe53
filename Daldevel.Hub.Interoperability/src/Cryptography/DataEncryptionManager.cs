using System;
using System.Security.Cryptography;
using System.Text;
using Daldevel.Hub.Interoperability.Common;

namespace Daldevel.Hub.Interoperability.Cryptography
{
    /// <summary>
    /// Encrypts the sensitive values a Hub keeps. V1 uses the session key shared with the server
    /// (<see cref="EncryptionUtils"/>, texts as hex); V2 uses the company key with AES-256-GCM
    /// (nonce, tag, cipher text; texts as Base64), which the server never sees in clear. Null or empty
    /// values are returned as they are.
    /// </summary>
    public static class DataEncryptionManager
    {
        private const int NonceSize = 12;
        private const int TagSize = 16;
        private const int SaltSize = 16;
        private const int KeyDerivationIterations = 100000;

        #region V1

        public static string EncryptPasswordV1(string password, byte[] sessionKey)
        {
            return string.IsNullOrEmpty(password) ? password : StringHelper.ByteArrayToHexString(EncryptionUtils.AesWithIVEncrypt(Encoding.UTF8.GetBytes(password), sessionKey));
        }

        public static string DecryptPasswordV1(string password, byte[] sessionKey)
        {
            return string.IsNullOrEmpty(password) ? password : Encoding.UTF8.GetString(EncryptionUtils.AesWithIVDecrypt(StringHelper.HexStringToByteArray(password), sessionKey));
        }

        public static byte[] EncryptFileV1(byte[] file, byte[] sessionKey)
        {
            return file == null || file.Length == 0 ? file : EncryptionUtils.AesWithIVEncrypt(file, sessionKey);
        }

        public static byte[] DecryptFileV1(byte[] file, byte[] sessionKey)
        {
            return file == null || file.Length == 0 ? file : EncryptionUtils.AesWithIVDecrypt(file, sessionKey);
        }

        #endregion

        #region V2

        /// <summary>
        /// Encrypts with the company key; a null nonce takes a random one.
        /// </summary>
        public static string EncryptPasswordV2(string password, byte[] companyKey, byte[] nonce)
        {
            return string.IsNullOrEmpty(password) ? password : Convert.ToBase64String(EncryptV2(Encoding.UTF8.GetBytes(password), companyKey, nonce));
        }

        public static string DecryptPasswordV2(string password, byte[] companyKey)
        {
            return string.IsNullOrEmpty(password) ? password : Encoding.UTF8.GetString(DecryptV2(Convert.FromBase64String(password), companyKey));
        }

        public static byte[] EncryptFileV2(byte[] file, byte[] companyKey)
        {
            return file == null || file.Length == 0 ? file : EncryptV2(file, companyKey, null);
        }

        public static byte[] DecryptFileV2(byte[] file, byte[] companyKey)
        {
            return file == null || file.Length == 0 ? file : DecryptV2(file, companyKey);
        }

        /// <summary>
        /// Decrypts data that was encrypted with a key derived from the password (PBKDF2-SHA256 over the
        /// 16-byte salt written first). A wrong password fails the tag check and throws.
        /// </summary>
        public static byte[] DecryptDataWithPassword(byte[] data, string password)
        {
            var key = Rfc2898DeriveBytes.Pbkdf2(password, data.AsSpan(0, SaltSize), KeyDerivationIterations, HashAlgorithmName.SHA256, 32);
            return DecryptV2(data.AsSpan(SaltSize).ToArray(), key);
        }

        private static byte[] EncryptV2(byte[] data, byte[] key, byte[] nonce)
        {
            var result = new byte[NonceSize + TagSize + data.Length];
            (nonce ?? RandomNumberGenerator.GetBytes(NonceSize)).CopyTo(result, 0);
            using (var aes = new AesGcm(key, TagSize))
            {
                aes.Encrypt(result.AsSpan(0, NonceSize), data, result.AsSpan(NonceSize + TagSize), result.AsSpan(NonceSize, TagSize));
            }
            return result;
        }

        private static byte[] DecryptV2(byte[] data, byte[] key)
        {
            var result = new byte[data.Length - NonceSize - TagSize];
            using (var aes = new AesGcm(key, TagSize))
            {
                aes.Decrypt(data.AsSpan(0, NonceSize), data.AsSpan(NonceSize + TagSize), data.AsSpan(NonceSize, TagSize), result);
            }
            return result;
        }

        #endregion
    }
}

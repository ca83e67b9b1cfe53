using System;
using System.Security.Cryptography;

namespace Daldevel.Hub.Interoperability.Cryptography
{
    /// <summary>
    /// AES-256-CBC with PKCS7 padding; the random 16-byte IV is written before the cipher text.
    /// This is also how the V1 server reads the master key sent at sign-in.
    /// </summary>
    public static class EncryptionUtils
    {
        private const int IVSize = 16;

        public static byte[] AesWithIVEncrypt(byte[] data, byte[] key)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = key;
                var iv = RandomNumberGenerator.GetBytes(IVSize);
                var cipher = aes.EncryptCbc(data, iv);

                var result = new byte[IVSize + cipher.Length];
                iv.CopyTo(result, 0);
                cipher.CopyTo(result, IVSize);
                return result;
            }
        }

        public static byte[] AesWithIVDecrypt(byte[] data, byte[] key)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = key;
                return aes.DecryptCbc(data.AsSpan(IVSize), data.AsSpan(0, IVSize));
            }
        }
    }
}

using System.Security.Cryptography;

namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    /// <summary>
    /// Block decryption for the files the importers read: CBC mode with no padding removed, so the caller trims the
    /// result to the length the file stores.
    /// </summary>
    public static class Cipher
    {
        public enum Type
        {
            Aes256
        }

        /// <summary>Aes256 takes a 32-byte key and a 16-byte IV.</summary>
        public static byte[] Decrypt(byte[] data, Type type, byte[] key, byte[] iv)
        {
            using var aes = Aes.Create();
            aes.Key = key;
            return aes.DecryptCbc(data, iv, PaddingMode.None);
        }
    }
}

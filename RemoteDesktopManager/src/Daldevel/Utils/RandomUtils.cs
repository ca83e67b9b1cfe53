using System.Security.Cryptography;

namespace Daldevel.Utils
{
    public static class RandomUtils
    {
        /// <summary>
        /// Fills the buffer with cryptographically strong random bytes.
        /// </summary>
        public static void GetBytes(byte[] buffer)
        {
            RandomNumberGenerator.Fill(buffer);
        }
    }
}

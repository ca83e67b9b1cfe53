// Stand-in for the maker's cryptography library: Argon2id key derivation, over the served Konscious package.
using System;
using System.Security.Cryptography;
using Konscious.Security.Cryptography;

namespace Daldevel.Cryptography.Argon2
{
    /// <summary>
    /// The salt and costs of an Argon2id derivation. A new instance has a random salt; ToByteArray and
    /// FromByteArray carry the parameters beside what they protect, so the key can be derived again.
    /// </summary>
    public class Argon2Parameters
    {
        private const int SaltSize = 16;

        public byte[] Salt { get; set; } = RandomNumberGenerator.GetBytes(SaltSize);

        public uint Iterations { get; set; } = 3;

        /// <summary>Memory cost in KiB.</summary>
        public uint Memory { get; set; } = 65536;

        /// <summary>Degree of parallelism.</summary>
        public uint Lanes { get; set; } = 2;

        public int KeyLength { get; set; } = 32;

        /// <summary>Iterations, memory, parallelism and key length (4 bytes each, little-endian), then the salt.</summary>
        public byte[] ToByteArray()
        {
            var result = new byte[16 + Salt.Length];
            BitConverter.TryWriteBytes(result.AsSpan(0, 4), Iterations);
            BitConverter.TryWriteBytes(result.AsSpan(4, 4), Memory);
            BitConverter.TryWriteBytes(result.AsSpan(8, 4), Lanes);
            BitConverter.TryWriteBytes(result.AsSpan(12, 4), KeyLength);
            Salt.CopyTo(result, 16);
            return result;
        }

        public static Argon2Parameters FromByteArray(byte[] bytes)
        {
            if (bytes == null || bytes.Length < 16 + 8)
                throw new DaldevelCryptoException("Invalid Argon2 parameters.");

            return new Argon2Parameters
            {
                Iterations = BitConverter.ToUInt32(bytes, 0),
                Memory = BitConverter.ToUInt32(bytes, 4),
                Lanes = BitConverter.ToUInt32(bytes, 8),
                KeyLength = BitConverter.ToInt32(bytes, 12),
                Salt = bytes[16..],
            };
        }

        internal byte[] Derive(byte[] password)
        {
            using var argon2 = new Argon2id(password)
            {
                Salt = Salt,
                Iterations = (int)Iterations,
                MemorySize = (int)Memory,
                DegreeOfParallelism = (int)Lanes,
            };
            return argon2.GetBytes(KeyLength);
        }
    }
}

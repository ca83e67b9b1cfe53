// Stand-in for the maker's cryptography library: encryption with a shared key, with a password, and with a key pair.
using System;
using System.Security.Cryptography;
using System.Text;
using Daldevel.Cryptography.Argon2;

namespace Daldevel.Cryptography
{
    /// <summary>
    /// Authenticated encryption. Every cipher text starts with a 4-byte header (signature 0x0D 0x0C, the data type,
    /// the version), then:
    /// <list type="bullet">
    /// <item>with a key (any length, hashed to 256 bits): the 12-byte nonce, the AES-GCM sealed data and the 16-byte tag;</item>
    /// <item>with a password: a 16-byte salt and the iteration count (4 bytes), then the same, the key derived with PBKDF2-SHA256;</item>
    /// <item>with a public key (ECDH P-256): the ephemeral public key's length (2 bytes) and the key, then the same,
    /// the key being the hash of the shared secret.</item>
    /// </list>
    /// Decrypting with a wrong key, or altered data, throws DaldevelCryptoException.
    /// </summary>
    public static class Managed
    {
        internal const int HeaderSize = 4, NonceSize = 12, TagSize = 16, SaltSize = 16;
        internal const byte Signature1 = 0x0D, Signature2 = 0x0C, Version = 1;
        private const int DefaultIterations = 10000;

        public static byte[] GenerateKey(int keySize = 32) => RandomNumberGenerator.GetBytes(keySize);

        public static byte[] Encrypt(byte[] data, byte[] key, byte[] aad = null) => Seal(DataType.Ciphertext, Array.Empty<byte>(), data, SHA256.HashData(key), aad);

        public static byte[] Encrypt(string data, byte[] key) => Encrypt(Encoding.UTF8.GetBytes(data), key);

        public static byte[] Decrypt(this byte[] data, byte[] key, byte[] aad = null)
        {
            CheckHeader(data, DataType.Ciphertext, 0);
            return Open(data, HeaderSize, SHA256.HashData(key), aad);
        }

        public static byte[] EncryptWithKey(this byte[] data, byte[] key, byte[] aad = null) => Encrypt(data, key, aad);

        public static byte[] EncryptWithKey(this string data, byte[] key) => Encrypt(Encoding.UTF8.GetBytes(data), key);

        public static string EncryptWithKeyAsBase64String(this byte[] data, byte[] key, byte[] aad = null) => Convert.ToBase64String(Encrypt(data, key, aad));

        public static string EncryptWithKeyAsBase64String(this string data, byte[] key) => data == null ? null : EncryptWithKeyAsBase64String(Encoding.UTF8.GetBytes(data), key);

        public static byte[] DecryptWithKey(this byte[] data, byte[] key, byte[] aad = null) => Decrypt(data, key, aad);

        /// <summary>The key (or other bytes) sealed as Base64 text with this key.</summary>
        public static byte[] DecryptWithKey(this string data, byte[] key) => Decrypt(Convert.FromBase64String(data), key);

        /// <summary>
        /// The UTF-8 text of the data, or null when it isn't cipher text for that key.
        /// </summary>
        public static string DecryptWithKeyAsUtf8String(this byte[] data, byte[] key)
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
        public static string DecryptWithKeyAsUtf8String(this string data, byte[] key)
        {
            if (string.IsNullOrEmpty(data))
            {
                return null;
            }

            var bytes = new byte[data.Length];
            return Convert.TryFromBase64String(data, bytes, out var length) ? DecryptWithKeyAsUtf8String(bytes[..length], key) : null;
        }

        public static string DecryptWithKeyAsString(byte[] data, byte[] key) => DecryptWithKeyAsUtf8String(data, key);

        // With a password

        public static byte[] EncryptWithPassword(byte[] data, string password, int iterations = DefaultIterations, byte[] aad = null, CipherTextVersion version = CipherTextVersion.Version2) =>
            EncryptWithPassword(DataType.EncryptedDataWithPassword, data, password, iterations, aad);

        public static string EncryptWithPasswordAsBase64String(string data, string password, int iterations = DefaultIterations, byte[] aad = null, CipherTextVersion version = CipherTextVersion.Version2) =>
            data == null ? null : Convert.ToBase64String(EncryptWithPassword(DataType.Text, Encoding.UTF8.GetBytes(data), password, iterations, aad));

        public static string EncryptWithPasswordAsBase64String(byte[] data, string password, int iterations = DefaultIterations, byte[] aad = null) =>
            data == null ? null : Convert.ToBase64String(EncryptWithPassword(DataType.EncryptedDataWithPassword, data, password, iterations, aad));

        public static byte[] DecryptWithPassword(byte[] data, string password, byte[] aad = null)
        {
            CheckHeader(data, null, SaltSize + 4);
            var salt = data.AsSpan(HeaderSize, SaltSize);
            var iterations = BitConverter.ToInt32(data, HeaderSize + SaltSize);
            var key = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password ?? string.Empty), salt, iterations, HashAlgorithmName.SHA256, 32);
            return Open(data, HeaderSize + SaltSize + 4, key, aad);
        }

        /// <summary>The data sealed as Base64 with this password.</summary>
        public static byte[] DecryptWithPassword(string data, string password) => DecryptWithPassword(Convert.FromBase64String(data), password);

        public static string DecryptWithPasswordAsString(byte[] data, string password) => Encoding.UTF8.GetString(DecryptWithPassword(data, password));

        /// <summary>The text sealed as Base64 with this password; the iteration count is read from the data.</summary>
        public static string DecryptWithPasswordAsUtf8String(string data, string password, int iterations = DefaultIterations, byte[] aad = null) =>
            data == null ? null : Encoding.UTF8.GetString(DecryptWithPassword(Convert.FromBase64String(data), password, aad));

        /// <summary>A salted PBKDF2-SHA256 hash: iterations, salt and hash, Base64. The salt comes from the input, so one
        /// input always gives one hash (the dashboards use it as a stable id, e.g. a dismissed warning per serial).</summary>
        public static string HashPassword(byte[] password, int iterations = DefaultIterations)
        {
            var salt = SHA256.HashData(password).AsSpan(0, SaltSize).ToArray();
            var hash = Rfc2898DeriveBytes.Pbkdf2(password, salt, iterations, HashAlgorithmName.SHA256, 32);
            return $"{iterations}.{Convert.ToBase64String(salt)}.{Convert.ToBase64String(hash)}";
        }

        /// <summary>The same with the iteration count as callers give it unsigned.</summary>
        public static string HashPassword(byte[] password, uint iterations) => HashPassword(password, checked((int)iterations));

        /// <summary>The same for a hash kept as its UTF-8 bytes; no hash gives false.</summary>
        public static bool VerifyPassword(byte[] password, byte[] hash) => hash != null && VerifyPassword(password, Encoding.UTF8.GetString(hash));

        /// <summary>True when the password gives the hash HashPassword made; a malformed hash gives false.</summary>
        public static bool VerifyPassword(byte[] password, string hash)
        {
            var parts = hash?.Split('.');
            if (parts is not { Length: 3 } || !int.TryParse(parts[0], out var iterations))
                return false;

            try
            {
                var expected = Convert.FromBase64String(parts[2]);
                var actual = Rfc2898DeriveBytes.Pbkdf2(password, Convert.FromBase64String(parts[1]), iterations, HashAlgorithmName.SHA256, expected.Length);
                return CryptographicOperations.FixedTimeEquals(actual, expected);
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>A 256-bit key derived from the password with Argon2id and these parameters.</summary>
        public static byte[] DeriveKey(byte[] password, Argon2Parameters parameters) => parameters.Derive(password);

        /// <summary>The same derivation under the name the password security provider's window calls.</summary>
        public static byte[] DeriveKeyArgon2(byte[] password, Argon2Parameters parameters) => DeriveKey(password, parameters);

        // With a key pair

        public static KeyPair GenerateKeyPair()
        {
            using var ecdh = ECDiffieHellman.Create(ECCurve.NamedCurves.nistP256);
            return new KeyPair(ecdh.ExportSubjectPublicKeyInfo(), ecdh.ExportPkcs8PrivateKey());
        }

        /// <summary>The 256-bit secret two parties share: one's private key with the other's public key.</summary>
        public static byte[] MixKeyExchange(byte[] privateKey, byte[] peerPublicKey)
        {
            using var ecdh = ECDiffieHellman.Create();
            ecdh.ImportPkcs8PrivateKey(privateKey, out _);
            using var peer = ECDiffieHellman.Create();
            peer.ImportSubjectPublicKeyInfo(peerPublicKey, out _);
            return ecdh.DeriveKeyFromHash(peer.PublicKey, HashAlgorithmName.SHA256);
        }

        public static byte[] EncryptAsymmetric(this byte[] data, byte[] publicKey, byte[] aad = null)
        {
            var ephemeral = GenerateKeyPair();
            var key = MixKeyExchange(ephemeral.PrivateKey, publicKey);
            var prefix = new byte[2 + ephemeral.PublicKey.Length];
            BitConverter.TryWriteBytes(prefix.AsSpan(0, 2), (ushort)ephemeral.PublicKey.Length);
            ephemeral.PublicKey.CopyTo(prefix, 2);
            return Seal(DataType.Asymmetric, prefix, data, key, aad);
        }

        public static byte[] DecryptAsymmetric(this byte[] data, byte[] privateKey, byte[] aad = null)
        {
            CheckHeader(data, DataType.Asymmetric, 2);
            int length = BitConverter.ToUInt16(data, HeaderSize);
            if (data.Length < HeaderSize + 2 + length + NonceSize + TagSize)
                throw new DaldevelCryptoException("Invalid cipher text.");

            byte[] key;
            try
            {
                key = MixKeyExchange(privateKey, data.AsSpan(HeaderSize + 2, length).ToArray());
            }
            catch (CryptographicException e)
            {
                throw new DaldevelCryptoException("Invalid key.", e);
            }

            return Open(data, HeaderSize + 2 + length, key, aad);
        }

        // The sealed layout shared by every form

        private static byte[] EncryptWithPassword(DataType type, byte[] data, string password, int iterations, byte[] aad)
        {
            var prefix = new byte[SaltSize + 4];
            RandomNumberGenerator.Fill(prefix.AsSpan(0, SaltSize));
            BitConverter.TryWriteBytes(prefix.AsSpan(SaltSize), iterations);
            var key = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password ?? string.Empty), prefix.AsSpan(0, SaltSize), iterations, HashAlgorithmName.SHA256, 32);
            return Seal(type, prefix, data, key, aad);
        }

        private static byte[] Seal(DataType type, byte[] prefix, byte[] data, byte[] key, byte[] aad)
        {
            var start = HeaderSize + prefix.Length;
            var result = new byte[start + NonceSize + data.Length + TagSize];
            result[0] = Signature1; result[1] = Signature2; result[2] = (byte)type; result[3] = Version;
            prefix.CopyTo(result, HeaderSize);
            var nonce = result.AsSpan(start, NonceSize);
            RandomNumberGenerator.Fill(nonce);
            using var aes = new AesGcm(key, TagSize);
            aes.Encrypt(nonce, data, result.AsSpan(start + NonceSize, data.Length), result.AsSpan(result.Length - TagSize), aad);
            return result;
        }

        private static byte[] Open(byte[] data, int start, byte[] key, byte[] aad)
        {
            var plain = new byte[data.Length - start - NonceSize - TagSize];
            try
            {
                using var aes = new AesGcm(key, TagSize);
                aes.Decrypt(data.AsSpan(start, NonceSize), data.AsSpan(start + NonceSize, plain.Length), data.AsSpan(data.Length - TagSize), plain, aad);
            }
            catch (CryptographicException e)
            {
                throw new DaldevelCryptoException("The data could not be decrypted with this key.", e);
            }

            return plain;
        }

        /// <summary>Signature, type (any password type when null) and room for the prefix, the nonce and the tag.</summary>
        private static void CheckHeader(byte[] data, DataType? type, int prefixSize)
        {
            if (data == null || data.Length < HeaderSize + prefixSize + NonceSize + TagSize || !Utils.ValidateSignature(data, DataType.Ciphertext)
                || (type != null ? data[2] != (byte)type : data[2] != (byte)DataType.Text && data[2] != (byte)DataType.EncryptedDataWithPassword))
            {
                throw new DaldevelCryptoException("Invalid cipher text.");
            }
        }
    }

    /// <summary>A key pair for Managed's asymmetric encryption: the public key (SubjectPublicKeyInfo) and the private key (PKCS#8).</summary>
    public class KeyPair
    {
        public KeyPair(byte[] publicKey, byte[] privateKey)
        {
            PublicKey = publicKey;
            PrivateKey = privateKey;
        }

        public byte[] PublicKey { get; }

        public byte[] PrivateKey { get; }
    }

    /// <summary>What a cipher text holds; the third byte of its header.</summary>
    public enum DataType : byte
    {
        Text = 1,
        Ciphertext = 2,
        Encrypted = 3,
        EncryptedDataWithPassword = 4,
        Asymmetric = 5,
    }

    public enum CipherTextVersion
    {
        v0,
        Version1,
        Version2,
    }

    /// <summary>Data that isn't cipher text of the expected kind, or a key that doesn't open it.</summary>
    public class DaldevelCryptoException : CryptographicException
    {
        public DaldevelCryptoException(string message) : base(message)
        {
        }

        public DaldevelCryptoException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}

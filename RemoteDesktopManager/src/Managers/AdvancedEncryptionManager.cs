/*
 * Encrypts, decrypts and hashes data with AES-CBC and PBKDF2 in several versioned layouts, where a
 * leading version marker decides how a blob is parsed on the way back. The Advanced methods prefix
 * a 4-byte big-endian version and, for password use, a salt and iteration count. The Local methods
 * wrap a random data key under a password-derived key with a check hash, and the Fast and
 * ApplicationPassword methods prefix one version byte. The static master key is shared state:
 * GenerateEncryptionInfo creates it and stores it wrapped in the option service,
 * VerifyApplicationPassword restores it, and the ApplicationPassword methods use it when no key is
 * passed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class AdvancedEncryptionManager
    {
        #region Private constants
        /// <summary>
        /// Default PBKDF2 iteration count for DeriveKey when the caller passes none.
        /// </summary>
        private const int DefaultDeriveIterations = 132;
        private const int LegacyKeyIterations = 256;
        /// <summary>
        /// Iterations for the check hash of the wrapped data key in LocalEncrypt and
        /// LocalDecryptV2; both sides must use the same value.
        /// </summary>
        private const int VerificationKeyIterations = 131;
        /// <summary>
        /// Check-hash iterations for blobs read by LocalDecryptV1.
        /// </summary>
        private const int LegacyVerificationKeyIterations = 1132;
        
        /// <summary>
        /// AES key size in bits, so keys given to the cipher must be KeyLength (32) bytes.
        /// </summary>
        private const int KeySize = 256;

        /// <summary>
        /// PBKDF2 iterations for password-derived keys in the Local format, and the default count
        /// for GenerateEncryptionInfo.
        /// </summary>
        private const int PasswordIterations = 1021;
        /// <summary>
        /// Serves both as the number of extra SHA-512 rounds in DerivePasswordWithoutSalt and as
        /// the PBKDF2 count in LocalDecryptV1.
        /// </summary>
        private const int HashIterations = 13242;
        /// <summary>
        /// The master-key check hash uses the password iteration count divided by this, e.g. 1021 /
        /// 5 = 204 with integer division.
        /// </summary>
        private const int HashIterationsDivisor = 5;

        /// <summary>
        /// PBKDF2 iterations shared by HashPassword and VerifyHashedPassword; stored hashes verify
        /// only while both use the same count.
        /// </summary>
        private const int HashPasswordIterations = 1000;
        /// <summary>
        /// Byte length of every derived key, salt and random key here; 32 bytes matches the 256-bit
        /// KeySize.
        /// </summary>
        private const int KeyLength = 32;
        /// <summary>
        /// IV length read by FastDecryptData, equal to the AES block size.
        /// </summary>
        private const int SaltAndIvSize = 16;
        #endregion

        #region Private fields
        /// <summary>
        /// Holds the master key that the last GenerateEncryptionInfo call replaced.
        /// </summary>
        private static byte[] oldMasterkey;
        /// <summary>
        /// Set by GenerateEncryptionInfo or a successful VerifyApplicationPassword, and used as the
        /// default key by the ApplicationPassword methods; null until one of those runs or the
        /// setter is used.
        /// </summary>
        private static byte[] masterkey;
        #endregion

        #region Public properties
        public static byte[] OldMasterkey
        {
            get { return oldMasterkey; }
            set { oldMasterkey = value; }
        }

        public static byte[] Masterkey
        {
            get { return masterkey; }
            set { masterkey = value; }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Decrypts a hex blob and decodes it as UTF-16. Empty input gives an empty string, while a
        /// payload shorter than 4 bytes makes AdvancedDecryptData return null, which is passed on.
        /// </summary>
        public static string AdvancedDecrypt(string cipherText, byte[] key)
        {
            if (string.IsNullOrEmpty(cipherText))
                return string.Empty;

            var data = AdvancedDecryptData(cipherText.HexStringToByteArray(), password: null, key: key);

            return data != null ? Encoding.Unicode.GetString(data) : null;
        }

        public static byte[] AdvancedDecrypt(byte[] data, byte[] key)
        {
            return AdvancedDecryptData(data, password: null, key: key);
        }

        public static byte[] AdvancedDecrypt(byte[] data, string password)
        {
            return AdvancedDecryptData(data, password, key: null);
        }

        /// <summary>
        /// Password counterpart of the hex overload above; only version 1 blobs use the password,
        /// and other versions reach the key branches with a null key.
        /// </summary>
        public static string AdvancedDecrypt(string cipherText, string password)
        {
            if (string.IsNullOrEmpty(cipherText))
                return string.Empty;

            var plainData = AdvancedDecryptData(cipherText.HexStringToByteArray(), password, key: null);

            return plainData != null ? Encoding.Unicode.GetString(plainData) : null;
        }

        /// <summary>
        /// Writes version 1: 4-byte big-endian version, 32-byte random salt, 4-byte big-endian
        /// iteration count, then the AES-with-IV output, so 40 header bytes precede the ciphertext.
        /// A null password becomes empty, matching the decrypt side.
        /// </summary>
        public static byte[] AdvancedEncrypt(byte[] data, string password)
        {
            if (data == null)
                return null;

            if (password == null)
                password = string.Empty;

            // The count is stored in the blob, and AdvancedDecryptData reads it from there rather
            // than from this value.
            var iterationCount = 12321;
            var saltByteSize = KeyLength;
            
            // This constructor makes a random salt of saltByteSize bytes, read back through Salt
            // below.
            var rfc2898 = new Rfc2898DeriveBytes(password, saltByteSize, iterationCount);

            var derivedKey = rfc2898.GetBytes(KeyLength);
            var passwordSalt = rfc2898.Salt;

            // AdvancedDecryptData undoes this step with the matching AesWithIVDecrypt helper.
            var encryptedData = Daldevel.Hub.Interoperability.Cryptography.EncryptionUtils.AesWithIVEncrypt(data, derivedKey);

            var encryptedDataVersion = BitConverter.GetBytes(1);
            var iterationSaltedData = BitConverter.GetBytes(iterationCount);

            // Both integers are written big-endian; on a little-endian machine version 1 becomes
            // 00 00 00 01, and AdvancedDecryptData reverses it before reading.
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(encryptedDataVersion);
                Array.Reverse(iterationSaltedData);
            }

            var result = new byte[encryptedDataVersion.Length + passwordSalt.Length + iterationSaltedData.Length + encryptedData.Length];
            Buffer.BlockCopy(encryptedDataVersion, 0, result, 0, encryptedDataVersion.Length);
            Buffer.BlockCopy(passwordSalt, 0, result, encryptedDataVersion.Length, passwordSalt.Length);
            Buffer.BlockCopy(iterationSaltedData, 0, result, encryptedDataVersion.Length + passwordSalt.Length, iterationSaltedData.Length);
            Buffer.BlockCopy(encryptedData, 0, result, encryptedDataVersion.Length + passwordSalt.Length + iterationSaltedData.Length, encryptedData.Length);

            return result;
        }

        /// <summary>
        /// Encodes the text as UTF-16 and returns hex; null or empty text gives an empty string,
        /// not an encrypted value.
        /// </summary>
        public static string AdvancedEncrypt(string plainText, string password)
        {
            if (string.IsNullOrEmpty(plainText))
                return string.Empty;

            return AdvancedEncrypt(Encoding.Unicode.GetBytes(plainText), password).ByteArrayToHexString();
        }

        public static string AdvancedEncrypt(string plainText, byte[] key)
        {
            if (string.IsNullOrEmpty(plainText))
                return string.Empty;

            return AdvancedEncrypt(Encoding.Unicode.GetBytes(plainText), key).ByteArrayToHexString();
        }

        /// <summary>
        /// Writes version 2: the 4-byte big-endian version followed directly by the AES-with-IV
        /// output under the caller's key, with no salt because no key is derived.
        /// </summary>
        public static byte[] AdvancedEncrypt(byte[] data, byte[] key)
        {
            if (data == null)
                return null;

            var cipherData = Daldevel.Hub.Interoperability.Cryptography.EncryptionUtils.AesWithIVEncrypt(data, key);

            var encryptedDataVersion = BitConverter.GetBytes(2);

            if (BitConverter.IsLittleEndian)
                Array.Reverse(encryptedDataVersion);

            var result = new byte[encryptedDataVersion.Length + cipherData.Length];
            Buffer.BlockCopy(encryptedDataVersion, 0, result, 0, encryptedDataVersion.Length);
            Buffer.BlockCopy(cipherData, 0, result, encryptedDataVersion.Length, cipherData.Length);

            return result;
        }

        /// <summary>
        /// Decodes Base64 first, so invalid Base64 throws here.
        /// </summary>
        public static byte[] ApplicationPasswordDecrypt(string data, byte[] key = null)
        {
            return ApplicationPasswordDecrypt(Convert.FromBase64String(data), key);
        }

        /// <summary>
        /// A first byte of 3 marks the ApplicationPasswordEncrypt format; any other value is
        /// treated as a Local blob and decrypted with the application password from the option
        /// service. Empty data throws on the index.
        /// </summary>
        public static byte[] ApplicationPasswordDecrypt(byte[] data, byte[] key = null)
        {
            var encryptionVersion = data[0];

            switch (encryptionVersion)
            {
                case 3:
                    return ApplicationPasswordDecryptData(data, key);
                default:
                    return LocalDecrypt(data, BusinessManager.OptionService.ApplicationPassword.FromSecureString());
            }
        }

        /// <summary>
        /// Strings are encoded as UTF-8, so decrypted bytes must be decoded as UTF-8.
        /// </summary>
        public static byte[] ApplicationPasswordEncrypt(string data, byte[] key = null)
        {
            return ApplicationPasswordEncrypt(Encoding.UTF8.GetBytes(data), key);
        }

        /// <summary>
        /// Output is the byte 3 followed by the AesEncrypt result (16-byte IV and CBC ciphertext).
        /// Without a key the shared Masterkey is used, so it must be set first.
        /// </summary>
        public static byte[] ApplicationPasswordEncrypt(byte[] data, byte[] key = null)
        {
            if (key == null)
                key = Masterkey;

            using (var ms = new MemoryStream())
            {
                var result = AesEncrypt(data, key);

                ms.WriteByte(3);
                ms.Write(result, 0, result.Length);

                return ms.ToArray();
            }
        }

        public static byte[] DeriveKey(string initialKey, byte[] salt, int iteration = DefaultDeriveIterations)
        {
            return DeriveKey(Encoding.UTF8.GetBytes(initialKey), salt, iteration);
        }

        /// <summary>
        /// PBKDF2 through Rfc2898DeriveBytes, which uses HMAC-SHA1 with this constructor, returning
        /// 32 bytes. Equal inputs give equal keys, which lets GenerateEncryptionInfo and
        /// VerifyApplicationPassword agree.
        /// </summary>
        public static byte[] DeriveKey(byte[] initialKey, byte[] salt, int iteration = DefaultDeriveIterations)
        {
            using (var derivedBytes = new Rfc2898DeriveBytes(initialKey, salt, iteration))
            {
                return derivedBytes.GetBytes(KeyLength);
            }
        }

        /// <summary>
        /// Hashes the UTF-8 password with SHA-512 once and then HashIterations more times, 13243
        /// hashes in all, returning 64 bytes; with no salt, equal passwords give equal outputs.
        /// </summary>
        public static byte[] DerivePasswordWithoutSalt(string password)
        {
            using (var sha512 = SHA512.Create())
            {
                var pwd = sha512.ComputeHash(Encoding.UTF8.GetBytes(password));

                for (var i = 0; i < HashIterations; i++)
                {
                    pwd = sha512.ComputeHash(pwd);
                }

                return pwd;
            }
        }

        public static byte[] FastDecrypt(string data, byte[] key)
        {
            return FastDecrypt(Convert.FromBase64String(data), key);
        }

        /// <summary>
        /// Passes the whole buffer on; FastDecryptData reads past the leading version byte itself.
        /// </summary>
        public static byte[] FastDecrypt(byte[] data, byte[] key)
        {
            var encryptionVersion = data[0];
            return FastDecryptData(data, key);
        }

        public static byte[] FastEncrypt(string data, byte[] key)
        {
            return FastEncrypt(Encoding.UTF8.GetBytes(data), key);
        }

        /// <summary>
        /// Output is a version byte 1, the 16-byte random IV and the CBC ciphertext; the key must
        /// be 32 bytes for the 256-bit key size.
        /// </summary>
        public static byte[] FastEncrypt(byte[] data, byte[] key)
        {
            using (var rijndael = new RijndaelManaged())
            {
                rijndael.Mode = CipherMode.CBC;
                rijndael.KeySize = 256;

                rijndael.GenerateIV();

                using (var encryptor = rijndael.CreateEncryptor(key, rijndael.IV))
                using (var ms = new MemoryStream())
                using (var cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                {
                    // The header is written to the MemoryStream before any data goes through the
                    // CryptoStream, so it lands ahead of the ciphertext.
                    ms.WriteByte(1);
                    ms.Write(rijndael.IV, 0, rijndael.IV.Length);

                    cs.Write(data, 0, data.Length);
                    // Flushing writes the last padded block into ms; calling ToArray before it
                    // would miss that block.
                    cs.FlushFinalBlock();

                    return ms.ToArray();
                }
            }
        }

        /// <summary>
        /// Replaces the master key with a fresh random one, wraps it under a key derived from the
        /// password, and stores a Base64 record in the option service for VerifyApplicationPassword
        /// to parse. Data already encrypted under the previous key is not re-encrypted here.
        /// </summary>
        public static void GenerateEncryptionInfo(string password, int iterations = PasswordIterations)
        {
            // The replaced key moves to OldMasterkey; a second call replaces that too.
            OldMasterkey = Masterkey;

            Masterkey = GenerateRandomKey(KeyLength);
            var serverSalt = GenerateRandomKey(KeyLength);

            // Written in the machine's native byte order, which BitConverter.ToInt32 in
            // VerifyApplicationPassword reads back the same way.
            var iterationsByte = BitConverter.GetBytes(iterations);

            var hashSalt = GenerateRandomKey(KeyLength);
            var tempKey = DeriveKey(password, serverSalt, iterations);
            // A 32-byte key pads to 48 bytes; with the 16-byte IV this gives the 64 bytes
            // VerifyApplicationPassword reads.
            var encryptedMasterKey = AesEncrypt(Masterkey, tempKey);
            // The check value is a PBKDF2 of the master key itself, letting a wrong password be
            // told apart from a correct unwrap.
            var hash = DeriveKey(Masterkey, hashSalt, iterations / HashIterationsDivisor);

            using (var ms = new MemoryStream())
            {
                //version that has master key encrypted
                ms.WriteByte(1);

                // Layout after the version byte: 4 iteration bytes, 32 salt, 64 wrapped key, 32
                // hash salt and 32 hash, 165 bytes in all.
                ms.Write(iterationsByte, 0, iterationsByte.Length);
                ms.Write(serverSalt, 0, serverSalt.Length);
                ms.Write(encryptedMasterKey, 0, encryptedMasterKey.Length);
                ms.Write(hashSalt, 0, hashSalt.Length);
                ms.Write(hash, 0, hash.Length);
                
                BusinessManager.OptionService.EncryptionInfo = Convert.ToBase64String(ms.ToArray());
            }
        }

        /// <summary>
        /// Fills a new array of the given size from RandomUtils.
        /// </summary>
        public static byte[] GenerateRandomKey(int size)
        {
            var randomKey = new byte[size];
            RandomUtils.GetBytes(randomKey);

            return randomKey;
        }

        /// <summary>
        /// Derives a 32-byte subkey from the password and a fresh 16-byte salt with 1000
        /// iterations, and returns Base64 of 49 bytes: a zero format byte, the salt and the subkey.
        /// Null gives null.
        /// </summary>
        public static string HashPassword(string password)
        {
            if (password == null)
                return null;

            byte[] salt;
            byte[] subkey;
            using (var bytes = new Rfc2898DeriveBytes(password, 16, HashPasswordIterations))
            {
                salt = bytes.Salt;
                subkey = bytes.GetBytes(KeyLength);
            }

            // The new array starts zeroed, so byte 0 stays 0, the marker VerifyHashedPassword
            // requires.
            var hashBytes = new byte[49];
            Buffer.BlockCopy(salt, 0, hashBytes, 1, 16);
            Buffer.BlockCopy(subkey, 0, hashBytes, 17, KeyLength);
            return Convert.ToBase64String(hashBytes);
        }

        /// <summary>
        /// Decodes Base64, decrypts the Local format and returns UTF-8 text, or null when the
        /// password fails the check.
        /// </summary>
        public static string LocalDecryptWithPassword(string data, string password)
        {
            var decryptedData = LocalDecrypt(Convert.FromBase64String(data), password);

            if (decryptedData == null)
                return null;

            return Encoding.UTF8.GetString(decryptedData);
        }

        /// <summary>
        /// Each call draws new salts and a new data key, so the same text and password give
        /// different output.
        /// </summary>
        public static string LocalEncryptWithPassword(string data, string password)
        {
            return Convert.ToBase64String(LocalEncrypt(Encoding.UTF8.GetBytes(data), password));
        }

        /// <summary>
        /// Parses the GenerateEncryptionInfo record, unwraps the master key with the password and
        /// accepts it only if its PBKDF2 hash matches, then replaces Masterkey. Any exception, such
        /// as from unwrapping with a wrong key, a missing record or bad Base64, returns false.
        /// </summary>
        public static bool VerifyApplicationPassword(string password)
        {
            try
            {
                var encryptionInfoBytes = Convert.FromBase64String(BusinessManager.OptionService.EncryptionInfo);
                var serverSalt = new byte[KeyLength];
                var iterations = new byte[4];
                
                // 64 bytes: IV plus the padded 32-byte key, as GenerateEncryptionInfo writes it.
                var tempMasterKeyBytes = new byte[64];
                var hashSalt = new byte[KeyLength];
                var hash = new byte[KeyLength];


                using (var ms = new MemoryStream(encryptionInfoBytes))
                {
                    //consume first byte
                    ms.ReadByte();
                    ms.Read(iterations, 0, iterations.Length);
                    ms.Read(serverSalt, 0, serverSalt.Length);
                    ms.Read(tempMasterKeyBytes, 0, tempMasterKeyBytes.Length);
                    ms.Read(hashSalt, 0, hashSalt.Length);
                    ms.Read(hash, 0, hash.Length);
                    
                }

                // Native byte order, matching how GenerateEncryptionInfo wrote the count.
                var iterationPassword = BitConverter.ToInt32(iterations, 0);

                var tempKey = DeriveKey(password, serverSalt, iterationPassword);
                var masterKey = AesDecrypt(tempMasterKeyBytes, tempKey);

                // Uses the same divisor as GenerateEncryptionInfo; with the default 1021 both
                // sides derive with 204 iterations.
                if (!AreEqual(hash, DeriveKey(masterKey, hashSalt, iterationPassword/HashIterationsDivisor)))
                {
                    return false;
                }

                Masterkey = masterKey;

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Rejects null inputs, a decoded length other than 49 and a marker byte other than 0, then
        /// re-derives the subkey from the stored salt and compares all 32 bytes. Invalid Base64
        /// throws rather than returning false.
        /// </summary>
        public static bool VerifyHashedPassword(string hashedPassword, string password)
        {
            if (hashedPassword == null)
                return false;

            if (password == null)
                return false;

            var hashBytes = Convert.FromBase64String(hashedPassword);

            if (hashBytes.Length != 49 || hashBytes[0] != 0)
                return false;

            var salt = new byte[16];
            Buffer.BlockCopy(hashBytes, 1, salt, 0, 16);
            var storedSubkey = new byte[KeyLength];
            Buffer.BlockCopy(hashBytes, 17, storedSubkey, 0, KeyLength);

            byte[] bytes;
            using (var deriveBytes = new Rfc2898DeriveBytes(password, salt, HashPasswordIterations))
            {
                bytes = deriveBytes.GetBytes(KeyLength);
            }

            return AreEqual(storedSubkey, bytes);
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Reads the 4-byte big-endian version: 1 derives the key from the password with the stored
        /// salt and count, 2 strips the version and uses the given key, and any other value hands
        /// the whole buffer to the cipher with the given key.
        /// </summary>
        private static byte[] AdvancedDecryptData(byte[] data, string password, byte[] key)
        {
            if (data == null || data.Length < 4)
                return null;

            var versionBytes = new byte[4];
            Buffer.BlockCopy(data, 0, versionBytes, 0, 4);

            if (BitConverter.IsLittleEndian)
                Array.Reverse(versionBytes);

            var version = BitConverter.ToInt32(versionBytes, 0);

            byte[] plainData;
            switch (version)
            {
                case 1:
                    password = password ?? string.Empty;

                    var salt = new byte[KeyLength];
                    var iterationBytes = new byte[4];
                    // Ciphertext length is the total minus the 40 header bytes (4 version, 32
                    // salt, 4 iterations).
                    var encryptedData = new byte[data.Length - (versionBytes.Length + salt.Length + iterationBytes.Length)];

                    Buffer.BlockCopy(data, versionBytes.Length, salt, 0, salt.Length);
                    Buffer.BlockCopy(data, versionBytes.Length + salt.Length, iterationBytes, 0, iterationBytes.Length);
                    Buffer.BlockCopy(data, versionBytes.Length + salt.Length + iterationBytes.Length, encryptedData, 0, encryptedData.Length);

                    // The count was stored big-endian; reversing restores native order, e.g. 00 00
                    // 30 21 back to 12321.
                    if (BitConverter.IsLittleEndian)
                        Array.Reverse(iterationBytes);

                    var iterations = BitConverter.ToInt32(iterationBytes, 0);

                    var derivedBytes = new Rfc2898DeriveBytes(password, salt, iterations);
                    var derivedKey = derivedBytes.GetBytes(KeyLength);

                    plainData = Daldevel.Hub.Interoperability.Cryptography.EncryptionUtils.AesWithIVDecrypt(encryptedData, derivedKey);

                    break;
                case 2:
                    var cipherData = new byte[data.Length - versionBytes.Length];
                    Buffer.BlockCopy(data, versionBytes.Length, cipherData, 0, cipherData.Length);

                    plainData = Daldevel.Hub.Interoperability.Cryptography.EncryptionUtils.AesWithIVDecrypt(cipherData, key);

                    break;
                default:
                    // Buffers without a recognised version header are decrypted whole with the
                    // key.
                    plainData = Daldevel.Hub.Interoperability.Cryptography.EncryptionUtils.AesWithIVDecrypt(data, key);
                    break;
            }

            return plainData;
        }

        /// <summary>
        /// Strips the leading format byte 3 and decrypts the rest, defaulting to the shared
        /// Masterkey.
        /// </summary>
        private static byte[] ApplicationPasswordDecryptData(byte[] data, byte[] key = null)
        {
            if (key == null)
                key = Masterkey;

            var cipherData = new byte[data.Length - 1];
            Buffer.BlockCopy(data, 1, cipherData, 0, cipherData.Length);

            return AesDecrypt(cipherData, key);
        }

        /// <summary>
        /// Visits every byte without stopping at the first mismatch, and NoOptimization keeps the
        /// JIT from optimizing the method. The same reference counts as equal; null or differing
        /// lengths count as unequal.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoOptimization)]
        private static bool AreEqual(byte[] first, byte[] second)
        {
            if (first == second)
                return true;

            if (first == null || second == null || first.Length != second.Length)
                return false;
    
            var areSame = true;
            for (var i = 0; i < first.Length; i++)
            {
                areSame &= (first[i] == second[i]);
            }

            return areSame;
        }

        /// <summary>
        /// Expects the FastEncrypt layout: one version byte that is read and skipped, a 16-byte IV,
        /// then ciphertext, which is decrypted into a second stream.
        /// </summary>
        private static byte[] FastDecryptData(byte[] data, byte[] key)
        {
            using (var rijndael = new RijndaelManaged())
            {
                rijndael.Mode = CipherMode.CBC;
                rijndael.KeySize = 256;

                using (var ms = new MemoryStream(data))
                using (var cs = new MemoryStream())
                {
                    var iv = new byte[SaltAndIvSize];

                    var encryptionVersion = ms.ReadByte();
                    var read = ms.Read(iv, 0, iv.Length);

                    using (var decryptor = rijndael.CreateDecryptor(key, iv))
                    using (var cryptoStream = new CryptoStream(cs, decryptor, CryptoStreamMode.Write))
                    {
                        // Pushes the bytes after the IV through the decryptor; FlushFinalBlock
                        // strips the padding and raises an exception if it is invalid.
                        ms.CopyTo(cryptoStream);
                        cryptoStream.FlushFinalBlock();

                        return cs.ToArray();
                    }
                }
            }
        }

        /// <summary>
        /// Expects the AesEncrypt layout, a 16-byte IV followed by CBC ciphertext. Logs and returns
        /// null if no AES implementation is available.
        /// </summary>
        private static byte[] AesDecrypt(byte[] cipherData, byte[] key)
        {
            using (var aes = Aes.Create())
            {
                if (aes == null)
                {
                    BusinessManager.LogService.LogDebug(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(56786), DebugLevel.Debug);
                    return null;
                }

                aes.Mode = CipherMode.CBC;
                aes.KeySize = KeySize;

                // aes.IV is a freshly generated IV, used here only for its 16-byte length.
                var encryptedData = new byte[cipherData.Length - aes.IV.Length];

                var rgbIV = new byte[aes.IV.Length];
                Buffer.BlockCopy(cipherData, 0, rgbIV, 0, rgbIV.Length);
                Buffer.BlockCopy(cipherData, rgbIV.Length, encryptedData, 0, encryptedData.Length);

                using (var decryptor = aes.CreateDecryptor(key, rgbIV))
                {
                    using (var ms = new MemoryStream(encryptedData))
                    {
                        using (var cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
                        {
                            // Plaintext is never longer than the ciphertext, so this buffer holds
                            // it; the loop repeats because one Read may return fewer bytes, and
                            // the result is trimmed to the count read.
                            var buffer = new byte[cipherData.Length - rgbIV.Length];
                            var decryptedByteCount = 0;
                            int bytesRead;
                            while ((bytesRead = cs.Read(buffer, decryptedByteCount, buffer.Length - decryptedByteCount)) > 0)
                                decryptedByteCount += bytesRead;
                            var plainData = new byte[decryptedByteCount];
                            Buffer.BlockCopy(buffer, 0, plainData, 0, decryptedByteCount);

                            return plainData;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The Local version sits in byte 0 of a 32-byte header; 2 is what LocalEncrypt writes, and
        /// every other value is read as version 1.
        /// </summary>
        private static byte[] LocalDecrypt(byte[] data, string password)
        {
            var version = data[0];

            switch (version)
            {
                case 1:
                    return LocalDecryptV1(data, password);
                case 2:
                    return LocalDecryptV2(data, password);
                default:
                    return LocalDecryptV1(data, password);
            }
        }

        /// <summary>
        /// Uses the same 192-byte header as version 2, but derives candidate keys from the password
        /// prefixed by a digit 0 to 4 with HashIterations and tries each until the unwrapped key's
        /// check hash matches. Returns null if none matches.
        /// </summary>
        private static byte[] LocalDecryptV1(byte[] data, string password)
        {
            var header = new byte[KeyLength];

            var salt = new byte[KeyLength];
            var encryptedKey = new byte[64];
            var verificationKey = new byte[KeyLength];
            var verificationKeySalt = new byte[KeyLength];

            int index = 0;
            Buffer.BlockCopy(data, index, header, 0, header.Length);
            index += header.Length;

            Buffer.BlockCopy(data, index, salt, 0, salt.Length);
            index += salt.Length;

            Buffer.BlockCopy(data, index, encryptedKey, 0, encryptedKey.Length);
            index += encryptedKey.Length;

            Buffer.BlockCopy(data, index, verificationKey, 0, verificationKey.Length);
            index += verificationKey.Length;

            Buffer.BlockCopy(data, index, verificationKeySalt, 0, verificationKeySalt.Length);
            index += verificationKeySalt.Length;

            var encryptedData = new byte[data.Length - index];
            Buffer.BlockCopy(data, index, encryptedData, 0, encryptedData.Length);

            byte[] masterKey = null;
            for (int i = 0; i < 5; i++)
            {
                // Candidates run from "0" + password to "4" + password, because an int added to a
                // string is concatenated.
                var key = new Rfc2898DeriveBytes(i + password, salt, HashIterations).GetBytes(KeyLength);

                byte[] decryptedKey;
                try
                {
                    //authentication phase
                    decryptedKey = AesDecrypt(encryptedKey, key);
                }
                catch (Exception)
                {
                    // A failed unwrap moves on to the next candidate.
                    continue;
                }

                // An unwrap that succeeds with a wrong key is caught by this comparison.
                var tempKey = new Rfc2898DeriveBytes(decryptedKey, verificationKeySalt, LegacyVerificationKeyIterations).GetBytes(KeyLength);

                if (AreEqual(tempKey, verificationKey))
                {
                    masterKey = decryptedKey;
                    break;
                }
            }

            if (masterKey == null)
                return null;

            return AesDecrypt(encryptedData, masterKey);
        }

        /// <summary>
        /// Reads the same header as LocalDecryptV1 but derives one key with PasswordIterations and
        /// checks with VerificationKeyIterations, matching LocalEncrypt. An exception while
        /// unwrapping or checking returns null, as does a mismatch.
        /// </summary>
        private static byte[] LocalDecryptV2(byte[] data, string password)
        {
            // Only byte 0 of this header was used for the version; its other bytes are not read.
            var header = new byte[KeyLength];

            var salt = new byte[KeyLength];
            var encryptedKey = new byte[64];
            var verificationKey = new byte[KeyLength];
            var verificationKeySalt = new byte[KeyLength];

            int index = 0;
            Buffer.BlockCopy(data, index, header, 0, header.Length);
            index += header.Length;

            Buffer.BlockCopy(data, index, salt, 0, salt.Length);
            index += salt.Length;

            Buffer.BlockCopy(data, index, encryptedKey, 0, encryptedKey.Length);
            index += encryptedKey.Length;

            Buffer.BlockCopy(data, index, verificationKey, 0, verificationKey.Length);
            index += verificationKey.Length;

            Buffer.BlockCopy(data, index, verificationKeySalt, 0, verificationKeySalt.Length);
            index += verificationKeySalt.Length;

            var encryptedData = new byte[data.Length - index];
            Buffer.BlockCopy(data, index, encryptedData, 0, encryptedData.Length);

            byte[] masterKey = null;

            byte[] key;

            using (var derivedBytes = new Rfc2898DeriveBytes(password, salt, PasswordIterations))
            {
                key = derivedBytes.GetBytes(KeyLength);
            }

            try
            {
                //authentication phase
                var decryptedKey = AesDecrypt(encryptedKey, key);

                using (var bytes = new Rfc2898DeriveBytes(decryptedKey, verificationKeySalt, VerificationKeyIterations))
                {
                    var tempKey = bytes.GetBytes(KeyLength);

                    if (AreEqual(tempKey, verificationKey))
                    {
                        masterKey = decryptedKey;
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }

            if (masterKey == null)
                return null;

            return AesDecrypt(encryptedData, masterKey);
        }

        /// <summary>
        /// Returns a random 16-byte IV followed by the padded CBC ciphertext, the layout AesDecrypt
        /// reads; a 32-byte input gives 64 bytes.
        /// </summary>
        private static byte[] AesEncrypt(byte[] data, byte[] key)
        {
            using (var rijndael = new RijndaelManaged())
            {
                rijndael.Mode = CipherMode.CBC;
                rijndael.KeySize = KeySize;

                rijndael.GenerateIV();

                using (var encryptor = rijndael.CreateEncryptor(key, rijndael.IV))
                using (var ms = new MemoryStream())
                using (var cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                {
                    ms.Write(rijndael.IV, 0, rijndael.IV.Length);
                    cs.Write(data, 0, data.Length);
                    cs.FlushFinalBlock();

                    return ms.ToArray();
                }
            }
        }

        /// <summary>
        /// Encrypts the data under a random 32-byte data key, wraps that key under a
        /// password-derived key and stores a PBKDF2 of the data key, so LocalDecryptV2 can reject a
        /// wrong password before decrypting.
        /// </summary>
        private static byte[] LocalEncrypt(byte[] data, string password)
        {
            var salt = GenerateRandomKey(KeyLength);
            var tempKeySalt = GenerateRandomKey(KeyLength);

            //create temp key from password
            byte[] tempKey;

            using (var bytes = new Rfc2898DeriveBytes(password, salt, PasswordIterations))
            {
                tempKey = bytes.GetBytes(KeyLength);
            }

            //create a random key for derive
            var randomKeyForDerive = GenerateRandomKey(KeyLength);

            //encrypt this key with password
            var encryptedRandomKeyForDerive = AesEncrypt(randomKeyForDerive, tempKey);

            //encrypt data
            var encryptedData = AesEncrypt(data, randomKeyForDerive);

            //create the key to verify the password
            byte[] specificEncryptionKey;

            using (var bytes = new Rfc2898DeriveBytes(randomKeyForDerive, tempKeySalt, VerificationKeyIterations))
            {
                specificEncryptionKey = bytes.GetBytes(KeyLength);
            }

            // Only byte 0 is set; the other 31 header bytes stay zero.
            var encryptionVersion = new byte[KeyLength];
            encryptionVersion[0] = 2;

            //combine all in a single byte array.
            //encryptionVersion + salt + encryptedRandomKeyForDerive + verificationKey + verificationKeySalt + encryptedData
            var result = new byte[encryptionVersion.Length + salt.Length + specificEncryptionKey.Length + encryptedRandomKeyForDerive.Length + tempKeySalt.Length + encryptedData.Length];

            int index = 0;
            Buffer.BlockCopy(encryptionVersion, 0, result, index, encryptionVersion.Length);
            index += encryptionVersion.Length;

            Buffer.BlockCopy(salt, 0, result, index, salt.Length);
            index += salt.Length;

            Buffer.BlockCopy(encryptedRandomKeyForDerive, 0, result, index, encryptedRandomKeyForDerive.Length);
            index += encryptedRandomKeyForDerive.Length;

            Buffer.BlockCopy(specificEncryptionKey, 0, result, index, specificEncryptionKey.Length);
            index += specificEncryptionKey.Length;

            Buffer.BlockCopy(tempKeySalt, 0, result, index, tempKeySalt.Length);
            index += tempKeySalt.Length;

            Buffer.BlockCopy(encryptedData, 0, result, index, encryptedData.Length);

            return result;
        }
        #endregion
    }
}

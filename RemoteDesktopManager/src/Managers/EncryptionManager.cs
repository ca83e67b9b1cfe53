/*
 * Provides hashing and symmetric encryption helpers and uses them to store objects on disk as
 * encrypted XML. SaveObjectToEncryptedFile serializes the object and builds a fresh salt for each
 * save. It encrypts the XML with the constant passphrase from GetKey and that salt, encrypts the
 * salt itself using the machine name as salt, and writes "encryptedSalt|encryptedXml".
 * LoadObjectFromEncryptedFile reverses these steps, so loading needs the machine name used at save
 * time, either the current one or the machineName argument. The salted methods derive a 256-bit
 * key with PasswordDeriveBytes and run Rijndael in CBC mode with a fixed IV. The MD5 helpers share
 * one lazily created hasher.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class EncryptionManager
    {
        #region Fields

        /// <summary>
        /// Separates the two Base64 parts of a saved file. '|' is outside the Base64 alphabet, so
        /// its first occurrence always ends the encrypted salt.
        /// </summary>
        private const string SeparatorValue = "|";
        /// <summary>
        /// Created on first use by the MD5 property and reused by every later MD5 call.
        /// </summary>
        private static MD5CryptoServiceProvider _md5;

        #endregion Fields

        #region Properties

        public static string Separator
        {
            get
            {
                return SeparatorValue;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Callers pass the deserialized value through an 'as' cast, so objects that do not
        /// implement ISerializationEvents arrive as null and are skipped.
        /// </summary>
        public static void ExecuteAfterDeserialization(ISerializationEvents serializationEvents)
        {
            if (serializationEvents == null)
            {
                return;
            }

            serializationEvents.AfterDeserialization();

        }

        /// <summary>
        /// Starts with a new GUID in braces ("B" format), so two saves with the same machine and
        /// caller salt still get different salts. This is why the salt has to be stored inside the
        /// file.
        /// </summary>
        public static string CreateMachineSalt(string salt)
        {
            Guid uniqueId = Guid.NewGuid();
            return uniqueId.ToString("B") + Environment.MachineName + salt;
        }

        /// <summary>
        /// Returns the same constant passphrase on every call. Both the payload and the stored salt
        /// are encrypted with it, so changing it leaves existing files unreadable.
        /// </summary>
        public static string GetKey()
        {
            return "QMihilkudYQXScWXPWrLCQFxAhYhj7Nz";
        }

        private static MD5CryptoServiceProvider MD5
        {
            get
            {
                if (_md5 == null)
                {
                    _md5 = new MD5CryptoServiceProvider();
                }

                return _md5;
            }
        }

        /// <summary>
        /// Empty input returns an empty string instead of the digest of zero bytes. Otherwise the
        /// 16-byte MD5 digest is handed to BytesToString.
        /// </summary>
        public static string CalculateMD5(byte[] bytes)
        {
            if (bytes.IsNullOrEmpty())
            {
                return string.Empty;
            }

            bytes = MD5.ComputeHash(bytes);

            return bytes.BytesToString();
        }

        /// <summary>
        /// Empty input yields a zero-length array rather than a digest.
        /// </summary>
        public static byte[] CalculateMD5Bytes(byte[] bytes)
        {
            if (bytes.IsNullOrEmpty())
            {
                return new byte[]{};
            }

            return MD5.ComputeHash(bytes);
        }

        /// <summary>
        /// Hashes the UTF-8 bytes of the text, so the digest does not depend on the platform's
        /// default encoding.
        /// </summary>
        public static string CalculateMD5(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            return CalculateMD5(Encoding.UTF8.GetBytes(value));
        }

        public static string CreateHash(System.Security.SecureString value)
        {
            return CreateHash(value.FromSecureString());
        }

        public static string CreateHash(string value)
        {
            return EncryptionUtils.CreateSHAHash(value);
        }

        public static byte[] CreateHashBytes(string value)
        {
            return EncryptionUtils.CreateSHAHashByte(value);
        }

        /// <summary>
        /// The Basic overloads delegate to EncryptionUtils and take no salt.
        /// </summary>
        public static byte[] DecryptBasic(byte[] data, string passPhrase)
        {
            return EncryptionUtils.Decrypt(data, passPhrase);
        }

        public static string DecryptBasic(string cipherText, string passPhrase)
        {
            return EncryptionUtils.Decrypt(cipherText, passPhrase);
        }

        /// <summary>
        /// The key is 32 bytes (256 bits) derived by PasswordDeriveBytes from the passphrase and
        /// the ASCII salt bytes, using SHA1 and 2 iterations. Together with the same 16-byte IV,
        /// passphrase and salt must match those used by EncryptWithSalt. Encoding.ASCII turns
        /// non-ASCII salt characters into '?'.
        /// </summary>
        public static byte[] DecryptWithSalt(byte[] cipherText, string passPhrase, string saltValue)
        {
            byte[] initVectorBytes = Encoding.ASCII.GetBytes("@1B2c3D4e5F6g7H8");
            byte[] saltValueBytes = Encoding.ASCII.GetBytes(saltValue);

            byte[] cipherTextBytes = cipherText;
            PasswordDeriveBytes password = new PasswordDeriveBytes(passPhrase, saltValueBytes, "SHA1", 2);
            byte[] keyBytes = password.GetBytes(256 / 8);
            ICryptoTransform decryptor = new RijndaelManaged() { Mode = CipherMode.CBC }.CreateDecryptor(keyBytes, initVectorBytes);
            using (decryptor)
            {
                using (MemoryStream memoryStream = new MemoryStream(cipherTextBytes))
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                    {
                        // Once padding is removed the plaintext is never longer than the
                        // ciphertext, so a buffer of ciphertext length is enough. ReadAtLeast with
                        // throwOnEndOfStream false stops at the end and returns the real count.
                        // For example, 32 cipher bytes of a 20-byte plaintext return 20, and only
                        // those 20 are copied out.
                        byte[] plainTextBytes = new byte[cipherTextBytes.Length];
                        int decryptedByteCount = cryptoStream.ReadAtLeast(plainTextBytes, plainTextBytes.Length, false);
                        byte[] outputBytes = new byte[decryptedByteCount];
                        Array.Copy(plainTextBytes, outputBytes, decryptedByteCount);
                        return outputBytes;
                    }
                }
            }
        }

        /// <summary>
        /// Null or empty input is returned unchanged, as EncryptWithSalt(string) does too, so an
        /// empty value survives a round trip. Any other input must be Base64 text.
        /// </summary>
        public static string DecryptWithSalt(string cipherText, string passPhrase, string saltValue)
        {
            if (string.IsNullOrEmpty(cipherText))
            {
                return cipherText;
            }

            byte[] initVectorBytes = Encoding.ASCII.GetBytes("@1B2c3D4e5F6g7H8");
            byte[] saltValueBytes = Encoding.ASCII.GetBytes(saltValue);

            byte[] cipherTextBytes = Convert.FromBase64String(cipherText);
            PasswordDeriveBytes password = new PasswordDeriveBytes(passPhrase, saltValueBytes, "SHA1", 2);
            byte[] keyBytes = password.GetBytes(256 / 8);
            using (RijndaelManaged symmetricKey = new RijndaelManaged())
            {
                symmetricKey.Mode = CipherMode.CBC;
                using (ICryptoTransform decryptor = symmetricKey.CreateDecryptor(keyBytes, initVectorBytes))
                {
                    using (MemoryStream memoryStream = new MemoryStream(cipherTextBytes))
                    {
                        using (CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                        {
                            byte[] plainTextBytes = new byte[cipherTextBytes.Length];
                            int decryptedByteCount = cryptoStream.ReadAtLeast(plainTextBytes, plainTextBytes.Length, false);
                            // Only decryptedByteCount bytes are decoded, so the unused tail of the
                            // oversized buffer never reaches the string.
                            return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
                        }
                    }
                }
            }
        }

        public static byte[] EncryptBasic(byte[] data, string passPhrase)
        {
            return EncryptionUtils.Encrypt(data, passPhrase);
        }

        public static string EncryptBasic(string plainText, string passPhrase)
        {
            return EncryptionUtils.Encrypt(plainText, passPhrase);
        }

        public static Stream EncryptBasic(Stream plainText, string passPhrase)
        {
            return EncryptionUtils.Encrypt(plainText, passPhrase);
        }

        public static byte[] EncryptWithSalt(byte[] plainText, string passPhrase, string saltValue)
        {
            byte[] initVectorBytes = Encoding.ASCII.GetBytes("@1B2c3D4e5F6g7H8");
            byte[] saltValueBytes = Encoding.ASCII.GetBytes(saltValue);

            byte[] plainTextBytes = plainText;
            PasswordDeriveBytes password = new PasswordDeriveBytes(passPhrase, saltValueBytes, "SHA1", 2);
            byte[] keyBytes = password.GetBytes(256 / 8);
            using (RijndaelManaged symmetricKey = new RijndaelManaged())
            {
                symmetricKey.Mode = CipherMode.CBC;
                using (ICryptoTransform encryptor = symmetricKey.CreateEncryptor(keyBytes, initVectorBytes))
                {
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                        {
                            cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                            // FlushFinalBlock writes the last padded block before the stream is
                            // read. With the default PKCS7 padding a 20-byte input gives 32 bytes,
                            // and a 16-byte input also gives 32.
                            cryptoStream.FlushFinalBlock();
                            return memoryStream.ToArray();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// UTF-8 bytes go in and Base64 text comes out, which is the form DecryptWithSalt(string)
        /// and the saved file layout expect.
        /// </summary>
        public static string EncryptWithSalt(string plainText, string passPhrase, string saltValue)
        {
            if (string.IsNullOrEmpty(plainText))
            {
                return plainText;
            }

            byte[] initVectorBytes = Encoding.ASCII.GetBytes("@1B2c3D4e5F6g7H8");
            byte[] saltValueBytes = Encoding.ASCII.GetBytes(saltValue);

            byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);
            PasswordDeriveBytes password = new PasswordDeriveBytes(passPhrase, saltValueBytes, "SHA1", 2);
            byte[] keyBytes = password.GetBytes(256 / 8);
            using (RijndaelManaged symmetricKey = new RijndaelManaged())
            {
                symmetricKey.Mode = CipherMode.CBC;
                ICryptoTransform encryptor = symmetricKey.CreateEncryptor(keyBytes, initVectorBytes);
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                        cryptoStream.FlushFinalBlock();
                        return Convert.ToBase64String(memoryStream.ToArray());
                    }
                }
            }
        }

        /// <summary>
        /// Fills a 32-byte (256-bit) array through RandomUtils. The key is only returned, not
        /// stored.
        /// </summary>
        public static byte[] GenerateKey()
        {
            byte[] keyBytes = new byte[256 / 8];
            RandomUtils.GetBytes(keyBytes);
            return keyBytes;
        }

        /// <summary>
        /// Hashes the Base64-decoded salt followed by the UTF-16 (Encoding.Unicode) password bytes:
        /// a 16-byte salt and "abc" (6 bytes) give 22 bytes to hash. An empty salt adds nothing,
        /// and a salt that is not valid Base64 makes FromBase64String throw. An empty password is
        /// returned unchanged.
        /// </summary>
        public static string HashPassword(string password, string salt, string algorithmType)
        {
            if (string.IsNullOrEmpty(password))
            {
                return password;
            }

            byte[] passwordBytes = Encoding.Unicode.GetBytes(password);
            salt = salt.NullToEmpty();
            byte[] saltBytes = Convert.FromBase64String(salt);
            byte[] bytes = new byte[saltBytes.Length + passwordBytes.Length];

            Buffer.BlockCopy(saltBytes, 0, bytes, 0, saltBytes.Length);
            Buffer.BlockCopy(passwordBytes, 0, bytes, saltBytes.Length, passwordBytes.Length);

            // HashAlgorithm.Create resolves the algorithm by name, for example "SHA256". For an
            // unrecognized name it returns null, and so does this method.
            var algo = HashAlgorithm.Create(algorithmType);

            if (algo == null)
            {
                return null;
            }

            return Convert.ToBase64String(algo.ComputeHash(bytes));
        }

        /// <summary>
        /// For a missing file, a new instance is built with the public parameterless constructor
        /// when requested; otherwise default(T) is returned, which is null for reference types.
        /// </summary>
        public static T LoadObjectFromEncryptedFile<T>(string fileName, bool createAnInstanceIfNotExists, string machineName = null)
        {
            if (!File.Exists(fileName))
            {
                if (createAnInstanceIfNotExists)
                {
                    return (T)Activator.CreateInstance(typeof(T));
                }

                return default(T);
            }

            XmlSerializer serializeur = SerializationManager.GetSerializer(typeof(T), null);

            string text = FileUtils.ReadAllText(fileName);
            // The text is split at the first separator. Without one, the index is -1, the salt
            // stays empty and Substring(0) keeps the whole text, which is then decrypted with an
            // empty salt.
            int indexSeparator = text.IndexOf(SeparatorValue, StringComparison.Ordinal);
            string salt = string.Empty;

            if (indexSeparator > -1)
            {
                // The salt was encrypted with the saving machine's name, so passing machineName
                // lets a file saved on another machine be read.
                if (string.IsNullOrEmpty(machineName))
                {
                    machineName = Environment.MachineName;
                }

                salt = DecryptWithSalt(text.Substring(0, indexSeparator), GetKey(), machineName);
            }

            text = text.Substring(indexSeparator + 1);
            text = DecryptWithSalt(text, GetKey(), salt);

            using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(text)))
            {
                // DTDs are ignored, and character checking is off, so invalid XML characters in
                // the decrypted text do not stop deserialization.
                XmlReader reader = XmlReader.Create(ms, new XmlReaderSettings() { DtdProcessing = DtdProcessing.Ignore, CheckCharacters = false });
                T value = (T)serializeur.Deserialize(reader);
                ExecuteAfterDeserialization(value as ISerializationEvents);
                return value;
            }
        }

        public static void SaveObjectToEncryptedFile(string fileName, object value, string salt, bool ntfsEncrypt)
        {
            // The salt is built before the argument checks below. A null value or an empty
            // fileName throws ArgumentNullException, and an empty serialization returns without
            // touching the file.
            salt = CreateMachineSalt(salt);

            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException("fileName");
            }

            string xmlFormat = SerializationManager.SaveObjectToString(value);

            if (string.IsNullOrEmpty(xmlFormat))
            {
                return;
            }

            xmlFormat = EncryptWithSalt(xmlFormat, GetKey(), salt);
            // The salt is encrypted using the current machine name as its salt. The StreamWriter
            // opened with append false then replaces any existing file with salt, separator and
            // payload.
            string saltEncrypt = EncryptWithSalt(salt, GetKey(), Environment.MachineName);

            using (StreamWriter writer = new StreamWriter(fileName, false, Encoding.UTF8))
            {
                writer.Write(saltEncrypt);
                writer.Write(SeparatorValue);
                writer.Write(xmlFormat);
            }

            try
            {
                // Encryption is applied only after the file has been written and closed. Only
                // IOException is caught, so other exceptions from File.Encrypt still reach the
                // caller with the file already saved.
                if (ntfsEncrypt)
                {
                    File.Encrypt(fileName);
                }
            }
            catch (IOException ex)
            {
                //Should not throw exception if the machine does not support encryption NTFS
                BusinessManager.LogService.LogSilentError(ex);
            }
        }
        #endregion 
    }
}

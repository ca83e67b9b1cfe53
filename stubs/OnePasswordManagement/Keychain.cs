// Stand-in for the 1Password keychain library (OnePasswordManagement, not served by NuGet): opens a
// 1Password .agilekeychain folder with its master password and reads its items.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace OnePasswordManagement
{
    /// <summary>
    /// A 1Password agile keychain: data/default/encryptionKeys.js holds the item keys, each encrypted
    /// with the master password (PBKDF2-SHA1, AES-128-CBC); each item is data/default/UUID.1password.
    /// A wrong password throws CryptographicException; a missing folder throws ArgumentException
    /// (parameter "folder").
    /// </summary>
    public class Keychain
    {
        private readonly string dataFolder;
        private readonly Dictionary<string, byte[]> keysByID = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, string> keyIDsByLevel = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public Keychain(string folder, string password)
        {
            dataFolder = string.IsNullOrEmpty(folder) ? null : Path.Combine(folder, "data", "default");
            if (dataFolder == null || !File.Exists(Path.Combine(dataFolder, "encryptionKeys.js")))
            {
                throw new ArgumentException("Not a 1Password keychain folder.", nameof(folder));
            }

            using var keys = JsonDocument.Parse(File.ReadAllText(Path.Combine(dataFolder, "encryptionKeys.js")));
            foreach (var entry in keys.RootElement.GetProperty("list").EnumerateArray())
            {
                var raw = Convert.FromBase64String(entry.GetProperty("data").GetString());
                int iterations = entry.TryGetProperty("iterations", out var it) ? it.GetInt32() : 1000;
                var derived = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password ?? string.Empty), Salt(raw), iterations, HashAlgorithmName.SHA1, 32);
                var key = AesDecrypt(Cipher(raw), derived[..16], derived[16..]);

                var validation = Convert.FromBase64String(entry.GetProperty("validation").GetString());
                if (!Decrypt(validation, key).AsSpan().SequenceEqual(key))
                {
                    throw new CryptographicException("The master password is wrong.");
                }

                keysByID[entry.GetProperty("identifier").GetString()] = key;
                keyIDsByLevel[entry.GetProperty("level").GetString()] = entry.GetProperty("identifier").GetString();
            }
        }

        /// <summary>
        /// Every item the keychain stores (one data/default/UUID.1password file each), folders and trashed items included.
        /// </summary>
        public IEnumerable<KeychainItem> Items =>
            Directory.EnumerateFiles(dataFolder, "*.1password")
                .Select(path => TryGetItem(Path.GetFileNameWithoutExtension(path), out var item) ? item : null)
                .Where(item => item != null);

        /// <summary>
        /// The item stored under this UUID; false when the keychain holds none.
        /// </summary>
        public bool TryGetItem(string uuid, out KeychainItem item)
        {
            item = null;
            string path = Path.Combine(dataFolder, uuid + ".1password");
            if (string.IsNullOrEmpty(uuid) || uuid.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || !File.Exists(path))
            {
                return false;
            }

            using var json = JsonDocument.Parse(File.ReadAllText(path));
            item = new KeychainItem(this, json.RootElement.Clone());
            return true;
        }

        /// <summary>
        /// Decrypts an item's data with the key it names (keyID, else its security level, else SL5).
        /// </summary>
        internal byte[] DecryptItem(string encrypted, string keyID, string securityLevel)
        {
            if ((keyID == null || !keysByID.ContainsKey(keyID)) && !keyIDsByLevel.TryGetValue(securityLevel ?? "SL5", out keyID))
            {
                throw new CryptographicException("The keychain holds no key for this item.");
            }

            return Decrypt(Convert.FromBase64String(encrypted), keysByID[keyID]);
        }

        /// <summary>
        /// OpenSSL's form: "Salted__", 8 bytes of salt, the cipher text; AES-128-CBC with the key and
        /// IV derived from the key and salt by EVP_BytesToKey (MD5, one round).
        /// </summary>
        private static byte[] Decrypt(byte[] raw, byte[] key)
        {
            var salt = Salt(raw);
            var d0 = MD5.HashData(key.Concat(salt).ToArray());
            var d1 = MD5.HashData(d0.Concat(key).Concat(salt).ToArray());
            return AesDecrypt(Cipher(raw), d0, d1);
        }

        private static bool IsSalted(byte[] raw) => raw.Length >= 16 && Encoding.ASCII.GetString(raw, 0, 8) == "Salted__";

        private static byte[] Salt(byte[] raw) => IsSalted(raw) ? raw[8..16] : Array.Empty<byte>();

        private static byte[] Cipher(byte[] raw) => IsSalted(raw) ? raw[16..] : raw;

        private static byte[] AesDecrypt(byte[] cipher, byte[] key, byte[] iv)
        {
            using var aes = Aes.Create();
            aes.Key = key;
            return aes.DecryptCbc(cipher, iv, PaddingMode.PKCS7);
        }
    }
}

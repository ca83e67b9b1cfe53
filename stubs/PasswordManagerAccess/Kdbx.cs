// Stand-in for PasswordManagerAccess.Kdbx (not served by NuGet): reads a KeePass database file (KDBX 3.1
// and 4). The composite key is made from the password and the optional key file; the key derivation
// is AES-KDF or Argon2d/Argon2id (BouncyCastle's); the payload is AES-256-CBC or ChaCha20, optionally
// gzip-compressed, in hashed (3.1) or HMAC-checked (4) blocks; protected values are decrypted with the
// inner Salsa20 or ChaCha20 stream, in document order. Each entry outside a history becomes an
// Account. A wrong key, a damaged file or another cipher fails with an exception.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;

namespace PasswordManagerAccess.Kdbx
{
    public class Vault
    {
        private const string AesCipher = "31C1F2E6BF714350BE5805216AFC5AFF";
        private const string ChaCha20Cipher = "D6038A2B8B6F4CB5A524339A31DBB59A";
        private const string AesKdf3 = "C9D9F39A628A4460BF740D08C18A4FEA";
        private const string AesKdf4 = "7C02BB8279A74AC0927D114A00648238";
        private const string Argon2d = "EF636DDF8C29444B91F7A9A403E30A0C";
        private const string Argon2id = "9E298B1956DB4773B23DFC3EC6F0A1E6";

        private Vault(Account[] accounts)
        {
            Accounts = accounts;
        }

        public Account[] Accounts { get; }

        public static Vault Open(string filename, string password, string keyFilename = null)
        {
            using var input = new BinaryReader(File.OpenRead(filename));
            if (input.ReadUInt32() != 0x9AA2D903 || input.ReadUInt32() != 0xB54BFB67)
                throw new InvalidDataException("Not a KeePass database: " + filename);
            var major = input.ReadUInt32() >> 16;
            if (major != 3 && major != 4)
                throw new NotSupportedException("KeePass database format version " + major + " is not supported.");

            // Outer header: id, size, data; the header's bytes are kept for the version 4 checks.
            var fields = new Dictionary<byte, byte[]>();
            while (true)
            {
                var id = input.ReadByte();
                var data = input.ReadBytes(major == 3 ? input.ReadUInt16() : input.ReadInt32());
                if (id == 0)
                    break;
                fields[id] = data;
            }
            var headerLength = (int)input.BaseStream.Position;
            input.BaseStream.Position = 0;
            var header = input.ReadBytes(headerLength);

            var compositeKey = SHA256.HashData(SHA256.HashData(Encoding.UTF8.GetBytes(password ?? string.Empty))
                .Concat(keyFilename == null ? Array.Empty<byte>() : KeyFromFile(keyFilename)).ToArray());
            var transformedKey = major == 3
                ? AesKdf(compositeKey, fields[5], BitConverter.ToUInt64(fields[6]))
                : DeriveKey(compositeKey, ReadVariantDictionary(fields[11]));
            var masterSeed = fields[4];
            var encryptionKey = SHA256.HashData(masterSeed.Concat(transformedKey).ToArray());

            byte[] payload;
            if (major == 3)
            {
                byte[] plain;
                try
                {
                    plain = Decrypt(fields[2], encryptionKey, fields[7], input.ReadBytes((int)(input.BaseStream.Length - headerLength)));
                }
                catch (CryptographicException)
                {
                    plain = Array.Empty<byte>();
                }
                if (!plain.Take(32).SequenceEqual(fields[9]))
                    throw new InvalidDataException("The password or key file is wrong, or the database is damaged.");
                payload = ReadHashedBlocks(plain.AsSpan(32).ToArray());
            }
            else
            {
                var hmacBase = SHA512.HashData(masterSeed.Concat(transformedKey).Append((byte)1).ToArray());
                if (!input.ReadBytes(32).SequenceEqual(SHA256.HashData(header)))
                    throw new InvalidDataException("The database header is damaged.");
                if (!input.ReadBytes(32).SequenceEqual(HMACSHA256.HashData(BlockKey(hmacBase, ulong.MaxValue), header)))
                    throw new InvalidDataException("The password or key file is wrong, or the database is damaged.");
                payload = Decrypt(fields[2], encryptionKey, fields[7], ReadHmacBlocks(input, hmacBase));
            }

            if (fields.TryGetValue(3, out var compression) && BitConverter.ToUInt32(compression) == 1)
                payload = Gunzip(payload);

            // The inner stream that hides protected values: in the outer header (3.1) or an inner header (4).
            uint streamId;
            byte[] streamKey;
            var xmlStart = 0;
            if (major == 3)
            {
                streamId = BitConverter.ToUInt32(fields[10]);
                streamKey = fields[8];
            }
            else
            {
                var inner = new Dictionary<byte, byte[]>();
                while (true)
                {
                    var id = payload[xmlStart];
                    var size = BitConverter.ToInt32(payload, xmlStart + 1);
                    if (id != 3)
                        inner[id] = payload.AsSpan(xmlStart + 5, size).ToArray();
                    xmlStart += 5 + size;
                    if (id == 0)
                        break;
                }
                streamId = BitConverter.ToUInt32(inner[1]);
                streamKey = inner[2];
            }

            using var xmlStream = new MemoryStream(payload, xmlStart, payload.Length - xmlStart);
            var document = XDocument.Load(xmlStream);
            var stream = InnerStream(streamId, streamKey);
            foreach (var value in document.Descendants().Where(v => (string)v.Attribute("Protected") == "True"))
            {
                var bytes = Convert.FromBase64String(value.Value);
                stream.ProcessBytes(bytes, 0, bytes.Length, bytes, 0);
                value.Value = Encoding.UTF8.GetString(bytes);
            }

            var root = document.Root?.Element("Root");
            var accounts = root == null ? Array.Empty<Account>() : root.Descendants("Entry")
                .Where(e => !e.Ancestors("History").Any())
                .Select(ToAccount)
                .ToArray();
            return new Vault(accounts);
        }

        private static Account ToAccount(XElement entry)
        {
            var account = new Account { Id = Convert.ToHexString(Convert.FromBase64String((string)entry.Element("UUID") ?? string.Empty)) };
            foreach (var field in entry.Elements("String"))
            {
                var key = (string)field.Element("Key");
                var value = (string)field.Element("Value") ?? string.Empty;
                if (key == "UserName")
                    account.Username = value;
                else if (key == "Password")
                    account.Password = value;
                else if (key != null)
                    account.Fields[key] = value;
            }
            return account;
        }

        /// <summary>The key a key file stands for: its XML key, 32 raw bytes, 64 hex digits, or the hash of the file.</summary>
        private static byte[] KeyFromFile(string path)
        {
            var bytes = File.ReadAllBytes(path);
            try
            {
                var data = XDocument.Parse(Encoding.UTF8.GetString(bytes)).Root?.Element("Key")?.Element("Data");
                if (data != null)
                {
                    var text = string.Concat(data.Value.Where(c => !char.IsWhiteSpace(c)));
                    return (string)data.Document.Root.Element("Meta")?.Element("Version") == "2.0" ? Convert.FromHexString(text) : Convert.FromBase64String(text);
                }
            }
            catch (System.Xml.XmlException)
            {
            }
            if (bytes.Length == 32)
                return bytes;
            var hex = Encoding.ASCII.GetString(bytes).Trim();
            if (hex.Length == 64 && hex.All(Uri.IsHexDigit))
                return Convert.FromHexString(hex);
            return SHA256.HashData(bytes);
        }

        private static byte[] DeriveKey(byte[] compositeKey, Dictionary<string, object> parameters)
        {
            var kdf = Convert.ToHexString((byte[])parameters["$UUID"]);
            if (kdf == AesKdf3 || kdf == AesKdf4)
                return AesKdf(compositeKey, (byte[])parameters["S"], (ulong)parameters["R"]);
            if (kdf != Argon2d && kdf != Argon2id)
                throw new NotSupportedException("Unknown key derivation function " + kdf);

            var argon = new Argon2BytesGenerator();
            argon.Init(new Argon2Parameters.Builder(kdf == Argon2d ? Argon2Parameters.Argon2d : Argon2Parameters.Argon2id)
                .WithVersion((int)(uint)parameters["V"])
                .WithIterations((int)(ulong)parameters["I"])
                .WithMemoryAsKB((int)((ulong)parameters["M"] / 1024))
                .WithParallelism((int)(uint)parameters["P"])
                .WithSalt((byte[])parameters["S"])
                .Build());
            var key = new byte[32];
            argon.GenerateBytes(compositeKey, key);
            return key;
        }

        private static byte[] AesKdf(byte[] compositeKey, byte[] seed, ulong rounds)
        {
            using var aes = Aes.Create();
            aes.Key = seed;
            aes.Mode = CipherMode.ECB;
            aes.Padding = PaddingMode.None;
            using var encryptor = aes.CreateEncryptor();
            var key = (byte[])compositeKey.Clone();
            for (ulong i = 0; i < rounds; i++)
                encryptor.TransformBlock(key, 0, 32, key, 0);
            return SHA256.HashData(key);
        }

        private static Dictionary<string, object> ReadVariantDictionary(byte[] data)
        {
            var result = new Dictionary<string, object>();
            using var reader = new BinaryReader(new MemoryStream(data));
            reader.ReadUInt16();
            byte type;
            while ((type = reader.ReadByte()) != 0)
            {
                var name = Encoding.UTF8.GetString(reader.ReadBytes(reader.ReadInt32()));
                var value = reader.ReadBytes(reader.ReadInt32());
                result[name] = type switch
                {
                    0x04 => BitConverter.ToUInt32(value),
                    0x05 => BitConverter.ToUInt64(value),
                    0x08 => value[0] != 0,
                    0x0C => BitConverter.ToInt32(value),
                    0x0D => BitConverter.ToInt64(value),
                    0x18 => Encoding.UTF8.GetString(value),
                    _ => value,
                };
            }
            return result;
        }

        private static byte[] Decrypt(byte[] cipher, byte[] key, byte[] iv, byte[] data)
        {
            switch (Convert.ToHexString(cipher))
            {
                case AesCipher:
                    using (var aes = Aes.Create())
                    {
                        aes.Key = key;
                        return aes.DecryptCbc(data, iv);
                    }
                case ChaCha20Cipher:
                    var chacha = new ChaCha7539Engine();
                    chacha.Init(false, new ParametersWithIV(new KeyParameter(key), iv));
                    var plain = new byte[data.Length];
                    chacha.ProcessBytes(data, 0, data.Length, plain, 0);
                    return plain;
                default:
                    throw new NotSupportedException("Unknown KeePass cipher " + Convert.ToHexString(cipher));
            }
        }

        /// <summary>Version 3.1's blocks: index, SHA-256 of the data, size, data; an empty block ends them.</summary>
        private static byte[] ReadHashedBlocks(byte[] data)
        {
            using var reader = new BinaryReader(new MemoryStream(data));
            using var result = new MemoryStream();
            while (true)
            {
                reader.ReadUInt32();
                var hash = reader.ReadBytes(32);
                var block = reader.ReadBytes(reader.ReadInt32());
                if (block.Length == 0)
                    return result.ToArray();
                if (!SHA256.HashData(block).SequenceEqual(hash))
                    throw new InvalidDataException("A block of the database is damaged.");
                result.Write(block);
            }
        }

        /// <summary>Version 4's blocks: HMAC-SHA-256 (over index, size and data), size, data; an empty block ends them.</summary>
        private static byte[] ReadHmacBlocks(BinaryReader reader, byte[] hmacBase)
        {
            using var result = new MemoryStream();
            for (ulong index = 0; ; index++)
            {
                var hmac = reader.ReadBytes(32);
                var size = reader.ReadInt32();
                var block = reader.ReadBytes(size);
                var signed = BitConverter.GetBytes(index).Concat(BitConverter.GetBytes(size)).Concat(block).ToArray();
                if (!HMACSHA256.HashData(BlockKey(hmacBase, index), signed).SequenceEqual(hmac))
                    throw new InvalidDataException("A block of the database is damaged.");
                if (size == 0)
                    return result.ToArray();
                result.Write(block);
            }
        }

        private static byte[] BlockKey(byte[] hmacBase, ulong index)
        {
            return SHA512.HashData(BitConverter.GetBytes(index).Concat(hmacBase).ToArray());
        }

        private static byte[] Gunzip(byte[] data)
        {
            using var gzip = new GZipStream(new MemoryStream(data), CompressionMode.Decompress);
            using var result = new MemoryStream();
            gzip.CopyTo(result);
            return result.ToArray();
        }

        private static IStreamCipher InnerStream(uint id, byte[] key)
        {
            switch (id)
            {
                case 2:
                    var salsa = new Salsa20Engine();
                    salsa.Init(true, new ParametersWithIV(new KeyParameter(SHA256.HashData(key)), new byte[] { 0xE8, 0x30, 0x09, 0x4B, 0x97, 0x20, 0x5D, 0x2A }));
                    return salsa;
                case 3:
                    var hash = SHA512.HashData(key);
                    var chacha = new ChaCha7539Engine();
                    chacha.Init(true, new ParametersWithIV(new KeyParameter(hash, 0, 32), hash, 32, 12));
                    return chacha;
                default:
                    throw new NotSupportedException("Unknown KeePass inner stream " + id);
            }
        }
    }

    public class Account
    {
        public string Id { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        /// <summary>The entry's other strings (Title, URL, Notes and custom fields), by name.</summary>
        public Dictionary<string, string> Fields { get; } = new Dictionary<string, string>();
    }
}

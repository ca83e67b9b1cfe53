using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Daldevel.RemoteDesktopManager.Managers;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Reads the entries of a Password Safe (version 3, .psafe3) database. Opening it asks the user for
    /// the database's master password; a cancelled prompt throws UserCancelConnectionException.
    /// Entries are found by their UUID, written as 32 hexadecimal digits.
    /// </summary>
    public class PasswordSafeReader : IDisposable
    {
        private const int HeaderLength = 152;
        private static readonly byte[] EndOfFile = Encoding.ASCII.GetBytes("PWS3-EOFPWS3-EOF");

        private readonly List<Entry> entries = new List<Entry>();

        public PasswordSafeReader(string databasePath)
        {
            var password = Kernel.UIService.ShowLoginPassword(Path.GetFileName(databasePath), ImageResources.GetSvgLargeImage(SvgNames.PasswordSafe), null, databasePath);
            if (string.IsNullOrEmpty(password))
                throw new UserCancelConnectionException();

            Read(File.ReadAllBytes(databasePath), password);
        }

        public bool IsUiidExists(string uuid) => Find(uuid) != null;

        public string GetUserName(string uuid) => Find(uuid)?.UserName;

        public string GetPassword(string uuid) => Find(uuid)?.Password;

        public string GetTitle(string uuid) => Find(uuid)?.Title;

        public string GetGroup(string uuid) => Find(uuid)?.Group;

        /// <summary>Each entry's UUID with its path: the group's levels, then the title, separated by '\'.</summary>
        public KeyValuePair<string, string>[] GetEntries()
        {
            return entries.Select(e => new KeyValuePair<string, string>(e.Uuid,
                string.IsNullOrEmpty(e.Group) ? e.Title : e.Group.Replace('.', '\\') + "\\" + e.Title)).ToArray();
        }

        public void Dispose()
        {
            entries.Clear();
        }

        private Entry Find(string uuid)
        {
            return string.IsNullOrEmpty(uuid) ? null : entries.FirstOrDefault(e => string.Equals(e.Uuid, uuid, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The file: "PWS3", salt, iterations, SHA-256 of the stretched password, the two Twofish-wrapped
        /// keys (data and HMAC), the IV, then the fields in Twofish-CBC up to "PWS3-EOFPWS3-EOF" and the
        /// HMAC-SHA256 of the fields' values.
        /// </summary>
        private void Read(byte[] data, string password)
        {
            if (data.Length < HeaderLength + EndOfFile.Length + 32 || Encoding.ASCII.GetString(data, 0, 4) != "PWS3")
                throw new InvalidDataException("Not a Password Safe version 3 database.");

            var salt = data.AsSpan(4, 32).ToArray();
            var iterations = BitConverter.ToUInt32(data, 36);
            var stretched = SHA256.HashData(Encoding.UTF8.GetBytes(password).Concat(salt).ToArray());
            for (uint i = 0; i < iterations; i++)
                stretched = SHA256.HashData(stretched);

            if (!SHA256.HashData(stretched).AsSpan().SequenceEqual(data.AsSpan(40, 32)))
                throw new UnauthorizedAccessException("The master password of the Password Safe database is wrong.");

            var twofish = new TwofishEngine();
            twofish.Init(false, new KeyParameter(stretched));
            var key = new byte[32];
            var hmacKey = new byte[32];
            twofish.ProcessBlock(data, 72, key, 0);
            twofish.ProcessBlock(data, 88, key, 16);
            twofish.ProcessBlock(data, 104, hmacKey, 0);
            twofish.ProcessBlock(data, 120, hmacKey, 16);

            var cbc = new CbcBlockCipher(new TwofishEngine());
            cbc.Init(false, new ParametersWithIV(new KeyParameter(key), data, 136, 16));

            using var hmac = new HMACSHA256(hmacKey);
            var offset = HeaderLength;
            var block = new byte[16];
            var inHeader = true;
            Entry entry = new Entry();
            while (true)
            {
                if (offset + 16 > data.Length)
                    throw new InvalidDataException("The Password Safe database is truncated.");
                if (data.AsSpan(offset, 16).SequenceEqual(EndOfFile))
                    break;

                cbc.ProcessBlock(data, offset, block, 0);
                offset += 16;
                var length = BitConverter.ToInt32(block, 0);
                var type = block[4];
                var value = new byte[length];
                var copied = Math.Min(length, 11);
                Array.Copy(block, 5, value, 0, copied);
                while (copied < length)
                {
                    if (offset + 16 > data.Length)
                        throw new InvalidDataException("The Password Safe database is truncated.");
                    cbc.ProcessBlock(data, offset, block, 0);
                    offset += 16;
                    var n = Math.Min(length - copied, 16);
                    Array.Copy(block, 0, value, copied, n);
                    copied += n;
                }

                hmac.TransformBlock(value, 0, value.Length, null, 0);

                if (type == 0xFF)
                {
                    if (!inHeader && entry.Uuid != null)
                        entries.Add(entry);
                    inHeader = false;
                    entry = new Entry();
                    continue;
                }

                if (inHeader)
                    continue;

                switch (type)
                {
                    case 0x01:
                        entry.Uuid = Convert.ToHexString(value).ToLowerInvariant();
                        break;
                    case 0x02:
                        entry.Group = Encoding.UTF8.GetString(value);
                        break;
                    case 0x03:
                        entry.Title = Encoding.UTF8.GetString(value);
                        break;
                    case 0x04:
                        entry.UserName = Encoding.UTF8.GetString(value);
                        break;
                    case 0x06:
                        entry.Password = Encoding.UTF8.GetString(value);
                        break;
                }
            }

            hmac.TransformFinalBlock(Array.Empty<byte>(), 0, 0);
            var storedHmac = data.AsSpan(offset + 16, Math.Min(32, data.Length - offset - 16));
            if (!hmac.Hash.AsSpan().SequenceEqual(storedHmac))
                throw new InvalidDataException("The Password Safe database is damaged: its HMAC doesn't match.");
        }

        private class Entry
        {
            public string Uuid;
            public string Group = string.Empty;
            public string Title = string.Empty;
            public string UserName = string.Empty;
            public string Password = string.Empty;
        }
    }
}

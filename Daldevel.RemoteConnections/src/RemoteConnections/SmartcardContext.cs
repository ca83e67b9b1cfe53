/*
 * Reads smartcard certificates through a native RDP instance and chooses which ones fit a
 * connection's username and domain. It also provides a codec that packs a 20-byte SHA-1 thumbprint
 * into a username so that one card can be pinned. Initialize fills Smartcards from the PKCS#11
 * module path, and GetSmartcards then filters that array and records the first match in
 * SelectedSmartcard.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Daldevel.Rdp.Native;
using Daldevel.RemoteConnections;
using static Daldevel.Rdp.Native.NativeRdp;

namespace RemoteConnections
{
    public class SmartcardContext
    {
        public SmartCardCertInfo[] Smartcards { get; private set; }

        public SmartCardCertInfo SelectedSmartcard { get; private set; }

        private string pkcs11ModulePath;

        public SmartcardContext(string pkcs11ModulePath)
        {
            this.pkcs11ModulePath = pkcs11ModulePath;

            // Starting with an empty array lets lookups read Length safely before Initialize has
            // run or when it is skipped.
            Smartcards = [];
        }

        public SmartCardCertInfo? GetPinnedSmartcard(RDPSettings settings)
        {
            if (Smartcards.Length == 0 || string.IsNullOrEmpty(settings.Username))
            {
                return null;
            }

            // Only a username in the encoded SC1: form can pin a card, and its decoded 20 bytes
            // must equal a card's Sha1Hash.
            if (SmartcardUsernameCodec.TryDecode(settings.Username, out var hash))
            {
                return Smartcards.FirstOrDefault(x => x.Sha1Hash.SequenceEqual(hash));
            }

            return null;
        }

        public SmartCardCertInfo[] GetSmartcards(RDPSettings settings)
        {
            // With no cards or no username, the full array comes back and SelectedSmartcard keeps
            // its earlier value.
            if (Smartcards.Length == 0 || string.IsNullOrEmpty(settings.Username))
            {
                return Smartcards;
            }

            var pinned = GetPinnedSmartcard(settings);

            // A pinned match takes priority over hint matching and becomes the only candidate.
            if (pinned is not null)
            {
                SelectedSmartcard = pinned;
                return [pinned];
            }

            SmartCardCertInfo[] smartcards = [];

            // When a domain is given, both UserHint and DomainHint must equal the trimmed
            // settings, ignoring case; without a domain, the username is compared to the card's
            // Upn instead.
            if (!string.IsNullOrEmpty(settings.Username) && !string.IsNullOrEmpty(settings.Domain))
            {
                smartcards = Smartcards
                    .Where(x => x.UserHint.Equals(settings.Username.Trim(), StringComparison.OrdinalIgnoreCase) &&
                                x.DomainHint.Equals(settings.Domain.Trim(), StringComparison.OrdinalIgnoreCase))
                    .ToArray();
            }
            else if (!string.IsNullOrEmpty(settings.Username))
            {
                smartcards = Smartcards
                    .Where(x => x.Upn.Equals(settings.Username.Trim(), StringComparison.OrdinalIgnoreCase))
                    .ToArray();
            }

            // This is assigned even when nothing matched, so a failed lookup replaces an earlier
            // selection with the default value.
            SelectedSmartcard = smartcards.FirstOrDefault();

            return smartcards;
        }

        public void Initialize()
        {
            // Without a module path, no native instance is created and Smartcards keeps its
            // current contents.
            if (string.IsNullOrEmpty(pkcs11ModulePath))
            {
                return;
            }


            var context = IntPtr.Zero;
            try
            {
                context = CreateInstance();
                SetValueForName(context, Settings.FreeRDP_Pkcs11Module, pkcs11ModulePath);

                // Smartcards is replaced only after every native call has succeeded; if one
                // throws, the previous array stays in place.
                Smartcards = GetSmartCardCerts(context, false);
            }
            finally
            {
                // Always free instance if created, preventing the probable handle leak
                if (context != IntPtr.Zero)
                {
                    FreeInstance(context);
                }
            }
        }
    }

    /// <summary>
    /// Encodes a 20-byte SHA-1 thumbprint into a reserved username format.
    /// </summary>
    public class SmartcardUsernameCodec
    {
        private const string Prefix = "SC1:";

        public static string Encode(byte[] hash)
        {
            // Returns an empty string, not null, when the hash is not 20 bytes long.
            return TryEncode(hash, out var result) ? result : string.Empty;
        }

        /// <summary>
        /// Example: a 32-character name is SC1: plus 28 Base64Url characters, which decode to 21
        /// bytes: the 0x01 marker followed by the 20 hash bytes.
        /// </summary>
        public static bool TryDecode(string username, [NotNullWhen(true)] out byte[]? result)
        {
            result = null;

            if (string.IsNullOrEmpty(username) || !username.StartsWith(Prefix, StringComparison.Ordinal))
            {
                return false;
            }

            var encoded = username[Prefix.Length..];

            byte[] decoded;
            try
            {
                // Malformed input makes Convert throw, for example text whose length leaves a
                // remainder of 1 after division by 4, and that is reported as false.
                decoded = FromBase64Url(encoded);
            }
            catch
            {
                return false;
            }

            // This rejects anything other than the exact layout TryEncode writes: one marker byte
            // followed by 20 hash bytes.
            if (decoded.Length != 21 || decoded[0] != 0x01)
            {
                return false;
            }

            result = new byte[20];
            Buffer.BlockCopy(decoded, 1, result, 0, 20);

            return true;
        }

        public static bool TryEncode(byte[] hash, [NotNullWhen(true)] out string? result)
        {
            result = null;

            if (hash.Length != 20)
            {
                return false;
            }

            // Because 21 bytes is a multiple of 3, Base64 produces exactly 28 characters with no
            // padding.
            var data = new byte[21];
            data[0] = 0x01;

            Buffer.BlockCopy(hash, 0, data, 1, 20);

            var encoded = ToBase64Url(data);

            result = Prefix + encoded;

            return true;
        }

        private static byte[] FromBase64Url(string s)
        {
            s = s.Replace("-", "+").Replace("_", "/");

            // Restores the padding that ToBase64Url strips: a remainder of 2 needs two '='
            // characters, a remainder of 3 needs one, and a remainder of 0 needs none.
            switch (s.Length % 4)
            {
                case 2: s += "=="; break;
                case 3: s += "="; break;
            }

            return Convert.FromBase64String(s);
        }

        private static string ToBase64Url(byte[] data)
        {
            return Convert.ToBase64String(data)
                .Replace("+", "-")
                .Replace("/", "_")
                .TrimEnd('=');
        }
    }
}

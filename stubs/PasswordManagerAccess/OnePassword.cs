// Stand-in for PasswordManagerAccess.OnePassword (not served by NuGet): the 1Password client's vaults and
// accounts. 1Password's service can't be reached from here: opening a vault fails as not reachable.
using System;
using System.Collections.Generic;
using PasswordManagerAccess.Common;

namespace PasswordManagerAccess.OnePassword
{
    public static class Client
    {
        /// <summary>A new device id: 26 random letters and digits, lower case.</summary>
        public static string GenerateRandomUuid()
        {
            const string alphabet = "abcdefghijklmnopqrstuvwxyz0123456789";
            var chars = new char[26];
            for (var i = 0; i < chars.Length; i++)
                chars[i] = alphabet[System.Security.Cryptography.RandomNumberGenerator.GetInt32(alphabet.Length)];
            return new string(chars);
        }

        /// <summary>Signs in to the account's server (its domain) as the device named by the UUID.</summary>
        public static Session LogIn(string username, string password, string accountKey, string uuid, string domain)
        {
            throw Service.NotReachable("1Password");
        }

        public static VaultInfo[] ListAllVaults(Session session)
        {
            throw Service.NotReachable("1Password");
        }

        public static Vault OpenVault(VaultInfo vaultInfo, Session session)
        {
            throw Service.NotReachable("1Password");
        }
    }

    /// <summary>A signed-in session.</summary>
    public class Session
    {
    }

    public class VaultInfo
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }

    public class Vault
    {
        public Account[] Accounts { get; } = Array.Empty<Account>();
    }

    public class Account
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public IReadOnlyList<Field> Fields { get; set; } = Array.Empty<Field>();

        public IReadOnlyList<Otp> Otps { get; set; } = Array.Empty<Otp>();

        /// <summary>A named value of the account; the default one has no name.</summary>
        public readonly struct Field
        {
            public Field(string name, string value)
            {
                Name = name;
                Value = value;
            }

            public string Name { get; }

            public string Value { get; }
        }

        /// <summary>A one-time password secret of the account; the default one has none.</summary>
        public readonly struct Otp
        {
            public Otp(string name, string secret)
            {
                Name = name;
                Secret = secret;
            }

            public string Name { get; }

            public string Secret { get; }
        }
    }
}

namespace PasswordManagerAccess.OnePassword.Ui
{
    /// <summary>A second-factor code, and whether this device should be remembered.</summary>
    public class Passcode
    {
        public Passcode(string code, bool rememberMe)
        {
            Code = code;
            RememberMe = rememberMe;
        }

        public string Code { get; }

        public bool RememberMe { get; }
    }
}

// Stand-in for PasswordManagerAccess.Kaspersky (not served by NuGet): the accounts and credentials of a
// Kaspersky Password Manager vault, which can't be opened from here: opening one fails as not reachable.
using System;
using PasswordManagerAccess.Common;

namespace PasswordManagerAccess.Kaspersky
{
    public class Vault
    {
        public Account[] Accounts { get; } = Array.Empty<Account>();

        /// <summary>Opens the vault of that account (the library signs in and decrypts with the master password).</summary>
        public static Vault Open(string username, string password, string masterPassword)
        {
            throw Service.NotReachable("Kaspersky Password Manager");
        }
    }

    public class Account
    {
        public Credentials[] Credentials { get; set; } = Array.Empty<Credentials>();

        public string Id { get; set; }

        public string Name { get; set; }

        public string Folder { get; set; }
    }

    public class Credentials
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }
    }
}

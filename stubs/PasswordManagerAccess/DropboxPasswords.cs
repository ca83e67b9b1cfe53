// Stand-in for PasswordManagerAccess.DropboxPasswords (not served by NuGet): the accounts of a Dropbox
// Passwords vault, which can't be opened from here: opening one fails as not reachable.
using System;
using PasswordManagerAccess.Common;

namespace PasswordManagerAccess.DropboxPasswords
{
    public class Vault
    {
        public Account[] Accounts { get; } = Array.Empty<Account>();

        /// <summary>Opens the vault of that Dropbox account (the library runs its sign-in).</summary>
        public static Vault Open(string username)
        {
            throw Service.NotReachable("Dropbox Passwords");
        }
    }

    public class Account
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public string Url { get; set; }
    }
}

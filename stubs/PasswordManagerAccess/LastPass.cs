// Stand-in for PasswordManagerAccess.LastPass (not served by NuGet): the accounts of a LastPass vault,
// which can't be opened from here: signing in fails as not reachable.
using System;
using PasswordManagerAccess.Common;

namespace PasswordManagerAccess.LastPass
{
    public class Vault
    {
        public Account[] Accounts { get; } = Array.Empty<Account>();

        /// <summary>Signs in with the account's e-mail and master password.</summary>
        public static Vault Open(string username, string password)
        {
            throw Service.NotReachable("LastPass");
        }
    }

    public class Account
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public string Url { get; set; }

        public string Path { get; set; }
    }
}

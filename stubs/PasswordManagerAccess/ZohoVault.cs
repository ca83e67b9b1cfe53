// Stand-in for PasswordManagerAccess.ZohoVault (not served by NuGet): the accounts of a Zoho Vault,
// which can't be opened from here: signing in fails as not reachable.
using System;
using PasswordManagerAccess.Common;

namespace PasswordManagerAccess.ZohoVault
{
    public class Vault
    {
        public Account[] Accounts { get; } = Array.Empty<Account>();

        /// <summary>Signs in with the account's user name and password, and unlocks the vault with its passphrase.</summary>
        public static Vault Open(string username, string password, string passphrase)
        {
            throw Service.NotReachable("Zoho Vault");
        }
    }

    public class Account
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }
    }
}

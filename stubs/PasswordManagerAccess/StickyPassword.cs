// Stand-in for PasswordManagerAccess.StickyPassword (not served by NuGet): the Sticky Password vault and
// its accounts, which can't be opened from here: signing in fails as not reachable.
using System;
using PasswordManagerAccess.Common;

namespace PasswordManagerAccess.StickyPassword
{
    public class Vault
    {
        public Account[] Accounts { get; } = Array.Empty<Account>();

        /// <summary>Signs in with the account's user name and master password.</summary>
        public static Vault Open(string username, string password)
        {
            throw Service.NotReachable("Sticky Password");
        }
    }

    public class Account
    {
        public long Id { get; set; }

        public string Name { get; set; }

        public Credential[] Credentials { get; set; } = Array.Empty<Credential>();
    }

    public class Credential
    {
        public string Username { get; set; }

        public string Password { get; set; }
    }
}

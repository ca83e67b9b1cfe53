// Stand-in for PasswordManagerAccess.StickyPassword (not served by NuGet): the Sticky Password vault and
// its accounts, which can't be opened from here.
using System;

namespace PasswordManagerAccess.StickyPassword
{
    public class Vault
    {
        public Account[] Accounts { get; } = Array.Empty<Account>();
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

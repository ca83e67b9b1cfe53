// Stand-in for PasswordManagerAccess.ProtonPass (not served by NuGet): the vaults and accounts of a
// Proton Pass vault, which can't be opened from here.
using System;

namespace PasswordManagerAccess.ProtonPass
{
    public class Vault
    {
        public VaultInfo Info { get; set; }

        public Account[] Accounts { get; } = Array.Empty<Account>();
    }

    public class VaultInfo
    {
        public string Name { get; set; }

        public string Description { get; set; }
    }

    public class Account
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Email { get; set; }

        public string Username { get; set; }
    }
}

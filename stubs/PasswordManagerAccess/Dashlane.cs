// Stand-in for PasswordManagerAccess.Dashlane (not served by NuGet): the Dashlane vault and its
// accounts. Dashlane's service can't be reached from here: opening the vault fails as not reachable.
using System;
using PasswordManagerAccess.Common;

namespace PasswordManagerAccess.Dashlane
{
    /// <summary>Answers Dashlane's sign-in questions (the client calls it; this stand-in fails before it
    /// would).</summary>
    public interface IUi
    {
    }

    public class Vault
    {
        public Account[] Accounts { get; } = Array.Empty<Account>();

        public static Vault Open(string username, string password, IUi ui, ISecureStorage storage)
        {
            throw Service.NotReachable("Dashlane");
        }
    }

    public class Account
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public string Url { get; set; }

        public string Note { get; set; }
    }
}

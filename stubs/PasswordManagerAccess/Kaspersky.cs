// Stand-in for PasswordManagerAccess.Kaspersky (not served by NuGet): the accounts and credentials of a
// Kaspersky Password Manager vault, which can't be opened from here.
namespace PasswordManagerAccess.Kaspersky
{
    public class Account
    {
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

// Stand-in for PasswordManagerAccess.DropboxPasswords (not served by NuGet): the accounts of a Dropbox
// Passwords vault, which can't be opened from here.
namespace PasswordManagerAccess.DropboxPasswords
{
    public class Account
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public string Url { get; set; }
    }
}

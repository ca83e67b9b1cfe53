// Stand-in for PasswordManagerAccess.LastPass (not served by NuGet): the accounts of a LastPass vault,
// which can't be opened from here.
namespace PasswordManagerAccess.LastPass
{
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

// Stand-in for PasswordManagerAccess.ZohoVault (not served by NuGet): the accounts of a Zoho Vault,
// which can't be opened from here.
namespace PasswordManagerAccess.ZohoVault
{
    public class Account
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }
    }
}

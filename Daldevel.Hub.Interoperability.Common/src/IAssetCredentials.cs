/*
 * Read-only domain, user name and password, plus a password-ignored flag.
 */
namespace Daldevel.Hub.Interoperability.Common
{
    public interface IAssetCredentials
    {
        string Domain { get; }
        bool IsPasswordIgnored { get; }
        string Password { get; }
        string Username { get; }
    }
}

/*
 * A result carrying an access token, and a service that checks a user and password.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IAuthenticationResult
    {
        string AccessToken { get; }
    }

    public interface IAuthenticationService : IService
    {
        bool AuthenticateUser(string user, string password);
    }
}

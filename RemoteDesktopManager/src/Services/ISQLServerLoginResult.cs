/*
 * Carries login credentials with domain and a remember flag; its cancel flag is named Cancel, not
 * Canceled.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ISQLServerLoginResult
    {
        bool Cancel { get; }

        string Domain { get; }

        string Password { get; }

        bool RememberCredentials { get; }

        string UserName { get; }
    }
}

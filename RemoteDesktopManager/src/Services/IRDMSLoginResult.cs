/*
 * Carries a login prompt's answers: user name, password, whether to remember it, and the cancel
 * and go-offline choices.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IRDMSLoginResult
    {
        bool Canceled { get; }

        bool GoOffline { get; }

        string Password { get; }

        bool RememberPassword { get; }

        string UserName { get; }
    }
}

/*
 * Carries the password a login prompt collected, or a cancel flag.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IStickyPasswordLoginResult
    {
        bool Canceled { get; }

        string Password { get; }
    }
}

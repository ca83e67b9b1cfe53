/*
 * Carries the email and password a login prompt collected, or that it was canceled.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IS3LoginResult
    {
        bool Canceled { get; }

        string Email { get; }

        string Password { get; }
    }
}

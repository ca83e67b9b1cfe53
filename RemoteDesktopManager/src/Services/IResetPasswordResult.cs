/*
 * Carries a reset-password prompt's new password and cancel flag, both settable.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IResetPasswordResult
    {
        bool Canceled { get; set; }

        string Password { get; set; }
    }
}

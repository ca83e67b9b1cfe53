/*
 * Dialog result: the new password, its confirmation, and a canceled flag.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    using System;

    public interface IChangeVaultPasswordResult
    {
        string Password { get; }
        string ConfirmPassword { get; }
        Boolean Canceled { get; }
    }
}

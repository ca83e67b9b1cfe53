using System;

namespace Client.Views.Controls;

/// <summary>
/// The entry with its button box (reveal, generator, history), as the windows build it: the reveal
/// button toggles the entry, the generator fills it, the history shows the entry's past passwords.
/// </summary>
public partial class PasswordEntry
{
    public PasswordEntry(IntPtr raw, PasswordbuttonBox passwordButtonBox) : this(raw, passwordButtonBox?.ButVisibility)
    {
        if (passwordButtonBox is null)
        {
            return;
        }

        PasswordButtonBox = passwordButtonBox;
        if (PasswordButtonBox.ButPasswordGenerator != null)
        {
            PasswordButtonBox.ButPasswordGenerator.Clicked += (sender, args) =>
            {
                var password = Daldevel.RemoteDesktopManager.Managers.UIManager.ShowPasswordGenerator(true);
                // A cancelled or empty generator result keeps the current password.
                Password = !string.IsNullOrEmpty(password) ? password : Password;
            };
        }

        if (PasswordButtonBox.ButPasswordHistory != null)
        {
            PasswordButtonBox.ButPasswordHistory.Clicked += (sender, args) => Daldevel.RemoteDesktopManager.Kernel.UIService.ShowPasswordHistory(TouchConnection);
        }
    }
}

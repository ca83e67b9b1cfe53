/*
 * Edits a vault's master password and its "always ask for old password" option, keeping the
 * pending password as a hash until Save writes it. Clear and change actions, and toggling the
 * checkbox, first check the current password when the checkbox requires it or the toggle is
 * changed. The Password setter is the single place that records a change: an empty value stores an
 * empty hash, which Save reads as a request to remove the master password. Save commits the
 * checkbox and any changed hash to the repository settings, then locks the matching repository
 * security entry so the new password must be entered again.
 */
using System;
using System.Linq;
using System.Text;
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Client.Views.Controls;
using Client.Windows;
using Daldevel.Cryptography;
using Daldevel.RemoteDesktopManager.Business.Entities;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Managers.Security;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using DialogResult = System.Windows.Forms.DialogResult;

namespace Client.Views.Management;

public class VaultSecuritySettingsView : Grid, ISettingPage
{
    [Builder.Object] private readonly CheckButton ckAlwaysAskForOldPassword;

    private readonly PasswordEntry txtMasterPassword;
    private readonly RepositoryEntity repository;

    private bool masterPasswordChanged;
    private byte[]? masterPasswordHash;

    public VaultSecuritySettingsView(RepositoryEntity repository) : this(repository, BuilderHelper.CreateBuilder())
    {
    }

    private VaultSecuritySettingsView(RepositoryEntity repository, Builder builder) : base(builder.GetRawOwnedObject(nameof(VaultSecuritySettingsView)))
    {
        builder.Autoconnect(this);
        BuilderHelper.Translate(this);

        this.repository = repository;
        this.txtMasterPassword = new PasswordEntry(builder.GetRawOwnedObject("txtMasterPassword"));

        LoadDataInControls();
        this.ckAlwaysAskForOldPassword.Toggled += OnToggledAskForOldPassword;
    }

    /// <summary>
    /// Setting this hashes the new value and marks the page dirty; an empty or null value gives a
    /// zero-length hash, not null, so Save can tell a removal apart from no change.
    /// </summary>
    private string Password
    {
        get => this.txtMasterPassword.Password;
        set
        {
            this.masterPasswordHash = string.IsNullOrEmpty(value) ? Array.Empty<byte>() : Managed.HashPassword(Encoding.UTF8.GetBytes(value));
            this.txtMasterPassword.Password = value;
            this.masterPasswordChanged = true;
        }
    }

    public bool Save()
    {
        repository.RepositorySettings.AlwaysAskForOldPassword = this.ckAlwaysAskForOldPassword.Active;

        // Password changes are written only when the data source has master passwords enabled and
        // a setter call happened since the last load or reset.
        if (ConnectionManager.DataSource.MasterPasswordEnabled && masterPasswordChanged)
        {
            if (masterPasswordHash.Length == 0)
            {
                // Declining the removal reloads the controls and clears the pending state, so a
                // later Save does not ask again, and returns false.
                if (UIService.ShowYesNoWarningMessage(MsgResources.AreYouSureYouWantToRemoveTheVaultMasterPassword) == DialogResult.No)
                {
                    LoadDataInControls();
                    masterPasswordChanged = false;
                    masterPasswordHash = null;
                    return false;
                }
            }

            repository.RepositorySettings.MasterPasswordHash = masterPasswordHash;

            RepositorySecurity? repositorySecurity = RepositoryManager.RepositorySecurities.FirstOrDefault(r => r.ID == repository.ID);

            // Locking the repository and clearing its last confirmed hash means the vault must be
            // unlocked with the new password.
            if(repositorySecurity != null)
            {
                repositorySecurity.Locked = true;
                repositorySecurity.LastConfirmedPasswordHash = Array.Empty<byte>();
            }

            LogManager.LogVaultMasterPasswordChanged(repository);
        }

        return true;
    }

    private void LoadDataInControls()
    {
        // The entry is filled only when master passwords are enabled and a stored hash exists; the
        // checkbox is always loaded.
        if (ConnectionManager.DataSource.MasterPasswordEnabled && repository.RepositorySettings.MasterPasswordHash != null)
        {
            this.txtMasterPassword.Password = Encoding.UTF8.GetString(repository.RepositorySettings.MasterPasswordHash);
        }

        this.ckAlwaysAskForOldPassword.Active = repository.RepositorySettings.AlwaysAskForOldPassword;
    }

    /// <summary>
    /// Returns true with no prompt when the vault has no stored hash or an empty one; otherwise
    /// asks for the current password, checks it against the stored hash and shows an error on
    /// mismatch.
    /// </summary>
    private bool PromptForOldPassword()
    {
        if (repository.RepositorySettings.MasterPasswordHash == null || repository.RepositorySettings.MasterPasswordHash.Length < 1)
        {
            return true;
        }
        
        string oldMasterPassword = UIManager.ShowLoginPassword(string.Format(UIResources.lblVaultPasswordX, repository.Name), repository.LargeImage);
        if (!Managed.VerifyPassword(Encoding.UTF8.GetBytes( oldMasterPassword), repository.RepositorySettings.MasterPasswordHash, null))
        {
            UIManager.ShowErrorMessage(MsgResources.InvalidPasswordEntered);
            return false;
        }
        return true;
    }

    private void OnClickedClearMasterPassword(object sender, EventArgs args)
    {
        if (this.ckAlwaysAskForOldPassword.Active)
        {
            if (!PromptForOldPassword())
            {
                return;
            }
        }

        this.Password = string.Empty;
    }

    private void OnClickedChangePassword(object sender, EventArgs args)
    {
        if (this.ckAlwaysAskForOldPassword.Active)
        {
            if (!PromptForOldPassword())
            {
                return;
            }
        }

        using (var window = new GenericChangePasswordWindow(ImageResources.RibbonChangePasswordLarge, null))
        {
            if(window.Run() != (int) ResponseType.Ok)
            {
                return;
            }
            // Assigned through the Password setter, so the new password is hashed and Save picks
            // it up.
            this.Password = window.Password;
        }
    }

    /// <summary>
    /// The handler is detached while the state is set so reverting the checkbox does not fire
    /// OnToggledAskForOldPassword again and re-prompt.
    /// </summary>
    private void ForceToggleAskForOldPassword(bool active)
    {
        this.ckAlwaysAskForOldPassword.Toggled -= OnToggledAskForOldPassword;
        this.ckAlwaysAskForOldPassword.Active = active;
        this.ckAlwaysAskForOldPassword.Toggled += OnToggledAskForOldPassword;
    }

    /// <summary>
    /// Handles both directions: enabling first needs the user to accept the warning, and then both
    /// enabling and disabling need the current password; any refusal or wrong password flips the
    /// checkbox back.
    /// </summary>
    private void OnToggledAskForOldPassword(object sender, EventArgs args)
    {
        if (this.ckAlwaysAskForOldPassword.Active)
        {
            if (UIManager.ShowYesNoWarningMessage(MsgResources.EnablingThisWillRequireYouToRememberYourPassword) != DialogResult.Yes)
            {
                ForceToggleAskForOldPassword(!ckAlwaysAskForOldPassword.Active);
                return;
            }
        }

        if (!PromptForOldPassword())
        {
            ForceToggleAskForOldPassword(!ckAlwaysAskForOldPassword.Active);
        }
    }
}

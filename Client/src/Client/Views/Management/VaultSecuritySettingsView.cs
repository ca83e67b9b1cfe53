/*
 * Manages a vault's master password and the option that demands the old password before it may be
 * changed or cleared. New passwords are hashed into a pending byte array and marked as changed;
 * Save writes that hash to the repository settings only when the data source has master passwords
 * enabled, and for an existing vault also locks its engine. The "ask for old password" checkbox
 * and both password buttons go through PromptForOldPassword, which checks input against the hash
 * already stored in the repository settings.
 */
using Client.Helpers;
using Client.Interfaces;
using Client.Views.Controls;
using Client.Windows;
using Daldevel.Cryptography;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Entities;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using System;
using System.Text;
using System.Windows.Forms;
using UIResources = Daldevel.RemoteDesktopManager.Properties.UIResources;

namespace Client.Views.Management;

public class VaultSecuritySettingsView : BaseView, ISettingPage
{
    #region Fields

    [Builder.Object]
    private readonly CheckButton ckAlwaysAskForOldPassword = null;
    /// <summary>
    /// Wrapped by hand from the builder object in the constructor rather than bound by Autoconnect.
    /// </summary>
    private readonly PasswordEntry txtMasterPassword = null;

    public VaultSecuritySettingsView(ConnectionEngine engine, RepositoryEntity repository, bool isNew) : this(engine, repository, isNew, BuilderHelper.CreateBuilder())
    {
        
    }

    private VaultSecuritySettingsView(ConnectionEngine engine, RepositoryEntity repository, bool isNew, Builder builder) : base(engine, builder.GetRawOwnedObject(nameof(VaultSecuritySettingsView)))
    {
        builder.Autoconnect(this);
        this.Translate();

        this.repository = repository;
        this.isNew = isNew;

        this.txtMasterPassword = new PasswordEntry(builder.GetRawOwnedObject("txtMasterPassword"));

        this.LoadDataInControls();
        
        // The handler is attached only after LoadDataInControls has set the checkbox, so loading
        // the saved value raises neither the warning nor the password prompt.
        this.ckAlwaysAskForOldPassword.Toggled += this.OnToggledAskForOldPassword;
    }

    #endregion Fields

    #region Properties

    private string Password
    {
        get
        {
            return this.txtMasterPassword.Password;
        }
        set
        {
            // An empty value yields an empty hash, which Save treats as removing the master
            // password; any other value is hashed from its UTF-8 bytes and the resulting string
            // stored as UTF-8 bytes.
            masterPasswordHash = string.IsNullOrEmpty(value) ? Array.Empty<byte>() : Encoding.UTF8.GetBytes(Managed.HashPassword(Encoding.UTF8.GetBytes(value), 10000));
            this.txtMasterPassword.Password = value;
            this.masterPasswordChanged = true;
        }
    }

    #endregion Properties

    #region Methods

    public bool Save()
    {
        // This flag is written even when no master password work follows.
        this.repository.RepositorySettings.AlwaysAskForOldPassword = this.ckAlwaysAskForOldPassword.Active;

        if (ConnectionManager.DataSource.MasterPasswordEnabled)
        {
            if (this.masterPasswordChanged)
            {
                // Only a removal asks for confirmation; declining reloads the entry from the
                // stored hash, drops the pending change and returns false. Because the checkbox
                // value was just written to the settings, reloading sets it to the value it
                // already has.
                if (this.masterPasswordHash.Length == 0 && UIService.ShowYesNoWarningMessage(MsgResources.AreYouSureYouWantToRemoveTheVaultMasterPassword) == DialogResult.No)
                {
                    this.LoadDataInControls();
                    this.masterPasswordChanged = false;
                    this.masterPasswordHash = null;
                    return false;
                }

                this.repository.RepositorySettings.MasterPasswordHash = this.masterPasswordHash;
                
                if (!this.isNew)
                {
                    // Marks the vault's engine locked, forces a prompt and forgets the last
                    // confirmed hash, so an earlier confirmation is not kept; a new vault skips
                    // this step.
                    var repositoryEngine = EngineCurrencyManager.Engine(Engine.DataSource, this.repository.ID);
                    repositoryEngine.RepositorySecurity.Locked = true;
                    repositoryEngine.RepositorySecurity.ForcePrompt = true;
                    repositoryEngine.RepositorySecurity.LastConfirmedPasswordHash = Array.Empty<byte>();
                }

                LogManager.LogVaultMasterPasswordChanged(this.Engine, this.repository);
            }
        }

        return true;
    }

    private void LoadDataInControls()
    {
        if (ConnectionManager.DataSource.MasterPasswordEnabled && repository.RepositorySettings.MasterPasswordHash != null)
        {
            // The entry is filled with the stored hash decoded as UTF-8 text, not with a password.
            this.txtMasterPassword.Password = Encoding.UTF8.GetString(repository.RepositorySettings.MasterPasswordHash);
        }

        this.ckAlwaysAskForOldPassword.Active = this.repository.RepositorySettings.AlwaysAskForOldPassword;
    }

    private bool PromptForOldPassword()
    {
        // With no stored hash there is nothing to verify, so the check passes.
        if (this.repository.RepositorySettings.MasterPasswordHash == null || this.repository.RepositorySettings.MasterPasswordHash.Length < 1)
        {
            return true;
        }

        var oldPassword = UIManager.ShowLoginPassword(string.Format(UIResources.lblVaultPasswordX, repository.Name), repository.LargeImage, null, null, true);

        // Verification uses the hash saved in the repository settings, not one set on this page
        // and not yet saved.
        if (!Managed.VerifyPassword(Encoding.UTF8.GetBytes(oldPassword), repository.RepositorySettings.MasterPasswordHash))
        {
            UIManager.ShowErrorMessage(MsgResources.InvalidPasswordEntered);
            return false;
        }

        return true;
    }

    private void OnClickedClearMasterPassword(object sender, EventArgs args)
    {
        // Clearing goes through the Password setter, so it only reaches the repository when Save
        // runs.
        if (this.ckAlwaysAskForOldPassword.Active && !this.PromptForOldPassword())
        {
            return;
        }

        this.Password = string.Empty;
    }

    private void OnClickedChangePassword(object sender, EventArgs args)
    {
        if (this.ckAlwaysAskForOldPassword.Active && !this.PromptForOldPassword())
        {
            return;
        }
        
        using var window = new GenericChangePasswordWindow(ImageResources.GetSvgLargeImage(SvgNames.ChangePassword));
        // Cancelling the change-password window leaves any pending password untouched.
        if (window.Run() != (int)ResponseType.Ok)
        {
            return;
        }

        this.Password = window.Password;
    }

    private void ForceToggleAskForOldPassword(bool active)
    {
        // Detaching the handler while setting Active keeps the revert from re-entering
        // OnToggledAskForOldPassword and prompting a second time.
        this.ckAlwaysAskForOldPassword.Toggled -= this.OnToggledAskForOldPassword;
        this.ckAlwaysAskForOldPassword.Active = active;
        this.ckAlwaysAskForOldPassword.Toggled += this.OnToggledAskForOldPassword;
    }

    private void OnToggledAskForOldPassword(object sender, EventArgs args)
    {
        // Example: checking the box and answering anything but Yes to the warning calls
        // ForceToggleAskForOldPassword(false), which unchecks it without a further prompt.
        if (this.ckAlwaysAskForOldPassword.Active && UIManager.ShowYesNoWarningMessage(MsgResources.EnablingThisWillRequireYouToRememberYourPassword) != DialogResult.Yes)
        {
            this.ForceToggleAskForOldPassword(!this.ckAlwaysAskForOldPassword.Active);
            return;
        }

        // Both turning the option on and turning it off require the old password; a failed check
        // flips the box back.
        if (!this.PromptForOldPassword())
        {
            this.ForceToggleAskForOldPassword(!this.ckAlwaysAskForOldPassword.Active);
        }
    }

    private readonly RepositoryEntity repository;
    private readonly bool isNew;
    /// <summary>
    /// Set by the Password setter and reset only when a removal is declined in Save;
    /// masterPasswordHash stays null until the setter first runs.
    /// </summary>
    private bool masterPasswordChanged = false;
    private byte[] masterPasswordHash;
    #endregion Methods
}

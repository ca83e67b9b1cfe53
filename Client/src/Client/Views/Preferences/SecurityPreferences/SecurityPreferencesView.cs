/*
 * Edits how the application locks and unlocks: an application password or the computer password,
 * extra Yubikey, Google Authenticator and Duo factors, auto-lock timing and the encryption
 * iteration count. The constructor builds the view from the builder, wraps the password entries
 * and calls LoadSettings, which copies LockService and OptionManager.Options into the controls and
 * into private state such as Iterations, Yubikey, GoogleAuthenticatorSecret and duoData. Event
 * handlers update that state as the user works, opening dialogs for Duo, Google Authenticator and
 * the advanced iteration settings. Save runs IsValid first, then writes the password choice, lock
 * options and each factor back in a fixed order.
 */
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Client.Views.Controls;
using Client.Windows;
using Client.Windows.TwoFactorAuthentication;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using System;
using System.IO;
using UIResources = Daldevel.RemoteDesktopManager.Properties.UIResources;

namespace Client.Views.Preferences.SecurityPreferences
{
    public class SecurityPreferencesView : BasePreferencesView, ISettingPage
    {
        [Builder.Object] private readonly Label lblDuoAutomaticAction;
        [Builder.Object] private readonly Box boxIdleDelay;
        [Builder.Object] private readonly Box boxLock;
        [Builder.Object] private readonly Box boxYubiKey;
        [Builder.Object] private readonly Image imgWarning;
        [Builder.Object] private readonly Button butAdvancedApplicationPasswordOptions;
        [Builder.Object] private readonly ComboBox cbDuo2FactorOption;
        [Builder.Object] private readonly CheckButton chkApplicationPasswordEncrypt;
        [Builder.Object] private readonly CheckButton chkLockWhenIdle;
        [Builder.Object] private readonly CheckButton chkLockWhenMinimized;
        [Builder.Object] private readonly CheckButton chkPromptForOfflineAccess;
        [Builder.Object] private readonly CheckButton chkRequireDuoAuthentication;
        [Builder.Object] private readonly CheckButton chkRequiredYubikeyAuthentication;
        [Builder.Object] private readonly CheckButton chkRequiredGoogleAuthenticator;
        [Builder.Object] private readonly Grid gridApplicationPassword;
        [Builder.Object] private readonly Grid gridDuo;
        [Builder.Object] private readonly Grid gridEnhancedSecurity;
        [Builder.Object] private readonly Grid gridGoogle;
        [Builder.Object] private readonly RadioButton rbDefaultSecurity;
        [Builder.Object] private readonly RadioButton rbEnhancedSecurity;
        [Builder.Object] private readonly RadioButton rbNoPassword;
        [Builder.Object] private readonly RadioButton rbPasswordComputer;
        [Builder.Object] private readonly RadioButton rbPasswordApplication;
        [Builder.Object] private readonly SpinButton sbIdleDelay;
        [Builder.Object] private readonly Entry txtOverrideAccountName;
        /// <summary>
        /// These entries are not Builder.Object fields; the constructor wraps their raw builder
        /// objects in PasswordEntry after Autoconnect, so they are null until then.
        /// </summary>
        private readonly PasswordEntry txtConfirmPassword;
        private readonly PasswordEntry txtNewPassword;
        private readonly PasswordEntry txtOfflineConfirmPassword;
        private readonly PasswordEntry txtOfflineNewPassword;
        private readonly PasswordEntry txtYubikey;

        /// <summary>
        /// True only when LoadSettings found an application password without the computer password;
        /// OnApplicationPassword clears it, and IsValid uses it to decide whether an empty
        /// new-password field can mean keeping the existing password.
        /// </summary>
        private bool isApplicationPasswordCustomCheckedOriginalValue;
        /// <summary>
        /// Duo connection details held between OnButConfigureDuo and Save; built from the stored
        /// account name string in LoadSettings and replaced when the Duo dialog is accepted.
        /// </summary>
        private DuoData duoData;

        public SecurityPreferencesView() : this(Client.Helpers.BuilderHelper.CreateBuilder())
        {
        }

        SecurityPreferencesView(Gtk.Builder builder) : base(builder.GetRawOwnedObject("SecurityPreferencesView"))
        {
            builder.Autoconnect(this);
            Client.Helpers.BuilderHelper.Translate(this);

            this.Name = "securityPreferences";
            this.Title = UIResources.lblSecurity;

            this.txtYubikey = new PasswordEntry(builder.GetRawOwnedObject("txtYubikey"));
            this.txtConfirmPassword = new PasswordEntry(builder.GetRawOwnedObject("txtConfirmPassword"));
            this.txtNewPassword = new PasswordEntry(builder.GetRawOwnedObject("txtNewPassword"));
            this.txtOfflineConfirmPassword = new PasswordEntry(builder.GetRawOwnedObject("txtOfflineConfirmPassword"));
            this.txtOfflineNewPassword = new PasswordEntry(builder.GetRawOwnedObject("txtOfflineNewPassword"));

            this.imgWarning.TooltipText = UIResources.lblTheSpaceCharacterIsNotSupported + ". " +
                 UIResources.lblIfYouChangeTheAccountNameYouWillHaveToReconfigureGoogleAuthenticatorWorkspace + ".";

            this.imgWarning.Pixbuf = ImageResources.GetSvgSmallImage(SvgNames.Warning,
                                                                     BusinessResources.CurrentPaletteType,
                                                                     ImageEffect.Default).ToPixbuf();

            // The label and combo are hidden, but LoadSettings still fills the combo with the
            // stored DuoAutoCapability, so Save writes back the same value whenever Duo is
            // required.
            lblDuoAutomaticAction.Visible = false;
            cbDuo2FactorOption.Visible = false;

            this.LoadSettings();
        }

        /// <summary>
        /// Set by OnPasswordChanged; tells Save to replace the stored application logon with the
        /// new password.
        /// </summary>
        private bool ApplicationPasswordChanged { get; set; }

        /// <summary>
        /// Secret that Save stores; loaded from LockService and set to null when the account name
        /// override is edited, which makes Save open the enrollment dialog again.
        /// </summary>
        private string GoogleAuthenticatorSecret { get; set; }

        private string Yubikey { get; set; }

        private OfflineSecurity CurrentSecurityMode => rbEnhancedSecurity.Active ? OfflineSecurity.EnhancedSecurity : OfflineSecurity.DefaultSecurity;

        private bool Initialized { get; set; }

        /// <summary>
        /// Iteration count for application password encryption, read from EncryptionInfo in
        /// LoadSettings and changed only through the advanced options dialog; Save compares it with
        /// OldIterationCount.
        /// </summary>
        private int Iterations { get; set; }

        private bool OfflineSecurityChanged { get; set; }

        private int OldIterationCount { get; set; }



        public bool Save()
        {
            // Validation runs before anything is written, so a failed check leaves every option
            // and LockService value untouched.
            if (!IsValid())
            {
                return false;
            }

            if (this.rbPasswordApplication.Active)
            {
                if (this.ApplicationPasswordChanged)
                {
                    // The old logon is cleared first, and the encrypt option is stored before
                    // SaveApplicationLogon runs with the new password and the current iteration
                    // count.
                    LockService.ClearApplicationLogon();

                    OptionManager.Options.ApplicationPasswordEncrypt = this.chkApplicationPasswordEncrypt.Active;
                    LockService.SaveApplicationLogon(this.txtNewPassword.Password, this.Iterations);
                }
                else if (Iterations != OldIterationCount)
                {
                    // Password unchanged but iterations edited: the encryption info is regenerated
                    // from the stored application password with the new count, then the passphrase
                    // files are encrypted again.
                    UnsafeAdvancedEncryptionManager.GenerateEncryptionInfo(OptionManager.Options.ApplicationPassword.FromSecureString(), Iterations);
                    BusinessManager.SecurityProviderService.EncryptPassphraseFiles(true);
                }
            }
            else if (this.rbPasswordComputer.Active)
            {
                // Computer password: any application logon is cleared and only the integrated flag
                // is saved.
                LockService.ClearApplicationLogon();
                LockService.SaveIntegratedFlag();
            }
            else
            {
                // No password selected: the application logon is cleared and nothing replaces it.
                LockService.ClearApplicationLogon();
            }

            // This is the same test SetControlStates uses to enable boxLock, so the two should
            // stay in step. With no lock method active, auto-lock is switched off and the timeout
            // reset to 5, whatever the disabled controls show.
            if (this.rbPasswordApplication.Active || this.rbPasswordComputer.Active || this.chkRequiredYubikeyAuthentication.Active || this.chkRequiredGoogleAuthenticator.Active || this.chkRequireDuoAuthentication.Active)
            {
                OptionManager.Options.AutoLockOnMinimize = this.chkLockWhenMinimized.Active;
                OptionManager.Options.AutoLockOnIdle = this.chkLockWhenIdle.Active;
                OptionManager.Options.AutoLockTimeOut = this.sbIdleDelay.ValueAsInt;
            }
            else
            {
                OptionManager.Options.AutoLockOnMinimize = false;
                OptionManager.Options.AutoLockOnIdle = false;
                OptionManager.Options.AutoLockTimeOut = 5;
            }

            OptionManager.Options.GoogleAuthenticatorAccountNameOverride = this.txtOverrideAccountName.Text;

            if (this.chkRequireDuoAuthentication.Active)
            {
                // When the string form of duoData is not blank, the account name is kept only if both
                // SetSettings and Check report Ok. In every other outcome it is set to empty.
                if (!string.IsNullOrWhiteSpace(this.duoData.ToString()))
                {
                    if (DuoManager.SetSettings(this.duoData.IntegrationKey, this.duoData.SecretKey,
                           this.duoData.ApiHostname) != DuoManager.InitResult.Ok)
                    {
                        LockService.DuoAuthenticationAccountName = string.Empty;
                    }
                    else
                    {
                        if (DuoManager.Check().Status == DuoStatus.Ok)
                        {
                            LockService.DuoAuthenticationAccountName = this.duoData.ToString();
                        }
                        else
                        {
                            LockService.DuoAuthenticationAccountName = string.Empty;
                        }
                    }
                }
                else
                {
                    LockService.DuoAuthenticationAccountName = this.duoData.ToString();
                }

                // The capability is saved from the hidden combo whenever Duo is required, even
                // when the account name was just set to empty above.
                OptionManager.Options.DuoAutoCapability = this.cbDuo2FactorOption.GetSelectedValue<DuoCapability>();
            }
            else
            {
                LockService.DuoAuthenticationAccountName = string.Empty;
            }

            if (this.chkRequiredYubikeyAuthentication.Active)
            {
                // The key is validated and stored only when it differs from the value loaded at
                // startup; an unchanged key is left as it is.
                if (this.txtYubikey.Password != this.Yubikey)
                {
                    if (!YubikeyManager.ValidateKey(this.txtYubikey.Password))
                    {
                        // Returning false here happens after the password, lock, Duo and account
                        // name settings above have already been written.
                        UIManager.ShowErrorMessage(MsgResources.YubikeyIsInvalid);
                        return false;
                    }

                    LockService.Yubikey = this.txtYubikey.Password;
                }
            }
            else
            {
                LockService.Yubikey = string.Empty;
            }

            if (this.chkRequiredGoogleAuthenticator.Active)
            {
                // An empty secret means none was loaded, or the override name was edited and no
                // new enrollment was accepted; the enrollment dialog runs now, and cancelling it
                // stores an empty key.
                if (string.IsNullOrEmpty(this.GoogleAuthenticatorSecret))
                {
                    if (this.SetGoogleAuthenticatorSecret())
                    {
                        LockService.GoogleAuthenticatorKey = this.GoogleAuthenticatorSecret;
                    }
                    else
                    {
                        LockService.GoogleAuthenticatorKey = string.Empty;
                    }
                }
                else
                {
                    LockService.GoogleAuthenticatorKey = this.GoogleAuthenticatorSecret;
                }
            }
            else
            {
                LockService.GoogleAuthenticatorKey = string.Empty;
            }

            return true;
        }

        private void LoadSettings()
        {
            this.Iterations = GetIterationCount(OptionManager.Options.EncryptionInfo);
            // Keeping the loaded count lets Save tell whether the advanced dialog changed it.
            this.OldIterationCount = this.Iterations;

            this.chkLockWhenMinimized.Active = OptionManager.Options.AutoLockOnMinimize;
            this.chkLockWhenIdle.Active = OptionManager.Options.AutoLockOnIdle;
            this.sbIdleDelay.Value = OptionManager.Options.AutoLockTimeOut;

            // With both application and computer locking available the computer option is
            // selected; with only the application password, that option is selected and marked as
            // the original choice. If neither, no radio button is set here.
            if (LockService.CanLockWithApplicationPassword)
            {
                if (LockService.CanLockWithWindowsPassword)
                {
                    this.rbPasswordComputer.Active = true;
                }
                else
                {
                    this.rbPasswordApplication.Active = true;

                    // OnApplicationPassword clears this flag, so assigning it after the radio
                    // button keeps the loaded value even if that handler runs for the toggle.
                    this.isApplicationPasswordCustomCheckedOriginalValue = true;
                    this.chkApplicationPasswordEncrypt.Active = OptionManager.Options.ApplicationPasswordEncrypt;
                }
            }

            // Initialized is still false here, so a toggle handler run by this assignment does not
            // mark OfflineSecurityChanged.
            if (OptionManager.Options.OfflineSecurity == OfflineSecurity.EnhancedSecurity)
            {
                this.rbEnhancedSecurity.Active = true;
                this.chkPromptForOfflineAccess.Active = OptionManager.Options.PromptForOfflineAccess;
            }

            this.chkRequiredYubikeyAuthentication.Active = LockService.CanLockWithYubikey;
            this.txtYubikey.Password = LockService.Yubikey;
            this.Yubikey = LockService.Yubikey;

            this.chkRequiredGoogleAuthenticator.Active = LockService.CanLockWithGoogleAuthenticator;
            this.GoogleAuthenticatorSecret = LockService.GoogleAuthenticatorKey;

            this.chkRequireDuoAuthentication.Active = LockService.CanLockWithDuo;

            this.cbDuo2FactorOption.PopulateLocalized<DuoCapability>(value => value == OptionManager.Options.DuoAutoCapability);

            // DuoData is rebuilt from the single account name string kept by LockService; Save
            // stores duoData.ToString() back into the same property.
            this.duoData = new DuoData(LockService.DuoAuthenticationAccountName);

            this.txtOverrideAccountName.Text = OptionManager.Options.GoogleAuthenticatorAccountNameOverride;
            // The Changed handler is attached after the text is set, so loading the saved override
            // does not clear GoogleAuthenticatorSecret.
            this.txtOverrideAccountName.Changed += this.OnOverrideAccountNameChanged;

            // Set last so handlers can tell user changes from changes made while loading.
            this.Initialized = true;
        }

        /// <summary>
        /// Reads the iteration count kept in EncryptionInfo: the Base64 text is decoded, the first
        /// byte is skipped and the next four bytes are read as an Int32 in machine byte order.
        /// Example: decoded bytes 01 10 27 00 00 give 0x00002710, which is 10000 on a little-endian
        /// machine. Null or empty input returns 1000.
        /// </summary>
        private static int GetIterationCount(string encryptionInfo)
        {
            if (string.IsNullOrEmpty(encryptionInfo))
            {
                return 1000;
            }

            // Text that is not valid Base64 makes Convert.FromBase64String throw a
            // FormatException, which is not caught here.
            var encryptionInfoBytes = Convert.FromBase64String(encryptionInfo);
            using var memoryStream = new MemoryStream(encryptionInfoBytes);
            memoryStream.ReadByte();

            var iterationCountBytes = new byte[4];
            // If fewer than four bytes remain, the bytes not read stay zero in the array.
            memoryStream.Read(iterationCountBytes, 0, iterationCountBytes.Length);

            return BitConverter.ToInt32(iterationCountBytes, 0);
        }

        private bool IsValid()
        {
            if (this.rbPasswordApplication.Active)
            {
                // An empty new password passes only when the application password was the loaded
                // choice, its field was not edited and the encrypt box still matches the stored
                // option; reopening the page and saving unchanged passes, while toggling encrypt
                // with the field empty shows the required-password error.
                if (string.IsNullOrEmpty(this.txtNewPassword.Password))
                {
                    if (this.ApplicationPasswordChanged ||
                        this.isApplicationPasswordCustomCheckedOriginalValue == false ||
                        this.chkApplicationPasswordEncrypt.Active !=
                        OptionManager.Options.ApplicationPasswordEncrypt)
                    {
                        UIManager.ShowErrorMessage(MsgResources.TheApplicationMasterPasswordIsRequired);
                        return false;
                    }
                }

                // A non-empty password must match the confirmation field exactly.
                if (!string.IsNullOrEmpty(this.txtNewPassword.Password) &&
                    this.txtConfirmPassword.Password != this.txtNewPassword.Password)
                {
                    UIManager.ShowErrorMessage(MsgResources.TheApplicationMasterPasswordDoesNotMatch);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Runs the enrollment dialog; only an Accept response stores the dialog's RawKey in
        /// GoogleAuthenticatorSecret and returns true, and any other response leaves the secret as
        /// it was.
        /// </summary>
        private bool SetGoogleAuthenticatorSecret()
        {
            using var googleAuthenticatorFactorWindow = new GoogleAuthenticatorFactorWindow(false);
            googleAuthenticatorFactorWindow.SetQRCodeImage();

            var response = googleAuthenticatorFactorWindow.Run();
            if (response != (int)ResponseType.Accept)
            {
                return false;
            }

            this.GoogleAuthenticatorSecret = googleAuthenticatorFactorWindow.RawKey;
            return true;
        }

        private void OnAdvancedOptions(object sender, EventArgs args)
        {
            // The dialog starts from the current count; only OK copies the edited count back, and
            // it takes effect only in Save.
            using var advancedApplicationPasswordWindow = new AdvancedApplicationPasswordWindow();
            advancedApplicationPasswordWindow.Iterations = this.Iterations;

            var response = advancedApplicationPasswordWindow.Run();
            if (response == (int)ResponseType.Ok)
            {
                this.Iterations = advancedApplicationPasswordWindow.Iterations;
            }
        }

        private void OnApplicationPassword(object sender, EventArgs args)
        {
            // Choosing the application password by hand clears the original-choice flag, so
            // IsValid then requires a new password.
            this.isApplicationPasswordCustomCheckedOriginalValue = false;
            SetControlStates();
        }

        private void OnApplicationPasswordEncrypt(object sender, EventArgs args)
        {
            // The advanced iteration options are shown only while encryption is checked.
            this.butAdvancedApplicationPasswordOptions.Visible = this.chkApplicationPasswordEncrypt.Active;
        }

        private void OnEnhancedSecurity(object sender, EventArgs args)
        {
            var radioButton = (RadioButton)sender;

            // Only changes after LoadSettings finishes count as user edits; the grid's sensitivity
            // follows the radio button in both cases.
            if (this.Initialized)
            {
                this.OfflineSecurityChanged = true;
            }

            this.gridEnhancedSecurity.Sensitive = radioButton.Active;
        }

        private void OnButConfigureDuo(object sender, EventArgs args)
        {
            // With no Duo details entered yet, the dialog is seeded from the stored account name;
            // otherwise the pending, unsaved details are shown again.
            var duoData = string.IsNullOrWhiteSpace(this.duoData.ToString())
                ? new DuoData(LockService.DuoAuthenticationAccountName)
                : this.duoData;
            using var duoSettingsWindow = new DuoSettingsWindow(duoData, false);
            if (duoSettingsWindow.Run() != (int)ResponseType.Accept)
            {
                return;
            }

            // Accepted values replace duoData, user name included; nothing reaches LockService
            // until Save checks them with DuoManager.
            this.duoData = new DuoData(duoSettingsWindow.DuoIntegrationKey, duoSettingsWindow.DuoSecretKey,
                duoSettingsWindow.DuoApiHostname, duoSettingsWindow.DuoUsername);
        }

        private void OnOfflinePasswordChanged(object sender, EventArgs args)
        {
            this.OfflineSecurityChanged = true;
        }

        private void OnPasswordChanged(object sender, EventArgs args)
        {
            this.ApplicationPasswordChanged = true;
        }

        private void OnConfigure(object sender, EventArgs args)
        {
            // The typed account name sits in the option only while the enrollment dialog runs and
            // the saved value is restored afterwards, so the option itself changes only in Save.
            // An accepted dialog leaves its key in GoogleAuthenticatorSecret for Save to store.
            var backup = OptionManager.Options.GoogleAuthenticatorAccountNameOverride;
            OptionManager.Options.GoogleAuthenticatorAccountNameOverride = this.txtOverrideAccountName.Text;
            this.SetGoogleAuthenticatorSecret();
            OptionManager.Options.GoogleAuthenticatorAccountNameOverride = backup;
        }

        private void OnOverrideAccountNameChanged(object sender, EventArgs args)
        {
            // Clearing the secret forces a new enrollment at Save, in line with the tooltip
            // warning that changing the account name requires reconfiguring Google Authenticator.
            this.GoogleAuthenticatorSecret = null;
        }

        /// <summary>
        /// Event-handler overload that ignores its arguments and recomputes which controls are
        /// visible and enabled.
        /// </summary>
        private void SetControlStates(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        private void SetControlStates()
        {
            this.boxIdleDelay.Visible = this.chkLockWhenIdle.Active;

            this.gridDuo.Sensitive = this.chkRequireDuoAuthentication.Active;
            this.gridGoogle.Sensitive = this.chkRequiredGoogleAuthenticator.Active;
            this.boxYubiKey.Sensitive = this.chkRequiredYubikeyAuthentication.Active;

            this.gridApplicationPassword.Sensitive = this.rbPasswordApplication.Active;

            // Lock timing is editable while any lock method is active, the same test Save uses
            // before storing the auto-lock options.
            this.boxLock.Sensitive = this.rbPasswordApplication.Active ||
                                     this.rbPasswordComputer.Active ||
                                     this.chkRequiredYubikeyAuthentication.Active ||
                                     this.chkRequiredGoogleAuthenticator.Active ||
                                     this.chkRequireDuoAuthentication.Active;
        }
    }
}

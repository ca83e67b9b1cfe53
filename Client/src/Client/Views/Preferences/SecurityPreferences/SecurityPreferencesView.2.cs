/*
 * Edits the locking and extra-factor options: which password locks the application (none, the
 * computer account, or an application password with optional encryption and an iteration count),
 * auto-lock on minimize or idle, and the Duo, Yubikey and Google Authenticator checks held by
 * LockService. LoadSettings copies the current values into the widgets once, from the constructor,
 * and the event handlers record edits in flags such as ApplicationPasswordChanged and in fields
 * such as duoData and GoogleAuthenticatorSecret. Save first runs IsValid, then writes each section
 * in turn to LockService and OptionManager.Options. It can still return false partway, when a
 * changed Yubikey fails validation, after the password and lock sections have already been
 * written.
 */
using Client.Helpers;
using Client.Interfaces;
using Client.Views.Controls;
using Client.Windows.TwoFactorAuthentication;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gtk;
using System;
using System.IO;
using MsgResources = Daldevel.RemoteDesktopManager.Properties.MsgResources;
using UI = Daldevel.RemoteDesktopManager.Properties.UIResources;
using Client.Utils;
using Action = System.Action;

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
        /// Autoconnect does not set these five PasswordEntry fields; the constructor wraps the
        /// builder's raw objects in them after Autoconnect has run.
        /// </summary>
        private readonly PasswordEntry txtConfirmPassword;
        private readonly PasswordEntry txtNewPassword;
        private readonly PasswordEntry txtOfflineConfirmPassword;
        private readonly PasswordEntry txtOfflineNewPassword;
        private readonly PasswordEntry txtYubikey;

        /// <summary>
        /// True only when LoadSettings found an application password in use without
        /// computer-account locking. OnApplicationPassword clears it, and IsValid uses it to accept
        /// an empty new password while the existing one stays as it was.
        /// </summary>
        private bool isApplicationPasswordCustomCheckedOriginalValue;
        /// <summary>
        /// Set at the end of LoadSettings, so radio toggles raised while values are loaded are not
        /// counted as user edits in OnEnhancedSecurity.
        /// </summary>
        private bool Initialized { get; set; }
        /// <summary>
        /// Set by OnPasswordChanged. In Save it chooses between rewriting the logon with the new
        /// password and only re-encrypting for a changed iteration count.
        /// </summary>
        private bool ApplicationPasswordChanged { get; set; }
        /// <summary>
        /// Secret that Save stores. It is loaded from LockService, replaced when the setup dialog
        /// is accepted, and set to null when the account name text changes, which makes Save open
        /// setup again.
        /// </summary>
        private string GoogleAuthenticatorSecret { get; set; }
        /// <summary>
        /// Iteration count for the application password encryption. GetIterationCount reads it from
        /// EncryptionInfo, and only OnAdvancedOptions changes it.
        /// </summary>
        private int Iterations { get; set; }
        private bool OfflineSecurityChanged { get; set; }
        /// <summary>
        /// Load-time count kept so that Save can detect a count change made without a password
        /// change.
        /// </summary>
        private int OldIterationCount { get; set; }
        /// <summary>
        /// Key as loaded. Save compares the entry with it so that an unchanged key is not validated
        /// again.
        /// </summary>
        private string Yubikey { get; set; }
        private OfflineSecurity CurrentSecurityMode => rbEnhancedSecurity.Active ? OfflineSecurity.Enhanced : OfflineSecurity.Classic;
        /// <summary>
        /// Duo settings being edited. They are built from the stored account name text and replaced
        /// only when the configure dialog is accepted.
        /// </summary>
        private DuoData duoData;

        public SecurityPreferencesView() : this(BuilderHelper.CreateBuilder())
        {
        }

        private SecurityPreferencesView(Builder builder) : base(builder.GetRawOwnedObject("SecurityPreferencesView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            Name = "securityPreferences";
            Title = UI.lblSecurity;

            //------------------------------------------------------------------------
            txtYubikey = new PasswordEntry(builder.GetRawOwnedObject("txtYubikey"));
            txtConfirmPassword = new PasswordEntry(builder.GetRawOwnedObject("txtConfirmPassword"));
            txtNewPassword = new PasswordEntry(builder.GetRawOwnedObject("txtNewPassword"));
            txtOfflineConfirmPassword = new PasswordEntry(builder.GetRawOwnedObject("txtOfflineConfirmPassword"));
            txtOfflineNewPassword = new PasswordEntry(builder.GetRawOwnedObject("txtOfflineNewPassword"));

            //------------------------------------------------------------------------
            imgWarning.TooltipText = UI.lblTheSpaceCharacterIsNotSupported + ". " + UI.lblIfYouChangeTheAccountNameYouWillHaveToReconfigureGoogleAuthenticatorWorkspace + ".";

            //------------------------------------------------------------------------
            imgWarning.Pixbuf = ImageResources.WarningSmall.ToPixbuf();

            //------------------------------------------------------------------------

            lblDuoAutomaticAction.Visible = cbDuo2FactorOption.Visible = false;

            // LoadSettings runs last, so every widget, including the PasswordEntry wrappers,
            // exists before values are pushed into it.
            LoadSettings();
        }

        public bool Save()
        {
            // Validation happens before anything is written, so a failure here leaves all options
            // untouched.
            if (!IsValid())
                return false;

            if (rbPasswordApplication.Active)
            {
                // A changed password clears the old logon before the new one is saved with the
                // current Iterations, so the encrypt flag, password and count take effect
                // together.
                if (ApplicationPasswordChanged == true)
                {
                    LockService.ClearApplicationLogon();
                    OptionManager.Options.ApplicationPasswordEncrypt = chkApplicationPasswordEncrypt.Active;
                    LockService.SaveApplicationLogon(txtNewPassword.Password, Iterations);
                }
                else if (Iterations != OldIterationCount)
                {
                    // The password is the same but the count is new, so encryption info is
                    // regenerated from the stored password and the passphrase files are encrypted
                    // again to match it.
                    UnsafeAdvancedEncryptionManager.GenerateEncryptionInfo(StringUtils.FromSecureString(OptionManager.Options.ApplicationPassword), Iterations);
                    BusinessManager.SecurityProviderService.EncryptPassphraseFiles(true);
                }
            }
            else if (rbPasswordComputer.Active)
            {
                // Computer-account locking replaces any application logon with the integrated
                // flag.
                LockService.ClearApplicationLogon();
                LockService.SaveIntegratedFlag();
            }
            else
            {
                // With no password chosen, the logon is only cleared.
                LockService.ClearApplicationLogon();
            }

            // Lock options are kept only while some lock method is on. Otherwise they reset to off
            // with a timeout of 5. This is the same condition SetControlStates uses for boxLock
            // sensitivity.
            if (rbPasswordApplication.Active || rbPasswordComputer.Active || chkRequiredYubikeyAuthentication.Active || chkRequiredGoogleAuthenticator.Active || chkRequireDuoAuthentication.Active)
            {
                OptionManager.Options.AutoLockOnMinimize = chkLockWhenMinimized.Active;
                OptionManager.Options.AutoLockOnIdle = chkLockWhenIdle.Active;
                OptionManager.Options.AutoLockTimeOut = sbIdleDelay.ValueAsInt;
            }
            else
            {
                OptionManager.Options.AutoLockOnMinimize = false;
                OptionManager.Options.AutoLockOnIdle = false;
                OptionManager.Options.AutoLockTimeOut = 5;
            }


            //------------------------------------------------------------------------------
            OptionManager.Options.GoogleAuthenticatorAccountNameOverride = txtOverrideAccountName.Text;

            //------------------------------------------------------------------------
            if (chkRequireDuoAuthentication.Active)
            {
                // Duo settings are only applied and checked here when duoData's text is not blank.
                // When it is blank, that blank text is stored as the account name.
                if (!string.IsNullOrWhiteSpace(duoData.ToString()))
                {
                    // If SetSettings fails, or Check does not report Success, the Duo account name
                    // is stored empty.
                    if (!DuoManager.SetSettings(duoData.IntegrationKey, duoData.SecretKey, duoData.ApiHostname))
                        LockService.DuoAuthenticationAccountName = string.Empty;
                    else
                        LockService.DuoAuthenticationAccountName =
                            DuoManager.Check().Status == DuoStatus.Success ? duoData.ToString() : string.Empty;
                }
                else
                    LockService.DuoAuthenticationAccountName = duoData.ToString();

                // The automatic action choice is saved only while Duo is required; otherwise the
                // option keeps its old value.
                OptionManager.Options.DuoAutoCapability = cbDuo2FactorOption.GetSelectedValue<DuoCapability>();
            }
            else
                LockService.DuoAuthenticationAccountName = string.Empty;

            //------------------------------------------------------------------------
            if (chkRequiredYubikeyAuthentication.Active)
            {
                // An unchanged key skips ValidateKey. A changed key that fails it shows an error,
                // and Save returns false after the earlier sections are already saved.
                if (txtYubikey.Password != Yubikey)
                {
                    if (!YubikeyManager.ValidateKey(txtYubikey.Password))
                    {
                        UIManager.ShowErrorMessage(MsgResources.YubikeyIsInvalid);
                        return false;
                    }

                    LockService.Yubikey = txtYubikey.Password;
                }
            }
            else
                LockService.Yubikey = string.Empty;

            //------------------------------------------------------------------------
            if (chkRequiredGoogleAuthenticator.Active)
            {
                // An empty secret, either none stored or one cleared by editing the account name,
                // opens the setup dialog. Cancelling it stores an empty key.
                if (string.IsNullOrEmpty(GoogleAuthenticatorSecret))
                {
                    if (SetGoogleAuthenticatorSecret())
                        LockService.GoogleAuthenticatorKey = GoogleAuthenticatorSecret;
                    else
                        LockService.GoogleAuthenticatorKey = string.Empty;
                }
                else
                {
                    LockService.GoogleAuthenticatorKey = GoogleAuthenticatorSecret;
                }
            }
            else
                LockService.GoogleAuthenticatorKey = string.Empty;

            return true;
        }

        private void LoadSettings()
        {
            // The count is read first so that OldIterationCount matches the stored encryption
            // info.
            Iterations = GetIterationCount(OptionManager.Options.EncryptionInfo);
            OldIterationCount = Iterations;

            //Lock
            chkLockWhenMinimized.Active = OptionManager.Options.AutoLockOnMinimize;
            chkLockWhenIdle.Active = OptionManager.Options.AutoLockOnIdle;
            sbIdleDelay.Value = OptionManager.Options.AutoLockTimeOut;




            //-------------------------------------------------------------------
            //Application Password
            if (LockService.CanLockWithApplicationPassword)
            {
                // When both flags hold, the computer radio wins, and the encrypt check box and
                // original-value flag stay unset.
                if (LockService.CanLockWithWindowsPassword)
                {
                    rbPasswordComputer.Active = true;
                }
                else
                {
                    rbPasswordApplication.Active = true;
                    isApplicationPasswordCustomCheckedOriginalValue = true;
                    chkApplicationPasswordEncrypt.Active = OptionManager.Options.ApplicationPasswordEncrypt;
                }
            }

            //-------------------------------------------------------------------
            //Offline Mode
            if (OptionManager.Options.OfflineSecurity == OfflineSecurity.Enhanced)
            {
                // When the mode is not Enhanced, neither radio is set here, and the prompt check
                // box keeps its builder default.
                rbEnhancedSecurity.Active = true;
                chkPromptForOfflineAccess.Active = OptionManager.Options.PromptForOfflineAccess;
            }

            //-------------------------------------------------------------------
            //Yubikey
            chkRequiredYubikeyAuthentication.Active = LockService.CanLockWithYubikey;
            txtYubikey.Password = LockService.Yubikey;
            Yubikey = LockService.Yubikey;

            //------------------------------------------------------------------------
            //Google
            chkRequiredGoogleAuthenticator.Active = LockService.CanLockWithGoogleAuthenticator;
            GoogleAuthenticatorSecret = LockService.GoogleAuthenticatorKey;

            //-------------------------------------------------------------------
            //Duo
            chkRequireDuoAuthentication.Active = LockService.CanLockWithDuo;
            // Preselects the entry whose value equals the saved DuoAutoCapability.
            cbDuo2FactorOption.PopulateLocalized<DuoCapability>(x => (x == OptionManager.Options.DuoAutoCapability));
            // Builds duoData from the stored account name text, which OnButConfigureDuo and Save
            // later read back through ToString.
            duoData = new DuoData(LockService.DuoAuthenticationAccountName);

            //------------------------------------------------------------------------
            txtOverrideAccountName.Text = OptionManager.Options.GoogleAuthenticatorAccountNameOverride;
            // The handler is attached only after the saved text is set. Otherwise setting the text
            // would fire Changed and wipe the GoogleAuthenticatorSecret that was just loaded.
            txtOverrideAccountName.Changed += OnOverrideAccountNameChanged;

            Initialized = true;
        }

        /// <summary>
        /// Returns 1000 when there is no encryption info. Otherwise it Base64-decodes the info,
        /// skips the first byte and reads the next four as an Int32 in the machine's byte order;
        /// for example, bytes 10 27 00 00 give 10000 on a little-endian machine.
        /// </summary>
        private static int GetIterationCount(string encryptionInfo)
        {
            if (string.IsNullOrEmpty(encryptionInfo))
                return 1000;

            // Convert.FromBase64String throws FormatException on text that is not valid Base64.
            using (var msTempA = new MemoryStream(Convert.FromBase64String(encryptionInfo)))
            {
                msTempA.ReadByte(); // ignore the action and reserved fileid... we only want to know iteration
                byte[] tmp = new byte[4];
                // If fewer than four bytes remain, the unread ones stay zero in tmp.
                msTempA.Read(tmp, 0, tmp.Length);

                return BitConverter.ToInt32(tmp, 0);
            }
        }

        /// <summary>
        /// Only the application password choice is checked; the other sections are not validated
        /// here.
        /// </summary>
        private bool IsValid()
        {
            if (rbPasswordApplication.Active && string.IsNullOrEmpty(txtNewPassword.Password))
            {
                // An empty new password passes only if the password was in use at load, nothing
                // was typed and the encrypt flag matches the saved option. For example, toggling
                // encryption alone still requires the password.
                if (ApplicationPasswordChanged || isApplicationPasswordCustomCheckedOriginalValue == false || chkApplicationPasswordEncrypt.Active != OptionManager.Options.ApplicationPasswordEncrypt)
                {
                    UIManager.ShowErrorMessage(MsgResources.TheApplicationMasterPasswordIsRequired);
                    return false;
                }
            }

            // When a new password is entered, the confirmation must match it exactly.
            if (rbPasswordApplication.Active && !string.IsNullOrEmpty(txtNewPassword.Password) && txtConfirmPassword.Password != txtNewPassword.Password)
            {
                UIManager.ShowErrorMessage(MsgResources.TheApplicationMasterPasswordDoesNotMatch);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs the setup dialog modally. Only Accept stores its RawKey, so a cancel leaves the
        /// previous secret and returns false.
        /// </summary>
        private bool SetGoogleAuthenticatorSecret()
        {
            var googleAuthenticationSetupLocal = new GoogleAuthenticatorFactorWindow(false);
            googleAuthenticationSetupLocal.SetQRCodeImage();

            // The using block disposes the dialog after Run on both the cancel and the accept
            // paths.
            using (googleAuthenticationSetupLocal)
            {
                if ((ResponseType)googleAuthenticationSetupLocal.Run() != ResponseType.Accept)
                    return false;

                GoogleAuthenticatorSecret = googleAuthenticationSetupLocal.RawKey;
                return true;
            }
        }

        /// <summary>
        /// Seeds the dialog with the current count. Only Ok copies the new count back, and Save
        /// then applies it by re-encrypting or by saving the new logon.
        /// </summary>
        private void OnAdvancedOptions(object sender, EventArgs args)
        {
            using (var dial = new Windows.AdvancedApplicationPasswordWindow())
            {
                dial.Iterations = Iterations;
                if ((ResponseType)dial.Run() == ResponseType.Ok)
                    Iterations = dial.Iterations;
            }
        }

        private void OnApplicationPassword(object sender, EventArgs args)
        {
            // Toggling the radio means the load-time password state no longer applies, so IsValid
            // will demand a password.
            isApplicationPasswordCustomCheckedOriginalValue = false;
            SetControlStates();
        }

        private void OnApplicationPasswordEncrypt(object sender, EventArgs args)
        {
            // The iteration options are shown only while encryption is checked.
            butAdvancedApplicationPasswordOptions.Visible = chkApplicationPasswordEncrypt.Active;
        }

        private void OnEnhancedSecurity(object sender, EventArgs args)
        {
            var radio = (RadioButton)sender;
            // Toggles made during LoadSettings do not mark offline security as changed.
            if (Initialized)
                OfflineSecurityChanged = true;

            // The enhanced grid follows the sending radio's state.
            gridEnhancedSecurity.Sensitive = radio.Active;
        }

        private void OnButConfigureDuo(object sender, EventArgs args)
        {
            // With blank data the dialog starts from the stored account name; otherwise it starts
            // from edits that are not yet saved.
            using (var dialog = new DuoSettingsWindow(string.IsNullOrWhiteSpace(duoData.ToString()) ? new DuoData(LockService.DuoAuthenticationAccountName) : duoData, false))
            {
                if ((ResponseType)dialog.Run() != ResponseType.Accept)
                    return;

                // New data is built only on Accept, and only Save writes it to LockService.
                duoData = new DuoData(dialog.DuoIntegrationKey, dialog.DuoSecretKey, dialog.DuoApiHostname, dialog.DuoUsername);
            }
        }

        private void OnOfflinePasswordChanged(object sender, EventArgs args)
        {
            OfflineSecurityChanged = true;
        }

        private void OnPasswordChanged(object sender, EventArgs args)
        {
            ApplicationPasswordChanged = true;
        }

        private void OnConfigure(object sender, EventArgs args)
        {
            // The override option is swapped in only for the setup dialog, so the typed account
            // name is used, and it is then restored. Save writes the text permanently.
            var tempOverrideAccountName = OptionManager.Options.GoogleAuthenticatorAccountNameOverride;
            OptionManager.Options.GoogleAuthenticatorAccountNameOverride = txtOverrideAccountName.Text;
            // A secret accepted here stays in GoogleAuthenticatorSecret, and Save then stores it
            // without opening setup again.
            SetGoogleAuthenticatorSecret();
            OptionManager.Options.GoogleAuthenticatorAccountNameOverride = tempOverrideAccountName;
        }

        void OnOverrideAccountNameChanged(object sender, EventArgs args)
        {
            // Clearing the secret makes Save open the setup dialog again if Google Authenticator
            // is required.
            GoogleAuthenticatorSecret = null;
        }

        /// <summary>
        /// Handler-signature overload so widget signals can trigger the state refresh.
        /// </summary>
        void SetControlStates(object sender, EventArgs args)
        {
            SetControlStates();
        }

        /// <summary>
        /// boxLock uses the same condition as Save when it decides whether to keep the lock
        /// options.
        /// </summary>
        private void SetControlStates()
        {
            boxIdleDelay.Visible = chkLockWhenIdle.Active;

            gridDuo.Sensitive = chkRequireDuoAuthentication.Active;
            gridGoogle.Sensitive = chkRequiredGoogleAuthenticator.Active;
            boxYubiKey.Sensitive = chkRequiredYubikeyAuthentication.Active;
            gridApplicationPassword.Sensitive = rbPasswordApplication.Active;
            boxLock.Sensitive = rbPasswordApplication.Active || rbPasswordComputer.Active || chkRequiredYubikeyAuthentication.Active || chkRequiredGoogleAuthenticator.Active || chkRequireDuoAuthentication.Active;
        }
    }
}

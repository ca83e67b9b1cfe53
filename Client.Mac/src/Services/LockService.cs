using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;

// In the macOS namespace, not in Services: under its Kernel property's name in Services, it would make that
// name ambiguous in the files that import both Services and Kernel's members.
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The lock service Kernel hands out: the application lock, as far as this tree shows it.
    /// - The application password is the options' EncryptionInfo, written and checked by AdvancedEncryptionManager
    ///   (GenerateEncryptionInfo / VerifyApplicationPassword, which also yields the local master key).
    /// - The two-factor keys are kept in the sensitive options (OptionSensitive.TwoFactor*). At unlock, each one set
    ///   runs the check the tree has for it: Google Authenticator through its descriptor's application mode, a
    ///   YubiKey through a YubiKey prompt and YubikeyManager.Validate. Duo has no application-mode check in this
    ///   version, so a lock with Duo set does not open.
    /// - The computer-account logon (integrated value) and Touch ID have no scheme in this version: neither is
    ///   offered, and nothing opens the lock without the password and factor checks above.
    /// </summary>
    public class LockService : ILockService
    {
        public string ServiceName => "LockService";

        public bool IsLocked { get; private set; }

        public bool CanLockApplication => CanLockWithApplicationPassword || CanLockWithGoogleAuthenticator || CanLockWithYubikey || CanLockWithDuo;

        public bool CanLockWithApplicationPassword => !string.IsNullOrEmpty(BusinessManager.OptionService.EncryptionInfo);

        public bool CanLockWithDuo => !string.IsNullOrEmpty(DuoAuthenticationAccountName);

        public bool CanLockWithGoogleAuthenticator => !string.IsNullOrEmpty(GoogleAuthenticatorKey);

        /// <summary>
        /// The computer account's password is not checked by this version (no integrated logon).
        /// </summary>
        public bool CanLockWithWindowsPassword => false;

        public bool CanLockWithYubikey => !string.IsNullOrEmpty(Yubikey);

        public string DuoAuthenticationAccountName
        {
            get => Kernel.OptionService.OptionSensitive.TwoFactorDuo;
            set => SaveSensitive(() => Kernel.OptionService.OptionSensitive.TwoFactorDuo = value ?? string.Empty);
        }

        public string GoogleAuthenticatorKey
        {
            get => Kernel.OptionService.OptionSensitive.TwoFactorGoogleAuthenticator;
            set => SaveSensitive(() => Kernel.OptionService.OptionSensitive.TwoFactorGoogleAuthenticator = value ?? string.Empty);
        }

        /// <summary>
        /// The integrated logon's secret has no source in this version, so none is given out.
        /// </summary>
        public string IntegratedValue => throw new NotSupportedException();

        /// <summary>
        /// Touch ID is not part of this version: the setting is not kept and never opens the lock.
        /// </summary>
        public bool ProtectWithFingerprint
        {
            get => false;
            set { }
        }

        /// <summary>
        /// The OTP given when the YubiKey was set; its serial part is what later OTPs must start with.
        /// </summary>
        public string Yubikey
        {
            get => Kernel.OptionService.OptionSensitive.TwoFactorYubiKey;
            set => SaveSensitive(() => Kernel.OptionService.OptionSensitive.TwoFactorYubiKey = value ?? string.Empty);
        }

        public void ClearApplicationLogon()
        {
            BusinessManager.OptionService.EncryptionInfo = null;
            BusinessManager.OptionService.ApplicationPassword = null;
            OptionManager.Options.ApplicationPassword = null;
            Kernel.OptionService.SaveOptions();
        }

        /// <summary>
        /// The data source's own logoff, as the minimize lock does.
        /// </summary>
        public void DisconnectDataSource(AutoDisconnectState state) => ConnectionManager.Logoff();

        /// <summary>
        /// The password is always checked when one is set (a local key obtained elsewhere does not replace it in
        /// this version), then every two-factor key that is set.
        /// </summary>
        public bool EnsureApplicationUnlocked(string password, bool localKeyAlreadyObtained = false)
        {
            if (CanLockWithDuo)
                return false;

            if (CanLockWithApplicationPassword)
            {
                if (!AdvancedEncryptionManager.VerifyApplicationPassword(password ?? string.Empty))
                    return false;

                var securePassword = (password ?? string.Empty).ToSecureString();
                BusinessManager.OptionService.ApplicationPassword = securePassword;
                OptionManager.Options.ApplicationPassword = securePassword;
            }

            if (CanLockWithGoogleAuthenticator)
            {
                try
                {
                    if (!new GoogleAuthenticatorTwoFactorDescriptor().ValidateApplicationMode())
                        return false;
                }
                catch (UserSecurityConnectionException)
                {
                    return false;
                }
            }

            if (CanLockWithYubikey)
            {
                var result = Kernel.UIService.ShowYubikeyLogin();
                if (result == null || result.Canceled || string.IsNullOrEmpty(result.Key) || !YubikeyManager.Validate(YubikeyManager.ExtractSerial(Yubikey), result.Key))
                    return false;
            }

            IsLocked = false;
            return true;
        }

        public bool EnsureDataSourceUnlockedTwoFactor(TwoFactorInfo mfaInfo) => TwoFactorManager.ValidateDataSourceMode(mfaInfo, ConnectionManager.DataSource);

        /// <summary>
        /// A data source's own two-factor settings, checked once; a passed check is kept on the data source.
        /// </summary>
        public bool EnsureDataSourceUnlockedTwoFactorLegacy(BaseConnectionDataSource dataSource)
        {
            if (!dataSource.IsTwoFactorLocked)
                return true;

            if (!TwoFactorManager.ValidateDataSourceMode(dataSource.TwoFactorInfo, dataSource))
                return false;

            dataSource.IsTwoFactorChecked = true;
            return true;
        }

        /// <summary>
        /// At start: an application with a lock set starts locked (the main window shows its login view).
        /// </summary>
        public void EnsureLockedIfNeeded()
        {
            if (CanLockApplication && !IsLocked)
                Lock(false);
        }

        /// <summary>
        /// Nothing to lock without a password or factor. The macOS main window covers itself with its login view
        /// (its own animation follows the window's state), so the flags change nothing here.
        /// </summary>
        public void Lock(bool minimize, bool isAutomatic = false)
        {
            if (!CanLockApplication)
                return;

            IsLocked = true;

            if (Kernel.UIService.HasMainForm)
                Kernel.UIService.LockUI();
        }

        public void SaveApplicationLogon(string password, int nIterations = 1000)
        {
            AdvancedEncryptionManager.GenerateEncryptionInfo(password, nIterations);

            var securePassword = password.ToSecureString();
            BusinessManager.OptionService.ApplicationPassword = securePassword;
            OptionManager.Options.ApplicationPassword = securePassword;
            Kernel.OptionService.SaveOptions();
        }

        /// <summary>
        /// No integrated logon in this version (see IntegratedValue).
        /// </summary>
        public void SaveIntegratedFlag() => throw new NotSupportedException();

        private static void SaveSensitive(Action set)
        {
            set();
            Kernel.OptionService.SaveOptionsSensitive();
        }
    }
}

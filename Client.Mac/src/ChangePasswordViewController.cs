/*
 * Runs the change-password dialog. The old, new and confirmed passwords are exported as key-value
 * properties. The nib-loading constructor leaves the data source, user and custom-user flag unset,
 * so only the three-argument constructor supplies what OnBeforeOKClick needs. AwakeFromNib sets
 * the header and binds the host's Cancel button to CanCancel. OnBeforeOKClick then checks
 * emptiness, confirmation and, for custom users only, complexity and pwned status. It calls the
 * security data source's ChangePassword, stores the offline hash, saves options and shows a
 * success message. Each failed check shows a message and returns false instead of calling the base
 * method.
 */
using System;
using System.Linq;
using AppKit;
using Client;
using Core;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Server.Managers;
using Foundation;
using System.Security;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ChangePasswordViewController")]
    public class ChangePasswordViewController : BaseViewController
    {
        /// <summary>
        /// Starts true, so the bound Cancel button is enabled at first. It should be changed only
        /// through CanCancel, so that observers are notified.
        /// </summary>
        private bool _canCancel = true;
        private readonly bool _isCustomUser;
        private readonly SecuritySubDataSource _securitySubDataSource;
        private readonly UserEntity _user;

        public ChangePasswordViewController(IntPtr handle) : base(handle)
        { }

        [Export("initWithCoder:")]
        public ChangePasswordViewController(NSCoder coder) : base(coder)
        { }

        /// <summary>
        /// Loads the "ChangePasswordDialog" nib. A null user is passed unchanged to ChangePassword
        /// later.
        /// </summary>
        public ChangePasswordViewController(SecuritySubDataSource securitySubDataSource, bool isCustomUser, UserEntity user = null) : base("ChangePasswordDialog", NSBundle.MainBundle)
        {
            _securitySubDataSource = securitySubDataSource;
            _user = user;
            _isCustomUser = isCustomUser;
        }

        [Outlet]
        private HeaderView headerView { get; set; }

        void ReleaseDesignerOutlets()
        {
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }
        }

        /// <summary>
        /// WillChangeValue and DidChangeValue around the write make this key observable, which lets
        /// the Cancel-button binding in AwakeFromNib follow changes.
        /// </summary>
        [Export("canCancel")]
        public bool CanCancel
        {
            get
            {
                return _canCancel;
            }
            set
            {
                WillChangeValue("canCancel");
                _canCancel = value;
                DidChangeValue("canCancel");
            }
        }

        /// <summary>
        /// The cast throws if the loaded root view is not a ChangePasswordView.
        /// </summary>
        public new ChangePasswordView View => (ChangePasswordView)base.View;

        [Export("confirmPassword")]
        private string ConfirmPassword { get; set; }

        [Export("newPassword")]
        private string NewPassword { get; set; }

        [Export("oldPassword")]
        private string OldPassword { get; set; }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            headerView.Title = UIResources.FrmChangePassword_WizardTitle;
            headerView.Image = ImageResources.RibbonChangePasswordLarge;

            // The binding is made only when a dialog host exists; otherwise CanCancel has no
            // visible effect.
            if (DialogHost != null)
            {
                DialogHost.CancelButton.Bind(new NSString("enabled"), this, "canCancel", ObjectHelper.NSDictionaryEmpty);
            }
        }

        public override bool OnBeforeOKClick()
        {
            // Null or empty is rejected first, so every later check can assume a non-empty new
            // password.
            if (string.IsNullOrEmpty(NewPassword))
            {
                Kernel.UIService.ShowValidationMessage(MsgResources.TheNewPasswordIsInvalid);
                return false;
            }

            // String inequality here is ordinal and case-sensitive. A null confirmation always
            // mismatches because the new password is known to be non-empty.
            if (NewPassword != ConfirmPassword)
            {
                Kernel.UIService.ShowValidationMessage(MsgResources.TheConfirmedPasswordDoesNotMatch);
                return false;
            }

            // Complexity and pwned checks apply only when the constructor flag marks a custom
            // user; other users go straight to the change call.
            if (_isCustomUser)
            {
                var dataSettings = ConnectionManager.DataSourceSettings;
                if (dataSettings.CustomUserPasswordTemplateUsage != PasswordComplexityTemplateUsage.None)
                {
                    // Created before the switch so the failure sheet always has a complexity
                    // object for GetWarningDetails. If the template is missing, that object is
                    // still the default one.
                    var pwdComplexity = new PasswordComplexity();
                    var validationFailed = false;

                    // Any usage value other than the two handled cases leaves validationFailed
                    // false, so the password passes the complexity step.
                    switch (dataSettings.CustomUserPasswordTemplateUsage)
                    {
                        case PasswordComplexityTemplateUsage.PasswordConfiguration:
                        {
                            // The template is matched by ID. If none matches, the error is logged
                            // and the password is rejected rather than left unchecked.
                            var pwdConfig = dataSettings.PasswordConfigurationTemplates.FirstOrDefault(p => p.ID == dataSettings.CustomUserPasswordTemplateID);

                            if (pwdConfig == null)
                            {
                                LogManager.LogError("Unable to find password complexity query");
                                validationFailed = true;
                            }
                            else
                            {
                                pwdComplexity = pwdConfig.ToComplexity();
                                validationFailed = !PasswordComplexityManager.CheckPasswordComplexity(this.NewPassword, pwdComplexity);
                            }
                            break;
                        }
                        case PasswordComplexityTemplateUsage.CustomPasswordConfiguration:
                        {
                            pwdComplexity.MinimumLengthCount = dataSettings.CustomUserPasswordMinimumLength;
                            pwdComplexity.MinimumLowerCaseCount = dataSettings.CustomUserPasswordMinimumLowercase;
                            pwdComplexity.MinimumUpperCaseCount = dataSettings.CustomUserPasswordMinimumUppercase;
                            pwdComplexity.MinimumNumericCount = dataSettings.CustomUserPasswordMinimumNumeric;
                            pwdComplexity.MinimumSymbolCount = dataSettings.CustomUserPasswordMinimumSymbols;
                            validationFailed = !PasswordComplexityManager.CheckPasswordComplexity(this.NewPassword, pwdComplexity);
                            break;
                        }
                    }

                    if (validationFailed)
                    {
                        // The sheet lists the details of which requirements the new password
                        // misses, measured against pwdComplexity.
                        DialogHelper.RunSheetForController(new PasswordComplexityValidationViewController(
                            null,
                            MsgResources.ThePasswordDoesNotMeetThePasswordTemplateRequirements,
                            PasswordValidationManager.GetWarningDetails(this.NewPassword, pwdComplexity)));
                        return false;
                    }
                }

                // The lookup runs for every custom-user password that passed complexity, even when
                // the policy will not act on its result.
                var pwnResult = PwnedManager.IsPasswordPwned(this.NewPassword);

                // The password is blocked only under the OnlyOffline policy when the lookup
                // returns Pwned; any other policy or result lets it continue.
                if (dataSettings.CustomUserPasswordPwnedUsage == PasswordPwnedUsage.OnlyOffline && pwnResult == PasswordPwnedResult.Pwned)
                {
                    NSAlert alert = NSAlert.WithMessage(MsgResources.ThisPasswordHasBeenPwnedPleaseChooseADifferentPassword, null, null, null, null);
                    alert.RunModal();
                    return false;
                }
            }

            // Any exception from conversion, the change call or the offline-hash update shows the
            // generic failure message and returns false.
            try
            {
                // One secure string is used for both the server change and the offline hash, so
                // both see the same value.
                var passwordSecureString = NewPassword.ToSecureString();

                string message = null;
                if (!_securitySubDataSource.ChangePassword(_user, OldPassword.ToSecureString(), passwordSecureString, out message))
                {
                    // The data source's own message is preferred. The generic text is used only
                    // when that message is null or empty.
                    Kernel.UIService.ShowValidationMessage(
                        string.IsNullOrEmpty(message) ? MsgResources.UnableToChangeThePassword : message);
                    return false;
                }
                
                // Reached only after ChangePassword succeeds, so the offline hash never holds a
                // password the server rejected.
                OfflineManager.SetOfflinePasswordHash(passwordSecureString);
            }
            catch
            {
                Kernel.UIService.ShowValidationMessage(MsgResources.UnableToChangeThePassword);
                return false;
            }
            
            // Options are saved only after the try block completes without error.
            Kernel.OptionService.SaveOptions(false);

            Kernel.UIService.ShowMessage(MsgResources.YourNewPasswordIsNowActive);

            return base.OnBeforeOKClick();
        }
    }
}

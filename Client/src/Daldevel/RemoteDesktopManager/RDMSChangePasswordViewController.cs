/*
 * Dialog that changes a user's password through the data source's RDMS security sub-data source.
 * The new and confirmation passwords are exposed as key-value observing (KVO) compliant properties
 * under the keys "newPassword" and "confirmPassword". OnBeforeOKClick validates in a fixed order:
 * base check, non-empty, then for a custom user with a policy the complexity template and the
 * pwned-password check, then confirmation match. Only after all of these pass does it call
 * ChangePassword with the stored ID, save options and report success. The first failing step shows
 * a message and returns false.
 */
using System;
using System.Linq;
using AppKit;
using Foundation;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Models.DPS;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

using Daldevel.Server.Managers;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	public partial class RDMSChangePasswordViewController : BaseViewController
	{
        /// <summary>
        /// Identifier handed to ChangePassword; set only by the three-argument constructor.
        /// </summary>
        private readonly Guid _changePasswordID;
        /// <summary>
        /// Only tested for null below; the actual rules are read from
        /// ConnectionManager.DataSourceSettings.
        /// </summary>
        private readonly CustomUserPasswordPolicy _customUserPasswordPolicy;
        private readonly bool _isCustomUser;
        private string _confirmPassword;
        private string _newPassword;

        #region Constructors

        #region Default constructors

        // Called when created from unmanaged code
        public RDMSChangePasswordViewController (IntPtr handle) : base (handle)
		{
        }

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public RDMSChangePasswordViewController (Foundation.NSCoder coder) : base (coder)
		{
        }

        #endregion

        /// <summary>
        /// Loads the interface from the nib of this name and keeps the arguments for
        /// OnBeforeOKClick.
        /// </summary>
        public RDMSChangePasswordViewController(Guid changePasswordID, bool isCustomUser, CustomUserPasswordPolicy customUserPasswordPolicy) : base("RDMSChangePasswordViewController", Foundation.NSBundle.MainBundle)
        {
            this._changePasswordID = changePasswordID;
            this._isCustomUser = isCustomUser;
            this._customUserPasswordPolicy = customUserPasswordPolicy;
        }
        #endregion

        [Export("confirmPassword")]
        public string ConfirmPassword
        {
            get { return _confirmPassword; }
            set
            {
                // Bracketing the assignment notifies KVO observers under the exported key; the key
                // string must match the Export name or observers will not see the change.
                WillChangeValue("confirmPassword");
                _confirmPassword = value;
                DidChangeValue("confirmPassword");
            }
        }

        [Export("newPassword")]
        public string NewPassword
        {
            get { return _newPassword; }
            set
            {
                WillChangeValue("newPassword");
                _newPassword = value;
                DidChangeValue("newPassword");
            }
        }

        // Shortcut to the strongly typed NSView.
        public new RDMSChangePasswordView View
        {
            get { return (RDMSChangePasswordView) base.View; }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            hvHeaderView.Image = ImageResources.DashboardResetPasswordLarge;
            hvHeaderView.Title = UIResources.FrmRDMSChangePassword_WizardTitle;
            hvHeaderView.ImageBackgroundVisible = true;
        }
        
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            // Null or empty is rejected first; a whitespace-only password passes this check and
            // goes on to the policy checks.
            if (string.IsNullOrEmpty(NewPassword))
            {
                UIManager.ShowValidationMessage(MsgResources.TheNewPasswordIsInvalid);
                return false;
            }

            // Apply user password policy
            if (_isCustomUser && _customUserPasswordPolicy != null)
            {
                // With usage None, the complexity check is skipped entirely and only the pwned
                // check can still apply.
                if (ConnectionManager.DataSourceSettings.CustomUserPasswordTemplateUsage != PasswordComplexityTemplateUsage.None)
                {
                    PasswordComplexity cplx = new PasswordComplexity();
                    bool pass = false;

                    switch (ConnectionManager.DataSourceSettings.CustomUserPasswordTemplateUsage)
                    {
                    case PasswordComplexityTemplateUsage.Default:
                        // If no template matches the configured ID, pass is set to true, so a
                        // missing template lets any password through.
                        var template = ConnectionManager.DataSourceSettings.PasswordConfigurationTemplates.FirstOrDefault(t => t.ID == ConnectionManager.DataSourceSettings.CustomUserPasswordTemplateID);
                        if (template == null)
                        {
                            pass = true;
                        }
                        else
                        {
                            cplx = template.ToComplexity();
																
			                pass = PasswordComplexityManager.CheckPasswordComplexity(NewPassword, cplx);
                        }
                        break;
                    case PasswordComplexityTemplateUsage.Custom:
                        // Custom usage builds the rules from individual minimums, for example
                        // length 8 with 1 uppercase and 1 digit.
                        cplx.MinimumLengthCount = ConnectionManager.DataSourceSettings.CustomUserPasswordMinimumLength;
                        cplx.MinimumLowerCaseCount = ConnectionManager.DataSourceSettings.CustomUserPasswordMinimumLowercase;
			            cplx.MinimumUpperCaseCount = ConnectionManager.DataSourceSettings.CustomUserPasswordMinimumUppercase;
			            cplx.MinimumNumericCount = ConnectionManager.DataSourceSettings.CustomUserPasswordMinimumNumeric;
			            cplx.MinimumSymbolCount = ConnectionManager.DataSourceSettings.CustomUserPasswordMinimumSymbols;

                        pass = PasswordComplexityManager.CheckPasswordComplexity(NewPassword, cplx);
                        break;
                    }

                    if (!pass)
                    {
                        // The warning details are computed from the same cplx used in the check,
                        // so the sheet lists the rules that actually failed.
                        DialogHelper.RunSheetForController(new PasswordComplexityValidationViewController((NSImage)null, MsgResources.ThePasswordDoesNotMeetThePasswordTemplateRequirements, PasswordValidationManager.GetWarningDetails(NewPassword, cplx)));

                        return false;
                    }
                }

                // Checked only in Block mode. Disabled and UnableToCheck also reject the change,
                // so with no network the password cannot be changed while this mode is on.
                if (ConnectionManager.DataSourceSettings.CustomUserPasswordPwnedUsage == PasswordPwnedUsage.Block)
                {
                    var passwordPwnedResult = PwnedManager.IsPasswordPwned(NewPassword);

                    if (passwordPwnedResult == PasswordPwnedResult.Pwned)
                    {
                        UIManager.ShowErrorMessage(MsgResources.ThisPasswordHasBeenPwnedPleaseChooseADifferentPassword);
                        return false;
                    }
                    else if (passwordPwnedResult == PasswordPwnedResult.Disabled || passwordPwnedResult == PasswordPwnedResult.UnableToCheck)
                    {
                        UIManager.ShowErrorMessage(MsgResources.UnableToCheckForPwnedPasswordPleaseCheckYourInternetSettingsOrDisableThePwnedCheck);
                        return false;
                    }
                }
            }

            // Runs after the policy checks, so a mismatch is reported only once the new password
            // itself is acceptable.
            if (NewPassword != ConfirmPassword)
            {
                UIManager.ShowValidationMessage(MsgResources.TheConfirmedPasswordDoesNotMatch);
                return false;
            }

            // The as cast yields null when the data source's security is not the RDMS kind, which
            // is reported as a generic failure.
            var security = Kernel.DataSourceService.DataSource.Security as RDMSSecuritySubDataSource;
            if (security == null)
            {
                UIManager.ShowValidationMessage(MsgResources.UnableToChangeThePassword);
                return false;
            }

            // A false return and a thrown exception both end in the same message; only the
            // exception is logged.
            try
            {
				if (!security.ChangePassword(_changePasswordID, NewPassword))
				{
					UIManager.ShowValidationMessage(MsgResources.UnableToChangeThePassword);
					return false;
				}
			}
			catch (Exception e)
			{
				LogManager.LogSilentError(e);
                UIManager.ShowValidationMessage(MsgResources.UnableToChangeThePassword);
                return false;
			}

            // Save config
            OptionManager.SaveOptions(false);

            // Shown only after the server change succeeded and options were saved.
            UIManager.ShowMessage(MsgResources.YourNewPasswordIsNowActive);

            return true;
		}
	}
}

/*
 * Changes a user's password on an RDMS security data source from a dialog. NewPassword and
 * ConfirmPassword raise key-value notifications when set. OnBeforeOKClick runs its checks in a
 * fixed order and stops at the first failure with a message: base validation, empty new password,
 * the custom-user complexity and pwned checks, confirmation match, then data source type. Only
 * after every check passes is ChangePassword called with the constructor's ID; options are then
 * saved and success is reported.
 */
using AppKit;
using Client;
using Client.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Models.DPS;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Server.Managers;
using Foundation;
using System;
using System.Linq;

namespace Daldevel.RemoteDesktopManager
{
	[Register("RDMSChangePasswordViewController")]
	public class RDMSChangePasswordViewController : BaseViewController
	{
		private readonly Guid _changePasswordID;
		private readonly CustomUserPasswordPolicy _customUserPasswordPolicy;
		private readonly bool _isCustomUser;
		private string _confirmPassword;
		private string _newPassword;

		[Export("confirmPassword")]
		public string ConfirmPassword
		{
			get { return this._confirmPassword; }
			set
			{
				WillChangeValue("confirmPassword");
				this._confirmPassword = value;
				DidChangeValue("confirmPassword");
			}
		}

		[Export("newPassword")]
		public string NewPassword
		{
			get { return this._newPassword; }
			set
			{
				WillChangeValue("newPassword");
				this._newPassword = value;
				DidChangeValue("newPassword");
			}
		}

		public RDMSChangePasswordView View => (RDMSChangePasswordView)base.View;

		public RDMSChangePasswordViewController(IntPtr handle)
			: base(handle)
		{
		}

		[Export("initWithCoder:")]
		public RDMSChangePasswordViewController(NSCoder coder)
			: base(coder)
		{
		}

		public RDMSChangePasswordViewController(Guid changePasswordID, bool isCustomUser, CustomUserPasswordPolicy customUserPasswordPolicy)
			: base("RDMSChangePasswordView", NSBundle.MainBundle)
		{
			this._changePasswordID = changePasswordID;
			this._isCustomUser = isCustomUser;
			this._customUserPasswordPolicy = customUserPasswordPolicy;
		}

		[Outlet]
		private HeaderView hvHeaderView { get; set; }

		void ReleaseDesignerOutlets()
		{
			if (hvHeaderView != null)
			{
				hvHeaderView.Dispose();
				hvHeaderView = null;
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			hvHeaderView.Image = Managers.ImageResources.DashboardResetPasswordLarge;

			hvHeaderView.Title = UIResources.FrmRDMSChangePassword_WizardTitle;

			hvHeaderView.ImageBackgroundVisible = true;
		}

		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			// Only null or empty is rejected here; a password made of spaces goes on to the later
			// checks.
			if (String.IsNullOrEmpty(NewPassword))
			{
				MsgBox.ShowForController(MsgResources.TheNewPasswordIsInvalid);

				return false;
			}

			// Policy checks run only for custom users with a policy object, but the rules
			// themselves come from the current data source settings, not from that object.
			if (this._isCustomUser && this._customUserPasswordPolicy != null)
			{
				DataSourceSettings dataSourceSettings = ConnectionManager.DataSourceSettings;

				if (dataSourceSettings.CustomUserPasswordTemplateUsage != PasswordComplexityTemplateUsage.None)
				{
					var passwordComplexity = new PasswordComplexity();

					var passwordComplexityPassed = false;

					switch (dataSourceSettings.CustomUserPasswordTemplateUsage)
					{
						case PasswordComplexityTemplateUsage.Select:
							// With the Select setting, the template is looked up by ID, and if no
							// template matches, the complexity check counts as passed.
							var customUserPasswordConfiguration = dataSourceSettings.PasswordConfigurationTemplates.FirstOrDefault(c => c.ID == dataSourceSettings.CustomUserPasswordTemplateID);

							if (customUserPasswordConfiguration == null)
							{
								passwordComplexityPassed = true;
							}
							else
							{
								passwordComplexity = customUserPasswordConfiguration.ToComplexity();

								passwordComplexityPassed = PasswordComplexityManager.CheckPasswordComplexity(this.NewPassword, passwordComplexity);
							}
							break;
						// With the Custom setting, the five minimum counts are copied from the
						// settings. Any usage value other than Select or Custom leaves
						// passwordComplexityPassed false, so the password is rejected.
						case PasswordComplexityTemplateUsage.Custom:
							passwordComplexity.MinimumLengthCount = dataSourceSettings.CustomUserPasswordMinimumLength;
							passwordComplexity.MinimumLowerCaseCount = dataSourceSettings.CustomUserPasswordMinimumLowercase;
							passwordComplexity.MinimumUpperCaseCount = dataSourceSettings.CustomUserPasswordMinimumUppercase;
							passwordComplexity.MinimumNumericCount = dataSourceSettings.CustomUserPasswordMinimumNumeric;
							passwordComplexity.MinimumSymbolCount = dataSourceSettings.CustomUserPasswordMinimumSymbols;

							passwordComplexityPassed = PasswordComplexityManager.CheckPasswordComplexity(this.NewPassword, passwordComplexity);
							break;
					}

					if (!passwordComplexityPassed)
					{
						// The details are computed against the complexity that was checked; for a
						// usage value outside the switch, this is the default-constructed one.
						var warningDetails = PasswordValidationManager.GetWarningDetails(this.NewPassword, passwordComplexity);

						DialogHelper.RunSheetForController(new PasswordComplexityValidationViewController(null, MsgResources.ThePasswordDoesNotMeetThePasswordTemplateRequirements, warningDetails));

						return false;
					}
				}

				// In block mode, a password is rejected when it is found pwned and also when the
				// lookup cannot connect or returns Unknown.
				if (dataSourceSettings.CustomUserPasswordPwnedUsage == PasswordPwnedUsage.Block)
				{
					var pwnedErrorType = PwnedManager.IsPasswordPwned(this.NewPassword);

					if (pwnedErrorType == PasswordPwnedResult.Pwned)
					{
						MsgBox.ShowForController(MsgResources.ThisPasswordHasBeenPwnedPleaseChooseADifferentPassword);

						return false;
					}
					if (pwnedErrorType == PasswordPwnedResult.CantConnect || pwnedErrorType == PasswordPwnedResult.Unknown)
					{
						MsgBox.ShowForController(MsgResources.UnableToCheckForPwnedPasswordPleaseCheckYourInternetSettingsOrDisableThePwnedCheck);

						return false;
					}
				}
			}

			// Matching is checked after the policy checks, so a weak password is reported before a
			// mismatched confirmation.
			if (this.NewPassword != this.ConfirmPassword)
			{
				MsgBox.ShowForController(MsgResources.TheConfirmedPasswordDoesNotMatch);

				return false;
			}

			// Only an RDMSSecuritySubDataSource can change the password; any other security type
			// is reported as a failure.
			if (!(Kernel.DataSourceService.DataSource.Security is RDMSSecuritySubDataSource rdmsSecurity))
            {
				MsgBox.ShowForController(MsgResources.UnableToChangeThePassword);

				return false;
			}

			try
			{
				if (!rdmsSecurity.ChangePassword(this._changePasswordID, this.NewPassword))
				{
					MsgBox.ShowForController(MsgResources.UnableToChangeThePassword);

					return false;
				}
			}
			catch (Exception ex)
			{
				// Exceptions from the change are logged silently and shown as the same generic
				// failure as a false result.
				LogManager.LogSilentError(ex);

				MsgBox.ShowForController(MsgResources.UnableToChangeThePassword);

				return false;
			}

			// Options are saved and success shown only after ChangePassword returns true.
			OptionManager.SaveOptions(false);

			MsgBox.ShowForController(MsgResources.YourNewPasswordIsNowActive);

			return true;
		}
	}
}

/*
 * Validates and applies a password change when the dialog's OK is pressed. The old, new and
 * confirmed passwords arrive through the exported keys, so the dialog's fields can write them.
 * OnBeforeOKClick runs its checks in order: the new password must be non-empty and must match the
 * confirmation. For a custom user it then applies the data source's complexity template and the
 * pwned-password setting. Only after all checks pass does it call
 * SecuritySubDataSource.ChangePassword with secure strings, update the offline hash, save options
 * and report success. Each failed step shows a message and returns false before the base method is
 * reached.
 */
using System;
using System.Linq;

using AppKit;
using CoreGraphics;
using CoreImage;
using Foundation;

using Client;
using Client.Controls;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
	[Register("ChangePasswordViewController")]
	public class ChangePasswordViewController : BaseViewController
	{
		/// <summary>
		/// Starts true and is exported as "canCancel"; AwakeFromNib binds the dialog host's Cancel
		/// button "enabled" state to it.
		/// </summary>
		bool canCancel = true;
		readonly bool isCustomUser;
		readonly SecuritySubDataSource securitySubDataSource;
		readonly UserEntity user;

		string confirmPassword;
		string newPassword;
		string oldPassword;

		[Outlet]
		HeaderView headerView { get; set; }

		public ChangePasswordViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public ChangePasswordViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// The user may be null; it is passed unchanged to ChangePassword.
		/// </summary>
		public ChangePasswordViewController(SecuritySubDataSource securitySubDataSource, bool isCustomUser, UserEntity user = null) : base("ChangePasswordViewController", NSBundle.MainBundle)
		{
			this.securitySubDataSource = securitySubDataSource;
			this.user = user;
			this.isCustomUser = isCustomUser;
		}

		void ReleaseDesignerOutlets()
		{
			if(headerView != null)
			{
				headerView.Dispose();
				headerView = null;
			}
		}

		[Export("canCancel")]
		public bool CanCancel
		{
			get
			{
				return canCancel;
			}
			set
			{
				// The Will/DidChangeValue pair around the assignment is what makes the bound
				// Cancel button pick up the new value.
				WillChangeValue("canCancel");
				canCancel = value;
				DidChangeValue("canCancel");
			}
		}

		/// <summary>
		/// These three properties are exported so bindings can set them. They raise no change
		/// notifications, so code that assigns them directly will not refresh any bound field.
		/// </summary>
		[Export("confirmPassword")]
		string ConfirmPassword
		{
			get
			{
				return confirmPassword;
			}
			set
			{
				confirmPassword = value;
			}
		}

		[Export("newPassword")]
		string NewPassword
		{
			get
			{
				return newPassword;
			}
			set
			{
				newPassword = value;
			}
		}

		[Export("oldPassword")]
		string OldPassword
		{
			get
			{
				return oldPassword;
			}
			set
			{
				oldPassword = value;
			}
		}

		new public ChangePasswordView View
		{
			get
			{
				return (ChangePasswordView)base.View;
			}
		}
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			headerView.Title = UIResources.FrmChangePassword_WizardTitle;
			headerView.Image = ImageResources.RibbonChangePasswordLarge;

			// Without a dialog host the Cancel binding is skipped, and canCancel then has no
			// visible effect.
			if(DialogHost != null)
			{
				DialogHost.CancelButton.Bind(new NSString("enabled"), this, "canCancel", ObjectHelper.NSDictionaryEmpty);
			}
		}

		public override bool OnBeforeOKClick()
		{
			// A null or empty new password is rejected before the confirmation or any policy check
			// runs.
			if(string.IsNullOrEmpty(NewPassword))
			{
				Kernel.UIService.ShowValidationMessage(MsgResources.TheNewPasswordIsInvalid);
				return false;
			}

			// Plain string equality, so any difference in case or whitespace counts as a mismatch.
			if(NewPassword != ConfirmPassword)
			{
				Kernel.UIService.ShowValidationMessage(MsgResources.TheConfirmedPasswordDoesNotMatch);
				return false;
			}

			// The complexity and pwned checks apply only to custom users; other users go straight
			// to the change call.
			if(isCustomUser)
			{
				DataSourceSettings settings = ConnectionManager.DataSourceSettings;

				if (settings.CustomUserPasswordTemplateUsage != PasswordComplexityTemplateUsage.NoPolicy)
				{
					PasswordComplexity complexity = new PasswordComplexity();
					bool checkPasswordComplexity = false;

					switch (settings.CustomUserPasswordTemplateUsage)
					{
						case PasswordComplexityTemplateUsage.Predefined:

							// If no template has the configured ID, checkPasswordComplexity is set
							// to true, so the complexity check passes.
							PasswordConfiguration predef = settings.PasswordConfigurationTemplates.FirstOrDefault(x => x.ID == settings.CustomUserPasswordTemplateID);

							if (predef == null)
							{
								checkPasswordComplexity = true;
							}
							else
							{
								complexity = predef.ToComplexity();
								checkPasswordComplexity = PasswordComplexityManager.CheckPasswordComplexity(NewPassword, complexity);
							}
							break;
						case PasswordComplexityTemplateUsage.Custom:

							// Builds the rule from the individual settings, e.g. a minimum length
							// of 8 with 1 uppercase and 1 digit; CheckPasswordComplexity then
							// tests the new password against it.
							complexity.MinimumLengthCount = settings.CustomUserPasswordMinimumLength;
							complexity.MinimumLowerCaseCount = settings.CustomUserPasswordMinimumLowercase;
							complexity.MinimumUpperCaseCount = settings.CustomUserPasswordMinimumUppercase;
							complexity.MinimumNumericCount = settings.CustomUserPasswordMinimumNumeric;
							complexity.MinimumSymbolCount = settings.CustomUserPasswordMinimumSymbols;

							checkPasswordComplexity = PasswordComplexityManager.CheckPasswordComplexity(NewPassword, complexity);
							break;
					}

					// The warning details are computed from the same complexity object that
					// failed, so the sheet lists the unmet requirements.
					if (!(checkPasswordComplexity))
					{
						DialogHelper.RunSheetForController(new PasswordComplexityValidationViewController(null, MsgResources.ThePasswordDoesNotMeetThePasswordTemplateRequirements, Server.Managers.PasswordValidationManager.GetWarningDetails(NewPassword, complexity)));
						return false;
					}
				}

				// The pwned lookup runs for every custom user, but it only blocks when usage is
				// Required and the result is Pwned.
				PasswordPwnedResult isPasswordPwned = PwnedManager.IsPasswordPwned(NewPassword);

				if(settings.CustomUserPasswordPwnedUsage == PasswordPwnedUsage.Required && isPasswordPwned == PasswordPwnedResult.Pwned)
				{
					UIManager.ShowErrorMessage(MsgResources.ThisPasswordHasBeenPwnedPleaseChooseADifferentPassword);
					return false;
				}
			}

			try
			{
				// The secure new password is built once and reused for both the server change and
				// the offline hash.
				var secure = StringUtils.ToSecureString(NewPassword);
				string message = null;

				if(!securitySubDataSource.ChangePassword(user, StringUtils.ToSecureString(OldPassword), secure, ref message))
				{
					// A message returned by the data source takes priority; the generic text is
					// used only when that message is null or empty.
					Kernel.UIService.ShowValidationMessage(string.IsNullOrEmpty(message) ? MsgResources.UnableToChangeThePassword : message);
					return false;
				}

				OfflineManager.SetOfflinePasswordHash(secure);

			}
			catch
			{
				Kernel.UIService.ShowValidationMessage(MsgResources.UnableToChangeThePassword);
				return false;
			}

			// Options are saved and success is shown only when the change and the offline hash
			// update both completed.
			Kernel.OptionService.SaveOptions(false);

			Kernel.UIService.ShowMessage(MsgResources.YourNewPasswordIsNowActive);

			return base.OnBeforeOKClick();
		}
	}
}

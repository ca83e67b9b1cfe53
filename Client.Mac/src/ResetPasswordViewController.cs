/*
 * Collects a new password and its confirmation through Cocoa bindings, then validates them when OK
 * is clicked. The text fields push each keystroke into the Password and PasswordConfirmation
 * properties, whose change notifications feed the quality view and the OK button bindings.
 * OnBeforeOKClick runs the checks in a fixed order: the base check, then non-empty, then
 * complexity and breach rules for custom users only, then the confirmation match. The first
 * failing check shows its message and returns false, leaving the dialog open.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using AppKit;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Server.Managers;
using Foundation;
using Core.Graphics;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Dialog that sets a new password, checking complexity and breach rules for custom users and
	/// then the confirmation.
	/// </summary>
	[Register ("ResetPasswordViewController")]
	public class ResetPasswordViewController : BaseViewController
	{
		#region Fields

		/// <summary>
		/// Set only by the constructor; it selects whether the complexity and breach rules run in
		/// OnBeforeOKClick.
		/// </summary>
		private readonly bool isCustomUser;
		private string password;
		private string passwordConfirmation;

		#endregion

		#region Constructors

		public ResetPasswordViewController(IntPtr handle) : base(handle) {}

		[Export("initWithCoder:")]
		public ResetPasswordViewController(NSCoder coder) : base(coder) { }

		public ResetPasswordViewController(bool isCustomUser) : base("ResetPasswordViewController", NSBundle.MainBundle)
		{
			this.isCustomUser = isCustomUser;
		}

		/// <summary>
		/// Leaves isCustomUser false, so only the non-empty and confirmation checks apply.
		/// </summary>
		public ResetPasswordViewController() : base("ResetPasswordViewController", NSBundle.MainBundle) { }

        #endregion

		#region Outlets

		[Outlet]
		private HeaderView hvHeaderView { get; set; }

		[Outlet]
		private PasswordQualityView pqvPasswordQuality { get; set; }

		[Outlet]
		private RDMPasswordView pvPassword { get; set; }

		[Outlet]
		private RDMPasswordView pvPasswordConfirmation { get; set; }

		/// <summary>
		/// Each outlet is disposed and then set to null, so calling this again skips the outlets
		/// already released.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if (this.hvHeaderView != null)
			{
				this.hvHeaderView.Dispose();
				this.hvHeaderView = null;
			}

			if (this.pvPassword != null)
			{
				this.pvPassword.Dispose();
				this.pvPassword = null;
			}

			if (this.pvPasswordConfirmation != null)
			{
				this.pvPasswordConfirmation.Dispose();
				this.pvPasswordConfirmation = null;
			}

			if (this.pqvPasswordQuality != null)
			{
				this.pqvPasswordQuality.Dispose();
				this.pqvPasswordQuality = null;
			}
		}

		#endregion
        
        #region Inherited Methods

        public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			this.hvHeaderView.Image = ImageResources.DashboardResetPasswordLarge;
			this.hvHeaderView.ImageBackgroundVisible = true;
			this.hvHeaderView.Title = UIResources.FrmResetPassword_WizardTitle;

			this.pvPassword.ShowToggleButton = true;
			this.pvPassword.ShowOptionButton = false;
			// Continuous updates push every keystroke into the property, so the quality view and
			// OK button follow typing rather than focus changes.
			this.pvPassword.TextField.Bind("value", this, "password", NSDictionary.FromObjectAndKey(new NSNumber(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));

			this.pvPasswordConfirmation.ShowToggleButton = true;
			this.pvPasswordConfirmation.ShowOptionButton = false;
			this.pvPasswordConfirmation.TextField.Bind("value", this, "passwordConfirmation", NSDictionary.FromObjectAndKey(new NSNumber(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));

			// The quality view observes the controller's password key rather than the text field,
			// so it still updates on each keystroke through the continuous binding above.
			this.pqvPasswordQuality.Bind("value", this, "password", ObjectHelper.NSDictionaryEmpty);

            // With no dialog host, no OK button bindings are made.
            if (this.DialogHost != null)
            {
                this.DialogHost.OKButton.Bind("enabled", this, "password", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
                this.DialogHost.OKButton.Bind("isHidden", this, "passwordConfirmation", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
            }
        }

		public override bool OnBeforeOKClick()
		{
			// A false from the base check stops before any password rule is evaluated.
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			// Null or empty is rejected here, but a whitespace-only password such as "   " passes
			// this check because nothing is trimmed.
			if (string.IsNullOrEmpty(this.Password))
			{
				Kernel.UIService.ShowValidationMessage(MsgResources.TheNewPasswordIsInvalid);
				return false;
			}

			// Complexity and breach checks apply only to custom users; other users only need a
			// non-empty, confirmed password.
			if (this.isCustomUser)
			{
				// Settings are read at click time, so the current data source rules apply rather
				// than those present when the dialog opened.
				var dataSourceSettings = ConnectionManager.DataSourceSettings;

				if (dataSourceSettings.CustomUserPasswordTemplateUsage != PasswordComplexityTemplateUsage.Disabled)
				{
					var complexity = new PasswordComplexity();

					// Any usage value other than the two handled cases leaves this false, so the
					// password is rejected.
					bool validation = false;

					switch (dataSourceSettings.CustomUserPasswordTemplateUsage)
					{
						case PasswordComplexityTemplateUsage.ExistingTemplate:
							// If several templates share the configured ID, only the first one
							// found is used.
							var passwordTemplate = dataSourceSettings.PasswordConfigurationTemplates.FirstOrDefault(configuration => configuration.ID == dataSourceSettings.CustomUserPasswordTemplateID);

							// A template id with no matching template counts as passing, so a
							// deleted template does not block every reset.
							if (passwordTemplate == null)
							{
							    validation = true;
							}
							else
							{
							    // The template's rules replace the default object, and that same
							    // object is later passed for the warning details.
							    complexity = passwordTemplate.ToComplexity();

							    validation = PasswordComplexityManager.CheckPasswordComplexity(this.Password, complexity);
							}
							break;
						case PasswordComplexityTemplateUsage.Custom:
							// The Custom case copies the five minimums straight from the data
							// source settings into the empty default complexity.
							complexity.MinimumLengthCount = dataSourceSettings.CustomUserPasswordMinimumLength;
							complexity.MinimumLowerCaseCount = dataSourceSettings.CustomUserPasswordMinimumLowercase;
							complexity.MinimumUpperCaseCount = dataSourceSettings.CustomUserPasswordMinimumUppercase;
							complexity.MinimumNumericCount = dataSourceSettings.CustomUserPasswordMinimumNumeric;
							complexity.MinimumSymbolCount = dataSourceSettings.CustomUserPasswordMinimumSymbols;

							validation = PasswordComplexityManager.CheckPasswordComplexity(this.Password, complexity);
							break;
					}

					if (!validation)
					{
						// The empty complexity default is passed for the warning details when no
						// template applies.
						DialogHelper.RunSheetForController(new PasswordComplexityValidationViewController(null, MsgResources.ThePasswordDoesNotMeetThePasswordTemplateRequirements, PasswordValidationManager.GetWarningDetails(this.Password, complexity)));
						return false;
					}
				}

				// The breach lookup runs whenever the user is custom, even when the breach setting
				// is off; only the result is ignored then.
				var isPasswordPwned = PwnedManager.IsPasswordPwned(this.Password);

				// Both conditions must hold; any result other than Pwned passes, even with the
				// breach setting enabled.
				if (dataSourceSettings.CustomUserPasswordPwnedUsage == PasswordPwnedUsage.Enabled && isPasswordPwned == PasswordPwnedResult.Pwned)
				{
					Kernel.UIService.ShowValidationMessage(MsgResources.ThisPasswordHasBeenPwnedPleaseChooseADifferentPassword);
					return false;
				}
			}

			// The match is checked last, so a weak or breached password is reported before a
			// confirmation mismatch.
			if (this.Password != this.PasswordConfirmation)
			{
				Kernel.UIService.ShowValidationMessage(MsgResources.TheConfirmedPasswordDoesNotMatch);
				return false;
			}

			return true;
		}

		#endregion

		#region Properties

		[Export("password")]
		public string Password
		{
			get
			{
				return this.password;
			}
			set
			{
				// Wrapping the assignment in change notifications lets the bindings made in
				// AwakeFromNib see values set from code as well as from the text field.
				this.WillChangeValue("password");
				this.password = value;
				this.DidChangeValue("password");
			}
		}

		[Export("passwordConfirmation")]
		public string PasswordConfirmation
		{
			get
			{
				return this.passwordConfirmation;
			}
			set
			{
				// The same notification pair is needed here because the OK button binds to the
				// passwordConfirmation key.
				this.WillChangeValue("passwordConfirmation");
				this.passwordConfirmation = value;
				this.DidChangeValue("passwordConfirmation");
			}
		}

		#pragma warning disable 109
		public new ResetPasswordView View
		{
			get
			{
				return (ResetPasswordView)base.View;
			}
		}
		#pragma warning restore 109

		#endregion
	}
}

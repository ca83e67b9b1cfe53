/*
 * Drives a reset-password dialog. Two password fields and a quality meter are bound by key-value
 * coding to Password and PasswordConfirmation, whose setters raise change notifications so the
 * bound controls follow each keystroke. On OK, OnBeforeOKClick runs a chain of checks. For custom
 * users the chain applies the data source's complexity template and pwned-password policy. Any
 * failure shows a message and returns false, so the dialog stays open.
 */
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Server.Managers;
using Foundation;
using RestSharp;
using System;
using System.Linq;
using System.Windows.Forms;

namespace Daldevel.RemoteDesktopManager
{
	public partial class ResetPasswordViewController : BaseViewController
	{
		#region Variables

		/// <summary>
		/// Set only by the bool constructor; when false, the complexity and pwned checks in
		/// OnBeforeOKClick are skipped.
		/// </summary>
		private readonly bool _isCustomUser = false;
		string _password;
		string _passwordConfirmation;

		#endregion

		#region Constructors

		// Called when created from unmanaged code
		public ResetPasswordViewController(IntPtr handle) : base(handle)
		{
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public ResetPasswordViewController(NSCoder coder) : base(coder)
		{
		}

		// Call to load from the XIB/NIB file
		public ResetPasswordViewController(bool isCustomUser) : base("ResetPasswordViewController", NSBundle.MainBundle)
		{
			this._isCustomUser = isCustomUser;
		}

		// Call to load from the XIB/NIB file
		public ResetPasswordViewController() : base("ResetPasswordViewController", NSBundle.MainBundle)
		{
		}

		#endregion

		#region properties

		/// <summary>
		/// The exported key must match the "password" key path used by the bindings in
		/// AwakeFromNib; the Will/DidChangeValue pair is what tells those bound controls the value
		/// changed.
		/// </summary>
		[Export("password")]
		public string Password
		{
			get { return _password; }
			set
			{
				WillChangeValue("password");
				_password = value;
				DidChangeValue("password");
			}
		}

		/// <summary>
		/// Same pattern as Password under the "passwordConfirmation" key, which the confirmation
		/// field and the OK button bind to.
		/// </summary>
		[Export("passwordConfirmation")]
		public string PasswordConfirmation
		{
			get { return _passwordConfirmation; }
			set
			{
				WillChangeValue("passwordConfirmation");
				_passwordConfirmation = value;
				DidChangeValue("passwordConfirmation");
			}
		}

		/// <summary>
		/// Casts the base view, so it throws if the loaded view is not a ResetPasswordView.
		/// </summary>
		public new ResetPasswordView View => (ResetPasswordView)base.View;

		#endregion

		#region NSViewController

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			hvHeaderView.Image = Daldevel.RemoteDesktopManager.Managers.ImageResources.DashboardResetPasswordLarge;
			hvHeaderView.ImageBackgroundVisible = true;
			hvHeaderView.Title = UIResources.FrmResetPassword_WizardTitle;

			pvPassword.ShowToggleButton = true;
			pvPassword.ShowOptionButton = false;

			// Continuous updates push every keystroke into Password rather than only at end of
			// editing, keeping the quality meter and OK button current.
			pvPassword.TextField.Bind(nameof(Password).ToNSString(), this, "password", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));

			pvPasswordConfirmation.ShowToggleButton = true;
			pvPasswordConfirmation.ShowOptionButton = false;

			pvPasswordConfirmation.TextField.Bind(nameof(Password).ToNSString(), this, "passwordConfirmation", NSDictionary.FromObjectAndKey(NSNumber.FromBoolean(true), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
			
			// The quality view observes Password, so it re-rates as the user types.
			pqvPasswordQuality.Bind("password".ToNSString(), this, "password", ObjectHelper.NSDictionaryEmpty);

			if (DialogHost != null)
			{
				// Both bindings use the NSIsNotNil transformer, so the OK button's enabled state
				// depends on the values having been set, not on their content.
				DialogHost.OKButton.Bind(nameof(NSButton.Enabled).ToNSString(), this, "password", NSDictionary.FromObjectAndKey(new NSString(AppkitConstants.NSIsNotNilTransformerName), AppkitConstants.NSValueTransformerNameBindingOption));
				DialogHost.OKButton.Bind("Enabled2".ToNSString(), this, "passwordConfirmation", NSDictionary.FromObjectAndKey(new NSString(AppkitConstants.NSIsNotNilTransformerName), AppkitConstants.NSValueTransformerNameBindingOption));
			}
		}

		/// <summary>
		/// Checks stop at the first failure: base validation, empty password, custom-user
		/// complexity and pwned policy, then the confirmation match, so a weak password is reported
		/// before a mismatch.
		/// </summary>
		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
				return false;

			if (String.IsNullOrEmpty(Password))
			{
				Kernel.UIService.ShowValidationMessage(MsgResources.TheNewPasswordIsInvalid);
				return false;
			}

			if (this._isCustomUser)
			{
				var currentDataSource = ConnectionManager.DataSourceSettings;

				// ServerDefault skips the client-side complexity check; the pwned check below
				// still runs.
				if (currentDataSource.CustomUserPasswordTemplateUsage != PasswordComplexityTemplateUsage.ServerDefault)
				{
					PasswordComplexity complexity = new PasswordComplexity();
					bool isPasswordValidAgainstCompliance = false;

					switch (currentDataSource.CustomUserPasswordTemplateUsage)
					{
						case PasswordComplexityTemplateUsage.Predefined:
							// If no template has the configured ID, the password passes this step.
							var selectedTemplate = currentDataSource.PasswordConfigurationTemplates.FirstOrDefault(p => p.ID == currentDataSource.CustomUserPasswordTemplateID);

							if (selectedTemplate == null)
							{
								isPasswordValidAgainstCompliance = true;
							}
							else
							{
								complexity = selectedTemplate.ToComplexity();
								isPasswordValidAgainstCompliance = PasswordComplexityManager.CheckPasswordComplexity(Password, complexity);
							}

							break;
						// Builds the complexity from the data source's five minimums instead of a
						// stored template.
						case PasswordComplexityTemplateUsage.Custom:
							complexity.MinimumLengthCount = currentDataSource.CustomUserPasswordMinimumLength;
							complexity.MinimumLowerCaseCount = currentDataSource.CustomUserPasswordMinimumLowercase;
							complexity.MinimumUpperCaseCount = currentDataSource.CustomUserPasswordMinimumUppercase;
							complexity.MinimumNumericCount = currentDataSource.CustomUserPasswordMinimumNumeric;
							complexity.MinimumSymbolCount = currentDataSource.CustomUserPasswordMinimumSymbols;

							isPasswordValidAgainstCompliance = PasswordComplexityManager.CheckPasswordComplexity(Password, complexity);
							break;
					}

					if (!isPasswordValidAgainstCompliance)
					{
						// The sheet lists what the password lacks against the same complexity it
						// was checked with.
						DialogResult dialogResult = DialogHelper.RunSheetForController(new PasswordComplexityValidationViewController(null, MsgResources.ThePasswordDoesNotMeetThePasswordTemplateRequirements, PasswordValidationManager.GetWarningDetails(this.Password, complexity)));
						return false;
					}
				}

				// Pwned status is queried for every custom user, but only the Completely usage
				// turns a Pwned result into a rejection.
				PasswordPwnedResult isPwned = PwnedManager.IsPasswordPwned(Password);

				if (currentDataSource.CustomUserPasswordPwnedUsage == PasswordPwnedUsage.Completely && isPwned == PasswordPwnedResult.Pwned)
				{
					bool result = UIManager.ShowErrorMessage(MsgResources.ThisPasswordHasBeenPwnedPleaseChooseADifferentPassword, null, null);
					return false;
				}
			}

			// Plain string inequality, so case or whitespace differences count as a mismatch; for
			// non-custom users this is the only check after the empty test.
			if (Password != PasswordConfirmation)
			{
				Kernel.UIService.ShowValidationMessage(MsgResources.TheConfirmedPasswordDoesNotMatch);
				return false;
			}

			return true;
		}

		#endregion


	}
}

/*
 * Edits a connection's Bitwarden credential settings and lets the user pick a vault entry for
 * them. AwakeFromNib binds the password control to ConnectionModel.Credentials. It also starts
 * observing the host mode, and each change is pushed into the KVO-exposed IsCustomUrl flag. The
 * BrowseSecret action first takes an email and password, either from the user-wide My Account
 * settings or from this connection. It passes them to BitwardenManager, then shows an entry picker
 * and writes the chosen entry's name and id back into the credentials.
 */
namespace Daldevel.RemoteDesktopManager
{
	using System;
	using AppKit;
	using Client;
	using Client.Controls;
	using Client.Scaffolds;
	using Foundation;
	using System.Linq;
	using Daldevel.RemoteDesktopManager.Business;
	using PasswordManagerAccess.Bitwarden;
	using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Properties;

    [Register("BitWardenCredentialSettingsViewController")]
    [EditorForTypeDescriptor(typeof(BitwardenCredentialResolverConnectionTypeDescriptor))]
    public class BitWardenCredentialSettingsViewController : BaseSettingsViewController
    {
		// { KVO will require this setter and getter. }

		private bool isCustomUrl;

		/// <summary>
		/// Observers of the exported key are notified only because the setter writes the field
		/// between WillChangeValue and DidChangeValue; assigning the field directly would bypass
		/// them.
		/// </summary>
		[Export("isCustomUrl")]
		private bool IsCustomUrl
		{
			get => this.isCustomUrl;
			set
			{
				WillChangeValue("isCustomUrl");
				this.isCustomUrl = value;
				DidChangeValue("isCustomUrl");
			}
		}

        public BitWardenCredentialSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public BitWardenCredentialSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the nib of the same name from the main bundle as the editor for the given
        /// descriptor.
        /// </summary>
        public BitWardenCredentialSettingsViewController(IConnectionTypeDescriptor descriptor) : 
	        base(descriptor, "BitWardenCredentialSettingsViewController",
				NSBundle.MainBundle)
        {
        }

		public new BitWardenCredentialSettingsView View => (BitWardenCredentialSettingsView)base.View;

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// ContinuouslyUpdatesValue makes every keystroke write BitwardenPassword, not only the
			// end of editing.
			this.passwordTxt.TextField.Bind("value", ConnectionModel.Credentials,
					"BitwardenPassword", new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true });

			this.passwordTxt.ShowToggleButton = true;
			this.passwordTxt.ShowOptionButton = false;

			// Both hidden and editable follow BitwardenShowPassword through the negate
			// transformer, so while that flag is false the control is hidden and read-only, and
			// while it is true it is visible and editable.
			this.passwordTxt.Bind("hidden", ConnectionModel.Credentials,
				"BitwardenShowPassword", new NSObjectExtensions.BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
			this.passwordTxt.Bind("editable", ConnectionModel.Credentials,
				"BitwardenShowPassword", new NSObjectExtensions.BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });

			// { Start observing the host mode to detect changes (official URL versus custom URL). }
			ObservingHandler.StartObserving(ConnectionModel.Credentials, "BitwardenHostMode",
				NSKeyValueObservingOptions.Initial, this.BitwardenHostModeChanged);
		}

		/// <summary>
		/// Runs once right away because of the Initial observing option, then again whenever
		/// BitwardenHostMode changes.
		/// </summary>
		private void BitwardenHostModeChanged()
		{
			// Only the two known host modes set IsCustomUrl; any other value returns and leaves
			// the flag as it was.
			switch (ConnectionModel.Credentials.CurrentBitWardenHostMode.Value)
			{
				case (int)BitwardenHostMode.UseOfficialUrl:
					this.IsCustomUrl = true;
					break;
				case (int)BitwardenHostMode.UseCustomUrl:
					this.IsCustomUrl = false;
					break;
				default:
					return;
			}
		}

		#region Outlets

		private RDMPasswordView passwordField;

		[Outlet]
		private RDMPasswordView passwordTxt
		{
			get => this.passwordField;
			set => this.passwordField = value;
		}

		#endregion

		#region BrowseSecret (action)

		/// <summary>
		/// Each user cancel stops silently: an unfilled My Account dialog, an empty prompted
		/// password, or a canceled or empty entry choice. Only a failed BitwardenManager
		/// initialization shows an error.
		/// </summary>
		[Action("BrowseSecret:")]
		private void BrowseSecret(NSObject sender)
		{
			string email;
			string password;

			// The user-wide settings are used only when the connection asks for them and policy
			// does not disable My Account settings.
			if (this.ConnectionModel.Credentials.BitwardenUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings)
			{
				if (string.IsNullOrEmpty(DataSourceManager.UserSettings.BitwardenUsername))
				{
					// { We do not have the settings yet, so show the login dialog from the settings, and confirm the user
					//   filled it. If the user canceled, abort. }

					if (!Kernel.UIService.ShowBitwardenMyAccountSettings())
					{
						return;
					}
				}

				// Read after the optional dialog, so values just entered there are picked up.
				email = DataSourceManager.UserSettings.BitwardenUsername;
				password = DataSourceManager.UserSettings.BitwardenPassword;
			}
			else
			{
				// { Not using My Account settings. }

				email = this.ConnectionModel.Credentials.BitwardenEmail;
				password = this.ConnectionModel.Credentials.BitwardenPassword;

				// With always-prompt set, the stored password is replaced by what the user types,
				// and a null or empty answer aborts.
				if (this.ConnectionModel.Credentials.BitwardenAlwaysPromptForPassword)
				{
					// { Show it with empty password field. }

					password = Kernel.UIService.ShowLoginPassword(UIResources.gbBitwardenPassword, ImageResources.CredentialBitwardenLarge);
					if (string.IsNullOrEmpty(password))
					{
						return;
					}
				}
			}

			// { Ok, we have either myaccount settings, or the ones for this account. }

			if (!BitwardenManager.Initialize(email, password,
				    ConnectionModel.Connection.Credentials.BitwardenHostMode == BitwardenHostMode.UseCustomUrl ? this.ConnectionModel.Credentials.BitwardenCustomUrl : string.Empty))
			{
				// Reached when initialization fails. The custom URL was passed only when the
				// connection's host mode is UseCustomUrl, and an empty string otherwise.
				UIManager.ShowErrorMessage(string.Format(MsgResources.UnableToRetrieveXCredentials, BusinessResources.CredentialResolverConnectionType_Bitwarden));
				return;
			}
			
			// { Initialized. }

			var dialogResult = Kernel.UIService.ShowSelectBitwardenEntry();

			// A null selection is handled like a cancel, so the stored account is left unchanged.
			if (dialogResult.Canceled || dialogResult.SelectedAccount == null)
			{
				return;
			}

			Account account = dialogResult.SelectedAccount;
			// Only the entry's name and id are written to the credentials here.
			this.ConnectionModel.Credentials.BitwardenAccountName = account.Name;
			this.ConnectionModel.Credentials.BitwardenAccountId = account.Id;
		}

		#endregion

        /// <summary>
        /// Disposes the password outlet and clears it, so later reads of passwordTxt return null.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (this.passwordTxt != null)
            {
                this.passwordTxt.Dispose();
                this.passwordTxt = null;
            }
        }
    }
}

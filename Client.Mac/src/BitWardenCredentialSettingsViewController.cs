/*
 * Edits the Bitwarden credential settings of a connection and lets the user pick a vault entry.
 * AwakeFromNib binds the password field to the credentials model and hides and disables it when
 * always-prompt is on. It also observes the host mode so IsCustomUrl follows it.
 * BrowseBitWardenSecret gathers an email and password, either from the user's own account settings
 * or from the entry (prompting if required), and initializes BitwardenManager with them. It then
 * shows an entry picker and stores the chosen entry's name and id back into the credentials.
 */
using System;
using AppKit;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using PasswordManagerAccess.Bitwarden;

namespace Daldevel.RemoteDesktopManager
{
	[Register("BitWardenCredentialSettingsViewController")]
	[EditorForTypeDescriptor(typeof(BitwardenCredentialResolverConnectionTypeDescriptor))]
	public class BitWardenCredentialSettingsViewController : BaseSettingsViewController
	{
		public BitWardenCredentialSettingsViewController(IntPtr handle) : base(handle) { }

		[Export ("initWithCoder:")]
		public BitWardenCredentialSettingsViewController(NSCoder coder) : base(coder) { }

		public BitWardenCredentialSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, @"BitWardenCredentialSettingsView", NSBundle.MainBundle) { }
	
		public new BitWardenCredentialSettingsView View => (BitWardenCredentialSettingsView)base.View;
		
		/// <summary>
		/// Exported as "isCustomUrl" for nib bindings. The setter wraps the assignment in
		/// Will/DidChangeValue so bound controls see each change.
		/// </summary>
		[Export("isCustomUrl")]
		private bool IsCustomUrl
		{
			get { return _isCustomUrl; }
			set
			{
				WillChangeValue("isCustomUrl");
				_isCustomUrl = value;
				DidChangeValue("isCustomUrl");
			}
		}
		private bool _isCustomUrl;
		

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// ContinuouslyUpdatesValue pushes every keystroke into bitwardenPassword instead of
			// waiting for editing to end.
			passwordTxt.TextField.Bind("Value", ConnectionModel.Credentials, "bitwardenPassword", new NSObjectExtensions.BindingOptions() { ContinuouslyUpdatesValue = true });
			passwordTxt.ShowToggleButton = true;
			passwordTxt.ShowOptionButton = false;
			
			// The negate transformer inverts the flag: the field is hidden here, and disabled on
			// the next line, whenever bitwardenAlwaysPromptForPassword is true.
			this.passwordTxt.Bind("hidden", ConnectionModel.Credentials, "bitwardenAlwaysPromptForPassword", new NSObjectExtensions.BindingOptions() { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
			this.passwordTxt.Bind("enabled", ConnectionModel.Credentials, "bitwardenAlwaysPromptForPassword", new NSObjectExtensions.BindingOptions() { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });

			// The Initial option runs the handler once at registration, so IsCustomUrl is set from
			// the current host mode before any later change.
			ObservingHandler.StartObserving(ConnectionModel.Credentials, "bitWardenHostMode", NSKeyValueObservingOptions.Initial, () =>
			{
				switch ((BitwardenHostMode)ConnectionModel.Credentials.CurrentBitWardenHostMode.Value)
				{
					case BitwardenHostMode.Default: IsCustomUrl = true; break;
					case BitwardenHostMode.Custom: IsCustomUrl = false; break;
				}
			});
		}
		

		[Outlet]
		private RDMPasswordView passwordTxt { get; set; }

		[Action("BrowseSecret:")]
		private void BrowseBitWardenSecret(NSObject _)
		{
			string email;
			string password;

			// The user's own account settings are used only when the entry opts in and policy does
			// not disable them; otherwise the entry's own email and password apply.
			if (this.ConnectionModel.Credentials.BitwardenUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings)
			{
				// With no saved username, the account settings dialog is shown first; a false
				// return ends the browse with nothing changed.
				if (string.IsNullOrEmpty(DataSourceManager.UserSettings.BitwardenUsername))
				{
					if (!Kernel.UIService.ShowBitwardenMyAccountSettings())
					{
						return;
					}
				}

				email = DataSourceManager.UserSettings.BitwardenUsername;
				password = DataSourceManager.UserSettings.BitwardenPassword;
			}
			else
			{
				email = this.ConnectionModel.Credentials.BitwardenEmail;
				password = this.ConnectionModel.Credentials.BitwardenPassword;

				// The prompted password replaces the stored one. An empty or cancelled prompt ends
				// the browse.
				if (this.ConnectionModel.Credentials.BitwardenAlwaysPromptForPassword)
				{
					password = Kernel.UIService.ShowLoginPassword(UIResources.gbBitwardenPassword, ImageResources.CredentialBitwardenLarge);

					if (string.IsNullOrEmpty(password))
					{
						return;
					}
				}
			}

			// The custom URL is passed only in Custom host mode, otherwise an empty string; this
			// reads the mode from ConnectionModel.Connection.Credentials. A failed initialization
			// shows an error and changes nothing.
			if (!BitwardenManager.Initialize(email, password, (this.ConnectionModel.Connection.Credentials.BitwardenHostMode == BitwardenHostMode.Custom ? this.ConnectionModel.Credentials.BitwardenCustomUrl : string.Empty)))
			{
				UIManager.ShowErrorMessage(string.Format(MsgResources.UnableToRetrieveXCredentials, BusinessResources.CredentialResolverConnectionType_Bitwarden));
				return;
			}

			// A cancelled dialog or a null selection leaves the existing account name and id
			// untouched.
			var account = Kernel.UIService.ShowSelectBitwardenEntry();
			if (account.Canceled || account.SelectedAccount == null)
			{
				return;
			}

			Account AccountInfo = account.SelectedAccount;
			this.ConnectionModel.Credentials.BitwardenAccountName = AccountInfo.Name;
			this.ConnectionModel.Credentials.BitwardenAccountId = AccountInfo.Id;
		}
	}
}

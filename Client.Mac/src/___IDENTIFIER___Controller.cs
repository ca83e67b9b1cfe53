/*
 * Edits the PassPortal credential settings of a connection entry through
 * ConnectionModel.Credentials; PassPortalCredentialSettingsView is an empty registered root view.
 * AwakeFromNib binds the visibility of the two password views to coreGraphicHideSavedCredentials
 * and shows a description of the stored entry. The browse action first checks the host settings.
 * It then collects a user name, password and organization passphrase from the entry, the user's
 * account settings or prompts. Next it lets the user pick an entry and copies six of that entry's
 * fields back into the credentials. OnBeforeOKClick runs CheckValues, which stops at the first
 * missing value, and in password-list mode it then clears the stored pick.
 */
using System;

using Foundation;
using AppKit;
using CoreGraphics;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

using Client;
using Client.Controls;

using DialogResult = System.Windows.Forms.DialogResult;
using D = Daldevel.RemoteDesktopManager.MessageBoxHelper;

namespace Daldevel.RemoteDesktopManager
{
	#region PassPortalCredentialSettingsView

	/// <summary>
	/// Has no behavior of its own; the controller's View property casts its root view to this type.
	/// </summary>
	[Register("PassPortalCredentialSettingsView")]
	public class PassPortalCredentialSettingsView : BaseView
	{
		public PassPortalCredentialSettingsView(IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public PassPortalCredentialSettingsView(NSCoder coder) : base(coder) { }
	}

	#endregion

	#region PassPortalCredentialSettingsViewController

	/// <summary>
	/// Registered with the Objective-C runtime and marked as the editor for
	/// PassPortalCredentialResolverConnectionTypeDescriptor; every value it edits or reads lives on
	/// the inherited ConnectionModel.Credentials.
	/// </summary>
	[Register("PassPortalCredentialSettingsViewController")]
	[EditorForTypeDescriptor(typeof(PassPortalCredentialResolverConnectionTypeDescriptor))]
	public class PassPortalCredentialSettingsViewController : BaseSettingsViewController
	{
		/// <summary>
		/// Backing field for EntryDescription; it is written only through the property, so KVO
		/// notifications are always raised.
		/// </summary>
		private string _entryDescription;

		public PassPortalCredentialSettingsViewController(IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public PassPortalCredentialSettingsViewController(NSCoder coder) : base(coder) { }

		/// <summary>
		/// Loads the "PassPortalCredentialSettings" nib from the main bundle for the given
		/// descriptor.
		/// </summary>
		public PassPortalCredentialSettingsViewController(IConnectionTypeDescriptor descriptor)
			: base(descriptor, "PassPortalCredentialSettings", NSBundle.MainBundle)
		{
		}

		/// <summary>
		/// Raises KVO change notifications, so bound UI updates whenever UpdateEntryDescription
		/// assigns new text.
		/// </summary>
		[Export("entryDescription")]
		public string EntryDescription
		{
			get { return _entryDescription; }
			set
			{
				this.WillChangeValue("entryDescription");
				this._entryDescription = value;
				this.DidChangeValue("entryDescription");
			}
		}

		public new PassPortalCredentialSettingsView View
		{
			get
			{
				return (PassPortalCredentialSettingsView) base.View;
			}
		}

		/// <summary>
		/// Login page passed to the entry picker. For AzureGateway with endpoint E it is
		/// E/RDMPassPortal/LoginPage?RDMClient=true. For CustomUrl it is the stored URL exactly as
		/// typed. For any other host mode it is an empty string.
		/// </summary>
		private string StandardPassPortalUrl
		{
			get
			{
				switch (ConnectionModel.Credentials.CredentialsConnection.PassPortalHostMode)
				{
					case PassPortalHostMode.AzureGateway:
						return String.Format(@"{0}/RDMPassPortal/LoginPage?RDMClient=true", ConnectionModel.Credentials.PassPortalEndPoint);
					case PassPortalHostMode.CustomUrl:
						return ConnectionModel.Credentials.PassPortalUrl;
				}

				return string.Empty;
			}
		}

		public override void AwakeFromNib()
		{
            base.AwakeFromNib();

			pvPassword.ShowOptionButton = false;
			pvPassword.ShowToggleButton = true;
			// While coreGraphicHideSavedCredentials is true, both the view and its text field are
			// hidden, and the negating transformer disables the field at the same time.
			pvPassword.TextField.Bind(new NSString("hidden"), this, "coreGraphicHideSavedCredentials", ObjectHelper.NSDictionaryEmpty);
			pvPassword.Bind(new NSString("hidden"), this, "coreGraphicHideSavedCredentials", ObjectHelper.NSDictionaryEmpty);
			pvPassword.TextField.Bind(new NSString("enabled"), this, "coreGraphicHideSavedCredentials", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));

			// The organization passphrase view gets the same toggle button and the same hidden and
			// enabled bindings to coreGraphicHideSavedCredentials.
			pvOrganizationPassphrase.ShowOptionButton = false;
			pvOrganizationPassphrase.ShowToggleButton = true;
			pvOrganizationPassphrase.TextField.Bind(new NSString("hidden"), this, "coreGraphicHideSavedCredentials", ObjectHelper.NSDictionaryEmpty);
			pvOrganizationPassphrase.Bind(new NSString("hidden"), this, "coreGraphicHideSavedCredentials", ObjectHelper.NSDictionaryEmpty);
			pvOrganizationPassphrase.Bind(new NSString("enabled"), this, "coreGraphicHideSavedCredentials", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));


			// Shows the description of the entry already stored in the credentials as soon as the
			// view loads.
			UpdateEntryDescription();
		}

		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			// CheckValues shows its own error, so a false result only keeps the dialog open.
			if (CheckValues())
			{

				// In password-list mode, the six stored selection fields are cleared on every
				// accepted OK, so no earlier pick is saved with the entry.
				if (ConnectionModel.Credentials.PassPortalPromptWithPasswordList)
				{
					this.ConnectionModel.Credentials.PassPortalPasswordClientID = string.Empty;
					this.ConnectionModel.Credentials.PassPortalPasswordClientName = string.Empty;
					this.ConnectionModel.Credentials.PassPortalPasswordID = string.Empty;
					this.ConnectionModel.Credentials.PassPortalPasswordDescription = string.Empty;
					this.ConnectionModel.Credentials.PassPortalPasswordCredentialName = string.Empty;
					this.ConnectionModel.Credentials.PassPortalPasswordUserName = string.Empty;
				}
				return true;
			}

			return false;
		}

		/// <summary>
		/// Returns true only when ID, client ID, client name, description and user name are all
		/// null or empty.
		/// </summary>
		private bool IsPasswordNull()
		{
			if (string.IsNullOrEmpty(this.ConnectionModel.Credentials.PassPortalPasswordID))
				if (string.IsNullOrEmpty(this.ConnectionModel.Credentials.PassPortalPasswordClientID))
					if (string.IsNullOrEmpty(this.ConnectionModel.Credentials.PassPortalPasswordClientName))
						if (string.IsNullOrEmpty(this.ConnectionModel.Credentials.PassPortalPasswordDescription))
							if (string.IsNullOrEmpty(this.ConnectionModel.Credentials.PassPortalPasswordUserName))
								return true;

			return false;
		}

		private void UpdateEntryDescription()
		{
			// Fills the four placeholders of the resource format with client name, credential
			// name, user name and description, in that order; null fields leave their slot empty.
			this.EntryDescription = String.Format(MsgResources.ClientNameWCredentialTypeXUsernameYDescriptionZ, this.ConnectionModel.Credentials.PassPortalPasswordClientName, this.ConnectionModel.Credentials.PassPortalPasswordCredentialName, this.ConnectionModel.Credentials.PassPortalPasswordUserName, this.ConnectionModel.Credentials.PassPortalPasswordDescription);
		}

		/// <summary>
		/// Call when the value in the dialog should be validated
		/// </summary>
		/// <returns>Return false to prevent the user to continue</returns>
		private bool CheckValues()
		{
			// Checks run in a fixed order and return at the first failure, so each OK click shows
			// at most one error. User name and password are required only when the entry does not
			// use the account settings.
			if (!this.ConnectionModel.Credentials.PassPortalUseMyAccountSettings)
			{
				if (string.IsNullOrEmpty(this.ConnectionModel.Credentials.PassPortalUsername))
				{
					D.ShowError(MsgResources.TheUserNameIsRequired);
					return false;
				}
			}

			if (!this.ConnectionModel.Credentials.PassPortalUseMyAccountSettings)
			{
				if (string.IsNullOrEmpty(this.ConnectionModel.Credentials.PassPortalPassword))
				{
					D.ShowError(MsgResources.ThePasswordIsRequired);
					return false;
				}
			}

			// A missing passphrase is accepted when the passphrase will be prompted for instead.
			if (string.IsNullOrEmpty(this.ConnectionModel.Credentials.PassPortalOrganizationPassphrase))
			{
				if (!this.ConnectionModel.Credentials.PassPortalPromptForOrganizationPassphrase)
				{
					D.ShowError(MsgResources.TheOrganizationPassphraseIsRequired);
					return false;
				}
			}

			// Likewise, having no stored selection is accepted only in password-list mode.
			if (IsPasswordNull())
			{
				if (!this.ConnectionModel.Credentials.PassPortalPromptWithPasswordList)
				{
					D.ShowError(MsgResources.APasswordMustBeSelected);
					return false;
				}
			}

			// Host modes other than AzureGateway and CustomUrl skip the host checks entirely.
			switch (this.ConnectionModel.Credentials.CredentialsConnection.PassPortalHostMode)
			{
				case PassPortalHostMode.AzureGateway:
					if (string.IsNullOrEmpty(this.ConnectionModel.Credentials.PassPortalEndPoint))
					{
						D.ShowError(MsgResources.TheEndpointIsRequired);
						return false;
					}
					break;
				case PassPortalHostMode.CustomUrl:
					if (string.IsNullOrEmpty(ConnectionModel.Credentials.PassPortalUrl))
					{
						D.ShowError(MsgResources.TheUrlIsRequired);
						return false;
					}

					if (!ConnectionModel.Credentials.PassPortalUrl.ToLowerInvariant().StartsWith("https://"))
						if (!ConnectionModel.Credentials.PassPortalUrl.ToLowerInvariant().StartsWith("http://"))
							if (D.ShowQuestion(MsgResources.TheUrlDoesntStartWithHttpOrHttpsDoYouWantToContinue, false) != DialogResult.Yes)
								return false;
					break;
			}

			return true;
		}

		#region Actions

		/// <summary>
		/// Both views are used without null checks in AwakeFromNib, so the nib must connect them.
		/// </summary>
		[Outlet] private RDMPasswordView pvPassword { get; set; }
		[Outlet] private RDMPasswordView pvOrganizationPassphrase { get; set; }

		[Action("butBrowseClick:")]
		private void OnButBrowseClick(NSObject sender)
		{
			// Same host checks and messages as CheckValues; any failure ends the action before
			// credentials are gathered or any prompt is shown.
			switch (this.ConnectionModel.Credentials.CredentialsConnection.PassPortalHostMode)
			{
				case PassPortalHostMode.AzureGateway:

					if (string.IsNullOrEmpty(this.ConnectionModel.Credentials.PassPortalEndPoint))
					{
						D.ShowError(MsgResources.TheEndpointIsRequired);
						return;
					}
					break;
				case PassPortalHostMode.CustomUrl:

					if (string.IsNullOrEmpty(ConnectionModel.Credentials.PassPortalUrl))
					{
						D.ShowError(MsgResources.TheUrlIsRequired);
						return;
					}

					if (!ConnectionModel.Credentials.PassPortalUrl.ToLowerInvariant().StartsWith("https://"))
						if (!ConnectionModel.Credentials.PassPortalUrl.ToLowerInvariant().StartsWith("http://"))
							if (D.ShowQuestion(MsgResources.TheUrlDoesntStartWithHttpOrHttpsDoYouWantToContinue, false) != DialogResult.Yes)
								return;
					break;
			}

			string useThis;
			string passwordUseThis;
			// Account settings are used only when the entry asks for them and policy allows it; if
			// policy disables them, the entry's own user name and password are used instead.
			if (this.ConnectionModel.Credentials.PassPortalUseMyAccountSettings)
			{
				if (!PolicyManager.Policy.DisableMyAccountSettings)
				{

					// If the stored account user name or password is missing, the account settings
					// sheet is shown first, and Cancel ends the browse. The values are read after
					// the sheet closes, so anything entered there is used.
					if (string.IsNullOrEmpty(DataSourceManager.UserSettings.PassPortalUsername) ||
						string.IsNullOrEmpty(DataSourceManager.UserSettings.PassPortalPassword))
					{

						using (var ctrl = new PassPortalMyAccountSettingsViewController())
						{
							if (DialogHelper.RunSheetForController(ctrl) == DialogResult.Cancel)
								return;
						}
					}
					useThis = DataSourceManager.UserSettings.PassPortalUsername;
					passwordUseThis = DataSourceManager.UserSettings.PassPortalPassword;
				}
				else
				{
					useThis = this.ConnectionModel.Credentials.PassPortalUsername;
					passwordUseThis = this.ConnectionModel.Credentials.PassPortalPassword;
				}
			}
			else
			{
				useThis = this.ConnectionModel.Credentials.PassPortalUsername;
				passwordUseThis = this.ConnectionModel.Credentials.PassPortalPassword;
			}

			string useThisOrganizationPassphrase;
			// A prompted passphrase that comes back null or empty ends the browse with nothing
			// changed.
			if (this.ConnectionModel.Credentials.PassPortalPromptForOrganizationPassphrase)
			{
				useThisOrganizationPassphrase = Kernel.UIService.ShowPassPortalOrganizationPassphrase();
				if (string.IsNullOrEmpty(useThisOrganizationPassphrase))
					return;
			}
			else
			{
				useThisOrganizationPassphrase = this.ConnectionModel.Credentials.PassPortalOrganizationPassphrase;
			}

			// bouncy holds the user's pick. When Canceled is set, the stored credentials are left
			// exactly as they were.
			var bouncy = Kernel.UIService.ShowSelectPassPortalEntry(this.StandardPassPortalUrl, useThis, passwordUseThis, useThisOrganizationPassphrase, null, null);

			if (bouncy.Canceled)
				return;

			// Copies six fields of the picked entry, then refreshes EntryDescription so bound UI
			// shows the new pick.
			this.ConnectionModel.Credentials.PassPortalPasswordClientID = bouncy.ClientID;
			this.ConnectionModel.Credentials.PassPortalPasswordClientName = bouncy.ClientName;
			this.ConnectionModel.Credentials.PassPortalPasswordID = bouncy.ID;
			this.ConnectionModel.Credentials.PassPortalPasswordDescription = bouncy.Description;
			this.ConnectionModel.Credentials.PassPortalPasswordUserName = bouncy.Username;
			this.ConnectionModel.Credentials.PassPortalPasswordCredentialName = bouncy.CredentialName;

			this.UpdateEntryDescription();
		}

		/// <summary>
		/// Disposes and nulls both password outlets behind null checks, so repeated calls do
		/// nothing.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if (pvPassword != null)
			{
				pvPassword.Dispose();
				pvPassword = null;
			}
			if (pvOrganizationPassphrase != null)
			{
				pvOrganizationPassphrase.Dispose();
				pvOrganizationPassphrase = null;
			}
		}

		#endregion
	}

	#endregion
}

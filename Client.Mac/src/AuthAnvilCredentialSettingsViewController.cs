/*
 * Edits the AuthAnvil password-server credential of a connection on macOS, mostly through Cocoa
 * bindings set up in AwakeFromNib. Those bindings link four password views to the connection
 * model's credentials and to key-value observable properties that the controller exports. The
 * useMyAccountSettings flag decides whether the per-connection fields are editable or whether
 * read-only values from the user settings are shown instead. Before the dialog closes or
 * credentials are browsed, CheckAuthAnvilCredentionals validates the fields.
 * CopyCredentialEntryViewParametersToPasswordServerEntryModel then copies them into a target
 * credentials model, writing fixed defaults in place of per-connection values when account
 * settings are on.
 */
using System;
using System.Linq;

using Foundation;
using AppKit;
using ObjCRuntime;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
using Client.Controls;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
	[EditorForTypeDescriptor(typeof(AuthAnvilPasswordServerCredentialResolverConnectionTypeDescriptor))]
	[Foundation.Register("AuthAnvilCredentialSettingsViewController")]
	public class AuthAnvilCredentialSettingsViewController : BaseSettingsViewController
	{
		#region Ctor / Finalizer / Dispose
		/// <summary>
		/// Used by the Objective-C runtime when it wraps an existing native instance.
		/// </summary>
		public AuthAnvilCredentialSettingsViewController(nint handle) : base (handle)
		{
		}

		/// <summary>
		/// Called when the controller is unarchived from a nib.
		/// </summary>
		[Export("initWithCoder:")]
		public AuthAnvilCredentialSettingsViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Loads the AuthAnvilCredentialSettingsView nib from the main bundle; the descriptor is
		/// handed to the base class.
		/// </summary>
		public AuthAnvilCredentialSettingsViewController(Daldevel.RemoteDesktopManager.Business.IConnectionTypeDescriptor descriptor) : base(descriptor, "AuthAnvilCredentialSettingsView", NSBundle.MainBundle)
		{
			
		}

		/// <summary>
		/// Disposes each of the four password-view outlets and sets it to null, so later null
		/// checks see it as gone rather than reaching a released native object.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (pvPassword != null)
			{
				pvPassword.Dispose();
				pvPassword = null;
			}

			if (pvPrivateVaultKey != null)
			{
				pvPrivateVaultKey.Dispose();
				pvPrivateVaultKey = null;
			}

			if (pvMyAccountSettingsPassword != null)
			{
				pvMyAccountSettingsPassword.Dispose();
				pvMyAccountSettingsPassword = null;
			}

			if (pvMyAccountSettingsPrivateVaultKey != null)
			{
				pvMyAccountSettingsPrivateVaultKey.Dispose();
				pvMyAccountSettingsPrivateVaultKey = null;
			}
		}
		#endregion

		#region Properties
		/// <summary>
		/// The two account-settings views only display user-settings values; pvPassword and
		/// pvPrivateVaultKey edit the connection's own credentials.
		/// </summary>
		[Outlet]
		private RDMPasswordView pvMyAccountSettingsPassword { get; set; }

		[Outlet]
		private RDMPasswordView pvMyAccountSettingsPrivateVaultKey { get; set; }

		[Outlet]
		private RDMPasswordView pvPassword { get; set; }

		[Outlet]
		private RDMPasswordView pvPrivateVaultKey { get; set; }

		/// <summary>
		/// Exported for key-value coding so the bindings in AwakeFromNib can enable or disable
		/// controls from it.
		/// </summary>
		[Export("useMyAccountSettings")]
		public bool UseMyAccountSettings
		{
			get
			{
				return _useMyAccountSettings;
			}
			set
			{
				// Change notices for privateVaultKeyControlsEnabled are sent here too, because
				// that key is computed from this flag and has no stored value of its own; the
				// pairs nest so observers see both keys change together.
				this.WillChangeValue("useMyAccountSettings");
				this.WillChangeValue("privateVaultKeyControlsEnabled");
				_useMyAccountSettings = value;
				this.DidChangeValue("privateVaultKeyControlsEnabled");
				this.DidChangeValue("useMyAccountSettings");				
			}
		}
		/// <summary>
		/// Starts false; AwakeFromNib sets the real value from the saved username once the bindings
		/// exist.
		/// </summary>
		private bool _useMyAccountSettings = false;

		/// <summary>
		/// The private vault key field is editable only when account defaults are not in use and
		/// the key is switched on; the key's flag is observed through the key path below.
		/// </summary>
		[Export("privateVaultKeyControlsEnabled")]
		private bool PrivateVaultKeyControlsEnabled => !_useMyAccountSettings && ConnectionModel.Credentials.AuthAnvilPrivateVaultKeyEnabled;

		/// <summary>
		/// Cocoa finds this method by naming convention and re-evaluates
		/// privateVaultKeyControlsEnabled whenever the credentials' authAnvilPrivateVaultKeyEnabled
		/// changes; changes to useMyAccountSettings are covered by that setter's explicit notices.
		/// </summary>
		[Export("keyPathsForValuesAffectingPrivateVaultKeyControlsEnabled")]
		private static NSSet KeyPathsForValuesAffectingPrivateVaultKeyControlsEnabled()
		{
			return new NSSet((NSString)"connectionModel.credentials.authAnvilPrivateVaultKeyEnabled");
		}
		#endregion
		
		/// <summary>
		/// Casts the base view to its concrete type; the cast throws if the loaded view is of
		/// another type.
		/// </summary>
		public new AuthAnvilCredentialSettingsView View
		{
			get { return (AuthAnvilCredentialSettingsView)base.View; }
		}

		#region Exposed Properties
		/// <summary>
		/// Returns the list-mode entry whose Value equals the user settings' current list mode, or
		/// null when no entry matches.
		/// </summary>
		[Export("myAccountSettingsMode")]
		private EnumValueModel MyAccountSettingsMode
		{
			get 
			{
				return Kernel.DataSourceService.UserSettings.AuthAnvilListModes.ToManagedArray().FirstOrDefault(x => x.Value == (long)Kernel.DataSourceService.UserSettings.AuthAnvilPasswordServerListMode);
			}
		}
		
		/// <summary>
		/// These read-only values come straight from the user settings on each access and send no
		/// change notices of their own.
		/// </summary>
		[Export("myAccountSettingsOrganizationID")]
		private int MyAccountSettingsOrganizationID
		{
			get
			{
				return Kernel.DataSourceService.UserSettings.AuthAnvilPasswordServerOrganizationID;
			}
		}

		[Export("myAccountSettingsPassword")]
		private string MyAccountSettingsPassword
		{
			get
			{
				return Kernel.DataSourceService.UserSettings.AuthAnvilPasswordServerPassword;
			}
		}

		[Export("myAccountSettingsPrivateVaultKey")]
		private string MyAccountSettingsPrivateVaultKey
		{
			get
			{
				return Kernel.DataSourceService.UserSettings.AuthAnvilPasswordServerPrivateVaultKey;
			}
		}

		[Export("myAccountSettingsUserName")]
		private string MyAccountSettingsUserName
		{
			get
			{
				return Kernel.DataSourceService.UserSettings.AuthAnvilPasswordServerUsername;
			}
		}
		#endregion
		
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// The account-settings fields only display values: text editing is off, the option
			// button is hidden and the toggle button is shown, while their secure state follows
			// the connection model.
			pvMyAccountSettingsPassword.TextField.Enabled = false;
			pvMyAccountSettingsPassword.ShowOptionButton = false;
			pvMyAccountSettingsPassword.ShowToggleButton = true;
			pvMyAccountSettingsPassword.TextField.Bind("value", this, "myAccountSettingsPassword", null);
			pvMyAccountSettingsPassword.Bind("secure", ConnectionModel, "secure", null);

			pvMyAccountSettingsPrivateVaultKey.TextField.Enabled = false;
			pvMyAccountSettingsPrivateVaultKey.ShowOptionButton = false;
			pvMyAccountSettingsPrivateVaultKey.ShowToggleButton = true;
			pvMyAccountSettingsPrivateVaultKey.TextField.Bind("value", this, "myAccountSettingsPrivateVaultKey", null);
			pvMyAccountSettingsPrivateVaultKey.Bind("secure", ConnectionModel, "secure", null);


			pvPassword.ShowOptionButton = true;
			pvPassword.ShowToggleButton = true;
			pvPassword.Bind("secure", ConnectionModel, "secure", null);
			pvPassword.TextField.Bind("value", ConnectionModel.Credentials, "authAnvilDaldevelServerPassword", null);
			// The NSNegateBoolean transformer makes the password view enabled only while account
			// settings are off.
			pvPassword.Bind("enabled", this, "useMyAccountSettings", Foundation.NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
			pvPassword.ToggleStateField.Bind("enabled", this, "useMyAccountSettings", null);
			pvPassword.OptionButton.Bind("enabled", this, "useMyAccountSettings", null);
			pvPassword.Bind("toggleState", ConnectionModel, "secure", null);

			pvPrivateVaultKey.ShowOptionButton = true;
			pvPrivateVaultKey.ShowToggleButton = true;
			pvPrivateVaultKey.Bind("secure", ConnectionModel, "secure", null);
			pvPrivateVaultKey.TextField.Bind("value", ConnectionModel.Credentials, "authAnvilDaldevelServerPrivateVaultKey", null);
			// One "enabled" binding on the combined key: a second "enabled" binding would replace
			// this one, and the password view, not a control, has no "enabled2" binding.
			pvPrivateVaultKey.Bind("enabled", this, "privateVaultKeyControlsEnabled", null);
			// Writing authAnvilPrivateVaultKeyEnabled through this toggle also re-evaluates the
			// combined enabled state bound above, via the dependent key path.
			pvPrivateVaultKey.ToggleStateField.Bind("enabled", this, "useMyAccountSettings", null);
			pvPrivateVaultKey.ToggleStateField.Bind("value", ConnectionModel.Credentials, "authAnvilPrivateVaultKeyEnabled", null);
			pvPrivateVaultKey.OptionButton.Bind("enabled", this, "useMyAccountSettings", null);

			// Account settings are assumed when the connection has no username of its own; a null
			// or empty username turns the flag on and disables the per-connection fields. This
			// runs after the bindings, so the setter's notices reach them.
			UseMyAccountSettings = String.IsNullOrEmpty(ConnectionModel.Credentials.AuthAnvilPasswordServerUsername);
		}

		
		/// <summary>
		/// OK goes through only after the base checks and full validation, including the credential
		/// GUID. The copy then writes back into the connection's own credentials, so with account
		/// settings on, its username, password, key and organization are reset to the defaults.
		/// </summary>
		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

			if (!CheckAuthAnvilCredentionals(false))
			{
				return false;
			}

			CopyCredentialEntryViewParametersToPasswordServerEntryModel(ConnectionModel.Credentials);
			
			return true;
		}

		/// <summary>
		/// Checks run in a fixed order and stop at the first failure, after its error is shown. The
		/// server URL is skipped with account settings on. Username, password and, if enabled, the
		/// private vault key are checked only with account settings off. With checkForGuid true it
		/// returns before the last step; otherwise a credential GUID is required unless
		/// PromptForCredential is set.
		/// </summary>
		private bool CheckAuthAnvilCredentionals(bool checkForGuid = false)
		{
			if (string.IsNullOrEmpty(ConnectionModel.Credentials.AuthAnvilPasswordServerWebUrl))
			{
				if (!UseMyAccountSettings) 
				{
					bool v = Kernel.UIService.ShowErrorMessage(MsgResources.TheServerUrlIsRequired, false);
					return false;
				}
			}

			// The certificate path is required in both modes, and the copy routine carries it over
			// in both.
			if (string.IsNullOrEmpty(ConnectionModel.Credentials.AuthAnvilPasswordServerCertificatePathMac))
			{
				Kernel.UIService.ShowErrorMessage(MsgResources.TheCertificateFilePathIsRequired, false);
				return false;
			}

			if (!UseMyAccountSettings) 
			{
				if (string.IsNullOrEmpty(ConnectionModel.Credentials.AuthAnvilPasswordServerUsername))
				{
						bool ko = Kernel.UIService.ShowErrorMessage(MsgResources.TheUserNameIsRequired, false);
					
					
					return false;
				}
			}

			if (!UseMyAccountSettings) 
			{
				if (string.IsNullOrEmpty(ConnectionModel.Credentials.AuthAnvilPasswordServerPassword))
				{						
					bool kw = Kernel.UIService.ShowErrorMessage(MsgResources.ThePasswordIsRequired, false);
					return false;
				}
			}

			if (!UseMyAccountSettings) 
			{
				if(ConnectionModel.Credentials.AuthAnvilPrivateVaultKeyEnabled)
				{
					if (string.IsNullOrEmpty(ConnectionModel.Credentials.AuthAnvilPasswordServerPrivateVaultKey))
					{
						Kernel.UIService.ShowErrorMessage(MsgResources.PrivateVaultKeyIsRequired, false);
						return false;
					}
				}
			}

			if (checkForGuid)
			{
				return true;
			}

			if (!ConnectionModel.Credentials.PromptForCredential)
			{
				if (string.IsNullOrEmpty(ConnectionModel.Credentials.AuthAnvilPasswordServerPasswordGuid))
				{
					bool ll = Kernel.UIService.ShowErrorMessage(MsgResources.CredentialIsRequired, false);
					
					
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Opens a file panel filtered for certificates; the chosen path arrives in
		/// CallingCloseCallBack2.
		/// </summary>
		[Action("butBrowseCertificatesClick:")]
		private void butBrowseCertificatesClick(NSObject sender)
		{
			Kernel.UIService.ShowOpenPanel(FilterConsts.CERTIFICATE_FILTER, false, CallingCloseCallBack2, false, true);
		}

		private void CallingCloseCallBack2(string[] files)
		{
			// A null or empty selection leaves the stored certificate path unchanged; otherwise
			// only the first file is used.
			if ((files == null) || (files.Length == 0))
			{
				return;
			}

			ConnectionModel.Credentials.AuthAnvilPasswordServerCertificatePathMac = files[0];
		}

		[Action("butBrowseCredentialsClick:")]
		private void butBrowseCredentialsClick(NSObject sender)
		{
			// Skips the GUID requirement, since the GUID is what the sheet selects.
			if (!CheckAuthAnvilCredentionals(true))
			{
				return;
			}

			CredentialsConnection c = new Business.CredentialsConnection();
			
			CredentialsConnectionModel m = new CredentialsConnectionModel(c);

			// The fresh model wraps c, and c is the connection handed to the selection sheet.
			CopyCredentialEntryViewParametersToPasswordServerEntryModel(m);
			
			SelectAuthAnvilPasswordServerEntryViewController selectPasswordServerEntryViewController = new SelectAuthAnvilPasswordServerEntryViewController(c);
			
			// Only an OK result writes the chosen entry's name and GUID back; any other result
			// leaves them unchanged.
			if (DialogHelper.RunSheetForController(selectPasswordServerEntryViewController)==System.Windows.Forms.DialogResult.OK)
			{
				ConnectionModel.Credentials.AuthAnvilPasswordServerCredentialName = selectPasswordServerEntryViewController.PasswordName;
				ConnectionModel.Credentials.AuthAnvilPasswordServerPasswordGuid = selectPasswordServerEntryViewController.PasswordGuid;
			}
		}

		[Action("butRefreshCredentialsClick:")]
		private void butRefreshCredentialsClick(NSObject sender)
		{
			// Runs full validation, including the GUID requirement, then returns early if the
			// stored GUID does not parse.
			if (!CheckAuthAnvilCredentionals())
			{
				return;
			}

			Guid guid;

			if (!Guid.TryParse(ConnectionModel.Credentials.AuthAnvilPasswordServerPasswordGuid, out guid))
			{
				return;
			}

			Client.Scaffolds.CredentialsConnectionModel tempEntry = new Client.Scaffolds.CredentialsConnectionModel(new Business.CredentialsConnection());
			
			CopyCredentialEntryViewParametersToPasswordServerEntryModel(tempEntry);
		}

		/// <summary>
		/// Does nothing for a null target. The URL and certificate path are copied in both modes.
		/// With account settings on, organization 1, an empty username, password and key, and the
		/// Personal list mode are written instead. With them off, the connection's values are
		/// copied, and AuthAnvilListModeValue must hold a value for the cast.
		/// </summary>
		void CopyCredentialEntryViewParametersToPasswordServerEntryModel(Client.Scaffolds.CredentialsConnectionModel target)
		{
			if (target == null)
			{
				return;
			}

			target.AuthAnvilPasswordServerWebUrl = ConnectionModel.Credentials.AuthAnvilPasswordServerWebUrl;
			target.AuthAnvilPasswordServerCertificatePathMac = ConnectionModel.Credentials.AuthAnvilPasswordServerCertificatePathMac;

			target.UseMyAccountSettings = UseMyAccountSettings;

			if (!target.UseMyAccountSettings)
			{
				target.AuthAnvilPasswordServerOrganizationID = ConnectionModel.Credentials.AuthAnvilPasswordServerOrganizationID;
				target.AuthAnvilPasswordServerUsername = ConnectionModel.Credentials.AuthAnvilPasswordServerUsername;
				target.AuthAnvilPasswordServerPassword = ConnectionModel.Credentials.AuthAnvilPasswordServerPassword;
				target.SetAuthAnvilListMode((AuthAnvilPasswordServerListMode)ConnectionModel.Credentials.AuthAnvilListModeValue.Value);
				// The key is copied only when enabled; for example, a disabled key that holds text
				// still gives an empty string.
				target.AuthAnvilPasswordServerPrivateVaultKey = ConnectionModel.Credentials.AuthAnvilPrivateVaultKeyEnabled ? ConnectionModel.Credentials.AuthAnvilPasswordServerPrivateVaultKey : string.Empty;
			}
			else
			{
				target.AuthAnvilPasswordServerOrganizationID = 1;
				target.AuthAnvilPasswordServerUsername = "";
				target.AuthAnvilPasswordServerPassword = "";
				target.AuthAnvilPasswordServerPrivateVaultKey = "";
				target.SetAuthAnvilListMode(AuthAnvilPasswordServerListMode.Personal);
			}

			target.PromptForCredential = ConnectionModel.Credentials.PromptForCredential;
			target.AuthAnvilPasswordServerCredentialName = ConnectionModel.Credentials.AuthAnvilPasswordServerCredentialName;
			target.AuthAnvilPasswordServerPasswordGuid = ConnectionModel.Credentials.AuthAnvilPasswordServerPasswordGuid;

			// PromptForCredential takes precedence over a stored entry: the name and GUID copied
			// above are cleared to null, so a prompting target never keeps a selected entry.
			if (target.PromptForCredential)
			{
				target.AuthAnvilPasswordServerCredentialName = null;
				target.AuthAnvilPasswordServerPasswordGuid = null;
			}
		}

		[Action("butValidateCredentialClick:")]
		private void butValidateCredentialClick(NSObject sender)
		{
			Guid guid;
			// An unparsable or missing GUID falls back to Guid.Empty; unlike the other buttons, no
			// validation runs first.
			if (!Guid.TryParse(ConnectionModel.Credentials.AuthAnvilPasswordServerPasswordGuid, out guid))
			{
				guid = Guid.Empty;
			}

			Client.Scaffolds.CredentialsConnectionModel tempEntry = new Client.Scaffolds.CredentialsConnectionModel(new Business.CredentialsConnection());
			
			CopyCredentialEntryViewParametersToPasswordServerEntryModel(tempEntry);
		}
	}
}

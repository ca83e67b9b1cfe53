/*
 * Edits the settings of a credential entry that resolves through OnePassword, in three modes:
 * Local, Database and WebHost. AwakeFromNib binds the password and secret-key fields to
 * ConnectionModel.Credentials and uses key-value observing to keep the host-mode tab view in step
 * with OnePasswordWebHostMode, so ConnectionModel must already be set when the nib wakes. The
 * three browse actions fill credential fields by picking an .opvault file, an entry from a local
 * keychain, or an account and vault from a web session. OnBeforeOKClick then validates and blanks
 * the fields the chosen mode does not use before the dialog accepts.
 */
using System;
using System.Linq;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using OnePasswordManagement;
using Daldevel.Utils.Mac;
using Client;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
    [Client.EditorForTypeDescriptorAttribute(typeof(Daldevel.RemoteDesktopManager.Business.OnePasswordCredentialResolverConnectionTypeDescriptor))]
	[Register ("OnePasswordCredentialSettingsViewController")]
	public class OnePasswordCredentialSettingsViewController : BaseSettingsViewController
	{
		#region Constructors

		// Called when created from unmanaged code
		public OnePasswordCredentialSettingsViewController (IntPtr handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public OnePasswordCredentialSettingsViewController (NSCoder coder) : base (coder)
		{
		}
		
		// Call to load from the XIB/NIB file
		public OnePasswordCredentialSettingsViewController (Daldevel.RemoteDesktopManager.Business.IConnectionTypeDescriptor descriptor) : base (descriptor, "OnePasswordCredentialSettingsView", NSBundle.MainBundle)
		{
			
		}

        /// <summary>
        /// Exported under the key path "isDevelopment" so that a binding in AwakeFromNib can
        /// observe it even though it is private; it reports whether the current machine is a
        /// development computer.
        /// </summary>
        [Export("isDevelopment")]
        private bool IsDevelopment
        {
            get { return Kernel.SystemService.IsDevelopmentComputer; }
		}

		#endregion

		/// <summary>
		/// Typed accessor over the base view; the cast throws if the nib's root view is not an
		/// OnePasswordCredentialSettingsView.
		/// </summary>
		public new OnePasswordCredentialSettingsView View
		{
			get { return (OnePasswordCredentialSettingsView)base.View; }
		}

		/// <summary>
		/// Outlets connected from the nib; they are null until the nib loads, and
		/// ReleaseDesignerOutlets disposes and clears them.
		/// </summary>
		[Outlet]
		private RDMPasswordView pvPassword { get; set; }

		[Outlet]
		private RDMPasswordView pvSecretKey { get; set; }

		[Outlet]
		private RDMPasswordView pvWebPassword { get; set; }

		[Outlet]
		private NSTabView tvHostMode { get; set; }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // The database and web password fields show both the option and the toggle buttons,
            // while the secret key field below gets only the toggle.
            pvPassword.ShowOptionButton = true;
            pvPassword.ShowToggleButton = true;

            pvWebPassword.ShowOptionButton = true;
            pvWebPassword.ShowToggleButton = true;

            pvSecretKey.ShowOptionButton = false;
            pvSecretKey.ShowToggleButton = true;

            // ContinuouslyUpdatesValue pushes every keystroke into the credentials rather than
            // waiting for editing to end, so OnBeforeOKClick sees the current text even if the
            // field still has focus.
            this.pvPassword.TextField.Bind("StringValue", this.ConnectionModel.Credentials, "OnePasswordDatabasePassword", new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true });
            // The database password text can only be edited while the entry is new.
            this.pvPassword.TextField.Bind("Editable", this, "IsNew", null);

            // The negate transformer enables the field only when OnePasswordUseMyAccountSettings
            // is false, that is, when the connection keeps its own credentials; the web password
            // and secret key fields use the same rule.
            this.pvPassword.Bind("Enabled", this.ConnectionModel.Credentials, "OnePasswordUseMyAccountSettings", new NSObjectExtensions.BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
            this.pvPassword.Bind("Hidden", this, "isDevelopment", null);
            this.pvPassword.Bind("hidden", this.ConnectionModel, "hidden", null);

            // The web password field edits the same OnePasswordDatabasePassword property as
            // pvPassword, but without continuous updates, so its value is committed only when
            // editing ends.
            this.pvWebPassword.TextField.Bind("StringValue", this.ConnectionModel.Credentials, "OnePasswordDatabasePassword", null);
            this.pvWebPassword.TextField.Bind("Enabled", this.ConnectionModel.Credentials, "OnePasswordUseMyAccountSettings", new NSObjectExtensions.BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
            // The web password field is hidden while the user is always prompted for the
            // password.
            this.pvWebPassword.TextField.Bind("Hidden", this.ConnectionModel.Credentials, "OnePasswordAlwaysPromptForPassword", null);

            this.pvSecretKey.TextField.Bind("StringValue", this.ConnectionModel.Credentials, "OnePasswordSecretKey", new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true });
            this.pvSecretKey.TextField.Bind("Enabled", this.ConnectionModel.Credentials, "OnePasswordUseMyAccountSettings", new NSObjectExtensions.BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });

            // New entries start in WebHost mode; existing entries keep the mode they were saved
            // with.
            if (IsNew)
            {
                ConnectionModel.Credentials.SetOnePasswordMode(OnePasswordModeType.WebHost);
            }

            // Registered with only the New option, the handler runs on later changes to
            // OnePasswordWebHostMode and not at registration, which is why the tab is also
            // selected explicitly below.
            ObservingHandler.StartObserving(
				ConnectionModel.Credentials, 
				"OnePasswordWebHostMode", 
				NSKeyValueObservingOptions.New, 
				(keyPath, ofObject, change) =>
                {
                    // Tab 1 is the custom-host page and tab 0 the default page; any mode other
                    // than Custom selects tab 0.
                    nint selectedIndex = 0;
                    if (ConnectionModel.Connection.Credentials.OnePasswordWebHostMode == OnePasswordWebHostMode.Custom)
                    {
                        selectedIndex = 1;
                    }
                    NSTabViewItem tabViewItem = tvHostMode.Item(selectedIndex);
                    tvHostMode.Select(tabViewItem);
                }
            );

            // Initial selection for the current mode: Default shows tab 0 and any other value
            // shows tab 1.
            NSTabViewItem tabViewItem2 = (ConnectionModel.Connection.Credentials.OnePasswordWebHostMode == OnePasswordWebHostMode.Default) ? tvHostMode.Item(0) : tvHostMode.Item(1);
            tvHostMode.Select(tabViewItem2);
            
		}

		/// <summary>
		/// Returning false keeps the dialog open; otherwise the credentials are normalized to the
		/// selected mode before they are saved.
		/// </summary>
		public override bool OnBeforeOKClick()
		{
			// Base validation runs first, so a failure there leaves every field untouched.
			if (!base.OnBeforeOKClick())
			{
				return false;
			}

            // Only credentials of the OnePassword resolver type are checked and cleaned; any other
            // type is accepted unchanged.
            if (ConnectionModel.Connection.Credentials.CredentialType != CredentialResolverConnectionType.OnePasswordCredentialResolver)
	        {
	            return true;	
	        }

            switch (ConnectionModel.Connection.Credentials.OnePasswordMode)
            {
                // Local mode uses none of the database, entry or vault fields, so all of them are
                // blanked and no value left over from another mode is stored.
                case OnePasswordModeType.Local:
                    ConnectionModel.Connection.Credentials.OnePasswordDatabase = string.Empty;
                    ConnectionModel.Connection.Credentials.OnePasswordDatabasePassword = string.Empty;
                    ConnectionModel.Connection.Credentials.OnePasswordName = string.Empty;
                    ConnectionModel.Connection.Credentials.OnePasswordUuid = string.Empty;
                    ConnectionModel.Connection.Credentials.OnePasswordVaultID = string.Empty;
                    break;

                case OnePasswordModeType.Database:

                    // Both required-field checks apply only outside Edit mode, so an existing
                    // entry can be saved even if these fields are empty.
                    if (this.ConnectionEditMode != ConnectionEditMode.Edit && string.IsNullOrEmpty(ConnectionModel.Credentials.OnePasswordDatabase))
                    {
                        Kernel.UIService.ShowValidationMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.RequiredOnePasswordDatabaseName);
                        return false;
                    }

                    // An entry UUID is required unless the user will be prompted for the
                    // credential at use time.
                    if (this.ConnectionEditMode != ConnectionEditMode.Edit && string.IsNullOrEmpty(ConnectionModel.Credentials.OnePasswordUuid)
                        && !ConnectionModel.Credentials.PromptForCredential)
                    {
                        Kernel.UIService.ShowValidationMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.RequiredOnePasswordEntryName);
                        return false;
                    }

                    // When the password is asked for at every use, any typed database password is
                    // dropped instead of stored.
                    if (ConnectionModel.Credentials.OnePasswordAlwaysPromptForPassword)
                    {
                        ConnectionModel.Credentials.OnePasswordDatabasePassword = string.Empty;
                    }

                    // When prompting for the credential, the entry chosen with the browse button
                    // is dropped as well.
                    if (ConnectionModel.Credentials.PromptForCredential)
                    {
                        ConnectionModel.Credentials.OnePasswordName = string.Empty;
                        ConnectionModel.Credentials.OnePasswordUuid = string.Empty;
                    }

                    // Resets fields shared with other resolver kinds to fixed values; the vault ID
                    // is cleared because only web-host mode fills it.
                    ConnectionModel.Connection.Credentials.LastPassName = string.Empty;
                    ConnectionModel.Connection.Credentials.WebFillerPort = 9999;
                    ConnectionModel.Connection.Credentials.WebBrowserApplication = WebBrowserApplication.Chrome;
                    ConnectionModel.Connection.Credentials.OnePasswordVaultID = string.Empty;

                    break;

                case OnePasswordModeType.WebHost:

                    // A WebHost entry always leaves with a UUID; butBrowseVaultsClick may already
                    // have generated and stored one, and it is kept.
                    if (string.IsNullOrEmpty(ConnectionModel.Connection.Credentials.OnePasswordUuid))
                    {
	                    ConnectionModel.Connection.Credentials.OnePasswordUuid = PasswordManagerAccess.OnePassword.Client.GenerateRandomUuid();
	                }

                    // With prompting enabled, the account picked through butBrowseVaultsClick is
                    // not kept.
                    if (ConnectionModel.Connection.Credentials.PromptForCredential)
                    {
                        ConnectionModel.Connection.Credentials.OnePasswordAccountName = string.Empty;
                        ConnectionModel.Connection.Credentials.OnePasswordAccountId = string.Empty;
                    }

                    // When the user's own account settings are used, the per-connection username,
                    // password and secret key are cleared and the always-prompt flag is turned
                    // off.
                    if (ConnectionModel.Credentials.OnePasswordUseMyAccountSettings)
                    {
                        ConnectionModel.Credentials.OnePasswordUsername = string.Empty;
                        ConnectionModel.Credentials.OnePasswordDatabasePassword = string.Empty;
                        ConnectionModel.Credentials.OnePasswordSecretKey = string.Empty;
                        ConnectionModel.Credentials.OnePasswordAlwaysPromptForPassword = false;
                    }

                    // OnePasswordWebUrl is read only for Custom hosting (see
                    // butBrowseVaultsClick), so Default mode clears it.
                    if (ConnectionModel.Connection.Credentials.OnePasswordWebHostMode == OnePasswordWebHostMode.Default)
                    {
                        ConnectionModel.Credentials.OnePasswordWebUrl = string.Empty;
                    }

                    ConnectionModel.Connection.Credentials.LastPassName = string.Empty;
                    ConnectionModel.Connection.Credentials.WebFillerPort = 9999;
                    ConnectionModel.Connection.Credentials.WebBrowserApplication = WebBrowserApplication.Chrome;

                    break;
            }
			
			return true;
		}

        [Action("butBrowseDatabaseClick:")]
        private void butBrowseDatabaseClick(NSObject sender)
        {
            // Shows an open panel filtered to .opvault files and hands the chosen paths to
            // OnPathSelected.
            DialogHelper.ShowOpenPanel(new string[] { "Database Files (*.opvault)|*.opvault" }, false, OnPathSelected, true, true);
        }

        private void OnPathSelected(string[] paths)
        {
            // A null or empty array leaves the stored database path as it was; otherwise only the
            // first path is used.
            if (Daldevel.Utils.ArrayUtils.IsNullOrEmpty(paths))
            {
                return;
            }

            ConnectionModel.Credentials.OnePasswordDatabase = paths[0];
        }

        [Action("butBrowseKeyItemClick:")]
        private void butBrowseKeyItemClick(NSObject sender)
        {
            var db = ConnectionModel.Credentials.OnePasswordDatabase;
            Keychain kc = null;

            // If the password is asked for every time or none is stored, the keychain is opened
            // with the overload that takes no password; otherwise the stored password is passed
            // along.
            if (ConnectionModel.Credentials.OnePasswordAlwaysPromptForPassword || string.IsNullOrEmpty(ConnectionModel.Credentials.OnePasswordDatabasePassword))
            {
                kc = Kernel.OnePasswordService.GetKeyChain(db);
            }
            else
            {
                kc = Kernel.OnePasswordService.GetKeyChain(db, ConnectionModel.Credentials.OnePasswordDatabasePassword);
            }

            // A null keychain ends the action with no message.
            if (kc == null)
            {
                return;
            }

            var selectOnePasswordEntryResult = Kernel.UIService.ShowSelectOnePasswordEntry(db, kc);

            // Cancelling the selection leaves the stored name and UUID unchanged.
            if (selectOnePasswordEntryResult.Canceled)
            {
                return;
            }

            ConnectionModel.Credentials.OnePasswordName = selectOnePasswordEntryResult.Name;
            ConnectionModel.Credentials.OnePasswordUuid = selectOnePasswordEntryResult.UuId;
        }

        [Action("butBrowseVaultsClick:")]
        private void butBrowseVaultsClick(NSObject sender)
        {
            var username = string.Empty;
            var password = string.Empty;
            var secretKey = string.Empty;

            // When the user's own account settings are used and any of the username, password or
            // secret key is empty, the account settings dialog opens first; if it returns false
            // the action stops. The three values are read only after that dialog, so any edits
            // made there are used.
            if (ConnectionModel.Credentials.OnePasswordUseMyAccountSettings)
            {
                if (String.IsNullOrEmpty(DataSourceManager.UserSettings.OnePasswordUsername) || 
                    String.IsNullOrEmpty(DataSourceManager.UserSettings.OnePasswordPassword) || 
                    String.IsNullOrEmpty(DataSourceManager.UserSettings.OnePasswordSecretKey))
                {
                    if (!Kernel.UIService.ShowOnePasswordMyAccountSettings())
                    {
                        return;
                    }
                }

                username = DataSourceManager.UserSettings.OnePasswordUsername;
	            password = DataSourceManager.UserSettings.OnePasswordPassword;
	            secretKey = DataSourceManager.UserSettings.OnePasswordSecretKey;
            }
            else
            {
                // Otherwise the connection's own username and secret key are used, and the
                // password is either asked for now or taken from the stored database password.
                username = ConnectionModel.Connection.Credentials.OnePasswordUsername;
                secretKey = ConnectionModel.Connection.Credentials.OnePasswordSecretKey;

                if (ConnectionModel.Connection.Credentials.OnePasswordAlwaysPromptForPassword)
                {
                    password = Kernel.UIService.ShowLoginPassword(Daldevel.RemoteDesktopManager.Properties.UIResources.FrmOnePasswordPassword_WizardTitle, ImageResources.CredentialOnePasswordLarge);
                }
                else
                {
                    password = ConnectionModel.Connection.Credentials.OnePasswordDatabasePassword;
	            }
            }

            // The stored endpoint is used for Default hosting, while Custom hosting uses
            // OnePasswordWebUrl instead.
            var endpoint = ConnectionModel.Connection.Credentials.OnePasswordWebEndpoint;
            var uuid = ConnectionModel.Connection.Credentials.OnePasswordUuid;

            // A blank UUID is replaced by a generated one and written back, so the same value is
            // used here and saved by OnBeforeOKClick.
            if (String.IsNullOrWhiteSpace(ConnectionModel.Connection.Credentials.OnePasswordUuid))
            {
                uuid = PasswordManagerAccess.OnePassword.Client.GenerateRandomUuid();
                ConnectionModel.Connection.Credentials.OnePasswordUuid = uuid;
            }

            PasswordManagerAccess.OnePassword.Session session = null;

            switch (ConnectionModel.Connection.Credentials.OnePasswordWebHostMode)
            {
                case OnePasswordWebHostMode.Default:
            {
                    // Initialize returns null when no session can be opened; an error is shown and
                    // nothing is changed.
                    session = OnePasswordManager.Initialize(username, password, secretKey, uuid, endpoint);
                    
                    if (session == null)
                    {
				        Kernel.UIService.ShowErrorMessage(String.Format(Daldevel.RemoteDesktopManager.Properties.MsgResources.UnableToRetrieveXCredentials, Daldevel.RemoteDesktopManager.Properties.BusinessResources.CredentialResolverConnectionType_OnePassword), false);
				        return;
			        }

                    break;
                }

                case OnePasswordWebHostMode.Custom:
                {
                    // Custom hosting cannot continue without a URL, so an error is shown before
                    // any login is attempted.
                    if (String.IsNullOrEmpty(ConnectionModel.Credentials.OnePasswordWebUrl))
                    {
                        Kernel.UIService.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheUrlIsRequired, false);
                        return;
                    }

                    session = OnePasswordManager.Initialize(username, password, secretKey, uuid, ConnectionModel.Credentials.OnePasswordWebUrl);

                    if (session == null)
                    {
                        Kernel.UIService.ShowErrorMessage(String.Format(Daldevel.RemoteDesktopManager.Properties.MsgResources.UnableToRetrieveXCredentials, Daldevel.RemoteDesktopManager.Properties.BusinessResources.CredentialResolverConnectionType_OnePassword), false);
                        return;
                    }
                    
                    break;
                }
            }

            // The picker gets the session just created together with OnePasswordManager.Vaults;
            // cancelling keeps the current account and vault.
            var selectOnePasswordWebEntryResult = Kernel.UIService.ShowSelectOnePasswordWebEntry(OnePasswordManager.Vaults, session);

            if (selectOnePasswordWebEntryResult.Canceled)
            {
                return;
            }

            // The chosen account's name and ID and the vault ID are written to the credentials;
            // OnBeforeOKClick keeps them only in WebHost mode without prompting.
            ConnectionModel.Credentials.OnePasswordAccountName = selectOnePasswordWebEntryResult.Account.Name;
            ConnectionModel.Credentials.OnePasswordAccountId = selectOnePasswordWebEntryResult.Account.Id;
            ConnectionModel.Credentials.OnePasswordVaultID = selectOnePasswordWebEntryResult.VaultID;
        }

		/// <summary>
		/// Disposes each outlet and sets it to null; the null checks make a second call do nothing.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if (pvPassword != null)
			{
				pvPassword.Dispose();
				pvPassword = null;
			}

			if (pvSecretKey != null)
			{
				pvSecretKey.Dispose();
				pvSecretKey = null;
			}

			if (pvWebPassword != null)
			{
				pvWebPassword.Dispose();
				pvWebPassword = null;
			}

			if (tvHostMode != null)
			{
				tvHostMode.Dispose();
				tvHostMode = null;
			}
		}
	}
}

/*
 * Lets the user edit a connection's 1Password credential settings in three modes: a local keychain
 * file with a chosen entry, a web account with a chosen vault, or a default mode that keeps
 * neither. The browse actions write their choices straight into ConnectionModel.Credentials.
 * AwakeFromNib binds the password and secret-key fields to that same model and watches
 * OnePasswordWebHostMode so the host-mode tab follows it. OnBeforeOKClick then checks the fields
 * the chosen mode needs and blanks the fields that mode does not keep before the connection is
 * saved.
 */
using System;
using System.Linq;
using AppKit;
using Foundation;
using OnePasswordManagement;
using PasswordManagerAccess.OnePassword;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Microsoft.Rest;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Register exposes the class to the Objective-C runtime under this name so the nib can create
    /// it.
    /// </summary>
    [Register("OnePasswordCredentialSettingsViewController"), EditorForTypeDescriptor(typeof (OnePasswordCredentialResolverConnectionTypeDescriptor))]
	public class OnePasswordCredentialSettingsViewController : BaseSettingsViewController
    {
        /// <summary>
        /// The keychain format the open panel offers (the resolver refuses .opvault files).
        /// </summary>
        private const string RDM1PasswordKeychainFileType = "agilekeychain";

        /// <summary>
        /// Used by the runtime when it wraps an existing native instance.
        /// </summary>
        public OnePasswordCredentialSettingsViewController(IntPtr handle) : base (handle)
        {
        }

        /// <summary>
        /// Used when the controller is decoded from a nib or storyboard.
        /// </summary>
        [Export("initWithCoder:")]
        public OnePasswordCredentialSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Creates the controller for a descriptor and loads the "TabCredential" nib from the main
        /// bundle.
        /// </summary>
        public OnePasswordCredentialSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "TabCredential", NSBundle.MainBundle)
        {
        }

        [Outlet]
        private RDMPasswordView pvPassword { get; set; }

        [Outlet]
        private RDMPasswordView pvSecretKey { get; set; }

        [Outlet]
        private RDMPasswordView pvWebPassword { get; set; }

        [Outlet]
        private NSTabView tvHostMode { get; set; }

        /// <summary>
        /// Hides the base View with the typed subclass; the cast throws if the loaded view is of
        /// another type.
        /// </summary>
        public new OnePasswordCredentialSettingsView View
        {
            get { return (OnePasswordCredentialSettingsView)base.View; }
        }

        #region IUIAction

        [Action("butBrowseDatabaseClick:")]
        private void butBrowseDatabaseClick(NSObject sender)
        {
            // Only keychain files of this one type can be picked in the panel.
            DialogHelper.ShowOpenPanel(new[] { RDM1PasswordKeychainFileType }, false, selectedFiles =>
            {
                // A cancelled or empty selection leaves the stored database path unchanged.
                if (ArrayUtils.IsNullOrEmpty(selectedFiles))
                {
                    return;
                }
                // Only the first selected path is kept.
                ConnectionModel.Credentials.OnePasswordDatabase = selectedFiles[0];
            }, true, true);
        }

        [Action("butBrowseKeyItemClick:")]
        private void butBrowseKeyItemClick(NSObject sender)
        {
            // Opens the keychain file picked through butBrowseDatabaseClick and lets the user
            // choose one entry in it.
            var database = ConnectionModel.Credentials.OnePasswordDatabase;
            Keychain keyChain = null;
            // The stored password is passed only when one is saved and prompting is off; otherwise
            // the overload without a password is used.
            if (ConnectionModel.Credentials.OnePasswordAlwaysPromptForPassword || string.IsNullOrEmpty(ConnectionModel.Credentials.OnePasswordDatabasePassword))
            {
                keyChain = Kernel.OnePasswordService.GetKeyChain(database);
            }
            else
                keyChain = Kernel.OnePasswordService.GetKeyChain(database, ConnectionModel.Credentials.OnePasswordDatabasePassword);


            // With no keychain there is nothing to pick from, so the stored entry stays as it was.
            if (keyChain == null)
                return;

            var select = Kernel.UIService.ShowSelectOnePasswordEntry(database, keyChain);
            // A cancelled picker leaves the previous name and UUID in place.
            if (select.Canceled)
                return;

            ConnectionModel.Credentials.OnePasswordName = select.Name;
            ConnectionModel.Credentials.OnePasswordUuid = select.UuId;
        }


        [Action("butBrowseVaultsClick:")]
        private void butBrowseVaultsClick(NSObject sender)
        {
            // Collects login details from one of two sources: the user's shared account settings
            // or this connection's own fields.
            string username;
            string sk;
            string pwd;

            if (ConnectionModel.Credentials.OnePasswordUseMyAccountSettings)
            {
                // If any of the three shared values is blank, the user gets the account settings
                // dialog; declining it ends the action before any login is tried.
                if (string.IsNullOrEmpty(DataSourceManager.UserSettings.OnePasswordUsername) || string.IsNullOrEmpty(DataSourceManager.UserSettings.OnePasswordPassword) || string.IsNullOrEmpty(DataSourceManager.UserSettings.OnePasswordSecretKey))
                {
                    if (!Kernel.UIService.ShowOnePasswordMyAccountSettings())
                        return;
                }

                // Read after the dialog so that values entered in it are used.
                username = DataSourceManager.UserSettings.OnePasswordUsername;
                pwd = DataSourceManager.UserSettings.OnePasswordPassword;
                sk = DataSourceManager.UserSettings.OnePasswordSecretKey;
            }
            else
            {
                username = ConnectionModel.Connection.Credentials.OnePasswordUsername;
                sk = ConnectionModel.Connection.Credentials.OnePasswordSecretKey;
                if (ConnectionModel.Connection.Credentials.OnePasswordAlwaysPromptForPassword)
                {
                    // With always-prompt on, the password is asked for on each browse and is not
                    // taken from the model.
                    pwd = Kernel.UIService.ShowLoginPassword(UIResources.FrmOnePasswordPassword_WizardTitle, ImageResources.CredentialOnePasswordLarge);
                } else {
					pwd = ConnectionModel.Connection.Credentials.OnePasswordDatabasePassword;
                }
            }

            var webEndpoint = ConnectionModel.Connection.Credentials.OnePasswordWebEndpoint;
            // The login method follows the same source choice as the username and password.
            var loginMethod = ConnectionModel.Credentials.OnePasswordUseMyAccountSettings ? DataSourceManager.UserSettings.OnePasswordLoginMethod : ConnectionModel.Connection.Credentials.OnePasswordLoginMethod;

            var uuid = ConnectionModel.Connection.Credentials.OnePasswordUuid;
            // A blank or whitespace-only UUID is replaced by a random one and stored on the
            // connection, so later browses and saves reuse that value.
            if (string.IsNullOrWhiteSpace(ConnectionModel.Connection.Credentials.OnePasswordUuid))
            {
                uuid = PasswordManagerAccess.OnePassword.Client.GenerateRandomUuid();
                ConnectionModel.Connection.Credentials.OnePasswordUuid = uuid;
            }

            Session session = null;
            // Predefined mode logs in at the stored web endpoint; Manual mode needs a URL typed by
            // the user and logs in there.
            switch (ConnectionModel.Connection.Credentials.OnePasswordWebHostMode)
            {
                case OnePasswordWebHostMode.Predefined:
                    session = OnePasswordManager.Initialize(username, pwd, sk, uuid, webEndpoint, loginMethod);
                    // A null session means the login failed; the error is shown and nothing in the
                    // model changes.
                    if (session == null)
                    {
                        Kernel.UIService.ShowErrorMessage(string.Format(MsgResources.UnableToRetrieveXCredentials, BusinessResources.CredentialResolverConnectionType_OnePassword), false);
                        return;
                    }

                    break;
                case OnePasswordWebHostMode.Manual:

                    // An empty manual URL is rejected before any login is tried.
                    if (string.IsNullOrEmpty(ConnectionModel.Credentials.OnePasswordWebUrl))
                    {
                        Kernel.UIService.ShowErrorMessage(MsgResources.TheUrlIsRequired, false);
                        return;
                    }

                    session = OnePasswordManager.Initialize(username, pwd, sk, uuid, ConnectionModel.Credentials.OnePasswordWebUrl, loginMethod);

                    if (session == null)
                    {
                        Kernel.UIService.ShowErrorMessage(string.Format(MsgResources.UnableToRetrieveXCredentials, BusinessResources.CredentialResolverConnectionType_OnePassword), false);
                        return;
                    }

                    break;
            }

            // Vaults is read from OnePasswordManager after Initialize has run in either host mode,
            // and the picker uses it together with the session.
            var result = Kernel.UIService.ShowSelectOnePasswordWebEntry(OnePasswordManager.Vaults, session);
            if (!result.Canceled)
            {
                // Account name, account id and vault id are written together, and only when the
                // picker was not cancelled.
                ConnectionModel.Credentials.OnePasswordAccountName = result.Account.Name;
                ConnectionModel.Credentials.OnePasswordAccountId = result.Account.Id;
                ConnectionModel.Credentials.OnePasswordVaultID = result.VaultID;
            }
        }

        #endregion

        /// <summary>
        /// Disposes each outlet and sets it to null; the null checks let a second call pass without
        /// error.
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

        #region Observable properties

        /// <summary>
        /// Exported under the key "isDevelopment" so nib bindings can read it through key-value
        /// coding.
        /// </summary>
        [Export("isDevelopment")]
		private bool IsDevelopment
		{
			get { return Kernel.SystemService.IsDevelopmentComputer; }
		}

		#endregion

		/// <summary>
		/// Outlets are connected by the time this runs, so the password views can be set up here.
		/// </summary>
		public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            pvPassword.ShowOptionButton = true;
            pvPassword.ShowToggleButton = true;
            pvWebPassword.ShowOptionButton = true;
            pvWebPassword.ShowToggleButton = true;
            // The secret key gets only the show/hide toggle, without the option button the
            // password fields have.
            pvSecretKey.ShowOptionButton = false;
            pvSecretKey.ShowToggleButton = true;

            // ContinuouslyUpdatesValue pushes each keystroke into the model instead of waiting
            // until editing ends.
            pvPassword.TextField.Bind(PasswordView.ValueKey, ConnectionModel.Credentials, "OnePasswordDatabasePassword", new NSObjectExtensions.BindingOptions() { ContinuouslyUpdatesValue = true });
            pvPassword.TextField.Bind(PasswordView.ValueKey, this, "PasswordChanged", null);
            // The negate transformer enables the field only while
            // OnePasswordAlwaysPromptForPassword is false.
            pvPassword.Bind(PasswordView.EnabledKey, ConnectionModel.Credentials, "OnePasswordAlwaysPromptForPassword", new NSObjectExtensions.BindingOptions() { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
            pvPassword.Bind(PasswordView.EnabledKey, this, "PasswordEnabled", null);

            pvPassword.Bind(PasswordView.ValueKey, ConnectionModel, "Password", null);

            // The web password field edits the same OnePasswordDatabasePassword property as the
            // keychain password field.
            pvWebPassword.TextField.Bind(PasswordView.ValueKey, ConnectionModel.Credentials, "OnePasswordDatabasePassword", null);
            pvWebPassword.TextField.Bind(PasswordView.EnabledKey, ConnectionModel.Credentials, "OnePasswordAlwaysPromptForPassword", new NSObjectExtensions.BindingOptions() { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
            // Its enabled state is bound to the negation of OnePasswordUseMyAccountSettings,
            // because shared account settings supply the password in that case.
            pvWebPassword.TextField.Bind(PasswordView.EnabledKey, ConnectionModel.Credentials, "OnePasswordUseMyAccountSettings", new NSObjectExtensions.BindingOptions() { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });

            pvSecretKey.TextField.Bind(PasswordView.ValueKey, ConnectionModel.Credentials, "OnePasswordSecretKey", new NSObjectExtensions.BindingOptions() { ContinuouslyUpdatesValue = true });
            // The secret key comes from the shared account settings when they are in use, so the
            // field is bound to the negation of OnePasswordUseMyAccountSettings.
            pvSecretKey.TextField.Bind(PasswordView.EnabledKey, ConnectionModel.Credentials, "OnePasswordUseMyAccountSettings", new NSObjectExtensions.BindingOptions() { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });

            // New connections start in Web mode.
            if (IsNew)
            {
                ConnectionModel.Credentials.SetOnePasswordMode(OnePasswordModeType.Web);
            }

            //Observe properties Value
            ObservingHandler.StartObserving(ConnectionModel.Credentials, "OnePasswordWebHostMode", NSKeyValueObservingOptions.New, ObserveOnePasswordWebHostMode);

            // The observer above reacts only to later changes, so the tab is selected once here
            // from the current value: tab 0 for Predefined, tab 1 otherwise.
            var item = ConnectionModel.Connection.Credentials.OnePasswordWebHostMode == OnePasswordWebHostMode.Predefined ? tvHostMode.Item(0) : tvHostMode.Item(1);
            tvHostMode.Select(item);
        }

		#region Observing

		/// <summary>
		/// Ignores the change details and reads the host mode again from the model, selecting tab 1
		/// for Manual and tab 0 for anything else.
		/// </summary>
		private void ObserveOnePasswordWebHostMode(string path, NSObject obj, NSDictionary chg)
		{
            var item = ConnectionModel.Connection.Credentials.OnePasswordWebHostMode == OnePasswordWebHostMode.Manual ? 1 : 0;
            var selectedItem = tvHostMode.Item(item);
            tvHostMode.Select(selectedItem);
        }


        #endregion

        #region OnBeforeOKClick

        /// <summary>
        /// Returning false keeps the dialog open; base validation runs first and can stop the save
        /// on its own.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            // Other credential types pass without any 1Password fields being checked or cleared.
            if (ConnectionModel.Connection.Credentials.CredentialType != CredentialResolverConnectionType.OnePassword)
            {
                return true;
            }

            switch (ConnectionModel.Connection.Credentials.OnePasswordMode) 
            {
                case OnePasswordModeType.Default:

                    // Default mode keeps no database, password, entry or vault.
                    ConnectionModel.Connection.Credentials.OnePasswordDatabase = string.Empty;
                    ConnectionModel.Connection.Credentials.OnePasswordDatabasePassword = string.Empty;
                    ConnectionModel.Connection.Credentials.OnePasswordName = string.Empty;
                    ConnectionModel.Connection.Credentials.OnePasswordUuid = string.Empty;
                    ConnectionModel.Connection.Credentials.OnePasswordVaultID = string.Empty;

                    break;
                case OnePasswordModeType.Web:

                    // Web mode always saves a UUID, generating one if the browse action never ran.
                    if (string.IsNullOrEmpty(ConnectionModel.Connection.Credentials.OnePasswordUuid))
                    {
                        ConnectionModel.Connection.Credentials.OnePasswordUuid = PasswordManagerAccess.OnePassword.Client.GenerateRandomUuid();
                    }

                    // When credentials are prompted for, no account is kept, so one is picked when
                    // the connection is used.
                    if (ConnectionModel.Connection.Credentials.PromptForCredential)
                    {
                        ConnectionModel.Connection.Credentials.OnePasswordAccountName = string.Empty;
                        ConnectionModel.Connection.Credentials.OnePasswordAccountId = string.Empty;

                    }

                    // With shared account settings in use, the per-connection login fields are
                    // blanked and prompting is turned off, so the connection keeps no copy of
                    // them.
                    if (ConnectionModel.Credentials.OnePasswordUseMyAccountSettings)
                    {
                        ConnectionModel.Credentials.OnePasswordUsername = String.Empty;
						ConnectionModel.Credentials.OnePasswordDatabasePassword = String.Empty;
                        ConnectionModel.Credentials.OnePasswordSecretKey = String.Empty;
                        ConnectionModel.Credentials.OnePasswordAlwaysPromptForPassword = false;

                    }

                    // The manual URL is kept only in Manual host mode.
                    if (ConnectionModel.Connection.Credentials.OnePasswordWebHostMode == OnePasswordWebHostMode.Predefined)
                    {
                        ConnectionModel.Credentials.OnePasswordWebUrl = String.Empty;
                    }

                    // Clears fields that 1Password web mode does not use; the filler port is set
                    // to 9999 and the browser to Undefined.
                    ConnectionModel.Connection.Credentials.LastPassName = string.Empty;
                    ConnectionModel.Connection.Credentials.WebFillerPort = 9999;
                    ConnectionModel.Connection.Credentials.WebBrowserApplication = WebBrowserApplication.Undefined;

                    break;
                case OnePasswordModeType.Database:

                    // In ImportEdit mode the database path and entry are not required, so imported
                    // connections can be saved without them.
                    if (ConnectionEditMode != ConnectionEditMode.ImportEdit)
                    {
                        if (string.IsNullOrEmpty(ConnectionModel.Credentials.OnePasswordDatabase))
                        {
                            Kernel.UIService.ShowValidationMessage(MsgResources.RequiredOnePasswordDatabaseName);
                            return false;
                        }
                    }

                    if (ConnectionEditMode != ConnectionEditMode.ImportEdit)
                    {
                        if (string.IsNullOrEmpty(ConnectionModel.Credentials.OnePasswordUuid))
                        {
                            // A missing entry is allowed only when credentials are prompted for at
                            // use time.
                            if (!ConnectionModel.Credentials.PromptForCredential)
                            {
                                Kernel.UIService.ShowValidationMessage(MsgResources.RequiredOnePasswordEntryName);
                                return false;
                            }
                        }
                    }

                    // A password that is always prompted for is not stored.
                    if (ConnectionModel.Credentials.OnePasswordAlwaysPromptForPassword)
                    {
						ConnectionModel.Credentials.OnePasswordDatabasePassword = String.Empty;
                    }

                    // With prompting on, any entry chosen earlier is dropped, so one is chosen
                    // when the connection is used.
                    if (ConnectionModel.Credentials.PromptForCredential)
                    {
                        ConnectionModel.Credentials.OnePasswordName = string.Empty;
                        ConnectionModel.Credentials.OnePasswordUuid = string.Empty;
                    }


                    ConnectionModel.Connection.Credentials.LastPassName = string.Empty;
                    ConnectionModel.Connection.Credentials.WebFillerPort = 9999;
                    ConnectionModel.Connection.Credentials.WebBrowserApplication = WebBrowserApplication.Undefined;
                    // Database mode keeps no web vault id.
                    ConnectionModel.Connection.Credentials.OnePasswordVaultID = string.Empty;

                    break;
            }            

            return true;
        }

        #endregion
    }
}

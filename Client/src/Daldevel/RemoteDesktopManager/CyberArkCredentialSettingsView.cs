/*
 * Edits the CyberArk credential settings of a connection on the Mac client: the controller drives
 * a nib-loaded view through Cocoa bindings to ConnectionModel.Credentials. AwakeFromNib wires the
 * password control and three key-value observers, and each observer recomputes the two exported
 * domain edit flags that the nib binds to. On confirmation, OnBeforeOKClick runs TestFormat, which
 * stops at the first failed rule after showing a message. The browse action logs in to the
 * CyberArk web service, lists the safes, lets the user pick an account, writes its name and ID
 * back into the model and logs off afterwards.
 */
namespace Daldevel.RemoteDesktopManager {
    using System;
    using System.Diagnostics;

    using AppKit;
    using Foundation;

    using Client;
    using Client.Controls;
    using Client.Editor;
    using Client.Scaffolds;

    using Daldevel.Mac.VSExtension;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.UIGrid;
    using Daldevel.Mac.VSExtension.Extensions;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Properties;

    /// <summary>
    /// The registered name lets the Objective-C runtime and the nib create this view class; the
    /// IntPtr constructor wraps an existing native instance.
    /// </summary>
    [Register("CyberArkCredentialSettingsView")]
    public class CyberArkCredentialSettingsView : BaseView {
        public CyberArkCredentialSettingsView(IntPtr handle) : base(handle){
		}

		[Export("initWithCoder:")]
		public CyberArkCredentialSettingsView (NSCoder coder) : base(coder)	{
		}
    }

    [EditorForTypeDescriptor(typeof(CyberArkCredentialResolverConnectionTypeDescriptor))]
    [Register("CyberArkCredentialSettingsViewController")]
    public class CyberArkCredentialSettingsViewController : BaseSettingsViewController {
        private bool _canEditDomainCustomField;
        private bool _canEditDomainField;

        #region Constructors

        public CyberArkCredentialSettingsViewController(IntPtr handle) : base(handle){
		}

		[Export("initWithCoder:")]
		public CyberArkCredentialSettingsViewController(NSCoder coder) : base(coder) {
		}

		/// <summary>
		/// Passes the descriptor, the nib name and the main bundle to the base controller, so the
		/// interface comes from the nib of that name.
		/// </summary>
		public CyberArkCredentialSettingsViewController(IConnectionTypeDescriptor descriptor) 
		    : base(descriptor, "CyberArkCredentialSettingsViewController", NSBundle.MainBundle) {
		}

        #endregion

        /// <summary>
        /// Casts the base view, so it throws InvalidCastException if the nib's root view is any
        /// other class.
        /// </summary>
        public new CyberArkCredentialSettingsView View => (CyberArkCredentialSettingsView)base.View;

        #region Exported

        /// <summary>
        /// Exposed under this key for nib bindings. The setter wraps the write in WillChangeValue
        /// and DidChangeValue so bound controls update, and the key strings must match the Export
        /// name.
        /// </summary>
        [Export("canEditDomainCustomField")]
        bool CanEditDomainCustomField
        {
            get => _canEditDomainCustomField;
            set
            {
                WillChangeValue("canEditDomainCustomField");
                _canEditDomainCustomField = value;
                DidChangeValue("canEditDomainCustomField");
            }

        }
        
        /// <summary>
        /// Same key-value pattern as the custom field flag; UserInterfaceChanged sets this one
        /// first because the custom flag reads it.
        /// </summary>
        [Export("canEditDomainField")]
        bool CanEditDomainField {
            get => _canEditDomainField;
            set {
                WillChangeValue("canEditDomainField");
                _canEditDomainField = value;
                DidChangeValue("canEditDomainField");
            }
        }

        #endregion

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            passwordView.ShowOptionButton = true;
            passwordView.ShowToggleButton = true;
           
            // Binds the inner text field and the wrapper view to the same model password path.
            passwordView.TextField.Bind("value", this, "ConnectionModel.Credentials.CyberArkPassword", null);
            passwordView.Bind("value", this, "ConnectionModel.Credentials.CyberArkPassword", null);
            // The negate transformer inverts the flag, so the password is disabled while account
            // settings are in use; the browse action then takes the user-level credentials
            // instead.
            passwordView.Bind("enabled", this, "ConnectionModel.Credentials.CyberArkUseMyAccountSettings", new NSObjectExtensions.BindingOptions() { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });


            // All three observers call UserInterfaceChanged so the domain edit flags follow the model
            // as the user changes these settings.
            ObservingHandler.StartObserving(this, "ConnectionModel.Credentials.CyberArkAlwaysPromptWithList", NSKeyValueObservingOptions.New, (keypath, of, changes) => { UserInterfaceChanged(); });
            ObservingHandler.StartObserving(this, "ConnectionModel.Credentials.CredentialsConnection.CyberArkDomainSearchMethod", NSKeyValueObservingOptions.New, (keypath, of, changes) => { UserInterfaceChanged(); });
            ObservingHandler.StartObserving(this, "ConnectionModel.Credentials.CredentialsConnection.CyberArkDomainField", NSKeyValueObservingOptions.New, (keypath, of, changes) => { UserInterfaceChanged(); });
           
            // Runs once now so the flags match the model before any observed property changes.
            UserInterfaceChanged();
        }


        public override bool OnBeforeOKClick()
        {
            // Returning false here leaves the safe name untouched.
            if (!TestFormat())
                return false;

            // With a list prompt, any fixed safe name is cleared before saving.
            if (ConnectionModel.Credentials.CyberArkAlwaysPromptWithList) {
                ConnectionModel.Credentials.CyberArkSafeName = string.Empty;
            }

            return true;
        }

        /// <summary>
        /// Checks run in a fixed order, and each failure shows its message and returns false, so
        /// the user sees one error at a time. The licence check comes before any field check.
        /// </summary>
        private bool TestFormat()
        {
            if (!RegistrationManager.IsSiteOrBetter(RegistrationManager.Serial)) {
                UIManager.ShowWarningMessage(MsgResources.TheCyberArkIntegrationRequiresAtLeastASiteLicense);
                return false;
            }

            if (string.IsNullOrEmpty(ConnectionModel.Credentials.CyberArkUrl))
            {
                UIManager.ShowErrorMessage(MsgResources.CyberArkAimTheWebServicesUrlIsRequired);
                return false;
            }

            // Username and password are required only when the connection carries its own CyberArk
            // credentials rather than the user's account settings.
            if (!ConnectionModel.Credentials.CyberArkUseMyAccountSettings) {
                if (string.IsNullOrEmpty(ConnectionModel.Credentials.CyberArkUsername))
                {
                    UIManager.ShowErrorMessage(MsgResources.TheUserNameIsRequired);
                    return false;
                }
            }

            if (!ConnectionModel.Credentials.CyberArkUseMyAccountSettings) { 
                if (string.IsNullOrEmpty(ConnectionModel.Credentials.CyberArkPassword))
                {
                    var response = UIManager.ShowErrorMessage(MsgResources.ThePasswordIsRequired);
                    return false;
                }
            }

            // Keywords may be empty only when the user will always pick from a list. For example,
            // empty keywords with the list prompt off fail with AccountIsRequired.
            if (string.IsNullOrEmpty(ConnectionModel.Credentials.CyberArkKeywords))
            {
                if (!ConnectionModel.Credentials.CyberArkAlwaysPromptWithList)
                {
                    var response = UIManager.ShowErrorMessage(MsgResources.AccountIsRequired);
                    return false;
                }
            }

            // A custom domain field name is required only for search method CyberArkDomainField
            // combined with field Custom; any other pairing accepts it empty.
            if (string.IsNullOrEmpty(ConnectionModel.Credentials.CyberArkDomainCustomField))
            {
                if (ConnectionModel.Credentials.CredentialsConnection.CyberArkDomainSearchMethod == CyberArkDomainSearchMethod.CyberArkDomainField)
                {
                    if (ConnectionModel.Credentials.CredentialsConnection.CyberArkDomainField == CyberArkDomainField.Custom)
                    {
                        var response = UIManager.ShowErrorMessage(MsgResources.YouMustEnterACustomDomainField);
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Derives both flags from the model. CanEditDomainCustomField needs CanEditDomainField, so
        /// a search method other than CyberArkDomainField leaves both flags false even when the
        /// field is Custom.
        /// </summary>
        void UserInterfaceChanged()
        {
            CanEditDomainField = ConnectionModel.Credentials.CredentialsConnection.CyberArkDomainSearchMethod == CyberArkDomainSearchMethod.CyberArkDomainField;
            CanEditDomainCustomField = CanEditDomainField && ConnectionModel.Credentials.CredentialsConnection.CyberArkDomainField == CyberArkDomainField.Custom;
        }

        [Outlet]
        private RDMPasswordView passwordView { get; set; }

        #region Actions

        [Action("butBrowseClick:")]
        private void butBrowseClick(NSObject sender)
        {
            string username;
            string password;

            // With account settings in use, credentials come from the user-level settings. If no
            // username is stored there, the account settings dialog opens first, and any result
            // other than OK abandons the browse.
            if (ConnectionModel.Credentials.CyberArkUseMyAccountSettings){

                if (string.IsNullOrEmpty(DataSourceManager.UserSettings.CyberArkUsername))
                {

                    using (var accountViewController = new CyberArkMyAccountSettingsViewController())
                    {
                        if (accountViewController.ShowDialog(null) != System.Windows.Forms.DialogResult.OK)
                            return;
                    }
                }

                username = DataSourceManager.UserSettings.CyberArkUsername;
                password = DataSourceManager.UserSettings.CyberArkPassword;
            }
            else
            {
                username = ConnectionModel.Credentials.CyberArkUsername;
                password = ConnectionModel.Credentials.CyberArkPassword;
            }
            

            // An empty virtual directory name falls back to PasswordVault.
            var drirectoryName = !string.IsNullOrEmpty(ConnectionModel.Credentials.CyberArkVirtualDirectoryName) ? ConnectionModel.Credentials.CyberArkVirtualDirectoryName : "PasswordVault";
            var apiVersion = ConnectionModel.Credentials.CredentialsConnection.CyberArkApiVersion;
            // Only API version V10 uses the configured authentication mode; every other version
            // logs in with the Cyberark mode.
            var authMode = apiVersion == CyberArkApiVersion.V10 ? ConnectionModel.Credentials.CredentialsConnection.CyberArkAuthenticationMode : CyberArkAuthenticationMode.Cyberark;

            // Declared outside the try so the finally block can tell whether Login produced a
            // token to log off.
            string token = null;
            try {
                token = CyberArkManager.Login(ConnectionModel.Credentials.CyberArkUrl, drirectoryName, apiVersion, authMode, username, password);
                // An empty token is reported as a connection failure; because it is not null, it
                // still reaches Logoff in the finally block.
                if (string.IsNullOrEmpty(token)) {
                    UIManager.ShowErrorMessage(MsgResources.CyberArkUnableToConnectToServer);
                    return;
                }

                var safes = CyberArkManager.GetSafes(ConnectionModel.Credentials.CyberArkUrl, drirectoryName, token);

                // A null or empty safe list ends the browse with an error before any dialog opens.
                if (safes == null || safes.Length < 1) {
                    UIManager.ShowErrorMessage(MsgResources.CyberArkNoSafeCouldBeFound);
                    return;
                }

                using (var view = new SelectCyberArkAccountViewController(safes, ConnectionModel.Credentials.CyberArkUrl, drirectoryName, token)) {
                    // Cancelling, or closing with no selected account, leaves the model unchanged;
                    // otherwise the account name is stored as the keywords and its ID is stored
                    // alongside it.
                    if (view.ShowDialog(null) != System.Windows.Forms.DialogResult.OK)
                        return;
                    var account = view.SelectedAccount;

                    if (account == null)
                        return;

                    ConnectionModel.Credentials.CyberArkKeywords = account.Name;
                    ConnectionModel.Credentials.CyberArkAccountID = account.ID;
                }
            }
            finally {
                // Runs on every exit from the try, including errors and cancellation, whenever
                // Login returned a non-null token.
                if (token != null)
                    CyberArkManager.Logoff(ConnectionModel.Credentials.CyberArkUrl, drirectoryName, apiVersion, token);    
            }
        }

        [Action("ShowHelp:")]
        private void butHelpClick(NSObject sender) {
            // Opens the CyberArk integration help topic by passing the help address and a topic
            // query to Process.Start.
            var process = Process.Start("http://help.vendor.example", "?TopicName=CyberArkIntegration");
        }

        #endregion

        #region Unused

        /// <summary>
        /// Releases the password outlet and clears the property, so a second call does nothing.
        /// </summary>
        void CodeGeneratorDispose()
        {
            if (passwordView != null) {
                passwordView.Dispose();
                passwordView = null;
            }
        }

        #endregion
    }

    /// <summary>
    /// Registered view class for the account settings nib, with the same runtime and coder
    /// constructors as the credential view.
    /// </summary>
    [Register("CyberArkMyAccountSettingsView")]
    public class CyberArkMyAccountSettingsView : BaseView
    {
        public CyberArkMyAccountSettingsView(IntPtr handle) : base(handle){
		}

		[Export("initWithCoder:")]
		public CyberArkMyAccountSettingsView (NSCoder coder) : base(coder)	{
		}
    }
}

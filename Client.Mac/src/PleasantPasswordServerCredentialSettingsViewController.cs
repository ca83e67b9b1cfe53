/*
 * Edits a connection's credential settings for a password server: the server URL and port, a user
 * name and password, and the chosen credential's ID and name. Either group can come from the
 * user's own account settings. AwakeFromNib binds the password view and starts observing four
 * credential keys, and Release removes those same observers. ObserveValue copies in or clears
 * values when the "use my account settings" flags change, and it refreshes IsAccountValid, which
 * enables the password controls. ValidateSettings is the shared gate for the browse, refresh and
 * validate buttons and for OK. OnBeforeOKClick blanks the values supplied by account settings
 * before saving; AwakeFromNib fills them in again the next time the page opens.
 */
using System;
using System.CodeDom.Compiler;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Properties;
using Core;
using Client;
using Client.Controls;
using PassMan.Client.ServiceModels;

namespace Daldevel.RemoteDesktopManager
{
    [Register("PleasantPasswordServerCredentialSettingsViewController")]
    [EditorForTypeDescriptor(typeof(PleasantPasswordServerCredentialResolverConnectionTypeDescriptor))]
    public class PleasantPasswordServerCredentialSettingsViewController : BaseSettingsViewController
    {
        /// <summary>
        /// Exported through IsAccountValid and bound to the enabled state of the password view and
        /// its text field.
        /// </summary>
        private bool isAccountValid;

        public PleasantPasswordServerCredentialSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public PleasantPasswordServerCredentialSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public PleasantPasswordServerCredentialSettingsViewController(IConnectionTypeDescriptor descriptor)
            : base(descriptor, "PleasantPasswordServerCredentialSettingsView", NSBundle.MainBundle) { }
        
        #region Outlet

        [Outlet]
        private RDMPasswordView pvPassword { get; set; }

        #endregion

        #region Action

        /// <summary>
        /// Calls ValidateSettings with true, which skips the credential-ID check, since browsing is
        /// how an ID gets chosen.
        /// </summary>
        [Action ( "butBrowseClick:" )]
        void ButBrowseClick(NSObject sender)
        {
            if (!this.ValidateSettings(true))
                return;

            // When the selection is cancelled, the stored name and ID are left unchanged.
            ISelectPleasantPasswordServerEntry result = Kernel.UIService.ShowSelectPleasantPasswordServerEntry(this.ConnectionModel.Connection);
            if (result.Canceled)
                return;

            this.ConnectionModel.Credentials.PleasantPasswordServerCredentialName = result.Name;
            this.ConnectionModel.Credentials.PleasantPasswordServerCredentialID = result.ID;
        }

        [Action("butOpenWebsiteClick:")]
        void ButOpenWebsiteClick(NSObject sender)
        {
            // A URL is required only when the host does not come from the user's account settings.
            if (string.IsNullOrEmpty(this.ConnectionModel.Credentials.PleasantPasswordServerWebUrl))
            {
                if (!this.ConnectionModel.Credentials.UseMyAccountSettingsForHost)
                {
                    string message = MsgResources.TheServerUrlIsRequired;
                    Kernel.UIService.ShowErrorMessage(message, false);
                    return;
                }
            }

            using (PleasantPasswordServerReader reader = new PleasantPasswordServerReader(this.ConnectionModel.Connection.Credentials))
            {
                // Nothing opens when the reader cannot form a URI, for example when the account
                // settings supply no URL.
                if (reader.Uri == null || string.IsNullOrEmpty(reader.Uri.ToString()))
                    return;
                
                ConnectionResult result = Kernel.WebBrowserService.OpenBrowser(reader.Uri.ToString());
            }
        }

        /// <summary>
        /// Needs the full validation, including a credential ID unless PromptForCredential is set,
        /// because the lookup is done by that ID.
        /// </summary>
        [Action( "butRefreshClick:" )]
        void ButRefreshClick(NSObject sender)
        {
            if (!this.ValidateSettings(false))
                return;

            using (PleasantPasswordServerReader reader = new PleasantPasswordServerReader(this.ConnectionModel.Connection.Credentials))
            {
                // When the lookup returns null, the stored name keeps its old value.
                SCredential credential = reader.GetCredential(this.ConnectionModel.Credentials.PleasantPasswordServerCredentialID);
                if (credential == null)
                    return;

                this.ConnectionModel.Credentials.PleasantPasswordServerCredentialName = credential.Name;
            }
        }

        [Action("butValidateClick:")]
        void ButValidateClick(NSObject sender)
        {
            if (!this.ValidateSettings(false))
                return;

            using PleasantPasswordServerReader reader = new PleasantPasswordServerReader(this.ConnectionModel.Connection.Credentials.Clone());

            // The reader is built from Clone() of the connection's credentials. Success is
            // reported only if ValidateSettings also passes after the account values are applied;
            // otherwise that check shows its own error.
            if (reader.Validate())
            {
                this.ApplyMyAccountSettings();

                if (this.ValidateSettings(false))
                {
                    Kernel.UIService.ShowMessage(MsgResources.ValidationSuccessful);
                    return;
                }
            }

            // When Validate failed without recording an error, the button does nothing.
            if (reader.LastError == null)
                return;

            Kernel.UIService.ShowErrorMessage(reader.LastError, false);
        }
        #endregion

        private void ReleaseDesignerOutlets()
        {
            if (this.pvPassword != null)
            {
                this.pvPassword.Dispose();
                this.pvPassword = null;
            }
        }

        public new PleasantPasswordServerCredentialSettingsView View
        {
            get { return (PleasantPasswordServerCredentialSettingsView)base.View; }
        }

        [Export("isAccountValid")]
        bool IsAccountValid
        {
            get { return this.isAccountValid; }
            set
            {
                this.WillChangeValue("isAccountValid");
                this.isAccountValid = value;
                this.DidChangeValue("isAccountValid");
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            this.pvPassword.ShowToggleButton = true;
            // The option button is shown only when the page is editable.
            this.pvPassword.ShowOptionButton = this.IsEditable;

            // The continuous-update option writes each keystroke into
            // PleasantPasswordServerPassword, which in turn triggers the observer registered
            // below.
            this.pvPassword.TextField.Bind("value", ConnectionModel.Credentials, "PleasantPasswordServerPassword", NSDictionary.FromObjectAndKey(new NSNumber(1), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));
            this.pvPassword.TextField.Bind("enabled", this, "isAccountValid", ObjectHelper.NSDictionaryEmpty);
            this.pvPassword.Bind("hidden", ConnectionModel.Credentials, "UseMyAccountSettings", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
            this.pvPassword.Bind("enabled", this, "isAccountValid", ObjectHelper.NSDictionaryEmpty);
            this.pvPassword.Bind("value", ConnectionModel, "Password", ObjectHelper.NSDictionaryEmpty);

            // The four observers added here must match the four removed in Release.
            ConnectionModel.Credentials.AddObserver(this, (NSString)"UseMyAccountSettings", NSKeyValueObservingOptions.New, IntPtr.Zero);
            ConnectionModel.Credentials.AddObserver(this, (NSString)"UseMyAccountSettingsForHost", NSKeyValueObservingOptions.New, IntPtr.Zero);
            ConnectionModel.Credentials.AddObserver(this, (NSString)"PleasantPasswordServerUserName", NSKeyValueObservingOptions.New, IntPtr.Zero);
            ConnectionModel.Credentials.AddObserver(this, (NSString)"PleasantPasswordServerPassword", NSKeyValueObservingOptions.New, IntPtr.Zero);

            // These copies run after the observers are registered, so writing the user name and
            // password triggers ObserveValue for those keys.
            if (ConnectionModel.Credentials.UseMyAccountSettingsForHost)
            {
                ConnectionModel.Credentials.PleasantPasswordServerWebUrl = Kernel.DataSourceService.UserSettings.PleasantPasswordServerWebUrl;
                ConnectionModel.Credentials.PleasantPasswordServerPort = (int)Kernel.DataSourceService.UserSettings.PleasantPasswordServerPort;
            }

            if (ConnectionModel.Credentials.UseMyAccountSettings)
            {
                ConnectionModel.Credentials.PleasantPasswordServerUserName = Kernel.DataSourceService.UserSettings.PleasantPasswordServerUserName;
                ConnectionModel.Credentials.PleasantPasswordServerPassword = Kernel.DataSourceService.UserSettings.PleasantPasswordServerPassword;
            }

            // Sets IsAccountValid once explicitly, in case neither flag caused an observed change.
            this.SetControlStates();
        }

        /// <summary>
        /// Each handled key returns early so base.ObserveValue sees only notifications this
        /// controller did not handle.
        /// </summary>
        public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
        {
            if ((string)keyPath == "UseMyAccountSettings")
            {
                if (ofObject == ConnectionModel.Credentials)
                {
                    // Turning the flag on copies the account user name and password in; turning it
                    // off blanks both. In either case the password controls' enabled state is then
                    // recomputed.
                    if (ConnectionModel.Credentials.UseMyAccountSettings)
                    {
                        ConnectionModel.Credentials.PleasantPasswordServerUserName = Kernel.DataSourceService.UserSettings.PleasantPasswordServerUserName;
                        ConnectionModel.Credentials.PleasantPasswordServerPassword = Kernel.DataSourceService.UserSettings.PleasantPasswordServerPassword;
                    }
                    else
                    {
                        ConnectionModel.Credentials.PleasantPasswordServerUserName = string.Empty;
                        ConnectionModel.Credentials.PleasantPasswordServerPassword = string.Empty;
                    }
                    SetControlStates();
                    return;
                }
            }

            if ((string)keyPath == "UseMyAccountSettingsForHost")
            {
                if (ofObject == ConnectionModel.Credentials)
                {
                    // Turning the host flag off resets the URL to empty and the port to 10001.
                    // Control states are not refreshed in this branch.
                    if (ConnectionModel.Credentials.UseMyAccountSettingsForHost)
                    {
                        ConnectionModel.Credentials.PleasantPasswordServerWebUrl = Kernel.DataSourceService.UserSettings.PleasantPasswordServerWebUrl;
                        ConnectionModel.Credentials.PleasantPasswordServerPort = (int)Kernel.DataSourceService.UserSettings.PleasantPasswordServerPort;
                    }
                    else
                    {
                        ConnectionModel.Credentials.PleasantPasswordServerWebUrl = string.Empty;
                        ConnectionModel.Credentials.PleasantPasswordServerPort = 10001;
                    }
                    return;
                }
            }

            // Any other notification from the credentials object, such as a user-name or password
            // change, ends here and refreshes IsAccountValid.
            if ((string)keyPath == "PleasantPasswordServerUserName" && (string)keyPath == "PleasantPasswordServerPassword" || ofObject == ConnectionModel.Credentials)
            {
                SetControlStates();
                return;
            }

            base.ObserveValue(keyPath, ofObject, change, context);
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            // Settings for other credential types are not checked.
            if (this.ConnectionModel.Credentials.CredentialType != CredentialResolverConnectionType.PleasantPasswordServer)
                return true;

            // Mass edits skip validation, since fields may be left blank on purpose.
            if (this.ConnectionEditMode != ConnectionEditMode.Mass)
            {
                if (!this.ValidateSettings(false))
                    return false;
            }

            // The values supplied by account settings are blanked before saving, so only the flags
            // are kept; AwakeFromNib and ApplyMyAccountSettings read them from UserSettings again.
            if (this.ConnectionModel.Credentials.UseMyAccountSettingsForHost)
            {
                this.ConnectionModel.Credentials.PleasantPasswordServerWebUrl = string.Empty;
                this.ConnectionModel.Credentials.PleasantPasswordServerPort = 10001;
            }

            if (this.ConnectionModel.Credentials.UseMyAccountSettings)
            {
                this.ConnectionModel.Credentials.PleasantPasswordServerUserName = string.Empty;
                this.ConnectionModel.Credentials.PleasantPasswordServerPassword = string.Empty;
            }

            return true;
        }

        /// <summary>
        /// With account settings in use the account is always treated as valid. Otherwise both
        /// fields must be non-empty: user name "u" with an empty password gives false.
        /// </summary>
        public void SetControlStates()
        {
            if (!this.ConnectionModel.Credentials.UseMyAccountSettings)
                this.IsAccountValid = !string.IsNullOrEmpty(this.ConnectionModel.Credentials.PleasantPasswordServerUserName) && !string.IsNullOrEmpty(this.ConnectionModel.Credentials.PleasantPasswordServerPassword);
            else
                this.IsAccountValid = true;
        }

        /// <summary>
        /// When base.Release returns false, the observers stay registered and false is passed on.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
                return false;

            ConnectionModel.Credentials.RemoveObserver(this, "UseMyAccountSettings", IntPtr.Zero);
            ConnectionModel.Credentials.RemoveObserver(this, "UseMyAccountSettingsForHost", IntPtr.Zero);
            ConnectionModel.Credentials.RemoveObserver(this, "PleasantPasswordServerUserName", IntPtr.Zero);
            ConnectionModel.Credentials.RemoveObserver(this, "PleasantPasswordServerPassword", IntPtr.Zero);

            return true;
        }

        #region Private Methods

        /// <summary>
        /// Fills in the same values AwakeFromNib does, which OnBeforeOKClick may have blanked;
        /// ButValidateClick calls this before re-checking.
        /// </summary>
        private void ApplyMyAccountSettings()
        {
            if (this.ConnectionModel.Credentials.UseMyAccountSettings)
            {
                this.ConnectionModel.Credentials.PleasantPasswordServerUserName = Kernel.DataSourceService.UserSettings.PleasantPasswordServerUserName;
                this.ConnectionModel.Credentials.PleasantPasswordServerPassword = Kernel.DataSourceService.UserSettings.PleasantPasswordServerPassword;
            }

            if (this.ConnectionModel.Credentials.UseMyAccountSettingsForHost)
            {
                this.ConnectionModel.Credentials.PleasantPasswordServerWebUrl = Kernel.DataSourceService.UserSettings.PleasantPasswordServerWebUrl;
                this.ConnectionModel.Credentials.PleasantPasswordServerPort = (int)Kernel.DataSourceService.UserSettings.PleasantPasswordServerPort;
            }
        }

        /// <summary>
        /// The checks run in order (URL, user name, password, then credential ID), and only the
        /// first failure is shown before returning false.
        /// </summary>
        private bool ValidateSettings(bool skipCredentialCheck = false)
        {
            if (string.IsNullOrEmpty(this.ConnectionModel.Credentials.PleasantPasswordServerWebUrl))
            {
                if (!this.ConnectionModel.Credentials.UseMyAccountSettingsForHost)
                {
                    string message = MsgResources.TheServerUrlIsRequired;
                    bool shown = Kernel.UIService.ShowErrorMessage(message, false);
                    return false;
                }
            }

            if (!this.ConnectionModel.Credentials.UseMyAccountSettings)
            {
                if (string.IsNullOrEmpty(this.ConnectionModel.Credentials.PleasantPasswordServerUserName))
                {
                    string message = MsgResources.TheUserNameIsRequired;
                    bool shown = Kernel.UIService.ShowErrorMessage(message, false);
                    return false;
                }
            }

            if (!this.ConnectionModel.Credentials.UseMyAccountSettings)
            {
                if (string.IsNullOrEmpty(this.ConnectionModel.Credentials.PleasantPasswordServerPassword))
                {
                    string message = MsgResources.ThePasswordIsRequired;
                    Kernel.UIService.ShowErrorMessage(message, false);
                    return false;
                }
            }

            if (skipCredentialCheck)
                return true;

            // A credential ID is required only when the connection does not prompt for a
            // credential at connect time.
            if (!this.ConnectionModel.Credentials.PromptForCredential)
            {
                if (string.IsNullOrEmpty(this.ConnectionModel.Credentials.PleasantPasswordServerCredentialID))
                {
                    string message = MsgResources.CredentialIsRequired;
                    Kernel.UIService.ShowErrorMessage(message, false);
                    return false;
                }
            }

            return true;
        }
        #endregion
    }
}

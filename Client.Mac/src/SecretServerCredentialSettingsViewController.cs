/*
 * Edits how a connection resolves its credentials from a Secret Server instance: by a fixed secret
 * id, by a secret-name filter, or by asking at run time. AwakeFromNib infers the current method
 * from the stored credentials, then registers key-value observers on four credential properties so
 * that each edit reruns SetControlStates, which recomputes the bound flags that enable or show
 * controls. The method choice lives in a controller field exposed to the popup through key-value
 * coding. OnBeforeOKClick validates against the server and clears the credential fields the chosen
 * method does not use before handing off to the base class. Release removes the observers and link
 * handler added in AwakeFromNib, so the two must stay paired.
 */
using System;
using System.Linq;
using AppKit;
using System.Reflection;
using System.Diagnostics;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.SecretServer;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SecretServerCredentialSettingsViewController")]
    [EditorForTypeDescriptor(typeof(SecretServerCredentialResolverConnectionTypeDescriptor))]
    public class SecretServerCredentialSettingsViewController : BaseSettingsViewController
    {

        #region Constructors

        public SecretServerCredentialSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SecretServerCredentialSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public SecretServerCredentialSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "SecretServerCredentialSettingsViewController", NSBundle.MainBundle)
        {
        }
        #endregion Constructors

        #region UI Binding
        /// <summary>
        /// True once a server URL exists and either a username or the account-settings option is
        /// set; recomputed only by SetControlStates.
        /// </summary>
        [Export("canCheckSecretServerId")]
        public bool CanCheckSecretServerId
        {
            get => _canCheckSecretServerId;
            set
            {
                WillChangeValue("canCheckSecretServerId");
                _canCheckSecretServerId = value;
                DidChangeValue("canCheckSecretServerId");
            }
        }

        /// <summary>
        /// Template mode skips the URL and filter checks in OnBeforeOKClick and lets
        /// CheckSecretServerId accept a missing or unknown id.
        /// </summary>
        public bool IsTemplateMode
        {
            get
            {
                return base.ConnectionEditMode == ConnectionEditMode.Template;
            }
        }

        [Export("isWinAuth")]
        public bool IsWinAuth
        {
            get => _isWinAuth;
            set
            {
                WillChangeValue("isWinAuth");
                _isWinAuth = value;

                // Turning this on clears organization, domain and username. SetControlStates
                // assigns it on every refresh, so while the URL points at the Windows
                // authentication page these fields are emptied again after each observed edit.
                if (value)
                {
                    base.ConnectionModel.Credentials.SecretServerOrganization = string.Empty;
                    base.ConnectionModel.Credentials.SecretServerDomain = string.Empty;
                    base.ConnectionModel.Credentials.SecretServerUsername = string.Empty;
                }
                DidChangeValue("isWinAuth");
            }
        }
        /// <summary>
        /// Mirrors whether a secret id is entered; set by SetControlStates.
        /// </summary>
        [Export("secretIdSet")]
        public bool SecretIdSet
        {
            get => _secretIdSet;
            set
            {
                WillChangeValue("secretIdSet");
                _secretIdSet = value;
                DidChangeValue("secretIdSet");
            }
        }

        /// <summary>
        /// Backing fields let the designer outlets be set and cleared through the private
        /// properties below.
        /// </summary>
        private Client.Controls.RDMPasswordView _pvPrivateKeyPassword;
        [Outlet]
        private Client.Controls.RDMPasswordView pvPrivateKeyPassword{
            get => _pvPrivateKeyPassword;
            set => _pvPrivateKeyPassword = value;
        }

        private Client.Controls.RDMWebLink _wlWindowsAuth;
        [Outlet]
        private Client.Controls.RDMWebLink wlWindowsAuth{
            get => _wlWindowsAuth;
            set => _wlWindowsAuth = value;
        }

        public SecretServerCredentialSettingsView View
        {
            get { return (SecretServerCredentialSettingsView)base.View; }
        }
        #endregion

        #region extended debug
        [Export("availableSecretServerCredentialMethods")]
        NSArray AvailableSecretServerCredentialMethods
        {
            get
            {
                // Built once from the enum values and cached in the field, so the popup gets the
                // same list object on every read.
                if (_availableSecretServerCredentialMethods == null)
                {
                    _availableSecretServerCredentialMethods = (NSArray)UIHelper.GetEnumValues<SecretServerCredentialMethod>(null);
                }
                return _availableSecretServerCredentialMethods;
            }
        }

        [Export("secretServerCredentialMethod")]
        Client.Scaffolds.EnumValueModel SelectedSecretServerCredentialMethod
        {
            get
            {
                // Picks the entry whose integer value equals the current method; returns null if
                // no entry matches.
                var selected = AvailableSecretServerCredentialMethods.ToManagedArray<Client.Scaffolds.EnumValueModel>().FirstOrDefault(m => m.Value == (Int32)_secretServerCredentialMethod);
                return selected;
            }
            set
            {
                // A null selection or an integer outside the enum falls back to Id, for example a
                // value of 99 selects Id; control states are refreshed either way.
                if (value == null || !Enum.IsDefined(typeof(SecretServerCredentialMethod), value.Value))
                {
                    set_secretServerCredentialMethod(SecretServerCredentialMethod.Id);
                }
                else
                {
                    set_secretServerCredentialMethod((SecretServerCredentialMethod)value.Value);
                }
                SetControlStates();
            }
        }
        #endregion /extended debug
        #region BaseViewController Overrides
        public override void AwakeFromNib()
        {

            base.AwakeFromNib();

            wlWindowsAuth.Click += HandleClick;

            // An empty username is prefilled from the user's own settings, and the
            // account-settings option is turned on only when that setting is itself non-empty.
            if (string.IsNullOrEmpty(base.ConnectionModel.Credentials.SecretServerUsername))
            {
                base.ConnectionModel.Credentials.SecretServerUsername = Kernel.DataSourceService.UserSettings.SecretServerUsername;
                base.ConnectionModel.Credentials.UseMyAccountSettings = !string.IsNullOrEmpty(Kernel.DataSourceService.UserSettings.SecretServerUsername);
            }

            // The method is inferred in priority order: prompting, or neither id nor filter, means
            // Ask; otherwise a non-empty filter means Filter even if an id is also stored;
            // otherwise Id. For example id 42 with an empty filter gives Id.
            if (base.ConnectionModel.Credentials.PromptForCredential || (string.IsNullOrEmpty(base.ConnectionModel.Credentials.SecretServerSecretId) && string.IsNullOrEmpty(base.ConnectionModel.Credentials.SecretServerFilter)))
            {
                set_secretServerCredentialMethod(SecretServerCredentialMethod.Ask);
            }
            else if (string.IsNullOrEmpty(base.ConnectionModel.Credentials.SecretServerFilter))
            {
                set_secretServerCredentialMethod(SecretServerCredentialMethod.Id);
            }
            else
            {
                set_secretServerCredentialMethod(SecretServerCredentialMethod.Filter);
            }

           pvPrivateKeyPassword.ShowToggleButton = true;
           pvPrivateKeyPassword.ShowOptionButton = false;
           
            // Sets the bound flags for the initial state, since no observer fires for it.
            SetControlStates();

            // Observers are attached only after the writes above, so those writes never reach
            // ObserveValue; Release removes exactly these four key paths.
            base.ConnectionModel.Credentials.AddObserver(this, "useMyAccountSettings", NSKeyValueObservingOptions.New, IntPtr.Zero);
            base.ConnectionModel.Credentials.AddObserver(this, "secretServerUsername", NSKeyValueObservingOptions.New, IntPtr.Zero);
            base.ConnectionModel.Credentials.AddObserver(this, "secretServerFilter", NSKeyValueObservingOptions.New, IntPtr.Zero);
            base.ConnectionModel.Credentials.AddObserver(this, "secretServerSecretId", NSKeyValueObservingOptions.New, IntPtr.Zero);
        }

        public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
        {

            if (keyPath == "useMyAccountSettings" ||
                keyPath == "secretServerUsername" ||
                keyPath == "secretServerFilter" ||
                keyPath == "secretServerSecretId")
            {
                // Only notifications from this connection's Credentials are handled here; the same
                // key names from another object go to the base class.
                if (ofObject == base.ConnectionModel.Credentials)
                {
                    if (keyPath == "useMyAccountSettings")
                    {
                        // Turning the account option on copies the username from user settings,
                        // and turning it off clears it; that write raises a secretServerUsername
                        // notification, which reenters this method and refreshes states again.
                        if (((NSNumber)change[AppkitConstants.NSKeyValueChangeNewKey]).BoolValue == true)
                        {
                            base.ConnectionModel.Credentials.SecretServerUsername = Kernel.DataSourceService.UserSettings.SecretServerUsername;
                        }
                        else
                        {
                            base.ConnectionModel.Credentials.SecretServerUsername = string.Empty;
                        }
                    }

                    SetControlStates();
                    return;
                }
            }

            base.ObserveValue(keyPath, ofObject, change, context);
        }

        public override bool OnBeforeOKClick()
        {
            // Local checks run before any call to the server, and each failure stops the OK with
            // its own message.
            if (!IsTemplateMode)
            {
                if (string.IsNullOrEmpty(base.ConnectionModel.Credentials.SecretServerWebUrl))
                {
                    Kernel.UIService.ShowValidationMessage(MsgResources.TheServerUrlIsRequired);
                    return false;
                }
            }

            if (!IsTemplateMode && _secretServerCredentialMethod == SecretServerCredentialMethod.Filter)
            {
                if (string.IsNullOrEmpty(base.ConnectionModel.Credentials.SecretServerFilter))
                {
                    Kernel.UIService.ShowValidationMessage(MsgResources.ASecretNameIsRequired);
                    return false;
                }
            }

            // The Id check runs in template mode too: it still needs a working connection there,
            // but an empty or unknown id is accepted.
            if (_secretServerCredentialMethod == SecretServerCredentialMethod.Id)
            {
                if (!CheckSecretServerId())
                {
                    return false;
                }
            }

            // Filter and Ask are checked only for a successful connection, not for a particular
            // secret.
            if (_secretServerCredentialMethod == SecretServerCredentialMethod.Filter || _secretServerCredentialMethod == SecretServerCredentialMethod.Ask)
            {
                if (!CheckSecretServerConnection())
                {
                    return false;
                }
            }

            // With the account option on, the stored username is cleared so the entry keeps none
            // of its own; AwakeFromNib refills an empty username from user settings next time.
            if (base.ConnectionModel.Credentials.UseMyAccountSettings)
            {
                base.ConnectionModel.Credentials.SecretServerUsername = string.Empty;
            }

            // Clears the fields that belong to the other methods, so a saved entry carries only
            // what its method uses; only Ask leaves PromptForCredential set.
            switch (_secretServerCredentialMethod)
            {
                case SecretServerCredentialMethod.Id:
                    base.ConnectionModel.Credentials.SecretServerFilter = string.Empty;
                    base.ConnectionModel.Credentials.PromptForCredential = false;
                    break;
                case SecretServerCredentialMethod.Filter:

                    base.ConnectionModel.Credentials.SecretServerTemplate = string.Empty;
                    base.ConnectionModel.Credentials.SecretServerName = string.Empty;
                    base.ConnectionModel.Credentials.SecretServerSecretId = string.Empty;
                    base.ConnectionModel.Credentials.PromptForCredential = false;
                    break;
                case SecretServerCredentialMethod.Ask:
                    base.ConnectionModel.Credentials.SecretServerSecretId = string.Empty;
                    base.ConnectionModel.Credentials.SecretServerTemplate = string.Empty;
                    base.ConnectionModel.Credentials.SecretServerName = string.Empty;
                    base.ConnectionModel.Credentials.SecretServerFilter = string.Empty;
                    base.ConnectionModel.Credentials.PromptForCredential = true;

                    break;
            }

            return base.OnBeforeOKClick();
        }

        public void SetControlStates()
        {
            // The URL is lowercased first, so a URL ending in WindowsAuthentication.aspx also
            // matches.
            IsWinAuth = base.ConnectionModel.Credentials.SecretServerWebUrl.ToLower().Contains("windowsauthentication.aspx");

            // For example a URL with an empty username and the account option off gives false;
            // turning the option on makes it true.
            CanCheckSecretServerId = !string.IsNullOrEmpty(base.ConnectionModel.Credentials.SecretServerWebUrl)
                && (!string.IsNullOrEmpty(base.ConnectionModel.Credentials.SecretServerUsername)
                     || base.ConnectionModel.Credentials.UseMyAccountSettings);

            SecretIdSet = !string.IsNullOrEmpty(base.ConnectionModel.Credentials.SecretServerSecretId);
        }

        public override bool Release()
        {
            // If the base refuses release, the observers and the link handler stay attached and
            // the page keeps working.
            if (!base.Release())
            {
                return false;
            }

            base.ConnectionModel.Credentials.RemoveObserver(this, "useMyAccountSettings", IntPtr.Zero);
            base.ConnectionModel.Credentials.RemoveObserver(this, "secretServerUsername", IntPtr.Zero);
            base.ConnectionModel.Credentials.RemoveObserver(this, "secretServerFilter", IntPtr.Zero);
            base.ConnectionModel.Credentials.RemoveObserver(this, "secretServerSecretId", IntPtr.Zero);
            wlWindowsAuth.Click -= HandleClick;
            return true;
        }
        #endregion BaseViewController Overrides

        #region SecretServer Logic

        private bool CheckSecretServerConnection()
        {
            // Builds a temporary connection from the current, unsaved fields, expanding variables
            // in domain and username, and disposes the reader after testing the connection.
            using (var reader = new SecretServerReader(new CredentialsConnection()
            {
                SecretServerWebUrl = base.ConnectionModel.Credentials.SecretServerWebUrl,
                SecretServerOrganization = base.ConnectionModel.Credentials.SecretServerOrganization,
                SecretServerDomain = VariableManager.ExpandVariables(base.ConnectionModel.Credentials.SecretServerDomain),
                UseMyAccountSettings = base.ConnectionModel.Credentials.UseMyAccountSettings,
                SecretServerUsername = VariableManager.ExpandVariables(base.ConnectionModel.Credentials.SecretServerUsername),
                SecretServerUseRadiusPassword = base.ConnectionModel.Credentials.SecretServerUseRadiusPassword
            }))
            {
                if (reader.Proxy.IsConnected)
                {
                    return true;
                }
            }

            Kernel.UIService.ShowErrorMessage(MsgResources.UnableToValidateConnectionSettings);
            return false;
        }

        /// <summary>
        /// Returns true when the connection works and the id exists, filling template and name from
        /// the server on the way, or, in template mode, when the connection works whatever the id.
        /// </summary>
        private bool CheckSecretServerId()
        {
            using (var reader = new SecretServerReader(new CredentialsConnection()
            {
                SecretServerWebUrl = base.ConnectionModel.Credentials.SecretServerWebUrl,
                SecretServerOrganization = base.ConnectionModel.Credentials.SecretServerOrganization,
                SecretServerDomain = VariableManager.ExpandVariables(base.ConnectionModel.Credentials.SecretServerDomain),
                UseMyAccountSettings = base.ConnectionModel.Credentials.UseMyAccountSettings,
                SecretServerUsername = VariableManager.ExpandVariables(base.ConnectionModel.Credentials.SecretServerUsername),
            }))
            {

                if (!reader.Proxy.IsConnected)
                {
                    Kernel.UIService.ShowErrorMessage(MsgResources.UnableToValidateConnectionSettings);
                    return false;
                }

                if (!string.IsNullOrEmpty(base.ConnectionModel.Credentials.SecretServerSecretId))
                {
                    if (reader.Proxy.IsSecretIdExists(base.ConnectionModel.Credentials.SecretServerSecretId))
                    {
                        base.ConnectionModel.Credentials.SecretServerTemplate = reader.Proxy.GetTemplate(base.ConnectionModel.Credentials.SecretServerSecretId);
                        base.ConnectionModel.Credentials.SecretServerName = reader.Proxy.GetName(base.ConnectionModel.Credentials.SecretServerSecretId);
                        return true;
                    }
                }
            }

            // Reached with the connection up but the id empty or not found.
            if (IsTemplateMode)
            {
                return true;
            }

            Kernel.UIService.ShowErrorMessage(MsgResources.YouHaveToChooseValidEntryInTheDatabase);
            return false;
        }


        #endregion SecretServer Logic

        /// <summary>
        /// Method changes go through here rather than the field so the bound popup receives
        /// key-value notifications.
        /// </summary>
        private void set_secretServerCredentialMethod(SecretServerCredentialMethod value)
        {
            WillChangeValue("secretServerCredentialMethod");
            _secretServerCredentialMethod = value;
            DidChangeValue("secretServerCredentialMethod");
        }

        #region Action Methods

        [Action("butBrowseClick:")]
        private void butBrowseClick(NSObject sender)
        {
            var credentialsConnection = new CredentialsConnection();
            credentialsConnection.SecretServerWebUrl = base.ConnectionModel.Credentials.SecretServerWebUrl;
            credentialsConnection.SecretServerOrganization = base.ConnectionModel.Credentials.SecretServerOrganization;
            credentialsConnection.SecretServerDomain = VariableManager.ExpandVariables(base.ConnectionModel.Credentials.SecretServerDomain);
            credentialsConnection.UseMyAccountSettings = base.ConnectionModel.Credentials.UseMyAccountSettings;
            credentialsConnection.SecretServerUsername = VariableManager.ExpandVariables(base.ConnectionModel.Credentials.SecretServerUsername);

            var entry = Kernel.UIService.ShowSelectSecretServerEntry(credentialsConnection, null);
            // A null entry means the picker was dismissed, and nothing changes.
            if (entry != null)
            {
                base.ConnectionModel.Credentials.SecretServerSecretId = entry.SecretId.ToString();
                // Fetches template and name for the picked id, then SetControlStates updates
                // SecretIdSet.
                CheckSecretServerId();
                SetControlStates();
            }
        }

        [Action("butHelpClick:")]
        private void butHelpClick(NSObject sender)
        {
            // Opens the help page tagged with the help tracking campaign.
            TrackingManager.OpenUrl("https://secretsha.com", TrackingManager.CampaignHelp);
        }

        [Action("butTestSettingsClick:")]
        private void butTestSettingsClick(NSObject sender)
        {
            // Uses the same check as OK, so in template mode an entry without a valid id still
            // reports success when the server answers.
            if (CheckSecretServerId())
            {
                Kernel.UIService.ShowMessage(MsgResources.TestSuccessful);
                return;
            }
            var result = Kernel.UIService.ShowErrorMessage(MsgResources.UnableToConnectOrTheSecretDoesNotExist);
        }

        /// <summary>
        /// Handler for the Windows authentication link, attached in AwakeFromNib and detached in
        /// Release; it opens a web page.
        /// </summary>
        private void HandleClick(object sender, EventArgs e)
        {
            Process.Start("https://secretsha.com", "https://secretsha.com");
        }

        #endregion Action Methods

        /// <summary>
        /// Disposes both outlets and nulls them, so a repeated call does nothing.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (wlWindowsAuth != null)
            {
                wlWindowsAuth.Dispose();
                wlWindowsAuth = null;
            }

            if (pvPrivateKeyPassword != null)
            {
                pvPrivateKeyPassword.Dispose();
                pvPrivateKeyPassword = null;
            }
        }


        /// <summary>
        /// Backing stores for the bound properties above; they must be written through those
        /// setters or set_secretServerCredentialMethod for bindings to update.
        /// </summary>
        [CLSCompliant(false)]
        protected bool _canCheckSecretServerId;
        [CLSCompliant(false)]
        protected bool _isWinAuth;
        [CLSCompliant(false)]
        protected bool _secretIdSet;
        [CLSCompliant(false)]
        protected SecretServerCredentialMethod _secretServerCredentialMethod;
        [CLSCompliant(false)]
        protected NSArray _availableSecretServerCredentialMethods;
    }
}

/*
 * Provides the settings editor for credentials resolved from a Secret Server, where the user picks
 * one of three methods: a fixed secret id, a dynamic search filter, or a prompt at connection
 * time. On load, the controller infers the method from the stored credential fields, then observes
 * credential keys so that the bound state flags are recomputed whenever those values change.
 * Bindings read the flags through key-value-coded properties whose setters bracket each write with
 * change notifications. On OK, the controller validates the fields, tests the server connection,
 * and clears the fields that the chosen method does not use before the base class handles the
 * click.
 */
using System;
using System.Diagnostics;
using System.Linq;
using AppKit;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.SecretServer;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using RemoteDesktopManager.Business;
using RemoteDesktopManager.ExtendedConnectionTypeCredentialResolver;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Links this controller to the Secret Server credential resolver descriptor, so the editor
    /// lookup can create it for that connection type.
    /// </summary>
    [EditorForTypeDescriptor(typeof(SecretServerCredentialResolverConnectionTypeDescriptor))]
    [Register("SecretServerCredentialSettingsViewController")]
    public class SecretServerCredentialSettingsViewController : BaseSettingsViewController
    {
        /// <summary>
        /// Built lazily on first read and then cached for the controller's lifetime.
        /// </summary>
        private NSArray _availableSecretServerCredentialMethods;
        private bool _canCheckSecretServerId;
        private bool _isWinAuth;
        private bool _secretIdSet;
        /// <summary>
        /// Holds the method currently chosen and drives both validation and field clearing in
        /// OnBeforeOKClick; it is written only through SetCredentialMethod so that bindings are
        /// notified.
        /// </summary>
        private SecretServerCredentialMethod _credentialMethod;

        #region Sync Properties

        [Export("canCheckSecretServerId")]
        public bool CanCheckSecretServerId
        {
            get { return _canCheckSecretServerId; }
            set
            {
                // The WillChangeValue/DidChangeValue pair around each write lets bound controls
                // see the new value; the other exported setters follow the same pattern.
                WillChangeValue("canCheckSecretServerId");
                _canCheckSecretServerId = value;
                DidChangeValue("canCheckSecretServerId");
            }
        }

        /// <summary>
        /// Template editing relaxes validation: the server URL and filter are not required, and
        /// TestSettings accepts a connected server without a valid secret.
        /// </summary>
        public bool IsTemplateMode
        {
            get
            {
                return ConnectionEditMode == ConnectionEditMode.Template;
            }
        }

        [Export("isWinAuth")]
        public bool IsWinAuth
        {
            get { return _isWinAuth; }
            set
            {
                WillChangeValue("isWinAuth");
                _isWinAuth = value;
                // Windows authentication needs no organization, domain or username, so these are
                // cleared inside the notification bracket, before bindings observe the change.
                if (value)
                {
                    ConnectionModel.Credentials.SecretServerOrganization = string.Empty;
                    ConnectionModel.Credentials.SecretServerDomain = string.Empty;
                    ConnectionModel.Credentials.SecretServerUsername = string.Empty;
                }
                DidChangeValue("isWinAuth");
            }
        }

        [Export("secretIdSet")]
        public bool SecretIdSet
        {
            get { return _secretIdSet; }
            set
            {
                WillChangeValue("secretIdSet");
                _secretIdSet = value;
                DidChangeValue("secretIdSet");
            }
        }

        public SecretServerCredentialSettingsView View
        {
            get { return (SecretServerCredentialSettingsView)base.View; }
        }

        [Export("availableSecretServerCredentialMethods")]
        private NSArray AvailableSecretServerCredentialMethods
        {
            get
            {
                // The null-coalescing assignment fills the cache on the first call only; later
                // calls return the same array.
                return _availableSecretServerCredentialMethods ?? (_availableSecretServerCredentialMethods = UIHelper.GetEnumValues<SecretServerCredentialMethod>());
            }
        }

        [Export("secretServerCredentialMethod")]
        private EnumValueModel SelectedCredentialMethod
        {
            set
            {
                // The property is write-only, and a null selection or a value outside the enum
                // falls back to fixed connection information rather than failing.
                if (value == null || !Enum.IsDefined(typeof(SecretServerCredentialMethod), value.Value))
                {
                    SetCredentialMethod(SecretServerCredentialMethod.UseFixedConnectionInformation);
                }
                else
                {
                    SetCredentialMethod((SecretServerCredentialMethod)value.Value);
                }
                // Recomputes the flags after each selection so that dependent controls update
                // immediately.
                SetControlStates();
            }
        }

        #endregion Sync Properties

        [Outlet]
        private RDMPasswordView pvPrivateKeyPassword { get; set; }

        [Outlet]
        private RDMWebLink wlWindowsAuth { get; set; }

        #region Public API

        /// <summary>
        /// Used by the runtime when it wraps an existing native object.
        /// </summary>
        public SecretServerCredentialSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        /// <summary>
        /// Used when the controller is created from a nib or storyboard.
        /// </summary>
        [Export("initWithCoder:")]
        public SecretServerCredentialSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the view registered under the Secret Server settings view name from the main
        /// bundle for the given descriptor.
        /// </summary>
        public SecretServerCredentialSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, GUIDStrings.SecretServerCredentialSettingsView, NSBundle.MainBundle)
        {
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            wlWindowsAuth.Click += _wlWindowsAuth_Click;

            // A blank username is seeded from the user's own settings; UseMyAccountSettings is
            // switched on only when that stored username is non-empty.
            if (string.IsNullOrEmpty(ConnectionModel.Credentials.SecretServerUsername))
            {
                ConnectionModel.Credentials.SecretServerUsername = Kernel.DataSourceService.UserSettings.SecretServerUsername;
                ConnectionModel.Credentials.UseMyAccountSettings = !string.IsNullOrEmpty(Kernel.DataSourceService.UserSettings.SecretServerUsername);
            }
            // Because && binds tighter than ||, prompting is chosen when PromptForCredential is
            // set or when both secret id and filter are empty. For example, id "42" with an empty
            // filter selects fixed information, and any non-empty filter selects dynamic search.
            if (ConnectionModel.Credentials.PromptForCredential || string.IsNullOrEmpty(ConnectionModel.Credentials.SecretServerSecretId) && string.IsNullOrEmpty(ConnectionModel.Credentials.SecretServerFilter))
            {
                SetCredentialMethod(SecretServerCredentialMethod.PromptForCredentials);
            }
            else if (string.IsNullOrEmpty(ConnectionModel.Credentials.SecretServerFilter))
            {
                SetCredentialMethod(SecretServerCredentialMethod.UseFixedConnectionInformation);
            }
            else
            {
                SetCredentialMethod(SecretServerCredentialMethod.UseDynamicSearch);
            }

            // The password field gets a show/hide toggle and no option button.
            pvPrivateKeyPassword.ShowToggleButton = true;
            pvPrivateKeyPassword.ShowOptionButton = false;

            SetControlStates();

            // Changes to these credential keys reach ObserveValue, which refreshes the control
            // states; Release removes the same registrations.
            ConnectionModel.Credentials.AddObserver(this, GUIDStrings.SecretServerSecretID, NSKeyValueObservingOptions.New, IntPtr.Zero);
            ConnectionModel.Credentials.AddObserver(this, GUIDStrings.SecretServerTemplate, NSKeyValueObservingOptions.New, IntPtr.Zero);
            ConnectionModel.Credentials.AddObserver(this, GUIDStrings.SecretServerName, NSKeyValueObservingOptions.New, IntPtr.Zero);
            ConnectionModel.Credentials.AddObserver(this, GUIDStrings.SecretServerSecretID, NSKeyValueObservingOptions.New, IntPtr.Zero);
        }

        public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
        {
            // Handles only the observed keys on this controller's own credentials object; all
            // other notifications go to the base class.
            if (keyPath == GUIDStrings.SecretServerSecretID || keyPath == GUIDStrings.SecretServerTemplate || keyPath == GUIDStrings.SecretServerName || keyPath == GUIDStrings.SecretServerSecretID)
            {
                if (ofObject == ConnectionModel.Credentials)
                {
                    if (keyPath == GUIDStrings.SecretServerTemplate)
                    {
                        // The new template value is read as a boolean: true copies the username
                        // from the user's settings, and false clears it.
                        if (((NSNumber)change[Client.AppkitConstants.NSKeyValueChangeNewKey]).BoolValue)
                        {
                            ConnectionModel.Credentials.SecretServerUsername = Kernel.DataSourceService.UserSettings.SecretServerUsername;
                        }
                        else
                        {
                            ConnectionModel.Credentials.SecretServerUsername = string.Empty;
                        }
                    }
                    SetControlStates();
                    return;
                }
            }

            base.ObserveValue(keyPath, ofObject, change, context);
        }

        /// <summary>
        /// Checks run in order and return false at the first failure, so the dialog stays open;
        /// fields are cleared only after every check has passed.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!IsTemplateMode)
            {
                if (string.IsNullOrEmpty(ConnectionModel.Credentials.SecretServerWebUrl))
                {
                    Kernel.UIService.ShowValidationMessage(MsgResources.TheServerUrlIsRequired);
                    return false;
                }
            }

            if (!IsTemplateMode && _credentialMethod == SecretServerCredentialMethod.UseDynamicSearch)
            {
                if (string.IsNullOrEmpty(ConnectionModel.Credentials.SecretServerFilter))
                {
                    Kernel.UIService.ShowValidationMessage(MsgResources.ASecretNameIsRequired);
                    return false;
                }
            }

            // Fixed information needs a reachable server and an existing secret id, while dynamic
            // search and prompting only need the server to accept the credentials.
            if (_credentialMethod == SecretServerCredentialMethod.UseFixedConnectionInformation)
            {
                if (!TestSettings())
                {
                    return false;
                }
            }

            if (_credentialMethod == SecretServerCredentialMethod.UseDynamicSearch || _credentialMethod == SecretServerCredentialMethod.PromptForCredentials)
            {
                if (!TestAuthentication())
                {
                    return false;
                }
            }

            // With account settings in use, the username comes from the user's settings, so the
            // stored copy is dropped.
            if (ConnectionModel.Credentials.UseMyAccountSettings)
            {
                ConnectionModel.Credentials.SecretServerUsername = string.Empty;
            }

            // Clears the fields that belong to the other methods, so the saved entry describes
            // only the chosen one; prompting also clears the filter and sets PromptForCredential.
            switch (_credentialMethod)
            {
                case SecretServerCredentialMethod.UseFixedConnectionInformation:
                    ConnectionModel.Credentials.SecretServerFilter = string.Empty;
                    ConnectionModel.Credentials.PromptForCredential = false;
                    break;

                case SecretServerCredentialMethod.UseDynamicSearch:
                    ConnectionModel.Credentials.SecretServerTemplate = string.Empty;
                    ConnectionModel.Credentials.SecretServerName = string.Empty;
                    ConnectionModel.Credentials.SecretServerSecretId = string.Empty;
                    ConnectionModel.Credentials.PromptForCredential = false;
                    break;

                case SecretServerCredentialMethod.PromptForCredentials:
                    ConnectionModel.Credentials.SecretServerSecretId = string.Empty;
                    ConnectionModel.Credentials.SecretServerTemplate = string.Empty;
                    ConnectionModel.Credentials.SecretServerName = string.Empty;
                    ConnectionModel.Credentials.SecretServerFilter = string.Empty;
                    ConnectionModel.Credentials.PromptForCredential = true;
                    break;
            }

            return base.OnBeforeOKClick();
        }

        public void SetControlStates()
        {
            // The check is case-insensitive: for a URL such as ".../WinAuth/", ToLower yields
            // "winauth", which sets IsWinAuth and clears organization, domain and username.
            this.IsWinAuth = ConnectionModel.Credentials.SecretServerWebUrl.ToLower().Contains("winauth");

            // This runs after IsWinAuth, so with Windows authentication the username has already
            // been cleared and checking depends only on the URL and UseMyAccountSettings.
            this.CanCheckSecretServerId = (!string.IsNullOrEmpty(ConnectionModel.Credentials.SecretServerWebUrl) && (!string.IsNullOrEmpty(ConnectionModel.Credentials.SecretServerUsername) || ConnectionModel.Credentials.UseMyAccountSettings));
            this.SecretIdSet = (!string.IsNullOrEmpty(ConnectionModel.Credentials.SecretServerSecretId));
        }

        /// <summary>
        /// If the base class refuses to release, the method returns false before the observers and
        /// the click handler are removed.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }
            ConnectionModel.Credentials.RemoveObserver(this, GUIDStrings.SecretServerSecretID, IntPtr.Zero);
            ConnectionModel.Credentials.RemoveObserver(this, GUIDStrings.SecretServerTemplate, IntPtr.Zero);
            ConnectionModel.Credentials.RemoveObserver(this, GUIDStrings.SecretServerName, IntPtr.Zero);
            ConnectionModel.Credentials.RemoveObserver(this, GUIDStrings.SecretServerSecretID, IntPtr.Zero);

            wlWindowsAuth.Click -= _wlWindowsAuth_Click;

            return true;
        }

        #endregion Public API

        #region Private methods

        /// <summary>
        /// Builds connection settings from the current credentials, expanding variables in domain
        /// and username and carrying the RADIUS password flag, and succeeds once the reader reports
        /// a connection.
        /// </summary>
        private bool TestAuthentication()
        {
            var settings = new CredentialsConnection
            {
                SecretServerWebUrl = ConnectionModel.Credentials.SecretServerWebUrl,
                SecretServerOrganization = ConnectionModel.Credentials.SecretServerOrganization,
                SecretServerDomain = Daldevel.RemoteDesktopManager.Managers.VariableManager.ExpandVariables(ConnectionModel.Credentials.SecretServerDomain),
                UseMyAccountSettings = ConnectionModel.Credentials.UseMyAccountSettings,
                SecretServerUsername = Daldevel.RemoteDesktopManager.Managers.VariableManager.ExpandVariables(ConnectionModel.Credentials.SecretServerUsername),
                SecretServerUseRadiusPassword = ConnectionModel.Credentials.SecretServerUseRadiusPassword,
            };

            // The using block disposes the reader on every path, including the early return.
            using (var proxy = new SecretServerReader(settings))
            {
                if (proxy.Proxy.IsConnected)
                {
                    return true;
                }
            }

            // Reached only when the connection failed; the user sees an error before false is
            // returned.
            Kernel.UIService.ShowErrorMessage(MsgResources.UnableToValidateConnectionSettings);
            return false;
        }

        /// <summary>
        /// Unlike TestAuthentication, a connection alone is not enough outside template mode: the
        /// stored secret id must also exist on the server.
        /// </summary>
        private bool TestSettings()
        {
            var settings = new CredentialsConnection
            {
                SecretServerWebUrl = ConnectionModel.Credentials.SecretServerWebUrl,
                SecretServerOrganization = ConnectionModel.Credentials.SecretServerOrganization,
                SecretServerDomain = Daldevel.RemoteDesktopManager.Managers.VariableManager.ExpandVariables(ConnectionModel.Credentials.SecretServerDomain),
                UseMyAccountSettings = ConnectionModel.Credentials.UseMyAccountSettings,
                SecretServerUsername = Daldevel.RemoteDesktopManager.Managers.VariableManager.ExpandVariables(ConnectionModel.Credentials.SecretServerUsername),
            };

            using (var proxy = new SecretServerReader(settings))
            {
                // A failed connection returns false in both template and normal mode.
                if (!proxy.Proxy.IsConnected)
                {
                    Kernel.UIService.ShowErrorMessage(MsgResources.UnableToValidateConnectionSettings);
                    return false;
                }

                if (!string.IsNullOrEmpty(ConnectionModel.Credentials.SecretServerSecretId))
                {
                    if (proxy.Proxy.IsSecretIdExists(ConnectionModel.Credentials.SecretServerSecretId))
                    {
                        // Writing template and name triggers the registered observers, so
                        // ObserveValue runs and refreshes the control states.
                        ConnectionModel.Credentials.SecretServerTemplate = proxy.Proxy.GetTemplate(ConnectionModel.Credentials.SecretServerSecretId);
                        ConnectionModel.Credentials.SecretServerName = proxy.Proxy.GetName(ConnectionModel.Credentials.SecretServerSecretId);

                        return true;
                    }
                }
            }

            // Reached when the secret id is empty or not found; template mode accepts this, and
            // normal mode shows an error.
            if (IsTemplateMode)
            {
                return true;
            }

            Kernel.UIService.ShowErrorMessage(MsgResources.YouHaveToChooseValidEntryInTheDatabase);
            return false;
        }

        private void SetCredentialMethod(SecretServerCredentialMethod method)
        {
            WillChangeValue("secretServerCredentialMethod");
            _credentialMethod = method;
            DidChangeValue("secretServerCredentialMethod");
        }

        /// <summary>
        /// Opens the Windows authentication help page through the system "open" command.
        /// </summary>
        private void _wlWindowsAuth_Click(object sender, EventArgs e)
        {
            Process.Start("open", "http://wiki.vendor.example/index.php?title=Secret_Server_Windows_Authentication");
        }

        #endregion Private methods

        [Action("butBrowseClick:")]
        private void butBrowse_Click(NSObject sender)
        {
            // The picker uses the same expanded connection settings as TestSettings, without the
            // RADIUS flag.
            var settings = new CredentialsConnection
            {
                SecretServerWebUrl = ConnectionModel.Credentials.SecretServerWebUrl,
                SecretServerOrganization = ConnectionModel.Credentials.SecretServerOrganization,
                SecretServerDomain = Daldevel.RemoteDesktopManager.Managers.VariableManager.ExpandVariables(ConnectionModel.Credentials.SecretServerDomain),
                UseMyAccountSettings = ConnectionModel.Credentials.UseMyAccountSettings,
                SecretServerUsername = Daldevel.RemoteDesktopManager.Managers.VariableManager.ExpandVariables(ConnectionModel.Credentials.SecretServerUsername),
            };

            var entry = Kernel.UIService.ShowSelectSecretServerEntry(settings);

            // A cancelled picker returns null and leaves the credentials unchanged.
            if (entry != null)
            {
                ConnectionModel.Credentials.SecretServerSecretId = entry.SecretId.ToString();
                // The result is ignored; the call fills in template and name for the picked id and
                // shows its own error if it fails.
                TestSettings();
                // Refreshes SecretIdSet now that an id is stored.
                SetControlStates();
            }
        }

        [Action("butHelpClick:")]
        private void butHelp_Click(NSObject sender)
        {
            TrackingManager.OpenUrl("http://wiki.vendor.example/index.php?title=Secret_Server", TrackingManager.CampaignHelp);
        }

        [Action("butTestSettingsClick:")]
        private void butTestSettings_Click(NSObject sender)
        {
            // On failure, TestSettings has already shown its own error, and this general message
            // follows it.
            if (TestSettings())
            {
                Kernel.UIService.ShowMessage(MsgResources.TestSuccessful);
                return;
            }
            Kernel.UIService.ShowErrorMessage(MsgResources.UnableToConnectOrTheSecretDoesNotExist);
        }

        /// <summary>
        /// Disposes each outlet and sets it to null, so a second call skips outlets that are
        /// already released.
        /// </summary>
        private void ReleaseDesignerOutlets()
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
    }

    /// <summary>
    /// The name is registered with the Objective-C runtime so the interface file can instantiate
    /// this view class.
    /// </summary>
    [Register("SecretServerPasswordView")]
    public class SecretServerPasswordView : BaseView
    {
        #region Public API

        public SecretServerPasswordView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SecretServerPasswordView(NSCoder coder) : base(coder)
        {
        }

        #endregion Public API

        /// <summary>
        /// The view has no outlets to release.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
        }
    }
}

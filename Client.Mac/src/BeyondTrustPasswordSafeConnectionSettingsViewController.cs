/*
 * Edits a BeyondTrust Password Safe connection on macOS: the password and API key fields are bound
 * to the connection model's BeyondTrust settings, and the password field is shown only when the
 * credential source is BeyondTrust. Key-value observation links three values. The credential
 * source mode toggles loginEnabled, a new selected system filters the cached account list, and a
 * new account picks SSH or RDP as the session type. The refresh button logs in, loads the managed
 * accounts and rebuilds the system list, and OnBeforeOKClick checks the fields before the editor
 * closes. The observers added in AwakeFromNib are removed in Release.
 */
using Client;
using Client.Scaffolds;
using Client.ViewControllers;
using Daldevel.RemoteDesktopManager.Business;
using System;
using System.Linq;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using SettingsView = Daldevel.RemoteDesktopManager.BeyondTrustPasswordSafeConnectionSettingsView;

namespace Daldevel.RemoteDesktopManager
{
    [EditorForTypeDescriptor(typeof(BeyondTrustPasswordSafeConnectionTypeDescriptor))]
    [Register("BeyondTrustPasswordSafeConnectionSettingsViewController")]
    public partial class BeyondTrustPasswordSafeConnectionSettingsViewController : BaseSettingsViewController
    {
        /// <summary>
        /// Accounts from the last successful refresh. This stays null until RefreshSystem gets that
        /// far, and while it is null, choosing a system yields an empty account list.
        /// </summary>
        BeyondTrustPasswordSafeConsoleAccountModel[] _accounts;

        public BeyondTrustPasswordSafeConnectionSettingsViewController(IntPtr handle) : base(handle) { }

        [Export("initWithCoder:")]
        public BeyondTrustPasswordSafeConnectionSettingsViewController(NSCoder coder) : base(coder) { }

        /// <summary>
        /// Used when the editor is created from a connection type descriptor; it loads the nib
        /// named after this class from the main bundle.
        /// </summary>
        public BeyondTrustPasswordSafeConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "BeyondTrustPasswordSafeConnectionSettingsViewController", NSBundle.MainBundle) { }

        [Outlet]
        Client.Controls.RDMPasswordView pvAPIKey { get; set; }

        [Outlet]
        Client.Controls.RDMPasswordView pvPassword { get; set; }

        [Action("butRefresh_Click:")]
        void butRefresh_Click(NSObject sender)
        {
            RefreshSystem();
        }

        /// <summary>
        /// Disposes each password view outlet and sets it to null, so a second call skips it.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (pvAPIKey != null)
            {
                pvAPIKey.Dispose();
                pvAPIKey = null;
            }

            if (pvPassword != null)
            {
                pvPassword.Dispose();
                pvPassword = null;
            }
        }

        public new SettingsView View
        {
            get { return (SettingsView)base.View; }
        }

        [Export("loginEnabled")]
        bool loginEnabled
        {
            get { return _loginEnabled; }
            // The will/did change notifications around the store let bindings, such as the
            // password view's hidden binding, follow the new value.
            set
            {
                WillChangeValue("loginEnabled");
                _loginEnabled = value;
                DidChangeValue("loginEnabled");
            }
        }
        /// <summary>
        /// Starts as true; AwakeFromNib recomputes it from the credential source mode.
        /// </summary>
        bool _loginEnabled = true;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            pvPassword.ShowToggleButton = true;
            pvPassword.ShowOptionButton = true;

            pvAPIKey.ShowToggleButton = true;
            pvAPIKey.ShowOptionButton = true;
            
            pvPassword.TextField.Bind(@"value", ConnectionModel.BeyondTrust, "password", null);
            // The hidden binding goes through NSNegateBoolean, so the password view is hidden when
            // loginEnabled is false and shown when it is true.
            pvPassword.Bind(@"hidden", this, "loginEnabled", NSDictionary.FromObjectAndKey(new NSString("NSNegateBoolean"), new NSString("NSValueTransformerName")));

            pvAPIKey.TextField.Bind(@"value", ConnectionModel.BeyondTrust, "APIKey", null);

            // Until a refresh, the only system offered is the one already saved on the connection,
            // so an existing entry opens showing its current choice.
            Systems = new[] { ConnectionModel.Connection.BeyondTrustPasswordSafeConsole.SystemName };
            SelectedSystem = ConnectionModel.Connection.BeyondTrustPasswordSafeConsole.SystemName;

            // A single account model is rebuilt from the saved account and system names and IDs.
            // It becomes both the list and the selection, so the pickers start on the stored
            // account without contacting the server.
            var account = new BeyondTrustPasswordSafeConsoleAccountModel(new BeyondTrustPasswordSafeConsoleAccount()
            {
                Account = ConnectionModel.Connection.BeyondTrustPasswordSafeConsole.AccountName,
                AccountID = ConnectionModel.Connection.BeyondTrustPasswordSafeConsole.AccountID,
                SystemName = ConnectionModel.Connection.BeyondTrustPasswordSafeConsole.SystemName,
                SystemID = ConnectionModel.Connection.BeyondTrustPasswordSafeConsole.SystemID
            });

            ConnectionModel.BeyondTrust.Accounts = new[] { account };
            ConnectionModel.BeyondTrust.Account = account;

            // Login is enabled only when a credential source mode is set and equals BeyondTrust; a
            // null mode disables it.
            loginEnabled = (ConnectionModel.CredentialSourceModeValue != null) && (ConnectionModel.CredentialSourceModeValue.Value == (int) CredentialSourceMode.BeyondTrust);
            // Three observers are registered here and Release removes the same three, so adding
            // one here needs a matching removal there.
            ConnectionModel.AddObserver(this, "CredentialSourceModeValue", NSKeyValueObservingOptions.New, IntPtr.Zero);

            AddObserver(this, "SelectedSystem", NSKeyValueObservingOptions.New, IntPtr.Zero);
            ConnectionModel.BeyondTrust.AddObserver(this, "Account", NSKeyValueObservingOptions.New, IntPtr.Zero);
        }

        /// <summary>
        /// Each handled key returns early; any key or object not matched falls through to the base
        /// implementation.
        /// </summary>
        public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
        {
            if (ofObject == this.ConnectionModel)
            {
                if (keyPath == "CredentialSourceModeValue")
                {
                    // The new value comes from the change dictionary; if it is missing or is not
                    // an EnumValueModel, login is disabled.
                    var value = change[Client.AppkitConstants.NSKeyValueChangeNewKey] as EnumValueModel;
                    loginEnabled = ((value != null) && (value.Value == (int)CredentialSourceMode.BeyondTrust)); 
                    return;
                }
            }

            if (ofObject == this)
            {
                if (keyPath == "SelectedSystem")
                {
                    // Narrows the account list to the chosen system and clears the selection, so
                    // an account from another system cannot stay selected. Example: with accounts
                    // on systems A, A and B, choosing B leaves one account.
                    ConnectionModel.BeyondTrust.Accounts = _accounts == null ? new BeyondTrustPasswordSafeConsoleAccountModel[0] : _accounts.Where(x => x.System == SelectedSystem).ToArray();
                    ConnectionModel.BeyondTrust.Account = null;
                    return;
                }
            }

            if (ofObject == this.ConnectionModel.BeyondTrust)
            {
                if (keyPath == "Account")
                {
                    // A cleared account, as the system handler above produces, leaves the session
                    // type as it was.
                    if (ConnectionModel.BeyondTrust.Account == null)
                    {
                        return;
                    }
                    // The access type is compared case-insensitively, so "SSH" and "ssh" both
                    // match; any type other than ssh or rdp leaves the session type unchanged.
                    switch (ConnectionModel.BeyondTrust.Account.DefaultAccessType.ToLowerInvariant())
                    {
                        case "ssh":
                            ConnectionModel.BeyondTrust.SetSessionType(BeyondTrustPasswordSafeConsoleSessionType.SSH);
                            break;
                        case "rdp":
                            ConnectionModel.BeyondTrust.SetSessionType(BeyondTrustPasswordSafeConsoleSessionType.RDP);
                            break;
                    }
                    return;
                }
            }

            base.ObserveValue(keyPath, ofObject, change, context);
        }

        /// <summary>
        /// The checks run in order and stop at the first failure, which shows its message and
        /// returns false.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (string.IsNullOrEmpty(ConnectionModel.BeyondTrust.Host))
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.TheHostIsRequired);
                return false;
            }

            if (!(ConnectionModel.BeyondTrust.Host.ToLowerInvariant().StartsWith("http://", StringComparison.Ordinal) || ConnectionModel.BeyondTrust.Host.ToLowerInvariant().StartsWith("https://", StringComparison.Ordinal)))
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.TheUrlNeedToStartWithHttpOrHttps);
                return false;
            }

            // A user name is required only when login is enabled, that is, when the credential
            // source is BeyondTrust.
            if (string.IsNullOrEmpty(ConnectionModel.BeyondTrust.UserName) && loginEnabled)
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.TheUserNameIsRequired);
                return false;
            }

            if (string.IsNullOrEmpty(ConnectionModel.BeyondTrust.ApplicationAPIKey))
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.TheApplicationAPIKeyIsRequired);
                return false;
            }

            if (string.IsNullOrEmpty(ConnectionModel.BeyondTrust.AccountID))
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.YouMustSelectAnAccount);
                return false;
            }

            if (string.IsNullOrEmpty(ConnectionModel.BeyondTrust.SystemID))
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.YouMustSelectASystem);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Observers are removed only after the base release succeeds; when it returns false they
        /// stay registered and false is passed on.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }

            ConnectionModel.RemoveObserver(this, "CredentialSourceModeValue", IntPtr.Zero);
            RemoveObserver(this, "SelectedSystem", IntPtr.Zero);
            ConnectionModel.BeyondTrust.RemoveObserver(this, "Account", IntPtr.Zero);

            return true;
        }

        [Export("system")]
        public string SelectedSystem
        {
            get { return _SelectedSystem; }
            set
            {
                WillChangeValue("SelectedSystem");
                _SelectedSystem = value;
                DidChangeValue("SelectedSystem");
            }
        }
        string _SelectedSystem;

        [Export("systems")]
        public string[] Systems
        {
            get { return _Systems; }
            set
            {
                WillChangeValue("Systems");
                _Systems = value;
                DidChangeValue("Systems");
            }
        }
        string[] _Systems;


        /// <summary>
        /// Builds a credential from the current model fields and logs in under a wait-progress
        /// indicator. It then fetches the managed accounts, caches them as models and derives the
        /// system list from them.
        /// </summary>
        void RefreshSystem()
        {
            var credential = new BeyondTrustPasswordSafeConsoleAPICredential();
            var username = ConnectionModel.BeyondTrust.UserName;
            var domain = ConnectionModel.BeyondTrust.Domain;
            var password = ConnectionModel.BeyondTrust.Password;

            credential.Host = ConnectionModel.BeyondTrust.Host;
            credential.Username = username;
            credential.Domain = domain;
            credential.Password = password;
            credential.ApplicationAPIKey = ConnectionModel.BeyondTrust.ApplicationAPIKey;

            try
            {
                Kernel.UIService.ShowWaitProgress(MsgResources.LoadingAccountList, () =>
                {
                    BeyondTrustPasswordSafeConsoleHelper.Login(credential);
                });

                var accounts = BeyondTrustPasswordSafeConsoleHelper.GetManagedAccounts(credential);
                _accounts = accounts.Select(x => new BeyondTrustPasswordSafeConsoleAccountModel(x)).ToArray();
                
                // The distinct system names feed the system picker. Example: accounts on A, A and
                // B give the systems A and B.
                Systems = _accounts.Select(x => x.System).Distinct().ToArray();

                // This setter raises the SelectedSystem notification, so the observer above keeps
                // only accounts whose system name is empty and clears the selected account.
                SelectedSystem = string.Empty;
            }
            catch (Exception e)
            {
                // A failure in login or in fetching is logged and its message is shown. _accounts
                // and Systems keep their earlier values if the failure came before they were
                // assigned.
                LogManager.LogDebug(e);
                Kernel.UIService.ShowErrorMessage(e.Message);
            }
            finally
            {
                // LogOut runs after success and after failure, including when Login itself threw.
                BeyondTrustPasswordSafeConsoleHelper.LogOut(credential);
            }
        }
    }

    /// <summary>
    /// View class registered so the nib can create it; apart from its constructors it adds nothing
    /// to BaseView.
    /// </summary>
    [Register("BeyondTrustPasswordSafeConnectionSettingsView")]
    public class BeyondTrustPasswordSafeConnectionSettingsView : BaseView
    {
        public BeyondTrustPasswordSafeConnectionSettingsView(IntPtr handle) : base (handle) { }

        [Export("initWithCoder:")]
        public BeyondTrustPasswordSafeConnectionSettingsView(NSCoder coder) : base(coder) { }

        void ReleaseDesignerOutlets()
        {
        }
    }
}

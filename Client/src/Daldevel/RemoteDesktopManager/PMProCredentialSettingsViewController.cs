/*
 * Edits the settings of a PMPro credential entry. It is registered as the editor for
 * PMProCredentialResolverConnectionTypeDescriptor and works on ConnectionModel.Credentials.
 * AwakeFromNib subscribes to promptForCredential and credentialType. ObserveValue clears the four
 * stored account and resource fields when either of these changes. Release removes those
 * subscriptions, so the two calls belong together. The Browse and Refresh actions first validate
 * through VerifySetting, then replace the stored token with a locally resolved one before asking
 * the server. OnBeforeOKClick applies the full validation only to the PMPro credential type, and
 * only outside password edit mode.
 */
using System;
using AppKit;
using Foundation;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("PMProCredentialSettingsViewController")]
    [EditorForTypeDescriptorAttribute(typeof(PMProCredentialResolverConnectionTypeDescriptor))]
    public class PMProCredentialSettingsViewController : BaseSettingsViewController
    {
        #region Constructors
        public PMProCredentialSettingsViewController(IntPtr handle) : base(handle) { }

        [Export("initWithCoder:")]
        public PMProCredentialSettingsViewController(NSCoder coder) : base(coder){}

        public PMProCredentialSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "PMProCredentialSettingsView", NSBundle.MainBundle) { }
        #endregion

        #region Properties

        public override string DefaultName
        {
            // Joins resource and account with " - " and trims the ends. Example: "Srv1" and
            // "admin" give "Srv1 - admin". When both are empty, " - " trims to "-".
            get { return (ConnectionModel.Credentials.PMProResourceName + " - " + ConnectionModel.Credentials.PMProAccountName).Trim(); }
        }

        [Export("useMyAccountSettings")]
        public bool UseMyAccountSettings
        {
            get
            {
                // True only when the host credential source is PasswordManagerPro. Any other
                // source reads as false.
                return ConnectionModel.Credentials.CredentialsConnection.HostCredentialSource == CredentialHostResolvingSource.PasswordManagerPro;
            }
            set
            {
                WillChangeValue("useMyAccountSettings");
                // Clearing the flag always selects CurrentConnection, whatever source was set
                // before.
                ConnectionModel.Credentials.CredentialsConnection.HostCredentialSource = value ? CredentialHostResolvingSource.PasswordManagerPro : CredentialHostResolvingSource.CurrentConnection;
                DidChangeValue("useMyAccountSettings");
            }
        }

        #endregion

        #region New View

        public new PMProCredentialSettingsView View
        {
            get
            {
                return (PMProCredentialSettingsView)base.View;
            }
        }

        #endregion

        #region View Lifecycle

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            // Both subscriptions use a zero context and request only the new value. Release
            // removes them with the same key paths and context.
            ConnectionModel.Credentials.AddObserver(this, "promptForCredential", NSKeyValueObservingOptions.New, IntPtr.Zero);
            ConnectionModel.Credentials.AddObserver(this, "credentialType", NSKeyValueObservingOptions.New, IntPtr.Zero);
        }


        public override void ObserveValue(NSString keyPath, NSObject control, NSDictionary change, IntPtr context)
        {
            if ((string)keyPath == "promptForCredential")
            {
                // The notification is handled only when it comes from the current Credentials
                // object. Any other sender falls through to the base class.
                if (control == ConnectionModel.Credentials)
                {
                    // Fields are cleared only when prompting is switched on. Switching it off
                    // keeps the current selection.
                    if (ConnectionModel.Credentials.PromptForCredential)
                    {
                        ConnectionModel.Credentials.PMProAccountName = string.Empty;
                        ConnectionModel.Credentials.PMProAccountID = string.Empty;
                        ConnectionModel.Credentials.PMProResourceName = string.Empty;
                        ConnectionModel.Credentials.PMProResourceID = string.Empty;
                    }
                    return;
                }
            }
            else if ((string)keyPath == "credentialType")
            {
                if (control == ConnectionModel.Credentials)
                {
                    // Any change of credential type drops the stored account and resource,
                    // whatever the new type is.
                    ConnectionModel.Credentials.PMProAccountName = string.Empty;
                    ConnectionModel.Credentials.PMProAccountID = string.Empty;
                    ConnectionModel.Credentials.PMProResourceName = string.Empty;
                    ConnectionModel.Credentials.PMProResourceID = string.Empty;
                    return;
                }
                
            }
            // Notifications this controller does not handle are passed to the base implementation.
            base.ObserveValue(keyPath, control, change, context);
        }

        public override bool OnBeforeOKClick()
        {
            // Base validation runs first, and its failure stops the OK click.
            if(!base.OnBeforeOKClick())
            {
                return false;
            }

            // Other credential types skip the PMPro-specific checks.
            if (ConnectionModel.Credentials.CredentialType != CredentialResolverConnectionType.PasswordManagerPro)
            {
                return true;
            }


            // PASSWORD edit mode skips the checks. Every other mode runs the full check (isBrowse
            // false), which also requires the stored IDs.
            if (ConnectionEditMode != ConnectionEditMode.PASSWORD)
            {
                if (!VerifySetting(false))
                {
                    return false;
                }
            }

            return true;
        }

        public override bool Release()
        {
            // Observers are removed only when the base release succeeds. Otherwise false is
            // returned and the subscriptions stay in place.
            if (!base.Release()) return false;

            ConnectionModel.Credentials.RemoveObserver(this, "promptForCredential", IntPtr.Zero);
            ConnectionModel.Credentials.RemoveObserver(this, "credentialType", IntPtr.Zero);

            return true;
        }
        

        #endregion

        #region Private Methods

        /// <summary>
        /// Checks run in a fixed order and stop at the first error message. The server URL is
        /// required first. The auth token is then required unless UseMyAccountSettings is set. A
        /// browse check stops after these two. Otherwise, unless prompting is on, both the resource
        /// ID and the account ID are required. Example: the URL is set, the token is empty,
        /// UseMyAccountSettings is true, PromptForCredential is false and ResourceID is empty. The
        /// result is a CredentialIsRequired message and false.
        /// </summary>
        private bool VerifySetting(bool isBrowse)
        {
            if (string.IsNullOrEmpty(ConnectionModel.Credentials.PMProWebUrl))
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.TheServerUrlIsRequired, false);
                return false;
            }

            if (string.IsNullOrEmpty(ConnectionModel.Credentials.PMProAuthToken))
            {
                if (!UseMyAccountSettings)
                {
                    var start = Kernel.UIService.ShowErrorMessage(MsgResources.TheUserNameIsRequired, false);
                    return false;
                }
            }

            // Browsing runs before any entry has been picked, so the ID checks below would always
            // fail at that point.
            if (isBrowse)
            {
                return true;
            }

            if (!ConnectionModel.Credentials.PromptForCredential)
            {
                if (string.IsNullOrEmpty(ConnectionModel.Credentials.PMProResourceID) || string.IsNullOrEmpty(ConnectionModel.Credentials.PMProAccountID))
                {
                    var start = Kernel.UIService.ShowErrorMessage(MsgResources.CredentialIsRequired, false);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Replaces the connection's PMProAuthToken with the locally resolved token, so the
        /// connection passed in is changed on success. A null result shows an error and leaves the
        /// token as it was.
        /// </summary>
        private bool ResolveLocalToken(CredentialsConnection connection)
        {
            var localToken = PMProManager.ResolveLocalToken(connection.PMProAuthToken);//Required to resolve token at the entry connection time

            if (localToken == null)
            {
                var start = Kernel.UIService.ShowErrorMessage(MsgResources.TheAccesTokenIsMissingForThisWorkstation, false);
                return false;
            }
            else
            {
                connection.PMProAuthToken = localToken;
                return true;
            }
        }

        #endregion

        #region Actions

        [Export("butBrowseClick:")]
        void butBrowseClick(NSObject sender)
        {
            // Only the URL and token are checked, because the browse dialog is what supplies the
            // IDs.
            if (!VerifySetting(true))
                return;

            if (!ResolveLocalToken(ConnectionModel.Connection.Credentials))
                return;

            // The selection dialog receives the credentials that now carry the resolved token.
            var credsResolver = Kernel.UIService.ShowSelectPMProEntry(ConnectionModel.Connection.Credentials);
            // Cancelling leaves all four stored fields unchanged.
            if (!credsResolver.Canceled)
            {
                ConnectionModel.Credentials.PMProResourceName = credsResolver.ResourceName;
                ConnectionModel.Credentials.PMProResourceID = credsResolver.ResourceID;
                ConnectionModel.Credentials.PMProAccountName = credsResolver.AccountName;
                ConnectionModel.Credentials.PMProAccountID = credsResolver.AccountID;
            }

        }

        [Export("butOpenWebsiteClick:")]
        void butOpenWebsiteClick(NSObject sender)
        {
            // An invalid URL shows an error message. Any exception thrown while validating or
            // opening the browser is only logged silently.
            try
            {
                if (!ValidationHelper.IsValidWebUrl(ConnectionModel.Credentials.PMProWebUrl))
                {
                    var start = Kernel.UIService.ShowErrorMessage(MsgResources.ThisUrlIsInvalid, false);
                    return;
                }

                // The configured port is merged into the URL before the browser opens it.
                var conn = Kernel.WebBrowserService.OpenBrowser(BusinessHelper.AddPortToHost(ConnectionModel.Credentials.PMProWebUrl, ConnectionModel.Credentials.PMProPort));
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex, true);
            }
        }

        [Export("butRefreshClick:")]
        void butRefreshClick(NSObject sender)
        {
            // Full validation means both IDs must already be stored, unless prompting is on,
            // before the names are looked up.
            if (!VerifySetting(false))
                return;

            if (!ResolveLocalToken(ConnectionModel.Connection.Credentials))
                return;


            // The names are fetched again from the server using the stored IDs and the resolved
            // token.
            ConnectionModel.Credentials.PMProResourceName = PMProManager.GetResourceName(ConnectionModel.Connection.Credentials);
            ConnectionModel.Credentials.PMProAccountName = PMProManager.GetAccountName(ConnectionModel.Connection.Credentials);

            // An empty name returned for either item also clears its matching ID, so an ID is
            // never kept next to an empty name.
            if (string.IsNullOrEmpty(ConnectionModel.Credentials.PMProResourceName))
            {
                ConnectionModel.Credentials.PMProResourceID = string.Empty;
            }
            if (string.IsNullOrEmpty(ConnectionModel.Credentials.PMProAccountName))
            {
                ConnectionModel.Credentials.PMProAccountID = string.Empty;
            }
            
        }
        #endregion

        void ReleaseDesignerOutlets()
        {
        }
    }
}

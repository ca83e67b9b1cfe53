/*
 * Edits a credential entry resolved through PMPro, with a server URL, an auth token and a chosen
 * resource and account stored by name and ID. AwakeFromNib registers observers on the credentials
 * model for PromptForCredential and PMProAuthToken, and Release removes them. Both changes can
 * clear the stored resource and account selection. The Browse and Refresh actions validate input
 * and replace the stored token with PMProManager's local token. They then fill the names and IDs
 * from a selection dialog or from PMProManager lookups. OnBeforeOKClick rejects a non-edit PMPro
 * entry that fails full validation.
 */
using System;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [EditorForTypeDescriptor(typeof(PMProCredentialResolverConnectionTypeDescriptor))]
    [Register("PMProCredentialSettingsViewController")]
    public class PMProCredentialSettingsViewController : BaseSettingsViewController
    {
        #region Constructor
        public PMProCredentialSettingsViewController(IntPtr handle) : base(handle)
        {
        }
        [Export("initWithCoder:")]
        public PMProCredentialSettingsViewController(NSCoder coder) : base(coder)
        {
        }
        public PMProCredentialSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "PMProCredentialSettingsView", NSBundle.MainBundle)
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// For example, resource "db01" and account "admin" give "db01 / admin". With both empty
        /// the result is "/", because Trim only strips the outer spaces.
        /// </summary>
        public override string DefaultName => (ConnectionModel.Credentials.PMProResourceName + " / " + ConnectionModel.Credentials.PMProAccountName).Trim();

        [Export("useMyAccountSettings")]
        public bool UseMyAccountSettings
        {
            // Only MyAccount reads as true; setting false writes Inherited, so any other source is
            // replaced by Inherited.
            get => ConnectionModel.Credentials.CredentialsConnection.HostCredentialSource == CredentialHostResolvingSource.MyAccount;
            set
            {
                WillChangeValue("useMyAccountSettings");
                ConnectionModel.Credentials.CredentialsConnection.HostCredentialSource = (value) ? CredentialHostResolvingSource.MyAccount : CredentialHostResolvingSource.Inherited;
                DidChangeValue("useMyAccountSettings");
            }
        }

        new public PMProCredentialSettingsView View => (PMProCredentialSettingsView)base.View;
        #endregion

        #region Method
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            // Each registration here must be matched by a RemoveObserver in Release.
            ConnectionModel.Credentials.AddObserver(this, "PromptForCredential".ToNSString(), NSKeyValueObservingOptions.New, IntPtr.Zero);
            ConnectionModel.Credentials.AddObserver(this, "PMProAuthToken".ToNSString(), NSKeyValueObservingOptions.New, IntPtr.Zero);
        }

        public override void ObserveValue(NSString keyPath, NSObject control, NSDictionary change, nint context)
        {
            // If the key matches but the sender is another object, control falls through to the
            // next check and finally to the base handler.
            if ((string)keyPath == "PromptForCredential")
                if (control == ConnectionModel.Credentials)
                {
                    // Only switching prompting on clears the selection; switching it off keeps the
                    // stored names and IDs.
                    if (ConnectionModel.Credentials.PromptForCredential)
                    {
                        ConnectionModel.Credentials.PMProAccountName = String.Empty;
                        ConnectionModel.Credentials.PMProAccountID = String.Empty;
                        ConnectionModel.Credentials.PMProResourceName = String.Empty;
                        ConnectionModel.Credentials.PMProResourceID = String.Empty;
                    }
                    return;
                }

            if ((string)keyPath == "PMProAuthToken")
                if (control == ConnectionModel.Credentials)
                {
                    // Any token change clears the resource and account, whatever the new value.
                    ConnectionModel.Credentials.PMProAccountName = String.Empty;
                    ConnectionModel.Credentials.PMProAccountID = String.Empty;
                    ConnectionModel.Credentials.PMProResourceName = String.Empty;
                    ConnectionModel.Credentials.PMProResourceID = String.Empty;
                    return;
                }

            // Notifications not handled above go to the base class.
            base.ObserveValue(keyPath, control, change, context);
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            // Other credential types skip the PMPro checks and are accepted once the base
            // validation passes.
            if (ConnectionModel.Credentials.CredentialType != CredentialResolverConnectionType.PMPro)
            {
                return true;
            }

            // Edit mode skips full validation and is always accepted at this point.
            if (ConnectionEditMode != ConnectionEditMode.Edit)
            {
                if (!ValidateConnection(false))
                {
                    return false;
                }
            }
            
            return true;
        }

        public override bool Release()
        {
            // If the base refuses to release, both observers stay registered.
            if (!base.Release())
                return false;

            ConnectionModel.Credentials.RemoveObserver(this, "PromptForCredential", IntPtr.Zero);
            ConnectionModel.Credentials.RemoveObserver(this, "PMProAuthToken", IntPtr.Zero);
            return true;
        }

        /// <summary>
        /// Checks run in order and the first failure shows one error and returns false. Browse
        /// passes true and stops after the URL and token checks. For example, with a URL set, an
        /// empty token, my-account settings on, prompting off and no resource ID, the result is
        /// CredentialIsRequired.
        /// </summary>
        bool ValidateConnection(bool appyToBrowseButton)
        {
            if (String.IsNullOrEmpty(ConnectionModel.Credentials.PMProWebUrl))
            {
                bool message = Kernel.UIService.ShowErrorMessage(MsgResources.TheServerUrlIsRequired);
                return false;
            }

            if (String.IsNullOrEmpty(ConnectionModel.Credentials.PMProAuthToken))
            {
                // An empty token is accepted only when the host credential source is MyAccount.
                if (!UseMyAccountSettings)
                {
                    bool message = Kernel.UIService.ShowErrorMessage(MsgResources.TheUserNameIsRequired);
                    return false;
                }
            }

            if (appyToBrowseButton)
            {
                return true;
            }

            // When prompting is on, a missing resource or account ID is allowed.
            if (!ConnectionModel.Credentials.PromptForCredential)
            {
                if (String.IsNullOrEmpty(ConnectionModel.Credentials.PMProResourceID) ||
                    String.IsNullOrEmpty(ConnectionModel.Credentials.PMProAccountID))
                {
                    Kernel.UIService.ShowErrorMessage(MsgResources.CredentialIsRequired);
                    return false;
                }
            }

            return true;
        }

        bool PMProResolveLocalToken(CredentialsConnection conn)
        {
            // A null result stops the caller; otherwise the resolved token overwrites the one on
            // the passed credentials.
            string localToken = PMProManager.ResolveLocalToken(conn.PMProAuthToken);
            if (localToken == null)
            {
                bool message = Kernel.UIService.ShowErrorMessage(MsgResources.TheAccesTokenIsMissingForThisWorkstation);
                return false;
            }
            conn.PMProAuthToken = localToken;
            return true;
        }
        #endregion

        #region Action
        [Action("butBrowseClick:")]
        void butBrowseClick(NSObject obj)
        {
            if (!ValidateConnection(true))
                return;

            if (!PMProResolveLocalToken(ConnectionModel.Connection.Credentials))
                return;

            // A canceled dialog leaves all four fields unchanged.
            var dialog = Kernel.UIService.ShowSelectPMProEntry(ConnectionModel.Connection.Credentials);
            if (!dialog.Canceled)
            {
                ConnectionModel.Credentials.PMProResourceName = dialog.ResourceName;
                ConnectionModel.Credentials.PMProResourceID = dialog.ResourceID;
                ConnectionModel.Credentials.PMProAccountName = dialog.AccountName;
                ConnectionModel.Credentials.PMProAccountID = dialog.AccountID;
            }
        }

        [Action("butOpenWebsiteClick:")]
        void butOpenWebsiteClick(NSObject obj)
        {
            // Errors from the URL check or the browser launch are logged silently and not shown to
            // the user.
            try
            {
                if (!ValidationHelper.IsValidWebUrl(ConnectionModel.Credentials.PMProWebUrl))
                {
                    bool message = Kernel.UIService.ShowErrorMessage(MsgResources.ThisUrlIsInvalid);
                    return;
                }

                // The configured port is combined with the URL before the browser opens it.
                var ret = Kernel.WebBrowserService.OpenBrowser(BusinessHelper.AddPortToHost(ConnectionModel.Credentials.PMProWebUrl, ConnectionModel.Credentials.PMProPort));                
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
            }
        }

        [Action("butRefreshClick:")]
        void butRefreshClick(NSObject obj)
        {
            if (!ValidateConnection(false))
                return;

            if (!PMProResolveLocalToken(ConnectionModel.Connection.Credentials))
                return;

            // The names are looked up from the current IDs; the IDs are kept unless the matching
            // name comes back empty.
            ConnectionModel.Credentials.PMProResourceName = PMProManager.GetResourceName(ConnectionModel.Connection.Credentials);
            ConnectionModel.Credentials.PMProAccountName = PMProManager.GetAccountName(ConnectionModel.Connection.Credentials);

            // For example, an empty resource name clears the resource ID while the account ID
            // stays as it was.
            if (String.IsNullOrEmpty(ConnectionModel.Credentials.PMProResourceName))
                ConnectionModel.Credentials.PMProResourceID = String.Empty;

            if (String.IsNullOrEmpty(ConnectionModel.Credentials.PMProAccountName))
                ConnectionModel.Credentials.PMProAccountID = String.Empty;
        }
        #endregion
    }
}

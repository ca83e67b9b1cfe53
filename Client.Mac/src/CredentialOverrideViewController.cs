/*
 * Override host for credential entries that replaces the tab layout with a full entry editor.
 * LoadView builds a ConnectionCredentialsOverrideViewController for the override's credentials
 * connection, wraps it in a ConnectionHostViewController, and takes the host's view as its own.
 * OnBeforeOKClick copies the override flag back to the override, Release frees both child
 * controllers, and CreateOverride gives new overrides a fresh credential connection.
 */
using System;

using Foundation;

using Client.Scaffolds;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    public class CredentialOverrideViewController : BaseOverrideTabHostController
    {
        private ConnectionHostViewController connectionHostView;
        private ConnectionCredentialsOverrideViewController overrideView;

        public CredentialOverrideViewController(IntPtr handle) : base(handle)
        {
        }

        [Export ("initWithCoder:")]
        public CredentialOverrideViewController(NSCoder coder) : base (coder)
        {
        }

        public CredentialOverrideViewController(BaseConnectionOverride connectionOverride, Connection connection, ConnectionOverrideMode overrideMode) : base(string.Empty, connectionOverride, connection, overrideMode)
        {
        }

        public override void LoadView()
        {
            // Reads ConnectionOverride.CredentialsConnection, so the override must already carry a
            // credentials connection when the view loads.
            this.overrideView = new ConnectionCredentialsOverrideViewController(this.ConnectionOverride.CredentialsConnection)
            {
                OverrideCredentials = this.ConnectionOverride.OverrideCredential
            };
            // The host edits the same credentials connection as a Credential entry and receives
            // the dialog's current override mode.
            this.connectionHostView = new ConnectionHostViewController(this.overrideView, this.ConnectionOverride.CredentialsConnection, ConnectionType.Credential, this.overrideMode, ConnectionEditMode.Default)
            {
                ShowSidebar = true,
                CanChangeType = true
            };
            this.View = this.connectionHostView.View;
        }

        /// <summary>No tabs: LoadView shows the entry host view in their place.</summary>
        protected override void LoadTabs()
        {
        }

        public override bool OnBeforeOKClick()
        {
            // If base validation fails, the override's OverrideCredential flag keeps its previous
            // value.
            if (!base.OnBeforeOKClick())
                return false;

            if (this.overrideView != null)
            {
                this.ConnectionOverride.OverrideCredential = this.overrideView.OverrideCredentials;
            }

            return true;
        }

        public override bool Release()
        {
            // When the base refuses release, both child controllers are kept alive and false is
            // returned.
            if (!base.Release())
                return false;

            this.overrideView?.Release();
            this.overrideView = null;
            this.connectionHostView?.Release();
            this.connectionHostView = null;

            return true;
        }

        protected override BaseConnectionOverride CreateOverride()
        {
            BaseConnectionOverride connectionOverride = base.CreateOverride();
            // New overrides start with a new Credential-type connection, which LoadView then
            // edits.
            connectionOverride.CredentialsConnection = Kernel.ConnectionService.CreateConnectionInstance(ConnectionType.Credential);

            return connectionOverride;
        }
    }
}

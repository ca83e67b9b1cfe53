/*
 * Tab host for overriding a regular connection. LoadTabs adds a General tab, a Settings tab when
 * the connection type has an override editor, a VPN credential tab and an Advanced tab, in that
 * order. PAM credential support for the General tab is enabled only when the constructor flag and
 * several data source conditions all hold.
 */
using System;

using Foundation;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    public class ConnectionOverrideViewController : BaseOverrideTabHostController
    {
        private readonly bool supportPamCredentials;
        private Connection connection;

        public ConnectionOverrideViewController(IntPtr handle) : base (handle)
        {
        }
        
        [Export ("initWithCoder:")]
        public ConnectionOverrideViewController(NSCoder coder) : base (coder)
        {
        }
        public ConnectionOverrideViewController(BaseConnectionOverride connectionOverride, Connection connection, ConnectionOverrideMode overrideMode, bool supportPamCredentials) : base (string.Empty, connectionOverride, connection, overrideMode)
        {
            this.connection = connection;
            // Stored PAM support requires MultiOverride mode; in any other mode it is false
            // whatever the caller passes.
            this.supportPamCredentials = supportPamCredentials && overrideMode == ConnectionOverrideMode.MultiOverride;
        }

        protected override void LoadTabs()
        {
            var supportPAM = false;

            // Only an RDMS data source can enable PAM, and all five conditions must hold; any
            // other data source leaves it false.
            if (ConnectionManager.DataSource is RDMSConnectionDataSource dataSource)
            {
                if (dataSource.ServerInfo.PamEnabled && dataSource.SupportPAM && !PrivateConnectionManager.IsCurrent && this.supportPamCredentials && dataSource.SupportOverrideConnectionCredentialsWithPAM)
                {
                    supportPAM = true;
                }
            }

            this.AddTab(UIResources.gbGeneral, new ConnectionOverrideGeneralTabViewController(this.connection.ID, supportPAM));

            var descriptor = Kernel.ConnectionTypeService.Find(this.connection);

            // The Settings tab is skipped when no descriptor matches or the factory returns no
            // controller.
            if (descriptor != null)
            {
                var settingsOverride = ViewControllerFactories.OverrideSettingsView.CreateController(descriptor);

                if (settingsOverride != null)
                {
                    this.AddTab(UIResources.gbSettings, settingsOverride);
                }
            }

            // The VPN credential tab never offers PAM options.
            this.AddVPNCredentialTab(UIResources.gbVPN, new CredentialOverrideTabViewController(false));

            this.AddTab(UIResources.gbAdvanced, new ConnectionOverrideMoreTabViewController());
        }
    }
}

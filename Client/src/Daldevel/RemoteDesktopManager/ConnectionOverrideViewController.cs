/*
 * Builds the tab set for the dialog that overrides a connection's settings. The third constructor
 * stores the connection and narrows the PAM flag to session-admin mode. The base class then calls
 * LoadTabs, which checks the data source and server for PAM support to decide whether the general
 * tab gets its VPN option. It then adds the tabs in a fixed order: general, an optional settings
 * tab for the connection type, VPN credentials, and advanced.
 */
using System;
using System.Linq;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;


namespace Daldevel.RemoteDesktopManager
{
    public class ConnectionOverrideViewController : BaseOverrideTabHostController
    {
        private readonly bool _supportPamCredentials;
        /// <summary>
        /// Only the third constructor sets this field, and LoadTabs reads its ID, so instances
        /// built from a handle or a coder leave it null.
        /// </summary>
        private Connection _connection;
        #region c-tors

        // Called when created from unmanaged code
        public ConnectionOverrideViewController(IntPtr handle) : base(handle)
        {
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public ConnectionOverrideViewController(NSCoder coder) : base(coder)
        {
        }

        // Call to load from the XIB/NIB file
        public ConnectionOverrideViewController(BaseConnectionOverride connectionOverride, Connection connection, ConnectionOverrideMode overrideMode, bool supportPamCredentials) 
            : base(String.Empty, connectionOverride, connection, overrideMode)
        {
            _connection = connection;

            // PAM credentials count only in session-admin mode; a caller passing true in any other
            // mode still gets false here.
            _supportPamCredentials = supportPamCredentials && overrideMode == ConnectionOverrideMode.SessionAdmin;
        }

        #endregion

        protected override void LoadTabs()
        {
            // Set to true only when every nested check below passes. For example, a non-RDMS data
            // source leaves it false.
            bool showVPNTab = false;

            var ds = ConnectionManager.DataSource as RDMSConnectionDataSource;
            if (ds != null)
            {
                if (ds.ServerInfo.PamEnabled)
                {
                    if (ds.SupportPAM)
                    {
                        // Connections from the private connection manager never get the PAM
                        // option, even when the server and data source support it.
                        if (!PrivateConnectionManager.IsCurrent && _supportPamCredentials)
                        {
                            if (ds.SupportOverrideConnectionCredentialsWithPAM)
                            {
                                showVPNTab = true;
                            }
                        }
                    }
                }
            }

            
                AddTab(UIResources.gbGeneral, new ConnectionOverrideGeneralTabViewController(_connection.ID, showVPNTab));

                // The settings tab is added only when the connection's type has a descriptor and
                // the factory returns a controller for it; otherwise the VPN tab follows General
                // directly.
                var connectionTypeDescriptor = Kernel.ConnectionTypeService.Find(_connection);
                if (connectionTypeDescriptor != null)
                {
                    var settingsView = ViewControllerFactories.OverrideSettingsView.CreateController(connectionTypeDescriptor);
                    if (settingsView != null)
                    {
                        AddTab(UIResources.gbSettings, settingsView);
                    }
                }

            // This tab is added on every call, whatever showVPNTab is; that flag only reaches the
            // general tab.
            AddVPNCredentialTab(UIResources.gbVPN, new CredentialOverrideTabViewController(false));

            AddTab(UIResources.gbAdvanced, new ConnectionOverrideMoreTabViewController());
        }
    }

}

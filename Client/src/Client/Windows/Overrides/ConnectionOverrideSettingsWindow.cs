/*
 * Full override window for a single connection, with up to six pages chosen by connection type,
 * each loaded from the shared ConnectionOverride. The General page is always present. A
 * type-specific Settings page comes from a factory keyed by the connection type descriptor. The
 * Tools and VPN credential pages, Custom fields and Advanced are skipped for Terminal or IoT
 * device types, as set out below. Saving runs each page's SaveConnectionFromControls and then
 * copies the Tools and VPN credential data into the override. The option change dispatcher is
 * signalled ready once construction ends, even if building a page throws.
 */
using Client.Helpers;
using Client.Interfaces;
using Client.Macros;
using Client.Views;
using Client.Views.Connections.Overrides;
using Client.Views.Connections.Overrides.General;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gdk;
using Gtk;

namespace Client.Windows.Overrides
{
    public class ConnectionOverrideSettingsWindow : BaseConnectionOverrideSettingsWindow
    {
        private readonly BaseConnectionOverrideView specificView;
        private readonly ConnectionOverrideGeneralSettingsView generalView;
        private readonly CredentialOverrideSettingsView toolsView;
        private readonly CredentialOverrideSettingsView vpnView;
        private readonly ConnectionOverrideCustomFieldsSettingsView customFieldsSettingsView;
        private readonly ConnectionOverrideAdvancedSettingsView advancedView;

        #region Construtor

        public ConnectionOverrideSettingsWindow(BaseConnectionOverride connectionOverride, Connection connection, ConnectionOverrideMode overrideMode, bool supportPamCredentials = false)
            : base(connectionOverride, connection, overrideMode, supportPamCredentials)
        {
            // The finally block makes sure OptionChangeManager is told the dispatcher is ready
            // even when a page constructor throws.
            try
            {
                // True for every Terminal connection, whatever its subtype.
                var isTerminalConnectionSsh = connectionType == ConnectionType.Terminal;
                var isIoTDevice = connectionType == ConnectionType.IoTDevice;
                var connectionTypeDescriptor = ConnectionTypeManager.Find(Engine, connectionType, connectionSubType);

                generalView = new ConnectionOverrideGeneralSettingsView(Engine, connection, ConnectionOverride, this.overrideMode);
                generalView.ShowPamCredentials = this.supportPamCredentials;
                // The display and jump sections share one flag: both are shown unless the type is
                // Terminal or IoT device.
                generalView.ShowDisplay = generalView.ShowJump = !isTerminalConnectionSsh && !isIoTDevice;
                generalView.ShowCredential = connectionTypeDescriptor.SupportCredentials;
                generalView.ShowExistingCredentials = !isTerminalConnectionSsh;
                generalView.LoadConnectionInControls(ConnectionOverride);
                AddPage(generalView, UIResources.lblGeneral, ImageResources.GetSvgSmallImage(SvgNames.General, ImagePaletteType.Standard).ToPixbuf());

                // The factory result is cast with "as", so a view of another type, or no view at
                // all, leaves specificView null and the Settings page is left out.
                specificView = SettingsViewFactories.OverrideSettingsView.Create(Kernel.ConnectionTypeService.Find(Engine, connection.ConnectionType, connection.ConnectionSubType), [Engine, connection, ConnectionOverride, this.overrideMode]) as BaseConnectionOverrideView;
                if (specificView != null && !isTerminalConnectionSsh)
                {
                    specificView.ShowPamCredentials = this.supportPamCredentials;
                    specificView.LoadConnectionInControls(ConnectionOverride);
                    AddPage(specificView, UIResources.lblSettings, ImageResources.GetSvgSmallImage(SvgNames.GeneralSettings, ImagePaletteType.Standard).ToPixbuf());
                }

                // Terminal connections does not support tools, VPN and advanced connections settings
                if (!isTerminalConnectionSsh && !isIoTDevice)
                {
                    // Tools and VPN reuse the same credential page class, each with its own data
                    // object. Embedded credentials are hidden on both.
                    toolsView = new CredentialOverrideSettingsView(Engine, connection, ConnectionOverride, this.overrideMode);
                    toolsView.ShowPamCredentials = this.supportPamCredentials;
                    toolsView.ShowEmbeddedCredentials = false;
                    // Reading the field directly is fine here, because the getter already ran when
                    // the General page was built and stored an override. The override first fills
                    // the page's CredentialOverrideData, and the page then loads its controls from
                    // that data.
                    this.connectionOverride.LoadToolsCredentialInControls(toolsView.CredentialOverrideData);
                    toolsView.LoadConnectionInControls(toolsView.CredentialOverrideData);
                    AddPage(toolsView, UIResources.lblTools, ImageResources.GetSvgSmallImage(SvgNames.ToolsSettings, ImagePaletteType.Standard).ToPixbuf());

                    vpnView = new CredentialOverrideSettingsView(Engine, connection, ConnectionOverride, this.overrideMode);
                    vpnView.ShowPamCredentials = this.supportPamCredentials;
                    vpnView.ShowEmbeddedCredentials = false;
                    this.connectionOverride.LoadVPNCredentialInControls(vpnView.CredentialOverrideData);
                    vpnView.LoadConnectionInControls(vpnView.CredentialOverrideData);
                    AddPage(vpnView, UIResources.gbVPNSettings, ImageResources.GetSvgSmallImage(SvgNames.VPN, ImagePaletteType.Standard).ToPixbuf());
                }

                // Custom fields are left out only for IoT devices. Example: a Terminal connection
                // ends up with two pages, General and Custom fields. An IoT device gets General,
                // plus Settings when the factory returns a view.
                if (!isIoTDevice)
                {
                    customFieldsSettingsView = new ConnectionOverrideCustomFieldsSettingsView(Engine, connection, ConnectionOverride, this.overrideMode);
                    AddPage(customFieldsSettingsView, UIResources.gbCustomFields, ImageResources.GetSvgSmallImage(SvgNames.CustomField, ImagePaletteType.Standard).ToPixbuf());
                }

                if (!isTerminalConnectionSsh && !isIoTDevice)
                {
                    advancedView = new ConnectionOverrideAdvancedSettingsView(Engine, connection, ConnectionOverride, this.overrideMode);
                    advancedView.LoadConnectionInControls(ConnectionOverride);
                    AddPage(advancedView, UIResources.lblAdvanced, ImageResources.GetSvgSmallImage(SvgNames.Advanced, ImagePaletteType.Standard).ToPixbuf());
                    if (specificView != null)
                    {
                        // The Settings page is made visible only in this branch, that is, when the
                        // type is neither Terminal nor IoT device.
                        specificView.Visible = true;
                    }
                }

                // Shows the General page, which is always the first page added.
                SelectFirstPage();
            }
            finally
            {
                OptionChangeManager.SignalDispatcherReady(this);
            }
        }

        #endregion

        #region Protected function

        /// <summary>
        /// Pages are saved in stack order: General, Settings, Tools, VPN, Custom fields and
        /// Advanced, whichever of them exist.
        /// </summary>
        protected override void Save(BaseConnectionOverride newConnectionOverride)
        {
            foreach (var child in settingsStack.Children)
            {
                if (child is not IConnectionOverrideSettingPage settingPage)
                {
                    return;
                }

                settingPage.SaveConnectionFromControls(newConnectionOverride);

                // Tools and VPN are the same class, so reference identity decides which override
                // slot receives the data. This copy runs after the page's general save.
                if (settingPage is CredentialOverrideSettingsView credentialOverrideSettingsView)
                {
                    if (ReferenceEquals(credentialOverrideSettingsView, toolsView))
                    {
                        newConnectionOverride.SaveToolsCredentialFromControls(toolsView.CredentialOverrideData);
                    }
                    else if (ReferenceEquals(credentialOverrideSettingsView, vpnView))
                    {
                        newConnectionOverride.SaveVPNCredentialFromControls(vpnView.CredentialOverrideData);
                    }
                }
            }

            base.Save(newConnectionOverride);
        }

        #endregion
    }
}

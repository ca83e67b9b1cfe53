/*
 * Builds the full override dialog for a single connection, and the connection type decides which
 * pages are added. General is always added, and the type-specific Settings page is added when the
 * factory yields one and the type is not TerminalConsole. Tools, VPN and Advanced are added only
 * when the type is neither TerminalConsole nor ApacheGuac, and Custom fields is added unless the
 * type is ApacheGuac. Pages appear in the list in the order they are added, and General is
 * selected first. Credential pages work on their own credential data, which is copied from the
 * override on load and back into it on save.
 */
using Client.Interfaces;
using Client.Views.Connections.Overrides;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

using Gtk;

namespace Client.Windows.Overrides;

public class ConnectionOverrideSettingsWindow : BaseConnectionOverrideSettingsWindow
{
    private readonly BaseConnectionOverrideView specificView;
    private readonly ConnectionOverrideGeneralSettingsView generalView;
    private readonly CredentialOverrideSettingsView toolsView;
    private readonly CredentialOverrideSettingsView vpnView;
    private readonly ConnectionOverrideCustomFieldsSettingsView customFieldsSettingsView;
    private readonly ConnectionOverrideAdvancedSettingsView advancedView;

    public ConnectionOverrideSettingsWindow(BaseConnectionOverride connectionOverride, Connection connection, ConnectionOverrideMode overrideMode, bool supportPamCredentials = false) : base(
        connectionOverride, connection, overrideMode, supportPamCredentials)
    {
        // The finally block signals the dispatcher ready even when building a page throws; the
        // exception still reaches the caller.
        try
        {
            var isConsolessConnection = connectionType == ConnectionType.TerminalConsole;
            var isGuacamoleConnection = connectionType == ConnectionType.ApacheGuac;

            var descriptor = ConnectionTypeManager.Find(connectionType, connectionSubType);

            generalView = new ConnectionOverrideGeneralSettingsView(connection, ConnectionOverride, overrideMode)
            {
                ShowPamCredentials = this.supportPamCredentials,
                ShowDisplay = !(isConsolessConnection || isGuacamoleConnection),
                ShowCredential = descriptor.SupportCredentials,
                ShowExistingCredentials = !isConsolessConnection
            };

            generalView.ShowJump = generalView.ShowDisplay;

            generalView.LoadConnectionInControls(ConnectionOverride);
            AddPage(
                generalView,
                UIResources.lblGeneral,
                Daldevel.RemoteDesktopManager.Extensions.ToPixbuf(ImageResources.GetSvgSmallImage(SvgNames.General)));

            // The factory result is cast with as, so a view that is not a
            // BaseConnectionOverrideView leaves specificView null and no Settings page is added.
            specificView = SettingsViewFactories.OverrideSettingsView.Create(Kernel.ConnectionTypeService.Find(connection.ConnectionType, connection.ConnectionSubType), connection, ConnectionOverride, this.overrideMode) as BaseConnectionOverrideView;

            if (specificView != null && !isConsolessConnection)
            {
                specificView.ShowPamCredentials = this.supportPamCredentials;
                specificView.LoadConnectionInControls(ConnectionOverride);
                AddPage(
                    specificView,
                    UIResources.lblSettings,
                    Daldevel.RemoteDesktopManager.Extensions.ToPixbuf(ImageResources.GetSvgSmallImage(SvgNames.GeneralSettings)));
            }

            if (!isConsolessConnection && !isGuacamoleConnection)
            {
                toolsView = new CredentialOverrideSettingsView(connection, ConnectionOverride, overrideMode);
                toolsView.ShowPamCredentials = this.supportPamCredentials;
                // The field can be used directly because reading ConnectionOverride above already
                // filled it. The tools credentials are copied into the view's own data first, and
                // the controls are then loaded from that data.
                this.connectionOverride.LoadToolsCredentialInControls(toolsView.CredentialOverrideData);
                toolsView.LoadConnectionInControls(toolsView.CredentialOverrideData);
                AddPage(
                    toolsView,
                    UIResources.lblTools,
                    Daldevel.RemoteDesktopManager.Extensions.ToPixbuf(ImageResources.GetSvgSmallImage(SvgNames.ToolsSettings)));

                // Same steps as the tools page, but for the VPN credentials.
                vpnView = new CredentialOverrideSettingsView(connection, ConnectionOverride, overrideMode);
                vpnView.ShowPamCredentials = this.supportPamCredentials;
                this.connectionOverride.LoadVPNCredentialInControls(vpnView.CredentialOverrideData);
                vpnView.LoadConnectionInControls(vpnView.CredentialOverrideData);
                AddPage(
                    vpnView,
                    UIResources.gbVPNSettings,
                    Daldevel.RemoteDesktopManager.Extensions.ToPixbuf(ImageResources.GetSvgSmallImage(SvgNames.VPN)));
            }

            if (!isGuacamoleConnection)
            {
                customFieldsSettingsView = new ConnectionOverrideCustomFieldsSettingsView(connection, ConnectionOverride, overrideMode);
                // The override's custom fields are copied into the object the view exposes as
                // ConnectionOverride before its controls are loaded.
                this.connectionOverride.LoadCustomFieldsInControls(customFieldsSettingsView.ConnectionOverride);
                customFieldsSettingsView.LoadConnectionInControls(ConnectionOverride);
                AddPage(
                    customFieldsSettingsView,
                    UIResources.gbCustomFields,
                    Daldevel.RemoteDesktopManager.Extensions.ToPixbuf(ImageResources.GetSvgSmallImage(SvgNames.CustomField)));
            }

            if (!isConsolessConnection && !isGuacamoleConnection)
            {
                advancedView = new ConnectionOverrideAdvancedSettingsView(Engine, connection, ConnectionOverride, overrideMode);
                advancedView.LoadConnectionInControls(ConnectionOverride);
                AddPage(
                    advancedView,
                    UIResources.lblAdvanced,
                    Daldevel.RemoteDesktopManager.Extensions.ToPixbuf(ImageResources.GetSvgSmallImage(SvgNames.Advanced)));

                // specificView is set visible only here, that is, when the type is neither
                // TerminalConsole nor ApacheGuac.
                if (specificView != null)
                {
                    specificView.Visible = true;
                }
            }

            SelectFirstPage();
        }
        finally
        {
            OptionChangeManager.SignalDispatcherReady(this);
        }
    }

    /// <summary>
    /// Pages are saved in stack order. A credential page writes its controls into its own
    /// credential data, which is then copied into the override as tools or VPN credentials,
    /// depending on which view it is. Every other page writes straight into the override. A child
    /// that is not a setting page ends the method before base.Save, so the dialog stays open.
    /// </summary>
    protected override void Save(BaseConnectionOverride newConnectionOverride)
    {
        foreach (var item in this.settingsStack.Children)
        {
            if (item is not IConnectionOverrideSettingPage view)
            {
                return;
            }

            if (view is CredentialOverrideSettingsView v)
            {
                v.SaveConnectionFromControls(v.CredentialOverrideData);
                if (v == toolsView)
                {
                    newConnectionOverride.SaveToolsCredentialFromControls(this.toolsView.CredentialOverrideData);
                }
                else if (v == vpnView)
                {
                    newConnectionOverride.SaveVPNCredentialFromControls(this.vpnView.CredentialOverrideData);
                }
            }
            else
            {
                view.SaveConnectionFromControls(newConnectionOverride);
            }
        }

        base.Save(newConnectionOverride);
    }
}

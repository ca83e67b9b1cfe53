/*
 * Builds the override dialog for a connection group, which has a single General page. On save,
 * that page writes into the override before the base class closes the dialog.
 */
using Client.Interfaces;
using Client.Views.Connections.Overrides;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

using Gtk;

namespace Client.Windows.Overrides;

public class ConnectionGroupOverrideSettingsWindow : BaseConnectionOverrideSettingsWindow
{
    private readonly ConnectionOverrideGeneralSettingsView generalView;

    public ConnectionGroupOverrideSettingsWindow(BaseConnectionOverride connectionOverride, Connection connection, ConnectionOverrideMode overrideMode, bool supportPamCredentials = false) : base(
        connectionOverride, connection, overrideMode, supportPamCredentials)
    {
        // Local console connections do not get the existing-credentials choice.
        var isCredentialOverrideDisabled = connectionType == ConnectionType.LocalConsole;

        var descriptor = ConnectionTypeManager.Find(connectionType, connectionSubType);

        // Display options are never shown for groups, and the credential section is shown only
        // when the connection type supports credentials.
        generalView = new ConnectionOverrideGeneralSettingsView(connection, ConnectionOverride, overrideMode)
        {
            ShowPamCredentials = this.supportPamCredentials,
            ShowDisplay = false,
            ShowCredential = descriptor.SupportCredentials,
            ShowExistingCredentials = !isCredentialOverrideDisabled,
        };

        generalView.LoadConnectionInControls(ConnectionOverride);
        AddPage(
            generalView,
            UIResources.lblGeneral,
            Daldevel.RemoteDesktopManager.Services.Extensions.ToPixbuf(ImageResources.GetSvgSmallImage(SvgNames.General)));

        SelectFirstPage();
    }

    /// <summary>
    /// Every stack child is expected to be a setting page; the first child that is not ends the
    /// method before base.Save runs, so the dialog is not closed.
    /// </summary>
    protected override void Save(BaseConnectionOverride newConnectionOverride)
    {
        foreach (var item in this.settingsStack.Children)
        {
            if (item is not IConnectionOverrideSettingPage view)
            {
                return;
            }

            view.SaveConnectionFromControls(newConnectionOverride);
        }

        base.Save(newConnectionOverride);
    }
}

/*
 * Builds the override dialog for a data entry, which has a single credential page shown under the
 * General title. On save, that page writes into the override and its credential data is then
 * copied in as the override's credential.
 */
using Client.Interfaces;
using Client.Views.Connections.Overrides;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

using Gtk;

namespace Client.Windows.Overrides;

public class DataEntryOverrideSettingsWindow : BaseConnectionOverrideSettingsWindow
{
    private readonly CredentialOverrideSettingsView credentialView;

    public DataEntryOverrideSettingsWindow(BaseConnectionOverride connectionOverride, Connection connection, ConnectionOverrideMode overrideMode, bool supportPamCredentials = false) : base(
        connectionOverride, connection, overrideMode, supportPamCredentials)
    {
        credentialView = new CredentialOverrideSettingsView(connection, ConnectionOverride, overrideMode)
        {
            ShowPamCredentials = this.supportPamCredentials,
        };

        // The override's credential is copied into the view's own credential data before the
        // controls are loaded.
        this.connectionOverride.LoadCredentialInControls(credentialView.CredentialOverrideData);
        credentialView.LoadConnectionInControls(ConnectionOverride);
        AddPage(
            credentialView,
            UIResources.lblGeneral,
            Daldevel.RemoteDesktopManager.Services.Extensions.ToPixbuf(ImageResources.GetSvgSmallImage(SvgNames.GeneralSettings)));

        SelectFirstPage();
    }

    /// <summary>
    /// The credential page is saved in two steps: first into the override itself, then through its
    /// credential data. A child that is not a setting page ends the method before base.Save.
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

            if (view is CredentialOverrideSettingsView v && v == this.credentialView)
            {
                newConnectionOverride.SaveCredentialFromControls(this.credentialView.CredentialOverrideData);
            }
        }

        base.Save(newConnectionOverride);
    }
}

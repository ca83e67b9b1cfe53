/*
 * Hosts the asset settings pages in a notebook, all built on the same connection, and passes save,
 * view-only and option-change calls on to them. The Contact page is left out for group
 * connections.
 */
using Client.Utils;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.Connections.AssetSettings;

public class ConnectionAssetSettingsView : BaseConnectionSettingsView, Interfaces.IOptionChangeAware
{
    [Builder.Object] private readonly Notebook notebook;

    public ConnectionAssetSettingsView(Connection connection) : base(connection)
    {
        notebook.AppendPage(new ConnectionAssetSettingsSummaryView(Connection), new Label(UIResources.lblSummary));
        notebook.AppendPage(new ConnectionAssetSettingsNetworkView(Connection), new Label(UIResources.lblNetwork));
        notebook.AppendPage(new ConnectionAssetSettingsSoftwareView(Connection), new Label(UIResources.lblSoftware));
        notebook.AppendPage(new ConnectionAssetSettingsHardwareView(Connection), new Label(UIResources.lblHardware));
        notebook.AppendPage(new ConnectionAssetSettingsLocationView(Connection), new Label(UIResources.lblLocation));

        if (Connection.ConnectionType != ConnectionType.Group)
            notebook.AppendPage(new ConnectionAssetSettingsContactView(Connection), new Label(UIResources.lblContact));

        notebook.AppendPage(new ConnectionAssetSettingsPurchaseView(Connection), new Label(UIResources.lblPurchase));
        notebook.AppendPage(new ConnectionAssetSettingsNotesView(Connection), new Label(UIResources.lblNotes));
    }

    /// <summary>
    /// Saves pages in tab order and stops at the first failure, so later pages are not written
    /// while earlier ones already are.
    /// </summary>
    public override bool SaveInConnection(Connection connectionToSave)
    {
        foreach (var item in notebook)
            if (item is Interfaces.IConnectionSettingPage page)
                if (!page.SaveInConnection(connectionToSave))
                    return false;

        return true;
    }

    /// <summary>
    /// Beyond the base behaviour, only the contact page gets an extra SetViewMode call.
    /// </summary>
    public override void SetViewOnly()
    {
        base.SetViewOnly();

        foreach (var item in notebook)
            if (item is ConnectionAssetSettingsContactView contactView)
                contactView.SetViewMode();
    }

    /// <summary>
    /// "Host" sets the network page's host and "TeamChanged" selects the team on the summary page
    /// through its ID setter; other names, or values that are not strings, are ignored.
    /// </summary>
    public void OptionChanged(string optionName, object option)
    {
        switch (optionName)
        {
            case "Host" when option is string host:
                foreach (var item in notebook)
                    if (item is ConnectionAssetSettingsNetworkView networkView)
                        networkView.Host = host;

                break;

            case "TeamChanged" when option is string teamId:
                foreach (var item in notebook)
                    if (item is ConnectionAssetSettingsSummaryView summaryView)
                        summaryView.ContactTeamLinkID = teamId;

                break;
        }
    }
}

using Client.Utils;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Linux.Tests;

public partial class StartTests
{
    /// <summary>A gateway with neither a saved password nor a linked credential opens on the local computer option.</summary>
    [Fact]
    public void AGatewayWithoutASavedPasswordOpensOnTheLocalComputerOption()
    {
        Start();
        Assert.True(gtk.Run(() =>
        {
            var dialog = new GatewayCredentialsWindow(new Connection { ConnectionType = ConnectionType.RDPConfigured });
            var local = Field<Gtk.RadioButton>(dialog, "rbLocalComputer").Active;
            dialog.Destroy();
            return local;
        }));
    }

    /// <summary>
    /// The vault option the user picks for a gateway stays picked, its credential (the list starts on the prompt) is
    /// saved, and the gateway opens on it again.
    /// </summary>
    [Fact]
    public void AGatewayCredentialChosenInTheVaultOpensAgainOnTheVault()
    {
        Start();
        var saved = gtk.Run(() =>
        {
            var dialog = new GatewayCredentialsWindow(new Connection { ConnectionType = ConnectionType.RDPConfigured });
            Field<Gtk.RadioButton>(dialog, "rbVault").Active = true;
            Descendants(dialog).OfType<Gtk.Button>().Single(b => b.Name == "lblSave").Click();
            dialog.Destroy();
            return dialog.Connection;
        });

        // Opened again as its page does; a warning that the linked credential wasn't found is closed as a user would.
        GatewayCredentialsWindow reopened = null;
        gtk.Run(() => GLib.Idle.Add(() =>
        {
            reopened = new GatewayCredentialsWindow(saved);
            return false;
        }));
        Assert.True(SpinWait.SpinUntil(() => gtk.Run(() =>
        {
            Gtk.Window.ListToplevels().OfType<Client.Windows.Messages.ActionsMessageDialog>().FirstOrDefault(d => d.Visible)?.Respond(Gtk.ResponseType.Ok);
            return reopened != null;
        }), TimeSpan.FromSeconds(30)));

        Assert.True(gtk.Run(() => Field<Gtk.RadioButton>(reopened, "rbVault").Active));
        gtk.Run(reopened.Destroy);
    }

    /// <summary>A saved advanced database setting whose value holds '=' (a connection string) keeps its whole value.</summary>
    [Fact]
    public void AnAdvancedDatabaseSettingKeepsTheEqualsSignsOfItsValue()
    {
        Start();
        Assert.Equal("ConnectionStringEx=Application Intent=ReadOnly;MultiSubnetFailover=True" + Environment.NewLine, gtk.Run(() =>
        {
            var dialog = new DatabaseAdvancedSettingsWindow(["ConnectionStringEx", "Encrypt"])
            {
                AdvancedSettings = "ConnectionStringEx=Application Intent=ReadOnly;MultiSubnetFailover=True\n"
            };
            var settings = dialog.AdvancedSettings;
            dialog.Destroy();
            return settings;
        }));
    }

    /// <summary>The Standard edition of a new Azure database starts on a maximum size it offers.</summary>
    [Fact]
    public void TheStandardAzureEditionStartsOnAMaximumSize()
    {
        Start();
        Assert.Equal("500 MB", gtk.Run(() =>
        {
            var dialog = new DataSourceAzureDatabaseCreationWindow();
            Field<Gtk.ComboBox>(dialog, "cbEdition").SetValue(AzureDatabaseEdition.Standard);
            var size = dialog.MaxSize;
            dialog.Destroy();
            return size;
        }));
    }

    /// <summary>The export of several entries as CSV is titled for CSV.</summary>
    [Fact]
    public void TheCsvExportOfSeveralEntriesIsTitledForCsv()
    {
        Start();
        Assert.Equal(UIResources.gbExportConnections_WizardTitle_Csv, gtk.Run(() =>
        {
            var dialog = new Client.Windows.Export.ExportMultipleConnectionsWindow([], ConnectionExportType.Csv);
            var title = Field<Gtk.Label>(dialog, "lblTitle").Text;
            dialog.Destroy();
            return title;
        }));
    }
}

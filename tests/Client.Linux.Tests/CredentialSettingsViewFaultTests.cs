using Client.Utils;
using Client.Views.Connections.CredentialSettings;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

public partial class StartTests
{
    /// <summary>A saved credential entry of the kind, with the given settings.</summary>
    static Connection CredentialEntry(CredentialResolverConnectionType kind, Action<CredentialsConnection> settings)
    {
        var entry = new Connection { ConnectionType = ConnectionType.Credential, Name = kind + " entry" };
        entry.Credentials.CredentialType = kind;
        settings(entry.Credentials);
        return entry;
    }

    /// <summary>Opens the entry's page as its editor does, lets the user act on it, and saves it into a copy of the entry.</summary>
    Connection SaveThroughPage<TPage>(Connection entry, Action<TPage> act) where TPage : Client.Views.Connections.BaseConnectionSettingsView
    {
        Start();
        return gtk.Run(() =>
        {
            var page = (TPage)Activator.CreateInstance(typeof(TPage), EngineCurrencyManager.CurrentUIEngine, entry, ConnectionEditMode.Edit);
            act(page);
            var copy = CredentialEntry(entry.Credentials.CredentialType, _ => { });
            Assert.True(page.SaveInConnection(copy));
            page.Destroy();
            return copy;
        });
    }

    static Connection PasswordListEntry() => CredentialEntry(CredentialResolverConnectionType.PasswordList, c => c.PasswordList =
    [
        new PasswordListItem { Name = "Router", Host = "zeta-router", User = "admin" },
        new PasswordListItem { Name = "Printer", Host = "alpha-printer", User = "operator" },
    ]);

    /// <summary>Rows that the search box hides are kept when the password list is saved.</summary>
    [Fact]
    public void APasswordListSavesTheRowsItsSearchHides()
    {
        var saved = SaveThroughPage<PasswordListCredentialSettingsView>(PasswordListEntry(), page =>
        {
            Field<Gtk.SearchEntry>(page, "txtSearch").Text = "printer";
            Field<Gtk.TreeModelFilter>(page, "filteredModelPasswords").Refilter();
        });

        Assert.Equal(["alpha-printer", "zeta-router"], saved.Credentials.PasswordList.Select(i => i.Host).Order());
    }

    /// <summary>The Host sort orders the password list by host, as it is then saved.</summary>
    [Fact]
    public void APasswordListSortedByHostIsSavedInHostOrder()
    {
        var saved = SaveThroughPage<PasswordListCredentialSettingsView>(PasswordListEntry(),
            page => Field<Gtk.ComboBox>(page, "cbSortPriority").SetValue(PasswordListSortPriority.Host));

        Assert.Equal(["alpha-printer", "zeta-router"], saved.Credentials.PasswordList.Select(i => i.Host));
    }

    /// <summary>
    /// A Keeper entry signing in through single sign-on uses no password, so it isn't saved as asking for one, whatever
    /// the password check boxes held from an earlier login type.
    /// </summary>
    [Fact]
    public void AKeeperEntryWithSingleSignOnDoesNotAskForAPassword()
    {
        var saved = SaveThroughPage<KeeperCredentialSettingsView>(CredentialEntry(CredentialResolverConnectionType.KeeperEnterprise, c =>
        {
            c.KeeperLoginType = KeeperLoginType.Sso;
            c.KeeperEnterpriseDomain = "corp.example";
            c.KeeperAlwaysPromptForPassword = true;
            c.KeeperUseAlternatePassword = true;
            c.KeeperAccountId = "record-1";
        }), _ => { });

        Assert.False(saved.Credentials.KeeperAlwaysPromptForPassword);
    }

    /// <summary>A PassPortal entry saved with a custom host shows its URL when it is opened again.</summary>
    [Fact]
    public void APassPortalEntryShowsItsCustomUrl()
    {
        Start();
        var entry = CredentialEntry(CredentialResolverConnectionType.PassPortal, c =>
        {
            c.PassPortalHostMode = PassPortalHostMode.Custom;
            c.PassPortalUrl = "https://passportal.example";
        });

        Assert.Equal("https://passportal.example", gtk.Run(() =>
        {
            var page = new PassPortalCredentialSettingsView(EngineCurrencyManager.CurrentUIEngine, entry, ConnectionEditMode.Edit);
            var url = Field<Gtk.Entry>(page, "txtUrl").Text;
            page.Destroy();
            return url;
        }));
    }

    /// <summary>
    /// Browsing for the account of a PAM credential entry asks the server typed on its page, not the current data source.
    /// </summary>
    [Fact]
    public void ThePamCredentialPageBrowsesTheServerTypedOnIt()
    {
        Start();
        var server = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        server.Start();
        var asked = server.AcceptTcpClientAsync();
        var page = gtk.Run(() => new BRAROVANPamCredentialSettingsView(EngineCurrencyManager.CurrentUIEngine,
            CredentialEntry(CredentialResolverConnectionType.DaldevelPAM, _ => { }), ConnectionEditMode.Edit));
        gtk.Run(() =>
        {
            Field<Gtk.Entry>(page, "txtServer").Text = "http://" + server.LocalEndpoint;
            Field<Gtk.Entry>(page, "txtUsername").Text = "pam user";
        });
        Later(() => Field<Gtk.Button>(page, "butBrowseAccount").Click());

        var reached = asked.Wait(TimeSpan.FromSeconds(10));
        if (reached)
        {
            asked.Result.Close();
        }
        server.Stop();
        // Nothing answers at the address, which the page reports; the user closes the message.
        var refused = NextDialog<Client.Windows.Messages.ActionsMessageDialog>();
        gtk.Run(() =>
        {
            refused.Respond(Gtk.ResponseType.Ok);
            page.Destroy();
        });

        Assert.True(reached);
    }
}

using System.Diagnostics;
using Client.Utils;
using Client.Views.Controls;
using Client.Views.Management;
using Client.Views.MyAccountSettings.Credentials;
using Client.Views.Navigation;
using Client.Views.PasswordGenerator;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

public partial class StartTests
{
    /// <summary>Adding a secret vault opens its settings first; cancelling them saves no vault.</summary>
    [Fact]
    public void ANewSecretVaultCancelledInItsSettingsIsNotSaved()
    {
        Start();
        var before = gtk.Run(() => ConnectionManager.DataSource.Security.GetRepositoryCount());
        var view = gtk.Run(() => new VaultsView(ConnectionManager.DataSource));

        var settings = Run<VaultSettingsWindow>(() => Named(view, "butAddSecretVault").Click());
        gtk.Run(() => settings.Respond(Gtk.ResponseType.Cancel));
        gtk.Settle();

        Assert.Equal(before, gtk.Run(() => ConnectionManager.DataSource.Security.GetRepositoryCount()));
        gtk.Run(view.Destroy);
    }

    /// <summary>Under the policy that forbids revealing passwords in the account settings, 1Password's reveal button is off.</summary>
    [Fact]
    public void OnePasswordsRevealButtonIsOffUnderThePolicy()
    {
        Start();
        var sensitive = gtk.Run(() =>
        {
            var forbidden = PolicyManager.Policy.DisableRevealPasswordInMyAccountSettings;
            PolicyManager.Policy.DisableRevealPasswordInMyAccountSettings = true;
            try
            {
                var page = new OnePasswordMyAccountSettingsView(EngineCurrencyManager.CurrentUIEngine);
                var result = Field<Gtk.Button>(page, "butRevealPassword").Sensitive;
                page.Destroy();
                return result;
            }
            finally
            {
                PolicyManager.Policy.DisableRevealPasswordInMyAccountSettings = forbidden;
            }
        });

        Assert.False(sensitive);
    }

    /// <summary>
    /// A service account's token typed into 1Password's settings, then the credentials cleared: the token is gone and the
    /// username and password sign-in is selected again, among the same sign-in methods.
    /// </summary>
    [Fact]
    public void ClearingOnePasswordsCredentialsClearsTheServiceAccountToken()
    {
        Start();
        var (token, method, methods) = gtk.Run(() =>
        {
            var page = new OnePasswordMyAccountSettingsView(EngineCurrencyManager.CurrentUIEngine);
            page.LoadDataInControls(MyAccountSettingsSaveLocation.Default, EngineCurrencyManager.CurrentUIEngine);
            var loginMethod = Field<Gtk.ComboBox>(page, "cbLoginMethod");
            var count = loginMethod.Model.IterNChildren();
            Assert.True(loginMethod.SetValue(OnePasswordLoginMethod.ServiceAccount));
            Field<PasswordEntry>(page, "txtServiceAccountToken").Password = "ops_service_token";

            page.ClearCredentials();
            var result = (Field<PasswordEntry>(page, "txtServiceAccountToken").Password, loginMethod.GetSelectedValue<OnePasswordLoginMethod>(), loginMethod.Model.IterNChildren() - count);
            page.Destroy();
            return result;
        });

        Assert.Equal((string.Empty, OnePasswordLoginMethod.UsernameAndPassword, 0), (token, method, methods));
    }

    /// <summary>
    /// Two sessions open while no entry holds a state (check-out, lock or running): one of a saved entry, one of an entry
    /// the vault doesn't hold. The opened sessions list shows both.
    /// </summary>
    [Fact]
    public void TheOpenedSessionsListShowsEveryOpenSession()
    {
        Start();
        var entries = new[] { Saved("Opened server"), new Connection { Name = "Opened elsewhere", ConnectionType = ConnectionType.SSHShell } };
        var results = gtk.Run(() => entries.Select(e => new ConnectionResult(ConnectionType.SSHShell, e, OpenConnectionMode.External, Process.Start("sleep", "60"), BusinessSessionRecordingParameters.Get())).ToArray());
        try
        {
            var titles = gtk.Run(() =>
            {
                Array.ForEach(results, r => Kernel.OpenedConnectionService.AddOpenedConnection(new ConnectionWatcher(r, null, null, null)));
                var view = new NavigationOpenedSessionsView();
                var rows = new List<string>();
                Field<Gtk.ListStore>(view, "storeConnections").Foreach((model, _, iter) =>
                {
                    rows.Add((string)model.GetValue(iter, 1));
                    return false;
                });
                view.Destroy();
                return rows;
            });

            Assert.Equal(["Opened server", "Opened elsewhere"], titles);
        }
        finally
        {
            foreach (var result in results)
            {
                result.IsClosed = true;
                result.Process.Kill();
                result.Process.Dispose();
            }

            gtk.Run(Kernel.OpenedConnectionService.UpdateOpenedConnections);
        }
    }

    /// <summary>The advanced password generator opened on an XML-compliant configuration shows the XML box checked.</summary>
    [Fact]
    public void TheAdvancedPasswordGeneratorShowsAnXmlCompliantConfiguration()
    {
        Start();
        Assert.True(gtk.Run(() =>
        {
            var view = new PasswordGeneratorAdvancedSettingsView(new PasswordConfiguration { XmlCompliant = true });
            var xml = Field<Gtk.CheckButton>(view, "chkXml").Active;
            view.Destroy();
            return xml;
        }));
    }
}

using Client.Utils;
using Client.Windows.ConnectionSettings;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

public partial class StartTests
{
    /// <summary>
    /// The private key entry's page: the configuration prompt a new entry asks is cancelled, then the file type, the
    /// key file and the user typed are saved into the entry's credentials.
    /// </summary>
    [Fact]
    public void TheEntryEditorSavesAPrivateKeyEntrysPage()
    {
        Start();
        var entry = new Connection { ConnectionType = ConnectionType.Credential };
        entry.Credentials.CredentialType = CredentialResolverConnectionType.PrivateKey;
        gtk.Run(() => GLib.Idle.Add(() =>
        {
            entry.RepositoryID = EngineCurrencyManager.CurrentUIEngine.RepositoryID;
            entry.IsPrivate = EngineCurrencyManager.CurrentUIEngine.IsPrivate;
            ActionManager.PrepareAddConnection(window, entry);
            ActionManager.AddConnection(entry, true, true, false);
            return false;
        }));
        // Generate, import, link, cancel: the last button.
        var prompt = NextDialog<Client.Windows.Messages.ActionsMessageDialog>();
        gtk.Run(() => prompt.Respond((Gtk.ResponseType)3));
        var editor = NextDialog<BaseConnectionSettingsWindow>();
        gtk.Run(() =>
        {
            Field<Gtk.Entry>(Descendants(editor).OfType<Client.Views.Connections.BaseGeneralSettingsView>().Single(), "bpd").Text = "Deploy key";
            var page = Descendants(editor).OfType<Client.Views.Connections.CredentialSettings.CredentialResolverPrivateKeySettingsView>().Single();
            Field<Gtk.ComboBox>(page, "cbPrivateKeyType").SetValue(PrivateKeyType.File);
            Field<Gtk.Entry>(page, "txtFile").Text = "/home/deploy/.ssh/id_ed25519";
            Field<Gtk.Entry>(page, "txtUsername").Text = "deploy";
        });

        SaveAndFind(editor, entry, c => c.Credentials.PrivateKeyType == PrivateKeyType.File
            && c.Credentials.PrivateKeyFileName == "/home/deploy/.ssh/id_ed25519" && c.Credentials.PrivateKeyOverrideUsername == "deploy");
    }
}

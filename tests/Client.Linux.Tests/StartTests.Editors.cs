using Client.Views.Connections.ConnectionSettings;
using Client.Windows.ConnectionSettings;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

public partial class StartTests
{
    [Fact]
    public void TheEntryEditorSavesANewAppleRemoteDesktopEntry()
    {
        Start();

        // The add action's steps once a type is chosen, as in the SSH entry's test.
        var entry = new Connection { ConnectionType = ConnectionType.AppleRemoteDesktop };
        gtk.Run(() => GLib.Idle.Add(() =>
        {
            entry.RepositoryID = EngineCurrencyManager.CurrentUIEngine.RepositoryID;
            entry.IsPrivate = EngineCurrencyManager.CurrentUIEngine.IsPrivate;
            ActionManager.PrepareAddConnection(window, entry);
            ActionManager.AddConnection(entry, true, true, false);
            return false;
        }));
        var editor = NextDialog<BaseConnectionSettingsWindow>();
        gtk.Run(() =>
        {
            Field<Gtk.Entry>(Descendants(editor).OfType<ConnectionGeneralSettingsView>().Single(), "bpd").Text = "Studio Mac";
            var ard = Descendants(editor).OfType<ARDConnectionSettingsView>().Single();
            // A new entry's session mode (Virtual) shows as the virtual screen, as the save reads it back.
            Assert.True(Field<Gtk.RadioButton>(ard, "rbConnectToVirtualDisplay").Active);
            Field<Gtk.RadioButton>(ard, "rbShareTheDisplay").Active = true;
            Field<Gtk.Button>(editor, "butSave").Click();
        });

        Assert.True(SpinWait.SpinUntil(() => gtk.Run(() => ConnectionManager.DataSource.Engine.Connections.Any(c => c.ID == entry.ID
            && c.VNC.ARDSessionSelectRequestType == ARDSessionSelectRequestType.ShareTheVirtualScreen)), TimeSpan.FromSeconds(30)));

        var warning = NextDialog<Client.Windows.Messages.ActionsMessageDialog>();
        gtk.Run(() => warning.Respond(Gtk.ResponseType.Ok));
    }
}

using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

public partial class StartTests
{
    /// <summary>
    /// The web data entry's privileged account credential mode is saved into the entry's data, so it comes back as
    /// that mode, and the user name typed for the embedded mode is wiped.
    /// </summary>
    [Fact]
    public void TheEntryEditorSavesAWebDataEntrysPrivilegedAccountMode()
    {
        var entry = new Connection { ConnectionType = ConnectionType.DataEntry };
        entry.DataEntry.ConnectionTypes.Add(new DataEntryConnectionTypeInfo(DataEntryConnectionType.Web, string.Empty));
        var editor = OpenNewEntryEditor(entry);
        gtk.Run(() =>
        {
            Field<Gtk.Entry>(Descendants(editor).OfType<Client.Views.Connections.BaseGeneralSettingsView>().Single(), "bpd").Text = "Admin portal";
            var page = Descendants(editor).OfType<Client.Views.Connections.DataEntrySettings.WebDataEntrySettingsView>().Single();
            Field<Gtk.Entry>(page, "txtUsername").Text = "webuser";
            Field<Gtk.ComboBox>(page, "cbCredentialMode").SetValue(CredentialSourceMode.PrivilegedAccount);
        });

        SaveAndFind(editor, entry, c => c.DataEntry.CredentialConnectionID == ConnectionGuid.CredMyPrivilegedAccount && c.DataEntry.WebUserName == string.Empty);
    }

    /// <summary>
    /// An entry's override, edited in the override window: the display override ticked on the general page comes
    /// back set in the override the window returns.
    /// </summary>
    [Fact]
    public void TheOverrideWindowReturnsTheDisplayOverrideTicked()
    {
        Start();
        var entry = new Connection { ConnectionType = ConnectionType.CyberArkPSM, Name = "PSM" };
        var edited = new TaskCompletionSource<BaseConnectionOverride>();
        gtk.Run(() => GLib.Idle.Add(() =>
        {
            ConnectionOverrideManager.TryEditConnectionOverride(entry, null, ConnectionOverrideMode.UserSpecific, false, out var result);
            edited.SetResult(result);
            return false;
        }));
        var window = NextDialog<Client.Windows.Overrides.ConnectionOverrideSettingsWindow>();
        gtk.Run(() =>
        {
            var page = Descendants(window).OfType<Client.Views.Connections.Overrides.ConnectionOverrideGeneralSettingsView>().Single();
            Field<Gtk.CheckButton>(page, "chkOverrideDisplay").Active = true;
            Descendants(window).OfType<Gtk.Button>().Single(b => b.Name == "butSave").Click();
        });

        Assert.True(edited.Task.Wait(TimeSpan.FromSeconds(30)));
        Assert.True(edited.Task.Result is { OverrideDisplay: true });
    }
}

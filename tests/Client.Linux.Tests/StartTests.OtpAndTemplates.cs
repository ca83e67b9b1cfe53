using Client.Windows.ConnectionSettings;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

public partial class StartTests
{
    /// <summary>View OTP on a credential entry holding an OTP key: the window shows the entry's current six-digit code.</summary>
    [Fact]
    public void ViewOtpShowsTheEntrysCode()
    {
        Start();
        var entry = new Connection { Name = "Token", ConnectionType = ConnectionType.Credential };
        entry.Credentials.OTPKey = "JBSWY3DPEHPK3PXP";
        gtk.Run(() => GLib.Idle.Add(() => { ActionManager.ViewOTPPassword(entry, EngineCurrencyManager.CurrentUIEngine); return false; }));

        var otp = NextDialog<Client.Windows.ViewOTPWindow>();
        Assert.Matches("^[0-9]{6}$", gtk.Run(() => Field<Gtk.Label>(otp, "lblCode").Text));
        gtk.Run(() => otp.Respond(Gtk.ResponseType.Close));
    }

    /// <summary>
    /// Save as template (shared, on the local data source) through the template editor: the template is listed in the Add
    /// from template menu and no entry is added, also once the data source is read again whole; the menu's item then adds
    /// an entry of its kind and host.
    /// </summary>
    [Fact]
    public void AnEntrySavedAsATemplateIsListedAndAddsAnEntry()
    {
        Start();
        var entry = new Connection { Name = "Gateway", ConnectionType = ConnectionType.RDPConfigured, Url = "gateway-host" };
        gtk.Run(() => GLib.Idle.Add(() => { ActionManager.SaveAsTemplate([entry], false, string.Empty); return false; }));
        var editor = NextDialog<BaseConnectionSettingsWindow>();
        var templateID = gtk.Run(() => editor.Connection.ID);
        gtk.Run(() =>
        {
            // The template editor: its template page, and its name field names the template.
            Assert.Single(Descendants(editor).OfType<Client.Views.Connections.ConnectionTemplateSettingsView>());
            Field<Gtk.Entry>(Descendants(editor).OfType<Client.Views.Connections.ConnectionSettings.ConnectionGeneralSettingsView>().Single(), "bpd").Text = "Gateway template";
            Field<Gtk.Button>(editor, "butSave").Click();
        });

        // The data source's refreshes after the save (the global vault's and its own) check the registration again; their
        // warnings are closed as at the start.
        var menu = UIManager.MainMenuManager.EditMenuManager;
        Gtk.MenuItem item = null;
        bool Listed() => gtk.Run(() =>
        {
            Gtk.Window.ListToplevels().OfType<Client.Windows.Messages.ActionsMessageDialog>().Where(d => d.Visible).ToList().ForEach(d => d.Respond(Gtk.ResponseType.Ok));
            menu.RefreshTemplates(new ConnectionControlStates(EngineCurrencyManager.CurrentUIEngine, window));
            item = ((Gtk.Menu)((Gtk.MenuItem)menu.MnuAddFromTemplate.Widget).Submenu).Children.OfType<Gtk.MenuItem>().FirstOrDefault(i => (string)i.Data["tag"] == templateID.ToString());
            return item != null;
        });
        Assert.True(SpinWait.SpinUntil(Listed, TimeSpan.FromSeconds(30)));

        // The data source read again whole, as File > Data Sources (or the start) reads it: the template is listed, no entry.
        SwitchTo(gtk.Run(() => ConnectionManager.DataSource.IDString));
        Assert.True(SpinWait.SpinUntil(Listed, TimeSpan.FromSeconds(30)));
        Assert.Equal("Gateway template", gtk.Run(() => item.Label));
        Assert.DoesNotContain(gtk.Run(() => ConnectionManager.DataSource.Engine.Connections), c => c.ID == templateID);

        gtk.Run(() => GLib.Idle.Add(() => { item.Activate(); return false; }));
        editor = NextDialog<BaseConnectionSettingsWindow>();
        var added = gtk.Run(() => editor.Connection);
        gtk.Run(() =>
        {
            Field<Gtk.Entry>(Descendants(editor).OfType<Client.Views.Connections.ConnectionSettings.ConnectionGeneralSettingsView>().Single(), "bpd").Text = "Gateway 2";
            Field<Gtk.Button>(editor, "butSave").Click();
        });
        Assert.True(SpinWait.SpinUntil(() => gtk.Run(() => ConnectionManager.DataSource.Engine.Connections.Any(c => c.ID == added.ID && c.ID != templateID && c.Url == "gateway-host")), TimeSpan.FromSeconds(30)));

        var warning = NextDialog<Client.Windows.Messages.ActionsMessageDialog>();
        gtk.Run(() => warning.Respond(Gtk.ResponseType.Ok));
    }
}

using Client.Views.Connections.ConnectionSettings.SshShellConnectionSettings;
using Client.Views.Connections.ConnectionSettings.WebBrowserConnectionSettings;
using Client.Views.Connections.ContactSettings;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

public partial class StartTests
{
    /// <summary>
    /// The SSH entry's after-login page, opened on an entry whose commands are partly in the extra ("More") list, saves
    /// those commands too (the save empties that list) in their send order.
    /// </summary>
    [Fact]
    public void TheAfterLoginPageKeepsTheExtraCommandsItSaves()
    {
        Start();
        var entry = new Connection { ConnectionType = ConnectionType.SSHShell };
        entry.Terminal.AfterConnectMacros = ["cd /srv"];
        entry.Terminal.AfterConnectMacrosMore = ["uptime"];
        gtk.Run(() =>
        {
            var page = new SshShellConnectionSettingsAfterLoginCommandsView(entry, EngineCurrencyManager.CurrentUIEngine);
            page.SaveInConnection(entry);
            page.Destroy();
        });

        Assert.Equal(["cd /srv", "uptime"], entry.Terminal.AfterConnectTerminalMacros.Select(m => m.Macro));
    }

    /// <summary>
    /// The SSH entry's terminal page: an override of the terminal name that is unchecked and saved stays unchecked when
    /// the page opens again, and the entry keeps no name that would still override it.
    /// </summary>
    [Fact]
    public void TheTerminalPageKeepsAnUncheckedTerminalNameOverrideOff()
    {
        Start();
        var entry = new Connection { ConnectionType = ConnectionType.SSHShell };
        entry.Terminal.UseDefaultOverrideTerminalName = false;
        entry.Terminal.OverrideTerminalName = "vt220";
        var reopened = gtk.Run(() =>
        {
            var page = new SshShellConnectionSettingsTerminalView(entry, EngineCurrencyManager.CurrentUIEngine);
            Field<Gtk.CheckButton>(page, "chkOverrideTerminalType").Active = false;
            page.SaveInConnection(entry);
            page.Destroy();
            var again = new SshShellConnectionSettingsTerminalView(entry, EngineCurrencyManager.CurrentUIEngine);
            var active = Field<Gtk.CheckButton>(again, "chkOverrideTerminalType").Active;
            again.Destroy();
            return active;
        });

        Assert.False(reopened);
        Assert.True(entry.Terminal is { UseDefaultOverrideTerminalName: true, OverrideTerminalName: "" });
    }

    /// <summary>
    /// The website entry's script page saves the linked session tool type with no tool chosen (none is listed) as an
    /// empty link, without failing.
    /// </summary>
    [Fact]
    public void TheScriptPageSavesALinkedScriptTypeWithNoToolChosen()
    {
        Start();
        var entry = new Connection { ConnectionType = ConnectionType.WebBrowser };
        entry.Web.CustomJavaScriptType = WebBrowserCustomScriptType.LinkedSessionTool;
        entry.Web.CustomJavaScriptLinkID = "";
        gtk.Run(() =>
        {
            var page = new WebBrowserAuthenticationScriptView(EngineCurrencyManager.CurrentUIEngine, entry);
            Assert.True(page.SaveInConnection(entry));
            page.Destroy();
        });

        Assert.True(entry.Web is { CustomJavaScriptType: WebBrowserCustomScriptType.LinkedSessionTool, CustomJavaScriptLinkID: "" });
    }

    /// <summary>
    /// The contact information page loaded again for another contact, with no prefix or country, doesn't save the
    /// first contact's own prefix and country (outside the lists) into it.
    /// </summary>
    [Fact]
    public void TheContactInformationPageLoadedAgainSavesNoEarlierPrefixOrCountry()
    {
        Start();
        var first = new Connection { ConnectionType = ConnectionType.Contact };
        first.MetaInformation.Prefix = "Rev.";
        first.MetaInformation.Country = "Atlantis";
        var second = new Connection { ConnectionType = ConnectionType.Contact };
        gtk.Run(() =>
        {
            var page = new InformationContactView(first, false);
            page.LoadSettings(second);
            page.SaveInConnection(second, true, true, true);
            page.Destroy();
        });

        Assert.True(second.MetaInformation is { Prefix: "", Country: "" });
    }
}

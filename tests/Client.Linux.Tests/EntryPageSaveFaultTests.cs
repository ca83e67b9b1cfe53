using Client.Views.Connections;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

public partial class StartTests
{
    /// <summary>
    /// The session and data entry logs pages of an entry whose comment prompt is on under the Mandatory mode (as the
    /// log modes' migration leaves it), saved into another entry object: the stored mode and the prompt are kept.
    /// </summary>
    [Theory]
    [InlineData(ConnectionType.RDPConfigured)]
    [InlineData(ConnectionType.DataEntry)]
    public void TheLogsPageSavesTheStoredModeWithItsPrompt(ConnectionType kind)
    {
        Start();
        var entry = new Connection { ConnectionType = kind, Events = { OpenLogsMode = LogsMode.Mandatory, OpenCommentPrompt = true } };
        var target = new Connection { ConnectionType = kind };
        gtk.Run(() =>
        {
            BaseConnectionSettingsView page = kind == ConnectionType.DataEntry
                ? new ConnectionDataEntryLogSettingsView(EngineCurrencyManager.CurrentUIEngine, entry)
                : new ConnectionSessionLogSettingsView(EngineCurrencyManager.CurrentUIEngine, entry);
            Assert.True(page.SaveInConnection(target));
            page.Destroy();
        });

        Assert.Equal((LogsMode.Mandatory, true), (target.Events.OpenLogsMode, target.Events.OpenCommentPrompt));
    }

    /// <summary>
    /// The more information page of a document entry: its stored password and export flag are shown and saved back,
    /// and a password typed there is saved.
    /// </summary>
    [Fact]
    public void TheMoreInformationPageSavesADocumentsPassword()
    {
        Start();
        var entry = new Connection { ConnectionType = ConnectionType.Document, Document = { Password = "pdf-secret", AllowExport = true } };
        var (kept, typed) = gtk.Run(() =>
        {
            var page = new ConnectionMoreInformationSettingsView(EngineCurrencyManager.CurrentUIEngine, entry, ConnectionEditMethod.Edit);
            var kept = new Connection { ConnectionType = ConnectionType.Document };
            page.SaveInConnection(kept);
            Field<PasswordEntry>(page, "txtPassword").Password = "new-secret";
            var typed = new Connection { ConnectionType = ConnectionType.Document };
            page.SaveInConnection(typed);
            page.Destroy();
            return (kept, typed);
        });

        Assert.Equal(("pdf-secret", true), (kept.Document.Password, kept.Document.AllowExport));
        Assert.Equal("new-secret", typed.Document.Password);
    }
}

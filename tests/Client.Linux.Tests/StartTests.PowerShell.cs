using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

public partial class StartTests
{
    /// <summary>
    /// A PowerShell 7 entry opened embedded through its kind's connector, on a machine without pwsh: the connector looks
    /// for it on the PATH (TerminalHelper, which reads its default shell from libEmbeddedTerminal.so first), shows the
    /// program's "unable to find" error, and opens no view.
    /// </summary>
    [Fact]
    public void APowerShellEntryWithoutPwshShowsTheUnableToFindError()
    {
        Start();
        Assert.Null(Services.Helpers.TerminalHelper.GetCommandPath("pwsh"));

        var connection = new Connection { ConnectionType = ConnectionType.PowerShell, Name = "Open PowerShell", OpenEmbedded = true };
        connection.PowerShell.Version = PowerShellVersion.PowerShell7;
        object result = "not run";
        gtk.Run(() => GLib.Idle.Add(() =>
        {
            var descriptor = Kernel.ConnectionTypeService.FindConnector(connection.ConnectionType, connection.ConnectionSubType);
            result = descriptor.CreateConnector(connection, OpenConnectionMode.Default).Connect(connection, OpenConnectionMode.Default, null);
            return false;
        }));
        var error = NextMessage("UnableToFindTheXApplicationMakeSureItSInstalled");
        gtk.Run(() => error.Respond(Gtk.ResponseType.Ok));
        Assert.True(SpinWait.SpinUntil(() => !"not run".Equals(result), TimeSpan.FromSeconds(30)));
        Assert.Null((result as Daldevel.RemoteDesktopManager.Business.Connectors.Results.EmbeddedConnectionResult)?.EmbeddedContainer);
    }
}

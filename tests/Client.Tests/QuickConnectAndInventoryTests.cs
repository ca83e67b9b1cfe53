using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services.Managers;
using Daldevel.Utils;

namespace Client.Tests;

/// <summary>
/// The Quick Connect dialog's OK and the Tools menu's My inventory, from the started program: each hands its entry to
/// ConnectionManager.OpenConnection, whose registration check stays in force (no serial is registered), so the tests
/// go on behind it as OpenEntryTests do, through the entry kind's connector.
/// </summary>
public class QuickConnectAndInventoryTests : IClassFixture<StartedProgram>, IClassFixture<Peers>
{
    private readonly Peers peers;

    public QuickConnectAndInventoryTests(StartedProgram program, Peers peers)
    {
        this.peers = peers;
    }

    private static ConnectionResult OpenBehindTheCheck(Connection connection, OpenConnectionMode mode)
    {
        Assert.True(RegistrationManager.IsLimitedMode());
        return Kernel.ConnectionTypeService.FindConnector(connection.ConnectionType, connection.ConnectionSubType).CreateConnector(connection, mode).Connect(connection, mode, null);
    }

    /// <summary>
    /// The dialog's OK with "127.0.0.1:port" typed, the SSH shell kind chosen and the user and password given: the quick
    /// connect service fills the kind's entry, which opens its terminal logged in to sshd (the view asks whether to trust
    /// sshd's unknown key, and the user accepts).
    /// </summary>
    [Fact]
    public async Task AQuickConnectToSshdOpensItsTerminal()
    {
        // The user's preference to open entries embedded, which the dialog reads for its open mode.
        var options = (Daldevel.RemoteDesktopManager.Business.Options.Option)Kernel.OptionService.Options;
        var embedded = options.DefaultOpenEmbedded;
        options.DefaultOpenEmbedded = true;
        var connection = ConnectionManager.CreateConnectionInstance(ConnectionType.SSHShell, true);
        options.DefaultOpenEmbedded = embedded;
        var mode = OpenConnectionMode.NewTabOrEmbedded;
        Assert.False(StartedProgram.OnMain(() => Kernel.QuickConnectService.QuickConnect(new QuickConnectParameter
        {
            Connection = connection,
            HostName = "127.0.0.1:" + peers.SshPort,
            UserName = Peers.User,
            Password = peers.Password.ToSecureString(),
            ConnectionMode = mode,
        })));
        Assert.Equal(("127.0.0.1", peers.SshPort), (connection.Terminal.Host, connection.Terminal.HostPort));

        var observer = Foundation.NSNotificationCenter.DefaultCenter.AddObserver(AppKit.NSWindow.DidBecomeKeyNotification, notification =>
        {
            if ((notification.Object as AppKit.NSWindow)?.WindowController is DialogWindowController { ContentController: ServerMismatchViewController } dialog)
            {
                typeof(DialogWindowController).GetMethod("butDefaultOK_Click", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.Invoke(dialog, new object[] { null });
            }
        });
        try
        {
            var result = Assert.IsType<EmbeddedConnectionResult>(OpenBehindTheCheck(connection, mode));
            var view = Assert.IsType<EmbeddedSshTerminalViewController>(Assert.IsAssignableFrom<IFormConnectionContainer>(result.EmbeddedContainer).EmbeddedView);
            var terminal = Assert.IsType<SshTerminal>(view.Terminal);
            string text = string.Empty;
            for (int i = 0; i < 150 && !text.Contains("quick-42"); i++)
            {
                await Task.Delay(100);
                if (i == 10)
                {
                    terminal.Send("echo quick-$((6*7))\n");
                }

                text = terminal.GetTerminalOutput();
            }

            Assert.True(text.Contains("quick-42"), text);
            view.Close();
        }
        finally
        {
            Foundation.NSNotificationCenter.DefaultCenter.RemoveObserver(observer);
        }
    }

    /// <summary>
    /// Tools > My inventory (SessionToolManager.StartInventoryReport's dynamic entry of the host "*", no parent entry,
    /// the options' sections, without the options prompt): the inventory report connector opens its view in a tab, whose
    /// worker reads the inventory (no command runs for "*", which names no entry's OS) and loads its report page.
    /// </summary>
    [Fact]
    public void MyInventoryOpensItsReport()
    {
        var connection = StartedProgram.OnMain(() =>
        {
            var inventory = ConnectionManager.CreateConnectionDynamicInstance(ConnectionType.InventoryReport);
            inventory.Name = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuMyInventory;
            inventory.InventoryReport.Host = "*";
            inventory.IsDynamic = true;
            inventory.InventoryReport.ShowSystemInformations = true;
            return inventory;
        });

        var result = Assert.IsType<EmbeddedConnectionResult>(StartedProgram.OnMain(() => OpenBehindTheCheck(connection, OpenConnectionMode.Default)));
        var view = Assert.IsType<EmbeddedInventoryReportViewController>(Assert.IsAssignableFrom<IFormConnectionContainer>(result.EmbeddedContainer).EmbeddedView);
        // The report page (InventoryManager's HTML) is loaded in the view's web view once the worker is done.
        var page = (WebKit.WebView)typeof(EmbeddedInventoryReportViewController).GetProperty("wvReport", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!.GetValue(view);
        Assert.True(SpinWait.SpinUntil(() => StartedProgram.OnMain(() => !view.Generating && page.MainFrameDocument != null), TimeSpan.FromSeconds(30)));
        StartedProgram.OnMain(() => view.Close());
    }
}

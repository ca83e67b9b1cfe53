using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using Avalonia.Controls;
using Avalonia.LogicalTree;
using Daldevel.Protocols;
using Client.Interfaces;
using Client.Managers;
using Client.Views.Controls;
using Client.Views.Embedded;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Linux.Tests;

public partial class StartTests
{
    /// <summary>
    /// An HP iLO entry opened behind the registration check: its console tab opens (the Avalonia view in GTK through
    /// the XEmbed plug), connects to the entry's host, where nothing listens, and shows why it couldn't.
    /// </summary>
    [Fact]
    public void AnILoEntryOpensItsConsoleTabAndShowsTheRefusedConnection()
    {
        Start();
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();

        var connection = new Connection { ConnectionType = ConnectionType.HPIntegratedLightsOut, Name = "Open iLO", OpenEmbedded = true };
        connection.HPIntegratedLightsOut.Host = "127.0.0.1";
        connection.HPIntegratedLightsOut.Port = port;
        var view = OpenAvaloniaTab<HPIntegratedLightsOutSessionViewModel>(connection);

        Assert.True(SpinWait.SpinUntil(() => view.viewModel.ErrorMessage != null, TimeSpan.FromSeconds(30)));
        Assert.Contains("refused", view.viewModel.ErrorMessage, StringComparison.OrdinalIgnoreCase);
        gtk.Run(() => EmbeddedViewManager.Close(view));
    }

    /// <summary>
    /// A serial entry opened behind the registration check: its terminal tab opens the entry's line (a pseudo-terminal
    /// whose other end the test holds, as the device) and shows what the device writes.
    /// </summary>
    [Fact]
    public void ASerialEntryOpensItsLineAndShowsWhatTheDeviceWrites()
    {
        Start();
        int device = posix_openpt(2 | 0x100); // O_RDWR | O_NOCTTY
        Assert.True(device >= 0 && grantpt(device) == 0 && unlockpt(device) == 0);
        try
        {
            var connection = new Connection { ConnectionType = ConnectionType.NativeSerial, Name = "Open serial", OpenEmbedded = true };
            connection.Terminal.SerialLine = Marshal.PtrToStringAnsi(ptsname(device));
            var view = OpenAvaloniaTab<EmbeddedNativeSerialViewModel>(connection);
            Assert.True(SpinWait.SpinUntil(() => view.viewModel.Terminal.State == ConnectionState.Connected, TimeSpan.FromSeconds(30)), view.viewModel.Terminal.GetTerminalOutput());

            var text = "device-says-42\r\n"u8.ToArray();
            Assert.Equal(text.Length, write(device, text, text.Length));
            var shown = gtk.Run(() => Field<AvaloniaWidget<EmbeddedNativeSerialViewModel>>(view, "avaloniaWidget").View.GetLogicalDescendants().OfType<TextBlock>().Single());
            Assert.True(SpinWait.SpinUntil(() => gtk.Run(() => shown.Text ?? "").Contains("device-says-42"), TimeSpan.FromSeconds(30)), gtk.Run(() => shown.Text));

            // Closing the tab closes the line.
            gtk.Run(() => EmbeddedViewManager.Close(view));
            Assert.True(SpinWait.SpinUntil(() => view.viewModel.Terminal.State == ConnectionState.Disconnected, TimeSpan.FromSeconds(10)));
        }
        finally
        {
            close(device);
        }
    }

    /// <summary>
    /// An SMB entry's page in the entry editor (an Avalonia editor in the GTK window) saves the server and user typed.
    /// </summary>
    [Fact]
    public void TheEntryEditorSavesAnSmbEntrysPage()
    {
        Start();

        var entry = new Connection { ConnectionType = ConnectionType.SMB };
        gtk.Run(() => GLib.Idle.Add(() =>
        {
            entry.RepositoryID = EngineCurrencyManager.CurrentUIEngine.RepositoryID;
            entry.IsPrivate = EngineCurrencyManager.CurrentUIEngine.IsPrivate;
            ActionManager.PrepareAddConnection(window, entry);
            ActionManager.AddConnection(entry, true, true, false);
            return false;
        }));
        var editor = NextDialog<Client.Windows.ConnectionSettings.BaseConnectionSettingsWindow>();
        gtk.Run(() =>
        {
            Field<Gtk.Entry>(Descendants(editor).OfType<Client.Views.Connections.ConnectionSettings.ConnectionGeneralSettingsView>().Single(), "bpd").Text = "Shares";
            var page = Descendants(editor).OfType<Client.Views.Connections.ConnectionSettings.FileBrowser.SMBConnectionSettingsView>().Single();
            var fields = Field<AvaloniaWidget<SMBConnectionSettingsViewModel>>(page, "avaloniaWidget").View.GetLogicalDescendants().OfType<TextBox>().ToArray();
            fields[0].Text = "files.example";
            fields[1].Text = @"CORP\deploy";
            Field<Gtk.Button>(editor, "butSave").Click();
        });

        Assert.True(SpinWait.SpinUntil(() => gtk.Run(() => ConnectionManager.DataSource.Engine.Connections.Any(c => c.ID == entry.ID && c.SMB.Host == "files.example" && c.SMB.UserName == @"CORP\deploy")), TimeSpan.FromSeconds(30)));
        var warning = NextDialog<Client.Windows.Messages.ActionsMessageDialog>();
        gtk.Run(() => warning.Respond(Gtk.ResponseType.Ok));
    }

    /// <summary>
    /// An SMB entry opened behind the registration check: its file explorer tab opens and, with no server on the entry's
    /// host, shows that the shares couldn't be listed.
    /// </summary>
    [Fact]
    public void AnSmbEntryOpensItsExplorerAndShowsTheUnreachableServer()
    {
        Start();
        var connection = new Connection { ConnectionType = ConnectionType.SMB, Name = "Open SMB", OpenEmbedded = true };
        connection.SMB.Host = "127.0.0.1";
        var view = OpenAvaloniaTab<EmbeddedFileExplorerViewModel>(connection);

        Assert.True(SpinWait.SpinUntil(() => view.viewModel.ErrorMessage != null, TimeSpan.FromSeconds(30)));
        Assert.Equal(MsgResources.SMBListFailed, view.viewModel.ErrorMessage);
        Assert.Empty(view.viewModel.Items);
        gtk.Run(() => EmbeddedViewManager.Close(view));
    }

    [DllImport("libc")] private static extern int posix_openpt(int flags);
    [DllImport("libc")] private static extern int grantpt(int fd);
    [DllImport("libc")] private static extern int unlockpt(int fd);
    [DllImport("libc")] private static extern IntPtr ptsname(int fd);
    [DllImport("libc")] private static extern int write(int fd, byte[] buffer, int count);
    [DllImport("libc")] private static extern int close(int fd);

    /// <summary>
    /// Opens the entry through its kind's connector (past the registration check): the tab's Avalonia view is shown in
    /// the main window through the plug of its GTK socket.
    /// </summary>
    private EmbeddedAvaloniaView<TViewModel> OpenAvaloniaTab<TViewModel>(Connection connection) where TViewModel : BaseEmbeddedConnectionViewModel
    {
        var view = gtk.Run(() =>
        {
            var descriptor = Kernel.ConnectionTypeService.FindConnector(connection.ConnectionType, connection.ConnectionSubType);
            var result = descriptor.CreateConnector(connection, OpenConnectionMode.Default).Connect(connection, OpenConnectionMode.Default, null);
            return Assert.IsType<EmbeddedAvaloniaView<TViewModel>>(Assert.IsAssignableFrom<IFormConnectionContainer>(Assert.IsType<EmbeddedConnectionResult>(result).EmbeddedContainer).EmbeddedView);
        });
        Assert.Contains(gtk.Run(() => EmbeddedViewManager.Children), page => page.EmbeddedView == view);
        var socket = gtk.Run(() => Descendants(view).OfType<AvaloniaXEmbedGtkSocket>().Single());
        Assert.True(SpinWait.SpinUntil(() => gtk.Run(() => socket.PlugWindow != null), TimeSpan.FromSeconds(10)));
        return view;
    }
}

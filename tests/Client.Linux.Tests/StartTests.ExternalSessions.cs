using System.Diagnostics;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using Client.Interfaces;
using Client.Tests;
using Client.Views.Controls;
using Client.Views.Controls.Sessions;
using Client.Views.Embedded;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Renderers;

namespace Client.Linux.Tests;

/// <summary>
/// The external VNC, ARD, SSH tunnel and SCP jobs, opened from the started program behind the registration check through their kinds'
/// connectors, against Debian's peers on 127.0.0.1.
/// </summary>
public partial class StartTests
{
    /// <summary>
    /// An Apple Remote Desktop entry set to plain VNC authentication opens the GTK ARD view in a tab; its session logs in
    /// to Xvnc (a 320x240 -retro screen: a stipple of black and white pixels) and draws its frame.
    /// </summary>
    [Fact]
    public void AnArdEntryOpensInATabAndShowsXvncsScreen()
    {
        Start();
        string dir = Directory.CreateTempSubdirectory("xvnc-").FullName, passwd = Path.Combine(dir, "passwd");
        int display = Enumerable.Range(20, 80).First(d => !File.Exists($"/tmp/.X{d}-lock")), port = Peers.FreePort();
        Peers.Run("sh", $"-c \"echo secret12 | vncpasswd -f > {passwd}\"");
        using var xvnc = Process.Start(new ProcessStartInfo("Xvnc", $":{display} -rfbport {port} -interface 127.0.0.1 -rfbauth {passwd} -SecurityTypes VncAuth -geometry 320x240 -depth 24 -retro") { RedirectStandardError = true })!;
        xvnc.BeginErrorReadLine();
        try
        {
            Peers.WaitPortAsync(port).GetAwaiter().GetResult();
            var connection = new Connection { ConnectionType = ConnectionType.AppleRemoteDesktop, Name = "Open ARD", OpenEmbedded = true };
            connection.VNC.Host = "127.0.0.1";
            connection.VNC.Port = port;
            connection.VNC.Password = "secret12";
            connection.VNC.AuthentificationType = VNCAuthentificationType.StandardVNCType;
            var view = Assert.IsType<EmbeddedARDView>(Open(connection));
            Assert.Same(view, gtk.Run(() => ((TabPage)EmbeddedViewManager.MainTabContainer.CurrentPageWidget).EmbeddedView));

            // The pixel (x, 0) of the frame the view draws (blue, green, red, unused): (3, 0) is white once the frame arrived.
            byte[] Pixel(int x) => gtk.Run(() =>
            {
                var pixel = new byte[4];
                if (((CairoRenderer)Field<ARDControl>(view, "control").SessionView.Renderer).MemoryBuffer is { } buffer)
                {
                    Marshal.Copy(buffer.Handle + x * 4, pixel, 0, 4);
                }

                return pixel;
            });
            Assert.True(SpinWait.SpinUntil(() => Pixel(3)[0] == 255, TimeSpan.FromSeconds(15)));
            Assert.Equal(new byte[] { 255, 255, 255, 0, 0, 0 }, Pixel(3)[..3].Concat(Pixel(0)[..3]).ToArray());
            gtk.Run(() => EmbeddedViewManager.Close(view));
        }
        finally
        {
            xvnc.Kill();
            xvnc.WaitForExit();
            File.Delete($"/tmp/.X{display}-lock");
            File.Delete($"/tmp/.X11-unix/X{display}");
            Directory.Delete(dir, true);
        }
    }

    /// <summary>
    /// An SSH port forward entry opens its view in a tab, logs in to sshd and forwards a local port to sshd's own port:
    /// a client of the local port reads sshd's greeting through the tunnel.
    /// </summary>
    [Fact]
    public async Task AnSshPortForwardEntryForwardsALocalPortThroughSshd()
    {
        Start();
        Peers.User = "cltestlinux";
        await using var peers = new Peers();
        await peers.InitializeAsync();
        int local = Peers.FreePort();

        var connection = new Connection { ConnectionType = ConnectionType.PortForward, Name = "Open forward", OpenEmbedded = true };
        connection.Terminal.Host = "127.0.0.1";
        connection.Terminal.HostPort = peers.SshPort;
        connection.Terminal.AlwaysAcceptFingerprint = true;
        connection.Terminal.PortForwards = [new PortForward { Mode = PortForwardMode.Local, Source = "127.0.0.1", SourcePort = local, Destination = "127.0.0.1", DestinationPort = peers.SshPort }];
        connection.HostUserName = Peers.User;
        connection.HostPassword = peers.Password;
        var view = Assert.IsType<EmbeddedSSHPortForwardView>(Open(connection));

        await Peers.WaitPortAsync(local);
        using var client = new TcpClient("127.0.0.1", local);
        var greeting = await new StreamReader(client.GetStream()).ReadLineAsync().WaitAsync(TimeSpan.FromSeconds(30));
        Assert.StartsWith("SSH-2.0-OpenSSH", greeting);
        gtk.Run(() => EmbeddedViewManager.Close(view));
    }

    /// <summary>
    /// A PuTTY entry (its first sub-mode: the PuTTY connector) with one port forward opens as an SSH tunnel in a tab; the
    /// user answers sshd's unknown host key by carrying on without registering it, and the forward then carries a client
    /// of the local port to sshd's greeting.
    /// </summary>
    [Fact]
    public async Task APuttyEntryWithOneForwardOpensAnSshTunnel()
    {
        Start();
        Peers.User = "cltestlinux";
        await using var peers = new Peers();
        await peers.InitializeAsync();
        int local = Peers.FreePort();

        var connection = new Connection { ConnectionType = ConnectionType.Putty, Name = "Open tunnel", OpenEmbedded = true };
        connection.Putty.UseSession = false;
        connection.Putty.Host = "127.0.0.1";
        connection.Putty.Port = peers.SshPort;
        connection.Putty.LoginName = Peers.User;
        connection.Putty.Password = peers.Password;
        connection.Putty.PortFowardingArray = [$"{local}:127.0.0.1:{peers.SshPort}"];
        var view = Assert.IsType<EmbeddedNativeSSHTunnelView>(Open(connection));

        var prompt = NextMessage("SSHCheckFingerPrintWarning");
        gtk.Run(() => prompt.Respond((Gtk.ResponseType)1));
        await Peers.WaitPortAsync(local);
        using var client = new TcpClient("127.0.0.1", local);
        Assert.StartsWith("SSH-2.0-OpenSSH", await new StreamReader(client.GetStream()).ReadLineAsync().WaitAsync(TimeSpan.FromSeconds(30)));
        gtk.Run(() => EmbeddedViewManager.Close(view));
    }

    /// <summary>
    /// An SCP entry opens the SCP file view in a tab; the user accepts sshd's host key once in the question the view asks,
    /// and the view lists the entry's folder, with the file put there.
    /// </summary>
    [Fact]
    public async Task AnScpEntryListsItsFolderFromSshd()
    {
        Start();
        Peers.User = "cltestlinux";
        await using var peers = new Peers();
        await peers.InitializeAsync();
        string folder = Path.Combine(peers.Dir, "scp");
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "listed-scp.txt"), "listed");
        Peers.Run("chmod", "-R 755 " + folder);

        var connection = new Connection { ConnectionType = ConnectionType.Scp, Name = "Open SCP", OpenEmbedded = true };
        connection.Scp.Host = "127.0.0.1";
        connection.Scp.Port = peers.SshPort;
        connection.Scp.UserName = Peers.User;
        connection.Scp.Password = peers.Password;
        connection.Scp.Directory = folder;
        var view = Assert.IsType<EmbeddedNativeScpView>(Open(connection));

        var question = NextMessage("lblTheFingerprintSentByTheRemoteHostIs");
        gtk.Run(() => question.Respond((Gtk.ResponseType)0));
        Assert.True(SpinWait.SpinUntil(() => Listed(view).Contains("listed-scp.txt"), TimeSpan.FromSeconds(30)), Listed(view));
        gtk.Run(() => EmbeddedViewManager.Close(view));
    }

    /// <summary>
    /// A TigerVNC entry opened outside the program: its embedded configuration is written to a .vnc file that goes to the
    /// system's handler for it (xdg-open, here a script on the PATH that keeps the file it is handed).
    /// </summary>
    [Fact]
    public void ATigerVncEntryHandsItsConfigurationFileToTheSystemsHandler()
    {
        Start();
        string bin = Directory.CreateTempSubdirectory("xdg-").FullName, opened = Path.Combine(bin, "opened.vnc"), path = Environment.GetEnvironmentVariable("PATH");
        File.WriteAllText(Path.Combine(bin, "xdg-open"), $"#!/bin/sh\ncp \"$1\" {opened}.part && mv {opened}.part {opened}\n");
        Peers.Run("chmod", "755 " + Path.Combine(bin, "xdg-open"));
        Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
        try
        {
            var connection = new Connection { ConnectionType = ConnectionType.VNC, Name = "Open TigerVNC", OpenEmbedded = false };
            connection.VNC.VNCType = Daldevel.Hub.Interoperability.Common.VNCType.TigerVNC;
            connection.VNC.EmbeddedConfiguration = "[Connection]\nHost=127.0.0.1:5901\n";
            var result = gtk.Run(() => Kernel.ConnectionTypeService.FindConnector(connection.ConnectionType, connection.ConnectionSubType)
                .CreateConnector(connection, OpenConnectionMode.Default).Connect(connection, OpenConnectionMode.Default, null));

            Assert.IsNotType<EmbeddedConnectionResult>(result);
            Assert.True(SpinWait.SpinUntil(() => File.Exists(opened), TimeSpan.FromSeconds(15)));
            Assert.Equal(connection.VNC.EmbeddedConfiguration, File.ReadAllText(opened));
        }
        finally
        {
            Environment.SetEnvironmentVariable("PATH", path);
            Directory.Delete(bin, true);
        }
    }

    /// <summary>The entry opened through its kind's connector (past the registration check): the view of its tab.</summary>
    private IEmbeddedView Open(Connection connection) => gtk.Run(() =>
    {
        Assert.True(RegistrationManager.IsLimitedMode());
        var descriptor = Kernel.ConnectionTypeService.FindConnector(connection.ConnectionType, connection.ConnectionSubType);
        var result = descriptor.CreateConnector(connection, OpenConnectionMode.Default).Connect(connection, OpenConnectionMode.Default, null);
        return Assert.IsAssignableFrom<IFormConnectionContainer>(Assert.IsType<EmbeddedConnectionResult>(result).EmbeddedContainer).EmbeddedView;
    });
}

using System.Diagnostics;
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

public partial class StartTests
{
    /// <summary>
    /// A VNC entry opened from the started program behind the registration check (as the macOS program's VncOpenTests):
    /// the embedded connector opens the GTK VNC view in a tab of the main window, and its session connects to TigerVNC's
    /// Xvnc on 127.0.0.1 (a 320x240 -retro screen, a stipple of black and white pixels) and draws its frame.
    /// </summary>
    [Fact]
    public void AVncEntryOpensInATabAndShowsXvncsScreen()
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
            var connection = new Connection { ConnectionType = ConnectionType.VNC, Name = "Open VNC", OpenEmbedded = true };
            connection.VNC.Host = "127.0.0.1";
            connection.VNC.Port = port;
            connection.VNC.Password = "secret12";
            Assert.True(RegistrationManager.IsLimitedMode());
            var view = gtk.Run(() =>
            {
                var descriptor = Kernel.ConnectionTypeService.FindConnector(connection.ConnectionType, connection.ConnectionSubType);
                var result = Assert.IsType<EmbeddedConnectionResult>(descriptor.CreateConnector(connection, OpenConnectionMode.Default).Connect(connection, OpenConnectionMode.Default, null));
                return Assert.IsType<EmbeddedVNCView>(Assert.IsAssignableFrom<IFormConnectionContainer>(result.EmbeddedContainer).EmbeddedView);
            });
            Assert.Same(view, gtk.Run(() => ((TabPage)EmbeddedViewManager.MainTabContainer.CurrentPageWidget).EmbeddedView));

            // The pixel (3, 0) of the frame the view draws (blue, green, red, unused): white once the first frame arrived.
            byte[] Pixel(int x) => gtk.Run(() =>
            {
                var pixel = new byte[4];
                if (((CairoRenderer)Field<VNCControl>(view, "control").SessionView.Renderer).MemoryBuffer is { } buffer)
                {
                    Marshal.Copy(buffer.Handle + x * 4, pixel, 0, 4);
                }

                return pixel;
            });
            Assert.True(SpinWait.SpinUntil(() => Pixel(3)[0] == 255, TimeSpan.FromSeconds(15)));
            Assert.Equal(new byte[] { 255, 255, 255 }, Pixel(3)[..3]);
            Assert.Equal(new byte[] { 0, 0, 0 }, Pixel(0)[..3]);
            // It is closed while a frame is on its way (the screen repainted while the UI thread is busy): the session
            // hands its frames to the UI thread and waits there, so closing mustn't wait for the session's loops.
            gtk.Run(() =>
            {
                Peers.Run("xsetroot", $"-display :{display} -solid red");
                Thread.Sleep(1000);
                EmbeddedViewManager.Close(view);
            });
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
}

using Client.Windows.Login;
using Client.Windows.Messages;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Business.Recording;
using Daldevel.RemoteDesktopManager.Business.VPNOpeners;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

public partial class StartTests
{
    /// <summary>
    /// A Remote Desktop entry with no .rdp file name set, opened in a custom client whose arguments take no .rdp file: the
    /// client is started and its session returned, with no error.
    /// </summary>
    [Fact]
    public void ACustomRdpClientWithoutAFileArgumentOpensItsSession()
    {
        Start();
        var entry = new Connection { ConnectionType = ConnectionType.RDPConfigured, Name = "Custom client", RDPFileName = null };

        var result = OpenInCustomRdpClient(entry, "sleep", "7392", null);

        var session = Assert.IsType<ConnectionResult>(result);
        session.Process.EnableRaisingEvents = false;
        session.Process.Kill();
    }

    /// <summary>
    /// A Remote Desktop entry that names its own .rdp file by a path relative to the working folder, opened in a custom
    /// client given that file: the user's file is still there after the launch.
    /// </summary>
    [Fact]
    public void AnEntrysOwnRdpFileGivenByARelativePathIsKept()
    {
        Start();
        string file = Path.Combine(home, "own.rdp");
        File.WriteAllText(file, "full address:s:rdp.example\r\n");
        var entry = new Connection { ConnectionType = ConnectionType.RDPConfigured, Name = "Own file", RDPFileName = Path.GetRelativePath(Environment.CurrentDirectory, file) };

        var result = OpenInCustomRdpClient(entry, "tail", "-f $RDP_FILE$", prompt => gtk.Run(() =>
        {
            Field<Client.Views.Controls.PasswordEntry>(prompt, "txtPassword").Password = "secret";
            Handler(prompt, "OnOk");
        }));

        var session = Assert.IsType<ConnectionResult>(result);
        session.Process.EnableRaisingEvents = false;
        session.Process.Kill();
        Assert.True(File.Exists(file));
    }

    /// <summary>
    /// A Remote Desktop entry from an .rdp file opened in a custom client, its password prompt cancelled: the client
    /// started before the prompt is stopped.
    /// </summary>
    [Fact]
    public void ACancelledRdpPasswordPromptStopsTheStartedClient()
    {
        Start();
        var entry = new Connection { ConnectionType = ConnectionType.RDPConfigured, Name = "Prompted", RDPFileName = Path.Combine(home, "prompted.rdp") };

        var result = OpenInCustomRdpClient(entry, "sleep", "7394", prompt => gtk.Run(() => prompt.Respond(Gtk.ResponseType.Cancel)));

        Assert.Null(result);
        bool stopped = SpinWait.SpinUntil(() => ClientPids("7394").Length == 0, TimeSpan.FromSeconds(5));
        foreach (var pid in ClientPids("7394"))
        {
            System.Diagnostics.Process.GetProcessById(pid).Kill();
        }

        Assert.True(stopped);
    }

    /// <summary>
    /// A custom VPN whose executable path is written with an environment variable, closed by killing its processes:
    /// the close finds the executable, as the open does, and succeeds.
    /// </summary>
    [Fact]
    public void ACustomVpnWithAVariableInItsPathCloses()
    {
        Start();
        Environment.SetEnvironmentVariable("CUSTOM_VPN_FOLDER", "/usr/bin");
        var vpn = new Connection { ConnectionType = ConnectionType.VPN, Name = "Custom VPN" };
        vpn.VPN.ExecutableFileName = "%CUSTOM_VPN_FOLDER%/sleep";
        vpn.VPN.UseTaskkillToClose = true;

        object closed = null;
        gtk.Run(() => GLib.Idle.Add(() =>
        {
            // The Linux program's opener (the business core has another of that name).
            var opener = (VPNOpener)Activator.CreateInstance(typeof(RemoteDesktopConnector).Assembly.GetType(typeof(VPNOpener).Namespace + ".VPNCustomOpener"));
            closed = opener.Close("Custom VPN", vpn);
            return false;
        }));

        Assert.Null(CloseErrorUntil(() => closed != null));
        Assert.Equal(true, closed);
    }

    /// <summary>A frame handed to the remote recorder before it is connected is released.</summary>
    [Fact]
    public void AFrameRecordedBeforeTheRecorderConnectsIsReleased()
    {
        Assert.Equal(IntPtr.Zero, gtk.Run(() =>
        {
            var recorder = new VideoFrameExternalSessionRecorder(null, "127.0.0.1", 1, 4, 4, 1, 1, "id", "log", "repo", "host", 0);
            var frame = new Gdk.Pixbuf(Gdk.Colorspace.Rgb, true, 8, 4, 4);
            recorder.RecordData(frame);
            return frame.Handle;
        }));
    }

    // Opens the entry through the RDP connector with the given custom client as the default one (answering its
    // password prompt with answer, when given); an error shown instead is closed and fails the test.
    object OpenInCustomRdpClient(Connection entry, string client, string arguments, Action<LoginPasswordWindow> answer)
    {
        object result = entry;
        var saved = Kernel.OptionService.Options.DefaultRDPClientOptions;
        gtk.Run(() => GLib.Idle.Add(() =>
        {
            try
            {
                Kernel.OptionService.Options.DefaultRDPClientOptions = new RDPClientOptions { IsCustom = true, AlwaysAsk = false, CustomClient = client, CustomArguments = arguments };
                entry.RepositoryID = EngineCurrencyManager.CurrentUIEngine.RepositoryID;
                result = new RemoteDesktopConnector(EngineCurrencyManager.CurrentUIEngine).Connect(entry, OpenConnectionMode.Default);
            }
            catch (Exception e)
            {
                result = e;
            }
            finally
            {
                Kernel.OptionService.Options.DefaultRDPClientOptions = saved;
            }

            return false;
        }));

        if (answer != null)
        {
            answer(NextDialog<LoginPasswordWindow>());
        }

        Assert.Null(CloseErrorUntil(() => result is not Connection));
        return result;
    }

    // Waits until done, or until an error message opens (closed here); the error's text, or null.
    string CloseErrorUntil(Func<bool> done)
    {
        ActionsMessageDialog error = null;
        Assert.True(SpinWait.SpinUntil(() => done() || (error = gtk.Run(() => Gtk.Window.ListToplevels().OfType<ActionsMessageDialog>().FirstOrDefault(d => d.Visible))) != null, TimeSpan.FromSeconds(30)));
        if (error == null)
        {
            return null;
        }

        string text = gtk.Run(() => string.Join(" ", Descendants(error).OfType<Gtk.Label>().Select(l => l.Text)));
        gtk.Run(() => error.Respond(Gtk.ResponseType.Ok));
        return text;
    }

    // The processes whose command line ends with the given argument.
    static int[] ClientPids(string argument) => Directory.GetDirectories("/proc")
        .Select(d => (pid: int.TryParse(Path.GetFileName(d), out var pid) ? pid : 0, dir: d))
        .Where(p => p.pid > 0 && ReadCmdline(p.dir).EndsWith("\0" + argument + "\0"))
        .Select(p => p.pid).ToArray();

    static string ReadCmdline(string dir)
    {
        try
        {
            return File.ReadAllText(Path.Combine(dir, "cmdline"));
        }
        catch
        {
            return string.Empty;
        }
    }
}

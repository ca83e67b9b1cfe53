using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Daldevel.Protocols.Tests;

/// <summary>
/// The terminal view over a raw TCP session with a peer in the test: what the peer writes is
/// copied, searched and selected through the view; user key maps replace a key's sequence.
/// </summary>
public sealed class XtermTests(Servers servers) : IDisposable
{
    private readonly System.Net.Sockets.TcpListener listener = new(IPAddress.Loopback, 0);

    private readonly XtermRaw view = new();

    private TcpClient peer;

    public void Dispose()
    {
        view.Disconnect();
        peer?.Dispose();
        listener.Dispose();
    }

    private async Task<NetworkStream> ConnectAsync(params TerminalKeyMap[] keyMaps)
    {
        // Setting the frame sizes the terminal to the view, as laying out the window does.
        view.Frame = new CoreGraphics.CGRect(0, 0, 800, 400);
        listener.Start();
        view.Host = "127.0.0.1";
        view.Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        view.InternetProtocol = NetworkFamilyHint.IPV_ANY;
        view.Timeout = 10_000;
        view.KeyMaps = keyMaps;
        TaskCompletionSource connected = new(TaskCreationOptions.RunContinuationsAsynchronously);
        view.Connected += (_, _) => connected.TrySetResult();
        Assert.True(view.Connect());
        peer = await listener.AcceptTcpClientAsync().WaitAsync(TimeSpan.FromSeconds(10));
        await connected.Task.WaitAsync(TimeSpan.FromSeconds(10));
        return peer.GetStream();
    }

    private async Task<string> OutputAsync(string expected)
    {
        string text = string.Empty;
        for (int i = 0; i < 100 && !text.Contains(expected); i++)
        {
            await Task.Delay(100);
            text = view.GetTerminalOutput();
        }

        return text;
    }

    [Fact]
    public async Task SearchSelectsMatchesAndCopiesThem()
    {
        NetworkStream stream = await ConnectAsync();
        // A tab and a colour change inside the first line, a line longer than the 80 columns.
        await stream.WriteAsync(Encoding.UTF8.GetBytes("alpha\tbeta \x1b[31mred\x1b[0m\r\n" + new string('x', 85) + "\r\nlast alpha\r\n"));
        string output = await OutputAsync("last alpha");
        Assert.StartsWith("alpha   beta red\n" + new string('x', 85) + "\nlast alpha", output.Replace("\r\n", "\n"));

        // Forward from the start, then on to the next hit; backward goes round to the last one.
        view.Search("ALPHA", TextSearchDirection.FORWARD, TextSearchType.CONTAINS, false);
        Assert.Equal("alpha", view.GetSelectionOutput());
        view.Search("al.ha", TextSearchDirection.FORWARD, TextSearchType.REGEX, true);
        view.Search("al.ha", TextSearchDirection.FORWARD, TextSearchType.REGEX, true);
        Assert.Equal("alpha", view.GetSelectionOutput());
        view.Search("last", TextSearchDirection.BACKWARD, TextSearchType.MATCH, true);
        view.Search("beta r", TextSearchDirection.FORWARD, TextSearchType.CONTAINS, true);
        Assert.Equal("beta r", view.GetSelectionOutput());
        view.Search("ALPHA", TextSearchDirection.BACKWARD, TextSearchType.CONTAINS, true);
        Assert.Equal("beta r", view.GetSelectionOutput());
    }

    [Fact]
    public async Task ColouredTextIsPaintedInItsRow()
    {
        NetworkStream stream = await ConnectAsync();
        await stream.WriteAsync(Encoding.UTF8.GetBytes("plain \x1b[41mRED BACK\x1b[0m end\r\nsecond\r\n"));
        await OutputAsync("second");
        view.DrawRect(view.Bounds);
        using var bitmap = SkiaSharp.SKBitmap.FromImage(view.Snapshot);
        // The red background of the SGR 41 text, only on the first row.
        int red = 0;
        int lowest = 0;
        for (int y = 0; y < bitmap.Height; y++)
        {
            for (int x = 0; x < bitmap.Width; x++)
            {
                var c = bitmap.GetPixel(x, y);
                if (c.Red > 150 && c.Green < 60 && c.Blue < 60)
                {
                    red++;
                    lowest = y;
                }
            }
        }

        Assert.True(red > 100, $"{red} red pixels");
        Assert.True(lowest < 24, $"red down to row {lowest}");
    }

    [Fact]
    public async Task ExecuteReturnsCommandOutputOfShell()
    {
        using XtermSsh ssh = new() { Frame = new CoreGraphics.CGRect(0, 0, 800, 400) };
        ssh.Host = "127.0.0.1";
        ssh.Port = servers.SshPort;
        ssh.User = Servers.User;
        ssh.Password = new SecretString(servers.Password);
        ssh.InternetProtocol = NetworkFamilyHint.IPV_ANY;
        ssh.Timeout = 10_000;
        ssh.SshServerAuthentication += (_, _, _) => SshServerAuthenticationResponse.AuthorizeOneTime;
        TaskCompletionSource connected = new(TaskCreationOptions.RunContinuationsAsynchronously);
        ssh.Connected += (_, _) => connected.TrySetResult();
        Assert.True(ssh.Connect());
        await connected.Task.WaitAsync(TimeSpan.FromSeconds(30));

        // The shell is told apart by how it echoes a probe, then a command runs between two
        // markers that are searched for in the output.
        ssh.ShellType = ServerType.NONE;
        Assert.Equal(ServerType.UNIX, await ssh.DetectShellTypeAsync(10_000));
        string output = await ssh.ExecuteAsync("echo one; echo two", 10_000).WaitAsync(TimeSpan.FromSeconds(30));
        Assert.Equal("one\ntwo", output.Trim().Replace("\r", ""));
        ssh.Disconnect();
    }

    private static AppKit.NSEvent Click(int count) =>
        // The top-left cell: AppKit's y runs up from the bottom of the 400-point view.
        AppKit.NSEvent.MouseEvent(AppKit.NSEventType.LeftMouseDown, new CoreGraphics.CGPoint(4, 396), 0, 0, 0, null, 0, count, 1);

    [Fact]
    public async Task ClicksSelectWordAndLineOrGoToHost()
    {
        NetworkStream stream = await ConnectAsync();
        view.DoubleClickDelimiters = "-";
        await stream.WriteAsync(Encoding.UTF8.GetBytes("foo-bar baz\r\nnext\r\n"));
        await OutputAsync("next");
        view.MouseDown(Click(1));
        view.MouseUp(Click(1));
        view.MouseDown(Click(2));
        Assert.Equal("foo", view.GetSelectionOutput());
        view.MouseDown(Click(3));
        Assert.Equal("foo-bar baz", view.GetSelectionOutput());

        // Once the host asks for mouse reports (SGR encoding), the press and release go to it.
        await stream.WriteAsync(Encoding.UTF8.GetBytes("\x1b[?1000h\x1b[?1006hready"));
        await OutputAsync("ready");
        view.MouseDown(Click(1));
        view.MouseUp(Click(1));
        byte[] received = new byte[18];
        await stream.ReadExactlyAsync(received).AsTask().WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Equal("\x1b[<0;1;1M\x1b[<0;1;1m", Encoding.ASCII.GetString(received));
    }

    [Fact]
    public async Task ClickOnUrlRaisesUrlClicked()
    {
        string clicked = null;
        view.SetClickableUrl();
        view.UrlClicked += (_, e) => clicked = e.Url;
        NetworkStream stream = await ConnectAsync();
        await stream.WriteAsync(Encoding.UTF8.GetBytes("https://example.com/a?b=1, then text\r\n"));
        await OutputAsync("then text");
        view.MouseDown(Click(1));
        view.MouseUp(Click(1));
        Assert.Equal("https://example.com/a?b=1", clicked);
    }

    [Fact]
    public async Task ViewSettingsApplyToTerminal()
    {
        view.BackscrollMax = 3;
        view.AutoWrapMode = false;
        NetworkStream stream = await ConnectAsync();

        // Without wrapping, the last column is written over.
        await stream.WriteAsync(Encoding.UTF8.GetBytes(new string('x', 500) + "yz\r\nend\r\n"));
        string[] lines = (await OutputAsync("end")).Split('\n');
        Assert.Matches("^x+z$", lines[0]);
        Assert.Equal("end", lines[1]);

        // Three lines stay above the screen.
        await stream.WriteAsync(Encoding.UTF8.GetBytes(string.Concat(Enumerable.Range(1, 100).Select(i => $"line {i}\r\n"))));
        string output = await OutputAsync("line 100");
        Assert.DoesNotContain("line 1\n", output);
        Assert.True(output.Split('\n').Length < 50);
    }

    [Fact]
    public async Task KeyMapReplacesKeySequence()
    {
        NetworkStream stream = await ConnectAsync(new TerminalKeyMap(TerminalKeys.TERMINAL_KEY_F1, TerminalModifier.NONE, "mapped\r"));
        view.Send(TerminalKeys.TERMINAL_KEY_F1, TerminalModifier.NONE);
        view.Send(TerminalKeys.TERMINAL_KEY_F1, TerminalModifier.SHIFT);
        byte[] received = new byte[7 + 7];
        await stream.ReadExactlyAsync(received).AsTask().WaitAsync(TimeSpan.FromSeconds(10));
        // Shift+F1 doesn't match the map's modifiers and keeps its own sequence.
        Assert.Equal("mapped\r\x1b[11;2~", Encoding.ASCII.GetString(received));
    }
}

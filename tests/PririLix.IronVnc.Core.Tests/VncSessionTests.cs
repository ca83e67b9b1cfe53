using PririLix.Core;

namespace PririLix.IronVnc.Core.Tests;

public class VncSessionTests
{
    private static readonly byte[] White = [255, 255, 255, 255];
    private static readonly byte[] Black = [0, 0, 0, 255];

    private static VncSessionSettings Settings(XvncServer server, string password = XvncServer.Password) => new()
    {
        ServerAddress = "127.0.0.1",
        Port = server.Port,
        Password = password,
    };

    private static async Task WaitUntil(Func<bool> condition)
    {
        var deadline = DateTime.UtcNow.AddSeconds(10);
        while (!condition())
        {
            Assert.True(DateTime.UtcNow < deadline, "Timed out.");
            await Task.Delay(20);
        }
    }

    /// <summary>The -retro root window's stipple: one pixel in four is white, on a diagonal.</summary>
    private static void AssertRetroStipple(TestRenderer renderer)
    {
        Assert.Equal((320, 240), (renderer.Width, renderer.Height));
        Assert.Equal(Black, renderer.Pixel(0, 0));
        Assert.Equal(White, renderer.Pixel(3, 0));
        Assert.Equal(White, renderer.Pixel(1, 1));
        Assert.Equal(Black, renderer.Pixel(3, 1));
    }

    [Fact]
    public async Task ConnectWithPasswordRendersTheFirstFramebuffer()
    {
        using var server = new XvncServer();
        var renderer = new TestRenderer();
        using var session = new VncSession(renderer, Settings(server));

        await session.ConnectAsync(TestContext.Current.CancellationToken);
        await WaitUntil(() => renderer.Frames > 0);

        Assert.Equal(SessionState.Connected, session.State);
        AssertRetroStipple(renderer);
    }

    [Theory]
    [InlineData(VncEncoding.Zrle)]
    [InlineData(VncEncoding.Hextile)]
    [InlineData(VncEncoding.Zlib)]
    [InlineData(VncEncoding.Rre)]
    public async Task EachEncodingDecodesTheSameScreen(VncEncoding encoding)
    {
        using var server = new XvncServer();
        var renderer = new TestRenderer();
        var settings = Settings(server);
        settings.PreferredEncoding = encoding;
        using var session = new VncSession(renderer, settings);

        await session.ConnectAsync(TestContext.Current.CancellationToken);
        await WaitUntil(() => renderer.Frames > 0);

        AssertRetroStipple(renderer);
    }

    [Fact]
    public async Task HighColourToAnRgbaRendererWithoutAuthentication()
    {
        using var server = new XvncServer(securityTypes: "None");
        server.Run("xsetroot", "-solid", "#ff8000");
        var renderer = new TestRenderer(PixelFormat.Rgba32);
        var settings = Settings(server, password: null);
        settings.ColorDepth = VncColorDepth.HighColor;
        using var session = new VncSession(renderer, settings);

        await session.ConnectAsync(TestContext.Current.CancellationToken);
        await WaitUntil(() => renderer.Frames > 0);

        // Orange in RGB565 is red 31, green 32, blue 0, which scale back to 255, 129, 0.
        Assert.Equal([255, 129, 0, 255], renderer.Pixel(10, 10));
    }

    [Fact]
    public async Task WrongPasswordIsRefused()
    {
        using var server = new XvncServer();
        using var session = new VncSession(new TestRenderer(), Settings(server, "wrong-one"));

        var error = await Assert.ThrowsAsync<SessionException>(() => session.ConnectAsync(TestContext.Current.CancellationToken));

        Assert.Equal(SessionErrorKind.AuthenticationFailed, error.Error.Kind);
        Assert.Equal(SessionState.FailedToConnect, session.State);
    }

    [Fact]
    public async Task AForcedSecurityTypeTheServerLacksIsRefusedBeforeAuthenticating()
    {
        using var server = new XvncServer();
        var settings = Settings(server);
        settings.ForcedSecurityType = VncSecurityType.None;
        using var session = new VncSession(new TestRenderer(), settings);

        var error = await Assert.ThrowsAsync<SessionException>(() => session.ConnectAsync(TestContext.Current.CancellationToken));

        Assert.Equal(SessionErrorKind.SecurityNegotiationFailed, error.Error.Kind);
        Assert.Contains("VncAuthentication", error.Error.Detail);
    }

    [Fact]
    public async Task WithoutAPasswordTheCredentialsCallbackIsAsked()
    {
        using var server = new XvncServer();
        var settings = Settings(server, password: null);
        var asked = new List<VncCredentialsRequirement>();
        settings.CredentialsCallback = (requirement, _) =>
        {
            asked.Add(requirement);
            return Task.FromResult(new VncCredentials(null, XvncServer.Password));
        };
        using var session = new VncSession(new TestRenderer(), settings);

        await session.ConnectAsync(TestContext.Current.CancellationToken);

        Assert.Equal(SessionState.Connected, session.State);
        Assert.Equal([new VncCredentialsRequirement(VncSecurityType.VncAuthentication)], asked);
    }

    [Fact]
    public async Task KeysAndPointerReachTheServer()
    {
        using var server = new XvncServer();
        var xev = server.StartClient(string.Empty, "xev", "-geometry", "200x200+0+0");
        Assert.NotNull(xev.WaitForLine(line => line.StartsWith("MapNotify")));
        using var session = new VncSession(new TestRenderer(), Settings(server));
        await session.ConnectAsync(TestContext.Current.CancellationToken);

        session.SendMouseMove(50, 60);
        Assert.NotNull(xev.WaitForLine(line => line.Contains("root:(50,60)")));
        session.SendMouseButton(2, isDown: true);
        session.SendMouseButton(2, isDown: false);
        Assert.NotNull(xev.WaitForLine(line => line.Contains("button 3,")));
        session.SendMouseWheel(-1);
        Assert.NotNull(xev.WaitForLine(line => line.Contains("button 5,")));
        session.SendKeyEvent(0x61, isDown: true);
        session.SendKeyEvent(0x61, isDown: false);
        Assert.NotNull(xev.WaitForLine(line => line.Contains("(keysym 0x61, a)")));
        session.SendCtrlEscape();
        Assert.NotNull(xev.WaitForLine(line => line.Contains("(keysym 0xffe3, Control_L)")));
        Assert.NotNull(xev.WaitForLine(line => line.Contains("(keysym 0xff1b, Escape)")));
    }

    [Fact]
    public async Task ReadsTheServersClipboard()
    {
        using var server = new XvncServer();
        using var session = new VncSession(new TestRenderer(), Settings(server));
        var received = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
        session.ClipboardReceived += (_, text) => received.TrySetResult(text);
        session.ClipboardFormatsAvailable += (_, formats) => session.RequestClipboard(formats);
        await session.ConnectAsync(TestContext.Current.CancellationToken);

        server.StartClient("copied on the server", "xclip", "-selection", "clipboard", "-quiet");

        Assert.Equal("copied on the server", await received.Task.WaitAsync(TimeSpan.FromSeconds(10), TestContext.Current.CancellationToken));
    }

    [Fact]
    public async Task UnicodeClipboardTextReachesTheServer()
    {
        using var server = new XvncServer();
        var renderer = new TestRenderer();
        using var session = new VncSession(renderer, Settings(server));
        await session.ConnectAsync(TestContext.Current.CancellationToken);
        await WaitUntil(() => renderer.Frames > 0);

        // The euro sign is outside Latin-1, so this needs the extended clipboard the server announced.
        session.SendClipboardText("price: 5 €");

        await WaitUntil(() => server.Run("xclip", "-selection", "clipboard", "-o") == "price: 5 €");
    }

    [Fact]
    public async Task QemuVariantSendsScanCodesOnceTheServerTakesThem()
    {
        // With -RawKeyboard Xvnc types the key code it is sent, not the keysym.
        using var server = new XvncServer("VncAuth", "-RawKeyboard");
        var xev = server.StartClient(string.Empty, "xev", "-geometry", "200x200+0+0");
        Assert.NotNull(xev.WaitForLine(line => line.StartsWith("MapNotify")));
        var settings = Settings(server);
        settings.Variant = VncServerVariant.Qemu;
        using var session = new VncSession(new TestRenderer(), settings);
        var leds = new TaskCompletionSource<VncKeyboardLeds>(TaskCreationOptions.RunContinuationsAsynchronously);
        session.RemoteKeyboardLedsChanged += (_, state) => leds.TrySetResult(state);
        await session.ConnectAsync(TestContext.Current.CancellationToken);
        await WaitUntil(() => session.QemuExtendedKeysAvailable);
        Assert.False((await leds.Task.WaitAsync(TimeSpan.FromSeconds(10), TestContext.Current.CancellationToken)).CapsLock);
        session.SendMouseMove(20, 20);
        Assert.NotNull(xev.WaitForLine(line => line.Contains("root:(20,20)")));

        // Scan code 0x10 is the key left of W, whatever keysym comes with it: the server types q.
        session.SendKeyEvent(0x61, 0x10, isDown: true);
        session.SendKeyEvent(0x61, 0x10, isDown: false);

        Assert.NotNull(xev.WaitForLine(line => line.Contains("keycode 24 (keysym 0x71, q)")));
    }
}

using System.Threading.Channels;
using PririLix.Core;
using PririLix.ILo.Input;
using PririLix.ILo.Protocol;

namespace PririLix.ILo.Tests;

public class ILoSessionTests
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);
    private const uint Login = (uint)IrcMessages.Commands.Login;
    private const uint Keys = (uint)IrcMessages.Commands.KeyEvents;
    private const uint Mouse = (uint)IrcMessages.Commands.MouseEvents;

    [Fact]
    public async Task ConnectAsyncLogsInOverRedfishAndOpensTheConsoleChannels()
    {
        await using var peer = new ILoPeer();
        using var session = new ILoSession(new RecordingRenderer(), peer.Settings());
        var ended = new TaskCompletionSource<ILoDisconnectReason>();
        session.SessionDisconnected += (_, reason) => ended.TrySetResult(reason);

        await session.ConnectAsync().WaitAsync(Wait);

        Assert.Equal(SessionState.Connected, session.State);
        // Auto probes v1, gets no answer from this v2 console, and logs in with v2; the command
        // channel then logs in with v2 at once.
        Assert.Equal([1, 0], await peer.ReceiveAsync(ILoPeer.Video, Login));
        Assert.Equal([2, 0], await peer.ReceiveAsync(ILoPeer.Video, Login));
        Assert.Equal([2, 0], await peer.ReceiveAsync(ILoPeer.Command, Login));

        await session.DisconnectAsync().WaitAsync(Wait);

        await peer.LoggedOut.WaitAsync(Wait);
        Assert.Equal(ILoDisconnectReason.UserRequested, await ended.Task.WaitAsync(Wait));
        Assert.Equal(SessionState.Idle, session.State);
    }

    [Fact]
    public async Task ARefusedLoginFailsAuthentication()
    {
        await using var peer = new ILoPeer();
        using var session = new ILoSession(new RecordingRenderer(), peer.Settings(password: "wrong"));
        SessionError reported = null;
        session.ErrorOccurred += (_, error) => reported = error;

        var error = await Assert.ThrowsAsync<ILoConnectionException>(() => session.ConnectAsync()).WaitAsync(Wait);

        Assert.Equal(ILoConnectFailure.AuthenticationFailed, error.Failure);
        Assert.Equal(SessionErrorKind.AuthenticationError, reported.Kind);
        Assert.True(reported.IsFatal);
        Assert.Equal(SessionState.Errored, session.State);
    }

    [Fact]
    public async Task AMissingLicenceEndsTheConnectAndLogsOut()
    {
        await using var peer = new ILoPeer(loginStatus: 87);
        using var session = new ILoSession(new RecordingRenderer(), peer.Settings());
        SessionError reported = null;
        session.ErrorOccurred += (_, error) => reported = error;

        var error = await Assert.ThrowsAsync<ILoConnectionException>(() => session.ConnectAsync()).WaitAsync(Wait);

        Assert.Equal(ILoConnectFailure.NoLicense, error.Failure);
        Assert.Equal(SessionErrorKind.SessionTerminated, reported.Kind);
        Assert.Equal(SessionState.Errored, session.State);
        await peer.LoggedOut.WaitAsync(Wait);
    }

    [Fact]
    public async Task KeyboardAndMouseInputReachTheConsoleAsHidReports()
    {
        await using var peer = new ILoPeer();
        var settings = peer.Settings();
        // No pump flush during the test: a pending move goes out only before the next key.
        settings.PointerCoalesceInterval = TimeSpan.FromHours(1);
        using var session = new ILoSession(new RecordingRenderer(), settings);
        var sized = new TaskCompletionSource();
        session.DisplaySizeChanged += (_, _) => sized.TrySetResult();
        await session.ConnectAsync().WaitAsync(Wait);
        await SkipLoginsAsync(peer);
        await peer.SendAsync(ILoPeer.Video, [0x01, 101, 0, 51, 0]);
        await sized.Task.WaitAsync(Wait);

        session.SendMouseMove(50, 25);
        session.SendMouseMove(100, 50);
        session.SendKey(HidUsage.LeftShift, true);
        session.SendKey(0x04, true);
        session.SendKey(0x05, true);
        session.SendKey(0x04, false);
        session.SendMouseButton(0, true);
        session.SendMouseWheel(-1);

        // The newest position only, scaled to 0..32767, sent before the key.
        Assert.Equal([0, 0xFF, 0x7F, 0xFF, 0x7F, 0], await peer.ReceiveAsync(ILoPeer.Video, Mouse));
        Assert.Equal([0x02, 0, 0, 0, 0, 0, 0, 0], await peer.ReceiveAsync(ILoPeer.Video, Keys));
        Assert.Equal([0x02, 0, 0x04, 0, 0, 0, 0, 0], await peer.ReceiveAsync(ILoPeer.Video, Keys));
        Assert.Equal([0x02, 0, 0x04, 0x05, 0, 0, 0, 0], await peer.ReceiveAsync(ILoPeer.Video, Keys));
        Assert.Equal([0x02, 0, 0x05, 0, 0, 0, 0, 0], await peer.ReceiveAsync(ILoPeer.Video, Keys));
        Assert.Equal([HidMouse.Left, 0xFF, 0x7F, 0xFF, 0x7F, 0], await peer.ReceiveAsync(ILoPeer.Video, Mouse));
        Assert.Equal([HidMouse.Left, 0xFF, 0x7F, 0xFF, 0x7F, 0xFF], await peer.ReceiveAsync(ILoPeer.Video, Mouse));

        // Typed text: each character a press and an all-zero report, then the held keys again.
        await session.SendTextAsync("a!");
        Assert.Equal([0, 0, 0x04, 0, 0, 0, 0, 0], await peer.ReceiveAsync(ILoPeer.Video, Keys));
        Assert.Equal(new byte[8], await peer.ReceiveAsync(ILoPeer.Video, Keys));
        Assert.Equal([0x02, 0, 0x1E, 0, 0, 0, 0, 0], await peer.ReceiveAsync(ILoPeer.Video, Keys));
        Assert.Equal(new byte[8], await peer.ReceiveAsync(ILoPeer.Video, Keys));
        Assert.Equal([0x02, 0, 0x05, 0, 0, 0, 0, 0], await peer.ReceiveAsync(ILoPeer.Video, Keys));

        session.ReleaseAllKeys();
        Assert.Equal(new byte[8], await peer.ReceiveAsync(ILoPeer.Video, Keys));

        session.SendCtrlAltDelete();
        Assert.Equal([0x05, 0, 0, 0, 0, 0, 0, 0], await peer.ReceiveAsync(ILoPeer.Video, Keys));
        Assert.Equal([0x05, 0, HidUsage.Delete, 0, 0, 0, 0, 0], await peer.ReceiveAsync(ILoPeer.Video, Keys));
        Assert.Equal([0x05, 0, 0, 0, 0, 0, 0, 0], await peer.ReceiveAsync(ILoPeer.Video, Keys));
        Assert.Equal(new byte[8], await peer.ReceiveAsync(ILoPeer.Video, Keys));

        session.SendPowerCommand(ILoPowerCommand.WarmBoot);
        Assert.Equal([3, 0], await peer.ReceiveAsync(ILoPeer.Video, (uint)IrcMessages.Commands.PowerCommand));
    }

    [Fact]
    public async Task ViewOnlySessionsSendNoInput()
    {
        await using var peer = new ILoPeer();
        var settings = peer.Settings();
        settings.ViewOnly = true;
        using var session = new ILoSession(new RecordingRenderer(), settings);
        await session.ConnectAsync().WaitAsync(Wait);
        await SkipLoginsAsync(peer);

        session.SendKey(0x04, true);
        session.SendMouseButton(0, true);
        session.SendPowerCommand(ILoPowerCommand.ColdBoot);
        // The resync request still goes out on the same channel, so it is the next message.
        await peer.SendAsync(ILoPeer.Video, [0x7F]);

        Assert.Empty(await peer.ReceiveAsync(ILoPeer.Video, (uint)IrcMessages.Commands.UnsyncVideo));
    }

    [Fact]
    public async Task FramesDecodedByTheDvcDecoderReachTheRenderer()
    {
        await using var peer = new ILoPeer();
        var renderer = new RecordingRenderer();
        using var session = new ILoSession(renderer, peer.Settings());
        var noVideo = new TaskCompletionSource();
        session.NoVideo += (_, _) => noVideo.TrySetResult();
        await session.ConnectAsync().WaitAsync(Wait);
        await SkipLoginsAsync(peer);

        // A 20 x 17 screen: block (0, 0) red then green, block (1, 1) blue over its one visible
        // pixel (20 - 16 wide, 17 - 16 high, so 4 x 1 in all).
        await peer.SendAsync(ILoPeer.Video,
        [
            0x01, 20, 0, 17, 0,
            0x02, 0, 0, 0, 0, 127, 0x00, 0x7C, 127, 0xE0, 0x03,
            0x02, 1, 0, 1, 0, 255, 0x1F, 0x00,
            0x03,
        ]);

        var frame = await renderer.Frames.Reader.ReadAsync().AsTask().WaitAsync(Wait);
        Assert.Equal((20, 17), (renderer.Width, renderer.Height));
        Assert.Equal((20, 17, PixelFormat.Rgba8888), (frame.Width, frame.Height, frame.Format));
        Assert.Equal([0xFF, 0, 0, 0xFF], Pixel(frame, 0, 0));
        Assert.Equal([0xFF, 0, 0, 0xFF], Pixel(frame, 15, 7));
        Assert.Equal([0, 0xFF, 0, 0xFF], Pixel(frame, 0, 8));
        Assert.Equal([0, 0, 0, 0xFF], Pixel(frame, 16, 0));
        Assert.Equal([0, 0, 0xFF, 0xFF], Pixel(frame, 19, 16));
        Assert.Equal([0, 0, 0, 0xFF], Pixel(frame, 15, 16));

        // A record cut short asks the server to resync; no video blanks the screen.
        await peer.SendAsync(ILoPeer.Video, [0x02, 0, 0, 0, 0, 255, 0x1F]);
        Assert.Empty(await peer.ReceiveAsync(ILoPeer.Video, (uint)IrcMessages.Commands.UnsyncVideo));
        await peer.SendAsync(ILoPeer.Video, [0x04]);
        await noVideo.Task.WaitAsync(Wait);
        frame = await renderer.Frames.Reader.ReadAsync().AsTask().WaitAsync(Wait);
        Assert.Equal([0, 0, 0, 0xFF], Pixel(frame, 0, 0));
    }

    [Fact]
    public async Task ServerCommandsAreAnsweredAndALicenceViolationEndsTheSession()
    {
        await using var peer = new ILoPeer();
        using var session = new ILoSession(new RecordingRenderer(), peer.Settings());
        var power = new TaskCompletionSource<bool>();
        var ended = new TaskCompletionSource<ILoDisconnectReason>();
        session.PowerStateChanged += (_, on) => power.TrySetResult(on);
        session.SessionDisconnected += (_, reason) => ended.TrySetResult(reason);
        await session.ConnectAsync().WaitAsync(Wait);
        await SkipLoginsAsync(peer);

        await peer.SendAsync(ILoPeer.Command, ILoPeer.ServerCommand(0x10));
        Assert.Equal([12, 0], await peer.ReceiveAsync(ILoPeer.Command));
        await peer.SendAsync(ILoPeer.Command, ILoPeer.ServerCommand(0x03, 1));
        Assert.True(await power.Task.WaitAsync(Wait));
        await peer.SendAsync(ILoPeer.Command, ILoPeer.ServerCommand(0x0E));

        Assert.Equal(ILoDisconnectReason.LicenseViolation, await ended.Task.WaitAsync(Wait));
        Assert.Equal(SessionState.Idle, session.State);
        await peer.LoggedOut.WaitAsync(Wait);
    }

    private static async Task SkipLoginsAsync(ILoPeer peer)
    {
        await peer.ReceiveAsync(ILoPeer.Video);
        await peer.ReceiveAsync(ILoPeer.Video);
        await peer.ReceiveAsync(ILoPeer.Command);
    }

    private static byte[] Pixel(RecordingRenderer.Frame frame, int x, int y) => frame.Pixels[((y * frame.Width + x) * 4)..((y * frame.Width + x + 1) * 4)];
}

/// <summary>Keeps a copy of each frame the session renders.</summary>
internal sealed class RecordingRenderer : IRenderer
{
    public sealed record Frame(byte[] Pixels, int Width, int Height, PixelFormat Format);

    public Channel<Frame> Frames { get; } = Channel.CreateUnbounded<Frame>();

    public int Width { get; private set; }

    public int Height { get; private set; }

    public PixelFormat PreferredPixelFormat => PixelFormat.Rgba8888;

    public void BeginFrame()
    {
    }

    public void RenderPixels(ReadOnlySpan<byte> pixels, int width, int height, PixelFormat format)
        => Frames.Writer.TryWrite(new Frame(pixels.ToArray(), width, height, format));

    public void RenderRegion(ReadOnlySpan<byte> pixels, int x, int y, int width, int height, PixelFormat format)
        => throw new NotSupportedException();

    public void EndFrame()
    {
    }

    public void Resize(int width, int height) => (Width, Height) = (width, height);

    public void Dispose()
    {
    }
}

using System.Buffers.Binary;
using System.Collections.Concurrent;
using PririLix.Core;

namespace PririLix.Avocent.Tests;

public class AvocentSessionTests
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    private sealed class RecordingRenderer : IRenderer
    {
        public readonly TaskCompletionSource<byte[]> Frame = new(TaskCreationOptions.RunContinuationsAsynchronously);
        public int Width { get; private set; }
        public int Height { get; private set; }
        public PixelFormat PreferredPixelFormat => PixelFormat.Rgba32;
        public void BeginFrame() { }
        public void RenderPixels(ReadOnlySpan<byte> pixels, int width, int height, PixelFormat format) => Frame.TrySetResult(pixels.ToArray());
        public void RenderRegion(ReadOnlySpan<byte> pixels, int x, int y, int width, int height, PixelFormat format) { }
        public void EndFrame() { }
        public void Resize(int width, int height) { Width = width; Height = height; }
        public void Dispose() { }
    }

    private static AvocentSessionSettings Settings(FakeAppliance appliance, ConcurrentQueue<string> log = null) => new()
    {
        ServerAddress = "127.0.0.1",
        Port = appliance.Port,
        Username = "admin",
        Password = "secret",
        AllowUnencryptedTransport = true,
        PointerCoalesceInterval = TimeSpan.FromMilliseconds(10),
        Log = log is null ? null : log.Enqueue,
    };

    [Fact]
    public async Task ConnectsDrawsTheFrameAndSendsInput()
    {
        using var appliance = new FakeAppliance(loginStatus: 0);
        var renderer = new RecordingRenderer();
        var log = new ConcurrentQueue<string>();
        using var session = new AvocentSession(renderer, Settings(appliance, log));
        var leds = new TaskCompletionSource<AvocentKeyboardLedState>(TaskCreationOptions.RunContinuationsAsynchronously);
        session.KeyboardLedsChanged += (_, state) => leds.TrySetResult(state);

        await session.ConnectAsync().WaitAsync(Wait);
        await appliance.Run.WaitAsync(Wait);

        Assert.Equal(SessionState.Connected, session.State);
        Assert.Equal(("admin", "secret"), (appliance.Username, appliance.Password));
        Assert.Equal((4, 2), (renderer.Width, renderer.Height));
        var pixels = await renderer.Frame.Task.WaitAsync(Wait);
        Assert.Equal(Enumerable.Repeat(new byte[] { 0xF8, 0, 0, 0xFF }, 8).SelectMany(p => p), pixels);

        // Input: a move (clamped to the 4×2 display), a button press, a key press.
        session.SendMouseMove(100, 1);
        session.SendMouseButton(0, true);
        session.SendKey(0x04, true);
        // The pointer pump may send the coalesced move (no buttons) before the press; wait for the press.
        byte[] mouse;
        do
        {
            mouse = await FakeAppliance.ReadFrameAsync(appliance.Primary).WaitAsync(Wait);
            Assert.Equal(0x0201, FakeAppliance.TypeOf(mouse));
            Assert.Equal((3, 1), (BinaryPrimitives.ReadUInt16BigEndian(mouse.AsSpan(10)), BinaryPrimitives.ReadUInt16BigEndian(mouse.AsSpan(12))));
        } while (mouse[9] == 0);
        Assert.Equal(1, mouse[9]);
        var key = await FakeAppliance.ReadFrameAsync(appliance.Primary).WaitAsync(Wait);
        Assert.Equal((512, 0, 0x04), (FakeAppliance.TypeOf(key), key[9], BinaryPrimitives.ReadUInt16BigEndian(key.AsSpan(10))));

        // Heartbeat replies are absorbed by the running session; LED status reaches the caller.
        await appliance.Primary.WriteAsync(FakeAppliance.Apcp(0x8400, 12));
        var ledFrame = FakeAppliance.Avsp(33024, 16);
        ledFrame[8] = (byte)AvocentKeyboardLedState.CapsLock;
        await appliance.Primary.WriteAsync(ledFrame);
        Assert.Equal(AvocentKeyboardLedState.CapsLock, await leds.Task.WaitAsync(Wait));
        Assert.DoesNotContain(log, line => line.Contains("unhandled"));

        await session.DisconnectAsync().WaitAsync(Wait);
        Assert.Equal(SessionState.Disconnected, session.State);
    }

    [Theory]
    [InlineData(0x02, SessionErrorKind.AuthenticationFailed)]
    [InlineData(0x03, SessionErrorKind.AccessDenied)]
    public async Task RefusedLoginFailsTheConnectWithItsKind(byte status, SessionErrorKind kind)
    {
        using var appliance = new FakeAppliance(status);
        using var session = new AvocentSession(new RecordingRenderer(), Settings(appliance));
        SessionError reported = null;
        session.ErrorOccurred += (_, error) => reported = error;

        var thrown = await Assert.ThrowsAsync<SessionException>(() => session.ConnectAsync().WaitAsync(Wait));

        Assert.Equal(kind, thrown.Error.Kind);
        Assert.Same(thrown.Error, reported);
        Assert.Equal(SessionState.Error, session.State);
    }
}

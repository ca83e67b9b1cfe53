using System.Runtime.InteropServices;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Layout;
using Avalonia.Media;

namespace Avalonia.Controls.MediaPlayer.Tests;

/// <summary>
/// A decoding backend registered by the application is the one a new player gets, and the frames
/// its session writes are shown.
/// </summary>
public class CustomMediaBackendTests
{
    [AvaloniaFact]
    public async Task RegisteredBackendIsChosenAndItsFramesAreShown()
    {
        var session = new GreenSession();
        MediaSource? opened = null;
        AppBuilder.Configure<TestApp>().UseCustomMediaBackend((source, _) =>
        {
            opened = source;
            return ValueTask.FromResult<ICustomMediaBackendSession>(session);
        });

        try
        {
            // MediaPlayer's constructor takes its backend from the registered provider.
            var provider = IMediaBackendProvider.Current!;
            Assert.True(provider.IsSupportedOnPlatform);
            var player = (IVisualHost)provider.CreateBackend();

            var presenter = new MediaPlayerPresenter { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            var window = new Window { Content = presenter, Width = 320, Height = 240 };
            window.Show();
            player.NaturalSizeChanged += (_, e) => { if (e.NewSize is { } size) presenter.SetNaturalSize(size); };
            player.OnAttach(presenter);

            var source = new UriSource(new Uri("custom://green"));
            await player.InitializeAsync();
            await player.SetSourceAsync(source);
            await player.PrepareAsync();

            Assert.Same(source, opened);
            Assert.Equal(PlayerState.Playing, player.CurrentState);
            await VlcMediaPlayerBackendTests.WaitUntil(() => session.Presented is { IsCompleted: true }, "the frame to be drawn");
            Assert.Equal(CustomMediaBackendFrameBuffer.PresentationResult.Presented, await session.Presented!);
            Assert.Equal(new byte[] { 0, 255, 0, 255 }, CenterPixel(window));
            await player.UnInitialize();
        }
        finally
        {
            IMediaBackendProvider.Current = null;
        }
    }

    private static byte[] CenterPixel(Window window)
    {
        using var frame = window.CaptureRenderedFrame()!;
        using var pixels = frame.Lock();
        var pixel = new byte[4];
        Marshal.Copy(pixels.Address + (pixels.Size.Height / 2 * pixels.RowBytes) + (pixels.Size.Width / 2 * 4), pixel, 0, 4);
        return pixel;
    }

    /// <summary>A session that shows one green 16 x 16 frame when started.</summary>
    private sealed class GreenSession : ICustomMediaBackendSession
    {
        public CustomMediaBackendState State { get; private set; } = new()
        {
            PlaybackState = CustomMediaBackendPlaybackState.Ready,
            NaturalSize = new Size(16, 16),
            Duration = TimeSpan.FromSeconds(1),
        };

        public event Action<CustomMediaBackendState>? StateChanged;

        public Task<CustomMediaBackendFrameBuffer.PresentationResult>? Presented { get; private set; }

        public unsafe ValueTask StartAsync(CustomMediaBackendFrameSinkFactory sinkFactory, CancellationToken cancellationToken)
        {
            var buffer = sinkFactory.GetFrameBufferChain().GetNextFrameBuffer(new PixelSize(16, 16));
            using (var pixels = buffer.Lock())
                new Span<uint>((void*)pixels.Address, 16 * 16).Fill(0xFF00FF00);

            Presented = buffer.Present();
            State = State with { PlaybackState = CustomMediaBackendPlaybackState.Playing };
            StateChanged?.Invoke(State);
            return ValueTask.CompletedTask;
        }

        public ValueTask PauseAsync(CancellationToken cancellationToken) => ValueTask.CompletedTask;

        public ValueTask StopAsync(CancellationToken cancellationToken) => ValueTask.CompletedTask;

        public ValueTask SeekAsync(TimeSpan position, CancellationToken cancellationToken) => ValueTask.CompletedTask;

        public ValueTask SetVolumeAsync(double volume, CancellationToken cancellationToken) => ValueTask.CompletedTask;

        public ValueTask SetMutedAsync(bool isMuted, CancellationToken cancellationToken) => ValueTask.CompletedTask;

        public ValueTask DisposeAsync() => ValueTask.CompletedTask;
    }
}

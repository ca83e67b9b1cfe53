using System.Runtime.InteropServices;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Media;

namespace Avalonia.Controls.MediaPlayer.Tests;

/// <summary>
/// The control refuses to start without a licence; beneath it, the presenter of its template shows
/// the frames the libvlc backend decodes, joined as MediaPlayer and the control join them.
/// </summary>
public class MediaPlayerControlTests
{
    [AvaloniaFact]
    public void RefusesToStartWithoutALicence()
    {
        var refusal = Assert.Throws<TypeInitializationException>(() => new MediaPlayerControl());
        Assert.IsType<LicenseException>(refusal.InnerException);
        Assert.Throws<TypeInitializationException>(() => new Avalonia.Media.MediaPlayer());
    }

    [AvaloniaFact]
    public async Task PresenterShowsTheDecodedFrames()
    {
        // The presenter as the control's template centres it.
        var presenter = new MediaPlayerPresenter { HorizontalAlignment = Layout.HorizontalAlignment.Center, VerticalAlignment = Layout.VerticalAlignment.Center };
        var window = new Window { Content = presenter, Width = 320, Height = 240 };
        window.Show();
        var backend = new VlcMediaPlayerBackend();
        IRenderSource player = backend;
        player.NaturalSizeChanged += (_, e) => { if (e.NewSize is { } size) presenter.SetNaturalSize(size); };
        backend.OnAttach(presenter);

        await player.InitializeAsync();
        await player.SetSourceAsync(new UriSource(new Uri(TestMedia.WriteGreenVideo())));
        await player.PrepareAsync();
        Assert.Equal(PlayerState.Playing, player.CurrentState);

        // The 32 x 24 video is centred in the window; its middle pixel turns green (BGRA).
        await VlcMediaPlayerBackendTests.WaitUntil(() => IsGreen(CenterPixel(window)), "a green frame");
        Assert.Equal(new Size(32, 24), presenter.Bounds.Size);

        await player.StopAsync();
        await VlcMediaPlayerBackendTests.WaitUntil(() => !IsGreen(CenterPixel(window)), "the view to clear");
        await player.UnInitialize();
    }

    private static bool IsGreen(byte[] bgra) => bgra[1] > 200 && bgra[0] < 60 && bgra[2] < 60;

    private static byte[] CenterPixel(Window window)
    {
        using var frame = window.CaptureRenderedFrame()!;
        using var pixels = frame.Lock();
        var pixel = new byte[4];
        Marshal.Copy(pixels.Address + (pixels.Size.Height / 2 * pixels.RowBytes) + (pixels.Size.Width / 2 * 4), pixel, 0, 4);
        return pixel;
    }
}

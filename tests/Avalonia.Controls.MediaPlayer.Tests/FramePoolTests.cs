using Avalonia.Headless.XUnit;
using Avalonia.Media.Imaging;
using Avalonia.Platform;

namespace Avalonia.Controls.MediaPlayer.Tests;

/// <summary>
/// The hand-over of frames from the decoder to the renderer.
/// </summary>
public class FramePoolTests
{
    [AvaloniaFact]
    public void HandsOverFinishedFramesOnlyAndRecreatesThemForANewSize()
    {
        var pool = new FrameSink(PixelFormats.Bgra8888);
        var small = new PixelSize(2, 2);

        pool.Producer.BeginFrame(small, out var first).Dispose();
        Assert.Same(first, Next(pool));
        Assert.Null(Next(pool));

        // An abandoned frame is never shown; the consumer keeps the one it has.
        pool.Producer.BeginFrame(small, out _);
        pool.Producer.Publish();
        Assert.Null(Next(pool));
        Assert.Same(first, pool.Consumer.Current);

        // The frame the consumer holds is never written; a new size gets a new bitmap.
        pool.Producer.BeginFrame(new PixelSize(4, 4), out var large).Dispose();
        Assert.NotSame(first, large);
        Assert.Equal(new PixelSize(4, 4), large!.PixelSize);
        Assert.Same(large, Next(pool));
    }

    [AvaloniaFact]
    public void OneAdvanceTakesTheFirstFinishedFrame()
    {
        // The bitmap renderer advances once per tick; slots that never held a frame are not taken.
        var pool = new FrameSink(PixelFormats.Bgra8888);
        pool.Producer.BeginFrame(new PixelSize(2, 2), out var first).Dispose();

        Assert.True(pool.Consumer.TryAdvance());
        Assert.Same(first, pool.Consumer.Current);
    }

    /// <summary>The renderers' way to take a frame: advance past slots that never held one.</summary>
    private static WriteableBitmap? Next(FrameSink pool)
    {
        while (pool.Consumer.TryAdvance())
        {
            if (pool.Consumer.Current is { } frame)
                return frame;
        }

        return null;
    }
}

using System.Diagnostics;
using Avalonia.Headless.XUnit;
using Avalonia.Media;

namespace Avalonia.Controls.MediaPlayer.Tests;

/// <summary>
/// The libvlc backend, as MediaPlayer drives it on Linux, playing a file written by the test.
/// </summary>
public class VlcMediaPlayerBackendTests
{
    internal static async Task WaitUntil(Func<bool> condition, string what)
    {
        var deadline = DateTime.UtcNow.AddSeconds(10);
        while (!condition())
        {
            Assert.True(DateTime.UtcNow < deadline, "Timed out waiting for " + what);
            await Task.Delay(20);
        }
    }

    [AvaloniaFact]
    public async Task PlaysPausesSeeksAndStopsAShortFile()
    {
        var path = TestMedia.WriteGreenVideo(frames: 100);
        IRenderSource player = new VlcMediaPlayerBackend();
        var states = new List<PlayerState>();
        player.StateChanged += (_, e) => states.Add(e.Second);

        await player.InitializeAsync();
        player.LoadedBehavior = MediaPlayerLoadedBehavior.Manual;
        await player.SetSourceAsync(new UriSource(new Uri(path)));
        await player.PrepareAsync();
        Assert.Equal(PlayerState.Ready, player.CurrentState);

        await player.PlayAsync();
        await WaitUntil(() => player.Position > TimeSpan.FromMilliseconds(200), "playback");
        Assert.True(player.HasVideo);

        await player.PauseAsync();
        var paused = player.Position;
        await Task.Delay(400);
        Assert.Equal(paused, player.Position);

        // The seek lands at 3 s: playing on from there passes 3.2 s well before 2 s have gone by.
        player.Position = TimeSpan.FromSeconds(3);
        await WaitUntil(() => player.Position == TimeSpan.FromSeconds(3), "the seek");
        var resumed = Stopwatch.StartNew();
        await player.PlayAsync();
        await WaitUntil(() => player.Position > TimeSpan.FromSeconds(3.2), "playback after the seek");
        Assert.True(resumed.Elapsed < TimeSpan.FromSeconds(2));
        Assert.True(player.Duration > TimeSpan.FromSeconds(3.9));

        await player.StopAsync();
        await WaitUntil(() => player.Position == TimeSpan.Zero, "the rewind on stop");
        Assert.Equal(
            [PlayerState.Initializing, PlayerState.Initialized, PlayerState.Preparing, PlayerState.Prepared, PlayerState.Ready,
             PlayerState.Playing, PlayerState.Paused, PlayerState.Playing, PlayerState.Stopped],
            states);
        await player.UnInitialize();
    }

    [AvaloniaFact]
    public async Task EndOfTheMediaClosesThePlayerUnlessItLoops()
    {
        var path = TestMedia.WriteGreenVideo(frames: 10);
        IRenderSource once = new VlcMediaPlayerBackend();
        IRenderSource looping = new VlcMediaPlayerBackend();
        foreach (var player in new[] { once, looping })
        {
            await player.InitializeAsync();
            player.IsLoopingEnabled = player == looping;
            await player.SetSourceAsync(new UriSource(new Uri(path)));
            await player.PrepareAsync();
        }

        await WaitUntil(() => once.CurrentState == PlayerState.Closed, "the end of the media");
        Assert.Equal(TimeSpan.Zero, once.Position);
        await Task.Delay(600);
        Assert.Equal(PlayerState.Playing, looping.CurrentState);
        await once.UnInitialize();
        await looping.UnInitialize();
    }
}

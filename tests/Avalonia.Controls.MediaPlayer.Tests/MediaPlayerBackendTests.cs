using Avalonia.Headless.XUnit;
using Avalonia.Media;

namespace Avalonia.Controls.MediaPlayer.Tests;

/// <summary>
/// The AVFoundation backend that MediaPlayer picks on macOS. Off macOS it must refuse to start
/// instead of calling into frameworks that aren't there.
/// </summary>
public class MediaPlayerBackendTests
{
    [AvaloniaFact]
    public async Task OffMacOSInitializeReportsTheUnsupportedPlatformAndDoesNotStart()
    {
        IRenderSource player = new MediaPlayerBackend();
        var errors = new List<string>();
        player.ErrorOccurred += (_, e) => errors.Add(e.Message);

        await player.InitializeAsync();
        await VlcMediaPlayerBackendTests.WaitUntil(() => errors.Count > 0, "the error");

        Assert.Single(errors);
        Assert.Contains("unsupported platform", errors[0]);
        Assert.Equal(PlayerState.Untouched, player.CurrentState);
    }
}

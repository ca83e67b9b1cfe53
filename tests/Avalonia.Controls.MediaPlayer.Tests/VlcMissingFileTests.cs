using Avalonia.Headless.XUnit;
using Avalonia.Media;

namespace Avalonia.Controls.MediaPlayer.Tests;

/// <summary>
/// The libvlc backend given a file that doesn't exist: the parse fails, and the player is released.
/// </summary>
public class VlcMissingFileTests
{
    [AvaloniaFact]
    public async Task AMissingFileFailsToParseAndThePlayerIsReleasedAfterIt()
    {
        // The release is queued behind the prepare, so it runs as soon as the parse has failed; the
        // process must outlive it (it died now and then when the release ran on libvlc's thread).
        for (var i = 0; i < 50; i++)
        {
            IRenderSource player = new VlcMediaPlayerBackend();
            var errors = new List<string>();
            player.ErrorOccurred += (_, e) => errors.Add(e.Message);

            await player.InitializeAsync();
            await player.SetSourceAsync(new UriSource(new Uri(Path.Combine(Path.GetTempPath(), $"missing-{Guid.NewGuid():N}.y4m"))));
            var prepare = player.PrepareAsync();
            await player.UnInitialize();
            await prepare;

            Assert.Equal(["Media failed to parse."], errors);
        }
    }
}

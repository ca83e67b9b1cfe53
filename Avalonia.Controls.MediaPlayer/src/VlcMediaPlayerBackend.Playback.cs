using System;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Media;

/// <summary>
/// Playback commands and player events of the VLC backend.
/// </summary>
internal partial class VlcMediaPlayerBackend
{
    protected override async Task PlayCoreAsync()
    {
        switch (State)
        {
            case PlayerState.Ready:
            case PlayerState.Paused:
            case PlayerState.Stopped:
            case PlayerState.Closed:
                try
                {
                    // An ended player starts again from the beginning.
                    if (_vlcMediaPlayer!.State == MediaState.Ended)
                        _vlcMediaPlayer.Stop();

                    _vlcMediaPlayer.Play();
                    await InvokeActionOnUIThreadAsync(() =>
                    {
                        SendRendererMessage(new VideoSurfaceData(HandlerCommand.Resume, null, default));
                        State = PlayerState.Playing;
                    });
                }
                catch (Exception e)
                {
                    RaiseError(e.Message, null, null);
                }
                break;
            default:
                RaiseError($"Cannot play in current state {State}", null, null);
                break;
        }
    }

    /// <summary>
    /// Seeks only while a media is ready, playing or paused. The new position is published at once;
    /// the player's time events follow it.
    /// </summary>
    protected override Task SeekCoreAsync(TimeSpan position)
    {
        if (_vlcMediaPlayer is not { } player || State is not (PlayerState.Ready or PlayerState.Playing or PlayerState.Paused))
            return Task.CompletedTask;

        player.SeekTo(position);
        SetPosition(position);
        AddPendingFlags(PendingFlags.Render);
        return Task.CompletedTask;
    }

    private void OnTimeChanged(object? sender, ValueEventArgs<TimeSpan> e)
    {
        SetPosition(e.Value);
        AddPendingFlags(PendingFlags.Render);
    }

    /// <summary>
    /// Follows the native player's state. At the end a looping player starts again; otherwise the
    /// view is cleared and the backend is Closed. An error is reported.
    /// </summary>
    private async Task HandleParsedStatusChanged(MediaState state, int generation)
    {
        if (generation != Volatile.Read(ref _backendGeneration))
            return;

        switch (state)
        {
            case MediaState.Ended when _loopingAllowed && _vlcMediaPlayer is { } player:
                Interlocked.Increment(ref _loopCount);
                player.Stop();
                player.Play();
                break;
            case MediaState.Ended:
                if (State is not (PlayerState.Playing or PlayerState.Paused))
                    return;

                SetPosition(TimeSpan.Zero);
                await InvokeActionOnUIThreadAsync(() =>
                {
                    SendRendererMessage(new VideoSurfaceData(HandlerCommand.Clear, null, default));
                    SetField(ref _currentTime, TimeSpan.Zero, PropertyArgs.PositionArgs);
                    State = PlayerState.Closed;
                });
                break;
            case MediaState.Error:
                RaiseError("The media player raised an error event.", null, null);
                break;
        }
    }

    /// <summary>
    /// Reports the size of the picture VLC delivers, so the view can lay it out.
    /// </summary>
    private void UpdateSurface()
    {
        if (_desiredSize is { } size)
            NaturalSizeChanged?.Invoke(this, new NaturalSizeChangedEventArgs(size));
    }
}

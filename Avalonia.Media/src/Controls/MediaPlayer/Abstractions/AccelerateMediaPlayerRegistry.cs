/*
 * Holds one process-wide player factory; registering again replaces the earlier one, and GetNew
 * returns null until a factory is registered.
 */
using System;
using Avalonia.Media;

namespace Avalonia.Controls.MediaPlayer.Abstractions;

[Obsolete]
public static class AccelerateMediaPlayerRegistry
{
    private static Func<IMediaPlayer>? s_factory;
    public static void RegisterFactory(Func<IMediaPlayer> factory) => s_factory = factory ?? throw new ArgumentNullException(nameof(factory));
    public static IMediaPlayer? GetNew() => s_factory?.Invoke();
}

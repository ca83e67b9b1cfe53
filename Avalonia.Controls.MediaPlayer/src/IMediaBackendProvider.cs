/*
 * Holds the process-wide backend factory and options as static get/set properties with no locking;
 * the MediaPlayer constructor reads both of them.
 */
using Avalonia.Media;

internal interface IMediaBackendProvider
{
    private static IMediaBackendProvider? current;
    private static MediaPlayerOptions? options;

    bool IsSupportedOnPlatform { get; }

    IRenderSource CreateBackend();

    public static IMediaBackendProvider? Current
    {
        get => current;
        set => current = value;
    }

    public static MediaPlayerOptions? Options
    {
        get => options;
        set => options = value;
    }
}

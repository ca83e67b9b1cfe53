/*
 * Selects whether prepared media plays immediately or waits for an explicit call.
 */
namespace Avalonia.Media;
public enum MediaPlayerLoadedBehavior
{
    AutoPlay = 0,
    Manual = 1,
}

/*
 * Lists the commands a media handler can be told to carry out.
 */
namespace Avalonia.Media
{
    internal enum HandlerCommand
    {
        Start,
        Dispose,
        Clear,
        Pause,
        Resume,
        Update,
        Step,
        Wake
    }
}

/*
 * Two plain enums with no behavior: pasteboard modes and session target choices.
 */
namespace PririLix.IronVnc.Core;

public enum ArdPasteboardMode
{
    Sync,
    Manual,
}

public enum ArdSessionTarget
{
    Console,
    VirtualDisplay,
    AskToShare,
}

/*
 * Clipboard copy methods, numbered implicitly from Default (0) to Human (8).
 */
namespace Daldevel.RemoteDesktopManager
{
    public enum ClipboardCopyMethod
    {
        Default,
        Legacy,
        PasteOnce,
        OnlyWithCtrlIlwaysWithMenu,
        ShowMe,
        Undefined,
        Auto,
        TwoRDM2,
        Human,
    }
}

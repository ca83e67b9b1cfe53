namespace Daldevel.RemoteDesktopManager
{
    public enum ClipboardCopyMethod
    {
        Default,
        Legacy,
        PasteOnce
    }
}

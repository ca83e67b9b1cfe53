namespace Daldevel.RemoteDesktopManager
{
    public enum ShortcutMappingMode
    {
        All,
        BroadcastOnly,
        Disable,
        Disabled,
        Global,
        Local,
        Off,
        System,
        Window,
    }
}

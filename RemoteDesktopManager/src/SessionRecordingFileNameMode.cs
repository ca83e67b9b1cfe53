namespace Daldevel.RemoteDesktopManager
{
    public enum SessionRecordingFileNameMode
    {
        Default,
        ConnectionName,
        Custom,
        CustomName,
        Disabled,
        Inherit,
        Inherited,
        LogId,
        Name,
        NameDateTime,
        PortableGroup,
        Root,
        UseCustomParameters,
    }
}

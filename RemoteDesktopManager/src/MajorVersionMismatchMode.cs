namespace Daldevel.RemoteDesktopManager
{
    public enum MajorVersionMismatchMode
    {
        Default,
        ReadOnly,
    }
}

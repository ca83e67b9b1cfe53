namespace Daldevel.RemoteDesktopManager
{
    public enum SessionRecordingStorageType
    {
        Undefined,
        Local,
    }
}

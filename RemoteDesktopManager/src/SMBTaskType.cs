namespace Daldevel.RemoteDesktopManager
{
    public enum SMBTaskType
    {
        Copy,
        CreateDirectory,
        Delete,
        Download,
        List,
        Move,
        Rename,
        Upload,
    }
}

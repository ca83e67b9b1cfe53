namespace Daldevel.RemoteDesktopManager
{
    public enum RecordingSessionType
    {
        Gateway,
        PlainText,
        Server,
    }
}

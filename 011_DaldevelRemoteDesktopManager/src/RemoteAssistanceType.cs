namespace Daldevel.RemoteDesktopManager
{
    public enum RemoteAssistanceType
    {
    }
}

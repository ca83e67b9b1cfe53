namespace Daldevel.RemoteDesktopManager
{
    public enum VMWareSyncConnectionType
    {
        Default,
        OpenConnect,
        OpenInRDM,
        OpenWithRDMRemoteControl,
    }
}

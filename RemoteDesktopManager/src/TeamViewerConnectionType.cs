namespace Daldevel.RemoteDesktopManager
{
    public enum TeamViewerConnectionType
    {
        FileTransfer,
        Presentation,
        PresentationMode,
        RemoteControl,
        VoipSession,
        VPN,
    }
}

namespace Daldevel.RemoteDesktopManager
{
    public enum SessionRecordingType
    {
        Undefined,
        AlwaysRemote,
        Asciicast,
        AsciicastCGZ,
        GatewayToServer,
        NotSet,
        RDM_Recording,
        Terminal,
        TerminalPlayback,
        Trp,
        TrpDynamic,
        TrpStatic,
        Video,
        WebM,
    }
}

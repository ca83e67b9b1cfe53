namespace Daldevel.RemoteDesktopManager
{
    public enum TelnetRecordingMode
    {
        NoRecording,
        RawTerminal,
        SSHTerminal,
    }
}

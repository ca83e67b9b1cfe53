namespace Daldevel.RemoteDesktopManager
{
    public enum AlternateHostMode
    {
        Default,
        Ping,
        Prompt,
        Manual,
        PortScan
    }
}

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The terminal a terminal session's view controller hosts (SSH, Telnet, serial, tunnels), as the terminal
    /// scripts look it up for an opened entry.
    /// </summary>
    public interface IDaldevelTerminal
    {
    }
}

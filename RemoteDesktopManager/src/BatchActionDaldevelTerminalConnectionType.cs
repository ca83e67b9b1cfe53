/*
 * Declares connection kinds valued 0 to 6, with Default at 5. Ssh is an alias of SSH (6).
 */
namespace Daldevel.RemoteDesktopManager
{
    public enum BatchActionDaldevelTerminalConnectionType
    {
        Automatic = 0,
        SSHShell = 1,
        SSHTunnel = 2,
        Telnet = 3,
        PortForward = 4,
        Default,
        SSH,
        Ssh = SSH,
    }
}

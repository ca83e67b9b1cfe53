/*
 * PuTTY and Rebex batch-action connection types; the first four have explicit values 0 to 3, and
 * RebexAdvanced and PuttySSH continue at 4 and 5.
 */
namespace Daldevel.RemoteDesktopManager
{
    public enum BatchActionPuttyRebexConnectionType
    {
        SSHShell = 0,
        SSHTunnel = 1,
        Telnet = 2,
        Putty = 3,
        RebexAdvanced,
        PuttySSH,
    }
}

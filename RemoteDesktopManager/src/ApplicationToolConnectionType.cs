/*
 * Declares three tool connection kinds: CommandLine 0, Script 1 and PowerShell 2.
 */
namespace Daldevel.RemoteDesktopManager
{ 
    public enum ApplicationToolConnectionType
    {
        CommandLine,
        Script,
        PowerShell
    }
}

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Where a custom PowerShell VPN's connect or disconnect script comes from: the entry's own script (SCRIPT, as the
    /// macOS page names it), or the entry its link ID names.
    /// </summary>
    public enum CustomPowerShellVPNMode
    {
        SCRIPT,
        Linked,
    }
}
